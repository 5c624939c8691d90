using System;
using System.IO;
using System.Text;

namespace JalleRix.Common
{
    /// <summary>
    /// 运行日志管理器:日志按天写入工作目录下的Logs目录(Logs/yyyyMMdd.log)
    /// </summary>
    public sealed class LogManager : IDisposable
    {
        private static LogManager m_Instance;
        private static readonly object m_SyncRoot = new object();
        private StreamWriter m_Writer;
        private string m_szLogFile;

        public static LogManager Instance
        {
            get
            {
                lock (m_SyncRoot)
                {
                    if (m_Instance == null)
                    {
                        m_Instance = new LogManager();
                    }
                    return m_Instance;
                }
            }
        }

        private LogManager()
        {
        }

        public void WriteLog(string szSource, string szMessage)
        {
            WriteLog(szSource, null, null, szMessage, null);
        }

        public void WriteLog(string szSource, Exception ex)
        {
            WriteLog(szSource, null, null, null, ex);
        }

        public void WriteLog(string szSource, string[] argNames, object[] argValues, string szMessage)
        {
            WriteLog(szSource, argNames, argValues, szMessage, null);
        }

        public void WriteLog(string szSource, string[] argNames, object[] argValues, Exception ex)
        {
            WriteLog(szSource, argNames, argValues, null, ex);
        }

        /// <summary>
        /// 写入一条日志:来源、参数名及参数值、说明信息和异常
        /// </summary>
        public void WriteLog(string szSource, string[] argNames, object[] argValues, string szMessage, Exception ex)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("[{0:yyyy-MM-dd HH:mm:ss}] {1}", DateTime.Now, szSource);
            if (!string.IsNullOrEmpty(szMessage))
            {
                builder.AppendFormat(": {0}", szMessage);
            }
            builder.AppendLine();
            for (int i = 0; argNames != null && i < argNames.Length; i++)
            {
                object value = (argValues != null && i < argValues.Length) ? argValues[i] : null;
                builder.AppendFormat("    {0}={1}", argNames[i], value == null ? "null" : value.ToString());
                builder.AppendLine();
            }
            if (ex != null)
            {
                builder.AppendLine(ex.ToString());
            }
            lock (m_SyncRoot)
            {
                try
                {
                    string szLogFile = Path.Combine(GlobalMethods.AppMisc.GetWorkingPath()
                        , Path.Combine("Logs", DateTime.Now.ToString("yyyyMMdd") + ".log"));
                    if (m_Writer == null || m_szLogFile != szLogFile)
                    {
                        CloseWriter();
                        Directory.CreateDirectory(Path.GetDirectoryName(szLogFile));
                        m_Writer = new StreamWriter(szLogFile, true, Encoding.UTF8);
                        m_Writer.AutoFlush = true;
                        m_szLogFile = szLogFile;
                    }
                    m_Writer.Write(builder.ToString());
                }
                catch (Exception)
                {
                    // 日志写入失败不能影响程序运行
                }
            }
        }

        /// <summary>
        /// 关闭日志文件,之后的写入会重新打开
        /// </summary>
        public void Dispose()
        {
            lock (m_SyncRoot)
            {
                CloseWriter();
            }
        }

        private void CloseWriter()
        {
            if (m_Writer != null)
            {
                m_Writer.Dispose();
            }
            m_Writer = null;
            m_szLogFile = null;
        }
    }
}
