// Stand-in for the document editor engines behind JalleRix.PadWrapper.* (Baodian, SyviLor, Microsoft Word and
// EMRPadX), which can't be had here: one plain editor on a WinForms RichTextBox that the per-engine controls share.
// A document is RTF bytes (plain text bytes open too) with its own values in a "{\*\jrxdoc ...}" group.
// Plain markup in the text: element "[name:value]" (complex: "[name:value|option|option]"), table lines
// "[table border=all valign=top]" / tab-separated cells / "[/table]", page break line "[page]", image
// "[image file]", merged record head line "[doc DocID]" (merged display only); revision marks: inserted text
// blue and underlined, deleted text red and struck out.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using JalleRix.DataLayer;

namespace JalleRix.PadWrapper
{
    /// <summary>
    /// 各文档处理器编辑控件的公共基类
    /// </summary>
    public abstract partial class RichEditorBase : UserControl, IMedEditor, JalleRix.CtrlsLib.SmartInput.ITextEditor
    {
        #region Fields
        private static readonly Color TRACE_INSERT_COLOR = Color.Blue;
        private static readonly Color TRACE_DELETE_COLOR = Color.Red;
        private const string DOC_HEAD = "[doc ";

        private RichTextBox m_rtb;
        private RichTextBox m_rtbSplit;
        private Splitter m_splitter;
        private int m_nSuspend;
        private bool m_bModified;
        private bool m_bReadonly;
        private bool m_bEditTrace;
        private bool m_bShowTrace = true;
        private string m_szTracedRtf;
        private bool m_bCombin;
        private bool m_bHoldChanged;
        private bool m_bChangedHeld;
        private string m_szDocID;
        private string m_szDocTitle;
        private string m_szAuthorID;
        private string m_szLastRtf = string.Empty;
        private int m_nLastLength;
        private readonly List<string> m_lstUndo = new List<string>();
        private readonly List<string> m_lstRedo = new List<string>();
        private Color m_elementTagColor = Color.Empty;
        private bool m_bClickEventEnabled;
        private readonly FormatBrush m_formatBrush = new FormatBrush();
        private Font m_brushFont;
        private Color m_brushColor;
        private PageSettings m_pageSettings = new PageSettings();
        private int m_nLineSpace = 100;
        private readonly List<string> m_lstNoPrintDocIDs = new List<string>();
        #endregion

        protected RichEditorBase()
        {
            this.m_rtb = new RichTextBox();
            this.m_rtb.Dock = DockStyle.Fill;
            this.m_rtb.BorderStyle = BorderStyle.None;
            this.m_rtb.HideSelection = false;
            this.m_rtb.AcceptsTab = true;
            this.m_rtb.DetectUrls = false;
            this.m_rtb.TextChanged += new EventHandler(this.Rtb_TextChanged);
            this.m_rtb.SelectionChanged += new EventHandler(this.Rtb_SelectionChanged);
            this.m_rtb.KeyDown += new KeyEventHandler(this.Rtb_KeyDown);
            this.m_rtb.MouseUp += new MouseEventHandler(this.Rtb_MouseUp);
            this.Padding = new Padding(8);
            this.Controls.Add(this.m_rtb);
        }

        #region Events
        public event EventHandler EditorClick;
        public event DocumentChangedHandler DocumentChanged;
        public event EventHandler TraceStyleChanged;
        public event ParagraphStyleChangedHandler ParagraphStyleChanged;
        public event TextStyleChangedHandler TextStyleChanged;
        public event CancelEventHandler BeforePaste;

        /// <summary>
        /// 在编辑区右击时触发,由文档窗口弹出自己的菜单
        /// </summary>
        public event EventHandler CustomPopupMenu;
        #endregion

        #region Properties
        /// <summary>
        /// 文本框本身,供派生的文档处理器使用
        /// </summary>
        protected RichTextBox Editor
        {
            get { return this.m_rtb; }
        }

        public override bool Focused
        {
            get { return base.Focused || this.m_rtb.Focused; }
        }

        public bool IsModified
        {
            get { return this.m_bModified; }
            set
            {
                if (this.m_bModified == value)
                    return;
                this.m_bModified = value;
                this.RaiseDocumentChanged();
            }
        }

        public bool ShowTrace
        {
            get { return this.m_bShowTrace; }
            set
            {
                if (this.m_bShowTrace == value)
                    return;
                this.m_bShowTrace = value;
                this.BeginLoad();
                if (!value)
                {
                    //隐藏痕迹时显示接受修订后的文本,恢复显示前不可编辑
                    this.m_szTracedRtf = this.GetRangeRtf(0, this.m_rtb.TextLength);
                    SetRtf(this.m_rtb, this.AcceptTrace(this.m_szTracedRtf));
                    this.m_rtb.ReadOnly = true;
                }
                else if (this.m_szTracedRtf != null)
                {
                    SetRtf(this.m_rtb, this.m_szTracedRtf);
                    this.m_szTracedRtf = null;
                    this.m_rtb.ReadOnly = this.m_bReadonly;
                }
                this.EndLoad();
                if (this.TraceStyleChanged != null)
                    this.TraceStyleChanged(this, EventArgs.Empty);
            }
        }

        public bool IsEditorSplit
        {
            get { return this.m_rtbSplit != null; }
        }

        public bool ClickEventEnabled
        {
            get { return this.m_bClickEventEnabled; }
            set { this.m_bClickEventEnabled = value; }
        }

        public FormatBrush FormatBrush
        {
            get { return this.m_formatBrush; }
        }

        /// <summary>
        /// 元素标签([名称:与]部分)的颜色
        /// </summary>
        public Color ElementTagColor
        {
            get { return this.m_elementTagColor; }
            set
            {
                this.m_elementTagColor = value;
                this.PaintElementTags();
            }
        }

        /// <summary>
        /// 文档是否只读
        /// </summary>
        protected bool ReadonlyState
        {
            get { return this.m_bReadonly; }
            set
            {
                this.m_bReadonly = value;
                this.m_rtb.ReadOnly = value || !this.m_bShowTrace;
            }
        }

        public PageSettings PageSettings
        {
            get { return this.m_pageSettings; }
        }

        public string PageZoom
        {
            get { return string.Format("{0}%", (int)Math.Round(this.m_rtb.ZoomFactor * 100)); }
        }
        #endregion

        #region Document load and save
        /// <summary>
        /// 加载文档数据(RTF或纯文本),bAppend为真时追加到末尾
        /// </summary>
        protected short LoadData(byte[] byteData, bool bAppend)
        {
            string szRtf = null;
            string szText = null;
            if (byteData != null && byteData.Length > 0)
            {
                string szAscii = Encoding.ASCII.GetString(byteData, 0, Math.Min(byteData.Length, 16)).TrimStart('\uFEFF', '?');
                if (szAscii.StartsWith("{\\rtf"))
                    szRtf = Encoding.ASCII.GetString(byteData);
                else
                    szText = DecodeText(byteData);
            }

            this.BeginLoad();
            try
            {
                if (!bAppend)
                {
                    this.m_rtb.Clear();
                    this.ReadMeta(szRtf);
                }
                this.m_rtb.Select(this.m_rtb.TextLength, 0);
                if (szRtf != null)
                    InsertRtf(this.m_rtb, szRtf);
                else if (szText != null)
                    this.m_rtb.SelectedText = szText.Replace("\r\n", "\n");
                this.m_rtb.Select(0, 0);
            }
            catch (Exception)
            {
                return 1;
            }
            finally
            {
                this.EndLoad();
            }
            this.PaintElementTags();
            return 0;
        }

        private static string DecodeText(byte[] byteData)
        {
            try
            {
                return new UTF8Encoding(false, true).GetString(byteData).TrimStart('\uFEFF');
            }
            catch (ArgumentException)
            {
                return Encoding.Default.GetString(byteData);
            }
        }

        /// <summary>
        /// 打开文档:加载数据,记录文档ID与标题,设为只读
        /// </summary>
        protected short OpenData(byte[] byteData, bool bEditTrace, string szDocID, string szDocTitle)
        {
            short shRet = this.LoadData(byteData, false);
            if (shRet != 0)
                return shRet;
            if (szDocID != null)
                this.m_szDocID = szDocID;
            if (szDocTitle != null)
                this.m_szDocTitle = szDocTitle;
            this.m_bCombin = false;
            this.m_bEditTrace = bEditTrace;
            this.ReadonlyState = true;
            this.ResetHistory();
            return 0;
        }

        /// <summary>
        /// 由模板数据新建可编辑的文档
        /// </summary>
        protected short CreateData(byte[] byteData, string szDocID, string szDocTitle, string szAuthorID)
        {
            if (byteData == null)
                return 1;
            short shRet = this.OpenData(byteData, false, szDocID, szDocTitle);
            if (shRet != 0)
                return shRet;
            this.m_szAuthorID = szAuthorID;
            this.ReadonlyState = false;
            return 0;
        }

        /// <summary>
        /// 得到文档数据;合并显示时只取当前文档一份。bAsDocument为假时(存为模板)接受修订痕迹
        /// </summary>
        protected short SaveData(bool bAsDocument, bool bResetModified, ref byte[] byteData)
        {
            try
            {
                int nStart = 0;
                int nLength = this.TextOf().Length;
                if (this.m_bCombin && !this.GetDocRange(this.m_szDocID, ref nStart, ref nLength))
                    return 1;
                string szRtf = this.GetRangeRtf(nStart, nLength);
                if (!bAsDocument)
                    szRtf = this.AcceptTrace(szRtf);
                byteData = Encoding.ASCII.GetBytes(szRtf);
            }
            catch (Exception)
            {
                return 1;
            }
            if (bResetModified)
                this.IsModified = false;
            return 0;
        }

        public short SaveDocument(string szFileName)
        {
            byte[] byteData = null;
            short shRet = this.SaveData(true, false, ref byteData);
            if (shRet != 0)
                return shRet;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(szFileName)));
                File.WriteAllBytes(szFileName, byteData);
                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        /// <summary>
        /// 修订文档:换成新的文档ID,可编辑,是否留痕
        /// </summary>
        protected short ReviseData(string szNextDocID, string szPrevDocID, string szDocTitle, bool bEditTrace)
        {
            if (this.m_bCombin)
                return this.ReviseCombin(szNextDocID, szPrevDocID, false, bEditTrace);
            if (szNextDocID != null)
                this.m_szDocID = szNextDocID;
            if (szDocTitle != null)
                this.m_szDocTitle = szDocTitle;
            this.m_bEditTrace = bEditTrace;
            this.ReadonlyState = false;
            return 0;
        }

        /// <summary>
        /// 合并显示中修订其中一份文档(或切回只读)
        /// </summary>
        protected short ReviseCombin(string szNextDocID, string szPrevDocID, bool bReadonly, bool bEditTrace)
        {
            if (szPrevDocID != null && szNextDocID != null && this.ModifyDocID(szNextDocID, szPrevDocID) != 0)
                return 1;
            if (szNextDocID != null)
                this.m_szDocID = szNextDocID;
            this.m_bEditTrace = bEditTrace;
            this.ReadonlyState = bReadonly;
            return 0;
        }

        public short SetReadonlyState(bool bReadonly)
        {
            this.ReadonlyState = bReadonly;
            return 0;
        }

        /// <summary>
        /// 修改文档ID(合并显示中同时改写该文档的标记行)
        /// </summary>
        public short ModifyDocID(string szCurrDocID, string szPrevDocID)
        {
            if (this.m_bCombin)
            {
                int nIndex = this.TextOf().IndexOf(DOC_HEAD + szPrevDocID + "]");
                if (nIndex < 0)
                    return 1;
                this.ReplaceRange(nIndex, DOC_HEAD.Length + szPrevDocID.Length + 1, DOC_HEAD + szCurrDocID + "]");
            }
            if (this.m_szDocID == szPrevDocID)
                this.m_szDocID = szCurrDocID;
            return 0;
        }

        public void CloseDocument()
        {
            this.BeginLoad();
            this.m_rtb.Clear();
            this.EndLoad();
            this.m_szDocID = null;
            this.m_szDocTitle = null;
            this.m_szAuthorID = null;
            this.m_szTracedRtf = null;
            this.m_bShowTrace = true;
            this.m_bCombin = false;
            this.m_bEditTrace = false;
            this.m_lstNoPrintDocIDs.Clear();
            this.ReadonlyState = true;
            this.ResetHistory();
        }
        #endregion

        #region Merged display
        /// <summary>
        /// 以第一份文档开始合并显示
        /// </summary>
        protected short InitCombin(byte[] byteData, string szDocID, bool bNeedPrint)
        {
            this.CloseDocument();
            this.m_bCombin = true;
            this.m_szDocID = szDocID;
            return this.AppendCombin(byteData, szDocID, bNeedPrint);
        }

        /// <summary>
        /// 追加一份文档到合并显示(数据为空时追加一个空白页)
        /// </summary>
        protected short AppendCombin(byte[] byteData, string szDocID, bool bNeedPrint)
        {
            if (!this.m_bCombin)
                return 1;
            this.BeginLoad();
            string szText = this.TextOf();
            string szHead = (szText.Length > 0 && !szText.EndsWith("\n") ? "\n" : string.Empty) + DOC_HEAD + szDocID + "]\n";
            this.m_rtb.Select(this.m_rtb.TextLength, 0);
            this.m_rtb.SelectedText = szHead;
            this.EndLoad();
            if (!bNeedPrint && !this.m_lstNoPrintDocIDs.Contains(szDocID))
                this.m_lstNoPrintDocIDs.Add(szDocID);
            short shRet = byteData == null ? (short)0 : this.LoadData(byteData, true);
            this.ReadonlyState = true;
            this.ResetHistory();
            return shRet;
        }

        /// <summary>
        /// 刷新合并显示:标签重新着色,光标回到开头,不改变修改状态
        /// </summary>
        public void RefreshCombinDisplay()
        {
            this.PaintElementTags();
            this.m_rtb.Select(0, 0);
            this.m_rtb.ScrollToCaret();
        }

        /// <summary>
        /// 为真时暂缓DocumentChanged事件,置回假时补发一次
        /// </summary>
        public void SetMutliDocRefresh(bool bRefresh)
        {
            this.m_bHoldChanged = bRefresh;
            if (!bRefresh && this.m_bChangedHeld)
            {
                this.m_bChangedHeld = false;
                this.RaiseDocumentChanged();
            }
        }

        public short GetDocIDAtCaret(ref string szDocID)
        {
            if (!this.m_bCombin)
            {
                szDocID = this.m_szDocID;
                return (short)(szDocID == null ? 1 : 0);
            }
            string szText = this.TextOf();
            int nIndex = szText.LastIndexOf(DOC_HEAD, Math.Min(szText.Length - 1, this.m_rtb.SelectionStart + DOC_HEAD.Length));
            while (nIndex > 0 && szText[nIndex - 1] != '\n')
                nIndex = szText.LastIndexOf(DOC_HEAD, nIndex - 1);
            if (nIndex < 0)
                return 1;
            int nEnd = szText.IndexOf("]\n", nIndex);
            szDocID = szText.Substring(nIndex + DOC_HEAD.Length, nEnd - nIndex - DOC_HEAD.Length);
            return 0;
        }

        public short LocateToDocument(string szDocID)
        {
            int nStart = 0;
            int nLength = 0;
            if (!this.m_bCombin)
                return (short)(szDocID == this.m_szDocID ? 0 : 1);
            if (!this.GetDocRange(szDocID, ref nStart, ref nLength))
                return 1;
            this.m_rtb.Select(nStart, nLength);
            this.m_rtb.ScrollToCaret();
            return 0;
        }

        /// <summary>
        /// 合并显示中某份文档的正文范围(不含标记行)
        /// </summary>
        private bool GetDocRange(string szDocID, ref int nStart, ref int nLength)
        {
            string szText = this.TextOf();
            string szHead = DOC_HEAD + szDocID + "]\n";
            int nIndex = szText.StartsWith(szHead) ? 0 : szText.IndexOf("\n" + szHead);
            if (nIndex < 0)
                return false;
            nStart = nIndex + (nIndex == 0 ? 0 : 1) + szHead.Length;
            int nNext = szText.IndexOf("\n" + DOC_HEAD, nStart - 1);
            nLength = (nNext < 0 ? szText.Length : nNext + 1) - nStart;
            return true;
        }
        #endregion

        #region Change tracking
        protected void BeginLoad()
        {
            this.m_nSuspend++;
        }

        protected void EndLoad()
        {
            this.m_nSuspend--;
        }

        private void ResetHistory()
        {
            this.m_lstUndo.Clear();
            this.m_lstRedo.Clear();
            this.m_szLastRtf = this.SnapshotRtf();
            this.m_nLastLength = this.m_rtb.TextLength;
            this.m_bModified = false;
            this.RaiseDocumentChanged();
            this.SyncSplitView();
        }

        /// <summary>
        /// 文本内容被编辑:记录撤销点,置修改状态,触发事件
        /// </summary>
        protected void HandleEdited()
        {
            if (this.m_nSuspend > 0)
                return;
            //留痕编辑时新插入的文字(插入点之前)带插入痕迹
            int nAdded = this.m_rtb.TextLength - this.m_nLastLength;
            this.m_nLastLength = this.m_rtb.TextLength;
            int nCaret = this.m_rtb.SelectionStart;
            if (this.m_bEditTrace && !this.m_rtb.ReadOnly && nAdded > 0 && nCaret >= nAdded)
            {
                this.BeginLoad();
                this.m_rtb.Select(nCaret - nAdded, nAdded);
                Font font = this.SelectionFont();
                this.m_rtb.SelectionFont = new Font(font, (font.Style | FontStyle.Underline) & ~FontStyle.Strikeout);
                this.m_rtb.SelectionColor = TRACE_INSERT_COLOR;
                this.m_rtb.Select(nCaret, 0);
                this.EndLoad();
            }
            string szRtf = this.SnapshotRtf();
            if (szRtf == this.m_szLastRtf)
                return;
            this.m_lstUndo.Add(this.m_szLastRtf);
            if (this.m_lstUndo.Count > 100)
                this.m_lstUndo.RemoveAt(0);
            this.m_lstRedo.Clear();
            this.m_szLastRtf = szRtf;
            this.m_bModified = true;
            this.RaiseDocumentChanged();
            this.SyncSplitView();
        }

        private void RaiseDocumentChanged()
        {
            if (this.m_bHoldChanged)
            {
                this.m_bChangedHeld = true;
                return;
            }
            if (this.DocumentChanged != null)
                this.DocumentChanged(this, new DocumentChangedEventArgs(this.m_bModified));
        }

        private void RaiseStyleChanged()
        {
            if (this.TextStyleChanged != null)
                this.TextStyleChanged(this, new TextStyleEventArgs(this.TextStyle));
            if (this.ParagraphStyleChanged != null)
                this.ParagraphStyleChanged(this, new ParagraphStyleEventArgs(this.ParagraphStyle));
        }

        private void Rtb_TextChanged(object sender, EventArgs e)
        {
            this.HandleEdited();
        }

        private void Rtb_SelectionChanged(object sender, EventArgs e)
        {
            if (this.m_nSuspend > 0)
                return;
            this.RaiseStyleChanged();
        }

        private void Rtb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && (e.KeyCode == Keys.Z || e.KeyCode == Keys.Y || e.KeyCode == Keys.V))
            {
                if (e.KeyCode == Keys.Z)
                    this.Undo();
                else if (e.KeyCode == Keys.Y)
                    this.Redo();
                else
                    this.Paste();
                e.SuppressKeyPress = true;
                return;
            }
            //Ctrl快捷键交给上级控件:Mono把Ctrl+Enter当作输入键,且在AcceptsTab时去掉Ctrl+O等键的Ctrl
            if (e.Control && (e.KeyCode == Keys.Return || (e.KeyCode >= Keys.A && e.KeyCode <= Keys.Z)) && this.ProcessDialogKey(e.KeyData))
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                return;
            }
            //留痕编辑时删除的文字只加删除线
            if (this.m_bEditTrace && !this.m_rtb.ReadOnly && (e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete))
            {
                int nStart = this.m_rtb.SelectionStart;
                int nLength = this.SelectionLength();
                if (nLength == 0)
                {
                    nLength = 1;
                    if (e.KeyCode == Keys.Back)
                        nStart--;
                }
                if (nStart >= 0 && nStart + nLength <= this.m_rtb.TextLength)
                    this.MarkDeleted(nStart, nLength);
                this.m_rtb.Select(e.KeyCode == Keys.Back ? Math.Max(nStart, 0) : nStart + nLength, 0);
                e.SuppressKeyPress = true;
                e.Handled = true;
            }
        }

        private void Rtb_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (this.CustomPopupMenu != null)
                    this.CustomPopupMenu(this, EventArgs.Empty);
                return;
            }
            if (!this.m_bClickEventEnabled)
                return;
            if (this.m_formatBrush.Behavior != FormatBrushBehavior.None && this.SelectionLength() > 0)
                this.ApplyFormatBrush();
            if (this.EditorClick != null)
                this.EditorClick(this, EventArgs.Empty);
        }
        #endregion

        #region Edit
        public new bool Focus()
        {
            return this.m_rtb.Focus();
        }

        public short Undo()
        {
            return this.StepHistory(this.m_lstUndo, this.m_lstRedo);
        }

        public short Redo()
        {
            return this.StepHistory(this.m_lstRedo, this.m_lstUndo);
        }

        private short StepHistory(List<string> lstFrom, List<string> lstTo)
        {
            if (lstFrom.Count == 0 || this.m_rtb.ReadOnly)
                return 1;
            int nCaret = this.m_rtb.SelectionStart;
            lstTo.Add(this.m_szLastRtf);
            this.m_szLastRtf = lstFrom[lstFrom.Count - 1];
            this.m_nLastLength = -1;
            lstFrom.RemoveAt(lstFrom.Count - 1);
            this.BeginLoad();
            SetRtf(this.m_rtb, this.m_szLastRtf);
            this.m_rtb.Select(Math.Min(nCaret, this.m_rtb.TextLength), 0);
            this.m_nLastLength = this.m_rtb.TextLength;
            this.EndLoad();
            this.m_bModified = true;
            this.RaiseDocumentChanged();
            this.SyncSplitView();
            return 0;
        }

        public short Cut()
        {
            if (this.m_rtb.ReadOnly || this.SelectionLength() == 0)
                return 1;
            if (this.Copy(true) != 0)
                return 1;
            this.m_rtb.SelectedText = string.Empty;
            return 0;
        }

        public short Copy(bool bWithFormat)
        {
            if (this.SelectionLength() == 0)
                return 1;
            try
            {
                DataObject data = new DataObject();
                data.SetData(DataFormats.UnicodeText, this.m_rtb.SelectedText);
                if (bWithFormat)
                    data.SetData(DataFormats.Rtf, this.GetRangeRtf(this.m_rtb.SelectionStart, this.SelectionLength()));
                Clipboard.SetDataObject(data, true);
                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        public short Paste()
        {
            return this.PasteClipboard(true);
        }

        /// <summary>
        /// 选择粘贴带格式还是纯文本
        /// </summary>
        public short SelectPaste()
        {
            DialogResult result = MessageBox.Show(this, "是否保留原有格式粘贴?\n(选“否”以纯文本粘贴)", "选择性粘贴",
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (result == DialogResult.Cancel)
                return 2;
            return this.PasteClipboard(result == DialogResult.Yes);
        }

        private short PasteClipboard(bool bWithFormat)
        {
            if (this.m_rtb.ReadOnly)
                return 1;
            CancelEventArgs e = new CancelEventArgs();
            if (this.BeforePaste != null)
                this.BeforePaste(this, e);
            if (e.Cancel)
                return 2;
            try
            {
                IDataObject data = Clipboard.GetDataObject();
                if (data == null)
                    return 1;
                if (bWithFormat && data.GetDataPresent(DataFormats.Rtf))
                    InsertRtf(this.m_rtb, (string)data.GetData(DataFormats.Rtf));
                else if (data.GetDataPresent(DataFormats.UnicodeText) || data.GetDataPresent(DataFormats.Text))
                    this.InsertString(Clipboard.GetText());
                else if (data.GetDataPresent(DataFormats.Rtf))
                    using (RichTextBox rtb = new RichTextBox())
                    {
                        SetRtf(rtb, (string)data.GetData(DataFormats.Rtf));
                        this.InsertString(rtb.Text);
                    }
                else
                    return 1;
                this.PaintElementTags();
                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        public short SelectAll()
        {
            //Mono的SelectAll在插入点位于以换行结尾的文本末尾时选不中文字
            this.m_rtb.Select(0, this.m_rtb.TextLength);
            return 0;
        }

        public string GetSelectedText()
        {
            return this.m_rtb.SelectedText;
        }

        public short GetPureTextData(ref string szDocText)
        {
            szDocText = this.TextOf();
            return 0;
        }

        public short InsertString(string szText)
        {
            if (this.m_rtb.ReadOnly || szText == null)
                return 1;
            this.m_rtb.SelectedText = szText.Replace("\r\n", "\n");
            return 0;
        }

        public short InsertLineBreak()
        {
            return this.InsertString("\n");
        }

        public short SetCursorPos(bool bDocEnd)
        {
            this.m_rtb.Select(bDocEnd ? this.m_rtb.TextLength : 0, 0);
            this.m_rtb.ScrollToCaret();
            return 0;
        }

        /// <summary>
        /// 分栏显示:下方另开一个只读视图显示同一文档
        /// </summary>
        public short SplitDocument(bool bSplit)
        {
            if (bSplit == this.IsEditorSplit)
                return 0;
            if (bSplit)
            {
                this.m_rtbSplit = new RichTextBox();
                this.m_rtbSplit.ReadOnly = true;
                this.m_rtbSplit.BorderStyle = BorderStyle.None;
                this.m_rtbSplit.Dock = DockStyle.Bottom;
                this.m_rtbSplit.Height = this.ClientSize.Height / 2;
                this.m_splitter = new Splitter();
                this.m_splitter.Dock = DockStyle.Bottom;
                this.Controls.Add(this.m_splitter);
                this.Controls.Add(this.m_rtbSplit);
                this.m_rtb.BringToFront();
                this.SyncSplitView();
            }
            else
            {
                this.Controls.Remove(this.m_rtbSplit);
                this.Controls.Remove(this.m_splitter);
                this.m_rtbSplit.Dispose();
                this.m_splitter.Dispose();
                this.m_rtbSplit = null;
                this.m_splitter = null;
            }
            return 0;
        }

        private void SyncSplitView()
        {
            if (this.m_rtbSplit != null)
                SetRtf(this.m_rtbSplit, this.m_szLastRtf);
        }
        #endregion

        #region Smart input
        Control JalleRix.CtrlsLib.SmartInput.ITextEditor.EditorControl
        {
            get { return this.m_rtb; }
        }

        string JalleRix.CtrlsLib.SmartInput.ITextEditor.GetTextBeforeCaret(int nLength)
        {
            int nCaret = this.m_rtb.SelectionStart;
            int nStart = Math.Max(0, nCaret - nLength);
            return this.TextOf().Substring(nStart, nCaret - nStart);
        }

        Point JalleRix.CtrlsLib.SmartInput.ITextEditor.GetCaretScreenPos()
        {
            Point pt = this.m_rtb.GetPositionFromCharIndex(this.m_rtb.SelectionStart);
            return this.m_rtb.PointToScreen(new Point(pt.X, pt.Y + this.SelectionFont().Height));
        }

        void JalleRix.CtrlsLib.SmartInput.ITextEditor.ReplaceTextBeforeCaret(int nLength, string szText)
        {
            int nCaret = this.m_rtb.SelectionStart;
            int nStart = Math.Max(0, nCaret - nLength);
            this.ReplaceRange(nStart, nCaret - nStart, szText);
        }
        #endregion

        #region Find and replace
        public short FindNextText(string szFindText)
        {
            if (string.IsNullOrEmpty(szFindText))
                return 1;
            string szText = this.TextOf();
            int nIndex = szText.IndexOf(szFindText, this.m_rtb.SelectionStart + this.SelectionLength(), StringComparison.CurrentCulture);
            if (nIndex < 0)
                nIndex = szText.IndexOf(szFindText, StringComparison.CurrentCulture);
            if (nIndex < 0)
                return 1;
            this.m_rtb.Select(nIndex, szFindText.Length);
            this.m_rtb.ScrollToCaret();
            return 0;
        }

        public short ReplaceText(string szFindText, string szReplaceText, bool bReplaceAll)
        {
            if (string.IsNullOrEmpty(szFindText) || this.m_rtb.ReadOnly)
                return 1;
            if (szReplaceText == null)
                szReplaceText = string.Empty;
            if (!bReplaceAll)
            {
                //选中的正是查找文本时替换它,然后找下一处
                if (this.m_rtb.SelectedText == szFindText)
                    this.m_rtb.SelectedText = szReplaceText;
                return this.FindNextText(szFindText);
            }
            int nCount = 0;
            int nIndex = this.TextOf().IndexOf(szFindText, StringComparison.CurrentCulture);
            while (nIndex >= 0)
            {
                this.ReplaceRange(nIndex, szFindText.Length, szReplaceText);
                nCount++;
                nIndex = this.TextOf().IndexOf(szFindText, nIndex + szReplaceText.Length, StringComparison.CurrentCulture);
            }
            return (short)(nCount > 0 ? 0 : 1);
        }

        /// <summary>
        /// 定位到文本第nIndex次(从0开始)出现处
        /// </summary>
        public short LocateToText(string szText, int nIndex)
        {
            if (string.IsNullOrEmpty(szText))
                return 1;
            string szDocText = this.TextOf();
            int nPos = -1;
            for (int i = 0; i <= Math.Max(nIndex, 0); i++)
            {
                nPos = szDocText.IndexOf(szText, nPos + 1, StringComparison.CurrentCulture);
                if (nPos < 0)
                    return 1;
            }
            this.m_rtb.Select(nPos, szText.Length);
            this.m_rtb.ScrollToCaret();
            this.m_rtb.Focus();
            return 0;
        }
        #endregion

        #region Text helpers
        /// <summary>
        /// 编辑区文本(换行统一为\n,与字符位置一一对应)
        /// </summary>
        protected string TextOf()
        {
            return this.m_rtb.Text;
        }

        /// <summary>
        /// 选区的长度:Mono的SelectionLength把选区中的每个换行多算一个字符,故用选中文字的长度
        /// </summary>
        protected int SelectionLength()
        {
            return this.m_rtb.SelectedText.Length;
        }

        /// <summary>
        /// 选中一段要设格式的文字:Mono给止于行首的范围设格式时连下一行的第一个字也设上,故不含末尾的换行
        /// </summary>
        protected void SelectToFormat(int nStart, int nLength)
        {
            if (nLength > 1 && this.TextOf()[nStart + nLength - 1] == '\n')
                nLength--;
            this.m_rtb.Select(nStart, nLength);
        }

        /// <summary>
        /// 插入点或选中文字的字体(Mono在文末取字体会出错,此时用缺省字体)
        /// </summary>
        protected Font SelectionFont()
        {
            try
            {
                return this.m_rtb.SelectionFont ?? this.m_rtb.Font;
            }
            catch (NullReferenceException)
            {
                return this.m_rtb.Font;
            }
        }

        /// <summary>
        /// 替换一段文本,替换后的文字沿用原处格式
        /// </summary>
        protected void ReplaceRange(int nStart, int nLength, string szText)
        {
            this.m_rtb.Select(nStart, nLength);
            this.m_rtb.SelectedText = szText;
        }

        /// <summary>
        /// 行号(以\n分行)对应的起始字符位置
        /// </summary>
        protected static int LineStart(string szText, int nPos)
        {
            return nPos <= 0 ? 0 : szText.LastIndexOf('\n', nPos - 1) + 1;
        }

        protected static int LineEnd(string szText, int nPos)
        {
            int nEnd = szText.IndexOf('\n', nPos);
            return nEnd < 0 ? szText.Length : nEnd;
        }
        #endregion

        #region RTF
        /// <summary>
        /// 一段文本的RTF,带文档自身的值
        /// </summary>
        protected string GetRangeRtf(int nStart, int nLength)
        {
            int nSelStart = this.m_rtb.SelectionStart;
            int nSelLength = this.SelectionLength();
            this.BeginLoad();
            try
            {
                return this.WriteMeta(RtfOf(this.m_rtb, nStart, nLength));
            }
            finally
            {
                this.m_rtb.Select(nSelStart, nSelLength);
                this.EndLoad();
            }
        }

        /// <summary>
        /// 整篇文本的RTF(不补写段落对齐),用于撤销点与分栏视图
        /// </summary>
        private string SnapshotRtf()
        {
            return FixRtf(this.m_rtb.Rtf, this.TextOf(), null);
        }

        /// <summary>
        /// 文本框中一段文本的RTF:补写段落对齐,修正Mono对汉字的写法
        /// </summary>
        private static string RtfOf(RichTextBox rtb, int nStart, int nLength)
        {
            string szText = rtb.Text;
            List<HorizontalAlignment> lstAlign = new List<HorizontalAlignment>();
            for (int nPos = nStart; nPos <= nStart + nLength; nPos = LineEnd(szText, nPos) + 1)
            {
                rtb.Select(nPos, 0);
                lstAlign.Add(rtb.SelectionAlignment);
                if (LineEnd(szText, nPos) >= nStart + nLength)
                    break;
            }
            rtb.Select(nStart, nLength);
            return FixRtf(rtb.SelectedRtf, rtb.SelectedText, lstAlign);
        }

        private static string FixRtf(string szRtf, string szText, List<HorizontalAlignment> lstAlign)
        {
            //Mono把大于0xFF的字符写成\'XXXX,改写为\uN?(A000-F8FF之间视为单字节字符后跟两个文字)
            szRtf = Regex.Replace(szRtf, @"\\'([0-9A-F]{4})", delegate(Match m)
            {
                int nChar = Convert.ToInt32(m.Groups[1].Value, 16);
                if (nChar >= 0xA000 && nChar < 0xF900)
                    return m.Value;
                return string.Format("\\u{0}?", (short)nChar);
            });
            //Mono写的\par多于换行时,最后一个是在最后一行之后多写的,读回时会多出一行
            MatchCollection pars = Regex.Matches(szRtf, @"(?<!\\)\\par(?![a-z])");
            if (pars.Count > szText.Split('\n').Length - 1)
                szRtf = szRtf.Remove(pars[pars.Count - 1].Index, 4);
            if (lstAlign == null)
                return szRtf;
            int nPara = 0;
            return Regex.Replace(szRtf, @"(?<!\\)\\par(d?)(?![a-z])", delegate(Match m)
            {
                bool bPard = m.Groups[1].Value.Length > 0;
                if (!bPard)
                    nPara++;
                HorizontalAlignment align = nPara < lstAlign.Count ? lstAlign[nPara] : HorizontalAlignment.Left;
                string szAlign = align == HorizontalAlignment.Center ? "\\qc " : (align == HorizontalAlignment.Right ? "\\qr " : "\\ql ");
                return (bPard ? "\\pard" : "\\par\\pard") + szAlign;
            });
        }

        private string WriteMeta(string szRtf)
        {
            StringBuilder sb = new StringBuilder("{\\*\\jrxdoc ");
            AppendMeta(sb, "DocID", this.m_szDocID);
            AppendMeta(sb, "DocTitle", this.m_szDocTitle);
            AppendMeta(sb, "AuthorID", this.m_szAuthorID);
            AppendMeta(sb, "LineSpace", this.m_nLineSpace.ToString());
            AppendMeta(sb, "PageWidth", this.m_pageSettings.Width.ToString(System.Globalization.CultureInfo.InvariantCulture));
            AppendMeta(sb, "PageHeight", this.m_pageSettings.Height.ToString(System.Globalization.CultureInfo.InvariantCulture));
            AppendMeta(sb, "PageLayout", this.m_pageSettings.PageLayout.ToString());
            sb.Append("}");
            int nIndex = szRtf.IndexOf("{\\fonttbl");
            if (nIndex < 0)
                nIndex = szRtf.IndexOf("{\\rtf1") + 6;
            return szRtf.Insert(nIndex, sb.ToString());
        }

        private static void AppendMeta(StringBuilder sb, string szKey, string szValue)
        {
            if (szValue != null)
                sb.AppendFormat("{0}={1};", szKey, Uri.EscapeDataString(szValue));
        }

        private void ReadMeta(string szRtf)
        {
            this.m_nLineSpace = 100;
            this.m_pageSettings = new PageSettings();
            Match match = szRtf == null ? Match.Empty : Regex.Match(szRtf, @"\{\\\*\\jrxdoc ([^}]*)\}");
            if (!match.Success)
                return;
            foreach (string szPair in match.Groups[1].Value.Split(';'))
            {
                int nIndex = szPair.IndexOf('=');
                if (nIndex <= 0)
                    continue;
                string szValue = Uri.UnescapeDataString(szPair.Substring(nIndex + 1));
                float fValue;
                float.TryParse(szValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fValue);
                switch (szPair.Substring(0, nIndex))
                {
                    case "DocID": this.m_szDocID = szValue; break;
                    case "DocTitle": this.m_szDocTitle = szValue; break;
                    case "AuthorID": this.m_szAuthorID = szValue; break;
                    case "LineSpace": this.m_nLineSpace = (int)fValue; break;
                    case "PageWidth": this.m_pageSettings.Width = fValue; break;
                    case "PageHeight": this.m_pageSettings.Height = fValue; break;
                    case "PageLayout":
                        try { this.m_pageSettings.PageLayout = (PageLayout)Enum.Parse(typeof(PageLayout), szValue); }
                        catch (ArgumentException) { }
                        break;
                }
            }
        }
        #endregion

        #region Trace
        private void MarkDeleted(int nStart, int nLength)
        {
            this.SelectToFormat(nStart, nLength);
            Font font = this.SelectionFont();
            this.m_rtb.SelectionFont = new Font(font, (font.Style | FontStyle.Strikeout) & ~FontStyle.Underline);
            this.m_rtb.SelectionColor = TRACE_DELETE_COLOR;
            this.HandleEdited();
        }

        /// <summary>
        /// 接受修订:删去删除痕迹的文字,插入痕迹的文字恢复为普通文字
        /// </summary>
        private string AcceptTrace(string szRtf)
        {
            using (RichTextBox rtb = new RichTextBox())
            {
                SetRtf(rtb, szRtf);
                for (int i = rtb.TextLength - 1; i >= 0; i--)
                {
                    rtb.Select(i, 1);
                    Font font = rtb.SelectionFont;
                    Color color = rtb.SelectionColor;
                    if (font == null)
                        continue;
                    if (font.Strikeout && color.ToArgb() == TRACE_DELETE_COLOR.ToArgb())
                    {
                        rtb.SelectedText = string.Empty;
                    }
                    else if (font.Underline && color.ToArgb() == TRACE_INSERT_COLOR.ToArgb())
                    {
                        rtb.SelectionFont = new Font(font, font.Style & ~FontStyle.Underline);
                        rtb.SelectionColor = Color.Black;
                    }
                }
                Match match = Regex.Match(szRtf, @"\{\\\*\\jrxdoc [^}]*\}");
                string szResult = RtfOf(rtb, 0, rtb.TextLength);
                int nIndex = szResult.IndexOf("{\\fonttbl");
                return match.Success && nIndex >= 0 ? szResult.Insert(nIndex, match.Value) : szResult;
            }
        }
        #endregion
    }
}
