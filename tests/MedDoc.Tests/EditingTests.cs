/*
 * Exercises the record editor through the main menu, tool strips, context menu, clipboard window
 * and find-replace dialog, and checks the text and selection of the editor's private RichTextBox
 * after each command. Each test calls Begin, which closes open documents without asking and logs
 * in. Most then call NewRecord, which makes a record from a fixed templet whose plain text starts
 * with TEMPLET_TEXT. Commands go through Click and ClickTool, which click an item only when it is
 * enabled and report that state. Copy checks wait with WaitClipboard so the clipboard watcher sees
 * the copy, and the copy rule test first adds a user without the CopyToDocument right.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using JalleRix.Common;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Document;
using JalleRix.MedDoc.Utility;
using Xunit;

namespace MedDoc.Tests
{
    /// <summary>Jobs 9 (editing), 10 (format) and 12 (tables), and the copy rules between patients.</summary>
    public class EditingTests
    {
        /// <summary>
        /// Plain text of the templet record NewRecord makes: a heading line and one sentence line,
        /// each ending in a newline. It holds two fullwidth commas, which the find-replace test
        /// counts.
        /// </summary>
        private const string TEMPLET_TEXT = "日常病程记录\n患者今日体温正常，咳嗽减轻，双肺湿啰音减少。继续抗感染治疗。\n";

        #region helpers
        /// <summary>Closes what earlier tests left open without asking, then logs in.</summary>
        private static void Begin(string szUser = "D001", string szPatient = "P001", string szVisit = "2")
        {
            // Document forms are closed through CloseDocument(form, false, true), and other dock
            // content through its DockHandler, so no open record carries into the next test.
            // Messages is cleared after login, so counts see only messages from this test.
            TestHost.Run(() =>
            {
                foreach (WeifenLuo.WinFormsUI.Docking.IDockContent content in TestHost.Ctrl.Documents)
                {
                    if (content is IDocumentForm) TestHost.Ctrl.CloseDocument((IDocumentForm)content, false, true);
                    else content.DockHandler.Close();   // the start page
                }
            });
            TestHost.Login(szUser, szPatient, szVisit);
            TestHost.Messages.Clear();
        }

        /// <summary>A new record of 日常病程记录 from D001's template, its editor focused.</summary>
        private static void NewRecord()
        {
            // CreateDocument must return 0, and the RichTextBox is given focus before any command
            // is used.
            Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.CreateDocument("IP_BCJL_02", "D001_IP_BCJL_02_20240101080100")));
            TestHost.Run(() => Rtb().Focus());
        }

        private static ToolStripMenuItem Menu(string szMenu)
        {
            // Returns the top-level menu by its private field name under toolPanelTop's mainMenu.
            object top = TestHost.Private<object>(TestHost.Ctrl, "toolPanelTop");
            return TestHost.Private<ToolStripMenuItem>(TestHost.Private<object>(top, "mainMenu"), szMenu);
        }

        /// <summary>Opens the main menu as a user does and clicks the item when it is enabled.</summary>
        private static bool Click(string szMenu, string szItem)
        {
            // Enabled is read while the drop-down is open, so it is the state a user sees after
            // the menu's opening handlers have run. The menu is closed before the click, and the
            // return value lets tests assert the command was available.
            ToolStripMenuItem menu = Menu(szMenu);
            menu.ShowDropDown();
            ToolStripItem item = TestHost.Private<ToolStripItem>(menu, szItem);
            bool bEnabled = item.Enabled;
            menu.HideDropDown();
            if (bEnabled) item.PerformClick();
            return bEnabled;
        }

        /// <summary>Clicks a button of a tool strip of the top panel when it is enabled.</summary>
        private static bool ClickTool(string szStrip, string szItem)
        {
            // Same pattern for tool strip buttons, with no menu to open.
            object top = TestHost.Private<object>(TestHost.Ctrl, "toolPanelTop");
            ToolStripItem item = TestHost.Private<ToolStripItem>(TestHost.Private<object>(top, szStrip), szItem);
            if (item.Enabled) item.PerformClick();
            return item.Enabled;
        }

        private static string Text()
        {
            string szText = null;
            TestHost.Ctrl.ActiveDocument.MedEditor.GetPureTextData(ref szText);
            return szText;
        }

        private static RichTextBox Rtb()
        {
            // The editor's private m_rtb box; selections made on it are what the commands act on.
            return TestHost.Private<RichTextBox>(TestHost.Ctrl.ActiveDocument.MedEditor, "m_rtb");
        }

        private static void Select(string szText)
        {
            // Selects only the first occurrence, and uses the searched text as the failure message
            // when it is absent.
            int nIndex = Rtb().Text.IndexOf(szText);
            Assert.True(nIndex >= 0, szText);
            Rtb().Select(nIndex, szText.Length);
        }

        /// <summary>Lets the clipboard watcher (a 300 ms timer) see the last copy.</summary>
        private static void WaitClipboard()
        {
            // Eight rounds of a 100 ms sleep plus a pump give about 800 ms, more than two ticks of
            // the 300 ms timer, with pending messages run each round.
            for (int i = 0; i < 8; i++) { System.Threading.Thread.Sleep(100); TestHost.Pump(); }
        }

        /// <summary>A user of department 0301 with the everyday rights but not CopyToDocument.</summary>
        private static void AddUserWithoutCopyRight()
        {
            // ON CONFLICT DO NOTHING lets the inserts run again when the user or its rights
            // already exist. The rights list has no CopyToDocument entry.
            DataAccess.ExecuteSql("INSERT INTO users (user_id, user_name, dept_code, user_role, user_power) "
                + "VALUES ('D901', '周医生', '0301', 'Doctor', 'Modify') ON CONFLICT DO NOTHING");
            DataAccess.ExecuteSql("INSERT INTO user_rights (user_id, right_code) SELECT 'D901', r FROM unnest(ARRAY["
                + "'JalleRixtem', 'CreateDocument', 'OpenDocument', 'SaveDocument', 'EditDocument']) AS r ON CONFLICT DO NOTHING");
        }
        #endregion

        [Fact]
        public void Job09_Editing_UndoRedoCutCopyPasteSelectAll()
        {
            Begin();
            NewRecord();
            TestHost.Run(() =>
            {
                // With the caret at the end, 全选 must still select all the text. Both sides drop
                // trailing newlines before they are compared.
                Rtb().Select(Rtb().TextLength, 0);                 // 全选 from the end of the text, which ends in a newline
                Assert.True(Click("menuEdit", "mnuSelectAllText"));
                Assert.Equal(Text().TrimEnd('\n'), Rtb().SelectedText.TrimEnd('\n'));

                Select("日常病程记录");
                // Copy without format must put plain text and no RTF on the clipboard, while copy
                // with format adds RTF.
                Assert.True(Click("menuEdit", "mnuCopyNoFormat"));
                Assert.Equal("日常病程记录", Clipboard.GetText());
                Assert.False(Clipboard.ContainsData(DataFormats.Rtf));
                Select("继续抗感染治疗。");
                Assert.True(Click("menuEdit", "mnuCopyByFormat"));
                Assert.True(Clipboard.ContainsData(DataFormats.Rtf));

                // Cut removes the selection, undo brings it back and redo removes it again. The
                // later paste shows the cut text is what the clipboard then holds.
                Assert.True(Click("menuEdit", "mnuCut"));
                Assert.DoesNotContain("继续抗感染治疗。", Text());
                Assert.True(Click("menuEdit", "mnuUndo"));
                Assert.Contains("继续抗感染治疗。", Text());
                Assert.True(Click("menuEdit", "mnuRedo"));
                Assert.DoesNotContain("继续抗感染治疗。", Text());

                Rtb().Select(0, 0);
                // Pasting at the start puts the cut sentence before the heading, and the editor
                // must then count as modified.
                Assert.True(Click("menuEdit", "mnuPaste"));
                Assert.StartsWith("继续抗感染治疗。日常病程记录", Text());
                Assert.True(TestHost.Ctrl.ActiveDocument.MedEditor.IsModified);

                // The context menu of a right click in the record pastes too.
                typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(Rtb(), new object[] { new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0) });
                // OnMouseUp is invoked by reflection with the right button in place of a real
                // right click. The shared DocumentContextMenu must then be visible with its paste
                // item enabled. The menu is closed before PerformClick, and the paste puts the
                // sentence in front once more.
                ToolStripItem popupPaste = TestHost.Private<ToolStripItem>(TestHost.Ctrl.DocumentContextMenu, "mnuPaste");
                Assert.True(TestHost.Ctrl.DocumentContextMenu.Visible && popupPaste.Enabled);
                TestHost.Ctrl.DocumentContextMenu.Close();
                popupPaste.PerformClick();
                Assert.StartsWith("继续抗感染治疗。继续抗感染治疗。日常病程记录", Text());
            });
        }

        [Fact]
        public void CopyRules_PasteIntoAnotherPatientNeedsTheCopyRight()
        {
            // The user without the copy right is added before any login as that user.
            AddUserWithoutCopyRight();
            // D901 copies from P001's record: pasting into P001's own record is allowed.
            Begin("D901", "P001", "2");
            NewRecord();
            TestHost.Run(() => { Select("双肺湿啰音"); Assert.True(Click("menuEdit", "mnuCopyNoFormat")); });
            WaitClipboard();
            // Once the watcher has seen the copy, CopyHelper records P001 as the patient the
            // copied text came from.
            Assert.Equal("P001", TestHost.Run(() => CopyHelper.Instance.PatientID));
            TestHost.Run(() => { Rtb().Select(0, 0); Click("menuEdit", "mnuPaste"); });
            Assert.StartsWith("双肺湿啰音日常病程记录", TestHost.Run(() => Text()));
            // An empty message list means the paste into the same patient's record was not
            // refused.
            Assert.Empty(TestHost.Messages);

            // Into P002's record it is refused, by paste and by select-paste alike.
            Begin("D901", "P002", "1");
            Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.CreateDocument("OP_MZBL_01", null)));
            // Paste is enabled but refused. No is set up before select-paste to choose plain text
            // there, and that paste is refused as well, so the new record's text stays unchanged.
            TestHost.Run(() => { Rtb().Select(0, 0); Assert.True(Click("menuEdit", "mnuPaste")); });
            TestHost.Answer(DialogResult.No);
            TestHost.Run(() => Assert.True(Click("menuEdit", "mnuSelectPaste")));
            Assert.StartsWith("门诊病历", TestHost.Run(() => Text()));
            // Begin cleared Messages at this login, so the count covers only the two refused
            // commands.
            Assert.Equal(2, TestHost.Messages.Count(m => m.Contains("您没有权限在多病人的病历间拷贝")));

            // D001 holds CopyToDocument: the same paste goes through (plain text chosen in select-paste).
            Begin("D001", "P002", "1");
            Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.CreateDocument("OP_MZBL_01", null)));
            // The clipboard still holds the copy from P001's record, and for a user with the right
            // it now lands in P002's record.
            TestHost.Answer(DialogResult.No);
            TestHost.Run(() => { Rtb().Select(0, 0); Assert.True(Click("menuEdit", "mnuSelectPaste")); });
            Assert.StartsWith("双肺湿啰音门诊病历", TestHost.Run(() => Text()));
            Assert.DoesNotContain(TestHost.Messages, m => m.Contains("您没有权限"));
        }

        [Fact]
        public void ClipboardWindow_CollectsCopiesAndPastesTheClickedItem()
        {
            Begin();
            NewRecord();
            // mnuClipboard must be enabled and must show the clipboard window.
            TestHost.Run(() => Assert.True(Click("menuEdit", "mnuClipboard")));
            Assert.True(TestHost.Run(() => TestHost.Ctrl.ClipboardForm.Visible));
            TestHost.Run(() =>
            {
                // The record is activated and focused again before copying, since the clipboard
                // window was just shown.
                TestHost.Ctrl.ActiveDocument.DockHandler.Activate();
                Rtb().Focus();
                Select("咳嗽减轻");
                Assert.True(ClickTool("funcToolStrip", "toolbtnCopy"));
            });
            WaitClipboard();
            TestHost.Run(() =>
            {
                Panel list = TestHost.Private<Panel>(TestHost.Ctrl.ClipboardForm, "pnlClipboardList");
                // The newest entry is the last control. Its Tag holds the source patient, and the
                // counter shows the item count against a limit of 30.
                ClipboardItem item = list.Controls.OfType<ClipboardItem>().Last();
                Assert.Equal("咳嗽减轻", item.DisplayData);
                Assert.Equal("P001", item.Tag);
                Assert.Equal(list.Controls.Count + "/30", TestHost.Private<Label>(TestHost.Ctrl.ClipboardForm, "lblItemCount").Text);

                // Other text goes on the clipboard first, so the paste after the click can only
                // come from the item.
                Clipboard.SetText("别的内容");
                Rtb().Select(0, 0);
                // OnMouseClick is invoked with a left click; the item must become selected and its
                // text be pasted at the start.
                typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(item, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0) });
                Assert.True(item.Selected);
                Assert.StartsWith("咳嗽减轻日常病程记录", Text());
            });
            // The window put the item back on the clipboard as RTF only; select-paste as plain text takes its text.
            TestHost.Answer(DialogResult.No);
            TestHost.Run(() => { Rtb().Select(0, 0); Assert.True(Click("menuEdit", "mnuSelectPaste")); });
            // The item's text now appears twice before the heading.
            Assert.StartsWith("咳嗽减轻咳嗽减轻日常病程记录", TestHost.Run(() => Text()));
        }

        [Fact]
        public void ClipboardWindow_PopsUpOnTheSecondCopyWithBothCopies()
        {
            Begin();
            NewRecord();
            // A clipboard window left from an earlier test is disposed, so the window checked here
            // is the one the copies bring up.
            TestHost.Run(() => { if (TestHost.Ctrl.ClipboardForm != null) TestHost.Ctrl.ClipboardForm.Dispose(); });
            // AutoPopup is turned on for this test only, and finally writes false back so other
            // tests get no popup.
            SystemConfig.WriteConfigData("ClipboardForm.AutoPopup", true.ToString());
            try
            {
                foreach (string szText in new[] { "咳嗽减轻", "体温正常" })
                {
                    TestHost.Run(() =>
                    {
                        Rtb().Focus();
                        Select(szText);
                        Assert.True(ClickTool("funcToolStrip", "toolbtnCopy"));
                    });
                    WaitClipboard();
                }
                TestHost.Run(() =>
                {
                    Panel list = TestHost.Private<Panel>(TestHost.Ctrl.ClipboardForm, "pnlClipboardList");
                    // Both copies must be listed, oldest first.
                    Assert.Equal(new[] { "咳嗽减轻", "体温正常" }, list.Controls.OfType<ClipboardItem>().Select(i => i.DisplayData.ToString()));
                });
            }
            finally
            {
                SystemConfig.WriteConfigData("ClipboardForm.AutoPopup", false.ToString());
            }
        }

        [Fact]
        public void FindReplace_ReplacesOneOrAllAndLocksOnReadOnlyRecords()
        {
            Begin();
            NewRecord();
            // The selection 病程 becomes the dialog's search text, and Pump runs before the dialog's
            // controls are read.
            TestHost.Run(() => { Select("病程"); Assert.True(Click("menuEdit", "mnuFindReplace")); });
            TestHost.Pump();
            TestHost.Run(() =>
            {
                Form form = TestHost.Private<Form>(TestHost.Ctrl, "m_FindReplaceForm");
                TextBox txtFind = TestHost.Private<TextBox>(form, "txtFindText");
                TextBox txtReplace = TestHost.Private<TextBox>(form, "txtReplaceText");
                Button btnReplace = TestHost.Private<Button>(form, "btnReplace");
                Button btnReplaceAll = TestHost.Private<Button>(form, "btnReplaceAll");
                Assert.Equal("病程", txtFind.Text);          // the selection becomes the search text
                txtReplace.Text = "病程";
                Assert.False(btnReplaceAll.Enabled);         // same text: nothing to replace

                // TEMPLET_TEXT holds two fullwidth commas, and find next from the start selects
                // the first of them.
                txtFind.Text = "，";
                txtReplace.Text = ",";
                Rtb().Select(0, 0);
                TestHost.Private<Button>(form, "btnFindNext").PerformClick();
                Assert.Equal("，", Rtb().SelectedText);
                btnReplace.PerformClick();                    // replaces this one and finds the next
                // After one replace there is one ASCII comma and the second fullwidth comma is
                // selected. Replace all then converts the rest, leaving 0 fullwidth and 2 ASCII
                // commas.
                Assert.Equal(1, Text().Count(c => c == ','));
                Assert.Equal("，", Rtb().SelectedText);
                btnReplaceAll.PerformClick();
                Assert.DoesNotContain("，", Text());
                Assert.Equal(2, Text().Count(c => c == ','));

                // A saved record opened read-only still finds, but the replace controls are locked.
                TestHost.Ctrl.CloseDocument(TestHost.Ctrl.ActiveDocument, false, true);
                // The new record is closed without asking and the stored record opened. The same
                // dialog is read again after Pump.
                Assert.Equal(0, TestHost.Ctrl.OpenDocument("P001_IP_RYJL_01_20240601090000_1"));
            });
            TestHost.Pump();
            TestHost.Run(() =>
            {
                Form form = TestHost.Private<Form>(TestHost.Ctrl, "m_FindReplaceForm");
                TextBox txtReplace = TestHost.Private<TextBox>(form, "txtReplaceText");
                Button btnReplaceAll = TestHost.Private<Button>(form, "btnReplaceAll");
                Assert.Equal(DocumentState.ReadOnly, TestHost.Ctrl.ActiveDocument.Document.DocState);
                Assert.True(TestHost.Private<Button>(form, "btnFindNext").Enabled);
                Assert.False(txtReplace.Enabled);
                Assert.False(btnReplaceAll.Enabled);
            });
        }

        [Fact]
        public void Job10_Format_FontStyleColourAlignLineSpaceBrush()
        {
            Begin();
            NewRecord();
            TestHost.Run(() =>
            {
                // Bold comes from the menu; italic, underline and red come from the edit tool
                // strip, all applied to the heading.
                Select("日常病程记录");
                Assert.True(Click("menuFormat", "mnuBold"));
                Assert.True(ClickTool("editToolStrip", "toolbtnItalic"));
                Assert.True(ClickTool("editToolStrip", "toolbtnUnderline"));
                Assert.True(ClickTool("editToolStrip", "toolbtnFontColorRed"));
                Font font = Rtb().SelectionFont;
                Assert.True(font.Bold && font.Italic && font.Underline);
                Assert.Equal(Color.Red.ToArgb(), Rtb().SelectionColor.ToArgb());
                // The default font size is compared with the system option to one decimal place.
                Assert.True(Click("menuFormat", "mnuDefaultFontSize"));
                Assert.Equal(SystemParam.Instance.SystemOption.DefaultFontSize, Rtb().SelectionFont.SizeInPoints, 1);

                Assert.True(Click("menuFormat", "mnuParaCenterAlign"));
                Assert.Equal(HorizontalAlignment.Center, Rtb().SelectionAlignment);
                // 1.5 line spacing is stored as 150 in the editor's private m_nLineSpace.
                Assert.True(Click("menuFormat", "mnuLineSpace15"));
                Assert.Equal(150, TestHost.Private<int>(TestHost.Ctrl.ActiveDocument.MedEditor, "m_nLineSpace"));

                // Format brush: take the heading's format and lay it on other text.
                Assert.True(Click("menuFormat", "mnuSelectFormatBrush"));
                // With the heading still selected, the brush took its format. Applying it to
                // another selection makes that text bold, italic and red.
                Select("继续抗感染治疗");
                Assert.True(Click("menuFormat", "mnuApplyFormatBrush"));
                Assert.True(Rtb().SelectionFont.Bold && Rtb().SelectionFont.Italic);
                Assert.Equal(Color.Red.ToArgb(), Rtb().SelectionColor.ToArgb());

                // Super- and subscript from the edit tool strip.
                Rtb().Select(Rtb().TextLength, 0);
                // H2O is added at the end and its 2 selected. Subscript shows it as ₂ in the plain
                // text and checks the button.
                TestHost.Ctrl.ActiveDocument.MedEditor.InsertString("H2O");
                Select("2");
                Assert.True(ClickTool("editToolStrip", "toolbtnSubscript"));
                Assert.Contains("H₂O", Text());
                Assert.True(TestHost.Private<ToolStripButton>(TestHost.Private<object>(TestHost.Private<object>(TestHost.Ctrl, "toolPanelTop"), "editToolStrip"), "toolbtnSubscript").Checked);
                Assert.True(ClickTool("editToolStrip", "toolbtnSubscript"));   // a second click takes it back
                Assert.Contains("H2O", Text());
            });
        }

        [Fact]
        public void Format_AlignmentInWrappedFirstParagraph()
        {
            Begin();
            NewRecord();
            TestHost.Run(() =>
            {
                // A first paragraph long enough to wrap, the caret at its end (in its wrapped part).
                Rtb().Select(0, 0);
                // Twenty copies of a 12-character phrase, 240 characters, go before the heading
                // with no newline. The first paragraph becomes those characters plus 日常病程记录, and
                // the caret is then put at its first newline.
                TestHost.Ctrl.ActiveDocument.MedEditor.InsertString(string.Concat(Enumerable.Repeat("患者咳嗽咳痰三天伴发热，", 20)));
                Rtb().Select(Rtb().Text.IndexOf('\n'), 0);
                Assert.True(ClickTool("editToolStrip", "toolbtnAlignCenter"));
                // The centring must show in the editor's ParagraphStyle.
                Assert.Equal(JalleRix.PadWrapper.AlignStyle.Center, TestHost.Ctrl.ActiveDocument.MedEditor.ParagraphStyle.AlignStyle);
                Assert.True(Click("menuFormat", "mnuParaRightAlign"));
                Rtb().Select(0, 0);
                // Right alignment set with the caret at the paragraph's end shows at its start
                // too, so it covers the whole first paragraph.
                Assert.Equal(HorizontalAlignment.Right, Rtb().SelectionAlignment);
                Rtb().Select(Rtb().TextLength, 0);                // the next paragraphs keep theirs
                Assert.Equal(HorizontalAlignment.Left, Rtb().SelectionAlignment);
            });
        }

        [Fact]
        public void Format_BoldOnTwoLinesSelectedWithShiftDown()
        {
            Begin();
            NewRecord();
            // A third line is appended after the templet's final newline.
            TestHost.Run(() => { Rtb().Select(Rtb().TextLength, 0); TestHost.Ctrl.ActiveDocument.MedEditor.InsertString("查体：咽充血。"); });

            // Shift+Down twice from the start, pressed for real
            TestHost.PressKeys(() => { Rtb().Select(0, 0); Rtb().Focus(); }, "shift+Down shift+Down");
            // Real key presses may take time to arrive, so the selection is polled every 100 ms,
            // up to 50 times or about 5 s, until it holds two newlines.
            for (int i = 0; i < 50 && TestHost.Run(() => Rtb().SelectedText).Count(c => c == '\n') < 2; i++)
                System.Threading.Thread.Sleep(100);
            TestHost.Run(() =>
            {
                // Two Shift+Down presses from the start select exactly the two templet lines. Bold
                // must keep that selection and leave the third line's first character unbolded.
                Assert.Equal(TEMPLET_TEXT, Rtb().SelectedText);
                Assert.True(Click("menuFormat", "mnuBold"));
                Assert.Equal(TEMPLET_TEXT, Rtb().SelectedText);
                Select("查");
                Assert.False(Rtb().SelectionFont.Bold);
            });
        }

        [Fact]
        public void Job12_Tables_InsertEditSelectAlignBorderMergeDelete()
        {
            Begin();
            NewRecord();
            // OK is set up to accept the dialog the insert-table command raises.
            TestHost.Answer(DialogResult.OK);                 // 3 rows, 3 columns
            TestHost.Run(() =>
            {
                Rtb().Select(Rtb().TextLength, 0);
                Assert.True(Click("menuTable", "mnuInsertTable"));
                // In the plain text a table is a [table ...] header line, one line per row with
                // tab-separated cells, then [/table]. Three cells give 2 tabs per row.
                Assert.Contains("[table border=all valign=top]\n\t\t\n\t\t\n\t\t\n[/table]", Text());
                // nRow is the offset where the first row starts, right after the header line.
                int nRow = Text().IndexOf("valign=top]\n") + "valign=top]\n".Length;
                Rtb().Select(nRow, 0);
                // Inserting a row below and a column to the right gives 4 rows of 4 cells (3 tabs
                // each). Deleting a row and a column brings back 3 rows of 3.
                Assert.True(ClickTool("tableToolStrip", "toolbtnInsertRowUnder"));
                Assert.True(Click("menuTable", "mnuInsertColumnRight"));
                Assert.Contains("]\n\t\t\t\n\t\t\t\n\t\t\t\n\t\t\t\n[/table]", Text());
                Assert.True(Click("menuTable", "mnuDeleteRow"));
                Assert.True(ClickTool("tableToolStrip", "toolbtnDeleteColumn"));
                Assert.Contains("]\n\t\t\n\t\t\n\t\t\n[/table]", Text());

                Rtb().Select(nRow, 0);
                // A is typed into the first cell, and select cell must then select just A.
                Rtb().SelectedText = "A";
                Rtb().Select(nRow, 0);
                Assert.True(Click("menuTable", "mnuSelectCell"));
                Assert.Equal("A", Rtb().SelectedText);
                // Cell alignment and borders show as header attributes. After none and then top,
                // the header reads valign=center border=top, in that order.
                Assert.True(Click("menuTable", "mnuCellAlignCenter"));
                Assert.True(Click("menuTable", "mnuCellBorderNone"));
                Assert.True(Click("menuTable", "mnuCellBorderTop"));
                Assert.Contains("[table valign=center border=top]", Text());

                // nRow is found again because the header changed length, and nRow + 1 is just
                // after A.
                nRow = Text().IndexOf("border=top]\n") + "border=top]\n".Length;
                Rtb().Select(nRow + 1, 0);
                // Splitting gives the first row a fourth cell, and merging at the row start takes
                // it back to three.
                Assert.True(Click("menuTable", "mnuSplitCell"));
                Assert.Contains("]\nA\t\t\t\n", Text());
                Rtb().Select(nRow, 0);
                Assert.True(Click("menuTable", "mnuMergeCell"));
                Assert.Contains("]\nA\t\t\n", Text());

                Assert.True(Click("menuTable", "mnuDeleteTable"));
                Assert.DoesNotContain("[table", Text());
                Assert.DoesNotContain("[/table]", Text());

                // 选中表格 takes the table's markup alone, and 查找下一个 goes on after it.
                string szHead = "[table border=all valign=top]\n";
                Rtb().Select(Rtb().TextLength, 0);
                TestHost.Answer(DialogResult.OK);
                // Two tables are appended. nHead is the first header, and select table is used
                // from the first table's first row.
                Assert.True(Click("menuTable", "mnuInsertTable"));
                TestHost.Answer(DialogResult.OK);
                Assert.True(Click("menuTable", "mnuInsertTable"));
                int nHead = Text().IndexOf(szHead);
                Rtb().Select(nHead + szHead.Length, 0);
                Assert.True(Click("menuTable", "mnuSelectTable"));
                Assert.Equal(szHead + "\t\t\n\t\t\n\t\t\n[/table]", Rtb().SelectedText);
                // FindNextText from the selected table returns 0 and must land on the next header
                // after the first, that of the second table.
                Assert.Equal(0, TestHost.Ctrl.ActiveDocument.MedEditor.FindNextText("[table"));
                Assert.Equal(Text().IndexOf(szHead, nHead + 1), Rtb().SelectionStart);

                // A row inserted below keeps the caret in its row, so the next insert above lands above that row.
                Rtb().Select(nHead + szHead.Length, 0);
                Rtb().SelectedText = "R1";
                Rtb().Select(nHead + szHead.Length, 0);
                // R1 marks the first row. Insert-under adds an empty row after it while the caret
                // stays in R1's row, so insert-up adds one before it. The table then reads: empty,
                // R1, and three empty rows.
                Assert.True(ClickTool("tableToolStrip", "toolbtnInsertRowUnder"));
                Assert.True(ClickTool("tableToolStrip", "toolbtnInsertRowUp"));
                Assert.StartsWith(szHead + "\t\t\nR1\t\t\n\t\t\n\t\t\n\t\t\n[/table]", Text().Substring(nHead));
            });
        }

    }
}
