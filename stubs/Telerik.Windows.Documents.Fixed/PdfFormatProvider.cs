// Stand-in for Telerik Document Processing's PDF format provider (Telerik.Windows.Documents.Fixed.dll): writes a
// RadFixedDocument as PDF through PDFsharp, optionally encrypted with a user password.
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Export;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.Windows.Documents.Fixed.Model.Editing.Flow;

namespace Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Export
{
	/// <summary>PDF/A levels.</summary>
	public enum PdfComplianceLevel { None = 0, PdfA1B = 1, PdfA2B = 2, PdfA3B = 3 }

	/// <summary>How a document is written.</summary>
	public class PdfExportSettings
	{
		public bool IsEncrypted { get; set; }
		public string UserPassword { get; set; }
		public string OwnerPassword { get; set; }
		public PdfComplianceLevel ComplianceLevel { get; set; }
	}
}

namespace Telerik.Windows.Documents.Fixed.FormatProviders.Pdf
{
	/// <summary>Writes fixed documents as PDF.</summary>
	public class PdfFormatProvider
	{
		private const double PointsPerDip = 72.0 / 96.0;

		public PdfExportSettings ExportSettings { get; set; } = new PdfExportSettings();

		public void Export(RadFixedDocument document, Stream output)
		{
			SystemFontResolver.Install();
			using (PdfDocument pdf = new PdfDocument())
			{
				foreach (RadFixedPage page in document.Pages)
				{
					PdfPage pdfPage = pdf.AddPage();
					pdfPage.Width = XUnit.FromPoint(page.Size.Width * PointsPerDip);
					pdfPage.Height = XUnit.FromPoint(page.Size.Height * PointsPerDip);
					using (XGraphics gfx = XGraphics.FromPdfPage(pdfPage))
					{
						foreach (PositionedElement element in page.Content) Draw(gfx, element);
					}
				}
				if (ExportSettings != null && ExportSettings.IsEncrypted)
				{
					pdf.SecuritySettings.UserPassword = ExportSettings.UserPassword;
					pdf.SecuritySettings.OwnerPassword = string.IsNullOrEmpty(ExportSettings.OwnerPassword) ? ExportSettings.UserPassword : ExportSettings.OwnerPassword;
				}
				pdf.Save(output, false);
			}
		}

		private static XRect Rect(PositionedElement e)
		{
			return new XRect(e.Position.X * PointsPerDip, e.Position.Y * PointsPerDip, e.Size.Width * PointsPerDip, e.Size.Height * PointsPerDip);
		}

		private static XColor Color(Model.ColorSpaces.ColorBase color)
		{
			System.Drawing.Color c = color.ToColor();
			return XColor.FromArgb(c.A, c.R, c.G, c.B);
		}

		private static void Draw(XGraphics gfx, PositionedElement element)
		{
			XRect rect = Rect(element);
			ImageElement image = element as ImageElement;
			if (image != null)
			{
				using (MemoryStream stream = new MemoryStream(image.Source.Data))
				using (XImage ximage = XImage.FromStream(stream))
				{
					gfx.DrawImage(ximage, rect);
				}
				return;
			}
			BlockElement block = (BlockElement)element;
			if (block.Block.BackgroundColor != null && block.Block.BackgroundColor.ToColor().A > 0)
			{
				gfx.DrawRectangle(new XSolidBrush(Color(block.Block.BackgroundColor)), rect);
			}
			string text = block.Block.Text;
			if (string.IsNullOrEmpty(text)) return;
			var props = block.Block.TextProperties;
			XFontStyleEx style = (props.IsBold ? XFontStyleEx.Bold : XFontStyleEx.Regular) | (props.IsItalic ? XFontStyleEx.Italic : XFontStyleEx.Regular);
			XFont font = new XFont(props.FontFamily, props.FontSize * PointsPerDip, style);
			XStringFormat format = block.Block.HorizontalAlignment == HorizontalAlignment.Center ? XStringFormats.TopCenter
				: block.Block.HorizontalAlignment == HorizontalAlignment.Right ? XStringFormats.TopRight : XStringFormats.TopLeft;
			gfx.DrawString(text, font, new XSolidBrush(Color(block.Block.GraphicProperties.FillColor)), rect, format);
		}
	}

	/// <summary>Finds TrueType fonts among the system's fonts for PDFsharp: the asked family when installed, else a sans font.</summary>
	internal sealed class SystemFontResolver : IFontResolver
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
				if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new SystemFontResolver();
			}
		}

		public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
		{
			string family = familyName.Replace(" ", string.Empty);
			string[] suffixes = isBold && isItalic ? new[] { "-BoldOblique", "-BoldItalic", "bi", "z" }
				: isBold ? new[] { "-Bold", "bd", "b" } : isItalic ? new[] { "-Oblique", "-Italic", "i" } : new[] { string.Empty, "-Regular" };
			foreach (string candidate in new[] { family, "DejaVuSans", "LiberationSans", "Arial" })
			{
				foreach (string suffix in suffixes)
				{
					if (s_Files.ContainsKey(candidate + suffix)) return new FontResolverInfo(candidate + suffix);
				}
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
