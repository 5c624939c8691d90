/*
 * Dockable pane that lists the quality-check defects of the active document, lets the user jump to
 * each one, and lets the user confirm and go on saving. Callers fill DocuemntBugList and
 * ElementBugList, then OnRefreshView binds the pane to the control's active document, rebuilds the
 * list with document defects first and element defects after, and refreshes the summary label. The
 * pane keeps one referenced document and a FormClosed subscription on it, so closing that document
 * also closes this pane. That subscription moves when the active document changes and is dropped
 * when the pane closes. The controls exist only after OnLoad has run InitializeComponent.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using WeifenLuo.WinFormsUI.Docking;
using System.Collections.Generic;
using JalleRix.CtrlsLib;
using JalleRix.Common;
using JalleRix.MedDoc.Document;
using JalleRix.MedDoc.Properties;
using JalleRix.MedQC;
using JalleRix.PadWrapper;

namespace JalleRix.MedDoc.DockForms
{
    internal class DocumentBugForm : DockContentBase
    {
        #region 无法编辑缺陷单据原因

        //缺陷定位信息
        private const string BUG_RESPONSE_LOCATE = "LOCATE";

        #endregion

        /// <summary>
        /// The button's visibility is stored here because ShowSaveButton can be set before the
        /// button exists.
        /// </summary>
        private bool m_bShowSaveButton = true;

        //当前引用的文档
        private IDocumentForm m_refDocument;

        //文档缺陷列表
        private List<DocuemntBugInfo> m_lstDocuemntBugList;

        //元素缺陷列表
        private List<ElementBugInfo> m_lstElementBugList;

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public DocumentBugForm(MedDocCtrl medDocCtrl)
            : base(medDocCtrl)
        {
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockBottom;
            this.DockAreas = DockAreas.DockLeft | DockAreas.DockRight | DockAreas.DockTop | DockAreas.DockBottom;
        }

        #endregion

        #region 重载的方法

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Controls are created at load time rather than in the constructor, so listView1,
            // lblBugTip and btnSave are null until the pane has loaded.
            this.InitializeComponent();
            // Applies any ShowSaveButton value that was set before the button existed.
            this.btnSave.Visible = m_bShowSaveButton;
            this.UpdateBounds();

            this.Icon = Resources.DocBugIcon;
        }

        /// <summary>
        /// 刷新界面
        /// </summary>
        public override void OnRefreshView()
        {
            //清空视图
            this.listView1.Items.Clear();

            //更新界面状态
            this.UpdateUIState();

            //刷新界面
            this.Update();

            //设置参考文档,仅当存在参考文档时才显示
            if (!SetRefDocument())
                return;

            // Shown before the lists are loaded, and Update repaints the label at once so the
            // message is visible while the items are added.
            this.lblBugTip.Text = "正在加载缺陷列表，请稍侯...";
            this.lblBugTip.Update();

            this.listView1.SuspendLayout();
            // With no sorting, rows stay in insertion order, so the sequence numbers written by
            // the load methods read 1, 2, 3 down the list.
            this.listView1.Sorting = SortOrder.None;

            //加载文档缺陷
            LoadDocumentBugsList();

            //加载元素缺陷
            LoadElementBugsList();

            // Called again after loading so the label reflects the new item count instead of the
            // empty list.
            this.UpdateUIState();
            this.listView1.ResumeLayout(true);
        }

        /// <summary>
        /// Empties the list view and the caller-supplied lists. The lists are cleared in place, so
        /// a caller holding the same List instances sees them emptied as well.
        /// </summary>
        public void ClearBugInfo()
        {
            this.listView1.Items.Clear();

            if (m_lstElementBugList != null)
                m_lstElementBugList.Clear();
            if (m_lstDocuemntBugList != null)
                m_lstDocuemntBugList.Clear();

            UpdateUIState();
        }

        #endregion

        #region 重载的属性

        public List<DocuemntBugInfo> DocuemntBugList
        {
            get
            {
                return m_lstDocuemntBugList;
            }
            set
            {
                m_lstDocuemntBugList = value;
            }
        }

        public List<ElementBugInfo> ElementBugList
        {
            get
            {
                return m_lstElementBugList;
            }
            set
            {
                m_lstElementBugList = value;
            }
        }

        public bool ShowSaveButton
        {
            get
            {
                return m_bShowSaveButton;
            }
            set
            {
                m_bShowSaveButton = value;

                // Before OnLoad the button does not exist, so only the field is stored here and
                // OnLoad applies it later.
                if (this.btnSave == null || this.btnSave.IsDisposed)
                    return;

                this.btnSave.Visible = m_bShowSaveButton;
            }
        }

        #endregion

        #region 私有公共方法

        /// <summary>
        /// Each row gets an empty first cell for the icon column, followed by number, level and
        /// description to match colIcon, colBugNo, colBugLevel and colBugDesc. The defect object
        /// goes in Tag for the double-click handler.
        /// </summary>
        private void LoadDocumentBugsList()
        {
            if (m_lstDocuemntBugList == null)
                return;

            for (int index = 0; index < m_lstDocuemntBugList.Count; index++)
            {
                DocuemntBugInfo bugInfo = m_lstDocuemntBugList[index];

                ListViewItem lvi = new ListViewItem();
                lvi.Tag = bugInfo;

                // The number continues from the rows already in the list, so element defects keep
                // counting after document defects: with 3 document defects, the first element
                // defect gets 4.
                lvi.SubItems.Add((this.listView1.Items.Count + 1).ToString());

                // Any level other than Warning is shown as an error. Image 0 is the warning icon
                // and image 1 the error icon in imageList1.
                if (bugInfo.BugLevel == BugLevel.Warning)
                {
                    lvi.SubItems.Add("警告");
                    lvi.ImageIndex = 0;
                }
                else
                {
                    lvi.SubItems.Add("错误");
                    lvi.ImageIndex = 1;
                }
                lvi.SubItems.Add(bugInfo.BugDesc);

                this.listView1.Items.Add(lvi);
            }
        }

        private void LoadElementBugsList()
        {
            if (m_lstElementBugList == null)
                return;

            for (int index = 0; index < m_lstElementBugList.Count; index++)
            {
                ElementBugInfo bugInfo = m_lstElementBugList[index];

                ListViewItem lvi = new ListViewItem();
                lvi.Tag = bugInfo;

                lvi.SubItems.Add((this.listView1.Items.Count + 1).ToString());

                // Element defects carry no level here and are always shown as errors with the
                // error icon.
                lvi.SubItems.Add("错误");
                lvi.ImageIndex = 1;

                lvi.SubItems.Add(bugInfo.BugDesc);

                this.listView1.Items.Add(lvi);
            }
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 查找文档
        /// </summary>
        /// <returns>返回查找结果</returns>
        private bool SetRefDocument()
        {
            // Returns false and leaves m_refDocument as it was when the control is gone. With no
            // active document, the reference is cleared so the label reports that no document was
            // found.
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
                return false;

            IDocumentForm foundDocForm = this.MedDocCtrl.ActiveDocument;
            if (foundDocForm == null)
            {
                m_refDocument = null;

                //更新UI状态
                UpdateUIState();

                return false;
            }

            // Moves the FormClosed subscription from the old document to the new one, so only the
            // current referenced document can close this pane.
            if (m_refDocument != foundDocForm)
            {
                //注销事件
                if (m_refDocument != null && !m_refDocument.IsDisposed)
                    m_refDocument.FormClosed -= new FormClosedEventHandler(this.DocumentForm_FormClosed);

                //注册事件
                m_refDocument = foundDocForm;
                m_refDocument.FormClosed += new FormClosedEventHandler(this.DocumentForm_FormClosed);
            }
            return true;
        }

        private void UpdateUIState()
        {
            //缺陷个数
            int bugCount = this.listView1.Items.Count;

            //创建提示信息
            string tipInfo = null;
            // There are three cases. If there is no usable document, the list is cleared and the
            // label says none was found. An empty list reports no defects for the document title.
            // Otherwise the title and count are shown; for example, 3 rows give the message with
            // 3.
            if (m_refDocument == null || m_refDocument.IsDisposed || m_refDocument.Document == null)
            {
                tipInfo = "系统未检测到文档!";
                this.listView1.Items.Clear();
            }
            else if (bugCount <= 0)
            {
                string szDocTitle = m_refDocument.Document.DocTitle;
                tipInfo = string.Format("系统在“{0}”中没有检测到缺陷。", szDocTitle, bugCount);
            }
            else
            {
                string szDocTitle = m_refDocument.Document.DocTitle;
                tipInfo = string.Format("系统检测到“{0}”中存在以下{1}处缺陷,需要您进一步确认。", szDocTitle, bugCount);
            }

            lblBugTip.Text = tipInfo;
            lblBugTip.Update();

            //按钮位置
            int maxLeft = lblBugTip.Right + 1;
            // The button sits just right of the label but stays 8 pixels inside the right edge. A
            // label ending at 402 puts it at 403, while a pane 866 wide caps it at 866 - 93 - 8 =
            // 765.
            if (maxLeft > this.Width - this.btnSave.Width - 8)
                maxLeft = this.Width - this.btnSave.Width - 8;

            this.btnSave.Left = maxLeft;
        }

        #endregion

        #region 事件响应方法

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
                return;

            if (m_refDocument == null || m_refDocument.IsDisposed)
                return;

            //激活当前窗体
            if (this.MedDocCtrl.ActiveDocument != m_refDocument)
                m_refDocument.DockHandler.Activate();

            //关闭与销毁缺陷窗体
            this.DockHandler.Close();
            // Runs after the referenced document has been activated, so that document is the
            // control's active one when SaveDocument is called below.
            this.DockHandler.Dispose();

            // A wait cursor is shown on the control while the save runs.
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, System.Windows.Forms.Cursors.WaitCursor);
            this.MedDocCtrl.Update();

            //保存文档
            this.MedDocCtrl.SaveDocument(false);

            GlobalMethods.UI.SetCursor(this.MedDocCtrl, System.Windows.Forms.Cursors.Default);
        }

        /// <summary>
        /// Brings the referenced document forward and focuses its editor, then moves the editor to
        /// the defect. Element defects are found by type, ID and name, and document defects by text
        /// key and index.
        /// </summary>
        private void listView1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (this.listView1.SelectedItems.Count <= 0)
                return;

            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
                return;

            if (m_refDocument == null || m_refDocument.IsDisposed)
                return;

            //激活当前窗体
            if (this.MedDocCtrl.ActiveDocument != m_refDocument)
                m_refDocument.DockHandler.Activate();
            if (!m_refDocument.MedEditor.Focused)
                m_refDocument.MedEditor.Focus();

            // The row is taken from the mouse position, so a double-click on empty space below the
            // rows does nothing beyond activating the document.
            ListViewItem lvi = this.listView1.GetItemAt(e.X, e.Y);
            if (lvi == null)
                return;

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            //元素缺陷
            ElementBugInfo elementBug = lvi.Tag as ElementBugInfo;
            if (elementBug != null)
            {
                m_refDocument.MedEditor.LocateToElement(elementBug.ElementType,
                    elementBug.ElementID, elementBug.ElementName);

                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                return;
            }

            //文档缺陷
            DocuemntBugInfo docBug = lvi.Tag as DocuemntBugInfo;
            // Document defects that have no key, or whose Response is not LOCATE, only activate
            // the document.
            if (docBug != null && !GlobalMethods.AppMisc.IsEmptyString(docBug.BugKey))
            {
                //大类缺陷处理:当气泡属性中的Response属性值是“LOCATE”时，编辑器应根据bugKey属性中所保存的key关键词定位到缺陷文本位置
                if (docBug.Response == BUG_RESPONSE_LOCATE)
                {
                    m_refDocument.MedEditor.SetCursorPos(false);
                    m_refDocument.MedEditor.LocateToText(docBug.BugKey, docBug.BugIndex);
                }
            }

            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// The description column takes whatever width the other columns leave, minus 24 pixels.
        /// With the designer widths this gives 862 - 24 - 28 - 44 - 72 = 694.
        /// </summary>
        private void listView1_SizeChanged(object sender, EventArgs e)
        {
            int width = this.listView1.Width - 24;
            for (int index = 0; index < this.listView1.Columns.Count; index++)
            {
                ColumnHeader columnHead = this.listView1.Columns[index];
                if (columnHead != this.colBugDesc)
                    width -= columnHead.Width;
            }
            if (width != this.colBugDesc.Width)
                this.colBugDesc.Width = width;
        }

        #endregion

        #region 关联删除时关闭自己

        /// <summary>
        /// 引用的文档释放时自己也需要释放自己
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DocumentForm_FormClosed(object sender, EventArgs e)
        {
            // Subscribed in SetRefDocument and removed in OnFormClosed, this closes and disposes
            // the pane when its document closes.
            this.DockHandler.Close();
            this.DockHandler.Dispose();
        }

        #endregion

        /// <summary>
        /// 发生窗体关闭之前
        /// </summary>
        /// <param name="e"></param>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // After the base handler runs, the subscription on the referenced document is removed,
            // so a later close of that document does not call back into this closed pane.
            base.OnFormClosed(e);

            //取消注册事件的动作
            if (m_refDocument != null && !m_refDocument.IsDisposed)
                m_refDocument.FormClosed -= new FormClosedEventHandler(this.DocumentForm_FormClosed);
        }

        /// <summary>
        /// 释放非托管资源
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// 初始化组件
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources
                = new System.ComponentModel.ComponentResourceManager(typeof(DocumentBugForm));

            this.listView1 = new JalleRix.CtrlsLib.ListViewEx();
            this.colIcon = new System.Windows.Forms.ColumnHeader();
            this.colBugNo = new System.Windows.Forms.ColumnHeader();
            this.colBugLevel = new System.Windows.Forms.ColumnHeader();
            this.colBugDesc = new System.Windows.Forms.ColumnHeader();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.lblBugTip = new System.Windows.Forms.Label();
            this.btnSave = new JalleRix.CtrlsLib.FlatButton();
            this.SuspendLayout();

            // listView1
            this.listView1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colIcon,
            this.colBugNo,
            this.colBugLevel,
            this.colBugDesc});
            this.listView1.Font = new System.Drawing.Font("SimSun", 10.5F);
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.HideSelection = false;
            this.listView1.Location = new System.Drawing.Point(2, 29);
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(862, 269);
            this.listView1.SmallImageList = this.imageList1;
            this.listView1.SortAllColumn = true;
            this.listView1.SortColumn = 0;
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listView1_MouseDoubleClick);
            this.listView1.SizeChanged += new System.EventHandler(this.listView1_SizeChanged);

            // colIcon
            this.colIcon.Text = "";
            this.colIcon.Width = 28;

            // colBugNo
            this.colBugNo.Text = "序号";
            this.colBugNo.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colBugNo.Width = 44;

            // colBugLevel
            this.colBugLevel.Text = "缺陷级别";
            this.colBugLevel.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colBugLevel.Width = 72;

            // colBugDesc
            this.colBugDesc.Text = "缺陷说明";
            this.colBugDesc.Width = 400;

            // imageList1
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Warn.png");
            this.imageList1.Images.SetKeyName(1, "Error.png");

            // lblBugTip
            this.lblBugTip.AutoSize = true;
            this.lblBugTip.Font = new System.Drawing.Font("SimSun", 10.5F);
            this.lblBugTip.Location = new System.Drawing.Point(3, 7);
            this.lblBugTip.Name = "lblBugTip";
            this.lblBugTip.Size = new System.Drawing.Size(399, 14);
            this.lblBugTip.TabIndex = 3;
            this.lblBugTip.Text = "系统检测到您的文档中存在以下{0}处缺陷,需要您进一步确认。";

            // btnSave
            this.btnSave.Font = new System.Drawing.Font("SimSun", 10.5F);
            this.btnSave.ForeColor = System.Drawing.Color.Blue;
            this.btnSave.Location = new System.Drawing.Point(404, 5);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(93, 21);
            this.btnSave.TabIndex = 4;
            this.btnSave.Text = "我已确认完毕";
            this.btnSave.ToolTipText = "确认完毕后单击此处继续保存文档";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);

            // self
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(866, 300);
            this.Controls.Add(this.lblBugTip);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.listView1);
            this.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
            this.MinimizeBox = false;
            this.Name = "DocumentBugForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "文档缺陷检查";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private JalleRix.CtrlsLib.ListViewEx listView1;
        private System.Windows.Forms.Label lblBugTip;
        private System.Windows.Forms.ColumnHeader colBugLevel;
        private System.Windows.Forms.ColumnHeader colBugDesc;
        private JalleRix.CtrlsLib.FlatButton btnSave;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ColumnHeader colBugNo;
        private System.Windows.Forms.ColumnHeader colIcon;

        private System.ComponentModel.IContainer components;
    }
}
