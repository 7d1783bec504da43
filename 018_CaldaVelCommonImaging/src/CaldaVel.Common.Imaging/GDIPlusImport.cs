using System;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Drawing;

namespace CaldaVel.Common.Imaging
{
    /// <summary>
    /// This class is a wrapper around the underlying GDI+ DLL exposed by Microsoft
    /// via the gdiplus.dll native Win32 DLL.  Here we map all needed function calls
    /// to their managed counterparts.
    /// </summary>
    public class GDIPlusImport
    {

        /// <summary>
        /// Status codes returned by the underlying GDI+ calls
        /// </summary>
        public enum Status
        {
            /// <summary>
            /// The numbers follow the native GDI+ Status enumeration and are returned directly by
            /// the imports below. Renumbering any member would misread the results.
            /// </summary>
            Ok = 0,
            /// <summary>
            /// This is an alias with the same value as Ok, so both names compare equal.
            /// </summary>
            Status_Ok = Ok,
            GenericError = 1,
            InvalidParameter = 2,
            OutOfMemory = 3,
            ObjectBusy = 4,
            InsufficientBuffer = 5,
            NotImplemented = 6,
            Win32Error = 7,
            WrongState = 8,
            Aborted = 9,
            FileNotFound = 10,
            ValueOverflow = 11,
            AccessDenied = 12,
            UnknownImageFormat = 13,
            FontFamilyNotFound = 14,
            FontStyleNotFound = 15,
            NotTrueTypeFont = 16,
            UnsupportedGdiplusVersion = 17,
            GdiplusNotInitialized = 18,
            PropertyNotFound = 19,
            PropertyNotSupported = 20
        }

        /// <summary>
        /// Define startup structure to hold token value
        /// </summary>
        #region GdiplusStartupInput
        [StructLayout(LayoutKind.Sequential)]
        public struct GdiplusStartupInput
        {
            /// <summary>
            /// The field order and widths must match the native startup input structure, because
            /// the struct is marshalled sequentially as it stands. Adding, removing or reordering
            /// fields changes what GDI+ reads.
            /// </summary>
            private UInt32 GdiplusVersion;
            private IntPtr DebugEventCallback;
            private Int32 SuppressBackgroundThread;
            private Int32 SuppressExternalCodecs;

            public static GdiplusStartupInput MakeGdiplusStartupInput()
            {
                GdiplusStartupInput result = new GdiplusStartupInput();
                // Version 1 is the value that matches this four-field layout.
                result.GdiplusVersion = 1;
                result.DebugEventCallback = System.IntPtr.Zero;
                // Zero lets GDI+ run its own background thread. In that case the notification
                // hooks in the output structure are not needed.
                result.SuppressBackgroundThread = 0;
                // Zero keeps the external image codecs available.
                result.SuppressExternalCodecs = 0;
                return result;
            }
        }
        #endregion

        /// <summary>
        /// Define output structure to hold notification hooks
        /// </summary>
        #region GdiplusStartupOutput
        [StructLayout(LayoutKind.Sequential)]
        public struct GdiplusStartupOutput
        {
            /// <summary>
            /// GDI+ fills these hooks only when the background thread is suppressed. With the input
            /// built here they stay zero.
            /// </summary>
            private IntPtr NotificationHook;
            private IntPtr NotificationUnhook;

            public static GdiplusStartupOutput MakeGdiplusStartupOutput()
            {
                GdiplusStartupOutput result = new GdiplusStartupOutput();
                // The chained assignment zeroes both hooks before the structure is passed by
                // reference.
                result.NotificationUnhook = result.NotificationHook = System.IntPtr.Zero;
                return result;
            }
        }
        #endregion

        /// <summary>
        /// Starts up and shuts down the native GDI+ library.
        /// </summary>
        [DllImport("gdiplus.dll", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern Status GdiplusStartup(ref UInt64 token, ref GdiplusStartupInput input, ref GdiplusStartupOutput output);
        [DllImport("gdiplus.dll", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern void GdiplusShutdown(ref UInt64 token);
        /// <summary>
        /// This binds the same native entry point as GdiplusShutdown, but passes the token by value
        /// as a pointer-sized integer.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdiplusShutdown", ExactSpelling = true, SetLastError = true)]
        private static extern void GdiplusShutdownByValue(UIntPtr token);

        /// <summary>
        /// Allocate a block of unmanaged memory. Warning: This memory MUST be
        /// freed manually by the caller using the GdipFree function
        /// </summary>
        /// <param name="size">Size of the memory block to allocate</param>
        /// <returns>Pointer to memory block allocated</returns>
        [DllImport("gdiplus.dll")]
        public static extern IntPtr GdipAlloc(Int32 size);

        /// <summary>
        /// Free memory allocated by the GDI+ library
        /// </summary>
        /// <param name="ptr">Pointer to a block of memory to free</param>
        [DllImport("gdiplus.dll")]
        public static extern void GdipFree(IntPtr ptr);

        /// <summary>
        /// Create a bitmap based on a provided native memory pointer
        /// </summary>
        /// <param name="width">Width of the scanline to create</param>
        /// <param name="height">Height of the scanline to create</param>
        /// <param name="stride">Stride of the scanline to create</param>
        /// <param name="format">Bitfield style describing each pixel</param>
        /// <param name="scan0">Scanline 0 as a pointer</param>
        /// <param name="bitmap">Resulting bitmap (out)</param>
        /// <returns>A status indicating the results of the call</returns>
        [DllImport("gdiplus.dll")]
        public static extern Status GdipCreateBitmapFromScan0(Int32 width, Int32 height, Int32 stride, PixelFormat format, IntPtr scan0, out IntPtr bitmap);

        /// <summary>
        /// Gets the width of the specified image.
        /// </summary>
        /// <param name="image">Image object for which to retrieve a value.</param>
        /// <param name="width">Receives the width of the image.</param>
        /// <returns>A status indicating the results of the call</returns>
        [DllImport("gdiplus.dll")]
        public static extern Status GdipGetImageWidth(IntPtr image, out Int32 width);

        /// <summary>
        /// Gets the height of the specified image.
        /// </summary>
        /// <param name="image">Image object for which to retrieve a value.</param>
        /// <param name="height">Receives the height of the image.</param>
        /// <returns>A status indicating the results of the call</returns>
        [DllImport("gdiplus.dll")]
        public static extern Status GdipGetImageHeight(IntPtr image, out Int32 height);

        /// <summary>
        /// Gets the horizontal resolution, in dots per inch, of the specified image.
        /// </summary>
        /// <param name="image">bject for which to retrieve a value.</param>
        /// <param name="resolution">Receives the horizontal resolution of the image.</param>
        /// <returns>A status indicating the results of the call</returns>
        [DllImport("gdiplus.dll")]
        public static extern Status GdipGetImageHorizontalResolution(IntPtr image, out float resolution);

        /// <summary>
        /// Gets the vertical resolution, in dots per inch, of the specified image.
        /// </summary>
        /// <param name="image">Image object for which to retrieve a value.</param>
        /// <param name="resolution">Receives the vertical resolution of the image.</param>
        /// <returns>A status indicating the results of the call</returns>
        [DllImport("gdiplus.dll")]
        public static extern Status GdipGetImageVerticalResolution(IntPtr image, out float resolution);

        /// <summary>
        /// Gets the pixel format of the specified image.
        /// </summary>
        /// <param name="image">Image object for which to retrieve a value.</param>
        /// <param name="format">Receives the pixel format of the image.</param>
        /// <returns>A status indicating the results of the call</returns>
        [DllImport("gdiplus.dll")]
        public static extern Status GdipGetImagePixelFormat(IntPtr image, out PixelFormat format);

        /// <summary>
        /// Locks a rectangular portion of a Bitmap object into system memory for reading and/or writing.
        /// </summary>
        /// <param name="bitmap">Bitmap object to lock.</param>
        /// <param name="rect">Rectangle structure that specifies the portion of the Bitmap object to lock.</param>
        /// <param name="flags">Flags that indicate the read/write access to use with the bitmap. Defining vales for the PixelFormat enumerator.</param>
        /// <param name="format">Format of the pixel data in the bitmap object.</param>
        /// <param name="bitmapData">Retrieves a BitmapData structure that contains information about the locked portion of the bitmap such as stride and pointer to the scanline 0 memory.</param>
        /// <returns>A status indicating the results of the call.</returns>
        [DllImport("gdiplus.dll")]
        public static extern Status GdipBitmapLockBits(IntPtr bitmap, ref Rectangle rect, ImageLockMode flags, PixelFormat format, [In, Out] BitmapData bitmapData);

        /// <summary>
        /// Unlocks a Bitmap object from system memory.
        /// </summary>
        /// <param name="bitmap">Bitmap object to unlock.</param>
        /// <param name="bitmapData">BitmapData that was previously used in a call to the GdipBitmapLockBits function.</param>
        /// <returns>A status indicating the results of the call</returns>
        [DllImport("gdiplus.dll")]
        public static extern Status GdipBitmapUnlockBits(IntPtr bitmap, BitmapData bitmapData);

        /// <summary>
        /// Keeps the handle to the GDI+ library to pass to shutdown routine
        /// </summary>
        internal static ulong GdiPlusToken = 0;

        /// <summary>
        /// Initilaizes the GDI Plus engine
        /// </summary>
        public static void GDIPlusStartup()
        {
            // Both structures are built fresh on every call, so no state from an earlier startup
            // is reused.
            GdiplusStartupInput input = GdiplusStartupInput.MakeGdiplusStartupInput();
            GdiplusStartupOutput output = GdiplusStartupOutput.MakeGdiplusStartupOutput();
            // The token written here into GdiPlusToken is the one GDIPlusShutdown hands back. A
            // second startup overwrites it.
            GdiplusStartup(ref GdiPlusToken, ref input, ref output);
        }

        /// <summary>
        /// Shuts-down the GDI Plus engine
        /// </summary>
        public static void GDIPlusShutdown()
        {
            // In a 32-bit process, new UIntPtr(UInt64) throws OverflowException if the token does
            // not fit in 32 bits.
            GdiplusShutdownByValue(new UIntPtr(GdiPlusToken));
        }

        /// <summary>
        /// CppBitmap structure for native data packing/unpacking
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CppBitmap
        {
            /// <summary>
            /// The fields are read in declaration order when unpacking native data, so their order
            /// and sizes must stay as they are.
            /// </summary>
            public Int32 vTable;            // if non-null, this an overloaded class
            public IntPtr nativeImage;      // the actual image of type Gdiplus::Bitmap
            public Status lastResult;       // the last result code of the native call
            public Status loadStatus;       // the last result code returned from load
        };
    }
}
