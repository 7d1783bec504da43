using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using CaldaVel.Common.Imaging;

namespace CaldaVel.Tests.Imaging
{
	/// <summary>
	/// Bitmaps made by the imaging tests, and pixel access to them.
	/// </summary>
	internal static class ImagingTestImages
	{
		/// <summary>
		/// 8-bit indexed bitmap with a grey ramp palette, so each stored byte is its own grey
		/// level; resolution is set to 100 dpi.
		/// </summary>
		public static Bitmap Gray(int width, int height, Func<int, int, byte> value)
		{
			Bitmap bmp = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
			ColorPalette palette = bmp.Palette;
			for (int i = 0; i < 256; i++)
				palette.Entries[i] = Color.FromArgb(i, i, i);
			bmp.Palette = palette;

			BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, bmp.PixelFormat);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
					Marshal.WriteByte(data.Scan0, y * data.Stride + x, value(x, y));
			bmp.UnlockBits(data);
			bmp.SetResolution(100, 100);
			return bmp;
		}

		/// <summary>
		/// 24-bit bitmap; each pixel is stored as B, G, R, in that byte order.
		/// </summary>
		public static Bitmap Color24(int width, int height, Func<int, int, Color> value)
		{
			Bitmap bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
			BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, bmp.PixelFormat);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Color c = value(x, y);
					Marshal.WriteByte(data.Scan0, y * data.Stride + 3 * x, c.B);
					Marshal.WriteByte(data.Scan0, y * data.Stride + 3 * x + 1, c.G);
					Marshal.WriteByte(data.Scan0, y * data.Stride + 3 * x + 2, c.R);
				}
			bmp.UnlockBits(data);
			bmp.SetResolution(100, 100);
			return bmp;
		}

		/// <summary>
		/// The temporary Bitmap is disposed once the FastBitmap has been built from it.
		/// </summary>
		public static FastBitmap FastGray(int width, int height, Func<int, int, byte> value)
		{
			using (Bitmap bmp = Gray(width, height, value))
				return new FastBitmap(bmp);
		}

		/// <summary>
		/// channel is the byte offset within the pixel, so on 24-bit images 0 is blue and 2 is red.
		/// </summary>
		public static byte At(FastBitmap bmp, int x, int y, int channel = 0)
		{
			return Marshal.ReadByte(bmp[x, y], channel);
		}

		public static byte At(Bitmap bmp, int x, int y, int channel = 0)
		{
			// Locked in the image's own pixel format so bytes are read as stored.
			BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, bmp.PixelFormat);
			try
			{
				return Marshal.ReadByte(FastBitmap.GetPointer(data, x, y), channel);
			}
			finally
			{
				bmp.UnlockBits(data);
			}
		}

		/// <summary>
		/// A bright document (with a darker band) rotated by an angle about its centre, on a dark background, both with some noise
		/// </summary>
		public static Bitmap Document(Size canvas, Size document, double angleDegrees, byte background, byte paper)
		{
			double a = angleDegrees * Math.PI / 180, cos = Math.Cos(a), sin = Math.Sin(a);
			double cx = canvas.Width / 2.0, cy = canvas.Height / 2.0;
			return Gray(canvas.Width, canvas.Height, (x, y) =>
			{
				double dx = x - cx, dy = y - cy;
				// (u, v) are the pixel's coordinates in the document's own frame, turned by the
				// angle about the canvas centre.
				double u = dx * cos + dy * sin, v = -dx * sin + dy * cos;
				// Noise is a fixed 0 to 22 taken from position, so images repeat exactly; the byte
				// casts below wrap if background or paper plus 22 passes 255.
				int noise = (x * 7919 + y * 104729) % 23;
				if (Math.Abs(u) > document.Width / 2.0 || Math.Abs(v) > document.Height / 2.0)
					return (byte)(background + noise);
				// The part with v below minus a quarter of the height is the band, 45 darker than
				// the paper.
				return (byte)((v < -document.Height / 4.0 ? paper - 45 : paper) + noise);
			});
		}
	}
}
