/*
 * Declares the contract each document-handler form implements, so callers can create, open, edit,
 * save, print, combine and close medical records without knowing which handler they hold. Most
 * operations report their outcome as a short status code. IsDisposed, ContainsFocus, DockHandler
 * and FormClosed mirror members of a WinForms Form hosted as a DockPanel Suite DockContent.
 */
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

using JalleRix.DataLayer;
using JalleRix.PadWrapper;

namespace JalleRix.MedDoc.Document
{
    /// <summary>
    /// 病历文档表单接口,每种文档处理器对应一个实现
    /// </summary>
    internal interface IDocumentForm
    {
        #region 属性
        /// <summary>
        /// 当前表单显示的病历(合并显示时为主病历)
        /// </summary>
        DocumentInfo Document { get; set; }

        /// <summary>
        /// 文档处理器类型
        /// </summary>
        DocumentType DocumentType { get; }

        /// <summary>
        /// 编辑器控件,已释放时返回null
        /// </summary>
        IMedEditor MedEditor { get; }

        /// <summary>
        /// 文档是否由本地缓存恢复
        /// </summary>
        bool FromCache { get; }

        /// <summary>
        /// 是否需要自动缓存
        /// </summary>
        bool NeedAutoCache { get; }

        /// <summary>
        /// 最近一次修改后是否已缓存
        /// </summary>
        bool DocumentCached { get; set; }

        /// <summary>
        /// 关闭时是否需要提示保存
        /// </summary>
        bool IsNeedSaved { get; }

        /// <summary>
        /// Let callers check a form's lifetime and focus, and dock it, through the interface alone.
        /// </summary>
        bool IsDisposed { get; }
        bool ContainsFocus { get; }
        DockContentHandler DockHandler { get; }
        event FormClosedEventHandler FormClosed;
        #endregion

        #region 方法
        void RefreshFormTitle(string szDocTitle);
        /// <summary>
        /// The three overloads start a new document from a local file, a document type or a
        /// template.
        /// </summary>
        short CreateDocument(string szLocalFile);
        short CreateDocument(DocTypeInfo docTypeInfo);
        short CreateDocument(TempletInfo templetInfo);
        short OpenDocument(DocumentInfo document);
        short SaveDocument();
        short PrintDocument(bool bShowPrintSetting);
        short EditDocument();
        short CancelEdit();
        short CombinDocuments(DocumentInfo[] documents, int nPrintFromIndex, string szDocTitle);
        short ReCombinDocuments();
        short CloseDocument();
        short SaveAsDocument();
        short SaveAsTemplet();
        short DeleteDocument();
        void VerifySignature();
        short ImportSmallTemplet();
        DocumentInfo GetDocInfoAtCaret();
        /// <summary>
        /// The XML is written into the ref argument, and the return value only reports status.
        /// </summary>
        short GetDocumentXml(ref string szDocumentXml);
        #endregion
    }
}
