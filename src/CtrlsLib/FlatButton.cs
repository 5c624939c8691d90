/*
 * Makes a flat button with no border at rest, a one-pixel border while the pointer is over it, and
 * its own hover and pressed colours. A ToolTip is created only the first time non-empty tip text
 * is set, and it is disposed with the button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalleRix.CtrlsLib
{
    /// <summary>
    /// 无边框的平面按钮,鼠标经过时才显示边框,可设置提示文本
    /// </summary>
    public class FlatButton : Button
    {
        private ToolTip m_toolTip = null;
        private string m_szToolTipText = null;

        /// <summary>
        /// 获取或设置鼠标停留时显示的提示文本
        /// </summary>
        public string ToolTipText
        {
            get { return this.m_szToolTipText; }
            set
            {
                this.m_szToolTipText = value;
                // Nothing is allocated for empty text while no ToolTip exists; once one exists,
                // empty text is still passed on so the previous tip is replaced.
                if (string.IsNullOrEmpty(value) && this.m_toolTip == null)
                {
                    return;
                }
                if (this.m_toolTip == null)
                {
                    this.m_toolTip = new ToolTip();
                }
                this.m_toolTip.SetToolTip(this, value);
            }
        }

        public FlatButton()
        {
            this.FlatStyle = FlatStyle.Flat;
            this.FlatAppearance.BorderSize = 0;
            this.FlatAppearance.MouseOverBackColor = Color.FromArgb(255, 231, 162);
            this.FlatAppearance.MouseDownBackColor = Color.FromArgb(255, 203, 136);
            this.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.Cursor = Cursors.Hand;
            this.UseVisualStyleBackColor = false;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // The border goes from 0 to 1 on enter and back to 0 on leave, matching the zero size
            // set in the constructor.
            this.FlatAppearance.BorderSize = 1;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            this.FlatAppearance.BorderSize = 0;
            base.OnMouseLeave(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.m_toolTip != null)
            {
                this.m_toolTip.Dispose();
                this.m_toolTip = null;
            }
            base.Dispose(disposing);
        }
    }
}
