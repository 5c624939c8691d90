using System;
using System.IO;
using System.Text;

namespace JalleRix.Common
{
    public static partial class GlobalMethods
    {
        /// <summary>
        /// 文件和目录操作方法,失败时记录日志并返回false
        /// </summary>
        public static class IO
        {
            /// <summary>
            /// 读取文件的全部字节
            /// </summary>
            public static bool GetFileBytes(string szFileName, ref byte[] byteData)
            {
                try
                {
                    byteData = File.ReadAllBytes(szFileName);
                    return true;
                }
                catch (Exception ex)
                {
                    LogManager.Instance.WriteLog("GlobalMethods.IO.GetFileBytes", ex);
                    return false;
                }
            }

            /// <summary>
            /// 写入文件的全部字节,所在目录不存在时一并创建
            /// </summary>
            public static bool WriteFileBytes(string szFileName, byte[] byteData)
            {
                try
                {
                    CreateDirectory(GetFilePath(szFileName));
                    File.WriteAllBytes(szFileName, byteData == null ? new byte[0] : byteData);
                    return true;
                }
                catch (Exception ex)
                {
                    LogManager.Instance.WriteLog("GlobalMethods.IO.WriteFileBytes", ex);
                    return false;
                }
            }

            /// <summary>
            /// 以UTF-8编码写入文本文件,所在目录不存在时一并创建
            /// </summary>
            public static bool WriteFileText(string szFileName, string szText)
            {
                try
                {
                    CreateDirectory(GetFilePath(szFileName));
                    File.WriteAllText(szFileName, szText, new UTF8Encoding(false));
                    return true;
                }
                catch (Exception ex)
                {
                    LogManager.Instance.WriteLog("GlobalMethods.IO.WriteFileText", ex);
                    return false;
                }
            }

            /// <summary>
            /// 删除文件,文件不存在也视为成功
            /// </summary>
            public static bool DeleteFile(string szFileName)
            {
                try
                {
                    if (File.Exists(szFileName))
                    {
                        File.SetAttributes(szFileName, FileAttributes.Normal);
                        File.Delete(szFileName);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    LogManager.Instance.WriteLog("GlobalMethods.IO.DeleteFile", ex);
                    return false;
                }
            }

            /// <summary>
            /// 将文件复制为备份文件,已有的备份文件被覆盖
            /// </summary>
            public static bool BackupFile(string szSourceFile, string szBackupFile)
            {
                try
                {
                    File.Copy(szSourceFile, szBackupFile, true);
                    return true;
                }
                catch (Exception ex)
                {
                    LogManager.Instance.WriteLog("GlobalMethods.IO.BackupFile", ex);
                    return false;
                }
            }

            /// <summary>
            /// 创建目录,目录已存在也视为成功
            /// </summary>
            public static bool CreateDirectory(string szDirectory)
            {
                if (AppMisc.IsEmptyString(szDirectory))
                {
                    return false;
                }
                try
                {
                    if (!Directory.Exists(szDirectory))
                    {
                        Directory.CreateDirectory(szDirectory);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    LogManager.Instance.WriteLog("GlobalMethods.IO.CreateDirectory", ex);
                    return false;
                }
            }

            /// <summary>
            /// 获取文件所在的目录部分,'\'和'/'都作为分隔符(也用于FTP路径)
            /// </summary>
            public static string GetFilePath(string szFileName)
            {
                if (AppMisc.IsEmptyString(szFileName))
                {
                    return string.Empty;
                }
                int nIndex = szFileName.LastIndexOfAny(new char[] { '\\', '/' });
                return nIndex < 0 ? string.Empty : szFileName.Substring(0, nIndex);
            }

            /// <summary>
            /// 获取目录下符合通配符的文件名(不含目录),目录不存在时返回false
            /// </summary>
            public static bool GetFileList(string szDirectory, bool bOnlyName, string szPattern, ref string[] files)
            {
                try
                {
                    if (!Directory.Exists(szDirectory))
                    {
                        return false;
                    }
                    files = Directory.GetFiles(szDirectory, szPattern);
                    for (int i = 0; bOnlyName && i < files.Length; i++)
                    {
                        files[i] = Path.GetFileName(files[i]);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    LogManager.Instance.WriteLog("GlobalMethods.IO.GetFileList", ex);
                    return false;
                }
            }
        }
    }
}
