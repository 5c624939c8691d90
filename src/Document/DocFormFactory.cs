/*
 * Maps a document's file type to a new document form bound to the given control, through one
 * lazily created shared instance.
 */
using JalleRix.DataLayer;
using JalleRix.Common;

namespace JalleRix.MedDoc.Document
{
    /// <summary>
    /// 文档表单工厂
    /// </summary>
    internal class DocFormFactory
    {
        private static DocFormFactory m_instance;

        /// <summary>
        /// 文档表单工厂实例
        /// </summary>
        public static DocFormFactory Instance
        {
            get
            {
                // Created on the first access to Instance and reused after that; the private
                // constructor keeps other code from creating more.
                if (m_instance == null)
                {
                    m_instance = new DocFormFactory();
                }
                return m_instance;
            }
        }

        private DocFormFactory()
        {
        }

        /// <summary>
        /// 按指定病历类型创建病历表单
        /// </summary>
        public IDocumentForm CreateDocForm(MedDocCtrl medDocCtrl, DocumentInfo document)
        {
            // Returns null instead of a form when the control or document is null, when PatientID
            // or VisitID is empty by IsEmptyString, or when FileType matches none of the four
            // handled types. Callers must check for null.
            if (medDocCtrl == null || document == null)
                return null;

            if (GlobalMethods.AppMisc.IsEmptyString(document.PatientID))
                return null;

            if (GlobalMethods.AppMisc.IsEmptyString(document.VisitID))
                return null;

            // The document is used only to choose the form type; the new form is given just the
            // control.
            if (document.FileType == DocumentType.BaodianDocument)
            {
                return new BaodianDocForm(medDocCtrl);
            }
            else if (document.FileType == DocumentType.EMRPadXDocument)
            {
                return new EMRPadXDocForm(medDocCtrl);
            }
            else if (document.FileType == DocumentType.WinWordDocument)
            {
                return new WinWordDocForm(medDocCtrl);
            }
            else if (document.FileType == DocumentType.SyviLorDocument)
            {
                return new SyviLorDocForm(medDocCtrl);
            }

            return null;
        }
    }
}
