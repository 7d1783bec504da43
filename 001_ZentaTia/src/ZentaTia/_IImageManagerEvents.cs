using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZentaTia
{
    /// <summary>
    /// Outgoing event interface, called by the native manager and implemented by the sink helper.
    /// </summary>
    [Guid("D1EA5315-D3B3-4B59-8AAA-7FD26E76FD08")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface _IImageManagerEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void DocumentOnReader([In] tDocumentOnReaderState onReader);
    }
}
