/*
 * Builds FtpAccess objects for exported medical record files and gives the relative path each file
 * takes on the server. Both getters create a new, unopened FtpAccess from the same Ftp settings in
 * SystemConfig, so the caller must call OpenConnection on it.
 */
using System;
using JalleRix.Common;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 病历导出文件的FTP服务器参数
    /// </summary>
    partial class SystemParam
    {
        /// <summary>
        /// 病历XML文件的FTP服务器
        /// </summary>
        public FtpAccess GetXDBFtpAccess()
        {
            return CreateFtpAccess();
        }

        /// <summary>
        /// 病历导出文件(html、pdf)的FTP服务器
        /// </summary>
        public FtpAccess GetExFtpAccess()
        {
            return CreateFtpAccess();
        }

        /// <summary>
        /// 病历文件在FTP上的路径:病人ID/就诊ID/病历ID.文件类型
        /// </summary>
        public string GetFtpDocPath(MedDocInfo docInfo, string szFileFormat)
        {
            if (docInfo == null)
            {
                return null;
            }
            // Patient "P1", visit "2", document "D9" and format "xml" give "P1/2/D9.xml", which
            // FtpAccess places under its root folder; a null docInfo gives null.
            return string.Format("{0}/{1}/{2}.{3}", docInfo.PatientID, docInfo.VisitID, docInfo.DocID, szFileFormat);
        }

        private FtpAccess CreateFtpAccess()
        {
            return new FtpAccess(SystemConfig.GetConfigData("Ftp.Host", "127.0.0.1"),
                SystemConfig.GetConfigData("Ftp.Port", 2121),
                SystemConfig.GetConfigData("Ftp.User", "meddoc"),
                SystemConfig.GetConfigData("Ftp.Password", "meddoc"),
                SystemConfig.GetConfigData("Ftp.Folder", string.Empty));
        }
    }
}
