/*
 * Plain data records filled row by row by the term, ICD, QC rule and small template queries in
 * DataAccess. Unlike the other records in this layer, their string properties start as null.
 * SmallTempletInfo's ToString returns its name for display.
 */
using System;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 医学术语
    /// </summary>
    public class MedTermInfo
    {
        public int TermID { get; set; }
        /// <summary>
        /// 术语类别(如症状、体征)
        /// </summary>
        public string TermType { get; set; }
        public string TermText { get; set; }
        public string CreatorID { get; set; }
    }

    /// <summary>
    /// ICD诊断编码
    /// </summary>
    public class IcdCodeInfo
    {
        public string IcdCode { get; set; }
        public string IcdName { get; set; }
        /// <summary>
        /// 输入码(拼音首字母)
        /// </summary>
        public string InputCode { get; set; }
    }

    /// <summary>
    /// 病历质控规则:病历类型中必须出现的内容及其是否必须填写
    /// </summary>
    public class QCRuleInfo
    {
        public string DocType { get; set; }
        public string ElementName { get; set; }
        public bool ValueRequired { get; set; }
        /// <summary>
        /// 0警告,1错误
        /// </summary>
        public int BugLevel { get; set; }
    }

    /// <summary>
    /// 结构化小模板,文本中以{字段名}标记待填写的字段
    /// </summary>
    public class SmallTempletInfo
    {
        public int TempletID { get; set; }
        public string TempletName { get; set; }
        public string DeptCode { get; set; }
        /// <summary>
        /// Holds the raw template text, including its {field} placeholders; nothing in this class
        /// fills them in.
        /// </summary>
        public string TempletText { get; set; }

        public override string ToString()
        {
            return this.TempletName;
        }
    }
}
