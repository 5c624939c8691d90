/*
 * Carries the current user's identity, department, role and power. It also provides helpers to
 * validate a user, derive the document right group and flatten the user into one delimited string.
 * Equals covers all six properties while GetHashCode uses only ID, and Clone makes a member-wise
 * copy.
 */
using System;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 用户信息
    /// </summary>
    public class UserInfo : ICloneable
    {
        public string ID { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string DeptCode { get; set; } = string.Empty;
        public string DeptName { get; set; } = string.Empty;
        public UserRole Role { get; set; } = UserRole.Doctor;
        public UserPower Power { get; set; } = UserPower.Null;

        /// <summary>
        /// 校验用户信息,无效时抛出异常
        /// </summary>
        public static void Validate(UserInfo userInfo)
        {
            // Only ID is checked, so a user with an empty name passes.
            if (userInfo == null || string.IsNullOrEmpty(userInfo.ID))
            {
                throw new Exception("用户信息无效,用户ID不能为空!");
            }
        }

        /// <summary>
        /// 用户可书写的病历权限组:医生为DOC,护士为NUR
        /// </summary>
        public static string GetDocRight(UserInfo userInfo)
        {
            if (userInfo == null)
            {
                return string.Empty;
            }
            // Every role other than Doctor maps to NUR.
            return (userInfo.Role == UserRole.Doctor) ? "DOC" : "NUR";
        }

        /// <summary>
        /// 以指定分隔符连接的用户信息,用于启动外部程序的参数
        /// </summary>
        public static string GetStrFromUserInfo(UserInfo userInfo, string szSplitter)
        {
            if (userInfo == null)
            {
                return string.Empty;
            }
            // Fields are joined in the fixed order ID, Name, DeptCode, DeptName, Role, Power, with
            // the enum names as text. For example, with splitter ";" a default-role user gives
            // "U01;Name;D01;Dept;Doctor;Null".
            return string.Join(szSplitter, new string[] { userInfo.ID, userInfo.Name,
                userInfo.DeptCode, userInfo.DeptName, userInfo.Role.ToString(), userInfo.Power.ToString() });
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            UserInfo other = obj as UserInfo;
            return other != null && other.ID == this.ID && other.Name == this.Name
                && other.DeptCode == this.DeptCode && other.DeptName == this.DeptName
                && other.Role == this.Role && other.Power == this.Power;
        }

        public override int GetHashCode()
        {
            return (this.ID ?? string.Empty).GetHashCode();
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
