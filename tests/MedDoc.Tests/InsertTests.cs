/*
 * Drives the record window through its 插入 and 编辑 menus, the character tool strip, the context menu
 * and the docked helper windows, then checks the record's plain text. Each test opens a new or
 * stored record, runs its steps inside TestHost.Run and closes every record in a finally block, so
 * the next test starts with none open. Non-public event handlers are invoked by name through
 * reflection. Dialogs that a click opens are answered by callbacks registered with TestHost.Answer
 * before that click. DocText reads back the editor's pure text, with paragraphs separated by \n,
 * and the assertions compare against it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using JalleRix.CtrlsLib;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Document;
using JalleRix.PadWrapper;
using Xunit;

namespace MedDoc.Tests
{
    /// <summary>
    /// Job 11 (insert) and job 20 (structure view, split view, paragraph marks, element properties, conversion to
    /// text), started from the 插入 and 编辑 menus, the character tool strip, the context menu and the dock windows.
    /// </summary>
    public class InsertTests
    {
        #region helpers
        /// <summary>
        /// Doc reads the active document on every use, so after CreateDocument or OpenDocument it
        /// refers to the record just opened.
        /// </summary>
        private static IDocumentForm Doc { get { return TestHost.Ctrl.ActiveDocument; } }

        private static string DocText()
        {
            // The text comes back through the ref parameter of GetPureTextData rather than as a
            // return value.
            string szText = null;
            Doc.MedEditor.GetPureTextData(ref szText);
            return szText;
        }

        /// <summary>Logs in, makes a new record of the type and puts the caret at its end.</summary>
        private static void NewRecord(string szDocTypeID)
        {
            TestHost.Login();
            // Messages are cleared after logging in, so assertions on shown messages see only what
            // this test causes.
            TestHost.Messages.Clear();
            TestHost.Run(() =>
            {
                // CreateDocument returns 0 on success.
                Assert.Equal(0, TestHost.Ctrl.CreateDocument(szDocTypeID, null));
                // With the caret at the end, inserted text follows the template's last line: the
                // first test expects the template to end with "日常病程记录\n".
                Doc.MedEditor.SetCursorPos(true);
            });
        }

        private static void CloseRecords()
        {
            TestHost.Run(() =>
            {
                // The save question is answered No only when some open record has unsaved changes,
                // so closing discards them and does not stop on the prompt.
                if (TestHost.Ctrl.Documents.OfType<IDocumentForm>().Any(d => d.IsNeedSaved))
                    TestHost.Answer(DialogResult.No);
                TestHost.Ctrl.CloseAllDocuments();
            });
        }

        private static ToolStripMenuItem MainMenu(string szMenu)
        {
            // The menu item sits two levels down: the window's toolPanelTop field, then that
            // object's mainMenu field, then the named item.
            object top = TestHost.Private<object>(TestHost.Ctrl, "toolPanelTop");
            return TestHost.Private<ToolStripMenuItem>(TestHost.Private<object>(top, "mainMenu"), szMenu);
        }

        /// <summary>Opens the menu as a user does (its items are built and enabled then) and clicks the item held in the field.</summary>
        private static void Click(string szMenu, string szItem)
        {
            ToolStripMenuItem menu = MainMenu(szMenu);
            menu.ShowDropDown();
            ToolStripItem item = TestHost.Private<ToolStripItem>(menu, szItem);
            // The item's field name is the assertion message, so a failure shows which item was
            // disabled or hidden.
            Assert.True(item.Enabled && item.Available, szItem);
            item.PerformClick();
            // Closing the menu again lets the next Click open it afresh, which rebuilds and
            // re-enables its items.
            menu.HideDropDown();
        }

        private static void Handler(object target, string szMethod, params object[] args)
        {
            // Only non-public instance methods are found, and any exception the handler throws
            // arrives wrapped in a TargetInvocationException.
            target.GetType().GetMethod(szMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        private static void SetSerialWriting(bool bSerial)
        {
            // SystemOption is shared through the SystemParam singleton, so a change here lasts
            // into later steps and tests until it is set again.
            SystemOption option = SystemParam.Instance.SystemOption;
            option.GetType().GetProperty("WritingBySerial").SetValue(option, bSerial);
        }

        /// <summary>Answers the stand-in editor's prompt with the given field values.</summary>
        private static void AnswerPrompt(params string[] values)
        {
            TestHost.Answer(f =>
            {
                // Boxes are filled in the order the form's Controls collection holds them; with
                // fewer values than boxes the remaining boxes keep their text.
                TextBox[] boxes = f.Controls.OfType<TextBox>().ToArray();
                for (int i = 0; i < values.Length; i++)
                    boxes[i].Text = values[i];
                return DialogResult.OK;
            });
        }

        /// <summary>Answers the stand-in editor's library window by choosing its first entry.</summary>
        private static void AnswerLibrary()
        {
            TestHost.Answer(f =>
            {
                // Single throws unless the window has exactly one ListBox, and index 0 picks its
                // first entry.
                f.Controls.OfType<ListBox>().Single().SelectedIndex = 0;
                return DialogResult.OK;
            });
        }
        #endregion

        [Fact]
        public void Job11_Insert_DateCharsTermIcdFromWindows()
        {
            // The expected text at the end traces each insert in order: the date, → from the
            // special characters, ℃ from the tool strip, 发热 from the first 症状 term and 2型糖尿病 from
            // the first ICD row.
            NewRecord("IP_BCJL_02");
            try
            {
                TestHost.Run(() =>
                {
                    //插入日期时间: the second format of DateTime.xml is yyyy-MM-dd
                    Click("menuInsert", "mnuInsertDateTime");
                    object dateForm = TestHost.Private<object>(TestHost.Ctrl, "m_DateTimeForm");
                    ListBox formats = TestHost.Private<ListBox>(dateForm, "listBox1");
                    // The format is selected first and the double-click handler is then called
                    // directly, because the handler acts on the list's current selection.
                    formats.SelectedIndex = 1;
                    Handler(dateForm, "listBox1_DoubleClick", formats, EventArgs.Empty);
                    Assert.EndsWith("日常病程记录\n" + DateTime.Now.ToString("yyyy-MM-dd"), DocText());

                    //插入特殊字符: the last group is unfolded; its first character
                    Click("menuInsert", "mnuInsertSpecialChar");
                    Control charForm = TestHost.Private<Control>(TestHost.Ctrl, "m_SpecialCharForm");
                    // The characters panel is the first child of the window's last control, which
                    // holds the unfolded last group.
                    CharsPanel chars = (CharsPanel)charForm.Controls.Cast<Control>().Last().Controls[0];
                    chars.SelectedItem = TestHost.Private<List<CharItem>>(chars, "m_lstCharItems")[0];
                    Handler(charForm, "CharsPanel_CharDoubleClick", chars, EventArgs.Empty);

                    //常用字符 tool strip: ℃
                    ToolStrip charStrip = TestHost.Private<ToolStrip>(TestHost.Private<object>(TestHost.Ctrl, "toolPanelBottom"), "charToolStrip");
                    charStrip.Items[0].PerformClick();

                    //插入医学术语
                    Click("menuInsert", "mnuInsertCommonTerm");
                    object termForm = TestHost.Private<object>(TestHost.Ctrl, "m_MedicalTermForm");
                    // Single throws unless exactly one root node is titled 症状; its first child is
                    // the term inserted.
                    TreeNode term = TestHost.Private<TreeView>(termForm, "treeTerms").Nodes.Cast<TreeNode>().Single(n => n.Text == "症状").Nodes[0];
                    Handler(termForm, "treeTerms_NodeMouseDoubleClick", null, new TreeNodeMouseClickEventArgs(term, MouseButtons.Left, 2, 0, 0));

                    //插入ICD诊断: the list starts with every diagnosis, ordered by code
                    Click("menuInsert", "munInsertICD");
                    object icdForm = TestHost.Private<object>(TestHost.Ctrl, "m_IcdQueryForm");
                    ListView diagnoses = TestHost.Private<ListView>(icdForm, "lvDiagnoses");
                    System.Drawing.Rectangle bounds = diagnoses.Items[0].Bounds;
                    // The point lies 5 pixels right and 3 down from the first row's corner, so the
                    // handler's hit test lands on row 0.
                    Handler(icdForm, "lvDiagnoses_MouseDoubleClick", diagnoses, new MouseEventArgs(MouseButtons.Left, 2, bounds.X + 5, bounds.Y + 3, 0));

                    Assert.EndsWith(DateTime.Now.ToString("yyyy-MM-dd") + "→℃发热2型糖尿病", DocText());
                    // IsModified must be true after the inserts.
                    Assert.True(Doc.MedEditor.IsModified);
                });
            }
            finally { CloseRecords(); }
        }

        [Fact]
        public void InsertMenu_EditorCommands_LinePageFormulaImagesVectorElements()
        {
            NewRecord("IP_BCJL_02");
            try
            {
                TestHost.Run(() =>
                {
                    // Each command is answered, where it opens a window, by an AnswerPrompt or
                    // AnswerLibrary queued just before its Click.
                    Click("menuInsert", "mnuInsertLine");
                    Click("menuInsert", "mnuInsertPageBreak");
                    AnswerPrompt("BMI=体重/身高²");
                    Click("menuInsert", "mnuInsertExpression");
                    AnswerLibrary();
                    Click("menuInsert", "mnuInsertLibImage");
                    AnswerLibrary();
                    Click("menuInsert", "mnuInsertVector");
                    AnswerPrompt("体温", "36.5");
                    Click("menuInsert", "mnuInsertSimpleElement");
                    AnswerPrompt("神志", "清楚/模糊");
                    Click("menuInsert", "mnuInsertComplexElement");
                    //a cancelled local image inserts nothing
                    Click("menuInsert", "mnuInsertLocalImage");

                    string[] lines = DocText().Split('\n');
                    Assert.Equal(new string('─', 40), lines[1]);
                    Assert.Equal("[page]", lines[2]);
                    // Backslashes are turned into slashes so the image and vector paths match
                    // either separator. The $ anchor proves nothing came after the complex
                    // element: the cancelled local image added no text, and the options "清楚/模糊"
                    // come out as |清楚|模糊.
                    Assert.Matches(@"^\[formula BMI=体重/身高²\]\[image .*EditorLib/Pictures/Blank\.png\]\[vector .*EditorLib/Vectors/Blank\.svg\]\[体温:36\.5\]\[神志:\|清楚\|模糊\]$",
                        lines[3].Replace('\\', '/'));
                });
            }
            finally { CloseRecords(); }
        }

        [Fact]
        public void InsertDocument_SubRecord_PastedOnlyWithSerialWriting()
        {
            NewRecord("IP_BCJL_02");
            try
            {
                TestHost.Run(() =>
                {
                    //serial writing off: the item is hidden
                    SetSerialWriting(false);
                    ToolStripMenuItem menu = MainMenu("menuInsert");
                    menu.ShowDropDown();
                    Assert.False(TestHost.Private<ToolStripItem>(menu, "mnuInsertDocument").Available);
                    menu.HideDropDown();
                    // Serial writing is switched back on for the rest of the test, and stays on
                    // afterwards.
                    SetSerialWriting(true);

                    //under template review, an unreviewed template still shown after its folder is selected is refused
                    Exception error = null;
                    // The callback does its work through BeginInvoke and returns None, so the
                    // template window is already showing when the delegate runs; the delegate
                    // closes the window itself by setting Cancel.
                    TestHost.Answer(f =>
                    {
                        f.BeginInvoke((MethodInvoker)delegate
                        {
                            SystemOption option = SystemParam.Instance.SystemOption;
                            // Template review is switched on only while this window is open, and
                            // switched off again after the catch so it is reset even when a step
                            // throws.
                            option.GetType().GetProperty("NeedCheckTemplet").SetValue(option, true);
                            try
                            {
                                TreeView tree = TestHost.Private<TreeView>(f, "treeView1");
                                TreeNode folder = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "日常病程记录");
                                // The loop descends two levels, always through the first child,
                                // expanding each node before its Nodes are read.
                                for (int i = 0; i < 2; i++) { folder.Expand(); folder = folder.Nodes[0]; }
                                folder.Expand();
                                ((TempletInfo)folder.Nodes[0].Tag).CheckStatus = TempletCheckStatus.NotCheck;
                                tree.SelectedNode = folder.Nodes[0];
                                // Selecting the template and then its folder leaves the template
                                // listed while the folder is the selection, the case the refusal
                                // must cover.
                                tree.SelectedNode = folder;
                                TestHost.Private<Button>(f, "btnInsert").PerformClick();
                            }
                            catch (Exception ex) { error = ex; }
                            option.GetType().GetProperty("NeedCheckTemplet").SetValue(option, false);
                            f.DialogResult = DialogResult.Cancel;
                        });
                        return DialogResult.None;
                    });
                    Click("menuInsert", "mnuInsertDocument");
                    Assert.Null(error);
                    Assert.Contains(TestHost.Messages, m => m.Contains("模板尚未审核通过"));
                    // Text from the refused template must not have reached the record.
                    Assert.DoesNotContain("双肺湿啰音", DocText());

                    List<string> types = null;
                    TestHost.Answer(f =>
                    {
                        TreeView tree = TestHost.Private<TreeView>(f, "treeView1");
                        types = tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToList();
                        tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "首次病程记录");
                        TestHost.Private<Button>(f, "btnInsert").PerformClick();
                        // The callback returns whatever DialogResult the insert button set on the
                        // form.
                        return f.DialogResult;
                    });
                    Click("menuInsert", "mnuInsertDocument");
                    // The window's top nodes must list the three record types in this order.
                    Assert.Equal(new[] { "首次病程记录", "日常病程记录", "上级医师查房记录" }, types);
                    Assert.Contains("日常病程记录\n", DocText());
                    // The record keeps its own title line and gains the inserted record's title
                    // and its three section headings.
                    Assert.Contains("首次病程记录\n病例特点：\n拟诊讨论：\n诊疗计划：", DocText());
                });
            }
            finally { CloseRecords(); }
        }

        [Fact]
        public void PopupMenu_InsertUserName_RightAligned()
        {
            NewRecord("IP_BCJL_02");
            try
            {
                TestHost.Run(() =>
                {
                    // The document's popup handler is called directly to build the context menu,
                    // whose items live in the main window's popupMenu field.
                    Handler(Doc, "medEditor1_CustomPopupMenu", null, EventArgs.Empty);
                    ContextMenuStrip popup = TestHost.Private<ContextMenuStrip>(TestHost.Ctrl, "popupMenu");
                    TestHost.Private<ToolStripItem>(popup, "mnuInsertUserName").PerformClick();
                    popup.Close();
                    Assert.EndsWith("\n" + SystemParam.Instance.UserInfo.Name, DocText());
                    // The user's name must go on a new last line, and that paragraph must be
                    // right-aligned.
                    Assert.Equal(AlignStyle.Right, Doc.MedEditor.ParagraphStyle.AlignStyle);
                });
            }
            finally { CloseRecords(); }
        }

        [Fact]
        public void IcdQuery_SearchesByCodeNameAndInputCode()
        {
            NewRecord("IP_BCJL_02");
            try
            {
                TestHost.Run(() =>
                {
                    Click("menuInsert", "munInsertICD");
                    object icdForm = TestHost.Private<object>(TestHost.Ctrl, "m_IcdQueryForm");
                    TextBox keyword = TestHost.Private<TextBox>(icdForm, "txtKeyword");
                    ListView diagnoses = TestHost.Private<ListView>(icdForm, "lvDiagnoses");
                    // Each search puts the key in the box, runs the query handler and returns
                    // every row as its code, a space and its name.
                    Func<string, string[]> search = szKey =>
                    {
                        keyword.Text = szKey;
                        Handler(icdForm, "btnQuery_Click", null, EventArgs.Empty);
                        return diagnoses.Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text).ToArray();
                    };
                    // An empty key lists all six diagnoses.
                    Assert.Equal(6, search("").Length);
                    // The lower-case key i10 finds the code I10.x00, a name search finds 糖尿病, and
                    // gxb is matched against the input code rather than the code or name.
                    Assert.Equal(new[] { "I10.x00 原发性高血压" }, search("i10"));
                    Assert.Equal(new[] { "E11.900 2型糖尿病" }, search("糖尿病"));
                    Assert.Equal(new[] { "I25.103 冠状动脉粥样硬化性心脏病" }, search("gxb"));
                    // A key matching two names returns both rows, ordered by code.
                    Assert.Equal(new[] { "J18.900 肺炎", "J44.100 慢性阻塞性肺病伴有急性加重" }, search("肺"));
                    // A % key must match no diagnosis rather than all of them, and none of the
                    // searches may show a message.
                    Assert.Empty(search("%"));
                    Assert.Empty(TestHost.Messages);
                });
            }
            finally { CloseRecords(); }
        }

        [Fact]
        public void Insert_ReadOnlyRecord_ItemsDisabledAndTextRefused()
        {
            // Unlike the other tests this one opens a stored record, so it logs in and clears the
            // messages itself instead of calling NewRecord.
            TestHost.Login();
            TestHost.Messages.Clear();
            try
            {
                TestHost.Run(() =>
                {
                    Assert.Equal(0, TestHost.Ctrl.OpenDocument("P001_IP_RYJL_01_20240601090000_1"));
                    // The stored record opens read-only.
                    Assert.Equal(DocumentState.ReadOnly, Doc.Document.DocState);
                    ToolStripMenuItem menu = MainMenu("menuInsert");
                    menu.ShowDropDown();
                    // On a read-only record the insert items are disabled, while referencing
                    // another record stays enabled.
                    Assert.False(TestHost.Private<ToolStripItem>(menu, "mnuInsertDateTime").Enabled);
                    Assert.False(TestHost.Private<ToolStripItem>(menu, "munInsertICD").Enabled);
                    Assert.True(TestHost.Private<ToolStripItem>(menu, "mnuRefDocument").Enabled);
                    menu.HideDropDown();

                    string szBefore = DocText();
                    ToolStrip charStrip = TestHost.Private<ToolStrip>(TestHost.Private<object>(TestHost.Ctrl, "toolPanelBottom"), "charToolStrip");
                    charStrip.Items[0].PerformClick();
                    // The tool strip character is refused and the text is left unchanged; the
                    // refusal message is checked after the Run block.
                    Assert.Equal(szBefore, DocText());
                });
                Assert.Contains(TestHost.Messages, m => m.Contains("只读状态"));
            }
            finally { CloseRecords(); }
        }

        [Fact]
        public void Job20_StructureSplitParaMarksElementProperty()
        {
            NewRecord("IP_BCJL_02");
            try
            {
                TestHost.Run(() =>
                {
                    //文档结构图 lists the section titles
                    Doc.MedEditor.SelectAll();
                    Doc.MedEditor.InsertString("首次病程记录\n病例特点：男性\n拟诊讨论：糖尿病\n诊疗计划：降糖\n");
                    Click("menuEdit", "mnuStructView");
                    TreeView tree = TestHost.Private<TreeView>(TestHost.Private<object>(TestHost.Ctrl, "m_StructViewForm"), "treeStruct");
                    // The structure view lists the three section titles, the text before each
                    // colon, under the first root node.
                    Assert.Equal(new[] { "病例特点", "拟诊讨论", "诊疗计划" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                    //double-clicking a title goes to it
                    Handler(TestHost.Private<object>(TestHost.Ctrl, "m_StructViewForm"), "treeStruct_NodeMouseDoubleClick", tree,
                        new TreeNodeMouseClickEventArgs(tree.Nodes[0].Nodes[1], MouseButtons.Left, 2, 0, 0));
                    // Double-clicking the second title selects that title's text in the record.
                    Assert.Equal("拟诊讨论", Doc.MedEditor.GetSelectedText());
                    // The caret goes back to the end so the element inserted later follows the
                    // last paragraph.
                    Doc.MedEditor.SetCursorPos(true);

                    //分栏显示病历 toggles
                    Click("menuEdit", "mnuSplitView");
                    // Each click of the split view item flips IsEditorSplit.
                    Assert.True(Doc.MedEditor.IsEditorSplit);
                    Click("menuEdit", "mnuSplitView");
                    Assert.False(Doc.MedEditor.IsEditorSplit);

                    //显示段落标记 shows ¶ at each paragraph end, and hides them again
                    string szText = DocText();
                    Click("menuEdit", "mnuShowParaEof");
                    // Paragraph marks add ¶ before every \n of the pure text, and a second click
                    // restores the text exactly.
                    Assert.Equal(szText.Replace("\n", "¶\n"), DocText());
                    Click("menuEdit", "mnuShowParaEof");
                    Assert.Equal(szText, DocText());

                    //查看元素属性: change the value of the element at the caret
                    Doc.MedEditor.InsertString("[体温:37]");
                    string[] shown = null;
                    TestHost.Answer(f =>
                    {
                        TextBox[] boxes = f.Controls.OfType<TextBox>().ToArray();
                        shown = boxes.Select(b => b.Text).ToArray();
                        boxes[2].Text = "38.5";
                        return DialogResult.OK;
                    });
                    Click("menuEdit", "mnuElementProperty");
                    // The property window shows type, name, value and an empty fourth field; the
                    // third box, the value, is changed from 37 to 38.5.
                    Assert.Equal(new[] { "简单元素", "体温", "37", "" }, shown);
                    Assert.EndsWith("\n[体温:38.5]", DocText());

                    //将选中内容转换为普通格式
                    Click("menuEdit", "mnuConvertToText");
                    // Converting the selection to plain text leaves only the element's value,
                    // 38.5, in place of the bracketed element.
                    Assert.EndsWith("\n38.5", DocText());
                });
            }
            finally { CloseRecords(); }
        }
    }
}
