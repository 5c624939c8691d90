/*
 * Runs the start page of the document area, where the user creates a new medical record from a
 * document type or template and opens, deletes, reorders or merges the records already written for
 * the current patient visit. The left pane holds one tab per host document type; selecting a tab
 * fills it with sub-type split buttons, whose drop-downs list templates and are built the first
 * time they open. The right pane is a tree of saved records grouped by host type, and its Tag
 * keeps the flat record list that reordering edits and saves. Change notifications only set dirty
 * flags while the page is hidden, and OnActiveDocumentChanged does the pending reloads when the
 * page becomes the active content. The controls are built once, lazily, by CreateUILayout, and
 * every refresh method returns early until they exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using JalleRix.Common;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Dialogs;
using JalleRix.MedDoc.SysCache;
using JalleRix.MedDoc.Document;
using JalleRix.CtrlsLib;
using JalleRix.CtrlsLib.TabControl;
using JalleRix.CtrlsLib.VirtualTreeView;
using WeifenLuo.WinFormsUI.Docking;
using JalleRix.DataLayer;

namespace JalleRix.MedDoc.DockForms
{
    /// <summary>
    /// 首页文档视图(新建/打开病历的界面)
    /// </summary>
    internal class StartPageForm : DockContentBase
    {
        #region "字段区域"

        //用来标识需要的控件的自定义数据
        private const string COMBIN_NODE_TAG = "COMBIN_NODE";
        /// <summary>
        /// Stored as the Tag of the toolbar in the "常用病历模板" panel; the drop-down builder and
        /// UserDocTypeMenuItem_Click compare the owning toolbar's Tag with it to decide between
        /// adding to and removing from the user's common list.
        /// </summary>
        private const string USER_DOC_TYPE_TAG = "USER_DOC_TYPE";

        /// <summary>
        /// Holds the DocTypeID of the last host tab whose sub-types were loaded.
        /// RefreshHostDocTypeList reselects that tab after a reload; while it is empty, or matches
        /// no tab, the first tab is selected.
        /// </summary>
        private string m_szDefaultDocType = string.Empty;
        /// <summary>
        /// Dirty flags set by the notification handlers and cleared at the start of
        /// RefreshHostDocTypeList and RefreshDocumentList. OnActiveDocumentChanged reads them to
        /// run the reloads that were skipped while the page was hidden.
        /// </summary>
        private bool m_bNeedRefreshDocTypeView = false;
        private bool m_bNeedRefreshDocListView = false;
        /// <summary>
        /// Value given to the "所有病历模板" panel's IsFolded when the user has common document types.
        /// UserDocTypeMenuItem_Click sets it to false around one rebuild, so the panel stays open
        /// after an item is added.
        /// </summary>
        private bool m_bCollapseAllDocTypePanel = true;

        /// <summary>
        /// Built by CreateUILayout. Until it exists, RefreshHostDocTypeList, RefreshDocumentList
        /// and LoadDocTypePanel return without doing anything.
        /// </summary>
        private JalleRix.CtrlsLib.TabControl.TabPanel m_TabPanel;
        private JalleRix.CtrlsLib.CaptionLabel m_DocListCaptionBar;
        private JalleRix.CtrlsLib.VirtualTreeView.VirtualTree m_VirtualTree;
        private ContextMenuStrip m_ContextMenu;
        private JalleRix.CtrlsLib.FlatButton m_PrintButton;
        private JalleRix.CtrlsLib.FlatButton m_MoveUpButton;
        private JalleRix.CtrlsLib.FlatButton m_MoveDownButton;

        /// <summary>
        /// Maps TempletID to the menu item built for that template. It is filled and emptied inside
        /// DocTypeItem_DropDownOpening, and AddTempletMenuItem reads it to find the parent folder
        /// item, so it holds entries only while a drop-down is being built.
        /// </summary>
        private System.Collections.Hashtable m_htTempletItemList;
        private System.ComponentModel.IContainer components;

        #endregion
        
        #region "构造函数"
        /// <summary>
        /// Only the designer layout is created here. The tab panel, record tree and buttons are
        /// built later by CreateUILayout, the first time the page is shown as the active content.
        /// </summary>
        public StartPageForm(MedDocCtrl medDocCtrl)
            : base(medDocCtrl)
        {
            InitializeComponent();

            //设置该窗口的默认显示样式
            this.ShowHint = DockState.Document;
            // Restricts the page to the document area, so it cannot be floated or docked to a
            // side.
            this.DockAreas = DockAreas.Document;
        }
        #endregion
        
        #region "公共方法"
        /// <summary>
        /// 刷新界面视图(供外部调用)
        /// </summary>
        public override void OnRefreshView()
        {
            // Both views are marked dirty before the visibility checks. If the page is hidden now,
            // OnActiveDocumentChanged still reloads both views when the page is activated.
            base.OnRefreshView();

            this.m_bNeedRefreshDocTypeView = true;
            this.m_bNeedRefreshDocListView = true;

            if (this.Pane == null || this.Pane.IsDisposed)
            {
                return;
            }

            if (this.Pane.ActiveContent != this)
            {
                return;
            }

            // Must run before the two refreshes, because both return immediately while m_TabPanel
            // is null. On later calls it returns at once, since the layout already exists.
            this.CreateUILayout();
            this.RefreshHostDocTypeList();
            // An empty host type ID is passed here and by every caller shown, so the list is not
            // filtered to the selected tab.
            this.RefreshDocumentList(string.Empty);
        }
        #endregion
        
        #region "数据更新处理"

        /// <summary>
        /// Unlike the other handlers, this one sets no dirty flag. While the page is hidden, the
        /// only later reload shown is OnActiveDocumentChanged's check of the base class's
        /// UserInfoUpdated, PatientInfoUpdated and VisitInfoUpdated.
        /// </summary>
        protected override void OnSysInfoChanged()
        {
            if (this.Pane == null || this.Pane.IsDisposed)
            {
                return;
            }

            if (this.Pane.ActiveContent == this)
            {
                // Goes through OnRefreshView, which rebuilds both the type tabs and the record
                // list.
                this.OnRefreshView();
            }
        }

        /// <summary>
        /// A cancelled, saved or updated document, or a changed title, affects only the
        /// saved-record list. The flag is set first so the reload still happens on the next
        /// activation if the page is not the active content now.
        /// </summary>
        protected override void OnDocumentCanceled()
        {
            this.m_bNeedRefreshDocListView = true;

            if (this.Pane == null || this.Pane.IsDisposed)
            {
                return;
            }

            if (this.Pane.ActiveContent == this)
            {
                this.RefreshDocumentList(string.Empty);
            }
        }

        protected override void OnDocumentSaved()
        {
            this.m_bNeedRefreshDocListView = true;

            if (this.Pane == null || this.Pane.IsDisposed)
            {
                return;
            }

            if (this.Pane.ActiveContent == this)
            {
                this.RefreshDocumentList(string.Empty);
            }
        }

        protected override void OnDocumentUpdated()
        {
            this.m_bNeedRefreshDocListView = true;

            if (this.Pane == null || this.Pane.IsDisposed)
            {
                return;
            }

            if (this.Pane.ActiveContent == this)
            {
                this.RefreshDocumentList(string.Empty);
            }
        }

        protected override void OnUserTempletSaved(UserTempletSavedEventArgs e)
        {
            // A saved user template can change the type and template menus, so only the type view
            // is marked. Its reload also throws away all drop-downs built so far, which are
            // rebuilt the next time they open.
            this.m_bNeedRefreshDocTypeView = true;

            if (this.Pane == null || this.Pane.IsDisposed)
            {
                return;
            }

            if (this.Pane.ActiveContent == this)
            {
                this.RefreshHostDocTypeList();
            }
        }

        protected override void OnDocTitleModified(DocTitleModifiedEventArgs e)
        {
            this.m_bNeedRefreshDocListView = true;

            if (this.Pane == null || this.Pane.IsDisposed)
            {
                return;
            }

            if (this.Pane.ActiveContent == this)
            {
                this.RefreshDocumentList(string.Empty);
            }
        }

        /// <summary>
        /// Runs the reloads that were put off while the page was hidden. CreateUILayout comes first
        /// so the controls exist; each view is rebuilt only if its flag or one of the base class's
        /// update properties says it is out of date.
        /// </summary>
        protected override void OnActiveDocumentChanged()
        {
            if (this.Pane == null || this.Pane.IsDisposed)
            {
                return;
            }

            if (this.Pane.ActiveContent != this)
            {
                return;
            }

            this.CreateUILayout();

            if (base.UserInfoUpdated || this.m_bNeedRefreshDocTypeView)
            {
                this.RefreshHostDocTypeList();
            }

            if (base.PatientInfoUpdated || base.VisitInfoUpdated || this.m_bNeedRefreshDocListView)
            {
                this.RefreshDocumentList(string.Empty);
            }
        }
        #endregion

        #region "界面操作"
        /// <summary>
        /// 创建界面布局
        /// </summary>
        private void CreateUILayout()
        {
            // Builds the layout only once; later calls return here. If MedDocCtrl is gone, nothing
            // is built and every refresh keeps returning early.
            if (this.m_TabPanel != null && !this.m_TabPanel.IsDisposed)
            {
                return;
            }

            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            SystemSkin skin = SystemParam.Instance.Skin;

            //创建选项容器
            this.m_TabPanel = new TabPanel();
            this.m_TabPanel.Dock = DockStyle.Fill;
            this.m_TabPanel.Parent = this;

            this.m_TabPanel.TabStripStartColor = skin.StartPageSkin.TabStripGradient.StartColor;
            this.m_TabPanel.TabStripEndColor = skin.StartPageSkin.TabStripGradient.EndColor;
            this.m_TabPanel.TabPageBackColor = skin.StartPageSkin.TabPageBackColor;
            this.m_TabPanel.TabPageBorderColor = skin.StartPageSkin.TabPageBorderColor;
            this.m_TabPanel.BackgroundStartColor = skin.StartPageSkin.BackgroundGradient.StartColor;
            this.m_TabPanel.BackgroundEndColor = skin.StartPageSkin.BackgroundGradient.EndColor;
            this.m_TabPanel.BackgroundGradientMode = skin.StartPageSkin.BackgroundGradient.GradientMode;
            this.m_TabPanel.WorkspaceBorderColor = skin.StartPageSkin.WorkspaceBorderColor;           
            // Selecting a tab, by the user or through ActiveTab in RefreshHostDocTypeList, goes
            // through TabPanel_Selected, which loads that tab's sub-type panels.
            this.m_TabPanel.Selected += new JalleRix.CtrlsLib.TabControl.TabPanelEventHandler(this.TabPanel_Selected);

            //初始化选项容器的容器
            this.m_TabPanel.Container.Panel1.AutoScroll = true;

            // The left pane's width is stored as a fraction of the container width, not in pixels.
            // A stored value outside 0.1 to 0.9 falls back to 0.35; for example, 0.95 is replaced
            // by 0.35.
            float splitterRatio = 0.35f;
            splitterRatio = SystemConfig.GetConfigData("StartPageForm.SplitterDistance", splitterRatio);
            if (splitterRatio < 0.1f || splitterRatio > 0.9f)
            {
                splitterRatio = 0.35f;
            }

            // Converts the fraction using the container width at build time. For example, 0.35 of
            // a 1000-pixel container gives a 350-pixel SplitterDistance.
            this.m_TabPanel.Container.SplitterDistance = (int)Math.Round((double)(splitterRatio * this.m_TabPanel.Container.Width));
            // Container_SplitterMoving writes the ratio back while the splitter is dragged, so the
            // next CreateUILayout restores the last position.
            this.m_TabPanel.Container.SplitterMoving += new SplitterCancelEventHandler(this.Container_SplitterMoving);

            //初始化右栏
            this.m_DocListCaptionBar = new JalleRix.CtrlsLib.CaptionLabel();
            this.m_DocListCaptionBar.Dock = DockStyle.Top;
            this.m_DocListCaptionBar.Caption = "已书写的病历";
            this.m_DocListCaptionBar.StartColor = skin.StartPageSkin.SlipPanelGradient.EndColor;
            this.m_DocListCaptionBar.EndColor = skin.StartPageSkin.SlipPanelGradient.StartColor;
            this.m_DocListCaptionBar.Parent = this.m_TabPanel.Container.Panel2;

            this.m_PrintButton = new JalleRix.CtrlsLib.FlatButton();
            this.m_PrintButton.BackColor = Color.Transparent;
            this.m_PrintButton.Text = "合并所有";
            this.m_PrintButton.Parent = this.m_DocListCaptionBar;
            // Right-aligns the merge button inside the caption content area with a 2-pixel margin
            // and centres it vertically. For example, with Right 500, Y 0, Height 30 and a button
            // of 80×24, the button sits at (418, 3).
            Rectangle recContentLab = this.m_DocListCaptionBar.ContentBounds;
            this.m_PrintButton.Location = new Point(recContentLab.Right - this.m_PrintButton.Width - 2, 
                recContentLab.Y + (recContentLab.Height - this.m_PrintButton.Height) / 2);
            this.m_PrintButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.m_PrintButton.Image = MedDoc.Properties.Resources.CombinDoc;
            this.m_PrintButton.ToolTipText = "打开“合并文档列表”对话框";
            this.m_PrintButton.Click += new EventHandler(this.PrintButton_Click);

            this.m_MoveDownButton = new JalleRix.CtrlsLib.FlatButton();
            this.m_MoveDownButton.BackColor = Color.Transparent;
            this.m_MoveDownButton.Text = "下移文档";
            this.m_MoveDownButton.Image = MedDoc.Properties.Resources.MoveDown;
            this.m_MoveDownButton.Parent = this.m_DocListCaptionBar;
            // The move buttons are chained leftward from the merge button and share its Top,
            // giving the order up, down, merge from left to right. Right anchoring keeps the group
            // at the caption's right end when it is resized.
            this.m_MoveDownButton.Location = new Point(this.m_PrintButton.Left - this.m_MoveDownButton.Width, 
                this.m_PrintButton.Top);
            this.m_MoveDownButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.m_MoveDownButton.ToolTipText = "下移选中的文档";
            this.m_MoveDownButton.Click += new EventHandler(this.MoveDownButton_Click);

            this.m_MoveUpButton = new JalleRix.CtrlsLib.FlatButton();
            this.m_MoveUpButton.BackColor = Color.Transparent;
            this.m_MoveUpButton.Text = "上移文档";
            this.m_MoveUpButton.Image = MedDoc.Properties.Resources.MoveUp;
            this.m_MoveUpButton.Parent = this.m_DocListCaptionBar;
            this.m_MoveUpButton.Location = new Point(this.m_MoveDownButton.Left - this.m_MoveUpButton.Width,
                this.m_MoveDownButton.Top);
            this.m_MoveUpButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.m_MoveUpButton.ToolTipText = "上移选中的文档";
            this.m_MoveUpButton.Click += new EventHandler(this.MoveUpButton_Click);

            this.m_ContextMenu = new ContextMenuStrip();
            ToolStripMenuItem mnuDelete = new ToolStripMenuItem();
            mnuDelete.Text = "删除选中病历";
            mnuDelete.Click += new EventHandler(this.mnuDeleteDocument_Click);
            // Shared by every node of the record tree. mnuDeleteDocument_Click works on the tree's
            // SelectedNode, so it does nothing for group nodes, whose Data is not a MedDocInfo.
            this.m_ContextMenu.Items.Add(mnuDelete);
            
            this.m_VirtualTree = new JalleRix.CtrlsLib.VirtualTreeView.VirtualTree();
            this.m_VirtualTree.SuspendLayout();
            this.m_VirtualTree.BorderStyle = BorderStyle.None;
            this.m_VirtualTree.ContextMenuStrip = this.m_ContextMenu;
            this.m_VirtualTree.RowHeight = 22;
            this.m_VirtualTree.ColumnHeaderHeight = 22;
            this.m_VirtualTree.BackColor = this.m_TabPanel.Container.Panel2.BackColor;
            // Three columns always; the two edit-history columns are added only when
            // DisplayEditHistory is on. RefreshDocumentList still adds four sub-items to every
            // record node.
            this.m_VirtualTree.Columns.Add(new VirtualColumn(" 病历标题", 240));
            this.m_VirtualTree.Columns.Add(new VirtualColumn("创建时间", 120, ContentAlignment.MiddleCenter));
            this.m_VirtualTree.Columns.Add(new VirtualColumn("创建人", 72, ContentAlignment.MiddleCenter));
            if (SystemParam.Instance.SystemOption.DisplayEditHistory)
            {
                this.m_VirtualTree.Columns.Add(new VirtualColumn("修改时间", 120, ContentAlignment.MiddleCenter));
                this.m_VirtualTree.Columns.Add(new VirtualColumn("修改人", 72, ContentAlignment.MiddleCenter));
            }
            // Places the tree 4 pixels below the caption bar with 12-pixel side margins, then
            // anchors it on all sides so it keeps those margins when Panel2 resizes.
            this.m_VirtualTree.SetBounds(12, this.m_DocListCaptionBar.Bottom + 4, 
                this.m_TabPanel.Container.Panel2.Width - 24, this.m_TabPanel.Container.Panel2.Height - this.m_DocListCaptionBar.Bottom - 4);
            this.m_VirtualTree.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.m_VirtualTree.Parent = this.m_TabPanel.Container.Panel2;
            this.m_VirtualTree.PerformLayout();
            // Double-clicking a record opens it, and double-clicking a host-type group merges its
            // records (see VirtualTree_NodeMouseDoubleClick).
            this.m_VirtualTree.NodeMouseDoubleClick += new VirtualTreeEventHandler(this.VirtualTree_NodeMouseDoubleClick);

            this.m_TabPanel.OptionButton.Text = "选项";
            this.m_TabPanel.OptionButton.Width = 52;
            this.m_TabPanel.OptionButton.ToolTipText = "界面布局有关的选项设置";
            this.m_TabPanel.OptionButton.Image = MedDoc.Properties.Resources.Option;
            this.m_TabPanel.OptionButton.Click += new EventHandler(this.OptionButton_Click);   

            // Set to the combined width of the three caption buttons plus 6 pixels, the strip they
            // take up at the caption's right end.
            this.m_DocListCaptionBar.InvalidWidth = this.m_MoveUpButton.Width + this.m_MoveDownButton.Width + this.m_PrintButton.Width + 6;
        }
        #endregion

        #region "分割条移动事件处理"
        /// <summary>
        /// Saves the splitter position as a fraction of the container width on every moving event.
        /// For example, SplitX 300 in a 1000-pixel container stores "0.3", which CreateUILayout
        /// reads back and checks against the 0.1 to 0.9 range.
        /// </summary>
        private void Container_SplitterMoving(object sender, SplitterCancelEventArgs e)
        {
            float splitterRatio = (float)e.SplitX / (float)this.m_TabPanel.Container.Width;
            JalleRix.Common.SystemConfig.WriteConfigData("StartPageForm.SplitterDistance", splitterRatio.ToString());
        }
        #endregion

        #region "菜单选项单击的响应处理"

        /// <summary>
        /// Builds the options menu on the first click and keeps it as the button's
        /// ContextMenuStrip, so later clicks reuse it. The menu holds the docking switch and the
        /// two layout choices for the document-type buttons.
        /// </summary>
        private void OptionButton_Click(object sender, EventArgs e)
        {
            FlatButton optionButton = sender as FlatButton;
            if (optionButton == null || optionButton.IsDisposed)
            {
                return;
            }

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            if (optionButton.ContextMenuStrip == null || optionButton.ContextMenuStrip.IsDisposed)
            {
                //创建右键菜单,并给【选项】按钮赋给该右键菜单
                ContextMenuStrip makeMenu = new ContextMenuStrip();
                ToolStripMenuItem menuItem = new ToolStripMenuItem();

                //创建菜单项:"使用停靠模式打开病历"
                menuItem.Name = "mnuStartPageDocking";
                menuItem.Text = "启用本窗口的停靠模式";
                menuItem.ToolTipText = "此功能是将当前窗口一分为二,然后停靠在屏幕的左右两侧,从而更加方便您浏览病历";
                menuItem.Click += new EventHandler(this.OptionMenuItem_Click);
                makeMenu.Items.Add(menuItem);

                makeMenu.Items.Add(new ToolStripSeparator());

                //创建菜单项:"横向显示文档类型列表"
                menuItem = new ToolStripMenuItem();
                menuItem.Name = "mnuDocTypeHorDisplay";
                menuItem.Text = "创建新病历列表-横向显示";
                menuItem.Click += new EventHandler(this.OptionMenuItem_Click);
                makeMenu.Items.Add(menuItem);

                //创建菜单项:"纵向显示文档类型列表"
                menuItem = new ToolStripMenuItem();
                menuItem.Name = "mnuDocTypeVerDisplay";
                menuItem.Text = "创建新病历列表-纵向显示";
                menuItem.Click += new EventHandler(this.OptionMenuItem_Click);
                makeMenu.Items.Add(menuItem);
                // The check marks are set in the Opening handler, not here, so they follow the
                // stored setting each time the menu is shown.
                makeMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OptionContextMenu_Opening);

                //给【选项】按钮赋给该右键菜单
                optionButton.ContextMenuStrip = makeMenu;
            }

            //显示右键菜单
            optionButton.ContextMenuStrip.Show(optionButton, optionButton.Width, optionButton.Height - optionButton.ContextMenuStrip.Height);

            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// Marks exactly one of the two layout items from the stored
        /// StartPageForm.DocTypeButtonFlowLayout value. When the setting is absent the default is
        /// true, so the horizontal (flow) item is checked.
        /// </summary>
        private void OptionContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ContextMenuStrip contextMenu = sender as ContextMenuStrip;
            if (contextMenu == null || contextMenu.IsDisposed || contextMenu.Items.Count <= 0)
            {
                return;
            }

            // The items are looked up by the Name values given in OptionButton_Click; the
            // Items.Count check above guards against an empty menu.
            ToolStripMenuItem mnuHorDisplay = contextMenu.Items["mnuDocTypeHorDisplay"] as ToolStripMenuItem;
            ToolStripMenuItem mnuVerDisplay = contextMenu.Items["mnuDocTypeVerDisplay"] as ToolStripMenuItem;

            mnuHorDisplay.Checked = false;
            mnuVerDisplay.Checked = false;
            if (SystemConfig.GetConfigData("StartPageForm.DocTypeButtonFlowLayout", true))
            {
                mnuHorDisplay.Checked = true;
            }
            else
            {
                mnuVerDisplay.Checked = true;
            }
        }

        /// <summary>
        /// Dispatches on the menu item's Name. The two layout choices store the flow/table setting
        /// and rebuild the type view, because LoadDocTypePanel and LoadUserDocTypePanel read that
        /// setting every time they build a toolbar.
        /// </summary>
        private void OptionMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem toolMenuItem = sender as ToolStripMenuItem;
            if (toolMenuItem == null || toolMenuItem.IsDisposed)
            {
                return;
            }

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            if (toolMenuItem.Name == "mnuDocTypeHorDisplay")
            {
                SystemConfig.WriteConfigData("StartPageForm.DocTypeButtonFlowLayout", true.ToString());
                this.RefreshHostDocTypeList();
            }
            else if (toolMenuItem.Name == "mnuDocTypeVerDisplay")
            {
                SystemConfig.WriteConfigData("StartPageForm.DocTypeButtonFlowLayout", false.ToString());
                this.RefreshHostDocTypeList();
            }
            else if (toolMenuItem.Name == "mnuStartPageDocking")
            {
                // The docking switch is stored for the whole machine, and a document window is
                // created before this page closes itself. The message below tells the user where
                // the setting can be turned off again.
                SystemConfig.WriteConfigData("StartPageForm.DisplayDockForm", true.ToString());
                MedDocCtrl.CreateDocument();
                this.DockHandler.Close();

                StringBuilder builder = new StringBuilder();
                builder.AppendLine("您好,系统已成功启用停靠模式,此项设置会影响到所有使用本机器的人员!\n");
                builder.AppendLine("如需还原为之前模式,请点击【工具】-【系统设置】-【基本设置选项卡】,");
                builder.Append("然后取消勾选【新建或打开病历窗口停靠在主窗口边缘】即可还原!");
                GlobalMethods.MessageBox.Show(builder.ToString(), MessageBoxIcon.Asterisk);
            }

            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }
        #endregion
                
        #region "数据查询及界面更新"

        /// <summary>
        /// 重新加载可供选择的文档类型列表
        /// </summary>
        private void RefreshHostDocTypeList()
        {
            // Rebuilds the host-type tabs. It needs the layout from CreateUILayout and a live
            // MedDocCtrl, and it clears the old content before checking for user, patient and
            // visit, so a missing context leaves an empty page and not stale tabs.
            if (this.m_TabPanel == null || this.m_TabPanel.IsDisposed)
            {
                return;
            }

            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);

            //清空所有的标签页
            this.m_TabPanel.Container.Panel1.SuspendLayout();
            // The sub-type panels in Panel1 are removed first, then the tab buttons; both are
            // disposed through ClearAndDisposeControls, and layout is suspended so the removal is
            // not laid out one control at a time.
            this.ClearAndDisposeControls(this.m_TabPanel.Container.Panel1.Controls);
            this.m_TabPanel.Container.Panel1.ResumeLayout(true);
            this.m_TabPanel.SuspendLayout();
            this.ClearAndDisposeControls(this.m_TabPanel.TabButtons);
            this.m_TabPanel.ResumeLayout(true);
            this.m_TabPanel.Update();

            // Cleared before the data checks, so a missing context or failed load does not make
            // OnActiveDocumentChanged retry on every activation.
            this.m_bNeedRefreshDocTypeView = false;

            UserInfo userInfo = SystemParam.Instance.UserInfo;
            PatientInfo patInfo = SystemParam.Instance.PatientInfo;
            VisitInfo visitInfo = SystemParam.Instance.VisitInfo;
            if (userInfo == null || patInfo == null || visitInfo == null)
            {
                GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
                return;
            }

            // The user's document right and the visit type string are the two filters for the host
            // types returned from the data layer; a non-zero result code means failure and leaves
            // the tabs empty.
            string szRightStr = UserInfo.GetDocRight(userInfo);
            string szDepartment = VisitInfo.GetVisitTypeStr(visitInfo);

            List<DocTypeInfo> lstDocTypeInfos = new List<DocTypeInfo>();
            short iOpRes = DataAccess.GetHostDocTypeInfos(szRightStr, szDepartment, ref lstDocTypeInfos);
            if (iOpRes != 0)
            {
                GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
                GlobalMethods.MessageBox.Show("主文档类型列表加载失败!");
                return;
            }

            this.m_TabPanel.Update();

            TabButton defaultTabButton = null;
            for (int i = 0; i < lstDocTypeInfos.Count; i++)
            {
                DocTypeInfo info = lstDocTypeInfos[i];
                // Invalid types are skipped. IsDeptDocType returns 0 for a type that belongs to
                // the current department and 2 for one that does not; any other code stops the
                // loop, keeping the tabs already added.
                if (info.IsValid == false)
                {
                    continue;
                }

                iOpRes = DocTypeCache.Instance.IsDeptDocType(info.DocTypeID);
                if (iOpRes == 2)    //表示病历不是当前科室的病历
                {
                    continue;
                }
                else if (iOpRes != 0)
                {
                    break;
                }
                
                TabButton tabButton = new TabButton();
                tabButton.Text = info.DocTypeName;
                tabButton.Tag = info;
                this.m_TabPanel.TabButtons.Add(tabButton);

                // Remembers the tab matching the last selected host type, so a reload returns to
                // the same tab.
                if (info.DocTypeID.Equals(this.m_szDefaultDocType))
                {
                    defaultTabButton = tabButton;
                }

                // Each shown host type is put in DocTypeCache. RefreshDocumentList later resolves
                // each record's HostTypeID through that cache to pick its group node.
                DocTypeCache.Instance.CacheDocTypeInfo(info);
            }

            if (this.m_TabPanel.TabButtons.Count > 0)
            {
                // Setting ActiveTab selects either the remembered tab or the first one; with no
                // tabs, nothing is selected and Panel1 stays empty.
                if (defaultTabButton != null)
                {
                    this.m_TabPanel.ActiveTab = defaultTabButton;
                }
                else
                {
                    this.m_TabPanel.ActiveTab = this.m_TabPanel.TabButtons[0];
                }
            }

            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Rebuilds Panel1 for the given tab. Panel1 takes the focus first, then its old panels are
        /// disposed; a null or disposed tab, or one without a DocTypeInfo in its Tag, leaves Panel1
        /// empty.
        /// </summary>
        private void RefreshSubDocTypeList(TabButton tabButton)
        {
            this.m_TabPanel.Container.Panel1.Focus();

            this.m_TabPanel.Container.Panel1.SuspendLayout();
            if (this.m_TabPanel.Container.Panel1.Controls.Count > 0)
            {
                this.ClearAndDisposeControls(this.m_TabPanel.Container.Panel1.Controls);
            }
            this.m_TabPanel.Container.Panel1.ResumeLayout(true);
            this.m_TabPanel.Container.Panel1.Update();

            if (tabButton == null || tabButton.IsDisposed)
            {
                return;
            }

            DocTypeInfo info = tabButton.Tag as DocTypeInfo;
            if (info == null)
            {
                return;
            }

            // Recorded before the load, so a later RefreshHostDocTypeList reselects this tab even
            // if the sub-type load below fails.
            this.m_szDefaultDocType = info.DocTypeID;

            List<DocTypeInfo> lstDocTypeInfos = null;
            // Loads the sub-types of the tab's host type. On failure a message is shown and Panel1
            // stays empty.
            short iOpRes = DataAccess.GetSubDocTypeInfos(info.DocTypeID, ref lstDocTypeInfos);
            if (iOpRes != 0)
            {
                GlobalMethods.MessageBox.Show("子文档类型列表加载失败!");
                return;
            }

            this.LoadDocTypePanel(lstDocTypeInfos);
        }

        /// <summary>
        /// Copies the controls to an array, empties the collection, then disposes each one from the
        /// copy, so the loop never runs over the collection it is emptying. It works both for a
        /// ControlCollection and for the tab panel's TabButtons list.
        /// </summary>
        private void ClearAndDisposeControls(IList controls)
        {
            Control[] oldControls = new Control[controls.Count];
            controls.CopyTo(oldControls, 0);
            controls.Clear();
            foreach (Control control in oldControls)
            {
                control.Dispose();
            }
        }

        /// <summary>
        /// Shows the wait cursor while the selected tab's sub-type panels are reloaded.
        /// </summary>
        private void TabPanel_Selected(object sender, TabPanelEventArgs e)
        {
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            this.RefreshSubDocTypeList(e.TabButton);

            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// 加载文档类型到界面
        /// </summary>
        /// <param name="lstDocTypeInfos">文档类型列表</param>
        private void LoadDocTypePanel(List<DocTypeInfo> lstDocTypeInfos)
        {
            // Builds the "所有病历模板" panel with one split button per creatable sub-type, and hands
            // the types that are also on the user's common list to LoadUserDocTypePanel for a
            // second panel.
            if (this.m_TabPanel == null || this.m_TabPanel.IsDisposed)
            {
                return;
            }

            if (lstDocTypeInfos == null || lstDocTypeInfos == null)
            {
                return;
            }

            SystemSkin skin = SystemParam.Instance.Skin;

            //初始化【病历模板】的SlipPanel
            JalleRix.CtrlsLib.SlipPanel slipPanel = new SlipPanel();
            slipPanel.Caption = "所有病历模板";
            slipPanel.Parent = this.m_TabPanel.Container.Panel1;
            slipPanel.CaptionBeginColor = skin.StartPageSkin.SlipPanelGradient.StartColor;
            slipPanel.CaptionEndColor = skin.StartPageSkin.SlipPanelGradient.EndColor;
            slipPanel.CaptionGradientMode = skin.StartPageSkin.SlipPanelGradient.GradientMode;
            slipPanel.ContentBackColor = skin.StartPageSkin.SlipPanelBackColor;

            //初始化"TileBar"
            TileToolBar toolBar = new TileToolBar();
            toolBar.ShowItemToolTips = false;
            toolBar.BackColor = slipPanel.ContentBackColor;
            // The stored layout setting picks Flow for horizontal wrapping of the buttons and
            // Table for the vertical listing; when it is absent, Flow is used.
            if (SystemConfig.GetConfigData("StartPageForm.DocTypeButtonFlowLayout", true))
            {
                toolBar.LayoutStyle = ToolStripLayoutStyle.Flow;
            }
            else
            {
                toolBar.LayoutStyle = ToolStripLayoutStyle.Table;
            }
            Rectangle rec = slipPanel.ContentBounds;
            // The toolbar is inset 4 pixels from the left of the panel's content area and
            // shortened by the same amount, so it ends at the content's right edge.
            toolBar.Location = new Point(rec.X + 4, rec.Y);
            toolBar.Size = new Size(rec.Width - 4, rec.Height);
            toolBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            slipPanel.Controls.Add(toolBar);

            // One Graphics object and one font are shared by all CreateDocTypeButton calls for
            // measuring button text; the Graphics is disposed after the loop.
            Graphics graphics = this.CreateGraphics();
            Font font = new Font("宋体", 10.5f);

            toolBar.SuspendLayout();

            //初始化文档类型(医护人员常用病历)
            List<DocTypeInfo> lstUserDocTypeInfos = new List<DocTypeInfo>();
            for (int i = 0; i < lstDocTypeInfos.Count; i++)
            {
                DocTypeInfo info = lstDocTypeInfos[i];
                // Every sub-type is cached before the filters run, so invalid or non-creatable
                // types can still be found through DocTypeCache, for example when
                // TempletMenuItem_Click looks up a template's document type.
                DocTypeCache.Instance.CacheDocTypeInfo(info);
                if (info.IsValid == false || info.CanCreate == false)
                {
                    continue;
                }

                // Same department rule as in RefreshHostDocTypeList: 2 skips the type, and any
                // other non-zero code stops the loop with the buttons added so far.
                short iOpRes = DocTypeCache.Instance.IsDeptDocType(info.DocTypeID);
                if (iOpRes == 2)    //表示病历不属于科室病历
                {
                    continue;
                }
                else if (iOpRes != 0)
                {
                    break;
                }

                // IsUserDocType returns 0 for a type on the user's common list. Such a type gets a
                // button in both panels, because the button below is added either way.
                iOpRes = DocTypeCache.Instance.IsUserDocType(info.DocTypeID);
                if (iOpRes == 0)
                {
                    lstUserDocTypeInfos.Add(info);
                }

                toolBar.Items.Add(this.CreateDocTypeButton(info, graphics, font));
            }
            graphics.Dispose();
            toolBar.ResumeLayout(true);

            //初始化文档类型(医护人员常用病历)
            this.LoadUserDocTypePanel(lstUserDocTypeInfos);
            
            //如果用户常用病历列表不为空,就将科室病历区域默认折叠
            if (lstUserDocTypeInfos != null && lstUserDocTypeInfos.Count > 0)
            {
                // Folding happens only when the common-list panel exists. By default the full list
                // starts folded, so the common types are what the user sees first.
                slipPanel.IsFolded = m_bCollapseAllDocTypePanel;
            }

            //只有当前病历类型分组的面板的宽度在大于0的时候,才刷新显示病历类型按钮
            if (slipPanel.Width > 0)
            {
                 toolBar.RefreshHeight();
                 // The panel is sized to the toolbar's bottom plus 8 pixels, but never below 150.
                 // For example, a toolbar bottom of 100 gives 150, and 220 gives 228.
                 int iHeight = toolBar.Bottom + 8;
                 if (iHeight < 150)
                 {
                     iHeight = 150;
                 }

                 if (slipPanel.Height != iHeight)
                 {
                     slipPanel.Height = iHeight;
                 }

                 slipPanel.WidthChanged += new EventHandler(DocTypeSlipPanel_WidthChanged);
            }            
        }
        
        /// <summary>
        /// Builds the "常用病历模板" panel from the types LoadDocTypePanel collected. With no common
        /// types, no panel is created at all.
        /// </summary>
        private void LoadUserDocTypePanel(List<DocTypeInfo> lstDocTypeInfos)
        {
            if (lstDocTypeInfos == null || lstDocTypeInfos.Count <= 0)
            {
                return;
            }

            SystemSkin skin = SystemParam.Instance.Skin;

            //初始化【用户模板】的SlipPanel
            SlipPanel slipPanel = new SlipPanel();
            slipPanel.Caption = "常用病历模板";
            slipPanel.Parent = this.m_TabPanel.Container.Panel1;
            slipPanel.CaptionBeginColor = skin.StartPageSkin.SlipPanelGradient.StartColor;
            slipPanel.CaptionEndColor = skin.StartPageSkin.SlipPanelGradient.EndColor;
            slipPanel.CaptionGradientMode = skin.StartPageSkin.SlipPanelGradient.GradientMode;
            slipPanel.ContentBackColor = skin.StartPageSkin.SlipPanelBackColor;
            // The caption uses the active caption text color, which sets this panel apart from the
            // full list panel.
            slipPanel.CaptionTextColor = slipPanel.CaptionAcitveTextColor;

            //初始化"TileBar"
            TileToolBar toolBar = new TileToolBar();
            toolBar.ShowItemToolTips = false;
            toolBar.BackColor = slipPanel.ContentBackColor;
            if (SystemConfig.GetConfigData("StartPageForm.DocTypeButtonFlowLayout", true))
            {
                toolBar.LayoutStyle = ToolStripLayoutStyle.Flow;
            }
            else
            {
                toolBar.LayoutStyle = ToolStripLayoutStyle.Table;
            }
            Rectangle rec = slipPanel.ContentBounds;
            toolBar.Location = new Point(rec.X + 4, rec.Y);
            toolBar.Size = new Size(rec.Width - 4, rec.Height);
            toolBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            // This Tag marks the toolbar as the common list, so that in this panel the button
            // drop-downs offer removal, and in the other panel, adding.
            toolBar.Tag = USER_DOC_TYPE_TAG;
            slipPanel.Controls.Add(toolBar);

            Graphics graphics = this.CreateGraphics();
            Font font = new Font("宋体", 10.5f);

            toolBar.SuspendLayout();
            for (int i = 0; i < lstDocTypeInfos.Count; i++)
            {
                DocTypeInfo info = lstDocTypeInfos[i];
                // No filtering happens here; LoadDocTypePanel already applied the validity, create
                // and department checks before adding a type to this list.
                toolBar.Items.Add(this.CreateDocTypeButton(info, graphics, font));
            }
            graphics.Dispose();
            toolBar.ResumeLayout(true);

            //只有当前病历类型分组的面板的宽度在大于0的时候,才刷新显示病历类型按钮
            if (slipPanel.Width <= 0)
            {
                return;
            }

            // Same height rule as LoadDocTypePanel: toolbar bottom plus 8, at least 150, then the
            // width handler keeps it fitted.
            toolBar.RefreshHeight();
            int iHeight = toolBar.Bottom + 8;
            if (iHeight < 150)
            {
                iHeight = 150;
            }

            if (slipPanel.Height != iHeight)
            {
                slipPanel.Height = iHeight;
            }

            slipPanel.WidthChanged += new EventHandler(DocTypeSlipPanel_WidthChanged);
        }

        /// <summary>
        /// Re-fits a type panel's height after its width changes, because the toolbar wraps its
        /// buttons again at a new width. It assumes the toolbar is the panel's first control, as
        /// both loaders add it.
        /// </summary>
        private void DocTypeSlipPanel_WidthChanged(object sender, EventArgs e)
        {
            SlipPanel slipPanel = sender as SlipPanel;
            if (slipPanel == null || slipPanel.IsDisposed || slipPanel.Controls.Count <= 0)
            {
                return;
            }

            if (slipPanel.Width <= 0)
            {
                return;
            }

            TileToolBar toolBar = slipPanel.Controls[0] as TileToolBar;
            if (toolBar == null || toolBar.IsDisposed)
            {
                return;
            }

            if (toolBar.Width <= 0)
            {
                return;
            }

            // The same bottom-plus-8, minimum-150 rule as the loaders; the height is set only when
            // it differs, to avoid extra layout passes.
            toolBar.RefreshHeight();
            int iHeight = toolBar.Bottom + 8;
            if (iHeight < 150)
            {
                iHeight = 150;
            }

            if (slipPanel.Height != iHeight)
            {
                slipPanel.Height = iHeight;
            }
        }
        #endregion
        
        #region "病历项的创建及相关事件处理"

        /// <summary>
        /// Creates one split button per document type. The main part creates a blank document; the
        /// drop-down part lists templates and is built on first opening. The DocTypeInfo is kept in
        /// Tag for both handlers.
        /// </summary>
        private ToolStripSplitButton CreateDocTypeButton(DocTypeInfo docTypeInfo, Graphics g, Font font)
        {
            ToolStripSplitButton split = new ToolStripSplitButton();
            split.DisplayStyle = ToolStripItemDisplayStyle.Text;
            split.Tag = docTypeInfo;
            split.AutoSize = false;
            split.Text = docTypeInfo.DocTypeName;
            split.TextAlign = ContentAlignment.MiddleLeft;
            split.DropDownButtonWidth = 20;          
            // Size comes from the measured text: 4 pixels of padding, at least 60×20, plus the
            // 20-pixel drop-down part in width and 4 pixels in height. For example, text measuring
            // 40×14 gives 60×20 and a button of 80×24; text of 90×16 gives 114×24.
            SizeF textSize = g.MeasureString(split.Text, font);
            textSize.Width += 4;
            if (textSize.Width < 60)
            {
                textSize.Width = 60;
            }
            if (textSize.Height < 20)
            {
                textSize.Height = 20;
            }
            split.Size = new Size((int)textSize.Width + split.DropDownButtonWidth, (int)textSize.Height + 4);
            split.ButtonClick += new EventHandler(this.DocTypeItem_ButtonClick);
            split.DropDownOpening += new EventHandler(this.DocTypeItem_DropDownOpening);

            return split;
        }

        /// <summary>
        /// Creates a document of the button's type with no template. If the new active document
        /// opens read-only, it is switched to edit mode so the user can start writing.
        /// </summary>
        private void DocTypeItem_ButtonClick(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            ToolStripSplitButton docTypeItem = sender as ToolStripSplitButton;
            if (docTypeItem == null)
            {
                return;
            }

            DocTypeInfo docTypeInfo = docTypeItem.Tag as DocTypeInfo;
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
            this.MedDocCtrl.CreateDocument(docTypeInfo, null);
            IDocumentForm activeDocument = this.MedDocCtrl.ActiveDocument;
            if (activeDocument != null && activeDocument.Document != null && activeDocument.Document.DocState == DocumentState.Read)
            {
                //如果是只读状态,则更改回【编辑状态】
                this.MedDocCtrl.EditDocument();
            }
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Builds the template menu of a type button. It returns when the menu already has items,
        /// so the build runs once per button until TempletManageMenuItem_Click or a reload of the
        /// panels throws the menu away.
        /// </summary>
        private void DocTypeItem_DropDownOpening(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            //首先判断当前的登陆用户信息是否为空
            UserInfo user = SystemParam.Instance.UserInfo;
            if (user == null)
            {
                return;
            }

            ToolStripDropDownItem mnuDocType = sender as ToolStripDropDownItem;
            if (mnuDocType == null || mnuDocType.DropDownItems.Count > 0)
            {
                return;
            }

            DocTypeInfo docTypeInfo = mnuDocType.Tag as DocTypeInfo;
            if (docTypeInfo == null)
            {
                return;
            }

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            //首先找出所有能用的模板
            List<TempletInfo> lstAllTempletInfos = null;
            // Loads every template of this document type, using empty filters for the other two
            // arguments. On failure the menu stays empty, so the next opening tries again.
            short iOpRes = DataAccess.GetUserTempletInfos(string.Empty, docTypeInfo.DocTypeID, string.Empty, ref lstAllTempletInfos);
            if (iOpRes != 0)
            {
                GlobalMethods.MessageBox.Show("用户模板列表加载失败!");
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                return;
            }
            if (lstAllTempletInfos == null)
            {
                lstAllTempletInfos = new List<TempletInfo>();
            }

            string defaultTempletID = null;
            // The department default template is underlined below. If no ID comes back,
            // defaultTempletID stays null and no item matches.
            iOpRes = DataAccess.GetDeptDefaultTemplet(user.DeptCode, docTypeInfo.DocTypeID, ref defaultTempletID);

            ToolStripMenuItem mnuOtherUserTemplet = new ToolStripMenuItem();
            mnuOtherUserTemplet.Text = "我科其他人的模板";
            mnuOtherUserTemplet.Image = MedDoc.Properties.Resources.Share;
            ToolStripMenuItem mnuOtherDeptTemplet = new ToolStripMenuItem();
            mnuOtherDeptTemplet.Text = "全院其他科的模板";
            mnuOtherDeptTemplet.Image = MedDoc.Properties.Resources.Share;

            //第一步：创建所有的模板菜单项
            if (this.m_htTempletItemList == null)
            {
                this.m_htTempletItemList = new System.Collections.Hashtable();
            }
            // The table is emptied before the build, because AddTempletMenuItem finds parent
            // folder items by TempletID through it.
            this.m_htTempletItemList.Clear();

            // First pass: removes invalid templates from the list and creates one item per valid
            // one. The index moves on only when an entry is kept; for example, in [A, B(invalid),
            // C], B is removed and C, now at index 1, is handled next.
            for (int i = 0; i < lstAllTempletInfos.Count; )
            {
                TempletInfo info = lstAllTempletInfos[i];
                if (info.IsValid == false)
                {
                    lstAllTempletInfos.RemoveAt(i);
                    continue;
                }
                else
                {
                    i++;
                }
                
                ToolStripMenuItem item = new ToolStripMenuItem();
                item.Tag = info;
                // Templates created by the current user show just their name; those of others also
                // show the creator's name after a comma.
                if (info.CreatorID == user.ID)
                {
                    item.Text = info.TempletName;
                }
                else
                {
                    item.Text = info.TempletName + "，" + info.CreatorName;
                }
                this.SetTempletItemImageIndex(item, info);
                // With duplicate TempletIDs, only the first item goes into the table; the later
                // ones are built but never placed in the menu.
                if (this.m_htTempletItemList.Contains(info.TempletID) == false)
                {
                    this.m_htTempletItemList.Add(info.TempletID, item);
                }

                //如果当前模板是本科室病历的默认子模板,就将其加下划线显示
                if (info.TempletID == defaultTempletID)
                {
                    item.Font = new Font(item.Font, FontStyle.Underline);
                }
            }

            // Second pass places the items. Another user's folder is not placed by itself, but
            // AddTempletMenuItem still adds it as a parent when one of its shared templates is
            // placed.
            for (int i = 0; i < lstAllTempletInfos.Count; i++)
            {
                TempletInfo per = lstAllTempletInfos[i];
                if (per == null)
                {
                    continue;
                }
                if (per.IsFolder && per.CreatorID != user.ID)
                {
                    continue;
                }

                object value = this.m_htTempletItemList[per.TempletID];
                ToolStripMenuItem childMenuItem = value as ToolStripMenuItem;
                if (childMenuItem == null)
                {
                    continue;
                }

                //第二步:输出模板
                if (per.CreatorID == user.ID)
                {
                    this.AddTempletMenuItem(mnuDocType, childMenuItem);
                }
                else if (per.ShareLevel == "D" && per.DeptCode == user.DeptCode)
                {
                    this.AddTempletMenuItem(mnuOtherUserTemplet, childMenuItem);
                }
                else if (per.ShareLevel == "H")
                {
                    this.AddTempletMenuItem(mnuOtherDeptTemplet, childMenuItem);
                }
            }

            // Emptied once placement is done, so the table holds no entries between drop-downs.
            this.m_htTempletItemList.Clear();

            //第三步:分析无任何模板的菜单项,并加上提示信息
            ToolStripMenuItem menuItem = null;
            // A placeholder item with no click handler shows that the user has no personal
            // templates; the two shared submenus get the same kind of placeholder below.
            if (mnuDocType.DropDownItems.Count <= 0)
            {
                menuItem = new ToolStripMenuItem();
                menuItem.ForeColor = Color.DimGray;
                menuItem.Text = "<您未创建过个人模板>";
                mnuDocType.DropDownItems.Add(menuItem);
            }

            //第四步:将科室模板、全院模板放到:mnuDocType
            mnuDocType.DropDownItems.Add(new ToolStripSeparator());
            mnuDocType.DropDownItems.Add(mnuOtherUserTemplet);
            mnuDocType.DropDownItems.Add(mnuOtherDeptTemplet);

            //第四步:分析无任何科室共享模板病历机器全院共享模板病历的菜单项,并加上提示信息
            menuItem = null;
            if (mnuOtherUserTemplet.DropDownItems.Count <= 0)
            {
                menuItem = new ToolStripMenuItem();
                menuItem.ForeColor = Color.DimGray;
                menuItem.Text = "<您科其他人未共享过模板>";
                mnuOtherUserTemplet.DropDownItems.Add(menuItem);
            }

            if (mnuOtherDeptTemplet.DropDownItems.Count <= 0)
            {
                menuItem = new ToolStripMenuItem();
                menuItem.ForeColor = Color.DimGray;
                menuItem.Text = "<全院其他科未共享过模板>";
                mnuOtherDeptTemplet.DropDownItems.Add(menuItem);
            }

            //第五步:创建设置为常用病历与"管理模板的"的菜单项
            mnuDocType.DropDownItems.Add(new ToolStripSeparator());

            //第五步:创建设置为常用病历的菜单项
            menuItem = new ToolStripMenuItem();
            menuItem.Tag = docTypeInfo;
            // The split button's Owner is the toolbar it sits in, so the common-list Tag decides
            // whether the item offers adding to or removing from the user's common list.
            if (!USER_DOC_TYPE_TAG.Equals(mnuDocType.Owner.Tag))
            {
                menuItem.Text = "加入到常用病历列表";
            }
            else
            {
                menuItem.Text = "从常用病历列表中移除";
            }
            mnuDocType.DropDownItems.Add(menuItem);
            menuItem.Click += new EventHandler(this.UserDocTypeMenuItem_Click);

            //第五步:创建管理模板的菜单项
            menuItem = new ToolStripMenuItem();
            menuItem.Tag = docTypeInfo;
            // The manage item carries the DocTypeInfo, so the dialog opens on this document type;
            // its text is also used as the dialog title.
            menuItem.Text = string.Format("管理“{0}”模板", docTypeInfo.DocTypeName);
            mnuDocType.DropDownItems.Add(menuItem);
            menuItem.Click += new EventHandler(this.TempletManageMenuItem_Click);

            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// Sets a template item's image, color and tooltip. Folders always get the folder image.
        /// When template checking is off, every template gets the unchecked image and no colour or
        /// tooltip; otherwise the look follows CheckStatus.
        /// </summary>
        private void SetTempletItemImageIndex(ToolStripMenuItem menuItem, TempletInfo templetInfo)
        {
            if (menuItem == null || templetInfo == null)
            {
                return;
            }

            if (templetInfo.IsFolder)
            {
                menuItem.Image = MedDoc.Properties.Resources.FolderOpen;
                return;
            }

            if (!SystemParam.Instance.SystemOption.NeedCheckTemplet)
            {
                menuItem.Image = MedDoc.Properties.Resources.TempletNoCheck;
                return;
            }

            string szInfoStr = string.Empty;
            // The hint about where to edit templates is added to the tooltips only for users with
            // the EditTemplet right.
            if (SystemParam.Instance.UserRight.EditTemplet.Value == true)
            {
                szInfoStr = "\n您可以点击【工具】->【管理病历大模板】修改模板内容.";
            }

            if (templetInfo.CheckStatus == TempletCheckStatus.NoPass)
            {
                menuItem.ForeColor = Color.Red;
                menuItem.Image = MedDoc.Properties.Resources.TempletHasBug;
                string szCheckInfo = templetInfo.CheckMessage;
                if (GlobalMethods.AppMisc.IsEmptyString(szCheckInfo))
                {
                    szCheckInfo = "无";
                }
                menuItem.ToolTipText = "已审核,未通过,反馈信息：" + szCheckInfo + szInfoStr;
            }
            else if (templetInfo.CheckStatus == TempletCheckStatus.Expect)
            {
                menuItem.ForeColor = Color.Blue;
                menuItem.Image = MedDoc.Properties.Resources.TempletAffirm;
                string szCheckInfo = templetInfo.CheckMessage;
                if (GlobalMethods.AppMisc.IsEmptyString(szCheckInfo))
                {
                    szCheckInfo = "无";
                }
                menuItem.ToolTipText = "已修改确认,未审核,前反馈信息：" + szCheckInfo + szInfoStr;
            }
            else if (templetInfo.CheckStatus == TempletCheckStatus.Pass)
            {
                menuItem.ForeColor = Color.Black;
                menuItem.Image = MedDoc.Properties.Resources.TempletPass;
            }
            else
            {
                menuItem.ForeColor = Color.BlueViolet;
                menuItem.Image = MedDoc.Properties.Resources.TempletNoCheck;
                menuItem.ToolTipText = "该模板病案部门尚未审核!" + szInfoStr;
            }
        }

        /// <summary>
        /// Places a template item under its parent folder's item, or under rootItem when it has no
        /// parent ID or the parent is not in the table. It then does the same for the parent,
        /// climbing until an item that is already placed is reached.
        /// </summary>
        private void AddTempletMenuItem(ToolStripDropDownItem rootItem, ToolStripDropDownItem templetItem)
        {
            // An item that already has an owner is left alone, so each item is placed and given a
            // Click handler at most once. This also stops the climb: if folder F is already
            // placed, adding F's second child returns at the recursive call.
            if (rootItem == null || templetItem == null || templetItem.OwnerItem != null)
            {
                return;
            }
            if (templetItem.Owner != null)
            {
                return;
            }

            TempletInfo templetInfo = templetItem.Tag as TempletInfo;
            if (templetInfo == null)
            {
                return;
            }

            // Returns when the table is null, so placement works only while
            // DocTypeItem_DropDownOpening is building a menu.
            if (this.m_htTempletItemList == null)
            {
                return;
            }

            templetItem.Click += new EventHandler(this.TempletMenuItem_Click);

            if (GlobalMethods.AppMisc.IsEmptyString(templetInfo.ParentID))
            {
                rootItem.DropDownItems.Add(templetItem);
                return;
            }

            ToolStripDropDownItem parentMenuItem = this.m_htTempletItemList[templetInfo.ParentID] as ToolStripDropDownItem;
            if (parentMenuItem == null)
            {
                rootItem.DropDownItems.Add(templetItem);
                return;
            }
            else
            {
                parentMenuItem.DropDownItems.Add(templetItem);
                // Example: template T under folder F, and F with no parent. T is added to F's
                // drop-down, then this call adds F to rootItem. Folders also get the Click
                // handler, but TempletMenuItem_Click ignores folders.
                this.AddTempletMenuItem(rootItem, parentMenuItem);
            }
        }
        
        /// <summary>
        /// Opens the modal template manager for the item's document type. If templates were
        /// changed, the owning split button's drop-down is cleared so the next opening rebuilds it;
        /// if the dialog returns OK with a template, a document is created from it.
        /// </summary>
        private void TempletManageMenuItem_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            ToolStripMenuItem mnuItem = sender as ToolStripMenuItem;
            if (mnuItem == null || mnuItem.IsDisposed)
            {
                return;
            }

            DocTypeInfo docTypeInfo = mnuItem.Tag as DocTypeInfo;
            if (docTypeInfo == null)
            {
                return;
            }

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            //刷新界面,把在此之前的操作界面全部更新为正常的状态
            this.Update();

            JalleRix.MedDoc.Dialogs.TempletManageForm dlgTemplet = new JalleRix.MedDoc.Dialogs.TempletManageForm();
            dlgTemplet.Text = mnuItem.Text;
            dlgTemplet.ShowAsSaveMode = false;
            dlgTemplet.DocTypeID = docTypeInfo.DocTypeID;

            DialogResult dlgResult = dlgTemplet.ShowDialog();

            if (dlgTemplet.TempletUpdated)
            {
                ToolStripSplitButton docTypeButton = mnuItem.OwnerItem as ToolStripSplitButton;
                if (docTypeButton != null && !docTypeButton.IsDisposed)
                {
                    docTypeButton.DropDownItems.Clear();
                }
            }

            GlobalMethods.UI.SetCursor(this, Cursors.Default);

            //判断是否是"新建"操作
            if (dlgResult != DialogResult.OK)
            {
                return;
            }

            TempletInfo templetInfo = dlgTemplet.TempletInfo;
            if (templetInfo == null)
            {
                return;
            }

            // A template picked in the dialog must pass the same review check as one picked from
            // the menu.
            if (!this.TestTempletCheckStatus(templetInfo))
            {
                return;
            }

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            this.MedDocCtrl.CreateDocument(docTypeInfo, templetInfo);
            IDocumentForm activeDocument = this.MedDocCtrl.ActiveDocument;
            if (activeDocument != null && activeDocument.Document != null && activeDocument.Document.DocState == DocumentState.Read)
            {
                //如果是可读状态，则转换为编辑状态
                this.MedDocCtrl.EditDocument();
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// Creates a document from a template chosen in a drop-down. Folders and templates that
        /// fail the review check are ignored; the document type comes from DocTypeCache, which the
        /// panel loaders fill.
        /// </summary>
        private void TempletMenuItem_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem == null || menuItem.IsDisposed)
            {
                return;
            }

            TempletInfo templetInfo = menuItem.Tag as TempletInfo;
            if (templetInfo == null || templetInfo.IsFolder)
            {
                return;
            }

            if (!this.TestTempletCheckStatus(templetInfo))
            {
                return;
            }

            DocTypeInfo docTypeInfo = null;
            // A non-zero result means the template's document type is not in the cache, and no
            // document is created.
            short iRes = DocTypeCache.Instance.GetDocTypeInfo(templetInfo.DocTypeID, ref docTypeInfo);
            if (iRes != 0)
            {
                GlobalMethods.MessageBox.Show("模板对应的文档类型信息查询失败,无法创建文档!");
                return;
            }

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            this.MedDocCtrl.CreateDocument(docTypeInfo, templetInfo);
            IDocumentForm activeDocument = this.MedDocCtrl.ActiveDocument;
            if (activeDocument != null && activeDocument.Document != null && activeDocument.Document.DocState == DocumentState.Read)
            {
                //如果是可读状态，则转换为编辑状态
                this.MedDocCtrl.EditDocument();
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// Adds the clicked type to, or removes it from, the user's common list. The menu item's
        /// OwnerItem is the split button, whose Owner is the toolbar, so the toolbar's Tag tells
        /// which of the two panels the click came from.
        /// </summary>
        private void UserDocTypeMenuItem_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            ToolStripMenuItem userDocTypeMenu = sender as ToolStripMenuItem;
            if (userDocTypeMenu == null || userDocTypeMenu.IsDisposed)
            {
                return;
            }

            //首先获取文档类型信息
            DocTypeInfo docTypeInfo = userDocTypeMenu.Tag as DocTypeInfo;
            if (docTypeInfo == null)
            {
                return;
            }

            //获取用户信息
            UserInfo user = SystemParam.Instance.UserInfo;
            if (user == null)
            {
                return;
            }

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            this.Update();
            short iOpRes = 0;

            //如果界面所在的文档类型列表为非常用病历列表,则表示用户要将其添加到常用病历列表中
            if (!USER_DOC_TYPE_TAG.Equals(userDocTypeMenu.OwnerItem.Owner.Tag))
            {
                // A type that is already on the list is left as it is, with no message.
                iOpRes = DocTypeCache.Instance.IsUserDocType(docTypeInfo.DocTypeID);
                //判断当前是否存在用户常用病历类型中
                if (iOpRes == 0)
                {
                    GlobalMethods.UI.SetCursor(this, Cursors.Default);
                    return;
                }

                UserDocType userDocType = new UserDocType();
                userDocType.UserID = user.ID;
                userDocType.UserName = user.Name;
                userDocType.DocTypeID = docTypeInfo.DocTypeID;
                userDocType.DocTypeName = docTypeInfo.DocTypeName;
                iOpRes = DataAccess.SaveUserDocType(userDocType);
                if (iOpRes != 0)
                {
                    GlobalMethods.MessageBox.Show("添加到常用病历列表时失败!");
                }
                else
                {
                    // After a save, the cache is updated and the panels of the active tab are
                    // rebuilt with the full list left unfolded; the collapse flag is set back to
                    // true right after, so later rebuilds fold it again.
                    DocTypeCache.Instance.AddUserDocType(userDocType);
                    this.m_bCollapseAllDocTypePanel = false;
                    this.RefreshSubDocTypeList(this.m_TabPanel.ActiveTab);
                    this.m_bCollapseAllDocTypePanel = true;
                }
            }
            else
            {
                iOpRes = DataAccess.DeleteUserDocType(docTypeInfo.DocTypeID, user.ID);
                if (iOpRes != 0)
                {
                    GlobalMethods.MessageBox.Show("从常用病历列表中移除时失败!");
                }
                else
                {
                    // The cache entry is removed before the rebuild, so LoadDocTypePanel no longer
                    // puts this type in the common-list panel.
                    DocTypeCache.Instance.RemoveUserDocType(docTypeInfo.DocTypeID);
                    this.RefreshSubDocTypeList(this.m_TabPanel.ActiveTab);
                }
            }

            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }
        #endregion

        #region "辅助访问函数区域"
        /// <summary>
        /// Returns true without a check when template review is off. Otherwise NoCheck, Expect and
        /// NoPass are refused with a message naming the template; Pass, and any other status, are
        /// allowed.
        /// </summary>
        private bool TestTempletCheckStatus(TempletInfo templetInfo)
        {
            if (!SystemParam.Instance.SystemOption.NeedCheckTemplet)
            {
                return true;
            }

            if (templetInfo.CheckStatus == TempletCheckStatus.NoCheck)
            {
                GlobalMethods.MessageBox.Show(string.Format("“{0}”模板病案部门尚未审核,暂无法使用!", templetInfo.TempletName));
                return false;
            }
            else if (templetInfo.CheckStatus == TempletCheckStatus.Expect)
            {
                GlobalMethods.MessageBox.Show(string.Format("“{0}”模板病案部门尚未对您上次的修改进行审核,暂无法使用!\n前反馈信息：{1}",
                    templetInfo.TempletName, templetInfo.CheckMessage));
                return false;
            }
            else if (templetInfo.CheckStatus == TempletCheckStatus.NoPass)
            {
                GlobalMethods.MessageBox.Show(string.Format("“{0}”模板没有通过病案部门审核,暂无法使用!\n反馈信息：{1}",
                    templetInfo.TempletName, templetInfo.CheckMessage));
                return false;
            }

            return true;
        }
        #endregion

        #region "Button按钮单击处理及右键菜单单击处理"

        /// <summary>
        /// Opens the dialog listing the current visit's documents for merging.
        /// </summary>
        private void PrintButton_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl != null && !this.MedDocCtrl.IsDisposed)
            {
                this.MedDocCtrl.ShowCurrentVisitDocuments();
            }
        }

        /// <summary>
        /// true moves the selected record down by one within its group, false moves it up by one.
        /// </summary>
        private void MoveDownButton_Click(object sender, EventArgs e)
        {
            this.MoveSelectedDocument(true);
        }

        private void MoveUpButton_Click(object sender, EventArgs e)
        {
            this.MoveSelectedDocument(false);
        }

        /// <summary>
        /// Deletes the selected record. DeleteDocument is given no document, so it is called only
        /// after OpenDocument on the selected record returns 0.
        /// </summary>
        private void mnuDeleteDocument_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            VirtualNode currentNode = this.m_VirtualTree.SelectedNode;
            if (currentNode == null)
            {
                return;
            }

            MedDocInfo medDocInfo = currentNode.Data as MedDocInfo;
            if (medDocInfo == null)
            {
                return;
            }

            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
            if (this.MedDocCtrl.OpenDocument(medDocInfo) == 0)
            {
                this.MedDocCtrl.DeleteDocument();
            }
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }
        #endregion

        #region "已存文档处理"

        /// <summary>
        /// Rebuilds the saved-record tree for the current patient and visit. The old nodes and the
        /// record count are cleared first, so any early return leaves an empty list showing 0
        /// records.
        /// </summary>
        private void RefreshDocumentList(string szHostDocTypeID)
        {
            if (this.m_TabPanel == null || this.m_TabPanel.IsDisposed)
            {
                return;
            }

            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);

            // Cleared before loading, so a failed load does not make every later activation retry.
            this.m_bNeedRefreshDocListView = false;
            this.m_VirtualTree.SuspendLayout();
            this.m_VirtualTree.Tag = null;
            this.m_VirtualTree.Nodes.Clear();
            this.m_VirtualTree.PerformLayout();
            this.m_DocListCaptionBar.Subhead = "共 0 份";
            this.m_TabPanel.Update();

            UserInfo userInfo = SystemParam.Instance.UserInfo;
            PatientInfo patInfo = SystemParam.Instance.PatientInfo;
            VisitInfo visitInfo = SystemParam.Instance.VisitInfo;
            if (userInfo == null || patInfo == null || visitInfo == null)
            {
                GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
                return;
            }

            string szVisitTypeStr = VisitInfo.GetVisitTypeStr(visitInfo);
            MedDocList lstMedDocInfos = null;
            // Loads the visit's records using the patient ID, the visit ID, type string and time,
            // and the host type filter passed in; a non-zero code shows an error and leaves the
            // tree empty.
            short iOpRes = DataAccess.GetDocInfos(patInfo.ID, visitInfo.ID, szVisitTypeStr, visitInfo.Time, szHostDocTypeID, ref lstMedDocInfos);
            if (iOpRes != 0)
            {
                GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
                GlobalMethods.MessageBox.Show("已有文档列表加载失败!");
                return;
            }

            if (lstMedDocInfos == null || lstMedDocInfos.Count <= 0)
            {
                GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
                return;
            }

            // Shows the record count; for example, 5 records give "共 5 份".
            this.m_DocListCaptionBar.Subhead = "共 " + lstMedDocInfos.Count + " 份";

            // The system option's time format replaces the default when it is set; the same format
            // is used for both time columns.
            string szTimeFormat = "yyyy-MM-dd HH:mm";
            if (!string.IsNullOrEmpty(SystemParam.Instance.SystemOption.DocTimeFormat))
            {
                szTimeFormat = SystemParam.Instance.SystemOption.DocTimeFormat;
            }

            this.m_VirtualTree.SuspendLayout();
            // The tree Tag keeps the loaded list in its loaded order; MoveSelectedDocument
            // reorders this list and saves the whole order.
            this.m_VirtualTree.Tag = lstMedDocInfos;

            // Catch-all group for records whose document type or host type is not in DocTypeCache.
            VirtualNode subTree = new VirtualNode("未被归类的病历");
            subTree.ForeColor = Color.Blue;
            subTree.Image = MedDoc.Properties.Resources.CombinDoc;
            subTree.Font = new Font("宋体", 9f, FontStyle.Bold);
            subTree.Expand();
            // Second group, named by the user's role, that collects host-type groups in place of
            // the top level (see the branches below).
            VirtualNode otherDocNode = new VirtualNode();
            otherDocNode.Text = (userInfo.Role == UserRole.Doctor) ? "医生的病历" : "护士的病历";
            otherDocNode.ForeColor = Color.Blue;
            otherDocNode.Image = MedDoc.Properties.Resources.Share;
            otherDocNode.Font = new Font("宋体", 9f, FontStyle.Bold);
            otherDocNode.Expand();
            System.Collections.Hashtable htCombinTreeNodes = new System.Collections.Hashtable();
            for (int i = 0; i < lstMedDocInfos.Count; i++)
            {
                MedDocInfo medDocInfo = lstMedDocInfos[i];
                if (medDocInfo == null)
                {
                    continue;
                }

                VirtualNode medDocNode = new VirtualNode(medDocInfo.DocTitle);
                medDocNode.Data = medDocInfo;
                medDocNode.ForeColor = Color.Black;

                VirtualSubItem subItem = null;
                // The creation column shows RecordTime or DocTime, depending on ShowAsRecordTime.
                DateTime dTime = (SystemParam.Instance.SystemOption.ShowAsRecordTime ? medDocInfo.RecordTime : medDocInfo.DocTime);

                subItem = new VirtualSubItem(dTime.ToString(szTimeFormat));
                subItem.Alignment = Alignment.Center;
                medDocNode.SubItems.Add(subItem);
                subItem = new VirtualSubItem(medDocInfo.CreatorName);
                subItem.Alignment = Alignment.Center;
                medDocNode.SubItems.Add(subItem);

                subItem = new VirtualSubItem(medDocInfo.ModifyTime.ToString(szTimeFormat));
                subItem.Alignment = Alignment.Center;
                medDocNode.SubItems.Add(subItem);

                subItem = new VirtualSubItem(medDocInfo.ModifierName);
                subItem.Alignment = Alignment.Center;
                medDocNode.SubItems.Add(subItem);

                DocTypeInfo docTypeInfo = null;
                // Each record is placed under the group of its type's host type. Both lookups use
                // DocTypeCache, so a host type missing from the cache sends the record to the
                // catch-all group.
                DocTypeCache.Instance.GetDocTypeInfo(medDocInfo.DocTypeID, ref docTypeInfo);
                if (docTypeInfo == null)
                {
                    subTree.Nodes.Add(medDocNode);
                    continue;
                }

                DocTypeInfo parentDocTypeInfo = null;
                DocTypeCache.Instance.GetDocTypeInfo(docTypeInfo.HostTypeID, ref parentDocTypeInfo);
                if (parentDocTypeInfo == null)
                {
                    subTree.Nodes.Add(medDocNode);
                    continue;
                }

                VirtualNode combinNode = null;
                // htCombinTreeNodes keeps one group node per host DocTypeID during this build, so
                // all records of one host type share a single node.
                if (!htCombinTreeNodes.Contains(parentDocTypeInfo.DocTypeID))
                {
                    combinNode = new VirtualNode();
                    combinNode.Text = parentDocTypeInfo.DocTypeName;
                    // The host type name is kept in Tag for CombinDocuments, and the marker in
                    // Data lets the double-click handler tell group nodes from records.
                    combinNode.Tag = parentDocTypeInfo.DocTypeName;
                    combinNode.Data = COMBIN_NODE_TAG;
                    combinNode.ExpandDoubleClick = false;
                    combinNode.ForeColor = Color.Blue;
                    combinNode.Expand();
                    combinNode.Font = new Font("宋体", 9f, FontStyle.Bold);
                    combinNode.Image = MedDoc.Properties.Resources.CombinDoc;
                    // For a doctor, groups whose host DocRight is not "NUR" go under otherDocNode;
                    // for other roles, groups whose DocRight is "NUR" go there; the rest are added
                    // to the tree's top level.
                    if (userInfo.Role == UserRole.Doctor && parentDocTypeInfo.DocRight != "NUR")
                    {
                        otherDocNode.Nodes.Add(combinNode);
                    }
                    else if (userInfo.Role != UserRole.Doctor && parentDocTypeInfo.DocRight == "NUR")
                    {
                        otherDocNode.Nodes.Add(combinNode);
                    }
                    else
                    {
                        this.m_VirtualTree.Nodes.Add(combinNode);
                    }
                    htCombinTreeNodes.Add(parentDocTypeInfo.DocTypeID, combinNode);
                }
                else
                {
                    combinNode = htCombinTreeNodes[parentDocTypeInfo.DocTypeID] as VirtualNode;
                }

                combinNode.Nodes.Add(medDocNode);
            }
            htCombinTreeNodes.Clear();

            // The catch-all and role groups are added last, after the top-level host groups, and
            // only if they have children.
            if (subTree.Nodes.Count > 0)
            {
                this.m_VirtualTree.Nodes.Add(subTree);
            }
            if (otherDocNode.Nodes.Count > 0)
            {
                this.m_VirtualTree.Nodes.Add(otherDocNode);
            }

            this.m_VirtualTree.PerformLayout();

            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Moves the selected record one place within its group and saves the new order of every
        /// loaded record. Only users with Modify power and the EditDocument right can do this.
        /// </summary>
        private void MoveSelectedDocument(bool bIsDown)
        {
            if (SystemParam.Instance.UserInfo.Power != UserPower.Modify ||
                !SystemParam.Instance.UserRight.EditDocument.Value)
            {
                GlobalMethods.MessageBox.Show("您没有权限编辑当前病历!");
                return;
            }

            //获取当前选中的文档对象
            VirtualNode medDocNode = this.m_VirtualTree.SelectedNode;
            if (medDocNode == null)
            {
                return;
            }
            VirtualNode combinNode = medDocNode.Parent;
            // Only a record inside a group with at least two records can move. Top-level nodes
            // have no parent and are ignored.
            if (combinNode == null || combinNode.Nodes.Count <= 1)
            {
                return;
            }
            MedDocInfo medDocInfo = null;           
            medDocInfo = medDocNode.Data as MedDocInfo;
            if (medDocInfo == null)
            {
                return;
            }

            int iOffset = 1;
            if (!bIsDown)
            {
                iOffset = -1;
            }
            // Move returns false when the node cannot go further, for example the first node moved
            // up; the list and the database are then left unchanged.
            if (!combinNode.Nodes.Move(medDocNode, iOffset))
            {
                return;
            }

            //重新排序文档列表
            List<MedDocInfo> lstMedDocInfos = null;
            lstMedDocInfos = this.m_VirtualTree.Tag as List<MedDocInfo>;
            if (lstMedDocInfos == null)
            {
                return;
            }
            // The tree Tag holds the flat list of every document for the visit, in the order it
            // was loaded. The move is mirrored there by swapping the two documents that the tree
            // move exchanged. For example, [A, B, C] with B moved down becomes [A, C, B].
            int iCurrentPos = lstMedDocInfos.IndexOf(medDocInfo);
            if (iCurrentPos < 0)
            {
                return;
            }
            // The neighbour is the node the tree move swapped with, found in its group.
            int iTargetPos = -1;
            // After the move, the node's new index minus the offset is where the node it swapped
            // with now sits. Example: moved down from index 2, the node is at 3, and the neighbour
            // is at 3 - 1 = 2.
            int iNeighbour = combinNode.Nodes.IndexOf(medDocNode) - iOffset;
            if (iNeighbour >= 0 && iNeighbour < combinNode.Nodes.Count)
            {
                MedDocInfo neighbourDoc = combinNode.Nodes[iNeighbour].Data as MedDocInfo;
                if (neighbourDoc != null)
                {
                    iTargetPos = lstMedDocInfos.IndexOf(neighbourDoc);
                }
            }
            if (iTargetPos < 0 || iTargetPos > lstMedDocInfos.Count - 1)
            {
                return;
            }
            MedDocInfo tempDoc = lstMedDocInfos[iCurrentPos];
            lstMedDocInfos[iCurrentPos] = lstMedDocInfos[iTargetPos];
            lstMedDocInfos[iTargetPos] = tempDoc;
        
            //将上/下移的操作保存入数据库中
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            // The saved order is the DocID of every non-null record in the list, not just those in
            // the moved group.
            List<string> docList = new List<string>();
            for (int i = 0; i < lstMedDocInfos.Count; i++)
            {
                if (lstMedDocInfos[i] == null) continue;
                docList.Add(lstMedDocInfos[i].DocID);
            }
            DataAccess.UpdateDocOrder(docList);
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }
        #endregion

        #region "树节点双击相应事件处理"

        /// <summary>
        /// A double-click on a fold icon only toggles the node. A record opens and switches to edit
        /// mode if it opened read-only; a host-type group merges all its records.
        /// </summary>
        private void VirtualTree_NodeMouseDoubleClick(object sender, VirtualTreeEventArgs e)
        {
            if (e.Node == null || e.Type == HitTestType.FoldIcon)
            {
                return;
            }

            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            MedDocInfo medDocInfo = e.Node.Data as MedDocInfo;
            if (medDocInfo != null)
            {
                GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
                this.MedDocCtrl.OpenDocument(medDocInfo);
                IDocumentForm doc = this.MedDocCtrl.ActiveDocument;
                if (doc != null && doc.Document != null && doc.Document.DocState == DocumentState.Read)
                {
                    //如果是只读状态,则自动切换为编辑状态
                    this.MedDocCtrl.EditDocument();
                }
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
            }
            else
            {
                // Nodes that are neither records nor group nodes, such as the catch-all and role
                // groups, are ignored.
                if (!COMBIN_NODE_TAG.Equals(e.Node.Data))
                {
                    return;
                }

                int count = e.Node.Nodes.Count;
                if (count <= 0)
                {
                    return;
                }
                GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
                List<MedDocInfo> lstMedDocInfos = new List<MedDocInfo>();
                // Records are passed in the order the group currently shows them, so a reorder
                // made with the move buttons is reflected in the merge.
                for (int i = 0; i < count; i++)
                {
                    lstMedDocInfos.Add(e.Node.Nodes[i].Data as MedDocInfo);
                }
                // The group's Tag holds the host type name set in RefreshDocumentList, which is
                // passed with the records and 0 to CombinDocuments.
                this.MedDocCtrl.CombinDocuments(lstMedDocInfos, 0, e.Node.Tag.ToString());
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
            }
        }
        #endregion
        
        #region "控件释放"
        /// <summary>
        /// Disposes the controls built by CreateUILayout that are still alive and empties the
        /// template item table before the base class disposes the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (m_MoveUpButton != null && !m_MoveUpButton.IsDisposed)
            {
                m_MoveUpButton.Dispose();
            }
            if (m_MoveDownButton != null && !m_MoveDownButton.IsDisposed)
            {
                m_MoveDownButton.Dispose();
            }

            if (this.m_PrintButton != null && !this.m_PrintButton.IsDisposed)
            {
                this.m_PrintButton.Dispose();
            }

            if (this.m_DocListCaptionBar != null && !this.m_DocListCaptionBar.IsDisposed)
            {
                this.m_DocListCaptionBar.Dispose();
            }
            if (this.m_ContextMenu != null && !this.m_ContextMenu.IsDisposed)
            {
                this.m_ContextMenu.Dispose();
            }
            if (this.m_VirtualTree != null && !this.m_VirtualTree.IsDisposed)
            {
                this.m_VirtualTree.Dispose();
            }
            if (this.m_TabPanel != null && !this.m_TabPanel.IsDisposed)
            {
                this.m_TabPanel.Dispose();
            }

            if (this.m_htTempletItemList != null && this.m_htTempletItemList.Count > 0)
            {
                this.m_htTempletItemList.Clear();
            }

            base.Dispose(disposing);
        }
        #endregion
        
        #region " Windows 窗体设计器生成的代码 "
        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // StartPageForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            this.ClientSize = new System.Drawing.Size(820, 500);
            this.Font = new System.Drawing.Font("SimSun", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            this.Name = "StartPageForm";
            this.Text = "新建/打开病历";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
