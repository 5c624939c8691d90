/*
 * Drives the editor control's tools menu, full-screen button, docking layout, small-template form,
 * in-patient list and start page through their real WinForms controls, and reaches private members
 * by name through TestHost.Private. Each test logs in first. Any dialog an action opens is
 * answered ahead of time with TestHost.Answer, either with a fixed result or with a callback that
 * works the form, and the message texts gathered in TestHost.Messages are checked afterwards.
 * Actions that touch controls run inside TestHost.Run. State that a test changes, such as a config
 * value, a layout file or open records, is put back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using JalleRix.Common;
using JalleRix.MedDoc;
using JalleRix.MedDoc.Dialogs;
using JalleRix.MedDoc.DockForms;
using Xunit;

namespace MedDoc.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Reaches the main menu strip held inside the top tool panel; both hops read non-public
        /// fields by name, so renaming either field breaks every caller.
        /// </summary>
        private static object MainMenu()
        {
            return TestHost.Private<object>(TestHost.Private<object>(TestHost.Ctrl, "toolPanelTop"), "mainMenu");
        }

        [Fact]
        public void Job18_SystemSettings_WritesConfigAndAsksRestart()
        {
            TestHost.Login();
            TestHost.Messages.Clear();
            // The stored value, read with true as the default when the key is absent, is what the
            // dialog must show and what the finally block writes back.
            bool bCharStrip = SystemConfig.GetConfigData("MainForm.ShowCharStrip", true);
            // The first answer works the settings dialog: it checks that the box mirrors the
            // stored value, flips it and confirms with OK, then returns whatever result the click
            // set.
            TestHost.Answer(form =>
            {
                CheckBox check = TestHost.Private<CheckBox>(form, "chkSpecialCharStrip");
                Assert.Equal(bCharStrip, check.Checked);
                check.Checked = !bCharStrip;
                TestHost.Private<Button>(form, "btnOK").PerformClick();
                return form.DialogResult;
            });
            // The second answer closes the restart message that follows a saved change; the two
            // answers are given in the order their dialogs appear.
            TestHost.Answer(DialogResult.OK);
            try
            {
                TestHost.Run(() => TempletTests.ClickMenu("menuTools", "mnuSystemSettings"));
                // The old value is passed as the default, so this only passes if the key was
                // really written with the flipped value.
                Assert.Equal(!bCharStrip, SystemConfig.GetConfigData("MainForm.ShowCharStrip", bCharStrip));
                Assert.Contains(TestHost.Messages, m => m.Contains("您需要重新启动编辑器系统才能应用新的设置!"));
            }
            finally
            {
                // Restores the original setting even when an assert fails, so later tests read the
                // config as it was before.
                SystemConfig.WriteConfigData("MainForm.ShowCharStrip", bCharStrip.ToString());
            }
        }

        [Fact]
        public void FullScreenButton_TogglesAndRaisesEvent()
        {
            TestHost.Login();
            List<bool> raised = new List<bool>();
            TestHost.Run(() =>
            {
                MedDocCtrl ctrl = TestHost.Ctrl;
                // Records the FullScreen flag of each raised event, so two clicks should add true
                // and then false.
                MedDocCtrl.FullScreenButtonClickEventHandler handler = (s, e) => raised.Add(e.FullScreen);
                ctrl.FullScreenButtonClick += handler;
                try
                {
                    // The button is made visible before it is clicked; the last step hides it
                    // again and checks that the menu item follows.
                    ctrl.FullScreenButtonVisible = true;
                    ToolStripItem button = TestHost.Private<ToolStripItem>(MainMenu(), "menuMaxmize");
                    button.PerformClick();
                    Assert.True(ctrl.IsFullScreen);
                    Assert.Equal("退出全屏", button.Text);
                    button.PerformClick();
                    Assert.False(ctrl.IsFullScreen);
                    Assert.Equal("全屏编辑", button.Text);
                    ctrl.FullScreenButtonVisible = false;
                    Assert.False(button.Visible);
                }
                finally
                {
                    // Unhooked in finally so the handler does not stay on the shared control after
                    // the test.
                    ctrl.FullScreenButtonClick -= handler;
                }
            });
            // Checked after both clicks, so it verifies the order of the events as well as their
            // values.
            Assert.Equal(new[] { true, false }, raised);
        }

        [Fact]
        public void HelpAndAbout_MissingManualReportedAboutShown()
        {
            TestHost.Login();
            TestHost.Messages.Clear();
            // One answer for each box: the missing-manual notice and the about box.
            TestHost.Answer(DialogResult.OK);
            TestHost.Answer(DialogResult.OK);
            TestHost.Run(() =>
            {
                TempletTests.ClickMenu("menuTools", "mnuShowSysHelpFile");
                TempletTests.ClickMenu("menuTools", "mnuShowSystemAbout");
            });
            Assert.Contains(TestHost.Messages, m => m.Contains("未找到用户手册文件!"));
            // The about box text is expected to carry the assembly's namespace name.
            Assert.Contains(TestHost.Messages, m => m.Contains("JalleRix.MedDoc"));
        }

        [Fact]
        public void Docking_SavedLayoutLoadsSameWindowsAndSkipsUnknown()
        {
            TestHost.Login();
            // SaveUILayout writes this file into the working folder; it is deleted in finally so a
            // later start does not restore this layout.
            string szLayout = Path.Combine(GlobalMethods.AppMisc.GetWorkingPath(), "UILayout.xml");
            // The dock panel is handled through reflection and dynamic, so the test needs no
            // compile-time reference to its type.
            object dockPanel = TestHost.Private<object>(TestHost.Ctrl, "dockPanel");
            try
            {
                // RefDocumentForm's persist string is not one the control restores
                Dictionary<string, string> before = TestHost.Run(() =>
                {
                    // Disposing every docked window first means the map returned below holds only
                    // the windows opened by these calls.
                    foreach (Form content in Contents(dockPanel).ToList()) content.Dispose();
                    TestHost.Ctrl.ShowFindReplaceForm();
                    TestHost.Ctrl.ShowClipboardForm();
                    TestHost.Ctrl.ShowRefDocumentForm();
                    TestHost.Ctrl.SaveUILayout();
                    return Tools(dockPanel);
                });
                // The saved file does name RefDocumentForm, so its absence after loading comes
                // from the restore step and not from saving.
                Assert.Contains(typeof(RefDocumentForm).FullName, File.ReadAllText(szLayout));
                // Closes any records left open before the panel is emptied a second time.
                TempletTests.CloseDocs();
                Dictionary<string, string> after = TestHost.Run(() =>
                {
                    foreach (Form content in Contents(dockPanel).ToList()) content.Dispose();
                    Assert.Empty(Contents(dockPanel));
                    // LoadUILayout is invoked directly on the now empty panel, so every window it
                    // holds afterwards came from the file.
                    dockPanel.GetType().GetMethod("LoadUILayout").Invoke(dockPanel, null);
                    return Tools(dockPanel);
                });
                // RefDocumentForm and StartPageForm are not expected back, so they are dropped
                // from the first map; Remove does nothing if a key is absent, and every other
                // window must return with the same dock state.
                before.Remove(typeof(RefDocumentForm).FullName);
                before.Remove(typeof(StartPageForm).FullName);
                Assert.Contains(typeof(FindReplaceForm).FullName, after.Keys);
                // Both maps are ordered by type name so the comparison does not depend on the
                // order the panel lists its windows in.
                Assert.Equal(before.OrderBy(p => p.Key), after.OrderBy(p => p.Key));
            }
            finally
            {
                File.Delete(szLayout);
            }
        }

        [Fact]
        public void Job21_SmallTemplet_FieldsFilledAndImported()
        {
            TestHost.Login();
            try
            {
                TestHost.Run(() =>
                {
                    // 0 is the success code CreateDocument returns here.
                    Assert.Equal(0, TestHost.Ctrl.CreateDocument("IP_BCJL_03", null));
                    TempletTests.ClickMenu("menuInsert", "mnuInsertSmallTemplet");
                    Form form = TestHost.Private<Form>(TestHost.Ctrl, "m_SmallTempletForm");
                    Assert.True(form.Visible);
                    ListBox list = TestHost.Private<ListBox>(form, "lstTemplets");
                    // Picks the template by its displayed text; if it is absent FindIndex yields
                    // -1, which clears the selection, and the field checks below fail.
                    list.SelectedIndex = list.Items.Cast<object>().ToList().FindIndex(i => i.ToString() == "一般情况");
                    Panel fields = TestHost.Private<Panel>(form, "pnlFields");
                    // Field controls are looked up by Name, and the patient-name field arrives
                    // already filled with the current patient's name.
                    Assert.Equal("王小明", fields.Controls["病人姓名"].Text);
                    fields.Controls["神志"].Text = "清楚";
                    fields.Controls["精神"].Text = "好";
                    TestHost.Private<Button>(form, "btnImport").PerformClick();
                    string szText = null;
                    // The editor's plain text is read after the import so the filled values can be
                    // found in the inserted sentence.
                    TestHost.Ctrl.ActiveDocument.MedEditor.GetPureTextData(ref szText);
                    Assert.Contains("患者王小明,", szText);
                    Assert.Contains("神志清楚,精神好。", szText);
                });
            }
            finally
            {
                // Closes the new record without saving, whatever the asserts found.
                TempletTests.CloseDocs();
            }
        }

        [Fact]
        public void InPatientList_DeptInPatientsAndReferPatients()
        {
            TestHost.Login();
            // Kept outside the callback so VisitID and DialogResult can be read after the dialog
            // has closed.
            InPatientListForm chosen = null;
            TestHost.Answer(form =>
            {
                chosen = (InPatientListForm)form;
                DataGridView inp = TestHost.Private<DataGridView>(form, "dgvInpPat");
                // Column 1 of the in-patient grid holds the patient ID.
                List<string> ids = inp.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[1].Value).ToList();
                Assert.Equal(new[] { "P001" }, ids);   // P002 is an out-patient, P001's first stay is over
                TabControl tabs = TestHost.Private<TabControl>(form, "tabControl1");
                // The second tab holds the refer-patient grid.
                tabs.SelectedIndex = 1;
                DataGridView refer = TestHost.Private<DataGridView>(form, "dgvReferPat");
                // Column 6 of the first refer row is expected to be "1", the same value later read
                // back as VisitID.
                Assert.Equal("1", refer.Rows[0].Cells[6].Value);
                refer.Rows[0].Selected = true;
                TestHost.Private<Button>(form, "btnOK").PerformClick();
                return form.DialogResult;
            });
            TestHost.Run(() =>
            {
                // 参考病历 shows as an auto-hidden window; clicking its tab slides it out
                TestHost.Ctrl.ShowRefDocumentForm();
                Form refForm = TestHost.Private<Form>(TestHost.Ctrl, "m_RefDocumentForm");
                dynamic dockPanel = TestHost.Private<object>(TestHost.Ctrl, "dockPanel");
                // Making the form the active auto-hide content slides it out so its button can be
                // clicked; dynamic sets the property without naming the panel's type.
                dockPanel.ActiveAutoHideContent = (dynamic)refForm;
                // This click opens the InPatientListForm answered above, and its choice shows up
                // in the form's current patient ID and combo box.
                TestHost.Private<Button>(refForm, "btnPatientID").PerformClick();
                Assert.Equal("P001", TestHost.Private<string>(refForm, "m_szCurrentPatientID"));
                Assert.StartsWith("P001", TestHost.Private<ComboBox>(refForm, "cboPatientID").Text);
            });
            Assert.Equal(DialogResult.OK, chosen.DialogResult);
            Assert.Equal("1", chosen.VisitID);   // the refer patient's earlier stay
        }

        [Fact]
        public void StructSearch_MissingProgramReported()
        {
            TestHost.Login();
            TestHost.Messages.Clear();
            // With the search program absent, the menu item reports that fact instead of starting
            // anything.
            TestHost.Run(() => TempletTests.ClickMenu("menuTools", "mnuSearchDocument"));
            Assert.Contains(TestHost.Messages, m => m.Contains("您没有安装结构化病历检索系统!"));
        }

        [Fact]
        public void Docking_NewRecordBecomesActiveDocumentOverStartPage()
        {
            TestHost.Login();
            try
            {
                // Answers the about box opened in the first step.
                TestHost.Answer(DialogResult.OK);
                TestHost.Run(() =>
                {
                    // CreateDocument with no arguments brings up the start page, and the about box
                    // is opened over it before the next step runs.
                    TestHost.Ctrl.CreateDocument();
                    TempletTests.ClickMenu("menuTools", "mnuShowSystemAbout");
                });
                TestHost.Run(() =>
                {
                    // Creating a record while the start page is up must make the new record the
                    // active document rather than the start page.
                    Assert.Equal(0, TestHost.Ctrl.CreateDocument("IP_BCJL_03", null));
                    Assert.NotNull(TestHost.Ctrl.ActiveDocument);
                    Assert.Equal("IP_BCJL_03", TestHost.Ctrl.ActiveDocumentInfo.DocTypeID);
                });
            }
            finally
            {
                TempletTests.CloseDocs();
            }
        }

        /// <summary>
        /// Reads the panel's Contents property by reflection and keeps only the items that are
        /// Forms.
        /// </summary>
        private static IEnumerable<Form> Contents(object dockPanel)
        {
            return ((System.Collections.IEnumerable)dockPanel.GetType().GetProperty("Contents").GetValue(dockPanel, null)).OfType<Form>();
        }

        /// <summary>
        /// Maps each docked form's type full name to its DockState text; two windows of the same
        /// type would make ToDictionary throw on the duplicate key.
        /// </summary>
        private static Dictionary<string, string> Tools(object dockPanel)
        {
            return Contents(dockPanel).ToDictionary(f => f.GetType().FullName,
                f => (string)((dynamic)f).DockState.ToString());
        }
    }
}
