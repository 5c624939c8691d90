/*
 * Shows a patient's visits and their lab tests in a dockable panel, and inserts chosen lab data as
 * text into the document control the panel was built with. OnRefreshView fills the tree from the
 * data layer with one node per visit, filtered by the radio buttons, and each visit's tests as
 * children. Double-clicking a test loads its result rows into the grid and stores the test in the
 * grid's Tag. Every import routine reads that Tag and the grid's selected rows, formats text and
 * passes it to MedDocCtrl.ImportTextData, treating a return of 0 as success. The context menu
 * enables each command from that same state, and the by-style command fills a per-user template
 * that is fetched once and cached until the style dialog is confirmed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using JalleRix.Common;
using JalleRix.DataLayer;
using JalleRix.MedDoc;
using JalleRix.MedDoc.Dialogs;

namespace JalleRix.MedDoc.DockForms
{
    /// <summary>
    /// Dockable lab-data panel. Its controls exist only after OnLoad has run, so methods that can
    /// fire earlier must tolerate null control fields.
    /// </summary>
    internal class ImportTestForm : DockContentBase
    {
        /// <summary>
        /// Placeholder tokens for the test-level template. ShowImportStyleForm offers them to the
        /// style dialog, and ImportByMyStyle replaces each one with the chosen test's number, time,
        /// subject, specimen or joined row text.
        /// </summary>
        private const string TEST_ID = "{检验单号}";
        private const string TEST_TIME = "{检验时间}";
        private const string TEST_TITLE = "{检验主题}";
        private const string TEST_SPECIMEN = "{检验标本}";
        private const string TEST_FIELD_VALUE = "{报告内容}";

        /// <summary>
        /// Placeholder tokens for the per-row template. They are offered as the dialog's second
        /// field list, and GetSingelRowValue replaces each with the matching grid cell of one row.
        /// </summary>
        private const string DETAIL_ORDER = "{序号}";
        private const string DETAIL_NAME = "{项目名称}";
        private const string DETAIL_RESULT = "{结果}";
        private const string DETAIL_UNIT = "{单位}";
        private const string DETAIL_EXCEPTION = "{异常}";
        private const string DETAIL_NORMAL = "{正常参考值}";

        private System.ComponentModel.IContainer components;
        private RadioButton rdbtn_All;
        private RadioButton rdbtn_OP;
        private RadioButton rdbtn_IP;
        private TreeView treeView1;
        private SplitContainer splitContainer1;
        private TextBox txtTestDetails;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem mnuImportLabTestNo;
        private ToolStripMenuItem mnuImportLabTestTime;
        private ToolStripMenuItem mnuImportLabTestName;
        private ToolStripMenuItem mnuImportLabTestSpecimen;
        private ToolStripMenuItem mnuImportSelected;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem mnuImportCombined;
        private DataGridView dataGridView1;
        private DataGridViewTextBoxColumn colItemNo;
        private DataGridViewTextBoxColumn colItemName;
        private DataGridViewTextBoxColumn colItemResult;
        private DataGridViewTextBoxColumn colItemUnits;
        private DataGridViewTextBoxColumn colAbnormal;
        private DataGridViewTextBoxColumn colNormalValue;
        private ToolStripMenuItem mnuStyleDefine;
        private ToolStripMenuItem mnuImportByStyle;
        private ToolStripSeparator toolStripSeparator2;
        /// <summary>
        /// Hidden RichTextBox created on first use by GetCodingCorrectedText and reused for every
        /// later call.
        /// </summary>
        private RichTextBox m_RichTextBox;
        /// <summary>
        /// Cached per-user lab import template. Null means it is not loaded yet;
        /// ShowImportStyleForm resets it to null after the user saves, so the next read reloads it.
        /// </summary>
        private JalleRix.DataLayer.ImportConfigInfo m_ImportConfigInfo = null;

        /// <summary>
        /// Disposes the designer container, which owns the context menu, and then lets the base
        /// class release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls and wires their handlers. The grid's context menu holds
        /// every import command, and all three radio buttons share DisplayOptionChanged. It runs
        /// from OnLoad, not from the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            rdbtn_All = new RadioButton();
            rdbtn_OP = new RadioButton();
            rdbtn_IP = new RadioButton();
            treeView1 = new TreeView();
            splitContainer1 = new SplitContainer();
            txtTestDetails = new TextBox();
            dataGridView1 = new DataGridView();
            colItemNo = new DataGridViewTextBoxColumn();
            colItemName = new DataGridViewTextBoxColumn();
            colItemResult = new DataGridViewTextBoxColumn();
            colItemUnits = new DataGridViewTextBoxColumn();
            colAbnormal = new DataGridViewTextBoxColumn();
            colNormalValue = new DataGridViewTextBoxColumn();
            contextMenuStrip1 = new ContextMenuStrip(components);
            mnuImportLabTestNo = new ToolStripMenuItem();
            mnuImportLabTestTime = new ToolStripMenuItem();
            mnuImportLabTestName = new ToolStripMenuItem();
            mnuImportLabTestSpecimen = new ToolStripMenuItem();
            mnuImportSelected = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            mnuImportCombined = new ToolStripMenuItem();
            toolStripSeparator2 = new ToolStripSeparator();
            mnuStyleDefine = new ToolStripMenuItem();
            mnuImportByStyle = new ToolStripMenuItem();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            ((ISupportInitialize)dataGridView1).BeginInit();
            contextMenuStrip1.SuspendLayout();
            SuspendLayout();
            //
            // rdbtn_All
            //
            rdbtn_All.AutoSize = true;
            rdbtn_All.Checked = true;
            rdbtn_All.Font = new Font("SimSun", 10.5F);
            rdbtn_All.Location = new Point(19, 6);
            rdbtn_All.Margin = new Padding(4, 3, 4, 3);
            rdbtn_All.Name = "rdbtn_All";
            rdbtn_All.Size = new Size(53, 18);
            rdbtn_All.TabIndex = 0;
            rdbtn_All.TabStop = true;
            rdbtn_All.Text = "全部";
            rdbtn_All.UseVisualStyleBackColor = true;
            rdbtn_All.CheckedChanged += new EventHandler(DisplayOptionChanged);
            //
            // rdbtn_OP
            //
            rdbtn_OP.AutoSize = true;
            rdbtn_OP.Font = new Font("SimSun", 10.5F);
            rdbtn_OP.Location = new Point(103, 6);
            rdbtn_OP.Margin = new Padding(4, 3, 4, 3);
            rdbtn_OP.Name = "rdbtn_OP";
            rdbtn_OP.Size = new Size(53, 18);
            rdbtn_OP.TabIndex = 1;
            rdbtn_OP.TabStop = true;
            rdbtn_OP.Text = "门诊";
            rdbtn_OP.UseVisualStyleBackColor = true;
            rdbtn_OP.CheckedChanged += new EventHandler(DisplayOptionChanged);
            //
            // rdbtn_IP
            //
            rdbtn_IP.AutoSize = true;
            rdbtn_IP.Font = new Font("SimSun", 10.5F);
            rdbtn_IP.Location = new Point(184, 6);
            rdbtn_IP.Margin = new Padding(4, 3, 4, 3);
            rdbtn_IP.Name = "rdbtn_IP";
            rdbtn_IP.Size = new Size(53, 18);
            rdbtn_IP.TabIndex = 2;
            rdbtn_IP.TabStop = true;
            rdbtn_IP.Text = "住院";
            rdbtn_IP.UseVisualStyleBackColor = true;
            rdbtn_IP.CheckedChanged += new EventHandler(DisplayOptionChanged);
            //
            // treeView1
            //
            treeView1.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right;
            treeView1.Font = new Font("SimSun", 10.5F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            treeView1.HideSelection = false;
            treeView1.Location = new Point(1, 28);
            treeView1.Margin = new Padding(4, 3, 4, 3);
            treeView1.Name = "treeView1";
            treeView1.Size = new Size(308, 265);
            treeView1.TabIndex = 3;
            treeView1.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(treeView1_NodeMouseDoubleClick);
            //
            // splitContainer1
            //
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.FixedPanel = FixedPanel.Panel1;
            splitContainer1.Location = new Point(2, 2);
            splitContainer1.Name = "splitContainer1";
            //
            // splitContainer1.Panel1
            //
            splitContainer1.Panel1.Controls.Add(treeView1);
            splitContainer1.Panel1.Controls.Add(rdbtn_All);
            splitContainer1.Panel1.Controls.Add(rdbtn_OP);
            splitContainer1.Panel1.Controls.Add(rdbtn_IP);
            //
            // splitContainer1.Panel2
            //
            splitContainer1.Panel2.Controls.Add(txtTestDetails);
            splitContainer1.Panel2.Controls.Add(dataGridView1);
            splitContainer1.Size = new Size(891, 293);
            splitContainer1.SplitterDistance = 310;
            splitContainer1.TabIndex = 7;
            //
            // txtTestDetails
            //
            txtTestDetails.Anchor = ((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right);
            txtTestDetails.BackColor = Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(234)))));
            txtTestDetails.BorderStyle = BorderStyle.None;
            txtTestDetails.Location = new Point(4, 7);
            txtTestDetails.Name = "txtTestDetails";
            txtTestDetails.ReadOnly = true;
            txtTestDetails.Size = new Size(569, 16);
            txtTestDetails.TabIndex = 4;
            //
            // dataGridView1
            //
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.AllowUserToResizeRows = false;
            dataGridView1.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right;
            dataGridView1.BackgroundColor = Color.White;
            dataGridView1.BorderStyle = BorderStyle.Fixed3D;
            dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
                    colItemNo,
                    colItemName,
                    colItemResult,
                    colItemUnits,
                    colAbnormal,
                    colNormalValue});
            dataGridView1.ContextMenuStrip = contextMenuStrip1;
            dataGridView1.Location = new Point(2, 28);
            dataGridView1.Margin = new Padding(4, 3, 4, 3);
            dataGridView1.Name = "dataGridView1";
            dataGridView1.ReadOnly = true;
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.RowTemplate.Height = 23;
            dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridView1.Size = new Size(574, 265);
            dataGridView1.TabIndex = 5;
            dataGridView1.MouseDoubleClick += new MouseEventHandler(dataGridView1_MouseDoubleClick);
            //
            // colItemNo
            //
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleCenter;
            colItemNo.DefaultCellStyle = dataGridViewCellStyle1;
            colItemNo.FillWeight = 66F;
            colItemNo.HeaderText = "序号";
            colItemNo.Name = "colItemNo";
            colItemNo.ReadOnly = true;
            colItemNo.Width = 66;
            //
            // colItemName
            //
            colItemName.FillWeight = 230F;
            colItemName.HeaderText = "项目名称";
            colItemName.Name = "colItemName";
            colItemName.ReadOnly = true;
            colItemName.Width = 230;
            //
            // colItemResult
            //
            colItemResult.FillWeight = 72F;
            colItemResult.HeaderText = "结果";
            colItemResult.Name = "colItemResult";
            colItemResult.ReadOnly = true;
            //
            // colItemUnits
            //
            colItemUnits.FillWeight = 72F;
            colItemUnits.HeaderText = "单位";
            colItemUnits.Name = "colItemUnits";
            colItemUnits.ReadOnly = true;
            colItemUnits.Width = 72;
            //
            // colAbnormal
            //
            colAbnormal.FillWeight = 48F;
            colAbnormal.HeaderText = "异常";
            colAbnormal.Name = "colAbnormal";
            colAbnormal.ReadOnly = true;
            colAbnormal.Width = 48;
            //
            // colNormalValue
            //
            colNormalValue.FillWeight = 150F;
            colNormalValue.HeaderText = "正常参考值";
            colNormalValue.Name = "colNormalValue";
            colNormalValue.ReadOnly = true;
            colNormalValue.Width = 150;
            //
            // contextMenuStrip1
            //
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
                    mnuImportLabTestNo,
                    mnuImportLabTestTime,
                    mnuImportLabTestName,
                    mnuImportLabTestSpecimen,
                    mnuImportSelected,
                    toolStripSeparator1,
                    mnuImportCombined,
                    toolStripSeparator2,
                    mnuImportByStyle,
                    mnuStyleDefine});
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new Size(248, 214);
            contextMenuStrip1.Opening += new CancelEventHandler(contextMenuStrip1_Opening);
            //
            // mnuImportLabTestNo
            //
            mnuImportLabTestNo.Name = "mnuImportLabTestNo";
            mnuImportLabTestNo.Size = new Size(247, 22);
            mnuImportLabTestNo.Text = "导入检验单号";
            mnuImportLabTestNo.Click += new EventHandler(mnuImportLabTestNo_Click);
            //
            // mnuImportLabTestTime
            //
            mnuImportLabTestTime.Name = "mnuImportLabTestTime";
            mnuImportLabTestTime.Size = new Size(247, 22);
            mnuImportLabTestTime.Text = "导入检验时间";
            mnuImportLabTestTime.Click += new EventHandler(mnuImportLabTestTime_Click);
            //
            // mnuImportLabTestName
            //
            mnuImportLabTestName.Name = "mnuImportLabTestName";
            mnuImportLabTestName.Size = new Size(247, 22);
            mnuImportLabTestName.Text = "导入检验主题";
            mnuImportLabTestName.Click += new EventHandler(mnuImportLabTestName_Click);
            //
            // mnuImportLabTestSpecimen
            //
            mnuImportLabTestSpecimen.Name = "mnuImportLabTestSpecimen";
            mnuImportLabTestSpecimen.Size = new Size(247, 22);
            mnuImportLabTestSpecimen.Text = "导入检验标本";
            mnuImportLabTestSpecimen.Click += new EventHandler(mnuImportLabTestSpecimen_Click);
            //
            // mnuImportSelected
            //
            mnuImportSelected.Name = "mnuImportSelected";
            mnuImportSelected.Size = new Size(247, 22);
            mnuImportSelected.Text = "导入选中内容";
            mnuImportSelected.Click += new EventHandler(mnuImportSelected_Click);
            //
            // toolStripSeparator1
            //
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(244, 6);
            //
            // mnuImportCombined
            //
            mnuImportCombined.Name = "mnuImportCombined";
            mnuImportCombined.Size = new Size(247, 22);
            mnuImportCombined.Text = "导入时间+主题+标本+选中内容";
            mnuImportCombined.Click += new EventHandler(mnuImportCombined_Click);
            //
            // toolStripSeparator2
            //
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(244, 6);
            //
            // mnuStyleDefine
            //
            mnuStyleDefine.Name = "mnuStyleDefine";
            mnuStyleDefine.Size = new Size(247, 22);
            mnuStyleDefine.Text = "自定义导入格式...";
            mnuStyleDefine.Click += new EventHandler(mnuStyleDefine_Click);
            //
            // mnuImportByStyle
            //
            mnuImportByStyle.Name = "mnuImportByStyle";
            mnuImportByStyle.Size = new Size(247, 22);
            mnuImportByStyle.Text = "按自定义格式导入";
            mnuImportByStyle.Click += new EventHandler(mnuImportByStyle_Click);
            //
            // ImportTestForm
            //
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            ClientSize = new Size(895, 299);
            Controls.Add(splitContainer1);
            Font = new Font("SimSun", 10.5F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            Margin = new Padding(4, 3, 4, 3);
            Name = "ImportTestForm";
            Padding = new Padding(2, 2, 2, 4);
            StartPosition = FormStartPosition.CenterParent;
            Text = "导入检验数据";
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel1.PerformLayout();
            splitContainer1.Panel2.ResumeLayout(false);
            splitContainer1.Panel2.PerformLayout();
            splitContainer1.ResumeLayout(false);
            ((ISupportInitialize)dataGridView1).EndInit();
            contextMenuStrip1.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Sets docking behaviour only. Closing hides the panel instead of disposing it, so the
        /// cached template and the last loaded test stay in the fields across a close and reopen.
        /// The panel starts auto-hidden at the bottom and can dock to any edge.
        /// </summary>
        public ImportTestForm(MedDocCtrl medDocCtrl)
            : base(medDocCtrl)
        {
            this.HideOnClose = true;
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockBottomAutoHide;
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight
                | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Controls are created here after the base load, which is why OnRefreshView returns
            // early while txtTestDetails is still null.
            InitializeComponent();

            this.UpdateBounds();

            this.Icon = Properties.Resources.ImportLabIcon;
            dataGridView1.Font = new Font("宋体", 10.5F);
        }

        /// <summary>
        /// Rebuilds the visit tree for the current patient and clears the grid and header. It stops
        /// quietly when the document control is gone or no patient or visit is set, and shows a
        /// message when the visit list cannot be loaded.
        /// </summary>
        public override void OnRefreshView()
        {
            if (this.txtTestDetails == null)
            {
                return;
            }

            base.OnRefreshView();

            // Resets the header line to its labels with empty values.
            txtTestDetails.Text = "检验单号：" + "   标本：" + "   申请医生：" + "   报告者：" + "   报告时间：";
            dataGridView1.Rows.Clear();
            treeView1.Nodes.Clear();
            // Repaints the cleared controls before the visit query, which may take a while.
            this.Update();
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
            {
                return;
            }

            // Both patient and visit must be set, because the current visit is used below to pick
            // which node to expand.
            if (SystemParam.Instance.PatientInfo == null || SystemParam.Instance.VisitInfo == null)
            {
                return;
            }
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            List<JalleRix.DataLayer.VisitInfo> arListVisitList = null;
            // Return codes 0 and 2 both take the success path below; any other code shows the load
            // failure message after activating the panel.
            short returnValue = DataAccess.GetPatVisitList(SystemParam.Instance.PatientInfo.ID, out arListVisitList);
            switch (returnValue)
            {
                case 0:
                case 2:
                    if (arListVisitList == null || arListVisitList.Count == 0)
                    {
                        GlobalMethods.UI.SetCursor(this, Cursors.Default);
                        return;
                    }
                    JalleRix.DataLayer.VisitInfo CurrentVisitInfo = SystemParam.Instance.VisitInfo;
                    TreeNode ActiveNode = null;

                    // Each visit that passes the radio-button filter gets its own node through
                    // CreateVisitNodeList. With "All" checked neither filter applies, so every
                    // visit type is shown.
                    for (int i = 0; i < arListVisitList.Count; i++)
                    {
                        JalleRix.DataLayer.VisitInfo visitInfo = arListVisitList[i];
                        //按入院环境筛选
                        if (rdbtn_IP.Checked == true && visitInfo.VisitType != "IP")
                        {
                            continue;
                        }
                        //按门诊环境筛选
                        if (rdbtn_OP.Checked == true && visitInfo.VisitType != "OP")
                        {
                            continue;
                        }

                        // Outpatient tests are looked up by time window. The window ends at the
                        // next list entry's visit time when there is one, and at the current
                        // moment for the last entry. For example, the second-to-last entry of type
                        // OP covers the span up to the last entry's visit time.
                        DateTime dtNextVisitTime = System.DateTime.Now;
                        if (i < (arListVisitList.Count - 1) &&   //存在下一次就诊记录
                            visitInfo.VisitType == "OP")         //必须为门诊
                        {
                            //检验时间判定在两次门诊记录之间，所以要获取下一次门诊的就诊时间，
                            //确定检验记录的查询时间段
                            JalleRix.DataLayer.VisitInfo visitInfo_next = arListVisitList[i + 1];
                            dtNextVisitTime = visitInfo_next.VisitTime;
                        }
                        TreeNode tnTemp = CreateVisitNodeList(visitInfo, dtNextVisitTime);
                        // A visit counts as the current one when the type strings agree and either
                        // the visit ID or the visit time is equal. Only the last match found is
                        // kept, and it is expanded after the loop.
                        if (JalleRix.DataLayer.VisitInfo.GetVisitTypeStr(CurrentVisitInfo) == visitInfo.VisitType)
                        {
                            if (visitInfo.VisitID == CurrentVisitInfo.ID || visitInfo.VisitTime == CurrentVisitInfo.Time)
                            {
                                if (tnTemp != null)
                                {
                                    ActiveNode = tnTemp;
                                }
                            }
                        }
                    }
                    if (ActiveNode != null)
                    {
                        ActiveNode.ExpandAll();
                    }

                    GlobalMethods.UI.SetCursor(this, Cursors.Default);
                    return;

                case DataAccess.RETURN_VALUE_FAILURE:
                default:
                    DockHandler.Activate();
                    GlobalMethods.UI.SetCursor(this, Cursors.Default);
                    GlobalMethods.MessageBox.Show("病人就诊列表加载失败!");
                    return;
            }
        }

        /// <summary>
        /// Refreshes at once only when this panel is the pane's active content. Otherwise
        /// OnActiveContentChanged catches up through PatientInfoUpdated when the panel is shown.
        /// </summary>
        protected override void OnPatientInfoChanged()
        {
            if (Pane == null || Pane.IsDisposed)
            {
                return;
            }
            if (Pane.ActiveContent == this)
            {
                OnRefreshView();
            }
        }
        /// <summary>
        /// Rebuilds the view when the panel becomes active, but only if the patient changed in the
        /// meantime.
        /// </summary>
        protected override void OnActiveContentChanged()
        {
            if (Pane == null || Pane.IsDisposed)
            {
                return;
            }
            if (Pane.ActiveContent == this)
            {
                //如果病人信息发生更改,则重新刷新
                if (PatientInfoUpdated)
                {
                    OnRefreshView();
                }
            }
        }

        /// <summary>
        /// Adds one visit node to the tree, labelled with date, visit type and department, and
        /// fills it with that visit's lab tests. It returns the node, or null when the document
        /// control or patient context is gone or the test query fails. The wait cursor may stay on
        /// after a successful fill; OnRefreshView restores the default cursor after its loop.
        /// </summary>
        private TreeNode CreateVisitNodeList(JalleRix.DataLayer.VisitInfo visitInfo, DateTime dtNextVisitTime)
        {
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
            {
                return null;
            }
            if (SystemParam.Instance.PatientInfo == null || SystemParam.Instance.VisitInfo == null)
            {
                return null;
            }

            TreeNode tnParentNode = new TreeNode();
            tnParentNode.Tag = visitInfo;
            if (visitInfo.VisitType == "IP")
            {
                tnParentNode.Text = string.Format("{0} {1} {2}", visitInfo.VisitTime.ToString("yyyy-MM-dd"), "住院", visitInfo.DeptName);
            }
            else if (visitInfo.VisitType == "OP")
            {
                tnParentNode.Text = string.Format("{0} {1} {2}", visitInfo.VisitTime.ToString("yyyy-MM-dd"), "门诊", visitInfo.DeptName);
            }
            else
            {
                // Types other than IP and OP omit the type word and show only date and department.
                tnParentNode.Text = string.Format("{0} {1}", visitInfo.VisitTime.ToString("yyyy-MM-dd"), visitInfo.DeptName);
            }
            this.treeView1.Nodes.Add(tnParentNode);

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            List<JalleRix.DataLayer.LabTestInfo> arListVisitList = null;
            short returnValue = 0;
            // Outpatient tests are found by patient and time window, and inpatient ones by patient
            // and visit ID, so dtNextVisitTime matters only for OP.
            if (visitInfo.VisitType == "OP")
            {
                returnValue = DataAccess.GetClinicLabTestList(visitInfo.PatientID, visitInfo.VisitTime, dtNextVisitTime,
                    ref arListVisitList);
            }
            else
            {
                returnValue = DataAccess.GetInpLabTestList(visitInfo.PatientID, visitInfo.VisitID, ref arListVisitList);
            }
            switch (returnValue)
            {
                case 0:
                case 2:
                    if (arListVisitList == null || arListVisitList.Count == 0)
                    {
                        GlobalMethods.UI.SetCursor(this, Cursors.Default);
                        return tnParentNode;
                    }

                    // A blue visit node marks a visit that has at least one lab test.
                    tnParentNode.ForeColor = Color.Blue;
                    for (int i = 0; i < arListVisitList.Count; i++)
                    {
                        JalleRix.DataLayer.LabTestInfo labTestInfo = arListVisitList[i];

                        TreeNode tnNode = new TreeNode();
                        tnNode.Tag = labTestInfo;
                        // An empty subject gets a "no subject" label so the node still shows a
                        // readable title after the request date.
                        if (labTestInfo.Subject == string.Empty)
                        {
                            tnNode.Text = labTestInfo.RequestTime.ToString("yyyy-MM-dd") + " 无主题";
                        }
                        else
                        {
                            tnNode.Text = labTestInfo.RequestTime.ToString("yyyy-MM-dd") + " " + labTestInfo.Subject;
                        }
                        tnParentNode.Nodes.Add(tnNode);
                        // A blue test node marks a test whose report time differs from
                        // DefaultTime, meaning a report time is present.
                        if (labTestInfo.ReportTime != labTestInfo.DefaultTime)
                        {
                            tnNode.ForeColor = Color.Blue;
                        }
                    }
                    return tnParentNode;

                case DataAccess.RETURN_VALUE_FAILURE:
                default:
                    GlobalMethods.UI.SetCursor(this, Cursors.Default);
                    return null;
            }
        }

        /// <summary>
        /// CheckedChanged fires for the button losing its check as well as the one gaining it, so
        /// one switch runs OnRefreshView twice.
        /// </summary>
        private void DisplayOptionChanged(object sender, EventArgs e)
        {
            OnRefreshView();
        }

        /// <summary>
        /// Loads the result rows of the double-clicked lab test into the grid and shows its header
        /// line. On a load failure it shows a message and reactivates the panel.
        /// </summary>
        private void treeView1_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            TreeNode treeNode = treeView1.SelectedNode;
            if (treeNode == null)
            {
                return;
            }
            // Visit nodes carry a VisitInfo tag, so this cast yields null for them and
            // double-clicking a visit does nothing.
            JalleRix.DataLayer.LabTestInfo labTestInfo = treeNode.Tag as JalleRix.DataLayer.LabTestInfo;
            if (labTestInfo == null)
            {
                return;
            }

            // The report time stays blank while it still equals DefaultTime; otherwise it is shown
            // to the minute.
            txtTestDetails.Text = "检验单号：" + labTestInfo.TestID +
                                 "   标本：" + labTestInfo.Specimen +
                                 "   申请医生：" + labTestInfo.RequestDoctor +
                                 "   报告者：" + labTestInfo.ReportDoctor +
                                 "   报告时间：" + (labTestInfo.ReportTime == labTestInfo.DefaultTime ? "" : labTestInfo.ReportTime.ToString("yyyy-MM-dd HH:mm"));
            dataGridView1.Rows.Clear();
            dataGridView1.Update();
            // This Tag is the shared state: the context menu and every import method read it to
            // know which test is loaded. It is set before the query, so it holds the test even
            // when no rows come back.
            dataGridView1.Tag = labTestInfo;

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            List<JalleRix.DataLayer.TestResultInfo> arListTestResult = null;
            short returnValue = DataAccess.GetTestResultList(labTestInfo.TestID, ref arListTestResult);
            switch (returnValue)
            {
                case 0:
                case 2:
                    if (arListTestResult == null || arListTestResult.Count == 0)
                    {
                        GlobalMethods.UI.SetCursor(this, Cursors.Default);
                        return;
                    }

                    for (int i = 0; i < arListTestResult.Count; i++)
                    {
                        JalleRix.DataLayer.TestResultInfo testResult = arListTestResult[i];

                        int rowIndex = dataGridView1.Rows.Add();
                        DataGridViewRow row = dataGridView1.Rows[rowIndex];
                        row.Cells[colItemNo.Index].Value = testResult.ItemNo;
                        row.Cells[colItemName.Index].Value = testResult.ItemName;
                        row.Cells[colItemResult.Index].Value = testResult.ItemResult;
                        row.Cells[colAbnormal.Index].Value = testResult.AbnormalIndecator;
                        // Rows flagged with the high or low marker are drawn in red; any other
                        // abnormal text is only shown in its cell.
                        if (testResult.AbnormalIndecator == "高" || testResult.AbnormalIndecator == "低")
                        {
                            row.DefaultCellStyle.ForeColor = Color.Red;
                        }
                        row.Cells[colItemUnits.Index].Value = testResult.ItemUnits;
                        row.Cells[colNormalValue.Index].Value = testResult.ItemRefer;
                    }

                    GlobalMethods.UI.SetCursor(this, Cursors.Default);
                    return;

                case DataAccess.RETURN_VALUE_FAILURE:
                default:
                    GlobalMethods.UI.SetCursor(this, Cursors.Default);
                    GlobalMethods.MessageBox.Show("检验结果列表加载失败!");
                    DockHandler.Activate();
                    return;
            }
        }

        /// <summary>
        /// Returns the text as it reads back from a hidden RichTextBox after being appended. Every
        /// import of subject, specimen or selected rows passes through here, so all of them share
        /// whatever normalisation the RichTextBox applies.
        /// </summary>
        private string GetCodingCorrectedText(string szOriginalText)
        {
            if (m_RichTextBox == null)
            {
                m_RichTextBox = new RichTextBox();
                // Parenting the box to the form puts it in the form's control collection, so it is
                // disposed with the form.
                m_RichTextBox.Parent = this;
                m_RichTextBox.Visible = false;
            }
            m_RichTextBox.Clear();
            m_RichTextBox.AppendText(szOriginalText);
            return m_RichTextBox.Text;
        }

        /// <summary>
        /// Inserts the loaded test's number, wrapped in a labelled pair of parentheses. It returns
        /// false when there is no document control or no loaded test, and otherwise whether
        /// ImportTextData returned 0.
        /// </summary>
        private bool ImportLabTestNo()
        {
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
            {
                return false;
            }

            JalleRix.DataLayer.LabTestInfo labTestInfo = dataGridView1.Tag as JalleRix.DataLayer.LabTestInfo;
            if (labTestInfo == null)
            {
                return false;
            }
            string szTestNoText = "(检验号：" + labTestInfo.TestID + ")";
            return (MedDocCtrl.ImportTextData(szTestNoText) == 0);
        }
        /// <summary>
        /// Inserts the loaded test's time in parentheses and returns whether ImportTextData
        /// returned 0. The combined menu command uses this result to decide whether to continue.
        /// </summary>
        private bool ImportLabTestTime()
        {
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
            {
                return false;
            }

            JalleRix.DataLayer.LabTestInfo labTestInfo = dataGridView1.Tag as JalleRix.DataLayer.LabTestInfo;
            if (labTestInfo == null)
            {
                return false;
            }

            // The report time is used unless CompareTime says it matches DefaultTime, in which
            // case the request time stands in.
            DateTime testTime = labTestInfo.ReportTime;
            if (GlobalMethods.SysTime.CompareTime(testTime, labTestInfo.DefaultTime))
            {
                testTime = labTestInfo.RequestTime;
            }
            int h = testTime.Hour, m = testTime.Minute;
            string strFmt = string.Empty;
            // A time of exactly 00:00 is treated as date-only and prints as "(yyyy-MM-dd)". Any
            // other time, for example 14:05, also appends " 14:05" inside the parentheses.
            if (h == 0 && m == 0)
            {
                strFmt = "(yyyy-MM-dd)";
            }
            else
            {
                strFmt = "(yyyy-MM-dd HH:mm)";
            }
            string szTestTimeText = testTime.ToString(strFmt);
            return (MedDocCtrl.ImportTextData(szTestTimeText) == 0);
        }
        /// <summary>
        /// Inserts the test subject with the report-form word stripped, optionally followed by a
        /// full-width colon. It returns false when the loaded test has no subject.
        /// </summary>
        private bool ImportLabTestName(bool bAppendColon)
        {
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
            {
                return false;
            }

            JalleRix.DataLayer.LabTestInfo labTestInfo = dataGridView1.Tag as JalleRix.DataLayer.LabTestInfo;
            if (labTestInfo == null || string.IsNullOrEmpty(labTestInfo.Subject))
            {
                return false;
            }

            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
            {
                return false;
            }
            // Every occurrence of the report-form word is removed, not just a trailing one.
            string szTestSubject = labTestInfo.Subject.Replace("报告单", "");
            if (bAppendColon == false)
            {
                szTestSubject = GetCodingCorrectedText(szTestSubject);
            }
            else
            {
                szTestSubject = GetCodingCorrectedText(szTestSubject) + "：";
            }
            return (MedDocCtrl.ImportTextData(szTestSubject) == 0);
        }
        /// <summary>
        /// Inserts the specimen wrapped in parentheses, optionally followed by a full-width colon.
        /// Its guard tests the subject field, not the specimen field.
        /// </summary>
        private bool ImportLabTestSpecimen(bool bAppendColon)
        {
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
            {
                return false;
            }

            JalleRix.DataLayer.LabTestInfo labTestInfo = dataGridView1.Tag as JalleRix.DataLayer.LabTestInfo;
            if (labTestInfo == null || string.IsNullOrEmpty(labTestInfo.Subject))
            {
                return false;
            }

            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
            {
                return false;
            }
            string szTestSpecimen = "(" + labTestInfo.Specimen + ")";
            if (bAppendColon == false)
            {
                szTestSpecimen = GetCodingCorrectedText(szTestSpecimen);
            }
            else
            {
                szTestSpecimen = GetCodingCorrectedText(szTestSpecimen) + "：";
            }
            return (MedDocCtrl.ImportTextData(szTestSpecimen) == 0);
        }

        /// <summary>
        /// Inserts each selected grid row as its own text fragment: name, result, units, an arrow
        /// for high or low, and an enumeration comma. It stops at the first insert that fails and
        /// returns true only when the last attempted insert returned 0.
        /// </summary>
        private bool ImportSelectedData()
        {
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
            {
                return false;
            }
            if (dataGridView1.SelectedRows.Count <= 0)
            {
                return false;
            }

            this.Update();
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            StringBuilder strBuilder = new StringBuilder();
            // Characters treated as numeric when deciding whether result and units need a space
            // between them: ASCII digits, the period and full-width digits.
            string tmpHalfNumeric = "0123456789.０１２３４５６７８９";
            short returnValue = 0;
            // Rows are taken from the last index of SelectedRows down to the first, and one
            // StringBuilder is cleared and reused for each row.
            for (int i = dataGridView1.SelectedRows.Count - 1; i >= 0; i--)
            {
                DataGridViewRow row = dataGridView1.SelectedRows[i];
                if (strBuilder.Length > 0)
                {
                    strBuilder.Remove(0, strBuilder.Length);
                }
                object objValue = row.Cells[colItemName.Index].Value;
                if (objValue != null)
                {
                    strBuilder.Append(objValue.ToString());
                }
                
                string strTmpValue = null;
                objValue = row.Cells[colItemResult.Index].Value;
                if (objValue != null)
                {
                    string lastValue = objValue.ToString();
                    if (lastValue.Length > 0)
                    {
                        // Only the last character of the result is kept, to compare with the first
                        // character of the units.
                        strTmpValue = lastValue[lastValue.Length - 1].ToString();
                    }

                    strBuilder.Append(lastValue);
                }

                objValue = row.Cells[colItemUnits.Index].Value;
                if (objValue != null)
                {
                    string nextValue = objValue.ToString();
                    // A space is inserted only when both neighbours are numeric. For example,
                    // result "5.6" with units "10^9/L" gives "5.6 10^9/L", while units "mmol/L"
                    // give "5.6mmol/L".
                    if (nextValue.Length > 0  && strTmpValue != null)
                    {
                        if (tmpHalfNumeric.Contains(strTmpValue))
                        {
                            if (tmpHalfNumeric.Contains(nextValue[0].ToString()))
                            {
                                strBuilder.Append(" ");
                            }
                        }
                    }
                    
                    strBuilder.Append(nextValue);
                }

                // High maps to an up arrow and low to a down arrow. Any other abnormal text,
                // including empty, adds nothing.
                objValue = row.Cells[colAbnormal.Index].Value;
                if (objValue != null && objValue.ToString() == "高")
                {
                    strBuilder.Append("↑");
                }
                else if (objValue != null && objValue.ToString() == "低")
                {
                    strBuilder.Append("↓");
                }
                // The enumeration comma is appended after every row, including the last one.
                strBuilder.Append("、");
                
                // Each row is inserted separately, so an earlier row stays in the document even if
                // a later insert fails.
                returnValue = MedDocCtrl.ImportTextData(GetCodingCorrectedText(strBuilder.ToString()));
                if (returnValue != 0)
                {
                    break;
                }
            }

            GlobalMethods.UI.SetCursor(this, Cursors.Default);
            return (returnValue == 0 ? true : false);
        }

        /// <summary>
        /// Returns the current user's lab import template, loading it on first use and caching it
        /// in m_ImportConfigInfo. It returns null without caching when there is no user or the
        /// query fails, so the next call tries again.
        /// </summary>
        private JalleRix.DataLayer.ImportConfigInfo GetImportConfigInfo()
        {
            if (m_ImportConfigInfo != null)
            {
                return m_ImportConfigInfo;
            }
            UserInfo user = SystemParam.Instance.UserInfo;
            if (user == null)
            {
                return null;
            }
            List<JalleRix.DataLayer.ImportConfigInfo> results = null;
            short returnValue = DataAccess.GetImportConfigInfo(user.ID, "LAB", ref results);
            if (returnValue != 0)
            {
                return null;
            }
            if (results == null)
            {
                return null;
            }
            // The first returned entry is used as the template.
            m_ImportConfigInfo = results[0];
            return m_ImportConfigInfo;
        }

        /// <summary>
        /// Opens the style dialog with the test-level and row-level placeholder lists. When the
        /// user confirms, it drops the cached template so the next import or menu opening reloads
        /// the saved one, then reactivates the panel.
        /// </summary>
        private void ShowImportStyleForm()
        {
            List<string> firstDataSource = new List<string>();
            firstDataSource.Add(TEST_ID);
            firstDataSource.Add(TEST_TIME);
            firstDataSource.Add(TEST_TITLE);
            firstDataSource.Add(TEST_SPECIMEN);
            firstDataSource.Add(TEST_FIELD_VALUE);

            List<string> secendDataSource = new List<string>();
            secendDataSource.Add(DETAIL_ORDER);
            secendDataSource.Add(DETAIL_NAME);
            secendDataSource.Add(DETAIL_RESULT);
            secendDataSource.Add(DETAIL_UNIT);
            secendDataSource.Add(DETAIL_EXCEPTION);
            secendDataSource.Add(DETAIL_NORMAL);

            ImportStyleForm form = new ImportStyleForm();
            form.FirstDataFields = firstDataSource;
            form.SecondDataFields = secendDataSource;
            form.Title = "检验数据";
            form.ImportType = "LAB";
            System.Windows.Forms.DialogResult result = form.ShowDialog();
            if (result == DialogResult.OK)
            {
                m_ImportConfigInfo = null;
            }
            DockHandler.Activate();
        }

        /// <summary>
        /// Fills the user's main template with the loaded test's fields and the selected rows, each
        /// rendered through the row template, then inserts the result as one block. It shows a
        /// message if ImportTextData returns anything but 0.
        /// </summary>
        private void ImportByMyStyle()
        {
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
            {
                return;
            }

            JalleRix.DataLayer.LabTestInfo labTestInfo = dataGridView1.Tag as JalleRix.DataLayer.LabTestInfo;
            if (labTestInfo == null)
            {
                return;
            }
            JalleRix.DataLayer.ImportConfigInfo importConfigInfo = GetImportConfigInfo();
            if (importConfigInfo == null)
            {
                return;
            }

            string szMainFormat = importConfigInfo.PromaryFormat;
            string szSubFormat = importConfigInfo.SecendFormat;

            StringBuilder sbTemp = new StringBuilder();
            // Rows are visited in grid order from top to bottom, and rows whose rendered text is
            // empty are skipped.
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                DataGridViewRow row = dataGridView1.Rows[i];
                if (row != null && row.Selected == true)
                {
                    string row_value = GetSingelRowValue(szSubFormat, row);
                    if (GlobalMethods.AppMisc.IsEmptyString(row_value) == false)
                    {
                        sbTemp.Append(row_value);
                    }
                }
            }

            // Each placeholder is looked for in the original template and, when found, replaced
            // everywhere in the working copy, since Replace substitutes every occurrence.
            string szContent = szMainFormat;
            if (szMainFormat.IndexOf(TEST_FIELD_VALUE) >= 0)
            {
                szContent = szContent.Replace(TEST_FIELD_VALUE, sbTemp.ToString());
            }

            if (szMainFormat.IndexOf(TEST_ID) >= 0)
            {
                szContent = szContent.Replace(TEST_ID, labTestInfo.TestID);
            }

            // This path formats the request time, not the report time, using the same midnight
            // rule as ImportLabTestTime.
            if (szMainFormat.IndexOf(TEST_TIME) >= 0)
            {
                //判断是否只是到日期
                int h = labTestInfo.RequestTime.Hour, m = labTestInfo.RequestTime.Minute;
                string strFmt = string.Empty;
                if (h == 0 && m == 0)
                {
                    strFmt = "(yyyy-MM-dd)";
                }
                else
                {
                    strFmt = "(yyyy-MM-dd HH:mm)";
                }
                string szTestTime10 = labTestInfo.RequestTime.ToString(strFmt);
                szContent = szContent.Replace(TEST_TIME, szTestTime10);
            }

            // The subject loses the report-form word here as in ImportLabTestName, but neither
            // this nor the specimen passes through GetCodingCorrectedText.
            if (szMainFormat.IndexOf(TEST_TITLE) >= 0)
            {
                string szTestSubject = labTestInfo.Subject.Replace("报告单", "");
                szContent = szContent.Replace(TEST_TITLE, szTestSubject);
            }

            if (szMainFormat.IndexOf(TEST_SPECIMEN) >= 0)
            {
                szContent = szContent.Replace(TEST_SPECIMEN, labTestInfo.Specimen);
            }

            short result = MedDocCtrl.ImportTextData(szContent);
            if (result != 0)
            {
                GlobalMethods.MessageBox.Show("导入检验数据失败！");
            }
        }

        /// <summary>
        /// Renders one grid row through the row template. Each placeholder present is replaced by
        /// its cell text, or by an empty string when the cell holds null; a null row gives an empty
        /// string.
        /// </summary>
        private string GetSingelRowValue(string szSubFormat, DataGridViewRow row)
        {
            if (row == null)
            {
                return string.Empty;
            }
            string szKeyValue = string.Empty;

            string szOutValue = szSubFormat;
            if (szSubFormat.IndexOf(DETAIL_ORDER) >= 0)
            {
                if (row.Cells[colItemNo.Index].Value != null)
                {
                    szKeyValue = row.Cells[colItemNo.Index].Value.ToString();
                }
                szOutValue = szOutValue.Replace(DETAIL_ORDER, szKeyValue);
            }

            //项目名称：
            if (szSubFormat.IndexOf(DETAIL_NAME) >= 0)
            {
                szKeyValue = string.Empty;
                if (row.Cells[colItemName.Index].Value != null)
                {
                    szKeyValue = row.Cells[colItemName.Index].Value.ToString();
                }
                szOutValue = szOutValue.Replace(DETAIL_NAME, szKeyValue);
            }

            //结果：
            if (szSubFormat.IndexOf(DETAIL_RESULT) >= 0)
            {
                szKeyValue = string.Empty;
                if (row.Cells[colItemResult.Index].Value != null)
                {
                    szKeyValue = row.Cells[colItemResult.Index].Value.ToString();
                }
                szOutValue = szOutValue.Replace(DETAIL_RESULT, szKeyValue);
            }

            //单位：
            if (szSubFormat.IndexOf(DETAIL_UNIT) >= 0)
            {
                szKeyValue = string.Empty;
                if (row.Cells[colItemUnits.Index].Value != null)
                {
                    szKeyValue = row.Cells[colItemUnits.Index].Value.ToString();
                }
                szOutValue = szOutValue.Replace(DETAIL_UNIT, szKeyValue);
            }

            //异常：
            if (szSubFormat.IndexOf(DETAIL_EXCEPTION) >= 0)
            {
                szKeyValue = string.Empty;
                if (row.Cells[colAbnormal.Index].Value != null)
                {
                    szKeyValue = row.Cells[colAbnormal.Index].Value.ToString();
                }
                // High and low become arrows as in ImportSelectedData; any other abnormal text is
                // inserted verbatim.
                if (szKeyValue == "高")
                {
                    szKeyValue = "↑";
                }
                else if (szKeyValue == "低")
                {
                    szKeyValue = "↓";
                }
                szOutValue = szOutValue.Replace(DETAIL_EXCEPTION, szKeyValue);
            }

            if (szSubFormat.IndexOf(DETAIL_NORMAL) >= 0)
            {
                szKeyValue = string.Empty;
                if (row.Cells[colNormalValue.Index].Value != null)
                {
                    szKeyValue = row.Cells[colNormalValue.Index].Value.ToString();
                }
                szOutValue = szOutValue.Replace(DETAIL_NORMAL, szKeyValue);
            }

            return szOutValue;
        }

        #region 菜单项处理
        /// <summary>
        /// Recomputes the menu from current state each time it opens. Row commands need a selected
        /// row, test commands need a loaded test in the grid Tag, and the by-style command is shown
        /// only when a template loads and enabled only when a test is loaded too.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            mnuImportByStyle.Visible = false;
            mnuImportByStyle.Enabled = false;

            if (mnuImportSelected.Enabled == true)
            {
                mnuImportSelected.Enabled = false;
            }
            if (mnuImportLabTestName.Enabled == true)
            {
                mnuImportLabTestName.Enabled = false;
            }
            if (mnuImportLabTestSpecimen.Enabled == true)
            {
                mnuImportLabTestSpecimen.Enabled = false;
            }
            if (mnuImportLabTestTime.Enabled == true)
            {
                mnuImportLabTestTime.Enabled = false;
            }
            if (mnuImportLabTestNo.Enabled == true)
            {
                mnuImportLabTestNo.Enabled = false;
            }
            if (mnuImportCombined.Enabled == true)
            {
                mnuImportCombined.Enabled = false;
            }
            if (dataGridView1.SelectedRows.Count > 0)
            {
                mnuImportSelected.Enabled = true;
                mnuImportCombined.Enabled = true;
            }
            if (dataGridView1.Tag is JalleRix.DataLayer.LabTestInfo)
            {
                mnuImportLabTestNo.Enabled = true;
                mnuImportLabTestName.Enabled = true;
                mnuImportLabTestSpecimen.Enabled = true;
                mnuImportLabTestTime.Enabled = true;
            }

            // This runs on every opening, but after the first successful load the cached template
            // is returned without a query.
            JalleRix.DataLayer.ImportConfigInfo importConfigInfo = GetImportConfigInfo();
            if (importConfigInfo == null)
            {
                return;
            }
            mnuImportByStyle.Visible = true;
            if (dataGridView1.Tag is JalleRix.DataLayer.LabTestInfo)
            {
                mnuImportByStyle.Enabled = true;
            }
        }

        private void mnuImportLabTestNo_Click(object sender, EventArgs e)
        {
            ImportLabTestNo();
        }

        private void mnuImportLabTestTime_Click(object sender, EventArgs e)
        {
            ImportLabTestTime();
        }

        /// <summary>
        /// The single-field subject command appends a colon; the specimen command below does not.
        /// </summary>
        private void mnuImportLabTestName_Click(object sender, EventArgs e)
        {
            ImportLabTestName(true);
        }

        private void mnuImportLabTestSpecimen_Click(object sender, EventArgs e)
        {
            ImportLabTestSpecimen(false);
        }

        private void mnuImportSelected_Click(object sender, EventArgs e)
        {
            ImportSelectedData();
        }

        /// <summary>
        /// Inserts time, then subject without a colon, specimen with a colon, then the selected
        /// rows, building for example "(date)Subject(Specimen)：row、row、". Only the time insert's
        /// result decides whether the rest runs.
        /// </summary>
        private void mnuImportCombined_Click(object sender, EventArgs e)
        {
            bool bReturn = ImportLabTestTime();
            if (bReturn)
            {
                ImportLabTestName(false);
                ImportLabTestSpecimen(true);
                ImportSelectedData();
            }
        }

        private void mnuImportByStyle_Click(object sender, EventArgs e)
        {
            ImportByMyStyle();
        }

        /// <summary>
        /// The hit test limits the import to double-clicks on a data row; clicks on the header or
        /// on empty grid space are ignored.
        /// </summary>
        private void dataGridView1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            DataGridView.HitTestInfo info = dataGridView1.HitTest(e.X, e.Y);
            if (info != null && info.RowIndex >= 0)
            {
                ImportSelectedData();
            }
        }

        private void mnuStyleDefine_Click(object sender, EventArgs e)
        {
            ShowImportStyleForm();
        }
        #endregion
    }
}
