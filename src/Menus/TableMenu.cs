/*
 * Builds the table menu lazily and sends each click to a table command on the active document's
 * editor. InitializeComponent creates the items, separators and three submenus and wires their
 * handlers; it runs from OnDropDownOpening only while DropDownItems is empty, so the item fields
 * stay null until the menu is first opened. On each opening, OnDropDownOpened disables every
 * command, then re-enables them only when the inherited MedDocCtrl is live and the active document
 * is ready. It also shows the border, table-line and alignment items only for EditorType.MedDoc
 * documents. Each click handler returns early when there is no MedDocCtrl or active document, and
 * otherwise calls a single MedEditor method.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using JalleRix.MedDoc.Document;
using JalleRix.DataLayer;

namespace JalleRix.MedDoc.Menus
{
    /// <summary>
    /// 表格工具栏
    /// </summary>
    internal sealed class TableMenu : MdsMenuItem
    {
         
        /// <summary>
        /// Builds the whole item tree and adds 21 entries (items plus separators) to this menu in
        /// display order: insert and property, row inserts, column inserts, deletes, the Select
        /// submenu, split and merge, then table line, border submenu and alignment submenu last.
        /// The order of the AddRange arrays, not the order of the field declarations, decides what
        /// the user sees. Every Click subscription happens here, so running this a second time
        /// would add a duplicate set of items and attach each handler twice.
        /// </summary>
        private void InitializeComponent()
        {
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            mnuInsertTable = new MdsMenuItem();
            mnuTableProperty = new MdsMenuItem();
            mnuInsertRowUp = new MdsMenuItem();
            mnuInsertRowUnder = new MdsMenuItem();
            mnuInsertColumnLeft = new MdsMenuItem();
            mnuInsertColumnRight = new MdsMenuItem();
            mnuDeleteRow = new MdsMenuItem();
            mnuDeleteColumn = new MdsMenuItem();
            mnuDeleteTable = new MdsMenuItem();
            mnuTableSelect = new MdsMenuItem();
            mnuSelectTable = new MdsMenuItem();
            mnuSelectRow = new MdsMenuItem();
            mnuSelectCol = new MdsMenuItem();
            mnuSelectCell = new MdsMenuItem();
            mnuCellAlign = new MdsMenuItem();
            mnuCellAlignTop = new MdsMenuItem();
            mnuCellAlignBottom = new MdsMenuItem();
            mnuCellAlignCenter = new MdsMenuItem();
            mnuTableBorder = new MdsMenuItem();
            mnuCellBorderTop = new MdsMenuItem();
            mnuCellBorderBottom = new MdsMenuItem();
            mnuCellBorderLeft = new MdsMenuItem();
            mnuCellBorderRight = new MdsMenuItem();
            mnuCellBorderAll = new MdsMenuItem();
            mnuCellBorderNone = new MdsMenuItem();
            mnuSplitCell = new MdsMenuItem();
            mnuMergeCell = new MdsMenuItem();
            mnuShowTableLine = new MdsMenuItem();
            // 
            // DropDownItems
            // 
            this.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {mnuInsertTable,
            mnuTableProperty, toolStripSeparator1, mnuInsertRowUp, mnuInsertRowUnder, toolStripSeparator2,
            mnuInsertColumnLeft, mnuInsertColumnRight, toolStripSeparator3, mnuDeleteRow, mnuDeleteColumn,
            mnuDeleteTable, toolStripSeparator4, mnuTableSelect, toolStripSeparator5, mnuSplitCell,
            mnuMergeCell, toolStripSeparator6, mnuShowTableLine, mnuTableBorder, mnuCellAlign});
            // 
            // mnuInsertTable
            // 
            mnuInsertTable.Name = "mnuInsertTable";
            mnuInsertTable.Text = "插入表格";
            mnuInsertTable.Image = JalleRix.MedDoc.Properties.Resources.InsertTable;
            mnuInsertTable.Click += new System.EventHandler(mnuInsertTable_Click);
            // 
            // mnuTableProperty
            // 
            mnuTableProperty.Name = "mnuTableProperty";
            mnuTableProperty.Text = "表格属性";
            mnuTableProperty.Image = JalleRix.MedDoc.Properties.Resources.TableProperty;
            mnuTableProperty.Click += new System.EventHandler(mnuTableProperty_Click);
            // 
            // mnuInsertRowUp
            // 
            mnuInsertRowUp.Name = "mnuInsertRowUp";
            mnuInsertRowUp.Text = "插入行(在上方)";
            mnuInsertRowUp.Image = JalleRix.MedDoc.Properties.Resources.InsertRowUp;
            mnuInsertRowUp.Click += new System.EventHandler(mnuInsertRowUp_Click);
            // 
            // mnuInsertRowUnder
            // 
            mnuInsertRowUnder.Name = "mnuInsertRowUnder";
            mnuInsertRowUnder.Text = "插入行(在下方)";
            mnuInsertRowUnder.Image = JalleRix.MedDoc.Properties.Resources.InsertRowUnder;
            mnuInsertRowUnder.Click += new System.EventHandler(mnuInsertRowUnder_Click);
            // 
            // mnuInsertColumnLeft
            // 
            mnuInsertColumnLeft.Name = "mnuInsertColumnLeft";
            mnuInsertColumnLeft.Text = "插入列(在左侧)";
            mnuInsertColumnLeft.Image = JalleRix.MedDoc.Properties.Resources.InsertColLeft;
            mnuInsertColumnLeft.Click += new System.EventHandler(mnuInsertColumnLeft_Click);
            // 
            // mnuInsertColumnRight
            // 
            mnuInsertColumnRight.Name = "mnuInsertColumnRight";
            mnuInsertColumnRight.Text = "插入列(在右侧)";
            mnuInsertColumnRight.Image = JalleRix.MedDoc.Properties.Resources.InsertColRight;
            mnuInsertColumnRight.Click += new System.EventHandler(mnuInsertColumnRight_Click);
            // 
            // mnuDeleteRow
            // 
            mnuDeleteRow.Name = "mnuDeleteRow";
            mnuDeleteRow.Text = "删除行";
            mnuDeleteRow.Image = JalleRix.MedDoc.Properties.Resources.RowDelete;
            mnuDeleteRow.Click += new System.EventHandler(mnuDeleteRow_Click);
            // 
            // mnuDeleteColumn
            // 
            mnuDeleteColumn.Name = "mnuDeleteColumn";
            mnuDeleteColumn.Text = "删除列";
            mnuDeleteColumn.Image = JalleRix.MedDoc.Properties.Resources.ColumnDelete;
            mnuDeleteColumn.Click += new System.EventHandler(mnuDeleteColumn_Click);
            // 
            // mnuDeleteTable
            // 
            mnuDeleteTable.Name = "mnuDeleteTable";
            mnuDeleteTable.Text = "删除表格";
            mnuDeleteTable.Click += new System.EventHandler(mnuDeleteTable_Click);
            // 
            // mnuTableSelect
            // 
            mnuTableSelect.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {mnuSelectTable,
            mnuSelectRow, mnuSelectCol, mnuSelectCell});
            mnuTableSelect.Name = "mnuTableSelect";
            mnuTableSelect.Text = "选择";
            mnuTableSelect.DropDownOpened += new System.EventHandler(mnuTableSelect_DropDownOpened);
            // 
            // mnuSelectTable
            // 
            mnuSelectTable.Name = "mnuSelectTable";
            mnuSelectTable.Text = "选中表格";
            mnuSelectTable.Click += new System.EventHandler(mnuSelectTable_Click);
            // 
            // mnuSelectRow
            // 
            mnuSelectRow.Name = "mnuSelectRow";
            mnuSelectRow.Text = "选中行";
            mnuSelectRow.Click += new System.EventHandler(mnuSelectRow_Click);
            // 
            // mnuSelectCol
            // 
            mnuSelectCol.Name = "mnuSelectCol";
            mnuSelectCol.Text = "选中列";
            mnuSelectCol.Click += new System.EventHandler(mnuSelectCol_Click);
            // 
            // mnuSelectCell
            // 
            mnuSelectCell.Name = "mnuSelectCell";
            mnuSelectCell.Text = "选中单元格";
            mnuSelectCell.Click += new System.EventHandler(mnuSelectCell_Click);
            // 
            // mnuCellAlign
            // 
            mnuCellAlign.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {mnuCellAlignTop,
            mnuCellAlignCenter, mnuCellAlignBottom});
            mnuCellAlign.Name = "mnuCellAlign";
            mnuCellAlign.Text = "单元格内容对齐";
            // 
            // mnuCellAlignTop
            // 
            mnuCellAlignTop.Name = "mnuCellAlignTop";
            mnuCellAlignTop.Text = "顶端对齐";
            mnuCellAlignTop.Click += new System.EventHandler(mnuCellAlignTop_Click);
            // 
            // mnuCellAlignBottom
            // 
            mnuCellAlignBottom.Name = "mnuCellAlignBottom";
            mnuCellAlignBottom.Text = "底端对齐";
            mnuCellAlignBottom.Click += new System.EventHandler(mnuCellAlignBottom_Click);
            // 
            // mnuCellAlignCenter
            // 
            mnuCellAlignCenter.Name = "mnuCellAlignCenter";
            mnuCellAlignCenter.Text = "居中";
            mnuCellAlignCenter.Click += new System.EventHandler(mnuCellAlignCenter_Click);
            // 
            // mnuTableBorder
            // 
            mnuTableBorder.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {mnuCellBorderTop,
            mnuCellBorderBottom, mnuCellBorderLeft, mnuCellBorderRight, mnuCellBorderAll, mnuCellBorderNone});
            mnuTableBorder.Name = "mnuTableBorder";
            mnuTableBorder.Text = "单元格边框";
            // 
            // mnuCellBorderTop
            // 
            mnuCellBorderTop.Name = "mnuCellBorderTop";
            mnuCellBorderTop.Text = "上边框";
            mnuCellBorderTop.Click += new System.EventHandler(mnuCellBorderTop_Click);
            // 
            // mnuCellBorderBottom
            // 
            mnuCellBorderBottom.Name = "mnuCellBorderBottom";
            mnuCellBorderBottom.Text = "下边框";
            mnuCellBorderBottom.Click += new System.EventHandler(mnuCellBorderBottom_Click);
            // 
            // mnuCellBorderLeft
            // 
            mnuCellBorderLeft.Name = "mnuCellBorderLeft";
            mnuCellBorderLeft.Text = "左边框";
            mnuCellBorderLeft.Click += new System.EventHandler(mnuCellBorderLeft_Click);
            // 
            // mnuCellBorderRight
            // 
            mnuCellBorderRight.Name = "mnuCellBorderRight";
            mnuCellBorderRight.Text = "右边框";
            mnuCellBorderRight.Click += new System.EventHandler(mnuCellBorderRight_Click);
            // 
            // mnuCellBorderAll
            // 
            mnuCellBorderAll.Name = "mnuCellBorderAll";
            mnuCellBorderAll.Text = "所有边框";
            mnuCellBorderAll.Click += new System.EventHandler(mnuCellBorderAll_Click);
            // 
            // mnuCellBorderNone
            // 
            mnuCellBorderNone.Name = "mnuCellBorderNone";
            mnuCellBorderNone.Text = "无边框";
            mnuCellBorderNone.Click += new System.EventHandler(mnuCellBorderNone_Click);
            // 
            // mnuSplitCell
            // 
            mnuSplitCell.Name = "mnuSplitCell";
            mnuSplitCell.Text = "拆分单元格";
            mnuSplitCell.Image = JalleRix.MedDoc.Properties.Resources.SplitCell;
            mnuSplitCell.Click += new System.EventHandler(mnuSplitCell_Click);
            // 
            // mnuMergeCell
            // 
            mnuMergeCell.Name = "mnuMergeCell";
            mnuMergeCell.Text = "合并单元格";
            mnuMergeCell.Image = JalleRix.MedDoc.Properties.Resources.MergeCell;
            mnuMergeCell.Click += new System.EventHandler(mnuMergeCell_Click);
            // 
            // mnuShowTableLine
            // 
            mnuShowTableLine.Name = "mnuShowTableLine";
            mnuShowTableLine.Text = "显示表格线";
            mnuShowTableLine.Click += new System.EventHandler(mnuShowTableLine_Click);
        }
        #region "构造函数"

        /// <summary>
        /// 构造函数
        /// </summary>
        public TableMenu()
        {
            // Only the top-level name and caption are set here; the child items are built later,
            // on first opening. The ampersand before A makes Alt+A the access key in WinForms.
            Name = "menuTable";
            Text = "表格(&A)";
        }

        #endregion

        #region "重载"

        /// <summary>
        /// 展开前事件
        /// </summary>
        protected override void OnDropDownOpening(EventArgs e)
        {
            // The base call runs first, so handlers attached to the Opening event see the menu
            // before its items exist on the very first opening.
            base.OnDropDownOpening(e);
            // After the first build the count is 21, so this test makes InitializeComponent run
            // exactly once per menu instance. The Opening event always fires before the Opened
            // event, which guarantees the fields used in OnDropDownOpened are already assigned.
            if (DropDownItems.Count <= 0)
            {
                InitializeComponent();
            }
        }

        /// <summary>
        /// 展开后事件
        /// </summary>
        protected override void OnDropDownOpened(EventArgs e)
        {
            // The menu state is recomputed on every opening rather than cached, so it always
            // matches whichever document is active at that moment.
            base.OnDropDownOpened(e);
            // Every command starts disabled, so each early return below leaves the menu inert. The
            // three submenu parents (Select, border and alignment) are not disabled themselves;
            // only their children are, so those parents can still open and show greyed entries.
            mnuInsertTable.Enabled = false;
            mnuTableProperty.Enabled = false;

            mnuInsertRowUp.Enabled = false;
            mnuInsertRowUnder.Enabled = false;

            mnuInsertColumnLeft.Enabled = false;
            mnuInsertColumnRight.Enabled = false;

            mnuDeleteRow.Enabled = false;
            mnuDeleteColumn.Enabled = false;
            mnuDeleteTable.Enabled = false;

            mnuSelectTable.Enabled = false;
            mnuSelectRow.Enabled = false;
            mnuSelectCol.Enabled = false;
            mnuSelectCell.Enabled = false;

            mnuCellAlignTop.Enabled = false;
            mnuCellAlignBottom.Enabled = false;
            mnuCellAlignCenter.Enabled = false;

            mnuCellBorderTop.Enabled = false;
            mnuCellBorderBottom.Enabled = false;
            mnuCellBorderLeft.Enabled = false;
            mnuCellBorderRight.Enabled = false;
            mnuCellBorderAll.Enabled = false;
            mnuCellBorderNone.Enabled = false;

            mnuSplitCell.Enabled = false;
            mnuMergeCell.Enabled = false;

            mnuShowTableLine.Enabled = false;

            // A disposed control is treated like a missing one, so no command is enabled while the
            // host control is being torn down.
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
            {
                return;
            }
            // ActiveDocument is read once here and reused for the state check and the editor-type
            // check below.
            IDocumentForm docForm = MedDocCtrl.ActiveDocument;
            // A document still downloading over FTP, or one in the None state, leaves all commands
            // disabled. For example, opening the menu during a download shows every entry greyed
            // until the menu is opened again after the state changes.
            if (docForm == null 
                || docForm.Document == null
                || docForm.Document.DocState == DocumentState.FTPDownloading
                || docForm.Document.DocState == DocumentState.None)
            {
                return;
            }

            // Enabling depends only on the document and its state, not on whether the caret is
            // inside a table. When the document is ready, every command, including delete and
            // merge, becomes clickable.
            mnuInsertTable.Enabled = true;
            mnuTableProperty.Enabled = true;

            mnuInsertRowUp.Enabled = true;
            mnuInsertRowUnder.Enabled = true;

            mnuInsertColumnLeft.Enabled = true;
            mnuInsertColumnRight.Enabled = true;

            mnuDeleteRow.Enabled = true;
            mnuDeleteColumn.Enabled = true;
            mnuDeleteTable.Enabled = true;

            mnuSelectTable.Enabled = true;
            mnuSelectRow.Enabled = true;
            mnuSelectCol.Enabled = true;
            mnuSelectCell.Enabled = true;

            mnuCellAlignTop.Enabled = true;
            mnuCellAlignBottom.Enabled = true;
            mnuCellAlignCenter.Enabled = true;

            mnuCellBorderTop.Enabled = true;
            mnuCellBorderBottom.Enabled = true;
            mnuCellBorderLeft.Enabled = true;
            mnuCellBorderRight.Enabled = true;
            mnuCellBorderAll.Enabled = true;
            mnuCellBorderNone.Enabled = true;

            mnuSplitCell.Enabled = true;
            mnuMergeCell.Enabled = true;

            mnuShowTableLine.Enabled = true;

            //不提供病历片段编辑工具栏
            if (docForm.DocumentType == EditorType.MedDoc)
            {
                // Visibility is written only when it actually changes. After a non-MedDoc document
                // has hidden these items, they reappear the next time the menu opens with a MedDoc
                // document active.
                if (mnuTableBorder.Visible == false)
                {
                    mnuTableBorder.Visible = true;
                }
                if (mnuShowTableLine.Visible == false)
                {
                    mnuShowTableLine.Visible = true;
                }
                if (mnuCellAlign.Visible == false)
                {
                    mnuCellAlign.Visible = true;
                }
            }
            else
            {
                // For every editor type other than MedDoc, the border submenu, the table-line
                // toggle and the alignment submenu are hidden. The items beneath them were still
                // enabled above, but they cannot be reached through the menu while their parents
                // are hidden.
                if (mnuTableBorder.Visible)
                {
                    mnuTableBorder.Visible = false;
                }
                if (mnuShowTableLine.Visible)
                {
                    mnuShowTableLine.Visible = false;
                }
                if (mnuCellAlign.Visible)
                {
                    mnuCellAlign.Visible = false;
                }
            }
        }

        #endregion

        #region "方法"

        /// <summary>
        /// 选择事件
        /// </summary>
        private void mnuTableSelect_DropDownOpened(object sender, EventArgs e)
        {
            // Runs each time the Select submenu opens, after the parent menu has already set the
            // enabled state of its items. It decides only the visibility of the select-cell entry
            // and does not check the document state.
            if (MedDocCtrl == null || MedDocCtrl.IsDisposed)
            {
                return;
            }
            // If there is no document, the visibility of the select-cell entry is left as it was
            // on the previous opening.
            IDocumentForm docForm = MedDocCtrl.ActiveDocument;
            if (docForm == null || docForm.Document == null)
            {
                return;
            }
            //不提供病历片段编辑表格选择工具栏
            if (docForm.DocumentType == EditorType.MedDoc)
            {
                // Select-cell is offered only for MedDoc documents; table, row and column
                // selection stay visible for every editor type.
                if (mnuSelectCell.Visible == false)
                {
                    mnuSelectCell.Visible = true;
                }
            }
            else
            {
                if (mnuSelectCell.Visible)
                {
                    mnuSelectCell.Visible = false;
                }
            }
        }

        /// <summary>
        /// 插入表格
        /// </summary>
        private void mnuInsertTable_Click(object sender, EventArgs e)
        {
            // Every click handler uses this same guard. Unlike the enabling logic, it checks
            // neither IsDisposed nor DocState, so it relies on the menu having disabled the items
            // beforehand.
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            // The editor acts on its own current position; this menu passes no table, row or cell
            // to it.
            MedDocCtrl.ActiveDocument.MedEditor.InsertTable();
        }

        /// <summary>
        ///表格属性
        /// </summary>
        private void mnuTableProperty_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }
            // Shows the table property view through the editor of the active document.
            MedDocCtrl.ActiveDocument.MedEditor.ShowTablePropety();
        }

        /// <summary>
        /// 插入行向上
        /// </summary>
        private void mnuInsertRowUp_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            // The row-up and row-under handlers differ only in the editor method they call.
            MedDocCtrl.ActiveDocument.MedEditor.InsertRowUp();
        }

        /// <summary>
        /// 插入行向下
        /// </summary>
        private void mnuInsertRowUnder_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }
            MedDocCtrl.ActiveDocument.MedEditor.InsertRowUnder();
        }

        /// <summary>
        /// 插入列向左
        /// </summary>
        private void mnuInsertColumnLeft_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }
            // The left and right column inserts mirror the row inserts above, each calling a
            // single editor method.
            MedDocCtrl.ActiveDocument.MedEditor.InsertColLeft();
        }

        /// <summary>
        /// 插入列向右
        /// </summary>
        private void mnuInsertColumnRight_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }
            MedDocCtrl.ActiveDocument.MedEditor.InsertColRight();
        }

        /// <summary>
        /// 删除行
        /// </summary>
        private void mnuDeleteRow_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }
            // Row and column deletion act through the editor on its current location and pass no
            // index from this menu.
            MedDocCtrl.ActiveDocument.MedEditor.DeleteRow();
        }

        /// <summary>
        /// 删除列
        /// </summary>
        private void mnuDeleteColumn_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }
            MedDocCtrl.ActiveDocument.MedEditor.DeleteColumn();
        }

        /// <summary>
        /// 删除表格
        /// </summary>
        private void mnuDeleteTable_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }
            // The delete-table command sits in the same separator group as the row and column
            // deletes.
            MedDocCtrl.ActiveDocument.MedEditor.DeleteTable();
        }

        /// <summary>
        ///选择表格
        /// </summary>
        private void mnuSelectTable_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }
            // The four selection handlers are reached only through the Select submenu and each
            // make one editor call.
            MedDocCtrl.ActiveDocument.MedEditor.SelectTable();
        }

        /// <summary>
        ///选择行
        /// </summary>
        private void mnuSelectRow_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }
            MedDocCtrl.ActiveDocument.MedEditor.SelectRow();
        }

        /// <summary>
        /// 选择列
        /// </summary>
        private void mnuSelectCol_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }
            MedDocCtrl.ActiveDocument.MedEditor.SelectColumn();
        }

        /// <summary>
        /// 选择单元格
        /// </summary>
        private void mnuSelectCell_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }
            // Through the menu, this handler is reached only for MedDoc documents, because
            // mnuTableSelect_DropDownOpened hides the item for other editor types.
            MedDocCtrl.ActiveDocument.MedEditor.SelectCell();
        }

        /// <summary>
        /// 单元格对齐
        /// </summary>
        private void mnuCellAlignTop_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            // The three alignment handlers sit under the alignment submenu, which OnDropDownOpened
            // hides for non-MedDoc documents.
            MedDocCtrl.ActiveDocument.MedEditor.SetCellAlignTop();
        }

        /// <summary>
        /// 单元格对齐
        /// </summary>
        private void mnuCellAlignBottom_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            MedDocCtrl.ActiveDocument.MedEditor.SetCellAlignBottom();
        }

        /// <summary>
        /// 单元格对齐
        /// </summary>
        private void mnuCellAlignCenter_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            MedDocCtrl.ActiveDocument.MedEditor.SetCellAlignCenter();
        }

        /// <summary>
        /// 单元格上边框
        /// </summary>
        private void mnuCellBorderTop_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            // The six border handlers map one to one onto ShowCellBorder editor methods, covering
            // top, bottom, left, right, all and none.
            MedDocCtrl.ActiveDocument.MedEditor.ShowCellBorderTop();
        }

        /// <summary>
        /// 单元格下边框
        /// </summary>
        private void mnuCellBorderBottom_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            MedDocCtrl.ActiveDocument.MedEditor.ShowCellBorderBottom();
        }

        /// <summary>
        /// 单元格左边框
        /// </summary>
        private void mnuCellBorderLeft_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            MedDocCtrl.ActiveDocument.MedEditor.ShowCellBorderLeft();
        }

        /// <summary>
        /// 单元格右边框
        /// </summary>
        private void mnuCellBorderRight_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            MedDocCtrl.ActiveDocument.MedEditor.ShowCellBorderRight();
        }

        /// <summary>
        /// 单元格所有边框
        /// </summary>
        private void mnuCellBorderAll_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            MedDocCtrl.ActiveDocument.MedEditor.ShowCellBorderAll();
        }

        /// <summary>
        /// 单元无边框
        /// </summary>
        private void mnuCellBorderNone_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            // The none-border entry is the last child of the border submenu, after the all-borders
            // entry.
            MedDocCtrl.ActiveDocument.MedEditor.ShowCellBorderNone();
        }

        /// <summary>
        /// 拆分单元格
        /// </summary>
        private void mnuSplitCell_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            // Split and merge are grouped together between separators five and six in the
            // top-level list.
            MedDocCtrl.ActiveDocument.MedEditor.SplitCell();
        }

        /// <summary>
        /// 合并单元格
        /// </summary>
        private void mnuMergeCell_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            MedDocCtrl.ActiveDocument.MedEditor.MergeCell();
        }

        /// <summary>
        /// 显示表格边框线
        /// </summary>
        private void mnuShowTableLine_Click(object sender, EventArgs e)
        {
            if (MedDocCtrl == null || MedDocCtrl.ActiveDocument == null)
            {
                return;
            }

            // The table-line toggle shares its visibility rule with the border and alignment
            // submenus.
            MedDocCtrl.ActiveDocument.MedEditor.ShowTableLine();
        }

        #endregion

        #region "内部成员变量"

        //插入表格
        private MdsMenuItem mnuInsertTable;
        //插入行向上
        private MdsMenuItem mnuInsertRowUp;
        //插入行向下
        private MdsMenuItem mnuInsertRowUnder;
        //插入列向左
        private MdsMenuItem mnuInsertColumnLeft;
        //插入列向右
        private MdsMenuItem mnuInsertColumnRight;
        //删除行
        private MdsMenuItem mnuDeleteRow;
        //删除列
        private MdsMenuItem mnuDeleteColumn;
        //删除表格
        private MdsMenuItem mnuDeleteTable;
        //选择
        private MdsMenuItem mnuTableSelect;
        //选中表格
        private MdsMenuItem mnuSelectTable;
        //选中行
        private MdsMenuItem mnuSelectRow;
        //选中列 
        private MdsMenuItem mnuSelectCol;
        //选中单元格
        private MdsMenuItem mnuSelectCell;
        //单元格内容对齐
        private MdsMenuItem mnuCellAlign;
        //顶端对齐
        private MdsMenuItem mnuCellAlignTop;
        //底端对齐
        private MdsMenuItem mnuCellAlignBottom;
        //居中
        private MdsMenuItem mnuCellAlignCenter;
        //表格属性
        private MdsMenuItem mnuTableProperty;
        //单元格边框
        private MdsMenuItem mnuTableBorder;
        //上边框
        private MdsMenuItem mnuCellBorderTop;
        //下边框
        private MdsMenuItem mnuCellBorderBottom;
        //左边框
        private MdsMenuItem mnuCellBorderLeft;
        //右边框
        private MdsMenuItem mnuCellBorderRight;
        //所有边框
        private MdsMenuItem mnuCellBorderAll;
        //无边框
        private MdsMenuItem mnuCellBorderNone;
        //拆分单元格
        private MdsMenuItem mnuSplitCell;
        //合并单元格
        private MdsMenuItem mnuMergeCell;
        //显示表格线
        private MdsMenuItem mnuShowTableLine;
        /// <summary>
        /// These separators split the top-level list into its groups: after the property item,
        /// after the row inserts, after the column inserts, after the deletes, after the Select
        /// submenu, and after merge.
        /// </summary>
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;

        #endregion
    }
}
