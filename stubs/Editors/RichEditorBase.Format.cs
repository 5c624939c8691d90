// Stand-in for the document editor engines behind JalleRix.PadWrapper.* (see RichEditorBase.cs): text and
// paragraph format, format brush and the small dialogs the editor commands show.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalleRix.PadWrapper
{
    public abstract partial class RichEditorBase
    {
        private const string SUPER_CHARS = "⁰¹²³⁴⁵⁶⁷⁸⁹⁺⁻⁼⁽⁾ⁿ";
        private const string SUB_CHARS = "₀₁₂₃₄₅₆₇₈₉₊₋₌₍₎ₙ";
        private const string NORMAL_CHARS = "0123456789+-=()n";

        #region Styles
        public TextStyle TextStyle
        {
            get
            {
                Font font = this.SelectionFont();
                TextStyle textStyle = new TextStyle();
                textStyle.FontName = font.Name;
                textStyle.FontSize = font.SizeInPoints;
                textStyle.Blod = font.Bold;
                textStyle.Italic = font.Italic;
                textStyle.Underline = font.Underline;
                //上下标以上下标字符表示,看插入点前一个字符
                int nPos = this.SelectionLength() > 0 ? this.m_rtb.SelectionStart : this.m_rtb.SelectionStart - 1;
                string szText = this.TextOf();
                if (nPos >= 0 && nPos < szText.Length)
                {
                    if (SUPER_CHARS.IndexOf(szText[nPos]) >= 0)
                        textStyle.ScriptStyle = ScriptStyle.Superscript;
                    else if (SUB_CHARS.IndexOf(szText[nPos]) >= 0)
                        textStyle.ScriptStyle = ScriptStyle.Subscript;
                }
                return textStyle;
            }
        }

        public ParagraphStyle ParagraphStyle
        {
            get
            {
                ParagraphStyle paragraphStyle = new ParagraphStyle();
                switch (this.ParagraphAlignment(null))
                {
                    case HorizontalAlignment.Center: paragraphStyle.AlignStyle = AlignStyle.Center; break;
                    case HorizontalAlignment.Right: paragraphStyle.AlignStyle = AlignStyle.Right; break;
                    default: paragraphStyle.AlignStyle = AlignStyle.Left; break;
                }
                return paragraphStyle;
            }
        }
        #endregion

        #region Format
        /// <summary>
        /// 设置缺省字体与行距(空文档及新输入的文字使用)
        /// </summary>
        public void SetDefaultFont(string szFontName, float fFontSize, int nLineSpace)
        {
            //已有文字保留原格式,只有空文档换字体
            if (this.m_rtb.TextLength > 0)
                return;
            try
            {
                this.m_rtb.Font = new Font(string.IsNullOrEmpty(szFontName) ? this.m_rtb.Font.Name : szFontName,
                    fFontSize > 0 ? fFontSize : this.m_rtb.Font.Size);
            }
            catch (ArgumentException)
            {
                return;
            }
            //行距为百分比,小于10的按倍数
            if (nLineSpace > 0)
                this.m_nLineSpace = nLineSpace < 10 ? nLineSpace * 100 : nLineSpace;
        }

        public short SetTextFont(string szFontName, float fFontSize)
        {
            return this.ApplyToRuns(delegate(Font font)
            {
                return new Font(string.IsNullOrEmpty(szFontName) ? font.Name : szFontName,
                    fFontSize > 0 ? fFontSize : font.SizeInPoints, font.Style);
            });
        }

        public short SetAsBold()
        {
            return this.ToggleStyle(FontStyle.Bold);
        }

        public short SetAsItalic()
        {
            return this.ToggleStyle(FontStyle.Italic);
        }

        public short SetAsUnderline()
        {
            return this.ToggleStyle(FontStyle.Underline);
        }

        private short ToggleStyle(FontStyle style)
        {
            Font first = this.SelectionFont();
            bool bSet = (first.Style & style) == 0;
            return this.ApplyToRuns(delegate(Font font)
            {
                return new Font(font, bSet ? font.Style | style : font.Style & ~style);
            });
        }

        /// <summary>
        /// 对选中文字逐段(同一字体为一段)改字体;未选中时作用于接着输入的文字
        /// </summary>
        private short ApplyToRuns(Converter<Font, Font> fnFont)
        {
            if (this.m_rtb.ReadOnly)
                return 1;
            int nStart = this.m_rtb.SelectionStart;
            int nLength = this.SelectionLength();
            try
            {
                this.BeginLoad();
                if (nLength == 0)
                    this.m_rtb.SelectionFont = fnFont(this.SelectionFont());
                for (int i = nStart; i < nStart + nLength; )
                {
                    this.m_rtb.Select(i, 1);
                    Font font = this.SelectionFont();
                    int j = i + 1;
                    for (; j < nStart + nLength; j++)
                    {
                        this.m_rtb.Select(j, 1);
                        if (!font.Equals(this.m_rtb.SelectionFont))
                            break;
                    }
                    this.SelectToFormat(i, j - i);
                    this.m_rtb.SelectionFont = fnFont(font);
                    i = j;
                }
                this.m_rtb.Select(nStart, nLength);
            }
            catch (ArgumentException)
            {
                return 1;
            }
            finally
            {
                this.EndLoad();
            }
            this.HandleEdited();
            this.RaiseStyleChanged();
            return 0;
        }

        public short SetTextColor(Color color)
        {
            if (this.m_rtb.ReadOnly)
                return 1;
            int nStart = this.m_rtb.SelectionStart, nLength = this.SelectionLength();
            this.BeginLoad();
            this.SelectToFormat(nStart, nLength);
            this.m_rtb.SelectionColor = color;
            this.m_rtb.Select(nStart, nLength);
            this.EndLoad();
            this.HandleEdited();
            return 0;
        }

        /// <summary>
        /// 上下标:把选中的数字与符号换成上标或下标字符,Normal换回普通字符
        /// </summary>
        public short SetTextScript(ScriptStyle scriptStyle)
        {
            if (this.m_rtb.ReadOnly || this.SelectionLength() == 0)
                return 1;
            int nStart = this.m_rtb.SelectionStart;
            char[] chars = this.m_rtb.SelectedText.ToCharArray();
            string szTarget = scriptStyle == ScriptStyle.Superscript ? SUPER_CHARS
                : (scriptStyle == ScriptStyle.Subscript ? SUB_CHARS : NORMAL_CHARS);
            for (int i = 0; i < chars.Length; i++)
            {
                int nIndex = NORMAL_CHARS.IndexOf(chars[i]);
                if (nIndex < 0)
                    nIndex = SUPER_CHARS.IndexOf(chars[i]);
                if (nIndex < 0)
                    nIndex = SUB_CHARS.IndexOf(chars[i]);
                if (nIndex >= 0)
                    chars[i] = szTarget[nIndex];
            }
            this.m_rtb.SelectedText = new string(chars);
            this.m_rtb.Select(nStart, chars.Length);
            this.RaiseStyleChanged();
            return 0;
        }

        public short SetParagraphAlign(AlignStyle alignStyle)
        {
            if (this.m_rtb.ReadOnly)
                return 1;
            this.ParagraphAlignment(alignStyle == AlignStyle.Center ? HorizontalAlignment.Center
                : (alignStyle == AlignStyle.Right ? HorizontalAlignment.Right : HorizontalAlignment.Left));
            this.m_bModified = true;
            this.RaiseDocumentChanged();
            this.RaiseStyleChanged();
            return 0;
        }

        /// <summary>
        /// 读取(value为null时)或设置所选段落的对齐,选区从段落开头(按文本中的换行计算)算起:
        /// Mono的RichTextBox从第一段的折行处查找段落开头会出错(Document.ParagraphStart越过第1行)
        /// </summary>
        private HorizontalAlignment ParagraphAlignment(HorizontalAlignment? value)
        {
            int nStart = this.m_rtb.SelectionStart, nLength = this.SelectionLength();
            int nParaStart = nStart == 0 ? 0 : this.m_rtb.Text.LastIndexOf('\n', nStart - 1) + 1;
            this.m_nSuspend++;
            try
            {
                this.m_rtb.Select(nParaStart, nStart + nLength - nParaStart);
                if (value.HasValue)
                    this.m_rtb.SelectionAlignment = value.Value;
                return this.m_rtb.SelectionAlignment;
            }
            finally
            {
                this.m_rtb.Select(nStart, nLength);
                this.m_nSuspend--;
            }
        }

        /// <summary>
        /// 行距(百分比),随文档保存,打印与分页按它排行
        /// </summary>
        public short SetLineSpace(int nLineSpace)
        {
            if (this.m_rtb.ReadOnly || nLineSpace <= 0)
                return 1;
            this.m_nLineSpace = nLineSpace;
            this.m_bModified = true;
            this.RaiseDocumentChanged();
            return 0;
        }

        public short ShowFontDialog()
        {
            using (FontDialog dlg = new FontDialog())
            {
                dlg.Font = this.SelectionFont();
                dlg.ShowColor = true;
                dlg.Color = this.m_rtb.SelectionColor;
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return 2;
                Font font = dlg.Font;
                short shRet = this.ApplyToRuns(delegate(Font f) { return font; });
                return shRet != 0 ? shRet : this.SetTextColor(dlg.Color);
            }
        }

        public short ShowColorDialog()
        {
            using (ColorDialog dlg = new ColorDialog())
            {
                dlg.Color = this.m_rtb.SelectionColor;
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return 2;
                return this.SetTextColor(dlg.Color);
            }
        }

        public short ShowParagraphProperty()
        {
            string[] values = Prompt("段落", new string[] { "对齐(左/中/右)", "行距(%)" },
                new string[] { this.ParagraphStyle.AlignStyle == AlignStyle.Center ? "中"
                    : (this.ParagraphStyle.AlignStyle == AlignStyle.Right ? "右" : "左"), this.m_nLineSpace.ToString() });
            if (values == null)
                return 2;
            short shRet = this.SetParagraphAlign(values[0] == "中" ? AlignStyle.Center : (values[0] == "右" ? AlignStyle.Right : AlignStyle.Left));
            int nLineSpace;
            if (shRet == 0 && int.TryParse(values[1], out nLineSpace))
                shRet = this.SetLineSpace(nLineSpace);
            return shRet;
        }

        public short SelectAsFormatBrush()
        {
            this.m_brushFont = this.SelectionFont();
            this.m_brushColor = this.m_rtb.SelectionColor;
            return 0;
        }

        public short ApplyFormatBrush()
        {
            if (this.m_brushFont == null)
                return 1;
            Font brushFont = this.m_brushFont;
            short shRet = this.ApplyToRuns(delegate(Font font) { return brushFont; });
            return shRet != 0 ? shRet : this.SetTextColor(this.m_brushColor);
        }
        #endregion

        #region Dialogs
        /// <summary>
        /// 一组输入框的小对话框,取消时返回null
        /// </summary>
        protected static string[] Prompt(string szTitle, string[] labels, string[] values)
        {
            using (Form form = new Form())
            {
                form.Text = szTitle;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ClientSize = new Size(360, labels.Length * 30 + 50);
                TextBox[] boxes = new TextBox[labels.Length];
                for (int i = 0; i < labels.Length; i++)
                {
                    Label label = new Label();
                    label.Text = labels[i];
                    label.SetBounds(10, 13 + i * 30, 120, 20);
                    boxes[i] = new TextBox();
                    boxes[i].Text = values != null && i < values.Length ? values[i] : string.Empty;
                    boxes[i].SetBounds(135, 10 + i * 30, 215, 20);
                    form.Controls.Add(label);
                    form.Controls.Add(boxes[i]);
                }
                Button btnOK = new Button();
                btnOK.Text = "确定";
                btnOK.DialogResult = DialogResult.OK;
                btnOK.SetBounds(190, labels.Length * 30 + 15, 75, 25);
                Button btnCancel = new Button();
                btnCancel.Text = "取消";
                btnCancel.DialogResult = DialogResult.Cancel;
                btnCancel.SetBounds(275, labels.Length * 30 + 15, 75, 25);
                form.Controls.Add(btnOK);
                form.Controls.Add(btnCancel);
                form.AcceptButton = btnOK;
                form.CancelButton = btnCancel;
                if (form.ShowDialog() != DialogResult.OK)
                    return null;
                return Array.ConvertAll(boxes, delegate(TextBox box) { return box.Text.Trim(); });
            }
        }
        #endregion
    }
}
