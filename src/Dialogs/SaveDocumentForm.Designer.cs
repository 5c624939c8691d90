namespace JalleRix.MedDoc.Dialogs
{
    partial class SaveDocumentForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.pnlDocList = new JalleRix.CtrlsLib.ButtonView.ListButtonView();
            this.btnCancel = new JalleRix.CtrlsLib.BaseButton();
            this.btnDiscard = new JalleRix.CtrlsLib.BaseButton();
            this.btnSave = new JalleRix.CtrlsLib.BaseButton();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(341, 12);
            this.label1.TabIndex = 4;
            this.label1.Text = "下面已经被修改的文档还没有保存，点击可以在主窗口中显示。";
            // 
            // pnlDocList
            // 
            this.pnlDocList.AutoScroll = true;
            this.pnlDocList.BackColor = System.Drawing.Color.White;
            this.pnlDocList.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlDocList.Location = new System.Drawing.Point(12, 28);
            this.pnlDocList.Name = "pnlDocList";
            this.pnlDocList.Padding = new System.Windows.Forms.Padding(1);
            this.pnlDocList.Size = new System.Drawing.Size(365, 192);
            this.pnlDocList.TabIndex = 0;
            this.pnlDocList.SelectedButtonChanged += new System.EventHandler(this.pnlDocList_SelectedButtonChanged);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatAppearance.BorderSize = 0;
            this.btnCancel.Font = new System.Drawing.Font("SimSun", 10.5F);
            this.btnCancel.Image = JalleRix.MedDoc.Properties.Resources.Cancel;
            this.btnCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCancel.Location = new System.Drawing.Point(276, 231);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 32);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnDiscard
            // 
            this.btnDiscard.FlatAppearance.BorderSize = 0;
            this.btnDiscard.Font = new System.Drawing.Font("SimSun", 10.5F);
            this.btnDiscard.Image = JalleRix.MedDoc.Properties.Resources.Close;
            this.btnDiscard.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnDiscard.Location = new System.Drawing.Point(144, 231);
            this.btnDiscard.Name = "btnDiscard";
            this.btnDiscard.Size = new System.Drawing.Size(100, 32);
            this.btnDiscard.TabIndex = 2;
            this.btnDiscard.Text = "不保存";
            this.btnDiscard.UseVisualStyleBackColor = true;
            this.btnDiscard.Click += new System.EventHandler(this.btnDiscard_Click);
            // 
            // btnSave
            // 
            this.btnSave.FlatAppearance.BorderSize = 0;
            this.btnSave.Font = new System.Drawing.Font("SimSun", 10.5F);
            this.btnSave.Image = JalleRix.MedDoc.Properties.Resources.SaveAll;
            this.btnSave.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSave.Location = new System.Drawing.Point(12, 231);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(100, 32);
            this.btnSave.TabIndex = 1;
            this.btnSave.Text = "保存所有";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // SaveDocumentForm
            // 
            this.AcceptButton = this.btnSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(388, 272);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnDiscard);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.pnlDocList);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SaveDocForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "没有保存的改变";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private JalleRix.CtrlsLib.ButtonView.ListButtonView pnlDocList;
        private JalleRix.CtrlsLib.BaseButton btnSave;
        private JalleRix.CtrlsLib.BaseButton btnDiscard;
        private JalleRix.CtrlsLib.BaseButton btnCancel;
    }
}
