using System;
using System.Windows.Forms;

namespace JalleRix.Common
{
    /// <summary>
    /// 剪切板查看器:定时比较剪切板内容,内容改变时触发ClipboardChanged事件;
    /// 停止消息后不再触发事件,重新启动时以当时的剪切板内容为起点
    /// </summary>
    public class ClipboardView : IDisposable
    {
        private const int CHECK_INTERVAL = 300;
        private Control m_Owner;
        private Timer m_Timer;
        private string m_szContentKey;
        private bool m_bMessageEnabled;
        private string m_szCopyFlag = string.Empty;

        /// <summary>
        /// 剪切板内容改变
        /// </summary>
        public event EventHandler ClipboardChanged;

        /// <summary>
        /// 剪切板内容的复制标记(如复制来源病人ID)
        /// </summary>
        public string CopyFlag
        {
            get { return m_szCopyFlag; }
            set { m_szCopyFlag = value; }
        }

        /// <summary>
        /// 是否正在接收剪切板改变消息
        /// </summary>
        public bool ClipboardMessgaeEnabled
        {
            get { return m_bMessageEnabled; }
        }

        /// <summary>
        /// 创建查看器并开始接收剪切板消息,所有者控件释放时查看器随之释放
        /// </summary>
        public ClipboardView(Control owner)
        {
            m_Owner = owner;
            if (m_Owner != null)
            {
                m_Owner.Disposed += new EventHandler(Owner_Disposed);
            }
            m_Timer = new Timer();
            m_Timer.Interval = CHECK_INTERVAL;
            m_Timer.Tick += new EventHandler(Timer_Tick);
            StartClipboardMessage();
        }

        public void StartClipboardMessage()
        {
            if (m_Timer == null)
            {
                return;
            }
            m_szContentKey = GetContentKey();
            m_bMessageEnabled = true;
            m_Timer.Start();
        }

        public void StopClipboardMessage()
        {
            m_bMessageEnabled = false;
        }

        public void Dispose()
        {
            m_bMessageEnabled = false;
            if (m_Timer != null)
            {
                m_Timer.Dispose();
            }
            m_Timer = null;
            if (m_Owner != null)
            {
                m_Owner.Disposed -= new EventHandler(Owner_Disposed);
            }
            m_Owner = null;
        }

        private void Owner_Disposed(object sender, EventArgs e)
        {
            Dispose();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            string szContentKey = GetContentKey();
            if (szContentKey == null || szContentKey == m_szContentKey)
            {
                return;
            }
            // 停止期间的改变(如程序自己写入剪切板)只记下新内容,不触发事件
            m_szContentKey = szContentKey;
            if (m_bMessageEnabled && ClipboardChanged != null)
            {
                ClipboardChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 获取剪切板内容的比较标识:数据格式列表加文本内容
        /// </summary>
        private static string GetContentKey()
        {
            try
            {
                IDataObject dataObject = Clipboard.GetDataObject();
                if (dataObject == null)
                {
                    return string.Empty;
                }
                string szText = dataObject.GetData(DataFormats.UnicodeText) as string;
                return string.Join(",", dataObject.GetFormats()) + "\n" + szText;
            }
            catch (Exception)
            {
                // 剪切板被其它程序占用时本次不比较
                return null;
            }
        }
    }
}
