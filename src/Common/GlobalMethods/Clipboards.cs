using System;
using System.Windows.Forms;

namespace JalleRix.Common
{
    public static partial class GlobalMethods
    {
        /// <summary>
        /// 剪切板方法
        /// </summary>
        public static class Clipboards
        {
            /// <summary>
            /// 以指定格式将数据放到剪切板,程序退出后数据仍保留
            /// </summary>
            public static bool SetClipboardData(object data, string szFormat)
            {
                if (data == null)
                {
                    return false;
                }
                try
                {
                    Clipboard.SetDataObject(new DataObject(szFormat, data), true);
                    return true;
                }
                catch (Exception ex)
                {
                    LogManager.Instance.WriteLog("GlobalMethods.Clipboards.SetClipboardData", ex);
                    return false;
                }
            }

            /// <summary>
            /// 清空剪切板
            /// </summary>
            public static bool ClearClipboard()
            {
                try
                {
                    Clipboard.Clear();
                    return true;
                }
                catch (Exception ex)
                {
                    LogManager.Instance.WriteLog("GlobalMethods.Clipboards.ClearClipboard", ex);
                    return false;
                }
            }
        }
    }
}
