// Stands in for the maker's native licence library behind NativeMethods.Custom.VerifyUser,
// which cannot be had here: it refuses every licence, whatever the arguments.
namespace JalleRix.Common
{
    internal static class LicenseLibrary
    {
        /// <summary>
        /// 授权校验失败的返回值
        /// </summary>
        private const int LICENSE_REFUSED = 1;

        /// <summary>
        /// 校验授权许可:总是拒绝(返回非0)
        /// </summary>
        internal static int VerifyUser(string szProductName, string szHospitalName, string szCertCode)
        {
            return LICENSE_REFUSED;
        }
    }
}
