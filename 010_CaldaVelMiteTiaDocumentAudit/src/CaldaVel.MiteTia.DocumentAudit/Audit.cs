/*
 * Collects an ordered list of audit entries for one audited item, together with an id, a
 * caller-supplied hash, a version and a UTC creation time. When the document-audit client reports
 * itself enabled, it writes them to a file in the client's working directory. Callers build
 * entries with the Add overloads and SetPropertyValue, then call TrySave. Save turns the entries
 * into an XML tree, gzips it, passes it through EnDeCoder and writes the result behind a fixed
 * binary header. Parse rebuilds an Audit from an already-loaded XDocument, and ConvertValue turns
 * each stored type name back into a value, using AuditUtility for SizeF text.
 */
using CaldaVel.Common;
using CaldaVel.MiteTia.DocumentAudit.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace CaldaVel.MiteTia.DocumentAudit
{
    /// <summary>
    /// Entries stay in memory only, and nothing is written until TrySave. Each Audit owns its own
    /// DocumentAuditClient, whose constructor may create the working directory.
    /// </summary>
    public class Audit
    {
        private readonly DocumentAuditClient _DocumentAuditClient = new DocumentAuditClient();
        /// <summary>
        /// Kept in insertion order; Save numbers the entries by this order in each Entry's Sequence
        /// attribute, starting at 0.
        /// </summary>
        private readonly IList<IAuditEntry> Entries = new List<IAuditEntry>();
        /// <summary>
        /// Format version of the audit itself, written as the root Version attribute; the public
        /// constructor sets 1 and Parse restores the stored value.
        /// </summary>
        private int version;
        private Guid id;
        private DateTime timestamp;
        /// <summary>
        /// Written as the root Hash attribute; it starts empty, and audits built by Parse keep it
        /// empty because the private constructor never assigns it.
        /// </summary>
        private string hash = string.Empty;

        /// <summary>
        /// Shared keys used as entry descriptions and property names. Each constant's text equals
        /// its field name, so the XML carries these names verbatim.
        /// </summary>
        public static readonly string MiteTia = "MiteTia";
        public static readonly string Authenticator = "Authenticator";
        public static readonly string Biographics = "Biographics";
        public static readonly string Classifier = "Classifier";
        public static readonly string DataCaptured = "DataCaptured";
        public static readonly string DocumentInfo = "DocumentInfo";
        public static readonly string DocumentReaderInfo = "DocumentReaderInfo";
        public static readonly string FieldExtractor = "FieldExtractor";
        public static readonly string FieldFormatter = "FieldFormatter";
        public static readonly string HostSystem = "HostSystem";
        public static readonly string ImageCaptured = "ImageCaptured";
        public static readonly string RegionExtractor = "RegionExtractor";
        public static readonly string RegionLocator = "RegionLocator";
        public static readonly string TransactionInfo = "TransactionInfo";
        public static readonly string Validator = "Validator";

        public static readonly string IsSDKLicensed = "IsSDKLicensed";
        public static readonly string LibraryVersion = "LibraryVersion";
        public static readonly string LicenseType = "LicenseType";
        public static readonly string SoftwareVersion = "SoftwareVersion";

        public static readonly string CustomerName = "CustomerName";
        public static readonly string LicenseKey = "LicenseKey";

        public static readonly string AuthenticationSensitivity = "AuthenticationSensitivity";
        public static readonly string AlertThresholdCaution = "AlertThresholdCaution";
        public static readonly string AlertThresholdFail = "AlertThresholdFail";

        public static readonly string BirthDate = "BirthDate";
        public static readonly string DocumentNumber = "DocumentNumber";
        public static readonly string ExpirationDate = "ExpirationDate";
        public static readonly string FullName = "FullName";
        public static readonly string IssueDate = "IssueDate";
        public static readonly string Sex = "Sex";

        public static readonly string ClassCode = "ClassCode";
        public static readonly string ClassName = "ClassName";

        public static readonly string CompletionStatus = "CompletionStatus";
        public static readonly string DocumentError = "DocumentError";
        public static readonly string DocumentId = "DocumentId";
        public static readonly string DocumentResult = "DocumentResult";
        public static readonly string DocumentRiskFactor = "DocumentRiskFactor";
        public static readonly string DocumentSize = "DocumentSize";
        public static readonly string DocumentTimestamp = "DocumentTimestamp";
        public static readonly string ElapsedTicks = "ElapsedTicks";
        public static readonly string ElapsedTime = "ElapsedTime";
        public static readonly string IssuerCode = "IssuerCode";
        public static readonly string IssuerName = "IssuerName";
        public static readonly string IsGenericType = "IsGenericType";
        public static readonly string RotationCorrection = "RotationCorrection";

        public static readonly string DocumentType = "DocumentType";

        public static readonly string ClassificationDuration = "ClassificationDuration";
        public static readonly string ClassificationTicks = "ClassificationTicks";

        public static readonly string ExtractionDuration = "ExtractionDuration";
        public static readonly string ExtractionTicks = "ExtractionTicks";

        public static readonly string AuthenticationDuration = "AuthenticationDuration";
        public static readonly string AuthenticationTicks = "AuthenticationTicks";

        public static readonly string Calibrated = "Calibrated";
        public static readonly string CalibrationDate = "CalibrationDate";
        public static readonly string DeviceClass = "DeviceClass";
        public static readonly string DeviceModel = "DeviceModel";
        public static readonly string DeviceName = "DeviceName";
        public static readonly string DeviceVersion = "DeviceVersion";
        public static readonly string DriverVersion = "DriverVersion";
        public static readonly string HasContactlessChipReader = "HasContactlessChipReader";
        public static readonly string HasMagneticStripeReader = "HasMagneticStripeReader";
        public static readonly string SerialNumber = "SerialNumber";

        public static readonly string OSFullName = "OSFullName";
        public static readonly string OSPlatform = "OSPlatform";
        public static readonly string OSVersion = "OSVersion";
        public static readonly string CLRVersion = "CLRVersion";
        public static readonly string Culture = "Culture";
        public static readonly string AvailablePhysicalMemory = "AvailablePhysicalMemory";
        public static readonly string AvailableVirtualMemory = "AvailableVirtualMemory";
        public static readonly string TotalPhysicalMemory = "TotalPhysicalMemory";
        public static readonly string TotalVirtualMemory = "TotalVirtualMemory";
        public static readonly string ProcessorCount = "ProcessorCount";
        public static readonly string ProcessorType = "ProcessorType";
        public static readonly string MachineName = "MachineName";

        public static readonly string TransactionId = "TransactionId";
        public static readonly string TransactionResult = "TransactionResult";
        public static readonly string TransactionRiskFactor = "TransactionRiskFactor";
        public static readonly string TransactionTimestamp = "TransactionTimestamp";

        public static readonly string ActualPeakCounts = "ActualPeakCounts";
        public static readonly string AuthenticatorResult = "AuthenticatorResult";
        public static readonly string Axis = "Axis";
        public static readonly string CheckType = "CheckType";
        public static readonly string ChiSquaredScore = "ChiSquaredScore";
        public static readonly string Classification = "Classification";
        public static readonly string ColorNames = "ColorNames";
        public static readonly string Columns = "Columns";
        public static readonly string Confidence = "Confidence";
        public static readonly string DataIdentifier = "DataIdentifier";
        public static readonly string DateCheck = "DateCheck";
        public static readonly string DateValue = "DateValue";
        public static readonly string DegreesOfFreedom = "DegreesOfFreedom";
        public static readonly string DiffScore = "DiffScore";
        public static readonly string Document = "Document";
        public static readonly string Duration = "Duration";
        public static readonly string ErrorCorrectionLevel = "ErrorCorrectionLevel";
        public static readonly string ExpectedPeakCounts = "ExpectedPeakCounts";
        public static readonly string FailedCount = "FailedCount";
        public static readonly string Field = "Field";
        public static readonly string Field1 = "Field1";
        public static readonly string Field2 = "Field2";
        public static readonly string Formats = "Formats";
        /// <summary>
        /// Inside Audit this field shadows System.Guid only where an expression is expected; type
        /// positions such as the id field and new Guid in Parse still resolve to System.Guid.
        /// </summary>
        public static readonly string Guid = "Guid";
        public static readonly string GradientResult = "GradientResult";
        public static readonly string Hash = "Hash";
        public static readonly string Height = "Height";
        public static readonly string HighPercentDistance = "HighPercentDistance";
        public static readonly string HighThreshold = "HighThreshold";
        public static readonly string Histogram = "Histogram";
        public static readonly string Importance = "Importance";
        public static readonly string IntermediateResult = "IntermediateResult";
        public static readonly string InvertedResult = "InvertedResult";
        public static readonly string IsEmpty = "IsEmpty";
        public static readonly string IsNull = "IsNull";
        public static readonly string Issuer = "Issuer";
        public static readonly string Length = "Length";
        public static readonly string LibraryDocument = "LibraryDocument";
        public static readonly string LibraryDocumentId = "LibraryDocumentId";
        public static readonly string Lighting = "Lighting";
        public static readonly string Location = "Location";
        public static readonly string LowPercentDistance = "LowPercentDistance";
        public static readonly string LowThreshold = "LowThreshold";
        public static readonly string Match1 = "Match1";
        public static readonly string Match2 = "Match2";
        public static readonly string MatchCount = "MatchCount";
        public static readonly string MatchThreshold = "MatchThreshold";
        public static readonly string MaxDistance = "MaxDistance";
        public static readonly string Median = "Median";
        public static readonly string MinDistance = "MinDistance";
        public static readonly string Name = "Name";
        public static readonly string NormalizedZScore = "NormalizedZScore";
        public static readonly string NormalResult = "NormalResult";
        public static readonly string Outcome = "Outcome";
        public static readonly string Orientation = "Orientation";
        public static readonly string Percent = "Percent";
        public static readonly string Present = "Present";
        public static readonly string Processor = "Processor";
        public static readonly string PValue = "PValue";
        public static readonly string RawResult = "RawResult";
        public static readonly string RawScore = "RawScore";
        public static readonly string Reason = "Reason";
        public static readonly string RegionName = "RegionName";
        public static readonly string RegionName1 = "RegionName1";
        public static readonly string RegionName2 = "RegionName2";
        public static readonly string Reliability = "Reliability";
        public static readonly string Resolution = "Resolution";
        public static readonly string ResolutionHorizontal = "ResolutionHorizontal";
        public static readonly string ResolutionVertical = "ResolutionVertical";
        public static readonly string Result = "Result";
        public static readonly string Result1 = "Result1";
        public static readonly string Result2 = "Result2";
        public static readonly string ResultValues = "ResultValues";
        public static readonly string RiskFactor = "RiskFactor";
        public static readonly string Rows = "Rows";
        public static readonly string Score = "Score";
        public static readonly string Sequence = "Sequence";
        public static readonly string Side = "Side";
        public static readonly string Size = "Size";
        public static readonly string Skipped = "Skipped";
        public static readonly string Source = "Source";
        public static readonly string StandardSize = "StandardSize";
        public static readonly string TestedCount = "TestedCount";
        public static readonly string Text = "Text";
        public static readonly string Threshold = "Threshold";
        public static readonly string Ticks = "Ticks";
        /// <summary>
        /// Because of this field, code inside Audit that needs the TimeSpan type spells it
        /// System.TimeSpan, as ConvertValue does.
        /// </summary>
        public static readonly string TimeSpan = "TimeSpan";
        public static readonly string ValueType = "ValueType";
        public static readonly string Width = "Width";
        public static readonly string X = "X";
        public static readonly string Y = "Y";
        public static readonly string ZScore = "ZScore";

        // Constructor.
        public Audit(Guid id, string hash)
        {
            // A new audit starts at format version 1 and stamps its creation time in UTC. The hash
            // is stored exactly as given and is not checked against the entries.
            this.version = 1;
            this.id = id;
            this.hash = hash;
            this.timestamp = DateTime.UtcNow;
        }
        // Constructor.
        private Audit(int version, Guid id, DateTime timestamp)
        {
            // Used only by Parse, which supplies the stored version, id and timestamp; hash keeps
            // its empty initializer.
            this.version = version;
            this.id = id;
            this.timestamp = timestamp;
        }
        // Add a new entry (with no values) to the audit trail.
        public IAuditEntry Add(string description, int version)
        {
            // AuditEntry's constructor takes its timestamp in UTC at this moment, so each entry
            // records when Add was called rather than when the audit was created.
            IAuditEntry entry = new AuditEntry(description, version);
            this.Entries.Add(entry);
            return entry;
        }
        // Add a new entry (with no values, version 1) to the audit trail.
        public IAuditEntry Add(string description)
        {
            return Add(description, 1);
        }
        // Add a new entry (version 1) to the audit trail, recording its outcome.
        public IAuditEntry Add(string description, AuditEntryOutcome outcome)
        {
            IAuditEntry entry = Add(description, 1);
            // The enum is stored by name under the Outcome key, so AuditEntryOutcome.Success
            // becomes the string "Success" and Save writes it as a System.String property.
            entry.SetPropertyValue(Outcome, outcome.ToString());
            return entry;
        }
        // Add an existing entry to the audit trail.
        public IAuditEntry Add(IAuditEntry entry)
        {
            // The same instance is stored, not a copy, so later SetPropertyValue calls on it still
            // appear when the audit is saved. Adding it twice yields two Entry elements with
            // different Sequence numbers.
            this.Entries.Add(entry);
            return entry;
        }
        /// <summary>
        /// Each non-null value is written as text with no separator between values, and the bytes
        /// are UTF-8, StreamWriter's default, with no byte order mark. The SHA-1 digest of those
        /// bytes is returned as lowercase hex. Null values are skipped, and an empty array hashes
        /// zero bytes.
        /// </summary>
        public static string ComputeHash(object[] values)
        {
            // convert the array of values to a byte array
            byte[] hashData = null;
            using (MemoryStream hashStream = new MemoryStream())
            {
                using (StreamWriter writer = new StreamWriter(hashStream))
                {
                    foreach (object value in values)
                    {
                        // TextWriter.Write(object) renders formattable values with the writer's
                        // format provider, the current culture, so numbers and dates are hashed in
                        // that culture's formatting.
                        if (value != null)
                            writer.Write(value);
                    }
                }
                // The bytes are read only after the writer's using block closes, because disposing
                // the writer flushes its buffered text into the stream. MemoryStream.ToArray still
                // works on the closed stream.
                hashData = hashStream.ToArray();
            }
            // compute the hash for the passed in values
            StringBuilder hashBuilder = new StringBuilder();
            if (hashData != null)
            {
                byte[] hashValue = SHA1.Create().ComputeHash(hashData);
                // Each digest byte becomes two hex digits, for example 0x0A gives "0a" and 0xFF
                // gives "ff". The 20-byte SHA-1 result therefore yields a 40-character string.
                foreach (byte b in hashValue)
                    hashBuilder.AppendFormat("{0:x2}", b);
            }
            return hashBuilder.ToString();
        }
        // Try to save the audit if customer experience is enabled.
        public void TrySave(string name)
        {
            // When the client is disabled nothing happens at all: no XML is built and no file is
            // created.
            if (this._DocumentAuditClient.IsEnabled)
                this.Save(name);
        }
        // Save the audit as a compressed, obfuscated resource.
        private void Save(string name)
        {
            // Every failure, from building the XML to opening the file, reaches this handler and
            // is logged as a warning, so callers of TrySave are not interrupted.
            try
            {
                // Times the whole build-and-write for the closing Info log line.
                Stopwatch stopwatch = Stopwatch.StartNew();

                // create a new audit XDocument
                XDocument xDocument = new XDocument(
                    new XElement("Audit",
                        new XAttribute("Version", this.version),
                        new XAttribute("Id", this.id),
                        new XAttribute("Timestamp", this.timestamp),
                        new XAttribute("Hash", this.hash)));
                // Sequence numbers count from 0 in list order; three entries get 0, 1 and 2.
                int sequence = 0;
                // add all entries as elements
                foreach (var entry in this.Entries)
                {
                    // XAttribute writes the DateTime in XML round-trip form with its UTC kind.
                    // Parse reads back only Description and Version from each Entry element.
                    XElement element = new XElement("Entry",
                                    new XAttribute("Description", entry.Description),
                                    new XAttribute("Version", entry.Version),
                                    new XAttribute("Sequence", sequence++),
                                    new XAttribute("Timestamp", entry.Timestamp));

                    // The entry element is attached before its properties are added. XElement
                    // forms a live tree, so later Add calls on element still land in the document.
                    xDocument.Root.Add(element);
                    if (entry.Properties.Count > 0)
                    {
                        // add any properties
                        foreach (var propertyName in entry.Properties.Keys)
                        {
                            object value = entry.Properties[propertyName];
                            // Null property values are dropped, so a property set to null is
                            // simply absent after Parse.
                            if (value != null)
                            {
                                
                                // Arrays become a Property element with no Value attribute and one
                                // Value child per item. Parse relies on that missing attribute to
                                // tell the array form from the scalar form.
                                if (value.GetType().IsArray)
                                {
                                    XElement propertyElement = new XElement("Property",
                                                    new XAttribute("Name", propertyName),
                                                    new XAttribute("Type", value.GetType().FullName));

                                    // Index counts items from 0 in enumeration order; new[] { 3, 5
                                    // } gives Value children with Index 0 and 1, and Parse inserts
                                    // each item back at that position.
                                    int index = 0;
                                    foreach (var v in value as Array)
                                    {
                                        // Formattable items use the invariant culture so that text
                                        // such as "2.5" reads back the same on any machine. Each
                                        // child's Type records that item's own runtime type.
                                        string v_string = (v is IFormattable) ? (v as IFormattable).ToString(null, CultureInfo.InvariantCulture) : v.ToString();
                                        propertyElement.Add(new XElement("Value",
                                                    new XAttribute("Index", index++),
                                                    new XAttribute("Type", v.GetType().FullName),
                                                    new XAttribute("Value", v_string)));
                                    }

                                        element.Add(propertyElement);
                                }
                                else
                                {
                                    // Scalars get the same invariant formatting. ConvertValue
                                    // later reads the Type attribute, the runtime type's full
                                    // name, to choose how to parse the text: a double 2.5 is
                                    // stored as Type "System.Double" with Value "2.5".
                                    string value_string = (value is IFormattable) ? (value as IFormattable).ToString(null, CultureInfo.InvariantCulture) : value.ToString();
                                    
                                    element.Add(new XElement("Property",
                                                    new XAttribute("Name", propertyName),
                                                    new XAttribute("Type", value.GetType().FullName),
                                                    new XAttribute("Value", value_string)));
                                }
                            }
                        }
                    }
                }

                // save the output compressed (gzip) and obfuscated
                using (FileStream auditStream = new FileStream(
                    System.IO.Path.Combine(this._DocumentAuditClient.WorkingDirectory, name),
                    FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    // FileMode.Create opens the file, truncating any existing file of the same
                    // name, before encoding starts. If encoding yields no bytes, the file is left
                    // empty.
                    byte[] encodedContent = null;
                    // contentStream receives the gzipped XML. The GZipStream and XmlWriter usings
                    // close before EncodeStream runs, and that disposal is what writes out the
                    // final compressed data.
                    using (MemoryStream contentStream = new MemoryStream())
                    {
                        // set the writer fields for the xml
                        XmlWriterSettings writerSettings = new XmlWriterSettings();
                        // Compact output: UTF-8, no indentation, no newline normalization and no
                        // XML declaration, so only the Audit element itself is compressed.
                        writerSettings.Encoding = Encoding.UTF8;
                        writerSettings.Indent = false;
                        writerSettings.NewLineHandling = NewLineHandling.None;
                        writerSettings.OmitXmlDeclaration = true;

                        // save the xml as a compressed string
                        using (GZipStream compressStream = new GZipStream(contentStream, CompressionMode.Compress))
                        using (System.Xml.XmlWriter contentWriter = System.Xml.XmlWriter.Create(compressStream, writerSettings))
                            xDocument.WriteTo(contentWriter);

                        // save the obfuscated message
                        using (MemoryStream encodedStream = new EnDeCoder().EncodeStream(contentStream, false))
                            encodedContent = encodedStream.ToArray();
                    }

                    // write the content only if it has bytes
                    if (encodedContent != null && encodedContent.Length > 0)
                    {
                        // Header layout is 8 fixed marker bytes, a 4-byte container version, then
                        // a 4-byte content length, all followed by the content. BinaryWriter
                        // writes both ints little-endian, so the content starts at byte offset 16;
                        // 1,000 encoded bytes give a 1,016-byte file.
                        try
                        {
                            BinaryWriter writer = new BinaryWriter(auditStream);

                            // write the magic bits
                            byte[] magicBytes = new byte[] { 0x84, 0xBC, 0x00, 0x00, 0x22, 0x4A, 0xD2, 0x71 };
                            writer.Write(magicBytes);

                            // write the version
                            int version = 1;
                            // This container version is a local that is separate from the audit's
                            // own version field, which goes into the XML root.
                            writer.Write(version);

                            // write the number of bytes
                            writer.Write(encodedContent.Length);

                            // write the actual content
                            writer.Write(encodedContent);
                            // Pushes the written bytes to the file before the FileStream's using
                            // block disposes it.
                            writer.Flush();
                        }
                        catch (Exception ex)
                        {
                            // Write errors are logged at error level and not rethrown, so the Info
                            // line below still runs.
                            Log.Error(ex, "An error occured while attempting to save audit to specified stream.");
                        }
                    }
                }

                Log.Info("Audit written: {0} ({1} ms)", name, stopwatch.ElapsedMilliseconds);
            }
            catch (Exception e)
            {
                Log.Warning(e, "Could not write audit.");
            }
        }
        // Parse an XDocument for the custom elements into an Audit.
        public static Audit Parse(XDocument xDocument)
        {
            // Stays null if the root attributes cannot be read. Once it is assigned, a later
            // exception returns the audit with the entries that were completed before the failure.
            Audit audit = null;
            try
            {

                // get the audit attributes
                int version = Convert.ToInt32(xDocument.Root.Attribute("Version").Value);
                Guid id = new Guid(xDocument.Root.Attribute("Id").Value);
                // Parsed with the invariant culture, which accepts the round-trip text that
                // XAttribute produced in Save.
                DateTime timestamp = DateTime.Parse(xDocument.Root.Attribute("Timestamp").Value, CultureInfo.InvariantCulture);

                audit = new Audit(version, id, timestamp);

                // parse out the audit entries
                foreach (XElement auditEntryElement in xDocument.Root.Elements("Entry"))
                {
                    string description = auditEntryElement.Attribute("Description").Value;
                    // Reuses the version local for each entry's own version; the audit's version
                    // has already been passed to the constructor above.
                    version = Convert.ToInt32(auditEntryElement.Attribute("Version").Value);
                    // The new entry's Timestamp is the time of parsing. Entries are added in
                    // document order, and the stored Sequence and Timestamp attributes are not
                    // consulted.
                    IAuditEntry auditEntry = new AuditEntry(description, version);

                    // parse out the properties
                    foreach (XElement propertyElement in auditEntryElement.Elements("Property"))
                    {
                        string name = propertyElement.Attribute("Name").Value;
                        string type = propertyElement.Attribute("Type").Value;
                        XAttribute valueAttribute = propertyElement.Attribute("Value");
                        object value = null;

                        // A missing Value attribute marks the array form that Save writes. Each
                        // Value child is converted by its own Type, and the result is an object[]
                        // rather than the original typed array.
                        if (valueAttribute == null)
                        {
                            List<object> values = new List<object>();
                            foreach (var valueElement in propertyElement.Elements("Value"))
                            {
                                var index = valueElement.Attribute("Index").Value;
                                var val_Type = valueElement.Attribute("Type").Value;
                                var val_Value = ConvertValue(valueElement.Attribute("Value").Value, val_Type);

                                // Inserting at Index rebuilds the order, so children written as 0,
                                // 1, 2 append in turn. An Index larger than the count so far
                                // throws, which ends parsing through the outer catch.
                                values.Insert(Convert.ToInt32(index), val_Value);
                            }
                            value = values.ToArray();
                        }
                        else
                        {
                            // The scalar form is converted by the Property element's own Type
                            // attribute.
                            value = ConvertValue(valueAttribute.Value, type);
                        }

                        System.Console.WriteLine("Name={0}, Type={1}, Value={2}", name, type, value);
                        // Goes through SetPropertyValue, so a Name repeated within one entry keeps
                        // only its last value.
                        auditEntry.SetPropertyValue(name, value);
                    }

                    audit.Entries.Add(auditEntry);
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Could not parse audit document.");
            }

            return audit;
        }
        /// <summary>
        /// Turns stored text back into a value, chosen by the full type name that Save recorded. A
        /// name not listed, or any conversion that throws, gives back the original string
        /// unchanged.
        /// </summary>
        private static object ConvertValue(string value, string type)
        {
            object result = null;
            try
            {
                switch (type)
                {
                    case "System.Boolean":
                    case "System.DateTime":
                    case "System.Double":
                    case "System.Int32":
                    case "System.Single":
                    case "System.UInt64":
                        {
                            // Type.GetType finds these System types by full name alone.
                            // Convert.ChangeType then parses with the invariant culture, matching
                            // how Save formatted them, so "2.5" with System.Double gives 2.5.
                            var t = Type.GetType(type);
                            result = Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
                        }
                        break;
                    case "System.TimeSpan":
                        // System is spelled out because inside Audit the simple name TimeSpan
                        // refers to the string key field.
                        result = System.TimeSpan.Parse(value);
                        break;
                    case "System.Version":
                        result = new Version(value);
                        break;
                    case "System.Drawing.SizeF":
                        // Uses the AuditUtility extension below, which expects text shaped like
                        // "{Width=…, Height=…}".
                        result = value.ToSizeF();
                        break;

                    case "CaldaVel.MiteTia.Common.StandardSize":
                    case "CaldaVel.MiteTia.SDK.TransactionDocument.AuthenticationResult":
                    case "CaldaVel.MiteTia.SDK.TransactionDocument.DocumentCompletionStatus":
                    case "CaldaVel.Common.LicenseType":
                        // Enum values are stored by member name and parsed back by name. Any
                        // failure here, including a type name that Type.GetType cannot resolve,
                        // falls to the catch and returns the string.
                        result = Enum.Parse(Type.GetType(type), value);
                        break;
                    case "System.Int32[]":
                    case "System.String[]":
                    case "CaldaVel.Common.RectangleM":
                        // These names keep their stored text, the same as the default case.
                        result = value;
                        break;
                    default:
                        result = value;
                        break;
                }
            }
            catch (Exception ex)
            {
                // The failure is logged, and the raw text is returned so that one bad value does
                // not stop the rest of the audit from loading.
                Log.Warning(ex, "Could not convert value {0} of type {1}", value, type);
                result = value;
            }

            return result;
        }

    }
    /// <summary>
    /// Extension helpers used by Audit.ConvertValue.
    /// </summary>
    internal static class AuditUtility
    {
        internal static SizeF ToSizeF(this string value)
        {
            // Null and empty input both throw ArgumentNullException; text that does not match the
            // pattern throws ArgumentException.
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException("value");
            }

            // The pattern is not anchored, so it only has to appear somewhere in the text. The
            // numbers are taken by splitting below, not from the regex groups.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("{Width=(\\d*.*\\d*), Height=(\\d*.*\\d*)}");
            if (regex.IsMatch(value))
            {
                // "{Width=12.5, Height=8}" trims to "Width=12.5, Height=8" and splits on the comma
                // into "Width=12.5" and " Height=8". The parts after '=' then give "12.5" and "8".
                var subs = value.Trim(new char[] { '{', '}' }).Split(new char[] { ',' });
                var width = subs[0].Split(new char[] { '=' })[1].Trim();
                var height = subs[1].Split(new char[] { '=' })[1].Trim();


                // float.Parse reads these with the current culture's number format; the example
                // yields SizeF(12.5, 8).
                float w = float.Parse(width);
                float h = float.Parse(height);

                return new SizeF(w, h);
            }

            throw new ArgumentException(@"Cannot parse value", "value");
        }
    }
}
