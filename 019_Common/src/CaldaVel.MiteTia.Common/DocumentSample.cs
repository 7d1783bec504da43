/*
 * Reads, caches and writes a document sample: a sample's header fields, its decoded binary blobs
 * and its still-encoded images. LoadSample builds an instance from an XML document:
 * InitializeSample fills the header properties and the collections, and images stay as raw bytes.
 * GetImage decodes those bytes on first request and caches the result in a dictionary that Dispose
 * empties. Side lookups pass through IsDuplex and GetSimplexSide, so single-sided samples answer
 * requests for either side. Save either copies the Source file byte for byte or rebuilds the XML,
 * runs it through EnDeCoder and writes it behind a small binary header.
 */
namespace CaldaVel.MiteTia.Common
{
    using CaldaVel.Common;
    using CaldaVel.Common.Imaging;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using System.Collections;
    using System.Xml.XPath;
    using System.Windows.Media.Imaging;
    using System.Drawing.Imaging;

    /// <summary>
    /// Header fields are set through internal setters, mainly by InitializeSample. Images stay in
    /// ImageBytes until a GetImage call decodes and caches them, and the cache belongs to this
    /// instance until Dispose.
    /// </summary>
    public class DocumentSample : IDocumentSample, IDocumentSampleHeader, IDisposable
    {
        /// <summary>
        /// Raw image file bytes (JPEG 2000, BMP or any format WPF reads), keyed by descriptor.
        /// Filled during loading and never replaced by the decoded bitmaps.
        /// </summary>
        public IDictionary<ImageDescription, byte[]> ImageBytes { get; private set; }
        /// <summary>
        /// Binary payloads already decoded from Base64, keyed by descriptor. SetBinary adds or
        /// replaces entries, and the GetBinary overloads search them linearly.
        /// </summary>
        public IDictionary<BinaryDescription, byte[]> Binaries = new Dictionary<BinaryDescription, byte[]>();

        /// <summary>
        /// Lazily filled cache of decoded bitmaps. Every bitmap placed here is disposed by Dispose,
        /// so callers of GetImage share these instances and must not dispose them.
        /// </summary>
        private IDictionary<ImageDescription, FastBitmap> Images = new Dictionary<ImageDescription, FastBitmap>();

        private readonly EnDeCoder crypto = new EnDeCoder();

        /// <summary>
        /// Sample that is not loaded and just exposes the header elements
        /// </summary>
        internal DocumentSample()
        {
            // Starts with empty collections so that a header-only sample can still be enumerated
            // and saved without null checks.
            BinaryDescriptions = new List<BinaryDescription>();
            ImageDescriptions = new List<ImageDescription>();
            ImageBytes = new Dictionary<ImageDescription, byte[]>();
        }

        internal static DocumentSample LoadSample(XDocument xDocument)
        {
            // Only path shown that builds a populated sample. The instance's Source is not set
            // here, and Save needs it.
            var instance = new DocumentSample();
            InitializeSample(instance, xDocument);
            return instance;
        }
        protected static void InitializeSample(DocumentSample instance, XDocument xDocument)
        {
            // Required attributes are read with .Value directly, so a missing one throws
            // NullReferenceException, and a malformed Guid throws FormatException. Optional
            // attributes below fall back to Guid.Empty or string.Empty.
            instance.Id = new Guid(xDocument.XPathSelectElement("/Sample").Attribute("Id").Value);
            instance.DocumentType = xDocument.XPathSelectElement("/Sample/Session").Attribute("DocumentType").Value;
            instance.DocumentTypeId = xDocument.XPathSelectElement("/Sample/Session").Attribute("DocumentTypeId") != null ? new Guid(xDocument.XPathSelectElement("/Sample/Session").Attribute("DocumentTypeId").Value) : Guid.Empty;
            instance.FrontDocumentType = xDocument.XPathSelectElement("/Sample/Session").Attribute("FrontDocumentType") != null ? xDocument.XPathSelectElement("/Sample/Session").Attribute("FrontDocumentType").Value : string.Empty;
            instance.FrontDocumentTypeId = xDocument.XPathSelectElement("/Sample/Session").Attribute("FrontDocumentTypeId") != null ? new Guid(xDocument.XPathSelectElement("/Sample/Session").Attribute("FrontDocumentTypeId").Value) : Guid.Empty;
            instance.BackDocumentType = xDocument.XPathSelectElement("/Sample/Session").Attribute("BackDocumentType") != null ? xDocument.XPathSelectElement("/Sample/Session").Attribute("BackDocumentType").Value : string.Empty;
            instance.BackDocumentTypeId = xDocument.XPathSelectElement("/Sample/Session").Attribute("BackDocumentTypeId") != null ? new Guid(xDocument.XPathSelectElement("/Sample/Session").Attribute("BackDocumentTypeId").Value) : Guid.Empty;
            var timestampString = xDocument.XPathSelectElement("/Sample/Session").Attribute("Timestamp").Value;
            // Parsed with the invariant culture, so the XmlConvert round-trip text that Save
            // writes for a DateTime attribute reads back.
            instance.Timestamp = DateTime.Parse(timestampString, CultureInfo.InvariantCulture);

            instance.SoftwareVersion = xDocument.XPathSelectElement("/Sample/MiteTia").Attribute("SoftwareVersion").Value;
            instance.LibraryVersion = xDocument.XPathSelectElement("/Sample/MiteTia").Attribute("LibraryVersion").Value;
            instance.LicenseKey = xDocument.XPathSelectElement("/Sample/MiteTia").Attribute("LicenseKey").Value;
            instance.CustomerName = xDocument.XPathSelectElement("/Sample/MiteTia").Attribute("CustomerName").Value;

            // Never read from the XML, so a loaded sample always reports an empty manufacturer.
            instance.DeviceManufacturer = string.Empty;

            var reader = xDocument.XPathSelectElement("/Sample/Reader");
            if (reader.Attribute("DeviceModel") != null)
            {
                instance.DeviceModel = reader.Attribute("DeviceModel").Value;
            }
            instance.DeviceName = reader.Attribute("DeviceName").Value;
            if (reader.Attribute("DeviceClass") != null)
            {
                instance.DeviceClass = reader.Attribute("DeviceClass").Value;
            }
            // Both properties receive the same reader serial, but Save writes only SerialNumber.
            instance.DeviceSerialNumber = instance.SerialNumber = reader.Attribute("SerialNumber").Value;

            // Repeats the optional DeviceClass read: when the attribute is absent, the value from
            // the earlier branch (or null) is kept.
            instance.DeviceClass = xDocument.XPathSelectElement("/Sample/Reader").Attribute("DeviceClass")?.Value ?? instance.DeviceClass;

            var calibratedString = xDocument.XPathSelectElement("/Sample/Reader").Attribute("Calibrated").Value;
            instance.Calibrated = bool.Parse(calibratedString);

            var dateString = xDocument.XPathSelectElement("/Sample/Reader").Attribute("CalibrationDate").Value;
            instance.CalibrationDate = DateTime.Parse(dateString, CultureInfo.InvariantCulture);

            // A missing PValue attribute becomes an empty string here, which the next step turns
            // into NaN rather than null.
            var pValueString = xDocument.XPathSelectElement("/Sample/Session").Attribute("PValue")?.Value ?? string.Empty;
            try
            {
                // An empty string gives NaN. Unparsable text throws inside the try, and the catch
                // leaves PValue at its default null. NaN survives a Save and load cycle because
                // "R" formats it as "NaN" and the invariant parse reads that back.
                instance.PValue = string.IsNullOrEmpty(pValueString) ? double.NaN : Convert.ToDouble(pValueString, CultureInfo.InvariantCulture);
            }
            catch
            {
                /* ignore */
            }

            instance.Result = xDocument.XPathSelectElement("/Sample/Session").Attribute("Result").Value;
            var riskFactorString = xDocument.XPathSelectElement("/Sample/Session").Attribute("RiskFactor").Value;
            // Save writes RiskFactor through XmlConvert, and this invariant-culture parse reads
            // that form back.
            instance.RiskFactor = float.Parse(riskFactorString, CultureInfo.InvariantCulture);

            // Both the Binaries and Images container elements must exist, or XPathSelectElement
            // returns null and the loop throws. Save always writes both.
            foreach (XElement binaryElement in xDocument.XPathSelectElement("/Sample/Document/Binaries").Elements("Binary"))
            {
                var id = binaryElement.Attribute("Id") == null ? Guid.Empty : new Guid(binaryElement.Attribute("Id").Value);
                var dataSource = binaryElement.Attribute("DataSource").Value;
                // The stored DataSource is normalized, for example "2DBarcode" becomes "Barcode".
                // The XPath on the next line keeps the attribute as written, so it still matches
                // the source element.
                var _dataSource = GetDataSourceForString(dataSource);

                var xPath = string.Format("/Sample/Document/Binaries/Binary[@DataSource='{0}']", dataSource);

                var fsBase64Data = Convert.FromBase64String(binaryElement.Value);

                var descriptor = new BinaryDescription(id, _dataSource, xPath);
                instance.BinaryDescriptions.Add(descriptor);
                // The description list always grows, but SetBinary overwrites the payload when the
                // dictionary already holds an equal key. Duplicates therefore leave two list
                // entries and one payload.
                instance.SetBinary(descriptor, fsBase64Data);
            }

            foreach (XElement imageElement in xDocument.XPathSelectElement("/Sample/Document/Images").Elements("Image"))
            {
                var id = imageElement.Attribute("Id") == null ? Guid.Empty : new Guid(imageElement.Attribute("Id").Value);
                var lighting = imageElement.Attribute("Lighting").Value;
                var side = imageElement.Attribute("Side").Value;
                var contentType = imageElement.Attribute("ContentType").Value;

                var xPath = string.Format("/Sample/Document/Images/Image[@Side='{0}' and @Lighting='{1}']", side, lighting);

                var fsBase64Data = Convert.FromBase64String(imageElement.Value);

                var descriptor = new ImageDescription(id, side, lighting, contentType, xPath);
                instance.ImageDescriptions.Add(descriptor);
                // Dictionary.Add throws ArgumentException if an equal descriptor is already
                // present. Duplicate images fail the whole load, unlike binaries.
                instance.ImageBytes.Add(descriptor, fsBase64Data);
            }
        }

        private void CopySampleToStream(Stream stream)
        {
            try
            {
                // FileShare.None makes this fail while any other handle has the Source file open,
                // and it blocks other opens during the copy.
                using (var inFile = new FileStream(Source, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    var buf = new byte[20480];
                    int bytesRead;

                    // Copies in 20480-byte chunks until Read returns 0. A 50000-byte file takes
                    // three reads of 20480, 20480 and 9040 bytes.
                    while ((bytesRead = inFile.Read(buf, 0, buf.Length)) > 0)
                    {
                        stream.Write(buf, 0, bytesRead);
                    }
                    stream.Flush();
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex);
                // The exception is logged and then rethrown unchanged, so callers still see the
                // original failure.
                throw;
            }
        }

        /// <summary>
        /// Unique identifier for the sample.
        /// </summary>
        public Guid Id { get; internal set; }

        public byte[] GetBinary(Guid id)
        {
            // Returns the first match in dictionary order, or null when none matches, because the
            // default KeyValuePair has a null Value. Binaries loaded without an Id all share
            // Guid.Empty, so looking up Guid.Empty returns whichever comes first.
            return Binaries.FirstOrDefault(it => it.Key.Id == id).Value;
        }

        public byte[] GetBinary(string _dataIdentifier)
        {
            // Normalizing the argument first lets callers pass either a raw name such as
            // "magstripe" or the stored "MagneticStripe". Matching is case-insensitive.
            var dataSource = GetDataSourceForString(_dataIdentifier);
            return Binaries.FirstOrDefault(it => it.Key.DataSource.Equals(dataSource, StringComparison.InvariantCultureIgnoreCase)).Value;
        }

        public void SetBinary(BinaryDescription _desc, byte[] _binary)
        {
            // Replacement relies on BinaryDescription's equality, not reference identity.
            // SetBinary does not touch BinaryDescriptions, so a new key added here is not written
            // by Save unless it is also listed there.
            if (!Binaries.ContainsKey(_desc))
            {
                Binaries.Add(_desc, _binary);
            }
            else
            {
                Binaries[_desc] = _binary;
            }
        }

        public FastBitmap GetImage(Guid id)
        {
            FastBitmap bmp = null;
            // Checks the decoded cache first. Only on a miss are the raw bytes decoded and the
            // result stored under the raw entry's key, so later calls return the same instance.
            var rst = Images.FirstOrDefault(it => it.Key.Id == id);
            if (rst.Value == null)
            {
                var bytes = ImageBytes.FirstOrDefault(it => it.Key.Id == id);
                if (bytes.Value != null)
                {
                    bmp = LoadImage(bytes.Value);
                    Images.Add(bytes.Key, bmp);
                }
            }
            else
            {
                bmp = rst.Value;
            }
            return bmp;
        }

        public byte[] GetImageBytes(string side, string lighting, out string contentType)
        {
            // Throws for an unknown side name (EnumExt.Parse is assumed to). The name is compared
            // to descriptors as imageSide.ToString(), ignoring case.
            var imageSide = EnumExt.Parse<DocumentSide>(side);
            if (!IsDuplex())
            {
                // For single-sided samples, "Front" means whichever side the sample actually
                // holds, and any other request means the opposite one. Example: a sample with only
                // Back images maps Front to Back and Back to Front.
                imageSide = imageSide == DocumentSide.Front ? GetSimplexSide() : (GetSimplexSide() == DocumentSide.Front ? DocumentSide.Back : DocumentSide.Front);
            }
            var image = ImageBytes.FirstOrDefault(it => it.Key.Side.Equals(imageSide.ToString(), StringComparison.InvariantCultureIgnoreCase) && it.Key.Lighting.Equals(lighting, StringComparison.InvariantCultureIgnoreCase));
            if (image.Key != null)
            {
                contentType = image.Key.ContentType;
                return image.Value;
            }
            // No matching side and lighting gives null bytes and a null content type, not an
            // exception.
            contentType = null;
            return null;
        }
		
        public FastBitmap GetImage(string side, string lighting)
        {
            var imageSide = EnumExt.Parse<DocumentSide>(side);
            if (!IsDuplex())
            {
                // Applies the same simplex side remapping as GetImageBytes, so both methods
                // resolve a request to the same image.
                imageSide = imageSide == DocumentSide.Front ? GetSimplexSide() : (GetSimplexSide() == DocumentSide.Front ? DocumentSide.Back : DocumentSide.Front);
            }

            FastBitmap bmp = null;
            // The cache is searched by side and lighting, not by Id. A bitmap cached by
            // GetImage(Guid) is reused here when its descriptor matches.
            var rst = Images.FirstOrDefault(it => it.Key.Side.Equals(imageSide.ToString(), StringComparison.InvariantCultureIgnoreCase) && it.Key.Lighting.Equals(lighting, StringComparison.InvariantCultureIgnoreCase));
            if (rst.Value == null)
            {
                var bytes = ImageBytes.FirstOrDefault(it => it.Key.Side.Equals(imageSide.ToString(), StringComparison.InvariantCultureIgnoreCase) && it.Key.Lighting.Equals(lighting, StringComparison.InvariantCultureIgnoreCase));
                if (bytes.Value != null)
                {
                    bmp = LoadImage(bytes.Value);
                    Images.Add(bytes.Key, bmp);
                }
            }
            else
            {
                bmp = rst.Value;
            }
            return bmp;
        }
        public void Save(Stream stream)
        {
            // Only samples whose Source is a URL or a directory are rebuilt from memory. A file
            // Source is copied as it is. A null Source throws at StartsWith, and a path that
            // doesn't exist throws from File.GetAttributes.
            if (Source.StartsWith("http://") || Source.StartsWith("https://") || (File.GetAttributes(Source) & FileAttributes.Directory) == FileAttributes.Directory)
            {
                // The element and attribute names mirror what InitializeSample reads, so the saved
                // XML loads back through the same path.
                var xDocument = new XDocument(
                    new XElement("Sample",
                       new XAttribute("Version", 1),
                       new XAttribute("Id", Id),

                       new XElement("MiteTia",
                        new XAttribute("SoftwareVersion", (SoftwareVersion ?? string.Empty)),
                        new XAttribute("LibraryVersion", (LibraryVersion ?? string.Empty)),
                        new XAttribute("LicenseKey", (LicenseKey ?? string.Empty)),
                        new XAttribute("CustomerName", (CustomerName ?? string.Empty))
                        ),

                       new XElement("Reader",
                        new XAttribute("DeviceClass", (DeviceClass ?? string.Empty)),
                        new XAttribute("DeviceName", (DeviceName ?? string.Empty)),
                        new XAttribute("DeviceModel", (DeviceModel ?? string.Empty)),
                        new XAttribute("SerialNumber", (SerialNumber ?? string.Empty)),
                        new XAttribute("Calibrated", Calibrated),
                        new XAttribute("CalibrationDate", CalibrationDate)
                        ),

                       new XElement("Session",
                        new XAttribute("DocumentType", (DocumentType ?? string.Empty)),
                        new XAttribute("DocumentTypeId", DocumentTypeId),
                        new XAttribute("FrontDocumentType", (FrontDocumentType ?? string.Empty)),
                        new XAttribute("FrontDocumentTypeId", FrontDocumentTypeId),
                        new XAttribute("BackDocumentType", (BackDocumentType ?? string.Empty)),
                        new XAttribute("BackDocumentTypeId", BackDocumentTypeId),
                        new XAttribute("PValue", PValue.HasValue ? PValue.Value.ToString("R", CultureInfo.InvariantCulture) : string.Empty),
                        new XAttribute("Result", (Result ?? string.Empty)),
                        new XAttribute("RiskFactor", RiskFactor),
                        new XAttribute("Timestamp", Timestamp)
                        ),

                        new XElement("Document",
                            new XElement("Binaries"),
                            new XElement("Images")
                        )
                    )
                );

                // Bytes are found by side and lighting, case-insensitive, so when two descriptions
                // share both values, the first matching entry's bytes are written for each. Every
                // description needs matching bytes, because null content is passed to the Base64
                // encoder.
                foreach (var imgDesc in ImageDescriptions)
                {

                    string contentType = null;
                    var image = ImageBytes.FirstOrDefault(it => it.Key.Side.Equals(imgDesc.Side, StringComparison.InvariantCultureIgnoreCase) && it.Key.Lighting.Equals(imgDesc.Lighting, StringComparison.InvariantCultureIgnoreCase));
                    contentType = image.Key?.ContentType;
                    var bytes = image.Value;
                    xDocument.XPathSelectElement("/Sample/Document/Images").Add(
                        new XElement("Image",
                            new XAttribute("Id", imgDesc.Id),
                            new XAttribute("Lighting", imgDesc.Lighting),
                            new XAttribute("Side", imgDesc.Side),
                            new XAttribute("ContentType", contentType),
                            Convert.ToBase64String(bytes)
                        )
                    );

                }
                foreach (var binDesc in BinaryDescriptions)
                {
                    // DataSource is already normalized, and normalizing it again in GetBinary
                    // leaves it unchanged. Each description is written with the payload found
                    // under its data source name.
                    var bytes = GetBinary(binDesc.DataSource);
                    xDocument.XPathSelectElement("/Sample/Document/Binaries").Add(
                        new XElement("Binary",
                            new XAttribute("Id", binDesc.Id),
                            new XAttribute("DataSource", binDesc.DataSource),
                            Convert.ToBase64String(bytes)
                        )
                    );
                }

                byte[] baSampleData = null;

                using (var ms = new MemoryStream())
                {
                    // A compact form without indentation, newlines or an XML declaration keeps the
                    // encoded payload small. XDocument.Load still reads it.
                    var settings = new XmlWriterSettings()
                    {
                        Indent = false,
                        NewLineHandling = NewLineHandling.None,
                        OmitXmlDeclaration = true
                    };

                    using (XmlWriter writer = XmlWriter.Create(ms, settings))
                    {
                        xDocument.Save(writer);
                    }
                    // Rewinds the memory stream so that EncodeStream reads the XML from its first
                    // byte, not from the end where the writer left it.
                    ms.Position = 0;

                    var crypto = new EnDeCoder();
                    // The returned stream is disposed right after its bytes are copied, so only
                    // baSampleData carries the payload forward.
                    using (var msOut = crypto.EncodeStream(ms, false))
                    {
                        baSampleData = msOut.ToArray();
                    }
                }

                // An empty encoded payload writes nothing at all, not even the header.
                if (baSampleData != null && baSampleData.Length > 0)
                {
                    try
                    {
                        // The writer is deliberately left undisposed, because disposing a
                        // BinaryWriter also closes the caller's stream. Layout is 8 signature
                        // bytes, a 4-byte little-endian version, a 4-byte little-endian length and
                        // then the payload, so a 1000-byte payload produces 1016 bytes starting at
                        // offset 16.
                        BinaryWriter writer = new BinaryWriter(stream);

                        //allows us and any callers to know what that this is a sample file
                        byte[] baSignature = { 0x84, 0xBC, 0x00, 0x00, 0x80, 0xC4, 0x7B, 0x9E };
                        writer.Write(baSignature);

                        //we are storing the version here to define serialization method used
                        int iVersion = 1;
                        writer.Write(iVersion);

                        //stores buffer length
                        int iBufferSize = baSampleData.Length;
                        writer.Write(iBufferSize);

                        //a call to save will end up in location we can deserialize with this value
                        writer.Write(baSampleData);
                        writer.Flush();
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "An error occured while attempting to save sample to specified stream.");
                        throw;
                    }
                }
            }
            else CopySampleToStream(stream);
        }
        /// <summary>
        /// Set to empty on load and not written by Save.
        /// </summary>
        public string DeviceManufacturer { get; internal set; }
        public string DeviceModel { get; internal set; }
        public string DeviceName { get; internal set; }
        /// <summary>
        /// Mirrors SerialNumber after loading. Save does not write it separately.
        /// </summary>
        public string DeviceSerialNumber { get; internal set; }


        /// <summary>
        /// Source file for the sample.
        /// </summary>
        public string Source { get; internal set; }

        public string SampleName { get; internal set; }
        /// <summary>
        /// Alias for DeviceName with no storage of its own.
        /// </summary>
        public string DocumentReader { get { return DeviceName; } }
        public string DocumentType { get; internal set; }
        public Guid DocumentTypeId { get; internal set; }
        public string FrontDocumentType { get; internal set; }
        public Guid FrontDocumentTypeId { get; internal set; }
        public string BackDocumentType { get; internal set; }
        public Guid BackDocumentTypeId { get; internal set; }
        /// <summary>
        /// Timestamp of when the sample was captured.
        /// </summary>
        public DateTime Timestamp { get; internal set; }

        /// <summary>
        /// A list containing descriptors for all contained binaries.
        /// </summary>
        public ICollection<BinaryDescription> BinaryDescriptions { get; private set; }

        /// <summary>
        /// Filled in document order during loading. IsDuplex, GetSimplexSide and Save all iterate
        /// this list rather than the ImageBytes keys.
        /// </summary>
        public ICollection<ImageDescription> ImageDescriptions { get; private set; }

        /// <summary>
        /// Verion of the capturing software
        /// </summary>
        public string SoftwareVersion { get; internal set; }

        /// <summary>
        /// Version of the MiteTia Library used to capture the sample.
        /// </summary>
        public string LibraryVersion { get; internal set; }
        /// <summary>
        /// License key being used to capture sample.
        /// </summary>
        public string LicenseKey { get; internal set; }
        public string CustomerName { get; internal set; }
        /// <summary>
        /// Device class of the capture device.
        /// </summary>
        public string DeviceClass { get; internal set; }
        /// <summary>
        /// Serial number of the capture device.
        /// </summary>
        public string SerialNumber { get; internal set; }

        /// <summary>
        /// True if the capture device has been calibrated.
        /// </summary>
        public bool Calibrated { get; internal set; }
        /// <summary>
        /// If the device has been calibrated, this is the date the device was calibrated.
        /// </summary>
        public DateTime CalibrationDate { get; internal set; }
        /// <summary>
        /// Probability of authentic
        /// </summary>
        public double? PValue { get; internal set; }

        public string Result { get; internal set; }
        /// <summary>
        /// RiskFactor
        /// </summary>
        public float RiskFactor { get; internal set; }


        /// <summary>
        /// Maps source names onto the stored names: "2dbarcode" becomes "Barcode", "MAGSTRIPE"
        /// becomes "MagneticStripe", "mrz" becomes "MRZ", and "SmartCard_EF.COM" becomes
        /// "ContactlessChip_COM". Other values pass through unchanged.
        /// </summary>
        public static string GetDataSourceForString(string value)
        {
            var output = value;
            if (string.Compare(value, "2DBarcode", true) == 0)
            {
                output = "Barcode";
            }
            else if (string.Compare(value, "magstripe", true) == 0)
            {
                output = "MagneticStripe";
            }
            else if (string.Compare(value, "MRZ", true) == 0)
            {
                output = "MRZ";
            }
            else if (value.StartsWith("SmartCard", StringComparison.InvariantCultureIgnoreCase) || value.StartsWith("Contactless", StringComparison.InvariantCultureIgnoreCase))
            {
                output = value.Replace("SmartCard", "ContactlessChip").Replace("_EF.", "_");
            }
            return output;
        }

        internal static FastBitmap LoadImage(byte[] imageBytes)
        {
            FastBitmap bmp;
            using (var mem = new MemoryStream(imageBytes))
            {
                // JPEG 2000 is detected first, so it loads without WPF.
                if (Jpeg2000Image.IsJp2Stream(mem))
                {
                    bmp = Jpeg2000Image.Load(mem);
                }
                else if ((imageBytes.Length > 2 && imageBytes[0] == 'B' && imageBytes[1] == 'M') || !WpfPresent)
                {
                    // Windows bitmaps (uncompressed samples), and every format where WPF is absent, are read with GDI+.
                    using (var bitmap = new System.Drawing.Bitmap(mem))
                    {
                        if (bitmap.HorizontalResolution <= 0 || bitmap.VerticalResolution <= 0)
                        {
                            // libgdiplus reports none for a Windows bitmap: its header's pixels per metre (biXPelsPerMeter,
                            // biYPelsPerMeter); a header without resolution reads as 96 dpi in GDI+ on Windows.
                            bool header = imageBytes[0] == 'B' && imageBytes.Length >= 46;
                            // Pixels per metre times 0.0254 gives dots per inch. For example, 3780
                            // gives about 96.01 dpi and 11811 about 300 dpi. Offsets 38 and 42 are
                            // read only when the buffer is at least 46 bytes and starts with 'B'.
                            // Otherwise, or for a value of 0 or less, 96 is used.
                            float x = header ? BitConverter.ToInt32(imageBytes, 38) * 0.0254f : 0, y = header ? BitConverter.ToInt32(imageBytes, 42) * 0.0254f : 0;
                            bitmap.SetResolution(x > 0 ? x : 96, y > 0 ? y : 96);
                        }
                        bmp = new FastBitmap(bitmap);
                    }
                }
                else
                {
                    // Runs while mem is still open, which the WPF decode needs because the frame
                    // is created without caching.
                    bmp = LoadImageFrame(mem);
                }
            }

            return bmp;
        }

        // WPF's imaging (PresentationCore), which Mono lacks: HD Photo (compressed samples) needs it.
        private static readonly bool WpfPresent = Type.GetType("System.Windows.Media.Imaging.BitmapFrame, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") != null;

        // Decodes the other formats with WPF, kept apart so that JPEG 2000 images load where WPF is absent.
        private static FastBitmap LoadImageFrame(MemoryStream mem)
        {
                    FastBitmap bmp;
                    // BitmapCacheOption.None defers decoding, so pixels are pulled from mem during
                    // CopyPixels below. This is why the call must finish before LoadImage disposes
                    // the stream.
                    var frame = BitmapFrame.Create(mem, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);

                    var rect = System.Windows.Int32Rect.Empty;
                    rect.Width = frame.PixelWidth;
                    rect.Height = frame.PixelHeight;

                    // Any frame that is not 24 bits per pixel is given an 8-bit indexed target.
                    var fmt = frame.Format.BitsPerPixel == 24 ? PixelFormat.Format24bppRgb : PixelFormat.Format8bppIndexed;
                    bmp = new FastBitmap(frame.PixelWidth, frame.PixelHeight, fmt);
                    bmp.SetResolution((float)frame.DpiX, (float)frame.DpiY);
                    // The buffer size is rows times the target's stride. For example, a 24-bit 100
                    // by 50 frame copies into 50 rows of the stride FastBitmap chose.
                    frame.CopyPixels(rect, bmp.Bits.Scan0, frame.PixelHeight * bmp.Bits.Stride, bmp.Bits.Stride);
                    return bmp;
        }

        public virtual void Dispose()
        {
            // Disposes every decoded bitmap and clears the cache. The raw ImageBytes and Binaries
            // stay, so a later GetImage decodes again.
            foreach (var it in Images)
            {
                it.Value.Dispose();
            }
            Images.Clear();
        }

        protected internal bool IsDuplex()
        {
            // Counts distinct side strings among images whose lighting is not "Location". For
            // example, Front/White, Front/UV and Back/White give two sides, so the sample is
            // duplex. The Distinct call is case-sensitive.
            return ImageDescriptions.Where(d => !d.Lighting.Equals("Location", StringComparison.InvariantCultureIgnoreCase)).Select(d => d.Side).Distinct().Count() > 1;
        }

        protected internal DocumentSide GetSimplexSide()
        {
            // Returns the first non-Location image's side, since GroupBy keeps the order in which
            // keys first appear. With no such image, the result is default(DocumentSide).
            return ImageDescriptions.Where(d => !d.Lighting.Equals("Location", StringComparison.InvariantCultureIgnoreCase)).Select(d => EnumExt.Parse<DocumentSide>(d.Side)).GroupBy(value => value)
                .Select(group => group.Key).FirstOrDefault();
        }
    }
}
