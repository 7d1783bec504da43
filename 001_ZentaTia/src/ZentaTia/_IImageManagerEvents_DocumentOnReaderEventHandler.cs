using System.Runtime.InteropServices;

namespace ZentaTia
{
    /// <summary>
    /// Managed-only handler type. ComVisible(false) keeps it hidden from COM.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IImageManagerEvents_DocumentOnReaderEventHandler([In] tDocumentOnReaderState onReader);
}
