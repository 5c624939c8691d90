// Stand-in for the document editor engines behind JalleRix.PadWrapper.* (see RichEditorBase.cs): elements,
// tables, images, page breaks and the editor's libraries, all as plain markup in the text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using JalleRix.MedQC;
using JalleRix.PadWrapper.DataBind;

namespace JalleRix.PadWrapper
{
    public abstract partial class RichEditorBase
    {
        private static readonly Regex ELEMENT_REGEX = new Regex(@"\[([^\s\[\]:|]+):([^\[\]\n|]*)((?:\|[^\[\]\n|]*)*)\]");
        private const string SIMPLE_ELEMENT = "简单元素";
        private const string COMPLEX_ELEMENT = "复合元素";
        private const string PAGE_MARK = "[page]";
        private const string TABLE_HEAD = "[table";
        private const string TABLE_END = "[/table]";

        private bool m_bManageLib;
        private bool m_bShowTableLine;
        private string m_szEofRtf;

        /// <summary>
        /// 是否可维护元素库、图片库与矢量图库(向库中添加)
        /// </summary>
        protected bool ManageLib
        {
            get { return this.m_bManageLib; }
            set { this.m_bManageLib = value; }
        }

        #region Elements
        private Match ElementAtCaret()
        {
            int nCaret = this.m_rtb.SelectionStart;
            foreach (Match match in ELEMENT_REGEX.Matches(this.TextOf()))
            {
                if (match.Index <= nCaret && nCaret <= match.Index + match.Length)
                    return match;
            }
            return null;
        }

        /// <summary>
        /// 改写元素的值,值的文字不带标签颜色
        /// </summary>
        private void SetElementText(Match match, string szValue)
        {
            Group value = match.Groups[2];
            this.ReplaceRange(value.Index, value.Length, szValue);
            this.m_rtb.Select(value.Index, szValue.Length);
            if (szValue.Length > 0 && this.m_rtb.SelectionColor.ToArgb() == this.m_elementTagColor.ToArgb())
                this.m_rtb.SelectionColor = this.m_rtb.ForeColor;
        }

        private void PaintElementTags()
        {
            if (this.m_elementTagColor.IsEmpty || this.m_elementTagColor.A == 0)
                return;
            int nSelStart = this.m_rtb.SelectionStart;
            int nSelLength = this.SelectionLength();
            this.BeginLoad();
            foreach (Match match in ELEMENT_REGEX.Matches(this.TextOf()))
            {
                this.m_rtb.Select(match.Index, match.Groups[2].Index - match.Index);
                this.m_rtb.SelectionColor = this.m_elementTagColor;
                this.m_rtb.Select(match.Groups[3].Index, match.Index + match.Length - match.Groups[3].Index);
                this.m_rtb.SelectionColor = this.m_elementTagColor;
            }
            this.m_rtb.Select(nSelStart, nSelLength);
            this.EndLoad();
        }

        public short InsertSimpleElement()
        {
            string[] values = Prompt("插入简单元素", new string[] { "元素名称", "元素值" }, null);
            if (values == null)
                return 2;
            return this.InsertElement(values[0], values[1], null);
        }

        public short InsertComplexElement()
        {
            string[] values = Prompt("插入复合元素", new string[] { "元素名称", "可选值(以/分隔)" }, null);
            if (values == null)
                return 2;
            return this.InsertElement(values[0], string.Empty, values[1].Split('/'));
        }

        private short InsertElement(string szName, string szValue, string[] options)
        {
            szName = Regex.Replace(szName ?? string.Empty, @"[\s\[\]:|]", string.Empty);
            if (szName.Length == 0)
                return 1;
            string szOptions = options == null ? string.Empty : "|" + string.Join("|", options);
            short shRet = this.InsertString(string.Format("[{0}:{1}{2}]", szName, szValue, szOptions));
            this.PaintElementTags();
            return shRet;
        }

        public short ShowElementProperty()
        {
            Match match = this.ElementAtCaret();
            if (match == null)
            {
                MessageBox.Show(this, "光标不在元素上!", "元素属性");
                return 1;
            }
            string[] values = Prompt("元素属性", new string[] { "元素类型", "元素名称", "元素值", "可选值(以/分隔)" },
                new string[] { match.Groups[3].Length > 0 ? COMPLEX_ELEMENT : SIMPLE_ELEMENT, match.Groups[1].Value,
                    match.Groups[2].Value, match.Groups[3].Value.TrimStart('|').Replace('|', '/') });
            if (values == null || this.m_rtb.ReadOnly)
                return 2;
            this.m_rtb.Select(match.Index, match.Length);
            return this.InsertElement(values[1], values[2], values[3].Length > 0 ? values[3].Split('/') : null);
        }

        public short DeleteCurrentElement()
        {
            Match match = this.ElementAtCaret();
            if (match == null || this.m_rtb.ReadOnly)
                return 1;
            this.ReplaceRange(match.Index, match.Length, string.Empty);
            return 0;
        }

        /// <summary>
        /// 把光标处(或选中范围内)的元素换成它的值
        /// </summary>
        public short ConvertElementToText()
        {
            if (this.m_rtb.ReadOnly)
                return 1;
            int nStart = this.m_rtb.SelectionStart;
            int nEnd = nStart + this.SelectionLength();
            MatchCollection matches = ELEMENT_REGEX.Matches(this.TextOf());
            int nCount = 0;
            for (int i = matches.Count - 1; i >= 0; i--)
            {
                Match match = matches[i];
                if (match.Index + match.Length < nStart || match.Index > nEnd)
                    continue;
                this.ReplaceRange(match.Index, match.Length, match.Groups[2].Value);
                nCount++;
            }
            return (short)(nCount > 0 ? 0 : 1);
        }

        /// <summary>
        /// 按绑定数据设置同名元素的值;bOverwrite为假时只填空元素
        /// </summary>
        public short SetElementValue(string szBindData, bool bOverwrite)
        {
            if (this.m_rtb.ReadOnly)
                return 1;
            Dictionary<string, string> bindData = BindDataParser.Parse(szBindData);
            if (bindData.Count == 0)
                return 0;
            int nSelStart = this.m_rtb.SelectionStart;
            MatchCollection matches = ELEMENT_REGEX.Matches(this.TextOf());
            for (int i = matches.Count - 1; i >= 0; i--)
            {
                string szValue;
                Match match = matches[i];
                if (!bindData.TryGetValue(match.Groups[1].Value, out szValue))
                    continue;
                if (bOverwrite || match.Groups[2].Length == 0)
                    this.SetElementText(match, szValue.Replace("\r\n", " ").Replace('\n', ' ').Replace("]", string.Empty));
            }
            this.m_rtb.Select(Math.Min(nSelStart, this.m_rtb.TextLength), 0);
            return 0;
        }

        /// <summary>
        /// 元素缺陷:未填写的元素,复合元素的值不在可选值中
        /// </summary>
        public short CheckElementBugs(ref List<ElementBugInfo> lstElementBugs)
        {
            lstElementBugs = new List<ElementBugInfo>();
            MatchCollection matches = ELEMENT_REGEX.Matches(this.TextOf());
            for (int i = 0; i < matches.Count; i++)
            {
                Match match = matches[i];
                string szValue = match.Groups[2].Value.Trim();
                string szOptions = match.Groups[3].Value + "|";
                string szDesc = null;
                if (szValue.Length == 0)
                    szDesc = string.Format("元素“{0}”未填写", match.Groups[1].Value);
                else if (szOptions.Length > 1 && szOptions.IndexOf("|" + szValue + "|") < 0)
                    szDesc = string.Format("元素“{0}”的值“{1}”不在可选值中", match.Groups[1].Value, szValue);
                if (szDesc == null)
                    continue;
                ElementBugInfo bugInfo = new ElementBugInfo();
                bugInfo.ElementType = match.Groups[3].Length > 0 ? COMPLEX_ELEMENT : SIMPLE_ELEMENT;
                bugInfo.ElementID = (i + 1).ToString();
                bugInfo.ElementName = match.Groups[1].Value;
                bugInfo.BugDesc = szDesc;
                lstElementBugs.Add(bugInfo);
            }
            return 0;
        }

        /// <summary>
        /// 定位元素:元素ID为它在文档中的序号(从1开始),与名称不符时按名称找第一个
        /// </summary>
        public short LocateToElement(string szElementType, string szElementID, string szElementName)
        {
            MatchCollection matches = ELEMENT_REGEX.Matches(this.TextOf());
            int nIndex;
            Match found = null;
            if (int.TryParse(szElementID, out nIndex) && nIndex >= 1 && nIndex <= matches.Count
                && (szElementName == null || matches[nIndex - 1].Groups[1].Value == szElementName))
                found = matches[nIndex - 1];
            for (int i = 0; found == null && i < matches.Count; i++)
            {
                if (matches[i].Groups[1].Value == szElementName)
                    found = matches[i];
            }
            if (found == null)
                return 1;
            this.m_rtb.Select(found.Index, found.Length);
            this.m_rtb.ScrollToCaret();
            this.m_rtb.Focus();
            return 0;
        }
        #endregion

        #region Insert
        /// <summary>
        /// 插入独占一行的内容(分页符、横线、表格)
        /// </summary>
        private short InsertBlock(string szBlock)
        {
            string szText = this.TextOf();
            int nPos = this.m_rtb.SelectionStart;
            bool bLineStart = nPos == 0 || szText[nPos - 1] == '\n';
            return this.InsertString((bLineStart ? string.Empty : "\n") + szBlock + "\n");
        }

        public short InsertPageBreak()
        {
            return this.InsertBlock(PAGE_MARK);
        }

        public short InsertLine()
        {
            return this.InsertBlock(new string('─', 40));
        }

        public short InsertExpression()
        {
            string[] values = Prompt("插入公式", new string[] { "公式" }, null);
            if (values == null)
                return 2;
            return values[0].Length == 0 ? (short)1 : this.InsertString(string.Format("[formula {0}]", values[0].Replace("]", ")")));
        }

        public short InsertLocalImage()
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "图片文件|*.bmp;*.jpg;*.jpeg;*.png;*.gif|所有文件|*.*";
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return 2;
                return this.InsertString(string.Format("[image {0}]", dlg.FileName));
            }
        }

        public short InsertLibImage()
        {
            return this.ShowLibrary("Pictures", "image", false);
        }

        public short InsertVector()
        {
            return this.ShowLibrary("Vectors", "vector", false);
        }

        public short ShowMedPictureLib()
        {
            return this.ShowLibrary("Pictures", "image", this.m_bManageLib);
        }

        public short ShowMedVectoryLib()
        {
            return this.ShowLibrary("Vectors", "vector", this.m_bManageLib);
        }

        public short ShowSimpleElementLib()
        {
            return this.ShowLibrary("SimpleElements.txt", null, this.m_bManageLib);
        }

        public short ShowComplexElementLib()
        {
            return this.ShowLibrary("ComplexElements.txt", null, this.m_bManageLib);
        }

        /// <summary>
        /// 编辑器库(工作目录下EditorLib):图片与矢量图为文件夹,元素库为每行一个"名称|可选值|..."的文本文件;
        /// 选中一项插入文档,可维护时能向库中添加
        /// </summary>
        private short ShowLibrary(string szLibName, string szImageKind, bool bManage)
        {
            string szPath = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EditorLib"), szLibName);
            List<string> items = new List<string>();
            if (szImageKind != null && Directory.Exists(szPath))
                items.AddRange(Array.ConvertAll(Directory.GetFiles(szPath), delegate(string f) { return Path.GetFileName(f); }));
            else if (szImageKind == null && File.Exists(szPath))
                items.AddRange(File.ReadAllLines(szPath));
            items.RemoveAll(delegate(string s) { return s.Trim().Length == 0; });

            using (Form form = new Form())
            {
                form.Text = szImageKind == null ? "元素库" : (szImageKind == "image" ? "图片库" : "矢量图库");
                form.StartPosition = FormStartPosition.CenterParent;
                form.ClientSize = new System.Drawing.Size(320, 360);
                ListBox list = new ListBox();
                list.SetBounds(10, 10, 300, 270);
                list.Items.AddRange(items.ToArray());
                Button btnAdd = new Button();
                btnAdd.Text = "添加...";
                btnAdd.SetBounds(10, 320, 75, 25);
                btnAdd.Visible = bManage;
                btnAdd.Click += delegate
                {
                    string szItem = this.AddToLibrary(szPath, szImageKind);
                    if (szItem != null)
                        list.Items.Add(szItem);
                };
                Button btnOK = new Button();
                btnOK.Text = "插入";
                btnOK.DialogResult = DialogResult.OK;
                btnOK.SetBounds(150, 320, 75, 25);
                Button btnCancel = new Button();
                btnCancel.Text = "取消";
                btnCancel.DialogResult = DialogResult.Cancel;
                btnCancel.SetBounds(235, 320, 75, 25);
                form.Controls.AddRange(new Control[] { list, btnAdd, btnOK, btnCancel });
                if (form.ShowDialog(this) != DialogResult.OK || list.SelectedItem == null)
                    return 2;
                string szSelected = list.SelectedItem.ToString();
                if (szImageKind != null)
                    return this.InsertString(string.Format("[{0} {1}]", szImageKind, Path.Combine(szPath, szSelected)));
                string[] parts = szSelected.Split('|');
                return this.InsertElement(parts[0], string.Empty, parts.Length > 1 ? new List<string>(parts).GetRange(1, parts.Length - 1).ToArray() : null);
            }
        }

        private string AddToLibrary(string szPath, string szImageKind)
        {
            try
            {
                if (szImageKind == null)
                {
                    string[] values = Prompt("添加元素", new string[] { "元素名称", "可选值(以/分隔)" }, null);
                    if (values == null || values[0].Length == 0)
                        return null;
                    string szItem = values[0] + (values[1].Length > 0 ? "|" + values[1].Replace('/', '|') : string.Empty);
                    Directory.CreateDirectory(Path.GetDirectoryName(szPath));
                    File.AppendAllText(szPath, szItem + Environment.NewLine);
                    return szItem;
                }
                using (OpenFileDialog dlg = new OpenFileDialog())
                {
                    if (dlg.ShowDialog(this) != DialogResult.OK)
                        return null;
                    Directory.CreateDirectory(szPath);
                    File.Copy(dlg.FileName, Path.Combine(szPath, Path.GetFileName(dlg.FileName)), true);
                    return Path.GetFileName(dlg.FileName);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "添加到库");
                return null;
            }
        }

        /// <summary>
        /// 显示段落标记:在每段末尾显示¶的只读视图,再次调用恢复
        /// </summary>
        public short ShowParagraphEof()
        {
            this.BeginLoad();
            if (this.m_szEofRtf == null)
            {
                this.m_szEofRtf = this.GetRangeRtf(0, this.m_rtb.TextLength);
                string szText = this.TextOf();
                for (int i = szText.LastIndexOf('\n'); i >= 0; i = i == 0 ? -1 : szText.LastIndexOf('\n', i - 1))
                {
                    this.m_rtb.Select(i, 0);
                    this.m_rtb.SelectedText = "¶";
                }
                this.m_rtb.ReadOnly = true;
            }
            else
            {
                SetRtf(this.m_rtb, this.m_szEofRtf);
                this.m_szEofRtf = null;
                this.m_rtb.ReadOnly = this.m_bReadonly || !this.m_bShowTrace;
            }
            this.EndLoad();
            return 0;
        }
        #endregion

        #region Tables
        /// <summary>
        /// 光标所在的表格:标记行起点、第一行起点、结束标记行起点、当前行起点与列号
        /// </summary>
        private bool GetTable(out int nHead, out int nBody, out int nEnd, out int nRow, out int nCol)
        {
            nHead = nBody = nEnd = nRow = nCol = -1;
            string szText = this.TextOf();
            int nCaret = this.m_rtb.SelectionStart;
            for (int nPos = LineStart(szText, nCaret); ; nPos = LineStart(szText, nPos - 1))
            {
                if (szText.Substring(nPos).StartsWith(TABLE_HEAD) && nPos != LineStart(szText, nCaret))
                {
                    nHead = nPos;
                    break;
                }
                if (szText.Substring(nPos).StartsWith(TABLE_END) || nPos == 0)
                    return false;
            }
            nBody = LineEnd(szText, nHead) + 1;
            nEnd = szText.IndexOf("\n" + TABLE_END, nHead);
            if (nEnd < 0 || nEnd + 1 <= nCaret || nBody >= nEnd + 1)
                return false;
            nEnd++;
            nRow = LineStart(szText, nCaret);
            nCol = szText.Substring(nRow, nCaret - nRow).Split('\t').Length - 1;
            return true;
        }

        private List<int> RowStarts(int nBody, int nEnd)
        {
            List<int> rows = new List<int>();
            string szText = this.TextOf();
            for (int nPos = nBody; nPos < nEnd; nPos = LineEnd(szText, nPos) + 1)
                rows.Add(nPos);
            return rows;
        }

        /// <summary>
        /// 一行中第nCol个单元格的起点与长度
        /// </summary>
        private void CellRange(int nRow, int nCol, out int nStart, out int nLength)
        {
            string szText = this.TextOf();
            string[] cells = szText.Substring(nRow, LineEnd(szText, nRow) - nRow).Split('\t');
            nCol = Math.Min(nCol, cells.Length - 1);
            nStart = nRow;
            for (int i = 0; i < nCol; i++)
                nStart += cells[i].Length + 1;
            nLength = cells[nCol].Length;
        }

        private int ColumnCount(int nRow)
        {
            string szText = this.TextOf();
            return szText.Substring(nRow, LineEnd(szText, nRow) - nRow).Split('\t').Length;
        }

        public short InsertTable()
        {
            string[] values = Prompt("插入表格", new string[] { "行数", "列数" }, new string[] { "3", "3" });
            int nRows, nCols;
            if (values == null)
                return 2;
            if (!int.TryParse(values[0], out nRows) || !int.TryParse(values[1], out nCols) || nRows <= 0 || nCols <= 0)
                return 1;
            string szRow = new string('\t', nCols - 1) + "\n";
            string szTable = TABLE_HEAD + " border=all valign=top]\n";
            for (int i = 0; i < nRows; i++)
                szTable += szRow;
            return this.InsertBlock(szTable + TABLE_END);
        }

        public short ShowTablePropety()
        {
            int nHead, nBody, nEnd, nRow, nCol;
            if (!this.GetTable(out nHead, out nBody, out nEnd, out nRow, out nCol))
                return 1;
            string[] values = Prompt("表格属性", new string[] { "边框(all/none/top,left...)", "垂直对齐(top/center/bottom)" },
                new string[] { this.GetTableAttr(nHead, "border"), this.GetTableAttr(nHead, "valign") });
            if (values == null)
                return 2;
            short shRet = this.SetTableAttr(nHead, "border", values[0]);
            return shRet != 0 ? shRet : this.SetTableAttr(nHead, "valign", values[1]);
        }

        private string GetTableAttr(int nHead, string szName)
        {
            string szText = this.TextOf();
            Match match = Regex.Match(szText.Substring(nHead, LineEnd(szText, nHead) - nHead), " " + szName + "=([^ \\]]*)");
            return match.Success ? match.Groups[1].Value : string.Empty;
        }

        private short SetTableAttr(int nHead, string szName, string szValue)
        {
            if (this.m_rtb.ReadOnly)
                return 1;
            string szText = this.TextOf();
            int nLineEnd = LineEnd(szText, nHead);
            string szLine = szText.Substring(nHead, nLineEnd - nHead);
            string szNew = Regex.Replace(szLine, " " + szName + "=[^ \\]]*", string.Empty);
            szNew = szNew.Substring(0, szNew.Length - 1) + " " + szName + "=" + szValue.Replace(" ", string.Empty) + "]";
            int nCaret = this.m_rtb.SelectionStart;
            this.ReplaceRange(nHead, nLineEnd - nHead, szNew);
            this.m_rtb.Select(nCaret > nLineEnd ? nCaret + szNew.Length - szLine.Length : nCaret, 0);
            return 0;
        }

        private short EditTable(Converter<int[], short> fnEdit)
        {
            int nHead, nBody, nEnd, nRow, nCol;
            if (this.m_rtb.ReadOnly || !this.GetTable(out nHead, out nBody, out nEnd, out nRow, out nCol))
                return 1;
            return fnEdit(new int[] { nHead, nBody, nEnd, nRow, nCol });
        }

        public short InsertRowUp()
        {
            return this.EditTable(delegate(int[] t)
            {
                this.ReplaceRange(t[3], 0, new string('\t', this.ColumnCount(t[3]) - 1) + "\n");
                return 0;
            });
        }

        public short InsertRowUnder()
        {
            return this.EditTable(delegate(int[] t)
            {
                int nCaret = this.m_rtb.SelectionStart;
                this.ReplaceRange(LineEnd(this.TextOf(), t[3]) + 1, 0, new string('\t', this.ColumnCount(t[3]) - 1) + "\n");
                this.m_rtb.Select(nCaret, 0);
                return 0;
            });
        }

        public short InsertColLeft()
        {
            return this.InsertColumn(0);
        }

        public short InsertColRight()
        {
            return this.InsertColumn(1);
        }

        private short InsertColumn(int nOffset)
        {
            return this.EditTable(delegate(int[] t)
            {
                List<int> rows = this.RowStarts(t[1], t[2]);
                for (int i = rows.Count - 1; i >= 0; i--)
                {
                    int nStart, nLength;
                    this.CellRange(rows[i], t[4], out nStart, out nLength);
                    this.ReplaceRange(nOffset == 0 ? nStart : nStart + nLength, 0, "\t");
                }
                return 0;
            });
        }

        public short DeleteRow()
        {
            return this.EditTable(delegate(int[] t)
            {
                if (this.RowStarts(t[1], t[2]).Count <= 1)
                    return this.DeleteTable();
                this.ReplaceRange(t[3], LineEnd(this.TextOf(), t[3]) + 1 - t[3], string.Empty);
                return 0;
            });
        }

        public short DeleteColumn()
        {
            return this.EditTable(delegate(int[] t)
            {
                if (this.ColumnCount(t[3]) <= 1)
                    return this.DeleteTable();
                List<int> rows = this.RowStarts(t[1], t[2]);
                for (int i = rows.Count - 1; i >= 0; i--)
                {
                    int nStart, nLength;
                    this.CellRange(rows[i], t[4], out nStart, out nLength);
                    bool bLast = nStart + nLength >= LineEnd(this.TextOf(), rows[i]);
                    if (bLast && nStart > rows[i])
                        this.ReplaceRange(nStart - 1, nLength + 1, string.Empty);
                    else if (!bLast)
                        this.ReplaceRange(nStart, nLength + 1, string.Empty);
                }
                return 0;
            });
        }

        public short DeleteTable()
        {
            return this.EditTable(delegate(int[] t)
            {
                this.ReplaceRange(t[0], Math.Min(LineEnd(this.TextOf(), t[2]) + 1, this.m_rtb.TextLength) - t[0], string.Empty);
                return 0;
            });
        }

        public short SelectTable()
        {
            return this.SelectInTable(delegate(int[] t) { return new int[] { t[0], LineEnd(this.TextOf(), t[2]) - t[0] }; });
        }

        public short SelectRow()
        {
            return this.SelectInTable(delegate(int[] t) { return new int[] { t[3], LineEnd(this.TextOf(), t[3]) - t[3] }; });
        }

        public short SelectColumn()
        {
            return this.SelectInTable(delegate(int[] t)
            {
                //一列不连续,选中从首行到末行该列之间的文字
                List<int> rows = this.RowStarts(t[1], t[2]);
                int nStart, nLength, nLast, nLastLength;
                this.CellRange(rows[0], t[4], out nStart, out nLength);
                this.CellRange(rows[rows.Count - 1], t[4], out nLast, out nLastLength);
                return new int[] { nStart, nLast + nLastLength - nStart };
            });
        }

        public short SelectCell()
        {
            return this.SelectInTable(delegate(int[] t)
            {
                int nStart, nLength;
                this.CellRange(t[3], t[4], out nStart, out nLength);
                return new int[] { nStart, nLength };
            });
        }

        private short SelectInTable(Converter<int[], int[]> fnRange)
        {
            int nHead, nBody, nEnd, nRow, nCol;
            if (!this.GetTable(out nHead, out nBody, out nEnd, out nRow, out nCol))
                return 1;
            int[] range = fnRange(new int[] { nHead, nBody, nEnd, nRow, nCol });
            this.m_rtb.Select(range[0], range[1]);
            return 0;
        }

        public short SetCellAlignTop()
        {
            return this.EditTable(delegate(int[] t) { return this.SetTableAttr(t[0], "valign", "top"); });
        }

        public short SetCellAlignCenter()
        {
            return this.EditTable(delegate(int[] t) { return this.SetTableAttr(t[0], "valign", "center"); });
        }

        public short SetCellAlignBottom()
        {
            return this.EditTable(delegate(int[] t) { return this.SetTableAttr(t[0], "valign", "bottom"); });
        }

        public short ShowCellBorderTop()
        {
            return this.SetBorder("top");
        }

        public short ShowCellBorderBottom()
        {
            return this.SetBorder("bottom");
        }

        public short ShowCellBorderLeft()
        {
            return this.SetBorder("left");
        }

        public short ShowCellBorderRight()
        {
            return this.SetBorder("right");
        }

        public short ShowCellBorderAll()
        {
            return this.SetBorder("all");
        }

        public short ShowCellBorderNone()
        {
            return this.SetBorder("none");
        }

        /// <summary>
        /// 边框:all/none,或top、bottom、left、right的组合(单边再次设置即取消)
        /// </summary>
        private short SetBorder(string szSide)
        {
            return this.EditTable(delegate(int[] t)
            {
                if (szSide == "all" || szSide == "none")
                    return this.SetTableAttr(t[0], "border", szSide);
                string szBorder = this.GetTableAttr(t[0], "border");
                List<string> sides = new List<string>(szBorder == "all" ? new string[] { "top", "bottom", "left", "right" }
                    : szBorder.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                sides.Remove("none");
                if (!sides.Remove(szSide))
                    sides.Add(szSide);
                return this.SetTableAttr(t[0], "border", sides.Count == 0 ? "none" : (sides.Count == 4 ? "all" : string.Join(",", sides.ToArray())));
            });
        }

        /// <summary>
        /// 在光标处把单元格一分为二
        /// </summary>
        public short SplitCell()
        {
            return this.EditTable(delegate(int[] t)
            {
                this.ReplaceRange(this.m_rtb.SelectionStart, 0, "\t");
                return 0;
            });
        }

        /// <summary>
        /// 合并选中的单元格;未选中时与右侧单元格合并
        /// </summary>
        public short MergeCell()
        {
            return this.EditTable(delegate(int[] t)
            {
                int nStart = this.m_rtb.SelectionStart;
                int nEnd = Math.Min(nStart + this.SelectionLength(), LineEnd(this.TextOf(), t[3]));
                if (nEnd == nStart)
                {
                    int nCell, nLength;
                    this.CellRange(t[3], t[4], out nCell, out nLength);
                    nEnd = Math.Min(nCell + nLength + 1, LineEnd(this.TextOf(), t[3]));
                }
                string szPart = this.TextOf().Substring(nStart, nEnd - nStart);
                if (szPart.IndexOf('\t') < 0)
                    return 1;
                this.ReplaceRange(nStart, nEnd - nStart, szPart.Replace("\t", string.Empty));
                return 0;
            });
        }

        /// <summary>
        /// 无边框的表格是否也显示(打印)网格线
        /// </summary>
        public short ShowTableLine()
        {
            this.m_bShowTableLine = !this.m_bShowTableLine;
            this.Invalidate(true);
            return 0;
        }
        #endregion
    }
}
