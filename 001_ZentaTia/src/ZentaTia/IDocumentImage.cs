using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZentaTia
{
    
    /// <summary>
    /// IUnknown-only, with no IDispatch or late binding. Every call goes through vtable slots in
    /// declaration order.
    /// </summary>
    [Guid("77056D0F-9C28-4EEF-BD84-467B18B047E9")]
    [TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FNonExtensible)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComConversionLoss]
    [ComImport]
    public interface IDocumentImage
    {
        /// <summary>
        /// The native side fills pSize. The pointer argument is written through, never replaced.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void getImageData(out int pSize, [Out] IntPtr ppImageBuffer);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void getImageAsBMP(out int pSize, [Out] IntPtr ppImage);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void releaseImageBuffer([In] [Out] IntPtr ppImageBuffer);

        /// <summary>
        /// Returns a wrapped COM interface pointer, not a copy of the pixel data.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        DocumentImage cut([In] double left, [In] double top, [In] double width, [In] double height);
    }
}
