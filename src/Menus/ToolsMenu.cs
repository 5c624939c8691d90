/*
 * Builds the Tools menu the first time it opens and sets which items are enabled each time it
 * opens. The items are created lazily, so OnDropDownOpened relies on OnDropDownOpening having
 * already filled the fields. On each opening, all seven managed items are first disabled. They are
 * then re-enabled according to the control, the session objects in SystemParam, the active
 * document's state and type, and the user's rights. The click handlers pass their work to
 * MedDocCtrl or to the active document's editor, mostly inside a wait cursor. Help and About are
 * not touched by the enabling logic.
 */
using System;
using System.Windows.Forms;

using JalleRix.Common;
using JalleRix.DataLayer;
using JalleRix.MedDoc;
using JalleRix.MedDoc.Document;
using JalleRix.MedDoc.Utility;

namespace JalleRix.MedDoc.Menus
{	
	/// <summary>
	/// 工具菜单栏。
	/// </summary>
	internal sealed class ToolsMenu : MdsMenuItem
	{
		#region ● 构造函数
		/// <summary>
        /// 初始化一个新实例。
		/// </summary>
		public ToolsMenu()
		{	
			this.Name = "menuTools";
			this.Text = "工具(&T)";
		}
		#endregion

		#region ● 下拉菜单事件处理方法
        /// <summary>
		/// 菜单项下拉打开事件的触发方法。
        /// </summary>
        /// <param name="e">包含事件数据的对象。</param>
		protected override void OnDropDownOpening(EventArgs e)
		{
			base.OnDropDownOpening(e);
			// Items are built only while the drop-down is empty, so the first opening creates all
			// ten entries and later openings reuse them. InitializeShortcutKeys must follow
			// InitializeComponent because it reads mnuShowSysHelpFile.
			if(this.DropDownItems.Count <= 0)
			{
				InitializeComponent();
                InitializeShortcutKeys();
			}
		}

        /// <summary>
		/// 菜单项下拉完全打开事件的触发方法。
        /// </summary>
        /// <param name="e">包含事件数据的对象。</param>
        protected override void OnDropDownOpened(EventArgs e)
        {
            base.OnDropDownOpened(e);
            #region ● 将工具菜单设置为禁止状态
            // Everything is disabled first so that an enabled state from an earlier opening does
            // not remain when the checks below fail.
            if (mnuSearchDocument.Enabled)
            {
                mnuSearchDocument.Enabled = false;
            }
            if (mnuManageTemplet.Enabled)
            {
                mnuManageTemplet.Enabled = false;
            }
            if (mnuManageSimpleEle.Enabled)
            {
                mnuManageSimpleEle.Enabled = false;
            }
            if (mnuManageComplexEle.Enabled)
            {
                mnuManageComplexEle.Enabled = false;
            }
            if (mnuManageVector.Enabled)
            {
                mnuManageVector.Enabled = false;
            }
            if (mnuManageImage.Enabled)
            {
                mnuManageImage.Enabled = false;
            }
            if (mnuSystemSettings.Enabled)
            {
                mnuSystemSettings.Enabled = false;
            }
            #endregion // ● 将工具菜单设置为禁止状态
            #region ● 如无法操作工具菜单则退出
            // All four objects must be present for any managed item to be enabled. Search,
            // templates and settings need nothing beyond this.
            if (MedDocCtrl != null &&
                SystemParam.Instance.UserInfo != null &&
                SystemParam.Instance.PatientInfo != null &&
                SystemParam.Instance.VisitInfo != null)
            {
                mnuSearchDocument.Enabled = true;
                mnuManageTemplet.Enabled = true;
                mnuSystemSettings.Enabled = true;

                IDocumentForm doc = MedDocCtrl.ActiveDocument;
                // With no active document, or one in the Null state, the four library items stay
                // disabled.
                if (doc == null || doc.Document.DocState == DocumentState.Null)
                {
                    return;
                }
            #endregion // ● 如无法操作工具菜单则退出
                // 处理菜单上项目的可操作状态
                if (doc.DocumentType == DocType.MedDoc)
                {
                    if (SystemParam.Instance.UserRight.ManageDeptElement.Value)
                    {
                        mnuManageSimpleEle.Enabled = true;
                        mnuManageComplexEle.Enabled = true;
                    }
                    if (SystemParam.Instance.UserRight.ManageDeptPicture.Value)
                    {
                        mnuManageVector.Enabled = true;
                        mnuManageImage.Enabled = true;
                    }
                }
            }
        }
        #endregion // ● 下拉菜单事件处理方法

		#region ● 菜单项单击事件
        /// <summary>
        /// 处理病历大模板维护菜单项的单击事件。
        /// </summary>
        /// <param name="sender">单击事件触发者。</param>
        /// <param name="e">事件数据。</param>
        private void mnuManageTemplet_Click(object sender, EventArgs e)
        {
            // The cursor is changed before the null check, so the default cursor is restored even
            // when nothing is started.
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);
            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
            {
                MedDocCtrl.StartMedTempletSystem();
            }
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }
		/// <summary>
		/// 处理病历检索维护菜单项的单击事件。
		/// </summary>
		/// <param name="sender">单击事件触发者。</param>
		/// <param name="e">事件数据。</param>
		private void mnuSearchDocument_Click(object sender, EventArgs e)
		{
			GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);
			if(MedDocCtrl != null && !MedDocCtrl.IsDisposed)
            {
                medDocCtrl.StartMedSearchSystem();
			}
			GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
		}
		/// <summary>
        /// 处理简单元素库维护菜单项的单击事件。
		/// </summary>
		/// <param name="sender">单击事件触发者。</param>
		/// <param name="e">事件数据。</param>
		private void mnuManageSimpleEle_Click(object sender, EventArgs e)
		{
            // These handlers return before touching the cursor when there is no control or no
            // active document.
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }
 			GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);
            // Update makes the control repaint any invalidated areas before the library window
            // opens.
            MedDocCtrl.Update();
            MedDocCtrl.ActiveDocument.MedEditor.ShowSimpleElementLib();
 			GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
		}

		/// <summary>
        /// 处理复杂元素库维护菜单项的单击事件。
		/// </summary>
		/// <param name="sender">单击事件触发者。</param>
		/// <param name="e">事件数据。</param>
		private void mnuManageComplexEle_Click(object sender, EventArgs e)
		{
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }
			GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);
            MedDocCtrl.Update();
            MedDocCtrl.ActiveDocument.MedEditor.ShowComplexElementLib();
			GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
		}

		/// <summary>
        /// 处理医学矢量图维护菜单项的单击事件。
		/// </summary>
		/// <param name="sender">单击事件触发者。</param>
		/// <param name="e">事件数据。</param>
		private void mnuManageVector_Click(object sender, EventArgs e)
		{
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }
			GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);
            MedDocCtrl.Update();
            MedDocCtrl.ActiveDocument.MedEditor.ShowMedVectoryLib();
			GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
		}

		/// <summary>
        /// 处理医学图像库维护菜单项的单击事件。
		/// </summary>
		/// <param name="sender">单击事件触发者。</param>
		/// <param name="e">事件数据。</param>
		private void mnuManageImage_Click(object sender, EventArgs e)
		{
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }
			GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);
            MedDocCtrl.Update();
            MedDocCtrl.ActiveDocument.MedEditor.ShowMedPictureLib();
			GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
		}

		/// <summary>
        /// 处理系统设置菜单项的单击事件。
		/// </summary>
		/// <param name="sender">单击事件触发者。</param>
		/// <param name="e">事件数据。</param>
		private void mnuSystemSettings_Click(object sender, EventArgs e)
		{
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);
            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
            {
                MedDocCtrl.ShowSysSettingsForm();
            }
	       GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
		}

		/// <summary>
        /// 处理系统帮助菜单项的单击事件。
		/// </summary>
		/// <param name="sender">单击事件触发者。</param>
		/// <param name="e">事件数据。</param>
		private void mnuShowSysHelpFile_Click(object sender, EventArgs e)
		{
			GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);
            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
            {
                MedDocCtrl.ShowSysHelpFileForm();
            }
			GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
		}

		/// <summary>
        /// 处理病历系统关于菜单项的单击事件。
		/// </summary>
		/// <param name="sender">单击事件触发者。</param>
		/// <param name="e">事件数据。</param>
		private void mnuShowSystemAbout_Click(object sender, EventArgs e)
		{
            // Unlike the other handlers, About does not switch to the wait cursor.
            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
            {
                MedDocCtrl.ShowSystemAboutForm();
            }
		}
		#endregion // ● 菜单项单击事件
        #region ● 设计器生成的代码
        /// <summary>
        /// These fields remain null until InitializeComponent runs on the first opening of the
        /// drop-down.
        /// </summary>
        private ToolStripSeparator toolStripSeparator1;

        private MdsMenuItem mnuManageSimpleEle;
        private MdsMenuItem mnuManageComplexEle;
        private MdsMenuItem mnuManageVector;
        private MdsMenuItem mnuManageImage;
        private MdsMenuItem mnuSystemSettings;
        private MdsMenuItem mnuManageTemplet;
        private MdsMenuItem mnuSearchDocument;

        private MdsMenuItem mnuShowSysHelpFile;
        private MdsMenuItem mnuShowSystemAbout;
        //组件初始化
        private void InitializeComponent()
        {
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();

            this.mnuSystemSettings = new MdsMenuItem();

            this.mnuManageSimpleEle = new MdsMenuItem();
            this.mnuManageComplexEle = new MdsMenuItem();
            this.mnuManageVector = new MdsMenuItem();
            this.mnuManageImage = new MdsMenuItem();
            this.mnuSearchDocument = new MdsMenuItem();
            this.mnuManageTemplet = new MdsMenuItem();
            this.mnuShowSysHelpFile = new MdsMenuItem();
            this.mnuShowSystemAbout = new MdsMenuItem();
            // 
            // 绑定菜单项
            // 
            this.DropDownItems.AddRange(new ToolStripItem[]{
                this.mnuSearchDocument,
                this.mnuManageTemplet,
                this.mnuManageSimpleEle,
                this.mnuManageComplexEle,
                this.mnuManageImage,
                this.mnuManageVector,
                this.toolStripSeparator1,
                this.mnuSystemSettings,
                this.mnuShowSysHelpFile,
                this.mnuShowSystemAbout});
            // 
            // 结构化病历检索
            // 
            this.mnuSearchDocument.Name = "mnuSearchDocument";
            this.mnuSearchDocument.Text = "结构化病历检索";
            this.mnuSearchDocument.Image = global::JalleRix.MedDoc.Properties.Resources.SearchDoc;
            this.mnuSearchDocument.Click += new System.EventHandler(this.mnuSearchDocument_Click);
            // 
            // 大模板维护
            //  
            this.mnuManageTemplet.Name = "mnuManageTemplet";
            this.mnuManageTemplet.Text = "病历大模板维护";
            this.mnuManageTemplet.Click += new System.EventHandler(this.mnuManageTemplet_Click);
            // 
            // 简单元素库维护
            // 
            this.mnuManageSimpleEle.Name = "mnuManageSimpleEle";
            this.mnuManageSimpleEle.Text = "简单元素库维护";
            this.mnuManageSimpleEle.Click += new System.EventHandler(this.mnuManageSimpleEle_Click);
            // 
            // 复杂元素库维护
            // 
            this.mnuManageComplexEle.Name = "mnuManageComplexEle";
            this.mnuManageComplexEle.Text = "复杂元素库维护";
            this.mnuManageComplexEle.Click += new System.EventHandler(this.mnuManageComplexEle_Click);
            // 
            // 医疗图像库维护
            // 
            this.mnuManageImage.Name = "mnuManageImage";
            this.mnuManageImage.Text = "医学图像库维护";
            this.mnuManageImage.Click += new System.EventHandler(this.mnuManageImage_Click);
            //
            // 医学矢量图维护
            //
            this.mnuManageVector.Name = "mnuManageVector";
            this.mnuManageVector.Text = "医学矢量图维护";
            this.mnuManageVector.Click += new System.EventHandler(this.mnuManageVector_Click);
            // 
            // 系统设置
            // 
            this.mnuSystemSettings.Name = "mnuSystemSettings";
            this.mnuSystemSettings.Text = "系统设置(&O)...";
            this.mnuSystemSettings.Click += new System.EventHandler(this.mnuSystemSettings_Click);
            // 
            // 电子病历系统使用手册
            // 
            this.mnuShowSysHelpFile.Name = "mnuShowSysHelpFile";
            this.mnuShowSysHelpFile.Text = "系统用户手册";
            this.mnuShowSysHelpFile.Image = global::JalleRix.MedDoc.Properties.Resources.Help;
            this.mnuShowSysHelpFile.Click += new System.EventHandler(this.mnuShowSysHelpFile_Click);
            // 
            // 关于电子病历系统
            // 
            this.mnuShowSystemAbout.Name = "mnuShowSystemAbout";
            this.mnuShowSystemAbout.Text = "关于电子病历系统(&A)...";
            this.mnuShowSystemAbout.Click += new System.EventHandler(this.mnuShowSystemAbout_Click);
        }
        /// <summary>
        /// 为菜单项初始化快捷键
        /// </summary>
        private void InitializeShortcutKeys()
        {
            // This sets only the text shown beside the item, taken from KeysHelper for the
            // ShowHelp action. It does not assign ShortcutKeys.
            mnuShowSysHelpFile.ShortcutKeyDisplayString = KeysHelper.Instance.GetHotKeyText(KeysHelper.ActionName.ShowHelp);
        }
        #endregion
	}
}
