/*
 * Dialog that splits the current patient's base-info bind string into name and value rows, lets
 * the user edit the values, and rebuilds the string on OK. OnLoad fetches the string from
 * StructBinder. btnOK_Click joins the grid rows back into the same "name=value|" form and exposes
 * it through BindData, which stays empty if the dialog is cancelled.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using JalleRix.Common;
using JalleRix.CtrlsLib;
using JalleRix.MedDoc.Utility;

namespace JalleRix.MedDoc.Dialogs
{
    /// <summary>
    /// 刷新病人信息:列出当前病人的基本信息绑定数据,由用户确认或修改后写入病历
    /// </summary>
    internal class ModifyPatInfoForm : BaseForm
    {
        #region 属性
        /// <summary>
        /// 确认后的绑定数据("名称=值|"格式)
        /// </summary>
        public string BindData
        {
            get { return m_szBindData; }
        }
        private string m_szBindData = string.Empty;
        #endregion

        #region 控件
        private DataGridView dgvBindData;
        private DataGridViewTextBoxColumn colName;
        private DataGridViewTextBoxColumn colValue;
        private BaseButton btnOK;
        private BaseButton btnCancel;
        #endregion

        public ModifyPatInfoForm(MedDocCtrl medDocCtrl)
        {
            InitializeComponent();
            if (medDocCtrl != null && medDocCtrl.ActiveDocument != null && medDocCtrl.ActiveDocument.Document != null)
            {
                this.Text = string.Format("刷新病人信息 - {0}", medDocCtrl.ActiveDocument.Document.DocTitle);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            string szBindData = StructBinder.Instance.GetBaseInfoBindData();
            foreach (string szItem in szBindData.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int nIndex = szItem.IndexOf('=');
                // Items with no '=' or an empty name (index 0) are skipped; only the first '='
                // splits, so "A=1=2" gives name "A" and value "1=2".
                if (nIndex <= 0)
                    continue;
                this.dgvBindData.Rows.Add(szItem.Substring(0, nIndex), szItem.Substring(nIndex + 1));
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Commits a cell still being edited so its typed value is read below.
            this.dgvBindData.EndEdit();
            StringBuilder builder = new StringBuilder();
            foreach (DataGridViewRow row in this.dgvBindData.Rows)
            {
                // Rows can't be added or deleted and names are read-only, so the output keeps the
                // loaded items in order, each ending with '|'; a null cell value appends nothing,
                // giving for example "B=|".
                builder.Append(row.Cells[0].Value);
                builder.Append("=");
                builder.Append(row.Cells[1].Value);
                builder.Append("|");
            }
            m_szBindData = builder.ToString();
            this.DialogResult = DialogResult.OK;
        }

        #region 窗体设计器生成的代码
        private void InitializeComponent()
        {
            this.dgvBindData = new DataGridView();
            this.colName = new DataGridViewTextBoxColumn();
            this.colValue = new DataGridViewTextBoxColumn();
            this.btnOK = new BaseButton();
            this.btnCancel = new BaseButton();
            this.SuspendLayout();
            // 
            // dgvBindData
            // 
            this.colName.HeaderText = "项目";
            this.colName.ReadOnly = true;
            this.colName.Width = 120;
            this.colValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.colValue.HeaderText = "内容";
            this.dgvBindData.AllowUserToAddRows = false;
            this.dgvBindData.AllowUserToDeleteRows = false;
            this.dgvBindData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dgvBindData.BackgroundColor = Color.White;
            this.dgvBindData.Columns.AddRange(new DataGridViewColumn[] { this.colName, this.colValue });
            this.dgvBindData.Location = new Point(12, 12);
            this.dgvBindData.Name = "dgvBindData";
            this.dgvBindData.RowHeadersVisible = false;
            this.dgvBindData.Size = new Size(420, 330);
            this.dgvBindData.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.Location = new Point(250, 352);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(88, 28);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "确定(&O)";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(344, 352);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(88, 28);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取消(&C)";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // ModifyPatInfoForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(240, 240, 240);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(444, 392);
            this.Controls.Add(this.dgvBindData);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.MinimizeBox = false;
            this.Name = "ModifyPatInfoForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "刷新病人信息";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
