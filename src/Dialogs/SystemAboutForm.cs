/*
 * About box showing the product title plus the version and name read from the assembly that
 * contains MedDocCtrl. The single button serves as both accept and cancel button, so Enter and Esc
 * each close the box with OK.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using JalleRix.Common;
using JalleRix.CtrlsLib;

namespace JalleRix.MedDoc.Dialogs
{
    /// <summary>
    /// 关于电子病历系统
    /// </summary>
    internal class SystemAboutForm : BaseForm
    {
        #region 控件
        private Label lblProduct;
        private Label lblVersion;
        private Label lblComponent;
        private BaseButton btnOK;
        #endregion

        public SystemAboutForm()
        {
            InitializeComponent();
            Assembly assembly = typeof(MedDocCtrl).Assembly;
            this.lblVersion.Text = string.Format("版本：{0}", assembly.GetName().Version);
            this.lblComponent.Text = string.Format("组件：{0}", assembly.GetName().Name);
        }

        #region 窗体设计器生成的代码
        private void InitializeComponent()
        {
            this.lblProduct = new Label();
            this.lblVersion = new Label();
            this.lblComponent = new Label();
            this.btnOK = new BaseButton();
            this.SuspendLayout();
            // 
            // lblProduct
            // 
            this.lblProduct.AutoSize = true;
            this.lblProduct.Font = new Font("SimSun", 14F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
            this.lblProduct.Location = new Point(20, 20);
            this.lblProduct.Name = "lblProduct";
            this.lblProduct.Text = "电子病历系统";
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new Point(22, 60);
            this.lblVersion.Name = "lblVersion";
            // 
            // lblComponent
            // 
            this.lblComponent.AutoSize = true;
            this.lblComponent.Location = new Point(22, 84);
            this.lblComponent.Name = "lblComponent";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(232, 116);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(88, 28);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "确定(&O)";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // SystemAboutForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(240, 240, 240);
            this.CancelButton = this.btnOK;
            this.ClientSize = new Size(336, 158);
            this.Controls.Add(this.lblProduct);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblComponent);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SystemAboutForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "关于电子病历系统";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
