using System.Runtime.InteropServices;

namespace ZentaTia
{
    /// <summary>Managed event interface of the _IImageManagerEvents source interface.</summary>
    [ComEventInterface(typeof(_IImageManagerEvents), typeof(_IImageManagerEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface _IImageManagerEvents_Event
    {
        /// <summary>
        /// Adding or removing a handler is routed to _IImageManagerEvents_EventProvider, named in
        /// ComEventInterface.
        /// </summary>
        event _IImageManagerEvents_DocumentOnReaderEventHandler DocumentOnReader;
    }
}
