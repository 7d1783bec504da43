/*
 * Event data that carries two lightings to compare and lets a handler report back, through a
 * settable flag, whether they are equivalent.
 */
using System;
using CaldaVel.MiteTia.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
    public class CompareLightingEventArgs : EventArgs
    {
        DocumentLighting m_Lighting1;
        DocumentLighting m_Lighting2;
        Boolean m_Equivalent;

        public CompareLightingEventArgs(DocumentLighting lighting1, DocumentLighting lighting2)
        {
            m_Lighting1 = lighting1;
            m_Lighting2 = lighting2;
        }

        public DocumentLighting Lighting1
        {
            get { return m_Lighting1; }
        }

        public DocumentLighting Lighting2
        {
            get { return m_Lighting2; }
        }

        /// <summary>
        /// The constructor never assigns this, so it reads false unless a handler sets it to true.
        /// </summary>
        public Boolean Equivalent
        {
            get { return m_Equivalent; }
            set { m_Equivalent = value; }
        }
    }
}
