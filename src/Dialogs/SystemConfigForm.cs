/*
 * Dialog that shows and edits editor settings on two tabs. Basic options are read from and written
 * back to SystemConfig under string keys, and a grid of paper sizes with their printers is loaded
 * from and saved through PaperHelper.Instance. OnShown fills both tabs after the base event has
 * run. Nothing is stored until the OK handler calls SaveBasicConfig and then SavePaperConfig,
 * except the element tag color, which its button writes at once. Picking a preset paper name in
 * the grid fills that row's width, height and printer cells.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using JalleRix.Common;
using JalleRix.DataLayer;

namespace JalleRix.MedDoc.Dialogs
{
    /// <summary>
    /// 电脑病历系统配置界面.
    /// </summary>
    class SystemConfigForm : CtrlsLib.BaseForm
    {
        /// <summary>
        /// 创建<see cref="SystemConfigForm"/>类型的新实例.
        /// </summary>
        public SystemConfigForm()
        {
            // Builds the controls and wires the click handlers; CellEndEdit is wired later in
            // InitPaperConfigLayout, not here.
            InitializeComponent();
        }

        /// <summary>
        /// 引发 Shown() 事件.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Paints any invalidated parts of the form first, so the window is drawn before
            // settings and the printer list are read.
            Update();
            LoadBasicConfig();
            // LoadPaperConfig appends drop-down items and grid rows without clearing them, so it
            // relies on Shown firing only once per form instance.
            LoadPaperConfig();
        }
        //------------------------------------------------------------------------------------
        /// <summary>
        /// 载入基本配置.
        /// </summary>
        private void LoadBasicConfig()
        {
            // 起始页停靠在窗口上
            chkStartPageDock.Checked = SystemConfig.GetConfigData("StartPageForm.DisplayDockForm", false);

            // 加载特殊字符工具栏
            chkSpecialCharStrip.Checked = SystemConfig.GetConfigData("MainForm.ShowCharStrip", true);

            // 启用自带词库
            chkSmartInputTip.Checked = SystemConfig.GetConfigData("SmartInputTip.Enabled", false);

            // 设置结构化元素边框线条颜色
            this.btnElementTagColor.BackColor = SystemConfig.GetConfigData("MedEditor.ElementTagColor", Color.Fuchsia);

            // 加载皮肤方案文件配置
            this.cboSkinFile.Items.Add(string.Empty);
            // Skin files are looked for in a Skins folder under the working path; the empty item
            // added just before lets the user pick no skin.
            string skinFilePath = JalleRix.Common.GlobalMethods.AppMisc.GetWorkingPath() + "\\Skins";
            string[] files = null;
            // files starts as null and is filled through the ref argument; the check below covers
            // it being left null or empty.
            JalleRix.Common.GlobalMethods.IO.GetFileList(skinFilePath, true, "*.skin", ref files);
            if (files != null && files.Length > 0)
            {
                this.cboSkinFile.Items.AddRange(files);
            }
            // Setting Text on this DropDownList combo selects the item whose text matches the
            // saved value.
            this.cboSkinFile.Text = SystemConfig.GetConfigData("MainForm.SkinFile", string.Empty);

            // 显示可配置项，好像没人觉得这项功能有点用途，先隐藏起来
            if (!SystemConfig.GetConfigData("MainForm.ShowCombinCreateConfig", false))
            {
                // While hidden, the box keeps its unchecked designer state, so SaveBasicConfig
                // then writes False for MainForm.CombinCreateEnabled.
                this.chkCombinCreateEnabled.Visible = false;
            }
            else
            {
                chkCombinCreateEnabled.Checked = SystemConfig.GetConfigData("MainForm.CombinCreateEnabled", false);
            }
        }

        /// <summary>
        /// 保存基本配置.
        /// </summary>
        private void SaveBasicConfig()
        {
            // Booleans are stored as the strings True or False from bool.ToString.
            SystemConfig.WriteConfigData("StartPageForm.DisplayDockForm", this.chkStartPageDock.Checked.ToString());
            SystemConfig.WriteConfigData("MainForm.ShowCharStrip", this.chkSpecialCharStrip.Checked.ToString());
            SystemConfig.WriteConfigData("MainForm.CombinCreateEnabled", this.chkCombinCreateEnabled.Checked.ToString());
            // The color is stored as its ARGB integer text; for example, Color.Fuchsia becomes
            // -65281.
            SystemConfig.WriteConfigData("MedEditor.ElementTagColor", this.btnElementTagColor.BackColor.ToArgb().ToString());
            // An empty Text saves an empty skin name, the same default that LoadBasicConfig falls
            // back to.
            SystemConfig.WriteConfigData("MainForm.SkinFile", this.cboSkinFile.Text);
            SystemConfig.WriteConfigData("SmartInputTip.Enabled", this.chkSmartInputTip.Checked.ToString());
        }
        //------------------------------------------------------------------------------------
        private void btnElementTagColor_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            // The dialog starts from the stored color, not the button's BackColor; the two agree
            // because a confirmed choice updates both.
            Color color = SystemConfig.GetConfigData("MedEditor.ElementTagColor", Color.Fuchsia);
            ColorDialog dialog = new ColorDialog();
            dialog.Color = color;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                this.btnElementTagColor.BackColor = dialog.Color;
                // Written immediately, so the color is kept even if the form is later cancelled;
                // SaveBasicConfig writes the same value again on OK.
                SystemConfig.WriteConfigData("MedEditor.ElementTagColor", dialog.Color.ToArgb().ToString());
            }
            // Reached on both the OK and cancel paths of the color dialog, so the wait cursor is
            // always reset.
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }
        //------------------------------------------------------------------------------------
        /// <summary>
        /// 载入.
        /// </summary>
        private void LoadPaperConfig()
        {
            // Layout, preset paper items and printer items are set up before the stored rows are
            // added to the grid.
            InitPaperConfigLayout();
            CreateDefaultPaperList();
            InitInstallPrinterList();

            List<PaperInfo> list = PaperHelper.Instance.GetPaperList();
            // A null list leaves the grid empty, while the preset and printer drop-downs stay
            // filled.
            if (list == null)
            {
                return;
            }

            // 显示到表格中.
            for (int i = 0; i < list.Count; i++)
            {
                PaperInfo paper = list[i];
                // Rows.Add returns the new row's index; cells are then addressed by column Index,
                // so the visual column order does not matter.
                int index = this.dgvPrinterConfig.Rows.Add();
                DataGridViewRow row = this.dgvPrinterConfig.Rows[index];
                row.Cells[this.colPaperName.Index].Value = paper.Name;
                row.Cells[this.colPaperWidth.Index].Value = paper.Width;
                row.Cells[this.colPaperHeight.Index].Value = paper.Height;
                row.Cells[this.colPrinterName.Index].Value = paper.Printer;
            }
        }

        /// <summary>
        /// 初始化打印配置界面布局.
        /// </summary>
        private void InitPaperConfigLayout()
        {
            this.btnAdd.Image = MedDoc.Properties.Resources.Add;
            this.btnDelete.Image = MedDoc.Properties.Resources.Delete;

            // Removing the handler before adding it keeps it attached exactly once, even if this
            // method runs again.
            this.dgvPrinterConfig.CellEndEdit -= this.dgvPrinterConfig_CellEndEdit;
            this.dgvPrinterConfig.CellEndEdit += this.dgvPrinterConfig_CellEndEdit;
        }

        /// <summary>
        /// 创建默认的纸张列表.
        /// </summary>
        private void CreateDefaultPaperList()
        {
            // Preset sizes are in millimetres, width then height, matching the mm headers;
            // dgvPrinterConfig_CellEndEdit searches these PaperInfo objects by Name.
            colPaperName.Items.Add(new PaperInfo("A2纸张", 420f, 594f));
            colPaperName.Items.Add(new PaperInfo("A3纸张", 297f, 420f));
            colPaperName.Items.Add(new PaperInfo("A4纸张", 210f, 297f));
            colPaperName.Items.Add(new PaperInfo("A5纸张", 148f, 210f));
            colPaperName.Items.Add(new PaperInfo("A6纸张", 105f, 148f));
            colPaperName.Items.Add(new PaperInfo("JIS B4纸张", 250f, 353f));
            colPaperName.Items.Add(new PaperInfo("JIS B5纸张", 182f, 257f));
            colPaperName.Items.Add(new PaperInfo("JIS B6纸张", 128f, 182f));
        }

        /// <summary>
        /// 初始化已安装的打印机列表.
        /// </summary>
        private void InitInstallPrinterList()
        {
            // A null result leaves the printer drop-down without items.
            string[] printers = GlobalMethods.Win32.GetPrinterList();
            if (printers == null)
            {
                return;
            }
            for (int i = 0; i < printers.Length; i++)
            {
                this.colPrinterName.Items.Add(printers[i]);
            }
        }

        /// <summary>
        /// 保存.
        /// </summary>
        private void SavePaperConfig()
        {
            // 取数据.
            List<PaperInfo> list = new List<PaperInfo>();
            // width and height are reused for every row; TryParse overwrites them each time, and
            // they are read only when it succeeds.
            float width = 0f, height = 0f;
            object obj = null;
            // Every grid row becomes one PaperInfo, including rows with empty cells, so the saved
            // list has as many entries as the grid has rows.
            for (int i = 0; i < this.dgvPrinterConfig.Rows.Count; i++)
            {
                DataGridViewRow row = this.dgvPrinterConfig.Rows[i];
                PaperInfo pi = new PaperInfo();
                obj = row.Cells[this.colPaperName.Index].Value;
                if (obj != null)
                {
                    pi.Name = obj.ToString();
                }
                obj = row.Cells[this.colPaperWidth.Index].Value;
                // A cell counts only if its text parses as a number. Otherwise the PaperInfo keeps
                // its default, so an empty cell is not saved as typed.
                if (obj != null && float.TryParse(obj.ToString(), out width))
                {
                    pi.Width = width;
                }
                obj = row.Cells[this.colPaperHeight.Index].Value;
                if (obj != null && float.TryParse(obj.ToString(), out height))
                {
                    pi.Height = height;
                }
                obj = row.Cells[this.colPrinterName.Index].Value;
                if (obj != null)
                {
                    pi.Printer = obj.ToString();
                }
                list.Add(pi);
            }

            // 保存数据.
            PaperHelper.Instance.SavePaperList(list);
        }
        //------------------------------------------------------------------------------------
        /// <summary>
        /// 单击“增加按钮”.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            // AllowUserToAddRows is off, so this button is how rows are added; the new row is
            // selected and its paper name cell opened for editing.
            int index = this.dgvPrinterConfig.Rows.Add();
            DataGridViewRow row = this.dgvPrinterConfig.Rows[index];
            row.Selected = true;
            this.dgvPrinterConfig.CurrentCell = row.Cells[this.colPaperName.Index];
            this.dgvPrinterConfig.BeginEdit(true);
        }

        /// <summary>
        /// 单击“移除按钮”.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (this.dgvPrinterConfig.SelectedRows.Count > 0)
            {
                // Only the first entry of SelectedRows is removed, and the removal reaches
                // PaperHelper only when OK saves the grid.
                this.dgvPrinterConfig.Rows.Remove(this.dgvPrinterConfig.SelectedRows[0]);
            }
        }

        /// <summary>
        /// 当前单元格被点击.
        /// </summary>
        private void dgvPrinterConfig_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (this.dgvPrinterConfig.CurrentCell != null)
            {
                // Entering edit mode on a single click opens the cell's editor without a second
                // click.
                this.dgvPrinterConfig.BeginEdit(true);
            }
        }

        /// <summary>
        /// 数据网格中的单元格编辑结束.
        /// </summary>
        private void dgvPrinterConfig_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewRow row = this.dgvPrinterConfig.CurrentRow;
            // Only edits in column 0, the paper name column, trigger the autofill; width, height
            // and printer edits stay as typed.
            if (e.ColumnIndex != 0 || row == null)
            {
                return;
            }

            // 未选择纸张则返回.
            if (row.Cells[this.colPaperName.Index].Value == null)
            {
                return;
            }

            // 查找合适的值.
            string text = row.Cells[this.colPaperName.Index].Value.ToString();
            // After the loop, pi is the first preset whose Name equals the cell text, or null; for
            // example, A4纸张 finds the 210 by 297 preset, while a custom name leaves the row
            // untouched.
            PaperInfo pi = null;
            for (int i = 0; i < this.colPaperName.Items.Count; i++)
            {
                pi = this.colPaperName.Items[i] as PaperInfo;
                if (pi != null)
                {
                    if (pi.Name == text)
                    {
                        break;
                    }
                    else
                    {
                        pi = null;
                    }
                }
            }
            if (pi == null)
            {
                return;
            }

            // 更新长宽高打印机等信息.
            row.Cells[this.colPaperName.Index].Value = pi.Name;
            // The preset overwrites width, height and the printer cell with its own Printer value,
            // so a printer chosen earlier in this row is replaced.
            row.Cells[this.colPaperWidth.Index].Value = pi.Width;
            row.Cells[this.colPaperHeight.Index].Value = pi.Height;
            row.Cells[this.colPrinterName.Index].Value = pi.Printer;
        }

        //------------------------------------------------------------------------------------
        private void btnOK_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            // Basic settings are written before paper settings, and DialogResult is set to OK only
            // after both calls return, which closes a modally shown form.
            SaveBasicConfig();
            SavePaperConfig();
            this.DialogResult = DialogResult.OK;
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // Only sets the result; unsaved checkbox and grid changes are dropped when the form
            // closes.
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// 清理窗体资源
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is never assigned in this class, so the null check is what keeps this
            // call from running on it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region ○ Windows 窗体设计器生成的代码

        /// <summary>
        /// Designer component container; InitializeComponent does not assign it, so it stays null.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private TabControl tabControl1;
        private TabPage tpPaperSettings;
        private TabPage tpBasicSettings;
        private DataGridView dgvPrinterConfig;
        /// <summary>
        /// Paper name column; its Items hold the preset PaperInfo objects that CellEndEdit matches
        /// by Name.
        /// </summary>
        private CtrlsLib.ComboBoxColumn colPaperName;
        private DataGridViewTextBoxColumn colPaperWidth;
        private DataGridViewTextBoxColumn colPaperHeight;
        /// <summary>
        /// Printer column; its Items are the installed printer names added by
        /// InitInstallPrinterList.
        /// </summary>
        private CtrlsLib.ComboBoxColumn colPrinterName;
        private CtrlsLib.FlatButton btnAdd;
        private CtrlsLib.FlatButton btnDelete;
        private CheckBox chkStartPageDock;
        private CheckBox chkSpecialCharStrip;
        private CheckBox chkSmartInputTip;
        private Label label1;
        private CtrlsLib.FlatButton btnElementTagColor;
        private Label label2;
        private ComboBox cboSkinFile;
        private CtrlsLib.BaseButton btnOK;
        private CtrlsLib.BaseButton btnClose;
        private CheckBox chkCombinCreateEnabled;

        /// <summary>
        /// 方法“InitializeComponent”的内容由代码编辑器修改。
        /// 请不要使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tpBasicSettings = new System.Windows.Forms.TabPage();
            this.chkCombinCreateEnabled = new System.Windows.Forms.CheckBox();
            this.chkStartPageDock = new System.Windows.Forms.CheckBox();
            this.chkSpecialCharStrip = new System.Windows.Forms.CheckBox();
            this.chkSmartInputTip = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnElementTagColor = new JalleRix.CtrlsLib.FlatButton();
            this.label2 = new System.Windows.Forms.Label();
            this.cboSkinFile = new System.Windows.Forms.ComboBox();
            this.tpPaperSettings = new System.Windows.Forms.TabPage();
            this.dgvPrinterConfig = new System.Windows.Forms.DataGridView();
            this.colPaperName = new JalleRix.CtrlsLib.ComboBoxColumn();
            this.colPaperWidth = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPaperHeight = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPrinterName = new JalleRix.CtrlsLib.ComboBoxColumn();
            this.btnDelete = new JalleRix.CtrlsLib.FlatButton();
            this.btnAdd = new JalleRix.CtrlsLib.FlatButton();
            this.btnOK = new JalleRix.CtrlsLib.BaseButton();
            this.btnClose = new JalleRix.CtrlsLib.BaseButton();
            this.tabControl1.SuspendLayout();
            this.tpBasicSettings.SuspendLayout();
            this.tpPaperSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvPrinterConfig)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tpBasicSettings);
            this.tabControl1.Controls.Add(this.tpPaperSettings);
            this.tabControl1.Location = new System.Drawing.Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(472, 290);
            this.tabControl1.TabIndex = 0;
            // 
            // tpBasicSettings
            // 
            this.tpBasicSettings.Controls.Add(this.chkCombinCreateEnabled);
            this.tpBasicSettings.Controls.Add(this.chkStartPageDock);
            this.tpBasicSettings.Controls.Add(this.chkSpecialCharStrip);
            this.tpBasicSettings.Controls.Add(this.chkSmartInputTip);
            this.tpBasicSettings.Controls.Add(this.label1);
            this.tpBasicSettings.Controls.Add(this.btnElementTagColor);
            this.tpBasicSettings.Controls.Add(this.label2);
            this.tpBasicSettings.Controls.Add(this.cboSkinFile);
            this.tpBasicSettings.Location = new System.Drawing.Point(4, 21);
            this.tpBasicSettings.Name = "tpBasicSettings";
            this.tpBasicSettings.Size = new System.Drawing.Size(464, 265);
            this.tpBasicSettings.TabIndex = 0;
            this.tpBasicSettings.Text = "基本设置";
            this.tpBasicSettings.UseVisualStyleBackColor = true;
            // 
            // chkCombinCreateEnabled
            // 
            this.chkCombinCreateEnabled.AutoSize = true;
            this.chkCombinCreateEnabled.Location = new System.Drawing.Point(18, 153);
            this.chkCombinCreateEnabled.Name = "chkCombinCreateEnabled";
            this.chkCombinCreateEnabled.Size = new System.Drawing.Size(306, 16);
            this.chkCombinCreateEnabled.TabIndex = 7;
            this.chkCombinCreateEnabled.Text = "使用合并方式书写病程记录 (系统默认是分开书写的)";
            this.chkCombinCreateEnabled.UseVisualStyleBackColor = true;
            // 
            // chkStartPageDock
            // 
            this.chkStartPageDock.AutoSize = true;
            this.chkStartPageDock.Location = new System.Drawing.Point(18, 16);
            this.chkStartPageDock.Name = "chkStartPageDock";
            this.chkStartPageDock.Size = new System.Drawing.Size(228, 16);
            this.chkStartPageDock.TabIndex = 0;
            this.chkStartPageDock.Text = "新建或打开病历窗口停靠在主窗口边缘";
            this.chkStartPageDock.UseVisualStyleBackColor = true;
            // 
            // chkSpecialCharStrip
            // 
            this.chkSpecialCharStrip.AutoSize = true;
            this.chkSpecialCharStrip.Location = new System.Drawing.Point(18, 42);
            this.chkSpecialCharStrip.Name = "chkSpecialCharStrip";
            this.chkSpecialCharStrip.Size = new System.Drawing.Size(168, 16);
            this.chkSpecialCharStrip.TabIndex = 1;
            this.chkSpecialCharStrip.Text = "主窗口显示特殊字符工具栏";
            this.chkSpecialCharStrip.UseVisualStyleBackColor = true;
            // 
            // chkSmartInputTip
            // 
            this.chkSmartInputTip.AutoSize = true;
            this.chkSmartInputTip.Location = new System.Drawing.Point(18, 69);
            this.chkSmartInputTip.Name = "chkSmartInputTip";
            this.chkSmartInputTip.Size = new System.Drawing.Size(276, 16);
            this.chkSmartInputTip.TabIndex = 2;
            this.chkSmartInputTip.Text = "启用智能辅助录入提示子系统中的系统自带词库";
            this.chkSmartInputTip.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 99);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(161, 12);
            this.label1.TabIndex = 3;
            this.label1.Text = "病历中结构化元素标记颜色：";
            // 
            // btnElementTagColor
            // 
            this.btnElementTagColor.Location = new System.Drawing.Point(180, 96);
            this.btnElementTagColor.Name = "btnElementTagColor";
            this.btnElementTagColor.Size = new System.Drawing.Size(66, 18);
            this.btnElementTagColor.TabIndex = 4;
            this.btnElementTagColor.Text = "请选择";
            this.btnElementTagColor.ToolTipText = "点击此按钮选择颜色";
            this.btnElementTagColor.Click += new System.EventHandler(this.btnElementTagColor_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 126);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(89, 12);
            this.label2.TabIndex = 5;
            this.label2.Text = "系统皮肤方案：";
            // 
            // cboSkinFile
            // 
            this.cboSkinFile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboSkinFile.FormattingEnabled = true;
            this.cboSkinFile.Location = new System.Drawing.Point(111, 122);
            this.cboSkinFile.Name = "cboSkinFile";
            this.cboSkinFile.Size = new System.Drawing.Size(135, 20);
            this.cboSkinFile.TabIndex = 6;
            // 
            // tpPaperSettings
            // 
            this.tpPaperSettings.Controls.Add(this.dgvPrinterConfig);
            this.tpPaperSettings.Controls.Add(this.btnDelete);
            this.tpPaperSettings.Controls.Add(this.btnAdd);
            this.tpPaperSettings.Location = new System.Drawing.Point(4, 21);
            this.tpPaperSettings.Name = "tpPaperSettings";
            this.tpPaperSettings.Padding = new System.Windows.Forms.Padding(3);
            this.tpPaperSettings.Size = new System.Drawing.Size(464, 265);
            this.tpPaperSettings.TabIndex = 1;
            this.tpPaperSettings.Text = "病历纸张";
            this.tpPaperSettings.UseVisualStyleBackColor = true;
            // 
            // dgvPrinterConfig
            // 
            this.dgvPrinterConfig.AllowUserToAddRows = false;
            this.dgvPrinterConfig.AllowUserToDeleteRows = false;
            this.dgvPrinterConfig.AllowUserToResizeRows = false;
            this.dgvPrinterConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvPrinterConfig.BackgroundColor = System.Drawing.Color.White;
            this.dgvPrinterConfig.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dgvPrinterConfig.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvPrinterConfig.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colPaperName,
            this.colPaperWidth,
            this.colPaperHeight,
            this.colPrinterName});
            this.dgvPrinterConfig.Location = new System.Drawing.Point(6, 6);
            this.dgvPrinterConfig.Name = "dgvPrinterConfig";
            this.dgvPrinterConfig.RowHeadersVisible = false;
            this.dgvPrinterConfig.RowTemplate.Height = 23;
            this.dgvPrinterConfig.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvPrinterConfig.Size = new System.Drawing.Size(425, 253);
            this.dgvPrinterConfig.TabIndex = 0;
            this.dgvPrinterConfig.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvPrinterConfig_CellClick);
            // 
            // colPaperName
            // 
            this.colPaperName.DisplayStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.colPaperName.FillWeight = 60F;
            this.colPaperName.HeaderText = "纸张";
            this.colPaperName.Name = "colPaperName";
            this.colPaperName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colPaperName.Width = 60;
            // 
            // colPaperWidth
            // 
            this.colPaperWidth.FillWeight = 80F;
            this.colPaperWidth.HeaderText = "宽度(mm)";
            this.colPaperWidth.Name = "colPaperWidth";
            this.colPaperWidth.Width = 80;
            // 
            // colPaperHeight
            // 
            this.colPaperHeight.FillWeight = 80F;
            this.colPaperHeight.HeaderText = "高度(mm)";
            this.colPaperHeight.Name = "colPaperHeight";
            this.colPaperHeight.Width = 80;
            // 
            // colPrinterName
            // 
            this.colPrinterName.DisplayStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.colPrinterName.FillWeight = 180F;
            this.colPrinterName.HeaderText = "打印该纸张的打印机";
            this.colPrinterName.Name = "colPrinterName";
            this.colPrinterName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colPrinterName.Width = 180;
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDelete.Location = new System.Drawing.Point(437, 59);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(21, 23);
            this.btnDelete.TabIndex = 2;
            this.btnDelete.ToolTipText = "移除选中的纸张";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAdd.Location = new System.Drawing.Point(437, 30);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(21, 23);
            this.btnAdd.TabIndex = 1;
            this.btnAdd.ToolTipText = "增加纸张类型";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(280, 309);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(88, 28);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "确定(&O)";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(394, 309);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(88, 28);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "取消(&C)";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // SystemConfigForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(496, 343);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SystemConfigForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "系统设置";
            this.tabControl1.ResumeLayout(false);
            this.tpBasicSettings.ResumeLayout(false);
            this.tpBasicSettings.PerformLayout();
            this.tpPaperSettings.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvPrinterConfig)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
