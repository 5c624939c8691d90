/*
 * Provides a grid column whose cells store and show plain text rather than requiring a value from
 * the item list. The column carries the editing ComboBoxStyle. Each ComboBoxCell reads that style
 * from its OwningColumn when the grid sets up the editing control, switches the combo box to it
 * and, for DropDown, seeds the box's text from the formatted value. Values pass through formatting
 * and parsing unchanged as strings, and null or DBNull shows as an empty string.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace JalleRix.CtrlsLib
{
    /// <summary>
    /// 下拉框列;DisplayStyle为DropDown时单元格可输入列表中没有的文本,单元格的值是显示的文本
    /// </summary>
    public class ComboBoxColumn : DataGridViewComboBoxColumn
    {
        /// <summary>
        /// Defaults to DropDownList, so editing is limited to list items until DisplayStyle is set
        /// to DropDown.
        /// </summary>
        private ComboBoxStyle m_displayStyle = ComboBoxStyle.DropDownList;

        /// <summary>
        /// 获取或设置编辑时下拉框的样式
        /// </summary>
        public new ComboBoxStyle DisplayStyle
        {
            get { return this.m_displayStyle; }
            set { this.m_displayStyle = value; }
        }

        public ComboBoxColumn()
        {
            // Every cell made from this template is a ComboBoxCell, and that cell type is what
            // reads DisplayStyle while editing.
            this.CellTemplate = new ComboBoxCell();
        }

        public override object Clone()
        {
            // base.Clone copies only the base column's properties, so the style field is copied
            // here; without it a cloned column would fall back to DropDownList.
            ComboBoxColumn column = base.Clone() as ComboBoxColumn;
            column.m_displayStyle = this.m_displayStyle;
            return column;
        }
    }

    /// <summary>
    /// ComboBoxColumn的单元格:值按文本保存和显示,不要求必须是下拉列表中的项
    /// </summary>
    internal class ComboBoxCell : DataGridViewComboBoxCell
    {
        public override Type ValueType
        {
            get { return typeof(string); }
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
            TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            // Returns the value's own text instead of looking it up among the items, so a typed
            // value that is not in the list still displays.
            return (value == null || value == DBNull.Value) ? string.Empty : value.ToString();
        }

        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle,
            TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            return (formattedValue == null) ? null : formattedValue.ToString();
        }

        /// <summary>
        /// 单元格成为当前单元格时先让表格取得绑定上下文:Mono在编辑中首次创建绑定上下文时会结束编辑并清空单元格的值
        /// </summary>
        protected override void OnEnter(int rowIndex, bool throughMouseClick)
        {
            base.OnEnter(rowIndex, throughMouseClick);
            // The binding context is fetched only while not yet editing, so it already exists by
            // the time an editing control starts.
            if (this.DataGridView != null && !this.DataGridView.IsCurrentCellInEditMode)
            {
                BindingContext bindingContext = this.DataGridView.BindingContext;
            }
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            ComboBox comboBox = this.DataGridView.EditingControl as ComboBox;
            ComboBoxColumn column = this.OwningColumn as ComboBoxColumn;
            // Returns after base initialization when the editing control is not a ComboBox or the
            // cell sits in a plain DataGridViewComboBoxColumn, leaving base behaviour.
            if (comboBox == null || column == null)
            {
                return;
            }
            comboBox.DropDownStyle = column.DisplayStyle;
            if (column.DisplayStyle == ComboBoxStyle.DropDown)
            {
                // Text is set explicitly in DropDown style so a value that matches no item still
                // appears in the editor.
                comboBox.Text = (initialFormattedValue == null) ? string.Empty : initialFormattedValue.ToString();
            }
        }
    }
}
