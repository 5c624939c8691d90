/*
 * Checks the shared library behaviour the record window relies on: settings stored in the config
 * file, age and date text, full-width to half-width conversion when words go into the user
 * dictionary, the start page's tab panel and virtual tree, and smart input tips. Begin closes
 * every document window and logs in, so each test starts from an empty workspace. Rtb reaches the
 * active editor's inner RichTextBox, and Raise calls protected Control event methods through
 * reflection, so mouse and key events are fed without real input. Tip types into the record and
 * reads back what the tip window lists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using JalleRix.Common;
using JalleRix.CtrlsLib.SmartInput;
using JalleRix.CtrlsLib.TabControl;
using JalleRix.CtrlsLib.VirtualTreeView;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Document;
using Xunit;

namespace MedDoc.Tests
{
    /// <summary>Rules of the common library (JalleRix.Common) and the control library (JalleRix.CtrlsLib) the jobs rest on.</summary>
    public class LibraryTests
    {
        private static void Begin()
        {
            TestHost.Run(() =>
            {
                // Record windows are closed through the main control, while any other content,
                // such as the start page, is closed through its dock handler.
                foreach (WeifenLuo.WinFormsUI.Docking.IDockContent content in TestHost.Ctrl.Documents)
                {
                    if (content is IDocumentForm) TestHost.Ctrl.CloseDocument((IDocumentForm)content, false, true);
                    else content.DockHandler.Close();   // the start page
                }
            });
            TestHost.Login();
            // Messages are cleared after logging in, so later assertions see only this test's
            // messages.
            TestHost.Messages.Clear();
        }

        private static RichTextBox Rtb()
        {
            // m_rtb is the RichTextBox inside the active document's editor; the tip and key tests
            // work on it directly.
            return TestHost.Private<RichTextBox>(TestHost.Ctrl.ActiveDocument.MedEditor, "m_rtb");
        }

        private static void Raise(Control control, string szMethod, EventArgs e)
        {
            // The method is looked up on Control itself, and Invoke dispatches virtually, so the
            // override in the control's own class is what runs.
            typeof(Control).GetMethod(szMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        [Fact]
        public void Settings_RoundTripThroughSystemConfig()
        {
            // A fresh GUID in the key means no earlier run can have left a value under it.
            string szKey = "LibraryTests." + Guid.NewGuid().ToString("N");
            Assert.Equal(7, SystemConfig.GetConfigData(szKey, 7));                 // missing: the default
            Assert.True(SystemConfig.WriteConfigData(szKey, "12"));
            // The stored string "12" is read back as an int, the type of the default.
            Assert.Equal(12, SystemConfig.GetConfigData(szKey, 7));
            Assert.True(SystemConfig.WriteConfigData(szKey, 0.35f.ToString()));    // float as the code writes it
            // The float is written with ToString as the program writes it and compared to three
            // decimal places.
            Assert.Equal(0.35f, SystemConfig.GetConfigData(szKey, 0f), 3);
            Assert.True(SystemConfig.WriteConfigData(szKey, Color.Teal.ToArgb().ToString()));
            // A colour is stored as its ARGB integer and read back as a Color when the default is
            // a Color.
            Assert.Equal(Color.Teal.ToArgb(), SystemConfig.GetConfigData(szKey, Color.Empty).ToArgb());
            Assert.True(SystemConfig.WriteConfigData(szKey, "not a number"));
            // A value that cannot be read as the default's type gives the default back, as a
            // missing key does.
            Assert.Equal(7, SystemConfig.GetConfigData(szKey, 7));                 // unreadable: the default
            // A key of only whitespace is refused, so the write returns false.
            Assert.False(SystemConfig.WriteConfigData(" ", "x"));
            // The database settings in the same file survive the writes.
            Assert.Equal("127.0.0.1", SystemConfig.GetConfigData("Database.Host", string.Empty));

            // The clipboard window's check box keeps its choice in the settings file.
            Begin();
            TestHost.Run(() => TestHost.Ctrl.ShowClipboardForm());
            // The pump lets the clipboard window finish showing before its check box is used.
            TestHost.Pump();
            TestHost.Run(() =>
            {
                CheckBox chk = TestHost.Private<CheckBox>(TestHost.Ctrl.ClipboardForm, "chkAutoPopupForm");
                chk.Checked = !chk.Checked;
                // The default passed is the opposite of the new state, so the assertion passes
                // only if the click really stored the value.
                Assert.Equal(chk.Checked, SystemConfig.GetConfigData("ClipboardForm.AutoPopup", !chk.Checked));
                chk.Checked = false;
                Assert.False(SystemConfig.GetConfigData("ClipboardForm.AutoPopup", true));
            });
        }

        [Fact]
        public void DateAndAgeText()
        {
            DateTime birth = new DateTime(1968, 5, 12);
            // A full year counts only from the birthday itself: the day before it gives 55岁 and
            // the day itself 56岁.
            Assert.Equal("55岁", GlobalMethods.SysTime.GetAgeText(birth, new DateTime(2024, 5, 11)));
            Assert.Equal("56岁", GlobalMethods.SysTime.GetAgeText(birth, new DateTime(2024, 5, 12)));
            // Ages under a year are shown in months; from the 31st to the 1st two months later
            // counts as 1月, and one day less gives 29天.
            Assert.Equal("11月", GlobalMethods.SysTime.GetAgeText(new DateTime(2023, 6, 12), new DateTime(2024, 6, 11)));
            Assert.Equal("1月", GlobalMethods.SysTime.GetAgeText(new DateTime(2024, 1, 31), new DateTime(2024, 3, 1)));
            Assert.Equal("29天", GlobalMethods.SysTime.GetAgeText(new DateTime(2024, 1, 31), new DateTime(2024, 3, 1).AddDays(-1)));
            // A birth after the reference time gives an empty text.
            Assert.Equal(string.Empty, GlobalMethods.SysTime.GetAgeText(new DateTime(2030, 1, 1), new DateTime(2024, 1, 1)));

            DateTime time = new DateTime(2024, 6, 3, 14, 5, 9);
            Assert.Equal("2024年06月03日 星期一 下午", GlobalMethods.SysTime.GetFormatTime(time, "yyyy年MM月dd日 dddd tt"));
            // A format that cannot be applied gives an empty text.
            Assert.Equal(string.Empty, GlobalMethods.SysTime.GetFormatTime(time, "%"));
            // Times 900 milliseconds apart within the same second compare equal, while times a
            // whole second apart do not.
            Assert.True(GlobalMethods.SysTime.CompareTime(time, time.AddMilliseconds(900)));
            Assert.False(GlobalMethods.SysTime.CompareTime(time, time.AddSeconds(1)));
            // A stay that starts and ends on the same day counts as 1 day; from one afternoon to
            // early on the third day after, it counts as 3.
            Assert.Equal(1, GlobalMethods.SysTime.GetInpDays(time, time.Date.AddHours(20)));
            Assert.Equal(3, GlobalMethods.SysTime.GetInpDays(time, new DateTime(2024, 6, 6, 1, 0, 0)));
        }

        [Fact]
        public void FullWidthToHalfWidth_WhenAddingToTheWordLibrary()
        {
            // Full-width letters, digits and the ideographic space become half width, while the
            // listed （ and ） are kept as they are.
            Assert.Equal("AB 12（x）", GlobalMethods.Convert.SBCToDBC("ＡＢ\u3000１２（ｘ）", new char[] { '（', '）' }));

            Begin();
            Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.CreateDocument("IP_BCJL_02", "D001_IP_BCJL_02_20240101080100")));
            // Five digits from the clock make the dictionary line unique to this run.
            string szDigits = (DateTime.Now.Ticks % 100000).ToString("D5");
            string szMark = "Ｗ" + szDigits;
            // The OK answer is queued before ShowNewDictionaryForm opens its window.
            TestHost.Answer(DialogResult.OK);
            TestHost.Run(() =>
            {
                Rtb().Select(0, 0);
                TestHost.Ctrl.ActiveDocument.MedEditor.InsertString(szMark + "ＢＰ１２０／８０，（坐位）：正常\u3000稳定。多余的字超出长度\n");
                // The selection covers the mark and the 30 characters after it.
                Rtb().Select(0, szMark.Length + 30);
                TestHost.Ctrl.ShowNewDictionaryForm();
            });
            // Filter characters dropped, cut to 20 characters, full width made half width but for （）：
            string szFile = Directory.GetFiles(Path.Combine(GlobalMethods.AppMisc.GetWorkingPath(), "Dicts"), "UserDict_0_*.txt").Single();
            // The full-width comma is dropped, and the rest is cut to 20 characters: 6 for W and
            // the digits, 8 for BP120/80, 5 for （坐位）：, and 1 for 正. Single also requires exactly
            // one user dictionary file.
            Assert.Contains("W" + szDigits + "BP120/80（坐位）：正", File.ReadAllLines(szFile));
            Assert.DoesNotContain(TestHost.Messages, m => m.Contains("失败"));
        }

        [Fact]
        public void StartPage_TabSwitchingAndTreeSelection()
        {
            Begin();
            TestHost.Run(() => TestHost.Ctrl.ShowStartPageForm());
            TestHost.Pump();
            TestHost.Run(() =>
            {
                object page = TestHost.Private<object>(TestHost.Ctrl, "m_StartPageForm");
                TabPanel tabs = TestHost.Private<TabPanel>(page, "m_TabPanel");
                VirtualTree tree = TestHost.Private<VirtualTree>(page, "m_VirtualTree");
                // The page keeps the back colour its own designer code gives it.
                Assert.Equal(Color.FromArgb(240, 240, 240).ToArgb(), ((Form)page).BackColor.ToArgb());

                // Tabs: a click on another tab makes it active and raises Selected once; the active tab raises nothing.
                Assert.Equal(new[] { "入院记录", "病程记录", "出院记录" }, tabs.TabButtons.Select(t => t.Text).ToArray());
                Assert.Same(tabs.TabButtons[0], tabs.ActiveTab);
                List<string> selected = new List<string>();
                tabs.Selected += (sender, e) => selected.Add(e.TabButton.Text);
                Raise(tabs.TabButtons[1], "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0));
                // The second click on the tab that is already active raises no Selected event.
                Raise(tabs.TabButtons[1], "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0));
                // A right click does not switch tabs, so the second tab stays active.
                Raise(tabs.TabButtons[2], "OnMouseClick", new MouseEventArgs(MouseButtons.Right, 1, 2, 2, 0));
                Assert.Same(tabs.TabButtons[1], tabs.ActiveTab);
                Assert.Equal(new[] { "病程记录" }, selected.ToArray());

                // Tree: a click selects the node under the mouse, arrow keys move, fold and go to the parent.
                VirtualNode group = tree.Nodes[0].Nodes.First(n => n.Text == "入院记录");
                VirtualNode record = group.Nodes[0];
                // Half a row below the header plus one row lands in the middle of the second
                // visible row, which holds the 入院记录 group under the root.
                int nRowY = tree.ClientRectangle.Top + tree.ColumnHeaderHeight + tree.RowHeight + tree.RowHeight / 2;
                Raise(tree, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 60, nRowY, 0));
                Assert.Same(group, tree.SelectedNode);
                // Down moves from the group to its first record.
                Raise(tree, "OnKeyDown", new KeyEventArgs(Keys.Down));
                Assert.Same(record, tree.SelectedNode);
                // Left on a child goes to its parent; Left on an expanded parent folds it.
                Raise(tree, "OnKeyDown", new KeyEventArgs(Keys.Left));
                Assert.Same(group, tree.SelectedNode);
                Raise(tree, "OnKeyDown", new KeyEventArgs(Keys.Left));
                Assert.False(group.IsExpanded);
                Raise(tree, "OnKeyDown", new KeyEventArgs(Keys.Down));
                Assert.Same(tree.Nodes[0].Nodes.First(n => n.Text == "病程记录"), tree.SelectedNode);   // folded rows are skipped
                Raise(tree, "OnKeyDown", new KeyEventArgs(Keys.Up));
                // Up returns to the folded group and Right unfolds it again.
                Raise(tree, "OnKeyDown", new KeyEventArgs(Keys.Right));
                Assert.True(group.IsExpanded);

                // A double click reports the node and the part hit.
                VirtualTreeEventArgs args = null;
                tree.NodeMouseDoubleClick += (sender, e) => args = e;
                // One row above the group row is the root row, and the x offset grows by 16 pixels
                // for each level of the node.
                Raise(tree, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 2 + tree.Nodes[0].Level * 16 + 20, nRowY - tree.RowHeight, 0));
                Assert.Same(tree.Nodes[0], args.Node);
            });
        }

        /// <summary>Types the text at the end of the record and returns the words the tip offers.</summary>
        private static string[] Tip(string szTyped)
        {
            TestHost.Run(() =>
            {
                // The caret goes to the end of the text, and the last typed character is sent as a
                // key press, since a key press is what prompts the tip.
                Rtb().Select(Rtb().TextLength, 0);
                TestHost.Ctrl.ActiveDocument.MedEditor.InsertString(szTyped);
                Raise(Rtb(), "OnKeyPress", new KeyPressEventArgs(szTyped[szTyped.Length - 1]));
            });
            // The pump lets the tip window show before its list is read.
            TestHost.Pump();
            return TestHost.Run(() =>
            {
                Form tip = TestHost.Private<Form>(SmartInputTip.Instance, "m_tipForm");
                // No tip window, or a hidden one, counts as no words offered.
                if (tip == null || !tip.Visible) return new string[0];
                return TestHost.Private<ListBox>(tip, "m_listBox").Items.Cast<string>().ToArray();
            });
        }

        [Fact]
        public void SmartInput_OffersDictionaryWordsAndTurnsOff()
        {
            const string KEY = "SmartInputTip.Enabled";
            // The earlier setting is saved here and written back in the finally block.
            string szOld = SystemConfig.GetConfigData(KEY, "False");
            Begin();
            try
            {
                SystemConfig.WriteConfigData(KEY, "True");
                SmartInputTip.Instance.DictsHandler.SystemDictEnabled = true;
                Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.CreateDocument("IP_BCJL_02", "D001_IP_BCJL_02_20240101080100")));
                // The record's editor takes the tips; Enter takes the first word in place of what was typed.
                Assert.Equal(new[] { "现病史" }, Tip("\n现病"));
                // Enter takes the first word: the text before the caret then ends with the full
                // word in place of the typed 现病.
                TestHost.Run(() => Raise(Rtb(), "OnKeyDown", new KeyEventArgs(Keys.Enter)));
                Assert.EndsWith("\n现病史", TestHost.Run(() => Rtb().Text.Substring(0, Rtb().SelectionStart)));

                // The setting off: on the next switch of records the system dictionary is left out.
                SystemConfig.WriteConfigData(KEY, "False");
                // The setting is read again only when records are switched, so the record is
                // closed and a new one is made before checking.
                TestHost.Run(() => TestHost.Ctrl.CloseDocument(TestHost.Ctrl.ActiveDocument, false, true));
                Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.CreateDocument("IP_BCJL_02", "D001_IP_BCJL_02_20240101080100")));
                Assert.Empty(Tip("\n现病"));

                // The user's own words are still offered, unless the tip itself is turned off.
                string szWord = "既往体健" + (DateTime.Now.Ticks % 1000);
                Assert.True(SmartInputTip.Instance.DictsHandler.SaveToDictionary(0, new[] { szWord }));
                string[] words = Tip("\n既往");
                Assert.Contains(szWord, words);
                // The user's word is offered while 既往史 from the switched-off system dictionary is
                // not.
                Assert.DoesNotContain("既往史", words);
                TestHost.Run(() => SmartInputTip.Instance.Enabled = false);
                Assert.Empty(Tip("\n既往"));
            }
            finally
            {
                // The tip is enabled again and the old setting restored even if an assertion
                // failed.
                TestHost.Run(() => SmartInputTip.Instance.Enabled = true);
                SystemConfig.WriteConfigData(KEY, szOld);
            }
        }
    }
}
