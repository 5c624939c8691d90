using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;

namespace JalleRix.Common
{
    /// <summary>
    /// 字体辅助类:已安装字体列表、中文字号与磅值列表
    /// </summary>
    public class FontHelper
    {
        private static FontHelper m_Instance;
        private List<FontSize> m_FontSizes;

        public static FontHelper Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new FontHelper();
                }
                return m_Instance;
            }
        }

        private FontHelper()
        {
        }

        /// <summary>
        /// 获取系统已安装的字体名称列表
        /// </summary>
        public List<string> InitFontNameList()
        {
            List<string> fonts = new List<string>();
            using (InstalledFontCollection collection = new InstalledFontCollection())
            {
                foreach (FontFamily family in collection.Families)
                {
                    fonts.Add(family.Name);
                }
            }
            return fonts;
        }

        /// <summary>
        /// 获取字号列表:中文字号(初号至八号)在前,磅值字号在后
        /// </summary>
        public List<FontSize> InitFontSizeList()
        {
            if (m_FontSizes == null)
            {
                m_FontSizes = new List<FontSize>();
                string[] names = { "初号", "小初", "一号", "小一", "二号", "小二", "三号", "小三"
                    , "四号", "小四", "五号", "小五", "六号", "小六", "七号", "八号" };
                float[] sizes = { 42f, 36f, 26f, 24f, 22f, 18f, 16f, 15f
                    , 14f, 12f, 10.5f, 9f, 7.5f, 6.5f, 5.5f, 5f };
                for (int i = 0; i < names.Length; i++)
                {
                    m_FontSizes.Add(new FontSize(names[i], sizes[i]));
                }
                float[] points = { 5f, 5.5f, 6.5f, 7.5f, 8f, 9f, 10f, 10.5f, 11f, 12f, 14f
                    , 16f, 18f, 20f, 22f, 24f, 26f, 28f, 36f, 48f, 72f };
                foreach (float fSize in points)
                {
                    m_FontSizes.Add(new FontSize(fSize.ToString(CultureInfo.InvariantCulture), fSize));
                }
            }
            return new List<FontSize>(m_FontSizes);
        }

        /// <summary>
        /// 获取字号的显示文本:有对应中文字号时返回中文字号,否则返回磅值
        /// </summary>
        public string GetFontSize(float fSize)
        {
            foreach (FontSize fontSize in InitFontSizeList())
            {
                if (fontSize.Size == fSize)
                {
                    return fontSize.Name;
                }
            }
            return fSize.ToString(CultureInfo.InvariantCulture);
        }
    }
}
