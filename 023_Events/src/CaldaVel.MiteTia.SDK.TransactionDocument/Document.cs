using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.ServiceModel;
using System.Runtime.Serialization;
using CaldaVel.MiteTia.SDK;


namespace CaldaVel.MiteTia.SDK.TransactionDocument
{
    /// <summary>
    /// Represents a driver's license document.
    /// </summary>
    [DataContractAttribute(Name = "b", Namespace = "http://schemas.idvendor.example/2011/03/MiteTia/SDK")]
    [KnownType(typeof(DocumentInfo))]
    [KnownType(typeof(DocumentPropertyCollection))]
    [KnownType(typeof(DocumentImageCollection))]
    [KnownType(typeof(DocumentRegionCollection))]
    [KnownType(typeof(DocumentFieldCollection))]
    [KnownType(typeof(DocumentAlertCollection))]
    public class Document : IDisposable
    {
        /// <summary>
        /// Members are named "a" to "h" on the wire. Field initializers do not run during
        /// deserialization, so any of these may be null afterwards if the data lacks it.
        /// </summary>
        [DataMemberAttribute(Name = "a")]
        private DocumentInfo m_DocumentInfo = new DocumentInfo();
        [DataMemberAttribute(Name = "b")]
        private DocumentPropertyCollection m_Properties = new DocumentPropertyCollection();
        [DataMemberAttribute(Name = "c")]
        private DocumentImageCollection m_Images = new DocumentImageCollection();
        [DataMemberAttribute(Name = "d")]
        private DocumentRegionCollection m_Regions = new DocumentRegionCollection();
        [DataMemberAttribute(Name = "e")]
        private DocumentFieldCollection m_Fields = new DocumentFieldCollection();
        [DataMemberAttribute(Name = "f")]
        private DocumentAlertCollection m_Alerts = new DocumentAlertCollection();
        [DataMemberAttribute(Name = "g")]
        private string m_SampleAddress;
        [DataMemberAttribute(Name = "h")]
        private ClassificationDetails m_ClassificationDetails = new ClassificationDetails();

        /// <summary>
        /// Initializes a new instance of the Document class.
        /// </summary>
        public Document() { 
        }

        /// <summary>
        /// Releases the memory of the object.
        /// </summary>
        ~Document() { }

        /// <summary>
        /// Releases all resources that are being used by the document object.
        /// </summary>
        public void Dispose() {										
            // It is recommended that the GC.SuppressFinalize method be called on
            // the finalizer and any method that releases resources which are
            // referenced by the finalizer.
            Dispose(true);
            // The finalizer is suppressed because Dispose has already released the members.
            GC.SuppressFinalize(this);															
        }

        /// <summary>
        /// Gets document properties such as name, id, type and whether certain authentications were performed on the document.
        /// </summary>
        public DocumentInfo DocumentInfo {
            get { 
                return m_DocumentInfo; 
            }
            set { 
                // Replaces the reference only; the previous DocumentInfo is not disposed here.
                m_DocumentInfo = value;
            }
        }

        /// <summary>
        /// Gets the document classification information to identify what the type and side is.
        /// </summary>
        public ClassificationDetails ClassificationDetails {
            get { 
                return m_ClassificationDetails; 
            }
            set { 
                m_ClassificationDetails = value;
            }
        }

        /// <summary>
        /// Gets the document property collection of the document.
        /// </summary>
        public DocumentPropertyCollection Properties {
            get { 
                return m_Properties; 
            }
        }

        /// <summary>
        /// Gets a collection of Document.DocumentImage objects, which are the images associated with the document.
        /// </summary>
        public DocumentImageCollection Images {
            get {
                return m_Images; 
            }
        }

        /// <summary>
        /// Gets a collection of Document.DocumentRegion objects, which are the regions associated with the document.
        /// </summary>
        public DocumentRegionCollection Regions {
            get { 
                return m_Regions; 
            }
        }

        /// <summary>
        /// Gets a collection of Document.DocumentField objects, which are the fields associated with the document.
        /// </summary>
        public DocumentFieldCollection Fields {
            get { 
                return m_Fields; 
            }
        }

        /// <summary>
        /// Gets a collection of Document.DocumentAlert objects, which are the alerts associated with the document.
        /// </summary>
        public DocumentAlertCollection Alerts {
            get { 
                return m_Alerts; 
            }
        }

        /// <summary>
        /// Gets the boolean value indicating if the document sample is available.
        /// </summary>
        public bool IsSampleAvailable {
            get { 
                // The address is tested first. After Dispose it is null, so this returns false
                // without reading DocumentInfo, which is also null then. An empty address counts
                // as none.
                return (!string.IsNullOrEmpty(m_SampleAddress) && (DocumentInfo.CompletionStatus == DocumentCompletionStatus.Success)); 
            }
        }

        /// <summary>
        /// Saves the compressed sample of the document to a memory stream.
        /// </summary>
        /// <param name="stream">The memory stream to save the compressed sample.</param>
        public void SaveSample(Stream stream) {
            // Defaults to the compressed form.
            SaveSample(stream, true);
        }

        /// <summary>
        /// Saves the sample of the document to a memory stream.
        /// </summary>
        /// <param name="stream">The memory stream to save the  sample.</param>
        /// <param name="compressed">The boolean value indicating whether compressed the sample or not.</param>
        public void SaveSample(Stream stream, bool compressed) {
            // Both checks run before any channel is opened, so a rejected call leaves the stream
            // untouched.
            if (stream == null) {
                throw new ArgumentNullException("stream");
            }
            if (!IsSampleAvailable) {
                throw new MiteTiaException("The document sample is not available");
            }
            try {
                NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
                // Streamed transfer passes the sample through without buffering it whole. 64 *
                // 1024 * 1024 = 67,108,864 bytes is the largest sample accepted; a larger one
                // fails and surfaces as the MiteTiaException below.
                binding.MaxReceivedMessageSize = 64 * 1024 * 1024;	
                binding.TransferMode = TransferMode.Streamed;	
                // Maximum reader quotas lift the XML reader limits for this binding.
                binding.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                EndpointAddress address = new EndpointAddress(m_SampleAddress);
                using (ChannelFactory<IDocumentSampleBuilder> factory = new ChannelFactory<IDocumentSampleBuilder>(binding,address)) {
                    // A new channel is made on every call. The response stream is closed before
                    // the factory.
                    using (Stream inputStream = factory.CreateChannel().Save(compressed)) {
                        // The buffer is 20 * 1024 = 20,480 bytes. Read may return fewer bytes than
                        // asked, so only count bytes are written, and 0 marks the end of the
                        // stream.
                        byte[] buffer = new byte[20 * 1024];  
                        while (true) {														  
                            int count = inputStream.Read(buffer,0,buffer.Length);
                            if (count == 0) {													  
                                break;															  
                            }																	  
                            stream.Write(buffer, 0, count);										  
                        }																		  
                    }
                }
            }
            catch {
                // Every failure, including one midway through the copy, becomes this single
                // exception without its cause. The target stream may already hold part of the
                // sample.
                throw new MiteTiaException("An error occurred while saving the document sample");
            }
        }

        internal string SampleAddress {
            get {
                return m_SampleAddress;
            }
            set {
                m_SampleAddress = value;
            }
        }

        internal DocumentObject GetDocumentObject(string id) {
            // Searched in the order images, regions, fields, alerts. If an id appears in several
            // collections, the first one wins. When no collection yields a match, the result is
            // null.
            DocumentObject d = this.Images[id];
            if (d==null) {
                d = this.Regions[id];
            }
            if (d==null) {
                d = this.Fields[id];
            }
            if (d==null) {
                d = this.Alerts[id];
            }
            return d;
        }

        internal void Initialize() {
            // Each child receives this document as its owner.
            foreach (DocumentImage image in this.Images) {
                image.Initialize(this);
            }
            foreach (DocumentRegion region in this.Regions) {
                region.Initialize(this);
            }
            foreach (DocumentField field in this.Fields) {
                field.Initialize(this);
            }
            foreach (DocumentAlert alert in this.Alerts) {
                alert.Initialize(this);
            }
        }

        /// <summary>
        /// Both dictionaries must be non-null. Every key must name an image or field of this
        /// document. Each child first gets this instance as its Document.
        /// </summary>
        internal void InitializeDeserializedInstance(
            IDictionary<string, Bitmap> imageBitmaps,
            IDictionary<string, Bitmap> fieldBitmaps) {

            //// Ensure document references are reset.
            foreach (DocumentAlert alert in this.Alerts) {
                alert.Document = this;
            }
            foreach (DocumentField field in this.Fields) {
                field.Document = this;
            }
            foreach (DocumentImage image in this.Images) {
                image.Document = this;
            }
            foreach (DocumentRegion region in this.Regions) {
                region.Document = this;
            }

            //// Re-deserialize bitmaps       
            MethodInfo restore = typeof(DocumentImage).GetMethod(
                "RestoreBitmapToSharedMemory", 
                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);

            // RestoreBitmapToSharedMemory is looked up by name as a non-public instance method
            // declared on the type. Renaming it makes restore null, and the Invoke below then
            // throws. Exceptions thrown inside the method arrive wrapped in
            // TargetInvocationException.
            foreach (string id in imageBitmaps.Keys) {
                Bitmap bitmap = imageBitmaps[id];
                DocumentImage docImg = this.Images[id];
                restore.Invoke(docImg, new object[] { bitmap });
            }

            //// Restore serialized field bitmaps

            restore = typeof(DocumentField).GetMethod(
                "RestoreBitmapToSharedMemory",
                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);

            // Same lookup for fields. A key missing from Fields passes a null target, which Invoke
            // rejects for an instance method.
            foreach (string id in fieldBitmaps.Keys) {
                Bitmap bitmap = fieldBitmaps[id];
                DocumentField docFld = this.Fields[id];
                restore.Invoke(docFld, new object[] { bitmap });
            }

        }

        /// <summary>
        /// The disposing flag is not consulted. Each member is disposed once and then set to null,
        /// so a second Dispose does nothing more, and the public properties return null afterwards.
        /// </summary>
        private void Dispose(bool disposing) {
            if (m_DocumentInfo != null) {
                m_DocumentInfo.Dispose();
                m_DocumentInfo = null;
            }
            if (m_ClassificationDetails != null)
            {
                m_ClassificationDetails.Dispose();
                m_ClassificationDetails = null;
            }
            if (m_Images != null) {
                m_Images.Dispose();
                m_Images = null;
            }
            if (m_Regions != null) {
                m_Regions.Dispose();
                m_Regions = null;
            }
            if (m_Fields != null) {
                m_Fields.Dispose();
                m_Fields = null;
            }
            if (m_Alerts != null) {
                m_Alerts.Dispose();
                m_Alerts = null;
            }
            m_Properties = null;
            m_SampleAddress = null;
        }
    }
}
