/*
 * Event data describing an image request: which document side, under which lighting, and with
 * which capture settings.
 */
using System;
using CaldaVel.MiteTia.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
    public class ImageRequestEventArgs : EventArgs
    {
        private DocumentSide m_Side;
        private DocumentLighting m_Lighting;
        private DocumentCaptureSettings m_Settings;

        public ImageRequestEventArgs(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings)
        {
            m_Side = side;
            m_Lighting = lighting;
            m_Settings = settings;
        }

        public DocumentSide Side
        {
            get { return m_Side; }
        }

        public DocumentLighting Lighting
        {
            get { return m_Lighting; }
        }

        /// <summary>
        /// All three values are fixed at construction and exposed read-only, and nothing checks
        /// them.
        /// </summary>
        public DocumentCaptureSettings Settings
        {
            get { return m_Settings; }
        }
    }
}
