/*
 * Document tab that hosts one EMRPadX editor control and takes a record through its life. A record
 * can be created from a cache file, a system template or a user template, or opened from the
 * server. It can be revised under a server-side lock, signed and saved, printed, exported and
 * deleted. Most operations read the shared user, patient and visit from SystemParam.Instance and
 * report back through the owning MedDocCtrl with calls such as OnDocStateChanged, OnDocSaved and
 * OnDocUpdated. The DocState of m_document decides each method's path and which ID goes to the
 * server: Editing uses the current DocID, while Revision uses GetPrevVersionID. Combined views
 * load several records into one editor and keep them in m_documents.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using JalleRix.Common;

using JalleRix.DataLayer;

using JalleRix.PadWrapper;
using JalleRix.PadWrapper.EMRPadX;
using JalleRix.MedDoc.Dialogs;
using JalleRix.MedDoc.DockForms;
using JalleRix.MedDoc.Utility;

namespace JalleRix.MedDoc.Document
{
    /// <summary>
    /// EMRPadX编辑器病历表单
    /// </summary>
    internal class EMRPadXDocForm : DockContentBase, IDocumentForm
    {
        #region Fields
        /// <summary>
        /// Metadata of the record on display. It is null after CloseDocument, and most methods
        /// treat null as nothing to act on.
        /// </summary>
        private DocumentInfo m_document;
        /// <summary>
        /// Records joined by CombinDocuments, in display order with the main document first.
        /// GetDocInfoAtCaret searches this array, and ReCombinDocuments rebuilds from it.
        /// </summary>
        private DocumentInfo[] m_documents;
        /// <summary>
        /// True while the editor content came from a local cache file instead of the server. Every
        /// create path sets it, and a successful save clears it.
        /// </summary>
        private bool m_bFromCache;
        /// <summary>
        /// Settable from outside, and reset to false on every editor change, so it tells whether a
        /// cached copy still matches the editor.
        /// </summary>
        private bool m_bDocumentCached;
        /// <summary>
        /// Index into m_documents from which records are flagged for printing. Earlier records are
        /// shown but not flagged. It is kept so ReCombinDocuments can rebuild with the same split.
        /// </summary>
        private int m_nPrintFromIndex;
        /// <summary>
        /// Last IsModified value seen by the change handler, so the tab title is rebuilt only when
        /// that flag flips.
        /// </summary>
        private bool m_bDocIsModified;
        private System.ComponentModel.IContainer components;
        private EMRPadXCtrl medEditor1;
        #endregion

        #region Constructor
        public EMRPadXDocForm(MedDocCtrl medDocCtrl)
            : base(medDocCtrl)
        {
            InitializeComponent();

            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.Document;
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Document;

            this.medEditor1.BackColor = SystemColors.AppWorkspace;
            this.medEditor1.DocumentChanged += new DocumentChangedHandler(medEditor1_DocumentChanged);
            // The editor raises this instead of showing its own menu, and the handler shows the
            // host's shared document menu.
            this.medEditor1.CustomPopupMenu += new EventHandler(medEditor1_CustomPopupMenu);
        }
        #endregion

        #region Public Properties
        public DocumentInfo Document
        {
            get { return this.m_document; }
            set { this.m_document = value; }
        }

        public DocumentType DocumentType
        {
            get { return DocumentType.EMRPadXDocument; }
        }

        public IMedEditor MedEditor
        {
            // Returns null once the editor control is disposed, and IsNeedSaved checks for that.
            get
            {
                if (medEditor1 == null || medEditor1.IsDisposed)
                    return null;
                return medEditor1;
            }
        }

        public bool FromCache
        {
            get { return this.m_bFromCache; }
        }

        public bool NeedAutoCache
        {
            get { return true; }
        }

        public bool DocumentCached
        {
            get { return m_bDocumentCached; }
            set { m_bDocumentCached = value; }
        }

        /// <summary>
        /// 已修改、可编辑、非合并且属于当前病人本次就诊的病历才需要保存
        /// </summary>
        public bool IsNeedSaved
        {
            get
            {
                if (MedEditor == null || !MedEditor.IsModified)
                    return false;

                PatientInfo patientInfo = SystemParam.Instance.PatientInfo;
                VisitInfo visitInfo = SystemParam.Instance.VisitInfo;
                if (patientInfo == null || visitInfo == null || m_document == null)
                    return false;
                if (m_document.DocState == DocumentState.Unknown ||
                    m_document.DocState == DocumentState.ReadOnly)
                    return false;
                if (m_document.IsCombinDoc)
                    return false;

                // Patient and visit IDs must both match the current ones in SystemParam, so a
                // record from another visit opened for viewing is never reported as needing a
                // save.
                return m_document.PatientID == patientInfo.ID &&
                    m_document.VisitID == visitInfo.ID;
            }
        }
        #endregion

        #region OnEvents
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Font, size, line spacing and element tag colour come from the current system options
            // and are applied when the tab is first shown.
            medEditor1.SetDefaultFont(SystemParam.Instance.SystemOption.DefaultFontName,
                SystemParam.Instance.SystemOption.DefaultFontSize,
                SystemParam.Instance.SystemOption.DefaultLineSpace);
            medEditor1.ElementTagColor = SystemParam.Instance.ElementTagColor;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Passes focus straight to the editor, so keyboard input goes into the document rather
            // than the form.
            if (this.medEditor1 != null && !this.medEditor1.IsDisposed)
                this.medEditor1.Focus();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
                return;
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);
            // The host's CloseDocument decides whether the tab may close. A non-zero result
            // cancels the close and leaves the tab open.
            short nRet = MedDocCtrl.CloseDocument(this, true, false);
            e.Cancel = (nRet != 0);
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        protected override void OnDocTitleModified(DocTitleModifiedEventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
                return;
            // Every tab gets the rename event. Only the one whose DocID equals e.CurrDocID updates
            // its record and caption.
            if (m_document == null || !m_document.DocID.Equals(e.CurrDocID))
                return;

            m_document.ModifyDocumentTitle(e.DocTitle);
            RefreshFormTitle(null);
        }

        protected override void OnActiveDocumentChanged()
        {
            // Every document tab is told about the change. Only the one now activated moves focus
            // into its editor.
            if (this.IsDisposed || !this.IsActivated)
                return;

            if (this.medEditor1 != null && !this.medEditor1.IsDisposed)
                this.medEditor1.Focus();
        }

        protected override void OnDocumentStateChanged()
        {
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
                return;

            // Resets the tracked flag so the next editor change is compared against a fresh state.
            // Only the active tab rebuilds its title here.
            m_bDocIsModified = false;
            if (MedDocCtrl.ActiveDocument == this)
                RefreshFormTitle(null);
        }

        public void RefreshFormTitle(string szDocTitle)
        {
            // The caption comes from the given title, else the record's title, else the 无主题
            // placeholder, and state marks are added after it. Example: a combined record being
            // edited with unsaved changes shows "Title(合并) *", and a read-only combined record
            // shows "Title(合并,浏览)".
            string szDocDisplayTitle = szDocTitle;
            if (GlobalMethods.AppMisc.IsEmptyString(szDocDisplayTitle))
            {
                if (m_document == null)
                    szDocDisplayTitle = "无主题";
                else
                    szDocDisplayTitle = m_document.DocTitle;
            }

            if (m_document == null ||
                m_document.DocState == DocumentState.Unknown ||
                m_document.DocState == DocumentState.ReadOnly)
            {
                if (m_document != null && m_document.IsCombinDoc)
                    szDocDisplayTitle += "(合并,浏览)";
                else
                    szDocDisplayTitle += "(浏览)";
            }
            else
            {
                if (m_document.IsCombinDoc)
                    szDocDisplayTitle += "(合并)";
                if (m_document.DocState == DocumentState.New)
                    szDocDisplayTitle += "(新)";
                if (this.medEditor1.IsModified)
                    szDocDisplayTitle += " *";
            }
            base.TabText = szDocDisplayTitle;

            // The subtitle shows the creator name and the display time in yyyy-M-d HH:mm form, or
            // a warning when no record metadata is set.
            if (m_document == null)
            {
                base.TabSubhead = "文档信息缺失,无法编辑";
            }
            else
            {
                base.TabSubhead = string.Format("{0} {1}",
                    m_document.CreatorName,
                    m_document.GetUIDisplayTime().ToString("yyyy-M-d HH:mm"));
            }
        }
        #endregion

        #region Document Operation
        /// <summary>
        /// 从本地缓存文件创建文档
        /// </summary>
        public short CreateDocument(string szLocalFile)
        {
            // The cache flag is set before the file is read and stays set even when the read
            // fails.
            m_bFromCache = true;

            byte[] byteDocData = null;
            if (!GlobalMethods.IO.GetFileBytes(szLocalFile, ref byteDocData))
            {
                GlobalMethods.MessageBox.Show("无法从本地缓存文件创建文档!文件读取失败!");
                return 1;
            }
            return CreateDocument(byteDocData);
        }

        public short CreateDocument(DocTypeInfo docTypeInfo)
        {
            m_bFromCache = false;
            if (docTypeInfo == null || GlobalMethods.AppMisc.IsEmptyString(docTypeInfo.DocTypeID))
                return 1;

            byte[] byteDocData = null;
            // Template bytes come from the template cache, and failure codes from it are returned
            // unchanged after the message.
            short shRet = SysCache.TempletCache.Instance.GetSystemTemplet(docTypeInfo, ref byteDocData);
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("无法从缺省模板创建文档!模板文件下载失败!");
                return shRet;
            }
            return CreateDocument(byteDocData);
        }

        public short CreateDocument(TempletInfo templetInfo)
        {
            m_bFromCache = false;
            if (templetInfo == null || GlobalMethods.AppMisc.IsEmptyString(templetInfo.TempletID))
                return 1;

            byte[] byteDocData = null;
            short shRet = SysCache.TempletCache.Instance.GetUserTemplet(templetInfo, ref byteDocData);
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show(string.Format("无法从“{0}”模板创建文档!模板文件下载失败!",
                    templetInfo.TempletName));
                return shRet;
            }
            return CreateDocument(byteDocData);
        }

        private short CreateDocument(byte[] byteDocData)
        {
            // Every public create path ends here. m_document must already be assigned with a
            // non-empty DocID, because that ID and the title are passed to the editor with the
            // template bytes. The user, patient and visit are pushed into the editor first.
            if (m_document == null || GlobalMethods.AppMisc.IsEmptyString(m_document.DocID))
                return 1;
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
                return 1;

            medEditor1.UserInfo = SystemParam.Instance.UserInfo;
            medEditor1.PatientInfo = SystemParam.Instance.PatientInfo;
            medEditor1.VisitInfo = SystemParam.Instance.VisitInfo;
            short shRet = medEditor1.CreateDocument(byteDocData, m_document.DocID,
                m_document.DocTitle, null);
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("无法创建文档!文档模板数据加载失败!");
            }
            return shRet;
        }

        public short OpenDocument(DocumentInfo document)
        {
            // m_document is assigned before validation, so even a rejected record replaces the
            // previous one on this form.
            m_document = document;
            if (document == null || GlobalMethods.AppMisc.IsEmptyString(document.DocID))
            {
                GlobalMethods.MessageBox.Show("无法打开文档!文档信息非法!");
                return 1;
            }

            byte[] byteDocData = null;
            short shRet = DataAccess.GetDocByID(document.DocID, ref byteDocData);
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("无法打开文档!文档数据下载失败!");
                return shRet;
            }

            UserInfo userInfo = SystemParam.Instance.UserInfo;
            // Edit tracing is requested only when the system option is on and the opener is not
            // the record's last modifier. The last modifier reopens the record without traces.
            bool bEditingTrace = userInfo.ID != document.ModifierID &&
                SystemParam.Instance.SystemOption.EditTraceEnabled;

            medEditor1.UserInfo = userInfo;
            medEditor1.PatientInfo = SystemParam.Instance.PatientInfo;
            medEditor1.VisitInfo = SystemParam.Instance.VisitInfo;
            shRet = medEditor1.OpenDocument(byteDocData, bEditingTrace,
                document.DocID, document.DocTitle);
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("无法打开文档!文档数据加载失败!");
            }
            return shRet;
        }

        public short SaveDocument()
        {
            // Missing, Unknown and ReadOnly records have nothing to save, and this counts as
            // success with a return of 0.
            if (m_document == null ||
                m_document.DocState == DocumentState.Unknown ||
                m_document.DocState == DocumentState.ReadOnly)
            {
                return 0;
            }
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
                return 0;

            DocTypeInfo docTypeInfo = null;
            SysCache.DocTypeCache.Instance.GetDocTypeInfo(m_document.DocTypeID, ref docTypeInfo);
            if (docTypeInfo == null)
            {
                GlobalMethods.MessageBox.Show("无法保存病历文档,未查询到病历类型信息!");
                return 1;
            }

            //保证编辑器一定生成文档数据
            if (!medEditor1.IsModified)
                medEditor1.IsModified = true;

            byte[] byteDocData = null;
            // Passing the modified flag through first means SaveDocument always produces bytes. On
            // a non-zero result, all open documents are cached locally. Result 2 returns without
            // the failure message.
            short shRet = medEditor1.SaveDocument(true, true, ref byteDocData);
            if (shRet != 0)
            {
                SysCache.DocumentCache.Instance.CacheDocuments();
                if (shRet != 2)
                    GlobalMethods.MessageBox.Show("文档生成失败,已暂存到本地,请重启编辑器后重试!");
                return shRet;
            }

            //对病历数据进行签名
            shRet = SignHelper.Instance.SignDocument(m_document, ref byteDocData);
            // A signing result of 2 returns at once, with no local caching and no message, unlike
            // other signing failures.
            if (shRet == 2)
                return 2;
            if (shRet != 0)
            {
                SysCache.DocumentCache.Instance.CacheDocuments();
                GlobalMethods.MessageBox.Show("文档数据签名时失败,已暂存到本地,请重启编辑器后重试!");
                return shRet;
            }

            // The state before saving chooses the server call. New inserts the record. Editing
            // overwrites the same DocID. Revision, or any other state reaching here, updates under
            // the previous version ID.
            DocumentState nPrevDocState = m_document.DocState;
            MedDocInfo medDocInfo = m_document.ToDocInfo();
            if (nPrevDocState == DocumentState.New)
                shRet = DataAccess.SaveDoc(medDocInfo, byteDocData);
            else if (nPrevDocState == DocumentState.Editing)
                shRet = DataAccess.UpdateDoc(m_document.DocID, medDocInfo, byteDocData);
            else
                shRet = DataAccess.UpdateDoc(m_document.GetPrevVersionID(), medDocInfo, byteDocData);
            // Any server failure also caches the open documents locally before returning its code.
            if (shRet != 0)
            {
                SysCache.DocumentCache.Instance.CacheDocuments();
                GlobalMethods.MessageBox.Show("文档保存失败,已自动暂存到本地,请重启编辑器后重试!");
                return shRet;
            }

            //保存后切换为只读
            m_bFromCache = false;
            // After a successful save the editor becomes read-only. Combined records use
            // ReviseCombinDoc with the same ID as old and new. A failure here only warns, since
            // the data is already stored.
            if (!m_document.IsCombinDoc)
                shRet = medEditor1.SetReadonlyState(true);
            else
                shRet = medEditor1.ReviseCombinDoc(m_document.DocID, m_document.DocID, true, false);
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("文档保存成功!但无法将病历切换为只读状态!");
            }

            // HandleDocumentSaved updates m_document before OnDocStateChanged fires, so listeners
            // see the saved state.
            m_document.HandleDocumentSaved();
            MedDocCtrl.OnDocStateChanged(EventArgs.Empty);

            UserInfo modifier = SystemParam.Instance.UserInfo;
            // nPrevDocState was captured before HandleDocumentSaved and chooses the event. A new
            // record raises OnDocSaved. Otherwise OnDocUpdated names the ID that was replaced: the
            // previous version ID for a revision, or the same ID for an in-place edit.
            if (nPrevDocState == DocumentState.New)
            {
                MedDocCtrl.OnDocSaved(DocSavedEventArgs.Create(m_document, modifier, string.Empty));
            }
            else
            {
                string szPrevDocID = (nPrevDocState == DocumentState.Revision) ?
                    m_document.GetPrevVersionID() : m_document.DocID;
                MedDocCtrl.OnDocUpdated(DocUpdatedEventArgs.Create(m_document,
                    modifier, szPrevDocID, string.Empty));
            }
            return 0;
        }

        public short PrintDocument(bool bShowPrintSetting)
        {
            //根据病历的纸张大小选择打印机
            PaperInfo paperInfo = PaperHelper.Instance.GetPaperInfo(
                medEditor1.PageSettings.Width, medEditor1.PageSettings.Height);
            if (paperInfo == null)
                paperInfo = new PaperInfo();

            string szPrevPrinter = GlobalMethods.Win32.GetSysDefaultPrinter();
            if (GlobalMethods.AppMisc.IsEmptyString(paperInfo.Printer))
                paperInfo.Printer = szPrevPrinter;

            if (bShowPrintSetting)
            {
                SelectPrinterForm dlg = new SelectPrinterForm();
                dlg.SelectedPrinter = paperInfo.Printer;
                // Cancelling the printer dialog returns 2 and prints nothing.
                if (dlg.ShowDialog() != DialogResult.OK)
                    return 2;

                // Repaints the form once the dialog has closed and before printing starts.
                this.Update();
                paperInfo.Printer = dlg.SelectedPrinter;
            }

            // The system default printer is changed only when a non-empty printer that differs
            // from the current default is chosen. The old default is restored after the print call
            // returns.
            bool bSwitchPrinter = !GlobalMethods.AppMisc.IsEmptyString(paperInfo.Printer) &&
                paperInfo.Printer != szPrevPrinter;
            if (bSwitchPrinter)
                GlobalMethods.Win32.SetSysDefaultPrinter(paperInfo.Printer);

            PrintSettings printSettings = null;
            medEditor1.PrintDocument(printSettings);

            if (bSwitchPrinter)
                GlobalMethods.Win32.SetSysDefaultPrinter(szPrevPrinter);
            return 0;
        }

        public short EditDocument()
        {
            // Revision path: check the user's rights, optionally resume from a local cache, lock
            // the record on the server, then switch the editor to editing.
            if (m_document == null || m_document.DocState == DocumentState.Unknown)
                return 1;
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
                return 1;

            UserInfo userInfo = SystemParam.Instance.UserInfo;

            //检查文档修订的用户权限
            DocTypeInfo docTypeInfo = null;
            short shRet = SysCache.DocTypeCache.Instance.GetDocTypeInfo(m_document.DocTypeID, ref docTypeInfo);
            if (shRet != 0 || docTypeInfo == null)
            {
                GlobalMethods.MessageBox.Show("查询当前文档的类型信息失败!无法修订当前文档!");
                return shRet;
            }
            // The document type's right must equal the user's right, and its apply environment
            // must equal the current visit type string. A null on the type side also refuses.
            if (docTypeInfo.DocRight == null || docTypeInfo.DocRight != UserInfo.GetDocRight(userInfo) ||
                docTypeInfo.ApplyEvn == null ||
                docTypeInfo.ApplyEvn != VisitInfo.GetVisitTypeStr(SystemParam.Instance.VisitInfo))
            {
                GlobalMethods.MessageBox.Show("您没有权限修订此文档!", MessageBoxIcon.Warning);
                return 1;
            }

            //非合并病历可从本地缓存继续修改
            shRet = 2;
            // shRet starts at 2, the "cache not used" code, so combined records always go on to
            // the server lock. For other records CheckOpenCacheDoc may finish the whole edit
            // itself (0) or fail (other codes), and either result ends the method here.
            if (!m_document.IsCombinDoc)
                shRet = CheckOpenCacheDoc();
            if (shRet != 2)
                return shRet;

            // Status "1" locks the record. The server may fill StatusDesc with a reason on failure
            // or with a notice on success, and either one is shown to the user.
            DocStatusInfo docStatusInfo = CreateStatusInfo(m_document.DocID, "1");
            shRet = DataAccess.SetDocStatusInfo(ref docStatusInfo);
            if (shRet != 0)
            {
                string szMsg = docStatusInfo.StatusDesc;
                if (GlobalMethods.AppMisc.IsEmptyString(szMsg))
                    szMsg = "文档锁定失败!无法让您修订,请稍候重试!";
                GlobalMethods.MessageBox.Show(szMsg, MessageBoxIcon.Error);
                return shRet;
            }
            else if (!GlobalMethods.AppMisc.IsEmptyString(docStatusInfo.StatusDesc))
            {
                GlobalMethods.MessageBox.Show(docStatusInfo.StatusDesc, MessageBoxIcon.Warning);
            }

            //他人修订时生成新版本,并记录修订痕迹
            bool bOtherModifier = m_document.ModifierID.Trim() != userInfo.ID;
            // When another user last modified the record, editing moves to the next version ID,
            // with traces if the option allows. The same user keeps editing under the current ID.
            // The check compares the trimmed ModifierID with the user ID.
            string szNextDocID = bOtherModifier ? m_document.GetNextVersionID() : m_document.DocID;
            if (m_document.IsCombinDoc)
            {
                shRet = medEditor1.ReviseCombinDoc(szNextDocID, m_document.DocID, false, false);
            }
            else
            {
                shRet = medEditor1.ReviseDocument(szNextDocID, m_document.DocID, m_document.DocTitle,
                    bOtherModifier && SystemParam.Instance.SystemOption.EditTraceEnabled);
            }
            // If the editor refuses, the lock is released by sending the same status object back
            // with "0". The result of that release is not checked.
            if (shRet != 0)
            {
                docStatusInfo.DocStatus = "0";
                DataAccess.SetDocStatusInfo(ref docStatusInfo);
                GlobalMethods.MessageBox.Show("无法切换文档状态为可编辑!请稍后重试!");
                return shRet;
            }

            // The record state is switched for this user before listeners are told about the
            // change.
            m_document.HandleDocumentEdit(userInfo);
            MedDocCtrl.OnDocStateChanged(EventArgs.Empty);
            return 0;
        }

        public short CancelEdit()
        {
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
                return 1;
            if (m_document == null || m_document.DocState == DocumentState.Unknown)
                return 1;
            // A read-only record has no edit to cancel, so this returns success at once.
            if (m_document.DocState == DocumentState.ReadOnly)
                return 0;

            // The server copy to restore is the current DocID when editing in place, and the
            // previous version ID during a revision.
            string szPrevDocID = (m_document.DocState == DocumentState.Editing) ?
                m_document.DocID : m_document.GetPrevVersionID();
            MedDocInfo medDocInfo = null;
            short shRet = DataAccess.GetDocInfo(szPrevDocID, false, ref medDocInfo);
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("文档基本信息下载失败!");
                return 1;
            }

            //合并病历只解锁并切换显示;普通病历关闭后重新打开上一版本
            if (m_document.IsCombinDoc)
            {
                // Combined records are unlocked and the editor section is renamed back to the
                // previous ID. The modified flag is cleared and the metadata is reloaded in place,
                // without reloading content.
                UnlockDocument();
                medEditor1.ModifyDocID(m_document.DocID, szPrevDocID);
                medEditor1.IsModified = false;
                m_document.ReInitialize(medDocInfo, true);
            }
            else
            {
                // Plain records are closed through the host, which may refuse. The previous
                // version is then reopened fresh from the server.
                shRet = MedDocCtrl.CloseDocument(this, true, false);
                if (shRet != 0)
                    return shRet;
                shRet = OpenDocument(DocumentInfo.Create(medDocInfo, false));
                if (shRet != 0)
                    return shRet;
            }

            MedDocCtrl.OnDocStateChanged(EventArgs.Empty);
            return 0;
        }

        /// <summary>
        /// 解除文档的锁定状态
        /// </summary>
        private short UnlockDocument()
        {
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
                return 1;
            // New, Unknown and ReadOnly records, or a missing user or record, have no lock to
            // release, and the method returns success.
            if (SystemParam.Instance.UserInfo == null || m_document == null ||
                m_document.DocState == DocumentState.Unknown ||
                m_document.DocState == DocumentState.New ||
                m_document.DocState == DocumentState.ReadOnly)
                return 0;

            // A revision is unlocked under its previous version ID, and any other state under its
            // current DocID.
            string szDocID = (m_document.DocState == DocumentState.Revision) ?
                m_document.GetPrevVersionID() : m_document.DocID;
            DocStatusInfo docStatusInfo = CreateStatusInfo(szDocID, "0");
            short shRet = DataAccess.SetDocStatusInfo(ref docStatusInfo);
            // A failure only warns the user. The code is still returned, but callers such as
            // CloseDocument ignore it.
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show(string.Format("无法解除文档的锁定状态!{0}!",
                    docStatusInfo.StatusDesc), MessageBoxIcon.Warning);
            }
            return shRet;
        }

        /// <summary>
        /// 检查并打开本地缓存的修改副本,返回2表示未使用缓存
        /// </summary>
        private short CheckOpenCacheDoc()
        {
            // The flag is reset first, so any early exit leaves it false. Return codes: 0 means
            // the cached copy is open for editing, 2 means there is no cache or the user declined,
            // and anything else is a failure.
            m_bFromCache = false;
            // Only a read-only record can resume from cache. Other states return 1, which makes
            // EditDocument stop.
            if (m_document == null || m_document.DocState != DocumentState.ReadOnly)
                return 1;

            UserInfo userInfo = SystemParam.Instance.UserInfo;
            DateTime dtCacheTime = DateTime.Now;
            string szCacheFile = string.Empty;
            short shRet = SysCache.DocumentCache.Instance.HasDocumentCache(
                m_document.DocID, ref dtCacheTime, ref szCacheFile);
            // A non-zero result from HasDocumentCache means no cached copy exists, so the normal
            // revision path goes on.
            if (shRet != 0)
                return 2;

            string szText = string.Format("您在{0}修改过该病历,但未保存,是否在此基础上继续修改？",
                dtCacheTime.ToString("M月d日H点mm分"));
            if (GlobalMethods.MessageBox.Show(szText, MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) == DialogResult.No)
                return 2;

            // From here the editor content is treated as cache-backed, even if the file read just
            // below fails.
            m_bFromCache = true;
            byte[] byteDocData = null;
            if (!GlobalMethods.IO.GetFileBytes(szCacheFile, ref byteDocData))
            {
                GlobalMethods.MessageBox.Show("无法使用本地缓存!缓存文件内容读取失败!");
                return 1;
            }

            // Uses the same next-version and trace rule as EditDocument, so resuming from a cache
            // ends on the same ID a normal revision would.
            bool bOtherModifier = m_document.ModifierID.Trim() != userInfo.ID;
            shRet = medEditor1.OpenDocument(byteDocData,
                bOtherModifier && SystemParam.Instance.SystemOption.EditTraceEnabled,
                bOtherModifier ? m_document.GetNextVersionID() : m_document.DocID,
                m_document.DocTitle);
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("无法使用本地缓存!缓存文件打开失败!");
                return 1;
            }

            // The server lock is requested only after the cached content has loaded into the
            // editor.
            DocStatusInfo docStatusInfo = CreateStatusInfo(m_document.DocID, "1");
            shRet = DataAccess.SetDocStatusInfo(ref docStatusInfo);
            if (shRet != 0)
            {
                szText = docStatusInfo.StatusDesc;
                if (GlobalMethods.AppMisc.IsEmptyString(szText))
                    szText = "文档锁定失败!无法让您修订,请稍候重试!";
                GlobalMethods.MessageBox.Show(szText, MessageBoxIcon.Warning);
                return shRet;
            }

            shRet = medEditor1.SetReadonlyState(false);
            if (shRet != 0)
            {
                // If the editor cannot leave read-only mode, the lock just taken is released again
                // by resending status "0".
                docStatusInfo.DocStatus = "0";
                DataAccess.SetDocStatusInfo(ref docStatusInfo);
                GlobalMethods.MessageBox.Show("无法取消当前文档的只读状态!");
                return shRet;
            }

            m_document.HandleDocumentEdit(userInfo);
            MedDocCtrl.OnDocStateChanged(EventArgs.Empty);
            return 0;
        }

        /// <summary>
        /// 创建当前用户对指定文档的状态信息:"0"解锁,"1"锁定,"2"删除
        /// </summary>
        private DocStatusInfo CreateStatusInfo(string szDocID, string szDocStatus)
        {
            // The operator comes from the current user, and the time from
            // SysTimeHelper.Instance.Now.
            UserInfo userInfo = SystemParam.Instance.UserInfo;
            DocStatusInfo docStatusInfo = new DocStatusInfo();
            docStatusInfo.DocID = szDocID;
            docStatusInfo.DocStatus = szDocStatus;
            docStatusInfo.OperatorID = userInfo.ID;
            docStatusInfo.OperatorName = userInfo.Name;
            docStatusInfo.OperateTime = SysTimeHelper.Instance.Now;
            return docStatusInfo;
        }

        public short CloseDocument()
        {
            // UnlockDocument reads m_document, so it must run before the fields are cleared. Its
            // result is ignored and the close always returns 0.
            UnlockDocument();

            m_document = null;
            m_documents = null;
            medEditor1.CloseDocument();
            return 0;
        }

        public short SaveAsDocument()
        {
            if (this.medEditor1 == null || this.medEditor1.IsDisposed)
            {
                GlobalMethods.MessageBox.Show("当前没有可导出的文档!");
                return 1;
            }

            // Repaints the host control before the editor's export runs.
            MedDocCtrl.Update();
            return this.medEditor1.ExportDocument();
        }

        public short SaveAsTemplet()
        {
            if (m_document == null || m_document.DocState == DocumentState.Unknown)
                return 1;
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
                return 1;

            MedDocCtrl.Update();
            TempletManageForm dlg = new TempletManageForm();
            dlg.Text = "另存为病历模板";
            dlg.ShowAsSaveMode = true;
            dlg.DocTypeID = m_document.DocTypeID;
            // Cancelling the template dialog returns 2 without generating anything.
            if (dlg.ShowDialog() != DialogResult.OK)
                return 2;

            this.Update();

            byte[] byteDocData = null;
            // Unlike SaveDocument, no signing, server document update or state change follows.
            // Only the bytes go to the user template store.
            short shRet = medEditor1.SaveDocument(false, false, ref byteDocData);
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("文档处理器生成文档失败!");
                return shRet;
            }

            TempletInfo templetInfo = dlg.TempletInfo;
            shRet = DataAccess.SaveUserTemplet(templetInfo, byteDocData);
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("病历模板保存失败!");
                return shRet;
            }

            // Tells the host which record the template was made from, along with the new
            // template's ID and name.
            MedDocCtrl.OnUserTempletSaved(new UserTempletSavedEventArgs(m_document.DocID,
                templetInfo.TempletID, templetInfo.TempletName));
            return 0;
        }

        public short DeleteDocument()
        {
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed || m_document == null)
                return 1;

            //修订状态的文档删除其上一个版本
            MedDocInfo medDocInfo = m_document.ToDocInfo();
            // A record in Revision deletes under its previous version ID. Other states delete
            // under the current DocID.
            if (m_document.DocState == DocumentState.Revision)
                medDocInfo.DocID = m_document.GetPrevVersionID();
            DocumentInfo delDocInfo = DocumentInfo.Create(medDocInfo, false);

            // Status "2" requests deletion on the server. On failure the server's StatusDesc is
            // shown and the tab stays open.
            DocStatusInfo docStatusInfo = CreateStatusInfo(delDocInfo.DocID, "2");
            short shRet = DataAccess.SetDocStatusInfo(ref docStatusInfo);
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show(string.Format("文档删除失败!{0}!", docStatusInfo.StatusDesc));
                return shRet;
            }

            MedDocCtrl.OnDocCanceled(DocCanceledEventArgs.Create(delDocInfo,
                SystemParam.Instance.UserInfo, docStatusInfo.OperateTime));

            // The record is marked as saved before the host closes the tab, and the result of that
            // close is returned.
            m_document.HandleDocumentSaved();
            return MedDocCtrl.CloseDocument(this, false, true);
        }

        public void VerifySignature()
        {
            if (m_document == null || m_document.DocState == DocumentState.Unknown)
            {
                GlobalMethods.MessageBox.Show("当前病历信息非法,无法验证签名!");
                return;
            }
            // Signatures are checked only in read-only view. Editing or new records are turned
            // away with a prompt.
            if (m_document.DocState != DocumentState.ReadOnly)
            {
                GlobalMethods.MessageBox.Show("请先切换到浏览状态,再验证签名!", MessageBoxIcon.Information);
                return;
            }

            SignHelper.Instance.VerifySign(m_document);
        }

        public short ImportSmallTemplet()
        {
            medEditor1.Focus();
            // Pastes the clipboard into the editor. When Paste returns 0, an empty string is
            // inserted afterwards. The clipboard is then cleared, and an exception while clearing
            // is logged and returns 3.
            if (medEditor1.Paste() == 0)
                medEditor1.InsertString(string.Empty);

            try
            {
                Clipboard.Clear();
                return 0;
            }
            catch (Exception ex)
            {
                LogManager.Instance.WriteLog("EMRPadXDocForm.ImportSmallTemplet", null, null, ex);
                return 3;
            }
        }

        public DocumentInfo GetDocInfoAtCaret()
        {
            // Maps the caret back to one of the combined records by DocID. Returns null outside
            // combined views, when the editor cannot report an ID, or when no record has that ID.
            if (m_documents == null || m_documents.Length <= 0)
                return null;

            string szDocID = null;
            if (medEditor1.GetDocIDAtCaret(ref szDocID) != 0)
                return null;

            for (int i = 0; i < m_documents.Length; i++)
            {
                if (m_documents[i].DocID == szDocID)
                    return m_documents[i];
            }
            return null;
        }

        public short GetDocumentXml(ref string szDocumentXml)
        {
            string szDocData = null;
            short shRet = this.medEditor1.ExportAsXmlData(ref szDocData);
            if (shRet != 0)
                return shRet;

            // The whole document is exported as XML and only the text of the /EmrDoc/DocBody node
            // is returned. 3 means the export could not be loaded as XML, and 1 that the node was
            // not found.
            System.Xml.XmlDocument xmlDoc = GlobalMethods.Xml.GetXmlDocumentByData(szDocData);
            if (xmlDoc == null)
                return 3;

            if (!GlobalMethods.Xml.GetXmlNodeXmlText(xmlDoc, "/EmrDoc/DocBody", ref szDocumentXml))
                return 1;
            return 0;
        }
        #endregion

        #region Combin Documents
        public short CombinDocuments(DocumentInfo[] documents, int nPrintFromIndex, string szDocTitle)
        {
            // Both fields are stored before validation, so even an empty array replaces the
            // previous set. Index 0 is the main document and the rest are appended after it.
            this.m_documents = documents;
            this.m_nPrintFromIndex = nPrintFromIndex;

            if (documents == null || documents.Length <= 0)
                return 2;
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
                return 2;

            DocumentInfo mainDocument = documents[0];
            // The progress bar has one step per record. Record i reports step i+1, and the main
            // document reports step 1.
            WorkProcess.Instance.Initialize(this, documents.Length,
                string.Format("正在下载“{0}”，请稍候...", mainDocument.DocTitle));

            byte[] byteDocData = null;
            short shRet = DataAccess.GetDocByID(mainDocument.DocID, ref byteDocData);
            if (shRet != 0)
            {
                WorkProcess.Instance.Close();
                GlobalMethods.MessageBox.Show(this, string.Format("文档“{0}”下载失败!", mainDocument.DocTitle));
                return 1;
            }
            if (WorkProcess.Instance.Canceled)
            {
                WorkProcess.Instance.Close();
                return 2;
            }

            WorkProcess.Instance.Show(string.Format("正在打开“{0}”，请稍候...", mainDocument.DocTitle), 1);
            medEditor1.UserInfo = SystemParam.Instance.UserInfo;
            medEditor1.PatientInfo = SystemParam.Instance.PatientInfo;
            medEditor1.VisitInfo = SystemParam.Instance.VisitInfo;
            // The main document is flagged for printing only when nPrintFromIndex is 0 or less.
            shRet = medEditor1.InitCombinDisplay(byteDocData, mainDocument.DocID,
                mainDocument.DocTitle, 0 >= nPrintFromIndex);
            if (shRet != 0)
            {
                WorkProcess.Instance.Close();
                GlobalMethods.MessageBox.Show(this, string.Format("文档“{0}”加载失败!", mainDocument.DocTitle));
                return 1;
            }

            DocTypeInfo lastDocTypeInfo = null;
            // Holds the previous record's type, so its IsEndEmpty setting can add blank pages
            // before the next record.
            SysCache.DocTypeCache.Instance.GetDocTypeInfo(mainDocument.DocTypeID, ref lastDocTypeInfo);
            for (int i = 1; i < documents.Length; i++)
            {
                DocumentInfo currDocument = documents[i];
                // Cancel is checked between download, padding and append. A cancel keeps what has
                // already been appended, and the final refresh still runs.
                if (WorkProcess.Instance.Canceled)
                    break;
                WorkProcess.Instance.Show(string.Format("正在下载“{0}”，请稍候...", currDocument.DocTitle), i + 1);

                byteDocData = null;
                shRet = DataAccess.GetDocByID(currDocument.DocID, ref byteDocData);
                // After a failed download the user is asked whether to continue. Yes goes on with
                // the remaining steps for this record, and any other answer stops the loop.
                if (shRet != 0 && GlobalMethods.MessageBox.Show(
                    string.Format("“{0}”文档数据下载失败!是否继续？", currDocument.DocTitle),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    break;

                if (WorkProcess.Instance.Canceled)
                    break;
                WorkProcess.Instance.Show(string.Format("正在打开“{0}”，请稍候...", currDocument.DocTitle), i + 1);

                //整页病历或上一份病历须以空白页结束时,补足空白页使本病历从奇数页开始
                bool bNeedPrint = (i >= nPrintFromIndex);
                DocTypeInfo docTypeInfo = null;
                SysCache.DocTypeCache.Instance.GetDocTypeInfo(currDocument.DocTypeID, ref docTypeInfo);
                if ((docTypeInfo != null && docTypeInfo.IsTotalPage) ||
                    (lastDocTypeInfo != null && lastDocTypeInfo.IsEndEmpty))
                {
                    // The page count is read only for paged layouts, after a refresh. In
                    // Continuous layout it stays 0.
                    int nTotalPageCount = 0;
                    if (medEditor1.PageSettings.PageLayout != PageLayout.Continuous)
                    {
                        medEditor1.RefreshCombinDisplay();
                        medEditor1.GetPageCount(ref nTotalPageCount);
                    }
                    // An even page count adds one blank page and an odd count adds two. For
                    // example, 4 pages gives 1 blank page, while 5 pages gives 2, as does 0 in
                    // Continuous layout.
                    int nBlankCount = (nTotalPageCount % 2 == 0) ? 1 : 2;
                    for (int j = 0; j < nBlankCount; j++)
                        medEditor1.AppendToCombinDisplay(null, "BLANK", "空白病历", bNeedPrint);
                }
                // Updated even when the lookup found nothing, so a missing type turns off the
                // end-blank rule for the next record.
                lastDocTypeInfo = docTypeInfo;

                if (WorkProcess.Instance.Canceled)
                    break;
                shRet = medEditor1.AppendToCombinDisplay(byteDocData, currDocument.DocID,
                    currDocument.DocTitle, bNeedPrint);
                if (shRet != 0 && GlobalMethods.MessageBox.Show(
                    string.Format("“{0}”文档数据加载失败!是否继续？", currDocument.DocTitle),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    break;
            }
            // Runs whether the loop finished or broke early. The method returns 0 even when some
            // records were skipped or the user cancelled partway.
            medEditor1.RefreshCombinDisplay();

            WorkProcess.Instance.Close();
            return 0;
        }

        public short ReCombinDocuments()
        {
            if (m_document == null || m_document.DocState == DocumentState.Unknown)
                return 1;
            // Records that are not combined have nothing to rebuild, and this counts as success.
            if (!m_document.IsCombinDoc || m_documents == null || m_documents.Length <= 0)
                return 0;

            // Copies are taken before the host closes the document and are written back to the
            // fields once refreshed.
            DocumentInfo refrDoc = this.m_document;
            DocumentInfo[] refrDocs = this.m_documents;

            int nPageNo = 1;
            // The current page is remembered so the rebuilt view can return to it. It stays 1 if
            // the editor leaves it unchanged.
            medEditor1.GetCurrentPageNo(ref nPageNo);

            // If the host refuses to close, this returns 2 without touching the server.
            short shRet = MedDocCtrl.CloseDocument(this, true, false);
            if (shRet != 0)
                return 2;

            //将每份病历替换为其所在病历集的最新版本
            WorkProcess.Instance.Initialize(this, refrDocs.Length, "正在更新待刷新文档，请稍候...");
            for (int i = 0; i < refrDocs.Length; i++)
            {
                if (refrDocs[i] == null)
                    continue;
                MedDocInfo latestDocInfo = null;
                // Each record is swapped for the latest version of its document set. If the lookup
                // gives nothing, the old entry stays. refrDoc follows its own set, so m_document
                // also ends on the latest version.
                DataAccess.GetLatestDocID(refrDocs[i].DocSetID, ref latestDocInfo);
                if (latestDocInfo != null)
                    refrDocs[i] = DocumentInfo.Create(latestDocInfo, true);
                if (refrDocs[i] != null && refrDoc.DocSetID == refrDocs[i].DocSetID)
                    refrDoc = refrDocs[i];
            }

            this.m_document = refrDoc;
            this.m_documents = refrDocs;
            // Rebuilds with the saved print split and then jumps to the remembered page, even if
            // the rebuild returned early.
            shRet = CombinDocuments(refrDocs, m_nPrintFromIndex, string.Empty);

            medEditor1.GotoPageNo(nPageNo);
            return shRet;
        }
        #endregion

        #region Event Handlers
        private void medEditor1_DocumentChanged(object sender, EventArgs e)
        {
            // Any change marks a cached copy as stale. The title is rebuilt only when IsModified
            // differs from the last value seen, so the first edit adds " *" once instead of on
            // every keystroke.
            this.m_bDocumentCached = false;
            if (this.m_bDocIsModified == medEditor1.IsModified)
                return;

            RefreshFormTitle(null);
            this.m_bDocIsModified = medEditor1.IsModified;
        }

        private void medEditor1_CustomPopupMenu(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
                return;
            // Shows the host's shared context menu at the mouse position converted to editor
            // coordinates. Nothing shows if the host is gone.
            MedDocCtrl.DocumentContextMenu.Show(this.medEditor1,
                this.medEditor1.PointToClient(Control.MousePosition));
        }
        #endregion

        #region Windows Form Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.medEditor1 = new JalleRix.PadWrapper.EMRPadX.EMRPadXCtrl();
            this.SuspendLayout();
            // 
            // medEditor1
            // 
            this.medEditor1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.medEditor1.Location = new System.Drawing.Point(0, 2);
            this.medEditor1.Name = "medEditor1";
            this.medEditor1.Size = new System.Drawing.Size(744, 500);
            this.medEditor1.TabIndex = 0;
            // 
            // EMRPadXDocForm
            // 
            this.ClientSize = new System.Drawing.Size(744, 502);
            this.Controls.Add(this.medEditor1);
            this.Name = "EMRPadXDocForm";
            this.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.Text = "病历文档";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
