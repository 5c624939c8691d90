/*
 * Shows a dialog where the current user builds an import format by double-clicking field names in
 * tree views, which appends them to rich text boxes, and stores the result as a per-user,
 * per-import-type config record. OnShown picks the layout from ImportType: "LAB" gets two flat
 * trees (base fields and report fields), each feeding its own format box, while every other type
 * gets one tree that groups both lists under heading nodes. LoadImportFormat then fills the boxes
 * from the stored record and keeps that record in Tag. btnSave_Click reads Tag to choose between
 * insert and update, deletes the record when the formats are empty, and leaves the outcome in Tag
 * before closing with OK. FirstDataFields, SecondDataFields, ImportType and Title are only read in
 * OnShown, so they must be set before the form is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using JalleRix.Common;
using JalleRix.CtrlsLib;
using JalleRix.DataLayer;
using JalleRix.DataLayer;

namespace JalleRix.MedDoc.Dialogs
{
    /// <summary>
    /// 导入格式设置窗体
    /// </summary>
    public class ImportStyleForm : BaseForm
    {
        /// <summary>
        /// 数据字段内容
        /// </summary>
        private List<string> m_lstFirstDataFields;
        /// <summary>
        /// 数据字段内容
        /// </summary>
        internal List<string> FirstDataFields
        {
            get { return m_lstFirstDataFields; }
            set { m_lstFirstDataFields = value; }
        }

        /// <summary>
        /// 医学检验数据报告内容，目前包括项目名称、结果、参考范围、单位、结论
        /// </summary>
        private List<string> m_lstSecondDataFields;
        /// <summary>
        /// 医学检验数据报告内容，目前包括项目名称、结果、参考范围、单位、结论
        /// </summary>
        internal List<string> SecondDataFields
        {
            get { return m_lstSecondDataFields; }
            set { m_lstSecondDataFields = value; }
        }

        /// <summary>
        /// 导入的类型
        /// </summary>
        private string m_szImportType = "NONE";
        /// <summary>
        /// 导入的类型
        /// </summary>
        internal string ImportType
        {
            // Only "LAB" changes the layout, the load and the save rules; other values just pick
            // the second heading in GetValueByImportType, and the default "NONE" gives an empty
            // heading.
            get { return m_szImportType; }
            set { m_szImportType = value; }
        }

        /// <summary>
        /// 标题
        /// </summary>
        private string m_szTitle = "";
        /// <summary>
        /// 标题
        /// </summary>
        internal string Title
        {
            get { return m_szTitle; }
            set { m_szTitle = value; }
        }

        /// <summary>
        /// Headings for the group nodes in the combined tree: FIRST_FIELD_TEXT always heads the
        /// first list, and GetValueByImportType picks one of the others for the second list.
        /// </summary>
        private const string FIRST_FIELD_TEXT = "基本信息";			//基本信息
        private const string TEST_FIELD_TEXT = "检查报告";			//辅助检查基本信息
        private const string ORDER_FIELD_TEXT = "医嘱信息";			//辅助治疗基本信息
        private const string EXAM_FIELD_TEXT = "检验报告";			//检验基本信息
        private const string VITAL_FIELD_TEXT = "体征信息";			//体征信息
        private const string RX_FIELD_TEXT = "处方信息";				//处方信息

        /// <summary>
        /// 构造函数
        /// </summary>
        public ImportStyleForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs once the form is visible, so the layout uses the designer bounds of grpReport and
        /// btnSave before the trees and format boxes are filled.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            this.Text = string.Format("【{0}】导入格式自定义窗口", Title);	//设置窗口标题

            if (ImportType == "LAB")	//如果是检验则需要加载报告字段
            {
                grpReport.Visible = true;
                // In LAB mode the top group holds only the base fields, and grpReport holds the
                // report fields with their own format box.
                grpComDataField.Text = "检验基本信息";

                int groupBottom = grpReport.Bounds.Top;
                // Stretches the top group down to 3 pixels above the report group; with the
                // designer bounds that is 172 - 12 - 3 = 157.
                grpComDataField.Height = groupBottom - grpComDataField.Bounds.Top - 3;

                // Neither loader here clears trvBaseInfo, so the base fields go into the tree
                // exactly as the designer left it.
                LoadFirstFields();				//加载第一个Group里的内容
                LoadSecondFields();
            }
            else							//加载其他导入类型的内容到字段中
            {
                // Hiding grpReport frees its area, so the top group takes the whole space down to
                // the buttons.
                grpReport.Visible = false;
                grpComDataField.Text = string.Format("【{0}】导入格式自定义", Title);

                int groupBottom = btnSave.Bounds.Top;
                // With the designer bounds this is 323 - 12 - 3 = 308 pixels.
                grpComDataField.Height = groupBottom - grpComDataField.Bounds.Top - 3;
                LoadCommDataFields();
            }
            // Runs after the trees are built because it only fills the format boxes and Tag, and
            // it does not touch the trees.
            LoadImportFormat();
        }

        /// <summary>
        /// 加载公共数据字段
        /// </summary>
        private void LoadCommDataFields()
        {
            // Clearing first means a repeat call rebuilds the tree instead of adding a second copy
            // of the groups.
            trvBaseInfo.Nodes.Clear();

            TreeNode node;

            // With a null first list the heading is skipped entirely; with an empty list the
            // heading is still added, but it has no children.
            if (m_lstFirstDataFields != null)
            {
                node = new TreeNode(FIRST_FIELD_TEXT);
                node.ForeColor = Color.SaddleBrown;
                node.ImageIndex = 0;

                for (int i = 0; i < m_lstFirstDataFields.Count; i++)
                {
                    string szField = m_lstFirstDataFields[i];
                    // Blank entries get no node. The field text goes into Tag because the
                    // double-click handler inserts Tag rather than the node text.
                    if (szField == string.Empty)
                    {
                        continue;
                    }

                    TreeNode fieldNode = new TreeNode(szField);
                    fieldNode.ImageIndex = 2;
                    fieldNode.SelectedImageIndex = 2;
                    fieldNode.Tag = szField;
                    node.Nodes.Add(fieldNode);
                }

                trvBaseInfo.Nodes.Add(node);
            }

            // The second group is added only when it has at least one entry, and the tree is still
            // expanded on this early return.
            if ((m_lstSecondDataFields == null) || (m_lstSecondDataFields.Count == 0))
            {
                trvBaseInfo.ExpandAll();
                return;
            }

            // For an ImportType that GetValueByImportType does not list, this heading node has
            // empty text.
            node = new TreeNode(GetValueByImportType());
            node.ForeColor = Color.SaddleBrown;
            node.ImageIndex = 0;
            for (int i = 0; i < m_lstSecondDataFields.Count; i++)
            {
                string szField = m_lstSecondDataFields[i];
                if (szField == string.Empty)
                {
                    continue;
                }

                TreeNode fieldNode = new TreeNode(szField);
                fieldNode.ImageIndex = 2;
                fieldNode.SelectedImageIndex = 2;
                fieldNode.Tag = szField;
                node.Nodes.Add(fieldNode);
            }
            trvBaseInfo.Nodes.Add(node);

            trvBaseInfo.ExpandAll();
        }

        /// <summary>
        /// 加载病人基本信息字段到左边树中节点
        /// </summary>
        private void LoadFirstFields()
        {
            // Base fields become flat root nodes without a heading, which is the LAB layout.
            if (m_lstFirstDataFields == null)
            {
                return;
            }

            for (int i = 0; i < m_lstFirstDataFields.Count; i++)
            {
                string szField = m_lstFirstDataFields[i];
                if (szField == string.Empty)
                {
                    continue;
                }

                TreeNode node = new TreeNode(szField);
                node.ImageIndex = 2;
                node.SelectedImageIndex = 2;
                node.Tag = szField;
                trvBaseInfo.Nodes.Add(node);
            }

            trvBaseInfo.ExpandAll();
        }

        /// <summary>
        /// 加载检验结果到左边树中节点
        /// </summary>
        private void LoadSecondFields()
        {
            // The null check comes before the clear, so a null list leaves trvReport as it was.
            if (m_lstSecondDataFields == null)
            {
                return;
            }

            trvReport.Nodes.Clear();

            for (int i = 0; i < m_lstSecondDataFields.Count; i++)
            {
                string szField = m_lstSecondDataFields[i];
                if (szField == string.Empty)
                {
                    continue;
                }

                TreeNode node = new TreeNode(szField);
                node.ImageIndex = 2;
                node.SelectedImageIndex = 2;
                node.Tag = szField;
                trvReport.Nodes.Add(node);
            }

            trvReport.ExpandAll();
        }

        //获取不同标题内容
        private string GetValueByImportType()
        {
            // Unlisted types, including "NONE", return an empty string. Under "LAB" the heading is
            // EXAM_FIELD_TEXT, although this method is only called on the non-LAB path.
            string szValue = string.Empty;
            switch (m_szImportType)
            {
                case "EXAM":
                    szValue = TEST_FIELD_TEXT;
                    break;
                case "ORDER":
                    szValue = ORDER_FIELD_TEXT;
                    break;
                case "RX":
                    szValue = RX_FIELD_TEXT;
                    break;
                case "LAB":
                    szValue = EXAM_FIELD_TEXT;
                    break;
                case "VITAL":
                    szValue = VITAL_FIELD_TEXT;
                    break;
            }

            return szValue;
        }

        /// <summary>
        /// 加载导入格式
        /// </summary>
        private void LoadImportFormat()
        {
            // Without a logged-in user the method returns before clearing the boxes, and Tag keeps
            // whatever it held.
            UserInfo operUserInfo = SystemParam.Instance.UserInfo;
            if (operUserInfo == null)
            {
                return;
            }

            rchTxtMainFormat.Clear();
            rchTxtSubFormat.Clear();

            List<ImportConfigInfo> lstImportConfigInfos = null;
            // A result of 0 means success, 2 means no stored record and keeps the boxes empty, and
            // any other value counts as a read error.
            short shRet = DataAccess.GetImportConfigInfo(
                operUserInfo.ID,            //操作者ID
                ImportType,             //导入类型
                ref lstImportConfigInfos);

            if (shRet == 2)           //没有记录
            {
                return;
            }

            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("读取导入格式信息错误，请重试！", MessageBoxIcon.Information);
                return;
            }

            if (lstImportConfigInfos == null)
            {
                return;
            }
            // Only the first returned record is used, even if the query yields several for this
            // user and type.
            ImportConfigInfo configInfo = lstImportConfigInfos[0];
            if (configInfo == null)
            {
                return;
            }

            // SecendFormat is shown only in LAB mode, because rchTxtSubFormat sits in the hidden
            // grpReport for the other types.
            if (ImportType == "LAB")
            {
                rchTxtMainFormat.AppendText(configInfo.PromaryFormat);
                rchTxtSubFormat.AppendText(configInfo.SecendFormat);
            }
            else
            {
                rchTxtMainFormat.AppendText(configInfo.PromaryFormat);
            }

            // A non-null Tag here makes btnSave_Click update this record in place instead of
            // inserting a new one.
            Tag = configInfo;			//保存导入格式对象
        }

        //删除导入格式
        private short DeleteImportFormat(ImportConfigInfo configInfo)
        {
            // Returns 1 when there is no config, no logged-in user, or a record owned by another
            // user, and otherwise returns the DataAccess result; only the current user's own
            // records reach the delete.
            if (configInfo == null)
            {
                return 1;
            }

            UserInfo operUserInfo = SystemParam.Instance.UserInfo;
            if (operUserInfo == null)
            {
                return 1;
            }

            if (operUserInfo.ID != configInfo.UserID)
            {
                return 1;
            }
            short shRet = DataAccess.DeleteImportConfigInfo(configInfo.UserID, ImportType, configInfo.ConfigNo);
            return shRet;
        }

        #region 自定义公共字段控件事件
        //当node节点关闭时
        private void treeView1_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            // Heading nodes switch to image 0 (FolderClose) when collapsed and image 1
            // (FolderOpen) when expanded; leaf nodes keep image 2 because they have no children to
            // expand.
            if (e.Node == null)
            {
                return;
            }

            e.Node.ImageIndex = 0;
            e.Node.SelectedImageIndex = 0;
        }

        //当node节点展开时
        private void treeView1_AfterExpand(object sender, TreeViewEventArgs e)
        {
            if (e.Node == null)
            {
                return;
            }

            e.Node.ImageIndex = 1;
            e.Node.SelectedImageIndex = 1;
        }

        //当node节点被双击时
        private void treeView1_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node == null)
            {
                return;
            }

            // Heading nodes have no Tag, so double-clicking one inserts nothing.
            if (e.Node.Tag == null)
            {
                return;
            }

            string text = e.Node.Tag as string;
            if (GlobalMethods.AppMisc.IsEmptyString(text))
            {
                return;
            }

            // AppendText always adds at the end of the box, not at the caret, so fields pile up in
            // the order they are clicked.
            rchTxtMainFormat.AppendText(text);
        }
        #endregion

        #region 自定义报告字段的控件事件
        //当node节点被双击时
        private void trvReport_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node == null)
            {
                return;
            }

            if (e.Node.Tag == null)
            {
                return;
            }

            string text = e.Node.Tag as string;
            if (GlobalMethods.AppMisc.IsEmptyString(text))
            {
                return;
            }

            // Report fields go only into the secondary format box, which is used only in LAB mode.
            rchTxtSubFormat.AppendText(text);
        }
        #endregion

        #region 自定义控件事件
        //保存导入格式设置
        private void btnSave_Click(object sender, EventArgs e)
        {
            // The user ID decides which records belong to whom, so saving without a logged-in user
            // closes the dialog with Cancel.
            UserInfo operUserInfo = SystemParam.Instance.UserInfo;

            if (operUserInfo == null)
            {
                GlobalMethods.MessageBox.Show("获取不到用户信息，请重新登录！", MessageBoxIcon.Information);
                this.DialogResult = DialogResult.Cancel;
                return;
            }

            short shRet = 0;

            // A null Tag means no record was loaded, so a new one is built with the next free
            // number for this user and type; for example, a stored maximum of 3 gives ConfigNo 4.
            ImportConfigInfo configInfo = Tag as ImportConfigInfo;
            if (configInfo == null)
            {
                int maxConfigNo = 0;
                shRet = DataAccess.GetImportConfigMaxNo(
                    ref maxConfigNo,        //最大序列号
                    operUserInfo.ID,        //操作者ID
                    ImportType);          //导入类型

                if (shRet != 0)
                {
                    // On failure the dialog stays open, so the user can retry without losing the
                    // text.
                    GlobalMethods.MessageBox.Show("保存导入格式失败，请重试！");
                    return;
                }

                configInfo = new ImportConfigInfo();
                configInfo.UserID = operUserInfo.ID;            //用户Id
                configInfo.ConfigNo = maxConfigNo + 1;        //序列号等于最大序列号加1，如果本来没有则等于1
            }

            // An existing record is changed in place, and its ConfigName is always reset to an
            // empty string.
            configInfo.ImportType = ImportType;         //导入类型
            configInfo.ConfigName = "";                 //配置名字
            configInfo.PromaryFormat = rchTxtMainFormat.Text;		//导入格式
            // For types other than LAB, SecendFormat keeps its loaded or default value and is
            // written back unchanged.
            if (ImportType == "LAB")
            {
                configInfo.SecendFormat = rchTxtSubFormat.Text;			//检验导入格式
            }

            bool bDelete = false;
            shRet = 0;

            // Emptied format text means deleting the stored format: LAB needs both boxes empty,
            // and the other types need only the main box empty.
            if (ImportType == "LAB")
            {
                if ((GlobalMethods.AppMisc.IsEmptyString(configInfo.PromaryFormat)) && (GlobalMethods.AppMisc.IsEmptyString(configInfo.SecendFormat)))		//如果文本格式为空
                {
                    shRet = DeleteImportFormat(configInfo);
                    bDelete = true;
                }
            }
            else
            {
                if (GlobalMethods.AppMisc.IsEmptyString(configInfo.PromaryFormat))
                {
                    shRet = DeleteImportFormat(configInfo);
                    bDelete = true;
                }
            }

            // After a delete, Tag is null and the dialog closes with OK, so the caller sees no
            // format object.
            if (bDelete)
            {
                Tag = null;
                DialogResult = DialogResult.OK;
                return;
            }

            // Tag still holds the loaded record here because it was not cleared above, so a
            // non-null Tag selects the update path.
            if (Tag == null)	//如果不存在则保存
            {
                shRet = DataAccess.SaveImportConfigInfo(configInfo);
            }
            else//记录改变则更新
            {
                shRet = DataAccess.UpdateImportConfigInfo(configInfo);
            }

            // When saving fails, Tag and the dialog stay as they were, so another click retries
            // the same insert or update.
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("保存导入格式失败，请重试！");
                return;
            }

            // On success the caller can read the saved record from Tag after the dialog returns
            // OK.
            Tag = configInfo;
            DialogResult = DialogResult.OK;
        }
        #endregion

        #region 自动生成的代码
        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // The components container owns imageList1, so disposing it also releases the tree
            // images.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// 设计器支持所需的方法 - 不要使用代码编辑器 
        /// 修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportStyleForm));
            this.grpComDataField = new System.Windows.Forms.GroupBox();
            this.rchTxtMainFormat = new System.Windows.Forms.RichTextBox();
            this.trvBaseInfo = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.grpReport = new System.Windows.Forms.GroupBox();
            this.trvReport = new System.Windows.Forms.TreeView();
            this.rchTxtSubFormat = new System.Windows.Forms.RichTextBox();
            this.btnSave = new JalleRix.CtrlsLib.BaseButton();
            this.btnCancel = new JalleRix.CtrlsLib.BaseButton();
            this.grpComDataField.SuspendLayout();
            this.grpReport.SuspendLayout();
            this.SuspendLayout();
            //
            // grpComDataField
            //
            this.grpComDataField.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.grpComDataField.Controls.Add(this.rchTxtMainFormat);
            this.grpComDataField.Controls.Add(this.trvBaseInfo);
            this.grpComDataField.ForeColor = System.Drawing.Color.Blue;
            this.grpComDataField.Location = new System.Drawing.Point(14, 12);
            this.grpComDataField.Name = "grpComDataField";
            this.grpComDataField.Size = new System.Drawing.Size(637, 154);
            this.grpComDataField.TabIndex = 0;
            this.grpComDataField.TabStop = false;
            this.grpComDataField.Text = "数据字段";
            //
            // rchTxtMainFormat
            //
            this.rchTxtMainFormat.AcceptsTab = true;
            this.rchTxtMainFormat.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.rchTxtMainFormat.Location = new System.Drawing.Point(181, 19);
            this.rchTxtMainFormat.MaxLength = 1000;
            this.rchTxtMainFormat.Name = "rchTxtMainFormat";
            this.rchTxtMainFormat.Size = new System.Drawing.Size(450, 129);
            this.rchTxtMainFormat.TabIndex = 1;
            this.rchTxtMainFormat.Text = "";
            //
            // trvBaseInfo
            //
            this.trvBaseInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.trvBaseInfo.ImageIndex = 0;
            this.trvBaseInfo.ImageList = this.imageList1;
            this.trvBaseInfo.ItemHeight = 16;
            this.trvBaseInfo.Location = new System.Drawing.Point(7, 19);
            this.trvBaseInfo.Name = "trvBaseInfo";
            this.trvBaseInfo.SelectedImageIndex = 0;
            this.trvBaseInfo.ShowRootLines = false;
            this.trvBaseInfo.Size = new System.Drawing.Size(164, 129);
            this.trvBaseInfo.TabIndex = 0;
            this.trvBaseInfo.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView1_NodeMouseDoubleClick);
            this.trvBaseInfo.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterCollapse);
            this.trvBaseInfo.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterExpand);
            //
            // imageList1
            //
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "FolderClose.png");
            this.imageList1.Images.SetKeyName(1, "FolderOpen.png");
            this.imageList1.Images.SetKeyName(2, "ICD.png");
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.Color.Blue;
            this.label1.Location = new System.Drawing.Point(14, 327);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(385, 14);
            this.label1.TabIndex = 5;
            this.label1.Text = "* 双击左边的数据字段，字段内容会导入到右边的格式框中。";
            //
            // grpReport
            //
            this.grpReport.Controls.Add(this.trvReport);
            this.grpReport.Controls.Add(this.rchTxtSubFormat);
            this.grpReport.ForeColor = System.Drawing.Color.Blue;
            this.grpReport.Location = new System.Drawing.Point(14, 172);
            this.grpReport.Name = "grpReport";
            this.grpReport.Size = new System.Drawing.Size(637, 144);
            this.grpReport.TabIndex = 6;
            this.grpReport.TabStop = false;
            this.grpReport.Text = "检验报告内容";
            //
            // trvReport
            //
            this.trvReport.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.trvReport.ImageIndex = 0;
            this.trvReport.ImageList = this.imageList1;
            this.trvReport.Location = new System.Drawing.Point(7, 23);
            this.trvReport.Name = "trvReport";
            this.trvReport.SelectedImageIndex = 0;
            this.trvReport.ShowRootLines = false;
            this.trvReport.Size = new System.Drawing.Size(168, 115);
            this.trvReport.TabIndex = 2;
            this.trvReport.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.trvReport_NodeMouseDoubleClick);
            //
            // rchTxtSubFormat
            //
            this.rchTxtSubFormat.AcceptsTab = true;
            this.rchTxtSubFormat.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.rchTxtSubFormat.Location = new System.Drawing.Point(181, 23);
            this.rchTxtSubFormat.Name = "rchTxtSubFormat";
            this.rchTxtSubFormat.Size = new System.Drawing.Size(450, 115);
            this.rchTxtSubFormat.TabIndex = 3;
            this.rchTxtSubFormat.Text = "";
            //
            // btnSave
            //
            this.btnSave.Location = new System.Drawing.Point(495, 323);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 7;
            this.btnSave.Text = "保存";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            //
            // btnCancel
            //
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(576, 323);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            //
            // ImportStyleForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(663, 356);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.grpReport);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.grpComDataField);
            this.Font = new System.Drawing.Font("SimSun", 10.5F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportStyleForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "客观数据导入格式自定义";
            this.grpComDataField.ResumeLayout(false);
            this.grpReport.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox grpComDataField;
        private System.Windows.Forms.TreeView trvBaseInfo;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox grpReport;
        private System.Windows.Forms.TreeView trvReport;
        private System.Windows.Forms.RichTextBox rchTxtSubFormat;
        private System.Windows.Forms.RichTextBox rchTxtMainFormat;
        private JalleRix.CtrlsLib.BaseButton btnSave;
        private JalleRix.CtrlsLib.BaseButton btnCancel;
        #endregion
    }
}
