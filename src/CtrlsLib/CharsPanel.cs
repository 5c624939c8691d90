/*
 * Lays out a list of characters as 26-pixel square cells, in as many columns as the width allows,
 * and sizes its own height to the number of rows. Characters are appended with AddChar and then
 * placed by ResumeCharLayout. Later width changes recompute the height in OnSizeChanged, which
 * raises HeightChanged so a container can reflow. The mouse drives hover shading and a tooltip
 * with the character's name, and a press selects a cell. A double-click over a cell raises
 * CharDoubleClick; the press before it has already made that cell SelectedItem, since the event
 * carries no item.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace JalleRix.CtrlsLib
{
    /// <summary>
    /// 字符面板中的一个字符
    /// </summary>
    public class CharItem
    {
        private string m_szDisplayText = string.Empty;
        private string m_szInsertText = string.Empty;
        private string m_szCharName = string.Empty;

        /// <summary>
        /// 获取或设置显示的字符
        /// </summary>
        public string DisplayText
        {
            get { return this.m_szDisplayText; }
            set { this.m_szDisplayText = value; }
        }

        /// <summary>
        /// 获取或设置插入到文档中的文本
        /// </summary>
        public string InsertText
        {
            get { return this.m_szInsertText; }
            set { this.m_szInsertText = value; }
        }

        /// <summary>
        /// 获取或设置字符的名称,作为提示文本
        /// </summary>
        public string CharName
        {
            get { return this.m_szCharName; }
            set { this.m_szCharName = value; }
        }
    }

    /// <summary>
    /// 以方格排列显示一组字符的面板,单击选中,双击引发CharDoubleClick;高度随宽度自动调整
    /// </summary>
    public class CharsPanel : Control
    {
        private const int CELL_SIZE = 26;

        private List<CharItem> m_lstCharItems = new List<CharItem>();
        private CharItem m_selectedItem = null;
        private CharItem m_hoverItem = null;
        /// <summary>
        /// Starts at -1, a height no control can have, so the first size change always raises
        /// HeightChanged.
        /// </summary>
        private int m_nLastHeight = -1;
        /// <summary>
        /// Owned by this panel and disposed with it in Dispose.
        /// </summary>
        private ToolTip m_toolTip = new ToolTip();

        /// <summary>
        /// 面板高度改变时发生
        /// </summary>
        public event EventHandler HeightChanged;

        /// <summary>
        /// 双击字符时发生
        /// </summary>
        public event EventHandler CharDoubleClick;

        /// <summary>
        /// 选中的字符改变时发生
        /// </summary>
        public event EventHandler SelectedChanged;

        /// <summary>
        /// 获取或设置选中的字符
        /// </summary>
        public CharItem SelectedItem
        {
            get { return this.m_selectedItem; }
            set
            {
                // Reselecting the same item neither repaints nor raises SelectedChanged.
                if (this.m_selectedItem == value)
                {
                    return;
                }
                this.m_selectedItem = value;
                this.Invalidate();
                if (this.SelectedChanged != null)
                {
                    this.SelectedChanged(this, EventArgs.Empty);
                }
            }
        }

        public CharsPanel()
        {
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            this.Font = new Font("SimSun", 10.5f);
        }

        /// <summary>
        /// 添加一个字符;添加完毕后调用ResumeCharLayout排列
        /// </summary>
        public void AddChar(string szDisplayText, string szInsertText, string szCharName)
        {
            CharItem charItem = new CharItem();
            charItem.DisplayText = szDisplayText;
            charItem.InsertText = szInsertText;
            charItem.CharName = szCharName;
            // Nothing is repainted or resized here; call ResumeCharLayout after the last addition.
            this.m_lstCharItems.Add(charItem);
        }

        /// <summary>
        /// 按当前宽度排列字符并调整面板高度
        /// </summary>
        public void ResumeCharLayout()
        {
            this.ResumeLayout(false);
            // UpdateHeight may change Height, which runs OnSizeChanged and can raise
            // HeightChanged.
            this.UpdateHeight();
            this.Invalidate();
        }

        /// <summary>
        /// 把高度设为按当前宽度排列所有字符需要的高度
        /// </summary>
        private void UpdateHeight()
        {
            // Ceiling division gives the row count. With Width 131 there are (131 - 1) / 26 = 5
            // columns, so 12 characters need (12 + 4) / 5 = 3 rows and the height becomes 3 * 26 +
            // 1 = 79. The extra pixel leaves room for the bottom border of the last row, and with
            // no characters the height would be 1.
            int nRows = (this.m_lstCharItems.Count + this.GetColumnCount() - 1) / this.GetColumnCount();
            int nHeight = nRows * CELL_SIZE + 1;
            if (this.Height != nHeight)
            {
                this.Height = nHeight;
            }
        }

        private int GetColumnCount()
        {
            // The subtracted pixel leaves room for the right border of the last column. At least
            // one column is returned, so a narrow width never divides by zero.
            return Math.Max(1, (this.Width - 1) / CELL_SIZE);
        }

        private Rectangle GetItemBounds(int index)
        {
            int nColumns = this.GetColumnCount();
            // Cells run in row-major order. With 5 columns, index 7 lands in column 2, row 1, at
            // (52, 26).
            return new Rectangle((index % nColumns) * CELL_SIZE, (index / nColumns) * CELL_SIZE, CELL_SIZE, CELL_SIZE);
        }

        private CharItem GetItemAt(Point pt)
        {
            int nColumns = this.GetColumnCount();
            // Points right of the last column are rejected here; otherwise dividing X by the cell
            // size would map them to a column that does not exist.
            if (pt.X < 0 || pt.Y < 0 || pt.X >= nColumns * CELL_SIZE)
            {
                return null;
            }
            // With 5 columns, point (60, 30) gives row 1, column 2, index 7. Points below the last
            // item give an index past the count and so return null.
            int index = (pt.Y / CELL_SIZE) * nColumns + pt.X / CELL_SIZE;
            return (index < this.m_lstCharItems.Count) ? this.m_lstCharItems[index] : null;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // With no characters the height is left as it was set from outside.
            if (this.m_lstCharItems.Count > 0)
            {
                this.UpdateHeight();
            }
            // Setting Height inside UpdateHeight re-enters this method. The inner call records the
            // new height and raises HeightChanged, so the outer call finds the height unchanged
            // and the event fires once per change.
            if (this.Height != this.m_nLastHeight)
            {
                this.m_nLastHeight = this.Height;
                if (this.HeightChanged != null)
                {
                    this.HeightChanged(this, EventArgs.Empty);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            for (int i = 0; i < this.m_lstCharItems.Count; i++)
            {
                CharItem item = this.m_lstCharItems[i];
                Rectangle rect = this.GetItemBounds(i);
                // Cells outside the area being repainted are skipped.
                if (!rect.IntersectsWith(e.ClipRectangle))
                {
                    continue;
                }
                if (item == this.m_selectedItem)
                {
                    g.FillRectangle(SystemBrushes.Highlight, rect);
                }
                else if (item == this.m_hoverItem)
                {
                    using (SolidBrush brush = new SolidBrush(Color.FromArgb(255, 231, 162)))
                    {
                        g.FillRectangle(brush, rect);
                    }
                }
                // A 26-pixel rectangle outline reaches the next cell's first pixel, so adjacent
                // borders overlap into one-pixel grid lines.
                g.DrawRectangle(SystemPens.ControlDark, rect);
                Color color = (item == this.m_selectedItem) ? SystemColors.HighlightText : this.ForeColor;
                TextRenderer.DrawText(g, item.DisplayText, this.Font, rect, color,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            CharItem item = this.GetItemAt(e.Location);
            // Repaints and tooltip updates happen only when the pointer moves into another cell or
            // off the grid.
            if (item == this.m_hoverItem)
            {
                return;
            }
            this.m_hoverItem = item;
            this.m_toolTip.SetToolTip(this, (item == null) ? null : item.CharName);
            this.Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.m_hoverItem = null;
            this.Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            CharItem item = this.GetItemAt(e.Location);
            // Pressing empty space keeps the current selection.
            if (item != null)
            {
                this.SelectedItem = item;
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (this.GetItemAt(e.Location) != null && this.CharDoubleClick != null)
            {
                this.CharDoubleClick(this, EventArgs.Empty);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.m_toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
