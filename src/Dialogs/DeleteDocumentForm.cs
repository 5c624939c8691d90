/*
 * Modal dialog that asks why a document is being deleted. The caller shows it and checks for
 * DialogResult.OK, then reads DeleteReason, which receives the trimmed text only when a Delete
 * click is accepted.
 */
using System;
using System.Windows.Forms;
using JalleRix.Common;
using JalleRix.CtrlsLib;
using JalleRix.MedDoc.Properties;

namespace JalleRix.MedDoc.Dialogs
{
    internal class DeleteDocumentForm : BaseForm
    {

        /// <summary>
        /// Replaced by btnDelete_Click only when the input is accepted, so a cancel leaves whatever
        /// value it already had.
        /// </summary>
        private string m_szDeleteReason = string.Empty;

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public DeleteDocumentForm()
        {
            InitializeComponent();
        }

        #endregion

        #region 公共属性

        /// <summary>
        /// 获取或设置删除原因
        /// </summary>
        public string DeleteReason
        {
            get { return m_szDeleteReason; }
            set { m_szDeleteReason = value; }
        }

        #endregion

        #region 响应事件

        private void btnDelete_Click(object sender, EventArgs e)
        {
            string szDeleteReason = txtDeleteReason.Text.Trim();
            // The length is checked after trimming, so "   ab  " counts as 2 and is rejected. With
            // the text box MaxLength of 50, an accepted reason is between 5 and 50 characters.
            if (szDeleteReason.Length < 5)
            {
                GlobalMethods.MessageBox.Show("您输入的字数不够!请您重新输入!");

                // Refocusing and selecting the text lets the user retype at once, and because
                // DialogResult is left unset the dialog stays open.
                txtDeleteReason.Focus();
                txtDeleteReason.SelectAll();
                return;
            }

            m_szDeleteReason = szDeleteReason;
            this.DialogResult = DialogResult.OK;
        }

        #endregion

        #region 关闭窗体

        /// <summary>
        /// 用户取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        #endregion

        /// <summary>
        /// 释放非托管资源
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// 初始化组件
        /// </summary>
        private void InitializeComponent()
        {
            this.btnDelete = new JalleRix.CtrlsLib.BaseButton();
            this.btnCancel = new JalleRix.CtrlsLib.BaseButton();
            this.label1 = new System.Windows.Forms.Label();
            this.txtDeleteReason = new System.Windows.Forms.TextBox();
            this.SuspendLayout();

            // btnDelete
            this.btnDelete.Font = new System.Drawing.Font("SimSun", 10.5F);
            this.btnDelete.Image = Resources.Close;
            this.btnDelete.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnDelete.Location = new System.Drawing.Point(52, 78);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(103, 29);
            this.btnDelete.TabIndex = 1;
            this.btnDelete.Text = "删除";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);

            // btnCancel
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("SimSun", 10.5F);
            this.btnCancel.Image = Resources.Cancel;
            this.btnCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCancel.Location = new System.Drawing.Point(223, 78);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(103, 29);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);

            // label1
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("SimSun", 10.5F);
            this.label1.Location = new System.Drawing.Point(25, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(245, 14);
            this.label1.TabIndex = 2;
            this.label1.Text = "请您输入删除文档原因(5-50个字符)：";

            // txtDeleteReason
            this.txtDeleteReason.Font = new System.Drawing.Font("SimSun", 10.5F);
            this.txtDeleteReason.Location = new System.Drawing.Point(27, 39);
            this.txtDeleteReason.MaxLength = 50;
            this.txtDeleteReason.Name = "txtDeleteReason";
            this.txtDeleteReason.Size = new System.Drawing.Size(326, 23);
            this.txtDeleteReason.TabIndex = 0;

            // DeleteDocumentForm
            this.AcceptButton = this.btnDelete;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(382, 118);
            this.Controls.Add(this.txtDeleteReason);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnDelete);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeleteDocForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "确认删除文档";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region
        
        private System.ComponentModel.IContainer components;
        private BaseButton btnDelete;
        private BaseButton btnCancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtDeleteReason;

        #endregion
    }
}
