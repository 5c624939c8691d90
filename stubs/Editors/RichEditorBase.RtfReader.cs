// Stand-in for the document editor engines behind JalleRix.PadWrapper.* (see RichEditorBase.cs): reading RTF into
// the text box. Mono's own RTF reader drops the format of \u characters (all Chinese text), so the editor reads
// the plain RTF it writes itself: text, fonts, sizes, bold/italic/underline/strike, colours and paragraph alignment.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace JalleRix.PadWrapper
{
    public abstract partial class RichEditorBase
    {
        /// <summary>
        /// 一段同格式的文字
        /// </summary>
        private class RtfRun
        {
            public int Start;
            public int Length;
            public string FontName;
            public float FontSize;
            public FontStyle Style;
            public Color Color;
        }

        /// <summary>
        /// 用RTF替换文本框的全部内容
        /// </summary>
        private static void SetRtf(RichTextBox rtb, string szRtf)
        {
            rtb.Clear();
            InsertRtf(rtb, szRtf);
        }

        /// <summary>
        /// 把RTF插入到文本框的插入点处,替换选中的文字
        /// </summary>
        private static void InsertRtf(RichTextBox rtb, string szRtf)
        {
            StringBuilder text = new StringBuilder();
            List<RtfRun> runs = new List<RtfRun>();
            List<HorizontalAlignment> aligns = new List<HorizontalAlignment>();
            Dictionary<int, string> fonts = new Dictionary<int, string>();
            List<Color> colors = new List<Color>();
            Stack<object[]> stack = new Stack<object[]>();
            //状态:字体号、字号(半磅)、样式、颜色号、跳过的目标组、Unicode后跳过的字符数
            int nFont = 0, nSize = 0, nColor = -1, nUc = 1, nSkipChars = 0;
            FontStyle style = FontStyle.Regular;
            string szDest = null;
            HorizontalAlignment align = HorizontalAlignment.Left;
            int nRed = 0, nGreen = 0, nBlue = 0;
            bool bColorSet = false;
            StringBuilder fontName = new StringBuilder();
            int nFontNo = 0;

            int i = 0;
            while (i < szRtf.Length)
            {
                char c = szRtf[i];
                string szChar = null;
                if (c == '{')
                {
                    stack.Push(new object[] { nFont, nSize, style, nColor, szDest, nUc });
                    i++;
                    continue;
                }
                if (c == '}')
                {
                    if (szDest == "fonttbl" && fontName.Length > 0)
                        fonts[nFontNo] = fontName.ToString().Trim();
                    fontName.Length = 0;
                    if (stack.Count > 0)
                    {
                        object[] state = stack.Pop();
                        nFont = (int)state[0]; nSize = (int)state[1]; style = (FontStyle)state[2];
                        nColor = (int)state[3]; szDest = (string)state[4]; nUc = (int)state[5];
                    }
                    i++;
                    continue;
                }
                if (c == '\r' || c == '\n')
                {
                    i++;
                    continue;
                }
                if (c == '\\' && i + 1 < szRtf.Length)
                {
                    char next = szRtf[i + 1];
                    if (next == '\'' && i + 3 < szRtf.Length)
                    {
                        szChar = ((char)int.Parse(szRtf.Substring(i + 2, 2), NumberStyles.HexNumber)).ToString();
                        i += 4;
                    }
                    else if (!char.IsLetter(next))
                    {
                        if (next == '*')
                            szDest = "*";
                        else if (next == '~')
                            szChar = "\u00A0";
                        else if (next == '\\' || next == '{' || next == '}')
                            szChar = next.ToString();
                        i += 2;
                    }
                    else
                    {
                        int nStart = ++i;
                        while (i < szRtf.Length && char.IsLetter(szRtf[i]))
                            i++;
                        string szWord = szRtf.Substring(nStart, i - nStart);
                        int nParamStart = i;
                        if (i < szRtf.Length && szRtf[i] == '-')
                            i++;
                        while (i < szRtf.Length && char.IsDigit(szRtf[i]))
                            i++;
                        int nParam = 0;
                        bool bHasParam = i > nParamStart && int.TryParse(szRtf.Substring(nParamStart, i - nParamStart), out nParam);
                        if (i < szRtf.Length && szRtf[i] == ' ')
                            i++;
                        switch (szWord)
                        {
                            case "fonttbl": case "colortbl": case "stylesheet": case "info": case "pict": case "generator":
                                szDest = szWord; break;
                            case "f":
                                if (szDest == "fonttbl") nFontNo = nParam; else nFont = nParam;
                                break;
                            case "red": nRed = nParam; bColorSet = true; break;
                            case "green": nGreen = nParam; bColorSet = true; break;
                            case "blue": nBlue = nParam; bColorSet = true; break;
                            case "fs": nSize = nParam; break;
                            case "cf": nColor = nParam; break;
                            case "b": style = bHasParam && nParam == 0 ? style & ~FontStyle.Bold : style | FontStyle.Bold; break;
                            case "i": style = bHasParam && nParam == 0 ? style & ~FontStyle.Italic : style | FontStyle.Italic; break;
                            case "ul": style = style | FontStyle.Underline; break;
                            case "ulnone": style = style & ~FontStyle.Underline; break;
                            case "strike": style = bHasParam && nParam == 0 ? style & ~FontStyle.Strikeout : style | FontStyle.Strikeout; break;
                            case "plain": style = FontStyle.Regular; nColor = -1; break;
                            case "pard": align = HorizontalAlignment.Left; break;
                            case "qc": align = HorizontalAlignment.Center; break;
                            case "qr": align = HorizontalAlignment.Right; break;
                            case "ql": case "qj": align = HorizontalAlignment.Left; break;
                            case "par": case "line": szChar = "\n"; break;
                            case "tab": szChar = "\t"; break;
                            case "uc": nUc = nParam; break;
                            case "u":
                                szChar = ((char)(nParam < 0 ? nParam + 65536 : nParam)).ToString();
                                nSkipChars = nUc;
                                break;
                        }
                        if (szChar == null)
                            continue;
                    }
                    if (szChar == null)
                        continue;
                }
                else
                {
                    if (nSkipChars > 0)
                    {
                        nSkipChars--;
                        i++;
                        continue;
                    }
                    szChar = c.ToString();
                    i++;
                }

                if (szDest == "fonttbl")
                {
                    if (szChar == ";")
                    {
                        fonts[nFontNo] = fontName.ToString().Trim();
                        fontName.Length = 0;
                    }
                    else
                        fontName.Append(szChar);
                    continue;
                }
                if (szDest == "colortbl")
                {
                    if (szChar == ";")
                    {
                        colors.Add(bColorSet ? Color.FromArgb(nRed, nGreen, nBlue) : Color.Empty);
                        nRed = nGreen = nBlue = 0;
                        bColorSet = false;
                    }
                    continue;
                }
                if (szDest != null)
                    continue;

                //段落的对齐在段末(\\par)时确定
                if (szChar == "\n")
                    aligns.Add(align);
                string szFont;
                fonts.TryGetValue(nFont, out szFont);
                Color color = nColor >= 0 && nColor < colors.Count ? colors[nColor] : Color.Empty;
                RtfRun last = runs.Count > 0 ? runs[runs.Count - 1] : null;
                if (last != null && last.FontName == szFont && last.FontSize == nSize / 2f && last.Style == style && last.Color == color)
                {
                    last.Length += szChar.Length;
                }
                else
                {
                    RtfRun run = new RtfRun();
                    run.Start = text.Length;
                    run.Length = szChar.Length;
                    run.FontName = szFont;
                    run.FontSize = nSize / 2f;
                    run.Style = style;
                    run.Color = color;
                    runs.Add(run);
                }
                text.Append(szChar);
            }

            aligns.Add(align);

            //先插入全部文字,再逐段设格式与对齐
            int nPos = rtb.SelectionStart;
            rtb.SelectedText = text.ToString();
            Font baseFont = rtb.Font;
            foreach (RtfRun run in runs)
            {
                rtb.Select(nPos + run.Start, run.Length);
                try
                {
                    rtb.SelectionFont = new Font(string.IsNullOrEmpty(run.FontName) ? baseFont.Name : run.FontName,
                        run.FontSize > 0 ? run.FontSize : baseFont.Size, run.Style);
                }
                catch (ArgumentException)
                {
                }
                rtb.SelectionColor = run.Color.IsEmpty ? rtb.ForeColor : run.Color;
            }
            int nLineStart = nPos;
            string szText = text.ToString();
            for (int nLine = 0; nLine < aligns.Count; nLine++)
            {
                rtb.Select(nLineStart, 0);
                rtb.SelectionAlignment = aligns[nLine];
                int nEnd = szText.IndexOf('\n', nLineStart - nPos);
                if (nEnd < 0)
                    break;
                nLineStart = nPos + nEnd + 1;
            }
            rtb.Select(nPos + text.Length, 0);
        }

    }
}
