/*
 * Reads and writes paper-to-printer mappings kept as one configuration string under
 * Print.PaperList, and matches page sizes in millimetres against them. GetPaperList parses that
 * string on every call and SavePaperList rebuilds and writes it back. GetPaperInfo scans a freshly
 * parsed list, so the next lookup sees a saved change without any cache. A single lazily created
 * instance serves all callers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using JalleRix.Common;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 纸张与打印机的对应配置,保存在系统配置文件的Print.PaperList项中
    /// (每项为"名称|宽|高|打印机",项之间以分号分隔)
    /// </summary>
    public class PaperHelper
    {
        private const string CONFIG_KEY = "Print.PaperList";

        private static PaperHelper m_instance = null;

        /// <summary>
        /// Created on first access and reused afterwards; the private constructor makes this the
        /// only way to get an instance.
        /// </summary>
        public static PaperHelper Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new PaperHelper();
                }
                return m_instance;
            }
        }

        private PaperHelper()
        {
        }

        /// <summary>
        /// 读取纸张配置列表
        /// </summary>
        public List<PaperInfo> GetPaperList()
        {
            List<PaperInfo> list = new List<PaperInfo>();
            string szText = SystemConfig.GetConfigData(CONFIG_KEY, string.Empty);
            // Empty items, such as one left by a trailing semicolon, are dropped. An item with
            // fewer than four fields is skipped, and any fields after the fourth are ignored.
            foreach (string szItem in szText.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = szItem.Split('|');
                if (fields.Length < 4)
                {
                    continue;
                }
                PaperInfo paper = new PaperInfo();
                paper.Name = fields[0];
                // A width or height that fails to parse leaves the property at 0 instead of
                // rejecting the item. Invariant culture makes "210.5" read the same on any machine
                // locale.
                float fValue = 0f;
                if (float.TryParse(fields[1], NumberStyles.Float, CultureInfo.InvariantCulture, out fValue))
                {
                    paper.Width = fValue;
                }
                if (float.TryParse(fields[2], NumberStyles.Float, CultureInfo.InvariantCulture, out fValue))
                {
                    paper.Height = fValue;
                }
                paper.Printer = fields[3];
                list.Add(paper);
            }
            return list;
        }

        /// <summary>
        /// 保存纸张配置列表
        /// </summary>
        public bool SavePaperList(List<PaperInfo> list)
        {
            List<string> items = new List<string>();
            if (list != null)
            {
                foreach (PaperInfo paper in list)
                {
                    // Sizes are written with invariant culture to match the parsing in
                    // GetPaperList. For example, an entry named A4 of 210 by 297 becomes
                    // "A4|210|297|" followed by the printer name.
                    items.Add(string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}|{3}",
                        Clean(paper.Name), paper.Width, paper.Height, Clean(paper.Printer)));
                }
            }
            // A null or empty list writes an empty string, which clears all mappings. The result
            // is whatever WriteConfigData reports.
            return SystemConfig.WriteConfigData(CONFIG_KEY, string.Join(";", items.ToArray()));
        }

        /// <summary>
        /// 查找与页面尺寸(毫米)相符的纸张配置,允许1毫米误差,横向纸张也算相符
        /// </summary>
        public PaperInfo GetPaperInfo(float fWidth, float fHeight)
        {
            foreach (PaperInfo paper in GetPaperList())
            {
                // Matches in either orientation within 1 mm. A 297 x 210 landscape page matches a
                // stored 210 x 297 entry through the second test, and 210.8 x 297 matches through
                // the first. The first match in stored order wins.
                if ((Math.Abs(paper.Width - fWidth) <= 1f && Math.Abs(paper.Height - fHeight) <= 1f)
                    || (Math.Abs(paper.Width - fHeight) <= 1f && Math.Abs(paper.Height - fWidth) <= 1f))
                {
                    return paper;
                }
            }
            // Also returned when no mappings are configured.
            return null;
        }

        /// <summary>
        /// Replaces both separator characters with spaces, so a name or printer containing them
        /// cannot split an item or a field when it is read back.
        /// </summary>
        private static string Clean(string szText)
        {
            return (szText ?? string.Empty).Replace("|", " ").Replace(";", " ");
        }
    }
}
