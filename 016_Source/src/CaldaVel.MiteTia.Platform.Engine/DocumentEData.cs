using System;
using System.Threading;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Class that holds a document's e-data and signals when it becomes available.
    /// </summary>
    public class DocumentEData : IDisposable
    {
        private String m_EDataIdentifier;
        private Object m_Data;
        /// <summary>
        /// A manual reset event stays signalled once set. It releases every current and later
        /// waiter until ResetWait is called.
        /// </summary>
        private ManualResetEvent m_EDataAvailableEvent;

        public DocumentEData(String eDataIdentifier)
        {
            m_EDataIdentifier = eDataIdentifier;
            m_EDataAvailableEvent = new ManualResetEvent(false);
        }

        ~DocumentEData()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose and the finalizer run the same cleanup. A second call does nothing to the event
        /// because it is nulled after its first disposal.
        /// </summary>
        private void Dispose(Boolean disposing)
        {
            m_EDataIdentifier = null;
            m_Data = null;
            if (m_EDataAvailableEvent != null)
            {
                m_EDataAvailableEvent.Dispose();
                m_EDataAvailableEvent = null;
            }
        }

        /// <summary>
        /// Get and Set on this property to control EData and set an EDataAvailable
        /// event.
        /// </summary>
        public Object Data
        {
            get { return m_Data; }
            set
            {
                // A null value keeps any earlier data but still signals. A waiter then wakes with
                // Data unchanged, which is null if it was never set.
                if (value != null)
                {
                    m_Data = value;
                }

                // After Dispose the event is null, so setting Data, waiting or cancelling must not
                // happen once the object is disposed.
                m_EDataAvailableEvent.Set();
            }
        }

        /// <summary>
        /// Get on this property to retrieve EData identifier.
        /// </summary>
        public String EDataIdentifier
        {
            get { return m_EDataIdentifier; }
        }

        /// <summary>
        /// Method that releases any wait for the EData by setting the
        /// available event.
        /// </summary>
        internal void CancelWait()
        {
            m_EDataAvailableEvent.Set();
        }

        /// <summary>
        /// MiteTia Engine function that resets the data available event
        /// through manual reset class.
        /// </summary>
        internal void ResetWait()
        {
            m_EDataAvailableEvent.Reset();
        }

        /// <summary>
        /// Assure Engine method that waits for 30 seconds for the event to be set, 
        /// and throws platform exception only if data is not available for that particular 
        /// time with EData identifier.
        /// </summary>
        internal void WaitForEData()
        {
            // hard coded for 30 seconds
            if (!m_EDataAvailableEvent.WaitOne(TimeSpan.FromMilliseconds(30000), false))
            {
                // Signalling here releases other threads waiting on the same e-data, so they do
                // not each wait out their own 30 seconds.
                this.CancelWait();
                throw new CaldaVelException("DocumentEData.WaitForEData:  Timeout occurred waiting for e-Data {0}",
                    EDataIdentifier);
            }

            // Being signalled without data, through a null assignment or CancelWait, is only
            // logged. Callers must check Data for null themselves.
            if (Data == null)
            {
                Log.Debug("DocumentEData:  E-Data {0} is not available", EDataIdentifier);
            }
        }

        /// <summary>
        /// Get on this property to retrieve EData available signal.
        /// </summary>
        internal WaitHandle EDataAvailableSignal
        {
            // Exposes the event so callers can wait on several e-data items together.
            get { return m_EDataAvailableEvent; }
        }
    }
}
