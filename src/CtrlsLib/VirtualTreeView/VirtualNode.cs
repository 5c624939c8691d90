/*
 * Builds a tree of nodes from VirtualNodeCollection instances. Each node owns a collection for its
 * children, and that collection is created with no tree. Inserting into a collection sets the
 * child's m_parent to the owning node and its m_tree to the collection's tree, and removal clears
 * both. So a node finds its tree by climbing m_parent to its topmost ancestor. Display setters,
 * expand and collapse, and collection edits report to that tree when there is one and otherwise
 * only change state.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace JalleRix.CtrlsLib.VirtualTreeView
{
    /// <summary>
    /// VirtualTree的节点,可携带数据,子项显示在第二列及以后的列中
    /// </summary>
    public class VirtualNode
    {
        private string m_szText = string.Empty;
        private object m_data = null;
        private object m_tag = null;
        private Color m_foreColor = Color.Empty;
        private Font m_font = null;
        private Image m_image = null;
        private string m_szToolTipText = null;
        private bool m_bExpandDoubleClick = true;
        private bool m_bIsExpanded = false;
        private List<VirtualSubItem> m_lstSubItems = new List<VirtualSubItem>();
        private VirtualNodeCollection m_nodes = null;
        /// <summary>
        /// Set by VirtualNodeCollection on insert and cleared on removal; it is null for a node at
        /// the top level.
        /// </summary>
        internal VirtualNode m_parent = null;
        /// <summary>
        /// Non-null only on nodes inserted into a collection created with a tree; child nodes keep
        /// null and rely on Tree walking up.
        /// </summary>
        internal VirtualTree m_tree = null;

        public VirtualNode()
        {
            // Children live in a collection owned by this node with no tree of its own, so they
            // reach the tree through this node.
            this.m_nodes = new VirtualNodeCollection(this, null);
        }

        public VirtualNode(string szText)
            : this()
        {
            this.m_szText = szText;
        }

        public VirtualNode(string szText, object data)
            : this(szText)
        {
            this.m_data = data;
        }

        /// <summary>
        /// 获取或设置节点文本
        /// </summary>
        public string Text
        {
            get { return this.m_szText; }
            // Invalidate repaints the tree only if the node is attached; the Data, Tag and
            // ToolTipText setters skip this step.
            set { this.m_szText = value; this.Invalidate(); }
        }

        /// <summary>
        /// 获取或设置节点携带的数据
        /// </summary>
        public object Data
        {
            get { return this.m_data; }
            set { this.m_data = value; }
        }

        /// <summary>
        /// 获取或设置节点的附加对象
        /// </summary>
        public object Tag
        {
            get { return this.m_tag; }
            set { this.m_tag = value; }
        }

        /// <summary>
        /// 获取或设置文本颜色,为空时使用树的前景色
        /// </summary>
        public Color ForeColor
        {
            get { return this.m_foreColor; }
            set { this.m_foreColor = value; this.Invalidate(); }
        }

        /// <summary>
        /// 获取或设置文本字体,为空时使用树的字体
        /// </summary>
        public Font Font
        {
            get { return this.m_font; }
            set { this.m_font = value; this.Invalidate(); }
        }

        /// <summary>
        /// 获取或设置显示在文本前的图像
        /// </summary>
        public Image Image
        {
            get { return this.m_image; }
            set { this.m_image = value; this.Invalidate(); }
        }

        /// <summary>
        /// 获取或设置鼠标停留在节点上时显示的提示文本
        /// </summary>
        public string ToolTipText
        {
            get { return this.m_szToolTipText; }
            set { this.m_szToolTipText = value; }
        }

        /// <summary>
        /// 获取或设置双击节点时是否展开或折叠节点
        /// </summary>
        public bool ExpandDoubleClick
        {
            get { return this.m_bExpandDoubleClick; }
            set { this.m_bExpandDoubleClick = value; }
        }

        /// <summary>
        /// 获取节点是否已展开
        /// </summary>
        public bool IsExpanded
        {
            get { return this.m_bIsExpanded; }
        }

        /// <summary>
        /// 获取子项集合
        /// </summary>
        public List<VirtualSubItem> SubItems
        {
            // A plain list, so adding or editing sub-items notifies no tree.
            get { return this.m_lstSubItems; }
        }

        /// <summary>
        /// 获取子节点集合
        /// </summary>
        public VirtualNodeCollection Nodes
        {
            get { return this.m_nodes; }
        }

        /// <summary>
        /// 获取父节点,根节点为空
        /// </summary>
        public VirtualNode Parent
        {
            get { return this.m_parent; }
        }

        /// <summary>
        /// 获取节点的层级,根节点为0
        /// </summary>
        public int Level
        {
            get
            {
                // Counts ancestors: a top-level node gives 0, its child 1 and a grandchild 2.
                int nLevel = 0;
                for (VirtualNode node = this.m_parent; node != null; node = node.m_parent)
                {
                    nLevel++;
                }
                return nLevel;
            }
        }

        /// <summary>
        /// 获取节点所在的树,尚未加入树时为空
        /// </summary>
        public VirtualTree Tree
        {
            get
            {
                VirtualNode node = this;
                // Only the topmost ancestor's m_tree is read, so a subtree that is not attached
                // yields null.
                while (node.m_parent != null)
                {
                    node = node.m_parent;
                }
                return node.m_tree;
            }
        }

        /// <summary>
        /// 展开节点;节点已在树中时引发树的AfterExpand事件
        /// </summary>
        public void Expand()
        {
            // An already expanded node returns at once, so the tree is told only about real
            // changes.
            if (this.m_bIsExpanded)
            {
                return;
            }
            // The flag changes even when the node is in no tree, so a node can be expanded before
            // it is added.
            this.m_bIsExpanded = true;
            VirtualTree tree = this.Tree;
            if (tree != null)
            {
                tree.OnNodeExpanded(this);
            }
        }

        /// <summary>
        /// 折叠节点
        /// </summary>
        public void Collapse()
        {
            if (!this.m_bIsExpanded)
            {
                return;
            }
            this.m_bIsExpanded = false;
            VirtualTree tree = this.Tree;
            if (tree != null)
            {
                // Collapsing is reported through OnNodesChanged, the same call used for collection
                // edits, and not through OnNodeExpanded.
                tree.OnNodesChanged();
            }
        }

        private void Invalidate()
        {
            VirtualTree tree = this.Tree;
            if (tree != null)
            {
                tree.Invalidate();
            }
        }
    }

    /// <summary>
    /// 节点集合,增删节点时维护父节点并刷新树
    /// </summary>
    public class VirtualNodeCollection : Collection<VirtualNode>
    {
        private VirtualNode m_owner = null;
        private VirtualTree m_tree = null;

        internal VirtualNodeCollection(VirtualNode owner, VirtualTree tree)
        {
            this.m_owner = owner;
            this.m_tree = tree;
        }

        /// <summary>
        /// 把节点在本集合中移动nOffset个位置(负数向前);越界时不移动并返回false
        /// </summary>
        public bool Move(VirtualNode node, int nOffset)
        {
            // IndexOf gives -1 for a node not in this collection, which the check rejects. In a
            // collection of 3, moving index 2 by -1 gives 1, while moving it by +1 gives 3 and
            // fails.
            int index = this.IndexOf(node);
            int nNewIndex = index + nOffset;
            if (index < 0 || nNewIndex < 0 || nNewIndex >= this.Count)
            {
                return false;
            }
            // Edits the inner Items list directly, so the overridden RemoveItem and InsertItem
            // neither detach and reattach the node nor notify twice; a single NotifyChanged
            // follows.
            this.Items.RemoveAt(index);
            this.Items.Insert(nNewIndex, node);
            this.NotifyChanged();
            return true;
        }

        protected override void InsertItem(int index, VirtualNode item)
        {
            base.InsertItem(index, item);
            // Parent and tree come from this collection, so a child inserted under a node gets a
            // null m_tree.
            item.m_parent = this.m_owner;
            item.m_tree = this.m_tree;
            this.NotifyChanged();
        }

        protected override void SetItem(int index, VirtualNode item)
        {
            // The replaced node is detached before the new one takes its slot.
            this.Detach(this[index]);
            base.SetItem(index, item);
            item.m_parent = this.m_owner;
            item.m_tree = this.m_tree;
            this.NotifyChanged();
        }

        protected override void RemoveItem(int index)
        {
            this.Detach(this[index]);
            base.RemoveItem(index);
            this.NotifyChanged();
        }

        protected override void ClearItems()
        {
            // Nodes are detached while they are still listed, then the list is cleared and the
            // tree is notified once.
            foreach (VirtualNode node in this.Items)
            {
                this.Detach(node);
            }
            base.ClearItems();
            this.NotifyChanged();
        }

        private void Detach(VirtualNode node)
        {
            node.m_parent = null;
            node.m_tree = null;
        }

        private void NotifyChanged()
        {
            // A child collection finds the tree through its owner's ancestors; a collection with
            // no owner uses the tree it was created with.
            VirtualTree tree = (this.m_owner != null) ? this.m_owner.Tree : this.m_tree;
            if (tree != null)
            {
                tree.OnNodesChanged();
            }
        }
    }

    /// <summary>
    /// 节点的子项
    /// </summary>
    public class VirtualSubItem
    {
        private string m_szText = string.Empty;
        private Alignment m_alignment = Alignment.Left;

        public VirtualSubItem()
        {
        }

        public VirtualSubItem(string szText)
        {
            this.m_szText = szText;
        }

        /// <summary>
        /// 获取或设置子项文本
        /// </summary>
        public string Text
        {
            get { return this.m_szText; }
            set { this.m_szText = value; }
        }

        /// <summary>
        /// 获取或设置子项文本的水平对齐方式
        /// </summary>
        public Alignment Alignment
        {
            get { return this.m_alignment; }
            set { this.m_alignment = value; }
        }
    }
}
