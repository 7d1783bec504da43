using System;
using CaldaVel.MiteTia.SDK;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Class that carries platform status event related data.
    /// </summary>
    public class PlatformStatusEventArgs : EventArgs
    {
        /// <summary>
        /// The old and new states are fixed at construction, so handlers can compare them to see
        /// the transition even if the platform state has changed since. Nothing checks that the two
        /// differ.
        /// </summary>
        private PlatformState m_OldStatus;
        private PlatformState m_NewStatus;

        /// <summary>
        /// Class that constructs platform status event instance.
        /// Initializes both old and new status with passed platform state parameters respectively.
        /// </summary>
        public PlatformStatusEventArgs(PlatformState oldStatus, PlatformState newStatus)
        {
            m_OldStatus = oldStatus;
            m_NewStatus = newStatus;
        }

        /// <summary>
        /// Get on this property to retrieve old platform status.
        /// </summary>
        public PlatformState OldPlatformStatus
        {
            get { return m_OldStatus; }
        }

        /// <summary>
        /// Get on this property to retrieve new platform status.
        /// </summary>
        public PlatformState NewPlatformStatus
        {
            get { return m_NewStatus; }
        }
    }
}
