/*
 * Turns bind data of the form "name=value|name=value|" into a lookup table by splitting on '|' and
 * then at each item's first '='.
 */
using System.Collections.Generic;

namespace JalleRix.PadWrapper.DataBind
{
    /// <summary>
    /// 元素绑定数据解析,绑定数据格式为"元素名=值|元素名=值|"
    /// </summary>
    public static class BindDataParser
    {
        /// <summary>
        /// 解析绑定数据,返回元素名与值的对照表;同名元素以后出现的值为准
        /// </summary>
        public static Dictionary<string, string> Parse(string szBindData)
        {
            Dictionary<string, string> bindData = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(szBindData))
                return bindData;

            foreach (string szItem in szBindData.Split('|'))
            {
                int nIndex = szItem.IndexOf('=');
                // Items with no '=', or starting with '=', are skipped. The value keeps everything
                // after the first '=' untrimmed, so " a = 1=2" maps "a" to " 1=2".
                if (nIndex <= 0)
                    continue;
                string szName = szItem.Substring(0, nIndex).Trim();
                if (szName.Length > 0)
                    bindData[szName] = szItem.Substring(nIndex + 1);
            }
            return bindData;
        }
    }
}
