/*
 * Docked panel that shows stock medical phrases grouped by category in a tree, inserts a
 * double-clicked phrase into the current record, and stores new phrases. OnRefreshView runs on
 * load and after each successful save, and rebuilds both the tree and the category drop-down from
 * DataAccess.GetMedTerms. NewTerm only pre-fills the text box. Nothing is stored until the add
 * button's checks pass and DataAccess.SaveMedTerm succeeds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using JalleRix.Common;
using JalleRix.CtrlsLib;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Properties;

namespace JalleRix.MedDoc.DockForms
{
    /// <summary>
    /// 常用医学术语:双击术语插入到当前病历,可添加新术语
    /// </summary>
    internal class MedicalTermForm : DockContentBase
    {
        #region 控件
        private TreeView treeTerms;
        private Panel pnlNewTerm;
        private Label lblTermType;
        private ComboBox cboTermType;
        private Label lblTermText;
        private TextBox txtTermText;
        private BaseButton btnAddTerm;
        #endregion

        public MedicalTermForm(MedDocCtrl parent)
            : base(parent)
        {
            // Closing only hides the panel, so the loaded tree stays in memory between shows.
            this.HideOnClose = true;
            this.ShowHint = DockState.DockRight;
            this.DockAreas = DockAreas.Float | DockAreas.DockLeft | DockAreas.DockRight | DockAreas.DockTop | DockAreas.DockBottom;
            this.InitializeComponent();
            this.Icon = Resources.MedTermIcon;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The first load fills the tree. Without this call the panel would stay empty until
            // something else asked for a refresh.
            this.OnRefreshView();
        }

        #region 对外方法
        /// <summary>
        /// 重新加载术语列表
        /// </summary>
        public override void OnRefreshView()
        {
            base.OnRefreshView();
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            List<MedTermInfo> lstTerms = null;
            // On failure the tree and drop-down keep their previous contents, and the cursor is
            // reset before the message is shown.
            if (DataAccess.GetMedTerms(ref lstTerms) != 0)
            {
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                GlobalMethods.MessageBox.Show("医学术语加载失败!");
                return;
            }
            this.treeTerms.BeginUpdate();
            this.treeTerms.Nodes.Clear();
            // The drop-down is rebuilt from the same data, so it always lists exactly the
            // categories present in the tree.
            this.cboTermType.Items.Clear();
            foreach (MedTermInfo termInfo in lstTerms)
            {
                // The category string is both the node key and its text, so the indexer finds an
                // existing category node by name. Each new category is also added once to the
                // drop-down. For example, terms (A,x), (B,y), (A,z) give nodes A{x,z} and B{y} and
                // drop-down entries A, B.
                TreeNode typeNode = this.treeTerms.Nodes[termInfo.TermType];
                if (typeNode == null)
                {
                    typeNode = this.treeTerms.Nodes.Add(termInfo.TermType, termInfo.TermType);
                    this.cboTermType.Items.Add(termInfo.TermType);
                }
                TreeNode termNode = typeNode.Nodes.Add(termInfo.TermText);
                // Only leaf nodes get a Tag. Category nodes keep a null Tag, and the double-click
                // handler relies on that to ignore them.
                termNode.Tag = termInfo;
            }
            this.treeTerms.ExpandAll();
            this.treeTerms.EndUpdate();
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// 以选中的病历文本准备新增一个术语
        /// </summary>
        /// <param name="szTermText">术语文本</param>
        public void NewTerm(string szTermText)
        {
            this.txtTermText.Text = (szTermText ?? string.Empty).Trim();
            // Focus plus SelectAll let the user type over the pre-filled text or edit it in place.
            this.txtTermText.Focus();
            this.txtTermText.SelectAll();
        }
        #endregion

        #region 事件处理
        private void treeTerms_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            MedTermInfo termInfo = e.Node.Tag as MedTermInfo;
            // Double-clicks on category nodes fall out here because their Tag is null, as do
            // double-clicks made while the host control is missing or disposed.
            if (termInfo == null || this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
                return;
            this.MedDocCtrl.ImportTextData(termInfo.TermText);
        }

        private void btnAddTerm_Click(object sender, EventArgs e)
        {
            // Both fields are trimmed first, so input made only of spaces counts as empty. The
            // category can be typed freely as well as picked from the list.
            string szTermType = this.cboTermType.Text.Trim();
            string szTermText = this.txtTermText.Text.Trim();
            if (szTermType.Length == 0 || szTermText.Length == 0)
            {
                GlobalMethods.MessageBox.Show("请输入术语类别和术语内容!");
                return;
            }
            MedTermInfo termInfo = new MedTermInfo();
            termInfo.TermType = szTermType;
            termInfo.TermText = szTermText;
            UserInfo userInfo = SystemParam.Instance.UserInfo;
            // With no logged-in user, the creator is stored as an empty string.
            termInfo.CreatorID = (userInfo == null) ? string.Empty : userInfo.ID;
            if (DataAccess.SaveMedTerm(termInfo) != 0)
            {
                GlobalMethods.MessageBox.Show("医学术语保存失败!");
                return;
            }
            // The text box is cleared only after a successful save. The refresh then reloads from
            // the data layer, so a new category appears in both the tree and the drop-down.
            this.txtTermText.Clear();
            this.OnRefreshView();
        }
        #endregion

        #region 窗体设计器生成的代码
        private void InitializeComponent()
        {
            this.treeTerms = new TreeView();
            this.pnlNewTerm = new Panel();
            this.lblTermType = new Label();
            this.cboTermType = new ComboBox();
            this.lblTermText = new Label();
            this.txtTermText = new TextBox();
            this.btnAddTerm = new BaseButton();
            this.pnlNewTerm.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeTerms
            // 
            this.treeTerms.Dock = DockStyle.Fill;
            this.treeTerms.HideSelection = false;
            this.treeTerms.Name = "treeTerms";
            this.treeTerms.TabIndex = 0;
            this.treeTerms.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(this.treeTerms_NodeMouseDoubleClick);
            // 
            // pnlNewTerm
            // 
            this.pnlNewTerm.Dock = DockStyle.Bottom;
            this.pnlNewTerm.Height = 92;
            this.pnlNewTerm.Controls.Add(this.lblTermType);
            this.pnlNewTerm.Controls.Add(this.cboTermType);
            this.pnlNewTerm.Controls.Add(this.lblTermText);
            this.pnlNewTerm.Controls.Add(this.txtTermText);
            this.pnlNewTerm.Controls.Add(this.btnAddTerm);
            this.pnlNewTerm.Name = "pnlNewTerm";
            // 
            // lblTermType
            // 
            this.lblTermType.AutoSize = true;
            this.lblTermType.Location = new Point(6, 9);
            this.lblTermType.Name = "lblTermType";
            this.lblTermType.Text = "类别：";
            // 
            // cboTermType
            // 
            this.cboTermType.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.cboTermType.Location = new Point(48, 6);
            this.cboTermType.Name = "cboTermType";
            this.cboTermType.Size = new Size(236, 20);
            this.cboTermType.TabIndex = 1;
            // 
            // lblTermText
            // 
            this.lblTermText.AutoSize = true;
            this.lblTermText.Location = new Point(6, 37);
            this.lblTermText.Name = "lblTermText";
            this.lblTermText.Text = "术语：";
            // 
            // txtTermText
            // 
            this.txtTermText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtTermText.Location = new Point(48, 34);
            this.txtTermText.MaxLength = 200;
            this.txtTermText.Name = "txtTermText";
            this.txtTermText.Size = new Size(236, 21);
            this.txtTermText.TabIndex = 2;
            // 
            // btnAddTerm
            // 
            this.btnAddTerm.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnAddTerm.Location = new Point(196, 61);
            this.btnAddTerm.Name = "btnAddTerm";
            this.btnAddTerm.Size = new Size(88, 26);
            this.btnAddTerm.TabIndex = 3;
            this.btnAddTerm.Text = "添加术语(&A)";
            this.btnAddTerm.UseVisualStyleBackColor = true;
            this.btnAddTerm.Click += new EventHandler(this.btnAddTerm_Click);
            // 
            // MedicalTermForm
            // 
            this.ClientSize = new Size(292, 460);
            this.Controls.Add(this.treeTerms);
            this.Controls.Add(this.pnlNewTerm);
            this.Font = new Font("SimSun", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.Name = "MedicalTermForm";
            this.TabText = "医学术语";
            this.Text = "医学术语";
            this.pnlNewTerm.ResumeLayout(false);
            this.pnlNewTerm.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
