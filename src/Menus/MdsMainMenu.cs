/*
 * Provides the editor's top menu bar: six submenus that all share one MedDocCtrl, which is handed
 * to each of them through the MedDocCtrl property. Assigning that property also subscribes to the
 * control's FullScreenButtonClick event, so an optional right-aligned full-screen item can relabel
 * itself between entering and leaving full screen. That item is created lazily through
 * FullScreenButtonVisible, which does nothing until MedDocCtrl is set, so the control must be
 * assigned first. WndProc lets a click on an inactive window both activate it and reach the menu.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using JalleRix.Common.GraphHelper;

using JalleRix.DataLayer;
using JalleRix.MedDoc.Utility;
using JalleRix.MedDoc.Properties;

namespace JalleRix.MedDoc.Menus
{
    internal sealed class MdsMainMenu : MenuStrip
    {
        /// <summary>
        /// “全屏编辑”按钮
        /// </summary>
        private MdsMenuItem menuMaxmize;

        /// <summary>
        /// These submenus are created in InitializeComponent and receive the editor control only
        /// through the MedDocCtrl setter.
        /// </summary>
        private FileMenu menuFile;
        private EditMenu menuEdit;
        private InsertMenu menuInsert;
        private FormatMenu menuFormat;
        private TableMenu menuTable;
        private ToolsMenu menuTools;

        /// <summary>
        /// 病历编辑器控件
        /// </summary>
        private MedDocCtrl medDocCtrl;

        #region 自动生成的代码
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器 
        /// 修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            menuFile = new FileMenu();
            menuEdit = new EditMenu();
            menuInsert = new InsertMenu();
            menuFormat = new FormatMenu();
            menuTable = new TableMenu();
            menuTools = new ToolsMenu();
            this.SuspendLayout();

            this.Dock = DockStyle.None;

            GripStyle = ToolStripGripStyle.Visible;

            this.Items.AddRange(new ToolStripItem[] {
            this.menuFile,
            this.menuEdit,
            this.menuInsert,
            this.menuFormat,
            this.menuTable,
            this.menuTools});
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "mainMenu";
            this.TabIndex = 2;
            this.Text = "MainMenu";
            this.ResumeLayout();
        }
        #endregion

        #region 自定义
        /// <summary>
        /// 初始化工具栏
        /// </summary>
        public MdsMainMenu()
        {
            // InitializeComponent leaves the strip undocked; the lines below then dock it to the
            // top and turn off auto sizing.
            InitializeComponent();

            this.Renderer = new MenuRenderer();
            this.Dock = DockStyle.Top;
            this.AutoSize = false;
            this.BackColor = Color.Transparent;
            ShowItemToolTips = true;
            // Left padding becomes 1 and right padding 0, while the top and bottom padding are
            // kept.
            this.Padding = new Padding(1, this.Padding.Top, 0, this.Padding.Bottom);

            this.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
        }

        /// <summary>
        /// 病历编辑器控件
        /// </summary>
        [Description("获取或设置菜单所在的主程序控件")]
        public MedDocCtrl MedDocCtrl
        {
            get { return medDocCtrl; }
            set
            {
                // A null control is rejected with an exception before any submenu is touched.
                if (value == null)
                {
                    throw new Exception("MedDocCtrl属性不能为空!");
                }
                medDocCtrl = value;

                menuFile.MedDocCtrl = value;
                menuEdit.MedDocCtrl = value;
                menuFormat.MedDocCtrl = value;
                menuInsert.MedDocCtrl = value;
                menuTable.MedDocCtrl = value;
                menuTools.MedDocCtrl = value;

                // Each assignment adds another subscription, and none is removed, including any on
                // a previously assigned control.
                medDocCtrl.FullScreenButtonClick += FullScreenButtonClick;
            }
        }

        /// <summary>
        /// 获取或设置是否显示全屏按钮
        /// </summary>
        [Description("获取或设置是否显示全屏按钮")]
        [DefaultValue(true)]
        public bool FullScreenButtonVisible
        {
            // Returns false until the item has been created, which needs MedDocCtrl, and also
            // returns false once it is disposed or hidden.
            get { return (menuMaxmize != null) && (!menuMaxmize.IsDisposed) && (menuMaxmize.Visible); }
            set { HandleFullScreenButton(value); }
        }

        #endregion

        #region 事件处理
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            // 0x21 is the Win32 WM_MOUSEACTIVATE message; changing the result from 2
            // (MA_ACTIVATEANDEAT) to 1 (MA_ACTIVATE) keeps the first click from being swallowed.
            if (m.Msg == 0x21 && m.Result == (IntPtr)2)            //鼠标激活时不丢弃点击消息
            {
                m.Result = (IntPtr)1;
            }
        }
        #endregion

        #region 自定义控件事件
        //点击“全屏编辑”button
        private void menuMaxmize_Click(object sender, EventArgs e)
        {
            if (medDocCtrl != null && !medDocCtrl.IsDisposed)
            {
                // Only the mode flips here; the item's label and tooltip change in
                // FullScreenButtonClick.
                medDocCtrl.IsFullScreen = !medDocCtrl.IsFullScreen;
            }
        }

        private void FullScreenButtonClick(object sender, FullScreenButtonClickEventArgs e)
        {
            if (medDocCtrl == null || medDocCtrl.IsDisposed)
            {
                return;
            }

            if (menuMaxmize == null || menuMaxmize.IsDisposed)
            {
                return;
            }

            if (medDocCtrl.IsFullScreen)
            {
                menuMaxmize.Text = "退出全屏";
            }
            else
            {
                menuMaxmize.Text = "全屏编辑";
            }

            // The tooltip follows the form "text(shortcut)" and is rebuilt so that it matches the
            // new label.
            menuMaxmize.ToolTipText = string.Format("{0}({1})", menuMaxmize.Text, menuMaxmize.ShortcutKeyDisplayString);
        }

        //添加全屏编辑按钮
        private void HandleFullScreenButton(bool bVisible)
        {
            if (medDocCtrl == null || medDocCtrl.IsDisposed)
            {
                return;
            }

            // Once created, the item is only shown or hidden, never recreated.
            if (menuMaxmize != null && !menuMaxmize.IsDisposed)
            {
                menuMaxmize.Visible = bVisible;
                return;
            }

            // A hide request before the item exists needs no item, so none is created.
            if (!bVisible)
            {
                return;
            }

            menuMaxmize = new MdsMenuItem();
            menuMaxmize.Text = "全屏编辑";
            menuMaxmize.AutoToolTip = true;
            // Right alignment places the item at the far right end of the strip, after the
            // submenus.
            menuMaxmize.Alignment = ToolStripItemAlignment.Right;
            menuMaxmize.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            menuMaxmize.ShortcutKeyDisplayString = KeysHelper.Instance.GetHotKeyText(KeysHelper.ActionName.FullScreen);
            menuMaxmize.Image = Resources.FullScreen;
            menuMaxmize.Click += menuMaxmize_Click;

            menuMaxmize.ToolTipText = string.Format("{0}({1})", menuMaxmize.Text, menuMaxmize.ShortcutKeyDisplayString);
            this.Items.Add(menuMaxmize);
        }
        #endregion
    }
}
