/*
 * Hosts one editor control as a docked document tab and drives the life cycle of a medical
 * document through it. A document can be created from a system template, a user template or a
 * local cache file, or opened from the server. It can then be edited, saved back through
 * DataAccess, printed, exported, deleted, or shown together with other documents as one combined
 * read-only view. The m_document metadata is the shared state: its DocState decides the tab title,
 * whether saving writes anything, and whether a server lock is taken or released. Locking is done
 * by writing status records: EditDocument and CheckOpenCacheDoc write "1", UnlockDocument writes
 * "0", DeleteDocument writes "2". Most steps report to the owning MedDocCtrl through its On…
 * methods so that it can refresh titles and trees.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using JalleRix.DataLayer;
using JalleRix.Common;
using JalleRix.CtrlsLib;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Dialogs;
using JalleRix.MedDoc.DockForms;
using JalleRix.MedDoc.SysCache;
using JalleRix.PadWrapper;
using JalleRix.PadWrapper.SyviLor;

#endregion

namespace JalleRix.MedDoc.Document
{
    /// <summary>
    /// 醒目编辑器病历文档
    /// </summary>
    internal class SyviLorDocForm : DockContentBase, IDocumentForm
    {
        /// <summary>
        /// Holds the designer components created in InitializeComponent; Dispose releases them
        /// before the base form is disposed.
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// The editor control that renders and edits the document content. Every create, open,
        /// save, print and combine operation is passed on to it.
        /// </summary>
        private SyviLorCtrl medEditor1;
        /// <summary>
        /// Metadata of the document in the tab. Its DocState (Nothing, New, Edit, Mender, ReadOnly)
        /// and IsCombinDoc flag decide the title suffixes, saving and locking. It is set through
        /// the Document setter, OpenDocument or ReCombinDocuments, and CloseDocument clears it.
        /// </summary>
        private DocumentInfo m_document = null;
        /// <summary>
        /// The list shown as a combined view. GetDocInfoAtCaret uses it to map the caret back to
        /// one document, and ReCombinDocuments refreshes it with the latest versions.
        /// </summary>
        private DocumentInfo[] m_documents;
        /// <summary>
        /// True only while the loaded content came from a local cache file. CreateDocument(string)
        /// sets it, and so does CheckOpenCacheDoc after the user accepts the cache. Template
        /// creation and a successful save set it back to false.
        /// </summary>
        private bool m_bFromCache = false;
        /// <summary>
        /// Every editor change clears this flag; only outside code sets it to true, through the
        /// DocumentCached setter.
        /// </summary>
        private bool m_bDocumentCached = false;
        /// <summary>
        /// Index in the combined list from which documents are treated as printable. It is stored
        /// so that ReCombinDocuments can merge again with the same value.
        /// </summary>
        private int m_nPrintFromIndex = 0;
        /// <summary>
        /// The last editor IsModified value the change handler acted on. Comparing against it means
        /// the title is rebuilt only when the flag flips, not on every keystroke.
        /// </summary>
        private bool m_bDocIsModified = false;
        /// <summary>
        /// Nothing in this class changes this field, so NeedAutoCache always reports true.
        /// </summary>
        private bool m_bNeedAutoCache = true;

        /// <summary>
        /// The base class keeps medDocCtrl as this.MedDocCtrl. Almost every operation below needs
        /// it: to close the tab, raise state events or show the context menu. Most methods return
        /// early when it is null or disposed.
        /// </summary>
        public SyviLorDocForm(MedDocCtrl medDocCtrl)
            : base(medDocCtrl)
        {
            // Must run before the next lines, because it creates medEditor1, which is then
            // configured and subscribed to.
            this.InitializeComponent();

            // Limits docking to the document area, so the form can only appear as a tab and never
            // as a side tool pane.
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.Document;
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Document;
            this.medEditor1.BackColor = SystemColors.AppWorkspace;

            // DocumentChanged keeps the title asterisk and the cached flag current.
            // CustomPopupMenu replaces the editor's own right-click menu with the one owned by
            // MedDocCtrl.
            this.medEditor1.DocumentChanged +=
                new DocumentChangedHandler(medEditor1_DocumentChanged);
            this.medEditor1.CustomPopupMenu +=
                new EventHandler(medEditor1_CustomPopupMenu);
        }

        #region IDocumentForm 属性

        /// <summary>
        /// The setter only stores the value. A caller must assign a document with a non-empty DocID
        /// before any CreateDocument overload, or the private CreateDocument returns FAIL.
        /// </summary>
        public DocumentInfo Document
        {
            get { return m_document; }
            set { m_document = value; }
        }

        /// <summary>
        /// Read-only to callers. Only CombinDocuments, ReCombinDocuments and CloseDocument replace
        /// it.
        /// </summary>
        public DocumentInfo[] Documents
        {
            get { return m_documents; }
        }

        public DocumentType DocumentType
        {
            get { return DocumentType.SyviLorDocument; }
        }

        /// <summary>
        /// Returns null once the editor is missing or disposed, so callers such as IsNeedSaved
        /// treat a torn-down form as having nothing to save.
        /// </summary>
        public IMedEditor MedEditor
        {
            get
            {
                if (medEditor1 == null || medEditor1.IsDisposed)
                {
                    return null;
                }
                return medEditor1;
            }
        }

        public bool FromCache
        {
            get { return m_bFromCache; }
        }

        public bool NeedAutoCache
        {
            get { return m_bNeedAutoCache; }
        }

        /// <summary>
        /// Outside code can mark the content as cached. The DocumentChanged handler resets the flag
        /// on the next edit, so a later edit shows up again as uncached.
        /// </summary>
        public bool DocumentCached
        {
            get { return m_bDocumentCached; }
            set { m_bDocumentCached = value; }
        }

        /// <summary>
        /// True only when all of these hold: the editor has unsaved changes, a patient and a visit
        /// are selected, the document exists and is editable (neither Nothing nor ReadOnly), it is
        /// not a combined view, and it belongs to the selected patient and visit.
        /// </summary>
        public bool IsNeedSaved
        {
            get
            {
                if (this.MedEditor == null || !this.MedEditor.IsModified)
                {
                    return false;
                }

                PatientInfo patient = SystemParam.Instance.PatientInfo;
                VisitInfo visit = SystemParam.Instance.VisitInfo;
                if (patient == null || visit == null)
                {
                    return false;
                }

                if (m_document == null)
                {
                    return false;
                }

                if (m_document.DocState == DocumentState.Nothing)
                {
                    return false;
                }

                if (m_document.DocState == DocumentState.ReadOnly)
                {
                    return false;
                }

                if (m_document.IsCombinDoc)
                {
                    return false;
                }

                // Both IDs must match. For example, a modified document from patient A's earlier
                // visit returns false while patient A's current visit is selected, so it is not
                // offered for saving.
                return (m_document.PatientID == patient.ID &&
                    m_document.VisitID == visit.ID);
            }
        }

        #endregion

        #region IDocumentForm 方法

        /// <summary>
        /// Applies the system's default font name, size and line spacing, and the element tag
        /// color, to the editor when the form is first shown.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            string fontname = SystemParam.Instance.SystemOption.DefaultFontName;
            float fontsize = SystemParam.Instance.SystemOption.DefaultFontSize;
            int linespace = SystemParam.Instance.SystemOption.DefaultLineSpace;
            medEditor1.SetDefaultFont(fontname, fontsize, linespace);
            medEditor1.ElementTagColor = SystemParam.Instance.ElementTagColor;
        }

        /// <summary>
        /// Passes focus straight to the editor, so keyboard input goes into the document and not to
        /// the empty form.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (medEditor1 != null && !medEditor1.IsDisposed)
            {
                medEditor1.Focus();
            }
        }

        /// <summary>
        /// Closing goes through MedDocCtrl.CloseDocument. Any non-zero result sets e.Cancel, so the
        /// form stays open. A wait cursor is shown on MedDocCtrl for the duration of the call.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);

            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
            short result = this.MedDocCtrl.CloseDocument(this, true, false);
            e.Cancel = !(result == 0);
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Title-change notifications reach every open document form. Only the form whose DocID
        /// equals e.CurrDocID updates its metadata and rebuilds its tab title; all others return at
        /// the DocID check.
        /// </summary>
        protected override void OnDocTitleModified(DocTitleModifiedEventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            if (m_document == null)
            {
                return;
            }

            if (!m_document.DocID.Equals(e.CurrDocID))
            {
                return;
            }

            m_document.ModifyDocumentTitle(e.DocTitle);
            RefreshFormTitle(null);
        }

        /// <summary>
        /// When this form becomes the active document, focus moves into the editor. An inactive or
        /// disposed form ignores the notification.
        /// </summary>
        protected override void OnActiveDocumentChanged()
        {
            if (this.IsDisposed || !this.IsActivated)
            {
                return;
            }

            if (medEditor1 != null && !medEditor1.IsDisposed)
            {
                medEditor1.Focus();
            }
        }

        /// <summary>
        /// Resets the remembered modified flag to false so that the next editor change is compared
        /// against a clean state. The title is refreshed only when this form is the active
        /// document.
        /// </summary>
        protected override void OnDocumentStateChanged()
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            m_bDocIsModified = false;
            if (this.MedDocCtrl.ActiveDocument == this)
            {
                RefreshFormTitle(null);
            }
        }

        /// <summary>
        /// Builds the tab text in two steps. The base title is the argument when it is not empty,
        /// otherwise the document title, otherwise a placeholder. Suffixes are then added by state.
        /// Example: an editable combined New document titled "X" with unsaved edits gives "X(合并)(新)
        /// *". A read-only single document gives "X(浏览)".
        /// </summary>
        public void RefreshFormTitle(string szDocTitle)
        {
            string sztmpTitle = szDocTitle;
            if (!GlobalMethods.AppMisc.IsEmptyString(sztmpTitle))
            {
                sztmpTitle = szDocTitle;
            }
            else
            {
                if (m_document == null)
                {
                    sztmpTitle = "无主题";
                }
                else
                {
                    sztmpTitle = m_document.DocTitle;
                }
            }

            // A null document falls into this branch, so the else branch below can always
            // dereference m_document.
            if (m_document == null ||
                m_document.DocState == DocumentState.Nothing ||
                m_document.DocState == DocumentState.ReadOnly)
            {
                if (m_document == null || !m_document.IsCombinDoc)
                {
                    sztmpTitle = sztmpTitle + "(浏览)";
                }
                else
                {
                    sztmpTitle = sztmpTitle + "(合并,浏览)";
                }
            }
            else
            {
                if (m_document != null && m_document.IsCombinDoc)
                {
                    sztmpTitle = sztmpTitle + "(合并)";
                }

                if (m_document.DocState == DocumentState.New)
                {
                    sztmpTitle = sztmpTitle + "(新)";
                }

                // The unsaved-changes asterisk appears only in editable states; a read-only tab
                // never shows it, even if the editor flag is set.
                if (medEditor1.IsModified)
                {
                    sztmpTitle = sztmpTitle + " *";
                }
            }
            this.TabText = sztmpTitle;

            // The subhead shows the creator and the display time in "yyyy-M-d HH:mm" form. Without
            // metadata it shows a message that editing is not possible.
            if (m_document == null)
            {
                this.TabSubhead = "文档信息缺失,无法编辑";
            }
            else
            {
                this.TabSubhead = string.Format("{0} {1}",
                    m_document.CreatorName,
                    m_document.GetUIDisplayTime().ToString("yyyy-M-d HH:mm"));
            }
        }

        /// <summary>
        /// An empty path returns 2 and changes nothing. The cache flag is set before the file is
        /// read, so it stays true even when the read fails and 1 is returned.
        /// </summary>
        public short CreateDocument(string szLocalFile)
        {
            if (GlobalMethods.AppMisc.IsEmptyString(szLocalFile))
            {
                return 2;
            }
            m_bFromCache = true;
            byte[] byteSmdfData = null;
            if (!GlobalMethods.IO.GetFileBytes(szLocalFile, ref byteSmdfData))
            {
                GlobalMethods.MessageBox.Show("无法从本地缓存文件创建文档!文件读取失败!");
                return 1;
            }

            return CreateDocument(byteSmdfData);
        }

        /// <summary>
        /// 创建新的病历文档
        ///
        /// 创建方法:
        /// 1.使用病历类型的缺省模板(已经过授权的模板)
        /// 2.使用指定的个人模板(未经过授权的模板，须验证授权后，使用)
        /// 3.使用从本地缓存的病历模板(未经过授权的模板,须验证授权后使用)
        /// </summary>
        /// <param name="docTypeInfo">当前病历文档的类型</param>
        /// <returns>返回状态码,0为成功,非0失败</returns>
        public short CreateDocument(DocTypeInfo docTypeInfo)
        {
            // Creating from a template means the content does not come from a cache file, so the
            // flag is cleared even if creation then fails.
            m_bFromCache = false;
            if (docTypeInfo == null ||
                GlobalMethods.AppMisc.IsEmptyString(docTypeInfo.DocTypeID))
            {
                return 1;
            }

            string szDocType = docTypeInfo.DocTypeID;
            byte[] byteSmdfData = null;
            // The templet cache fills the byte array. Its failure code is shown with a message and
            // passed back to the caller unchanged.
            short nResult = TempletCache.Instance.GetSystemTemplet(
                docTypeInfo, ref byteSmdfData);
            if (nResult != ResultCode.SUCCESS)
            {
                GlobalMethods.MessageBox.Show(
                    "无法从缺省模板创建文档!模板文件下载失败!");
                return nResult;
            }

            return CreateDocument(byteSmdfData);
        }

        /// <summary>
        /// Same flow as the DocTypeInfo overload, but it loads a user templet and names that
        /// templet in the failure message.
        /// </summary>
        public short CreateDocument(TempletInfo templetInfo)
        {
            m_bFromCache = false;
            if (templetInfo == null ||
                GlobalMethods.AppMisc.IsEmptyString(templetInfo.TempletID))
            {
                return 1;
            }

            byte[] byteSmdfData = null;
            short nResult = TempletCache.Instance.GetUserTemplet(
                templetInfo, ref byteSmdfData);
            if (nResult != ResultCode.SUCCESS)
            {
                GlobalMethods.MessageBox.Show(string.Format(
                    "无法从“{0}”模板创建文档!模板文件下载失败!",
                    templetInfo.TempletName));
                return nResult;
            }

            return CreateDocument(byteSmdfData);
        }

        /// <summary>
        /// 创建新文档
        /// </summary>
        /// <param name="byteSmdfData"></param>
        /// <returns></returns>
        private short CreateDocument(byte[] byteSmdfData)
        {
            // Common final step of all three public CreateDocument overloads. It requires metadata
            // with a DocID and a live MedDocCtrl, and returns FAIL with no message when either is
            // missing. It then loads the template bytes into the editor as a new document and
            // shows a message only if the editor rejects them.
            if (m_document == null ||
                GlobalMethods.AppMisc.IsEmptyString(m_document.DocID))
            {
                return ResultCode.FAIL;
            }

            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return ResultCode.FAIL;
            }

            //创建显示文档
            short nResult = medEditor1.CreateDocument(byteSmdfData);
            if (nResult != ResultCode.SUCCESS)
            {
                GlobalMethods.MessageBox.Show("无法创建文档!文档模板数据加载失败!");
            }
            return nResult;
        }

        /// <summary>
        /// 打开文档
        ///
        /// 打开方式(均为只读文档以及有权修订的文档):
        /// 1.下载给定病历文档后,执行打开
        /// </summary>
        /// <param name="document">文档信息</param>
        /// <returns>返回状态码,0为成功,非0失败</returns>
        public short OpenDocument(DocumentInfo document)
        {
            // The field is assigned before validation, so even a null or invalid argument replaces
            // the metadata held by this form.
            m_document = document;

            if (document == null ||
                GlobalMethods.AppMisc.IsEmptyString(document.DocID))
            {
                GlobalMethods.MessageBox.Show("无法打开文档!文档信息非法!");
                return ResultCode.FAIL;
            }

            //获取文档数据
            byte[] byteSmdfData = null;
            // Downloads the stored document bytes by DocID. On failure the download result code is
            // returned after a message.
            short nResult = DataAccess.GetDocByID(document.DocID, ref byteSmdfData);
            if (nResult != ResultCode.SUCCESS)
            {
                GlobalMethods.MessageBox.Show("无法打开文档!文档数据下载失败!");
                return nResult;
            }

            UserInfo user = SystemParam.Instance.UserInfo;
            PatientInfo patient = SystemParam.Instance.PatientInfo;
            VisitInfo visit = SystemParam.Instance.VisitInfo;
            bool bEditTrace = false;
            // Revision tracing is on only when the system option is enabled and the current user
            // is not the last modifier. Example: with the option on, user U1 opening a document
            // last changed by U2 gets tracing; U1 opening their own document does not.
            if (user.ID != document.ModifierID &&
                SystemParam.Instance.SystemOption.EditTraceEnabled)
            {
                bEditTrace = true;
            }

            //打开新文档
            nResult = medEditor1.OpenDocument(byteSmdfData, bEditTrace);
            if (nResult != ResultCode.SUCCESS)
            {
                GlobalMethods.MessageBox.Show("无法打开文档!文档数据加载失败!");
            }
            return nResult;
        }

        /// <summary>
        /// 保存病历文档
        ///
        /// 保存步骤:
        /// 1.停止编辑
        /// 2.增加保存记录
        /// 3.保存文档
        /// 4.设定编辑窗口为只读(合并文档不设定)
        /// 5.刷新窗口标题
        /// 6.刷新导航链接
        /// </summary>
        /// <returns></returns>
        public short SaveDocument()
        {
            //如果当前文档不可编辑,直接提示保存成功
            if (m_document == null || m_document.DocState == DocumentState.Nothing ||
                m_document.DocState == DocumentState.ReadOnly)
            {
                // Non-editable documents (no metadata, Nothing or ReadOnly) and a missing
                // MedDocCtrl return SUCCESS without writing anything, so callers cannot tell a
                // skipped save from a real one by the result code.
                return ResultCode.SUCCESS;
            }

            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return ResultCode.SUCCESS;
            }

            //读取文档类型结构
            DocTypeInfo docTypeInfo = null;
            // The doc type lookup serves here only as an existence check. Its return code is
            // ignored, and only a null result stops the save.
            DocTypeCache.Instance.GetDocTypeInfo(m_document.DocTypeID, ref docTypeInfo);
            if (docTypeInfo == null)
            {
                GlobalMethods.MessageBox.Show(
                    "无法保存病历文档,未查询到病历类型信息!");
                return ResultCode.FAIL;
            }

            //设定编辑器为更改状态,保证一定会生成文档
            if (!medEditor1.IsModified)
            {
                medEditor1.IsModified = true;
            }

            //生成文档文件
            byte[] smdfData = null;
            short nResult = medEditor1.SaveDocument(true, true, ref smdfData);

            //生成失败则暂存数据
            if (nResult != ResultCode.SUCCESS)
            {
                // When the editor cannot produce data, all open documents are cached locally
                // through DocumentCache before returning. A result of 2 skips the message; any
                // other code shows it. The code is returned unchanged.
                DocumentCache.Instance.CacheDocuments();
                if (nResult != 2)
                {
                    GlobalMethods.MessageBox.Show(
                        "文档生成失败,已暂存到本地,请重启编辑器后重试!");
                }
                return nResult;
            }

            //修改数据库
            DocumentState curDocState = m_document.DocState;
            MedDocInfo document = m_document.ToDocInfo();
            // The state captured before saving picks the database call. New inserts through
            // SaveDoc. Edit updates the row keyed by the current DocID. Any other editable state,
            // which includes Mender, updates the row keyed by GetPrevVersionID().
            if (curDocState == DocumentState.New)
            {
                nResult = DataAccess.SaveDoc(document, smdfData);
            }
            else if (curDocState == DocumentState.Edit)
            {
                nResult = DataAccess.UpdateDoc(m_document.DocID, document,
                    smdfData);
            }
            else
            {
                nResult = DataAccess.UpdateDoc(
                    m_document.GetPrevVersionID(),
                    document, smdfData);
            }

            //设定只读
            if (nResult != ResultCode.SUCCESS)
            {
                // A database failure also caches all documents locally, and in that case the
                // editor stays editable.
                DocumentCache.Instance.CacheDocuments();
                GlobalMethods.MessageBox.Show(
                    "文档保存失败,已自动暂存到本地,请重启编辑器后重试!");
                return nResult;
            }

            // Once the server holds the content, it no longer counts as coming from the cache.
            m_bFromCache = false;
            // After a successful save the view becomes read-only: single documents through
            // SetReadonlyState, combined ones through ReviseCombinDoc(true, false). A failure at
            // this step only shows a message, and the method still returns SUCCESS.
            if (!m_document.IsCombinDoc)
            {
                nResult = medEditor1.SetReadonlyState(true);
            }
            else
            {
                nResult = medEditor1.ReviseCombinDoc(true, false);
            }
            if (nResult != ResultCode.SUCCESS)
            {
                GlobalMethods.MessageBox.Show(
                    "文档保存成功!但无法将病历切换为只读状态!");
            }

            //更新窗口标题以及树节点状态
            m_document.HandleDocumentSaved();
            this.MedDocCtrl.OnDocStateChanged(EventArgs.Empty);

            //发送保存事件
            UserInfo user = SystemParam.Instance.UserInfo;
            // Uses curDocState captured before HandleDocumentSaved ran, not m_document.DocState. A
            // New document raises OnDocSaved; Edit and Mender raise OnDocUpdated with the ID of
            // the version that was replaced.
            if (curDocState == DocumentState.New)
            {
                this.MedDocCtrl.OnDocSaved(DocSavedEventArgs.Create(
                    m_document, user, string.Empty));
            }
            else
            {
                string szPrevDocID = string.Empty;
                // For Mender the replaced version is the previous version ID; for Edit it is the
                // current DocID. This matches the key used for UpdateDoc above.
                if (curDocState == DocumentState.Mender)
                {
                    szPrevDocID = m_document.GetPrevVersionID();
                }
                else
                {
                    szPrevDocID = m_document.DocID;
                }

                this.MedDocCtrl.OnDocUpdated(DocUpdatedEventArgs.Create(
                    m_document, user, szPrevDocID, string.Empty));
            }
            return ResultCode.SUCCESS;
        }

        /// <summary>
        /// 打印文档
        /// </summary>
        /// <param name="bShowPrintSetting"></param>
        /// <returns></returns>
        public short PrintDocument(bool bShowPrintSetting)
        {
            // The paper record is looked up from the editor's page width and height. When none
            // matches, an empty record is used, and its printer falls back to the system default
            // printer.
            float pageWidth = medEditor1.PageSettings.Width;
            float pageHeight = medEditor1.PageSettings.Height;
            PaperInfo paperInfo =
                PaperHelper.Instance.GetPaperInfo(pageWidth, pageHeight);
            if (paperInfo == null)
            {
                paperInfo = new PaperInfo();
            }

            string szSysDefPrinter = GlobalMethods.Win32.GetSysDefaultPrinter();

            if (GlobalMethods.AppMisc.IsEmptyString(paperInfo.Printer))
            {
                paperInfo.Printer = szSysDefPrinter;
            }

            PrintSettings printSettings = null;
            if (bShowPrintSetting)
            {
                // A cancelled print dialog returns 2 before anything is printed. Without the
                // dialog, printSettings stays null and is passed to the editor as null.
                printSettings = medEditor1.ShowPrintSettingsDialog(paperInfo.Printer);
                if (printSettings == null)
                {
                    return 2;
                }

                // Repaints the form after the dialog closes and before printing begins.
                this.Update();
                paperInfo.Printer = printSettings.PrinterName;
            }

            // The system default printer is switched to the chosen printer only for the duration
            // of the print call, then set back. Example: default P1 and chosen P2 means P2 is the
            // default during PrintDocument and P1 again afterwards. If both are the same, neither
            // call happens.
            if (!GlobalMethods.AppMisc.IsEmptyString(paperInfo.Printer) &&
                paperInfo.Printer != szSysDefPrinter)
            {
                GlobalMethods.Win32.SetSysDefaultPrinter(paperInfo.Printer);
            }

            medEditor1.PrintDocument(printSettings);

            if (!GlobalMethods.AppMisc.IsEmptyString(paperInfo.Printer) &&
                paperInfo.Printer != szSysDefPrinter)
            {
                GlobalMethods.Win32.SetSysDefaultPrinter(szSysDefPrinter);
            }

            return ResultCode.SUCCESS;
        }

        /// <summary>
        /// 修请病历文档
        ///
        /// 修订步骤:
        /// 1.检查用户修订权限
        /// 2.设置文档状态
        /// 3.打开修订版本文档
        /// 4.设置文档状态
        /// </summary>
        /// <returns></returns>
        public short EditDocument()
        {
            // Returns 1 when there is no document or its state is Nothing, and FAIL when
            // MedDocCtrl is gone, before any permission check or server call.
            if (m_document == null || m_document.DocState == DocumentState.Nothing)
            {
                return 1;
            }

            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return ResultCode.FAIL;
            }

            UserInfo user = SystemParam.Instance.UserInfo;
            PatientInfo patient = SystemParam.Instance.PatientInfo;
            VisitInfo visit = SystemParam.Instance.VisitInfo;

            //检查文档修订权限
            DocTypeInfo docTypeInfo = null;
            short nResult = DocTypeCache.Instance.GetDocTypeInfo(
                m_document.DocTypeID, ref docTypeInfo);
            if (nResult != ResultCode.SUCCESS || docTypeInfo == null)
            {
                GlobalMethods.MessageBox.Show(
                    "查询当前文档的类型信息失败!无法修订当前文档!");
                return nResult;
            }

            string szDocRight = UserInfo.GetDocRight(user);
            string szApplyEvn = VisitInfo.GetVisitTypeStr(visit);
            // Revision is allowed only when the doc type's DocRight equals the user's right string
            // and its ApplyEvn equals the visit type string. A null value on the doc type side
            // always blocks.
            if (docTypeInfo.DocRight == null ||
                docTypeInfo.DocRight != szDocRight ||
                docTypeInfo.ApplyEvn == null ||
                docTypeInfo.ApplyEvn != szApplyEvn)
            {
                GlobalMethods.MessageBox.Show(
                    "您没有权限修订此文档!", MessageBoxIcon.Exclamation);
                return ResultCode.FAIL;
            }

            // nResult starts at 2 so that combined documents skip the cache check and go on. For
            // single documents, CheckOpenCacheDoc returns 2 when there is no cache or the user
            // declines it. Any other result ends EditDocument here: success means the cached copy
            // is already open and locked, and FAIL is returned as is, which includes a document
            // that is not in ReadOnly state.
            nResult = 2;
            if (!m_document.IsCombinDoc)
            {
                nResult = CheckOpenCacheDoc();
            }
            if (nResult != 2)
            {
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                return nResult;
            }

            //设定文档状态为锁定状态
            DocStatusInfo statusInfo = new DocStatusInfo();
            statusInfo.DocID = m_document.DocID;
            statusInfo.DocStatus = "1";
            statusInfo.OperatorID = user.ID;
            statusInfo.OperatorName = user.Name;
            statusInfo.OperateTime = SysTimeHelper.Instance.Now;

            nResult = DataAccess.SetDocStatusInfo(ref statusInfo);
            if (nResult != ResultCode.SUCCESS)
            {
                string szMsg = statusInfo.StatusDesc;
                if (GlobalMethods.AppMisc.IsEmptyString(szMsg))
                {
                    szMsg = "文档锁定失败!无法让您修订,请稍候重试!";
                }
                GlobalMethods.MessageBox.Show(szMsg, MessageBoxIcon.Error);
                return nResult;
            }
            else if (!GlobalMethods.AppMisc.IsEmptyString(statusInfo.StatusDesc))
            {
                GlobalMethods.MessageBox.Show(statusInfo.StatusDesc,
                    MessageBoxIcon.Exclamation);
            }

            //设定修订状态
            bool bEditTrace = false;
            string szDocID = m_document.DocID;
            string szCurDocID = m_document.DocID;
            // Same tracing rule as OpenDocument, except that ModifierID is trimmed before it is
            // compared with the user ID.
            if (SystemParam.Instance.SystemOption.EditTraceEnabled &&
                m_document.ModifierID.Trim() != user.ID)
            {
                bEditTrace = true;
            }

            if (m_document.ModifierID.Trim() != user.ID)
            {
                szDocID = m_document.GetNextVersionID();
            }

            // Combined views are made editable through ReviseCombinDoc(false, false); single
            // documents through ReviseDocument with the trace flag.
            if (m_document.IsCombinDoc)
            {
                nResult = medEditor1.ReviseCombinDoc(false, false);
            }
            else
            {
                nResult = medEditor1.ReviseDocument(bEditTrace);
            }
            // If the editor cannot switch to editable, the lock is rolled back by writing status
            // "0". The result of the rollback is ignored.
            if (nResult != ResultCode.SUCCESS)
            {
                statusInfo.DocStatus = "0";
                DataAccess.SetDocStatusInfo(ref statusInfo);
                GlobalMethods.MessageBox.Show("无法切换文档状态为可编辑!请稍后重试!");

                return nResult;
            }

            //更新窗口标题以及树节点状态
            m_document.HandleDocumentEdit(user);
            this.MedDocCtrl.OnDocStateChanged(EventArgs.Empty);

            return ResultCode.SUCCESS;
        }

        /// <summary>
        /// 取消修订
        ///
        /// 取消修订步骤:
        /// 1.解除文档锁定
        /// 2.解决文档显示只读
        /// 3.切换窗口标题
        /// 4.刷新导航连接
        /// </summary>
        /// <returns></returns>
        public short CancelEdit()
        {
            // A missing MedDocCtrl returns FAIL, a missing document or state Nothing returns 1,
            // and a ReadOnly document is already cancelled and returns SUCCESS.
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return ResultCode.FAIL;
            }
            if (m_document == null || m_document.DocState == DocumentState.Nothing)
            {
                return 1;
            }

            if (m_document.DocState == DocumentState.ReadOnly)
            {
                return ResultCode.SUCCESS;
            }

            string szPrevDocID = string.Empty;
            // The version to go back to is the current DocID in Edit state. In every other
            // editable state it is GetPrevVersionID().
            if (m_document.DocState == DocumentState.Edit)
            {
                szPrevDocID = m_document.DocID;
            }
            else
            {
                szPrevDocID = m_document.GetPrevVersionID();
            }

            //下载基本信息
            MedDocInfo document = null;
            // Downloads only the base info of that version. Its failure is reported as FAIL, not
            // as the download's own code.
            short nResult = DataAccess.GetDocInfo(szPrevDocID, false, ref document);
            if (nResult != ResultCode.SUCCESS)
            {
                GlobalMethods.MessageBox.Show("文档基本信息下载失败!");
                return ResultCode.FAIL;
            }

            // A combined view is reset in place: the lock is released, the modified flag is
            // cleared, and the metadata is reinitialized from the downloaded info. A single
            // document is closed through MedDocCtrl and reopened from the server as that earlier
            // version, so unsaved edits are discarded.
            if (m_document.IsCombinDoc)
            {
                UnlockDocument();

                string szCurDocID = m_document.DocID;
                medEditor1.IsModified = false;
                m_document.ReInitialize(document, true);
            }
            else
            {
                nResult = this.MedDocCtrl.CloseDocument(this, true, false);
                if (nResult != ResultCode.SUCCESS)
                {
                    return nResult;
                }
                nResult = OpenDocument(DocumentInfo.Create(document, false));
                if (nResult != ResultCode.SUCCESS)
                {
                    return nResult;
                }
            }

            // Whichever branch ran, the editor ends read-only before MedDocCtrl is told that the
            // state changed.
            medEditor1.Readonly = true;

            this.MedDocCtrl.OnDocStateChanged(EventArgs.Empty);
            return ResultCode.SUCCESS;
        }

        /// <summary>
        /// 取消编辑的时候，解除锁定
        /// </summary>
        /// <returns></returns>
        private short UnlockDocument()
        {
            // Called from CancelEdit and CloseDocument, both of which ignore its result.
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return ResultCode.FAIL;
            }

            //解除文档锁定
            UserInfo user = SystemParam.Instance.UserInfo;
            // States Nothing, New and ReadOnly, and a missing user or document, are treated as
            // holding no server lock, and return SUCCESS without a call.
            if (user == null || m_document == null ||
                m_document.DocState == DocumentState.Nothing ||
                m_document.DocState == DocumentState.New ||
                m_document.DocState == DocumentState.ReadOnly)
            {
                return ResultCode.SUCCESS;
            }

            DocStatusInfo statusInfo = new DocStatusInfo();
            // In Mender state the record written is the previous version ID; otherwise it is the
            // current DocID.
            if (m_document.DocState == DocumentState.Mender)
            {
                statusInfo.DocID = m_document.GetPrevVersionID();
            }
            else
            {
                statusInfo.DocID = m_document.DocID;
            }
            statusInfo.DocStatus = "0";
            statusInfo.OperatorID = user.ID;
            statusInfo.OperatorName = user.Name;
            statusInfo.OperateTime = SysTimeHelper.Instance.Now;

            short nResult = DataAccess.SetDocStatusInfo(ref statusInfo);
            // A failure shows the server's StatusDesc inside the message and returns the code; no
            // retry is made.
            if (nResult != ResultCode.SUCCESS)
            {
                string szError = string.Format("无法解除文档的锁定状态!{0}!",
                    statusInfo.StatusDesc);
                GlobalMethods.MessageBox.Show(szError, MessageBoxIcon.Exclamation);
            }

            return nResult;
        }

        /// <summary>
        /// 检查，并打开缓存的可编辑副本
        /// </summary>
        /// <returns></returns>
        private short CheckOpenCacheDoc()
        {
            // The cache flag is cleared first and set again only after the user accepts the cached
            // copy. Only a ReadOnly document is checked; any other state returns FAIL.
            m_bFromCache = false;
            if (m_document == null ||
                m_document.DocState != DocumentState.ReadOnly)
            {
                return ResultCode.FAIL;
            }
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return ResultCode.FAIL;
            }

            UserInfo user = SystemParam.Instance.UserInfo;

            //检查本地缓存
            DateTime cacheTime = DateTime.Now;
            string szLocalFile = string.Empty;
            // Any result other than SUCCESS from the cache lookup means there is no usable cache,
            // and the method returns 2 so that EditDocument goes on with the normal lock path.
            short nResult = DocumentCache.Instance.HasDocumentCache(
                m_document.DocID, ref cacheTime, ref szLocalFile);
            if (nResult != ResultCode.SUCCESS)
            {
                return 2;
            }

            // The prompt shows when the unsaved copy was cached, in "M月d日H点mm分" form. Answering No
            // returns 2, which EditDocument treats the same as having no cache.
            string szMessage = string.Format(
                "您在{0}修改过该病历,但未保存,是否在此基础上继续修改？",
                cacheTime.ToString("M月d日H点mm分"));
            DialogResult dlgResult = GlobalMethods.MessageBox.Show(szMessage,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dlgResult == DialogResult.No)
            {
                return 2;
            }

            //读取文档文件内容
            m_bFromCache = true;
            byte[] byteSmdfData = null;
            if (!GlobalMethods.IO.GetFileBytes(szLocalFile, ref byteSmdfData))
            {
                GlobalMethods.MessageBox.Show("无法使用本地缓存!缓存文件内容读取失败!");
                return ResultCode.FAIL;
            }

            //打开修订缓存文件
            bool bEditTrace = false;
            string szDocID = m_document.DocID;
            // Same tracing rule as EditDocument: the option is on and the trimmed ModifierID
            // differs from the user.
            if (SystemParam.Instance.SystemOption.EditTraceEnabled &&
                m_document.ModifierID.Trim() != user.ID)
            {
                bEditTrace = true;
            }

            if (m_document.ModifierID.Trim() != user.ID)
            {
                szDocID = m_document.GetNextVersionID();
            }

            // The cached content is loaded into the editor before the lock is requested. If
            // locking then fails, the cached content stays loaded while the document state is
            // unchanged.
            nResult = medEditor1.OpenDocument(byteSmdfData, bEditTrace);
            if (nResult != ResultCode.SUCCESS)
            {
                GlobalMethods.MessageBox.Show("无法使用本地缓存!缓存文件打开失败!");
                return ResultCode.FAIL;
            }

            //设定文档状态为锁定状态
            DocStatusInfo statusInfo = new DocStatusInfo();
            statusInfo.DocID = m_document.DocID;
            statusInfo.DocStatus = "1";
            statusInfo.OperatorID = user.ID;
            statusInfo.OperatorName = user.Name;
            statusInfo.OperateTime = SysTimeHelper.Instance.Now;

            // Writes lock status "1" for the current DocID, the same record EditDocument writes.
            nResult = DataAccess.SetDocStatusInfo(ref statusInfo);
            if (nResult != ResultCode.SUCCESS)
            {
                szMessage = statusInfo.StatusDesc;
                if (GlobalMethods.AppMisc.IsEmptyString(szMessage))
                {
                    szMessage = "文档锁定失败!无法让您修订,请稍候重试!";
                }
                GlobalMethods.MessageBox.Show(szMessage, MessageBoxIcon.Exclamation);
                return nResult;
            }

            //解除文档只读
            nResult = medEditor1.SetReadonlyState(false);
            // If the editor cannot leave read-only, the lock is rolled back with status "0" and
            // the editor's code is returned.
            if (nResult != ResultCode.SUCCESS)
            {
                statusInfo.DocStatus = "0";
                DataAccess.SetDocStatusInfo(ref statusInfo);

                GlobalMethods.MessageBox.Show("无法取消当前文档的只读状态!");
                return nResult;
            }

            //更新窗口标题以及树节点状态
            m_document.HandleDocumentEdit(user);
            this.MedDocCtrl.OnDocStateChanged(EventArgs.Empty);

            return ResultCode.SUCCESS;
        }

        /// <summary>
        /// 校验病历文档
        /// </summary>
        /// <returns></returns>
        public short CheckDocument()
        {
            // No validation is done; every call reports success.
            return ResultCode.SUCCESS;
        }

        /// <summary>
        /// 关闭病历文档
        /// </summary>
        /// <returns></returns>
        public short CloseDocument()
        {
            // Unlocks first, because UnlockDocument reads m_document's state and ID, which are
            // cleared on the next lines. The unlock result is ignored, and closing always reports
            // SUCCESS.
            UnlockDocument();
            m_document = null;
            m_documents = null;
            medEditor1.CloseDocument();
            return ResultCode.SUCCESS;
        }

        /// <summary>
        /// 病历文档导出
        /// </summary>
        /// <returns></returns>
        public short SaveAsDocument()
        {
            // Only a missing or disposed editor is refused, with result 1. Otherwise the owning
            // control is repainted and the editor's own export routine runs, and its result code
            // is returned.
            if (medEditor1 == null || medEditor1.IsDisposed)
            {
                GlobalMethods.MessageBox.Show("当前没有可导出的文档!");
                return 1;
            }

            this.MedDocCtrl.Update();
            return medEditor1.ExportDocument();
        }

        /// <summary>
        /// 另存为病历模板
        /// </summary>
        /// <returns></returns>
        public short SaveAsTemplet()
        {
            // Needs a document in a state other than Nothing (result 1 otherwise) and a live
            // MedDocCtrl (FAIL otherwise).
            if (m_document == null || m_document.DocState == DocumentState.Nothing)
            {
                return 1;
            }

            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return ResultCode.FAIL;
            }

            this.MedDocCtrl.Update();
            // The templet dialog opens in save mode, limited to this document's type. Any result
            // other than OK returns 2 before any content is produced.
            TempletManageForm dlgUserTemplet = new TempletManageForm();
            dlgUserTemplet.Text = "另存为病历模板";
            dlgUserTemplet.ShowAsSaveMode = true;
            dlgUserTemplet.DocTypeID = m_document.DocTypeID;
            if (dlgUserTemplet.ShowDialog() != DialogResult.OK)
            {
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                return 2;
            }

            //更新窗口以显示保存文档/模板对话框
            this.Update();

            //生成文档压缩文件
            byte[] smdfData = null;
            // Content is produced only after the dialog succeeds. The flags passed here differ
            // from SaveDocument's (true, true).
            short nResult = medEditor1.SaveDocument(false, false, ref smdfData);
            if (nResult != ResultCode.SUCCESS)
            {
                GlobalMethods.MessageBox.Show("文档处理器生成文档失败!");
                return nResult;
            }

            TempletInfo templetInfo = dlgUserTemplet.TempletInfo;
            // The TempletInfo filled in by the dialog is stored with the content. On success,
            // MedDocCtrl is told the document ID and the new templet's ID and name.
            nResult = DataAccess.SaveUserTemplet(templetInfo, smdfData);
            if (nResult != ResultCode.SUCCESS)
            {
                GlobalMethods.MessageBox.Show("病历模板保存失败!");
                return nResult;
            }

            this.MedDocCtrl.OnUserTempletSaved(new UserTempletSavedEventArgs(
                m_document.DocID, templetInfo.TempletID, templetInfo.TempletName));
            return ResultCode.SUCCESS;
        }

        /// <summary>
        /// 删除病历文档
        /// </summary>
        /// <returns></returns>
        public short DeleteDocument()
        {
            // Only MedDocCtrl is checked here; m_document is used directly below.
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return ResultCode.FAIL;
            }

            UserInfo user = SystemParam.Instance.UserInfo;
            MedDocInfo docInfo = m_document.ToDocInfo();
            // For a document under revision (Mender), the status record targets the previous,
            // stored version ID, not the new version's ID.
            if (m_document.DocState == DocumentState.Mender)
            {
                docInfo.DocID = m_document.GetPrevVersionID();
            }
            DocumentInfo documentInfo = DocumentInfo.Create(docInfo, false);

            // 设置为删除状态
            DocStatusInfo statusInfo = new DocStatusInfo();
            statusInfo.DocID = documentInfo.DocID;
            statusInfo.OperatorID = user.ID;
            statusInfo.OperatorName = user.Name;
            statusInfo.OperateTime = SysTimeHelper.Instance.Now;
            // Status "2" marks the document as deleted on the server. On failure the server's
            // StatusDesc is shown inside the message.
            statusInfo.DocStatus = "2";
            short nResult = DataAccess.SetDocStatusInfo(ref statusInfo);
            if (nResult != ResultCode.SUCCESS)
            {
                GlobalMethods.MessageBox.Show(
                    string.Format("文档删除失败!{0}!", statusInfo.StatusDesc));
                return nResult;
            }

            // After the status write succeeds, MedDocCtrl is told of the cancellation with the
            // same operate time written to the server. The metadata is then marked saved and the
            // tab is closed with the flags (false, true), whose result is returned.
            this.MedDocCtrl.OnDocCanceled(DocCanceledEventArgs.Create(
                documentInfo, user, statusInfo.OperateTime));

            m_document.HandleDocumentSaved();
            return this.MedDocCtrl.CloseDocument(this, false, true);
        }

        /// <summary>
        /// 验证当前病历文档的数字签名
        /// </summary>
        public void VerifySignature()
        {
            // No signature support exists for this editor; the call only shows an information
            // message.
            GlobalMethods.MessageBox.Show(
                "当前病历未提供签名功能!", MessageBoxIcon.Information);
        }

        /// <summary>
        /// 导入小模板
        /// </summary>
        /// <returns></returns>
        public short ImportSmallTemplet()
        {
            // Pastes the clipboard content at the caret. InsertString with an empty string follows
            // only when the paste succeeded.
            medEditor1.Focus();

            if (medEditor1.Paste() == ResultCode.SUCCESS)
            {
                medEditor1.InsertString(string.Empty);
            }

            // Clearing the clipboard can throw when another process holds it open. In that case
            // the error is logged and 3 is returned, even though the paste has already happened.
            try
            {
                Clipboard.Clear();
                return ResultCode.SUCCESS;
            }
            catch (Exception err)
            {
                LogManager.Instance.WriteLog(
                    "SyviLorDocForm.ImportSmallTemplet", null, null, err);
                return 3;
            }
        }

        /// <summary>
        /// 获取光标所在位置的文档ID
        /// 
        /// 用于客户端编辑器
        /// </summary>
        /// <returns></returns>
        public DocumentInfo GetDocInfoAtCaret()
        {
            // Returns null when no combined list is loaded.
            if (m_documents == null || m_documents.Length <= 0)
            {
                return null;
            }

            string szDocID = null;
            short nResult = medEditor1.GetDocIDAtCaret(ref szDocID);
            if (nResult != ResultCode.SUCCESS)
            {
                return null;
            }

            // "BLANK" is the ID AppendBlankToCombin gives to padding pages, so a caret on a
            // padding page maps to no document.
            if (szDocID == "BLANK")
            {
                return null;
            }

            // Linear search by DocID; the first matching entry is returned, and an unknown ID
            // gives null.
            for (int i = 0; i < m_documents.Length; i++)
            {
                if (m_documents[i].DocID == szDocID)
                {
                    return m_documents[i];
                }
            }

            return null;
        }

        /// <summary>
        /// 将文档导出为缓存xml文件
        /// </summary>
        /// <param name="szDocumentXml"></param>
        /// <returns></returns>
        public short GetDocumentXml(ref string szDocumentXml)
        {
            // Needs metadata only for the DocID that names the temporary file.
            if (m_document == null)
            {
                return ResultCode.FAIL;
            }

            //文档保存为xml格式的文件
            string szCachePath = string.Format("{0}\\Cache",
                GlobalMethods.AppMisc.GetWorkingPath());
            string szDocumentFile = string.Format("{0}\\{1}.xml",
                szCachePath, m_document.DocID);
            GlobalMethods.IO.CreateDirectory(szCachePath);

            short nResult = medEditor1.ExportAsXmlFile(szDocumentFile);
            if (nResult != ResultCode.SUCCESS)
            {
                return nResult;
            }
            // A file that cannot be loaded as XML returns 3. Otherwise the inner XML of the /CDR
            // node is copied into szDocumentXml, the temporary file is deleted, and a failed node
            // lookup returns FAIL.
            System.Xml.XmlDocument xml = GlobalMethods.Xml.GetXmlDocument(
                szDocumentFile);
            if (xml == null)
            {
                return 3;
            }
            bool bResult = GlobalMethods.Xml.GetXmlNodeXmlText(xml, "/CDR",
                ref szDocumentXml);
            GlobalMethods.IO.DeleteFile(szDocumentFile);
            if (!bResult)
            {
                return ResultCode.FAIL;
            }

            return ResultCode.SUCCESS;
        }

        #endregion

        #region 合并病历文档相关

        /// <summary>
        /// 把文档展示为合并文档
        /// </summary>
        /// <param name="documents"></param>
        /// <param name="nPrintFromIndex"></param>
        /// <param name="szDocTitle"></param>
        /// <returns></returns>
        public short CombinDocuments(DocumentInfo[] documents,
            int nPrintFromIndex, string szDocTitle)
        {
            // The list and print index are stored before validation, so an empty call still
            // replaces them. An empty list or a missing MedDocCtrl returns 2. The szDocTitle
            // parameter is not used in this method.
            m_documents = documents;
            m_nPrintFromIndex = nPrintFromIndex;

            if (documents == null || documents.Length <= 0)
            {
                return 2;
            }

            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return 2;
            }

            //初始化任务信息
            DocumentInfo document = documents[0];
            // The progress window counts one step per document, and its Canceled flag is checked
            // between every stage.
            WorkProcess.Instance.Initialize(this, documents.Length,
                string.Format("正在下载“{0}”，请稍候...", document.DocTitle));

            //下载第一个文档
            byte[] byteSmdfData = null;
            // The first document must download and initialize the combined display. Either failure
            // closes the progress window and returns FAIL, because later documents are appended to
            // it.
            short nResult = DataAccess.GetDocByID(document.DocID, ref byteSmdfData);
            if (nResult != ResultCode.SUCCESS)
            {
                WorkProcess.Instance.Close();
                GlobalMethods.MessageBox.Show(this,
                    string.Format("文档“{0}”下载失败!", document.DocTitle));
                return ResultCode.FAIL;
            }

            //处理用户取消下载操作
            if (WorkProcess.Instance.Canceled)
            {
                WorkProcess.Instance.Close();
                return 2;
            }

            //打开第一个合并文档，获取编辑器对象
            WorkProcess.Instance.Show(
                string.Format("正在打开“{0}”，请稍候...", document.DocTitle), 1);
            bool bIsNeedPrint = (0 >= nPrintFromIndex);
            nResult = medEditor1.InitCombinDisplay(byteSmdfData, document.DocID);
            if (nResult != ResultCode.SUCCESS)
            {
                WorkProcess.Instance.Close();
                GlobalMethods.MessageBox.Show(this,
                    string.Format("文档“{0}”加载失败!", document.DocTitle));
                return ResultCode.FAIL;
            }


            //查询文档类型信息
            DocTypeInfo prevDocTypeInfo = null;
            DocTypeCache.Instance.GetDocTypeInfo(
                document.DocTypeID, ref prevDocTypeInfo);

            //追加后面的合并文档
            for (int i = 1; i < documents.Length; i++)
            {
                DocumentInfo documentInfo = documents[i];

                //处理用户取消下载操作
                if (WorkProcess.Instance.Canceled)
                {
                    break;
                }

                //下载指定文档
                WorkProcess.Instance.Show(
                    string.Format("正在下载“{0}”，请稍候...", documentInfo.DocTitle), i + 1);
                byteSmdfData = null;
                // A failed download of a later document asks whether to go on. Yes continues to
                // the type check and the append step for this entry; any other answer ends the
                // loop.
                nResult = DataAccess.GetDocByID(documentInfo.DocID, ref byteSmdfData);
                if (nResult != ResultCode.SUCCESS)
                {
                    string szMessage = string.Format(
                        "“{0}”文档数据下载失败!是否继续？", documentInfo.DocTitle);
                    if (GlobalMethods.MessageBox.Show(szMessage, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        break;
                    }
                }

                //处理用户取消下载操作
                if (WorkProcess.Instance.Canceled)
                {
                    break;
                }

                //查询文档类型信息
                WorkProcess.Instance.Show(
                    string.Format("正在打开“{0}”，请稍候...", documentInfo.DocTitle), i + 1);

                // Print eligibility is based on position. With nPrintFromIndex 2, entries 0 and 1
                // give false and entries 2 onward give true.
                bIsNeedPrint = (i >= nPrintFromIndex);
                DocTypeInfo curDocTypeInfo = null;
                DocTypeCache.Instance.GetDocTypeInfo(
                    documentInfo.DocTypeID, ref curDocTypeInfo);
                // Blank pages are inserted before this document when its type requires a total
                // page count (IsTotalPage) or when the previous type ends empty (IsEndEmpty). The
                // page count is read only for layouts other than one-sided, and stays 0 otherwise.
                // Example: 4 pages gives 1 blank, 5 pages gives 2, and a one-sided layout (count
                // 0) gives 1.
                if ((curDocTypeInfo != null && curDocTypeInfo.IsTotalPage) ||
                    (prevDocTypeInfo != null && prevDocTypeInfo.IsEndEmpty))
                {
                    //获取病历总页数
                    int nPageCount = 0;

                    if (medEditor1.PageSettings.PageLayout != PageLayout.OnlyOneSide)
                    {
                        medEditor1.GetPageCount(ref nPageCount);
                    }

                    //计算白页数，并追加主题白页
                    int nBlankCount = (nPageCount % 2 == 0) ? 1 : 2;
                    this.AppendBlankToCombin(nBlankCount, bIsNeedPrint);
                }

                //更新统计文档类型结构状态
                prevDocTypeInfo = curDocTypeInfo;

                //处理用户取消下载操作
                if (WorkProcess.Instance.Canceled)
                {
                    break;
                }

                //将文档数据追加到原来的文档的后面
                nResult = medEditor1.AppendToCombinDisplay(byteSmdfData, documentInfo.DocID);
                // A failed append asks whether to go on, just as a failed download does; Yes skips
                // this document and moves to the next.
                if (nResult != ResultCode.SUCCESS)
                {
                    string szMessage = string.Format(
                        "“{0}”文档数据加载失败!是否继续？", documentInfo.DocTitle);
                    if (GlobalMethods.MessageBox.Show(szMessage, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        break;
                    }
                }
            }
            // Runs after the loop, including after a cancel or a No answer, so a partial merge is
            // displayed and the method still returns SUCCESS.
            medEditor1.RefreshCombinDisplay();
            WorkProcess.Instance.Close();
            return ResultCode.SUCCESS;
        }

        /// <summary>
        /// 重新下载文档数据,并发送给合并文档
        /// </summary>
        /// <returns></returns>
        public short ReCombinDocuments()
        {
            // Returns 1 when there is no document or its state is Nothing. A non-combined
            // document, or an empty list, returns SUCCESS with nothing refreshed.
            if (m_document == null || m_document.DocState == DocumentState.Nothing)
            {
                return 1;
            }

            if (!m_document.IsCombinDoc)
            {
                return ResultCode.SUCCESS;
            }

            if (m_documents == null || m_documents.Length <= 0)
            {
                return ResultCode.SUCCESS;
            }

            //预先储存当前状态
            DocumentInfo compareDocument = m_document;
            // Local copies are kept because closing the tab runs this class's CloseDocument, which
            // clears m_document and m_documents.
            DocumentInfo[] compareDocumentList = m_documents;
            int nCurPageNo = 1;

            //记录当前页码
            medEditor1.GetCurrentPageNo(ref nCurPageNo);

            //关闭当前文档并释放相关信息
            short nResult = this.MedDocCtrl.CloseDocument(this, true, false);
            // Any failure to close returns 2, not the close result.
            if (nResult != ResultCode.SUCCESS)
            {
                return 2;
            }

            //重新获取文档,刷新当前待合并病历所有病历的版本信息
            WorkProcess.Instance.Initialize(this, compareDocumentList.Length,
                "正在更新待刷新文档，请稍候...");
            for (int i = 0; i < compareDocumentList.Length; i++)
            {
                if (compareDocumentList[i] != null)
                {
                    string docSetID = compareDocumentList[i].DocSetID;
                    MedDocInfo document = null;
                    // Each entry is replaced in the same array by the latest version in its
                    // DocSetID. An entry whose lookup gives nothing keeps its old info.
                    DataAccess.GetLatestDocID(docSetID, ref document);
                    if (document != null)
                    {
                        compareDocumentList[i] = DocumentInfo.Create(document, true);
                    }
                    // The current document follows its DocSetID, so m_document ends up pointing at
                    // the refreshed entry of the same set.
                    if (compareDocumentList[i] != null && compareDocument.DocSetID ==
                        compareDocumentList[i].DocSetID)
                    {
                        compareDocument = compareDocumentList[i];
                    }
                }
            }

            m_document = compareDocument;
            m_documents = compareDocumentList;

            //重新合并待合并文档
            nResult = CombinDocuments(compareDocumentList, m_nPrintFromIndex, string.Empty);

            //恢复到原页码
            medEditor1.GotoPageNo(nCurPageNo);

            return nResult;
        }

        /// <summary>
        /// Each blank is appended as null data with the ID "BLANK". Nothing happens when the count
        /// is 0 or less, or when the current document is not a combined view.
        /// </summary>
        private void AppendBlankToCombin(int nBlankCount, bool bNeedPrint)
        {
            if (this.IsDisposed || nBlankCount <= 0)
            {
                return;
            }

            if (m_document == null || !m_document.IsCombinDoc)
            {
                return;
            }

            for (int i = 0; i < nBlankCount; i++)
            {
                medEditor1.AppendToCombinDisplay(null, "BLANK");
            }
        }

        #endregion

        #region 编辑器事件

        /// <summary>
        /// Clears the cached flag on every change. The title is rebuilt only when IsModified
        /// differs from the last value seen, for example on the first edit after a save or reopen.
        /// </summary>
        private void medEditor1_DocumentChanged(object sender, EventArgs e)
        {
            m_bDocumentCached = false;

            if (m_bDocIsModified == medEditor1.IsModified)
            {
                return;
            }

            RefreshFormTitle(null);
            m_bDocIsModified = medEditor1.IsModified;
        }

        /// <summary>
        /// 显示自定义右键快捷菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void medEditor1_CustomPopupMenu(object sender, EventArgs e)
        {
            // Does nothing once MedDocCtrl is gone.
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            // The mouse position is in screen coordinates; it is converted to editor client
            // coordinates before the shared menu is shown on the editor.
            this.MedDocCtrl.DocumentContextMenu.Show(medEditor1,
                medEditor1.PointToClient(Control.MousePosition));
        }

        #endregion

        #region 初始化相关

        /// <summary>
        /// The explicit interface members return the base Form's values, so IDocumentForm callers
        /// see the same values as the base Form reports.
        /// </summary>
        bool IDocumentForm.IsDisposed
        {
            get { return base.IsDisposed; }
        }

        bool IDocumentForm.ContainsFocus
        {
            get
            {
                return base.ContainsFocus;
            }
        }

        /// <summary>
        /// Adding or removing a handler through the interface attaches it to the Form's own
        /// FormClosed event.
        /// </summary>
        event FormClosedEventHandler IDocumentForm.FormClosed
        {
            add { this.FormClosed += value; }
            remove { this.FormClosed -= value; }
        }

        #region 窗体设计代码
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            PageSettings pageSettings1 = new PageSettings();

            this.medEditor1 = new SyviLorCtrl();

            this.SuspendLayout();

            //
            // medEditor1
            //
            this.medEditor1.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.medEditor1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.medEditor1.ElementTagColor = System.Drawing.Color.Empty;
            this.medEditor1.Location = new System.Drawing.Point(0, 2);
            this.medEditor1.Name = "medEditor1";
            this.medEditor1.Readonly = true;
            this.medEditor1.Size = new System.Drawing.Size(744, 500);
            this.medEditor1.TabIndex = 0;
            //
            // SyviLorDocForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(744, 502);
            this.Controls.Add(this.medEditor1);
            this.Font = new System.Drawing.Font("SimSun", 9F,
                System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
                ((byte)(134)));
            this.Name = "SyviLorDocForm";
            this.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.Text = "病历文档";
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Standard designer disposal: the components container is released only on an explicit
        /// dispose, then the base class disposes the form and its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
