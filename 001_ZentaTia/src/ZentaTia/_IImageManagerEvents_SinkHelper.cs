using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZentaTia
{
    /// <summary>
    /// Receives native event calls and forwards them to the managed delegate.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _IImageManagerEvents_SinkHelper : _IImageManagerEvents
    {
        public _IImageManagerEvents_DocumentOnReaderEventHandler m_DocumentOnReaderDelegate;
        public int m_dwCookie;
        public void DocumentOnReader(tDocumentOnReaderState onReader)
        {
            // When no delegate is attached, the event is dropped without any error.
            if (m_DocumentOnReaderDelegate != null)
            {
                m_DocumentOnReaderDelegate(onReader);
                return;
            }
        }

        internal _IImageManagerEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_DocumentOnReaderDelegate = null;
        }
    }
}
