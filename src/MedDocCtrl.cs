/*
 * Hosts a docking medical-record editor as a WinForms control. It builds the top and bottom tool
 * panels and the dock panel, keeps one lazily created instance of each tool window, and routes
 * document commands (create, open, combine, edit, save, print, delete, archive) to the active
 * IDocumentForm. Before acting, those commands validate the user, patient and visit stored in
 * SystemParam.Instance and read its UserRight flags, so SetSysBaseInfo has to succeed first.
 * Commands return 0 for success, 1 for failure and 2 for cancel or not found, and tell the user
 * about problems through message boxes. Host code learns of results through the public Doc*
 * events, which are raised through On* methods that log and swallow handler exceptions.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using JalleRix.DataLayer;
using JalleRix.CtrlsLib.SmartInput;
using JalleRix.MedDoc.Controls;
using JalleRix.MedDoc.Utility;
using JalleRix.MedDoc.Document;
using JalleRix.MedDoc.DockForms;
using JalleRix.MedDoc.Menus;
using JalleRix.DataLayer;
using JalleRix.Common;
using static JalleRix.Common.GlobalMethods;
using JalleRix.MedDoc.SysCache;
using JalleRix.SmallTemplet;
using DockSuite = WeifenLuo.WinFormsUI.Docking;
using GlobalMethods = JalleRix.Common.GlobalMethods;
using NativeMethods = JalleRix.Common.NativeMethods;
using UserInfo = JalleRix.DataLayer.UserInfo;

namespace JalleRix.MedDoc
{
    /// <summary>
    /// Editor host control. It owns the three child panels, one field per tool window and the
    /// full-screen and exit-menu flags. Most tool windows and all the helpers initialized in
    /// SetSysBaseInfo receive this instance so they can call back into its commands. Session data
    /// is not kept here but in SystemParam.Instance, which the checks in this class read on every
    /// command.
    /// </summary>
    public class MedDocCtrl : Control
    {
        #region 子窗体定义

        ///<summary>
        ///起始页面
        ///</summary>
        private StartPageForm m_StartPageForm;
        /// <summary>
        ///创建新文档窗体
        /// </summary>
        private CreateNewDocForm m_CreateNewDocForm;
        /// <summary>
        ///文档列表窗体
        /// </summary>
        private DocumentListForm m_DocumentListForm;
        /// <summary>
        ///结构视图窗体
        /// </summary>
        private StructureViewForm m_StructViewForm;
        /// <summary>
        ///查找替换窗体
        /// </summary>
        private FindReplaceForm m_FindReplaceForm;
        /// <summary>
        ///文档属性窗体
        /// </summary>
        private DocumentInfoForm m_DocumentInfoForm;
        /// <summary>
        ///日期时间窗体
        /// </summary>
        private DateTimeForm m_DateTimeForm;
        /// <summary>
        ///特殊字符窗体
        /// </summary>
        private SpecialCharForm m_SpecialCharForm;
        /// <summary>
        ///医学术语窗体
        /// </summary>
        private MedicalTermForm m_MedicalTermForm;
        /// <summary>
        ///疾病编码窗体
        /// </summary>
        private IcdQueryForm m_IcdQueryForm;
        /// <summary>
        ///参考文档窗体
        /// </summary>
        private RefDocumentForm m_RefDocumentForm;
        /// <summary>
        ///剪贴板正体
        /// </summary>
        private ClipboardForm m_ClipboardForm;
        /// <summary>
        ///检验结果导入窗体
        /// </summary>
        private ImportTestForm m_ImportTestForm;
        /// <summary>
        ///处方导入窗体
        /// </summary>
        private ImportRxForm m_ImportRxForm;
        /// <summary>
        ///医嘱导入窗体
        /// </summary>
        private ImportOrderForm m_ImportOrderForm;
        /// <summary>
        ///检查结果导入窗体
        /// </summary>
        private ImportExamForm m_ImportExamForm;
        /// <summary>
        ///生命体征导入窗体
        /// </summary>
        private ImportVitalForm m_ImportVitalForm;
        /// <summary>
        /// 小病历模板窗体
        /// </summary>
        private SmallTempletForm m_SmallTempletForm;

        #endregion

        /// <summary>
        ///上工具面板对象引用
        /// </summary>
        private ToolPanelTop toolPanelTop;
        /// <summary>
        ///下工具面板对象引用
        /// </summary>
        private ToolPanelBottom toolPanelBottom;
        /// <summary>
        ///Dock布局面板对象引用
        /// </summary>
        private DockPanelSuite dockPanel;

        /// <summary>
        ///菜单对象引用
        /// </summary>
        private PopupMenu popupMenu;
        /// <summary>
        /// 全屏编辑标志
        /// </summary>
        private bool m_bIsFullScreen = false;
        /// <summary>
        /// 是否显示退出编辑器菜单项
        /// </summary>
        private bool m_bAllowExitMedDoc = true;

        /// <summary>
        /// Signature for DocSaved: the sender is this control and DocSavedEventArgs carries the
        /// save details. OnDocSaved raises it after pumping pending window messages, and it catches
        /// anything a handler throws.
        /// </summary>
        public delegate void DocSavedHandler(object sender, DocSavedEventArgs e);
        /// <summary>
        ///新建的文档被保存完成后触发
        /// </summary>
        [Description("新建的文档被保存完成后触发")]
        public event DocSavedHandler DocSaved;

        /// <summary>
        /// Signature for DocUpdated, the counterpart of DocSaved for documents that already existed
        /// before the save. It is raised through OnDocUpdated, which also pumps pending window
        /// messages before invoking handlers.
        /// </summary>
        public delegate void DocUpdatedHandler(object sender, DocUpdatedEventArgs e);
        /// <summary>
        ///已存在的文档被保存完成后触发
        /// </summary>
        [Description("已存在的文档被保存完成后触发")]
        public event DocUpdatedHandler DocUpdated;

        /// <summary>
        /// Signature for DocCanceled. OnDocCanceled invokes handlers directly, without pumping
        /// window messages first, and logs any exception a handler throws.
        /// </summary>
        public delegate void DocCanceledHandler(object sender, DocCanceledEventArgs e);
        /// <summary>
        ///文档被作废完成后触发
        /// </summary>
        [Description("文档被作废完成后触发")]
        public event DocCanceledHandler DocCanceled;

        /// <summary>
        /// Signature for DocOpened. This class raises it after creating a document, restoring a
        /// cached draft, opening a stored record and building a combined view, passing the document
        /// ID, type ID and title each time.
        /// </summary>
        public delegate void DocOpenedHandler(object sender, DocOpenedEventArgs e);
        /// <summary>
        ///文档被打开完成后触发
        /// </summary>
        [Description("文档被打开完成后触发")]
        public event DocOpenedHandler DocOpened;

        /// <summary>
        /// Signature for DocClosed. CloseDocument raises it after a form has been closed, with the
        /// ID, type ID and title captured before the form's own CloseDocument ran.
        /// </summary>
        public delegate void DocClosedHandler(object sender, DocClosedEventArgs e);
        /// <summary>
        ///文档被关闭完成后触发
        /// </summary>
        [Description("文档被关闭完成后触发")]
        public event DocClosedHandler DocClosed;

        /// <summary>
        ///用户病人就诊等系统基本信息改变时触发
        /// </summary>
        [Description("用户病人就诊等系统基本信息改变时触发")]
        internal event EventHandler SysInfoChanged;
        /// <summary>
        ///当前文档状态改变时触发
        /// </summary>
        [Description("当前文档状态改变时触发")]
        internal event EventHandler DocStateChanged;
        /// <summary>
        ///当前活动文档切换时触发
        /// </summary>
        [Description("当前活动文档切换时触发")]
        public event EventHandler ActiveDocumentChanged;
        /// <summary>
        ///当活动的DockPanel子窗口改变活动状态时触发
        /// </summary>
        [Description("当活动的DockPanel子窗口改变活动状态时触发")]
        internal event EventHandler ActiveContentChanged;

        /// <summary>
        /// Signature for UserTempletSaved, raised through OnUserTempletSaved when a user-defined
        /// template has been stored; exceptions from handlers are logged and swallowed.
        /// </summary>
        public delegate void UserTempletSavedEventHandler(object sender, UserTempletSavedEventArgs e);
        /// <summary>
        ///当用户保存了一个自定义文档模板后触发
        /// </summary>
        [Description("当用户保存了一个自定义文档模板后触发")]
        internal event UserTempletSavedEventHandler UserTempletSaved;

        /// <summary>
        /// Signature for DocTitleModified. ShowModifyDocTitleForm raises it with the document ID
        /// and the title as it reads after ModifyDocumentTitle.
        /// </summary>
        public delegate void DocTitleModifiedEventHandler(object sender, DocTitleModifiedEventArgs e);
        /// <summary>
        ///当病历标题被修改后触发
        /// </summary>
        [Description("当病历标题被修改后触发")]
        internal event DocTitleModifiedEventHandler DocTitleModified;

        /// <summary>
        /// Signature for FullScreenButtonClick. It is raised on every assignment to IsFullScreen,
        /// and the event arguments carry the newly assigned value.
        /// </summary>
        public delegate void FullScreenButtonClickEventHandler(object sender, FullScreenButtonClickEventArgs e);
        /// <summary>
        ///当用户单击了全屏菜单项后触发
        /// </summary>
        [Description("当用户单击了全屏菜单项后触发")]
        public event FullScreenButtonClickEventHandler FullScreenButtonClick;

        /// <summary>
        ///MedDocCtrl初始化
        /// </summary>
        public MedDocCtrl()
        {
            // Layout is suspended while the three child panels are created, linked back to this
            // control and added, so the three Add calls do not each trigger a layout pass.
            SuspendLayout();

            this.toolPanelTop = new ToolPanelTop();
            this.toolPanelBottom = new ToolPanelBottom();
            this.dockPanel = new DockPanelSuite();
            // Each panel gets a back-reference to this control before it is added, so every panel
            // can reach the editor's commands and state from the moment it exists.
            this.dockPanel.MedDocCtrl = this;
            this.toolPanelTop.MedDocCtrl = this;
            this.toolPanelBottom.MedDocCtrl = this;

            // 400 by 300 pixels is both the initial size and the floor, so a host cannot shrink
            // the control below it.
            this.Size = new Size(400, 300);
            this.MinimumSize = new Size(400, 300);
            Controls.Add(dockPanel);
            Controls.Add(toolPanelTop);
            Controls.Add(toolPanelBottom);

            // ResumeLayout(false) lifts the suspension without forcing an immediate layout pass;
            // pending layout happens on the next layout request.
            ResumeLayout(false);
        }

        /// <summary>
        ///保持停靠布局
        /// </summary>
        public void SaveUILayout()
        {
            // Calls made after the dock panel has been disposed are ignored, and nothing is
            // written then.
            if ((this.dockPanel != null) && (!this.dockPanel.IsDisposed))
            {
                this.dockPanel.SaveUILayout();
            }
        }

        /// <summary>
        ///释放内存
        /// </summary>
        ///<param name="disposing">True表示释放对象内存,False表示只是释放非托管资源</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Process-wide helpers are disposed together with the control, and the three
                // session objects are cleared, so a control created later starts without a user,
                // patient or visit.
                SmartInputTip.Instance.Dispose();
                CopyHelper.Instance.Dispose();
                DocumentCache.Instance.Dispose();
                SysTimeHelper.Instance.Dispose();
                LogManager.Instance.Dispose();

                // Clearing UserInfo also makes the next SetSysBaseInfo call count as the first one
                // (bFirst), which reloads the dock layout, initializes the helpers again and
                // restarts the timed document cache.
                SystemParam.Instance.PatientInfo = null;
                SystemParam.Instance.UserInfo = null;
                SystemParam.Instance.VisitInfo = null;

                // Each child panel is disposed only when it still exists and has not been disposed
                // already.
                if ((this.dockPanel != null) && (!this.dockPanel.IsDisposed))
                {
                    this.dockPanel.Dispose();
                }
                if ((this.toolPanelTop != null) && (!this.toolPanelTop.IsDisposed))
                {
                    this.toolPanelTop.Dispose();
                }
                if ((this.toolPanelBottom != null) && (!this.toolPanelBottom.IsDisposed))
                {
                    this.toolPanelBottom.Dispose();
                }
            }

            // The base Control disposal is chained whether or not disposing is true.
            base.Dispose(disposing);
        }

        /// <summary>
        ///根据容器配置字符串获取容器对象(由DockPanel回调使用)
        /// </summary>
        /// <param name="szPersistString">容器配置字符串</param>
        /// <returns>容器对象</returns>
        internal DockSuite.IDockContent GetContentFromPersistString(string szPersistString)
        {
            // Each branch compares the saved string with the full type name from Type.ToString(),
            // reuses the cached form while it is alive and otherwise creates a new one, so
            // restoring a layout and later Show* calls share the same instance. Example: a persist
            // string equal to typeof(FindReplaceForm).ToString() yields m_FindReplaceForm, created
            // on first use and kept in the field afterwards.
            if (szPersistString == typeof(FindReplaceForm).ToString())
            {
                if ((m_FindReplaceForm == null) || (m_FindReplaceForm.IsDisposed))
                {
                    m_FindReplaceForm = new FindReplaceForm(this);
                }
                return m_FindReplaceForm;
            }
            else if (szPersistString == typeof(ImportTestForm).ToString())
            {
                if ((m_ImportTestForm == null) || (m_ImportTestForm.IsDisposed))
                {
                    m_ImportTestForm = new ImportTestForm(this);
                }
                return m_ImportTestForm;
            }
            else if (szPersistString == typeof(ImportRxForm).ToString())
            {
                if ((m_ImportRxForm == null) || (m_ImportRxForm.IsDisposed))
                {
                    m_ImportRxForm = new ImportRxForm(this);
                }
                return m_ImportRxForm;
            }
            else if (szPersistString == typeof(ImportOrderForm).ToString())
            {
                if ((m_ImportOrderForm == null) || (m_ImportOrderForm.IsDisposed))
                {
                    m_ImportOrderForm = new ImportOrderForm(this);
                }
                return m_ImportOrderForm;
            }
            else if (szPersistString == typeof(ImportExamForm).ToString())
            {
                if ((m_ImportExamForm == null) || (m_ImportExamForm.IsDisposed))
                {
                    m_ImportExamForm = new ImportExamForm(this);
                }
                return m_ImportExamForm;
            }
            else if (szPersistString == typeof(ImportVitalForm).ToString())
            {
                if ((m_ImportVitalForm == null) || (m_ImportVitalForm.IsDisposed))
                {
                    m_ImportVitalForm = new ImportVitalForm(this);
                }
                return m_ImportVitalForm;
            }
            else if (szPersistString == typeof(CreateNewDocForm).ToString())
            {
                if ((m_CreateNewDocForm == null) || (m_CreateNewDocForm.IsDisposed))
                {
                    m_CreateNewDocForm = new CreateNewDocForm(this);
                }
                return m_CreateNewDocForm;
            }
            else if (szPersistString == typeof(DocumentListForm).ToString())
            {
                if ((m_DocumentListForm == null) || (m_DocumentListForm.IsDisposed))
                {
                    m_DocumentListForm = new DocumentListForm(this);
                }
                return m_DocumentListForm;
            }
            else if (szPersistString == typeof(ClipboardForm).ToString())
            {
                if ((m_ClipboardForm == null) || (m_ClipboardForm.IsDisposed))
                {
                    m_ClipboardForm = new ClipboardForm(this);
                }
                return m_ClipboardForm;
            }
            else if (szPersistString == typeof(StructureViewForm).ToString())
            {
                if ((m_StructViewForm == null) || (m_StructViewForm.IsDisposed))
                {
                    m_StructViewForm = new StructureViewForm(this);
                }
                return m_StructViewForm;
            }
            // Any other persist string, including those of the start page, document info,
            // date-time, special-character, medical-term, ICD, reference-document and
            // small-template windows, yields null, telling the layout loader there is no content
            // for that entry.
            return null;
        }

        /// <summary>
        ///获取控件背景色(控件背景色的设置已取消)
        /// </summary>
        [Description("获取控件背景色(控件背景色的设置已取消)")]
        [Browsable(false)]
        public new Color BackColor
        {
            // Only a getter is declared, which hides Control.BackColor's setter from code holding
            // a MedDocCtrl reference; code holding a plain Control reference still reaches the
            // base property, and the value shown is always the base one.
            get { return base.BackColor; }
        }

        /// <summary>
        ///获取或配置编辑器皮肤颜色
        /// </summary>
        [Description("获取或配置编辑器皮肤颜色")]
        [DefaultValue(typeof(SystemSkin), "null")]
        public SystemSkin Skin
        {
            // The skin is stored in SystemParam.Instance, not in this control, so setting it here
            // changes what every other reader of SystemParam sees.
            get { return SystemParam.Instance.Skin; }
            set { SystemParam.Instance.Skin = value; }
        }
        /// <summary>
        ///获取或设置菜单条的可见性
        /// </summary>
        [Description("获取或设置菜单条的可见性")]
        [DefaultValue(true)]
        public bool MenuStripVisble
        {
            // These visibility properties store nothing themselves and forward straight to the
            // tool panels; the top panel owns the menu, function, edit and table strips and the
            // bottom panel owns only the character strip.
            get { return this.toolPanelTop.MenuStripVisble; }
            set { this.toolPanelTop.MenuStripVisble = value; }
        }
        /// <summary>
        ///获取或设置功能工具条的可见性
        /// </summary>
        [Description("获取或设置功能工具条的可见性")]
        [DefaultValue(true)]
        public bool FuncToolStripVisble
        {
            get { return this.toolPanelTop.FuncToolStripVisble; }
            set { this.toolPanelTop.FuncToolStripVisble = value; }
        }
        /// <summary>
        ///获取或设置编辑工具条的可见性
        /// </summary>
        [Description("获取或设置编辑工具条的可见性")]
        [DefaultValue(true)]
        public bool EditToolStripVisble
        {
            get { return this.toolPanelTop.EditToolStripVisble; }
            set { this.toolPanelTop.EditToolStripVisble = value; }
        }
        /// <summary>
        ///获取或设置表格工具条的可见性
        /// </summary>
        [Description("获取或设置表格工具条的可见性")]
        [DefaultValue(true)]
        public bool TableToolStripVisble
        {
            get { return this.toolPanelTop.TableToolStripVisble; }
            set { this.toolPanelTop.TableToolStripVisble = value; }
        }
        /// <summary>
        ///获取或设置字符工具条的可见性
        /// </summary>
        [Description("获取或设置字符工具条的可见性")]
        [DefaultValue(true)]
        public bool CharToolStripVisble
        {
            get { return this.toolPanelBottom.CharToolStripVisble; }
            set { this.toolPanelBottom.CharToolStripVisble = value; }
        }

        /// <summary>
        /// 获取或设置是否显示退出编辑器菜单项
        /// </summary>
        [Description("获取或设置是否显示退出编辑器菜单项")]
        [DefaultValue(true)]
        public bool AllowExitMedDoc
        {
            // The flag is only stored in this class; whatever builds the exit menu item has to
            // read AllowExitMedDoc to honour it.
            get { return this.m_bAllowExitMedDoc; }
            set { this.m_bAllowExitMedDoc = value; }
        }
        /// <summary>
        /// 获取或设置是否显示全屏按钮
        /// </summary>
        [Description("获取或设置是否显示全屏按钮")]
        [DefaultValue(true)]
        public bool FullScreenButtonVisible
        {
            // Forwarded to the top panel, which owns the full-screen button; IsFullScreen and the
            // FullScreenButtonClick event are handled separately in this class.
            get { return this.toolPanelTop.FullScreenButtonVisible; }
            set { this.toolPanelTop.FullScreenButtonVisible = value; }
        }
        /// <summary>
        ///获取工具菜单对象引用
        /// </summary>
        [Browsable(false)]
        internal PopupMenu DocumentContextMenu
        {
            get
            {
                // The context menu is built on first access and then reused for the rest of the
                // control's lifetime.
                if (this.popupMenu == null)
                {
                    this.popupMenu = new PopupMenu(this);
                }
                return this.popupMenu;
            }
        }
        /// <summary>
        ///获取所有打开的文档集合
        /// </summary>
        [Browsable(false)]
        internal DockSuite.IDockContent[] Documents
        {
            // Unlike dockPanel.Documents, this returns an array; CloseAllDocuments captures it
            // once and uses it for both its check pass and its close pass.
            get { return this.dockPanel.DocumentsToArray(); }
        }
        /// <summary>
        ///获取当前活动的文档对象引用
        /// </summary>
        [Browsable(false)]
        internal IDocumentForm ActiveDocument
        {
            get
            {
                // Tool windows that are active as documents fail the cast and give null, as does a
                // disposed document form; callers therefore only need to test for null.
                IDocumentForm document = this.dockPanel.ActiveDocument as IDocumentForm;
                if ((document == null) || (document.IsDisposed))
                {
                    return null;
                }
                return document;
            }
        }
        /// <summary>
        /// 获取剪贴板窗口
        /// </summary>
        [Browsable(false)]
        internal ClipboardForm ClipboardForm
        {
            // The setter lets the clipboard window be replaced or cleared from outside;
            // ShowClipboardForm creates a new one whenever the field is null or disposed.
            get { return this.m_ClipboardForm; }
            set { this.m_ClipboardForm = value; }
        }
        /// <summary>
        ///获取当前活动的文档信息
        /// </summary>
        [Browsable(false)]
        public DocumentInfo ActiveDocumentInfo
        {
            get
            {
                // Returns the DocumentInfo of the active document form, or null when no live
                // document form is active. The form's Document can itself be null, so a non-null
                // form does not guarantee a non-null result.
                IDocumentForm doc = this.ActiveDocument;
                if (doc != null)
                {
                    return doc.Document;
                }
                return null;
            }
        }

        /// <summary>
        /// 获取或设置当前是否是全屏编辑的
        /// </summary>
        [Description("获取或设置当前是否是全屏编辑的")]
        [DefaultValue(false)]
        public bool IsFullScreen
        {
            get { return this.m_bIsFullScreen; }
            set { 
                // The field is set before the event is raised, so handlers read the new value
                // through IsFullScreen. The event fires on every assignment, including one that
                // repeats the current value.
                this.m_bIsFullScreen = value;
                this.OnFullScreenButtonClick(new FullScreenButtonClickEventArgs(value));            
            }
        }

        #region 事件引发方法

        /// <summary>
        ///引发DocSaved事件
        /// </summary>
        /// <param name="e">事件参数</param>
        internal virtual void OnDocSaved(DocSavedEventArgs e)
        {
            // With no subscriber the method returns at once, so neither message pumping nor
            // logging happens.
            if (this.DocSaved == null)
            {
                return;
            }
            try
            {
                // Application.DoEvents processes pending window messages, such as repaints from
                // the save, before the host handler runs; queued user input is processed too, so
                // editor commands can run before the handler does.
                Application.DoEvents();
                this.DocSaved.Invoke(this, e);
            }
            catch (Exception exp)
            {
                // Any exception thrown by a host handler is logged and swallowed, so a failing
                // subscriber does not propagate back into the save path that raised the event.
                LogManager.Instance.WriteLog("MedDocCtrl.OnDocSaved", exp);
            }
        }

        /// <summary>
        ///引发DocUpdated事件
        /// </summary>
        /// <param name="e">事件参数</param>
        internal virtual void OnDocUpdated(DocUpdatedEventArgs e)
        {
            if (this.DocUpdated == null)
            {
                return;
            }
            try
            {
                Application.DoEvents();
                // Same pumping and logging as OnDocSaved, for documents that existed before the
                // save.
                this.DocUpdated.Invoke(this, e);
            }
            catch (Exception exp)
            {
                LogManager.Instance.WriteLog("MedDocCtrl.OnDocUpdated", exp);
            }
        }

        /// <summary>
        ///引发DocCanceled事件
        /// </summary>
        /// <param name="e">事件参数</param>
        internal virtual void OnDocCanceled(DocCanceledEventArgs e)
        {
            if (this.DocCanceled == null)
            {
                return;
            }
            try
            {
                // Unlike the saved, updated and opened events, no message pumping happens before
                // these handlers run.
                this.DocCanceled.Invoke(this, e);
            }
            catch (Exception exp)
            {
                LogManager.Instance.WriteLog("MedDocCtrl.OnDocCanceled", exp);
            }
        }

        /// <summary>
        ///引发DocOpened事件
        /// </summary>
        /// <param name="e">事件参数</param>
        internal virtual void OnDocOpened(DocOpenedEventArgs e)
        {
            if (this.DocOpened == null)
            {
                return;
            }
            try
            {
                // Pending messages are pumped so the newly docked document window can paint before
                // handlers run.
                Application.DoEvents();
                this.DocOpened.Invoke(this, e);
            }
            catch (Exception exp)
            {
                LogManager.Instance.WriteLog("MedDocCtrl.OnDocOpened", exp);
            }
        }

        /// <summary>
        ///引发DocClosed事件
        /// </summary>
        /// <param name="e">事件参数</param>
        internal virtual void OnDocClosed(DocClosedEventArgs e)
        {
            if (this.DocClosed == null)
            {
                return;
            }
            try
            {
                // Raised from CloseDocument after the window has been closed or kept, and before
                // DocStateChanged.
                this.DocClosed.Invoke(this, e);
            }
            catch (Exception exp)
            {
                LogManager.Instance.WriteLog("MedDocCtrl.OnDocClosed", exp);
            }
        }

        /// <summary>
        ///引发SysInfoChanged事件
        /// </summary>
        /// <param name="e">事件参数</param>
        internal virtual void OnSysInfoChanged(EventArgs e)
        {
            if (this.SysInfoChanged == null)
            {
                return;
            }
            try
            {
                // Raised by SetSysBaseInfo after the patient and visit have been stored, so
                // handlers reading SystemParam.Instance see the new session.
                this.SysInfoChanged(this, e);
            }
            catch (Exception exp)
            {
                LogManager.Instance.WriteLog("MedDocCtrl.OnSysInfoChanged", exp);
            }
        }

        /// <summary>
        ///引发DocStateChanged事件
        /// </summary>
        /// <param name="e">事件参数</param>
        internal virtual void OnDocStateChanged(EventArgs e)
        {
            if (this.DocStateChanged == null)
            {
                return;
            }
            try
            {
                // Raised after a document closes, after a combined view is rebuilt and after
                // CancelEdit on a combined document.
                this.DocStateChanged(this, e);
            }
            catch (Exception exp)
            {
                LogManager.Instance.WriteLog("MedDocCtrl.OnDocStateChanged", exp);
            }
        }

        /// <summary>
        ///引发ActiveDocumentChanged事件
        /// </summary>
        /// <param name="e">事件参数</param>
        internal virtual void OnActiveDocumentChanged(EventArgs e)
        {
            if (this.ActiveDocumentChanged == null)
            {
                return;
            }
            try
            {
                // Handlers run before the smart-input tip is moved to the new editor below.
                this.ActiveDocumentChanged(this, e);
            }
            catch (Exception exp)
            {
                LogManager.Instance.WriteLog("MedDocCtrl.OnActiveDocumentChanged", exp);
            }
            // Because of the early return at the top of this method, the smart-input updates below
            // run only while ActiveDocumentChanged has at least one subscriber. When the
            // SmartInputTip.Enabled config key is false, which is also its default here, the
            // system dictionary is switched off.
            if (!SystemConfig.GetConfigData("SmartInputTip.Enabled", false))
            {//智能输入功能没被启用
                SmartInputTip.Instance.DictsHandler.SystemDictEnabled = false;
            }
            // The smart-input tip follows the active document, but only when its editor implements
            // ITextEditor; otherwise the tip keeps pointing at the editor it had before.
            IDocumentForm doc = this.ActiveDocument;
            if ((doc != null) && (doc.MedEditor is ITextEditor))
            {
                SmartInputTip.Instance.TextEditor = doc.MedEditor as ITextEditor;
            }
        }

        /// <summary>
        ///引发ActiveContentChanged事件
        /// </summary>
        /// <param name="e">事件参数</param>
        internal virtual void OnActiveContentChanged(EventArgs e)
        {
            if (this.ActiveContentChanged == null)
            {
                return;
            }
            try
            {
                // Raised when the active dock content changes, whether it is a document or a tool
                // window.
                this.ActiveContentChanged(this, e);
            }
            catch (Exception exp)
            {
                LogManager.Instance.WriteLog("MedDocCtrl.OnActiveContentChanged", exp);
            }
        }

        /// <summary>
        ///引发UserTempletSaved事件
        /// </summary>
        /// <param name="e">事件参数</param>
        internal virtual void OnUserTempletSaved(UserTempletSavedEventArgs e)
        {
            if (this.UserTempletSaved == null)
            {
                return;
            }
            try
            {
                // Handlers receive the template details; failures are logged under this method's
                // name.
                this.UserTempletSaved(this, e);
            }
            catch (Exception exp)
            {
                LogManager.Instance.WriteLog("MedDocCtrl.OnUserTempletSaved", exp);
            }
        }

        /// <summary>
        ///引发DocTitleModified事件
        /// </summary>
        /// <param name="e">事件参数</param>
        internal virtual void OnDocTitleModified(DocTitleModifiedEventArgs e)
        {
            if (this.DocTitleModified == null)
            {
                return;
            }
            try
            {
                // Handlers receive the document ID and the new title; failures are logged.
                this.DocTitleModified(this, e);
            }
            catch (Exception exp)
            {
                LogManager.Instance.WriteLog("MedDocCtrl.OnDocTitleEdited", exp);
            }
        }

        /// <summary>
        ///引发FullScreenButtonClick事件
        /// </summary>
        /// <param name="e">事件参数</param>
        protected virtual void OnFullScreenButtonClick(FullScreenButtonClickEventArgs e)
        {
            if (this.FullScreenButtonClick == null)
            {
                return;
            }
            try
            {
                // The wait cursor covers the host handler's run, which typically rearranges the
                // host window.
                Common.GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
                this.FullScreenButtonClick(this, e);
                Common.GlobalMethods.UI.SetCursor(this, Cursors.Default);
            }
            catch (Exception exp)
            {
                LogManager.Instance.WriteLog("MedDocCtrl.OnFullScreenButtonClick", exp);
            }
        }

        #endregion

        #region 对外公开可用方法成员

        /// <summary>
        ///设置系统基本信息
        /// </summary>
        /// <param name="userInfo">操作用户信息</param>
        /// <param name="patientInfo">病人信息</param>
        /// <param name="visitInfo">就诊信息</param>
        /// <returns>0成功,1失败,2取消</returns>
        public short SetSysBaseInfo(UserInfo userInfo, PatientInfo patientInfo,
                                    VisitInfo visitInfo)
        {
            // Each Validate call throws with a readable message for invalid input. The first
            // failure is shown to the user and ends the call with 1 before any stored state
            // changes.
            try
            {
                UserInfo.Validate(userInfo);
                PatientInfo.Validate(patientInfo);
                VisitInfo.Validate(visitInfo);
            }
            catch (Exception exp)
            {
                GlobalMethods.MessageBox.Show(exp.Message);
                return 1;
            }

            // Comparing all three objects with the stored session means a repeated call with equal
            // data returns 0 without closing documents or raising SysInfoChanged.
            if (userInfo.Equals(SystemParam.Instance.UserInfo)
                && patientInfo.Equals(SystemParam.Instance.PatientInfo)
                && visitInfo.Equals(SystemParam.Instance.VisitInfo))
            {
                return 0;
            }

            // bFirst is taken before anything is stored. It is true on the first successful call
            // and again after Dispose or after a failed rights or licence check, since those reset
            // UserInfo to null; only then does the one-time setup at the end run.
            bool bFirst = (SystemParam.Instance.UserInfo == null);
            // Changing user, patient or visit closes every open document first. If the user
            // cancels the save prompt (2) or a save fails, the call returns that code and the
            // stored session stays as it was.
            short shResult = this.CloseAllDocuments();
            if (shResult != 0)
            {
                return shResult;
            }

            // UserInfo is stored before UserRight is read. When the JalleRixtem right is missing,
            // UserInfo is reset to null and the control is disabled until a later call gets past
            // both checks.
            SystemParam.Instance.UserInfo = userInfo.Clone() as UserInfo;
            if (!SystemParam.Instance.UserRight.JalleRixtem.Value)
            {
                SystemParam.Instance.UserInfo = null;
                GlobalMethods.MessageBox.Show("您没有权限使用本系统!");
                this.Enabled = false;
                return 1;
            }

            // The hospital name and certificate code from SystemOption are passed with a fixed
            // product string to the native VerifyUser check; any nonzero result clears the user
            // and disables the control.
            string szHospitalName = SystemParam.Instance.SystemOption.HospitalName;
            string szCertCode = SystemParam.Instance.SystemOption.CertCode;
            int nRet = NativeMethods.Custom.VerifyUser("示例电子病历软件", szHospitalName, szCertCode);
            if (nRet != 0)
            {
                SystemParam.Instance.UserInfo = null;
                GlobalMethods.MessageBox.Show("当前电子病历软件未经授权许可!");
                this.Enabled = false;
                return 1;
            }
            // After both checks pass, the top panel repaints and a control disabled by an earlier
            // failed call is enabled again.
            this.toolPanelTop.Invalidate();
            if (!this.Enabled) this.Enabled = true;

            // Patient and visit are stored only after both checks pass. After a failed check
            // UserInfo is null, so later commands fail CheckSysBaseInfo until a successful call.
            SystemParam.Instance.PatientInfo = patientInfo.Clone() as PatientInfo;
            SystemParam.Instance.VisitInfo = visitInfo.Clone() as VisitInfo;
            this.OnSysInfoChanged(EventArgs.Empty);//发送消息
            if (SmartInputTip.Instance.Enabled)
            {
                SmartInputTip.Instance.DictsHandler.UserID = userInfo.DeptCode;
            }

            // One-time setup runs only for bFirst: it restores the saved dock layout, initializes
            // the shortcut, copy, bug-check, calculation, structure-binding and XML helpers with
            // this control, and starts the timed document cache.
            if (bFirst)
            {
                //加载浮动窗口布局
                this.dockPanel.LoadUILayout();
                //初始化设置
                KeysHelper.Instance.Initialize(this);
                CopyHelper.Instance.Initialize(this);
                BugChecker.Instance.Initialize(this);
                CalcHelper.Instance.Initialize(this);
                StructBinder.Instance.Initialize(this);
                XmlDocHelper.Instance.Initialize(this);
                //文档缓存机制转入定时处理时生效
                DocumentCache.Instance.StartAutoCache(this);
            }

            // 0 is returned both for a new session and after the first-time setup.
            return 0;
        }

        /// <summary>
        ///检查用户信息,病人信息是否已经设置成功
        /// </summary>
        /// <param name="bPopupErrorInfo">是否弹出错误信息窗口</param>
        /// <returns>0成功,1无效</returns>
        internal short CheckSysBaseInfo(bool bPopupErrorInfo)
        {
            // Returns 0 only when all three stored session objects pass validation. A failure is
            // always logged and shown to the user only when bPopupErrorInfo is true.
            try
            {
                UserInfo.Validate(SystemParam.Instance.UserInfo);
                PatientInfo.Validate(SystemParam.Instance.PatientInfo);
                VisitInfo.Validate(SystemParam.Instance.VisitInfo);
                return 0;
            }
            catch (Exception exp)
            {
                if (bPopupErrorInfo)
                {
                    GlobalMethods.MessageBox.Show(exp.Message);
                }
                LogManager.Instance.WriteLog("MedDocCtrl.CheckSysBaseInfo", exp.Message);
                return 1;
            }
        }

        /// <summary>
        ///根据文档类型激活文档
        /// </summary>
        /// <param name="szDocTypeID">文档类型ID</param>
        /// <param name="bFindNewOnly">是否要查找新建的文档</param>
        /// <returns>0成功,1失败</returns>
        internal short ActivateDocByType(string szDocTypeID, bool bFindNewOnly)
        {
            // Scans open documents for one of the current session whose type is szDocTypeID and
            // activates the first match. Patient ID, visit ID and visit time must all equal the
            // session values, and with bFindNewOnly only unsaved new documents count. The
            // session's patient and visit are dereferenced, so a valid session is a precondition.
            foreach (DockSuite.IDockContent dockContent in this.dockPanel.Documents)
            {
                IDocumentForm document = dockContent as IDocumentForm;
                if ((document == null) || (document.IsDisposed))
                {
                    continue;
                }
                if (document.Document == null)
                {
                    continue;
                }
                if (document.Document.PatientID != SystemParam.Instance.PatientInfo.ID)
                {
                    continue;
                }
                if (document.Document.VisitID != SystemParam.Instance.VisitInfo.ID)
                {
                    continue;
                }
                if (document.Document.VisitTime != SystemParam.Instance.VisitInfo.Time)
                {
                    continue;
                }
                if (bFindNewOnly)
                {
                    if (document.Document.DocState != DocumentState.New)
                    {
                        continue;
                    }
                }
                if (document.Document.DocTypeID == szDocTypeID)
                {
                    document.DockHandler.Activate();
                    return 0;
                }
            }
            // 1 means no match; no document was activated.
            return 1;
        }

        /// <summary>
        ///根据病历ID激活文档
        /// </summary>
        /// <param name="szDocID">病历ID</param>
        /// <returns>0成功,1失败</returns>
        internal short ActivateDocByID(string szDocID)
        {
            // Looks for the form holding a given record ID. Combined views match only while they
            // are Edited or Repaired. A Repaired document is compared through GetPrevVersionID: if
            // the form holds a repaired document whose previous version ID is X,
            // ActivateDocByID(X) activates it, while its own DocID does not match.
            foreach (DockSuite.IDockContent dockContent in this.dockPanel.Documents)
            {
                IDocumentForm document = dockContent as IDocumentForm;
                if ((document == null) || (document.IsDisposed))
                {
                    continue;
                }
                if (document.Document == null)
                {
                    continue;
                }
                if (document.Document.IsCombinDoc
                    && (document.Document.DocState != DocumentState.Edited)
                    && (document.Document.DocState != DocumentState.Repaired))
                {
                    continue;//未处于编辑状态的合并显示不能通过ID激活
                }
                string szDocIDRef = document.Document.DocID;
                if (document.Document.DocState == DocumentState.Repaired)
                {
                    szDocIDRef = document.Document.GetPrevVersionID();
                }
                if (szDocIDRef == szDocID)
                {
                    document.DockHandler.Activate();
                    return 0;
                }
            }
            return 1;
        }

        /// <summary>
        /// Finds the first open combined-view form for a patient and visit, ignoring visit time, or
        /// null when none exists. CombinDocuments uses it to keep one combined window per visit,
        /// and ReCombinDocuments uses it to find the view to rebuild.
        /// </summary>
        internal IDocumentForm GetCombinDocForm(string szPatientID, string szVisitID)
        {
            foreach (DockSuite.IDockContent dockContent in this.Documents)
            {
                IDocumentForm form = dockContent as IDocumentForm;
                if ((form == null) || (form.IsDisposed))
                {
                    continue;
                }
                if (form.Document == null)
                {
                    continue;
                }
                if (!form.Document.IsCombinDoc)
                {
                    continue;
                }
                if (form.Document.PatientID != szPatientID)
                {
                    continue;
                }
                if (form.Document.VisitID != szVisitID)
                {
                    continue;
                }
                return form;
            }
            return null;
        }

        /// <summary>
        ///激活编辑器所在的主窗口
        /// </summary>
        internal void ActivateMainForm()
        {
            try
            {
                // Brings the host's top-level window to the front; ShowSaveDialog and the
                // small-template import call it before prompting. Failures are only logged.
                Control main = GlobalMethods.UI.GetTopLevelParent(this);
                if ((main == null) || (main.IsDisposed))
                {
                    return;
                }
                GlobalMethods.UI.ActivateWindow(main.Handle);
                main.Update();
            }
            catch (Exception exp)
            {
                LogManager.Instance.WriteLog("MedDocCtrl.ActivateMainForm", exp);
            }
        }

        /// <summary>
        ///创建新文档
        /// </summary>
        /// <returns>0成功,1失败,2取消</returns>
        public short CreateDocument()
        {
            // The StartPageForm.DisplayDockForm config key, false by default, picks either the
            // classic start page or the pair of dock windows for new documents and the document
            // list. Neither path creates a document directly, and both return 0.
            if (!SystemConfig.GetConfigData("StartPageForm.DisplayDockForm", false))
            {
                //显示起始页面
                return this.ShowStartPageForm();
            }
            else
            {
                //以新方式显示起始页面
                return this.ShowStartPageDockForm();
            }
        }

        /// <summary>
        ///创建新文档
        /// </summary>
        /// <param name="szDocTypeID">文档类型ID</param>
        /// <param name="szTempletID">模板ID</param>
        /// <returns>0成功,1失败,2取消</returns>
        public short CreateDocument(string szDocTypeID, string szTempletID)
        {//以指定的模板创建文档
            short shResult = 0;
            TempletInfo templetInfo = null;
            // When a template ID is given, the template's document type replaces szDocTypeID.
            // Example: a call with type "X" and a template bound to type "Y" creates a "Y"
            // document from that template.
            if (!AppMisc.IsEmptyString(szTempletID))
            {
                shResult = DataAccess.GetUserTempletInfo(szTempletID, ref templetInfo);
                if (templetInfo == null)
                {
                    GlobalMethods.MessageBox.Show("无法创建文档!文档模板信息查询失败!");
                    return shResult;
                }
                szDocTypeID = templetInfo.DocTypeID;
            }
            DocTypeInfo docTypeInfo = null;
            // The type has to resolve in DocTypeCache; on failure its code is returned after the
            // message.
            shResult = DocTypeCache.Instance.GetDocTypeInfo(szDocTypeID, ref docTypeInfo);
            if (shResult != 0)
            {
                GlobalMethods.MessageBox.Show("无法创建文档!文档类型信息查询失败!");
                return shResult;
            }
            return this.CreateDocument(docTypeInfo, templetInfo);
        }

        /// <summary>
        ///创建新文档
        /// </summary>
        /// <param name="docTypeInfo">文档类型信息</param>
        /// <param name="templetInfo">模板信息</param>
        /// <returns>0成功,1失败,2取消</returns>
        internal short CreateDocument(DocTypeInfo docTypeInfo, TempletInfo templetInfo)
        {
            // Gates run in order: a valid type, a valid session, doctor power with the
            // CreateDocument right, and finally the type's DocRight and ApplyEvn must equal the
            // user's document right and the visit type string exactly. A null DocRight or ApplyEvn
            // fails that scope check.
            if ((docTypeInfo == null) || (AppMisc.IsEmptyString(docTypeInfo.DocTypeID)))
            {
                return 1;
            }
            //检查用户信息,病人信息是否已经设置成功
            short shResult = this.CheckSysBaseInfo(true);
            if (shResult != 0)
            {
                return shResult;
            }
            //检查用户权限
            if ((SystemParam.Instance.UserInfo.Power != UserPower.Doctor)
                || (!SystemParam.Instance.UserRight.CreateDocument.Value))
            {
                GlobalMethods.MessageBox.Show("您没有权限创建文档!", MessageBoxIcon.Warning);
                return 1;
            }
            //检查权限范围
            string szDocRight = UserInfo.GetDocRight(SystemParam.Instance.UserInfo);
            string szVisitType = VisitInfo.GetVisitTypeStr(SystemParam.Instance.VisitInfo);
            if ((docTypeInfo.DocRight == null) || (docTypeInfo.DocRight != szDocRight)
                || (docTypeInfo.ApplyEvn == null) || (docTypeInfo.ApplyEvn != szVisitType))
            {

                GlobalMethods.MessageBox.Show(
                    String.Format("您没有权限创建“{0}”病历!", docTypeInfo.DocTypeName));
                return 1;
            }

            DocumentCache.Instance.CacheDocuments();//根据文档缓存配置将文档悄悄缓存
            // For a type that can exist only once per visit, an existing stored instance is opened
            // and switched to editing instead of creating a second one. A result of 0 from
            // OpenActiveDocument ends the call; any other result falls through to creation.
            if (!docTypeInfo.IsRepeated)
            {
                shResult = this.OpenActiveDocument(docTypeInfo.DocTypeID);
                if (shResult == 0)
                {
                    return shResult;
                }
            }
            // A New document of this type already open for this visit blocks creation: it is
            // activated, the user is told to close it first, and 0 is returned even though nothing
            // new was created.
            shResult = this.ActivateDocByType(docTypeInfo.DocTypeID, true);
            if (shResult == 0)
            {
                string szDocError = "您已经新建“{0}”!请先关闭当前文档,再重新创建!";
                szDocError = String.Format(szDocError, docTypeInfo.DocTypeName);
                GlobalMethods.MessageBox.Show(szDocError, MessageBoxIcon.Information);
                return shResult;
            }
            // An unsaved cached draft of this type can be resumed. 0 (resumed) and 2 (cancelled)
            // end here; 1 (no cache, or the user chose No) continues to a fresh document.
            shResult = this.CreateDocumentFromCache(docTypeInfo);
            if ((shResult == 0) || (shResult == 2))
            {
                return shResult;     //文档已经创建或被取消
            }

            // Without an explicit template, the department's default template for this type is
            // looked up; if none is found, templetInfo stays null and the content is built from
            // the type alone.
            if (templetInfo == null)
            {
                string szDeptCode = SystemParam.Instance.UserInfo.DeptCode;
                string szDocTypeID = docTypeInfo.DocTypeID;
                DataAccess.GetDeptDefaultTemplet(szDeptCode, szDocTypeID, ref templetInfo);
            }

            DocumentInfo document = DocumentInfo.Create(docTypeInfo);
            if (document == null)
            {
                GlobalMethods.MessageBox.Show("无法创建文档!文档对象创建失败!");
                return 1;
            }

            // The form is created, given its DocumentInfo and title, and docked as a document
            // before any content is generated, so CreateDocument runs on a form that is already
            // shown.
            IDocumentForm docForm = DocFormFactory.Instance.CreateDocForm(this, document);
            docForm.Document = document;
            docForm.RefreshFormTitle(null);
            docForm.DockHandler.Show(this.dockPanel, DockSuite.DockState.Document);
            if (templetInfo == null)
            {
                shResult = docForm.CreateDocument(docTypeInfo);
            }
            else
            {
                shResult = docForm.CreateDocument(templetInfo);
            }
            // DocOpened is raised after content generation with the new document's IDs and title,
            // and the generation result is returned.
            this.OnDocOpened(new DocOpenedEventArgs(document.DocID,
                document.DocTypeID, document.DocTitle));
            return shResult;
        }

        /// <summary>
        /// 尝试从缓存数据中创建文档
        /// </summary>
        /// <param name="docTypeInfo">文档类型信息</param>
        /// <returns>0成功,1失败,2取消</returns>
        private short CreateDocumentFromCache(DocTypeInfo docTypeInfo)
        {
            if (docTypeInfo == null)
            {
                return 1;
            }
            string szDocTitle = docTypeInfo.DocTypeName;
            DateTime docDateTime = DateTime.Now;
            string szDocContent = String.Empty;
            // HasDocumentCache returns 0 when a draft exists and then fills title, time and
            // content through the ref parameters; otherwise they keep the type name, the current
            // time and empty text.
            short shResult = DocumentCache.Instance.HasDocumentCache(docTypeInfo.DocTypeID,
                                ref szDocTitle, ref docDateTime, ref szDocContent);
            if (shResult != 0)//0有缓存,1无缓存
            {
                return 1;
            }

            // The prompt shows the draft time as month, day, hour and two-digit minutes. Yes
            // resumes the draft, No returns 1 so the caller creates a fresh document, and Cancel
            // returns 2 to stop creation.
            string szText = String.Format("您在{0}创建过“{1}”,但未保存,是否在此基础上继续修改？",
                docDateTime.ToString("M月d日H点mm分"), szDocTitle);
            DialogResult result = GlobalMethods.MessageBox.Show(szText,
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (result == DialogResult.Cancel)
            {
                return 2;
            }
            if (result == DialogResult.No)
            {
                return 1;
            }
            DocumentInfo document = DocumentInfo.Create(docTypeInfo);
            if (document == null)
            {
                GlobalMethods.MessageBox.Show("无法创建文档!文档对象创建失败!");
                return 1;
            }
            // The cached title replaces the default one, and the content is loaded from the cached
            // text rather than from a template.
            document.ModifyDocumentTitle(szDocTitle);
            IDocumentForm docForm = DocFormFactory.Instance.CreateDocForm(this, document);
            docForm.Document = document;
            docForm.RefreshFormTitle(null);
            docForm.DockHandler.Show(this.dockPanel, DockSuite.DockState.Document);
            shResult = docForm.CreateDocument(szDocContent);
            this.OnDocOpened(new DocOpenedEventArgs(document.DocID,
                document.DocTypeID, document.DocTitle));
            return shResult;
        }

        /// <summary>
        /// 检查systemParam.用户权限配置,是否允许打开该病历文档
        /// </summary>
        /// <param name="document">文档对象</param>
        /// <returns>true允许打开,false不允许</returns>
        internal bool IsAllowOpenDocument(DocumentInfo document)
        {
            // Viewing gate: the document needs a known state and the session must be valid; no
            // document is created or shown here, only messages.
            if ((document == null) || (document.DocState == DocumentState.Unknown))
            {
                return false;
            }

            //检查用户信息,病人信息是否已经设置成功
            short shResult = this.CheckSysBaseInfo(true);
            if (shResult != 0)
            {
                return false;
            }

            // A document is classed as historical differently per visit type. For clinic visits a
            // different patient or visit ID makes it historical; for other types a different visit
            // ID or visit time does. Example: an inpatient document with the current visit ID but
            // an earlier visit time is historical.
            bool bIsHistoryDoc = false;
            if (SystemParam.Instance.VisitInfo.Type == VisitType.Clinics)
            {
                if ((document.PatientID != SystemParam.Instance.PatientInfo.ID)
                    || (document.VisitID != SystemParam.Instance.VisitInfo.ID))
                {
                    bIsHistoryDoc = true;
                }
            }
            else
            {
                if ((document.VisitID != SystemParam.Instance.VisitInfo.ID)
                    || (document.VisitTime != SystemParam.Instance.VisitInfo.Time))
                {
                    bIsHistoryDoc = true;
                }
            }

            // Historical documents need OpenHistoryDocument as well as OpenDocument; current ones
            // need only OpenDocument.
            if (bIsHistoryDoc && !SystemParam.Instance.UserRight.OpenHistoryDocument.Value)
            {
                GlobalMethods.MessageBox.Show("您没有权限调阅历史病历!", MessageBoxIcon.Warning);
                return false;
            }
            if (!SystemParam.Instance.UserRight.OpenDocument.Value)
            {
                GlobalMethods.MessageBox.Show("您没有权限调阅当前文档!", MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        ///打开指定文档
        /// </summary>
        /// <param name="szDocID">病历ID</param>
        /// <returns>0成功,1失败</returns>
        public short OpenDocument(string szDocID)
        {
            // "0" selects the live table; only "1" selects the past table in the overload below.
            return this.OpenDocument(szDocID, "0");
        }

        /// <summary>
        ///打开指定文档
        /// </summary>
        /// <param name="szDocID">病历ID</param>
        /// <param name="szIsPastDoc">是否从过期表中查询</param>
        /// <returns>0成功,1失败,2失败无文档</returns>
        public short OpenDocument(string szDocID, string szIsPastDoc)
        {
            // Any value other than exactly "1", null included, reads the live table.
            bool bIsPast = (szIsPastDoc == "1");
            MedDocInfo docInfo = null;
            //bIsPast为true查询历史表,为false则查询动态表
            short shResult = DataAccess.GetDocInfo(szDocID, bIsPast, ref docInfo);
            // 2 from GetDocInfo means no record has that ID; it gets its own message and is passed
            // through, while other nonzero codes get the generic failure message.
            if (shResult == 2)
            {
                GlobalMethods.MessageBox.Show(
                    String.Format("没有查询到编号为“{0}”的病历!", szDocID));
                return shResult;
            }
            if (shResult != 0)
            {
                GlobalMethods.MessageBox.Show("查询文档索引信息失败,无法打开病历!");
                return shResult;
            }
            return this.OpenDocument(docInfo);
        }

        /// <summary>
        ///打开指定文档
        /// </summary>
        /// <param name="docInfo">病历文档信息</param>
        /// <returns>0成功,1失败</returns>
        internal short OpenDocument(MedDocInfo docInfo)
        {
            DocumentCache.Instance.CacheDocuments();//根据文档缓存配置将文档悄悄缓存

            //检测病历信息非法性
            if ((docInfo == null) || (AppMisc.IsEmptyString(docInfo.DocID)))
            {
                GlobalMethods.MessageBox.Show("无法打开病历!病历信息非法!");
                return 1;
            }
            //创建打开文档对象
            DocumentInfo document = DocumentInfo.Create(docInfo, false);
            if (document == null)
            {
                GlobalMethods.MessageBox.Show("无法打开病历!创建文档对象失败!");
                return 1;
            }

            //检查用户对文档的操作权限
            if (!this.IsAllowOpenDocument(document))
            {
                return 1;
            }

            //查找打开的文档
            short shResult = this.ActivateDocByID(document.DocID);
            // If the same record is already open it is simply activated and no new form is
            // created; the permission check above still runs first.
            if (shResult == 0)
            {
                return 0;
            }

            //创建文档窗体
            IDocumentForm docForm = DocFormFactory.Instance.CreateDocForm(this, document);
            // DocFormFactory picks the form type from the document; null means an unsupported
            // format and ends the call with 1.
            if ((docForm == null) || (docForm.IsDisposed))
            {
                GlobalMethods.MessageBox.Show("无法打开病历!不识别的病历格式!");
                return 1;
            }
            docForm.Document = document;
            docForm.RefreshFormTitle(null);

            //打开文档主窗口,并让悬浮窗口显示在主窗口之上
            docForm.DockHandler.Show(this.dockPanel, DockSuite.DockState.Document);

            // The form is docked before loading, and DocOpened follows with the document's IDs and
            // title.
            shResult = docForm.OpenDocument(document);
            this.OnDocOpened(new DocOpenedEventArgs(document.DocID,
                document.DocTypeID, document.DocTitle));
            return shResult;
        }

        /// <summary>
        ///打开指定文档的当前激活版本
        /// </summary>
        /// <param name="szDocTypeID">文档类型ID</param>
        /// <returns>0成功,1失败,2失败无文档</returns>
        internal short OpenActiveDocument(string szDocTypeID)
        {
            DocumentCache.Instance.CacheDocuments();//根据文档缓存配置将文档悄悄缓存
            if (AppMisc.IsEmptyString(szDocTypeID))
            {
                GlobalMethods.MessageBox.Show("无法打开病历!指定的文档类型非法!");
                return 1;
            }

            //检查当前病人同类型文档是否已被打开
            short shResult = this.ActivateDocByType(szDocTypeID, false);
            if (shResult == 0)
            {
                return 0;
            }

            // Looks up the active version for the session's patient, visit ID, visit type and
            // visit time. A found record is opened and then put into edit mode, which runs the
            // permission and visit checks of EditDocumentInternal.
            MedDocInfo docInfo = null;
            string szPatientID = SystemParam.Instance.PatientInfo.ID;
            string szVisitID = SystemParam.Instance.VisitInfo.ID;
            string szVisitType = VisitInfo.GetVisitTypeStr(SystemParam.Instance.VisitInfo);
            DateTime visitTime = SystemParam.Instance.VisitInfo.Time;
            shResult = DataAccess.GetActiveDocInfo(szPatientID, szVisitID, szVisitType,
                                                   visitTime, szDocTypeID, ref docInfo);
            if (shResult == 0)
            {
                shResult = this.OpenDocument(docInfo);
            }

            if (shResult == 0)
            {
                this.EditDocument();
            }
            return shResult;
        }

        /// <summary>
        ///合并打开多个病历
        /// </summary>
        /// <param name="lstDocInfos">病历文档信息集合</param>
        /// <param name="nPrintFromIndex">打印起始位置</param>
        /// <param name="szDocTitle">指定的病历标题</param>
        /// <returns>0成功,1失败,2失败无文档</returns>
        internal short CombinDocuments(List<MedDocInfo> lstDocInfos,
            int nPrintFromIndex, string szDocTitle)
        {
            // A null or empty list returns 2, meaning there is nothing to show.
            if ((lstDocInfos == null) || (lstDocInfos.Count <= 0))
            {
                return 2;
            }

            //创建打开文档集合
            DocumentInfo[] docs = new DocumentInfo[lstDocInfos.Count];
            // Each record becomes a DocumentInfo built for combined display. Only the first is
            // permission-checked and becomes the form's Document, so its patient and visit decide
            // which combined window is reused.
            for (int index = 0; index < lstDocInfos.Count; index++)
            {
                docs[index] = DocumentInfo.Create(lstDocInfos[index], true);
            }

            //检查用户对文档的操作权限
            if ((docs.Length <= 0) || (!this.IsAllowOpenDocument(docs[0])))
            {
                return 1;
            }
            DocumentInfo document = docs[0];//合并文档需要有当前文档信息

            //获取合并文档窗口指针
            IDocumentForm docForm = this.GetCombinDocForm(document.PatientID, document.VisitID);
            // Reuses the visit's existing combined window when there is one, otherwise creates a
            // new form for it.
            if (docForm == null)
            {
                docForm = DocFormFactory.Instance.CreateDocForm(this, document);
            }

            //激活合并显示文档窗口
            docForm.DockHandler.Activate();
            //关闭合并显示文档
            short shResult = this.CloseDocument(docForm, true, false);
            if (shResult != 0)
            {
                return shResult;
            }

            //创建要显示的合并文档窗口
            docForm.Document = document;
            docForm.RefreshFormTitle(szDocTitle);
            //打开文档主窗口,并让悬浮窗口显示在主窗口之上
            docForm.DockHandler.Show(this.dockPanel, DockSuite.DockState.Document);

            // The print start index and title are handed through to the form, which builds the
            // merged view from all records.
            shResult = docForm.CombinDocuments(docs, nPrintFromIndex, szDocTitle);//合并
            this.OnDocOpened(new DocOpenedEventArgs(document.DocID,
                document.DocTypeID, document.DocTitle));
            return shResult;
        }

        /// <summary>
        ///刷新文档合并显示,显示最新的病历文档
        /// </summary>
        /// <returns>0成功,1失败,2失败无文档</returns>
        internal short ReCombinDocuments()
        {
            //若文档已经修改,没有保存则先询问用户是否要保存
            DialogResult result = DialogResult.None;
            IDocumentForm activeDoc = this.ActiveDocument;
            // A pending edit in the active document is offered for saving first; Yes saves without
            // bug checks, No continues and leaves the edits in place.
            if ((activeDoc != null) && (activeDoc.IsNeedSaved))
            {
                result = GlobalMethods.MessageBox.Show("当前病历已经修改,未保存,是否先保存？",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    this.SaveDocument(false);
                }
            }

            //获取当前病历文档信息
            if ((SystemParam.Instance.PatientInfo == null)
                || (SystemParam.Instance.VisitInfo == null))
            {
                return 2;
            }
            string szPatientID = null;
            string szVisitID = null;
            // Patient and visit come from the active document when it has one, so a combined view
            // for another visit can be found; otherwise the session's values are used.
            if ((activeDoc == null) || (activeDoc.Document == null))
            {
                szPatientID = SystemParam.Instance.PatientInfo.ID;
                szVisitID = SystemParam.Instance.VisitInfo.ID;
            }
            else
            {
                szPatientID = activeDoc.Document.PatientID;
                szVisitID = activeDoc.Document.VisitID;
            }

            //查询合并文档窗体
            IDocumentForm docForm = this.GetCombinDocForm(szPatientID, szVisitID);
            if ((docForm != null) && (docForm.Document != null))
            {
                // The combined window is activated and the dock panel repainted before the
                // rebuild; DocStateChanged then tells listeners the state changed.
                docForm.DockHandler.Activate();
                this.dockPanel.Update();//立即刷新
                short shResult = docForm.ReCombinDocuments();
                this.OnDocStateChanged(EventArgs.Empty);
                return shResult;
            }
            // Without a combined window, the user may open the current visit's document list,
            // whose result is returned; declining gives 2.
            result = GlobalMethods.MessageBox.Show("没有找到合并显示的文档!是否打开文档列表？",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result == DialogResult.Yes)
            {//显示文档列表
                return this.ShowCurrentVisitDocuments();
            }
            return 2;
        }

        /// <summary>
        ///打开指定的病历的历史修订版本
        /// </summary>
        /// <param name="historyVersion">版本枚举</param>
        /// <returns>0成功,1失败,2失败无文档</returns>
        internal short OpenHistoryVersion(HistoryVersion historyVersion)
        {
            IDocumentForm docForm = this.ActiveDocument;
            // Version navigation needs an active document in a known state that has been saved at
            // least once and is not a combined view.
            if ((docForm == null) || (docForm.Document == null)
                || (docForm.Document.DocState == DocumentState.Unknown))
            {
                GlobalMethods.MessageBox.Show("当前没有可编辑的文档!", MessageBoxIcon.Information);
                return 1;
            }
            if (docForm.Document.DocState == DocumentState.New)
            {
                GlobalMethods.MessageBox.Show("当前文档是新创建的,不存在修订版本!", MessageBoxIcon.Information);
                return 1;
            }
            if (docForm.Document.IsCombinDoc)
            {
                GlobalMethods.MessageBox.Show("当前文档是合并显示的,不存在修订版本!", MessageBoxIcon.Information);
                return 1;
            }

            // First and previous version both refuse when DocVersion is 1 or less; otherwise the
            // DocumentInfo derives the target ID, which is opened through the ID path against the
            // live table.
            if (historyVersion == HistoryVersion.FirstVersion)
            {
                if (docForm.Document.DocVersion <= 1)
                {
                    GlobalMethods.MessageBox.Show("当前文档已经是第一个版本!", MessageBoxIcon.Information);
                    return 1;
                }
                string szFirstVerID = docForm.Document.GetFirstVersionID();
                return this.OpenDocument(szFirstVerID);
            }
            else if (historyVersion == HistoryVersion.PrevVersion)
            {
                if (docForm.Document.DocVersion <= 1)
                {
                    GlobalMethods.MessageBox.Show("当前文档已经是第一个版本!", MessageBoxIcon.Information);
                    return 1;
                }
                string szPrevVerID = docForm.Document.GetPrevVersionID();
                return this.OpenDocument(szPrevVerID);
            }
            else if (historyVersion == HistoryVersion.NextVersion)
            {
                // The next-version ID is derived and then looked up. Not found (2), or an ID equal
                // to the current one, means the current document is already the latest, and the
                // query code is returned with that message.
                string szNextVerID = docForm.Document.GetNextVersionID();
                MedDocInfo docInfo = null;
                short shResult = DataAccess.GetDocInfo(szNextVerID, false, ref docInfo);
                if ((shResult == 2) || (String.Compare(szNextVerID, docForm.Document.DocID) == 0))
                {
                    GlobalMethods.MessageBox.Show("当前文档已经是最新版本!", MessageBoxIcon.Information);
                    return shResult;
                }
                if (shResult != 0)
                {
                    GlobalMethods.MessageBox.Show("查询文档最新修订版本失败!");
                    return shResult;
                }
                return this.OpenDocument(docInfo);
            }
            else
            {
                // Latest version is queried through DocSetID; when it is the current document, a
                // message is shown and 0 is returned.
                MedDocInfo docInfo = null;
                short shResult = DataAccess.GetLatestDocID(docForm.Document.DocSetID, ref docInfo);
                if (shResult != 0)
                {
                    GlobalMethods.MessageBox.Show("查询文档最新修订版本失败!");
                    return shResult;
                }
                if (String.Compare(docInfo.DocID, docForm.Document.DocID) == 0)
                {
                    GlobalMethods.MessageBox.Show("当前文档已经是最新版本!", MessageBoxIcon.Information);
                    return shResult;
                }
                return this.OpenDocument(docInfo);
            }
        }

        /// <summary>
        ///保存当前活动的文档
        /// </summary>
        /// <param name="bCheckDocBugs">是否开启智能提醒</param>
        /// <returns>0成功,1失败,2取消</returns>
        public short SaveDocument(bool bCheckDocBugs)
        {
            //检查用户信息,病人信息是否已经设置成功
            short shResult = this.CheckSysBaseInfo(true);
            // Save path: valid session, doctor power with the SaveDocument right, a live active
            // document in a known state, an optional bug check, a resolvable type and a live
            // editor. New documents then get their time stamped, auto-titled types get a title,
            // and the form performs the save.
            if (shResult != 0)
            {
                return shResult;
            }
            //检查用户权限
            if ((SystemParam.Instance.UserInfo.Power != UserPower.Doctor)
                || (!SystemParam.Instance.UserRight.SaveDocument.Value))
            {
                GlobalMethods.MessageBox.Show("您没有权限保存文档!", MessageBoxIcon.Warning);
                return 1;
            }

            //检查文档有效性
            IDocumentForm docForm = this.ActiveDocument;
            if (docForm == null)
            {
                GlobalMethods.MessageBox.Show("当前没有可保存的文档!");
                return 1;
            }
            DocumentInfo document = docForm.Document;
            if ((document == null) || (document.DocState == DocumentState.Unknown))
            {
                GlobalMethods.MessageBox.Show("当前文档信息非法,无法保存病历!");
                return 1;
            }

            //begin 检测智能提醒配置
            if (bCheckDocBugs)
            {
                // The bug check is skipped for combined views. When it does not run, shResult
                // still holds 0 from the session check, so the test below passes; a nonzero check
                // result ends the save.
                if (!document.IsCombinDoc)
                {
                    shResult = BugChecker.Instance.CheckDocument(true);
                }
            }
            if (shResult != 0)
            {
                return shResult;
            }
            //end检测智能提醒配置

            DocTypeInfo docTypeInfo = null;
            DocTypeCache.Instance.GetDocTypeInfo(document.DocTypeID, ref docTypeInfo);
            if (docTypeInfo == null)
            {
                GlobalMethods.MessageBox.Show("无法保存病历文档,未查询到病历类型信息!");
                return 1;
            }

            if ((docForm.MedEditor == null) || (docForm.MedEditor.IsDisposed))
            {
                GlobalMethods.MessageBox.Show(
                    String.Format("病历“{0}”保存失败!", document.DocTitle));
                return 1;
            }

            // Only a New document gets its time stamped, using SysTimeHelper's clock rather than
            // DateTime.Now; a failure aborts the save.
            if (document.DocState == DocumentState.New)
            {
                shResult = document.ModifyDocTime(SysTimeHelper.Instance.Now);
                if (shResult != 0)
                {
                    return shResult;
                }
            }

            // For AutoMakeTitle types the editor is positioned at the document by its ID, and its
            // selected text is run through ReplaceText with ASCII and full-width digits, the year,
            // month and day characters, commas, normal and ideographic spaces, and date and time
            // separators. A non-empty result becomes the title.
            if (docTypeInfo.AutoMakeTitle)
            {//修改病历标题为记录的第一个日期
                docForm.MedEditor.LocateToDocument(document.DocID);
                //提取日期字符
                string szText = docForm.MedEditor.GetSelectedText();
                szText = GlobalMethods.Convert.ReplaceText(szText, new char[] {
                    '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '年', '月', '日', ',', '，', ' ', '\u3000',
                    '０', '１', '２', '３', '４', '５', '６', '７', '８', '９', '.', ':', '：', '-', '－', '/' });
                if (!AppMisc.IsEmptyString(szText))
                {
                    document.ModifyDocumentTitle(szText);
                }
            }
            // The form performs the actual save and its code is returned unchanged.
            return docForm.SaveDocument();
        }

        /// <summary>
        ///保存未保存的文档
        /// </summary>
        /// <returns>0成功,1失败,2取消</returns>
        public short SaveAllDocuments()
        {
            // Because SaveDocument works on the active document, each form that needs saving is
            // activated first and saved with bug checks. The first nonzero result stops the loop
            // and is returned, leaving that form active; on full success the previously active
            // content is activated again.
            DockSuite.IDockContent activeDoc = this.dockPanel.ActiveDocument;
            foreach (DockSuite.IDockContent dockContent in this.dockPanel.Documents)
            {
                IDocumentForm docForm = dockContent as IDocumentForm;
                if ((docForm != null) && (!docForm.IsDisposed) && (docForm.IsNeedSaved))
                {
                    docForm.DockHandler.Activate();
                    short shResult = this.SaveDocument(true); //激活文档并保存
                    if (shResult != 0)
                    {
                        return shResult;
                    }
                }
            }
            //重新激活原来的活动文档
            if ((activeDoc != null) && (activeDoc.DockHandler != null))
            {
                activeDoc.DockHandler.Activate();
            }
            return 0;//成功
        }

        /// <summary>
        ///将当前的文档另存到其它目录上
        /// </summary>
        /// <returns>0成功,1失败,2取消</returns>
        internal short SaveAsDocument()
        {
            //检查用户信息,病人信息是否已经设置成功
            short shResult = this.CheckSysBaseInfo(true);
            if (shResult != 0)
            {
                return shResult;
            }
            //检查用户权限
            if (((SystemParam.Instance.UserInfo.Power != UserPower.Doctor)
                  && (SystemParam.Instance.UserInfo.Power != UserPower.SystemUser))
                || (!SystemParam.Instance.UserRight.ExportDocument.Value))
            {
                GlobalMethods.MessageBox.Show("您没有权限导出文档!", MessageBoxIcon.Warning);
                return shResult;
            }

            //检查文档有效性
            IDocumentForm docForm = this.ActiveDocument;
            if (docForm == null)
            {
                GlobalMethods.MessageBox.Show("当前没有可导出的文档!");
                return 1;
            }
            DocumentInfo document = docForm.Document;
            if ((document == null) || (document.DocState == DocumentState.Unknown))
            {
                GlobalMethods.MessageBox.Show("当前文档信息非法,无法导出病历!");
                return 1;
            }

            // The control is repainted before the form's export runs.
            this.Update();
            return docForm.SaveAsDocument();
        }

        /// <summary>
        ///将文档另存为(文档模板)
        /// </summary>
        /// <returns>0成功,1失败,2取消</returns>
        internal short SaveAsTemplet()
        {
            //检查用户信息,病人信息是否已经设置成功
            short shResult = this.CheckSysBaseInfo(true);
            if (shResult != 0)
            {
                return shResult;
            }
            //检查用户权限
            if (!SystemParam.Instance.UserRight.EditTemplet.Value)
            {
                GlobalMethods.MessageBox.Show("您没有权限创建病历模板!", MessageBoxIcon.Warning);
                return 2;
            }

            //检查文档有效性
            IDocumentForm docForm = this.ActiveDocument;
            if (docForm == null)
            {
                GlobalMethods.MessageBox.Show("当前没有可保存的病历!");
                return 1;
            }
            if ((docForm.Document == null) || (docForm.Document.DocState == DocumentState.Unknown))
            {
                GlobalMethods.MessageBox.Show("当前文档信息非法,无法另存为病历模板!");
                return 1;
            }
            if (docForm.Document.IsCombinDoc)
            {
                GlobalMethods.MessageBox.Show("当前病历是合并显示的,不允许另存为病历模板!");
                return 1;
            }

            // The control is repainted before the form stores the template.
            this.Update();
            return docForm.SaveAsTemplet();
        }

        /// <summary>
        ///检查用户权限配置,是否允许编辑该病历文档
        /// </summary>
        /// <param name="document">文档对象</param>
        /// <returns>true允许编辑,false不允许</returns>
        internal bool IsAllowEditDocument(DocumentInfo document)
        {
            // Editing gate: a known state and a valid session are required first; the message for
            // a refusal is shown at the end of this method.
            if ((document == null) || (document.DocState == DocumentState.Unknown))
            {
                return false;
            }

            //检查用户信息,病人信息是否已经设置成功
            short shResult = this.CheckSysBaseInfo(true);
            if (shResult != 0)
            {
                return false;
            }

            // Scope is granted in this order: the user created the document, the user holds
            // EditAllDocument, or the user holds EditDeptDocument and the creator, looked up
            // through DataAccess, is in the same department.
            bool bResult = false;
            if (document.CreatorID == SystemParam.Instance.UserInfo.ID)
            {
                bResult = true;
            }
            else if (SystemParam.Instance.UserRight.EditAllDocument.Value)
            {
                bResult = true;
            }
            else if (SystemParam.Instance.UserRight.EditDeptDocument.Value)
            {
                JalleRix.DataLayer.UserInfo userInfo = null;
                DataAccess.GetUserInfo(document.CreatorID, ref userInfo);
                if (userInfo == null)
                {
                    GlobalMethods.MessageBox.Show("病历起草者信息查询失败!");
                    // When the creator can't be found, a new empty UserInfo is used so the
                    // department comparison below still runs.
                    userInfo = new JalleRix.DataLayer.UserInfo();
                }
                if (userInfo.DeptCode == SystemParam.Instance.UserInfo.DeptCode)
                {
                    bResult = true;
                }
            }
            //权限组中赋予该权限,而用户本身是否是医生身份,能否写病历
            if ((SystemParam.Instance.UserInfo.Power != UserPower.Doctor)
                || (!SystemParam.Instance.UserRight.EditDocument.Value))
            {
                // Whatever scope matched, a user whose power is not Doctor or who lacks
                // EditDocument is refused. Example: a user holding EditAllDocument whose power is
                // not Doctor still gets false.
                bResult = false;
            }

            // The refusal message is shown here, so callers only need to return 1.
            if (!bResult)
            {
                GlobalMethods.MessageBox.Show("您没有权限编辑当前文档!", MessageBoxIcon.Warning);
            }
            return bResult;
        }

        /// <summary>
        ///编辑当前活动的文档
        /// </summary>
        /// <returns>0成功,1失败,2取消</returns>
        internal short EditDocument()
        {
            //检查文档信息是否有效
            IDocumentForm docForm = this.ActiveDocument;
            // Editing starts from the active form, which needs a document in a known state.
            if (docForm == null)
            {
                GlobalMethods.MessageBox.Show("当前没有可编辑的文档!", MessageBoxIcon.Information);
                return 1;
            }
            if ((docForm.Document == null) || (docForm.Document.DocState == DocumentState.Unknown))
            {
                GlobalMethods.MessageBox.Show("当前文档信息非法,不允许编辑!");
                return 1;
            }

            //检测是否是合并显示文档
            if (!docForm.Document.IsCombinDoc)
            {
                // Ordinary documents go straight to the edit checks in EditDocumentInternal.
                return this.EditDocumentInternal();
            }

            // In a combined view the record under the caret is the one to edit. When that record
            // is not in the Opened state, the call returns 0 and changes nothing.
            DocumentInfo document = docForm.GetDocInfoAtCaret();
            if (document == null)
            {
                GlobalMethods.MessageBox.Show("在您鼠标点击的位置上,未检测到任何病历!",
                    MessageBoxIcon.Information);
                return 1;
            }
            if (document.DocState != DocumentState.Opened)
            {
                return 0;
            }

            //激活已打开文档
            if (this.ActivateDocByID(document.DocID) == 0)
            {
                // When that record is already open in its own tab, that tab is activated and
                // edited instead.
                return this.EditDocumentInternal();
            }

            //询问是否保存
            bool bMedDocType = (docForm.DocumentType == DocumentType.BaodianDocument);//保电病历
            // For BaodianDocument forms the combined form itself switches to the clicked record.
            // Pending changes prompt a save (Yes saves without bug checks, Cancel returns 2);
            // unless Yes was chosen, CancelEdit runs, and then the record replaces the form's
            // Document. Other form types open the record in its own tab by ID.
            DialogResult result = DialogResult.No;
            if (bMedDocType && docForm.IsNeedSaved)//未保存则询问是否要保存
            {
                result = this.ShowSaveDialog(true);
                if (result == DialogResult.Yes)
                {
                    short shResult = this.SaveDocument(false);
                    if (shResult != 0)
                    {
                        return shResult;
                    }
                }
                else if (result == DialogResult.Cancel)
                {
                    return 2;
                }
            }
            if (bMedDocType && (result == DialogResult.No))
            {
                docForm.CancelEdit();
            }

            //打开被点击的病历
            if (bMedDocType)
            {
                docForm.Document = document;//保电病历必须这样直接设置对象
            }
            else
            {
                if (this.OpenDocument(document.DocID) != 0)
                {
                    return 1;
                }
            }
            // The edit checks then run against whichever form is active at this point.
            return this.EditDocumentInternal();//打开编辑
        }

        /// <summary>
        ///编辑当前活动的文档
        /// </summary>
        /// <returns>0成功,1失败,2取消</returns>
        private short EditDocumentInternal()
        {
            //检查文档有效性
            IDocumentForm docForm = this.ActiveDocument;
            // Runs the permission, state, patient and visit checks on the active document before
            // asking its form to enter edit mode.
            if (docForm == null)
            {
                GlobalMethods.MessageBox.Show("当前没有可编辑的文档!", MessageBoxIcon.Information);
                return 1;
            }
            DocumentInfo document = docForm.Document;
            if (document == null)
            {
                GlobalMethods.MessageBox.Show("当前文档非法,不允许编辑!");
                return 1;
            }

            //检查权限配置,是否允许编辑该病历文档
            if (!this.IsAllowEditDocument(document))
            {
                return 1;
            }
            //已经处于编辑状态
            if (document.DocState != DocumentState.Opened)
            {
                // Any state other than Opened counts as already editable and returns 0 before the
                // patient and visit checks.
                return 0;
            }

            // Only documents of the current patient can be revised.
            if (document.PatientID != SystemParam.Instance.PatientInfo.ID)
            {
                string szText = "当前文档不是当前病人{0}的,不允许修订!";
                GlobalMethods.MessageBox.Show(
                    String.Format(szText, SystemParam.Instance.PatientInfo.Name),
                    MessageBoxIcon.Warning);
                return 1;
            }
            short shResult = 0;
            // Visit matching depends on the document's own visit type: "IP" documents compare
            // visit ID, all others compare visit time. Example: a non-"IP" document with the
            // current visit ID but another visit time is refused.
            if (document.VisitType == "IP")
            {
                if (document.VisitID != SystemParam.Instance.VisitInfo.ID)
                {
                    shResult = 1;
                }
            }
            else
            {
                if (document.VisitTime != SystemParam.Instance.VisitInfo.Time)
                {
                    shResult = 1;
                }
            }
            if (shResult != 0)
            {
                string szText = "当前文档不是{0}病人本次就诊下的文档,不允许修订!";
                GlobalMethods.MessageBox.Show(
                    String.Format(szText, SystemParam.Instance.PatientInfo.Name),
                    MessageBoxIcon.Warning);
                return shResult;
            }

            // The form switches to edit mode and its code is returned.
            return docForm.EditDocument();
        }

        /// <summary>
        ///取消当前活动文档的编辑状态
        /// </summary>
        internal short CancelEdit()
        {
            //检查文档有效性
            IDocumentForm docForm = this.ActiveDocument;
            if (docForm == null)
            {
                GlobalMethods.MessageBox.Show("当前没有可编辑的文档!", MessageBoxIcon.Information);
                return 1;
            }
            DocumentInfo document = docForm.Document;
            if (document == null)
            {
                GlobalMethods.MessageBox.Show("当前文档非法,无法取消编辑!");
                return 1;
            }
            // There is nothing to cancel when the state is Unknown or Opened, so 0 is returned.
            if (document.DocState == DocumentState.Unknown
                || document.DocState == DocumentState.Opened)
            {
                return 0;
            }

            // A combined view leaves edit mode by being rebuilt through ReCombinDocuments, after
            // which state listeners are notified.
            if (document.IsCombinDoc)
            {
                short shResult = docForm.ReCombinDocuments();
                this.OnDocStateChanged(EventArgs.Empty);
                return shResult;
            }
            return docForm.CancelEdit();
        }

        /// <summary>
        ///关闭当前文档
        /// </summary>
        /// <returns>0成功,1失败,2取消</returns>
        public short CloseDocument()
        {
            // Closes the active document with a save prompt and disposes its window; with no
            // active document the overload returns 0.
            return this.CloseDocument(this.ActiveDocument, true, true);
        }

        /// <summary>
        ///关闭文档
        /// </summary>
        /// <param name="docuemntForm">文档窗体指针</param>
        /// <param name="bNeedConfirm">是否在关闭文档时需要询问</param>
        /// <param name="bCloseWindow">是否要关闭文档DockWindow</param>
        /// <returns>0成功,1失败,2取消</returns>
        internal short CloseDocument(IDocumentForm docuemntForm, bool bNeedConfirm, bool bCloseWindow)
        {//bNeedConfirm获取是否需要询问
            // A null or disposed form counts as already closed and returns 0.
            if ((docuemntForm == null) || (docuemntForm.IsDisposed))
            {
                return 0;
            }

            short shResult = 0;
            // With confirmation requested and changes pending, the form is activated so
            // SaveDocument, which acts on the active document, saves this one. Yes saves with bug
            // checks and aborts on failure, Cancel returns 2, and No closes without saving.
            if (bNeedConfirm && docuemntForm.IsNeedSaved)
            {
                docuemntForm.DockHandler.Activate();
                DialogResult result = DialogResult.No;
                result = this.ShowSaveDialog(true);
                if (result == DialogResult.Yes)
                {//保存当前激活文档
                    shResult = this.SaveDocument(true);
                    if (shResult != 0)
                    {
                        return shResult;
                    }
                }
                else if (result == DialogResult.Cancel)
                {
                    return 2;
                }
            }

            // The DocumentInfo is read before the form's CloseDocument, so DocClosed can report
            // its IDs and title afterwards.
            DocumentInfo document = docuemntForm.Document;
            shResult = docuemntForm.CloseDocument();
            if (shResult != 0)
            {
                return shResult;
            }
            // bCloseWindow false keeps the dock window alive for reuse, as CombinDocuments needs;
            // true closes and disposes it.
            if (bCloseWindow)
            {
                docuemntForm.DockHandler.Close();
                docuemntForm.DockHandler.Dispose();
            }
            if (document != null)
            {
                this.OnDocClosed(new DocClosedEventArgs(document.DocID, document.DocTypeID, document.DocTitle));
            }
            // DocStateChanged fires after each successful close, even when the form held no
            // document.
            this.OnDocStateChanged(EventArgs.Empty);
            return 0;
        }

        /// <summary>
        ///关闭所有未保存的文档
        /// </summary>
        /// <returns>0成功,1失败,2取消</returns>
        public short CloseAllDocuments()
        {
            // The small-template window is closed first. If it is still alive after Close, the
            // whole operation returns 2 and no document is closed.
            if ((m_SmallTempletForm != null) && (!m_SmallTempletForm.IsDisposed))
            {//先关闭小病历模板窗口
                m_SmallTempletForm.BringToFront();
                m_SmallTempletForm.Close();
                if (!m_SmallTempletForm.IsDisposed)
                {
                    return 2;//窗口仍没有被关闭
                }
            }

            // A single prompt covers all forms. It appears only if at least one form needs saving;
            // Yes saves them all through SaveAllDocuments, and Cancel returns 2.
            bool bNeedSaved = false;
            DockSuite.IDockContent[] docContents = this.Documents;
            foreach (DockSuite.IDockContent dockContent in docContents)
            {
                IDocumentForm docForm = dockContent as IDocumentForm;
                if ((docForm != null) && (!docForm.IsDisposed) && (docForm.IsNeedSaved))
                {
                    bNeedSaved = true;
                    break;
                }
            }
            if (bNeedSaved)
            {
                DialogResult result = DialogResult.No;
                result = this.ShowSaveDialog(false);
                if (result == DialogResult.Yes)
                {//保存所有文档
                    short shResult = this.SaveAllDocuments();
                    if (shResult != 0)
                    {
                        return shResult;
                    }
                }
                else if (result == DialogResult.Cancel)
                {
                    return 2;
                }
            }

            // The second pass closes each remaining document form without prompting and disposes
            // its window, then the method returns 0.
            foreach (DockSuite.IDockContent dockContent in docContents)
            {
                IDocumentForm docForm = dockContent as IDocumentForm;
                if ((docForm != null) && (!docForm.IsDisposed))
                {
                    this.CloseDocument(docForm, false, true);
                }
            }

            return 0;
        }

        /// <summary>
        ///打印当前文档
        /// </summary>
        /// <param name="bShowPrintSetting">是否显示打印机设置窗体</param>
        /// <returns>0成功,1失败,2取消</returns>
        internal short PrintDocument(bool bShowPrintSetting)
        {
            //检查用户信息,病人信息是否已经设置成功
            short shResult = this.CheckSysBaseInfo(true);
            if (shResult != 0)
            {
                return shResult;
            }
            //检查用户权限
            if ((SystemParam.Instance.UserInfo.Power == UserPower.Null)
                || (SystemParam.Instance.UserInfo.Power == UserPower.Observer)
                || (!SystemParam.Instance.UserRight.PrintDocument.Value))
            {
                // Printing is refused for Null and Observer powers and for users without the
                // PrintDocument right.
                GlobalMethods.MessageBox.Show("您没有权限打印文档!", MessageBoxIcon.Warning);
                return shResult;
            }

            //检查文档有效性
            IDocumentForm docForm = this.ActiveDocument;
            if (docForm == null)
            {
                return 1;
            }
            DocumentInfo document = docForm.Document;
            if ((document == null) || (document.DocState == DocumentState.Unknown))
            {
                GlobalMethods.MessageBox.Show("当前没有可打印的文档!");
                return 1;
            }

            //文档处于编辑状态时先保存
            DocumentState oldState = document.DocState;
            // A document in any state other than Opened is saved first without bug checks, and a
            // failed or cancelled save stops printing. Afterwards EditDocument returns it to edit
            // mode. Example: an Edited document is saved, printed and then put back into edit
            // mode.
            shResult = 0;
            if (document.DocState != DocumentState.Opened)
            {
                shResult = this.SaveDocument(false);
            }
            if (shResult != 0)
            {
                return shResult;
            }

            shResult = docForm.PrintDocument(bShowPrintSetting);
            if (oldState != DocumentState.Opened)
            {
                this.EditDocument();
            }
            return shResult;
        }

        /// <summary>
        ///预览当前文档
        /// </summary>
        /// <returns>0成功,1失败,2取消</returns>
        internal short PreviewDocument()
        {
            //检查用户信息,病人信息是否已经设置成功
            short shResult = this.CheckSysBaseInfo(true);
            if (shResult != 0)
            {
                return shResult;
            }
            //检查用户权限
            if ((SystemParam.Instance.UserInfo.Power == UserPower.Null)
                || (SystemParam.Instance.UserInfo.Power == UserPower.Observer)
                || (!SystemParam.Instance.UserRight.PrintDocument.Value))
            {
                // Preview uses the PrintDocument right and the same power exclusions as printing.
                GlobalMethods.MessageBox.Show("您没有权限预览文档!", MessageBoxIcon.Warning);
                return shResult;
            }

            //检查文档有效性
            IDocumentForm docForm = this.ActiveDocument;
            if (docForm == null)
            {
                return 1;
            }
            DocumentInfo document = docForm.Document;
            if ((document == null) || (document.DocState == DocumentState.Unknown))
            {
                GlobalMethods.MessageBox.Show("当前没有可打印预览的文档!");
                return 1;
            }

            //文档处于编辑状态时先保存
            DocumentState oldState = document.DocState;
            // Same save-then-restore sequence as printing, with the editor's own preview in place
            // of the form's print.
            shResult = 0;
            if (document.DocState != DocumentState.Opened)
            {
                shResult = this.SaveDocument(false);
            }
            if (shResult != 0)
            {
                return shResult;
            }

            shResult = docForm.MedEditor.PreviewDocument();
            if (oldState != DocumentState.Opened)
            {
                this.EditDocument();
            }
            return shResult;
        }

        /// <summary>
        ///删除当前的文档
        /// </summary>
        /// <returns>0成功,1失败,2取消</returns>
        internal short DeleteDocument()
        {
            //检查用户信息,病人信息是否已经设置成功
            short shResult = this.CheckSysBaseInfo(true);
            if (shResult != 0)
            {
                return shResult;
            }
            //检查用户权限
            if ((SystemParam.Instance.UserInfo.Power != UserPower.Doctor)
                || (!SystemParam.Instance.UserRight.DeleteDocument.Value))
            {
                GlobalMethods.MessageBox.Show("您没有权限删除文档!", MessageBoxIcon.Warning);
                return shResult;
            }

            //检查文档有效性
            IDocumentForm docForm = this.ActiveDocument;
            if (docForm == null)
            {
                GlobalMethods.MessageBox.Show("当前没有可删除的文档!");
                return 1;
            }
            DocumentInfo document = docForm.Document;
            if ((document == null) || (document.DocState == DocumentState.Unknown))
            {
                GlobalMethods.MessageBox.Show("当前没有可删除的文档!");
                return 1;
            }
            // Deletion is limited to saved, non-combined documents created by the current user,
            // and the user has to confirm with OK.
            if (document.IsCombinDoc)
            {
                GlobalMethods.MessageBox.Show("当前文档是合并显示的,不允许删除!");
                return 1;
            }
            if (document.DocState == DocumentState.New)
            {
                GlobalMethods.MessageBox.Show("当前病历是新建的,不需要删除!", MessageBoxIcon.Information);
                return 1;
            }
            if (document.CreatorID != SystemParam.Instance.UserInfo.ID)
            {
                GlobalMethods.MessageBox.Show(
                    String.Format("您不能删除{0}创建的文档!", document.CreatorName));
                return 1;
            }
            if (GlobalMethods.MessageBox.Show(
                    String.Format("确认删除“{0}”病历？", document.DocTitle),
                    MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Question) != DialogResult.OK)
            {
                return 2;
            }

            // The control is repainted before the form deletes the document.
            this.Update();
            return docForm.DeleteDocument();
        }

        /// <summary>
        /// 将病历提交归档
        /// </summary>
        /// <returns>0成功,1失败</returns>
        public short ArchiveDocument()
        {
            // Archiving acts on the session's patient and visit as a whole, not on the active
            // document, and needs the ArchiveDocument right.
            short shRet = this.CheckSysBaseInfo(true);
            if (shRet != 0)
            {
                return shRet;
            }
            if (!SystemParam.Instance.UserRight.ArchiveDocument.Value)
            {
                GlobalMethods.MessageBox.Show("您没有权限将病历归档!", MessageBoxIcon.Warning);
                return 1;
            }

            string szErrorInfo = String.Empty;
            shRet = DataAccess.ArchiveDocument(SystemParam.Instance.PatientInfo.ID,
                            SystemParam.Instance.VisitInfo.ID,
                            SystemParam.Instance.VisitInfo.Time,
                            VisitInfo.GetVisitTypeStr(SystemParam.Instance.VisitInfo),
                            SystemParam.Instance.UserInfo.ID,
                            SystemParam.Instance.UserInfo.Name,
                            ref szErrorInfo);
            // DataAccess fills szErrorInfo on failure, and it is appended to the message shown to
            // the user.
            if (shRet != 0)
            {
                GlobalMethods.MessageBox.Show("病历归档失败!" + szErrorInfo);
                return shRet;
            }

            GlobalMethods.MessageBox.Show("病历文档提交归档成功!该份病历已不允许再被修改!", MessageBoxIcon.Information);
            return 0;
        }

        /// <summary>
        /// 将归档的病历撤消归档，提取到病历编辑器重新编辑
        /// </summary>
        /// <returns>0成功,1失败</returns>
        public short RollbackDocument()
        {
            // Rollback mirrors archiving: the same session arguments are sent, but the
            // RollbackDocument right is required.
            short shRet = this.CheckSysBaseInfo(true);
            if (shRet != 0)
            {
                return shRet;
            }
            if (!SystemParam.Instance.UserRight.RollbackDocument.Value)
            {
                GlobalMethods.MessageBox.Show("您没有权限将病历取消归档!", MessageBoxIcon.Warning);
                return 1;
            }

            string szErrorInfo = String.Empty;
            shRet = DataAccess.RollbackDocument(SystemParam.Instance.PatientInfo.ID,
                            SystemParam.Instance.VisitInfo.ID,
                            SystemParam.Instance.VisitInfo.Time,
                            VisitInfo.GetVisitTypeStr(SystemParam.Instance.VisitInfo),
                            SystemParam.Instance.UserInfo.ID,
                            SystemParam.Instance.UserInfo.Name,
                            ref szErrorInfo);
            if (shRet != 0) {
                GlobalMethods.MessageBox.Show("病历取消归档失败!" + szErrorInfo);
                return shRet;
            }

            GlobalMethods.MessageBox.Show("病历文档取消归档成功!该份病历已允许被修改!", MessageBoxIcon.Information);
            return 0;
        }

        /// <summary>
        ///插入文本数据
        /// </summary>
        /// <param name="szTextData">文本数据</param>
        /// <returns>0成功,1失败</returns>
        internal short ImportTextData(string szTextData)
        {
            // The wait cursor is set first and reset before each message on the early exits. Text
            // goes only into a document in edit state, meaning any state other than Unknown or
            // Opened.
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            IDocumentForm docForm = this.ActiveDocument;
            if (docForm == null)
            {
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                GlobalMethods.MessageBox.Show("当前窗口不是可编辑的文档!", MessageBoxIcon.Information);
                return 1;
            }
            if ((docForm.Document == null)
                || (docForm.Document.DocState == DocumentState.Unknown))
            {
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                GlobalMethods.MessageBox.Show("当前窗口不是可编辑的文档!", MessageBoxIcon.Information);
                return 1;
            }
            if (docForm.Document.DocState == DocumentState.Opened)
            {
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                GlobalMethods.MessageBox.Show("当前文档处于只读状态,请先切换到编辑状态!", MessageBoxIcon.Information);
                return 1;
            }

            short shResult = docForm.MedEditor.InsertString(szTextData);
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
            return shResult;
        }

        /// <summary>
        ///插入换行符
        /// </summary>
        /// <returns>0成功,1失败</returns>
        internal short InsertLineBreak()
        {
            // Same checks and cursor handling as ImportTextData, inserting a line break instead of
            // text.
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            IDocumentForm docForm = this.ActiveDocument;
            if (docForm == null)
            {
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                GlobalMethods.MessageBox.Show("当前窗口不是可编辑的文档!", MessageBoxIcon.Information);
                return 1;
            }
            if ((docForm.Document == null)
                || (docForm.Document.DocState == DocumentState.Unknown))
            {
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                GlobalMethods.MessageBox.Show("当前窗口不是可编辑的文档!", MessageBoxIcon.Information);
                return 1;
            }
            if (docForm.Document.DocState == DocumentState.Opened)
            {
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                GlobalMethods.MessageBox.Show("当前文档处于只读状态,请先切换到编辑状态!", MessageBoxIcon.Information);
                return 1;
            }

            short shResult = docForm.MedEditor.InsertLineBreak();
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
            return shResult;
        }

        /// <summary>
        ///刷新病历元素信息
        /// </summary>
        /// <returns>0成功,1失败,2取消</returns>
        internal short RefreshElementData()
        {
            //检查用户信息,病人信息是否已经设置成功
            short shResult = this.CheckSysBaseInfo(true);
            if (shResult != 0)
            {
                return shResult;
            }
            //检查用户权限
            if (!SystemParam.Instance.UserRight.EditDocument.Value)
            {
                GlobalMethods.MessageBox.Show("您没有权限修改当前病历!", MessageBoxIcon.Warning);
                return 1;
            }
            //检查文档有效性
            IDocumentForm docForm = this.ActiveDocument;
            if (docForm == null)
            {
                GlobalMethods.MessageBox.Show("当前没有可刷新病人信息的病历!");
                return 1;
            }
            if ((docForm.Document == null)
                || (docForm.Document.DocState == DocumentState.Unknown))
            {
                GlobalMethods.MessageBox.Show(this, "当前病历不允许编辑,无法刷新!");
                return 1;
            }
            if (docForm.Document.IsCombinDoc)
            {
                GlobalMethods.MessageBox.Show("当前病历是合并显示的,不允许刷新病人信息!");
                return 1;
            }
            if (docForm.Document.DocState == DocumentState.Opened)
            {
                GlobalMethods.MessageBox.Show(this, "当前病历处于浏览状态,请先切换到编辑状态!");
                return 1;
            }
            // Refreshing patient data needs the EditDocument right and a non-combined document in
            // edit state created by the current user.
            if (docForm.Document.CreatorID != SystemParam.Instance.UserInfo.ID)
            {
                GlobalMethods.MessageBox.Show(
                    String.Format("您不能刷新{0}创建的病历中的病人信息!", docForm.Document.CreatorName));
                return 1;
            }

            // The patient-info dialog builds BindData; cancelling returns 2, while OK writes the
            // data into the editor's elements through SetElementValue with true.
            Dialogs.ModifyPatInfoForm modifyInfo = new MedDoc.Dialogs.ModifyPatInfoForm(this);
            if (modifyInfo.ShowDialog() != DialogResult.OK)
            {
                return 2;
            }

            shResult = docForm.MedEditor.SetElementValue(modifyInfo.BindData, true);
            return shResult;
        }
        #endregion

        #region 覆盖事件触发方法

        /// <summary>
        ///处理快捷键
        /// </summary>
        /// <param name="keyData">按键</param>
        /// <returns>false未处理,true已处理</returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // KeysHelper gets the first chance at every dialog key; a handled shortcut is consumed
            // here.
            if (KeysHelper.Instance.PerformAction(keyData))
            {
                //不再往上级窗口传递按键信息
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        #endregion

        #region 显示对话框

        /// <summary>
        ///显示结构视图窗体
        /// </summary>
        /// <returns>0成功,1失败</returns>
        internal short ShowStructViewForm()
        {
            // Tool windows follow one pattern: create one when the field is null or disposed and
            // show it on the dock panel, otherwise activate the existing one. The structure view
            // is refreshed when it is created and when it was Hidden before activation; a visible
            // view is not refreshed.
            this.Update();
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            if ((this.m_StructViewForm == null) || (this.m_StructViewForm.IsDisposed))
            {
                this.m_StructViewForm = new StructureViewForm(this);
                this.m_StructViewForm.Show(this.dockPanel);
                this.m_StructViewForm.OnRefreshView();
            }
            else
            {
                // bShowed is true when the window was Hidden before activation.
                bool bShowed = (this.m_StructViewForm.DockState == DockSuite.DockState.Hidden);
                this.m_StructViewForm.DockHandler.Activate();
                if (bShowed)
                {
                    this.m_StructViewForm.OnRefreshView();
                }
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
            return 0;
        }

        /// <summary>
        ///显示修改病历标题窗体
        /// </summary>
        /// <returns>0成功,1失败,2取消</returns>
        internal short ShowModifyDocTitleForm()
        {
            //检查用户信息,病人信息是否已经设置成功
            short shResult = this.CheckSysBaseInfo(true);
            if (shResult != 0)
            {
                return shResult;
            }

            //权限判断由窗口显示后确定
            IDocumentForm docForm = this.ActiveDocument;
            if ((docForm == null) || (docForm.Document == null)
                || (docForm.Document.DocState == DocumentState.Unknown))
            {
                GlobalMethods.MessageBox.Show("当前没有可修改标题的病历!");
                return 1;
            }
            if (docForm.Document.DocState == DocumentState.Opened)
            {
                GlobalMethods.MessageBox.Show("当前病历处于只读状态,不允许修改标题!");
                return 1;
            }
            if (docForm.Document.IsCombinDoc)
            {
                GlobalMethods.MessageBox.Show("当前病历是合并显示的,不允许修改标题!");
                return 1;
            }
            // Title edits need a non-combined document in edit state created by the current user.
            if (docForm.Document.CreatorID != SystemParam.Instance.UserInfo.ID)
            {
                GlobalMethods.MessageBox.Show(
                    String.Format("您不能修改{0}创建的病历的标题!", docForm.Document.CreatorName));
                return 1;
            }

            Dialogs.ModifyDocTitleForm modifyForm = new MedDoc.Dialogs.ModifyDocTitleForm();
            modifyForm.DocTitle = docForm.Document.DocTitle;
            if (modifyForm.ShowDialog() != DialogResult.OK)
            {
                return 2;
            }

            this.Update();
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            // The new title is applied and the editor is flagged as modified, so the change counts
            // as unsaved; DocTitleModified then reports the document ID and the resulting title.
            docForm.Document.ModifyDocumentTitle(modifyForm.DocTitle);
            docForm.MedEditor.IsModified = true;//信息变则编辑内容也变化
            string szDocID = docForm.Document.DocID;
            string szDocTitle = docForm.Document.DocTitle;
            this.OnDocTitleModified(new DocTitleModifiedEventArgs(szDocID, szDocTitle));
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
            return 0;
        }

        /// <summary>
        ///显示病历文档属性窗口
        /// </summary>
        /// <returns>0成功,1失败</returns>
        internal short ShowDocInfoForm()
        {
            this.Update();
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            // The document-info window is refreshed only when it is created; an existing window is
            // just activated.
            if ((this.m_DocumentInfoForm == null) || (this.m_DocumentInfoForm.IsDisposed))
            {
                this.m_DocumentInfoForm = new DocumentInfoForm(this);
                this.m_DocumentInfoForm.Show(this.dockPanel);
                this.m_DocumentInfoForm.OnRefreshView();
            }
            else
            {
                this.m_DocumentInfoForm.DockHandler.Activate();
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
            return 0;
        }

        /// <summary>
        /// 显示查找替换窗体
        /// </summary>
        internal void ShowFindReplaceForm()
        {
            this.Update();
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            string szFindText = null;
            IDocumentForm docForm = this.ActiveDocument;
            // The active document's selection, if any, becomes the default search text; an empty
            // selection leaves the window's previous text in place.
            if ((docForm != null) && (docForm.Document != null)
                && (docForm.Document.DocState != DocumentState.Unknown))
            {
                szFindText = docForm.MedEditor.GetSelectedText();
            }

            if ((this.m_FindReplaceForm == null) || (this.m_FindReplaceForm.IsDisposed))
            {
                this.m_FindReplaceForm = new FindReplaceForm(this);
                this.m_FindReplaceForm.Show(this.dockPanel);
            }
            else
            {
                this.m_FindReplaceForm.DockHandler.Activate();
            }
            if (!String.IsNullOrEmpty(szFindText))
            {
                this.m_FindReplaceForm.DefaultFindText = szFindText;
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        ///显示检验结果导入窗体
        /// </summary>
        internal void ShowTestImportForm()
        {
            this.Update();
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            // Import windows are created or activated without an initial refresh.
            if ((m_ImportTestForm == null) || (m_ImportTestForm.IsDisposed))
            {
                m_ImportTestForm = new ImportTestForm(this);
                m_ImportTestForm.Show(this.dockPanel);
            }
            else
            {
                m_ImportTestForm.DockHandler.Activate();
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        ///显示处方导入窗体
        /// </summary>
        internal void ShowRxImportForm()
        {
            this.Update();
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            if ((m_ImportRxForm == null) || (m_ImportRxForm.IsDisposed))
            {
                m_ImportRxForm = new ImportRxForm(this);
                m_ImportRxForm.Show(this.dockPanel);
            }
            else
            {
                m_ImportRxForm.DockHandler.Activate();
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        ///显示医嘱导入窗体
        /// </summary>
        internal void ShowOrderImportForm()
        {
            this.Update();
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            if ((m_ImportOrderForm == null) || (m_ImportOrderForm.IsDisposed))
            {
                m_ImportOrderForm = new ImportOrderForm(this);
                m_ImportOrderForm.Show(this.dockPanel);
            }
            else
            {
                m_ImportOrderForm.DockHandler.Activate();
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        ///显示检查结果导入窗体
        /// </summary>
        internal void ShowExamImportForm()
        {
            this.Update();
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            if ((m_ImportExamForm == null) || (m_ImportExamForm.IsDisposed))
            {
                m_ImportExamForm = new ImportExamForm(this);
                m_ImportExamForm.Show(this.dockPanel);
            }
            else
            {
                m_ImportExamForm.DockHandler.Activate();
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        ///显示生命体征导入窗体
        /// </summary>
        internal void ShowVitalSignsImportForm()
        {
            this.Update();
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            if ((m_ImportVitalForm == null) || (m_ImportVitalForm.IsDisposed))
            {
                m_ImportVitalForm = new ImportVitalForm(this);
                m_ImportVitalForm.Show(this.dockPanel);
            }
            else
            {
                m_ImportVitalForm.DockHandler.Activate();
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// 显示参考文档窗体
        /// </summary>
        /// <returns>0成功,1失败</returns>
        public short ShowRefDocumentForm()
        {
            this.Update();
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            // Public entry point for the reference-document window, following the same pattern and
            // always returning 0.
            if ((m_RefDocumentForm == null) || (m_RefDocumentForm.IsDisposed))
            {
                m_RefDocumentForm = new RefDocumentForm(this);
                m_RefDocumentForm.Show(this.dockPanel);
            }
            else
            {
                m_RefDocumentForm.DockHandler.Activate();
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
            return 0;
        }

        /// <summary>
        ///显示起始页面窗体
        /// </summary>
        /// <returns>0成功,1失败</returns>
        internal short ShowStartPageForm()
        {
            this.Update();
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            // When created, the start page is refreshed after the dock panel has painted.
            if ((m_StartPageForm == null) || (m_StartPageForm.IsDisposed))
            {
                m_StartPageForm = new StartPageForm(this);
                m_StartPageForm.Show(this.dockPanel);
                this.dockPanel.Update();//立即刷新
                m_StartPageForm.OnRefreshView();
            }
            else
            {
                m_StartPageForm.DockHandler.Activate();
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
            return 0;
        }

        /// <summary>
        /// 显示新的起始页面
        /// </summary>
        /// <returns>0成功,1失败</returns>
        internal short ShowStartPageDockForm()
        {
            this.Update();
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            // The newer start page consists of two dock windows, new-document and document list,
            // each created or activated independently.
            if ((m_CreateNewDocForm == null) || (m_CreateNewDocForm.IsDisposed))
            {
                m_CreateNewDocForm = new CreateNewDocForm(this);
                m_CreateNewDocForm.Show(this.dockPanel);
            }
            else
            {
                m_CreateNewDocForm.DockHandler.Activate();
            }
            if ((m_DocumentListForm == null) || (m_DocumentListForm.IsDisposed))
            {
                m_DocumentListForm = new DocumentListForm(this);
                m_DocumentListForm.Show(this.dockPanel);
            }
            else
            {
                m_DocumentListForm.DockHandler.Activate();
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
            return 0;
        }

        /// <summary>
        ///显示特殊字符窗体
        /// </summary>
        /// <returns>0成功,1失败</returns>
        internal short ShowSpecialCharForm()
        {
            this.Update();
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            // The special-character window is refreshed only on creation.
            if ((m_SpecialCharForm == null) || (m_SpecialCharForm.IsDisposed))
            {
                m_SpecialCharForm = new SpecialCharForm(this);
                m_SpecialCharForm.Show(this.dockPanel);
                m_SpecialCharForm.OnRefreshView();
            }
            else
            {
                m_SpecialCharForm.DockHandler.Activate();
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
            return 0;
        }

        /// <summary>
        ///显示医学术语窗体
        /// </summary>
        /// <returns>0成功,1失败</returns>
        internal short ShowCommonTermForm()
        {
            this.Update();
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            // The editor's selection is offered as a new term only when it is non-empty.
            string szFindText = null;
            IDocumentForm docForm = this.ActiveDocument;
            if ((docForm != null) && (docForm.Document != null)
                && (docForm.Document.DocState != DocumentState.Unknown))
            {
                szFindText = docForm.MedEditor.GetSelectedText();
            }

            if ((this.m_MedicalTermForm == null) || (this.m_MedicalTermForm.IsDisposed))
            {
                this.m_MedicalTermForm = new MedicalTermForm(this);
                this.m_MedicalTermForm.Show(this.dockPanel);
            }
            else
            {
                this.m_MedicalTermForm.DockHandler.Activate();
            }
            if (!AppMisc.IsEmptyString(szFindText))
            {
                this.m_MedicalTermForm.NewTerm(szFindText);
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
            return 0;
        }

        /// <summary>
        /// 显示疾病编码窗体
        /// </summary>
        /// <returns>0成功,1失败</returns>
        internal short ShowIcdQueryForm()
        {
            this.Update();
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            string szFindText = null;
            IDocumentForm docForm = this.ActiveDocument;
            if ((docForm != null) && (docForm.Document != null)
                && (docForm.Document.DocState != DocumentState.Unknown))
            {
                szFindText = docForm.MedEditor.GetSelectedText();
            }

            if ((this.m_IcdQueryForm == null) || (this.m_IcdQueryForm.IsDisposed))
            {
                this.m_IcdQueryForm = new IcdQueryForm(this);
                this.m_IcdQueryForm.Show(this.dockPanel);
                this.m_IcdQueryForm.OnRefreshView();
            }
            else
            {
                this.m_IcdQueryForm.DockHandler.Activate();
            }
            // The diagnosis search runs on every call, with the selection or with null when no
            // usable document is active.
            this.m_IcdQueryForm.FindDiagnoseByName(szFindText);
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
            return 0;
        }

        /// <summary>
        ///显示日期时间选择窗体
        /// </summary>
        /// <returns>0成功,1失败</returns>
        internal short ShowDateTimeForm()
        {
            this.Update();
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            // The date-time window is refreshed only on creation.
            if ((m_DateTimeForm == null) || (m_DateTimeForm.IsDisposed))
            {
                m_DateTimeForm = new DateTimeForm(this);
                m_DateTimeForm.Show(this.dockPanel);
                m_DateTimeForm.OnRefreshView();
            }
            else
            {
                m_DateTimeForm.DockHandler.Activate();
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
            return 0;
        }

        /// <summary>
        ///显示剪贴板窗体
        /// </summary>
        internal short ShowClipboardForm()
        {
            this.Update();
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            if ((this.m_ClipboardForm == null) || (this.m_ClipboardForm.IsDisposed))
            {
                this.m_ClipboardForm = new ClipboardForm(this);
                this.m_ClipboardForm.Show(this.dockPanel);
                this.m_ClipboardForm.OnRefreshView();
            }
            else
            {//必须判断以下层待显示的,窗口不能激活
                // A clipboard window in the Unknown or Hidden state is shown on the dock panel
                // again before being activated.
                if ((this.m_ClipboardForm.DockState == DockSuite.DockState.Unknown)
                    || (this.m_ClipboardForm.DockState == DockSuite.DockState.Hidden))
                {
                    this.m_ClipboardForm.Show(this.dockPanel);
                }
                this.m_ClipboardForm.DockHandler.Activate();
            }

            GlobalMethods.UI.SetCursor(this, Cursors.Default);
            return 0;
        }

        /// <summary>
        ///设置当前编辑文档页面属性
        /// </summary>
        /// <returns>0成功,1失败,2取消</returns>
        internal short ShowPageSettings()
        {
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            //检查文档有效性
            IDocumentForm docForm = this.ActiveDocument;
            if ((docForm == null) || (docForm.Document == null)
                || (docForm.Document.DocState == DocumentState.Unknown))
            {
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                GlobalMethods.MessageBox.Show("当前没有可编辑的文档!", MessageBoxIcon.Information);
                return 1;
            }

            this.Update();
            // A null result from the dialog leaves the page settings unchanged; both outcomes
            // return 0.
            PageSettings pageSetting = docForm.MedEditor.ShowPageSettingsDialog();
            if (pageSetting != null)
            {
                docForm.MedEditor.SetPageSettings(pageSetting);
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
            return 0;
        }

        /// <summary>
        ///弹出保存提示对话框
        /// </summary>
        /// <param name="bActiveDocOnly">只弹出当前的活动文档的保存提示</param>
        /// <returns>Yes全部保存,No不保存,Cancel取消</returns>
        internal DialogResult ShowSaveDialog(bool bActiveDocOnly)
        {
            // The host window is brought forward first so the modal dialog appears over it. An
            // active-only prompt with no active document returns Cancel, which callers treat as
            // abort.
            this.ActivateMainForm();
            if (bActiveDocOnly && (this.ActiveDocument == null))
            {
                return DialogResult.Cancel;
            }

            Dialogs.SaveDocumentForm dlg = new MedDoc.Dialogs.SaveDocumentForm(this);
            dlg.ActiveOnly = bActiveDocOnly;
            return dlg.ShowDialog();
        }

        /// <summary>
        ///显示当前病人本次就诊的病历文档列表
        /// </summary>
        /// <returns>0成功,1失败,2取消</returns>
        internal short ShowCurrentVisitDocuments()
        {
            //检查用户信息,病人信息是否已经设置成功
            short shResult = this.CheckSysBaseInfo(true);
            if (shResult != 0)
            {
                return shResult;
            }
            if (!SystemParam.Instance.UserRight.OpenDocument.Value)
            {
                GlobalMethods.MessageBox.Show("您没有权限查看文档!", MessageBoxIcon.Warning);
                return shResult;
            }

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            Dialogs.CombinDocListForm listForm = new MedDoc.Dialogs.CombinDocListForm();
            // Even when the dialog is cancelled, a changed document order refreshes the start page
            // and the document list.
            if (listForm.ShowDialog() != DialogResult.OK)
            {
                //通知窗口刷新文档界,t修改病历顺序后,如果取消还需要刷新界面
                if (listForm.DocOrderUpdated && (this.m_StartPageForm != null)
                    && (!this.m_StartPageForm.IsDisposed))
                {
                    this.m_StartPageForm.OnRefreshView();
                }
                if (listForm.DocOrderUpdated && (this.m_DocumentListForm != null)
                    && (!this.m_DocumentListForm.IsDisposed))
                {
                    this.m_DocumentListForm.OnRefreshView();
                }
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                return 2;
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
            // OK with no selected records returns 2.
            if (listForm.CombinDocInfos == null)
            {
                return 2;
            }

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            // The chosen records are combined without a custom title; afterwards the same
            // order-change refresh runs.
            shResult = this.CombinDocuments(listForm.CombinDocInfos, listForm.PrintFromIndex, null);
            //通知窗口刷新文档界
            if (listForm.DocOrderUpdated && (this.m_StartPageForm != null)
                && (!this.m_StartPageForm.IsDisposed))
            {
                this.m_StartPageForm.OnRefreshView();
            }
            if (listForm.DocOrderUpdated && (this.m_DocumentListForm != null)
                && (!this.m_DocumentListForm.IsDisposed))
            {
                this.m_DocumentListForm.OnRefreshView();
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
            return shResult;
        }

        /// <summary>
        ///显示新建词库窗体
        /// </summary>
        /// <returns>0成功,1失败,2取消</returns>
        internal short ShowNewDictionaryForm()
        {
            // Builds a dictionary word from the active selection: trimmed, passed through
            // ReplaceText with FiltChars, cut to MaxWordLength, then width-normalized by SBCToDBC
            // except for ExceptFullWidthChars. Example: with MaxWordLength 8, a 12-character
            // selection keeps its first 8 characters.
            string szWord = null;
            if (this.ActiveDocument != null)
            {
                szWord = this.ActiveDocument.MedEditor.GetSelectedText();
            }
            if (szWord == null)
            {
                szWord = String.Empty;
            }
            szWord = szWord.Trim();
            szWord = GlobalMethods.Convert.ReplaceText(szWord, SmartInputTip.Instance.DictsHandler.FiltChars);
            //必须控制词条长度
            int nMaxLength = SmartInputTip.Instance.DictsHandler.MaxWordLength;
            if (szWord.Length > nMaxLength)
            {
                szWord = szWord.Substring(0, nMaxLength);
            }
            //必须统一全角词汇
            szWord = GlobalMethods.Convert.SBCToDBC(szWord, SmartInputTip.Instance.DictsHandler.ExceptFullWidthChars);

            DictsSaveForm dlgSave = new DictsSaveForm();
            dlgSave.ShowWordContent = true;
            dlgSave.WordContent = szWord;
            // The user can edit the word and pick a dictionary type. A failed save only shows a
            // message, and the method still returns 0.
            if (dlgSave.ShowDialog() != DialogResult.OK)
            {
                return 2;
            }

            szWord = dlgSave.WordContent;
            this.Update();
            int nDictType = dlgSave.DictTypeCode;
            if (!SmartInputTip.Instance.DictsHandler.SaveToDictionary(nDictType, new string[] { szWord }))
            {
                GlobalMethods.MessageBox.Show("添加选中内容到词库失败!");
            }
            return 0;
        }

        /// <summary>
        ///显示系统设置窗口
        /// </summary>
        internal void ShowSysSettingsForm()
        {
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            Dialogs.SystemConfigForm dlg = new MedDoc.Dialogs.SystemConfigForm();
            // The settings dialog's OK only triggers the restart notice.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                GlobalMethods.MessageBox.Show("您需要重新启动编辑器系统才能应用新的设置!",
                    MessageBoxIcon.Information);
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        ///显示系统帮助窗口
        /// </summary>
        internal void ShowSysHelpFileForm()
        {
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            this.Update();
            // The user manual is looked up in the working directory; a missing file shows a
            // message, and a failure to start it is logged and shown.
            string szFile = String.Format("{0}\\病历文档系统用户手册.doc", AppMisc.GetWorkingPath());
            try
            {
                if (File.Exists(szFile))
                {
                    Process.Start(szFile);
                }
                else
                {
                    GlobalMethods.MessageBox.Show("未找到用户手册文件!");
                }
            }
            catch (Exception exp)
            {
                LogManager.Instance.WriteLog("MainForm.ShowSysHelpForm", exp);
                GlobalMethods.MessageBox.Show("无法打开帮助手册文件!", exp.Message);
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        ///显示系统关于窗口
        /// </summary>
        public void ShowSystemAboutForm()
        {
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            this.Update();
            // The about dialog is shown modally.
            Dialogs.SystemAboutForm dlg = new Dialogs.SystemAboutForm();
            dlg.ShowDialog();
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }
        /// <summary>
        ///插入子病历对话框
        /// </summary>
        /// <returns>0成功,1失败</returns>
        internal short ShowInsertDocumentForm()
        {
            //检查文档有效性
            IDocumentForm docForm = this.ActiveDocument;
            if (docForm == null)
            {
                GlobalMethods.MessageBox.Show("当前没有可编辑的文档!");
                return 1;
            }
            if ((docForm.Document == null)
                || (docForm.Document.DocState == DocumentState.Unknown))
            {
                GlobalMethods.MessageBox.Show("当前文档信息非法,无法编辑病历!");
                return 1;
            }

            DocTypeInfo docTypeInfo = null;
            // HostDocTypeID is the type's host type when it has one, otherwise the type itself.
            DocTypeCache.Instance.GetDocTypeInfo(docForm.Document.DocTypeID, ref docTypeInfo);
            if ((docTypeInfo == null) || (AppMisc.IsEmptyString(docTypeInfo.DocTypeID)))
            {
                GlobalMethods.MessageBox.Show("当前病历无子病历类型!", MessageBoxIcon.Information);
                return 1;
            }

            using (Dialogs.InsertDocumentForm dlg = new MedDoc.Dialogs.InsertDocumentForm(this))
            {
                if (AppMisc.IsEmptyString(docTypeInfo.HostTypeID))
                {
                    dlg.HostDocTypeID = docTypeInfo.DocTypeID;
                }
                else
                {
                    dlg.HostDocTypeID = docTypeInfo.HostTypeID;
                }

                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return 0;
                }

                // After OK, the structure view is refreshed only when it exists and is not Hidden.
                if ((this.m_StructViewForm == null) || (this.m_StructViewForm.IsDisposed))
                {
                    return 0;
                }
                bool bIsShowned = this.m_StructViewForm.DockState == DockSuite.DockState.Hidden;
                if (!bIsShowned)
                {
                    this.m_StructViewForm.OnRefreshView();
                }
            }
            return 0;
        }

        /// <summary>
        /// 显示小病历窗口
        /// </summary>
        /// <returns>0成功,1失败</returns>
        internal short ShowSmallTempletForm()
        {
            // Needs a logged-in user and patient. Event handlers are attached only when the window
            // is created, so showing it again does not attach them twice.
            if ((SystemParam.Instance.UserInfo == null)
                || (SystemParam.Instance.PatientInfo == null))
            {
                GlobalMethods.MessageBox.Show("您还没有登录系统,请先登录!");
                return 1;
            }

            this.Update();
            if ((this.m_SmallTempletForm == null) || (this.m_SmallTempletForm.IsDisposed))
            {
                this.m_SmallTempletForm = new SmallTempletForm();
                this.m_SmallTempletForm.RequestImported +=
                    new EventHandler(this.SmallTempletForm_RequestImported);
                this.m_SmallTempletForm.RefreshPatientInfo +=
                    new SmallTempletForm.RefreshPatientInfoHandler(this.SmallTempletForm_RefreshPatientInfo);
            }
            // It is a separate top-level window, shown and activated rather than docked.
            this.m_SmallTempletForm.Show();
            GlobalMethods.UI.ActivateWindow(this.m_SmallTempletForm.Handle);
            return 0;
        }

        /// <summary>
        /// 小病历窗口请求刷新病历中病人信息
        /// </summary>
        /// <param name="szPatientInfo">病人信息绑定数据</param>
        private void SmallTempletForm_RefreshPatientInfo(ref string szPatientInfo)
        {
            // Hands the current base-info bind data from StructBinder back through the ref
            // parameter.
            szPatientInfo = StructBinder.Instance.GetBaseInfoBindData();
        }

        /// <summary>
        /// 小病历窗口请求将片断插入到当前病历中
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void SmallTempletForm_RequestImported(object sender, EventArgs e)
        {
            // The import target must be an active document in edit state; each refusal shows a
            // message owned by this control.
            short shRet = this.CheckSysBaseInfo(true);
            if (shRet != 0)
            {
                return;
            }

            this.ActivateMainForm();
            IDocumentForm docForm = this.ActiveDocument;
            if (docForm == null)
            {
                GlobalMethods.MessageBox.Show(this,
                    "当前不是可编辑的病历,无法导入!");
                return;
            }
            if ((docForm.Document == null)
                || (docForm.Document.DocState == DocumentState.Unknown))
            {
                GlobalMethods.MessageBox.Show(this,
                    "当前病历不允许编辑,无法导入!");
                return;
            }
            if (docForm.Document.DocState == DocumentState.Opened)
            {
                GlobalMethods.MessageBox.Show(this,
                    "当前病历处于浏览状态,请先切换到编辑状态!");
                return;
            }

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            // CopyHelper's clipboard collection is paused while the small template is imported and
            // started again afterwards.
            CopyHelper.Instance.StopClipboardCollect();
            docForm.ImportSmallTemplet();
            CopyHelper.Instance.StartClipboardCollect();
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        ///启动病历模板库管理系统
        /// </summary>
        internal void StartMedTempletSystem()
        {
            // MedTemplet.exe must sit in the working directory, and the user must be logged in and
            // hold the TempletSystem right; the serialized user is passed on the command line.
            string szTempletSysFile = String.Format("{0}\\{1}", AppMisc.GetWorkingPath(), "MedTemplet.exe");
            if (!File.Exists(szTempletSysFile))
            {
                LogManager.Instance.WriteLog("MedDocCtrl.StartMedTempletSystem",
                    new string[1] { "szTempletSysFile" }, new object[1] { szTempletSysFile }, String.Empty);
                GlobalMethods.MessageBox.Show("您没有安装病历模板管理系统!");
                return;
            }

            if (SystemParam.Instance.UserInfo == null)
            {
                GlobalMethods.MessageBox.Show("您还没有登录系统,请先登录!");
                return;
            }
            if (!SystemParam.Instance.UserRight.TempletSystem.Value)
            {
                GlobalMethods.MessageBox.Show("您没有权限使用病历模板系统!");
                return;
            }

            this.Update();
            // Any escaped character in the field separator is replaced by the escape character
            // before UserInfo is serialized. Example: a separator "; " with the default settings
            // becomes ";$", while the default ";" stays unchanged.
            string szSplitter = SystemConfig.GetConfigData("ArgsParser.FieldSplit", ";");
            string szEscapeChar = SystemConfig.GetConfigData("ArgsParser.EscapeChar", "$");
            string szEscapedChar = SystemConfig.GetConfigData("ArgsParser.EscapedChar",
                " ");//不能采用String.Empty,否好会受替换函数影响
            szSplitter = szSplitter.Replace(szEscapedChar, szEscapeChar);
            string szUserInfoText = UserInfo.GetStrFromUserInfo(SystemParam.Instance.UserInfo, szSplitter);

            try
            {
                Process.Start(szTempletSysFile, szUserInfoText);
            }
            catch (Exception exp)
            {
                GlobalMethods.MessageBox.Show("无法启动病历模板管理系统!");
                LogManager.Instance.WriteLog("MedDocCtrl.StartMedTempletSystem",
                    new string[2] { "szTempletSysFile", "szUserInfoText" },
                    new string[2] { szTempletSysFile, szUserInfoText }, exp);
                return;
            }
        }

        /// <summary>
        ///启动结构化病历检索系统
        /// </summary>
        internal void StartMedSearchSystem()
        {
            // Launches MedSearch.exe from the working directory with the same checks, gated by the
            // SearchSystem right.
            string szMedSearchSysFile = String.Format("{0}\\{1}", AppMisc.GetWorkingPath(), "MedSearch.exe");
            if (!File.Exists(szMedSearchSysFile))
            {
                LogManager.Instance.WriteLog("MedDocCtrl.StartMedSearchSystem",
                    new string[1] { "szMedSearchSysFile" }, new object[1] { szMedSearchSysFile }, String.Empty);
                GlobalMethods.MessageBox.Show("您没有安装结构化病历检索系统!");
                return;
            }

            if (SystemParam.Instance.UserInfo == null)
            {
                GlobalMethods.MessageBox.Show("您还没有登录系统,请先登录!");
                return;
            }
            if (!SystemParam.Instance.UserRight.SearchSystem.Value)
            {
                GlobalMethods.MessageBox.Show("您没有权限使用结构化病历检索系统!");
                return;
            }

            this.Update();
            // Separator handling and argument building match the template launcher.
            string szSplitter = SystemConfig.GetConfigData("ArgsParser.FieldSplit", ";");
            string szEscapeChar = SystemConfig.GetConfigData("ArgsParser.EscapeChar", "$");
            string szEscapedChar = SystemConfig.GetConfigData("ArgsParser.EscapedChar",
                " ");//不能采用String.Empty,否好会受替换函数影响
            szSplitter = szSplitter.Replace(szEscapedChar, szEscapeChar);
            string szUserInfoText = UserInfo.GetStrFromUserInfo(SystemParam.Instance.UserInfo, szSplitter);

            try
            {
                Process.Start(szMedSearchSysFile, szUserInfoText);
            }
            catch (Exception exp)
            {
                GlobalMethods.MessageBox.Show("无法启动结构化病历检索系统!");
                LogManager.Instance.WriteLog("MedDocCtrl.StartMedSearchSystem",
                    new string[2] { "szMedSearchSysFile", "szUserInfoText" },
                    new string[2] { szMedSearchSysFile, szUserInfoText }, exp);
                return;
            }
        }
        #endregion
    }
}
