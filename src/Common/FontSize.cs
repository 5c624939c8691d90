namespace JalleRix.Common
{
    /// <summary>
    /// 字号:显示名称(如"小四"或"12")和磅值
    /// </summary>
    public class FontSize
    {
        private string m_szName;
        private float m_fSize;

        public string Name
        {
            get { return m_szName; }
        }

        public float Size
        {
            get { return m_fSize; }
        }

        public FontSize(string szName, float fSize)
        {
            m_szName = szName;
            m_fSize = fSize;
        }

        public override string ToString()
        {
            return m_szName;
        }
    }
}
