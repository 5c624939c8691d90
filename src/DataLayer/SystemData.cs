/*
 * Groups constant codes; ShareLevel defines the one-letter template sharing codes and turns them
 * into display text.
 */
namespace JalleRix.DataLayer
{
    /// <summary>
    /// 系统常量数据
    /// </summary>
    public class SystemData
    {
        /// <summary>
        /// 模板共享级别
        /// </summary>
        public class ShareLevel
        {
            public const string PERSONAL = "P";
            public const string DEPART = "D";
            public const string HOSPITAL = "H";

            /// <summary>
            /// 共享级别代码转为显示文字
            /// </summary>
            public static string TransShareLevel(string szShareLevel)
            {
                if (szShareLevel == PERSONAL)
                {
                    return "个人使用";
                }
                if (szShareLevel == DEPART)
                {
                    return "科室共享";
                }
                if (szShareLevel == HOSPITAL)
                {
                    return "全院共享";
                }
                return string.Empty;
            }
        }
    }
}
