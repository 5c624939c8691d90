/*
 * Builds the function toolbar of the medical document editor and keeps every item's availability
 * in step with the login state, the system options and the active document. InitializeComponent
 * creates, lays out and wires the items, and the constructor runs UpdateButtonState straight away;
 * that method disables everything and then re-enables buttons step by step, depending on the user,
 * the frame control, the document type and DocState. The overridden MdsToolStrip notifications
 * either rebuild the state through UpdateButtonState or adjust a single item. m_bLastModified is
 * shared between them so that content edits only trigger a full rebuild when the editor's modified
 * flag flips. Click handlers show a wait cursor, call into MedDocCtrl or the active form's
 * MedEditor, and then restore the default cursor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Document;
using JalleRix.PadWrapper;
using JalleRix.Common;
using JalleRix.MedDoc.Utility;

namespace JalleRix.MedDoc.ToolBars
{
    /// <summary>
    /// 功能工具栏
    /// </summary>
    internal sealed class FuncToolStrip : MdsToolStrip
    {
        #region Member Variable Declaration

        /// <summary>
        /// Each button field is created and wired to its Click handler in InitializeComponent. Its
        /// Enabled, Visible, Text, Image and Checked values are recomputed by UpdateButtonState and
        /// must not be assumed to stay as the designer set them.
        /// </summary>
        private ToolStripButton toolbtnSaveDoc;
        private ToolStripButton toolbtnOpenDoc;
        private ToolStripButton toolbtnEditDoc;
        private ToolStripButton toolbtnPrintDirect;
        private ToolStripButton toolbtnPrintSetting;
        private ToolStripButton toolbtnPrintPreview;
        private ToolStripButton toolbtnShowTrace;
        private ToolStripButton toolbtnEditDocTitle;
        private ToolStripButton toolbtnRefreshPatInfo;
        private ToolStripButton toolbtnSignDoc;
        private ToolStripButton toolbtnSaveAsTemplet;
        private ToolStripButton toolbtnCut; 
        private ToolStripButton toolbtnCopy;
        private ToolStripButton toolbtnPaste;
        private ToolStripButton toolbtnClipboard;
        private ToolStripButton toolbtnUndo;
        private ToolStripButton toolbtnRedo;
        private ToolStripButton toolbtnInsertSmallTemplet;
        private ToolStripButton toolbtnInsertElement;
        private ToolStripButton toolbtnInsertDocument;
        private ToolStripButton toolbtnInsertImage;
        private ToolStripButton toolbtnImportTest;
        private ToolStripButton toolbtnImportRx;
        private ToolStripButton toolbtnImportOrder;
        private ToolStripButton toolbtnImportExam;
        private ToolStripButton toolbtnImportVitalSigns;
        private ToolStripButton toolbtnRefDoc;
        private ToolStripButton toolbtnRefreshCombin;
        private ToolStripButton toolbtnRefreshBindElement;
        private ToolStripButton toolbtnFindReplace;
        private ToolStripButton toolbtnCheckDocBugs;
        /// <summary>
        /// Zoom selector. Its entries are text values that are passed unchanged to
        /// MedEditor.SetPageZoom, and it is refreshed from MedEditor.PageZoom whenever the active
        /// document changes.
        /// </summary>
        private ToolStripComboBox toolcboPageZoom;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripSeparator toolStripSeparator7;
        /// <summary>
        /// Snapshot of the active editor's IsModified taken after the last rebuild.
        /// OnDocumentChanged compares against it so UpdateButtonState runs only when the flag
        /// flips. OnDocumentStateChanged resets it to false, and OnActiveDocumentChanged copies it
        /// from the newly active editor.
        /// </summary>
        private bool m_bLastModified = false; //上一次文档是否已经被修改过
        #endregion

        #region Component Designer
        /// <summary>
        /// 初始化控件
        /// </summary>
        private void InitializeComponent ()
        {
            // The separators only split the toolbar into visual groups. Where they appear is
            // decided by their position in the Items.AddRange call, not by the order in which they
            // are created here.
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            // Every item must exist before Items.AddRange below, because that call takes the field
            // values as they are at that moment.
            this.toolbtnOpenDoc = new System.Windows.Forms.ToolStripButton();
            this.toolbtnSaveDoc = new System.Windows.Forms.ToolStripButton();
            this.toolbtnEditDoc = new System.Windows.Forms.ToolStripButton();
            this.toolbtnPrintDirect = new System.Windows.Forms.ToolStripButton();
            this.toolbtnPrintSetting = new System.Windows.Forms.ToolStripButton();
            this.toolbtnPrintPreview = new System.Windows.Forms.ToolStripButton();
            this.toolbtnShowTrace = new System.Windows.Forms.ToolStripButton();
            this.toolbtnSignDoc = new System.Windows.Forms.ToolStripButton();
            this.toolbtnSaveAsTemplet = new System.Windows.Forms.ToolStripButton();
            this.toolbtnCut = new System.Windows.Forms.ToolStripButton();
            this.toolbtnCopy = new System.Windows.Forms.ToolStripButton();
            this.toolbtnPaste = new System.Windows.Forms.ToolStripButton();
            this.toolbtnClipboard = new System.Windows.Forms.ToolStripButton();
            this.toolbtnUndo = new System.Windows.Forms.ToolStripButton();
            this.toolbtnRedo = new System.Windows.Forms.ToolStripButton();
            this.toolbtnInsertSmallTemplet = new System.Windows.Forms.ToolStripButton();
            this.toolbtnInsertElement = new System.Windows.Forms.ToolStripButton();
            this.toolbtnInsertDocument = new System.Windows.Forms.ToolStripButton();
            this.toolbtnInsertImage = new System.Windows.Forms.ToolStripButton();
            this.toolcboPageZoom = new System.Windows.Forms.ToolStripComboBox();
            this.toolbtnInsertImage = new System.Windows.Forms.ToolStripButton();
            this.toolbtnImportTest = new System.Windows.Forms.ToolStripButton();
            this.toolbtnImportRx = new System.Windows.Forms.ToolStripButton();
            this.toolbtnImportOrder = new System.Windows.Forms.ToolStripButton();
            this.toolbtnImportExam = new System.Windows.Forms.ToolStripButton();
            this.toolbtnImportVitalSigns = new System.Windows.Forms.ToolStripButton();
            this.toolbtnRefDoc = new System.Windows.Forms.ToolStripButton();
            this.toolbtnRefreshCombin = new System.Windows.Forms.ToolStripButton();
            this.toolbtnEditDocTitle = new System.Windows.Forms.ToolStripButton();
            this.toolbtnRefreshPatInfo = new System.Windows.Forms.ToolStripButton();
            this.toolbtnFindReplace = new System.Windows.Forms.ToolStripButton();
            this.toolbtnRefreshBindElement = new System.Windows.Forms.ToolStripButton();
            this.toolbtnCheckDocBugs = new System.Windows.Forms.ToolStripButton();
            // This array fixes the left-to-right order on the toolbar, which differs from the
            // creation order above: the document and print group, zoom, clipboard, undo and redo,
            // the import group, the reference and refresh group, the insert group, and finally the
            // template, title, patient info, defect check and find buttons. To reorder buttons,
            // edit this list.
            this.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolbtnOpenDoc,
            this.toolbtnSaveDoc,
            this.toolbtnEditDoc,
            this.toolbtnShowTrace,
            this.toolbtnPrintDirect,
            this.toolbtnPrintSetting,
            this.toolbtnPrintPreview,
            this.toolStripSeparator1,
            this.toolcboPageZoom,
            this.toolStripSeparator2,
            this.toolbtnCut,
            this.toolbtnCopy,
            this.toolbtnPaste,
            this.toolbtnClipboard,
            this.toolStripSeparator3,
            this.toolbtnUndo,
            this.toolbtnRedo,
            this.toolStripSeparator4,
            this.toolbtnImportExam,
            this.toolbtnImportTest,
            this.toolbtnImportRx,
            this.toolbtnImportOrder,
            this.toolbtnImportVitalSigns,
            this.toolStripSeparator5,
            this.toolbtnRefDoc,
            this.toolbtnRefreshBindElement,
            this.toolbtnRefreshCombin,
            this.toolStripSeparator6,
            this.toolbtnInsertSmallTemplet,
            this.toolbtnInsertElement,
            this.toolbtnInsertDocument,
            this.toolbtnInsertImage,
            this.toolStripSeparator7,
            this.toolbtnSaveAsTemplet,
            this.toolbtnEditDocTitle,
            this.toolbtnRefreshPatInfo,
            this.toolbtnCheckDocBugs,
            this.toolbtnFindReplace});

            // 
            // toolbtnOpenDoc
            // 
            this.toolbtnOpenDoc.AutoSize = false;
            // AutoSize is off, so this explicit 25 by 25 size is kept. The same pattern repeats
            // for every button below.
            this.toolbtnOpenDoc.Size = new System.Drawing.Size( 25,25);
            // With image-only display the Text is not drawn on the button. Where no ToolTipText is
            // set, the Text serves as the tooltip.
            this.toolbtnOpenDoc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnOpenDoc.Image = Properties.Resources.OpenDoc;
            // Pixels of this exact color in the resource image are drawn transparent. Every button
            // image on this toolbar uses magenta as its background key.
            this.toolbtnOpenDoc.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnOpenDoc.Name = "toolbtnOpenDoc";
            this.toolbtnOpenDoc.Text = "新建或打开病历";
            // Each Click subscription here connects a button to its handler in the Event Handler
            // region. A button without a subscription would do nothing even when UpdateButtonState
            // enables it.
            this.toolbtnOpenDoc.Click += new System.EventHandler(this.toolbtnOpenDoc_Click);
            // 
            // toolbtnSaveDoc
            // 
            this.toolbtnSaveDoc.AutoSize = false;
            this.toolbtnSaveDoc.Size = new System.Drawing.Size( 25,25);
            this.toolbtnSaveDoc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnSaveDoc.Image = Properties.Resources.SaveDoc;
            this.toolbtnSaveDoc.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnSaveDoc.Name = "toolbtnSaveDoc";
            this.toolbtnSaveDoc.Text = "保存文档";
            // Save delegates to MedDocCtrl.SaveDocument. UpdateButtonState enables this button
            // only in certain states; see its Word, New, Edited and LocalEdited branches.
            this.toolbtnSaveDoc.Click += new System.EventHandler(this.toolbtnSaveDoc_Click);
            // 
            // toolbtnEditDoc
            // 
            this.toolbtnEditDoc.AutoSize = false;
            this.toolbtnEditDoc.Size = new System.Drawing.Size(25, 25);
            this.toolbtnEditDoc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnEditDoc.Image = Properties.Resources.EditDoc;
            this.toolbtnEditDoc.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnEditDoc.Name = "toolbtnEditDoc";
            this.toolbtnEditDoc.Text = "修订文档";
            // This one button serves both to revise and to cancel a revision. UpdateButtonState
            // swaps its Text and Image, and the click handler picks EditDocument or CancelEdit
            // from DocState.
            this.toolbtnEditDoc.Click += new System.EventHandler(this.toolbtnEditDoc_Click);
            // 
            // toolbtnPrintDirect
            // 
            this.toolbtnPrintDirect.AutoSize = false;
            this.toolbtnPrintDirect.Size = new System.Drawing.Size( 25,25);
            this.toolbtnPrintDirect.Name = "toolbtnPrintDirect";
            this.toolbtnPrintDirect.Text = "直接打印";
            // An explicit ToolTipText takes precedence over Text for the hover hint, so this
            // button shows a different hint from its label.
            this.toolbtnPrintDirect.ToolTipText = "直接输出到打印机";
            this.toolbtnPrintDirect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnPrintDirect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnPrintDirect.Image = Properties.Resources.PrintDoc;
            // Direct print and print-with-settings share MedDocCtrl.PrintDocument and differ only
            // in the boolean they pass to it.
            this.toolbtnPrintDirect.Click += new System.EventHandler(this.toolbtnPrintDirect_Click);
            // 
            // toolbtnPrintSetting
            // 
            this.toolbtnPrintSetting.AutoSize = false;
            this.toolbtnPrintSetting.Size = new System.Drawing.Size( 25,25);
            this.toolbtnPrintSetting.Name = "toolbtnPrintSetting";
            this.toolbtnPrintSetting.Text = "打印设置";
            this.toolbtnPrintSetting.ToolTipText = "先设置再打印";
            this.toolbtnPrintSetting.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnPrintSetting.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnPrintSetting.Image = Properties.Resources.PrintBySettings;
            this.toolbtnPrintSetting.Click += new System.EventHandler(this.toolbtnPrintSetting_Click);
            // 
            // toolbtnPrintPreview
            // 
            this.toolbtnPrintPreview.AutoSize = false;
            this.toolbtnPrintPreview.Size = new System.Drawing.Size( 25,25);
            this.toolbtnPrintPreview.Name = "toolbtnPrintPreview";
            this.toolbtnPrintPreview.Text = "打印预览";
            this.toolbtnPrintPreview.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnPrintPreview.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnPrintPreview.Image = Properties.Resources.PrintPreview;
            this.toolbtnPrintPreview.Click += new System.EventHandler(this.toolbtnPrintPreview_Click);
            // 
            // toolbtnShowTrace
            // 
            this.toolbtnShowTrace.AutoSize = false;
            this.toolbtnShowTrace.Size = new System.Drawing.Size( 25,25);
            this.toolbtnShowTrace.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnShowTrace.Image = Properties.Resources.ShowRevise;
            this.toolbtnShowTrace.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnShowTrace.Name = "toolbtnShowTrace";
            this.toolbtnShowTrace.Text = "显示修订痕迹";
            // The trace button behaves as a toggle through its Checked property, which the click
            // handler flips and which UpdateButtonState and OnTraceStyleChanged re-sync from
            // MedEditor.ShowTrace.
            this.toolbtnShowTrace.Click += new System.EventHandler(this.toolbtnShowTrace_Click);
            // 
            // toolbtnSaveAsTemplet
            // 
            this.toolbtnSaveAsTemplet.AutoSize = false;
            this.toolbtnSaveAsTemplet.Size = new System.Drawing.Size(25, 25);
            this.toolbtnSaveAsTemplet.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnSaveAsTemplet.Image = Properties.Resources.SaveAsTemplate;
            this.toolbtnSaveAsTemplet.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnSaveAsTemplet.Name = "toolbtnSaveAsTemplet";
            this.toolbtnSaveAsTemplet.Text = "将当前病历存为病历模板";
            // UpdateButtonState enables this button for any non-Word document that has a DocState
            // other than None, including read-only opened ones.
            this.toolbtnSaveAsTemplet.Click += new System.EventHandler(this.toolbtnSaveAsTemplet_Click);
            // 
            // toolbtnEditDocTitle
            // 
            this.toolbtnEditDocTitle.AutoSize = false;
            this.toolbtnEditDocTitle.Size = new System.Drawing.Size(25, 25);
            this.toolbtnEditDocTitle.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnEditDocTitle.Image = Properties.Resources.ModifyTitle;
            this.toolbtnEditDocTitle.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnEditDocTitle.Name = "toolbtnEditDocTitle";
            this.toolbtnEditDocTitle.Text = "修改病历标题";
            this.toolbtnEditDocTitle.Click += new System.EventHandler(this.toolbtnEditDocTitle_Click);
            // 
            // toolbtnRefreshPatInfo
            // 
            this.toolbtnRefreshPatInfo.AutoSize = false;
            this.toolbtnRefreshPatInfo.Size = new System.Drawing.Size(25, 25);
            this.toolbtnRefreshPatInfo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnRefreshPatInfo.Image = Properties.Resources.ModifyPatInfo;
            this.toolbtnRefreshPatInfo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnRefreshPatInfo.Name = "toolbtnRefreshPatInfo";
            this.toolbtnRefreshPatInfo.Text = "刷新病人基本信息";
            // The handler for this button calls MedDocCtrl.RefreshElementData for the active
            // document.
            this.toolbtnRefreshPatInfo.Click += new System.EventHandler(this.toolbtnRefreshPatInfo_Click);
            // 
            // toolbtnCut
            // 
            this.toolbtnCut.AutoSize = false;
            this.toolbtnCut.Size = new System.Drawing.Size(25, 25);
            this.toolbtnCut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnCut.Image = Properties.Resources.Cut;
            this.toolbtnCut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnCut.Name = "toolbtnCut";
            // The later Size assignment is the one that takes effect, so this button ends up 23 by
            // 22 rather than the 25 by 25 set a few lines above.
            this.toolbtnCut.Size = new System.Drawing.Size(23, 22);
            this.toolbtnCut.Text = "剪切";
            this.toolbtnCut.Click += new System.EventHandler(this.toolbtnCut_Click);
            // 
            // toolbtnCopy
            // 
            this.toolbtnCopy.AutoSize = false;
            this.toolbtnCopy.Size = new System.Drawing.Size( 25,25);
            this.toolbtnCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnCopy.Image = Properties.Resources.Copy;
            this.toolbtnCopy.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnCopy.Name = "toolbtnCopy";
            this.toolbtnCopy.Text = "复制";
            // The tooltip names this as an unformatted copy. The handler accordingly calls
            // MedEditor.Copy with false.
            this.toolbtnCopy.ToolTipText = "复制(无格式)";
            this.toolbtnCopy.Click += new System.EventHandler(this.toolbtnCopy_Click);
            // 
            // toolbtnPaste
            // 
            this.toolbtnPaste.AutoSize = false;
            this.toolbtnPaste.Size = new System.Drawing.Size( 25,25);
            this.toolbtnPaste.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnPaste.Image = Properties.Resources.Paste;
            this.toolbtnPaste.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnPaste.Name = "toolbtnPaste";
            this.toolbtnPaste.Text = "粘贴";
            this.toolbtnPaste.Click += new System.EventHandler(this.toolbtnPaste_Click);
            // 
            // toolbtnClipboard
            // 
            this.toolbtnClipboard.AutoSize = false;
            this.toolbtnClipboard.Size = new System.Drawing.Size( 25,25);
            this.toolbtnClipboard.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnClipboard.Image = Properties.Resources.Clipboard;
            this.toolbtnClipboard.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnClipboard.Name = "toolbtnClipboard";
            this.toolbtnClipboard.Text = "病历剪切板";
            // This opens the frame's clipboard form, not the system clipboard. Because of that it
            // is enabled at frame level and does not depend on an open document.
            this.toolbtnClipboard.Click += new System.EventHandler(this.toolbtnClipboard_Click);
            // 
            // toolbtnUndo
            // 
            this.toolbtnUndo.AutoSize = false;
            this.toolbtnUndo.Size = new System.Drawing.Size( 25,25);
            this.toolbtnUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnUndo.Image = Properties.Resources.Undo;
            this.toolbtnUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnUndo.Name = "toolbtnUndo";
            this.toolbtnUndo.Text = "撤销";
            this.toolbtnUndo.Click += new System.EventHandler(this.toolbtnUndo_Click);
            // 
            // toolbtnRedo
            // 
            this.toolbtnRedo.AutoSize = false;
            this.toolbtnRedo.Size = new System.Drawing.Size( 25,25);
            this.toolbtnRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnRedo.Image = Properties.Resources.Redo;
            this.toolbtnRedo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnRedo.Name = "toolbtnRedo";
            this.toolbtnRedo.Text = "恢复";
            this.toolbtnRedo.Click += new System.EventHandler(this.toolbtnRedo_Click);
            // 
            // toolbtnInsertSmallTemplet
            // 
            this.toolbtnInsertSmallTemplet.AutoSize = false;
            this.toolbtnInsertSmallTemplet.Size = new System.Drawing.Size( 25,25);
            this.toolbtnInsertSmallTemplet.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnInsertSmallTemplet.Image = Properties.Resources.ImportSmallTemplet;
            this.toolbtnInsertSmallTemplet.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnInsertSmallTemplet.Name = "toolbtnInsertSmallTemplet";
            this.toolbtnInsertSmallTemplet.Text = "插入结构化小模板";
            // The newline splits the tooltip into a title line and a description line. Several
            // buttons below use the same layout.
            this.toolbtnInsertSmallTemplet.ToolTipText = "插入结构化小模板\n在这里您可以针对病历中某一部分内容制作和导入模板";
            this.toolbtnInsertSmallTemplet.Click += new System.EventHandler(this.toolbtnInsertSmallTemplet_Click);
            // 
            // toolbtnInsertElement
            // 
            this.toolbtnInsertElement.AutoSize = false;
            this.toolbtnInsertElement.Size = new System.Drawing.Size( 25,25);
            this.toolbtnInsertElement.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnInsertElement.Image = Properties.Resources.InsertElement;
            this.toolbtnInsertElement.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnInsertElement.Name = "toolbtnInsertElement";
            this.toolbtnInsertElement.Text = "插入结构化元素";
            this.toolbtnInsertElement.ToolTipText = "插入结构化元素\n在这里您可以选择插入一个简单选项类型的元素到病历中";
            this.toolbtnInsertElement.Click += new System.EventHandler(this.toolbtnInsertElement_Click);
            // 
            // toolbtnInsertDocument
            // 
            this.toolbtnInsertDocument.AutoSize = false;
            this.toolbtnInsertDocument.Size = new System.Drawing.Size( 25,25);
            this.toolbtnInsertDocument.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnInsertDocument.Image = Properties.Resources.InsertDocument;
            this.toolbtnInsertDocument.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnInsertDocument.Name = "toolbtnInsertElement";
            this.toolbtnInsertDocument.Text = "插入病历记录";
            this.toolbtnInsertDocument.ToolTipText = "插入病历记录\n在这里您可以在当前病历中插入一个子病历,比如在病程中插入查房记录";
            this.toolbtnInsertDocument.Click += new System.EventHandler(this.toolbtnInsertDocument_Click);
            // 
            // toolbtnInsertImage
            // 
            this.toolbtnInsertImage.AutoSize = false;
            this.toolbtnInsertImage.Size = new System.Drawing.Size( 25,25);
            this.toolbtnInsertImage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnInsertImage.Image = Properties.Resources.InsertImage;
            this.toolbtnInsertImage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnInsertImage.Name = "toolbtnInsertImage";
            this.toolbtnInsertImage.Text = "插入图像";
            // Its handler inserts a local image through MedEditor.InsertLocalImage. Like the other
            // insert buttons, it is enabled only when the document state allows editing.
            this.toolbtnInsertImage.Click += new System.EventHandler(this.toolbtnInsertImage_Click);
            // 
            // toolbtnImportTest
            // 
            this.toolbtnImportTest.AutoSize = false;
            this.toolbtnImportTest.Size = new System.Drawing.Size( 25,25);
            this.toolbtnImportTest.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnImportTest.Image = Properties.Resources.ImportLab;
            this.toolbtnImportTest.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnImportTest.Name = "toolbtnImportTest";
            this.toolbtnImportTest.Text = "导入检验结果";
            // The five import buttons open import forms on MedDocCtrl. UpdateButtonState enables
            // them together, only for New, Edited or LocalEdited documents.
            this.toolbtnImportTest.Click += new System.EventHandler(this.toolbtnImportTest_Click);
            // 
            // toolbtnImportRx
            // 
            this.toolbtnImportRx.AutoSize = false;
            this.toolbtnImportRx.Size = new System.Drawing.Size( 25,25);
            this.toolbtnImportRx.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnImportRx.Image = Properties.Resources.ImportRx;
            this.toolbtnImportRx.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnImportRx.Name = "toolbtnImportRx";
            this.toolbtnImportRx.Text = "导入处方数据";
            this.toolbtnImportRx.Click += new System.EventHandler(this.toolbtnImportRx_Click);
            // 
            // toolbtnImportOrder
            // 
            this.toolbtnImportOrder.AutoSize = false;
            this.toolbtnImportOrder.Size = new System.Drawing.Size( 25,25);
            this.toolbtnImportOrder.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnImportOrder.Image = Properties.Resources.ImportOrder;
            this.toolbtnImportOrder.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnImportOrder.Name = "toolbtnImportOrder";
            this.toolbtnImportOrder.Text = "导入医嘱数据";
            this.toolbtnImportOrder.Click += new System.EventHandler(this.toolbtnImportOrder_Click);
            // 
            // toolbtnImportExam
            // 
            this.toolbtnImportExam.AutoSize = false;
            this.toolbtnImportExam.Size = new System.Drawing.Size( 25,25);
            this.toolbtnImportExam.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnImportExam.Image = Properties.Resources.ImportExam;
            this.toolbtnImportExam.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnImportExam.Name = "toolbtnImportOrder";
            this.toolbtnImportExam.Text = "导入检查结果";
            this.toolbtnImportExam.Click += new System.EventHandler(this.toolbtnImportExam_Click);
            // 
            // toolbtnImportVitalSigns
            // 
            this.toolbtnImportVitalSigns.AutoSize = false;
            this.toolbtnImportVitalSigns.Size = new System.Drawing.Size( 25,25);
            this.toolbtnImportVitalSigns.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnImportVitalSigns.Image = Properties.Resources.VitalSigns;
            this.toolbtnImportVitalSigns.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnImportVitalSigns.Name = "toolbtnImportVitalSigns";
            this.toolbtnImportVitalSigns.Text = "导入生命体征";
            this.toolbtnImportVitalSigns.Click += new System.EventHandler(this.toolbtnImportVitalSigns_Click);
            // 
            // toolbtnRefDoc
            // 
            this.toolbtnRefDoc.AutoSize = false;
            this.toolbtnRefDoc.Size = new System.Drawing.Size( 25,25);
            this.toolbtnRefDoc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnRefDoc.Image = Properties.Resources.RefDoc;
            this.toolbtnRefDoc.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnRefDoc.Name = "toolbtnRefDoc";
            this.toolbtnRefDoc.Text = "参考以往病历";
            this.toolbtnRefDoc.ToolTipText = "参考以往病历\n从这里您可以查看当前病人历次就诊的所有病历文档";
            // History lookup is enabled at frame level once a user is logged in, so it works with
            // no document open.
            this.toolbtnRefDoc.Click += new System.EventHandler(this.toolbtnRefDoc_Click);
            // 
            // toolbtnRefreshBindElement
            // 
            this.toolbtnRefreshBindElement.AutoSize = false;
            this.toolbtnRefreshBindElement.Size = new System.Drawing.Size( 25,25);
            this.toolbtnRefreshBindElement.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnRefreshBindElement.Image = Properties.Resources.RefreshBind;
            this.toolbtnRefreshBindElement.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnRefreshBindElement.Name = "toolbtnRefreshBindElement";
            this.toolbtnRefreshBindElement.Text = "手动同步共享信息";
            this.toolbtnRefreshBindElement.ToolTipText = "手动同步共享信息\n系统会重新从数据库和其他病历中获取姓名,主诉等";
            // The handler passes the active form to StructBinder.Instance.HandleStructDataBind.
            this.toolbtnRefreshBindElement.Click += new System.EventHandler(this.toolbtnRefreshBindElement_Click);
            // 
            // toolbtnRefreshCombin
            // 
            this.toolbtnRefreshCombin.AutoSize = false;
            this.toolbtnRefreshCombin.Size = new System.Drawing.Size( 25,25);
            this.toolbtnRefreshCombin.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnRefreshCombin.Image = Properties.Resources.RefreshCombin;
            this.toolbtnRefreshCombin.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnRefreshCombin.Name = "toolbtnRefreshCombin";
            this.toolbtnRefreshCombin.Text = "刷新当前合并显示文档";
            this.toolbtnRefreshCombin.ToolTipText = "刷新当前合并显示文档\n系统会自动先保存当前正在修改的病历,然后刷新合并";
            // The handler calls MedDocCtrl.ReCombinDocuments. The button is enabled at frame
            // level, without regard to the active document.
            this.toolbtnRefreshCombin.Click += new System.EventHandler(this.toolbtnRefreshCombin_Click);
            // 
            // toolcboPageZoom
            // 
            this.toolcboPageZoom.AutoSize = false;
            // The combo box has a fixed 64 by 22 size, narrower than the buttons are tall, because
            // AutoSize is off.
            this.toolcboPageZoom.Size = new System.Drawing.Size( 64,22);
            // The entries are indexed from zero: 0 is 500%, 1 is 300%, 2 is 200%, 3 is 150%, 4 is
            // 140%, 5 is 130%, 6 is 120%, 7 is 110%, 8 is 100%, then 90%, 75%, 60%, 30% and 20%.
            // The two text entries at the end are the page-width and whole-page modes.
            this.toolcboPageZoom.Items.AddRange(new object[] {
            "500%",
            "300%",
            "200%",
            "150%",
            "140%",
            "130%",
            "120%",
            "110%",
            "100%",
            "90%",
            "75%",
            "60%",
            "30%",
            "20%",
            "页宽",
            "整页"});
            // Index 8 is "100%" in the list above. Inserting or removing entries before it shifts
            // which zoom is the default.
            this.toolcboPageZoom.SelectedIndex = 8;
            // DropDownList stops the user from typing, so the Text that reaches SetPageZoom is
            // always one of the list entries when it comes from a user selection.
            this.toolcboPageZoom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolcboPageZoom.Name = "toolcboPageZoom";
            // The handler is attached only after SelectedIndex is set, so choosing the default
            // 100% during construction does not call SetPageZoom before any editor exists.
            this.toolcboPageZoom.SelectedIndexChanged += new System.EventHandler(this.toolcboPageZoom_SelectedIndexChanged);
            // 
            // toolbtnFindReplace
            // 
            this.toolbtnFindReplace.AutoSize = false;
            this.toolbtnFindReplace.Size = new System.Drawing.Size( 25,25);
            this.toolbtnFindReplace.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnFindReplace.Image = Properties.Resources.Find;
            this.toolbtnFindReplace.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnFindReplace.Name = "toolbtnFindReplace";
            this.toolbtnFindReplace.Text = "查找和替换";
            this.toolbtnFindReplace.Click += new System.EventHandler(this.toolbtnFindReplace_Click);
            // 
            // toolbtnCheckDocBugs
            // 
            this.toolbtnCheckDocBugs.AutoSize = false;
            this.toolbtnCheckDocBugs.Size = new System.Drawing.Size( 25,25);
            this.toolbtnCheckDocBugs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnCheckDocBugs.Image = Properties.Resources.DocBugs;
            this.toolbtnCheckDocBugs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnCheckDocBugs.Name = "toolbtnCheckDocBugs";
            this.toolbtnCheckDocBugs.Text = "检查文档缺陷";
            this.toolbtnCheckDocBugs.Click += new System.EventHandler(this.toolbtnCheckDocBugs_Click);
            
        }
        #endregion Component Designer

        #region Constructors
        /// <summary>
        /// 构造函数
        /// </summary>
        public FuncToolStrip()
        {
            // InitializeComponent has to run first, because UpdateButtonState reads and writes
            // every item field and would hit null references otherwise.
            InitializeComponent();

            // 初始化按钮状态
            UpdateButtonState();
        }
        #endregion

        #region Member Function Definition

        /// <summary>
        /// 更新按钮状态
        /// </summary>
        protected override void UpdateButtonState()
        {
            // 将所有按钮都设置成不可用
            if (toolbtnOpenDoc.Enabled)
                toolbtnOpenDoc.Enabled = false;
            // The reset pass writes Enabled only for items that are currently enabled, so items
            // that are already disabled are left untouched. After this pass nothing is enabled,
            // and everything that follows only re-enables items.
            if (toolbtnSaveDoc.Enabled)
                toolbtnSaveDoc.Enabled = false;
            if (toolbtnEditDoc.Enabled)
                toolbtnEditDoc.Enabled = false;
            if (toolbtnPrintDirect.Enabled)
                toolbtnPrintDirect.Enabled = false;
            if (toolbtnPrintSetting.Enabled)
                toolbtnPrintSetting.Enabled = false;
            if (toolbtnPrintPreview.Enabled)
                toolbtnPrintPreview.Enabled = false;
            if (toolcboPageZoom.Enabled)
                toolcboPageZoom.Enabled = false;
            if (toolbtnSaveAsTemplet.Enabled)
                toolbtnSaveAsTemplet.Enabled = false;
            if (toolbtnCut.Enabled)
                toolbtnCut.Enabled = false;
            if (toolbtnCopy.Enabled)
                toolbtnCopy.Enabled = false;
            if (toolbtnPaste.Enabled)
                toolbtnPaste.Enabled = false;
            if (toolbtnClipboard.Enabled)
                toolbtnClipboard.Enabled = false;
            if (toolbtnUndo.Enabled)
                toolbtnUndo.Enabled = false;
            if (toolbtnRedo.Enabled)
                toolbtnRedo.Enabled = false;
            if (toolbtnImportTest.Enabled)
                toolbtnImportTest.Enabled = false;
            if (toolbtnImportRx.Enabled)
                toolbtnImportRx.Enabled = false;
            if (toolbtnImportOrder.Enabled)
                toolbtnImportOrder.Enabled = false;
            if (toolbtnImportExam.Enabled)
                toolbtnImportExam.Enabled = false;
            if (toolbtnImportVitalSigns.Enabled)
                toolbtnImportVitalSigns.Enabled = false;
            if (toolbtnRefDoc.Enabled)
                toolbtnRefDoc.Enabled = false;
            if(toolbtnRefreshCombin.Enabled)
                toolbtnRefreshCombin.Enabled = false;
            if(toolbtnRefreshBindElement.Enabled)
                toolbtnRefreshBindElement.Enabled = false;
            if(toolbtnInsertSmallTemplet.Enabled)
                toolbtnInsertSmallTemplet.Enabled = false;
            if(toolbtnInsertImage.Enabled)
                toolbtnInsertImage.Enabled = false;
            if (toolbtnInsertElement.Enabled)
                toolbtnInsertElement.Enabled = false;
            if (toolbtnInsertDocument.Enabled)
                toolbtnInsertDocument.Enabled = false;
            if (toolbtnShowTrace.Enabled)
                toolbtnShowTrace.Enabled = false;
            if (toolbtnEditDocTitle.Enabled)
                toolbtnEditDocTitle.Enabled = false;
            if (toolbtnRefreshPatInfo.Enabled)
                toolbtnRefreshPatInfo.Enabled = false;
            if (toolbtnCheckDocBugs.Enabled)
                toolbtnCheckDocBugs.Enabled = false;
            if (toolbtnFindReplace.Enabled)
                toolbtnFindReplace.Enabled = false;

            // Restores the revise label and icon on every pass, before any early return. The
            // Edited and LocalEdited branches below are the only places that switch it to the
            // cancel form, so it cannot keep a stale cancel label after the document changes.
            toolbtnEditDoc.Text = "修订当前文档";
            toolbtnEditDoc.Image = Properties.Resources.EditDoc;
            // 根据系统参数进行设置
            bool bEnabled = SystemParam.Instance.SystemOption.EditTraceEnabled;
            // Visibility follows the EditTraceEnabled system option. If the option is off, the
            // trace button stays hidden and is never enabled later in this method.
            if (toolbtnShowTrace.Visible != bEnabled) toolbtnShowTrace.Visible = bEnabled;
            if (toolbtnShowTrace.Visible)
            {
                // Starts a visible trace button from the unchecked "show" label. Checked is
                // re-synced from the active editor further down, provided the method gets that
                // far.
                toolbtnShowTrace.Text = "显示修订痕迹";
                if (toolbtnShowTrace.Checked)
                    toolbtnShowTrace.Checked = false;
            }
            
            // 是否为成串录入
            bool bSerial = SystemParam.Instance.SystemOption.WritingBySerial;
            // The insert-record button exists only in serial writing mode. It is later enabled
            // only when it is visible, so a hidden button can never be left enabled.
            if (toolbtnInsertDocument.Visible != bSerial) toolbtnInsertDocument.Visible = bSerial;
            
            // 若用户尚未登陆
            if (SystemParam.Instance.UserInfo == null) return;
            // 若病历框架界面已经不可用了
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed) return;

            // 设置病历框架界面级的按钮状态，用户登录之后就更新这部分状态
            toolbtnClipboard.Enabled        = true; 
            // These frame-level buttons need only a logged-in user and a live frame control. They
            // become usable even when no document is open or the active document has state None.
            toolbtnOpenDoc.Enabled          = true;
            toolbtnRefDoc.Enabled           = true;
            toolbtnRefreshCombin.Enabled    = true;  
            toolbtnInsertSmallTemplet.Enabled = true;            
            
            // The active form is read directly from MedDocCtrl here, and the null and DocState
            // None checks on the next line cover the case where there is none.
            IDocumentForm Frm = MedDocCtrl.ActiveDocument;
            // 判断是否存在相应文档
            if (Frm == null || Frm.Document == null || Frm.Document.DocState == DocumentState.None ) return;
           
            // 设置可用状态。
            if (Frm.DocumentType == DocumentType.WinWordDocument)
            {
                // A Word document gets only Save, which is enabled whether or not it has been
                // modified. The return skips the code below, so copy, zoom, print, editing and
                // trace all stay disabled for it.
                toolbtnSaveDoc.Enabled = true;
                return;
            }
            else
            {
                // The medical document and every other non-Word type get copy and find. The zoom
                // selector is turned on only for DocumentType.MedicalDocument, so other types keep
                // it disabled.
                toolbtnCopy.Enabled = true;
                if (Frm.DocumentType == DocumentType.MedicalDocument)
                    toolcboPageZoom.Enabled = true;
                toolbtnFindReplace.Enabled = true; // 病历,药剂单都允许显示
            }            
            // Printing and the defect check are available for every non-Word document with a real
            // state, including a document that was only opened and not yet put into revision.
            toolbtnPrintDirect.Enabled      = true;
            toolbtnPrintSetting.Enabled     = true;
            toolbtnPrintPreview.Enabled     = true;
            toolbtnCheckDocBugs.Enabled     = true;

            // Editing tools require a writable state. A document that is merely Opened keeps cut,
            // paste, undo, redo, insert, import and refresh disabled until the user starts a
            // revision. For example, clicking the revise button moves it from Opened to Edited,
            // and the next rebuild enables this whole group.
            if (Frm.Document.DocState == DocumentState.New || Frm.Document.DocState == DocumentState.Edited
                || Frm.Document.DocState == DocumentState.LocalEdited)
            {
                toolbtnCut.Enabled              = true;
                toolbtnPaste.Enabled            = true;
                toolbtnUndo.Enabled             = true;
                toolbtnRedo.Enabled             = true;
                toolbtnInsertImage.Enabled      = true;
                toolbtnInsertElement.Enabled    = true;
                // Respects the serial writing option applied above: the button is enabled only if
                // WritingBySerial made it visible.
                if(toolbtnInsertDocument.Visible)
                    toolbtnInsertDocument.Enabled   = true;
                toolbtnImportTest.Enabled       = true;
                toolbtnImportRx.Enabled         = true;
                toolbtnImportOrder.Enabled      = true;
                toolbtnImportExam.Enabled       = true;
                toolbtnImportVitalSigns.Enabled = true;
                toolbtnEditDocTitle.Enabled     = true;
                toolbtnRefreshPatInfo.Enabled   = true;
                toolbtnRefreshBindElement.Enabled = true;
            }
            // 修订痕迹按钮状态设置
            if (toolbtnShowTrace.Checked)
                toolbtnShowTrace.Text = "隐藏修订痕迹";
            // Aligns the toggle with the editor's real ShowTrace value, so switching between
            // documents shows each editor's own trace setting.
            if (toolbtnShowTrace.Checked != Frm.MedEditor.ShowTrace)
                toolbtnShowTrace.Checked = Frm.MedEditor.ShowTrace;

            //将当前病历存为病历模板
            toolbtnSaveAsTemplet.Enabled = true;

            // 合并文档的状态总是这个
            if (Frm.Document.IsCombinDoc)
            {
                // A combined document always gets the revise/cancel button, whatever its DocState.
                // The state branches below may then change its label.
                toolbtnEditDoc.Enabled = true;
            }
            // An opened, read-only document offers "revise" (EditDoc). This is also the only state
            // in which the trace toggle is enabled, so Edited, LocalEdited and New documents leave
            // it disabled.
            if (Frm.Document.DocState == DocumentState.Opened)
            {
                // 修订状态按钮设置
                if (!toolbtnEditDoc.Enabled)
                    toolbtnEditDoc.Enabled = true;
                toolbtnShowTrace.Enabled = true;
            }
            else if(Frm.Document.DocState == DocumentState.New )
            {
                // 病历的保存按钮
                if (Frm.MedEditor.IsModified)
                {
                    // A New document becomes savable only after its first change. A blank new
                    // record keeps Save disabled until MedEditor.IsModified turns true, and
                    // OnDocumentChanged then triggers this rebuild.
                    toolbtnSaveDoc.Enabled      = true;
                }
            }
            else if (Frm.Document.DocState == DocumentState.Edited)
            {
                if (Frm.MedEditor.IsModified)
                {
                    // Save follows the unsaved-change flag in the Edited state as well.
                    toolbtnSaveDoc.Enabled      = true;
                }
                // 修订状态按钮设置
                if (!toolbtnEditDoc.Enabled)
                    toolbtnEditDoc.Enabled = true;
                // In revision the same button offers cancellation. This matches
                // toolbtnEditDoc_Click, which calls CancelEdit for Edited and LocalEdited.
                toolbtnEditDoc.Text         = "取消当前修订";
                toolbtnEditDoc.Image        = Properties.Resources.CancelEdit;
            }
            else if (Frm.Document.DocState == DocumentState.LocalEdited)
            {
                if (Frm.MedEditor.IsModified)
                {
                    // LocalEdited is handled exactly like Edited: Save depends on IsModified, and
                    // the revise button switches to its cancel label and icon.
                    toolbtnSaveDoc.Enabled = true;
                }
                // 修订状态按钮设置
                if (!toolbtnEditDoc.Enabled)
                    toolbtnEditDoc.Enabled = true;
                // The label and icon are kept in step with the Edited branch so that both revision
                // states look the same to the user.
                toolbtnEditDoc.Text = "取消当前修订";
                toolbtnEditDoc.Image = Properties.Resources.CancelEdit;
            }
            
        }

        /// <summary>
        /// A state change such as open, revise, cancel or save can change every button, so the
        /// whole state is rebuilt. Clearing m_bLastModified afterwards means the next content
        /// change that leaves IsModified true counts as a flip and enables Save.
        /// </summary>
        protected override void OnDocumentStateChanged(EventArgs e)
        {
            base.OnDocumentStateChanged(e);

            // 更新工具栏按钮状态
            UpdateButtonState();
            
            // 设置变量
            m_bLastModified = false;
        }

        /// <summary>
        /// UpdateButtonState reads SystemParam's UserInfo and SystemOption. Rebuilding here lets
        /// login and logout and option changes, such as trace editing or serial writing, show up on
        /// the toolbar.
        /// </summary>
        protected override void OnSysInfoChanged(EventArgs e)
        {
            // 调用父类事件
            base.OnSysInfoChanged(e);

            // 更新工具栏按钮状态
            UpdateButtonState();            
        }

        /// <summary>
        /// Rebuilds the state for the newly active document, then records its modified flag so that
        /// OnDocumentChanged compares against that document and not the previous one.
        /// </summary>
        protected override void OnActiveDocumentChanged(EventArgs e)
        {
            // 调用父类事件
            base.OnActiveDocumentChanged(e);

            // 更新工具栏按钮状态
            UpdateButtonState();

            // 获取当前激活的窗体
            IDocumentForm Frm = GetActiveDocument();
            // With no active form, m_bLastModified and the zoom text keep their previous values.
            // UpdateButtonState has already disabled the document-level buttons by this point.
            if (Frm == null) return;

            // 记录新激活文档的修改状态
            m_bLastModified = Frm.MedEditor.IsModified;

            // 设置页面缩放比例
            toolcboPageZoom.Text = Frm.MedEditor.PageZoom;            
        }

        /// <summary>
        /// This runs on content changes, which can be frequent. A full rebuild happens only when
        /// the modified flag changes value.
        /// </summary>
        protected override void OnDocumentChanged( DocumentChangedEventArgs e)
        {
            // 如果不是改变文档
            if (e == DocumentChangedEventArgs.Empty) return;

            // 获取当前激活的文档
            IDocumentForm frmActive = GetActiveDocument();
            if (frmActive == null) return;

            // Example: the first keystroke in a freshly opened document turns IsModified from
            // false to true, so the comparison differs and the rebuild enables Save. Later
            // keystrokes leave it true, equal to the snapshot, and return here without a rebuild.
            if (m_bLastModified == frmActive.MedEditor.IsModified) return;

            // 设置窗体是否有改动保存
            UpdateButtonState();

            // 设置当前文档是否已经修改
            m_bLastModified = frmActive.MedEditor.IsModified;
        }

        /// <summary>
        /// Only the trace toggle depends on trace style, so this handler syncs that one item
        /// instead of rebuilding the whole toolbar.
        /// </summary>
        protected override void OnTraceStyleChanged(EventArgs e)
        {
            // 获取当前激活的窗体
            IDocumentForm Frm = GetActiveDocument();
            if (Frm == null) return;

            if (toolbtnShowTrace.Checked != Frm.MedEditor.ShowTrace)
                toolbtnShowTrace.Checked = Frm.MedEditor.ShowTrace;
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// The wait cursor is set before the frame control check and reset after it, so the cursor
        /// is restored whether or not a document is created.
        /// </summary>
        private void toolbtnOpenDoc_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);
            
            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
                // 创建一个新病历
                MedDocCtrl.CreateDocument();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// The call passes true to SaveDocument. Once saving changes the document state, the state
        /// notification rebuilds the buttons.
        /// </summary>
        private void toolbtnSaveDoc_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);
            

            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
                MedDocCtrl.SaveDocument(true);

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// The action depends on DocState. A New document, or any state other than Opened, Edited
        /// and LocalEdited, falls through without calling the frame. This handler reads the active
        /// form through GetActiveDocument but calls MedDocCtrl for the action.
        /// </summary>
        private void toolbtnEditDoc_Click(object sender, EventArgs e)
        {
            // 得到的当前活动窗体
            IDocumentForm Frm = GetActiveDocument();
            // 判断是否存在相应文档
            if (Frm == null || Frm.Document == null) return;
    
            // The cursor change comes after the early return, so no wait cursor is shown when
            // there is no document.
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);
            
            if (Frm.Document.DocState == DocumentState.Opened)
            {
                MedDocCtrl.EditDocument();
            }
            else if (Frm.Document.DocState == DocumentState.Edited
                || Frm.Document.DocState == DocumentState.LocalEdited)
            {
                MedDocCtrl.CancelEdit();
            }

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Flips the toggle first and then pushes the new value to the editor, so the editor always
        /// receives the post-click state. The label is not changed here.
        /// </summary>
        private void toolbtnShowTrace_Click(object sender, EventArgs e)
        {
            // 获取当前激活的窗体
            IDocumentForm Frm = GetActiveDocument();
            if (Frm == null) return;

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            toolbtnShowTrace.Checked = !toolbtnShowTrace.Checked;
            Frm.MedEditor.ShowTrace = toolbtnShowTrace.Checked;

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// False selects direct output, as opposed to the print-setting button, which passes true.
        /// </summary>
        private void toolbtnPrintDirect_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            // 直接打印病历
            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
                MedDocCtrl.PrintDocument(false);

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// True is what distinguishes this from direct printing, per the button's "set up first,
        /// then print" tooltip.
        /// </summary>
        private void toolbtnPrintSetting_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            // 打印病历内容
            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
                MedDocCtrl.PrintDocument(true);

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Preview goes through the frame control rather than the editor, so it is guarded by the
        /// frame's null and disposed check.
        /// </summary>
        private void toolbtnPrintPreview_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            // 预览当前病历的打印输出
            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
                MedDocCtrl.PreviewDocument();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Also fires when OnActiveDocumentChanged sets Text to a different entry, in which case
        /// the same zoom is re-applied to the newly active editor.
        /// </summary>
        private void toolcboPageZoom_SelectedIndexChanged(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);
            
            // 设置缩放比例
            IDocumentForm frmDoc = GetActiveDocument();
            if (frmDoc != null) frmDoc.MedEditor.SetPageZoom(toolcboPageZoom.Text);

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Only the existence of an active form is checked here. The template itself is built by
        /// MedDocCtrl.SaveAsTemplet.
        /// </summary>
        private void toolbtnSaveAsTemplet_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            if (GetActiveDocument() != null)
                MedDocCtrl.SaveAsTemplet();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Cut, copy, paste, undo and redo act on the active form's MedEditor, not on MedDocCtrl,
        /// and do nothing when no form is active.
        /// </summary>
        private void toolbtnCut_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            // 剪切
            IDocumentForm frmDoc = GetActiveDocument();
            if (frmDoc != null) frmDoc.MedEditor.Cut();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// False matches the "copy (no format)" tooltip set in InitializeComponent.
        /// </summary>
        private void toolbtnCopy_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            // 复制
            IDocumentForm frmDoc = GetActiveDocument();            
            if (frmDoc != null) frmDoc.MedEditor.Copy(false);

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        private void toolbtnPaste_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);
            
            // 粘贴
            IDocumentForm frmDoc = GetActiveDocument();
            if (frmDoc != null) frmDoc.MedEditor.Paste();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Needs only a live frame control, matching the frame-level enabling in UpdateButtonState.
        /// </summary>
        private void toolbtnClipboard_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            if (MedDocCtrl != null && !MedDocCtrl.IsDisposed)
                MedDocCtrl.ShowClipboardForm();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Delegates to the active editor's own undo history.
        /// </summary>
        private void toolbtnUndo_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            // 撤销操作
            IDocumentForm frmDoc = GetActiveDocument();
            if (frmDoc != null) frmDoc.MedEditor.Undo();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Delegates to the active editor's redo.
        /// </summary>
        private void toolbtnRedo_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            // 恢复操作
            IDocumentForm frmDoc = GetActiveDocument();
            if (frmDoc != null) frmDoc.MedEditor.Redo();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// The import handlers check for an active form but let MedDocCtrl open the form and decide
        /// where the data goes.
        /// </summary>
        private void toolbtnImportTest_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            if (GetActiveDocument() != null)
                MedDocCtrl.ShowTestImportForm();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Same pattern as the test import: a guard on the active form, then a frame-level form.
        /// </summary>
        private void toolbtnImportRx_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            if (GetActiveDocument() != null)
                MedDocCtrl.ShowRxImportForm();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Same guard and frame-level form pattern, here for order import.
        /// </summary>
        private void toolbtnImportOrder_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            IDocumentForm frmDoc = GetActiveDocument();
            if (frmDoc != null)
                MedDocCtrl.ShowOrderImportForm();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Same pattern, here for exam result import.
        /// </summary>
        private void toolbtnImportExam_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            IDocumentForm frmDoc = GetActiveDocument();
            if (frmDoc != null)
                MedDocCtrl.ShowExamImportForm();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Same pattern, here for vital signs import.
        /// </summary>
        private void toolbtnImportVitalSigns_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            IDocumentForm frmDoc = GetActiveDocument();
            if (frmDoc != null)
                MedDocCtrl.ShowVitalSignsImportForm();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Unlike most handlers, this one returns before touching the cursor when there is no frame
        /// control. It does not require an active document, matching its frame-level enabling.
        /// </summary>
        private void toolbtnInsertSmallTemplet_Click(object sender, EventArgs e)
        {
            if( MedDocCtrl == null)
                return;

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);
            // Update is called on the frame control before the small-template form is shown.
            MedDocCtrl.Update();

            MedDocCtrl.ShowSmallTempletForm();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);

        }

        /// <summary>
        /// Requires both the frame control and an active form. The element is inserted at the
        /// editor's current position by MedEditor.InsertSimpleElement.
        /// </summary>
        private void toolbtnInsertElement_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null)
                return;

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);
                        
            // 获取当前激活的表单
            IDocumentForm frmDoc = GetActiveDocument();
            if (frmDoc != null) frmDoc.MedEditor.InsertSimpleElement();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Only reachable in serial writing mode, because UpdateButtonState hides and disables this
        /// button otherwise.
        /// </summary>
        private void toolbtnInsertDocument_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            IDocumentForm frmDoc = GetActiveDocument();
            if (frmDoc != null)
                MedDocCtrl.ShowInsertDocumentForm();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// The image is inserted by the editor itself through InsertLocalImage.
        /// </summary>
        private void toolbtnInsertImage_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            // 获取当前活动表单
            IDocumentForm frmDoc = GetActiveDocument();
            if (frmDoc != null) frmDoc.MedEditor.InsertLocalImage();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Title editing is a frame-level form, gated on an active form being present.
        /// </summary>
        private void toolbtnEditDocTitle_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            // 修改病历的标题
            if (GetActiveDocument() != null)
                MedDocCtrl.ShowModifyDocTitleForm();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Refreshing patient information goes through MedDocCtrl.RefreshElementData.
        /// </summary>
        private void toolbtnRefreshPatInfo_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            // 刷新病人基本信息
            if (GetActiveDocument() != null)
                MedDocCtrl.RefreshElementData();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Works without an active document; only the frame control must be alive.
        /// </summary>
        private void toolbtnRefDoc_Click(object sender, EventArgs e)
        {
            // 病历框架界面不可用了 
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed) return;

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            // 显示参考以往病历窗口
            MedDocCtrl.ShowRefDocumentForm();
            
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Recombination is a frame-level action and needs no active form here.
        /// </summary>
        private void toolbtnRefreshCombin_Click(object sender, EventArgs e)
        {
            // 病历框架界面不可用了 
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed) return;

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            // 刷新合并文档
            MedDocCtrl.ReCombinDocuments();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// frmDoc goes to the binder without a null test. UpdateButtonState enables this button
        /// only when an active document in New, Edited or LocalEdited state exists.
        /// </summary>
        private void toolbtnRefreshBindElement_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            // 同步共享信息
            IDocumentForm frmDoc = GetActiveDocument();
            StructBinder.Instance.HandleStructDataBind(frmDoc);

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// The find/replace form belongs to the frame but opens only while a form is active.
        /// </summary>
        private void toolbtnFindReplace_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            // 显示查找替换窗口
            IDocumentForm frmDoc = GetActiveDocument();
            if (frmDoc != null) MedDocCtrl.ShowFindReplaceForm();

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// The active form is checked but not passed on. BugChecker.Instance.CheckDocument is
        /// called with false and nothing else.
        /// </summary>
        private void toolbtnCheckDocBugs_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.WaitCursor);

            IDocumentForm frmDoc = GetActiveDocument();
            if (frmDoc != null)
                BugChecker.Instance.CheckDocument(false);

            GlobalMethods.UI.SetCursor(MedDocCtrl, Cursors.Default);
        }
        #endregion        
    }
}
