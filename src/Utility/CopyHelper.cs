/*
 * Links a MedDocCtrl's clipboard monitor to the clipboard side panel and to paste checks, through
 * one lazily created shared instance. Initialize must run first: it stores the control, creates
 * the ClipboardView and subscribes to active-document and clipboard changes. Each clipboard change
 * records the focused document's patient ID in the view's CopyFlag, then either buffers the copied
 * item or shows it in the clipboard form. Each paste into the active editor is checked against
 * that ID. Start and Stop toggle message handling, and both handlers return early while it is
 * stopped.
 */
using JalleRix.CtrlsLib;
using JalleRix.DataLayer;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace JalleRix.MedDoc.Utility {
    internal class CopyHelper : IDisposable {
        /// <summary>
        /// Creates the single instance on first read; the constructor is private, so this is the
        /// only way to get one.
        /// </summary>
        public static CopyHelper Instance {
            get {
                if (m_Instance == null) {
                    m_Instance = new CopyHelper();
                }
                return m_Instance;
            }
        }
        [Browsable(false)]
        public string PatientID {
            get {
                if (m_ClipboardView == null) {
                    return string.Empty;
                }
                return m_ClipboardView.CopyFlag;
            }
            set {
                if (m_ClipboardView != null) {
                    m_ClipboardView.CopyFlag = value;
                }
            }
        }
        private CopyHelper( ) {
        }

        #region IDisposable 成员

        /// <summary>
        /// Clears both references, so a later Initialize builds a fresh view; the static instance
        /// itself stays in place.
        /// </summary>
        public void Dispose( ) {
            if (m_ClipboardView != null) {
                m_ClipboardView.Dispose();
            }
            m_ClipboardView = null;
            if (m_ClipboardItem != null) {
                m_ClipboardItem.Dispose();
            }
            m_ClipboardItem = null;
        }

        #endregion
        #region 启动和停止剪切板收集
        /// <summary>
        /// Does nothing before Initialize has created the view.
        /// </summary>
        public void StartClipboardCollect( ) {
            if (m_ClipboardView != null) {
                m_ClipboardView.StartClipboardMessage();
            }
        }
        public void StopClipboardCollect( ) {
            if (m_ClipboardView != null) {
                m_ClipboardView.StopClipboardMessage();
            }
        }
        #endregion
        #region 初始化
        /// <summary>
        /// A null or disposed control leaves the helper unchanged. Removing each handler before
        /// adding it keeps repeated calls from subscribing twice, and the view is created only
        /// once, bound to the first control passed.
        /// </summary>
        internal void Initialize(MedDocCtrl medDocCtrl) {
            if (medDocCtrl == null || medDocCtrl.IsDisposed) {
                return;
            }
            m_MedDocCtrl = medDocCtrl;
            m_MedDocCtrl.ActiveDocumentChanged -= new EventHandler(MedDocCtrl_ActiveDocumentChanged);
            m_MedDocCtrl.ActiveDocumentChanged += new System.EventHandler(MedDocCtrl_ActiveDocumentChanged);
            if (m_ClipboardView == null) {
                m_ClipboardView = new JalleRix.Common.ClipboardView(m_MedDocCtrl);
            }
            m_ClipboardView.ClipboardChanged -= new EventHandler(ClipboardView_ClipboardChanged);
            m_ClipboardView.ClipboardChanged += new EventHandler(ClipboardView_ClipboardChanged);
        }
        #endregion
        #region 设置当前病历的新粘贴事件
        /// <summary>
        /// Hooks the paste check onto the newly active editor; the remove-then-add pair keeps a
        /// single subscription when the same document becomes active again.
        /// </summary>
        private void MedDocCtrl_ActiveDocumentChanged(object sender, System.EventArgs e) {
            if (m_MedDocCtrl == null || m_MedDocCtrl.IsDisposed) {
                return;
            }
            Document.IDocumentForm document = m_MedDocCtrl.ActiveDocument;
            if (document == null || document.IsDisposed) {
                return;
            }
            CancelEventHandler medEditor_BeforePaste = new CancelEventHandler(MedEditor_BeforePaste);
            document.MedEditor.BeforePaste -= medEditor_BeforePaste;
            document.MedEditor.BeforePaste += medEditor_BeforePaste;
        }
        #region 剪切板内容改变
        private void ClipboardView_ClipboardChanged(object sender, EventArgs e) {
            if (m_ClipboardView != null && !m_ClipboardView.ClipboardMessgaeEnabled) {
                return;//已经停止了消息队列,则不处理
            }
            if (m_MedDocCtrl == null || m_MedDocCtrl.IsDisposed) {
                return;
            }
            // Cleared first so that a copy made while no document has focus is not tagged with an
            // earlier patient ID.
            PatientID = null;
            Document.IDocumentForm document = m_MedDocCtrl.ActiveDocument;
            if (document != null && document.ContainsFocus && document.Document != null) {
                PatientID = document.Document.PatientID;
            }
            DockForms.ClipboardForm clipboardForm = m_MedDocCtrl.ClipboardForm;
            // While the panel is not showing, only copies made in the focused editor count toward
            // an automatic popup.
            if (clipboardForm == null || clipboardForm.IsDisposed || !clipboardForm.Visible || clipboardForm.DockState == WeifenLuo.WinFormsUI.Docking.DockState.Hidden || clipboardForm.DockState == WeifenLuo.WinFormsUI.Docking.DockState.Unknown) {
                if (document == null || !document.MedEditor.ContainsFocus) {
                    return;
                }
                //判断是否要自动显示剪切板,如果没获取到连续的文本和图片,不显示
                if (!Common.SystemConfig.GetConfigData("ClipboardForm.AutoPopup", false)) { //不自动显示
                    return;
                }
                // Every second qualifying copy opens the panel. The first copy takes the count to
                // 1, buffers the item and returns; the second reaches 2, resets to 0, shows the
                // form and falls through, so both the buffered item and the new item are
                // displayed.
                m_nCopyCount++;
                if (m_nCopyCount >= 2) {
                    m_nCopyCount = 0;
                    m_MedDocCtrl.ShowClipboardForm();
                    clipboardForm = m_MedDocCtrl.ClipboardForm;
                } else {
                    if (m_ClipboardItem != null && !m_ClipboardItem.IsDisposed) {
                        m_ClipboardItem.Dispose();
                    }
                    m_ClipboardItem = ClipboardItem.Create(this.PatientID);
                    return;
                }
            }
            // The buffer is cloned and then disposed, so it is emptied even when the form turns
            // out not to be visible.
            ClipboardItem tmpItem = null;
            if (m_ClipboardItem != null && !m_ClipboardItem.IsDisposed) {
                tmpItem = m_ClipboardItem.Clone() as ClipboardItem;
                m_ClipboardItem.Dispose();
                m_ClipboardItem = null;
            }
            if (clipboardForm != null && !clipboardForm.IsDisposed && clipboardForm.Visible) {
                if (tmpItem != null) {
                    clipboardForm.DisplayClipboardData(tmpItem);
                }
                // Shows the buffered earlier copy first, then the current clipboard content.
                clipboardForm.DisplayClipboardData(ClipboardItem.Create(this.PatientID));
            }
        }
        #endregion
        #region 粘贴之前
        private void MedEditor_BeforePaste(object sender, System.ComponentModel.CancelEventArgs e) { 
            if (m_ClipboardView!=null && !m_ClipboardView.ClipboardMessgaeEnabled) {
                return;//已经停止了消息队列,则不处理
            }
            if (m_MedDocCtrl == null || m_MedDocCtrl.IsDisposed) {
                return;
            }
            Document.IDocumentForm document = m_MedDocCtrl.ActiveDocument;
            if (document == null || document.IsDisposed) {
                return;
            }
            if (document.Document == null) {
                return;
            }
            // A paste is cancelled with a message when the clipboard's patient ID differs from the
            // document's and the user lacks the CopyToDocument right.
            if (document.Document.PatientID != this.PatientID && !SystemParam.Instance.UserRight.CopyToDocument.Value) {
                e.Cancel = true;
                Common.GlobalMethods.MessageBox.Show("当前剪切板内容非当前病人的,您没有权限在多病人的病历间拷贝！");
            }
        }
        #endregion
        #endregion
        #region 成员变量
        private MedDocCtrl m_MedDocCtrl;
        private Common.ClipboardView m_ClipboardView;
        private ClipboardItem m_ClipboardItem;
        /// <summary>
        /// Counts qualifying copies while the panel is hidden and returns to 0 each time it reaches
        /// 2.
        /// </summary>
        private int m_nCopyCount;
        private static CopyHelper m_Instance;
        #endregion
    }
}
