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
                foreach (object content in TestHost.Ctrl.Documents)
                    TestHost.Ctrl.CloseDocument(content as IDocumentForm, false, true);
            });
            TestHost.Login();
            TestHost.Messages.Clear();
        }

        private static RichTextBox Rtb()
        {
            return TestHost.Private<RichTextBox>(TestHost.Ctrl.ActiveDocument.MedEditor, "m_rtb");
        }

        private static void Raise(Control control, string szMethod, EventArgs e)
        {
            typeof(Control).GetMethod(szMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        [Fact]
        public void Settings_RoundTripThroughSystemConfig()
        {
            string szKey = "LibraryTests." + Guid.NewGuid().ToString("N");
            Assert.Equal(7, SystemConfig.GetConfigData(szKey, 7));                 // missing: the default
            Assert.True(SystemConfig.WriteConfigData(szKey, "12"));
            Assert.Equal(12, SystemConfig.GetConfigData(szKey, 7));
            Assert.True(SystemConfig.WriteConfigData(szKey, 0.35f.ToString()));    // float as the code writes it
            Assert.Equal(0.35f, SystemConfig.GetConfigData(szKey, 0f), 3);
            Assert.True(SystemConfig.WriteConfigData(szKey, Color.Teal.ToArgb().ToString()));
            Assert.Equal(Color.Teal.ToArgb(), SystemConfig.GetConfigData(szKey, Color.Empty).ToArgb());
            Assert.True(SystemConfig.WriteConfigData(szKey, "not a number"));
            Assert.Equal(7, SystemConfig.GetConfigData(szKey, 7));                 // unreadable: the default
            Assert.False(SystemConfig.WriteConfigData(" ", "x"));
            // The database settings in the same file survive the writes.
            Assert.Equal("127.0.0.1", SystemConfig.GetConfigData("Database.Host", string.Empty));

            // The clipboard window's check box keeps its choice in the settings file.
            Begin();
            TestHost.Run(() => TestHost.Ctrl.ShowClipboardForm());
            TestHost.Pump();
            TestHost.Run(() =>
            {
                CheckBox chk = TestHost.Private<CheckBox>(TestHost.Ctrl.ClipboardForm, "chkAutoPopupForm");
                chk.Checked = !chk.Checked;
                Assert.Equal(chk.Checked, SystemConfig.GetConfigData("ClipboardForm.AutoPopup", !chk.Checked));
                chk.Checked = false;
                Assert.False(SystemConfig.GetConfigData("ClipboardForm.AutoPopup", true));
            });
        }

        [Fact]
        public void DateAndAgeText()
        {
            DateTime birth = new DateTime(1968, 5, 12);
            Assert.Equal("55岁", GlobalMethods.SysTime.GetAgeText(birth, new DateTime(2024, 5, 11)));
            Assert.Equal("56岁", GlobalMethods.SysTime.GetAgeText(birth, new DateTime(2024, 5, 12)));
            Assert.Equal("11月", GlobalMethods.SysTime.GetAgeText(new DateTime(2023, 6, 12), new DateTime(2024, 6, 11)));
            Assert.Equal("1月", GlobalMethods.SysTime.GetAgeText(new DateTime(2024, 1, 31), new DateTime(2024, 3, 1)));
            Assert.Equal("29天", GlobalMethods.SysTime.GetAgeText(new DateTime(2024, 1, 31), new DateTime(2024, 3, 1).AddDays(-1)));
            Assert.Equal(string.Empty, GlobalMethods.SysTime.GetAgeText(new DateTime(2030, 1, 1), new DateTime(2024, 1, 1)));

            DateTime time = new DateTime(2024, 6, 3, 14, 5, 9);
            Assert.Equal("2024年06月03日 星期一 下午", GlobalMethods.SysTime.GetFormatTime(time, "yyyy年MM月dd日 dddd tt"));
            Assert.Equal(string.Empty, GlobalMethods.SysTime.GetFormatTime(time, "%"));
            Assert.True(GlobalMethods.SysTime.CompareTime(time, time.AddMilliseconds(900)));
            Assert.False(GlobalMethods.SysTime.CompareTime(time, time.AddSeconds(1)));
            Assert.Equal(1, GlobalMethods.SysTime.GetInpDays(time, time.Date.AddHours(20)));
            Assert.Equal(3, GlobalMethods.SysTime.GetInpDays(time, new DateTime(2024, 6, 6, 1, 0, 0)));
        }

        [Fact]
        public void FullWidthToHalfWidth_WhenAddingToTheWordLibrary()
        {
            Assert.Equal("AB 12（x）", GlobalMethods.Convert.SBCToDBC("ＡＢ\u3000１２（ｘ）", new char[] { '（', '）' }));

            Begin();
            Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.CreateDocument("IP_BCJL_02", "D001_IP_BCJL_02_20240101080100")));
            string szDigits = (DateTime.Now.Ticks % 100000).ToString("D5");
            string szMark = "Ｗ" + szDigits;
            TestHost.Answer(DialogResult.OK);
            TestHost.Run(() =>
            {
                Rtb().Select(0, 0);
                TestHost.Ctrl.ActiveDocument.MedEditor.InsertString(szMark + "ＢＰ１２０／８０，（坐位）：正常\u3000稳定。多余的字超出长度\n");
                Rtb().Select(0, szMark.Length + 30);
                TestHost.Ctrl.ShowNewDictionaryForm();
            });
            // Filter characters dropped, cut to 20 characters, full width made half width but for （）：
            string szFile = Directory.GetFiles(Path.Combine(GlobalMethods.AppMisc.GetWorkingPath(), "Dicts"), "UserDict_0_*.txt").Single();
            Assert.Contains("W" + szDigits + "BP120/80（坐位）：正", File.ReadAllLines(szFile));
            Assert.DoesNotContain(TestHost.Messages, m => m.Contains("失败"));
        }
    }
}
