/*
 * Dockable panel that lists date-time format strings read from DateTime.xml in the working folder,
 * shows each one as the picker's current value rendered in that format, and inserts the chosen
 * rendering into the document control. Changing the picker value rebuilds the whole list from the
 * file, so every entry shows the new time. The hashtable m_htDateTime maps each format string to
 * its list item and is kept in step with the list on load, add and delete. Selecting an item
 * copies its format into the text box, whose TextChanged handler then refreshes the preview label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using JalleRix.Common;
using System.Xml;

namespace JalleRix.MedDoc.DockForms
{
    /// <summary>
    /// 时间输入框
    /// </summary>
    internal partial class DateTimeForm :DockContentBase
    {
        #region 成员变量
        /// <summary>
        /// 格式文本到列表项的快速访问表
        /// </summary>
        private Hashtable m_htDateTime = null;
        #endregion

        #region 构造及销毁
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="medDocCtrl">指定病历书写控件的实例</param>
        public DateTimeForm(MedDocCtrl medDocCtrl)
            : base(medDocCtrl)
        {
            // Starts as an auto-hidden panel on the right edge and may be docked to any of the
            // four sides.
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockRightAutoHide;
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight
                | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom;

            // 初始化界面
            InitializeComponent();
        }
        #endregion

        #region FormOverrides相关方法
        /// <summary>
        /// 装载窗体前初始化
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Re-reads the form's bounds from its window before the icon is set.
            base.UpdateBounds();

            // 设置窗体图标
            this.Icon = global::JalleRix.MedDoc.Properties.Resources.DateTimeIcon;
        }
        #endregion

        #region IDockContent 成员
        /// <summary>
        /// Resetting the picker to the current time raises dateTimePicker1_ValueChanged when the
        /// value differs, and that handler reloads the list so every entry shows the new time.
        /// </summary>
        public override void OnRefreshView()
        {
			this.Update();

            dateTimePicker1.Value = DateTime.Now;

            // 刷新预览
            RefreshCustomPreview();
        }
        #endregion

        #region 内部方法

		#region 刷新列表视图相关方法
        /// <summary>
        /// 刷新列表视图
        /// </summary>
        private void RefreshViewInternal()
        {
			this.Update();
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            // The format file is read again on every rebuild, so edits made to it outside this
            // panel show up on the next refresh.
            string szXmlFileName = string.Format("{0}\\DateTime.xml",
                GlobalMethods.AppMisc.GetWorkingPath());

            // 读取日期时间格式定义文件
            System.Xml.XmlDocument xmlDoc = GlobalMethods.Xml.GetXmlDocument(szXmlFileName);

            // 若读取格式定义文件失败
            if (xmlDoc == null)
            {
                // Every early return puts the wait cursor back to the default first, so the panel
                // is not left showing a busy cursor.
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                GlobalMethods.MessageBox.Show("无法装载预定义格式!日期时间格式定义文件读取失败!");
                return;
            }

            // The selected position is saved before the list is cleared and restored afterwards
            // only if it is still in range; for example, index 3 with only 2 formats now loaded
            // leaves nothing selected.
            int nSelIndex = listBox1.SelectedIndex;

            listBox1.Items.Clear();
            // The table is created on first use here or in btnAddToList_Click, whichever runs
            // first.
            if (m_htDateTime == null)
            {
                m_htDateTime = new Hashtable();
            }
            m_htDateTime.Clear();

            // 查找数据节点
            XmlNodeList items = GlobalMethods.Xml.SelectXmlNodes(xmlDoc, "/DateTime/Item");

            // 若无数据项
            if (items == null || items.Count <= 0)
            {
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                return;
            }

            // Every item captures the same picker value, so all entries show one moment in
            // different formats.
            DateTime dtDateTime = this.dateTimePicker1.Value;

            for (int i = 0; i < items.Count; i++)
            {
                XmlNode node = items[i];
                string szText = null;

                // 若为日期时间格式
                if (GlobalMethods.Xml.GetXmlNodeValue(node, "./@Format", ref szText))
                {
                    // Duplicate formats in the file are skipped: with Items "yyyy-MM-dd", "HH:mm",
                    // "yyyy-MM-dd" only two list entries are created, and the table keeps the
                    // first one.
                    if (!m_htDateTime.Contains(szText))
                    {
                        int nIndex = listBox1.Items.Add(new DateTimeFormat(dtDateTime, szText));
                        m_htDateTime.Add(szText, listBox1.Items[nIndex]);
                    }
                }
            }

            if (nSelIndex >= 0 && nSelIndex < listBox1.Items.Count)
            {
                listBox1.SelectedIndex = nSelIndex;
            }

            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }
        #endregion

		#region 操作方法相关
        /// <summary>
        /// 格式化时间到病例文件
        /// </summary>
        private void InsertSelectedToDoc()
        {
            // Does nothing when the document control is gone or nothing is selected; the inserted
            // text is the item's ToString, the picker time from the last rebuild in its format.
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }

            DateTimeFormat dtFormat = listBox1.SelectedItem as DateTimeFormat;
            if (dtFormat == null)
            {
                return;
            }
            this.MedDocCtrl.ImportTextData(dtFormat.ToString());

			this.Update();
        }

        /// <summary>
        /// 刷新预览
        /// </summary>
        private void RefreshCustomPreview()
        {
            // The label is reset to its prefix before the check, so an empty or all-blank format
            // leaves only the prefix showing.
            lblPreview.Text = "预览：";
            string szFormat = txtFormatText.Text.Trim();
            if (szFormat == string.Empty)
            {
                return;
            }

            DateTime dtDateTime = dateTimePicker1.Value;
            string szValue = GlobalMethods.SysTime.GetFormatTime(dtDateTime, szFormat);
            lblPreview.Text = string.Format("{0}{1}", lblPreview.Text, szValue);
        }

        /// <summary>
        /// 将文本转换为XPath字符串常量
        /// </summary>
        private static string ToXPathLiteral(string szValue)
        {
            // Picks a quote style the value does not contain; when it contains both kinds, each
            // single quote becomes its own double-quoted piece, for example a'b"c becomes
            // concat('a',"'",'b"c').
            if (szValue == null)
            {
                szValue = string.Empty;
            }
            if (szValue.IndexOf('\'') < 0)
            {
                return "'" + szValue + "'";
            }
            if (szValue.IndexOf('"') < 0)
            {
                return "\"" + szValue + "\"";
            }
            return "concat('" + szValue.Replace("'", "',\"'\",'") + "')";
        }

		#endregion
        #endregion

		#region 事件处理方法
        
        /// <summary>
		/// 预览格式化后的日期时间
		/// </summary>
		private void txtFormatText_TextChanged(object sender, EventArgs e)
        {
            RefreshCustomPreview();
        }

		/// <summary>
		/// 添加当前格式到列表中
		/// </summary>
		private void btnAddToList_Click(object sender, EventArgs e)
		{
			// The format is trimmed, so entries differing only in surrounding spaces count as the
			// same key in the table.
			string szText = txtFormatText.Text.Trim();
			if (GlobalMethods.AppMisc.IsEmptyString(szText))
			{
				return;
			}

			// A format that is already listed is only selected, and the file is not written.
			if (m_htDateTime!=null && m_htDateTime.Contains(szText))
			{
				DateTimeFormat dtFormat = m_htDateTime[szText] as DateTimeFormat;
				listBox1.SelectedItem = dtFormat;
				return;
			}

			string szXmlFileName = string.Format("{0}\\DateTime.xml", GlobalMethods.AppMisc.GetWorkingPath());

			// 读取预先定义的日期格式
			System.Xml.XmlDocument xmlDoc = GlobalMethods.Xml.GetXmlDocument(szXmlFileName);
			// If the file cannot be loaded, a new file with a DateTime root is created and loaded
			// in its place.
			if (xmlDoc == null)
			{
				GlobalMethods.Xml.CreateXmlFile(szXmlFileName, "DateTime");
				xmlDoc = GlobalMethods.Xml.GetXmlDocument(szXmlFileName);
			}

			if (xmlDoc == null)
			{
				GlobalMethods.MessageBox.Show("添加自定义格式失败,无法访问格式定义文件!");
				DockHandler.Activate();
				return;
			}

			// 创建Item节点,插入到第1个节点前
			XmlNode nodItem = GlobalMethods.Xml.CreateXmlNode(xmlDoc, null, "Item", null);
			if (nodItem == null)
			{
				GlobalMethods.MessageBox.Show("添加自定义格式失败,格式定义文件访问失败!");
				DockHandler.Activate();
				return;
			}
			// The new node is moved ahead of the first existing child so the file order matches
			// the list, where the item is inserted at index 0.
			GlobalMethods.Xml.MoveXmlNode(nodItem, nodItem.ParentNode.FirstChild);

			// 设置Format属性的值
			if (!GlobalMethods.Xml.SetXmlAttrValue(nodItem, "Format", szText))
			{
				GlobalMethods.MessageBox.Show("添加自定义格式失败,格式定义文件访问失败!");
				DockHandler.Activate();
				return;
			}

			// 保存XML文件
			if (!GlobalMethods.Xml.SaveXmlDocument(xmlDoc, szXmlFileName))
			{
				GlobalMethods.MessageBox.Show("添加自定义格式失败,格式定义文件访问失败!");
				DockHandler.Activate();
				return;
			}

			// 插入到列表
			DateTime dtDateTime = dateTimePicker1.Value;
			listBox1.Items.Insert(0, new DateTimeFormat(dtDateTime, szText));
			// Selecting the new item raises listBox1_SelectedIndexChanged, which writes the same
			// format back into the text box.
			listBox1.SelectedIndex = 0;
			if (m_htDateTime == null)
			{
				m_htDateTime = new Hashtable();
			}
			m_htDateTime.Add(szText, listBox1.Items[0]);
		}

		/// <summary>
		/// 在编辑框中显示选中的格式
		/// </summary>
		private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
            // Copying the format into the text box raises txtFormatText_TextChanged, so the
            // preview follows the selection.
            DateTimeFormat dtFormat = listBox1.SelectedItem as DateTimeFormat;
			if (dtFormat==null)
			{
                return;
			}

            txtFormatText.Text = dtFormat.FormatText.Trim();
        }

        /// <summary>
        /// Brings the panel to the front if it is not already active, then rebuilds the list so all
        /// entries use the new value.
        /// </summary>
        private void dateTimePicker1_ValueChanged(object sender, EventArgs e)
        {
            if (DockHandler != null)
            {
                if (!DockHandler.IsActivated)
                {
                    DockHandler.Activate();
                }
            }

            RefreshViewInternal();
        }

        /// <summary>
        /// 双击格式化日期
        /// </summary>
        private void listBox1_DoubleClick(object sender, EventArgs e)
        {
            InsertSelectedToDoc();
        }

        /// <summary>
        /// 控制右击菜单
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Both items are disabled first and enabled again only when something is selected; the
            // refresh item stays enabled at all times.
            this.mnuDeleteItem.Enabled = false;
            this.mnuInsertItem.Enabled = false;
            if (listBox1.SelectedItem == null)
            {
                return;
            }

            this.mnuDeleteItem.Enabled = true;
            this.mnuInsertItem.Enabled = true;
        }

        /// <summary>
        /// 插入选中项
        /// </summary>
        private void mnuInsertItem_Click(object sender, EventArgs e)
        {
            InsertSelectedToDoc();
        }

        /// <summary>
        /// 刷新列表
        /// </summary>
        private void mnuRefreshList_Click(object sender, EventArgs e)
        {
            OnRefreshView();
        }

        /// <summary>
        /// 删除选中项
        /// </summary>
        private void mnuDeleteItem_Click(object sender, EventArgs e)
        {
            // The index is taken before the confirmation dialog, and that same index is later used
            // to remove the entry from the list.
            int nIndex = listBox1.SelectedIndex;
            if (nIndex < 0)
            {
                return;
            }

            // 确认是否真的要删除
            string szText = string.Format("您确实要删除“{0}”日期格式？", listBox1.SelectedItem);
            DialogResult dlgRet = GlobalMethods.MessageBox.Show(szText, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            // Reactivates the dock panel after the modal dialog, whichever button was chosen.
            DockHandler.Activate();
            if (dlgRet != DialogResult.OK)
            {
                return;
            }

            string szXmlFileName = string.Format("{0}\\DateTime.xml",
                GlobalMethods.AppMisc.GetWorkingPath());

            // 读取日期时间格式定义文件
            System.Xml.XmlDocument xmlDoc = GlobalMethods.Xml.GetXmlDocument(szXmlFileName);
            if (xmlDoc == null)
            {
                return;
            }

            // 选中项
            DateTimeFormat dtFormat = listBox1.SelectedItem as DateTimeFormat;
            if (dtFormat == null)
            {
                return;
            }

            // 删除数据节点
            string szXPath = string.Format("/DateTime/Item[@Format={0}]", ToXPathLiteral(dtFormat.FormatText));
            System.Xml.XmlNodeList xmlNodes = GlobalMethods.Xml.SelectXmlNodes(xmlDoc, szXPath);
			// When the file holds no matching node, the method returns before saving, and the
			// entry stays in the list and the table.
			if (xmlNodes == null || xmlNodes.Count <= 0)
			{
				return;
			}

			for (int i = 0; i < xmlNodes.Count; i++)
			{
				GlobalMethods.Xml.DeleteXmlNode(xmlNodes[i]);
			}
			GlobalMethods.Xml.SaveXmlDocument(xmlDoc, szXmlFileName);

            // 从列表中删除
            listBox1.Items.RemoveAt(nIndex);

            // 从快速访问列表中删除
            if (m_htDateTime != null && m_htDateTime.Contains(dtFormat.FormatText))
            {
                m_htDateTime.Remove(dtFormat.FormatText);
            }
        }
		#endregion

        #region DateTimeFormat 类
        /// <summary>
        /// 封装对日期和时间格式化
        /// </summary>
        private class DateTimeFormat
        {
            #region 构造及销毁
            /// <summary>
            /// 构造体
            /// </summary>
            public DateTimeFormat()
            { }

            /// <summary>
            /// 构造体
            /// </summary>
            /// <param name="dtDateTime">时间</param>
            /// <param name="szFormat">转换格式</param>
            public DateTimeFormat(DateTime dtDateTime, string szFormat)
            {
                // Holds one time and one format; the default constructor keeps the current time
                // and an empty format.
                m_dtDateTime = dtDateTime;
                m_szFormat = szFormat;
            }
            #endregion

            #region 属性
            /// <summary>
            /// 时间
            /// </summary>
            private DateTime m_dtDateTime = DateTime.Now;
            public DateTime DateTimeValue
            {
                get { return m_dtDateTime; }
                set { m_dtDateTime = value; }
            }

            /// <summary>
            /// 转换格式 
            /// </summary>
            /// <remarks>
            /// y表示年份,M表示月份,d表示日,dddd表示星期
            /// H表示小时,m表示分钟,s表示秒,tt表示上下午
            /// </remarks>
            private string m_szFormat = string.Empty;
            public string FormatText
            {
                get { return m_szFormat; }
                set { m_szFormat = value; }
            }
            #endregion

            /// <summary>
            /// The list box shows this text, and InsertSelectedToDoc inserts the same text, so what
            /// the user sees is what goes into the document.
            /// </summary>
            public override string ToString()
            {
                return GlobalMethods.SysTime.GetFormatTime(m_dtDateTime, m_szFormat);
            }
        }
        #endregion

    }
}
