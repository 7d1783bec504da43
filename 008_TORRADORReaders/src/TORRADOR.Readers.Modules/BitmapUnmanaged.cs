/*
 * Declares a one-byte-packed struct whose two pointers and two GpStatus codes match, field for
 * field, the Bitmap struct in the GdiPlus interop namespace.
 */
using System;
using System.Runtime.InteropServices;

namespace TORRADOR.Readers.Modules
{
    using GpStatus = Microsoft.Interop.GdiPlus.GpStatus;
    using IntPtr = System.IntPtr;

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct BitmapUnmanaged
    {
        public IntPtr vTable;
        public IntPtr nativeImage;
        public GpStatus lastResult;
        public GpStatus loadStatus;
    }
}
