using System;
using System.IO;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using JalleRix.Common;

namespace JalleRix.MedDoc.Controls
{
    /// <summary>
    /// 病历文档停靠面板,承载病历文档窗口与各浮动工具窗口
    /// </summary>
    internal class DockPanelSuite : DockPanel
    {
        /// <summary>
        /// 停靠布局配置文件名(位于工作目录下)
        /// </summary>
        private const string LAYOUT_FILE = "UILayout.xml";

        private MedDocCtrl m_MedDocCtrl;
        /// <summary>
        /// 所属文档控件对象
        /// </summary>
        public MedDocCtrl MedDocCtrl
        {
            get { return this.m_MedDocCtrl; }
            set { this.m_MedDocCtrl = value; }
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public DockPanelSuite()
        {
            this.Dock = DockStyle.Fill;
            this.DocumentStyle = DocumentStyle.DockingWindow;
            this.Theme = new DockSuiteTheme(this.Theme);
            this.ActiveDocumentChanged += new EventHandler(this.DockPanelSuite_ActiveDocumentChanged);
            this.ActiveContentChanged += new EventHandler(this.DockPanelSuite_ActiveContentChanged);
        }

        private string LayoutFile
        {
            get { return Path.Combine(GlobalMethods.AppMisc.GetWorkingPath(), LAYOUT_FILE); }
        }

        /// <summary>
        /// 从工作目录下的布局文件恢复浮动窗口布局;文件不存在或面板中已有窗口时不做处理
        /// </summary>
        public void LoadUILayout()
        {
            string szFile = this.LayoutFile;
            if (this.m_MedDocCtrl == null || this.Contents.Count > 0 || !File.Exists(szFile))
            {
                return;
            }
            try
            {
                this.LoadFromXml(szFile, new DeserializeDockContent(this.m_MedDocCtrl.GetContentFromPersistString));
            }
            catch (Exception ex)
            {
                LogManager.Instance.WriteLog("DockPanelSuite.LoadUILayout", ex);
            }
        }

        /// <summary>
        /// 将当前浮动窗口布局保存到工作目录下的布局文件
        /// </summary>
        public void SaveUILayout()
        {
            try
            {
                this.SaveAsXml(this.LayoutFile);
            }
            catch (Exception ex)
            {
                LogManager.Instance.WriteLog("DockPanelSuite.SaveUILayout", ex);
            }
        }

        protected override void OnContentAdded(DockContentEventArgs e)
        {
            base.OnContentAdded(e);
            e.Content.DockHandler.Form.VisibleChanged += new EventHandler(this.Content_VisibleChanged);
            e.Content.DockHandler.DockStateChanged += new EventHandler(this.Content_DockStateChanged);
        }

        protected override void OnContentRemoved(DockContentEventArgs e)
        {
            e.Content.DockHandler.Form.VisibleChanged -= new EventHandler(this.Content_VisibleChanged);
            e.Content.DockHandler.DockStateChanged -= new EventHandler(this.Content_DockStateChanged);
            base.OnContentRemoved(e);
        }

        /// <summary>
        /// Mono下停靠库不跟踪焦点,不会引发ActiveContentChanged;
        /// 窗格切换显示的窗口(点击标签、自动隐藏窗口滑出)时也通知文档控件
        /// </summary>
        private void Content_VisibleChanged(object sender, EventArgs e)
        {
            if (((Control)sender).Visible)
            {
                // 重新计算ActiveDocument(Mono下仅在此时取文档窗格的当前窗口)
                this.SuspendLayout(false);
                this.ResumeLayout(false, false);
                this.DockPanelSuite_ActiveContentChanged(sender, e);
            }
        }

        /// <summary>
        /// 停靠库3.x显示(Show/Activate)自动隐藏窗口时只在边上留标签而不滑出;
        /// 窗口由隐藏变为自动隐藏状态时滑出,与程序显示工具窗口的用意一致
        /// </summary>
        private void Content_DockStateChanged(object sender, EventArgs e)
        {
            DockContentHandler handler = sender as DockContentHandler;
            if (handler != null && DockHelper.IsDockStateAutoHide(handler.DockState) && !handler.IsHidden
                && this.ActiveAutoHideContent != handler.Content)
            {
                this.ActiveAutoHideContent = handler.Content;
            }
        }

        private void DockPanelSuite_ActiveDocumentChanged(object sender, EventArgs e)
        {
            if (this.m_MedDocCtrl != null && !this.m_MedDocCtrl.IsDisposed)
            {
                this.m_MedDocCtrl.OnActiveDocumentChanged(e);
            }
        }

        private void DockPanelSuite_ActiveContentChanged(object sender, EventArgs e)
        {
            if (this.m_MedDocCtrl != null && !this.m_MedDocCtrl.IsDisposed)
            {
                this.m_MedDocCtrl.OnActiveContentChanged(e);
            }
        }
    }
}
