/*
 * Supplies the current time based on the database server clock. It fetches the server time once
 * and adds a Stopwatch's elapsed time to it. It fetches again after ten minutes, or after Dispose.
 * If the server call fails, the local time taken just before the call serves as the base until the
 * next fetch.
 */
using System;
using System.Diagnostics;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 系统时间:以数据库服务器时间为准,取一次服务器时间后按本机计时推算,每10分钟重新校准
    /// </summary>
    public class SysTimeHelper : IDisposable
    {
        private static SysTimeHelper m_instance;
        public static SysTimeHelper Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new SysTimeHelper();
                }
                return m_instance;
            }
        }

        /// <summary>
        /// 校准时的服务器时间,及自校准起的计时
        /// </summary>
        private DateTime m_dtServerTime;
        private Stopwatch m_Stopwatch;
        private static readonly TimeSpan SYNC_INTERVAL = TimeSpan.FromMinutes(10);

        private SysTimeHelper()
        {
        }

        /// <summary>
        /// 当前系统时间(服务器不可用时为本机时间)
        /// </summary>
        public DateTime Now
        {
            get
            {
                // Example: after a sync at 09:00:00 server time, a read three minutes later
                // returns 09:03:00 without a query. The first read after ten minutes queries the
                // server again.
                if (m_Stopwatch == null || m_Stopwatch.Elapsed > SYNC_INTERVAL)
                {
                    // 服务器不可用时以本机时间计,到期后再次校准
                    DateTime dtServer = DateTime.Now;
                    DataAccess.GetServerTime(ref dtServer);
                    m_dtServerTime = dtServer;
                    m_Stopwatch = Stopwatch.StartNew();
                }
                return m_dtServerTime + m_Stopwatch.Elapsed;
            }
        }

        /// <summary>
        /// 停止计时,下次取时间时重新校准
        /// </summary>
        public void Dispose()
        {
            m_Stopwatch = null;
        }
    }
}
