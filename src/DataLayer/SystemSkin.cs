/*
 * Describes the editor's colour scheme as nested objects. SystemSkin owns one ToolStripSkin and
 * one StartPageSkin, each built from SkinGradient pairs and plain colours with blue defaults. The
 * ExpandableObjectConverter attribute on each class lets a property grid show these objects as
 * expandable nodes whose members can be edited in place. SystemSkin's two parts are fixed
 * references created with the object, so a skin is customised by changing their properties, not by
 * replacing them.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 编辑器界面皮肤
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SystemSkin
    {
        private readonly ToolStripSkin m_toolStripSkin = new ToolStripSkin();
        private readonly StartPageSkin m_startPageSkin = new StartPageSkin();

        /// <summary>
        /// 工具栏与面板的皮肤
        /// </summary>
        public ToolStripSkin ToolStripSkin
        {
            get { return m_toolStripSkin; }
        }

        /// <summary>
        /// 起始页与列表面板的皮肤
        /// </summary>
        public StartPageSkin StartPageSkin
        {
            get { return m_startPageSkin; }
        }
    }

    /// <summary>
    /// 工具栏皮肤
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ToolStripSkin
    {
        /// <summary>
        /// Property initialisers run per instance, so each skin gets its own SkinGradient objects,
        /// and editing one skin's gradient leaves other skins unchanged.
        /// </summary>
        public SkinGradient ToolStripPanelGradient { get; set; } =
            new SkinGradient(Color.FromArgb(227, 239, 255), Color.FromArgb(173, 209, 255), LinearGradientMode.Vertical);
        public SkinGradient PaneBackgroundGradient { get; set; } =
            new SkinGradient(Color.FromArgb(191, 219, 255), Color.FromArgb(158, 190, 235), LinearGradientMode.Vertical);
        /// <summary>
        /// 工具栏上显示公司标志
        /// </summary>
        public bool ShowCompanyLogo { get; set; } = false;
    }

    /// <summary>
    /// 起始页皮肤
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class StartPageSkin
    {
        public SkinGradient BackgroundGradient { get; set; } =
            new SkinGradient(Color.FromArgb(235, 243, 255), Color.FromArgb(200, 222, 250), LinearGradientMode.Vertical);
        public SkinGradient TabStripGradient { get; set; } =
            new SkinGradient(Color.FromArgb(227, 239, 255), Color.FromArgb(191, 219, 255), LinearGradientMode.Vertical);
        public Color TabPageBackColor { get; set; } = Color.White;
        /// <summary>
        /// The tab page border and the workspace border default to the same blue.
        /// </summary>
        public Color TabPageBorderColor { get; set; } = Color.FromArgb(101, 147, 207);
        public Color WorkspaceBorderColor { get; set; } = Color.FromArgb(101, 147, 207);
        /// <summary>
        /// This gradient runs horizontally, while the other default gradients run vertically.
        /// </summary>
        public SkinGradient SlipPanelGradient { get; set; } =
            new SkinGradient(Color.FromArgb(227, 239, 255), Color.FromArgb(173, 209, 255), LinearGradientMode.Horizontal);
        public Color SlipPanelBackColor { get; set; } = Color.FromArgb(245, 249, 255);
    }

    /// <summary>
    /// 渐变色
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SkinGradient
    {
        public Color StartColor { get; set; }
        public Color EndColor { get; set; }
        public LinearGradientMode GradientMode { get; set; }

        /// <summary>
        /// There is no parameterless constructor, so every gradient is created with an explicit
        /// start colour, end colour and mode.
        /// </summary>
        public SkinGradient(Color startColor, Color endColor, LinearGradientMode mode)
        {
            this.StartColor = startColor;
            this.EndColor = endColor;
            this.GradientMode = mode;
        }
    }
}
