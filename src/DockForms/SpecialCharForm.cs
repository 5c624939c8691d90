/*
 * Dockable pane that offers groups of special characters read from SpecialChars.xml in the working
 * directory and inserts a character into the document on double-click. OnRefreshView replaces the
 * pane's controls with one folded SlipPanel for each usable Group element and keeps the group's
 * XML node in the panel's Tag. A group's characters are built into a CharsPanel the first time it
 * is unfolded, and the Tag is cleared then. Width and height events keep each group panel and its
 * character panel sized to each other. A shared field keeps one selection across all groups.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using JalleRix.DataLayer;
using JalleRix.CtrlsLib;
using JalleRix.Common;
using JalleRix.MedDoc.Properties;

namespace JalleRix.MedDoc.DockForms
{
    internal class SpecialCharForm : DockContentBase
    {
        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="medDocCtrl"></param>
        public SpecialCharForm(MedDocCtrl medDocCtrl)
            : base(medDocCtrl)
        {
            this.ShowHint = DockState.DockRightAutoHide;
            this.DockAreas = DockAreas.DockLeft | DockAreas.DockRight | DockAreas.DockTop | DockAreas.DockBottom;
        }

        #endregion

        #region 重载的方法

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Controls and form settings are created at load time, not in the constructor.
            this.InitializeComponent();
            this.UpdateBounds();
            this.Icon = Resources.SpecialCharIcon;
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 刷新界面
        /// </summary>
        public override void OnRefreshView()
        {
            //为加快速度生成界面供用户底层操作
            this.Update();

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            //得到字符集文件名
            string szFileName = string.Format("{0}\\SpecialChars.xml",
                GlobalMethods.AppMisc.GetWorkingPath());

            //加载字符集文件
            XmlDocument xmlDocCharSet = GlobalMethods.Xml.GetXmlDocument(szFileName);
            // If the file is missing or unreadable, the cursor is restored and the failure
            // reported, and the panels from an earlier refresh stay in place.
            if (xmlDocCharSet == null)
            {
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                GlobalMethods.MessageBox.Show("无法装载字符集!字符集文件读取失败!");
                return;
            }

            //得到所有的组
            XmlNodeList xmlNodesGroups = GlobalMethods.Xml.SelectXmlNodes(xmlDocCharSet,
                "/SpecialChars/Group");
            // With no groups, the old panels are kept as well, because Controls.Clear runs only
            // after this check.
            if (xmlNodesGroups == null || xmlNodesGroups.Count <= 0)
            {
                GlobalMethods.UI.SetCursor(this, Cursors.Default);
                return;
            }

            // Removes the panels from any earlier refresh before the new ones are added.
            this.Controls.Clear();

            //得到皮肤
            SystemSkin skin = SystemParam.Instance.Skin;

            //暂停布局
            this.SuspendLayout();

            for (int i = 0; i < xmlNodesGroups.Count; i++)
            {
                XmlNode xmlNodeGroup = xmlNodesGroups[i];

                string szGroupName = null;
                // Groups without a Name attribute, or without child nodes, are skipped and get no
                // panel.
                if (!GlobalMethods.Xml.GetXmlNodeValue(xmlNodeGroup, "./@Name", ref szGroupName))
                    continue;

                //得到组下的字符数
                XmlNodeList xmlNodesChars = xmlNodeGroup.ChildNodes;
                if (xmlNodesChars.Count <= 0)
                    continue;

                //创建组面板
                SlipPanel groupPanel = new SlipPanel();

                // The XML node is kept in Tag so the characters can be built later, when the group
                // is first unfolded.
                groupPanel.Tag = xmlNodeGroup;

                //设置属性
                groupPanel.Caption = szGroupName;
                // Panels start folded, so no character panel is built at this point.
                groupPanel.IsFolded = true;

                groupPanel.CaptionBeginColor = skin.StartPageSkin.SlipPanelGradient.StartColor;
                groupPanel.CaptionEndColor = skin.StartPageSkin.SlipPanelGradient.EndColor;
                groupPanel.CaptionGradientMode = skin.StartPageSkin.SlipPanelGradient.GradientMode;
                groupPanel.ContentBackColor = skin.StartPageSkin.SlipPanelBackColor;

                //添加事件
                groupPanel.WidthChanged += new EventHandler(this.GroupPanel_WidthChanged);
                groupPanel.FoldStateChanged += new EventHandler(this.GroupPanel_FoldStateChanged);

                // The last group is unfolded only after its handlers are attached. If the last
                // Group element was skipped above, no panel is unfolded.
                this.Controls.Add(groupPanel);

                //仅展开最后一个
                if (i == xmlNodesGroups.Count - 1)
                    groupPanel.IsFolded = false;
            }

            //恢复布局并且根据最新的尺寸调整控件的尺寸
            this.ResumeLayout(true);
            this.Update();

            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        #endregion

        #region 私有公共方法

        private void GroupPanel_FoldStateChanged(object sender, EventArgs e)
        {
            SlipPanel groupPanel = sender as SlipPanel;
            // Only unfolding does any work here; folding is ignored.
            if (groupPanel == null || groupPanel.IsDisposed || groupPanel.IsFolded)
                return;

            XmlNode xmlNodeGroup = groupPanel.Tag as XmlNode;
            if (xmlNodeGroup == null)
                return;

            // Clearing Tag before building makes this a one-time step, because a later unfold
            // finds no node and returns.
            groupPanel.Tag = null;

            XmlNodeList xmlNodesChars = xmlNodeGroup.ChildNodes;
            if (xmlNodesChars == null || xmlNodesChars.Count <= 0)
                return;

            GlobalMethods.UI.SetCursor(this, Cursors.WaitCursor);

            CharsPanel charsPanel = new CharsPanel();

            // Starts at the group's content area, and later width changes are applied by
            // GroupPanel_WidthChanged.
            charsPanel.Bounds = groupPanel.ContentBounds;
            charsPanel.BackColor = groupPanel.ContentBackColor;

            charsPanel.HeightChanged += new EventHandler(this.CharsPanel_HeightChanged);
            charsPanel.CharDoubleClick += new EventHandler(this.CharsPanel_CharDoubleClick);
            charsPanel.SelectedChanged += new EventHandler(this.CharsPanel_SelectedChanged);

            groupPanel.Controls.Add(charsPanel);

            charsPanel.SuspendLayout();

            //加载字符集
            for (int i = 0; i < xmlNodesChars.Count; i++)
            {
                XmlNode xmlNodeChar = xmlNodesChars[i];

                CharItem charItem = new CharItem();

                string szDisplayChar = null;
                GlobalMethods.Xml.GetXmlNodeValue(xmlNodeChar, "./@DisplayChar", ref szDisplayChar);
                // Characters without DisplayChar are skipped. A missing InsertChar falls back to
                // the display text, so a node with only DisplayChar inserts that same text, and
                // Name may stay null.
                if (string.IsNullOrEmpty(szDisplayChar))
                    continue;

                string szInsertChar = null;
                GlobalMethods.Xml.GetXmlNodeValue(xmlNodeChar, "./@InsertChar", ref szInsertChar);

                if (string.IsNullOrEmpty(szInsertChar))
                    szInsertChar = szDisplayChar;

                string szCharName = null;
                GlobalMethods.Xml.GetXmlNodeValue(xmlNodeChar, "./@Name", ref szCharName);

                //添加新的特殊字符
                charsPanel.AddChar(szDisplayChar, szInsertChar, szCharName);
            }

            charsPanel.ResumeCharLayout();

            GlobalMethods.UI.SetCursor(this, Cursors.Default);
        }

        private void GroupPanel_WidthChanged(object sender, EventArgs e)
        {
            SlipPanel groupPanel = sender as SlipPanel;
            if (groupPanel == null || groupPanel.IsDisposed)
                return;

            if (groupPanel.Controls.Count <= 0)
                return;

            // Takes the character panel to be the group's first child, as added in
            // GroupPanel_FoldStateChanged.
            CharsPanel charsPanel = groupPanel.Controls[0] as CharsPanel;
            if (charsPanel == null || charsPanel.IsDisposed)
                return;

            //调整宽度
            charsPanel.Width = groupPanel.ContentBounds.Width;
        }

        private void CharsPanel_HeightChanged(object sender, EventArgs e)
        {
            CharsPanel charsPanel = sender as CharsPanel;
            if (charsPanel == null || charsPanel.Parent == null)
                return;

            SlipPanel groupPanel = charsPanel.Parent as SlipPanel;
            if (groupPanel == null || groupPanel.IsDisposed || groupPanel.Controls.Count <= 0)
                return;

            //判断高度
            int height = charsPanel.Bottom + 3;
            // The group panel is resized to end 3 pixels below its character panel, so a
            // CharsPanel whose bottom is at 120 gives a group height of 123.
            if (groupPanel.Height != height)
                groupPanel.Height = height;
        }

        /// <summary>
        /// The last CharsPanel that reported a selection, shared across all groups.
        /// </summary>
        private CharsPanel m_prevSelectedItem = null;

        private void CharsPanel_SelectedChanged(object sender, EventArgs e)
        {
            if (m_prevSelectedItem == sender)
                return;

            // Clears the selection in the previously active panel, so at most one character is
            // selected across all groups.
            if (m_prevSelectedItem != null && !m_prevSelectedItem.IsDisposed)
                m_prevSelectedItem.SelectedItem = null;

            m_prevSelectedItem = sender as CharsPanel;
        }

        private void CharsPanel_CharDoubleClick(object sender, EventArgs e)
        {
            CharsPanel charsPanel = sender as CharsPanel;
            if (charsPanel == null || charsPanel.SelectedItem == null)
                return;

            // Inserts the selected item's InsertText, not its display character, into the document
            // control.
            if (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
                return;

            //为了使其尽快呈现
            this.Update();

            //插入文本
            this.MedDocCtrl.ImportTextData(charsPanel.SelectedItem.InsertText);
        }

        #endregion

        /// <summary>
        /// 释放非托管资源
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// 初始化组件
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            //self
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(240)), ((System.Byte)(240)), ((System.Byte)(240)));
            this.ClientSize = new System.Drawing.Size(294, 553);
            this.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
            this.Name = "SpecialCharForm";
            this.Text = "特殊字符";
            this.ResumeLayout(false);
        }
        
        #endregion

        private System.ComponentModel.IContainer components;
    }
}
