/*
 * Base toolbar for the editor that turns events from the document control and from the active
 * document's editor into empty virtual hooks for subclasses to override. Setting MedDocCtrl
 * subscribes to the control's state, system-info and active-document events. Each time the active
 * document changes, the toolbar first calls the style and change hooks with that editor's current
 * values and then subscribes to that editor's events, so buttons start in the right state and
 * follow later edits. WndProc lets a click on an inactive window reach the toolbar instead of
 * being used up by activation.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;

using JalleRix.Common;
using JalleRix.MedDoc.Document;
using JalleRix.MedDoc.DockForms;

using JalleRix.PadWrapper;
using JalleRix.PadWrapper.DataBind;

namespace JalleRix.MedDoc.ToolBars
{
    /// <summary>
    /// MedDoc工具条控件基类
    /// </summary>
    internal class MdsToolStrip : ToolStrip
    {
        #region 常量
        /// <summary>
        /// Win32 WM_MOUSEACTIVATE message and its reply codes, used in WndProc.
        /// </summary>
        private const int WM_MOUSEACTIVATE = 0x21;
        private const int MA_ACTIVATE = 1;
        private const int MA_ACTIVATEANDEAT = 2;
        #endregion

        #region 构造和销毁
        public MdsToolStrip()
        {
            // Fixed renderer, light gray background and automatic sizing with overflow are set for
            // every toolbar built on this class.
            this.Renderer = new ToolBarRenderer();

            this.BackColor = Color.FromArgb(240, 240, 240);
            this.Dock = DockStyle.None;
            this.AutoSize = true;
            this.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
        }
        #endregion

        #region 成员变量和属性
        /// <summary>
        /// 病历编辑器控件实例
        /// </summary>
        protected MedDocCtrl medDocCtrl = null;
        public virtual MedDocCtrl MedDocCtrl
        {
            get { return medDocCtrl; }
            // Each assignment of a non-null control adds another set of handlers, so it should be
            // assigned once per control; assigning null only clears the field.
            set
            {
                medDocCtrl = value;
                if (medDocCtrl == null)
                {
                    return;
                }

                medDocCtrl.DocStateChanged += new EventHandler(MedDocCtrl_DocStateChanged);
                medDocCtrl.SysInfoChanged += new EventHandler(MedDocCtrl_SysInfoChanged);
                medDocCtrl.ActiveDocumentChanged += new EventHandler(MedDocCtrl_ActiveDocumentChanged);
            }
        }
        #endregion

        #region 内部方法
        /// <summary>
        /// Returns null when no control is set or the control has been disposed, and subclasses
        /// must handle that case.
        /// </summary>
        protected IDocumentForm GetActiveDocument()
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return null;
            }

            return this.MedDocCtrl.ActiveDocument;
        }

        /// <summary>
        /// These private handlers only forward the event to the matching protected virtual hook.
        /// </summary>
        private void MedDocCtrl_DocStateChanged(object sender, EventArgs e)
        {
            OnDocumentStateChanged(e);
        }
        private void MedDocCtrl_SysInfoChanged(object sender, EventArgs e)
        {
            OnSysInfoChanged(e);
        }
        private void MedDocCtrl_ActiveDocumentChanged(object sender, EventArgs e)
        {
            OnActiveDocumentChanged(e);
        }

        private void MedEditor_EditorClick(object sender, EventArgs e)
        {
            OnDocumentClick(e);
        }
        private void MedEditor_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            OnDocumentChanged(e);
        }
        private void MedEditor_TraceStyleChanged(object sender, EventArgs e)
        {
            OnTraceStyleChanged(e);
        }
        private void MedEditor_ParagraphStyleChanged(object sender, ParagraphStyleEventArgs e)
        {
            OnParagraphStyleChanged(e);
        }
        private void MedEditor_TextStyleChanged(object sender, TextStyleEventArgs e)
        {
            OnTextStyleChanged(e);
        }

        #endregion

        #region 响应方法
        protected virtual void OnDocumentStateChanged(EventArgs e)
        {
        }
        protected virtual void OnSysInfoChanged(EventArgs e)
        {
        }
        /// <summary>
        /// With no active document, only UpdateButtonState runs, so subclasses disable or reset
        /// their buttons there.
        /// </summary>
        protected virtual void OnActiveDocumentChanged(EventArgs e)
        {
            IDocumentForm activeDoc = GetActiveDocument();
            if (activeDoc == null)
            {
                UpdateButtonState();
                return;
            }

            // 触动标准事件，初始化ToolStrip工具条的参数
            OnDocumentChanged(new DocumentChangedEventArgs(activeDoc.MedEditor.IsModified));
            OnTraceStyleChanged(EventArgs.Empty);
            OnParagraphStyleChanged(new ParagraphStyleEventArgs(activeDoc.MedEditor.ParagraphStyle));
            OnTextStyleChanged(new TextStyleEventArgs(activeDoc.MedEditor.TextStyle));

            // 设置一般文档变化时响应事件处理
            DocumentChangedHandler documentChangedHandler = new DocumentChangedHandler(MedEditor_DocumentChanged);
            EventHandler traceStyleChangedHandler = new EventHandler(MedEditor_TraceStyleChanged);
            ParagraphStyleChangedHandler paragraphStyleHandler = new ParagraphStyleChangedHandler(MedEditor_ParagraphStyleChanged);
            TextStyleChangedHandler textStyleHandler = new TextStyleChangedHandler(MedEditor_TextStyleChanged);
            EventHandler editorClickHandler = new EventHandler(MedEditor_EditorClick);
            // Removing before adding keeps an editor that becomes active again from getting a
            // second set of handlers, because a new delegate for the same method and instance is
            // equal to the one added earlier.
            activeDoc.MedEditor.EditorClick -= editorClickHandler;
            activeDoc.MedEditor.DocumentChanged -= documentChangedHandler;
            activeDoc.MedEditor.TraceStyleChanged -= traceStyleChangedHandler;
            activeDoc.MedEditor.ParagraphStyleChanged -= paragraphStyleHandler;
            activeDoc.MedEditor.TextStyleChanged -= textStyleHandler;

            activeDoc.MedEditor.EditorClick += editorClickHandler;
            activeDoc.MedEditor.DocumentChanged += documentChangedHandler;
            activeDoc.MedEditor.TraceStyleChanged += traceStyleChangedHandler;
            activeDoc.MedEditor.ParagraphStyleChanged += paragraphStyleHandler;
            activeDoc.MedEditor.TextStyleChanged += textStyleHandler;
        }

        /// <summary>
        /// Hooks left empty on purpose; subclasses override only the ones they need.
        /// </summary>
        protected virtual void UpdateButtonState()
        {
        }

        protected virtual void OnDocumentClick(EventArgs e)
        {
        }
        protected virtual void OnDocumentChanged(DocumentChangedEventArgs e)
        {
        }
        protected virtual void OnTraceStyleChanged(EventArgs e)
        {
        }
        protected virtual void OnParagraphStyleChanged(ParagraphStyleEventArgs e)
        {
        }
        protected virtual void OnTextStyleChanged(TextStyleEventArgs e)
        {
        }

        #endregion

        #region base members override

        /// <summary>
        /// Processes Windows messages.
        /// </summary>
        /// <param name="m">The Windows <see cref="Message"/> to process.</param>
        protected override void WndProc(ref Message m)
        {
            // When the base handler answers MA_ACTIVATEANDEAT, the reply is changed to MA_ACTIVATE
            // so the click that activates the window is not thrown away and also reaches the
            // toolbar item.
            base.WndProc(ref m);
            if (m.Msg == WM_MOUSEACTIVATE && m.Result == (IntPtr)MA_ACTIVATEANDEAT)
            {
                m.Result = (IntPtr)MA_ACTIVATE;
            }
        }

        #endregion

    }
}
