namespace JalleRix.MedDoc.Dialogs
{
    internal partial class CombinDocListForm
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
            this.btnMoveUp = new JalleRix.CtrlsLib.FlatButton();
            this.btnMoveDown = new JalleRix.CtrlsLib.FlatButton();
            this.label1 = new System.Windows.Forms.Label();
            this.chkPrintFromSelected = new System.Windows.Forms.CheckBox();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.colNeedCombin = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colTitle = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colCreatorName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colCreateTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colModifierName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colModifyTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnCheckSelected = new JalleRix.CtrlsLib.FlatButton();
            this.btnUncheckSelected = new JalleRix.CtrlsLib.FlatButton();
            JalleRix.CtrlsLib.BaseButton btnCancel = new JalleRix.CtrlsLib.BaseButton();
            JalleRix.CtrlsLib.BaseButton btnCombinOpen = new JalleRix.CtrlsLib.BaseButton();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Font = new System.Drawing.Font("SimSun", 10.5F);
            btnCancel.Image = JalleRix.MedDoc.Properties.Resources.Cancel;
            btnCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnCancel.Location = new System.Drawing.Point(681, 466);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(88, 28);
            btnCancel.TabIndex = 4;
            btnCancel.Text = "   取消(&C)";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnCombinOpen
            // 
            btnCombinOpen.AccessibleDescription = "";
            btnCombinOpen.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnCombinOpen.Font = new System.Drawing.Font("SimSun", 10.5F);
            btnCombinOpen.Image = JalleRix.MedDoc.Properties.Resources.CombinDoc;
            btnCombinOpen.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnCombinOpen.Location = new System.Drawing.Point(572, 466);
            btnCombinOpen.Name = "btnCombinOpen";
            btnCombinOpen.Size = new System.Drawing.Size(88, 28);
            btnCombinOpen.TabIndex = 3;
            btnCombinOpen.Text = "   打开(&O)";
            btnCombinOpen.UseVisualStyleBackColor = true;
            btnCombinOpen.Click += new System.EventHandler(this.btnCombinOpen_Click);
            // 
            // btnMoveUp
            // 
            this.btnMoveUp.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnMoveUp.Location = new System.Drawing.Point(776, 32);
            this.btnMoveUp.Name = "btnMoveUp";
            this.btnMoveUp.Size = new System.Drawing.Size(24, 24);
            this.btnMoveUp.TabIndex = 6;
            this.btnMoveUp.ToolTipText = "向上移动选中行";
            this.btnMoveUp.Click += new System.EventHandler(this.btnMoveUp_Click);
            // 
            // btnMoveDown
            // 
            this.btnMoveDown.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnMoveDown.Location = new System.Drawing.Point(776, 60);
            this.btnMoveDown.Name = "btnMoveDown";
            this.btnMoveDown.Size = new System.Drawing.Size(24, 24);
            this.btnMoveDown.TabIndex = 7;
            this.btnMoveDown.ToolTipText = "向下移动选中行";
            this.btnMoveDown.Click += new System.EventHandler(this.btnMoveDown_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("SimSun", 9F);
            this.label1.Location = new System.Drawing.Point(11, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(485, 12);
            this.label1.TabIndex = 9;
            this.label1.Text = "请选择需要将哪些病历合并起来打印，如果默认排序不正确，您也可以调整病历前后顺序。";
            // 
            // chkPrintFromSelected
            // 
            this.chkPrintFromSelected.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.chkPrintFromSelected.AutoSize = true;
            this.chkPrintFromSelected.Font = new System.Drawing.Font("SimSun", 9F);
            this.chkPrintFromSelected.Location = new System.Drawing.Point(13, 473);
            this.chkPrintFromSelected.Name = "chkPrintFromSelected";
            this.chkPrintFromSelected.Size = new System.Drawing.Size(144, 16);
            this.chkPrintFromSelected.TabIndex = 10;
            this.chkPrintFromSelected.Text = "从选中文档处开始续打";
            this.chkPrintFromSelected.UseVisualStyleBackColor = true;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.dataGridView1.BackgroundColor = System.Drawing.Color.White;
            this.dataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dataGridView1.ColumnHeadersHeight = 24;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                this.colNeedCombin,
                this.colTitle,
                this.colCreatorName,
                this.colCreateTime,
                this.colModifierName,
                this.colModifyTime});
            this.dataGridView1.Location = new System.Drawing.Point(14, 32);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowTemplate.Height = 24;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new System.Drawing.Size(755, 423);
            this.dataGridView1.TabIndex = 11;
            // 
            // colNeedCombin
            // 
            this.colNeedCombin.FillWeight = 48F;
            this.colNeedCombin.HeaderText = "合并";
            this.colNeedCombin.Name = "colNeedCombin";
            this.colNeedCombin.Width = 48;
            // 
            // colTitle
            // 
            this.colTitle.FillWeight = 200F;
            this.colTitle.HeaderText = "病历标题";
            this.colTitle.Name = "colTitle";
            this.colTitle.ReadOnly = true;
            this.colTitle.Width = 200;
            // 
            // colCreatorName
            // 
            this.colCreatorName.FillWeight = 88F;
            this.colCreatorName.HeaderText = "病历作者";
            this.colCreatorName.Name = "colCreatorName";
            this.colCreatorName.ReadOnly = true;
            this.colCreatorName.Width = 88;
            // 
            // colCreateTime
            // 
            this.colCreateTime.FillWeight = 150F;
            this.colCreateTime.HeaderText = "创建时间";
            this.colCreateTime.Name = "colCreateTime";
            this.colCreateTime.ReadOnly = true;
            this.colCreateTime.Width = 150;
            // 
            // colModifierName
            // 
            this.colModifierName.FillWeight = 88F;
            this.colModifierName.HeaderText = "最后修改";
            this.colModifierName.Name = "colModifierName";
            this.colModifierName.ReadOnly = true;
            this.colModifierName.Width = 88;
            // 
            // colModifyTime
            // 
            this.colModifyTime.FillWeight = 150F;
            this.colModifyTime.HeaderText = "修改时间";
            this.colModifyTime.Name = "colModifyTime";
            this.colModifyTime.ReadOnly = true;
            this.colModifyTime.Width = 150;
            // 
            // btnCheckSelected
            // 
            this.btnCheckSelected.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnCheckSelected.Location = new System.Drawing.Point(776, 90);
            this.btnCheckSelected.Name = "btnCheckSelected";
            this.btnCheckSelected.Size = new System.Drawing.Size(24, 24);
            this.btnCheckSelected.TabIndex = 12;
            this.btnCheckSelected.ToolTipText = "勾选选中行";
            this.btnCheckSelected.Click += new System.EventHandler(this.btnCheckSelected_Click);
            // 
            // btnUncheckSelected
            // 
            this.btnUncheckSelected.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnUncheckSelected.Location = new System.Drawing.Point(776, 120);
            this.btnUncheckSelected.Name = "btnUncheckSelected";
            this.btnUncheckSelected.Size = new System.Drawing.Size(24, 24);
            this.btnUncheckSelected.TabIndex = 13;
            this.btnUncheckSelected.ToolTipText = "取消勾选选中行";
            this.btnUncheckSelected.Click += new System.EventHandler(this.btnUncheckSelected_Click);
            // 
            // CombinDocListForm
            // 
            this.AcceptButton = btnCombinOpen;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = btnCancel;
            this.ClientSize = new System.Drawing.Size(807, 502);
            this.Controls.Add(this.btnUncheckSelected);
            this.Controls.Add(this.btnCheckSelected);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.chkPrintFromSelected);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnMoveDown);
            this.Controls.Add(this.btnMoveUp);
            this.Controls.Add(btnCancel);
            this.Controls.Add(btnCombinOpen);
            this.MinimizeBox = false;
            this.Name = "CombinDocListForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "合并文档列表";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private JalleRix.CtrlsLib.FlatButton btnMoveUp;
        private JalleRix.CtrlsLib.FlatButton btnMoveDown;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox chkPrintFromSelected;
        private System.Windows.Forms.DataGridView dataGridView1;
        private JalleRix.CtrlsLib.FlatButton btnCheckSelected;
        private JalleRix.CtrlsLib.FlatButton btnUncheckSelected;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colNeedCombin;
        private System.Windows.Forms.DataGridViewTextBoxColumn colTitle;
        private System.Windows.Forms.DataGridViewTextBoxColumn colCreatorName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colCreateTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn colModifierName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colModifyTime;
    }
}
