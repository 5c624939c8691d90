/*
 * Fills a toolbar with special-character buttons read from the 常用字符 group in SpecialChars.xml in
 * the working path; each button inserts its InsertChar (or its DisplayChar when InsertChar is
 * missing) into MedDocCtrl, and a fixed "更多" button opens the full character form.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

using JalleRix.Common;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Properties;

namespace JalleRix.MedDoc.ToolBars
{
    internal sealed class CharToolStrip : MdsToolStrip
    {
        #region 自动生成的代码
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器 
        /// 修改此方法的内容。
        /// </summary>
        public void InitializeComponent()
        {
            this.SuspendLayout();

            Items.Clear();

            string file = string.Format("{0}\\SpecialChars.xml", GlobalMethods.AppMisc.GetWorkingPath());
            XmlDocument xmlDoc = GlobalMethods.Xml.GetXmlDocument(file);
            if (xmlDoc != null)
            {
                XmlNodeList tableNodes = GlobalMethods.Xml.SelectXmlNodes(xmlDoc, "/SpecialChars/Group[@Name='常用字符']");
                if (tableNodes != null && tableNodes.Count > 0)
                {
                    Graphics graphics = this.CreateGraphics();
                    XmlNodeList nodes = tableNodes[0].ChildNodes;
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        XmlNode node = nodes[i];
                        string displayChar = null;
                        GlobalMethods.Xml.GetXmlNodeValue(node, "./@DisplayChar", ref displayChar);
                        if (string.IsNullOrEmpty(displayChar))
                        {
                            continue;
                        }
                        string insertChar = null;
                        GlobalMethods.Xml.GetXmlNodeValue(node, "./@InsertChar", ref insertChar);
                        if (string.IsNullOrEmpty(insertChar))
                        {
                            insertChar = displayChar;
                        }
                        string toolTip = null;
                        GlobalMethods.Xml.GetXmlNodeValue(node, "./@Name", ref toolTip);

                        ToolStripButton toolBtn = new ToolStripButton();
                        toolBtn.AutoSize = false;
                        toolBtn.DisplayStyle = ToolStripItemDisplayStyle.Text;
                        toolBtn.Text = displayChar;
                        toolBtn.Tag = insertChar;
                        toolBtn.ToolTipText = toolTip;

                        int width = 25;
                        if (displayChar.Length > 1 && displayChar.Length < 100)
                        {
                            //计算显示图片的宽度
                            width = (int)graphics.MeasureString(displayChar, toolBtn.Font).Width + 1;
                        }
                        if (width < 25)
                        {
                            width = 25;
                        }
                        toolBtn.Size = new Size(width, 25);

                        Items.Add(toolBtn);
                        toolBtn.Click += toolbtnChar_Click;
                    }
                    graphics.Dispose();
                }
            }

            ToolStripButton dotButton = new ToolStripButton();
            dotButton.AutoSize = false;
            dotButton.Size = new Size(36, 25);
            dotButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
            dotButton.Text = "更多";
            dotButton.Overflow = ToolStripItemOverflow.Never;
            dotButton.Click += toolbtnShowAllChars_Click;
            Items.Add(dotButton);

            this.ResumeLayout(true);

            ShowItemToolTips = false;
        }
        #endregion

        #region 自定义 事件
        /// <summary>
        /// Tag holds the text to insert, which can differ from the text shown on the button.
        /// </summary>
        private void toolbtnChar_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }
            ToolStripButton button = sender as ToolStripButton;
            if (button == null || button.IsDisposed)
            {
                return;
            }

            if (button.Tag == null)
            {
                return;
            }

            // The wait cursor covers the insert into the document and is then reset to the
            // default.
            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);
            this.MedDocCtrl.ImportTextData(button.Tag.ToString());
            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        private void toolbtnShowAllChars_Click(object sender, EventArgs e)
        {
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
            {
                return;
            }
            // Here the cursor is set on the editor control rather than on the toolbar, because the
            // character form belongs to the editor.
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.WaitCursor);
            this.MedDocCtrl.ShowSpecialCharForm();
            GlobalMethods.UI.SetCursor(this.MedDocCtrl, Cursors.Default);
        }
        #endregion
    }
}
