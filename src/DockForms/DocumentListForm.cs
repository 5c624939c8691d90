/*
 * Shows the documents written for the current patient visit as a tree in a dockable side panel,
 * grouped by the parent document type of each document. Change notifications (refresh, system
 * info, save, cancel, update, title change) only set m_bNeedRefreshView unless this panel is the
 * active content of its pane, in which case they rebuild the list at once. Otherwise
 * OnActiveContentChanged rebuilds it when the panel next becomes active. Controls are built lazily
 * by InitUILayout on the first rebuild. Double-clicking a node opens, locates or combines
 * documents through MedDocCtrl. The move buttons reorder documents and save the new order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using JalleRix.CtrlsLib;
using JalleRix.CtrlsLib.VirtualTreeView;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Properties;

namespace JalleRix.MedDoc.DockForms
{
    /// <summary>
    /// 病历列表控件
    /// </summary>
    internal class DocumentListForm : DockContentBase
    {
        /// <summary>
        /// 树节点类型——合并节点
        /// </summary>
        private const string COMBIN_NODE_TAG = "COMBIN_NODE";

        #region 构造
        /// <summary>
        /// Closing the panel only hides it (HideOnClose), so the same instance, its tree and its
        /// pending-refresh flag survive being reopened; the close button is hidden as well.
        /// </summary>
        public DocumentListForm(MedDocCtrl medDocCtrl)
            : base(medDocCtrl)
        {
            this.CloseButtonVisible = false;
            this.HideOnClose = true;
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockLeft;
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft |
                WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight |
                WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop |
                WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom;
        }
        #endregion

        #region 控件初始化
        /// <summary>
        /// Runs from OnLoad rather than from the constructor, so the form size, font and caption
        /// are applied when the panel is first loaded. Code font is SimSun 9pt with charset 134.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(314, 475);
            this.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(134)));

            this.Name = "DocumentListForm";
            this.Text = "已写病历";
            this.ResumeLayout(false);
        }
        #endregion

        #region 事件处理程序
        /// <summary>
        /// base.OnLoad runs first, then the designer-style setup and the fixed light grey
        /// background; InitUILayout copies this BackColor into the caption bar and tree later, so
        /// the colour must be set before the first refresh.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.InitializeComponent();

            this.BackColor = Color.FromArgb(240, 240, 240);

            this.UpdateBounds();

            this.Icon = Resources.DocListIcon;
        }

        /// <summary>
        /// 响应关于内部数据刷新请求
        /// </summary>
        public override void OnRefreshView()
        {
            // The flag is set before the pane checks, so a refresh requested while the panel is
            // hidden or inactive is remembered and done by OnActiveContentChanged.
            base.OnRefreshView();

            this.m_bNeedRefreshView = true;

            // A missing or disposed pane means the panel is not shown anywhere yet, so only the
            // flag is kept.
            if (this.Pane == null || this.Pane.IsDisposed)
            {
                return;
            }
            if (this.Pane.ActiveContent != this)
            {
                return;
            }
            this.RefreshDocumentList();
        }

        /// <summary>
        /// Same deferral pattern as the others, but when active it goes through OnRefreshView,
        /// which repeats the checks and then rebuilds.
        /// </summary>
        protected override void OnSysInfoChanged()
        {
            this.m_bNeedRefreshView = true;

            if (this.Pane == null || this.Pane.IsDisposed)
            {
                return;
            }
            if (this.Pane.ActiveContent != this)
            {
                return;
            }
            this.OnRefreshView();
        }

        /// <summary>
        /// 在病历取消时响应
        /// </summary>
        protected override void OnDocumentCanceled()
        {
            // Marks the list stale; it is rebuilt now only when this panel is the visible tab of
            // its pane.
            this.m_bNeedRefreshView = true;

            if (this.Pane == null || this.Pane.IsDisposed)
            {
                return;
            }
            if (this.Pane.ActiveContent != this)
            {
                return;
            }
            this.RefreshDocumentList();
        }

        /// <summary>
        /// 在病历保存时响应
        /// </summary>
        protected override void OnDocumentSaved()
        {
            this.m_bNeedRefreshView = true;

            if (this.Pane == null || this.Pane.IsDisposed)
            {
                return;
            }
            if (this.Pane.ActiveContent != this)
            {
                return;
            }
            this.RefreshDocumentList();
        }

        /// <summary>
        /// Handles a document update in the same way as a save: flag first, immediate rebuild only
        /// when active.
        /// </summary>
        protected override void OnDocumentUpdated()
        {
            this.m_bNeedRefreshView = true;

            if (this.Pane == null || this.Pane.IsDisposed)
            {
                return;
            }
            if (this.Pane.ActiveContent != this)
            {
                return;
            }
            this.RefreshDocumentList();
        }

        /// <summary>
        /// 在病历标题发生修改时响应
        /// </summary>
        protected override void OnDocTitleModified(DocTitleModifiedEventArgs e)
        {
            this.m_bNeedRefreshView = true;

            if (this.Pane == null || this.Pane.IsDisposed)
            {
                return;
            }
            if (this.Pane.ActiveContent != this)
            {
                return;
            }
            this.RefreshDocumentList();
        }

        /// <summary>
        /// 在当前活动窗口发生改变时响应
        /// </summary>
        protected override void OnActiveContentChanged()
        {
            // Fires for any content change in the pane; work is done only when this panel has just
            // become the active one.
            if (this.Pane == null || this.Pane.IsDisposed)
            {
                return;
            }
            if (this.Pane.ActiveContent != this)
            {
                return;
            }
            // Rebuilds when patient or visit data changed or a notification arrived while the
            // panel was inactive; otherwise the existing tree is kept as is.
            if (this.PatientInfoUpdated || this.VisitInfoUpdated || this.m_bNeedRefreshView)
            {
                this.RefreshDocumentList();
            }
        }

        /// <summary>
        /// 用户界面布局
        /// </summary>
        private void InitUILayout()
        {
            // The caption bar doubles as the "already built" marker: once it exists and is not
            // disposed, every control below was created, so the method is safe to call on each
            // refresh.
            if (this.m_DocListCaptionBar != null && !this.m_DocListCaptionBar.IsDisposed)
            {
                return;
            }
            SystemSkin skin = SystemParam.Instance.Skin;

            // 标题栏
            this.m_DocListCaptionBar = new CaptionLabel();
            this.m_DocListCaptionBar.Caption = "已书写的病历";
            this.m_DocListCaptionBar.Dock = DockStyle.Top;
            this.m_DocListCaptionBar.MarginWidth = 4;
            // Start and end colours are swapped relative to the skin's slip-panel gradient.
            this.m_DocListCaptionBar.StartColor = skin.StartPageSkin.SlipPanelGradient.EndColor;
            this.m_DocListCaptionBar.EndColor = skin.StartPageSkin.SlipPanelGradient.StartColor;

            this.m_DocListCaptionBar.BackColor = this.BackColor;
            this.m_DocListCaptionBar.Parent = this;

            // 合并所有按钮
            this.m_PrintButton = new FlatButton();
            this.m_PrintButton.BackColor = Color.Transparent;
            this.m_PrintButton.Text = "合并所有";
            this.m_PrintButton.Parent = this.m_DocListCaptionBar;

            Rectangle r = this.m_DocListCaptionBar.ContentBounds;
            // The buttons are placed right to left: this one sits 2 pixels in from the right edge
            // of the caption content area and is vertically centred, e.g. a content height of 24
            // and a button height of 20 gives r.Y + 2.
            this.m_PrintButton.Location = new Point(r.Right - this.m_PrintButton.Width - 2,
                r.Y + (r.Height - this.m_PrintButton.Height) / 2);

            this.m_PrintButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.m_PrintButton.Image = Resources.CombinDoc;
            this.m_PrintButton.ToolTipText = "打开“合并文档列表”对话框";
            this.m_PrintButton.Click += new EventHandler(this.PrintButton_Click);

            // 下移按钮
            this.m_MoveDownButton = new FlatButton();
            this.m_MoveDownButton.BackColor = Color.Transparent;
            this.m_MoveDownButton.Text = "下移文档";
            this.m_MoveDownButton.Image = Resources.MoveDown;
            this.m_MoveDownButton.Parent = this.m_DocListCaptionBar;
            // Placed flush to the left of the merge button and aligned to its top, so the
            // right-anchored buttons keep their order when the panel is resized.
            this.m_MoveDownButton.Location = new Point(this.m_PrintButton.Left - this.m_MoveDownButton.Width,
                this.m_PrintButton.Top);
            this.m_MoveDownButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.m_MoveDownButton.ToolTipText = "下移选中的文档";
            this.m_MoveDownButton.Click += new EventHandler(this.MoveDownButton_Click);

            // 上移按钮
            this.m_MoveUpButton = new FlatButton();
            this.m_MoveUpButton.BackColor = Color.Transparent;
            this.m_MoveUpButton.Text = "上移文档";
            this.m_MoveUpButton.Image = Resources.MoveUp;
            this.m_MoveUpButton.Parent = this.m_DocListCaptionBar;
            this.m_MoveUpButton.Location = new Point(this.m_MoveDownButton.Left - this.m_MoveUpButton.Width,
                this.m_MoveDownButton.Top);

            this.m_MoveUpButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.m_MoveUpButton.ToolTipText = "上移选中的文档";
            this.m_MoveUpButton.Click += new EventHandler(this.MoveUpButton_Click);

            // Reserves the width of the three buttons plus 6 pixels so the caption text does not
            // run under them.
            this.m_DocListCaptionBar.InvalidWidth = this.m_MoveUpButton.Width +
                this.m_MoveDownButton.Width + this.m_PrintButton.Width + 6;

            // 列表控件
            this.m_ContextMenu = new ContextMenuStrip();

            // Context menu for the tree: create a document, or delete the selected one.
            ToolStripMenuItem m = new ToolStripMenuItem();
            m.Text = "创建新病历";
            m.Click += new EventHandler(this.mnuNewDocument_Click);
            this.m_ContextMenu.Items.Add(m);

            m = new ToolStripMenuItem();
            m.Text = "删除选中病历";
            m.Click += new EventHandler(this.mnuDeleteDocument_Click);
            this.m_ContextMenu.Items.Add(m);

            this.m_VirtualTree = new VirtualTree();
            this.m_VirtualTree.SuspendLayout();

            this.m_VirtualTree.BorderStyle = BorderStyle.None;
            this.m_VirtualTree.ContextMenuStrip = this.m_ContextMenu;
            this.m_VirtualTree.RowHeight = 20;
            this.m_VirtualTree.BackColor = this.BackColor;

            this.m_VirtualTree.Columns.Add(new VirtualColumn(" 病历标题", 190));
            this.m_VirtualTree.Columns.Add(new VirtualColumn("创建时间", 88));
            this.m_VirtualTree.Columns.Add(new VirtualColumn("创建人", 60));
            // The modify-time and modifier columns exist only when DisplayEditHistory is on;
            // RefreshDocumentList always adds four sub-items per document, and the last two line
            // up with these columns when they are present.
            if (SystemParam.Instance.SystemOption.DisplayEditHistory)
            {
                this.m_VirtualTree.Columns.Add(new VirtualColumn("修改时间", 88));
                this.m_VirtualTree.Columns.Add(new VirtualColumn("修改人", 60));
            }

            // The tree fills the panel below the caption with a 4-pixel margin on every side;
            // OnSizeChanged applies the same formula to the size.
            this.m_VirtualTree.SetBounds(4, this.m_DocListCaptionBar.Bottom + 4,
                this.Width - 8, this.Height - this.m_DocListCaptionBar.Bottom - 8);
            this.m_VirtualTree.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right;
            this.m_VirtualTree.Parent = this;

            this.m_VirtualTree.PerformLayout();
            // Double-click is the only node action wired here; selection by itself does nothing.
            this.m_VirtualTree.NodeMouseDoubleClick += new VirtualTreeEventHandler(this.VirtualTree_NodeMouseDoubleClick);
        }

        private void MoveDownButton_Click(object sender, EventArgs e)
        {
            // true moves the selected document one place later among its siblings.
            this.MoveSelectedDocument(true);
        }

        private void MoveUpButton_Click(object sender, EventArgs e)
        {
            this.MoveSelectedDocument(false);
        }

        private void PrintButton_Click(object sender, EventArgs e)
        {
            // Opens the visit-level document list through the owning control; nothing happens if
            // that control is gone.
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }
            this.MedDocCtrl.ShowCurrentVisitDocuments();
        }

        /// <summary>
        /// Keeps the tree size equal to the panel size minus the caption and margins, e.g. with
        /// Height 475 and a caption bottom of 24 the tree becomes 443 high; it returns before the
        /// first layout has created the controls.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (this.m_VirtualTree == null || this.m_VirtualTree.IsDisposed)
            {
                return;
            }
            if (this.m_DocListCaptionBar == null || this.m_DocListCaptionBar.IsDisposed)
            {
                return;
            }
            Size size = new Size(this.Width - 8, this.Height - this.m_DocListCaptionBar.Bottom - 8);
            // Assigning only when the size differs avoids a redundant layout pass on the tree.
            if (this.m_VirtualTree.Size != size)
            {
                this.m_VirtualTree.Size = size;
            }
        }

        /// <summary>
        /// 刷新文档列表框
        /// </summary>
        private void RefreshDocumentList()
        {
            // The flag is cleared first, so any return below still counts as a completed refresh
            // until the next notification.
            this.m_bNeedRefreshView = false;
            this.InitUILayout();

            if (this.m_VirtualTree == null || this.m_VirtualTree.IsDisposed)
            {
                return;
            }

            // 先做清除，初始化
            this.m_VirtualTree.SuspendLayout();
            // Clearing Tag drops the document list that MoveSelectedDocument reads, so moves are
            // ignored after a failed or empty load.
            this.m_VirtualTree.Tag = null;
            this.m_VirtualTree.Nodes.Clear();
            this.m_VirtualTree.PerformLayout();

            if (this.m_DocListCaptionBar == null || this.m_DocListCaptionBar.IsDisposed)
            {
                return;
            }
            // This placeholder text stays when the method returns early below; the real count is
            // written only once documents are loaded.
            this.m_DocListCaptionBar.Subhead = "共 {0} 份";
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            UserInfo userInfo = SystemParam.Instance.UserInfo;
            PatientInfo patientInfo = SystemParam.Instance.PatientInfo;
            VisitInfo visitInfo = SystemParam.Instance.VisitInfo;
            // A user, a patient and a visit are all required to query documents; without any one
            // of them the tree stays empty.
            if (userInfo == null || patientInfo == null || visitInfo == null)
            {
                return;
            }
            string visitType = VisitInfo.GetVisitTypeStr(visitInfo);

            JalleRix.DataLayer.MedDocList docs = null;
            // Loads every document for this patient and visit, filtered by the visit type string
            // and visit time; on failure the user is told and the tree stays empty.
            short nRet = DataAccess.GetDocInfos(patientInfo.ID, visitInfo.ID,
                visitType, visitInfo.Time, null, ref docs);
            if (nRet != (short)ReturnCode.SUCCESS)
            {
                JalleRix.Common.GlobalMethods.MessageBox.Show("已有文档列表加载失败!");
                return;
            }
            if (docs == null || docs.Count <= 0)
            {
                return;
            }
            this.m_DocListCaptionBar.Subhead = "共 " + docs.Count + " 份";
            //如果设置了特殊的时间格式，我们就采用它，否则使用默认格式
            string docTimeFormat = "yyyy-MM-dd HH:mm";
            if (!string.IsNullOrEmpty(SystemParam.Instance.SystemOption.DocTimeFormat))
            {
                docTimeFormat = SystemParam.Instance.SystemOption.DocTimeFormat;
            }

            this.m_VirtualTree.SuspendLayout();
            // The loaded list is kept on the tree so MoveSelectedDocument can swap entries in it
            // and save their order.
            this.m_VirtualTree.Tag = docs;
          
            // 未分类项
            VirtualNode noCatNode = new VirtualNode("未被归类的病历");
            noCatNode.ForeColor = Color.Blue;
            noCatNode.Image = Resources.CombinDoc;
            noCatNode.Font = new Font("宋体", 9, FontStyle.Bold);
            noCatNode.Expand();

            //当前登录用户角色对应的病历节点，医生显示医生的病历，否则显示护士的病历
            VirtualNode doctorSharedNode = new VirtualNode
            {
                Text = SystemParam.Instance.UserInfo.Role == UserRole.Doctor ? "医生的病历" : "护士的病历",
                ForeColor = Color.Blue,
                Image = Resources.Share,
                Font = new Font("宋体", 9, FontStyle.Bold)
            };
            doctorSharedNode.Expand();

            // Maps a parent document type ID to its group node, so every document whose type has
            // the same host type lands under one group, e.g. two documents of different types that
            // both host under type X share X's node.
            Hashtable combinDocTable = new Hashtable();
            for (int i = 0; i < docs.Count; i++)
            {
                JalleRix.DataLayer.MedDocInfo docInfo = docs[i];
                if (docInfo == null)
                {
                    continue;
                }

                // Each document node carries its MedDocInfo in Data, which the move, delete and
                // double-click handlers read back.
                VirtualNode docNode = new VirtualNode(docInfo.DocTitle);
                docNode.Data = docInfo;
                VirtualSubItem item = null;
                // The first time column shows either the record time or the document time, chosen
                // by the ShowAsRecordTime option.
                DateTime eventTime = SystemParam.Instance.SystemOption.ShowAsRecordTime ? docInfo.RecordTime : docInfo.DocTime;
                item = new VirtualSubItem(eventTime.ToString(docTimeFormat));
                docNode.SubItems.Add(item);
                item = new VirtualSubItem(docInfo.CreatorName);
                docNode.SubItems.Add(item);
                item = new VirtualSubItem(docInfo.ModifyTime.ToString(docTimeFormat));
                docNode.SubItems.Add(item);
                item = new VirtualSubItem(docInfo.ModifierName);
                docNode.SubItems.Add(item);

                JalleRix.DataLayer.DocTypeInfo docType = null;
                // Documents are grouped by the host type of their own type, so the type cache is
                // consulted twice; a miss at either step sends the document to the unclassified
                // node.
                SysCache.DocTypeCache.Instance.GetDocTypeInfo(docInfo.DocTypeID, ref docType);
                if (docType == null)
                {
                    noCatNode.Nodes.Add(docNode);
                    continue;
                }

                JalleRix.DataLayer.DocTypeInfo parentDocType = null;
                SysCache.DocTypeCache.Instance.GetDocTypeInfo(docType.HostTypeID, ref parentDocType);
                if (parentDocType == null)
                {
                    noCatNode.Nodes.Add(docNode);
                    continue;
                }

                VirtualNode combinNode = null;
                // The first document of each parent type creates and places the group node; later
                // documents reuse it from the table.
                if (!combinDocTable.Contains(parentDocType.DocTypeID))
                {
                    // 创建共享文档节点
                    combinNode = new VirtualNode();
                    combinNode.Text = parentDocType.DocTypeName;
                    combinNode.Tag = parentDocType.DocTypeName;
                    // Tag keeps the type name for use as the combined document title, while Data
                    // marks the node as a group.
                    combinNode.Data = DocumentListForm.COMBIN_NODE_TAG;
                    // Double-click is turned off for expand/collapse here because the double-click
                    // handler uses it to combine the group's documents.
                    combinNode.ExpandDoubleClick = false;
                    combinNode.ForeColor = Color.Blue;
                    combinNode.Expand();
                    combinNode.Image = Resources.CombinDoc;
                    combinNode.Font = new Font("宋体", 9, FontStyle.Bold);

                    // 决定显示在当前用户角色节点下还是根节点下
                    //医生的非护士病历、非医生的护士病历放在当前用户角色节点下，其他情况放在根节点下
                    if (userInfo.Role == UserRole.Doctor && parentDocType.DocRight != "NUR")
                    {
                        doctorSharedNode.Nodes.Add(combinNode);
                    }
                    else if (userInfo.Role != UserRole.Doctor && parentDocType.DocRight == "NUR")
                    {
                        doctorSharedNode.Nodes.Add(combinNode);
                    }
                    else
                    {
                        this.m_VirtualTree.Nodes.Add(combinNode);
                    }

                    combinDocTable.Add(parentDocType.DocTypeID, combinNode);
                }
                else
                {
                    combinNode = combinDocTable[parentDocType.DocTypeID] as VirtualNode;
                }

                combinNode.Nodes.Add(docNode);
            }
            // The table is only needed while building; the group nodes are already attached to the
            // tree or the role node.
            combinDocTable.Clear();

#pragma warning disable 0642
            // Empty container nodes are left out, so the tree can end up holding only root-level
            // groups.
            if (noCatNode.Nodes.Count > 0) this.m_VirtualTree.Nodes.Add(noCatNode);
            if (doctorSharedNode.Nodes.Count > 0) this.m_VirtualTree.Nodes.Add(doctorSharedNode);
#pragma warning restore 0642

            this.m_VirtualTree.PerformLayout();
            JalleRix.Common.GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// 移动当前选中病历的位置
        /// </summary>
        /// <param name="bIsDown"></param>
        private void MoveSelectedDocument(bool bIsDown)
        {
            // Only users whose Power is Nurse and who hold the EditDocument right may reorder;
            // everyone else gets a message and nothing moves.
            if (SystemParam.Instance.UserInfo.Power != UserPower.Nurse ||
                !SystemParam.Instance.UserRight.EditDocument.Value)
            {
                JalleRix.Common.GlobalMethods.MessageBox.Show("您没有权限编辑当前病历!");
                return;
            }

            VirtualNode curNode = this.m_VirtualTree.SelectedNode;
            if (curNode == null)
            {
                return;
            }

            // 父节点下只有一个病历节点
            VirtualNode parentNode = curNode.Parent;
            // Group and container nodes have no parent, and a parent with one child has nothing to
            // swap with, so both cases return.
            if (parentNode == null || parentNode.Nodes.Count <= 1)
            {
                return;
            }

            JalleRix.DataLayer.MedDocInfo docInfo = null;
            // Only document nodes can be moved; group nodes carry a string in Data and stop here.
            docInfo = curNode.Data as JalleRix.DataLayer.MedDocInfo;
            if (docInfo == null)
            {
                return;
            }

            int offset = 1;
            if (!bIsDown)
            {
                offset = -1;
            }
            // The node is moved on screen first; if the tree refuses the move, nothing else
            // changes.
            if (!parentNode.Nodes.Move(curNode, offset))
            {
                return;
            }

            List<JalleRix.DataLayer.MedDocInfo> docs = null;
            // The list saved in Tag by RefreshDocumentList; if Tag does not hold a
            // List<MedDocInfo>, the method stops here with only the on-screen order changed.
            docs = this.m_VirtualTree.Tag as List<JalleRix.DataLayer.MedDocInfo>;
            if (docs == null)
            {
                return;
            }
            int pos = docs.IndexOf(docInfo);
            if (pos < 0)
            {
                return;
            }
            // The neighbour is the sibling node that the tree move just passed, looked up in the
            // flat document list, so the swap follows the order shown under the parent.
            int targetPos = -1;
            // After the move the node it passed sits one step back against the direction of
            // travel: moving down from index 2 to 3 gives sib = 3 - 1 = 2, the node that used to
            // be at index 3.
            int sib = parentNode.Nodes.IndexOf(curNode) - offset;
            if (sib >= 0 && sib < parentNode.Nodes.Count)
            {
                JalleRix.DataLayer.MedDocInfo sibInfo = parentNode.Nodes[sib].Data as JalleRix.DataLayer.MedDocInfo;
                if (sibInfo != null)
                {
                    targetPos = docs.IndexOf(sibInfo);
                }
            }
            // IndexOf yields -1 when the neighbour is not in the list, which ends the move without
            // touching the list.
            if (targetPos < 0 || targetPos > docs.Count - 1)
            {
                return;
            }

            // 移动成功
            JalleRix.DataLayer.MedDocInfo bakInfo = docs[pos];
            docs[pos] = docs[targetPos];
            docs[targetPos] = bakInfo;

            JalleRix.Common.GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            // The whole list's IDs, in their new order and skipping null entries, are sent in one
            // call; the return code of the save is not checked.
            List<string> docIDs = new List<string>();
            for (pos = 0; pos < docs.Count; pos++)
            {
                if (docs[pos] == null)
                {
                    continue;
                }
                docIDs.Add(docs[pos].DocID);
            }

            // 保存修改
            DataAccess.UpdateDocOrder(docIDs);

            JalleRix.Common.GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// 定位到指定文档
        /// </summary>
        /// <param name="szDocID">文档ID</param>
        /// <returns>操作成功返回true，否则返回false</returns>
        private bool LocateToDocument(string szDocID)
        {
            // Finds the current visit's combined document window and asks its editor to scroll to
            // the document; false means the caller must open the document on its own.
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return false;
            }
            if (SystemParam.Instance.PatientInfo == null)
            {
                return false;
            }

            string szPatientID = SystemParam.Instance.PatientInfo.ID;
            // VisitInfo is read without its own null check; only PatientInfo is checked above.
            string szVisitID = SystemParam.Instance.VisitInfo.ID;

            Document.IDocumentForm docForm = null;
            docForm = this.MedDocCtrl.GetCombinDocForm(szPatientID, szVisitID);
            if (docForm == null)
            {
                return false;
            }
            // Only a successful locate brings the combined window to the front; any other return
            // code leaves the windows as they are.
            short nRet = docForm.MedEditor.LocateToDocument(szDocID);
            if (nRet == (short)ReturnCode.SUCCESS)
            {
                // 如果成功定位到该文档的话，则激活包含此文档的窗口.
                docForm.DockHandler.Activate();
                return true;
            }

            return false;
        }

        /// <summary>
        /// 新建病历
        /// </summary>
        private void mnuNewDocument_Click(object sender, EventArgs e)
        {
            // Cancelling the dialog gives focus back to this panel; on OK the tree is only
            // repainted, since the list itself is rebuilt by the save or refresh notifications.
            CreateNewDocForm frmCreateNewDoc = new CreateNewDocForm(this.MedDocCtrl);
            if (frmCreateNewDoc.ShowDialog() != DialogResult.OK)
            {
                this.DockHandler.Activate();
                return;
            }

            this.m_VirtualTree.Invalidate();

            // 如果已经打开某一份文档的话，我们将当前显示对象切换到文档
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }
            // After a new document is created, focus moves to the active document window if there
            // is one.
            if (this.MedDocCtrl.ActiveDocument != null)
            {
                this.MedDocCtrl.ActiveDocument.DockHandler.Activate();
            }
        }

        /// <summary>
        /// 删除文档
        /// </summary>
        private void mnuDeleteDocument_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }
            VirtualNode curNode = this.m_VirtualTree.SelectedNode;
            if (curNode == null)
            {
                return;
            }

            JalleRix.DataLayer.MedDocInfo docInfo = curNode.Data as JalleRix.DataLayer.MedDocInfo;
            if (docInfo == null)
            {
                return;
            }

            JalleRix.Common.GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);

            // DeleteDocument acts on the active document, so the selected document is opened first
            // to make it active; a failure in either step returns focus to this panel.
            short nRet = this.MedDocCtrl.OpenDocument(docInfo);
            if (nRet == (short)ReturnCode.SUCCESS)
            {
                nRet = this.MedDocCtrl.DeleteDocument();
            }
            if (nRet != (short)ReturnCode.SUCCESS)
            {
                this.DockHandler.Activate();
            }

            JalleRix.Common.GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }

        private void VirtualTree_NodeMouseDoubleClick(object sender, VirtualTreeEventArgs e)
        {
            // Ignores double-clicks that hit no part of a node.
            if (e.Node == null || e.Type == HitTestType.None)
            {
                return;
            }
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            JalleRix.DataLayer.MedDocInfo docInfo = e.Node.Data as JalleRix.DataLayer.MedDocInfo;
            if (docInfo != null)
            {
                JalleRix.Common.GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
                // A document already shown in the visit's combined window is located there instead
                // of being opened a second time.
                if (this.LocateToDocument(docInfo.DocID))
                {
                    JalleRix.Common.GlobalMethods.UI.SetCursor(this, Cursors.Default);
                    return;
                }

                this.MedDocCtrl.OpenDocument(docInfo);
                Document.IDocumentForm docForm = this.MedDocCtrl.ActiveDocument;
                // A document that opens in the WAIT state is switched to editing right away.
                if (docForm != null && docForm.Document != null &&
                    docForm.Document.DocState == DocumentState.WAIT)
                {
                    // 如果是休眠态，则自动唤醒
                    this.MedDocCtrl.EditDocument();
                }
                JalleRix.Common.GlobalMethods.UI.SetCursor(this, Cursors.Default);
                return;
            }

            // 否则，判断节点类型
            if (DocumentListForm.COMBIN_NODE_TAG.Equals(e.Node.Data))
            {
                int nCount = e.Node.Nodes.Count;
                if (nCount <= 0)
                {
                    return;
                }

                JalleRix.Common.GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

                List<JalleRix.DataLayer.MedDocInfo> docInfos = new List<JalleRix.DataLayer.MedDocInfo>();
                // Children of group nodes are all document nodes, so the list matches the group's
                // documents in their shown order.
                for (int i = 0; i < nCount; i++)
                {
                    docInfos.Add(e.Node.Nodes[i].Data as JalleRix.DataLayer.MedDocInfo);
                }
                // Opens the group's documents combined, starting at index 0 and titled with the
                // type name kept in the node's Tag.
                this.MedDocCtrl.CombinDocuments(docInfos, 0, e.Node.Tag.ToString());

                JalleRix.Common.GlobalMethods.UI.SetCursor(this, Cursors.Default);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            // The lazily created controls are disposed here one by one; each check skips controls
            // never built because the panel was never refreshed.
            if (this.m_ContextMenu != null && !this.m_ContextMenu.IsDisposed)
            {
                this.m_ContextMenu.Dispose();
            }
            if (this.m_VirtualTree != null && !this.m_VirtualTree.IsDisposed)
            {
                this.m_VirtualTree.Dispose();
            }
            if (this.m_PrintButton != null && !this.m_PrintButton.IsDisposed)
            {
                this.m_PrintButton.Dispose();
            }
            if (this.m_MoveUpButton != null && !this.m_MoveUpButton.IsDisposed)
            {
                this.m_MoveUpButton.Dispose();
            }
            if (this.m_MoveDownButton != null && !this.m_MoveDownButton.IsDisposed)
            {
                this.m_MoveDownButton.Dispose();
            }
            if (this.m_DocListCaptionBar != null && !this.m_DocListCaptionBar.IsDisposed)
            {
                this.m_DocListCaptionBar.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region 变量声明
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 标题栏
        /// </summary>
        private CaptionLabel m_DocListCaptionBar = null;

        /// <summary>
        /// 合并所有按钮
        /// </summary>
        private FlatButton m_PrintButton = null;

        /// <summary>
        /// 上移按钮
        /// </summary>
        private FlatButton m_MoveUpButton = null;

        /// <summary>
        /// 下移按钮
        /// </summary>
        private FlatButton m_MoveDownButton = null;

        /// <summary>
        /// Document tree whose Tag holds the document list loaded by the last successful refresh.
        /// </summary>
        private VirtualTree m_VirtualTree = null;

        private ContextMenuStrip m_ContextMenu = null;

        /// <summary>
        /// Set by every change notification and cleared at the start of RefreshDocumentList; it
        /// tells OnActiveContentChanged whether a rebuild is still owed.
        /// </summary>
        private bool m_bNeedRefreshView = false;
        #endregion
    }
}
