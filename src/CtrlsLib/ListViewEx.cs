/*
 * Sorts a ListView when a column header is clicked, using an ItemComparer built for that column
 * and direction. Clicks count only on SortColumn unless SortAllColumn is set. A repeat click on
 * the current column flips ascending to descending and back. A click on a new column starts
 * ascending and makes that column the sort column.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace JalleRix.CtrlsLib
{
    /// <summary>
    /// 单击列标题即可排序的列表视图
    /// </summary>
    public class ListViewEx : ListView
    {
        private int m_nSortColumn = 0;
        private bool m_bSortAllColumn = false;

        /// <summary>
        /// 获取或设置排序所依据的列;SortAllColumn为false时只有单击此列才排序
        /// </summary>
        public int SortColumn
        {
            get { return this.m_nSortColumn; }
            set { this.m_nSortColumn = value; }
        }

        /// <summary>
        /// 获取或设置是否单击任意列标题都按该列排序
        /// </summary>
        public bool SortAllColumn
        {
            get { return this.m_bSortAllColumn; }
            set { this.m_bSortAllColumn = value; }
        }

        /// <summary>
        /// 获取或设置排序方式;设为None时取消列排序,列表项保持添加的顺序
        /// </summary>
        public new SortOrder Sorting
        {
            get { return base.Sorting; }
            set
            {
                // The sorter is cleared first. Because the property is hidden with new, code
                // holding the control as a plain ListView skips this step.
                if (value == SortOrder.None)
                {
                    this.ListViewItemSorter = null;
                }
                base.Sorting = value;
            }
        }

        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            base.OnColumnClick(e);
            if (!this.m_bSortAllColumn && e.Column != this.m_nSortColumn)
            {
                return;
            }

            // 再次单击同一列时反向排序
            SortOrder order = SortOrder.Ascending;
            // Example: column 2 sorted ascending, clicking 2 gives descending, clicking 2 again
            // gives ascending, and clicking 3 (with SortAllColumn) gives ascending on 3.
            if (e.Column == this.m_nSortColumn && this.Sorting == SortOrder.Ascending)
            {
                order = SortOrder.Descending;
            }
            this.m_nSortColumn = e.Column;
            base.Sorting = order;
            this.ListViewItemSorter = new ItemComparer(e.Column, order);
            this.Sort();
        }

        /// <summary>
        /// 按某一列的文本比较列表项,两者都是数字时按数值比较
        /// </summary>
        private class ItemComparer : IComparer
        {
            private int m_nColumn;
            private SortOrder m_order;

            public ItemComparer(int nColumn, SortOrder order)
            {
                this.m_nColumn = nColumn;
                this.m_order = order;
            }

            public int Compare(object x, object y)
            {
                string szText1 = GetText(x as ListViewItem, this.m_nColumn);
                string szText2 = GetText(y as ListViewItem, this.m_nColumn);
                double d1, d2;
                int nResult;
                // Numbers are compared only when both texts parse as double in the current
                // culture: "10" and "9" compare as 10 > 9. If either fails to parse, both are
                // compared as text, where "10" sorts before "9x".
                if (double.TryParse(szText1, out d1) && double.TryParse(szText2, out d2))
                {
                    nResult = d1.CompareTo(d2);
                }
                else
                {
                    nResult = string.Compare(szText1, szText2, StringComparison.CurrentCulture);
                }
                // Descending order comes from negating the result rather than swapping the
                // arguments.
                return (this.m_order == SortOrder.Descending) ? -nResult : nResult;
            }

            private static string GetText(ListViewItem item, int nColumn)
            {
                // An item with fewer subitems than the column, or an object that is not a
                // ListViewItem, counts as empty text and sorts first in ascending order.
                if (item == null || nColumn < 0 || nColumn >= item.SubItems.Count)
                {
                    return string.Empty;
                }
                return item.SubItems[nColumn].Text;
            }
        }
    }
}
