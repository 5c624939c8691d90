/*
 * Maps editor actions to fixed keyboard shortcuts and runs them against one medical-document
 * control, through a single shared instance. Initialize stores the control. The action table is
 * built on the first GetHotKey or PerformAction call and then reused. A key press goes to
 * PerformAction(Keys), which lets through only Ctrl, Alt or bare function-key presses, finds the
 * entry with an exactly equal key value and runs its handler under a wait cursor. Each handler
 * returns false when there is no live control or, for editing actions, no active document whose
 * editor has focus, so the caller can let the key fall through.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using JalleRix.Common;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Document;

namespace JalleRix.MedDoc.Utility
{
	/// <summary>
	/// 快捷键助手(单实例)
	/// </summary>
	internal class KeysHelper
	{
		/// <summary>
		/// Actions a caller can look up or run. VerfySignature has no entry in the table, so
		/// GetHotKey returns Keys.None for it and PerformAction(ActionName) returns false.
		/// </summary>
		public enum ActionName
		{
			CopyNoFormat,		// 拷贝, 不带格式
			CopyByFormat,		// 拷贝, 带格式	
			Cut,				// 剪切
			Paste,				// 粘贴
			Undo,				// 撤销
			Redo,				// 重做
			SetAsBold,			// 设为加粗
			SetAsItalic,		// 设为倾斜
			SetAsUnderline,		// 设为下划线
			SelectAll,			// 全选
			InsertPageBreaker,	// 插入分页符
			ConvertToText,		// 转换为文本
			InsertSpecialChar,	// 插入特殊字符
			ShowHelp,			// 帮助
			ShowSmallTemplet,	// 快速录入
			ShowPastDocList,	// 历史病历阅览
			SplitDocument,		// 分隔病程
			InsertDocument,		// 插入病历
			SelectAsFormatBrush,// 选中为格式刷
			ApplyFormatBrush,	// 应用格式刷
			SaveToDictionary,	// 改写单词入字典库
			RefreshShareInfo,	// 刷新共享数据
			FullScreen,			// 全屏切换
			ShowFindReplace,    // 查找替换
			CreateDocument,     // 新建病历
			EditDocument,       // 修改病历
			PrintDocument,      // 打印病历
			SaveDocument,       // 保存病历
			SaveAllDocuments,   // 保存当前窗口中的病历
			VerfySignature,     // 验证签名设置
		}

		/// <summary>
		/// 快捷键助手委托类
		/// </summary>
		/// <returns></returns>
		private delegate bool ActionHandler();

		#region 私有内部类

		/// <summary>
		/// Pairs one key combination with its handler. Keys holds the modifier flags OR-ed with the
		/// key code, and PerformAction(Keys) compares this whole value for equality.
		/// </summary>
		private class HotKey
		{
			private Keys m_eKeys;
			/// <summary>
			/// 快捷键
			/// </summary>
			public Keys Keys
			{
				get { return m_eKeys; }
				set { m_eKeys = value; }
			}

			private ActionHandler m_method;
			/// <summary>
			/// 快捷键处理函数
			/// </summary>
			public ActionHandler Method
			{
				get { return m_method; }
				set { m_method = value; }
			}

			/// <summary>
			/// 执行操作
			/// </summary>
			/// <returns></returns>
			public bool Execute() 
			{
				// A missing handler counts as not handled instead of throwing; otherwise the
				// handler's own result decides whether the key was consumed.
				return m_method != null && m_method();
			}

			/// <summary>
			/// 构造函数
			/// </summary>
			public HotKey()
			{
				
			}

			public HotKey(Keys keys, ActionHandler method)
			{
				this.m_eKeys = keys;
				this.m_method = method;
			}
		}

		#endregion

		/// <summary>
		/// Created on the first read of Instance and never replaced, so every caller shares one
		/// table and one control reference.
		/// </summary>
		private static KeysHelper m_Instance;

		/// <summary>
		/// Null until Initialize runs. Every handler checks it, directly or through FocusDocument,
		/// and returns false while it is null or disposed. It is also the target of the cursor
		/// changes.
		/// </summary>
		private MedDocCtrl m_MedDocCtrl;
		/// <summary>
		/// Null until first needed. LoadActionList fills it once, and nothing changes it
		/// afterwards.
		/// </summary>
		private Dictionary<ActionName, HotKey> m_lstActionList;

		/// <summary>
		/// 单实例方法
		/// </summary>
		public static KeysHelper Instance
		{
			get
			{
				if (m_Instance == null)
				{
					m_Instance = new KeysHelper();
				}
				return m_Instance;
			}
		}

		private KeysHelper()
		{
		}

		/// <summary>
		/// 初始化快捷键助手
		/// </summary>
		/// <param name="medDocCtrl"></param>
		public void Initialize(MedDocCtrl medDocCtrl)
		{
			// Can be called again to point the shortcuts at another control. The table need not be
			// rebuilt, because the handlers read this field each time they run.
			this.m_MedDocCtrl = medDocCtrl;
		}

		/// <summary>
		/// 加载方法列表
		/// </summary>
		private void LoadActionList()
		{
			// Dictionary.Add throws on a repeated ActionName, so each action appears once. The key
			// values are also all distinct, so the result of PerformAction(Keys) does not depend
			// on iteration order.
			m_lstActionList = new Dictionary<ActionName, HotKey>();
			m_lstActionList.Add(ActionName.CopyNoFormat, new HotKey(Keys.Control | Keys.C, CopyNoFormat));
			m_lstActionList.Add(ActionName.CopyByFormat, new HotKey(Keys.Control | Keys.D, CopyByFormat));
			m_lstActionList.Add(ActionName.Cut, new HotKey(Keys.Control | Keys.X, Cut));
			m_lstActionList.Add(ActionName.Paste, new HotKey(Keys.Control | Keys.V, Paste));
			m_lstActionList.Add(ActionName.Undo, new HotKey(Keys.Control | Keys.Z, Undo));
			m_lstActionList.Add(ActionName.Redo, new HotKey(Keys.Control | Keys.Y, Redo));
			m_lstActionList.Add(ActionName.SelectAll, new HotKey(Keys.Control | Keys.A, SelectAll));
			m_lstActionList.Add(ActionName.SetAsBold, new HotKey(Keys.Control | Keys.B, SetAsBold));
			m_lstActionList.Add(ActionName.SetAsItalic, new HotKey(Keys.Control | Keys.I, SetAsItalic));
			m_lstActionList.Add(ActionName.SetAsUnderline, new HotKey(Keys.Control | Keys.U, SetAsUnderline));
			m_lstActionList.Add(ActionName.ConvertToText, new HotKey(Keys.Control | Keys.Q, ConvertToText));
			// Back (0x08) | LButton (0x01) | MButton (0x04) gives 0x0D, which is the value of
			// Keys.Enter, so this binding is Ctrl+Enter.
			m_lstActionList.Add(ActionName.InsertPageBreaker, new HotKey(Keys.Control | Keys.Back | Keys.LButton | Keys.MButton, InsertPageBreaker));
			// Space (0x20) | LButton (0x01) | ShiftKey (0x10) gives 0x31, which is the value of
			// Keys.D1, so this binding is Ctrl+1.
			m_lstActionList.Add(ActionName.InsertSpecialChar, new HotKey(Keys.Control | Keys.Space | Keys.LButton | Keys.ShiftKey, InsertSpecialChar));
			// Function keys here carry no modifier bits, which lets them pass the F1 to F12 range
			// test in PerformAction(Keys).
			m_lstActionList.Add(ActionName.ShowHelp, new HotKey(Keys.F1, ShowHelp));
			m_lstActionList.Add(ActionName.ShowSmallTemplet, new HotKey(Keys.F2, ShowSmallTemplet));
			m_lstActionList.Add(ActionName.ShowPastDocList, new HotKey(Keys.F3, ShowPastDocList));
			m_lstActionList.Add(ActionName.SplitDocument, new HotKey(Keys.F4, SplitDocument));
			m_lstActionList.Add(ActionName.FullScreen, new HotKey(Keys.F5, FullScreen));
			m_lstActionList.Add(ActionName.SelectAsFormatBrush, new HotKey(Keys.F6, SelectAsFormatBrush));
			m_lstActionList.Add(ActionName.ApplyFormatBrush, new HotKey(Keys.F7, ApplyFormatBrush));
			m_lstActionList.Add(ActionName.SaveToDictionary, new HotKey(Keys.F8, SaveToDictionary));
			m_lstActionList.Add(ActionName.InsertDocument, new HotKey(Keys.F9, InsertDocument));
			m_lstActionList.Add(ActionName.RefreshShareInfo, new HotKey(Keys.F10, RefreshShareInfo));
			m_lstActionList.Add(ActionName.ShowFindReplace, new HotKey(Keys.Control | Keys.F, ShowFindReplace));
			m_lstActionList.Add(ActionName.CreateDocument, new HotKey(Keys.Control | Keys.O, CreateDocument));
			m_lstActionList.Add(ActionName.EditDocument, new HotKey(Keys.Control | Keys.E, EditDocument));
			m_lstActionList.Add(ActionName.PrintDocument, new HotKey(Keys.Control | Keys.P, PrintDocument));
			m_lstActionList.Add(ActionName.SaveDocument, new HotKey(Keys.Control | Keys.S, SaveDocument));
			// Differs from the Ctrl+S entry only by the Shift flag. Matching compares the whole
			// value, so Ctrl+S alone never reaches this handler.
			m_lstActionList.Add(ActionName.SaveAllDocuments, new HotKey(Keys.Control | Keys.Shift | Keys.S, SaveAllDocuments));
		}

		/// <summary>
		/// 获取当前的活动病历
		/// </summary>
		private IDocumentForm FocusDocument
		{
			get
			{
				if (this.m_MedDocCtrl == null || this.m_MedDocCtrl.IsDisposed)
				{
					return null;
				}
				
				// 没有病历或者病历没有焦点
				IDocumentForm doc = this.m_MedDocCtrl.ActiveDocument;
				// Editing shortcuts act only when the editor holds focus; ContainsFocus is also
				// true when a child control of the editor has it. Each read of this property
				// repeats the checks, and handlers read it several times.
				if (doc == null || !doc.MedEditor.ContainsFocus)
				{
					return null;
				}

				return doc;
			}
		}

		#region PublicMethods for KeysHelper

		/// <summary>
		/// 获取和处理的快捷键
		/// </summary>
		/// <param name="action"></param>
		/// <returns></returns>
		public Keys GetHotKey(ActionName action)
		{
			// Builds the table on first use, so this works before any PerformAction call.
			if (m_lstActionList == null)
			{
				LoadActionList();
			}

			if (m_lstActionList.ContainsKey(action))
			{
				return m_lstActionList[action].Keys;
			}

			return Keys.None;
		}

		/// <summary>
		/// 获取快捷键组合文本
		/// </summary>
		/// <param name="action"></param>
		/// <returns></returns>
		public string GetHotKeyText(ActionName action)
		{
			Keys hotKey = GetHotKey(action);
			if (hotKey == Keys.None)
			{
				return string.Empty;
			}
			else
			{
				// KeysConverter renders the flags as display text; for example, Control | Shift |
				// S becomes "Ctrl+Shift+S".
				return TypeDescriptor.GetConverter(typeof(Keys)).ConvertToString(hotKey);
			}
		}

		/// <summary>
		/// 执行快捷动作
		/// </summary>
		/// <param name="action"></param>
		public bool PerformAction(ActionName action)
		{
			if (m_lstActionList == null)
			{
				LoadActionList();
			}

			// 执行
			if (m_lstActionList.ContainsKey(action))
			{
				// The wait cursor is set before the handler and restored after it, so long actions
				// such as saving or printing show that work is in progress.
				GlobalMethods.UI.SetCursor(m_MedDocCtrl, Cursors.WaitCursor);
				bool isHandled = m_lstActionList[action].Execute();
				GlobalMethods.UI.SetCursor(m_MedDocCtrl, Cursors.Default);
				return isHandled;
			}

			return false;
		}

		/// <summary>
		/// 依据快捷键排除动作
		/// </summary>
		/// <param name="hotKey"></param>
		/// <returns></returns>
		public bool PerformAction(Keys hotKey)
		{
			// Only Ctrl or Alt combinations, or a bare F1 to F12, go on. A modified function key
			// such as Shift+F1 has high flag bits that put it outside the range. Plain typing keys
			// return false here without loading the table.
			bool isCKey = (hotKey & Keys.Control) == Keys.Control;
			bool isAKey = (hotKey & Keys.Alt) == Keys.Alt;
			bool isFKey = hotKey >= Keys.F1 && hotKey <= Keys.F12;
			if (!isCKey && !isAKey && !isFKey)
			{
				return false;
			}

			if (m_lstActionList == null)
			{
				LoadActionList();
			}

			// 是否处理
			foreach (KeyValuePair<ActionName, HotKey> kvp in m_lstActionList)
			{
				// Linear scan with exact equality. No entry includes Alt, so Alt combinations pass
				// the filter but find no match and return false.
				if (kvp.Value.Keys != hotKey)
				{
					continue;
				}

				// 执行
				GlobalMethods.UI.SetCursor(m_MedDocCtrl, Cursors.WaitCursor);
				bool isHandled = kvp.Value.Execute();
				GlobalMethods.UI.SetCursor(m_MedDocCtrl, Cursors.Default);
				return isHandled;
			}

			return false;
		}
		#endregion

		#region private method

		// 拷贝, 不带格式
		private bool CopyNoFormat()
		{
			if (FocusDocument == null)
			{
				return false;
			}

			// The false argument selects copying without formatting; CopyByFormat passes true.
			FocusDocument.MedEditor.Copy(false);
			return true;
		}

		// 拷贝, 带格式
		private bool CopyByFormat()
		{
			if (FocusDocument == null)
			{
				return false;
			}

			FocusDocument.MedEditor.Copy(true);
			return true;
		}

		private bool Cut()
		{
			if (FocusDocument == null)
			{
				return false;
			}

			FocusDocument.MedEditor.Cut();
			return true;
		}

		private bool Paste()
		{
			if (FocusDocument == null)
			{
				return false;
			}

			FocusDocument.MedEditor.Paste();
			return true;
		}

		private bool Undo()
		{
			if (FocusDocument == null)
			{
				return false;
			}

			FocusDocument.MedEditor.Undo();
			return true;
		}

		private bool Redo()
		{
			if (FocusDocument == null)
			{
				return false;
			}

			FocusDocument.MedEditor.Redo();
			return true;
		}

		private bool SetAsBold()
		{
			if (FocusDocument == null)
			{
				return false;
			}

			FocusDocument.MedEditor.SetAsBold();
			return true;
		}

		private bool SetAsItalic()
		{
			if (FocusDocument == null)
			{
				return false;
			}

			FocusDocument.MedEditor.SetAsItalic();
			return true;
		}

		private bool SetAsUnderline()
		{
			if (FocusDocument == null)
			{
				return false;
			}

			FocusDocument.MedEditor.SetAsUnderline();
			return true;
		}

		private bool SelectAll()
		{
			if (FocusDocument == null)
			{
				return false;
			}

			FocusDocument.MedEditor.SelectAll();
			return true;
		}

		private bool InsertPageBreaker()
		{
			if (FocusDocument == null)
			{
				return false;
			}

			FocusDocument.MedEditor.InsertPageBreak();
			return true;
		}

		private bool InsertSpecialChar()
		{
			if (FocusDocument == null)
			{
				return false;
			}

			// The focused document only gates this action; the control opens the special-character
			// form, not the editor.
			m_MedDocCtrl.ShowSpecialCharForm();
			return true;
		}

		private bool ConvertToText()
		{
			if (FocusDocument == null)
			{
				return false;
			}

			FocusDocument.MedEditor.ConvertElementToText();
			return true;
		}

		private bool ShowHelp()
		{
			// Help, quick-entry templates, past records, full screen, new document and save-all
			// need only a live control, so they work even when no editor has focus.
			if (this.m_MedDocCtrl == null || this.m_MedDocCtrl.IsDisposed)
			{
				return false;
			}

			m_MedDocCtrl.ShowSysHelpFileForm();
			return true;
		}

		private bool ShowSmallTemplet()
		{
			if (this.m_MedDocCtrl == null || this.m_MedDocCtrl.IsDisposed)
			{
				return false;
			}

			m_MedDocCtrl.ShowSmallTempletForm();
			return true;
		}

		private bool ShowPastDocList()
		{
			if (this.m_MedDocCtrl == null || this.m_MedDocCtrl.IsDisposed)
			{
				return false;
			}

			m_MedDocCtrl.ShowRefDocumentForm();
			return true;
		}

		private bool SplitDocument()
		{
			if (FocusDocument == null)
			{
				return false;
			}

			// Toggles the split state: a split editor is unsplit and an unsplit one is split.
			bool split = !FocusDocument.MedEditor.IsEditorSplit;
			FocusDocument.MedEditor.SplitDocument(split);
			return true;
		}

		private bool InsertDocument()
		{
			if (FocusDocument == null)
			{
				return false;
			}

			// When WritingBySerial is off, nothing is shown, but true is still returned, so the
			// key still counts as handled.
			if (SystemParam.Instance.SystemOption.WritingBySerial)
			{
				m_MedDocCtrl.ShowInsertDocumentForm();
			}
			return true;
		}

		private bool SelectAsFormatBrush()
		{
			if (FocusDocument == null)
			{
				return false;
			}

			FocusDocument.MedEditor.SelectAsFormatBrush();
			return true;
		}

		private bool ApplyFormatBrush()
		{
			if (FocusDocument == null)
			{
				return false;
			}

			FocusDocument.MedEditor.ApplyFormatBrush();
			return true;
		}

		private bool SaveToDictionary()
		{
			if (FocusDocument == null)
			{
				return false;
			}

			// Gated on a focused document, although the dictionary form is opened by the control.
			m_MedDocCtrl.ShowNewDictionaryForm();
			return true;
		}

		private bool RefreshShareInfo()
		{
			if (FocusDocument == null)
			{
				return false;
			}

			// Passes the focused document form itself to the binder, which re-applies the shared
			// structured data to it.
			StructBinder.Instance.HandleStructDataBind(FocusDocument);
			return true;
		}

		private bool FullScreen()
		{
			if (this.m_MedDocCtrl == null || this.m_MedDocCtrl.IsDisposed)
			{
				return false;
			}

			// Each press flips the control between full-screen and normal mode.
			this.m_MedDocCtrl.IsFullScreen = !this.m_MedDocCtrl.IsFullScreen;
			return true;
		}

		private bool ShowFindReplace()
		{
			if (FocusDocument == null)
			{
				return false;
			}

			// Like the other forms opened by the control, this needs a focused document first.
			m_MedDocCtrl.ShowFindReplaceForm();
			return true;
		}

		private bool CreateDocument()
		{
			if (this.m_MedDocCtrl == null || this.m_MedDocCtrl.IsDisposed)
			{
				return false;
			}

			this.m_MedDocCtrl.CreateDocument();
			return true;
		}

		private bool EditDocument()
		{
			if (FocusDocument == null)
			{
				return false;
			}
			// Works as a toggle. A saved document enters editing, and a document in Edit or Review
			// has its edit cancelled. Any other state is left alone, but the key still counts as
			// handled.
			if (FocusDocument.Document.DocState == DocumentState.Save)
			{
				m_MedDocCtrl.EditDocument();
			}
			else if (FocusDocument.Document.DocState == DocumentState.Edit
					|| FocusDocument.Document.DocState == DocumentState.Review)
			{
				m_MedDocCtrl.CancelEdit();
			}
			return true;
		}

		private bool PrintDocument()
		{
			if (FocusDocument == null)
			{
				return false;
			}

			// Acts on the control's current document rather than on the focused form, which serves
			// only as a gate here.
			m_MedDocCtrl.PrintDocument(true);
			return true;
		}

		private bool SaveDocument()
		{
			if (FocusDocument == null)
			{
				return false;
			}

			// Like printing, saving goes through the control once a focused document confirms that
			// an editor is active.
			m_MedDocCtrl.SaveDocument(true);
			return true;
		}

		private bool SaveAllDocuments()
		{
			if (this.m_MedDocCtrl == null || this.m_MedDocCtrl.IsDisposed)
			{
				return false;
			}

			// Needs only a live control, so Ctrl+Shift+S saves the window's documents even when no
			// editor has focus.
			m_MedDocCtrl.SaveAllDocuments();
			return true;
		}

		#endregion
	}
}
