/*
 * Builds the document menu's items the first time its drop-down opens, then recomputes every
 * item's enabled, visible, checked, text and image state on each opening from the system options,
 * the shared document control and the active document's state. Clicks are routed to the shared
 * document control MedDocCtrl, the bug checker or the active document form. Most handlers wrap a
 * single call in a wait cursor and skip the call when the control is null or disposed. The item
 * fields stay null until OnDropDownOpening has built them, and both OnDropDownOpened and the
 * handlers depend on that having happened.
 */
using System;
using System.Windows.Forms;

using JalleRix.DataLayer;
using JalleRix.Common;
using JalleRix.MedDoc.Utility;
using JalleRix.MedDoc.Document;

namespace JalleRix.MedDoc.Menus
{
    /// <summary>
    /// 文件菜单
    /// </summary>
    internal sealed class FileMenu : MdsMenuItem
    {
        #region 子菜单

        /// <summary>
        /// 打印所有病历菜单
        /// </summary>
        private MdsMenuItem mnuPrintAllDoc;
        /// <summary>
        /// 打印当前病历菜单
        /// </summary>
        private MdsMenuItem mnuPrintCurrDoc;
        /// <summary>
        /// 打印预览菜单
        /// </summary>
        private MdsMenuItem mnuPrintPreview;
        /// <summary>
        /// 退出系统菜单
        /// </summary>
        private MdsMenuItem mnuExitSys;
        /// <summary>
        /// 打开病历菜单
        /// </summary>
        private MdsMenuItem mnuOpenDoc;
        /// <summary>
        /// 编辑当前病历菜单
        /// </summary>
        private MdsMenuItem mnuEditDoc;
        /// <summary>
        /// 保存当前病历菜单
        /// </summary>
        private MdsMenuItem mnuSaveDoc;
        /// <summary>
        /// 保存所有病历菜单
        /// </summary>
        private MdsMenuItem mnuSaveAll;
        /// <summary>
        /// 将当前病历保存为病历模板
        /// </summary>
        private MdsMenuItem mnuSaveAsTemplet;
        /// <summary>
        /// 导出当前病历菜单
        /// </summary>
        private MdsMenuItem mnuExportDoc;
        /// <summary>
        /// 页面设置菜单
        /// </summary>
        private MdsMenuItem mnuPageSettings;
        /// <summary>
        /// 显示修订痕迹菜单
        /// </summary>
        private MdsMenuItem mnuShowTrace;
        /// <summary>
        /// 追溯菜单 - 修改病历历史
        /// </summary>
        private MdsMenuItem mnuVersionScan;
        /// <summary>
        /// 取第一次修订
        /// </summary>
        private MdsMenuItem mnuFirstVersion;
        /// <summary>
        /// 取前一次修订
        /// </summary>
        private MdsMenuItem mnuPrevVersion;
        /// <summary>
        /// 取下一次修订
        /// </summary>
        private MdsMenuItem mnuNextVersion;
        /// <summary>
        /// 取最后一次修订
        /// </summary>
        private MdsMenuItem mnuLastVersion;
        /// <summary>
        /// 删除当前病历菜单
        /// </summary>
        private MdsMenuItem mnuDeleteDoc;
        /// <summary>
        /// 显示病历基本信息菜单
        /// </summary>
        private MdsMenuItem mnuShowDocInfo;
        /// <summary>
        /// 修改病历标题命令
        /// </summary>
        private MdsMenuItem mnuEditDocTitle;
        /// <summary>
        /// 刷新病人信息
        /// </summary>
        private MdsMenuItem mnuRefreshPatInfo;
        /// <summary>
        /// 检查病历缺陷
        /// </summary>
        private MdsMenuItem mnuCheckDocBugs;
        /// <summary>
        /// 验证病历签名
        /// </summary>
        private MdsMenuItem mnuVerifySign;        
        #endregion

        #region 初始化快捷键菜单

        /// <summary>
        /// 初始化显示快捷健
        /// </summary>
        private void InitializeShortcutKeys()
        {
            //新建/打开病历
            this.mnuOpenDoc.ShortcutKeyDisplayString = KeysHelper.Instance.GetHotKeyText(KeysHelper.ActionName.CreateDocument);
            //编辑病历
            this.mnuEditDoc.ShortcutKeyDisplayString = KeysHelper.Instance.GetHotKeyText(KeysHelper.ActionName.EditDocument);
            //保存病历
            this.mnuSaveDoc.ShortcutKeyDisplayString = KeysHelper.Instance.GetHotKeyText(KeysHelper.ActionName.SaveDocument);
            //保存所有病历
            this.mnuSaveAll.ShortcutKeyDisplayString = KeysHelper.Instance.GetHotKeyText(KeysHelper.ActionName.SaveAllDocuments);
            //验证病历签名
            this.mnuVerifySign.ShortcutKeyDisplayString = KeysHelper.Instance.GetHotKeyText(KeysHelper.ActionName.VerfySignature);
            //打印病历
            this.mnuPrintCurrDoc.ShortcutKeyDisplayString = KeysHelper.Instance.GetHotKeyText(KeysHelper.ActionName.PrintDocument);
            

        }
        #endregion

        #region 事件

        /// <summary>
        /// 重载OnDropDownOpening
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDropDownOpening(EventArgs e)
        {
            // The base call comes first so that DropDownOpening subscribers still run, including
            // on openings after the first, when the method returns early.
            base.OnDropDownOpening (e);

            // A non-empty DropDownItems collection means the items were already built. Without
            // this guard, each opening would create and add another full set of items, so the menu
            // would grow every time.
            if (this.DropDownItems.Count > 0) return;
            
            // The order matters: InitializeShortcutKeys writes to items that InitializeComponent
            // creates, so calling it first would dereference null fields.
            this.InitializeComponent();
            this.InitializeShortcutKeys();
        }

        /// <summary>
        /// 重载OnDropDownOpened
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDropDownOpened(EventArgs e)
        {
            base.OnDropDownOpened(e);

            // Every item is first switched off, so that state left from an earlier opening or
            // another document cannot leak through. The later steps re-enable only what each check
            // allows. The if-guards write a property only when its value would actually change.
            if (this.mnuOpenDoc.Enabled) this.mnuOpenDoc.Enabled = false;
            if (this.mnuEditDoc.Enabled) this.mnuEditDoc.Enabled = false;
            if (this.mnuSaveDoc.Enabled) this.mnuSaveDoc.Enabled = false;
            if (this.mnuSaveAll.Enabled) this.mnuSaveAll.Enabled = false;
            if (this.mnuSaveAsTemplet.Enabled) this.mnuSaveAsTemplet.Enabled = false;
            if (this.mnuExportDoc.Enabled) this.mnuExportDoc.Enabled = false;
            if (this.mnuDeleteDoc.Enabled) this.mnuDeleteDoc.Enabled = false;
            if (this.mnuVerifySign.Enabled) this.mnuVerifySign.Enabled = false;
            if (this.mnuPageSettings.Enabled) this.mnuPageSettings.Enabled = false;
            if (this.mnuPrintPreview.Enabled) this.mnuPrintPreview.Enabled = false;
            if (this.mnuPrintCurrDoc.Enabled) this.mnuPrintCurrDoc.Enabled = false;
            if (this.mnuPrintAllDoc.Enabled) this.mnuPrintAllDoc.Enabled = false;
            if (this.mnuShowTrace.Enabled) this.mnuShowTrace.Enabled = false;
            if (this.mnuFirstVersion.Enabled) this.mnuFirstVersion.Enabled = false;
            if (this.mnuPrevVersion.Enabled) this.mnuPrevVersion.Enabled = false;
            if (this.mnuNextVersion.Enabled) this.mnuNextVersion.Enabled = false;
            if (this.mnuLastVersion.Enabled) this.mnuLastVersion.Enabled = false;
            // The trace item is also unchecked here; it is checked again only if the active editor
            // is currently showing trace.
            if (this.mnuShowTrace.Checked) this.mnuShowTrace.Checked = false;
            if (this.mnuShowDocInfo.Enabled) this.mnuShowDocInfo.Enabled = false;     
            if (this.mnuEditDocTitle.Enabled) this.mnuEditDocTitle.Enabled = false;
            if (this.mnuRefreshPatInfo.Enabled) this.mnuRefreshPatInfo.Enabled = false;
            if (this.mnuCheckDocBugs.Enabled) this.mnuCheckDocBugs.Enabled = false;
            if (this.mnuVerifySign.Enabled) this.mnuVerifySign.Enabled = false;

            // The default text and image are restored because an earlier opening may have left the
            // edit item in its "cancel revision" form from an editing-state branch below.
            this.mnuEditDoc.Text = "修订当前病历";
            this.mnuEditDoc.Image = Properties.Resources.EditDoc;

            // The visibility of the history submenu and the trace item comes only from the system
            // options. It is set before the control check, so it applies even when no document
            // control exists.
            bool bValue = SystemParam.Instance.SystemOption.DisplayEditHistory;
            if (this.mnuVersionScan.Visible != bValue)
                this.mnuVersionScan.Visible = bValue;

            bValue = SystemParam.Instance.SystemOption.EditTraceEnabled;
            if (this.mnuShowTrace.Visible != bValue)
                this.mnuShowTrace.Visible = bValue;

            // With no live control the method stops here, leaving every command disabled and the
            // exit item's visibility as it was.
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed) return;

            // The exit item and the separator above it are shown or hidden together, so the menu
            // never ends in a dangling separator.
            this.mnuExitSys.Visible = MedDocCtrl.AllowExitMedDoc;
            this.toolStripSeparator4.Visible = MedDocCtrl.AllowExitMedDoc;
            
            //判断是否设置了病人基本信息
            if (MedDocCtrl.CheckSysBaseInfo(false) != 0) return;
            // Reached only when CheckSysBaseInfo returned 0. Open, print-all and save-all are
            // enabled here because none of them needs an active document.
            mnuOpenDoc.Enabled = true;
            this.mnuPrintAllDoc.Enabled = true;
            this.mnuSaveAll.Enabled = true;

            // An active document form is required for everything below.
            IDocumentForm document = MedDocCtrl.ActiveDocument;
            if (document == null) return;

            // Revision navigation is enabled for any active form, even one whose document is
            // missing, in an unknown state, or a Word document, because this step comes before
            // those checks.
            this.mnuFirstVersion.Enabled = true;
            this.mnuPrevVersion.Enabled = true;
            this.mnuNextVersion.Enabled = true;
            this.mnuLastVersion.Enabled = true;

            // With no document or an unknown state, only the commands enabled so far remain
            // available.
            if (document.Document == null || document.Document.DocState == DocumentState.UnKnow)
                return;

            //判断是否为外来文档
            if (document.DocumentType == DocumentType.WinWordDocument)
            {
                // For a Word document, only Save is enabled, and it is enabled whether or not
                // anything was modified. Every command below stays off for it.
                mnuSaveDoc.Enabled = true;
                return;
            }

            // These commands are enabled for every native document with a known state, whatever
            // its signing state.
            this.mnuExportDoc.Enabled = true;
            this.mnuPageSettings.Enabled = true;
            this.mnuShowDocInfo.Enabled = true;
            this.mnuPrintPreview.Enabled = true;
            this.mnuPrintCurrDoc.Enabled = true;
            this.mnuCheckDocBugs.Enabled = true;
            // The trace item's text and check mark mirror the editor's current ShowTrace. For
            // example, with ShowTrace true the item reads "隐藏修订痕迹" and is checked, so a click
            // hides the trace. The item is only enabled in the AlreadySign branch.
            if (document.MedEditor.ShowTrace)
            {
                this.mnuShowTrace.Text = "隐藏修订痕迹";
                this.mnuShowTrace.Checked = true;
            }
            else
            {
                this.mnuShowTrace.Text = "显示修订痕迹";
                this.mnuShowTrace.Checked = false;
            }

            // Delete and save-as-template do not depend on the signing state.
            this.mnuDeleteDoc.Enabled = true;
            this.mnuSaveAsTemplet.Enabled = true;

            //联合病历只编辑
            if (document.Document.IsCombinDoc) this.mnuEditDoc.Enabled = true;   

            // The states are handled by a chain of branches. For example, a document in OwnerEdit
            // with unsaved changes gets Save, Edit Title and Refresh Patient Info. Its edit item
            // stays disabled unless the document is combined. A signed document instead gets
            // Trace, Edit and Verify Signature.
            if (document.Document.DocState == DocumentState.AlreadySign)
            {
                this.mnuShowTrace.Enabled = true;
                this.mnuEditDoc.Enabled = true;
                this.mnuVerifySign.Enabled = true;
            }
            else if (document.Document.DocState == DocumentState.OwnerEdit)
            {
                // Save is offered only when the editor reports modifications.
                if (document.MedEditor.IsModified)
                    mnuSaveDoc.Enabled = true;

                this.mnuEditDocTitle.Enabled = true;
                this.mnuRefreshPatInfo.Enabled = true; 
            }
            else if (document.Document.DocState == DocumentState.NotSignEdit)
            {
                if (document.MedEditor.IsModified)
                    mnuSaveDoc.Enabled = true;

                this.mnuEditDocTitle.Enabled = true;
                this.mnuRefreshPatInfo.Enabled = true;

                // In both revision states, the edit item turns into "取消当前修订". mnuEditDoc_Click
                // uses the same states to choose CancelEdit.
                this.mnuEditDoc.Enabled = true;
                this.mnuEditDoc.Text = "取消当前修订";
                this.mnuEditDoc.Image = Properties.Resources.CancelEdit;
            }
            else if (document.Document.DocState == DocumentState.AlreadySignEdit)
            {
                // This branch enables the same items as NotSignEdit.
                if (document.MedEditor.IsModified)
                    mnuSaveDoc.Enabled = true;

                this.mnuEditDocTitle.Enabled = true;
                this.mnuRefreshPatInfo.Enabled = true;

                this.mnuEditDoc.Enabled = true;
                this.mnuEditDoc.Text = "取消当前修订";
                this.mnuEditDoc.Image = Properties.Resources.CancelEdit;
            }
        }

        #endregion

        #region 菜单命令

        /// <summary>
        /// 打开病历菜单命令响应函数
        /// </summary>
        private void mnuOpenDoc_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
                MedDocCtrl.CreateDocument();        
        }

        /// <summary>
        /// 编辑/取消编辑 当前病历菜单命令响应函数
        /// </summary>
        private void mnuEditDoc_Click(object sender, EventArgs e)
        {
            // A missing control or active document makes the click do nothing, without even
            // changing the cursor.
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed) return;

            IDocumentForm document = MedDocCtrl.ActiveDocument;
            if (document == null || document.Document == null) return;

            // The wait cursor is set on the control for the length of the call, and it is reset at
            // the end.
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            // The action is chosen to match the text set in OnDropDownOpened: a signed document
            // starts a revision, and a document in either revision state cancels it. Any other
            // state makes no call, and only the cursor is reset.
            if (document.Document.DocState == DocumentState.AlreadySign)
            {
                MedDocCtrl.EditDocument();
            }
            else if (document.Document.DocState == DocumentState.NotSignEdit || document.Document.DocState == DocumentState.AlreadySignEdit)
            {
                MedDocCtrl.CancelEdit();
            }

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// 保存病历菜单命令响应函数
        /// </summary>
        private void mnuSaveDoc_Click(object sender, EventArgs e)
        {
            // The cursor is set before the control is checked. The argument true is passed to
            // SaveDocument as it stands.
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
                MedDocCtrl.SaveDocument(true);

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// 保存所有病历
        /// </summary>
        private void mnuSaveAll_Click(object sender, EventArgs e)
        {
            // Saves every open document through the control. This does not depend on an active
            // document, which is why the item is enabled before that check.
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
                MedDocCtrl.SaveAllDocuments();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// 显示/隐藏修改的痕迹菜单命令响应函数
        /// </summary>
        private void mnuShowTrace_Click(object sender, EventArgs e)
        {
            // Both the control and the active form are required before the trace state can be
            // toggled.
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed) return;
            IDocumentForm document = MedDocCtrl.ActiveDocument;
            if (document == null) return;

            // Control.Update repaints any regions already invalidated, such as the area under the
            // closing menu, before the toggle, which may take a while.
            MedDocCtrl.Update();
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            // The flag is flipped on the editor itself. The menu text and check mark are not
            // changed here; the next opening reads ShowTrace again and sets them.
            document.MedEditor.ShowTrace = !document.MedEditor.ShowTrace;

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// 将当前病历存为病历模板
        /// </summary>
        private void mnuSaveAsTemplet_Click(object sender, EventArgs e)
        {
            // Saving as a template is done entirely by the control.
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
                MedDocCtrl.SaveAsTemplet();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// 导出当前病历菜单命令响应函数
        /// </summary>
        private void mnuExportDoc_Click(object sender, EventArgs e)
        {
            // Export is carried out by the control's SaveAsDocument.
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
                MedDocCtrl.SaveAsDocument();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// 修改病历标题
        /// </summary>
        private void mnuEditDocTitle_Click(object sender, EventArgs e)
        {
            // Shows the control's form for changing the document title.
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
                MedDocCtrl.ShowModifyDocTitleForm();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// 刷新病人信息
        /// </summary>
        private void mnuRefreshPatInfo_Click(object sender, EventArgs e)
        {
            // The "refresh patient info" command calls the control's RefreshElementData.
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
                MedDocCtrl.RefreshElementData();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// 显示病历基本信息菜单命令响应函数
        /// </summary>
        private void mnuShowDocInfo_Click(object sender, EventArgs e)
        {
            // Shows the control's form with the document's basic information.
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
                MedDocCtrl.ShowDocInfoForm();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// 检查病历缺陷
        /// </summary>
        private void mnuCheckDocBugs_Click(object sender, EventArgs e)
        {

            // The control is only checked here. The work goes to the BugChecker singleton, called
            // with false, not to the control.
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            // The check runs only while the control is alive, even though the call does not use
            // the control.
            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
                BugChecker.Instance.CheckDocument(false);

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);

        }

        /// <summary>
        /// 取得第一次修订菜单命令响应函数
        /// </summary>
        private void mnuFirstVersion_Click(object sender, EventArgs e)
        {
            // Each of the four revision handlers differs only in the HistoryVersion value passed
            // to OpenHistoryVersion; this one passes First.
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
                MedDocCtrl.OpenHistoryVersion(HistoryVersion.First);

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// 取得上一次修订菜单命令响应函数
        /// </summary>
        private void mnuPrevVersion_Click(object sender, EventArgs e)
        {
            // Passes HistoryVersion.Pre for the revision before the one shown.
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
                MedDocCtrl.OpenHistoryVersion(HistoryVersion.Pre);

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// 取得下一次修订菜单命令响应函数
        /// </summary>
        private void mnuNextVersion_Click(object sender, EventArgs e)
        {
            // Passes HistoryVersion.Next for the revision after the one shown.
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
                MedDocCtrl.OpenHistoryVersion(HistoryVersion.Next);

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// 取得最新的修订菜单命令响应函数
        /// </summary>
        private void mnuLastVersion_Click(object sender, EventArgs e)
        {
            // Passes HistoryVersion.Last for the newest revision.
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
                MedDocCtrl.OpenHistoryVersion(HistoryVersion.Last);

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// 验证病历签名
        /// </summary>
        private void mnuVerifySign_Click(object sender, EventArgs e)
        {
            // Unlike the other handlers, this one does not check MedDocCtrl. It acts on whatever
            // GetActiveDocument returns.
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            // A null result skips verification, and the cursor is still reset.
            IDocumentForm doc = GetActiveDocument();
            if (doc != null)
                doc.VerifySignature();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);

        }

        /// <summary>
        /// 页面设置命令处理函数
        /// </summary>
        private void mnuPageSettings_Click(object sender, EventArgs e)
        {
            // Page settings are shown by the control.
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
                MedDocCtrl.ShowPageSettings();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);

        }

        /// <summary>
        /// 打印预览菜单命令响应函数
        /// </summary>
        private void mnuPrintPreview_Click(object sender, EventArgs e)
        {
            // The preview is produced by the control's PreviewDocument.
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
                MedDocCtrl.PreviewDocument();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// 打印当前病历菜单命令响应函数
        /// </summary>
        private void mnuPrintCurrDoc_Click(object sender, EventArgs e)
        {
            // Direct printing passes true to PrintDocument as it stands.
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
                MedDocCtrl.PrintDocument(true);

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// 打印所有病历菜单命令响应函数
        /// </summary>
        private void mnuPrintAllDoc_Click(object sender, EventArgs e)
        {
            // The "print all documents" item calls ShowCurrentVisitDocuments on the control.
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
                MedDocCtrl.ShowCurrentVisitDocuments();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// 删除当前病历菜单命令响应函数
        /// </summary>
        private void mnuDeleteDoc_Click(object sender, EventArgs e)
        {
            // Deletion of the current document is left wholly to the control.
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
                MedDocCtrl.DeleteDocument();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// 退出病历系统菜单命令响应函数
        /// </summary>
        private void mnuExitSys_Click(object sender, EventArgs e)
        {
            // Exiting closes the form that hosts the document control, not only the control
            // itself.
            try
            {
                // FindForm returns null when the control is not on a form, and in that case
                // nothing is closed. A null MedDocCtrl throws here and is caught below.
                Form form = this.MedDocCtrl.FindForm();
                if (form != null && !form.IsDisposed)
                    form.Close();
            }
            catch (Exception e1)
            {
                // Failures are logged under this method's name and not rethrown, so a failed close
                // leaves the menu usable.
                LogManager.Instance.WriteLog("FileMenu.mnuExitSys_Click", e1);
            }
        }
        #endregion

        #region 初始化菜单

        /// <summary>
        /// Called only once, through the guard in OnDropDownOpening. The method creates every item,
        /// adds them in display order with separators, nests the four revision items under
        /// mnuVersionScan, and wires each Click handler. The menu's order is exactly the AddRange
        /// order.
        /// </summary>
        private void InitializeComponent()
        {
            this.mnuOpenDoc = new JalleRix.MedDoc.Menus.MdsMenuItem();            
            this.mnuEditDoc = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuSaveDoc = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuSaveAll = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuSaveAsTemplet = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuExportDoc = new JalleRix.MedDoc.Menus.MdsMenuItem();                  
            this.mnuPageSettings = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuPrintPreview = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuPrintCurrDoc = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuPrintAllDoc = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuExitSys = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuShowTrace = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuVersionScan = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuFirstVersion = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuPrevVersion = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuNextVersion = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuLastVersion = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuDeleteDoc = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuShowDocInfo = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuEditDocTitle = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuRefreshPatInfo = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuCheckDocBugs = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuVerifySign = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.toolStripSeparator4 = new ToolStripSeparator();
            this.toolStripSeparator5 = new ToolStripSeparator();

            this.DropDownItems.AddRange(new ToolStripItem[]
            {
                this.mnuOpenDoc,this.mnuEditDoc,this.mnuSaveDoc,this.mnuSaveAll,this.toolStripSeparator1,
                this.mnuDeleteDoc,this.mnuExportDoc,this.mnuSaveAsTemplet,this.toolStripSeparator2,
                this.mnuEditDocTitle,this.mnuRefreshPatInfo,this.mnuShowDocInfo, this.mnuCheckDocBugs,
                this.toolStripSeparator5,
                this.mnuVerifySign,
                this.mnuShowTrace,this.mnuVersionScan,toolStripSeparator3,this.mnuPageSettings,this.mnuPrintPreview,
                this.mnuPrintCurrDoc,this.mnuPrintAllDoc,toolStripSeparator4,this.mnuExitSys
            });

            //新建/打开病历
            this.mnuOpenDoc.Name = "mnuOpenDoc";            
            this.mnuOpenDoc.Text = "新建/打开病历";
            this.mnuOpenDoc.Image = Properties.Resources.OpenDoc;
            this.mnuOpenDoc.Click += new EventHandler(this.mnuOpenDoc_Click);

            //编辑/取消编辑当前病历
            this.mnuEditDoc.Name = "mnuEditDoc";
            this.mnuEditDoc.Text = "修订当前病历";
            this.mnuEditDoc.Image = Properties.Resources.EditDoc;
            this.mnuEditDoc.Click += new EventHandler(this.mnuEditDoc_Click);

            //保留当前病历
            this.mnuSaveDoc.Name = "mnuSaveDoc";
            this.mnuSaveDoc.Text = "保存当前病历";
            this.mnuSaveDoc.Image = Properties.Resources.SaveDoc;
            this.mnuSaveDoc.Click += new EventHandler(this.mnuSaveDoc_Click);

            //保留所有病历
            this.mnuSaveAll.Name = "mnuSaveDoc";
            this.mnuSaveAll.Text = "保存所有病历";
            this.mnuSaveAll.Image = Properties.Resources.SaveAll;
            this.mnuSaveAll.Click += new EventHandler(this.mnuSaveAll_Click);

            //存为病历模板
            this.mnuSaveAsTemplet.Name = "mnuSaveAsTemplet";
            this.mnuSaveAsTemplet.Text = "存为病历模板";
            this.mnuSaveAsTemplet.Image = Properties.Resources.SaveAsTemplate;
            this.mnuSaveAsTemplet.Click += new EventHandler(this.mnuSaveAsTemplet_Click);

            //导出当前病历
            this.mnuExportDoc.Name = "mnuExportDoc";
            this.mnuExportDoc.Text = "导出当前病历";            
            this.mnuExportDoc.Click += new EventHandler(this.mnuExportDoc_Click);
                        
            //删除当前病历
            this.mnuDeleteDoc.Name = "mnuDeleteDoc";
            this.mnuDeleteDoc.Text = "删除当前病历";
            this.mnuDeleteDoc.Image = Properties.Resources.Cancel;
            this.mnuDeleteDoc.Click += new EventHandler(this.mnuDeleteDoc_Click);            

            //追溯修改痕迹
            this.mnuVersionScan.DropDownItems.AddRange(new ToolStripItem[]
            {
                this.mnuFirstVersion,
                this.mnuPrevVersion,
                this.mnuNextVersion,
                this.mnuLastVersion
            });
            this.mnuVersionScan.Name = "mnuVersionScan";
            this.mnuVersionScan.Text = "追溯修订历史";

            this.mnuFirstVersion.Name = "mnuFirstVersion";
            this.mnuFirstVersion.Text = "第一次修订";
            this.mnuFirstVersion.Click += new EventHandler(this.mnuFirstVersion_Click);

            this.mnuPrevVersion.Name = "mnuExportDoc";
            this.mnuPrevVersion.Text = "前一次修订";
            this.mnuPrevVersion.Click += new EventHandler(this.mnuPrevVersion_Click);

            this.mnuNextVersion.Name = "mnuNextVersion";
            this.mnuNextVersion.Text = "下一次修订";
            this.mnuNextVersion.Click += new EventHandler(this.mnuNextVersion_Click);

            this.mnuLastVersion.Name = "mnuLastVersion";
            this.mnuLastVersion.Text = "最新的修订";
            this.mnuLastVersion.Click += new EventHandler(this.mnuLastVersion_Click);

            //显示/隐藏修订痕迹
            this.mnuShowTrace.Name = "mnuSaveDoc";            
            this.mnuShowTrace.Text = "显示修订痕迹";
            this.mnuShowTrace.Image = Properties.Resources.ShowRevise;            
            this.mnuShowTrace.Click += new EventHandler(this.mnuShowTrace_Click);

            //修改病历标题
            this.mnuEditDocTitle.Name = "mnuEditDocTitle";
            this.mnuEditDocTitle.Text = "修改病历标题";
            this.mnuEditDocTitle.Image = Properties.Resources.ModifyTitle;
            this.mnuEditDocTitle.Click += new EventHandler(this.mnuEditDocTitle_Click);

            //刷新病人信息
            this.mnuRefreshPatInfo.Name = "mnuRefreshPatInfo";
            this.mnuRefreshPatInfo.Text = "刷新病人信息";
            this.mnuRefreshPatInfo.Image = Properties.Resources.ModifyPatInfo;
            this.mnuRefreshPatInfo.Click += new EventHandler(this.mnuRefreshPatInfo_Click);

            //病历基本资料
            this.mnuShowDocInfo.Name = "mnuShowDocInfo";            
            this.mnuShowDocInfo.Text = "病历基本信息";
            this.mnuShowDocInfo.Image = Properties.Resources.DocInfo;            
            this.mnuShowDocInfo.Click += new EventHandler(this.mnuShowDocInfo_Click);

            //检查病历缺陷
            this.mnuCheckDocBugs.Name = "mnuCheckDocBugs";
            this.mnuCheckDocBugs.Text = "检查病历缺陷";
            this.mnuCheckDocBugs.Image = Properties.Resources.DocBugs;
            this.mnuCheckDocBugs.Click += new EventHandler(this.mnuCheckDocBugs_Click);
            
            //验证病历签名
            this.mnuVerifySign.Name = "mnuVerifySign";
            this.mnuVerifySign.Text = "验证病历签名";
            this.mnuVerifySign.Image = Properties.Resources.VitalSigns;
            this.mnuVerifySign.Click += new EventHandler(this.mnuVerifySign_Click);

            //页面设置
            this.mnuPageSettings.Name = "mnuPageSettings";            
            this.mnuPageSettings.Text = "页面设置";
            this.mnuPageSettings.Image = Properties.Resources.PageSetting;            
            this.mnuPageSettings.Click += new EventHandler(this.mnuPageSettings_Click);

            //打印预览
            this.mnuPrintPreview.Name = "mnuPrintPreview";
            this.mnuPrintPreview.Text = "打印预览";
            this.mnuPrintPreview.Image = Properties.Resources.PrintPreview;
            this.mnuPrintPreview.Click += new EventHandler(this.mnuPrintPreview_Click);

            //打印当前病历
            this.mnuPrintCurrDoc.Name = "mnuPrintCurrDoc";
            this.mnuPrintCurrDoc.Text = "直接打印";
            this.mnuPrintCurrDoc.Image = Properties.Resources.PrintDoc;
            this.mnuPrintCurrDoc.Click += new EventHandler(this.mnuPrintCurrDoc_Click);

            //打印所有病历
            this.mnuPrintAllDoc.Name = "mnuPrintAllDoc";
            this.mnuPrintAllDoc.Text = "打印所有病历";
            this.mnuPrintAllDoc.Click += new EventHandler(this.mnuPrintAllDoc_Click);
            this.mnuPrintAllDoc.Image = Properties.Resources.CombinDoc;

            //退出系统
            this.mnuExitSys.Name = "mnuExitSys";
            this.mnuExitSys.Text = "关闭病历文档系统";
            this.mnuExitSys.Click += new EventHandler(this.mnuExitSys_Click);
        }

        #endregion

        #region 声明

        /// <summary>
        /// The separators split the menu into groups. toolStripSeparator4 sits just above the exit
        /// item and follows its visibility.
        /// </summary>
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;

        #endregion

        #region 构造函数
        /// <summary>
        /// Only the top-level name and text are set here. The child items are not created until the
        /// first time the drop-down opens.
        /// </summary>
        public FileMenu()
        {
            this.Name = "menuDoc";
            // The ampersand makes F the access key for this menu.
            this.Text = "文档(&F)";
        }
        #endregion
    }
}
