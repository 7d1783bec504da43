/*
 * Builds IDocumentSample objects from three kinds of source: a directory of loose files, a single
 * file or stream in a binary container format, or an HTTP(S) URL served by the SMS service. The
 * public Load overloads choose the path. URLs go to LoadFromSMS and need credentials, directories
 * go to LoadFromDirectory, and files are checked for an eight-byte signature before LoadFromFile
 * and LoadFromStream parse them. The container path reads a length-prefixed XML block, decodes it
 * through the shared static EnDeCoder, and hands the XML to DocumentSample or DocumentSample2
 * according to its Version attribute. The URL path fetches a details XML, then downloads each
 * referenced binary and image through GetStreamForUri.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Acts as a container for document samples that can be loaded.
    /// </summary>
    public sealed class DocumentSampleManager
    {
        /// <summary>
        /// The private constructor keeps the class from being instantiated, since every member is
        /// static and used through the class name.
        /// </summary>
        private DocumentSampleManager()
        { }

        /// <summary>
        /// The namespace for the SMS XML format.
        /// </summary>
        static readonly XNamespace xmlns = "http://schemas.samplevendor.example/2009/06/SampleManagement.SampleContract";
        /// <summary>
        /// A single EnDeCoder instance is shared by every call to LoadFromStream and decodes the
        /// embedded XML block before it is parsed.
        /// </summary>
        static readonly EnDeCoder crypto = new EnDeCoder();

        /// <summary>
        /// Create a document sample by loading from a stream.
        /// </summary>
        /// <param name="stream">The input stream containing the sample.</param>
        /// <returns>A new instance of a document sample.</returns>
        public static IDocumentSample Load(Stream stream)
        {
            // The stream is read from its current position. A stream without the signature, with a
            // non-positive size or with an unknown version yields null rather than an exception.
            return LoadFromStream(stream);
        }

        /// <summary>
        /// Create a document sample from a specified source. 
        /// </summary>
        /// <param name="source">The location of the document sample. For SMS samples this is a URL, for other samples 
        /// this is a file.</param>
        /// <param name="credentials">The system credentials used to access a secure connection.</param>
        /// <returns>A new instance of a document sample.</returns>
        public static IDocumentSample Load(string source, ICredentials credentials)
        {
            IDocumentSample result = null;
            if (source.StartsWith("http://") ||
                source.StartsWith("https://"))
            {
                result = LoadFromSMS(source, credentials);
            }
            else
            {
                // A non-URL source falls through to the single-argument overload, so the
                // credentials are ignored for files and directories.
                result = Load(source);
            }
            return result;
        }

        /// <summary>
        /// Create a document sample from a specified source. 
        /// </summary>
        /// <param name="source">The location of the document sample. For non-SMS samples this is a file or directory.</param>
        /// <returns>A new instance of a document sample.</returns>
        public static IDocumentSample Load(string source)
        {
            IDocumentSample result = null;
            if (source.StartsWith("http://") ||
                source.StartsWith("https://"))
            {
                // URLs are rejected here because LoadFromSMS needs credentials; callers must use
                // the two-argument overload for them.
                throw new NotSupportedException("Cannot load SMS sample without credentials.");
            }
            // File.GetAttributes throws if the path does not exist, so a missing source surfaces
            // as an exception rather than as a null result.
            if ((File.GetAttributes(source) & FileAttributes.Directory) == FileAttributes.Directory)
            {
                result = LoadFromDirectory(source);
            }
            else
            {
                try
                {
                    using (FileStream fs = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        BinaryReader br = new BinaryReader(fs);
                        // The first eight bytes are compared with this signature, and LoadFromFile
                        // is called only on a match; otherwise result stays null. LoadFromFile
                        // reopens the file and checks the signature again.
                        byte[] tempBuffer2 = new byte[] { 0x84, 0xbc, 0x00, 0x00, 0x80, 0xc4, 0x7b, 0x9e };
                        byte[] headerA = new byte[8];

                        // A single Read can return fewer than eight bytes for a short file; the
                        // unfilled bytes stay zero and the comparison then fails.
                        br.Read(headerA, 0, headerA.Length);
                        if (headerA.SequenceEqual(tempBuffer2))
                        {
                            result = LoadFromFile(source);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is logged and rethrown with its original stack trace, so callers
                    // still see the exception.
                    Log.Error(ex);
                    throw;
                }
            }

            return result;
        }

		/// <summary>
		/// Builds a sample from a directory using optional sample.xml metadata, every .dat file as
		/// a binary and every supported image file as an image, with all file contents read fully
		/// into memory.
		/// </summary>
		private static IDocumentSample LoadFromDirectory(string source)
		{
			var result = new DocumentSample();
			result.Source = source;

			var di = new DirectoryInfo(source);
		    // Each directory load gets a fresh random Id, so loading the same directory twice
		    // gives two different Ids.
		    result.Id = Guid.NewGuid();
            // The directory name and last write time are defaults that sample.xml may override
            // below.
            result.SampleName = di.Name;
            result.Timestamp = di.LastWriteTime;
            var fis = di.GetFiles();
            // The match is exact and case-sensitive, so a file named Sample.xml is not picked up.
            var sampleXmlFile = fis.FirstOrDefault(it => it.Name == "sample.xml");
            if (sampleXmlFile != null)
            {
                var doc = XDocument.Load(sampleXmlFile.FullName);
                // The date element is required here because .Value is read without a null check; a
                // date that is present but fails to parse falls back to DateTime.MinValue below.
                var timestamp = doc.XPathSelectElement("/sample/session/date").Value;
                try
                {
                    result.Timestamp = DateTime.Parse(timestamp, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                    result.Timestamp = DateTime.MinValue;
                }
                // The device name comes from session/device, or else from reader/name. If neither
                // has text it stays empty and becomes (unknown) at the end.
                var deviceNameNode = doc.XPathSelectElement("/sample/session/device");
                if (deviceNameNode != null && !String.IsNullOrEmpty(deviceNameNode.Value))
                {
                    result.DeviceName = deviceNameNode.Value;
                }
                else
                {
                    var readerNameNode = doc.XPathSelectElement("/sample/reader/name");
                    if (readerNameNode != null && !String.IsNullOrEmpty(readerNameNode.Value))
                    {
                        result.DeviceName = readerNameNode.Value;
                    }
                }
                // The type element is read without a null check, so sample.xml must contain it; an
                // empty value becomes (unknown) at the end.
                result.DocumentType = doc.XPathSelectElement("/sample/type").Value;
                var nameNode = doc.XPathSelectElement("/sample/name");
                if (nameNode != null && !String.IsNullOrEmpty(nameNode.Value))
                {
                    result.SampleName = nameNode.Value;
                }
            }

            // Load Binaries
            foreach (var fi in fis.Where(it =>
                it.Name.EndsWith(
                    ".dat",
                    StringComparison.InvariantCultureIgnoreCase
                )).ToArray())
            {
                // The file name minus its extension is mapped to a data source, so for Foo.dat the
                // string Foo is passed to GetDataSourceForString.
                string dataSource = DocumentSample.GetDataSourceForString(Path.GetFileNameWithoutExtension(fi.Name));
                string uri = fi.FullName;
                var bd = new BinaryDescription(dataSource, uri);
                result.BinaryDescriptions.Add(bd);
                byte[] bytes = File.ReadAllBytes(uri);
                // The description is added to BinaryDescriptions before SetBinary stores the bytes
                // under it.
                result.SetBinary(bd, bytes);
            }

            // Load images
            foreach (var fi in fis.Where(it =>
                it.Name.EndsWith(
                    ".bmp",
                    StringComparison.InvariantCultureIgnoreCase
                ) ||
                it.Name.EndsWith(
                    ".jp2",
                    StringComparison.InvariantCultureIgnoreCase
                ) ||
                it.Name.EndsWith(
                    ".jpg",
                    StringComparison.InvariantCultureIgnoreCase
                ) ||
                it.Name.EndsWith(
                    ".jpeg",
                    StringComparison.InvariantCultureIgnoreCase
                ) ||
                it.Name.EndsWith(
                    ".png",
                    StringComparison.InvariantCultureIgnoreCase
                ) ||
                it.Name.EndsWith(
                    ".wdp",
                    StringComparison.InvariantCultureIgnoreCase
                )).ToArray())
            {
                // Files whose names start with Back- in any letter case are back-side images; all
                // others are treated as the front side.
                string side = (
                    fi.Name.StartsWith(
                        "Back-",
                        StringComparison.InvariantCultureIgnoreCase
                    ) ? "Back" : "Front");
                // Lighting is the file name without its extension and without the Back- prefix.
                // For example, Back-UV.png gives side Back and lighting UV, and White.jpg gives
                // Front and White. Replace is case-sensitive, so back-UV.png is still a Back image
                // but its lighting stays back-UV.
                string lighting = Path.GetFileNameWithoutExtension(
                    fi.Name.Replace(
                        "Back-",
                        String.Empty
                ));
                string contentType;
                // The content type comes from the extension, lowercased and without the dot, so
                // Photo.JPG gives image/jpg and scan.jp2 gives image/jp2. Files ending in .wdp get
                // image/vnd.ms-photo instead.
                if (String.Compare(
                    fi.Extension,
                    ".wdp",
                    StringComparison.InvariantCultureIgnoreCase
                ) != 0)
                {
                    contentType = String.Format(
                        "image/{0}",
                        Path.GetExtension(fi.Name).Trim(new char[] { '.' }).ToLowerInvariant()
                    );
                }
                else
                {
                    contentType = "image/vnd.ms-photo";
                }
                string path = fi.FullName;
                var imageDescription = new ImageDescription(side, lighting, contentType, path);
                result.ImageDescriptions.Add(imageDescription);
                byte[] bytes = File.ReadAllBytes(path);
                // The bytes are stored keyed by the same ImageDescription object that was just
                // added to ImageDescriptions.
                result.ImageBytes.Add(imageDescription, bytes);
            }

			// Placeholders are filled last so both fields are non-empty whether or not sample.xml
			// existed or supplied them.
			if (string.IsNullOrEmpty(result.DeviceName)) result.DeviceName = "(unknown)";
			if (string.IsNullOrEmpty(result.DocumentType)) result.DocumentType = "(unknown)";

			return result;
		}

    	/// <summary>
    	/// The file is opened a second time and rewound to position 0 so LoadFromStream can read
    	/// the signature itself; Source is then set to the file path. A signature mismatch returns
    	/// null.
    	/// </summary>
    	private static IDocumentSample LoadFromFile(string source)
        {
            DocumentSample result = null;
            using (FileStream fs = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                BinaryReader br = new BinaryReader(fs);
                byte[] tempBuffer2 = new byte[] { 0x84, 0xbc, 0x00, 0x00, 0x80, 0xc4, 0x7b, 0x9e };
                byte[] headerA = new byte[8];

                br.Read(headerA, 0, headerA.Length);
                if (headerA.SequenceEqual(tempBuffer2))
                {
                    fs.Position = 0;
                    result = LoadFromStream(fs);
                    result.Source = source;
                }
            }

            return result;
        }

        /// <summary>
        /// The container is read in this order: an eight-byte signature, a 32-bit size that must be
        /// positive, a 32-bit length of the XML block, then that many encoded XML bytes.
        /// BinaryReader reads both integers little-endian.
        /// </summary>
        private static DocumentSample LoadFromStream(Stream stream)
        {
            DocumentSample result = null;

            BinaryReader br = new BinaryReader(stream);
            byte[] tempBuffer2 = new byte[] { 0x84, 0xbc, 0x00, 0x00, 0x80, 0xc4, 0x7b, 0x9e };
            byte[] headerA = new byte[8];

            br.Read(headerA, 0, headerA.Length);
            if (headerA.SequenceEqual(tempBuffer2))
            {
                int size = br.ReadInt32();
                if (size > 0)
                {
                    int xmlSize = br.ReadInt32();
                    // ReadBytes returns fewer bytes if the stream ends early, so a truncated block
                    // reaches the decoder short instead of throwing here.
                    Stream xmlStream = new MemoryStream(br.ReadBytes(xmlSize));

                    xmlStream = crypto.DecodeStream(xmlStream);
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // A null XmlResolver stops the reader from resolving external DTDs or entities
                    // referenced by the decoded XML.
                    settings.XmlResolver = null;
                    XDocument doc = XDocument.Load(XmlReader.Create(xmlStream, settings));

                    XAttribute version = doc.Root.Attribute("Version");
                    // A missing Version attribute means format 1, and Version 2 selects
                    // DocumentSample2. A non-numeric value throws from Convert.ToInt32, and any
                    // other number leaves result null.
                    switch (version == null ? 1 : Convert.ToInt32(version.Value))
                    {
                        case 1:
                            result = DocumentSample.LoadSample(doc);
                            break;

                        case 2:
                            result = DocumentSample2.LoadSample2(doc);
                            break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The sample XML is fetched with ?include=details appended, then every listed binary and
        /// image is downloaded with the same credentials, each by a separate GET.
        /// </summary>
        private static IDocumentSample LoadFromSMS(string source, ICredentials credentials)
        {
            DocumentSample result = new DocumentSample();
            result.Source = source;

            using (var stream = GetStreamForUri(source + "?include=details", credentials))
            using (var reader = new XmlTextReader(stream))
            {
                reader.XmlResolver = null;
                var doc = XDocument.Load(reader);

                XmlNamespaceManager xnm = new XmlNamespaceManager(new NameTable());
                xnm.AddNamespace("x", xmlns.NamespaceName);

                // ReferenceId and CaptureTime are required: a missing element makes .Value throw,
                // and the Id must parse as a Guid string.
                result.Id = new Guid(doc.XPathSelectElement("/x:Sample/x:ReferenceId", xnm).Value);
                string captureTime = doc.XPathSelectElement("/x:Sample/x:CaptureTime", xnm).Value;
                result.Timestamp = DateTime.Parse(captureTime, CultureInfo.InvariantCulture);
                var manufacturerNameNode = doc.XPathSelectElement("/x:Sample/x:Device/x:DeviceModel/x:Manufacturer", xnm);
                result.DeviceManufacturer = manufacturerNameNode == null ? String.Empty : manufacturerNameNode.Value;
                var modelNameNode = doc.XPathSelectElement("/x:Sample/x:Device/x:DeviceModel/x:Model", xnm);
                result.DeviceModel = modelNameNode == null ? String.Empty : modelNameNode.Value;
                var serialNumberNode = doc.XPathSelectElement("/x:Sample/x:Device/x:SerialNumber", xnm);
                result.DeviceSerialNumber = serialNumberNode == null ? String.Empty : serialNumberNode.Value;
                // DeviceName joins the non-blank parts with slashes. For example, manufacturer A,
                // an empty model and serial 7 give A/7, and three empty parts give an empty
                // string.
                result.DeviceName = String.Join("/", new[] { result.DeviceManufacturer, result.DeviceModel, result.DeviceSerialNumber }.Where(s => !String.IsNullOrWhiteSpace(s)));
                var documentTypeNameNode = doc.XPathSelectElement("/x:Sample/x:DocumentType/x:Name", xnm);
                result.DocumentType = (documentTypeNameNode == null || String.IsNullOrEmpty(documentTypeNameNode.Value)) ? "(unknown)" : documentTypeNameNode.Value;
                // No separate sample name is read, so the document type doubles as SampleName.
                result.SampleName = result.DocumentType;

                // Load Binaries
                foreach (var node in doc.XPathSelectElement("/x:Sample/x:Binaries", xnm).Elements(xmlns + "Binary"))
                {
                    string dataSource = (string)node.Element(xmlns + "DataSource");
                    string dataGroup = (string)node.Element(xmlns + "DataGroup");
                    if (dataSource == "ContactlessChip")
                    {
                        // Contactless_EF is replaced before Contactless_, so Contactless_EFCOM
                        // becomes ContactlessChip_COM and Contactless_DG1 becomes
                        // ContactlessChip_DG1. In the reverse order the first replace would
                        // produce ContactlessChip_EFCOM and the EF would remain.
                        dataSource = dataGroup.Replace("Contactless_EF", "ContactlessChip_").Replace("Contactless_", "ContactlessChip_");
                    }
                    string uri = (string)node.Element(xmlns + "Uri");
                    var bd = new BinaryDescription(dataSource, uri);
                    result.BinaryDescriptions.Add(bd);
                    byte[] bytes = GetBytesForUri(uri, credentials);
                    result.SetBinary(bd, bytes);
                }

                // Load images
                foreach (var node in doc.XPathSelectElement("/x:Sample/x:Images", xnm).Elements(xmlns + "Image"))
                {
                    // Unlike the binaries, all four child elements here are read with .Value, so
                    // each must be present.
                    string lighting = node.Element(xmlns + "Lighting").Value;
                    string side = node.Element(xmlns + "Side").Value;
                    string contentType = node.Element(xmlns + "ContentType").Value;
                    string uri = node.Element(xmlns + "Uri").Value;
                    var imageDescription = new ImageDescription(side, lighting, contentType, uri);
                    result.ImageDescriptions.Add(imageDescription);
                    byte[] bytes = GetBytesForUri(uri, credentials);
                    result.ImageBytes.Add(imageDescription, bytes);
                }
            }

            return result;
        }

        /// <summary>
        /// Issues an HTTP GET and copies the whole response body into memory in 16 KB chunks. It
        /// returns the MemoryStream rewound to position 0, and the caller disposes it.
        /// </summary>
        internal static MemoryStream GetStreamForUri(string uri, ICredentials credentials)
        {
            var dest = new MemoryStream();
            var req = WebRequest.Create(uri) as HttpWebRequest;
            req.Method = "GET";
            // With PreAuthenticate set, later requests to the same URI can send the supplied
            // credentials without first waiting for a challenge.
            req.PreAuthenticate = true;
            req.Credentials = credentials;
            using (var resStream = req.GetResponse().GetResponseStream())
            {
                byte[] buffer = new byte[16384];
                int read = 0;
                while ((read = resStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    dest.Write(buffer, 0, read);
                }
                dest.Flush();
                // The stream is rewound because XDocument.Load in LoadFromSMS reads it from the
                // current position.
                dest.Seek(0, SeekOrigin.Begin);
            }
            return dest;
        }

        internal static byte[] GetBytesForUri(string uri, ICredentials credentials)
        {
            byte[] result = null;
            using (var ms = GetStreamForUri(uri, credentials))
            {
                // ToArray copies the whole buffer regardless of position, so an empty body gives a
                // zero-length array.
                result = ms.ToArray();
            }
            return result ?? new byte[0];
        }
    }
}
