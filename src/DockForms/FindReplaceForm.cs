/*
 * Provides a dockable find-and-replace panel that sends searches and replacements to the editor of
 * the host control's active document. OnRefreshView is the single place that decides which inputs
 * and buttons are enabled, and it is re-run whenever the active document, its state or either text
 * box changes. The click handlers re-check the same document conditions before calling the editor.
 * Controls are built in OnLoad rather than in the constructor, so anything that touches them
 * relies on the form having loaded.
 */
namespace JalleRix.MedDoc.DockForms
{
    using WeifenLuo.WinFormsUI.Docking;
    using JalleRix.CtrlsLib;
    using JalleRix.Common;
    using JalleRix.DataLayer;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    internal class FindReplaceForm : DockContentBase
    {
        private BaseButton btnFindNext;
        private BaseButton btnReplace;
        private BaseButton btnReplaceAll;
        private IContainer components;
        private Label lblFindText;
        private Label lblReplaceText;
        private TextBox txtFindText;
        private TextBox txtReplaceText;

        /// <summary>
        /// Closing the panel hides it instead of disposing it, so the same instance keeps its typed
        /// text across reopenings; it first appears floating but may be docked on any side.
        /// </summary>
        public FindReplaceForm(JalleRix.MedDoc.MedDocCtrl medDocCtrl) : base(medDocCtrl)
        {
            base.HideOnClose = true;
            base.ShowHint = DockState.Float;
            base.DockAreas = DockAreas.Float | DockAreas.DockLeft | DockAreas.DockRight | DockAreas.DockTop | DockAreas.DockBottom;
        }

        /// <summary>
        /// Repeats the document guard from OnRefreshView because the active document or its state
        /// can change between the last refresh and the click.
        /// </summary>
        private void btnFindNext_Click(object sender, EventArgs e)
        {
            if ((this.MedDocCtrl != null) && !this.MedDocCtrl.IsDisposed)
            {
                JalleRix.MedDoc.Document.IDocumentForm activeDocument = this.MedDocCtrl.ActiveDocument;
                if (((activeDocument != null) && (activeDocument.Document != null)) && (activeDocument.Document.DocState != DocumentState.Empty))
                {
                    activeDocument.MedEditor.FindNextText(this.txtFindText.Text);
                }
            }
        }

        private void btnReplace_Click(object sender, EventArgs e)
        {
            if ((this.MedDocCtrl != null) && !this.MedDocCtrl.IsDisposed)
            {
                JalleRix.MedDoc.Document.IDocumentForm activeDocument = this.MedDocCtrl.ActiveDocument;
                if (((activeDocument != null) && (activeDocument.Document != null)) && (activeDocument.Document.DocState != DocumentState.Empty))
                {
                    // The false argument asks the editor for a single replacement; the replace-all
                    // handler passes true.
                    activeDocument.MedEditor.ReplaceText(this.txtFindText.Text, this.txtReplaceText.Text, false);
                }
            }
        }

        private void btnReplaceAll_Click(object sender, EventArgs e)
        {
            if ((this.MedDocCtrl != null) && !this.MedDocCtrl.IsDisposed)
            {
                JalleRix.MedDoc.Document.IDocumentForm activeDocument = this.MedDocCtrl.ActiveDocument;
                if (((activeDocument != null) && (activeDocument.Document != null)) && (activeDocument.Document.DocState != DocumentState.Empty))
                {
                    // A wait cursor is shown only around the replace-all call, which may touch the
                    // whole document.
                    GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
                    activeDocument.MedEditor.ReplaceText(this.txtFindText.Text, this.txtReplaceText.Text, true);
                    GlobalMethods.UI.SetCursor(this, Cursors.Default);
                }
            }
        }

        /// <summary>
        /// Only the designer container is disposed here; the controls themselves belong to the
        /// form's Controls collection and are released by the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Every text box and button starts disabled, so nothing is usable until OnRefreshView runs
        /// from OnShown or a change notification.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.lblFindText = new Label();
            this.lblReplaceText = new Label();
            this.txtFindText = new TextBox();
            this.txtReplaceText = new TextBox();
            this.btnFindNext = new BaseButton();
            this.btnReplace = new BaseButton();
            this.btnReplaceAll = new BaseButton();
            base.SuspendLayout();
            this.lblFindText.AutoSize = true;
            this.lblFindText.Location = new Point(12, 0x11);
            this.lblFindText.Name = "lblFindText";
            this.lblFindText.Size = new Size(0x41, 12);
            this.lblFindText.TabIndex = 0;
            this.lblFindText.Text = "查找内容：";
            this.lblReplaceText.AutoSize = true;
            this.lblReplaceText.Location = new Point(12, 50);
            this.lblReplaceText.Name = "lblReplaceText";
            this.lblReplaceText.Size = new Size(0x35, 12);
            this.lblReplaceText.TabIndex = 1;
            this.lblReplaceText.Text = "替换为：";
            this.txtFindText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtFindText.Enabled = false;
            this.txtFindText.Location = new Point(0x59, 12);
            this.txtFindText.Name = "txtFindText";
            this.txtFindText.Size = new Size(0xcf, 0x15);
            this.txtFindText.TabIndex = 0;
            this.txtFindText.TextChanged += new EventHandler(this.txtFindText_TextChanged);
            this.txtReplaceText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtReplaceText.Enabled = false;
            this.txtReplaceText.Location = new Point(0x59, 0x2d);
            this.txtReplaceText.Name = "txtReplaceText";
            this.txtReplaceText.Size = new Size(0xcf, 0x15);
            this.txtReplaceText.TabIndex = 1;
            this.txtReplaceText.TextChanged += new EventHandler(this.txtReplaceText_TextChanged);
            this.btnFindNext.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnFindNext.Enabled = false;
            this.btnFindNext.Location = new Point(0xc9, 80);
            this.btnFindNext.Name = "btnFindNext";
            this.btnFindNext.Size = new Size(0x5f, 0x18);
            this.btnFindNext.TabIndex = 7;
            this.btnFindNext.Text = "查找下一个(&F)";
            this.btnFindNext.UseVisualStyleBackColor = true;
            this.btnFindNext.Click += new EventHandler(this.btnFindNext_Click);
            this.btnReplace.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnReplace.Enabled = false;
            this.btnReplace.Location = new Point(0xc9, 0x73);
            this.btnReplace.Name = "btnReplace";
            this.btnReplace.Size = new Size(0x5f, 0x18);
            this.btnReplace.TabIndex = 8;
            this.btnReplace.Text = "替换(&R)";
            this.btnReplace.UseVisualStyleBackColor = true;
            this.btnReplace.Click += new EventHandler(this.btnReplace_Click);
            this.btnReplaceAll.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnReplaceAll.Enabled = false;
            this.btnReplaceAll.Location = new Point(0x59, 0x73);
            this.btnReplaceAll.Name = "btnReplaceAll";
            this.btnReplaceAll.Size = new Size(0x5f, 0x18);
            this.btnReplaceAll.TabIndex = 9;
            this.btnReplaceAll.Text = "全部替换(&A)";
            this.btnReplaceAll.UseVisualStyleBackColor = true;
            this.btnReplaceAll.Click += new EventHandler(this.btnReplaceAll_Click);
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(240, 240, 240);
            base.ClientSize = new Size(0x133, 0x97);
            base.Controls.Add(this.btnReplaceAll);
            base.Controls.Add(this.btnReplace);
            base.Controls.Add(this.btnFindNext);
            base.Controls.Add(this.txtReplaceText);
            base.Controls.Add(this.txtFindText);
            base.Controls.Add(this.lblReplaceText);
            base.Controls.Add(this.lblFindText);
            this.Font = new Font("SimSun", 9f, FontStyle.Regular, GraphicsUnit.Point, 0x86);
            base.Name = "FindReplaceForm";
            this.Text = "查找和替换";
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Each change of active document re-evaluates which controls apply to the new document.
        /// </summary>
        protected override void OnActiveDocumentChanged()
        {
            this.OnRefreshView();
        }

        /// <summary>
        /// A document switching between editable, read-only and empty changes which buttons apply,
        /// so the view is refreshed.
        /// </summary>
        protected override void OnDocumentStateChanged()
        {
            this.OnRefreshView();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The controls are created here and not in the constructor, so OnRefreshView and
            // DefaultFindText depend on this having run.
            this.InitializeComponent();
            this.UpdateBounds();
            base.Icon = JalleRix.MedDoc.Properties.Resources.FindIcon;
        }

        /// <summary>
        /// Chooses enabled states in order: no host control or no loaded document disables
        /// everything; an empty find string enables only the find box; a read-only document allows
        /// find but not replace; an editable document enables replace only when the two strings
        /// differ. For example, with an editable document, find "abc" and replace "abc", Find Next
        /// is enabled while both replace buttons stay disabled, because the replacement would
        /// change nothing.
        /// </summary>
        public override void OnRefreshView()
        {
            if ((this.MedDocCtrl == null) || this.MedDocCtrl.IsDisposed)
            {
                this.btnFindNext.Enabled = false;
                this.btnReplace.Enabled = false;
                this.btnReplaceAll.Enabled = false;
                this.txtFindText.Enabled = false;
                this.txtReplaceText.Enabled = false;
            }
            else
            {
                JalleRix.MedDoc.Document.IDocumentForm activeDocument = this.MedDocCtrl.ActiveDocument;
                if (((activeDocument == null) || (activeDocument.Document == null)) || (activeDocument.Document.DocState == DocumentState.Empty))
                {
                    this.btnFindNext.Enabled = false;
                    this.btnReplace.Enabled = false;
                    this.btnReplaceAll.Enabled = false;
                    this.txtFindText.Enabled = false;
                    this.txtReplaceText.Enabled = false;
                }
                else
                {
                    // Each Enabled property is assigned only when its value would actually change.
                    if (!this.txtFindText.Enabled)
                    {
                        this.txtFindText.Enabled = true;
                    }
                    if (this.txtFindText.Text == string.Empty)
                    {
                        this.btnFindNext.Enabled = false;
                        this.btnReplace.Enabled = false;
                        this.btnReplaceAll.Enabled = false;
                        this.txtReplaceText.Enabled = false;
                    }
                    else
                    {
                        if (!this.btnFindNext.Enabled)
                        {
                            this.btnFindNext.Enabled = true;
                        }
                        // A read-only document keeps find working but turns off the replace box
                        // and both replace buttons.
                        if (activeDocument.Document.DocState == DocumentState.ReadOnly)
                        {
                            if (this.txtReplaceText.Enabled)
                            {
                                this.txtReplaceText.Enabled = false;
                            }
                            if (this.btnReplace.Enabled)
                            {
                                this.btnReplace.Enabled = false;
                            }
                            if (this.btnReplaceAll.Enabled)
                            {
                                this.btnReplaceAll.Enabled = false;
                            }
                        }
                        else
                        {
                            if (!this.txtReplaceText.Enabled)
                            {
                                this.txtReplaceText.Enabled = true;
                            }
                            // The comparison is an ordinary case-sensitive string equality, so
                            // "abc" and "ABC" count as different and replacing stays enabled.
                            if (this.txtFindText.Text != this.txtReplaceText.Text)
                            {
                                if (!this.btnReplace.Enabled)
                                {
                                    this.btnReplace.Enabled = true;
                                }
                                if (!this.btnReplaceAll.Enabled)
                                {
                                    this.btnReplaceAll.Enabled = true;
                                }
                            }
                            else
                            {
                                if (this.btnReplace.Enabled)
                                {
                                    this.btnReplace.Enabled = false;
                                }
                                if (this.btnReplaceAll.Enabled)
                                {
                                    this.btnReplaceAll.Enabled = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Paints the form before refreshing, then focuses the find box and selects its text so
            // that typing replaces any earlier search string.
            base.Update();
            this.OnRefreshView();
            this.txtFindText.Focus();
            this.txtFindText.SelectAll();
        }

        /// <summary>
        /// Each keystroke in either box re-runs the refresh so the buttons follow the current
        /// input.
        /// </summary>
        private void txtFindText_TextChanged(object sender, EventArgs e)
        {
            this.OnRefreshView();
        }

        private void txtReplaceText_TextChanged(object sender, EventArgs e)
        {
            this.OnRefreshView();
        }

        /// <summary>
        /// Hidden from the designer's property grid. Setting it fires the find box's TextChanged,
        /// which refreshes the buttons, and then selects the text.
        /// </summary>
        [Browsable(false)]
        public string DefaultFindText
        {
            get
            {
                return this.txtFindText.Text;
            }
            set
            {
                this.txtFindText.Text = value;
                this.txtFindText.SelectAll();
            }
        }
    }
}
