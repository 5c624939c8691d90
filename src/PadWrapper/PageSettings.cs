/*
 * Page size in millimetres and layout for a record. The defaults are A4 portrait (210 × 297) with
 * single-sided layout, and the setters store any value unchecked.
 */
namespace JalleRix.DataLayer
{
    /// <summary>
    /// 页面布局
    /// </summary>
    public enum PageLayout
    {
        /// <summary>连续(不分页)</summary>
        Continuous = 0,
        /// <summary>单面打印</summary>
        OnlyOneSide = 1,
        /// <summary>双页大纸(两页拼一张)</summary>
        DoubleBig = 2
    }

    /// <summary>
    /// 病历页面设置,尺寸单位为毫米
    /// </summary>
    public class PageSettings
    {
        /// <summary>
        /// Page width in millimetres.
        /// </summary>
        private float m_fWidth = 210f;
        private float m_fHeight = 297f;
        private PageLayout m_ePageLayout = PageLayout.OnlyOneSide;

        /// <summary>
        /// 纸张宽度
        /// </summary>
        public float Width
        {
            get { return this.m_fWidth; }
            set { this.m_fWidth = value; }
        }

        /// <summary>
        /// 纸张高度
        /// </summary>
        public float Height
        {
            get { return this.m_fHeight; }
            set { this.m_fHeight = value; }
        }

        /// <summary>
        /// 页面布局
        /// </summary>
        public PageLayout PageLayout
        {
            get { return this.m_ePageLayout; }
            set { this.m_ePageLayout = value; }
        }
    }
}
