/*
 * Holds one user permission as a flag that the constructor sets and that can only be read
 * afterwards.
 */
namespace JalleRix.DataLayer
{
    /// <summary>
    /// 一项用户权限
    /// </summary>
    public class UserRightItem
    {
        /// <summary>
        /// 是否拥有该权限
        /// </summary>
        public bool Value { get; private set; }

        public UserRightItem(bool bValue)
        {
            this.Value = bValue;
        }
    }
}
