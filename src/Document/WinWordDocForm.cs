/*
 * Shows a Word document in a docked tab of the medical document container and implements the
 * document-form interface for it. Opening fetches the document bytes into a local cache file under
 * the working directory, then loads that file into the embedded Word control. The bytes come from
 * the database when FilePath is "DB" and otherwise from a file-server path built from the patient
 * ID. Saving writes the control's content back to that same cache file and, after checks against
 * the current patient and visit, uploads it to the same server path. m_szCacheFile links open,
 * save and close, and closing deletes it. Many of the remaining interface methods only return 0.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using JalleRix.DataLayer;
using JalleRix.Common;
using JalleRix.DataLayer;
using JalleRix.MedDoc.DockForms;
using JalleRix.PadWrapper.WinWord;
using JalleRix.PadWrapper;

namespace JalleRix.MedDoc.Document
{
    /// <summary>
    /// Summary description for WinWordDocForm.
    /// </summary>
    internal class WinWordDocForm : DockContentBase, IDocumentForm
    {
        /// <summary>
        /// Holds designer-created components; Dispose releases them only when called with disposing
        /// set to true.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The embedded Word control. MedEditor returns it, and RefreshFormTitle reads its modified
        /// flag.
        /// </summary>
        private WinWordCtrl winWordCtrl1;

        /// <summary>
        /// Disposes only the designer container here; the Word control is disposed separately in
        /// OnFormClosed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
			this.winWordCtrl1 = new WinWordCtrl();
			this.SuspendLayout();
			// 
			// winWordCtrl1
			// 
			this.winWordCtrl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.winWordCtrl1.Location = new System.Drawing.Point(0, 2);
			this.winWordCtrl1.Name = "winWordCtrl1";
			this.winWordCtrl1.Size = new System.Drawing.Size(771, 493);
			this.winWordCtrl1.TabIndex = 0;
			// 
			// WinWordDocForm
			// 
			this.ClientSize = new System.Drawing.Size(771, 495);
			this.Controls.Add(this.winWordCtrl1);
			this.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.Name = "WinWordDocForm";
			this.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
			this.Text = "病历窗口";
			this.ResumeLayout(false);

		}
        #endregion

        /// <summary>
        /// The parent container goes to the base constructor before the designer controls are
        /// built.
        /// </summary>
        public WinWordDocForm(MedDocCtrl parent)
            : base(parent)
        {
            InitializeComponent();

            // Setting both the hint and the allowed areas to Document keeps the form a tabbed
            // document rather than a side panel.
            ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.Document;
            DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Document;

            winWordCtrl1.ShowInternalMenuStrip = true;
        }

        #region IDocumentForm 成员

        /// <summary>
        /// Full path of the local copy loaded in the Word control. It is set only after a
        /// successful open, serves as both source and target in SaveDocument, and is cleared by
        /// CloseDocument after the file is deleted.
        /// </summary>
        private string m_szCacheFile;
        private DocumentInfo m_document;
        public DocumentInfo Document
        {
            get { return m_document; }
            set { m_document = value; }
        }

        /// <summary>
        /// Within this class the array is only ever set to null, in CloseDocument.
        /// </summary>
        private DocumentInfo[] m_documents;
        public DocumentInfo[] Documents
        {
            get { return m_documents; }
        }

        public DocumentType DocumentType
        {
            get { return DocumentType.WinWordDocument; }
        }

        /// <summary>
        /// Returns null once the control is disposed, so IsNeedSaved and the event handlers use
        /// this null check to test whether the editor is still usable.
        /// </summary>
        public IMedEditor MedEditor
        {
            get
            {
                if ((winWordCtrl1 == null) || winWordCtrl1.IsDisposed)
                {
                    return null;
                }

                return winWordCtrl1;
            }
        }

        /// <summary>
        /// FromCache and NeedAutoCache are not set anywhere in this class, so both report false.
        /// </summary>
        private bool m_bFromCache = false;
        public bool FromCache
        {
            get { return m_bFromCache; }
        }

        private bool m_bNeedAutoCache = false;
        public bool NeedAutoCache
        {
            get { return m_bNeedAutoCache; }
        }

        /// <summary>
        /// Stored only for callers; nothing here reads it.
        /// </summary>
        private bool m_bDocumentCached = false;
        public bool DocumentCached
        {
            get { return m_bDocumentCached; }
            set { m_bDocumentCached = value; }
        }

        /// <summary>
        /// True only if the editor is modified, a current patient and visit exist, a document is
        /// loaded, it is neither created nor locked, it is not combined, and its patient and visit
        /// IDs match the current ones. For example, a modified document from an earlier visit of
        /// the same patient yields false because the VisitID differs.
        /// </summary>
        public bool IsNeedSaved
        {
            get
            {
                if ((MedEditor == null) || !MedEditor.IsModified)
                {
                    return false;
                }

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

                if (m_document.DocState == DocumentState.DOCSTATE_CREATED)
                {
                    return false;
                }

                if (m_document.DocState == DocumentState.DOCSTATE_LOCKED)
                {
                    return false;
                }

                if (m_document.IsCombinDoc)
                {
                    return false;
                }

                return ((m_document.PatientID == patientInfo.ID) && (m_document.VisitID == visitInfo.ID));
            }
        }

        /// <summary>
        /// Combines the Word control's focus state with the form's own focus state.
        /// </summary>
        public bool ContainsFocus
        {
            get
            {
                return winWordCtrl1.ContainsFocus || base.ContainsFocus;
            }
        }

        /// <summary>
        /// A non-empty argument is used as the title; otherwise the document title is used, or a
        /// fixed fallback when no document is loaded. "(Word)" is appended, then " *" if modified,
        /// so "Note" with unsaved edits shows "Note(Word) *". The subhead joins the creator name
        /// and display time, with month and day unpadded and the time in 24-hour form.
        /// </summary>
        public void RefreshFormTitle(string szDocTitle)
        {
            string szTitle = szDocTitle;
            if (!GlobalMethods.AppMisc.IsEmptyString(szTitle))
            {
                szTitle = szDocTitle;
            }
            else
            {
                if (m_document == null)
                {
                    szTitle = "无主题";
                }
                else
                {
                    szTitle = m_document.DocTitle;
                }
            }

            szTitle += "(Word)";
            if (winWordCtrl1.IsModified)
            {
                szTitle += " *";
            }

            TabText = szTitle;
            if (m_document == null)
            {
                TabSubhead = string.Empty;
            }
            else
            {
                TabSubhead = string.Format("{0} {1}", m_document.CreatorName, m_document.GetUIDisplayTime().ToString("yyyy-M-d HH:mm"));
            }
        }

        /// <summary>
        /// None of the three CreateDocument overloads creates anything; each returns 0.
        /// </summary>
        public short CreateDocument(string szLocalFile)
        {
            return 0;
        }

        public short CreateDocument(DocTypeInfo docTypeInfo)
        {
            return 0;
        }

        public short CreateDocument(TempletInfo templetInfo)
        {
            return 0;
        }

        /// <summary>
        /// The argument is stored before validation, so passing null also drops the previously held
        /// document. The exact value "DB" selects the database source, and any other FilePath uses
        /// the file server. Returns 0 on success and 1 after showing a message.
        /// </summary>
        public short OpenDocument(DocumentInfo document)
        {
            m_document = document;

            if (m_document == null)
            {
                GlobalMethods.MessageBox.Show("无法打开文档!文档信息非法!");
                return 1;
            }

            if (m_document.FilePath == "DB")
            {
                return OpenDocumentFromDB();
            }
            else
            {
                return OpenDocumentFromFS();
            }
        }

        /// <summary>
        /// Needs a DocID, because the database lookup is keyed by it.
        /// </summary>
        private short OpenDocumentFromDB()
        {
            if (m_document == null || string.IsNullOrEmpty(m_document.DocID))
            {
                GlobalMethods.MessageBox.Show("无法打开文档!文档信息非法!");
                return 1;
            }

            // The cache folder is created on every open so the write below has a target.
            string strCachePath = GlobalMethods.AppMisc.GetWorkingPath() + @"\Cache\Word";
            GlobalMethods.IO.CreateDirectory(strCachePath);
            // The name joins the patient ID and the file name with no separator and adds ".doc".
            // For example, patient "123" and file "A1" give Cache\Word\123A1.doc.
            // OpenDocumentFromFS uses the same naming.
            string szCacheFile = string.Format(@"{0}\{1}{2}.doc", strCachePath, m_document.PatientID, m_document.FileName);

            byte[] bytes = null;
            // Fills bytes through the ref argument; any non-zero result counts as failure.
            short nResult = DataAccess.GetPastDocData(m_document.DocID, ref bytes);
            if (nResult != 0)
            {
                GlobalMethods.MessageBox.Show(string.Format("病历“{0}”下载失败!", m_document.DocTitle));
                return 1;
            }

            if (!GlobalMethods.IO.WriteFileBytes(szCacheFile, bytes))
            {
                GlobalMethods.MessageBox.Show(string.Format("病历“{0}”本地写入失败!", m_document.DocTitle));
                return 1;
            }

            // The path is recorded only after the file is written, so a failed open leaves the
            // previous value in place.
            m_szCacheFile = szCacheFile;
            winWordCtrl1.OpenDocument(m_szCacheFile);
            return 0;
        }

        /// <summary>
        /// Requires FileName, PatientID and VisitID, because the server path and later uploads
        /// depend on them.
        /// </summary>
        private short OpenDocumentFromFS()
        {
            if (m_document == null || string.IsNullOrEmpty(m_document.FileName))
            {
                GlobalMethods.MessageBox.Show("无法打开文档!文档信息非法!");
                return 1;
            }
            if (GlobalMethods.AppMisc.IsEmptyString(m_document.PatientID))
            {
                GlobalMethods.MessageBox.Show("无法打开Word病历!病人ID为空!");
                return 1;
            }
            if (GlobalMethods.AppMisc.IsEmptyString(m_document.VisitID))
            {
                GlobalMethods.MessageBox.Show("无法打开Word病历!病人就诊ID非法!");
                return 1;
            }

            //本地暂存文件
            string strCachePath = GlobalMethods.AppMisc.GetWorkingPath() + @"\Cache\Word";
            GlobalMethods.IO.CreateDirectory(strCachePath);

            // The trimmed patient ID is left-padded with zeros to 10 characters. Its last two
            // characters become the top folder and the rest becomes the subfolder. For example,
            // "12345" becomes "0000012345", which gives "45\00000123\FileName". The padding
            // guarantees the Substring calls have at least two characters.
            string szPatientID = m_document.PatientID.Trim().PadLeft(10, '0');
            string _2PID = szPatientID.Substring(szPatientID.Length - 2);
            string Remainder = szPatientID.Substring(0, szPatientID.Length - 2);

            string szFilePath = string.Format(@"{0}\{1}\{2}", _2PID, Remainder, m_document.FileName);

            // This name uses the untrimmed PatientID, unlike the server path above.
            string szCacheFile = string.Format(@"{0}\{1}{2}.doc", strCachePath, m_document.PatientID, m_document.FileName);
            // The old cache copy must be removed first; if it can't be deleted, the open stops
            // before downloading.
            if (!GlobalMethods.IO.DeleteFile(szCacheFile))
            {
                GlobalMethods.MessageBox.Show(string.Format("无法清除“{0}”病历缓存的本地文件,可能被WORD等软件占用!", m_document.DocTitle));
                return 1;
            }
            // Downloads from the server path to the local cache file; a non-zero result means
            // failure.
            short nResult = FsrvAccess.Instance.DownloadFile(szFilePath, szCacheFile);
            if (nResult != 0)
            {
                GlobalMethods.MessageBox.Show(string.Format("病历“{0}”下载失败!", m_document.DocTitle));
                return 1;
            }

            m_szCacheFile = szCacheFile;
            winWordCtrl1.OpenDocument(m_szCacheFile);
            return 0;
        }

        /// <summary>
        /// Database-sourced documents are refused first. The control then writes its content into
        /// the cache file before the permission, patient and visit checks run, so the local file is
        /// updated even when the upload is later refused. The upload happens only after every check
        /// passes.
        /// </summary>
        public short SaveDocument()
        {
            if (m_document == null || m_document.FilePath == "DB")
            {
                GlobalMethods.MessageBox.Show("当前病历不支持更新到服务器!");
                return 1;
            }

            if (winWordCtrl1.SaveDocument(m_szCacheFile) != 0)
            {
                GlobalMethods.MessageBox.Show(string.Format("病历“{0}”数据内容提取失败!", TabText));
                return 1;
            }

            // These two exits fail silently, with no message, when the container is gone or
            // editing is not allowed.
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
            {
                return 1;
            }

            if (!MedDocCtrl.IsAllowEditDocument(m_document))
            {
                return 1;
            }

            PatientInfo patientInfo = SystemParam.Instance.PatientInfo;
            VisitInfo visitInfo = SystemParam.Instance.VisitInfo;

            if (patientInfo == null || visitInfo == null)
            {
                return 1;
            }

            // The patient and visit IDs must exactly equal the current context, so a document of
            // another patient or an earlier visit can't be submitted.
            if (patientInfo.ID != m_document.PatientID)
            {
                GlobalMethods.MessageBox.Show(string.Format("当前病历不是“{0}”病人的,不允许提交!", patientInfo.Name));
                return 1;
            }

            if (visitInfo.ID != m_document.VisitID)
            {
                GlobalMethods.MessageBox.Show(string.Format("当前病历属于“{0}”的历史病历,不允许提交!", patientInfo.Name));
                return 1;
            }

            if (m_document == null || GlobalMethods.AppMisc.IsEmptyString(m_szCacheFile) || GlobalMethods.AppMisc.IsEmptyString(m_document.FileName))
            {
                GlobalMethods.MessageBox.Show("没有查询到当前WORD文档的路径信息,无法提交!");
                return 0;
            }

            if (GlobalMethods.AppMisc.IsEmptyString(m_document.PatientID))
            {
                GlobalMethods.MessageBox.Show("无法打开Word病历!病人ID为空!");
                return 1;
            }
            if (GlobalMethods.AppMisc.IsEmptyString(m_document.VisitID))
            {
                GlobalMethods.MessageBox.Show("无法打开Word病历!病人就诊ID非法!");
                return 1;
            }

            // Guards the upload against a cache file that no longer exists on disk.
            if (!System.IO.File.Exists(m_szCacheFile))
            {
                GlobalMethods.MessageBox.Show(string.Format("病历“{0}”提交失败!本地临时文件已被删除!", m_document.DocTitle));
                return 1;
            }

            // Forces the form to repaint synchronously before the upload call runs.
            Update();

            // Uses the same derivation as OpenDocumentFromFS, so the upload lands where the file
            // was downloaded from. Change both together.
            string szPatientID = m_document.PatientID.Trim().PadLeft(10, '0');
            string _2PID = szPatientID.Substring(szPatientID.Length - 2);
            string Remainder = szPatientID.Substring(0, szPatientID.Length - 2);

            string szFilePath = string.Format(@"{0}\{1}\{2}", _2PID, Remainder, m_document.FileName);
            // If the upload fails, the cache file is copied to "<cache path>_<yyMMddHHmmss>_local"
            // using the server-synchronized clock. The edits are therefore kept even though
            // closing deletes the cache file itself.
            short nResult = FsrvAccess.Instance.UploadFile(m_szCacheFile, szFilePath);
            if (nResult != 0)
            {
                //备份本地文件
                string szBackupFileName = string.Format("{0}_{1}_local", m_szCacheFile, SysTimeHelper.Instance.Now.ToString("yyMMddHHmmss"));
                GlobalMethods.IO.BackupFile(m_szCacheFile, szBackupFileName);
                GlobalMethods.MessageBox.Show(string.Format("病历“{0}”提交失败!", m_document.DocTitle));
                return 1;
            }
            else
            {
                GlobalMethods.MessageBox.Show(string.Format("病历“{0}”提交成功!", m_document.DocTitle), MessageBoxIcon.Information);
                return 0;
            }
        }

        public short PrintDocument(bool bShowPrintSetting)
        {
            return 0;
        }

        public short EditDocument()
        {
            return 0;
        }

        public short CancelEdit()
        {
            return 0;
        }

        public short CombinDocuments(DocumentInfo[] documents, int nPrintFromIndex, string szDocTitle)
        {
            return 0;
        }

        public short ReCombinDocuments()
        {
            return 0;
        }

        public short CheckDocument()
        {
            return 0;
        }

        #region 关闭文档

        /// <summary>
        /// Drops the document references, closes the document and then the Word application, and
        /// only then deletes the cache file and clears its path. Always returns 0.
        /// </summary>
        public short CloseDocument()
        {
            m_document = null;
            m_documents = null;

            if ((MedEditor != null) && !MedEditor.IsDisposed)
            {
                winWordCtrl1.CloseDocument();
            }

            if ((MedEditor != null) && !MedEditor.IsDisposed)
            {
                winWordCtrl1.CloseWordApplication();
            }

            if (!GlobalMethods.AppMisc.IsEmptyString(m_szCacheFile))
            {
                GlobalMethods.IO.DeleteFile(m_szCacheFile);
            }

            m_szCacheFile = null;
            return 0;
        }
        #endregion

        public short SaveAsDocument()
        {
            return 0;
        }

        public short SaveAsTemplet()
        {
            return 0;
        }

        public short DeleteDocument()
        {
            return 0;
        }

        /// <summary>
        /// Signing is not offered for Word documents; this only shows an information message.
        /// </summary>
        public void VerifySignature()
        {
            GlobalMethods.MessageBox.Show("当前病历未提供签名功能!", MessageBoxIcon.Information);
        }

        public short ImportSmallTemplet()
        {
            return 0;
        }

        /// <summary>
        /// Returns the single loaded document whatever the caret position.
        /// </summary>
        public DocumentInfo GetDocInfoAtCaret()
        {
            return m_document;
        }

        public short GetDocumentXml(ref string szDocumentXml)
        {
            return 0;
        }

        #endregion

        #region 事件处理
        /// <summary>
        /// Passes focus on to the embedded editor so keyboard input reaches Word.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if ((MedEditor != null) && !MedEditor.IsDisposed)
            {
                MedEditor.Focus();
            }
        }

        /// <summary>
        /// Closing is delegated to the container's CloseDocument. Any non-zero result sets
        /// e.Cancel, so the container can keep the form open. A wait cursor is shown for the
        /// duration of the call.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);

            if ((MedEditor != null) && !MedEditor.IsDisposed)
            {
                MedEditor.Focus();
            }

            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
            {
                return;
            }

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);
            short nResulst = MedDocCtrl.CloseDocument(this, true, false);
            e.Cancel = !(nResulst == 0);
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// After the form is closed, CloseDocument releases Word and the cache file, and then the
        /// editor control is disposed.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);

            CloseDocument();

            if ((MedEditor != null) && !MedEditor.IsDisposed)
            {
                MedEditor.Dispose();
            }

            if (!GlobalMethods.AppMisc.IsEmptyString(m_szCacheFile))
            {
                GlobalMethods.IO.DeleteFile(m_szCacheFile);
            }
        }
        #endregion

        #region Implements IDocumentForm
        /// <summary>
        /// Maps the interface member to the form's own disposed state.
        /// </summary>
        bool IDocumentForm.IsDisposed
        {
            get
            {
                return base.IsDisposed;
            }
        }

        /// <summary>
        /// Subscriptions made through the interface attach to the form's FormClosed event, so those
        /// listeners get the form's own notification.
        /// </summary>
        event FormClosedEventHandler IDocumentForm.FormClosed
        {
            add
            {
                FormClosed += value;
            }

            remove
            {
                FormClosed -=value;
            }
        }
        #endregion
    }
}
