/*
 * Shows the current patient's visits as a tree, each visit with its exam requests as children, and
 * shows the report of a double-clicked exam in a rich text box. OnRefreshView rebuilds the tree
 * from DataAccess under the all/outpatient/inpatient radio filter and expands the node that
 * matches the current visit. CreateVisitNodeList adds one visit node and fetches that visit's
 * exams. LoadExamReportDetial writes a header line and four titled report sections, then stores
 * the ExamInfo in the report box's Tag, which the context menu and the exam-based import actions
 * read as their shared state. The imports push text into the document through
 * MedDocCtrl.ImportTextData, where a return of 0 counts as success; the style-based import fills
 * placeholder tokens in a per-user format that is cached until the style dialog closes with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

using JalleRix.DataLayer;
using JalleRix.Common;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Dialogs;
using JalleRix.MedDoc.Properties;

namespace JalleRix.MedDoc.DockForms
{
    internal class ImportExamForm : DockContentBase
    {
        /// <summary>
        /// These tokens are offered to the style dialog and replaced in the saved format by
        /// ImportByMyStyle; the first three take values from the exam record and the fourth takes
        /// the current selection in the report box.
        /// </summary>
        private const string EXAM_ID = "{检查单号}";
        private const string EXAM_TIME = "{检查时间}";
        private const string EXAM_TITLE = "{检查主题}";
        private const string EXAM_SELECTED = "{选中内容}";

        /// <summary>
        /// Per-user import style, filled lazily by GetImportConfigInfo. It is reset to null after
        /// the style dialog returns OK, so the next read queries it again.
        /// </summary>
        private ImportConfigInfo m_ImportConfigInfo;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.RichTextBox txtReportDetial;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.RadioButton rdbtn_All;
        private System.Windows.Forms.RadioButton rdbtn_OP;
        private System.Windows.Forms.RadioButton rdbtn_IP;
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.TextBox txtExamDetails;
        private System.Windows.Forms.ContextMenuStrip cmenuExamResult;
        private System.Windows.Forms.ToolStripMenuItem mnuImportSelectedText;
        private System.Windows.Forms.ToolStripMenuItem mnuImportExamName;
        private System.Windows.Forms.ToolStripMenuItem mnuImportExamTime;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem mnuImportCombined;
        private ToolStripMenuItem mnuImportExamNo;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem mnuStyleDefine;
        private ToolStripMenuItem mnuImportByStyle;

        /// <summary>
        /// With HideOnClose set, closing only hides the panel, so the instance and its cached style
        /// survive. It starts auto-hidden at the bottom and may dock only to the four edges.
        /// </summary>
        public ImportExamForm(MedDocCtrl medDocCtrl)
            : base(medDocCtrl)
        {
            this.HideOnClose = true;
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockBottomAutoHide;
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft |
                           WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight |
                           WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop |
                           WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom;
        }

        /// <summary>
        /// Controls are created here rather than in the constructor, so txtExamDetails stays null
        /// until the first load; OnRefreshView checks that null and returns before touching any
        /// control.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.InitializeComponent();
            this.UpdateBounds();

            this.Icon = Resources.ImportExamIcon;
        }

        /// <summary>
        /// Rebuilds at once only when this panel is the active content of a live pane; otherwise
        /// the reload waits for OnActiveContentChanged.
        /// </summary>
        protected override void OnPatientInfoChanged()
        {
            if (this.Pane == null ||
                this.Pane.IsDisposed)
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
            if (this.Pane == null ||
                this.Pane.IsDisposed)
            {
                return;
            }

            // Refreshes on activation only when PatientInfoUpdated is set, so returning to this
            // tab without that flag set keeps the current tree.
            if ( this.Pane.ActiveContent == this &&
                this.PatientInfoUpdated )
            {
                this.OnRefreshView();
            }
        }

        /// <summary>
        /// Clears the header, tree and report, then, given a live MedDocCtrl and a current patient
        /// and visit, lists the patient's visits and builds one node per visit that passes the
        /// radio filter. Early returns leave the view empty.
        /// </summary>
        public override void OnRefreshView()
        {
            if (this.txtExamDetails == null)
            {
                return;
            }

            base.OnRefreshView();

            // Labels with no values stand in the header until an exam is loaded; a real exam's
            // fields are appended to the same labels in LoadExamReportDetial.
            this.txtExamDetails.Text = "检查单号：" +
                                       "   申请医生：" +
                                       "   报告者：" +
                                       "   报告时间：";

            this.treeView1.Nodes.Clear();
            this.txtReportDetial.Clear();
            // Update paints the cleared controls right away, before the data queries below hold
            // the UI thread.
            this.Update();

            if (this.MedDocCtrl == null ||
               this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            if (SystemParam.Instance.PatientInfo == null ||
                SystemParam.Instance.VisitInfo == null)
            {
                return;
            }

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            List<JalleRix.DataLayer.VisitInfo> paraVisitList = null;
            // Result codes 0 and 2 are both taken as success, and the list may still be empty; any
            // other code activates this panel and shows a load error.
            short result = DataAccess.GetPatVisitList(SystemParam.Instance.PatientInfo.ID,
                                                      out paraVisitList);

            switch (result)
            {
                case 0:
                case 2:
                    {
                        if (paraVisitList == null || paraVisitList.Count == 0)
                        {
                            GlobalMethods.UI.SetCursor(this, Cursors.Default);
                            return;
                        }

                        JalleRix.DataLayer.VisitInfo currentVisitInfo = SystemParam.Instance.VisitInfo;

                        TreeNode currentVisitNode = null;
                        for (int i = 0; i < paraVisitList.Count; i++)
                        {
                            JalleRix.DataLayer.VisitInfo visitInfo = paraVisitList[i];

                            // With IP checked only "IP" visits pass, with OP checked only "OP"
                            // visits pass, and with All checked both tests are skipped, so visits
                            // of any type get a node.
                            if (this.rdbtn_IP.Checked)
                            {
                                if (visitInfo.VisitType != "IP")
                                {
                                    continue;
                                }
                            }

                            if (this.rdbtn_OP.Checked)
                            {
                                if (visitInfo.VisitType != "OP")
                                {
                                    continue;
                                }
                            }

                            // Upper bound of an outpatient visit's exam query: the next list
                            // entry's visit time, or the current time for the last entry. The next
                            // entry comes from the unfiltered list, so it can be a visit of either
                            // type.
                            DateTime dtNextVisitTime = DateTime.Now;
                            if (i < paraVisitList.Count - 1 &&
                                visitInfo.VisitType == "OP") // only op have next visit time
                            {
                                JalleRix.DataLayer.VisitInfo nextVisitInfo = paraVisitList[i + 1];
                                dtNextVisitTime = nextVisitInfo.VisitTime;
                            }

                            // The node is built and added to the tree before the checks below, so
                            // every visit that passes the filter is shown; those checks only pick
                            // which node gets expanded.
                            TreeNode visitNode = this.CreateVisitNodeList(visitInfo, dtNextVisitTime);

                            if (JalleRix.DataLayer.VisitInfo.GetVisitTypeStr(currentVisitInfo) != visitInfo.VisitType)
                            {
                                continue;
                            }

                            // A visit is skipped only when both its ID and its time differ from
                            // the current visit, so a match on either one makes it the current
                            // node; if several visits match, the last one wins.
                            if (currentVisitInfo.ID != visitInfo.VisitID && currentVisitInfo.Time != visitInfo.VisitTime)
                            {
                                continue;
                            }

                            if (visitNode != null)
                            {
                                currentVisitNode = visitNode;
                            }
                        }

                        if (currentVisitNode != null)
                        {
                            // Expanding the current visit's node shows its exam children without
                            // the user opening it.
                            currentVisitNode.ExpandAll();
                        }

                        GlobalMethods.UI.SetCursor(this, Cursors.Default);
                        return;
                    }
                default:
                    {
                        this.DockHandler.Activate();
                        GlobalMethods.UI.SetCursor(this, Cursors.Default);
                        GlobalMethods.MessageBox.Show("病人就诊列表加载失败!");
                        return;
                    }
            }
        }

        /// <summary>
        /// Adds a root node for one visit, tagged with its VisitInfo, then loads its exams:
        /// outpatient visits by patient ID and the time window from the caller, all other types by
        /// patient ID and visit ID. It returns null when MedDocCtrl or the current patient or visit
        /// is missing, in which case no node is added, and also when the exam query returns a code
        /// other than 0 or 2, in which case the visit node is already in the tree.
        /// </summary>
        private TreeNode CreateVisitNodeList(JalleRix.DataLayer.VisitInfo visitInfo, DateTime dtNextVisitTime)
        {
            if (this.MedDocCtrl == null ||
               this.MedDocCtrl.IsDisposed)
            {
                return null;
            }

            if (SystemParam.Instance.PatientInfo == null ||
                SystemParam.Instance.VisitInfo == null)
            {
                return null;
            }

            TreeNode visitNode = new TreeNode();
            visitNode.Tag = visitInfo;

            // Node text is the visit date as yyyy-MM-dd, a type label and the department name;
            // visit types other than IP and OP get no label.
            if (visitInfo.VisitType == "IP")
            {
                visitNode.Text = String.Format("{0} {1} {2}", visitInfo.VisitTime.ToString("yyyy-MM-dd"), "住院", visitInfo.DeptName);
            }
            else if (visitInfo.VisitType == "OP")
            {
                visitNode.Text = String.Format("{0} {1} {2}", visitInfo.VisitTime.ToString("yyyy-MM-dd"), "门诊", visitInfo.DeptName);
            }
            else
            {
                visitNode.Text = String.Format("{0} {1}", visitInfo.VisitTime.ToString("yyyy-MM-dd"), visitInfo.DeptName);
            }

            this.treeView1.Nodes.Add(visitNode);

            // The wait cursor is reset on the empty and failure paths here; when exams are found
            // the method returns without resetting it, and OnRefreshView resets it after the loop.
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            List<ExamInfo> paraExamList = null;
            short result = 0;
            if (visitInfo.VisitType == "OP")
            {
                result = DataAccess.GetClinicExamList(visitInfo.PatientID,
                                                      visitInfo.VisitTime,
                                                      dtNextVisitTime,
                                                      out paraExamList);
            }
            else
            {
                result = DataAccess.GetInpExamList(visitInfo.PatientID,
                                                      visitInfo.VisitID,
                                                      out paraExamList);
            }

            switch (result)
            {
                case 0:
                case 2:
                    {
                        if (paraExamList == null || paraExamList.Count == 0)
                        {
                            GlobalMethods.UI.SetCursor(this, Cursors.Default);
                            return visitNode;
                        }

                        // A blue visit node has at least one exam under it.
                        visitNode.ForeColor = Color.Blue;

                        for (int i = 0; i < paraExamList.Count; i++)
                        {
                            ExamInfo paraExamInfo = paraExamList[i];

                            TreeNode tvItemExamTime = new TreeNode();
                            tvItemExamTime.Tag = paraExamInfo;

                            // A subject equal to string.Empty is shown with a fixed placeholder
                            // label; any other value, null included, goes to the else branch,
                            // where concatenation turns null into an empty string.
                            if (paraExamInfo.Subject == string.Empty)
                            {
                                tvItemExamTime.Text = paraExamInfo.RequestTime.ToString("yyyy-MM-dd") + " " + "无主题";
                            }
                            else
                            {
                                tvItemExamTime.Text = paraExamInfo.RequestTime.ToString("yyyy-MM-dd") + " " + paraExamInfo.Subject;
                            }

                            visitNode.Nodes.Add(tvItemExamTime);

                            // ReportTime differing from DefaultTime marks an exam that has a
                            // report; LoadExamReportDetial uses the same test before downloading
                            // one.
                            if (paraExamInfo.ReportTime != paraExamInfo.DefaultTime)
                            {
                                tvItemExamTime.ForeColor = Color.Blue;
                            }
                        }

                        return visitNode;
                    }
                default:
                    {
                        GlobalMethods.UI.SetCursor(this, Cursors.Default);
                        return null;
                    }
            }
        }

        /// <summary>
        /// Fills the header from the exam record and, when a report exists, downloads the report
        /// body and writes it as four sections, each a bold black title followed by blue content
        /// text.
        /// </summary>
        private void LoadExamReportDetial(ExamInfo examInfo)
        {
            if (examInfo == null || GlobalMethods.AppMisc.IsEmptyString(examInfo.ExamID))
            {
                return;
            }

            // The report time is left blank when it equals DefaultTime, the value that marks an
            // exam with no report.
            this.txtExamDetails.Text = "检查单号：" + examInfo.ExamID +
                                       "   申请医生：" + examInfo.RequestDoctor +
                                       "   报告者：" + examInfo.ReportDoctor +
                                       "   报告时间：" + (examInfo.ReportTime == examInfo.DefaultTime ? "" : examInfo.ReportTime.ToString("yyyy-MM-dd HH:mm"));

            this.txtReportDetial.Clear();
            // The Tag is cleared before any early return, so after a reportless or failed load the
            // exam-based imports and menu items find no exam instead of acting on the one shown
            // before.
            this.txtReportDetial.Tag = null;

            // With no report, only the header is shown and the Tag stays null.
            if (examInfo.ReportTime == examInfo.DefaultTime)
            {
                return;
            }

            ExamResultInfo paraReportBody = null;
            short result = DataAccess.GetExamResultInfo(examInfo.ExamID, out paraReportBody);
            // Any nonzero code counts as failure here; unlike the list queries, code 2 is not
            // accepted.
            if (0 != result)
            {
                GlobalMethods.MessageBox.Show("检查报告下载失败!");
                this.DockHandler.Activate();
                return;
            }

            if (paraReportBody == null)
            {
                return;
            }

            // The import actions and the context menu read the exam from this tag. It is cleared with
            // the report text and set again only after a report body has been loaded.
            this.txtReportDetial.Tag = examInfo;

            // Titles use a fixed bold font; content keeps the box's own font face and size in
            // regular style.
            Font fontTitle = new Font("SimSun", 10.5f, FontStyle.Bold);
            Font fontContent = new Font(this.txtReportDetial.Font, FontStyle.Regular);

            // 检查参数
            int startIndex = this.txtReportDetial.TextLength;

            // Each piece follows one pattern: note TextLength, append, select from that index to
            // the new end, then set the font and color. For example, with 40 characters already
            // present and a 5-character title appended, the range 40 to 45 is formatted.
            this.txtReportDetial.AppendText("检查参数：");
            this.txtReportDetial.SelectionStart = startIndex;
            this.txtReportDetial.SelectionLength = this.txtReportDetial.TextLength - startIndex;
            this.txtReportDetial.SelectionFont = fontTitle;
            this.txtReportDetial.SelectionColor = Color.Black;

            startIndex = this.txtReportDetial.TextLength;
            // The leading newline lies inside the content range, so it takes the content font and
            // color.
            this.txtReportDetial.AppendText("\n");
            this.txtReportDetial.AppendText(paraReportBody.Parameters);

            this.txtReportDetial.SelectionStart = startIndex;
            this.txtReportDetial.SelectionLength = this.txtReportDetial.TextLength - startIndex;
            this.txtReportDetial.SelectionFont = fontContent;
            this.txtReportDetial.SelectionColor = Color.Blue;

            // 检查印象

            startIndex = this.txtReportDetial.TextLength;
            // Later titles begin with a newline so each section starts on its own line; that
            // newline is formatted as part of the title.
            this.txtReportDetial.AppendText("\n" + "检查印象：");
            this.txtReportDetial.SelectionStart = startIndex;
            this.txtReportDetial.SelectionLength = this.txtReportDetial.TextLength - startIndex;
            this.txtReportDetial.SelectionFont = fontTitle;
            this.txtReportDetial.SelectionColor = Color.Black;

            startIndex = this.txtReportDetial.TextLength;
            this.txtReportDetial.AppendText("\n");
            this.txtReportDetial.AppendText(paraReportBody.Impression);

            this.txtReportDetial.SelectionStart = startIndex;
            this.txtReportDetial.SelectionLength = this.txtReportDetial.TextLength - startIndex;
            this.txtReportDetial.SelectionFont = fontContent;
            this.txtReportDetial.SelectionColor = Color.Blue;

            // 检查所见

            startIndex = this.txtReportDetial.TextLength;
            this.txtReportDetial.AppendText("\n" + "检查所见：");
            this.txtReportDetial.SelectionStart = startIndex;
            this.txtReportDetial.SelectionLength = this.txtReportDetial.TextLength - startIndex;
            this.txtReportDetial.SelectionFont = fontTitle;
            this.txtReportDetial.SelectionColor = Color.Black;

            startIndex = this.txtReportDetial.TextLength;
            this.txtReportDetial.AppendText("\n");
            this.txtReportDetial.AppendText(paraReportBody.Discription);

            this.txtReportDetial.SelectionStart = startIndex;
            this.txtReportDetial.SelectionLength = this.txtReportDetial.TextLength - startIndex;
            this.txtReportDetial.SelectionFont = fontContent;
            this.txtReportDetial.SelectionColor = Color.Blue;


            // 建议

            startIndex = this.txtReportDetial.TextLength;
            this.txtReportDetial.AppendText("\n" + "建议：");
            this.txtReportDetial.SelectionStart = startIndex;
            this.txtReportDetial.SelectionLength = this.txtReportDetial.TextLength - startIndex;
            this.txtReportDetial.SelectionFont = fontTitle;
            this.txtReportDetial.SelectionColor = Color.Black;

            startIndex = this.txtReportDetial.TextLength;
            this.txtReportDetial.AppendText("\n");
            this.txtReportDetial.AppendText(paraReportBody.Recommendation);

            this.txtReportDetial.SelectionStart = startIndex;
            this.txtReportDetial.SelectionLength = this.txtReportDetial.TextLength - startIndex;
            this.txtReportDetial.SelectionFont = fontContent;
            this.txtReportDetial.SelectionColor = Color.Blue;

            // Collapsing the selection to the start removes the last formatting range; left
            // selected, it would enable the selected-text menu items as if the user had chosen
            // that text.
            this.txtReportDetial.SelectionStart = 0;
            this.txtReportDetial.SelectionLength = 0;
        }

        /// <summary>
        /// Reads SelectedNode rather than e.Node. A visit node's Tag is a VisitInfo, so the cast
        /// yields null and LoadExamReportDetial returns without changing anything.
        /// </summary>
        private void treeView1_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            TreeNode visitTreeNode = this.treeView1.SelectedNode;
            if (visitTreeNode == null)
            {
                return;
            }

            this.LoadExamReportDetial(visitTreeNode.Tag as ExamInfo);
        }

        /// <summary>
        /// CheckedChanged fires on both the button being cleared and the one being checked; acting
        /// only on the checked one gives a single refresh per switch.
        /// </summary>
        private void rdbtn_All_CheckedChanged(object sender, EventArgs e)
        {
            if (this.rdbtn_All.Checked)
            {
                this.OnRefreshView();
            }
        }

        private void rdbtn_OP_CheckedChanged(object sender, EventArgs e)
        {
            if (this.rdbtn_OP.Checked)
            {
                this.OnRefreshView();
            }
        }

        private void rdbtn_IP_CheckedChanged(object sender, EventArgs e)
        {
            if (this.rdbtn_IP.Checked)
            {
                this.OnRefreshView();
            }
        }

        #region ImportData
        /// <summary>
        /// Inserts the exam ID between fixed label text in parentheses; returns true only when
        /// ImportTextData returns 0 and false when no exam is loaded.
        /// </summary>
        private bool ImportExamNo()
        {
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.IsDisposed)
            {
                return false;
            }

            ExamInfo paraExamInfo = this.txtReportDetial.Tag as ExamInfo;
            if (paraExamInfo == null)
            {
                return false;
            }

            string paraData = "(检查号：" + paraExamInfo.ExamID + ")";

            return this.MedDocCtrl.ImportTextData(paraData) == 0;
        }

        private bool ImportExamTime()
        {
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.IsDisposed)
            {
                return false;
            }

            ExamInfo paraExamInfo = this.txtReportDetial.Tag as ExamInfo;
            if (paraExamInfo == null)
            {
                return false;
            }

            // Uses the report time, falling back to the request time when CompareTime matches it
            // against DefaultTime. Parentheses are literal characters in the custom format string,
            // so 14:30 on a day gives the date and 14:30 in parentheses, while exactly midnight
            // gives the date alone.
            DateTime examTime = paraExamInfo.ReportTime;
            if (GlobalMethods.SysTime.CompareTime(examTime, paraExamInfo.DefaultTime))
            {
                examTime = paraExamInfo.RequestTime;
            }
            int hour = examTime.Hour;
            int minute = examTime.Minute;
            string timeFormat = String.Empty;
            if (hour == 0 && minute == 0)
            {
                timeFormat = "(yyyy-MM-dd)";
            }
            else
            {
                timeFormat = "(yyyy-MM-dd HH:mm)";
            }
            string paraData = examTime.ToString(timeFormat);

            return this.MedDocCtrl.ImportTextData(paraData) == 0;
        }

        private bool ImportExamName()
        {
            if (this.MedDocCtrl == null ||
              this.MedDocCtrl.IsDisposed)
            {
                return false;
            }

            ExamInfo paraExamInfo = this.txtReportDetial.Tag as ExamInfo;
            if (paraExamInfo == null)
            {
                return false;
            }

            // The subject is wrapped in fixed text before and after it; an empty subject still
            // inserts the fixed text.
            string paraData = "行" + paraExamInfo.Subject + "检查提示：";

            return this.MedDocCtrl.ImportTextData(paraData) == 0;
        }

        /// <summary>
        /// Unlike the other imports this needs only selected text in the report box, not a loaded
        /// exam, and returns false on an empty selection before checking MedDocCtrl.
        /// </summary>
        private bool ImportSelectedText()
        {
            string paraData = this.txtReportDetial.SelectedText;
            if (GlobalMethods.AppMisc.IsEmptyString(paraData))
            {
                return false;
            }

            if (this.MedDocCtrl == null ||
              this.MedDocCtrl.IsDisposed)
            {
                return false;
            }

            return this.MedDocCtrl.ImportTextData(paraData) == 0;
        }

        /// <summary>
        /// Returns the cached style or queries the current user's styles of type "EXAM" and caches
        /// the first entry. A missing user, a nonzero result or a null list returns null without
        /// caching, so each later call queries again.
        /// </summary>
        private ImportConfigInfo GetImportConfigInfo()
        {
            if (m_ImportConfigInfo != null)
            {
                return m_ImportConfigInfo;
            }

            JalleRix.DataLayer.UserInfo userInfo = SystemParam.Instance.UserInfo;
            if (userInfo == null)
            {
                return null;
            }

            List<ImportConfigInfo> paraListConfigInfo = null;
            short result = DataAccess.GetImportConfigInfo(userInfo.ID, "EXAM", ref paraListConfigInfo);
            if (result != 0)
            {
                return null;
            }
            if (paraListConfigInfo == null)
            {
                return null;
            }

            this.m_ImportConfigInfo = paraListConfigInfo[0];
            return this.m_ImportConfigInfo;
        }

        /// <summary>
        /// The first field list holds the exam tokens and the second the selection token, the same
        /// tokens ImportByMyStyle replaces; an OK result drops the cached style so the saved one is
        /// read on next use.
        /// </summary>
        private void ShowImportStyleForm()
        {
            List<string> paraFirstDataFields = new List<string>();
            paraFirstDataFields.Add(ImportExamForm.EXAM_ID);
            paraFirstDataFields.Add(ImportExamForm.EXAM_TIME);
            paraFirstDataFields.Add(ImportExamForm.EXAM_TITLE);

            List<string> paraSecondDataFields = new List<string>();
            paraSecondDataFields.Add(ImportExamForm.EXAM_SELECTED);

            ImportStyleForm paraStyleForm = new ImportStyleForm();
            paraStyleForm.FirstDataFields = paraFirstDataFields;
            paraStyleForm.SecondDataFields = paraSecondDataFields;
            paraStyleForm.ImportType = "EXAM";
            paraStyleForm.Title = "检查结果数据";
            if (paraStyleForm.ShowDialog() == DialogResult.OK)
            {
                this.m_ImportConfigInfo = null;
            }

            this.DockHandler.Activate();
        }

        /// <summary>
        /// Builds text from the user's format by replacing each token found in it, then inserts it
        /// into the document. Presence is tested on the original format while Replace runs on the
        /// working copy and swaps every occurrence. The time token uses the request time, not the
        /// report time that ImportExamTime prefers: a request at 08:15 gives the date and 08:15,
        /// one at midnight the date alone.
        /// </summary>
        private void ImportByMyStyle()
        {
            if (this.MedDocCtrl == null ||
               this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            ExamInfo paraExamInfo = this.txtReportDetial.Tag as ExamInfo;
            if (paraExamInfo == null)
            {
                return;
            }

            ImportConfigInfo paraImportConfigInfo = this.GetImportConfigInfo();
            if (paraImportConfigInfo == null)
            {
                return;
            }


            string paraPrimaryFormat = paraImportConfigInfo.PromaryFormat;
            string paraFormatData = paraPrimaryFormat;

            if (paraPrimaryFormat.IndexOf(ImportExamForm.EXAM_ID) >= 0)
            {
                paraFormatData = paraFormatData.Replace(ImportExamForm.EXAM_ID, paraExamInfo.ExamID);
            }

            if (paraPrimaryFormat.IndexOf(ImportExamForm.EXAM_TIME) >= 0)
            {
                int hour = paraExamInfo.RequestTime.Hour;
                int minute = paraExamInfo.RequestTime.Minute;
                string timeFormat = String.Empty;
                if (hour == 0 && minute == 0)
                {
                    timeFormat = "yyyy-MM-dd";
                }
                else
                {
                    timeFormat = "yyyy-MM-dd HH:mm";
                }
                paraFormatData = paraFormatData.Replace(ImportExamForm.EXAM_TIME, paraExamInfo.RequestTime.ToString(timeFormat));
            }

            if (paraPrimaryFormat.IndexOf(ImportExamForm.EXAM_TITLE) >= 0)
            {
                paraFormatData = paraFormatData.Replace(ImportExamForm.EXAM_TITLE, paraExamInfo.Subject);
            }

            if (paraPrimaryFormat.IndexOf(ImportExamForm.EXAM_SELECTED) >= 0)
            {
                paraFormatData = paraFormatData.Replace(ImportExamForm.EXAM_SELECTED, this.txtReportDetial.SelectedText);
            }


            // Only this import reports failure to the user; the other imports return a bool that
            // the menu handlers ignore.
            short result = this.MedDocCtrl.ImportTextData(paraFormatData);
            if (result != 0)
            {
                GlobalMethods.MessageBox.Show("数据导入错误，请重试！");
            }
        }

        #endregion


        #region Context Menu Event
        /// <summary>
        /// Every import item is first disabled, then re-enabled by state: a non-empty selection
        /// enables the selected-text and combined items, and a loaded exam in the Tag enables the
        /// number, subject and time items. The style import item is shown only when a style exists
        /// and enabled only with a loaded exam; the style-define item is never changed, so it is
        /// always available. While no style is found, each opening queries again.
        /// </summary>
        private void cmenuExamResult_Opening(object sender, CancelEventArgs e)
        {
            this.mnuImportByStyle.Visible = false;
            this.mnuImportByStyle.Enabled = false;

            if (this.mnuImportExamNo.Enabled)
            {
                this.mnuImportExamNo.Enabled = false;
            }
            if (this.mnuImportExamName.Enabled)
            {
                this.mnuImportExamName.Enabled = false;
            }
            if (this.mnuImportExamTime.Enabled)
            {
                this.mnuImportExamTime.Enabled = false;
            }
            if (this.mnuImportSelectedText.Enabled)
            {
                this.mnuImportSelectedText.Enabled = false;
            }
            if (this.mnuImportCombined.Enabled)
            {
                this.mnuImportCombined.Enabled = false;
            }
            if (this.mnuImportByStyle.Enabled)
            {
                this.mnuImportByStyle.Enabled = false;
            }

            if (this.txtReportDetial.SelectedText != String.Empty)
            {
                this.mnuImportSelectedText.Enabled = true;
                this.mnuImportCombined.Enabled = true;
            }

            if (this.txtReportDetial.Tag is ExamInfo)
            {
                mnuImportExamNo.Enabled = true;
                mnuImportExamName.Enabled = true;
                mnuImportExamTime.Enabled = true;
            }

            ImportConfigInfo paraImportConfigInfo = this.GetImportConfigInfo();
            if (paraImportConfigInfo == null)
            {
                return;
            }

            this.mnuImportByStyle.Visible = true;

            if (this.txtReportDetial.Tag is ExamInfo)
            {
                this.mnuImportByStyle.Enabled = true;
            }
        }

        private void mnuImportExamNo_Click(object sender, EventArgs e)
        {
            this.ImportExamNo();
        }

        private void mnuImportExamTime_Click(object sender, EventArgs e)
        {
            this.ImportExamTime();
        }

        private void mnuImportExamName_Click(object sender, EventArgs e)
        {
            this.ImportExamName();
        }

        private void mnuImportSelectedText_Click(object sender, EventArgs e)
        {
            this.ImportSelectedText();
        }

        /// <summary>
        /// Inserts time, subject and selection in that order. Only a failed time import stops the
        /// sequence, which also covers a missing exam, since this item is enabled by a selection
        /// alone; failures of the two later imports are ignored.
        /// </summary>
        private void mnuImportCombined_Click(object sender, EventArgs e)
        {
            if (!this.ImportExamTime())
            {
                return;
            }

            this.ImportExamName();
            this.ImportSelectedText();
        }

        private void mnuImportByStyle_Click(object sender, EventArgs e)
        {
            this.ImportByMyStyle();
        }

        private void mnuStyleDefine_Click(object sender, EventArgs e)
        {
            this.ShowImportStyleForm();
        }
        #endregion

        /// <summary>
        /// The components container owns the context menu created in InitializeComponent, so
        /// disposing it releases that menu too.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.txtReportDetial = new System.Windows.Forms.RichTextBox();
            this.cmenuExamResult = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuImportExamNo = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuImportExamTime = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuImportExamName = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuImportSelectedText = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuImportCombined = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuStyleDefine = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuImportByStyle = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.rdbtn_All = new System.Windows.Forms.RadioButton();
            this.rdbtn_OP = new System.Windows.Forms.RadioButton();
            this.rdbtn_IP = new System.Windows.Forms.RadioButton();
            this.txtExamDetails = new System.Windows.Forms.TextBox();
            this.cmenuExamResult.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtReportDetial
            // 
            this.txtReportDetial.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtReportDetial.ContextMenuStrip = this.cmenuExamResult;
            this.txtReportDetial.DetectUrls = false;
            this.txtReportDetial.Font = new System.Drawing.Font("SimSun", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txtReportDetial.HideSelection = false;
            this.txtReportDetial.Location = new System.Drawing.Point(3, 29);
            this.txtReportDetial.Name = "txtReportDetial";
            this.txtReportDetial.Size = new System.Drawing.Size(605, 283);
            this.txtReportDetial.TabIndex = 5;
            this.txtReportDetial.Text = "";
            // 
            // cmenuExamResult
            // 
            this.cmenuExamResult.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuImportExamNo,
            this.mnuImportExamTime,
            this.mnuImportExamName,
            this.mnuImportSelectedText,
            this.toolStripSeparator1,
            this.mnuImportCombined,
            this.toolStripSeparator2,
            this.mnuImportByStyle,
            this.mnuStyleDefine});
            this.cmenuExamResult.Name = "cmenuExamResult";
            this.cmenuExamResult.Size = new System.Drawing.Size(215, 192);
            this.cmenuExamResult.Opening += new System.ComponentModel.CancelEventHandler(this.cmenuExamResult_Opening);
            // 
            // mnuImportExamNo
            // 
            this.mnuImportExamNo.Name = "mnuImportExamNo";
            this.mnuImportExamNo.Size = new System.Drawing.Size(214, 22);
            this.mnuImportExamNo.Text = "导入检查单号";
            this.mnuImportExamNo.Click += new System.EventHandler(this.mnuImportExamNo_Click);
            // 
            // mnuImportExamTime
            // 
            this.mnuImportExamTime.Name = "mnuImportExamTime";
            this.mnuImportExamTime.Size = new System.Drawing.Size(214, 22);
            this.mnuImportExamTime.Text = "导入检查时间";
            this.mnuImportExamTime.Click += new System.EventHandler(this.mnuImportExamTime_Click);
            // 
            // mnuImportExamName
            // 
            this.mnuImportExamName.Name = "mnuImportExamName";
            this.mnuImportExamName.Size = new System.Drawing.Size(214, 22);
            this.mnuImportExamName.Text = "导入检查主题";
            this.mnuImportExamName.Click += new System.EventHandler(this.mnuImportExamName_Click);
            // 
            // mnuImportSelectedText
            // 
            this.mnuImportSelectedText.Name = "mnuImportSelectedText";
            this.mnuImportSelectedText.Size = new System.Drawing.Size(214, 22);
            this.mnuImportSelectedText.Text = "导入选中内容";
            this.mnuImportSelectedText.Click += new System.EventHandler(this.mnuImportSelectedText_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(211, 6);
            // 
            // mnuImportCombined
            // 
            this.mnuImportCombined.Name = "mnuImportCombined";
            this.mnuImportCombined.Size = new System.Drawing.Size(214, 22);
            this.mnuImportCombined.Text = "导入时间+主题+选中内容";
            this.mnuImportCombined.Click += new System.EventHandler(this.mnuImportCombined_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(211, 6);
            // 
            // mnuStyleDefine
            // 
            this.mnuStyleDefine.Name = "mnuStyleDefine";
            this.mnuStyleDefine.Size = new System.Drawing.Size(214, 22);
            this.mnuStyleDefine.Text = "自定义导入格式...";
            this.mnuStyleDefine.Click += new System.EventHandler(this.mnuStyleDefine_Click);
            // 
            // mnuImportByStyle
            // 
            this.mnuImportByStyle.Name = "mnuImportByStyle";
            this.mnuImportByStyle.Size = new System.Drawing.Size(214, 22);
            this.mnuImportByStyle.Text = "按自定义格式导入";
            this.mnuImportByStyle.Click += new System.EventHandler(this.mnuImportByStyle_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(2, 2);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.treeView1);
            this.splitContainer1.Panel1.Controls.Add(this.rdbtn_All);
            this.splitContainer1.Panel1.Controls.Add(this.rdbtn_OP);
            this.splitContainer1.Panel1.Controls.Add(this.rdbtn_IP);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.txtExamDetails);
            this.splitContainer1.Panel2.Controls.Add(this.txtReportDetial);
            this.splitContainer1.Size = new System.Drawing.Size(908, 312);
            this.splitContainer1.SplitterDistance = 293;
            this.splitContainer1.TabIndex = 8;
            // 
            // treeView1
            // 
            this.treeView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeView1.Font = new System.Drawing.Font("SimSun", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.treeView1.HideSelection = false;
            this.treeView1.Location = new System.Drawing.Point(0, 29);
            this.treeView1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(291, 283);
            this.treeView1.TabIndex = 3;
            this.treeView1.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView1_NodeMouseDoubleClick);
            // 
            // rdbtn_All
            // 
            this.rdbtn_All.AutoSize = true;
            this.rdbtn_All.Checked = true;
            this.rdbtn_All.Font = new System.Drawing.Font("SimSun", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.rdbtn_All.Location = new System.Drawing.Point(21, 7);
            this.rdbtn_All.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.rdbtn_All.Name = "rdbtn_All";
            this.rdbtn_All.Size = new System.Drawing.Size(53, 18);
            this.rdbtn_All.TabIndex = 0;
            this.rdbtn_All.TabStop = true;
            this.rdbtn_All.Text = "全部";
            this.rdbtn_All.UseVisualStyleBackColor = true;
            this.rdbtn_All.CheckedChanged += new System.EventHandler(this.rdbtn_All_CheckedChanged);
            // 
            // rdbtn_OP
            // 
            this.rdbtn_OP.AutoSize = true;
            this.rdbtn_OP.Font = new System.Drawing.Font("SimSun", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.rdbtn_OP.Location = new System.Drawing.Point(98, 7);
            this.rdbtn_OP.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.rdbtn_OP.Name = "rdbtn_OP";
            this.rdbtn_OP.Size = new System.Drawing.Size(53, 18);
            this.rdbtn_OP.TabIndex = 1;
            this.rdbtn_OP.TabStop = true;
            this.rdbtn_OP.Text = "门诊";
            this.rdbtn_OP.UseVisualStyleBackColor = true;
            this.rdbtn_OP.CheckedChanged += new System.EventHandler(this.rdbtn_OP_CheckedChanged);
            // 
            // rdbtn_IP
            // 
            this.rdbtn_IP.AutoSize = true;
            this.rdbtn_IP.Font = new System.Drawing.Font("SimSun", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.rdbtn_IP.Location = new System.Drawing.Point(176, 7);
            this.rdbtn_IP.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.rdbtn_IP.Name = "rdbtn_IP";
            this.rdbtn_IP.Size = new System.Drawing.Size(53, 18);
            this.rdbtn_IP.TabIndex = 2;
            this.rdbtn_IP.TabStop = true;
            this.rdbtn_IP.Text = "住院";
            this.rdbtn_IP.UseVisualStyleBackColor = true;
            this.rdbtn_IP.CheckedChanged += new System.EventHandler(this.rdbtn_IP_CheckedChanged);
            // 
            // txtExamDetails
            // 
            this.txtExamDetails.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtExamDetails.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(234)))));
            this.txtExamDetails.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtExamDetails.Font = new System.Drawing.Font("SimSun", 10.5F);
            this.txtExamDetails.Location = new System.Drawing.Point(5, 9);
            this.txtExamDetails.Name = "txtExamDetails";
            this.txtExamDetails.ReadOnly = true;
            this.txtExamDetails.Size = new System.Drawing.Size(603, 16);
            this.txtExamDetails.TabIndex = 4;
            // 
            // ImportExamForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(912, 318);
            this.Controls.Add(this.splitContainer1);
            this.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Name = "ImportExamForm";
            this.Padding = new System.Windows.Forms.Padding(2, 2, 2, 4);
            this.Text = "导入检查结果";
            this.cmenuExamResult.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
