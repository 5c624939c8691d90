using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalleRix.Common
{
    /// <summary>
    /// 耗时操作的进度窗口:显示提示信息和进度,用户可点击取消;
    /// 在界面线程的循环中调用Show更新进度,同时处理界面消息以响应取消
    /// </summary>
    public class WorkProcess
    {
        private static WorkProcess m_Instance;
        private Form m_ProcessForm;
        private Label m_lblMessage;
        private ProgressBar m_ProgressBar;
        private bool m_bCanceled;

        public static WorkProcess Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new WorkProcess();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// 用户是否已取消当前操作
        /// </summary>
        public bool Canceled
        {
            get { return m_bCanceled; }
        }

        private WorkProcess()
        {
        }

        /// <summary>
        /// 开始一个新的操作:显示进度窗口,进度总数为nTotal
        /// </summary>
        public void Initialize(Control owner, int nTotal, string szMessage)
        {
            Close();
            m_bCanceled = false;
            CreateProcessForm();
            m_ProgressBar.Maximum = Math.Max(1, nTotal);
            m_ProgressBar.Value = 0;
            m_lblMessage.Text = szMessage;
            Control topControl = GlobalMethods.UI.GetTopLevelParent(owner);
            Form ownerForm = topControl as Form;
            if (ownerForm != null && !ownerForm.IsDisposed && ownerForm.Visible)
            {
                m_ProcessForm.StartPosition = FormStartPosition.CenterParent;
                m_ProcessForm.Show(ownerForm);
            }
            else
            {
                m_ProcessForm.StartPosition = FormStartPosition.CenterScreen;
                m_ProcessForm.Show();
            }
            m_ProcessForm.Update();
            Application.DoEvents();
        }

        /// <summary>
        /// 更新提示信息(为null时保持不变)和当前进度
        /// </summary>
        public void Show(string szMessage, int nValue)
        {
            if (m_ProcessForm == null || m_ProcessForm.IsDisposed)
            {
                return;
            }
            if (szMessage != null)
            {
                m_lblMessage.Text = szMessage;
            }
            m_ProgressBar.Value = Math.Max(m_ProgressBar.Minimum, Math.Min(nValue, m_ProgressBar.Maximum));
            m_ProcessForm.Update();
            Application.DoEvents();
        }

        /// <summary>
        /// 关闭进度窗口
        /// </summary>
        public void Close()
        {
            if (m_ProcessForm != null && !m_ProcessForm.IsDisposed)
            {
                m_ProcessForm.Close();
                m_ProcessForm.Dispose();
            }
            m_ProcessForm = null;
        }

        private void CreateProcessForm()
        {
            m_ProcessForm = new Form();
            m_ProcessForm.FormBorderStyle = FormBorderStyle.FixedDialog;
            m_ProcessForm.ControlBox = false;
            m_ProcessForm.ShowInTaskbar = false;
            m_ProcessForm.ClientSize = new Size(360, 96);
            m_ProcessForm.Text = "请稍候";

            m_lblMessage = new Label();
            m_lblMessage.AutoEllipsis = true;
            m_lblMessage.SetBounds(12, 12, 336, 20);

            m_ProgressBar = new ProgressBar();
            m_ProgressBar.SetBounds(12, 36, 336, 18);

            Button btnCancel = new Button();
            btnCancel.Text = "取消";
            btnCancel.SetBounds(273, 62, 75, 24);
            btnCancel.Click += new EventHandler(this.btnCancel_Click);

            m_ProcessForm.Controls.AddRange(new Control[] { m_lblMessage, m_ProgressBar, btnCancel });
            m_ProcessForm.CancelButton = btnCancel;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            m_bCanceled = true;
            m_lblMessage.Text = "正在取消,请稍候...";
        }
    }
}
