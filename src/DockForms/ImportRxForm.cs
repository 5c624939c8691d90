/*
 * Shows the current patient's clinic prescriptions in a read-only grid inside a dockable panel,
 * and inserts selected rows into the document held by MedDocCtrl as text. OnRefreshView reloads
 * the grid from DataAccess.GetClinicRxList when the patient changes while the panel is active, or
 * when the panel becomes active after a patient change. Rows are imported either in a fixed layout
 * by ImportSelectedData, from the context menu or a double-click, or through a user-defined
 * template whose {…} placeholders ImportByMyStyle replaces with cell text. GetImportConfigInfo
 * fetches that template once per user and caches it in m_ImportConfigInfo until the style editor
 * is closed with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using WeifenLuo.WinFormsUI.Docking;
using JalleRix.Common;
using JalleRix.DataLayer;
using JalleRix.DataLayer.Cache;
using JalleRix.MedDoc;
using JalleRix.MedDoc.Dialogs;
using JalleRix.MedDoc.Document;
using JalleRix.DataLayer;

namespace JalleRix.MedDoc.DockForms
{
    /// <summary>
    /// 需要导入的门诊处方
    /// </summary>
    internal class ImportRxForm : DockContentBase
    {
        #region memeber variable

        //定义默认格式的字段标签
        private const string RX_PRESC_DATE = "{处方日期}";
        /// <summary>
        /// Each placeholder is offered to the style editor in ShowImportStyleForm and is also
        /// searched for verbatim in the saved template by ImportByMyStyle, so changing one of these
        /// texts stops templates already stored with the old text from matching.
        /// </summary>
        private const string RX_DRUG_NAME = "{药品信息}";
        private const string RX_DRUG_SPEC = "{药品规格}";
        private const string RX_AMOUNT = "{剂量}";
        private const string RX_DOSAGE = "{用量}";
        private const string RX_ADMINISTRATION = "{途径}";
        private const string RX_FREQUENCY = "{频次}";
        private const string RX_PRESCRIBER = "{处方人}";

        //---------------------------------------------------------------------

        //用户自定义导入格式
        private ImportConfigInfo m_ImportConfigInfo;

        //---------------------------------------------------------------------
        #endregion

        #region windows form

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// components is only created when OnLoad runs InitializeComponent, hence the null check;
        /// disposing it also disposes contextMenuStrip1, which was created with that container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 自动生成的代码

        /// <summary>
        /// All designer fields stay null until OnLoad calls InitializeComponent, which is why
        /// OnRefreshView first checks dataGridView1 for null.
        /// </summary>
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolmnuImportSelected;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPrescDate;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDrugName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDrugSpec;
        private System.Windows.Forms.DataGridViewTextBoxColumn colAmount;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDosage;
        private System.Windows.Forms.DataGridViewTextBoxColumn colAdministration;
        private System.Windows.Forms.DataGridViewTextBoxColumn colFrequency;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPrescriber;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem mnuStyleDefine;
        private System.Windows.Forms.ToolStripMenuItem mnuImportByStyle;

        /// <summary>
        /// Cells are later addressed through each column object's Index, not through fixed numbers,
        /// so adding or reordering columns here does not break the code that fills and reads rows.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.colPrescDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDrugName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDrugSpec = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colAmount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDosage = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colAdministration = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colFrequency = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPrescriber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolmnuImportSelected = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuStyleDefine = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuImportByStyle = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.BackgroundColor = System.Drawing.Color.White;
            this.dataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colPrescDate,
            this.colDrugName,
            this.colDrugSpec,
            this.colAmount,
            this.colDosage,
            this.colAdministration,
            this.colFrequency,
            this.colPrescriber});
            this.dataGridView1.ContextMenuStrip = this.contextMenuStrip1;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(2, 2);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowTemplate.Height = 23;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new System.Drawing.Size(872, 306);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.dataGridView1_MouseDoubleClick);
            // 
            // colPrescDate
            // 
            this.colPrescDate.HeaderText = "处方日期";
            this.colPrescDate.Name = "colPrescDate";
            this.colPrescDate.ReadOnly = true;
            this.colPrescDate.Width = 150;
            // 
            // colDrugName
            // 
            this.colDrugName.HeaderText = "药品信息";
            this.colDrugName.Name = "colDrugName";
            this.colDrugName.ReadOnly = true;
            this.colDrugName.Width = 300;
            // 
            // colDrugSpec
            // 
            this.colDrugSpec.HeaderText = "药品规格";
            this.colDrugSpec.Name = "colDrugSpec";
            this.colDrugSpec.ReadOnly = true;
            // 
            // colAmount
            // 
            this.colAmount.HeaderText = "剂量";
            this.colAmount.Name = "colAmount";
            this.colAmount.ReadOnly = true;
            // 
            // colDosage
            // 
            this.colDosage.HeaderText = "用量";
            this.colDosage.Name = "colDosage";
            this.colDosage.ReadOnly = true;
            // 
            // colAdministration
            // 
            this.colAdministration.HeaderText = "途径";
            this.colAdministration.Name = "colAdministration";
            this.colAdministration.ReadOnly = true;
            // 
            // colFrequency
            // 
            this.colFrequency.HeaderText = "频次";
            this.colFrequency.Name = "colFrequency";
            this.colFrequency.ReadOnly = true;
            // 
            // colPrescriber
            // 
            this.colPrescriber.HeaderText = "处方人";
            this.colPrescriber.Name = "colPrescriber";
            this.colPrescriber.ReadOnly = true;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolmnuImportSelected,
            this.toolStripSeparator1,
            this.mnuImportByStyle,
            this.mnuStyleDefine});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(173, 98);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // toolmnuImportSelected
            // 
            this.toolmnuImportSelected.Name = "toolmnuImportSelected";
            this.toolmnuImportSelected.Size = new System.Drawing.Size(172, 22);
            this.toolmnuImportSelected.Text = "导入选中内容";
            this.toolmnuImportSelected.Click += new System.EventHandler(this.toolmnuImportSelected_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(169, 6);
            // 
            // mnuStyleDefine
            // 
            this.mnuStyleDefine.Name = "mnuStyleDefine";
            this.mnuStyleDefine.Size = new System.Drawing.Size(172, 22);
            this.mnuStyleDefine.Text = "自定义导入格式...";
            this.mnuStyleDefine.Click += new System.EventHandler(this.mnuStyleDefine_Click);
            // 
            // mnuImportByStyle
            // 
            this.mnuImportByStyle.Name = "mnuImportByStyle";
            this.mnuImportByStyle.Size = new System.Drawing.Size(172, 22);
            this.mnuImportByStyle.Text = "按自定义格式导入";
            this.mnuImportByStyle.Click += new System.EventHandler(this.mnuImportByStyle_Click);
            // 
            // ImportRxForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(876, 312);
            this.Controls.Add(this.dataGridView1);
            this.Font = new System.Drawing.Font("SimSun", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Name = "ImportRxForm";
            this.Padding = new System.Windows.Forms.Padding(2, 2, 2, 4);
            this.Text = "导入门诊处方";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="medDocCtrl"></param>
        public ImportRxForm(MedDocCtrl medDocCtrl)
            : base(medDocCtrl)
        {
            // Closing only hides the panel, so the grid contents and the cached template survive a
            // close. It first appears auto-hidden at the bottom and may dock on any of the four
            // sides.
            this.HideOnClose = true;
            this.ShowHint = DockState.DockBottomAutoHide;
            this.DockAreas = DockAreas.DockLeft | DockAreas.DockRight | DockAreas.DockTop | DockAreas.DockBottom;
        }

        /// <summary>
        /// The controls are built here rather than in the constructor, so none of them exist before
        /// the form is first loaded.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.InitializeComponent();
            this.UpdateBounds();  //修复没有显示标题栏的bug

            this.Icon = Properties.Resources.ImportRxIcon;
            
            // Replaces the form-level font set by the designer for the grid only.
            this.dataGridView1.Font = new System.Drawing.Font("宋体", 10.5f);
        }

        #region 加载、初始化待导入的门诊处方

        /// <summary>
        /// Reloads the grid for SystemParam.Instance.PatientInfo; it does nothing at all before the
        /// controls exist.
        /// </summary>
        public override void OnRefreshView()
        {
            if (this.dataGridView1 == null)
            {
                return;
            }

            base.OnRefreshView();

            // The grid is cleared before any other check, so rows of a previous patient never stay
            // visible, even when a later check returns early.
            this.dataGridView1.Rows.Clear();

            // Repaints the now empty grid before the query, which may be slow.
            this.Update();

            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            if (SystemParam.Instance.PatientInfo == null)
            {
                return;
            }

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            List<MedRxInfo> rxList = null;

            // The list is filled through the ref parameter; the return code chooses the branch
            // below.
            short nReturn = DataAccess.GetClinicRxList(SystemParam.Instance.PatientInfo.ID, ref rxList);
            switch (nReturn)
            {
                case 0:   //Success
                // Code 2 is handled like success, so a patient without prescriptions just gets an
                // empty grid and no error message.
                case 2:   //FileNotFound (Record Not Found)
                    if (rxList == null || rxList.Count == 0)
                    {
                        GlobalMethods.UI.SetCursor(this, Cursors.Default);
                        return;
                    }

                    int i;
                    int iRow;

                    MedRxInfo rxInfo;
                    DataGridViewRow row;

                    // Rows are added from the last list item to the first, so the grid shows the
                    // list reversed; a list A, B, C appears as rows C, B, A.
                    for (i = rxList.Count - 1; i >= 0; i--)
                    {
                        rxInfo = rxList[i];

                        iRow = this.dataGridView1.Rows.Add();
                        row = this.dataGridView1.Rows[iRow];

                        row.Cells[this.colPrescDate.Index].Value = rxInfo.PrescDate;
                        row.Cells[this.colDrugName.Index].Value = rxInfo.DrugName;
                        row.Cells[this.colDrugSpec.Index].Value = rxInfo.DrugSpec;
                        // Amount and dosage are each joined with their units by + into a single
                        // cell value; ImportSelectedData later reads back only this combined
                        // value.
                        row.Cells[this.colAmount.Index].Value = rxInfo.Amount + rxInfo.AmountUnits;
                        row.Cells[this.colDosage.Index].Value = rxInfo.Dosage + rxInfo.DosageUnits;
                        row.Cells[this.colAdministration.Index].Value = rxInfo.Administration;
                        row.Cells[this.colFrequency.Index].Value = rxInfo.Frequency;
                        row.Cells[this.colPrescriber.Index].Value = rxInfo.Prescriber;
                    }

                    GlobalMethods.UI.SetCursor(this, Cursors.Default);
                    break;
                default:  //Error
                    // The panel is activated and the wait cursor reset before the modal message,
                    // so the user sees which panel failed.
                    this.DockHandler.Activate();
                    GlobalMethods.UI.SetCursor(this, Cursors.Default);

                    GlobalMethods.MessageBox.Show("查询门诊处方失败!");
                    break;
            }
        }

        /// <summary>
        /// Reloads only when this panel is the active content of its pane; otherwise the reload
        /// waits for OnActiveContentChanged.
        /// </summary>
        protected override void OnPatientInfoChanged()
        {
            if (this.Pane == null || this.Pane.IsDisposed)
            {
                return;
            }

            if (this.Pane.ActiveContent == this)
            {
                this.OnRefreshView();
            }
        }

        protected override void OnActiveContentChanged()
        {
            if (this.Pane == null || this.Pane.IsDisposed)
            {
                return;
            }
            
            if (this.Pane.ActiveContent == this)
            {
                // Reloads on activation only when base.PatientInfoUpdated reports a patient
                // change, so switching back to the panel with the same patient keeps the grid as
                // it is.
                if (base.PatientInfoUpdated)
                {
                    this.OnRefreshView();
                }
            }
        }

        #endregion

        #region 导入数据

        /// <summary>
        /// 导入选中的数据
        /// </summary>
        private void ImportSelectedData()
        {
            // Sends each selected row to the document as its own ImportTextData call, in a fixed
            // layout that leaves out date and prescriber.
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            if (this.dataGridView1.SelectedRows.Count <= 0)
            {
                return;
            }

            this.Update();
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            //----------------------------------------------------------------------------

            StringBuilder sbRx = new StringBuilder();

            // Walks SelectedRows from its last index to its first.
            for (int i = this.dataGridView1.SelectedRows.Count - 1; i >= 0; i--)
            {
                DataGridViewRow row = this.dataGridView1.SelectedRows[i];

                // The builder is reused and emptied for each row, so each call carries exactly one
                // row's text.
                if (sbRx.Length > 0)
                {
                    sbRx.Remove(0, sbRx.Length);
                }
                // Produces drug name, a full-width colon, then spec, amount, dosage, route and
                // frequency separated by spaces, ending with a full-width semicolon; null cells
                // add nothing, leaving adjacent separators.
                sbRx.Append(row.Cells[this.colDrugName.Index].Value);
                sbRx.Append("：");
                sbRx.Append(row.Cells[this.colDrugSpec.Index].Value);
                sbRx.Append(" ");
                sbRx.Append(row.Cells[this.colAmount.Index].Value);
                sbRx.Append(" ");
                sbRx.Append(row.Cells[this.colDosage.Index].Value);
                sbRx.Append(" ");
                sbRx.Append(row.Cells[this.colAdministration.Index].Value);
                sbRx.Append(" ");
                sbRx.Append(row.Cells[this.colFrequency.Index].Value);
                sbRx.Append("；");

                short nReturn = this.MedDocCtrl.ImportTextData(sbRx.ToString());
                // The first failing row stops the loop without a message; rows already imported
                // stay in the document.
                if (nReturn != 0)
                {
                    break;
                }
            }

            //----------------------------------------------------------------------------
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// 获取用户定义的数据导入格式
        /// </summary>
        /// <returns></returns>
        private ImportConfigInfo GetImportConfigInfo()
        {
            // A cached template is returned without a query; null is never cached, so a user
            // without a template causes a query on every call.
            if (this.m_ImportConfigInfo != null)
            {
                return this.m_ImportConfigInfo;
            }

            UserInfo userInfo = SystemParam.Instance.UserInfo;
            if (userInfo == null)
            {
                return null;
            }

            List<ImportConfigInfo> listImportConfig = null;
            // Looks up templates for the logged-in user with import type "RX"; only the first one
            // returned is used.
            short nReturn = DataAccess.GetImportConfigInfo(userInfo.ID, "RX", ref listImportConfig);
            if (nReturn != 0)
            {
                return null;
            }
            if (listImportConfig == null || listImportConfig.Count == 0)
            {
                return null;
            }
            m_ImportConfigInfo = listImportConfig[0];
            return m_ImportConfigInfo;
        }

        /// <summary>
        /// 显示用户自定义格式窗口
        /// </summary>
        private void ShowImportStyleForm()
        {
            // Offers the eight placeholders as the second field list; the first list is set to
            // null, and the editor saves under type "RX".
            List<string> szSecondList = new List<string>();

            szSecondList.Add(RX_PRESC_DATE);
            szSecondList.Add(RX_DRUG_NAME);
            szSecondList.Add(RX_DRUG_SPEC);
            szSecondList.Add(RX_AMOUNT);
            szSecondList.Add(RX_DOSAGE);
            szSecondList.Add(RX_ADMINISTRATION);
            szSecondList.Add(RX_FREQUENCY);
            szSecondList.Add(RX_PRESCRIBER);

            ImportStyleForm form = new ImportStyleForm();
            form.FirstDataFields = null;
            form.SecondDataFields = szSecondList;
            form.ImportType = "RX";
            form.Title = "门诊处方数据";

            if (form.ShowDialog() == DialogResult.OK)
            {
                // Dropping the cache after OK makes the next GetImportConfigInfo reload the
                // template just saved; on Cancel the old template stays cached.
                this.m_ImportConfigInfo = null;
            }

            // Returns focus to this panel once the modal editor closes.
            base.DockHandler.Activate();
        }

        /// <summary>
        /// 按自定义的格式导入
        /// </summary>
        private void ImportByMyStyle()
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            if (this.dataGridView1.SelectedRows.Count <= 0)
            {
                return;
            }

            // Without a saved template for the user nothing is imported and no message is shown.
            ImportConfigInfo configInfo = GetImportConfigInfo();
            if (configInfo == null)
            {
                return;
            }

            string szFormat = configInfo.PromaryFormat;
            StringBuilder builder = new StringBuilder();

            int i;
            string szText;
            string szFinalText;
            DataGridViewRow row;
            // Unlike ImportSelectedData, this walks all grid rows top to bottom, keeps only
            // selected ones, and builds one string for a single import call.
            for (i = 0; i < this.dataGridView1.Rows.Count; i++)
            {
                szText = string.Empty;
                // Each row starts from a fresh copy of the template, and szText is reset so no
                // earlier cell text leaks in.
                szFinalText = szFormat;
                row = this.dataGridView1.Rows[i];

                if (row != null && row.Selected)
                {
                    // A placeholder is replaced only when the template contains it, and Replace
                    // substitutes every occurrence; a null cell gives an empty string. With
                    // template "{药品信息} {频次}" and cells X and Y the row text is "X Y".
                    if (szFormat.IndexOf(RX_PRESC_DATE) >= 0)
                    {
                        if (row.Cells[this.colPrescDate.Index].Value != null)
                        {
                            szText = row.Cells[this.colPrescDate.Index].Value.ToString();
                        }
                        szFinalText = szFinalText.Replace(RX_PRESC_DATE, szText);
                    }

                    if (szFormat.IndexOf(RX_DRUG_NAME) >= 0)
                    {
                        // Reset so a null cell in this column does not reuse the previous column's
                        // text.
                        szText = string.Empty;
                        if (row.Cells[this.colDrugName.Index].Value != null)
                        {
                            szText = row.Cells[this.colDrugName.Index].Value.ToString();
                        }
                        szFinalText = szFinalText.Replace(RX_DRUG_NAME, szText);
                    }

                    if (szFormat.IndexOf(RX_DRUG_SPEC) >= 0)
                    {
                        szText = string.Empty;
                        if (row.Cells[this.colDrugSpec.Index].Value != null)
                        {
                            szText = row.Cells[this.colDrugSpec.Index].Value.ToString();
                        }
                        szFinalText = szFinalText.Replace(RX_DRUG_SPEC, szText);
                    }

                    if (szFormat.IndexOf(RX_AMOUNT) >= 0)
                    {
                        szText = string.Empty;
                        if (row.Cells[this.colAmount.Index].Value != null)
                        {
                            szText = row.Cells[this.colAmount.Index].Value.ToString();
                        }
                        szFinalText = szFinalText.Replace(RX_AMOUNT, szText);
                    }

                    if (szFormat.IndexOf(RX_DOSAGE) >= 0)
                    {
                        szText = string.Empty;
                        if (row.Cells[this.colDosage.Index].Value != null)
                        {
                            szText = row.Cells[this.colDosage.Index].Value.ToString();
                        }
                        szFinalText = szFinalText.Replace(RX_DOSAGE, szText);
                    }

                    if (szFormat.IndexOf(RX_ADMINISTRATION) >= 0)
                    {
                        szText = string.Empty;
                        if (row.Cells[this.colAdministration.Index].Value != null)
                        {
                            szText = row.Cells[this.colAdministration.Index].Value.ToString();
                        }
                        szFinalText = szFinalText.Replace(RX_ADMINISTRATION, szText);
                    }

                    if (szFormat.IndexOf(RX_FREQUENCY) >= 0)
                    {
                        szText = string.Empty;
                        if (row.Cells[this.colFrequency.Index].Value != null)
                        {
                            szText = row.Cells[this.colFrequency.Index].Value.ToString();
                        }
                        szFinalText = szFinalText.Replace(RX_FREQUENCY, szText);
                    }

                    if (szFormat.IndexOf(RX_PRESCRIBER) >= 0)
                    {
                        szText = string.Empty;
                        if (row.Cells[this.colPrescriber.Index].Value != null)
                        {
                            szText = row.Cells[this.colPrescriber.Index].Value.ToString();
                        }
                        szFinalText = szFinalText.Replace(RX_PRESCRIBER, szText);
                    }

                    // Row texts are appended with nothing between them, so any separator between
                    // rows must come from the template itself.
                    builder.Append(szFinalText);
                }
            }

            // Everything goes into the document in one call; a non-zero result shows one error
            // message for the whole import.
            short nReturn = this.MedDocCtrl.ImportTextData(builder.ToString());
            if (nReturn != 0)
            {
                GlobalMethods.MessageBox.Show("数据导入错误，请重试！");
            }
        }

        /// <summary>
        /// Runs each time the menu opens, so menu state always reflects the current selection and
        /// template.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The style item starts hidden and disabled and only becomes visible when a template
            // exists for the user.
            this.mnuImportByStyle.Visible = false;
            this.mnuImportByStyle.Enabled = false;

            if (this.mnuImportByStyle.Enabled)
            {
                this.mnuImportByStyle.Enabled = false;
            }
            if (this.toolmnuImportSelected.Enabled)
            {
                this.toolmnuImportSelected.Enabled = false;
            }
            // Importing the selection is enabled only when at least one row is selected.
            if (this.dataGridView1.SelectedRows.Count > 0)
            {
                this.toolmnuImportSelected.Enabled = true;
            }

            // Opening the menu may query the database here when no template is cached yet.
            ImportConfigInfo configInfo = GetImportConfigInfo();
            if (configInfo == null)
            {
                return;
            }

            this.mnuImportByStyle.Visible = true;
            // A visible style item is still disabled without a selection.
            if (this.dataGridView1.SelectedRows.Count > 0)
            {
                this.mnuImportByStyle.Enabled = true;
            }
        }

        private void toolmnuImportSelected_Click(object sender, EventArgs e)
        {
            this.ImportSelectedData();
        }

        private void mnuImportByStyle_Click(object sender, EventArgs e)
        {
            this.ImportByMyStyle();
        }

        private void dataGridView1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // HitTest gives RowIndex -1 for the header and for empty space, so only a double-click
            // on a data row imports, and it imports the whole current selection.
            DataGridView.HitTestInfo info = this.dataGridView1.HitTest(e.X, e.Y);

            if (info != null && info.RowIndex >= 0)
            {
                this.ImportSelectedData();
            }
        }
        #endregion

        private void mnuStyleDefine_Click(object sender, EventArgs e)
        {
            // The editor is reachable from the menu whether or not a template exists.
            this.ShowImportStyleForm();
        }

    }
}
