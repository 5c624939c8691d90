/*
 * Renders tool strips and their panels with the skin's panel gradient from SystemParam, draws no
 * tool strip border, and leaves strips that are not MdsToolStrip to the professional renderer.
 * Panels and MdsToolStrip backgrounds share one walk that repaints the area in each ancestor's
 * coordinates.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using JalleRix.DataLayer;

namespace JalleRix.MedDoc.ToolBars
{
    /// <summary>
    /// 菜单板(ToolBar)及菜单栏(MenuBar)渲染器
    /// </summary>
    /// <example>
    /// 下面是使用该渲染器的例子:
    /// <code>
    /// toolMain.Renderer	= new ToolBarRenderer();
    /// </code>
    /// </example>
    class ToolBarRenderer : ToolStripProfessionalRenderer
	{
        public ToolBarRenderer()
            : base()
        {
        }

        /// <summary>
        /// Each pass maps clipRect into the next ancestor's client coordinates, shifts the Graphics
        /// back by the offset so the fill lands on the same pixels, then undoes the shift. Example:
        /// a panel at (10,20) gives delta (10,20), and the (-10,-20) translation puts the fill at
        /// (0,0). A parentless control gets nothing painted.
        /// </summary>
        private void PaintBackground(Graphics g, Control control, Rectangle clipRect)
        {
            Control current = control;
            while (true)
            {
                current = current.Parent;
                if (current == null)
                    break;

                Rectangle clientRect = control.RectangleToScreen(clipRect);
                Rectangle currentRect = current.RectangleToClient(clientRect);
                int deltaX = currentRect.Left - clipRect.Left;
                int deltaY = currentRect.Top - clipRect.Top;

                g.TranslateTransform(-deltaX, -deltaY, MatrixOrder.Append);
                PaintBackground(g, currentRect);
                g.TranslateTransform(deltaX, deltaY, MatrixOrder.Append);
            }
        }

        private void PaintBackground(Graphics g, Rectangle clipRect)
        {
            // Skipped because a LinearGradientBrush cannot be built over an empty rectangle.
            if (clipRect.Width <= 0 || clipRect.Height <= 0)
                return;

            Color sineColor = SystemParam.Instance.Skin.ToolStripSkin.ToolStripPanelGradient.StartColor;
            Color cosineColor = SystemParam.Instance.Skin.ToolStripSkin.ToolStripPanelGradient.EndColor;
            LinearGradientMode lgmGradientMode = SystemParam.Instance.Skin.ToolStripSkin.ToolStripPanelGradient.GradientMode;

            LinearGradientBrush lgbBrush = new LinearGradientBrush(clipRect, sineColor, cosineColor, lgmGradientMode);
            g.FillRectangle(lgbBrush, clipRect);
            lgbBrush.Dispose();
        }

        /// <summary>
        /// Left empty so no border is drawn around any tool strip.
        /// </summary>
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
        }
        
        protected override void OnRenderToolStripPanelBackground(ToolStripPanelRenderEventArgs e)
        {
            Rectangle rect = new Rectangle(new Point(0, 0), e.ToolStripPanel.Size);
            PaintBackground(e.Graphics, e.ToolStripPanel, rect);
            // Handled stops the default panel background from being drawn over the gradient.
            e.Handled = true;
        }
        
        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            if (!(e.ToolStrip is MdsToolStrip))
            {
                base.OnRenderToolStripBackground(e);
                return;
            }
            PaintBackground(e.Graphics, e.ToolStrip, e.AffectedBounds);
        }
	}
}
