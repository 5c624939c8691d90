using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using JalleRix.DataLayer;
using JalleRix.MedDoc;
using JalleRix.MedDoc.SysCache;
using JalleRix.MedDoc.Utility;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MedDoc.Tests
{
    /// <summary>
    /// Runs a MedDocCtrl in a form on one UI thread, begun behind the licence check as DESIGN.md says: the user,
    /// patient and visit go into SystemParam.Instance and the one-time set-up of SetSysBaseInfo runs. Modal
    /// dialogs and message boxes are answered from a queue, and their texts are kept for the tests to read.
    /// </summary>
    internal static class TestHost
    {
        private static Form s_form;
        private static MedDocCtrl s_ctrl;
        private static bool s_bSetUp;
        private static readonly Queue<Func<Form, DialogResult>> s_answers = new Queue<Func<Form, DialogResult>>();
        public static readonly List<string> Messages = new List<string>();
        private static readonly HashSet<Form> s_leftOpen = new HashSet<Form>();

        public static MedDocCtrl Ctrl { get { Start(); return s_ctrl; } }

        /// <summary>Runs the action on the UI thread and rethrows what it threw.</summary>
        public static void Run(Action action)
        {
            Start();
            if (!s_form.InvokeRequired)
            {
                action();
                return;
            }
            Exception error = null;
            IAsyncResult result = s_form.BeginInvoke((MethodInvoker)delegate
            {
                try { action(); }
                catch (Exception ex) { error = ex; }
            });
            if (!result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(120)))
                throw new TimeoutException("UI thread still busy; dialogs: " + string.Join(" | ", Messages));
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static T Run<T>(Func<T> func)
        {
            T result = default(T);
            Run(() => { result = func(); });
            return result;
        }

        /// <summary>Queues the answer to the next modal dialog; unqueued dialogs are answered with Cancel. An answer
        /// of None leaves the dialog open to the code the answer posted to it (which then closes it itself).</summary>
        public static void Answer(DialogResult result) { Answer(f => result); }

        public static void Answer(Func<Form, DialogResult> answer)
        {
            lock (s_answers) s_answers.Enqueue(answer);
        }

        /// <summary>Logs the user, patient and visit in behind the licence check.</summary>
        public static void Login(string szUserID = "D001", string szPatientID = "P001", string szVisitID = "2")
        {
            // Record IDs carry the second they are made in: each test starts in a new second.
            Thread.Sleep(1000 - DateTime.Now.Millisecond);
            Run(() =>
            {
                s_ctrl.CloseAllDocuments();
                // the start page too, so each test begins with an empty document pane
                foreach (IDockContent content in Private<DockPanel>(s_ctrl, "dockPanel").Documents.ToList())
                    content.DockHandler.Close();
                UserInfo userInfo = null;
                PatientInfo patientInfo = null;
                List<VisitInfo> visits = null;
                DataAccess.GetUserInfo(szUserID, ref userInfo);
                DataAccess.GetPatientInfo(szPatientID, ref patientInfo);
                DataAccess.GetPatVisitList(szPatientID, out visits);
                SystemParam.Instance.UserInfo = userInfo;
                SystemParam.Instance.PatientInfo = patientInfo;
                SystemParam.Instance.VisitInfo = visits.First(v => v.ID == szVisitID);
                s_ctrl.Enabled = true;
                if (!s_bSetUp)
                {
                    s_bSetUp = true;
                    Private<object>(s_ctrl, "dockPanel").GetType().GetMethod("LoadUILayout").Invoke(Private<object>(s_ctrl, "dockPanel"), null);
                    KeysHelper.Instance.Initialize(s_ctrl);
                    CopyHelper.Instance.Initialize(s_ctrl);
                    BugChecker.Instance.Initialize(s_ctrl);
                    CalcHelper.Instance.Initialize(s_ctrl);
                    StructBinder.Instance.Initialize(s_ctrl);
                    XmlDocHelper.Instance.Initialize(s_ctrl);
                    DocumentCache.Instance.StartAutoCache(s_ctrl);
                }
                s_ctrl.GetType().GetMethod("OnSysInfoChanged", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(s_ctrl, new object[] { EventArgs.Empty });
            });
        }

        public static T Private<T>(object target, string szName)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(szName, BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null) return (T)field.GetValue(target);
            }
            throw new MissingFieldException(szName);
        }

        /// <summary>
        /// Presses keys for real (xdotool) in the control's window, after the focus step on the UI thread. Two Escapes go
        /// first: they leave the menu and the menu mode that Mono keeps after menus opened from code.
        /// </summary>
        public static void PressKeys(Action focus, string szKeys)
        {
            IntPtr hWnd = Run(() => { focus(); return Ctrl.FindForm().Handle; });
            Process.Start("xdotool", "windowfocus --sync " + hWnd + " key Escape Escape " + szKeys).WaitForExit();
        }

        /// <summary>Lets the UI thread handle its pending messages.</summary>
        public static void Pump()
        {
            Run(() => { for (int i = 0; i < 5; i++) Application.DoEvents(); });
        }

        private static void Start()
        {
            if (s_form != null) return;
            ManualResetEvent ready = new ManualResetEvent(false);
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    s_form = new Form { Width = 1200, Height = 800 };
                    s_ctrl = new MedDocCtrl { Dock = DockStyle.Fill };
                    s_form.Controls.Add(s_ctrl);
                    System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                    timer.Tick += (s, e) => AnswerDialogs();
                    timer.Start();
                    s_form.Shown += (s, e) => ready.Set();
                    // Mono's own layout faults in the message loop are noted, as a user would close their dialog.
                    Application.ThreadException += (s, e) => Messages.Add("exception: " + e.Exception.Message);
                    Application.Run(s_form);
                }
                catch (Exception ex)
                {
                    error = ex;
                    ready.Set();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            if (!ready.WaitOne(TimeSpan.FromSeconds(60))) throw new TimeoutException("the test form was not shown");
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        private static void AnswerDialogs()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (form == s_form || !form.Modal || !form.Visible || s_leftOpen.Contains(form)) continue;
                Messages.Add(form.Text + ": " + string.Join(" ", AllTexts(form)));
                Func<Form, DialogResult> answer = null;
                lock (s_answers) if (s_answers.Count > 0) answer = s_answers.Dequeue();
                DialogResult result = answer == null ? DialogResult.Cancel : answer(form);
                if (result == DialogResult.None) s_leftOpen.Add(form); else form.DialogResult = result;
            }
        }

        private static IEnumerable<string> AllTexts(Control control)
        {
            FieldInfo boxText = control.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            if (boxText != null) yield return (string)boxText.GetValue(control);
            foreach (Control child in control.Controls)
            {
                if (!string.IsNullOrEmpty(child.Text)) yield return child.Text;
                foreach (string text in AllTexts(child)) yield return text;
            }
        }
    }
}
