/*
 * Defines what tree node events carry: which part of a row a point hit, the horizontal alignment
 * used for subitems, and an argument object pairing a node with that hit part for
 * VirtualTreeEventHandler.
 */
using System;

namespace JalleRix.CtrlsLib.VirtualTreeView
{
    /// <summary>
    /// 鼠标位置落在节点行的哪一部分
    /// </summary>
    public enum HitTestType
    {
        /// <summary>没有落在任何节点上</summary>
        None,
        /// <summary>展开/折叠图标</summary>
        FoldIcon,
        /// <summary>节点图像</summary>
        Image,
        /// <summary>节点文本(第一列)</summary>
        Text,
        /// <summary>节点的子项(其余各列)</summary>
        SubItem
    }

    /// <summary>
    /// 子项文本的水平对齐方式
    /// </summary>
    public enum Alignment
    {
        /// <summary>
        /// Any value other than Center or Right is drawn left-aligned.
        /// </summary>
        Left,
        Center,
        Right
    }

    /// <summary>
    /// 为VirtualTree的节点事件提供数据
    /// </summary>
    public class VirtualTreeEventArgs : EventArgs
    {
        private VirtualNode m_node = null;
        private HitTestType m_type = HitTestType.None;

        /// <summary>
        /// 获取事件相关的节点
        /// </summary>
        public VirtualNode Node
        {
            get { return this.m_node; }
        }

        /// <summary>
        /// 获取鼠标落在节点的哪一部分
        /// </summary>
        public HitTestType Type
        {
            get { return this.m_type; }
        }

        /// <summary>
        /// Type is None when the event does not come from a mouse position, as with AfterExpand.
        /// </summary>
        public VirtualTreeEventArgs(VirtualNode node, HitTestType type)
        {
            this.m_node = node;
            this.m_type = type;
        }
    }

    /// <summary>
    /// 表示处理VirtualTree节点事件的方法
    /// </summary>
    public delegate void VirtualTreeEventHandler(object sender, VirtualTreeEventArgs e);
}
