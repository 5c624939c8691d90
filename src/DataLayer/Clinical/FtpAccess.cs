/*
 * Runs single FTP commands against one server through FtpWebRequest in passive binary mode, with
 * remote paths taken relative to a configured root folder. Each operation builds a new request,
 * but all requests of one instance share a keep-alive connection group. That lets control
 * connections be reused, and CloseConnection drops them together. OpenConnection must succeed
 * first, because Execute refuses every command while the connected flag is false. Web errors are
 * reported as a false result instead of an exception.
 */
using System;
using System.IO;
using System.Net;
using JalleRix.Common;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// FTP服务器访问(被动模式),远程路径相对于账户的根文件夹
    /// </summary>
    public class FtpAccess
    {
        private string m_szHost = null;
        private int m_nPort = 21;
        private string m_szUser = null;
        private string m_szPassword = null;
        private string m_szRootFolder = null;
        /// <summary>
        /// A new GUID makes this unique per instance, so closing this group does not touch
        /// connections pooled by another FtpAccess to the same server.
        /// </summary>
        private string m_szGroupName = null;
        private bool m_bConnected = false;

        public FtpAccess(string szHost, int nPort, string szUser, string szPassword, string szRootFolder)
        {
            m_szHost = szHost;
            m_nPort = nPort;
            m_szUser = szUser;
            m_szPassword = szPassword;
            m_szRootFolder = NormalizePath(szRootFolder);
            m_szGroupName = "FtpAccess" + Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// 登录服务器,成功后才能执行其它操作
        /// </summary>
        public bool OpenConnection()
        {
            // The flag is set before the test command because Execute returns false while not
            // connected; the result of the PWD at the server root then decides whether it stays
            // true.
            m_bConnected = true;
            m_bConnected = Execute(string.Empty, WebRequestMethods.Ftp.PrintWorkingDirectory, null);
            return m_bConnected;
        }

        /// <summary>
        /// 关闭保持的控制连接
        /// </summary>
        public void CloseConnection()
        {
            m_bConnected = false;
            // Looks up the service point for the server root URI, which has the same host and port
            // every request of this instance uses.
            ServicePoint servicePoint = ServicePointManager.FindServicePoint(GetUri(string.Empty));
            servicePoint.CloseConnectionGroup(m_szGroupName);
        }

        /// <summary>
        /// 检查远程文件或目录是否存在
        /// </summary>
        /// <param name="szRemotePath">远程路径</param>
        /// <param name="bDirectory">是否为目录</param>
        public bool ResExists(string szRemotePath, bool bDirectory)
        {
            // Existence is tested by whether a command succeeds: a directory listing for folders,
            // the modification-time query for files. A missing path fails with status 550, which
            // Execute does not log.
            string szMethod = bDirectory ? WebRequestMethods.Ftp.ListDirectory : WebRequestMethods.Ftp.GetDateTimestamp;
            return Execute(GetFullPath(szRemotePath), szMethod, null);
        }

        public bool DeleteFile(string szRemotePath)
        {
            return Execute(GetFullPath(szRemotePath), WebRequestMethods.Ftp.DeleteFile, null);
        }

        /// <summary>
        /// 逐级创建远程目录,已存在的目录跳过
        /// </summary>
        public bool CreateDirectory(string szRemoteDir)
        {
            if (!m_bConnected)
            {
                return false;
            }
            string szPath = string.Empty;
            // Walks each prefix of the full path, root folder included: with root "docs" and
            // "P1/V1" it checks docs, docs/P1 and docs/P1/V1, listing first and creating only when
            // the listing fails. Empty segments from doubled slashes are skipped.
            foreach (string szPart in GetFullPath(szRemoteDir).Split('/'))
            {
                if (szPart.Length == 0)
                {
                    continue;
                }
                szPath = szPath.Length == 0 ? szPart : szPath + "/" + szPart;
                if (!Execute(szPath, WebRequestMethods.Ftp.ListDirectory, null)
                    && !Execute(szPath, WebRequestMethods.Ftp.MakeDirectory, null))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 上传本地文件到远程路径(覆盖已有文件)
        /// </summary>
        public bool Upload(string szLocalFile, string szRemotePath)
        {
            // A missing local file fails before any server contact.
            if (!File.Exists(szLocalFile))
            {
                return false;
            }
            return Execute(GetFullPath(szRemotePath), WebRequestMethods.Ftp.UploadFile, szLocalFile);
        }

        private bool Execute(string szFullPath, string szMethod, string szLocalFile)
        {
            if (!m_bConnected)
            {
                return false;
            }
            try
            {
                // Each call is a fresh request; only the shared connection group and keep-alive
                // let it reuse a pooled connection.
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(GetUri(szFullPath));
                request.Method = szMethod;
                request.Credentials = new NetworkCredential(m_szUser, m_szPassword);
                request.UsePassive = true;
                request.UseBinary = true;
                request.KeepAlive = true;
                request.ConnectionGroupName = m_szGroupName;
                // The timeout is 30 seconds, given in milliseconds.
                request.Timeout = 30000;
                if (szLocalFile != null)
                {
                    // For uploads, the file body is written to the request stream before the
                    // response is fetched.
                    using (FileStream fileStream = File.OpenRead(szLocalFile))
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        fileStream.CopyTo(requestStream);
                    }
                }
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                using (Stream responseStream = response.GetResponseStream())
                {
                    // Any response body, such as a directory listing, is read to the end and
                    // discarded; only whether the command succeeded matters.
                    if (responseStream != null)
                    {
                        responseStream.CopyTo(Stream.Null);
                    }
                }
                return true;
            }
            catch (WebException ex)
            {
                // Status 550 is the expected answer for a missing file or folder during existence
                // checks, so only other web errors are logged. Every WebException gives false,
                // while other exceptions, such as errors opening the local file, are not caught
                // here.
                FtpWebResponse response = ex.Response as FtpWebResponse;
                if (response == null || response.StatusCode != FtpStatusCode.ActionNotTakenFileUnavailable)
                {
                    LogManager.Instance.WriteLog("FtpAccess.Execute", ex);
                }
                return false;
            }
        }

        private string GetFullPath(string szRemotePath)
        {
            // With root "a/b", a path of "\c\d\" gives "a/b/c/d", and an empty path gives the root
            // itself.
            string szPath = NormalizePath(szRemotePath);
            if (m_szRootFolder.Length == 0)
            {
                return szPath;
            }
            return szPath.Length == 0 ? m_szRootFolder : m_szRootFolder + "/" + szPath;
        }

        private Uri GetUri(string szFullPath)
        {
            string[] arrParts = szFullPath.Split('/');
            for (int i = 0; i < arrParts.Length; i++)
            {
                // Each segment is escaped on its own so slashes stay separators; "P 1/x.xml"
                // becomes "P%201/x.xml".
                arrParts[i] = Uri.EscapeDataString(arrParts[i]);
            }
            return new Uri(string.Format("ftp://{0}:{1}/{2}", m_szHost, m_nPort, string.Join("/", arrParts)));
        }

        private static string NormalizePath(string szPath)
        {
            if (string.IsNullOrEmpty(szPath))
            {
                return string.Empty;
            }
            // Backslashes become slashes and leading or trailing slashes are trimmed, so the joins
            // in GetFullPath add no doubled slash at the seams.
            return szPath.Replace('\\', '/').Trim('/');
        }
    }
}
