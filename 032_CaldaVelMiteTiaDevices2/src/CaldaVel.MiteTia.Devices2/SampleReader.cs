/*
 * Acts as a document reader that takes its documents from an in-memory IDocumentSample instead of
 * from hardware. A caller hands in a sample through TriggerNewDocumentFromSample. A polling worker
 * on the reader's own thread sees the sample while the state is InsertDetect, sets the state to
 * Idle and fires the inserted event, then moves to RemoveDetect. Asynchronous image and data
 * requests are queued on a delegate worker on the same thread, which reads from the current sample
 * and raises captured events, while the synchronous capture methods always return null. m_Sample
 * is replaced by callers and read by the queued tasks, and OnEndDocument, OnClose and
 * TriggerNewDocumentFromSample each dispose it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Web.Script.Serialization;
using System.Xml;

using CaldaVel.MiteTia.Common;
using CaldaVel.Common;
using CaldaVel.Common.Devices2;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Threading;

namespace CaldaVel.MiteTia.Devices2
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class SampleReader : DocumentReaderImpl
    {
        #region Private Fields

        /// <summary>
        /// Set by OnBeginDocument, and subtracted from the current time in OnEndDocument only to
        /// log the capture time; it stays MinValue until the first document.
        /// </summary>
        private DateTime m_BeginDocumentTime = DateTime.MinValue;
        /// <summary>
        /// The current document; null means no document. The reader owns it and disposes it when it
        /// is replaced, when the document ends and on close.
        /// </summary>
        private IDocumentSample m_Sample = null;
        /// <summary>
        /// Learned from the first contactless chip read of the current sample and passed into every
        /// later ChipData; a new sample resets it to None.
        /// </summary>
        private ChipEncodingStandard m_chipEncodingStandard = ChipEncodingStandard.None;
        /// <summary>
        /// Hosts both workers below. It is only created here; OnOpen starts it and OnClose stops
        /// it.
        /// </summary>
        private AssignableWorkerThread m_Thread = null;
        /// <summary>
        /// Runs the queued capture, end-capture and end-document tasks off the caller's thread;
        /// OnCancelDocument clears its pending tasks.
        /// </summary>
        private DelegateWorker m_Worker = null;
        /// <summary>
        /// Raises Poll at the configured interval, which drives insert and remove detection in
        /// DetectPollingWorker_Poll; OnSuspend and OnResume pause and restart it.
        /// </summary>
        private DynamicPollingWorker m_DetectPollingWorker = null;

        #endregion Private Fields

        #region Public Constructors

        public SampleReader()
        {
            this.m_Thread = new AssignableWorkerThread()
            {
                Name = "SampleReader Thread"
            };
            this.m_Worker = new DelegateWorker();
            this.m_DetectPollingWorker = new DynamicPollingWorker()
            {
                Name = "Sample Reader Detection Worker",
                PollingInterval = 250,
                AcceleratedModeMultiplier = 0.4f,
                AcceleratedModeTimeout = 30000, // 30 seconds
                NormalModeTimeout = 300000,     // 5 minutes
                PassiveModeMultiplier = 4.0f
            };
            // The handler is attached before the worker joins the thread, so it is in place
            // whenever OnOpen starts polling.
            this.m_DetectPollingWorker.Poll += this.DetectPollingWorker_Poll;
            this.m_Thread.Add(this.m_Worker);
            this.m_Thread.Add(this.m_DetectPollingWorker);
        } // end constructor

        #endregion

        #region Public Properties

        public override DocumentReaderInfo DocumentReaderInfo
        {
            get
            {
                // With a sample, the info is built fresh from the sample on every read; without
                // one, the base values are returned.
                if (this.m_Sample != null)
                {
                    return new DocumentReaderInfo()
                    {
                        Calibrated = !this.GetCalibrationRequired(),
                        CalibrationDate = DateTime.MinValue,
                        DeviceClass = this.GetType().Name,
                        DeviceModel = this.m_Sample.DeviceModel,
                        DeviceName = this.m_Sample.DeviceName,
                        DeviceVersion = this.DeviceVersion,
                        DocumentSource = this.GetDocumentSource(),
                        DuplexEnabled = this.DuplexEnabled,
                        DuplexEngaged = this.DuplexEngaged,
                        DuplexSupported = this.DuplexSupported,
                        HasContactlessChipReader = this.m_Sample != null ? this.m_Sample.BinaryDescriptions.Any(desc => desc.DataSource.Contains("Contactless")) : ((this.SupportedDataTypes & ReaderDataType.ContactlessCard) != 0),
                        HasMagstripeReader = this.m_Sample != null ? this.m_Sample.BinaryDescriptions.Any(desc => desc.DataSource.Contains("Mag")) : ((this.SupportedDataTypes & ReaderDataType.Magstripe) != 0),
                        SensorType = this.GetSensorType(this.m_Sample),
                        MeasuredResolution = true,
                        SerialNumber = this.m_Sample.DeviceSerialNumber,
                        ReaderAuthSensitivity = ReaderAuthenticationSensitivity.Better
                    };
                } // end if
                return base.DocumentReaderInfo;
            } // end get
        } // end DocumentReaderInfo

        /// <summary>
        /// Takes ownership of the new sample after disposing the previous one; passing null just
        /// clears the current document.
        /// </summary>
        public void TriggerNewDocumentFromSample(IDocumentSample sample)
        {
            Log.Debug("SampleReader: TriggerNewDocumentFromSample, {0}", sample == null ? "sample = null" : string.Format("sample type = {0}, sample id = {1}", sample.DocumentType, sample.Id));
            if (this.m_Sample != null)
            {
                this.m_Sample.Dispose();
                this.m_Sample = null;
            } // end if
            this.m_Sample = sample;
            // Each new sample must learn its own chip encoding from its first chip read.
            this.m_chipEncodingStandard = ChipEncodingStandard.None;
        } // end TriggerNewDocumentFromSample

        #endregion Public Properties

        #region Protected Methods

        /// <summary>
        /// Gets the current alert indicator on/off state.
        /// </summary>
        /// <returns>true if alert indicator is on, false otherwise.</returns>

        protected override bool GetAlertIndicator()
        {
            return false;
        } // end GetAlertIndicator

        /// <summary>
        /// Gets the current auto document detect mode.
        /// </summary>
        /// <returns>true if auto document detect is enabled, false otherwise.</returns>

        protected override bool GetAutoDocumentDetect()
        {
            // Because this is always true, the poll handler moves the state on to RemoveDetect
            // after each insert.
            return true;
        } // end GetAutoDocumentDetect

        /// <summary>
        /// Returns whether or not the device needs to be calibrated.
        /// </summary>
        /// <returns>true if calibration required, false otherwise.</returns>

        protected override bool GetCalibrationRequired()
        {
            return false;
        } // end GetCalibrationRequired

        /// <summary>
        /// Returns JSON with Id, Source and DeviceName. The null strings become "", so all three
        /// keys are always present.
        /// </summary>
        public override string GetDocumentSource()
        {
            if (this.m_Sample != null)
            {
                return new JavaScriptSerializer().Serialize(new
                {
                    Id = this.m_Sample.Id,
                    Source = (this.m_Sample.Source ?? string.Empty),
                    DeviceName = (this.m_Sample.DeviceName ?? string.Empty)
                });
            } // end if
            return base.GetDocumentSource();
        } // end GetDocumentSource

        protected override bool GetDuplexEnabled()
        {
            return true;
        } // end GetDuplexEnabled

        protected override bool GetDuplexSupported()
        {
            return true;
        } // end GetDuplexSupported

        /// <summary>
        /// Gets the supported document data types of the device.
        /// </summary>
        /// <returns>The supported document data types.</returns>
        protected override ReaderDataType GetSupportedDataTypes()
        {
            // Builds the flags from the current sample's contents; with no sample it returns None.
            Log.Debug("SampleReader: GetSupportedDataTypes ...");
            Stopwatch watch = Stopwatch.StartNew();

            ReaderDataType supportedDataTypes = ReaderDataType.None;
            if (this.m_Sample != null)
            {
                // One or more image descriptions are enough to report Image support.
                if (this.m_Sample.ImageDescriptions.Count > 0)
                {
                    supportedDataTypes |= ReaderDataType.Image;
                } // end if

                foreach (BinaryDescription binaryDesc in this.m_Sample.BinaryDescriptions)
                {
                    // Exact names are matched first; for example, "2DBarcode" maps to Barcode and
                    // "Magstripe" maps to Magstripe.
                    switch (binaryDesc.DataSource)
                    {
                        case "Barcode":
                        case "2DBarcode":
                            supportedDataTypes |= ReaderDataType.Barcode;
                            break;

                        case "MagneticStripe":
                        case "Magstripe":
                            supportedDataTypes |= ReaderDataType.Magstripe;
                            break;

                        case "MRZ":
                            supportedDataTypes |= ReaderDataType.MRZ;
                            break;

                        default:
                            // Only a prefix is checked here, so "SmartCard_DG1" or
                            // "Contactless_DG2" both add ContactlessCard; any other unmatched
                            // source adds nothing.
                            if (binaryDesc.DataSource.StartsWith("SmartCard") || binaryDesc.DataSource.StartsWith("Contactless"))
                            {
                                supportedDataTypes |= ReaderDataType.ContactlessCard;
                            } // end if
                            break;
                    } // end switch
                } // end foreach
            } // end if

            watch.Stop();
            Log.Debug("SampleReader: Exiting GetSupportedDataTypes = {0} [{1} ms]", supportedDataTypes, watch.ElapsedMilliseconds);
            return supportedDataTypes;
        } // end GetSupportedDataTypes

        protected override void OnBeginCapture()
        {
            Log.Debug("SampleReader: OnBeginCapture ...");
            Log.Debug("SampleReader: OnBeginCapture [0 ms]");
        } // OnBeginCapture

        protected override void OnBeginDocument()
        {
            Log.Debug("SampleReader: OnBeginDocument ...");
            Stopwatch watch = Stopwatch.StartNew();

            // A document can only begin once a sample has been triggered.
            if (this.m_Sample == null)
            {
                throw new CaldaVelException("SampleReader: no sample available");
            } // end if
            Log.Info("SampleReader: sample = {0}", this.m_Sample != null);

            // Moving out of Idle, InsertDetect or RemoveDetect into Active stops the poll handler
            // from raising insert or remove events while capturing, because it only acts in the
            // two detect states.
            this.SetReaderState(DocumentReaderState.Idle | DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect, DocumentReaderState.Active);
            this.m_BeginDocumentTime = DateTime.Now;

            watch.Stop();
            Log.Debug("SampleReader: OnBeginDocument [{0} ms]", watch.ElapsedMilliseconds);
        } // end OnBeginDocument

        protected override void OnCancelDocument()
        {
            Log.Debug("SampleReadser: OnCancelDocument ...");
            Stopwatch watch = Stopwatch.StartNew();

            // clear old pending tasks
            this.m_Worker.Clear();

            watch.Stop();
            Log.Debug("SampleReader: OnCancelDocument [{0} ms]", watch.ElapsedMilliseconds);
        } // end OnCancelDocument

        /// <summary>
        /// Invoked when the base implementation wants to capture data synchronously.
        /// </summary>
        /// <param name="dataType">Data type to capture.</param>
        /// <param name="dataIdentifier">Data identifier (e.g., barcode surface name).</param>
        /// <returns>The captured data.</returns>
        protected override object OnCaptureData(ReaderDataType dataType, string dataIdentifier)
        {
            // Synchronous data capture is not served from samples; it always returns null.
            Log.Debug("SampleReader: OnCaptureData({0}, {1}) ...", dataType, dataIdentifier);
            Stopwatch watch = Stopwatch.StartNew();
            object data = null;

            watch.Stop();
            Log.Debug("SampleReader: OnCaptureData({0}, {1}) = {2} [{3} ms]", dataType, dataIdentifier, data, watch.ElapsedMilliseconds);
            return data;
        } // end OnCaptureData

        /// <summary>
        /// Invoked when the base implementation wants to capture data asynchronously.
        /// </summary>
        /// <param name="dataType">Data type to capture.</param>
        /// <param name="dataIdentifier">Data identifier (e.g., barcode surface name).</param>

        protected override void OnCaptureDataAsync(ReaderDataType dataType, string dataIdentifier)
        {
            Log.Debug("SampleReader: OnCaptureDataAsync({0}, {1}) ...", dataType, dataIdentifier);
            Stopwatch watch = Stopwatch.StartNew();
            // Returns at once; the work runs later on the worker thread, with the request's values
            // passed in as task arguments.
            this.m_Worker.QueueTask(new Action<ReaderDataType, string>((_dataType, _dataIdentifier) =>
            {
                Log.Debug("SampleReader (Impl): OnCaptureDataAsync({0}, {1}) ...", _dataType, _dataIdentifier);
                Stopwatch _watch = Stopwatch.StartNew();

                object data = null;
                try
                {
                    // The sample's binary is looked up by the requested identifier; with no
                    // sample, binary stays null and is handled below like a missing entry.
                    byte[] binary = this.m_Sample != null ? this.m_Sample.GetBinary(_dataIdentifier) : null;
                    if (_dataType == ReaderDataType.ContactlessCard)
                    {
                        // A missing entry still produces ChipData, marked Failed with null bytes.
                        ChipResult chipResult = (binary == null) ? ChipResult.Failed : ChipResult.Success;
                        // The identifier must have the form prefix_Group; for example,
                        // "Contactless_DG1" yields "DG1", parsed case-insensitively. An identifier
                        // with no underscore throws, and the catch below logs it.
                        string chipDataGroupString = _dataIdentifier.Split('_')[1];
                        ChipData chipData = new ChipData((ChipDataGroup)Enum.Parse(typeof(ChipDataGroup), chipDataGroupString, true), chipResult, binary, this.m_chipEncodingStandard);
                        // Only the first chip read of a sample fixes the standard; later reads
                        // reuse it through the constructor argument.
                        if (this.m_chipEncodingStandard == ChipEncodingStandard.None)
                        {
                            this.m_chipEncodingStandard = chipData.chipEncodingStandard;
                        } // end if
                        data = chipData;
                    } // end if
                    else if (_dataType == ReaderDataType.Barcode)
                    {
                        if(binary != null)
                        {
                            // The bytes are wrapped as a single front-side barcode of unknown type
                            // and size; a missing entry leaves data null.
                            data = new BarcodeData[]
                            {
                                new BarcodeData(DocumentSide.Front, DocumentBarcodeType.Unknown, System.Drawing.SizeF.Empty, binary)
                            };
                        } // end if
                    } // end if
                    else
                    {
                        // Every other data type is delivered as the raw bytes, or null if there
                        // are none.
                        data = binary;
                    } // end else
                } // end try
                catch (Exception ex)
                {
                    // On failure the event below still fires, with null data, so a listener is not
                    // left waiting.
                    Log.Error(ex);
                } // end catch
                // The field is read once into a local, so the null check and the Source read use
                // the same instance even if the sample changes meanwhile.
                IDocumentSample sample = this.m_Sample;
                this.FireDataCapturedEvent(new DataCapturedEventArgs(this, _dataType, _dataIdentifier, data, sample != null ? sample.Source : null));

                _watch.Stop();
                Log.Debug("SampleReader (Impl): OnCaptureDataAsync({0}, {1}) [{2} ms]", _dataType, _dataIdentifier, _watch.ElapsedMilliseconds);
            }), dataType, dataIdentifier);
            watch.Stop();
            Log.Debug("SampleReader: OnCaptureDataAsync({0}, {1}) [{2} ms]", dataType, dataIdentifier, watch.ElapsedMilliseconds);
        } // end OnCaptureDataAsync

        /// <summary>
        /// Invoked when the base implementation wants to capture an image synchronously.
        /// </summary>
        /// <param name="side">Document side to capture.</param>
        /// <param name="lighting">Lighting configuration to capture image under.</param>
        /// <returns>The captured document image.</returns>
        protected override FastBitmap OnCaptureImage(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings)
        {
            // Synchronous image capture always returns null; images are only delivered through
            // OnCaptureImageAsync.
            Log.Debug("SampleReader: OnCaptureImage({0}, {1}) ...", side, lighting);
            Stopwatch watch = Stopwatch.StartNew();
            FastBitmap image = null;
            watch.Stop();
            Log.Debug("SampleReader: OnCaptureImage({0}, {1}) [{2} ms]", side, lighting, watch.ElapsedMilliseconds);
            return image;
        } // end OnCaptureImage

        /// <summary>
        /// Invoked when the base implementation wants to capture an image asynchronously.
        /// </summary>
        /// <param name="side">Document side to capture.</param>
        /// <param name="lighting">Lighting configuration to capture image under.</param>

        protected override void OnCaptureImageAsync(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings)
        {
            Log.Debug("SampleReader: OnCaptureImageAsync({0}, {1}) ...", side, lighting);
            Stopwatch watch = Stopwatch.StartNew();
            // Queued like data capture; the image result arrives through FireImageCapturedEvent.
            this.m_Worker.QueueTask(new Action<DocumentSide, DocumentLighting, DocumentCaptureSettings>((_side, _lighting, _settings) =>
            {
                Log.Debug("SampleReader (Impl): OnCaptureImageAsync({0}, {1}, {2}) ...", _side, _lighting, _settings);
                Stopwatch _watch = Stopwatch.StartNew();

                // The sample image key is the axis name followed by the spectrum name, with the
                // axis omitted when it is None; for example, axis None with a spectrum named White
                // gives "White".
                string lightingString = string.Format("{0}{1}", (_lighting.Axis == DocumentLighting.LightAxis.None) ? string.Empty : _lighting.Axis.ToString(), _lighting.Spectrum.ToString());
                FastBitmap image = null;
                try
                {
                    // Images are looked up by side name and lighting key; a lookup error is logged
                    // and leaves the image null.
                    image = this.m_Sample != null ? this.m_Sample.GetImage(_side.ToString(), lightingString) : null;
                } // end try
                catch (Exception ex)
                {
                    Log.Error(ex);
                } // end catch

                // Tells listeners not to crop the image; it only becomes true in the check below.
                bool isNoCropping = false;
                // Only non-coaxial white-light images are checked.
                if (image != null && lightingString.Contains("White") && !lightingString.Contains("Coaxial"))
                {
                    // Any failure here, such as missing bytes, is swallowed and leaves the flag
                    // false.
                    try
                    {
                        string mimeType;
                        byte[] imageBytes = this.m_Sample.GetImageBytes(side.ToString(), lightingString, out mimeType);

                        // Ratio of the uncompressed 24-bit size to the stored size; for example,
                        // 1000×600×3 = 1,800,000 bytes over a 100,000-byte file gives 18.
                        float compRate = ((float)image.Width * image.Height * 3) / imageBytes.Length;

                        // Only JPEG, JPEG 2000 and JPEG XR encodings count; a ratio above 12 sets
                        // the no-cropping flag.
                        if (mimeType == "image/jp2" || mimeType == "image/jpeg" || mimeType == "image/vnd.ms-photo")
                        {
                            if (compRate > 12)
                            {
                                isNoCropping = true;
                            }
                        }
                   }
                    catch
                    {

                    }
                }
       
                // A local copy, for the same reason as in the data path.
                IDocumentSample sample = this.m_Sample;
                this.FireImageCapturedEvent(new ImageCapturedEventArgs(this, _side, _lighting, _settings, image, sample != null ? sample.Source : null, isNoCropping));

                _watch.Stop();
                Log.Debug("SampleReader (Impl): OnCaptureImageAsync({0}, {1}, {2}) [{3} ms]", _side, _lighting, _settings, _watch.ElapsedMilliseconds);
            }), side, lighting, settings);
            watch.Stop();
            Log.Debug("SampleReader: OnCaptureImageAsync({0}, {1}) [{2} ms]", side, lighting, watch.ElapsedMilliseconds);
        } // end OnCaptureImageAsync

        protected override void OnClose()
        {
            Log.Debug("SampleReader: OnClose ...");
            Stopwatch watch = Stopwatch.StartNew();

            // Stops the worker thread before disposing the sample; 10000 is the wait passed to
            // Stop. OnOpen also calls this method to undo a failed open.
            this.m_Thread.Stop(10000, true);
            if (this.m_Sample != null)
            {
                this.m_Sample.Dispose();
                this.m_Sample = null;
            } // end if
            this.DeviceStatus = CaldaVel.Common.Devices2.DeviceStatus.Closed;
            // Any state is forced back to Idle, so a later OnOpen starts from a known state.
            this.SetReaderState(DocumentReaderState.Any, DocumentReaderState.Idle);
            this.SetLastDeviceError(null);

            watch.Stop();
            Log.Debug("SampleReader: OnClose [{0} ms]", watch.ElapsedMilliseconds);
        } // end OnClose

        protected override bool OnCompareLighting(DocumentLighting lighting1, DocumentLighting lighting2)
        {
            // Lightings count as the same only if Equals says so.
            return lighting1.Equals(lighting2);
        } // end OnCompareLighting

        protected override void OnEndCapture()
        {
            Log.Debug("SampleReader: OnEndCapture ...");
            Stopwatch watch = Stopwatch.StartNew();

            // called after all data has been captured
            this.m_Worker.QueueTask(new Action(() =>
            {
                this.FireCaptureCompletedEvent();
            }));

            watch.Stop();
            Log.Debug("SampleReader: OnEndCapture [{0} ms]", watch.ElapsedMilliseconds);
        } // end OnEndCapture

        protected override void OnEndDocument()
        {
            Log.Debug("SampleReader: OnEndDocument ...");
            Stopwatch watch = Stopwatch.StartNew();

            // If no document was begun, this uses DateTime.MinValue and logs a very large time.
            TimeSpan captureTime = DateTime.Now - this.m_BeginDocumentTime;
            Log.Debug("SampleReader: capture time = {0} ms", captureTime.TotalMilliseconds);
            if (this.m_Sample != null)
            {
                // The sample is disposed at once; capture tasks still queued will then see null
                // and report null data.
                this.m_Sample.Dispose();
                this.m_Sample = null;
            } // end if

            // The removed event is queued rather than fired directly, so it is raised on the
            // worker thread.
            this.m_Worker.QueueTask(new Action(() =>
            {
                this.FireDocumentRemovedEvent();
            }));

            watch.Stop();
            Log.Debug("SampleReader: OnEndDocument [{0} ms]", watch.ElapsedMilliseconds);
        } // end OnEndDocument

        /// <summary>
        /// Invoked when the base implementation wants to enumerate the available devices from this class.
        /// </summary>
        /// <param name="deviceSettings">Device related settings.</param>
        /// <returns>The list of device names, or an empty list if no available devices.</returns>
        protected override string[] OnEnumerateDevices(XmlElement deviceSettings)
        {
            // Only one device name is ever offered.
            return new string[] { "SampleReader" };
        } // end OnEnumerateDevices

        protected override bool OnIsLicensed()
        {
            return true;
        } // end OnIsLicensed

        protected override void OnOpen(string deviceName, XmlElement deviceSettings)
        {
            Log.Debug("SampleReader: OnOpen({0}) ...", deviceName);
            Stopwatch watch = Stopwatch.StartNew();

            try
            {
                // The status and identity are set before the state moves to InsertDetect and the
                // thread starts, so the first poll sees a fully opened reader.
                this.DeviceStatus = CaldaVel.Common.Devices2.DeviceStatus.Open;
                this.SetReaderState(DocumentReaderState.Any, DocumentReaderState.Idle);
                this.SetLastDeviceError(null);
                this.SetDeviceName(deviceName);
                this.SetDeviceModel("SampleReader");
                this.SetDeviceSerialNumber("0");
                // The device version is this assembly's version.
                this.SetDeviceVersion(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
                this.SetReaderState(DocumentReaderState.Idle, DocumentReaderState.InsertDetect);
                this.m_Thread.Start();
            } // end try
            catch
            {
                // clean up on failure
                OnClose();
                throw;
            } // end catch

            watch.Stop();
            Log.Debug("SampleReader: OnOpen [{0} ms]", watch.ElapsedMilliseconds);
        } // end OnOpen

        protected override void OnReaderStateChanged(DocumentReaderState oldState, DocumentReaderState newState)
        {
            // The state goes straight back to InsertDetect, so the next sample handed in can be
            // detected.
            if (newState == DocumentReaderState.RemoveDetect)
            {
                // don't need to remove sample from sample reader, just move state back along to trigger removal
                this.SetReaderState(DocumentReaderState.RemoveDetect, DocumentReaderState.InsertDetect);
            } // end if
        } // end OnReaderStateChanged

        protected override void OnResume()
        {
            Log.Debug("SampleReader: OnResume ...");
            Stopwatch watch = Stopwatch.StartNew();

            // The lock pairs with the locks in the poll handler, so this check-then-set does not
            // race the poll thread.
            lock (this)
            {
                if (this.IsReaderState(DocumentReaderState.Idle))
                {
                    this.SetReaderState(DocumentReaderState.Idle, DocumentReaderState.InsertDetect);
                } // end if
            } // end lock
            // The state is set before polling resumes, so the first poll already sees
            // InsertDetect.
            this.m_DetectPollingWorker.Resume();

            watch.Stop();
            Log.Debug("SampleReader: OnResume [{0} ms]", watch.ElapsedMilliseconds);
        } // end OnResume

        protected override void OnSetDataAccessKey(string key)
        {
            // do nothing, we assume data access always granted in this implementation
        } // end OnSetDataAccessKey

        protected override void OnSuspend()
        {
            Log.Debug("SampleReader: OnSuspend ...");
            Stopwatch watch = Stopwatch.StartNew();

            // Polling stops before the state drops to Idle, so a poll cannot move the reader back
            // into a detect state afterwards.
            this.m_DetectPollingWorker.Suspend();
            lock (this)
            {
                if (this.IsReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect))
                {
                    this.SetReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect, DocumentReaderState.Idle);
                } // end if
            } // end lock

            watch.Stop();
            Log.Debug("SampleReader: OnSuspend [{0} ms]", watch.ElapsedMilliseconds);
        } // end OnSuspend

        protected override void SetAlertIndicator(bool value)
        {
            // sample reader has no alert capabanility: do nothing
        } // end SetAlertIndicator

        protected override void SetAutoDocumentDetect(bool value)
        {
            // sample reader cannot change auto document detect mode: do nothing
        }

        protected override void SetDuplexEnabled(bool duplexEnabled)
        {
            // sample reader is always "duplexified": do nothing
        } // end SetDuplexEnabled

        #endregion Protected Methods

        #region Private Methods

        private void DetectPollingWorker_Poll(object sender, EventArgs e)
        {
            // Only the two detect states are handled; in Idle, Active or any other state a poll
            // does nothing.
            switch (this.ReaderState)
            {
                case DocumentReaderState.InsertDetect:
                    {
                        if (this.m_Sample != null && this.m_Sample != null)
                        {
                            Log.Debug("SampleReader: Document inserted");
                            // The reader leaves InsertDetect before the event fires, so the same
                            // sample is not reported twice by one poll.
                            this.SetReaderState(DocumentReaderState.InsertDetect, DocumentReaderState.Idle);
                            this.FireDocumentInsertedEvent();
                            lock (this)
                            {
                                // Re-checking Idle under the lock skips the move if a listener of
                                // the inserted event has already changed the state, for example by
                                // beginning a document.
                                if (this.AutoDocumentDetect && this.IsReaderState(DocumentReaderState.Idle))
                                {
                                    this.SetReaderState(DocumentReaderState.Idle, DocumentReaderState.RemoveDetect);
                                } // end if
                            } // end lock
                        } // end if
                        break;
                    } // end case
                case DocumentReaderState.RemoveDetect:
                    {
                        Log.Debug("SampleReader: Document removed");
                        // Removal needs no condition: the reader goes to Idle, raises the removed
                        // event, and with auto-detect on returns to InsertDetect.
                        this.SetReaderState(DocumentReaderState.RemoveDetect, DocumentReaderState.Idle);
                        this.FireDocumentRemovedEvent();
                        lock (this)
                        {
                            if (this.AutoDocumentDetect && this.IsReaderState(DocumentReaderState.Idle))
                            {
                                this.SetReaderState(DocumentReaderState.Idle, DocumentReaderState.InsertDetect);
                            } // end if
                        } // end lock
                        break;
                    } // end case
            } // end switch
        } // end DetectPollingWorker_Poll

        #endregion Private Methods
    } // end SampleReader
} // end CaldaVel.MiteTia.Devices2
