/*
 * Keeps a local copy of unsaved edits in open documents so they can be found again later. One
 * shared instance is attached to a document control. A timer then walks the control's open forms
 * and writes each eligible modified document to a per-user .cache file. Metadata for each file
 * goes into an XML index in the Documents folder under the working path. The index is loaded into
 * memory on first use, reused by every method, and written back after each change. Lookups match
 * existing documents by ID and user, and new documents by type plus the current user, patient and
 * visit. The control's save, update and cancel events remove the matching entries and files.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Windows.Forms;
using JalleRix.Common;
using JalleRix.DataLayer;
using GlobalMethods = JalleRix.Common.GlobalMethods;
using AppMisc = JalleRix.Common.GlobalMethods.AppMisc;
using JalleRix.MedDoc.Document;
using WeifenLuo.WinFormsUI.Docking;

namespace JalleRix.MedDoc.SysCache
{
	internal class DocumentCache
	{
		#region Private Members

		/// <summary>
		/// Read from configuration in minutes; StartAutoCache overwrites it with milliseconds, so 3
		/// becomes 180000.
		/// </summary>
		private int m_nInterval = 3;					// 缓存文档的时间定时间隔(分钟)
		/// <summary>
		/// When false, CacheDocument returns 2 for every form, but the timer keeps ticking.
		/// </summary>
		private bool m_bEnabled = true;
		private MedDocCtrl m_MedDocCtrl;				// 文档控件
		private Timer m_Timer;							// 定时器
		/// <summary>
		/// Loaded from the index file only while null, then reused rather than reread; Dispose sets
		/// it back to null.
		/// </summary>
		private XmlDocument m_CacheXmlDoc;				// 缓存索引文件XML对象
		private string m_szCacheIndexFile;				// 缓存索引文件
		/// <summary>
		/// Set for the length of a CacheDocuments pass, so a tick or call that overlaps it returns
		/// at once.
		/// </summary>
		private bool m_bIsCaching = false;				// 防止并发操作

		/// <summary>
		/// Created on first access to Instance; the getter takes no lock.
		/// </summary>
		private static DocumentCache m_instance = null;


		#endregion


		#region Constructor & Destructor

		private DocumentCache()
		{
			// Cache files go into per-user subfolders of this same Documents folder (see
			// GetDocumentCachePath).
			m_szCacheIndexFile = AppMisc.GetWorkingPath()
				+ "\\Documents\\CacheDetails.xml";
		}

		public static DocumentCache Instance
		{
			get
			{
				if (m_instance == null)
				{
					m_instance = new DocumentCache();
				}
				
				return m_instance;
			}
		}
		#endregion


		#region Public Properties

		public bool Enabled
		{
			get{return m_bEnabled;}
			set{m_bEnabled = value;}
		}

		#endregion


		#region Public Methods

		/// <summary>
		/// Attaches to one control at a time: while the current control is alive, later calls are
		/// ignored, and a disposed control is replaced by the new one. The timer is created only
		/// once, so replacing the control re-subscribes the events but keeps the running timer.
		/// </summary>
		public void StartAutoCache(MedDocCtrl medDocCtrl)
		{
			if (m_MedDocCtrl != null && !m_MedDocCtrl.IsDisposed) return;
			if (SystemConfig.GetConfigData("AutoCache.Enabled", true) == false) return;
			m_MedDocCtrl = medDocCtrl;
			m_MedDocCtrl.DocSaved			+= new MedDocCtrl.DocSavedHandler(MedDocCtrl_DocSaved);
			m_MedDocCtrl.DocUpdated			+= new MedDocCtrl.DocUpdatedHandler(MedDocCtrl_DocUpdated);
			m_MedDocCtrl.DocCanceled		+= new MedDocCtrl.DocCanceledHandler(MedDocCtrl_DocCanceled);
			
			// 设置定时器
			if (m_Timer != null) return;

			// 初始缓存时间间隔
			m_nInterval = SystemConfig.GetConfigData
				("AutoCache.Interval", 3);
			// Out-of-range settings fall back to the default: 0 or 15 become 3 minutes, while 10
			// is kept.
			if (m_nInterval < 1 || m_nInterval > 10)
			{
				m_nInterval = 3;
			}
			// Minutes to timer milliseconds, e.g. 5 * 1000 * 60 = 300000.
			m_nInterval = m_nInterval * 1000 * 60;
			
			m_Timer = new Timer();
			m_Timer.Interval = m_nInterval;
			m_Timer.Tick += new System.EventHandler(Timer_Tick);
			m_Timer.Start();
		}

		/// <summary>
		/// Stops and discards the timer before unhooking events, so a later StartAutoCache builds a
		/// fresh timer.
		/// </summary>
		public void StopAutoCache()
		{
			if (m_Timer == null) return;
			m_Timer.Stop();
			m_Timer.Dispose();
			m_Timer = null;
			if (m_MedDocCtrl == null || m_MedDocCtrl.IsDisposed) return;
			// Removing works with a newly created delegate, because delegates for the same method
			// and target compare equal.
			m_MedDocCtrl.DocSaved		-= new MedDocCtrl.DocSavedHandler(MedDocCtrl_DocSaved);
			m_MedDocCtrl.DocUpdated		-= new MedDocCtrl.DocUpdatedHandler(MedDocCtrl_DocUpdated);
			m_MedDocCtrl.DocCanceled	-= new MedDocCtrl.DocCanceledHandler(MedDocCtrl_DocCanceled);
		}

		// 将开窗的文档缓存到缓存文件
		public void CacheDocuments()
		{
			if (m_bIsCaching) return;
			if (m_MedDocCtrl == null || m_MedDocCtrl.IsDisposed) return;
			m_bIsCaching = true;
			
			// Contents that are not IDocumentForm become null through the cast, and CacheDocument
			// returns 2 for them.
			IDockContent[] documents = m_MedDocCtrl.Documents;
			foreach (IDockContent doc in documents)
			{
				CacheDocument(doc as IDocumentForm);
			}

			m_bIsCaching = false;
		}

		// 将一个文档实体缓存到缓存文件
		// return: 0 success, 1 fail, 2 no action
		private short CacheDocument(IDocumentForm documentForm)
		{
			if (m_MedDocCtrl == null || m_MedDocCtrl.IsDisposed) return 2;
			// 缓存开关已经打开
			if (m_bEnabled == false) return 2;

			// 确认文档可以缓存
			if (documentForm == null || documentForm.IsDisposed) return 2;
			// 防止个别文档没有处理
			if (documentForm.NeedAutoCache == false) return 2;
			if (documentForm.MedEditor == null) return 2;
			if (documentForm.MedEditor.IsModified == false) return 2;
			// Once set below, this keeps later ticks from writing the same form again.
			if (documentForm.DocumentCached == true) return 2;
			DocumentInfo doc = documentForm.Document;
			// 有效文档
			if (doc == null || doc.DocState == DocumentState.Unknown) return 2;
			if (doc.DocState == DocumentState.CancelSave) return 2;
			// 只缓存非组合类型的文档
			if (doc.IsCombinDoc == true) return 2;

			UserInfo userInfo = SystemParam.Instance.UserInfo;
			PatientInfo patientInfo = SystemParam.Instance.PatientInfo;
			VisitInfo visitInfo = SystemParam.Instance.VisitInfo;
			if (userInfo == null || patientInfo == null || visitInfo == null) return 2;

			string szDocID = null;
			// An updated document is cached under its previous version's ID rather than its own.
			if (doc.DocState == DocumentState.Updated)
			{
				szDocID = doc.GetPrevVersionID();
			}
			else
			{
				szDocID = doc.DocID;
			}

			string szCacheDocPath = GetDocumentCachePath(userInfo.ID, szDocID);
			// The content file is written before the index is touched; if loading the index then
			// fails, the file remains without an entry.
			if (documentForm.MedEditor.SaveDocument(szCacheDocPath) != 0) return 1;

			if (File.Exists(m_szCacheIndexFile) == false)
			{
				// Creates an index whose root element is CacheDetails, which the XPath queries
				// below start from.
				GlobalMethods.Xml.CreateXmlFile(m_szCacheIndexFile, "CacheDetails");
			}

			// 重新装载本地缓存索引(可能其它软件存取本地缓存)
			if (m_CacheXmlDoc == null)
			{
				m_CacheXmlDoc = GlobalMethods.Xml.GetXmlDocument(m_szCacheIndexFile);
			}

			// 装载失败
			if (m_CacheXmlDoc == null)
			{
				LogManager.Instance.WriteLog("DocumentCache.CacheDocument", "文档缓存缓存索引文件装载失败!");
				return 1;
			}

			// 记录缓存已经保存
			documentForm.DocumentCached = true;
			
			string szCacheXPath = null;
			// New documents are matched on type and session context rather than ID, so one entry
			// per type, user, patient and visit is reused. Existing documents are matched on their
			// ID and the user.
			if (doc.DocState == DocumentState.New)
			{
				szCacheXPath = GetNewDocCacheXPath(doc.DocTypeID);
			}
			else
			{
				szCacheXPath = string.Format("/CacheDetails/Document[@DocID='{0}' and @UserID='{1}']",
					szDocID, userInfo.ID);
			}
			XmlNode docNode = GlobalMethods.Xml.SelectXmlNode(m_CacheXmlDoc, szCacheXPath);
			if (docNode == null)
			{
				XmlElement root = m_CacheXmlDoc.DocumentElement;
				// No matching entry yet, so an empty Document element is appended under the root
				// and filled in below.
				docNode = GlobalMethods.Xml.CreateXmlNode(m_CacheXmlDoc, root, "Document", string.Empty);
			}
			else if (doc.DocState == DocumentState.New)
			{
				string szCacheDocID = null;
				GlobalMethods.Xml.GetXmlNodeValue(docNode, "./@DocID", ref szCacheDocID);
				// The context's entry names a different new document, so that document's cache
				// file is deleted before the entry is rewritten. For example, an entry holding A
				// while caching B deletes A's file, and the entry then points to B.
				if (AppMisc.IsEmptyString(szCacheDocID) == false && szCacheDocID != szDocID)
				{
					// 缓存文档ID变化了
					// 例：前一缓存文档没有保存而窗口被强行关闭
					szCacheDocPath = GetDocumentCachePath(userInfo.ID, szCacheDocID);
					GlobalMethods.IO.DeleteFile(szCacheDocPath);
				}
			}

			// Every attribute is rewritten on each cache. IsNew, UserType, VisitType and VisitTime
			// must keep the same text form that GetNewDocCacheXPath compares against, or
			// new-document lookups will stop matching.
			GlobalMethods.Xml.SetXmlAttrValue(docNode, "DocID", szDocID);
			GlobalMethods.Xml.SetXmlAttrValue(docNode, "IsNew",
				doc.DocState == DocumentState.New ? "true" : "false");
			GlobalMethods.Xml.SetXmlAttrValue(docNode, "DocTypeID", doc.DocTypeID);
			GlobalMethods.Xml.SetXmlAttrValue(docNode, "DocTitle", doc.DocTitle);

			GlobalMethods.Xml.SetXmlAttrValue(docNode, "UserID", userInfo.ID);
			GlobalMethods.Xml.SetXmlAttrValue(docNode, "UserName", userInfo.Name);
			GlobalMethods.Xml.SetXmlAttrValue(docNode, "UserType", userInfo.Role.ToString());

			GlobalMethods.Xml.SetXmlAttrValue(docNode, "PatientID", patientInfo.ID);
			GlobalMethods.Xml.SetXmlAttrValue(docNode, "PatientName", patientInfo.Name);

			GlobalMethods.Xml.SetXmlAttrValue(docNode, "VisitID", visitInfo.ID);
            GlobalMethods.Xml.SetXmlAttrValue(docNode, "VisitType", VisitInfo.GetVisitTypeStr(visitInfo));
			GlobalMethods.Xml.SetXmlAttrValue(docNode, "VisitTime", visitInfo.Time.ToString());

			// Written with the current culture's format and read back through StringToDate by
			// HasDocumentCache.
			GlobalMethods.Xml.SetXmlAttrValue(docNode, "CacheTime", DateTime.Now.ToString());

			// The whole index is saved to disk after every cached document.
			GlobalMethods.Xml.SaveXmlDocument(m_CacheXmlDoc, m_szCacheIndexFile);

			return 0;
		}

		/// <summary>
		/// 得到新建文档的XPath
		/// 新建文档根据[文档类型ID]、[登录者ID]、[病人ID]、[就诊ID]缓存
		/// </summary>
		/// <param name="szDocTypeID"></param>
		/// <returns></returns>
		private string GetNewDocCacheXPath(string szDocTypeID)
		{
			StringBuilder szQueryXPath = new StringBuilder();
			szQueryXPath.Append("/CacheDetails/Document[");
			szQueryXPath.Append(string.Format("@DocTypeID='{0}'", szDocTypeID));
			szQueryXPath.Append(" and @IsNew='true'");
			if (SystemParam.Instance.UserInfo != null)
			{
				szQueryXPath.Append(string.Format(" and @UserID='{0}'",
					SystemParam.Instance.UserInfo.ID));
				szQueryXPath.Append(string.Format(" and @UserType='{0}'",
					SystemParam.Instance.UserInfo.Role));
			}
			if (SystemParam.Instance.PatientInfo != null)
			{
				szQueryXPath.Append(string.Format(" and @PatientID='{0}'",
					SystemParam.Instance.PatientInfo.ID));
			}
			if (SystemParam.Instance.VisitInfo != null)
			{
				szQueryXPath.Append(string.Format(" and @VisitID='{0}'",
					SystemParam.Instance.VisitInfo.ID));
				szQueryXPath.Append(string.Format(" and @VisitType='{0}'",
					SystemParam.Instance.VisitInfo.Type));
				// Visit time is part of the key only when the visit type is defined.
				if (SystemParam.Instance.VisitInfo.Type != VisitType.Undefined)	// 病人文档
				{
					szQueryXPath.Append(string.Format(" and @VisitTime='{0}'",
						SystemParam.Instance.VisitInfo.Time.ToString()));
				}
			}
			szQueryXPath.Append("]");

			return szQueryXPath.ToString();
		}

		/// <summary>
		/// 装载新建文档的缓存文件
		/// </summary>
		/// <returns></returns>
		public short HasDocumentCache(string szDocTypeID, ref string szDocTitle, ref DateTime dtCacheTime, ref string szCacheFile)
		{
			UserInfo userInfo = SystemParam.Instance.UserInfo;
			PatientInfo patientInfo = SystemParam.Instance.PatientInfo;
			VisitInfo visitInfo = SystemParam.Instance.VisitInfo;
			if (userInfo == null || patientInfo == null || visitInfo == null) return 2;

			if (File.Exists(m_szCacheIndexFile) == false) return 2;
			// 重新装载
			if (m_CacheXmlDoc == null)
			{
				m_CacheXmlDoc = GlobalMethods.Xml.GetXmlDocument(m_szCacheIndexFile);
			}
			if (m_CacheXmlDoc == null) return 2;

			string szXPath = GetNewDocCacheXPath(szDocTypeID);
			XmlNode docNode = GlobalMethods.Xml.SelectXmlNode(m_CacheXmlDoc, szXPath);
			if (docNode == null) return 2;

			string szDocID = string.Empty;
			GlobalMethods.Xml.GetXmlNodeValue(docNode, "./@DocID", ref szDocID);
			if (AppMisc.IsEmptyString(szDocID)) return 2;

			szCacheFile = GetDocumentCachePath(userInfo.ID, szDocID);
			if (File.Exists(szCacheFile) == false) return 2;

			GlobalMethods.Xml.GetXmlNodeValue(docNode, "./@DocTitle", ref szDocTitle);

			string szCacheTime = null;
			GlobalMethods.Xml.GetXmlNodeValue(docNode, "./@CacheTime", ref szCacheTime);
			GlobalMethods.Convert.StringToDate(szCacheTime, ref dtCacheTime);
			
			return 0;
		}

		/// <summary>
		/// 装载更改文档的缓存文件
		/// </summary>
		/// <returns></returns>
		public short HasDocumentCache(string szDocID, ref DateTime dtCacheTime, ref string szCacheFile)
		{
			if (SystemParam.Instance.UserInfo == null) return 2;
			if (AppMisc.IsEmptyString(szDocID)) return 2;

			if (File.Exists(m_szCacheIndexFile) == false) return 2;
			// 重新装载
			if (m_CacheXmlDoc == null)
			{
				m_CacheXmlDoc = GlobalMethods.Xml.GetXmlDocument(m_szCacheIndexFile);
			}
			if (m_CacheXmlDoc == null) return 2;

			string userID = SystemParam.Instance.UserInfo.ID;
			string szXPath = string.Format("/CacheDetails/Document[@DocID='{0}' and @UserID='{1}']",
				szDocID, userID);
			XmlNode docNode = GlobalMethods.Xml.SelectXmlNode(m_CacheXmlDoc, szXPath);
			if (docNode == null) return 2;

			szCacheFile = GetDocumentCachePath(userID, szDocID);
			if (File.Exists(szCacheFile) == false) return 2;

			string szCacheTime = null;
			GlobalMethods.Xml.GetXmlNodeValue(docNode, "./@CacheTime", ref szCacheTime);
			GlobalMethods.Convert.StringToDate(szCacheTime, ref dtCacheTime);
			
			return 0;
		}

		// 指定文档成功保存到His网后，从本地缓存文件中删除该文档的缓存记录
		public void DeleteCacheByDocID(string szCacheDocID)
		{
			if (AppMisc.IsEmptyString(szCacheDocID)) return;
			if (File.Exists(m_szCacheIndexFile) == false) return;
			// 重新装载
			if (m_CacheXmlDoc == null)
			{
				m_CacheXmlDoc = GlobalMethods.Xml.GetXmlDocument(m_szCacheIndexFile);
			}
			if (m_CacheXmlDoc == null) return;

			string szXPath = string.Format("/CacheDetails/Document[@DocID='{0}']", szCacheDocID);
			// 查询得到缓存节点(因为每个用户都可能缓存此文档，所以可能是多个节点)
			XmlNodeList queryDocNodeList = GlobalMethods.Xml.SelectXmlNodes(m_CacheXmlDoc, szXPath);
			
			if (queryDocNodeList != null && queryDocNodeList.Count > 0)
			{
				for (int i = 0; i < queryDocNodeList.Count; i++)
				{
					XmlNode docNode = queryDocNodeList[i];
					// 得到用户ID
					if ( GlobalMethods.Xml.DeleteXmlNode(docNode) )
					{
						string userID = null;
						// UserID is read after the node is detached from the index; the attributes
						// stay on the detached node.
						GlobalMethods.Xml.GetXmlNodeValue(docNode, "./@UserID", ref userID);
						if (AppMisc.IsEmptyString(userID) == false)
						{
							GlobalMethods.IO.DeleteFile(GetDocumentCachePath(userID, szCacheDocID));
						}
					}
				}

				// The index is saved only when at least one entry matched.
				GlobalMethods.Xml.SaveXmlDocument(m_CacheXmlDoc, m_szCacheIndexFile);
			}
		}

		// 同一类型的新建文档从本地缓存中删除
		public void DeleteCacheByDocType(string szDocTypeID)
		{
			if (SystemParam.Instance.UserInfo == null) return;
			if (SystemParam.Instance.PatientInfo == null) return;
			if (SystemParam.Instance.VisitInfo == null) return;

			if (AppMisc.IsEmptyString(szDocTypeID)) return;
			if (File.Exists(m_szCacheIndexFile) == false) return;
			// 重新装载
			if (m_CacheXmlDoc == null)
			{
				m_CacheXmlDoc = GlobalMethods.Xml.GetXmlDocument(m_szCacheIndexFile);
			}
			if (m_CacheXmlDoc == null) return;

			string szXPath = GetNewDocCacheXPath(szDocTypeID);
			XmlNodeList queryCacheNodeList = GlobalMethods.Xml.SelectXmlNodes(m_CacheXmlDoc, szXPath);

			if (queryCacheNodeList != null && queryCacheNodeList.Count > 0)
			{
				for (int i = 0; i < queryCacheNodeList.Count; i++)
				{
					XmlNode docNode = queryCacheNodeList[i];
					if (GlobalMethods.Xml.DeleteXmlNode(docNode))
					{
						string szCacheDocID = null;
						GlobalMethods.Xml.GetXmlNodeValue(docNode, "./@DocID", ref szCacheDocID);
						if (AppMisc.IsEmptyString(szCacheDocID) == false)
						{
							string szDocXMLPath = GetDocumentCachePath(SystemParam.Instance.UserInfo.ID, szCacheDocID);
							GlobalMethods.IO.DeleteFile(szDocXMLPath);
						}
					}
				}

				GlobalMethods.Xml.SaveXmlDocument(m_CacheXmlDoc, m_szCacheIndexFile);
			}
		}

		/// <summary>
		/// Stops caching, unhooks the control and drops the in-memory index; the shared instance
		/// itself stays, and a later call reloads the index from disk.
		/// </summary>
		public void Dispose()
		{
			StopAutoCache();
			if (m_CacheXmlDoc != null)
			{
				m_CacheXmlDoc.RemoveAll();
				m_CacheXmlDoc = null;
			}
		}

		#endregion


		#region Private Methods

		/// <summary>
		/// For example, working path W, user U1 and document D9 give W\Documents\U1\D9.cache.
		/// </summary>
		private string GetDocumentCachePath(string szUserID, string szDocID)
		{
			return string.Format("{0}\\Documents\\{1}\\{2}.cache", AppMisc.GetWorkingPath(),
				szUserID, szDocID);
		}

		#endregion


		#region Event Handler, Event Sink

		/// <summary>
		/// The timer is paused during the pass, so the next interval counts from the end of the
		/// pass and ticks do not pile up.
		/// </summary>
		private void Timer_Tick(object sender, System.EventArgs e)
		{
			if (m_bIsCaching) return;
			m_Timer.Stop();
			CacheDocuments();
			m_Timer.Start();
			m_bIsCaching = false;
		}

		/// <summary>
		/// 文档成功保存到His网后，从本地缓存文件中删除该文档类型的缓存记录
		/// </summary>
		private void MedDocCtrl_DocSaved(object sender, DocSavedEventArgs e)
		{
			// Clears by type, so it removes the new-document entry for the current context
			// whatever its ID.
			DeleteCacheByDocType(e.DocTypeID);
		}

		/// <summary>
		/// 文档升级保存到His网后，从本地缓存文件中删除旧版本文档的缓存记录
		/// </summary>
		private void MedDocCtrl_DocUpdated(object sender, DocUpdatedEventArgs e)
		{
			// The old version's ID is used, matching the previous-version key that CacheDocument
			// uses for updated documents.
			DeleteCacheByDocID(e.DocOldID);
		}

		/// <summary>
		/// 文档取消Save到His网后，从本地缓存文件中删除该文档的缓存记录
		/// </summary>
		private void MedDocCtrl_DocCanceled(object sender, DocCanceledEventArgs e)
		{
			DeleteCacheByDocID(e.DocID);
		}

		#endregion
	}

	/// <summary>
	/// Holds the fields of one index entry as plain properties.
	/// </summary>
	internal class DocCacheInfo
	{
		#region Public Properties

		public string DocID
		{
			get{return m_szDocID;}
			set{m_szDocID = value;}
		}

		public string TypeID
		{
			get{return m_szTypeID;}
			set{m_szTypeID = value;}
		}

		public string TypeName
		{
			get{return m_szTypeName;}
			set{m_szTypeName = value;}
		}

		public string PrevID
		{
			get{return m_szPrevID;}
			set{m_szPrevID = value;}
		}

		public string UserID
		{
			get{return m_szUserID;}
			set{m_szUserID = value;}
		}

		public string UserName
		{
			get{return m_szUserName;}
			set{m_szUserName = value;}
		}

		public string UserType
		{
			get{return m_szUserType;}
			set{m_szUserType = value;}
		}

		public string PatientID
		{
			get{return m_szPatientID;}
			set{m_szPatientID = value;}
		}

		public string PatientName
		{
			get{return m_szPatientName;}
			set{m_szPatientName = value;}
		}

		public string VisitID
		{
			get{return m_szVisitID;}
			set{m_szVisitID = value;}
		}

		public DateTime VisitTime
		{
			get{return m_dtVisitTime;}
			set{m_dtVisitTime = value;}
		}

		public string VisitType
		{
			get{return m_szVisitType;}
			set{m_szVisitType = value;}
		}

		public DateTime CacheTime
		{
			get{return m_dtCacheTime;}
			set{m_dtCacheTime = value;}
		}

		public string Digest
		{
			get{return m_szDigest;}
			set{m_szDigest = value;}
		}
		#endregion


		#region Private Members

		string m_szDocID		= string.Empty;
		string m_szTypeID		= string.Empty;
		string m_szTypeName		= string.Empty;
		string m_szPrevID		= string.Empty;
		string m_szUserID		= string.Empty;
		string m_szUserName		= string.Empty;
		string m_szUserType		= string.Empty;
		string m_szPatientID	= string.Empty;
		string m_szPatientName	= string.Empty;
		string m_szVisitID		= string.Empty;
		/// <summary>
		/// Both times start at the moment the object is built, not at DateTime.MinValue.
		/// </summary>
		DateTime m_dtVisitTime	= DateTime.Now;
		string m_szVisitType	= string.Empty;
		DateTime m_dtCacheTime	= DateTime.Now;
		string m_szDigest		= string.Empty;

		#endregion
	}
}
