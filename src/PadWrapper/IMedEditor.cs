/*
 * The common contract every document processor's editing control implements, so the rest of the
 * program can edit, format, build tables, work with elements, search, page, print and export
 * without knowing which processor is behind it. Most operations return a short status; callers
 * such as CalcHelper treat a nonzero value as failure. Events report back to the host: document
 * edits, style changes at the insertion point, clicks for the format brush, and a cancellable
 * notice before pasting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using JalleRix.DataLayer;
using JalleRix.MedQC;

namespace JalleRix.PadWrapper
{
    /// <summary>
    /// 病历编辑器接口,各文档处理器(宝典、醒目、Word、EMRPadX)的编辑控件均实现此接口
    /// </summary>
    public interface IMedEditor : IDisposable
    {
        #region 控件状态
        /// <summary>
        /// CalcHelper checks this before touching an editor, because a closed document form can
        /// still be referenced.
        /// </summary>
        bool IsDisposed { get; }
        bool Focused { get; }
        bool ContainsFocus { get; }
        bool Focus();

        /// <summary>
        /// 文档是否已被修改
        /// </summary>
        bool IsModified { get; set; }

        /// <summary>
        /// 是否显示修订痕迹
        /// </summary>
        bool ShowTrace { get; set; }

        /// <summary>
        /// 是否处于分栏显示状态
        /// </summary>
        bool IsEditorSplit { get; }

        /// <summary>
        /// 是否触发EditorClick事件(格式刷使用)
        /// </summary>
        bool ClickEventEnabled { get; set; }

        /// <summary>
        /// 格式刷
        /// </summary>
        FormatBrush FormatBrush { get; }

        /// <summary>
        /// 插入点处的文本样式
        /// </summary>
        TextStyle TextStyle { get; }

        /// <summary>
        /// 插入点处的段落样式
        /// </summary>
        ParagraphStyle ParagraphStyle { get; }

        /// <summary>
        /// 页面设置
        /// </summary>
        PageSettings PageSettings { get; }

        /// <summary>
        /// 页面缩放比例,如"100%"
        /// </summary>
        string PageZoom { get; }
        #endregion

        #region 事件
        /// <summary>
        /// Raised only while ClickEventEnabled is true; the format brush uses it to apply
        /// formatting where the user clicks.
        /// </summary>
        event EventHandler EditorClick;
        /// <summary>
        /// CalcHelper handles this event and calls SetElementValue from within its handler.
        /// </summary>
        event DocumentChangedHandler DocumentChanged;
        event EventHandler TraceStyleChanged;
        event ParagraphStyleChangedHandler ParagraphStyleChanged;
        event TextStyleChangedHandler TextStyleChanged;
        /// <summary>
        /// Subscribers can set CancelEventArgs.Cancel to stop the paste.
        /// </summary>
        event CancelEventHandler BeforePaste;
        #endregion

        #region 编辑
        short Undo();
        short Redo();
        short Cut();
        short Copy(bool bWithFormat);
        short Paste();
        short SelectPaste();
        short SelectAll();
        string GetSelectedText();
        /// <summary>
        /// The plain text comes back through the ref argument; CalcHelper searches it for height,
        /// weight and the BMI element.
        /// </summary>
        short GetPureTextData(ref string szDocText);
        short InsertString(string szText);
        short InsertLineBreak();
        short InsertPageBreak();
        short InsertLine();
        short InsertExpression();
        short InsertVector();
        short InsertLocalImage();
        short InsertLibImage();
        short ShowParagraphEof();
        short SplitDocument(bool bSplit);
        short SetCursorPos(bool bDocEnd);
        #endregion

        #region 格式
        short SetTextFont(string szFontName, float fFontSize);
        short SetAsBold();
        short SetAsItalic();
        short SetAsUnderline();
        short SetTextColor(Color color);
        short SetTextScript(ScriptStyle scriptStyle);
        short SetParagraphAlign(AlignStyle alignStyle);
        short SetLineSpace(int nLineSpace);
        short ShowFontDialog();
        short ShowColorDialog();
        short ShowParagraphProperty();
        /// <summary>
        /// Call this first to pick up the format, then ApplyFormatBrush. FormatBrush.Behavior tells
        /// whether the brush stays active after one use.
        /// </summary>
        short SelectAsFormatBrush();
        short ApplyFormatBrush();
        #endregion

        #region 表格
        short InsertTable();
        short ShowTablePropety();
        short InsertRowUp();
        short InsertRowUnder();
        short InsertColLeft();
        short InsertColRight();
        short DeleteRow();
        short DeleteColumn();
        short DeleteTable();
        short SelectTable();
        short SelectRow();
        short SelectColumn();
        short SelectCell();
        short SetCellAlignTop();
        short SetCellAlignCenter();
        short SetCellAlignBottom();
        short ShowCellBorderTop();
        short ShowCellBorderBottom();
        short ShowCellBorderLeft();
        short ShowCellBorderRight();
        short ShowCellBorderAll();
        short ShowCellBorderNone();
        short SplitCell();
        short MergeCell();
        short ShowTableLine();
        #endregion

        #region 元素
        short InsertSimpleElement();
        short InsertComplexElement();
        short ShowSimpleElementLib();
        short ShowComplexElementLib();
        short ShowMedVectoryLib();
        short ShowMedPictureLib();
        short ShowElementProperty();
        short DeleteCurrentElement();
        short ConvertElementToText();

        /// <summary>
        /// 按绑定数据("元素名=值|元素名=值|")设置元素的值
        /// </summary>
        short SetElementValue(string szBindData, bool bOverwrite);
        /// <summary>
        /// Defects found are returned through the ref list.
        /// </summary>
        short CheckElementBugs(ref List<ElementBugInfo> lstElementBugs);
        short LocateToElement(string szElementType, string szElementID, string szElementName);
        #endregion

        #region 查找定位
        short FindNextText(string szFindText);
        short ReplaceText(string szFindText, string szReplaceText, bool bReplaceAll);
        short LocateToText(string szText, int nIndex);
        short LocateToDocument(string szDocID);
        #endregion

        #region 页面、打印与导出
        short GetCurrentPageNo(out int nPageNo);
        short SetPageZoom(string szPageZoom);
        /// <summary>
        /// Returns the chosen settings instead of a status code.
        /// </summary>
        PageSettings ShowPageSettingsDialog();
        short SetPageSettings(PageSettings pageSettings);
        short PreviewDocument();
        short SaveDocument(string szFileName);
        short ExportAsHtml(string szFileName);
        #endregion
    }
}
