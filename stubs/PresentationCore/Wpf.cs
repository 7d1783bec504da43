// Run-time stand-in for the part of WPF's PresentationCore that PALIDIN's transaction report calls (fonts, pixel
// formats, bitmap sources made from GDI bitmaps), and the command type that the sample collector's Commands class
// holds. Mono ships no WPF; on .NET Framework the real assembly is used.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace System.Windows
{
	/// <summary>A font weight (100..900).</summary>
	public struct FontWeight : IEquatable<FontWeight>
	{
		private readonly int m_Weight;

		internal FontWeight(int weight) { m_Weight = weight; }

		public int ToOpenTypeWeight() { return m_Weight == 0 ? 400 : m_Weight; }

		public bool Equals(FontWeight other) { return ToOpenTypeWeight() == other.ToOpenTypeWeight(); }
		public override bool Equals(object obj) { return obj is FontWeight && Equals((FontWeight)obj); }
		public override int GetHashCode() { return ToOpenTypeWeight(); }
		public static bool operator ==(FontWeight a, FontWeight b) { return a.Equals(b); }
		public static bool operator !=(FontWeight a, FontWeight b) { return !a.Equals(b); }
		public override string ToString() { return ToOpenTypeWeight() >= 600 ? "Bold" : "Normal"; }
	}

	public static class FontWeights
	{
		public static FontWeight Normal { get { return new FontWeight(400); } }
		public static FontWeight Bold { get { return new FontWeight(700); } }
	}

	/// <summary>A font style: normal, oblique or italic.</summary>
	public struct FontStyle : IEquatable<FontStyle>
	{
		private readonly int m_Style;

		internal FontStyle(int style) { m_Style = style; }

		public bool Equals(FontStyle other) { return m_Style == other.m_Style; }
		public override bool Equals(object obj) { return obj is FontStyle && Equals((FontStyle)obj); }
		public override int GetHashCode() { return m_Style; }
		public static bool operator ==(FontStyle a, FontStyle b) { return a.Equals(b); }
		public static bool operator !=(FontStyle a, FontStyle b) { return !a.Equals(b); }
		public override string ToString() { return m_Style == 0 ? "Normal" : m_Style == 1 ? "Oblique" : "Italic"; }
	}

	public static class FontStyles
	{
		public static FontStyle Normal { get { return new FontStyle(0); } }
		public static FontStyle Oblique { get { return new FontStyle(1); } }
		public static FontStyle Italic { get { return new FontStyle(2); } }
	}
}

namespace System.Windows.Media
{
	/// <summary>A font family, by name.</summary>
	public class FontFamily
	{
		public FontFamily(string familyName) { Source = familyName; }

		public string Source { get; private set; }

		public override string ToString() { return Source; }
	}

	/// <summary>A pixel format.</summary>
	public struct PixelFormat
	{
		private readonly int m_Bits;
		private readonly string m_Name;

		internal PixelFormat(int bits, string name) { m_Bits = bits; m_Name = name; }

		public int BitsPerPixel { get { return m_Bits; } }

		public override string ToString() { return m_Name; }
	}

	public static class PixelFormats
	{
		public static PixelFormat Bgra32 { get { return new PixelFormat(32, "Bgra32"); } }
	}
}

namespace System.Windows.Media.Imaging
{
	/// <summary>Options of bitmap creation.</summary>
	public class BitmapSizeOptions
	{
		private BitmapSizeOptions() { }

		public static BitmapSizeOptions FromEmptyOptions() { return new BitmapSizeOptions(); }
	}

	/// <summary>A bitmap's pixels, Bgra32.</summary>
	public class BitmapSource
	{
		private readonly byte[] m_Pixels;

		internal BitmapSource(Bitmap bitmap)
		{
			PixelWidth = bitmap.Width;
			PixelHeight = bitmap.Height;
			m_Pixels = new byte[PixelWidth * PixelHeight * 4];
			using (Bitmap argb = bitmap.Clone(new Rectangle(0, 0, PixelWidth, PixelHeight), System.Drawing.Imaging.PixelFormat.Format32bppArgb))
			{
				BitmapData data = argb.LockBits(new Rectangle(0, 0, PixelWidth, PixelHeight), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				for (int y = 0; y < PixelHeight; y++)
				{
					Marshal.Copy(data.Scan0 + y * data.Stride, m_Pixels, y * PixelWidth * 4, PixelWidth * 4);
				}
				argb.UnlockBits(data);
			}
		}

		public int PixelWidth { get; private set; }
		public int PixelHeight { get; private set; }
		public PixelFormat Format { get { return PixelFormats.Bgra32; } }

		public virtual void CopyPixels(Array pixels, int stride, int offset)
		{
			int row = PixelWidth * 4;
			for (int y = 0; y < PixelHeight; y++)
			{
				Buffer.BlockCopy(m_Pixels, y * row, pixels, offset + y * stride, row);
			}
		}
	}
}

namespace System.Windows.Interop
{
	/// <summary>Bitmap sources made from Win32 (GDI+) handles.</summary>
	public static class Imaging
	{
		public static System.Windows.Media.Imaging.BitmapSource CreateBitmapSourceFromHBitmap(IntPtr bitmap, IntPtr palette, Int32Rect sourceRect, System.Windows.Media.Imaging.BitmapSizeOptions sizeOptions)
		{
			using (Bitmap image = Image.FromHbitmap(bitmap))
			{
				if (sourceRect.IsEmpty || (sourceRect.Width == image.Width && sourceRect.Height == image.Height))
				{
					return new System.Windows.Media.Imaging.BitmapSource(image);
				}
				using (Bitmap part = image.Clone(new Rectangle(sourceRect.X, sourceRect.Y, sourceRect.Width, sourceRect.Height), image.PixelFormat))
				{
					return new System.Windows.Media.Imaging.BitmapSource(part);
				}
			}
		}
	}
}

namespace System.Windows.Input
{
	/// <summary>
	/// The type alone: Mono needs it to lay out the sample collector's Commands class when code reflects over that
	/// program (Web API does so over every loaded assembly). Nothing runs the commands under Mono.
	/// </summary>
	public class RoutedUICommand
	{
	}
}
