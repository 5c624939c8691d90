using System;
using System.Globalization;

namespace JalleRix.Common
{
    public static partial class GlobalMethods
    {
        /// <summary>
        /// 日期时间方法
        /// </summary>
        public static class SysTime
        {
            private static readonly CultureInfo m_Culture = new CultureInfo("zh-CN");

            /// <summary>
            /// 按格式串格式化时间(中文区域:dddd为星期,tt为上午/下午),格式非法时返回空串
            /// </summary>
            public static string GetFormatTime(DateTime dtTime, string szFormat)
            {
                try
                {
                    return dtTime.ToString(szFormat, m_Culture);
                }
                catch (FormatException)
                {
                    return string.Empty;
                }
            }

            /// <summary>
            /// 获取年龄描述:满1岁为"N岁",不满1岁为"N月",不满1月为"N天"
            /// </summary>
            public static string GetAgeText(DateTime dtBirth, DateTime dtNow)
            {
                if (dtBirth > dtNow)
                {
                    return string.Empty;
                }
                int nMonths = (dtNow.Year - dtBirth.Year) * 12 + dtNow.Month - dtBirth.Month;
                if (dtNow.Day < dtBirth.Day)
                {
                    nMonths--;
                }
                if (nMonths >= 12)
                {
                    return string.Format("{0}岁", nMonths / 12);
                }
                if (nMonths >= 1)
                {
                    return string.Format("{0}月", nMonths);
                }
                return string.Format("{0}天", (dtNow.Date - dtBirth.Date).Days);
            }

            /// <summary>
            /// 比较两个时间是否相同(精确到秒)
            /// </summary>
            public static bool CompareTime(DateTime dtTime1, DateTime dtTime2)
            {
                return dtTime1.Ticks / TimeSpan.TicksPerSecond == dtTime2.Ticks / TimeSpan.TicksPerSecond;
            }

            /// <summary>
            /// 获取在院天数:按日期相减,当天入院计1天
            /// </summary>
            public static int GetInpDays(DateTime dtAdmission, DateTime dtNow)
            {
                return Math.Max(1, (dtNow.Date - dtAdmission.Date).Days);
            }
        }
    }
}
