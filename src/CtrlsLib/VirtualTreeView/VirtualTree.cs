/*
 * Draws a multi-column tree entirely by hand. The node hierarchy is flattened into a cached list
 * of visible rows, and painting, hit testing, scrolling and keyboard navigation all index into
 * that list by row number. Node changes only mark the list dirty and invalidate the control. The
 * next GetRows call rebuilds the list in display order and then recomputes both scroll bars, so
 * the row count, bar ranges and top row stay consistent. The vertical bar's Value is the index of
 * the first drawn row, and the horizontal bar's Value is a pixel offset into the column area.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace JalleRix.CtrlsLib.VirtualTreeView
{
    /// <summary>
    /// 多列树控件:第一列按层级缩进显示节点(展开图标、图像、文本),其余各列显示节点的子项;
    /// 自行绘制所有节点,行数或列宽超出时显示滚动条
    /// </summary>
    public class VirtualTree : Control
    {
        /// <summary>
        /// Width of one nesting level, and also the width of the slot that holds the fold icon;
        /// DrawNode and HitTest both lay out rows with it.
        /// </summary>
        private const int INDENT = 16;
        /// <summary>
        /// Outer size of the fold box; DrawNode passes one less because DrawRectangle covers width
        /// plus one pixels.
        /// </summary>
        private const int FOLD_ICON_SIZE = 9;
        /// <summary>
        /// Side of the square every node image is scaled to; the image slot is this plus a 2-pixel
        /// gap.
        /// </summary>
        private const int IMAGE_SIZE = 16;

        /// <summary>
        /// Column 0 carries the indented node text; column n+1 shows a node's SubItems[n].
        /// </summary>
        private List<VirtualColumn> m_lstColumns = new List<VirtualColumn>();
        private VirtualNodeCollection m_nodes = null;
        private VirtualNode m_selectedNode = null;
        /// <summary>
        /// Node last under the mouse; the tooltip is reset only when the hovered node changes.
        /// </summary>
        private VirtualNode m_toolTipNode = null;
        /// <summary>
        /// Visible nodes in display order, each parent before its descendants; valid only while
        /// m_bRowsDirty is false.
        /// </summary>
        private List<VirtualNode> m_lstRows = new List<VirtualNode>();
        /// <summary>
        /// Starts true so the first GetRows call builds the row list.
        /// </summary>
        private bool m_bRowsDirty = true;
        private int m_nRowHeight = 20;
        private int m_nColumnHeaderHeight = 20;
        private BorderStyle m_borderStyle = BorderStyle.FixedSingle;
        private bool m_bShowToolTip = true;
        private VScrollBar m_vScrollBar = null;
        private HScrollBar m_hScrollBar = null;
        private ToolTip m_toolTip = null;
        /// <summary>
        /// Intended bar visibility, kept apart from the bars' Visible property, which also reads
        /// false while this control itself is hidden; layout reads these flags instead.
        /// </summary>
        private bool m_bVScroll = false;
        private bool m_bHScroll = false;

        /// <summary>
        /// 双击节点时发生
        /// </summary>
        public event VirtualTreeEventHandler NodeMouseDoubleClick;

        /// <summary>
        /// 节点展开后发生
        /// </summary>
        public event VirtualTreeEventHandler AfterExpand;

        public VirtualTree()
        {
            // UserPaint with double buffering lets OnPaint draw every pixel without flicker,
            // ResizeRedraw repaints on any resize, and Selectable lets the control take focus for
            // keyboard navigation.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.UserPaint | ControlStyles.Selectable, true);
            // The root collection has no parent node and is tied to this tree.
            this.m_nodes = new VirtualNodeCollection(null, this);
            this.BackColor = SystemColors.Window;

            this.m_vScrollBar = new VScrollBar();
            this.m_bVScroll = false;
            // OnPaint reads the scroll values directly, so a change only needs a repaint.
            this.m_vScrollBar.ValueChanged += delegate(object sender, EventArgs e) { this.Invalidate(); };
            this.m_hScrollBar = new HScrollBar();
            this.m_bHScroll = false;
            this.m_hScrollBar.ValueChanged += delegate(object sender, EventArgs e) { this.Invalidate(); };
            // Bounds and visibility of both bars are set later by UpdateScrollBars.
            this.Controls.Add(this.m_vScrollBar);
            this.Controls.Add(this.m_hScrollBar);
            this.m_toolTip = new ToolTip();
        }

        #region "属性"
        /// <summary>
        /// 获取列集合;没有列时节点文本占满整行,也不显示列标题
        /// </summary>
        public List<VirtualColumn> Columns
        {
            get { return this.m_lstColumns; }
        }

        /// <summary>
        /// 获取根节点集合
        /// </summary>
        public VirtualNodeCollection Nodes
        {
            get { return this.m_nodes; }
        }

        /// <summary>
        /// 获取或设置选中的节点
        /// </summary>
        public VirtualNode SelectedNode
        {
            get
            {
                // Forgets a selection whose node no longer reports this control as its Tree, so
                // callers never get a node from elsewhere.
                if (this.m_selectedNode != null && this.m_selectedNode.Tree != this)
                {
                    this.m_selectedNode = null;
                }
                return this.m_selectedNode;
            }
            set
            {
                // Null clears the selection, and EnsureVisible ignores it; any other node has its
                // ancestors expanded and is scrolled into view.
                this.m_selectedNode = value;
                this.EnsureVisible(value);
                this.Invalidate();
            }
        }

        /// <summary>
        /// 获取或设置行高
        /// </summary>
        public int RowHeight
        {
            get { return this.m_nRowHeight; }
            // Clamped to at least 1 because the row height is a divisor in GetVisibleRowCount and
            // HitTest.
            set { this.m_nRowHeight = Math.Max(1, value); this.UpdateScrollBars(); this.Invalidate(); }
        }

        /// <summary>
        /// 获取或设置列标题的高度,为0时不显示列标题
        /// </summary>
        public int ColumnHeaderHeight
        {
            get { return this.m_nColumnHeaderHeight; }
            // Zero is allowed and hides the header; negative values become 0.
            set { this.m_nColumnHeaderHeight = Math.Max(0, value); this.UpdateScrollBars(); this.Invalidate(); }
        }

        /// <summary>
        /// 获取或设置边框样式
        /// </summary>
        public BorderStyle BorderStyle
        {
            get { return this.m_borderStyle; }
            // The border takes one pixel per side from InnerBounds, so the bar bounds have to be
            // recomputed.
            set { this.m_borderStyle = value; this.UpdateScrollBars(); this.Invalidate(); }
        }

        /// <summary>
        /// 获取或设置节点没有提示文本时是否以节点文本作为提示;有提示文本的节点总是显示提示
        /// </summary>
        public bool ShowToolTip
        {
            get { return this.m_bShowToolTip; }
            set { this.m_bShowToolTip = value; }
        }
        #endregion

        #region "节点操作"
        /// <summary>
        /// 折叠所有节点
        /// </summary>
        public void CollapseAll()
        {
            // The whole tree is collapsed first, and the rows are marked dirty once at the end.
            this.CollapseNodes(this.m_nodes);
            this.OnNodesChanged();
        }

        private void CollapseNodes(VirtualNodeCollection nodes)
        {
            foreach (VirtualNode node in nodes)
            {
                // Children are collapsed before their parent, even under already collapsed
                // parents, so expanding any node later shows only its own level.
                this.CollapseNodes(node.Nodes);
                if (node.IsExpanded)
                {
                    node.Collapse();
                }
            }
        }

        /// <summary>
        /// 节点被增删或展开状态改变后重建可见行
        /// </summary>
        internal void OnNodesChanged()
        {
            // Rows are rebuilt lazily, so several changes in a row cost one rebuild at the next
            // GetRows, which also refreshes the scroll bars.
            this.m_bRowsDirty = true;
            this.Invalidate();
        }

        /// <summary>
        /// 节点展开后引发AfterExpand事件
        /// </summary>
        internal void OnNodeExpanded(VirtualNode node)
        {
            this.OnNodesChanged();
            if (this.AfterExpand != null)
            {
                // HitTestType.None, because the expansion is not tied to a mouse position.
                this.AfterExpand(this, new VirtualTreeEventArgs(node, HitTestType.None));
            }
        }

        private void ToggleNode(VirtualNode node)
        {
            if (node.IsExpanded)
            {
                node.Collapse();
            }
            else
            {
                node.Expand();
            }
        }

        /// <summary>
        /// 获取当前显示的行(所有祖先都已展开的节点),需要时重建
        /// </summary>
        private List<VirtualNode> GetRows()
        {
            if (this.m_bRowsDirty)
            {
                // Cleared before rebuilding because UpdateScrollBars calls GetRows while the flag
                // is set; clearing it first stops that call from recursing and lets it do the real
                // layout.
                this.m_bRowsDirty = false;
                this.m_lstRows.Clear();
                this.AddRows(this.m_nodes);
                this.UpdateScrollBars();
            }
            return this.m_lstRows;
        }

        private void AddRows(VirtualNodeCollection nodes)
        {
            foreach (VirtualNode node in nodes)
            {
                // Pre-order walk: a node comes before its descendants, and the children of
                // collapsed nodes are skipped, matching the drawing order.
                this.m_lstRows.Add(node);
                if (node.IsExpanded)
                {
                    this.AddRows(node.Nodes);
                }
            }
        }

        private void EnsureVisible(VirtualNode node)
        {
            if (node == null)
            {
                return;
            }
            // Every collapsed ancestor is expanded so the node becomes a row.
            for (VirtualNode parent = node.Parent; parent != null; parent = parent.Parent)
            {
                if (!parent.IsExpanded)
                {
                    parent.Expand();
                }
            }
            // Looked up after the expansions so the rebuilt row list includes the node. Without a
            // vertical bar every row already fits, so nothing scrolls.
            int index = this.GetRows().IndexOf(node);
            if (index < 0 || !this.m_bVScroll)
            {
                return;
            }
            int nVisibleRows = this.GetVisibleRowCount();
            // The node is above the view, so it becomes the top row.
            if (index < this.m_vScrollBar.Value)
            {
                this.m_vScrollBar.Value = index;
            }
            else if (index >= this.m_vScrollBar.Value + nVisibleRows)
            {
                // The node is below the view, so it becomes the last visible row. For example,
                // with 10 visible rows and index 25, the top row becomes 16, showing rows 16 to
                // 25.
                this.SetTopRow(index - nVisibleRows + 1);
            }
        }
        #endregion

        #region "布局"
        private bool HeaderVisible
        {
            // A header needs at least one column and a nonzero height.
            get { return this.m_lstColumns.Count > 0 && this.m_nColumnHeaderHeight > 0; }
        }

        private int HeaderHeight
        {
            get { return this.HeaderVisible ? this.m_nColumnHeaderHeight : 0; }
        }

        private Rectangle InnerBounds
        {
            get
            {
                Rectangle rect = this.ClientRectangle;
                if (this.m_borderStyle != BorderStyle.None)
                {
                    // One pixel on each side is left for the border that OnPaint draws.
                    rect.Inflate(-1, -1);
                }
                return rect;
            }
        }

        /// <summary>
        /// 获取除去边框和滚动条的内容区
        /// </summary>
        private Rectangle ContentBounds
        {
            get
            {
                Rectangle rect = this.InnerBounds;
                if (this.m_bVScroll)
                {
                    // Uses the actual bar sizes, which UpdateScrollBars sets from
                    // SystemInformation.
                    rect.Width -= this.m_vScrollBar.Width;
                }
                if (this.m_bHScroll)
                {
                    rect.Height -= this.m_hScrollBar.Height;
                }
                return rect;
            }
        }

        private int TotalColumnWidth
        {
            get
            {
                int nWidth = 0;
                foreach (VirtualColumn column in this.m_lstColumns)
                {
                    // With no columns this is 0, so no horizontal bar ever appears.
                    nWidth += column.Width;
                }
                return nWidth;
            }
        }

        private int GetVisibleRowCount()
        {
            // Counts whole rows only, with a minimum of 1. For example, 200 pixels of content, a
            // 20-pixel header and 20-pixel rows give 9.
            return Math.Max(1, (this.ContentBounds.Height - this.HeaderHeight) / this.m_nRowHeight);
        }

        private void SetTopRow(int nTopRow)
        {
            // The largest Value a user can reach, Maximum - LargeChange + 1. For example, 50 rows
            // (Maximum 49) with 10 visible give 40, showing rows 40 to 49 with no blank space
            // below.
            int nMax = Math.Max(0, this.m_vScrollBar.Maximum - this.m_vScrollBar.LargeChange + 1);
            this.m_vScrollBar.Value = Math.Max(0, Math.Min(nMax, nTopRow));
        }

        /// <summary>
        /// 按行数和列宽决定滚动条是否显示及其范围
        /// </summary>
        private void UpdateScrollBars()
        {
            // Guards calls that arrive before the constructor has created the scroll bars.
            if (this.m_vScrollBar == null)
            {
                return;
            }
            if (this.m_bRowsDirty)
            {
                // A dirty list is rebuilt first; GetRows then calls back into this method with the
                // flag clear and does the layout.
                this.GetRows();
                return;
            }
            Rectangle inner = this.InnerBounds;
            int nRows = this.m_lstRows.Count;
            int nTotalWidth = this.TotalColumnWidth;
            bool bVScroll = false, bHScroll = false;
            // Two passes are needed because each bar takes space from the other direction. A
            // horizontal bar can shorten the row area enough to need a vertical bar, and a
            // vertical bar can narrow it enough to need a horizontal one. The second pass sees the
            // first pass's result.
            for (int i = 0; i < 2; i++)
            {
                int nWidth = inner.Width - (bVScroll ? SystemInformation.VerticalScrollBarWidth : 0);
                int nHeight = inner.Height - (bHScroll ? SystemInformation.HorizontalScrollBarHeight : 0) - this.HeaderHeight;
                // The row area excludes the header; rows that exactly fill it need no bar.
                bVScroll = nRows * this.m_nRowHeight > nHeight;
                bHScroll = nTotalWidth > nWidth;
            }

            int nScrollWidth = SystemInformation.VerticalScrollBarWidth;
            int nScrollHeight = SystemInformation.HorizontalScrollBarHeight;
            // Both bars sit inside the border, and each is shortened by the other's size when both
            // show, leaving a corner square that OnPaint fills.
            this.m_vScrollBar.SetBounds(inner.Right - nScrollWidth, inner.Top, nScrollWidth,
                Math.Max(0, inner.Height - (bHScroll ? nScrollHeight : 0)));
            this.m_hScrollBar.SetBounds(inner.Left, inner.Bottom - nScrollHeight,
                Math.Max(0, inner.Width - (bVScroll ? nScrollWidth : 0)), nScrollHeight);
            // Set before the ranges below because GetVisibleRowCount and ContentBounds read these
            // flags.
            this.m_bVScroll = bVScroll;
            this.m_bHScroll = bHScroll;
            this.m_vScrollBar.Visible = bVScroll;
            this.m_hScrollBar.Visible = bHScroll;

            if (bVScroll)
            {
                this.m_vScrollBar.Minimum = 0;
                // Maximum is the last row index and LargeChange the visible row count, so the
                // thumb covers the visible fraction. SetTopRow then re-clamps Value, for example
                // after rows were collapsed.
                this.m_vScrollBar.Maximum = Math.Max(0, nRows - 1);
                this.m_vScrollBar.LargeChange = this.GetVisibleRowCount();
                this.m_vScrollBar.SmallChange = 1;
                this.SetTopRow(this.m_vScrollBar.Value);
            }
            else
            {
                // With no bar everything fits, so drawing starts at row 0.
                this.m_vScrollBar.Value = 0;
            }

            if (bHScroll)
            {
                Rectangle content = this.ContentBounds;
                this.m_hScrollBar.Minimum = 0;
                // Pixel range over the column width. Value is clamped to the total width minus the
                // visible width so no empty space opens right of the last column.
                this.m_hScrollBar.Maximum = Math.Max(0, nTotalWidth - 1);
                this.m_hScrollBar.LargeChange = Math.Max(1, content.Width);
                this.m_hScrollBar.SmallChange = 16;
                int nMax = Math.Max(0, nTotalWidth - content.Width);
                this.m_hScrollBar.Value = Math.Min(this.m_hScrollBar.Value, nMax);
            }
            else
            {
                this.m_hScrollBar.Value = 0;
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // Layout can change the size or the child bounds, so the bars are recomputed and the
            // whole surface is repainted.
            this.UpdateScrollBars();
            this.Invalidate();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Keeps the bar ranges in step with the new size; ResizeRedraw handles the repaint.
            this.UpdateScrollBars();
        }
        #endregion

        #region "命中测试"
        /// <summary>
        /// 获取某一点下的节点及其所在部分
        /// </summary>
        private VirtualNode HitTest(Point pt, out HitTestType type)
        {
            // Points on the header, border or bars, or below the last row, give null with type
            // None.
            type = HitTestType.None;
            Rectangle content = this.ContentBounds;
            int nRowsTop = content.Top + this.HeaderHeight;
            if (!content.Contains(pt) || pt.Y < nRowsTop)
            {
                return null;
            }
            List<VirtualNode> rows = this.GetRows();
            // The row under the point is the top row plus the whole rows below the header. For
            // example, top row 5, a point 45 pixels below the header and 20-pixel rows give row 7.
            int index = this.m_vScrollBar.Value + (pt.Y - nRowsTop) / this.m_nRowHeight;
            if (index < 0 || index >= rows.Count)
            {
                return null;
            }
            VirtualNode node = rows[index];
            // Converts to column-area coordinates by adding the horizontal scroll offset, matching
            // DrawNode's layout.
            int x = pt.X - content.Left + this.m_hScrollBar.Value;
            // Same per-level layout as DrawNode: a level-2 node has its fold slot at x 34 to 49
            // and its image at 50 to 67.
            int nIndent = node.Level * INDENT + 2;
            int nFirstColumnWidth = (this.m_lstColumns.Count > 0) ? this.m_lstColumns[0].Width : content.Width;
            // The fold zone counts only for nodes with children, and the whole INDENT-wide slot
            // responds, not just the drawn box.
            if (x >= nIndent && x < nIndent + INDENT && node.Nodes.Count > 0)
            {
                type = HitTestType.FoldIcon;
            }
            else if (node.Image != null && x >= nIndent + INDENT && x < nIndent + INDENT + IMAGE_SIZE + 2)
            {
                type = HitTestType.Image;
            }
            else if (x < nFirstColumnWidth)
            {
                // Without columns the first column spans the content width, so every point past
                // the image counts as text.
                type = HitTestType.Text;
            }
            else
            {
                type = HitTestType.SubItem;
            }
            return node;
        }
        #endregion

        #region "绘制"
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            List<VirtualNode> rows = this.GetRows();
            Rectangle content = this.ContentBounds;
            // Left edge of the column area after horizontal scrolling; it lies left of the content
            // once scrolled.
            int nOffsetX = content.Left - this.m_hScrollBar.Value;

            Region oldClip = g.Clip;
            // Clipping keeps the header and rows off the border and the scroll bars.
            g.SetClip(content);
            if (this.HeaderVisible)
            {
                this.DrawHeader(g, new Rectangle(nOffsetX, content.Top, this.TotalColumnWidth, this.HeaderHeight), content);
            }

            int y = content.Top + this.HeaderHeight;
            // Row drawing is limited to the area under the header and inside the bars; the bottom
            // row may be cut off.
            g.SetClip(Rectangle.FromLTRB(content.Left, y, content.Right, content.Bottom));
            // Starts at the top row given by the vertical bar and stops at the content bottom, so
            // only on-screen rows are drawn.
            for (int i = this.m_vScrollBar.Value; i < rows.Count && y < content.Bottom; i++)
            {
                this.DrawNode(g, rows[i], nOffsetX, y, content);
                y += this.m_nRowHeight;
            }
            // The clip is restored so the border and the corner square can be drawn outside the
            // content area.
            g.Clip = oldClip;

            if (this.m_borderStyle != BorderStyle.None)
            {
                g.DrawRectangle(SystemPens.ControlDark, 0, 0, this.Width - 1, this.Height - 1);
            }
            if (this.m_bVScroll && this.m_bHScroll)
            {
                // Fills the square between the two bars, which neither bar covers.
                g.FillRectangle(SystemBrushes.Control, this.m_vScrollBar.Left, this.m_hScrollBar.Top,
                    this.m_vScrollBar.Width, this.m_hScrollBar.Height);
            }
        }

        private void DrawHeader(Graphics g, Rectangle rect, Rectangle content)
        {
            // The background spans the full visible width, including the area right of the last
            // column.
            Rectangle back = new Rectangle(content.Left, rect.Top, content.Width, rect.Height);
            using (LinearGradientBrush brush = new LinearGradientBrush(back, SystemColors.Window, SystemColors.Control, LinearGradientMode.Vertical))
            {
                g.FillRectangle(brush, back);
            }
            int x = rect.Left;
            foreach (VirtualColumn column in this.m_lstColumns)
            {
                Rectangle cell = new Rectangle(x, rect.Top, column.Width, rect.Height);
                // A separator at each column's right edge, inset from the top and bottom.
                g.DrawLine(SystemPens.ControlDark, cell.Right - 1, cell.Top + 3, cell.Right - 1, cell.Bottom - 4);
                Rectangle textRect = Rectangle.Inflate(cell, -3, 0);
                TextRenderer.DrawText(g, column.Text, this.Font, textRect, SystemColors.ControlText,
                    GetTextFlags(column.Alignment));
                x += column.Width;
            }
            g.DrawLine(SystemPens.ControlDark, back.Left, back.Bottom - 1, back.Right, back.Bottom - 1);
        }

        private void DrawNode(Graphics g, VirtualNode node, int nOffsetX, int y, Rectangle content)
        {
            // The row is at least as wide as the visible area, so a selected row is highlighted to
            // the right edge even when the columns are narrower.
            int nTotalWidth = Math.Max(this.TotalColumnWidth, content.Right - nOffsetX);
            Rectangle rowRect = new Rectangle(nOffsetX, y, nTotalWidth, this.m_nRowHeight);
            bool bSelected = (node == this.m_selectedNode);
            if (bSelected)
            {
                // Without focus, the selection keeps a fixed light background and the normal text
                // colour.
                Color backColor = this.Focused ? SystemColors.Highlight : Color.FromArgb(204, 228, 247);
                using (SolidBrush brush = new SolidBrush(backColor))
                {
                    g.FillRectangle(brush, rowRect);
                }
            }

            Font font = node.Font ?? this.Font;
            // Uses the node's own colour unless it is empty; a selection with focus overrides it.
            Color foreColor = (bSelected && this.Focused) ? SystemColors.HighlightText
                : (node.ForeColor.IsEmpty ? this.ForeColor : node.ForeColor);
            // Without columns the text may run to the right edge of the content.
            int nFirstColumnWidth = (this.m_lstColumns.Count > 0) ? this.m_lstColumns[0].Width : content.Right - nOffsetX;

            // 展开/折叠图标
            int x = nOffsetX + node.Level * INDENT + 2;
            if (node.Nodes.Count > 0)
            {
                // The box is centred in the indent slot and in the row. With a 20-pixel row it
                // starts 3 pixels in and 5 pixels down, giving a box 9 pixels across.
                Rectangle icon = new Rectangle(x + (INDENT - FOLD_ICON_SIZE) / 2, y + (this.m_nRowHeight - FOLD_ICON_SIZE) / 2,
                    FOLD_ICON_SIZE - 1, FOLD_ICON_SIZE - 1);
                g.FillRectangle(SystemBrushes.Window, icon);
                g.DrawRectangle(SystemPens.ControlDarkDark, icon);
                int nMiddleY = icon.Top + icon.Height / 2;
                int nMiddleX = icon.Left + icon.Width / 2;
                // The minus line is always drawn; collapsed nodes also get the vertical line,
                // making a plus.
                g.DrawLine(SystemPens.ControlText, icon.Left + 2, nMiddleY, icon.Right - 2, nMiddleY);
                if (!node.IsExpanded)
                {
                    g.DrawLine(SystemPens.ControlText, nMiddleX, icon.Top + 2, nMiddleX, icon.Bottom - 2);
                }
            }
            // The fold slot is reserved at every level, even for leaf nodes, so the text lines up.
            x += INDENT;

            // 图像
            if (node.Image != null)
            {
                g.DrawImage(node.Image, new Rectangle(x, y + (this.m_nRowHeight - IMAGE_SIZE) / 2, IMAGE_SIZE, IMAGE_SIZE));
                x += IMAGE_SIZE + 2;
            }

            // 文本
            Rectangle textRect = Rectangle.FromLTRB(x, y, nOffsetX + nFirstColumnWidth, y + this.m_nRowHeight);
            // The text ends at the first column's right edge; deep nodes whose indent passes that
            // edge show no text.
            if (textRect.Width > 0)
            {
                TextRenderer.DrawText(g, node.Text, font, textRect, foreColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
            }

            // 子项
            int nColumnX = nOffsetX + nFirstColumnWidth;
            // SubItems[i] goes in column i+1. Subitems without a column are not drawn, and columns
            // without a subitem stay empty.
            for (int i = 0; i < node.SubItems.Count && i + 1 < this.m_lstColumns.Count; i++)
            {
                VirtualColumn column = this.m_lstColumns[i + 1];
                VirtualSubItem subItem = node.SubItems[i];
                // 3 pixels of padding on each side. Null subitems and cells with no width are
                // skipped, and subitems use the control's font, not the node's.
                Rectangle cell = new Rectangle(nColumnX + 3, y, column.Width - 6, this.m_nRowHeight);
                if (subItem != null && cell.Width > 0)
                {
                    TextRenderer.DrawText(g, subItem.Text, this.Font, cell, foreColor, GetTextFlags(subItem.Alignment));
                }
                nColumnX += column.Width;
            }
        }

        private static TextFormatFlags GetTextFlags(ContentAlignment alignment)
        {
            TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis;
            // ContentAlignment values are single bits, so testing the three centre bits, then the
            // three right bits, decides the horizontal part whatever the vertical part is;
            // anything else is left-aligned.
            if ((alignment & (ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter)) != 0)
            {
                return flags | TextFormatFlags.HorizontalCenter;
            }
            if ((alignment & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0)
            {
                return flags | TextFormatFlags.Right;
            }
            return flags | TextFormatFlags.Left;
        }

        private static TextFormatFlags GetTextFlags(Alignment alignment)
        {
            TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis;
            if (alignment == Alignment.Center)
            {
                return flags | TextFormatFlags.HorizontalCenter;
            }
            if (alignment == Alignment.Right)
            {
                return flags | TextFormatFlags.Right;
            }
            return flags | TextFormatFlags.Left;
        }
        #endregion

        #region "鼠标和键盘"
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Focus is taken first so the selection set below is drawn in the focused colour.
            this.Focus();
            HitTestType type;
            VirtualNode node = this.HitTest(e.Location, out type);
            if (node == null)
            {
                return;
            }
            // Only a left click on the fold icon toggles, while any button selects the node.
            if (e.Button == MouseButtons.Left && type == HitTestType.FoldIcon)
            {
                this.ToggleNode(node);
            }
            this.SelectedNode = node;
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            HitTestType type;
            VirtualNode node = this.HitTest(e.Location, out type);
            if (node == null)
            {
                return;
            }
            // Handlers run before the toggle and may change the tree; the Tree check below skips
            // nodes no longer in this control.
            if (this.NodeMouseDoubleClick != null)
            {
                this.NodeMouseDoubleClick(this, new VirtualTreeEventArgs(node, type));
            }
            // Fold-icon double clicks are skipped because each mouse-down on the icon has already
            // toggled the node.
            if (type != HitTestType.FoldIcon && node.ExpandDoubleClick && node.Nodes.Count > 0 && node.Tree == this)
            {
                this.ToggleNode(node);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            HitTestType type;
            VirtualNode node = this.HitTest(e.Location, out type);
            // The same node as before, including staying off rows (both null), leaves the tooltip
            // as it is.
            if (node == this.m_toolTipNode)
            {
                return;
            }
            this.m_toolTipNode = node;
            string szTip = null;
            if (node != null)
            {
                // Explicit tooltip text wins; otherwise the node text is used only when
                // ShowToolTip is set, and null removes the tip.
                szTip = !string.IsNullOrEmpty(node.ToolTipText) ? node.ToolTipText : (this.m_bShowToolTip ? node.Text : null);
            }
            this.m_toolTip.SetToolTip(this, szTip);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (this.m_bVScroll)
            {
                // One wheel notch (Delta 120) scrolls by the system's line setting. For example,
                // with 3 lines, a notch down gives Delta -120 and moves the top row 3 rows down;
                // SetTopRow clamps the result.
                this.SetTopRow(this.m_vScrollBar.Value - e.Delta / 120 * SystemInformation.MouseWheelScrollLines);
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // The selection colour depends on focus, so the control repaints.
            this.Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            this.Invalidate();
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Arrow keys would otherwise move focus between controls; claiming them here sends
            // them to OnKeyDown.
            switch (keyData)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            List<VirtualNode> rows = this.GetRows();
            VirtualNode node = this.SelectedNode;
            if (rows.Count <= 0)
            {
                return;
            }
            // With no selection, or a selection that is not a row, index is -1, so both Up and
            // Down select the first row.
            int index = (node == null) ? -1 : rows.IndexOf(node);
            switch (e.KeyCode)
            {
                case Keys.Up:
                    // Clamped at the ends: Up on the first row and Down on the last keep the same
                    // row.
                    this.SelectedNode = rows[Math.Max(0, index - 1)];
                    break;
                case Keys.Down:
                    this.SelectedNode = rows[Math.Min(rows.Count - 1, index + 1)];
                    break;
                case Keys.Left:
                    // Left collapses an expanded node first; on a collapsed or leaf node it moves
                    // to the parent.
                    if (node != null && node.IsExpanded && node.Nodes.Count > 0)
                    {
                        node.Collapse();
                    }
                    else if (node != null && node.Parent != null)
                    {
                        this.SelectedNode = node.Parent;
                    }
                    break;
                case Keys.Right:
                    // Right only expands the node; it does not move into the children.
                    if (node != null && !node.IsExpanded && node.Nodes.Count > 0)
                    {
                        node.Expand();
                    }
                    break;
                default:
                    // Other keys stay unhandled.
                    return;
            }
            e.Handled = true;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // The tooltip is not a child control, so it is disposed here; the scroll bars are in
            // Controls and are handled by the base disposal.
            if (disposing && this.m_toolTip != null)
            {
                this.m_toolTip.Dispose();
                this.m_toolTip = null;
            }
            base.Dispose(disposing);
        }
    }
}
