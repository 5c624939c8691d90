/*
 * Holds the header text, width and header alignment of one column; the setters only store values
 * and notify nothing.
 */
using System.Drawing;

namespace JalleRix.CtrlsLib.VirtualTreeView
{
    /// <summary>
    /// VirtualTree的列:第一列显示节点,其余各列依次显示节点的子项
    /// </summary>
    public class VirtualColumn
    {
        private string m_szText = string.Empty;
        private int m_nWidth = 100;
        private ContentAlignment m_alignment = ContentAlignment.MiddleLeft;

        /// <summary>
        /// 获取或设置列标题文本
        /// </summary>
        public string Text
        {
            get { return this.m_szText; }
            set { this.m_szText = value; }
        }

        /// <summary>
        /// 获取或设置列宽
        /// </summary>
        public int Width
        {
            get { return this.m_nWidth; }
            set { this.m_nWidth = value; }
        }

        /// <summary>
        /// 获取或设置列标题文本的对齐方式
        /// </summary>
        public ContentAlignment Alignment
        {
            get { return this.m_alignment; }
            set { this.m_alignment = value; }
        }

        public VirtualColumn(string szText, int nWidth)
            : this(szText, nWidth, ContentAlignment.MiddleLeft)
        {
        }

        public VirtualColumn(string szText, int nWidth, ContentAlignment alignment)
        {
            // Both constructors end here and set every field, so the field initializers never
            // survive construction.
            this.m_szText = szText;
            this.m_nWidth = nWidth;
            this.m_alignment = alignment;
        }
    }
}
