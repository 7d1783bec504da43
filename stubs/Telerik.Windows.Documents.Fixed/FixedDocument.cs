// Stand-in for Telerik Document Processing (RadPdfProcessing, Telerik.Windows.Documents.Fixed.dll), which no registry
// serves: the fixed document model that PALIDIN's transaction report builds (pages, positioned text blocks and images)
// and a PDF format provider that writes it through PDFsharp. Units are device independent pixels (1/96 inch).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Documents.Fixed.Model.ColorSpaces;
using Telerik.Windows.Documents.Fixed.Model.Editing;
using Telerik.Windows.Documents.Fixed.Model.Editing.Flow;
using Telerik.Windows.Documents.Fixed.Model.Resources;
using ImageSource = Telerik.Windows.Documents.Fixed.Model.Resources.ImageSource;

namespace Telerik.Windows.Documents.Fixed.Model.ColorSpaces
{
	/// <summary>A colour.</summary>
	public abstract class ColorBase
	{
		public abstract System.Drawing.Color ToColor();
	}

	/// <summary>An RGB colour with alpha.</summary>
	public class RgbColor : ColorBase
	{
		public RgbColor() : this(255, 0, 0, 0) { }
		public RgbColor(byte r, byte g, byte b) : this(255, r, g, b) { }
		public RgbColor(byte a, byte r, byte g, byte b) { A = a; R = r; G = g; B = b; }

		public byte A { get; private set; }
		public byte R { get; private set; }
		public byte G { get; private set; }
		public byte B { get; private set; }

		public override System.Drawing.Color ToColor() { return System.Drawing.Color.FromArgb(A, R, G, B); }
	}

	/// <summary>Named colours.</summary>
	public static class RgbColors
	{
		public static RgbColor Black { get { return new RgbColor(0, 0, 0); } }
		public static RgbColor White { get { return new RgbColor(255, 255, 255); } }
		public static RgbColor Transparent { get { return new RgbColor(0, 255, 255, 255); } }
	}
}

namespace Telerik.Windows.Documents.Fixed.Model.Resources
{
	/// <summary>How strongly an image is compressed.</summary>
	public enum ImageQuality { Low = 0, Medium = 1, High = 2 }

	/// <summary>An image resource: the bitmap's pixels, encoded as JPEG.</summary>
	public class ImageSource
	{
		public ImageSource(BitmapSource bitmapSource, ImageQuality imageQuality)
		{
			Width = bitmapSource.PixelWidth;
			Height = bitmapSource.PixelHeight;
			int bytesPerPixel = (bitmapSource.Format.BitsPerPixel + 7) / 8;
			if (bytesPerPixel != 4 && bytesPerPixel != 3)
			{
				throw new NotSupportedException("Pixel format " + bitmapSource.Format + " is not supported.");
			}
			int stride = Width * bytesPerPixel;
			byte[] pixels = new byte[stride * Height];
			bitmapSource.CopyPixels(pixels, stride, 0);
			using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(Width, Height, bytesPerPixel == 4 ? System.Drawing.Imaging.PixelFormat.Format32bppRgb : System.Drawing.Imaging.PixelFormat.Format24bppRgb))
			{
				System.Drawing.Imaging.BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, Width, Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, bitmap.PixelFormat);
				for (int y = 0; y < Height; y++)
				{
					System.Runtime.InteropServices.Marshal.Copy(pixels, y * stride, data.Scan0 + y * data.Stride, stride);
				}
				bitmap.UnlockBits(data);
				System.Drawing.Imaging.ImageCodecInfo jpeg = Array.Find(System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders(), c => c.MimeType == "image/jpeg");
				using (System.Drawing.Imaging.EncoderParameters parameters = new System.Drawing.Imaging.EncoderParameters(1))
				using (MemoryStream stream = new MemoryStream())
				{
					parameters.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality,
						imageQuality == ImageQuality.Low ? 60L : imageQuality == ImageQuality.Medium ? 80L : 95L);
					bitmap.Save(stream, jpeg, parameters);
					Data = stream.ToArray();
				}
			}
		}

		public int Width { get; private set; }
		public int Height { get; private set; }

		/// <summary>The JPEG bytes.</summary>
		public byte[] Data { get; private set; }
	}
}

namespace Telerik.Windows.Documents.Fixed.Model
{
	/// <summary>Something placed on a page at a position.</summary>
	public abstract class PositionedElement
	{
		public Point Position { get; internal set; }
		public Size Size { get; internal set; }
	}

	/// <summary>An image placed on a page.</summary>
	public class ImageElement : PositionedElement
	{
		public ImageSource Source { get; internal set; }
	}

	/// <summary>A text block placed on a page.</summary>
	public class BlockElement : PositionedElement
	{
		public Block Block { get; internal set; }
	}

	/// <summary>A page: its size and what is placed on it, in drawing order.</summary>
	public class RadFixedPage
	{
		/// <summary>The page size (Letter by default).</summary>
		public Size Size { get; set; } = new Size(816, 1056);

		public List<PositionedElement> Content { get; } = new List<PositionedElement>();
	}

	/// <summary>The pages of a document.</summary>
	public class PageCollection : Collection<RadFixedPage>
	{
		public RadFixedPage AddPage()
		{
			RadFixedPage page = new RadFixedPage();
			Add(page);
			return page;
		}
	}

	/// <summary>A document of fixed pages.</summary>
	public class RadFixedDocument
	{
		public PageCollection Pages { get; } = new PageCollection();
	}
}

namespace Telerik.Windows.Documents.Fixed.Model.Editing.Flow
{
	/// <summary>Horizontal alignment of a block's text.</summary>
	public enum HorizontalAlignment { Left = 0, Center = 1, Right = 2 }
}

namespace Telerik.Windows.Documents.Fixed.Model.Editing
{
	/// <summary>The position at which an editor draws next.</summary>
	public class SimplePosition
	{
		public double X { get; private set; }
		public double Y { get; private set; }

		/// <summary>Moves the position to the given offsets from the page's top left corner.</summary>
		public void Translate(double offsetX, double offsetY)
		{
			X = offsetX;
			Y = offsetY;
		}
	}

	/// <summary>Colours used to fill text and shapes.</summary>
	public class GraphicProperties
	{
		public ColorBase FillColor { get; set; } = RgbColors.Black;
	}

	/// <summary>Font of a block's text.</summary>
	public class TextProperties
	{
		public double FontSize { get; set; } = 12;
		public string FontFamily { get; private set; } = "Arial";
		public bool IsBold { get; private set; }
		public bool IsItalic { get; private set; }

		/// <summary>Chooses the font; always succeeds (the writer falls back when the family is not installed).</summary>
		public bool TrySetFont(FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight)
		{
			FontFamily = fontFamily.Source;
			IsItalic = fontStyle == FontStyles.Italic || fontStyle == FontStyles.Oblique;
			IsBold = fontWeight.ToOpenTypeWeight() >= 600;
			return true;
		}
	}

	/// <summary>A block of text with a background.</summary>
	public class Block
	{
		private readonly System.Text.StringBuilder m_Text = new System.Text.StringBuilder();

		public GraphicProperties GraphicProperties { get; } = new GraphicProperties();
		public TextProperties TextProperties { get; } = new TextProperties();
		public HorizontalAlignment HorizontalAlignment { get; set; }
		public ColorBase BackgroundColor { get; set; }

		public string Text { get { return m_Text.ToString(); } }

		public void InsertText(string text) { m_Text.Append(text); }
	}

	/// <summary>Draws blocks and images on a page at its position.</summary>
	public class FixedContentEditor
	{
		private readonly RadFixedPage m_Page;

		public FixedContentEditor(RadFixedPage page) { m_Page = page; }

		public SimplePosition Position { get; } = new SimplePosition();

		public void DrawImage(ImageSource source, Size size)
		{
			m_Page.Content.Add(new ImageElement { Source = source, Size = size, Position = new Point(Position.X, Position.Y) });
		}

		public void DrawBlock(Block block, Size size)
		{
			m_Page.Content.Add(new BlockElement { Block = block, Size = size, Position = new Point(Position.X, Position.Y) });
		}
	}
}
