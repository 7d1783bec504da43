using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZentaTia
{
    /// <summary>
    /// COM class behind ImageManager. ClassInterfaceType.None exposes no class interface, so
    /// members are reached through IImageManager, and DocumentOnReader is raised through the
    /// _IImageManagerEvents source interface.
    /// </summary>
    [Guid("B5A4FE7B-0567-4CA0-A0A3-58FA1A061951")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ComSourceInterfaces("ZentaTia._IImageManagerEvents\0\0")]
    [ComImport]
    public class ImageManagerClass : IImageManager, ImageManager, _IImageManagerEvents_Event
    {
        /// <summary>
        /// Adding a handler goes through the event provider, which advises the COM object's
        /// connection point once for each handler.
        /// </summary>
        public virtual extern event _IImageManagerEvents_DocumentOnReaderEventHandler DocumentOnReader;
        /// <summary>
        /// Every member is runtime-implemented, so each call is forwarded to the COM object. String
        /// arguments cross as BSTRs.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void init([In] [MarshalAs(UnmanagedType.BStr)] string ipAddress, [In] [MarshalAs(UnmanagedType.BStr)] string deviceID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void unInit();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern tDocumentOnReaderState isDocumentOnReader();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void startDocumentDetection();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void stopDocumentDetection();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void captureSingle([In] uint imageType);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern DocumentImage getImage([In] uint imageType);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void resetCaptureState([In] uint imageType);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void resetAllCaptureStates();
        /// <summary>
        /// Returns a uint image type, the same kind of value the imageType parameters of the other
        /// members take.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern uint registerImageType([In] [MarshalAs(UnmanagedType.BStr)] string typeName, [In] tImageBaseType baseType);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void unregisterImageType([In] uint imageType);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CaptureSettings getCaptureSettings([In] uint imageType);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern uint getImageTypeByName([In] [MarshalAs(UnmanagedType.BStr)] string typeName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern bool supportsFeature([In] tImageManagerFeature feature);
    }
}
