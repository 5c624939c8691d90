/*
 * Holds the index record of one medical document version: its identity, document set and version
 * number, creator and modifier, patient and visit, department, and the file that stores it. Every
 * string property starts empty rather than null. The constructor sets all four DateTime properties
 * to the DefaultTime inherited from DbTypeBase.
 */
using System;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 病历文档索引信息(一个版本一条记录)
    /// </summary>
    public class MedDocInfo : DbTypeBase
    {
        public string DocID { get; set; } = string.Empty;
        public string DocTypeID { get; set; } = string.Empty;
        public string DocTitle { get; set; } = string.Empty;
        public string DocSetID { get; set; } = string.Empty;
        /// <summary>
        /// Starts at 1 for a newly created record.
        /// </summary>
        public int DocVersion { get; set; } = 1;
        public string CreatorID { get; set; } = string.Empty;
        public string CreatorName { get; set; } = string.Empty;
        public DateTime DocTime { get; set; }
        public string ModifierID { get; set; } = string.Empty;
        public string ModifierName { get; set; } = string.Empty;
        public DateTime ModifyTime { get; set; }
        public string PatientID { get; set; } = string.Empty;
        public string PatientName { get; set; } = string.Empty;
        public string VisitID { get; set; } = string.Empty;
        public DateTime VisitTime { get; set; }
        public string VisitType { get; set; } = string.Empty;
        public string DeptCode { get; set; } = string.Empty;
        public string DeptName { get; set; } = string.Empty;
        public string SignCode { get; set; } = string.Empty;
        public string ConfidCode { get; set; } = string.Empty;
        public int OrderValue { get; set; } = -1;
        public bool NeedCombin { get; set; }
        /// <summary>
        /// 文档格式:BAODIAN,SYVILOR,WINWORD,EMRPADX
        /// </summary>
        public string FileType { get; set; } = "BAODIAN";
        public string FileName { get; set; } = string.Empty;
        public string FilePath { get; set; } = string.Empty;
        public DateTime RecordTime { get; set; }

        /// <summary>
        /// DocTime, ModifyTime, VisitTime and RecordTime all take the base class's DefaultTime. An
        /// unset time in a fresh record therefore equals that value rather than DateTime's own
        /// default, unless the two happen to be the same.
        /// </summary>
        public MedDocInfo()
        {
            this.DocTime = this.DefaultTime;
            this.ModifyTime = this.DefaultTime;
            this.VisitTime = this.DefaultTime;
            this.RecordTime = this.DefaultTime;
        }

        /// <summary>
        /// Returns DocTitle, so a list or combo box that displays items through ToString shows the
        /// document title.
        /// </summary>
        public override string ToString()
        {
            return this.DocTitle;
        }
    }
}
