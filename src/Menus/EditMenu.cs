/*
 * Builds and drives the Edit menu of the medical-document editor, turning each click into a call
 * on the active document's editor or on the document control. The child items are created only
 * when the menu first drops down, which is when their shortcut captions are filled in as well.
 * Each time the menu opens, every item is disabled and then enabled step by step, depending on the
 * signed-in user, the document control, the active document and that document's state. Click
 * handlers check again that the control and the active document exist before they act, because the
 * menu's enabled state was worked out when it opened, not at the moment of the click.
 */
using System;
using System.Collections.Generic;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Document;
using JalleRix.MedDoc.Utility;

namespace JalleRix.MedDoc.Menus
{
    /// <summary>
    /// 编辑菜单
    /// </summary>
    internal sealed class EditMenu : MdsMenuItem
    {
        #region 菜单项
        /// <summary>
        /// All of these item fields stay null until the first drop-down opening calls
        /// InitializeComponent, so nothing may touch them before that point.
        /// </summary>
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private MdsMenuItem mnuUndo;
        private MdsMenuItem mnuRedo;
        private MdsMenuItem mnuCopyByFormat;            //动作:复制(带格式)
        private MdsMenuItem mnuCopyNoFormat;            //动作:复制(纯文本)
        private MdsMenuItem mnuCut;                 
        private MdsMenuItem mnuPaste;
        private MdsMenuItem mnuSaveToDictLib;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private MdsMenuItem mnuClipboard;
        private MdsMenuItem mnuSelectPaste;
        private MdsMenuItem mnuFindReplace;
        private MdsMenuItem mnuShowParaEof;
        private MdsMenuItem mnuSelectAllText;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private MdsMenuItem mnuSplitView;
        private MdsMenuItem mnuStructView;
        //更多菜单项
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private MdsMenuItem mnuDeleteElement;
        private MdsMenuItem mnuElementProperty;
        private MdsMenuItem mnuConvertToText;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public EditMenu()
        {
            //
            // menuEdit
            //
            this.Name = "menuEdit";
            // The ampersand makes E the access key, so Alt+E opens this menu.
            this.Text = "编辑(&E)";
        }
        #endregion

        #region 重载基类方法
        /// <summary>
        /// 重载:菜单打开前初始化子项
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDropDownOpening(EventArgs e)
        {
            base.OnDropDownOpening(e);
            // InitializeComponent adds 21 entries, counting the separators, so after the first
            // opening the count is non-zero and the items are never built twice.
            if (this.DropDownItems.Count <= 0)       //防止重复初始化
            {
                this.InitializeComponent();
                // This has to run after InitializeComponent, because it writes to item fields that
                // are null until then.
                this.InitializeShortcutKeys();
            }
        }
        /// <summary>
        /// 重载:菜单打开后更新子项的可用状态
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDropDownOpened(EventArgs e)
        {
            // The Opening event, which builds the items, fires before this one, so every field
            // used below already exists.
            base.OnDropDownOpened(e);

            //先禁用所有菜单子项
            mnuUndo.Enabled = false;
            mnuRedo.Enabled = false;
            mnuCopyByFormat.Enabled = false;
            mnuCopyNoFormat.Enabled = false;
            mnuCut.Enabled = false;
            mnuPaste.Enabled = false;
            mnuClipboard.Enabled = false;
            mnuSelectPaste.Enabled = false;
            mnuSelectAllText.Enabled = false;
            mnuFindReplace.Enabled = false;
            mnuShowParaEof.Enabled = false;
            mnuStructView.Enabled = false;
            mnuSplitView.Enabled = false;
            mnuDeleteElement.Enabled = false;
            mnuConvertToText.Enabled = false;
            mnuElementProperty.Enabled = false;
            mnuSaveToDictLib.Enabled = false;

            // With no signed-in user, every item stays disabled.
            if (SystemParam.Instance.UserInfo == null)
            {
                return;
            }

            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            //病历剪切板始终有效
            mnuClipboard.Enabled = true;

            // For example, a document in the TEMPLET_VIEWER state leaves only the clipboard item
            // enabled.
            IDocumentForm pdf = this.MedDocCtrl.ActiveDocument;
            if ((pdf == null) || (pdf.Document == null) || (pdf.Document.DocState == DataLayer.DocumentState.TEMPLET_VIEWER))
            {
                return;
            }

            mnuSaveToDictLib.Enabled = true;

            //允许分栏显示
            mnuSplitView.Enabled = true;

            // Check state is synced only while the editor is alive; otherwise the item keeps
            // whatever mark it last had.
            if (pdf.MedEditor != null && !pdf.MedEditor.IsDisposed)
            {
                mnuSplitView.Checked = pdf.MedEditor.IsEditorSplit;
            }

            //复制菜单始终有效
            mnuCopyByFormat.Enabled = true;
            mnuCopyNoFormat.Enabled = true;

            mnuSelectAllText.Enabled = true;
            mnuFindReplace.Enabled = true;
            mnuStructView.Enabled = true;

            //只有录入模式/归档修改模式/再编辑模式时允许编辑病历
            if ((pdf.Document.DocState == DataLayer.DocumentState.DOC_BROWSE) ||
                (pdf.Document.DocState == DataLayer.DocumentState.DOC_EDIT) ||
                (pdf.Document.DocState == DataLayer.DocumentState.RECHECK_AND_MODIFY))
            {
                //允许编辑
                mnuUndo.Enabled = true;
                mnuRedo.Enabled = true;
                mnuCut.Enabled = true;
                mnuPaste.Enabled = true;
                mnuSelectPaste.Enabled = true;
                mnuShowParaEof.Enabled = true;

                //显示更多菜单
                {
                    mnuDeleteElement.Enabled = true;
                    mnuConvertToText.Enabled = true;
                    mnuElementProperty.Enabled = true;
                }
            }
        }
        #endregion

        #region 菜单事件处理方法集合
        //动作:撤销编辑操作
        private void mnuUndo_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            this.MedDocCtrl.ActiveDocument.MedEditor.Undo();
        }

        //动作:重复编辑操作
        private void mnuRedo_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            this.MedDocCtrl.ActiveDocument.MedEditor.Redo();
        }

        //动作:复制(带格式)
        private void mnuCopyByFormat_Click(object sender, EventArgs e)
        {

            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            // The flag is the only difference between the two copy items: true here for formatted
            // copy, false in mnuCopyNoFormat_Click for plain text.
            this.MedDocCtrl.ActiveDocument.MedEditor.Copy(true);
        }

        //动作:复制(纯文本)
        private void mnuCopyNoFormat_Click(object sender, EventArgs e)
        {

            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            this.MedDocCtrl.ActiveDocument.MedEditor.Copy(false);
        }

        //动作:剪切
        private void mnuCut_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            this.MedDocCtrl.ActiveDocument.MedEditor.Cut();
        }

        //动作:粘贴
        private void mnuPaste_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            this.MedDocCtrl.ActiveDocument.MedEditor.Paste();
        }

        //动作:选择性粘贴
        private void mnuSelectPaste_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            this.MedDocCtrl.ActiveDocument.MedEditor.SelectPaste();

        }

        //动作:病历剪切板
        private void mnuClipboard_Click(object sender, EventArgs e)
        {
            // Unlike the other handlers, this one needs only a live control and no active
            // document, which matches how the item is enabled when the menu opens.
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            this.MedDocCtrl.ShowClipboardForm();
        }

        //动作:全选
        private void mnuSelectAllText_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            this.MedDocCtrl.ActiveDocument.MedEditor.SelectAll();
        }

        //动作:打开查找和替换菜单
        private void mnuFindReplace_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            this.MedDocCtrl.ShowFindReplaceForm();
        }

        //动作:将选中内容保存到词库
        private void mnuSaveToDictLib_Click(object sender, EventArgs e)
        {
            //判断输入参数是否正确
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            // The wait cursor covers the time until ShowNewDictionaryForm returns, and the default
            // cursor is restored afterwards.
            JalleRix.Common.GlobalMethods.UI.SetCursor(this.MedDocCtrl, System.Windows.Forms.Cursors.WaitCursor);
            this.MedDocCtrl.ShowNewDictionaryForm();
            JalleRix.Common.GlobalMethods.UI.SetCursor(this.MedDocCtrl, System.Windows.Forms.Cursors.Default);
        }

        //动作:切换单/分栏显示
        private void mnuSplitView_Click(object sender, EventArgs e)
        {

            //判断输入参数是否正确
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            JalleRix.Common.GlobalMethods.UI.SetCursor(this.MedDocCtrl, System.Windows.Forms.Cursors.WaitCursor);

            //切换编辑器当前状态
            bool blSplit = !this.MedDocCtrl.ActiveDocument.MedEditor.IsEditorSplit;
            this.MedDocCtrl.ActiveDocument.MedEditor.SplitDocument(blSplit);

            JalleRix.Common.GlobalMethods.UI.SetCursor(this.MedDocCtrl, System.Windows.Forms.Cursors.Default);
        }

        //动作:显示文档结构图
        private void mnuStructView_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            this.MedDocCtrl.ShowStructViewForm();
        }

        //动作:显示段落标志
        private void mnuShowParaEof_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            // The check mark is flipped here and the editor call is given no flag, so the mark and
            // the editor stay in step only because both change on every click.
            mnuShowParaEof.Checked = !mnuShowParaEof.Checked;
            this.MedDocCtrl.ActiveDocument.MedEditor.ShowParagraphEof();
        }

        //动作:删除当前元素
        private void mnuDeleteElement_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            this.MedDocCtrl.ActiveDocument.MedEditor.DeleteCurrentElement();
        }

        //动作:转换当前元素为文本
        private void mnuConvertToText_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            this.MedDocCtrl.ActiveDocument.MedEditor.ConvertElementToText();
        }

        //动作:显示元素属性
        private void mnuElementProperty_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            this.MedDocCtrl.ActiveDocument.MedEditor.ShowElementProperty();
        }
        #endregion

        #region InitializeShortcutKeys

        /// <summary>
        /// Only ShortcutKeyDisplayString is set, which is caption text next to the item;
        /// ShortcutKeys is not assigned, so this code binds no keys. Selective paste, the record
        /// clipboard, structure view, paragraph marks, delete element and element properties get no
        /// caption.
        /// </summary>
        private void InitializeShortcutKeys()
        {
            // 撤销
            this.mnuUndo.ShortcutKeyDisplayString = KeysHelper.Instance.GetHotKeyText(KeysHelper.ActionName.Undo);
            //恢复
            this.mnuRedo.ShortcutKeyDisplayString = KeysHelper.Instance.GetHotKeyText(KeysHelper.ActionName.Redo);

            //剪切
            this.mnuCut.ShortcutKeyDisplayString = KeysHelper.Instance.GetHotKeyText(KeysHelper.ActionName.Cut);
            //复制(带格式)
            this.mnuCopyByFormat.ShortcutKeyDisplayString = KeysHelper.Instance.GetHotKeyText(KeysHelper.ActionName.CopyByFormat);
            //复制
            this.mnuCopyNoFormat.ShortcutKeyDisplayString = KeysHelper.Instance.GetHotKeyText(KeysHelper.ActionName.CopyNoFormat);
            //粘贴
            this.mnuPaste.ShortcutKeyDisplayString = KeysHelper.Instance.GetHotKeyText(KeysHelper.ActionName.Paste);

            //全选
            this.mnuSelectAllText.ShortcutKeyDisplayString = KeysHelper.Instance.GetHotKeyText(KeysHelper.ActionName.SelectAll);

            //查找和替换
            this.mnuFindReplace.ShortcutKeyDisplayString = KeysHelper.Instance.GetHotKeyText(KeysHelper.ActionName.ShowFindReplace);


            // 加入到词库
            this.mnuSaveToDictLib.ShortcutKeyDisplayString = KeysHelper.Instance.GetHotKeyText(KeysHelper.ActionName.SaveToDictionary);

            //分栏显示病历
            this.mnuSplitView.ShortcutKeyDisplayString = KeysHelper.Instance.GetHotKeyText(KeysHelper.ActionName.SplitDocument);

            //将选中内容转换为普通格式
            this.mnuConvertToText.ShortcutKeyDisplayString = KeysHelper.Instance.GetHotKeyText(KeysHelper.ActionName.ConvertToText);
        }

        #endregion

        #region InitializeComponent
        /// <summary>
        /// 初始化菜单子项
        /// </summary>
        private void InitializeComponent()
        {
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuUndo = new MdsMenuItem();
            this.mnuRedo = new MdsMenuItem();
            this.mnuCopyByFormat = new MdsMenuItem();
            this.mnuCopyNoFormat = new MdsMenuItem();
            this.mnuCut = new MdsMenuItem();
            this.mnuPaste = new MdsMenuItem();
            this.mnuSelectPaste = new MdsMenuItem();
            this.mnuClipboard = new MdsMenuItem();
            this.mnuSelectAllText = new MdsMenuItem();
            this.mnuFindReplace = new MdsMenuItem();
            this.mnuShowParaEof = new MdsMenuItem();
            this.mnuSplitView = new MdsMenuItem();
            this.mnuStructView = new MdsMenuItem();
            this.mnuDeleteElement = new MdsMenuItem();
            this.mnuElementProperty = new MdsMenuItem();
            this.mnuConvertToText = new MdsMenuItem();
            this.mnuSaveToDictLib = new MdsMenuItem();
            // 
            // mnuUndo
            // 
            this.mnuUndo.Name = "mnuUndo";
            this.mnuUndo.Text = "撤销";
            this.mnuUndo.Image = JalleRix.MedDoc.Properties.Resources.Undo;
            this.mnuUndo.Click += new System.EventHandler(this.mnuUndo_Click);
            // 
            // mnuRedo
            // 
            this.mnuRedo.Name = "mnuRedo";
            this.mnuRedo.Text = "恢复";
            this.mnuRedo.Image = JalleRix.MedDoc.Properties.Resources.Redo;
            this.mnuRedo.Click += new System.EventHandler(this.mnuRedo_Click);
            // 
            // mnuCut
            // 
            this.mnuCut.Name = "mnuCut";
            this.mnuCut.Text = "剪切";
            this.mnuCut.Image = JalleRix.MedDoc.Properties.Resources.Cut;
            this.mnuCut.Click += new System.EventHandler(this.mnuCut_Click);
            // 
            // mnuCopyByFormat
            // 
            this.mnuCopyByFormat.Name = "mnuCopyByFormat";
            this.mnuCopyByFormat.Text = "复制(带格式)";
            this.mnuCopyByFormat.Click += new System.EventHandler(this.mnuCopyByFormat_Click);
            // 
            // mnuCopyNoFormat
            // 
            this.mnuCopyNoFormat.Name = "mnuCopyNoFormat";
            this.mnuCopyNoFormat.Text = "复制(纯文本)";
            this.mnuCopyNoFormat.Image = JalleRix.MedDoc.Properties.Resources.Copy;
            this.mnuCopyNoFormat.Click += new System.EventHandler(this.mnuCopyNoFormat_Click);
            // 
            // mnuPaste
            // 
            this.mnuPaste.Name = "mnuPaste";
            this.mnuPaste.Text = "粘贴";
            this.mnuPaste.Image = JalleRix.MedDoc.Properties.Resources.Paste;
            this.mnuPaste.Click += new System.EventHandler(this.mnuPaste_Click);
            // 
            // mnuSelectPaste
            // 
            this.mnuSelectPaste.Name = "mnuSelectPaste";
            this.mnuSelectPaste.Text = "选择性粘贴";
            this.mnuSelectPaste.Click += new System.EventHandler(this.mnuSelectPaste_Click);
            // 
            // mnuClipboard
            // 
            this.mnuClipboard.Name = "mnuClipboard";
            this.mnuClipboard.Text = "病历剪切板";
            this.mnuClipboard.Image = JalleRix.MedDoc.Properties.Resources.Clipboard;
            this.mnuClipboard.Click += new System.EventHandler(this.mnuClipboard_Click);
            // 
            // mnuSelectAllText
            // 
            this.mnuSelectAllText.Name = "mnuSelectAllText";
            this.mnuSelectAllText.Text = "全选";
            this.mnuSelectAllText.Click += new System.EventHandler(this.mnuSelectAllText_Click);
            // 
            // mnuFindReplace
            // 
            this.mnuFindReplace.Name = "mnuFindReplace";
            this.mnuFindReplace.Text = "查找和替换";
            this.mnuFindReplace.Image = JalleRix.MedDoc.Properties.Resources.Find;
            this.mnuFindReplace.Click += new System.EventHandler(this.mnuFindReplace_Click);
            // 
            // mnuSaveToDictLib
            // 
            this.mnuSaveToDictLib.Name = "mnuSaveToDictLib";
            this.mnuSaveToDictLib.Text = "添加到词库(&S)...";
            this.mnuSaveToDictLib.Click += new System.EventHandler(this.mnuSaveToDictLib_Click);
            // 
            // mnuSplitView
            // 
            this.mnuSplitView.Name = "mnuSplitView";
            this.mnuSplitView.Text = "分栏显示病历";
            this.mnuSplitView.Click += new System.EventHandler(this.mnuSplitView_Click);
            // 
            // mnuStructView
            // 
            this.mnuStructView.Name = "mnuStructView";
            this.mnuStructView.Text = "文档结构图";
            this.mnuStructView.Image = JalleRix.MedDoc.Properties.Resources.StructView;
            this.mnuStructView.Click += new System.EventHandler(this.mnuStructView_Click);
            // 
            // mnuShowParaEof
            // 
            this.mnuShowParaEof.Name = "mnuShowParaEof";
            this.mnuShowParaEof.Text = "显示段落标记";
            this.mnuShowParaEof.Checked = true;
            this.mnuShowParaEof.Click += new System.EventHandler(this.mnuShowParaEof_Click);
            // 
            // mnuDeleteElement
            // 
            this.mnuDeleteElement.Name = "mnuDeleteElement";
            this.mnuDeleteElement.Text = "删除当前元素";
            this.mnuDeleteElement.Click += new System.EventHandler(this.mnuDeleteElement_Click);
            // 
            // mnuElementProperty
            // 
            this.mnuElementProperty.Name = "mnuElementProperty";
            this.mnuElementProperty.Text = "查看元素属性(&E)...";
            this.mnuElementProperty.Click += new System.EventHandler(this.mnuElementProperty_Click);
            // 
            // mnuConvertToText
            // 
            this.mnuConvertToText.Name = "mnuConvertToText";
            this.mnuConvertToText.Text = "将选中内容转换为普通格式";
            this.mnuConvertToText.Click += new System.EventHandler(this.mnuConvertToText_Click);

            //添加到菜单上
            this.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.mnuUndo,
			this.mnuRedo,
			this.toolStripSeparator1,
			this.mnuCut,
			this.mnuCopyNoFormat,
			this.mnuCopyByFormat,
			this.mnuPaste,
			this.mnuSelectPaste,
			this.mnuClipboard,
			this.toolStripSeparator2,
			this.mnuSelectAllText,
			this.mnuFindReplace,
			this.mnuSaveToDictLib,
			this.toolStripSeparator3,
			this.mnuStructView,
			this.mnuSplitView,
			this.mnuShowParaEof,
			this.toolStripSeparator4,
			this.mnuDeleteElement,
			this.mnuElementProperty,
			this.mnuConvertToText});
        }
        #endregion
    }
}
