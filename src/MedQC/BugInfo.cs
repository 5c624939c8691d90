using System;

namespace JalleRix.MedQC
{
    /// <summary>
    /// 缺陷级别
    /// </summary>
    public enum BugLevel
    {
        /// <summary>警告</summary>
        Warning = 0,
        /// <summary>错误</summary>
        Error = 1
    }

    /// <summary>
    /// 病历内容缺陷信息
    /// </summary>
    public class DocuemntBugInfo
    {
        /// <summary>
        /// 缺陷级别
        /// </summary>
        public BugLevel BugLevel { get; set; }
        /// <summary>
        /// 缺陷描述
        /// </summary>
        public string BugDesc { get; set; }
        /// <summary>
        /// 定位用的关键词
        /// </summary>
        public string BugKey { get; set; }
        /// <summary>
        /// 关键词在病历中第几次出现(从0开始)
        /// </summary>
        public int BugIndex { get; set; }
        /// <summary>
        /// 双击缺陷时的响应方式,"LOCATE"表示定位到关键词
        /// </summary>
        public string Response { get; set; }
    }

    /// <summary>
    /// 病历元素缺陷信息
    /// </summary>
    public class ElementBugInfo
    {
        /// <summary>
        /// 元素类型
        /// </summary>
        public string ElementType { get; set; }
        /// <summary>
        /// 元素ID
        /// </summary>
        public string ElementID { get; set; }
        /// <summary>
        /// 元素名称
        /// </summary>
        public string ElementName { get; set; }
        /// <summary>
        /// 缺陷描述
        /// </summary>
        public string BugDesc { get; set; }
    }
}
