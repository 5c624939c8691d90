/*
 * Gives dialogs a common font and, when SaveWindowState is set, remembers each form's bounds and
 * window state on close and reapplies them on the next load within the same process. OnFormClosed
 * writes into a static dictionary shared by all instances and OnLoad reads it back. Both use
 * GetStateKey, so forms with the same Name share one entry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace JalleRix.CtrlsLib
{
    /// <summary>
    /// 对话框的基类
    /// </summary>
    public class BaseForm : Form
    {
        /// <summary>
        /// 本进程中各窗口最后一次关闭时的位置和状态,以窗口名称为键
        /// </summary>
        private static Dictionary<string, KeyValuePair<Rectangle, FormWindowState>> m_dicWindowStates =
            new Dictionary<string, KeyValuePair<Rectangle, FormWindowState>>();

        private bool m_bSaveWindowState = false;

        /// <summary>
        /// 获取或设置是否记住窗口的位置、大小和最大化状态,下次打开时恢复
        /// </summary>
        public bool SaveWindowState
        {
            get { return this.m_bSaveWindowState; }
            set { this.m_bSaveWindowState = value; }
        }

        public BaseForm()
        {
            this.Font = new Font("SimSun", 9f);
        }

        protected override void OnLoad(EventArgs e)
        {
            KeyValuePair<Rectangle, FormWindowState> state;
            if (this.m_bSaveWindowState && m_dicWindowStates.TryGetValue(this.GetStateKey(), out state))
            {
                // Manual start position makes the stored bounds apply as given rather than through
                // a start-position rule.
                this.StartPosition = FormStartPosition.Manual;
                this.Bounds = state.Key;
                this.WindowState = state.Value;
            }
            base.OnLoad(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // A close while minimized is skipped, which leaves any earlier entry in place.
            if (this.m_bSaveWindowState && this.WindowState != FormWindowState.Minimized)
            {
                // A maximized form's Bounds covers the screen, so RestoreBounds is stored instead.
                // On load these normal bounds are set first and then the maximized state.
                Rectangle bounds = (this.WindowState == FormWindowState.Normal) ? this.Bounds : this.RestoreBounds;
                m_dicWindowStates[this.GetStateKey()] = new KeyValuePair<Rectangle, FormWindowState>(bounds, this.WindowState);
            }
            base.OnFormClosed(e);
        }

        private string GetStateKey()
        {
            return string.IsNullOrEmpty(this.Name) ? this.GetType().FullName : this.Name;
        }
    }
}
