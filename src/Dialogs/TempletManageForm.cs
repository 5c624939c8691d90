/*
 * Shows the current user's medical-record templets and folders for one document type as a tree,
 * and lets the user manage them or pick a place and share level for a new templet. OnShown loads
 * the templet rows from the database and links each row's TreeNode to its parent by ID through a
 * temporary hashtable. Folders and templets the user created go at the top level. Those other
 * people share go under the two category root nodes for department and hospital. Every edit (new
 * folder, rename, delete, move, share level, department default) is first sent through DataAccess,
 * and the tree is changed only when the call returns 0. Save mode only builds a TempletInfo for
 * the caller, and TempletUpdated tells the caller whether anything was changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using JalleRix.CtrlsLib;
using JalleRix.DataLayer;
using JalleRix.Common;
using JalleRix.DataLayer;
using JalleRix.MedDoc.SysCache;
using JalleRix.MedDoc;

namespace JalleRix.MedDoc.Dialogs
{
    /// <summary>
    /// Works in one of two modes chosen by ShowAsSaveMode before the form is shown: management
    /// only, with the save panel hidden, or save mode, where the chosen folder, name and share
    /// level become the TempletInfo result.
    /// </summary>
    internal class TempletManageForm : BaseForm
    {
        /// <summary>
        /// Values are indexes into smallIconList, whose seven images are stored in this order; both
        /// category roots use index 6, the image keyed "Share.png".
        /// </summary>
        private enum TempletNodeImage
        {
            FolderClosed = 0,
            FolderOpened = 1,
            Default = 2,
            TempletUnpassed = 3,
            TempletModified = 4,
            TempletPassed = 5,
            DepartTempletNode = 6,
            HospitalTempletNode = 6
        }

        /// <summary>
        /// Document type whose templets are loaded, stamped on every new folder or templet, and
        /// used for the department default; MakeTempletInfo returns null while it is empty.
        /// </summary>
        private string m_szDocTypeID;
        /// <summary>
        /// Read in OnLoad and ShowTempletInfo, so it must be set before the form loads.
        /// </summary>
        private bool m_bShowAsSaveMode;
        /// <summary>
        /// Set after any successful server change, and by the Save button, so the caller knows to
        /// reload its templet data.
        /// </summary>
        private bool m_bTempletUpdated;
        /// <summary>
        /// Filled only by btnSave_Click; stays null when the dialog is cancelled.
        /// </summary>
        private TempletInfo m_templetInfo;
        /// <summary>
        /// Category root for templets shared at department level by others in the user's
        /// department; its Tag is null, which is how the edit, share and drag code tells it apart
        /// from real templets and rejects it.
        /// </summary>
        private TreeNode m_DepartTreeNode;
        /// <summary>
        /// Category root for hospital-level templets created by other users; like the department
        /// root it has a null Tag.
        /// </summary>
        private TreeNode m_HospitalTreeNode;
        /// <summary>
        /// Maps TempletID to TreeNode while OnShown builds the tree; cleared at the end, so
        /// AddTempletNodeToTree only links parents during that build.
        /// </summary>
        private Hashtable m_htTempletNodeList;

        private IContainer components;
        private ImageList smallIconList;
        private TreeView treeView1;
        private ToolStrip toolStrip1;
        private ToolStripButton toolbtnNewFolder;
        private ToolStripDropDownButton toolbtnShareLevel;
        private ToolStripMenuItem toolmnuSharePersonal;
        private ToolStripMenuItem toolmnuShareDept;
        private ToolStripMenuItem toolmnuShareHospital;
        private ToolStripButton toolbtnRenameTemplet;
        private ToolStripButton toolbtnDeleteTemplet;
        private Label lblTempletInfo;
        private Label label2;
        private ComboBox cboShareLevel;
        private Label label1;
        private TextBox txtTempletName;
        private BaseButton btnCancel;
        private BaseButton btnSave;
        private Panel pnlTempletTree;
        private ToolStripLabel toolStripLabel1;
        private Panel pnlTempletSave;
        private ToolStripButton toolbtnCloseForm;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem mnuNewFolder;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem mnuRenameTemplet;
        private ToolStripMenuItem mnuDeleteTemplet;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem mnuSharePersonal;
        private ToolStripMenuItem mnuShareDepart;
        private ToolStripMenuItem mnuShareHospital;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem mnuSetDeptDefTemplet;

        #region 构造函数

        public TempletManageForm()
        {
            InitializeComponent();
        }

        #endregion 构造函数

        /// <summary>
        /// Must be set before the form is shown; OnShown passes it to every templet query.
        /// </summary>
        [Browsable(false)]
        public string DocTypeID { get { return m_szDocTypeID; } set { m_szDocTypeID = value; } }
        
        /// <summary>
        /// Browsable(false) keeps these runtime-only properties out of the designer's property
        /// grid.
        /// </summary>
        [Browsable(false)]
        public bool ShowAsSaveMode { get { return m_bShowAsSaveMode; } set { m_bShowAsSaveMode = value; } }
        
        [Browsable(false)]
        public bool TempletUpdated { get { return m_bTempletUpdated; } }
        
        /// <summary>
        /// The unsaved templet record built by Save; the caller receives it together with
        /// DialogResult OK.
        /// </summary>
        [Browsable(false)]
        public TempletInfo TempletInfo { get { return m_templetInfo; } }

        #region 窗体事件处理

        /// <summary>
        /// Prepares the mode: save mode picks personal sharing by default, otherwise the save panel
        /// is hidden and Save disabled so the form only manages the tree.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (m_bShowAsSaveMode)
            {
                cboShareLevel.Text = "个人使用";
            }
            else
            {
                btnSave.Enabled = false;
                pnlTempletSave.Visible = false;
            }
        }

        /// <summary>
        /// Builds the tree after the form is visible; Update paints the form and the wait cursor
        /// before the blocking database calls.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            this.Update();

            // Any earlier tree is discarded, so showing the form again rebuilds it from the
            // database.
            treeView1.Nodes.Clear();

            // Without a logged-in user nothing can be filtered by creator, so the tree stays
            // empty.
            UserInfo user = SystemParam.Instance.UserInfo;
            if (user == null)
            {
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                return;
            }

            List<TempletInfo> lstTempletInfo = null;
            // Empty strings for the other filters; only the document type narrows the query, and a
            // non-zero result means failure.
            short nRet = DataAccess.GetUserTempletInfos(string.Empty, m_szDocTypeID, string.Empty, ref lstTempletInfo);
            if(nRet!=0)
            {
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                GlobalMethods.MessageBox.Show("病历模板列表下载失败!");
                return;
            }

            if(lstTempletInfo==null  || lstTempletInfo.Count==0)
            {
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                return;
            }

            string szDefaultTempletID = null;
            // Return code is not checked; if the ID stays null, no node matches below and no
            // templet is underlined as the department default.
            nRet = DataAccess.GetDeptDefaultTemplet(user.DeptCode, m_szDocTypeID, ref szDefaultTempletID);

            // Both category roots are created fresh on every load and added to the tree last,
            // after all top-level personal nodes.
            m_DepartTreeNode = new TreeNode();
            m_DepartTreeNode.Text = "我科其他人的模板";
            m_DepartTreeNode.ImageIndex = (int)TempletNodeImage.DepartTempletNode;
            m_DepartTreeNode.SelectedImageIndex = (int)TempletNodeImage.DepartTempletNode;
            m_DepartTreeNode.Collapse();

            m_HospitalTreeNode = new TreeNode();
            m_HospitalTreeNode.Text = "全院其他科的模板";
            m_HospitalTreeNode.ImageIndex = (int)TempletNodeImage.HospitalTempletNode;
            m_HospitalTreeNode.SelectedImageIndex = (int)TempletNodeImage.HospitalTempletNode;
            m_HospitalTreeNode.Collapse();

            if (m_htTempletNodeList == null)
            {
                m_htTempletNodeList = new Hashtable();
            }
            m_htTempletNodeList.Clear();

            // First pass: drops invalid rows from the list in place (the index only advances when
            // a row is kept) and makes one node per valid row.
            int i = 0;
            while (i < lstTempletInfo.Count)
            {
                TempletInfo item = lstTempletInfo[i];
                if (!item.IsValid)
                {
                    lstTempletInfo.RemoveAt(i);
                    continue;
                }

                i++;

                TreeNode templetNode = new TreeNode();
                templetNode.Tag = item;
                // Own templets show only their name; others show "name，creator" so the author is
                // visible.
                if (item.CreatorID == SystemParam.Instance.UserInfo.ID)
                {
                    templetNode.Text = item.TempletName;
                }
                else
                {
                    templetNode.Text = string.Format("{0}，{1}", item.TempletName, item.CreatorName);
                }

                //根据审核状态设置模板的图标
                SetTempletNodeImageIndex(templetNode, item);
                //设置默认模板节点
                if (item.TempletID == szDefaultTempletID)
                {
                    SetDefaultTempletNode(templetNode, false);
                }

                // A duplicate TempletID keeps the first node; later duplicates get a node that is
                // never placed in the tree.
                if (!m_htTempletNodeList.Contains(item.TempletID))
                {
                    m_htTempletNodeList.Add(item.TempletID, templetNode);
                }
            }

            // Second pass places each node. Other users' folders are skipped here and reach the
            // tree only when a shared templet inside them climbs to them through
            // AddTempletNodeToTree, so empty foreign folders never appear.
            i = 0;
            for (; i < lstTempletInfo.Count; i++)
            {
                TempletInfo item = lstTempletInfo[i];
                if (item == null)
                {
                    continue;
                }
                if (item.IsFolder && item.CreatorID != SystemParam.Instance.UserInfo.ID) 
                {
                    continue;
                }

                object objTemplet = m_htTempletNodeList[item.TempletID];
                TreeNode parentNode = objTemplet as TreeNode;

                if (parentNode != null)
                {
                    if (item.CreatorID == SystemParam.Instance.UserInfo.ID)
                    {
                        // Own items go under a null root, meaning the tree's top level or their
                        // own parent folder.
                        AddTempletNodeToTree(null,parentNode);
                    }
                    else
                    {
                        // Others' templets appear only if shared with the user's department ("D"
                        // and same department code) or with the whole hospital ("H"); personal
                        // ("P") ones are left out.
                        if (item.ShareLevel == "D" && item.DeptCode == SystemParam.Instance.UserInfo.DeptCode)
                        {
                            AddTempletNodeToTree(m_DepartTreeNode, parentNode);
                        }
                        else if(item.ShareLevel=="H")
                        {
                            AddTempletNodeToTree(m_HospitalTreeNode, parentNode);
                        }
                    }
                }
            }

            // Clearing the map ends parent lookup; AddTempletNodeToTree returns nothing after this
            // point because no later code looks nodes up by ID.
            m_htTempletNodeList.Clear();

            treeView1.Nodes.Add(m_DepartTreeNode);
            treeView1.Nodes.Add(m_HospitalTreeNode);

            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// Attaches a node to its parent folder node, then recurses on that parent so the whole
        /// ancestor chain is placed. The chain ends at rootNode (or the top level) when ParentID is
        /// empty or the parent was not loaded. Example: templet A lies in folder F. If A comes
        /// first, F.Nodes gets A, then the recursion puts F on the top level. When F's own turn
        /// comes it is already in the tree and is skipped.
        /// </summary>
        private void AddTempletNodeToTree(TreeNode rootNode, TreeNode templetNode)
        {
            // A node with a parent is already placed; this also stops the upward recursion at an
            // ancestor placed earlier.
            if (templetNode == null || templetNode.Parent != null)
            {
                return;
            }
            // Top-level nodes have no Parent but do have a TreeView, so this second check keeps
            // them from being added twice.
            if (templetNode.TreeView != null)
            {
                return;
            }

            TempletInfo templetInfo = templetNode.Tag as TempletInfo;
            if (templetInfo == null)
            {
                return;
            }

            if (m_htTempletNodeList == null)
            {
                return;
            }

            if (GlobalMethods.AppMisc.IsEmptyString(templetInfo.ParentID))
            {
                if (rootNode != null)
                {
                    rootNode.Nodes.Add(templetNode);
                }
                else
                {
                    treeView1.Nodes.Add(templetNode);
                }

                return;
            }

            // A ParentID that names a row not in the map (invalid, filtered out or not loaded)
            // puts the node at the chosen root instead of dropping it.
            TreeNode parentNode = m_htTempletNodeList[templetInfo.ParentID] as TreeNode;
            if (parentNode == null)
            {
                if (rootNode != null)
                {
                    rootNode.Nodes.Add(templetNode);
                }
                else
                {
                    treeView1.Nodes.Add(templetNode);
                }

                return;
            }

            parentNode.Nodes.Add(templetNode);
            AddTempletNodeToTree(rootNode, parentNode);
        }

        /// <summary>
        /// Picks icon and text colour: folders always use the closed-folder image. When templet
        /// checking is off in the system options every templet looks the same. Otherwise unpassed
        /// is red, modified blue, passed black, and any other status (such as not yet checked)
        /// blue-violet with the default image.
        /// </summary>
        private void SetTempletNodeImageIndex(TreeNode node, TempletInfo templetInfo)
        {
            if (node == null || templetInfo == null)
            {
                return;
            }

            if (templetInfo.IsFolder)
            {
                node.ImageIndex = (int)TempletNodeImage.FolderClosed;
                node.SelectedImageIndex = (int)TempletNodeImage.FolderClosed;
                return;
            }

            if (!SystemParam.Instance.SystemOption.NeedCheckTemplet)
            {
                node.ImageIndex = (int)TempletNodeImage.Default;
                node.SelectedImageIndex = (int)TempletNodeImage.Default;
                node.ForeColor = Color.Black;
                return;
            }

            if (templetInfo.CheckStatus == TempletCheckStatus.Unpassed)
            {
                node.ImageIndex = (int)TempletNodeImage.TempletUnpassed;
                node.SelectedImageIndex = (int)TempletNodeImage.TempletUnpassed;
                node.ForeColor = Color.Red;
                return;
            }

            if (templetInfo.CheckStatus == TempletCheckStatus.Modified)
            {
                node.ImageIndex = (int)TempletNodeImage.TempletModified;
                node.SelectedImageIndex = (int)TempletNodeImage.TempletModified;
                node.ForeColor = Color.Blue;
                return;
            }
            
            if (templetInfo.CheckStatus == TempletCheckStatus.Passed)
            {
                node.ImageIndex = (int)TempletNodeImage.TempletPassed;
                node.SelectedImageIndex = (int)TempletNodeImage.TempletPassed;
                node.ForeColor = Color.Black;
                return;
            }

            node.ImageIndex = (int)TempletNodeImage.Default;
            node.SelectedImageIndex = (int)TempletNodeImage.Default;
            node.ForeColor = Color.BlueViolet;
        }

        /// <summary>
        /// The department default is marked only by the node font being set (underlined), so any
        /// other code that sets NodeFont would make a node read as the default.
        /// </summary>
        private bool IsDefaultTempletNode(TreeNode node)
        {
            if (node == null)
            {
                return false;
            }

            return node.NodeFont != null;
        }

        /// <summary>
        /// bIsCancel true clears the font back to the tree's own; false underlines the tree font.
        /// </summary>
        private void SetDefaultTempletNode(TreeNode node, bool bIsCancel)
        {
            if (node == null)
            {
                return;
            }

            if (bIsCancel)
            {
                node.NodeFont = null;
            }
            else
            {
                node.NodeFont = new Font(treeView1.Font, FontStyle.Underline);
            }
        }

        /// <summary>
        /// Depth-first search that returns the first underlined node under parentNode, or under all
        /// top-level nodes when parentNode is null; returns null if none is marked.
        /// </summary>
        private TreeNode GetDeptDefaultTemplet(TreeNode parentNode)
        {
            if (IsDefaultTempletNode(parentNode))
            {
                return parentNode;
            }

            TreeNodeCollection nodeCollection = null;
            if (parentNode != null)
            {
                nodeCollection = parentNode.Nodes;
            }
            else
            {
                nodeCollection = treeView1.Nodes;
            }

            for (int i = 0; i < nodeCollection.Count; i++)
            {
                TreeNode defNode = GetDeptDefaultTemplet(nodeCollection[i]);
                if (defNode != null)
                {
                    return defNode;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects the TempletID of node and of every descendant, depth first; a node without a
        /// TempletInfo tag stops that branch. The list is created when null.
        /// </summary>
        private void GetSubTempletList(TreeNode node, ref List<string> lstTempletID)
        {
            if (lstTempletID == null)
            {
                lstTempletID = new List<string>();
            }

            if (node == null)
            {
                return;
            }

            TempletInfo templetInfo = node.Tag as TempletInfo;
            if (templetInfo == null)
            {
                return;
            }

            lstTempletID.Add(templetInfo.TempletID);

            for (int i = 0; i < node.Nodes.Count; i++)
            {
                GetSubTempletList(node.Nodes[i], ref lstTempletID);
            }
        }

        /// <summary>
        /// Writes the new level into the in-memory records of node and all descendants so the menus
        /// and the info label match the database after a successful change.
        /// </summary>
        private void UpdateSubNodeShareLevel(TreeNode node, string szShareLevel)
        {
            if (node == null)
            {
                return;
            }

            TempletInfo templetInfo = node.Tag as TempletInfo;
            if (templetInfo == null)
            {
                return;
            }

            templetInfo.ShareLevel = szShareLevel;
            node.Tag = templetInfo;

            for (int i = 0; i < node.Nodes.Count; i++)
            {
                UpdateSubNodeShareLevel(node.Nodes[i], szShareLevel);
            }
        }

        /// <summary>
        /// Changes the share level of the selected item. For a folder, its ID and the IDs of
        /// everything below it are sent together, and this happens even when the level equals the
        /// folder's own, since the items inside may differ. Only the creator may change it.
        /// </summary>
        private void ModifyTempletShareLevel(string szNewLevel)
        {
            TreeNode selectedNode = treeView1.SelectedNode;
            if (selectedNode == null || SystemParam.Instance.UserInfo == null)
            {
                return;
            }

            TempletInfo templetInfo = selectedNode.Tag as TempletInfo;
            if (templetInfo == null)
            {
                return;
            }

            // A plain templet already at the requested level needs no server call.
            if (!templetInfo.IsFolder && szNewLevel == templetInfo.ShareLevel)
            {
                return;
            }

            if (templetInfo.CreatorID != SystemParam.Instance.UserInfo.ID)
            {
                GlobalMethods.MessageBox.Show(string.Format("您不能修改{0}创建的模板的共享等级!", templetInfo.CreatorName));
                return;
            }

            string szMsg = null;
            if (templetInfo.IsFolder)
            {
                szMsg = string.Format("系统即将调整“{0}”目录下所有模板的共享等级,确定吗？", templetInfo.TempletName);
                if (GlobalMethods.MessageBox.Show(szMsg, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                {
                    return;
                }
            }

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            short nRet = 0;
            if (templetInfo.IsFolder)
            {
                List<string> lstTempletID = null;
                GetSubTempletList(selectedNode, ref lstTempletID);

                nRet = DataAccess.ModifyUserTempletShareLevel(lstTempletID, szNewLevel);
            }
            else
            {
                nRet = DataAccess.ModifyUserTempletShareLevel(templetInfo.TempletID, szNewLevel);
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);

            // The tree records are updated only after the database accepted the change, so a
            // failure leaves both sides unchanged.
            if (nRet == 0)
            {
                UpdateSubNodeShareLevel(selectedNode, szNewLevel);
                ShowTempletInfo();
                m_bTempletUpdated = true;
            }
            else
            {
                GlobalMethods.MessageBox.Show(string.Format("“{0}”模板共享等级修改失败!", templetInfo.TempletName));
            }
        }

        /// <summary>
        /// Same depth-first collection as GetSubTempletList: the node first, then its whole
        /// subtree, giving every ID the delete must remove.
        /// </summary>
        private void GetDeletedTempletList(TreeNode node, ref List<string> lstTempletID)
        {
            if (lstTempletID == null)
            {
                lstTempletID = new List<string>();
            }

            if (node == null)
            {
                return;
            }

            TempletInfo templetInfo = node.Tag as TempletInfo;
            if (templetInfo == null)
            {
                return;
            }

            lstTempletID.Add(templetInfo.TempletID);

            for (int i = 0; i < node.Nodes.Count; i++)
            {
                GetDeletedTempletList(node.Nodes[i], ref lstTempletID);
            }
        }

        /// <summary>
        /// Deletes the selected item and everything under it after confirmation; only the creator
        /// may do so. The node leaves the tree only after the database delete returns 0.
        /// </summary>
        private void DeleteSelectedTemplet()
        {
            TreeNode selectedNode = treeView1.SelectedNode;
            if (selectedNode == null || SystemParam.Instance.UserInfo == null)
            {
                return;
            }

            TempletInfo templetInfo = selectedNode.Tag as TempletInfo;
            if (templetInfo == null)
            {
                return;
            }

            if (templetInfo.CreatorID != SystemParam.Instance.UserInfo.ID)
            {
                GlobalMethods.MessageBox.Show(string.Format("您不能删除{0}创建的{1}!", templetInfo.CreatorName, templetInfo.IsFolder ? "目录" : "模板"));
                return;
            }

            string szMsg = string.Empty;
            // A node with children gets the stronger "folder and all templets in it" wording.
            if (selectedNode.Nodes.Count > 0)
            {
                szMsg = string.Format("确认删除“{0}”目录以及其下的所有模板吗？", templetInfo.TempletName);
            }
            else
            {
                szMsg = string.Format("确认删除{0}“{1}”吗？", templetInfo.IsFolder ? "目录" : "模板", templetInfo.TempletName);
            }

            DialogResult retDR = GlobalMethods.MessageBox.Show(szMsg, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (retDR != DialogResult.OK)
            {
                return;
            }

            // Repaints so the closed confirmation box does not stay drawn during the database
            // call.
            this.Update();

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            List<string> lstTempletID = null;
            GetDeletedTempletList(selectedNode, ref lstTempletID);
            if (lstTempletID == null)
            {
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                return;
            }

            short nRet = DataAccess.DeleteUserTemplet(lstTempletID.ToArray());
            GlobalMethods.UI.SetCursor(this, Cursors.Default);

            if (nRet == 0)
            {
                selectedNode.Remove();
                m_bTempletUpdated = true;
            }
            else
            {
                GlobalMethods.MessageBox.Show(string.Format("{0}“{1}”删除失败!", templetInfo.IsFolder ? "目录" : "模板", templetInfo.TempletName));
            }
        }

        /// <summary>
        /// Builds a new personal, valid, non-folder record owned by the current user at the top
        /// level. Callers then change the name, kind and parent.
        /// </summary>
        private TempletInfo MakeTempletInfo()
        {
            if (SystemParam.Instance.UserInfo == null || GlobalMethods.AppMisc.IsEmptyString(m_szDocTypeID))
            {
                return null;
            }

            TempletInfo templetInfo = new TempletInfo();
            templetInfo.TempletName = string.Empty;
            templetInfo.ShareLevel = "P";
            templetInfo.IsValid = true;
            templetInfo.IsFolder = false;
            templetInfo.CreatorID = SystemParam.Instance.UserInfo.ID;
            templetInfo.CreatorName = SystemParam.Instance.UserInfo.Name;
            templetInfo.CreateTime = SysTimeHelper.Instance.Now;
            templetInfo.ModifyTime = templetInfo.CreateTime;
            templetInfo.DeptCode = SystemParam.Instance.UserInfo.DeptCode;
            templetInfo.DeptName = SystemParam.Instance.UserInfo.DeptName;
            templetInfo.DocTypeID = m_szDocTypeID;
            templetInfo.ParentID = string.Empty;
            // The ID joins creator, document type and a 14-digit local time down to the second, so
            // two records made in the same second for the same user and document type get the same
            // ID.
            templetInfo.TempletID = string.Format("{0}_{1}_{2}", templetInfo.CreatorID, templetInfo.DocTypeID, templetInfo.CreateTime.ToString("yyyyMMddHHmmss"));

            return templetInfo;
        }

        /// <summary>
        /// Resolves where a new item should go: a selected folder is itself the target, a selected
        /// templet gives its parent. Both outputs stay unchanged when nothing usable is selected. A
        /// templet directly under a category root yields that root with a null info, because
        /// category roots have no Tag.
        /// </summary>
        private void GetCurrentFolderInfo(ref TreeNode node, ref TempletInfo templetInfo)
        {
            TreeNode selectedNode = treeView1.SelectedNode;
            if (selectedNode == null)
            {
                return;
            }

            TempletInfo currentTempletInfo = selectedNode.Tag as TempletInfo;

            if (currentTempletInfo == null)
            {
                return;
            }

            if (currentTempletInfo.IsFolder)
            {
                node = selectedNode;
            }
            else
            {
                node = selectedNode.Parent;
            }

            if (node != null)
            {
                templetInfo = node.Tag as TempletInfo;
            }
        }

        /// <summary>
        /// Creates a folder named "新建目录" in the current folder (or at the top level), saves it with
        /// no content, then starts label editing so the user names it right away. The rename goes
        /// through the label-edit handlers.
        /// </summary>
        private void CreateTempletFolder()
        {
            TempletInfo templetInfo = MakeTempletInfo();
            if (templetInfo == null || SystemParam.Instance.UserInfo == null)
            {
                return;
            }
            templetInfo.IsFolder = true;
            templetInfo.TempletName = "新建目录";

            TreeNode newNode = new TreeNode();
            newNode.Tag = templetInfo;
            newNode.Text = templetInfo.TempletName;

            //当前目录节点
            TreeNode currentFolderNode = null;
            //当前目录信息
            TempletInfo currentFolderInfo = null;
            GetCurrentFolderInfo(ref currentFolderNode, ref currentFolderInfo);

            // The folder node has no TempletInfo only when it is a category root, where no folder
            // may be created.
            if (currentFolderNode != null && currentFolderInfo == null)
            {
                GlobalMethods.MessageBox.Show(string.Format("您没有权限在“{0}”目录下新建目录!", currentFolderNode.Text));
                return;
            }
            if (currentFolderInfo != null && currentFolderInfo.CreatorID != SystemParam.Instance.UserInfo.ID)
            {
                GlobalMethods.MessageBox.Show(string.Format("您不能在{0}创建的目录下新建目录!", currentFolderInfo.CreatorName));
                return;
            }

            if (currentFolderInfo != null && currentFolderInfo.IsFolder)
            {
                templetInfo.ParentID = currentFolderInfo.TempletID;
            }

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            // The new node has no image index of its own, so it shows the tree's default index 0,
            // the closed folder.
            if (DataAccess.SaveUserTemplet(templetInfo, null) == 0)
            {
                m_bTempletUpdated = true;
                if (currentFolderNode != null)
                {
                    currentFolderNode.Nodes.Add(newNode);
                }
                else
                {
                    treeView1.Nodes.Add(newNode);
                }

                treeView1.SelectedNode = newNode;
                if (treeView1.SelectedNode != null)
                {
                    treeView1.SelectedNode.BeginEdit();
                }

                GlobalMethods.UI.SetCursor(this, Cursors.Default);
            }
            else
            {
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                GlobalMethods.MessageBox.Show("模板目录创建失败!", MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Builds "kind：name，creator，department，share level text，created yyyy-MM-dd HH:mm". For
        /// templets it adds the review status when checking is switched on. A node without a record
        /// returns its path.
        /// </summary>
        private string GetSelectedTempletTextInfo()
        {
            TreeNode selectedNode = treeView1.SelectedNode;
            if (selectedNode == null)
            {
                return string.Empty;
            }

            TempletInfo templetInfo = selectedNode.Tag as TempletInfo;
            if (templetInfo == null)
            {
                return selectedNode.FullPath;
            }

            string szFormat = "{0}：{1}，{2}，{3}，{4}，{5}";
            string szText = string.Format(szFormat,
                templetInfo.IsFolder ? "目录" : "模板", templetInfo.TempletName, templetInfo.CreatorName,
                templetInfo.DeptName, SystemData.ShareLevel.TransShareLevel(templetInfo.ShareLevel), templetInfo.CreateTime.ToString("yyyy-MM-dd HH:mm"));

            if (templetInfo.IsFolder)
            {
                return szText;
            }

            //要求审核病历模板才需要判断其状态
            if (!SystemParam.Instance.SystemOption.NeedCheckTemplet)
            {
                return szText;
            }

            if (templetInfo.CheckStatus == TempletCheckStatus.Unpassed)
            {
                szText += string.Format("，审核未通过，反馈信息：{0}", templetInfo.CheckMessage);
            }
            else if (templetInfo.CheckStatus == TempletCheckStatus.Modified)
            {
                szText += string.Format("，已修改确认，前反馈信息：{0}", templetInfo.CheckMessage);
            }
            else if (templetInfo.CheckStatus == TempletCheckStatus.NoCheck)
            {
                szText += "，尚未审核";
            }
            else if (templetInfo.CheckStatus == TempletCheckStatus.Passed)
            {
                szText += "，已审核通过";
            }

            return szText;
        }

        /// <summary>
        /// Fills the bottom label. In management mode it describes the selection. In save mode it
        /// shows the folder the templet will be saved into. That uses the same rule as
        /// btnSave_Click: the selected folder, a templet's parent folder, or the top level when
        /// nothing valid or nothing of the user's own is chosen.
        /// </summary>
        private void ShowTempletInfo()
        {
            TreeNode selectedNode = treeView1.SelectedNode;
            if (!m_bShowAsSaveMode)
            {
                if (selectedNode == m_DepartTreeNode)
                {
                    lblTempletInfo.Text = "显示您科室内部共享的模板";
                }
                else if (selectedNode == m_HospitalTreeNode)
                {
                    lblTempletInfo.Text = "显示全院范围内共享的模板";
                }
                else
                {
                    lblTempletInfo.Text = GetSelectedTempletTextInfo();
                }

                if (GlobalMethods.AppMisc.IsEmptyString(lblTempletInfo.Text))
                {
                    lblTempletInfo.Text = "您未选择任何对象";
                }
            }
            else
            {
                if (SystemParam.Instance.UserInfo == null || selectedNode == null)
                {
                    lblTempletInfo.Text = "您没有选择保存目录，模板将被保存至根目录";
                    return;
                }

                TempletInfo templetInfo = selectedNode.Tag as TempletInfo;
                if (templetInfo == null)
                {
                    lblTempletInfo.Text = "您选择的保存目录无效，模板将被保存至根目录";
                    return;
                }

                if (templetInfo.CreatorID != SystemParam.Instance.UserInfo.ID)
                {
                    lblTempletInfo.Text = "您选择的保存目录无效，模板将被保存至根目录";
                    return;
                }

                if (templetInfo.IsFolder)
                {
                    // FullPath joins node texts with the tree's path separator, wrapped in
                    // backslashes for display.
                    lblTempletInfo.Text = string.Format("您选择的保存路径：\\{0}\\", selectedNode.FullPath);
                }
                else
                {
                    TreeNode parentNode = selectedNode.Parent;
                    if (parentNode == null)
                    {
                        lblTempletInfo.Text = "您选择的保存路径：\\";
                    }
                    else
                    {
                        lblTempletInfo.Text = string.Format("您选择的保存路径：\\{0}\\", parentNode.FullPath);
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the selected templet as its department's default for this document type. This
        /// needs a cached document type, a non-folder templet, the department-templet edit right
        /// and a templet from the user's own department. Selecting the current default cancels it.
        /// Anything else replaces the old default.
        /// </summary>
        private void SetDeptDefaultTemplet(TreeNode selectedNode)
        {
            if (GlobalMethods.AppMisc.IsEmptyString(m_szDocTypeID))
            {
                return;
            }

            DocTypeInfo docTypeInfo = null;
            DocTypeCache.Instance.GetDocTypeInfo(m_szDocTypeID, ref docTypeInfo);
            if (docTypeInfo == null)
            {
                return;
            }

            if (selectedNode == null || selectedNode.Tag == null)
            {
                return;
            }

            TempletInfo templetInfo = selectedNode.Tag as TempletInfo;
            if (templetInfo == null || templetInfo.IsFolder)
            {
                return;
            }

            UserInfo user = SystemParam.Instance.UserInfo;
            if (user == null)
            {
                return;
            }

            if (!SystemParam.Instance.UserRight.EditDeptTemplet.Value)
            {
                GlobalMethods.MessageBox.Show("您没有科室模板编辑权限!");
                return;
            }

            if (user.DeptCode != templetInfo.DeptCode)
            {
                GlobalMethods.MessageBox.Show("您不能设置其他科室的默认模板!");
                return;
            }

            short nRet = 0;
            // The flag is raised before either server call and stays set whatever the outcome.
            m_bTempletUpdated = true;
            if (IsDefaultTempletNode(selectedNode))
            {
                nRet = DataAccess.CancelDeptDefaultTemplet(user.DeptCode, m_szDocTypeID);
                if (nRet == 0)
                {
                    SetDefaultTempletNode(selectedNode, true);
                }
                else
                {
                    GlobalMethods.MessageBox.Show("取消科室默认模板设置失败!");
                }
                return;
            }

            nRet = DataAccess.SetAsDeptDefaultTemplet(user.DeptCode, m_szDocTypeID, templetInfo.TempletID);
            if (nRet != 0)
            {
                GlobalMethods.MessageBox.Show("设置为科室默认模板失败!");
                return;
            }

            // Removes the underline from the previous default, wherever it is in the tree, before
            // marking the new one, so at most one node is underlined.
            SetDefaultTempletNode(GetDeptDefaultTemplet(null), true);
            SetDefaultTempletNode(selectedNode, false);

            string szMsg = string.Format("您已成功将“{0}”设置为您科室“{1}”的默认模板!\n" +
                                         "注意：您科室所有人员点击编辑器“{1}”按钮,系统都会自动调出该模板创建病历!",
                                         templetInfo.TempletName, docTypeInfo.DocTypeName);
            GlobalMethods.MessageBox.Show(szMsg, MessageBoxIcon.Information);
        }

        #endregion 窗体事件处理

        #region TreeView控件事件处理

        /// <summary>
        /// Rename is allowed only for records the current user created. It checks SelectedNode
        /// because every BeginEdit call in this form is made on the selected node.
        /// </summary>
        private void treeView1_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (SystemParam.Instance.UserInfo == null)
            {
                e.CancelEdit = true;
                return;
            }

            TreeNode selectedNode = treeView1.SelectedNode;   
            if (selectedNode == null)
            {
                e.CancelEdit = true;
                return;
            }

            TempletInfo templetInfo = selectedNode.Tag as TempletInfo;
            if (templetInfo == null)
            {
                e.CancelEdit = true;
                return;
            }

            if (templetInfo.CreatorID != SystemParam.Instance.UserInfo.ID)
            {
                e.CancelEdit = true;
                GlobalMethods.MessageBox.Show(string.Format("您不能修改{0}创建的{1}名称!", templetInfo.CreatorName, templetInfo.IsFolder ? "目录" : "模板"));
            }
        }

        /// <summary>
        /// Sends the trimmed new name to the database. Cancelling the edit restores the old node
        /// text when the label is empty, the record is missing or the server call fails.
        /// </summary>
        private void treeView1_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // A label that was left empty keeps the old name.
            if (GlobalMethods.AppMisc.IsEmptyString(e.Label))
            {
                e.CancelEdit = true;
                return;
            }

            TreeNode selectedNode = treeView1.SelectedNode;
            if (selectedNode == null)
            {
                e.CancelEdit = true;
                return;
            }

            TempletInfo templetInfo = selectedNode.Tag as TempletInfo;
            if (templetInfo == null)
            {
                e.CancelEdit = true;
                return;
            }

            string szNewName = e.Label.Trim();

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            short nRet = DataAccess.ModifyUserTempletName(templetInfo.TempletID, szNewName);
            GlobalMethods.UI.SetCursor(this, Cursors.Default);

            if (nRet == 0)
            {
                m_bTempletUpdated = true;
                templetInfo.TempletName = szNewName;
                ShowTempletInfo();
            }
            else
            {
                e.CancelEdit = true;
                GlobalMethods.MessageBox.Show(string.Format("“{0}”重命名失败!", templetInfo.TempletName));
            }
        }

        /// <summary>
        /// Clicking outside any node label clears the selection, so save mode falls back to the top
        /// level. A right-click selects the node under the pointer so the context menu acts on it.
        /// </summary>
        private void treeView1_MouseDown(object sender, MouseEventArgs e)
        {
            TreeNode nodeAtPoint = treeView1.GetNodeAt(e.Location);
            if (nodeAtPoint == null || !nodeAtPoint.Bounds.Contains(e.Location))
            {
                treeView1.SelectedNode = null;
                ShowTempletInfo();
            }

            if (nodeAtPoint != null && e.Button == MouseButtons.Right)
            {
                treeView1.SelectedNode = nodeAtPoint;
            }
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            ShowTempletInfo();
        }

        /// <summary>
        /// Folders swap between closed and opened icons; the category roots keep their shared icon.
        /// </summary>
        private void treeView1_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            if (e.Node == m_DepartTreeNode)
            {
                return;
            }
            if (e.Node == m_HospitalTreeNode)
            {
                return;
            }

            e.Node.ImageIndex = (int)TempletNodeImage.FolderClosed;
            e.Node.SelectedImageIndex = (int)TempletNodeImage.FolderClosed;
        }

        private void treeView1_AfterExpand(object sender, TreeViewEventArgs e)
        {
            if (e.Node == m_DepartTreeNode)
            {
                return;
            }
            if (e.Node == m_HospitalTreeNode)
            {
                return;
            }

            e.Node.ImageIndex = (int)TempletNodeImage.FolderOpened;
            e.Node.SelectedImageIndex = (int)TempletNodeImage.FolderOpened;
        }

        /// <summary>
        /// Only left-button drags start a move; the dragged TreeNode is the drag data.
        /// </summary>
        private void treeView1_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                treeView1.DoDragDrop(e.Item, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// The drop cursor is allowed only for TreeNode data that is a record created by the
        /// current user, so category roots and other people's items cannot be dragged.
        /// </summary>
        private void treeView1_DragEnter(object sender, DragEventArgs e)
        {
            if (SystemParam.Instance.UserInfo == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            if (!e.Data.GetDataPresent(typeof(TreeNode)))
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            TreeNode sourceNode = (TreeNode)e.Data.GetData(typeof(TreeNode));
            TempletInfo templetInfo = sourceNode.Tag as TempletInfo;

            if (templetInfo == null || templetInfo.CreatorID != SystemParam.Instance.UserInfo.ID)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// Moves the dragged item by changing its ParentID. A folder target takes it inside. A
        /// templet target puts it beside that templet, in the templet's parent. Empty space or a
        /// category root moves it to the top level. Example: a templet inside a folder dropped on a
        /// top-level templet gets that templet's empty ParentID and goes to the top level.
        /// </summary>
        private void treeView1_DragDrop(object sender, DragEventArgs e)
        {
            if (SystemParam.Instance.UserInfo == null)
            {
                return;
            }

            TreeNode sourceNode = (TreeNode)e.Data.GetData(typeof(TreeNode));
            if (sourceNode == null)
            {
                return;
            }

            Point point = treeView1.PointToClient(new Point(e.X, e.Y));
            TreeNode targetNode = treeView1.GetNodeAt(point);

            TreeNode nextNode = targetNode;
            // Walks up from the target; meeting the source means a drop on itself or its own
            // subtree, which would make a cycle.
            while (nextNode != null)
            {
                if (nextNode == sourceNode)
                {
                    return;
                }

                nextNode = nextNode.Parent;
            }

            // Dropping on the current parent, or on empty space while already at the top level,
            // changes nothing.
            if (targetNode == sourceNode.Parent)
            {
                return;
            }

            TempletInfo sourceInfo = sourceNode.Tag as TempletInfo;
            TempletInfo targetInfo = null;

            if (targetNode != null)
            {
                targetInfo = targetNode.Tag as TempletInfo;
            }

            string szParentID = string.Empty;

            if (targetInfo == null)
            {
                targetNode = null;
            }
            else
            {
                //只能向自己创建的节点内移动
                if (targetInfo.CreatorID != SystemParam.Instance.UserInfo.ID)
                {
                    return;
                }

                if (!targetInfo.IsFolder)
                {
                    // A templet target with the same parent as the source would leave the source
                    // where it is.
                    if (targetNode.Parent == sourceNode.Parent)
                    {
                        return;
                    }

                    targetNode = targetNode.Parent;
                    szParentID = targetInfo.ParentID;
                }
                else
                {
                    szParentID = targetInfo.TempletID;
                }
            }

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            short nRet = DataAccess.ModifyUserTempletParentID(sourceInfo.TempletID, szParentID);
            GlobalMethods.UI.SetCursor(this, Cursors.Default);

            if (nRet == 0)
            {
                m_bTempletUpdated = true;
                sourceInfo.ParentID = szParentID;

                // A copy of the node with its subtree is inserted at the new place before the
                // original is removed, so the original stays put if anything fails before this
                // point.
                TreeNode newSourceNode = (TreeNode)sourceNode.Clone();
                if (targetNode != null)
                {
                    targetNode.Nodes.Add(newSourceNode);
                }
                else
                {
                    treeView1.Nodes.Add(newSourceNode);
                }

                sourceNode.Remove();
                treeView1.SelectedNode = newSourceNode;
            }
            else
            {
                GlobalMethods.MessageBox.Show(string.Format("{0}“{1}”移动失败!", sourceInfo.IsFolder ? "目录" : "模板", sourceInfo.TempletName));
            }
        }
        #endregion TreeView控件事件处理

        #region 工具栏按钮事件处理

        /// <summary>
        /// Before the share drop-down opens, ticks the item matching the selected record's level
        /// ("P", "D", "H") and enables rename and delete only when the selection is a real record.
        /// </summary>
        private void toolbtnShareLevel_DropDownOpening(object sender, EventArgs e)
        {
            toolmnuSharePersonal.Checked = false;
            toolmnuShareDept.Checked = false;
            toolmnuShareHospital.Checked = false;
            toolbtnRenameTemplet.Enabled = false;
            toolbtnDeleteTemplet.Enabled = false;

            TreeNode selectedNode = treeView1.SelectedNode;
            if (selectedNode == null)
            {
                return;
            }

            TempletInfo templetInfo = selectedNode.Tag as TempletInfo;
            if (templetInfo == null)
            {
                return;
            }

            toolbtnRenameTemplet.Enabled = true;
            toolbtnDeleteTemplet.Enabled = true;
            toolbtnShareLevel.Enabled = true;

            if (templetInfo.ShareLevel == "P")
            {
                toolmnuSharePersonal.Checked = true;
            }
            else if (templetInfo.ShareLevel == "D")
            {
                toolmnuShareDept.Checked = true;
            }
            else if (templetInfo.ShareLevel == "H")
            {
                toolmnuShareHospital.Checked = true;
            }
        }

        private void toolbtnNewFolder_Click(object sender, EventArgs e)
        {
            CreateTempletFolder();
        }

        private void toolmnuSharePersonal_Click(object sender, EventArgs e)
        {
            ModifyTempletShareLevel("P");
        }

        private void toolmnuShareDept_Click(object sender, EventArgs e)
        {
            ModifyTempletShareLevel("D");
        }

        private void toolmnuShareHospital_Click(object sender, EventArgs e)
        {
            ModifyTempletShareLevel("H");
        }

        private void toolbtnRenameTemplet_Click(object sender, EventArgs e)
        {
            if (treeView1.SelectedNode != null)
            {
                treeView1.SelectedNode.BeginEdit();
            }
        }

        private void toolbtnDeleteTemplet_Click(object sender, EventArgs e)
        {
            DeleteSelectedTemplet();
        }

        /// <summary>
        /// Closing through DialogResult Cancel ends the modal dialog the same way as the Cancel
        /// button.
        /// </summary>
        private void toolbtnCloseForm_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        #endregion 工具栏按钮事件处理

        #region 右键菜单按钮事件处理

        /// <summary>
        /// Same state setup as the toolbar drop-down; it also sets the default-templet item's text
        /// to either cancelling or setting, depending on whether the selection is underlined.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            mnuSharePersonal.Checked = false;
            mnuShareDepart.Checked = false;
            mnuShareHospital.Checked = false;
            mnuRenameTemplet.Enabled = false;
            mnuDeleteTemplet.Enabled = false;

            TreeNode selectedNode = treeView1.SelectedNode;
            if (selectedNode == null)
            {
                return;
            }

            TempletInfo templetInfo = selectedNode.Tag as TempletInfo;
            if (templetInfo == null)
            {
                return;
            }

            mnuRenameTemplet.Enabled = true;
            mnuDeleteTemplet.Enabled = true;

            if (templetInfo.ShareLevel == "P")
            {
                mnuSharePersonal.Checked = true;
            }
            else if (templetInfo.ShareLevel == "D")
            {
                mnuShareDepart.Checked = true;
            }
            else if (templetInfo.ShareLevel == "H")
            {
                mnuShareHospital.Checked = true;
            }

            if (IsDefaultTempletNode(selectedNode))
            {
                mnuSetDeptDefTemplet.Text = "取消该默认模板设置";
            }
            else
            {
                mnuSetDeptDefTemplet.Text = "设置为我科默认模板";
            }
        }

        private void mnuNewFolder_Click(object sender, EventArgs e)
        {
            CreateTempletFolder();
        }

        private void mnuRenameTemplet_Click(object sender, EventArgs e)
        {
            if (treeView1.SelectedNode != null)
            {
                treeView1.SelectedNode.BeginEdit();
            }
        }

        private void mnuDeleteTemplet_Click(object sender, EventArgs e)
        {
            DeleteSelectedTemplet();
        }

        private void mnuSharePersonal_Click(object sender, EventArgs e)
        {
            ModifyTempletShareLevel("P");
        }

        private void mnuShareDepart_Click(object sender, EventArgs e)
        {
            ModifyTempletShareLevel("D");
        }

        private void mnuHospital_Click(object sender, EventArgs e)
        {
            ModifyTempletShareLevel("H");
        }

        /// <summary>
        /// The wait cursor covers the cache lookup and database calls in SetDeptDefaultTemplet.
        /// </summary>
        private void mnuSetDeptDefTemplet_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            SetDeptDefaultTemplet(treeView1.SelectedNode);
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        #endregion 右键菜单按钮事件处理

        #region 保存按钮事件处理

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Validates the name and builds the result record. Its folder comes from the current
        /// selection only when the user created that folder, otherwise the top level. No database
        /// write happens here: the record is returned through TempletInfo with DialogResult OK.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            string szTempletName = txtTempletName.Text.Trim();
            if (GlobalMethods.AppMisc.IsEmptyString(szTempletName))
            {
                GlobalMethods.MessageBox.Show("请您输入模板名称!");
                txtTempletName.Focus();
                txtTempletName.SelectAll();
                return;
            }

            if (SystemParam.Instance.UserInfo == null)
            {
                GlobalMethods.MessageBox.Show("未检测到您的登录信息!请先登录系统!");
                return;
            }

            m_templetInfo = MakeTempletInfo();
            m_templetInfo.TempletName = szTempletName;
            m_templetInfo.IsFolder = false;

            // Combo text maps to codes: "科室共享" is "D", "个人使用" is "P", and anything else, including
            // "全院共享", is "H".
            if (cboShareLevel.Text == "科室共享")
            {
                m_templetInfo.ShareLevel = "D";
            }
            else if (cboShareLevel.Text == "个人使用")
            {
                m_templetInfo.ShareLevel = "P";
            }
            else
            {
                m_templetInfo.ShareLevel = "H";
            }

            TreeNode currentFolderNode = null;
            TempletInfo currentFolderInfo = null;
            GetCurrentFolderInfo(ref currentFolderNode, ref currentFolderInfo);
            if (currentFolderInfo != null && currentFolderInfo.CreatorID == SystemParam.Instance.UserInfo.ID)
            {
                m_templetInfo.ParentID = currentFolderInfo.TempletID;
            }

            m_bTempletUpdated = true;
            this.DialogResult = DialogResult.OK;
        }
        #endregion 保存按钮事件处理

        /// <summary>
        /// Disposes designer components such as the image list and context menu before the base
        /// form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The tree allows drag and drop and label editing, uses smallIconList in
        /// TempletNodeImage order, and has its events wired to the handlers above. Save and Cancel
        /// are the form's Accept and Cancel buttons, and the name box is limited to 25 characters.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TempletManageForm));
            this.smallIconList = new System.Windows.Forms.ImageList(this.components);
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuNewFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuRenameTemplet = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDeleteTemplet = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuSharePersonal = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuShareDepart = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuShareHospital = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuSetDeptDefTemplet = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolbtnNewFolder = new System.Windows.Forms.ToolStripButton();
            this.toolbtnShareLevel = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolmnuSharePersonal = new System.Windows.Forms.ToolStripMenuItem();
            this.toolmnuShareDept = new System.Windows.Forms.ToolStripMenuItem();
            this.toolmnuShareHospital = new System.Windows.Forms.ToolStripMenuItem();
            this.toolbtnRenameTemplet = new System.Windows.Forms.ToolStripButton();
            this.toolbtnDeleteTemplet = new System.Windows.Forms.ToolStripButton();
            this.toolbtnCloseForm = new System.Windows.Forms.ToolStripButton();
            this.lblTempletInfo = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cboShareLevel = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtTempletName = new System.Windows.Forms.TextBox();
            this.btnCancel = new JalleRix.CtrlsLib.BaseButton();
            this.btnSave = new JalleRix.CtrlsLib.BaseButton();
            this.pnlTempletTree = new System.Windows.Forms.Panel();
            this.pnlTempletSave = new System.Windows.Forms.Panel();
            this.contextMenuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.pnlTempletTree.SuspendLayout();
            this.pnlTempletSave.SuspendLayout();
            this.SuspendLayout();
            // 
            // smallIconList
            // 
            this.smallIconList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("smallIconList.ImageStream")));
            this.smallIconList.TransparentColor = System.Drawing.Color.Transparent;
            this.smallIconList.Images.SetKeyName(0, "");
            this.smallIconList.Images.SetKeyName(1, "");
            this.smallIconList.Images.SetKeyName(2, "");
            this.smallIconList.Images.SetKeyName(3, "");
            this.smallIconList.Images.SetKeyName(4, "");
            this.smallIconList.Images.SetKeyName(5, "");
            this.smallIconList.Images.SetKeyName(6, "Share.png");
            // 
            // treeView1
            // 
            this.treeView1.AllowDrop = true;
            this.treeView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.treeView1.ContextMenuStrip = this.contextMenuStrip1;
            this.treeView1.Font = new System.Drawing.Font("SimSun", 10.5F);
            this.treeView1.HideSelection = false;
            this.treeView1.ImageIndex = 0;
            this.treeView1.ImageList = this.smallIconList;
            this.treeView1.ItemHeight = 20;
            this.treeView1.LabelEdit = true;
            this.treeView1.Location = new System.Drawing.Point(9, 1);
            this.treeView1.Name = "treeView1";
            this.treeView1.SelectedImageIndex = 0;
            this.treeView1.Size = new System.Drawing.Size(636, 333);
            this.treeView1.TabIndex = 1;
            this.treeView1.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterCollapse);
            this.treeView1.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeView1_DragDrop);
            this.treeView1.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeView1_AfterLabelEdit);
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeView1_DragEnter);
            this.treeView1.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeView1_BeforeLabelEdit);
            this.treeView1.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterExpand);
            this.treeView1.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeView1_ItemDrag);
            this.treeView1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView1_MouseDown);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuNewFolder,
            this.toolStripSeparator1,
            this.mnuRenameTemplet,
            this.mnuDeleteTemplet,
            this.toolStripSeparator2,
            this.mnuSharePersonal,
            this.mnuShareDepart,
            this.mnuShareHospital,
            this.toolStripSeparator3,
            this.mnuSetDeptDefTemplet});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(167, 176);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // mnuNewFolder
            // 
            this.mnuNewFolder.Name = "mnuNewFolder";
            this.mnuNewFolder.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            this.mnuNewFolder.Size = new System.Drawing.Size(166, 22);
            this.mnuNewFolder.Text = "新建目录";
            this.mnuNewFolder.Click += new System.EventHandler(this.mnuNewFolder_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(163, 6);
            // 
            // mnuRenameTemplet
            // 
            this.mnuRenameTemplet.Name = "mnuRename";
            this.mnuRenameTemplet.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.R)));
            this.mnuRenameTemplet.Size = new System.Drawing.Size(166, 22);
            this.mnuRenameTemplet.Text = "重命名";
            this.mnuRenameTemplet.Click += new System.EventHandler(this.mnuRenameTemplet_Click);
            // 
            // mnuDeleteTemplet
            // 
            this.mnuDeleteTemplet.Name = "mnuDelete";
            this.mnuDeleteTemplet.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Delete)));
            this.mnuDeleteTemplet.Size = new System.Drawing.Size(166, 22);
            this.mnuDeleteTemplet.Text = "删除";
            this.mnuDeleteTemplet.Click += new System.EventHandler(this.mnuDeleteTemplet_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(163, 6);
            // 
            // mnuSharePersonal
            // 
            this.mnuSharePersonal.Name = "mnuSharePersonal";
            this.mnuSharePersonal.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
            this.mnuSharePersonal.Size = new System.Drawing.Size(166, 22);
            this.mnuSharePersonal.Text = "个人使用";
            this.mnuSharePersonal.Click += new System.EventHandler(this.mnuSharePersonal_Click);
            // 
            // mnuShareDepart
            // 
            this.mnuShareDepart.Name = "mnuShareDepart";
            this.mnuShareDepart.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
            this.mnuShareDepart.Size = new System.Drawing.Size(166, 22);
            this.mnuShareDepart.Text = "科室共享";
            this.mnuShareDepart.Click += new System.EventHandler(this.mnuShareDepart_Click);
            // 
            // mnuShareHospital
            // 
            this.mnuShareHospital.Name = "mnuShareHospital";
            this.mnuShareHospital.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.H)));
            this.mnuShareHospital.Size = new System.Drawing.Size(166, 22);
            this.mnuShareHospital.Text = "全院共享";
            this.mnuShareHospital.Click += new System.EventHandler(this.mnuHospital_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(163, 6);
            // 
            // mnuSetDeptDefTemplet
            // 
            this.mnuSetDeptDefTemplet.Name = "mnuSetDeptDefTemplet";
            this.mnuSetDeptDefTemplet.Size = new System.Drawing.Size(166, 22);
            this.mnuSetDeptDefTemplet.Text = "设为我科缺省模板";
            this.mnuSetDeptDefTemplet.Click += new System.EventHandler(this.mnuSetDeptDefTemplet_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.AutoSize = false;
            this.toolStrip1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.toolStrip1.Font = new System.Drawing.Font("SimSun", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.toolbtnNewFolder,
            this.toolbtnShareLevel,
            this.toolbtnRenameTemplet,
            this.toolbtnDeleteTemplet,
            this.toolbtnCloseForm});
            this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.ShowItemToolTips = false;
            this.toolStrip1.Size = new System.Drawing.Size(653, 30);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.AutoSize = false;
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(4, 22);
            // 
            // toolbtnNewFolder
            // 
            this.toolbtnNewFolder.AutoSize = false;
            this.toolbtnNewFolder.Image = global::JalleRix.MedDoc.Properties.Resources.NewFolder;
            this.toolbtnNewFolder.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnNewFolder.Name = "toolbtnNewFolder";
            this.toolbtnNewFolder.Size = new System.Drawing.Size(88, 24);
            this.toolbtnNewFolder.Text = "新建目录";
            this.toolbtnNewFolder.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolbtnNewFolder.Click += new System.EventHandler(this.toolbtnNewFolder_Click);
            // 
            // toolbtnShareLevel
            // 
            this.toolbtnShareLevel.AutoSize = false;
            this.toolbtnShareLevel.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolmnuSharePersonal,
            this.toolmnuShareDept,
            this.toolmnuShareHospital});
            this.toolbtnShareLevel.Image = global::JalleRix.MedDoc.Properties.Resources.ShareLevel;
            this.toolbtnShareLevel.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnShareLevel.Name = "toolbtnShareLevel";
            this.toolbtnShareLevel.Size = new System.Drawing.Size(100, 24);
            this.toolbtnShareLevel.Text = "共享等级";
            this.toolbtnShareLevel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolbtnShareLevel.DropDownOpening += new System.EventHandler(this.toolbtnShareLevel_DropDownOpening);
            // 
            // toolmnuSharePersonal
            // 
            this.toolmnuSharePersonal.Name = "toolmnuSharePersonal";
            this.toolmnuSharePersonal.Size = new System.Drawing.Size(130, 22);
            this.toolmnuSharePersonal.Text = "个人使用";
            this.toolmnuSharePersonal.ToolTipText = "个人使用";
            this.toolmnuSharePersonal.Click += new System.EventHandler(this.toolmnuSharePersonal_Click);
            // 
            // toolmnuShareDept
            // 
            this.toolmnuShareDept.Name = "toolmnuShareDept";
            this.toolmnuShareDept.Size = new System.Drawing.Size(130, 22);
            this.toolmnuShareDept.Text = "科室共享";
            this.toolmnuShareDept.ToolTipText = "科室共享";
            this.toolmnuShareDept.Click += new System.EventHandler(this.toolmnuShareDept_Click);
            // 
            // toolmnuShareHospital
            // 
            this.toolmnuShareHospital.Name = "toolmnuShareHospital";
            this.toolmnuShareHospital.Size = new System.Drawing.Size(130, 22);
            this.toolmnuShareHospital.Text = "全院共享";
            this.toolmnuShareHospital.ToolTipText = "全院共享";
            this.toolmnuShareHospital.Click += new System.EventHandler(this.toolmnuShareHospital_Click);
            // 
            // toolbtnRenameTemplet
            // 
            this.toolbtnRenameTemplet.AutoSize = false;
            this.toolbtnRenameTemplet.Image = global::JalleRix.MedDoc.Properties.Resources.Rename;
            this.toolbtnRenameTemplet.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnRenameTemplet.Name = "toolbtnRenameTemplet";
            this.toolbtnRenameTemplet.Size = new System.Drawing.Size(80, 24);
            this.toolbtnRenameTemplet.Text = "重命名";
            this.toolbtnRenameTemplet.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolbtnRenameTemplet.Click += new System.EventHandler(this.toolbtnRenameTemplet_Click);
            // 
            // toolbtnDeleteTemplet
            // 
            this.toolbtnDeleteTemplet.AutoSize = false;
            this.toolbtnDeleteTemplet.Image = global::JalleRix.MedDoc.Properties.Resources.Cancel;
            this.toolbtnDeleteTemplet.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnDeleteTemplet.Name = "toolbtnDeleteTemplet";
            this.toolbtnDeleteTemplet.Size = new System.Drawing.Size(64, 24);
            this.toolbtnDeleteTemplet.Text = "删除";
            this.toolbtnDeleteTemplet.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolbtnDeleteTemplet.Click += new System.EventHandler(this.toolbtnDeleteTemplet_Click);
            // 
            // toolbtnCloseForm
            // 
            this.toolbtnCloseForm.AutoSize = false;
            this.toolbtnCloseForm.Image = global::JalleRix.MedDoc.Properties.Resources.ExitSys;
            this.toolbtnCloseForm.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnCloseForm.Name = "toolbtnCloseForm";
            this.toolbtnCloseForm.Size = new System.Drawing.Size(64, 24);
            this.toolbtnCloseForm.Text = "关闭";
            this.toolbtnCloseForm.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolbtnCloseForm.Click += new System.EventHandler(this.toolbtnCloseForm_Click);
            // 
            // lblTempletInfo
            // 
            this.lblTempletInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblTempletInfo.AutoSize = true;
            this.lblTempletInfo.Font = new System.Drawing.Font("SimSun", 10.5F);
            this.lblTempletInfo.ForeColor = System.Drawing.Color.Blue;
            this.lblTempletInfo.Location = new System.Drawing.Point(6, 338);
            this.lblTempletInfo.Name = "lblTempletInfo";
            this.lblTempletInfo.Size = new System.Drawing.Size(329, 14);
            this.lblTempletInfo.TabIndex = 3;
            this.lblTempletInfo.Text = "请选择模板保存的目录，否则模板将保存至根目录。";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 38);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(70, 14);
            this.label2.TabIndex = 6;
            this.label2.Text = "共享等级:";
            // 
            // cboShareLevel
            // 
            this.cboShareLevel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cboShareLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboShareLevel.FormattingEnabled = true;
            this.cboShareLevel.Items.AddRange(new object[] {
            "个人使用",
            "科室共享",
            "全院共享"});
            this.cboShareLevel.Location = new System.Drawing.Point(83, 34);
            this.cboShareLevel.Name = "cboShareLevel";
            this.cboShareLevel.Size = new System.Drawing.Size(452, 22);
            this.cboShareLevel.TabIndex = 7;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("SimSun", 10.5F);
            this.label1.Location = new System.Drawing.Point(7, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(70, 14);
            this.label1.TabIndex = 4;
            this.label1.Text = "模板名称:";
            // 
            // txtTempletName
            // 
            this.txtTempletName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTempletName.Font = new System.Drawing.Font("SimSun", 10.5F);
            this.txtTempletName.Location = new System.Drawing.Point(83, 5);
            this.txtTempletName.MaxLength = 25;
            this.txtTempletName.Name = "txtTempletName";
            this.txtTempletName.Size = new System.Drawing.Size(452, 23);
            this.txtTempletName.TabIndex = 5;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatAppearance.BorderSize = 0;
            this.btnCancel.Font = new System.Drawing.Font("SimSun", 10.5F);
            this.btnCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCancel.Location = new System.Drawing.Point(546, 33);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(96, 25);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "取消(&C)";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.FlatAppearance.BorderSize = 0;
            this.btnSave.Font = new System.Drawing.Font("SimSun", 10.5F);
            this.btnSave.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSave.Location = new System.Drawing.Point(546, 4);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(96, 25);
            this.btnSave.TabIndex = 8;
            this.btnSave.Text = "保存(&S)";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // pnlTempletTree
            // 
            this.pnlTempletTree.Controls.Add(this.treeView1);
            this.pnlTempletTree.Controls.Add(this.lblTempletInfo);
            this.pnlTempletTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTempletTree.Location = new System.Drawing.Point(0, 30);
            this.pnlTempletTree.Name = "pnlTempletTree";
            this.pnlTempletTree.Size = new System.Drawing.Size(653, 358);
            this.pnlTempletTree.TabIndex = 10;
            // 
            // pnlTempletSave
            // 
            this.pnlTempletSave.Controls.Add(this.label1);
            this.pnlTempletSave.Controls.Add(this.btnSave);
            this.pnlTempletSave.Controls.Add(this.label2);
            this.pnlTempletSave.Controls.Add(this.btnCancel);
            this.pnlTempletSave.Controls.Add(this.cboShareLevel);
            this.pnlTempletSave.Controls.Add(this.txtTempletName);
            this.pnlTempletSave.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlTempletSave.Location = new System.Drawing.Point(0, 388);
            this.pnlTempletSave.Name = "pnlTempletSave";
            this.pnlTempletSave.Size = new System.Drawing.Size(653, 67);
            this.pnlTempletSave.TabIndex = 11;
            // 
            // TempletManageForm
            // 
            this.AcceptButton = this.btnSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(653, 455);
            this.Controls.Add(this.pnlTempletTree);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.pnlTempletSave);
            this.Font = new System.Drawing.Font("SimSun", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TempletManageForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "另存为病历模板";
            this.contextMenuStrip1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.pnlTempletTree.ResumeLayout(false);
            this.pnlTempletTree.PerformLayout();
            this.pnlTempletSave.ResumeLayout(false);
            this.pnlTempletSave.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
