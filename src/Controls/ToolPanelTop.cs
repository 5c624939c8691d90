/*
 * Builds the top strip of the document control: a main menu and three tool strips, laid out in
 * three rows. Assigning MedDocCtrl passes the same control reference on to all four strips. The
 * visibility properties read and write the Visible flag of each strip. Each repaint fills the
 * client area with the skin's gradient, then draws an optional logo at the bottom right and the
 * hospital name near the top right. Clicking inside the logo's rectangle opens the about form;
 * OnMouseClick works that rectangle out with the same formula as OnPaint, so the two must be
 * changed together.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;

using JalleRix.DataLayer;
using JalleRix.MedDoc.Menus;
using JalleRix.MedDoc.ToolBars;

namespace JalleRix.MedDoc.Controls
{
	/// <summary>
	/// 病历控件的上部条
	/// </summary>
	internal class ToolPanelTop : ToolStripPanel
	{
		private MdsMainMenu		mainMenu;		// 主菜单
		private FuncToolStrip	funcToolStrip;	// 功能工具条
		private EditToolStrip	editToolStrip;	// 编辑工具条
		private TableToolStrip	tableToolStrip;	// 表格工具条

		private MedDocCtrl m_MedDocCtrl;

		#region 构造/析构函数

		/// <summary>
		/// 构建病历控件的上部条的实例
		/// </summary>
		public ToolPanelTop()
		{
			this.mainMenu		= new MdsMainMenu();
			this.funcToolStrip	= new FuncToolStrip();
			this.editToolStrip	= new EditToolStrip();
			this.tableToolStrip	= new TableToolStrip();

			this.Dock = DockStyle.Top;
			this.Size = new Size(800, 200);

			// The menu takes row 0 and the function strip row 1, while the table and edit strips
			// both go into row 2.
			this.Join(this.mainMenu,	0);
			this.Join(this.funcToolStrip,	1);
			this.Join(this.tableToolStrip,	2);
			this.Join(this.editToolStrip,	2);
		}
		#endregion

		#region 属性
		/// <summary>
		/// 获取或设定病历控件
		/// </summary>
		[Browsable(false)]
		public MedDocCtrl MedDocCtrl
		{
			get { return m_MedDocCtrl; }
			set
			{
				// The field is kept for the getter, and each child strip gets its own reference,
				// so this setter is the one place that keeps all four in step.
				m_MedDocCtrl = value;

				mainMenu.MedDocCtrl		= value;
				funcToolStrip.MedDocCtrl	= value;
				editToolStrip.MedDocCtrl	= value;
				tableToolStrip.MedDocCtrl	= value;
			}
		}

		/// <summary>
		/// 获取或设定菜单条的可见性
		/// </summary>
		[Description("获取或设置菜单条的可见性"), DefaultValue(true)]
		public bool MenuStripVisble
		{
			get { return this.mainMenu.Visible; }
			set { this.mainMenu.Visible = value; }
		}

		/// <summary>
		/// 获取或设定功能工具条的可见性
		/// </summary>
		[Description("获取或设置功能工具条的可见性"), DefaultValue(true)]
		public bool FuncToolStripVisble
		{
			get { return this.funcToolStrip.Visible; }
			set { this.funcToolStrip.Visible = value; }
		}

		/// <summary>
		/// 获取或设定编辑工具条的可见性
		/// </summary>
		[Description("获取或设置编辑工具条的可见性"), DefaultValue(true)]
		public bool EditToolStripVisble
		{
			get { return this.editToolStrip.Visible; }
			set { this.editToolStrip.Visible = value; }
		}

		/// <summary>
		/// 获取或设定表格工具条的可见性
		/// </summary>
		[Description("获取或设置表格工具条的可见性"), DefaultValue(true)]
		public bool TableToolStripVisble
		{
			get { return this.tableToolStrip.Visible; }
			set { this.tableToolStrip.Visible = value; }
		}

		/// <summary>
		/// 获取或设定是否显示全屏按钮
		/// </summary>
		[Description("获取或设置是否显示全屏按钮"), DefaultValue(true)]
		public bool FullScreenButtonVisible
		{
			get { return this.mainMenu.FullScreenButtonVisible; }
			set { this.mainMenu.FullScreenButtonVisible = value; }
		}
		#endregion

		#region 覆盖基类的函数

		/// <summary>
		/// 覆盖基类绘图函数
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// The gradient fills the whole client rectangle after the base paint, so the logo and
			// hospital name below must be drawn after it to stay visible.
			PaintBackground(e.Graphics);

			// 绘制公司logo
			Image logo = Properties.Resources.Logo;
			if (SystemParam.Instance.Skin.ToolStripSkin.ShowCompanyLogo && logo != null)
			{
				// The logo is aligned to the bottom edge and sits 8 px in from the right; for
				// example, with Width 800 and a 120 px logo, x = 800 - 120 - 8 = 672.
				int logoX = this.Width - logo.Width - 8;
				e.Graphics.DrawImage(logo, logoX, this.Height - logo.Height);
			}

			// With no hospital name configured, painting stops after the logo.
			if (string.IsNullOrEmpty(SystemParam.Instance.SystemOption.HospitalName))
				return;

			// 绘制医院名称
			SolidBrush brush = new SolidBrush(Color.DarkBlue);
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Far;
			// The text box runs from x = 0 to Width - 8 at y = 6 and is 24 px tall; Far alignment
			// pushes the name against its right end.
			RectangleF rect = new RectangleF(0, 6, this.Width - 8, 24);
			// When the full-screen button is shown, the text moves down 18 px, to y = 24.
			if (FullScreenButtonVisible) rect.Y = rect.Y + 18;
			e.Graphics.DrawString(SystemParam.Instance.SystemOption.HospitalName, this.Font, brush, rect, format);
			brush.Dispose();
			format.Dispose();
		}

		/// <summary>
		/// 鼠标捕获
		/// </summary>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);

			Image logo = Properties.Resources.Logo;
			if (!SystemParam.Instance.Skin.ToolStripSkin.ShowCompanyLogo || logo == null) return;
			// This must match the logo position computed in OnPaint, or clicks will miss the drawn
			// image.
			Rectangle logoRect = new Rectangle(this.Width - logo.Width - 8, this.Height - logo.Height, logo.Width, logo.Height);
			// MedDocCtrl must have been assigned before the logo can be clicked, since this call
			// goes through it.
			if (logoRect.Contains(e.Location))
				this.MedDocCtrl.ShowSystemAboutForm();
		}
		#endregion			
	
		/// <summary>
		/// 绘制背景
		/// </summary>
		private void PaintBackground(Graphics graphics)
		{
			Rectangle clientRect = this.ClientRectangle;
			Color startColor = SystemParam.Instance.Skin.ToolStripSkin.PaneBackgroundGradient.StartColor;
			Color endColor = SystemParam.Instance.Skin.ToolStripSkin.PaneBackgroundGradient.EndColor;
			LinearGradientMode gradientMode = SystemParam.Instance.Skin.ToolStripSkin.PaneBackgroundGradient.GradientMode;
			// The colours and direction are read from the skin on every paint, so a change to the
			// skin shows at the next repaint.
			LinearGradientBrush brush = new LinearGradientBrush(clientRect, startColor, endColor, gradientMode);
			graphics.FillRectangle(brush, clientRect);
			brush.Dispose();
		}
	}
}
