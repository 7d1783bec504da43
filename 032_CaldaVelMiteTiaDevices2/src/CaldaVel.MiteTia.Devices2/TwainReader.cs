/*
 * Drives TWAIN document scanners as a document reader: it finds and opens TWAIN sources, applies
 * configured capabilities, runs acquisitions, and turns acquired images and magstripe text into
 * ImageCaptured and DataCaptured events. Every call into the TWAIN source manager or a source goes
 * through one static windowed worker thread that all instances share. Each instance also owns a
 * polling thread, for document-insert and device-online checks, and an event thread that fires
 * completion events. A capture runs as OnBeginDocument, OnBeginCapture (which queues the
 * acquisition), any number of OnCaptureImageAsync or OnCaptureDataAsync requests, then
 * OnEndCapture and OnEndDocument. Requests and acquired results meet in two dictionaries of
 * write-once containers, so whichever side arrives second fires the event. Completion, from the
 * source's AcquireCompleted event or from the error path of the begin-capture task, sets
 * m_AcquireCompleted, which the queued end-capture task waits on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using CaldaVel.MiteTia.Common;
using CaldaVel.Common;
using CaldaVel.Common.Devices2;
using CaldaVel.Common.Devices2.Twain;
using CaldaVel.Common.Imaging;
using ImageOperations = CaldaVel.Common.Imaging.ImageOperations;
using CaldaVel.Common.Threading;
using CaldaVel.Common.Windows;

namespace CaldaVel.MiteTia.Devices2
{
    /// <summary>
    /// Implements a <see cref="T:CaldaVel.MiteTia.DocumentReader" /> object based on the TWAIN industry standard
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class TwainReader : DocumentReaderImpl
    {
        /// <summary>
        /// Prefix put in front of every enumerated source name, so the enumerated name has the form
        /// "TwainReader/&lt;source name&gt;". TwainThread_Open removes everything up to the first
        /// slash to get the TWAIN source name back.
        /// </summary>
        private const string deviceClass = "TwainReader";
        /// <summary>
        /// The only data identifier that Source_AcquireCompleted stores magstripe text under. A
        /// magstripe request with any other identifier is never filled by the acquisition and only
        /// gets a null through FireAllPendingCaptures.
        /// </summary>
        private const string magstripeDataIdentifier = "MAGSTRIPE";
        /// <summary>
        /// The online reading from the previous TwainThread_GetDeviceOnline call. It lets a later
        /// "offline" reading be overruled while a document is still sensed in the feeder.
        /// </summary>
        private bool m_IsOnline;

        #region --- Nested Classes ---

        /// <summary>
        /// Dictionary key for one requested or acquired image. Two keys are equal when the side and
        /// the light spectrum match; the lighting axis and any other DocumentLighting details are
        /// left out of Equals.
        /// </summary>
        [DebuggerDisplay("Side={Side}, Lighting={Lighting}")]
        private class ImageKey
        {
            public DocumentSide Side { get; private set; }
            public DocumentLighting Lighting { get; private set; }

            public ImageKey(DocumentSide side, DocumentLighting lighting)
            {
                Side = side;
                Lighting = lighting;
            }

            /// <summary>
            /// Returns false for null or for any object that is not an ImageKey, so a key never
            /// equals a value of another type.
            /// </summary>
            public override bool Equals(object obj)
            {
                var result = false;

                var other = obj as ImageKey;

                if (other != null)
                {
                    result = Side == other.Side
                          && Lighting.Spectrum == other.Lighting.Spectrum;
                }

                return result;
            }

            public override int GetHashCode()
            {
                return (Side.ToString() + Lighting.ToString()).GetHashCode();
            }
        }

        /// <summary>
        /// Write-once slot for one image. Only the first SetBitmap call stores a value, and a
        /// stored null still counts as set. This lets "no image" be recorded once so that later
        /// acquired bitmaps for the same key are ignored.
        /// </summary>
        private class ImageContainer
        {
            public FastBitmap Bitmap { get; private set; }
            public bool IsBitmapSet { get; private set; }

            public void SetBitmap(FastBitmap bitmap)
            {
                // Locks the container itself, so a capture request and the image-acquired handler
                // cannot both see IsBitmapSet as false and both write.
                lock (this)
                {
                    if (!IsBitmapSet)
                    {
                        Bitmap = bitmap;
                        IsBitmapSet = true;
                    }
                }
            }
        }

        /// <summary>
        /// Dictionary key for one requested or acquired data item. It matches on both the data type
        /// and the identifier string, using ordinal string equality, so a null identifier only
        /// matches another null.
        /// </summary>
        [DebuggerDisplay("DataType={DataType}, DataIdentifier={DataIdentifier}")]
        private class DataKey
        {
            public ReaderDataType DataType { get; private set; }
            public string DataIdentifier { get; private set; }

            public DataKey(ReaderDataType dataType, string dataIdentifier)
            {
                DataType = dataType;
                DataIdentifier = dataIdentifier;
            }

            public override bool Equals(object obj)
            {
                var result = false;

                var other = obj as DataKey;

                if (other != null)
                {
                    result = DataType == other.DataType
                          && DataIdentifier == other.DataIdentifier;
                }

                return result;
            }

            public override int GetHashCode()
            {
                return (DataType.GetHashCode().ToString() + DataIdentifier).GetHashCode();
            }
        }

        /// <summary>
        /// Write-once slot for captured data, with the same first-writer-wins rule as
        /// ImageContainer. A stored null counts as set, which marks the request as answered with no
        /// data.
        /// </summary>
        private class DataContainer
        {
            public byte[] Data { get; private set; }
            public bool IsDataSet { get; private set; }

            public void SetData(byte[] data)
            {
                lock (this)
                {
                    if (!IsDataSet)
                    {
                        Data = data;
                        IsDataSet = true;
                    }
                }
            }
        }

        #endregion

        #region --- Static Members ---

        // TWAIN condition codes handled by this reader
        private const short ConditionCodeNoMedia = 5;
        /// <summary>
        /// TWAIN condition codes that TwainThread_BeginCapture and TwainThread_TryEject test to
        /// decide whether a failed acquisition or eject can be recovered or has to be reported.
        /// </summary>
        private const short ConditionCodeFailure = 20;
        private const short ConditionCodeSeqError = 23;
        private const short ConditionCodeCaptureCancelled = -32767;

        // TWAIN capabilities used by this reader
        private const TwCap CapFeederLoaded = TwCap.CAP_FEEDERLOADED;
        /// <summary>
        /// Capability identifiers passed to the source. The three cast values are device-specific
        /// capabilities, used for fill-images resolution during open, calibration state in
        /// IsDeviceCalibrated, and the sensor register in TwainThread_GetFeederState.
        /// </summary>
        private const TwCap CapClearPage = TwCap.CAP_CLEARPAGE;
        private const TwCap CapDeviceOnline = TwCap.CAP_DEVICEONLINE;
        private const TwCap CapAutoScan = TwCap.CAP_AUTOSCAN;
        private const TwCap CapDuplex = TwCap.CAP_DUPLEX;
        private const TwCap CapDuplexEnabled = TwCap.CAP_DUPLEXENABLED;
        private const TwCap CapSerialNumber = TwCap.CAP_SERIALNUMBER;
        private const TwCap CapAcuFillImagesResolution = (TwCap)0xA026;
        private const TwCap CapAcuFillCalibrate = (TwCap)0xBE00;
        private const TwCap CapAcupSensor = (TwCap)0xEC47;

        // Sensor status bits reported through the feeder loaded capability
        private const int SensorPINL = 0x0003;
        /// <summary>
        /// Bit masks tested against the integer that CapFeederLoaded returns on ID15xx devices.
        /// SensorJamMask gathers the bits whose presence is treated as a jam. Worked example: a
        /// reading of 0x0010 gives 0x0010 &amp; 0x04FC = 0x0010, which is non-zero, so it counts as
        /// jammed.
        /// </summary>
        private const int SensorPMID2 = 0x0004;
        private const int SensorPEXIT = 0x0010;
        private const int SensorPMID1 = 0x0020;
        private const int SensorPCISF = 0x0040;
        private const int SensorPCISR = 0x0080;
        private const int SensorFWHANG = 0x0100;
        private const int SensorDISCON = 0x0200;
        private const int SensorPMID3 = 0x0400;
        private const int SensorSHUTL = 0x0800;
        private const int SensorSHUTO = 0x1000;
        private const int SensorJamMask = 0x04FC;

        // Sensor status bits reported through the sensor capability
        private const int AcupSensorDocumentPresent = 0x0001;
        /// <summary>
        /// Bits of the integer returned by the sensor capability on ID1xx devices that report it. A
        /// document counts as loaded only when the present bit is set and the jammed bit is clear.
        /// </summary>
        private const int AcupSensorJammed = 0x0002;

        /// <summary>
        /// Static state shared by every reader instance. The first constructor starts one thread
        /// running the windowed worker, which owns the window that TWAIN messages are hooked to.
        /// m_OpenSources holds the product names of sources opened by any instance, and enumeration
        /// returns nothing while it is non-empty.
        /// </summary>
        private static AssignableWorkerThread m_TwainThread = null;
        private static FormsWindowedDelegateWorker m_TwainWorker = new FormsWindowedDelegateWorker { Name = "Twain Windowed Delegate Worker" };
        private static TwainSourceManager m_SourceManager = null;
        private static IList<string> m_OpenSources = new List<string>();

        /// <summary>
        /// Process-wide teardown. It closes the shared source manager first, then stops the shared
        /// thread with a 10-second limit and clears the static thread and worker references.
        /// </summary>
        public static void Shutdown()
        {
            Log.Info("TwainReader shutting down");
            CloseSourceManager();

            if (m_TwainThread != null)
            {
                m_TwainThread.Stop(10000, true);
                m_TwainThread.Dispose();
                m_TwainThread = null;
                m_TwainWorker = null;
            };

            Log.Info("TwainReader shutdown complete");
        }


        #endregion

        #region --- Construction ---

        /// <summary>
        /// Initializes a new instance of <see cref="TwainReader" />.
        /// </summary>
        public TwainReader()
        {
            // Per-instance workers. Document detection polls every 250 ms and device-online checks
            // poll every 1000 ms, both on the same polling thread. Events are fired from a
            // separate event thread, so slow handlers do not hold up TWAIN calls or polling.
            m_PollingThread = new AssignableWorkerThread { Name = "Twain Polling Thread" };
            m_DocumentDetectPollingWorker = new PollingWorker { Name = "Twain Document Detect Worker", PollingInterval = 250 };
            m_DeviceOnlinePollingWorker = new PollingWorker { Name = "Twain Device Online Worker", PollingInterval = 1000 };
            m_EventThread = new AssignableWorkerThread { Name = "Twain Event Thread" };
            m_EventWorker = new DelegateWorker { Name = "Twain Event Worker" };
            m_Settings = new TwainReaderSettings();
            m_AcquireCompleted = new ManualResetEvent(false);
            m_Images = new Dictionary<ImageKey, ImageContainer>();
            m_Data = new Dictionary<DataKey, DataContainer>();

            // Only the first instance creates and starts the shared TWAIN thread; later instances
            // reuse it together with m_TwainWorker.
            if (m_TwainThread == null)
            {
                m_TwainThread = new AssignableWorkerThread { Name = "Twain Reader Source Manager Thread" };
                m_TwainThread.Add(m_TwainWorker);
                m_TwainThread.Start();
            }

            m_IsOnline = false;

            // Poll handlers are attached before the workers go onto the polling thread. The
            // threads themselves are started later, at the end of TwainThread_Open.
            m_DocumentDetectPollingWorker.Poll += new EventHandler(DocumentDetectionPollingWorker_Poll);
            m_DeviceOnlinePollingWorker.Poll += new EventHandler(DeviceOnlinePollingWorker_Poll);

            m_PollingThread.Add(m_DocumentDetectPollingWorker);
            m_PollingThread.Add(m_DeviceOnlinePollingWorker);
            m_EventThread.Add(m_EventWorker);

            // Reports a contact sensor with measured resolution to the base class for every TWAIN
            // device, whatever model is opened.
            base.SensorType = SensorType.Contact;
            base.MeasuredResolution = true;
        }

        #endregion

        #region --- DocumentReader Implementation ---

        /// <summary>
        /// Model chosen in TwainThread_Open by case-insensitive comparison of the source name. It
        /// controls the acquire timeout, serial-number handling, duplex support, image support,
        /// magstripe support and calibration checks; any name that is not recognised becomes
        /// Generic.
        /// </summary>
        private enum DeviceType
        {
            ID1xx,
            ID15xx,
            WiseScan400,
            WIS1000,
            ScanShell800R,
            ScanShell800NR,
            ScanShell800DX,
            ScanShell800DXN,
            ScanShell3100D,
            ScanShell3100DN,
            ScanShell1000B,
            ScanShell1000NB,
            ScanShell1000C,
            ScanShell2000R,
            ScanShell2000NR,
            ID120,
            Generic
        }

        /// <summary>
        /// Optional features found while opening. CapSensor is set only for ID1xx sources that
        /// report the sensor capability. AutoScan, FirmwareReset and Purge are set only for ID15xx
        /// with a data source version of at least 1.3.2013.821.
        /// </summary>
        [Flags]
        private enum DeviceCapability
        {
            None = 0,
            AutoScan = 1,
            CapSensor = 2,
            FirmwareReset = 4,
            Purge = 8
        }

        /// <summary>
        /// Tracks which pass of a document is being acquired. GetImageKeyFromIndex uses it to label
        /// single-sided images as front or back. OnePass means the duplex source returns both sides
        /// in one acquisition.
        /// </summary>
        private enum DuplexCaptureState
        {
            None,
            OnePass,
            FrontPass,
            BackPass
        }

        /// <summary>
        /// Result of TwainThread_GetFeederState. Jammed is only produced on the ID15xx sensor path.
        /// </summary>
        private enum FeederState
        {
            NotLoaded,
            Loaded,
            Jammed
        }

        /// <summary>
        /// Open TWAIN source. It is set only after source.Open succeeds and is cleared by
        /// TwainThread_Close, so it is null while the reader is closed.
        /// </summary>
        private TwainSource m_Source;
        private TwainReaderSettings m_Settings;
        private DeviceType m_DeviceType;
        private int m_DeviceRevision;
        private bool m_DeviceClosing = false;
        /// <summary>
        /// Manual-reset event, reset in OnBeginCapture and set when acquisition finishes or fails.
        /// TwainThread_EndCapture waits on it for at most m_AcquireTimeout milliseconds.
        /// </summary>
        private ManualResetEvent m_AcquireCompleted;
        private int m_AcquireTimeout;
        /// <summary>
        /// Error from the current acquisition, or null. While it is non-null, new capture requests
        /// are answered at once with null, and TwainThread_EndCapture reports it as the last device
        /// error unless the device is jammed.
        /// </summary>
        private Exception m_AcquiredException;
        private bool m_AutoDocumentDetect;
        /// <summary>
        /// Set in OnBeginDocument and advanced in OnBeginCapture, as described on
        /// DuplexCaptureState.
        /// </summary>
        private DuplexCaptureState m_DuplexCaptureState;
        /// <summary>
        /// Per-capture rendezvous tables. Both are cleared in OnBeginCapture and are locked on the
        /// dictionary object itself for every access, from capture requests, acquisition handlers
        /// and FireAllPendingCaptures.
        /// </summary>
        private Dictionary<ImageKey, ImageContainer> m_Images;
        private Dictionary<DataKey, DataContainer> m_Data;
        /// <summary>
        /// Started in OnBeginDocument and stopped in Source_AcquireCompleted. Its elapsed time is
        /// logged as the total acquire time.
        /// </summary>
        private Stopwatch m_DocumentTimer;
        private CropRotateDeskew m_CropRotateDeskew;
        private Version m_DataSourceVersion;
        private Version m_APIVersion;
        private string m_FirmwareVersion;
        /// <summary>
        /// Combination of DeviceCapability flags found while opening. Nothing in the shown code
        /// clears it.
        /// </summary>
        private DeviceCapability m_DeviceCapabilities;

        private bool m_DuplexEnabled;
        private bool m_DuplexSupported;


        /// <summary>
        /// End-capture task queued on the event worker. OnEndDocument waits up to 30 seconds for
        /// its signal and then drops the reference.
        /// </summary>
        private IDelegateTask m_CaptureCompleteTask;

        /// <summary>
        /// Polling thread and event thread owned by this instance. Both are stopped with a
        /// 10-second limit in OnClose and disposed in Dispose.
        /// </summary>
        private AssignableWorkerThread m_PollingThread;
        private PollingWorker m_DocumentDetectPollingWorker;
        private PollingWorker m_DeviceOnlinePollingWorker;
        private AssignableWorkerThread m_EventThread;
        private DelegateWorker m_EventWorker;


        /// <summary>
        /// Gets a string containing internal device versions and other
        /// device-specific information.
        /// </summary>
        public override string DeviceVersion
        {
            // Returns an empty string while the reader is not open. Otherwise it returns
            // "name=value;" pairs, for example "API Version=...;Data source version=...;Firmware
            // version=...;Hardware revision=3;", adding the product version when a source is held.
            // The version fields stay null, and print empty, for devices other than ID15xx.
            get
            {
                var version = string.Empty;

                if (IsOpen)
                {
                    // Add the detected hardware revision to the developer info

                    var builder = new StringBuilder();
                    builder.AppendFormat("API Version={0};", m_APIVersion);
                    builder.AppendFormat("Data source version={0};", m_DataSourceVersion);
                    builder.AppendFormat("Firmware version={0};", m_FirmwareVersion);
                    builder.AppendFormat("Hardware revision={0};", m_DeviceRevision);

                    if (m_Source != null)
                    {
                        builder.AppendFormat("Product version={0};", m_Source.ProductVersion);
                    }
                    version = builder.ToString();
                }

                return version;
            }
        }

        /// <summary>
        /// Determine if the abstract device is licensed.
        /// </summary>
        /// <remarks>
        /// This method is called independent of the Open() method to allow
        /// us to determine the license status of a device prior to actually
        /// opening it.
        /// </remarks>
        protected override bool OnIsLicensed()
        {
            // Licensed if any one of the five feature options is enabled. A licensing exception is
            // logged and treated as not licensed instead of being thrown.
            try
            {
                return SoftwareLicense.GetIsFeatureOptionEnabled("Device_ID100_ID200")
                    || SoftwareLicense.GetIsFeatureOptionEnabled("Device_ID15xx")
                    || SoftwareLicense.GetIsFeatureOptionEnabled("Device_WiseScan400")
                    || SoftwareLicense.GetIsFeatureOptionEnabled("Device_WIS1000")
                    || SoftwareLicense.GetIsFeatureOptionEnabled("Device_TWAIN");
            }
            catch (Exception e)
            {
                Log.Warning(e, "TwainReader:  Failed to validate device license");
            }
            return false;
        }

        /// <summary>
        /// Enumerate all device instances or a specific device instance.
        /// </summary>
        /// <param name="deviceSettings">Device Specific Settings XmlElement, may be null if not available.</param>
        /// <remarks>
        /// If the settings element is not null it should be parsed to determine the enumeration criteria.
        /// The instance name (if present) should be appended to the class name (udev)
        /// delimited by a forward slash (ie. &lt;classname&gt;/&lt;instance name&gt;) for each device.
        /// </remarks>
        protected override string[] OnEnumerateDevices(XmlElement deviceSettings)
        {
            // The settings element is loaded before the licence check, so the Source filter used
            // by enumeration reflects these settings. With no licence the method returns null, not
            // an empty array.
            string[] enumeratedDeviceNames = null;

            if (deviceSettings != null)
            {
                m_Settings.LoadConfigData(new ConfigurationNode(deviceSettings));
            }

            if (!SoftwareLicense.GetIsFeatureOptionEnabled("Device_ID100_ID200")
                && !SoftwareLicense.GetIsFeatureOptionEnabled("Device_ID15xx")
                && !SoftwareLicense.GetIsFeatureOptionEnabled("Device_WiseScan400")
                && !SoftwareLicense.GetIsFeatureOptionEnabled("Device_WIS1000")
                && !SoftwareLicense.GetIsFeatureOptionEnabled("Device_TWAIN"))
            {
                //App doesn't have license. No need to go any further
                Log.Debug("TwainReader:  No Twain device licnese, skipping Twain enumration");
                return enumeratedDeviceNames;
            }

            // Enumeration runs on the TWAIN thread. The current suppression state of the log is
            // passed along so that the worker can suppress or resume logging on its own thread to
            // match.
            IDelegateTask task = m_TwainWorker.QueueTaskAndWait(new Func<bool, string[]>(TwainThread_EnumerateDevices), Log.IsSupressed);

            if (task.Error != null)
            {
                throw task.Error;
            }

            enumeratedDeviceNames = task.Result as string[];

            return enumeratedDeviceNames;
        }

        /// <summary>
        /// Open a device instance.
        /// </summary>
        /// <param name="deviceName">name the uses the class and instance name</param>
        /// <param name="deviceSettings">Device Specific Settings XmlElement, may be null if not available.</param>
        protected override void OnOpen(string deviceName, XmlElement deviceSettings)
        {
            Log.Debug("TwainReader:  Entering OnOpen({0})", deviceName);

            // Opening has to finish on the TWAIN thread before the duplex queries below, because
            // those queries read m_DeviceType and m_Source, which the open sets. Any error from a
            // step is rethrown on the caller's thread.
            var task = m_TwainWorker.QueueTaskAndWait(new Action<string, XmlElement>(TwainThread_Open), deviceName, deviceSettings);
            if (task.Error != null)
            {
                throw task.Error;
            }

            var getDuplexSupportedTask = m_TwainWorker.QueueTaskAndWait(new Func<bool>(TwainThread_GetDuplexSupported));
            if (getDuplexSupportedTask.Error != null)
            {
                throw getDuplexSupportedTask.Error;
            }

            m_DuplexSupported = (bool)getDuplexSupportedTask.Result;

            // Duplex enablement is read only when the source supports duplex; otherwise
            // m_DuplexEnabled keeps its previous value.
            if (m_DuplexSupported)
            {
                var getDuplexEnabledTask = m_TwainWorker.QueueTaskAndWait(new Func<bool>(TwainThread_GetDuplexEnabled));
                if (getDuplexEnabledTask.Error != null)
                {
                    throw getDuplexEnabledTask.Error;
                }

                m_DuplexEnabled = (bool)getDuplexEnabledTask.Result;
            }

            Log.Debug("TwainReader:  Exiting OnOpen");
        }

        /// <summary>
        /// Close an open device.  This only applies if <see cref="DocumentReaderImpl.Open()"/>
        /// has been previously called.
        /// </summary>
        /// <remarks>
        /// Implementations should allow calls to this method on an already closed device,
        /// but should not make calls into the DocumentReaderImpl base class.
        /// </remarks>
        protected override void OnClose()
        {
            // Re-entry guard. The online poller calls Close, and the flag keeps a nested or
            // concurrent call from stopping the threads or closing the source a second time.
            if (m_DeviceClosing)
            {
                Log.Debug("TORRADORReader: Avoiding duplicate OnClose access");
                return;
            }

            m_DeviceClosing = true;

            Log.Debug("TwainReader:  Entering OnClose");

            try
            {
                // The state change is made under the same lock that both pollers try to take, so a
                // poll cannot act on InsertDetect or RemoveDetect after auto-detection is switched
                // off.
                lock (this)
                {
                    m_AutoDocumentDetect = false;
                    if (DeviceStatus == DeviceStatus.Online)
                    {
                        SetReaderState(DocumentReaderState.Any, DocumentReaderState.Idle);
                    }
                }
                // The polling and event threads are stopped before the source is closed, so
                // neither a poll nor a queued event handler uses the source once it is released.
                m_PollingThread.Stop(10000, true);
                m_EventThread.Stop(10000, true);
                if (m_CropRotateDeskew != null)
                {
                    m_CropRotateDeskew.Dispose();
                    m_CropRotateDeskew = null;
                }

                // The source is closed on the TWAIN thread. DeviceStatus becomes Closed even when
                // that close throws, because of the finally block.
                var task = m_TwainWorker.QueueTaskAndWait(new Action(TwainThread_Close));
                if (task.Error != null)
                {
                    throw task.Error;
                }
            }
            finally
            {
                DeviceStatus = DeviceStatus.Closed;
            }

            m_DeviceClosing = false;

            Log.Debug("TwainReader:  Exiting OnClose");
        }

        /// <summary>
        /// Suspends the device prior to a virtual dialog being opened for the master CardAcquisitionPlus.
        /// </summary>
        protected override void OnSuspend()
        {
            Log.Debug("TwainReader:  Entering OnSuspend");

            // Polling is suspended first and only then is any detect state returned to Idle, so a
            // poll cannot move the state again in between.
            m_DocumentDetectPollingWorker.Suspend();
            m_DeviceOnlinePollingWorker.Suspend();

            // Only the InsertDetect or RemoveDetect states are left. An Active capture keeps its
            // state while the reader is suspended.
            lock (this)
            {
                if (IsReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect))
                {
                    SetReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect, DocumentReaderState.Idle);
                }
            }

            Log.Debug("TwainReader:  Exiting OnSuspend");
        }

        /// <summary>
        /// Resumes the device after a virtual dialog closes for the master CardAcquisitionPlus application.
        /// </summary>
        protected override void OnResume()
        {
            Log.Debug("TwainReader:  Entering OnResume");
            // When auto-detection is on, the detect state is rebuilt from the feeder: a document
            // already present leads to RemoveDetect, an empty feeder to InsertDetect. Polling
            // resumes only after that, so the first poll sees the correct state.
            lock (this)
            {
                if (AutoDocumentDetect && IsReaderState(DocumentReaderState.Idle))
                {
                    var isDocumentPresent = IsFeederLoaded;
                    SetReaderState(DocumentReaderState.Idle, isDocumentPresent ? DocumentReaderState.RemoveDetect : DocumentReaderState.InsertDetect);
                }
            }
            m_DocumentDetectPollingWorker.Resume();
            m_DeviceOnlinePollingWorker.Resume();
            Log.Debug("TwainReader:  Exiting OnResume");
        }

        /// <summary>
        /// Returns the complete list of <see cref="ReaderDataType">data types</see>
        /// supported by this reader.
        /// </summary>
        protected override ReaderDataType GetSupportedDataTypes()
        {
            Log.Debug("TwainReader:  Entering GetSupportedDataTypes");
            // Every device supports images. Magstripe is added only for the two models whose
            // acquisitions return custom data, which matches IsDataSupported.
            var types = ReaderDataType.Image;

            // Only ID1xx and ID15xx support magstripe capture
            if (m_DeviceType == DeviceType.ID1xx || m_DeviceType == DeviceType.ID15xx)
            {
                types = types | ReaderDataType.Magstripe;
            }
            Log.Debug("TwainReader:  Exiting GetSupportedDataTypes = {0}", types);
            return types;
        }

        /// <summary>
        /// Returns true if the reader needs to be calibrated prior to acquiring an image;
        /// false if it's not necessary.
        /// </summary>
        protected override bool GetCalibrationRequired()
        {
            Log.Debug("TwainReader:  Entering GetCalibrationRequired");
            // Returns the inverse of IsDeviceCalibrated, so only the calibrated-capability models
            // listed there can ever require calibration.
            var required = false;

            // Check to see if device is calibrated or not
            // return true if the device IS NOT calibrated
            // return false if the device IS calibrated
            if (!IsDeviceCalibrated())
            {
                required = true;
            }
            Log.Debug("TwainReader:  Exiting GetCalibrationRequired = {0}", required);
            return required;
        }

        /// <summary>
        /// Returns true AutoDocumentDetect is enabled.  False otherwise.
        /// </summary>
        protected override bool GetAutoDocumentDetect()
        {
            return m_AutoDocumentDetect;
        }

        /// <summary>
        /// Sets AutoDocumentDetect to the specified value.
        /// </summary>
        /// <param name="autoDocumentDetect">
        /// Set to true to enable AutoDocumentDetect, or false to
        /// disable AutoDocumentDetect.
        /// </param>
        protected override void SetAutoDocumentDetect(bool autoDocumentDetect)
        {
            Log.Debug(string.Format("TwainReader:  Entering SetAutoDocumentDetect({0})", autoDocumentDetect));
            // Nothing happens when the value does not change. Enabling moves an Idle reader into
            // RemoveDetect or InsertDetect depending on whether the feeder is loaded; disabling
            // returns either detect state to Idle. An Active reader is left as it is.
            if (m_AutoDocumentDetect != autoDocumentDetect)
            {
                lock (this)
                {
                    m_AutoDocumentDetect = autoDocumentDetect;
                    if (autoDocumentDetect)
                    {
                        if (IsReaderState(DocumentReaderState.Idle))
                        {
                            var documentPresent = IsFeederLoaded;
                            SetReaderState(DocumentReaderState.Idle, documentPresent ? DocumentReaderState.RemoveDetect : DocumentReaderState.InsertDetect);
                        }
                    }
                    else if (IsReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect))
                    {
                        SetReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect, DocumentReaderState.Idle);
                    }
                };
            }
            Log.Debug("TwainReader:  Exiting SetAutoDocumentDetect");
        }


        /// <summary>
        /// Returns the alert indicator setting
        /// </summary>
        protected override bool GetAlertIndicator()
        {
            return false;
        }

        /// <summary>
        /// Turns the document reader alert indicator on or off
        /// </summary>
        /// <param name="value">true to turn the indicator on, false to turn it off</param>
        protected override void SetAlertIndicator(bool value)
        {
            // The alert indicator is not driven on TWAIN devices: only entry and exit are logged,
            // and GetAlertIndicator always reports false.
            Log.Debug("TwainReader:  Entering SetAlertIndicator({0})", value);

            Log.Debug("TwainReader:  Exiting SetAlertIndicator");
        }

        /// <summary>
        /// Check to see is the reader is able to be triggered to capture in general status
        /// like isfeederloaded dont apply to this readers if readers only supports one spectrum
        /// like only infrared
        /// </summary>
        public override bool CanBeTriggered
        {
            get
            {
                // All four values are read before any decision so they can go into the log line.
                // Reading IsFeederLoaded queries the device through the TWAIN thread and updates
                // DocumentInReader as a side effect.
                DeviceStatus deviceStatus = DeviceStatus;
                DocumentReaderState readerstate = ReaderState;
                bool canDeviceBeTriggered = base.CanBeTriggered;
                bool isFeederloaded = IsFeederLoaded;

                // Triggering needs the Opened status and the base check. The feeder is then
                // ignored when settings say there is no feeder, or for WiseScan400 and Generic
                // devices. Otherwise a document has to be sensed.
                if (deviceStatus == DeviceStatus.Opened && canDeviceBeTriggered)
                {
                    //this readers dont have feeders so we should assume that is ok
                    if (!m_Settings.HasFeeder || isFeederloaded || m_DeviceType == DeviceType.WiseScan400 || m_DeviceType == DeviceType.Generic)
                    {
                        return true;
                    }
                }

                Log.Debug("TwainReader:  Source '{0}' cannot be triggered, status={1}, state={2}, feeder loaded={3}"
                          , base.DeviceName
                          , deviceStatus
                          , readerstate
                          , isFeederloaded);

                return false;
            }
        }

        protected override bool GetDuplexEnabled()
        {
            return m_DuplexEnabled;
        }

        protected override bool GetDuplexSupported()
        {
            return m_DuplexSupported;
        }

        protected override void SetDuplexEnabled(bool duplexEnabled)
        {
            // When duplex is supported the call is passed to TwainThread_SetDuplexEnabled, which
            // has an empty body, so m_DuplexEnabled is not changed by this setter.
            if (GetDuplexSupported())
            {
                //This twain device(scanshell reader) doesnt accept this configuration.  They do the duplex scan when making image scan request.
                var task = m_TwainWorker.QueueTaskAndWait(new Action<bool>(TwainThread_SetDuplexEnabled), duplexEnabled);
                if (task.Error != null)
                {
                    throw task.Error;
                }
            }
        }

        /// <summary>
        /// Requests the native device cancel the current document.
        /// Called internally when Cancel or CancelDocument is called.
        /// </summary>
        protected override void OnCancelDocument()
        {
            Log.Debug("TwainReader:  OnCancelDocument called");

            // Clears the tasks queued on the shared TWAIN worker, which can include a pending
            // begin-capture task. This affects the queue for every reader instance, because the
            // worker is static.
            m_TwainWorker.Clear();

            Log.Debug("TwainReader:  OnCancelDocument completed");
        }

        /// <summary>
        /// Begin a document capture session.
        /// Prepares the class for document processing by readying
        /// internal data structures and setting the abstract state
        /// to Active.
        /// Native device resources are not required as this is
        /// called in addition to OnBeginCapture(), OnEndCapture(), etc.
        /// </summary>
        protected override void OnBeginDocument()
        {
            Log.Debug("TwainReader:  OnBeginDocument called");

            // Any Idle or detect state becomes Active for the length of the document. The document
            // timer starts here and is stopped when the source reports acquisition complete.
            SetReaderState(DocumentReaderState.Idle | DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect, DocumentReaderState.Active);
            m_DocumentTimer = Stopwatch.StartNew();
            // A supported and enabled duplex device gets both sides in one pass. Otherwise the
            // state starts at None, so the first OnBeginCapture labels images as front and a
            // second one labels them as back.
            m_DuplexCaptureState = (DuplexSupported && DuplexEnabled) ? DuplexCaptureState.OnePass : DuplexCaptureState.None;

            Log.Debug("TwainReader:  OnBeginDocument completed");
        }

        /// <summary>
        /// End a document capture session.
        /// </summary>
        /// <remarks>
        /// Called from EndDocument.  Prepares the class for document processing
        /// by ending its document tracking and setting the abstract state
        /// to Idle.
        /// Native device resources are not required as this is
        /// called in addition to OnBeginCapture(), OnEndCapture(), etc.
        /// </remarks>
        protected override void OnEndDocument()
        {
            Log.Debug("TwainReader:  Entering OnEndDocument");

            var stopwatch = Stopwatch.StartNew();

            // Waits for the end-capture task queued by OnEndCapture, so the document does not end
            // while completion events are still pending. After 30 seconds a timeout error is
            // recorded and the task is dropped anyway.
            if (m_CaptureCompleteTask != null)
            {
                if (!m_CaptureCompleteTask.Signal.WaitOne(TimeSpan.FromSeconds(30)))
                {
                    SetLastDeviceError(new CaldaVelException("TwainReader:  Timeout exceeded waiting for queued capture complete task"));
                }

                m_CaptureCompleteTask = null;
            }

            stopwatch.Stop();

            Log.Debug("TwainReaderImpl:  Exiting OnEndDocument [{0} ms]", stopwatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Start a capture session after all concrete methods have been called.
        /// Called internally from AsyncImageFlow and AsyncDataFlow.
        /// </summary>
        protected override void OnBeginCapture()
        {
            Log.Debug("TwainReader:  Entering OnBeginCapture");

            // Worked sequence for a single-sided document: None becomes FrontPass on the first
            // capture and BackPass on the second, and BackPass stays as it is after that. OnePass
            // is never changed, so duplex images keep the labels of GetImageKeyFromIndex.
            if (m_DuplexCaptureState == DuplexCaptureState.None)
            {
                m_DuplexCaptureState = DuplexCaptureState.FrontPass;
            }
            else if (m_DuplexCaptureState == DuplexCaptureState.FrontPass)
            {
                m_DuplexCaptureState = DuplexCaptureState.BackPass;
            }

            // The previous error and all previous requests and results are dropped before the
            // acquisition is queued. Requests made from here on meet only this capture's images.
            m_AcquiredException = null;
            lock (m_Images)
            {
                m_Images.Clear();
            }

            lock (m_Data)
            {
                m_Data.Clear();
            }

            // The event is reset before the acquisition is queued, so a completion from this
            // capture cannot be confused with an earlier one. QueueTask returns immediately; the
            // acquisition runs on the TWAIN thread.
            m_AcquireCompleted.Reset();
            m_TwainWorker.QueueTask(new Action(TwainThread_BeginCapture));

            Log.Debug("TwainReader:  Exiting OnBeginCapture");
        }

        /// <summary>
        /// End a capture session after all concrete methods have been called.
        /// </summary>
        protected override void OnEndCapture()
        {
            Log.Debug("TwainReader:  Entering OnEndCapture");

            // The end-capture work, which waits for the acquisition and fires CaptureCompleted, is
            // queued on this instance's event worker, so the host is not blocked. OnEndDocument
            // later waits for that task.
            var stopwatch = Stopwatch.StartNew();

            // Allow our host application to complete before proceeding

            // Complete the task asynchronously so the host can continue while
            // we wait the completion of acquisition.

            m_CaptureCompleteTask = m_EventWorker.QueueTask(new Action(TwainThread_EndCapture));

            stopwatch.Stop();

            Log.Debug("TwainReader:  Exiting OnEndCapture [{0} ms]", stopwatch.ElapsedMilliseconds);
        }

        protected override bool OnCompareLighting(DocumentLighting lighting1, DocumentLighting lighting2)
        {
            // Two lightings count as the same when their spectrum matches, which is the same rule
            // ImageKey.Equals uses.
            return lighting1.Spectrum == lighting2.Spectrum;
        }

        /// <summary>
        /// Synchronously capture a bitmap image.
        /// Returned bitmap should be for the specified lighting and have the specifed settings.
        /// </summary>
        /// <param name="side">Document side</param>
        /// <param name="lighting">Specific lighting to use when scanning</param>
        /// <param name="settings">Scan settings for the resulting image. e.g. individually processed or composite</param>
        /// <returns>Captured image</returns>
        protected override FastBitmap OnCaptureImage(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings)
        {
            // Only the asynchronous path is implemented, because images arrive through source
            // events during acquisition.
            throw new NotSupportedException("Synchronous image capture is not supported for TwainReader");
        }

        /// <summary>
        /// Asynchronously capture a bitmap image.
        /// </summary>
        /// <param name="side">Document side</param>
        /// <param name="lighting">Specific lighting to use when scanning</param>
        /// <param name="settings">Scan settings for the resulting image. e.g. individually processed or composite</param>
        /// <remarks>
        /// <para>
        /// Called internally by CaptureImageAsync and AsyncImageFlow. This method should not raise any capture events
        /// before returning to its caller.
        /// </para>
        /// <para>
        /// This method should invoke the <see cref="DocumentReaderImpl.FireImageCapturedEvent">FireImageCapturedEvent</see>()
        /// method has completed the capture.
        /// </para>
        /// </remarks>
        protected override void OnCaptureImageAsync(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings)
        {
            Log.Debug("TwainReader:  OnCaptureImageAsync called (side={0}, lighting={1})", side, lighting);

            var stopwatch = Stopwatch.StartNew();

            ImageContainer imageContainer;
            // Either finds the container that Source_ImageAcquired already filled or registers a
            // pending request for the handler to fill later.
            var key = new ImageKey(side, lighting);

            lock (m_Images)
            {
                if (!m_Images.TryGetValue(key, out imageContainer))
                {
                    imageContainer = new ImageContainer();
                    m_Images.Add(key, imageContainer);
                }

                // An unsupported side or lighting, or an acquisition that already failed, is
                // answered at once with a null image. Without this the request would only be
                // answered when FireAllPendingCaptures runs.
                if (!imageContainer.IsBitmapSet)
                {
                    if (!IsImageSupported(side, lighting) || m_AcquiredException != null)
                    {
                        imageContainer.SetBitmap(null);
                    }
                }
            }

            // Fires only when a bitmap or null is already set. If the container is still empty,
            // Source_ImageAcquired fires the event when the image arrives, because it finds the
            // container already registered. Example: a request for the back, white image on a
            // non-duplex device is answered here with null.
            if (imageContainer.IsBitmapSet)
            {
                FireImageCapturedEvent(side, lighting, settings, imageContainer.Bitmap);
            }

            stopwatch.Stop();

            Log.Debug("TwainReader:  OnCaptureImageAsync completed (side={0}, lighting={1}) [{2} ms]", side, lighting, stopwatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Synchronously capture the specified data.
        /// </summary>
        /// <param name="dataType">type of data to capture</param>
        /// <param name="dataIdentifier">unique identifier of specific data instance</param>
        /// <returns></returns>
        protected override object OnCaptureData(ReaderDataType dataType, string dataIdentifier)
        {
            throw new NotSupportedException("Synchronous data capture is not supported for TwainReader");
        }

        /// <summary>
        /// Asynchronously capture the specified data.
        /// </summary>
        /// <param name="dataType">type of data to capture</param>
        /// <param name="dataIdentifier">unique identifier of specific data instance</param>
        /// <remarks>
        /// <para>
        /// Called internally by CaptureDataAsync. This method should not raise any capture events before returning
        /// to its caller..
        /// </para>
        /// <para>
        /// This method should invoke the <see cref="DocumentReaderImpl.FireDataCapturedEvent">FireDataCapturedEvent</see>()
        /// method has completed the capture.
        /// </para>
        /// </remarks>
        protected override void OnCaptureDataAsync(ReaderDataType dataType, string dataIdentifier)
        {
            Log.Debug("TwainReader:  OnCaptureDataAsync called (dataType={0}, dataIdentifier={1})", dataType, dataIdentifier);

            var stopwatch = Stopwatch.StartNew();

            DataContainer dataContainer;
            // Same rendezvous as OnCaptureImageAsync, using the data dictionary. Only a request
            // with the magstripe identifier is filled by Source_AcquireCompleted.
            var key = new DataKey(dataType, dataIdentifier);

            lock (m_Data)
            {
                if (!m_Data.TryGetValue(key, out dataContainer))
                {
                    dataContainer = new DataContainer();
                    m_Data.Add(key, dataContainer);
                }

                if (!dataContainer.IsDataSet)
                {
                    // Any data type other than magstripe, or magstripe on a model without it, or a
                    // failed acquisition, is answered at once with null data.
                    if (!IsDataSupported(dataType, dataIdentifier) || m_AcquiredException != null)
                    {
                        dataContainer.SetData(null);
                    }
                }
            }

            if (dataContainer.IsDataSet)
            {
                FireDataCapturedEvent(dataType, dataIdentifier, dataContainer.Data);
            }

            stopwatch.Stop();

            Log.Debug("TwainReader:  OnCaptureDataAsync completed (dataType={0}, dataIdentifier={1}) [{2} ms]", dataType, dataIdentifier, stopwatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Provides implementations with the opportunity to receive the DataAccessKey
        /// supplied by the customer before any capture operations.
        /// </summary>
        protected override void OnSetDataAccessKey(string key)
        {
            // The key is not used; only whether one was supplied is logged, never its value.
            Log.Debug("TwainReader:  Entering OnSetDataAccessKey, available = {0}", !string.IsNullOrEmpty(key));

            Log.Debug("TwainReader:  Exiting OnSetDataAccessKey");
        }

        /// <summary>
        /// Called internally when the reader state changes.
        /// </summary>
        protected override void OnReaderStateChanged(DocumentReaderState oldState, DocumentReaderState newState)
        {
            Log.Debug("TwainReader:  OnReaderStateChanged called, OldState = {0}, NewState = {1}", oldState, newState);

            // Implementations can change native device behavior or state based on the new reader state

            switch (m_DeviceType)
            {
                case DeviceType.ID15xx:

                    // Only ID15xx reacts to state changes. It sends one pass-through command when
                    // entering InsertDetect and another for any other state. A failure is only
                    // logged, so a state change never fails because of the device.
                    var shutterOpen = (newState == DocumentReaderState.InsertDetect);
                    var task = m_TwainWorker.QueueTaskAndWait(new Action<bool>(TwainThread_EnableShutterOpen), shutterOpen);
                    if (task.Error != null)
                    {
                        Log.Error(task.Error, "Exception occurred setting shutter state to {0}", shutterOpen);
                    }
                    break;
            }
        }

        #endregion

        #region --- TWAIN Thread Helper Methods ---

        private string[] TwainThread_EnumerateDevices(bool threadSuspended)
        {
            // When the calling thread's log is suppressed, this thread suppresses everything
            // except the Critical category; otherwise it resumes all categories. Enumeration
            // therefore logs with the caller's suppression.
            if (threadSuspended)
            {
                if (!Log.IsSupressed)
                {
                    Log.SuppressAllCategoriesExcept(Log.Category.Critical);
                }
            }
            else
            {
                if (Log.IsSupressed)
                {
                    Log.ResumeAllCategories();
                }
            }

            // While any instance in the process holds an open source, enumeration returns null
            // without touching the source manager.
            string[] enumeratedDeviceNames = null;
            //Twain device cannot be open twice
            if (m_OpenSources.Count > 0)
            {
                return enumeratedDeviceNames;
            }

            try
            {
                // Opens the shared source manager on this thread before asking it for the
                // installed sources.
                OpenSourceManager();
                enumeratedDeviceNames = m_SourceManager.EnumerateSources();

                Log.Debug("TwainReader:  Enumerated sources=[{0}]", enumeratedDeviceNames.Length > 0 ? string.Join(", ", enumeratedDeviceNames) : "none");
                var gotValidNamesList = new List<string>();
                foreach (var deviceName in enumeratedDeviceNames)
                {
                    //We need to enumerate just one device name based in the information we received from the controller

                    //check old style settings
                    var validSourceName = false;
                    // Name filter from settings. In exact mode the whole name has to equal Source;
                    // otherwise it only has to start with it. Example: Source "Abc" keeps "Abc 2"
                    // in prefix mode but drops it in exact mode. An empty Source skips the filter.
                    if (m_Settings.mustMatchFullSourceName)
                    {
                        if (deviceName == m_Settings.Source)
                        {
                            validSourceName = true;
                        }
                    }
                    else
                    {
                        if (deviceName.StartsWith(m_Settings.Source))
                        {
                            validSourceName = true;
                        }
                    }

                    if (m_Settings.Source.Length > 0 && !validSourceName)
                    {
                        Log.Debug("TwainReader:  Enumerated source '{0}' skipped - name does not match {1}", deviceName, m_Settings.Source);
                        continue;
                    }

                    // A source whose product name is already in the open list is skipped. Normally
                    // this cannot happen here, because the method returned earlier when the list
                    // was non-empty.
                    if (m_OpenSources.Contains(deviceName))
                    {
                        Log.Debug("TwainReader:  Enumerated source '{0}' skipped - source is already open", deviceName);
                        continue;
                    }

                    var featureName = "Device_TWAIN";
                    var winDeviceName = deviceName;
                    var canDeviceApearAsPhantom = false;
                    var skipIsDeviceConnected = false;

                    // Looks up the licence feature and phantom handling for this source name.
                    // Unknown names keep "Device_TWAIN", and the Windows device name stays equal
                    // to the source name unless deviceFeature maps it.
                    deviceFeature(deviceName
                                , ref winDeviceName
                                , ref featureName
                                , ref canDeviceApearAsPhantom
                                , ref skipIsDeviceConnected);
                    //Check if the reader is license.
                    //if is not skip it to avoid that reader state is affected.
                    //if the reader state is call the set of functions as SetFrame that reader will change to open and will block us to used in the application
                    if (!SoftwareLicense.GetIsFeatureOptionEnabled(featureName))
                    {
                        Log.Debug("TwainReader:  Enumerated source '{0}' skipped - not licensed", deviceName);
                        continue;
                    }

                    // For models that can be listed while disconnected, the source is proved
                    // present by a Windows device-connection check, unless deviceFeature says to
                    // skip it, and then by opening the source.
                    if (canDeviceApearAsPhantom)
                    {
                        var source = m_SourceManager.SelectSource(deviceName);

                        // Any exception, a failed connection check or a failed open skips the
                        // source. The finally block closes the probe source on every path,
                        // including the continue statements inside the try.
                        try
                        {
                            //This call will detect phantom devices like scanshell 1000
                            if (!skipIsDeviceConnected && (!new WinDeviceManager().IsDeviceConnected(winDeviceName, deviceName)))
                            {
                                Log.Debug("TwainReader:  Enumerated source '{0}' skipped - source is no connected", deviceName);
                                continue;
                            }

                            //This call will detect phantom device like scanshell 800, scanhsell 3100, scanshell 2000
                            if (!source.Open())
                            {
                                Log.Debug("TwainReader:  Enumerated source '{0}' skipped - source is offline", deviceName);
                                continue;
                            }

                        }
                        catch
                        {
                            continue;
                        }
                        finally
                        {
                            source.Close();
                        }

                    }

                    Log.Debug("TwainReader:  Enumerated source '{0}'", deviceName);

                    gotValidNamesList.Add(deviceName);
                }
                // Only the names that passed every check are copied out. Each then gets the class
                // prefix, so "Abc" becomes "TwainReader/Abc".
                enumeratedDeviceNames = new string[gotValidNamesList.Count];
                gotValidNamesList.CopyTo(enumeratedDeviceNames);

                for (var i = 0; i < enumeratedDeviceNames.Length; i++)
                {
                    // Prefix each enumerated device with the class name

                    // Classname can be searched as 'TwainReader'
                    enumeratedDeviceNames[i] = deviceClass + '/' + enumeratedDeviceNames[i];
                }
            }
            catch (Exception e)
            {
                // Failures are logged and not thrown, so the caller receives whatever array was
                // assigned before the exception.
                Log.Warning(e, "TwainReader:  Failed to enumerate sources");
            }
            return (enumeratedDeviceNames);
        }

        private void TwainThread_Open(string deviceName, XmlElement deviceSettings)
        {
            Log.Debug("TwainReader:  Entering TwainThread_Open");
            var stopwatch = Stopwatch.StartNew();

            try
            {
                //Need to active log since this function can be called from enumeration function
                //that call a deactivation log

                if (Log.IsSupressed)
                {
                    // Logging is turned back on for this thread, because an earlier enumeration on
                    // the same worker may have suppressed it.
                    Log.ResumeAllCategories();
                }
                // The reader starts as Closed and Idle with no last error, so a failed open leaves
                // a consistent state and earlier errors are not reported again.
                DeviceStatus = DeviceStatus.Closed;
                SetReaderState(DocumentReaderState.Any, DocumentReaderState.Idle);
                SetLastDeviceError(null);

                // Read sources configuration from the config file
                try
                {
                    // Settings are loaded in two layers: first the attributes of the element,
                    // then, when it has an href attribute, the referenced configuration file,
                    // which is loaded last and so can override them. Any failure is wrapped in one
                    // exception.
                    if (deviceSettings != null)
                    {
                        var settingsNode = new ConfigurationNode(deviceSettings);
                        m_Settings.LoadConfigData(settingsNode);

                        var configFilename = settingsNode.GetString("@href", string.Empty);
                        if (!string.IsNullOrEmpty(configFilename))
                        {
                            Log.Debug("TwainReader:  Loading reader configuration, filename = {0}", AbsolutePath.GetAbsolutePath(configFilename));
                            var configuration = Configuration.LoadFile(configFilename);
                            m_Settings.LoadConfigData(configuration.RootNode);
                        }
                    }
                }
                catch (Exception e)
                {
                    throw new CaldaVelException(e, "TwainReader:  Error loading reader configuration file");
                }

                OpenSourceManager();

                // The class prefix added by enumeration is removed before the source is selected.
                // Example: "TwainReader/Abc" has its slash at index 11, which leaves "Abc". A name
                // with no slash is used as it is.
                var separatorIndex = deviceName.IndexOf('/');
                var originalDeviceName = separatorIndex < 0 ? deviceName : deviceName.Substring(separatorIndex + 1);
                var source = m_SourceManager.SelectSource(originalDeviceName);
                // A false result from Open is turned into an exception. The catch block at the end
                // then stops the event thread and closes whatever was opened.
                if (!source.Open())
                {
                    throw new CaldaVelException("TwainReader:  Cannot open source '{0}', device may be offline", deviceName);
                }
                m_Source = source;

                Log.Info("TwainReader:  Settings loaded for device '{0}'", deviceName);
                Log.Info("    AutoTest = {0}", m_Settings.AutoTest);
                Log.Info("    AutoTestDelay = {0}", m_Settings.AutoTestDelay);
                Log.Info("    HasFeeder = {0}", m_Settings.HasFeeder);
                Log.Info("    SoftwareCroppingEnabled = {0}", m_Settings.SoftwareCroppingEnabled);

                if (m_Settings.SoftwareCroppingEnabled)
                {
                    Log.Info("    CropBackgroundThreshold = {0}", m_Settings.CropBackgroundThreshold);
                    Log.Info("    CropMargin = {0}", m_Settings.CropMargin);
                    Log.Info("    CropOtsuFactor = {0}", m_Settings.CropOtsuFactor);
                }
                Log.Info("    acuFillCroppingEnabled = {0}", m_Settings.acuFillCroppingEnabled);

                // The scan frame is set only when enabled, and in the order bottom, top, left,
                // right, as SetLayout takes the values.
                if (m_Settings.SetFrameEnabled)
                {
                    Log.Info("    Setting scan frame: bottom = {0}, top = {1}, left = {2}, right = {3} ", m_Settings.frameBottom, m_Settings.frameTop, m_Settings.frameLeft, m_Settings.frameRight);
                    source.SetLayout(
                        m_Settings.frameBottom,
                        m_Settings.frameTop,
                        m_Settings.frameLeft,
                        m_Settings.frameRight);
                }

                // Each configured capability is applied only when the source reports both Set and
                // GetCurrent support, because HasFlag with the combined value needs every bit. The
                // value before and after is logged.
                foreach (var settingObj in m_Settings.Settings)
                {
                    var queryResult = source.QueryCapabilitySupport(settingObj.Capability);
                    if (queryResult.HasFlag(TwQC.Set | TwQC.GetCurrent))
                    {
                        var value = source.GetCapabilityAsObject(settingObj.Capability, TwMSG.GetCurrent);
                        object valueAfterSet;
                        //ScanShell 800DX fi.resolution is is unstable since sometimes doesnt set this value.
                        //so we double check the value assignation.
                        if (settingObj.Capability == CapAcuFillImagesResolution)
                        {
                            // The fill-images resolution is a four-float array. A false setting
                            // writes zeros and reads the array back; a true setting leaves it
                            // untouched. Both logged values are shown as booleans meaning "any
                            // element above zero".
                            var previousValues = (float[])value;
                            float[] tempValues;
                            //According to requirement, if it is false it wouldnt do the crop.
                            //So we left the resolution in 0.If it is 0 it wont change the white balance configuration.
                            if (!System.Convert.ToBoolean(settingObj.Value))
                            {
                                source.SetCapability(settingObj.Capability, new float[] { 0, 0, 0, 0 });
                                tempValues = (float[])source.GetCapabilityAsObject(settingObj.Capability, TwMSG.GetCurrent);
                            }
                            else
                            {
                                tempValues = previousValues;
                            }

                            value = previousValues.Any(it => it > 0);
                            valueAfterSet = tempValues.Any(it => it > 0);
                        }
                        else
                        {
                            // All other capabilities are written with the configured value and
                            // read back, so the log shows what the source actually accepted.
                            source.SetCapability(settingObj.Capability, settingObj.Value);
                            valueAfterSet = source.GetCapabilityAsObject(settingObj.Capability, TwMSG.GetCurrent);
                        }

                        Log.Info("    {0} - Default={1}, Current={2}", settingObj.Capability, value, valueAfterSet);
                    }
                }

                // Event handlers are attached and the product name is added to the static open
                // list before the model-specific queries below. TwainThread_Close removes the name
                // again.
                m_Source.AcquireCompleted += Source_AcquireCompleted;
                m_Source.ImageAcquired += Source_ImageAcquired;
                m_OpenSources.Add(m_Source.ProductName);

                // Determine device type for the model
                if (string.Compare(originalDeviceName, "CaldaVel ID-1xx Document Reader", true) == 0)
                {
                    m_DeviceType = DeviceType.ID1xx;
                }
                else if (string.Compare(originalDeviceName, "CaldaVel ID-15xx Document Reader", true) == 0)
                {
                    m_DeviceType = DeviceType.ID15xx;
                }
                else if (string.Compare(originalDeviceName, "WiseScan400", true) == 0)
                {
                    m_DeviceType = DeviceType.WiseScan400;
                }
                else if (string.Compare(originalDeviceName, "WiseCube IDCardScanner Source", true) == 0)
                {
                    m_DeviceType = DeviceType.WIS1000;
                }
                else if (string.Compare(originalDeviceName, "ScanShell 800R", true) == 0)
                {
                    m_DeviceType = DeviceType.ScanShell800R;
                }
                else if (string.Compare(originalDeviceName, "ScanShell 800NR", true) == 0)
                {
                    m_DeviceType = DeviceType.ScanShell800NR;
                }
                else if (string.Compare(originalDeviceName, "ScanShell 800DX", true) == 0)
                {
                    m_DeviceType = DeviceType.ScanShell800DX;
                }
                else if (string.Compare(originalDeviceName, "ScanShell 800DXN", true) == 0)
                {
                    m_DeviceType = DeviceType.ScanShell800DXN;
                }
                else if (string.Compare(originalDeviceName, "ScanShell 3100D", true) == 0)
                {
                    m_DeviceType = DeviceType.ScanShell3100D;
                }
                else if (string.Compare(originalDeviceName, "ScanShell 3100DN", true) == 0)
                {
                    m_DeviceType = DeviceType.ScanShell3100DN;
                }
                else if (string.Compare(originalDeviceName, "ScanShell 2000R", true) == 0)
                {
                    m_DeviceType = DeviceType.ScanShell2000R;
                }
                else if (string.Compare(originalDeviceName, "ScanShell 2000NR", true) == 0)
                {
                    m_DeviceType = DeviceType.ScanShell2000NR;
                }
                else if (string.Compare(originalDeviceName, "SS1000B", true) == 0)
                {
                    m_DeviceType = DeviceType.ScanShell1000B;
                }
                else if (string.Compare(originalDeviceName, "SS1000C", true) == 0)
                {
                    m_DeviceType = DeviceType.ScanShell1000C;
                }
                else if (string.Compare(originalDeviceName, "SS1000NB", true) == 0)
                {
                    m_DeviceType = DeviceType.ScanShell1000NB;
                }
                else if (string.Compare(originalDeviceName, "i-Dentify ID-120", true) == 0)
                {
                    m_DeviceType = DeviceType.ID120;
                }
                else
                {
                    m_DeviceType = DeviceType.Generic;
                }

                // The hardware revision is taken from the leading characters of the serial number,
                // for the two models that use it. Other models keep revision 0 unless it was set
                // before.
                if (m_DeviceType == DeviceType.ID1xx || m_DeviceType == DeviceType.ID15xx)
                {
                    // Determine hardware revision from serial number
                    var serialNumber = SerialNumber;
                    // Examples: "3..." gives 3. "2..." gives 2. For ID1xx only, "1110..." or
                    // "1111..." also gives 2. Any other serial, such as "1200...", gives 1.
                    if (serialNumber.StartsWith("3"))
                    {
                        m_DeviceRevision = 3;
                    }
                    else if (serialNumber.StartsWith("2")
                        // Handle old style serial numbers
                        || ((m_DeviceType == DeviceType.ID1xx) && (serialNumber.StartsWith("1110") || serialNumber.StartsWith("1111"))))
                    {
                        m_DeviceRevision = 2;
                    }
                    else
                    {
                        m_DeviceRevision = 1;
                    }
                }

                // Determine acquire timeout
                switch (m_DeviceType)
                {
                    // Limit on how long TwainThread_EndCapture waits for the acquisition: 10 s for
                    // ID1xx, ID15xx and WIS1000, 30 s for WiseScan400, 60 s for every other type.
                    case DeviceType.ID1xx:
                    case DeviceType.ID15xx:
                    case DeviceType.WIS1000:
                        m_AcquireTimeout = 10000;
                        break;
                    case DeviceType.WiseScan400:
                        m_AcquireTimeout = 30000;
                        break;
                    default:
                        m_AcquireTimeout = 60000;
                        break;
                }

                // Determine if source supports magstripe data
                m_Source.ReadCustomDataOnAcquire = IsDataSupported(ReaderDataType.Magstripe, null);

                // The crop, rotate and deskew processor exists only when software cropping is
                // enabled. Source_ImageAcquired checks for it first, ahead of the other image
                // paths.
                if (m_Settings.SoftwareCroppingEnabled)
                {
                    m_CropRotateDeskew = new CropRotateDeskew(m_Settings.CropOtsuFactor, m_Settings.CropMargin, m_Settings.CropBackgroundThreshold);
                }

                if (m_DeviceType == DeviceType.ID1xx)
                {
                    // The sensor capability is used only when the source reports Get support for
                    // it. TwainThread_GetFeederState then reads document and jam bits from it.
                    if ((m_Source.QueryCapabilitySupport(CapAcupSensor) & TwQC.Get) != 0)
                    {
                        m_DeviceCapabilities |= DeviceCapability.CapSensor;
                    }

                    // Only revision 2 and later ID1xx sources are set to transfer images while the
                    // acquisition is still running.
                    if (m_DeviceRevision > 1)
                    {
                        // Enable support for background status indicators during acquisition
                        m_Source.SupportsImageTransfersDuringAcquisition = true;
                    }
                }

                // The device name, model and serial number are passed to the base class. The model
                // has the form "Manufacturer: ProductName".
                SetDeviceName(deviceName);
                SetDeviceModel(string.Format("{0}: {1}", m_Source.Manufacturer, m_Source.ProductName));
                SetDeviceSerialNumber(SerialNumber);

                if (m_DeviceType == DeviceType.ID1xx && m_DeviceRevision >= 3)
                {
                    // Get HW macro counters
                    var powerUpCount = m_Source.PassThru("CG00");
                    // Usage counters are read only on revision 3 and later ID1xx sources. The
                    // reply's first two characters are skipped and the rest is parsed as
                    // hexadecimal. A reply of two characters or fewer, or one that fails to parse,
                    // leaves the count at 0.
                    uint powerUpCountValue = 0;
                    if (powerUpCount.Length > 2)
                    {
                        uint.TryParse(powerUpCount.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out powerUpCountValue);

                        //need ti decode the value
                        if (powerUpCountValue >= 2863311530)
                        {
                            powerUpCountValue -= 2863311530;
                        }
                    }

                    var scanCount = m_Source.PassThru("CG01");
                    // The scan count is parsed the same way and then halved. Example: a reply
                    // ending in "0000000A" parses to 10 and is logged as 5.
                    uint scanCountValue = 0;
                    if (scanCount.Length > 2)
                    {
                        uint.TryParse(scanCount.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out scanCountValue);

                        //need ti decode the value
                        if (scanCountValue >= 2863311530)
                        {
                            scanCountValue -= 2863311530;
                        }
                        //in sumatra device seems that scan count is double
                        scanCountValue /= 2;
                    }
                    Log.Info("Device usage status: Powerup count={0}, scan count={1}", powerUpCountValue, scanCountValue);
                }

                Log.Info("TwainReader:  Opened device '{0}'", deviceName);
                Log.Info("    Serial number: {0}", SerialNumber);
                Log.Info("    Product name: {0}", m_Source.ProductName);

                if (!string.IsNullOrEmpty(m_Source.ProductFamily))
                {
                    Log.Info("    Product family: {0}", m_Source.ProductFamily);
                }

                if (!string.IsNullOrEmpty(m_Source.ProductVersion))
                {
                    Log.Info("    Product version: {0}", m_Source.ProductVersion);
                }

                Log.Info("    Manufacturer: {0}", m_Source.Manufacturer);
                Log.Info("    Hardware revision: {0}", m_DeviceRevision);

                if (m_DeviceType == DeviceType.ID15xx)
                {
                    // Store device version info
                    var regExp = new Regex(@".*\s([0-9]+\.)([0-9]+\.)([A-Z0-9]+)(\.?[0-9]*).*", RegexOptions.IgnoreCase);
                    // The regex keeps the version-looking token that follows the last whitespace.
                    // Example: "Ver 1.3.2013.821 x" becomes "1.3.2013.821". The data source and
                    // API strings are then parsed into Version objects; the firmware string is
                    // kept as text.
                    m_DataSourceVersion = new Version(regExp.Replace(m_Source.PassThru("API.Version.DS"), "$1$2$3$4"));
                    Log.Info("    Data source version: {0}", m_DataSourceVersion != null ? m_DataSourceVersion.ToString() : "Not available");
                    m_APIVersion = new Version(regExp.Replace(m_Source.PassThru("API.Version.API"), "$1$2$3$4"));
                    Log.Info("    API version: {0}", m_APIVersion != null ? m_APIVersion.ToString() : "Not available");
                    m_FirmwareVersion = regExp.Replace(m_Source.PassThru("API.Version.FW"), "$1$2$3$4");
                    Log.Info("    Firmware version: {0}", m_FirmwareVersion != null ? m_FirmwareVersion : "Not available");

                    // Check if device supports AUTOSCAN feature
                    if (m_DataSourceVersion != null && m_DataSourceVersion >= new Version("1.3.2013.821"))
                    {
                        // With a data source of at least 1.3.2013.821, AutoScan is added only when
                        // the source reports it as true, while FirmwareReset and Purge are always
                        // added.
                        if (m_Source.GetCapabilityAsBool(CapAutoScan, TwMSG.Get))
                        {
                            m_DeviceCapabilities |= DeviceCapability.AutoScan;
                        }

                        m_DeviceCapabilities |= DeviceCapability.FirmwareReset | DeviceCapability.Purge;
                    }
                }

                if (m_DeviceCapabilities != DeviceCapability.None)
                {
                    Log.Info("    Capabilities: {0}", System.Convert.ToString(m_DeviceCapabilities, CultureInfo.InvariantCulture));
                }

                // The event thread is started before the feeder-state query, because a jam found
                // by that query fires its event through the event worker.
                m_EventThread.Start();

                if (m_Settings.HasFeeder)
                {
                    // Log the feeder state
                    Log.Info("    Feeder state: {0}", TwainThread_GetFeederState());
                }

                // Opened is set only when still Closed, so a Jammed status set while the feeder
                // was being checked is kept.
                if (DeviceStatus == DeviceStatus.Closed)
                {
                    DeviceStatus = DeviceStatus.Opened;
                }

                Log.Info("    Status: {0}", DeviceStatus);

                // Polling starts last, once the source, device type and status are all in place
                // for the poll handlers.
                m_PollingThread.Start();
            }
            catch
            {
                // On any failure the event thread is stopped and the source closed before the
                // exception goes on to OnOpen's caller.
                m_EventThread.Stop(10000, true);
                TwainThread_Close();
                throw;
            }
            finally
            {
                stopwatch.Stop();
                Log.Debug("TwainReader:  Exiting TwainThread_Open [{0} ms]", stopwatch.ElapsedMilliseconds);
            }
        }

        private void TwainThread_Close()
        {
            Log.Debug("TwainReader:  Entering TwainThread_Close");
            var stopwatch = Stopwatch.StartNew();

            // Does nothing when no source is open, so it can be called repeatedly. A close failure
            // is logged but not thrown, and in that case m_Source keeps its value.
            if (m_Source != null)
            {
                try
                {
                    m_OpenSources.Remove(m_Source.ProductName);
                    m_Source.Close();
                    m_Source = null;
                }
                catch (Exception e)
                {
                    Log.Warning(e, "TwainReader:  Failed to close the device correctly, {0}, {1}", e.Message);
                }
            }
            stopwatch.Stop();
            Log.Debug("TwainReader:  Exiting TwainThread_Close [{0} ms]", stopwatch.ElapsedMilliseconds);
        }

        private void TwainThread_BeginCapture()
        {
            // Logging is resumed on the TWAIN thread, because enumeration may have suppressed it
            // there.
            Log.ResumeAllCategories(); //To activate the log, this has to be done in the thread

            Log.Debug("TwainReader:  Entering TwainThread_BeginCapture");
            var stopwatch = Stopwatch.StartNew();

            // The crop processor is reset so that state from the previous capture does not carry
            // into this one.
            if (m_CropRotateDeskew != null)
            {
                m_CropRotateDeskew.Reset();
            }

            try
            {
                // Calibration is checked before the online state. Either failure becomes
                // m_AcquiredException through the catch block below.
                if (!IsDeviceCalibrated())
                {
                    throw new CaldaVelException("TwainReader:  Device '{0}' is not calibrated", DeviceName);
                }

                if (!TwainThread_GetDeviceOnline())
                {
                    throw new CaldaVelException("TwainReader:  Device '{0}' is not online", DeviceName);
                }

                // Acquire runs on this thread. Images and completion come back through
                // Source_ImageAcquired and Source_AcquireCompleted.
                m_Source.Acquire(false, false);

                // ID15xx sources without Purge support have their sensors checked after the
                // acquisition. Any jam bit is turned into a failure condition code, so the catch
                // block tries an eject.
                if (m_DeviceType == DeviceType.ID15xx && !m_DeviceCapabilities.HasFlag(DeviceCapability.Purge))
                {
                    var sensorStatus = m_Source.GetCapabilityAsInt(CapFeederLoaded, TwMSG.Get);
                    Log.Debug("TwainReader:  Post-acquire sensor state={0:x}", sensorStatus);
                    if ((sensorStatus & SensorJamMask) != 0)
                    {
                        throw new TwainException("TwainReader:  Acquisition failed", ConditionCodeFailure);
                    }
                }
            }
            catch (Exception e)
            {
                // Recovery rules for TWAIN condition codes. No media with AutoScan clears the
                // error and waits 10 s. Failure, or a sequence error on a device without Purge,
                // clears the error and tries an eject. A cancelled capture clears the error. Every
                // other code keeps the error.
                var recovering = false;
                m_AcquiredException = e;
                var twainException = e as TwainException;
                if (twainException != null)
                {
                    if (twainException.ConditionCode == ConditionCodeNoMedia && m_DeviceCapabilities.HasFlag(DeviceCapability.AutoScan))
                    {
                        // Recover from case where device completes feeding and prepares to shutdown at the same time
                        // causing the Acquire() not to block for some reason
                        m_AcquiredException = null;
                        recovering = true;
                        // Blocks the shared TWAIN thread for 10 seconds, which delays every task
                        // queued behind this one, for all instances.
                        Thread.Sleep(TimeSpan.FromSeconds(10));
                    }
                    // Ignore base proprietary error returned when jammed/paper still in feeder after acquire
                    else if (twainException.ConditionCode == ConditionCodeFailure || ((twainException.ConditionCode == ConditionCodeSeqError) && (!m_DeviceCapabilities.HasFlag(DeviceCapability.Purge))))
                    {
                        // Any exception from the eject is swallowed so that the recovery path
                        // still reaches the completion code below.
                        try
                        {
                            // Need to manually eject on base proprietary error
                            m_AcquiredException = null;
                            recovering = true;
                            TwainThread_TryEject();
                        }
                        catch
                        {
                            // Swallow ejection exceptions in recovery situation
                        }
                    }
                    //This condition means that the device has no media because we cancel the request to capture.
                    //This doesnt indicate that there is a jam.
                    else if (twainException.ConditionCode == ConditionCodeCaptureCancelled)
                    {
                        m_AcquiredException = null;
                        recovering = true;
                    }

                    // No media is recorded as the last device error at once, even when it was
                    // recovered above, because completion is fired straight away from the event
                    // worker.
                    if (twainException.ConditionCode == ConditionCodeNoMedia)
                    {
                        //Set the last exception here since the following exception are going to send the
                        //waiting thread directly to OnEndCapture,since it doesnt queue the the message pump thread
                        //in case of error I want to set the exception as soon as possible.
                        SetLastDeviceError(twainException);
                    }
                }

                // After an error or a recovery no AcquireCompleted event is expected, so the event
                // worker answers pending requests with null, fires CaptureCompleted and sets
                // m_AcquireCompleted to release TwainThread_EndCapture.
                if (m_AcquiredException != null
                    || recovering)
                {
                    m_EventWorker.QueueTask(new Action(() =>
                    {
                        FireAllPendingCaptures();
                        FireCaptureCompletedEvent();
                        m_AcquireCompleted.Set();
                    }));
                }
            }
            stopwatch.Stop();
            Log.Debug("TwainReader:  Exiting TwainThread_BeginCapture [{0} ms]", stopwatch.ElapsedMilliseconds);
        }

        private void TwainThread_EndCapture()
        {
            Log.Debug("TwainReader:  Entering TwainThread_EndCapture");
            var stopwatch = Stopwatch.StartNew();

            // Runs on the event worker, queued by OnEndCapture. If the acquisition does not finish
            // within the model's timeout, a timeout error is recorded and CaptureCompleted is
            // still fired.
            if (!m_AcquireCompleted.WaitOne(m_AcquireTimeout, false))
            {
                SetLastDeviceError(new CaldaVelException("TwainReader:  Timeout occurred waiting for acquire to complete"));
            }

            // An acquisition error is not reported while the device is marked Jammed, because the
            // jam has already been reported through the jam event.
            if (m_AcquiredException != null && DeviceStatus != DeviceStatus.Jammed)
            {
                SetLastDeviceError(m_AcquiredException);
            }

            FireCaptureCompletedEvent();

            stopwatch.Stop();

            Log.Debug("TwainReader:  Exiting TwainThread_EndCapture [{0} ms]", stopwatch.ElapsedMilliseconds);
        }

        private bool TwainThread_GetDeviceOnline()
        {
            try
            {
                // deviceFeature resets skipIsDeviceConnected to false before setting it, so the
                // initial true value has no effect. The Windows connection check runs only for
                // phantom-capable models that deviceFeature does not exempt.
                var featureName = "Device_TWAIN";
                var winDeviceName = m_Source.ProductName;
                var canDeviceApearAsPhantom = false;
                var skipIsDeviceConnected = true;

                deviceFeature(m_Source.ProductName
                            , ref winDeviceName
                            , ref featureName
                            , ref canDeviceApearAsPhantom
                            , ref skipIsDeviceConnected);

                //Created this way since it was detected that for some devices it needs to be more
                //trustfully for ScanShell 800 and 3100 these functions work fine.
                var gotOnlineFlag = false;

                if (canDeviceApearAsPhantom && !skipIsDeviceConnected)
                {
                    gotOnlineFlag = new WinDeviceManager().IsDeviceConnected(winDeviceName, m_Source.ProductName);
                }
                else
                {
                    gotOnlineFlag = true;
                }

                // Online capability as reported by the source. If the previous reading was online
                // and this one says offline, a loaded feeder overrules it and the device is
                // treated as online.
                var isOnline = m_Source.GetCapabilityAsBool(CapDeviceOnline, TwMSG.Get);

                //This functions can give us false for acuFillD15 although they are online
                if (m_IsOnline && !isOnline)
                {
                    //ScanShell Readers have a feeder sensor problem.
                    var isDocumentPresent = IsFeederLoaded;
                    if (isDocumentPresent)
                    {
                        isOnline = true;

                        Log.Debug("TwainReader: Online stated as false , we based online status on IsFeederLoaded");
                    }
                }

                // The corrected reading is stored so that the next call compares against it.
                m_IsOnline = isOnline;

                // The source's online flag and the Windows connection check both have to be true.
                // Any exception is logged and the result is false.
                return (isOnline & gotOnlineFlag);
            }
            catch (Exception e)
            {
                Log.Debug(e, "TwainReader:  Cannot determine if device '{0}' is online", DeviceName);
            }
            return false;
        }

        private FeederState TwainThread_GetFeederState()
        {
            // With no feeder in the settings the state is always NotLoaded, and no device call is
            // made.
            if(!m_Settings.HasFeeder)
            {
                return FeederState.NotLoaded;
            }

            var state = FeederState.NotLoaded;

            // ID1xx with the sensor capability: loaded only when the present bit is set and the
            // jammed bit clear. This path never returns Jammed.
            if (m_DeviceCapabilities.HasFlag(DeviceCapability.CapSensor))
            {
                var result = m_Source.GetCapabilityAsInt(CapAcupSensor, TwMSG.Get);

                var foundDocument = (result & AcupSensorDocumentPresent) != 0;

                var jammed = (result & AcupSensorJammed) != 0;

                if (foundDocument && !jammed)
                {
                    state = FeederState.Loaded;
                }
            }
            else if (m_DeviceType == DeviceType.ID15xx)
            {
                // ID15xx first tries to eject any jammed card, which may set DeviceStatus to
                // Jammed, then reads the sensors again.
                TwainThread_TryEject();
                var result = m_Source.GetCapabilityAsInt(CapFeederLoaded, TwMSG.Get);

                // Checks run in this order. Loaded needs every PINL bit set and PMID1 clear:
                // 0x0003 is loaded, but 0x0023 is not. Next any jam-mask bit gives Jammed, then a
                // firmware hang is handled, and a disconnect bit is ignored.
                if ((result & (SensorPINL | SensorPMID1)) == SensorPINL)
                {
                    state = FeederState.Loaded;
                }
                else if ((result & SensorJamMask) != 0)
                {
                    state = FeederState.Jammed;
                }
                else if ((result & SensorFWHANG) == SensorFWHANG)
                {
                    if (Log.IsSupressed)
                    {
                        Log.ResumeAllCategories(); //To activate the log, this has to be done in the thread
                    }

                    Log.Warning("TwainReader:  Device '{0}' firmware is hung", DeviceName);

                    // The firmware reset command is sent only when the data source supports it. A
                    // failure is wrapped and thrown to the caller. In the hang case the state
                    // stays NotLoaded.
                    if (m_DeviceCapabilities.HasFlag(DeviceCapability.FirmwareReset))
                    {
                        Log.Debug("TwainReader:  Resetting device firmware");
                        try
                        {
                            m_Source.PassThru("API.Reset");
                        }
                        catch (Exception e)
                        {
                            throw new CaldaVelException("TwainReader:  Failed to execute device 'API.Reset' command", e);
                        }
                        Log.Debug("TwainReader:  Device firmware reset");
                    }
                }
                else if ((result & SensorDISCON) == SensorDISCON)
                {
                    // Disconnect operation was enabled from previous scan and sensor will be ignored
                }
            }
            else if (m_Source.GetCapabilityAsBool(CapFeederLoaded, TwMSG.Get))
            {
                // Every other device uses the standard feeder-loaded capability as a plain
                // boolean.
                state = FeederState.Loaded;
            }

            return (state);
        }

        private bool TwainThread_GetDuplexEnabled()
        {
            try
            {
                // Reads the current duplex-enabled value. Any exception is logged and treated as
                // disabled.
                return m_Source.GetCapabilityAsBool(CapDuplexEnabled, TwMSG.GetCurrent);
            }
            catch (Exception e)
            {
                Log.Debug(e, "TwainReader:  Cannot determine if duplex is enabled on source '{0}'", DeviceName);
            }
            return false;
        }

        /// <summary>
        /// Left empty, so SetDuplexEnabled has no effect on the device or on m_DuplexEnabled.
        /// </summary>
        private void TwainThread_SetDuplexEnabled(bool duplexEnabled)
        {
        }

        private bool TwainThread_GetDuplexSupported()
        {
            // The three 1000-series types always report no duplex, without querying the source.
            if (m_DeviceType == DeviceType.ScanShell1000NB
               || m_DeviceType == DeviceType.ScanShell1000C
               || m_DeviceType == DeviceType.ScanShell1000B)
            {
                return false;
            }
            try
            {
                // Duplex counts as supported only when the source allows Get on the capability and
                // returns a non-zero value. Any exception is logged and treated as unsupported.
                if ((m_Source.QueryCapabilitySupport(CapDuplex) & TwQC.Get) != 0)
                {
                    return m_Source.GetCapabilityAsInt(CapDuplex, TwMSG.Get) != 0;
                }
            }
            catch (Exception e)
            {
                Log.Debug(e, "TwainReader:  Cannot determine if source '{0}' natively supports duplex", DeviceName);
            }
            return false;
        }

        private void TwainThread_TryEject()
        {
            // Does nothing with no feeder, no source, or when the device is already Jammed, so a
            // known jam is not retried on every feeder-state poll.
            if (m_Settings.HasFeeder && m_Source != null && DeviceStatus != DeviceStatus.Jammed)
            {
                var sensorStatus = m_Source.GetCapabilityAsInt(CapFeederLoaded, TwMSG.Get);
                if ((sensorStatus & SensorJamMask) != 0)
                {
                    if (Log.IsSupressed)
                    {
                        Log.ResumeAllCategories(); //To activate the log, this has to be done in the thread
                    }

                    Log.Info("TwainReader: Jam detected on device {0}, sensor status={1:x}", DeviceName, sensorStatus);

                    // Up to three tries, 500 ms apart, stopping as soon as the jam bits clear. The
                    // third try on a Purge-capable device sends the pass-through purge command;
                    // every other try sets the clear-page capability.
                    var attempts = 0;
                    // Try to eject
                    while ((sensorStatus & SensorJamMask) != 0 && attempts++ < 3)
                    {
                        Thread.Sleep(500);
                        Log.Info("TwainReader:  Attempting ejection of card on source '{0}' ({1} of {2}), sensor status={3:x}", DeviceName, attempts, 3, sensorStatus);

                        try
                        {
                            if (attempts == 3 && m_DeviceCapabilities.HasFlag(DeviceCapability.Purge))
                            {
                                m_Source.PassThru("C35");
                            }
                            else
                            {
                                m_Source.SetCapability(CapClearPage, 1);
                            }
                        }
                        catch (TwainException e)
                        {
                            // A failure code, or a sequence error on a device without Purge, is
                            // logged and the loop continues. Any other TWAIN error is thrown out
                            // of the method.
                            if (e.ConditionCode == ConditionCodeFailure || ((e.ConditionCode == ConditionCodeSeqError) && (!m_DeviceCapabilities.HasFlag(DeviceCapability.Purge))))
                            {
                                // Base devices do not support this WAIT option
                                Log.Info("TwainReader: Eject attempt failed - condition code={0}", e.ConditionCode);
                            }
                            else
                            {
                                throw;
                            }
                        }
                        // The sensors are read again after each try, and the loop condition uses
                        // that reading.
                        sensorStatus = m_Source.GetCapabilityAsInt(CapFeederLoaded, TwMSG.Get);
                        Log.Debug("TwainReader:  Post-ejection sensor status={0:x}", sensorStatus);
                    }

                    // If jam bits remain after the tries, the device is marked Jammed, every
                    // sensor bit is logged, and the jam event is queued on the event worker, not
                    // fired on the TWAIN thread. DeviceOnlinePollingWorker_Poll later clears the
                    // status once the feeder no longer reads as jammed.
                    if ((sensorStatus & SensorJamMask) != 0)
                    {
                        DeviceStatus = DeviceStatus.Jammed;

                        sensorStatus = m_Source.GetCapabilityAsInt(CapFeederLoaded, TwMSG.Get);
                        Log.Info("TwainReader:  Device '{0}' is jammed, sensor status={1:x}", DeviceName, sensorStatus);
                        Log.Debug("  PINL: {0}", (sensorStatus & SensorPINL) == SensorPINL);
                        Log.Debug("  PMID1: {0}", (sensorStatus & SensorPMID1) == SensorPMID1);
                        Log.Debug("  PMID2: {0}", (sensorStatus & SensorPMID2) == SensorPMID2);
                        Log.Debug("  PMID3: {0}", (sensorStatus & SensorPMID3) == SensorPMID3);
                        Log.Debug("  PEXIT: {0}", (sensorStatus & SensorPEXIT) == SensorPEXIT);
                        Log.Debug("  PCISF: {0}", (sensorStatus & SensorPCISF) == SensorPCISF);
                        Log.Debug("  PCISR: {0}", (sensorStatus & SensorPCISR) == SensorPCISR);
                        Log.Debug("  SHUTL: {0}", (sensorStatus & SensorSHUTL) == SensorSHUTL);
                        Log.Debug("  SHUTO: {0}", (sensorStatus & SensorSHUTO) == SensorSHUTO);
                        Log.Debug("  FWHANG: {0}", (sensorStatus & SensorFWHANG) == SensorFWHANG);
                        Log.Debug("  DISCON: {0}", (sensorStatus & SensorDISCON) == SensorDISCON);

                        m_EventWorker.QueueTask(new Action(() => { FireDeviceJammedEvent(); }));
                    }
                    else
                    {
                        Log.Info("TwainReader:  Jam has been cleared, sensor status={0:x}", sensorStatus);
                    }
                }
            }
        }

        private void TwainThread_EnableShutterOpen(bool open)
        {
            try
            {
                // True sends one pass-through option and false sends the other. Errors are only
                // logged, so a reader state change is never blocked.
                if (open)
                {
                    m_Source.PassThru("C:9"); // Disconnect shutter open option
                }
                else
                {
                    m_Source.PassThru("C:1"); // Disconnect shutter close option
                }
            }
            catch (Exception e)
            {
                Log.Debug(e, "TwainReader:  Exception occurred setting shutter open to {0}", open);
            }
        }

        private void Source_AcquireCompleted(object sender, AcquireCompletedEventArgs e)
        {
            Log.Debug("TwainReader:  Entering Source_AcquireCompleted - Success={0}, Bitmaps={1}"
                     , e.Success
                     , e.Bitmaps != null ? e.Bitmaps.Length.ToString() : "null");
            var stopwatch = Stopwatch.StartNew();

            // Stops the document timer started in OnBeginDocument, which this handler expects to
            // have run first.
            m_DocumentTimer.Stop();

            // Magstripe text arrives as the acquisition's custom data and is stored as UTF-8
            // bytes. Empty or missing text is stored as null, so a pending request is still
            // answered.
            if (IsDataSupported(ReaderDataType.Magstripe, magstripeDataIdentifier))
            {
                byte[] data = null;

                if (!string.IsNullOrEmpty(e.CustomData))
                {
                    data = Encoding.UTF8.GetBytes(e.CustomData);
                    // The magstripe content is written only to the internal log category. The
                    // debug line carries an empty string instead.
                    if (Log.IsInternalEnabled)
                    {
                        Log.Internal("TwainReader:  Magstripe read ({0})", e.CustomData);
                    }
                    else
                    {
                        Log.Debug("TwainReader:  Magstripe read ({0})", string.Empty);
                    }
                }
                else
                {
                    Log.Debug("TwainReader:  No magstripe detected/read");
                }

                // The data is stored in its container either way. The event fires here only when a
                // request had already registered the container; otherwise OnCaptureDataAsync fires
                // it when the request arrives.
                var alreadyExists = true;
                var key = new DataKey(ReaderDataType.Magstripe, magstripeDataIdentifier);
                DataContainer dataContainer;
                lock (m_Data)
                {
                    if (!m_Data.TryGetValue(key, out dataContainer))
                    {
                        dataContainer = new DataContainer();
                        m_Data.Add(key, dataContainer);
                        alreadyExists = false;
                    }

                    dataContainer.SetData(data);
                }

                if (alreadyExists)
                {
                    FireDataCapturedEvent(key.DataType, key.DataIdentifier, dataContainer.Data);
                }
            }

            // Every request still waiting, including images the source never delivered, is
            // answered with null before the result is recorded.
            FireAllPendingCaptures();

            // Success clears the error. A failure keeps the source's exception, or a generic one
            // when none was supplied, so TwainThread_EndCapture can report it.
            if (e.Success)
            {
                m_AcquiredException = null;
            }
            else
            {
                m_AcquiredException = (e.Exception != null) ? e.Exception : new CaldaVelException("Acquire failed with an unknown exception");
            }

            // Releases TwainThread_EndCapture's wait. It is set last, after all pending requests
            // have been answered.
            m_AcquireCompleted.Set();

            stopwatch.Stop();

            Log.Debug("TwainReader:  Exiting Source_AcquireCompleted [{0} ms] - total acquire time={1} ms", stopwatch.ElapsedMilliseconds, m_DocumentTimer.ElapsedMilliseconds);
        }

        private void Source_ImageAcquired(object sender, ImageAcquiredEventArgs e)
        {
            Log.Debug("TwainReader:  Entering Source_ImageAcquired - index={0}, elapsed={1}", e.Index, m_DocumentTimer.ElapsedMilliseconds);
            var stopwatch = Stopwatch.StartNew();

            // Maps the source's image index to a side and lighting. Indexes that have no mapping
            // are logged and dropped, and their bitmap is neither stored nor disposed here.
            var key = GetImageKeyFromIndex(e.Index);
            if (key == null)
            {
                Log.Warning("TwainReader:  Skipping unknown image with index={0}", e.Index);
                return;
            }

            // Need to complete rotation/cropping on background thread
            var adjustedBitmap = e.Bitmap;
            // The processing path is chosen in order: the software crop processor when configured,
            // otherwise the device crop routine when enabled, otherwise only rotation. Only the
            // crop processor path disposes the bitmap the source delivered.
            if (m_CropRotateDeskew != null)
            {
                using (e.Bitmap)
                {
                    adjustedBitmap = m_CropRotateDeskew.Execute(e.Bitmap);
                }
            }
            else if (m_Settings.acuFillCroppingEnabled)
            {
                // The crop routine takes the infrared flag and a side number, 0 for front and 1
                // for anything else, despite the variable's name.
                var isInfrared = key.Lighting.Spectrum == DocumentLighting.LightSpectrum.Infrared;
                var isFront = key.Side == DocumentSide.Front ? 0 : 1; //(Front = 0, Back = 1, Watermark = 2)

                ScanShellCrop.CropScanShellImage(
                    ref adjustedBitmap
                    , false // a4 disabled for this deviceImpl
                    , isInfrared
                    , false // black frame cropping disabled for this deviceImpl
                    , 0 // acufill. ignore case for this deviceImpl where we dont add black frame. margin 0
                    , isFront);
                // Portrait results are turned 90 degrees to landscape. The old bitmap is disposed
                // only when the rotation produced a new one; otherwise the unrotated image is
                // kept.
                if (adjustedBitmap.Height > adjustedBitmap.Width)
                {
                    var rotateOp = new ImageOperations.Rotate90(90);
                    {
                        FastBitmap tempImage = null;
                        rotateOp.Execute(adjustedBitmap, ref tempImage);

                        if (tempImage != null)
                        {
                            adjustedBitmap.Dispose();
                            adjustedBitmap = tempImage;
                        }
                    }
                }
            }
            else
            {
                // Without cropping, portrait images are also turned to landscape, with the same
                // dispose rule.
                if (adjustedBitmap.Height > adjustedBitmap.Width)
                {
                    var rotateOp = new ImageOperations.Rotate90(90);
                    {
                        FastBitmap tempImage = null;
                        rotateOp.Execute(adjustedBitmap, ref tempImage);

                        if (tempImage != null)
                        {
                            adjustedBitmap.Dispose();
                            adjustedBitmap = tempImage;
                        }
                    }
                }
            }

            Log.Debug("TwainReader:  Image acquired - side={0}, lighting={1}", key.Side, key.Lighting);

            // The bitmap is stored whether or not a request exists. The event fires here only if a
            // request had registered the container first; otherwise OnCaptureImageAsync fires it
            // later. A second image with the same key is ignored, because the container is
            // write-once.
            var exists = true;
            ImageContainer imageContainer;
            lock (m_Images)
            {
                if (!m_Images.TryGetValue(key, out imageContainer))
                {
                    imageContainer = new ImageContainer();
                    m_Images.Add(key, imageContainer);
                    exists = false;
                }

                imageContainer.SetBitmap(adjustedBitmap);
            }

            if (exists)
            {
                FireImageCapturedEvent(key.Side, key.Lighting, new DocumentCaptureSettings(), imageContainer.Bitmap);
            }

            stopwatch.Stop();

            Log.Debug("TwainReader:  Exiting Source_ImageAcquired [{0} ms]", stopwatch.ElapsedMilliseconds);
        }

        private void DocumentDetectionPollingWorker_Poll(object sender, EventArgs e)
        {
            // TryEnter skips this poll when another thread holds the lock, such as a state change
            // in SetAutoDocumentDetect, instead of blocking the polling thread. The finally block
            // releases the lock taken here.
            if (Monitor.TryEnter(this))
            {
                try
                {
                    // Detection runs only while the status is exactly Opened. Jammed, Closed and
                    // other statuses skip it.
                    if (DeviceStatus != DeviceStatus.Opened)
                    {
                        return;
                    }

                    // In AutoTest mode the feeder is not read during RemoveDetect.
                    // isDocumentPresent then stays false, so removal is reported on the next poll.
                    if (IsReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect))
                    {
                        var isDocumentPresent = false;

                        // m_AutoTest support - don't check feeder during RemoveDetect state
                        if (!m_Settings.AutoTest || IsReaderState(DocumentReaderState.InsertDetect))
                        {
                            isDocumentPresent = IsFeederLoaded;
                        }

                        // InsertDetect fires DocumentInserted when a document appears, after the
                        // optional AutoTest delay. If auto-detection is on and the reader is not
                        // Active, the state then moves to RemoveDetect. An empty feeder leaves the
                        // state unchanged.
                        switch (ReaderState)
                        {
                            case DocumentReaderState.InsertDetect:
                                if (isDocumentPresent)
                                {
                                    Log.Debug("TwainReader:  Document inserted");

                                    if (m_Settings.AutoTest && m_Settings.AutoTestDelay > 0)
                                    {
                                        Log.Debug("TwainReader: AutoTestDelay={0}ms", m_Settings.AutoTestDelay);
                                        Thread.Sleep(TimeSpan.FromMilliseconds(m_Settings.AutoTestDelay));
                                    }

                                    FireDocumentInsertedEvent();

                                    if (AutoDocumentDetect && !IsReaderState(DocumentReaderState.Active))
                                    {
                                        SetReaderState(DocumentReaderState.InsertDetect, DocumentReaderState.RemoveDetect);
                                    }
                                }
                                break;
                            case DocumentReaderState.RemoveDetect:
                                if (!isDocumentPresent)
                                {
                                    Log.Debug("TwainReader:  Document removed");
                                    // The state goes to Idle before the event is fired, so
                                    // handlers see the document as gone.
                                    SetReaderState(DocumentReaderState.RemoveDetect, DocumentReaderState.Idle);
                                    // The lock is released while handlers run, because a handler
                                    // may call back into members that take the same lock. It is
                                    // taken again before the finally block releases it.
                                    Monitor.Exit(this); //to avoid deadlock
                                    try
                                    {
                                        FireDocumentRemovedEvent();
                                    }
                                    finally
                                    {
                                        Monitor.Enter(this);
                                    }

                                    // With auto-detection on, the reader goes back to waiting for
                                    // the next insert.
                                    if (AutoDocumentDetect)
                                    {
                                        SetReaderState(DocumentReaderState.Idle, DocumentReaderState.InsertDetect);
                                    }
                                }
                                break;
                        }
                    }
                }

                catch (Exception exp)
                {
                    // Errors are recorded as the last device error and do not stop the polling
                    // worker.
                    SetLastDeviceError(new CaldaVelException("TwainReader:  Unexpected exception in DocumentDetectionPollingWorker_Poll", exp));
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }

        private void DeviceOnlinePollingWorker_Poll(object sender, EventArgs e)
        {
            // Same TryEnter pattern as document detection, so an online check never waits behind a
            // state change.
            if (Monitor.TryEnter(this))
            {
                try
                {
                    // An offline reading closes the reader from the polling thread. OnClose's
                    // re-entry flag stops a second close from starting while this one is still
                    // running.
                    if (!IsDeviceOnline)
                    {
                        if (Log.IsSupressed)
                        {
                            Log.ResumeAllCategories(); // To activate the log, this has to be done in the thread
                        }

                        Log.Info("TwainReader:  Device '{0}' is offline", DeviceName);
                        Close();
                    }
                    else if (DeviceStatus == DeviceStatus.Jammed)
                    {
                        // A Jammed device goes back to Opened once the feeder no longer reads as
                        // Jammed, and DeviceCleared is queued on the event worker.
                        if (!IsFeederJammed)
                        {
                            // Reset status to opened
                            DeviceStatus = DeviceStatus.Opened;
                            m_EventWorker.QueueTask(new Action(() => { FireDeviceClearedEvent(); }));
                        }
                    }
                }
                catch (Exception exp)
                {
                    SetLastDeviceError(new CaldaVelException("TwainReader:  Unexpected exception in DeviceOnlinePollingWorker_Poll", exp));
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }

        #endregion

        #region --- Private Properties ---

        /// <summary>
        /// Gets the serial number of the connected device
        /// </summary>
        /// <remarks>
        /// Should only be called from TWAIN thread - accesses the TWAIN interface
        /// </remarks>
        public string SerialNumber
        {
            get
            {
                // The three 1000-series types return "NA" without querying the device. Every other
                // type reads the serial number capability, which needs an open m_Source.
                if (m_DeviceType != DeviceType.ScanShell1000B
                   && m_DeviceType != DeviceType.ScanShell1000NB
                   && m_DeviceType != DeviceType.ScanShell1000C)
                {
                    return m_Source.GetCapabilityAsString(CapSerialNumber, TwMSG.Get);
                }
                else
                {
                    return "NA";
                }
            }
        }

        private bool IsFeederLoaded
        {
            get
            {
                // Runs the feeder query on the TWAIN thread and rethrows its error on the calling
                // thread.
                var task = m_TwainWorker.QueueTaskAndWait(new Func<FeederState>(TwainThread_GetFeederState));
                if (task.Error != null)
                {
                    throw task.Error;
                }

                var state = (FeederState)task.Result;
                // Updates the base class's DocumentInReader on every read, so this property has a
                // side effect even when it is used only as a test.
                DocumentInReader = (state == FeederState.Loaded);
                return DocumentInReader;
            }
        }

        private bool IsFeederJammed
        {
            get
            {
                // A separate device query from IsFeederLoaded. On ID15xx it can also try an eject
                // first, through TwainThread_GetFeederState.
                var task = m_TwainWorker.QueueTaskAndWait(new Func<FeederState>(TwainThread_GetFeederState));
                if (task.Error != null)
                {
                    throw task.Error;
                }

                return (FeederState)task.Result == FeederState.Jammed;
            }
        }

        private bool IsDeviceOnline
        {
            get
            {
                // Runs TwainThread_GetDeviceOnline on the TWAIN thread, which also updates
                // m_IsOnline.
                var task = m_TwainWorker.QueueTaskAndWait(new Func<bool>(TwainThread_GetDeviceOnline));
                if (task.Error != null)
                {
                    throw task.Error;
                }

                return (bool)task.Result;
            }
        }

        #endregion

        #region --- Private Methods ---

        private void FireImageCapturedEvent(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings, FastBitmap bitmap)
        {
            // Wraps the arguments into event args that carry this reader's DeviceName, and logs
            // the image size, or null.
            var imageString = (bitmap != null) ? bitmap.Size.ToString() : "null";
            Log.Debug("TwainReader:  Firing ImageCaptured event - side={0}, lighting={1} - image={2}", side, lighting, imageString);
            FireImageCapturedEvent(new ImageCapturedEventArgs(this, side, lighting, settings, bitmap, DeviceName));
        }

        private void FireDataCapturedEvent(ReaderDataType dataType, string dataIdentifier, byte[] data)
        {
            // Logs only the byte count of the data, never its content.
            var dataString = (data != null) ? string.Format("{0} bytes", data.Length) : "null";
            Log.Debug("TwainReader:  Firing DataCaptured event - type={0}, identifier={1} - data={2}", dataType, dataIdentifier, dataString);
            FireDataCapturedEvent(new DataCapturedEventArgs(this, dataType, dataIdentifier, data, DeviceName));
        }

        private ImageKey GetImageKeyFromIndex(int index)
        {
            // Images from a back pass are labelled as back. Every other duplex state labels the
            // side-relative images as front.
            DocumentSide captureSide = DocumentSide.Front;

            if (m_DuplexCaptureState == DuplexCaptureState.BackPass)
            {
                captureSide = DocumentSide.Back;
            }

            ImageKey result = null;

            // Index 0 is white light on the current side. Index 1 is infrared on the current side
            // for WiseScan400 and back white for other devices. Indexes 2 and 3 are front and back
            // infrared. Any other index gives null.
            switch (index)
            {
                case 0:
                    result = new ImageKey(captureSide, new DocumentLighting(DocumentLighting.LightSpectrum.White));
                    break;
                case 1:
                    //Wisescan 400 delivers the infrared image of the captured side as the second image
                    if (m_DeviceType == DeviceType.WiseScan400)
                    {
                        result = new ImageKey(captureSide, new DocumentLighting(DocumentLighting.LightSpectrum.Infrared));
                    }
                    else
                    {
                        result = new ImageKey(DocumentSide.Back, new DocumentLighting(DocumentLighting.LightSpectrum.White));
                    }
                    break;
                case 2:
                    result = new ImageKey(DocumentSide.Front, new DocumentLighting(DocumentLighting.LightSpectrum.Infrared));
                    break;
                case 3:
                    result = new ImageKey(DocumentSide.Back, new DocumentLighting(DocumentLighting.LightSpectrum.Infrared));
                    break;
            }

            return result;
        }

        private bool IsImageSupported(DocumentSide side, DocumentLighting lighting)
        {
            var supported = false;

            // Diffuse-axis lighting is never supported, whatever the spectrum.
            if (lighting.Axis == DocumentLighting.LightAxis.Diffuse)
            {
                return supported;
            }

            // Infrared: none for WIS1000; front, or any side with duplex enabled, for WiseScan400;
            // front only for ID1xx and ID15xx; none for other types. White: front, or any side
            // with duplex enabled. Every other spectrum is unsupported.
            switch (lighting.Spectrum)
            {
                case DocumentLighting.LightSpectrum.Infrared:
                    switch (m_DeviceType)
                    {
                        case DeviceType.WIS1000:
                            break;

                        // Only the front light is supported without the duplex option 
                        case DeviceType.WiseScan400:
                            supported = (side == DocumentSide.Front) || DuplexEnabled;
                            break;

                        case DeviceType.ID1xx:
                        case DeviceType.ID15xx:
                            supported = (side == DocumentSide.Front);
                            break;
                    }
                    break;

                case DocumentLighting.LightSpectrum.White:
                    supported = (side == DocumentSide.Front) || DuplexEnabled;
                    break;
            }

            return supported;
        }

        private bool IsDataSupported(ReaderDataType dataType, string dataIdentified)
        {
            // The identifier is not checked, so any magstripe identifier counts as supported on
            // ID1xx and ID15xx.
            return dataType == ReaderDataType.Magstripe
                  && (m_DeviceType == DeviceType.ID1xx || m_DeviceType == DeviceType.ID15xx);
        }

        private void FireAllPendingCaptures()
        {
            // Both tables are scanned under their locks and the null results are fired afterwards,
            // so event handlers never run while a table lock is held.
            var incompleteImages = new List<ImageKey>();

            lock (m_Images)
            {
                foreach (var image in m_Images)
                {
                    // A container that is still empty is marked set with null and recorded.
                    // Containers that were already filled, including those already answered with
                    // null, are not fired again.
                    if (image.Value.Bitmap == null && !image.Value.IsBitmapSet)
                    {
                        image.Value.SetBitmap(null);
                        incompleteImages.Add(image.Key);
                    }
                }
            }

            foreach (var image in incompleteImages)
            {
                FireImageCapturedEvent(image.Side, image.Lighting, new DocumentCaptureSettings(), null);
            }

            var incompleteData = new List<DataKey>();
            lock (m_Data)
            {
                foreach (var data in m_Data)
                {
                    if (data.Value.Data == null && !data.Value.IsDataSet)
                    {
                        data.Value.SetData(null);
                        incompleteData.Add(data.Key);
                    }
                }
            }
            foreach (var data in incompleteData)
            {
                FireDataCapturedEvent(data.DataType, data.DataIdentifier, null);
            }
        }

        /// <summary>
        /// get the information related to a twainName.
        /// we use this sources that enumerate a device name but they are not the same as we know it windows.
        /// we have to match then to be able to be found them for other twain drivers like Kofax.
        /// </summary>
        /// <param name="sourceName">The name that enumerate the twain source of the device</param>
        /// <param name="winDeviceName">The windows device name to be found for matching</param>
        /// <param name="featureName">the licensing name in case it is not a standard one "Device_TWAIN"</param>
        /// <param name="canDeviceApearAsPhantom">When this is true the source is enumerated even the device is offline</param>
        /// <param name="skipIsDeviceConnected">When the association is not known then skip it. the source manager has better way to know if the device is connected</param>
        private static void deviceFeature(string sourceName,
                                          ref string winDeviceName,
                                          ref string featureName,
                                          ref Boolean canDeviceApearAsPhantom,
                                          ref Boolean skipIsDeviceConnected)
        {
            // Resets both flags first, so values passed in by the caller have no effect.
            // featureName is set on every path, while winDeviceName is changed only for the names
            // that map to a different Windows device name.
            canDeviceApearAsPhantom = false;
            skipIsDeviceConnected = false;

            // The first four known sources get their own or the generic feature, are marked
            // phantom-capable, and skip the Windows connection check, leaving detection to the
            // source.
            if (string.Compare(sourceName, "CaldaVel ID-1xx Document Reader", true) == 0)
            {
                featureName = "Device_ID100_ID200";
                canDeviceApearAsPhantom = true;
                skipIsDeviceConnected = true;
                return;
            }

            if (string.Compare(sourceName, "CaldaVel ID-15xx Document Reader", true) == 0)
            {
                featureName = "Device_ID15xx";
                canDeviceApearAsPhantom = true;
                skipIsDeviceConnected = true;
                return;
            }

            if (string.Compare(sourceName, "WiseScan400", true) == 0)
            {
                featureName = "Device_TWAIN";
                canDeviceApearAsPhantom = true;
                skipIsDeviceConnected = true;
                return;
            }

            if (string.Compare(sourceName, "WiseCube IDCardScanner Source", true) == 0)
            {
                featureName = "Device_WIS1000";
                canDeviceApearAsPhantom = true;
                skipIsDeviceConnected = true;
                return;
            }

            if (string.Compare(sourceName, "ScanShell 800R", true) == 0)
            {
                featureName = "Device_TWAIN";
                canDeviceApearAsPhantom = true;
                return;
            }

            if (string.Compare(sourceName, "ScanShell 800NR", true) == 0)
            {
                featureName = "Device_TWAIN";
                canDeviceApearAsPhantom = true;
                return;
            }

            if (string.Compare(sourceName, "ScanShell 800DX", true) == 0)
            {
                featureName = "Device_TWAIN";
                canDeviceApearAsPhantom = true;
                return;
            }

            if (string.Compare(sourceName, "ScanShell 800DXN", true) == 0)
            {
                featureName = "Device_TWAIN";
                canDeviceApearAsPhantom = true;
                return;
            }

            if (string.Compare(sourceName, "ScanShell 3100D", true) == 0)
            {
                featureName = "Device_TWAIN";
                canDeviceApearAsPhantom = true;
                return;
            }

            if (string.Compare(sourceName, "ScanShell 3100DN", true) == 0)
            {
                featureName = "Device_TWAIN";
                canDeviceApearAsPhantom = true;
                return;
            }

            // These short source names are mapped to the longer device name that the Windows
            // connection check has to match.
            if (string.Compare(sourceName, "SS1000B", true) == 0)
            {
                featureName = "Device_TWAIN";
                canDeviceApearAsPhantom = true;
                winDeviceName = "ScanShell 1000B";
                return;
            }

            if (string.Compare(sourceName, "SS1000C", true) == 0)
            {
                featureName = "Device_TWAIN";
                canDeviceApearAsPhantom = true;
                winDeviceName = "ScanShell 1000C";
                return;
            }

            if (string.Compare(sourceName, "SS1000NB", true) == 0)
            {
                featureName = "Device_TWAIN";
                canDeviceApearAsPhantom = true;
                winDeviceName = "ScanShell 1000NB";
                return;
            }

            if (string.Compare(sourceName, "i-Dentify ID-120", true) == 0)
            {
                featureName = "Device_ID120";
                canDeviceApearAsPhantom = true;
                winDeviceName = "i-Dentify ID-120";
                return;
            }

            if (string.Compare(sourceName, "ScanShell 2000NR", true) == 0)
            {
                featureName = "Device_TWAIN";
                canDeviceApearAsPhantom = true;
                return;
            }

            if (string.Compare(sourceName, "ScanShell 2000R", true) == 0)
            {
                featureName = "Device_TWAIN";
                canDeviceApearAsPhantom = true;
                return;
            }

            if (string.Compare(sourceName, "PaperStream IP fi-60F", true) == 0)
            {
                featureName = "Device_TWAIN";
                canDeviceApearAsPhantom = true;
                winDeviceName = "fi-60F";
                return;
            }

            if (string.Compare(sourceName, "PaperStream IP fi-65F", true) == 0)
            {
                featureName = "Device_TWAIN";
                canDeviceApearAsPhantom = true;
                winDeviceName = "fi-65F";
                return;
            }

            // Any name not matched above uses the generic TWAIN feature, is not phantom-capable,
            // and is not checked against Windows devices.
            featureName = "Device_TWAIN";
        }

        //This function will be called before acquire and will enable the acquisition in case
        private bool IsDeviceCalibrated()
        {
            //Return true as default. Later and just in case of need to check calibration we are going to return false in case
            //the device is not calibrated.
            var result = true;

            // Only the eight listed types can report that they are not calibrated: true from the
            // calibration capability on an open source means not calibrated. Every other type, or
            // a source that is not open, counts as calibrated.
            if (   m_DeviceType == DeviceType.ScanShell2000NR  || m_DeviceType == DeviceType.ScanShell2000R
                || m_DeviceType == DeviceType.ScanShell3100D   || m_DeviceType == DeviceType.ScanShell3100DN
                || m_DeviceType == DeviceType.ScanShell800DX   || m_DeviceType == DeviceType.ScanShell800DXN
                || m_DeviceType == DeviceType.ScanShell800NR   || m_DeviceType == DeviceType.ScanShell800R)
            {
                if (m_Source.IsOpen)
                {
                    if (m_Source.GetCapabilityAsBool(CapAcuFillCalibrate, TwMSG.Get))
                    {
                        result = false;
                    }
                }
            }

            return result;
        }

        #endregion

        #region --- Static Methods ---

        private static void OpenSourceManager()
        {
            // Returns without opening anything when the worker's window has no handle yet, because
            // the TWAIN message hook needs that window.
            if (m_TwainWorker.Window.Handle == IntPtr.Zero)
            {
                return;
            }
            // The source manager is created once and shared by all instances. Open is called again
            // on every call, with a new hook on the worker's window.
            if (m_SourceManager == null)
            {
                m_SourceManager = new TwainSourceManager();
            }
            m_SourceManager.Open(new FormsTwainMessageHook(m_TwainWorker.Window));
        }

        private static void CloseSourceManager()
        {
            // Closes and releases the shared source manager, so the next OpenSourceManager call
            // creates a new one.
            if (m_SourceManager != null)
            {
                m_SourceManager.Close();
                m_SourceManager = null;
            }
        }

        #endregion

        #region --- IDisposable Members ---

        public override void Dispose()
        {
            // Disposes the base class first, then this instance's polling and event threads. The
            // shared TWAIN thread is left running; Shutdown stops it.
            base.Dispose();

            if (m_PollingThread != null)
            {
                m_PollingThread.Dispose();
                m_PollingThread = null;
            }
            if (m_EventThread != null)
            {
                m_EventThread.Dispose();
                m_EventThread = null;
            }
        }

        #endregion
    }
}
