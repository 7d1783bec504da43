using System;
using System.Linq;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Class that carries platform error event related data.
    /// </summary>
    public class PlatformErrorEventArgs : EventArgs
    {
        /// <summary>
        /// The exception is stored exactly as passed, with no null check, so handlers should allow
        /// for a null Error.
        /// </summary>
        private Exception m_Error;

        /// <summary>
        /// Class that constructs platform error event instance.
        /// Initializes with Exception error.
        /// </summary>
        public PlatformErrorEventArgs(Exception error)
        {
            m_Error = error;
        }

        /// <summary>
        /// Get on this property to retrieve an exception from platform error event.
        /// </summary>
        public Exception Error
        {
            get { return m_Error; }
        }
    }
}
