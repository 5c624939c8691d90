/*
 * Holds the set of right codes granted to one user and answers each permission question by
 * checking whether the asking property's own name is in that set. Load fetches the codes for a
 * user through DataAccess and wraps them in a new instance. Every permission property then calls
 * GetRight, which receives the property name as the code, so renaming a property changes which
 * code it checks.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 用户权限,权限代码即属性名,从user_rights表读取
    /// </summary>
    public class UserRight
    {
        /// <summary>
        /// Codes as returned by DataAccess; never null after construction, so lookups need no null
        /// check.
        /// </summary>
        private readonly List<string> m_lstRightCodes;

        private UserRight(List<string> lstRightCodes)
        {
            m_lstRightCodes = lstRightCodes ?? new List<string>();
        }

        /// <summary>
        /// 读取用户的权限,读取失败或无用户时没有任何权限
        /// </summary>
        internal static UserRight Load(UserInfo userInfo)
        {
            List<string> lstRightCodes = null;
            if (userInfo != null)
            {
                DataAccess.GetUserRights(userInfo.ID, ref lstRightCodes);
            }
            // A null user, or a list still null after the read, becomes an empty set here, so
            // every right is then denied.
            return new UserRight(lstRightCodes);
        }

        /// <summary>
        /// CallerMemberName fills szRightCode with the calling property's name; for example,
        /// PrintDocument checks for the code "PrintDocument". The match is exact and
        /// case-sensitive.
        /// </summary>
        private UserRightItem GetRight([CallerMemberName] string szRightCode = null)
        {
            return new UserRightItem(m_lstRightCodes.Contains(szRightCode));
        }

        /// <summary>使用电子病历系统</summary>
        public UserRightItem JalleRixtem { get { return GetRight(); } }
        public UserRightItem CreateDocument { get { return GetRight(); } }
        public UserRightItem OpenDocument { get { return GetRight(); } }
        public UserRightItem OpenHistoryDocument { get { return GetRight(); } }
        public UserRightItem SaveDocument { get { return GetRight(); } }
        public UserRightItem EditDocument { get { return GetRight(); } }
        public UserRightItem EditDeptDocument { get { return GetRight(); } }
        public UserRightItem EditAllDocument { get { return GetRight(); } }
        public UserRightItem DeleteDocument { get { return GetRight(); } }
        public UserRightItem PrintDocument { get { return GetRight(); } }
        public UserRightItem ExportDocument { get { return GetRight(); } }
        public UserRightItem ArchiveDocument { get { return GetRight(); } }
        public UserRightItem RollbackDocument { get { return GetRight(); } }
        public UserRightItem CopyToDocument { get { return GetRight(); } }
        public UserRightItem EditTemplet { get { return GetRight(); } }
        public UserRightItem EditDeptTemplet { get { return GetRight(); } }
        public UserRightItem TempletSystem { get { return GetRight(); } }
        public UserRightItem SearchSystem { get { return GetRight(); } }
        public UserRightItem ManageDeptElement { get { return GetRight(); } }
        public UserRightItem ManageAllElement { get { return GetRight(); } }
        public UserRightItem ManageDeptPicture { get { return GetRight(); } }
        public UserRightItem ManageAllPicture { get { return GetRight(); } }
    }
}
