/*
 * Hosts ListButton children stacked top to bottom at full client width and owns which one is
 * selected. Adding or removing a child triggers a relayout, and removing the selected child clears
 * the selection.
 */
using System;
using System.Windows.Forms;

namespace JalleRix.CtrlsLib.ButtonView
{
    /// <summary>
    /// 按钮列表:把加入的ListButton自上而下排成一列,单击其中一项即选中该项
    /// </summary>
    public class ListButtonView : Panel
    {
        private ListButton m_selectedButton = null;

        /// <summary>
        /// 选中项改变时发生
        /// </summary>
        public event EventHandler SelectedButtonChanged;

        /// <summary>
        /// 获取或设置选中的按钮
        /// </summary>
        public ListButton SelectedButton
        {
            get { return this.m_selectedButton; }
            set
            {
                // Assigning the current button again does nothing, so SelectedButtonChanged fires
                // only on a real change.
                if (this.m_selectedButton == value)
                {
                    return;
                }
                ListButton oldButton = this.m_selectedButton;
                this.m_selectedButton = value;
                // Both the old and the new button are invalidated because each draws its highlight
                // from this property.
                if (oldButton != null)
                {
                    oldButton.Invalidate();
                }
                if (value != null)
                {
                    value.Invalidate();
                    this.ScrollControlIntoView(value);
                }
                if (this.SelectedButtonChanged != null)
                {
                    this.SelectedButtonChanged(this, EventArgs.Empty);
                }
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            this.PerformLayout();
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            if (e.Control == this.m_selectedButton)
            {
                this.SelectedButton = null;
            }
            this.PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            // AutoScrollPosition is zero or negative, so adding it shifts children up as the panel
            // scrolls. Children are placed in Controls order. Example: with Padding.Top 2, a
            // scroll of 50 pixels and heights of 44, the children go to y -48, -4 and 40.
            int y = this.Padding.Top + this.AutoScrollPosition.Y;
            int nWidth = this.ClientSize.Width - this.Padding.Horizontal;
            foreach (Control control in this.Controls)
            {
                control.SetBounds(this.Padding.Left + this.AutoScrollPosition.X, y, nWidth, control.Height);
                y += control.Height;
            }
            base.OnLayout(levent);
        }
    }
}
