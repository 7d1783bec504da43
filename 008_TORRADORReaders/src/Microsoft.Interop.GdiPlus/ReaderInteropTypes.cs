using System;
using System.Runtime.InteropServices;

namespace Microsoft.Interop.GdiPlus
{
    //===============================================================================

    // GdiplusImaging.h

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct Bitmap
    {
        /// <summary>
        /// Pack = 1 removes all padding, so each field sits right after the previous one.
        /// Reordering, inserting or resizing a field shifts every later offset.
        /// </summary>
        public IntPtr vTable;
        public IntPtr nativeImage;
        public GpStatus lastResult;
        public GpStatus loadStatus;
    };

    /// <summary>
    /// Data for image locking
    /// Private used only
    /// </summary>		
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct BitmapData
    {
        public Int32 Width;             // The pixel width of the input bitmap
        public Int32 Height;            // The pixel height of the input bitmap
        public Int32 Stride;            // Byte offset between the data of two consecutive rows of the destination buffer 
                                    // (stride) should be passed to this function. The value can be the number of bytes 
                                    // per scan line (the rest of the last byte of the scan line is used for padding) 
                                    // multiplied by (topDown? 1:-1). The sign of this value must match the topDown member 
                                    // of the Gdiplus::Rect structure associated with the destination buffer. 
                                    // For a 1-bit-per-pixel conversion, the stride value must be a multiple of 4. 
                                    // For a 4-bit-per-pixel conversion, the stride value must be a multiple of 2. 
                                    // For an 8-bit-per-pixel conversion, the stride value must be a multiple of 4. 
                                    // These requirements are for cross-platform compatibility.

        public System.Drawing.Imaging.PixelFormat PixelFormat;      // Specifies the actual pixel format of the input bitmap.
        /// <summary>
        /// Address of the first locked row. Move to a later row by adding Stride bytes, which may
        /// be negative.
        /// </summary>
        public IntPtr Scan0;            // The beginning of the output bitmap's data buffer.
        public IntPtr Reserved;         // Must be NULL.
    };

    // ImageLockMode
    internal enum ImageLockMode
    {
        /// <summary>
        /// These are bit flags. Read | Write = 3 requests a read-write lock.
        /// </summary>
        Read = 0x0001,
        Write = 0x0002,
        InputBuf = 0x0004,
    };

    //===============================================================================
}
