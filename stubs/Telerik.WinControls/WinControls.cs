// Stand-in for Telerik UI for WinForms (Telerik.WinControls.dll), which no registry serves: the theme
// service, element shapes and the element tree pieces that PALIDIN calls, written over plain WinForms.
// A theme package here is a small XML file: <Theme Name="..."><Color Control="Form|Button|..." Back="#RRGGBB" Fore="#RRGGBB"/></Theme>.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Telerik.WinControls
{
	/// <summary>Visibility of an element (Collapsed takes no room).</summary>
	public enum ElementVisibility { Visible = 0, Hidden = 1, Collapsed = 2 }

	/// <summary>How an element fits into its parent.</summary>
	public enum RadFitToSizeMode { FitToParentBounds = 0, FitToParentContent = 1, FitToParentPadding = 2 }

	/// <summary>Drop-down styles of the list controls.</summary>
	public enum RadDropDownStyle { DropDown = 0, DropDownList = 1 }

	/// <summary>A theme: the colours it gives each kind of control.</summary>
	public class Theme
	{
		public Theme(string name) { ThemeName = name; }

		public string ThemeName { get; private set; }

		/// <summary>Back and fore colours by control kind ("Form", "Button", "Label", "TabPage", ...; "*" for any).</summary>
		public readonly Dictionary<string, KeyValuePair<Color, Color>> Colors = new Dictionary<string, KeyValuePair<Color, Color>>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Reads a theme package.</summary>
		public static Theme Load(Stream stream)
		{
			XmlDocument xml = new XmlDocument();
			xml.Load(stream);
			Theme theme = new Theme(xml.DocumentElement.GetAttribute("Name"));
			foreach (XmlElement color in xml.DocumentElement.SelectNodes("Color"))
			{
				theme.Colors[color.GetAttribute("Control")] = new KeyValuePair<Color, Color>(
					ColorTranslator.FromHtml(color.GetAttribute("Back")), ColorTranslator.FromHtml(color.GetAttribute("Fore")));
			}
			return theme;
		}
	}

	/// <summary>Registers theme packages and applies them to control trees.</summary>
	public static class ThemeResolutionService
	{
		private static readonly Dictionary<string, Theme> s_Themes = new Dictionary<string, Theme>(StringComparer.OrdinalIgnoreCase);

		/// <summary>The theme applied to controls that name none.</summary>
		public static string ApplicationThemeName { get; set; }

		public static bool LoadPackageFile(string fileName)
		{
			if (!File.Exists(fileName)) return false;
			using (FileStream stream = File.OpenRead(fileName)) return LoadPackageStream(stream);
		}

		public static bool LoadPackageStream(Stream stream)
		{
			Theme theme = Theme.Load(stream);
			lock (s_Themes) s_Themes[theme.ThemeName] = theme;
			return true;
		}

		public static Theme GetTheme(string themeName)
		{
			Theme theme;
			lock (s_Themes) return themeName != null && s_Themes.TryGetValue(themeName, out theme) ? theme : null;
		}

		/// <summary>Gives the control and all its children the theme's colours and records the theme name on themed controls.</summary>
		public static void ApplyThemeToControlTree(Control control, string themeName)
		{
			Theme theme = GetTheme(themeName);
			if (control == null || theme == null) return;
			Apply(control, theme);
		}

		private static void Apply(Control control, Theme theme)
		{
			KeyValuePair<Color, Color> colors;
			if (Find(theme, control.GetType(), out colors))
			{
				control.BackColor = colors.Key;
				control.ForeColor = colors.Value;
			}
			IThemedControl themed = control as IThemedControl;
			if (themed != null) themed.ThemeName = theme.ThemeName;
			foreach (Control child in control.Controls) Apply(child, theme);
		}

		private static bool Find(Theme theme, Type type, out KeyValuePair<Color, Color> colors)
		{
			for (Type t = type; t != null && t != typeof(Control); t = t.BaseType)
			{
				string name = t.Name.StartsWith("Rad") ? t.Name.Substring(3) : t.Name;
				if (theme.Colors.TryGetValue(name, out colors) || theme.Colors.TryGetValue(t.Name, out colors)) return true;
			}
			return theme.Colors.TryGetValue("*", out colors);
		}
	}

	/// <summary>A control that remembers the theme it wears.</summary>
	public interface IThemedControl
	{
		string ThemeName { get; set; }
	}

	/// <summary>Holds theme packages for the designer; loads the packages named in <see cref="LoadedThemes"/>.</summary>
	public class RadThemeManager : Component
	{
		public RadThemeManager() { }
		public RadThemeManager(IContainer container) { container?.Add(this); }

		public List<string> LoadedThemes { get; } = new List<string>();

		public void LoadTheme(string fileName) { if (ThemeResolutionService.LoadPackageFile(fileName)) LoadedThemes.Add(fileName); }
	}

	/// <summary>A shape that an element or form takes.</summary>
	public abstract class ElementShape : Component
	{
		protected ElementShape() { }
		protected ElementShape(IContainer container) { container?.Add(this); }

		public abstract GraphicsPath CreatePath(Rectangle bounds);

		public Region CreateRegion(Rectangle bounds)
		{
			using (GraphicsPath path = CreatePath(bounds)) return new Region(path);
		}
	}

	/// <summary>A rectangle with rounded corners.</summary>
	public class RoundRectShape : ElementShape
	{
		public RoundRectShape() { }
		public RoundRectShape(IContainer container) : base(container) { }

		public int Radius { get; set; } = 5;
		public bool TopLeftRounded { get; set; } = true;
		public bool TopRightRounded { get; set; } = true;
		public bool BottomLeftRounded { get; set; } = true;
		public bool BottomRightRounded { get; set; } = true;

		public override GraphicsPath CreatePath(Rectangle r)
		{
			GraphicsPath path = new GraphicsPath();
			int d = Math.Max(1, Math.Min(Radius * 2, Math.Min(r.Width, r.Height)));
			if (TopLeftRounded) path.AddArc(r.X, r.Y, d, d, 180, 90); else path.AddLine(r.X, r.Y, r.X, r.Y);
			if (TopRightRounded) path.AddArc(r.Right - d, r.Y, d, d, 270, 90); else path.AddLine(r.Right, r.Y, r.Right, r.Y);
			if (BottomRightRounded) path.AddArc(r.Right - d, r.Bottom - d, d, d, 0, 90); else path.AddLine(r.Right, r.Bottom, r.Right, r.Bottom);
			if (BottomLeftRounded) path.AddArc(r.X, r.Bottom - d, d, d, 90, 90); else path.AddLine(r.X, r.Bottom, r.X, r.Bottom);
			path.CloseFigure();
			return path;
		}
	}

	/// <summary>The root of a control's element tree: the size limits and shape of the control.</summary>
	public class RootRadElement
	{
		private readonly Control m_Owner;
		private ElementShape m_Shape;

		public RootRadElement(Control owner)
		{
			m_Owner = owner;
			m_Owner.SizeChanged += delegate { ApplyShape(); };
		}

		/// <summary>Whether the shape clips the control.</summary>
		public bool ApplyShapeToControl { get; set; }

		public ElementShape Shape
		{
			get { return m_Shape; }
			set { m_Shape = value; ApplyShape(); }
		}

		public Size MinSize
		{
			get { return m_Owner.MinimumSize; }
			set { m_Owner.MinimumSize = value; }
		}

		public Size MaxSize
		{
			get { return m_Owner.MaximumSize; }
			set { m_Owner.MaximumSize = value; }
		}

		private void ApplyShape()
		{
			if (ApplyShapeToControl && m_Shape != null && m_Owner.Width > 0 && m_Owner.Height > 0)
			{
				m_Owner.Region = m_Shape.CreateRegion(new Rectangle(Point.Empty, m_Owner.Size));
			}
		}
	}

	/// <summary>An item of the status bar.</summary>
	public class RadItem : ToolStripStatusLabel { }
}

namespace Telerik.WinControls.Enumerations
{
	/// <summary>State of a toggle (check or radio) control.</summary>
	public enum ToggleState { Off = 0, On = 1, Indeterminate = 2 }

	/// <summary>Animations of the waiting bar.</summary>
	public enum WaitingBarStyles { Indeterminate = 0, Throbber = 1, Dash = 2, LineRing = 3, SegmentedRing = 4, RotatingRings = 5 }
}

namespace Telerik.WinControls
{
	/// <summary>A node of a control's element tree.</summary>
	public class RadElement
	{
		public RadElement(Control owner) { Owner = owner; }

		/// <summary>The control the element draws on.</summary>
		public Control Owner { get; private set; }

		public List<RadElement> Children { get; } = new List<RadElement>();

		public RadElement GetChildAt(int index) { return Children[index]; }

		/// <summary>
		/// AutoSize, Padding and Margin are only stored here; in Telerik they change the element's
		/// layout.
		/// </summary>
		public bool AutoSize { get; set; }
		public Padding Padding { get; set; }
		public Padding Margin { get; set; }

		/// <summary>The element tree of the plain controls: a main element holding the fill, the border and the text.</summary>
		public static RadElement CreateControlTree(Control owner)
		{
			RadElement main = new RadElement(owner);
			main.Children.Add(new RadElement(owner));
			main.Children.Add(new Primitives.BorderPrimitive(owner));
			main.Children.Add(new RadElement(owner));
			RadElement root = new RadElement(owner);
			root.Children.Add(main);
			return root;
		}
	}
}

namespace Telerik.WinControls.Primitives
{
	/// <summary>The border of a control, drawn over its client area.</summary>
	public class BorderPrimitive : RadElement
	{
		private float m_Width;

		public BorderPrimitive(Control owner) : base(owner)
		{
			owner.Paint += OnOwnerPaint;
		}

		/// <summary>The border thickness (0: no border).</summary>
		public float Width
		{
			get { return m_Width; }
			set { m_Width = value; Owner.Invalidate(); }
		}

		public Color ForeColor { get; set; } = Color.Gray;
		/// <summary>
		/// Stored but never used when drawing, unlike Telerik, where it picks the bounds the border
		/// fills.
		/// </summary>
		public RadFitToSizeMode FitToSizeMode { get; set; }
		public DashStyle BorderDashStyle { get; set; } = DashStyle.Solid;
		public SmoothingMode SmoothingMode { get; set; } = SmoothingMode.Default;

		private void OnOwnerPaint(object sender, PaintEventArgs e)
		{
			if (m_Width <= 0) return;
			SmoothingMode previous = e.Graphics.SmoothingMode;
			e.Graphics.SmoothingMode = SmoothingMode;
			using (Pen pen = new Pen(ForeColor, m_Width) { DashStyle = BorderDashStyle, Alignment = PenAlignment.Inset })
			{
				e.Graphics.DrawRectangle(pen, 0, 0, Owner.ClientSize.Width - 1, Owner.ClientSize.Height - 1);
			}
			e.Graphics.SmoothingMode = previous;
		}
	}
}
