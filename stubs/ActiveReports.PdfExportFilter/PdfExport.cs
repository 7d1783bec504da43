// Stand-in for the ActiveReports 6 PDF export filter (not served): writes the pages that
// ActiveReport.Run() laid out (texts, images, lines; inches) as a PDF through PDFsharp.
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using ARDocument = DataDynamics.ActiveReports.Document.Document;
using DataDynamics.ActiveReports.Document;

namespace DataDynamics.ActiveReports.Export.Pdf
{
	/// <summary>Exports a report document to PDF.</summary>
	public class PdfExport : IDisposable
	{
		private const double PointsPerInch = 72.0;

		/// <summary>Writes <paramref name="document"/> as a PDF into <paramref name="stream"/>.</summary>
		public void Export(ARDocument document, Stream stream)
		{
			if (document == null) throw new ArgumentNullException(nameof(document));
			if (stream == null) throw new ArgumentNullException(nameof(stream));
			FontFiles.Install();
			using (PdfDocument pdf = new PdfDocument())
			{
				foreach (Page page in document.Pages)
				{
					PdfPage pdfPage = pdf.AddPage();
					pdfPage.Width = XUnit.FromInch(page.Width);
					pdfPage.Height = XUnit.FromInch(page.Height);
					using (XGraphics gfx = XGraphics.FromPdfPage(pdfPage))
					{
						foreach (PageItem item in page.Items)
							Draw(gfx, item);
					}
				}
				pdf.Save(stream, false);
			}
		}

		private static void Draw(XGraphics gfx, PageItem item)
		{
			XRect rect = new XRect(item.Bounds.X * PointsPerInch, item.Bounds.Y * PointsPerInch, item.Bounds.Width * PointsPerInch, item.Bounds.Height * PointsPerInch);
			switch (item.Kind)
			{
				case PageItemKind.Line:
					gfx.DrawLine(XPens.Black, rect.Left, rect.Top, rect.Right, rect.Bottom);
					break;
				case PageItemKind.Image:
					if (item.Image == null) break;
					using (MemoryStream png = new MemoryStream())
					{
						item.Image.Save(png, ImageFormat.Png);
						png.Position = 0;
						using (XImage image = XImage.FromStream(png))
							gfx.DrawImage(image, rect);
					}
					break;
				default:
					if (item.BackColor.A != 0)
						gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(item.BackColor.ToArgb())), rect);
					if (!string.IsNullOrEmpty(item.Text))
					{
						// Every text is set in Arial at the item's size, bold or regular.
						// ActiveReports uses each control's own font.
						XFont font = new XFont("Arial", item.FontSize, item.Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular);
						XBrush brush = new XSolidBrush(XColor.FromArgb(item.ForeColor.ToArgb()));
						double y = rect.Top;
						foreach (string line in item.Text.Replace("\r", string.Empty).Split('\n'))
						{
							gfx.DrawString(line, font, brush, new XRect(rect.Left, y, rect.Width, font.Height), XStringFormats.TopLeft);
							y += font.Height;
						}
					}
					break;
			}
		}

		public void Dispose()
		{
		}

		/// <summary>Gives PDFsharp the machine's TrueType fonts: the asked family when installed, else a sans font.</summary>
		private sealed class FontFiles : IFontResolver
		{
			private static readonly object s_Lock = new object();
			private static Dictionary<string, string> s_Files;

			public static void Install()
			{
				lock (s_Lock)
				{
					if (s_Files != null) return;
					s_Files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					foreach (string dir in new[] { Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "/usr/share/fonts", "/usr/local/share/fonts" })
					{
						if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir)) continue;
						foreach (string file in Directory.GetFiles(dir, "*.ttf", SearchOption.AllDirectories))
						{
							string name = Path.GetFileNameWithoutExtension(file);
							if (!s_Files.ContainsKey(name)) s_Files[name] = file;
						}
					}
					if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new FontFiles();
				}
			}

			public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
			{
				string[] suffixes = isBold ? new[] { "-Bold", "bd" } : new[] { string.Empty, "-Regular" };
				foreach (string candidate in new[] { familyName.Replace(" ", string.Empty), "DejaVuSans", "LiberationSans", "Arial" })
				{
					foreach (string suffix in suffixes)
						if (s_Files.ContainsKey(candidate + suffix)) return new FontResolverInfo(candidate + suffix);
					if (s_Files.ContainsKey(candidate)) return new FontResolverInfo(candidate, isBold, isItalic);
				}
				foreach (string any in s_Files.Keys) return new FontResolverInfo(any, isBold, isItalic);
				return null;
			}

			public byte[] GetFont(string faceName)
			{
				string file;
				return s_Files.TryGetValue(faceName, out file) ? File.ReadAllBytes(file) : null;
			}
		}
	}
}
