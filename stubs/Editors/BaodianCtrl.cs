// Stand-in for the Baodian document editor engine (JalleRix.PadWrapper.Baodian.BaodianCtrl), which can't be had
// here: the plain RichTextBox editor of RichEditorBase/RecordEditorBase with the calls only BaodianDocForm and
// StructBinder make.
using System;
using System.Reflection;
using System.Text;

namespace JalleRix.PadWrapper.Baodian
{
    /// <summary>
    /// 宝典编辑器控件
    /// </summary>
    public class BaodianCtrl : RecordEditorBase
    {
        private bool m_bManageDeptLib;
        private bool m_bManagePublicLib;

        /// <summary>
        /// 可维护科室元素库与图片库
        /// </summary>
        public bool ManageDeptLib
        {
            get { return this.m_bManageDeptLib; }
            set
            {
                this.m_bManageDeptLib = value;
                this.ManageLib = this.m_bManageDeptLib || this.m_bManagePublicLib;
            }
        }

        /// <summary>
        /// 可维护全院元素库与图片库
        /// </summary>
        public bool ManagePublicLib
        {
            get { return this.m_bManagePublicLib; }
            set
            {
                this.m_bManagePublicLib = value;
                this.ManageLib = this.m_bManageDeptLib || this.m_bManagePublicLib;
            }
        }

        /// <summary>
        /// 刷新自动绑定元素:名为"PatientInfo.Name"、"VisitInfo.DeptName"、"UserInfo.Name"之类的元素取当前值
        /// </summary>
        public short RefreshAutoBindElement()
        {
            StringBuilder sb = new StringBuilder();
            foreach (object info in new object[] { this.PatientInfo, this.VisitInfo, this.UserInfo })
            {
                if (info == null)
                    continue;
                foreach (PropertyInfo property in info.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.GetIndexParameters().Length > 0)
                        continue;
                    object value = property.GetValue(info, null);
                    if (value is string || value is DateTime || (value != null && value.GetType().IsPrimitive))
                        sb.AppendFormat("{0}.{1}={2}|", info.GetType().Name, property.Name, value);
                }
            }
            return this.SetElementValue(sb.ToString(), true);
        }
    }
}
