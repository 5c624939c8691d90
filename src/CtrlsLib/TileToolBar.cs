/*
 * A ToolStrip with a fixed size and no overflow. Its RefreshHeight lays the items out at a very
 * tall height, then shrinks the bar to the bottom of the lowest visible item plus the bottom
 * padding.
 */
using System;
using System.Windows.Forms;

namespace JalleRix.CtrlsLib
{
    /// <summary>
    /// 平铺按钮的工具栏:按钮按布局样式排成多行,高度随按钮的行数调整
    /// </summary>
    public class TileToolBar : ToolStrip
    {
        public TileToolBar()
        {
            this.AutoSize = false;
            this.Dock = DockStyle.None;
            this.GripStyle = ToolStripGripStyle.Hidden;
            this.CanOverflow = false;
            this.RenderMode = ToolStripRenderMode.System;
            this.Padding = new Padding(0, 2, 0, 2);
        }

        /// <summary>
        /// 按当前宽度重新排列按钮,并把高度设为容纳所有按钮所需的高度
        /// </summary>
        public void RefreshHeight()
        {
            // 先给足高度排列,再取最下面一个按钮的底边
            this.SuspendLayout();
            // A height far beyond any real content lets the layout place every item by width alone
            // before the bottom is measured.
            this.Height = 4096;
            this.ResumeLayout(false);
            this.PerformLayout();

            int nBottom = 0;
            foreach (ToolStripItem item in this.Items)
            {
                if (item.Available)
                {
                    // Hidden items are skipped; an item whose bounds end at 48 with a bottom
                    // margin of 2 gives 50, and the bar becomes 52 high.
                    nBottom = Math.Max(nBottom, item.Bounds.Bottom + item.Margin.Bottom);
                }
            }
            this.Height = nBottom + this.Padding.Bottom;
        }
    }
}
