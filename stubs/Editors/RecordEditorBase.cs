// Stand-in for the document editor engines behind JalleRix.PadWrapper.* (see RichEditorBase.cs): the record
// calls that the Baodian and EMRPadX engines share (records with their ID and title, user, patient and visit).
using System;

using JalleRix.DataLayer;

namespace JalleRix.PadWrapper
{
    /// <summary>
    /// 以文档ID与标题管理病历的文档处理器基类
    /// </summary>
    public abstract class RecordEditorBase : RichEditorBase
    {
        private UserInfo m_userInfo;
        private PatientInfo m_patientInfo;
        private VisitInfo m_visitInfo;

        /// <summary>
        /// 当前用户,新建文档未给作者时作为作者
        /// </summary>
        public UserInfo UserInfo
        {
            get { return this.m_userInfo; }
            set { this.m_userInfo = value; }
        }

        /// <summary>
        /// 当前病人,打印在页眉
        /// </summary>
        public PatientInfo PatientInfo
        {
            get { return this.m_patientInfo; }
            set { this.m_patientInfo = value; }
        }

        /// <summary>
        /// 当前就诊,打印在页眉
        /// </summary>
        public VisitInfo VisitInfo
        {
            get { return this.m_visitInfo; }
            set { this.m_visitInfo = value; }
        }

        protected override string PageHeaderText
        {
            get
            {
                if (this.m_patientInfo == null)
                    return null;
                return string.Format("姓名:{0}  病人ID:{1}  {2}", this.m_patientInfo.Name, this.m_patientInfo.ID,
                    this.m_visitInfo == null ? string.Empty : string.Format("科室:{0}  床号:{1}", this.m_visitInfo.DeptName, this.m_visitInfo.BedCode));
            }
        }

        public short CreateDocument(byte[] byteData, string szDocID, string szDocTitle, string szAuthorID)
        {
            if (szAuthorID == null && this.m_userInfo != null)
                szAuthorID = this.m_userInfo.ID;
            return this.CreateData(byteData, szDocID, szDocTitle, szAuthorID);
        }

        public short OpenDocument(byte[] byteData, bool bEditTrace, string szDocID, string szDocTitle)
        {
            return this.OpenData(byteData, bEditTrace, szDocID, szDocTitle);
        }

        public short SaveDocument(bool bAsDocument, bool bResetModified, ref byte[] byteData)
        {
            return this.SaveData(bAsDocument, bResetModified, ref byteData);
        }

        public short ReviseDocument(string szNextDocID, string szPrevDocID, string szDocTitle, bool bEditTrace)
        {
            return this.ReviseData(szNextDocID, szPrevDocID, szDocTitle, bEditTrace);
        }

        public short ReviseCombinDoc(string szNextDocID, string szPrevDocID, bool bReadonly, bool bEditTrace)
        {
            return this.ReviseCombin(szNextDocID, szPrevDocID, bReadonly, bEditTrace);
        }

        public short InitCombinDisplay(byte[] byteData, string szDocID, string szDocTitle, bool bNeedPrint)
        {
            return this.InitCombin(byteData, szDocID, bNeedPrint);
        }

        public short AppendToCombinDisplay(byte[] byteData, string szDocID, string szDocTitle, bool bNeedPrint)
        {
            return this.AppendCombin(byteData, szDocID, bNeedPrint);
        }

        /// <summary>
        /// 文档XML(根节点EmrDoc)
        /// </summary>
        public short ExportAsXmlData(ref string szXmlData)
        {
            szXmlData = this.BuildXml("EmrDoc", "DocBody").OuterXml;
            return 0;
        }
    }
}
