/*
 * Hosts one medical record, or a combined view of several, inside a docked form that wraps an
 * embedded editor control, and drives that record's lifecycle against the server and the local
 * cache. Content reaches the editor by creating from template or cache bytes, opening by ID, or
 * combining a list of downloaded documents with optional blank filler pages. Editing locks the
 * server copy by setting its status to "1" before switching the editor to revision. Saving takes
 * the editor's bytes, signs them, stores them by the prior DocState, then makes the editor
 * read-only and raises events on MedDocCtrl. Cancel, close and delete release or mark the server
 * status and close through MedDocCtrl; most methods first check m_document, its DocState and the
 * shared SystemParam user, patient and visit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using JalleRix.Common;

using JalleRix.DataLayer;

using JalleRix.PadWrapper;
using JalleRix.MedDoc.Dialogs;
using JalleRix.MedDoc.DockForms;
using JalleRix.MedDoc.Utility;

using JalleRix.CtrlsLib;

namespace JalleRix.MedDoc.Document
{
    /// <summary>
    /// 代表一个病历表单
    /// </summary>
    internal class BaodianDocForm : DockContentBase, IDocumentForm
    {
        #region Fields
        /// <summary>
        /// The record this form shows; most operations read its DocState to decide whether to act
        /// at all. In a combined view it is the main document, assigned by the caller or by
        /// ReCombinDocuments.
        /// </summary>
        private DocumentInfo m_document;
        /// <summary>
        /// Documents of a combined view in the order they were appended; set by CombinDocuments,
        /// searched by GetDocInfoAtCaret, reused by ReCombinDocuments and cleared by CloseDocument.
        /// </summary>
        private DocumentInfo[] m_documents;
        /// <summary>
        /// True when the editor content came from a local cache file: set by CreateDocument(string)
        /// and by CheckOpenCacheDoc once the user accepts a cache, cleared by the template paths
        /// and after a successful server save.
        /// </summary>
        private bool m_bFromCache;
        /// <summary>
        /// Cleared on every editor DocumentChanged event, so it stays true only until the next edit
        /// after an outside caller sets it.
        /// </summary>
        private bool m_bDocumentCached;
        /// <summary>
        /// Print start index kept from CombinDocuments so ReCombinDocuments can rebuild with the
        /// same print range.
        /// </summary>
        private int m_nPrintFromIndex;
        /// <summary>
        /// Last IsModified value the tab title reflected; lets the change handler refresh the title
        /// only when the flag flips. OnDocumentStateChanged resets it to false.
        /// </summary>
        private bool m_bDocIsModified;
        private System.ComponentModel.IContainer components;
        private JalleRix.PadWrapper.Baodian.BaodianCtrl medEditor1;

        /// <summary>
        /// Starts true and nothing in this form changes it; it is only read through NeedAutoCache.
        /// </summary>
        private bool m_bNeedAutoCache = true;

        #endregion 

        #region Constructor
        /// <summary>
        /// Limits docking to the document area and wires the editor's events so edits refresh the
        /// title and right-clicks open MedDocCtrl's context menu.
        /// </summary>
        public BaodianDocForm(MedDocCtrl medDocCtrl):base(medDocCtrl)
        {   
            // Must run first, because it creates medEditor1, which every following line uses.
            InitializeComponent();

            //Set Attributes of DockContent
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.Document;
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Document;

            //Set Attributes of Editor Control
            this.medEditor1.BackColor = SystemColors.AppWorkspace;
            // Every content change goes to medEditor1_DocumentChanged, which keeps
            // m_bDocumentCached and the title star in step with the editor.
            this.medEditor1.DocumentChanged += new DocumentChangedHandler(medEditor1_DocumentChanged);
            this.medEditor1.CustomPopupMenu += new EventHandler(medEditor1_CustomPopupMenu);
        }
        #endregion 

        #region Public Properties
        /// <summary>
        /// The setter only stores the reference; it does not load anything into the editor, so
        /// callers must follow with a create or open call.
        /// </summary>
        public DocumentInfo Document
        {
            get { return this.m_document; }
            set { this.m_document = value; }
        }
        public DocumentInfo[] Documents
        {
            get { return this.m_documents; }
        }

        /// <summary>
        /// Always reports BaodianDocument, whatever content is loaded.
        /// </summary>
        public DocumentType DocumentType
        {
            get { return DocumentType.BaodianDocument; }
        }

        /// <summary>
        /// Returns null once the control is disposed, so IsNeedSaved treats a disposed editor as
        /// nothing to save.
        /// </summary>
        public IMedEditor MedEditor
        {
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
            get { return this.m_bNeedAutoCache; }
        }

        public bool DocumentCached
        {
            get { return m_bDocumentCached; }
            set { m_bDocumentCached = value; }
        }

        /// <summary>
        /// True only when the editor holds modified content, a current patient and visit exist, the
        /// document is in an editable state and it belongs to that patient's current visit. Any
        /// earlier check that fails returns false.
        /// </summary>
        public bool IsNeedSaved
        {
            get
            {
                //文档处理器未加载文档或定义文档处理器未修改文档。
                if (MedEditor == null || !MedEditor.IsModified)
                {
                    return false;
                }

                //当前正在编辑的病历不属于当前病人的当前就诊。不需要保持
                PatientInfo patientInfo = SystemParam.Instance.PatientInfo;
                VisitInfo visitInfo = SystemParam.Instance.VisitInfo;
                if (patientInfo == null || visitInfo == null)
                {
                    return false;
                }
                if (m_document == null)
                {
                    return false;
                }

                //未切换到待编辑状态，表示文档并未真正被修改。
                //2009年6月10日修改：DocumentState.Unknown状态
                if (m_document.DocState == DataLayer.DocumentState.Unknown)
                {
                    return false;
                }

                //段落过滤状态不需要保存
                if (m_document.DocState == DataLayer.DocumentState.Filtered)
                {
                    return false;
                }

                //需要保存的文档必须与当前病人信息一致
                if (m_document.VisitType == "IP")
                {
                    // Inpatient ("IP") records match by patient ID and visit ID; string.Equals
                    // gives false when exactly one side is null, and true when both are null.
                    return string.Equals(m_document.PatientID, patientInfo.ID) &&
                        string.Equals(m_document.VisitID, visitInfo.ID);
                }
                else
                {
                    // Any other visit type matches by patient ID and exact visit time, so the same
                    // patient with a visit time differing by one minute gives false.
                    return string.Equals(m_document.PatientID, patientInfo.ID) &&
                        (m_document.VisitTime == visitInfo.Time);
                }
            }
        }
        #endregion 

        #region OnEvents
        protected override void OnShown(EventArgs e)
        {
            // Base handling runs first; the editor settings below are then taken from the shared
            // SystemParam, which may differ per logged-in user.
            base.OnShown(e);
            //需要在Shown时重新设置一次缺省字体
            medEditor1.SetDefaultFont(SystemParam.Instance.SystemOption.DefaultFontName,
                SystemParam.Instance.SystemOption.DefaultFontSize,
                SystemParam.Instance.SystemOption.DefaultLineSpace);

            //标签颜色
            medEditor1.ElementTagColor = SystemParam.Instance.ElementTagColor;

            //Document management for dept and medLib
            this.medEditor1.ManageDeptLib =
                SystemParam.Instance.UserRight.ManageDeptElement.Value &&
                SystemParam.Instance.UserRight.ManageDeptPicture.Value;
            // Both switches need two rights together: department library management needs the
            // department element and picture rights, and public library management needs the
            // all-element and all-picture rights; either right alone leaves it off.
            this.medEditor1.ManagePublicLib =
                SystemParam.Instance.UserRight.ManageAllElement.Value &&
                SystemParam.Instance.UserRight.ManageAllPicture.Value;
        }

        /// <summary>
        /// Passes focus straight to the editor so keystrokes land in the document, not the form
        /// shell.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (this.medEditor1 != null && !this.medEditor1.IsDisposed)
                this.medEditor1.Focus();
        }

        /// <summary>
        /// Closing is delegated to MedDocCtrl.CloseDocument; any non-zero result cancels the close
        /// and the form stays open. The wait cursor is restored whatever the result.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
                return;
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);
            short nRet = MedDocCtrl.CloseDocument(this, true, false);
            e.Cancel = (nRet != 0);
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Renames the tab only when the event's CurrDocID equals this form's DocID, so other open
        /// forms ignore title changes that are not theirs.
        /// </summary>
        protected override void OnDocTitleModified(DocTitleModifiedEventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
                return;

            //当前编辑的不是该文档
            if (m_document == null)
                return;
            if (!m_document.DocID.Equals(e.CurrDocID))
                return;

            //修改文档的展现标题
            m_document.ModifyDocumentTitle(e.DocTitle);
            RefreshFormTitle(null);
        }
        #endregion

        #region RefreshUI
        /// <summary>
        /// Acts only when this form is the activated one and not disposed, so the editor of a
        /// background tab does not take focus.
        /// </summary>
        protected override void OnActiveDocumentChanged()
        {
            if (this.IsDisposed || !this.IsActivated)
                return;

            if (this.medEditor1 != null && !this.medEditor1.IsDisposed)
                this.medEditor1.Focus();
        }
        #endregion

        #region OnDocEvents
        /// <summary>
        /// Resetting m_bDocIsModified makes the next DocumentChanged event compare against false,
        /// so a state change always leaves the star to be re-evaluated; the title refresh itself
        /// happens only for the active form.
        /// </summary>
        protected override void OnDocumentStateChanged()
        {
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
                return;

            m_bDocIsModified = false;
            if (MedDocCtrl.ActiveDocument == this)
                RefreshFormTitle(null);
        }
        /// <summary>
        /// Builds the tab text from the given title, else the document title, else "无主题", then adds
        /// state suffixes. Example: a New record with unsaved edits gets "(新) *"; a Filtered
        /// combined record gets "(合并,浏览)".
        /// </summary>
        public void RefreshFormTitle(string szDocTitle)
        {
            string szDocDisplayTitle = szDocTitle;
            if (!GlobalMethods.AppMisc.IsEmptyString(szDocDisplayTitle))
            {
                szDocDisplayTitle = szDocTitle;
            }
            else
            {
                if (m_document == null)
                    szDocDisplayTitle = "无主题";
                else
                    szDocDisplayTitle = m_document.DocTitle;
            }

            // No document, Unknown and Filtered are browse states: they get a browse suffix and
            // never the modified star.
            if (m_document == null ||
                m_document.DocState == DataLayer.DocumentState.Unknown ||
                m_document.DocState == DataLayer.DocumentState.Filtered)
            {
                if (m_document != null && m_document.IsCombinDoc)
                    szDocDisplayTitle += "(合并,浏览)";
                else
                    szDocDisplayTitle += "(浏览)";
            }
            else
            {
                if (m_document != null && m_document.IsCombinDoc)
                    szDocDisplayTitle += "(合并)";
                if (m_document.DocState == DataLayer.DocumentState.New)
                    szDocDisplayTitle += "(新)";
                // The star follows the editor's own IsModified flag, not m_bDocIsModified.
                if (this.medEditor1.IsModified)
                    szDocDisplayTitle += " *";
            }
            base.TabText = szDocDisplayTitle;

            // The subhead shows the creator and the display time as month and day without leading
            // zeros and a 24-hour clock.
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
        /// <param name="szLocalFile"></param>
        /// <returns>0表示成功完成，1表示失败</returns>
        public short CreateDocument(string szLocalFile)
        {
            // The flag is set before the file is read, so it stays true even when reading fails
            // and 1 is returned.
            m_bFromCache = true;
            
            //下载病历文档
            byte[] byteSmdfData = null;
            bool bRet = GlobalMethods.IO.GetFileBytes(szLocalFile, ref byteSmdfData);
            if (bRet == false)
            {
                GlobalMethods.MessageBox.Show("无法从本地缓存文件创建文档!文件读取失败!");
                return 1;
            }

            return CreateDocument(byteSmdfData);
        }
        /// <summary>
        /// Builds from the document type's system template fetched through TempletCache. Returns 1
        /// for a null type or empty type ID, and the cache's own non-zero code when the download
        /// fails.
        /// </summary>
        public short CreateDocument(JalleRix.DataLayer.DocTypeInfo docTypeInfo)
        {
            m_bFromCache = false;

            if (docTypeInfo == null || GlobalMethods.AppMisc.IsEmptyString(docTypeInfo.DocTypeID))
                return 1;
            string szDocTypeID = docTypeInfo.DocTypeID;

            //下载病历文档
            byte[] byteSmdfData = null;
            short shRet = SysCache.TempletCache.Instance.GetSystemTemplet(docTypeInfo, ref byteSmdfData);
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("无法从缺省模板创建文档!模板文件下载失败!");
                return shRet;
            }

            return CreateDocument(byteSmdfData);
        }
        /// <summary>
        /// Same flow as the type overload, but with a user template; the failure message names the
        /// template.
        /// </summary>
        public short CreateDocument(JalleRix.DataLayer.TempletInfo templetInfo)
        {
            m_bFromCache = false;

            if (templetInfo == null || GlobalMethods.AppMisc.IsEmptyString(templetInfo.TempletID))
                return 1;

            //下载病历文档
            byte[] byteSmdfData = null;
            short shRet = SysCache.TempletCache.Instance.GetUserTemplet(templetInfo, ref byteSmdfData);
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show(string.Format("无法从“{0}”模板创建文档!模板文件下载失败!",
                    templetInfo.TempletName));
                return shRet;
            }

            return CreateDocument(byteSmdfData);
        }
        /// <summary>
        /// Shared by all create overloads. Needs m_document set with a non-empty DocID and a live
        /// MedDocCtrl, so callers must assign Document before calling. The editor receives the
        /// current user, patient and visit before the bytes are loaded.
        /// </summary>
        private short CreateDocument(byte[] byteSmdfData)
        {
            if (m_document == null || GlobalMethods.AppMisc.IsEmptyString(m_document.DocID))
                return 1;
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
                return 1;

            string szDocID = m_document.DocID;
            string szDocTypeID = m_document.DocTypeID;
            string szDocTitle = m_document.DocTitle;
            medEditor1.UserInfo = SystemParam.Instance.UserInfo;
            medEditor1.PatientInfo = SystemParam.Instance.PatientInfo;
            medEditor1.VisitInfo = SystemParam.Instance.VisitInfo;

            //创建文档
            string szDocAuthorID = null;
            // The author ID passed is null; the editor's result code is returned unchanged, with a
            // message on failure.
            short shRet = medEditor1.CreateDocument(byteSmdfData, szDocID, szDocTitle, szDocAuthorID);
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("无法创建文档!文档模板数据加载失败!");
            }
            return shRet;
        }
        /// <summary>
        /// Returns 0 without doing anything when there is no document or it is Unknown or Filtered.
        /// Otherwise the order is: type lookup, extract editor bytes, sign, store on the server,
        /// set read-only, then notify.
        /// </summary>
        public short SaveDocument()
        {
            if (m_document == null ||
                m_document.DocState == DataLayer.DocumentState.Unknown ||
                m_document.DocState == DataLayer.DocumentState.Filtered)
            {
                return 0;
            }
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
                return 0;

            JalleRix.DataLayer.DocTypeInfo docTypeInfo = null;
            // The cache call's return code is ignored; only a null type result stops the save.
            SysCache.DocTypeCache.Instance.GetDocTypeInfo(m_document.DocTypeID, ref docTypeInfo);
            if (docTypeInfo == null)
            {
                GlobalMethods.MessageBox.Show("无法保存病历文档,未查询到病历类型信息!");
                return 1;
            }

            //用于解决：段落过滤切换时，Editor的Modified状态被清除的情况。
            this.medEditor1.SetMutliDocRefresh(true);
            // Forcing IsModified makes the editor produce data even when a filter switch has
            // cleared the flag.
            if (!this.medEditor1.IsModified)
            {
                this.medEditor1.IsModified = true;
            }

            //从文档处理器获得病例数据
            byte[] byteSmdfData = null;
            short shRet = medEditor1.SaveDocument(true, true, ref byteSmdfData);  
            // The multi-document refresh mode is switched off right after extraction, whether or
            // not extraction succeeded.
            medEditor1.SetMutliDocRefresh(false);
            // On extraction failure every document is cached locally; code 2 returns silently,
            // other codes also show a message.
            if (shRet != 0)
            {
                SysCache.DocumentCache.Instance.CacheDocuments();
                if (shRet != 2)
                {
                    GlobalMethods.MessageBox.Show("文档生成失败,已暂存到本地,请重启编辑器后重试!");
                }
                return shRet;
            }

            //对病例数据进行签名
            shRet = SignHelper.Instance.SignDocument(m_document, ref byteSmdfData);
            // A signing result of 2 returns at once, without local caching or a message; any other
            // non-zero result caches and reports.
            if (shRet == 2)
                return 2;
            if (shRet != 0)
            {
                SysCache.DocumentCache.Instance.CacheDocuments();
                if (shRet != 2)
                {
                    GlobalMethods.MessageBox.Show("文档数据签名时失败,已暂存到本地,请重启编辑器后重试!");
                }
                return shRet;
            }

            //从服务端保存病历数据
            DataLayer.DocumentState nPrevDocState = m_document.DocState;
            JalleRix.DataLayer.MedDocInfo medDocInfo = m_document.ToDocInfo();
            if (nPrevDocState == DocumentState.New)
            {
                shRet = DataAccess.SaveDoc(medDocInfo, byteSmdfData);
            }
            else if (nPrevDocState == DataLayer.DocumentState.Editing)
            {
                shRet = DataAccess.UpdateDoc(m_document.DocID, medDocInfo, byteSmdfData);
            }
            else
            {
                shRet = DataAccess.UpdateDoc(m_document.GetPrevVersionID(),
                    medDocInfo, byteSmdfData);
            }

            // A server failure caches all documents locally and returns the server's code.
            if (shRet != 0)
            {
                SysCache.DocumentCache.Instance.CacheDocuments();
                GlobalMethods.MessageBox.Show("文档保存失败,已自动暂存到本地,请重启编辑器后重试!");
                return shRet;
            }
            
            //设置文档为只读状态
            m_bFromCache = false;
            // A non-combined record is switched to read-only directly; a combined one goes through
            // ReviseCombinDoc with its own DocID on both sides. Failure here only shows a message
            // and the save still returns 0.
            if (!m_document.IsCombinDoc)
            {
                shRet = medEditor1.SetReadonlyState(true);
            }
            else
            {
                shRet = medEditor1.ReviseCombinDoc(m_document.DocID, m_document.DocID,
                    true, false);
            }
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("文档保存成功!但无法将病历切换为只读状态!");
            }

            //这里需要先进行方法调用，于事件通知
            m_document.HandleDocumentSaved();
            // nPrevDocState, captured before the save, picks the event below rather than the
            // document's current state.
            MedDocCtrl.OnDocStateChanged(EventArgs.Empty);

            //发送文档更新事件通知
            UserInfo modifier = SystemParam.Instance.UserInfo;
            // New records raise OnDocSaved; others raise OnDocUpdated with the replaced ID, which
            // is the previous version ID for Revision and the same DocID for Editing.
            if (nPrevDocState == DataLayer.DocumentState.New)
            {
                MedDocCtrl.OnDocSaved(DocSavedEventArgs.Create(m_document,
                    modifier, string.Empty));
            }
            else
            {
                string szPrevDocID = string.Empty;
                if (nPrevDocState == DataLayer.DocumentState.Revision)
                {
                    szPrevDocID = m_document.GetPrevVersionID();
                }
                else
                {
                    szPrevDocID = m_document.DocID;
                }

                MedDocCtrl.OnDocUpdated(DocUpdatedEventArgs.Create(m_document,
                    modifier, szPrevDocID, string.Empty));
            }

            return 0;
        }

        public short OpenDocument(DocumentInfo document)
        {
            // The document is stored before validation, so the form keeps a reference even when
            // opening fails.
            m_document = document;
            if (document == null || GlobalMethods.AppMisc.IsEmptyString(document.DocID))
            {
                GlobalMethods.MessageBox.Show("无法打开文档!文档信息非法!");
                return 1;
            }

            //下载病历文档
            byte[] byteDocBuffer = null;
            short shRet = DataAccess.GetDocByID(document.DocID, ref byteDocBuffer);
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("无法打开文档!文档数据下载失败!");
                return shRet;
            }

            UserInfo modifier = SystemParam.Instance.UserInfo;
            PatientInfo patientInfo = SystemParam.Instance.PatientInfo;
            VisitInfo visitInfo = SystemParam.Instance.VisitInfo;
            bool bEditingTrace = false;
            // Edit tracing is turned on only when the option is enabled and the current user
            // differs from the last modifier; for example, a user reopening their own record gets
            // no tracing.
            if (modifier.ID != document.ModifierID && SystemParam.Instance.SystemOption.EditTraceEnabled)
                bEditingTrace = true;

            //加载病历文档
            medEditor1.UserInfo = modifier;
            medEditor1.PatientInfo = patientInfo;
            medEditor1.VisitInfo = visitInfo;
            // Returns the editor's code after a failure message, or 0 when loading succeeds.
            shRet = medEditor1.OpenDocument(byteDocBuffer, bEditingTrace, 
                document.DocID, document.DocTitle);
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("无法打开文档!文档数据加载失败!");
            }
            return shRet;
        }

        /// <summary>
        /// Picks the paper matching the editor's page width and height, falls back to an empty
        /// PaperInfo, and uses the current system default printer when none is configured.
        /// Cancelling the optional printer dialog returns 2.
        /// </summary>
        public short PrintDocument(bool bShowPrintSetting)
        {
            //根据病历的设置，切换打印机的默认纸张大小
            float fPageWidth = medEditor1.PageSettings.Width;
            float fPageHeight = medEditor1.PageSettings.Height;
            DataLayer.PaperInfo paperInfo =
                DataLayer.PaperHelper.Instance.GetPaperInfo(fPageWidth, fPageHeight);
            if (paperInfo == null)
            {
                paperInfo = new DataLayer.PaperInfo();
            }

            //重置系统打印机为无纸张的系统打印机时，打印纸张不会自动切换
            string szPrevPrinter = GlobalMethods.Win32.GetSysDefaultPrinter();
            if (GlobalMethods.AppMisc.IsEmptyString(paperInfo.Printer))
            {
                paperInfo.Printer = szPrevPrinter;
            }

            //设置病历的打印参数
            DataLayer.PrintSettings printSettings = null;
            if (bShowPrintSetting)
            {
                SelectPrinterForm dlg = new SelectPrinterForm();
                dlg.SelectedPrinter = paperInfo.Printer;
                if (dlg.ShowDialog() != DialogResult.OK)
                    return 2;

                // Repaints the form after the dialog closes so the area it covered is redrawn
                // before printing starts.
                this.Update();
                paperInfo.Printer = dlg.SelectedPrinter;
            }

            //根据打印机名称，执行系统打印机切换
            //打印机切换将影响到打印的纸张大小
            if (!GlobalMethods.AppMisc.IsEmptyString(paperInfo.Printer) &&
                paperInfo.Printer != szPrevPrinter)
            {
                // The system default printer is switched only when a printer is named and differs
                // from the current one; the comparison is case-sensitive.
                GlobalMethods.Win32.SetSysDefaultPrinter(paperInfo.Printer);
            }

            //执行打印
            medEditor1.PrintDocument(printSettings);

            //恢复系统打印机的名称
            if (!GlobalMethods.AppMisc.IsEmptyString(paperInfo.Printer) &&
                paperInfo.Printer != szPrevPrinter)
            {
                // Restores the earlier default under the same condition, so an unchanged printer
                // is never written back.
                GlobalMethods.Win32.SetSysDefaultPrinter(szPrevPrinter);
            }
            return 0;
        }

        /// <summary>
        /// Checks the document type's rights, offers a local cache for non-combined records, locks
        /// the server copy, then switches the editor into revision. Returns 1 for no document,
        /// Unknown state or missing rights.
        /// </summary>
        public short EditDocument()
        {
            if (m_document == null || m_document.DocState == DataLayer.DocumentState.Unknown)
            {
                return 1;
            }
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
                return 1;

            UserInfo userInfo = SystemParam.Instance.UserInfo;
            PatientInfo patientInfo = SystemParam.Instance.PatientInfo;
            VisitInfo visitInfo = SystemParam.Instance.VisitInfo;

            //检查文档修订的用户权限
            JalleRix.DataLayer.DocTypeInfo docTypeInfo = null;
            short shRet = SysCache.DocTypeCache.Instance.GetDocTypeInfo(m_document.DocTypeID, ref docTypeInfo);
            if (shRet != 0 || docTypeInfo == null)
            {
                GlobalMethods.MessageBox.Show("查询当前文档的类型信息失败!无法修订当前文档!");
                return shRet;
            }
            string szDocRight = UserInfo.GetDocRight(userInfo);
            string szApplyEvn = VisitInfo.GetVisitTypeStr(visitInfo);
            // Both DocRight and ApplyEvn of the type must equal the user's right string and the
            // visit-type string exactly; a null on either field denies.
            if (docTypeInfo.DocRight == null || docTypeInfo.DocRight != szDocRight ||
                docTypeInfo.ApplyEvn == null || docTypeInfo.ApplyEvn != szApplyEvn)
            {
                GlobalMethods.MessageBox.Show("您没有权限修订此文档!", MessageBoxIcon.Warning);
                return 1;
            }

            //检查本地缓存，非归并病历可从缓存继续修改
            shRet = 2;
            if (!m_document.IsCombinDoc)
            {
                shRet = CheckOpenCacheDoc();
            }

            if (shRet != 2)
            {
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                return shRet;
            }

            JalleRix.DataLayer.DocStatusInfo docStatusInfo = new JalleRix.DataLayer.DocStatusInfo();
            docStatusInfo.DocID = m_document.DocID;
            // Status "1" locks the server copy. A success may still carry a StatusDesc, which is
            // shown as a warning without stopping the edit.
            docStatusInfo.DocStatus = "1";
            docStatusInfo.OperatorID = userInfo.ID;
            docStatusInfo.OperatorName = userInfo.Name;
            docStatusInfo.OperateTime = SysTimeHelper.Instance.Now;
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
                GlobalMethods.MessageBox.Show(docStatusInfo.StatusDesc,
                    MessageBoxIcon.Warning);
            }

            bool bEditingTrace = false;
            // When the current user was the last modifier, the revision keeps the same DocID;
            // otherwise it takes the next version ID. Tracing additionally needs the option to be
            // enabled.
            string szPrevDocID = m_document.DocID;
            string szNextDocID = m_document.DocID;
            if (SystemParam.Instance.SystemOption.EditTraceEnabled && 
                m_document.ModifierID.Trim() != userInfo.ID)
            {
                bEditingTrace = true;
            }
            if (m_document.ModifierID.Trim() != userInfo.ID)
            {
                szNextDocID = m_document.GetNextVersionID();
            }

            //修订病历文档
            if (m_document.IsCombinDoc)
            {
                shRet = medEditor1.ReviseCombinDoc(szNextDocID, szPrevDocID, false, false);
            }
            else
            {
                shRet = medEditor1.ReviseDocument(szNextDocID, szPrevDocID, 
                    m_document.DocTitle, bEditingTrace);
            }
            // If the editor cannot switch, the lock is released by setting status "0", and that
            // call's result is ignored.
            if (shRet != 0)
            {
                docStatusInfo.DocStatus = "0";
                DataAccess.SetDocStatusInfo(ref docStatusInfo);
                GlobalMethods.MessageBox.Show("无法切换文档状态为可编辑!请稍后重试!");
                return shRet;
            }

            //这里需要先进行方法调用，于事件通知
            m_document.HandleDocumentEdit(userInfo);
            MedDocCtrl.OnDocStateChanged(EventArgs.Empty);
            
            return 0;
        }

        /// <summary>
        /// Returns to the last stored version. Filtered returns 0 at once, since nothing was
        /// changed. Editing reloads under its own DocID; other states (New or Revision) use the
        /// previous version ID.
        /// </summary>
        public short CancelEdit()
        {
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
                return 1;

            if (m_document == null || m_document.DocState == DataLayer.DocumentState.Unknown)
                return 1;
            //Filtered状态，打开之前保存或修订过的病历，无需重新下载；直接关闭即可
            if (m_document.DocState == DataLayer.DocumentState.Filtered)
                return 0;

            //获得之前病历文档的基本信息
            string szPrevDocID = string.Empty;
            if (m_document.DocState == DataLayer.DocumentState.Editing)
            {
                szPrevDocID = m_document.DocID;
            }
            else
            {
                szPrevDocID = m_document.GetPrevVersionID();
            }

            //获得之前版本病历文档的基本信息
            JalleRix.DataLayer.MedDocInfo medDocInfo = null;
            // The stored version's info is fetched first; if that fails, nothing is closed or
            // unlocked and 1 is returned.
            short shRet = DataAccess.GetDocInfo(szPrevDocID, false, ref medDocInfo);
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("文档基本信息下载失败!");
                return 1;
            }

            //归并病历的Canelling状态不应该更改;只需切换显示病历即可
            if (m_document.IsCombinDoc)
            {
                // A combined view stays open: the lock is released, the editor's DocID is renamed
                // back, its modified flag is cleared and m_document is reinitialised from the
                // server info, with no content reload.
                UnlockDocument();

                //为了与服务端定义的归并病历保持一致，归并的病历版本号不能提升。
                //保证病历的归并状态问题
                string szCurrentDocID = m_document.DocID;
                medEditor1.ModifyDocID(szCurrentDocID, szPrevDocID);
                medEditor1.IsModified = false;
                m_document.ReInitialize(medDocInfo, true);
            }
            else
            {
                //首先关闭当前打开的文档
                shRet = MedDocCtrl.CloseDocument(this, true, false);
                if (shRet != 0)
                    return shRet;

                //打开上一个版本的病历
                shRet = OpenDocument(DocumentInfo.Create(medDocInfo, false));
                if (shRet != 0)
                    return shRet;
            }

            //通知状态变更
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

            UserInfo userInfo = SystemParam.Instance.UserInfo;
            if (userInfo == null ||
                m_document == null || m_document.DocState == DataLayer.DocumentState.Unknown ||
                m_document.DocState == DataLayer.DocumentState.New ||
                m_document.DocState == DataLayer.DocumentState.Filtered)
                return 0;

            JalleRix.DataLayer.DocStatusInfo docStatusInfo = new JalleRix.DataLayer.DocStatusInfo();
            if (m_document.DocState == DataLayer.DocumentState.Revision)
            {
                docStatusInfo.DocID = m_document.GetPrevVersionID();
            }
            else
            {
                docStatusInfo.DocID = m_document.DocID;
            }
            
            docStatusInfo.DocStatus = "0";
            docStatusInfo.OperatorID = userInfo.ID;
            docStatusInfo.OperatorName = userInfo.Name;
            docStatusInfo.OperateTime = SysTimeHelper.Instance.Now;

            //解除文档的锁定状态
            short shRet = DataAccess.SetDocStatusInfo(ref docStatusInfo);
            if (shRet != 0)
            {
                string szError = string.Format("无法解除文档的锁定状态!{0}!", docStatusInfo.StatusDesc);
                GlobalMethods.MessageBox.Show(szError, MessageBoxIcon.Warning);
            }
            return shRet;
        }

        /// <summary>
        /// Result codes: 2 means there is no cache or the user declined and the caller proceeds
        /// normally; 1 means a precondition failed or the cache could not be read or opened; 0
        /// means the cache is loaded, locked and editable. It only runs from the Filtered browse
        /// state.
        /// </summary>
        private short CheckOpenCacheDoc()
        {
            m_bFromCache = false;
            if (m_document == null || m_document.DocState != DataLayer.DocumentState.Filtered)
                return 1;
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
                return 1;

            UserInfo modifier = SystemParam.Instance.UserInfo;

            //检查本地是否存在缓存
            DateTime dateTime = DateTime.Now;
            string szCacheFile = string.Empty;
            // The DateTime.Now start value is only a placeholder; a non-zero result means there is
            // no cache for this DocID.
            short shRet = SysCache.DocumentCache.Instance.HasDocumentCache(
                m_document.DocID, ref dateTime, ref szCacheFile);
            if (shRet != 0)
                return 2;

            //用户选择打开缓存
            string szText = string.Format("您在{0}修改过该病历,但未保存,是否在此基础上继续修改？",
                dateTime.ToString("M月d日H点mm分"));
            DialogResult nRet = GlobalMethods.MessageBox.Show(szText,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (nRet == DialogResult.No)
                return 2;

            //读取缓存文件
            m_bFromCache = true;
            byte[] byteDocBuffer = null;
            if (GlobalMethods.IO.GetFileBytes(szCacheFile, ref byteDocBuffer) == false)
            {
                GlobalMethods.MessageBox.Show("无法使用本地缓存!缓存文件内容读取失败!");
                return 1;
            }

            //打开本地缓存
            bool bEditingTrace = false;
            // Same version-ID and tracing rule as EditDocument: the next version ID is used only
            // when another user last modified the record.
            string szDocDisplayID = m_document.DocID;
            if (SystemParam.Instance.SystemOption.EditTraceEnabled && 
                m_document.ModifierID.Trim() != modifier.ID)
            {
                bEditingTrace = true;
            }
            if (m_document.ModifierID.Trim() != modifier.ID)
            {
                szDocDisplayID = m_document.GetNextVersionID();
            }

            shRet = medEditor1.OpenDocument(byteDocBuffer, bEditingTrace,
                szDocDisplayID, m_document.DocTitle);
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("无法使用本地缓存!缓存文件打开失败!");
                return 1;
            }

            //将服务器端病历文档设置为待编辑状态
            JalleRix.DataLayer.DocStatusInfo docStatusInfo = new JalleRix.DataLayer.DocStatusInfo();
            docStatusInfo.DocID = m_document.DocID;
            docStatusInfo.DocStatus = "1";
            docStatusInfo.OperatorID = modifier.ID;
            docStatusInfo.OperatorName = modifier.Name;
            docStatusInfo.OperateTime = DataLayer.SysTimeHelper.Instance.Now;
            // The server lock is taken after the cache is loaded; a refusal shows the server's
            // description and returns its code.
            shRet = DataLayer.DataAccess.SetDocStatusInfo(ref docStatusInfo);
            if (shRet != 0)
            {
                szText = docStatusInfo.StatusDesc;
                if (GlobalMethods.AppMisc.IsEmptyString(szText))
                    szText = "文档锁定失败!无法让您修订,请稍候重试!";

                GlobalMethods.MessageBox.Show(szText, MessageBoxIcon.Warning);
                return shRet;
            }

            //切换文档处理器为可编辑状态
            shRet = medEditor1.SetReadonlyState(false);
            // If the editor stays read-only, the just-taken lock is released again before
            // returning.
            if (shRet != 0)
            {
                docStatusInfo.DocStatus = "0";
                DataLayer.DataAccess.SetDocStatusInfo(ref docStatusInfo);
                GlobalMethods.MessageBox.Show("无法取消当前文档的只读状态!");
                return shRet;
            }

            //这里需要先进行方法调用，于事件通知
            m_document.HandleDocumentEdit(modifier);
            MedDocCtrl.OnDocStateChanged(EventArgs.Empty);
            
            return 0;
        }
        #endregion 

        /// <summary>
        /// Verification is allowed only in the Filtered browse state; Unknown or no document is
        /// reported as invalid, and editable states ask the user to switch first.
        /// </summary>
        public void VerifySignature()
        {
            if (m_document == null || m_document.DocState == DataLayer.DocumentState.Unknown)
            {
                GlobalMethods.MessageBox.Show("当前病历信息非法,无法验证签名!");
                return;
            }
            if (m_document.DocState != DataLayer.DocumentState.Filtered)
            {
                GlobalMethods.MessageBox.Show("请先切换到浏览状态,再验证签名!", MessageBoxIcon.Information);
                return;
            }

            SignHelper.Instance.VerifySign(m_document);
        }

        public short CloseDocument()
        {
            // Unlocking comes first, while m_document still holds the state and IDs UnlockDocument
            // reads. The result is ignored and 0 is always returned.
            UnlockDocument();

            //重置病历文档的状态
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

        /// <summary>
        /// Returns 2 when the user cancels the save-mode template dialog, which is pre-filtered to
        /// this document's type. The editor bytes come from SaveDocument(false, false), unlike the
        /// signed save path.
        /// </summary>
        public short SaveAsTemplet()
        {
            if (m_document == null || m_document.DocState == DataLayer.DocumentState.Unknown)
                return 1;
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
                return 1;

            //选择另存为的病历模板信息
            MedDocCtrl.Update();
            TempletManageForm dlg = new TempletManageForm();
            dlg.Text = "另存为病历模板";
            dlg.ShowAsSaveMode = true;
            dlg.DocTypeID = m_document.DocTypeID;
            if (dlg.ShowDialog() != DialogResult.OK)
            {
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                return 2;
            }

            this.Update();

            //抽取当前文档的病历模板
            byte[] smdfData = null;
            short shRet = medEditor1.SaveDocument(false, false, ref smdfData);
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("文档处理器生成文档失败!");
                return shRet;
            }

            //保存病历模板
            JalleRix.DataLayer.TempletInfo templetInfo = dlg.TempletInfo;
            shRet = DataAccess.SaveUserTemplet(templetInfo, smdfData);
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("病历模板保存失败!");
                return shRet;
            }

            // The event carries the source DocID together with the new template's ID and name.
            MedDocCtrl.OnUserTempletSaved(new UserTempletSavedEventArgs(m_document.DocID,
                templetInfo.TempletID, templetInfo.TempletName));
            return 0;
        }

        /// <summary>
        /// Marks the server record deleted with status "2": the current version, or the previous
        /// version for Revision. Failure shows the server description and returns its code.
        /// </summary>
        public short DeleteDocument()
        {
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
                return 1;

            UserInfo userInfo = SystemParam.Instance.UserInfo;         

            //删除现存的文档,Revision状态的文档删除其上一个版本。
            //由插入点得到的DocumentInfo肯定包含DocID
            JalleRix.DataLayer.MedDocInfo medDocInfo = m_document.ToDocInfo();
            if (m_document.DocState == DataLayer.DocumentState.Revision)
            {
                medDocInfo.DocID = m_document.GetPrevVersionID();
            }
            DocumentInfo delDocInfo = DocumentInfo.Create(medDocInfo, false);

            JalleRix.DataLayer.DocStatusInfo docStatusInfo = new JalleRix.DataLayer.DocStatusInfo();
            docStatusInfo.DocID = delDocInfo.DocID;
            docStatusInfo.OperatorID = userInfo.ID;
            docStatusInfo.OperatorName = userInfo.Name;
            docStatusInfo.OperateTime = DataLayer.SysTimeHelper.Instance.Now;
            docStatusInfo.DocStatus = "2";
            short shRet = DataLayer.DataAccess.SetDocStatusInfo(ref docStatusInfo);
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show(string.Format("文档删除失败!{0}!", docStatusInfo.StatusDesc));
                return shRet;
            }

            // On success the cancel event is raised with the server operate time, the record is
            // marked saved, and the form is closed through MedDocCtrl, whose result is returned.
            MedDocCtrl.OnDocCanceled(DocCanceledEventArgs.Create(delDocInfo,
                userInfo, docStatusInfo.OperateTime));

            m_document.HandleDocumentSaved();

            return MedDocCtrl.CloseDocument(this, false, true);
        }

        /// <summary>
        /// Pastes clipboard content into the editor; a paste result of 0 is followed by inserting
        /// an empty string. The clipboard is then cleared, and an exception there is logged and
        /// gives 3. A failed paste still returns 0.
        /// </summary>
        public short ImportSmallTemplet()
        {
            if (this.medEditor1.Paste() == 0)
            {
                this.medEditor1.InsertString(string.Empty);
            }

            try
            {
                System.Windows.Forms.Clipboard.Clear();
                return 0;
            }
            catch (System.Exception e)
            {
                LogManager.Instance.WriteLog(
                    "MedDocCtrl.ImportSmallTemplet", null, null, e);
                return 3;
            }
        }

        /// <summary>
        /// Works only for combined views. It asks the editor for the DocID at the caret and scans
        /// m_documents linearly; returns null on an editor error or when the ID is not listed, such
        /// as the "BLANK" filler unless a listed document has that ID.
        /// </summary>
        public DocumentInfo GetDocInfoAtCaret()
        {
            if (m_documents == null || m_documents.Length <= 0)
                return null;

            string szDocID = null;
            short shRet = medEditor1.GetDocIDAtCaret(ref szDocID);
            if (shRet != 0)
                return null;

            for (int i = 0; i < m_documents.Length; i++)
            {
                if (m_documents[i].DocID == szDocID)
                    return this.m_documents[i];
            }

            return null;
        }

        public short GetDocumentXml(ref string szDocumentXml)
        {
            string szDocData = null;
            // The editor's own code is returned when export fails; 3 means the data did not parse
            // as XML.
            short shRet = this.medEditor1.ExportAsXmlData(ref szDocData);
            if (shRet != 0)
            {
                return shRet;
            }

            //将文档数据转换为XML对象
            System.Xml.XmlDocument xmlDoc = 
                GlobalMethods.Xml.GetXmlDocumentByData(szDocData);
            if (xmlDoc == null)
                return 3;

            //删除所有的段落保纯文本属性(当前数据中的属性未排序，win xp客户端会比较)
            System.Xml.XmlNodeList ndListPara = GlobalMethods.Xml.SelectXmlNodes(
                xmlDoc, "//ParaGraph");
            for (int i = 0; ndListPara != null && i < ndListPara.Count; i++)
            {
                GlobalMethods.Xml.SetXmlAttrValue(ndListPara[i],
                    "ParaPureText", string.Empty);
            }

            //获取待接收病程文档数据的XML节点内容
            bool bRet = GlobalMethods.Xml.GetXmlNodeXmlText(
                xmlDoc, "/EmrDoc/DocBody", ref szDocumentXml);
            if (!bRet)
                return 1;

            return 0;
        }
        /// <summary>
        /// Loads the first document with InitCombinDisplay and appends the rest, with progress
        /// steps numbered i + 1. The list and print index are stored before validation, so they
        /// stay set even when 2 is returned for empty input or a gone MedDocCtrl.
        /// </summary>
        public short CombinDocuments(DocumentInfo[] documents, int nPrintFromIndex, string szDocTitle)
        {
            this.m_documents = documents;
            this.m_nPrintFromIndex = nPrintFromIndex;

            if (documents == null || documents.Length <= 0)
                return 2;
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
                return 2;

            //打开归并的第一份文件
            DocumentInfo mainDocument = documents[0];
            WorkProcess.Instance.Initialize(this, documents.Length, 
                string.Format("正在下载“{0}”，请稍候...", mainDocument.DocTitle));

            //从服务器获得病历归并的内容
            byte[] byteData = null;
            short shRet = DataAccess.GetDocByID(mainDocument.DocID, ref byteData);
            if (shRet != 0)
            {
                WorkProcess.Instance.Close();
                GlobalMethods.MessageBox.Show(this, 
                    string.Format("文档“{0}”下载失败!", mainDocument.DocTitle));
                return 1;
            }

            // Cancelling after the first download closes progress and returns 2 before anything is
            // shown.
            if (WorkProcess.Instance.Canceled)
            {
                WorkProcess.Instance.Close();
                return 2;
            }

            //解析并且展示归并的病历
            WorkProcess.Instance.Show(string.Format("正在打开“{0}”，请稍候...", 
                mainDocument.DocTitle), 1);
            medEditor1.UserInfo = SystemParam.Instance.UserInfo;
            medEditor1.PatientInfo = SystemParam.Instance.PatientInfo;
            medEditor1.VisitInfo = SystemParam.Instance.VisitInfo;

            // A document is printed when its index is at least nPrintFromIndex. Example: with 4
            // documents and index 2, documents 0 and 1 are shown only; 0 or a negative index
            // prints all.
            bool bNeedPrint = (0 >= nPrintFromIndex);
            shRet = medEditor1.InitCombinDisplay(byteData, mainDocument.DocID,
                mainDocument.DocTitle, bNeedPrint);
            if (shRet != 0)
            {
                WorkProcess.Instance.Close();
                GlobalMethods.MessageBox.Show(this,
                    string.Format("文档“{0}”加载失败!", mainDocument.DocTitle));
                return 1;
            }
            JalleRix.DataLayer.DocTypeInfo lastDocTypeInfo = null;
            // lastDocTypeInfo holds the previous document's type, so its IsEndEmpty can pad before
            // the next document.
            SysCache.DocTypeCache.Instance.GetDocTypeInfo(mainDocument.DocTypeID, ref lastDocTypeInfo);

            //加载所有的归并病历
            for (int i = 1; i < documents.Length; i++)
            {
                DocumentInfo currDocument = documents[i];
                if (WorkProcess.Instance.Canceled)
                    break;
                WorkProcess.Instance.Show(string.Format("正在下载“{0}”，请稍候...", currDocument.DocTitle), i + 1);
                
                //获得病历的基本信息
                byteData = null;
                shRet = DataAccess.GetDocByID(currDocument.DocID, ref byteData);
                if (shRet != 0)
                {
                    string szQue = string.Format("“{0}”文档数据下载失败!是否继续？", currDocument.DocTitle);
                    DialogResult dr = GlobalMethods.MessageBox.Show(szQue,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    // Any answer but Yes stops loading the rest; what is already appended stays,
                    // and the method still returns 0.
                    if (dr != DialogResult.Yes)
                        break;
                }

                if (WorkProcess.Instance.Canceled)
                    break;
                WorkProcess.Instance.Show(string.Format("正在打开“{0}”，请稍候...", currDocument.DocTitle), i + 1);

                bNeedPrint = (i >= nPrintFromIndex);

                //查询上一份病历是否需要强制分页成整数
                JalleRix.DataLayer.DocTypeInfo docTypeInfo = null;
                SysCache.DocTypeCache.Instance.GetDocTypeInfo(currDocument.DocTypeID, ref docTypeInfo);
                // Blank pages go in before this document when its type sets IsTotalPage or the
                // previous type sets IsEndEmpty. The page count is read after a refresh, only in
                // non-continuous layouts; in continuous layout it stays 0.
                if ((docTypeInfo != null && docTypeInfo.IsTotalPage) ||
                    (lastDocTypeInfo != null && lastDocTypeInfo.IsEndEmpty))
                {
                    int nTotalPageCount = 0;
                    //只有页面布局不是连续模式时才取得总页数
                    if (medEditor1.PageSettings.PageLayout != PageLayout.Continuous)
                    {
                        medEditor1.RefreshCombinDisplay();

                        medEditor1.GetPageCount(ref nTotalPageCount);
                    }
                    // Example: 5 pages so far gives 2 blank documents, 4 gives 1, and continuous
                    // layout (count 0) gives 1. The blanks take this document's print flag.
                    int nOddPage = (nTotalPageCount % 2 == 0) ? 1 : 2;
                    this.AppendBlankToCombin(nOddPage, bNeedPrint);
                }

                lastDocTypeInfo = docTypeInfo;

                // Cancel is checked between each download, layout and append step; a break keeps
                // what was appended and still returns 0 after the final refresh.
                if (WorkProcess.Instance.Canceled)
                    break;
                shRet = medEditor1.AppendToCombinDisplay(byteData, currDocument.DocID,
                    currDocument.DocTitle, bNeedPrint);
                if (shRet != 0)
                {
                    string szQue = string.Format("“{0}”文档数据加载失败!是否继续？", currDocument.DocTitle);
                    DialogResult dr = GlobalMethods.MessageBox.Show(szQue,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (dr != DialogResult.Yes)
                        break;
                }
            }
            // One final refresh lays out everything appended, including after an early break.
            medEditor1.RefreshCombinDisplay();

            WorkProcess.Instance.Close();
            return 0;
        }

        /// <summary>
        /// Rebuilds a combined view with the latest version of each document set, then returns to
        /// the page that was showing. Returns 1 for no document or Unknown state, 0 when it is not
        /// combined or the list is empty, and 2 when MedDocCtrl refuses to close.
        /// </summary>
        public short ReCombinDocuments()
        {
            if (m_document == null || m_document.DocState == DataLayer.DocumentState.Unknown)
                return 1;

            //只有归并病历需要重新申请
            if (!m_document.IsCombinDoc)
                return 0;
            if (m_documents == null || m_documents.Length <= 0)
                return 0;

            // Local copies are taken before closing, because this form's CloseDocument clears both
            // fields.
            DocumentInfo refrDoc = this.m_document;
            DocumentInfo[] refrDocs = this.m_documents;

            //记录当前的页码，完成刷新后再翻过去
            int nPageNo = 1;
            // Stays 1 if the editor does not report a page.
            medEditor1.GetCurrentPageNo(ref nPageNo);

            //关闭原来的窗口
            short shRet = MedDocCtrl.CloseDocument(this, true, false);
            if (shRet != 0)
                return 2;

            //重新加载归并病历
            WorkProcess.Instance.Initialize(this, refrDocs.Length, "正在更新待刷新文档，请稍候...");
            for (int i = 0; i < refrDocs.Length; i++)
            {
                if (refrDocs[i] != null)
                {
                    //请求获得属于同一病历迭代树最新版本的病历
                    string szDocSetID = refrDocs[i].DocSetID;
                    JalleRix.DataLayer.MedDocInfo latestDocInfo = null;
                    // The lookup's result code is ignored; without a latest version the existing
                    // entry is kept.
                    DataAccess.GetLatestDocID(szDocSetID, ref latestDocInfo);
                    if (latestDocInfo != null)
                        refrDocs[i] = DocumentInfo.Create(latestDocInfo, true);

                    //检查刷新的文档是不是主文档，如果是对主文档的关联重新设置
                    if (refrDocs[i] != null && refrDoc.DocSetID == refrDocs[i].DocSetID)
                        refrDoc = refrDocs[i];
                }
            }

            //重新打开归并病历
            this.m_document = refrDoc;
            this.m_documents = refrDocs;
            shRet = CombinDocuments(refrDocs, m_nPrintFromIndex, string.Empty);

            // The page jump is attempted even when recombining failed; the recombine result is
            // what is returned.
            medEditor1.GotoPageNo(nPageNo);
            return shRet;
        }

        /// <summary>
        /// Appends nBlankCount copies of the local blank template under ID "BLANK". It quietly does
        /// nothing when the form is disposed, the count is 0 or less, m_document is not a combined
        /// record, or the file cannot be read, so padding from CombinDocuments needs m_document
        /// already set to a combined record.
        /// </summary>
        private void AppendBlankToCombin(int nBlankCount, bool bNeedPrint)
        {
            if (this.IsDisposed || nBlankCount <= 0)
                return;
            if (m_document == null || !m_document.IsCombinDoc)
                return;

            //加载本地缓存的空白病历
            string szErrMsg = string.Format("{0}\\Baodian\\Blank.smdf",
                GlobalMethods.AppMisc.GetWorkingPath());
            byte[] byteDocBuffer = null;
            if (GlobalMethods.IO.GetFileBytes(szErrMsg, ref byteDocBuffer) == false)
            {
                return;
            }

            //在PageEditor中加载空白病历数据
            string szDocID = "BLANK";
            for (int i = 0; i < nBlankCount; i++)
            {
                medEditor1.AppendToCombinDisplay(byteDocBuffer, szDocID,
                    "空白病历", bNeedPrint);
            }
        }

        #region Event Handlers
        /// <summary>
        /// Every change clears the cached flag, but the title is refreshed only when IsModified
        /// differs from the value last shown, not on each keystroke.
        /// </summary>
        private void medEditor1_DocumentChanged(object sender, EventArgs e)
        {
            this.m_bDocumentCached = false;
            if (this.m_bDocIsModified == medEditor1.IsModified)
                return;

            RefreshFormTitle(null);
            this.m_bDocIsModified = medEditor1.IsModified;
        }

        private void medEditor1_CustomPopupMenu(object sender, EventArgs e)
        {
            if(MedDocCtrl == null || MedDocCtrl.IsDisposed)
                return;
            // Shows MedDocCtrl's shared context menu at the mouse position, converted to editor
            // coordinates.
            MedDocCtrl.DocumentContextMenu.Show(this.medEditor1,
                this.medEditor1.PointToClient(System.Windows.Forms.Control.MousePosition));

        }
        #endregion 

        #region Windows Form Designer generated code
        /// <summary>
        /// Disposes the designer container; the editor, as a child in Controls, is disposed by the
        /// base Form disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the editor fills the client area below a 2-pixel top padding.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.medEditor1 = new JalleRix.PadWrapper.Baodian.BaodianCtrl();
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
            // BaodianDocForm
            // 
            this.ClientSize = new System.Drawing.Size(744, 502);
            this.Controls.Add(this.medEditor1);
            this.Name = "DocumentForm";
            this.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.Text = "病历文档";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
