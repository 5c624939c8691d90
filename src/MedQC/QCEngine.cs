/*
 * Checks a medical record's plain text against the QC rules for its document type.
 * InitializeEngine must run first: it loads the rules for DocType and keeps them along with that
 * type. PerformBugCheck then searches DocText for each rule's element name. It reports headings
 * that are missing and, where the rule requires a value, headings whose content GetValueAfter
 * finds empty. UserInfo, PatientInfo and VisitInfo are not read here.
 */
using System;
using System.Collections.Generic;
using JalleRix.Common;
using JalleRix.DataLayer;

namespace JalleRix.MedQC
{
    /// <summary>
    /// 病历质控引擎:按病历类型的质控规则检查病历文本中必须书写的内容
    /// </summary>
    public class QCEngine
    {
        #region 属性
        public UserInfo UserInfo { get; set; }
        public PatientInfo PatientInfo { get; set; }
        public VisitInfo VisitInfo { get; set; }
        /// <summary>
        /// 病历类型名称
        /// </summary>
        public string DocType { get; set; }
        /// <summary>
        /// 病历纯文本
        /// </summary>
        public string DocText { get; set; }
        #endregion

        /// <summary>
        /// 已加载规则的病历类型名称
        /// </summary>
        private string m_szRuleDocType = null;
        private List<QCRuleInfo> m_lstRules = null;

        /// <summary>
        /// 初始化引擎:加载当前病历类型的质控规则(类型未变时沿用已加载的规则)
        /// </summary>
        /// <returns>SUCCESS成功,ERROR规则加载失败</returns>
        public short InitializeEngine()
        {
            string szDocType = this.DocType ?? string.Empty;
            // A null DocType is compared as an empty string, so repeated calls for the same type
            // skip reloading.
            if (m_lstRules != null && m_szRuleDocType == szDocType)
            {
                return TypeConstant.SUCCESS;
            }
            List<QCRuleInfo> lstRules = null;
            if (DataAccess.GetQCRules(szDocType, ref lstRules) != 0)
            {
                // Clearing the cached list on failure makes PerformBugCheck return no bugs, rather
                // than bugs from rules of a previously loaded type.
                m_lstRules = null;
                return TypeConstant.ERROR;
            }
            m_lstRules = lstRules;
            m_szRuleDocType = szDocType;
            return TypeConstant.SUCCESS;
        }

        /// <summary>
        /// 按规则检查病历文本
        /// </summary>
        /// <returns>缺陷列表,无缺陷时为空列表</returns>
        public List<DocuemntBugInfo> PerformBugCheck()
        {
            List<DocuemntBugInfo> lstBugs = new List<DocuemntBugInfo>();
            if (m_lstRules == null)
            {
                return lstBugs;
            }
            string szText = this.DocText ?? string.Empty;
            foreach (QCRuleInfo rule in m_lstRules)
            {
                string szName = rule.ElementName;
                // Rules without an element name cannot be searched for and produce no bug.
                if (string.IsNullOrEmpty(szName))
                    continue;
                DocuemntBugInfo bugInfo = new DocuemntBugInfo();
                // Any nonzero rule level maps to Error.
                bugInfo.BugLevel = rule.BugLevel == 0 ? BugLevel.Warning : BugLevel.Error;
                // The search is ordinal and case-sensitive, and only the first occurrence is
                // checked, which is why BugIndex is 0 below.
                int nPos = szText.IndexOf(szName, StringComparison.Ordinal);
                if (nPos < 0)
                {
                    // A missing heading carries no BugKey or Response, since there is nothing in
                    // the text to locate.
                    bugInfo.BugDesc = string.Format("病历中缺少“{0}”", szName);
                    lstBugs.Add(bugInfo);
                }
                else if (rule.ValueRequired && GetValueAfter(szText, nPos + szName.Length).Length == 0)
                {
                    bugInfo.BugDesc = string.Format("“{0}”的内容未填写", szName);
                    bugInfo.BugKey = szName;
                    bugInfo.BugIndex = 0;
                    bugInfo.Response = "LOCATE";
                    lstBugs.Add(bugInfo);
                }
            }
            return lstBugs;
        }

        /// <summary>
        /// 取标题后(跳过冒号与空白)的内容:本行为空时取下一非空行,下一行是另一个"标题："时视为未填写
        /// </summary>
        private static string GetValueAfter(string szText, int nStart)
        {
            // Splitting on '\r' and '\n' separately turns "\r\n" into an extra empty element,
            // which the loop skips.
            string[] szLines = szText.Substring(nStart).Split(new char[] { '\r', '\n' });
            // For example, with "体温：36.5" the part after the name is "：36.5", which yields "36.5".
            string szValue = szLines[0].Trim().TrimStart(':', '：').Trim();
            for (int i = 1; szValue.Length == 0 && i < szLines.Length; i++)
            {
                string szLine = szLines[i].Trim();
                if (szLine.Length == 0)
                    continue;
                int nColon = szLine.IndexOfAny(new char[] { ':', '：' });
                // Only the first non-empty following line counts. "主诉：头痛" has its colon at index
                // 2, so it is taken as the next heading and the value is empty. A sentence whose
                // colon is past index 10 is returned as the value.
                return (nColon >= 0 && nColon <= 10) ? string.Empty : szLine;
            }
            return szValue;
        }
    }
}
