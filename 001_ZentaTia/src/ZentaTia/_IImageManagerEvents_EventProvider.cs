using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

namespace ZentaTia
{
    internal sealed partial class _IImageManagerEvents_EventProvider : _IImageManagerEvents_Event, IDisposable
    {
        /// <summary>
        /// The container is set at construction. The connection point is looked up only when the
        /// first handler is added.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Finds the connection point for the events interface and starts an empty sink list. This
        /// runs on the first add, and again after the last handler has been removed.
        /// </summary>
        private void Init()
        {
            IConnectionPoint connectionPoint = null;
            Guid iid_IImageManagerEvents = new Guid(new byte[]
            {
                21,
                83,
                234,
                209,
                179,
                211,
                89,
                75,
                138,
                170,
                127,
                210,
                110,
                118,
                253,
                8
            });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref iid_IImageManagerEvents, out connectionPoint);
            this.m_ConnectionPoint = connectionPoint;
            this.m_aEventSinkHelpers = new ArrayList();
        }
        public void add_DocumentOnReader(_IImageManagerEvents_DocumentOnReaderEventHandler handler)
        {
            object syncRoot;
            // Locking on this keeps the sink list and the connection point consistent when
            // handlers are added and removed concurrently.
            Monitor.Enter(syncRoot = this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                // Each handler gets its own sink and Advise cookie, so adding the same handler
                // twice advises twice.
                _IImageManagerEvents_SinkHelper sinkHelper = new _IImageManagerEvents_SinkHelper();
                int dwCookie = 0;
                this.m_ConnectionPoint.Advise(sinkHelper, out dwCookie);
                // The cookie is kept so that removal can Unadvise exactly this sink.
                sinkHelper.m_dwCookie = dwCookie;
                sinkHelper.m_DocumentOnReaderDelegate = handler;
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
        }
        public void remove_DocumentOnReader(_IImageManagerEvents_DocumentOnReaderEventHandler handler)
        {
            object syncRoot;
            Monitor.Enter(syncRoot = this);
            try
            {
                if (m_aEventSinkHelpers != null)
                {
                    int count = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            _IImageManagerEvents_SinkHelper sinkHelper =
                                (_IImageManagerEvents_SinkHelper)m_aEventSinkHelpers[index];
                            // Only the first sink whose delegate equals the handler is removed. A
                            // handler that was never added is ignored.
                            if (
                                sinkHelper.m_DocumentOnReaderDelegate != null &&
                                sinkHelper.m_DocumentOnReaderDelegate.Equals(handler) ==
                                true)
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                // count was read before RemoveAt, so count <= 1 means the list is
                                // now empty. The connection point is released and set to null so
                                // the next add runs Init again.
                                if (count <= 1)
                                {
                                    Marshal.ReleaseComObject(m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    m_aEventSinkHelpers = null;
                                }

                                break;
                            }

                            index++;
                        } while (index < count);
                    }
                }
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
        }
        public _IImageManagerEvents_EventProvider(object pConnectionPointContainer)
        {
            this.m_ConnectionPointContainer = (IConnectionPointContainer)pConnectionPointContainer;
        }

        event _IImageManagerEvents_DocumentOnReaderEventHandler _IImageManagerEvents_Event.DocumentOnReader
        {
            add { add_DocumentOnReader(value); }
            remove { remove_DocumentOnReader(value); }
        }

        public void Dispose()
        {
            // Only suppresses finalization. Advised sinks are released by removing their handlers.
            GC.SuppressFinalize(this);
        }
    }
}
