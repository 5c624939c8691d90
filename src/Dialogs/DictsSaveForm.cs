/*
 * Dialog that lets the user confirm or edit a word entry and pick the dictionary to save it to.
 * The caller sets WordContent, and optionally ShowWordContent, before showing the dialog. OnShown
 * loads that text into the box, and on OK the trimmed text is written back to WordContent while
 * DictTypeCode reports the chosen dictionary.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using JalleRix.Common;
using JalleRix.CtrlsLib;

namespace JalleRix.MedDoc
{
    /// <summary>
    /// 添加到词库:确认词条内容并选择保存到的词库
    /// </summary>
    internal class DictsSaveForm : BaseForm
    {
        /// <summary>
        /// 可选的词库及其类型代码
        /// </summary>
        private static readonly string[] DICT_TYPE_NAMES = new string[] { "个人词库", "科室词库" };
        /// <summary>
        /// Parallel to DICT_TYPE_NAMES by index: the combo box lists the names and its selected
        /// index picks the code here, so both arrays must keep the same length and order.
        /// </summary>
        private static readonly int[] DICT_TYPE_CODES = new int[] { 0, 1 };

        #region 属性
        /// <summary>
        /// 是否显示(并允许修改)词条内容
        /// </summary>
        public bool ShowWordContent
        {
            get { return this.txtWordContent.Visible; }
            set
            {
                this.txtWordContent.Visible = value;
                this.lblWordContent.Visible = value;
            }
        }

        /// <summary>
        /// 词条内容
        /// </summary>
        public string WordContent
        {
            get { return m_szWordContent; }
            set { m_szWordContent = value ?? string.Empty; }
        }
        private string m_szWordContent = string.Empty;

        /// <summary>
        /// 选中的词库类型代码
        /// </summary>
        public int DictTypeCode
        {
            // Math.Max maps no selection (-1) to the first entry, so the code falls back to 0;
            // choosing the second item yields code 1.
            get { return DICT_TYPE_CODES[Math.Max(0, this.cboDictType.SelectedIndex)]; }
        }
        #endregion

        #region 控件
        private Label lblWordContent;
        private TextBox txtWordContent;
        private Label lblDictType;
        private ComboBox cboDictType;
        private BaseButton btnOK;
        private BaseButton btnCancel;
        #endregion

        public DictsSaveForm()
        {
            InitializeComponent();
            this.cboDictType.Items.AddRange(DICT_TYPE_NAMES);
            this.cboDictType.SelectedIndex = 0;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            this.txtWordContent.Text = m_szWordContent;
            this.txtWordContent.Focus();
            this.txtWordContent.SelectAll();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string szWord = this.txtWordContent.Text.Trim();
            // Empty input shows a message and keeps the dialog open, leaving WordContent
            // unchanged.
            if (GlobalMethods.AppMisc.IsEmptyString(szWord))
            {
                GlobalMethods.MessageBox.Show("请输入词条内容!");
                return;
            }
            m_szWordContent = szWord;
            this.DialogResult = DialogResult.OK;
        }

        #region 窗体设计器生成的代码
        private void InitializeComponent()
        {
            this.lblWordContent = new Label();
            this.txtWordContent = new TextBox();
            this.lblDictType = new Label();
            this.cboDictType = new ComboBox();
            this.btnOK = new BaseButton();
            this.btnCancel = new BaseButton();
            this.SuspendLayout();
            // 
            // lblWordContent
            // 
            this.lblWordContent.AutoSize = true;
            this.lblWordContent.Location = new Point(12, 20);
            this.lblWordContent.Name = "lblWordContent";
            this.lblWordContent.Text = "词条内容：";
            // 
            // txtWordContent
            // 
            this.txtWordContent.Location = new Point(80, 16);
            this.txtWordContent.Name = "txtWordContent";
            this.txtWordContent.Size = new Size(273, 21);
            this.txtWordContent.TabIndex = 0;
            // 
            // lblDictType
            // 
            this.lblDictType.AutoSize = true;
            this.lblDictType.Location = new Point(12, 52);
            this.lblDictType.Name = "lblDictType";
            this.lblDictType.Text = "保存到：";
            // 
            // cboDictType
            // 
            this.cboDictType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboDictType.Location = new Point(80, 48);
            this.cboDictType.Name = "cboDictType";
            this.cboDictType.Size = new Size(273, 20);
            this.cboDictType.TabIndex = 1;
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(152, 86);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(88, 28);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "确定(&O)";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(265, 86);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(88, 28);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "取消(&C)";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // DictsSaveForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(240, 240, 240);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(365, 128);
            this.Controls.Add(this.lblWordContent);
            this.Controls.Add(this.txtWordContent);
            this.Controls.Add(this.lblDictType);
            this.Controls.Add(this.cboDictType);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DictsSaveForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "添加到词库";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
