/*
 * Wraps one scanned document for the processing engine. It keeps the document's captured images
 * and electronic-data entries, hands out extracted regions, anchors and fields, and folds
 * authentication results into document and transaction risk. The request methods add placeholder
 * entries under the instance lock and ask the engine to capture them. The get methods then block
 * on each entry's signal until data arrives or the wait is cancelled. SetClassified finalizes the
 * images, computes orientation corrections and empties the region and anchor caches. The
 * constructor starts an audit trail with host, license and reader entries.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Xml.Linq;
using Microsoft.VisualBasic.Devices;
using Microsoft.Win32;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using Document = CaldaVel.MiteTia.Platform.Engine.Data.Document;
using DocumentSide = CaldaVel.MiteTia.Common.DocumentSide;

namespace CaldaVel.MiteTia.Platform.Engine {
    public class DocumentContext : IDocument {
        #region Construction

        /// <summary>
        /// Only the engine is checked for null. deviceInfo is read below for its serial number, so
        /// a null reader info throws there. The audit is built from a Guid made from the new
        /// document's id and a seed hashed from three values: machine name, license key and reader
        /// serial number. The same machine, license and reader therefore give the same seed. The
        /// three audit entries are then added in a fixed order: host system, then software and
        /// license, then reader.
        /// </summary>
        public DocumentContext(MiteTiaEngine engine, IOzoneClientSettings ozoneClientSettings, DocumentReaderInfo deviceInfo, Transaction currentTransaction) {
            

            if (engine == null) {
                throw new CaldaVelException("Null MiteTiaEngine passed to DocumentContext");
            }

            m_Engine = engine;

            // A new client is created for every context from the settings passed in.
            OzoneClient = new OzoneClient (ozoneClientSettings);

            // The document is created before the audit because the audit's Guid comes from the
            // document's id.
            m_Document = new Document(engine, deviceInfo);

            Guid guid = new Guid(m_Document.DocumentInfo.Id);
            List<object> environment = new List<object>();
            environment.Add(Environment.MachineName);
            environment.Add(SoftwareLicense.Key);
            environment.Add(deviceInfo.SerialNumber);
            string seed = Audit.ComputeHash(environment.ToArray());
            m_Audit = new Audit(guid, seed);

            // Stored after the document is built, which receives the reader info directly from the
            // parameter.
            m_DeviceInfo = deviceInfo;

            m_CurrentTransaction = currentTransaction;

            // The audit entries are built only after the engine and reader info fields are set,
            // because the entry builders read both.
            IAuditEntry hostSystemEntry = HostSystemAudit();
            m_Audit.Add(hostSystemEntry);

            IAuditEntry miteTiaEntry = MiteTiaAudit();
            m_Audit.Add(miteTiaEntry);

            IAuditEntry deviceInfoEntry = DocumentReaderInfoAudit(deviceInfo);
            m_Audit.Add(deviceInfoEntry);
        }

        /// <summary>
        /// Disposes the owned document only. The engine, the transaction and the client belong to
        /// others or are left as they are.
        /// </summary>
        public void Dispose() {
            m_Document.Dispose();

            GC.SuppressFinalize(this);
        }

        #endregion
        #region Properties

        public Audit Audit
        {
            get
            {
                return m_Audit;
            }
        }

        /// <summary>
        /// Side used by GetRegion, GetCachedRegion, GetField and GetAnchor, so callers set it
        /// before those calls. Image lookups made through it still go through the presentation swap
        /// in GetImage and IsImageInverted.
        /// </summary>
        public DocumentSide CurrentSide { get; set; }
        public Document Document {
            get {
                return m_Document;
            }
        }
        public string DataAccessKey { get; set; }
        public IOzoneClient OzoneClient { get; private set; }

        public Transaction Transaction {
            get {
                return m_CurrentTransaction;
            }
        }
        /// <summary>
        /// Reads and writes the type on the document info directly. Unlike SetLibraryDocument, the
        /// setter leaves the per-side map untouched, so GetLibraryDocument keeps returning the
        /// earlier per-side entries.
        /// </summary>
        public CaldaVel.MiteTia.DocumentLibrary.Document LibraryDocument {
            get {
                return Document.DocumentInfo.Type;
            }
            set {
                Document.DocumentInfo.Type = value;
            }
        }
        /// <summary>
        /// When the presentation changed, the requested side is swapped, so asking for Front
        /// returns the entry stored for Back. Both sides start as the root document, so before
        /// SetLibraryDocument runs this returns the root document for either side.
        /// </summary>
        public CaldaVel.MiteTia.DocumentLibrary.Document GetLibraryDocument(DocumentSide side) {
            DocumentSide searchSide = (DocumentInfo.PresentationChanged) ? (side == DocumentSide.Front ? DocumentSide.Back : DocumentSide.Front) : side;
            CaldaVel.MiteTia.DocumentLibrary.Document document = DocumentLibraryManager.GetRootDocument();

            m_LibraryDocuments.TryGetValue(searchSide, out document);

            return document;
        }
        /// <summary>
        /// Stores the entry under the side as given, with no presentation swap, although
        /// GetLibraryDocument swaps when reading. Only the front side also becomes the type
        /// reported in DocumentInfo.
        /// </summary>
        public void SetLibraryDocument(DocumentSide side, CaldaVel.MiteTia.DocumentLibrary.Document libraryDocument) {
            m_LibraryDocuments[side] = libraryDocument;
            if (side == DocumentSide.Front) {
                Document.DocumentInfo.Type = libraryDocument;
            }
        }
        public DocumentInfo DocumentInfo {
            get {
                return m_Document.DocumentInfo;
            }
        }
        public ClassificationDetails ClassificationDetails {
            get {
                return m_Document.ClassificationDetails;
            }
        }
        public DocumentReaderInfo DeviceInfo {
            get {
                return m_DeviceInfo;
            }
        }
        public bool IsClassified {
            get {
                return m_IsClassified;
            }
        }
        /// <summary>
        /// True when the images fall on more than one distinct side. For example, Front white plus
        /// Front infrared is one group and gives false, while any Back image makes two groups and
        /// gives true. Placeholders whose bitmap has not yet arrived are counted too.
        /// </summary>
        public bool IsDuplex {
            get {
                // The image list is read under the same lock that the request methods hold while
                // adding placeholders.
                lock (this) {
                    return (m_Document.Images.GroupBy(i => i.Side).Count() > 1);
                }
            }
        }
        /// <summary>
        /// True only when some entry's identifier starts with the contactless-chip prefix, its
        /// payload is chip data and that payload's raw bytes are set. An entry still waiting has
        /// null Data and does not count.
        /// </summary>
        public bool HasChipData {
            get {
                bool hasChipData = m_Document.EData.Any(
                    e => e.EDataIdentifier.StartsWith("ContactlessChip_") &&
                         e.Data is CaldaVel.MiteTia.Common.ChipData && (e.Data as CaldaVel.MiteTia.Common.ChipData).RawData != null);
                return hasChipData;
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Sends all image and e-data requests to the engine in one batch. An image profile is
        /// skipped when an image with the same side and lighting already exists, where the engine
        /// decides whether two lightings match. Otherwise a placeholder is created with the current
        /// inversion for its side and added to the batch. Unlike the single-image path, this path
        /// does not ask the engine whether the profile is allowed or active.
        /// </summary>
        public void RequestCaptures(IEnumerable<DocumentCaptureProfile> images, IEnumerable<DataCaptureProfile> binaries) {
            // Collects only the profiles that needed a new placeholder, so the engine is never
            // asked twice for an image already in the document.
            IList<DocumentCaptureProfile> imageActuals = new List<DocumentCaptureProfile>();
            foreach (DocumentCaptureProfile profile in images) {
                DocumentImage image = null;
                bool isLoaded = false;
                lock (this) {
                    foreach (DocumentImage documentImage in Document.Images) {
                        if (profile.Side == documentImage.Profile.Side
                                && m_Engine.CompareLighting(profile.Lighting, documentImage.Lighting)) {
                            image = documentImage;
                            isLoaded = true;
                            break;
                        }
                    }
                    if (image == null) {
                        // The placeholder is created before its capture completes. Readers block
                        // on its signal until the bitmap arrives or the wait is cancelled.
                        image = new DocumentImage(profile, DeviceInfo, m_Engine.DuplexSignal, m_Engine.DuplexTimeout);
                        // The inversion is looked up through IsImageInverted, which applies the
                        // presentation swap to the image's side.
                        image.Inverted = IsImageInverted(image.Side);
                        Document.Images.Add(image);
                    }
                }
                if (!isLoaded) {
                    bool fired = false;
                    try {
                        imageActuals.Add(image.Profile);
                        fired = true;
                    }
                    catch (Exception e) {
                        Log.Error(e, "DocumentContext:  Exception occurred requesting image {0}", image.Profile);
                    }
                    // If recording the request fails, the placeholder's wait is cancelled so
                    // readers blocked on it are released instead of waiting out their timeout.
                    if (!fired) {
                        image.CancelWait();
                    }
                }
                else {
                    Log.Debug("DocumentContext: Capture request for {0} skipped, already in document", profile);
                }
            }
            IList<DataCaptureProfile> binaryActuals = new List<DataCaptureProfile>();
            foreach (DataCaptureProfile profile in binaries) {
                DocumentEData eData = null;
                bool isLoaded = false;
                lock (this) {
                    // An existing e-data entry counts as loaded only when its Data is set. An
                    // entry whose Data is still null is requested again.
                    foreach (DocumentEData documentEData in Document.EData) {
                        if (documentEData.EDataIdentifier == profile.Name) {
                            eData = documentEData;
                            isLoaded = documentEData.Data != null;
                            break;
                        }
                    }
                    if (eData == null) {
                        eData = new DocumentEData(profile.Name);
                        Document.EData.Add(eData);
                    }
                    else {
                        // Runs for every existing entry, including entries whose Data is already
                        // set and which the check below then skips.
                        eData.ResetWait();
                    }
                }
                if (!isLoaded) {
                    bool fired = false;
                    try {
                        binaryActuals.Add(profile);
                        fired = true;
                    }
                    catch (Exception e) {
                        Log.Error(e, "DocumentContext:  Exception occurred requesting e-Data {0}", profile.Name);
                    }
                    if (!fired) {
                        eData.CancelWait();
                    }
                }
                else {
                    Log.Debug("DocumentContext: Capture request for [{0}] skipped, already in document", profile.Name);
                }

            }
            // The engine is called once, outside every lock, with both lists. The call is made
            // even when both lists are empty.
            m_Engine.FireRequestCaptures(imageActuals, binaryActuals);
        }
        /// <summary>
        /// Builds a profile from the arguments and passes it on unchanged. No presentation swap
        /// happens here, unlike in GetImage.
        /// </summary>
        public DocumentImage RequestImage(DocumentSide side, DocumentLighting lighting) {
            return RequestImage(new DocumentCaptureProfile(side, lighting));
        }
        /// <summary>
        /// Returns an existing image with the same side and matching lighting. Otherwise it creates
        /// and requests a new image, but only if the engine both allows the profile and has it
        /// active; if not, it returns null. The returned image may not have its bitmap yet, so
        /// callers that need pixels wait on it, as GetImage does.
        /// </summary>
        private DocumentImage RequestImage(DocumentCaptureProfile profile) {
            DocumentImage result = null;

            lock (this) {
                foreach (DocumentImage documentImage in Document.Images) {
                    if (profile.Side == documentImage.Profile.Side
                            && m_Engine.CompareLighting(profile.Lighting, documentImage.Lighting)) {
                        result = documentImage;
                        break;
                    }
                }
            }
            if (result == null) {
                // The two engine checks run outside the lock, between the search and the add.
                if (m_Engine.IsCaptureProfileAllowed(profile) && m_Engine.GetIsCaptureProfileActive(profile)) {
                    lock (this) {
                        result = new DocumentImage(profile, DeviceInfo, m_Engine.DuplexSignal, m_Engine.DuplexTimeout);
                        result.Inverted = IsImageInverted(result.Side);
                        Document.Images.Add(result);
                    }
                    // If the request throws, the error is logged and the placeholder's wait is
                    // cancelled. The image stays in the document and is still returned, but anyone
                    // waiting on it is released.
                    bool fired = false;
                    try {
                        m_Engine.FireImageRequest(result.Profile);
                        fired = true;
                    }
                    catch (Exception e) {
                        Log.Error(e, "DocumentContext:  Exception occurred requesting image {0}", result.Profile);
                    }
                    if (!fired) {
                        result.CancelWait();
                    }
                }
                else {
                    Log.Debug("DocumentContext: Capture request for {0} skipped, profile not active", profile);
                }
            }
            else {
                Log.Debug("DocumentContext: Capture request for {0} skipped, already in document", profile);
            }
            return result;
        }
        /// <summary>
        /// Any existing entry with this identifier counts as loaded even while its Data is still
        /// null, so this path never requests the same identifier a second time. The batch path
        /// above, by contrast, re-requests entries whose Data is null.
        /// </summary>
        public DocumentEData RequestEData(string eDataIdentifier) {
            DocumentEData result = null;
            bool isLoaded = false;

            lock (this) {
                foreach (DocumentEData documentEData in Document.EData) {
                    if (documentEData.EDataIdentifier == eDataIdentifier) {
                        result = documentEData;
                        isLoaded = true;
                        break;
                    }
                }
                if (result == null) {
                    result = new DocumentEData(eDataIdentifier);
                    Document.EData.Add(result);
                }
            }

            // The request is sent outside the lock. If it throws, the new entry's wait is
            // cancelled so GetEData returns null instead of blocking.
            if (!isLoaded) {
                bool fired = false;
                try {
                    m_Engine.FireDataRequest(eDataIdentifier);
                    fired = true;
                }
                catch (Exception e) {
                    Log.Error(e, "DocumentContext:  Exception occurred requesting e-Data {0}", eDataIdentifier);
                }
                if (!fired) {
                    result.CancelWait();
                }
            }
            else {
                Log.Debug("DocumentContext: Capture request for [{0}] skipped, already in document", eDataIdentifier);
            }
            return result;
        }
        /// <summary>
        /// For example, with PresentationChanged set, a request for Front white becomes Back white.
        /// That image is then fetched or requested, and the call blocks until its bitmap is ready.
        /// </summary>
        public DocumentImage GetImage(DocumentSide side, DocumentLighting lighting) {
            // flip the requested side if the presentation has changed
            DocumentSide captureSide = !DocumentInfo.PresentationChanged
                ? side
                : (side == DocumentSide.Front ? DocumentSide.Back : DocumentSide.Front);

            return GetImage(new DocumentCaptureProfile(captureSide, lighting));
        }
        /// <summary>
        /// Returns null when the profile is not allowed or not active, or when the wait ends
        /// without a bitmap. An image that already has its bitmap is returned at once. The lookup
        /// runs under the lock and the wait runs after this method's lock is released.
        /// </summary>
        private DocumentImage GetImage(DocumentCaptureProfile profile) {
            Log.Debug("DocumentContext: GetImage(lighting={0})", profile);
            DocumentImage result = null;
            lock (this) {
                Log.Debug("DocumentContext: Get image from document or queue for capture");
                result = RequestImage(profile);
            }

            if (result != null && result.Bitmap == null) {

                Log.Debug("DocumentContext: Waiting for image {0}", profile);
                Stopwatch sw = Stopwatch.StartNew();
                try {
                    result.WaitForBitmap();
                    if (result.Bitmap == null) {
                        // A bitmap that is still empty after the wait means the wait was cancelled
                        // or the capture produced nothing. Callers then get null rather than an
                        // image with no bitmap.
                        return null;
                    }
                }
                finally {
                    sw.Stop();
                    Log.Debug("DocumentContext: Image wait state (elapsed={0}) occurred in GetImage({1})", sw.Elapsed, profile);
                }
            }
            return result;
        }
        /// <summary>
        /// Requests every profile, then returns the first one whose image actually arrives with a
        /// bitmap. A profile the engine refuses is left out. A signalled image without a bitmap is
        /// dropped and the wait repeated on the rest, so the result is null when nothing could be
        /// requested or every image came back empty. Each round waits at most 15 seconds; on
        /// timeout, the remaining waits are cancelled and an exception is thrown.
        /// </summary>
        public DocumentCaptureProfile WaitForFirstAvailableImage(params DocumentCaptureProfile[] captureProfiles) {
            Log.Debug("DocumentContext:  Entered WaitForFirstAvailableImage(profiles={0})", captureProfiles.Length);
            Stopwatch sw = Stopwatch.StartNew();
            DocumentCaptureProfile firstAvailableProfileResult = null;

            try {
                Dictionary<DocumentCaptureProfile, WaitHandle> signals = new Dictionary<DocumentCaptureProfile, WaitHandle>();

                foreach (DocumentCaptureProfile profile in captureProfiles) {
                    DocumentImage requestedImage;
                    lock (this) {
                        requestedImage = RequestImage(profile);
                    }
                    if (requestedImage != null) {
                        // Adding the same profile twice throws, because the dictionary rejects
                        // duplicate keys.
                        signals.Add(profile, requestedImage.BitmapAvailableSignal);
                    }
                }

                while (signals.Count > 0) {
                    // WaitAny returns an index into the array built from Values. ElementAt reads
                    // Keys from the same unchanged dictionary in the same order, so index 1 with
                    // profiles A and B selects B. WaitAny accepts at most 64 handles.
                    int waitIndex = WaitHandle.WaitAny(signals.Values.ToArray(), TimeSpan.FromSeconds(15));

                    if (waitIndex != WaitHandle.WaitTimeout) {
                        DocumentCaptureProfile profile = signals.ElementAt(waitIndex).Key;
                        DocumentImage availableImage;
                        lock (this) {
                            availableImage = GetImage(profile);
                        }
                        if (availableImage != null && availableImage.Bitmap != null) {
                            firstAvailableProfileResult = profile;
                            break;
                        } else {
                            // Removing the profile ends its wait, so the loop finishes once every
                            // remaining signal has come back empty.
                            signals.Remove(profile);
                        }
                    }
                    else {
                        // Every profile was added in the first loop, so RequestImage here only
                        // finds the existing image and cancels its wait, which releases other
                        // threads blocked on it.
                        foreach (DocumentCaptureProfile profile in signals.Keys) {
                            DocumentImage cancelImage;
                            lock (this) {
                                cancelImage = RequestImage(profile);
                            }
                            if (cancelImage != null) {
                                cancelImage.CancelWait();
                            }
                        }

                        throw new CaldaVelException("DocumentContext:  Timeout occurred waiting for first available image");
                    }
                }
            }
            finally {
                sw.Stop();
                Log.Debug("DocumentContext:  Exiting WaitForFirstAvailableImage - first image={0}, elapsed={1}", (firstAvailableProfileResult != null) ? firstAvailableProfileResult.ToString() : "null", sw.Elapsed);
            }

            return firstAvailableProfileResult;
        }
        /// <summary>
        /// Blocks until every image in the document has its bitmap, up to the reader's duplex
        /// timeout. On timeout, all image waits are cancelled so that threads blocked in GetImage
        /// are released, and false is returned.
        /// </summary>
        public bool WaitForImages() {
            Log.Debug("DocumentContext:  Entered WaitForImages, count={0}", Document.Images.Count);
            bool signal = false;
            Stopwatch sw = Stopwatch.StartNew();
            try {
                WaitHandle[] waitHandles = new WaitHandle[0];

                // The handles are copied under the image list's own sync root, not the instance
                // lock. Images added after this copy are not waited on. WaitAll rejects an empty
                // array, so at least one image must exist.
                lock (Document.Images.SyncRoot) {
                    waitHandles = Document.Images.Select(image => image.BitmapAvailableSignal).ToArray();
                }

                signal = WaitHandle.WaitAll(waitHandles, DeviceInfo.DuplexTimeout);
                if (signal == false) {
                    // Cancels every image, including images whose bitmap did arrive; only images
                    // are affected, not e-data.
                    Document.Images.CancelAllWaits();
                }
            }
            finally {
                sw.Stop();
                Log.Debug("DocumentContext:  Exiting WaitForImages - signal={0}, elapsed={1}", signal, sw.Elapsed);
            }

            return signal;
        }

        /// <summary>
        /// Requests the entry if it is missing, then waits only when its signal is not yet set.
        /// Returns null when the entry ends without data, for example after a cancelled wait or a
        /// failed request.
        /// </summary>
        public DocumentEData GetEData(string eDataIdentifier) {
            Log.Debug("DocumentContext: GetEData(eDataIdentifier={0})", eDataIdentifier);
            DocumentEData result = null;
            result = RequestEData(eDataIdentifier);

            // A WaitOne with a zero timeout only tests the signal's state without blocking.
            if (result.EDataAvailableSignal.WaitOne(TimeSpan.Zero) == false) {
                Log.Debug("DocumentContext: Waiting for e-Data, eDataIdentifier={0}", eDataIdentifier);
                // The elapsed time is measured from wall-clock ticks and is used only for the
                // debug log.
                long sw = DateTime.Now.Ticks;
                result.WaitForEData();
                TimeSpan ts = new TimeSpan(DateTime.Now.Ticks - sw);
                Log.Debug("DocumentContext: e-Data wait state (elapsed={0}) occurred in GetEData(eDataIdentifier={1})", ts, eDataIdentifier);
            }
            if (result.Data == null) {
                return null;
            }
            return result;
        }
        /// <summary>
        /// Resolves the region against the library document for CurrentSide: an override replaces
        /// it, and an inhibited region returns null with no extraction. A region already stored in
        /// the document wins. After that, a cached extraction is reused, and a fresh extraction is
        /// cached only when it is not null, so a failed extraction is retried on the next call.
        /// </summary>
        public DocumentRegion GetRegion(Region libraryRegion) {
            DocumentRegion result = null;

            CaldaVel.MiteTia.DocumentLibrary.Document document = GetLibraryDocument(CurrentSide);
            Region overrideRegion = document.GetRegionOverride(libraryRegion);
            if (overrideRegion != null) {
                libraryRegion = overrideRegion;
            }
            if (document.GetIsInhibited(libraryRegion)) {
                return null;
            }
            lock (this) {
                result = m_Document.Regions[libraryRegion];
            }
            if (result == null) {
                string hashKey;
                // With measured resolution, the key is region hash, side and inversion, for
                // example "12345:Front:False". Otherwise the white image's resolution, width and
                // height are appended, for example "12345:Front:False:300:1200:800", so a resized
                // image produces a new key. If that image is missing, the three last parts are
                // empty.
                if (m_DeviceInfo.MeasuredResolution) {
                    hashKey = String.Format("{0}:{1}:{2}", libraryRegion.GetHashCode(), CurrentSide, IsImageInverted(CurrentSide));
                }
                else {
                    // Fetching the white image may block until it is captured, and it goes through
                    // the presentation swap.
                    DocumentImage image = GetImage(CurrentSide, new DocumentLighting(DocumentLighting.LightSpectrum.White));
                    
                    hashKey = String.Format("{0}:{1}:{2}:{3}:{4}:{5}", libraryRegion.GetHashCode(), CurrentSide, IsImageInverted(CurrentSide), image?.Bitmap?.HorizontalResolution, image?.Bitmap?.Width, image?.Bitmap?.Height);
                }

                lock (this) {
                    m_CachedRegions.TryGetValue(hashKey, out result);
                }

                if (result != null) {
                    return result;
                }

                // Extraction runs outside the lock and is given this context, so the engine can
                // call back into its methods.
                result = m_Engine.ExtractRegion(this, libraryRegion);

                if (result != null) {
                    lock (this) {
                        m_CachedRegions.Add(hashKey, result);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Builds the same key as GetRegion but only reads the cache. It applies no override or
        /// inhibition and never extracts. Because GetRegion keys by the override region, passing
        /// the original of an overridden region finds nothing here. When resolution is not
        /// measured, this can still block on the white image.
        /// </summary>
        public DocumentRegion GetCachedRegion(Region libraryRegion) {
            DocumentRegion cachedResult = null;
            string hashKey = null;

            if (DeviceInfo.MeasuredResolution) {
                hashKey = String.Format("{0}:{1}:{2}", libraryRegion.GetHashCode(), CurrentSide, IsImageInverted(CurrentSide));
            }
            else {
                DocumentImage image = GetImage(CurrentSide, new DocumentLighting(DocumentLighting.LightSpectrum.White));

                hashKey = String.Format("{0}:{1}:{2}:{3}:{4}:{5}", libraryRegion.GetHashCode(), CurrentSide, IsImageInverted(CurrentSide), image?.Bitmap?.HorizontalResolution, image?.Bitmap?.Width, image?.Bitmap?.Height);
            }

            lock (this) {
                m_CachedRegions.TryGetValue(hashKey, out cachedResult);
            }

            return cachedResult;
        }
        /// <summary>
        /// Built once per side from the white image and then kept for the life of the context. If
        /// the image is unavailable, null is returned and the next call tries again. The pattern is
        /// stored under the side as asked, while GetImage applies the presentation swap when
        /// fetching the image.
        /// </summary>
        public DocumentPattern GetDocumentPattern(DocumentSide side) {
            if (m_DocumentPattern[side] == null) {
                DocumentImage image = GetImage(side, new DocumentLighting(DocumentLighting.LightSpectrum.White));
                if (image != null) {
                    m_DocumentPattern[side] = new DocumentPattern();
                    // The image object itself is locked while its bitmap is read.
                    lock (image) {
                        m_DocumentPattern[side].Load(image.Bitmap, 0.03);
                    }
                }
            }
            return m_DocumentPattern[side];
        }
        /// <summary>
        /// Returns 0 until the context is classified. After that it reads the library document's
        /// ReferenceOrientation property, with 0 when the property is absent, and returns the angle
        /// that brings it back to 0 modulo 360. For example, 90 gives 270, 270 gives 90, and 0 or
        /// 360 give 0. A value that cannot be converted to an integer throws.
        /// </summary>
        internal int GetLibraryReferenceOrientationCorrection(DocumentSide side) {
            int result = 0;
            lock (this) {
                if (IsClassified) {
                    var referenceOrientation = from p in GetLibraryDocument(side).Properties where p.Name == "ReferenceOrientation" select p;
                    var value = referenceOrientation.FirstOrDefault();

                    int referenceOrientationValue = value == null ? 0 : Convert.ToInt32(value.Value);

                    // The modulo keeps the result within 0 to 359, so an orientation of 0 yields 0
                    // rather than 360.
                    result = (360 - referenceOrientationValue) % 360;
                }
            }
            return result;
        }
        /// <summary>
        /// Uses the first field with that exact name on the CurrentSide library document. An
        /// unknown name returns null without extraction.
        /// </summary>
        public DocumentField GetField(string fieldName) {
            Field field = (from f in GetLibraryDocument(CurrentSide).Fields where f.Name == fieldName select f).FirstOrDefault();
            if (field != null) {
                return GetField(field);
            }
            return null;
        }
        /// <summary>
        /// An override replaces the field, and a field already stored in the document is returned
        /// first. Otherwise the engine extracts the field on every call. There is no cache here and
        /// no inhibition check, unlike regions.
        /// </summary>
        public DocumentField GetField(Field libraryField) {
            DocumentField result = null;
            Field overrideField = GetLibraryDocument(CurrentSide).GetFieldOverride(libraryField);
            if (overrideField != null) {
                libraryField = overrideField;
            }
            lock (this) {
                result = m_Document.Fields[libraryField];
            }
            if (result == null) {
                result = m_Engine.ExtractField(this, libraryField);
            }
            return result;
        }
        /// <summary>
        /// Copies the fields currently stored in the document, without the instance lock.
        /// </summary>
        public DocumentField[] GetFields() {
            return m_Document.Fields.ToArray();
        }
        /// <summary>
        /// Uses the same key scheme as regions (anchor hash, side and inversion, plus image size
        /// when resolution is not measured) over a separate cache. There is no override, no
        /// inhibition check and no document lookup here. A null extraction is not cached and is
        /// retried on the next call.
        /// </summary>
        public DocumentAnchor GetAnchor(Anchor libraryAnchor) {
            DocumentAnchor result = null;
            string hashKey = null;
            if (DeviceInfo.MeasuredResolution) {
                hashKey = String.Format("{0}:{1}:{2}", libraryAnchor.GetHashCode(), CurrentSide, IsImageInverted(CurrentSide));
            }
            else {
                DocumentImage image = GetImage(CurrentSide, new DocumentLighting(DocumentLighting.LightSpectrum.White));

                hashKey = String.Format("{0}:{1}:{2}:{3}:{4}:{5}", libraryAnchor.GetHashCode(), CurrentSide, IsImageInverted(CurrentSide), image?.Bitmap?.HorizontalResolution, image?.Bitmap?.Width, image?.Bitmap?.Height);
            }
            lock (this) {
                m_CachedAnchors.TryGetValue(hashKey, out result);
            }
            if (result != null) {
                return result;
            }
            result = m_Engine.ExtractAnchor(this, libraryAnchor);
            if (result != null) {
                lock (this) {
                    m_CachedAnchors.Add(hashKey, result);
                }
            }
            return result;
        }
        /// <summary>
        /// ListDictionary.Add throws ArgumentException when the name is already present, so each
        /// name can be set only once per context.
        /// </summary>
        public void SetInternalValue(string name, object val) {
            m_Values.Add(name, val);
        }
        /// <summary>
        /// The ListDictionary indexer returns null for a name that was never set.
        /// </summary>
        public object GetInternalValue(string name) {
            return m_Values[name];
        }
        /// <summary>
        /// Scores one authentication into both the document and the transaction, then stores it and
        /// notifies the engine. Demo mode may rewrite the result before it is logged and scored.
        /// </summary>
        public void AddAuthentication(DocumentAuthentication authentication) {
            ApplyDemoMode(authentication);
            Log.Info("AUTHENTICATION: test='{0}', result={1}, risk={2:F}, result={3:F}, reliability={4:F}, confidence={5:F}, importance={6:F}, desc='{7}', zscore={8:F3}, normalized-zscore={9:F3}", authentication.LibraryAuthentication.Name, authentication.Result.ToString(), authentication.RiskFactor, authentication.RawResult, authentication.Reliability, authentication.LibraryAuthentication.Confidence, authentication.LibraryAuthentication.Importance, (authentication.LibraryAuthentication.DisplayDescription != null ? authentication.LibraryAuthentication.DisplayDescription : "<None>"), authentication.ZScore, authentication.NormalizedZScore);

            // An Error result adds nothing to document risk, though it still counts toward
            // transaction risk below.
            if (authentication.Result != AuthenticationResult.Error) {
                DocumentInfo.RiskFactor = DocumentInfo.RiskFactor + authentication.RiskFactor;
            }
            // Generic types always get None. Otherwise, risk below the caution threshold passes,
            // risk from caution up to fail gives Caution, and risk at or above fail gives Failed.
            // With thresholds 0.3 and 0.6, for example, a total of 0.45 gives Caution.
            if (DocumentInfo.IsGenericType == false) {
                if (DocumentInfo.RiskFactor < m_Engine.AlertThresholdCaution) {
                    // Once the document is Informational, it stays Informational while risk
                    // remains below caution. A later passing test does not turn it into Passed.
                    if (authentication.Result == AuthenticationResult.Informational) {
                        DocumentInfo.Result = AuthenticationResult.Informational;
                    }
                    else if (DocumentInfo.Result != AuthenticationResult.Informational) {
                        DocumentInfo.Result = AuthenticationResult.Passed;
                    }
                }
                else if (DocumentInfo.RiskFactor >= m_Engine.AlertThresholdCaution && DocumentInfo.RiskFactor < m_Engine.AlertThresholdFail) {
                    DocumentInfo.Result = AuthenticationResult.Caution;
                }
                else {
                    DocumentInfo.Result = AuthenticationResult.Failed;
                }
            }
            else {
                DocumentInfo.Result = AuthenticationResult.None;
            }
            DocumentInfo.Passed = (DocumentInfo.Result == AuthenticationResult.Passed);

            // The cap applies after the result is chosen. For example, 0.5 plus 0.7 gives 1.2,
            // which is Failed with a fail threshold of 0.6, and is then stored as 1.0.
            if (DocumentInfo.RiskFactor > 1.0f) {
                DocumentInfo.RiskFactor = 1.0f;
            }

            // Transaction risk adds every authentication's risk, including Error results, and uses
            // the same thresholds without the generic or Informational cases. Passed is true only
            // when risk is below caution.
            Transaction.TransactionInfo.RiskFactor = Transaction.TransactionInfo.RiskFactor + authentication.RiskFactor;
            Transaction.TransactionInfo.Passed = (Transaction.TransactionInfo.RiskFactor < m_Engine.AlertThresholdCaution);

            if (Transaction.TransactionInfo.RiskFactor < m_Engine.AlertThresholdCaution) {
                Transaction.TransactionInfo.Result = AuthenticationResult.Passed;
            }
            else if (Transaction.TransactionInfo.RiskFactor >= m_Engine.AlertThresholdCaution && Transaction.TransactionInfo.RiskFactor < m_Engine.AlertThresholdFail) {
                Transaction.TransactionInfo.Result = AuthenticationResult.Caution;
            }
            else {
                Transaction.TransactionInfo.Result = AuthenticationResult.Failed;
            }
            if (Transaction.TransactionInfo.RiskFactor > 1.0f) {
                Transaction.TransactionInfo.RiskFactor = 1.0f;
            }
            // The authentication is stored and announced only after both scores are updated, so
            // listeners see the current risk and result.
            Document.Authentications.Add(authentication);
            m_Engine.FireAuthenticationAdded(authentication);
        }
        /// <summary>
        /// Cancels waits on images only; e-data waits are left as they are, unlike CancelAllWaits.
        /// The error is recorded after the images are released.
        /// </summary>
        public void SetDocumentError(Exception e) {
            Log.Warning("DocumentContext: SetDocumentError: cancel wait on images");
            foreach (DocumentImage image in m_Document.Images) {
                image.CancelWait();
            }
            DocumentInfo.DocumentError = e;
        }
        /// <summary>
        /// Reads the type's issuer with no null checks. A type must have been set and must carry an
        /// issuer.
        /// </summary>
        public String GetIssuerCode() {
            return m_Document.DocumentInfo.Type.Issuer.Code;
        }
        #endregion

        #region Private

        /// <summary>
        /// Releases every waiter on both images and e-data.
        /// </summary>
        internal void CancelAllWaits() {
            Document.Images.CancelAllWaits();
            Document.EData.CancelAllWaits();
        }
        /// <summary>
        /// Applies only in demo mode, and only to the test with that exact name whose result is not
        /// already Passed. CompareTo compares by the current culture. The result becomes Passed and
        /// the scores are cleared, but the risk factor is left as it is and still counts in
        /// AddAuthentication.
        /// </summary>
        internal void ApplyDemoMode(DocumentAuthentication authentication) {
            if (SystemSettings.Default.DemoMode && (authentication.LibraryAuthentication.Name.CompareTo("Issuing State Valid") == 0) && (authentication.Result != AuthenticationResult.Passed)) {
                Log.Info("Demo mode: changed '{0}' authenticator result from {1} to Passed", authentication.LibraryAuthentication.Name, authentication.Result);

                authentication.ZScore = 0;
                authentication.NormalizedZScore = null;

                authentication.Result = AuthenticationResult.Passed;
            }
        }
        /// <summary>
        /// Waits for every image and e-data signal together, within the timeout. On timeout it only
        /// logs which entries are still unsignalled and does not cancel them. As with
        /// WaitForImages, an empty set of handles is rejected by WaitAll.
        /// </summary>
        internal bool WaitForData(TimeSpan timeout) {
            ArrayList waitHandles = new ArrayList();
            foreach (DocumentImage image in Document.Images) {
                waitHandles.Add(image.BitmapAvailableSignal);
            }
            foreach (DocumentEData eData in Document.EData) {
                waitHandles.Add(eData.EDataAvailableSignal);
            }
            WaitHandle[] waitHandlesArray = new WaitHandle[waitHandles.Count];
            waitHandles.CopyTo(waitHandlesArray);

            Stopwatch sw = Stopwatch.StartNew();
            bool signal = WaitHandle.WaitAll(waitHandlesArray, timeout, false);
            sw.Stop();

            Log.Debug("DocumentContext: WaitForData, elapsed={0}, signal={1}", sw.Elapsed, signal);

            if (!signal) {
                foreach (DocumentImage image in Document.Images) {
                    sw = Stopwatch.StartNew();
                    // Each probe uses a zero-timeout WaitOne, so the logged elapsed time covers
                    // the probe itself, not the overall wait.
                    if (image.BitmapAvailableSignal.WaitOne(TimeSpan.Zero) == false) {
                        sw.Stop();
                        Log.Debug("DocumentContext: timed out waiting for image side={0}, light={1}, elapsed={2}", image.Side, image.Lighting, sw.Elapsed);
                    }
                }
                foreach (DocumentEData eData in Document.EData) {
                    sw = Stopwatch.StartNew();
                    if (eData.EDataAvailableSignal.WaitOne(TimeSpan.Zero) == false) {
                        sw.Stop();
                        Log.Debug("DocumentContext: timed out waiting for data {0}, elapsed={1}", eData.EDataIdentifier, sw.Elapsed);
                    }
                }
            }

            return signal;
        }
        /// <summary>
        /// Applies the presentation swap, so with PresentationChanged set, asking for Front returns
        /// the flag stored for Back.
        /// </summary>
        public bool IsImageInverted(DocumentSide side) {
            DocumentSide searchSide = (DocumentInfo.PresentationChanged) ? (side == DocumentSide.Front ? DocumentSide.Back : DocumentSide.Front) : side;

            return m_InvertImages[searchSide];
        }

        /// <summary>
        /// Stores the flag under the side as given, without the swap, and updates only existing
        /// images on that side. Nothing changes when the flag already has this value. Images
        /// created later take their flag from IsImageInverted, which does apply the swap.
        /// </summary>
        internal void InvertImages(DocumentSide side, bool value) {
            if (m_InvertImages[side] != value) {
                lock (this) {
                    m_InvertImages[side] = value;
                    foreach (DocumentImage image in Document.Images.Where(i => i.Side == side)) {
                        image.Inverted = value;
                    }
                }
            }
        }
        /// <summary>
        /// Runs only when the reader does not report measured resolution. In that case every image
        /// on the side gets the given size.
        /// </summary>
        internal void SetImagesSize(DocumentSide side, float horizontalSize, float verticalSize) {
            if (!DeviceInfo.MeasuredResolution) {

                foreach (DocumentImage image in Document.Images.Where(i => i.Side == side)) {
                    image.SetResolution(horizontalSize, verticalSize, false);
                }
            }
        }
        /// <summary>
        /// Under the lock, marks the context classified and finalizes all images. IsClassified is
        /// set first because GetLibraryReferenceOrientationCorrection returns 0 until it is true.
        /// </summary>
        internal void SetClassified() {
            lock (this) {
                m_IsClassified = true;

                foreach (DocumentImage image in Document.Images) {
                    image.SetFinalized();
                }
                // An inverted side is recorded as 180 and any other side as 0, each read through
                // the presentation swap.
                DocumentInfo.EngineRotationCorrection = IsImageInverted(DocumentSide.Front) ? 180 : 0;
                DocumentInfo.EngineRotationCorrectionBack = IsImageInverted(DocumentSide.Back) ? 180 : 0;
                DocumentInfo.LibraryReferenceOrientationCorrection = GetLibraryReferenceOrientationCorrection(DocumentSide.Front);
                DocumentInfo.LibraryReferenceOrientationCorrectionBack = GetLibraryReferenceOrientationCorrection(DocumentSide.Back);
                // True if any of the four corrections is above 0. For example, Front not inverted
                // with a library reference of 90 gives a correction of 270, which sets the flag.
                DocumentInfo.OrientationChanged = (
                    (DocumentInfo.EngineRotationCorrection > 0)
                    || (DocumentInfo.EngineRotationCorrectionBack > 0)
                    || (DocumentInfo.LibraryReferenceOrientationCorrection > 0)
                    || (DocumentInfo.LibraryReferenceOrientationCorrectionBack > 0));
                // Cached regions and anchors were extracted with pre-classification state, so they
                // are dropped and extracted again on the next request.
                m_CachedAnchors.Clear();
                m_CachedRegions.Clear();

            }
        }

        // Audit Support
        internal IAuditEntry MiteTiaAudit() {
            // Records the SDK feature flag, license type, software and library versions,
            // sensitivity and both thresholds. Customer name and license key are added only when
            // audit identification is enabled.
            IAuditEntry entry = new AuditEntry(Audit.MiteTia, 1);
            entry.SetPropertyValue(Audit.IsSDKLicensed, SoftwareLicense.GetIsFeatureOptionEnabled("Feature_SDK"));
            entry.SetPropertyValue(Audit.LicenseType, SoftwareLicense.Type);
            entry.SetPropertyValue(Audit.SoftwareVersion, m_Engine.SoftwareVersion);
            entry.SetPropertyValue(Audit.LibraryVersion, m_Engine.LibraryVersion);
            entry.SetPropertyValue(Audit.AuthenticationSensitivity, m_Engine.AuthenticationSensitivity);
            entry.SetPropertyValue(Audit.AlertThresholdCaution, m_Engine.AlertThresholdCaution);
            entry.SetPropertyValue(Audit.AlertThresholdFail, m_Engine.AlertThresholdFail);

            if (SystemSettings.Default.AuditIdentificationEnabled) {
                entry.SetPropertyValue(Audit.CustomerName, SoftwareLicense.CustomerName);
                entry.SetPropertyValue(Audit.LicenseKey, SoftwareLicense.Key);
            }

            return entry;
        }
        /// <summary>
        /// Finds fields by library field name, using the first match for each.
        /// </summary>
        internal IAuditEntry BiographicsAudit() {
            AuditEntry entry = new AuditEntry(Audit.Biographics, 1);

            DocumentField field = m_Document.Fields.Where(f => f.LibraryField.Name.Equals("Birth Date")).FirstOrDefault();
            // A missing date, or a value that is not a DateTime, is recorded as DateTime.MinValue.
            DateTime birthDate = ((field == null) || !(field.Value is DateTime)) ? DateTime.MinValue : ((DateTime)field.Value);

            field = m_Document.Fields.Where(f => f.LibraryField.Name.Equals("Document Number")).FirstOrDefault();
            // A missing text field gives an empty string. A field whose value is not a string
            // gives null, because the cast uses as.
            string documentNumber = (field == null) ? string.Empty : field.Value as string;

            field = m_Document.Fields.Where(f => f.LibraryField.Name.Equals("Expiration Date")).FirstOrDefault();
            DateTime expirationDate = ((field == null) || !(field.Value is DateTime)) ? DateTime.MinValue : ((DateTime)field.Value);

            field = m_Document.Fields.Where(f => f.LibraryField.Name.Equals("Full Name")).FirstOrDefault();
            string fullName = (field == null) ? string.Empty : field.Value as string;

            field = m_Document.Fields.Where(f => f.LibraryField.Name.Equals("Issue Date")).FirstOrDefault();
            DateTime issueDate = ((field == null) || !(field.Value is DateTime)) ? DateTime.MinValue : ((DateTime)field.Value);

            field = m_Document.Fields.Where(f => f.LibraryField.Name.Equals("Sex")).FirstOrDefault();
            string sex = (field == null) ? string.Empty : field.Value as string;

            ((IAuditEntry)entry).SetPropertyValue(Audit.BirthDate, birthDate);
            ((IAuditEntry)entry).SetPropertyValue(Audit.DocumentNumber, documentNumber);
            ((IAuditEntry)entry).SetPropertyValue(Audit.ExpirationDate, expirationDate);
            ((IAuditEntry)entry).SetPropertyValue(Audit.FullName, fullName);
            ((IAuditEntry)entry).SetPropertyValue(Audit.IssueDate, issueDate);
            ((IAuditEntry)entry).SetPropertyValue(Audit.Sex, sex);

            return entry;
        }
        /// <summary>
        /// A missing type gives empty strings and Guid.Empty. The error message and PValue are
        /// written only when present.
        /// </summary>
        internal IAuditEntry DocumentInfoAudit(DocumentInfo documentInfo) {
            IAuditEntry entry = new AuditEntry(Audit.DocumentInfo, 1);
            entry.SetPropertyValue(Audit.ClassCode, (documentInfo.Type == null) ? string.Empty : documentInfo.Type.ClassCode);
            entry.SetPropertyValue(Audit.ClassName, (documentInfo.Type == null) ? string.Empty : documentInfo.Type.Class.ToString());
            entry.SetPropertyValue(Audit.CompletionStatus, documentInfo.CompletionStatus);
            if (documentInfo.DocumentError != null) {
                entry.SetPropertyValue(Audit.DocumentError, documentInfo.DocumentError.Message);
            }
            entry.SetPropertyValue(Audit.DocumentId, documentInfo.Id);
            entry.SetPropertyValue(Audit.DocumentResult, documentInfo.Result);
            entry.SetPropertyValue(Audit.DocumentRiskFactor, documentInfo.RiskFactor);
            entry.SetPropertyValue(Audit.DocumentSize, documentInfo.DocumentSize);
            entry.SetPropertyValue(Audit.DocumentTimestamp, documentInfo.Timestamp);
            entry.SetPropertyValue(Audit.DocumentType, (documentInfo.Type == null) ? string.Empty : documentInfo.Type.FullName);
            // Negative durations are clamped, so -5 ticks is recorded as 0. The engine timings
            // below are clamped the same way.
            entry.SetPropertyValue(Audit.ElapsedTicks, (documentInfo.ElapsedTime.Ticks < 0) ? 0 : documentInfo.ElapsedTime.Ticks);
            entry.SetPropertyValue(Audit.ElapsedTime, documentInfo.ElapsedTime);
            // Generic types take the stored generic issuer code and name; otherwise they come from
            // the type's issuer, or an empty string when it is missing.
            entry.SetPropertyValue(Audit.IssuerCode, documentInfo.IsGenericType ? documentInfo.GenericIssuerCode : ((documentInfo.Type == null || documentInfo.Type.Issuer == null) ? string.Empty : documentInfo.Type.Issuer.Code));
            entry.SetPropertyValue(Audit.IssuerName, documentInfo.IsGenericType ? documentInfo.GenericIssuerName : ((documentInfo.Type == null || documentInfo.Type.Issuer == null) ? string.Empty : documentInfo.Type.Issuer.Name));
            entry.SetPropertyValue(Audit.Guid, (documentInfo.Type == null) ? Guid.Empty : documentInfo.Type.DocumentId);
            entry.SetPropertyValue(Audit.IsGenericType, documentInfo.IsGenericType);
            entry.SetPropertyValue(Audit.RotationCorrection, documentInfo.EngineRotationCorrection);
            entry.SetPropertyValue(Audit.Duration, (m_Engine.TotalTime.Ticks < 0) ? TimeSpan.Zero : m_Engine.TotalTime);
            entry.SetPropertyValue(Audit.Ticks, (m_Engine.TotalTime.Ticks < 0) ? 0 : m_Engine.TotalTime.Ticks);
            entry.SetPropertyValue(Audit.ClassificationDuration, (m_Engine.ClassificationTime.Ticks < 0) ? TimeSpan.Zero : m_Engine.ClassificationTime);
            entry.SetPropertyValue(Audit.ClassificationTicks, (m_Engine.ClassificationTime.Ticks < 0) ? 0 : m_Engine.ClassificationTime.Ticks);
            entry.SetPropertyValue(Audit.ExtractionDuration, (m_Engine.ExtractionTime.Ticks < 0) ? TimeSpan.Zero : m_Engine.ExtractionTime);
            entry.SetPropertyValue(Audit.ExtractionTicks, (m_Engine.ExtractionTime.Ticks < 0) ? 0 : m_Engine.ExtractionTime.Ticks);
            entry.SetPropertyValue(Audit.AuthenticationDuration, (m_Engine.AuthenticationTime.Ticks < 0) ? TimeSpan.Zero : m_Engine.AuthenticationTime);
            entry.SetPropertyValue(Audit.AuthenticationTicks, (m_Engine.AuthenticationTime.Ticks < 0) ? 0 : m_Engine.AuthenticationTime.Ticks);
            entry.SetPropertyValue(Audit.ChiSquaredScore, documentInfo.ChiSquaredScore);
            entry.SetPropertyValue(Audit.DegreesOfFreedom, documentInfo.DegreesOfFreedom);
            if (documentInfo.PValue.HasValue) {
                entry.SetPropertyValue(Audit.PValue, documentInfo.PValue.Value);
            }

            return entry;
        }
        /// <summary>
        /// Records calibration, device class, model, versions and reader capabilities. Device name
        /// and serial number are added only when audit identification is enabled, although the
        /// serial always feeds the audit seed in the constructor.
        /// </summary>
        internal IAuditEntry DocumentReaderInfoAudit(DocumentReaderInfo documentReaderInfo) {
            IAuditEntry entry = new AuditEntry(Audit.DocumentReaderInfo, 1);
            entry.SetPropertyValue(Audit.Calibrated, documentReaderInfo.Calibrated);
            entry.SetPropertyValue(Audit.CalibrationDate, documentReaderInfo.CalibrationDate);
            entry.SetPropertyValue(Audit.DeviceClass, documentReaderInfo.DeviceClass);
            entry.SetPropertyValue(Audit.DeviceModel, documentReaderInfo.DeviceModel);
            entry.SetPropertyValue(Audit.DeviceVersion, documentReaderInfo.DeviceVersion);
            entry.SetPropertyValue(Audit.DriverVersion, documentReaderInfo.DriverVersion);
            entry.SetPropertyValue(Audit.HasContactlessChipReader, documentReaderInfo.HasContactlessChipReader);
            entry.SetPropertyValue(Audit.HasMagneticStripeReader, documentReaderInfo.HasMagstripeReader);
            if (SystemSettings.Default.AuditIdentificationEnabled) {
                entry.SetPropertyValue(Audit.DeviceName, documentReaderInfo.DeviceName);
                entry.SetPropertyValue(Audit.SerialNumber, documentReaderInfo.SerialNumber);
            }

            return entry;
        }
        /// <summary>
        /// Every ComputerInfo read has its own try block, so one failure leaves an empty string or
        /// 0 for that value and the context is still built.
        /// </summary>
        internal IAuditEntry HostSystemAudit() {
            IAuditEntry entry = new AuditEntry(Audit.HostSystem, 1);

            ComputerInfo ci = new Computer().Info;

            string osFullName = String.Empty;
            try {
                osFullName = ci.OSFullName;
            }
            catch {
            }
            string osPlatform = String.Empty;
            try {
                osPlatform = ci.OSPlatform;
            }
            catch {
            }
            string osVersion = String.Empty;
            try {
                osVersion = ci.OSVersion;
            }
            catch {
            }
            entry.SetPropertyValue(Audit.CLRVersion, Environment.Version);
            entry.SetPropertyValue(Audit.OSFullName, osFullName);
            entry.SetPropertyValue(Audit.OSPlatform, osPlatform);
            entry.SetPropertyValue(Audit.OSVersion, osVersion);
            entry.SetPropertyValue(Audit.Culture, CultureInfo.CurrentCulture);

            ulong availablePhysicalMemory = 0;
            try {
                availablePhysicalMemory = ci.AvailablePhysicalMemory;
            }
            catch {
            }
            ulong availableVirtualMemory = 0;
            try {
                availableVirtualMemory = ci.AvailableVirtualMemory;
            }
            catch {
            }
            ulong totalPhysicalMemory = 0;
            try {
                totalPhysicalMemory = ci.TotalPhysicalMemory;
            }
            catch {
            }
            ulong totalVirtualMemory = 0;
            try {
                totalVirtualMemory = ci.TotalVirtualMemory;
            }
            catch {
            }
            entry.SetPropertyValue(Audit.AvailablePhysicalMemory, availablePhysicalMemory);
            entry.SetPropertyValue(Audit.AvailableVirtualMemory, availableVirtualMemory);
            entry.SetPropertyValue(Audit.TotalPhysicalMemory, totalPhysicalMemory);
            entry.SetPropertyValue(Audit.TotalVirtualMemory, totalVirtualMemory);

            entry.SetPropertyValue(Audit.ProcessorCount, Environment.ProcessorCount);
            if (Environment.ProcessorCount > 0) {
                // Reads the name of processor 0 only. A missing key, or a value that is not a
                // string, gives an empty string or null.
                string keyName = String.Format(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0");
                RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName);
                string processorType = (key == null) ? string.Empty : key.GetValue("ProcessorNameString") as string;
                entry.SetPropertyValue(Audit.ProcessorType, processorType);
            }
            // The machine name is written here only when identification is enabled, yet it is
            // always part of the audit seed.
            if (SystemSettings.Default.AuditIdentificationEnabled) {
                entry.SetPropertyValue(Audit.MachineName, Environment.MachineName);
            }

            return entry;
        }
        /// <summary>
        /// Records the transaction's id, result, risk factor and timestamp as they are at the time
        /// of the call.
        /// </summary>
        internal IAuditEntry TransactionInfoAudit(TransactionInfo transactionInfo) {
            AuditEntry entry = new AuditEntry(Audit.TransactionInfo, 1);
            ((IAuditEntry)entry).SetPropertyValue(Audit.TransactionId, transactionInfo.Id);
            ((IAuditEntry)entry).SetPropertyValue(Audit.TransactionResult, transactionInfo.Result);
            ((IAuditEntry)entry).SetPropertyValue(Audit.TransactionRiskFactor, transactionInfo.RiskFactor);
            ((IAuditEntry)entry).SetPropertyValue(Audit.TransactionTimestamp, transactionInfo.Timestamp);

            return entry;
        }
        #endregion

        #region Members
        private Document m_Document;
        private MiteTiaEngine m_Engine;
        private Transaction m_CurrentTransaction;
        /// <summary>
        /// Placeholder value until the constructor assigns the reader info passed in.
        /// </summary>
        private DocumentReaderInfo m_DeviceInfo = DocumentReaderInfo.Empty;
        private bool m_IsClassified;
        /// <summary>
        /// Keyed by the strings built in GetRegion and GetCachedRegion, and emptied by
        /// SetClassified.
        /// </summary>
        private IDictionary<string, DocumentRegion> m_CachedRegions = new Dictionary<string, DocumentRegion>();
        /// <summary>
        /// Keyed by the strings built in GetAnchor, and emptied by SetClassified.
        /// </summary>
        private IDictionary<string, DocumentAnchor> m_CachedAnchors = new Dictionary<string, DocumentAnchor>();
        /// <summary>
        /// Both sides start as null, so the indexer in GetDocumentPattern never throws for Front or
        /// Back.
        /// </summary>
        private readonly IDictionary<DocumentSide, DocumentPattern> m_DocumentPattern = new Dictionary<DocumentSide, DocumentPattern>() { { DocumentSide.Front, null }, { DocumentSide.Back, null } };
        private ListDictionary m_Values = new ListDictionary();
        /// <summary>
        /// Both sides start as the root library document, which stays in place until
        /// SetLibraryDocument replaces it.
        /// </summary>
        private readonly IDictionary<DocumentSide, CaldaVel.MiteTia.DocumentLibrary.Document> m_LibraryDocuments = new Dictionary<DocumentSide, CaldaVel.MiteTia.DocumentLibrary.Document>() { { DocumentSide.Front, DocumentLibraryManager.GetRootDocument() }, { DocumentSide.Back, DocumentLibraryManager.GetRootDocument() } };
        /// <summary>
        /// Inversion per side as stored by InvertImages, read back through IsImageInverted with the
        /// presentation swap. Both sides start not inverted.
        /// </summary>
        private readonly IDictionary<DocumentSide, bool> m_InvertImages = new Dictionary<DocumentSide, bool>() { { DocumentSide.Front, false }, { DocumentSide.Back, false } };
        private readonly Audit m_Audit;
        #endregion
    }
}
