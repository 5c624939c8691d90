/*
 * Provides the table-editing toolbar: eight image buttons in four groups, split by three
 * separators, that act on tables in the active document of the inherited MedDocCtrl host. The
 * constructor builds the items and then works out which buttons are enabled. UpdateButtonState
 * runs again whenever the base class reports a document state change, a system setting change or a
 * new active document. The buttons are always enabled or disabled together. They turn on only when
 * a live host has an active document whose Document is not null and whose DocState is neither 保存
 * nor 归档. Each click handler shows the wait cursor on the host, calls the matching MedEditor
 * method of the active document when the host and document are present, and then sets the default
 * cursor back.
 */
using System;
using System.Windows.Forms;
using JalleRix.MedDoc.Document;
using JalleRix.Common;

namespace JalleRix.MedDoc.ToolBars
{
    /// <summary>
    /// 表格工具栏
    /// </summary>
    internal sealed class TableToolStrip : MdsToolStrip
    { 
        #region Windows 窗体设计器生成的代码
        /// <summary> 
        /// 插入表格按钮
        /// </summary>
        private ToolStripButton toolbtnInsertTable;
        /// <summary> 
        /// 表格属性
        /// </summary>
        private ToolStripButton toolbtnTableProperty;
        /// <summary> 
        /// 在当前行的上面插入
        /// </summary>
        private ToolStripButton toolbtnInsertRowUp;
        /// <summary> 
        /// 在当前行的下面插入
        /// </summary>
        private ToolStripButton toolbtnInsertRowUnder;
        /// <summary> 
        /// 在当前列左侧插入
        /// </summary>
        private ToolStripButton toolbtnInsertColLeft;
        /// <summary> 
        /// 在当前列的右侧插入
        /// </summary>
        private ToolStripButton toolbtnInsertColRight;
        /// <summary> 
        /// 删除当前列
        /// </summary>
        private ToolStripButton toolbtnDeleteColumn;
        /// <summary> 
        /// 删除当前行
        /// </summary>
        private ToolStripButton toolbtnDeleteRow;

        /// <summary>
        /// 插入表格和表格属性分隔符
        /// </summary>
        private ToolStripSeparator toolStripSeparator1;
        /// <summary>
        /// 插入行和插入列分隔符
        /// </summary>
        private ToolStripSeparator toolStripSeparator2;
        /// <summary>
        /// 插入列和删除按钮分隔符
        /// </summary>
        private ToolStripSeparator toolStripSeparator3;
        
        #endregion

        # region 方法

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public TableToolStrip()
        {
            //
            // Windows 窗体设计器支持所必需的
            //
            InitializeComponent();

            // Runs once after the items exist so the toolbar starts in a consistent state; with no
            // host control attached yet, this leaves all eight buttons disabled.
            this.UpdateButtonState();
        }

        #region 初始化图标集合
        /// <summary>
        /// Creates every item and adds them in display order. Each button gets a fixed 25 by 25
        /// size with AutoSize off and an image-only display, and magenta pixels in its resource
        /// image are drawn transparent. Each button's Click is wired here to its handler below, so
        /// a new button needs an entry in the AddRange array, its property block and a handler
        /// line.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolbtnInsertTable = new System.Windows.Forms.ToolStripButton();
            this.toolbtnTableProperty = new System.Windows.Forms.ToolStripButton();
            this.toolbtnInsertRowUp = new System.Windows.Forms.ToolStripButton();
            this.toolbtnInsertRowUnder = new System.Windows.Forms.ToolStripButton();
            this.toolbtnInsertColLeft = new System.Windows.Forms.ToolStripButton();
            this.toolbtnInsertColRight = new System.Windows.Forms.ToolStripButton();
            this.toolbtnDeleteRow = new System.Windows.Forms.ToolStripButton();
            this.toolbtnDeleteColumn = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            
            this.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
                   {
                        this.toolbtnInsertTable, this.toolbtnTableProperty, this.toolStripSeparator1,
                        this.toolbtnInsertRowUp, this.toolbtnInsertRowUnder, this.toolStripSeparator2,
                        this.toolbtnInsertColLeft, this.toolbtnInsertColRight, this.toolStripSeparator3,
                        this.toolbtnDeleteRow, this.toolbtnDeleteColumn
                    });
            // 
            // toolbtnInsertTable
            // 
            this.toolbtnInsertTable.AutoSize = false;
            this.toolbtnInsertTable.Size = new System.Drawing.Size(25, 25);
            this.toolbtnInsertTable.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnInsertTable.Image = Properties.Resources.InsertTable;
            this.toolbtnInsertTable.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnInsertTable.Name = "toolbtnInsertTable";
            this.toolbtnInsertTable.Text = "插入表格";
            this.toolbtnInsertTable.Click += new System.EventHandler(this.toolbtnInsertTable_Click);
            // 
            // toolbtnTableProperty
            // 
            this.toolbtnTableProperty.AutoSize = false;
            this.toolbtnTableProperty.Size = new System.Drawing.Size(25, 25);
            this.toolbtnTableProperty.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnTableProperty.Image = Properties.Resources.TableProperty;
            this.toolbtnTableProperty.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnTableProperty.Name = "toolbtnInsertTabProperty";
            this.toolbtnTableProperty.Text = "表格属性";
            this.toolbtnTableProperty.Click += new System.EventHandler(this.toolbtnTableProperty_Click);
            // 
            // toolbtnInsertRowUp
            // 
            this.toolbtnInsertRowUp.AutoSize = false;
            this.toolbtnInsertRowUp.Size = new System.Drawing.Size(25, 25);
            this.toolbtnInsertRowUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnInsertRowUp.Image = Properties.Resources.InsertRowUp;
            this.toolbtnInsertRowUp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnInsertRowUp.Name = "toolbtnInsertRowTop";
            this.toolbtnInsertRowUp.Text = "插入行(在上方)";
            this.toolbtnInsertRowUp.Click += new System.EventHandler(this.toolbtnInsertRowUp_Click);
            // 
            // toolbtnInsertRowUnder
            // 
            this.toolbtnInsertRowUnder.AutoSize = false;
            this.toolbtnInsertRowUnder.Size = new System.Drawing.Size(25, 25);
            this.toolbtnInsertRowUnder.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnInsertRowUnder.Image = Properties.Resources.InsertRowUnder;
            this.toolbtnInsertRowUnder.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnInsertRowUnder.Name = "toolbtnInsertRowBottom";
            this.toolbtnInsertRowUnder.Text = "插入行(在下方)";
            this.toolbtnInsertRowUnder.Click += new System.EventHandler(this.toolbtnInsertRowUnder_Click);
            // 
            // toolbtnInsertColLeft
            // 
            this.toolbtnInsertColLeft.AutoSize = false;
            this.toolbtnInsertColLeft.Size = new System.Drawing.Size(25, 25);
            this.toolbtnInsertColLeft.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnInsertColLeft.Image = Properties.Resources.InsertColLeft;
            this.toolbtnInsertColLeft.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnInsertColLeft.Name = "toolbtnInsertColTop";
            this.toolbtnInsertColLeft.Text = "插入列(在左侧)";
            this.toolbtnInsertColLeft.Click += new System.EventHandler(this.toolbtnInsertColLeft_Click);
            // 
            // toolbtnInsertColRight
            // 
            this.toolbtnInsertColRight.AutoSize = false;
            this.toolbtnInsertColRight.Size = new System.Drawing.Size(25, 25);
            this.toolbtnInsertColRight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnInsertColRight.Image = Properties.Resources.InsertColRight;
            this.toolbtnInsertColRight.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnInsertColRight.Name = "toolbtnInsertColBottom";
            this.toolbtnInsertColRight.Text = "插入列(在右侧)";
            this.toolbtnInsertColRight.Click += new System.EventHandler(this.toolbtnInsertColRight_ClicK);
            // 
            // toolbtnDeleteRow
            // 
            this.toolbtnDeleteRow.AutoSize = false;
            this.toolbtnDeleteRow.Size = new System.Drawing.Size(25, 25);
            this.toolbtnDeleteRow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnDeleteRow.Image = Properties.Resources.RowDelete;
            this.toolbtnDeleteRow.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnDeleteRow.Name = "toolbtnDeleteRow";
            this.toolbtnDeleteRow.Text = "删除当前行";
            this.toolbtnDeleteRow.Click += new System.EventHandler(this.toolbtnDeleteRow_Click);
            // 
            // toolbtnDeleteColumn
            // 
            this.toolbtnDeleteColumn.AutoSize = false;
            this.toolbtnDeleteColumn.Size = new System.Drawing.Size(25, 25);
            this.toolbtnDeleteColumn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolbtnDeleteColumn.Image = Properties.Resources.ColumnDelete;
            this.toolbtnDeleteColumn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnDeleteColumn.Name = "toolbtnDeleteColumn";
            this.toolbtnDeleteColumn.Text = "删除当前列";
            this.toolbtnDeleteColumn.Click += new System.EventHandler(this.toolbtnDeleteColumn_Click);
        }
        #endregion
        
        #region 更新工具栏按钮状态

        /// <summary>
        /// 更新控件状态
        /// </summary>
        protected override void UpdateButtonState()
        {
            // Disables every button first so that each early return below leaves the whole toolbar
            // off; the Enabled check only skips writes to buttons that are already disabled.
            if (this.toolbtnInsertTable.Enabled) this.toolbtnInsertTable.Enabled = false;
            if (this.toolbtnTableProperty.Enabled) this.toolbtnTableProperty.Enabled = false;
            if (this.toolbtnInsertRowUp.Enabled) this.toolbtnInsertRowUp.Enabled = false;
            if (this.toolbtnInsertRowUnder.Enabled) this.toolbtnInsertRowUnder.Enabled = false;
            if (this.toolbtnInsertColLeft.Enabled) this.toolbtnInsertColLeft.Enabled = false;
            if (this.toolbtnInsertColRight.Enabled) this.toolbtnInsertColRight.Enabled = false;
            if (this.toolbtnDeleteRow.Enabled) this.toolbtnDeleteRow.Enabled = false;
            if (this.toolbtnDeleteColumn.Enabled) this.toolbtnDeleteColumn.Enabled = false;


            // A missing or disposed host, or an active document form without a Document, means
            // there is nothing to edit, so the buttons stay off.
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed) return;
            IDocumentForm Doc = MedDocCtrl.ActiveDocument;
            if (Doc == null || Doc.Document == null)
                return;
            // Documents whose DocState is 保存 or 归档 get no table editing; any other state falls
            // through and enables the buttons.
            if (Doc.Document.DocState == DataLayer.DocumentState.保存 ||
                Doc.Document.DocState == DataLayer.DocumentState.归档)
                return;

            // Reached only when every check above has passed, so all eight buttons switch on
            // together.
            this.toolbtnInsertTable.Enabled = true;
            this.toolbtnTableProperty.Enabled = true;
            this.toolbtnInsertRowUp.Enabled = true;
            this.toolbtnInsertRowUnder.Enabled = true;
            this.toolbtnInsertColLeft.Enabled = true;
            this.toolbtnInsertColRight.Enabled = true;
            this.toolbtnDeleteRow.Enabled = true;
            this.toolbtnDeleteColumn.Enabled = true;
        }

        #endregion

        #region 事件重载
         
        /// <summary>
        /// 当文档打开的状态改变时更新工具栏
        /// </summary>
        protected override void OnDocumentStateChanged(EventArgs e)
        {
            // Base handling runs first, then the buttons are recomputed; for example, a document
            // moving into 归档 ends with all eight disabled.
            base.OnDocumentStateChanged(e);
            this.UpdateButtonState();
        }

        /// <summary>
        /// 当系统设置被改变时更新工具栏
        /// </summary>
        protected override void OnSysInfoChanged(EventArgs e)
        {
            // Re-evaluates button state after the base handling of a system setting change.
            base.OnSysInfoChanged(e);
            this.UpdateButtonState();
        }
 
        /// <summary>
        /// 当活动文档发生变化时
        /// </summary>
        protected override void OnActiveDocumentChanged(EventArgs e)
        {
            // Switching to another document, or to none, recomputes the buttons from that
            // document's state.
            base.OnActiveDocumentChanged(e);
            this.UpdateButtonState();
        }

        #endregion

        #region 事件处理

        //插入表格
        private void toolbtnInsertTable_Click(object sender, EventArgs e)
        {
            // The wait cursor is set before the guard, so it is set even when the guard then skips
            // the editor call.
            GlobalMethods.UI.SetCursor(this.MedDocCtrl , Cursors.WaitCursor);
            // Calls into the editor only while the host is alive and has an active document.
            if (this.MedDocCtrl != null && !this.MedDocCtrl.IsDisposed &&
                this.MedDocCtrl.ActiveDocument != null)
            {
                this.MedDocCtrl.ActiveDocument.MedEditor.InsertTable();
            }
            // Puts the default cursor back once the editor call has returned.
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }

        //表格属性
        private void toolbtnTableProperty_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(this.MedDocCtrl , Cursors.WaitCursor);
            if (this.MedDocCtrl != null && !this.MedDocCtrl.IsDisposed &&
                this.MedDocCtrl.ActiveDocument != null)
            {
                // Uses the same cursor and guard pattern as insert table; only the editor method
                // differs.
                this.MedDocCtrl.ActiveDocument.MedEditor.ShowTablePropety();
            }
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }

        //在当前行的上面插入
        private void toolbtnInsertRowUp_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(this.MedDocCtrl , Cursors.WaitCursor);
            if (this.MedDocCtrl != null && !this.MedDocCtrl.IsDisposed &&
                this.MedDocCtrl.ActiveDocument != null)
            {
                this.MedDocCtrl.ActiveDocument.MedEditor.InsertRowUp();
            }
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }
        
        //在当前行的下面插入
        private void toolbtnInsertRowUnder_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(this.MedDocCtrl , Cursors.WaitCursor);
            if (this.MedDocCtrl != null && !this.MedDocCtrl.IsDisposed &&
                this.MedDocCtrl.ActiveDocument != null)
            {
                this.MedDocCtrl.ActiveDocument.MedEditor.InsertRowUnder();
            }
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }

        //在当前列左侧插入
        private void toolbtnInsertColLeft_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(this.MedDocCtrl , Cursors.WaitCursor);
            if (this.MedDocCtrl != null && !this.MedDocCtrl.IsDisposed &&
                    this.MedDocCtrl.ActiveDocument != null)
            {
                this.MedDocCtrl.ActiveDocument.MedEditor.InsertColLeft();
            }
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }
        
        //在当前列右侧插入
        private void toolbtnInsertColRight_ClicK(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(this.MedDocCtrl , Cursors.WaitCursor);
            if (this.MedDocCtrl != null && !this.MedDocCtrl.IsDisposed &&
                this.MedDocCtrl.ActiveDocument != null)
            {
                this.MedDocCtrl.ActiveDocument.MedEditor.InsertColRight();
            }
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }

        //删除行
        private void toolbtnDeleteRow_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(this.MedDocCtrl , Cursors.WaitCursor);
            if (this.MedDocCtrl != null && !this.MedDocCtrl.IsDisposed &&
                this.MedDocCtrl.ActiveDocument != null)
            {
                // Row and column deletion go straight to the editor, with no confirmation step in
                // this toolbar.
                this.MedDocCtrl.ActiveDocument.MedEditor.DeleteRow();
            }
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }

        //删除列
        private void toolbtnDeleteColumn_Click(object sender, EventArgs e)
        {
            GlobalMethods.UI.SetCursor(this.MedDocCtrl , Cursors.WaitCursor);
            if (this.MedDocCtrl != null && !this.MedDocCtrl.IsDisposed &&
                this.MedDocCtrl.ActiveDocument != null)
            {
                this.MedDocCtrl.ActiveDocument.MedEditor.DeleteColumn();
            }
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }
        #endregion

        #endregion
    }
}
