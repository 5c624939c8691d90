/*
 * Docked outline that lists the heading labels of the active record and moves the caret to one of
 * them on double-click. A heading is a line that begins with a short label followed by a colon.
 * OnRefreshView rebuilds the tree from the editor's plain text, and it runs when the active
 * document changes, when a document is opened and when one is saved. Each heading node stores how
 * many earlier headings share its text, so the locate call can choose the right occurrence.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using JalleRix.Common;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Document;
using JalleRix.MedDoc.Properties;

namespace JalleRix.MedDoc.DockForms
{
    /// <summary>
    /// 文档结构图:列出当前病历中的各段标题(行首"标题："),双击定位到该段
    /// </summary>
    internal class StructureViewForm : DockContentBase
    {
        /// <summary>
        /// 行首标题的最大长度
        /// </summary>
        private const int MAX_TITLE_LENGTH = 10;

        /// <summary>
        /// Holds one root node titled after the document, with one child per heading line in text
        /// order.
        /// </summary>
        private TreeView treeStruct;

        public StructureViewForm(MedDocCtrl parent)
            : base(parent)
        {
            this.HideOnClose = true;
            // Unlike the term and ICD panels, this one first appears on the left side.
            this.ShowHint = DockState.DockLeft;
            this.DockAreas = DockAreas.Float | DockAreas.DockLeft | DockAreas.DockRight | DockAreas.DockTop | DockAreas.DockBottom;
            this.InitializeComponent();
            this.Icon = Resources.StructViewIcon;
        }

        #region 对外方法
        /// <summary>
        /// 按当前活动病历的文本重建结构树
        /// </summary>
        public override void OnRefreshView()
        {
            base.OnRefreshView();
            this.treeStruct.BeginUpdate();
            this.treeStruct.Nodes.Clear();
            // A missing or disposed host control counts as having no document, which leaves the
            // tree empty.
            IDocumentForm docForm = (this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed) ? null : this.MedDocCtrl.ActiveDocument;
            string szText = null;
            // Records in the Unknown state and failed text exports also leave an empty tree, since
            // it has already been cleared.
            if (docForm != null && docForm.Document != null && docForm.Document.DocState != DocumentState.Unknown
                && docForm.MedEditor.GetPureTextData(ref szText) == 0 && szText != null)
            {
                TreeNode rootNode = this.treeStruct.Nodes.Add(docForm.Document.DocTitle);
                Dictionary<string, int> dictTitleCount = new Dictionary<string, int>();
                // Splitting on both CR and LF turns each CRLF into a line plus an empty string.
                // The empty strings give no title and are skipped.
                foreach (string szLine in szText.Split(new char[] { '\r', '\n' }))
                {
                    string szTitle = GetLineTitle(szLine);
                    if (szTitle == null)
                        continue;
                    // Counts earlier occurrences of each title. For heading lines titled A, B, A
                    // the tags are 0, 0, 1, so the second A node refers to the second match in the
                    // text.
                    int nIndex = 0;
                    dictTitleCount.TryGetValue(szTitle, out nIndex);
                    dictTitleCount[szTitle] = nIndex + 1;
                    TreeNode node = rootNode.Nodes.Add(szTitle);
                    node.Tag = nIndex;
                }
                rootNode.Expand();
            }
            this.treeStruct.EndUpdate();
        }
        #endregion

        #region 事件
        protected override void OnActiveDocumentChanged()
        {
            this.OnRefreshView();
        }

        protected override void OnDocumentOpened()
        {
            this.OnRefreshView();
        }

        protected override void OnDocumentSaved()
        {
            this.OnRefreshView();
        }

        private void treeStruct_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // The root node has no int Tag, so double-clicking the document title does nothing.
            if (!(e.Node.Tag is int) || this.MedDocCtrl == null || this.MedDocCtrl.IsDisposed)
                return;
            IDocumentForm docForm = this.MedDocCtrl.ActiveDocument;
            if (docForm == null || docForm.Document == null)
                return;
            // Focus goes to the editor first. SetCursorPos(false) runs before LocateToText, which
            // receives the node text and the count of earlier headings with that text.
            if (!docForm.MedEditor.Focused)
                docForm.MedEditor.Focus();
            docForm.MedEditor.SetCursorPos(false);
            docForm.MedEditor.LocateToText(e.Node.Text, (int)e.Node.Tag);
        }
        #endregion

        /// <summary>
        /// 取行首的"标题："中的标题,不是标题行时返回null
        /// </summary>
        private static string GetLineTitle(string szLine)
        {
            // Example: "  Chief: cough" is trimmed, the colon is found at index 5, and "Chief" is
            // returned. No colon, a colon at index 0, or a colon past index 10 gives null. A label
            // containing a comma, full stop or space also gives null, which keeps ordinary
            // sentences out of the outline. Both the ASCII and the full-width colon count, and
            // whichever comes first is used.
            string szTrimLine = szLine.Trim();
            int nColon = szTrimLine.IndexOfAny(new char[] { '：', ':' });
            if (nColon <= 0 || nColon > MAX_TITLE_LENGTH)
                return null;
            string szTitle = szTrimLine.Substring(0, nColon).Trim();
            if (szTitle.Length == 0 || szTitle.IndexOfAny(new char[] { ',', '，', '。', ' ' }) >= 0)
                return null;
            return szTitle;
        }

        #region 窗体设计器生成的代码
        private void InitializeComponent()
        {
            this.treeStruct = new TreeView();
            this.SuspendLayout();
            // 
            // treeStruct
            // 
            this.treeStruct.Dock = DockStyle.Fill;
            this.treeStruct.HideSelection = false;
            this.treeStruct.Name = "treeStruct";
            this.treeStruct.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(this.treeStruct_NodeMouseDoubleClick);
            // 
            // StructureViewForm
            // 
            this.ClientSize = new Size(240, 460);
            this.Controls.Add(this.treeStruct);
            this.Font = new Font("SimSun", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.Name = "StructureViewForm";
            this.TabText = "文档结构图";
            this.Text = "文档结构图";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
