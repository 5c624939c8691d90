/*
 * Exercises the record editor's import windows and its shared-information refresh end to end. Each
 * test opens a new record for a seeded patient and visit through NewRecord, then opens an import
 * window from the Insert menu or the function tool strip. It drives that window's tree, grid or
 * report box, calls private event handlers by reflection through Invoke, clicks a context menu
 * item and checks the plain text of the active record. Style tests also read the import_config
 * table back through Styles. Each test closes its records with CloseWithoutSaving, and tests that
 * add rows remove them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Document;
using Xunit;

namespace MedDoc.Tests
{
    /// <summary>
    /// Job 13 (import clinical data, import styles) and job 16 (refresh shared information).
    /// </summary>
    public class ImportTests
    {
        /// <summary>
        /// Seeds one lab request with two results, imports both by the user's lab style and checks
        /// the formatted line. The expected text shows the time dropped from the midnight request
        /// time and the first result's flag turned into an arrow.
        /// </summary>
        [Fact]
        public void Job13_ImportClinicalData_LabResultsByStyle()
        {
            // A test requested at midnight: the style's {检验时间} then gives the date alone.
            DataAccess.ExecuteSql("INSERT INTO lab_test_master (test_id, patient_id, visit_id, visit_type, subject, specimen,"
                + " request_time, request_doctor, report_time, report_doctor) VALUES ('T13', 'P001', '2', 'IP', '血脂', '血清',"
                + " '2024-06-05 00:00', '张医生', '2024-06-05 15:00', '周检验')");
            // The VALUES list is positional, so it depends on lab_result's column order. The
            // second result has an empty flag, which is why no arrow follows it in the expected
            // text.
            DataAccess.ExecuteSql("INSERT INTO lab_result VALUES ('T13', 1, '总胆固醇', '6.2', 'mmol/L', '高', '3.1-5.7'),"
                + " ('T13', 2, '甘油三酯', '1.2', 'mmol/L', '', '0.4-1.7')");
            try
            {
                NewRecord("P001", "2", "IP_BCJL_02");
                Form form = ShowFromInsertMenu("mnuInsertTest", "m_ImportTestForm");
                string szText = TestHost.Run(() =>
                {
                    TreeView tree = TestHost.Private<TreeView>(form, "treeView1");
                    // Test nodes sit one level below the top-level nodes and are matched by the
                    // subject at the end of their text. Single fails if the seeded data gives no
                    // match or more than one.
                    tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>())
                        .Single(n => n.Text.EndsWith("血脂"));
                    // The double-click handler is called directly with null event args, so the
                    // grid is filled without a real mouse event.
                    Invoke(form, "treeView1_NodeMouseDoubleClick", tree, null);
                    DataGridView grid = TestHost.Private<DataGridView>(form, "dataGridView1");
                    // Both result rows are selected, so the expected line lists them in grid
                    // order.
                    grid.SelectAll();
                    return ClickContextItem(form, "contextMenuStrip1", "mnuImportByStyle");
                });
                Assert.Contains("(2024-06-05)血脂(血清)：总胆固醇6.2mmol/L↑、甘油三酯1.2mmol/L、", szText);
            }
            finally
            {
                // Cleanup runs even when an assertion fails, so later tests never see request T13.
                DataAccess.ExecuteSql("DELETE FROM lab_test_master WHERE test_id = 'T13'");
                CloseWithoutSaving();
            }
        }

        /// <summary>
        /// Walks four import windows in turn within one test: ward orders, exam reports (including
        /// the style editor), vital signs, and the out-patient prescriptions of a second record.
        /// </summary>
        [Fact]
        public void ImportWindows_OrdersExamsVitalSignsAndPrescriptions_GoIntoTheRecord()
        {
            NewRecord("P001", "2", "IP_BCJL_02");
            // The function tool strip is fetched once from the top tool panel and reused for every
            // window below, including after the second record is created.
            ToolStrip func = TestHost.Run(() => TestHost.Private<ToolStrip>(TestHost.Private<object>(TestHost.Ctrl, "toolPanelTop"), "funcToolStrip"));

            // Ward orders: the main order and the drug given with it, by the user's style.
            Form orders = ShowFromToolStrip(func, "toolbtnImportOrder", "m_ImportOrderForm");
            string szText = TestHost.Run(() =>
            {
                DataGridView grid = TestHost.Private<DataGridView>(orders, "dataGridView1");
                grid.ClearSelection();
                // The main order is found by its text, and its accompanying drug must sit in the
                // very next row. Selecting both rows imports them as one group in that order.
                int nMain = grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["colOrderText"].Value == "0.9%氯化钠注射液").Index;
                Assert.Equal("胰岛素注射液", grid.Rows[nMain + 1].Cells["colOrderText"].Value);
                grid.Rows[nMain].Selected = true;
                grid.Rows[nMain + 1].Selected = true;
                return ClickContextItem(orders, "contextMenuStrip1", "mnuImportByStyle");
            });
            // Each order in the expected text ends with the full-width semicolon, and the two
            // orders are separated by a space.
            Assert.Contains("2024-06-01 08:40 0.9%氯化钠注射液 250ml 静脉滴注 qd； 胰岛素注射液 8U 静脉滴注 qd；", szText);

            // Exam report: the selected impression by the user's style.
            Form exams = ShowFromToolStrip(func, "toolbtnImportExam", "m_ImportExamForm");
            szText = TestHost.Run(() =>
            {
                TreeView tree = TestHost.Private<TreeView>(exams, "treeView1");
                tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).Single(n => n.Text.EndsWith("腹部彩超"));
                Invoke(exams, "treeView1_NodeMouseDoubleClick", tree, null);
                RichTextBox report = TestHost.Private<RichTextBox>(exams, "txtReportDetial");
                // Only the impression sentence is selected, so the style's selected-content field
                // receives that sentence rather than the whole report.
                report.Select(report.Text.IndexOf("轻度脂肪肝。"), "轻度脂肪肝。".Length);
                return ClickContextItem(exams, "cmenuExamResult", "mnuImportByStyle");
            });
            Assert.Contains("2024-06-02 09:00腹部彩超：轻度脂肪肝。", szText);

            // An exam without a report chosen next: its number is shown and nothing of the one before is offered.
            TestHost.Run(() =>
            {
                TreeView tree = TestHost.Private<TreeView>(exams, "treeView1");
                tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).Single(n => n.Text.EndsWith("眼底照相"));
                Invoke(exams, "treeView1_NodeMouseDoubleClick", tree, null);
                Assert.StartsWith("检查单号：E2406003", TestHost.Private<TextBox>(exams, "txtExamDetails").Text);
                // No real right click happens, so the Opening handler is run by hand before the
                // item state is read.
                Invoke(exams, "cmenuExamResult_Opening", null, new CancelEventArgs());
                Assert.False(TestHost.Private<ToolStripMenuItem>(exams, "mnuImportExamNo").Enabled);
            });

            // The exam style editor lists the exam fields under their headings and shows the saved style.
            string szFields = null, szLoaded = null;
            // The answer is registered before the click that opens the editor. It collects each
            // heading followed by its child fields, joined by '|', plus the loaded main format. It
            // then cancels, so the saved style stays unchanged.
            TestHost.Answer(f =>
            {
                TreeView fields = TestHost.Private<TreeView>(f, "trvBaseInfo");
                szFields = string.Join("|", fields.Nodes.Cast<TreeNode>().SelectMany(n => new[] { n.Text }.Concat(n.Nodes.Cast<TreeNode>().Select(c => c.Text))));
                szLoaded = TestHost.Private<RichTextBox>(f, "rchTxtMainFormat").Text;
                return DialogResult.Cancel;
            });
            TestHost.Run(() => TestHost.Private<ToolStripMenuItem>(exams, "mnuStyleDefine").PerformClick());
            // Two headings are expected, each followed by its own fields in order.
            Assert.Equal("基本信息|{检查单号}|{检查时间}|{检查主题}|检查报告|{选中内容}", szFields);
            Assert.Equal("{检查时间}{检查主题}：{选中内容}", szLoaded);

            // Vital signs: the newest day is shown; its blood pressure by name and value.
            Form vitals = ShowFromToolStrip(func, "toolbtnImportVitalSigns", "m_ImportVitalForm");
            szText = TestHost.Run(() =>
            {
                DataGridView grid = TestHost.Private<DataGridView>(vitals, "dgvVitalData");
                grid.ClearSelection();
                // Single requires the newest day shown to hold exactly one blood-pressure row.
                grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["colItemName"].Value == "血压").Selected = true;
                return ClickContextItem(vitals, "contextMenuStrip1", "mnuImportSelected");
            });
            Assert.Contains("血压：128/78mmHg", szText);
            // The in-patient record is closed before the next record is created for another
            // patient and visit.
            CloseWithoutSaving();

            // Clinic prescriptions of the out-patient, newest first, by the user's style.
            NewRecord("P002", "1", "OP_MZBL_02");
            // The Rx window is opened through the same tool strip reference fetched for the first
            // record.
            Form rx = ShowFromToolStrip(func, "toolbtnImportRx", "m_ImportRxForm");
            szText = TestHost.Run(() =>
            {
                DataGridView grid = TestHost.Private<DataGridView>(rx, "dataGridView1");
                // Rows come newest first. Row 0 is checked by drug name, and row 2, an older
                // prescription, is the one imported.
                Assert.Equal("复方甘草片", grid.Rows[0].Cells["colDrugName"].Value);
                grid.ClearSelection();
                grid.Rows[2].Selected = true;
                return ClickContextItem(rx, "contextMenuStrip1", "mnuImportByStyle");
            });
            Assert.Contains("2024-05-10 布洛芬缓释胶囊(0.3g*20粒) 0.3g 口服 bid；", szText);
            CloseWithoutSaving();
        }

        /// <summary>
        /// Runs as user D002, who starts with no lab style. The test saves a style, uses it, edits
        /// it, then deletes it, and checks the import_config row after each step.
        /// </summary>
        [Fact]
        public void ImportStyle_SavedNumberedUpdatedAndDeletedByTheStyleEditor()
        {
            // D002 has no lab import style: the first save numbers it 1 and the window uses it.
            NewRecord("P001", "2", "IP_BCJL_02", "D002");
            try
            {
                Form form = ShowFromInsertMenu("mnuInsertTest", "m_ImportTestForm");
                // Styles returns rows as number|main format|sub format, so the single expected
                // entry means one row numbered 1.
                EditStyle(form, "{检验主题}：{报告内容}", "{项目名称}{结果}；");
                Assert.Equal(new[] { "1|{检验主题}：{报告内容}|{项目名称}{结果}；" }, Styles("D002"));
                string szText = TestHost.Run(() =>
                {
                    TreeView tree = TestHost.Private<TreeView>(form, "treeView1");
                    tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).Single(n => n.Text.EndsWith("血糖"));
                    Invoke(form, "treeView1_NodeMouseDoubleClick", tree, null);
                    TestHost.Private<DataGridView>(form, "dataGridView1").SelectAll();
                    return ClickContextItem(form, "contextMenuStrip1", "mnuImportByStyle");
                });
                // The sub format is applied per result, so the one glucose result yields its name,
                // value and a semicolon.
                Assert.Contains("血糖：空腹血糖11.2；", szText);

                // The editor shows the saved style; saving again updates the same row.
                EditStyle(form, "{检验单号}{报告内容}", null, s => Assert.Equal("{检验主题}：{报告内容}", s));
                Assert.Equal(new[] { "1|{检验单号}{报告内容}|{项目名称}{结果}；" }, Styles("D002"));

                // Emptying both formats and saving deletes the style; the window drops it.
                EditStyle(form, "", "");
                Assert.Empty(Styles("D002"));
                // Available rather than Enabled is read, because once the style is gone the
                // Opening handler must hide the item.
                Assert.False(TestHost.Run(() =>
                {
                    Invoke(form, "contextMenuStrip1_Opening", null, new CancelEventArgs());
                    return TestHost.Private<ToolStripMenuItem>(form, "mnuImportByStyle").Available;
                }));
            }
            finally
            {
                // Removes any style row left behind when an assertion fails midway.
                DataAccess.ExecuteSql("DELETE FROM import_config WHERE user_id = 'D002'");
                CloseWithoutSaving();
            }
        }

        /// <summary>
        /// Creates a first clinic record, checks the bound elements it starts with, empties one and
        /// restores it through the refresh button.
        /// </summary>
        [Fact]
        public void Job16_RefreshSharedInfo_BoundElementsFilled()
        {
            // A new first clinic record gets its bound elements from the bind queries.
            NewRecord("P002", "1", "OP_MZBL_01");
            // EditorText turns CRLF into LF, which is why the expected text uses \n.
            Assert.Contains("[姓名:李红]  性别：[性别:女]  年龄：[年龄:33岁]\n主诉：[主诉:咽痛、流涕2天。]", EditorText());

            // 同步共享信息 fills the complaint again after it was emptied.
            TestHost.Run(() =>
            {
                IDocumentForm doc = TestHost.Ctrl.ActiveDocument;
                // The complaint element is emptied in place but keeps its name, so the refresh has
                // a target to fill.
                doc.MedEditor.ReplaceText("[主诉:咽痛、流涕2天。]", "[主诉:]", true);
                Assert.DoesNotContain("咽痛", PlainText(doc));
                ToolStrip func = TestHost.Private<ToolStrip>(TestHost.Private<object>(TestHost.Ctrl, "toolPanelTop"), "funcToolStrip");
                func.Items["toolbtnRefreshBindElement"].PerformClick();
            });
            Assert.Contains("主诉：[主诉:咽痛、流涕2天。]", EditorText());
            CloseWithoutSaving();
        }

        /// <summary>
        /// Visit 1 of P001 is an earlier stay than the visit-2 records above. The expected age and
        /// complaint are therefore those of that visit.
        /// </summary>
        [Fact]
        public void BindQueries_FillTheCurrentPatientAndVisit()
        {
            // The admission record of P001's earlier stay: age at that visit and its complaint.
            NewRecord("P001", "1", "IP_RYJL_01");
            string szText = EditorText();
            Assert.Contains("[姓名:王小明]  性别：[性别:男]  年龄：[年龄:55岁]", szText);
            Assert.Contains("主诉：[主诉:咳嗽、咳痰伴发热3天。]", szText);
            CloseWithoutSaving();
        }

        // ---- helpers ----

        private static void NewRecord(string szPatientID, string szVisitID, string szDocTypeID, string szUserID = "D001")
        {
            // Logs in as the given user, D001 unless overridden, for the patient and visit.
            // Earlier messages are cleared.
            TestHost.Login(szUserID, szPatientID, szVisitID);
            TestHost.Messages.Clear();
            // Deleting any cached draft of the type keeps CreateDocument from finding one left by
            // an earlier test.
            TestHost.Run(() => JalleRix.MedDoc.SysCache.DocumentCache.Instance.DeleteCacheByDocType(szDocTypeID));
            // CreateDocument returns 0 on success. The New state confirms a fresh record rather
            // than a reopened saved one.
            Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.CreateDocument(szDocTypeID, null)));
            Assert.Equal(DocumentState.New, TestHost.Run(() => TestHost.Ctrl.ActiveDocument.Document.DocState));
        }

        private static void CloseWithoutSaving()
        {
            // Clearing IsModified on each open document lets CloseAllDocuments close them without
            // a save prompt. The list is copied with ToList before the loop.
            TestHost.Run(() =>
            {
                var dockPanel = TestHost.Private<WeifenLuo.WinFormsUI.Docking.DockPanel>(TestHost.Ctrl, "dockPanel");
                foreach (IDocumentForm doc in dockPanel.Documents.OfType<IDocumentForm>().ToList())
                {
                    doc.MedEditor.IsModified = false;
                }
                TestHost.Ctrl.CloseAllDocuments();
                Assert.Empty(dockPanel.Documents.OfType<IDocumentForm>());
            });
        }

        private static Form ShowFromInsertMenu(string szItem, string szForm)
        {
            TestHost.Run(() =>
            {
                // The Insert menu's drop-down is shown first, so its items exist and are enabled
                // as for a user. It is hidden again after the click.
                object mainMenu = TestHost.Private<object>(TestHost.Private<object>(TestHost.Ctrl, "toolPanelTop"), "mainMenu");
                ToolStripMenuItem menuInsert = TestHost.Private<ToolStripMenuItem>(mainMenu, "menuInsert");
                menuInsert.ShowDropDown();
                ToolStripItem item = menuInsert.DropDownItems[szItem];
                Assert.True(item.Enabled);
                item.PerformClick();
                menuInsert.HideDropDown();
            });
            return Loaded(szForm);
        }

        private static Form ShowFromToolStrip(ToolStrip func, string szButton, string szForm)
        {
            TestHost.Run(() => TestHost.Private<ToolStripItem>(func, szButton).PerformClick());
            return Loaded(szForm);
        }

        /// <summary>The window shown, loaded and filled for the current patient.</summary>
        private static Form Loaded(string szForm)
        {
            // Pumping messages lets the window opened by the click finish loading. It is then read
            // from the controller's member of the given name.
            TestHost.Pump();
            Form form = TestHost.Run(() => TestHost.Private<Form>(TestHost.Ctrl, szForm));
            Assert.NotNull(form);
            // A created handle and at least one child control are taken as proof that the window
            // was shown and built.
            Assert.True(TestHost.Run(() => form.IsHandleCreated && form.Controls.Count > 0), szForm + " was not shown");
            return form;
        }

        /// <summary>Opens the window's context menu as a right click does, clicks the item and returns the record text.</summary>
        private static string ClickContextItem(Form form, string szMenu, string szItem)
        {
            ContextMenuStrip menu = TestHost.Private<ContextMenuStrip>(form, szMenu);
            // The handler is found by the convention menu name plus _Opening. It runs with the
            // menu as sender so the items get their real state before the click.
            Invoke(form, menu.Name + "_Opening", menu, new CancelEventArgs());
            ToolStripItem item = menu.Items[szItem];
            // Both checks are needed, because Opening handlers may hide an item or only disable
            // it.
            Assert.True(item.Available && item.Enabled, szItem + " not offered");
            item.PerformClick();
            return PlainText(TestHost.Ctrl.ActiveDocument);
        }

        /// <summary>Opens the style editor from the window's menu, checks the loaded format, enters new formats and saves.</summary>
        private static void EditStyle(Form importForm, string szMain, string szSub, Action<string> checkLoaded = null)
        {
            string szLoaded = null;
            // The answer must be registered before mnuStyleDefine is clicked. It captures the
            // loaded main format before overwriting it and returns whatever DialogResult the Save
            // button set.
            TestHost.Answer(f =>
            {
                szLoaded = TestHost.Private<RichTextBox>(f, "rchTxtMainFormat").Text;
                TestHost.Private<RichTextBox>(f, "rchTxtMainFormat").Text = szMain;
                if (szSub != null) TestHost.Private<RichTextBox>(f, "rchTxtSubFormat").Text = szSub;
                TestHost.Private<Button>(f, "btnSave").PerformClick();
                return f.DialogResult;
            });
            TestHost.Run(() => TestHost.Private<ToolStripMenuItem>(importForm, "mnuStyleDefine").PerformClick());
            // The check runs only after the modal editor has closed and szLoaded has been filled.
            checkLoaded?.Invoke(szLoaded);
        }

        private static List<string> Styles(string szUserID)
        {
            List<string> lstStyles = new List<string>();
            // Only LAB-type styles are read. Each row becomes number|main|sub, in database order.
            DataAccess.QueryRows("SELECT config_no, primary_format, second_format FROM import_config WHERE user_id = @user AND import_type = 'LAB'",
                r => lstStyles.Add(r.GetInt32(0) + "|" + r.GetString(1) + "|" + r.GetString(2)), DataAccess.Param("user", szUserID));
            return lstStyles;
        }

        private static string EditorText()
        {
            return TestHost.Run(() => PlainText(TestHost.Ctrl.ActiveDocument));
        }

        private static string PlainText(IDocumentForm doc)
        {
            string szText = null;
            doc.MedEditor.GetPureTextData(ref szText);
            // Line breaks are normalised to LF so that expected strings can use \n.
            return szText.Replace("\r\n", "\n");
        }

        private static void Invoke(object target, string szMethod, object sender, EventArgs e)
        {
            // Only private instance methods are found. A misspelled name makes GetMethod return
            // null, and the call then fails with NullReferenceException.
            target.GetType().GetMethod(szMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { sender, e });
        }
    }
}
