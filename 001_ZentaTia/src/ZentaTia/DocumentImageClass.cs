using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZentaTia
{
    /// <summary>
    /// Creatable COM class for one image. ComConversionLoss marks native signatures that the IntPtr
    /// parameters below only approximate.
    /// </summary>
    [Guid("EDE94B83-4D5B-46F7-8A5A-47D690C156E3")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComConversionLoss]
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class DocumentImageClass : IDocumentImage, DocumentImage
    {
        /// <summary>
        /// Each IntPtr goes by value, so the native side can write through it but cannot replace
        /// it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void getImageData(out int pSize, [Out] IntPtr ppImageBuffer);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void getImageAsBMP(out int pSize, [Out] IntPtr ppImage);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void releaseImageBuffer([In] [Out] IntPtr ppImageBuffer);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern DocumentImage cut([In] double left, [In] double top, [In] double width, [In] double height);
    }
}
