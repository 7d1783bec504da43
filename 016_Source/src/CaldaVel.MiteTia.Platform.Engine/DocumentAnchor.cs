using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.Common;
using static CaldaVel.Common.Measure;
using System;
using System.Drawing;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Class that holds a document anchor: its library anchor, its position
    /// in pixels and in measured units, and its results.
    /// </summary>
    public class DocumentAnchor : IDisposable
    {
        /// <summary>
        /// Wraps a library anchor with its located position and results. Dispose releases the
        /// results.
        /// </summary>
        private DocumentLibrary.Anchor m_LibraryAnchor;
        private Object m_Results;

        /// <summary>
        /// A new GUID for each instance; it is not taken from the library anchor.
        /// </summary>
        private String m_Id = Guid.NewGuid().ToString();
        private Point m_PositionInPixels = Point.Empty;
        private PointM m_Position = PointM.Empty;

        /// <summary>
        /// DocumentAnchor Engine Instance constructor.
        /// </summary>
        public DocumentAnchor()
        {
        }

        /// <summary>
        /// DocumentAnchor Engine Instance constructor.
        /// </summary>
        /// <param name="libraryAnchor"></param>
        public DocumentAnchor(DocumentLibrary.Anchor libraryAnchor)
        {
            if (libraryAnchor == null)
            {
                throw new CaldaVelException("Cannot construct DocumentAnchor with null anchor");
            }
            m_LibraryAnchor = libraryAnchor;
        }

        public void Dispose()
        {
            // Results are disposed only when they implement IDisposable. Both references are then
            // cleared, so Name can no longer be read.
            if (m_Results != null && m_Results is IDisposable)
            {
                ((IDisposable)m_Results).Dispose();
            }

            m_Results = null;
            m_LibraryAnchor = null;

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Get on this property to retrieve current Document Anchor ID.
        /// </summary>
        public String Id
        {
            get { return m_Id; }
        }

        /// <summary>
        /// Get on this property to retrieve current Document Anchor Name.
        /// </summary>
        public String Name
        {
            // Reads through the library anchor, so an instance made with the parameterless
            // constructor needs LibraryAnchor set first.
            get { return m_LibraryAnchor.Name; }
        }

        /// <summary>
        /// Get and set on this property to control library anchor.
        /// </summary>
        public DocumentLibrary.Anchor LibraryAnchor
        {
            get { return m_LibraryAnchor; }
            set { m_LibraryAnchor = value; }
        }

        /// <summary>
        /// Get on this property to retrieve the position in pixels.
        /// </summary>
        public Point PositionInPixels
        {
            get
            {
                // Until SetPosition stores a point other than (0,0), reading this throws.
                if (m_PositionInPixels == Point.Empty)
                {
                    throw new CaldaVelException("anchor position not available");
                }
                return m_PositionInPixels;
            }
            set { }
        }

        /// <summary>
        /// Get on this property to retrieve the measured position.
        /// </summary>
        public PointM Position
        {
            get { return m_Position; }
            set { }
        }

        /// <summary>
        /// Method sets the anchor position in pixels and as a measured position
        /// at the given resolution in pixels per inch.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="resolution">float resolution value</param>
        public void SetPosition(Point position, float resolution)
        {
            // The pixel point and the measured point are set together so they always describe the
            // same location. resolution is read as pixels per inch.
            m_PositionInPixels = position;
            m_Position = new PointM(position, resolution, ResolutionUnit.PixelsPerInch);
        }

        /// <summary>
        /// Get and set on this property to control document anchor result.
        /// </summary>
        public Object Results
        {
            get { return m_Results; }
            set { m_Results = value; }
        }
    }
}
