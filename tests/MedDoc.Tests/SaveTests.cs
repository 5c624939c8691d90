/*
 * Drives saving, revising, version navigation, archiving, title editing and deletion of records
 * through the File menu and the record context menu. Each outcome is checked in the med_docs row,
 * the stored RTF and the files exported under FTP_ROOT. NewRecord creates and fills a record, and
 * ClickFileMenu and ClickPopupMenu click items as a user would. DocRow, DocText and WaitFtpFile
 * read back the results, and these helpers are internal so other test classes can call them. Each
 * test logs in first and again in finally, so the next test starts from the default login.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using JalleRix.DataLayer;
using JalleRix.MedDoc;
using JalleRix.MedDoc.SysCache;
using Xunit;

namespace MedDoc.Tests
{
    /// <summary>
    /// Save, revise and history, delete/title/information (jobs 4, 6 and 7), driven through the 文件 menu.
    /// </summary>
    public class SaveTests
    {
        /// <summary>
        /// Exports land in patient and visit subfolders of this root. WaitFtpFile always looks
        /// under P001/2.
        /// </summary>
        internal const string FTP_ROOT = "/tmp/meddoc-ftp";

        /// <summary>Opens the 文件 menu (which builds and enables its items) and clicks the named item.</summary>
        internal static void ClickFileMenu(string szItem)
        {
            TestHost.Run(() =>
            {
                object panel = TestHost.Private<object>(TestHost.Ctrl, "toolPanelTop");
                ToolStripMenuItem fileMenu = TestHost.Private<ToolStripMenuItem>(TestHost.Private<object>(panel, "mainMenu"), "menuFile");
                // Items are created and enabled only while the drop-down is open, so it is shown
                // before the item is read and hidden after the click.
                fileMenu.ShowDropDown();
                ToolStripMenuItem item = TestHost.Private<ToolStripMenuItem>(fileMenu, szItem);
                Assert.True(item.Enabled, szItem + " is disabled");
                item.PerformClick();
                fileMenu.HideDropDown();
            });
        }

        /// <summary>Opens the record's context menu and clicks the named item.</summary>
        internal static void ClickPopupMenu(string szItem)
        {
            TestHost.Run(() =>
            {
                ContextMenuStrip popup = TestHost.Ctrl.DocumentContextMenu;
                // The menu is shown at a fixed point on the controller, as a right click would.
                // Then the item must be both enabled and visible.
                popup.Show(TestHost.Ctrl, 10, 10);
                ToolStripItem item = popup.Items[szItem];
                Assert.True(item.Enabled && item.Visible, szItem + " is not offered");
                item.PerformClick();
                popup.Close();
            });
        }

        /// <summary>Creates a new record of the type for the logged-in visit and types the text into it.</summary>
        internal static string NewRecord(string szDocTypeID, string szText)
        {
            // record IDs carry the creation second: start in a second no earlier record of the type has
            Thread.Sleep(1020 - SysTimeHelper.Instance.Now.Millisecond);
            // At 300 ms past a second, the sleep above lasts 720 ms and ends 20 ms into the next
            // second. The rest runs in one UI call: check for a draft, create the record, type the
            // text and return the new ID.
            return TestHost.Run(() =>
            {
                string szTitle = null, szFile = null;
                DateTime dtTime = DateTime.Now;
                // A return of 0 means a cached draft of this type exists. The No answer is queued
                // before CreateDocument asks about it.
                if (DocumentCache.Instance.HasDocumentCache(szDocTypeID, ref szTitle, ref dtTime, ref szFile) == 0)
                {
                    TestHost.Answer(DialogResult.No); // a draft left by another test: start afresh
                }
                Assert.Equal(0, TestHost.Ctrl.CreateDocument(szDocTypeID, null));
                TestHost.Ctrl.ActiveDocument.MedEditor.InsertString(szText);
                // Job06 builds the second version's ID from this ID, so its format matters there.
                return TestHost.Ctrl.ActiveDocument.Document.DocID;
            });
        }

        internal static string ActiveDocID()
        {
            // Returns null when no record is open, for example after a delete closes the window.
            return TestHost.Run(() => TestHost.Ctrl.ActiveDocument == null ? null : TestHost.Ctrl.ActiveDocument.Document.DocID);
        }

        /// <summary>The record's row: status, operator, title and modifier, or null when there is none.</summary>
        internal static string[] DocRow(string szDocID)
        {
            // The row stays null when the ID is unknown. In these tests doc_status reads "0" after
            // a save, "1" while a revision is open and "2" after deletion.
            string[] row = null;
            DataAccess.QueryRows("SELECT doc_status, operator_id, doc_title, modifier_id FROM med_docs WHERE doc_id = @doc_id",
                r => row = new[] { r.GetString(0), r.GetString(1), r.GetString(2), r.GetString(3) },
                DataAccess.Param("doc_id", szDocID));
            return row;
        }

        internal static string DocText(string szDocID)
        {
            byte[] data = null;
            // The stored bytes are decoded as UTF-8 RTF, and a RichTextBox turns them into plain
            // text for Contains checks.
            Assert.Equal(0, DataAccess.GetDocByID(szDocID, ref data));
            RichTextBox box = new RichTextBox();
            box.Rtf = System.Text.Encoding.UTF8.GetString(data);
            return box.Text;
        }

        /// <summary>Waits (the export runs on a worker thread) until the FTP file exists or is gone.</summary>
        internal static bool WaitFtpFile(string szDocID, string szFormat, bool bExists)
        {
            return WaitFtpFile(szDocID, szFormat, bExists, DateTime.MinValue);
        }

        /// <summary>Waits (the export runs on a worker thread) until the FTP file exists, written since the
        /// given time, or is gone.</summary>
        internal static bool WaitFtpFile(string szDocID, string szFormat, bool bExists, DateTime dtSince)
        {
            string szPath = Path.Combine(FTP_ROOT, "P001", "2", szDocID + "." + szFormat);
            // When waiting for a file to appear, its write time must be at or after dtSince.
            // DateTime.MinValue accepts any existing file.
            Func<bool> done = () => bExists ? (File.Exists(szPath) && File.GetLastWriteTime(szPath) >= dtSince) : !File.Exists(szPath);
            // Polls up to 100 times at 100 ms, about ten seconds, and stops as soon as the
            // condition holds.
            for (int i = 0; i < 100 && !done(); i++)
            {
                Thread.Sleep(100);
            }
            Thread.Sleep(200); // let the worker finish the upload it is in
            // The condition is checked again after the extra pause, and false means the wait timed
            // out.
            return done();
        }

        [Fact]
        public void Job04_Save_WritesRecordAndFtpExport()
        {
            // Subscribes to the save and update events, creates two records and saves them one
            // alone and then together. Events and rows are recorded, and the handlers are removed
            // in finally.
            TestHost.Login();
            List<string> events = new List<string>();
            MedDocCtrl.DocSavedHandler onSaved = (s, e) => events.Add("saved " + e.DocID);
            MedDocCtrl.DocUpdatedHandler onUpdated = (s, e) => events.Add("updated " + e.DocID + " " + e.DocOldID);
            TestHost.Run(() => { TestHost.Ctrl.DocSaved += onSaved; TestHost.Ctrl.DocUpdated += onUpdated; });
            try
            {
                // a new record, saved alone
                string szDocID = NewRecord("IP_BCJL_02", "患者今日无发热。");
                ClickFileMenu("mnuSaveDoc");
                // Expected row: status "0", empty operator, the type's default title and modifier
                // D001.
                Assert.Equal(new[] { "0", "", "日常病程记录", "D001" }, DocRow(szDocID));
                Assert.Contains("患者今日无发热。", DocText(szDocID));
                Assert.Contains("saved " + szDocID, events);
                Assert.True(WaitFtpFile(szDocID, "xml", true));
                Assert.True(WaitFtpFile(szDocID, "html", true));
                Assert.Contains("<DocID>" + szDocID + "</DocID>", File.ReadAllText(Path.Combine(FTP_ROOT, "P001", "2", szDocID + ".xml")));
                Assert.Contains("患者今日无发热。", File.ReadAllText(Path.Combine(FTP_ROOT, "P001", "2", szDocID + ".html")));
                // Only the XML and HTML exports are written for this type, not a PDF.
                Assert.False(File.Exists(Path.Combine(FTP_ROOT, "P001", "2", szDocID + ".pdf")));

                // the same record revised by its writer, and a second new record: save all
                ClickFileMenu("mnuEditDoc");
                // Edit is clicked first, so the inserted text belongs to a revision by the
                // record's own writer.
                TestHost.Run(() => TestHost.Ctrl.ActiveDocument.MedEditor.InsertString("夜间睡眠可。"));
                string szDocID2 = NewRecord("IP_BCJL_03", "主任查房：同意诊断。");
                ClickFileMenu("mnuSaveAll");
                Assert.Equal("0", DocRow(szDocID)[0]);
                Assert.Contains("夜间睡眠可。", DocText(szDocID));
                // A revision by the writer keeps the ID, so the update event reports the same old
                // and new IDs.
                Assert.Contains("updated " + szDocID + " " + szDocID, events);
                Assert.Equal(new[] { "0", "", "上级医师查房记录", "D001" }, DocRow(szDocID2));
                Assert.Contains("saved " + szDocID2, events);
                // After Save All, the last created record is still the active one and needs no
                // further save.
                Assert.Equal(szDocID2, ActiveDocID());
                Assert.False(TestHost.Run(() => TestHost.Ctrl.ActiveDocument.IsNeedSaved));
                Assert.True(WaitFtpFile(szDocID2, "xml", true));
            }
            finally
            {
                TestHost.Run(() => { TestHost.Ctrl.DocSaved -= onSaved; TestHost.Ctrl.DocUpdated -= onUpdated; });
                TestHost.Login();
            }
        }

        [Fact]
        public void Job06_ReviseAndHistory_VersionsCancelTraceArchive()
        {
            TestHost.Login();
            string szDocID1 = NewRecord("IP_BCJL_02", "首次记录。");
            Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.SaveDocument(false)));
            // The second version's ID is the first one with its last character replaced by 2.
            string szDocID2 = szDocID1.Substring(0, szDocID1.Length - 1) + "2";
            try
            {
                // another doctor revises the record, cancels, revises again and saves a second version
                TestHost.Login("D002");
                Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.OpenDocument(szDocID1)));
                // Editing as another user opens version 2 and marks version 1 as being revised by
                // D002. The second click cancels, returning to version 1 with status "0".
                ClickFileMenu("mnuEditDoc");
                Assert.Equal(szDocID2, ActiveDocID());
                Assert.Equal(new[] { "1", "D002" }, new[] { DocRow(szDocID1)[0], DocRow(szDocID1)[1] });
                ClickFileMenu("mnuEditDoc");
                Assert.Equal(szDocID1, ActiveDocID());
                Assert.Equal("0", DocRow(szDocID1)[0]);
                ClickFileMenu("mnuEditDoc");
                TestHost.Run(() => TestHost.Ctrl.ActiveDocument.MedEditor.InsertString("李医生修订。"));
                ClickPopupMenu("mnuSaveDocument");
                // Column 3 is modifier_id, so version 2 records D002 as its modifier.
                Assert.Equal(new[] { "0", "D002" }, new[] { DocRow(szDocID2)[0], DocRow(szDocID2)[3] });
                Assert.Contains("李医生修订。", DocText(szDocID2));
                Assert.DoesNotContain("李医生修订。", DocText(szDocID1));
                Assert.True(WaitFtpFile(szDocID2, "xml", true));
                // Saving version 2 removes version 1's XML export.
                Assert.True(WaitFtpFile(szDocID1, "xml", false));

                // trace view and the revision history (追溯修订历史, shown by the seeded hospital option)
                Assert.True(TestHost.Run(() =>
                {
                    ToolStripMenuItem fileMenu = TestHost.Private<ToolStripMenuItem>(TestHost.Private<object>(
                        TestHost.Private<object>(TestHost.Ctrl, "toolPanelTop"), "mainMenu"), "menuFile");
                    fileMenu.ShowDropDown();
                    // Visibility is read while the drop-down is open, because the menu sets its
                    // items only then.
                    bool bVisible = TestHost.Private<ToolStripMenuItem>(fileMenu, "mnuVersionScan").Visible;
                    fileMenu.HideDropDown();
                    return bVisible;
                }));
                bool bTrace = TestHost.Run(() => TestHost.Ctrl.ActiveDocument.MedEditor.ShowTrace);
                ClickFileMenu("mnuShowTrace");
                Assert.NotEqual(bTrace, TestHost.Run(() => TestHost.Ctrl.ActiveDocument.MedEditor.ShowTrace));
                // Version navigation is checked in both directions across the two versions.
                ClickFileMenu("mnuFirstVersion");
                Assert.Equal(szDocID1, ActiveDocID());
                ClickFileMenu("mnuNextVersion");
                Assert.Equal(szDocID2, ActiveDocID());
                ClickFileMenu("mnuPrevVersion");
                Assert.Equal(szDocID1, ActiveDocID());
                ClickFileMenu("mnuLastVersion");
                Assert.Equal(szDocID2, ActiveDocID());

                // archive a visit: its records take no more revisions until the archive is rolled back
                TestHost.Login("D001", "P002", "1");
                string szOpDocID = NewRecord("OP_MZBL_02", "复诊：咽痛减轻。");
                Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.SaveDocument(false)));
                // Messages are cleared so the archived-record message found below comes from this
                // edit attempt.
                TestHost.Messages.Clear();
                Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.ArchiveDocument()));
                ClickFileMenu("mnuEditDoc");
                // The record is archived, so editing leaves its status at "0" and shows a message
                // instead.
                Assert.Equal("0", DocRow(szOpDocID)[0]);
                Assert.Contains(TestHost.Messages, m => m.Contains("已归档"));
                Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.RollbackDocument()));
                ClickFileMenu("mnuEditDoc");
                Assert.Equal(new[] { "1", "D001" }, new[] { DocRow(szOpDocID)[0], DocRow(szOpDocID)[1] });
            }
            finally
            {
                string szError = null;
                // Undoes the archive even when an assertion fails, so later tests can still revise
                // P002's visit 1.
                DataAccess.RollbackDocument("P002", "1", DateTime.MinValue, "OP", "D001", "张医生", ref szError);
                TestHost.Login();
            }
        }

        [Fact]
        public void Job07_DeleteTitleInfo_TitleSavedInfoShownRecordDeleted()
        {
            TestHost.Login();
            string szDocID = NewRecord("IP_BCJL_02", "待删除的记录。");
            Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.SaveDocument(false)));
            Assert.True(WaitFtpFile(szDocID, "xml", true));
            Assert.True(WaitFtpFile(szDocID, "html", true));
            try
            {
                // change the title of the revised record and save it
                ClickFileMenu("mnuEditDoc");
                // The title dialog's answer is queued before the menu click that opens it.
                TestHost.Answer(f =>
                {
                    TestHost.Private<TextBox>(f, "txtDocTitle").Text = "术前小结";
                    TestHost.Private<Button>(f, "btnSave").PerformClick();
                    return DialogResult.OK;
                });
                ClickFileMenu("mnuEditDocTitle");
                Assert.Equal("术前小结", TestHost.Run(() => TestHost.Ctrl.ActiveDocument.Document.DocTitle));
                // The time is taken before saving, so only an HTML export rewritten by this save
                // satisfies the wait.
                DateTime dtSaved = DateTime.Now;
                ClickFileMenu("mnuSaveDoc");
                Assert.Equal("术前小结", DocRow(szDocID)[2]);
                Assert.True(WaitFtpFile(szDocID, "html", true, dtSaved));

                // the information window lists the record
                ClickFileMenu("mnuShowDocInfo");
                string szInfo = TestHost.Run(() =>
                {
                    ListView list = TestHost.Private<ListView>(TestHost.Private<Form>(TestHost.Ctrl, "m_DocumentInfoForm"), "lvDocInfo");
                    string szText = string.Empty;
                    // Each list entry is read as name=value; from its text and second subitem.
                    foreach (ListViewItem item in list.Items) szText += item.Text + "=" + item.SubItems[1].Text + ";";
                    return szText;
                });
                Assert.Contains("病历标题=术前小结;", szInfo);
                Assert.Contains("病历编号=" + szDocID + ";", szInfo);
                Assert.Contains("创建者=张医生;", szInfo);

                // delete after confirming: marked deleted, window closed, exports removed
                TestHost.Answer(DialogResult.OK);
                ClickFileMenu("mnuDeleteDoc");
                // A deleted record keeps its row with status "2", its window closes and both
                // exports are removed.
                Assert.Equal("2", DocRow(szDocID)[0]);
                Assert.Null(ActiveDocID());
                Assert.True(WaitFtpFile(szDocID, "xml", false));
                Assert.True(WaitFtpFile(szDocID, "html", false));
            }
            finally
            {
                TestHost.Login();
            }
        }
    }
}
