/*
 * Draws a collapsible panel with a fixed 26-pixel gradient caption strip, and a left click in the
 * strip toggles IsFolded. Folding shrinks the panel to the caption height, and unfolding restores
 * a remembered height. SetBoundsCore keeps that height current from any height set while unfolded
 * and from other heights set while folded. Mouse movement tracks whether the pointer is over the
 * caption to switch text colour and cursor, and size changes raise WidthChanged only when the
 * width actually differs.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace JalleRix.CtrlsLib
{
    /// <summary>
    /// 可折叠的分组面板:顶部是标题栏,单击标题栏折叠或展开下面的内容区;默认停靠在容器顶部
    /// </summary>
    public class SlipPanel : Panel
    {
        private const int CAPTION_HEIGHT = 26;

        private string m_szCaption = string.Empty;
        private Color m_captionBeginColor = Color.White;
        private Color m_captionEndColor = Color.LightSteelBlue;
        private LinearGradientMode m_captionGradientMode = LinearGradientMode.Horizontal;
        private Color m_contentBackColor = Color.White;
        private Color m_captionTextColor = Color.FromArgb(33, 93, 198);
        private Color m_captionActiveTextColor = Color.FromArgb(66, 142, 255);
        private bool m_bIsFolded = false;
        private bool m_bMouseInCaption = false;
        /// <summary>
        /// Height to restore when unfolding; it starts at the constructor's default and is
        /// rewritten by SetBoundsCore.
        /// </summary>
        private int m_nUnfoldedHeight = 150;
        /// <summary>
        /// Starts at -1 so the first size change always raises WidthChanged.
        /// </summary>
        private int m_nLastWidth = -1;

        /// <summary>
        /// 面板宽度改变时发生
        /// </summary>
        public event EventHandler WidthChanged;

        /// <summary>
        /// 面板折叠或展开时发生
        /// </summary>
        public event EventHandler FoldStateChanged;

        /// <summary>
        /// 获取或设置标题文本
        /// </summary>
        public string Caption
        {
            get { return this.m_szCaption; }
            set { this.m_szCaption = value ?? string.Empty; this.Invalidate(); }
        }

        /// <summary>
        /// 获取或设置标题栏渐变的起始颜色
        /// </summary>
        public Color CaptionBeginColor
        {
            get { return this.m_captionBeginColor; }
            set { this.m_captionBeginColor = value; this.Invalidate(); }
        }

        /// <summary>
        /// 获取或设置标题栏渐变的结束颜色
        /// </summary>
        public Color CaptionEndColor
        {
            get { return this.m_captionEndColor; }
            set { this.m_captionEndColor = value; this.Invalidate(); }
        }

        /// <summary>
        /// 获取或设置标题栏的渐变方向
        /// </summary>
        public LinearGradientMode CaptionGradientMode
        {
            get { return this.m_captionGradientMode; }
            set { this.m_captionGradientMode = value; this.Invalidate(); }
        }

        /// <summary>
        /// 获取或设置标题文本的颜色
        /// </summary>
        public Color CaptionTextColor
        {
            get { return this.m_captionTextColor; }
            set { this.m_captionTextColor = value; this.Invalidate(); }
        }

        /// <summary>
        /// 获取鼠标停留在标题栏上时标题文本的颜色
        /// </summary>
        public Color CaptionAcitveTextColor
        {
            get { return this.m_captionActiveTextColor; }
        }

        /// <summary>
        /// 获取或设置内容区的背景色
        /// </summary>
        public Color ContentBackColor
        {
            get { return this.m_contentBackColor; }
            // Also sets BackColor, which is what fills the content area under the painted caption.
            set { this.m_contentBackColor = value; this.BackColor = value; }
        }

        /// <summary>
        /// 获取内容区(标题栏以下)的边界,折叠时也按展开后的高度计算
        /// </summary>
        public Rectangle ContentBounds
        {
            get
            {
                // Example: an unfolded height of 150 gives (0, 26, Width, 124); an unfolded height
                // below 26 gives zero content height instead of a negative one.
                return new Rectangle(0, CAPTION_HEIGHT, this.Width, Math.Max(0, this.m_nUnfoldedHeight - CAPTION_HEIGHT));
            }
        }

        /// <summary>
        /// 获取或设置面板是否折叠;折叠时只显示标题栏
        /// </summary>
        public bool IsFolded
        {
            get { return this.m_bIsFolded; }
            set
            {
                if (this.m_bIsFolded == value)
                {
                    return;
                }
                this.m_bIsFolded = value;
                // Calls base.SetBoundsCore directly, skipping the override, so folding to 26 does
                // not overwrite the remembered unfolded height.
                base.SetBoundsCore(this.Left, this.Top, this.Width,
                    value ? CAPTION_HEIGHT : this.m_nUnfoldedHeight, BoundsSpecified.Height);
                this.Invalidate();
                if (this.FoldStateChanged != null)
                {
                    this.FoldStateChanged(this, EventArgs.Empty);
                }
            }
        }

        public SlipPanel()
        {
            // ResizeRedraw repaints the whole panel on resize so the right-aligned arrow and the
            // gradient follow the new width; double buffering avoids flicker.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true);
            this.Dock = DockStyle.Top;
            // Goes through SetBoundsCore while unfolded, which records 150 as the unfolded height.
            this.Height = this.m_nUnfoldedHeight;
            this.BackColor = this.m_contentBackColor;
        }

        /// <summary>
        /// 折叠时设置的高度记为展开后的高度,显示的仍是标题栏
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if ((specified & BoundsSpecified.Height) != 0)
            {
                if (this.m_bIsFolded)
                {
                    // A caption-height request while folded cannot be told apart from the fold
                    // itself, so it is not stored. Example: while folded, Height = 200 stores 200
                    // and the panel stays 26 high; unfolding then gives 200.
                    if (height != CAPTION_HEIGHT)
                    {
                        this.m_nUnfoldedHeight = height;
                    }
                    height = CAPTION_HEIGHT;
                }
                else
                {
                    // While unfolded every height change is remembered, including changes from
                    // docking or layout.
                    this.m_nUnfoldedHeight = height;
                }
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (this.Width != this.m_nLastWidth)
            {
                this.m_nLastWidth = this.Width;
                if (this.WidthChanged != null)
                {
                    this.WidthChanged(this, EventArgs.Empty);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle rect = new Rectangle(0, 0, this.Width, CAPTION_HEIGHT);
            // Skips drawing at zero width, where a LinearGradientBrush cannot be built from the
            // empty rectangle.
            if (rect.Width <= 0)
            {
                return;
            }
            using (LinearGradientBrush brush = new LinearGradientBrush(rect, this.m_captionBeginColor, this.m_captionEndColor, this.m_captionGradientMode))
            {
                e.Graphics.FillRectangle(brush, rect);
            }

            // 右侧绘制折叠/展开箭头
            int x = rect.Right - 18;
            // The arrow sits 18 pixels from the right edge at mid caption (y = 13). Folded, its
            // points lie at y 11, 11, 16 (tip down); unfolded, at y 15, 15, 10 (tip up).
            int y = rect.Top + rect.Height / 2;
            Point[] arrow = this.m_bIsFolded
                ? new Point[] { new Point(x, y - 2), new Point(x + 8, y - 2), new Point(x + 4, y + 3) }
                : new Point[] { new Point(x, y + 2), new Point(x + 8, y + 2), new Point(x + 4, y - 3) };
            Color textColor = this.m_bMouseInCaption ? this.m_captionActiveTextColor : this.m_captionTextColor;
            using (SolidBrush brush = new SolidBrush(textColor))
            {
                // Anti-aliasing is turned on only for the arrow and then reset, so the rest of the
                // painting uses the default mode.
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                e.Graphics.FillPolygon(brush, arrow);
                e.Graphics.SmoothingMode = SmoothingMode.Default;
            }
            using (Font font = new Font(this.Font, FontStyle.Bold))
            {
                // Text starts 8 pixels in and leaves 22 pixels on the right for the arrow; long
                // captions end in an ellipsis.
                Rectangle textRect = new Rectangle(8, 0, Math.Max(0, rect.Width - 30), CAPTION_HEIGHT);
                TextRenderer.DrawText(e.Graphics, this.m_szCaption, font, textRect, textColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Repaints only the caption strip, and only when the pointer crosses its lower edge
            // rather than on every move.
            bool bInCaption = e.Y < CAPTION_HEIGHT;
            if (bInCaption != this.m_bMouseInCaption)
            {
                this.m_bMouseInCaption = bInCaption;
                this.Cursor = bInCaption ? Cursors.Hand : Cursors.Default;
                this.Invalidate(new Rectangle(0, 0, this.Width, CAPTION_HEIGHT));
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (this.m_bMouseInCaption)
            {
                this.m_bMouseInCaption = false;
                this.Cursor = Cursors.Default;
                this.Invalidate(new Rectangle(0, 0, this.Width, CAPTION_HEIGHT));
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Clicks on the content area and right clicks leave the fold state alone.
            if (e.Button == MouseButtons.Left && e.Y < CAPTION_HEIGHT)
            {
                this.IsFolded = !this.m_bIsFolded;
            }
        }
    }
}
