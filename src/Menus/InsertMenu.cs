/*
 * Builds the Insert drop-down of the medical record editor the first time it opens. On every
 * opening it first disables all items, then turns them back on step by step, based on whether a
 * user is logged in, the active document's state and patient type, and a system option. Each click
 * handler checks that MedDocCtrl exists (most also need an active document) and shows a wait
 * cursor. It then calls Update, hands the work to a MedDocCtrl form method or the active
 * document's MedEditor, and restores the default cursor. The item fields stay null until
 * InitializeComponent runs, so all later code assumes the menu has opened at least once.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using JalleRix.Common;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Document;
using JalleRix.MedDoc.Utility;
using JalleRix.MedDoc.Menus;
using JalleRix.MedDoc.Properties;
using JalleRix.DataLayer;

namespace JalleRix.MedDoc.Menus
{
	/// <summary>
	/// 病历的插入工具菜单
	/// </summary>
	internal sealed class InsertMenu : MdsMenuItem
	{
		#region 菜单
		//子菜单
		private MdsMenuItem mnuInsertDocument;			//插入病历记录
		private MdsMenuItem mnuRefDocument;				//参考以往病历
		private MdsMenuItem mnuInsertLibImage;			//插入图像库图像
		private MdsMenuItem mnuInsertLocalImage;		//插入本地图像
		private MdsMenuItem mnuInsertVector;			//插入矢量图
		private MdsMenuItem mnuInsertExpression;		//插入医学公式
		private MdsMenuItem mnuInsertSmallTemplet;		//插入结构化小模板
		private MdsMenuItem mnuInsertOrder;				//导入医嘱
		private MdsMenuItem mnuInsertRx;				//门诊处方导入
		private MdsMenuItem mnuInsertTest;				//导入检验结果
		private MdsMenuItem mnuInsertExam;				//导入检查结果
		private MdsMenuItem mnuInsertVitalSigns;		//生命体征导入
		private MdsMenuItem mnuInsertDateTime;			//插入日期时间
		private MdsMenuItem mnuInsertSpecialChar;		//插入特殊字符
		private MdsMenuItem mnuInsertCommonTerm;		//插入常用医学术语
		private MdsMenuItem munInsertICD;				//插入ICD编码
		private MdsMenuItem mnuInsertLine;				//插入横线
		private MdsMenuItem mnuInsertPageBreak;			//插入分页符
		private MdsMenuItem mnuInsertSimpleElement;		//插入简单元素
		private MdsMenuItem mnuInsertComplexElement;	//插入复杂元素
		#endregion		

		#region 分隔符
		/// <summary>
		/// Separators split the drop-down into groups; toolStripSeparator1 is also shown or hidden
		/// together with mnuInsertDocument in OnDropDownOpened.
		/// </summary>
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripSeparator toolStripSeparator5;
		#endregion
		
		#region 菜单控件的初始化
		/// <summary>
		/// Creates every item, adds them in AddRange order (which is their on-screen order) and
		/// wires each Click handler. It runs only from OnDropDownOpening while the drop-down is
		/// empty; a second call would append a second full set of items, because AddRange adds
		/// rather than replaces.
		/// </summary>
		private void InitializeComponent()
		{
			//初始化分隔符
			this.toolStripSeparator1 = new ToolStripSeparator();
			this.toolStripSeparator2 = new ToolStripSeparator();
			this.toolStripSeparator3 = new ToolStripSeparator();
			this.toolStripSeparator4 = new ToolStripSeparator();
			this.toolStripSeparator5 = new ToolStripSeparator();
			
			//实例化插入菜单
			this.mnuInsertDocument = new MdsMenuItem();
			this.mnuRefDocument = new MdsMenuItem();
			this.mnuInsertTest = new MdsMenuItem();
			this.mnuInsertRx = new MdsMenuItem();
			this.mnuInsertOrder = new MdsMenuItem();
			this.mnuInsertExam = new MdsMenuItem();
			this.mnuInsertVitalSigns = new MdsMenuItem();
			this.mnuInsertExpression = new MdsMenuItem();
			this.mnuInsertLibImage = new MdsMenuItem();
			this.mnuInsertLocalImage = new MdsMenuItem();
			this.mnuInsertVector = new MdsMenuItem();
			this.mnuInsertSmallTemplet = new MdsMenuItem();
			this.mnuInsertDateTime = new MdsMenuItem();
			this.mnuInsertSpecialChar = new MdsMenuItem();
			this.mnuInsertCommonTerm = new MdsMenuItem();
			this.munInsertICD = new MdsMenuItem();
			this.mnuInsertSimpleElement = new MdsMenuItem();
			this.mnuInsertComplexElement = new MdsMenuItem();
			this.mnuInsertLine = new MdsMenuItem();
			this.mnuInsertPageBreak = new MdsMenuItem();
			this.DropDownItems.AddRange(new ToolStripItem[]{
							this.mnuInsertDocument,
							this.toolStripSeparator1,
							this.mnuRefDocument,
							this.mnuInsertExam,
							this.mnuInsertTest,
							this.mnuInsertRx,
							this.mnuInsertOrder,
							this.mnuInsertVitalSigns,
							this.mnuInsertSmallTemplet,
							this.toolStripSeparator2,
							this.mnuInsertSpecialChar,
							this.mnuInsertCommonTerm,
							this.munInsertICD,
							this.mnuInsertDateTime,
							this.toolStripSeparator3,
							this.mnuInsertExpression,
							this.mnuInsertVector,
							this.mnuInsertLocalImage,
							this.mnuInsertLibImage,
							this.toolStripSeparator4,
							this.mnuInsertSimpleElement,
							this.mnuInsertComplexElement,
							this.toolStripSeparator5,
							this.mnuInsertLine,
							this.mnuInsertPageBreak});
			#region 初始化菜单项
			
			//病历记录
			this.mnuInsertDocument.Name = "mnuSplitDocument";
			this.mnuInsertDocument.Text = "插入病历记录";
			this.mnuInsertDocument.ToolTipText = "插入病历记录\n在这里您可以在当前病历中插入一个子病历,比如在病程中插入查房记录";
			this.mnuInsertDocument.Image = JalleRix.MedDoc.Properties.Resources.InsertDocument;
			this.mnuInsertDocument.Click += new EventHandler(mnuInsertDocument_Click);
			//参考以往病历
			this.mnuRefDocument.Name = "mnuRefDocument";
			this.mnuRefDocument.Text = "参考以往病历";
			this.mnuRefDocument.ToolTipText = "参考以往病历\n从这里您可以查看当前病人历次就诊的所有病历文档";
			this.mnuRefDocument.Image = JalleRix.MedDoc.Properties.Resources.RefDoc;
			this.mnuRefDocument.Click += new EventHandler(mnuRefDocument_Click);
			//导入检验结果
			this.mnuInsertTest.Name = "mnuInsertTest";
			this.mnuInsertTest.Text = "导入检验结果";
			this.mnuInsertTest.Image = JalleRix.MedDoc.Properties.Resources.ImportLab;
			this.mnuInsertTest.Click += new EventHandler(mnuInsertTest_Click);
			//导入门诊处方
			this.mnuInsertRx.Name = "mnuInsertRx";
			this.mnuInsertRx.Text = "导入门诊处方";
			this.mnuInsertRx.Image = JalleRix.MedDoc.Properties.Resources.ImportRx;
			this.mnuInsertRx.Click += new EventHandler(mnuInsertRx_Click);
			//导入住院医嘱
			this.mnuInsertOrder.Name = "mnuInsertOrder";
			this.mnuInsertOrder.Text = "导入住院医嘱";
			this.mnuInsertOrder.Image = JalleRix.MedDoc.Properties.Resources.ImportOrder;
			this.mnuInsertOrder.Click += new EventHandler(mnuInsertOrder_Click);
			//导入检查报告
			this.mnuInsertExam.Name = "mnuInsertOrder";
			this.mnuInsertExam.Text = "导入检查结果";
			this.mnuInsertExam.Image = JalleRix.MedDoc.Properties.Resources.ImportExam;
			this.mnuInsertExam.Click += new EventHandler(mnuInsertExam_Click);
			//导入生命体征报告
			this.mnuInsertVitalSigns.Name = "mnuInsertVitalSigns";
			this.mnuInsertVitalSigns.Text = "导入生命体征";
			this.mnuInsertVitalSigns.Image = JalleRix.MedDoc.Properties.Resources.VitalSigns;
			this.mnuInsertVitalSigns.Click += new EventHandler(mnuInsertVitalSigns_Click);
			//插入医学公式
			this.mnuInsertExpression.Name = "mnuInsertExpression";
			this.mnuInsertExpression.Text = "插入医学公式";
			this.mnuInsertExpression.Click += new EventHandler(mnuInsertExpression_Click);
			//插入矢量图
			this.mnuInsertVector.Name = "mnuInsertVector";
			this.mnuInsertVector.Text = "插入医学矢量图";
			this.mnuInsertVector.Click += new EventHandler(mnuInsertVector_Click);
			//插入本地图像
			this.mnuInsertLocalImage.Name = "mnuInsertLocalImage";
			this.mnuInsertLocalImage.Text = "插入本地图像";
			this.mnuInsertLocalImage.Image = JalleRix.MedDoc.Properties.Resources.InsertImage;
			this.mnuInsertLocalImage.Click += new EventHandler(mnuInsertLocalImage_Click);
			//插入图像库图像
			this.mnuInsertLibImage.Name = "mnuInsertLibImage";
			this.mnuInsertLibImage.Text = "插入图像库图像";
			this.mnuInsertLibImage.Click += new EventHandler(mnuInsertLibImage_Click);
			//插入日期时间
			this.mnuInsertDateTime.Name = "mnuInsertDateTime";
			this.mnuInsertDateTime.Text = "插入日期时间";
			this.mnuInsertDateTime.Image = JalleRix.MedDoc.Properties.Resources.DateTime;
			this.mnuInsertDateTime.Click += new EventHandler(mnuInsertDateTime_Click);
			//插入特殊字符
			this.mnuInsertSpecialChar.Name = "mnuInsertSpecialChar";
			this.mnuInsertSpecialChar.Text = "插入特殊字符";
			this.mnuInsertSpecialChar.Image = JalleRix.MedDoc.Properties.Resources.SpecialChar;
			this.mnuInsertSpecialChar.Click += new EventHandler(mnuInsertSpecialChar_Click);
			//插入医学术语
			this.mnuInsertCommonTerm.Name = "mnuInsertCommonTerm";
			this.mnuInsertCommonTerm.Text = "插入医学术语";
			this.mnuInsertCommonTerm.Image = JalleRix.MedDoc.Properties.Resources.MedTerm;
			this.mnuInsertCommonTerm.Click += new EventHandler(mnuInsertCommonTerm_Click);
			//插入ICD
			this.munInsertICD.Name = "munInsertICD";
			this.munInsertICD.Text = "插入ICD诊断";
			this.munInsertICD.Image = JalleRix.MedDoc.Properties.Resources.ICD;
			this.munInsertICD.Click += new EventHandler(munInsertICD_Click);
			//插入结构化小模板
			this.mnuInsertSmallTemplet.Name = "mnuInsertSmallTemplet";
			this.mnuInsertSmallTemplet.Text = "结构化小模板";
			this.mnuInsertSmallTemplet.ToolTipText = "插入结构化小模板\n在这里您可以针对病历中某一部分内容制作和导入模板";
			this.mnuInsertSmallTemplet.Image = JalleRix.MedDoc.Properties.Resources.ImportSmallTemplet;
			this.mnuInsertSmallTemplet.Click += new EventHandler(mnuInsertSmallTemplet_Click);
			//插入简单元素
			this.mnuInsertSimpleElement.Name = "mnuInsertSimpleElement";
			this.mnuInsertSimpleElement.Text = "插入简单元素";
			this.mnuInsertSimpleElement.Image = JalleRix.MedDoc.Properties.Resources.InsertElement; 
			this.mnuInsertSimpleElement.ToolTipText = "插入简单元素\n在这里您可以选择插入一个简单选项类型的元素到病历中";
			this.mnuInsertSimpleElement.Click += new EventHandler(mnuInsertSimpleElement_Click);
			//插入复杂元素
			this.mnuInsertComplexElement.Name = "mnuInsertComplexElement";
			this.mnuInsertComplexElement.Text = "插入复杂元素";
			this.mnuInsertComplexElement.ToolTipText = "插入复杂元素\n在这里您可以选择插入一个复杂选项类型的元素到病历中";
			this.mnuInsertComplexElement.Click += new EventHandler(mnuInsertComplexElement_Click);
			//插入横线
			this.mnuInsertLine.Name = "mnuInsertLine";
			this.mnuInsertLine.Text = "插入一条横线";
			this.mnuInsertLine.Click += new EventHandler(mnuInsertLine_Click);
			//插入分页符
			this.mnuInsertPageBreak.Name = "mnuInsertPageBreak";
			this.mnuInsertPageBreak.Text = "插入硬分页符";
			this.mnuInsertPageBreak.Click += new EventHandler(mnuInsertPageBreak_Click);
			#endregion
		}
		/// <summary>
		/// 初始化菜单项的快捷键
		/// </summary>
		private void InitializeShortcutKeys()
		{
			// ShortcutKeyDisplayString only sets the text shown beside an item and does not bind a
			// key. Just five items get a text here, taken from KeysHelper for the matching action;
			// the other items show none.
			this.mnuInsertDocument.ShortcutKeyDisplayString = 
				KeysHelper.Instance.GetHotKeyText(KeysHelper.ActionName.InsertDocument);
			this.mnuRefDocument.ShortcutKeyDisplayString = 
				KeysHelper.Instance.GetHotKeyText(KeysHelper.ActionName.ShowPastDocList);
			this.mnuInsertSmallTemplet.ShortcutKeyDisplayString = 
				KeysHelper.Instance.GetHotKeyText(KeysHelper.ActionName.ShowSmallTemplet);
			this.mnuInsertPageBreak.ShortcutKeyDisplayString = 
				KeysHelper.Instance.GetHotKeyText(KeysHelper.ActionName.InsertPageBreaker);
			this.mnuInsertSpecialChar.ShortcutKeyDisplayString = 
				KeysHelper.Instance.GetHotKeyText(KeysHelper.ActionName.InsertSpecialChar);
		}
		
		public InsertMenu()
		{
			this.Name = "menuInsert";
			this.Text = "插入(&I)";
		}
		#endregion		

		#region 响应菜单项被点击以后发生的事件
		/// <summary>
		/// 响应病历记录菜单
		/// </summary>
		private void mnuInsertDocument_Click(object sender, System.EventArgs e)
		{
			// Unlike most handlers here, this one does not need an active document; it only needs
			// a control that is still alive.
			if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
			{
				return;
			}

			// The cursor is switched around the form call so the user sees a wait cursor while the
			// form is prepared. This handler does not call Update before showing the form, unlike
			// the others.
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
			this.MedDocCtrl.ShowInsertDocumentForm();
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
		}

		/// <summary>
		/// 显示参考以往病历窗口
		/// </summary>
		private void mnuRefDocument_Click(object sender, System.EventArgs e)
		{
			if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
			{
				return;
			}

			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
			// Update on the control runs before the form opens, so any pending redraw of the
			// editor finishes before the wait begins.
			this.MedDocCtrl.Update();
			this.MedDocCtrl.ShowRefDocumentForm();
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);		
		}

		/// <summary>
		/// 响应导入检验结果菜单
		/// </summary>
		private void mnuInsertTest_Click(object sender, System.EventArgs e)
		{
			// The import handlers need an active document because the imported content goes into
			// it; this matches OnDropDownOpened, which only enables these items when a writable
			// document is active.
			if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
			{
				return;
			}
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
			this.MedDocCtrl.Update();
			this.MedDocCtrl.ShowTestImportForm();
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
		}

		/// <summary>
		/// 响应导入门诊处方菜单
		/// </summary>
		private void mnuInsertRx_Click(object sender, System.EventArgs e)
		{
			if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
			{
				return;
			}
			
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
			this.MedDocCtrl.Update();
			this.MedDocCtrl.ShowRxImportForm();
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
		}

		/// <summary>
		/// 响应导入医嘱菜单
		/// </summary>
		private void mnuInsertOrder_Click(object sender, System.EventArgs e)
		{
			if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
			{
				return;
			}
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
			this.MedDocCtrl.Update();
			this.MedDocCtrl.ShowOrderImportForm();
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
		}
		/// <summary>
		/// 响应导入检查报告菜单
		/// </summary>		
		private void mnuInsertExam_Click(object sender, System.EventArgs e)
		{
			if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
			{
				return;
			}

			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
			this.MedDocCtrl.Update();
			this.MedDocCtrl.ShowExamImportForm();
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
		}

		private void mnuInsertVitalSigns_Click(object sender, System.EventArgs e)
		{
			if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
			{
				return;
			}

			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
			this.MedDocCtrl.Update();
			this.MedDocCtrl.ShowVitalSignsImportForm();
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
		}

		/// <summary>
		/// 响应插入医学公式菜单
		/// </summary>
		private void mnuInsertExpression_Click(object sender, System.EventArgs e)
		{
			if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
			{
				return;
			}

			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
			this.MedDocCtrl.Update();
			// Work in this group goes straight to the active document's MedEditor rather than
			// through a MedDocCtrl form method.
			this.MedDocCtrl.ActiveDocument.MedEditor.InsertExpression();
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);	
		}
		/// <summary>
		/// 响应插入图像库图片
		/// </summary>		
		private void mnuInsertLibImage_Click(object sender, System.EventArgs e)
		{
			if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
			{
				return;
			}

			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
			this.MedDocCtrl.Update();
			this.MedDocCtrl.ActiveDocument.MedEditor.InsertLibImage();
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);	
		}
		/// <summary>
		/// 响应插入本地图片
		/// </summary>	
		private void mnuInsertLocalImage_Click(object sender, System.EventArgs e)
		{
			if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
			{
				return;
			}
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
			this.MedDocCtrl.Update();
			this.MedDocCtrl.ActiveDocument.MedEditor.InsertLocalImage();
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);			
		}
		/// <summary>
		/// 响应插入矢量图菜单
		/// </summary>	
		private void mnuInsertVector_Click(object sender, System.EventArgs e)
		{
			if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
			{
				return;
			}
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
			this.MedDocCtrl.Update();
			this.MedDocCtrl.ActiveDocument.MedEditor.InsertVector();
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
		}

		/// <summary>
		/// 插入一条横线
		/// </summary>
		private void mnuInsertLine_Click(object sender, System.EventArgs e)
		{
			if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
			{
				return;
			}			

			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
			this.MedDocCtrl.Update();			
			this.MedDocCtrl.ActiveDocument.MedEditor.InsertLine();
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
		}

		/// <summary>
		/// 响应插入分页符菜单
		/// </summary>
		private void mnuInsertPageBreak_Click(object sender, System.EventArgs e)
		{
			if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
			{
				return;
			}			

			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
			this.MedDocCtrl.Update();			
			this.MedDocCtrl.ActiveDocument.MedEditor.InsertPageBreak();
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
		}

		/// <summary>
		/// 插入日期时间
		/// </summary>
		private void mnuInsertDateTime_Click(object sender, System.EventArgs e)
		{
			if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
			{
				return;
			}

			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
			this.MedDocCtrl.Update();
			// Date/time, special characters, terms and ICD lookup go through MedDocCtrl form
			// methods, which pick the value to insert; the MedEditor is not called here directly.
			this.MedDocCtrl.ShowDateTimeForm();
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);			
		}
		
		/// <summary>
		/// 响应插入特殊符号菜单
		/// </summary>
		private void mnuInsertSpecialChar_Click(object sender, System.EventArgs e)
		{
			if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
			{
				return;
			}
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
			this.MedDocCtrl.Update();
			this.MedDocCtrl.ShowSpecialCharForm();
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
		}

		/// <summary>
		/// 响应插入医学术语菜单
		/// </summary>
		private void mnuInsertCommonTerm_Click(object sender, System.EventArgs e)
		{
			if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
			{
				return;
			}
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
			this.MedDocCtrl.Update();
			this.MedDocCtrl.ShowCommonTermForm();
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
		}

		/// <summary>
		/// 响应插入ICD菜单
		/// </summary>
		private void munInsertICD_Click(object sender, System.EventArgs e)
		{
			if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
			{
				return;
			}
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
			this.MedDocCtrl.Update();
			this.MedDocCtrl.ShowIcdQueryForm();
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
		}

		/// <summary>
		/// 插入结构化小模板菜单项
		/// </summary>
		private void mnuInsertSmallTemplet_Click(object sender, System.EventArgs e)
		{
			// Only a null check: OnDropDownOpened enables this item for any logged-in user, even
			// with no active document, so the handler does not require one.
			if (this.MedDocCtrl == null)
			{
				return;
			}

			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
			this.MedDocCtrl.Update();
			this.MedDocCtrl.ShowSmallTempletForm();
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
		}

		private void mnuInsertSimpleElement_Click(object sender, EventArgs e)
		{
			// Simple and complex elements follow the same guard and cursor pattern and call
			// MedEditor directly.
			if(this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
				return;
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
			this.MedDocCtrl.Update();	
			this.MedDocCtrl.ActiveDocument.MedEditor.InsertSimpleElement();
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
		}

		private void mnuInsertComplexElement_Click(object sender, EventArgs e)
		{
			if(this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
				return;
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
			this.MedDocCtrl.Update();	
			this.MedDocCtrl.ActiveDocument.MedEditor.InsertComplexElement();
			GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
		}
		#endregion

		protected override void OnDropDownOpening(EventArgs e)
		{
			base.OnDropDownOpening (e);
			// An empty item list means this is the first opening, so the items are built and their
			// shortcut texts filled in once, lazily. Later openings skip this because the list
			// then holds 25 entries.
			if(this.DropDownItems.Count <= 0)
			{
				this.InitializeComponent();
				this.InitializeShortcutKeys();
			}
		}

		/// <summary>
		/// 当插入菜单下拉菜单一显示, 对菜单项权限进行设定
		/// </summary>
		protected override void OnDropDownOpened(EventArgs e)
		{
			// This relies on OnDropDownOpening having run before it, so every field is already
			// created.
			base.OnDropDownOpened (e);

			//先将菜单都设置为不可用
			if (this.toolStripSeparator1.Visible)
			{
				// Starting from everything hidden or disabled means each early return below leaves
				// only what the earlier steps allowed. The Visible checks before each assignment
				// only change the item when its value differs.
				this.toolStripSeparator1.Visible = false;
			}
			if (this.mnuInsertDocument.Visible)
			{
				this.mnuInsertDocument.Visible = false;
			}
			if (this.mnuInsertDocument.Enabled)
			{
				this.mnuInsertDocument.Enabled = false;
			}
			this.mnuRefDocument.Enabled = false;
			this.mnuInsertTest.Enabled = false;
			this.mnuInsertRx.Enabled = false;
			this.mnuInsertOrder.Enabled = false;			
			this.mnuInsertExam.Enabled = false;
			this.mnuInsertVitalSigns.Enabled = false;
			this.mnuInsertExpression.Enabled = false;
			this.mnuInsertLibImage.Enabled = false;
			this.mnuInsertLocalImage.Enabled = false;		
			this.mnuInsertVector.Enabled = false;
			this.mnuInsertSmallTemplet.Enabled = false;
			this.mnuInsertDateTime.Enabled = false;
			this.mnuInsertSpecialChar.Enabled = false;
			this.mnuInsertCommonTerm.Enabled = false;
			this.munInsertICD.Enabled = false;
			this.mnuInsertSimpleElement.Enabled = false;
			this.mnuInsertComplexElement.Enabled = false;
			this.mnuInsertLine.Enabled = false;
			this.mnuInsertPageBreak.Enabled = false;

			//用户此时还没登录成功则直接退出
			if (SystemParam.Instance.UserInfo == null)
			{
				// With no logged-in user every item stays disabled.
				return;
			}
			//'诊疗'和'病案管理'菜单都要用到病历的插入菜单
			this.mnuRefDocument.Enabled = true;
			this.mnuInsertSmallTemplet.Enabled = true;

			// The reference-record and small-template items are now enabled, and they stay enabled
			// even if the checks below return early.
			if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
			{
				return;
			}

			// A missing document, or one in ReadOnly or Urgent state, stops here, so all
			// content-insertion items stay disabled. For example, opening the menu over a ReadOnly
			// record leaves only the reference-record and small-template items usable.
			IDocumentForm documentForm = this.MedDocCtrl.ActiveDocument;
			
			//过滤掉不可写状态的病历文档
			if (documentForm == null || 
				documentForm.Document == null || 
                documentForm.Document.DocState == DocumentState.ReadOnly||
				documentForm.Document.DocState == DocumentState.Urgent)
			{
				return;
			}

			// Only a writable active document reaches this point, so every insertion item is
			// enabled here.
			this.mnuInsertTest.Enabled = true;
			this.mnuInsertRx.Enabled = true;
			this.mnuInsertOrder.Enabled = true;			
			this.mnuInsertExam.Enabled = true;
			this.mnuInsertVitalSigns.Enabled = true;
			this.mnuInsertExpression.Enabled = true;
			this.mnuInsertLibImage.Enabled = true;
			this.mnuInsertLocalImage.Enabled = true;
			this.mnuInsertVector.Enabled = true;			
			this.mnuInsertDateTime.Enabled = true;
			this.mnuInsertSpecialChar.Enabled = true;
			this.munInsertICD.Enabled = true;
			this.mnuInsertCommonTerm.Enabled = true;
			this.mnuInsertSimpleElement.Enabled = true;
			this.mnuInsertComplexElement.Enabled = true;
			this.mnuInsertLine.Enabled = true;
			this.mnuInsertPageBreak.Enabled = true;
			
			// The vector and image-library items are shown only for inpatient documents and hidden
			// for any other patient type. On the early-return paths above their visibility is not
			// touched, so they keep the state from the last full pass but remain disabled.
			if (documentForm.DocumentType == PatientType.Inpatient)
			{
				if (!this.mnuInsertVector.Visible)
				{
					this.mnuInsertVector.Visible = true;
				}				
				if (!this.mnuInsertLibImage.Visible)
				{
					this.mnuInsertLibImage.Visible = true;
				}	
			}
			else
			{
				if (this.mnuInsertVector.Visible)
				{
					this.mnuInsertVector.Visible = false;
				}				
				if (this.mnuInsertLibImage.Visible)
				{
					this.mnuInsertLibImage.Visible = false;
				}
			}

			// WritingBySerial controls whether the insert-record item and its separator appear.
			// Both were hidden at the start, so they reappear only on this full path and only when
			// the option is true.
			bool bSerial = SystemParam.Instance.SystemOption.WritingBySerial;
			//如果病历参数表和菜单的设置不一致时才修改菜单
			if (this.mnuInsertDocument.Visible != bSerial)
			{
				this.mnuInsertDocument.Visible = bSerial;
			}
			if (this.toolStripSeparator1.Visible != bSerial)
			{
				this.toolStripSeparator1.Visible = bSerial;
			}	
			// The insert-record item is enabled only when it is visible, so a hidden item also
			// stays disabled from the reset at the start.
			if (this.mnuInsertDocument.Visible)
			{
				this.mnuInsertDocument.Enabled = true;
			}
		}
	}
}
