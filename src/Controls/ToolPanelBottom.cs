/*
 * Provides a bottom-docked tool strip panel that hosts a character tool strip and paints its own
 * gradient background. The character strip is created only on the first request to show it, and
 * that request may come from the constructor through configuration. The MedDocCtrl reference is
 * kept in a field and passed to the strip. The setter forwards it to a strip that already exists,
 * and a strip created later receives the stored value. OnPaint takes its gradient colours and
 * direction from the current skin each time it draws.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

using JalleRix.Common;
using JalleRix.DataLayer;
using JalleRix.MedDoc.ToolBars;

namespace JalleRix.MedDoc.Controls
{
    /// <summary>
    /// 电子病历系统底部工具条面板。
    /// </summary>
    internal class ToolPanelBottom : ToolStripPanel
    {
        #region ● 构造方法
        /// <summary>
        /// 初始化一个新实例。
        /// </summary>
        public ToolPanelBottom()
        {
            Dock = DockStyle.Bottom;
            // When the configuration value is true, this creates and joins the strip immediately,
            // before any MedDocCtrl has been assigned. The strip then holds a null control until
            // the MedDocCtrl setter forwards one. When the value is false, no strip is created.
            CharToolStripVisble = SystemConfig.GetConfigData("MainForm.ShowCharStrip", true); // 获取配置信息
        }
        #endregion // ● 构造方法

        /// <summary>
        /// Stays null until visibility is first set to true, and is replaced by a new instance if
        /// it has been disposed.
        /// </summary>
        private CharToolStrip charToolStrip;    // 电子病历系统中文字符工具条
        private MedDocCtrl m_MedDocCtrl;

        #region ● 属性
        /// <summary>
        /// 获取或设置病历控件引用。
        /// </summary>
        [Browsable(false)]
        public MedDocCtrl MedDocCtrl
        {
            get { return m_MedDocCtrl; }
            set 
            {
                m_MedDocCtrl = value;
                // A strip created after this point gets m_MedDocCtrl from the visibility setter,
                // so both orders of assignment leave the strip pointing at the same control.
                if (charToolStrip != null)
                {
                    charToolStrip.MedDocCtrl = value; 
                }
            }
        }

        /// <summary>
        /// 获取或设置字符工具条的可见性
        /// </summary>
        [DefaultValue(true),
        Description("获取或设置字符工具条的可见性")]
        public bool CharToolStripVisble
        {
            get
            {
                // A strip that is missing or disposed reports as hidden, so reading this property
                // never creates a strip.
                if (charToolStrip == null) // 对象未初始化
                {
                    return false;
                }
                if (charToolStrip.IsDisposed)
                {
                    return false;
                }
                return charToolStrip.Visible;
            }
            set
            {
                // Hiding never creates a strip. It only hides a live one.
                if (!value)
                {
                    if (charToolStrip == null) // 对象未初始化
                    {
                        return;
                    }
                    if (charToolStrip.IsDisposed)
                    {
                        return;
                    }
                    charToolStrip.Visible = false;
                    return;
                }
                // An existing live strip is reused, so repeated true assignments do not join extra
                // strips.
                if (charToolStrip != null && !charToolStrip.IsDisposed)
                {
                    charToolStrip.Visible = true;
                    return;
                }
                // Reached only when the strip is null or disposed. The new strip gets the current
                // control before InitializeComponent runs, and Join then adds it to this panel.
                charToolStrip = new CharToolStrip();
                charToolStrip.MedDocCtrl = m_MedDocCtrl;
                charToolStrip.InitializeComponent();
                Join(charToolStrip);
            }
        }
        #endregion // ● 属性

        #region ● 基类方法重写
        /// <summary>
        /// 重写基类方法
        /// </summary>
        /// <param name="e">包含要绘制到控件的事件数据。</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // 画背景图
            Rectangle rect = ClientRectangle;
            Color clrStart = SystemParam.Instance.Skin.ToolStripSkin.PaneBackgroundGradient.StartColor;
            Color clrEnd = SystemParam.Instance.Skin.ToolStripSkin.PaneBackgroundGradient.EndColor;
            LinearGradientMode mode = SystemParam.Instance.Skin.ToolStripSkin.PaneBackgroundGradient.GradientMode;
            // The base paint runs first, and the gradient then covers the whole client area drawn
            // over it.
            LinearGradientBrush linerBrush = new LinearGradientBrush(rect, clrStart, clrEnd, mode);
            e.Graphics.FillRectangle(linerBrush, rect);

            // A new brush is made on every paint and released here after the fill.
            linerBrush.Dispose();
        }
        #endregion
    }
}
