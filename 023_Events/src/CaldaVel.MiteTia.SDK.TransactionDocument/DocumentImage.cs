/*
 * Describes one captured image of a document side, keeping only a shared-memory name and byte
 * count in its serialized form and rebuilding the bitmap from them. The Bitmap getter loads the
 * image on first use through SharedBitmapInfo and then rotates it in place until the rotation
 * already applied matches RotationCorrection. Initialize attaches the owning Document and loads
 * the bitmap early, but rotation waits for the first Bitmap read. Dispose releases the bitmap and
 * clears it, so a later Bitmap read loads it again.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.Serialization;
using System.IO;
using System.Collections;

namespace CaldaVel.MiteTia.SDK.TransactionDocument
{
    /// <summary>
    /// The data member names are short wire names, so renaming one changes the serialized format.
    /// </summary>
    [DataContract(Name = "k", Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK")]
    [KnownType(typeof(DocumentSide))]
    public class DocumentImage : DocumentObject, IDisposable
    {
        [DataMember(Name = "a")]
        private DocumentSide m_Side;
        [DataMember(Name = "b")]
        private string m_CaptureSettings;
        /// <summary>
        /// This field is not serialized, so a deserialized image starts with no bitmap and loads it
        /// from shared memory.
        /// </summary>
        [IgnoreDataMember]
        private Bitmap m_Bitmap;
        [DataMember(Name = "c")]
        internal string m_SharedMemoryName;
        [DataMember(Name = "d")]
        internal int m_SharedMemoryBytes;
        [DataMember(Name = "e")]
        private int m_RotationCorrection;
        /// <summary>
        /// This field records the rotation the current bitmap already has. It is set by the loader
        /// and then by the Bitmap getter, and it is not serialized.
        /// </summary>
        [IgnoreDataMember]
        private int m_RotationCorrectionApplied = 0;

        /// <summary>
        /// Delegates with an empty shared-memory name, zero bytes and zero rotation correction.
        /// </summary>
        public DocumentImage(string id, DocumentSide side, string lighting, string captureSettings, ArrayList references)
            : this(id, side, lighting, captureSettings, references, string.Empty, 0, 0)
        {
        }

        /// <summary>
        /// The lighting value becomes the base object's Name, which is what the Lighting property
        /// returns.
        /// </summary>
        public DocumentImage(string id, DocumentSide side, string lighting, string captureSettings, ArrayList references, string sharedMemoryName, int sharedMemoryBytes, int rotationCorrection)
            : base(id, lighting, references)
        {
            m_Side = side;
            m_CaptureSettings = captureSettings;
            m_SharedMemoryName = sharedMemoryName;
            m_SharedMemoryBytes = sharedMemoryBytes;
            m_RotationCorrection = rotationCorrection;
        }

        ~DocumentImage()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Saves the document image bitmap
        /// </summary>
        /// <param name="filename">Must include file extension (.Bmp, .GIF, .PNG, .JPEG)</param>
        public void SaveBitmap(string filename)
        {
            // Bmp is used when there is no extension or when the extension matches no case below.
            ImageFormat imageFormat = ImageFormat.Bmp;
            string ext = Path.GetExtension(filename);

            if (ext != null)
            {
                ext = ext.ToLower();
                switch (ext)
                {
                    case ".bmp": imageFormat = ImageFormat.Bmp; break;
                    case ".emf": imageFormat = ImageFormat.Emf; break;
                    case ".exif": imageFormat = ImageFormat.Exif; break;
                    case ".gif": imageFormat = ImageFormat.Gif; break;
                    case ".ico":
                    case ".icon": imageFormat = ImageFormat.Icon; break;
                    case ".jpg":
                    case ".jpeg": imageFormat = ImageFormat.Jpeg; break;
                    case ".png": imageFormat = ImageFormat.Png; break;
                    case ".tif":
                    case ".tiff": imageFormat = ImageFormat.Tiff; break;
                    case ".wmf": imageFormat = ImageFormat.Wmf; break;
                    default: break;
                }
            }

            // Save goes through the Bitmap getter, so the first save can load the image and apply
            // pending rotation.
            Bitmap.Save(filename, imageFormat);
        }

        /// <summary>
        /// Gets the <code>DocumentSide</code> of the document image
        /// </summary>
        public DocumentSide Side
        {
            get { return m_Side; }
            internal set { m_Side = value; }
        }
        /// <summary>
        /// Gets the lighting condition associated with this image.  Coaxial, Reflective or Transmissive
        /// </summary>
        public string Lighting
        {
            get { return Name; }
        }
        /// <summary>
        /// Gets the capture settings associated with this image.
        /// </summary>
        public string CaptureSettings
        {
            get { return m_CaptureSettings; }
        }
        /// <summary>
        /// Gets a bitmap image of the document
        /// </summary>
        public Bitmap Bitmap
        {
            get
            {
                // A failed load is traced and m_Bitmap stays null, so the next read tries again.
                if (m_Bitmap == null)
                {
                    try
                    {
                        m_Bitmap = SharedBitmapInfo.GetBitmapFromSharedMemory(m_SharedMemoryName, m_SharedMemoryBytes, out m_RotationCorrectionApplied);
                    }
                    catch (Exception ex)
                    {
                        ApplicationTrace.WriteLine(System.Diagnostics.TraceLevel.Error, ex);
                    }
                }

                if (m_Bitmap != null && m_RotationCorrection != m_RotationCorrectionApplied)
                {
                    // The outer +360 and % 360 keep the difference in the range 0 to 359. For
                    // example, a target of 90 with 180 applied gives -90, then 270, so the bitmap
                    // rotates 270. A difference other than 90, 180 or 270 rotates nothing.
                    switch(((m_RotationCorrection - m_RotationCorrectionApplied) % 360 + 360) % 360)
                    {
                        case 90: m_Bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone); break;
                        case 180: m_Bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone); break;
                        case 270: m_Bitmap.RotateFlip(RotateFlipType.Rotate270FlipNone); break;
                    }

                    // The two values now match, so later reads skip rotation until
                    // RotationCorrection changes.
                    m_RotationCorrectionApplied = m_RotationCorrection;
                }

                return m_Bitmap;
            }
        }

        /// <summary>
        /// Used to deserialize document
        /// </summary>
        /// <param name="document"></param>
        internal void Initialize(Document document)
        {
            // Setting Document lets the base class resolve references through it.
            Document = document;

            if (m_Bitmap == null)
            {
                try
                {
                    m_Bitmap = SharedBitmapInfo.GetBitmapFromSharedMemory(m_SharedMemoryName, m_SharedMemoryBytes, out m_RotationCorrectionApplied);
                }
                catch (Exception ex)
                {
                    ApplicationTrace.WriteLine(System.Diagnostics.TraceLevel.Error, ex);
                }
            }
        }

        internal int RotationCorrection
        {
            get { return m_RotationCorrection; }
            set { m_RotationCorrection = value; }
        }

        /// <summary>
        /// Disposes and releases the contained image.
        /// </summary>
        /// <param name="disposing">True if disposing, false otherwise</param>
        private void Dispose(bool disposing)
        {
            // Clearing the field makes a later Bitmap read reload the image.
            if (m_Bitmap != null)
            {
                m_Bitmap.Dispose();
                m_Bitmap = null;
            }
        }
    }
}
