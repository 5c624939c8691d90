/*
 * Base class for docked child windows that listen to one MedDocCtrl and turn its events into
 * protected virtual hooks for derived windows. The constructor subscribes to ten MedDocCtrl events
 * and OnFormClosed removes the same ten handlers; without a live MedDocCtrl neither happens and no
 * hook ever runs. Each handler forwards to its hook only while the window is not hidden, or when
 * EventEnabledOnHidden is set. The user, patient and visit IDs seen last let SysInfoChanged tell
 * which of the three changed, and three Updated flags keep that change until this window becomes
 * its pane's active content or OnRefreshView runs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using JalleRix.Common;
using JalleRix.DataLayer;
using JalleRix.MedDoc;

namespace JalleRix.MedDoc.DockForms
{
    /// <summary>
    /// 打开的子窗口基类
    /// </summary>
    class DockContentBase : DockContent
    {
        #region 字段与属性

        /// <summary>
        /// 标记字符串:最后一次获得用户信息的用户ID
        /// </summary>
        private string m_szLastUserID = string.Empty;
        /// <summary>
        /// 标记字符串:最后一次获得病人信息的病人ID
        /// </summary>
        private string m_szLastPatientID = string.Empty;
        /// <summary>
        /// 标记字符串:最后一次获得病人某次就诊信息的就诊ID
        /// </summary>
        private string m_szLastVisitID = string.Empty;
        /// <summary>
        /// 标记字符串:用户信息已更新
        /// </summary>
        private bool m_bUserInfoUpdated = true;
        /// <summary>
        /// 标记字符串:病人信息已更新
        /// </summary>
        private bool m_bPatientInfoUpdated = true;
        /// <summary>
        /// 标记字符串:病人就诊信息已更新
        /// </summary>
        private bool m_bVisitInfoUpdated = true;

        /// <summary>
        /// 标记字符串:用户信息已更新
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public virtual bool UserInfoUpdated
        {
            // True from construction until the window is active in its pane or refreshed, and set
            // again whenever a new user ID is seen, so derived windows can read it to reload data
            // they skipped while hidden.
            get { return this.m_bUserInfoUpdated; }
        }

        /// <summary>
        /// 标记字符串:病人信息已更新
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public virtual bool PatientInfoUpdated
        {
            // Same lifecycle as UserInfoUpdated, driven by changes of the patient ID.
            get { return this.m_bPatientInfoUpdated; }
        }

        /// <summary>
        /// 标记字符串:就诊信息已更新
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public virtual bool VisitInfoUpdated
        {
            // Same lifecycle as UserInfoUpdated, driven by changes of the visit ID.
            get { return this.m_bVisitInfoUpdated; }
        }

        /// <summary>
        /// 文档控件对象
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        protected virtual MedDocCtrl MedDocCtrl
        {
            get { return m_MedDocCtrl; }
            // Replacing the control here does not move the subscriptions made in the constructor,
            // while OnFormClosed detaches from whatever control this holds at close.
            set { m_MedDocCtrl = value; }
        }
        /// <summary>
        /// 文档控件对象
        /// </summary>
        private MedDocCtrl m_MedDocCtrl;

        /// <summary>
        /// 标签页副标题,作为标签页的提示文字显示
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public virtual string TabSubhead
        {
            // Has no storage of its own: reads and writes go straight to the inherited
            // ToolTipText.
            get { return this.ToolTipText; }
            set { this.ToolTipText = value; }
        }

        /// <summary>
        /// 在窗口内被隐藏下,窗口相关事件是否起效
        /// </summary>
        private bool m_bEventEnabledOnHidden = false;
        /// <summary>
        /// 在窗口内被隐藏下,窗口相关事件是否起效
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public virtual bool EventEnabledOnHidden
        {
            // Checked by every MedDocCtrl handler below; when false, events that arrive while
            // DockHandler.IsHidden are dropped, not queued, so their hooks never run later and
            // only the three Updated flags keep a trace of a missed info change.
            get { return this.m_bEventEnabledOnHidden; }
            set { this.m_bEventEnabledOnHidden = value; }
        }

        #endregion

        #region 组件生成设计器的变量

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripMenuItem mnuClose;
        private System.Windows.Forms.ToolStripMenuItem mnuRefresh;
        /// <summary>
        /// Created with components as its container, so Dispose releases it together with its two
        /// items.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;

        #endregion

        #region 构造方法/事件绑定

        /// <summary>
        /// 构造方法
        /// </summary>
        public DockContentBase()
            : this(null)
        {
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="parent">父窗体对象</param>
        public DockContentBase(MedDocCtrl parent)
        {
            // The menu and the window defaults are built first, so a derived window's own
            // InitializeComponent, run after this constructor, keeps its size, name and back colour.
            this.InitializeComponent();
            // Attaches the Refresh/Close menu to the dock tab through the DockContent property for
            // tab context menus.
            this.TabPageContextMenuStrip = this.contextMenuStrip;

            this.m_MedDocCtrl = parent;
            // A null or already disposed control leaves the window a plain dock page: no handler
            // is attached, so none of the hooks will ever be called.
            if (this.m_MedDocCtrl == null || this.m_MedDocCtrl.IsDisposed)
            {
                return;
            }

            this.m_MedDocCtrl.SysInfoChanged += new EventHandler(MedDocCtrl_SysInfoChanged);
            this.m_MedDocCtrl.DocStateChanged += new EventHandler(MedDocCtrl_DocStateChanged);
            this.m_MedDocCtrl.ActiveContentChanged += new EventHandler(MedDocCtrl_ActiveContentChanged);
            this.m_MedDocCtrl.ActiveDocumentChanged += new EventHandler(MedDocCtrl_ActiveDocumentChanged);
            this.m_MedDocCtrl.DocOpened += new MedDocCtrl.DocOpenedHandler(MedDocCtrl_DocOpened);
            this.m_MedDocCtrl.DocSaved += new MedDocCtrl.DocSavedHandler(MedDocCtrl_DocSaved);
            this.m_MedDocCtrl.DocUpdated += new MedDocCtrl.DocUpdatedHandler(MedDocCtrl_DocUpdated);
            this.m_MedDocCtrl.DocCanceled += new MedDocCtrl.DocCanceledHandler(MedDocCtrl_DocCanceled);
            this.m_MedDocCtrl.UserTempletSaved += new MedDocCtrl.UserTempletSavedEventHandler(MedDocCtrl_UserTempletSaved);
            this.m_MedDocCtrl.DocTitleModified += new MedDocCtrl.DocTitleModifiedEventHandler(MedDocCtrl_DocTitleModified);
        }

        private void MedDocCtrl_SysInfoChanged(object sender, EventArgs e)
        {
            if (this.m_MedDocCtrl == null || this.m_MedDocCtrl.IsDisposed)
            {
                return;
            }

            // The three blocks below share one pattern. For example, with last user ID "A" and a
            // new ID "B" arriving while the window is hidden, the flag becomes true,
            // OnUserInfoChanged is skipped and "B" is still recorded, so a later event with "B"
            // raises nothing and only UserInfoUpdated shows the change.
            UserInfo curUserInfo = SystemParam.Instance.UserInfo;
            // A null info leaves the stored ID as it was, so it never counts as a change and the
            // next non-null ID is compared with the last one seen.
            if (curUserInfo != null && m_szLastUserID != curUserInfo.ID)
            {
                this.m_bUserInfoUpdated = true;
                if (!this.DockHandler.IsHidden || this.m_bEventEnabledOnHidden)
                {
                    this.OnUserInfoChanged();
                }
                this.m_szLastUserID = curUserInfo.ID;
            }

            PatientInfo curPatientInfo = SystemParam.Instance.PatientInfo;
            if (curPatientInfo != null && m_szLastPatientID != curPatientInfo.ID)
            {
                this.m_bPatientInfoUpdated = true;
                if (!this.DockHandler.IsHidden || this.m_bEventEnabledOnHidden)
                {
                    this.OnPatientInfoChanged();
                }
                this.m_szLastPatientID = curPatientInfo.ID;
            }

            VisitInfo curVisitInfo = SystemParam.Instance.VisitInfo;
            if (curVisitInfo != null && m_szLastVisitID != curVisitInfo.ID)
            {
                this.m_bVisitInfoUpdated = true;
                if (!this.DockHandler.IsHidden || this.m_bEventEnabledOnHidden)
                {
                    this.OnVisitInfoChanged();
                }
                this.m_szLastVisitID = curVisitInfo.ID;
            }

            // Runs on every SysInfoChanged that passes the visibility check, after the specific
            // hooks, even when none of the three IDs changed.
            if (!this.DockHandler.IsHidden || this.m_bEventEnabledOnHidden)
            {
                this.OnSysInfoChanged();
            }

            // Flags are cleared only when this window is the active content of its pane, so a
            // change reaching a background tab stays flagged until that tab is activated or
            // refreshed.
            if (this.Pane != null && !this.Pane.IsDisposed
                && this.Pane.ActiveContent == this)
            {
                this.m_bUserInfoUpdated = false;
                this.m_bPatientInfoUpdated = false;
                this.m_bVisitInfoUpdated = false;
            }
        }

        private void MedDocCtrl_ActiveContentChanged(object sender, EventArgs e)
        {
            if (!this.DockHandler.IsHidden || this.m_bEventEnabledOnHidden)
            {
                this.OnActiveContentChanged();
            }

            // Becoming the pane's active content counts as having taken in the pending changes, so
            // the flags are cleared here as well; a window that never gets this event keeps them
            // set.
            if (this.Pane != null && !this.Pane.IsDisposed
                && this.Pane.ActiveContent == this)
            {
                this.m_bUserInfoUpdated = false;
                this.m_bPatientInfoUpdated = false;
                this.m_bVisitInfoUpdated = false;
            }
        }

        /// <summary>
        /// This handler and the ones after it each forward one MedDocCtrl event to the matching
        /// hook under the same visibility rule and change no state.
        /// </summary>
        private void MedDocCtrl_ActiveDocumentChanged(object sender, EventArgs e)
        {
            if (!this.DockHandler.IsHidden || this.m_bEventEnabledOnHidden)
            {
                this.OnActiveDocumentChanged();
            }
        }

        private void MedDocCtrl_DocStateChanged(object sender, EventArgs e)
        {
            if (!this.DockHandler.IsHidden || this.m_bEventEnabledOnHidden)
            {
                this.OnDocumentStateChanged();
            }
        }

        private void MedDocCtrl_DocOpened(object sender, EventArgs e)
        {
            if (!this.DockHandler.IsHidden || this.m_bEventEnabledOnHidden)
            {
                this.OnDocumentOpened();
            }
        }

        private void MedDocCtrl_DocSaved(object sender, EventArgs e)
        {
            if (!this.DockHandler.IsHidden || this.m_bEventEnabledOnHidden)
            {
                this.OnDocumentSaved();
            }
        }

        private void MedDocCtrl_DocUpdated(object sender, EventArgs e)
        {
            if (!this.DockHandler.IsHidden || this.m_bEventEnabledOnHidden)
            {
                this.OnDocumentUpdated();
            }
        }

        private void MedDocCtrl_DocCanceled(object sender, EventArgs e)
        {
            if (!this.DockHandler.IsHidden || this.m_bEventEnabledOnHidden)
            {
                this.OnDocumentCanceled();
            }
        }

        private void MedDocCtrl_UserTempletSaved(object sender, UserTempletSavedEventArgs e)
        {
            if (!this.DockHandler.IsHidden || this.m_bEventEnabledOnHidden)
            {
                // The event arguments are passed through unchanged, so overrides receive the same
                // data MedDocCtrl raised.
                this.OnUserTempletSaved(e);
            }
        }

        private void MedDocCtrl_DocTitleModified(object sender, DocTitleModifiedEventArgs e)
        {
            if (!this.DockHandler.IsHidden || this.m_bEventEnabledOnHidden)
            {
                this.OnDocTitleModified(e);
            }
        }

        #endregion

        #region 对外方法

        /// <summary>
        /// The base version only clears the three Updated flags; overrides that skip the base call
        /// leave them set.
        /// </summary>
        public virtual void OnRefreshView()
        {
            this.m_bUserInfoUpdated = false;
            this.m_bPatientInfoUpdated = false;
            this.m_bVisitInfoUpdated = false;
        }

        #endregion

        #region 事件

        /// <summary>
        /// Empty by default; derived windows override only the hooks they need, and each one is
        /// reached only through the handlers above.
        /// </summary>
        protected virtual void OnSysInfoChanged()
        { }

        protected virtual void OnUserInfoChanged()
        { }

        protected virtual void OnPatientInfoChanged()
        { }

        protected virtual void OnVisitInfoChanged()
        { }

        protected virtual void OnActiveContentChanged()
        { }

        protected virtual void OnActiveDocumentChanged()
        { }

        protected virtual void OnDocumentOpened()
        { }

        protected virtual void OnDocumentSaved()
        { }

        protected virtual void OnDocumentUpdated()
        { }

        protected virtual void OnDocumentCanceled()
        { }

        protected virtual void OnDocumentStateChanged()
        { }

        protected virtual void OnUserTempletSaved(UserTempletSavedEventArgs e)
        { }

        protected virtual void OnDocTitleModified(DocTitleModifiedEventArgs e)
        { }


        #endregion

        #region 内部事件

        private void contextMenuStrip_Opened(object sender, EventArgs e)
        {
            // The Close item mirrors CloseButtonVisible, re-read each time the menu opens, so a
            // tab that cannot be closed also hides the close entry.
            bool visible = true;
            if (!this.CloseButtonVisible)
                visible = false;

            if (this.mnuClose.Visible != visible)
                this.mnuClose.Visible = visible;
        }

        private void mnuClose_Click(object sender, System.EventArgs e)
        {
            // Without a DockHandler the window is closed as an ordinary Form.
            if (this.DockHandler == null)
            {
                this.Close();
                return;
            }

            this.Pane.Focus();
            this.DockHandler.Close();
        }

        private void mnuRefresh_Click(object sender, System.EventArgs e)
        {
            // Goes through the virtual OnRefreshView, so a derived refresh runs and the base
            // version clears the flags.
            this.OnRefreshView();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Base close processing runs first and the handlers are removed afterwards; a new
            // delegate on the same method equals the one added, so each -= removes the matching
            // subscription from the constructor.
            base.OnFormClosed(e);

            if (this.m_MedDocCtrl == null || this.m_MedDocCtrl.IsDisposed)
            {
                return;
            }

            // Uses the same null/disposed guard as the constructor, so a window that never
            // subscribed skips this block.
            this.m_MedDocCtrl.SysInfoChanged -= new EventHandler(MedDocCtrl_SysInfoChanged);
            this.m_MedDocCtrl.DocStateChanged -= new EventHandler(MedDocCtrl_DocStateChanged);
            this.m_MedDocCtrl.ActiveContentChanged -= new EventHandler(MedDocCtrl_ActiveContentChanged);
            this.m_MedDocCtrl.ActiveDocumentChanged -= new EventHandler(MedDocCtrl_ActiveDocumentChanged);
            this.m_MedDocCtrl.DocOpened -= new MedDocCtrl.DocOpenedHandler(MedDocCtrl_DocOpened);
            this.m_MedDocCtrl.DocCanceled -= new MedDocCtrl.DocCanceledHandler(MedDocCtrl_DocCanceled);
            this.m_MedDocCtrl.DocSaved -= new MedDocCtrl.DocSavedHandler(MedDocCtrl_DocSaved);
            this.m_MedDocCtrl.DocUpdated -= new MedDocCtrl.DocUpdatedHandler(MedDocCtrl_DocUpdated);
            this.m_MedDocCtrl.UserTempletSaved -= new MedDocCtrl.UserTempletSavedEventHandler(MedDocCtrl_UserTempletSaved);
            this.m_MedDocCtrl.DocTitleModified -= new MedDocCtrl.DocTitleModifiedEventHandler(MedDocCtrl_DocTitleModified);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// components owns the context menu, so disposing it releases the menu and its items before
        /// the base form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the tab menu with Refresh above Close and hooks Opened so Close visibility is
        /// rechecked every time the menu is shown.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mnuClose = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolbtnRefresh
            // 
            this.mnuRefresh.Name = "toolbtnRefresh";
            this.mnuRefresh.Size = new System.Drawing.Size(152, 22);
            this.mnuRefresh.Text = "刷新";
            this.mnuRefresh.Click += new System.EventHandler(this.mnuRefresh_Click);
            // 
            // mnuClose
            // 
            this.mnuClose.Name = "mnuClose";
            this.mnuClose.Size = new System.Drawing.Size(152, 22);
            this.mnuClose.Text = "关闭窗口";
            this.mnuClose.Click += new System.EventHandler(this.mnuClose_Click);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuRefresh,
            this.mnuClose});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(153, 70);
            this.contextMenuStrip.Opened += new System.EventHandler(this.contextMenuStrip_Opened);
            // 
            // DockContentBase
            // 
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Name = "DockContentBase";
            this.BackColor = Color.FromArgb(234, 234, 234);

            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
