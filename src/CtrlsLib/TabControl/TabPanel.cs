/*
 * Builds a composite panel from two children: a tab strip docked at the top, holding the tab
 * buttons and a right-aligned option button, and a workspace filling the rest, holding a split
 * container. Buttons enter through TabButtons, whose collection calls OnTabButtonAdded and
 * OnTabButtonRemoved here; these set the button's owner, move it on or off the strip and run
 * LayoutTabButtons. Setting ActiveTab repaints every button and raises Selected. The color
 * properties store their value and then either recolor or invalidate the child that shows it, and
 * both children paint their gradients through Paint handlers.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace JalleRix.CtrlsLib.TabControl
{
    /// <summary>
    /// 选项卡面板:顶部是选项卡条(选项卡按钮及右侧的选项按钮),下面的工作区是左右分栏的容器;
    /// 单击选项卡按钮使其成为活动选项卡并引发Selected事件,由使用者按选项卡重新填充容器
    /// </summary>
    public class TabPanel : Panel
    {
        /// <summary>
        /// The strip is 32 pixels high and the buttons 26, so each button sits 6 pixels down with
        /// its bottom flush against the strip's bottom edge.
        /// </summary>
        private const int TAB_STRIP_HEIGHT = 32;
        private const int TAB_BUTTON_HEIGHT = 26;

        private Panel m_tabStrip = null;
        private Panel m_workspace = null;
        private SplitContainer m_container = null;
        private FlatButton m_optionButton = null;
        private TabButtonCollection m_tabButtons = null;
        /// <summary>
        /// Kept to null or a button in m_tabButtons: the setter rejects any other button, and
        /// OnTabButtonRemoved clears the field when its button leaves.
        /// </summary>
        private TabButton m_activeTab = null;

        private Color m_tabStripStartColor = Color.White;
        private Color m_tabStripEndColor = Color.LightSteelBlue;
        private Color m_tabPageBackColor = Color.White;
        private Color m_tabPageBorderColor = Color.SteelBlue;
        private Color m_backgroundStartColor = Color.White;
        private Color m_backgroundEndColor = Color.LightSteelBlue;
        private LinearGradientMode m_backgroundGradientMode = LinearGradientMode.Vertical;
        private Color m_workspaceBorderColor = Color.SteelBlue;

        /// <summary>
        /// 活动选项卡改变时发生
        /// </summary>
        public event TabPanelEventHandler Selected;

        /// <summary>
        /// 获取工作区中左右分栏的容器
        /// </summary>
        public new SplitContainer Container
        {
            // Hides the inherited Component.Container, so code holding this control as a Panel or
            // Control gets the component container and not this split container.
            get { return this.m_container; }
        }

        /// <summary>
        /// 获取选项卡条右侧的选项按钮
        /// </summary>
        public FlatButton OptionButton
        {
            get { return this.m_optionButton; }
        }

        /// <summary>
        /// 获取选项卡按钮集合
        /// </summary>
        public TabButtonCollection TabButtons
        {
            get { return this.m_tabButtons; }
        }

        /// <summary>
        /// 获取或设置活动选项卡;改变时引发Selected事件
        /// </summary>
        public TabButton ActiveTab
        {
            get { return this.m_activeTab; }
            set
            {
                // Assigning the current value again does nothing, so Selected is not raised twice
                // for the same tab.
                if (this.m_activeTab == value)
                {
                    return;
                }
                // A button outside this panel's collection is silently ignored; null is accepted
                // and leaves no tab active.
                if (value != null && !this.m_tabButtons.Contains(value))
                {
                    return;
                }
                this.m_activeTab = value;
                // Every button repaints because both the previous and the new active tab change
                // appearance.
                foreach (TabButton tabButton in this.m_tabButtons)
                {
                    tabButton.Invalidate();
                }
                if (this.Selected != null)
                {
                    // Raised with the new value, which may be null.
                    this.Selected(this, new TabPanelEventArgs(value));
                }
            }
        }

        /// <summary>
        /// 获取或设置选项卡条渐变的起始颜色
        /// </summary>
        public Color TabStripStartColor
        {
            get { return this.m_tabStripStartColor; }
            set { this.m_tabStripStartColor = value; this.m_tabStrip.Invalidate(); }
        }

        /// <summary>
        /// 获取或设置选项卡条渐变的结束颜色
        /// </summary>
        public Color TabStripEndColor
        {
            get { return this.m_tabStripEndColor; }
            set { this.m_tabStripEndColor = value; this.m_tabStrip.Invalidate(); }
        }

        /// <summary>
        /// 获取或设置选项卡页(活动选项卡及容器)的背景色
        /// </summary>
        public Color TabPageBackColor
        {
            get { return this.m_tabPageBackColor; }
            set
            {
                this.m_tabPageBackColor = value;
                // The page color goes straight into both split panels, and the buttons repaint so
                // the active tab is filled with it.
                this.m_container.Panel1.BackColor = value;
                this.m_container.Panel2.BackColor = value;
                this.InvalidateTabButtons();
            }
        }

        /// <summary>
        /// 获取或设置选项卡页的边框颜色
        /// </summary>
        public Color TabPageBorderColor
        {
            get { return this.m_tabPageBorderColor; }
            set
            {
                this.m_tabPageBorderColor = value;
                // The split container's own back color shows in the gap between its two panels, so
                // the splitter appears in the border color.
                this.m_container.BackColor = value;
                this.InvalidateTabButtons();
            }
        }

        /// <summary>
        /// 获取或设置工作区背景渐变的起始颜色
        /// </summary>
        public Color BackgroundStartColor
        {
            get { return this.m_backgroundStartColor; }
            set { this.m_backgroundStartColor = value; this.m_workspace.Invalidate(); }
        }

        /// <summary>
        /// 获取或设置工作区背景渐变的结束颜色
        /// </summary>
        public Color BackgroundEndColor
        {
            get { return this.m_backgroundEndColor; }
            set { this.m_backgroundEndColor = value; this.m_workspace.Invalidate(); }
        }

        /// <summary>
        /// 获取或设置工作区背景的渐变方向
        /// </summary>
        public LinearGradientMode BackgroundGradientMode
        {
            get { return this.m_backgroundGradientMode; }
            set { this.m_backgroundGradientMode = value; this.m_workspace.Invalidate(); }
        }

        /// <summary>
        /// 获取或设置工作区中容器外框的颜色
        /// </summary>
        public Color WorkspaceBorderColor
        {
            get { return this.m_workspaceBorderColor; }
            set { this.m_workspaceBorderColor = value; this.m_workspace.Invalidate(); }
        }

        public TabPanel()
        {
            this.m_tabButtons = new TabButtonCollection(this);

            this.m_workspace = new Panel();
            this.m_workspace.Dock = DockStyle.Fill;
            // With no top padding the container meets the strip directly; the 8-pixel margins on
            // the other sides leave room for the gradient and the frame drawn in Workspace_Paint.
            this.m_workspace.Padding = new Padding(8, 0, 8, 8);
            this.m_workspace.Paint += new PaintEventHandler(this.Workspace_Paint);
            // A plain Panel repaints only newly exposed areas on resize, but the gradient spans
            // the whole area, so the whole workspace is invalidated.
            this.m_workspace.Resize += delegate(object sender, EventArgs e) { this.m_workspace.Invalidate(); };

            this.m_container = new SplitContainer();
            this.m_container.Dock = DockStyle.Fill;
            // Zero minimum sizes let either side of the split shrink to nothing.
            this.m_container.Panel1MinSize = 0;
            this.m_container.Panel2MinSize = 0;
            this.m_container.BackColor = this.m_tabPageBorderColor;
            this.m_container.Panel1.BackColor = this.m_tabPageBackColor;
            this.m_container.Panel2.BackColor = this.m_tabPageBackColor;
            this.m_workspace.Controls.Add(this.m_container);

            this.m_tabStrip = new Panel();
            this.m_tabStrip.Dock = DockStyle.Top;
            this.m_tabStrip.Height = TAB_STRIP_HEIGHT;
            this.m_tabStrip.Paint += new PaintEventHandler(this.TabStrip_Paint);
            this.m_tabStrip.Resize += delegate(object sender, EventArgs e)
            {
                // The option button's position is computed from the strip width, so the layout
                // runs again on every resize.
                this.LayoutTabButtons();
                this.m_tabStrip.Invalidate();
            };

            this.m_optionButton = new FlatButton();
            this.m_optionButton.BackColor = Color.Transparent;
            this.m_optionButton.Height = 24;
            // A change in the option button's width moves its right-aligned position, so the
            // layout runs again.
            this.m_optionButton.SizeChanged += delegate(object sender, EventArgs e) { this.LayoutTabButtons(); };
            this.m_tabStrip.Controls.Add(this.m_optionButton);

            // The Fill workspace is added before the Top strip; WinForms docks the later-added
            // control first, so the strip takes the top 32 pixels and the workspace fills what
            // remains.
            this.Controls.Add(this.m_workspace);
            this.Controls.Add(this.m_tabStrip);
        }

        /// <summary>
        /// 从左到右排列选项卡按钮,选项按钮靠右
        /// </summary>
        internal void LayoutTabButtons()
        {
            // Buttons start 8 pixels in and leave a 2-pixel gap between them; with widths 64 and
            // 80 they land at x 8 and x 74, both at y 6.
            int x = 8;
            foreach (TabButton tabButton in this.m_tabButtons)
            {
                int nWidth = tabButton.GetPreferredWidth();
                tabButton.SetBounds(x, TAB_STRIP_HEIGHT - TAB_BUTTON_HEIGHT, nWidth, TAB_BUTTON_HEIGHT);
                x += nWidth + 2;
            }
            // The option button stays 8 pixels from the strip's right edge and is centered
            // vertically: a 60-wide button on a 400-wide strip goes to x 332 and, at height 24, to
            // y 4.
            this.m_optionButton.Location = new Point(this.m_tabStrip.Width - this.m_optionButton.Width - 8,
                (TAB_STRIP_HEIGHT - this.m_optionButton.Height) / 2);
        }

        internal void OnTabButtonAdded(TabButton tabButton)
        {
            // The owner is set before the button joins the strip, so its first paint already uses
            // this panel's colors.
            tabButton.Owner = this;
            this.m_tabStrip.Controls.Add(tabButton);
            this.LayoutTabButtons();
        }

        internal void OnTabButtonRemoved(TabButton tabButton)
        {
            if (tabButton == null)
            {
                return;
            }
            tabButton.Owner = null;
            this.m_tabStrip.Controls.Remove(tabButton);
            if (this.m_activeTab == tabButton)
            {
                // The field is cleared directly and not through ActiveTab, so removing the active
                // tab does not raise Selected.
                this.m_activeTab = null;
            }
            this.LayoutTabButtons();
        }

        private void InvalidateTabButtons()
        {
            foreach (TabButton tabButton in this.m_tabButtons)
            {
                tabButton.Invalidate();
            }
        }

        private void TabStrip_Paint(object sender, PaintEventArgs e)
        {
            Rectangle rect = this.m_tabStrip.ClientRectangle;
            // LinearGradientBrush rejects a rectangle with zero width or height, which a collapsed
            // strip would produce, so painting is skipped in that case.
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }
            using (LinearGradientBrush brush = new LinearGradientBrush(rect, this.m_tabStripStartColor, this.m_tabStripEndColor, LinearGradientMode.Vertical))
            {
                e.Graphics.FillRectangle(brush, rect);
            }
            using (Pen pen = new Pen(this.m_tabPageBorderColor))
            {
                // A one-pixel line in the page border color along the bottom row separates the
                // strip from the workspace.
                e.Graphics.DrawLine(pen, 0, rect.Bottom - 1, rect.Right, rect.Bottom - 1);
            }
        }

        private void Workspace_Paint(object sender, PaintEventArgs e)
        {
            Rectangle rect = this.m_workspace.ClientRectangle;
            // The same zero-size guard as in the strip, for the same brush.
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }
            using (LinearGradientBrush brush = new LinearGradientBrush(rect, this.m_backgroundStartColor, this.m_backgroundEndColor, this.m_backgroundGradientMode))
            {
                e.Graphics.FillRectangle(brush, rect);
            }
            Rectangle border = this.m_container.Bounds;
            // Inflating by one places the frame just outside the container, and DrawRectangle
            // covers width plus one pixels, hence the minus one. A container at (8, 0, 300, 200)
            // gives a frame spanning x 7 to 308 and y -1 to 200, so its top edge falls outside the
            // workspace and the strip's line serves as the top.
            border.Inflate(1, 1);
            using (Pen pen = new Pen(this.m_workspaceBorderColor))
            {
                e.Graphics.DrawRectangle(pen, border.X, border.Y, border.Width - 1, border.Height - 1);
            }
        }
    }
}
