/*
 * A modal dialog that lets the user pick a template for a sub-document of a host document type,
 * preview it, and paste its whole content into the parent control's active document. When the
 * dialog is shown, OnShown builds one root node per allowed sub-document type. Expanding a node
 * fills in its children on demand: LoadChildNodesList and LoadTempletNodes replace a null-tagged
 * placeholder child. Selecting a node runs OpenTemplet, which fills a single reused preview form
 * (m_DocumentForm) embedded in the right panel and records the chosen user template in
 * m_currTempletInfo. btnInsert_Click then checks that template, copies the preview and pastes it
 * into the host. Node tags mark the tree level: DocTypeInfo at level 0, a share-level string "P",
 * "D" or "H" at level 1, and TempletInfo below that.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.Linq;

using JalleRix.DataLayer;
using JalleRix.Common;
using JalleRix.DataLayer;
using JalleRix.CtrlsLib;
using JalleRix.MedDoc.SysCache;
using JalleRix.MedDoc.Utility;
using JalleRix.MedDoc.Document;

namespace JalleRix.MedDoc.Dialogs
{
    /// <summary>
    /// 插入子病历对话框
    /// </summary>
    internal class InsertDocumentForm : BaseForm
    {
        #region 成员变量

        /// <summary>
        /// 宿主病历类型编码
        /// </summary>
        private string m_szHostDocTypeID = null;

        /// <summary>
        /// 病历控件实例,指明由哪个病历控件调用
        /// </summary>
        private MedDocCtrl m_MedDocCtrl;

        /// <summary>
        /// 子病历窗体
        /// </summary>
        private IDocumentForm m_DocumentForm = null;

        /// <summary>
        /// 当前模板信息
        /// </summary>
        private TempletInfo m_currTempletInfo;

        #endregion 成员变量

        #region 构造方法

        /// <summary>
        /// 构造方法
        /// </summary>
        public InsertDocumentForm()
            : this(null)
        {
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public InsertDocumentForm(MedDocCtrl parent)
        {
            // Designer controls must exist before anything else touches them. The parent control
            // can be null when the parameterless constructor is used; btnInsert_Click then copies
            // the preview but returns before pasting anywhere.
            InitializeComponent();
            this.SaveWindowState = true;
            this.m_MedDocCtrl = parent;

            this.Icon = Properties.Resources.InsertDocumentIcon;
        }

        #endregion 构造方法

        #region 外部属性

        /// <summary>
        /// 宿主病历类型编码
        /// </summary>
        [Browsable(false)]
        public string HostDocTypeID
        {
            // Read by LoadTreeNodesList when the form is first shown, so it has to be set before
            // ShowDialog to take effect.
            get { return this.m_szHostDocTypeID; }
            set { this.m_szHostDocTypeID = value; }
        }

        #endregion 外部属性

        #region 释放资源

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // The preview form lives in splitContainer1.Panel2 rather than in components, so it is
            // disposed here separately; the IsDisposed check avoids disposing it twice.
            Control control = this.m_DocumentForm as Control;
            if (control != null && !control.IsDisposed)
            {
                control.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion 释放资源

        #region 组件设计器生成的代码

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.Label lblStatusInfo;
        private JalleRix.CtrlsLib.BaseButton btnInsert;
        private JalleRix.CtrlsLib.BaseButton btnCancel;
        /// <summary>
        /// Image indexes used by UpdateTreeNodeIcon: 0 document type, 1 share-level folder, 2 and 3
        /// closed and open folder, 4 to 7 template states (unchecked, rejected, modified, passed).
        /// </summary>
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ContextMenuStrip cmenuInsertChildDocument;
        private System.Windows.Forms.ToolStripMenuItem mnuInsertToDoc;

        /// <summary>
        /// 组件设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InsertDocumentForm));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.cmenuInsertChildDocument = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuInsertToDoc = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.btnInsert = new JalleRix.CtrlsLib.BaseButton();
            this.btnCancel = new JalleRix.CtrlsLib.BaseButton();
            this.lblStatusInfo = new System.Windows.Forms.Label();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.cmenuInsertChildDocument.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(2, 2);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.treeView1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.splitContainer1.Size = new System.Drawing.Size(978, 556);
            this.splitContainer1.SplitterDistance = 205;
            this.splitContainer1.TabIndex = 0;
            // 
            // treeView1
            // 
            this.treeView1.ContextMenuStrip = this.cmenuInsertChildDocument;
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.Font = new System.Drawing.Font("SimSun", 10.5F);
            this.treeView1.HideSelection = false;
            this.treeView1.ImageIndex = 0;
            this.treeView1.ImageList = this.imageList1;
            this.treeView1.ItemHeight = 20;
            this.treeView1.Location = new System.Drawing.Point(0, 0);
            this.treeView1.Name = "treeView1";
            this.treeView1.SelectedImageIndex = 0;
            this.treeView1.Size = new System.Drawing.Size(205, 556);
            this.treeView1.TabIndex = 0;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView1_MouseDown);
            this.treeView1.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterExpand);
            // 
            // cmenuInsertChildDocument
            // 
            this.cmenuInsertChildDocument.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuInsertToDoc});
            this.cmenuInsertChildDocument.Name = "cmenuInsertChildDocument";
            this.cmenuInsertChildDocument.Size = new System.Drawing.Size(153, 48);
            // 
            // mnuInsertToDoc
            // 
            this.mnuInsertToDoc.Name = "mnuInsertToDoc";
            this.mnuInsertToDoc.ShortcutKeys = System.Windows.Forms.Keys.F9;
            this.mnuInsertToDoc.Size = new System.Drawing.Size(152, 22);
            this.mnuInsertToDoc.Text = "插入到病历";
            this.mnuInsertToDoc.Click += new System.EventHandler(this.mnuInsertToDoc_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "DocType.png");
            this.imageList1.Images.SetKeyName(1, "Share.png");
            this.imageList1.Images.SetKeyName(2, "FolderClose.png");
            this.imageList1.Images.SetKeyName(3, "FolderOpen.png");
            this.imageList1.Images.SetKeyName(4, "TempletNoCheck.png");
            this.imageList1.Images.SetKeyName(5, "TempletHasBug.png");
            this.imageList1.Images.SetKeyName(6, "TempletAffirm.png");
            this.imageList1.Images.SetKeyName(7, "TempletPass.png");
            // 
            // lblStatusInfo
            // 
            this.lblStatusInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblStatusInfo.AutoEllipsis = true;
            this.lblStatusInfo.Font = new System.Drawing.Font("SimSun", 10.5F);
            this.lblStatusInfo.ForeColor = System.Drawing.Color.Blue;
            this.lblStatusInfo.Location = new System.Drawing.Point(7, 572);
            this.lblStatusInfo.Name = "lblStatusInfo";
            this.lblStatusInfo.Size = new System.Drawing.Size(685, 17);
            this.lblStatusInfo.TabIndex = 1;
            this.lblStatusInfo.Text = "就绪";
            // 
            // btnInsert
            // 
            this.btnInsert.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnInsert.Font = new System.Drawing.Font("SimSun", 10.5F);
            this.btnInsert.Location = new System.Drawing.Point(712, 566);
            this.btnInsert.Name = "btnInsert";
            this.btnInsert.Size = new System.Drawing.Size(105, 28);
            this.btnInsert.TabIndex = 2;
            this.btnInsert.Text = "确定(&O)";
            this.btnInsert.UseVisualStyleBackColor = true;
            this.btnInsert.Click += new System.EventHandler(this.btnInsert_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("SimSun", 10.5F);
            this.btnCancel.Location = new System.Drawing.Point(847, 566);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(105, 28);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "取消(&C)";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // InsertDocumentForm
            // 
            this.AcceptButton = this.btnInsert;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(982, 601);
            this.Controls.Add(this.lblStatusInfo);
            this.Controls.Add(this.btnInsert);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.splitContainer1);
            this.MinimizeBox = false;
            this.Name = "InsertDocumentForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "插入子病历（请选择子病历模板）";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.cmenuInsertChildDocument.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion 组件设计器生成的代码

        #region 事件处理函数

        /// <summary>
        /// 窗体显示至屏幕上之后发生
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            // Update paints the dialog before the blocking tree load, so the user sees the window
            // with the wait cursor instead of a blank frame.
            base.OnShown(e);
            this.Update();

            //加载模板树
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            LoadTreeNodesList();
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// 处理树节点折叠/展开的事件
        /// </summary>
        private void treeView1_AfterExpand(object sender, TreeViewEventArgs e)
        {
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            // The icon is refreshed first because IsExpanded is already true, so a template folder
            // switches to its open image; the children are then loaded in place of the
            // placeholder.
            UpdateTreeNodeIcon(e.Node);
            LoadChildNodesList(e.Node);
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// 处理树结点被单击的事件
        /// </summary>
        private void treeView1_MouseDown(object sender, MouseEventArgs e)
        {
            // Selecting the node under a right-click makes the context menu's insert command act
            // on that node; the selection also fires AfterSelect, which loads its preview.
            if (e.Button != MouseButtons.Right)
                return;

            TreeNode treeNode = this.treeView1.GetNodeAt(e.Location);
            if (treeNode != null)
                this.treeView1.SelectedNode = treeNode;
        }

        /// <summary>
        /// 处理树节点的选择状态改变的事件
        /// </summary>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Every selection goes through OpenTemplet; share-level folders and template folders
            // only update the status text and keep the previous preview.
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            OpenTemplet(e.Node);
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }
        #endregion 事件处理函数

        #region 重载父类方法

        /// <summary>
        /// 预处理键输入,需要放到此方法中,才能处理非Alt+X形式的快捷键
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // The insert hot key comes from KeysHelper and is routed to the insert button, so it
            // goes through the same checks; returning true consumes the key.
            if (keyData == KeysHelper.Instance.GetHotKey(KeysHelper.ActionName.InsertDocument))
            {
                this.btnInsert.PerformClick();
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        #endregion 重载父类方法

        #region 私有方法

        /// <summary>
        /// 加载宿主病历的所有子病历树节点
        /// </summary>
        private void LoadTreeNodesList()
        {
            this.treeView1.Nodes.Clear();

            //加载病历类型列表
            List<DocTypeInfo> lstDocTypeInfos = new List<DocTypeInfo>();
            // A non-zero return means failure: a message is shown and the tree stays empty.
            short sRet = DataAccess.GetSubDocTypeInfos(m_szHostDocTypeID, ref lstDocTypeInfos);
            if (sRet != 0)
            {
                GlobalMethods.MessageBox.Show("病历类型列表加载失败!");
                return;
            }

            for (int i = 0; i < lstDocTypeInfos.Count; i++)
            {
                DocTypeInfo docTypeInfo = lstDocTypeInfos[i];
                // Each returned type is cached before any filtering, including types that get no
                // node, so later GetDocTypeInfo lookups by ID go through DocTypeCache.
                DocTypeCache.Instance.CacheDocTypeInfo(docTypeInfo);
                //可创建
                if (!docTypeInfo.CanCreate)
                    continue;
                //非科室专有病历
                sRet = DocTypeCache.Instance.IsDeptDocType(docTypeInfo.DocTypeID);
                // A result of 2 skips only this type and 0 adds it; any other code ends the whole
                // loop, keeping the root nodes already added.
                if (sRet == 2)
                    continue;
                else if (sRet != 0)
                    return;

                // Root nodes get a placeholder child so the expand arrow shows before any
                // templates are queried.
                CreateTreeNode(null, docTypeInfo.DocTypeName, docTypeInfo, true);
            }
        }

        /// <summary>
        /// 加载模板的所有子节点
        /// </summary>
        private void LoadChildNodesList(TreeNode treeNode)
        {
            // The placeholder child has a null Tag, so expanding it or an untagged node does
            // nothing.
            if (treeNode == null)
                return;
            if (treeNode.Tag == null)
                return;
            // If the first child already has a Tag, the children were loaded earlier; only the
            // null-tagged placeholder triggers a query, so re-expanding does not hit the data
            // layer again.
            if (treeNode.Nodes.Count <= 0)
                return;
            //不是空节点则不处理
            if (treeNode.Nodes[0].Tag != null)
                return;

            //先清除所有子节点
            treeNode.Nodes.Clear();

            //加载设定的三个固定文件夹
            if (treeNode.Level == 0)
            {
                // Level 0 always gets the same three share-level folders, tagged "P", "D" and "H".
                // Each has its own placeholder, and nothing is queried at this level.
                CreateTreeNode(treeNode, "我创建的模板", "P", true);
                CreateTreeNode(treeNode, "我科其他人的模板", "D", true);
                CreateTreeNode(treeNode, "我院其他人的模板", "H", true);
                return;
            }

            //加载一级用户文件夹列表,即科室文件夹或医院文件夹或个人文件夹列表
            if (treeNode.Level == 1)
            {
                //查找对应的病历类型节点
                TreeNode curNode = treeNode;
                // Walks up to the nearest DocTypeInfo tag; for a level 1 node this is its root
                // parent.
                DocTypeInfo docTypeInfo = null;
                do
                {
                    docTypeInfo = curNode.Tag as DocTypeInfo;
                    if (docTypeInfo != null)
                        break;
                    curNode = curNode.Parent;
                } while (curNode != null);
                if (docTypeInfo == null)
                    return;

                //导出一级用户文件夹列表
                List<TempletInfo> lstTempletInfos = null;
                // Queries by document type with no parent folder. The full list is passed on and
                // LoadTempletNodes keeps only the entries matching this folder's share level; for
                // example, under "D" it keeps "D" templates of the user's department.
                short sRet = DataAccess.GetUserTempletInfos(docTypeInfo.DocTypeID, null, out lstTempletInfos);
                if (sRet != 0)
                {
                    GlobalMethods.MessageBox.Show("用户模板列表下载失败!");
                    return;
                }
                LoadTempletNodes(treeNode, lstTempletInfos);
            }
            else
            {
                // Nodes deeper than level 1 carry TempletInfo. Only folders get a placeholder, so
                // plain templates never pass the guard above.
                TempletInfo templetInfo = treeNode.Tag as TempletInfo;
                if (templetInfo == null)
                    return;
                //当前是文件夹,则加载子节点
                if (templetInfo.IsFolder)
                {
                    //加载模板列表
                    List<TempletInfo> lstTempletInfosSub = null;
                    // Queries the folder's contents by its TempletID with no type filter;
                    // share-level filtering is applied again when the nodes are built.
                    short sRetSub = DataAccess.GetUserTempletInfos(null, templetInfo.TempletID, out lstTempletInfosSub);
                    if (sRetSub != 0)
                    {
                        GlobalMethods.MessageBox.Show("用户模板列表下载失败!");
                        return;
                    }
                    LoadTempletNodes(treeNode, lstTempletInfosSub);
                }
            }
        }

        /// <summary>
        /// 加载模板树节点
        /// </summary>
        private void LoadTempletNodes(TreeNode parentNode, List<TempletInfo> lstTempletInfos)
        {
            if (parentNode == null || parentNode.Index < 0)
                return;
            if ((lstTempletInfos == null) || (lstTempletInfos.Count <= 0))
                return;

            // Walks up to the first string tag to find the share level. Starting from a template
            // folder under "H", it passes its TempletInfo ancestors and stops at "H". It stops
            // early at an untagged node, leaving the share level null.
            string szShareLevel = null;
            TreeNode currNode = parentNode;
            do
            {
                if (currNode.Tag == null)
                    break;
                if (currNode.Tag.GetType() == typeof(string))
                {
                    szShareLevel = (string)currNode.Tag;
                    break;
                }
                currNode = currNode.Parent;
            } while (currNode != null);
            for (int i = 0; i < lstTempletInfos.Count; i++)
            {
                TempletInfo templetInfo = lstTempletInfos[i];
                // An entry whose share level differs from the folder's is dropped. "P" further
                // requires the current user as creator and "D" the current user's department; "H"
                // keeps any creator.
                if (templetInfo.ShareLevel != szShareLevel)
                    continue;
                if (templetInfo.ShareLevel == "P")
                {
                    if (templetInfo.CreatorID != SystemParam.Instance.UserInfo.ID)
                        continue;
                }
                else if (templetInfo.ShareLevel == "D")
                {
                    if (templetInfo.DeptCode != SystemParam.Instance.UserInfo.DeptCode)
                        continue;
                }

                // Only folders get a placeholder child; plain templates are leaves.
                CreateTreeNode(parentNode, templetInfo.TempletName, templetInfo, templetInfo.IsFolder);
            }
        }

        /// <summary>
        /// 创建树节点
        /// </summary>
        private void CreateTreeNode(TreeNode parentNode, string szText, object tag, bool bAddEmptyNode)
        {
            TreeNode treeNode = new TreeNode();
            treeNode.Tag = tag;
            treeNode.Text = szText;
            // The placeholder has only text and a null Tag, which is what LoadChildNodesList
            // checks to decide whether loading is still pending.
            if (bAddEmptyNode)
                treeNode.Nodes.Add("<空>");
            //病历类型需要加粗
            if (parentNode == null)
                treeNode.NodeFont = new Font(this.Font, FontStyle.Bold);

            // Set before the node is added, while IsExpanded is still false, so new folders start
            // with the closed image.
            UpdateTreeNodeIcon(treeNode);

            if (parentNode != null)
            {
                parentNode.Nodes.Add(treeNode);
            }
            else
            {
                this.treeView1.Nodes.Add(treeNode);
            }
        }

        /// <summary>
        ///  更新树结点的图标
        /// </summary>
        private void UpdateTreeNodeIcon(TreeNode treeNode)
        {
            if (treeNode == null || treeNode.Tag == null)
                return;
            //二级用户节点
            if (treeNode.Tag.GetType() == typeof(string))
            {
                // String tags belong only to the three share-level folders.
                treeNode.ImageIndex = 1;
                treeNode.SelectedImageIndex = treeNode.ImageIndex;
                return;
            }
            //病历类型节点
            DocTypeInfo docTypeInfo = treeNode.Tag as DocTypeInfo;
            if (docTypeInfo != null)
            {
                treeNode.ImageIndex = 0;
                treeNode.SelectedImageIndex = treeNode.ImageIndex;
                return;
            }
            //模板
            TempletInfo templetInfo = treeNode.Tag as TempletInfo;
            if (templetInfo == null)
                return;
            //文件夹节点
            if (templetInfo.IsFolder)
            {
                treeNode.ImageIndex = treeNode.IsExpanded ? 3 : 2;
                treeNode.SelectedImageIndex = treeNode.ImageIndex;
                return;
            }
            // Index 4 is the default. With template checking enabled, NotCheck and any unlisted
            // status keep index 4 and get BlueViolet text, while the listed statuses change both
            // image and color.
            treeNode.ImageIndex = 4;

            //在系统设置中打开了模板审核开关，则需要测试模板审核状态
            if (SystemParam.Instance.SystemOption.NeedCheckTemplet)
            {
                treeNode.ForeColor = Color.BlueViolet;
                if (templetInfo.CheckStatus == TempletCheckStatus.RejectPass)
                {
                    treeNode.ImageIndex = 5;
                    treeNode.ForeColor = Color.Red;
                }
                else if (templetInfo.CheckStatus == TempletCheckStatus.Modified)
                {
                    treeNode.ImageIndex = 6;
                    treeNode.ForeColor = Color.Blue;
                }
                else if (templetInfo.CheckStatus == TempletCheckStatus.Pass)
                {
                    treeNode.ImageIndex = 7;
                    treeNode.ForeColor = Color.Black;
                }
            }
            treeNode.SelectedImageIndex = treeNode.ImageIndex;
        }

        /// <summary>
        /// 创建病历主窗体对象并显示到父容器
        /// </summary>
        private bool ShowDocumentForm(DocumentInfo document)
        {
            // The preview form is created on first use or after it was disposed, and otherwise
            // reused across selections. The factory receives the parent control and the document
            // info.
            if (this.m_DocumentForm == null || this.m_DocumentForm.IsDisposed)
                this.m_DocumentForm = DocFormFactory.Instance.CreateDocForm(this.m_MedDocCtrl, document);
            // A null or disposed result makes callers skip CreateDocument, which leaves the
            // preview unchanged.
            if (this.m_DocumentForm == null || this.m_DocumentForm.IsDisposed)
                return false;

            (this.m_DocumentForm as Form).TopLevel = false;
            (this.m_DocumentForm as Form).FormBorderStyle = FormBorderStyle.None;
            (this.m_DocumentForm as Form).Dock = DockStyle.Fill;
            (this.m_DocumentForm as Form).Visible = true;
            (this.m_DocumentForm as Form).Parent = this.splitContainer1.Panel2;

            // Assigned on every call, so a reused form also switches to the newly selected
            // document.
            this.m_DocumentForm.Document = document;
            return true;
        }

        /// <summary>
        /// 加载指定的模板
        /// </summary>
        private void OpenTemplet(TreeNode treeNode)
        {
            if (treeNode == null || treeNode.TreeView == null)
                return;

            //构造要显示的模板路径提示信息
            string szMessage = treeNode.FullPath;
            // The node path is shown first; the branches below overwrite it once a template is
            // identified.
            ShowStatusInfo(szMessage, false);

            //默认模板
            DocTypeInfo docTypeInfo = treeNode.Tag as DocTypeInfo;
            if (docTypeInfo != null)
            {
                //清空当前模板对象
                m_currTempletInfo = null;
                // m_currTempletInfo was just cleared, so for the default template
                // TestTempletCheckStatus gets null and returns true, and insertion is never
                // blocked by the check.
                if (ShowDocumentForm(DocumentInfo.Create(docTypeInfo)))
                {
                    m_DocumentForm.CreateDocument(docTypeInfo);
                }

                szMessage = string.Format("{0}，系统默认模板", docTypeInfo.DocTypeName);
                ShowStatusInfo(szMessage, false);
                return;
            }

            //用户模板
            TempletInfo templetInfo = treeNode.Tag as TempletInfo;
            // Folders, and share-level nodes with string tags, return here with only the path in
            // the status bar; m_currTempletInfo keeps its earlier value in that case.
            if (templetInfo == null || templetInfo.IsFolder)
                return;
            m_currTempletInfo = templetInfo;

            // The type is looked up through the cache that LoadTreeNodesList filled; a miss leaves
            // docTypeInfo null and nothing is shown.
            DocTypeCache.Instance.GetDocTypeInfo(templetInfo.DocTypeID, ref docTypeInfo);
            if (docTypeInfo == null)
                return;

            //打开用户模板
            if (ShowDocumentForm(DocumentInfo.Create(docTypeInfo)))
            {
                m_DocumentForm.CreateDocument(templetInfo);
            }
            // The template is loaded into the preview even if its check fails. A failure only
            // leaves the red status message and blocks insertion later.
            if (!TestTempletCheckStatus(templetInfo))
                return;

            szMessage = string.Format("{0}，{1}，{2}，{3}", templetInfo.TempletName, templetInfo.DeptName, templetInfo.CreatorID, templetInfo.CreateTime);
            ShowStatusInfo(szMessage, false);
        }

        /// <summary>
        /// 测试模板的状态，只有审核通过的模板才能打开，否则给出警告
        /// </summary>
        /// <returns>模板测试不通过，返回false，拒绝打开该模板，其他情况都返回true，允许打开</returns>
        private bool TestTempletCheckStatus(TempletInfo templetInfo)
        {
            // With checking disabled, or for a null template (the default template), every
            // template passes.
            if (!SystemParam.Instance.SystemOption.NeedCheckTemplet)
                return true;

            if (templetInfo == null)
                return true;

            //构造用于显示的提示信息
            StringBuilder sbMessage = new StringBuilder();
            sbMessage.AppendFormat("{0}，{1}，{2}，{3}", templetInfo.TempletName, templetInfo.DeptName, templetInfo.CreatorID, templetInfo.CreateTime);
            if (templetInfo.CheckStatus == TempletCheckStatus.Pass)
            {
                sbMessage.AppendFormat("，已审核");
            }
            else if (templetInfo.CheckStatus == TempletCheckStatus.NotCheck)
            {
                sbMessage.AppendFormat("，尚未审核，暂无法使用!");
            }
            else if (templetInfo.CheckStatus == TempletCheckStatus.Modified)
            {
                sbMessage.AppendFormat("，缺陷已修改，待重新审核，暂无法使用!");
            }
            else if (templetInfo.CheckStatus == TempletCheckStatus.RejectPass)
            {
                sbMessage.AppendFormat("，审核未通过，原因是：{0}", templetInfo.CheckMessage);
            }

            // Any status other than Pass gives red text and false. An unlisted status shows only
            // the base text but still fails.
            ShowStatusInfo(sbMessage.ToString(), templetInfo.CheckStatus != TempletCheckStatus.Pass);
            return templetInfo.CheckStatus == TempletCheckStatus.Pass;
        }

        /// <summary>
        /// 设置状态栏提示信息
        /// </summary>
        private void ShowStatusInfo(string szStatusInfo, bool bIsRedText)
        {
            this.lblStatusInfo.Text = szStatusInfo;
            if (bIsRedText)
                this.lblStatusInfo.ForeColor = Color.Red;
            else
                this.lblStatusInfo.ForeColor = Color.Blue;
        }

        /// <summary>
        /// [菜单事件]插入子病历
        /// </summary>
        private void mnuInsertToDoc_Click(object sender, EventArgs e)
        {
            // The menu item (F9) goes through the button so both paths share the same checks.
            this.btnInsert.PerformClick();
        }

        /// <summary>
        /// 插入按钮的事件处理函数
        /// </summary>
        private void btnInsert_Click(object sender, EventArgs e)
        {
            //检查有没有打开任何模板
            if (m_DocumentForm == null || m_DocumentForm.IsDisposed)
            {
                // No preview exists until a tree node has been selected and loaded successfully.
                GlobalMethods.MessageBox.Show("您没有打开任何模板!");
                return;
            }
            //检查模板的审核状态
            if (!TestTempletCheckStatus(m_currTempletInfo))
            {
                // Uses m_currTempletInfo, which stays null while the system default template is
                // previewed.
                GlobalMethods.MessageBox.Show("模板尚未审核通过,暂时无法使用!");
                return;
            }

            // From here on every early return resets the cursor; DialogResult is left unset, so
            // the dialog stays open.
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            //将自动插入的结构数据插入到当前模板中
            StructBinder.Instance.HandleStructDataBind(m_DocumentForm);

            //清除剪贴板
            GlobalMethods.Clipboards.ClearClipboard();
            // Clearing before the copy below means the later Paste uses only the preview's
            // content.
            this.Update();

            //重新检查
            if (m_DocumentForm == null || m_DocumentForm.IsDisposed)
            {
                // The preview is checked again because binding and repainting happen in between;
                // here the error goes to the status bar instead of a message box.
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                ShowStatusInfo("您没有打开任何模板!", true);
                return;
            }

            // The whole preview is selected and copied to the clipboard, then its caret position
            // is reset.
            m_DocumentForm.MedEditor.SelectAll();
            m_DocumentForm.MedEditor.Copy(false);
            m_DocumentForm.MedEditor.SetCursorPos(false);

            //关闭主界面直接返回
            if (m_MedDocCtrl == null || m_MedDocCtrl.IsDisposed)
            {
                // With no parent control the copied content stays on the clipboard and the dialog
                // stays open.
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                return;
            }
            // The paste target is whichever document is active in the parent control right now.
            IDocumentForm parentDocumentForm = m_MedDocCtrl.ActiveDocument;
            if (parentDocumentForm == null || parentDocumentForm.IsDisposed || parentDocumentForm.Document == null)
            {
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                return;
            }

            //是否是独立签章病程
            string szDocTypeID = m_DocumentForm.Document.DocTypeID;
            // The type comes from the preview's document, not from the tree selection, so a type
            // missing from the cache aborts the insert.
            DocTypeInfo docTypeInfo = null;
            DocTypeCache.Instance.GetDocTypeInfo(szDocTypeID, ref docTypeInfo);
            if (docTypeInfo == null)
            {
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                return;
            }

            //如果是独立签章病程,则强制分配A4纸张的奇数页,从下一页开始
            if (docTypeInfo.IsTotalPage)
            {
                // The page number defaults to 1 and is only read for layouts other than DoubleBig.
                // Trace: page 3 gives (3+1)%2==0, so one page break; page 4 gives 5%2==1, so two
                // breaks; DoubleBig keeps 1, so one break.
                int iPageNo = 1;
                //只有当双大并且当前是偶数页时只插入一次
                if (parentDocumentForm.MedEditor.PageSettings.PageLayout != PageLayout.DoubleBig)
                    parentDocumentForm.MedEditor.GetCurrentPageNo(out iPageNo);
                int iCount = ((iPageNo + 1) % 2 == 0) ? 1 : 2;
                for (int i = 0; i < iCount; i++)
                    parentDocumentForm.MedEditor.InsertPageBreak();
            }
            CopyHelper.Instance.PatientID = SystemParam.Instance.PatientInfo.ID;
            // A space goes in before the optional line break and the pasted content.
            parentDocumentForm.MedEditor.InsertString(" ");
            // A line break goes before the pasted content unless the type is a whole-page type.
            // SyviLorDocument hosts get the line break in either case.
            if ((!docTypeInfo.IsTotalPage) || (parentDocumentForm.DocumentType == DocumentType.SyviLorDocument))
                parentDocumentForm.MedEditor.InsertLineBreak();
            // The host paragraph takes the preview's alignment before pasting, so the pasted block
            // keeps that alignment.
            parentDocumentForm.MedEditor.SetParagraphAlign(m_DocumentForm.MedEditor.ParagraphStyle.AlignStyle);
            parentDocumentForm.MedEditor.Paste();

            // Setting DialogResult closes the modal dialog with OK; only this path, after a paste,
            // reports success.
            this.DialogResult = DialogResult.OK;
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        #endregion 私有方法
    }
}
