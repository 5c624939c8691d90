using System;
using System.Net;
using JalleRix.Common;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 文件服务器(存放Word病历)访问,经由系统配置Ftp.*项指定的FTP服务器的Word文件夹
    /// </summary>
    public class FsrvAccess
    {
        private static FsrvAccess m_instance = null;

        public static FsrvAccess Instance
        {
            get
            {
                // The instance is created on first access and reused by all later callers.
                if (m_instance == null)
                {
                    m_instance = new FsrvAccess();
                }
                return m_instance;
            }
        }

        private FsrvAccess()
        {
        }

        /// <summary>
        /// 下载文件服务器上的文件(路径以\或/分隔)到本地,返回0成功,1失败
        /// </summary>
        public short DownloadFile(string szRemoteFile, string szLocalFile)
        {
            try
            {
                using (WebClient client = CreateClient())
                {
                    // The local file is written by WebClient; a missing remote file raises a
                    // WebException, which becomes return code 1.
                    client.DownloadFile(GetUri(GetRemotePath(szRemoteFile)), szLocalFile);
                }
                return 0;
            }
            catch (Exception ex)
            {
                LogManager.Instance.WriteLog("FsrvAccess.DownloadFile", ex);
                return 1;
            }
        }

        /// <summary>
        /// 上传本地文件到文件服务器(覆盖已有文件,逐级创建目录),返回0成功,1失败
        /// </summary>
        public short UploadFile(string szLocalFile, string szRemoteFile)
        {
            try
            {
                // Example: with Ftp.Folder "root" and "a\b\c.doc", the path is
                // "root/Word/a/b/c.doc". The loop then creates root, root/Word, root/Word/a and
                // root/Word/a/b, and skips the final part, which is the file name.
                string[] parts = GetRemotePath(szRemoteFile).Split('/');
                string szDir = string.Empty;
                for (int i = 0; i < parts.Length - 1; i++)
                {
                    szDir = (szDir.Length == 0) ? parts[i] : szDir + "/" + parts[i];
                    // Directories must exist before the upload, because an FTP upload into a
                    // missing directory fails.
                    MakeDirectory(szDir);
                }
                using (WebClient client = CreateClient())
                {
                    // The path is rebuilt from the original argument, so it matches the one split
                    // above.
                    client.UploadFile(GetUri(GetRemotePath(szRemoteFile)), WebRequestMethods.Ftp.UploadFile, szLocalFile);
                }
                return 0;
            }
            catch (Exception ex)
            {
                LogManager.Instance.WriteLog("FsrvAccess.UploadFile", ex);
                return 1;
            }
        }

        /// <summary>
        /// 创建远程目录(FTP根下的相对路径),已存在时服务器报错,忽略
        /// </summary>
        private void MakeDirectory(string szRemoteDir)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(GetUri(szRemoteDir));
                request.Method = WebRequestMethods.Ftp.MakeDirectory;
                request.Credentials = GetCredential();
                // Closing the response releases the FTP connection. Only WebException is
                // swallowed, so a directory that truly failed to be created shows up later as a
                // failed upload.
                request.GetResponse().Close();
            }
            catch (WebException)
            {
            }
        }

        private WebClient CreateClient()
        {
            WebClient client = new WebClient();
            client.Credentials = GetCredential();
            return client;
        }

        private NetworkCredential GetCredential()
        {
            return new NetworkCredential(SystemConfig.GetConfigData("Ftp.User", "meddoc"),
                SystemConfig.GetConfigData("Ftp.Password", "meddoc"));
        }

        /// <summary>
        /// 文件在FTP服务器上的相对路径:[Ftp.Folder/]Word/文件路径
        /// </summary>
        private string GetRemotePath(string szRemoteFile)
        {
            // Backslashes become slashes and edge slashes are trimmed, so an empty Ftp.Folder
            // makes the path start directly with Word/.
            string szFolder = SystemConfig.GetConfigData("Ftp.Folder", string.Empty).Replace('\\', '/').Trim('/');
            string szPath = "Word/" + szRemoteFile.Replace('\\', '/').Trim('/');
            return (szFolder.Length == 0) ? szPath : szFolder + "/" + szPath;
        }

        private Uri GetUri(string szRemotePath)
        {
            // Host and port come from config on every call, with 2121 passed as the default port;
            // the relative path is placed after the first slash.
            return new Uri(string.Format("ftp://{0}:{1}/{2}", SystemConfig.GetConfigData("Ftp.Host", "127.0.0.1"),
                SystemConfig.GetConfigData("Ftp.Port", 2121), szRemotePath));
        }
    }
}
