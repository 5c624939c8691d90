// Stand-in for the document editor engines behind JalleRix.PadWrapper.* (see RichEditorBase.cs): pages, printing
// through .NET printing (without an installed printer the pages are rendered by a PreviewPrintController), page
// settings and export as RTF, text, HTML and XML.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

using JalleRix.DataLayer;
using PageSettings = JalleRix.DataLayer.PageSettings;

namespace JalleRix.PadWrapper
{
    public abstract partial class RichEditorBase
    {
        private const float MARGIN_MM = 20f;

        /// <summary>
        /// 排版后的一行:文字、在文档中的起点、是否表格行及其边框
        /// </summary>
        private class PageLine
        {
            public string Text;
            public int Index;
            public string Border;
            public StringAlignment Align;
        }

        /// <summary>
        /// 页眉文字,由需要的文档处理器提供
        /// </summary>
        protected virtual string PageHeaderText
        {
            get { return null; }
        }

        #region Pages
        private static float MmToPoint(float fMM)
        {
            return fMM / 25.4f * 72f;
        }

        /// <summary>
        /// 按纸张大小与行距分页;分页符与合并文档的开头另起一页,打印时略去不打印的文档
        /// </summary>
        private List<List<PageLine>> Paginate(Graphics g, Font font, bool bForPrint)
        {
            GraphicsUnit unit = g.PageUnit;
            //与DrawPage一样以像素为单位量文字:Mono以点为单位时仍按像素返回宽度
            g.PageUnit = GraphicsUnit.Pixel;
            float fWidth = MmToPoint(this.m_pageSettings.Width - 2 * MARGIN_MM) * g.DpiY / 72f;
            float fLineHeight = font.SizeInPoints * 1.2f * Math.Max(this.m_nLineSpace, 100) / 100f;
            int nLinesPerPage = Math.Max(1, (int)(MmToPoint(this.m_pageSettings.Height - 2 * MARGIN_MM) / fLineHeight) - 2);
            List<List<PageLine>> pages = new List<List<PageLine>>();
            List<PageLine> page = new List<PageLine>();
            string szText = this.TextOf();
            string szBorder = null;
            bool bSkip = false;
            bool bStarted = false;
            for (int nPos = 0; nPos < szText.Length; nPos = LineEnd(szText, nPos) + 1)
            {
                string szLine = szText.Substring(nPos, LineEnd(szText, nPos) - nPos);
                bool bDocHead = this.m_bCombin && szLine.StartsWith(DOC_HEAD);
                if (szLine == PAGE_MARK || bDocHead)
                {
                    if (bDocHead)
                        bSkip = bForPrint && this.m_lstNoPrintDocIDs.Contains(szLine.Substring(DOC_HEAD.Length).TrimEnd(']'));
                    if (bSkip)
                        continue;
                    if (bStarted)
                    {
                        pages.Add(page);
                        page = new List<PageLine>();
                    }
                    bStarted = true;
                    continue;
                }
                if (bSkip)
                    continue;
                if (szLine.StartsWith(TABLE_HEAD) || szLine == TABLE_END)
                {
                    szBorder = szLine == TABLE_END ? null : (this.GetTableAttr(nPos, "border") == "none" && !this.m_bShowTableLine ? "none" : this.GetTableAttr(nPos, "border"));
                    continue;
                }
                StringAlignment align = StringAlignment.Near;
                if (bForPrint && szBorder == null)
                {
                    this.m_rtb.Select(nPos, 0);
                    align = this.m_rtb.SelectionAlignment == HorizontalAlignment.Center ? StringAlignment.Center
                        : (this.m_rtb.SelectionAlignment == HorizontalAlignment.Right ? StringAlignment.Far : StringAlignment.Near);
                }
                //折行:每行取放得下的最多字符
                int nStart = 0;
                do
                {
                    int nCount = szLine.Length - nStart;
                    if (szBorder == null)
                    {
                        int nLow = 1;
                        while (nLow < nCount)
                        {
                            int nMid = (nLow + nCount + 1) / 2;
                            if (g.MeasureString(szLine.Substring(nStart, nMid), font).Width <= fWidth)
                                nLow = nMid;
                            else
                                nCount = nMid - 1;
                        }
                        nCount = Math.Max(nLow, Math.Min(1, nCount));
                    }
                    PageLine line = new PageLine();
                    line.Text = szLine.Substring(nStart, Math.Min(nCount, szLine.Length - nStart));
                    line.Index = nPos + nStart;
                    line.Border = szBorder;
                    line.Align = align;
                    page.Add(line);
                    bStarted = true;
                    if (page.Count >= nLinesPerPage)
                    {
                        pages.Add(page);
                        page = new List<PageLine>();
                        bStarted = false;
                    }
                    nStart += Math.Max(nCount, 1);
                }
                while (nStart < szLine.Length);
            }
            if (bStarted || pages.Count == 0)
                pages.Add(page);
            g.PageUnit = unit;
            return pages;
        }

        private List<List<PageLine>> Paginate()
        {
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                return this.Paginate(g, this.m_rtb.Font, false);
            }
        }

        public short GetPageCount(ref int nPageCount)
        {
            nPageCount = this.Paginate().Count;
            return 0;
        }

        public short GetCurrentPageNo(ref int nPageNo)
        {
            List<List<PageLine>> pages = this.Paginate();
            int nCaret = this.m_rtb.SelectionStart;
            nPageNo = 1;
            for (int i = 0; i < pages.Count; i++)
            {
                if (pages[i].Count > 0 && pages[i][0].Index <= nCaret)
                    nPageNo = i + 1;
            }
            return 0;
        }

        short IMedEditor.GetCurrentPageNo(out int nPageNo)
        {
            nPageNo = 1;
            return this.GetCurrentPageNo(ref nPageNo);
        }

        public short GotoPageNo(int nPageNo)
        {
            List<List<PageLine>> pages = this.Paginate();
            if (nPageNo < 1 || nPageNo > pages.Count || pages[nPageNo - 1].Count == 0)
                return 1;
            this.m_rtb.Select(pages[nPageNo - 1][0].Index, 0);
            this.m_rtb.ScrollToCaret();
            return 0;
        }

        public short SetPageZoom(string szPageZoom)
        {
            float fZoom;
            if (szPageZoom == null || !float.TryParse(szPageZoom.Trim().TrimEnd('%'), out fZoom) || fZoom < 10 || fZoom > 500)
                return 1;
            this.m_rtb.ZoomFactor = fZoom / 100f;
            return 0;
        }

        public PageSettings ShowPageSettingsDialog()
        {
            string[] values = Prompt("页面设置", new string[] { "纸张宽度(毫米)", "纸张高度(毫米)", "布局(Continuous/OnlyOneSide/DoubleBig)" },
                new string[] { this.m_pageSettings.Width.ToString(), this.m_pageSettings.Height.ToString(), this.m_pageSettings.PageLayout.ToString() });
            PageSettings pageSettings = new PageSettings();
            float fWidth, fHeight;
            if (values == null || !float.TryParse(values[0], out fWidth) || !float.TryParse(values[1], out fHeight)
                || fWidth <= 2 * MARGIN_MM || fHeight <= 2 * MARGIN_MM)
                return null;
            pageSettings.Width = fWidth;
            pageSettings.Height = fHeight;
            try
            {
                pageSettings.PageLayout = (PageLayout)Enum.Parse(typeof(PageLayout), values[2], true);
            }
            catch (ArgumentException)
            {
                pageSettings.PageLayout = this.m_pageSettings.PageLayout;
            }
            return pageSettings;
        }

        public short SetPageSettings(PageSettings pageSettings)
        {
            if (pageSettings == null)
                return 1;
            this.m_pageSettings = new PageSettings();
            this.m_pageSettings.Width = pageSettings.Width;
            this.m_pageSettings.Height = pageSettings.Height;
            this.m_pageSettings.PageLayout = pageSettings.PageLayout;
            this.m_bModified = true;
            this.RaiseDocumentChanged();
            return 0;
        }
        #endregion

        #region Print
        /// <summary>
        /// 按页面设置准备打印文档(纸张、逐页绘制)
        /// </summary>
        private PrintDocument CreatePrintDocument(string szPrinterName)
        {
            PrintDocument printDoc = new PrintDocument();
            printDoc.DocumentName = this.m_szDocTitle ?? "病历";
            if (!string.IsNullOrEmpty(szPrinterName))
                printDoc.PrinterSettings.PrinterName = szPrinterName;
            printDoc.DefaultPageSettings.PaperSize = new PaperSize("Custom",
                (int)(this.m_pageSettings.Width / 25.4f * 100), (int)(this.m_pageSettings.Height / 25.4f * 100));
            int nMargin = (int)(MARGIN_MM / 25.4f * 100);
            printDoc.DefaultPageSettings.Margins = new Margins(nMargin, nMargin, nMargin, nMargin);

            List<List<PageLine>> pages = null;
            int nPage = 0;
            Font font = this.m_rtb.Font;
            printDoc.BeginPrint += delegate
            {
                pages = null;
                nPage = 0;
            };
            printDoc.PrintPage += delegate(object sender, PrintPageEventArgs e)
            {
                if (pages == null)
                    pages = this.Paginate(e.Graphics, font, true);
                this.DrawPage(e.Graphics, font, pages[nPage], nPage + 1, pages.Count);
                nPage++;
                e.HasMorePages = nPage < pages.Count;
            };
            return printDoc;
        }

        private static bool HasPrinter(string szPrinterName)
        {
            try
            {
                PrinterSettings settings = new PrinterSettings();
                if (!string.IsNullOrEmpty(szPrinterName))
                    settings.PrinterName = szPrinterName;
                return PrinterSettings.InstalledPrinters.Count > 0 && settings.IsValid;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 没有打印机时(Mono的PreviewPrintController也要求有打印机)把每一页画到位图上
        /// </summary>
        private List<Bitmap> RenderPages()
        {
            List<List<PageLine>> pages;
            Font font = this.m_rtb.Font;
            using (Bitmap probe = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(probe))
            {
                pages = this.Paginate(g, font, true);
            }
            List<Bitmap> bitmaps = new List<Bitmap>();
            for (int i = 0; i < pages.Count; i++)
            {
                Bitmap bitmap = new Bitmap((int)(this.m_pageSettings.Width / 25.4f * 96), (int)(this.m_pageSettings.Height / 25.4f * 96));
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    this.DrawPage(g, font, pages[i], i + 1, pages.Count);
                }
                bitmaps.Add(bitmap);
            }
            return bitmaps;
        }

        private void DrawPage(Graphics g, Font font, List<PageLine> lines, int nPageNo, int nPageCount)
        {
            //Mono的libgdiplus以点为单位时不换算文字的位置并把文字裁掉,故以像素为单位画
            g.PageUnit = GraphicsUnit.Pixel;
            float fScale = g.DpiY / 72f;
            float fLeft = MmToPoint(MARGIN_MM) * fScale;
            float fWidth = MmToPoint(this.m_pageSettings.Width - 2 * MARGIN_MM) * fScale;
            float fLineHeight = font.SizeInPoints * 1.2f * Math.Max(this.m_nLineSpace, 100) / 100f * fScale;
            float fTop = MmToPoint(MARGIN_MM) * fScale;
            using (StringFormat format = new StringFormat())
            {
                if (!string.IsNullOrEmpty(this.PageHeaderText))
                    g.DrawString(this.PageHeaderText, font, Brushes.Black, new RectangleF(fLeft, fTop - fLineHeight, fWidth, fLineHeight));
                foreach (PageLine line in lines)
                {
                    if (line.Border == null)
                    {
                        format.Alignment = line.Align;
                        g.DrawString(line.Text, font, Brushes.Black, new RectangleF(fLeft, fTop, fWidth, fLineHeight), format);
                    }
                    else
                    {
                        //表格行:各单元格等宽,按边框属性画线
                        string[] cells = line.Text.Split('\t');
                        float fCell = fWidth / cells.Length;
                        for (int i = 0; i < cells.Length; i++)
                        {
                            RectangleF rect = new RectangleF(fLeft + i * fCell, fTop, fCell, fLineHeight);
                            g.DrawString(cells[i], font, Brushes.Black, rect);
                            bool bAll = line.Border == "all" || line.Border == string.Empty;
                            if (bAll || line.Border.Contains("top"))
                                g.DrawLine(Pens.Black, rect.Left, rect.Top, rect.Right, rect.Top);
                            if (bAll || line.Border.Contains("bottom"))
                                g.DrawLine(Pens.Black, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
                            if (bAll || line.Border.Contains("left"))
                                g.DrawLine(Pens.Black, rect.Left, rect.Top, rect.Left, rect.Bottom);
                            if (bAll || line.Border.Contains("right"))
                                g.DrawLine(Pens.Black, rect.Right, rect.Top, rect.Right, rect.Bottom);
                        }
                    }
                    fTop += fLineHeight;
                }
                format.Alignment = StringAlignment.Center;
                g.DrawString(string.Format("第{0}页/共{1}页", nPageNo, nPageCount), font, Brushes.Black,
                    new RectangleF(fLeft, MmToPoint(this.m_pageSettings.Height - MARGIN_MM) * fScale, fWidth, fLineHeight), format);
            }
        }

        /// <summary>
        /// 打印文档;参数为空时用系统默认打印机
        /// </summary>
        public short PrintDocument(PrintSettings printSettings)
        {
            int nSelStart = this.m_rtb.SelectionStart;
            int nSelLength = this.SelectionLength();
            this.BeginLoad();
            try
            {
                string szPrinterName = printSettings == null ? null : printSettings.PrinterName;
                if (!HasPrinter(szPrinterName))
                {
                    foreach (Bitmap bitmap in this.RenderPages())
                        bitmap.Dispose();
                    return 0;
                }
                using (PrintDocument printDoc = this.CreatePrintDocument(szPrinterName))
                {
                    printDoc.Print();
                }
                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
            finally
            {
                this.m_rtb.Select(nSelStart, nSelLength);
                this.EndLoad();
            }
        }

        public short PreviewDocument()
        {
            int nSelStart = this.m_rtb.SelectionStart;
            int nSelLength = this.SelectionLength();
            this.BeginLoad();
            try
            {
                if (HasPrinter(null))
                {
                    using (PrintDocument printDoc = this.CreatePrintDocument(null))
                    using (PrintPreviewDialog dlg = new PrintPreviewDialog())
                    {
                        dlg.Document = printDoc;
                        dlg.ShowDialog(this);
                        return 0;
                    }
                }
                //没有打印机时逐页显示画好的页面
                using (Form form = new Form())
                {
                    FlowLayoutPanel panel = new FlowLayoutPanel();
                    panel.Dock = DockStyle.Fill;
                    panel.AutoScroll = true;
                    panel.BackColor = SystemColors.AppWorkspace;
                    foreach (Bitmap bitmap in this.RenderPages())
                    {
                        PictureBox picture = new PictureBox();
                        picture.Image = bitmap;
                        picture.Size = bitmap.Size;
                        panel.Controls.Add(picture);
                    }
                    form.Text = "打印预览";
                    form.Size = new Size(900, 700);
                    form.Controls.Add(panel);
                    form.ShowDialog(this);
                    foreach (PictureBox picture in panel.Controls)
                        picture.Image.Dispose();
                    return 0;
                }
            }
            catch (Exception)
            {
                return 1;
            }
            finally
            {
                this.m_rtb.Select(nSelStart, nSelLength);
                this.EndLoad();
            }
        }

        /// <summary>
        /// 选择打印机,取消时返回null
        /// </summary>
        protected PrintSettings ChoosePrinter(string szPrinterName)
        {
            PrintSettings printSettings = new PrintSettings();
            try
            {
                using (PrintDialog dlg = new PrintDialog())
                {
                    dlg.PrinterSettings.PrinterName = szPrinterName ?? string.Empty;
                    if (dlg.ShowDialog(this) != DialogResult.OK)
                        return null;
                    printSettings.PrinterName = dlg.PrinterSettings.PrinterName;
                }
            }
            catch (Exception)
            {
                //没有打印系统时只输入打印机名称
                string[] values = Prompt("打印设置", new string[] { "打印机" }, new string[] { szPrinterName });
                if (values == null)
                    return null;
                printSettings.PrinterName = values[0];
            }
            return printSettings;
        }
        #endregion

        #region Export
        /// <summary>
        /// 导出为文件(RTF、纯文本或网页)
        /// </summary>
        public short ExportDocument()
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "RTF文档|*.rtf|纯文本|*.txt|网页|*.html";
                dlg.FileName = this.m_szDocTitle ?? string.Empty;
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return 2;
                if (dlg.FilterIndex == 3)
                    return this.ExportAsHtml(dlg.FileName);
                try
                {
                    if (dlg.FilterIndex == 2)
                        File.WriteAllText(dlg.FileName, this.TextOf(), Encoding.UTF8);
                    else
                        File.WriteAllText(dlg.FileName, this.GetRangeRtf(0, this.m_rtb.TextLength), Encoding.ASCII);
                    return 0;
                }
                catch (Exception)
                {
                    return 1;
                }
            }
        }

        public short ExportAsHtml(string szFileName)
        {
            StringBuilder sb = new StringBuilder("<html><head><meta charset=\"utf-8\"><title>");
            sb.Append(SecurityElement.Escape(this.m_szDocTitle ?? string.Empty)).Append("</title></head><body>\n");
            string szText = this.TextOf();
            bool bTable = false;
            for (int nPos = 0; nPos < szText.Length; nPos = LineEnd(szText, nPos) + 1)
            {
                string szLine = szText.Substring(nPos, LineEnd(szText, nPos) - nPos);
                if (szLine.StartsWith(TABLE_HEAD) || szLine == TABLE_END)
                {
                    bTable = szLine != TABLE_END;
                    sb.Append(bTable ? "<table border=\"1\">\n" : "</table>\n");
                }
                else if (szLine == PAGE_MARK || (this.m_bCombin && szLine.StartsWith(DOC_HEAD)))
                    sb.Append("<hr/>\n");
                else if (bTable)
                    sb.Append("<tr><td>").Append(string.Join("</td><td>", Array.ConvertAll(szLine.Split('\t'), HtmlOf))).Append("</td></tr>\n");
                else
                    sb.Append("<p>").Append(HtmlOf(szLine)).Append("</p>\n");
            }
            sb.Append("</body></html>");
            try
            {
                File.WriteAllText(szFileName, sb.ToString(), Encoding.UTF8);
                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        private static string HtmlOf(string szText)
        {
            return ELEMENT_REGEX.Replace(SecurityElement.Escape(szText),
                "<span class=\"element\" title=\"$1\">$2</span>");
        }

        /// <summary>
        /// 文档的XML:根节点下的正文节点(没有时为根节点)中每段一个ParaGraph(ParaPureText为段落纯文本),段中元素为Element节点
        /// </summary>
        protected XmlDocument BuildXml(string szRootName, string szBodyName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement root = xmlDoc.CreateElement(szRootName);
            root.SetAttribute("DocID", this.m_szDocID ?? string.Empty);
            root.SetAttribute("DocTitle", this.m_szDocTitle ?? string.Empty);
            xmlDoc.AppendChild(root);
            XmlElement body = root;
            if (szBodyName != null)
                body = (XmlElement)root.AppendChild(xmlDoc.CreateElement(szBodyName));
            foreach (string szLine in this.TextOf().Split('\n'))
            {
                XmlElement para = xmlDoc.CreateElement("ParaGraph");
                para.SetAttribute("ParaPureText", ELEMENT_REGEX.Replace(szLine, "$2"));
                int nPos = 0;
                foreach (Match match in ELEMENT_REGEX.Matches(szLine))
                {
                    para.AppendChild(xmlDoc.CreateTextNode(szLine.Substring(nPos, match.Index - nPos)));
                    XmlElement element = xmlDoc.CreateElement("Element");
                    element.SetAttribute("Name", match.Groups[1].Value);
                    element.SetAttribute("Type", match.Groups[3].Length > 0 ? COMPLEX_ELEMENT : SIMPLE_ELEMENT);
                    element.InnerText = match.Groups[2].Value;
                    para.AppendChild(element);
                    nPos = match.Index + match.Length;
                }
                para.AppendChild(xmlDoc.CreateTextNode(szLine.Substring(nPos)));
                body.AppendChild(para);
            }
            return xmlDoc;
        }
        #endregion
    }
}
