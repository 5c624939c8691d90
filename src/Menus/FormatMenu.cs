/*
 * Builds the Format drop-down for the document editor, with font, style, colour, paragraph
 * alignment, line spacing and format-brush commands. The child items are created only the first
 * time the menu opens. On every opening, all leaf items are disabled and then re-enabled only when
 * an editor control exists and its active document is neither Locked nor FileInvalid. Each click
 * handler checks that the control and active document are present, then forwards the command to
 * that document's MedEditor.
 */
using System;

namespace JalleRix.MedDoc.Menus
{
	/// <summary>
	/// 段落菜单
	/// </summary>
	internal sealed class FormatMenu : MdsMenuItem
	{
        /// <summary>
        /// These fields stay null from construction until the first drop-down opening calls
        /// InitializeComponent, so any code that touches them must run after that point.
        /// </summary>
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private MdsMenuItem mnuSelectFormatBrush;
        private MdsMenuItem mnuApplyFormatBrush;
        private MdsMenuItem mnuFont;
        private MdsMenuItem mnuBold;
        private MdsMenuItem mnuItalic;
        private MdsMenuItem mnuUnderline;
        private MdsMenuItem mnuDefaultFontName;
        private MdsMenuItem mnuDefaultFontSize;
        private MdsMenuItem mnuLineSpace;
        private MdsMenuItem mnuLineSpace1;
        private MdsMenuItem mnuLineSpace15;
        private MdsMenuItem mnuLineSpace175;
        private MdsMenuItem mnuLineSpace2;
        private MdsMenuItem mnuTextColor;
        private MdsMenuItem mnuParaProperty;
        private MdsMenuItem mnuParaAlign;
        private MdsMenuItem mnuParaLeftAlign;
        private MdsMenuItem mnuParaRightAlign;
        private MdsMenuItem mnuParaCenterAlign;

        /// <summary>
        /// 初始化界面
        /// </summary>
        private void InitializeComponent()
        {
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuSelectFormatBrush = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuApplyFormatBrush = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuFont = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuBold = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuItalic = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuUnderline = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuDefaultFontName = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuDefaultFontSize = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuTextColor = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuParaAlign = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuParaLeftAlign = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuParaRightAlign = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuParaCenterAlign = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuLineSpace = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuLineSpace1 = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuLineSpace15 = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuLineSpace175 = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuLineSpace2 = new JalleRix.MedDoc.Menus.MdsMenuItem();
            this.mnuParaProperty = new JalleRix.MedDoc.Menus.MdsMenuItem();

            this.DropDownItems.AddRange(
                new System.Windows.Forms.ToolStripItem[] {					
					this.mnuFont,
					this.mnuParaProperty,
					this.mnuDefaultFontName,
					this.mnuDefaultFontSize,
					this.mnuTextColor,
					this.toolStripSeparator1,
					this.mnuBold,
					this.mnuItalic,
					this.mnuUnderline,
					this.toolStripSeparator2,
					this.mnuLineSpace,
					this.mnuParaAlign,
					this.toolStripSeparator3,
					this.mnuSelectFormatBrush,
					this.mnuApplyFormatBrush});
            // 
            // mnuFont
            // 
            this.mnuFont.Name = "mnuFont";
            this.mnuFont.Text = "字体(&F)...";
            this.mnuFont.Image = global::JalleRix.MedDoc.Properties.Resources.Font;
            this.mnuFont.Click += new System.EventHandler(this.mnuFont_Click);
            // 
            // mnuParaProperty
            // 
            this.mnuParaProperty.Name = "mnuParaProperty";
            this.mnuParaProperty.Text = "段落(&P)...";
            this.mnuParaProperty.Image = global::JalleRix.MedDoc.Properties.Resources.Paragraph;
            this.mnuParaProperty.Click += new System.EventHandler(this.mnuParaProperty_Click);
            // 
            // mnuBold
            // 
            this.mnuBold.Name = "mnuBold";
            this.mnuBold.Text = "粗体";
            this.mnuBold.Image = global::JalleRix.MedDoc.Properties.Resources.Bold;
            this.mnuBold.Click += new System.EventHandler(this.mnuBold_Click);
            // 
            // mnuItalic
            // 
            this.mnuItalic.Name = "mnuItalic";
            this.mnuItalic.Text = "斜体";
            this.mnuItalic.Image = global::JalleRix.MedDoc.Properties.Resources.Italic;
            this.mnuItalic.Click += new System.EventHandler(this.mnuItalic_Click);
            // 
            // mnuUnderline
            // 
            this.mnuUnderline.Name = "mnuUnderline";
            this.mnuUnderline.Text = "下划线";
            this.mnuUnderline.Image = global::JalleRix.MedDoc.Properties.Resources.Underline;
            this.mnuUnderline.Click += new System.EventHandler(this.mnuUnderline_Click);
            // 
            // mnuDefaultFontName
            // 
            this.mnuDefaultFontName.Name = "mnuDefaultFontName";
            this.mnuDefaultFontName.Text = "默认字体";
            this.mnuDefaultFontName.Image = global::JalleRix.MedDoc.Properties.Resources.DefaultFontName;
            this.mnuDefaultFontName.Click += new System.EventHandler(this.mnuDefaultFontName_Click);
            // 
            // mnuDefaultFontSize
            // 
            this.mnuDefaultFontSize.Name = "mnuDefaultFontSize";
            this.mnuDefaultFontSize.Text = "默认字号";
            this.mnuDefaultFontSize.Image = global::JalleRix.MedDoc.Properties.Resources.DefaultFontSize;
            this.mnuDefaultFontSize.Click += new System.EventHandler(this.mnuDefaultFontSize_Click);
            // 
            // mnuTextColor
            // 
            this.mnuTextColor.Name = "mnuTextColor";
            this.mnuTextColor.Text = "字体颜色";
            this.mnuTextColor.Image = global::JalleRix.MedDoc.Properties.Resources.TextColor;
            this.mnuTextColor.Click += new System.EventHandler(this.mnuTextColor_Click);
            // 
            // mnuParaLeftAlign
            // 
            this.mnuParaLeftAlign.Name = "mnuParaLeftAlign";
            this.mnuParaLeftAlign.Text = "两端对齐";
            this.mnuParaLeftAlign.Image = global::JalleRix.MedDoc.Properties.Resources.JustifyAlign;
            this.mnuParaLeftAlign.Click += new System.EventHandler(this.mnuParaLeftAlign_Click);
            // 
            // mnuParaCenterAlign
            // 
            this.mnuParaCenterAlign.Name = "mnuParaCenterAlign";
            this.mnuParaCenterAlign.Text = "居中";
            this.mnuParaCenterAlign.Image = global::JalleRix.MedDoc.Properties.Resources.MiddleAlign;
            this.mnuParaCenterAlign.Click += new System.EventHandler(this.mnuParaCenterAlign_Click);
            // 
            // mnuParaRightAlign
            // 
            this.mnuParaRightAlign.Name = "mnuParaRightAlign";
            this.mnuParaRightAlign.Text = "右对齐";
            this.mnuParaRightAlign.Image = global::JalleRix.MedDoc.Properties.Resources.RightAlign;
            this.mnuParaRightAlign.Click += new System.EventHandler(this.mnuParaRightAlign_Click);
            // 
            // mnuParaAlign
            // 
            this.mnuParaAlign.DropDownItems.AddRange(
                new System.Windows.Forms.ToolStripItem[] {
					this.mnuParaLeftAlign,
					this.mnuParaCenterAlign,
					this.mnuParaRightAlign});
            this.mnuParaAlign.Name = "mnuParaAlign";
            this.mnuParaAlign.Text = "段落对齐";
            // 
            // mnuLineSpace1
            // 
            this.mnuLineSpace1.Name = "mnuLineSpace1";
            this.mnuLineSpace1.Text = "单倍行距";
            this.mnuLineSpace1.Click += new System.EventHandler(this.mnuLineSpace1_Click);
            // 
            // mnuLineSpace15
            // 
            this.mnuLineSpace15.Name = "mnuLineSpace15";
            this.mnuLineSpace15.Text = "1.5倍行距";
            this.mnuLineSpace15.Click += new System.EventHandler(this.mnuLineSpace15_Click);
            // 
            // mnuLineSpace175
            // 
            this.mnuLineSpace175.Name = "mnuLineSpace175";
            this.mnuLineSpace175.Text = "1.75倍行距";
            this.mnuLineSpace175.Click += new System.EventHandler(this.mnuLineSpace175_Click);
            // 
            // mnuLineSpace2
            // 
            this.mnuLineSpace2.Name = "mnuLineSpace2";
            this.mnuLineSpace2.Text = "2倍行距";
            this.mnuLineSpace2.Click += new System.EventHandler(this.mnuLineSpace2_Click);
            // 
            // mnuLineSpace
            // 
            this.mnuLineSpace.DropDownItems.AddRange(
                new System.Windows.Forms.ToolStripItem[] {
					this.mnuLineSpace1,
					this.mnuLineSpace15,
					this.mnuLineSpace175,
					this.mnuLineSpace2});
            this.mnuLineSpace.Name = "mnuLineSpace";
            this.mnuLineSpace.Text = "段落行距";
            // 
            // mnuSelectFormatBrush
            // 
            this.mnuSelectFormatBrush.Name = "mnuSelectFormatBrush";
            this.mnuSelectFormatBrush.Text = "选为格式刷";
            this.mnuSelectFormatBrush.Image = global::JalleRix.MedDoc.Properties.Resources.FormatBrush;
            this.mnuSelectFormatBrush.Click += new System.EventHandler(this.mnuSelectFormatBrush_Click);
            // 
            // mnuApplyFormatBrush
            // 
            this.mnuApplyFormatBrush.Name = "mnuFont";
            this.mnuApplyFormatBrush.Text = "应用格式刷";
            this.mnuApplyFormatBrush.Image = global::JalleRix.MedDoc.Properties.Resources.ApplyFormatBrush;
            this.mnuApplyFormatBrush.Click += new System.EventHandler(this.mnuApplyFormatBrush_Click);
        }

        /// <summary>
        /// 初始化菜单项快捷键显示文本
        /// </summary>
        private void InitializeShortcutKeys()
        {
            // Only the text shown beside each item comes from KeysHelper, and no ShortcutKeys
            // value is assigned here. Items not listed, such as the font dialog, colour, alignment
            // and line spacing, show no shortcut text.
            this.mnuBold.ShortcutKeyDisplayString = Utility.KeysHelper.Instance.GetHotKeyText(Utility.KeysHelper.ActionName.SetAsBold);
            this.mnuItalic.ShortcutKeyDisplayString = Utility.KeysHelper.Instance.GetHotKeyText(Utility.KeysHelper.ActionName.SetAsItalic);
            this.mnuUnderline.ShortcutKeyDisplayString = Utility.KeysHelper.Instance.GetHotKeyText(Utility.KeysHelper.ActionName.SetAsUnderline);
            this.mnuSelectFormatBrush.ShortcutKeyDisplayString = Utility.KeysHelper.Instance.GetHotKeyText(Utility.KeysHelper.ActionName.SelectAsFormatBrush);
            this.mnuApplyFormatBrush.ShortcutKeyDisplayString = Utility.KeysHelper.Instance.GetHotKeyText(Utility.KeysHelper.ActionName.ApplyFormatBrush);
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public FormatMenu()
        {
            // Only the caption is set here; the drop-down starts empty, so building the child
            // items is deferred to OnDropDownOpening.
            this.Name = "menuFormat";
            this.Text = "格式(&O)";
        }

        protected override void OnDropDownOpening(EventArgs e)
        {
            base.OnDropDownOpening(e);
            // Count <= 0 works as a run-once guard. After the first build the list holds 15
            // entries (12 menu items plus 3 separators), so later openings skip this block.
            // Without the guard, each opening would create new items and append duplicate entries.
            if (this.DropDownItems.Count <= 0)
            {
                this.InitializeComponent();
                // This call must follow InitializeComponent, because it writes to the item fields
                // that InitializeComponent creates.
                this.InitializeShortcutKeys();
            }
        }

        /// <summary>
        /// 触发DropDownOpened事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDropDownOpened(EventArgs e)
        {
            // This relies on OnDropDownOpening having already built the items; otherwise every
            // field below would still be null.
            base.OnDropDownOpened(e);
            // Every leaf item is disabled first, so any early return below leaves the whole menu
            // disabled. The state is recomputed on each opening rather than carried over from the
            // previous one.
            this.mnuSelectFormatBrush.Enabled = false;
            this.mnuApplyFormatBrush.Enabled = false;
            this.mnuFont.Enabled = false;
            this.mnuBold.Enabled = false;
            this.mnuItalic.Enabled = false;
            this.mnuUnderline.Enabled = false;
            this.mnuDefaultFontName.Enabled = false;
            this.mnuDefaultFontSize.Enabled = false;
            this.mnuTextColor.Enabled = false;

            this.mnuParaLeftAlign.Enabled = false;
            this.mnuParaRightAlign.Enabled = false;
            this.mnuParaCenterAlign.Enabled = false;

            this.mnuLineSpace1.Enabled = false;
            this.mnuLineSpace15.Enabled = false;
            this.mnuLineSpace175.Enabled = false;
            this.mnuLineSpace2.Enabled = false;

            this.mnuParaProperty.Enabled = false;            

            // With no editor control, or a disposed one, the method stops here and all items stay
            // disabled.
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed) return;

            Document.IDocumentForm doc = this.MedDocCtrl.ActiveDocument;
            // A Locked or FileInvalid document is handled the same as a missing document, and the
            // menu stays fully disabled. Any other DocState re-enables every item below.
            if (doc == null || doc.Document == null || doc.Document.DocState == DataLayer.DocumentState.Locked
                || doc.Document.DocState == DataLayer.DocumentState.FileInvalid)
                return;
            
            // This enable list mirrors the disable list above, so a new item has to be added to
            // both blocks.
            this.mnuSelectFormatBrush.Enabled = true;
            this.mnuApplyFormatBrush.Enabled = true;
            this.mnuFont.Enabled = true;
            this.mnuBold.Enabled = true;
            this.mnuItalic.Enabled = true;
            this.mnuUnderline.Enabled = true;
            this.mnuDefaultFontName.Enabled = true;
            this.mnuDefaultFontSize.Enabled = true;
            this.mnuTextColor.Enabled = true;

            this.mnuParaLeftAlign.Enabled = true;
            this.mnuParaRightAlign.Enabled = true;
            this.mnuParaCenterAlign.Enabled = true;

            this.mnuLineSpace1.Enabled = true;
            this.mnuLineSpace15.Enabled = true;
            this.mnuLineSpace175.Enabled = true;
            this.mnuLineSpace2.Enabled = true;

            this.mnuParaProperty.Enabled = true;
        }

        /// <summary>
        /// 显示字体对象话框窗口
        /// </summary>
        private void mnuFont_Click(object sender, EventArgs e)
        {
            // The handlers check only for a missing control or active document, not for DocState.
            // They rely on OnDropDownOpened having disabled the items for locked or invalid
            // documents.
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
                return;

            this.MedDocCtrl.ActiveDocument.MedEditor.ShowFontDialog();
        }

        private void mnuBold_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
                return;

            // Bold, italic and underline each make a single editor call. What happens to text that
            // is already styled is decided inside MedEditor.
            this.MedDocCtrl.ActiveDocument.MedEditor.SetAsBold();
        }

        private void mnuItalic_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
                return;

            this.MedDocCtrl.ActiveDocument.MedEditor.SetAsItalic();
        }

        private void mnuUnderline_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
                return;

            this.MedDocCtrl.ActiveDocument.MedEditor.SetAsUnderline();
        }

        /// <summary>
        ///设置默认字体
        /// </summary>
        private void mnuDefaultFontName_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
                return;

            string fontName = DataLayer.SystemParam.Instance.SystemOption.DefaultFontName;
            // Only the font name comes from the system options, and the size argument is passed as
            // 0f. mnuDefaultFontSize_Click does the reverse, passing null for the name and the
            // configured size, so each command supplies one half of the font.
            this.MedDocCtrl.ActiveDocument.MedEditor.SetTextFont(fontName, 0f);
        }

        /// <summary>
        /// 设置默认字号
        /// </summary>
        private void mnuDefaultFontSize_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
                return;

            float fontSize = DataLayer.SystemParam.Instance.SystemOption.DefaultFontSize;
            this.MedDocCtrl.ActiveDocument.MedEditor.SetTextFont(null, fontSize);
        }

        private void mnuTextColor_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
                return;

            // The colour choice is made in the editor's own dialog, and nothing from it returns to
            // this menu.
            this.MedDocCtrl.ActiveDocument.MedEditor.ShowColorDialog();
        }

        /// <summary>
        /// 两端对齐
        /// </summary>
        private void mnuParaLeftAlign_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
                return;

            // Despite the LeftAlign name, this item applies JustifyAlign, which matches its
            // caption and image. The alignment submenu has no separate left-align entry.
            this.MedDocCtrl.ActiveDocument.MedEditor.SetParagraphAlign(PadWrapper.AlignStyle.JustifyAlign);
        }

        /// <summary>
        /// 右对齐
        /// </summary>
        private void mnuParaRightAlign_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
                return;

            this.MedDocCtrl.ActiveDocument.MedEditor.SetParagraphAlign(PadWrapper.AlignStyle.RightAlign);
        }

        /// <summary>
        /// 居中对齐
        /// </summary>
        private void mnuParaCenterAlign_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
                return;

            this.MedDocCtrl.ActiveDocument.MedEditor.SetParagraphAlign(PadWrapper.AlignStyle.CenterAlign);
        }

        /// <summary>
        /// 设置行距1倍
        /// </summary>
        private void mnuLineSpace1_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
                return;

            // Line spacing is passed as a percentage: 100 for single spacing, and likewise 1.5x
            // becomes 150, 1.75x becomes 175 and 2x becomes 200 in the handlers below.
            this.MedDocCtrl.ActiveDocument.MedEditor.SetLineSpace(100);
        }

        /// <summary>
        /// 设置行距1.5倍
        /// </summary>
        private void mnuLineSpace15_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
                return;

            this.MedDocCtrl.ActiveDocument.MedEditor.SetLineSpace(150);
        }

        /// <summary>
        /// 设置行距1.75倍
        /// </summary>
        private void mnuLineSpace175_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
                return;

            this.MedDocCtrl.ActiveDocument.MedEditor.SetLineSpace(175);
        }

        /// <summary>
        /// 设置行距2倍
        /// </summary>
        private void mnuLineSpace2_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
                return;

            this.MedDocCtrl.ActiveDocument.MedEditor.SetLineSpace(200);
        }

        /// <summary>
        /// 段落属性菜单“段落...”事件处理
        /// </summary>
        private void mnuParaProperty_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
                return;

            // The paragraph dialog is opened by the editor, so this menu keeps no paragraph
            // settings of its own.
            this.MedDocCtrl.ActiveDocument.MedEditor.ShowParagraphProperty();
        }

        /// <summary>
        /// 选择当前段落为格式刷菜单
        /// </summary>
        private void mnuSelectFormatBrush_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
                return;

            // Selecting the brush and applying it are separate commands. The apply item is enabled
            // whenever the document is editable, whether or not a brush was selected first.
            this.MedDocCtrl.ActiveDocument.MedEditor.SelectAsFormatBrush();
        }

        /// <summary>
        /// 应用格式刷菜单
        /// </summary>
        private void mnuApplyFormatBrush_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
                return;

            // What happens when no brush has been selected is decided inside MedEditor, not here.
            this.MedDocCtrl.ActiveDocument.MedEditor.ApplyFormatBrush();
        }
    }
}
