/*
 * Formatting vocabulary shared by the editors: paragraph alignment, superscript/subscript and
 * format-brush modes, plus simple holders for the style at the insertion point.
 */
namespace JalleRix.PadWrapper
{
    /// <summary>
    /// 段落对齐方式
    /// </summary>
    public enum AlignStyle
    {
        Left = 0,
        Center = 1,
        Right = 2,
        JustifyAlign = 3,
        /// <summary>
        /// CenterAlign and RightAlign have the same underlying values as Center and Right, so they
        /// compare equal and a switch cannot have case labels for both.
        /// </summary>
        CenterAlign = Center,
        RightAlign = Right
    }

    /// <summary>
    /// 上下标样式
    /// </summary>
    public enum ScriptStyle
    {
        Normal = 0,
        Superscript = 1,
        Subscript = 2
    }

    /// <summary>
    /// 格式刷使用方式
    /// </summary>
    public enum FormatBrushBehavior
    {
        /// <summary>未使用</summary>
        None = 0,
        /// <summary>单击选取,应用一次后失效</summary>
        DesignUsing = 1,
        /// <summary>双击选取,可多次应用</summary>
        OneStep = 2
    }

    /// <summary>
    /// 文本样式
    /// </summary>
    public class TextStyle
    {
        public string FontName { get; set; }
        public float FontSize { get; set; }
        public bool Blod { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        /// <summary>
        /// The property has the same name as its enum type. Inside this class, ScriptStyle.Normal
        /// still resolves to the enum member.
        /// </summary>
        public ScriptStyle ScriptStyle { get; set; }
    }

    /// <summary>
    /// 段落样式
    /// </summary>
    public class ParagraphStyle
    {
        public AlignStyle AlignStyle { get; set; }
    }

    /// <summary>
    /// 格式刷
    /// </summary>
    public class FormatBrush
    {
        public FormatBrushBehavior Behavior { get; set; }
    }
}
