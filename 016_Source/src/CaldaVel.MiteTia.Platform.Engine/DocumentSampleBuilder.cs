/*
 * Serializes one scanned document into a single binary sample stream. Save builds an XML tree from
 * the live Document: license and reader details, session results, raw "Data_" field bytes, every
 * captured image, bitmap-valued fields and location images. It then appends a gzip-compressed,
 * base64-encoded XML rendering of the document's SDK clone, built by XmlSdkDocument and its Xml*
 * helpers and written through WriteElement. The whole tree is passed through EnDeCoder and framed
 * behind a fixed 16-byte header. All work happens under the builder lock and then the document's
 * SyncRoot, so a disposed builder or document cannot be read partway through.
 */
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.SDK.Text;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Xml;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.ServiceModel;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Xml = CaldaVel.MiteTia.SDK.TransactionDocument;
using Document = CaldaVel.MiteTia.Platform.Engine.Data.Document;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// With InstanceContextMode.Single, WCF routes every call to one shared instance, so concurrent
    /// Save and Dispose calls meet on the same object and are serialized by lock(this).
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    internal class DocumentSampleBuilder : IDisposable, IDocumentSampleBuilder
    {
        // Fields

        private Document m_Document;
        /// <summary>
        /// Set once by Dispose(Boolean) and never cleared; Save reads it under lock(this) and
        /// refuses to run once it is true.
        /// </summary>
        private Boolean m_Disposed;

        // Constructors

        public DocumentSampleBuilder(Document document)
        {
            // The builder only holds a reference to the document and never disposes it; the
            // document's own IsDisposed flag is checked later, under its SyncRoot.
            m_Document = document;
        }

        // Methods

        public void Dispose()
        {
            // Standard dispose pattern: marks the builder disposed and suppresses the finalizer,
            // which would otherwise repeat the same flag-setting.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only if Dispose was never called; it only sets the flag, because the builder owns
        /// no unmanaged resources.
        /// </summary>
        ~DocumentSampleBuilder()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Returns a stream positioned at 0. It returns null when the document was already disposed
        /// or when framing the payload failed. It throws ObjectDisposedException when the builder
        /// is disposed, and rethrows any error raised while building the XML. The compressed flag
        /// only chooses between BMP and HD Photo image encoding; the SDK section is gzip-compressed
        /// either way.
        /// </summary>
        public Stream Save(Boolean compressed)
        {
            // The document id is read only when neither the builder nor the document is disposed
            // and DocumentInfo exists, so the log call itself cannot hit a disposed document;
            // otherwise the id is logged as an empty string.
            Log.Info("DocumentSampleBuilder: Save called, compressed={0}, document={1}, session={2}",
                compressed, m_Disposed || m_Document == null || m_Document.IsDisposed ? "" : m_Document.DocumentInfo == null ? "" : m_Document.DocumentInfo.Id,
                OperationContext.Current.SessionId);

            // Stays null unless XML bytes were produced and framed successfully; this null is what
            // the caller receives in the failure paths.
            MemoryStream s = null;

            try
            {
                Byte[] xmlData = null;

                // Locks nest in a fixed order: builder, then document, then the Fields or Images
                // collection. Code elsewhere that takes these locks in a different order could
                // deadlock against this method.
                lock (this)
                {
                    // Checked inside the lock so a Dispose running concurrently cannot slip in
                    // between the check and the read of m_Document.
                    if (m_Disposed)
                    {
                        Log.Warning("DocumentSampleBuilder: Save called, but builder has been disposed.");
                        throw new ObjectDisposedException(typeof(DocumentSampleBuilder).FullName);
                    }

                    lock (m_Document.SyncRoot)
                    {
                        // A disposed document is skipped silently: xmlData stays null, no framing
                        // happens, and Save returns null instead of throwing.
                        if (!m_Document.IsDisposed)
                        {
                            // Skeleton of the sample with format Version 2.
                            // SoftwareVersion.ToString(3) keeps only the first three version
                            // components. Dates use the "u" pattern (yyyy-MM-dd HH:mm:ssZ) after
                            // conversion to UTC. PValue and RiskFactor use the invariant culture
                            // so the decimal separator is always '.', and a missing PValue is
                            // written as an empty string. Binaries and Images start empty and are
                            // filled below.
                            XDocument xDocument = new XDocument(new Object[]
                            {
                                new XElement("Sample",
                                    new XAttribute("Version", 2),
                                    new XAttribute("Id", m_Document.DocumentInfo.Id),
                                    new XElement("MiteTia",
                                        new XAttribute("SoftwareVersion", m_Document.Engine.SoftwareVersion.ToString(3)),
                                        new XAttribute("LibraryVersion", m_Document.Engine.LibraryVersion.ToString()),
                                        new XAttribute("CustomerName", SoftwareLicense.CustomerName ?? String.Empty),
                                        new XAttribute("LicenseKey", SoftwareLicense.Key)
                                    ),
                                    new XElement("Reader",
                                        new XAttribute("DeviceClass", m_Document.DocumentInfo.ReaderInfo.DeviceClass ?? String.Empty),
                                        new XAttribute("DeviceName", m_Document.DocumentInfo.ReaderInfo.DeviceName ?? String.Empty),
                                        new XAttribute("SerialNumber", m_Document.DocumentInfo.ReaderInfo.SerialNumber ?? String.Empty),
                                        new XAttribute("Calibrated", m_Document.DocumentInfo.ReaderInfo.Calibrated),
                                        new XAttribute("CalibrationDate", m_Document.DocumentInfo.ReaderInfo.CalibrationDate.ToUniversalTime().ToString("u"))
                                    ),
                                    new XElement("Session",
                                        new XAttribute("DocumentType", m_Document.DocumentInfo.Type.Name ?? String.Empty),
                                        new XAttribute("DocumentTypeId", m_Document.DocumentInfo.Type.DocumentId),
                                        new XAttribute("FrontDocumentType", m_Document.ClassificationDetails.docTypeFront.Name ?? String.Empty),
                                        new XAttribute("FrontDocumentTypeId", m_Document.ClassificationDetails.docTypeFront.DocumentId),
                                        new XAttribute("BackDocumentType", m_Document.ClassificationDetails.docTypeBack.Name ?? String.Empty),
                                        new XAttribute("BackDocumentTypeId", m_Document.ClassificationDetails.docTypeBack.DocumentId),
                                        new XAttribute("PValue", m_Document.DocumentInfo.PValue == null ? String.Empty : m_Document.DocumentInfo.PValue.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                                        new XAttribute("Result", m_Document.DocumentInfo.Result),
                                        new XAttribute("RiskFactor", m_Document.DocumentInfo.RiskFactor.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                                        new XAttribute("Timestamp", m_Document.DocumentInfo.Timestamp.ToUniversalTime().ToString("u"))
                                    ),
                                    new XElement("Document",
                                        new XElement("Binaries"),
                                        new XElement("Images")
                                    )
                                )
                            });

                            // Save Binary
                            XElement xDocumentBinaries = xDocument.XPathSelectElement("/Sample/Document/Binaries");
                            // Taken while the document lock is still held, so the field list
                            // cannot change during enumeration.
                            lock (m_Document.Fields.SyncRoot)
                            {
                                // Only library fields whose name starts with "Data_" go into
                                // Binaries, and fields with a null value are skipped.
                                foreach (DocumentField documentField in m_Document.Fields.Where((DocumentField field) => field.LibraryField.Name.StartsWith("Data_")))
                                {
                                    if (documentField.Value != null)
                                    {
                                        Byte[] valueData = documentField.Value as Byte[];

                                        // Byte arrays are stored as they are, while string values
                                        // are converted to their UTF-8 bytes so both kinds become
                                        // base64 text below.
                                        if (valueData == null && documentField.Value is String)
                                        {
                                            valueData = System.Text.Encoding.UTF8.GetBytes((String)documentField.Value);
                                        }

                                        // The Id is rebuilt as a Guid from the field's Id.
                                        // DataSource has every "Data_" removed from the library
                                        // name, so "Data_Chip" becomes "Chip".
                                        xDocumentBinaries.Add(new XElement("Binary",
                                            new XAttribute("Id", new Guid(documentField.Id)),
                                            new XAttribute("DataSource", documentField.LibraryField.Name.Replace("Data_", String.Empty)),
                                            Convert.ToBase64String(valueData)
                                        ));
                                    }
                                }
                            }

                            // Save Images
                            XElement xDocumentImages = xDocument.XPathSelectElement("/Sample/Document/Images");
                            lock (m_Document.Images.SyncRoot)
                            {
                                // Images without a bitmap produce no element, so the number of
                                // Image elements can be lower than the document's image count.
                                foreach (DocumentImage documentImage in m_Document.Images.Where(image => image.Bitmap != null))
                                {
                                    Byte[] valueData;
                                    String contentType;

                                    using (MemoryStream imageStream = new MemoryStream())
                                    {
                                        // SaveBmp leaves the stream positioned at its end.
                                        SaveBmp(documentImage.Bitmap, imageStream);

                                        if (compressed)
                                        {
                                            // Rewound so the HD Photo encoder decodes the BMP from
                                            // its first byte.
                                            imageStream.Position = 0;

                                            // Modify image quality for IR images, we need to preserve white
                                            float imageQuality = 0.7f;

                                            // Infrared transmitted-light images get quality 0.9
                                            // and all other images 0.7.
                                            if (documentImage.Lighting.Spectrum == CaldaVel.MiteTia.Common.DocumentLighting.LightSpectrum.InfraRed
                                                && documentImage.Lighting.Axis == CaldaVel.MiteTia.Common.DocumentLighting.LightAxis.Transmitted)
                                            {
                                                imageQuality = 0.9f;
                                            }

                                            // Replaces the stream's BMP bytes in place with HD
                                            // Photo bytes, so ToArray below picks up whichever
                                            // encoding was chosen.
                                            EncodeWmp(imageStream, imageQuality);
                                            contentType = "image/vnd.ms-photo";
                                        }
                                        else
                                        {
                                            contentType = "image/bmp";
                                        }

                                        // ToArray copies the whole buffer regardless of Position,
                                        // so the stream need not be rewound first.
                                        valueData = imageStream.ToArray();
                                    }

                                    // When PresentationChanged is set, the side is swapped for the
                                    // file: an engine Front image is written as Back and Back as
                                    // Front. Otherwise the side passes through unchanged.
                                    CaldaVel.MiteTia.SDK.TransactionDocument.DocumentSide side = documentImage.Side == CaldaVel.MiteTia.Common.DocumentSide.Front ?
                                        (m_Document.DocumentInfo.PresentationChanged ? Xml.DocumentSide.Back : Xml.DocumentSide.Front) :
                                        (m_Document.DocumentInfo.PresentationChanged ? Xml.DocumentSide.Front : Xml.DocumentSide.Back);

                                    xDocumentImages.Add(new XElement("Image",
                                        new XAttribute("Id", new Guid(documentImage.Id)),
                                        new XAttribute("Side", side),
                                        new XAttribute("Lighting", documentImage.Lighting),
                                        new XAttribute("ContentType", contentType),
                                        Convert.ToBase64String(valueData)
                                    ));
                                }
                            }

                            // Save Fields

                            lock (m_Document.Fields.SyncRoot)
                            {
                                // Matches only values whose runtime type is exactly Bitmap, not
                                // subclasses. The query is lazy and runs twice, once for Count and
                                // once for foreach, and both passes happen inside this lock.
                                IEnumerable<DocumentField> imageFields = m_Document.Fields.OfType<DocumentField>().Where((DocumentField field) => field.Value != null && field.Value.GetType() == typeof(Bitmap));

                                if (imageFields.Count() > 0)
                                {
                                    XElement xFields = new XElement("Fields");
                                    // The Fields element is created only when at least one bitmap
                                    // field exists, so samples without any have no
                                    // /Sample/Document/Fields node.
                                    xDocument.XPathSelectElement("/Sample/Document").Add(xFields);

                                    foreach (DocumentField imageField in imageFields)
                                    {
                                        Byte[] valueData;
                                        String contentType;

                                        using (MemoryStream imageStream = new MemoryStream())
                                        {
                                            // Each Field element carries only Id, ContentType and
                                            // pixels. The field's other data is in the SDK
                                            // section, whose Field entry leaves bitmap values
                                            // empty.
                                            SaveBmp((Bitmap)imageField.Value, imageStream);

                                            if (compressed)
                                            {
                                                imageStream.Position = 0;

                                                // Bitmap fields always use quality 0.7; the infrared
                                                // exception applies only to document images.
                                                EncodeWmp(imageStream, 0.7f);
                                                contentType = "image/vnd.ms-photo";
                                            }
                                            else
                                            {
                                                contentType = "image/bmp";
                                            }

                                            valueData = imageStream.ToArray();
                                        }

                                        xFields.Add(new XElement("Field",
                                            new XAttribute("Id", new Guid(imageField.Id)),
                                            new XAttribute("ContentType", contentType),
                                            Convert.ToBase64String(valueData)
                                        ));
                                    }
                                }
                            }

                            // Save Location Images
                            if (m_Document.LocationImages.Count > 0)
                            {
                                // Location images are appended under /Sample, after Document, and
                                // are keyed by side rather than by an Id.
                                XElement xElement = xDocument.XPathSelectElement("/Sample");
                                XElement xLocationImages = new XElement("LocationImages");
                                xElement.Add(xLocationImages);

                                foreach (CaldaVel.MiteTia.Common.DocumentSide key in m_Document.LocationImages.Keys)
                                {
                                    FastBitmap locationImage = m_Document.LocationImages[key];
                                    Byte[] valueData;
                                    String contentType;

                                    using (MemoryStream imageStream = new MemoryStream())
                                    {
                                        // The FastBitmap is converted to a temporary Bitmap that
                                        // is disposed as soon as its BMP bytes are in the stream.
                                        using (Bitmap bitmap = locationImage.ToBitmap())
                                        {
                                            SaveBmp(bitmap, imageStream);
                                        }

                                        if (compressed)
                                        {
                                            imageStream.Position = 0;

                                            EncodeWmp(imageStream, 0.7f);
                                            contentType = "image/vnd.ms-photo";
                                        }
                                        else
                                        {
                                            contentType = "image/bmp";
                                        }

                                        valueData = imageStream.ToArray();
                                    }

                                    xLocationImages.Add(new XElement("LocationImage",
                                        new XAttribute("Side", key),
                                        new XAttribute("ContentType", contentType),
                                        Convert.ToBase64String(valueData)
                                    ));
                                }
                            }


                            // Save SDK Document
                            XElement sdk = XmlSdkDocument(m_Document, compressed);
                            // This section is gzip-compressed whatever the compressed argument
                            // says.
                            Byte[] sdkData = null;

                            using (MemoryStream m = new MemoryStream())
                            {
                                // The nested usings dispose the XmlWriter first, then the
                                // GZipStream, so all XML is flushed and the gzip trailer is
                                // written before the buffer is copied.
                                using (GZipStream z = new GZipStream(m, CompressionMode.Compress))
                                {
                                    using (XmlWriter x = XmlWriter.Create(z))
                                    {
                                        // Written by WriteElement rather than XElement.Save so
                                        // that every attribute and text value is stripped of
                                        // characters XML cannot hold.
                                        WriteElement(sdk, x);
                                    }
                                }
                                // MemoryStream.ToArray still works after the GZipStream has closed
                                // the underlying stream.
                                sdkData = m.ToArray();
                            }

                            String sdkValue = Convert.ToBase64String(sdkData);
                            // The compressed SDK XML becomes the text of a last child of Sample,
                            // after Document and any LocationImages.
                            xDocument.Root.Add(new XElement("SdkDocument", sdkValue));

                            using (MemoryStream memoryStream = new MemoryStream())
                            {
                                // Compact output with no indentation and no XML declaration; these
                                // bytes are the input to EnDeCoder.
                                XmlWriterSettings settings = new XmlWriterSettings
                                {
                                    Indent = false,
                                    NewLineHandling = NewLineHandling.None,
                                    OmitXmlDeclaration = true
                                };

                                using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, settings))
                                {
                                    // The writer is disposed before encoding begins so every byte
                                    // has been flushed into memoryStream.
                                    xDocument.Save(xmlWriter);
                                }

                                // The bytes returned by EnDeCoder.EncodeStream, not the plain XML,
                                // form the payload that is framed below.
                                using (MemoryStream encodedStream = new EnDeCoder().EncodeStream(memoryStream, false))
                                {
                                    xmlData = encodedStream.ToArray();
                                }
                            }
                        }
                    }
                }

                // An empty or missing payload leaves s null, so callers get null rather than a
                // stream holding only a header.
                if (xmlData != null && xmlData.Length > 0)
                {
                    try
                    {
                        s = new MemoryStream();

                        BinaryWriter w = new BinaryWriter(s);

                        // A fixed 8-byte marker that opens every sample.
                        Byte[] headerData = new Byte[] { 0x84, 0xBC, 0x00, 0x00, 0x80, 0xC4, 0x7B, 0x9E };
                        w.Write(headerData);

                        Int32 headerVersion = 1;
                        // BinaryWriter writes Int32 values as 4 little-endian bytes, so the
                        // marker, version and length together take 16 bytes.
                        w.Write(headerVersion);

                        Int32 headerLength = xmlData.Length;
                        // Length of the encoded payload alone. For example, a 1000-byte payload
                        // gives a stream of 16 + 1000 = 1016 bytes.
                        w.Write(headerLength);

                        w.Write(xmlData);
                        w.Flush();

                        // Rewound so the caller can read the sample from its start.
                        s.Position = 0;
                    }
                    catch (Exception x)
                    {
                        Log.Error(x, "DocumentSampleBuilder: An error occured while attempting to save sample to specified stream.");

                        // A framing failure is logged and swallowed: the partial stream is
                        // disposed and Save returns null.
                        if (s != null) { s.Dispose(); s = null; }
                    }
                }
            }
            catch (Exception x)
            {
                // Any failure while building the XML, including ObjectDisposedException, is logged
                // and then rethrown unchanged.
                Log.Error(x, "DocumentSampleBuilder");
                throw;
            }

            Log.Info("DocumentSampleBuilder: Save complete, compressed={0}, document={1}, session={2}",
                compressed, m_Disposed || m_Document == null || m_Document.IsDisposed ? "" : m_Document.DocumentInfo == null ? "" : m_Document.DocumentInfo.Id,
                OperationContext.Current.SessionId);

            // Null when the document was disposed or framing failed; otherwise a MemoryStream the
            // caller owns and must dispose.
            return s;
        }

        /// <summary>
        /// Both the disposing and the finalizer path only set the flag under lock(this), so they
        /// wait for a Save already in progress to finish.
        /// </summary>
        private void Dispose(Boolean disposing)
        {
            lock (this)
            {
                if (!m_Disposed)
                {
                    m_Disposed = true;
                }
            }
        }

        /// <summary>
        /// Points the Document back-reference of every alert, field, image and region in the SDK
        /// clone at the clone itself.
        /// </summary>
        private static void RestoreSdkDocumentReferences(Xml.Document sdkDocument)
        {
            // Alerts
            foreach (Xml.DocumentAlert documentAlert in sdkDocument.Alerts)
            {
                documentAlert.Document = sdkDocument;
            }

            // Fields
            foreach (Xml.DocumentField documentField in sdkDocument.Fields)
            {
                documentField.Document = sdkDocument;
            }

            // Images
            foreach (Xml.DocumentImage documentImage in sdkDocument.Images)
            {
                documentImage.Document = sdkDocument;
            }

            // Regions
            foreach (Xml.DocumentRegion documentRegion in sdkDocument.Regions)
            {
                documentRegion.Document = sdkDocument;
            }
        }

        /// <summary>
        /// Recursively writes only local names, so any namespaces on the elements are dropped. Each
        /// element's own text is written before its child elements, and every value passes through
        /// CleanInvalidXmlChars.
        /// </summary>
        private static void WriteElement(XElement element, XmlWriter xw)
        {
            xw.WriteStartElement(element.Name.LocalName);

            foreach (XAttribute attribute in element.Attributes())
            {
                xw.WriteAttributeString(attribute.Name.LocalName, CleanInvalidXmlChars(attribute.Value));
            }

            // Only the element's first text node is written, so later text nodes in mixed content
            // are not emitted.
            XText elementText = element.Nodes().OfType<XText>().FirstOrDefault();
            if (elementText != null)
            {
                xw.WriteValue(CleanInvalidXmlChars(elementText.Value));
            }

            foreach (XElement child in element.Elements())
            {
                WriteElement(child, xw);
            }

            xw.WriteEndElement();
        }

        /// <summary>
        /// Removes a high surrogate not followed by a low one, a low surrogate not preceded by a
        /// high one, and anything outside tab, LF, CR and U+0020 to U+FFFD. Correctly paired
        /// surrogates fall inside that range and are kept.
        /// </summary>
        public static string CleanInvalidXmlChars(string text)
        {
            // From xml spec valid chars: 
            // #x9 | #xA | #xD | [#x20-#xD7FF] | [#xE000-#xFFFD] | [#x10000-#x10FFFF]    
            // any Unicode character, excluding the surrogate blocks, FFFE, and FFFF. 
            string re = @"[\uD800-\uDBFF](?![\uDC00-\uDFFF])|(?<![\uD800-\uDBFF])[\uDC00-\uDFFF]|[^\x09\x0A\x0D\x20-\uFFFD]";
            return System.Text.RegularExpressions.Regex.Replace(text, re, "");
        }

        /// <summary>
        /// Writes the bitmap as a Windows bitmap with its resolution in the header (libgdiplus writes 96 dpi whatever the bitmap's).
        /// </summary>
        private static void SaveBmp(Bitmap bitmap, MemoryStream imageStream)
        {
            // In a BMP the 14-byte file header is followed by the info header, whose horizontal
            // and vertical pixels-per-metre fields sit at offsets 38 and 42.
            bitmap.Save(imageStream, System.Drawing.Imaging.ImageFormat.Bmp);
            imageStream.Position = 38;
            // Dots per inch are divided by 0.0254 to get pixels per metre. For example, 300 dpi
            // gives 11811.02, rounded to 11811, and 96 dpi gives 3779.5, rounded to 3780.
            imageStream.Write(BitConverter.GetBytes((int)Math.Round(bitmap.HorizontalResolution / 0.0254)), 0, 4);
            imageStream.Write(BitConverter.GetBytes((int)Math.Round(bitmap.VerticalResolution / 0.0254)), 0, 4);
            // Leaves the position at the end, matching where Bitmap.Save left it, so callers see a
            // fully written stream.
            imageStream.Seek(0, SeekOrigin.End);
        }

        /// <summary>
        /// Re-encodes the bitmap in the stream as an HD Photo (WPF imaging, which is loaded only when a compressed
        /// sample is asked for).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void EncodeWmp(MemoryStream imageStream, float imageQuality)
        {
            // Expects the stream to hold a BMP positioned at 0. Callers rewind it after SaveBmp,
            // which leaves it at the end.
            WmpBitmapEncoder encoder = new System.Windows.Media.Imaging.WmpBitmapEncoder();
            encoder.ImageQualityLevel = imageQuality;
            // BitmapCacheOption.OnLoad decodes all pixels immediately. Without it, the frame could
            // still need the source bytes after the stream is truncated on the next line.
            encoder.Frames.Add(BitmapFrame.Create(imageStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad));

            // Truncating before saving makes the HD Photo output replace the BMP instead of
            // overlaying part of it.
            imageStream.SetLength(0);

            encoder.Save(imageStream);
        }

        /// <summary>
        /// Builds the SDK view of the document, which Save compresses into the SdkDocument element.
        /// Top-level attributes are written through XAttribute's default formatting for their
        /// types.
        /// </summary>
        private static XElement XmlSdkDocument(Document document, Boolean compressed)
        {
            // Serialization reads a clone rather than the live document; Save still holds the
            // document lock while the clone is made.
            Xml.Document sdkDocument = document.CloneForSDK();

            // Restore document references to previous state
            RestoreSdkDocumentReferences(sdkDocument);

            // SDK Document
            XElement xDocument = new XElement("SdkDocument",
                new XAttribute("Version", document.Engine.SoftwareVersion),
                new XAttribute("Id", sdkDocument.DocumentInfo.Id),
                // Document Info
                new XElement("DocumentInfo",
                    new XAttribute("CompletionStatus", sdkDocument.DocumentInfo.CompletionStatus),
                    new XAttribute("DocumentError", sdkDocument.DocumentInfo.DocumentError ?? String.Empty),
                    // Document Type
                    new XElement("DocumentType",
                        new XAttribute("Class", sdkDocument.DocumentInfo.DocumentType.Class),
                        new XAttribute("ClassCode", sdkDocument.DocumentInfo.DocumentType.ClassCode ?? String.Empty),
                        new XAttribute("ClassName", sdkDocument.DocumentInfo.DocumentType.ClassName ?? String.Empty),
                        new XAttribute("Guid", sdkDocument.DocumentInfo.DocumentType.Guid),
                        new XAttribute("Id", sdkDocument.DocumentInfo.DocumentType.Id),
                        new XAttribute("KeesingCode", sdkDocument.DocumentInfo.DocumentType.KeesingCode ?? String.Empty),
                        new XAttribute("IsGenericType", sdkDocument.DocumentInfo.DocumentType.IsGenericType),
                        new XAttribute("IssuerType", sdkDocument.DocumentInfo.DocumentType.IssuerType),
                        new XAttribute("CountryCode", sdkDocument.DocumentInfo.DocumentType.CountryCode ?? String.Empty),
                        new XAttribute("Issue", sdkDocument.DocumentInfo.DocumentType.Issue ?? String.Empty),
                        new XAttribute("IssuerCode", sdkDocument.DocumentInfo.DocumentType.IssuerCode ?? String.Empty),
                        new XAttribute("IssuerName", sdkDocument.DocumentInfo.DocumentType.IssuerName ?? String.Empty),
                        new XAttribute("Name", sdkDocument.DocumentInfo.DocumentType.Name ?? String.Empty),
                        new XAttribute("TypeOfIssue", sdkDocument.DocumentInfo.DocumentType.TypeOfIssue ?? String.Empty)
                    ),
                    new XAttribute("ElapsedTime", sdkDocument.DocumentInfo.ElapsedTime),
                    new XAttribute("Id", sdkDocument.DocumentInfo.Id),
                    new XAttribute("PresentationChanged", sdkDocument.DocumentInfo.PresentationChanged),
                    // Reader Info
                    new XElement("ReaderInfo",
                        new XAttribute("Calibrated", sdkDocument.DocumentInfo.ReaderInfo.Calibrated),
                        new XAttribute("CalibrationDate", sdkDocument.DocumentInfo.ReaderInfo.CalibrationDate),
                        new XAttribute("DeviceClass", sdkDocument.DocumentInfo.ReaderInfo.DeviceClass ?? String.Empty),
                        new XAttribute("DeviceName", sdkDocument.DocumentInfo.ReaderInfo.DeviceName ?? String.Empty),
                        new XAttribute("DocumentDetectEnabled", sdkDocument.DocumentInfo.ReaderInfo.DocumentDetectEnabled),
                        new XAttribute("DocumentTriggerMode", sdkDocument.DocumentInfo.ReaderInfo.DocumentTriggerMode),
                        new XAttribute("DuplexMode", sdkDocument.DocumentInfo.ReaderInfo.DuplexMode),
                        new XAttribute("SerialNumber", sdkDocument.DocumentInfo.ReaderInfo.SerialNumber ?? String.Empty)
                    ),
                    new XAttribute("Result", sdkDocument.DocumentInfo.Result),
                    new XAttribute("EngineRotationCorrection", sdkDocument.DocumentInfo.EngineRotationCorrection),
                    new XAttribute("EngineRotationCorrectionBack", sdkDocument.DocumentInfo.EngineRotationCorrectionBack),
                    new XAttribute("LibraryReferenceOrientationCorrection", sdkDocument.DocumentInfo.LibraryReferenceOrientationCorrection),
                    new XAttribute("LibraryReferenceOrientationCorrectionBack", sdkDocument.DocumentInfo.LibraryReferenceOrientationCorrectionBack),
                    new XAttribute("Size", sdkDocument.DocumentInfo.Size),
                    new XAttribute("Source", sdkDocument.DocumentInfo.Source ?? String.Empty),
                    new XAttribute("StandardSize", sdkDocument.DocumentInfo.StandardSize ?? String.Empty),
                    new XAttribute("Timestamp", sdkDocument.DocumentInfo.Timestamp)
                )
            );

            // Images
            XElement xImages = new XElement("Images");
            // Child sections always appear in this order: Images, Properties, Regions, Fields,
            // Alerts. Each section element is added even when its collection is empty.
            xDocument.Add(xImages);

            // Only image metadata is written here. Pixel data lives in the outer
            // /Sample/Document/Images section.
            XmlImages(xImages, sdkDocument.Images);

            // Properties
            XElement xProperties = new XElement("Properties");
            xDocument.Add(xProperties);

            XmlProperties(xProperties, sdkDocument.Properties);

            // Regions
            XElement xRegions = new XElement("Regions");
            xDocument.Add(xRegions);

            XmlRegions(xRegions, sdkDocument.Regions);

            // Fields
            XElement xFields = new XElement("Fields");
            xDocument.Add(xFields);

            XmlFields(xFields, sdkDocument.Fields);

            // Alerts
            XElement xAlerts = new XElement("Alerts");
            xDocument.Add(xAlerts);

            XmlAlerts(xAlerts, sdkDocument.Alerts);

            return xDocument;
        }

        /// <summary>
        /// Writes one Alert per alert, and a References list only for alerts that refer to at least
        /// one other document object.
        /// </summary>
        private static void XmlAlerts(XElement xAlerts, DocumentAlertCollection alerts)
        {
            foreach (Xml.DocumentAlert documentAlert in alerts)
            {
                XElement xAlert = new XElement("Alert",
                    new XAttribute("Actions", documentAlert.Actions ?? String.Empty),
                    new XAttribute("Description", documentAlert.Description ?? String.Empty),
                    new XAttribute("DisplayName", documentAlert.DisplayName ?? String.Empty),
                    new XAttribute("Disposition", documentAlert.Disposition ?? String.Empty),
                    new XAttribute("Id", documentAlert.Id),
                    new XAttribute("Information", documentAlert.Information ?? String.Empty),
                    new XAttribute("Name", documentAlert.Name),
                    new XAttribute("Result", documentAlert.Result)
                );

                xAlerts.Add(xAlert);

                // Reference Ids are written as the object's Id value directly, as in XmlRegions,
                // while XmlFields converts them to a Guid first.
                DocumentObjectCollection references = documentAlert.GetReferences();

                if (references.Count > 0)
                {
                    XElement xReferences = new XElement("References");
                    xAlert.Add(xReferences);

                    foreach (DocumentObject documentObject in references)
                    {
                        xReferences.Add(new XElement("Reference",
                            new XAttribute("Id", documentObject.Id)
                        ));
                    }
                }
            }
        }

        /// <summary>
        /// Always adds a Text child to the given element, even when drt is null, so every Field and
        /// Region has one, possibly with no attributes.
        /// </summary>
        private static void XmlDocumentRegionText(XElement xElement, SDK.Text.DocumentRegionText drt)
        {
            XElement xText = new XElement("Text");
            xElement.Add(xText);

            // With a null drt the Text element stays empty, with no attributes and no paragraphs.
            if (drt != null)
            {
                xText.SetAttributeValue("Confidence", drt.Confidence);
                xText.SetAttributeValue("Rectangle", drt.Rectangle);
                xText.SetAttributeValue("Text", drt.Text ?? String.Empty);

                foreach (SDK.Text.TextParagraph paragraph in drt.Paragraphs)
                {
                    XElement xParagraph = new XElement("Paragraph",
                        new XAttribute("Confidence", paragraph.Confidence),
                        new XAttribute("Rectangle", paragraph.Rectangle),
                        new XAttribute("Text", paragraph.Text ?? String.Empty));

                    foreach (SDK.Text.TextLine line in paragraph.Lines)
                    {
                        XElement xLine = new XElement("Line",
                            new XAttribute("Confidence", line.Confidence),
                            new XAttribute("Rectangle", line.Rectangle),
                            new XAttribute("Text", line.Text ?? String.Empty));

                        foreach (SDK.Text.TextCharacter character in line.Characters)
                        {
                            // Character data is base64-encoded as UTF-8, so control characters
                            // survive the cleaning in WriteElement. For example, 'A' is written as
                            // "QQ==".
                            String base64Encoded = character.Text == null ? String.Empty : Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(character.Text));

                            xLine.Add(new XElement("Character",
                                new XAttribute("Char", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(character.Char.ToString()))),
                                new XAttribute("Confidence", character.Confidence),
                                new XAttribute("Rectangle", character.Rectangle),
                                new XAttribute("Text", base64Encoded)));
                        }

                        xParagraph.Add(xLine);
                    }

                    xText.Add(xParagraph);
                }
            }
        }

        /// <summary>
        /// Writes one Field per SDK field, with its references and recognized text. Values are
        /// flattened to strings here.
        /// </summary>
        private static void XmlFields(XElement xFields, SDK.TransactionDocument.DocumentFieldCollection fields)
        {
            foreach (Xml.DocumentField documentField in fields)
            {
                String value = null;

                // Bitmap values are left empty; their pixels are written separately by Save under
                // /Sample/Document/Fields.
                if (documentField.Value != null && !(documentField.Value is Bitmap))
                {
                    if (documentField.Value is Byte[])
                    {
                        value = Convert.ToBase64String(documentField.Value as Byte[]);
                    }
                    else
                    {
                        // The invariant culture keeps numbers stable across machines; for example,
                        // 1.5 is always written as "1.5". Byte arrays use base64 instead.
                        value = Convert.ToString(documentField.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }

                // The string value is XML-encoded by XmlUtility before being set as an attribute.
                // ValueType stores the assembly-qualified type name, so a reader can recover the
                // original type.
                XElement xField = new XElement("Field",
                    new XAttribute("Id", documentField.Id),
                    new XAttribute("Name", documentField.Name),
                    new XAttribute("DataSource", documentField.DataSource),
                    new XAttribute("Description", documentField.Description ?? String.Empty),
                    new XAttribute("DisplayName", documentField.DisplayName),
                    new XAttribute("RegionOfInterest", documentField.RegionOfInterest),
                    new XAttribute("Reliability", documentField.Reliability),
                    new XAttribute("TypeAsString", documentField.TypeAsString),
                    new XAttribute("Value", value == null ? String.Empty : XmlUtility.XmlEncode(value)),
                    new XAttribute("ValueType", documentField.ValueType.AssemblyQualifiedName));

                xFields.Add(xField);

                DocumentObjectCollection references = documentField.GetReferences();

                if (references.Count > 0)
                {
                    XElement xReferences = new XElement("References");
                    xField.Add(xReferences);

                    foreach (CaldaVel.MiteTia.SDK.TransactionDocument.DocumentObject documentObject in references)
                    {
                        // Field references are written by converting each Id to a Guid.
                        xReferences.Add(new XElement("Reference", new XAttribute("Id", new Guid(documentObject.Id))));
                    }
                }

                // Added after References, so a Field's children are References, when present,
                // followed by Text.
                XmlDocumentRegionText(xField, documentField.Text);
            }
        }

        /// <summary>
        /// Images without a bitmap are skipped, matching the filter Save applies to the live
        /// document's images. Name and Lighting both come from the lighting value.
        /// </summary>
        private static void XmlImages(XElement xImages, SDK.TransactionDocument.DocumentImageCollection images)
        {
            foreach (Xml.DocumentImage documentImage in images)
            {
                if (documentImage.Bitmap != null)
                {
                    XElement xImage = new XElement("Image",
                        new XAttribute("Id", new Guid(documentImage.Id)),
                        new XAttribute("Name", documentImage.Lighting.ToString()),
                        new XAttribute("CaptureSettings", documentImage.CaptureSettings),
                        new XAttribute("Lighting", documentImage.Lighting),
                        new XAttribute("Side", documentImage.Side),
                        new XAttribute("RotationCorrection", documentImage.RotationCorrection));

                    xImages.Add(xImage);
                }
            }
        }

        /// <summary>
        /// Each property keeps its assembly-qualified type name. A null value is written as an
        /// empty string, because Convert.ToString returns String.Empty for null.
        /// </summary>
        private static void XmlProperties(XElement xProperties, DocumentPropertyCollection properties)
        {
            foreach (DocumentProperty documentProperty in properties)
            {
                xProperties.Add(new XElement("Property",
                    new XAttribute("Name", documentProperty.Name),
                    new XAttribute("Type", documentProperty.Type.AssemblyQualifiedName),
                    new XAttribute("Value", Convert.ToString(documentProperty.Value, System.Globalization.CultureInfo.InvariantCulture))
                ));
            }
        }

        /// <summary>
        /// Regions follow the same pattern as fields: attributes first, then References when any
        /// exist, then a Text child that is always present.
        /// </summary>
        private static void XmlRegions(XElement xRegions, SDK.TransactionDocument.DocumentRegionCollection regions)
        {
            foreach (Xml.DocumentRegion documentRegion in regions)
            {
                XElement xRegion = new XElement("Region",
                    new XAttribute("Id", documentRegion.Id),
                    new XAttribute("Name", documentRegion.Name),
                    new XAttribute("DocumentElement", documentRegion.DocumentElement),
                    new XAttribute("Rectangle", documentRegion.Rectangle));

                xRegions.Add(xRegion);

                DocumentObjectCollection references = documentRegion.GetReferences();

                if (references.Count > 0)
                {
                    XElement xReferences = new XElement("References");
                    xRegion.Add(xReferences);

                    foreach (CaldaVel.MiteTia.SDK.TransactionDocument.DocumentObject documentObject in references)
                    {
                        xReferences.Add(new XElement("Reference",
                            new XAttribute("Id", documentObject.Id)
                        ));
                    }
                }

                XmlDocumentRegionText(xRegion, documentRegion.Text);
            }
        }
    }
}
