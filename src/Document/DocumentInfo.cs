/*
 * Holds the descriptive record of one medical document (identity, version, patient, visit,
 * authors, times, file format and edit state) and converts it to and from MedDocInfo. New
 * documents come from Create(DocTypeInfo), which reads the current user, patient and visit from
 * SystemParam and builds the set ID and document ID. Loaded documents come from Create(MedDocInfo,
 * bool) or are refreshed by ReInitialize. Edits then go through HandleDocumentEdit and
 * HandleDocumentSaved, which move the state and may start a new version. The first, previous and
 * next version IDs are derived from the set ID on demand and cached until one of those calls
 * clears them.
 */
using System;

using JalleRix.DataLayer;
using JalleRix.Common;
using JalleRix.DataLayer;

namespace JalleRix.MedDoc.Document
{
    /// <summary>
    /// 医疗文档信息类。
    /// </summary>
    public class DocumentInfo : ICloneable
    {
        /// <summary>
        /// 文档ID
        /// </summary>
        public string DocID
        {
            get
            {
                return m_szDocID;
            }
        }

        /// <summary>
        /// 文档类型ID
        /// </summary>
        public string DocTypeID
        {
            get
            {
                return m_szDocTypeID;
            }
        }


        /// <summary>
        /// 文档标题
        /// </summary>
        public string DocTitle
        {
            get
            {
                return m_szDocTitle;
            }
        }

        /// <summary>
        /// 文档集ID
        /// </summary>
        public string DocSetID
        {
            get
            {
                return m_szDocSetID;
            }
        }

        /// <summary>
        /// 文档版本
        /// </summary>
        public int DocVersion
        {
            get
            {
                // Starts at 1, is copied from MedDocInfo on load, and is only raised by
                // HandleDocumentEdit when a different user edits the document.
                return m_nDocVersion;
            }
        }

        /// <summary>
        /// 文档创建者的ID
        /// </summary>
        public string CreatorID
        {
            get
            {
                return m_szCreatorID;
            }
        }

        /// <summary>
        /// 文档创建者的名字
        /// </summary>
        public string CreatorName
        {
            get
            {
                return m_szCreatorName;
            }
        }

        /// <summary>
        /// 文档创建时间
        /// </summary>
        public DateTime DocTime
        {
            get
            {
                return m_dtDocTime;
            }
        }

        /// <summary>
        /// 文档修改者的ID
        /// </summary>
        public string ModifierID
        {
            get
            {
                return m_szModifierID;
            }
        }

        /// <summary>
        /// 文档修改者的名字
        /// </summary>
        public string ModifierName
        {
            get
            {
                return m_szModifierName;
            }
        }

        /// <summary>
        /// 文档修改时间
        /// </summary>
        public DateTime ModifyTime
        {
            get
            {
                return m_dtModifyTime;
            }
        }

        /// <summary>
        /// 病人ID
        /// </summary>
        public string PatientID
        {
            get
            {
                return m_szPatientID;
            }
        }

        /// <summary>
        /// 病人名字
        /// </summary>
        public string PatientName
        {
            get
            {
                return m_szPatientName;
            }
        }

        /// <summary>
        /// 就诊ID
        /// </summary>
        public string VisitID
        {
            get
            {
                return m_szVisitID;
            }
        }

        /// <summary>
        /// 就诊时间
        /// </summary>
        public DateTime VisitTime
        {
            get
            {
                return m_dtVisitTime;
            }
        }

        /// <summary>
        /// 就诊类型
        /// </summary>
        public string VisitType
        {
            get
            {
                return m_szVisitType;
            }
        }

        /// <summary>
        /// 创建文档所属的科室的代码
        /// </summary>
        public string DeptCode
        {
            get
            {
                return m_szDeptCode;
            }
        }

        /// <summary>
        /// 创建文档所属的科室的名称
        /// </summary>
        public string DeptName
        {
            get
            {
                return m_szDeptName;
            }
        }

        /// <summary>
        /// 电子签章的Code
        /// </summary>
        public string SignCode
        {
            get
            {
                return m_szSignCode;
            }
        }

        /// <summary>
        /// 保密类型的Code
        /// </summary>
        public string ConfidCode
        {
            get
            {
                return m_szConfidCode;
            }
        }

        /// <summary>
        /// 文档的排序字段
        /// </summary>
        public int OrderValue
        {
            get
            {
                // Stays -1 for documents built by Create(DocTypeInfo); it only takes a real value
                // when copied from a MedDocInfo.
                return m_nOrderValue;
            }
        }

        /// <summary>
        /// 医疗文档状态
        /// </summary>
        public DocumentState DocState
        {
            get
            {
                // Create(DocTypeInfo) sets DocState_New; loading and HandleDocumentSaved set
                // DocState_Saved; HandleDocumentEdit sets DocState_NeedSave or
                // DocState_NeedSaveAnother.
                return m_eDocState;
            }
        }

        /// <summary>
        /// 是否应该被合并
        /// </summary>
        public bool NeedCombin
        {
            get
            {
                return m_bNeedCombin;
            }
        }

        /// <summary>
        /// 是否是被合并的文档
        /// </summary>
        public bool IsCombinDoc
        {
            get
            {
                return m_bIsCombinDoc;
            }
        }

        /// <summary>
        /// 医疗文档的类型
        /// </summary>
        public DocumentType FileType
        {
            get
            {
                return m_eFileType;
            }
        }

        /// <summary>
        /// 医疗文档的文件名
        /// </summary>
        public string FileName
        {
            get
            {
                return m_szFileName;
            }
        }

        /// <summary>
        /// 医疗文档的文件路径
        /// </summary>
        public string FilePath
        {
            get
            {
                return m_szFilePath;
            }
        }

        /// <summary>
        /// 医疗文档的记录时间
        /// </summary>
        public DateTime RecordTime
        {
            get
            {
                return m_dtRecordTime;
            }
        }

        /// <summary>
        /// 得到第一个版本的文档ID
        /// </summary>
        /// <returns></returns>
        internal string GetFirstVersionID()
        {
            // An empty cache means "not yet computed". Edit, save, Clone, both Create methods and
            // ReInitialize reset it to empty so the ID is derived again.
            if (!GlobalMethods.AppMisc.IsEmptyString(m_szFirstVersionID))
            {
                return m_szFirstVersionID;
            }

            // The first version is always number 1 of the same set. For set ID "S" the result is
            // "S_1".
            int nVersion = 1;
            string szDocID = string.Empty;
            short sRet = CreateDocID(m_szDocSetID, nVersion, ref szDocID);
            if (sRet == 0)
            {
                m_szFirstVersionID = szDocID;
            }
            else
            {
                // If the set ID is empty, CreateDocID logs and returns 1. The current document ID
                // is then cached instead, so callers always get a non-empty value when DocID is
                // set.
                m_szFirstVersionID = m_szDocID;
            }

            return m_szFirstVersionID;
        }

        /// <summary>
        /// 得到当前文档的上一个版本的文档ID
        /// </summary>
        /// <returns></returns>
        internal string GetPrevVersionID()
        {
            // Uses the same empty-means-uncomputed cache rule as GetFirstVersionID.
            if (!GlobalMethods.AppMisc.IsEmptyString(m_szPrevVersionID))
            {
                return m_szPrevVersionID;
            }

            // Version 1 or lower has no predecessor, so the current ID is returned. It is not
            // cached, so this check runs again on each call.
            if (m_nDocVersion <= 1)
            {
                return m_szDocID;
            }

            // For set "S" at version 3 this gives "S_2".
            int nVersion = m_nDocVersion - 1;
            string szDocID = string.Empty;
            short sRet = CreateDocID(m_szDocSetID, nVersion, ref szDocID);
            if (sRet == 0)
            {
                m_szPrevVersionID = szDocID;
            }
            else
            {
                //创建文档ID失败!
                m_szPrevVersionID = m_szDocID;
            }

            return m_szPrevVersionID;
        }

        /// <summary>
        /// 得到当前文档的下一个版本的文档ID
        /// </summary>
        /// <returns></returns>
        internal string GetNextVersionID()
        {
            // Once cached, the value is not recomputed until one of the reset points clears the
            // field. HandleDocumentEdit relies on that reset before it calls this method.
            if (!GlobalMethods.AppMisc.IsEmptyString(m_szNextVersionID))
            {
                return m_szNextVersionID;
            }

            // Uses the version held right now. HandleDocumentEdit must call this before
            // incrementing m_nDocVersion, or a version number would be skipped. For example, at
            // version 2 with set "S" this yields "S_3".
            int nVersion = m_nDocVersion + 1;
            string szDocID = string.Empty;
            short sRet = CreateDocID(m_szDocSetID, nVersion, ref szDocID);
            if (sRet == 0)
            {
                m_szNextVersionID = szDocID;
            }
            else
            {
                m_szNextVersionID = m_szDocID;
            }

            return m_szNextVersionID;
        }

        /// <summary>
        /// 得到显示的文本
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Lets lists and combo boxes that call ToString show the document by its title.
            return m_szDocTitle;
        }

        #region ICloneable Members

        /// <summary>
        /// 克隆操作
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Copies every field through the private members, so the clone starts in the same
            // state as the source.
            DocumentInfo docInfo = new DocumentInfo();

            docInfo.m_eDocState = m_eDocState;
            docInfo.m_szCreatorID = m_szCreatorID;
            docInfo.m_szCreatorName = m_szCreatorName;
            docInfo.m_szDeptCode = m_szDeptCode;
            docInfo.m_szDeptName = m_szDeptName;
            docInfo.m_dtDocTime = m_dtDocTime;
            docInfo.m_szDocTitle = m_szDocTitle;
            docInfo.m_szDocTypeID = m_szDocTypeID;
            docInfo.m_nDocVersion = m_nDocVersion;
            docInfo.m_szModifierID = m_szModifierID;
            docInfo.m_szModifierName = m_szModifierName;
            docInfo.m_dtModifyTime = m_dtModifyTime;
            docInfo.m_szPatientID = m_szPatientID;
            docInfo.m_szPatientName = m_szPatientName;
            docInfo.m_szVisitID = m_szVisitID;
            docInfo.m_dtVisitTime = m_dtVisitTime;
            docInfo.m_szVisitType = m_szVisitType;
            docInfo.m_szDocID = m_szDocID;
            docInfo.m_szDocSetID = m_szDocSetID;
            docInfo.m_szSignCode = m_szSignCode;
            docInfo.m_szConfidCode = m_szConfidCode;
            docInfo.m_bIsCombinDoc = m_bIsCombinDoc;
            // The version-ID caches are left empty on purpose, so the clone derives its own IDs on
            // first use.
            docInfo.m_szFirstVersionID = string.Empty;
            docInfo.m_szPrevVersionID = string.Empty;
            docInfo.m_szNextVersionID = string.Empty;
            docInfo.m_eFileType = m_eFileType;
            docInfo.m_szFileName = m_szFileName;
            docInfo.m_szFilePath = m_szFilePath;
            docInfo.m_bNeedCombin = m_bNeedCombin;
            docInfo.m_dtRecordTime = m_dtRecordTime;

            return docInfo;
        }

        #endregion

        /// <summary>
        /// 根据文档时间创建文档ID
        /// </summary>
        /// <param name="dtDocTime"></param>
        /// <param name="nVersion"></param>
        /// <param name="szDocSetID"></param>
        /// <param name="szDocID"></param>
        /// <returns>0,成功；1，失败</returns>
        private short CreateDocID(DateTime dtDocTime, int nVersion, ref string szDocSetID, ref string szDocID)
        {
            // Both the patient ID and the document type ID become part of the set ID, so either
            // one missing aborts with 1 and leaves both ref outputs unchanged.
            if (GlobalMethods.AppMisc.IsEmptyString(m_szPatientID))
            {
                LogManager.Instance.WriteLog(
                    "Document.CreateDocID",
                    "病人ID为空!");
                return 1;
            }

            if (GlobalMethods.AppMisc.IsEmptyString(m_szDocTypeID))
            {
                LogManager.Instance.WriteLog(
                    "Document.CreateDocID",
                    "文档类型ID为空!");
                return 1;
            }

            // Versions of zero or below are clamped to 1, so a caller never gets an ID ending in
            // "_0" or a negative number.
            if (nVersion <= 0)
            {
                nVersion = 1;
            }

            // The set ID has the form patient_type_timestamp. For example, patient " P01 " and
            // type "T05" give "P01_T05_" followed by the 14-digit yyyyMMddHHmmss text of
            // dtDocTime, because both IDs are trimmed first.
            szDocSetID = string.Format("{0}_{1}_{2}",
                m_szPatientID.Trim(), m_szDocTypeID.Trim(),
                dtDocTime.ToString("yyyyMMddHHmmss"));
            // The document ID is the set ID plus "_" and the version, so every version of one
            // document shares the same prefix.
            szDocID = string.Format("{0}_{1}", szDocSetID, nVersion);

            return 0;
        }

        /// <summary>
        /// 根据文档集ID创建文档ID
        /// </summary>
        /// <param name="szDocSetID"></param>
        /// <param name="nVersion"></param>
        /// <param name="szDocID"></param>
        /// <returns>0,成功；1，失败</returns>
        private short CreateDocID(string szDocSetID, int nVersion, ref string szDocID)
        {
            // This overload only appends a version. It needs an existing set ID and returns 1 if
            // it is empty, which the Get...VersionID callers turn into a fallback to the current
            // ID.
            if (GlobalMethods.AppMisc.IsEmptyString(szDocSetID))
            {
                LogManager.Instance.WriteLog(
                    "Document.CreateDocID",
                    "传入的文档集ID为空!");
                return 1;
            }

            if (nVersion <= 0)
            {
                nVersion = 1;
            }

            // For example, "S" with version 0 becomes "S_1" because of the clamp above.
            szDocID = string.Format("{0}_{1}", szDocSetID, nVersion);

            return 0;
        }

        /// <summary>
        /// 处理文档编辑
        /// </summary>
        /// <param name="userInfo"></param>
        /// <returns>0,成功；1，失败</returns>
        internal short HandleDocumentEdit(UserInfo userInfo)
        {
            // Without a user ID the edit cannot be attributed, so nothing changes and 1 is
            // returned.
            if (userInfo == null || string.IsNullOrEmpty(userInfo.ID))
            {
                return 1;
            }

            //无论哪种情况,都要置空
            m_szFirstVersionID = string.Empty;
            // Clearing the caches before the branch below makes GetNextVersionID compute the ID
            // from the current version rather than return a stale one.
            m_szPrevVersionID = string.Empty;
            m_szNextVersionID = string.Empty;

            // The user comparison ignores case. If the last modifier edits again, the document
            // keeps its ID and version and only needs an in-place save.
            if (ModifierID.ToUpper() == userInfo.ID.ToUpper())
            {
                m_eDocState = DocumentState.DocState_NeedSave;
            }
            else
            {
                // A different user starts a new version. The ID is taken before the increment, so
                // at version 2 with set "S" the document becomes "S_3" at version 3 and is marked
                // to be saved as another record.
                m_szDocID = GetNextVersionID();
                m_szModifierID = userInfo.ID;
                m_szModifierName = userInfo.Name;
                ++m_nDocVersion;
                m_eDocState = DocumentState.DocState_NeedSaveAnother;
            }

            // The modify time is refreshed in both branches, whether the document is saved in
            // place or as a new version.
            m_dtModifyTime = SysTimeHelper.Instance.Now;

            return 0;
        }

        /// <summary>
        /// 处理文档的保存
        /// </summary>
        /// <returns>0,成功；1，失败</returns>
        internal short HandleDocumentSaved()
        {
            //无论哪种情况,都要置空
            m_szFirstVersionID = string.Empty;
            m_szPrevVersionID = string.Empty;
            m_szNextVersionID = string.Empty;

            // Saving never changes IDs or version. It only resets the caches and marks the
            // document as saved.
            m_eDocState = DocumentState.DocState_Saved;

            return 0;
        }

        /// <summary>
        /// 修改医疗文档的标题
        /// </summary>
        /// <param name="szNewTitle"></param>
        /// <returns></returns>
        internal short ModifyDocumentTitle(string szNewTitle)
        {
            // Only the in-memory title changes; the caller is responsible for persisting it. The
            // method always returns 0.
            m_szDocTitle = szNewTitle;
            return 0;
        }

        /// <summary>
        /// 修改医疗文档的创建时间
        /// </summary>
        /// <param name="dtDocTime"></param>
        /// <returns></returns>
        internal short ModifyDocTime(DateTime dtDocTime)
        {
            // The modify time is set to the same value. DocSetID and DocID are not rebuilt, so
            // they keep the timestamp from creation.
            m_dtDocTime = dtDocTime;
            m_dtModifyTime = dtDocTime;
            return 0;
        }

        /// <summary>
        /// 修改医疗文档的记录时间
        /// </summary>
        /// <param name="dtRecordTime"></param>
        /// <returns></returns>
        internal short ModifyRecordTime(DateTime dtRecordTime)
        {
            m_dtRecordTime = dtRecordTime;
            return 0;
        }

        /// <summary>
        /// 得到UI需要显示的文档时间
        /// </summary>
        /// <returns></returns>
        internal DateTime GetUIDisplayTime()
        {
            // A system option decides whether the UI shows the record time or the document
            // creation time.
            if (SystemParam.Instance.SystemOption.ShowAsRecordTime == false)
            {
                return m_dtDocTime;
            }
            else
            {
                return m_dtRecordTime;
            }
        }

        /// <summary>
        /// 得到内部的文档信息对象
        /// </summary>
        /// <returns></returns>
        internal MedDocInfo ToDocInfo()
        {
            // IsCombinDoc and the version-ID caches are not copied, because MedDocInfo has no
            // matching fields here.
            MedDocInfo pInfo = new MedDocInfo();

            pInfo.ConfidCode = m_szConfidCode;
            pInfo.CreatorID = m_szCreatorID;
            pInfo.CreatorName = m_szCreatorName;
            pInfo.DeptCode = m_szDeptCode;
            pInfo.DeptName = m_szDeptName;
            pInfo.DocTime = m_dtDocTime;
            pInfo.DocTitle = m_szDocTitle;
            pInfo.DocTypeID = m_szDocTypeID;
            pInfo.DocVersion = m_nDocVersion;
            pInfo.ModifierID = m_szModifierID;
            pInfo.ModifierName = m_szModifierName;
            pInfo.ModifyTime = m_dtModifyTime;
            pInfo.PatientID = m_szPatientID;
            pInfo.PatientName = m_szPatientName;
            pInfo.SignCode = m_szSignCode;
            pInfo.VisitID = m_szVisitID;
            pInfo.VisitTime = m_dtVisitTime;
            pInfo.VisitType = m_szVisitType;
            pInfo.DocID = m_szDocID;
            pInfo.DocSetID = m_szDocSetID;
            pInfo.OrderValue = m_nOrderValue;
            pInfo.FileName = m_szFileName;
            pInfo.FilePath = m_szFilePath;
            pInfo.NeedCombin = m_bNeedCombin;
            pInfo.RecordTime = m_dtRecordTime;
            // The enum is mapped to the text tag used by MedDocInfo. Create and ReInitialize map
            // these same tags back. Any other enum value leaves pInfo.FileType unassigned.
            if (m_eFileType == DocumentType.BaodianDocument)
            {
                pInfo.FileType = "BAODIAN";
            }
            else if (m_eFileType == DocumentType.EMRPadXDocument)
            {
                pInfo.FileType = "EMRPADX";
            }
            else if (m_eFileType == DocumentType.WinWordDocument)
            {
                pInfo.FileType = "WINWORD";
            }
            else if (m_eFileType == DocumentType.SyviLorDocument)
            {
                pInfo.FileType = "SYVILOR";
            }

            return pInfo;
        }

        /// <summary>
        /// 根据内部文档信息对象创建
        /// </summary>
        /// <param name="docInfo"></param>
        /// <returns></returns>
        internal static DocumentInfo Create(MedDocInfo docInfo, bool bIsCombinDoc)
        {
            if (null == docInfo)
            {
                LogManager.Instance.WriteLog(
                    "Document.Create",
                    "医疗文档信息对象为空!");
                return null;
            }

            DocumentInfo pInfo = new DocumentInfo();
            // The combine flag comes from the caller, not from docInfo. This is the only way it is
            // set for a loaded document.
            pInfo.m_bIsCombinDoc = bIsCombinDoc;

            pInfo.m_szFirstVersionID = string.Empty;
            pInfo.m_szPrevVersionID = string.Empty;
            pInfo.m_szNextVersionID = string.Empty;

            // A document read from MedDocInfo is treated as already stored, so it starts as Saved.
            pInfo.m_eDocState = DocumentState.DocState_Saved;

            pInfo.m_szConfidCode = docInfo.ConfidCode;
            pInfo.m_szCreatorID = docInfo.CreatorID;
            pInfo.m_szCreatorName = docInfo.CreatorName;
            pInfo.m_szDeptCode = docInfo.DeptCode;
            pInfo.m_szDeptName = docInfo.DeptName;
            pInfo.m_dtDocTime = docInfo.DocTime;
            pInfo.m_szDocTitle = docInfo.DocTitle;
            pInfo.m_szDocTypeID = docInfo.DocTypeID;
            pInfo.m_nDocVersion = docInfo.DocVersion;
            pInfo.m_szModifierID = docInfo.ModifierID;
            pInfo.m_szModifierName = docInfo.ModifierName;
            pInfo.m_dtModifyTime = docInfo.ModifyTime;
            pInfo.m_szPatientID = docInfo.PatientID;
            pInfo.m_szPatientName = docInfo.PatientName;
            pInfo.m_szSignCode = docInfo.SignCode;
            pInfo.m_szVisitID = docInfo.VisitID;
            pInfo.m_dtVisitTime = docInfo.VisitTime;
            pInfo.m_szVisitType = docInfo.VisitType;

            pInfo.m_szDocID = docInfo.DocID;
            pInfo.m_szDocSetID = docInfo.DocSetID;
            pInfo.m_nOrderValue = docInfo.OrderValue;
            pInfo.m_szFileName = docInfo.FileName;
            pInfo.m_szFilePath = docInfo.FilePath;
            pInfo.m_bNeedCombin = docInfo.NeedCombin;

            // A record time equal to MedDocInfo's DefaultTime means no record time was kept, so
            // the document time is used instead.
            if (docInfo.RecordTime == docInfo.DefaultTime)
            {
                pInfo.m_dtRecordTime = docInfo.DocTime;
            }
            else
            {
                pInfo.m_dtRecordTime = docInfo.RecordTime;
            }

            // The tags are compared exactly, including case. Any other value, including "BAODIAN"
            // or an empty one, ends in the Baodian branch.
            if (docInfo.FileType == "EMRPADX")
            {
                pInfo.m_eFileType = DocumentType.EMRPadXDocument;
            }
            else if (docInfo.FileType == "WINWORD")
            {
                pInfo.m_eFileType = DocumentType.WinWordDocument;
            }
            else if (docInfo.FileType == "SYVILOR")
            {
                pInfo.m_eFileType = DocumentType.SyviLorDocument;
            }
            else
            {
                pInfo.m_eFileType = DocumentType.BaodianDocument;
            }
            return pInfo;
        }

        /// <summary>
        /// Refreshes this existing object in place from docInfo, using the same field mapping as
        /// Create(MedDocInfo, bool). A null docInfo leaves every field unchanged.
        /// </summary>
        internal void ReInitialize(MedDocInfo docInfo, bool bIsCombinDoc)
        {
            if (null == docInfo)
            {
                return;
            }

            m_bIsCombinDoc = bIsCombinDoc;
            m_szFirstVersionID = string.Empty;
            m_szPrevVersionID = string.Empty;
            m_szNextVersionID = string.Empty;

            // As with Create, refreshed data is treated as stored, so any pending edit state is
            // discarded.
            m_eDocState = DocumentState.DocState_Saved;

            m_szConfidCode = docInfo.ConfidCode;
            m_szCreatorID = docInfo.CreatorID;
            m_szCreatorName = docInfo.CreatorName;
            m_szDeptCode = docInfo.DeptCode;
            m_szDeptName = docInfo.DeptName;
            m_dtDocTime = docInfo.DocTime;
            m_szDocTitle = docInfo.DocTitle;
            m_szDocTypeID = docInfo.DocTypeID;
            m_nDocVersion = docInfo.DocVersion;
            m_szModifierID = docInfo.ModifierID;
            m_szModifierName = docInfo.ModifierName;
            m_dtModifyTime = docInfo.ModifyTime;
            m_szPatientID = docInfo.PatientID;
            m_szPatientName = docInfo.PatientName;
            m_szSignCode = docInfo.SignCode;
            m_szVisitID = docInfo.VisitID;
            m_dtVisitTime = docInfo.VisitTime;
            m_szVisitType = docInfo.VisitType;

            m_szDocID = docInfo.DocID;
            m_szDocSetID = docInfo.DocSetID;
            m_nOrderValue = docInfo.OrderValue;
            m_szFileName = docInfo.FileName;
            m_szFilePath = docInfo.FilePath;
            m_bNeedCombin = docInfo.NeedCombin;
            // The record time is copied as given here; there is no fallback to the document time
            // when it equals the default.
            m_dtRecordTime = docInfo.RecordTime;

            if (docInfo.FileType == "EMRPADX")
            {
                m_eFileType = DocumentType.EMRPadXDocument;
            }
            else if (docInfo.FileType == "WINWORD")
            {
                m_eFileType = DocumentType.WinWordDocument;
            }
            else if (docInfo.FileType == "SYVILOR")
            {
                m_eFileType = DocumentType.SyviLorDocument;
            }
            else
            {
                m_eFileType = DocumentType.BaodianDocument;
            }
        }

        /// <summary>
        /// 新建一个医疗文档
        /// </summary>
        /// <param name="docTypeInfo"></param>
        /// <returns></returns>
        internal static DocumentInfo Create(DocTypeInfo docTypeInfo)
        {
            // A new document needs the current user, patient and visit from SystemParam plus a
            // document type. If any is missing, the method logs and returns null without building
            // anything.
            if (null == SystemParam.Instance.UserInfo)
            {
                LogManager.Instance.WriteLog(
                    "Document.Create",
                    "用户信息对象为空!");
                return null;
            }

            if (null == SystemParam.Instance.PatientInfo)
            {
                LogManager.Instance.WriteLog(
                    "Document.Create",
                    "病人信息对象为空!");
                return null;
            }

            if (null == SystemParam.Instance.VisitInfo)
            {
                LogManager.Instance.WriteLog(
                    "Document.Create",
                    "就诊信息对象为空!");
                return null;
            }

            if (null == docTypeInfo)
            {
                LogManager.Instance.WriteLog(
                    "Document.Create",
                    "文档类型信息对象为空!");
                return null;
            }

            DocumentInfo pInfo = new DocumentInfo();
            // Patient ID, type ID, time and version must be set before CreateDocID, because it
            // reads the patient and type IDs from this instance.
            pInfo.m_szPatientID = SystemParam.Instance.PatientInfo.ID;
            pInfo.m_szDocTypeID = docTypeInfo.DocTypeID;
            pInfo.m_dtDocTime = SysTimeHelper.Instance.Now;
            pInfo.m_nDocVersion = 1;

            string szDocSetID = string.Empty;
            string szDocID = string.Empty;

            // The set ID and first document ID are built from the creation time. If the patient or
            // type ID is empty, creation fails and returns null.
            short sRet = pInfo.CreateDocID(
                pInfo.DocTime,
                pInfo.DocVersion,
                ref szDocSetID,
                ref szDocID);
            if (sRet != 0)
            {
                pInfo = null;
                return null;
            }

            pInfo.m_szDocID = szDocID;
            pInfo.m_szDocSetID = szDocSetID;

            pInfo.m_szFirstVersionID = string.Empty;
            pInfo.m_szPrevVersionID = string.Empty;
            pInfo.m_szNextVersionID = string.Empty;

            pInfo.m_eDocState = DocumentState.DocState_New;

            pInfo.m_szCreatorID = SystemParam.Instance.UserInfo.ID;
            pInfo.m_szCreatorName = SystemParam.Instance.UserInfo.Name;
            pInfo.m_szDeptCode = SystemParam.Instance.VisitInfo.DeptCode;
            pInfo.m_szDeptName = SystemParam.Instance.VisitInfo.DeptName;
            pInfo.m_szDocTitle = docTypeInfo.DocTypeName;
            // The creator starts as the modifier, so when the creator edits the document next,
            // HandleDocumentEdit keeps the same version instead of starting a new one.
            pInfo.m_szModifierID = pInfo.CreatorID;
            pInfo.m_szModifierName = pInfo.CreatorName;
            pInfo.m_dtModifyTime = pInfo.DocTime;
            pInfo.m_szPatientName = SystemParam.Instance.PatientInfo.Name;
            pInfo.m_szVisitID = SystemParam.Instance.VisitInfo.ID;
            pInfo.m_dtVisitTime = SystemParam.Instance.VisitInfo.Time;
            pInfo.m_szVisitType = VisitInfo.GetVisitTypeStr(SystemParam.Instance.VisitInfo);
            pInfo.m_bIsCombinDoc = false;
            pInfo.m_szFileName = string.Empty;
            pInfo.m_szFilePath = string.Empty;
            // Only the SyviLor editor gets its own format; every other editor setting falls back
            // to Baodian.
            if (SystemParam.Instance.SystemOption.DefaultEditor ==
                    EditorName.SyviLor)
            {
                pInfo.m_eFileType = DocumentType.SyviLorDocument;
            }
            else
            {
                pInfo.m_eFileType = DocumentType.BaodianDocument;
            }
            pInfo.m_bNeedCombin = docTypeInfo.NeedCombin;
            // A new document's creation, modify and record times all start as the same moment.
            pInfo.m_dtRecordTime = pInfo.DocTime;
            pInfo.m_szSignCode = string.Empty;
            pInfo.m_szConfidCode = SystemParam.Instance.PatientInfo.ConfidCode;

            return pInfo;
        }

        /// <summary>
        /// Backing fields for the read-only properties. They change only through the internal
        /// Create, ReInitialize, Handle... and Modify... methods, or through Clone.
        /// </summary>
        private string m_szDocID = string.Empty;
        private string m_szDocTypeID = string.Empty;
        private string m_szDocTitle = string.Empty;
        private string m_szDocSetID = string.Empty;
        /// <summary>
        /// Defaults to 1, matching the version that Create(DocTypeInfo) assigns.
        /// </summary>
        private int m_nDocVersion = 1;
        private string m_szCreatorID = string.Empty;
        private string m_szCreatorName = string.Empty;
        /// <summary>
        /// The fixed starting time is a placeholder until Create or ReInitialize assigns a real
        /// value.
        /// </summary>
        private DateTime m_dtDocTime = new DateTime(2000, 1, 1, 0, 0, 0);
        private string m_szModifierID = string.Empty;
        private string m_szModifierName = string.Empty;
        private DateTime m_dtModifyTime = new DateTime(2000, 1, 1, 0, 0, 0);
        private string m_szPatientID = string.Empty;
        private string m_szPatientName = string.Empty;
        private string m_szVisitID = string.Empty;
        private DateTime m_dtVisitTime;
        private string m_szVisitType = string.Empty;
        private string m_szDeptCode = string.Empty;
        private string m_szDeptName = string.Empty;
        private string m_szSignCode = string.Empty;
        private string m_szConfidCode = string.Empty;

        /// <summary>
        /// -1 marks an order value that has not been loaded from a MedDocInfo.
        /// </summary>
        private int m_nOrderValue = -1;
        private DocumentState m_eDocState;
        private bool m_bNeedCombin;
        private bool m_bIsCombinDoc;
        private string m_szFileName = string.Empty;
        private string m_szFilePath = string.Empty;
        private DocumentType m_eFileType;
        private DateTime m_dtRecordTime = new DateTime(2000, 1, 1, 0, 0, 0);

        /// <summary>
        /// Lazily filled caches for derived version IDs. An empty string means "compute on next
        /// request".
        /// </summary>
        private string m_szFirstVersionID = string.Empty;
        private string m_szPrevVersionID = string.Empty;
        private string m_szNextVersionID = string.Empty;
    }
}
