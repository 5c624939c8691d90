/*
 * Dialog for choosing a small template, filling its {field} placeholders and sending the result
 * into the current record. On load it fetches the templates for the user's department and selects
 * the first; SelectedIndexChanged then calls LoadTempletFields. That method builds one labelled
 * text box per distinct field, pre-filled from the patient info that the RefreshPatientInfo
 * handler supplies. Every edit in a box re-runs RefreshPreview, which puts box contents into the
 * template text. Import copies the preview to the clipboard and raises RequestImported; the
 * subscriber does the actual insertion.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using JalleRix.Common;
using JalleRix.CtrlsLib;
using JalleRix.DataLayer;

namespace JalleRix.SmallTemplet
{
    /// <summary>
    /// 结构化小模板:选择模板,填写其中的字段,将生成的文本导入到当前病历
    /// </summary>
    public class SmallTempletForm : BaseForm
    {
        /// <summary>
        /// 请求刷新病人信息绑定数据("名称=值|"格式)
        /// </summary>
        public delegate void RefreshPatientInfoHandler(ref string szPatientInfo);

        /// <summary>
        /// 请求将生成的文本(已放入剪切板)导入到当前病历
        /// </summary>
        public event EventHandler RequestImported;
        /// <summary>
        /// 选择模板时请求病人信息,用于预填同名字段
        /// </summary>
        public event RefreshPatientInfoHandler RefreshPatientInfo;

        /// <summary>
        /// 模板中的字段标记:{字段名}
        /// </summary>
        private static readonly Regex FIELD_REGEX = new Regex(@"\{([^{}]+)\}");

        #region 控件
        private ListBox lstTemplets;
        private Panel pnlFields;
        private TextBox txtPreview;
        private BaseButton btnImport;
        private BaseButton btnClose;
        #endregion

        public SmallTempletForm()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // With no logged-in user the query runs with an empty department code.
            UserInfo userInfo = SystemParam.Instance.UserInfo;
            List<SmallTempletInfo> lstSmallTemplets = null;
            // On failure the list stays empty and no fields are built.
            if (DataAccess.GetSmallTemplets(userInfo == null ? string.Empty : userInfo.DeptCode, ref lstSmallTemplets) != 0)
            {
                GlobalMethods.MessageBox.Show("结构化小模板加载失败!");
                return;
            }
            // The items are the template objects themselves; the preview reads them back through
            // SelectedItem.
            this.lstTemplets.Items.AddRange(lstSmallTemplets.ToArray());
            // Setting SelectedIndex raises SelectedIndexChanged, which builds the first template's
            // fields.
            if (this.lstTemplets.Items.Count > 0)
                this.lstTemplets.SelectedIndex = 0;
        }

        #region 私有方法
        /// <summary>
        /// 按选中的模板生成字段输入框,与病人信息同名的字段预先填好
        /// </summary>
        private void LoadTempletFields(SmallTempletInfo templetInfo)
        {
            Dictionary<string, string> dictPatientInfo = new Dictionary<string, string>();
            if (this.RefreshPatientInfo != null)
            {
                string szPatientInfo = string.Empty;
                this.RefreshPatientInfo(ref szPatientInfo);
                // Parsed like "Age=45|" → {"Age":"45"}. Unlike BindDataParser, names are not
                // trimmed, so a name must match a field exactly to pre-fill it.
                foreach (string szItem in (szPatientInfo ?? string.Empty).Split('|'))
                {
                    int nIndex = szItem.IndexOf('=');
                    if (nIndex > 0)
                        dictPatientInfo[szItem.Substring(0, nIndex)] = szItem.Substring(nIndex + 1);
                }
            }

            this.pnlFields.SuspendLayout();
            // Old boxes must go, because RefreshPreview finds them by field name.
            this.pnlFields.Controls.Clear();
            // Rows start 8 px down and advance 28 px each.
            int y = 8;
            foreach (Match match in FIELD_REGEX.Matches(templetInfo.TempletText))
            {
                string szField = match.Groups[1].Value;
                // A placeholder that repeats gets only one box. Only text boxes carry a Name, so
                // every {X} in the template takes its text from the same box.
                if (this.pnlFields.Controls.ContainsKey(szField))
                    continue;
                Label label = new Label();
                label.AutoSize = true;
                label.Location = new Point(8, y + 4);
                label.Text = szField + "：";
                TextBox textBox = new TextBox();
                textBox.Name = szField;
                textBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                textBox.Location = new Point(110, y);
                // Boxes start at x=110 and leave a 10 px right margin.
                textBox.Width = this.pnlFields.ClientSize.Width - 120;
                string szValue = null;
                if (dictPatientInfo.TryGetValue(szField, out szValue))
                    textBox.Text = szValue;
                // Hooked after pre-filling, so setting Text above does not refresh the preview
                // once per box; the single refresh below covers it.
                textBox.TextChanged += new EventHandler(this.FieldTextBox_TextChanged);
                this.pnlFields.Controls.Add(label);
                this.pnlFields.Controls.Add(textBox);
                y += 28;
            }
            this.pnlFields.ResumeLayout(true);
            this.RefreshPreview();
        }

        /// <summary>
        /// 用字段的填写内容替换模板中的字段标记
        /// </summary>
        private void RefreshPreview()
        {
            SmallTempletInfo templetInfo = this.lstTemplets.SelectedItem as SmallTempletInfo;
            if (templetInfo == null)
            {
                this.txtPreview.Text = string.Empty;
                return;
            }
            // Each {name} becomes the text of the matching box, or empty if none exists. For
            // example "身高{身高}cm" with box 身高 = "170" gives "身高170cm". Nested or empty braces are
            // not treated as fields.
            this.txtPreview.Text = FIELD_REGEX.Replace(templetInfo.TempletText, match =>
            {
                Control[] controls = this.pnlFields.Controls.Find(match.Groups[1].Value, false);
                return (controls.Length > 0) ? controls[0].Text : string.Empty;
            });
        }
        #endregion

        #region 事件处理
        private void lstTemplets_SelectedIndexChanged(object sender, EventArgs e)
        {
            SmallTempletInfo templetInfo = this.lstTemplets.SelectedItem as SmallTempletInfo;
            if (templetInfo != null)
                this.LoadTempletFields(templetInfo);
        }

        private void FieldTextBox_TextChanged(object sender, EventArgs e)
        {
            this.RefreshPreview();
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            if (GlobalMethods.AppMisc.IsEmptyString(this.txtPreview.Text))
            {
                GlobalMethods.MessageBox.Show("请先选择并填写小模板!");
                return;
            }
            try
            {
                // Clipboard access can throw, for example when another process holds it. The error
                // is logged and RequestImported is not raised.
                Clipboard.SetText(this.txtPreview.Text);
            }
            catch (Exception ex)
            {
                LogManager.Instance.WriteLog("SmallTempletForm.btnImport_Click", ex);
                GlobalMethods.MessageBox.Show("无法将小模板内容放入剪切板!");
                return;
            }
            // Raised only after the text is on the clipboard, which is where the subscriber takes
            // it from.
            if (this.RequestImported != null)
                this.RequestImported(this, EventArgs.Empty);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion

        #region 窗体设计器生成的代码
        /// <summary>
        /// Fixed layout: template list on the left, field panel above a read-only preview, buttons
        /// at the bottom right. The anchors keep this arrangement when the form is resized.
        /// </summary>
        private void InitializeComponent()
        {
            this.lstTemplets = new ListBox();
            this.pnlFields = new Panel();
            this.txtPreview = new TextBox();
            this.btnImport = new BaseButton();
            this.btnClose = new BaseButton();
            this.SuspendLayout();
            // 
            // lstTemplets
            // 
            this.lstTemplets.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.lstTemplets.IntegralHeight = false;
            this.lstTemplets.Location = new Point(12, 12);
            this.lstTemplets.Name = "lstTemplets";
            this.lstTemplets.Size = new Size(160, 388);
            this.lstTemplets.TabIndex = 0;
            this.lstTemplets.SelectedIndexChanged += new EventHandler(this.lstTemplets_SelectedIndexChanged);
            // 
            // pnlFields
            // 
            this.pnlFields.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlFields.AutoScroll = true;
            this.pnlFields.BorderStyle = BorderStyle.FixedSingle;
            this.pnlFields.Location = new Point(180, 12);
            this.pnlFields.Name = "pnlFields";
            this.pnlFields.Size = new Size(400, 236);
            this.pnlFields.TabIndex = 1;
            // 
            // txtPreview
            // 
            this.txtPreview.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtPreview.Location = new Point(180, 256);
            this.txtPreview.Multiline = true;
            this.txtPreview.Name = "txtPreview";
            this.txtPreview.ReadOnly = true;
            this.txtPreview.ScrollBars = ScrollBars.Vertical;
            this.txtPreview.Size = new Size(400, 108);
            this.txtPreview.TabIndex = 2;
            // 
            // btnImport
            // 
            this.btnImport.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnImport.Location = new Point(398, 372);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new Size(88, 28);
            this.btnImport.TabIndex = 3;
            this.btnImport.Text = "导入病历(&I)";
            this.btnImport.UseVisualStyleBackColor = true;
            this.btnImport.Click += new EventHandler(this.btnImport_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnClose.Location = new Point(492, 372);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(88, 28);
            this.btnClose.TabIndex = 4;
            this.btnClose.Text = "关闭(&C)";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // SmallTempletForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(240, 240, 240);
            this.ClientSize = new Size(592, 412);
            this.Controls.Add(this.lstTemplets);
            this.Controls.Add(this.pnlFields);
            this.Controls.Add(this.txtPreview);
            this.Controls.Add(this.btnImport);
            this.Controls.Add(this.btnClose);
            this.Name = "SmallTempletForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "结构化小模板";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
