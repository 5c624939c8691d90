/*
 * Lists the modified, unsaved documents of the current patient and visit as buttons, and returns
 * the user's choice as a dialog result for the caller to act on. The list is built after the form
 * is shown. InitUnsavedDocList passes either every document in the docking control or only its
 * active one to CreateListButton, which adds a button only for forms that pass its filters. Each
 * button's Tag holds its document form, so selecting a button activates that form. The dialog
 * itself saves or discards nothing.
 */
using System;
using System.Windows.Forms;
using JalleRix.CtrlsLib;
using JalleRix.MedDoc;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Document;
using JalleRix.CtrlsLib.ButtonView;
using JalleRix.Common;
using JalleRix.MedDoc.DockForms;

namespace JalleRix.MedDoc.Dialogs
{
    internal partial class SaveDocumentForm : BaseForm
    {
        MedDocCtrl m_medDocCtrl;

        /// <summary>
        /// When true, only the control's active document is examined. It must be set before the
        /// form is shown, because the list is built in OnShown.
        /// </summary>
        bool m_bActiveOnly;

        public bool ActiveOnly
        {
            get { return m_bActiveOnly; }
            set { m_bActiveOnly = value; }
        }

        public SaveDocumentForm(MedDocCtrl medDocCtrl)
        {
            InitializeComponent();
            m_medDocCtrl = medDocCtrl;
            Opacity = 0.95;
            Icon = Properties.Resources.Warning;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            // Repaints the form with the wait cursor before the document list is built.
            Update();
            InitUnsavedDocList();
            System.Windows.Forms.Application.DoEvents();
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// Adds a button for one document form. It returns silently in any of these cases: patient
        /// or visit info is not loaded, the form is null, disposed or not a DockContentBase, its
        /// editor is unmodified, it has no document, the document is in the initial or recycle-bin
        /// state, or the document belongs to another patient or visit.
        /// </summary>
        private void CreateListButton(IDocumentForm documentForm)
        {
            //防止未初始化完毕就打开关闭病历查看历史病历
            if ((SystemParam.Instance.PatientInfo == null) || (SystemParam.Instance.VisitInfo == null))
                return;

            DockContentBase dockForm = documentForm as DockContentBase;
            if ((dockForm == null) || dockForm.IsDisposed) return;

            if (documentForm == null) return;
            if (!documentForm.MedEditor.IsModified) return;
            if (documentForm.Document == null) return;
            if (documentForm.Document.DocState == DocumentState.ds_Initial) return;
            if (documentForm.Document.DocState == DocumentState.ds_DelToRecyleBin) return;

            //仅查看当前登录病人的病历
            if (documentForm.Document.PatientID != SystemParam.Instance.PatientInfo.ID) return;
            //仅查看当前登录病例的病历
            if (documentForm.Document.VisitID != SystemParam.Instance.VisitInfo.ID) return;

            ListButton listButton = new ListButton();

            // The form is kept in Tag so the selection handler can activate it later.
            listButton.Tag = documentForm;
            listButton.Text = documentForm.DockHandler.TabText;
            // The subhead shows the creator name followed by the display time, joined by the fixed
            // text in the format string.
            listButton.Subhead = string.Format("{0}创建于{1}",
                documentForm.Document.CreatorName,
                documentForm.Document.GetUIDisplayTime());

            this.pnlDocList.Controls.Add(listButton);

            // Preselects the button of the document that is already active in the control.
            if (m_medDocCtrl != null)
            {
                if (m_medDocCtrl.ActiveDocument == documentForm)
                {
                    pnlDocList.SelectedButton = listButton;
                }
            }
        }

        private void InitUnsavedDocList()
        {
            if (m_medDocCtrl == null || m_medDocCtrl.IsDisposed)
                return;

            // Clears earlier buttons so a repeated call does not list a document twice.
            pnlDocList.Controls.Clear();

            if (!m_bActiveOnly)
            {
                foreach (WeifenLuo.WinFormsUI.Docking.IDockContent dockContent in m_medDocCtrl.Documents)
                {
                    IDocumentForm documentForm = dockContent as IDocumentForm;

                    CreateListButton(documentForm);
                }
            }
            else
            {
                CreateListButton(m_medDocCtrl.ActiveDocument);
            }

            // With no qualifying document, only Cancel stays usable. With exactly one, the save
            // button's text and image change from save-all to a single save.
            if (pnlDocList.Controls.Count == 0)
            {
                btnSave.Enabled = false;
                btnDiscard.Enabled = false;
            }
            else if (pnlDocList.Controls.Count == 1)
            {
                btnSave.Text = "保存";
                btnSave.Image = Properties.Resources.SaveDoc;
            }
        }

        private void pnlDocList_SelectedButtonChanged(object sender, EventArgs e)
        {
            if (pnlDocList.SelectedButton == null) return;

            IDocumentForm documentForm = pnlDocList.SelectedButton.Tag as IDocumentForm;

            // Brings the chosen document's tab to the front in the main window while the dialog
            // stays open.
            if (documentForm != null && !documentForm.IsDisposed)
                documentForm.DockHandler.Activate();
        }

        /// <summary>
        /// The three buttons differ only in the result they set: Yes to save, No to discard, Cancel
        /// to abort. Each leaves the wait cursor set while the dialog closes.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            DialogResult = DialogResult.Yes;
        }

        private void btnDiscard_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            DialogResult = DialogResult.No;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            DialogResult = DialogResult.Cancel;
        }
    }
}
