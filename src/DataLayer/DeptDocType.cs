/*
 * Pairs a department code with a document type ID, both defaulting to empty strings.
 */
namespace JalleRix.DataLayer
{
    /// <summary>
    /// 科室推荐病历类型
    /// </summary>
    public class DeptDocType
    {
        public string DeptCode { get; set; } = string.Empty;
        public string DocTypeID { get; set; } = string.Empty;
    }
}
