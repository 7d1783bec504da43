using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZentaTia
{
    /// <summary>
    /// Main reader interface. Members are vtable slots in this exact order, and every failing
    /// HRESULT becomes a COMException rather than a return code.
    /// </summary>
    [Guid("8E7E8EC6-05D3-48FA-87C7-E771A2CBD665")]
    [TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FNonExtensible)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IImageManager
    {
        /// <summary>
        /// Both strings cross as BSTRs, and a managed null becomes a null BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void init([In] [MarshalAs(UnmanagedType.BStr)] string ipAddress, [In] [MarshalAs(UnmanagedType.BStr)] string deviceID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void unInit();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        tDocumentOnReaderState isDocumentOnReader();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void startDocumentDetection();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void stopDocumentDetection();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void captureSingle([In] uint imageType);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        DocumentImage getImage([In] uint imageType);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void resetCaptureState([In] uint imageType);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void resetAllCaptureStates();

        /// <summary>
        /// Returns the uint handle that the other imageType parameters take. getImageTypeByName
        /// looks a handle up by the same name.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        uint registerImageType([In] [MarshalAs(UnmanagedType.BStr)] string typeName, [In] tImageBaseType baseType);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void unregisterImageType([In] uint imageType);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        CaptureSettings getCaptureSettings([In] uint imageType);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        uint getImageTypeByName([In] [MarshalAs(UnmanagedType.BStr)] string typeName);
        /// <summary>
        /// The bool crosses as VARIANT_BOOL, the default for booleans on COM interfaces.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool supportsFeature([In] tImageManagerFeature feature);
    }
}
