/*
 * Plain data record linking one user to one commonly used document type, with display names for
 * both; every field starts empty.
 */
namespace JalleRix.DataLayer
{
    /// <summary>
    /// 用户常用病历类型
    /// </summary>
    public class UserDocType
    {
        public string UserID { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        public string DocTypeID { get; set; } = string.Empty;
        public string DocTypeName { get; set; } = string.Empty;
    }
}
