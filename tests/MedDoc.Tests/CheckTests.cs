/*
 * Drives the document control the way a user would: through its File menu, its private fields and
 * its key handling. The tests cover the defect check run alone and before a save, signing and
 * signature checks, page settings, preview, printing, export, shortcut keys and the record cache.
 * Each UI step runs inside TestHost.Run. Dialogs a step raises are queued with TestHost.Answer
 * before the click, and their text is read back from TestHost.Messages, which a test clears before
 * the step it checks. Stored records are read straight from the database with
 * DataAccess.GetDocByID. xUnit calls Dispose after every test, and each test begins with
 * TestHost.Login and its own record.
 */
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using JalleRix.DataLayer;
using JalleRix.MedDoc;
using JalleRix.MedDoc.Document;
using JalleRix.MedDoc.DockForms;
using JalleRix.MedDoc.SysCache;
using JalleRix.MedDoc.Utility;
using Xunit;

namespace MedDoc.Tests
{
    /// <summary>
    /// Jobs 14 (defect check), 15 (signature), 17 (print, page settings, export) and 19 (auto-cache, shortcut keys).
    /// </summary>
    public class CheckTests : System.IDisposable
    {
        /// <summary>Closes the test's documents without saving.</summary>
        public void Dispose()
        {
            // Closing a record with unsaved changes raises a save question, so No is queued first
            // and CloseAllDocuments discards the changes rather than storing them. AutoCache also
            // calls this in the middle of its test to close records it wants left unsaved.
            TestHost.Run(() =>
            {
                if (TestHost.Ctrl.Documents.OfType<IDocumentForm>().Any(d => d.IsNeedSaved))
                    TestHost.Answer(DialogResult.No);   // 不保存
                TestHost.Ctrl.CloseAllDocuments();
            });
        }

        /// <summary>Opens a main-menu drop-down (which builds and enables its items) and returns one item.</summary>
        private static ToolStripMenuItem MenuItem(string szMenu, string szItem)
        {
            // The top tool panel and its main menu are private fields, so they are reached by name
            // through TestHost.Private. The menu and item names the callers pass are field names
            // too, such as "menuFile" and "mnuSaveDoc".
            object mainMenu = TestHost.Private<object>(TestHost.Private<object>(TestHost.Ctrl, "toolPanelTop"), "mainMenu");
            ToolStripMenuItem menu = TestHost.Private<ToolStripMenuItem>(mainMenu, szMenu);
            menu.ShowDropDown();
            ToolStripMenuItem item = TestHost.Private<ToolStripMenuItem>(menu, szItem);
            menu.HideDropDown();
            return item;
        }

        private static void ClickFileMenu(string szItem)
        {
            // PerformClick raises the item's Click event synchronously. Any dialog the handler
            // opens must therefore be queued with TestHost.Answer before this call.
            TestHost.Run(() => MenuItem("menuFile", szItem).PerformClick());
        }

        private static IDocumentForm Active
        {
            // Read afresh on every use, because creating or opening a record changes which form is
            // active. Tests that need the same form after later steps copy it into a local.
            get { return TestHost.Run(() => TestHost.Ctrl.ActiveDocument); }
        }

        private static string Text(IDocumentForm form)
        {
            // GetPureTextData fills a ref string, so the lambda returns it through a local. Its
            // line breaks may be "\r\n", which is why Job19 normalises them before comparing.
            return TestHost.Run(() => { string s = null; form.MedEditor.GetPureTextData(ref s); return s; });
        }

        private static void SetText(IDocumentForm form, string szText)
        {
            // Selecting everything first makes the insert replace whatever the record already
            // holds, instead of adding to it.
            TestHost.Run(() => { form.MedEditor.SelectAll(); form.MedEditor.InsertString(szText); });
        }

        private static byte[] DocData(string szDocID)
        {
            // The return code of GetDocByID is ignored, so null means nothing was stored under
            // that ID. CheckBeforeSave relies on this to show that a save was stopped.
            byte[] data = null;
            DataAccess.GetDocByID(szDocID, ref data);
            return data;
        }

        /// <summary>Rows of the docked defect list, or null when the panel is not open.</summary>
        private static string[] BugRows()
        {
            return TestHost.Run(() =>
            {
                // The defect panel lives in a private field of the BugChecker singleton. Null or
                // disposed means no list is showing, for example after 我已确认完毕 or after a save that
                // passed the check.
                DocumentBugForm form = TestHost.Private<DocumentBugForm>(BugChecker.Instance, "m_frmDocumentBug");
                if (form == null || form.IsDisposed)
                    return null;
                ListView list = TestHost.Private<ListView>(form, "listView1");
                // Each row becomes its third and fourth columns joined by a colon, such as
                // "错误:病历中缺少“手术经过”". The tests compare these strings whole.
                return list.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text + ":" + i.SubItems[3].Text).ToArray();
            });
        }

        private static bool ShortcutKey(Keys keys)
        {
            return TestHost.Run(() =>
            {
                TestHost.Ctrl.ActiveDocument.MedEditor.Focus();
                // ProcessDialogKey is protected in Control, so it is found and invoked by
                // reflection on MedDocCtrl. Its bool result says whether the control handled the
                // key, and Job19 checks it both ways.
                return (bool)typeof(MedDocCtrl).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(TestHost.Ctrl, new object[] { keys });
            });
        }

        /// <summary>Writes 出院记录 (a type signed on save) and saves it through the menu; returns its DocID.</summary>
        private static string SaveSignedRecord(string szText)
        {
            Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.CreateDocument("IP_CYJL_01", null)));
            SetText(Active, szText);
            ClickFileMenu("mnuSaveDoc");
            // Active is read again after the save. Its DocID is what the signature tests look up
            // in the database.
            Assert.Equal(DocumentState.AlreadySign, Active.Document.DocState);
            return Active.Document.DocID;
        }

        [Fact]
        public void Job14_CheckDocBugs_ListsMissingElement()
        {
            TestHost.Login();
            Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.CreateDocument("IP_SSJL_01", null)));
            SetText(Active, "手术记录\n手术名称：阑尾切除术\n");

            ClickFileMenu("mnuCheckDocBugs");

            // The record has no 手术经过 section, so that is the only row. Running the check by itself
            // does not save, so the state stays New.
            Assert.Equal(new[] { "错误:病历中缺少“手术经过”" }, BugRows());
            Assert.Equal(DocumentState.New, Active.Document.DocState);
        }

        [Fact]
        public void CheckBeforeSave_BlocksDefectsUntilConfirmedAndPassesCompleteRecord()
        {
            TestHost.Login();
            Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.CreateDocument("IP_SSJL_01", null)));
            IDocumentForm form = Active;
            // The 手术经过 heading is present but empty, so this defect is a blank field rather than
            // the missing section of Job14.
            SetText(form, "手术记录\n手术经过：\n手术名称：阑尾切除术\n");

            // the save stops at the defect list
            ClickFileMenu("mnuSaveDoc");
            Assert.Equal(new[] { "错误:“手术经过”的内容未填写" }, BugRows());
            Assert.Equal(DocumentState.New, form.Document.DocState);
            // No stored data shows that the save stopped at the defect list, rather than saving
            // and then listing.
            Assert.Null(DocData(form.Document.DocID));

            // 我已确认完毕 saves it as it is
            TestHost.Run(() => TestHost.Private<Button>(TestHost.Private<DocumentBugForm>(BugChecker.Instance, "m_frmDocumentBug"), "btnSave").PerformClick());
            Assert.Null(BugRows());
            Assert.Equal(DocumentState.AlreadySign, form.Document.DocState);
            // Kept so the later save can be shown to have written different bytes.
            byte[] byteSaved = DocData(form.Document.DocID);
            Assert.NotNull(byteSaved);

            // revised into a complete record, it passes the check and is saved
            ClickFileMenu("mnuEditDoc");
            SetText(form, "手术记录\n手术经过：麻醉满意,手术顺利。\n");
            ClickFileMenu("mnuSaveDoc");
            Assert.Null(BugRows());
            Assert.Equal(DocumentState.AlreadySign, form.Document.DocState);
            Assert.NotEqual(byteSaved, DocData(form.Document.DocID));
        }

        [Fact]
        public void Job15_SignAndVerify_SignatureValid()
        {
            TestHost.Login();
            string szDocID = SaveSignedRecord("出院记录\n出院情况：病情好转出院。\n");
            // The stored record is RTF, and the signature sits in a \*\jrxsign destination, which
            // RTF readers skip when they don't know it. It carries the user of the default login,
            // D001.
            Assert.Contains("{\\*\\jrxsign UserID=D001;", Encoding.ASCII.GetString(DocData(szDocID)));

            TestHost.Messages.Clear();
            // OK is queued to close the message box that the verification shows. Its text then
            // appears in TestHost.Messages.
            TestHost.Answer(DialogResult.OK);
            ClickFileMenu("mnuVerifySign");
            TestHost.Pump();

            Assert.Contains(TestHost.Messages, m => m.Contains("签名有效,签名人:张医生"));
        }

        [Fact]
        public void VerifySign_ChangedRecordFails()
        {
            TestHost.Login();
            string szDocID = SaveSignedRecord("出院记录\n出院医嘱：低盐饮食。\n");
            // 低 (\u20302) changed to 高 (\u39640) in the stored record after signing
            string szData = Encoding.ASCII.GetString(DocData(szDocID));
            Assert.Contains("\\u20302?", szData);
            // The update goes straight to the med_docs table, around the application, so no new
            // signature is made. The stored content then no longer matches the one that was
            // signed.
            Assert.Equal(0, DataAccess.ExecuteSql("UPDATE med_docs SET doc_data = @data WHERE doc_id = @id",
                DataAccess.Param("data", Encoding.ASCII.GetBytes(szData.Replace("\\u20302?", "\\u39640?"))),
                DataAccess.Param("id", szDocID)));

            TestHost.Messages.Clear();
            TestHost.Answer(DialogResult.OK);
            ClickFileMenu("mnuVerifySign");
            TestHost.Pump();

            Assert.Contains(TestHost.Messages, m => m.Contains("签名无效,病历内容在签名后已被修改"));
        }

        [Fact]
        public void Job17_PageSettingsPreviewPrintExport()
        {
            TestHost.Login();
            Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.OpenDocument("P001_IP_RYJL_01_20240601090000_1")));
            IDocumentForm form = Active;
            TestHost.Messages.Clear();

            // 页面设置: a 60 mm high page holds one line, so the record takes several pages
            TestHost.Answer(f =>
            {
                // The page-settings dialog's first two text boxes get 148 and 60. The height is
                // then read back as 60 from the editor's PageSettings.
                TextBox[] boxes = f.Controls.OfType<TextBox>().ToArray();
                boxes[0].Text = "148";
                boxes[1].Text = "60";
                return DialogResult.OK;
            });
            ClickFileMenu("mnuPageSettings");
            Assert.Equal(60f, TestHost.Run(() => form.MedEditor.PageSettings.Height));

            int nPreviewPages = 0;
            bool bBodyInked = false;
            TestHost.Answer(f =>
            {
                // The preview form's first control holds one PictureBox per page. More than one
                // page shows that the 60-high page split the record.
                PictureBox[] pages = f.Controls[0].Controls.OfType<PictureBox>().ToArray();
                nPreviewPages = pages.Length;
                // the first page's body, below the 20 mm top margin, carries the record's text
                System.Drawing.Bitmap page = (System.Drawing.Bitmap)pages[0].Image;
                // Scans rows from one third of the page down through one sixth of its height. On a
                // 600-pixel page that is rows 200 to 299. Any pixel with brightness below 0.5
                // counts as text.
                bBodyInked = Enumerable.Range(page.Height / 3, page.Height / 6)
                    .Any(y => Enumerable.Range(0, page.Width).Any(x => page.GetPixel(x, y).GetBrightness() < 0.5f));
                return DialogResult.OK;
            });
            ClickFileMenu("mnuPrintPreview");
            Assert.True(nPreviewPages > 1, "preview pages: " + nPreviewPages);
            Assert.True(bBodyInked, "the preview's first page has no text in its body");

            TestHost.Answer(DialogResult.OK);   // 选择打印机
            ClickFileMenu("mnuPrintCurrDoc");
            // Printing first asks for a printer. The message starting with 选择打印机 shows that this
            // step was reached.
            Assert.Contains(TestHost.Messages, m => m.StartsWith("选择打印机"));

            // A GUID in the name keeps the export file unique per run. It is deleted once its text
            // has been read.
            string szFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "meddoc_export_" + System.Guid.NewGuid().ToString("N") + ".txt");
            TestHost.Answer(f =>
            {
                // the user picks 纯文本, types the file name and clicks Save
                object dlg = f.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                TestHost.Private<ComboBox>(dlg, "fileTypeComboBox").SelectedIndex = 1;
                TestHost.Private<ComboBox>(dlg, "fileNameComboBox").Text = szFile;
                TestHost.Private<Button>(dlg, "openSaveButton").PerformClick();
                return DialogResult.OK;
            });
            ClickFileMenu("mnuExportDoc");
            Assert.Contains("主诉：多饮、多尿3月", System.IO.File.ReadAllText(szFile));
            System.IO.File.Delete(szFile);
            // A failed step would show a message containing 失败. None may appear anywhere in the
            // sequence since the messages were cleared.
            Assert.DoesNotContain(TestHost.Messages, m => m.Contains("失败"));
        }

        [Fact]
        public void Job19_ShortcutKeys_SelectAllAndSave()
        {
            // Logs in on P002's visit 1, the same visit DataLayerTests uses for OP_MZBL_02
            // records.
            TestHost.Login("D001", "P002", "1");
            Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.CreateDocument("OP_MZBL_02", null)));
            IDocumentForm form = Active;
            TestHost.Run(() => form.MedEditor.InsertString("复诊：咳嗽好转。"));

            // Ctrl+Enter pressed in the record (a real key press) inserts a page break where the writing goes on
            TestHost.PressKeys(() => form.MedEditor.Focus(), "ctrl+Return");
            // PressKeys sends a real key press, so the page break may arrive later. This polls up
            // to 50 times, 100 ms apart (five seconds), for the [page] marker before writing on.
            for (int i = 0; i < 50 && !Text(form).Contains("[page]"); i++)
                System.Threading.Thread.Sleep(100);
            TestHost.Run(() => form.MedEditor.InsertString("查体：咽充血。"));
            // The break appears in the plain text as its own [page] line between the two
            // sentences.
            Assert.Contains("复诊：咳嗽好转。\n[page]\n查体：咽充血。", Text(form).Replace("\r\n", "\n"));

            Assert.True(ShortcutKey(Keys.Control | Keys.A));
            // Trailing line breaks are trimmed on both sides, since the selection and the whole
            // text may differ only there.
            Assert.Equal(Text(form).TrimEnd('\n'), TestHost.Run(() => form.MedEditor.GetSelectedText()).TrimEnd('\n'));
            // Ctrl+S saves the record as the menu does, so it ends signed with data stored.
            Assert.True(ShortcutKey(Keys.Control | Keys.S));

            Assert.Equal(DocumentState.AlreadySign, form.Document.DocState);
            Assert.NotNull(DocData(form.Document.DocID));
            // A plain A without Control is no shortcut, so the control leaves it unhandled.
            Assert.False(ShortcutKey(Keys.A));
        }

        [Fact]
        public void AutoCache_UnsavedRecordCachedAndOfferedAgain()
        {
            TestHost.Login();
            // A cache left from an earlier run would be offered on the first CreateDocument and
            // raise an extra question. It is therefore deleted here and again in finally.
            DocumentCache.Instance.DeleteCacheByDocType("IP_BCJL_03");
            try
            {
                // a new record, cached and closed unsaved, is offered again when that type is created
                Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.CreateDocument("IP_BCJL_03", null)));
                TestHost.Run(() => TestHost.Ctrl.ActiveDocument.MedEditor.InsertString("查房意见：暂存内容。"));
                // After CacheDocuments has stored the open record, the form reports
                // DocumentCached.
                TestHost.Run(() => DocumentCache.Instance.CacheDocuments());
                Assert.True(Active.DocumentCached);
                Dispose();

                TestHost.Messages.Clear();
                // Yes accepts the offer of the cached record. The new form then comes FromCache
                // and holds the cached text.
                TestHost.Answer(DialogResult.Yes);
                Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.CreateDocument("IP_BCJL_03", null)));
                Assert.Contains(TestHost.Messages, m => m.Contains("创建过“上级医师查房记录”,但未保存"));
                Assert.True(Active.FromCache);
                Assert.Contains("查房意见：暂存内容。", Text(Active));

                // a saved record revised and cached is offered again when it is revised next time
                TestHost.Run(() => TestHost.Ctrl.ActiveDocument.MedEditor.InsertString("补充。"));
                ClickFileMenu("mnuSaveDoc");
                Assert.Equal(DocumentState.AlreadySign, Active.Document.DocState);
                string szDocID = Active.Document.DocID;
                // The saved record is put back into editing, changed, cached and closed unsaved.
                // Reopening it and choosing revise then offers the cached revision.
                ClickFileMenu("mnuEditDoc");
                TestHost.Run(() => TestHost.Ctrl.ActiveDocument.MedEditor.InsertString("修订内容。"));
                TestHost.Run(() => DocumentCache.Instance.CacheDocuments());
                Dispose();

                Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.OpenDocument(szDocID)));
                TestHost.Messages.Clear();
                TestHost.Answer(DialogResult.Yes);
                ClickFileMenu("mnuEditDoc");
                Assert.Contains(TestHost.Messages, m => m.Contains("修改过该病历,但未保存"));
                Assert.Contains("修订内容。", Text(Active));
                // The cache kept under the DocID is removed here, because finally only clears the
                // cache kept by type.
                DocumentCache.Instance.DeleteCacheByDocID(szDocID);
            }
            finally
            {
                DocumentCache.Instance.DeleteCacheByDocType("IP_BCJL_03");
            }
        }
    }
}
