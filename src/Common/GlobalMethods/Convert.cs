using System;
using System.Globalization;
using System.Text;

namespace JalleRix.Common
{
    public static partial class GlobalMethods
    {
        /// <summary>
        /// 数据转换方法
        /// </summary>
        public static class Convert
        {
            /// <summary>
            /// 将字符串转换为日期时间,转换失败时保持原值并返回false
            /// </summary>
            public static bool StringToDate(string szText, ref DateTime dtValue)
            {
                DateTime dtResult;
                if (AppMisc.IsEmptyString(szText))
                {
                    return false;
                }
                if (!DateTime.TryParse(szText, CultureInfo.CurrentCulture, DateTimeStyles.None, out dtResult)
                    && !DateTime.TryParse(szText, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtResult))
                {
                    return false;
                }
                dtValue = dtResult;
                return true;
            }

            /// <summary>
            /// 从文本中去除所有指定的字符
            /// </summary>
            public static string ReplaceText(string szText, char[] chars)
            {
                if (string.IsNullOrEmpty(szText) || chars == null || chars.Length <= 0)
                {
                    return szText;
                }
                StringBuilder builder = new StringBuilder(szText.Length);
                foreach (char ch in szText)
                {
                    if (Array.IndexOf(chars, ch) < 0)
                    {
                        builder.Append(ch);
                    }
                }
                return builder.ToString();
            }

            /// <summary>
            /// 全角字符转换为半角字符(全角空格转为半角空格),例外字符保持不变
            /// </summary>
            public static string SBCToDBC(string szText, char[] exceptChars)
            {
                if (string.IsNullOrEmpty(szText))
                {
                    return szText;
                }
                char[] chars = szText.ToCharArray();
                for (int i = 0; i < chars.Length; i++)
                {
                    if (exceptChars != null && Array.IndexOf(exceptChars, chars[i]) >= 0)
                    {
                        continue;
                    }
                    if (chars[i] == '\u3000')
                    {
                        chars[i] = ' ';
                    }
                    else if (chars[i] >= '\uFF01' && chars[i] <= '\uFF5E')
                    {
                        chars[i] = (char)(chars[i] - 0xFEE0);
                    }
                }
                return new string(chars);
            }
        }
    }
}
