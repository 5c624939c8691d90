/*
 * Keeps a history of clipboard entries, each a ClipboardItem control, in a dockable pane and
 * pastes a clicked entry into the active document. The pane's controls are built in OnLoad rather
 * than in the constructor. Items reported before the first load are therefore buffered in a list
 * and moved into the panel on load. Both the buffer and the panel hold at most 30 entries and drop
 * the oldest first. Pasting writes the entry's data to the system clipboard while CopyHelper
 * collection is paused, then triggers the editor's paste.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using JalleRix.MedDoc.Document;
using JalleRix.Common;
using JalleRix.CtrlsLib;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Properties;
using System.Collections.Generic;
using JalleRix.MedDoc.Utility;

namespace JalleRix.MedDoc.DockForms
{
    /// <summary>
    /// 剪切板
    /// </summary>
    internal class ClipboardForm : DockContentBase
    {
        /// <summary>
        /// Holds items received while the panel does not exist yet; the list is emptied after
        /// OnLoad moves them into the panel.
        /// </summary>
        private List<ClipboardItem> m_lstClipboardItem;
        /// <summary>
        /// Upper bound for both the pending list and the panel. For example, adding a 31st entry
        /// removes the entry at index 0.
        /// </summary>
        private const Int32 MAX_COLLECTION_COUNT = 30;

        private System.ComponentModel.IContainer components;
        private BaseButton btnClearAll;
        private BaseButton btnPasteAll;
        private Panel pnlClipboardList;
        private Label label1;
        private Label lblItemCount;
        private CheckBox chkAutoPopupForm;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="parent"></param>
        public ClipboardForm(MedDocCtrl parent) : base(parent)
        {
            // Closing only hides the pane, so its controls and collected items survive and can be
            // shown again.
            this.HideOnClose = true;
            this.ShowHint = DockState.DockRight;
            this.DockAreas = DockAreas.DockLeft | DockAreas.DockRight | DockAreas.DockTop | DockAreas.DockBottom;
        }

        /// <summary>
        /// 窗口Load事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Because the controls are created here, pnlClipboardList is null until the first
            // load, and DisplayClipboardData checks this to decide whether to buffer.
            InitializeComponent();
            this.UpdateBounds();
            this.Icon = Resources.ClipboardIcon;

            pnlClipboardList.Padding = new Padding(2);
            pnlClipboardList.AutoScroll = true;

            lblItemCount.Text = String.Format("0/{0}", MAX_COLLECTION_COUNT);
            if (m_lstClipboardItem != null)
            {
                pnlClipboardList.Controls.AddRange(m_lstClipboardItem.ToArray());
                m_lstClipboardItem.Clear();
            }
        }

        /// <summary>
        /// 窗口显示事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnShown(EventArgs e)
        {
            // Loading the stored auto-popup flag (default false) raises CheckedChanged only when
            // it differs from the current state, and that handler just writes the same value back.
            base.OnShown(e);

            //强制窗口更新
            this.Update();
            //是否自动弹出窗口
            chkAutoPopupForm.Checked = SystemConfig.GetConfigData("ClipboardForm.AutoPopup", false);
        }

        /// <summary>
        /// 显示剪切板内容
        /// </summary>
        /// <param name="item"></param>
        public void DisplayClipboardData(ClipboardItem item)
        {
            // Items that are null, have no display data, or whose display data renders as empty
            // text are ignored and get no click handler.
            if (item == null || item.DisplayData == null)
            {
                return;
            }
            if (String.IsNullOrEmpty(item.DisplayData.ToString()))
            {
                return;
            }
            //如果窗口未显示，或已经被销毁
            //保存剪切板数据，等待窗口显示时加载
            if (pnlClipboardList == null || pnlClipboardList.IsDisposed)
            {
                if (m_lstClipboardItem == null)
                {
                    m_lstClipboardItem = new List<ClipboardItem>();
                }
                m_lstClipboardItem.Add(item);
                if (m_lstClipboardItem.Count > MAX_COLLECTION_COUNT)
                {
                    m_lstClipboardItem.RemoveAt(0);
                }
            }
            else
            {
                // Adding to Controls appends at the end, so index 0 is the oldest entry and is the
                // one removed when the count passes the limit.
                pnlClipboardList.Controls.Add(item);
                if (pnlClipboardList.Controls.Count > MAX_COLLECTION_COUNT)
                {
                    pnlClipboardList.Controls.RemoveAt(0);
                }
                pnlClipboardList.Update();
            }
            // The click handler is attached in both branches, so buffered items become clickable
            // once they are moved into the panel.
            item.MouseClick += new MouseEventHandler(ClipboardItem_MouseClick);
        }

        /// <summary>
        /// 粘贴剪切板内容
        /// </summary>
        /// <param name="item"></param>
        private bool PasteClipboardItem(ClipboardItem item)
        {
            // Returns false without touching the clipboard in several cases: there is no usable
            // host, the item is gone or empty, or the active document is missing, unavailable or
            // in the ReportApproved state. btnPasteAll_Click uses false to stop.
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return false;
            }
            //显示的项目已经被删除
            if (item == null || item.IsDisposed)
            {
                return false;
            }
            //如果剪切板中没有数据
            //这种情况一般不会发生
            if (item.ClipboardData == null)
            {
                return false;
            }
            //病历编辑状态
            IDocumentForm form = this.MedDocCtrl.ActiveDocument;
            if (form == null)
            {
                return false;
            }
            if (form.Document == null)
            {
                return false;
            }
            if (form.Document.DocState == DocumentState.UnAvailable)
            {
                return false;
            }
            if (form.Document.DocState == DocumentState.ReportApproved)
            {
                return false;
            }

            //停止剪切板数据采集
            //因为粘贴操作是从剪切板取得的
            //如果剪切板数据处于采集状态
            //会导致剪切板数据被连续采集
            CopyHelper.Instance.StopClipboardCollect();
            //增加数据到剪切板
            if (item.DataFormat == DataFormats.Rtf)
            {
                // Only Rtf and Bitmap keep their format; any other DataFormat is written as plain
                // text.
                GlobalMethods.Clipboards.SetClipboardData(item.ClipboardData, DataFormats.Rtf);
            }
            else if(item.DataFormat == DataFormats.Bitmap)
            {
                GlobalMethods.Clipboards.SetClipboardData(item.ClipboardData, DataFormats.Bitmap);
            }
            else
            {
                GlobalMethods.Clipboards.SetClipboardData(item.ClipboardData, DataFormats.Text);
            }
            //设置病人ID，用于粘贴知识库数据
            CopyHelper.Instance.PatientID = item.Tag as String;
            //开始剪切板数据采集
            CopyHelper.Instance.StartClipboardCollect();
            //把数据粘贴到当前病历
            form.MedEditor.Focus();
            // When Paste returns 0, an empty string is inserted instead, and the method still
            // reports success.
            if (form.MedEditor.Paste() == 0)
            {
                form.MedEditor.InsertString(String.Empty);
            }

            return true;
        }

        /// <summary>
        /// 单击剪切板项目后，粘贴剪切板的值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClipboardItem_MouseClick(object sender, MouseEventArgs e)
        {
            // Right clicks are ignored. The panel's Tag remembers the last clicked item so that
            // only one item shows as selected. Tag is updated even when the paste fails.
            if (e.Button == MouseButtons.Right)
            {
                return;
            }
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            //取得上一次选中的项目
            ClipboardItem oldItem = pnlClipboardList.Tag as ClipboardItem;
            if (oldItem != null && !oldItem.IsDisposed)
            {
                oldItem.Selected = false;  //设置上一次已选中的项目的状态为未选择
            }
            //取得当前选中项目
            ClipboardItem item = sender as ClipboardItem;
            item.Selected = true;   //设置此次选中项目的状态为选择
            item.Update();

            //粘贴选择项目的剪切板项目
            PasteClipboardItem(item);

            pnlClipboardList.Tag = item; //设置此次成功粘贴的项目
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// 粘贴所有剪切板项目
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPasteAll_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            // Items are pasted in panel order, oldest first. The loop stops at the first item that
            // cannot be pasted, for example when no document is active.
            for (Int32 i = 0; i < pnlClipboardList.Controls.Count; ++i)
            {
                ClipboardItem item = pnlClipboardList.Controls[i] as ClipboardItem;
                if(!  PasteClipboardItem(item))
                {
                    break;
                }
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// 清除所有剪切板项目
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClearAll_Click(object sender, EventArgs e)
        {
            // Clearing raises ControlRemoved for each item, so the count label drops to 0/30.
            pnlClipboardList.Controls.Clear();
        }

        /// <summary>
        /// 剪切板项目个数有所改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pnlClipboardList_ControlChanged(object sender, ControlEventArgs e)
        {
            // Bound to both ControlAdded and ControlRemoved, so the label always shows the current
            // count against the limit, e.g. 12/30.
            lblItemCount.Text = String.Format("{0}/{1}", 
                                               pnlClipboardList.Controls.Count, 
                                               MAX_COLLECTION_COUNT);
        }

        /// <summary>
        /// 设置自动弹出窗口属性
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkAutoPopupForm_CheckedChanged(object sender, EventArgs e)
        {
            // Stores the flag as Boolean.ToString text, True or False, under the same key that
            // OnShown reads.
            SystemConfig.WriteConfigData("ClipboardForm.AutoPopup", chkAutoPopupForm.Checked.ToString());
        }

        #region 窗体设计器生成的代码
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnClearAll = new BaseButton();
            this.btnPasteAll = new BaseButton();
            this.pnlClipboardList = new Panel();
            this.label1 = new Label();
            this.lblItemCount = new Label();
            this.chkAutoPopupForm = new CheckBox();
            this.SuspendLayout();
            // 
            // btnClearAll
            // 
            this.btnClearAll.Image = Resources.ClearAll;
            this.btnClearAll.ImageAlign = ContentAlignment.MiddleLeft;
            this.btnClearAll.Location = new Point(111, 12);
            this.btnClearAll.Name = "btnClearAll";
            this.btnClearAll.Size = new Size(84, 27);
            this.btnClearAll.TabIndex = 1;
            this.btnClearAll.Text = "  全部清空";
            this.btnClearAll.UseVisualStyleBackColor = true;
            this.btnClearAll.Click += new EventHandler(this.btnClearAll_Click);
            // 
            // btnPasteAll
            // 
            this.btnPasteAll.Image = Resources.PasteAll;
            this.btnPasteAll.ImageAlign = ContentAlignment.MiddleLeft;
            this.btnPasteAll.Location = new Point(7, 12);
            this.btnPasteAll.Name = "btnPasteAll";
            this.btnPasteAll.Size = new Size(83, 27);
            this.btnPasteAll.TabIndex = 0;
            this.btnPasteAll.Text = "  全部粘贴";
            this.btnPasteAll.UseVisualStyleBackColor = true;
            this.btnPasteAll.Click += new EventHandler(this.btnPasteAll_Click);
            // 
            // pnlClipboardList
            // 
            this.pnlClipboardList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlClipboardList.BackColor = Color.White;
            this.pnlClipboardList.BorderStyle = BorderStyle.Fixed3D;
            this.pnlClipboardList.Location = new Point(7, 65);
            this.pnlClipboardList.Name = "pnlClipboardList";
            this.pnlClipboardList.Size = new Size(289, 404);
            this.pnlClipboardList.TabIndex = 2;
            this.pnlClipboardList.ControlRemoved += new ControlEventHandler(this.pnlClipboardList_ControlChanged);
            this.pnlClipboardList.ControlAdded += new ControlEventHandler(this.pnlClipboardList_ControlChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(6, 49);
            this.label1.Name = "label1";
            this.label1.Size = new Size(113, 12);
            this.label1.TabIndex = 3;
            this.label1.Text = "单击要粘贴的项目：";
            // 
            // lblItemCount
            // 
            this.lblItemCount.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.lblItemCount.Location = new Point(229, 48);
            this.lblItemCount.Name = "lblItemCount";
            this.lblItemCount.Size = new Size(68, 15);
            this.lblItemCount.TabIndex = 4;
            this.lblItemCount.TextAlign = ContentAlignment.MiddleRight;
            // 
            // chkAutoPopupForm
            // 
            this.chkAutoPopupForm.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.chkAutoPopupForm.AutoSize = true;
            this.chkAutoPopupForm.Location = new Point(7, 479);
            this.chkAutoPopupForm.Name = "chkAutoPopupForm";
            this.chkAutoPopupForm.Size = new Size(216, 16);
            this.chkAutoPopupForm.TabIndex = 3;
            this.chkAutoPopupForm.Text = "在病历中复制两次后自动显示剪切板";
            this.chkAutoPopupForm.UseVisualStyleBackColor = true;
            this.chkAutoPopupForm.CheckedChanged += new EventHandler(this.chkAutoPopupForm_CheckedChanged);
            // 
            // ClipboardForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(305, 504);
            this.Controls.Add(this.chkAutoPopupForm);
            this.Controls.Add(this.lblItemCount);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pnlClipboardList);
            this.Controls.Add(this.btnPasteAll);
            this.Controls.Add(this.btnClearAll);
            this.Font = new Font("SimSun", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.Name = "ClipboardForm";
            this.Text = "病历剪切板";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
