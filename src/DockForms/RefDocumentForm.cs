/*
 * Shows a dockable panel for browsing a patient's earlier medical records. A patient ID can be
 * typed, chosen from the combo's history, or picked in the in-patient dialog, and each route ends
 * in SearchPatientVisitList. That method loads the visit list and rebuilds the tree with one
 * top-level node per visit. Each visit node's documents are fetched only when the node is first
 * expanded, and double-clicking a document or group node hands it to MedDocCtrl to open. The flag
 * m_bSelectedChangedEventEnabled is cleared around every change the code makes to the combo or
 * checkbox, so those changes do not start a second search.
 */
namespace JalleRix.MedDoc.DockForms
{
    using WeifenLuo.WinFormsUI.Docking;
    using JalleRix.DataLayer;
    using JalleRix.Common;
    using JalleRix.CtrlsLib;
    using JalleRix.CtrlsLib.VirtualTreeView;
    using JalleRix.DataLayer;
    using JalleRix.MedDoc;
    using JalleRix.MedDoc.Document;
    using JalleRix.MedDoc.Dialogs;
    using JalleRix.MedDoc.Properties;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using VisitInfo = JalleRix.DataLayer.VisitInfo;

    /// <summary>
    /// The constructor does not build the controls; OnLoad calls InitializeComponent. Until then
    /// cboPatientID and the other control fields are null, which is why OnRefreshView checks
    /// cboPatientID before doing anything.
    /// </summary>
    internal class RefDocumentForm : DockContentBase
    {
        private IContainer components;
        private GroupBox groupBox1;
        private ComboBox cboPatientID;
        private CheckBox chkShowClinicVisit;
        private FlatButton btnPatientID;
        private FlatButton btnSearchDoc;
        private VirtualTree virtualTree1;
        private Label lblVisitTip;
        /// <summary>
        /// Holds the ID last passed to SearchPatientVisitList, and it is set even when that load
        /// fails. It is null before the first search, and it is reused by the clinic-visit checkbox
        /// and as the preselected patient in the in-patient dialog.
        /// </summary>
        private string m_szCurrentPatientID;
        /// <summary>
        /// Defaults to false, so the combo's SelectedIndexChanged handler and the checkbox's
        /// CheckedChanged handler do nothing until OnRefreshView first sets it. Code that changes
        /// those controls turns it off first and back on afterwards.
        /// </summary>
        private bool m_bSelectedChangedEventEnabled;
        /// <summary>
        /// Created on first use, and keyed by patient ID with a PatInfo as the value. It mirrors
        /// cboPatientID.Items so each patient is added to the combo only once. The shown code only
        /// ever adds entries to it.
        /// </summary>
        private Hashtable m_htPatientInfos;

        /// <summary>
        /// Sets only the default auto-hide dock position on the right and the four edges the panel
        /// may be docked to.
        /// </summary>
        public RefDocumentForm(MedDocCtrl medDocCtrl) : base(medDocCtrl)
        {
            base.ShowHint = DockState.DockRightAutoHide;
            base.DockAreas = DockAreas.DockLeft | DockAreas.DockRight | DockAreas.DockTop | DockAreas.DockBottom;
        }

        /// <summary>
        /// Does nothing when no user is logged in. The dialog is seeded with the user's ID and
        /// department and the current patient. Only an OK result reloads the tree, using the
        /// patient ID the dialog returns.
        /// </summary>
        private void btnPatientID_Click(object sender, EventArgs e)
        {
            if (SystemParam.Instance.UserInfo != null)
            {
                GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
                InPatientListForm form = new InPatientListForm();
                form.UserID = SystemParam.Instance.UserInfo.ID;
                form.DeptCode = SystemParam.Instance.UserInfo.DeptCode;
                form.PatientID = this.m_szCurrentPatientID;
                if (form.ShowDialog() == DialogResult.OK)
                {
                    GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
                    if (base.MedDocCtrl != null)
                    {
                        base.MedDocCtrl.Update();
                    }
                    base.MedDocCtrl.Update();
                    base.DockHandler.Activate();
                    this.SearchPatientVisitList(form.PatientID);
                }
                base.DockHandler.Activate();
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
            }
        }

        /// <summary>
        /// The combo shows items as "ID Name", so only the text before the first space is used as
        /// the ID. For example, "10023 Zhang" searches for "10023", and text with no space is used
        /// whole. Blank text starts no search.
        /// </summary>
        private void btnSearchDoc_Click(object sender, EventArgs e)
        {
            string text = this.cboPatientID.Text.Trim();
            if (!GlobalMethods.AppMisc.IsEmptyString(text))
            {
                int index = text.IndexOf(' ');
                if (index > 0)
                {
                    text = text.Substring(0, index);
                }
                GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
                this.SearchPatientVisitList(text);
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
            }
        }

        /// <summary>
        /// Builds the "ID Name" display text for PatInfo items. btnSearchDoc_Click relies on this
        /// form when it cuts the ID back out.
        /// </summary>
        private void cboPatientID_Format(object sender, ListControlConvertEventArgs e)
        {
            PatInfo listItem = e.ListItem as PatInfo;
            if (listItem != null)
            {
                e.Value = string.Format("{0} {1}", listItem.PatientID, listItem.PatientName);
            }
        }

        /// <summary>
        /// Enter goes through the search button, so typed text is parsed the same way as a click.
        /// </summary>
        private void cboPatientID_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                this.btnSearchDoc.PerformClick();
            }
        }

        /// <summary>
        /// Picking a history entry starts a search at once, unless the code itself is changing the
        /// combo while the flag is off.
        /// </summary>
        private void cboPatientID_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.m_bSelectedChangedEventEnabled)
            {
                this.btnSearchDoc.PerformClick();
            }
        }

        /// <summary>
        /// Saves the new state under the config key that OnRefreshView reads back, then reloads the
        /// current patient. This is needed because CreatePatientVisitList only reads Checked when
        /// it builds the tree, so toggling alone would change nothing on screen.
        /// </summary>
        private void chkShowClinicVisit_CheckedChanged(object sender, EventArgs e)
        {
            if (this.m_bSelectedChangedEventEnabled)
            {
                GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
                SystemConfig.WriteConfigData("PastDocList.ShowClinicDoc", this.chkShowClinicVisit.Checked.ToString());
                this.SearchPatientVisitList(this.m_szCurrentPatientID);
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
            }
        }

        /// <summary>
        /// Disposes the designer component container when called with disposing true, then lets the
        /// base class release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the controls and wires every event handler. It runs from OnLoad, not from the
        /// constructor. The tree's columns are not made here; OnLoad adds them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnPatientID = new JalleRix.CtrlsLib.FlatButton();
            this.btnSearchDoc = new JalleRix.CtrlsLib.FlatButton();
            this.cboPatientID = new System.Windows.Forms.ComboBox();
            this.lblVisitTip = new System.Windows.Forms.Label();
            this.chkShowClinicVisit = new System.Windows.Forms.CheckBox();
            this.virtualTree1 = new JalleRix.CtrlsLib.VirtualTreeView.VirtualTree();
            this.groupBox1.SuspendLayout();
            base.SuspendLayout();
            this.groupBox1.Controls.Add(this.btnPatientID);
            this.groupBox1.Controls.Add(this.btnSearchDoc);
            this.groupBox1.Controls.Add(this.cboPatientID);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox1.Location = new System.Drawing.Point(4, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(0x134, 0x38);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "病历浏览";
            this.btnPatientID.ForeColor = System.Drawing.Color.Blue;
            this.btnPatientID.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnPatientID.Location = new System.Drawing.Point(4, 0x19);
            this.btnPatientID.Name = "btnPatientID";
            this.btnPatientID.Size = new System.Drawing.Size(0x2f, 0x13);
            this.btnPatientID.TabIndex = 0;
            this.btnPatientID.Text = "病人ID";
            this.btnPatientID.ToolTipText = "点击可快捷选择在科病人以及学习病历";
            this.btnPatientID.Click += new System.EventHandler(this.btnPatientID_Click);
            this.btnSearchDoc.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnSearchDoc.Location = new System.Drawing.Point(0x109, 15);
            this.btnSearchDoc.Name = "btnSearchDoc";
            this.btnSearchDoc.Size = new System.Drawing.Size(0x22, 0x22);
            this.btnSearchDoc.TabIndex = 5;
            this.btnSearchDoc.ToolTipText = null;
            this.btnSearchDoc.Click += new System.EventHandler(this.btnSearchDoc_Click);
            this.cboPatientID.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.cboPatientID.Font = new System.Drawing.Font("SimSun", 10.5f);
            this.cboPatientID.FormattingEnabled = true;
            this.cboPatientID.Location = new System.Drawing.Point(0x36, 0x17);
            this.cboPatientID.Name = "cboPatientID";
            this.cboPatientID.Size = new System.Drawing.Size(0xcc, 0x16);
            this.cboPatientID.TabIndex = 1;
            this.cboPatientID.SelectedIndexChanged += new System.EventHandler(this.cboPatientID_SelectedIndexChanged);
            this.cboPatientID.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cboPatientID_KeyDown);
            this.cboPatientID.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.cboPatientID_Format);
            this.lblVisitTip.AutoSize = true;
            this.lblVisitTip.Location = new System.Drawing.Point(8, 0x44);
            this.lblVisitTip.Name = "lblVisitTip";
            this.lblVisitTip.Size = new System.Drawing.Size(0x65, 12);
            this.lblVisitTip.TabIndex = 1;
            this.lblVisitTip.Text = "就诊及病历列表：";
            this.chkShowClinicVisit.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.chkShowClinicVisit.AutoSize = true;
            this.chkShowClinicVisit.Location = new System.Drawing.Point(0xde, 0x42);
            this.chkShowClinicVisit.Name = "chkShowClinicVisit";
            this.chkShowClinicVisit.Size = new System.Drawing.Size(0x60, 0x10);
            this.chkShowClinicVisit.TabIndex = 3;
            this.chkShowClinicVisit.Text = "显示门诊就诊";
            this.chkShowClinicVisit.UseVisualStyleBackColor = true;
            this.chkShowClinicVisit.CheckedChanged += new System.EventHandler(this.chkShowClinicVisit_CheckedChanged);
            this.virtualTree1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.virtualTree1.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            this.virtualTree1.Location = new System.Drawing.Point(4, 0x56);
            this.virtualTree1.Name = "virtualTree1";
            this.virtualTree1.ShowToolTip = false;
            this.virtualTree1.Size = new System.Drawing.Size(0x134, 0x1d5);
            this.virtualTree1.TabIndex = 4;
            this.virtualTree1.Text = "virtualTree1";
            this.virtualTree1.NodeMouseDoubleClick += new VirtualTreeEventHandler(this.VirtualTree_NodeMouseDoubleClick);
            this.virtualTree1.AfterExpand += new VirtualTreeEventHandler(this.VirtualTree_AfterExpand);
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            base.ClientSize = new System.Drawing.Size(0x13c, 0x22f);
            base.Controls.Add(this.virtualTree1);
            base.Controls.Add(this.lblVisitTip);
            base.Controls.Add(this.chkShowClinicVisit);
            base.Controls.Add(this.groupBox1);
            this.Font = new System.Drawing.Font("SimSun", 9f, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0x86);
            base.Name = "RefDocumentForm";
            base.Padding = new System.Windows.Forms.Padding(4);
            this.Text = "以往病历浏览";
            this.groupBox1.ResumeLayout(false);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Returns true only when MedDocCtrl already has a combined document form for this
        /// document's patient and visit, and that form's editor returns 0 when asked to locate the
        /// document. In that case the form is also activated. In every other case it returns false,
        /// and the double-click handler then opens the document itself.
        /// </summary>
        private bool LocateToDocument(MedDocInfo docInfo)
        {
            if (((base.MedDocCtrl == null) || base.MedDocCtrl.IsDisposed) || (docInfo == null))
            {
                return false;
            }
            string patientID = docInfo.PatientID;
            string visitID = docInfo.VisitID;
            IDocumentForm combinDocForm = null;
            combinDocForm = base.MedDocCtrl.GetCombinDocForm(patientID, visitID);
            if (combinDocForm == null)
            {
                return false;
            }
            if (combinDocForm.MedEditor.LocateToDocument(docInfo.DocID) == 0)
            {
                combinDocForm.DockHandler.Activate();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Refreshes only when this panel is the active content of a live pane and at least one of
        /// the user, patient or visit updated flags is set. This avoids reloading on every
        /// activation.
        /// </summary>
        protected override void OnActiveContentChanged()
        {
            if (((base.Pane != null) && !base.Pane.IsDisposed) && ((base.Pane.ActiveContent == this) && ((this.UserInfoUpdated || this.PatientInfoUpdated) || this.VisitInfoUpdated)))
            {
                this.OnRefreshView();
            }
        }

        /// <summary>
        /// The three base columns are title, creation time and creator. Modify time and modifier
        /// columns are added only when DisplayEditHistory is on. The document nodes always carry
        /// four sub-items in that same order.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.InitializeComponent();
            base.UpdateBounds();
            base.Icon = Resources.RefDocIcon;
            this.btnSearchDoc.Image = Resources.SearchPat;
            this.virtualTree1.Columns.Add(new VirtualColumn(" 病历标题", 150));
            this.virtualTree1.Columns.Add(new VirtualColumn("创建时间", 0x58));
            this.virtualTree1.Columns.Add(new VirtualColumn("创建人", 60));
            if (SystemParam.Instance.SystemOption.DisplayEditHistory)
            {
                this.virtualTree1.Columns.Add(new VirtualColumn("修改时间", 0x58));
                this.virtualTree1.Columns.Add(new VirtualColumn("修改人", 60));
            }
        }

        /// <summary>
        /// Puts the global current patient into the combo, adds it to the history once, restores
        /// the clinic-visit checkbox, and reloads the tree. Nothing happens if MedDocCtrl is gone
        /// or no patient is selected.
        /// </summary>
        public override void OnRefreshView()
        {
            PatientInfo patientInfo;
            if (this.cboPatientID == null)
            {
                return;
            }

            base.OnRefreshView();
            if (((base.MedDocCtrl != null) && !base.MedDocCtrl.IsDisposed) && ((patientInfo = SystemParam.Instance.PatientInfo) != null))
            {
                // The flag is turned off so that setting the combo text cannot set off a search
                // through SelectedIndexChanged before the explicit search below.
                this.m_bSelectedChangedEventEnabled = false;
                this.cboPatientID.Text = string.Format("{0} {1}", patientInfo.ID, patientInfo.Name);
                this.cboPatientID.SelectAll();
                this.m_bSelectedChangedEventEnabled = true;
                if (this.m_htPatientInfos == null)
                {
                    this.m_htPatientInfos = new Hashtable();
                }
                // Checked by ID so a patient who was already shown is not added to the combo
                // twice.
                if (!this.m_htPatientInfos.Contains(patientInfo.ID))
                {
                    PatInfo info2 = new PatInfo();
                    info2.PatientID = patientInfo.ID;
                    info2.PatientName = patientInfo.Name;
                    this.m_htPatientInfos.Add(info2.PatientID, info2);
                    this.cboPatientID.Items.Add(info2);
                }
                // The checkbox is restored from config with the flag off. Otherwise CheckedChanged
                // would write the value straight back and search again. The search below runs
                // after the checkbox is restored, so it uses the saved checkbox state.
                this.m_bSelectedChangedEventEnabled = false;
                this.chkShowClinicVisit.Checked = SystemConfig.GetConfigData("PastDocList.ShowClinicDoc", false);
                this.m_bSelectedChangedEventEnabled = true;
                GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
                // Searches by the global patient's ID itself, not by parsing the combo text just
                // written.
                this.SearchPatientVisitList(SystemParam.Instance.PatientInfo.ID);
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
            }
        }

        /// <summary>
        /// Unlike OnActiveContentChanged, this reloads whenever the panel is active, without
        /// checking the updated flags.
        /// </summary>
        protected override void OnSysInfoChanged()
        {
            if (((base.Pane != null) && !base.Pane.IsDisposed) && (base.Pane.ActiveContent == this))
            {
                this.OnRefreshView();
            }
        }

        /// <summary>
        /// The tree is cleared and repainted before the data call, so old visits disappear even if
        /// the load fails. Return codes 0 and 2 both count as success, so the list may still be
        /// null or empty. Any other code shows an error and reactivates the panel.
        /// </summary>
        private void SearchPatientVisitList(string szPatientID)
        {
            this.virtualTree1.SuspendLayout();
            this.virtualTree1.Nodes.Clear();
            this.virtualTree1.PerformLayout();
            base.Update();
            this.m_szCurrentPatientID = szPatientID;
            List<VisitInfo> visitInfos = null;
            switch (DataAccess.GetPatVisitList(szPatientID, out visitInfos))
            {
                case 0:
                case 2:
                    // May add no nodes, because CreatePatientVisitList applies its own checks,
                    // including whether a global patient and visit are set.
                    this.CreatePatientVisitList(visitInfos);
                    if ((visitInfos != null) && (visitInfos.Count > 0))
                    {
                        VisitInfo info = visitInfos[0];
                        if ((info != null) && !GlobalMethods.AppMisc.IsEmptyString(info.PatientID))
                        {
                            // The ID typed in the box may differ from the one the service returns.
                            // The Contains check and the entry both use the returned ID, so an
                            // ID that is already stored is not added again.
                            if (this.m_htPatientInfos == null)
                            {
                                this.m_htPatientInfos = new Hashtable();
                            }
                            if (!this.m_htPatientInfos.Contains(info.PatientID))
                            {
                                PatInfo info2 = new PatInfo();
                                info2.PatientID = info.PatientID;
                                info2.PatientName = info.PatientName;
                                this.m_htPatientInfos.Add(info2.PatientID, info2);
                                this.cboPatientID.Items.Add(info2);
                            }
                            // The flag is off so that rewriting the combo with the returned ID and
                            // name does not start the same search again.
                            this.m_bSelectedChangedEventEnabled = false;
                            this.cboPatientID.Text = string.Format("{0} {1}", info.PatientID, info.PatientName);
                            this.cboPatientID.SelectAll();
                            this.m_bSelectedChangedEventEnabled = true;
                        }
                    }
                    break;

                default:
                    GlobalMethods.MessageBox.Show("病人历次就诊列表加载失败!");
                    base.DockHandler.Activate();
                    break;
            }
        }

        /// <summary>
        /// Adds one node per visit. It returns with nothing added if MedDocCtrl is gone, if the
        /// global PatientInfo or VisitInfo is null, or if the list is empty. Note that the global
        /// check is not about the searched patient.
        /// </summary>
        private void CreatePatientVisitList(List<VisitInfo> lstVisitInfos)
        {
            if ((base.MedDocCtrl == null) || base.MedDocCtrl.IsDisposed)
            {
                return;
            }
            if ((SystemParam.Instance.PatientInfo == null) || (SystemParam.Instance.VisitInfo == null))
            {
                return;
            }
            if ((lstVisitInfos == null) || (lstVisitInfos.Count <= 0))
            {
                return;
            }
            bool showClinicVisit = this.chkShowClinicVisit.Checked;
            this.virtualTree1.SuspendLayout();
            for (int i = 0; i < lstVisitInfos.Count; i++)
            {
                VisitInfo visitInfo = lstVisitInfos[i];
                // Any visit type other than "IP" counts as a clinic visit, and such visits are
                // hidden unless the checkbox is checked.
                bool isClinicVisit = visitInfo.VisitType != "IP";
                if (isClinicVisit && !showClinicVisit)
                {
                    continue;
                }
                StringBuilder builder = new StringBuilder();
                // The node text is the visit date as yyyy-MM-dd, two spaces, the clinic or
                // admission label, two spaces, then the department name. The VisitInfo is stored
                // as the node's Data so it can be read on expansion.
                builder.Append(visitInfo.VisitTime.ToString("yyyy-MM-dd"));
                builder.Append("  ");
                builder.Append(isClinicVisit ? "门诊" : "入院");
                builder.Append("  ");
                builder.Append(visitInfo.DeptName);
                VirtualNode visitNode = new VirtualNode(builder.ToString(), visitInfo);
                visitNode.ForeColor = Color.Blue;
                visitNode.Font = new Font("宋体", 9f, FontStyle.Bold);
                // This placeholder child gives the node an expand button. VirtualTree_AfterExpand
                // looks for this exact text and swaps it for the real document list.
                visitNode.Nodes.Add(new VirtualNode("<空>"));
                visitNode.Image = Resources.ModifyPatInfo;
                this.virtualTree1.Nodes.Add(visitNode);
            }
            this.virtualTree1.PerformLayout();
        }

        /// <summary>
        /// Fetches the visit's documents and groups them. Each document goes under a node for the
        /// host type of its document type, and one such node is made per host DocTypeID through the
        /// local hashtable. Documents whose type or host type is not found in DocTypeCache go under
        /// the unclassified node instead. Group nodes are added to the visit as they are first met,
        /// and the unclassified node is added last and only if it has children.
        /// </summary>
        private void CreateMdsDocList(VirtualNode visitNode)
        {
            VisitInfo data = visitNode.Data as VisitInfo;
            if (data != null)
            {
                MedDocList mdsDocInfos = null;
                if (DataAccess.GetDocInfos(data.PatientID, data.VisitID, data.VisitType, data.VisitTime, null, ref mdsDocInfos) != 0)
                {
                    GlobalMethods.MessageBox.Show("新病历列表下载失败!");
                }
                else if (!((mdsDocInfos == null) || (mdsDocInfos.Count <= 0)))
                {
                    string format = "yyyy-MM-dd HH:mm";
                    // A configured DocTimeFormat replaces the default "yyyy-MM-dd HH:mm" for every
                    // time column.
                    if (!string.IsNullOrEmpty(SystemParam.Instance.SystemOption.DocTimeFormat))
                    {
                        format = SystemParam.Instance.SystemOption.DocTimeFormat;
                    }
                    this.virtualTree1.SuspendLayout();
                    VirtualNode node2 = new VirtualNode("未被归类的病历");
                    node2.Image = Resources.CombinDoc;
                    node2.Expand();
                    Hashtable hashtable = new Hashtable();
                    for (int i = 0; i < mdsDocInfos.Count; i++)
                    {
                        MedDocInfo info2 = mdsDocInfos[i];
                        if (info2 != null)
                        {
                            VirtualNode newNode = new VirtualNode(info2.DocTitle);
                            newNode.Data = info2;
                            VirtualSubItem item = null;
                            // The first time column shows RecordTime when ShowAsRecordTime is set,
                            // and DocTime otherwise.
                            DateTime time = SystemParam.Instance.SystemOption.ShowAsRecordTime ? info2.RecordTime : info2.DocTime;
                            item = new VirtualSubItem(time.ToString(format));
                            newNode.SubItems.Add(item);
                            item = new VirtualSubItem(info2.CreatorName);
                            newNode.SubItems.Add(item);
                            item = new VirtualSubItem(info2.ModifyTime.ToString(format));
                            newNode.SubItems.Add(item);
                            item = new VirtualSubItem(info2.ModifierName);
                            newNode.SubItems.Add(item);
                            List<MedDocInfo> list2 = null;
                            DocTypeInfo docTypeInfo = null;
                            SysCache.DocTypeCache.Instance.GetDocTypeInfo(info2.DocTypeID, ref docTypeInfo);
                            if (docTypeInfo == null)
                            {
                                node2.Nodes.Add(newNode);
                            }
                            else
                            {
                                DocTypeInfo hostDocTypeInfo = null;
                                SysCache.DocTypeCache.Instance.GetDocTypeInfo(docTypeInfo.HostTypeID, ref hostDocTypeInfo);
                                if (hostDocTypeInfo == null)
                                {
                                    node2.Nodes.Add(newNode);
                                }
                                else
                                {
                                    VirtualNode child = null;
                                    // The first document of a host type creates its group node.
                                    // Later documents of the same host type find that node in the
                                    // hashtable and add to the list held in its Data.
                                    if (!hashtable.Contains(hostDocTypeInfo.DocTypeID))
                                    {
                                        child = new VirtualNode();
                                        child.Text = hostDocTypeInfo.DocTypeName;
                                        // Tag keeps the host type name, and the double-click
                                        // handler uses it as the title for the combined document.
                                        child.Tag = hostDocTypeInfo.DocTypeName;
                                        child.ExpandDoubleClick = false;
                                        child.Expand();
                                        child.Image = Resources.CombinDoc;
                                        visitNode.Nodes.Add(child);
                                        list2 = new List<MedDocInfo>();
                                        // This list is the node's Data, and a double-click passes
                                        // it to CombinDocuments. Adding to list2 below therefore
                                        // also adds to the group.
                                        child.Data = list2;
                                        hashtable.Add(hostDocTypeInfo.DocTypeID, child);
                                    }
                                    else
                                    {
                                        child = hashtable[hostDocTypeInfo.DocTypeID] as VirtualNode;
                                        list2 = child.Data as List<MedDocInfo>;
                                    }
                                    child.Nodes.Add(newNode);
                                    if (list2 == null)
                                    {
                                        list2 = new List<MedDocInfo>();
                                    }
                                    list2.Add(info2);
                                }
                            }
                        }
                    }
                    hashtable.Clear();
                    if (node2.Nodes.Count > 0)
                    {
                        visitNode.Nodes.Add(node2);
                    }
                    this.virtualTree1.PerformLayout();
                }
            }
        }

        /// <summary>
        /// Loads the visit's old-format documents into one node. Because VirtualTree_AfterExpand
        /// calls this after CreateMdsDocList, that node appears after the grouped nodes. The time
        /// column here always uses DocTime.
        /// </summary>
        private void CreatePastDocList(VirtualNode visitNode)
        {
            VisitInfo data = visitNode.Data as VisitInfo;
            if (data != null)
            {
                string patientID = data.PatientID;
                string visitID = data.VisitID;
                MedDocList pastDocList = null;
                if (DataAccess.GetPastDocList(patientID, visitID, out pastDocList) != 0)
                {
                    GlobalMethods.MessageBox.Show("以往旧病历列表下载失败!");
                }
                else if (!((pastDocList == null) || (pastDocList.Count <= 0)))
                {
                    string format = "yyyy-MM-dd HH:mm";
                    if (!string.IsNullOrEmpty(SystemParam.Instance.SystemOption.DocTimeFormat))
                    {
                        format = SystemParam.Instance.SystemOption.DocTimeFormat;
                    }
                    this.virtualTree1.SuspendLayout();
                    VirtualNode node2 = new VirtualNode("以往旧病历");
                    node2.Image = Resources.CombinDoc;
                    node2.Expand();
                    for (int i = 0; i < pastDocList.Count; i++)
                    {
                        MedDocInfo info2 = pastDocList[i];
                        if (info2 != null)
                        {
                            VirtualNode newNode = new VirtualNode(info2.DocTitle);
                            newNode.Data = info2;
                            VirtualSubItem item = null;
                            DateTime docTime = info2.DocTime;
                            item = new VirtualSubItem(docTime.ToString(format));
                            newNode.SubItems.Add(item);
                            item = new VirtualSubItem(info2.CreatorName);
                            newNode.SubItems.Add(item);
                            item = new VirtualSubItem(info2.ModifyTime.ToString(format));
                            newNode.SubItems.Add(item);
                            item = new VirtualSubItem(info2.ModifierName);
                            newNode.SubItems.Add(item);
                            node2.Nodes.Add(newNode);
                        }
                    }
                    if (node2.Nodes.Count > 0)
                    {
                        visitNode.Nodes.Add(node2);
                    }
                    this.virtualTree1.PerformLayout();
                }
            }
        }

        /// <summary>
        /// Works only on a top-level visit node whose first child is still the placeholder, so each
        /// visit is loaded once per search. If both lists add nothing, including when a load fails
        /// after its message, a leaf marking no documents is added instead. That leaf's text is not
        /// the placeholder, so expanding the node again does not retry.
        /// </summary>
        private void VirtualTree_AfterExpand(object sender, VirtualTreeEventArgs e)
        {
            if (((e.Node != null) && (e.Node.Level <= 0)) && ((e.Node.Nodes.Count > 0) && (e.Node.Nodes[0].Text == "<空>")))
            {
                GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
                e.Node.Nodes.Clear();
                // Repaints so the placeholder disappears before the slower data calls run.
                this.virtualTree1.Update();
                this.CreateMdsDocList(e.Node);
                this.CreatePastDocList(e.Node);
                if (e.Node.Nodes.Count <= 0)
                {
                    e.Node.Nodes.Add(new VirtualNode("未写过病历"));
                }
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
            }
        }

        /// <summary>
        /// A node holding a MedDocInfo is shown in an open combined form if there is one, and
        /// opened otherwise. A node holding a non-empty document list is merged with
        /// CombinDocuments. Visit nodes hold a VisitInfo, so neither branch runs for them.
        /// </summary>
        private void VirtualTree_NodeMouseDoubleClick(object sender, VirtualTreeEventArgs e)
        {
            if ((e.Node != null) && (e.Type != HitTestType.None))
            {
                MedDocInfo data = e.Node.Data as MedDocInfo;
                if (data != null)
                {
                    GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
                    if (this.LocateToDocument(data))
                    {
                        GlobalMethods.UI.SetCursor(this, Cursors.Default);
                    }
                    else
                    {
                        base.MedDocCtrl.OpenDocument(data);
                        GlobalMethods.UI.SetCursor(this, Cursors.Default);
                    }
                }
                else
                {
                    List<MedDocInfo> list = e.Node.Data as List<MedDocInfo>;
                    if ((list != null) && (list.Count > 0))
                    {
                        GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
                        // Falls back to the node text when no Tag was set. For the group nodes
                        // built here, the Tag and the text are the same host type name.
                        string docTitle = (e.Node.Tag == null) ? e.Node.Text : e.Node.Tag.ToString();
                        base.MedDocCtrl.CombinDocuments(list, 0, docTitle);
                        GlobalMethods.UI.SetCursor(this, Cursors.Default);
                    }
                }
            }
        }

        /// <summary>
        /// An entry in the patient combo, displayed by cboPatientID_Format and indexed by PatientID
        /// in m_htPatientInfos.
        /// </summary>
        private class PatInfo
        {
            public string PatientID;
            public string PatientName;
        }
    }
}
