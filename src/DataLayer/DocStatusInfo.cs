/*
 * Record of one document's status and of who last changed it, kept as text codes.
 */
using System;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 病历文档状态:0正常,1锁定修订中,2已删除
    /// </summary>
    public class DocStatusInfo
    {
        public string DocID { get; set; } = string.Empty;
        /// <summary>
        /// The status is held as a string code, starting at "0" in line with the codes listed in
        /// the class summary.
        /// </summary>
        public string DocStatus { get; set; } = "0";
        public string OperatorID { get; set; } = string.Empty;
        public string OperatorName { get; set; } = string.Empty;
        public DateTime OperateTime { get; set; }
        /// <summary>
        /// 设置状态后返回的说明(如被他人锁定)
        /// </summary>
        public string StatusDesc { get; set; } = string.Empty;
    }
}
