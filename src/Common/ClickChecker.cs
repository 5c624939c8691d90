using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalleRix.Common
{
    /// <summary>
    /// 连续点击检测:在系统双击时间和双击范围内的连续按下计为多次点击
    /// </summary>
    public class ClickChecker
    {
        private static ClickChecker m_Instance;
        private DateTime m_dtLastClick = DateTime.MinValue;
        private Point m_ptLastClick;
        private int m_nClickTimes;

        public static ClickChecker Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new ClickChecker();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// 最近一次检测得到的连续点击次数
        /// </summary>
        public int ClickTimes
        {
            get { return m_nClickTimes; }
        }

        private ClickChecker()
        {
        }

        /// <summary>
        /// 记录一次鼠标按下并计算连续点击次数
        /// </summary>
        public void TestClickTimes(MouseEventArgs e)
        {
            DateTime now = DateTime.Now;
            Size size = SystemInformation.DoubleClickSize;
            bool bContinuous = (now - m_dtLastClick).TotalMilliseconds <= SystemInformation.DoubleClickTime
                && Math.Abs(e.X - m_ptLastClick.X) <= size.Width && Math.Abs(e.Y - m_ptLastClick.Y) <= size.Height;
            m_nClickTimes = Math.Max(e.Clicks, bContinuous ? m_nClickTimes + 1 : 1);
            m_dtLastClick = now;
            m_ptLastClick = e.Location;
        }
    }
}
