/*
 * Builds a tree of the document types the current user may create for the current visit. Grouping
 * (host) types sit at the top, with creatable child types beneath them, and each child type is
 * filled with the user's templates only when it is first expanded. A double-click on a child type
 * creates a document without a user template. A double-click on a template creates one from it
 * after an optional approval check, and both routes may then fold the new document into a combined
 * progress-record document. Rebuilds are deferred: events set flags or request a refresh, and the
 * tree is rebuilt only while this form is the active content of its dock pane; in dialog mode the
 * tree is built on Shown, and a successful creation closes the dialog with OK.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using JalleRix.DataLayer;
using JalleRix.CtrlsLib.VirtualTreeView;
using JalleRix.Common;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Dialogs;
using JalleRix.MedDoc.Document;
using JalleRix.MedDoc.Properties;
using JalleRix.MedDoc.SysCache;

namespace JalleRix.MedDoc.DockForms
{
    /// <summary>
    /// 创建新病历窗体
    /// </summary>
    internal class CreateNewDocForm : DockContentBase
    {
        #region 字段

        private IContainer components;
        private VirtualTree virtualTree1;
        private ContextMenuStrip cmenuTempletList;
        private ToolStripMenuItem mnuCollapseAll;
        private ToolStripMenuItem mnuManageTemplet;
        /// <summary>
        /// Maps template ID to its tree node while one type's templates are being linked;
        /// LoadTempletNodes fills and clears it, and AddTempletTreeNode reads it to find parent
        /// folders.
        /// </summary>
        private Hashtable m_htTempletItemList;
        /// <summary>
        /// Set when a user template is saved, so the next activation rebuilds the tree;
        /// RefreshDocTypeList clears it on entry.
        /// </summary>
        private bool m_bNeedRefreshView = false;
        /// <summary>
        /// Set only by ShowDialog. It makes OnShown build the tree at once, and makes both Open
        /// methods disable the tree and close the dialog with OK.
        /// </summary>
        private bool m_bShowAsDialog = false;
        #endregion
        #region 实现IDisposable接口方法,用于释放资源


        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing">对象资源的释放标志</param>
        protected override void Dispose(bool disposing)
        {
            // components is created by InitializeComponent, which runs in OnLoad, so it is still
            // null if the form is disposed without ever being loaded.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region 组件设计器生成的代码


        /// <summary>
        /// 设计器支持所需的方法, 不要修改
        /// 使用代码编辑器修改此方法的内容
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.virtualTree1 = new JalleRix.CtrlsLib.VirtualTreeView.VirtualTree();
            this.cmenuTempletList = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuCollapseAll = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuManageTemplet = new System.Windows.Forms.ToolStripMenuItem();
            this.cmenuTempletList.SuspendLayout();
            this.SuspendLayout();
            // 
            // virtualTree1
            // 
            this.virtualTree1.ContextMenuStrip = this.cmenuTempletList;
            this.virtualTree1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.virtualTree1.Location = new System.Drawing.Point(0, 0);
            this.virtualTree1.Name = "virtualTree1";
            this.virtualTree1.ShowToolTip = false;
            this.virtualTree1.Size = new System.Drawing.Size(311, 517);
            this.virtualTree1.TabIndex = 0;
            this.virtualTree1.Text = "virtualTree1";
            this.virtualTree1.NodeMouseDoubleClick += new JalleRix.CtrlsLib.VirtualTreeView.VirtualTreeEventHandler(this.virtualTree1_NodeMouseDoubleClick);
            this.virtualTree1.AfterExpand += new JalleRix.CtrlsLib.VirtualTreeView.VirtualTreeEventHandler(this.virtualTree1_AfterExpand);
            // 
            // cmenuTempletList
            // 
            this.cmenuTempletList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuCollapseAll,
            this.mnuManageTemplet});
            this.cmenuTempletList.Name = "cmenuTempletList";
            this.cmenuTempletList.Size = new System.Drawing.Size(161, 98);
            this.cmenuTempletList.Opened += new System.EventHandler(this.cmenuTempletList_Opened);
            // 
            // mnuCollapseAll
            // 
            this.mnuCollapseAll.Name = "mnuCollapseAll";
            this.mnuCollapseAll.Size = new System.Drawing.Size(160, 22);
            this.mnuCollapseAll.Text = "折叠所有节点";
            this.mnuCollapseAll.Click += new System.EventHandler(this.mnuCollapseAll_Click);
            // 
            // mnuManageTemplet
            // 
            this.mnuManageTemplet.Name = "mnuManageTemplet";
            this.mnuManageTemplet.Size = new System.Drawing.Size(160, 22);
            this.mnuManageTemplet.Text = "管理模板";
            this.mnuManageTemplet.Click += new System.EventHandler(this.mnuManageTemplet_Click);
            // 
            // CreateNewDocForm
            // 
            this.ClientSize = new System.Drawing.Size(311, 521);
            this.Controls.Add(this.virtualTree1);
            this.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Name = "CreateNewDocForm";
            this.Padding = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.Text = "创建新病历";
            this.cmenuTempletList.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region 构造方法

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="medDocCtrl">病历控件对象</param>
        public CreateNewDocForm(MedDocCtrl medDocCtrl) : base(medDocCtrl)
        {
            // The user cannot close this pane, and HideOnClose keeps the same instance when it is
            // closed by code; it docks left by default but may be moved to any edge.
            this.CloseButtonVisible = false;
            this.HideOnClose = true;
            this.ShowHint = DockState.DockLeft;
            this.DockAreas = DockAreas.DockLeft | DockAreas.DockRight | DockAreas.DockTop | DockAreas.DockBottom;
        }
        #endregion

        #region 重写基类虚函数
        /// <summary>
        /// 引发 Load 事件
        /// </summary>
        /// <param name="e">包含事件数据的 EventArgs</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Child controls are built here, after base.OnLoad, rather than in the constructor. So
            // virtualTree1 and the menu are null until the form loads, and Load handlers run
            // before they exist.
            InitializeComponent();
            this.UpdateBounds();
            this.Icon = Resources.NewDocIcon;
        }

        /// <summary>
        /// 引发 Shown 事件
        /// </summary>
        /// <param name="e">包含事件数据的 EventArgs</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            this.virtualTree1.SuspendLayout();
            // Column order must match the sub-items LoadTempletNodes adds to each template node:
            // name, creator, update time as yyyy-MM-dd, department.
            this.virtualTree1.Columns.Add(new VirtualColumn("模板名称", 236));
            this.virtualTree1.Columns.Add(new VirtualColumn("创建人", 50, ContentAlignment.MiddleCenter));
            this.virtualTree1.Columns.Add(new VirtualColumn("更新时间", 72, ContentAlignment.MiddleCenter));
            this.virtualTree1.Columns.Add(new VirtualColumn("所属科室", 120, ContentAlignment.MiddleLeft));
            this.virtualTree1.PerformLayout();
            // When docked, the tree is built by the activation handlers; a modal dialog does not
            // go through that path, so it is built here.
            if (m_bShowAsDialog)
            {
                this.RefreshDocTypeList();
            }
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// 以对话框模式显示此窗体
        /// </summary>
        /// <returns></returns>
        public new DialogResult ShowDialog()
        {
            // Must be set before base.ShowDialog, because OnShown runs during the modal call and
            // reads it.
            m_bShowAsDialog = true;

            this.ShowInTaskbar = false;
            this.MinimizeBox = false;

            // With a usable top-level parent, the dialog is centred on it by hand, 24 pixels above
            // true centre.
            Control topForm = GlobalMethods.UI.GetTopLevelParent(this.MedDocCtrl);
            if (topForm == null || topForm.IsDisposed)
            {
                // Without a usable top-level parent, WinForms centres the dialog over its owner
                // instead.
                this.StartPosition = FormStartPosition.CenterParent;
            }
            else
            {
                this.StartPosition = FormStartPosition.Manual;
                Point p = Point.Empty;
                // Height is fixed first because the vertical position depends on it. For a parent
                // at Top 100 with Height 900, Y = 100 + (900 - 521) / 2 - 24 = 100 + 189 - 24 =
                // 265 with integer division. Width is whatever the form has at this point.
                this.Height = 500 + 21;
                p.X = topForm.Left + (topForm.Width - this.Width) / 2;
                p.Y = topForm.Top + (topForm.Height - this.Height) / 2 - 24;
                this.Location = p;
            }

            return base.ShowDialog();
        }
        #endregion

        #region 事件处理

        /// <summary>
        /// 用户信息发生改变时引发此事件
        /// </summary>
        protected override void OnSysInfoChanged()
        {
            // With no pane, the form is not docked anywhere and there is nothing to refresh.
            if (this.Pane == null || this.Pane.IsDisposed)
            {
                return;
            }

            // A hidden pane is skipped here; it is rebuilt later in OnActiveContentChanged once
            // UserInfoUpdated is seen there.
            if (this.Pane.ActiveContent == this)
            {
                this.OnRefreshView();
            }
        }


        /// <summary>
        /// 用户模板被保存后引发此事件
        /// </summary>
        /// <param name="e">包含事件数据的UserTempletSavedEventArgs</param>
        protected override void OnUserTempletSaved(UserTempletSavedEventArgs e)
        {
            // The flag is set before the pane checks, so a save seen while this form is hidden or
            // undocked still rebuilds the tree on its next activation.
            m_bNeedRefreshView = true;
            if (this.Pane == null || this.Pane.IsDisposed)
            {
                return;
            }
            if (this.Pane.ActiveContent == this)
            {
                RefreshDocTypeList();
            }
        }

        /// <summary>
        /// 是否活动文档面板发生了改变
        /// </summary>
        protected override void OnActiveContentChanged()
        {
            if (this.Pane == null || this.Pane.IsDisposed)
            {
                return;
            }
            if (this.Pane.ActiveContent != this)
            {
                return;
            }
            // Either the base class's UserInfoUpdated or a pending template save triggers a
            // rebuild. Otherwise, switching back to this pane keeps the current tree and its
            // expanded state.
            if (UserInfoUpdated || m_bNeedRefreshView)
            {
                RefreshDocTypeList();
            }
        }

        /// <summary>
        /// 刷新视图
        /// </summary>
        public override void OnRefreshView()
        {
            // Uses the same active-content gate as the other handlers, so a refresh requested
            // while the pane is hidden does nothing and sets no pending flag.
            base.OnRefreshView();
            if (this.Pane == null || this.Pane.IsDisposed)
            {
                return;
            }
            if (this.Pane.ActiveContent == this)
            {
                RefreshDocTypeList();
            }
        }
        #endregion

        #region 辅助操作方法


        /// <summary>
        /// 刷新文档类型树
        /// </summary>
        private void RefreshDocTypeList()
        {
            // The tree is emptied and the pending flag cleared before any check. A failed check or
            // load therefore leaves an empty tree and no pending refresh, and Update repaints it
            // empty while the lists load.
            virtualTree1.SuspendLayout();
            this.virtualTree1.Nodes.Clear();
            this.virtualTree1.PerformLayout();
            this.virtualTree1.Update();
            m_bNeedRefreshView = false;

            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            // A nonzero result from the base-info check stops the build without a message.
            short shRet = this.MedDocCtrl.CheckSysBaseInfo(true);
            if (shRet != 0)
            {
                return;
            }

            List<DocTypeInfo> docTypeInfoList = null;
            // A failure to load the type list is reported to the user, unlike the base-info check
            // above.
            shRet = DataAccess.GetDocTypeInfos(out docTypeInfoList);
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("主文档类型列表加载失败!");
                return;
            }

            UserInfo userInfo = SystemParam.Instance.UserInfo;
            VisitInfo visitInfo = SystemParam.Instance.VisitInfo;

            // Each type is kept only if its ApplyEvn and DocRight equal these two strings exactly.
            string strDocRight = UserInfo.GetDocRight(userInfo);
            string strEnv = VisitInfo.GetVisitTypeStr(visitInfo);

            Hashtable hashTable = new Hashtable();

            virtualTree1.SuspendLayout();
            // First pass: the index advances only past kept child types, and every other item is
            // removed in place. Host types become top-level nodes and are removed as well, so only
            // child types remain for the second pass. Example: [H host, C child, D host with
            // result 2, X invalid] ends as [C], with one top-level node for H.
            for (int i = 0; i < docTypeInfoList.Count; )
            {
                DocTypeInfo item = docTypeInfoList[i];
                //判断环境和权限符合
                if (item == null || !item.IsValid || item.ApplyEvn != strEnv || item.DocRight != strDocRight)
                {
                    docTypeInfoList.RemoveAt(i);
                    continue;
                }
                //判断科室病历标记
                if (!item.IsHostType)
                {
                    i++;
                    continue;
                }
                // A result of 2 drops this host type. Any other nonzero result ends the first pass
                // at once, leaving the items from this index onward in the list.
                shRet = DocTypeCache.Instance.IsDeptDocType(item.DocTypeID);
                if (shRet == 2)
                {
                    docTypeInfoList.RemoveAt(i);
                    continue;
                }
                if (shRet != 0)
                {
                    break;
                }

                // Host nodes are expanded before being added, so their child types show as soon as
                // the tree is built.
                VirtualNode node = new VirtualNode();
                node.Expand();
                node.Text = item.DocTypeName;
                node.Data = item;
                node.ForeColor = Color.Blue;
                node.Font = new Font("宋体", 9f, FontStyle.Bold);
                virtualTree1.Nodes.Add(node);
                // On duplicate host IDs, the first node receives the children, while every
                // duplicate still appears as its own top-level node.
                if (!hashTable.Contains(item.DocTypeID))
                {
                    hashTable.Add(item.DocTypeID, node);
                }
                docTypeInfoList.RemoveAt(i);
            }

            // Second pass: each remaining child type that can be created is hung under its host
            // node. A type whose HostTypeID matches no host node built above is not shown.
            for (int i = 0; i < docTypeInfoList.Count; ++i)
            {
                DocTypeInfo docTypeInfo = docTypeInfoList[i];
                if (!docTypeInfo.CanCreate)
                {
                    continue;
                }
                VirtualNode node = new VirtualNode();
                node.Data = docTypeInfo;
                node.Text = docTypeInfo.DocTypeName;
                node.ExpandDoubleClick = false;
                node.Image = Resources.DocType;
                // The "<空>" placeholder makes the node expandable and marks its templates as not
                // yet loaded; virtualTree1_AfterExpand replaces it through LoadTempletNodes.
                node.Nodes.Add(new VirtualNode("<空>"));
                node.ToolTipText = string.Format("“{0}”双击使用系统默认模板创建", node.Text);
                VirtualNode hostNode = hashTable[docTypeInfo.HostTypeID] as VirtualNode;
                if (hostNode != null)
                {
                    hostNode.Nodes.Add(node);
                }
            }

            virtualTree1.PerformLayout();
        }


        /// <summary>
        /// 加载制定文档类型的模板到文档类型树的子节点上.
        /// </summary>
        /// <param name="docTypeNode">文档类型结点</param>
        private void LoadTempletNodes(VirtualNode docTypeNode)
        {
            // Fills one child-type node with the user's templates in three groups. It replaces all
            // existing children, including the placeholder, so it also serves to reload after
            // template management.
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            UserInfo userInfo = SystemParam.Instance.UserInfo;
            if (userInfo == null)
            {
                return;
            }
            // Once the children are cleared, an early return below leaves the node with no
            // children. virtualTree1_AfterExpand then never loads it again until the tree is
            // rebuilt.
            virtualTree1.SuspendLayout();

            //清空节点
            docTypeNode.Nodes.Clear();
            virtualTree1.PerformLayout();

            //获取文档类型
            DocTypeInfo docType = docTypeNode.Data as DocTypeInfo;
            if (docType == null)
            {
                return;
            }
            string strDocType = docType.DocTypeID;

            //获取模板列表
            List<TempletInfo> templetInfos = null;
            // Only the document type is passed as a filter; the empty strings leave the other
            // filters open, and grouping by owner and share level happens below.
            short shRet = DataAccess.GetUserTempletInfos(string.Empty, strDocType, string.Empty, ref templetInfos);
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("用户模板列表加载失败!");
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                return;
            }

            if (templetInfos == null)
            {
                templetInfos = new List<TempletInfo>();
            }

            if (m_htTempletItemList == null)
            {
                m_htTempletItemList = new Hashtable();
            }
            m_htTempletItemList.Clear();

            string strDeptCode = userInfo.DeptCode;
            string defaultTempletID = null;
            // The result code is ignored here; the department default only decides which template
            // node is underlined below.
            shRet = DataAccess.GetDeptDefaultTemplet(strDeptCode, strDocType, ref defaultTempletID);
            // The three group roots are always added, in this order: the user's own templates,
            // templates shared by others in the user's department, and templates shared
            // hospital-wide by other departments.
            virtualTree1.SuspendLayout();

            //生成“我创建的模板”、“科室共享的模板”和“全院共享的模板”节点
            VirtualNode myTempletRoot = new VirtualNode("我创建的模板");
            myTempletRoot.Image = Resources.Share;
            docTypeNode.Nodes.Add(myTempletRoot);

            VirtualNode deptTempletRoot = new VirtualNode("我科其他人共享的模板");
            deptTempletRoot.Image = Resources.Share;
            docTypeNode.Nodes.Add(deptTempletRoot);

            VirtualNode hospitalTempletRoot = new VirtualNode("全院其他科共享的模板");
            hospitalTempletRoot.Image = Resources.Share;
            docTypeNode.Nodes.Add(hospitalTempletRoot);

            //将子节点按照名称的顺序添加到容器节点
            for (int i = 0; i < templetInfos.Count; )
            {
                // First pass: invalid templates are removed in place. A node with its three
                // sub-items and status icon is built for each valid one, folders included, in the
                // order the list arrives; only the first node for a repeated TempletID goes into
                // the map.
                TempletInfo templetInfo = templetInfos[i];
                if (!templetInfo.IsValid)
                {
                    templetInfos.RemoveAt(i);
                    continue;
                }
                i++;
                VirtualNode templetNode = new VirtualNode();
                templetNode.Data = templetInfo;
                templetNode.Text = templetInfo.TempletName;
                VirtualSubItem subItem = new VirtualSubItem();
                subItem.Text = templetInfo.CreatorName;
                subItem.Alignment = Alignment.Center;
                templetNode.SubItems.Add(subItem);

                subItem = new VirtualSubItem();
                subItem.Text = templetInfo.ModifyTime.ToString("yyyy-MM-dd");
                subItem.Alignment = Alignment.Center;
                templetNode.SubItems.Add(subItem);

                subItem = new VirtualSubItem();
                subItem.Text = templetInfo.DeptName;
                subItem.Alignment = Alignment.Left;
                templetNode.SubItems.Add(subItem);

                SetTempletNodeImage(templetNode, templetInfo);
                if (!m_htTempletItemList.Contains(templetInfo.TempletID))
                {
                    m_htTempletItemList.Add(templetInfo.TempletID, templetNode);
                }
                if (templetInfo.TempletID == defaultTempletID)
                {
                    templetNode.Font = new Font("宋体", 9f, FontStyle.Underline);
                }
            }

            //建立模板节点级联关系
            for (int i = 0; i < templetInfos.Count; i++)
            {
                // Second pass: each node is placed into one group. A template the user created
                // goes to the user's group first, a "D" share level counts only within the user's
                // department, and "H" goes hospital-wide; any other template is not placed.
                TempletInfo templetInfo = templetInfos[i];
                if (templetInfo == null)
                {
                    continue;
                }
                // Other people's folders are not placed directly; they enter the tree only when
                // AddTempletTreeNode pulls them in as the parent of a placed template.
                if (templetInfo.IsFolder && templetInfo.CreatorID != userInfo.ID)
                {
                    //只有作为容器的文件夹需要显示
                    continue;
                }
                object obj = m_htTempletItemList[templetInfo.TempletID];
                VirtualNode templetNode = obj as VirtualNode;
                if (templetNode != null)
                {
                    if (templetInfo.CreatorID == userInfo.ID)
                    {
                        AddTempletTreeNode(myTempletRoot, templetNode);
                    }
                    else if (templetInfo.ShareLevel == "D" && templetInfo.DeptCode == userInfo.DeptCode)
                    {
                        AddTempletTreeNode(deptTempletRoot, templetNode);
                    }
                    else if (templetInfo.ShareLevel == "H")
                    {
                        AddTempletTreeNode(hospitalTempletRoot, templetNode);
                    }
                }
            }

            // The map is emptied right after linking. AddTempletTreeNode returns early on a null
            // map and falls back to the root on a missing parent, so it only works as intended
            // between the fill above and this line.
            m_htTempletItemList.Clear();

            //如果节点为空添加一个啥也没的子节点,用于让窗体能够展开节点
            if (myTempletRoot.Nodes.Count <= 0)
            {
                // Empty groups get a "<空>" child so they can still be expanded. Group roots sit
                // below level 1, so virtualTree1_AfterExpand never treats this placeholder as a
                // load marker.
                myTempletRoot.Nodes.Add(new VirtualNode("<空>"));
            }
            if (deptTempletRoot.Nodes.Count <= 0)
            {
                deptTempletRoot.Nodes.Add(new VirtualNode("<空>"));
            }
            if (hospitalTempletRoot.Nodes.Count <= 0)
            {
                hospitalTempletRoot.Nodes.Add(new VirtualNode("<空>"));
            }

            virtualTree1.PerformLayout();
        }


        /// <summary>
        /// 根据模板状态设置模板节点图标
        /// </summary>
        /// <param name="node"></param>
        /// <param name="templetInfo"></param>
        private void SetTempletNodeImage(VirtualNode node, TempletInfo templetInfo)
        {
            // Folders get only the folder icon and no tooltip; whether other templates get a
            // tooltip depends on the approval option.
            if (node == null || templetInfo == null)
            {
                return;
            }
            if (templetInfo.IsFolder)
            {
                node.Image = Resources.FolderOpen;
                return;
            }
            // With approval checking turned off, every template looks the same, and
            // TestTempletCheckStatus lets every one through.
            if (!SystemParam.Instance.SystemOption.NeedCheckTemplet)
            {
                node.ToolTipText = "双击使用此模板创建病历";
                node.Image = Resources.TempletNoCheck;
                return;
            }
            string strMsg = string.Empty;
            // The hint about editing the template is added to unapproved tooltips only for users
            // with the template-editing right.
            if (SystemParam.Instance.UserRight.EditTemplet.Value)
            {
                strMsg = "\n您可以点击【工具】->【管理病历大模板】修改模板内容.";
            }
            // FailPass shows red, Modified blue, SuccessPass black, and None or any other status
            // blue-violet. An empty check message is shown as "无".
            if (templetInfo.CheckStatus == TempletCheckStatus.FailPass)
            {
                node.ForeColor = Color.Red;
                node.Image = Resources.TempletHasBug;
                string str = templetInfo.CheckMessage;
                if (GlobalMethods.AppMisc.IsEmptyString(str))
                {
                    str = "无";
                }
                node.ToolTipText = "已审核,未通过,反馈信息：" + str + strMsg;
            }
            else if (templetInfo.CheckStatus == TempletCheckStatus.Modified)
            {
                node.ForeColor = Color.Blue;
                node.Image = Resources.TempletAffirm;
                string str = templetInfo.CheckMessage;
                if (GlobalMethods.AppMisc.IsEmptyString(str))
                {
                    str = "无";
                }
                node.ToolTipText = "已修改确认,未审核,前反馈信息：" + str + strMsg;
            }
            else if (templetInfo.CheckStatus == TempletCheckStatus.SuccessPass)
            {
                node.ForeColor = Color.Black;
                node.Image = Resources.TempletPass;
                node.ToolTipText = "已被审核通过!";
            }
            else
            {
                node.ForeColor = Color.BlueViolet;
                node.Image = Resources.TempletNoCheck;
                node.ToolTipText = "该模板病案部门尚未审核!" + strMsg;
            }
        }

        /// <summary>
        /// 将指定文档模板的节点根据层次关系添加到指定的容器节点
        /// </summary>
        /// <param name="rootNode">容器节点</param>
        /// <param name="templetNode">文档模板节点</param>
        private void AddTempletTreeNode(VirtualNode rootNode, VirtualNode templetNode)
        {
            // Attaches a template node under its parent folder node, then climbs and attaches each
            // ancestor in turn until one with no parent ID, or none in the map, is hung on
            // rootNode. A node that already has a parent stays where it is, which ends the climb
            // when the chain meets an attached ancestor. Example: C in folder B in folder A gives
            // C under B, B under A, A under rootNode, and processing B later returns at once. A
            // folder therefore lands in the group of the first template that reaches it.
            if (rootNode == null || templetNode == null || templetNode.Parent != null)
            {
                return;
            }
            TempletInfo templetInfo = templetNode.Data as TempletInfo;
            if (templetInfo == null)
            {
                return;
            }
            if (m_htTempletItemList == null)
            {
                return;
            }
            if (GlobalMethods.AppMisc.IsEmptyString(templetInfo.ParentID))
            {
                rootNode.Nodes.Add(templetNode);//直接添加此节点到容器节点
                return;
            }

            // A parent ID that is not in the map, such as one removed as invalid, puts the node
            // straight on the group root.
            VirtualNode parentNode = m_htTempletItemList[templetInfo.ParentID] as VirtualNode;
            if (parentNode == null)
            {
                rootNode.Nodes.Add(templetNode);
                return;
            }
            parentNode.Nodes.Add(templetNode);
            this.AddTempletTreeNode(rootNode, parentNode);
        }

        /// <summary>
        /// 打开系统模板
        /// </summary>
        /// <param name="docTypeInfo"></param>
        private void OpenSystemTemplet(DocTypeInfo docTypeInfo)
        {
            // Creates a document of a child type with no user template; host types are rejected.
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }
            if (docTypeInfo == null || docTypeInfo.IsHostType)
            {
                return;
            }

            // In dialog mode the tree is disabled so a second double-click cannot start another
            // creation; setting DialogResult below then closes the modal form.
            if (m_bShowAsDialog)
            {
                virtualTree1.Enabled = false;
            }
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            // The result of CreateDocument is not checked. Success is judged by the active
            // document being new, and that document is then put into edit mode.
            this.MedDocCtrl.CreateDocument(docTypeInfo, null);
            IDocumentForm activeDoc = this.MedDocCtrl.ActiveDocument;
            if (activeDoc != null && activeDoc.Document != null && activeDoc.Document.DocState == DocumentState.InNew)
            {
                this.MedDocCtrl.EditDocument();
            }
            // May save, close and merge the new document into a combined progress record, which
            // replaces the active document.
            this.SwitchToCombin();
            if (m_bShowAsDialog)
            {
                this.DialogResult = DialogResult.OK;
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }


        /// <summary>
        /// 打开用户模板
        /// </summary>
        /// <param name="templetInfo">模板信息</param>
        private void OpenUserTemplet(TempletInfo templetInfo)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }
            if (templetInfo == null || templetInfo.IsFolder)
            {
                return;
            }
            // Approval is checked before the document type is looked up, so a blocked template
            // shows only its status message.
            if (!TestTempletCheckStatus(templetInfo))
            {
                return;
            }

            DocTypeInfo docTypeInfo = null;
            // The document type comes from the template itself through DocTypeCache, not from the
            // tree node.
            short shRet = DocTypeCache.Instance.GetDocTypeInfo(templetInfo.DocTypeID, ref docTypeInfo);
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("模板对应的文档类型信息查询失败,无法创建文档!");
                return;
            }
            // From here on the steps match OpenSystemTemplet, except that the template is passed
            // to CreateDocument.
            if (m_bShowAsDialog)
            {
                virtualTree1.Enabled = false;
            }
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            this.MedDocCtrl.CreateDocument(docTypeInfo, templetInfo);
            IDocumentForm activeDoc = this.MedDocCtrl.ActiveDocument;
            if (activeDoc != null && activeDoc.Document != null && activeDoc.Document.DocState == DocumentState.InNew)
            {
                this.MedDocCtrl.EditDocument();
            }
            this.SwitchToCombin();
            if (m_bShowAsDialog)
            {
                this.DialogResult = DialogResult.OK;
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// 测试指定的模板是否通过病案部门审核
        /// </summary>
        /// <param name="templetInfo">模板信息</param>
        /// <returns>是否通过测试</returns>
        private bool TestTempletCheckStatus(TempletInfo templetInfo)
        {
            // Returns whether a template may be used. When blocked, it shows the reason and
            // reactivates this dock content so focus returns here after the message box.
            if (!SystemParam.Instance.SystemOption.NeedCheckTemplet)
            {
                return true;
            }
            // None, Modified and FailPass block use; SuccessPass and any other status pass.
            if (templetInfo.CheckStatus == TempletCheckStatus.None)
            {
                GlobalMethods.MessageBox.Show(string.Format("“{0}”模板病案部门尚未审核,暂无法使用!", templetInfo.TempletName));
                this.DockHandler.Activate();
                return false;
            }
            if (templetInfo.CheckStatus == TempletCheckStatus.Modified)
            {
                GlobalMethods.MessageBox.Show(
                    string.Format("“{0}”模板已被修改,尚未审核,暂无法使用!\n前反馈信息：{1}", templetInfo.TempletName,
                                  templetInfo.CheckMessage));
                this.DockHandler.Activate();
                return false;
            }
            if (templetInfo.CheckStatus == TempletCheckStatus.FailPass)
            {
                GlobalMethods.MessageBox.Show(
                    string.Format("“{0}”模板没有通过病案部门审核,暂无法使用!\n反馈信息：{1}", templetInfo.TempletName,
                                  templetInfo.CheckMessage));
                this.DockHandler.Activate();
                return false;
            }
            return true;
        }


        /// <summary>
        /// 如果系统启用了病程智能合并,并且设置了启用病程智能合并提示,
        /// 并且当前确认的文档是病程记录层次的病历,并且所属的病历分组存在特定病历
        /// 则将该病历和病历分组下的特定病历进行合并.
        /// </summary>
        private void SwitchToCombin()
        {
            // Both configuration switches default to false, so without them merging never happens.
            if (!SystemConfig.GetConfigData("MainForm.ShowCombinCreateConfig", false))
            {
                return;
            }
            if (!SystemConfig.GetConfigData("MainForm.CombinCreateEnabled", false))
            {
                return;
            }
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }
            IDocumentForm activeDoc = this.MedDocCtrl.ActiveDocument;
            if (activeDoc == null || activeDoc.Document == null)
            {
                return;
            }
            //下级文档类型ID
            string strDocTypeID = activeDoc.Document.DocTypeID;
            // Lookup result codes are ignored here; a missing type leaves docType null and ends
            // the method.
            DocTypeInfo docType = null;
            DocTypeCache.Instance.GetDocTypeInfo(strDocTypeID, ref docType);
            if (docType == null)
            {
                return;
            }

            //上级文档类型ID
            string strDocPrentTypeID = docType.HostTypeID;
            DocTypeInfo docPrentType = null;
            DocTypeCache.Instance.GetDocTypeInfo(strDocPrentTypeID, ref docPrentType);
            // Merging applies only when the new document's host type is named exactly "病程记录".
            if (docPrentType == null || docPrentType.DocTypeName != "病程记录")
            {
                return;
            }

            string strPatientID = activeDoc.Document.PatientID;
            string strCurrentDocID = activeDoc.Document.DocID;

            string strVisitID = activeDoc.Document.VisitID;
            DateTime visitTime = activeDoc.Document.VisitTime;
            string strVisitType = activeDoc.Document.VisitType;

            //遍历同一个上级文档类型的病历
            MedDocList medDocInfos = null;
            // Loads every document of the same patient visit; the loop below keeps those whose
            // type shares the new document's host type.
            DataAccess.GetDocInfos(strPatientID, strVisitID, strVisitType, visitTime, null, ref medDocInfos);
            if (medDocInfos == null || medDocInfos.Count <= 0)
            {
                return;
            }

            MedDocList childDocInfos = new MedDocList();
            for (int i = 0; i < medDocInfos.Count; i++)
            {
                MedDocInfo medDocInfo = medDocInfos[i];
                strDocTypeID = medDocInfo.DocTypeID;
                docType = null;
                DocTypeCache.Instance.GetDocTypeInfo(strDocTypeID, ref docType);
                if (docType == null)
                {
                    continue;
                }
                if (docType.HostTypeID != strDocPrentTypeID)
                {
                    continue;
                }
                childDocInfos.Add(medDocInfo);
            }
            // Nothing is merged unless at least one stored document shares the host type.
            // Otherwise the new document is saved, added to the list and closed before
            // CombinDocuments merges them all. Any failing step stops the method there, so a
            // failed close leaves the document saved but not merged.
            if (childDocInfos == null || childDocInfos.Count <= 0)
            {
                return;
            }
            //关闭当前文档
            short shRet = this.MedDocCtrl.SaveDocument(false);
            if (shRet != 0)
            {
                return;
            }
            childDocInfos.Add(activeDoc.Document.ToDocInfo());
            if (this.MedDocCtrl.CloseDocument() != 0)
            {
                return;
            }
            shRet = this.MedDocCtrl.CombinDocuments(childDocInfos, 0, "病程记录");
            //打开合并后的病历
            if (shRet != 0)
            {
                return;
            }
            activeDoc = this.MedDocCtrl.ActiveDocument;
            if (activeDoc == null || activeDoc.Document == null)
            {
                return;
            }
            // Edit mode is entered only when the merged document is a combined one and the editor
            // could move to the new record, which is found by the DocID taken before closing.
            if (!activeDoc.Document.IsCombinDoc)
            {
                return;
            }
            //定位到上级中的当前记录
            if (activeDoc.MedEditor.LocateToDocument(strCurrentDocID) == 0)
            {
                this.MedDocCtrl.EditDocument();
            }
        }
        #endregion


        #region 文档类型树的事件处理

        /// <summary>
        /// 引发虚拟树的 AfterExpand 事件
        /// </summary>
        /// <param name="sender">发送此事件的对象</param>
        /// <param name="e">包含事件数据的 VirtualTreeEventArgs</param>
        private void virtualTree1_AfterExpand(object sender, VirtualTreeEventArgs e)
        {
            // Only level-1 nodes, the child types, load templates, and only while their first
            // child is the "<空>" placeholder. So each type loads once per tree build.
            if (e.Node == null || e.Node.Level != 1)
            {
                return;
            }
            if (e.Node.Nodes.Count <= 0)
            {
                return;
            }
            if (e.Node.Nodes[0].Text != "<空>")
            {
                return;
            }
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            this.LoadTempletNodes(e.Node);
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// 引发虚拟树的 NodeMouseDoubleClick 事件
        /// </summary>
        /// <param name="sender">发送此事件的对象</param>
        /// <param name="e">包含事件数据的 VirtualTreeEventArgs</param>
        private void virtualTree1_NodeMouseDoubleClick(object sender, VirtualTreeEventArgs e)
        {
            // Nodes without data, such as group roots and placeholders, are ignored, as are host
            // types and folders.
            if (e.Node == null || e.Node.Data == null)
            {
                return;
            }
            DocTypeInfo docTypeInfo = e.Node.Data as DocTypeInfo;
            if (docTypeInfo != null && !docTypeInfo.IsHostType)
            {
                this.OpenSystemTemplet(docTypeInfo);
                return;
            }
            TempletInfo templetInfo = e.Node.Data as TempletInfo;
            if (templetInfo != null && !templetInfo.IsFolder)
            {
                this.OpenUserTemplet(templetInfo);
            }
        }
        #endregion

        #region 控件中的事件


        /// <summary>
        /// 引发菜单项的 Click 事件
        /// </summary>
        /// <param name="sender">发送此事件的对象</param>
        /// <param name="e">包含事件数据的 EventArgs</param>
        private void mnuCollapseAll_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            this.virtualTree1.CollapseAll();
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// 引发菜单项的 Click 事件
        /// </summary>
        /// <param name="sender">发送此事件的对象</param>
        /// <param name="e">包含事件数据的 EventArgs</param>
        private void mnuManageTemplet_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            // Walks up from the selected node to the nearest child-type node, whether the
            // selection is a template, a group root, a placeholder or the type itself; nothing
            // happens within host types only.
            VirtualNode node = virtualTree1.SelectedNode;
            if (node == null)
            {
                return;
            }
            DocTypeInfo docTypeInfo = null;
            while (node != null)
            {
                docTypeInfo = node.Data as DocTypeInfo;
                if (docTypeInfo != null && !docTypeInfo.IsHostType)
                {
                    break;
                }
                node = node.Parent;
            }
            if (node == null || docTypeInfo == null)
            {
                return;
            }

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            this.Update();
            TempletManageForm dlg = new TempletManageForm();
            // The title copies the menu text, which cmenuTempletList_Opened has set to name this
            // type.
            dlg.Text = mnuManageTemplet.Text;
            dlg.ShowAsSaveMode = false;
            dlg.DocTypeID = docTypeInfo.DocTypeID;
            DialogResult ret = dlg.ShowDialog();
            this.DockHandler.Activate();
            // Templates are reloaded whenever the dialog reports changes, even if it was
            // cancelled, replacing the type's group nodes with fresh ones.
            if (dlg.TempletUpdated)
            {
                //加载模板节点
                this.LoadTempletNodes(node);
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
            if (ret != DialogResult.OK)
            {
                return;
            }
            // On OK, the chosen template is approval-checked and used to create a document, with
            // the same new-then-edit step as OpenUserTemplet but without merging or dialog-mode
            // handling.
            TempletInfo templetInfo = dlg.TempletInfo;
            if (templetInfo == null)
            {
                return;
            }
            if (!TestTempletCheckStatus(templetInfo))
            {
                return;
            }
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            this.MedDocCtrl.CreateDocument(docTypeInfo, templetInfo);
            IDocumentForm activeDoc = this.MedDocCtrl.ActiveDocument;
            if (activeDoc != null && activeDoc.Document != null && activeDoc.Document.DocState == DocumentState.InNew)
            {
                this.MedDocCtrl.EditDocument();
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// 菜单项打开后发生
        /// </summary>
        /// <param name="sender">发送此事件的对象</param>
        /// <param name="e">包含事件数据的 EventArgs</param>
        private void cmenuTempletList_Opened(object sender, EventArgs e)
        {
            // The manage item is disabled each time the menu opens. It is enabled only when the
            // selection lies within a child type, found by the same upward walk as
            // mnuManageTemplet_Click, and its text then names that type.
            mnuManageTemplet.Enabled = false;
            VirtualNode node = virtualTree1.SelectedNode;
            while (node != null)
            {
                DocTypeInfo docTypeInfo = node.Data as DocTypeInfo;
                if (docTypeInfo != null && !docTypeInfo.IsHostType)
                {
                    mnuManageTemplet.Enabled = true;
                    mnuManageTemplet.Text = string.Format("管理“{0}”模板", docTypeInfo.DocTypeName);
                    break;
                }
                node = node.Parent;
            }
        }
        #endregion
    }
}
