/*
 * Draws a tab button in one of three looks (active, hovered or plain), using colors from the
 * TabPanel set as its owner, and makes it that panel's active tab on a left click.
 * TabButtonCollection is the panel's list of buttons. Each insert, replace, remove or clear calls
 * back into the panel, which sets or clears the button's owner, puts the button on or takes it off
 * the tab strip, and lays the strip out again. TabPanelEventArgs carries the newly active button
 * to Selected handlers.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace JalleRix.CtrlsLib.TabControl
{
    /// <summary>
    /// 选项卡面板顶部的一个选项卡按钮,单击后成为活动选项卡
    /// </summary>
    public class TabButton : Control
    {
        /// <summary>
        /// Set and cleared by TabPanel as the button enters or leaves its TabButtons collection;
        /// while it is null the button paints with system colors and ignores clicks.
        /// </summary>
        private TabPanel m_owner = null;
        /// <summary>
        /// True between mouse enter and mouse leave; it only affects painting while the button is
        /// not active.
        /// </summary>
        private bool m_bHover = false;

        /// <summary>
        /// 获取或设置所属的选项卡面板
        /// </summary>
        internal TabPanel Owner
        {
            get { return this.m_owner; }
            set { this.m_owner = value; }
        }

        /// <summary>
        /// 获取当前按钮是否是活动选项卡
        /// </summary>
        internal bool IsActive
        {
            // Active means the owner's ActiveTab is this exact instance, so a button with no owner
            // is never active.
            get { return this.m_owner != null && this.m_owner.ActiveTab == this; }
        }

        public TabButton()
        {
            // A transparent back color with user painting lets the tab strip's gradient show
            // through wherever OnPaint fills nothing.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
            this.BackColor = Color.Transparent;
            this.Cursor = Cursors.Hand;
            this.Font = new Font("SimSun", 10.5f);
        }

        /// <summary>
        /// 按文本计算按钮宽度
        /// </summary>
        internal int GetPreferredWidth()
        {
            // Adds 24 pixels to the measured text width; for text measuring 40 pixels the button
            // becomes 64 wide.
            return TextRenderer.MeasureText(this.Text, this.Font).Width + 24;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (this.m_owner != null)
            {
                // The width depends on the text, so the owner must reposition this button and
                // every button after it.
                this.m_owner.LayoutTabButtons();
            }
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // One pixel narrower than the control so the right border line lands inside it; full
            // height, so no bottom edge is drawn and the active tab stays open toward the page.
            Rectangle rect = new Rectangle(0, 0, this.Width - 1, this.Height);
            Color borderColor = (this.m_owner != null) ? this.m_owner.TabPageBorderColor : SystemColors.ControlDark;
            if (this.IsActive)
            {
                Color backColor = (this.m_owner != null) ? this.m_owner.TabPageBackColor : SystemColors.Window;
                using (SolidBrush brush = new SolidBrush(backColor))
                {
                    e.Graphics.FillRectangle(brush, rect);
                }
                using (Pen pen = new Pen(borderColor))
                {
                    // Draws only the left, top and right sides. The fill above reaches the last
                    // pixel row, covering the strip's border line there, so the active tab joins
                    // the page below.
                    e.Graphics.DrawLines(pen, new Point[] {
                        new Point(rect.Left, rect.Bottom), new Point(rect.Left, rect.Top),
                        new Point(rect.Right, rect.Top), new Point(rect.Right, rect.Bottom) });
                }
            }
            else if (this.m_bHover)
            {
                // An alpha of 96 out of 255 lightens the strip behind the button without hiding
                // it.
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(96, Color.White)))
                {
                    e.Graphics.FillRectangle(brush, rect);
                }
            }
            // A bold copy of the font marks the active tab; the copy is disposed after each paint
            // and the button's own Font stays unchanged.
            using (Font font = new Font(this.Font, this.IsActive ? FontStyle.Bold : FontStyle.Regular))
            {
                TextRenderer.DrawText(e.Graphics, this.Text, font, rect, this.ForeColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
            }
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
            if (e.Button == MouseButtons.Left && this.m_owner != null)
            {
                // Goes through the owner's ActiveTab setter, which ignores a click on the tab that
                // is already active and raises Selected otherwise.
                this.m_owner.ActiveTab = this;
            }
        }
    }

    /// <summary>
    /// 选项卡面板的选项卡按钮集合,增删按钮时同步到面板的选项卡条
    /// </summary>
    public class TabButtonCollection : Collection<TabButton>
    {
        /// <summary>
        /// The TabPanel that created this collection; every change is reported to it.
        /// </summary>
        private TabPanel m_owner = null;

        internal TabButtonCollection(TabPanel owner)
        {
            this.m_owner = owner;
        }

        protected override void InsertItem(int index, TabButton item)
        {
            base.InsertItem(index, item);
            // Reported after the insert so the layout pass already sees the new button in its
            // place.
            this.m_owner.OnTabButtonAdded(item);
        }

        protected override void SetItem(int index, TabButton item)
        {
            // The old button is detached before the replacement is added, so the panel never holds
            // both at once.
            this.m_owner.OnTabButtonRemoved(this[index]);
            base.SetItem(index, item);
            this.m_owner.OnTabButtonAdded(item);
        }

        protected override void RemoveItem(int index)
        {
            // Captured before removal, because afterwards the index no longer refers to it.
            TabButton item = this[index];
            base.RemoveItem(index);
            this.m_owner.OnTabButtonRemoved(item);
        }

        protected override void ClearItems()
        {
            // The buttons are copied out first because base.ClearItems empties the list; each is
            // then detached, and the panel runs its layout once per button.
            TabButton[] items = new TabButton[this.Count];
            this.CopyTo(items, 0);
            base.ClearItems();
            foreach (TabButton item in items)
            {
                this.m_owner.OnTabButtonRemoved(item);
            }
        }
    }

    /// <summary>
    /// 为TabPanel的Selected事件提供数据
    /// </summary>
    public class TabPanelEventArgs : EventArgs
    {
        /// <summary>
        /// The button that became active, or null when ActiveTab was set to null.
        /// </summary>
        private TabButton m_tabButton = null;

        /// <summary>
        /// 获取被选中的选项卡按钮
        /// </summary>
        public TabButton TabButton
        {
            get { return this.m_tabButton; }
        }

        public TabPanelEventArgs(TabButton tabButton)
        {
            this.m_tabButton = tabButton;
        }
    }

    /// <summary>
    /// 表示处理TabPanel的Selected事件的方法
    /// </summary>
    public delegate void TabPanelEventHandler(object sender, TabPanelEventArgs e);
}
