using System;
using System.Windows.Forms;

namespace JalleRix.Common
{
    public static partial class GlobalMethods
    {
        /// <summary>
        /// 界面相关方法
        /// </summary>
        public static class UI
        {
            /// <summary>
            /// 设置控件及当前的鼠标光标
            /// </summary>
            public static void SetCursor(Control control, Cursor cursor)
            {
                if (control == null || control.IsDisposed)
                {
                    return;
                }
                control.Cursor = cursor;
                Cursor.Current = cursor;
            }

            /// <summary>
            /// 获取控件所在的顶层父控件,没有父控件时返回控件本身
            /// </summary>
            public static Control GetTopLevelParent(Control control)
            {
                if (control == null)
                {
                    return null;
                }
                Control parent = control;
                while (parent.Parent != null)
                {
                    parent = parent.Parent;
                }
                return parent;
            }

            /// <summary>
            /// 激活指定句柄的窗口,最小化的窗体先还原
            /// </summary>
            public static bool ActivateWindow(IntPtr hWnd)
            {
                Control control = Control.FromHandle(hWnd);
                if (control == null || control.IsDisposed)
                {
                    return false;
                }
                Form form = control as Form;
                if (form == null)
                {
                    return control.Focus();
                }
                if (form.WindowState == FormWindowState.Minimized)
                {
                    form.WindowState = FormWindowState.Normal;
                }
                form.Activate();
                return true;
            }
        }
    }
}
