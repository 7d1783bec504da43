using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using System.Resources;

namespace CaldaVel.Common.Imaging
{
	//===========================================================================================
	/// <summary>
	/// Represents the rotated bounding box of a contour
	/// </summary>
	[DebuggerDisplay("Angle = {Angle}, BoundingRect = {BoundingRect}, Center = {Center}, Size = {Size}")]
	public class RotatedRect
	{
		/// <summary>
		/// Constructor of the RotatedRect
		/// </summary>
		/// <param name="angle">angle</param>
		/// <param name="boundingRect">boundingrect</param>
		/// <param name="center">center</param>
		/// <param name="size">size</param>
		public RotatedRect(float angle, Rectangle boundingRect, PointF center, SizeF size)
		{
			m_angle = angle;
			m_boundingRect = boundingRect;
			m_center = center;
			m_size = size;
		}

		/// <summary>
		/// Empty version
		/// </summary>
		public static RotatedRect Empty
		{
			get
			{
				// Each read creates a new instance, so comparing two Empty results by reference is
				// always false.
				return new RotatedRect(0, Rectangle.Empty, PointF.Empty, SizeF.Empty);
			}
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// angle
		/// </summary>
		public float Angle
		{
			get
			{
				return m_angle;
			}
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Bounding Rectangle
		/// </summary>
		public Rectangle BoundingRect
		{
			get
			{
				return m_boundingRect;
			}
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Center
		/// </summary>
		public PointF Center
		{
			get
			{
				return m_center;
			}
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Size
		/// </summary>
		public SizeF Size
		{
			get
			{
				return m_size;
			}
		}

		/// <summary>
		/// The fields are set only in the constructor, so a RotatedRect never changes after it is
		/// created.
		/// </summary>
		private float m_angle;
		private Rectangle m_boundingRect;
		private PointF m_center;
		private SizeF m_size;
	};
	//===========================================================================================

	//===========================================================================================
	/// <summary>
	/// Compression options for JPEG 2000 encoding
	/// </summary>
	public class EncoderOptions
	{
		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Constructor of the EncoderOptions
		/// </summary>
		public EncoderOptions()
		{
			//empty
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Default compression options.
		/// </summary>
		public static EncoderOptions Default
		{
			// Each call returns a new object, so changing it does not alter later defaults: 10
			// decomposition levels, lossless, Wt53 filter.
			get
			{
				EncoderOptions options = new EncoderOptions();
				options.decompositionLevels = 10;
				options.lossless = true;
				options.waveletTransformFilter = WaveletTransformFilter.Wt53;
				options.quality = 5;

				return options;
			}
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets the number of decomposition levels used when compressing the image
		/// </summary>
		public int DecompositionLevels
		{
			get
			{
				return decompositionLevels;
			}
			set
			{
				decompositionLevels = value;
			}
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets whether the image is compressed losslessly
		/// </summary>
		public bool Lossless
		{
			get
			{
				return lossless;
			}
			set
			{
				lossless = value;
			}
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets the type of wavelet filter used
		/// </summary>
		public WaveletTransformFilter WaveletTransformFilter
		{
			get
			{
				return waveletTransformFilter;
			}
			set
			{
				waveletTransformFilter = value;
			}
		}

		//-------------------------------------------------------------------------------------
		private int decompositionLevels;
		private bool lossless;
		private WaveletTransformFilter waveletTransformFilter;
		private int quality;
	};
	//===========================================================================================

	//===========================================================================================
	/// <summary>
	/// Class to represent a bitmap.
	/// </summary>
	public sealed partial class ManagedBitmap : ICloneable, IDisposable
	{
		#region Private variables

		/// <summary>
		/// Null means the object holds no image; Width, Height and PixelFormat then read 0, 0 and
		/// Undefined. The memory behind Scan0 is released by this object.
		/// </summary>
		private System.Drawing.Imaging.BitmapData m_bitmapData;

		private float m_xDpi;
		private float m_yDpi;

		#endregion


		#region Construction & Destruction

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Private c'tor used internally.
		/// </summary>
		private ManagedBitmap()
		{
			// Resolution stays at 72 dpi until SetResolution is called.
			m_xDpi = 72f;
			m_yDpi = 72f;
		}

		/// <summary>
		/// Destroy releases the pixels and takes the object off the finalization queue. Cleanup
		/// only releases the pixels.
		/// </summary>
		private void Destroy()
		{
			CleanUpInternalBitmap();
			GC.SuppressFinalize(this);
		}

		private void Cleanup()
		{
			CleanUpInternalBitmap();
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected void Dispose2(bool disposing)
		{
			// Both branches release the pixels; only an explicit dispose also suppresses
			// finalization.
			if (disposing)
			{
				CleanUpInternalBitmap();

				GC.SuppressFinalize(this);
			}
			else
			{
				CleanUpInternalBitmap();
			}
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Dispose method to allow the user to call it explicitly.
		/// </summary>
		public void Dispose()
		{
			Dispose2(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region Static helpers methods

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Get unmanaged poiinter to a memory location given by x and y co-ordinates.
		/// </summary>
		/// <param name="bmd">Bitmap data</param>
		/// <param name="x">x-co-ordinate</param>
		/// <param name="y">y-co-ordinate</param>
		/// <returns>Pointer of specified memory location</returns>
		public static IntPtr GetPixelAddress(BitmapData bmd, int x, int y)
		{
			if (bmd == null)
			{
				throw new CaldaVelException(String.Format("Error accessing bitmap data at ({0},{1}) for null bitmap", x, y));
			}

			// Coordinates outside the bitmap throw rather than give an address beyond the pixel
			// buffer.
			if
			(
				x < 0 || x >= bmd.Width ||
				y < 0 || y >= bmd.Height
			)
			{
				throw new CaldaVelException(String.Format(
					"Error accessing bitmap data at ({0},{1}) for bitmap of size ({2},{3})",
					x, y, bmd.Width, bmd.Height));
			}

			IntPtr pixels = bmd.Scan0;
			// The column offset is the byte count of x + 1 pixels minus that of one pixel, which
			// lands on the byte holding pixel x even in packed formats. At 1bpp, x = 9 gives 2 - 1
			// = 1. At 4bpp, x = 3 gives 2 - 1 = 1. At 24bpp, x = 2 gives 9 - 3 = 6.
			long offset = ManagedBitmap.PixelsToBytes(x + 1, bmd.PixelFormat) - ManagedBitmap.PixelsToBytes(1, bmd.PixelFormat);
			// Stride and y are widened to long before multiplying, so large images do not overflow
			// int.
			long offsetY = ((long)bmd.Stride) * ((long)y);
			return new IntPtr(pixels.ToInt64() + offsetY + offset);
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Clamps a rectangle to the bounds of the bitmap data.
		/// </summary>
		/// <param name="srcData">Bitmap Data</param>
		/// <param name="srcRect">Rectangle describing Region</param>
		/// <returns>Valid rectangle</returns>
		public static Rectangle ClampRectangle(BitmapData srcData, Rectangle srcRect)
		{
			// Y is clamped before Height is cut, so the cut uses the final origin. A rectangle
			// starting at or below the bottom edge keeps one row: in a 100x50 bitmap, (10, 60, 5,
			// 5) becomes (10, 49, 5, 1).
			if (srcRect.Y < 0)
			{
				srcRect.Y = 0;
			}

			// A negative size becomes 0 instead of flipping the rectangle.
			if (srcRect.Height < 0)
			{
				srcRect.Height = 0;
			}

			if (srcRect.Y >= srcData.Height)
			{
				srcRect.Y = srcData.Height - 1;
			}

			if (srcRect.Y + srcRect.Height > srcData.Height)
			{
				srcRect.Height = srcData.Height - srcRect.Y;
			}

			if (srcRect.X < 0)
			{
				srcRect.X = 0;
			}

			if (srcRect.Width < 0)
			{
				srcRect.Width = 0;
			}

			if (srcRect.X >= srcData.Width)
			{
				srcRect.X = srcData.Width - 1;
			}

			if (srcRect.X + srcRect.Width > srcData.Width)
			{
				srcRect.Width = srcData.Width - srcRect.X;
			}

			return srcRect;
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Clamps a point to the bounds of the bitmap data.
		/// </summary>
		/// <param name="srcData">Bitmap Data</param>
		/// <param name="srcPoint">Point describing Region</param>
		/// <returns>Valid Point</returns>
		public static Point ClampPoint(BitmapData srcData, Point srcPoint)
		{
			// Each coordinate is pulled into [0, size - 1], so (-3, 80) in a 100x50 bitmap becomes
			// (0, 49).
			if (srcPoint.Y < 0)
			{
				srcPoint.Y = 0;
			}

			if (srcPoint.Y >= srcData.Height)
			{
				srcPoint.Y = srcData.Height - 1;
			}

			if (srcPoint.X < 0)
			{
				srcPoint.X = 0;
			}

			if (srcPoint.X >= srcData.Width)
			{
				srcPoint.X = srcData.Width - 1;
			}
			return srcPoint;
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Determine number of bytes value x pixels occupies from the provided type

		/// Note that for those pixel formats that are not a single-byte-multiple in length (e.g. 1bpp, 4bpp),
		/// this value is rounded up to the next whole byte length.
		/// </summary>
		/// <param name="pixels">Number of pixels</param>
		/// <param name="format">Pixel format</param>
		/// <returns>Number of bytes</returns>
		public static int PixelsToBytes(int pixels, System.Drawing.Imaging.PixelFormat format)
		{
			int sizeOfBytes;
			switch (format)
			{
				// The flag values and every unlisted format throw. Worked values for 9 pixels: 2
				// bytes at 1bpp, 5 at 4bpp, 27 at 24bpp, 54 at 48bpp.
				case System.Drawing.Imaging.PixelFormat.DontCare:
				case System.Drawing.Imaging.PixelFormat.Indexed:
				case System.Drawing.Imaging.PixelFormat.Max:
				default:
					{
						throw new CaldaVelException("Invalid pixel format ({0}) specified in PixelsToBytes", format);
					}

				case System.Drawing.Imaging.PixelFormat.Format1bppIndexed:
					{
						sizeOfBytes = ((pixels + 7) / 8);
						break;
					}

				case System.Drawing.Imaging.PixelFormat.Format4bppIndexed:
					{
						sizeOfBytes = ((pixels + 1) / 2);
						break;
					}

				case System.Drawing.Imaging.PixelFormat.Format8bppIndexed:
					{
						sizeOfBytes = (pixels);
						break;
					}

				case System.Drawing.Imaging.PixelFormat.Format16bppArgb1555:
				case System.Drawing.Imaging.PixelFormat.Format16bppGrayScale:
				case System.Drawing.Imaging.PixelFormat.Format16bppRgb555:
				case System.Drawing.Imaging.PixelFormat.Format16bppRgb565:
					{
						sizeOfBytes = pixels * 2;
						break;
					}

				case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
				case System.Drawing.Imaging.PixelFormat.Format32bppPArgb:
				case System.Drawing.Imaging.PixelFormat.Format32bppRgb:
					{
						sizeOfBytes = pixels * 4;
						break;
					}

				case System.Drawing.Imaging.PixelFormat.Format48bppRgb:
					{
						sizeOfBytes = pixels * 3 * 2;
						break;
					}

				case System.Drawing.Imaging.PixelFormat.Format64bppArgb:
				case System.Drawing.Imaging.PixelFormat.Format64bppPArgb:
					{
						sizeOfBytes = pixels * 4 * 2;
						break;
					}

				case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
					{
						sizeOfBytes = pixels * 3;
						break;
					}
			}
			return sizeOfBytes;
		}

		/// <summary>
		/// Create a sub-image of the current image.
		/// </summary>
		/// <param name="rect">The portion of the current bitmap to map</param>
		/// <returns>ManagedBitmap with memory available in the specified region</returns>
		/// <example>
		/// The resulting image will refer to the same data as the image created, but in a different place in memory offset from the original.
		/// <code>
		/// ManagedBitmap subImage = image.Crop(new Rectangle(0, 0, 10, 10));
		/// IntPtr testPtr = subImage[0, 0];
		/// byte data = System.Runtime.InteropServices.Marshal.ReadByte(testPtr);
		/// </code>
		/// </example>
		public ManagedBitmap Crop(Rectangle rect)
		{
			return new ManagedBitmap(this, rect);
		}
		#endregion

		#region ICloneable Members

		/// <summary>
		/// Create a deep copy of the current ManagedBitmap object.
		/// </summary>
		/// <returns>Deep copy of the current ManagedBitmap</returns>
		public object Clone()
		{
			return new ManagedBitmap(this);
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Create a sub-image of the current image.	
		/// </summary>
		/// <param name="rect">The portion of the current bitmap to map.</param>
		/// <returns>ManagedBitmap with memory available in the specified region.</returns>
		/// <example>
		/// <code>
		/// ManagedBitmap subImage = image.GetSubImage(new Rectangle(0, 0, 10, 10));
		/// IntPtr testPtr = subImage[0, 0];
		/// byte data = System.Runtime.InteropServices.Marshal.ReadByte(testPtr);
		/// </code>
		/// </example>
		public ManagedBitmap GetSubImage(Rectangle rect)
		{
			// This does the same as Crop, through the same constructor.
			return new ManagedBitmap(this, rect);
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Copy memory from a bitmap into this ManagedBitmap.
		/// </summary>
		/// <param name="src">The Bitmap to copy from.</param>
		/// <param name="srcRect">The source rectangle to copy from.</param>
		/// <param name="destPoint">The top-left corner where copied mempory will be placed.</param>
		/// <example>
		/// <code>
		/// image.ReadFromBitmap(bitmap, sourceRect, new Point(10, 10));
		/// IntPtr imagePtr = image[10, 10];
		/// byte data = System.Runtime.InteropServices.Marshal.ReadByte(imagePtr);
		/// </code>
		/// </example>
		public void ReadFromBitmap(Bitmap src, Rectangle srcRect, Point destPoint)
		{
			System.Drawing.Imaging.BitmapData srcData = null;

			try
			{
				System.Drawing.Imaging.BitmapData destData = this.m_bitmapData;

				System.Drawing.Size size = src.Size;
				Rectangle region = new Rectangle(System.Drawing.Point.Empty, size);

				// The whole source is locked read-only in its own pixel format, so the lock
				// converts nothing and srcRect is in source pixels. The lock is released even when
				// the copy throws.
				srcData = src.LockBits(region, System.Drawing.Imaging.ImageLockMode.ReadOnly, src.PixelFormat);

				if (srcData != null)
				{
					ManagedBitmap.CopyRegion(srcData, srcRect, destData, destPoint, true);
				}
			}
			finally
			{
				if (srcData != null)
				{
					src.UnlockBits(srcData);
				}
			}
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Copy memory from a bitmap into this ManagedBitmap.
		/// </summary>
		/// <param name="src">The Bitmap to copy from.</param>
		/// <param name="srcRect">The source rectangle to copy from.</param>
		public void ReadFromBitmap(Bitmap src, Rectangle srcRect)
		{
			this.ReadFromBitmap(src, srcRect, System.Drawing.Point.Empty);
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Copy memory from a provided ManagedBitmap into the current ManagedBitmap.
		/// </summary>
		/// <param name="src">ManagedBitmap to copy from</param>
		/// <param name="srcRect">Source rectangle to copy from</param>
		/// <param name="destPoint">The top-left corner where copied mempory will be placed.</param>
		/// <example>
		/// <code>
		/// image.CopyFrom(otherImage, sourceRect, new Point(10, 10));
		/// IntPtr imagePtr = image[10, 10];
		/// byte data = System.Runtime.InteropServices.Marshal.ReadByte(imagePtr);
		/// </code>
		/// </example>
		public void CopyFrom(ManagedBitmap src, Rectangle srcRect, Point destPoint)
		{
			// The source is read through its BitmapData directly, with no Bitmap lock taken.
			ManagedBitmap.CopyRegion(src.m_bitmapData, srcRect, this.m_bitmapData, destPoint, true);
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Copy memory from a provided ManagedBitmap into the current ManagedBitmap.
		/// </summary>
		/// <param name="src">ManagedBitmap to copy from</param>
		/// <param name="srcRect">Source rectangle to copy from</param>
		public void CopyFrom(ManagedBitmap src, Rectangle srcRect)
		{
			System.Drawing.Imaging.BitmapData destData = this.m_bitmapData;

			ManagedBitmap.CopyRegion(src.m_bitmapData, srcRect,
			destData, System.Drawing.Point.Empty, true);
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Sets the resolution of the image.
		/// </summary>
		/// <param name="xDpi">X Dpi</param>
		/// <param name="yDpi">Y Dpi</param>
		public void SetResolution(float xDpi, float yDpi)
		{
			// Only the stored values change; the pixel data is not resampled.
			this.m_xDpi = xDpi;
			this.m_yDpi = yDpi;
		}
		#endregion

		#region Properties

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// ManagedBitmap has an indexer, and while it's generally advised not to access
		/// individual pixels this way, it's still a useful accessor for testing, etc.
		/// </summary>
		public IntPtr this[int x, int y]
		{
			get
			{
				// This is an address, not a pixel value. For packed formats it points at the byte
				// that holds the pixel.
				return GetPixelAddress(this.m_bitmapData, x, y);
			}
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the internal BitmapData associated with the image.
		/// </summary>
		public System.Drawing.Imaging.BitmapData BitmapData
		{
			get
			{
				return m_bitmapData;
			}
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Returns the height of the image in pixels.
		/// </summary>
		public int Height
		{
			get
			{
				// The field is read once into a local, so the null check and the read see the same
				// object.
				System.Drawing.Imaging.BitmapData bmp = this.m_bitmapData;
				return (bmp != null) ? bmp.Height : 0;
			}
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Returns the Xdpi associated with the image.
		/// </summary>
		public float Xdpi
		{
			get
			{
				return this.m_xDpi;
			}
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the pixel format of the image
		/// </summary>
		public System.Drawing.Imaging.PixelFormat PixelFormat
		{
			get
			{
				System.Drawing.Imaging.BitmapData bmp = this.m_bitmapData;
				return (bmp != null) ? bmp.PixelFormat : System.Drawing.Imaging.PixelFormat.Undefined;
			}
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the Ydpi of the image
		/// </summary>
		public float Ydpi
		{
			get
			{
				return this.m_yDpi;
			}
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the width of the image in pixels.
		/// </summary>
		public int Width
		{
			get
			{
				System.Drawing.Imaging.BitmapData bmp = this.m_bitmapData;
				return (bmp != null) ? bmp.Width : 0;
			}
		}

		#endregion

		#region Internal clean-up methods

		/// <summary>
		/// Scan0 is set to zero and the field to null after the native call, so later calls from
		/// Dispose or the finalizer skip it. A BitmapData whose Scan0 is already zero is dropped
		/// without the call.
		/// </summary>
		private unsafe void CleanUpInternalBitmap()
		{
			System.Drawing.Imaging.BitmapData bmd = this.m_bitmapData;
			if (bmd != null)
			{
				IntPtr pData = bmd.Scan0;
				if (IntPtr.Zero != pData)
				{
					Module1.d(pData.ToPointer());

					bmd.Scan0 = IntPtr.Zero;
				}
				this.m_bitmapData = null;
			}
		}

		#endregion
	};
	//===========================================================================================

	//===========================================================================================
	/// <summary>
	/// Holds a pointer to a native image object. This class cannot be inherited.
	/// </summary>
	public sealed partial class NativeBitmapHandle : IDisposable
	{
		#region IDisposable Members

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Private unmanaged pointer to the native object.
		/// </summary>
		private unsafe Gdiplus.a* m_handle;

		private void Destroy()
		{
			FreeHandle();

			GC.SuppressFinalize(this);
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected void Dispose3(bool disposing)
		{
			// Both branches release the handle; only an explicit dispose also suppresses
			// finalization.
			if (disposing)
			{
				FreeHandle();

				GC.SuppressFinalize(this);
			}
			else
			{
				FreeHandle();
			}
		}

		/// <summary>
		/// Gets the pointer to the unmanaged native object.
		/// </summary>
		public unsafe IntPtr Handle
		{
			get
			{
				return (IntPtr)m_handle;
			}
		}

		/// <summary>
		/// Dispose method to allow the user to call it explicitly.
		/// </summary>
		public void Dispose()
		{
			Dispose3(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	};
	//===========================================================================================

	//===========================================================================================
	/// <summary>
	/// Static helpers to detect, load and save JPEG 2000 images.
	/// </summary>
	public sealed partial class Jpeg2000Codec
	{
		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Private constructor, since all members are static
		/// </summary>
		private Jpeg2000Codec()
		{
			//empty
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Load a JPEG 2000 file into a ManagedBitmap data structure.
		/// </summary>
		/// <param name="filename">Name of file to load</param>
		/// <returns>ManagedBitmap constructed from file data</returns>
		public static ManagedBitmap LoadFromFile(string filename)
		{
			if (filename == null)
			{
				throw new ArgumentNullException("filename");
			}

			// The using block closes the file whether decoding returns or throws.
			using (System.IO.FileStream fileStream = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read))
			{
				return LoadFromStream(fileStream);
			}
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Load a JPEG 2000 image from a stream into a ManagedBitmap data structure.
		/// </summary>
		/// <param name="stream">Stream of data to load</param>
		/// <returns>ManagedBitmap constructed from stream data</returns>
		public static ManagedBitmap LoadFromStream(System.IO.Stream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			return LoadFromStreamInternal(stream);
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Checks whether the stream provided starts with a JP2 signature box.
		/// </summary>
		/// <param name="stream">Stream to load</param>
		/// <returns>Returns whether the stream is a JP2 stream</returns>
		public static bool IsJp2Stream(System.IO.Stream stream)
		{
			byte[] buffer;

			if (stream != null)
			{
				try
				{
					// The check starts at the current position, not at the start of the stream.
					// The signature box type follows the 4-byte box length, so 4 bytes are
					// skipped, 4 are read, and the stream moves back 8. A stream that cannot seek
					// throws, which is caught below and gives false.
					stream.Seek(4, System.IO.SeekOrigin.Current);
					buffer = new byte[4];
					stream.Read(buffer, 0, buffer.Length);
					stream.Seek(-8, System.IO.SeekOrigin.Current);
					if (0x6a == buffer[0] && 0x50 == buffer[1] && 0x20 == buffer[2] && 0x20 == buffer[3])
					{
						return true;
					}
				}
				catch (Exception)
				{
					// Do nothing
				}
			}

			return false;
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Checks whether the stream provided is a JPEG 2000 codestream.
		/// </summary>
		/// <param name="stream">Stream to load</param>
		/// <returns>Returns whether the stream is a JPEG 2000 codestream</returns>
		public static bool IsJ2kStream(System.IO.Stream stream)
		{
			byte[] buffer;

			if (stream != null)
			{
				try
				{
					// The codestream starts with the start-of-codestream marker followed by the
					// size marker. The four bytes are read and then stepped back over.
					buffer = new byte[4];
					stream.Read(buffer, 0, buffer.Length);
					stream.Seek(-4, System.IO.SeekOrigin.Current);
					if (0xff == buffer[0] && 0x4f == buffer[1] && 0xff == buffer[2] && 0x51 == buffer[3])
					{
						return true;
					}
				}
				catch (Exception)
				{
					// Do nothing
				}
			}

			return false;
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Save ManagedBitmap into compressed JPEG 2000 file format.
		/// </summary>
		/// <param name="bitmap">ManagedBitmap to save</param>
		/// <param name="filename">Filename to save ManagedBitmap to</param>
		/// <param name="options">EncoderOptions to use to compress the image</param>
		public static void SaveToFile(ManagedBitmap bitmap, string filename, EncoderOptions options)
		{
			if (bitmap == null)
			{
				throw new ArgumentNullException("bitmap");
			}

			if (filename == null)
			{
				throw new ArgumentNullException("filename");
			}

			if (options == null)
			{
				throw new ArgumentNullException("options");
			}

			// FileMode.Create truncates an existing file, and FileShare.None blocks other opens
			// until encoding ends.
			using (System.IO.FileStream fileStream = new System.IO.FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
			{
				SaveToStreamInternal(bitmap, fileStream, options);
			}
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Save ManagedBitmap into a stream of compressed JPEG 2000 format.
		/// </summary>
		/// <param name="bitmap">ManagedBitmap to save</param>
		/// <param name="stream">Stream to save ManagedBitmap to</param>
		/// <param name="options">EncoderOptions to use to compress the image</param>
		public static void SaveToStream(ManagedBitmap bitmap, System.IO.Stream stream, EncoderOptions options)
		{
			if (bitmap == null)
			{
				throw new ArgumentNullException("bitmap");
			}

			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			if (options == null)
			{
				throw new ArgumentNullException("options");
			}

			SaveToStreamInternal(bitmap, stream, options);
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Save System.Drawing.Bitmap into compressed JPEG 2000 file format.
		/// </summary>
		/// <param name="bitmap">System.Drawing.Bitmap to save</param>
		/// <param name="filename">Filename to save System.Drawing.Bitmap to</param>
		/// <param name="options">EncoderOptions to use to compress the image</param>
		public static void SaveToFile(System.Drawing.Bitmap bitmap, string filename, EncoderOptions options)
		{
			if (bitmap == null)
			{
				throw new ArgumentNullException("bitmap");
			}

			if (filename == null)
			{
				throw new ArgumentNullException("filename");
			}

			if (options == null)
			{
				throw new ArgumentNullException("options");
			}

			using (System.IO.FileStream fileStream = new System.IO.FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
			{
				SaveToStream(bitmap, fileStream, options);
			}
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Save System.Drawing.Bitmap into a stream of compressed JPEG 2000 format.
		/// </summary>
		/// <param name="bitmap">System.Drawing.Bitmap to save</param>
		/// <param name="stream">Stream to save System.Drawing.Bitmap to</param>
		/// <param name="options">EncoderOptions to use to compress the image</param>
		public static void SaveToStream(System.Drawing.Bitmap bitmap, System.IO.Stream stream, EncoderOptions options)
		{
			if (bitmap == null)
			{
				throw new ArgumentNullException("bitmap");
			}

			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			if (options == null)
			{
				throw new ArgumentNullException("options");
			}

			// The Bitmap is copied into a temporary ManagedBitmap, which is disposed once encoding
			// finishes or throws.
			ManagedBitmap managedBitmap = new ManagedBitmap(bitmap);
			using (managedBitmap)
			{
				SaveToStream(managedBitmap, stream, options);
			}
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Private method to get a resource string given its name.
		/// </summary>
		/// <param name="name">Resource to retrieve</param>
		/// <returns>Resource string for the provided name</returns>
		private static string GetString(string name)
		{
			// The base name is formatted with the invariant culture, so it is the same under every
			// current culture.
			return new System.Resources.ResourceManager(string.Format(CultureInfo.InvariantCulture, "{0}.Resources", typeof(Jpeg2000Codec).Namespace), System.Reflection.Assembly.GetExecutingAssembly()).GetString(name);
		}

	};
	//===========================================================================================
}
