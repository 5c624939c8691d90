/*
 * Defines the delegates and argument types editors use to report document edits and style changes
 * at the insertion point. Each argument object holds one value set at construction and exposes it
 * read-only.
 */
using System;

namespace JalleRix.PadWrapper
{
    public delegate void DocumentChangedHandler(object sender, DocumentChangedEventArgs e);
    public delegate void TextStyleChangedHandler(object sender, TextStyleEventArgs e);
    public delegate void ParagraphStyleChangedHandler(object sender, ParagraphStyleEventArgs e);

    /// <summary>
    /// 文档内容改变事件参数
    /// </summary>
    public class DocumentChangedEventArgs : EventArgs
    {
        /// <summary>
        /// `new` hides EventArgs.Empty with a typed instance that reports "not modified".
        /// </summary>
        public static readonly new DocumentChangedEventArgs Empty = new DocumentChangedEventArgs(false);

        private bool m_bIsModified;

        public DocumentChangedEventArgs(bool bIsModified)
        {
            this.m_bIsModified = bIsModified;
        }

        public bool IsModified
        {
            get { return this.m_bIsModified; }
        }
    }

    /// <summary>
    /// 文本样式改变事件参数
    /// </summary>
    public class TextStyleEventArgs : EventArgs
    {
        /// <summary>
        /// This shared instance carries a null TextStyle, so handlers must allow TextStyle to be
        /// null.
        /// </summary>
        public static readonly new TextStyleEventArgs Empty = new TextStyleEventArgs(null);

        private TextStyle m_textStyle;

        public TextStyleEventArgs(TextStyle textStyle)
        {
            this.m_textStyle = textStyle;
        }

        public TextStyle TextStyle
        {
            get { return this.m_textStyle; }
        }
    }

    /// <summary>
    /// 段落样式改变事件参数
    /// </summary>
    public class ParagraphStyleEventArgs : EventArgs
    {
        /// <summary>
        /// This shared instance carries a null ParagraphStyle, so handlers must allow it to be
        /// null.
        /// </summary>
        public static readonly new ParagraphStyleEventArgs Empty = new ParagraphStyleEventArgs(null);

        private ParagraphStyle m_paragraphStyle;

        public ParagraphStyleEventArgs(ParagraphStyle paragraphStyle)
        {
            this.m_paragraphStyle = paragraphStyle;
        }

        public ParagraphStyle ParagraphStyle
        {
            get { return this.m_paragraphStyle; }
        }
    }
}
