/*
 * Lists the current patient visit's documents in a grid and lets the user choose which ones to
 * combine. Each row keeps its MedDocInfo in Tag, and the reordering, checking and collecting code
 * all read that Tag. OnShown loads the rows and pre-checks them. The move buttons swap adjacent
 * rows and save the whole grid order through DataAccess.UpdateDocOrder. Open gathers the checked
 * documents, in grid order, into CombinDocInfos and PrintFromIndex, and closes with OK only when
 * at least one document is gathered.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using JalleRix.DataLayer;
using JalleRix.Common;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Properties;
using JalleRix.CtrlsLib;

namespace JalleRix.MedDoc.Dialogs
{
    /// <summary>
    /// 合并文档列表.
    /// </summary>
    internal partial class CombinDocListForm : BaseForm
    {
        /// <summary>
        /// Null until Open is first clicked, then cleared and refilled on every click, so callers
        /// should read it only after an OK result.
        /// </summary>
        private List<MedDocInfo> m_lstDocInfos;
        public List<MedDocInfo> CombinDocInfos
        {
            get
            {
                return m_lstDocInfos;
            }
        }

        /// <summary>
        /// Holds -1 while Open is scanning rows; the property turns any negative value into 0.
        /// </summary>
        private int m_nPrintFromIndex;
        public int PrintFromIndex
        {
            get
            {
                if (m_nPrintFromIndex >= 0)
                    return m_nPrintFromIndex;
                return 0;
            }
        }

        /// <summary>
        /// Set by any move that swaps rows and never reset, so every later move click saves the
        /// order again, even one that moved nothing.
        /// </summary>
        private bool m_bDocOrderUpdated;
        public bool DocOrderUpdated
        {
            get
            {
                return m_bDocOrderUpdated;
            }
        }

        public CombinDocListForm()
        {
            InitializeComponent();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // The checkbox is hidden unless HtmlEditor is the default editor; a hidden checkbox
            // stays unchecked, so Open then forces the print-from index to 0.
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            PatientInfo patInfo = SystemParam.Instance.PatientInfo;           
            Icon = Resources.CombinDocIcon;

            //按病人信息替换label1中的文本.
            label1.Text = string.Format(label1.Text, patInfo.Name);

            //加载病历列表.
            LoadDocInfoList();

            btnMoveUp.Image = Resources.MoveUp;
            btnMoveDown.Image = Resources.MoveDown;
            btnCheckSelected.Image = Resources.Check;
            btnUncheckSelected.Image = Resources.UnCheck;

            if(SystemParam.Instance.SystemOption.DefaultEditor
                != EditorName.HtmlEditor)
            {
                chkPrintFromSelected.Visible = false;
            }

            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        /// <summary>
        /// Returns 0 on success or an empty list, and 1 when patient, visit or user is missing or
        /// the download fails. Update repaints the cleared grid before the fetch.
        /// </summary>
        private short LoadDocInfoList()
        {
            dataGridView1.Rows.Clear();
            Update();

            PatientInfo patInfo = SystemParam.Instance.PatientInfo;
            VisitInfo vstInfo = SystemParam.Instance.VisitInfo;
            UserInfo userInfo = SystemParam.Instance.UserInfo;

            if (null == patInfo || null == vstInfo || null == userInfo)
            {
                return 1;
            }

            string patID = patInfo.ID;
            string vstSerial = vstInfo.ID;
            string vstType = VisitInfo.GetVisitTypeStr(vstInfo);
            DateTime vstTime = vstInfo.Time;

            MedDocList docInfoList = null;
            short ret = DataAccess.GetDocInfos(patID, vstSerial, vstType, vstTime, null, ref docInfoList);

            if (ret != 0)
            {
                GlobalMethods.MessageBox.Show("下载病人本次就诊下的文档列表失败!");
                return 1;
            }
            // Rows whose cells are never pre-checked keep a null check value, not false.
            if (null == docInfoList || docInfoList.Count <= 0)
            {
                return 0;
            }

            string curUserDocRight = UserInfo.GetDocRight(userInfo);
            string curVstEvnType = vstType;             
            dataGridView1.SuspendLayout();
            
            for (int i = 0; i < docInfoList.Count; i++)
            {
                MedDocInfo docInfo = docInfoList[i];
                                
                int index = dataGridView1.Rows.Add();
                DataGridViewRow newRow = dataGridView1.Rows[index];
                newRow.Tag = docInfo;
                // Odd rows get WhiteSmoke, the same striping RefreshRowColor applies after a
                // reorder.
                if (i % 2 != 0)
                {
                    newRow.DefaultCellStyle.BackColor = System.Drawing.Color.WhiteSmoke;
                }

                DocTypeInfo docTypeInfo = null;
                MedDoc.SysCache.DocTypeCache.Instance.GetDocTypeInfo(docInfo.DocTypeID, ref docTypeInfo);

                // A row is pre-checked only when its type needs combining and matches both the
                // visit type string and the user's document right. Rows of an unknown type stay
                // unchecked.
                if (null != docTypeInfo 
                    && docTypeInfo.NeedCombin
                    && docTypeInfo.ApplyEvn == curVstEvnType
                    && docTypeInfo.DocRight == curUserDocRight)
                {
                    newRow.Cells[colNeedCombin.Index].Value = true;
                }

                newRow.Cells[colTitle.Index].Value = docInfo.DocTitle;
                newRow.Cells[colCreatorName.Index].Value = docInfo.CreatorName;
                //如果设置了按书写时间显示时间, 则改使用书写时间(RecordTime)来显示.
                newRow.Cells[colCreateTime.Index].Value = 
                    SystemParam.Instance.SystemOption.ShowAsRecordTime ?
                         docInfo.RecordTime.ToString() : docInfo.DocTime.ToString();
                newRow.Cells[colModifierName.Index].Value = docInfo.ModifierName;
                newRow.Cells[colModifyTime.Index].Value = docInfo.ModifyTime.ToString();
            }

            dataGridView1.ResumeLayout(true);
            return 0;
        }

        /// <summary>
        /// Row styles move with the row objects during swaps, so the stripes must be recomputed
        /// from the new positions.
        /// </summary>
        private void RefreshRowColor()
        {
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                DataGridViewRow row = dataGridView1.Rows[i];

                if (i % 2 == 0)
                {
                    row.DefaultCellStyle.BackColor = System.Drawing.Color.White;
                }
                else
                {
                    row.DefaultCellStyle.BackColor = System.Drawing.Color.WhiteSmoke;
                }
            }
        }

        /// <summary>
        /// Assumes every row's Tag is a MedDocInfo, which holds because LoadDocInfoList tags every
        /// row it adds.
        /// </summary>
        private List<string> GetCurrentDocIDList()
        {
            List<string> docIDList = new List<string>();
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                DataGridViewRow row = dataGridView1.Rows[i];
                MedDocInfo docInfo = row.Tag as MedDocInfo;
                docIDList.Add(docInfo.DocID);
            }

            return docIDList;
        }

        /// <summary>
        /// Removes row1 and reinserts it at row2's old index, which swaps them only when row1 sits
        /// directly above row2. Example: row1 at 3, row2 at 4; removing index 3 shifts row2 to 3,
        /// and inserting at 4 gives row2 then row1. Both callers pass adjacent rows in that order.
        /// </summary>
        private void SwapGridViewRow(DataGridViewRow row1, DataGridViewRow row2)
        {
            int row1Index = row1.Index;
            int row2Index = row2.Index;

            if (row1Index < 0 || row2Index < 0)
            {
                return;
            }
            if(row1Index == row2Index)
            {
                return;
            }

            // Removing and inserting can change selection, so both flags are saved and put back
            // afterwards.
            bool row1Selected = row1.Selected;
            bool row2Selected = row2.Selected;

            dataGridView1.Rows.RemoveAt(row1Index);
            dataGridView1.Rows.Insert(row2Index, row1);
            row1.Selected = row1Selected;
            row2.Selected = row2Selected;
        }

        private void btnMoveUp_Click(object sender, EventArgs e)
        {
            // Reordering needs both the Expert power and the EditDocument right.
            if (SystemParam.Instance.UserInfo.Power != UserPower.Expert
                || !SystemParam.Instance.UserRight.EditDocument.Value)
            {
                GlobalMethods.MessageBox.Show("您没有权限编辑当前病历!");
                return;
            }

            int selRowNum = dataGridView1.SelectedRows.Count;
            if (selRowNum <= 0)
            {
                return;
            }

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            int rowCount = dataGridView1.Rows.Count;
            //从前往后逐行往前移动一行，避免了一次移动多行.
            for (int i = 0; i < rowCount; i++)
            {
                if (selRowNum <= 0) break;

                DataGridViewRow row = dataGridView1.Rows[i];
                if (row.Selected)
                {
                    selRowNum--;
                    // If the first selected row is already at the top, nothing moves, including
                    // the other selected rows.
                    if (i == 0) break;

                    m_bDocOrderUpdated = true;
                    // The flag is set just before the swap, so a click that moves nothing leaves a
                    // fresh flag false.
                    SwapGridViewRow(dataGridView1.Rows[i-1], row);
                }                
            }

            RefreshRowColor();

            if (m_bDocOrderUpdated)
            {
                // The full list of IDs in grid order is saved, not just the moved rows.
                DataAccess.UpdateDocOrder(GetCurrentDocIDList());
            }
            
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        private void btnMoveDown_Click(object sender, EventArgs e)
        {
            if (SystemParam.Instance.UserInfo.Power != UserPower.Expert
                || !SystemParam.Instance.UserRight.EditDocument.Value)
            {
                GlobalMethods.MessageBox.Show("您没有权限编辑当前病历!");
                return;
            }

            int selRowNum = dataGridView1.SelectedRows.Count;
            if (selRowNum <= 0)
            {
                return;
            }

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            int rowCount = dataGridView1.Rows.Count;
            //从后往前逐行往后移动一行，避免了一次移动多行.
            for (int i = rowCount - 1; i >= 0; i--)
            {
                if (selRowNum <= 0) break;

                DataGridViewRow row = dataGridView1.Rows[i];
                if (row.Selected)
                {
                    selRowNum--;
                    if (i == rowCount - 1) break;

                    m_bDocOrderUpdated = true;
                    SwapGridViewRow(row, dataGridView1.Rows[i + 1]);
                }
            }

            RefreshRowColor();

            if (m_bDocOrderUpdated)
            {
                DataAccess.UpdateDocOrder(GetCurrentDocIDList());
            }

            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        private void btnCheckSelected_Click(object sender, EventArgs e)
        {           
            if (dataGridView1.SelectedRows.Count <= 0)
            {
                return;
            }

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            for (int i = 0; i < dataGridView1.SelectedRows.Count; i++)
            {
                DataGridViewRow row = dataGridView1.SelectedRows[i];
                DataGridViewCell cell = row.Cells[colNeedCombin.Index];
                if (null != cell)
                {
                    object val = cell.Value;
                    // Only cells that are not already true are set. A null value, meaning never
                    // checked, also becomes true.
                    if (val == null || !bool.Parse(val.ToString()))
                    {
                        cell.Value = true;
                    }
                }
            }

            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        private void btnUncheckSelected_Click(object sender, EventArgs e)
        {
            if (dataGridView1.SelectedRows.Count <= 0)
            {
                return;
            }

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            for (int i = 0; i < dataGridView1.SelectedRows.Count; i++)
            {
                DataGridViewRow row = dataGridView1.SelectedRows[i];
                DataGridViewCell cell = row.Cells[colNeedCombin.Index];
                if (null != cell)
                {
                    object val = cell.Value;
                    // Null cells are written as false here, so they then count as explicitly
                    // unchecked when Open runs.
                    if (val == null || bool.Parse(val.ToString()))
                    {
                        cell.Value = false;
                    }
                }
            }

            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void btnCombinOpen_Click(object sender, EventArgs e)
        {
            // The list is reused and cleared, so a second Open click never keeps documents
            // gathered by the first.
            if (null == m_lstDocInfos)
            {
                m_lstDocInfos = new List<MedDocInfo>();
            }
            m_lstDocInfos.Clear();

            m_nPrintFromIndex = -1;

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            //遍历选中待打印的行.
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                DataGridViewRow row = dataGridView1.Rows[i];
                MedDocInfo docInfo = row.Tag as MedDocInfo;

                object val = row.Cells[colNeedCombin.Index].Value;
                // Rows with a null value are skipped entirely: they are not added and cannot set
                // the print-from index.
                if (null != val)
                {
                    bool needCombin = true;
                    if (bool.TryParse(val.ToString(), out needCombin))
                    {
                        if (needCombin) m_lstDocInfos.Add(docInfo);

                        // The first selected row with a value sets the index to the last list
                        // position so far. Example: A checked, B unchecked and selected, C checked
                        // gives [A, C] with index 0, which points at A.
                        if (m_nPrintFromIndex < 0 && row.Selected)
                        {
                            m_nPrintFromIndex = m_lstDocInfos.Count - 1;
                        }
                    }
                }
            }
            // With the checkbox off, printing always starts from the first gathered document.
            if (!chkPrintFromSelected.Checked)
            {
                m_nPrintFromIndex = 0;
            }

            GlobalMethods.UI.SetCursor(this, Cursors.Default);

            // With nothing checked, the form stays open and shows a warning instead of closing.
            if (m_lstDocInfos.Count > 0)
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                GlobalMethods.MessageBox.Show("当前没有可合并打开的文档!", MessageBoxIcon.Warning);
            }
        }
    }
}
