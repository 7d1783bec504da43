using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging
{
	/// <summary>
	/// Construction and copying of the unmanaged pixel buffer of a <see cref="FastBitmap"/>.
	/// The buffer is allocated with Intel IPP (rows aligned by ippiMalloc) and released by <c>ippiFree</c>.
	/// </summary>
	public sealed partial class FastBitmap
	{
		#region Constructors

		/// <summary>
		/// Creates a blank bitmap (all bytes zero) of the given size and pixel format
		/// </summary>
		public FastBitmap(int width, int height, PixelFormat pixelFormat) : this()
		{
			if (width <= 0 || height <= 0)
			{
				throw new CaldaVelException("Invalid FastBitmap size ({0},{1})", width, height);
			}

			int rowBytes = PixelsToBytes(width, pixelFormat);
			int stride = 0;
			// The buffer is allocated as single-byte pixels that are rowBytes wide, so every pixel
			// format fits. The returned stride may be larger than rowBytes.
			IntPtr scan0 = Ipp.ippiMalloc_8u_C1(rowBytes, height, ref stride);
			if (scan0 == IntPtr.Zero)
			{
				throw new CaldaVelException("Cannot allocate a FastBitmap of size ({0},{1})", width, height);
			}

			unsafe
			{
				byte* p = (byte*)scan0.ToPointer();
				// This zeroes stride * height bytes, row padding included. The count is a long so
				// it cannot overflow int.
				for (long i = 0, n = (long)stride * height; i < n; i++)
				{
					p[i] = 0;
				}
			}

			m_BitmapData = new BitmapData();
			m_BitmapData.Width = width;
			m_BitmapData.Height = height;
			m_BitmapData.PixelFormat = pixelFormat;
			m_BitmapData.Stride = stride;
			m_BitmapData.Scan0 = scan0;
		}

		/// <summary>
		/// Creates a copy of the pixels (and resolution) of a bitmap
		/// </summary>
		public FastBitmap(Bitmap bitmap) : this(bitmap.Width, bitmap.Height, bitmap.PixelFormat)
		{
			this.CropFrom(bitmap, new Rectangle(Point.Empty, bitmap.Size));
			this.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
		}

		/// <summary>
		/// Creates a copy of another fast bitmap
		/// </summary>
		public FastBitmap(FastBitmap bitmap) : this(bitmap, new Rectangle(Point.Empty, bitmap.Size))
		{
		}

		/// <summary>
		/// Creates a copy of a region of another fast bitmap
		/// </summary>
		public FastBitmap(FastBitmap bitmap, Rectangle rect) : this(rect.Width, rect.Height, bitmap.PixelFormat)
		{
			this.CropFrom(bitmap, rect);
			this.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
		}

		/// <summary>
		/// Creates a copy of pixels held in memory that this bitmap does not own (e.g. a locked bitmap or a driver buffer)
		/// </summary>
		public FastBitmap(int width, int height, PixelFormat pixelFormat, int stride, IntPtr scan0) : this(width, height, pixelFormat)
		{
			BitmapData source = new BitmapData();
			source.Width = width;
			source.Height = height;
			source.PixelFormat = pixelFormat;
			source.Stride = stride;
			source.Scan0 = scan0;

			CopyBitmapData(source, new Rectangle(0, 0, width, height), m_BitmapData, Point.Empty, true);
		}

		#endregion

		#region Copying

		/// <summary>
		/// Copies a rectangle of pixels from one bitmap data to another, converting between 8-bit grey, 24-bit and 32-bit colour
		/// (colour to grey by luminance 0.299 R + 0.587 G + 0.114 B, opaque alpha)
		/// </summary>
		/// <param name="source">Source pixels</param>
		/// <param name="sourceRect">Region of the source to copy (the whole source when empty)</param>
		/// <param name="dest">Destination pixels</param>
		/// <param name="destOffset">Where the region lands in the destination</param>
		/// <param name="clip">Clip the region to both bitmaps (otherwise a region that does not fit throws)</param>
		public static unsafe void CopyBitmapData(BitmapData source, Rectangle sourceRect, BitmapData dest, Point destOffset, bool clip)
		{
			if (source == null || dest == null)
			{
				throw new CaldaVelException("Cannot copy bitmap data from or to a null bitmap");
			}
			// Rectangle.IsEmpty is true only when position and size are all zero. A zero-size
			// region at any other position is not widened to the whole source; it just copies
			// nothing.
			if (sourceRect.IsEmpty)
			{
				sourceRect = new Rectangle(0, 0, source.Width, source.Height);
			}

			if (clip)
			{
				Rectangle src = Rectangle.Intersect(sourceRect, new Rectangle(0, 0, source.Width, source.Height));
				// The source region is first cut to the source bounds, and the destination offset
				// moves by the same amount. For example, a region at X = -3 moves the offset right
				// by 3, so the pixels that remain still land where they would have without
				// clipping.
				destOffset.X += src.X - sourceRect.X;
				destOffset.Y += src.Y - sourceRect.Y;
				Rectangle dst = Rectangle.Intersect(new Rectangle(destOffset, src.Size), new Rectangle(0, 0, dest.Width, dest.Height));
				// The same shift is applied the other way: whatever the destination clip cuts off
				// at the left or top is also skipped in the source.
				src.X += dst.X - destOffset.X;
				src.Y += dst.Y - destOffset.Y;
				src.Size = dst.Size;
				sourceRect = src;
				destOffset = dst.Location;
			}
			else if (sourceRect.X < 0 || sourceRect.Y < 0 || sourceRect.Right > source.Width || sourceRect.Bottom > source.Height
				|| destOffset.X < 0 || destOffset.Y < 0 || destOffset.X + sourceRect.Width > dest.Width || destOffset.Y + sourceRect.Height > dest.Height)
			{
				throw new CaldaVelException("Region {0} does not fit when copying bitmap data", sourceRect);
			}

			// Clipping can leave an empty region, for example when there is no overlap. Nothing is
			// copied in that case, and it is not an error.
			if (sourceRect.Width <= 0 || sourceRect.Height <= 0)
			{
				return;
			}

			if (source.PixelFormat != dest.PixelFormat)
			{
				ConvertBitmapData(source, sourceRect, dest, destOffset);
				return;
			}

			int bits = Image.GetPixelFormatSize(source.PixelFormat);
			// Rows are copied whole bytes at a time, so sub-byte formats need byte-aligned X
			// positions. At 1 bit per pixel, X = 3 starts 3 bits into a byte and is rejected.
			if (bits < 8 && ((sourceRect.X * bits) % 8 != 0 || (destOffset.X * bits) % 8 != 0))
			{
				throw new CaldaVelException("Cannot copy {0} bitmap data from or to a position that is not byte aligned", source.PixelFormat);
			}

			int rowBytes = PixelsToBytes(sourceRect.Width, source.PixelFormat);
			// Y times Stride is computed in long so that tall images with wide strides do not
			// overflow int.
			byte* s = (byte*)source.Scan0.ToPointer() + (long)sourceRect.Y * source.Stride + PixelsToBytes(sourceRect.X, source.PixelFormat);
			byte* d = (byte*)dest.Scan0.ToPointer() + (long)destOffset.Y * dest.Stride + PixelsToBytes(destOffset.X, dest.PixelFormat);
			for (int y = 0; y < sourceRect.Height; y++)
			{
				Buffer.MemoryCopy(s, d, rowBytes, rowBytes);
				s += source.Stride;
				d += dest.Stride;
			}
		}

		private static unsafe void ConvertBitmapData(BitmapData source, Rectangle sourceRect, BitmapData dest, Point destOffset)
		{
			int sourceBytes = ConvertiblePixelBytes(source.PixelFormat), destBytes = ConvertiblePixelBytes(dest.PixelFormat);
			// Zero marks a format this conversion cannot handle.
			if (sourceBytes == 0 || destBytes == 0)
			{
				throw new CaldaVelException("Cannot copy bitmap data of pixel format {0} to pixel format {1}", source.PixelFormat, dest.PixelFormat);
			}

			for (int y = 0; y < sourceRect.Height; y++)
			{
				byte* s = (byte*)source.Scan0.ToPointer() + (long)(sourceRect.Y + y) * source.Stride + sourceRect.X * sourceBytes;
				byte* d = (byte*)dest.Scan0.ToPointer() + (long)(destOffset.Y + y) * dest.Stride + destOffset.X * destBytes;
				for (int x = 0; x < sourceRect.Width; x++, s += sourceBytes, d += destBytes)
				{
					if (destBytes == 1)
					{
						// Colour pixels are stored B, G, R in memory, so s[2] is red. Adding 500
						// rounds to nearest: white gives (1000 * 255 + 500) / 1000 = 255. Only
						// colour sources reach here, because grey to grey has the same format and
						// takes the plain copy.
						d[0] = (byte)((299 * s[2] + 587 * s[1] + 114 * s[0] + 500) / 1000);
						continue;
					}
					d[0] = s[0];
					// A grey source is repeated into all three colour channels.
					d[1] = sourceBytes == 1 ? s[0] : s[1];
					d[2] = sourceBytes == 1 ? s[0] : s[2];
					if (destBytes == 4)
					{
						// A source without alpha becomes fully opaque.
						d[3] = sourceBytes == 4 ? s[3] : (byte)255;
					}
				}
			}
		}

		private static int ConvertiblePixelBytes(PixelFormat pixelFormat)
		{
			switch (pixelFormat)
			{
				case PixelFormat.Format8bppIndexed:
					return 1;
				case PixelFormat.Format24bppRgb:
					return 3;
				case PixelFormat.Format32bppRgb:
				case PixelFormat.Format32bppArgb:
					return 4;
				default:
					return 0;
			}
		}

		private static unsafe void ippiFree(void* data)
		{
			Ipp.ippiFree((IntPtr)data);
		}

		#endregion
	}

	/// <summary>
	/// A native GDI+ bitmap object holding a copy of a <see cref="FastBitmap"/>, for native code that takes a <c>Gdiplus::Bitmap*</c>
	/// </summary>
	public sealed partial class GdipBitmap
	{
		[DllImport("gdiplus.dll")]
		private static extern GDIPlusImport.Status GdipDisposeImage(IntPtr image);

		/// <summary>
		/// Creates a native GDI+ bitmap with the pixels and resolution of a fast bitmap
		/// </summary>
		public unsafe GdipBitmap(FastBitmap bitmap)
		{
			if (bitmap == null)
			{
				throw new ArgumentNullException("bitmap");
			}

			IntPtr image;
			// A zero stride with a null scan0 makes GDI+ allocate and own the pixel memory.
			GDIPlusImport.Status status = GDIPlusImport.GdipCreateBitmapFromScan0(bitmap.Width, bitmap.Height, 0, bitmap.PixelFormat, IntPtr.Zero, out image);
			if (status != GDIPlusImport.Status.Ok)
			{
				throw new CaldaVelException("GdipCreateBitmapFromScan0 failed, error = {0}", status);
			}

			Rectangle rect = new Rectangle(Point.Empty, bitmap.Size);
			BitmapData bits = new BitmapData();
			status = GDIPlusImport.GdipBitmapLockBits(image, ref rect, ImageLockMode.WriteOnly, bitmap.PixelFormat, bits);
			if (status != GDIPlusImport.Status.Ok)
			{
				// The constructor throws here, so nothing else would ever release the image.
				GdipDisposeImage(image);
				throw new CaldaVelException("GdipBitmapLockBits failed, error = {0}", status);
			}
			try
			{
				FastBitmap.CopyBitmapData(bitmap.Bits, rect, bits, Point.Empty, true);
			}
			finally
			{
				GDIPlusImport.GdipBitmapUnlockBits(image, bits);
			}

			// The struct is placed in unmanaged memory so that native code can be handed a stable
			// Bitmap pointer.
			_bitmap = (Gdiplus.Bitmap*)Marshal.AllocHGlobal(sizeof(Gdiplus.Bitmap)).ToPointer();
			*_bitmap = new Gdiplus.Bitmap(image);
		}

		private unsafe void DestroyBitmap()
		{
			if (_bitmap != null)
			{
				// The native image is disposed before the struct that holds its handle is freed.
				// Setting the pointer to null makes later calls do nothing.
				GdipDisposeImage(_bitmap->nativeImage);
				Marshal.FreeHGlobal((IntPtr)_bitmap);
				_bitmap = null;
			}
		}
	}
}

namespace Gdiplus
{
	/// <summary>
	/// Memory layout of a native <c>Gdiplus::Bitmap</c> object (no virtual table of its own here):
	/// the flat-API image it wraps and its last status codes
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct Bitmap
	{
		/// <summary>
		/// This field only keeps nativeImage at its native offset. The field order must match the
		/// native object.
		/// </summary>
		private IntPtr vTable;
		internal IntPtr nativeImage;
		private int lastResult;
		private int loadStatus;

		internal Bitmap(IntPtr nativeImage)
		{
			this.vTable = IntPtr.Zero;
			this.nativeImage = nativeImage;
			this.lastResult = 0;
			this.loadStatus = 0;
		}
	}
}
