/*
 * Data record for one user template or template folder, with a parent link for nesting, a share
 * level, authorship, department and review status. A record is a folder when IsFolder is set, and
 * an empty ParentID places it at the top level. ShareLevel defaults to "P", the same code as
 * SystemData.ShareLevel.PERSONAL, and CheckStatus starts at NoCheck.
 */
using System;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 用户病历模板(或模板目录)信息
    /// </summary>
    public class TempletInfo
    {
        public string TempletID { get; set; } = string.Empty;
        public string TempletName { get; set; } = string.Empty;
        public string DocTypeID { get; set; } = string.Empty;
        public string DocTypeName { get; set; } = string.Empty;
        /// <summary>
        /// 所在目录的模板ID,顶层为空
        /// </summary>
        public string ParentID { get; set; } = string.Empty;
        public bool IsFolder { get; set; }
        public bool IsValid { get; set; } = true;
        /// <summary>
        /// 共享级别:P个人,D科室,H全院
        /// </summary>
        public string ShareLevel { get; set; } = "P";
        public string CreatorID { get; set; } = string.Empty;
        public string CreatorName { get; set; } = string.Empty;
        public string DeptCode { get; set; } = string.Empty;
        public string DeptName { get; set; } = string.Empty;
        public DateTime CreateTime { get; set; }
        public DateTime ModifyTime { get; set; }
        public TempletCheckStatus CheckStatus { get; set; } = TempletCheckStatus.NoCheck;
        public string CheckMessage { get; set; } = string.Empty;

        /// <summary>
        /// Returns TempletName, so tree and list controls show the template name.
        /// </summary>
        public override string ToString()
        {
            return this.TempletName;
        }
    }
}
