/*
 * A right-click menu for the medical document control passed to its constructor: a
 * ContextMenuStrip whose items are created only the first time it opens. Each time it opens, every
 * item is first disabled, and the edit, save and insert-document items are also hidden. Items are
 * then turned back on in stages. This depends on whether user, patient and visit info are bound,
 * whether the active document form has an open document and an editor, which state that document
 * is in, and whether the editor has unsaved changes. Each click handler checks the owner, puts up
 * a wait cursor, hands the work to the owning control, its active editor or the structure binder,
 * and then restores the default cursor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using JalleRix;
using System.ComponentModel;
using System.Resources;
using JalleRix.Common;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Document;
using JalleRix.PadWrapper;

namespace JalleRix.MedDoc.Menus
{
    /// <summary>
    /// Context menu tied to one MedDocCtrl. It holds no document state of its own and reads
    /// everything from the owner's active document each time it opens.
    /// </summary>
    internal class PopupMenu : ContextMenuStrip
    {
        /// <summary>
        /// Set only when the constructor gets a non-null, undisposed owner; otherwise it stays
        /// null. Then OnOpened leaves every item disabled and every click handler returns at its
        /// first check.
        /// </summary>
        private MedDocCtrl m_MedDocCtrl;
        private MdsMenuItem mnuCut;
        private MdsMenuItem mnuCopyNoFormat;
        private MdsMenuItem mnuCopyByFormat;
        private MdsMenuItem mnuPaste;
        private MdsMenuItem mnuRefreshShareInfo;
        private MdsMenuItem mnuInsertDocument;
        private MdsMenuItem mnuEditDocument;
        private MdsMenuItem mnuSaveDocument;
        private MdsMenuItem mnuShowDocumentList;
        private MdsMenuItem mnuSplitDocument;
        private MdsMenuItem mnuShowExamResultList;
        private MdsMenuItem mnuShowLabResultList;
        private MdsMenuItem mnuShowClinicRxList;
        private MdsMenuItem mnuShowOrderList;
        private MdsMenuItem mnuShowVitalSignsList;
        private MdsMenuItem mnuShowSmallTempletList;
        private MdsMenuItem mnuInsertUserName;
        private MdsMenuItem mnuInsertMedTerm;
        private MdsMenuItem munInsertICD;
        private MdsMenuItem mnuSaveToDictLib;
        private MdsMenuItem mnuElementProperty;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripSeparator toolStripSeparator4;

        /// <summary>
        /// Builds all items and adds them to Items in one AddRange call, so the array order is the
        /// on-screen order and the four separators split the menu into groups. It then sets each
        /// item's name, caption, optional image or tooltip, and Click handler. OnOpening only calls
        /// it while Items is empty, so the handlers are wired once.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.toolStripSeparator4 = new ToolStripSeparator();
            this.mnuCut = new MdsMenuItem();
            this.mnuCopyNoFormat = new MdsMenuItem();
            this.mnuCopyByFormat = new MdsMenuItem();
            this.mnuPaste = new MdsMenuItem();
            this.mnuRefreshShareInfo = new MdsMenuItem();
            this.mnuSaveDocument = new MdsMenuItem();
            this.mnuEditDocument = new MdsMenuItem();
            this.mnuShowDocumentList = new MdsMenuItem();
            this.mnuSplitDocument = new MdsMenuItem();
            this.mnuInsertDocument = new MdsMenuItem();
            this.mnuShowExamResultList = new MdsMenuItem();
            this.mnuShowLabResultList = new MdsMenuItem();
            this.mnuShowClinicRxList = new MdsMenuItem();
            this.mnuShowOrderList = new MdsMenuItem();
            this.mnuShowVitalSignsList = new MdsMenuItem();
            this.mnuShowSmallTempletList = new MdsMenuItem();
            this.mnuInsertUserName = new MdsMenuItem();
            this.mnuInsertMedTerm = new MdsMenuItem();
            this.munInsertICD = new MdsMenuItem();
            this.mnuSaveToDictLib = new MdsMenuItem();
            this.mnuElementProperty = new MdsMenuItem();
            this.Items.AddRange(new ToolStripItem[] {
                this.mnuEditDocument, this.mnuSaveDocument, this.mnuInsertDocument, this.mnuShowDocumentList, this.mnuSplitDocument, this.toolStripSeparator1,this.mnuShowExamResultList,
                this.mnuShowLabResultList, this.mnuShowClinicRxList, this.mnuShowOrderList, this.mnuShowVitalSignsList, this.mnuShowSmallTempletList, this.toolStripSeparator2,
                this.munInsertICD,this.mnuInsertMedTerm, this.mnuInsertUserName, this.mnuSaveToDictLib, this.mnuRefreshShareInfo,this.toolStripSeparator3,
                this.mnuCut, this.mnuCopyNoFormat, this.mnuCopyByFormat, this.mnuPaste, this.toolStripSeparator4,
                this.mnuElementProperty});

            //
            // mnuCut
            //
            this.mnuCut.Name = "mnuCut";
            this.mnuCut.Text = "剪切";
            this.mnuCut.Image = global::JalleRix.MedDoc.Properties.Resources.Cut;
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
            this.mnuCopyNoFormat.Image = global::JalleRix.MedDoc.Properties.Resources.Copy;
            this.mnuCopyNoFormat.Click += new System.EventHandler(this.mnuCopyNoFormat_Click);

            //
            // mnuPaste
            // 
            this.mnuPaste.Name = "mnuPaste";
            this.mnuPaste.Text = "粘贴";
            this.mnuPaste.Image = global::JalleRix.MedDoc.Properties.Resources.Paste;
            this.mnuPaste.Click += new System.EventHandler(this.mnuPaste_Click);

            // 
            // mnuEditDocument
            // 
            this.mnuEditDocument.Name = "mnuEditDocument";
            this.mnuEditDocument.Text = "修订当前病历";
            this.mnuEditDocument.Image = global::JalleRix.MedDoc.Properties.Resources.EditDoc;
            this.mnuEditDocument.Click += new EventHandler(mnuEditDocument_Click);       

            //
            // mnuSaveDocument
            // 
            this.mnuSaveDocument.Name = "mnuSaveDocument";
            this.mnuSaveDocument.Text = "保存当前病历";
            this.mnuSaveDocument.Image = global::JalleRix.MedDoc.Properties.Resources.SaveDoc;
            this.mnuSaveDocument.Click += new EventHandler(mnuSaveDocument_Click);

            // 
            // mnuShowDocumentList
            // 
            this.mnuShowDocumentList.Name = "mnuShowDocumentList";
            this.mnuShowDocumentList.Text = "参考以往病历";
            this.mnuShowDocumentList.ToolTipText = "参考以往病历\n从这里您可以查看当前病人历次就诊的所有病历文档";
            this.mnuShowDocumentList.Image = global::JalleRix.MedDoc.Properties.Resources.RefDoc;
            this.mnuShowDocumentList.Click += new System.EventHandler(this.mnuShowDocumentList_Click);

            //
            // mnuSplitDocument
            // 
            this.mnuSplitDocument.Name = "mnuSplitDocument";
            this.mnuSplitDocument.Text = "分栏显示病历";
            this.mnuSplitDocument.Click += new System.EventHandler(this.mnuSplitDocument_Click);

            //
            // mnuInsertDocument
            // 
            this.mnuInsertDocument.Name = "mnuSplitDocument";
            this.mnuInsertDocument.Text = "插入病历记录";
            this.mnuInsertDocument.ToolTipText = "插入病历记录\n在这里您可以在当前病历中插入一个子病历,比如在病程中插入查房记录";
            this.mnuInsertDocument.Image = global::JalleRix.MedDoc.Properties.Resources.InsertDocument;
            this.mnuInsertDocument.Click += new System.EventHandler(this.mnuInsertDocument_Click);

            //
            // mnuShowExamResultList
            //  
            this.mnuShowExamResultList.Name = "mnuShowExamResultList";
            this.mnuShowExamResultList.Text = "导入检查结果";
            this.mnuShowExamResultList.Image = global::JalleRix.MedDoc.Properties.Resources.ImportExam;
            this.mnuShowExamResultList.Click += new System.EventHandler(this.mnuShowExamResultList_Click);

            //
            // mnuShowLabResultList
            // 
            this.mnuShowLabResultList.Name = "mnuShowLabResultList";
            this.mnuShowLabResultList.Text = "导入检验结果";
            this.mnuShowLabResultList.Image = global::JalleRix.MedDoc.Properties.Resources.ImportLab;
            this.mnuShowLabResultList.Click += new System.EventHandler(this.mnuShowLabResultList_Click);

            //
            // mnuShowClinicRxList
            // 
            this.mnuShowClinicRxList.Name = "mnuShowClinicRxList";
            this.mnuShowClinicRxList.Text = "导入门诊处方";
            this.mnuShowClinicRxList.Image = global::JalleRix.MedDoc.Properties.Resources.ImportRx;
            this.mnuShowClinicRxList.Click += new System.EventHandler(this.mnuShowClinicRxList_Click);

            //
            // mnuShowOrderList
            // 
            this.mnuShowOrderList.Name = "mnuShowOrderList";
            this.mnuShowOrderList.Text = "导入住院医嘱";
            this.mnuShowOrderList.Image = global::JalleRix.MedDoc.Properties.Resources.ImportOrder;           
            this.mnuShowOrderList.Click += new System.EventHandler(this.mnuShowOrderList_Click);

            //
            // mnuShowVitalSignsList
            // 
            this.mnuShowVitalSignsList.Name = "mnuShowVitalSignsList";
            this.mnuShowVitalSignsList.Text = "导入生命体征";
            this.mnuShowVitalSignsList.Image = global::JalleRix.MedDoc.Properties.Resources.VitalSigns;
            this.mnuShowVitalSignsList.Click += new System.EventHandler(this.mnuShowVitalSignsList_Click);

            //
            // mnuShowSmallTempletList
            // 
            this.mnuShowSmallTempletList.Name = "mnuShowSmallTempletList";
            this.mnuShowSmallTempletList.Text = "结构化小模板";
            this.mnuShowSmallTempletList.ToolTipText = "插入结构化小模板\n在这里您可以针对病历中某一部分内容制作和导入模板";
            this.mnuShowSmallTempletList.Image = global::JalleRix.MedDoc.Properties.Resources.ImportSmallTemplet;
            this.mnuShowSmallTempletList.Click += new System.EventHandler(this.mnuShowSmallTempletList_Click);

            //
            // mnuInsertUserName
            // 
            this.mnuInsertUserName.Name = "mnuInsertUserName";
            this.mnuInsertUserName.Text = "插入个人签名";
            this.mnuInsertUserName.Click += new System.EventHandler(this.mnuInsertUserName_Click);

            //
            // mnuInsertMedTerm
            // 
            this.mnuInsertMedTerm.Name = "mnuInsertMedTerm";
            this.mnuInsertMedTerm.Text = "插入医学术语";
            this.mnuInsertMedTerm.Image = global::JalleRix.MedDoc.Properties.Resources.MedTerm;
            this.mnuInsertMedTerm.Click += new System.EventHandler(this.mnuInsertMedTerm_Click);

            //
            // munInsertICD
            // 
            this.munInsertICD.Name = "munInsertICD";
            this.munInsertICD.Text = "插入ICD诊断";
            this.munInsertICD.Image = global::JalleRix.MedDoc.Properties.Resources.ICD;
            this.munInsertICD.Click += new System.EventHandler(this.munInsertICD_Click);

            //
            // mnuSaveToDictLib
            // 
            this.mnuSaveToDictLib.Name = "mnuSaveToDictLib";
            this.mnuSaveToDictLib.Text = "添加为新词条";
            this.mnuSaveToDictLib.ToolTipText = "添加为新词条\n允许您将病历中选中的内容、常用的语句或文本模板保存到自定义词库" +
                "\n保存后,当您在病历中输入前几个字时,系统便会自动带出这个语句或文本模板";
            this.mnuSaveToDictLib.Click += new System.EventHandler(this.mnuSaveToDictLib_Click);

            //
            // mnuElementProperty
            // 
            this.mnuElementProperty.Name = "mnuElementProperty";
            this.mnuElementProperty.Text = "查看元素属性(&E)...";
            this.mnuElementProperty.Click += new EventHandler(mnuElementProperty_Click);

            //
            // mnuRefreshShareInfo
            // 
            this.mnuRefreshShareInfo.Name = "mnuRefreshShareInfo";
            this.mnuRefreshShareInfo.Text = "同步共享信息";
            this.mnuRefreshShareInfo.ToolTipText = "手动同步共享信息\n系统会重新从数据库和其他病历中获取姓名,主诉等";
            this.mnuRefreshShareInfo.Image = global::JalleRix.MedDoc.Properties.Resources.RefreshBind;
            this.mnuRefreshShareInfo.Click += new System.EventHandler(this.mnuRefreshShareInfo_Click);

        }

        /// <summary>
        /// Sets only the shortcut text shown beside each item, taken from the KeysHelper singleton.
        /// In WinForms, ShortcutKeyDisplayString does not bind a key, so the keys themselves must
        /// be handled elsewhere. It must run after InitializeComponent, because before that the
        /// item fields are null. Items not listed here show no shortcut text.
        /// </summary>
        private void InitializeShortcutKeys()
        {
            this.mnuCut.ShortcutKeyDisplayString = Utility.KeysHelper.Instance.GetHotKeyText(Utility.KeysHelper.ActionName.Cut);
            this.mnuCopyByFormat.ShortcutKeyDisplayString = Utility.KeysHelper.Instance.GetHotKeyText(Utility.KeysHelper.ActionName.CopyByFormat);
            this.mnuCopyNoFormat.ShortcutKeyDisplayString = Utility.KeysHelper.Instance.GetHotKeyText(Utility.KeysHelper.ActionName.CopyNoFormat);
            this.mnuPaste.ShortcutKeyDisplayString = Utility.KeysHelper.Instance.GetHotKeyText(Utility.KeysHelper.ActionName.Paste);
            this.mnuRefreshShareInfo.ShortcutKeyDisplayString = Utility.KeysHelper.Instance.GetHotKeyText(Utility.KeysHelper.ActionName.RefreshShareInfo);
            this.mnuEditDocument.ShortcutKeyDisplayString = Utility.KeysHelper.Instance.GetHotKeyText(Utility.KeysHelper.ActionName.EditDocument);
            this.mnuSaveToDictLib.ShortcutKeyDisplayString = Utility.KeysHelper.Instance.GetHotKeyText(Utility.KeysHelper.ActionName.SaveToDictionary);
            this.mnuSaveDocument.ShortcutKeyDisplayString = Utility.KeysHelper.Instance.GetHotKeyText(Utility.KeysHelper.ActionName.SaveDocument);
            this.mnuShowDocumentList.ShortcutKeyDisplayString = Utility.KeysHelper.Instance.GetHotKeyText(Utility.KeysHelper.ActionName.ShowPastDocList);
            this.mnuSplitDocument.ShortcutKeyDisplayString = Utility.KeysHelper.Instance.GetHotKeyText(Utility.KeysHelper.ActionName.SplitDocument);
            this.mnuInsertDocument.ShortcutKeyDisplayString = Utility.KeysHelper.Instance.GetHotKeyText(Utility.KeysHelper.ActionName.InsertDocument);
            this.mnuShowSmallTempletList.ShortcutKeyDisplayString = Utility.KeysHelper.Instance.GetHotKeyText(Utility.KeysHelper.ActionName.ShowSmallTemplet);
        }

        /// <summary>
        /// Only names the strip and stores the owner. The items are built later in OnOpening, so a
        /// menu that is never opened creates no items.
        /// </summary>
        public PopupMenu(MedDocCtrl owner)
        {
            this.Name = "menuPopup";
            this.Text = "病历右键菜单(&P)";
            // An owner that is null or already disposed is ignored, which leaves m_MedDocCtrl
            // null.
            if (owner != null && !owner.IsDisposed)
            {
                m_MedDocCtrl = owner;
            }
        }

        /// <summary>
        /// Read-only access to the owner. It returns null when the constructor rejected the owner,
        /// and every handler checks for that.
        /// </summary>
        public MedDocCtrl MedDocCtrl
        {
            get
            {
                return m_MedDocCtrl;
            }
        }

        /// <summary>
        /// Builds the items lazily on the first opening. The base call runs first so that any
        /// Opening subscribers still see the event.
        /// </summary>
        protected override void OnOpening(CancelEventArgs e)
        {
            base.OnOpening(e);
            // Items.Count is the one-time flag: after the first build the strip is never empty, so
            // later openings skip this block.
            if (this.Items.Count <= 0)
            {
                // A WinForms drop-down that has no items to show starts its Opening event with
                // Cancel set. Clearing it lets the first right-click show the menu that has just
                // been filled.
                e.Cancel = false;
                this.InitializeComponent();
                this.InitializeShortcutKeys();
            }
        }



        /// <summary>
        /// Recomputes item availability on every open, starting from an all-off state, so that
        /// nothing carries over from a previous document or state. The early returns below leave
        /// the menu in that all-off state.
        /// </summary>
        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);

            // Baseline reset: every item is disabled here, including mnuElementProperty at 333.
            // The edit, save and insert-document items are also hidden, so they reappear only when
            // a later branch turns them on.
            this.mnuCut.Enabled = false;
            this.mnuCopyByFormat.Enabled = false;
            this.mnuCopyNoFormat.Enabled = false;
            this.mnuPaste.Enabled = false;
            this.mnuSaveToDictLib.Enabled = false;
            this.mnuRefreshShareInfo.Enabled = false;
            this.mnuShowDocumentList.Enabled = false;
            this.mnuSplitDocument.Enabled = false;
            this.mnuShowExamResultList.Enabled = false;
            this.mnuShowLabResultList.Enabled = false;
            this.mnuShowClinicRxList.Enabled = false;
            this.mnuShowOrderList.Enabled = false;
            this.mnuShowVitalSignsList.Enabled = false;
            this.mnuShowSmallTempletList.Enabled = false;
            this.mnuInsertUserName.Enabled = false;
            this.mnuInsertMedTerm.Enabled = false;
            this.munInsertICD.Enabled = false;
            // Visible and Enabled are written only when they would change, and the same pattern is
            // used for the save and insert items.
            if (this.mnuEditDocument.Visible)
            {
                this.mnuEditDocument.Visible = false;
            }
            if (this.mnuEditDocument.Enabled)
            {
                this.mnuEditDocument.Enabled = false;
            }
            if (this.mnuSaveDocument.Visible)
            {
                this.mnuSaveDocument.Visible = false;
            }
            if (this.mnuSaveDocument.Enabled)
            {
                this.mnuSaveDocument.Enabled = false;
            }
            this.mnuElementProperty.Enabled = false;
            if (this.mnuInsertDocument.Visible)
            {
                this.mnuInsertDocument.Visible = false;
            }
            if (this.mnuInsertDocument.Enabled)
            {
                this.mnuInsertDocument.Enabled = false;
            }
            // Without a bound user, patient and visit, or without an owner, nothing is enabled.
            if (this.MedDocCtrl == null || JalleRix.DataLayer.SystemParam.Instance.UserInfo == null ||
                JalleRix.DataLayer.SystemParam.Instance.PatientInfo == null || JalleRix.DataLayer.SystemParam.Instance.VisitInfo == null)
            {
                //如果病人信息没有绑定,那么无法执行任何操作
                return;
            }
            IDocumentForm doc = this.MedDocCtrl.ActiveDocument;
            // A missing document form or document, or a document in the Closed state, also leaves
            // everything disabled.
            if (doc == null || doc.Document == null || doc.Document.DocState == DocumentState.Closed)
            {
                return;
            }
            if (doc.MedEditor == null)
            {
                return;
            }
            // Items that do not change text: the past-document list, the split view and both copy
            // modes. Saving a selection to the dictionary is enabled at 365. These work in any
            // state past the checks above, including ReadOnly.
            this.mnuShowDocumentList.Enabled = true;
            this.mnuSplitDocument.Enabled = true;
            if (doc.MedEditor != null && !doc.MedEditor.IsDisposed)
            {
                // The check mark mirrors the editor's current split state, so the item acts as a
                // toggle; mnuSplitDocument_Click flips that same flag.
                this.mnuSplitDocument.Checked = doc.MedEditor.IsEditorSplit;
            }
            this.mnuCopyByFormat.Enabled = true;
            this.mnuCopyNoFormat.Enabled = true;
            this.mnuSaveToDictLib.Enabled = true;

            // Normal, NewDoc and Edit are the only states that enable the items which change
            // content: the imports, the small templet, the signature, medical terms, ICD, refresh,
            // cut, paste and element properties. For example, a ReadOnly document gets none of
            // these.
            if (doc.Document.DocState == DocumentState.Normal ||
               doc.Document.DocState == DocumentState.NewDoc ||
               doc.Document.DocState == DocumentState.Edit)
            {
                //如果这个病历是正常的病历或者是正在编辑但是没有保存,那么检查下是否允许编辑
                //因为只有在正常的情形下才显示编辑的菜单
                this.mnuShowExamResultList.Enabled = true;
                this.mnuShowLabResultList.Enabled = true;
                this.mnuShowClinicRxList.Enabled = true;
                this.mnuShowOrderList.Enabled = true;
                this.mnuShowVitalSignsList.Enabled = true;
                this.mnuShowSmallTempletList.Enabled = true;
                this.mnuInsertUserName.Enabled = true;
                this.mnuInsertMedTerm.Enabled = true;
                this.munInsertICD.Enabled = true;
                this.mnuRefreshShareInfo.Enabled = true;

                this.mnuCut.Enabled = true;
                this.mnuPaste.Enabled = true;

                // Save appears only when the editor reports unsaved changes. A document in the
                // Edit state with no changes keeps Save hidden and disabled.
                if (doc.MedEditor.IsModified)
                {
                    this.mnuSaveDocument.Enabled = true;
                    if (!this.mnuSaveDocument.Visible)
                    {
                        this.mnuSaveDocument.Visible = true;
                    }
                }
                this.mnuElementProperty.Enabled = true;


                // The WritingBySerial system option decides whether the insert-document item is
                // shown at all. When it is false, the item stays hidden and disabled.
                bool bInsertRecord = DataLayer.SystemParam.Instance.SystemOption.WritingBySerial;
                if (this.mnuInsertDocument.Visible != bInsertRecord)
                {
                    this.mnuInsertDocument.Visible = bInsertRecord;
                }
                if (this.mnuInsertDocument.Visible)
                {
                    this.mnuInsertDocument.Enabled = true;
                }

            }
            // This check does not depend on the editable-state block above. A combined document in
            // the Normal state therefore gets both the editing items and the edit-document item,
            // while a plain ReadOnly document gets only the edit-document item beyond the
            // baseline.
            if (doc.Document.IsCombinDoc || doc.Document.DocState == DocumentState.ReadOnly)
            {
                this.mnuEditDocument.Enabled = true;
                if (!this.mnuEditDocument.Visible)
                {
                    this.mnuEditDocument.Visible = true;
                }
            }
        }

        /// <summary>
        /// Cut, copy and paste act straight on the active document's editor, without a wait cursor,
        /// since they are immediate clipboard operations.
        /// </summary>
        private void mnuCut_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                // 如果当前没有激活的病历
                return;
            }
            this.MedDocCtrl.ActiveDocument.MedEditor.Cut();
        }

        private void mnuCopyByFormat_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                // 如果当前没有激活的病历
                return;
            }
            // The flag picks the copy mode: true here for the formatted copy, false in
            // mnuCopyNoFormat_Click.
            this.MedDocCtrl.ActiveDocument.MedEditor.Copy(true);
        }

        private void mnuCopyNoFormat_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                // 如果当前没有激活的病历
                return;
            }
            this.MedDocCtrl.ActiveDocument.MedEditor.Copy(false);
        }

        private void mnuPaste_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                // 如果当前没有激活的病历
                return;
            }
            this.MedDocCtrl.ActiveDocument.MedEditor.Paste();
        }

        /// <summary>
        /// Pattern shared by most handlers below: show the wait cursor, call Update so any pending
        /// repaint of the control happens before the possibly modal call, open the form through the
        /// owner, then restore the default cursor.
        /// </summary>
        private void mnuInsertMedTerm_Click(object sender, EventArgs e)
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

        private void munInsertICD_Click(object sender, EventArgs e)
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
        /// This guard checks the owner's disposal rather than the active document, leaving that
        /// check to EditDocument on the owner.
        /// </summary>
        private void mnuEditDocument_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
            this.MedDocCtrl.Update();
            this.MedDocCtrl.EditDocument();
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }

        private void mnuSaveDocument_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
            this.MedDocCtrl.Update();
            // Saves through the owner, passing true; the meaning of that flag is defined by
            // MedDocCtrl.SaveDocument.
            this.MedDocCtrl.SaveDocument(true);
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }

        private void mnuShowDocumentList_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
            this.MedDocCtrl.Update();
            this.MedDocCtrl.ShowRefDocumentForm();
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }

        private void mnuSplitDocument_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                // 如果当前没有激活的病历
                return;
            }
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
            // Toggle: it requests the opposite of the editor's current split state, which OnOpened
            // showed as the Checked mark.
            bool bSplit = !this.MedDocCtrl.ActiveDocument.MedEditor.IsEditorSplit;
            this.MedDocCtrl.ActiveDocument.MedEditor.SplitDocument(bSplit);
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }

        private void mnuInsertDocument_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                // 如果当前没有激活的病历
                return;
            }
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
            this.MedDocCtrl.ShowInsertDocumentForm();
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Inserts the signed-in user's name as plain text and right-aligns it. It does nothing
        /// when no user is bound, the same condition that keeps this item disabled in OnOpened.
        /// </summary>
        private void mnuInsertUserName_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }
            if (DataLayer.SystemParam.Instance.UserInfo == null)
            {
                return;
            }
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
            this.MedDocCtrl.Update();
            // The name goes in through the owner's ImportTextData, so it is inserted like any
            // other imported text.
            this.MedDocCtrl.ImportTextData(DataLayer.SystemParam.Instance.UserInfo.Name);
            if (this.MedDocCtrl.ActiveDocument != null)
            {
                // The alignment is applied after the import, so it acts on the active editor's
                // current paragraph once the name has been inserted.
                this.MedDocCtrl.ActiveDocument.MedEditor.SetParagraphAlign(AlignStyle.Right);
            }
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// The lab, prescription, order, exam, vital-signs and small-templet handlers below differ
        /// only in which import form the owner opens.
        /// </summary>
        private void mnuShowLabResultList_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                return;
            }
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
            this.MedDocCtrl.Update();
            this.MedDocCtrl.ShowTestImportForm();
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }

        private void mnuShowClinicRxList_Click(object sender, EventArgs e)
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

        private void mnuShowOrderList_Click(object sender, EventArgs e)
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

        private void mnuShowExamResultList_Click(object sender, EventArgs e)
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

        private void mnuShowVitalSignsList_Click(object sender, EventArgs e)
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

        private void mnuShowSmallTempletList_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                return;
            }
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
            this.MedDocCtrl.Update();
            this.MedDocCtrl.ShowSmallTempletForm();
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Delegates to the active editor, which shows the properties of the element it currently
        /// has in focus.
        /// </summary>
        private void mnuElementProperty_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                return;
            }
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
            this.MedDocCtrl.ActiveDocument.MedEditor.ShowElementProperty();
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }

        /// <summary>
        /// Opens the owner's new-dictionary form. There is no Update call before it, unlike most
        /// other handlers.
        /// </summary>
        private void mnuSaveToDictLib_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                return;
            }
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
            this.MedDocCtrl.ShowNewDictionaryForm();
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }

        private void mnuRefreshShareInfo_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.ActiveDocument == null)
            {
                return;
            }
            // Unlike the import items, this opens no dialog: it hands the whole active document
            // form to the StructBinder singleton, which redoes the structured data binding in
            // place.
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
            this.MedDocCtrl.Update();
            //重新绑定数据
            Utility.StructBinder.Instance.HandleStructDataBind(this.MedDocCtrl.ActiveDocument);

            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }

    }
}
