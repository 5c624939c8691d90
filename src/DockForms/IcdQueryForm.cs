/*
 * Docked panel that looks up ICD diagnoses by keyword and pastes a chosen diagnosis name into the
 * open record. The query button, the Enter key, OnRefreshView and FindDiagnoseByName all lead into
 * QueryDiagnoses. QueryDiagnoses refills the list from DataAccess.QueryIcdCodes and keeps each
 * IcdCodeInfo in its row's Tag. A double-click reads that Tag back and hands only the name to the
 * owning MedDocCtrl.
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
    /// ICD诊断查询:按名称、编码或输入码查询诊断,双击插入到当前病历
    /// </summary>
    internal class IcdQueryForm : DockContentBase
    {
        #region 控件
        private Panel pnlQuery;
        private TextBox txtKeyword;
        private BaseButton btnQuery;
        private ListView lvDiagnoses;
        private ColumnHeader colIcdCode;
        private ColumnHeader colIcdName;
        #endregion

        public IcdQueryForm(MedDocCtrl parent)
            : base(parent)
        {
            // Closing only hides the panel, so the same instance and its last results are still
            // there when it is shown again.
            this.HideOnClose = true;
            this.ShowHint = DockState.DockRight;
            this.DockAreas = DockAreas.Float | DockAreas.DockLeft | DockAreas.DockRight | DockAreas.DockTop | DockAreas.DockBottom;
            this.InitializeComponent();
            this.Icon = Resources.ICDIcon;
        }

        #region 对外方法
        /// <summary>
        /// 按当前关键词重新查询
        /// </summary>
        public override void OnRefreshView()
        {
            base.OnRefreshView();
            // Repeats the query with whatever keyword is in the box, which may be an empty string.
            this.QueryDiagnoses(this.txtKeyword.Text);
        }

        /// <summary>
        /// 按诊断名称(或编码、输入码)查询,关键词为空时列出全部
        /// </summary>
        /// <param name="szDiagnoseName">诊断名称</param>
        public void FindDiagnoseByName(string szDiagnoseName)
        {
            // A null name becomes an empty string and blanks are trimmed. The trimmed text is
            // written back to the box so a later refresh repeats the same query.
            this.txtKeyword.Text = (szDiagnoseName ?? string.Empty).Trim();
            this.QueryDiagnoses(this.txtKeyword.Text);
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// The list is cleared before the result code is checked, so a failed query leaves it empty
        /// instead of showing old rows. The cursor is reset before the failure message appears.
        /// </summary>
        private void QueryDiagnoses(string szKeyword)
        {
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            List<IcdCodeInfo> lstIcdCodes = null;
            short shResult = DataAccess.QueryIcdCodes(szKeyword, ref lstIcdCodes);
            // BeginUpdate and EndUpdate hold off repainting while rows are added, so the list
            // redraws once.
            this.lvDiagnoses.BeginUpdate();
            this.lvDiagnoses.Items.Clear();
            if (shResult == 0)
            {
                foreach (IcdCodeInfo icdInfo in lstIcdCodes)
                {
                    ListViewItem lvi = new ListViewItem(icdInfo.IcdCode);
                    lvi.SubItems.Add(icdInfo.IcdName);
                    // The row keeps the full record so the double-click handler can get the name
                    // without another lookup.
                    lvi.Tag = icdInfo;
                    this.lvDiagnoses.Items.Add(lvi);
                }
            }
            this.lvDiagnoses.EndUpdate();
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
            if (shResult != 0)
            {
                GlobalMethods.MessageBox.Show("ICD诊断查询失败!");
            }
        }
        #endregion

        #region 事件处理
        private void btnQuery_Click(object sender, EventArgs e)
        {
            this.QueryDiagnoses(this.txtKeyword.Text);
        }

        private void txtKeyword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // SuppressKeyPress keeps the Enter key from being processed further by the text
                // box once the query has run.
                e.SuppressKeyPress = true;
                this.QueryDiagnoses(this.txtKeyword.Text);
            }
        }

        private void lvDiagnoses_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Hit-tests the click point. A double-click on empty space below the rows gives null,
            // and nothing is inserted.
            ListViewItem lvi = this.lvDiagnoses.GetItemAt(e.X, e.Y);
            IcdCodeInfo icdInfo = (lvi == null) ? null : lvi.Tag as IcdCodeInfo;
            if (icdInfo == null || this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
                return;
            this.MedDocCtrl.ImportTextData(icdInfo.IcdName);
        }

        private void lvDiagnoses_SizeChanged(object sender, EventArgs e)
        {
            // Stretches the name column to fill what the code column leaves. For example, a list
            // 292 pixels wide inside minus the 80-pixel code column gives 212 for names. Results
            // of 40 or less are ignored, so the column never collapses when the panel is squeezed.
            int nWidth = this.lvDiagnoses.ClientSize.Width - this.colIcdCode.Width;
            if (nWidth > 40)
                this.colIcdName.Width = nWidth;
        }
        #endregion

        #region 窗体设计器生成的代码
        private void InitializeComponent()
        {
            this.pnlQuery = new Panel();
            this.txtKeyword = new TextBox();
            this.btnQuery = new BaseButton();
            this.lvDiagnoses = new ListView();
            this.colIcdCode = new ColumnHeader();
            this.colIcdName = new ColumnHeader();
            this.pnlQuery.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlQuery
            // 
            this.pnlQuery.Dock = DockStyle.Top;
            this.pnlQuery.Height = 34;
            this.pnlQuery.Controls.Add(this.txtKeyword);
            this.pnlQuery.Controls.Add(this.btnQuery);
            this.pnlQuery.Name = "pnlQuery";
            // 
            // txtKeyword
            // 
            this.txtKeyword.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtKeyword.Location = new Point(6, 7);
            this.txtKeyword.Name = "txtKeyword";
            this.txtKeyword.Size = new Size(210, 21);
            this.txtKeyword.TabIndex = 0;
            this.txtKeyword.KeyDown += new KeyEventHandler(this.txtKeyword_KeyDown);
            // 
            // btnQuery
            // 
            this.btnQuery.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnQuery.Location = new Point(222, 5);
            this.btnQuery.Name = "btnQuery";
            this.btnQuery.Size = new Size(64, 24);
            this.btnQuery.TabIndex = 1;
            this.btnQuery.Text = "查询(&Q)";
            this.btnQuery.UseVisualStyleBackColor = true;
            this.btnQuery.Click += new EventHandler(this.btnQuery_Click);
            // 
            // lvDiagnoses
            // 
            this.colIcdCode.Text = "ICD编码";
            this.colIcdCode.Width = 80;
            this.colIcdName.Text = "诊断名称";
            this.colIcdName.Width = 200;
            this.lvDiagnoses.Columns.AddRange(new ColumnHeader[] { this.colIcdCode, this.colIcdName });
            this.lvDiagnoses.Dock = DockStyle.Fill;
            this.lvDiagnoses.FullRowSelect = true;
            this.lvDiagnoses.HideSelection = false;
            this.lvDiagnoses.MultiSelect = false;
            this.lvDiagnoses.Name = "lvDiagnoses";
            this.lvDiagnoses.TabIndex = 2;
            this.lvDiagnoses.View = View.Details;
            this.lvDiagnoses.MouseDoubleClick += new MouseEventHandler(this.lvDiagnoses_MouseDoubleClick);
            this.lvDiagnoses.SizeChanged += new EventHandler(this.lvDiagnoses_SizeChanged);
            // 
            // IcdQueryForm
            // 
            this.ClientSize = new Size(292, 460);
            this.Controls.Add(this.lvDiagnoses);
            this.Controls.Add(this.pnlQuery);
            this.Font = new Font("SimSun", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.Name = "IcdQueryForm";
            this.TabText = "ICD诊断";
            this.Text = "ICD诊断";
            this.pnlQuery.ResumeLayout(false);
            this.pnlQuery.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
