using System;

namespace JalleRix.Common
{
    public static partial class GlobalMethods
    {
        /// <summary>
        /// 应用程序杂项方法
        /// </summary>
        public static class AppMisc
        {
            /// <summary>
            /// 字符串是否为null、空串或只含空白字符
            /// </summary>
            public static bool IsEmptyString(string szText)
            {
                return string.IsNullOrEmpty(szText) || szText.Trim().Length == 0;
            }

            /// <summary>
            /// 获取程序工作目录(运行程序所在的目录),不带结尾的目录分隔符
            /// </summary>
            public static string GetWorkingPath()
            {
                string szPath = AppDomain.CurrentDomain.BaseDirectory;
                return szPath.TrimEnd('\\', '/');
            }
        }
    }
}
