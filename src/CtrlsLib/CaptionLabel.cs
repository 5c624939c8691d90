/*
 * Paints a bar whose inner rectangle is inset by MarginWidth on the left and right and by 2 pixels
 * at the top and bottom. That rectangle is filled with a horizontal gradient from StartColor to
 * EndColor. The bold caption is drawn on it, followed directly by the subhead in a regular gray
 * font. Every property setter invalidates, so changes repaint at once. InvalidWidth trims the text
 * area from the right so controls placed there are not overdrawn.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace JalleRix.CtrlsLib
{
    /// <summary>
    /// 渐变背景的标题栏,右侧可放置按钮
    /// </summary>
    public class CaptionLabel : Label
    {
        private string m_szCaption = string.Empty;
        private string m_szSubhead = string.Empty;
        private Color m_startColor = Color.White;
        private Color m_endColor = Color.LightSteelBlue;
        private int m_nMarginWidth = 8;
        private int m_nInvalidWidth = 0;

        /// <summary>
        /// 获取或设置标题文本
        /// </summary>
        public string Caption
        {
            get { return this.m_szCaption; }
            set { this.m_szCaption = value ?? string.Empty; this.Invalidate(); }
        }

        /// <summary>
        /// 获取或设置紧跟在标题后面、以常规字体显示的副标题
        /// </summary>
        public string Subhead
        {
            get { return this.m_szSubhead; }
            set { this.m_szSubhead = value ?? string.Empty; this.Invalidate(); }
        }

        /// <summary>
        /// 获取或设置渐变背景的起始颜色
        /// </summary>
        public Color StartColor
        {
            get { return this.m_startColor; }
            set { this.m_startColor = value; this.Invalidate(); }
        }

        /// <summary>
        /// 获取或设置渐变背景的结束颜色
        /// </summary>
        public Color EndColor
        {
            get { return this.m_endColor; }
            set { this.m_endColor = value; this.Invalidate(); }
        }

        /// <summary>
        /// 获取或设置渐变内容区与控件左右边缘的间距
        /// </summary>
        public int MarginWidth
        {
            get { return this.m_nMarginWidth; }
            set { this.m_nMarginWidth = value; this.Invalidate(); }
        }

        /// <summary>
        /// 获取或设置内容区右侧留给按钮的宽度,标题文本不会绘制到此区域
        /// </summary>
        public int InvalidWidth
        {
            get { return this.m_nInvalidWidth; }
            set { this.m_nInvalidWidth = value; this.Invalidate(); }
        }

        /// <summary>
        /// 获取渐变内容区的边界
        /// </summary>
        public Rectangle ContentBounds
        {
            get
            {
                // Math.Max keeps the size from going negative on a narrow or short control. For
                // example, Width 10 with MarginWidth 8 gives width 0, and OnPaint then draws
                // nothing.
                return new Rectangle(this.m_nMarginWidth, 2,
                    System.Math.Max(0, this.Width - 2 * this.m_nMarginWidth), System.Math.Max(0, this.Height - 4));
            }
        }

        public CaptionLabel()
        {
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            // AutoSize is turned off so the label keeps the height set here instead of sizing
            // itself to its Text, which is not what gets drawn.
            this.AutoSize = false;
            this.Height = 30;
            this.Font = new Font("SimSun", 10.5f, FontStyle.Bold);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle rect = this.ContentBounds;
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }
            using (LinearGradientBrush brush = new LinearGradientBrush(rect, this.m_startColor, this.m_endColor, LinearGradientMode.Horizontal))
            {
                e.Graphics.FillRectangle(brush, rect);
            }
            TextFormatFlags flags = TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine;
            // Text starts 6 pixels into the gradient and stops InvalidWidth short of its right
            // edge. Example: Width 300, MarginWidth 8 and InvalidWidth 60 give content x 8 with
            // width 284, and text x 14 with width 218.
            Rectangle textRect = new Rectangle(rect.X + 6, rect.Y, rect.Width - 6 - this.m_nInvalidWidth, rect.Height);
            TextRenderer.DrawText(e.Graphics, this.m_szCaption, this.Font, textRect, this.ForeColor, flags);
            if (this.m_szSubhead.Length > 0)
            {
                // The measured caption width places the subhead directly after the caption and
                // shrinks the space left for it. A caption that fills the area leaves the subhead
                // rectangle with little or no width.
                int nCaptionWidth = TextRenderer.MeasureText(e.Graphics, this.m_szCaption, this.Font, textRect.Size, flags).Width;
                using (Font font = new Font(this.Font, FontStyle.Regular))
                {
                    Rectangle subheadRect = new Rectangle(textRect.X + nCaptionWidth, textRect.Y,
                        textRect.Width - nCaptionWidth, textRect.Height);
                    TextRenderer.DrawText(e.Graphics, this.m_szSubhead, font, subheadRect, SystemColors.GrayText, flags);
                }
            }
        }
    }
}
