using System;
using System.Windows.Forms;

namespace JalleRix.Common
{
    public static partial class GlobalMethods
    {
        /// <summary>
        /// 统一标题的系统消息框
        /// </summary>
        public static class MessageBox
        {
            private const string CAPTION = "系统提示";

            public static DialogResult Show(string szMessage)
            {
                return Show(null, szMessage, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            /// <summary>
            /// 显示提示信息及其详细说明(如异常信息)
            /// </summary>
            public static DialogResult Show(string szMessage, string szDetail)
            {
                string szText = AppMisc.IsEmptyString(szDetail)
                    ? szMessage : string.Format("{0}{1}{2}", szMessage, Environment.NewLine, szDetail);
                return Show(null, szText, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            public static DialogResult Show(string szMessage, MessageBoxIcon icon)
            {
                return Show(null, szMessage, MessageBoxButtons.OK, icon);
            }

            public static DialogResult Show(string szMessage, MessageBoxButtons buttons, MessageBoxIcon icon)
            {
                return Show(null, szMessage, buttons, icon);
            }

            public static DialogResult Show(IWin32Window owner, string szMessage)
            {
                return Show(owner, szMessage, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            public static DialogResult Show(IWin32Window owner, string szMessage, MessageBoxIcon icon)
            {
                return Show(owner, szMessage, MessageBoxButtons.OK, icon);
            }

            private static DialogResult Show(IWin32Window owner, string szMessage
                , MessageBoxButtons buttons, MessageBoxIcon icon)
            {
                // 已释放的控件不能作为消息框的所有者
                Control control = owner as Control;
                if (control != null && (control.IsDisposed || !control.IsHandleCreated))
                {
                    owner = null;
                }
                return System.Windows.Forms.MessageBox.Show(owner, szMessage, CAPTION, buttons, icon);
            }
        }
    }
}
