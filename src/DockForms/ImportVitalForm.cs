/*
 * Shows the current patient visit's vital-sign records in a dockable panel and inserts chosen
 * values as text into the medical document through MedDocCtrl.ImportTextData. OnRefreshView
 * queries the records, groups consecutive records on the same calendar day into one list-box item,
 * and selects the last item; selecting a day fills the grid with one row per record, each row
 * tagged with its VitalSignsInfo. Context-menu and double-click handlers then build text from the
 * selected grid rows, either in a fixed form (time, value, or name with value and units) or from a
 * per-user template whose placeholder tags are replaced by cell values. The template is loaded on
 * first use and cached in m_ImportConfigInfo, and confirming the style dialog clears that cache so
 * the next use reloads it. Controls are created in OnLoad rather than in the constructor, so the
 * refresh path checks for them before use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using JalleRix.DataLayer;
using JalleRix.Common;
using JalleRix.DataLayer;

namespace JalleRix.MedDoc.DockForms
{
    /// <summary>
    /// 导入体征值窗体
    /// </summary>
    internal class ImportVitalForm : DockContentBase
    {
        /// <summary>
        /// 导入体征值类型
        /// </summary>
        private enum VitalSignsImportOption
        {
            /// <summary>
            /// Chooses which text ImportSelectedData builds for each selected row.
            /// </summary>
            TimePoint, // 时间点
            Value, // 体征值
            NameAndValue // 体征名称和体征值
        }

        /// <summary>
        /// 记录时间
        /// </summary>
        private const string VITAL_DATE_TIME = "{记录日期}";
        /// <summary>
        /// 时间点
        /// </summary>
        private const string VITAL_TIME_POINT = "{时间点}";
        /// <summary>
        /// 项目名称
        /// </summary>
        private const string VITAL_ITEM_NAME = "{体征项目}";
        /// <summary>
        /// 项目数值
        /// </summary>
        private const string VITAL_ITEM_VALUE = "{体征值}";
        /// <summary>
        /// 项目单位
        /// </summary>
        private const string VITAL_ITEM_UNITS = "{单位}";
        #region private member fields
        /// <summary>
        /// 导入格式配置信息
        /// </summary>
        private ImportConfigInfo m_ImportConfigInfo;

        /// <summary>
        /// Owns the context menu created in InitializeComponent and is disposed with the form.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.DataGridView dgvVitalData;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem mnuImportSelected;
        private System.Windows.Forms.ToolStripMenuItem mnuImportVitalValue;
        private System.Windows.Forms.ToolStripMenuItem mnuImportRecordTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn colTimePoint;
        private System.Windows.Forms.DataGridViewTextBoxColumn colItemName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colItemValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn colItemUnits;
        private System.Windows.Forms.ListBox lstVitalList;
        private System.Windows.Forms.ToolStripMenuItem mnuStyleDefine;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem mnuImportByStyle;
        #endregion
        #region constructor

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="medDocCtrl">病历文档查看控件</param>
        public ImportVitalForm(MedDocCtrl medDocCtrl)
            : base(medDocCtrl)
        {
            // Closing hides the panel instead of disposing it, so the same form instance can be
            // shown again.
            this.HideOnClose = true;
            // Starts auto-hidden at the bottom edge, and docking is limited to the four sides, so
            // it cannot float or become a document tab.
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockBottomAutoHide;
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft
                | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight
                | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop
                | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom;
        }
        #endregion
        #region protected override methods

        /// <summary>
        /// 窗体加载处理
        /// </summary>
        /// <param name="e">事件参数</param>
        protected override void OnLoad(EventArgs e)
        {
            // Controls are built here, after the base load, not in the constructor; until this
            // runs dgvVitalData is null, which OnRefreshView checks for.
            base.OnLoad(e);
            // 初始化页面控件
            this.InitializeComponent();
            // 窗体部件位置更新
            base.UpdateBounds();
            // Replaces the 9-point form font set in InitializeComponent for the list and the grid
            // only.
            lstVitalList.Font = new Font("宋体", 10.5F);
            dgvVitalData.Font = new Font("宋体", 10.5F);
            base.Icon = Properties.Resources.VitalSignsIcon;
        }

        /// <summary>
        /// 病人信息改变处理
        /// </summary>
        protected override void OnPatientInfoChanged()
        {
            // 窗体是否存在
            if (this.Pane == null || this.Pane.IsDisposed)
            {
                return;
            }
            // 当前窗体激活时刷新
            if (this.Pane.ActiveContent == this)
            {
                // Refreshes only while this panel is the active content of its pane; otherwise
                // OnActiveContentChanged refreshes later, on activation, if PatientInfoUpdated or
                // VisitInfoUpdated is set.
                this.OnRefreshView();
            }
        }

        /// <summary>
        /// 就诊信息改变处理
        /// </summary>
        protected override void OnVisitInfoChanged()
        {
            // 窗体是否存在
            if (this.Pane == null || this.Pane.IsDisposed)
            {
                return;
            }
            // 当前窗体激活时刷新
            if (this.Pane.ActiveContent == this)
            {
                // Same deferred refresh as OnPatientInfoChanged, for a change of visit.
                this.OnRefreshView();
            }
        }

        /// <summary>
        /// 激活状态改变处理
        /// </summary>
        /// <remarks>
        /// 窗体得到激活时病人信息或就诊信息是否变更的判断处理
        /// </remarks>
        protected override void OnActiveContentChanged()
        {
            // 窗体是否存在
            if (this.Pane == null || this.Pane.IsDisposed)
            {
                return;
            }
            // 是否当前窗体激活
            if (this.Pane.ActiveContent != this)
            {
                return;
            }
            // 病人信息或就诊信息是否变更
            if (this.PatientInfoUpdated || this.VisitInfoUpdated)
            {
                // 当前窗体刷新
                this.OnRefreshView();
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing">是否释放托管资源</param>
        protected override void Dispose(bool disposing)
        {
            // components stays null if the form was never loaded, since it is only created in
            // InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region public override  methods

        /// <summary>
        /// 当前窗体显示更新
        /// </summary>
        /// <remarks>
        /// 1、刷新窗体所有UI控件
        /// 2、刷新病人信息或就诊信息是否变更的判断标识
        /// </remarks>
        public override void OnRefreshView()
        {
            // Returns before touching anything when the form has not been loaded, because the
            // controls exist only after OnLoad.
            if (this.dgvVitalData == null)
            {
                return;
            }

            // 刷新病人信息或就诊信息是否变更的判断标识
            base.OnRefreshView();
            // 清空生命体征列表
            this.dgvVitalData.Rows.Clear();
            // Clearing the list box discards the day groups that the loop below rebuilds from
            // scratch.
            this.lstVitalList.Items.Clear();
            // Repaints the emptied controls now, before the query below runs.
            this.Update();
            // 查看控件是否存在
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }
            // 判断病人信息
            if (SystemParam.Instance.PatientInfo == null || SystemParam.Instance.VisitInfo == null)
            {
                return;
            }
            // Every exit after this point resets the cursor to Default first.
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            // 查询生命体征记录
            string strPatientID = SystemParam.Instance.PatientInfo.ID;
            string strVisitID = SystemParam.Instance.VisitInfo.ID;
            List<VitalSignsInfo> listVitalSigns = null;
            short shtRet = DataAccess.GetVitalSignsList(strPatientID, strVisitID,
                ref listVitalSigns);

            // Return codes 0 and 2 both take the display path; any other code shows a failure
            // message.
            switch (shtRet)
            {
                case 0:
                case 2:
                    {
                        // No records leaves both controls empty.
                        if (listVitalSigns == null || listVitalSigns.Count <= 0)
                        {
                            GlobalMethods.UI.SetCursor(this, Cursors.Default);
                            return;
                        }
                        // The 1900-01-01 start value makes the first record open a new day item.
                        // Only consecutive records merge: records dated A, A, B, A give three
                        // items [A,A], [B], [A], so grouping by day depends on the query returning
                        // records in date order.
                        DateTime dtCurrent = new DateTime(1900, 1, 1);
                        for (int i = 0; i < listVitalSigns.Count; i++)
                        {
                            VitalSignsInfo info = listVitalSigns[i];
                            if (info == null)
                            {
                                // A null record is skipped and leaves dtCurrent unchanged.
                                continue;
                            }
                            // 判断是否新的一天
                            List<VitalSignsInfo> listOneDay = null;
                            // Compares year, month and day only, so records at different times of
                            // one day share an item.
                            if (info.RecordDate.Year == dtCurrent.Year
                                && info.RecordDate.Month == dtCurrent.Month
                                && info.RecordDate.Day == dtCurrent.Day)
                            {
                                // 上时间点记录在一起的
                                int index = lstVitalList.Items.Count - 1;
                                // The last item is the group opened for dtCurrent, because
                                // dtCurrent takes a record's date only after that record has been
                                // placed.
                                object container = lstVitalList.Items[index];
                                listOneDay = container as List<VitalSignsInfo>;
                                listOneDay.Add(info);
                            }
                            else
                            {
                                // 新记录新增一天记录
                                listOneDay = new List<VitalSignsInfo>();
                                listOneDay.Add(info);
                                // The list item is the List<VitalSignsInfo> itself;
                                // lstVitalList_DrawItem renders it as a date and
                                // lstVitalList_SelectedIndexChanged reads it back.
                                lstVitalList.Items.Add(listOneDay);
                            }
                            dtCurrent = info.RecordDate;
                        }

                        // 选中最新时间点的生命体征记录
                        if (lstVitalList.Items.Count > 0)
                        {
                            // Setting SelectedIndex raises SelectedIndexChanged, which fills the
                            // grid for that day.
                            lstVitalList.SelectedIndex = lstVitalList.Items.Count - 1;
                        }
                        GlobalMethods.UI.SetCursor(this, Cursors.Default);
                        break;
                    }
                default:
                    // Brings this panel forward before the failure message is shown.
                    this.DockHandler.Activate();
                    GlobalMethods.UI.SetCursor(this, Cursors.Default);
                    GlobalMethods.MessageBox.Show("查询生命体征记录失败!");
                    break;
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// 导入选中的记录
        /// </summary>
        private void ImportSelectedData(VitalSignsImportOption option)
        {
            // Each selected row is sent to ImportTextData in its own call rather than as one
            // joined string, so the loop order sets the order of the pieces.
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }
            // Nothing is imported without selected rows; this also applies to the record-time and
            // value menu items, which the day selection alone enables.
            if (dgvVitalData.SelectedRows.Count <= 0)
            {
                return;
            }
            this.Update();
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            // One builder is reused for every row and emptied at the start of each pass.
            StringBuilder content = new StringBuilder();
            // 倒遍选中的行数,由于是显示在打印位置,先插入的后显示,所以需要倒遍
            for (int i = dgvVitalData.SelectedRows.Count - 1; i >= 0; i--)
            {
                // The Tag holds the VitalSignsInfo set in lstVitalList_SelectedIndexChanged; rows
                // without one are skipped.
                DataGridViewRow row = dgvVitalData.SelectedRows[i];
                VitalSignsInfo info = row.Tag as VitalSignsInfo;
                if (info == null)
                {
                    continue;
                }
                if (content.Length > 0)
                {
                    content.Remove(0, content.Length);
                }
                if (option == VitalSignsImportOption.TimePoint)
                {
                    // 导入时间点
                    content.Append(info.RecordDate.ToString("yyyy-MM-dd"));
                    // Uses the record's own date and time fields rather than the grid cell, so
                    // rows whose time cell is blank still import a time, in the form yyyy-MM-dd
                    // HH:mm.
                    content.Append(info.TimePoint.ToString(" HH:mm"));
                }
                else if (option == VitalSignsImportOption.Value)
                {
                    // 导入体征值
                    object obj = row.Cells[colItemValue.Index].Value;
                    // A blank or whitespace value skips the row entirely, so nothing is sent for
                    // it.
                    if (obj == null || obj.ToString().Trim() == string.Empty)
                    {
                        continue;
                    }
                    content.Append(obj.ToString());
                }
                else
                {
                    // 导入体征名称和体征值
                    object obj = row.Cells[colItemName.Index].Value;
                    // A row is skipped if its name or its value is blank, while units are
                    // optional; for name N, value 36.5 and units U the text is N：36.5U.
                    if (obj == null || obj.ToString().Trim() == string.Empty)
                    {
                        continue;
                    }
                    content.Append(obj.ToString());
                    obj = row.Cells[colItemValue.Index].Value;
                    if (obj == null || obj.ToString().Trim() == string.Empty)
                    {
                        continue;
                    }
                    content.Append("：");
                    content.Append(obj.ToString());
                    obj = row.Cells[colItemUnits.Index].Value;
                    if (obj != null)
                    {
                        content.Append(obj.ToString());
                    }
                }
                // 非最后导入的记录才添加逗号
                if (i > 0)
                {
                    // The comma goes on every pass except i = 0, the last one sent; with three
                    // selected rows, the passes for i = 2 and i = 1 end in a comma and i = 0 does
                    // not.
                    content.Append("，");
                }

                // 导入文字
                short shtRes = MedDocCtrl.ImportTextData(content.ToString());
                // Any non-zero result stops the loop, so the rows not yet sent are not imported,
                // and no message is shown here.
                if (shtRes != 0)
                {
                    break;
                }
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// 获取导入格式配置信息
        /// </summary>
        private ImportConfigInfo GetImportConfigInfo()
        {
            // A cached configuration is returned without a query; null results are not cached, so
            // later calls query again.
            if (m_ImportConfigInfo != null)
            {
                return m_ImportConfigInfo;
            }
            UserInfo userInfo = SystemParam.Instance.UserInfo;
            if (userInfo == null)
            {
                return null;
            }
            List<ImportConfigInfo> listConfigInfo = null;
            // Queries the configurations saved for the current user under the VITAL import type.
            short sht = DataAccess.GetImportConfigInfo(
                userInfo.ID, "VITAL", ref listConfigInfo);
            if (sht != 0)
            {
                return null;
            }
            if (listConfigInfo == null || listConfigInfo.Count <= 0)
            {
                return null;
            }
            // Only the first configuration returned is used.
            m_ImportConfigInfo = listConfigInfo[0];
            return m_ImportConfigInfo;
        }

        /// <summary>
        /// 设置导入格式
        /// </summary>
        private void ShowImportStyleForm()
        {
            // These tags are the placeholders that ImportByMyStyle replaces, so this list and the
            // replacements there must stay in step.
            List<string> allTags = new List<string>();
            allTags.Add(VITAL_DATE_TIME);
            allTags.Add(VITAL_TIME_POINT);
            allTags.Add(VITAL_ITEM_NAME);
            allTags.Add(VITAL_ITEM_VALUE);
            allTags.Add(VITAL_ITEM_UNITS);
            Dialogs.ImportStyleForm frmStyle =
                    new JalleRix.MedDoc.Dialogs.ImportStyleForm();
            frmStyle.FirstDataFields = null;
            frmStyle.SecondDataFields = allTags;
            frmStyle.Title = "生命体征数据";
            frmStyle.ImportType = "VITAL";
            // Only an OK result drops the cache; cancelling keeps the format already loaded.
            if (frmStyle.ShowDialog() == DialogResult.OK)
            {
                m_ImportConfigInfo = null;// 声明需要重新获取格式
            }
            // Re-activates the panel after the modal dialog closes.
            this.DockHandler.Activate();
        }

        /// <summary>
        /// 按自定义格式导入
        /// </summary>
        private void ImportByMyStyle()
        {
            // Needs a loaded document control, selected rows and a configuration; without a
            // configuration it returns with no message.
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }
            if (dgvVitalData.SelectedRows.Count <= 0)
            {
                return;
            }
            // 获取格式
            ImportConfigInfo configInfo = GetImportConfigInfo();
            if (configInfo == null)
            {
                return;
            }
            // PromaryFormat is the template whose tags are replaced once for each row.
            string strFormat = configInfo.PromaryFormat;
            // 开始生成数据
            StringBuilder content = new StringBuilder();
            // Walks rows top to bottom in grid order, unlike ImportSelectedData, which walks
            // SelectedRows backward; all row results are joined with no separator and imported in
            // one call.
            for (int j = 0; j < dgvVitalData.Rows.Count; j++)
            {
                // Each row starts from an unmodified copy of the template.
                string format = strFormat;
                var row = dgvVitalData.Rows[j];
                if (row == null || !row.Selected)
                {
                    continue;
                }
                var info = row.Tag as VitalSignsInfo;
                if (info == null)
                {
                    continue;
                }
                // 替换记录日期
                if (strFormat.IndexOf(VITAL_DATE_TIME) >= 0)
                {
                    // Tag checks test the unmodified template, and Replace substitutes every
                    // occurrence of a tag.
                    string strDateTime = info.RecordDate.ToString("yyyy-MM-dd");
                    format = format.Replace(VITAL_DATE_TIME, strDateTime);
                }
                // 替换时间点
                string strText = string.Empty;
                if (strFormat.IndexOf(VITAL_TIME_POINT) >= 0)
                {
                    // The time comes from the cell, not the record, so a row whose time matched
                    // the row above has a blank cell and puts an empty string in place of the time
                    // tag.
                    if (row.Cells[colTimePoint.Index].Value != null)
                    {
                        strText = row.Cells[colTimePoint.Index].Value.ToString();
                    }
                    format = format.Replace(VITAL_TIME_POINT, strText);
                }
                // 替换项目名称
                if (strFormat.IndexOf(VITAL_ITEM_NAME) >= 0)
                {
                    strText = string.Empty;
                    if (row.Cells[colItemName.Index].Value != null)
                    {
                        strText = row.Cells[colItemName.Index].Value.ToString();
                    }
                    format = format.Replace(VITAL_ITEM_NAME, strText);
                }
                // 替换数值
                if (strFormat.IndexOf(VITAL_ITEM_VALUE) >= 0)
                {
                    strText = string.Empty;
                    if (row.Cells[colItemValue.Index].Value != null)
                    {
                        strText = row.Cells[colItemValue.Index].Value.ToString();
                    }
                    format = format.Replace(VITAL_ITEM_VALUE, strText);
                }
                // 替换单位
                if (strFormat.IndexOf(VITAL_ITEM_UNITS) >= 0)
                {
                    strText = string.Empty;
                    if (row.Cells[colItemUnits.Index].Value != null)
                    {
                        strText = row.Cells[colItemUnits.Index].Value.ToString();
                    }
                    format = format.Replace(VITAL_ITEM_UNITS, strText);
                }

                // For the template {体征项目} {体征值}{单位}； and a row with cells N, 36.5 and U, this row
                // adds N 36.5U；.
                content.Append(format);
            }

            // An empty string is still sent when no selected row has a record; any non-zero result
            // shows a retry message.
            short sht = MedDocCtrl.ImportTextData(content.ToString());
            if (sht != 0)
            {
                GlobalMethods.MessageBox.Show("数据导入错误，请重试！");
            }
        }

        /// <summary>
        /// 初始化页面控件
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.lstVitalList = new System.Windows.Forms.ListBox();
            this.dgvVitalData = new System.Windows.Forms.DataGridView();
            this.colTimePoint = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colItemName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colItemValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colItemUnits = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuImportRecordTime = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuImportVitalValue = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuImportSelected = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuStyleDefine = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuImportByStyle = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvVitalData)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(2, 2);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.lstVitalList);
            this.splitContainer1.Panel2.Controls.Add(this.dgvVitalData);
            this.splitContainer1.Size = new System.Drawing.Size(800, 279);
            this.splitContainer1.SplitterDistance = 217;
            this.splitContainer1.TabIndex = 0;
            // 
            // lstVitalList
            // 
            this.lstVitalList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstVitalList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.lstVitalList.FormattingEnabled = true;
            this.lstVitalList.HorizontalExtent = 10;
            this.lstVitalList.IntegralHeight = false;
            this.lstVitalList.ItemHeight = 22;
            this.lstVitalList.Location = new System.Drawing.Point(0, 0);
            this.lstVitalList.Name = "lstVitalList";
            this.lstVitalList.ScrollAlwaysVisible = true;
            this.lstVitalList.Size = new System.Drawing.Size(217, 279);
            this.lstVitalList.TabIndex = 1;
            this.lstVitalList.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.lstVitalList_DrawItem);
            this.lstVitalList.SelectedIndexChanged += new System.EventHandler(this.lstVitalList_SelectedIndexChanged);
            this.lstVitalList.SizeChanged += new System.EventHandler(this.lstVitalList_SizeChanged);
            // 
            // dgvVitalData
            // 
            this.dgvVitalData.AllowUserToAddRows = false;
            this.dgvVitalData.AllowUserToResizeRows = false;
            this.dgvVitalData.BackgroundColor = System.Drawing.Color.White;
            this.dgvVitalData.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dgvVitalData.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colTimePoint,
            this.colItemName,
            this.colItemValue,
            this.colItemUnits});
            this.dgvVitalData.ContextMenuStrip = this.contextMenuStrip1;
            this.dgvVitalData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvVitalData.GridColor = System.Drawing.Color.Gainsboro;
            this.dgvVitalData.Location = new System.Drawing.Point(0, 0);
            this.dgvVitalData.MinimumSize = new System.Drawing.Size(200, 20);
            this.dgvVitalData.Name = "dgvVitalData";
            this.dgvVitalData.ReadOnly = true;
            this.dgvVitalData.RowHeadersVisible = false;
            this.dgvVitalData.RowHeadersWidth = 25;
            this.dgvVitalData.RowTemplate.Height = 23;
            this.dgvVitalData.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvVitalData.Size = new System.Drawing.Size(579, 279);
            this.dgvVitalData.TabIndex = 0;
            this.dgvVitalData.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.dgvVitalData_MouseDoubleClick);
            // 
            // colTimePoint
            // 
            this.colTimePoint.HeaderText = "时间点";
            this.colTimePoint.Name = "colTimePoint";
            this.colTimePoint.ReadOnly = true;
            this.colTimePoint.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // colItemName
            // 
            this.colItemName.HeaderText = "体征项目";
            this.colItemName.Name = "colItemName";
            this.colItemName.ReadOnly = true;
            // 
            // colItemValue
            // 
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.colItemValue.DefaultCellStyle = dataGridViewCellStyle1;
            this.colItemValue.HeaderText = "体征值";
            this.colItemValue.Name = "colItemValue";
            this.colItemValue.ReadOnly = true;
            // 
            // colItemUnits
            // 
            this.colItemUnits.HeaderText = "单位";
            this.colItemUnits.Name = "colItemUnits";
            this.colItemUnits.ReadOnly = true;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuImportRecordTime,
            this.mnuImportVitalValue,
            this.mnuImportSelected,
            this.toolStripSeparator1,
            this.mnuImportByStyle,
            this.mnuStyleDefine});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(173, 142);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // mnuImportRecordTime
            // 
            this.mnuImportRecordTime.Name = "mnuImportRecordTime";
            this.mnuImportRecordTime.Size = new System.Drawing.Size(172, 22);
            this.mnuImportRecordTime.Text = "导入记录时间";
            this.mnuImportRecordTime.Click += new System.EventHandler(this.mnuImportRecordTime_Click);
            // 
            // mnuImportVitalValue
            // 
            this.mnuImportVitalValue.Name = "mnuImportVitalValue";
            this.mnuImportVitalValue.Size = new System.Drawing.Size(172, 22);
            this.mnuImportVitalValue.Text = "导入体征值";
            this.mnuImportVitalValue.Click += new System.EventHandler(this.mnuImportVitalValue_Click);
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
            // ImportVitalForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(804, 285);
            this.Controls.Add(this.splitContainer1);
            this.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Name = "ImportVitalForm";
            this.Padding = new System.Windows.Forms.Padding(2, 2, 2, 4);
            this.Text = "导入生命体征";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvVitalData)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region event handlers

        // 生命体征历史列表控件事件处理方法

        private void lstVitalList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs when the refresh selects the last day and when the user picks another day,
            // rebuilding the grid from that day's list each time.
            if (lstVitalList.SelectedItem == null)
            {
                return;
            }
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            dgvVitalData.Rows.Clear();
            List<VitalSignsInfo> listVitalSigns = null;
            listVitalSigns = lstVitalList.SelectedItem as List<VitalSignsInfo>;
            if (listVitalSigns == null || listVitalSigns.Count == 0)
            {
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                return;
            }
            // Rows in a row with the same hour and minute show the time only on the first of them.
            // The comparison ignores the date, and the first row always shows its time.
            DateTime dtTimePoint = DateTime.Now;
            for (int i = 0; i < listVitalSigns.Count; i++)
            {
                VitalSignsInfo info = listVitalSigns[i];
                // Each row keeps its record in Tag, which both import methods read.
                int nRow = dgvVitalData.Rows.Add();
                DataGridViewRow row = dgvVitalData.Rows[nRow];
                row.Tag = info;
                if (i > 0 && info.TimePoint.Hour == dtTimePoint.Hour
                    && info.TimePoint.Minute == dtTimePoint.Minute)
                {
                    row.Cells[colTimePoint.Index].Value = string.Empty;
                }
                else
                {
                    row.Cells[colTimePoint.Index].Value = info.TimePoint.ToString("HH:mm");
                }
                // The previous time is tracked from the record, not the cell, so a run of equal
                // times stays blank after its first row.
                dtTimePoint = info.TimePoint;
                row.Cells[colItemName.Index].Value = info.ItemName;
                float fValue = 0;
                // Numeric values are parsed with the current culture and reprinted, so 36.50 shows
                // as 36.5; text that does not parse as a float is shown unchanged.
                if (float.TryParse(info.ItemValue, out fValue))
                {
                    row.Cells[colItemValue.Index].Value = fValue.ToString();
                }
                else
                {
                    row.Cells[colItemValue.Index].Value = info.ItemValue;
                }
                row.Cells[colItemUnits.Index].Value = info.ItemUnits;
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// 列表绘制
        /// </summary>
        private void lstVitalList_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Indexes outside the item range, such as -1, are ignored.
            if (e.Index < 0 || e.Index >= lstVitalList.Items.Count)
            {
                return;
            }
            e.DrawBackground();
            e.DrawFocusRectangle();
            List<VitalSignsInfo> listDay = null;
            // Each item is one day's list, labelled with the date of its first record.
            listDay = lstVitalList.Items[e.Index] as List<VitalSignsInfo>;
            if (listDay == null || listDay.Count <= 0)
            {
                return;
            }
            string strText = string.Empty;
            VitalSignsInfo info = listDay[0];
            // Today is taken from SysTimeHelper, and a match adds a marker after the date.
            if (!info.RecordDate.Date.Equals(SysTimeHelper.Instance.Now.Date))
            {
                strText = info.RecordDate.ToString("yyyy-MM-dd");
            }
            else
            {
                strText = info.RecordDate.ToString("yyyy-MM-dd(今天)");
            }
            // The brush and string format are created and disposed on each draw.
            SolidBrush sb = new SolidBrush(e.ForeColor);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            sf.FormatFlags = StringFormatFlags.NoWrap;
            e.Graphics.DrawString(strText, e.Font, sb, e.Bounds, sf);
            sb.Dispose();
            sf.Dispose();
        }

        /// <summary>
        /// 列表尺寸改变
        /// </summary>
        private void lstVitalList_SizeChanged(object sender, EventArgs e)
        {
            if (lstVitalList != null && !lstVitalList.IsDisposed)
            {
                // Repaints on resize so the centred date text is redrawn for the new width.
                lstVitalList.Invalidate();
            }
        }

        // 右键菜单事件处理方法
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            // Every item handled here starts hidden or disabled and is switched on from the
            // current state each time the menu opens; the style definition item is not changed and
            // stays available.
            mnuImportByStyle.Visible = false;
            mnuImportByStyle.Enabled = false;
            if (mnuImportSelected.Enabled)
            {
                mnuImportSelected.Enabled = false;
            }
            if (mnuImportVitalValue.Enabled)
            {
                mnuImportVitalValue.Enabled = false;
            }
            if (mnuImportRecordTime.Enabled)
            {
                mnuImportRecordTime.Enabled = false;
            }
            if (dgvVitalData.SelectedRows.Count > 0)
            {
                mnuImportSelected.Enabled = true;
            }
            // The record-time and value items depend on the list selection, not on the grid
            // selection.
            if (lstVitalList.SelectedItem is List<VitalSignsInfo>)
            {
                mnuImportVitalValue.Enabled = true;
                mnuImportRecordTime.Enabled = true;
            }
            // Looks up the custom format on each opening until one is found and cached; without
            // one, the custom import item stays hidden.
            if (GetImportConfigInfo() == null)
            {
                return;
            }
            mnuImportByStyle.Visible = true;
            if (lstVitalList.SelectedItem is List<VitalSignsInfo>)
            {
                mnuImportByStyle.Enabled = true;
            }
        }

        private void mnuImportSelected_Click(object sender, System.EventArgs e)
        {
            ImportSelectedData(VitalSignsImportOption.NameAndValue);
        }

        private void mnuImportVitalValue_Click(object sender, System.EventArgs e)
        {
            ImportSelectedData(VitalSignsImportOption.Value);
        }

        /// <summary>
        /// Imports the date and time of each selected row.
        /// </summary>
        private void mnuImportRecordTime_Click(object sender, System.EventArgs e)
        {
            ImportSelectedData(VitalSignsImportOption.TimePoint);
        }

        private void mnuImportByStyle_Click(object sender, EventArgs e)
        {
            ImportByMyStyle();
        }

        private void dgvVitalData_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A double-click on any data row imports all selected rows as name and value; clicks
            // on the header or on empty space give a negative RowIndex and do nothing.
            DataGridView.HitTestInfo test = this.dgvVitalData.HitTest(e.X, e.Y);
            if (test != null && test.RowIndex >= 0)
            {
                ImportSelectedData(VitalSignsImportOption.NameAndValue);
            }
        }

        private void mnuStyleDefine_Click(object sender, EventArgs e)
        {
            ShowImportStyleForm();
        }

        #endregion
    }
}
