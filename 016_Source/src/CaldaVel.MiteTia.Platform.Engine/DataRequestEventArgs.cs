/*
 * Event data naming the requested data by an identifier string. The identifier is fixed at
 * construction and read-only.
 */
using System;

namespace CaldaVel.MiteTia.Platform.Engine
{
    public class DataRequestEventArgs : EventArgs
    {
        private String m_DataIdentifier;

        public DataRequestEventArgs(String dataIdentifier)
        {
            m_DataIdentifier = dataIdentifier;
        }

        public String DataIdentifier
        {
            get { return m_DataIdentifier; }
        }
    }
}
