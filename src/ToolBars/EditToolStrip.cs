/*
 * Implements a formatting toolbar that reads and writes the font, style, alignment, line spacing,
 * script and colour of the active document's selection. Work flows two ways. User actions on the
 * items call setter methods on MedDocCtrl.ActiveDocument.MedEditor. The base class's notification
 * overrides push editor state back into the items' Enabled and Checked flags. UpdateButtonState
 * disables every item and re-enables them only for an active document whose state is neither
 * Reject nor Sealed. The m_bTextStyleUpdating flag, shared by OnTextStyleChanged and the combo
 * SelectedIndexChanged handlers, keeps style shown from the selection from being sent back as a
 * new font.
 */
#region 引用

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using JalleRix.MedDoc.Menus;
using JalleRix.MedDoc.Document;
using JalleRix.PadWrapper;
using JalleRix.DataLayer;
using JalleRix.Common;
using JalleRix.MedDoc.Properties;

#endregion

namespace JalleRix.MedDoc.ToolBars
{
    /// <summary>
    /// 编辑工具条
    /// </summary>
    internal sealed class EditToolStrip : MdsToolStrip
    {       
        #region 字段

        /// <summary>
        /// Re-entrancy guard, true only while OnTextStyleChanged copies the selection's style into
        /// the combo boxes; the SelectedIndexChanged handlers return early while it is set, so
        /// showing the current font does not reapply it to the editor.
        /// </summary>
        private bool m_bTextStyleUpdating;
        private ToolStripComboBox toolcboFontName;
        private ToolStripComboBox toolcboFontSize;
        private ToolStripButton toolbtnFontColor;
        private ToolStripButton toolbtnFontColorRed;
        private ToolStripButton toolbtnFontColorBlack;
        private ToolStripButton toolbtnFontColorWhite;
        private ToolStripButton toolbtnBold;
        private ToolStripButton toolbtnItalic;
        private ToolStripButton toolbtnUnderline;
        private ToolStripButton toolbtnFormatBrush;
        private ToolStripButton toolbtnAlignLeft;
        private ToolStripButton toolbtnAlignCenter;
        private ToolStripButton toolbtnAlignRight;
        private ToolStripButton toolbtnDefaultFontName;
        private ToolStripButton toolbtnDefaultFontSize;
        private ToolStripButton toolbtnNoscript;
        private ToolStripButton toolbtnSuperscript;
        private ToolStripButton toolbtnSubscript;
        private ToolStripDropDownButton toolbtnLineSpace;
        /// <summary>
        /// The four line-spacing entries live in the drop-down of toolbtnLineSpace, not directly on
        /// the strip, and each passes its own fixed percentage to SetLineSpace.
        /// </summary>
        private MdsMenuItem toolmnuLineSpace1;
        private MdsMenuItem toolmnuLineSpace15;
        private MdsMenuItem toolmnuLineSpace175;
        private MdsMenuItem toolmnuLineSpace2;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripSeparator toolStripSeparator5;

        #endregion

        #region 构造函数

        /// <summary>
        /// Runs UpdateButtonState right after the items are built, so the strip's first Enabled and
        /// Checked values come from the current document control rather than from the items'
        /// defaults; with no editable active document every item is left disabled.
        /// </summary>
        public EditToolStrip()
        {
            //初始化组件
            InitializeComponent();

            //更新按钮状态
            this.UpdateButtonState();

            //设置文本框属性
            toolcboFontName.MaxLength = 20;
            // Four characters is enough for a typed size with one decimal point, such as "10.5";
            // the key filter below allows only digits, one dot and backspace into this box.
            toolcboFontSize.MaxLength = 4;
            // Both drop-downs show up to 24 entries before scrolling; their item lists are filled
            // lazily by the DropDown handlers, not here.
            toolcboFontName.MaxDropDownItems = 24;
            toolcboFontSize.MaxDropDownItems = 24;
        }

        #endregion 

        #region 组件初始化

        /// <summary>
        /// Builds every item, adds them to the strip in the order given to Items.AddRange, which is
        /// the on-screen order with separators between groups, and wires the handlers. The combo
        /// boxes get three hooks: DropDown for lazy list loading, SelectedIndexChanged for picks
        /// from the list and KeyPress for typed values confirmed with Enter. The format brush
        /// listens to MouseDown instead of Click, because its handler passes the MouseEventArgs to
        /// ClickChecker.TestClickTimes to tell single from repeated clicks.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolcboFontName = new ToolStripComboBox();
            this.toolcboFontSize = new ToolStripComboBox();
            this.toolbtnFontColor = new ToolStripButton();
            this.toolbtnFontColorRed = new ToolStripButton();
            this.toolbtnFontColorBlack = new ToolStripButton();
            this.toolbtnFontColorWhite = new ToolStripButton();
            this.toolbtnAlignLeft = new ToolStripButton();
            this.toolbtnAlignCenter = new ToolStripButton();
            this.toolbtnAlignRight = new ToolStripButton();
            this.toolbtnBold = new ToolStripButton();
            this.toolbtnItalic = new ToolStripButton();
            this.toolbtnUnderline = new ToolStripButton();
            this.toolbtnDefaultFontName = new ToolStripButton();
            this.toolbtnDefaultFontSize = new ToolStripButton();
            this.toolbtnNoscript = new ToolStripButton();
            this.toolbtnSuperscript = new ToolStripButton();
            this.toolbtnSubscript = new ToolStripButton();
            this.toolbtnFormatBrush = new ToolStripButton();
            this.toolbtnLineSpace = new ToolStripDropDownButton();
            this.toolmnuLineSpace1 = new MdsMenuItem();
            this.toolmnuLineSpace15 = new MdsMenuItem();
            this.toolmnuLineSpace175 = new MdsMenuItem();
            this.toolmnuLineSpace2 = new MdsMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.toolStripSeparator4 = new ToolStripSeparator();
            this.toolStripSeparator5 = new ToolStripSeparator();

            this.Items.AddRange(new ToolStripItem[] {
                this.toolcboFontName,
                this.toolcboFontSize,
                this.toolStripSeparator1,
                this.toolbtnDefaultFontName,
                this.toolbtnDefaultFontSize,
                this.toolbtnFormatBrush,
                this.toolStripSeparator2,
                this.toolbtnBold,
                this.toolbtnItalic,
                this.toolbtnUnderline,
                this.toolStripSeparator3,
                this.toolbtnAlignLeft,
                this.toolbtnAlignCenter,
                this.toolbtnAlignRight,
                this.toolbtnLineSpace,
                this.toolStripSeparator4,
                this.toolbtnNoscript,
                this.toolbtnSuperscript,
                this.toolbtnSubscript,
                this.toolStripSeparator5,
                this.toolbtnFontColor,
                this.toolbtnFontColorRed,
                this.toolbtnFontColorBlack,
                this.toolbtnFontColorWhite});

            // toolcboFontName
            this.toolcboFontName.AutoSize = false;
            this.toolcboFontName.Name = "toolcboFontName";
            this.toolcboFontName.Size = new Size(140, 22);
            this.toolcboFontName.DropDown += new EventHandler(this.toolcboFontName_DropDown);
            this.toolcboFontName.SelectedIndexChanged += new EventHandler(this.toolcboFontName_SelectedIndexChanged);
            this.toolcboFontName.KeyPress += new KeyPressEventHandler(this.toolcboFontName_KeyPress);

            // toolcboFontSize
            this.toolcboFontSize.AutoSize = false;
            this.toolcboFontSize.Name = "toolcboFontSize";
            this.toolcboFontSize.Size = new Size(56, 22);
            this.toolcboFontSize.DropDown += new EventHandler(this.toolcboFontSize_DropDown);
            this.toolcboFontSize.SelectedIndexChanged += new EventHandler(this.toolcboFontSize_SelectedIndexChanged);
            this.toolcboFontSize.KeyPress += new KeyPressEventHandler(this.toolcboFontSize_KeyPress);

            // toolbtnDefaultFontName
            this.toolbtnDefaultFontName.AutoSize = false;
            this.toolbtnDefaultFontName.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolbtnDefaultFontName.Image = Resources.DefaultFontName;
            this.toolbtnDefaultFontName.ImageTransparentColor = Color.Magenta;
            this.toolbtnDefaultFontName.Name = "toolbtnDefaultFontName";
            this.toolbtnDefaultFontName.Size = new Size(25, 25);
            this.toolbtnDefaultFontName.Text = string.Empty;
            this.toolbtnDefaultFontName.Click += new EventHandler(this.toolbtnDefaultFontName_Click);

            // toolbtnDefaultFontSize
            this.toolbtnDefaultFontSize.AutoSize = false;
            this.toolbtnDefaultFontSize.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolbtnDefaultFontSize.Image = Resources.DefaultFontSize;
            this.toolbtnDefaultFontSize.ImageTransparentColor = Color.Magenta;
            this.toolbtnDefaultFontSize.Name = "toolbtnShrinkFont";
            this.toolbtnDefaultFontSize.Size = new Size(25, 25);
            this.toolbtnDefaultFontSize.Text = string.Empty;
            this.toolbtnDefaultFontSize.Click += new EventHandler(this.toolbtnDefaultFontSize_Click);

            // toolbtnFormatBrush
            this.toolbtnFormatBrush.AutoSize = false;
            this.toolbtnFormatBrush.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolbtnFormatBrush.Image = Resources.FormatBrush;
            this.toolbtnFormatBrush.ImageTransparentColor = Color.Magenta;
            this.toolbtnFormatBrush.Name = "toolbtnFormatBrush";
            this.toolbtnFormatBrush.Size = new Size(25, 25);
            this.toolbtnFormatBrush.Text = "格式刷";
            this.toolbtnFormatBrush.MouseDown += new MouseEventHandler(this.toolbtnFormatBrush_MouseDown);

            // toolbtnBold
            this.toolbtnBold.AutoSize = false;
            this.toolbtnBold.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolbtnBold.Image = Resources.Bold;
            this.toolbtnBold.ImageTransparentColor = Color.Magenta;
            this.toolbtnBold.Name = "toolbtnBold";
            this.toolbtnBold.Size = new Size(25, 25);
            this.toolbtnBold.Text = "粗体";
            this.toolbtnBold.Click += new EventHandler(this.toolbtnBold_Click);

            // toolbtnItalic
            this.toolbtnItalic.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolbtnItalic.Image = Resources.Italic;
            this.toolbtnItalic.ImageTransparentColor = Color.Magenta;
            this.toolbtnItalic.Name = "toolbtnItalic";
            this.toolbtnItalic.Size = new Size(25, 25);
            this.toolbtnItalic.Text = "斜体";
            this.toolbtnItalic.Click += new EventHandler(this.toolbtnItalic_Click);

            // toolbtnUnderline
            this.toolbtnUnderline.AutoSize = false;
            this.toolbtnUnderline.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolbtnUnderline.Image = Resources.Underline;
            this.toolbtnUnderline.ImageTransparentColor = Color.Magenta;
            this.toolbtnUnderline.Name = "toolbtnUnderline";
            this.toolbtnUnderline.Size = new Size(25, 25);
            this.toolbtnUnderline.Text = "下划线";
            this.toolbtnUnderline.Click += new EventHandler(this.toolbtnUnderline_Click);

            // toolbtnAlignLeft
            this.toolbtnAlignLeft.AutoSize = false;
            this.toolbtnAlignLeft.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolbtnAlignLeft.Image = Resources.JustifyAlign;
            this.toolbtnAlignLeft.ImageTransparentColor = Color.Magenta;
            this.toolbtnAlignLeft.Name = "toolbtnAlignLeft";
            this.toolbtnAlignLeft.Size = new Size(25, 25);
            this.toolbtnAlignLeft.Text = "两端对齐";
            this.toolbtnAlignLeft.Click += new EventHandler(this.toolbtnAlignLeft_Click);

            // toolbtnAlignCenter
            this.toolbtnAlignCenter.AutoSize = false;
            this.toolbtnAlignCenter.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolbtnAlignCenter.Image = Resources.MiddleAlign;
            this.toolbtnAlignCenter.ImageTransparentColor = Color.Magenta;
            this.toolbtnAlignCenter.Name = "toolbtnAlignCenter";
            this.toolbtnAlignCenter.Size = new Size(25, 25);
            this.toolbtnAlignCenter.Text = "居中";
            this.toolbtnAlignCenter.Click += new EventHandler(this.toolbtnAlignCenter_Click);

            // toolbtnAlignRight
            this.toolbtnAlignRight.AutoSize = false;
            this.toolbtnAlignRight.AccessibleRole = AccessibleRole.None;
            this.toolbtnAlignRight.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolbtnAlignRight.Image = Resources.RightAlign;
            this.toolbtnAlignRight.ImageTransparentColor = Color.Magenta;
            this.toolbtnAlignRight.Name = "toolbtnAlignRight";
            this.toolbtnAlignRight.Size = new Size(25, 25);
            this.toolbtnAlignRight.Text = "右对齐";
            this.toolbtnAlignRight.Click += new EventHandler(this.toolbtnAlignRight_Click);

            // toolmnuLineSpace1
            this.toolmnuLineSpace1.Name = "toolmnuLineSpace1";
            this.toolmnuLineSpace1.Text = "单倍行距";
            this.toolmnuLineSpace1.Click += new EventHandler(this.toolmnuLineSpace1_Click);

            // toolmnuLineSpace15
            this.toolmnuLineSpace15.Name = "toolmnuLineSpace15";
            this.toolmnuLineSpace15.Text = "1.5倍行距";
            this.toolmnuLineSpace15.Click += new EventHandler(this.toolmnuLineSpace15_Click);

            // toolmnuLineSpace175
            this.toolmnuLineSpace175.Name = "toolmnuLineSpace175";
            this.toolmnuLineSpace175.Text = "1.75倍行距";
            this.toolmnuLineSpace175.Click += new EventHandler(this.toolmnuLineSpace175_Click);

            // toolmnuLineSpace2
            this.toolmnuLineSpace2.Name = "toolmnuLineSpace2";
            this.toolmnuLineSpace2.Text = "两倍行距";
            this.toolmnuLineSpace2.Click += new EventHandler(this.toolmnuLineSpace2_Click);

            // toolbtnLineSpace
            this.toolbtnLineSpace.AutoSize = false;
            this.toolbtnLineSpace.AccessibleRole = AccessibleRole.None;
            this.toolbtnLineSpace.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolbtnLineSpace.Image = Resources.Paragraph;
            this.toolbtnLineSpace.ImageTransparentColor = Color.Magenta;
            this.toolbtnLineSpace.Name = "toolbtnLineSpace";
            this.toolbtnLineSpace.Size = new Size(36, 25);
            this.toolbtnLineSpace.Text = "段落行距";
            this.toolbtnLineSpace.DropDownItems.AddRange(new ToolStripItem[] {
                this.toolmnuLineSpace1,
                this.toolmnuLineSpace15,
                this.toolmnuLineSpace175,
                this.toolmnuLineSpace2});

            // toolbtnNoscript
            this.toolbtnNoscript.AutoSize = false;
            this.toolbtnNoscript.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolbtnNoscript.Image = Resources.Noscript;
            this.toolbtnNoscript.ImageTransparentColor = Color.Magenta;
            this.toolbtnNoscript.Name = "toolbtnNoscript";
            this.toolbtnNoscript.Size = new Size(25, 25);
            this.toolbtnNoscript.Text = "无脚标";
            this.toolbtnNoscript.Click += new EventHandler(this.toolbtnNoscript_Click);

            // toolbtnSuperscript
            this.toolbtnSuperscript.AutoSize = false;
            this.toolbtnSuperscript.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolbtnSuperscript.Image = Resources.Superscript;
            this.toolbtnSuperscript.ImageTransparentColor = Color.Magenta;
            this.toolbtnSuperscript.Name = "toolbtnSuperscript";
            this.toolbtnSuperscript.Size = new Size(25, 25);
            this.toolbtnSuperscript.Text = "上标";
            this.toolbtnSuperscript.Click += new EventHandler(this.toolbtnSuperscript_Click);

            // toolbtnSubscript
            this.toolbtnSubscript.AutoSize = false;
            this.toolbtnSubscript.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolbtnSubscript.Image = Resources.Subscript;
            this.toolbtnSubscript.ImageTransparentColor = Color.Magenta;
            this.toolbtnSubscript.Name = "toolbtnSubscript";
            this.toolbtnSubscript.Size = new Size(25, 25);
            this.toolbtnSubscript.Text = "下标";
            this.toolbtnSubscript.Click += new EventHandler(this.toolbtnSubscript_Click);

            // toolbtnFontColor
            this.toolbtnFontColor.AutoSize = false;
            this.toolbtnFontColor.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolbtnFontColor.Image = Resources.TextColor;
            this.toolbtnFontColor.ImageTransparentColor = Color.Magenta;
            this.toolbtnFontColor.Name = "toolbtnFontColor";
            this.toolbtnFontColor.Size = new Size(25, 25);
            this.toolbtnFontColor.Text = "文本颜色";
            this.toolbtnFontColor.Click += new EventHandler(this.toolbtnFontColor_Click);

            // toolbtnFontColorRed
            this.toolbtnFontColorRed.AutoSize = false;
            this.toolbtnFontColorRed.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolbtnFontColorRed.Image = Resources.TextColorRed;
            this.toolbtnFontColorRed.ImageTransparentColor = Color.Magenta;
            this.toolbtnFontColorRed.Name = "toolbtnFontColorRed";
            this.toolbtnFontColorRed.Size = new Size(25, 25);
            this.toolbtnFontColorRed.Text = "刷为红色";
            this.toolbtnFontColorRed.ToolTipText = "将选中文本刷为红色";
            this.toolbtnFontColorRed.Click += new EventHandler(this.toolbtnFontColorRed_Click);

            // toolbtnFontColorBlack
            this.toolbtnFontColorBlack.AutoSize = false;
            this.toolbtnFontColorBlack.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolbtnFontColorBlack.Image = Resources.TextColorBlack;
            this.toolbtnFontColorBlack.ImageTransparentColor = Color.Magenta;
            this.toolbtnFontColorBlack.Name = "toolbtnFontColorBlack";
            this.toolbtnFontColorBlack.Size = new Size(25, 25);
            this.toolbtnFontColorBlack.Text = "刷为黑色";
            this.toolbtnFontColorBlack.ToolTipText = "将选中文本刷为黑色";
            this.toolbtnFontColorBlack.Click += new EventHandler(this.toolbtnFontColorBlack_Click);

            // toolbtnFontColorWhite
            this.toolbtnFontColorWhite.AutoSize = false;
            this.toolbtnFontColorWhite.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolbtnFontColorWhite.Image = Resources.TextColorWhite;
            this.toolbtnFontColorWhite.ImageTransparentColor = Color.Magenta;
            this.toolbtnFontColorWhite.Name = "toolbtnFontColorWhite";
            this.toolbtnFontColorWhite.Size = new Size(25, 25);
            this.toolbtnFontColorWhite.Text = "刷为白色";
            this.toolbtnFontColorWhite.ToolTipText = "将选中文本刷为白色";
            this.toolbtnFontColorWhite.Click += new EventHandler(this.toolbtnFontColorWhite_Click);
        }

        #endregion

        #region 重绘

        protected override void UpdateButtonState()
        {
           // Every item is first forced to disabled; each write is guarded by a check of the
           // current value, so items already in the target state are not touched.
           if (toolcboFontName.Enabled)
            {
                toolcboFontName.Enabled = false;
            }
           if (toolcboFontSize.Enabled)
            {
                toolcboFontSize.Enabled = false;
            }
           if (toolbtnFontColor.Enabled)
           {
               toolbtnFontColor.Enabled = false;
           }
           if (toolbtnFontColorRed.Enabled)
           {
               toolbtnFontColorRed.Enabled = false;
           }
           if (toolbtnFontColorBlack.Enabled)
           {
               toolbtnFontColorBlack.Enabled = false;
           }
           if (toolbtnFontColorWhite.Enabled)
           {
               toolbtnFontColorWhite.Enabled = false;
           }
           if (toolbtnDefaultFontName.Enabled)
            {
                toolbtnDefaultFontName.Enabled = false;
            }
           if (toolbtnDefaultFontSize.Enabled)
            {
                toolbtnDefaultFontSize.Enabled = false;
            }
            if (toolbtnFormatBrush.Enabled)
            {
                this.toolbtnFormatBrush.Enabled = false;
            }
            // Unchecking the brush here means that when no editable document exists, the brush is
            // not shown as active; it is rechecked further down only if the editor's brush is
            // really in use.
            if (toolbtnFormatBrush.Checked)
            {
                this.toolbtnFormatBrush.Checked = false;
            }
            if (toolbtnBold.Enabled)
            {
                this.toolbtnBold.Enabled = false;
            }
            if (toolbtnItalic.Enabled)
            {
                this.toolbtnItalic.Enabled = false;
            }
            if (toolbtnUnderline.Enabled)
            {
                this.toolbtnUnderline.Enabled = false;
            }
            if (toolbtnAlignLeft.Enabled)
            {
                this.toolbtnAlignLeft.Enabled = false;
            }
            if (toolbtnAlignCenter.Enabled)
            {
                this.toolbtnAlignCenter.Enabled = false;
            }
            if (toolbtnAlignRight.Enabled)
            {
                this.toolbtnAlignRight.Enabled = false;
            }
            if (toolbtnNoscript.Enabled)
            {
                this.toolbtnNoscript.Enabled = false;
            }
            if (toolbtnSuperscript.Enabled)
            {
                this.toolbtnSuperscript.Enabled = false;
            }
            if (toolbtnSubscript.Enabled)
            {
                this.toolbtnSubscript.Enabled = false;
            }
            if (toolbtnLineSpace.Enabled)
            {
                toolbtnLineSpace.Enabled = false;
            }

            // Each early return below leaves the whole strip disabled: no document control, a
            // disposed one, no active document form, no document in it, or a document in Reject or
            // Sealed state.
            if (this.MedDocCtrl == null || 
                this.MedDocCtrl.IsDisposed )
            {
                return;
            }
            IDocumentForm activeForm = this.MedDocCtrl.ActiveDocument;
            if (activeForm == null || 
                activeForm.Document == null)
            {
                return; 
            }
            // Documents in Reject or Sealed state are treated as read-only for formatting, so none
            // of the items is enabled for them; the format brush MouseDown handler repeats the
            // same two checks.
            if (activeForm.Document.DocState == DocumentState.Reject ||
                activeForm.Document.DocState == DocumentState.Sealed)
            {
                return; 
            }
            // Past the guards, all items are enabled together; there is no per-item rule, so every
            // formatting action is available for any editable document.
            this.toolbtnFormatBrush.Enabled = true;
            this.toolcboFontName.Enabled = true;
            this.toolcboFontSize.Enabled = true;
            this.toolbtnDefaultFontName.Enabled = true;
            this.toolbtnDefaultFontSize.Enabled = true;
            this.toolbtnBold.Enabled = true;
            this.toolbtnItalic.Enabled = true;
            this.toolbtnUnderline.Enabled = true;
            this.toolbtnAlignLeft.Enabled = true;
            this.toolbtnAlignCenter.Enabled = true;
            this.toolbtnAlignRight.Enabled = true;
            this.toolbtnLineSpace.Enabled = true;
            this.toolbtnNoscript.Enabled = true;
            this.toolbtnSuperscript.Enabled = true;
            this.toolbtnSubscript.Enabled = true;
            this.toolbtnFontColor.Enabled = true;
            this.toolbtnFontColorRed.Enabled = true;
            this.toolbtnFontColorBlack.Enabled = true;
            this.toolbtnFontColorWhite.Enabled = true;
            // The brush button's checked state is taken from the editor's FormatBrush.Behavior, so
            // switching back to a document whose brush is still in DesignUsing or OneStep mode
            // shows the button pressed again.
            if (activeForm.MedEditor.FormatBrush.Behavior != FormatBrushBehavior.None)
            {
                this.toolbtnFormatBrush.Checked = true;
            }
            // The default-font button's Text is built only while it is still empty, so it is
            // filled on the first pass that reaches this point and keeps that font name
            // afterwards; the button displays only its image, so this text serves as its label and
            // tooltip.
            if (toolbtnDefaultFontName.Text == string.Empty)
            {
                string defaultFontName = SystemParam.Instance.SystemOption.DefaultFontName;
                this.toolbtnDefaultFontName.Text = string.Concat("设置为默认字体", "(", defaultFontName, ")");
            }
            // The default size is stored as a float, and FontHelper.GetFontSize turns it into the
            // same display string used in the size combo before it is wrapped into the button
            // text.
            if (toolbtnDefaultFontSize.Text == string.Empty)
            {
                float defaultFontSize = SystemParam.Instance.SystemOption.DefaultFontSize;
                string size = FontHelper.Instance.GetFontSize(defaultFontSize);
                this.toolbtnDefaultFontSize.Text = string.Concat("设置为默认字号", "(", size, ")");
            }
        }
      
      	/// <summary>
      	/// The three overrides below (document state, system info, active document) each let the
      	/// base class handle the event first and then recompute every item's state, because any of
      	/// these changes can switch the document between editable and read-only.
      	/// </summary>
      	protected override void OnDocumentStateChanged(EventArgs e)
        {
            base.OnDocumentStateChanged(e);
            this.UpdateButtonState();
        }

        protected override void OnSysInfoChanged(EventArgs e)
        {
            base.OnSysInfoChanged(e);
            this.UpdateButtonState();
        }

        protected override void OnActiveDocumentChanged(EventArgs e)
        {
            base.OnActiveDocumentChanged(e);
            this.UpdateButtonState();
        }

        /// <summary>
        /// Mirrors the caret paragraph's alignment into the three alignment buttons so that at most
        /// one is checked. An Empty argument or a null style leaves the buttons unchanged.
        /// </summary>
        protected override void OnParagraphStyleChanged(ParagraphStyleEventArgs e)
        {
            if (e == ParagraphStyleEventArgs.Empty)
            {
                return;
            }
            if (e.ParagraphStyle == null)
            {
                return; 
            }
            // Left, Center and Right each check exactly their own button. Any other AlignStyle
            // value falls to the default branch and unchecks all three.
            switch (e.ParagraphStyle.AlignStyle)
            {
                case AlignStyle.Center:
                    this.toolbtnAlignCenter.Checked = true;
                    this.toolbtnAlignLeft.Checked = false;
                    this.toolbtnAlignRight.Checked = false;
                    break;
                case AlignStyle.Right:
                    this.toolbtnAlignCenter.Checked = false;
                    this.toolbtnAlignLeft.Checked = false;
                    this.toolbtnAlignRight.Checked = true;
                    break;
                case AlignStyle.Left:
                    this.toolbtnAlignLeft.Checked = true;
                    this.toolbtnAlignRight.Checked = false;
                    this.toolbtnAlignCenter.Checked = false;
                    break;
                default:
                    this.toolbtnAlignLeft.Checked = false;
                    this.toolbtnAlignRight.Checked = false;
                    this.toolbtnAlignCenter.Checked = false;
                    break;
            }
        }

        /// <summary>
        /// Copies the selection's text style into the font boxes and the bold, italic, underline
        /// and script buttons. It returns without change for TextStyleEventArgs.Empty or if it is
        /// already running.
        /// </summary>
        protected override void OnTextStyleChanged(TextStyleEventArgs e)
        {
            if (e == TextStyleEventArgs.Empty)
            {
                return;
            }
            if (m_bTextStyleUpdating)
            {
                return;
            }
            //在函数内部可能触发SelectedIndexChanged事件
            m_bTextStyleUpdating = true;
            // Setting Text may select a matching list entry and raise SelectedIndexChanged; with
            // m_bTextStyleUpdating already true, those handlers return without calling
            // SetTextFont.
            this.toolcboFontName.Text = e.TextStyle.FontName;
            // The numeric FontSize is converted with FontHelper.GetFontSize so the box shows the
            // same text form as the entries loaded into the size list.
            this.toolcboFontSize.Text = FontHelper.Instance.GetFontSize(e.TextStyle.FontSize);
            if (e.TextStyle.Blod)
            {
                this.toolbtnBold.Checked = true; 
            }
            else
            {
                this.toolbtnBold.Checked = false; 
            }
            if (e.TextStyle.Italic)
            {
                this.toolbtnItalic.Checked= true; 
            }
            else
            {
                this.toolbtnItalic.Checked = false; 
            }
            if (e.TextStyle.Underline)
            {
                this.toolbtnUnderline.Checked= true; 
            }
            else
            {
                this.toolbtnUnderline.Checked = false; 
            }
            if (e.TextStyle.ScriptStyle == ScriptStyle.Superscript)
            {
                this.toolbtnSuperscript.Checked= true; 
            }
            else
            {
                this.toolbtnSuperscript.Checked = false; 
            }
            if (e.TextStyle.ScriptStyle == ScriptStyle.Subscript)
            {
                this.toolbtnSubscript.Checked= true; 
            }
            else
            {
                this.toolbtnSubscript.Checked = false;
            }
            // Noscript is derived from the two script buttons rather than from ScriptStyle
            // directly. Example: a style with ScriptStyle.Superscript checks Superscript, unchecks
            // Subscript and so unchecks Noscript; any value other than the two scripts leaves both
            // unchecked and checks Noscript.
            if (this.toolbtnSuperscript.Checked == false && 
                this.toolbtnSubscript.Checked == false )
            {
                this.toolbtnNoscript.Checked = true;
            }
            else
            {
                this.toolbtnNoscript.Checked = false;
            }
            // The flag is cleared only at the end, after all combo and button updates, so no
            // change made inside this method reaches the editor.
            m_bTextStyleUpdating = false;
        }

        /// <summary>
        /// Ends single-use format brushing. After a click in the document while the brush is in
        /// DesignUsing mode, the button is unchecked, the editor's click handling is turned off and
        /// the behavior returns to None. OneStep mode is not touched here, so it stays active
        /// across document clicks until the button is clicked once.
        /// </summary>
        protected override void OnDocumentClick(EventArgs e)
        {
            //格式刷使用后即回归原位
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return;
            }
            IDocumentForm activeForm = this.MedDocCtrl.ActiveDocument;
            if (activeForm == null)
            {
                return; 
            } 
            if (activeForm.MedEditor.FormatBrush.Behavior == FormatBrushBehavior.DesignUsing)
            {
                this.toolbtnFormatBrush.Checked = false;
                activeForm.MedEditor.ClickEventEnabled = false;
                activeForm.MedEditor.FormatBrush.Behavior = FormatBrushBehavior.None;
            }
        }
       
        #endregion 

        #region 事件处理

        /// <summary>
        /// 加载字体下拉选择列表，并初始化为文档当前选择字体
        /// </summary>
        private void toolcboFontName_DropDown(object sender, EventArgs e)
        {        
            // Loads the font name list the first time the box is opened. Items.Count stays above
            // zero afterwards, so FontHelper.InitFontNameList runs at most once per strip unless
            // the items are cleared. The wait cursor covers the load, and a null list leaves the
            // box empty.
            if (this.toolcboFontName == null ||
                this.toolcboFontName.IsDisposed)
            {
                return; 
            }
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            if (toolcboFontName.Items.Count <= 0)
            {
                List<string> fonts = FontHelper.Instance.InitFontNameList();
                if (fonts != null)
                {
                    this.toolcboFontName.Items.AddRange(fonts.ToArray());
                }
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// 初始化下拉字体大小选择列表
        /// </summary>
        private void toolcboFontSize_DropDown(object sender, EventArgs e)
        {
            // Same lazy pattern for sizes. The items are FontSize objects, not strings, which is
            // why the size handlers read SelectedItem with an as-cast to get the numeric Size.
            if (this.toolcboFontSize == null ||
                this.toolcboFontSize.IsDisposed)
            {
                return; 
            }
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            if (toolcboFontSize.Items.Count <= 0)
            {
                List<FontSize> fontsizes = FontHelper.Instance.InitFontSizeList();
                if (fontsizes != null)
                {
                    this.toolcboFontSize.Items.AddRange(fontsizes.ToArray());
                }
            }
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// 编辑区域选中文本的字体由组合框选择字体决定 
        /// 选择项变化时触发
        /// </summary>
        private void toolcboFontName_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A pick from the name list applies the box text as the font name with 0f in the size
            // slot. This mirrors the size handlers, which pass null for the name and set only the
            // size.
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return; 
            }
            if (m_bTextStyleUpdating)
            {
                return; 
            }
            this.MedDocCtrl.ActiveDocument.MedEditor.SetTextFont(this.toolcboFontName.Text,
                0f);
        }

        /// <summary>
        /// 编辑区域选中文本的字号由组合框选择字体决定 
        /// 选择项变化时触发
        /// </summary>
        private void toolcboFontSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return; 
            }
            if (m_bTextStyleUpdating)
            {
                return; 
            }
            // SelectedItem is null when the text was typed rather than picked from the list; typed
            // sizes are handled by the KeyPress handler on Enter instead.
            FontSize selfs = this.toolcboFontSize.SelectedItem as FontSize;
            if (selfs == null)
            {
                return; 
            }
            this.MedDocCtrl.ActiveDocument.MedEditor.SetTextFont(null,
                selfs.Size);
        }

        /// <summary>
        /// 编辑区域选中文本的字体由组合框用户输入字体或选择字体决定
        /// </summary>
        private void toolcboFontName_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only the Enter key confirms a typed font name; all other keys go to the combo box as
            // normal.
            if (e.KeyChar != '\r')
            {
                return;
            }
            // Input and list entries are both trimmed and lower-cased before comparing, so " Abc "
            // typed matches a list entry "ABC". The lower-cased input is what gets passed to
            // SetTextFont.
            string inputFontName = this.toolcboFontName.Text.Trim().ToLower();
            if (GlobalMethods.AppMisc.IsEmptyString(inputFontName))
            {
                return;  
            }
            bool existFontName = false;
            // The list is loaded here as well if the drop-down has not been opened yet, so a typed
            // name can be matched.
            this.toolcboFontName_DropDown(this.toolcboFontName, EventArgs.Empty);
            // Linear search over the loaded names. If nothing matches, an error naming the input
            // is shown and the editor is not changed.
            for (int i = 0; i < this.toolcboFontName.Items.Count; i++)
            {
                if (this.toolcboFontName.Items[i].ToString().ToLower().Trim() == inputFontName)
                {
                    existFontName = true;
                    break;
                }
            }
            if (!existFontName)
            {
                GlobalMethods.MessageBox.Show(string.Format("您的系统没有安装“{0}”字体!", inputFontName),
                    MessageBoxIcon.Error);
                return;
            }
            // The document check comes after validation, so an unknown name still produces the
            // message even when no document is open.
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return; 
            }
            this.MedDocCtrl.ActiveDocument.MedEditor.SetTextFont(inputFontName, 0f);
        }

        /// <summary>
        /// 编辑区域选中文本的字号由组合框用户输入字号或选择字号决定 
        /// </summary>
        private void toolcboFontSize_KeyPress(object sender, KeyPressEventArgs e)
        {
            //字符过滤，屏蔽掉".."
            if (e.KeyChar == '.' && 
                (this.toolcboFontSize.Text.Contains(".")))
            {
                // Rejects a second decimal point: with "10." already in the box, another '.' is
                // swallowed before the allowed-character check runs.
                e.Handled = true;
                return;
            }
            //只允许输入数字
            string allowedChars = "0123456789.";
            // Digits, '.' and backspace (char 8) pass through; every other key, Enter included, is
            // marked handled so the box does not receive it. Handling continues below, so Enter
            // still applies the size.
            if (allowedChars.Contains(e.KeyChar.ToString()) ||
                e.KeyChar == 8)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true; 
            }
            if (e.KeyChar != '\r')
            {
                return;
            }
            // If the text matches a list entry the combo has selected, that FontSize's Size is
            // applied directly and no parsing happens.
            FontSize selfs = this.toolcboFontSize.SelectedItem as FontSize;
            if (selfs != null)
            {
                if (this.MedDocCtrl == null ||
                    this.MedDocCtrl.ActiveDocument == null)
                {
                    return; 
                }
                this.MedDocCtrl.ActiveDocument.MedEditor.SetTextFont(null,
                    selfs.Size);
                return;
            }
            float size = 14f;
            try
            {
                // Typed text is parsed as a float. Text that does not parse sets size to 0, which
                // then fails the range check. Example: "12" gives 12f and is applied; "150" is out
                // of range and shows the error.
                size = float.Parse(this.toolcboFontSize.Text);
            }
            catch
            {
                size = 0f; 
            }
            //字号有效范围：1~100
            if (size < 1f || size > 100f)
            {
                GlobalMethods.MessageBox.Show("字号必须介于1到100之间!",
                    MessageBoxIcon.Error);
                return;
            }
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return; 
            }
            //设置新字体
            this.MedDocCtrl.ActiveDocument.MedEditor.SetTextFont(null,
                size);
        }

        /// <summary>
        /// 将选中文本的字体设为默认字体
        /// </summary>
        private void toolbtnDefaultFontName_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return; 
            }
            // The name comes from SystemParam's system option each time, so a changed default
            // applies to the next click even though the button's text was fixed on the first
            // enable.
            string fontName = SystemParam.Instance.SystemOption.DefaultFontName;
            this.MedDocCtrl.ActiveDocument.MedEditor.SetTextFont(fontName, 0f);
        }

        /// <summary>
        /// 将选中文本的字体尺寸设为默认尺寸
        /// </summary>
        private void toolbtnDefaultFontSize_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return; 
            }
            // Only the size is applied: the null name slot is the same size-only form used by the
            // size combo handlers.
            float fontSize = SystemParam.Instance.SystemOption.DefaultFontSize;
            this.MedDocCtrl.ActiveDocument.MedEditor.SetTextFont(null, fontSize);
        }

        /// <summary>
        /// 粗体作用于选中文本区域
        /// </summary>
        private void toolbtnBold_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return; 
            }
            // Bold, italic and underline each call a single editor setter with no argument; the
            // button's Checked state is not changed here and is refreshed later through
            // OnTextStyleChanged.
            this.MedDocCtrl.ActiveDocument.MedEditor.SetAsBold();
        }

        /// <summary>
        /// 斜体作用于选中文本区域
        /// </summary>
        private void toolbtnItalic_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return; 
            }
            this.MedDocCtrl.ActiveDocument.MedEditor.SetAsItalic();
        }

        /// <summary>
        /// 下划线作用于选中文本区域
        /// </summary>
        private void toolbtnUnderline_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return; 
            }
           this.MedDocCtrl.ActiveDocument.MedEditor.SetAsUnderline();
        }

        /// <summary>
        /// 左对齐作用于当前段落
        /// </summary>
        private void toolbtnAlignLeft_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return; 
            }
            // The three alignment buttons only send the requested AlignStyle; which button ends up
            // checked is decided later by OnParagraphStyleChanged from the paragraph's actual
            // style.
            this.MedDocCtrl.ActiveDocument.MedEditor.SetParagraphAlign(AlignStyle.Left);
        }

        /// <summary>
        /// 居中作用于当前段落
        /// </summary>
        private void toolbtnAlignCenter_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return; 
            }
            this.MedDocCtrl.ActiveDocument.MedEditor.SetParagraphAlign(AlignStyle.Center);
        }

        /// <summary>
        /// 右对齐作用于当前段落
        /// </summary>
        private void toolbtnAlignRight_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return; 
            }
            this.MedDocCtrl.ActiveDocument.MedEditor.SetParagraphAlign(AlignStyle.Right);
        }

        /// <summary>
        /// 为当前段落设置单倍行距
        /// </summary>
        private void toolmnuLineSpace1_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return; 
            }
            // Line spacing is passed as a percentage of single spacing. The menu labels map as 单倍
            // to 100, 1.5倍 to 150, 1.75倍 to 175 and 两倍 to 200.
            this.MedDocCtrl.ActiveDocument.MedEditor.SetLineSpace(100);
        }

        /// <summary>
        /// 为当前段落设置1.5倍行距
        /// </summary>
        private void toolmnuLineSpace15_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return; 
            }
            // 1.5 times spacing, sent as 150 in the same percentage units as the other menu
            // entries.
            this.MedDocCtrl.ActiveDocument.MedEditor.SetLineSpace(150);
        }
        /// <summary>
        /// 为当前段落设置1.75倍行距
        /// </summary>
        private void toolmnuLineSpace175_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return; 
            }
            // 1.75 times spacing, sent as 175.
            this.MedDocCtrl.ActiveDocument.MedEditor.SetLineSpace(175);
        }

        /// <summary>
        /// 为当前段落设置两倍行距
        /// </summary>
        private void toolmnuLineSpace2_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return; 
            }
            // Double spacing, sent as 200.
            this.MedDocCtrl.ActiveDocument.MedEditor.SetLineSpace(200);
        }

        /// <summary>
        /// 取消上标或下标
        /// </summary>
        private void toolbtnNoscript_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return; 
            }
            // Noscript always sets ScriptStyle.Normal, clearing either script on the selection no
            // matter which one was applied.
            this.MedDocCtrl.ActiveDocument.MedEditor.SetTextScript(ScriptStyle.Normal);
        }

        /// <summary>
        /// 将文本设置为上标
        /// </summary>
        private void toolbtnSuperscript_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return; 
            }
            //撤消上标
            if (this.toolbtnSuperscript.Checked == true)
            {
                this.MedDocCtrl.ActiveDocument.MedEditor.SetTextScript(ScriptStyle.Normal);
                return;
            }
            this.MedDocCtrl.ActiveDocument.MedEditor.SetTextScript(ScriptStyle.Superscript);
        }

        /// <summary>
        /// 将文本设置为下标
        /// </summary>
        private void toolbtnSubscript_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return; 
            }
            //撤消下标
            if (this.toolbtnSubscript.Checked == true)
            {
                this.MedDocCtrl.ActiveDocument.MedEditor.SetTextScript(ScriptStyle.Normal);
                return;
            }
            this.MedDocCtrl.ActiveDocument.MedEditor.SetTextScript(ScriptStyle.Subscript);
        }

        /// <summary>
        /// 为选中文本设置颜色
        /// </summary>
        private void toolbtnFontColor_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return; 
            }
            //显示颜色对话框、处理选中等
            this.MedDocCtrl.ActiveDocument.MedEditor.ShowColorDialog();
        }

        /// <summary>
        /// 将选中文本颜色设为红色
        /// </summary>
        private void toolbtnFontColorRed_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return; 
            }
            // The three preset buttons bypass the dialog and pass a fixed Color to SetTextColor,
            // here Color.Red.
            this.MedDocCtrl.ActiveDocument.MedEditor.SetTextColor(Color.Red);
        }

        /// <summary>
        /// 将选中文本颜色设为黑色
        /// </summary>
        private void toolbtnFontColorBlack_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return; 
            }
            // Applies Color.Black directly, without the dialog.
            this.MedDocCtrl.ActiveDocument.MedEditor.SetTextColor(Color.Black);
        }

        /// <summary>
        /// 将选中文本颜色设为白色
        /// </summary>
        private void toolbtnFontColorWhite_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return; 
            }
            // Applies Color.White directly, without the dialog.
            this.MedDocCtrl.ActiveDocument.MedEditor.SetTextColor(Color.White);
        }

        /// <summary>
        /// 从选中区域获取文本格式复制给格式刷作为样式
        /// 单击生效
        /// 双击可对选择区域多次过滤
        /// </summary>
        private void toolbtnFormatBrush_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.MedDocCtrl == null ||
                this.MedDocCtrl.ActiveDocument == null)
            {
                return; 
            }
            IDocumentForm documentForm = this.MedDocCtrl.ActiveDocument;
            if (documentForm == null)
            {
                return; 
            }
            if (documentForm.Document == null)
            {
                return;
            }
            // Repeats UpdateButtonState's rule: Reject and Sealed documents ignore the brush even
            // if the button somehow receives a mouse press.
            if (documentForm.Document.DocState == DocumentState.Reject)
            {
                return;
            }
            if (documentForm.Document.DocState == DocumentState.Sealed)
            {
                return;
            }
            //获取格式刷使用方式
            ClickChecker.Instance.TestClickTimes(e);
            // ClickChecker counts presses from the MouseEventArgs. A count above one switches the
            // editor's brush to OneStep, a mode OnDocumentClick does not reset, so it keeps
            // applying across document clicks. A single press toggles: if the button is checked,
            // it unchecks it, disables editor click handling, sets None and returns; otherwise it
            // sets DesignUsing, which the next document click clears.
            if (ClickChecker.Instance.ClickTimes > 1)
            {
                //双击
                documentForm.MedEditor.FormatBrush.Behavior = FormatBrushBehavior.OneStep;
            }
            else
            {
                //单击
                if (this.toolbtnFormatBrush.Checked)
                {
                    this.toolbtnFormatBrush.Checked = false;
                    documentForm.MedEditor.ClickEventEnabled = false;
                    documentForm.MedEditor.FormatBrush.Behavior = FormatBrushBehavior.None;
                    return;
                }
                documentForm.MedEditor.FormatBrush.Behavior = FormatBrushBehavior.DesignUsing;
            }
            // Both active modes end here: the button shows pressed, editor click events are
            // enabled so later document clicks reach OnDocumentClick, and SelectAsFormatBrush
            // takes the current selection as the brush's source format.
            this.toolbtnFormatBrush.Checked = true;
            //设计后过滤的第一次点击不发生判断操作，直接将格式刷应用于选择区域
            documentForm.MedEditor.ClickEventEnabled = true;
            //过滤选择区域
            documentForm.MedEditor.SelectAsFormatBrush();
        }

        #endregion


    }
}
