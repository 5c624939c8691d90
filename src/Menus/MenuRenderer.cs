/*
 * Custom ToolStrip renderer that fills the image margin with a horizontal gradient from the skin's
 * ToolStrip panel colours, leaves ToolStripPanel backgrounds unpainted, and skips the default
 * strip background for MdsMainMenu. Two private helpers paint the same gradient behind a control
 * by walking its parent chain.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using JalleRix.DataLayer;

namespace JalleRix.MedDoc.Menus
{
    class MenuRenderer : ToolStripProfessionalRenderer
    {
        public MenuRenderer()
        {
        }

        /// <summary>
        /// For each ancestor, clipRect is mapped through screen coordinates into that ancestor's
        /// client space. Graphics is shifted by the offset, the gradient is painted at the
        /// ancestor's rectangle, and the shift is undone. Example: clipRect.Left 0 mapping to
        /// ancestor Left 40 gives tx 40, so drawing at 40 lands at 0 on g.
        /// </summary>
        private void PaintBackground(Graphics g, Control control, Rectangle clipRect)
        {
            Control parent = control;
            while (true)
            {
                parent = parent.Parent;

                // The loop ends at the top-level control, whose Parent is null.
                if (parent == null)
                {
                    break;
                }

                Rectangle fullMenuRect = control.RectangleToScreen(clipRect);
                Rectangle controlRectOfParent = parent.RectangleToClient(fullMenuRect);

                int tx = controlRectOfParent.Left - clipRect.Left;
                int ty = controlRectOfParent.Top - clipRect.Top;
                g.TranslateTransform(-tx, -ty, System.Drawing.Drawing2D.MatrixOrder.Append);
                PaintBackground(g, controlRectOfParent);
                g.TranslateTransform(tx, ty, System.Drawing.Drawing2D.MatrixOrder.Append);
            }
        }
        private void PaintBackground(Graphics g, Rectangle clipRect)
        {
            // LinearGradientBrush throws on a zero-size rectangle, so empty areas return early.
            if (clipRect.Width <= 0 || clipRect.Height <= 0)
            {
                return;
            }

            Color start = SystemParam.Instance.Skin.ToolStripSkin.ToolStripPanelGradient.StartColor;
            Color end = SystemParam.Instance.Skin.ToolStripSkin.ToolStripPanelGradient.EndColor;
            System.Drawing.Drawing2D.LinearGradientBrush brush =
                new System.Drawing.Drawing2D.LinearGradientBrush(clipRect, start, end,
                                                                System.Drawing.Drawing2D.LinearGradientMode.Horizontal);

            g.FillRectangle(brush, clipRect);
            brush.Dispose();
        }

       

        /// <summary>
        /// Leaving this empty suppresses the base panel background.
        /// </summary>
        protected override void OnRenderToolStripPanelBackground(ToolStripPanelRenderEventArgs e)
        {
            //Do nothing
        }
       
        protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
        {
            Color start = SystemParam.Instance.Skin.ToolStripSkin.ToolStripPanelGradient.StartColor;
            Color end = SystemParam.Instance.Skin.ToolStripSkin.ToolStripPanelGradient.EndColor;
            System.Drawing.Drawing2D.LinearGradientBrush brush =
                new System.Drawing.Drawing2D.LinearGradientBrush(e.AffectedBounds, start, end,
                                                                System.Drawing.Drawing2D.LinearGradientMode.Horizontal);

            e.Graphics.FillRectangle(brush, e.AffectedBounds);
            brush.Dispose();
        }
        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            Type toolStripType = e.ToolStrip.GetType();
            // This is an exact type match, so subclasses of MdsMainMenu still get the base
            // background.
            if (toolStripType != typeof(MdsMainMenu))
            {
                base.OnRenderToolStripBackground(e);
            }
        }
    }
}
