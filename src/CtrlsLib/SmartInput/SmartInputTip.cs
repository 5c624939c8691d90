/*
 * Shows word suggestions under the caret of one attached ITextEditor and inserts the chosen word.
 * Setting TextEditor hooks the editor control's key, mouse, focus and dispose events. A typed
 * character or backspace schedules UpdateTip, which takes the trailing text before the caret, asks
 * DictsHandler for completions and records how many characters matched. While the non-activating
 * TipForm is visible, Up, Down, Enter, Tab and Escape on the editor are routed to it, and
 * AcceptWord replaces the recorded number of characters with the selected word.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace JalleRix.CtrlsLib.SmartInput
{
    /// <summary>
    /// 智能录入提示:在活动文本编辑器中输入时,按光标前的文本从词库中找出候选词条,显示在光标下方;
    /// 上下键选择,回车或Tab键(或双击)用选中的词条替换已输入的部分,Esc键关闭提示
    /// </summary>
    public class SmartInputTip : IDisposable
    {
        private const int MAX_TIP_COUNT = 10;

        /// <summary>
        /// Shared instance; Dispose clears it when the disposed object is this instance, so
        /// Instance then builds a fresh one.
        /// </summary>
        private static SmartInputTip m_instance = null;

        private DictsHandler m_dictsHandler = new DictsHandler();
        private ITextEditor m_textEditor = null;
        private Control m_editorControl = null;
        private TipForm m_tipForm = null;
        private bool m_bEnabled = true;
        /// <summary>
        /// Number of characters before the caret that produced the current suggestions; AcceptWord
        /// replaces exactly this many.
        /// </summary>
        private int m_nInputLength = 0;

        /// <summary>
        /// 获取智能录入提示的唯一实例
        /// </summary>
        public static SmartInputTip Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new SmartInputTip();
                }
                return m_instance;
            }
        }

        private SmartInputTip()
        {
        }

        /// <summary>
        /// 获取或设置是否显示智能录入提示
        /// </summary>
        public bool Enabled
        {
            get { return this.m_bEnabled; }
            set
            {
                this.m_bEnabled = value;
                // Disabling also hides any open tip; re-enabling shows nothing until the next
                // keystroke.
                if (!value)
                {
                    this.HideTip();
                }
            }
        }

        /// <summary>
        /// 获取提供候选词条的词库
        /// </summary>
        public DictsHandler DictsHandler
        {
            get { return this.m_dictsHandler; }
        }

        /// <summary>
        /// 获取或设置接受提示的文本编辑器
        /// </summary>
        public ITextEditor TextEditor
        {
            get { return this.m_textEditor; }
            set
            {
                if (this.m_textEditor == value)
                {
                    return;
                }
                // Old handlers must be detached before the fields are overwritten, because
                // DetachEditor clears both editor fields. Assigning the same editor again does
                // nothing.
                this.HideTip();
                this.DetachEditor();
                this.m_textEditor = value;
                // An editor whose EditorControl is null is stored but gets no event hooks, so no
                // tip appears for it.
                this.m_editorControl = (value == null) ? null : value.EditorControl;
                if (this.m_editorControl != null)
                {
                    this.m_editorControl.KeyDown += new KeyEventHandler(this.Editor_KeyDown);
                    this.m_editorControl.KeyPress += new KeyPressEventHandler(this.Editor_KeyPress);
                    this.m_editorControl.MouseDown += new MouseEventHandler(this.Editor_MouseDown);
                    this.m_editorControl.LostFocus += new EventHandler(this.Editor_LostFocus);
                    this.m_editorControl.Disposed += new EventHandler(this.Editor_Disposed);
                }
            }
        }

        private void DetachEditor()
        {
            if (this.m_editorControl != null)
            {
                // Removing with a new delegate works because delegates to the same method on the
                // same target compare equal.
                this.m_editorControl.KeyDown -= new KeyEventHandler(this.Editor_KeyDown);
                this.m_editorControl.KeyPress -= new KeyPressEventHandler(this.Editor_KeyPress);
                this.m_editorControl.MouseDown -= new MouseEventHandler(this.Editor_MouseDown);
                this.m_editorControl.LostFocus -= new EventHandler(this.Editor_LostFocus);
                this.m_editorControl.Disposed -= new EventHandler(this.Editor_Disposed);
            }
            this.m_editorControl = null;
            this.m_textEditor = null;
        }

        private bool TipVisible
        {
            // IsDisposed is checked before Visible so a form disposed elsewhere reads as hidden.
            get { return this.m_tipForm != null && !this.m_tipForm.IsDisposed && this.m_tipForm.Visible; }
        }

        #region "编辑器事件"
        private void Editor_KeyDown(object sender, KeyEventArgs e)
        {
            if (!this.TipVisible)
            {
                return;
            }
            // Only these keys are consumed while the tip is shown. Handled and SuppressKeyPress
            // stop the editor from moving the caret or inserting a newline or tab, and stop
            // KeyPress from firing for them.
            switch (e.KeyCode)
            {
                case Keys.Up:
                    this.m_tipForm.MoveSelection(-1);
                    break;
                case Keys.Down:
                    this.m_tipForm.MoveSelection(1);
                    break;
                case Keys.Enter:
                case Keys.Tab:
                    this.AcceptWord(this.m_tipForm.SelectedWord);
                    break;
                case Keys.Escape:
                    this.HideTip();
                    break;
                default:
                    // Other keys return without marking the event, so normal typing reaches the
                    // editor.
                    return;
            }
            e.Handled = true;
            e.SuppressKeyPress = true;
        }

        private void Editor_KeyPress(object sender, KeyPressEventArgs e)
        {
            // The handle is required because BeginInvoke cannot be used without it.
            if (!this.m_bEnabled || this.m_editorControl == null || !this.m_editorControl.IsHandleCreated)
            {
                return;
            }
            // 字符进入编辑器后再按光标前的文本查找
            if (!char.IsControl(e.KeyChar) || e.KeyChar == '\b')
            {
                this.m_editorControl.BeginInvoke(new MethodInvoker(this.UpdateTip));
            }
        }

        private void Editor_MouseDown(object sender, MouseEventArgs e)
        {
            this.HideTip();
        }

        private void Editor_LostFocus(object sender, EventArgs e)
        {
            // Without a handle BeginInvoke cannot be used, so the tip is hidden at once.
            if (this.m_editorControl == null || !this.m_editorControl.IsHandleCreated)
            {
                this.HideTip();
                return;
            }
            // 焦点转到提示窗口时不关闭
            this.m_editorControl.BeginInvoke(new MethodInvoker(delegate
            {
                // Runs after pending messages, when focus has moved on. The tip stays open if
                // focus is back in the editor or inside the tip form.
                if (this.m_editorControl != null && !this.m_editorControl.Focused
                    && (this.m_tipForm == null || !this.m_tipForm.ContainsFocus))
                {
                    this.HideTip();
                }
            }));
        }

        private void Editor_Disposed(object sender, EventArgs e)
        {
            // A disposed editor is fully detached so the shared instance keeps no reference to it.
            this.HideTip();
            this.DetachEditor();
        }
        #endregion

        #region "提示"
        /// <summary>
        /// 按光标前的文本查找候选词条:取最后一个分隔字符之后的文本,从最长的结尾部分开始查找
        /// </summary>
        private void UpdateTip()
        {
            if (!this.m_bEnabled || this.m_textEditor == null)
            {
                this.HideTip();
                return;
            }
            // MaxWordLength - 1 characters are enough, because a suggestion must be longer than
            // the typed text and saved words hold at most MaxWordLength characters.
            string szText = this.m_textEditor.GetTextBeforeCaret(this.m_dictsHandler.MaxWordLength - 1) ?? string.Empty;
            int index = szText.LastIndexOfAny(this.m_dictsHandler.FiltChars);
            if (index >= 0)
            {
                // Only text after the last separator counts. Example: "x, abc" becomes "abc".
                szText = szText.Substring(index + 1);
            }
            // Tries the longest tail first and stops at the first tail that has matches. Example:
            // if "abc" finds nothing but "bc" finds "bcd", the input length becomes 2 and
            // accepting turns "abc" into "abcd".
            for (int nLength = szText.Length; nLength > 0; nLength--)
            {
                List<string> lstWords = this.m_dictsHandler.FindWords(szText.Substring(szText.Length - nLength), MAX_TIP_COUNT);
                if (lstWords.Count > 0)
                {
                    this.m_nInputLength = nLength;
                    this.ShowTip(lstWords);
                    return;
                }
            }
            // Reached when the tail is empty or no tail has any match.
            this.HideTip();
        }

        private void ShowTip(List<string> lstWords)
        {
            if (this.m_tipForm == null || this.m_tipForm.IsDisposed)
            {
                this.m_tipForm = new TipForm();
                // Hooked once when the form is created; a recreated form gets its own handler.
                this.m_tipForm.WordAccepted += delegate(object sender, EventArgs e) { this.AcceptWord(this.m_tipForm.SelectedWord); };
            }
            this.m_tipForm.SetWords(lstWords);

            Point pt = this.m_textEditor.GetCaretScreenPos();
            Rectangle area = Screen.FromPoint(pt).WorkingArea;
            // Shifts the tip left so its right edge stays on screen. If the bottom would overflow,
            // the tip moves above the caret by its own height plus 20 pixels.
            if (pt.X + this.m_tipForm.Width > area.Right)
            {
                pt.X = area.Right - this.m_tipForm.Width;
            }
            if (pt.Y + this.m_tipForm.Height > area.Bottom)
            {
                pt.Y = pt.Y - this.m_tipForm.Height - 20;
            }
            this.m_tipForm.Location = pt;
            if (!this.m_tipForm.Visible)
            {
                // Shown with the editor's form as owner so it stays above that window.
                this.m_tipForm.Show(this.m_editorControl.FindForm());
            }
            // Focus is pulled back in case showing the form moved it, because keys must keep
            // reaching the editor.
            if (!this.m_editorControl.Focused)
            {
                this.m_editorControl.Focus();
            }
        }

        private void HideTip()
        {
            if (this.TipVisible)
            {
                this.m_tipForm.Hide();
            }
        }

        /// <summary>
        /// 用选中的词条替换光标前已输入的部分
        /// </summary>
        private void AcceptWord(string szWord)
        {
            // Hidden first so the tip closes even when nothing is selected.
            this.HideTip();
            if (string.IsNullOrEmpty(szWord) || this.m_textEditor == null)
            {
                return;
            }
            // Uses the length recorded by the last UpdateTip, not the length of the word.
            this.m_textEditor.ReplaceTextBeforeCaret(this.m_nInputLength, szWord);
            if (this.m_editorControl != null && !this.m_editorControl.Focused)
            {
                this.m_editorControl.Focus();
            }
        }
        #endregion

        public void Dispose()
        {
            this.DetachEditor();
            if (this.m_tipForm != null && !this.m_tipForm.IsDisposed)
            {
                this.m_tipForm.Dispose();
            }
            this.m_tipForm = null;
            if (m_instance == this)
            {
                m_instance = null;
            }
        }

        /// <summary>
        /// 显示候选词条的无边框窗口,显示时不夺取焦点
        /// </summary>
        private class TipForm : Form
        {
            private ListBox m_listBox = new ListBox();

            /// <summary>
            /// 双击词条时发生
            /// </summary>
            public event EventHandler WordAccepted;

            public TipForm()
            {
                this.FormBorderStyle = FormBorderStyle.None;
                this.ShowInTaskbar = false;
                this.StartPosition = FormStartPosition.Manual;
                // TopMost keeps the list above the editor window while it is shown without
                // activation.
                this.TopMost = true;
                this.m_listBox.Dock = DockStyle.Fill;
                this.m_listBox.BorderStyle = BorderStyle.FixedSingle;
                this.m_listBox.Font = new Font("SimSun", 10.5f);
                // With IntegralHeight off, the list takes the exact height computed in SetWords.
                this.m_listBox.IntegralHeight = false;
                this.m_listBox.DoubleClick += delegate(object sender, EventArgs e)
                {
                    if (this.WordAccepted != null)
                    {
                        this.WordAccepted(this, EventArgs.Empty);
                    }
                };
                this.Controls.Add(this.m_listBox);
            }

            /// <summary>
            /// Keeps focus in the editor when the form is shown, so typing continues there.
            /// </summary>
            protected override bool ShowWithoutActivation
            {
                get { return true; }
            }

            /// <summary>
            /// 获取选中的词条
            /// </summary>
            public string SelectedWord
            {
                // Null when nothing is selected, which AcceptWord treats as no choice.
                get { return this.m_listBox.SelectedItem as string; }
            }

            public void SetWords(List<string> lstWords)
            {
                this.m_listBox.BeginUpdate();
                this.m_listBox.Items.Clear();
                // Width is at least 120 pixels, or the widest word plus 12; height is one item
                // height per word plus 4. Example: 10 words with 18-pixel items give a height of
                // 184.
                int nWidth = 120;
                foreach (string szWord in lstWords)
                {
                    this.m_listBox.Items.Add(szWord);
                    nWidth = Math.Max(nWidth, TextRenderer.MeasureText(szWord, this.m_listBox.Font).Width + 12);
                }
                this.m_listBox.EndUpdate();
                if (this.m_listBox.Items.Count > 0)
                {
                    // The first word is preselected so Enter or Tab accepts it at once.
                    this.m_listBox.SelectedIndex = 0;
                }
                this.Size = new Size(nWidth, this.m_listBox.ItemHeight * lstWords.Count + 4);
            }

            public void MoveSelection(int nOffset)
            {
                int index = this.m_listBox.SelectedIndex + nOffset;
                // Moves that would leave the list are ignored, so the selection does not wrap from
                // last to first.
                if (index >= 0 && index < this.m_listBox.Items.Count)
                {
                    this.m_listBox.SelectedIndex = index;
                }
            }
        }
    }
}
