using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;

using CaldaVel.Common;
using CaldaVel.Common.Threading;
using CaldaVel.Common.Imaging;
using System.Drawing;
using CaldaVel.MiteTia.Common;
using Calrefen.FullPage;

namespace CaldaVel.MiteTia.Devices2
{
    [Obfuscation(Exclude=true)]
    public class CalrefenReader : DocumentReaderImpl
    {
        /// <summary>
        /// Holds the last value passed to SetAlertIndicator and is returned unchanged by
        /// GetAlertIndicator; OnOpen clears it.
        /// </summary>
        private bool m_AlertIndicator = false;
        /// <summary>
        /// Set back to true on every OnOpen. Changing it through SetAutoDocumentDetect also moves
        /// the reader state, and the insert and remove handlers read it to decide whether to re-arm
        /// detection.
        /// </summary>
        private volatile bool m_AutoDocumentDetect = true;
        /// <summary>
        /// Static, so it is shared by every reader instance. RunExtAlertCtrlCallback sets it from
        /// an IntAuthIndicators command, and while it is true the AuthResult setter returns before
        /// storing the value or driving any LED or buzzer.
        /// </summary>
        static private bool m_DisableInternalAuthInidicators = false;

        /// <summary>
        /// Every EPass framework call (initialize, reader list, GetPassport, finalize) is queued on
        /// this worker, so chip work runs one task at a time on this thread.
        /// </summary>
        private AssignableWorkerThread m_ChipThread = new AssignableWorkerThread() { Name = "Calrefen Contactless Chip Thread" };
        private DelegateWorker m_ChipWorker = new DelegateWorker() { Name = "Calrefen Contactless Chip Worker" };
        /// <summary>
        /// Tasks queued on the chip worker during the current capture. FireCaptureCompleted waits
        /// on their Signal handles and then empties the list; code that adds to it locks the list
        /// first.
        /// </summary>
        private readonly IList<IDelegateTask> m_ChipTasks = new List<IDelegateTask>();

        /// <summary>
        /// FireCaptureCompleted runs here rather than on the device, chip or event worker, because
        /// it blocks while waiting for tasks queued on those workers.
        /// </summary>
        private AssignableWorkerThread m_CompleteThread = new AssignableWorkerThread() { Name = "Calrefen Capture Complete Thread" };
        private DelegateWorker m_CompleteWorker = new DelegateWorker() { Name = "Calrefen Capture Complete Worker" };
        /// <summary>
        /// Set by OnEndCapture to the queued FireCaptureCompleted task; OnEndDocument waits on its
        /// signal and then sets it back to null.
        /// </summary>
        private IDelegateTask m_CompleteTask;

        /// <summary>
        /// Created in OnOpen only when UseDeviceCropping is false. While it is null, images go out
        /// uncropped, no background image is captured on removal and no location image is raised.
        /// </summary>
        private CropRotateDeskew m_CropRotateDeskew;
        /// <summary>
        /// Written by OnSetDataAccessKey and read by OpenChip as the authentication secret;
        /// OpenChip sets it to null after each successful authentication and when no chip is found.
        /// </summary>
        private string m_DataAccessKey = null;
        /// <summary>
        /// Reset at the start of each capture and set by OnSetDataAccessKey; OpenChip waits up to
        /// 25 seconds on it after asking for a key.
        /// </summary>
        private ManualResetEvent m_DataAccessKeyEvent = new ManualResetEvent(false);
        /// <summary>
        /// Reset in OnBeginCapture and set by OpenChip once the authentication and read attempts
        /// for a chip are finished.
        /// </summary>
        private ManualResetEvent m_DataGroupsCollectedEvent = new ManualResetEvent(false);
        /// <summary>
        /// Set by OnReaderStateChanged: true in InsertDetect or RemoveDetect, false in Idle or
        /// Active. Both document detection handlers ignore library events while it is false.
        /// </summary>
        private volatile bool m_DetectEnabled;

        /// <summary>
        /// Colour used to switch LEDs off, both on close and for any alert command whose constant
        /// is Off.
        /// </summary>
        static private LedColor offColor = LedColor.Off;
        /// <summary>
        /// Resting colour of the external LED: OnOpen sets it, and SetHWExtDeviceLed falls back to
        /// it after each timed on-period.
        /// </summary>
        static private LedColor onDefualtColor = LedColor.Blue;

        /// <summary>
        /// Hosts both the device worker and the polling worker, so the presence poll shares this
        /// thread with the queued FullPage calls.
        /// </summary>
        private AssignableWorkerThread m_DeviceThread = new AssignableWorkerThread() { Name = "Calrefen Device Thread" };
        private DelegateWorker m_DeviceWorker = new DelegateWorker() { Name = "Calrefen Device Worker" };
        /// <summary>
        /// Besides scan and image tasks, this list also collects the LED and buzzer tasks queued by
        /// SetDeviceLED, SetBuzzer and SetExtDeviceLed, so capture completion waits for those as
        /// well.
        /// </summary>
        private readonly IList<IDelegateTask> m_DeviceTasks = new List<IDelegateTask>();

        /// <summary>
        /// Only stored and reported back; GetDuplexSupported always answers false.
        /// </summary>
        private bool m_DuplexEnabled;

        /// <summary>
        /// Raises ImageCaptured events and chip DataCaptured events, so consumers' handlers run off
        /// the device and chip threads.
        /// </summary>
        private AssignableWorkerThread m_EventThread = new AssignableWorkerThread() { Name = "Calrefen Event Thread" };
        private DelegateWorker m_EventWorker = new DelegateWorker() { Name = "Calrefen Event Worker" };
        private readonly IList<IDelegateTask> m_EventTasks = new List<IDelegateTask>();


        /// <summary>
        /// Set whenever an MRZ or barcode DataCaptured event goes out during the current capture.
        /// FireCaptureCompleted uses them to send a null result for an item that was enabled but
        /// never produced, then clears both.
        /// </summary>
        private bool m_MrzDataCaptured = false;
        private bool m_BarcodeDataCaptured = false;

        /// <summary>
        /// Filled by GetSupportedDataTypes from the device properties and cleared in OnOpen;
        /// ReadBarcode reads the device-side barcode only when deviceBarcodeSupported is set and
        /// polls the PC-side decoder only when deviceBarcodePCSupported is set.
        /// </summary>
        private bool deviceBarcodePCSupported = false;
        private bool deviceBarcodeSupported = false;

        /// <summary>
        /// Set by OpenChip when an authentication succeeds (EU after BAP, ICAO after PACE or the
        /// first BAC attempt). ReadChip uses it to pick file types, and every ChipData carries it.
        /// </summary>
        private ChipEncodingStandard _ContactlessChipEncStandard = ChipEncodingStandard.Undefined;


        /// <summary>
        /// Its Poll event drives PollingWorker_Poll, which closes the reader once the device is no
        /// longer plugged in.
        /// </summary>
        private PollingWorker m_PollingWorker = new DynamicPollingWorker() { Name = "Calrefen Polling Worker" };
        private CalrefenReaderSettings m_Settings = new CalrefenReaderSettings();

        /// <summary>
        /// Chip files read by ReadChip for the current document, keyed by group; a group whose read
        /// failed is stored with a null value. Entries are added with Add, which throws on a key
        /// already present, so the map is cleared in OnBeginDocument and OnEndDocument.
        /// </summary>
        private readonly IDictionary<ChipDataGroup, byte[]> m_ChipData = new Dictionary<ChipDataGroup, byte[]>();
        /// <summary>
        /// Name of the chip reader chosen in OpenImpl and cleared in CloseImpl. An empty or
        /// whitespace value makes IsContactlessChipSupported return false, which turns off all chip
        /// work.
        /// </summary>
        private string m_EPassReader = null;
        /// <summary>
        /// Per-protocol chip results for the current capture. They start as Undefined, OpenChip
        /// sets the ones it tries, and CaptureDataAsyncImpl copies them onto the matching ChipData.
        /// </summary>
        private ChipResult _basicAccessResult = ChipResult.Undefined;
        private ChipResult _supplementalAccessResult = ChipResult.Undefined;
        private ChipResult _chipAuthenticationResult = ChipResult.Undefined;
        private ChipResult _activeAuthenticationResult = ChipResult.Undefined;
        private ChipResult _passiveAuthenticationResult = ChipResult.Undefined;

        /// <summary>
        /// Called at capture start, on cancel and at the end of FireCaptureCompleted, so results
        /// and encoding standard never carry over from one capture to the next.
        /// </summary>
        private void ResetAutheticationResults()
        {
            _basicAccessResult = ChipResult.Undefined;
            _supplementalAccessResult = ChipResult.Undefined;
            _chipAuthenticationResult = ChipResult.Undefined;
            _activeAuthenticationResult = ChipResult.Undefined;
            _passiveAuthenticationResult = ChipResult.Undefined;
            _ContactlessChipEncStandard = ChipEncodingStandard.Undefined;
        }

        /// <summary>
        /// Only wires the workers to their threads and sets the sensor description; no thread is
        /// started and no device is touched until OnOpen.
        /// </summary>
        public CalrefenReader()
        {
            m_PollingWorker.Poll += new EventHandler(PollingWorker_Poll);
            // 5 seconds becomes 5000 ms, so device presence is checked every five seconds.
            m_PollingWorker.PollingInterval = (int)TimeSpan.FromSeconds(5).TotalMilliseconds;

            m_ChipThread.Add(m_ChipWorker);
            m_CompleteThread.Add(m_CompleteWorker);
            m_DeviceThread.Add(m_DeviceWorker);
            m_DeviceThread.Add(m_PollingWorker);
            m_EventThread.Add(m_EventWorker);

            // Reports a digital sensor with measured resolution to the base reader.
            base.SensorType = CaldaVel.Common.Devices2.SensorType.Digital;
            base.MeasuredResolution = true;

        }

        protected override bool GetAlertIndicator()
        {
            return m_AlertIndicator;
        }

        protected override bool GetAutoDocumentDetect()
        {
            return m_AutoDocumentDetect;
        }

        /// <summary>
        /// This scanner never asks for calibration.
        /// </summary>
        protected override bool GetCalibrationRequired()
        {
            return false;
        }

        protected override bool GetDuplexEnabled()
        {
            return m_DuplexEnabled;
        }

        /// <summary>
        /// Only acts on whitelisted models with duplex enabled; because GetDuplexSupported always
        /// returns false, the second check reduces to DuplexEnabled. The LED request goes through
        /// SetDeviceLED with flash set, so it is queued on the device worker.
        /// </summary>
        public override void FlipDocumentRequested()
        {
            if (isOmniaBlockDeviceType && (this.DuplexEnabled && !this.DuplexSupported))
            {
                this.SetDeviceLED(LedColor.Yellow, 200, 200, 0, true);

            }
        }

        /// <summary>
        /// The scanner is always treated as single-sided, so the user is prompted to flip the
        /// document instead.
        /// </summary>
        protected override bool GetDuplexSupported()
        {
            return false;
        }

        /// <summary>
        /// Image is always supported. Barcode is added when ReadBarcode is on and either barcode
        /// property equals 1; for example, if only HasDeviceBarcodeReader is 1 the result is
        /// Image|Barcode and only deviceBarcodeSupported is set. A property call that throws is
        /// logged, and the MRZ and chip checks still run.
        /// </summary>
        protected override ReaderDataType GetSupportedDataTypes()
        {
            ReaderDataType supportedDataTypes = ReaderDataType.Image;
            try
            {
                if (m_Settings.ReadBarcode)
                {
                    if ((Calrefen.FullPage.Api.GetPropertyInt(Calrefen.FullPage.PropertyKey.HasPcBarcodeReader)) == 1)
                    {
                        supportedDataTypes = supportedDataTypes | ReaderDataType.Barcode;
                        deviceBarcodePCSupported = true;
                    }
                    if ((Calrefen.FullPage.Api.GetPropertyInt(Calrefen.FullPage.PropertyKey.HasDeviceBarcodeReader)) == 1)
                    {
                        supportedDataTypes = supportedDataTypes | ReaderDataType.Barcode;
                        deviceBarcodeSupported = true;
                    }


                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "CalrefenReader: Error calling library function GetPropertyInt");
            }

            // The chip check is queued on the chip worker and its result is read back here, so
            // m_EPassReader is read on the same thread where OpenImpl and CloseImpl write it; the
            // chip task list stays locked meanwhile.
            lock (m_ChipTasks)
            {
                bool contactlessChipSupported = (bool)(m_ChipWorker.QueueTaskAndWait(() => this.IsContactlessChipSupported()).Result);
                // MRZ support depends only on the setting; the MRZ text is read from the images by
                // ReadMrz.
                if (m_Settings.ReadMrz)
                {
                    supportedDataTypes |= ReaderDataType.MRZ;
                }
                if (contactlessChipSupported)
                {
                    supportedDataTypes |= ReaderDataType.ContactlessCard;
                }
            }
            return supportedDataTypes;
        }
        /// <summary>
        /// Fires the event.
        /// </summary>
        protected override void FireDocumentMayBeRemovedEvent()
        {
            if (isOmniaBlockDeviceType)
            {
                this.SetBuzzer(100, 100, 2);
            }
            base.FireDocumentMayBeRemovedEvent();
        }

        /// <summary>
        /// Resets all per-capture state, then queues the chip open on the chip worker and the scan
        /// on the device worker, recording both for FireCaptureCompleted. It returns without
        /// waiting for either task.
        /// </summary>
        protected override void OnBeginCapture()
        {
            Log.Debug("CalrefenReader: Entering OnBeginCapture");
            Stopwatch sw = Stopwatch.StartNew();
            // Queued on the device worker ahead of the scan task below, switching the status LED
            // off at the start of the capture.
            SetDeviceLED(LedColor.Off, 3000, 0, 1, false, true);

            // Both events are reset before OpenChip is queued, so a key or signal left over from
            // an earlier capture cannot end the new wait early.
            m_DataAccessKeyEvent.Reset();
            m_DataGroupsCollectedEvent.Reset();
            m_MrzDataCaptured = false;
            m_BarcodeDataCaptured = false;
            m_BarcodeDataCaptured = false;
            this.ResetAutheticationResults();

            // The chip is opened only when chip reading is enabled and OpenImpl found a chip
            // reader.
            if (IsContactlessChipSupported())
            {
                lock (m_ChipTasks)
                {
                    m_ChipTasks.Add(m_ChipWorker.QueueTaskWithCallback(() => OpenChip(), null, CheckTaskError, "CalrefenReader.OpenChip"));
                }
            }

            lock (m_DeviceTasks)
            {
                m_DeviceTasks.Add(m_DeviceWorker.QueueTaskWithCallback(() => { this.BeginCaptureImpl(); }, null, CheckTaskError, "CalrefenReader.BeginCaptureImpl"));
            }
            sw.Stop();
            Log.Debug("CalrefenReader: Exiting OnBeginCapture, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// On whitelisted models a single beep and a yellow external LED mark the start of the
        /// document. The state then moves to Active, which makes OnReaderStateChanged turn
        /// detection off, so insert and remove events are ignored until the document ends.
        /// </summary>
        protected override void OnBeginDocument()
        {
            Log.Debug("CalrefenReader: Entering OnBeginDocument");
            Stopwatch sw = Stopwatch.StartNew();
            if (isOmniaBlockDeviceType)
            {
                this.SetBuzzer(100, 100, 1);
                this.SetExtDeviceLed(Calrefen.FullPage.LedColor.Yellow, 0);
            }


            // Chip data from the previous document is dropped here, since ReadChip adds entries
            // with Add.
            m_ChipData.Clear();
            SetReaderState(DocumentReaderState.Idle | DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect, DocumentReaderState.Active);

            BeginDocumentImpl();
            sw.Stop();
            Log.Debug("CalrefenReader: Exiting OnBeginDocument, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Drops all queued work on the three task workers and empties their tracking lists, so a
        /// later FireCaptureCompleted does not wait on discarded tasks.
        /// </summary>
        protected override void OnCancelDocument()
        {
            Log.Debug("CalrefenReader: Entering OnCancelDocument");
            Stopwatch sw = Stopwatch.StartNew();
            m_ChipWorker.Clear();
            m_DeviceWorker.Clear();
            m_EventWorker.Clear();

            m_EventTasks.Clear();

            m_ChipTasks.Clear();
            m_DeviceTasks.Clear();
            // A null key, if it reaches OnSetDataAccessKey, signals the event OpenChip may be
            // waiting on, and OpenChip then skips authentication because the key is empty.
            SetDataAccessKey(null);

            lock (m_DeviceTasks)
            {
                // The scan reset is queued after the lists were cleared, so it becomes the only
                // device task tracked.
                m_DeviceTasks.Add(m_DeviceWorker.QueueTask(() => Calrefen.FullPage.Api.ResetScan()));
            }

            this.ResetAutheticationResults();

            sw.Stop();
            Log.Debug("CalrefenReader: Exiting OnCancelDocument, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        protected override object OnCaptureData(ReaderDataType dataType, string dataIdentifier)
        {
            // Callers have to use the asynchronous capture methods; the results come back as
            // events.
            throw new NotSupportedException("CalrefenReader captures data asynchronously only");
        }

        protected override FastBitmap OnCaptureImage(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings)
        {
            throw new NotSupportedException("CalrefenReader captures images asynchronously only");
        }

        /// <summary>
        /// Chip requests are routed through the device worker to CaptureDataAsyncImpl. MRZ and
        /// barcode results come out of image capture, so they are answered here with null only when
        /// the matching setting is off; when it is on, the result comes from ReadMrz or
        /// ReadBarcode, or from the null fallback in FireCaptureCompleted. Any other type gets a
        /// null result right away.
        /// </summary>
        protected override void OnCaptureDataAsync(ReaderDataType dataType, string dataIdentifier)
        {
            Log.Debug("CalrefenReader: Entering OnCaptureDataAsync, dataType = {0}, dataIdentifier = {1}", dataType, dataIdentifier);
            Stopwatch sw = Stopwatch.StartNew();

            if (dataType == ReaderDataType.ContactlessCard)
            {
                lock (m_DeviceTasks)
                {
                    // The lambda parameters are filled from the object array in the same order,
                    // and CheckTaskError records any exception from the task.
                    m_DeviceTasks.Add(m_DeviceWorker.QueueTaskWithCallback((ReaderDataType _dataType, string _dataIdentifier) => CaptureDataAsyncImpl(_dataType, _dataIdentifier),
                        new object[] { dataType, dataIdentifier }, CheckTaskError, "CalrefenReader.CaptureDataAsyncImpl"));
                }
            }
            else if (dataType == ReaderDataType.MRZ)
            {
                if (!m_Settings.ReadMrz)
                {
                    FireDataCapturedEvent(new DataCapturedEventArgs(this, dataType, dataIdentifier, null, DeviceName));
                }
            }
            else if (dataType == ReaderDataType.Barcode)
            {
                if (!m_Settings.ReadBarcode)
                {
                    FireDataCapturedEvent(new DataCapturedEventArgs(this, dataType, dataIdentifier, null, DeviceName));
                }
            }
            else
            {
                Log.Debug("CalrefenReader: unsupported data capture requested, dataType = {0}, dataIdentifier = {1}", dataType, dataIdentifier);
                FireDataCapturedEvent(new DataCapturedEventArgs(this, dataType, dataIdentifier, null, DeviceName));
            }
            sw.Stop();
            Log.Debug("CalrefenReader: Exiting OnCaptureDataAsync, dataType = {0}, dataIdentifier = {1}, elapsed = {2} ms", dataType, dataIdentifier, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Queued on the device worker behind the scan from OnBeginCapture, so the image is fetched
        /// from the finished scan.
        /// </summary>
        protected override void OnCaptureImageAsync(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings)
        {
            Log.Debug("CalrefenReader: Entering OnCaptureImageAsync, side = {0}, lighting = {1}", side, lighting);
            Stopwatch sw = Stopwatch.StartNew();

            lock (m_DeviceTasks)
            {
                m_DeviceTasks.Add(m_DeviceWorker.QueueTaskWithCallback((DocumentSide _side, DocumentLighting _lighting, DocumentCaptureSettings _settings) => CaptureImageAsyncImpl(_side, _lighting, _settings),
                    new object[] { side, lighting, settings }, CheckTaskError, "CalrefenReader.CaptureImageAsyncImpl"));
            }

            sw.Stop();
            Log.Debug("CalrefenReader: Exiting OnCaptureImageAsync, side = {0}, lighting = {1}, elapsed = {2} ms", side, lighting, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Guarded by m_DeviceClosing so a second call during closing returns at once; OnOpen's
        /// failure path and the polling close can both get here.
        /// </summary>
        protected override void OnClose()
        {
            if (m_DeviceClosing)
            {
                Log.Debug("CalrefenReader: Avoiding duplicate OnClose access");
                return;
            }
            m_DeviceClosing = true;

            Log.Debug("CalrefenReader: Entering OnClose");
            Stopwatch sw = Stopwatch.StartNew();
            // The reader state is only reset while the device is open.
            if (DeviceStatus == CaldaVel.Common.Devices2.DeviceStatus.Open)
            {
                SetReaderState(DocumentReaderState.Any, DocumentReaderState.Idle);
            }
            _extAlertControl = null;
            Calrefen.FullPage.Api.OnDocumentPresent -= new EventHandler<EventArgs>(DocumentDetection_DocumentInserted);
            Calrefen.FullPage.Api.OnDocumentRemove -= new EventHandler<EventArgs>(DocumentDetection_DocumentRemoved);

            // CloseImpl queues work on the chip and device workers and waits for it, so it has to
            // run before the threads are stopped below.
            CloseImpl();

            if (m_CropRotateDeskew != null)
            {
                m_CropRotateDeskew.Dispose();
                m_CropRotateDeskew = null;
            }

            // Each worker is cleared before its thread is stopped, with 10 seconds allowed per
            // stop.
            m_ChipWorker.Clear();
            m_ChipThread.Stop(10000, true);
            m_CompleteWorker.Clear();
            m_CompleteThread.Stop(10000, true);
            m_DeviceWorker.Clear();
            m_DeviceThread.Stop(10000, true);
            m_EventWorker.Clear();
            m_EventThread.Stop(10000, true);

            DeviceStatus = CaldaVel.Common.Devices2.DeviceStatus.Closed;

            // The shared open count only goes down if this instance added to it in OnOpen, so a
            // failed open leaves the count as it was.
            if (m_DeviceCounted)
            {
                m_openDevices--;
                m_DeviceCounted = false;
            }
            m_DeviceClosing = false;
            sw.Stop();
            Log.Debug("CalrefenReader: Exiting OnClose, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        protected override bool OnCompareLighting(DocumentLighting lighting1, DocumentLighting lighting2)
        {
            // Two lightings count as the same only if Equals reports them equal.
            return (lighting1.Equals(lighting2));
        }

        /// <summary>
        /// The chip close is queued behind any chip work already queued, and the completion runs on
        /// the capture-complete worker. Any exception from FireCaptureCompleted is logged as a
        /// warning and does not reach the caller.
        /// </summary>
        protected override void OnEndCapture()
        {
            Log.Debug("CalrefenReader: Entering OnEndCapture");
            Stopwatch sw = Stopwatch.StartNew();
            if (IsContactlessChipSupported())
            {
                lock (m_ChipTasks)
                {
                    m_ChipTasks.Add(m_ChipWorker.QueueTaskWithCallback(() => CloseChip(), null, CheckTaskError, "CalrefenReader.CloseChip"));
                }
            }

            m_CompleteTask = m_CompleteWorker.QueueTask(() =>
            {
                try
                {
                    FireCaptureCompleted();
                }
                catch (Exception ex)
                {
                    Log.Warning(ex, "CalrefenReader: Error firing capture completed");
                }
            });

            sw.Stop();
            Log.Debug("CalrefenReader: Exiting OnEndCapture, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Waits up to 20 seconds for the queued completion task. Chip data and the task reference
        /// are cleared even after a timeout, but only when a capture was ended.
        /// </summary>
        protected override void OnEndDocument()
        {
            Log.Debug("CalrefenReader: Entering OnEndDocument");
            Stopwatch sw = Stopwatch.StartNew();
            if (m_CompleteTask != null)
            {
                if (!m_CompleteTask.Signal.WaitOne(TimeSpan.FromSeconds(20)))
                {
                    Log.Warning("CalrefenReader: Timeout exceeded waiting for queued capture complete task");
                }

                m_ChipData.Clear();
                m_CompleteTask = null;
            }
            sw.Stop();
            Log.Debug("CalrefenReader: Exiting OnEndDocument, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// While any instance of this reader is open (the static count is above zero) this returns
        /// null instead of a list.
        /// </summary>
        protected override string[] OnEnumerateDevices(XmlElement deviceSettings)
        {
            if (m_openDevices > 0)
            {
                return (null);
            }

            string[] devices = new string[0];
            try
            {
                // A plugged device is reported under one fixed name; an exception from the plug
                // check is logged and yields an empty list.
                devices = (Calrefen.FullPage.Api.IsDevicePlugged() ? new string[] { "Calrefen/Penta/1" } : new string[0]);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "CalrefenReader: Error calling to IsDevicePlugged");
            }

            return (devices);
        }

        protected override bool OnIsLicensed()
        {
            // Opening depends on this software license feature.
            bool licensed = SoftwareLicense.GetIsFeatureOptionEnabled("Device_Calrefen_PentaScanner");
            Log.Debug("CalrefenReader: OnIsLicensed, value = {0}", licensed);
            return licensed;
        }

        /// <summary>
        /// Settings come from the inline XML element, and then from the file named by its href
        /// attribute if there is one, so values in the file are applied last. Any load error is
        /// wrapped in a CaldaVelException before any thread starts.
        /// </summary>
        protected override void OnOpen(string deviceName, XmlElement deviceSettings)
        {
            Log.Debug("CalrefenReader: Entering OnOpen, deviceName = {0}", deviceName);
            Stopwatch sw = Stopwatch.StartNew();
            try
            {
                ConfigurationNode settings = new ConfigurationNode(deviceSettings);
                m_Settings.LoadConfigData(settings);
                string sHref = settings.GetString("@href", String.Empty);
                if (!String.IsNullOrEmpty(sHref))
                {
                    Log.Debug("CalrefenReader: Loading reader configuration, filename = {0}", AbsolutePath.GetAbsolutePath(sHref));
                    Configuration cfg = Configuration.LoadFile(sHref);
                    m_Settings.LoadConfigData(cfg.RootNode);
                }
            }
            catch (Exception exc)
            {
                throw new CaldaVel.Common.CaldaVelException(exc, "CalrefenReader:  Error loading reader configuration file");
            }
            // Software crop, rotate and deskew is only set up when device cropping is off.
            if (!m_Settings.UseDeviceCropping)
            {
                m_CropRotateDeskew = new CropRotateDeskew(m_Settings.OtsuFactor, m_Settings.CropMargin, m_Settings.BackgroundThreshold);
            }
            try
            {
                // The threads must be running first, because OpenImpl and later setup calls wait
                // on the device and chip workers.
                m_ChipThread.Start();
                m_CompleteThread.Start();
                m_DeviceThread.Start();
                m_EventThread.Start();

                // Status stays Closed until OpenImpl succeeds, so a poll during startup does not
                // act on a half-open device.
                DeviceStatus = CaldaVel.Common.Devices2.DeviceStatus.Closed;
                SetReaderState(DocumentReaderState.Any, DocumentReaderState.Idle);
                SetLastDeviceError(null);
                m_AlertIndicator = false;
                m_AutoDocumentDetect = true;
                deviceBarcodePCSupported = false;
                deviceBarcodeSupported = false;

                // OpenImpl runs on the device worker; its exception is stored on the task and
                // rethrown here, so the catch below closes the reader.
                IDelegateTask openTask = m_DeviceWorker.QueueTaskAndWait(() => OpenImpl());
                if (openTask.Error != null)
                {
                    throw openTask.Error;
                }
                string deviceModel = "Calrefen";
                SetDeviceName(deviceName);
                SetDeviceModel(deviceModel);
                string deviceSerialNumber = GetDeviceSerialNuber();
                SetDeviceSerialNumber(deviceSerialNumber);
                DeviceStatus = CaldaVel.Common.Devices2.DeviceStatus.Open;
                // Counted once per successful open; OnClose decrements only if m_DeviceCounted is
                // set.
                m_openDevices++;
                m_DeviceCounted = true;

                // Moving from Idle to InsertDetect enables detection through OnReaderStateChanged.
                // The library event handlers are attached right after.
                if (AutoDocumentDetect)
                {
                    SetReaderState(DocumentReaderState.Idle, DocumentReaderState.InsertDetect);
                }
                Calrefen.FullPage.Api.OnDocumentPresent += new EventHandler<EventArgs>(DocumentDetection_DocumentInserted);
                Calrefen.FullPage.Api.OnDocumentRemove += new EventHandler<EventArgs>(DocumentDetection_DocumentRemoved);

                // Must run before the external LED and alert control setup below, because both
                // depend on the flag it sets.
                CheckForOmniaBlockDeviceType();

                try
                {
                    this.SetExtDeviceLed(onDefualtColor, 0, true);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "CalrefenReader.OnOpen, SetExtDeviceLED");
                }
                // The alert control is only created for whitelisted models and is handed the
                // static RunExtAlertCtrlCallback.
                CalrefenExtCtrlDelegate delegateRunExtAlertCtrlCallback = new CalrefenExtCtrlDelegate(RunExtAlertCtrlCallback);
                if (isOmniaBlockDeviceType)
                {
                    _extAlertControl = new CalrefenExtAlertCtrl(ref delegateRunExtAlertCtrlCallback);
                }

                // Applies the scan light settings on the device worker and waits for them.
                this.SetSetttings();

            }
            catch (Exception)
            {
                // Any failure after the threads started closes the reader through OnClose and then
                // rethrows the original exception.
                OnClose();
                throw;
            }
            finally
            {
                sw.Stop();
                Log.Debug("CalrefenReader: Exiting OnOpen, deviceName = {0}, elapsed = {1} ms", deviceName, sw.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Detection follows the state: InsertDetect or RemoveDetect turns it on, Idle or Active
        /// turns it off, and any other state leaves it unchanged.
        /// </summary>
        protected override void OnReaderStateChanged(DocumentReaderState oldState, DocumentReaderState newState)
        {
            Log.Debug("CalrefenReader: Entering OnReaderStateChanged, oldState = {0}, newState = {1}", oldState, newState);
            Stopwatch sw = Stopwatch.StartNew();

            if (IsReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect))
            {
                m_DetectEnabled = true;
            }
            else if (IsReaderState(DocumentReaderState.Idle | DocumentReaderState.Active))
            {
                m_DetectEnabled = false;
            }
            sw.Stop();
            Log.Debug("CalrefenReader: Exiting OnReaderStateChanged, oldState = {0}, newState = {1}, elapsed = {2}", oldState, newState, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// With auto-detect on and the reader idle, detection is re-armed for removal if a document
        /// is already in, or for insertion otherwise. Polling resumes after the state change.
        /// </summary>
        protected override void OnResume()
        {
            Log.Debug("CalrefenReader: Entering OnResume");
            Stopwatch sw = Stopwatch.StartNew();
            lock (this)
            {
                if (AutoDocumentDetect && IsReaderState(DocumentReaderState.Idle))
                {
                    SetReaderState(DocumentReaderState.Idle, (DocumentInReader) ? DocumentReaderState.RemoveDetect : DocumentReaderState.InsertDetect);
                }
            }
            m_PollingWorker.Resume();
            sw.Stop();
            Log.Debug("CalrefenReader: Exiting OnResume, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// The key itself is never written to the log. The event is set in a finally block, so
        /// OpenChip's wait is released whatever the key is.
        /// </summary>
        protected override void OnSetDataAccessKey(string key)
        {
            Log.Debug("CalrefenReader: OnSetDataAccessKey, key = {0}", "<key>");

            try 
            {
                this.m_DataAccessKey = key;
            }
            finally 
            {
                m_DataAccessKeyEvent.Set(); 
            }
        }

        /// <summary>
        /// Polling stops first; then a detecting reader drops to Idle, which turns detection off so
        /// insert and remove events are ignored while suspended.
        /// </summary>
        protected override void OnSuspend()
        {
            Log.Debug("CalrefenReader: Entering OnSuspend");
            Stopwatch sw = Stopwatch.StartNew();
            m_PollingWorker.Suspend();

            lock (this)
            {
                if (IsReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect))
                {
                    SetReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect, DocumentReaderState.Idle);
                }
            }
            sw.Stop();
            Log.Debug("CalrefenReader: Exiting OnSuspend, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Non-whitelisted models show the alert on the status LED (red for on, off otherwise)
        /// through the device worker; whitelisted models signal through AuthResult instead.
        /// </summary>
        protected override void SetAlertIndicator(bool value)
        {
            Log.Debug("CalrefenReader: Entering SetAlertIndicator, value = {0}", value);
            Stopwatch sw = Stopwatch.StartNew();
            m_AlertIndicator = value;
            try
            {
                if (!isOmniaBlockDeviceType)
                {
                    SetDeviceLED(m_AlertIndicator ? LedColor.Red : LedColor.Off, 3000, 0, 1, false, true);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "CalrefenReader.SetAlertIndicator, SetDeviceLED");
            }

            sw.Stop();
            Log.Debug("CalrefenReader: Exiting SetAlertIndicator, value = {0}, elapsed = {1} ms", value, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Set by CheckForOmniaBlockDeviceType during OnOpen and cleared at the end of CloseImpl;
        /// it gates every buzzer and external LED call.
        /// </summary>
        private bool isOmniaBlockDeviceType;
        /// <summary>
        /// Re-entry guard for OnClose, set for the length of one close.
        /// </summary>
        private bool m_DeviceClosing = false;
        /// <summary>
        /// True while this instance is included in m_openDevices.
        /// </summary>
        private bool m_DeviceCounted;
        /// <summary>
        /// Created only for whitelisted models and released in OnClose.
        /// </summary>
        private CalrefenExtAlertCtrl _extAlertControl;
        /// <summary>
        /// Only whitelisted models with internal indicators enabled act on this, and only they
        /// store the value. Failed or NotApplicable gives red with three beeps of 200/200 ms (1200
        /// ms in total); NotChecked or PartiallyValidated gives orange with no beep; Validated or
        /// AboveThreshold gives green with one 300/300 ms beep (600 ms). Any other value leaves the
        /// LED at offColor.
        /// </summary>
        public override SDK.TransactionDocument.AuthenticationResult AuthResult
        {
            set
            {
                if (!isOmniaBlockDeviceType || m_DisableInternalAuthInidicators)
                {
                    return;
                }

                m_AuthResult = value;

                LedColor ledColor = offColor;
                int buzzerInterval = 0;
                int buzzerRepeatCount = 0;
                switch (m_AuthResult)
                {
                    case SDK.TransactionDocument.AuthenticationResult.AuthResultNotApplicable:
                    case SDK.TransactionDocument.AuthenticationResult.AuthResultFailed:
                        ledColor = LedColor.Red;
                        buzzerInterval = 200;
                        buzzerRepeatCount = 3;
                        break;
                    case SDK.TransactionDocument.AuthenticationResult.AuthResultNotChecked:
                    case SDK.TransactionDocument.AuthenticationResult.AuthResultPartiallyValidated:
                        ledColor = LedColor.Orange;
                        break;
                    case SDK.TransactionDocument.AuthenticationResult.AuthResultValidated:
                    case SDK.TransactionDocument.AuthenticationResult.AuthResultAboveThreshold:
                        ledColor = LedColor.Green;
                        buzzerInterval = 300;
                        buzzerRepeatCount = 1;
                        break;
                }

                try
                {
                    if (buzzerInterval > 0)
                    {
                        SetBuzzer(buzzerInterval, buzzerInterval, buzzerRepeatCount);
                    }
                    // The external LED shows the result colour for 3000 ms and then returns to the
                    // default colour, all in a device-worker task.
                    this.SetExtDeviceLed(ledColor, 3000);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "CalrefenReader.AuthenticationResult, SetExtDeviceLED, SetBuzzer");
                }
            }
        }

        /// <summary>
        /// Only a real change has an effect. Turning it on arms RemoveDetect or InsertDetect from
        /// Idle depending on whether a document is present; turning it off takes a detecting reader
        /// back to Idle.
        /// </summary>
        protected override void SetAutoDocumentDetect(bool value)
        {
            Log.Debug("CalrefenReader: Entering SetAutoDocumentDetect, value = {0}", value);
            Stopwatch sw = Stopwatch.StartNew();
            if (m_AutoDocumentDetect != value)
            {
                m_AutoDocumentDetect = value;
                if (value)
                {
                    if (IsReaderState(DocumentReaderState.Idle))
                    {
                        SetReaderState(DocumentReaderState.Idle, (DocumentInReader) ? DocumentReaderState.RemoveDetect : DocumentReaderState.InsertDetect);
                    }
                }
                else
                {
                    if (IsReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect))
                    {
                        SetReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect, DocumentReaderState.Idle);
                    }
                }
            }
            sw.Stop();
            Log.Debug("CalrefenReader: Exiting SetAutoDocumentDetect, value = {0}, elapsed = {1} ms", value, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Only stored; there is no hardware duplex to set up.
        /// </summary>
        protected override void SetDuplexEnabled(bool value)
        {
            Log.Debug("CalrefenReader: SetDuplexEnabled, value = {0}", value);
            m_DuplexEnabled = value;
        }

        /// <summary>
        /// Runs from the FullPage document-present event. DocumentInReader is updated first,
        /// whatever the detection state; the motion estimate is only logged.
        /// </summary>
        private void DocumentDetection_DocumentInserted(object sender, EventArgs e)
        {
            Log.Debug("CalrefenReader: Document inserted");
            DocumentInReader = true;
            double motion = Calrefen.FullPage.Api.EstimateDocumentMotion(Calrefen.FullPage.LightSource.Visible);
            Log.Debug("CalrefenReader: Document inserted, motion {0}", motion);

            // Locked so the state check and transition do not interleave with OnResume, OnSuspend
            // or the remove handler, which lock the same object.
            lock (this)
            {
                try
                {
                    if (m_DetectEnabled &&
                        IsReaderState(DocumentReaderState.InsertDetect))
                    {
                        // The lock is released while listeners run, so a handler can call back
                        // into methods that lock this reader, and it is taken again before the
                        // state is checked.
                        try { System.Threading.Monitor.Exit(this); FireDocumentInsertedEvent(); }
                        finally { System.Threading.Monitor.Enter(this); }
                        // A listener may already have begun a document (Active); otherwise
                        // detection switches to waiting for removal.
                        if (AutoDocumentDetect && !IsReaderState(DocumentReaderState.Active))
                        {
                            SetReaderState(DocumentReaderState.InsertDetect, DocumentReaderState.RemoveDetect);
                        }
                    }
                    else if (m_DetectEnabled)
                    {
                        Log.Debug("CalrefenReader: DocumentInserted called while reader state = {0}", ReaderState);
                    }
                    else
                    {
                        Log.Debug("CalrefenReader: DocumentInserted called but detection disabled");
                    }
                }
                catch (Exception e_)
                {
                    // Errors are stored as the last device error rather than thrown back into the
                    // library's event.
                    SetLastDeviceError(new CaldaVel.Common.CaldaVelException("CalrefenReader: DocumentDetection_DocumentInserted", e_));
                }
            }
        }

        /// <summary>
        /// Runs from the FullPage document-remove event. DocumentInReader is cleared before the
        /// lock and state checks, so it changes even while detection is off.
        /// </summary>
        private void DocumentDetection_DocumentRemoved(object sender, EventArgs e)
        {
            Log.Debug("CalrefenReader: Document removed");
            DocumentInReader = false;

            lock (this)
            {
                try
                {
                    if (m_DetectEnabled &&
                        IsReaderState(DocumentReaderState.RemoveDetect))
                    {
                        SetReaderState(DocumentReaderState.RemoveDetect, DocumentReaderState.Idle);
                        // A background image is captured only outside a document transaction, with
                        // background subtraction configured and software cropping active, and
                        // while the lock is still held.
                        if (!IsDocumentTx && m_Settings.BackgroundSubtract && m_CropRotateDeskew != null)
                        {
                            CaptureBackgroundImage();
                        }
                        // As on insert, the lock is released around the listener call and taken
                        // again afterwards.
                        try { System.Threading.Monitor.Exit(this); FireDocumentRemovedEvent(); }
                        finally { System.Threading.Monitor.Enter(this); }

                        // If nothing started a document meanwhile, detection goes back to waiting
                        // for the next insert.
                        if (AutoDocumentDetect && IsReaderState(DocumentReaderState.Idle))
                        {
                            SetReaderState(DocumentReaderState.Idle, DocumentReaderState.InsertDetect);
                        }
                    }
                    else if (m_DetectEnabled)
                    {
                        Log.Debug("CalrefenReader: DocumentRemoved called while reader state = {0}", ReaderState);
                    }
                    else
                    {
                        Log.Debug("CalrefenReader: DocumentRemoved called but detection disabled");
                    }
                }
                catch (Exception e_)
                {
                    SetLastDeviceError(new CaldaVel.Common.CaldaVelException("CalrefenReader: DocumentDetection_DocumentRemoved", e_));
                }
            }
        }

        /// <summary>
        /// Waits for device, chip and event tasks in that order within one 30-second budget, fills
        /// in missing MRZ and barcode results, raises the location image and capture completed
        /// events, then resets per-capture state and the scan. On a timeout the worker's queue is
        /// cleared, and each list is emptied either way.
        /// </summary>
        private void FireCaptureCompleted()
        {
            Log.Debug("CalrefenReader: Entering FireCaptureCompleted, DeviceTasks={0}, ChipTasks={1}, EventTasks={2}", m_DeviceTasks.Count, m_ChipTasks.Count, m_EventTasks.Count);
            Stopwatch sw = Stopwatch.StartNew();
            TimeSpan timeout = TimeSpan.FromSeconds(30);
            int start = Environment.TickCount;

            lock (m_DeviceTasks)
            {
                if (m_DeviceTasks.Count > 0)
                {
                    Log.Debug("CalrefenReader: FireCaptureCompleted, Waiting for device tasks, timeout {0}", timeout);
                    // The device tasks get the full 30 seconds. They include the image fetches
                    // that run ReadMrz and ReadBarcode, so after this wait the captured flags
                    // below are final.
                    if (!WaitHandle.WaitAll(m_DeviceTasks.Select(it => it.Signal).ToArray(), timeout))
                    {
                        Log.Warning("CalrefenReader: Timeout exceeded waiting for queued device tasks to complete");
                        m_DeviceWorker.Clear();
                    }
                    m_DeviceTasks.Clear();
                }
            }

            // If MRZ results are supposed to be captured and currently not present,
            // then fire firstly internally ReadMrz with null data. If this would 
            // take place in the event worker, then the event worker would be used
            // blocked by this ReadMrz operation although it would fail for sure.
            if (m_Settings.ReadMrz && !m_MrzDataCaptured)
            {
                Log.Debug("CalrefenReader: FireCaptureCompleted, FireDataCapturedEvent with null MRZ");
                FireDataCapturedEvent(new DataCapturedEventArgs(this, ReaderDataType.MRZ, "MRZ", null, DeviceName));
            }
            if (m_Settings.ReadBarcode && !m_BarcodeDataCaptured)
            {
                Log.Debug("CalrefenReader: FireCaptureCompleted, FireDataCapturedEvent with null Barcode");
                FireDataCapturedEvent(new DataCapturedEventArgs(this, ReaderDataType.Barcode, "BARCODE", null, DeviceName));
            }

            if (IsContactlessChipSupported())
            {
                lock (m_ChipTasks)
                {
                    if (m_ChipTasks.Count > 0)
                    {
                        // The chip wait gets what is left of the budget: if the device tasks took
                        // 12 s, chip tasks get 18 s, and a negative remainder becomes zero, which
                        // only polls the handles.
                        timeout = timeout - TimeSpan.FromMilliseconds(Environment.TickCount - start);
                        Log.Debug("CalrefenReader: FireCaptureCompleted, Waiting for chip tasks, timeout {0}", timeout);
                        if (!WaitHandle.WaitAll(m_ChipTasks.Select(it => it.Signal).ToArray(), (timeout > TimeSpan.Zero) ? timeout : TimeSpan.Zero))
                        {
                            Log.Warning("CalrefenReader: Timeout exceeded waiting for queued contactless chip tasks to complete");
                            m_ChipWorker.Clear();
                        }
                        m_ChipTasks.Clear();
                    }
                }
            }

            lock (m_EventTasks)
            {
                if (m_EventTasks.Count > 0)
                {
                    // Recomputed from the full 30 seconds and the start tick, so with 12 s for
                    // device tasks and 10 s for chip tasks the event tasks get 8 s.
                    timeout = TimeSpan.FromSeconds(30) - TimeSpan.FromMilliseconds(Environment.TickCount - start);
                    if (!WaitHandle.WaitAll(m_EventTasks.Select(it => it.Signal).ToArray(), (timeout > TimeSpan.Zero) ? timeout : TimeSpan.Zero))
                    {
                        Log.Warning("CalrefenReader: Timeout exceeded waiting for queued event tasks to complete");
                        m_EventWorker.Clear();
                    }
                    m_EventTasks.Clear();
                }
            }

            // The cropping helper supplies a location image for the current side when it has one;
            // it is reset after the completed event.
            if (m_CropRotateDeskew != null)
            {
                FastBitmap locationImage = m_CropRotateDeskew.GetLocationImage();
                if (locationImage != null)
                {
                    FireLocationImageCapturedEvent(new LocationImageCapturedEventArgs(this, CurrentSide, locationImage));
                }
            }
            Log.Debug("CalrefenReader: call FireCaptureCompletedEvent");
            FireCaptureCompletedEvent();

            if (m_CropRotateDeskew != null)
            {
                m_CropRotateDeskew.Reset();
            }
            // Flags are cleared here for the next capture.
            m_MrzDataCaptured = false;
            m_BarcodeDataCaptured = false;

            // Resets the scan on the device worker and waits for it before the authentication
            // results are cleared.
            m_DeviceWorker.QueueTaskAndWait(() => Calrefen.FullPage.Api.ResetScan());


            this.ResetAutheticationResults();

            sw.Stop();
            Log.Debug("CalrefenReader: Exiting FireCaptureCompleted, elapsed={0} ms", sw.ElapsedMilliseconds);
        }

        private void PollingWorker_Poll(object sender, EventArgs e)
        {
            // Closes the reader only while it is open and the plug check fails; IsDevicePresent
            // also returns false when the check throws.
            if ((DeviceStatus == CaldaVel.Common.Devices2.DeviceStatus.Open) && !IsDevicePresent())
            {
                Close();
            }
        }

        /// <summary>
        /// Builds one light mode (wide pixel, plus ambient light elimination when configured) and
        /// uses it for infrared, visible and ultraviolet; ultraviolet-visible is turned off. The
        /// settings are applied on the device worker and waited for.
        /// </summary>
        private void SetSetttings()
        {
            var scanSettings = new global::Calrefen.FullPage.ScanSettings();

            const ScanLightFlags widePixelMode = Calrefen.FullPage.ScanLightFlags.WidePixelMode;
            const ScanLightFlags ambientLightElimination = Calrefen.FullPage.ScanLightFlags.AmbientLightElimination;
            const ScanLightFlags normalMode = Calrefen.FullPage.ScanLightFlags.None | widePixelMode;

            ScanLightFlags scanningLightFlags = normalMode;

            if (m_Settings.UseAmbientLightElimination)
            {
                scanningLightFlags |= ambientLightElimination;
            }

            scanSettings.Flags = 0;
            scanSettings.Resolution = m_Settings.Resolution;
            scanSettings.Infrared = scanningLightFlags;
            scanSettings.Visible = scanningLightFlags;
            scanSettings.Ultraviolet = scanningLightFlags;
            scanSettings.UltravioletVisible = 0;

            m_DeviceWorker.QueueTaskAndWait(() => Calrefen.FullPage.Api.SetScanSettings(scanSettings));
        }

        /// <summary>
        /// Runs on the device worker; a scan error is only logged and is not stored as a device
        /// error.
        /// </summary>
        private void BeginCaptureImpl()
        {
            Log.Debug("CalrefenReader: Entering BeginCapture");
            Stopwatch sw = Stopwatch.StartNew();
            try
            {
                Calrefen.FullPage.Api.Scan();
            }
            catch (Exception e)
            {
                Log.Error(e, "CalrefenReader: Error capturing image");
            }
            sw.Stop();
            Log.Debug("CalrefenReader: Exiting BeginCapture, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Queues a status LED off on the device worker at the start of each document.
        /// </summary>
        private void BeginDocumentImpl()
        {
            Log.Debug("CalrefenReader: Entering BeginDocument");
            Stopwatch sw = Stopwatch.StartNew();
            SetDeviceLED(LedColor.Off, 3000, 0, 1, false, true);

            sw.Stop();
            Log.Debug("CalrefenReader: Exiting BeginDocument, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Scans once and checks the raw infrared data: null means no background and returns early.
        /// Otherwise the unclipped infrared image is turned to grayscale and passed to the cropping
        /// helper as the background. Errors are logged as warnings.
        /// </summary>
        private void CaptureBackgroundImage()
        {
            Log.Debug("CalrefenReader: Entering CaptureBackgroundImage");
            Stopwatch sw = Stopwatch.StartNew();
            try
            {
                var scanSettings = new Calrefen.FullPage.ScanSettings();
                scanSettings.Flags = 0;
                scanSettings.Resolution = m_Settings.Resolution;
                scanSettings.Infrared = Calrefen.FullPage.ScanLightFlags.WidePixelMode;
                scanSettings.Visible = Calrefen.FullPage.ScanLightFlags.None;
                scanSettings.Ultraviolet = Calrefen.FullPage.ScanLightFlags.None;
                scanSettings.UltravioletVisible = Calrefen.FullPage.ScanLightFlags.None;

                Calrefen.FullPage.Api.Scan();

                byte[] backgroundData1 = Calrefen.FullPage.Api.GetRawScan(Calrefen.FullPage.LightSource.Infrared);
                sw.Stop();

                if (backgroundData1 == null)
                {
                    Log.Debug("CalrefenReader: No background image captured");
                    return;
                }

                BitmapDataHelper bitmap = new BitmapDataHelper(
                    Calrefen.FullPage.Api.GetImage(Calrefen.FullPage.LightSource.Infrared, Calrefen.FullPage.ImageClipping.None, Calrefen.FullPage.ImageOptimize.Automatic));

                bitmap.Filter.Grayscale();

                m_CropRotateDeskew.ProcessBackgroundImage(bitmap.Bitmap);
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "CalrefenReader: Error capturing background image");
            }

            sw.Stop();
            Log.Debug("CalrefenReader: Exiting CaptureBackgroundImage, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Runs on the device worker and only queues a chip task, which runs behind the OpenChip
        /// task queued at capture start, so the chip data has been read by then. That task builds
        /// the ChipData and queues the event on the event worker. Without chip support a null
        /// result is raised directly.
        /// </summary>
        private void CaptureDataAsyncImpl(ReaderDataType dataType, string dataIdentifier)
        {
            Log.Debug("CalrefenReader: Entering CaptureDataAsync, dataType = {0}, dataIdentifier = {1}", dataType, dataIdentifier);
            Stopwatch sw = Stopwatch.StartNew();

            if (IsContactlessChipSupported())
            {
                lock (m_ChipTasks)
                {
                    m_ChipTasks.Add(m_ChipWorker.QueueTaskWithCallback((ReaderDataType _dataType, string _dataIdentifier) =>
                    {
                        Log.Debug("CalrefenReaderChip: Entering CaptureDataAsync, dataType = {0}, dataIdentifier = {1}",
                            _dataType, _dataIdentifier);
                        // The identifier must contain exactly one underscore, and the text after
                        // it is parsed as a ChipDataGroup name; anything else throws, and the
                        // exception is recorded through CheckTaskError.
                        ChipDataGroup chipDataGroup = GetDataGroupFromDataIdentifier(_dataIdentifier);
                        byte[] rawData = (m_ChipData.ContainsKey(chipDataGroup)) ? m_ChipData[chipDataGroup] : null;
                        // Success only when bytes were stored and are non-empty; a missing group,
                        // a failed read or an empty array leaves Undefined.
                        ChipResult chipResult = ((rawData != null) && (rawData.Length != 0)) ? ChipResult.Success : ChipResult.Undefined;
                        var data = new ChipData(chipDataGroup, chipResult, rawData, _ContactlessChipEncStandard);
                        // Attaches the protocol results to the file they concern: COM carries BAC
                        // and PACE, DG14 chip authentication, DG15 active authentication and SOD
                        // passive authentication. Single throws unless exactly one authentication
                        // entry of that type exists.
                        switch (chipDataGroup) {
                            case ChipDataGroup.File_COM:
                                data.Authentications.Single(it => it.Type == ChipAuthentication.DosBac).Result = _basicAccessResult;
                                data.Authentications.Single(it => it.Type == ChipAuthentication.DosPace).Result = _supplementalAccessResult;
                                break;
                            case ChipDataGroup.File_DG14:
                                data.Authentications.Single(it => it.Type == ChipAuthentication.DosEac).Result = _chipAuthenticationResult;
                                break;
                            case ChipDataGroup.File_DG15:
                                data.Authentications.Single(it => it.Type == ChipAuthentication.DosAa).Result = _activeAuthenticationResult;
                                break;
                            case ChipDataGroup.File_SOD:
                                data.Authentications.Single(it => it.Type == ChipAuthentication.DosPassive).Result = _passiveAuthenticationResult;
                                break;
                        }
                        Log.Debug("CalrefenReaderChip: Exiting CaptureDataAsync, dataType = {0}, dataIdentifier = {1}, data = {2}", _dataType, _dataIdentifier, data == null ? "<null>" : "<data>");
                        lock (m_EventTasks)
                        {
                            m_EventTasks.Add(m_EventWorker.QueueTaskWithCallback((ReaderDataType __dataType, string __dataIdentifier, ChipData __data) =>
                            {
                                // A ChipData with no bytes is sent as a null result instead of the
                                // object.
                                if (data.RawData == null)
                                {
                                    FireDataCaptured(_dataType, _dataIdentifier, null);
                                }
                                else
                                {
                                    FireDataCaptured(_dataType, _dataIdentifier, data);
                                }
                            }, new object[] { _dataType, _dataIdentifier, data }, CheckTaskError, "CalrefenReader.FireDataCaptured"));
                        }
                    }, new object[] { dataType, dataIdentifier }, CheckTaskError, "CalrefenReaderChip.CaptureDataAsync"));
                }
            }
            else
            {
                FireDataCaptured(dataType, dataIdentifier, null);
            }
            sw.Stop();
            Log.Debug("CalrefenReader: Exiting CaptureDataAsync, dataType = {0}, dataIdentifier = {1}, elapsed = {2} ms", dataType, dataIdentifier, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Fetches the scanned image for one lighting and queues its processing and event on the
        /// event worker. Only vertical-axis lighting in the ultraviolet, visible or infrared
        /// spectrum maps to a light source; anything else leaves the image null, and a null image
        /// is still sent on.
        /// </summary>
        private void CaptureImageAsyncImpl(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings)
        {
            Log.Debug("CalrefenReader: Entering CaptureImageAsync, side = {0}, lighting = {1}", side, lighting);
            Stopwatch sw = Stopwatch.StartNew();
            bool isLightAvailable = false;
            Calrefen.FullPage.LightSource lightSource = Calrefen.FullPage.LightSource.Visible;
            Bitmap image = null;

            try
            {
                if (lighting.Axis == DocumentLighting.LightAxis.Vertical)
                {
                    switch (lighting.Spectrum)
                    {

                        case DocumentLighting.LightSpectrum.Ultraviolet:
                            lightSource = Calrefen.FullPage.LightSource.Ultraviolet;
                            isLightAvailable = true;
                            break;
                        case DocumentLighting.LightSpectrum.Visible:
                            lightSource = Calrefen.FullPage.LightSource.Visible;
                            isLightAvailable = true;
                            break;
                        case DocumentLighting.LightSpectrum.Infrared:
                            lightSource = Calrefen.FullPage.LightSource.Infrared;
                            isLightAvailable = true;
                            break;
                        default:
                            isLightAvailable = false;
                            break;
                    }
                }

                if (isLightAvailable == true)
                {
                    double motion = 0;
                    // Motion is only estimated for infrared and visible images and is only logged.
                    if(lightSource == Calrefen.FullPage.LightSource.Infrared 
                        || lightSource == Calrefen.FullPage.LightSource.Visible)
                    {
                        motion = Calrefen.FullPage.Api.EstimateDocumentMotion(lightSource);
                        Log.Info("Estimated document motion for {0} image is {1}", lightSource, motion);
                    }

                    if (m_Settings.UseDeviceCropping)
                    {
                        Stopwatch cropSw = Stopwatch.StartNew();
                        // With device cropping, the image is clipped to the document when one is
                        // present. A "No document clipping found" error falls back to the
                        // unclipped image, while any other error is rethrown to the outer catch
                        // and leaves the image null.
                        if (Calrefen.FullPage.Api.IsDocumentPresent())
                        {
                            try
                            {
                                image = Calrefen.FullPage.Api.GetImage(lightSource, Calrefen.FullPage.ImageClipping.Document, Calrefen.FullPage.ImageOptimize.Automatic);
                            }
                            catch (Exception ex)
                            {
                                if (!ex.Message.Contains("No document clipping found"))
                                {
                                    throw;
                                }
                                image = Calrefen.FullPage.Api.GetImage(lightSource, Calrefen.FullPage.ImageClipping.None, Calrefen.FullPage.ImageOptimize.Automatic);
                            }
                        }
                        else
                        {
                            image = Calrefen.FullPage.Api.GetImage(lightSource, Calrefen.FullPage.ImageClipping.None, Calrefen.FullPage.ImageOptimize.Automatic);
                        }
                        cropSw.Stop();
                        Log.Debug("Get cropped image took {0} ms", cropSw.ElapsedMilliseconds);
                    }
                    else
                    {
                        Stopwatch fullSw = Stopwatch.StartNew();
                        image = Calrefen.FullPage.Api.GetImage(lightSource, Calrefen.FullPage.ImageClipping.None, Calrefen.FullPage.ImageOptimize.Automatic);
                        fullSw.Stop();
                        Log.Debug("Get full image took {0} ms", fullSw.ElapsedMilliseconds);
                    }
                    sw.Stop();

                    //  Is Lighting indicating IR Image?
                    if (image != null && m_Settings.ReadMrz && (m_MrzDataCaptured == false))
                    {
                        if (lighting.Spectrum == DocumentLighting.LightSpectrum.Infrared
                            || (side == DocumentSide.Back && lighting.Spectrum == DocumentLighting.LightSpectrum.Visible))
                        {
                            Log.Debug("CalrefenReader: Running ReadMrz from IR image");
                            ReadMrz();
                        }
                    }

                    //  Is Lighting indicating visible image?
                    if (m_Settings.ReadBarcode && (lighting.Spectrum == DocumentLighting.LightSpectrum.Visible))
                    {
                        ReadBarcode(side);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "CalrefenReader: CaptureImageAsyncImpl, failed to get the captured image");
            }
            sw.Stop();
            Log.Debug("CalrefenReader: Exiting CaptureImageAsync, side = {0}, lighting = {1}, elapsed = {2} ms", side, lighting, sw.ElapsedMilliseconds);

            // This task is queued even when the fetch failed, so each image request produces
            // exactly one ImageCaptured event, with a null image on failure.
            lock (m_EventTasks)
            {
                // Now queue the capture (from event worker)
                m_EventTasks.Add(m_EventWorker.QueueTaskWithCallback((DocumentSide _side, DocumentLighting _lighting, DocumentCaptureSettings _settings, Bitmap _bitmap) =>
                {
                    FastBitmap image_ = null;
                    if (_bitmap != null)
                    {
                        // Without the cropping helper the bitmap is wrapped as it is; with it, the
                        // helper's output replaces the temporary wrapper, which is disposed here.
                        if (m_CropRotateDeskew == null)
                        {
                            image_ = new FastBitmap(_bitmap);
                        }
                        else
                        {
                            using (var tmpImage = new FastBitmap(_bitmap))
                            {
                                image_ = m_CropRotateDeskew.Execute(tmpImage);
                            }
                        }

                        // Gamma is applied in place over the whole image, and only when the
                        // settings hold an adjustment for this spectrum whose gamma is not 1.
                        if (m_Settings.ImageAdjustments[_lighting.Spectrum] != null && m_Settings.ImageAdjustments[_lighting.Spectrum].Gamma != 1f)
                        {
                            Rectangle roi = new Rectangle(Point.Empty, image_.Size);

                            CaldaVel.Common.Imaging.ImageOp.Gamma.Execute(image_.Bits, roi, roi, image_.Bits, roi, roi, m_Settings.ImageAdjustments[_lighting.Spectrum].Gamma);
                        }
                    }

                    FireImageCaptured(_side, _lighting, _settings, image_);

                    // Both bitmaps are disposed after the event is raised, so listeners must copy
                    // any pixels they keep. A generation-2 collection is then requested.
                    if (_bitmap != null)
                    {
                        _bitmap.Dispose();
                        image_.Dispose();
                        GC.Collect(2, GCCollectionMode.Default, false, true);
                    }
                }, new object[] { side, lighting, settings, image }, CheckTaskError, "CalrefenReader.CaptureImageAsyncImpl"));
            }
        }

        /// <summary>
        /// Callback for every tracked task: a task exception is logged with the task state text and
        /// recorded as the last device error; successful tasks are ignored.
        /// </summary>
        private void CheckTaskError(IDelegateTask task)
        {
            if (task.Error != null)
            {
                Log.Error(task.Error, (task.State == null) ? String.Empty : task.State.ToString());
                SetLastDeviceError(task.Error);
            }
        }

        /// <summary>
        /// Switches the LEDs off, finalizes the chip framework on the chip worker and disconnects
        /// on the device worker, waiting for both. Clearing m_EPassReader turns chip support off.
        /// The model flag is cleared last, because SetExtDeviceLed checks it.
        /// </summary>
        private void CloseImpl()
        {
            Log.Debug("CalrefenReader: Entering Close");
            Stopwatch sw = Stopwatch.StartNew();
            try
            {
                SetExtDeviceLed(offColor, 0);
                SetDeviceLED(LedColor.Off, 3000, 0, 1);
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "CalrefenReader: CloseImpl, SetDeviceLED");
            }

            m_ChipWorker.QueueTaskAndWait(() =>
            {
                try
                {
                    m_EPassReader = null;
                    Calrefen.EPass.Framework.Instance.FinalizeFramework();
                }
                catch (Exception e)
                {
                    Log.Warning("CalrefenReaderChip: close chip, exception={0}", e.Message);
                }
            });
            m_DeviceWorker.QueueTaskAndWait(() =>
            {
                Calrefen.FullPage.Api.DisconnectFromDevice();
            });
            isOmniaBlockDeviceType = false;
            sw.Stop();
            Log.Debug("CalrefenReader: Exiting Close, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Queued by OnEndCapture behind OpenChip on the chip worker. The passport was already
        /// released in OpenChip's finally block, so this task only logs timing, and its completion
        /// tells FireCaptureCompleted that the chip work is done.
        /// </summary>
        private void CloseChip()
        {
            Log.Debug("CalrefenReader: Entering CloseChip");
            Stopwatch sw = Stopwatch.StartNew();

            sw.Stop();
            Log.Debug("DesckoReaderImpl: Exiting CloseChip, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Marks MRZ or barcode as captured when that reading is enabled, so FireCaptureCompleted
        /// does not send a second null result, then raises the event with this reader's device
        /// name.
        /// </summary>
        private void FireDataCaptured(ReaderDataType dataType, string dataIdentifier, object data)
        {
            if (dataType == ReaderDataType.MRZ && m_Settings.ReadMrz && !m_MrzDataCaptured)
            {
                m_MrzDataCaptured = true;
            }
            if (dataType == ReaderDataType.Barcode && m_Settings.ReadBarcode && !m_BarcodeDataCaptured)
            {
                m_BarcodeDataCaptured = true;
            }

            FireDataCapturedEvent(new DataCapturedEventArgs(this, dataType, dataIdentifier, data, DeviceName));
        }

        private void FireImageCaptured(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings, FastBitmap image)
        {
            FireImageCapturedEvent(new ImageCapturedEventArgs(this, side, lighting, settings, image, DeviceName));
        }

        /// <summary>
        /// Splits a one-line MRZ by total length, trims the joined text and ends it with a carriage
        /// return and a NUL. For example, an 88-character line becomes 44 characters, a carriage
        /// return, 44 characters, a carriage return and a NUL. A 90-character line is split into
        /// three lines of 30 and a 72-character line into two lines of 36; any other length comes
        /// back unchanged.
        /// </summary>
        private static string FormatMrz(string codeline)
        {
            var result = codeline;

            // TD2 (2 lines 36 char each)
            // TD1 (3 lines 30 char each)
            // TD3 (2 lines 44 char each)
            if (codeline.Length == 88)
            {
                result = String.Join("\r", new string[] { codeline.Substring(0, 44), codeline.Substring(44) }).Trim() + "\r\0";
            }
            else if (codeline.Length == 90)
            {
                result = String.Join("\r", new string[] { codeline.Substring(0, 30), codeline.Substring(30, 30), codeline.Substring(60) }).Trim() + "\r\0";
            }
            else if (codeline.Length == 72)
            {
                result = String.Join("\r", new string[] { codeline.Substring(0, 36), codeline.Substring(36) }).Trim() + "\r\0";
            }

            return result;
        }

        private static ChipDataGroup GetDataGroupFromDataIdentifier(string dataIdentifier)
        {
            string[] parts = dataIdentifier.Split('_');

            if (parts.Length != 2)
            {
                throw new CaldaVel.Common.CaldaVelException("CalrefenReader: Contactless chip data identifier [{0}] invalid", dataIdentifier);
            }

            return (ChipDataGroup)Enum.Parse(typeof(ChipDataGroup), parts[1]);
        }

        /// <summary>
        /// Maps a data group to a number: COM to 0, DG1 to DG16 to their own numbers, CardAccess to
        /// 17, DG18 to 18, SOD to 19, and any other group to -1.
        /// </summary>
        private static int GetDeviceDataGroupIdentifier(ChipDataGroup chipDataGroup)
        {
            switch (chipDataGroup)
            {
                case ChipDataGroup.File_COM: return 0;
                case ChipDataGroup.File_DG1: return 1;
                case ChipDataGroup.File_DG2: return 2;
                case ChipDataGroup.File_DG3: return 3;
                case ChipDataGroup.File_DG4: return 4;
                case ChipDataGroup.File_DG5: return 5;
                case ChipDataGroup.File_DG6: return 6;
                case ChipDataGroup.File_DG7: return 7;
                case ChipDataGroup.File_DG8: return 8;
                case ChipDataGroup.File_DG9: return 9;
                case ChipDataGroup.File_DG10: return 10;
                case ChipDataGroup.File_DG11: return 11;
                case ChipDataGroup.File_DG12: return 12;
                case ChipDataGroup.File_DG13: return 13;
                case ChipDataGroup.File_DG14: return 14;
                case ChipDataGroup.File_DG15: return 15;
                case ChipDataGroup.File_DG16: return 16;
                case ChipDataGroup.File_CardAccess: return 17;
                case ChipDataGroup.File_DG18: return 18;
                case ChipDataGroup.File_SOD: return 19;
                default: return (-1);
            }
        }

        /// <summary>
        /// True only when contactless chip reading is enabled and OpenImpl found a chip reader
        /// name.
        /// </summary>
        private bool IsContactlessChipSupported()
        {
            bool eChipSupported = !String.IsNullOrWhiteSpace(m_EPassReader);
            return (ContactlessChipReadEnabled && eChipSupported);
        }

        /// <summary>
        /// Runs the plug check on the device worker and waits for it; an exception is logged and
        /// reported as not present, which makes the poll close the reader.
        /// </summary>
        private bool IsDevicePresent()
        {
            bool isDevicePlugged = false;
            try
            {
                m_DeviceWorker.QueueTaskAndWait(() =>
                {
                    isDevicePlugged = Calrefen.FullPage.Api.IsDevicePlugged();
                });
            }
            catch (Exception ex)
            {
                Log.Error(ex, "CalrefenReader: Error calling to IsDevicePlugged");
            }
            return isDevicePlugged;
        }

        /// <summary>
        /// Runs on the device worker from OnOpen. The connect call is retried up to five times, 200
        /// ms apart, so about one extra second, before the open fails. The chip framework is then
        /// set up on the chip worker, where any failure is only logged and leaves chip reading off.
        /// </summary>
        private void OpenImpl()
        {
            Log.Debug("CalrefenReader: Entering Open");
            Stopwatch sw = Stopwatch.StartNew();

            int retry = 0;
            try
            {
                Calrefen.FullPage.Api.ConnectToDevice();
                while (!Calrefen.FullPage.Api.IsDeviceConnected() && retry < 5)
                {
                    retry++;
                    Thread.Sleep(200);
                    Calrefen.FullPage.Api.ConnectToDevice();
                }
                if (!Calrefen.FullPage.Api.IsDeviceConnected())
                {
                    throw new CaldaVelException("CalrefenReader.Open: Error in ConnectToDevice");
                }

                DocumentInReader = Calrefen.FullPage.Api.IsDocumentPresent();
                // Called with the last argument false so the LED is set directly, since this
                // method already runs on the device worker.
                SetDeviceLED(LedColor.Off, 3000, 0, 1, false, false);

                m_ChipWorker.QueueTaskAndWait(() =>
                {
                    try
                    {
                        Calrefen.EPass.Framework.Instance.InitializeFramework();
                        string[] rs = Calrefen.EPass.Framework.Instance.GetPassportReaderList();
                        if (rs == null)
                        {
                            Log.Debug("CalrefenReaderChip: no chip readers available.");
                        }
                        else
                        {
                            // Prefers a reader whose name starts with the scanner's built-in RFID
                            // prefix (case-insensitive) and otherwise takes the first reader
                            // matching the second prefix; if neither matches, the name stays empty
                            // and the chip is not supported.
                            m_EPassReader = rs.FirstOrDefault(r => r.StartsWith("PENTA_SCANNER_RFID_READER", StringComparison.InvariantCultureIgnoreCase));

                            if (string.IsNullOrWhiteSpace(m_EPassReader))
                            {
                                m_EPassReader = rs.FirstOrDefault(r => r.StartsWith("CALREFEN GmbH SmartCard Reader", StringComparison.InvariantCultureIgnoreCase));
                            }
                            Log.Debug("CalrefenReaderChip: chip reader={0}", m_EPassReader);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Warning("CalrefenReaderChip: open chip, exception={0}", e.Message);
                    }
                });
            }
            catch (Exception ex)
            {
                Log.Error("CalrefenReaderChip: OpenImpl, Failed to connect to the device, exception={0}", ex.Message);
                throw;
            }
            sw.Stop();
            Log.Debug("CalrefenReader: Exiting Open, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Runs on the chip worker at capture start. It opens the passport in shared mode, asks for
        /// a data access key and waits up to 25 seconds for it, then authenticates and reads the
        /// chip into m_ChipData. Afterwards it tries chip and active authentication. The passport
        /// is always released with a reset in the finally block, and errors are logged as warnings.
        /// </summary>
        private void OpenChip()
        {
            Log.Debug("CalrefenReaderChip: Entering OpenChip");
            Stopwatch sw = Stopwatch.StartNew();
            Calrefen.EPass.Passport passport = null;
            try
            {
                if (!String.IsNullOrWhiteSpace(m_EPassReader))
                {
                    var gpsw = Stopwatch.StartNew();
                    try
                    {
                        passport = Calrefen.EPass.Framework.Instance.GetPassport(m_EPassReader, Calrefen.EPass.Types.ShareMode.Shared);
                    }
                    catch (Exception ex)
                    {
                        Log.Debug("CalrefenReaderChip.OpenChip: GetPassport failed, exception={0}", ex.Message);
                    }
                    gpsw.Stop();
                    Log.Debug("CalrefenReaderChip: Calrefen GetPassport, elapsed = {0} ms", gpsw.ElapsedMilliseconds);
                }
                // No passport means no chip is present; the key is cleared and nothing is read.
                if (passport == null)
                {
                    Log.Debug("CalrefenReaderChip: no contactless chip");
                    m_DataAccessKey = null;
                }
                else
                {
                    passport.Initialize(Calrefen.EPass.Types.ShareMode.Shared);

                    Log.Debug("CalrefenReaderChip.OpenChip: requesting data access key (1st)");
                    FireExternalInputRequiredEvent(new ExternalInputRequiredEventArgs(this, ExternalInputType.DataAccessKeyRequired));
                    Log.Debug("CalrefenReaderChip.OpenChip: waiting for data access key...");
                    // If no key arrives within 25 seconds nothing is read, and the data groups
                    // stay missing, so requests for them return null.
                    bool signaled = m_DataAccessKeyEvent.WaitOne(TimeSpan.FromSeconds(25), false);
                    Log.Debug("CalrefenReaderChip.OpenChip: data access key signaled = {0}", signaled);

                    if (signaled)
                    {
                        // An empty key, or a canceled document, skips authentication altogether.
                        if (String.IsNullOrEmpty(m_DataAccessKey))
                        {
                            Log.Debug("CalrefenReaderChip.OpenChip: data access key still null after user request so don't bother requesting a correction again. (2nd)");
                        }
                        else if (!IsDocumentCanceled)
                        {
                            Stopwatch authsw = Stopwatch.StartNew();

                            //Get document type for comparison
                            var MRZ = new global::Calrefen.Parse.MrzDescriptor();
                            // The key is parsed as MRZ text to find the document type, which
                            // decides the protocol.
                            MRZ.ParseMrz(m_DataAccessKey);

                            // EUDL documents only try BAP, and a success sets the EU standard. If
                            // BAP fails, another key is requested but not waited for in this call.
                            if (MRZ.DocType == Calrefen.Parse.DocumentType.EUDL)
                            {
                                try
                                {
                                    passport.Authenticate(Calrefen.EPass.Types.AuthenticationType.BAP, m_DataAccessKey, Calrefen.EPass.Types.SecretType.BcIdentifier, true);
                                    authsw.Stop();

                                    Log.Debug("CalrefenReaderChip.OpenChip: chip opened using BAP (EUDL), elapsed = {0} ms", authsw.ElapsedMilliseconds);
                                    m_DataAccessKey = null;
                                    _basicAccessResult = ChipResult.Success;
                                    _ContactlessChipEncStandard = ChipEncodingStandard.EU;
                                    // Signaled when done
                                    ReadChip(passport);
                                }
                                catch (Exception ex)
                                {
                                    authsw.Stop();
                                    Log.Debug("CalrefenReaderChip.OpenChip: Failed to open RFID chip using BAP, requesting data access key (2nd), exception={0}", ex.Message);
                                    FireExternalInputRequiredEvent(new ExternalInputRequiredEventArgs(this, ExternalInputType.DataAccessKeyRequired));
                                }

                            }
                            else
                            {
                                try
                                {
                                    // Other documents try PACE first, then BAC twice, then no
                                    // authentication. The first success clears the key, records
                                    // its result and reads the chip. If every attempt fails, a new
                                    // key is requested.
                                    passport.Authenticate(Calrefen.EPass.Types.AuthenticationType.PACE, m_DataAccessKey, Calrefen.EPass.Types.SecretType.BcIdentifier, false);
                                    authsw.Stop();
                                    Log.Debug("CalrefenReaderChip.OpenChip: chip opened using PACE, elapsed = {0} ms", authsw.ElapsedMilliseconds);
                                    m_DataAccessKey = null;
                                    _supplementalAccessResult = ChipResult.Success;
                                    _ContactlessChipEncStandard = ChipEncodingStandard.ICAO;
                                    // Signaled when done
                                    ReadChip(passport);
                                }
                                catch (Exception ex)
                                {
                                    authsw.Stop();
                                    Log.Debug("CalrefenReaderChip.OpenChip: Failed to open using PACE, elapsed = {0} ms , Exception={1}", authsw.ElapsedMilliseconds, ex.Message);
                                    authsw.Restart();
                                    try
                                    {
                                        passport.Authenticate(Calrefen.EPass.Types.AuthenticationType.BAC, m_DataAccessKey, Calrefen.EPass.Types.SecretType.BcIdentifier, false);
                                        authsw.Stop();
                                        Log.Debug("CalrefenReaderChip.OpenChip: chip opened using BAC, elapsed = {0} ms", authsw.ElapsedMilliseconds);
                                        m_DataAccessKey = null;
                                        _basicAccessResult = ChipResult.Success;
                                        _ContactlessChipEncStandard = ChipEncodingStandard.ICAO;
                                        // Signaled when done
                                        ReadChip(passport);
                                    }
                                    catch (Exception ex1)
                                    {
                                        authsw.Stop();
                                        Log.Debug("CalrefenReaderChip.OpenChip: Failed to open using BAC first time, elapsed = {0} ms , Exception={1}", authsw.ElapsedMilliseconds, ex1.Message);
                                        authsw.Restart();

                                        try
                                        {
                                            passport.Authenticate(Calrefen.EPass.Types.AuthenticationType.BAC, m_DataAccessKey, Calrefen.EPass.Types.SecretType.BcIdentifier, false);
                                            authsw.Stop();
                                            Log.Debug("CalrefenReaderChip.OpenChip: chip opened using BAC, elapsed = {0} ms", authsw.ElapsedMilliseconds);
                                            m_DataAccessKey = null;
                                            _basicAccessResult = ChipResult.Success;
                                            // Signaled when done
                                            ReadChip(passport);
                                        }
                                        catch (Exception ex2)
                                        {
                                            authsw.Stop();
                                            Log.Debug("CalrefenReaderChip.OpenChip: Failed to open using BAC, elapsed = {0} ms, Exception={1}", authsw.ElapsedMilliseconds, ex2.Message);
                                            authsw.Restart();

                                            try
                                            {
                                                passport.Authenticate(Calrefen.EPass.Types.AuthenticationType.None, m_DataAccessKey, Calrefen.EPass.Types.SecretType.BcIdentifier, false);
                                                authsw.Stop();
                                                Log.Debug("CalrefenReaderChip.OpenChip: RFID chip opened, elapsed = {0} ms", authsw.ElapsedMilliseconds);
                                                m_DataAccessKey = null;
                                                // Signaled when done
                                                ReadChip(passport);
                                            }
                                            catch (Exception ex3)
                                            {
                                                authsw.Stop();
                                                Log.Debug("CalrefenReaderChip.OpenChip: Failed to open RFID chip, requesting data access key (2nd), exception={0}", ex3.Message);
                                                // and retry...
                                                FireExternalInputRequiredEvent(new ExternalInputRequiredEventArgs(this, ExternalInputType.DataAccessKeyRequired));
                                            }
                                        }
                                    }
                                }
                            }

                            // Reached after the authentication attempts whether or not one
                            // succeeded, so the later authentication checks run even on an unread
                            // chip.
                            m_DataGroupsCollectedEvent.Set();
                            try
                            {
                                try
                                {
                                    // Chip and active authentication run only when the passport
                                    // flags report support. Each one records Success or Failed
                                    // separately, so a failure in one does not stop the other.
                                    if (passport.PassportInformation.PassportFlags.ExtendedAccessControlSupported)
                                    {
                                        var caSw = Stopwatch.StartNew();
                                        passport.PerformChipAuthentication();
                                        caSw.Stop();
                                        _chipAuthenticationResult = ChipResult.Success;
                                        Log.Debug("CalrefenReaderChip.OpenChip: chip authentication returned success, elapsed = {0} ms", caSw.ElapsedMilliseconds);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _chipAuthenticationResult = ChipResult.Failed;
                                    Log.Debug("CalrefenReaderChip.OpenChip: chip authentication failed, exception={0}", ex.Message);
                                }
                                try
                                {
                                    if (passport.PassportInformation.PassportFlags.ActivteAuthenticationSupported)
                                    {
                                        var aaSw = Stopwatch.StartNew();
                                        passport.PerformActiveAuthentication();
                                        aaSw.Stop();
                                        _activeAuthenticationResult = ChipResult.Success;
                                        Log.Debug("CalrefenReaderChip.OpenChip: active authentication returned success, elapsed = {0} ms", aaSw.ElapsedMilliseconds);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _activeAuthenticationResult = ChipResult.Failed;
                                    Log.Debug("CalrefenReaderChip.OpenChip: active authentication failed, exception={0}", ex.Message);
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Debug("CalrefenReaderChip.OpenChip: failed to get authentication data, exception={0}", ex.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning("CalrefenReaderChip.OpenChip: exception={0}", e.Message);
            }
            finally
            {
                if (passport != null)
                {
                    passport.Release(Calrefen.EPass.Types.DisconnectMode.Reset);
                }
            }
            sw.Stop();
            Log.Debug("CalrefenReaderChip: Exiting OpenChip, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Reads the chip files into m_ChipData. A failed read of COM, a data group, CardAccess or
        /// SOD is stored as a null entry, so its request later returns null. The EU standard uses
        /// the EF_01 and DefSOD file types; any other standard, including Undefined, uses COM and
        /// SOD.
        /// </summary>
        private void ReadChip(Calrefen.EPass.Passport passport)
        {
            Log.Debug("CalrefenReaderChip: Entering ReadChip");
            Stopwatch sw = Stopwatch.StartNew();

            // read COM
            byte[] COM = null;

            try
            {
                var comsw = Stopwatch.StartNew();
                if (_ContactlessChipEncStandard != ChipEncodingStandard.EU)
                {
                    COM = passport.ReadFile(Calrefen.EPass.Types.FileType.COM);
                }
                else
                {
                    COM = passport.ReadFile(Calrefen.EPass.Types.FileType.EF_01);
                }
                comsw.Stop();

                Log.Debug("CalrefenReaderChip: read COM, length={0}, elapsed={1}ms", COM == null ? "null" : COM.Length.ToString(), comsw.ElapsedMilliseconds);
                m_ChipData.Add(ChipDataGroup.File_COM, COM);
            }
            catch (Exception ex)
            {
                Log.Warning("CalrefenReaderChip: unable to read COM, exception={0}"
                    , ex.Message
                    );

                m_ChipData.Add(ChipDataGroup.File_COM, null);
            }

            // now read available datagroups
            var dgsw = Stopwatch.StartNew();

            int[] dgs;
            // The list of present data groups comes from DefSOD for EU chips and from COM
            // otherwise.
            if (_ContactlessChipEncStandard == ChipEncodingStandard.EU)
            {
                dgs = passport.GetDatagroups(Calrefen.EPass.Types.FileType.DefSOD);
            }
            else
            {
                dgs = passport.GetDatagroups(Calrefen.EPass.Types.FileType.COM);
            }
            dgsw.Stop();
            Log.Debug("CalrefenReaderChip: GetDatagroups, elapsed={0}ms", dgsw.ElapsedMilliseconds);

            // Each group's index in the distinct value list is used as its data group number. If
            // the chip lists 1 and 2, only the groups at indices 1 and 2 are read.
            Array values = Enum.GetValues(typeof(ChipDataGroup)).Cast<ChipDataGroup>().Distinct().ToArray(); // without the alias names, the index is the data group's number
            foreach (ChipDataGroup chipDataGroup in values)
            {
                int chipDataGroupInt = Array.IndexOf(values, chipDataGroup);
                if (dgs.Contains(chipDataGroupInt))
                {
                    try
                    {
                        var dgsw2 = Stopwatch.StartNew();
                        var data = passport.ReadDatagroup(chipDataGroupInt);
                        dgsw2.Stop();
                        Log.Debug("CalrefenReaderChip: read {0}, length={1}, elapsed={2}ms", chipDataGroup, data == null ? "null" : data.Length.ToString(), dgsw2.ElapsedMilliseconds);
                        m_ChipData.Add(chipDataGroup, data);
                    }
                    catch (Exception ex)
                    {
                        Log.Warning("CalrefenReaderChip: unable to read {0}, exception={1}", chipDataGroup, ex.Message); 
                        m_ChipData.Add(chipDataGroup, null);
                    }
                }
            }

            // CardAccess file is read after a PACE authentication
            if (_supplementalAccessResult == ChipResult.Success)
            {
                try
                {
                    var cardSw = Stopwatch.StartNew();
                    var card = passport.ReadFile(Calrefen.EPass.Types.FileType.CardAccess);
                    cardSw.Stop();
                    Log.Debug("CalrefenReaderChip: read CardAccess, length={0}, elapsed={1}ms", card == null ? "null" : card.Length.ToString(), cardSw.ElapsedMilliseconds);
                    m_ChipData.Add(ChipDataGroup.File_CardAccess, card);

                }
                catch (Exception ex)
                {
                    Log.Warning("CalrefenReaderChip: unable to read CardAccess, exception={0}", ex.Message);
                    m_ChipData.Add(ChipDataGroup.File_CardAccess, null);
                }
            }

            try
            {
                var passiveSw = Stopwatch.StartNew();

                byte[] SOD;
                if (_ContactlessChipEncStandard != ChipEncodingStandard.EU)
                {
                    SOD = passport.ReadFile(Calrefen.EPass.Types.FileType.SOD);
                }
                else 
                { 
                    SOD = passport.ReadFile(Calrefen.EPass.Types.FileType.DefSOD);
                }

                passiveSw.Stop();

                Log.Debug("CalrefenReaderChip: read SOD, length={0}, elapsed={1}ms", SOD == null ? "null" : SOD.Length.ToString(), passiveSw.ElapsedMilliseconds);

                m_ChipData.Add(ChipDataGroup.File_SOD, SOD);
            }
            catch (Exception ex)
            {
                Log.Warning("CalrefenReaderChip: unable to read SOD, exception={0}", ex.Message);
                m_ChipData.Add(ChipDataGroup.File_SOD, null);
            }

            sw.Stop();
            Log.Debug("CalrefenReaderChip: Exiting ReadChip, elapsed={0}", sw.Elapsed);
        }

        /// <summary>
        /// Asks the library for the OCR line; a failure is logged and treated as no MRZ. The flag
        /// is set either way, so FireCaptureCompleted will not send another null. The text is sent
        /// as ASCII bytes, or as null when empty.
        /// </summary>
        private void ReadMrz()
        {
            Log.Debug("CalrefenReader: Entering ReadMrz");
            Stopwatch sw = Stopwatch.StartNew();

            string mrzline = null;
            try
            {
                mrzline = Calrefen.FullPage.Api.GetOcrPc();
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Calrefen Reader, ReadMrz failed");
            }
            sw.Stop();

            m_MrzDataCaptured = true;

            FireDataCaptured(ReaderDataType.MRZ, "MRZ", !string.IsNullOrEmpty(mrzline) ? Encoding.ASCII.GetBytes(mrzline) : null);
            
            Log.Debug("CalrefenReader: Exiting ReadMrz, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Collects barcodes from the device reader (one) and the PC decoder (until it returns
        /// null). Each buffer has a 4-byte header and a 4-byte CRC removed. Exactly one barcode
        /// DataCaptured event is raised per call, carrying the array or null.
        /// </summary>
        private void ReadBarcode(DocumentSide side)
        {
            Log.Debug("CalrefenReader: Entering ReadBarcode");
            Stopwatch sw = Stopwatch.StartNew();
            List<BarcodeData> barcodes = new List<BarcodeData>();
            DocumentBarcodeType pcType = DocumentBarcodeType.Undefined;
            try
            {
                if (deviceBarcodeSupported)
                {
                    byte[] barcode = Calrefen.FullPage.Api.GetBarcode();
                    if (barcode != null)
                    {
                        pcType = GetBarcodeType(barcode);
                        if (barcode != null)
                        {
                            // The payload sits between the header and the CRC: a 20-byte buffer
                            // gives 12 bytes copied from offset 4. A buffer shorter than 8 bytes
                            // gives a negative size, which throws into the catch below; barcodes
                            // already collected are still sent.
                            int capacity = barcode.GetLength(0) - 4 - 4; //prepended header, appended CRC
                            byte[] oData = new byte[capacity];
                            Buffer.BlockCopy(barcode, 4, oData, 0, capacity);

                            BarcodeData data = new BarcodeData(side, pcType, SizeF.Empty, oData);

                            barcodes.Add(data);
                        }

                    }

                }
                if (deviceBarcodePCSupported)
                {
                    byte[] barcodePC;
                    barcodePC = Calrefen.FullPage.Api.GetBarcodePc();
                    while (barcodePC != null)
                    {
                        DocumentBarcodeType curType = GetBarcodeType(barcodePC);
                        int capacity = barcodePC.GetLength(0) - 4 - 4; //prepended header, appended CRC
                        byte[] oData = new byte[capacity];
                        Buffer.BlockCopy(barcodePC, 4, oData, 0, capacity);
                        // PC barcodes of the same type as the device barcode are skipped. pcType
                        // stays Undefined when there is no device barcode, so PC barcodes of
                        // undefined type are skipped too.
                        if (curType != pcType)
                        {
                            BarcodeData data = new BarcodeData(side, curType, SizeF.Empty, oData);
                            barcodes.Add(data);
                        }
                        barcodePC = Calrefen.FullPage.Api.GetBarcodePc();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "CalrefenReader Failed to barcode using the device library");
            }
            sw.Stop();
            if (barcodes.Count > 0)
            {
                m_BarcodeDataCaptured = true;
                FireDataCaptured(ReaderDataType.Barcode, "BARCODE", barcodes.ToArray());
            }
            else
            {
                // no barcode found, return null to dequeue the capture message
                FireDataCaptured(ReaderDataType.Barcode, "BARCODE", null);
            }
            Log.Debug("CalrefenReader: ReadBarcode found {0} barcodes, side {1}", barcodes.Count, side);
            Log.Debug("CalrefenReader: Exiting ReadBarcode, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// The type code is read from byte 2 of the header, so the buffer needs at least three
        /// bytes. Codes not listed map to Undefined.
        /// </summary>
        private static DocumentBarcodeType GetBarcodeType(byte[] data)
        {
            DocumentBarcodeType type = DocumentBarcodeType.Undefined;
            type = DocumentBarcodeType.Undefined;
            byte code = 0;

            // PC Version: Type marked in header with capitals, 
            code = (byte)data.GetValue(2);
            switch (code)
            {
                case 122://Z 
                    type = DocumentBarcodeType.PDF417;
                    break;
                case 81://= Q
                    type = DocumentBarcodeType.QR;
                    break;
                case 76://L
                    type = DocumentBarcodeType.Code128;
                    break;
                case 100://d
                    type = DocumentBarcodeType.DataMatrix;
                    break;
                case 67://C   
                    type = DocumentBarcodeType.Code39;
                    break;
                case 65://A
                    type = DocumentBarcodeType.Aztec;
                    break;
                case 69:    //E
                    type = DocumentBarcodeType.Code93;
                    break;
                case 73: //I
                    type = DocumentBarcodeType.ITF;
                    break;
                case 82: //R
                    type = DocumentBarcodeType.MicroPDF417;
                    break;
                case 83: //S
                    type = DocumentBarcodeType.Codabar;
                    break;
                default:
                    type = DocumentBarcodeType.Undefined;
                    break;
            }
            return type;
        }

        /// <summary>
        /// By default the LED change is queued on the device worker and added to m_DeviceTasks, so
        /// capture completion also waits for it; with the last argument false it runs directly on
        /// the caller's thread.
        /// </summary>
        private void SetDeviceLED(LedColor color, uint onPeriod = 3000, uint offPeroid = 0, uint repeat = 1, bool flash = false, bool bRunInDeviceWorker = true)
        {
            Log.Debug("CalrefenReader: SetDeviceLed color {0}", color);

            if (bRunInDeviceWorker)
            {
                lock (m_DeviceTasks)
                {
                    m_DeviceTasks.Add(m_DeviceWorker.QueueTask(() => SetHWDeviceLed(color, onPeriod, offPeroid, repeat, flash)));
                }
            }
            else
            {
                SetHWDeviceLed(color, onPeriod, offPeroid, repeat, flash);
            }
        }

        /// <summary>
        /// Total duration is (on + off) × repeat: the defaults 3000, 0 and 1 give a 3000 ms steady
        /// light. flash selects blinking. A library error is logged and not rethrown.
        /// </summary>
        private static void SetHWDeviceLed(LedColor color, uint onPeriod, uint offPeroid, uint repeat, bool flash)
        {
            global::Calrefen.FullPage.LedSettings ledSettings;
            ledSettings = new Calrefen.FullPage.LedSettings();

            LedUsage ledUsage = (flash) ? LedUsage.Blinking : LedUsage.Constant;
            ledSettings.Color = color;
            ledSettings.Duration = (int)((offPeroid + onPeriod) * repeat);
            ledSettings.HighTime = (int)onPeriod;
            ledSettings.LowTime = (int)offPeroid;
            ledSettings.Usage = ledUsage;
            ledSettings.Enabled = true;

            try
            {
                Calrefen.FullPage.Api.SetStatusLed(true, ledSettings);
                Calrefen.FullPage.Api.UseStatusLed(true);
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "CalrefenReader Failed to set device led");
            }

        }

        /// <summary>
        /// Buzzer use is limited to whitelisted models; the request is queued on the device worker
        /// and tracked like LED changes.
        /// </summary>
        private void SetBuzzer(int onInterval, int offInterval, int repeat)
        {
            if(!isOmniaBlockDeviceType)
            {
                return;
            }
            lock (m_DeviceTasks)
            {
                m_DeviceTasks.Add(m_DeviceWorker.QueueTask(() => SetHWBuzzer(onInterval, offInterval, repeat)));
            }
        }

        /// <summary>
        /// Duration follows the same rule as the LED: 100 on, 100 off, repeated 2 times gives 400
        /// ms, at a volume setting of 255.
        /// </summary>
        private static void SetHWBuzzer(int onInterval, int offInterval, int repeat)
        {
            // buzzer on
            Calrefen.FullPage.Api.SetBuzzer(new Calrefen.FullPage.BuzzerSettings()
            {
                Volume = 255,
                Duration = (onInterval + offInterval) * repeat,
                HighTime = onInterval,
                LowTime = offInterval
            });
            Calrefen.FullPage.Api.UseBuzzer();
        }

        /// <summary>
        /// Ignored on non-whitelisted models. A timeout of 0 sets the colour and leaves it; a
        /// positive timeout shows it for that long and then returns to the default colour.
        /// </summary>
        private void SetExtDeviceLed(LedColor color, int timeout, bool bRunInDeviceWorker = true)
        {
            if (!isOmniaBlockDeviceType)
            {
                return;
            }

            Log.Debug("CalrefenReader: SetExtDeviceLed color {0}", color);

            if (bRunInDeviceWorker)
            {
                lock (m_DeviceTasks)
                {
                    m_DeviceTasks.Add(m_DeviceWorker.QueueTask(() => SetHWExtDeviceLed(color, timeout)));
                }
            }
            else
            {
                SetHWExtDeviceLed(color, timeout);
            }
        }

        /// <summary>
        /// Blocks the calling thread for roughly (on + off) × repeat milliseconds. With a positive
        /// on-period each cycle shows the colour and falls back to the default colour; with 0 the
        /// colour is just set repeat times and stays.
        /// </summary>
        private static void SetHWExtDeviceLed(LedColor color, int onPeroid, int offPeriod = 0, int repeat = 1)
        {
            for (int i = 0; i < repeat; i++)
            {
                Calrefen.FullPage.Api.SetExtStatusLed(color);
                if (onPeroid > 0)
                {
                    Thread.Sleep(onPeroid);
                    Calrefen.FullPage.Api.SetExtStatusLed(onDefualtColor);
                    if (offPeriod > 0)
                    {
                        Thread.Sleep(offPeriod);
                    }
                }
            }

        }

        /// <summary>
        /// Matches the model name against each whitelist entry by prefix, and switches the external
        /// LED off when one matches. Any exception, including one from a null model name, results
        /// in false.
        /// </summary>
        private bool CheckForOmniaBlockDeviceType()
        {
            try
            {
                isOmniaBlockDeviceType = false;

                string devicemodel = Calrefen.FullPage.Api.GetPropertyString(Calrefen.FullPage.PropertyKey.ModelName);

                foreach (string value in m_Settings.OmniaDeviceWhiteList)
                {
                    if (devicemodel.StartsWith(value))
                    {
                        isOmniaBlockDeviceType = true;
                    }
                }
                if (isOmniaBlockDeviceType)
                {
                    Calrefen.FullPage.Api.SetExtStatusLed(Calrefen.FullPage.LedColor.Off);
                }
            }
            catch (Exception ex)
            {
                Log.Debug(ex, "CalrefenReader NOT Omnia or Block device type, Ext Leds will not be used");
                isOmniaBlockDeviceType = false;
            }
            return isOmniaBlockDeviceType;
        }


        /// <summary>
        /// Falls back to "NA" when the property read fails. The serial number is also stored on the
        /// base reader here, in addition to OnOpen's own call.
        /// </summary>
        private string GetDeviceSerialNuber()
        {
            string serno = "NA";
            try
            {
                serno = Calrefen.FullPage.Api.GetProperty(Calrefen.FullPage.PropertyKey.SerialNumber, "NA");
                SetDeviceSerialNumber(serno);
                Log.Info("Calrefen device : Device Name = {0}, Serial number = {1}", this.DeviceName, serno);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "CalrefenReader: Error retrieving device serial number");
            }
            return serno;
        }

        /// <summary>
        /// Disposes the base first, then the worker threads, the cropping helper and both wait
        /// events, setting each field to null so a second Dispose skips them.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (m_ChipThread != null)
            {
                m_ChipThread.Dispose();
                m_ChipThread = null;
            }

            if (m_CompleteThread != null)
            {
                m_CompleteThread.Dispose();
                m_CompleteThread = null;
            }

            if (m_CropRotateDeskew != null)
            {
                m_CropRotateDeskew.Dispose();
                m_CropRotateDeskew = null;
            }

            if (m_DataAccessKeyEvent != null)
            {
                m_DataAccessKeyEvent.Dispose();
                m_DataAccessKeyEvent = null;
            }

            if (m_DataGroupsCollectedEvent != null)
            {
                m_DataGroupsCollectedEvent.Dispose();
                m_DataGroupsCollectedEvent = null;
            }

            if (m_DeviceThread != null)
            {
                m_DeviceThread.Dispose();
                m_DeviceThread = null;
            }

            if (m_EventThread != null)
            {
                m_EventThread.Dispose();
                m_EventThread = null;
            }
        }

        /// <summary>
        /// Static count of open instances, shared by all readers; OnEnumerateDevices returns null
        /// while it is above zero.
        /// </summary>
        static private int m_openDevices = 0;

        /// <summary>
        /// Static handler for external alert commands; it calls the hardware directly on the
        /// caller's thread, not through the device worker. First the command is adjusted: Blink
        /// with zero on and off periods becomes On, a repeat of 0 becomes 1, and Off forces
        /// offColor. For example, an LED Blink with 0, 0, 0 becomes a steady LED with repeat 1 and
        /// a duration of 0.
        /// </summary>
        public static void RunExtAlertCtrlCallback(ExtAlertCommand extAlertCommand)
        {
            if ((extAlertCommand.onPeriod + extAlertCommand.offPeriod) == 0 && extAlertCommand.constant == AlertConstant.Blink)
            {
                extAlertCommand.constant = AlertConstant.On;
            }
            if (extAlertCommand.repeat == 0)
            {
                extAlertCommand.repeat = 1;
            }

            if (extAlertCommand.constant == AlertConstant.Off)
            {
                extAlertCommand.color = offColor;
            }

            switch (extAlertCommand.alertType)
            {
                case ExtAlertType.Buzzer:
                    SetHWBuzzer((int)extAlertCommand.onPeriod, (int)extAlertCommand.offPeriod, (int)extAlertCommand.repeat);
                    break;
                case ExtAlertType.Led:
                    SetHWDeviceLed(extAlertCommand.color, extAlertCommand.onPeriod, extAlertCommand.offPeriod, extAlertCommand.repeat, ((extAlertCommand.constant == AlertConstant.Blink) ? true : false));
                    break;
                case ExtAlertType.ExtLed:
                    SetHWExtDeviceLed(extAlertCommand.color, (int)extAlertCommand.onPeriod, (int)extAlertCommand.offPeriod, (int)extAlertCommand.repeat);
                    break;
                // An Off constant disables the indicators that AuthResult drives, and any other
                // constant turns them back on for every instance.
                case ExtAlertType.IntAuthIndicators:
                    if (extAlertCommand.constant == AlertConstant.Off)
                    {
                        m_DisableInternalAuthInidicators = true;
                    }
                    else
                    {
                        m_DisableInternalAuthInidicators = false;
                    }
                    break;
                default:
                    break;
            }

        }
    }
}
