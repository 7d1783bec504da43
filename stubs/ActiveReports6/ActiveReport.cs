// Stand-in for DataDynamics ActiveReports 6 (not served): the members Reveal ID's DocumentReport calls.
// A report is a list of sections loaded from an XML layout (.rpx, see LoadLayout); Run() places them on
// letter-size pages (the detail section once per row of the data source) into a Document that the PDF
// export (stubs/ActiveReports.PdfExportFilter) writes. Units are inches, as in the report code.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DataDynamics.ActiveReports.Document;

namespace DataDynamics.ActiveReports
{
	/// <summary>A report: sections from a layout, a data source, and the document that Run() lays out.</summary>
	public class ActiveReport : IDisposable
	{
		private readonly SectionCollection _sections = new SectionCollection();

		public float PrintWidth { get; set; } = 7.5f;
		public float PageWidth { get; set; } = 8.5f;
		public float PageHeight { get; set; } = 11f;
		public float Margin { get; set; } = 0.5f;
		public object DataSource { get; set; }
		public string DataMember { get; set; }
		public SectionCollection Sections { get { return _sections; } }
		public Document.Document Document { get; private set; } = new Document.Document();

		/// <summary>Loads the layout embedded in the assembly of <paramref name="type"/> under <paramref name="resourceName"/>.</summary>
		public void LoadLayout(Type type, string resourceName)
		{
			using (Stream stream = type.Assembly.GetManifestResourceStream(resourceName))
			{
				if (stream == null)
					throw new ReportException("Layout resource not found: " + resourceName);
				LoadLayout(stream);
			}
		}

		/// <summary>Loads a layout: &lt;ActiveReportsLayout PrintWidth=""&gt;&lt;Section Type="" Name="" Height=""&gt;&lt;Label|TextBox|Picture|Line .../&gt;</summary>
		public void LoadLayout(Stream stream)
		{
			XElement root = XDocument.Load(stream).Root;
			_sections.Clear();
			PrintWidth = Attr(root, "PrintWidth", PrintWidth);
			foreach (XElement xs in root.Elements("Section"))
			{
				Section section = Section.Create((string)xs.Attribute("Type"));
				section.Name = (string)xs.Attribute("Name") ?? (string)xs.Attribute("Type");
				section.Height = Attr(xs, "Height", 0f);
				foreach (XElement xc in xs.Elements())
				{
					ARControl control = ARControl.Create(xc.Name.LocalName);
					control.Name = (string)xc.Attribute("Name");
					control.Left = Attr(xc, "Left", 0f);
					control.Top = Attr(xc, "Top", 0f);
					control.Width = Attr(xc, "Width", 0f);
					control.Height = Attr(xc, "Height", 0f);
					control.FontSize = Attr(xc, "FontSize", 9f);
					control.Bold = (bool?)xc.Attribute("Bold") ?? false;
					control.Text = (string)xc.Attribute("Text");
					control.DataField = (string)xc.Attribute("DataField");
					if (xc.Attribute("BackColor") != null) control.BackColor = ColorTranslator.FromHtml((string)xc.Attribute("BackColor"));
					if (xc.Attribute("ForeColor") != null) control.ForeColor = ColorTranslator.FromHtml((string)xc.Attribute("ForeColor"));
					section.Controls.Add(control);
				}
				_sections.Add(section);
			}
		}

		private static float Attr(XElement e, string name, float fallback)
		{
			XAttribute a = e.Attribute(name);
			return a == null ? fallback : float.Parse(a.Value, CultureInfo.InvariantCulture);
		}

		/// <summary>Lays the sections out on pages into <see cref="Document"/>.</summary>
		public void Run(bool generateSync)
		{
			Document = new Document.Document();
			DataTable rows = ResolveTable();
			Section pageHeader = _sections.FirstOrDefault(s => s is PageHeader);
			Section pageFooter = _sections.FirstOrDefault(s => s is PageFooter);
			float bottom = PageHeight - Margin - (pageFooter != null ? pageFooter.Height : 0f);
			Page page = null;
			float y = 0;

			Action newPage = () =>
			{
				page = new Page(PageWidth, PageHeight);
				Document.Pages.Add(page);
				y = Margin;
				if (pageHeader != null) { Place(page, pageHeader, y, null); y += pageHeader.Height; }
			};
			newPage();

			foreach (Section section in _sections.Where(s => !(s is PageHeader) && !(s is PageFooter)))
			{
				// Group headers and footers are placed once, in list order, with no grouping by
				// field. ActiveReports repeats a group section each time its grouping value
				// changes.
				IEnumerable<DataRow> data = section is Detail ? (rows != null ? rows.Rows.Cast<DataRow>() : Enumerable.Empty<DataRow>()) : new DataRow[] { null };
				foreach (DataRow row in data)
				{
					if (!section.Visible)
						continue;
					if (y + section.Height > bottom && y > Margin + (pageHeader != null ? pageHeader.Height : 0f))
						newPage();
					// A section always keeps its layout height, whatever length its text has.
					// ActiveReports grows a section whose controls are allowed to grow.
					Place(page, section, y, row);
					y += section.Height;
				}
			}

			for (int i = 0; i < Document.Pages.Count; i++)
			{
				if (pageFooter != null)
					Place(Document.Pages[i], pageFooter, PageHeight - Margin - pageFooter.Height, null, i + 1, Document.Pages.Count);
			}
		}

		private DataTable ResolveTable()
		{
			if (DataSource is DataSet set)
				return string.IsNullOrEmpty(DataMember) ? set.Tables.Cast<DataTable>().FirstOrDefault() : set.Tables[DataMember];
			return DataSource as DataTable;
		}

		private void Place(Page page, Section section, float top, DataRow row, int pageNumber = 0, int pageCount = 0)
		{
			foreach (ARControl control in section.Controls)
			{
				if (!control.Visible)
					continue;
				string text = control.Text;
				if (!string.IsNullOrEmpty(control.DataField))
				{
					if (control.DataField == "=PageNumber") text = pageNumber.ToString(CultureInfo.CurrentCulture);
					else if (control.DataField == "=PageCount") text = pageCount.ToString(CultureInfo.CurrentCulture);
					else if (row != null && row.Table.Columns.Contains(control.DataField)) text = Convert.ToString(row[control.DataField], CultureInfo.CurrentCulture);
				}
				page.Items.Add(new PageItem
				{
					Kind = control is Line ? PageItemKind.Line : control is Picture ? PageItemKind.Image : PageItemKind.Text,
					Bounds = new RectangleF(Margin + control.Left, top + control.Top, control.Width, control.Height),
					Text = text,
					Image = (control as Picture)?.Image,
					FontSize = control.FontSize,
					Bold = control.Bold,
					BackColor = control.BackColor,
					ForeColor = control.ForeColor
				});
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}

	/// <summary>A fault of the report engine (layout missing or malformed).</summary>
	public class ReportException : Exception
	{
		public ReportException(string message) : base(message) { }
	}

	/// <summary>The sections of a report, by index or name.</summary>
	public class SectionCollection : List<Section>
	{
		public Section this[string name]
		{
			get { return this.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)); }
		}
	}

	/// <summary>A band of the report.</summary>
	public abstract class Section
	{
		public string Name { get; set; }
		public float Height { get; set; }
		public bool Visible { get; set; } = true;
		public ControlCollection Controls { get; } = new ControlCollection();

		internal static Section Create(string type)
		{
			switch (type)
			{
				case "ReportHeader": return new ReportHeader();
				case "PageHeader": return new PageHeader();
				case "GroupHeader": return new GroupHeader();
				case "Detail": return new Detail();
				case "GroupFooter": return new GroupFooter();
				case "PageFooter": return new PageFooter();
				case "ReportFooter": return new ReportFooter();
				default: throw new ReportException("Unknown section type: " + type);
			}
		}
	}

	public class ReportHeader : Section { }
	public class PageHeader : Section { }
	public class GroupHeader : Section { }
	public class Detail : Section { }
	public class GroupFooter : Section { }
	public class PageFooter : Section { }
	public class ReportFooter : Section { }

	/// <summary>The controls of a section, by index.</summary>
	public class ControlCollection : List<ARControl> { }

	/// <summary>A control placed on a section (inches from the section's top left).</summary>
	public abstract class ARControl
	{
		public string Name { get; set; }
		public float Left { get; set; }
		public float Top { get; set; }
		public float Width { get; set; }
		public float Height { get; set; }
		public bool Visible { get; set; } = true;
		public string Text { get; set; }
		public string DataField { get; set; }
		public float FontSize { get; set; } = 9f;
		public bool Bold { get; set; }
		public Color BackColor { get; set; } = Color.Transparent;
		public Color ForeColor { get; set; } = Color.Black;

		public PointF Location
		{
			get { return new PointF(Left, Top); }
			set { Left = value.X; Top = value.Y; }
		}

		internal static ARControl Create(string kind)
		{
			switch (kind)
			{
				case "Label": return new Label();
				case "TextBox": return new TextBox();
				case "Picture": return new Picture();
				case "Line": return new Line();
				default: throw new ReportException("Unknown control type: " + kind);
			}
		}
	}

	public class Label : ARControl { }
	public class TextBox : ARControl { }
	public class Picture : ARControl
	{
		public Image Image { get; set; }
	}
	/// <summary>A line from (Left, Top) to (Left + Width, Top + Height).</summary>
	public class Line : ARControl { }
}

namespace DataDynamics.ActiveReports.Document
{
	/// <summary>The laid-out pages of a report run.</summary>
	public class Document
	{
		public List<Page> Pages { get; } = new List<Page>();
	}

	/// <summary>One page: its size and the items placed on it (inches).</summary>
	public class Page
	{
		public Page(float width, float height) { Width = width; Height = height; }
		public float Width { get; }
		public float Height { get; }
		public List<PageItem> Items { get; } = new List<PageItem>();
	}

	public enum PageItemKind { Text, Image, Line }

	/// <summary>A text, image or line placed on a page.</summary>
	public class PageItem
	{
		public PageItemKind Kind { get; set; }
		public RectangleF Bounds { get; set; }
		public string Text { get; set; }
		public Image Image { get; set; }
		public float FontSize { get; set; }
		public bool Bold { get; set; }
		public Color BackColor { get; set; }
		public Color ForeColor { get; set; }
	}
}
