using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Description;
using DocumentSide = CaldaVel.MiteTia.Common.DocumentSide;

namespace CaldaVel.MiteTia.Platform.Engine.Data
{
    /// <summary>
    /// Class that creates MiteTiaEngine Document entity.
    /// </summary>
    public class Document : IDisposable
    {
        /// <summary>
        /// This object instance is used to synchronize engine/sdk updates to the document.
        /// </summary>
        public readonly object SyncRoot = new object();

        private MiteTiaEngine m_Engine;
        private DocumentInfo m_DocumentInfo;
        private ClassificationDetails m_ClassificationDetails;
        private DocumentImageCollection m_Images = new DocumentImageCollection();
        private DocumentEDataCollection m_EData = new DocumentEDataCollection();
        private DocumentRegionCollection m_Regions = new DocumentRegionCollection();
        private DocumentFieldCollection m_Fields = new DocumentFieldCollection();
        private DocumentAuthenticationCollection m_Authentications = new DocumentAuthenticationCollection();
        private Dictionary<String, DocumentField> m_FieldsDuringClassification = new Dictionary<String, DocumentField>();
        private ServiceHost m_ServiceHost;
        private Boolean m_Disposed;


        /// <summary>
        /// Creates MiteTiaEngine Document instance.
        /// Constructs Document Information, Classification details,
        /// and a Dictionary of location images per document side.
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="readerInfo"></param>
        public Document(MiteTiaEngine engine, DocumentReaderInfo readerInfo)
        {
            m_Engine = engine;

            m_DocumentInfo = new DocumentInfo(readerInfo);
            m_ClassificationDetails = new ClassificationDetails();

            this.LocationImages = new Dictionary<DocumentSide, FastBitmap>();
        }

        public void Dispose()
        {
            lock (SyncRoot)
            {
                if (m_DocumentInfo != null) m_DocumentInfo.Dispose();
                if (m_ClassificationDetails != null) m_ClassificationDetails.Dispose();

                if (m_Images != null) m_Images.Dispose();
                if (m_EData != null) m_EData.Dispose();
                if (m_Regions != null) m_Regions.Dispose();
                if (m_Fields != null) m_Fields.Dispose();
                if (m_FieldsDuringClassification != null) ClearClassificationFields();
                m_FieldsDuringClassification = null;
                if (m_Authentications != null) m_Authentications.Dispose();

                if (m_ServiceHost != null)
                {
                    using (m_ServiceHost)
                    {
                        m_ServiceHost.Close();

                        DocumentSampleBuilder builder = m_ServiceHost.SingletonInstance as DocumentSampleBuilder;
                        if (builder != null)
                        {
                            builder.Dispose();
                        }
                    }
                }

                if (this.LocationImages != null)
                {
                    lock (this.LocationImages)
                    {
                        foreach (var locationImage in this.LocationImages.Values)
                        {
                            if (locationImage != null)
                            {
                                locationImage.Dispose();
                            }
                        }

                        this.LocationImages.Clear();
                    }
                }

                m_DocumentInfo = null;
                m_ClassificationDetails = null;
                m_Images = null;
                m_EData = null;
                m_Regions = null;
                m_Fields = null;
                m_Authentications = null;
                m_ServiceHost = null;

                m_Disposed = true;
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Creates an SDK transaction document from this document.
        /// 
        /// Copies the DocumentInfo and ClassificationDetails, then the properties of the
        /// document type (a property holding a library field is copied as the field's name).
        /// 
        /// Next, copies the images that have a bitmap, the regions that have a library region,
        /// and the visible fields that have a value. In the PlatformAssist edition, fields
        /// starting with 1D, 2D, MRZ, MS, SC or VI are left out.
        /// 
        /// Finally, adds the authentications as alerts, ordered by attention priority when the
        /// document result is an alert, and by the default order otherwise.
        /// </summary>
        /// <returns>SDK transaction document instance.</returns>
        public CaldaVel.MiteTia.SDK.TransactionDocument.Document CloneForSDK()
        {
            CaldaVel.MiteTia.SDK.TransactionDocument.Document document = new CaldaVel.MiteTia.SDK.TransactionDocument.Document();
            document.DocumentInfo = this.DocumentInfo.CloneForSDK();
            document.ClassificationDetails = this.ClassificationDetails.CloneForSDK();

            //  Overrides
            if (this.DocumentInfo.Type != null)
            {
                foreach (DocumentLibrary.Property prop in this.DocumentInfo.Type.Properties)
                {
                    if (prop.Type == typeof(DocumentLibrary.Field))
                    {
                        DocumentLibrary.Field field = prop.Value as DocumentLibrary.Field;
                        if (field != null)
                        {
                            document.Properties.Add(new DocumentProperty(prop.Name, typeof(string), field.Name));
                        }
                    }
                    else
                    {
                        document.Properties.Add(new DocumentProperty(prop.Name, prop.Type, prop.Value));
                    }
                }
            }

            lock (this.Images.SyncRoot)
            {
                foreach (DocumentImage image in this.Images)
                {
                    lock (image)
                    {
                        if (image.Bitmap != null)
                        {
                            document.Images.Add(image.CloneForSDK());
                        }
                    }
                }
            }

            foreach (DocumentRegion region in this.Regions)
            {
                lock (region)
                {
                    if (region.LibraryRegion != null)
                    {
                        document.Regions.Add(region.CloneForSDK());
                    }
                }
            }

            foreach (DocumentField field in
              from it in this.Fields
              where it.LibraryField != null && !it.LibraryField.Hidden && it.Value != null
              select it)
            {
                var fieldName = field.LibraryField.Name;
                if (SoftwareLicense.ProductEdition == LicenseProductEdition.PlatformAssist)
                {
                    //Leave out fields for 1D/2D/MRZ/MS/SC/VI
                    if (fieldName.StartsWith("1D ", StringComparison.InvariantCultureIgnoreCase) ||
                        fieldName.StartsWith("2D ", StringComparison.InvariantCultureIgnoreCase) ||
                        fieldName.StartsWith("MRZ ", StringComparison.InvariantCultureIgnoreCase) ||
                        fieldName.StartsWith("MS ", StringComparison.InvariantCultureIgnoreCase) ||
                        fieldName.StartsWith("SC ", StringComparison.InvariantCultureIgnoreCase) ||
                        fieldName.StartsWith("VI ", StringComparison.InvariantCultureIgnoreCase)
                        )
                    {
                        continue;
                    }
                }

                document.Fields.Add(field.CloneForSDK());
            }

            IComparer<DocumentAuthentication> authenticationComparer = null;

            if (this.DocumentInfo.Result == AuthenticationResult.Alert)
            {
                authenticationComparer = DocumentAuthenticationComparer.AttentionPriority;
            }
            else
            {
                authenticationComparer = DocumentAuthenticationComparer.Default;
            }

            foreach (DocumentAuthentication auth in
                       this.Authentications.OrderBy((it) => { return it; }, authenticationComparer)
                    )
            {
                document.Alerts.Add(auth.CloneForSDK());
            }

            return document;

        }

        /// <summary>
        /// Get on this property to retrieve current document dispose state.
        /// </summary>
        public Boolean IsDisposed
        {
            get { return m_Disposed; }
        }

        /// <summary>
        /// When the document is complete and has images, and the reader is neither
        /// an emulator nor a sample reader, method hosts a DocumentSampleBuilder service
        /// over TCP on this machine and stores the endpoint address on the SDK document.
        /// </summary>
        /// <param name="document">TransactionDocument document instance</param>
        public void InitializeDocumentSample(CaldaVel.MiteTia.SDK.TransactionDocument.Document document)
        {
            if (this.DocumentInfo.CompletionStatus == DocumentCompletionStatus.Complete &&
                document.Images.Count > 0)
            {
                string deviceClass = document.DocumentInfo.ReaderInfo.DeviceClass;
                if (
                    String.Compare(deviceClass, "IdentifyEmulator", true) != 0 &&
                    String.Compare(deviceClass, "SampleReader", true) != 0)
                {
                    int port = FreeTcpPort();
                    m_ServiceHost = new ServiceHost(
                        new DocumentSampleBuilder(this),
                        new Uri(string.Format("net.tcp://localhost:{0}/CaldaVel/MiteTiaService/DocumentSampleBuilder", port)));

                    NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
                    binding.HostNameComparisonMode = HostNameComparisonMode.Exact;
                    binding.ReceiveTimeout = TimeSpan.MaxValue;
                    binding.TransferMode = TransferMode.StreamedResponse;

                    ServiceEndpoint webSampleBuilderEndpoint =
                        m_ServiceHost.AddServiceEndpoint(typeof(IDocumentSampleBuilder), binding, this.DocumentInfo.Id,
                            // listen on this machine only: Mono listens on every address for a localhost address
                            new Uri(string.Format("net.tcp://127.0.0.1:{0}/CaldaVel/MiteTiaService/DocumentSampleBuilder/{1}", port, this.DocumentInfo.Id)));

                    document.SampleAddress = webSampleBuilderEndpoint.Address.ToString();

                    m_ServiceHost.Open();
                }
            }
        }

        /// <summary>
        /// A TCP port of this machine that no listener holds, for the document's sample builder endpoint.
        /// </summary>
        private static int FreeTcpPort()
        {
            System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Method copies a bitmap into a new global shared memory block. The block starts
        /// with a SharedBitmapInfo header (size, pixel format, positive stride, resolution
        /// and rotation correction), followed by the pixel rows. Bitmaps with a negative
        /// stride are copied row by row.
        /// 
        /// Errors are logged and rethrown; the bitmap is always unlocked.
        /// </summary>
        /// <param name="bitmap">Bitmap object</param>
        /// <param name="rotationCorrectionApplied">Rotation correction applied to the bitmap</param>
        /// <returns>Returns shared memory data type</returns>
        internal static SharedMemory CopyBitmapToSharedMemory(
          System.Drawing.Bitmap bitmap,
          int rotationCorrectionApplied = 0)
        {
            BitmapData bitmapData = bitmap.LockBits(
              new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
              ImageLockMode.ReadOnly, bitmap.PixelFormat);

            SharedMemory bitmapMemory = null;
            try
            {
                SharedBitmapInfo bitmapInfo = new SharedBitmapInfo();
                bitmapInfo.Width = bitmapData.Width;
                bitmapInfo.Height = bitmapData.Height;
                bitmapInfo.PixelFormat = bitmapData.PixelFormat;
                bitmapInfo.Stride = bitmapData.Stride;
                bitmapInfo.HorizontalResolution = bitmap.HorizontalResolution;
                bitmapInfo.VerticalResolution = bitmap.VerticalResolution;
                bitmapInfo.RotationCorrectionApplied = rotationCorrectionApplied;

                if (bitmapInfo.Stride < 0)
                {
                    bitmapInfo.Stride *= -1;
                }

                String sharedMemoryId = @"Global\" + Guid.NewGuid().ToString();

                int bitmapDataLength = bitmapInfo.Stride * bitmapData.Height;
                int sharedMemoryLength = bitmapDataLength + Marshal.SizeOf(bitmapInfo);

                bitmapMemory = new SharedMemory();
                bitmapMemory.Create(sharedMemoryId, sharedMemoryLength);

                Marshal.StructureToPtr(bitmapInfo, bitmapMemory.Pointer, false);

                if (bitmapData.Stride >= 0)
                {
                    bitmapMemory.CopyToSharedMemory(Marshal.SizeOf(bitmapInfo), bitmapData.Scan0, bitmapDataLength);
                }
                else
                {
                    IntPtr packedRow = bitmapData.Scan0;
                    int packedRowPtr = Marshal.SizeOf(bitmapInfo);
                    for (int i = 0; i < bitmapInfo.Height; i++)
                    {
                        bitmapMemory.CopyToSharedMemory(packedRowPtr, packedRow, bitmapInfo.Stride);
                        packedRow += bitmapData.Stride;
                        packedRowPtr += bitmapInfo.Stride;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error copying bitmap to shared memory in Document.CopyBitmapToSharedMemory");
                throw;
            }
            finally
            {
                bitmap.UnlockBits(bitmapData);
            }

            return bitmapMemory;
        }

        /// <summary>
        /// Method creates an ArrayList, iterates into all the references, 
        /// checks if references is string, DocumentImage, DocumentRegion, 
        /// DocumentField or DocumentAuthentication, based on conditions 
        /// either adds or iterates by checking the conditions.
        /// Hidden attribute on DocumentField is checked.
        /// </summary>
        /// <param name="references">ArrayList containing list of references from documentinfo</param>
        /// <returns>Returns ArrayList after iterating for string, Image, Region, Field and Authentication,
        /// after cloning all the reference values for SDK.</returns>
        internal static ArrayList CloneReferencesForSDK(ArrayList references)
        {
            ArrayList clonedReferences = new ArrayList();

            foreach (Object reference in references)
            {
                if (reference is string)
                {
                    clonedReferences.Add(reference);
                }
                else if (reference is DocumentImage)
                {
                    DocumentImage image = reference as DocumentImage;
                    clonedReferences.Add(image.Id);
                }
                else if (reference is DocumentRegion)
                {
                    DocumentRegion region = reference as DocumentRegion;
                    clonedReferences.Add(region.Id);
                }
                else if (reference is DocumentField)
                {
                    DocumentField field = reference as DocumentField;
                    if (field.LibraryField.Hidden)
                    {
                        foreach (Object o in CloneReferencesForSDK(field.References))
                        {
                            clonedReferences.Add(o);
                        }
                    }
                    else
                    {
                        clonedReferences.Add(field.Id);
                    }
                }
                else if (reference is DocumentAuthentication)
                {
                    DocumentAuthentication authentication = reference as DocumentAuthentication;
                    clonedReferences.Add(authentication.Id);
                }
            }

            return clonedReferences;
        }

        /// <summary>
        /// Get on this property to retrieve Document DocumentInfo regarding the document instance.
        /// </summary>
        public DocumentInfo DocumentInfo
        {
            get { return m_DocumentInfo; }
        }

        /// <summary>
        /// Get on this property to retrieve Document Classification Details.
        /// </summary>
        public ClassificationDetails ClassificationDetails
        {
            get { return m_ClassificationDetails; }
        }

        /// <summary>
        /// Get on this property to retrieve Document Images.
        /// </summary>
        public DocumentImageCollection Images
        {
            get { return m_Images; }
        }

        /// <summary>
        /// Get on this property to retrieve documents EData regarding the document instance.
        /// </summary>
        public DocumentEDataCollection EData
        {
            get { return m_EData; }
        }

        /// <summary>
        /// Get on this property to retrieve regions regarding the document.
        /// </summary>
        public DocumentRegionCollection Regions
        {
            get { return m_Regions; }
        }

        /// <summary>
        /// Get on this property to retrieve list of fields in the document.
        /// </summary>
        public DocumentFieldCollection Fields
        {
            get { return m_Fields; }
        }

        /// <summary>
        /// Get on this property to retrieve list of document fields available during classification.
        /// List is a dictionary keyed by string with Document Field as value.
        /// </summary>
        public Dictionary<String, DocumentField> FieldsDuringClassification
        {
            get { return m_FieldsDuringClassification; }
        }

        /// <summary>
        /// Method disposes all fields collected during classification and
        /// clears the list.
        /// </summary>
        public void ClearClassificationFields()
        {
            foreach (DocumentField field in m_FieldsDuringClassification.Values.ToList())
            {
                field.Dispose();
            }
            m_FieldsDuringClassification.Clear();
        }

        /// <summary>
        /// Get on this property to retrieve document authentications
        /// </summary>
        public DocumentAuthenticationCollection Authentications
        {
            get { return m_Authentications; }
        }

        /// <summary>
        /// Get on this property to retrieve a dictionary containing document sides
        /// as key and Fast Bitmap as value.
        /// </summary>
        public IDictionary<DocumentSide, FastBitmap> LocationImages { get; private set; }

        /// <summary>
        /// Method adds a Location image into Document Instance.
        /// </summary>
        /// <param name="side">Document Side</param>
        /// <param name="image">FastBitmap image</param>
        public void AddLocationImage(DocumentSide side, FastBitmap image)
        {
            lock (this.LocationImages)
            {
                this.LocationImages[side] = image;
            }
        }

        /// <summary>
        /// Get on this property to retrieve the engine that owns this document.
        /// </summary>
        internal MiteTiaEngine Engine
        {
            get { return m_Engine; }
        }
    }
}
