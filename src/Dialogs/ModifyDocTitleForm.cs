/*
 * Lets the user edit a document title in a modal dialog. The caller sets DocTitle, shows the form,
 * and on DialogResult.OK reads DocTitle back as the trimmed, non-empty text that was entered.
 * Cancel or Esc leaves DocTitle unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using JalleRix.Common;
using JalleRix.CtrlsLib;

namespace JalleRix.MedDoc.Dialogs
{
    internal class ModifyDocTitleForm : BaseForm
    {
        #region 属性
        /// <summary>
        /// 病历标题
        /// </summary>
        public String DocTitle
        {
            get
            {
                return m_szDocTitle;
            }
            set
            {
                m_szDocTitle = value;
            }
        }
        /// <summary>
        /// 病历标题
        /// </summary>
        private String m_szDocTitle = String.Empty;
        #endregion

        #region 控件
        private System.ComponentModel.IContainer components;
        private Label label1;
        private TextBox txtDocTitle;
        private BaseButton btnSave;
        private BaseButton btnCancel;
        #endregion

        #region 构造函数
        public ModifyDocTitleForm()
        {
            InitializeComponent();
        }
        #endregion

        #region 事件处理
        /// <summary>
        /// The title is copied into the box only once the form is shown, so DocTitle must be set
        /// before showing. SelectAll lets typing replace the whole old title.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            this.Update();
            txtDocTitle.Focus();
            txtDocTitle.Text = m_szDocTitle;
            //选择文本
            txtDocTitle.SelectAll();
        }
        #endregion

        #region 确定按钮
        /// <summary>
        /// The button's DialogResult is None, so the dialog stays open when validation fails and
        /// closes only through the explicit OK here. The text is trimmed first, so input of only
        /// spaces is rejected, and the box's MaxLength caps the title at 25 characters.
        /// </summary>
        private void btnSave_Click(object sender, System.EventArgs e)
        {
            String docTitle = txtDocTitle.Text.Trim();
            if (GlobalMethods.AppMisc.IsEmptyString(docTitle))
            {
                GlobalMethods.MessageBox.Show("请您输入病历标题!");
                txtDocTitle.Focus();
                txtDocTitle.SelectAll();
                return;
            }
            m_szDocTitle = docTitle;
            this.DialogResult = DialogResult.OK;
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
        }
        #endregion

        #region 取消按钮
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
        #endregion

        #region 窗体设计器生成的代码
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
            this.label1 = new Label();
            this.txtDocTitle = new TextBox();
            this.btnCancel = new BaseButton();
            this.btnSave = new BaseButton();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("SimSun", 10.5F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new Point(9, 22);
            this.label1.Name = "label1";
            this.label1.Size = new Size(203, 14);
            this.label1.TabIndex = 0;
            this.label1.Text = "请输入病历标题(1-25个字符)：";
            // 
            // txtDocTitle
            // 
            this.txtDocTitle.Font = new Font("SimSun", 10.5F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.txtDocTitle.Location = new Point(12, 42);
            this.txtDocTitle.MaxLength = 25;
            this.txtDocTitle.Name = "txtDocTitle";
            this.txtDocTitle.Size = new Size(341, 23);
            this.txtDocTitle.TabIndex = 1;
            // 
            // btnSave
            // 
            this.btnSave.DialogResult = DialogResult.None;
            this.btnSave.FlatAppearance.BorderSize = 0;
            this.btnSave.Font = new Font("SimSun", 10.5F);
            this.btnSave.Location = new Point(152, 84);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(88, 28);
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "确定(&O)";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.FlatAppearance.BorderSize = 0;
            this.btnCancel.Font = new Font("SimSun", 10.5F);
            this.btnCancel.Location = new Point(265, 84);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(88, 28);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "取消(&C)";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // ModifyDocTitleForm
            // 
            this.AcceptButton = this.btnSave;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(240, 240, 240);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(365, 131);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.txtDocTitle);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ModifyDocTitleForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "修改病历标题";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
