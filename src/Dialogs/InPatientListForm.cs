/*
 * A modal dialog for picking a patient record from two tabs. The first tab lists inpatients by
 * department code; the second lists the user's reference records by user ID. Before showing it,
 * the caller sets DeptCode, UserID and, if wanted, PatientID, whose matching row is preselected.
 * The first tab loads in OnShown. The second loads on the first switch to it, and a tab reloads
 * only while its grid is still empty. OK, or a double-click that is routed through it, writes the
 * chosen row's patient ID and visit ID back into PatientID and VisitID and closes with
 * DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using JalleRix.DataLayer;
using JalleRix.Common;
using JalleRix.DataLayer;

namespace JalleRix.MedDoc.Dialogs
{
	/// <summary>
	/// 在科病人列表窗体
	/// </summary>
	internal class InPatientListForm : CtrlsLib.BaseForm
	{
		private System.ComponentModel.IContainer components;

		private Label label1;
		private TabControl tabControl1;
		private TabPage tpInpPat;
		private TabPage tpReferPat;
		private DataGridView dgvInpPat;
		private DataGridViewTextBoxColumn colBedCode;
		private DataGridViewTextBoxColumn colPatientID;
		private DataGridViewTextBoxColumn colPatientName;
		private DataGridViewTextBoxColumn colDiagnosis;
		private DataGridView dgvReferPat;
		private DataGridViewTextBoxColumn colPatientID2;
		private DataGridViewTextBoxColumn colPatientName2;
		private DataGridViewTextBoxColumn colDiagnosis2;
		private DataGridViewTextBoxColumn colSex;
		private DataGridViewTextBoxColumn colAge;
		private DataGridViewTextBoxColumn colChargeType;
		private DataGridViewTextBoxColumn colVisitID;
		private DataGridViewTextBoxColumn colAdmissionTime;
		private DataGridViewTextBoxColumn colDischargeTime;
		private CtrlsLib.BaseButton btnOK;
		private CtrlsLib.BaseButton btnCancel;

		/// <summary>
		/// PatientID works both ways: as input it picks the row to preselect, and after OK it holds
		/// the chosen patient.
		/// </summary>
		private string m_szPatientID;
		private string m_szVisitID;
		private string m_szUserID;
		private string m_szDeptCode;

		/// <summary>
		/// 对象释放
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only components created by the designer container are disposed here; the base class
			// handles the rest.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows 组件设计器生成的代码

		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tpInpPat = new System.Windows.Forms.TabPage();
			this.dgvInpPat = new System.Windows.Forms.DataGridView();
			this.colBedCode = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colPatientID = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colPatientName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colDiagnosis = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.tpReferPat = new System.Windows.Forms.TabPage();
			this.dgvReferPat = new System.Windows.Forms.DataGridView();
			this.colPatientID2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colPatientName2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colDiagnosis2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colSex = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colAge = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colChargeType = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colVisitID = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colAdmissionTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colDischargeTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.btnOK = new JalleRix.CtrlsLib.BaseButton();
			this.btnCancel = new JalleRix.CtrlsLib.BaseButton();
			this.tabControl1.SuspendLayout();
			this.tpInpPat.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvInpPat)).BeginInit();
			this.tpReferPat.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvReferPat)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(2, 6);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(419, 28);
			this.label1.TabIndex = 0;
			this.label1.Text = "说明：为加强数据安全管理，这里仅列出您所在科室的在院病人如果您想查看\r\n      其他科的病人，那么您必须使用ID号检索";
			// 
			// tabControl1
			// 
			this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tabControl1.Controls.Add(this.tpInpPat);
			this.tabControl1.Controls.Add(this.tpReferPat);
			this.tabControl1.Location = new System.Drawing.Point(4, 35);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(417, 476);
			this.tabControl1.TabIndex = 1;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tpInpPat
			// 
			this.tpInpPat.Controls.Add(this.dgvInpPat);
			this.tpInpPat.Location = new System.Drawing.Point(4, 21);
			this.tpInpPat.Name = "tpInpPat";
			this.tpInpPat.Padding = new System.Windows.Forms.Padding(3);
			this.tpInpPat.Size = new System.Drawing.Size(409, 451);
			this.tpInpPat.TabIndex = 0;
			this.tpInpPat.Text = "在科病人列表";
			this.tpInpPat.UseVisualStyleBackColor = true;
			// 
			// dgvInpPat
			// 
			this.dgvInpPat.AllowUserToAddRows = false;
			this.dgvInpPat.AllowUserToDeleteRows = false;
			this.dgvInpPat.AllowUserToResizeRows = false;
			this.dgvInpPat.BackgroundColor = System.Drawing.Color.White;
			this.dgvInpPat.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.dgvInpPat.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colBedCode,
            this.colPatientID,
            this.colPatientName,
            this.colDiagnosis});
			this.dgvInpPat.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgvInpPat.Location = new System.Drawing.Point(3, 3);
			this.dgvInpPat.MultiSelect = false;
			this.dgvInpPat.Name = "dgvInpPat";
			this.dgvInpPat.ReadOnly = true;
			this.dgvInpPat.RowHeadersVisible = false;
			this.dgvInpPat.RowTemplate.Height = 23;
			this.dgvInpPat.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dgvInpPat.Size = new System.Drawing.Size(403, 445);
			this.dgvInpPat.TabIndex = 0;
			this.dgvInpPat.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgvInpPat_CellMouseDoubleClick);
			// 
			// colBedCode
			// 
			this.colBedCode.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.colBedCode.FillWeight = 36F;
			this.colBedCode.HeaderText = "床号";
			this.colBedCode.Name = "colBedCode";
			this.colBedCode.ReadOnly = true;
			this.colBedCode.Width = 36;
			// 
			// colPatientID
			// 
			this.colPatientID.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.colPatientID.FillWeight = 64F;
			this.colPatientID.HeaderText = "ID号";
			this.colPatientID.Name = "colPatientID";
			this.colPatientID.ReadOnly = true;
			this.colPatientID.Width = 64;
			// 
			// colPatientName
			// 
			this.colPatientName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.colPatientName.FillWeight = 68F;
			this.colPatientName.HeaderText = "姓名";
			this.colPatientName.Name = "colPatientName";
			this.colPatientName.ReadOnly = true;
			this.colPatientName.Width = 68;
			// 
			// colDiagnosis
			// 
			this.colDiagnosis.FillWeight = 180F;
			this.colDiagnosis.HeaderText = "诊断";
			this.colDiagnosis.Name = "colDiagnosis";
			this.colDiagnosis.ReadOnly = true;
			this.colDiagnosis.Width = 180;
			// 
			// tpReferPat
			// 
			this.tpReferPat.Controls.Add(this.dgvReferPat);
			this.tpReferPat.Location = new System.Drawing.Point(4, 21);
			this.tpReferPat.Name = "tpReferPat";
			this.tpReferPat.Padding = new System.Windows.Forms.Padding(3);
			this.tpReferPat.Size = new System.Drawing.Size(409, 451);
			this.tpReferPat.TabIndex = 1;
			this.tpReferPat.Text = "我的学习病历";
			this.tpReferPat.UseVisualStyleBackColor = true;
			// 
			// dgvReferPat
			// 
			this.dgvReferPat.AllowUserToAddRows = false;
			this.dgvReferPat.AllowUserToDeleteRows = false;
			this.dgvReferPat.AllowUserToResizeRows = false;
			this.dgvReferPat.BackgroundColor = System.Drawing.Color.White;
			this.dgvReferPat.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.dgvReferPat.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colPatientID2,
            this.colPatientName2,
            this.colDiagnosis2,
            this.colSex,
            this.colAge,
            this.colChargeType,
            this.colVisitID,
            this.colAdmissionTime,
            this.colDischargeTime});
			this.dgvReferPat.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgvReferPat.Location = new System.Drawing.Point(3, 3);
			this.dgvReferPat.MultiSelect = false;
			this.dgvReferPat.Name = "dgvReferPat";
			this.dgvReferPat.ReadOnly = true;
			this.dgvReferPat.RowHeadersVisible = false;
			this.dgvReferPat.RowTemplate.Height = 23;
			this.dgvReferPat.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dgvReferPat.Size = new System.Drawing.Size(403, 445);
			this.dgvReferPat.TabIndex = 0;
			this.dgvReferPat.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgvReferPat_CellMouseDoubleClick);
			// 
			// colPatientID2
			// 
			this.colPatientID2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.colPatientID2.FillWeight = 64F;
			this.colPatientID2.HeaderText = "ID号";
			this.colPatientID2.Name = "colPatientID2";
			this.colPatientID2.ReadOnly = true;
			this.colPatientID2.Width = 64;
			// 
			// colPatientName2
			// 
			this.colPatientName2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.colPatientName2.FillWeight = 68F;
			this.colPatientName2.HeaderText = "姓名";
			this.colPatientName2.Name = "colPatientName2";
			this.colPatientName2.ReadOnly = true;
			this.colPatientName2.Width = 68;
			// 
			// colDiagnosis2
			// 
			this.colDiagnosis2.FillWeight = 180F;
			this.colDiagnosis2.HeaderText = "诊断";
			this.colDiagnosis2.Name = "colDiagnosis2";
			this.colDiagnosis2.ReadOnly = true;
			this.colDiagnosis2.Width = 180;
			// 
			// colSex
			// 
			this.colSex.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.colSex.FillWeight = 36F;
			this.colSex.HeaderText = "性别";
			this.colSex.Name = "colSex";
			this.colSex.ReadOnly = true;
			this.colSex.Width = 36;
			// 
			// colAge
			// 
			this.colAge.FillWeight = 48F;
			this.colAge.HeaderText = "年龄";
			this.colAge.Name = "colAge";
			this.colAge.ReadOnly = true;
			this.colAge.Width = 48;
			// 
			// colChargeType
			// 
			this.colChargeType.FillWeight = 48F;
			this.colChargeType.HeaderText = "费别";
			this.colChargeType.Name = "colChargeType";
			this.colChargeType.ReadOnly = true;
			this.colChargeType.Width = 48;
			// 
			// colVisitID
			// 
			this.colVisitID.FillWeight = 48F;
			this.colVisitID.HeaderText = "入院次";
			this.colVisitID.Name = "colVisitID";
			this.colVisitID.ReadOnly = true;
			this.colVisitID.Width = 48;
			// 
			// colAdmissionTime
			// 
			this.colAdmissionTime.FillWeight = 88F;
			this.colAdmissionTime.HeaderText = "入院时间";
			this.colAdmissionTime.Name = "colAdmissionTime";
			this.colAdmissionTime.ReadOnly = true;
			this.colAdmissionTime.Width = 88;
			// 
			// colDischargeTime
			// 
			this.colDischargeTime.FillWeight = 88F;
			this.colDischargeTime.HeaderText = "出院时间";
			this.colDischargeTime.Name = "colDischargeTime";
			this.colDischargeTime.ReadOnly = true;
			this.colDischargeTime.Width = 88;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btnOK.Location = new System.Drawing.Point(94, 517);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(88, 25);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "确定(&O)";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(243, 517);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(88, 25);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "取消(&C)";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// InPatientListForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(424, 550);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InPatientListForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "请选择参考病历";
			this.tabControl1.ResumeLayout(false);
			this.tpInpPat.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgvInpPat)).EndInit();
			this.tpReferPat.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgvReferPat)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// 获取或设定病人编号
		/// </summary>
		public string PatientID
		{
			get { return m_szPatientID; }
			set { m_szPatientID = value; }
		}

		/// <summary>
		/// 获取或设定病人就诊次
		/// </summary>
		public string VisitID
		{
			get { return m_szVisitID; }
			set { m_szVisitID = value; }
		}

		/// <summary>
		/// 获取或设定医师编号
		/// </summary>
		public string UserID
		{
			get { return m_szUserID; }
			set { m_szUserID = value; }
		}

		/// <summary>
		/// 获取或设定科室代码
		/// </summary>
		public string DeptCode
		{
			get { return m_szDeptCode; }
			set { m_szDeptCode = value; }
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		public InPatientListForm()
		{
			InitializeComponent();
		}

		#region 覆盖基类函数

		/// <summary>
		/// 当窗口显示出来的时候
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			// The form is painted before the blocking load starts, so the dialog is already
			// visible under the wait cursor.
			Update();

			// 设置游标
			GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

			// 加载在院病人列表
			LoadInpPatientList(m_szDeptCode);

			// 设置游标
			GlobalMethods.UI.SetCursor(this, Cursors.Default);
		}

		#endregion

		#region 辅助函数

		/// <summary>
		/// 加载在院病人列表
		/// </summary>
		private void LoadInpPatientList(string szDeptCode)
		{
			dgvInpPat.Rows.Clear();
			// The grid is cleared and the tabs repainted first, so stale rows do not stay on
			// screen while the list downloads.
			tabControl1.Update();

			// 获取科室在院病人列表
			List<VisitInfo> listPatient = null;

			short nRet = DataAccess.GetInPVisitList(m_szDeptCode, ref listPatient);
			// Any nonzero return counts as failure. The grid is left empty, so switching back to
			// this tab tries the load again.
			if (nRet != 0)
			{
				GlobalMethods.MessageBox.Show("在院病人列表下载失败!");
				return;
			}

			// A null list counts as no patients; entries that are null are skipped one by one
			// below.
			if (listPatient == null) return;

			for (int i = 0; i < listPatient.Count; i++)
			{
				VisitInfo patient = listPatient[i];
				if (patient == null) continue;

				int nIndex = dgvInpPat.Rows.Add();
				DataGridViewRow row = dgvInpPat.Rows[nIndex];
				// The VisitInfo is kept on the row so btnOK_Click can read the patient and visit
				// IDs back without a second lookup.
				row.Tag = patient;

				row.Cells[colBedCode.Index].Value = patient.BedCode;
				row.Cells[colPatientID.Index].Value = patient.PatientID;
				row.Cells[colPatientName.Index].Value = patient.PatientName;
				row.Cells[colDiagnosis.Index].Value = patient.Diagnosis;

				// 当前活动病人
				if (m_szPatientID == patient.PatientID)
				{
					// The grid allows only one selection; if several rows match the active
					// patient, the last one ends up current.
					row.Selected = true;
					dgvInpPat.CurrentCell = row.Cells[colPatientID.Index];
				}
			}
		}

		/// <summary>
		/// 加载参考病人列表
		/// </summary>
		private void LoadReferPatientList(string szUserID)
		{
			dgvReferPat.Rows.Clear();
			tabControl1.Update();

			// 获取参考病人列表
			List<ReferPatInfo> listPatient = null;

			short nRet = DataAccess.GetReferPatList(m_szUserID, ref listPatient);
			if (nRet != 0)
			{
				GlobalMethods.MessageBox.Show("在院病人列表下载失败!");
				return;
			}

			if (listPatient == null) return;

			for (int i = 0; i < listPatient.Count; i++)
			{
				ReferPatInfo patient = listPatient[i];
				if (patient == null) continue;

				int nIndex = dgvReferPat.Rows.Add();
				DataGridViewRow row = dgvReferPat.Rows[nIndex];
				// The ReferPatInfo is kept on the row for btnOK_Click, just as on the inpatient
				// tab.
				row.Tag = patient;

				row.Cells[colPatientID2.Index].Value = patient.PatientID;
				row.Cells[colPatientName2.Index].Value = patient.PatientName;
				row.Cells[colDiagnosis2.Index].Value = patient.Diagnosis;
				row.Cells[colSex.Index].Value = patient.PatientSex;
				// The age text is built from the birth time together with the admission time, not
				// the current time.
				row.Cells[colAge.Index].Value = GlobalMethods.SysTime.GetAgeText(patient.BirthTime, patient.AdmissionTime);
				row.Cells[colChargeType.Index].Value = patient.ChargeType;
				row.Cells[colVisitID.Index].Value = patient.VisitID;
				// Admission and discharge times are shown as dates only, in yyyy-MM-dd form.
				row.Cells[colAdmissionTime.Index].Value = patient.AdmissionTime.ToString("yyyy-MM-dd");
				row.Cells[colDischargeTime.Index].Value = patient.DischargeTime.ToString("yyyy-MM-dd");

				// 当前活动病人
				if (m_szPatientID == patient.PatientID)
				{
					row.Selected = true;
					dgvReferPat.CurrentCell = row.Cells[colPatientID2.Index];
				}
			}
		}

		#endregion

		#region 事件处理函数

		/// <summary>
		/// 选项卡切换后
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// 设置游标
			GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

			// A list loads only the first time its tab is shown, or again if an earlier load left
			// the grid empty.
			if (tabControl1.SelectedTab == tpInpPat)
			{
				if (dgvInpPat.Rows.Count <= 0)
					LoadInpPatientList(m_szDeptCode);
			}
			else if (tabControl1.SelectedTab == tpReferPat)
			{
				if (dgvReferPat.Rows.Count <= 0)
					LoadReferPatientList(m_szUserID);
			}

			// 设置游标
			GlobalMethods.UI.SetCursor(this, Cursors.Default);
		}

		/// <summary>
		/// 确定选择参考病历
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			if (tabControl1.SelectedTab == tpInpPat)
			{
				// With no row selected, nothing happens and the dialog stays open.
				if (dgvInpPat.SelectedRows.Count <= 0) return;

				DataGridViewRow row = dgvInpPat.SelectedRows[0];
				if (row.Tag == null) return;

				VisitInfo visit = row.Tag as VisitInfo;
				if (visit == null) return;

				// Storing the IDs in the backing fields lets the caller read the choice through
				// PatientID and VisitID once ShowDialog returns.
				this.m_szPatientID = visit.PatientID;
				this.m_szVisitID = visit.VisitID;

				// 设置游标
				GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

				// Setting DialogResult closes the modal dialog; the wait cursor covers the time
				// until the caller opens the record.
				this.DialogResult = DialogResult.OK;
			}
			else if (tabControl1.SelectedTab == tpReferPat)
			{
				if (dgvReferPat.SelectedRows.Count <= 0) return;

				DataGridViewRow row = dgvReferPat.SelectedRows[0];
				if (row.Tag == null) return;

				ReferPatInfo referPat = row.Tag as ReferPatInfo;
				if (referPat == null) return;

				this.m_szPatientID = referPat.PatientID;
				this.m_szVisitID = referPat.VisitID;

				// 设置游标
				GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

				this.DialogResult = DialogResult.OK;
			}
		}

		/// <summary>
		/// 双击
		/// </summary>
		private void dgvInpPat_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			// Negative indices mean a header was double-clicked, and those clicks are ignored.
			if (e.ColumnIndex < 0 || e.RowIndex < 0) return;

			// Going through the OK button keeps one code path for picking a row, whether by button
			// or by double-click.
			btnOK.PerformClick();
		}

		/// <summary>
		/// 双击
		/// </summary>
		private void dgvReferPat_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.ColumnIndex < 0 || e.RowIndex < 0) return;

			btnOK.PerformClick();
		}

		#endregion
	}
}
