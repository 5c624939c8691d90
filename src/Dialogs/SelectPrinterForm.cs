/*
 * Dialog that lists the installed printers and returns the one the user picks. The caller may set
 * SelectedPrinter beforehand to preselect it. OnLoad fills the list and selects that name, OK
 * writes the chosen name back, and Cancel leaves SelectedPrinter as the caller set it.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using JalleRix.Common;
using JalleRix.CtrlsLib;

namespace JalleRix.MedDoc.Dialogs
{
    /// <summary>
    /// 选择打印机
    /// </summary>
    internal class SelectPrinterForm : BaseForm
    {
        #region 属性
        /// <summary>
        /// 选中的打印机名称(显示前设置为默认选中项)
        /// </summary>
        public string SelectedPrinter
        {
            get { return m_szSelectedPrinter; }
            set { m_szSelectedPrinter = value; }
        }
        private string m_szSelectedPrinter = string.Empty;
        #endregion

        #region 控件
        private Label lblPrinter;
        private ComboBox cboPrinter;
        private BaseButton btnOK;
        private BaseButton btnCancel;
        #endregion

        public SelectPrinterForm()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {
                foreach (string szPrinter in PrinterSettings.InstalledPrinters)
                {
                    this.cboPrinter.Items.Add(szPrinter);
                }
            }
            catch (Exception ex)
            {
                // A failure while enumerating is only logged, keeping whatever printers were added
                // before it, possibly none.
                LogManager.Instance.WriteLog("SelectPrinterForm.OnLoad", ex);
            }
            // The match is on the exact name; an unknown name selects the first printer, and an
            // empty list leaves index -1 with nothing selected.
            int nIndex = this.cboPrinter.Items.IndexOf(m_szSelectedPrinter ?? string.Empty);
            if (nIndex < 0 && this.cboPrinter.Items.Count > 0)
                nIndex = 0;
            this.cboPrinter.SelectedIndex = nIndex;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // 没有安装打印机时返回空名称,由编辑器按无打印机的方式输出
            m_szSelectedPrinter = (this.cboPrinter.SelectedItem == null) ? string.Empty : this.cboPrinter.SelectedItem.ToString();
            this.DialogResult = DialogResult.OK;
        }

        #region 窗体设计器生成的代码
        private void InitializeComponent()
        {
            this.lblPrinter = new Label();
            this.cboPrinter = new ComboBox();
            this.btnOK = new BaseButton();
            this.btnCancel = new BaseButton();
            this.SuspendLayout();
            // 
            // lblPrinter
            // 
            this.lblPrinter.AutoSize = true;
            this.lblPrinter.Location = new Point(12, 22);
            this.lblPrinter.Name = "lblPrinter";
            this.lblPrinter.Text = "打印机：";
            // 
            // cboPrinter
            // 
            this.cboPrinter.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboPrinter.Location = new Point(70, 18);
            this.cboPrinter.Name = "cboPrinter";
            this.cboPrinter.Size = new Size(283, 20);
            this.cboPrinter.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(152, 60);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(88, 28);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "确定(&O)";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(265, 60);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(88, 28);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取消(&C)";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // SelectPrinterForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(240, 240, 240);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(365, 104);
            this.Controls.Add(this.lblPrinter);
            this.Controls.Add(this.cboPrinter);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectPrinterForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "选择打印机";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
