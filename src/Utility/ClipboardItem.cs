/*
 * A clipboard snapshot that also draws itself as a 64-pixel row in a clipboard window. Create
 * reads the current clipboard once and keeps both what to show and what to paste back. RTF content
 * is kept as RTF, shown as its Unicode text; failing that a bitmap, failing that plain text. The
 * owning patient ID is stored in Tag. Clone builds a new control over the same data objects so the
 * same entry can be shown elsewhere, and setting Selected repaints the row highlighted.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalleRix.MedDoc.Utility
{
    /// <summary>
    /// 剪切板项目:保存一次复制的剪切板数据,并在剪切板窗口中显示其内容
    /// </summary>
    internal class ClipboardItem : Control, ICloneable
    {
        #region 属性
        /// <summary>
        /// 显示内容(文本或图像)
        /// </summary>
        public object DisplayData
        {
            get { return m_DisplayData; }
        }
        private object m_DisplayData;

        /// <summary>
        /// 剪切板数据
        /// </summary>
        public object ClipboardData
        {
            get { return m_ClipboardData; }
        }
        private object m_ClipboardData;

        /// <summary>
        /// 剪切板数据格式(DataFormats.Rtf/Bitmap/Text)
        /// </summary>
        public string DataFormat
        {
            get { return m_szDataFormat; }
        }
        private string m_szDataFormat;

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool Selected
        {
            get { return m_bSelected; }
            set
            {
                m_bSelected = value;
                this.Invalidate();
            }
        }
        private bool m_bSelected = false;
        #endregion

        private ClipboardItem(object displayData, object clipboardData, string szDataFormat, string szPatientID)
        {
            // Custom double-buffered painting; ResizeRedraw repaints the whole row when its width
            // changes.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            m_DisplayData = displayData;
            m_ClipboardData = clipboardData;
            m_szDataFormat = szDataFormat;
            // The patient ID lives in Tag, and Clone reads it back as a string.
            this.Tag = szPatientID;
            this.Dock = DockStyle.Top;
            this.Height = 64;
            this.Cursor = Cursors.Hand;
            this.BackColor = Color.White;
        }

        /// <summary>
        /// 由当前剪切板内容创建项目
        /// </summary>
        /// <param name="szPatientID">复制内容所属病人ID</param>
        /// <returns>剪切板中无文本或图像时返回null</returns>
        public static ClipboardItem Create(string szPatientID)
        {
            try
            {
                IDataObject data = Clipboard.GetDataObject();
                if (data == null)
                    return null;
                // Read up front because it serves as the display text for RTF items and as the
                // data for text-only items.
                string szText = data.GetData(DataFormats.UnicodeText) as string;
                // RTF is checked before bitmap and text, so a copy offering both RTF and text
                // becomes an RTF item that displays the text.
                if (data.GetDataPresent(DataFormats.Rtf))
                    return new ClipboardItem(szText ?? string.Empty, data.GetData(DataFormats.Rtf), DataFormats.Rtf, szPatientID);
                if (data.GetDataPresent(DataFormats.Bitmap))
                {
                    Image image = data.GetData(DataFormats.Bitmap) as Image;
                    // A bitmap format that does not yield an Image gives null, and text is not
                    // tried.
                    return (image == null) ? null : new ClipboardItem(image, image, DataFormats.Bitmap, szPatientID);
                }
                if (!string.IsNullOrEmpty(szText))
                    return new ClipboardItem(szText, szText, DataFormats.Text, szPatientID);
            }
            catch (Exception ex)
            {
                // Clipboard errors are logged and produce the same null result as an empty
                // clipboard.
                JalleRix.Common.LogManager.Instance.WriteLog("ClipboardItem.Create", ex);
            }
            return null;
        }

        public object Clone()
        {
            // The clone gets the same display and data object references as this item.
            return new ClipboardItem(m_DisplayData, m_ClipboardData, m_szDataFormat, this.Tag as string);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle rect = this.ClientRectangle;
            e.Graphics.Clear(m_bSelected ? Color.FromArgb(255, 238, 194) : this.BackColor);
            Rectangle rcContent = Rectangle.Inflate(rect, -4, -4);
            Image image = m_DisplayData as Image;
            if (image != null && image.Width > 0 && image.Height > 0)
            {
                // Fits the image inside the inset rectangle without enlarging it. A 200×100 image
                // in a 292×56 area gives min(1, 1.46, 0.56) = 0.56, so it is drawn at 112×56.
                float fScale = Math.Min(1f, Math.Min((float)rcContent.Width / image.Width, (float)rcContent.Height / image.Height));
                e.Graphics.DrawImage(image, rcContent.X, rcContent.Y, image.Width * fScale, image.Height * fScale);
            }
            else
            {
                // Long text wraps and ends in an ellipsis; NoPrefix keeps '&' literal instead of
                // making it an accelerator.
                TextRenderer.DrawText(e.Graphics, Convert.ToString(m_DisplayData), this.Font, rcContent, this.ForeColor,
                    TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            }
            ControlPaint.DrawBorder(e.Graphics, rect, Color.Silver, ButtonBorderStyle.Dotted);
        }
    }
}
