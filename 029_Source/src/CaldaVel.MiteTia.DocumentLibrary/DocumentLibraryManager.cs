/*
 * Loads one encoded document library into a local SQL Server Compact database, hands out cached
 * views of its documents, authentications, fields and capture profile types, and saves or applies
 * tuning that switches those items on or off. Load sets the paths and calls LoadValidated, which
 * runs InternalLoad under a machine-wide mutex. InternalLoad reinstalls the database when the
 * distribution file's SHA-1 differs from the one recorded in an encoded config file, opens the
 * shared connection, then applies a changed tuning file. Every public accessor takes the same
 * static lock and needs a prior Load, and Unload clears all state so Load can run again. Tuning
 * travels as encoded XML, and its SHA-1 is stored in the config so an unchanged file is not
 * applied twice.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using CaldaVel.MiteTia.Common;

namespace CaldaVel.MiteTia.DocumentLibrary
{
    /// <summary>
    /// All members are static and the private constructor blocks instances; every piece of state
    /// below is guarded by _syncObject.
    /// </summary>
    public class DocumentLibraryManager
    {
        /// <summary>
        /// Monitor lock for all static fields. C# locks are re-entrant, so methods that hold it can
        /// call one another, as SaveTuning does with ExportTuning and ExportTuning does with the
        /// getters.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static object _syncObject = new object();

        /// <summary>
        /// Cached authentication query; null until the first GetAuthentications call or a tuning
        /// import fills it, and reset by Unload.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static IEnumerable<Authentication> _authentications;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static IEnumerable<CaptureProfileType> _captureProfileTypes;

        /// <summary>
        /// File name only, with the .sdf extension; it names the installed database and its sibling
        /// .config and .tuning files.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static string _databaseFile;

        /// <summary>
        /// Full path of the .ats distribution file that sits beside the requested library file.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static string _distributionPath;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static IEnumerable<Document> _documents;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static IEnumerable<Field> _fields;

        /// <summary>
        /// Full path of the installed database under the common application data folder; its
        /// directory also holds the config and tuning files.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static string _installPath;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static IEnumerable<Issuer> _issuers;

        /// <summary>
        /// Non-null once Load has begun, and the guard every accessor checks. InternalLoad
        /// completes it with null on success or with the caught exception.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static CaldaVel.Common.Threading.AsyncNoResult _loadResult;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static ProductInfo _productInfo;

        /// <summary>
        /// Set near the end of InternalLoad and returned by GetRootDocument.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static Document _rootDocument;

        private DocumentLibraryManager()
        {
        }

        /// <summary>
        /// Raised once InternalLoad succeeds, with a null sender, on the loading thread while the
        /// lock and the mutex are still held.
        /// </summary>
        public static event EventHandler<EventArgs> Loaded;

        /// <summary>
        /// Raised before any install work; the argument is true when the distribution is about to
        /// be reinstalled.
        /// </summary>
        public static event EventHandler<LoadingEventArgs> Loading;

        /// <summary>
        /// Writes only settings that differ from the defaults InternalImportTuning gives to items a
        /// file leaves out (active true, importance 1), as XML that is gzip-compressed and then
        /// encoded by EnDeCoder.
        /// </summary>
        public static void ExportTuning(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException();
            }

            lock (_syncObject)
            {
                if (_loadResult == null)
                {
                    throw new InvalidOperationException("Document library not loaded");
                }

                // Waits for the load to complete before any cached data is read.
                _loadResult.EndInvoke();

                XDocument tuningDocument = new XDocument();

                XElement libraryElement = new XElement("DocumentLibraryTuning");
                // The version lets InternalImportTuning refuse tuning written by a newer library.
                libraryElement.Add(new XAttribute("version", GetProductInfo().Version));
                libraryElement.Add(new XAttribute("date", System.DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ssZ")));

                tuningDocument.Add(libraryElement);

                // Disabled documents are skipped; only enabled documents that are switched off are
                // recorded.
                foreach (Document document in GetDocuments().Where(it => it.Enabled && !it.Active))
                {
                    AddTuningDocumentElement(tuningDocument, document);
                }

                // An authentication is written when it is off or its importance is not 1; custom
                // authentications are never written.
                foreach (var authenticationGroup in from it in GetAuthentications()
                                                    where it.Enabled && !it.Custom && (!it.Active || it.Importance != 1)
                                                    group it by it.Document)
                {
                    XElement documentElement = AddTuningDocumentElement(tuningDocument, authenticationGroup.Key);

                    // Entries with one name in one document collapse into a single element
                    // carrying the first entry's active flag and the largest importance;
                    // importances 0.5 and 2 under one name are written as 2.
                    foreach (var authenticationNameGroup in from it in authenticationGroup
                                                            group it by it.Name)
                    {
                        var authentication = authenticationNameGroup.First();

                        XElement authenticationElement = new XElement("Authentication");
                        authenticationElement.Add(new XAttribute("name", authentication.Name));
                        authenticationElement.Add(new XAttribute("active", authentication.Active));
                        authenticationElement.Add(new XAttribute("importance", authenticationNameGroup.Max(it => it.Importance).ToString(CultureInfo.InvariantCulture)));

                        documentElement.Add(authenticationElement);
                    }
                }

                // Only enabled, non-custom fields that are off are written, so the active
                // attribute is always false.
                foreach (var fieldGroup in from it in GetFields()
                                           where it.Enabled && !it.Custom && !it.Active
                                           group it by it.Document)
                {
                    XElement documentElement = AddTuningDocumentElement(tuningDocument, fieldGroup.Key);

                    foreach (Field field in fieldGroup)
                    {
                        XElement fieldElement = new XElement("Field");
                        fieldElement.Add(new XAttribute("name", field.Name));
                        fieldElement.Add(new XAttribute("active", false));

                        documentElement.Add(fieldElement);
                    }
                }

                // Capture profile types are root children with no id attribute, so they are
                // appended only after every AddTuningDocumentElement call, whose lookup reads id
                // on each root child.
                foreach (CaptureProfileType captureProfileType in GetCaptureProfileTypes().Where(it => it.Active == false))
                {
                    XElement captureProfileTypeElement = new XElement("CaptureProfileType");
                    captureProfileTypeElement.Add(new XAttribute("name", captureProfileType.Name));
                    captureProfileTypeElement.Add(new XAttribute("active", false));

                    libraryElement.Add(captureProfileTypeElement);
                }

                // Leaving the XmlWriter and GZipStream scope first completes the compressed
                // payload before it is encoded.
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (GZipStream gZipStream = new GZipStream(memoryStream, CompressionMode.Compress))
                    using (XmlWriter writer = XmlWriter.Create(gZipStream))
                    {
                        tuningDocument.Save(writer);
                    }

                    // The caller's stream receives the encoded bytes; it is neither rewound nor
                    // closed here.
                    using (MemoryStream compressedStream = new CaldaVel.Common.EnDeCoder().EncodeStream(memoryStream, false))
                    {
                        stream.Write(compressedStream.ToArray(), 0, (int)compressedStream.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the authentications whose document is licensed, building the query once per
        /// load.
        /// </summary>
        public static IEnumerable<Authentication> GetAuthentications()
        {
            lock (_syncObject)
            {
                if (_loadResult == null)
                {
                    throw new InvalidOperationException("Document library not loaded");
                }

                _loadResult.EndInvoke();

                if (_authentications == null)
                {
                    // A deferred query: the Licensed test runs again on every enumeration, over
                    // the sequence AuthenticationManager returned at this point.
                    _authentications = from it in AuthenticationManager.GetAllAuthentications() where it.Document.Licensed select it;
                }

                return _authentications;
            }
        }

        /// <summary>
        /// Unlike the other collections, capture profile types are not filtered by license.
        /// </summary>
        public static IEnumerable<CaptureProfileType> GetCaptureProfileTypes()
        {
            lock (_syncObject)
            {
                if (_loadResult == null)
                {
                    throw new InvalidOperationException("Document library not loaded");
                }

                _loadResult.EndInvoke();

                if (_captureProfileTypes == null)
                {
                    _captureProfileTypes = CaptureProfileTypeManager.GetAllCaptureProfileTypes();
                }

                return _captureProfileTypes;
            }
        }

        /// <summary>
        /// Locks through GetDocuments and only accepts a document that is enabled and active;
        /// anything else counts as not found, so the result is never null.
        /// </summary>
        public static Document GetDocumentById(Guid documentId)
        {
            Document document = GetDocuments().FirstOrDefault(it => (it.DocumentId == documentId) && it.Enabled && it.Active);

            if (document == null)
            {
                // The "B" format writes the id as hyphenated digits inside braces.
                throw new CaldaVel.Common.CaldaVelException("Document {0} not found", documentId.ToString("B"));
            }

            return document;
        }

        public static IEnumerable<Document> GetDocuments()
        {
            lock (_syncObject)
            {
                if (_loadResult == null)
                {
                    throw new InvalidOperationException("Document library not loaded");
                }

                _loadResult.EndInvoke();

                if (_documents == null)
                {
                    _documents = from it in DocumentManager.GetAllDocuments() where it.Licensed select it;
                }

                return _documents;
            }
        }

        /// <summary>
        /// True when any of the four managers that tuning touches has unsaved changes; SaveTuning
        /// and ImportTuning persist them.
        /// </summary>
        public static bool GetHasChanges()
        {
            lock (_syncObject)
            {
                if (_loadResult == null)
                {
                    throw new InvalidOperationException("Document library not loaded");
                }

                _loadResult.EndInvoke();

                return AuthenticationManager.GetHasChanges() || DocumentManager.GetHasChanges() || FieldManager.GetHasChanges() || CaptureProfileTypeManager.GetHasChanges();
            }
        }

        /// <summary>
        /// Matches the main code ignoring case, or any alternate code through Contains, and returns
        /// null when nothing matches.
        /// </summary>
        public static Issuer GetIssuerByCode(string code)
        {
            lock (_syncObject)
            {
                if (_loadResult == null)
                {
                    throw new InvalidOperationException("Document library not loaded");
                }

                _loadResult.EndInvoke();

                return _issuers.FirstOrDefault(it => (string.Compare(it.Code, code, true) == 0) || it.AlternateCodes.Contains(code));
            }
        }

        /// <summary>
        /// _productInfo is set by InternalLoad once the connection is open; LoadValidated reads it
        /// straight after InternalLoad.
        /// </summary>
        public static ProductInfo GetProductInfo()
        {
            lock (_syncObject)
            {
                if (_loadResult == null)
                {
                    throw new InvalidOperationException("Document library not loaded");
                }

                _loadResult.EndInvoke();

                return _productInfo;
            }
        }

        public static Document GetRootDocument()
        {
            lock (_syncObject)
            {
                if (_loadResult == null)
                {
                    throw new InvalidOperationException("Document library not loaded");
                }

                _loadResult.EndInvoke();

                return _rootDocument;
            }
        }

        /// <summary>
        /// Returns fields of licensed documents, built once per load as a deferred query like
        /// GetAuthentications.
        /// </summary>
        public static IEnumerable<Field> GetFields()
        {
            lock (_syncObject)
            {
                if (_loadResult == null)
                {
                    throw new InvalidOperationException("Document library not loaded");
                }

                _loadResult.EndInvoke();

                if (_fields == null)
                {
                    _fields = from it in FieldManager.GetAllFields() where it.Document.Licensed select it;
                }

                return _fields;
            }
        }

        /// <summary>
        /// Applies the tuning in stream, then stores a copy as the installed tuning file and
        /// records its SHA-1 in the config, so the next InternalLoad finds a matching hash and does
        /// not apply it again. The stream is read twice, so it must support seeking.
        /// </summary>
        public static void ImportTuning(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException();
            }

            lock (_syncObject)
            {
                if (_loadResult == null)
                {
                    throw new InvalidOperationException("Document library not loaded");
                }

                _loadResult.EndInvoke();

                try
                {
                    string folderPath = Path.GetDirectoryName(_installPath);
                    // The folder is validated before anything is written into it.
                    CaldaVel.Common.Security.PathValidity.Validate(folderPath);

                    InternalImportTuning(stream);

                    using (FileStream tuningStream = new FileStream(Path.Combine(folderPath, string.Format("{0}.tuning", _databaseFile)), FileMode.Create, FileAccess.ReadWrite))
                    {
                        // InternalImportTuning has consumed the stream, so it is rewound before
                        // the raw bytes are copied 64 KB at a time.
                        stream.Position = 0;
                        byte[] buffer = new byte[64 * 1024];
                        int bytesRead;
                        while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            tuningStream.Write(buffer, 0, bytesRead);
                        }

                        // Hashing the file as written yields the same value InternalLoad later
                        // computes from that file.
                        tuningStream.Position = 0;
                        using (SHA1CryptoServiceProvider sha1CryptoServiceProvider = new SHA1CryptoServiceProvider())
                        {
                            XDocument configurationDocument = LoadConfiguration();
                            configurationDocument.Root.SetAttributeValue("tuningVersion", Convert.ToBase64String(sha1CryptoServiceProvider.ComputeHash(tuningStream)));
                            SaveConfiguration(configurationDocument);
                        }
                    }
                }
                catch
                {
                    // Every failure, a version mismatch included, surfaces as this one exception;
                    // changes already saved by InternalImportTuning remain saved.
                    throw new CaldaVel.Common.CaldaVelException("Failed to import document library tuning file");
                }
            }
        }

        /// <summary>
        /// Resolves the libraryFileName setting to an absolute path and passes it to the main
        /// overload.
        /// </summary>
        public static void Load(CaldaVel.Common.ConfigurationNode configurationNode, string lang = "Windows", Version engineVersion = null)
        {
            if (configurationNode == null)
            {
                throw new ArgumentNullException();
            }

            Load(CaldaVel.Common.AbsolutePath.GetAbsolutePath(configurationNode.GetString("libraryFileName")), lang, engineVersion);
        }

        /// <summary>
        /// A call made while already loaded only waits for the first load; its file name and
        /// language are not used.
        /// </summary>
        public static void Load(string filename, string configLang = "Windows", Version engineVersion = null)
        {
            if (filename == null)
            {
                throw new ArgumentNullException();
            }

            // A culture name the language list does not support falls back to "Windows".
            if (!SupportedLanguages.Instance.IsCultInfoName(configLang))
            {
                configLang = "Windows";
            }
            CaldaVel.Common.Log.Info("Load File Name: {0}", filename);
            lock (_syncObject)
            {
                if (_loadResult == null)
                {
                    try
                    {
                        CaldaVel.Common.Security.Access.Validate();
                    }
                    catch (CaldaVel.Common.CaldaVelException)
                    {
                        throw new CaldaVel.Common.CaldaVelException("Access to the MiteTia document library denied");
                    }

                    // For "D:\Lib\Docs.xyz" this gives Docs.sdf, D:\Lib\Docs.ats, and Docs.sdf
                    // inside CaldaVel\MiteTia under the common application data folder.
                    _databaseFile = Path.GetFileName(Path.ChangeExtension(filename, ".sdf"));
                    _distributionPath = Path.ChangeExtension(filename, ".ats");
                    _installPath = Path.Combine(CaldaVel.Common.AbsolutePath.GetAbsolutePath("[CommonApplicationData]"), "CaldaVel", "MiteTia", _databaseFile);
                    LoadValidated(configLang, engineVersion);
                }
                else
                {
                    _loadResult.EndInvoke();
                }
            }
        }

        /// <summary>
        /// Installs and opens the library named by the distribution and install paths, once access is validated.
        /// </summary>
        private static void LoadValidated(string configLang, Version engineVersion)
        {
            // _loadResult is created before InternalLoad so that InternalLoad can complete it and
            // the accessor guard passes for GetProductInfo below.
            CaldaVel.Common.Security.PathValidity.Validate(_installPath);
            _loadResult = new CaldaVel.Common.Threading.AsyncNoResult(null, null);
            InternalLoad(SupportedLanguages.Instance.ToEnumFromCultureInfoName(configLang));

            ProductInfo productInfo = GetProductInfo();

            // Evaluation licenses are checked against their expiration date, other licenses
            // against the maintenance expiration date; a library built later is unloaded and
            // refused.
            DateTime expirationDate = (CaldaVel.Common.SoftwareLicense.Type == CaldaVel.Common.LicenseType.Evaluation ? CaldaVel.Common.SoftwareLicense.ExpirationDate : CaldaVel.Common.SoftwareLicense.MaintenanceExpirationDate);

            if (productInfo.BuildDate > expirationDate)
            {
                Unload();
                throw new CaldaVel.Common.CaldaVelException(string.Format("Attempted to load MiteTia Document Library dated after maintenance expiration date. Library={0:d}, Maintenance={1:d}", productInfo.BuildDate, CaldaVel.Common.SoftwareLicense.MaintenanceExpirationDate));
            }

            if (engineVersion != null)
            {
                Version miteTiaEngineVersion = new Version(engineVersion.Major == -1 ? 0 : engineVersion.Major, engineVersion.Minor == -1 ? 0 : engineVersion.Minor, engineVersion.Build == -1 ? 0 : engineVersion.Build, engineVersion.Revision == -1 ? 0 : engineVersion.Revision);
                Version libraryssureIDEngineVersion = new Version(productInfo.EngineVersion.Major == -1 ? 0 : productInfo.EngineVersion.Major, productInfo.EngineVersion.Minor == -1 ? 0 : productInfo.EngineVersion.Minor, productInfo.EngineVersion.Build == -1 ? 0 : productInfo.EngineVersion.Build, productInfo.EngineVersion.Revision == -1 ? 0 : productInfo.EngineVersion.Revision);
                if (miteTiaEngineVersion < libraryssureIDEngineVersion)
                {
                    Unload();
                    throw new CaldaVel.Common.CaldaVelException(string.Format("Attempted to load MiteTia Document Library not supported by this version of MiteTia. Library={0}, MiteTia={1}", libraryssureIDEngineVersion, miteTiaEngineVersion));
                }
            }

            // Pattern images are cached before processors start; Unload writes the cache back.
            PatternImageManager.LoadPatternImageCache();

            // Reading Instance creates each processor up front; one that fails is logged and
            // skipped, so the load still succeeds.
            foreach (ProcessorType processorType in ProcessorTypeManager.GetAllProcessorTypes())
            {
                CaldaVel.Common.Log.Debug("Loading processor {0}", processorType.Name);
                try
                {
                    _ = processorType.Instance;
                }
                catch (Exception ex)
                {
                    CaldaVel.Common.Log.Warning(ex, "Failed to load processor {0}", processorType.Name);
                }
            }
        }

        /// <summary>
        /// Persists pending changes in the four managers, then rewrites the tuning file from
        /// ExportTuning and stores its SHA-1 in the config, so a later InternalLoad treats the file
        /// as already applied.
        /// </summary>
        public static void SaveTuning()
        {
            lock (_syncObject)
            {
                if (_loadResult == null)
                {
                    throw new InvalidOperationException("Document library not loaded");
                }

                _loadResult.EndInvoke();

                AuthenticationManager.SaveChanges();
                DocumentManager.SaveChanges();
                FieldManager.SaveChanges();
                CaptureProfileTypeManager.SaveChanges();

                string folderPath = Path.GetDirectoryName(_installPath);
                CaldaVel.Common.Security.PathValidity.Validate(folderPath);

                using (FileStream tuningStream = new FileStream(Path.Combine(folderPath, string.Format("{0}.tuning", _databaseFile)), FileMode.Create, FileAccess.ReadWrite))
                {
                    // ExportTuning takes the lock already held here, which the re-entrant Monitor
                    // allows.
                    ExportTuning(tuningStream);

                    // Rewound so the hash covers the whole file just written.
                    tuningStream.Position = 0;
                    using (SHA1CryptoServiceProvider sha1CryptoServiceProvider = new SHA1CryptoServiceProvider())
                    {
                        XDocument configurationDocument = LoadConfiguration();
                        configurationDocument.Root.SetAttributeValue("tuningVersion", Convert.ToBase64String(sha1CryptoServiceProvider.ComputeHash(tuningStream)));
                        SaveConfiguration(configurationDocument);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when not loaded. An error from waiting or from any manager is swallowed and
        /// skips the managers after it, but the finally block always closes the shared connection
        /// and clears every field, so Load can start afresh.
        /// </summary>
        public static void Unload()
        {
            lock (_syncObject)
            {
                if (_loadResult != null)
                {
                    try
                    {
                        _loadResult.EndInvoke();

                        // The pattern image cache is saved before PatternImageManager and the
                        // other managers are unloaded.
                        PatternImageManager.SavePatternImageCache();

                        AnchorManager.Unload();
                        AnchorTypeManager.Unload();
                        AuthenticationManager.Unload();
                        AuthenticationResourceManager.Unload();
                        AuthenticationTypeManager.Unload();
                        CaptureProfileManager.Unload();
                        CaptureProfileTypeManager.Unload();
                        ChannelManager.Unload();
                        ClassificationManager.Unload();
                        ClassResourceManager.Unload();
                        ClassTypeManager.Unload();
                        ConfigurationSettingManager.Unload();
                        DocumentManager.Unload();
                        DocumentReferenceManager.Unload();
                        FeatureManager.Unload();
                        FieldManager.Unload();
                        FieldResourceManager.Unload();
                        FieldTypeManager.Unload();
                        FormatterManager.Unload();
                        ImageProcessManager.Unload();
                        InhibitManager.Unload();
                        IssuerManager.Unload();
                        IssuerResourceManager.Unload();
                        PatternManager.Unload();
                        PatternImageManager.Unload();
                        ProcessorManager.Unload();
                        ProcessorTypeManager.Unload();
                        ProductInfoManager.Unload();
                        PropertyManager.Unload();
                        PropertyTypeManager.Unload();
                        ReferenceManager.Unload();
                        RegionManager.Unload();
                        RegionTypeManager.Unload();
                        SettingManager.Unload();
                        SettingTypeManager.Unload();
                        SubFieldManager.Unload();
                        SubFieldTypeManager.Unload();
                        ValidationManager.Unload();
                        ValidationTypeManager.Unload();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        if (Globals.DbConnection != null)
                        {
                            // using disposes the connection after Close, and the shared reference
                            // is then cleared.
                            using (Globals.DbConnection)
                            {
                                Globals.DbConnection.Close();
                            }
                            Globals.DbConnection = null;
                        }

                        _authentications = null;
                        _captureProfileTypes = null;
                        _databaseFile = null;
                        _distributionPath = null;
                        _documents = null;
                        _fields = null;
                        _installPath = null;
                        _issuers = null;
                        // With _loadResult cleared, the accessors throw again and the next Load
                        // runs a full load.
                        _loadResult = null;
                        _productInfo = null;
                        _rootDocument = null;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the root element for this document, creating it on first use, so documents,
        /// authentications and fields of one document share a single Document element. The lookup
        /// reads the id attribute of every root child.
        /// </summary>
        private static XElement AddTuningDocumentElement(XDocument tuningDocument, Document document)
        {
            XElement documentElement = tuningDocument.Root.Elements().FirstOrDefault(it => it.Attribute("id").Value == document.DocumentId.ToString("B"));
            if (documentElement == null)
            {
                documentElement = new XElement("Document");
                documentElement.Add(new XAttribute("id", document.DocumentId.ToString("B")));
                documentElement.Add(new XAttribute("active", document.Active));

                tuningDocument.Root.Add(documentElement);
            }
            return documentElement;
        }

        /// <summary>
        /// Reads encoded tuning XML and sets Active, plus Importance for authentications, on the
        /// items it covers; covered items the file does not mention get true and 1, so a file
        /// replaces all earlier tuning. Callers hold the lock, and the results are saved through
        /// the four managers at the end.
        /// </summary>
        private static void InternalImportTuning(Stream stream)
        {
            using (Stream decompressedStream = new CaldaVel.Common.EnDeCoder().DecodeStream(stream))
            {
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                // With no XmlResolver, external entities and DTDs are not fetched while parsing.
                readerSettings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(decompressedStream, readerSettings))
                {
                    XDocument tuningDocument = XDocument.Load(reader);

                    Version version = new Version(tuningDocument.Root.Attribute("version").Value);

                    // Each cache is filled here only if still null, and the public getters return
                    // whatever this leaves in place.
                    if (_productInfo == null)
                    {
                        _productInfo = ProductInfoManager.GetProductInfo();
                    }

                    // A file from a newer library is refused, such as tuning 5.2 against library
                    // 5.1; an equal or older version is accepted.
                    if (version > _productInfo.Version)
                    {
                        throw new CaldaVel.Common.CaldaVelException("Document library tuning file not imported due to version incompatibility, library version={0}, tuning version={1}", _productInfo.Version, version);
                    }

                    if (_authentications == null)
                    {
                        _authentications = AuthenticationManager.GetAllAuthentications();
                    }

                    // Enabled, non-custom authentications are matched by document id and then by
                    // name ignoring case; every authentication sharing a name receives the same
                    // flag and importance.
                    foreach (var authenticationGroup in from it in _authentications where it.Enabled && !it.Custom group it by it.Document)
                    {
                        // Ids are compared as Guids, so the braced "B" form written by
                        // ExportTuning parses back.
                        XElement documentElement = tuningDocument.Root.Elements("Document").FirstOrDefault(it => (new Guid(it.Attribute("id").Value) == authenticationGroup.Key.DocumentId));

                        foreach (var authenticationNameGroup in from it in authenticationGroup group it by it.Name)
                        {
                            XElement authenticationElement = null;
                            if (documentElement != null)
                            {
                                authenticationElement = documentElement.Elements("Authentication").FirstOrDefault(it => (string.Compare(it.Attribute("name").Value, authenticationNameGroup.Key, true) == 0));
                            }

                            foreach (var authentication in authenticationNameGroup)
                            {
                                authentication.Active = (authenticationElement != null ? Convert.ToBoolean(authenticationElement.Attribute("active").Value) : true);
                                // Importance is parsed with the invariant culture, matching the
                                // way ExportTuning formats it.
                                authentication.Importance = (authenticationElement != null ? Convert.ToDouble(authenticationElement.Attribute("importance").Value, CultureInfo.InvariantCulture) : 1d);
                            }
                        }
                    }

                    if (_documents == null)
                    {
                        _documents = DocumentManager.GetAllDocuments();
                    }

                    // Every enabled document gets the file's flag, or true when the file has no
                    // entry for it.
                    foreach (var document in _documents.Where(it => it.Enabled))
                    {
                        XElement documentElement = tuningDocument.Root.Elements("Document").FirstOrDefault(it => (new Guid(it.Attribute("id").Value) == document.DocumentId));

                        document.Active = (documentElement != null ? Convert.ToBoolean(documentElement.Attribute("active").Value) : true);
                    }

                    if (_fields == null)
                    {
                        _fields = FieldManager.GetAllFields();
                    }

                    // Hidden fields, like custom and disabled ones, are left untouched.
                    foreach (var fieldGroup in from it in _fields where it.Enabled && !it.Custom && !it.Hidden group it by it.Document)
                    {
                        XElement documentElement = tuningDocument.Root.Elements("Document").FirstOrDefault(it => (new Guid(it.Attribute("id").Value) == fieldGroup.Key.DocumentId));

                        foreach (var field in fieldGroup)
                        {
                            XElement fieldElement = null;
                            if (documentElement != null)
                            {
                                fieldElement = documentElement.Elements("Field").FirstOrDefault(it => (string.Compare(it.Attribute("name").Value, field.Name, true) == 0));
                            }

                            field.Active = (fieldElement != null ? Convert.ToBoolean(fieldElement.Attribute("active").Value) : true);
                        }
                    }

                    if (_captureProfileTypes == null)
                    {
                        _captureProfileTypes = CaptureProfileTypeManager.GetAllCaptureProfileTypes();
                    }

                    // Capture profile types are matched by name among the root's children,
                    // ignoring case.
                    foreach (CaptureProfileType captureProfileType in _captureProfileTypes)
                    {
                        XElement captureProfileTypeElement = tuningDocument.Root.Elements("CaptureProfileType").FirstOrDefault(it => string.Compare(it.Attribute("name").Value, captureProfileType.Name, true) == 0);

                        captureProfileType.Active = (captureProfileTypeElement != null ? Convert.ToBoolean(captureProfileTypeElement.Attribute("active").Value) : true);
                    }

                    AuthenticationManager.SaveChanges();
                    DocumentManager.SaveChanges();
                    FieldManager.SaveChanges();
                    CaptureProfileTypeManager.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Installs the distribution when needed, opens the shared connection, applies tuning and
        /// completes _loadResult; any exception is stored there rather than thrown. A machine-wide
        /// named mutex keeps processes from installing or opening the library at the same time.
        /// </summary>
        private static void InternalLoad(SupportedLanguagesEnum langEnum)
        {
            bool aquired;
            // Requests ownership at creation; if another holder has it, WaitOne blocks below.
            using (Mutex mutex = new Mutex(true, @"Global\DocumentLibrary", out aquired))
            {
                CaldaVel.Common.Log.Info("Loading document library");
                if (!aquired)
                {
                    try
                    {
                        // An abandoned mutex still passes ownership to this thread, so that
                        // exception is ignored and loading continues.
                        mutex.WaitOne();
                    }
                    catch (AbandonedMutexException)
                    {
                    }
                }

                CaldaVel.Common.Security.PathValidity.Validate(_installPath);
                // The distribution is decoded into a hidden .tmp file beside the install path and
                // then compacted into the install path.
                string tmpFilePath = Path.ChangeExtension(_installPath, ".tmp");
                Directory.CreateDirectory(Path.GetDirectoryName(_installPath));

                try
                {
                    SqlCeConnectionStringBuilder connectionString = new SqlCeConnectionStringBuilder();
                    // SQL Server Compact counts this limit in megabytes.
                    connectionString.MaxDatabaseSize = 2048;

                    XDocument configurationDocument = LoadConfiguration();

                    // The distribution's SHA-1 serves as its version. A new config holds an empty
                    // version, so the first run with a distribution present always installs;
                    // without a distribution file nothing is replaced.
                    string distributionVersion = String.Empty;
                    bool replaceDistribution = false;

                    if (File.Exists(_distributionPath))
                    {
                        CaldaVel.Common.Security.PathValidity.Validate(_distributionPath);
                        using (FileStream fileStream = new FileStream(_distributionPath, FileMode.Open, FileAccess.Read))
                        using (SHA1CryptoServiceProvider sha1CryptoServiceProvider = new SHA1CryptoServiceProvider())
                        {
                            distributionVersion = Convert.ToBase64String(sha1CryptoServiceProvider.ComputeHash(fileStream));
                        }
                        replaceDistribution = (configurationDocument.Root.Attribute("version").Value != distributionVersion);
                    }

                    OnLoading(replaceDistribution);

                    if (replaceDistribution)
                    {
                        // Old temp and database files are removed first; File.Delete does not
                        // throw when a file is absent.
                        File.Delete(tmpFilePath);
                        File.Delete(_installPath);

                        CaldaVel.Common.EnDeCoder enDeCoder = new CaldaVel.Common.EnDeCoder(CaldaVel.Common.EnDeCoder.KeyVersion.V2);

                        CaldaVel.Common.Security.PathValidity.Validate(_distributionPath);
                        using (Stream decompressedStream = enDeCoder.DecodeFile(_distributionPath))
                        using (FileStream tempStream = new FileStream(tmpFilePath, FileMode.Create, FileAccess.Write))
                        {
                            File.SetAttributes(tmpFilePath, File.GetAttributes(tmpFilePath) | FileAttributes.Hidden);
                            decompressedStream.CopyTo(tempStream);
                        }

                        connectionString.DataSource = tmpFilePath;
                        using (SqlCeEngine engine = new SqlCeEngine(connectionString.ToString()))
                        {
                            // Each install gets a fresh password: 16 random non-zero bytes,
                            // Base64-encoded into 24 characters and kept only in the encoded
                            // config.
                            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
                            byte[] passwordBytes = new byte[16];
                            rng.GetNonZeroBytes(passwordBytes);
                            connectionString.Password = Convert.ToBase64String(passwordBytes);
                            connectionString.DataSource = _installPath;

                            // Compact reads the temp database and writes a compacted copy to the
                            // install path, protected by the new password.
                            engine.Compact(connectionString.ToString());

                            configurationDocument.Root.SetAttributeValue("version", distributionVersion);
                            configurationDocument.Root.SetAttributeValue("password", connectionString.Password);

                            SaveConfiguration(configurationDocument);
                        }
                    }

                    // With no installed database, the connection falls back to an .sdf beside the
                    // distribution, and no password is set for it here.
                    if (File.Exists(_installPath))
                    {
                        connectionString.DataSource = _installPath;
                        connectionString.Password = configurationDocument.Root.Attribute("password").Value;
                    }
                    else
                    {
                        connectionString.DataSource = Path.ChangeExtension(_distributionPath, ".sdf");
                    }

                    // This connection is shared through Globals and closed only by Unload.
                    Globals.DbConnection = new SqlCeConnection(connectionString.ToString());
                    Globals.DbConnection.Open();

                    _productInfo = ProductInfoManager.GetProductInfo();

                    // Tuning is applied when its hash differs from the recorded one or the
                    // database was just reinstalled, since a reinstalled database starts from the
                    // distribution's own settings.
                    string tuningFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(_installPath), string.Format("{0}.tuning", _databaseFile));
                    if (System.IO.File.Exists(tuningFile))
                    {
                        try
                        {
                            using (System.IO.FileStream tuningStream = new System.IO.FileStream(tuningFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                            {
                                string sha1Version;
                                using (System.Security.Cryptography.SHA1CryptoServiceProvider sha1CryptoServiceProvider = new System.Security.Cryptography.SHA1CryptoServiceProvider())
                                {
                                    sha1Version = System.Convert.ToBase64String(sha1CryptoServiceProvider.ComputeHash(tuningStream));
                                }

                                // LoadConfiguration guarantees this attribute exists.
                                XAttribute tuningVersionAttribute = configurationDocument.Root.Attribute("tuningVersion");
                                if ((tuningVersionAttribute.Value != sha1Version) || replaceDistribution)
                                {
                                    CaldaVel.Common.Log.Info("Importing document library tuning, version={0}", sha1Version);
                                    tuningStream.Position = 0;
                                    InternalImportTuning(tuningStream);
                                    tuningVersionAttribute.Value = sha1Version;

                                    SaveConfiguration(configurationDocument);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A bad tuning file is logged and does not fail the load.
                            CaldaVel.Common.Log.Error(ex, "Failed to import document library tuning");
                        }
                    }
                    else if (configurationDocument.Root.Attribute("tuningVersion").Value.Length > 0)
                    {
                        // With no tuning file, a stale recorded hash is cleared, so a file that
                        // appears later is always imported.
                        configurationDocument.Root.SetAttributeValue("tuningVersion", string.Empty);

                        SaveConfiguration(configurationDocument);
                    }

                    _rootDocument = DocumentManager.GetRootDocument();
                    _issuers = IssuerManager.GetAllIssuers();

                    // Issuer language data is built for the language chosen in Load.
                    IssuerManager.BuildLangList(langEnum);

                    // Success is recorded before Loaded is raised, so handlers can call the
                    // accessors.
                    _loadResult.SetAsCompleted(null, false);

                    OnLoaded();
                }
                catch (Exception ex)
                {
                    // The failure is stored rather than thrown, and control returns to
                    // LoadValidated.
                    _loadResult.SetAsCompleted(ex, false);
                }
                finally
                {
                    // On success or failure, the temp file is removed and the mutex released.
                    File.Delete(tmpFilePath);
                    mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Reads the encoded .config beside the install path. A missing or unreadable file yields a
        /// new DocumentLibrary root with empty version, password and tuningVersion, and callers
        /// rely on tuningVersion always being present.
        /// </summary>
        private static XDocument LoadConfiguration()
        {
            string filePath = Path.Combine(Path.GetDirectoryName(_installPath), string.Format("{0}.config", _databaseFile));
            XDocument document = null;

            if (File.Exists(filePath))
            {
                try
                {
                    using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    using (Stream decompressedStream = new CaldaVel.Common.EnDeCoder().DecodeStream(fileStream))
                    {
                        XmlReaderSettings readerSettings = new XmlReaderSettings();
                        readerSettings.XmlResolver = null;
                        using (XmlReader reader = XmlReader.Create(decompressedStream, readerSettings))
                        {
                            document = XDocument.Load(reader);
                        }
                    }
                }
                catch
                {
                }
            }

            if (document == null)
            {
                document = new XDocument();

                XElement documentLibraryElement = new XElement("DocumentLibrary");
                documentLibraryElement.SetAttributeValue("version", String.Empty);
                documentLibraryElement.SetAttributeValue("password", String.Empty);
                documentLibraryElement.SetAttributeValue("tuningVersion", String.Empty);
                document.Add(documentLibraryElement);
            }
            else if (document.Root.Attribute("tuningVersion") == null)
            {
                document.Root.SetAttributeValue("tuningVersion", String.Empty);
            }

            return document;
        }

        private static void OnLoaded()
        {
            // The handler is copied to a local first so a concurrent unsubscribe cannot null it
            // between the check and the call; the sender is null because the events are static.
            EventHandler<EventArgs> eventHandler = Loaded;
            if (eventHandler != null)
            {
                eventHandler(null, EventArgs.Empty);
            }
        }
        private static void OnLoading(bool installing)
        {
            EventHandler<LoadingEventArgs> eventHandler = Loading;
            if (eventHandler != null)
            {
                eventHandler(null, new LoadingEventArgs(installing));
            }
        }
        /// <summary>
        /// Serializes the config, encodes it with EnDeCoder and overwrites the .config file that
        /// LoadConfiguration reads back.
        /// </summary>
        private static void SaveConfiguration(XDocument document)
        {
            CaldaVel.Common.Security.PathValidity.Validate(_installPath);
            using (FileStream fileStream = new FileStream(Path.Combine(Path.GetDirectoryName(_installPath), string.Format("{0}.config", _databaseFile)), FileMode.Create, FileAccess.Write))
            using (MemoryStream dataStream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(dataStream))
                {
                    document.Save(writer);
                }

                using (MemoryStream compressedStream = new CaldaVel.Common.EnDeCoder().EncodeStream(dataStream, false))
                {
                    fileStream.Write(compressedStream.ToArray(), 0, (int)compressedStream.Length);
                }
            }
        }
    }
}
