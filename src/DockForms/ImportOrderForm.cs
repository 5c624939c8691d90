/*
 * Shows the current patient's inpatient orders in a read-only grid inside a dockable panel, and
 * sends chosen rows as text into the document editor held by MedDocCtrl. OnRefreshView fills the
 * grid when the patient or visit has changed: main orders go in first, then sub-orders are slotted
 * beneath their parent rows. The context menu and a double-click send the selected rows through
 * ImportTextData in one of three shapes: order text only, a fixed field layout, or a user template
 * whose brace placeholders are replaced by cell values. The template is read per user from the
 * data layer and cached in m_ImportConfigInfo until the style dialog is confirmed. Controls are
 * built in OnLoad, so any grid work needs the form to have loaded first.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using JalleRix.DataLayer;
using WeifenLuo.WinFormsUI.Docking;
using GlobalMethods = JalleRix.Common.GlobalMethods;

#endregion

namespace JalleRix.MedDoc.DockForms
{
    /// <summary>
    /// Docking panel bound to the MedDocCtrl passed to the base class; grid rows are cleared and
    /// rebuilt on each refresh, while the cached import template is kept across patients.
    /// </summary>
    internal class ImportOrderForm : DockContentBase
    {
        #region COMPONENT

        /// <summary>
        /// Container that the context menu is created with, so Dispose can release the menu
        /// together with the form.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem mnuImportSelected;
        private System.Windows.Forms.ToolStripMenuItem mnuImportOrderText;
        /// <summary>
        /// Grid columns, one per order field; cells are always read and written through each
        /// column's Index, so reordering columns in the designer does not break the lookups.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn colRepeatIndicator;
        private System.Windows.Forms.DataGridViewTextBoxColumn colOrderClass;
        private System.Windows.Forms.DataGridViewTextBoxColumn colEnterDate;
        private System.Windows.Forms.DataGridViewTextBoxColumn colOrderText;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDrugBillingAttr;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDosage;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDosageUnits;
        private System.Windows.Forms.DataGridViewTextBoxColumn colAdministration;
        private System.Windows.Forms.DataGridViewTextBoxColumn colFrequency;
        private System.Windows.Forms.DataGridViewTextBoxColumn colFreqDetail;
        private System.Windows.Forms.DataGridViewTextBoxColumn colEndDate;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDoctor;
        private System.Windows.Forms.DataGridViewTextBoxColumn colNurse;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem mnuStyleDefine;
        private System.Windows.Forms.ToolStripMenuItem mnuImportByStyle;

        /// <summary>
        /// Disposes the designer container only on an explicit Dispose; components stays null if
        /// the form never loaded, because InitializeComponent runs in OnLoad.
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
        /// 设计器支持所必需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.colRepeatIndicator = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colOrderClass = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colEnterDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colOrderText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDrugBillingAttr = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDosage = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDosageUnits = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colAdministration = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colFrequency = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colFreqDetail = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colEndDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDoctor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colNurse = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuImportOrderText = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuImportSelected = new System.Windows.Forms.ToolStripMenuItem();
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
            this.colRepeatIndicator,
            this.colOrderClass,
            this.colEnterDate,
            this.colOrderText,
            this.colDrugBillingAttr,
            this.colDosage,
            this.colDosageUnits,
            this.colAdministration,
            this.colFrequency,
            this.colFreqDetail,
            this.colEndDate,
            this.colDoctor,
            this.colNurse});
            this.dataGridView1.ContextMenuStrip = this.contextMenuStrip1;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(2, 2);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowTemplate.Height = 23;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new System.Drawing.Size(808, 284);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.dataGridView1_MouseDoubleClick);
            // 
            // colRepeatIndicator
            // 
            this.colRepeatIndicator.FillWeight = 50F;
            this.colRepeatIndicator.HeaderText = "长/临";
            this.colRepeatIndicator.Name = "colRepeatIndicator";
            this.colRepeatIndicator.ReadOnly = true;
            this.colRepeatIndicator.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colRepeatIndicator.Width = 50;
            // 
            // colOrderClass
            // 
            this.colOrderClass.FillWeight = 45F;
            this.colOrderClass.HeaderText = "类别";
            this.colOrderClass.Name = "colOrderClass";
            this.colOrderClass.ReadOnly = true;
            this.colOrderClass.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colOrderClass.Width = 45;
            // 
            // colEnterDate
            // 
            this.colEnterDate.FillWeight = 130F;
            this.colEnterDate.HeaderText = "下达时间";
            this.colEnterDate.Name = "colEnterDate";
            this.colEnterDate.ReadOnly = true;
            this.colEnterDate.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colEnterDate.Width = 130;
            // 
            // colOrderText
            // 
            this.colOrderText.FillWeight = 230F;
            this.colOrderText.HeaderText = "医嘱内容";
            this.colOrderText.Name = "colOrderText";
            this.colOrderText.ReadOnly = true;
            this.colOrderText.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colOrderText.Width = 230;
            // 
            // colDrugBillingAttr
            // 
            this.colDrugBillingAttr.FillWeight = 43F;
            this.colDrugBillingAttr.HeaderText = "自带";
            this.colDrugBillingAttr.Name = "colDrugBillingAttr";
            this.colDrugBillingAttr.ReadOnly = true;
            this.colDrugBillingAttr.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colDrugBillingAttr.Width = 43;
            // 
            // colDosage
            // 
            this.colDosage.FillWeight = 50F;
            this.colDosage.HeaderText = "剂量";
            this.colDosage.Name = "colDosage";
            this.colDosage.ReadOnly = true;
            this.colDosage.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colDosage.Width = 50;
            // 
            // colDosageUnits
            // 
            this.colDosageUnits.FillWeight = 50F;
            this.colDosageUnits.HeaderText = "单位";
            this.colDosageUnits.Name = "colDosageUnits";
            this.colDosageUnits.ReadOnly = true;
            this.colDosageUnits.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colDosageUnits.Width = 50;
            // 
            // colAdministration
            // 
            this.colAdministration.HeaderText = "途径";
            this.colAdministration.Name = "colAdministration";
            this.colAdministration.ReadOnly = true;
            this.colAdministration.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colFrequency
            // 
            this.colFrequency.FillWeight = 70F;
            this.colFrequency.HeaderText = "频次";
            this.colFrequency.Name = "colFrequency";
            this.colFrequency.ReadOnly = true;
            this.colFrequency.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colFrequency.Width = 70;
            // 
            // colFreqDetail
            // 
            this.colFreqDetail.FillWeight = 150F;
            this.colFreqDetail.HeaderText = "医生说明";
            this.colFreqDetail.Name = "colFreqDetail";
            this.colFreqDetail.ReadOnly = true;
            this.colFreqDetail.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colFreqDetail.Width = 150;
            // 
            // colEndDate
            // 
            this.colEndDate.FillWeight = 130F;
            this.colEndDate.HeaderText = "停止时间";
            this.colEndDate.Name = "colEndDate";
            this.colEndDate.ReadOnly = true;
            this.colEndDate.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colEndDate.Width = 130;
            // 
            // colDoctor
            // 
            this.colDoctor.FillWeight = 80F;
            this.colDoctor.HeaderText = "医生";
            this.colDoctor.Name = "colDoctor";
            this.colDoctor.ReadOnly = true;
            this.colDoctor.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colDoctor.Width = 80;
            // 
            // colNurse
            // 
            this.colNurse.FillWeight = 80F;
            this.colNurse.HeaderText = "护士";
            this.colNurse.Name = "colNurse";
            this.colNurse.ReadOnly = true;
            this.colNurse.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colNurse.Width = 80;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuImportOrderText,
            this.mnuImportSelected,
            this.toolStripSeparator1,
            this.mnuImportByStyle,
            this.mnuStyleDefine});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(173, 120);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // mnuImportOrderText
            // 
            this.mnuImportOrderText.Name = "mnuImportOrderText";
            this.mnuImportOrderText.Size = new System.Drawing.Size(172, 22);
            this.mnuImportOrderText.Text = "仅导医嘱内容";
            this.mnuImportOrderText.Click += new System.EventHandler(this.mnuImportOrderText_Click);
            // 
            // mnuImportSelected
            // 
            this.mnuImportSelected.Name = "mnuImportSelected";
            this.mnuImportSelected.Size = new System.Drawing.Size(172, 22);
            this.mnuImportSelected.Text = "导入选中内容";
            this.mnuImportSelected.Click += new System.EventHandler(this.mnuImportSelected_Click);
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
            // ImportOrderForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(812, 290);
            this.Controls.Add(this.dataGridView1);
            this.Font = new System.Drawing.Font("SimSun", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Name = "ImportOrderForm";
            this.Padding = new System.Windows.Forms.Padding(2, 2, 2, 4);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "导入住院医嘱";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Placeholders a user template may contain. ImportByMyStyle replaces each one with the
        /// matching cell text, and ShowImportStyleForm offers the same thirteen to the style
        /// dialog, so a new field needs a constant, a column, a replacement block and a list entry.
        /// </summary>
        const string ORDER_REPEAT_INDICATOR = "{长/临}";
        const string ORDER_CLASS = "{类别}";
        const string ORDER_ENTER_DATE = "{下达时间}";
        const string ORDER_CONTENT = "{医嘱内容}";
        const string ORDER_DRUG_BILLING_ATTR = "{自带}";
        const string ORDER_DOSAGE = "{剂量}";
        const string ORDER_DOSAGE_UNITS = "{单位}";
        const string ORDER_ADMINISTRATION = "{途径}";
        const string ORDER_FREQUENCY = "{频次}";
        const string ORDER_FREQ_DETAIL = "{医生说明}";
        const string ORDER_END_DATE = "{停止时间}";
        const string ORDER_DOCTOR = "{医生}";
        const string ORDER_NURSE = "{护士}";

        /// <summary>
        /// Cached template for the current user; null means it is not loaded yet or was not found,
        /// and ShowImportStyleForm clears it after a confirmed edit so the next lookup reloads it.
        /// </summary>
        ImportConfigInfo m_ImportConfigInfo;

        #region CONSTRUCTION AND DECONSTRUCTION

        /// <summary>
        /// Closing only hides the panel, so this instance and its cache survive; it opens floating
        /// and can be floated or docked as a document.
        /// </summary>
        public ImportOrderForm(MedDocCtrl medDocCtrl) : base(medDocCtrl)
        {
            this.HideOnClose = true;
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.Float;
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Float | WeifenLuo.WinFormsUI.Docking.DockAreas.Document;

            return;
        }

        #endregion

        #region OVERRIDE METHODS

        /// <summary>
        /// 加载模板的初始状态
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Controls are created here, after the base load, not in the constructor; until this
            // runs, dataGridView1 and the menu fields are null.
            InitializeComponent();

            this.UpdateBounds();
            this.Icon = Properties.Resources.ImportOrderIcon;

            // The grid gets its own 10.5-point font, which can only be set once
            // InitializeComponent has created the grid.
            this.dataGridView1.Font = new Font("宋体", 10.5f);
        }

        /// <summary>
        /// 刷新显示
        /// </summary>
        public override void OnRefreshView()
        {
            base.OnRefreshView();

            // Rows are cleared and repainted before any early return, so a missing patient or a
            // failed query leaves an empty grid instead of the previous patient's orders.
            dataGridView1.Rows.Clear();
            this.Update();

            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed == true)
            {
                return;
            }

            if (SystemParam.Instance.PatientInfo == null || SystemParam.Instance.VisitInfo == null)
            {
                return;
            }

            // From here on, every exit path restores the default cursor.
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            string patientID = SystemParam.Instance.PatientInfo.ID;
            string visitID = SystemParam.Instance.VisitInfo.ID;
            List<MedOrderInfo> orderList = null;
            // Return codes 0 and 2 are both accepted; any other code activates the panel, restores
            // the cursor and reports the failed query.
            short shRet = DataLayer.DataAccess.GetInpOrderList(patientID, visitID, ref orderList);
            if (shRet != 0 && shRet != 2)
            {
                this.DockHandler.Activate();
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                GlobalMethods.MessageBox.Show("查询医嘱列表失败!");
                return;
            }

            // An empty or null result leaves the grid empty.
            if (orderList == null || orderList.Count == 0)
            {
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                return;
            }

            DataGridViewRow todayOrderRow = null;
            int rowIndex = 0;
            // First pass: only orders whose OrderSubNO is "1" become top-level rows, in list
            // order. Each row is tagged with its OrderNO so the second pass can find it.
            for (int i = 0; i < orderList.Count; i++)
            {
                MedOrderInfo o = orderList[i];
                if (o == null || o.OrderSubNO != "1")
                {
                    continue;
                }

                rowIndex = dataGridView1.Rows.Add();
                todayOrderRow = dataGridView1.Rows[rowIndex];
                todayOrderRow.Tag = o.OrderNO;
                todayOrderRow.Cells[colOrderClass.Index].Value = o.OrderClass;
                todayOrderRow.Cells[colEnterDate.Index].Value = o.EnterTime.ToString("yyyy-MM-dd HH:mm");
                todayOrderRow.Cells[colOrderText.Index].Value = o.OrderText;
                todayOrderRow.Cells[colRepeatIndicator.Index].Value = o.IsRepeat == true ? "长期" : "临时";

                //以下信息可能为空
                todayOrderRow.Cells[colDrugBillingAttr.Index].Value = o.DrugBillingAttr;
                todayOrderRow.Cells[colDosage.Index].Value = o.Dosage;
                todayOrderRow.Cells[colDosageUnits.Index].Value = o.DosageUnits;
                todayOrderRow.Cells[colAdministration.Index].Value = o.Administration;
                todayOrderRow.Cells[colFrequency.Index].Value = o.Frequency;
                // The stop time is shown only when it differs from o.DefaultTime; otherwise the
                // cell stays empty, which ImportSelectedData treats as no stop date.
                if (o.StopTime != o.DefaultTime)
                {
                    todayOrderRow.Cells[colEndDate.Index].Value = o.StopTime.ToString("yyyy-MM-dd HH:mm");
                }
                todayOrderRow.Cells[colDoctor.Index].Value = o.Doctor;
                todayOrderRow.Cells[colFreqDetail.Index].Value = o.FreqDetail;
                todayOrderRow.Cells[colNurse.Index].Value = o.Nurse;

                // Status "4" colours the row red and takes precedence over IsStartStop, which
                // colours it blue; all other rows keep the default colour.
                if (o.OrderStatus == "4")
                {
                    todayOrderRow.DefaultCellStyle.ForeColor = System.Drawing.Color.Red;
                }
                else if (o.IsStartStop == true)
                {
                    todayOrderRow.DefaultCellStyle.ForeColor = System.Drawing.Color.Blue;
                }
            }

            // Second pass: every order with a sub number other than "1" is inserted under the main
            // row that has the same OrderNO.
            for (int i = 0; i < orderList.Count; i++)
            {
                MedOrderInfo o = orderList[i];
                if (o == null || o.OrderSubNO == "1")
                {
                    continue;
                }

                rowIndex = -1;
                // A linear search over the rows present now, so a parent is found wherever it
                // sits; sub-rows do not match because their Tag is "-1".
                for (int j = 0; j < dataGridView1.Rows.Count; j++)
                {
                    DataGridViewRow row = dataGridView1.Rows[j];
                    if ((string)row.Tag == o.OrderNO)
                    {
                        rowIndex = j;
                        break;
                    }
                }

                // When no parent matches, the whole loop ends, so this sub-order and every later
                // one in the list are left out of the grid.
                if (rowIndex < 0)
                {
                    //没找到父行
                    break;
                }

                //查找插入位置
                int maxRowVal = dataGridView1.Rows.Count;
                // Moves past the parent's existing sub-rows (Tag "-1") while their stored sub
                // number is smaller than this one, and stops at the next main row or the end,
                // which keeps sub-rows in ascending order. Example: parent at row 3, sub-rows 2
                // and 4 at rows 4 and 5, new sub number 3. Row 4 holds 2 < 3, so rowIndex becomes
                // 4; row 5 holds 4 >= 3, so the loop stops and the new row goes in at 5. Sub
                // numbers are parsed with int.Parse, so a non-numeric one throws here.
                for (; rowIndex < maxRowVal - 1; rowIndex++)
                {
                    DataGridViewRow row = dataGridView1.Rows[rowIndex + 1];
                    if ((string)row.Tag != "-1")
                    {
                        break;
                    }
                    else if (int.Parse((string)row.Cells[colEnterDate.Index].Tag) >= int.Parse(o.OrderSubNO))
                    {
                        break;
                    }
                }

                dataGridView1.Rows.Insert(rowIndex + 1, 1);
                todayOrderRow = dataGridView1.Rows[rowIndex + 1];
                // Sub-rows blank the class, entry time and long/temporary cells so only the parent
                // shows them; these blanks also carry into the fixed and template imports.
                todayOrderRow.Cells[colOrderClass.Index].Value = string.Empty;
                todayOrderRow.Cells[colEnterDate.Index].Value = string.Empty;
                todayOrderRow.Cells[colOrderText.Index].Value = o.OrderText;
                todayOrderRow.Cells[colRepeatIndicator.Index].Value = string.Empty;

                //以下信息可能为空
                todayOrderRow.Cells[colDrugBillingAttr.Index].Value = o.DrugBillingAttr;
                todayOrderRow.Cells[colDosage.Index].Value = o.Dosage;
                todayOrderRow.Cells[colDosageUnits.Index].Value = o.DosageUnits;
                todayOrderRow.Cells[colAdministration.Index].Value = o.Administration;
                todayOrderRow.Cells[colFrequency.Index].Value = o.Frequency;
                if (o.StopTime != o.DefaultTime)
                {
                    todayOrderRow.Cells[colEndDate.Index].Value = o.StopTime.ToString("yyyy-MM-dd HH:mm");
                }
                todayOrderRow.Cells[colDoctor.Index].Value = o.Doctor;
                todayOrderRow.Cells[colFreqDetail.Index].Value = o.FreqDetail;
                todayOrderRow.Cells[colNurse.Index].Value = o.Nurse;

                if (o.OrderStatus == "4")
                {
                    todayOrderRow.DefaultCellStyle.ForeColor = System.Drawing.Color.Red;
                }
                else if (o.IsStartStop == true)
                {
                    todayOrderRow.DefaultCellStyle.ForeColor = System.Drawing.Color.Blue;
                }

                // Marks the row as a sub-row and stores its sub number in the entry-time cell's
                // Tag; the position search above reads both for later sub-orders.
                todayOrderRow.Tag = "-1";
                todayOrderRow.Cells[colEnterDate.Index].Tag = o.OrderSubNO;
            }

            // Selects the last row and makes it current, which brings the end of the list into
            // view.
            int count = dataGridView1.Rows.Count;
            if (count > 0)
            {
                dataGridView1.Rows[count - 1].Selected = true;
                dataGridView1.CurrentCell = dataGridView1.Rows[count - 1].Cells[0];
            }

            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// 活动文档发生变化
        /// </summary>
        protected override void OnActiveContentChanged()
        {
            // Refreshes only when this panel is the active content of a live pane and the patient
            // or visit flags are set; switching to the panel without a change keeps the current
            // rows.
            if (this.Pane == null || this.Pane.IsDisposed == true)
            {
                return;
            }

            if (this.Pane.ActiveContent != this)
            {
                return;
            }

            if ((this.PatientInfoUpdated == true) || (this.VisitInfoUpdated == true))
            {
                this.OnRefreshView();
            }
        }

        /// <summary>
        /// 病人信息发生变化
        /// </summary>
        protected override void OnSysInfoChanged()
        {
            // Reloads at once only while this panel is the active content; an inactive panel is
            // reloaded later by OnActiveContentChanged if the flags are still set then.
            if (this.PatientInfoUpdated == false && this.VisitInfoUpdated == false)
            {
                return;
            }

            if (this.Pane == null || this.Pane.IsDisposed == true)
            {
                return;
            }

            if (this.Pane.ActiveContent == this)
            {
                this.OnRefreshView();
            }
        }

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// 仅导入医嘱内容
        /// </summary>
        private void ImportOrderText()
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed == true)
            {
                return;
            }

            // Needs a live editor and at least one selected row; otherwise nothing is sent.
            DataGridViewRow row = dataGridView1.SelectedRows.Count > 0 ? dataGridView1.SelectedRows[0] : null;
            if (row == null)
            {
                return;
            }

            this.Update();

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
            // Walks SelectedRows from the last index to the first and sends each row in its own
            // ImportTextData call: the order text followed by a full-width semicolon. The builder
            // is emptied before each row.
            for (int r = dataGridView1.SelectedRows.Count - 1; r >= 0; r--)
            {
                row = dataGridView1.SelectedRows[r];
                if (strBuilder.Length > 0)
                {
                    strBuilder.Remove(0, strBuilder.Length);
                }

                strBuilder.Append(row.Cells[colOrderText.Index].Value);
                strBuilder.Append("；");

                short shRet = this.MedDocCtrl.ImportTextData(strBuilder.ToString());
                // The first nonzero return stops the loop; later rows are not sent and no message
                // is shown.
                if (shRet != 0)
                {
                    break;
                }
            }

            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// 按指定格式导入
        /// </summary>
        private void ImportSelectedData()
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed == true)
            {
                return;
            }

            // Same preconditions as ImportOrderText: a live editor and a selected row.
            DataGridViewRow row = dataGridView1.SelectedRows.Count > 0 ? dataGridView1.SelectedRows[0] : null;
            if (row == null)
            {
                return;
            }

            this.Update();

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            string str;
            object o;
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
            // Same per-row loop as ImportOrderText, but each row becomes the repeat indicator,
            // class and text separated by spaces, followed by whichever optional fields are not
            // empty.
            for (int r = dataGridView1.SelectedRows.Count - 1; r >= 0; r--)
            {
                row = dataGridView1.SelectedRows[r];
                if (strBuilder.Length > 0)
                {
                    strBuilder.Remove(0, strBuilder.Length);
                }

                strBuilder.Append(row.Cells[colRepeatIndicator.Index].Value);
                strBuilder.Append(" ");
                strBuilder.Append(row.Cells[colOrderClass.Index].Value);
                strBuilder.Append(" ");
                strBuilder.Append(row.Cells[colOrderText.Index].Value);

                // Dosage gets a leading space and units are appended without one, so dosage 0.5
                // with units g gives " 0.5g".
                o = row.Cells[colDosage.Index].Value;
                if (o != null && GlobalMethods.AppMisc.IsEmptyString(o.ToString()) == false)
                {
                    strBuilder.Append(" ");
                    strBuilder.Append(o);
                }
                o = row.Cells[colDosageUnits.Index].Value;
                if (o != null && GlobalMethods.AppMisc.IsEmptyString(o.ToString()) == false)
                {
                    strBuilder.Append(o);
                }

                o = row.Cells[colAdministration.Index].Value;
                if (o != null && GlobalMethods.AppMisc.IsEmptyString(o.ToString()) == false)
                {
                    strBuilder.Append(" ");
                    strBuilder.Append(o);
                }

                o = row.Cells[colFrequency.Index].Value;
                if (o != null && GlobalMethods.AppMisc.IsEmptyString(o.ToString()) == false)
                {
                    strBuilder.Append(" ");
                    strBuilder.Append(o);
                }

                o = row.Cells[colFreqDetail.Index].Value;
                if (o != null && GlobalMethods.AppMisc.IsEmptyString(o.ToString()) == false)
                {
                    strBuilder.Append(" ");
                    strBuilder.Append(o);
                }
                    // The end-date cell holds "yyyy-MM-dd HH:mm", so its first 10 characters keep
                    // the date part and " 停" is appended; a non-empty value shorter than 10
                    // characters is written as "无" instead.
                    o = row.Cells[colEndDate.Index].Value;
                if (o != null && GlobalMethods.AppMisc.IsEmptyString(o.ToString()) == false)
                {
                    strBuilder.Append(" ");
                    str = "无";
                    if (o.ToString().Length >= 10)
                    {
                        str = o.ToString().Substring(0, 10);
                    }
                    strBuilder.Append(str + " 停");
                }

                // Each row ends with a full-width semicolon, as in ImportOrderText.
                strBuilder.Append("；");

                short shRet = this.MedDocCtrl.ImportTextData(strBuilder.ToString());
                // Stops at the first failing import without a message.
                if (shRet != 0)
                {
                    break;
                }
            }

            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// 获取导入格式配置信息
        /// </summary>
        /// <returns></returns>
        private ImportConfigInfo GetImportConfigInfo()
        {
            // Returns the cached template when present. A failed or empty lookup is not cached, so
            // callers such as the menu's Opening handler query again on their next call.
            if (m_ImportConfigInfo != null)
            {
                return m_ImportConfigInfo;
            }

            DataLayer.UserInfo userInfo = SystemParam.Instance.UserInfo;
            if (userInfo == null)
            {
                return null;
            }

            List<ImportConfigInfo> ImportConfigInfoList = null;
            // Templates are looked up by user ID and the type "ORDER", the same type
            // ShowImportStyleForm passes to the dialog.
            short shRet = DataLayer.DataAccess.GetImportConfigInfo(userInfo.ID, "ORDER", ref ImportConfigInfoList);
            if (shRet != 0)
            {
                return null;
            }

            if (ImportConfigInfoList == null)
            {
                return null;
            }

            // Only the first returned template is used; the list must hold at least one element at
            // this point.
            m_ImportConfigInfo = ImportConfigInfoList[0];

            return m_ImportConfigInfo;
        }

        /// <summary>
        /// 显示导入格式定义界面
        /// </summary>
        private void ShowImportStyleForm()
        {
            // Offers the same thirteen placeholders that ImportByMyStyle replaces; the dialog gets
            // no first-level fields.
            List<string> myParams = new List<string>();
            myParams.Add(ORDER_REPEAT_INDICATOR);
            myParams.Add(ORDER_CLASS);
            myParams.Add(ORDER_ENTER_DATE);
            myParams.Add(ORDER_CONTENT);
            myParams.Add(ORDER_DRUG_BILLING_ATTR);
            myParams.Add(ORDER_DOSAGE);
            myParams.Add(ORDER_DOSAGE_UNITS);
            myParams.Add(ORDER_ADMINISTRATION);
            myParams.Add(ORDER_FREQUENCY);
            myParams.Add(ORDER_FREQ_DETAIL);
            myParams.Add(ORDER_END_DATE);
            myParams.Add(ORDER_DOCTOR);
            myParams.Add(ORDER_NURSE);

            Dialogs.ImportStyleForm frm = new Dialogs.ImportStyleForm();
            frm.FirstDataFields = null;
            frm.SecondDataFields = myParams;
            frm.ImportType = "ORDER";
            frm.Title = "住院医嘱数据";
            // After OK the cache is dropped so the next template lookup reads the edited format.
            if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                m_ImportConfigInfo = null;
            }

            // Re-activates the panel when the modal dialog closes, whether it was confirmed or
            // cancelled.
            this.DockHandler.Activate();
        }

        /// <summary>
        /// 按导入格式指定的要求导入数据
        /// </summary>
        private void ImportByMyStyle()
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed == true)
            {
                return;
            }

            // Needs a live editor, a selected row and a template; otherwise it returns without a
            // message.
            DataGridViewRow row = dataGridView1.SelectedRows.Count > 0 ? dataGridView1.SelectedRows[0] : null;
            if (row == null)
            {
                return;
            }

            ImportConfigInfo importConfigInfo = GetImportConfigInfo();
            if (importConfigInfo == null)
            {
                return;
            }
            // PromaryFormat is the per-row pattern; each placeholder it contains is replaced by
            // the cell's text, or by an empty string when the cell value is null.
            string PromaryFormat = importConfigInfo.PromaryFormat;
            System.Text.StringBuilder strText = new System.Text.StringBuilder();

            // Unlike the other two imports, this walks every row in grid order and skips
            // unselected ones, so output follows display order and all rows go out in a single
            // ImportTextData call.
            for (int r = 0; r < dataGridView1.Rows.Count; r++)
            {
                string strTemp = string.Empty;

                string styleString = PromaryFormat;//主数据格式

                row = dataGridView1.Rows[r];

                if (row == null || row.Selected == false)
                {
                    continue;
                }

                // Presence is checked on the original pattern while replacement runs on
                // styleString. Example: pattern "{医嘱内容} {剂量}{单位}；" with text X, dosage 0.5 and
                // units g gives "X 0.5g；".
                if (PromaryFormat.IndexOf(ORDER_REPEAT_INDICATOR) >= 0)
                {
                    strTemp = string.Empty;
                    if (row.Cells[colRepeatIndicator.Index].Value != null)
                    {
                        strTemp = row.Cells[colRepeatIndicator.Index].Value.ToString();
                    }

                    styleString = styleString.Replace(ORDER_REPEAT_INDICATOR, strTemp);
                }

                if (PromaryFormat.IndexOf(ORDER_CLASS) >= 0)
                {
                    strTemp = string.Empty;
                    if (row.Cells[colOrderClass.Index].Value != null)
                    {
                        strTemp = row.Cells[colOrderClass.Index].Value.ToString();
                    }

                    styleString = styleString.Replace(ORDER_CLASS, strTemp);
                }

                if (PromaryFormat.IndexOf(ORDER_ENTER_DATE) >= 0)
                {
                    strTemp = string.Empty;
                    if (row.Cells[colEnterDate.Index].Value != null)
                    {
                        strTemp = row.Cells[colEnterDate.Index].Value.ToString();
                    }

                    styleString = styleString.Replace(ORDER_ENTER_DATE, strTemp);
                }

                if (PromaryFormat.IndexOf(ORDER_CONTENT) >= 0)
                {
                    strTemp = string.Empty;
                    if (row.Cells[colOrderText.Index].Value != null)
                    {
                        strTemp = row.Cells[colOrderText.Index].Value.ToString();
                    }

                    styleString = styleString.Replace(ORDER_CONTENT, strTemp);
                }

                if (PromaryFormat.IndexOf(ORDER_DRUG_BILLING_ATTR) >= 0)
                {
                    strTemp = string.Empty;
                    if (row.Cells[colDrugBillingAttr.Index].Value != null)
                    {
                        strTemp = row.Cells[colDrugBillingAttr.Index].Value.ToString();
                    }

                    styleString = styleString.Replace(ORDER_DRUG_BILLING_ATTR, strTemp);
                }

                if (PromaryFormat.IndexOf(ORDER_DOSAGE) >= 0)
                {
                    strTemp = string.Empty;
                    if (row.Cells[colDosage.Index].Value != null)
                    {
                        strTemp = row.Cells[colDosage.Index].Value.ToString();
                    }

                    styleString = styleString.Replace(ORDER_DOSAGE, strTemp);
                }

                if (PromaryFormat.IndexOf(ORDER_DOSAGE_UNITS) >= 0)
                {
                    strTemp = string.Empty;
                    if (row.Cells[colDosageUnits.Index].Value != null)
                    {
                        strTemp = row.Cells[colDosageUnits.Index].Value.ToString();
                    }

                    styleString = styleString.Replace(ORDER_DOSAGE_UNITS, strTemp);
                }

                if (PromaryFormat.IndexOf(ORDER_ADMINISTRATION) >= 0)
                {
                    strTemp = string.Empty;
                    if (row.Cells[colAdministration.Index].Value != null)
                    {
                        strTemp = row.Cells[colAdministration.Index].Value.ToString();
                    }

                    styleString = styleString.Replace(ORDER_ADMINISTRATION, strTemp);
                }

                if (PromaryFormat.IndexOf(ORDER_FREQUENCY) >= 0)
                {
                    strTemp = string.Empty;
                    if (row.Cells[colFrequency.Index].Value != null)
                    {
                        strTemp = row.Cells[colFrequency.Index].Value.ToString();
                    }

                    styleString = styleString.Replace(ORDER_FREQUENCY, strTemp);
                }

                if (PromaryFormat.IndexOf(ORDER_FREQ_DETAIL) >= 0)
                {
                    strTemp = string.Empty;
                    if (row.Cells[colFreqDetail.Index].Value != null)
                    {
                        strTemp = row.Cells[colFreqDetail.Index].Value.ToString();
                    }

                    styleString = styleString.Replace(ORDER_FREQ_DETAIL, strTemp);
                }

                if (PromaryFormat.IndexOf(ORDER_END_DATE) >= 0)
                {
                    strTemp = string.Empty;
                    if (row.Cells[colEndDate.Index].Value != null)
                    {
                        strTemp = row.Cells[colEndDate.Index].Value.ToString();
                    }

                    styleString = styleString.Replace(ORDER_END_DATE, strTemp);
                }

                if (PromaryFormat.IndexOf(ORDER_DOCTOR) >= 0)
                {
                    strTemp = string.Empty;
                    if (row.Cells[colDoctor.Index].Value != null)
                    {
                        strTemp = row.Cells[colDoctor.Index].Value.ToString();
                    }

                    styleString = styleString.Replace(ORDER_DOCTOR, strTemp);
                }

                if (PromaryFormat.IndexOf(ORDER_NURSE) >= 0)
                {
                    strTemp = string.Empty;
                    if (row.Cells[colNurse.Index].Value != null)
                    {
                        strTemp = row.Cells[colNurse.Index].Value.ToString();
                    }

                    styleString = styleString.Replace(ORDER_NURSE, strTemp);
                }

                // Row results are joined with nothing between them, so any separator must be part
                // of the template.
                strText.Append(styleString);
            }

            // A failure shows one message for the whole batch.
            short shRet = this.MedDocCtrl.ImportTextData(strText.ToString());
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("数据导入错误，请重试！");
            }
        }

        #endregion

        #region EVENT HANDLERS

        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Each opening resets the items and works them out again: both fixed imports need a
            // selected row, and the template import is shown only when a template exists and
            // enabled only with a selection.
            mnuImportByStyle.Visible = false;
            mnuImportByStyle.Enabled = false;

            if (mnuImportOrderText.Enabled == true)
            {
                mnuImportOrderText.Enabled = false;
            }

            if (mnuImportSelected.Enabled == true)
            {
                mnuImportSelected.Enabled = false;
            }

            if (dataGridView1.SelectedRows.Count > 0)
            {
                mnuImportOrderText.Enabled = true;
                mnuImportSelected.Enabled = true;
            }

            // Until a template is cached, this can query the data layer on every opening.
            if (GetImportConfigInfo() != null)
            {
                mnuImportByStyle.Visible = true;
                if (dataGridView1.SelectedRows.Count > 0)
                {
                    mnuImportByStyle.Enabled = true;
                }

            }

            return;
        }

        /// <summary>
        /// The menu handlers only forward to the import methods, which check the editor and the
        /// selection themselves.
        /// </summary>
        private void mnuImportOrderText_Click(object sender, EventArgs e)
        {
            this.ImportOrderText();

            return;
        }

        private void mnuImportSelected_Click(object sender, EventArgs e)
        {
            this.ImportSelectedData();

            return;
        }

        private void mnuImportByStyle_Click(object sender, EventArgs e)
        {
            this.ImportByMyStyle();

            return;
        }

        private void mnuStyleDefine_Click(object sender, EventArgs e)
        {
            this.ShowImportStyleForm();

            return;
        }

        private void dataGridView1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Only a double-click on a data row starts the fixed-format import of the current
            // selection; the header and empty area give a negative RowIndex and are ignored.
            DataGridView.HitTestInfo hitTest = dataGridView1.HitTest(e.X, e.Y);
            if (hitTest != null)
            {
                if (hitTest.RowIndex >= 0)
                {
                    this.ImportSelectedData();
                }
            }
        }

        #endregion
    }
}
