/*
 * Mirrors the documents of an editor control to FTP storage by listening to its save, update and
 * cancel events. On save or update, the calling thread collects the active document into a
 * SaveParam, along with its structured XML body and any configured HTML/PDF cache file paths. A
 * background thread then wraps the XML in an EmrDoc envelope, writes it to the local Cache folder
 * and uploads each file, replacing the previous version's remote copy. On cancel, the remote files
 * of the current version are deleted on the calling thread. Nothing happens until Initialize has
 * stored a live control in the shared instance.
 */
using System;
using System.IO;
using System.Xml;
using System.Threading;
using JalleRix.Common;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Document;
using JalleRix.MedDoc.SysCache;

namespace JalleRix.MedDoc.Utility
{
    /// <summary>
    /// 病历XML数据服务提供者.
    /// </summary>
    internal class XmlDocHelper
    {
        /// <summary>
        /// Created on first read of Instance; the constructor is public, so separate instances can
        /// also be made and each keeps its own control.
        /// </summary>
        private static XmlDocHelper m_instance;

        /// <summary>
        /// Set only by Initialize; while it is null or disposed, both StartFileSaveThread and
        /// StartFileDeleteThread return without doing anything.
        /// </summary>
        private MedDocCtrl m_MedDocCtrl;

        /// <summary>
        /// 获取XmlDocHelper对象的唯一实例.
        /// </summary>
        public static XmlDocHelper Instance
        {
            get
            {
                // Lazily created on first access and reused on every later read.
                if (m_instance == null)
                {
                    m_instance = new XmlDocHelper();
                }
                return m_instance;
            }
        }

        //--------------------------------------------------------

        /// <summary>
        /// XmlDocHelper构造函数.
        /// </summary>
        public XmlDocHelper()
        {

        }

        /// <summary>
        /// 初始化.
        /// </summary>
        /// <param name="medDocCtrl">病程编辑器控件对象</param>
        public void Initialize(MedDocCtrl medDocCtrl)
        {
            // A null or disposed control is ignored, leaving any previously stored control and its
            // subscriptions as they were.
            if( medDocCtrl == null 
                || medDocCtrl.IsDisposed )
            {
                return;
            }

            // Each handler is removed before it is added, so calling Initialize again with the
            // same control does not subscribe twice and start two uploads per save.
            m_MedDocCtrl = medDocCtrl;

            //向编辑器控件注册事件.
            m_MedDocCtrl.DocSaved -= new MedDocCtrl.DocSavedHandler(MedDocCtrl_DocSaved);
            m_MedDocCtrl.DocSaved += new MedDocCtrl.DocSavedHandler(MedDocCtrl_DocSaved);
            m_MedDocCtrl.DocUpdated -= new MedDocCtrl.DocUpdatedHandler(MedDocCtrl_DocUpdated);
            m_MedDocCtrl.DocUpdated += new MedDocCtrl.DocUpdatedHandler(MedDocCtrl_DocUpdated);
            m_MedDocCtrl.DocCanceled -= new MedDocCtrl.DocCanceledHandler(MedDocCtrl_DocCanceled);
            m_MedDocCtrl.DocCanceled += new MedDocCtrl.DocCanceledHandler(MedDocCtrl_DocCanceled);
        }

        /// <summary>
        /// 响应保存病历的事件.
        /// </summary>
        /// <param name="sender"> </param>
        /// <param name="e"> </param>
        private void MedDocCtrl_DocSaved(object sender, DocSavedEventArgs e)
        {
            // Saving and updating take the same path, so both upload the active document's current
            // version.
            StartFileSaveThread();
        }

        /// <summary>
        /// 响应修改病历的事件.
        /// </summary>
        /// <param name="sender"> </param>
        /// <param name="e"> </param>
        private void MedDocCtrl_DocUpdated(object sender, DocUpdatedEventArgs e)
        {
            StartFileSaveThread();
        }

        /// <summary>
        /// 响应删除病历的事件.
        /// </summary>
        /// <param name="sender"> </param>
        /// <param name="e"> </param>
        private void MedDocCtrl_DocCanceled(object sender, DocCanceledEventArgs e)
        {
            // XML is removed whenever a document is canceled, while PDF and HTML are removed only
            // if their export is configured, matching the formats a save uploads. Each call opens
            // its own FTP connection on the calling thread.
            StartFileDeleteThread("xml");
            if (SystemParam.Instance.DocExConfig.SaveAsPdf)
            {
                StartFileDeleteThread("pdf");
            }
            if (SystemParam.Instance.DocExConfig.SaveAsHtml)
            {
                StartFileDeleteThread("html");
            }
        }

        /// <summary>
        /// 获取病历的XmlData值.
        /// </summary>
        /// <param name="documentForm">病历窗体对象</param>
        private string GetXmlData(IDocumentForm documentForm)
        {
            // Looks the type up in the cache. An unknown or non-structured type yields null, which
            // later makes SaveXmlFileToFTP skip the XML upload.
            string szDocTypeID = documentForm.Document.DocTypeID;

            JalleRix.DataLayer.DocTypeInfo pDocTypeInfo = null;
            DocTypeCache.Instance.GetDocTypeInfo(szDocTypeID, ref pDocTypeInfo);
            if (pDocTypeInfo == null || !pDocTypeInfo.IsStruct)
            {
                return null;
            }

            string szXmlData = null;
            // The form fills the string by reference; if it stays null, the XML upload is skipped
            // in the same way.
            documentForm.GetDocumentXml(ref szXmlData);

            return szXmlData;
        }

        /// <summary>
        /// Exports the editor content to &lt;working path&gt;\Cache\&lt;DocID&gt;.html, so DocID
        /// "D1" gives ...\Cache\D1.html. It returns that path only when the export returns 0; a
        /// null result makes SaveHtmlFileToFTP skip the HTML upload.
        /// </summary>
        private string GetHtmlData(IDocumentForm documentForm)
        {
            string path = string.Format("{0}\\Cache", GlobalMethods.AppMisc.GetWorkingPath());
            string file = string.Format("{0}\\{1}.{2}", path, documentForm.Document.DocID, "html");

            // The Cache folder is created before the export writes into it.
            GlobalMethods.IO.CreateDirectory(path);

            short rtnValue = documentForm.MedEditor.ExportAsHtml(file);
            if (rtnValue != 0)
            {
                return null;
            }

            return file;
        }


        /// <summary>
        /// Builds &lt;working path&gt;\Cache\&lt;DocID&gt;.pdf and creates the folder. The path is
        /// returned only when rtnValue is 0; otherwise the null result makes SavePdfFileToFTP skip
        /// the PDF upload.
        /// </summary>
        private string GetPdfData(IDocumentForm documentForm)
        {
            string path = string.Format("{0}\\Cache", GlobalMethods.AppMisc.GetWorkingPath());
            string file = string.Format("{0}\\{1}.{2}", path, documentForm.Document.DocID, "pdf");

            GlobalMethods.IO.CreateDirectory(path);

            short rtnValue = 2;
            if (rtnValue != 0)
            {
                return null;
            }

            return file;
        }

        private void StartFileSaveThread()
        {

            // Without Initialize having stored a live control, there is no active document to
            // read.
            if (m_MedDocCtrl == null
                || m_MedDocCtrl.IsDisposed)
            {
                return;
            }

            IDocumentForm activeDocument = m_MedDocCtrl.ActiveDocument;
            if (activeDocument == null
                || activeDocument.Document == null)
            {
                return;
            }

            // Combined documents are not uploaded in any format.
            if (activeDocument.Document.IsCombinDoc)
            {
                return;
            }


            // The XML text and the export files are produced here on the calling thread before the
            // worker starts. The user, patient and visit data are not captured, though; the worker
            // reads them from SystemParam when it runs.
            SaveParam saveParam = new SaveParam();
            saveParam.Document = activeDocument.Document;
            saveParam.XmlData = GetXmlData(activeDocument);
            if (SystemParam.Instance.DocExConfig.SaveAsPdf)
            {
                saveParam.PdfPath = GetPdfData(activeDocument);
            }

            if (SystemParam.Instance.DocExConfig.SaveAsHtml)
            {
                saveParam.HtmlPath = GetHtmlData(activeDocument);
            }

            try
            {
                // SaveFileToFTP runs on the new thread, with the boxed SaveParam as its argument.
                ParameterizedThreadStart xmlSaveThreadStart = new ParameterizedThreadStart(SaveFileToFTP);
                Thread thread = new Thread(xmlSaveThreadStart);
                // A background thread does not keep the process alive, so an upload still running
                // at exit is stopped with it.
                thread.IsBackground = true;
                thread.Start(saveParam);
            }
            catch (Exception exception)
            {
                // Only failures to create or start the thread are caught here; exceptions raised
                // inside SaveFileToFTP are not handled by this block.
                LogManager.Instance.WriteLog("XmlDocHelper.StartXmlSaveThread", exception);
            }
        }

        /// <summary>
        /// 删除当前病历在FTP上的文件.
        /// </summary>
        /// <param name="szFileFormat">文件类型[html/pdf/xml]</param>
        private void StartFileDeleteThread(string szFileFormat)
        {
            // No thread is started: DeleteFileFromFtp runs synchronously, and its return code is
            // ignored.
            if (m_MedDocCtrl == null
                || m_MedDocCtrl.IsDisposed)
            {
                return;
            }

            IDocumentForm activeDocument = m_MedDocCtrl.ActiveDocument;
            if (activeDocument == null
                || activeDocument.Document == null)
            {
                return;
            }

            DeleteFileFromFtp(activeDocument.Document, szFileFormat);
        }

        /// <summary>
        /// 将病历文件保存到FTP的工作线程函数.
        /// </summary>
        /// <param name="objSaveParam">保存病历文件时所需的参数对象</param>
        private void SaveFileToFTP(object objSaveParam)
        {
            // The worker receives an object, so anything that is not a boxed SaveParam is ignored.
            if (!(objSaveParam is SaveParam))
            {
                return;
            }

            // Unboxing gives the worker its own copy of the struct's fields.
            SaveParam saveParam = (SaveParam)objSaveParam;

            //保存病历的Xml文件到FTP.
            SaveXmlFileToFTP(saveParam);

            //保存病历的html文件到FTP.
            SaveHtmlFileToFTP(saveParam);

            //保存病历的pdf文件到FTP.
            SavePdfFileToFTP(saveParam);
        }

        /// <summary>
        /// 提交文件到FTP.
        /// </summary>
        /// <param name="document">病历信息对象</param>
        /// <param name="szFilePath">文件存放地址</param>
        /// <param name="szFileFormat">文件类型[html/pdf/xml]</param>
        /// <returns>执行结果[0:成功, 1:参数错误, 3:失败.]</returns>
        private short CommitFileToFtp(DocumentInfo document, string szFilePath, string szFileFormat)
        {
            // Returns 1 when the arguments are missing, before any connection is made; in that
            // case the local file is left in place.
            if (document == null || GlobalMethods.AppMisc.IsEmptyString(szFilePath))
            {
                return 1;
            }

            FtpAccess ftpAccess = null;
            // Only the exact string "xml" selects the XDB connection; every other format,
            // including "html" and "pdf", uses the Ex connection.
            if (szFileFormat == "xml")
            {
                ftpAccess = JalleRix.DataLayer.SystemParam.Instance.GetXDBFtpAccess();
            }
            else
            {
                ftpAccess = JalleRix.DataLayer.SystemParam.Instance.GetExFtpAccess();
            }

            if (ftpAccess == null)
            {
                return 3;
            }

            // CloseConnection is called even when opening failed, and the local file is kept on
            // this path.
            if (!ftpAccess.OpenConnection())
            {
                ftpAccess.CloseConnection();
                return 3;
            }

            // The previous version's remote path comes from a copy of the document info whose
            // DocID is swapped for the previous version's ID.
            JalleRix.DataLayer.MedDocInfo oMedDocInfo = document.ToDocInfo();
            oMedDocInfo.DocID = document.GetPrevVersionID();

            string szPrevPath = null;
            // If no file exists at the previous version's path, the upload goes ahead; only an
            // existing file that cannot be deleted aborts it with 3.
            szPrevPath = JalleRix.DataLayer.SystemParam.Instance.GetFtpDocPath(oMedDocInfo, szFileFormat);

            //删除前一版本的文件
            if (ftpAccess.ResExists(szPrevPath, false) && !ftpAccess.DeleteFile(szPrevPath))
            {
                // From here on, each exit deletes the local temporary file, whether the upload
                // succeeded or failed.
                ftpAccess.CloseConnection();

                //删除临时文件.
                GlobalMethods.IO.DeleteFile(szFilePath);

                return 3;
            }

            //保存当前版本文件
            oMedDocInfo.DocID = document.DocID;
            // szPrevPath is reused here to hold the current version's target path, built from the
            // same info with the current DocID restored.
            szPrevPath = JalleRix.DataLayer.SystemParam.Instance.GetFtpDocPath(oMedDocInfo, szFileFormat);

            //上传至FTP
            string szRemoteDir = GlobalMethods.IO.GetFilePath(szPrevPath);
            // The remote folder is the directory part of the target path, and it is created before
            // the upload.
            if (!ftpAccess.CreateDirectory(szRemoteDir))
            {
                ftpAccess.CloseConnection();

                //删除临时文件.
                GlobalMethods.IO.DeleteFile(szFilePath);

                return 3;
            }

            if (!ftpAccess.Upload(szFilePath, szPrevPath))
            {
                ftpAccess.CloseConnection();

                //删除临时文件.
                GlobalMethods.IO.DeleteFile(szFilePath);

                return 3;
            }

            // On success the local copy is removed too, so each cached file exists only until its
            // commit attempt finishes.
            ftpAccess.CloseConnection();

            //删除临时文件.
            GlobalMethods.IO.DeleteFile(szFilePath);

            return 0;
        }

        /// <summary>
        /// 删除文件.
        /// </summary>
        /// <param name="document">病历信息对象</param>
        /// <param name="szFileFormat">文件类型[html/pdf/xml]</param>
        /// <returns>执行结果[0:成功, 1:参数错误, 3:失败.]</returns>
        private short DeleteFileFromFtp(DocumentInfo document, string szFileFormat)
        {
            // Unlike CommitFileToFtp, this method works on the current version's path and deletes
            // no local file.
            if (document == null)
            {
                return 1;
            }

            FtpAccess ftpAccess = null;
            if (szFileFormat == "xml")
            {
                ftpAccess = JalleRix.DataLayer.SystemParam.Instance.GetXDBFtpAccess();
            }
            else
            {
                ftpAccess = JalleRix.DataLayer.SystemParam.Instance.GetExFtpAccess();
            }

            if (ftpAccess == null)
            {
                return 3;
            }

            if (!ftpAccess.OpenConnection())
            {
                ftpAccess.CloseConnection();
                return 3;
            }

            JalleRix.DataLayer.MedDocInfo oMedDocInfo = document.ToDocInfo();

            string szPrevPath = null;
            // The path is built from the document's own DocID, not the previous version's ID.
            szPrevPath = JalleRix.DataLayer.SystemParam.Instance.GetFtpDocPath(oMedDocInfo, szFileFormat);

            //删除当前病历的文件
            if (!ftpAccess.DeleteFile(szPrevPath))
            {
                // No ResExists check comes first, so the result for an absent remote file rests on
                // what DeleteFile reports.
                ftpAccess.CloseConnection();
                return 3;
            }

            ftpAccess.CloseConnection();

            return 0;
        }


        /// <summary>
        /// 保存病历Xml文件到FTP.
        /// </summary>
        /// <param name="saveParam">存储病历XmlData时所需的参数对象</param>
        private void SaveXmlFileToFTP(SaveParam saveParam)
        {
            // XmlData is null for non-structured document types, so nothing is written for them.
            if (saveParam.XmlData == null || saveParam.Document == null)
            {
                return;
            }

            DocumentInfo document = saveParam.Document;

            //获取当前用户、患者、就诊次信息对象.
            UserInfo pUserInfo = SystemParam.Instance.UserInfo;
            // These values are read when the worker runs, so they reflect SystemParam's state at
            // that moment rather than at the time of the save.
            PatientInfo pPatientInfo = SystemParam.Instance.PatientInfo;
            VisitInfo pVisitInfo = SystemParam.Instance.VisitInfo;
            if (document == null
                || pUserInfo == null 
                || pPatientInfo == null 
                || pVisitInfo == null)
            {
                return;
            }

            XmlDocument pDocXml = GlobalMethods.Xml.CreateXmlDocument("EmrDoc");
            string szNameSpace = null;
            // Only the two known file types get a schema declaration; any other type ends the
            // method without writing or uploading anything.
            if (document.FileType == DocumentType.PadDocument)
            {
                szNameSpace = "http://localhost:8080/sys/schemas/EmrDoc.xsd";
            }
            else if (document.FileType == DocumentType.SyviLorDocument)
            {
                szNameSpace = "http://localhost:8080/sys/schemas/EmrDoc2.xsd";
            }
            else
            {
                return;
            }

            if (!GlobalMethods.Xml.AddSchemaDeclaration(pDocXml, szNameSpace))
            {
                return;
            }

            //保留空白.
            pDocXml.PreserveWhitespace = true;

            //创建"EmrDoc"节点.
            XmlNode pEmrDocNode = pDocXml.DocumentElement;

            //创建"DocHeader"节点.
            XmlNode pDocHeadNode = GlobalMethods.Xml.CreateXmlNode(pDocXml, pEmrDocNode, "DocHeader", null);
            // Each container node is checked and its failure ends the method, but the results of
            // the leaf CreateXmlNode calls below are not checked.
            if (pDocHeadNode == null)
            {
                return;
            }

            //创建"DocBody"节点.
            XmlNode pDocBodyNode = GlobalMethods.Xml.CreateXmlNode(pDocXml, pEmrDocNode, "DocBody", null);
            if (pDocBodyNode == null)
            {
                return;
            }

            //--------"DocHeadNode"节点---------
            //创建"DocInfo"节点.
            XmlNode pDocInfoNode = GlobalMethods.Xml.CreateXmlNode(pDocXml, pDocHeadNode, "DocInfo", null);
            // The time values below use a literal ".000000" suffix, so fractions of a second are
            // always written as zeros.
            if (pDocInfoNode == null)
            {
                return;
            }

            //创建"DocID"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pDocInfoNode, "DocID", document.DocID);
            //创建"DocTypeID"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pDocInfoNode, "DocTypeID", document.DocTypeID);
            //创建"DocTitle"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pDocInfoNode, "DocTitle", document.DocTitle);
            //创建"DocTime"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pDocInfoNode, "DocTime", document.DocTime.ToString("yyyy-MM-ddTHH:mm:ss.000000"));
            //创建"ModifyTime"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pDocInfoNode, "ModifyTime", document.ModifyTime.ToString("yyyy-MM-ddTHH:mm:ss.000000"));
            //创建"DocSetID"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pDocInfoNode, "DocSetID", document.DocSetID);
            //创建"DocVersion"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pDocInfoNode, "DocVersion", document.DocVersion.ToString());
            //创建"SignCode"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pDocInfoNode, "SignCode", document.SignCode);
            //创建"ConfidCode"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pDocInfoNode, "ConfidCode", document.ConfidCode);
            
            //创建"AuthorInfo"节点.
            XmlNode pAuthorInfoNode = GlobalMethods.Xml.CreateXmlNode(pDocXml, pDocHeadNode, "AuthorInfo", null);
            // The creator and modifier department fields both come from the current user's
            // department, not from the document.
            if (pAuthorInfoNode == null)
            {
                return;
            }

            //创建"CreatorID"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pAuthorInfoNode, "CreatorID", document.CreatorID);
            //创建"CreatorName"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pAuthorInfoNode, "CreatorName", document.CreatorName);
            //创建"CreatorDeptCode"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pAuthorInfoNode, "CreatorDeptCode", pUserInfo.DeptCode);
            //创建"CreatorDeptName"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pAuthorInfoNode, "CreatorDeptName", pUserInfo.DeptName);
            //创建"ModifierID"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pAuthorInfoNode, "ModifierID", document.ModifierID);
            //创建"ModifierName"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pAuthorInfoNode, "ModifierName", document.ModifierName);
            //创建"ModifierDeptCode"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pAuthorInfoNode, "ModifierDeptCode", pUserInfo.DeptCode);
            //创建"ModifierDeptName"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pAuthorInfoNode, "ModifierDeptName", pUserInfo.DeptName);

            //创建"PatientInfo"节点.
            XmlNode pPatientNode = GlobalMethods.Xml.CreateXmlNode(pDocXml, pDocHeadNode, "PatientInfo", null);
            // The patient header is taken entirely from the SystemParam patient read at the start
            // of this method.
            if (pPatientNode == null)
            {
                return;
            }

            //创建"PatientID"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pPatientNode, "PatientID", pPatientInfo.ID);
            //创建"PatientName"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pPatientNode, "PatientName", pPatientInfo.Name);
            //创建"GenderCode"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pPatientNode, "GenderCode", pPatientInfo.GenderCode);
            //创建"Gender"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pPatientNode, "Gender", pPatientInfo.Gender);
            //创建"BirthTime"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pPatientNode, "BirthTime", pPatientInfo.BirthTime.ToString("yyyy-MM-ddTHH:mm:ss.000000"));
            //创建"BirthPlace"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pPatientNode, "BirthPlace", pPatientInfo.BirthPlace);
            //创建"MaritalCode"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pPatientNode, "MaritalCode", pPatientInfo.MaritalCode);
            //创建"Marital"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pPatientNode, "Marital", pPatientInfo.Marital);
            //创建"FamilyAddr"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pPatientNode, "FamilyAddr", pPatientInfo.FamilyAddr);
            //创建"Department"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pPatientNode, "Department", pPatientInfo.Department);
            //创建"OccupationCode"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pPatientNode, "OccupationCode", pPatientInfo.OccupationCode);
            //创建"Occupation"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pPatientNode, "Occupation", pPatientInfo.Occupation);
            //创建"RaceCode"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pPatientNode, "RaceCode", pPatientInfo.RaceCode);
            //创建"RaceName"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pPatientNode, "RaceName", pPatientInfo.RaceName);

            //创建"VisitInfo"节点.
            XmlNode pVisitNode = GlobalMethods.Xml.CreateXmlNode(pDocXml, pDocHeadNode, "VisitInfo", null);
            // VisitType is written as the ToString() text of the visit's Type value.
            if (pVisitNode == null)
            {
                return;
            }

            //创建"VisitID"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pVisitNode, "VisitID", pVisitInfo.ID);
            //创建"InpID"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pVisitNode, "InpID", pVisitInfo.InpID);
            //创建"VisitTime"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pVisitNode, "VisitTime", pVisitInfo.Time.ToString("yyyy-MM-ddTHH:mm:ss.000000"));
            //创建"VisitType"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pVisitNode, "VisitType", pVisitInfo.Type.ToString());
            //创建"BedCode"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pVisitNode, "BedCode", pVisitInfo.BedCode);
            //创建"DeptCode"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pVisitNode, "DeptCode", pVisitInfo.DeptCode);
            //创建"DeptName"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pVisitNode, "DeptName", pVisitInfo.DeptName);
            //创建"WardCode"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pVisitNode, "WardCode", pVisitInfo.WardCode);
            //创建"WardName"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pVisitNode, "WardName", pVisitInfo.WardName);
            //创建"CareCode"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pVisitNode, "CareCode", pVisitInfo.CareCode);
            //创建"CareName"节点.
            GlobalMethods.Xml.CreateXmlNode(pDocXml, pVisitNode, "CareName", pVisitInfo.CareName);

            //设置"DocBody"节点的内容.
            try
            {
                // InnerXml parses XmlData as a fragment; malformed data throws, the failure is
                // logged, and no file is written or uploaded.
                pDocBodyNode.InnerXml = saveParam.XmlData;
            }
            catch (Exception exception)
            {
                LogManager.Instance.WriteLog("XmlDocHelper.SaveXmlDocToXDB执行失败", exception);
                return;
            }

            //保存病历Xml文件并提交到FTP.
            string path = string.Format("{0}\\Cache", GlobalMethods.AppMisc.GetWorkingPath());
            // Uses the same Cache folder and <DocID>.<format> naming as the HTML and PDF exports,
            // so "D1" gives ...\Cache\D1.xml.
            string file = string.Format("{0}\\{1}.{2}", path, document.DocID, "xml");
            // The commit runs only if the local write succeeded, and its return code is ignored.
            if (GlobalMethods.IO.WriteFileText(file, pDocXml.OuterXml))
            {
                CommitFileToFtp(document, file, "xml");
            }
        }

        /// <summary>
        /// 保存病历Pdf文件到FTP.
        /// </summary>
        /// <param name="saveParam">存储病历PDF时所需的参数对象</param>
        private void SavePdfFileToFTP(SaveParam saveParam)
        {
            // PdfPath is null when PDF export is off or GetPdfData returned null.
            if (saveParam.PdfPath == null || saveParam.Document == null)
            {
                return;
            }

            CommitFileToFtp(saveParam.Document, saveParam.PdfPath, "pdf");
        }

        /// <summary>
        /// 保存病历html文件到FTP.
        /// </summary>
        /// <param name="saveParam">存储病历HTML时所需的参数对象</param>
        private void SaveHtmlFileToFTP(SaveParam saveParam)
        {
            // HtmlPath is null when HTML export is off or the export failed.
            if (saveParam.HtmlPath == null || saveParam.Document == null)
            {
                return;
            }

            CommitFileToFtp(saveParam.Document, saveParam.HtmlPath, "html");
        }
        
        //----------------------------------------------

        private struct SaveParam
        {
            /// <summary>
            /// SaveParam is the snapshot handed to the worker thread; being a struct, it is boxed
            /// when passed to Thread.Start.
            /// </summary>
            public DocumentInfo Document;

            /// <summary>
            /// Body fragment placed under DocBody; null for non-structured types.
            /// </summary>
            public string XmlData;

            /// <summary>
            /// Local file path of the exported HTML, which CommitFileToFtp deletes after its
            /// attempt.
            /// </summary>
            public string HtmlPath;

            /// <summary>
            /// Local file path of the PDF, handled the same way as HtmlPath.
            /// </summary>
            public string PdfPath;
        }
    }
}
