// Stand-in for Telerik UI for WinForms (Telerik.WinControls.UI.dll), which no registry serves: the shaped form,
// title bar, status strip and printing pieces that PALIDIN calls, each over the matching WinForms control.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
	/// <summary>A form whose outline follows a <see cref="ElementShape"/>.</summary>
	public class ShapedForm : Form, ISupportInitialize, IThemedControl
	{
		private ElementShape m_Shape;
		private RootRadElement m_Root;

		public ShapedForm()
		{
			SizeChanged += delegate { ApplyShape(); };
		}

		public RootRadElement RootElement { get { return m_Root ?? (m_Root = new RootRadElement(this)); } }

		/// <summary>
		/// Only stored in this stub; in Telerik, setting ThemeName applies that theme to the form.
		/// </summary>
		public string ThemeName { get; set; }

		/// <summary>The outline of the form.</summary>
		public ElementShape Shape
		{
			get { return m_Shape; }
			set { m_Shape = value; ApplyShape(); }
		}

		/// <summary>Whether the user may resize the form.</summary>
		public bool AllowResize
		{
			get { return FormBorderStyle == FormBorderStyle.Sizable || FormBorderStyle == FormBorderStyle.None; }
			// Setting true does nothing in this stub; in Telerik it lets the user resize the form.
			set { if (!value && FormBorderStyle == FormBorderStyle.Sizable) FormBorderStyle = FormBorderStyle.FixedSingle; }
		}

		public PenAlignment BorderAlignment { get; set; }

		public int BorderWidth { get; set; } = 1;

		public Color BorderColor { get; set; } = Color.Gray;

		private void ApplyShape()
		{
			if (m_Shape != null && Width > 0 && Height > 0)
			{
				Region = m_Shape.CreateRegion(new Rectangle(Point.Empty, Size));
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (BorderWidth > 0)
			{
				using (Pen pen = new Pen(BorderColor, BorderWidth) { Alignment = BorderAlignment })
				{
					e.Graphics.DrawRectangle(pen, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
				}
			}
		}

		void ISupportInitialize.BeginInit() { SuspendLayout(); }
		void ISupportInitialize.EndInit() { ResumeLayout(false); }
	}

	/// <summary>The caption bar of a shaped form: shows the text and minimizes or closes the form.</summary>
	public class RadTitleBar : Panel, ISupportInitialize, IThemedControl
	{
		private readonly Label m_Caption = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, AutoSize = false };
		/// <summary>
		/// Only minimize and close buttons are shown; Telerik's title bar also has a maximize
		/// button.
		/// </summary>
		private readonly Button m_Minimize = new Button { Dock = DockStyle.Right, Width = 28, Text = "_", FlatStyle = FlatStyle.Flat };
		private readonly Button m_Close = new Button { Dock = DockStyle.Right, Width = 28, Text = "X", FlatStyle = FlatStyle.Flat };
		private RootRadElement m_Root;

		public RadTitleBar()
		{
			Height = 28;
			Controls.Add(m_Caption);
			Controls.Add(m_Minimize);
			Controls.Add(m_Close);
			m_Minimize.Click += delegate { Form f = FindForm(); if (f != null) f.WindowState = FormWindowState.Minimized; };
			m_Close.Click += delegate { Form f = FindForm(); if (f != null) f.Close(); };
		}

		public RootRadElement RootElement { get { return m_Root ?? (m_Root = new RootRadElement(this)); } }

		public string ThemeName { get; set; }

		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override string Text
		{
			get { return m_Caption.Text; }
			set { m_Caption.Text = value; }
		}

		public override Size GetPreferredSize(Size proposedSize) { return new Size(Math.Max(proposedSize.Width, MinimumSize.Width), 28); }

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}

	/// <summary>The status bar.</summary>
	public class RadStatusStrip : StatusStrip, ISupportInitialize
	{
		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}

	/// <summary>A text item of the status bar.</summary>
	public class RadLabelElement : RadItem
	{
		public RadLabelElement() { Spring = true; TextAlign = ContentAlignment.MiddleLeft; }
	}

	/// <summary>Something that can be printed page by page through a <see cref="RadPrintDocument"/>.</summary>
	public interface IPrintable
	{
		/// <summary>Called when printing starts; returns the number of pages.</summary>
		int BeginPrint(RadPrintDocument sender, PrintEventArgs args);

		/// <summary>Draws one page (1-based); returns whether more pages follow.</summary>
		bool PrintPage(int pageNumber, RadPrintDocument sender, PrintPageEventArgs args);

		/// <summary>Called when printing ends.</summary>
		bool EndPrint(RadPrintDocument sender, PrintEventArgs args);
	}

	/// <summary>A print document that prints an <see cref="IPrintable"/>.</summary>
	public class RadPrintDocument : PrintDocument
	{
		private int m_Page;

		public IPrintable AssociatedObject { get; set; }

		/// <summary>Pages of the last run.</summary>
		public int PageCount { get; private set; }

		protected override void OnBeginPrint(PrintEventArgs e)
		{
			base.OnBeginPrint(e);
			m_Page = 0;
			PageCount = AssociatedObject != null ? AssociatedObject.BeginPrint(this, e) : 0;
		}

		protected override void OnPrintPage(PrintPageEventArgs e)
		{
			base.OnPrintPage(e);
			m_Page++;
			e.HasMorePages = AssociatedObject != null && AssociatedObject.PrintPage(m_Page, this, e);
		}

		protected override void OnEndPrint(PrintEventArgs e)
		{
			if (AssociatedObject != null) AssociatedObject.EndPrint(this, e);
			base.OnEndPrint(e);
		}
	}
}
