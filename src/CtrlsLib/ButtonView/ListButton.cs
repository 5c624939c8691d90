/*
 * Draws one clickable entry of a ListButtonView: a bold title line with a gray subhead line
 * beneath it. The background is filled and outlined when this is the view's selected button, and
 * lightly filled while the mouse is over it. A left click hands the button to the parent view's
 * SelectedButton. The view then invalidates the old and new buttons, so each repaints from
 * IsSelected. Only the parent holds the selection, so a button outside a ListButtonView never
 * shows as selected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalleRix.CtrlsLib.ButtonView
{
    /// <summary>
    /// 按钮列表中的一项:显示标题和副标题,单击后成为列表的选中项
    /// </summary>
    public class ListButton : Control
    {
        private string m_szSubhead = string.Empty;
        private bool m_bHover = false;

        /// <summary>
        /// 获取或设置显示在标题下方的副标题
        /// </summary>
        public string Subhead
        {
            get { return this.m_szSubhead; }
            set { this.m_szSubhead = value ?? string.Empty; this.Invalidate(); }
        }

        /// <summary>
        /// 获取当前按钮是否是所在列表的选中项
        /// </summary>
        private bool IsSelected
        {
            get
            {
                // Selection is read from the parent rather than stored here, so it cannot disagree
                // with the view's own state.
                ListButtonView view = this.Parent as ListButtonView;
                return view != null && view.SelectedButton == this;
            }
        }

        public ListButton()
        {
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            this.Height = 44;
            this.Cursor = Cursors.Hand;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Width and height are reduced by one so the one-pixel outline drawn by DrawRectangle
            // stays inside the client area.
            Rectangle rect = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
            if (this.IsSelected)
            {
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(204, 228, 247)))
                {
                    e.Graphics.FillRectangle(brush, rect);
                }
                using (Pen pen = new Pen(Color.FromArgb(38, 160, 218)))
                {
                    e.Graphics.DrawRectangle(pen, rect);
                }
            }
            else if (this.m_bHover)
            {
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(229, 243, 251)))
                {
                    e.Graphics.FillRectangle(brush, rect);
                }
            }
            using (Font font = new Font(this.Font.FontFamily, 10.5f, FontStyle.Bold))
            {
                // The title occupies y 4 to 24 and the subhead y 24 to 40, both within the default
                // 44-pixel height. Longer text is cut with an ellipsis.
                TextRenderer.DrawText(e.Graphics, this.Text, font, new Rectangle(8, 4, this.Width - 16, 20), Color.FromArgb(0, 51, 153),
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
            }
            TextRenderer.DrawText(e.Graphics, this.m_szSubhead, this.Font, new Rectangle(20, 24, this.Width - 28, 16), SystemColors.GrayText,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            this.m_bHover = true;
            this.Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.m_bHover = false;
            this.Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            ListButtonView view = this.Parent as ListButtonView;
            // Only left clicks select. A button not hosted directly in a ListButtonView ignores
            // clicks.
            if (e.Button == MouseButtons.Left && view != null)
            {
                view.SelectedButton = this;
            }
        }
    }
}
