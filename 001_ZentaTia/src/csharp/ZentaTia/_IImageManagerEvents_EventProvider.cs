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
        private IConnectionPointContainer m_ConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;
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
            object obj;
            Monitor.Enter(obj = this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IImageManagerEvents_SinkHelper iImageManagerEvents_SinkHelper = new _IImageManagerEvents_SinkHelper();
                int dwCookie = 0;
                this.m_ConnectionPoint.Advise(iImageManagerEvents_SinkHelper, out dwCookie);
                iImageManagerEvents_SinkHelper.m_dwCookie = dwCookie;
                iImageManagerEvents_SinkHelper.m_DocumentOnReaderDelegate = handler;
                this.m_aEventSinkHelpers.Add(iImageManagerEvents_SinkHelper);
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }
        public void remove_DocumentOnReader(_IImageManagerEvents_DocumentOnReaderEventHandler handler)
        {
            object obj;
            Monitor.Enter(obj = this);
            try
            {
                if (m_aEventSinkHelpers != null)
                {
                    int count = m_aEventSinkHelpers.Count;
                    int num = 0;
                    if (0 < count)
                    {
                        do
                        {
                            _IImageManagerEvents_SinkHelper _IImageManagerEvents_SinkHelper =
                                (_IImageManagerEvents_SinkHelper)m_aEventSinkHelpers[num];
                            if (
                                _IImageManagerEvents_SinkHelper.m_DocumentOnReaderDelegate != null &&
                                _IImageManagerEvents_SinkHelper.m_DocumentOnReaderDelegate.Equals(handler) ==
                                true)
                            {
                                m_aEventSinkHelpers.RemoveAt(num);
                                m_ConnectionPoint.Unadvise(_IImageManagerEvents_SinkHelper.m_dwCookie);
                                if (count <= 1)
                                {
                                    Marshal.ReleaseComObject(m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    m_aEventSinkHelpers = null;
                                }

                                break;
                            }

                            num++;
                        } while (num < count);
                    }
                }
            }
            finally
            {
                Monitor.Exit(obj);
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
            GC.SuppressFinalize(this);
        }
    }
}
