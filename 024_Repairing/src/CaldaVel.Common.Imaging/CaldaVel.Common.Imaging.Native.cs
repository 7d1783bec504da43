/*
 * Imaging helpers built on pixel buffers in native memory. ContourInfo holds an angle, a bounding
 * rectangle, a center and a size, and cannot be changed after construction. EncoderOptions carries
 * the settings passed to the JPEG 2000 encoder. FastBitmap owns a BitmapData whose Scan0 buffer is
 * released with ippiFree; it copies pixels to and from System.Drawing bitmaps by locking them and
 * calling CopyBitmapData. Jpeg2000Image opens files or streams, checks their leading bytes, and
 * hands the work to DecodeStream and EncodeStream, turning a Bitmap into a temporary FastBitmap
 * first; the OpenCv overloads fix the retrieval and approximation modes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Resources;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Versioning;
using System.IO;
using System.Collections;
using System.Threading;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security;
using System.Text;

namespace CaldaVel.Common.Imaging
{
    /// <summary>
    /// Shows all four values in the debugger so an instance can be checked without expanding it.
    /// </summary>
    [DebuggerDisplay("Angle = {Angle}, BoundingRect = {BoundingRect}, Center = {Center}, Size = {Size}")]
    public class ContourInfo
    {
        /// <summary>
        /// These fields are set only in the constructor and have no setters, so an instance cannot
        /// change once built.
        /// </summary>
        private float angle;
        private Rectangle boundingRect;
        private PointF center;
        private SizeF size;

        public ContourInfo(float angle, Rectangle boundingRect, PointF center, SizeF size)
        {
            this.angle = angle;
            this.boundingRect = boundingRect;
            this.center = center;
            this.size = size;
        }

        /// <summary>
        /// Each read builds a new zero-valued instance, so comparing two Empty results by reference
        /// gives false; compare their values instead.
        /// </summary>
        public static ContourInfo Empty => new ContourInfo(0f, Rectangle.Empty, PointF.Empty, SizeF.Empty);
        public float Angle => this.angle;
        public Rectangle BoundingRect => this.boundingRect;
        public PointF Center => this.center;
        public SizeF Size => this.size;
    }

    /// <summary>
    /// A plain constructor leaves the ratio and levels at 0, the transform flag false and the
    /// filter at its enum default; use Default for usable encoder values.
    /// </summary>
    public class EncoderOptions
    {
        private int _compressionRatio;
        private bool _useMultiComponentTransform;
        private WaveletTransformFilter _waveletTransformFilter;
        private int _waveletTransformLevels;

        public EncoderOptions()
        {
        }

        /// <summary>
        /// A new object is returned on each read, so a caller can change its copy without affecting
        /// later Save calls that fall back to Default.
        /// </summary>
        public static EncoderOptions Default
        {
            get
            {
                EncoderOptions opt = new EncoderOptions();

                opt._compressionRatio = 10;
                opt._useMultiComponentTransform = true;
                opt._waveletTransformFilter = WaveletTransformFilter.Wt53;
                opt._waveletTransformLevels = 5;

                return opt;
            }
        }

        public int CompressionRatio
        {
            get => this._compressionRatio;
            set => this._compressionRatio = value;
        }

        public bool UseMultiComponentTransform
        {
            // Marshals the bool as a single byte when it crosses into native code.
            [return: MarshalAs(UnmanagedType.U1)]
            get => this._useMultiComponentTransform;
            [param: MarshalAs(UnmanagedType.U1)]
            set => this._useMultiComponentTransform = value;
        }

        public WaveletTransformFilter WaveletTransformFilter
        {
            get => this._waveletTransformFilter;
            set => this._waveletTransformFilter = value;
        }

        public int WaveletTransformLevels
        {
            get => this._waveletTransformLevels;
            set => this._waveletTransformLevels = value;
        }
    }

    public sealed partial class FastBitmap : ICloneable, IDisposable
    {
        // Fields
        private BitmapData m_BitmapData;
        /// <summary>
        /// Starts at 72 in the private constructor, is changed only by SetResolution, and ToBitmap
        /// copies it onto the Bitmap it creates.
        /// </summary>
        private float m_HorizontalResolution;
        private float m_VerticalResolution;

        // Methods
        private FastBitmap()
        {
            m_HorizontalResolution = 72f;
            m_VerticalResolution = 72f;
        }

        /// <summary>
        /// Runs only when Dispose was never called, because Dispose suppresses finalization; it
        /// frees the native pixel buffer.
        /// </summary>
        ~FastBitmap()
        {
            this.FinalizeBitmap();
        }

        private void ReleaseBitmap()
        {
            DestroyBitmapData();
            GC.SuppressFinalize(this);
        }

        private void FinalizeBitmap()
        {
            DestroyBitmapData();
        }

        /// <summary>
        /// Returns the address of the byte holding pixel (x, y). The bitmap must be non-null and
        /// the point must lie inside it, or a CaldaVelException is thrown. For example, with 24bpp,
        /// a stride of 3000, x = 10 and y = 2, the byte offset is 30 and the address is Scan0 +
        /// 6000 + 30.
        /// </summary>
        public static IntPtr GetPointer(BitmapData bitmapData, int x, int y)
        {
            if (bitmapData == null)
            {
                throw new CaldaVelException(string.Format("Error accessing bitmap data at ({0},{1}) for null bitmap", x, y));
            }
            if (0 > x || x >= bitmapData.Width || 0 > y || y >= bitmapData.Height)
            {
                throw new CaldaVelException(string.Format("Error accessing bitmap data at ({0},{1}) for bitmap of size ({2},{3})", new object[] { x, y, bitmapData.Width, bitmapData.Height }));
            }

            // For 1bpp and 4bpp the result is the byte that contains the pixel, found by
            // truncating. PixelsToBytes rounds up instead: at 1bpp with x = 1 it would give 1, but
            // the pixel sits in byte 0. The bit position within the byte is not returned.
            long byteOffset = (bitmapData.PixelFormat == PixelFormat.Format1bppIndexed) ? (x / 8)
                : (bitmapData.PixelFormat == PixelFormat.Format4bppIndexed) ? (x / 2)
                : PixelsToBytes(x, bitmapData.PixelFormat);
            long offset = ((long)(bitmapData.Stride * y)) + byteOffset;

            return (IntPtr)(bitmapData.Scan0.ToInt64() + offset);
        }

        /// <summary>
        /// Clamps each axis in turn, fixing the start first so the length is cut against the
        /// clamped start. With a height of 100, Y = 90 and Height = 20 becomes Height = 10, and Y =
        /// 150 becomes Y = 99 with Height cut to 1. Negative lengths become 0.
        /// </summary>
        public static Rectangle ConstrainRectangle(BitmapData bitmapData, Rectangle roi)
        {
            if (roi.Y < 0)
            {
                roi.Y = 0;
            }
            if (roi.Height < 0)
            {
                roi.Height = 0;
            }
            if (roi.Y >= bitmapData.Height)
            {
                roi.Y = bitmapData.Height - 1;
            }
            if ((roi.Y + roi.Height) > bitmapData.Height)
            {
                roi.Height = bitmapData.Height - roi.Y;
            }
            if (roi.X < 0)
            {
                roi.X = 0;
            }
            if (roi.Width < 0)
            {
                roi.Width = 0;
            }
            if (roi.X >= bitmapData.Width)
            {
                roi.X = bitmapData.Width - 1;
            }
            if ((roi.X + roi.Width) > bitmapData.Width)
            {
                roi.Width = bitmapData.Width - roi.X;
            }

            return roi;
        }

        /// <summary>
        /// Moves each coordinate into [0, size - 1]; in a 640×480 bitmap, (-5, 500) becomes (0,
        /// 479).
        /// </summary>
        public static Point ConstrainPoint(BitmapData bitmapData, Point pt)
        {
            if (pt.Y < 0)
            {
                pt.Y = 0;
            }
            if (pt.Y >= bitmapData.Height)
            {
                pt.Y = bitmapData.Height - 1;
            }
            if (pt.X < 0)
            {
                pt.X = 0;
            }
            if (pt.X >= bitmapData.Width)
            {
                pt.X = bitmapData.Width - 1;
            }

            return pt;
        }

        /// <summary>
        /// Gives the number of bytes needed for a run of pixels, rounding up for formats smaller
        /// than a byte: 13 pixels at 1bpp need 2 bytes and 5 pixels at 4bpp need 3. Any format not
        /// listed throws.
        /// </summary>
        public static int PixelsToBytes(int pixels, PixelFormat pixelFormat)
        {
            switch (pixelFormat)
            {
                case PixelFormat.Format1bppIndexed:
                    return ((pixels + 7) / 8);

                case PixelFormat.Format16bppArgb1555:
                case PixelFormat.Format16bppGrayScale:
                case PixelFormat.Format16bppRgb555:
                case PixelFormat.Format16bppRgb565:
                    return (pixels * 2);

                case PixelFormat.Format24bppRgb:
                    return (pixels * 3);

                case PixelFormat.Format32bppArgb:
                case PixelFormat.Format32bppPArgb:
                case PixelFormat.Format32bppRgb:
                    return (pixels * 4);

                case PixelFormat.Format48bppRgb:
                    return (pixels * 6);

                case PixelFormat.Format64bppArgb:
                case PixelFormat.Format64bppPArgb:
                    return (pixels * 8);

                case PixelFormat.Format4bppIndexed:
                    return ((pixels + 1) / 2);

                case PixelFormat.Format8bppIndexed:
                    return pixels;
            }

            throw new CaldaVelException("Invalid pixel format ({0}) specified in PixelsToBytes", new object[] { pixelFormat });
        }

        /// <summary>
        /// Does the same thing as Crop: each builds a new FastBitmap holding a copy of the given
        /// region.
        /// </summary>
        public FastBitmap Clone(Rectangle rect)
        {
            return new FastBitmap(this, rect);
        }

        public object Clone()
        {
            return new FastBitmap(this);
        }

        public FastBitmap Crop(Rectangle rect)
        {
            return new FastBitmap(this, rect);
        }

        /// <summary>
        /// Copies sourceRect of a GDI+ bitmap into this buffer at destOffset. The source is locked
        /// read-only in its own pixel format and unlocked in the finally block, even when the copy
        /// throws.
        /// </summary>
        public void CropFrom(Bitmap sourceBitmap, Rectangle sourceRect, Point destOffset)
        {
            BitmapData bits = null;

            try
            {
                Rectangle rect;
                Size size = sourceBitmap.Size;
                // The whole source is locked rather than just sourceRect, so sourceRect stays
                // measured from the bitmap's origin when CopyBitmapData reads it.
                rect = new Rectangle(Point.Empty, size);

                bits = sourceBitmap.LockBits(rect, ImageLockMode.ReadOnly, sourceBitmap.PixelFormat);
                if (bits != null)
                {
                    BitmapData dest = this.m_BitmapData;
                    FastBitmap.CopyBitmapData(bits, sourceRect, dest, destOffset, true);
                }
            }
            finally
            {
                if (bits != null)
                {
                    sourceBitmap.UnlockBits(bits);
                }
            }
        }

        public void CropFrom(Bitmap sourceBitmap, Rectangle sourceRect)
        {
            this.CropFrom(sourceBitmap, sourceRect, Point.Empty);
        }

        public void CropFrom(FastBitmap sourceBitmap, Rectangle sourceRect, Point destOffset)
        {
            FastBitmap.CopyBitmapData(sourceBitmap.m_BitmapData, sourceRect, this.m_BitmapData, destOffset, true);
        }

        public void CropFrom(FastBitmap sourceBitmap, Rectangle sourceRect)
        {
            BitmapData dest = this.m_BitmapData;
            FastBitmap.CopyBitmapData(sourceBitmap.m_BitmapData, sourceRect, dest, Point.Empty, true);
        }

        public void SetResolution(Single horizontalResolution, Single verticalResolution)
        {
            this.m_HorizontalResolution = horizontalResolution;
            this.m_VerticalResolution = verticalResolution;
        }

        /// <summary>
        /// An empty sourceRect means the whole image. Rectangle.IsEmpty requires X and Y to be 0 as
        /// well, so only the width and height need filling in.
        /// </summary>
        public void ToBitmap(Rectangle sourceRect, Bitmap destBitmap, Point destOffset)
        {
            BitmapData bits = null;

            if (m_BitmapData == null)
            {
                throw new CaldaVelException("Cannot copy an empty FastBitmap to a Bitmap");
            }

            if (sourceRect.IsEmpty)
            {
                sourceRect.Width = this.Width;
                sourceRect.Height = this.Height;
            }

            try
            {
                Rectangle rect;
                rect = new Rectangle(Point.Empty, destBitmap.Size);

                // The whole destination is locked write-only in its own pixel format, so
                // destOffset is measured from the destination's origin.
                bits = destBitmap.LockBits(rect, ImageLockMode.WriteOnly, destBitmap.PixelFormat);
                FastBitmap.CopyBitmapData(this.m_BitmapData, sourceRect, bits, destOffset, true);
            }
            finally
            {
                if (bits != null)
                {
                    destBitmap.UnlockBits(bits);
                }
            }
        }

        /// <summary>
        /// Builds a new Bitmap the size of sourceRect with this bitmap's pixel format and
        /// resolution, then fills it through the overload above.
        /// </summary>
        public Bitmap ToBitmap(Rectangle sourceRect)
        {
            int i;

            if (m_BitmapData == null)
            {
                throw new CaldaVelException("Cannot copy an empty FastBitmap to a Bitmap");
            }

            if (sourceRect.IsEmpty)
            {
                sourceRect.Width = this.Width;
                sourceRect.Height = this.Height;
            }

            Bitmap bitmap = new Bitmap(sourceRect.Width, sourceRect.Height, this.PixelFormat);
            Single yDpi = this.m_VerticalResolution;
            Single xDpi = this.m_HorizontalResolution;
            bitmap.SetResolution(xDpi, yDpi);

            // An 8bpp indexed bitmap gets a 256-entry grayscale palette that maps index i to (i,
            // i, i). The Palette getter returns a copy, so the edited copy must be assigned back
            // for it to take effect.
            if (bitmap.PixelFormat == PixelFormat.Format8bppIndexed)
            {
                ColorPalette palette = bitmap.Palette;

                for (i = 0; i < 0x100; i++)
                {
                    palette.Entries[i] = Color.FromArgb(i, i, i);
                }

                bitmap.Palette = palette;
            }

            this.ToBitmap(sourceRect, bitmap, Point.Empty);

            return bitmap;
        }

        /// <summary>
        /// Converts the whole image by passing a rectangle covering it.
        /// </summary>
        public Bitmap ToBitmap()
        {
            Rectangle rect;
            Size size = new Size(this.Width, this.Height);

            rect = new Rectangle(Point.Empty, size);

            return this.ToBitmap(rect);
        }

        // Properties
        public IntPtr this[int x, int y]
        {
            get
            {
                return FastBitmap.GetPointer(this.m_BitmapData, x, y);
            }
        }

        /// <summary>
        /// Gives out the internal BitmapData itself, which becomes null after disposal, so callers
        /// should not keep it past this object's lifetime.
        /// </summary>
        public BitmapData Bits
        {
            get
            {
                return this.m_BitmapData;
            }
        }

        /// <summary>
        /// Returns 0 once the buffer has been released; Width and PixelFormat (Undefined) act the
        /// same way.
        /// </summary>
        public int Height
        {
            get
            {
                return ((this.m_BitmapData == null) ? 0 : this.m_BitmapData.Height);
            }
        }

        public float HorizontalResolution
        {
            get
            {
                return this.m_HorizontalResolution;
            }
        }

        public PixelFormat PixelFormat
        {
            get
            {
                return ((this.m_BitmapData == null) ? PixelFormat.Undefined : this.m_BitmapData.PixelFormat);
            }
        }

        public Size Size
        {
            get
            {
                return new Size(this.Width, this.Height);
            }
        }

        public float VerticalResolution
        {
            get
            {
                return this.m_VerticalResolution;
            }
        }

        public int Width
        {
            get
            {
                return ((this.m_BitmapData == null) ? 0 : this.m_BitmapData.Width);
            }
        }
        /// <summary>
        /// Frees Scan0 through ippiFree, then clears Scan0 and drops the BitmapData, so a later
        /// Dispose or the finalizer does nothing.
        /// </summary>
        private unsafe void DestroyBitmapData()
        {
            if (this.m_BitmapData != null)
            {
                IntPtr scan0 = this.m_BitmapData.Scan0;

                if (scan0 != IntPtr.Zero)
                {
                    ippiFree(scan0.ToPointer());
                    this.m_BitmapData.Scan0 = IntPtr.Zero;
                }

                this.m_BitmapData = null;
            }
        }

        /// <summary>
        /// Both branches free the buffer; only the disposing branch suppresses finalization,
        /// because the other branch is reached from finalization.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.DestroyBitmapData();
                GC.SuppressFinalize(this);
            }
            else
            {
                this.DestroyBitmapData();
            }
        }

        /// <summary>
        /// Frees the native buffer now, so the finalizer will not run later.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }


    public sealed partial class GdipBitmap : IDisposable
    {
        /// <summary>
        /// A raw pointer to a native GDI+ bitmap; Handle returns the same pointer value as an
        /// IntPtr.
        /// </summary>
        private unsafe Gdiplus.Bitmap* _bitmap;

        /// <summary>
        /// Frees the native bitmap through ReleaseBitmap when Dispose was never called.
        /// </summary>
        ~GdipBitmap()
        {
            this.ReleaseBitmap();
        }

        private void ReleaseBitmap()
        {
            this.DestroyBitmap();
            GC.SuppressFinalize(this);
        }

        public unsafe IntPtr Handle
        {
            get
            {
                return (IntPtr)(void*)this._bitmap;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.DestroyBitmap();
                GC.SuppressFinalize(this);
            }
            else
            {
                this.DestroyBitmap();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public sealed partial class Jpeg2000Image
    {
        // Methods
        private Jpeg2000Image()
        {
        }

        /// <summary>
        /// Opens the file for reading, decodes it and closes the stream in the finally block, even
        /// if decoding throws. A missing file makes the FileStream constructor throw before any
        /// decoding starts.
        /// </summary>
        public static FastBitmap Load(string filename)
        {
            if (filename == null)
            {
                throw new ArgumentNullException("filename");
            }

            FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            FastBitmap bitmap;

            try
            {
                bitmap = Load(stream);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
            return bitmap;
        }

        public static FastBitmap Load(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            return DecodeStream(stream);
        }

        /// <summary>
        /// Skips 4 bytes from the current position, reads the next 4, and seeks back 8 to return to
        /// the starting point. It then compares those bytes with a fixed signature. Any exception,
        /// such as from a stream that cannot seek, makes it return false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsJp2Stream(Stream stream)
        {
            if (stream != null)
            {
                try
                {
                    stream.Seek(4L, SeekOrigin.Current);

                    byte[] buffer = new byte[4];
                    stream.Read(buffer, 0, buffer.Length);
                    stream.Seek(-8L, SeekOrigin.Current);

                    if ((((0x6A == buffer[0]) && (0x50 == buffer[1])) && (0x20 == buffer[2])) && (0x20 == buffer[3]))
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                }
            }

            return false;
        }

        /// <summary>
        /// Reads 4 bytes at the current position, seeks back 4, and compares them with a fixed
        /// marker pattern. As above, any exception gives false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsJp2CodeStream(Stream stream)
        {
            if (stream != null)
            {
                try
                {
                    byte[] buffer = new byte[4];
                    stream.Read(buffer, 0, buffer.Length);
                    stream.Seek(-4L, SeekOrigin.Current);

                    if ((((0xFF == buffer[0]) && (0x4F == buffer[1])) && (0xFF == buffer[2])) && (0x51 == buffer[3]))
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                }
            }

            return false;
        }

        /// <summary>
        /// Checks every argument, then creates the file, truncating an existing one and allowing no
        /// sharing, before encoding begins. The stream is closed whether or not encoding succeeds.
        /// </summary>
        public static void Save(FastBitmap bitmap, string fileName, EncoderOptions options)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException("bitmap");
            }
            if (fileName == null)
            {
                throw new ArgumentNullException("filename");
            }
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }

            FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
            try
            {
                Jpeg2000Image.EncodeStream(bitmap, stream, options);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
        }

        /// <summary>
        /// Uses a fresh EncoderOptions.Default.
        /// </summary>
        public static void Save(FastBitmap bitmap, string fileName)
        {
            Jpeg2000Image.Save(bitmap, fileName, EncoderOptions.Default);
        }

        /// <summary>
        /// Writes to the caller's stream and leaves it open; disposing it stays the caller's job.
        /// </summary>
        public static void Save(FastBitmap bitmap, Stream stream, EncoderOptions options)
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

            Jpeg2000Image.EncodeStream(bitmap, stream, options);
        }

        public static void Save(FastBitmap bitmap, Stream stream)
        {
            Jpeg2000Image.Save(bitmap, stream, EncoderOptions.Default);
        }

        public static void Save(Bitmap bitmap, string fileName, EncoderOptions options)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException("bitmap");
            }
            if (fileName == null)
            {
                throw new ArgumentNullException("filename");
            }
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }

            FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
            try
            {
                Jpeg2000Image.Save(bitmap, stream, options);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
        }

        public static void Save(Bitmap bitmap, string fileName)
        {
            Jpeg2000Image.Save(bitmap, fileName, EncoderOptions.Default);
        }

        /// <summary>
        /// Copies the Bitmap into a temporary FastBitmap, encodes it, and disposes it in the
        /// finally block, so its native buffer is freed even when encoding fails.
        /// </summary>
        public static void Save(Bitmap bitmap, Stream stream, EncoderOptions options)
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

            FastBitmap temp = new FastBitmap(bitmap);
            try
            {
                Jpeg2000Image.Save(temp, stream, options);
            }
            finally
            {
                if (temp != null)
                {
                    temp.Dispose();
                }
            }
        }

        public static void Save(Bitmap bitmap, Stream stream)
        {
            Jpeg2000Image.Save(bitmap, stream, EncoderOptions.Default);
        }

        /// <summary>
        /// Looks the name up in the "&lt;namespace&gt;.Resources" resources of this assembly. A new
        /// ResourceManager is built on every call, and the result is null when no entry has that
        /// name.
        /// </summary>
        private static string GetResourceString(string name)
        {
            ResourceManager manager = new ResourceManager(string.Format("{0}.Resources", typeof(Jpeg2000Image).Namespace), Assembly.GetExecutingAssembly());
            return manager.GetString(name);
        }
    }

    public partial class OpenCv
    {
        // Methods
        public static void DrawContours(IntPtr source, int sourceStride, Size sourceSize, Color color, int thickness)
        {
            // Draws with External retrieval and no approximation, then passes the rest to the full
            // overload.
            OpenCv.DrawContours(source, sourceStride, sourceSize, ContourRetrievalMode.External, ContourApproximationMethod.None, color, thickness);
        }

        /// <summary>
        /// Finds contours with External retrieval and no approximation, giving one ContourInfo per
        /// contour.
        /// </summary>
        public static ContourInfo[] FindContours(IntPtr source, int sourceStride, Size sourceSize)
        {
            return OpenCv.FindContours(source, sourceStride, sourceSize, ContourRetrievalMode.External, ContourApproximationMethod.None);
        }
    }
}

