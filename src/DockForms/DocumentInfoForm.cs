/*
 * Dockable pane listing the active document's title, type, ID, version, state, patient, visit,
 * department, author and time details as name–value rows. OnRefreshView clears the list and
 * rebuilds it from the MedDocCtrl's active document. The overrides for active-document change,
 * save, state change and title change each just call it, so the pane is rebuilt in full instead of
 * updating single rows.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using JalleRix.Common;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Document;
using JalleRix.MedDoc.Properties;
using JalleRix.MedDoc.SysCache;

namespace JalleRix.MedDoc.DockForms
{
    /// <summary>
    /// 病历基本信息:显示当前活动病历的基本信息
    /// </summary>
    internal class DocumentInfoForm : DockContentBase
    {
        private ListView lvDocInfo;
        private ColumnHeader colName;
        private ColumnHeader colValue;

        public DocumentInfoForm(MedDocCtrl parent)
            : base(parent)
        {
            this.ShowHint = DockState.DockRight;
            this.DockAreas = DockAreas.Float | DockAreas.DockLeft | DockAreas.DockRight | DockAreas.DockTop | DockAreas.DockBottom;
            this.InitializeComponent();
            this.Icon = Resources.DocInfoIcon;
        }

        #region 对外方法
        /// <summary>
        /// 重新显示当前活动病历的信息
        /// </summary>
        public override void OnRefreshView()
        {
            base.OnRefreshView();
            // BeginUpdate suspends repainting while rows are cleared and re-added; EndUpdate below
            // runs on every path that doesn't throw, because the method has no early return.
            this.lvDocInfo.BeginUpdate();
            this.lvDocInfo.Items.Clear();
            // A missing or disposed host, no active document, or a document in Unknown state
            // leaves the list empty.
            IDocumentForm docForm = (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed) ? null : this.MedDocCtrl.ActiveDocument;
            DocumentInfo document = (docForm == null) ? null : docForm.Document;
            if (document != null && document.DocState != DocumentState.Unknown)
            {
                DocTypeInfo docTypeInfo = null;
                // If the cache leaves docTypeInfo null, the raw DocTypeID is shown in place of the
                // type name.
                DocTypeCache.Instance.GetDocTypeInfo(document.DocTypeID, ref docTypeInfo);
                this.AddInfo("病历标题", document.DocTitle);
                this.AddInfo("病历类型", (docTypeInfo == null) ? document.DocTypeID : docTypeInfo.DocTypeName);
                this.AddInfo("病历编号", document.DocID);
                this.AddInfo("修订版本", document.DocVersion.ToString());
                this.AddInfo("病历状态", document.DocState.ToString());
                this.AddInfo("病人编号", document.PatientID);
                this.AddInfo("病人姓名", document.PatientName);
                this.AddInfo("就诊编号", document.VisitID);
                this.AddInfo("所属科室", document.DeptName);
                this.AddInfo("创建者", document.CreatorName);
                // Times are shown in 24-hour format down to the second.
                this.AddInfo("创建时间", document.DocTime.ToString("yyyy-MM-dd HH:mm:ss"));
                this.AddInfo("修改者", document.ModifierName);
                this.AddInfo("修改时间", document.ModifyTime.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            this.lvDocInfo.EndUpdate();
        }
        #endregion

        #region 事件
        protected override void OnActiveDocumentChanged()
        {
            this.OnRefreshView();
        }

        protected override void OnDocumentSaved()
        {
            this.OnRefreshView();
        }

        protected override void OnDocumentStateChanged()
        {
            this.OnRefreshView();
        }

        protected override void OnDocTitleModified(DocTitleModifiedEventArgs e)
        {
            this.OnRefreshView();
        }
        #endregion

        private void AddInfo(string szName, string szValue)
        {
            ListViewItem lvi = new ListViewItem(szName);
            // Null values become empty strings, so every row gets a value column entry.
            lvi.SubItems.Add(szValue ?? string.Empty);
            this.lvDocInfo.Items.Add(lvi);
        }

        #region 窗体设计器生成的代码
        private void InitializeComponent()
        {
            this.lvDocInfo = new ListView();
            this.colName = new ColumnHeader();
            this.colValue = new ColumnHeader();
            this.SuspendLayout();
            // 
            // lvDocInfo
            // 
            this.colName.Text = "项目";
            this.colName.Width = 80;
            this.colValue.Text = "内容";
            this.colValue.Width = 200;
            this.lvDocInfo.Columns.AddRange(new ColumnHeader[] { this.colName, this.colValue });
            this.lvDocInfo.Dock = DockStyle.Fill;
            this.lvDocInfo.FullRowSelect = true;
            this.lvDocInfo.GridLines = true;
            this.lvDocInfo.Name = "lvDocInfo";
            this.lvDocInfo.View = View.Details;
            // 
            // DocumentInfoForm
            // 
            this.ClientSize = new Size(292, 360);
            this.Controls.Add(this.lvDocInfo);
            this.Font = new Font("SimSun", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.Name = "DocumentInfoForm";
            this.TabText = "病历基本信息";
            this.Text = "病历基本信息";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
