using System;
using System.Collections;
using System.Drawing;
using System.Runtime.Serialization;
using CaldaVel.MiteTia.SDK.Text;

namespace CaldaVel.MiteTia.SDK.TransactionDocument
{
    /// <summary>
    /// A region clipped from a document image (portrait, signature, MRZ ...), with its text.
    /// </summary>
    [DataContract(Name = "w", Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK")]
    [KnownType(typeof(DocumentElement))]
    [KnownType(typeof(DocumentRegionText))]
    [KnownType(typeof(Rectangle))]
    public class DocumentRegion : DocumentObject, IDisposable
    {
        /// <summary>
        /// Member names "a" to "e" are the serialized form; keep them stable.
        /// </summary>
        [DataMember(Name = "a")]
        private Rectangle m_Rectangle;
        [DataMember(Name = "b")]
        private DocumentElement m_DocumentElement;
        [DataMember(Name = "c")]
        private DocumentRegionText m_Text;
        [DataMember(Name = "d")]
        internal string m_SharedMemoryName;
        [DataMember(Name = "e")]
        internal int m_SharedMemoryBytes;
        [IgnoreDataMember]
        private Bitmap m_Bitmap;

        /// <summary>
        /// Passes an empty shared-memory name and zero bytes, so Bitmap stays null.
        /// </summary>
        public DocumentRegion(string id, string name, Rectangle clipRectangle, DocumentElement element, DocumentRegionText text, ArrayList references)
            : this(id, name, clipRectangle, element, text, references, string.Empty, 0)
        {
        }

        public DocumentRegion(string id, string name, Rectangle clipRectangle, DocumentElement element, DocumentRegionText text, ArrayList references, string sharedMemoryName, int sharedMemoryBytes)
            : base(id, name, references)
        {
            m_Rectangle = clipRectangle;
            m_DocumentElement = element;
            m_Text = text;
            m_SharedMemoryName = sharedMemoryName;
            m_SharedMemoryBytes = sharedMemoryBytes;
        }

        /// <summary>
        /// Gets the rectangle of the region in its document image.
        /// </summary>
        public Rectangle Rectangle
        {
            get { return m_Rectangle; }
        }

        /// <summary>
        /// Gets the document element the region shows.
        /// </summary>
        public DocumentElement DocumentElement
        {
            get { return m_DocumentElement; }
        }

        /// <summary>
        /// Gets the text read in the region.
        /// </summary>
        public DocumentRegionText Text
        {
            get { return m_Text; }
        }

        /// <summary>
        /// Gets the bitmap of the region, or null when the platform sent none.
        /// </summary>
        public Bitmap Bitmap
        {
            get
            {
                // Loads only when a name and a positive size were given. Unlike DocumentImage, no
                // rotation correction is applied.
                if (m_Bitmap == null && !string.IsNullOrEmpty(m_SharedMemoryName) && m_SharedMemoryBytes > 0)
                {
                    try
                    {
                        // A failed load is traced and swallowed; m_Bitmap stays null and the next
                        // get retries.
                        m_Bitmap = SharedBitmapInfo.GetBitmapFromSharedMemory(m_SharedMemoryName, m_SharedMemoryBytes);
                    }
                    catch (Exception ex)
                    {
                        ApplicationTrace.WriteLine(System.Diagnostics.TraceLevel.Error, ex);
                    }
                }
                return m_Bitmap;
            }
        }

        /// <summary>
        /// Only attaches the document; the bitmap is loaded lazily by Bitmap.
        /// </summary>
        internal void Initialize(Document document)
        {
            Document = document;
        }

        public void Dispose()
        {
            // Clearing the field lets a later Bitmap get load the region again from shared memory.
            if (m_Bitmap != null)
            {
                m_Bitmap.Dispose();
                m_Bitmap = null;
            }
            GC.SuppressFinalize(this);
        }
    }
}
