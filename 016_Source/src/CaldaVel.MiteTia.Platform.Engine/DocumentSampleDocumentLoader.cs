/*
 * Rebuilds an SDK transaction document from a stored document sample stream. The sample's
 * SdkDocument payload is Base64-decoded, gunzipped and parsed as XML, and each section (info,
 * images, properties, regions, fields, alerts) is turned into SDK objects. Bitmaps for images,
 * regions and fields are copied into shared memory blocks. Those blocks are tracked per document
 * id in a locked dictionary, so a caller can free one document's blocks with
 * ReleaseDocumentSharedMemory, or free every remaining block with Dispose. Document info must load
 * first because its Id keys that dictionary, and images must load before regions because a region
 * is only built from an image already in document.Images.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;
using CaldaVel.MiteTia.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.MiteTia.SDK.Text;
using CaldaVel.Common;
using CaldaVel.Common.Xml;
using Document = CaldaVel.MiteTia.Platform.Engine.Data.Document;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Owns every shared memory block it creates until that block is released by document id or the
    /// loader is disposed, so one instance should outlive the documents it produced.
    /// </summary>
    internal class DocumentSampleDocumentLoader : IDisposable
    {

        #region Public Methods

        /// <summary>
        /// Returns null when the sample does not implement IDocumentSample2, or when an exception
        /// is thrown before the document object exists. An exception after that point returns the
        /// partly filled document, because the catch block only logs.
        /// </summary>
        public CaldaVel.MiteTia.SDK.TransactionDocument.Document LoadDocumentFromSample(Stream stream)
        {
            Log.Debug("DocumentSampleDocumentLoader: LoadDocumentFromSample ...");

            // The stopwatch is stopped after the try/catch, so the logged time also covers loads
            // that failed.
            Stopwatch sw = Stopwatch.StartNew();
            CaldaVel.MiteTia.SDK.TransactionDocument.Document document = null;

            try
            {
                // The sample is disposed when this block ends, so every image lookup against it
                // (images, region crops, field bitmaps) has to happen inside the block.
                using (IDocumentSample sample = DocumentSampleManager.Load(stream))
                {
                    // Only IDocumentSample2 carries the serialized SDK document; any other sample
                    // type falls through and the method returns null.
                    if (sample is IDocumentSample2)
                    {

                        // The payload layers are Base64 text, then a gzip stream, then XML, so
                        // they are unwrapped in that order before XElement.Load.
                        using (MemoryStream mStream = new MemoryStream(Convert.FromBase64String((sample as IDocumentSample2).SdkDocument)))
                        {
                            using (GZipStream gz = new GZipStream(mStream, CompressionMode.Decompress))
                            {
                                XElement root = XElement.Load(gz);

                                // DocumentInfo is read before any other section because the image,
                                // region and field loaders use document.DocumentInfo.Id as the
                                // shared memory cache key.
                                SDK.TransactionDocument.DocumentInfo documentInfo = LoadDocumentInfo(root.Element("DocumentInfo"));

                                document = new CaldaVel.MiteTia.SDK.TransactionDocument.Document
                                {
                                    DocumentInfo = documentInfo,
                                };

                                // Images must come before regions, since LoadDocumentRegions skips
                                // any region whose first reference is not an image already added
                                // here.
                                LoadDocumentImages(sample, document, root.Element("Images"));
                                LoadDocumentProperties(document, root.Element("Properties"));
                                LoadDocumentRegions(sample, document, root.Element("Regions"));
                                // Fields need the IDocumentSample2 view because their bitmaps come
                                // from its FieldBitmaps dictionary.
                                LoadDocumentFields(sample as IDocumentSample2, document, root.Element("Fields"));
                                LoadDocumentAlerts(document, root.Element("Alerts"));
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // The exception is swallowed, so callers learn of a failure only through a null or
                // incomplete result and this log entry.
                Log.Error(exc, "DocumentSampleDocumentLoader: Exception occured in LoadDocumentFromSample");
            }
            sw.Stop();

            Log.Debug("DocumentSampleDocumentLoader: LoadDocumentFromSample [{0} ms]", sw.ElapsedMilliseconds);

            return document;
        }

        /// <summary>
        /// Each Alert element must carry every attribute read here; a missing one makes .Value
        /// throw NullReferenceException, which aborts the rest of the load. A missing Alerts
        /// element throws in the same way.
        /// </summary>
        private void LoadDocumentAlerts(CaldaVel.MiteTia.SDK.TransactionDocument.Document document, XElement xAlerts)
        {
            foreach (XElement xAlert in xAlerts.Elements("Alert"))
            {
                string id = xAlert.Attribute("Id").Value;
                string name = xAlert.Attribute("Name").Value;
                // Yields an empty list, not null, when the alert has no References element.
                ArrayList references = LoadReferences(xAlert.Element("References"));
                string displayName = xAlert.Attribute("DisplayName").Value;
                string disposition = xAlert.Attribute("Disposition").Value;
                string description = xAlert.Attribute("Description").Value;
                string info = xAlert.Attribute("Information").Value;
                string actions = xAlert.Attribute("Actions").Value;
                // Enum.Parse matches the stored name case-sensitively, so "Genuine" parses but
                // "genuine" throws.
                AuthenticationResult result = (AuthenticationResult)Enum.Parse(typeof(AuthenticationResult), xAlert.Attribute("Result").Value);
                // Reliability is not stored in the XML, so every loaded alert gets 0.
                const float reliability = 0f;


                DocumentAlert alert = new DocumentAlert(id, name, displayName, description, info, actions, disposition, result, reliability, references);

                // The back-reference to the owning document is set before the alert joins the
                // collection.
                alert.Document = document;
                document.Alerts.Add(alert);
            }
        }

        private void LoadDocumentFields(IDocumentSample2 sample, CaldaVel.MiteTia.SDK.TransactionDocument.Document document, XElement xFields)
        {
            // Fetches, or creates on first use, the list of shared memory blocks for this
            // document, so field bitmaps are freed together with the image and region blocks.
            ICollection<SharedMemory> currentSharedMemory = GetSharedMemoryCache(document.DocumentInfo.Id);

            foreach (XElement xField in xFields.Elements("Field"))
            {
                string id = xField.Attribute("Id").Value;
                string name = xField.Attribute("Name").Value;
                ArrayList references = LoadReferences(xField.Element("References"));
                // Type.GetType returns null for a name it cannot resolve; LoadValue then matches
                // no typed branch and falls back to XmlDecode.
                Type valueType = Type.GetType(xField.Attribute("ValueType").Value);
                // Field values are HTML-decoded before conversion (for example "&lt;" becomes
                // "<"), while property values are not.
                object value = LoadValue(HttpUtility.HtmlDecode(xField.Attribute("Value").Value), valueType);
                Rectangle regionOfInterest = LoadRectangle(xField.Attribute("RegionOfInterest").Value);
                // The invariant culture makes "0.95" parse as 0.95 whatever the machine's locale
                // is.
                double reliability = Convert.ToDouble(xField.Attribute("Reliability").Value, CultureInfo.InvariantCulture);
                string displayName = xField.Attribute("DisplayName").Value;
                string description = xField.Attribute("Description").Value;
                SDK.Text.DocumentRegionText text = LoadDocumentRegionText(xField.Element("Text"));
                // DataSource is optional; when it is absent the empty string fails Enum.TryParse,
                // which leaves dataSource at 0.
                XAttribute xDS = xField.Attribute("DataSource");
                string sDS = xDS == null ? string.Empty : xDS.Value;
                DocumentDataSource dataSource = 0;
                // The TryParse result is ignored, so an unrecognised name also leaves the value 0
                // instead of failing the load.
                Enum.TryParse(sDS, out dataSource);

                // Fields with a stored bitmap are built with the shared memory name and byte
                // count; fields without one use the shorter constructor and carry no image.
                if (sample.FieldBitmaps.ContainsKey(id))
                {
                    Bitmap bitmap = sample.FieldBitmaps[id];
                    SharedMemory imageSharedMem = Document.CopyBitmapToSharedMemory(bitmap);
                    // The block is recorded under the document id so that
                    // ReleaseDocumentSharedMemory or Dispose can free it later.
                    currentSharedMemory.Add(imageSharedMem);

                    SDK.TransactionDocument.DocumentField field = new SDK.TransactionDocument.DocumentField(id, name, displayName, description, value, valueType, regionOfInterest, reliability, dataSource, references, text, imageSharedMem.Name, imageSharedMem.Bytes);

                    field.Document = document;
                    document.Fields.Add(field);
                }
                else
                {
                    SDK.TransactionDocument.DocumentField field = new SDK.TransactionDocument.DocumentField(id, name, displayName, description, value, valueType, regionOfInterest, reliability, dataSource, references, text);

                    field.Document = document;
                    document.Fields.Add(field);

                }
            }
        }

        /// <summary>
        /// Every Image element needs all the attributes read below; the Id must be a Guid string,
        /// because it is also used to fetch the pixels from the sample.
        /// </summary>
        private void LoadDocumentImages(IDocumentSample sample, CaldaVel.MiteTia.SDK.TransactionDocument.Document document, XElement xImages)
        {
            ICollection<SharedMemory> currentSharedMemory = GetSharedMemoryCache(document.DocumentInfo.Id);
            foreach (XElement xImage in xImages.Elements("Image"))
            {
                string id = xImage.Attribute("Id").Value;
                string name = xImage.Attribute("Name").Value;
                // Images are always created without references.
                ArrayList references = null;
                string captureSettings = xImage.Attribute("CaptureSettings").Value;
                CaldaVel.MiteTia.SDK.TransactionDocument.DocumentSide side = (CaldaVel.MiteTia.SDK.TransactionDocument.DocumentSide)Enum.Parse(typeof(CaldaVel.MiteTia.SDK.TransactionDocument.DocumentSide), xImage.Attribute("Side").Value);
                string lighting = xImage.Attribute("Lighting").Value;
                // Convert.ToInt32 without a culture is enough here, since the value is a plain
                // integer.
                int rotationCorrection = Convert.ToInt32(xImage.Attribute("RotationCorrection").Value);
                // The temporary bitmap is disposed once its pixels sit in shared memory, so only
                // the shared block outlives this loop iteration.
                using (Bitmap b = sample.GetImage(new Guid(id)).ToBitmap())
                {
                    SharedMemory imageSharedMem = Document.CopyBitmapToSharedMemory(b);
                    currentSharedMemory.Add(imageSharedMem);

                    SDK.TransactionDocument.DocumentImage image = new SDK.TransactionDocument.DocumentImage(id, side, lighting, captureSettings, references, imageSharedMem.Name, imageSharedMem.Bytes, rotationCorrection);
                    image.Document = document;
                    document.Images.Add(image);
                }
            }
        }

        /// <summary>
        /// Required attributes throw when missing; the four rotation attributes and the two change
        /// flags are optional and default to 0 and false.
        /// </summary>
        private static SDK.TransactionDocument.DocumentInfo LoadDocumentInfo(XElement xDocumentInfo)
        {
            DocumentType documentType = LoadDocumentType(xDocumentInfo.Element("DocumentType"));
            ReaderInfo readerInfo = LoadReaderInfo(xDocumentInfo.Element("ReaderInfo"));
            string id = xDocumentInfo.Attribute("Id").Value;
            // Timestamp is parsed with the current culture, unlike the invariant-culture numbers
            // elsewhere, so its stored text must match the running locale's date format.
            DateTime timestamp = Convert.ToDateTime(xDocumentInfo.Attribute("Timestamp").Value);
            int elapsedTime = Convert.ToInt32(xDocumentInfo.Attribute("ElapsedTime").Value);
            DocumentCompletionStatus completionStatus = (DocumentCompletionStatus)Enum.Parse(typeof(DocumentCompletionStatus), xDocumentInfo.Attribute("CompletionStatus").Value);
            string error = xDocumentInfo.Attribute("DocumentError").Value;
            // The score is not stored in the XML, so it is always 0.
            const float score = 0f;
            string source = xDocumentInfo.Attribute("Source").Value;
            SizeF size = LoadSizeF(xDocumentInfo.Attribute("Size").Value);
            string sizeName = xDocumentInfo.Attribute("StandardSize").Value;
            AuthenticationResult result = (AuthenticationResult)Enum.Parse(typeof(AuthenticationResult), xDocumentInfo.Attribute("Result").Value);

            // These attributes are looked up without .Value so that a sample lacking them still
            // loads.
            var xrc = xDocumentInfo.Attribute("EngineRotationCorrection");
            var ercf = xDocumentInfo.Attribute("EngineRotationCorrectionBack");
            var xrco = xDocumentInfo.Attribute("LibraryReferenceOrientationCorrection");
            var xrcf = xDocumentInfo.Attribute("LibraryReferenceOrientationCorrectionBack");

            var xor = xDocumentInfo.Attribute("OrientationChanged");
            var xmc = xDocumentInfo.Attribute("PresentationChanged");

            int engineRotationCorrection = xrc == null ? 0 : Convert.ToInt32(xrc.Value);
            int engineRotationCorrectionBack = ercf == null ? 0 : Convert.ToInt32(ercf.Value);
            int libraryReferenceOrientationCorrection = xrco == null ? 0 : Convert.ToInt32(xrco.Value);
            int libraryReferenceOrientationCorrectionBack = xrcf == null ? 0 : Convert.ToInt32(xrcf.Value);

            // Short-circuiting leaves the flag false when the attribute is absent; when present,
            // Convert.ToBoolean accepts "True" or "false" in any letter case.
            var orientationChanged = xor != null && Convert.ToBoolean(xor.Value);
            var presentationChanged = xmc != null && Convert.ToBoolean(xmc.Value);

            // The genuine flag is derived from the result, not read from the XML: Result="Genuine"
            // gives true and any other result gives false.
            return new SDK.TransactionDocument.DocumentInfo(id, timestamp, elapsedTime, completionStatus, error, score, result == AuthenticationResult.Genuine, documentType, source, size, sizeName, result, readerInfo,
                engineRotationCorrection, engineRotationCorrectionBack, libraryReferenceOrientationCorrection, libraryReferenceOrientationCorrectionBack, orientationChanged, presentationChanged);
        }

        /// <summary>
        /// Each property is converted through LoadValue using its stored type name; a failed
        /// conversion keeps the raw string as the value.
        /// </summary>
        private void LoadDocumentProperties(CaldaVel.MiteTia.SDK.TransactionDocument.Document document, XElement xProperties)
        {
            foreach (XElement xProperty in xProperties.Elements("Property"))
            {
                string name = xProperty.Attribute("Name").Value;
                Type type = Type.GetType(xProperty.Attribute("Type").Value);
                object value = LoadValue(xProperty.Attribute("Value").Value, type);

                DocumentProperty property = new DocumentProperty(name, type, value);

                document.Properties.Add(property);
            }
        }

        /// <summary>
        /// Crops each region out of its source image and stores the crop in shared memory, so
        /// consumers get the region's pixels directly.
        /// </summary>
        private void LoadDocumentRegions(IDocumentSample sample, CaldaVel.MiteTia.SDK.TransactionDocument.Document document, XElement xRegions)
        {
            ICollection<SharedMemory> currentSharedMemory = GetSharedMemoryCache(document.DocumentInfo.Id);

            foreach (XElement xRegion in xRegions.Elements("Region"))
            {
                string id = xRegion.Attribute("Id").Value;
                string name = xRegion.Attribute("Name").Value;
                ArrayList references = LoadReferences(xRegion.Element("References"));
                Rectangle rectangle = LoadRectangle(xRegion.Attribute("Rectangle").Value);
                DocumentElement element = (DocumentElement)Enum.Parse(typeof(DocumentElement), xRegion.Attribute("DocumentElement").Value);
                SDK.Text.DocumentRegionText text = LoadDocumentRegionText(xRegion.Element("Text"));

                // A region is added only when its first reference is a non-empty id of an image
                // already in document.Images; every other region is skipped without a log entry.
                if (references.Count > 0)
                {
                    var sImageId = references[0] as string;

                    if (!string.IsNullOrEmpty(sImageId))
                    {
                        var img = document.Images[sImageId];
                        if (img != null)
                        {
                            // The full image is fetched again from the sample and cropped with
                            // Clone. A rectangle that reaches past the bitmap makes Clone throw,
                            // which ends the whole load in the catch block.
                            using (Bitmap bitmap = sample.GetImage(new Guid(sImageId)).ToBitmap())
                            using (Bitmap section = bitmap.Clone(rectangle, bitmap.PixelFormat))
                            {
                                // Only the crop is copied into shared memory; both temporary
                                // bitmaps are disposed when the using blocks end.
                                SharedMemory newRegionImageMem = Document.CopyBitmapToSharedMemory(section);
                                currentSharedMemory.Add(newRegionImageMem);


                                SDK.TransactionDocument.DocumentRegion region = new SDK.TransactionDocument.DocumentRegion(id, name, rectangle, element, text,
                                    references.Count == 0 ? null : references, newRegionImageMem.Name, newRegionImageMem.Bytes);

                                region.Document = document;
                                document.Regions.Add(region);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the text tree text → paragraphs → lines → characters. A missing Text element
        /// yields an empty DocumentRegionText rather than null, and an empty Text attribute at any
        /// level is stored as null.
        /// </summary>
        private static SDK.Text.DocumentRegionText LoadDocumentRegionText(XElement xText)
        {
            // These locals are reused at every nesting level; each level assigns all three before
            // reading them, so no value leaks from one level to the next.
            double confidence = 0;
            Rectangle rectangle = new Rectangle();
            string text = null;
            SDK.Text.DocumentRegionText tregtex = new SDK.Text.DocumentRegionText();

            if (xText != null)
            {
                text = xText.Attribute("Text").Value;
                tregtex.Confidence = Convert.ToDouble(xText.Attribute("Confidence").Value, CultureInfo.InvariantCulture);
                tregtex.Rectangle = LoadRectangle(xText.Attribute("Rectangle").Value);
                tregtex.Text = string.IsNullOrEmpty(text) ? null : text;

                foreach (XElement xParagraph in xText.Elements("Paragraph"))
                {
                    confidence = Convert.ToDouble(xParagraph.Attribute("Confidence").Value, CultureInfo.InvariantCulture);
                    rectangle = LoadRectangle(xParagraph.Attribute("Rectangle").Value);
                    text = xParagraph.Attribute("Text").Value;

                    SDK.Text.TextParagraph treg = new SDK.Text.TextParagraph();
                    treg.Confidence = confidence;
                    treg.Rectangle = rectangle;
                    treg.Text = string.IsNullOrEmpty(text) ? null : text;

                    // para and treg are the same object; the alias only names it for the loop
                    // below.
                    SDK.Text.TextParagraph para = treg;

                    foreach (XElement xLine in xParagraph.Elements("Line"))
                    {
                        confidence = Convert.ToDouble(xLine.Attribute("Confidence").Value, CultureInfo.InvariantCulture);
                        rectangle = LoadRectangle(xLine.Attribute("Rectangle").Value);
                        text = xLine.Attribute("Text").Value;

                        SDK.Text.TextLine treg1 = new SDK.Text.TextLine();
                        treg1.Confidence = confidence;
                        treg1.Rectangle = rectangle;
                        treg1.Text = string.IsNullOrEmpty(text) ? null : text;

                        SDK.Text.TextLine line = treg1;

                        foreach (XElement xCharacter in xLine.Elements("Character"))
                        {
                            confidence = Convert.ToDouble(xCharacter.Attribute("Confidence").Value, CultureInfo.InvariantCulture);
                            // Character Text and Char are stored as Base64 of UTF-8 bytes, which
                            // keeps any character valid inside an XML attribute.
                            text = Encoding.UTF8.GetString(Convert.FromBase64String(xCharacter.Attribute("Text").Value));
                            rectangle = LoadRectangle(xCharacter.Attribute("Rectangle").Value);
                            // char.Parse needs the decoded string to be exactly one UTF-16 unit; a
                            // character that decodes to a surrogate pair or to nothing throws and
                            // aborts the load.
                            char ch = char.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(xCharacter.Attribute("Char").Value)));

                            SDK.Text.TextCharacter treg2 = new SDK.Text.TextCharacter();
                            treg2.Confidence = confidence;
                            treg2.Rectangle = rectangle;
                            treg2.Text = string.IsNullOrEmpty(text) ? null : text;
                            treg2.Char = ch;

                            SDK.Text.TextCharacter character = treg2;

                            line.Characters.Add(character);
                        }

                        para.Lines.Add(line);
                    }

                    tregtex.Paragraphs.Add(para);
                }
            }

            return tregtex;
        }

        /// <summary>
        /// The Class, IssuerType, CountryCode attributes and the optional code attribute read into
        /// keesingCode fall back to Unknown, Unknown, an empty string and null. Every other
        /// attribute is required.
        /// </summary>
        private static DocumentType LoadDocumentType(XElement xDocumentType)
        {
            string id = xDocumentType.Attribute("Id").Value;
            string guid = xDocumentType.Attribute("Guid").Value;
            string name = xDocumentType.Attribute("Name").Value;
            DocumentClass @class = xDocumentType.Attribute("Class") != null ? (DocumentClass)Enum.Parse(typeof(DocumentClass), xDocumentType.Attribute("Class").Value) : DocumentClass.Unknown;
            string classCode = xDocumentType.Attribute("ClassCode").Value;
            string className = xDocumentType.Attribute("ClassName").Value;
            string issuerCode = xDocumentType.Attribute("IssuerCode").Value;
            string issuerName = xDocumentType.Attribute("IssuerName").Value;
            string issue = xDocumentType.Attribute("Issue").Value;
            string typeOfIssue = xDocumentType.Attribute("TypeOfIssue").Value;
            var keesingAttribute = xDocumentType.Attribute("KeesingCode");
            string keesingCode = keesingAttribute != null ? keesingAttribute.Value : null;
            // Convert.ToBoolean accepts only "True" or "False" in any letter case; any other text
            // throws FormatException.
            bool isGenericType = Convert.ToBoolean(xDocumentType.Attribute("IsGenericType").Value);
            IssuerType issuerType = IssuerType.Unknown;
            if (xDocumentType.Attribute("IssuerType") != null)
            {
                issuerType = (IssuerType)Enum.Parse(typeof(IssuerType), xDocumentType.Attribute("IssuerType").Value);
            }
                
            string countryCode = String.Empty;
            if (xDocumentType.Attribute("CountryCode") != null)
            {
                countryCode = xDocumentType.Attribute("CountryCode").Value;
            }    

            return new DocumentType(id, guid, name, @class, classCode, className, issuerCode, issuerName, issue, typeOfIssue, keesingCode, isGenericType, countryCode, issuerType);
        }
        
        /// <summary>
        /// Every attribute is required, and the two enums must match their names exactly.
        /// CalibrationDate is parsed with the current culture.
        /// </summary>
        private static ReaderInfo LoadReaderInfo(XElement xReaderInfo)
        {
            bool calibrated = Convert.ToBoolean(xReaderInfo.Attribute("Calibrated").Value);
            DateTime calibrationDate = Convert.ToDateTime(xReaderInfo.Attribute("CalibrationDate").Value);
            string deviceClass = xReaderInfo.Attribute("DeviceClass").Value;
            string deviceName = xReaderInfo.Attribute("DeviceName").Value;
            bool documentDetectEnabled = Convert.ToBoolean(xReaderInfo.Attribute("DocumentDetectEnabled").Value);
            DocumentTriggerType documentTriggerMode = (DocumentTriggerType)Enum.Parse(typeof(DocumentTriggerType), xReaderInfo.Attribute("DocumentTriggerMode").Value);
            DuplexModeType duplexMode = (DuplexModeType)Enum.Parse(typeof(DuplexModeType), xReaderInfo.Attribute("DuplexMode").Value);
            string serialNumber = xReaderInfo.Attribute("SerialNumber").Value;

            return new ReaderInfo
            {
                Calibrated = calibrated,
                CalibrationDate = calibrationDate,
                DeviceClass = deviceClass,
                DeviceName = deviceName,
                DocumentDetectEnabled = documentDetectEnabled,
                DocumentTriggerMode = documentTriggerMode,
                DuplexMode = duplexMode,
                SerialNumber = serialNumber
            };
        }

        /// <summary>
        /// Reads Rectangle.ToString text such as "{X=10,Y=-5,Width=200,Height=40}": each key is
        /// found by regex, and the digits after '=' become X=10, Y=-5, Width=200, Height=40.
        /// </summary>
        static Rectangle LoadRectangle(string s)
        {
            // X and Y allow a leading minus sign, while Width and Height accept digits only.
            Regex x = new Regex(@"X=-?\d+");

            var mx = x.Match(s);
            // If a key is missing, the failed match has length 0, Split yields a single element,
            // and indexing [1] throws IndexOutOfRangeException.
            int X = Convert.ToInt32(s.Substring(mx.Index, mx.Length).Split('=')[1]);

            Regex y = new Regex(@"Y=-?\d+");
            var my = y.Match(s);
            int Y = Convert.ToInt32(s.Substring(my.Index, my.Length).Split('=')[1]);

            Regex w = new Regex(@"Width=\d+");
            var mw = w.Match(s);
            int Width = Convert.ToInt32(s.Substring(mw.Index, mw.Length).Split('=')[1]);

            Regex h = new Regex(@"Height=\d+");
            var mh = h.Match(s);
            int Height = Convert.ToInt32(s.Substring(mh.Index, mh.Length).Split('=')[1]);

            return new Rectangle(X, Y, Width, Height);
        }

        /// <summary>
        /// Always returns a list, empty when the References element is absent, holding the Id
        /// strings in document order.
        /// </summary>
        private static ArrayList LoadReferences(XElement xReferences)
        {
            ArrayList list = new ArrayList();

            if (xReferences != null)
            {
                foreach (XElement xRef in xReferences.Elements("Reference"))
                {
                    string id = xRef.Attribute("Id").Value;
                    list.Add(id);
                }
            }

            return list;
        }

        /// <summary>
        /// Reads SizeF.ToString text such as "{Width=85.6, Height=54}" into 85.6f and 54f, using
        /// the invariant culture so the decimal point is always '.'.
        /// </summary>
        static SizeF LoadSizeF(string s)
        {
            // The decimal alternative is listed first so that "Width=85.6" matches whole; with the
            // integer form first, the match would stop at "Width=85".
            Regex w = new Regex(@"Width=\d+\.\d+|Width=\d+");
            var mw = w.Match(s);
            float Width = Convert.ToSingle(s.Substring(mw.Index, mw.Length).Split('=')[1], CultureInfo.InvariantCulture);

            Regex h = new Regex(@"Height=\d+\.\d+|Height=\d+");
            var mh = h.Match(s);
            float Height = Convert.ToSingle(s.Substring(mh.Index, mh.Length).Split('=')[1], CultureInfo.InvariantCulture);

            return new SizeF(Width, Height);
        }

        /// <summary>
        /// Converts stored text to the declared type. Bitmap yields null, and an unlisted or
        /// unresolved type is XML-decoded as a string. Any conversion error returns the raw text,
        /// so for an int type the input "abc" comes back as the string "abc" and the runtime type
        /// can differ from the declared one.
        /// </summary>
        private static object LoadValue(string s, Type type)
        {
            object value = null;
            try
            {
                if (type == typeof(Bitmap))
                {
                }
                else if (type == typeof(byte[]))
                {
                    value = Convert.FromBase64String(s);
                }
                else if (type == typeof(bool))
                {
                    value = Convert.ToBoolean(s, CultureInfo.InvariantCulture);
                }
                else if (type == typeof(DateTime))
                {
                    value = Convert.ToDateTime(s, CultureInfo.InvariantCulture);
                }
                else if (type == typeof(double))
                {
                    value = Convert.ToDouble(s, CultureInfo.InvariantCulture);
                }
                else if (type == typeof(int))
                {
                    value = Convert.ToInt32(s, CultureInfo.InvariantCulture);
                }
                else if (type == typeof(float))
                {
                    value = Convert.ToSingle(s, CultureInfo.InvariantCulture);
                }
                else
                {
                    value = XmlUtility.XmlDecode(s);
                }
            }
            catch
            {
                value = s;
            }
            return value;
        }
        #endregion

        #region Other Public Members

        /// <summary>
        /// Maps a document id to every shared memory block created for that document; all access
        /// through the two helpers below holds a lock on this dictionary.
        /// </summary>
        readonly IDictionary<string, ICollection<SharedMemory>> m_SharedMemoryCache = new Dictionary<string, ICollection<SharedMemory>>();

        /// <summary>
        /// Get-or-create: the first call for an id adds an empty list, and later calls return that
        /// same list, which the loaders append to directly.
        /// </summary>
        private ICollection<SharedMemory> GetSharedMemoryCache(string documentId)
        {
            lock (m_SharedMemoryCache)
            {
                if (!m_SharedMemoryCache.ContainsKey(documentId))
                    m_SharedMemoryCache.Add(documentId, new List<SharedMemory>());

                return m_SharedMemoryCache[documentId];
            }
        }

        /// <summary>
        /// Disposes each block of the document and then drops its entry. An unknown id, or a second
        /// call for the same id, does nothing.
        /// </summary>
        public void ReleaseDocumentSharedMemory(string documentId)
        {
            lock (m_SharedMemoryCache)
            {
                if (m_SharedMemoryCache.ContainsKey(documentId))
                {
                    foreach (SharedMemory mem in m_SharedMemoryCache[documentId])
                        mem.Dispose();

                    m_SharedMemoryCache.Remove(documentId);
                }
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes every block still tracked, which means those of documents not already freed
        /// through ReleaseDocumentSharedMemory.
        /// </summary>
        public void Dispose()
        {
            foreach (ICollection<SharedMemory> key in m_SharedMemoryCache.Values)
                foreach (SharedMemory mem in key)
                    mem.Dispose();

            GC.SuppressFinalize(this);
        }

        #endregion
    }

}
