namespace JalleRix.Common
{
    /// <summary>
    /// 本地库调用
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// 厂商自有的本地库
        /// </summary>
        public static class Custom
        {
            /// <summary>
            /// 校验软件授权许可,返回0表示已授权,其它值表示未授权
            /// </summary>
            public static int VerifyUser(string szProductName, string szHospitalName, string szCertCode)
            {
                return LicenseLibrary.VerifyUser(szProductName, szHospitalName, szCertCode);
            }
        }
    }
}
