/*
 * Stands in for a document reader by replaying stored document samples instead of talking to
 * hardware. A polling worker checks whether an external emulator holds a named global mutex. While
 * the reader is in insert-detect state, the poll reads an encoded XML command file that names a
 * sample and carries capture options. Loading that sample raises document-inserted, and a later
 * poll raises document-removed unless the state has changed by then. Image and data captures are
 * queued to a delegate worker on the same worker thread; they read from the current sample and
 * apply the exclude, invert, reverse and white-only options. The sample is disposed at end of
 * document or close, and reloaded from the last selection path when it is needed again.
 */
using System;
using System.IO;
using System.Xml;
using System.Net;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Xml.Linq;
using System.Drawing;
using System.Globalization;

using CaldaVel.MiteTia.Common;
using CaldaVel.Common;
using CaldaVel.Common.Threading;
using CaldaVel.Common.Devices2;
using CaldaVel.Common.Imaging;

namespace CaldaVel.MiteTia.Devices2
{
    /// <summary>
    /// Document reader whose device list, insert detection and capture results all come from the
    /// emulator's mutex and command file rather than from a device driver.
    /// </summary>
    public class IdentifyEmulator : DocumentReaderImpl
    {
        private readonly XNamespace xmlns = "http://schemas.caldavel.example/2009/06/CaldaVel.SampleManagement.SampleContract";

        /// <summary>
        /// The only device name this reader enumerates or opens. OnOpen splits it on '/': the
        /// segment after the first slash becomes the model and the segment after the second becomes
        /// the serial number.
        /// </summary>
        private const string emulatorDeviceName = "CaldaVel/i-Dentify Emulator/0";
        /// <summary>
        /// Name of the global mutex that EmulatorOnline probes; the emulator counts as running only
        /// while some other holder owns it.
        /// </summary>
        private const string EmulatorEventName = "Global\\i-DentifyEmulator";

        /// <summary>
        /// Hosts both workers below; started at the end of OnOpen and stopped at the start of
        /// OnClose.
        /// </summary>
        private AssignableWorkerThread m_Thread = new AssignableWorkerThread();
        /// <summary>
        /// Runs every capture request, synchronous or asynchronous, so sample reads and the
        /// capture-completed event go through one queue.
        /// </summary>
        private DelegateWorker m_Worker = new DelegateWorker();
        /// <summary>
        /// Drives OnPoll, which watches the mutex and the command file.
        /// </summary>
        private DynamicPollingWorker m_DetectPollingWorker = new DynamicPollingWorker() { Name = "i-Dentify Emulator Detection Worker" };

        /// <summary>
        /// Stays empty until OnOpen sets it, so File.Exists in CheckForCommand returns false before
        /// the reader is opened.
        /// </summary>
        private string m_CommandFilename = string.Empty;
        private bool m_AutoDocumentDetect = true;
        /// <summary>
        /// Rebuilt from scratch on every GetSupportedDataTypes call; the initial Image value only
        /// holds until the first call.
        /// </summary>
        private ReaderDataType m_SupportedDataTypes = ReaderDataType.Image;

        /// <summary>
        /// The sample owned by this reader. It is disposed and nulled by OnEndDocument and OnClose,
        /// and it is replaced whenever a fresh command file loads a new selection.
        /// </summary>
        private IDocumentSample m_CurrentSample;
        /// <summary>
        /// Reset to default each time the sample changes. OnCaptureDataAsync fills it from the
        /// first chip read so later chip groups reuse the same standard.
        /// </summary>
        private ChipEncodingStandard m_chipEncodingStandard;
        /// <summary>
        /// Built from the username and password in the last command file read, and reused whenever
        /// the sample is reloaded from m_PreviousSample.
        /// </summary>
        private ICredentials m_Credentials;
        /// <summary>
        /// Options read from attributes of the command file's selection element; each is false when
        /// its attribute is absent.
        /// </summary>
        private bool m_ExcludeFront, m_ExcludeBack, m_Exclude2D, m_ExcludeMRZ, m_ExcludeMS, m_ExcludeSC, m_InvertFront, m_InvertBack, m_Reverse, m_WhiteOnly, m_ResolutionIndependent;
        /// <summary>
        /// Selection path of the last sample that loaded successfully. It lets OnBeginDocument and
        /// the info getters reload the sample after OnEndDocument disposed it, and it drives
        /// CanBeTriggered.
        /// </summary>
        private string m_PreviousSample = null;

        public IdentifyEmulator()
        {
            // Base polling interval; the other settings below adjust the polling rate relative to
            // it.
            m_DetectPollingWorker.PollingInterval = 250;
            m_DetectPollingWorker.AcceleratedModeMultiplier = 0.4f;
            m_DetectPollingWorker.AcceleratedModeTimeout = 30 * 1000;
            m_DetectPollingWorker.NormalModeTimeout = 300 * 1000;
            m_DetectPollingWorker.PassiveModeMultiplier = 4;
            // Each poll tick runs OnPoll on the worker thread.
            m_DetectPollingWorker.Poll += new EventHandler(OnPoll);

            m_Thread.Name = "i-Dentify Emulator Thread";
            // Both workers share this one named thread, so polling and capture tasks are handled
            // by the same thread object.
            m_Thread.Add(m_Worker);
            m_Thread.Add(m_DetectPollingWorker);
        }

        /// <summary>
        /// Describes the reader from the current sample when one is loaded, and falls back to the
        /// base description otherwise.
        /// </summary>
        public override DocumentReaderInfo DocumentReaderInfo
        {
            // The chip and magstripe flags are derived from the sample's binary descriptions by
            // substring, so a DataSource such as "MagneticStripe" matches "Mag".
            get => m_CurrentSample != null ?
                new DocumentReaderInfo
                {
                    Calibrated = !this.GetCalibrationRequired(),
                    CalibrationDate = DateTime.MinValue,
                    DeviceClass = this.GetType().Name,
                    DeviceModel = m_CurrentSample.DeviceModel,
                    DeviceName = m_CurrentSample.DeviceName,
                    DeviceVersion = this.DeviceVersion,
                    DocumentSource = GetDocumentSource(),
                    DuplexEnabled = this.DuplexEnabled,
                    DuplexEngaged = this.DuplexEngaged,
                    DuplexSupported = this.DuplexSupported,
                    HasContactlessChipReader = this.m_CurrentSample != null ? this.m_CurrentSample.BinaryDescriptions.Any(desc => desc.DataSource.Contains("Contactless")) : (this.SupportedDataTypes & ReaderDataType.ContactlessCard) != 0,
                    HasMagstripeReader = this.m_CurrentSample != null ? this.m_CurrentSample.BinaryDescriptions.Any(desc => desc.DataSource.Contains("Mag")) : (this.SupportedDataTypes & ReaderDataType.Magstripe) != 0,
                    MeasuredResolution = !this.m_ResolutionIndependent,
                    SensorType = GetSensorType(this.m_CurrentSample),
                    SerialNumber = m_CurrentSample.DeviceSerialNumber,
                    ReaderAuthSensitivity = ReaderAuthenticationSensitivity.Off | ReaderAuthenticationSensitivity.Working
                } :
                base.DocumentReaderInfo;
        }

        /// <summary>
        /// Licensing is not enforced for the emulator.
        /// </summary>
        protected override bool OnIsLicensed()
        {
            return true;
        }

        /// <summary>
        /// Returns the single emulator device only while the emulator's mutex is held; otherwise
        /// the list is empty and nothing can be opened.
        /// </summary>
        protected override string[] OnEnumerateDevices(XmlElement deviceSettings)
        {
            if (!EmulatorOnline)
                return new string[0];
            else
                return new string[] { emulatorDeviceName };
        }

        /// <summary>
        /// Opens the emulator device: it resolves the command file path, resets status and state,
        /// fills in the identity fields, and starts polling.
        /// </summary>
        protected override void OnOpen(string deviceName, XmlElement deviceSettings)
        {
            Log.Debug("IdentifyEmulator:  Entering OnOpen({0})", deviceName);

            try
            {
                // Any name other than the emulator constant is rejected before any state is
                // touched.
                if (deviceName != emulatorDeviceName)
                    throw new CaldaVelException("i-DentifyEmulator [{0}] not found", deviceName);

                // AbsolutePath expands the bracketed common-application-data token, and the
                // command file name is then appended to the resulting folder.
                this.m_CommandFilename = AbsolutePath.GetAbsolutePath(@"[CommonApplicationData]\CaldaVel\MiteTia\devices\i-DentifyEmulator");
                this.m_CommandFilename = Path.Combine(m_CommandFilename, "command.ats");

                this.DeviceStatus = DeviceStatus.Arrival;
                // Any previous state is forced to Idle so detection starts from a known point.
                this.SetReaderState(DocumentReaderState.Any, DocumentReaderState.Idle);
                this.SetLastDeviceError(null);
                this.SetDeviceName(deviceName);
                this.SetDeviceModel(deviceName.Split('/').ElementAtOrDefault(1) ?? "i-Dentify Emulator");
                this.SetDeviceSerialNumber(deviceName.Split('/').ElementAtOrDefault(2) ?? "0");
                // The reported device version is the version of the executing assembly.
                this.SetDeviceVersion(Assembly.GetExecutingAssembly().GetName().Version.ToString());

                Log.Info("IdentifyEmulator [{0}] initialized.  Configuration settings:", this.DeviceName);
                Log.Info("     emulatorCommandPath = [{0}]", m_CommandFilename);

                // With auto-detect on, the reader begins in InsertDetect so the first poll already
                // looks for a command file.
                if (this.AutoDocumentDetect)
                    this.SetReaderState(DocumentReaderState.Idle, DocumentReaderState.InsertDetect);

                // The thread is started last, so OnPoll never runs before the command path and
                // reader state are set.
                m_Thread.Start();
            }
            catch
            {
                // Closing on failure stops the thread and resets status before the exception is
                // rethrown, so a failed open leaves no polling behind.
                this.OnClose();
                throw;
            }

            Log.Debug("IdentifyEmulator:  Exiting OnOpen");
        }

        /// <summary>
        /// Releases the reader: it stops the thread, drops the sample and selection, and returns
        /// status and state to their closed values.
        /// </summary>
        protected override void OnClose()
        {
            Log.Debug("IdentifyEmulator:  Entering OnClose");

            // The thread is stopped before the sample is disposed, since capture tasks and polling
            // on that thread read m_CurrentSample.
            m_Thread.Stop(10000, true);

            if (m_CurrentSample != null)
            {
                m_CurrentSample.Dispose();
                m_CurrentSample = null;
            }
            // Clearing the selection makes CanBeTriggered false and prevents reloads until a new
            // command file arrives.
            m_PreviousSample = null;

            this.DeviceStatus = DeviceStatus.UnknownDevice;
            this.SetReaderState(DocumentReaderState.Any, DocumentReaderState.Idle);
            this.SetLastDeviceError(null);

            Log.Debug("IdentifyEmulator:  Exiting OnClose");
        }

        /// <summary>
        /// Polling is suspended first; either detect state is then moved to Idle under the same
        /// lock that SetAutoDocumentDetect and OnPoll use.
        /// </summary>
        protected override void OnSuspend()
        {
            Log.Debug("IdentifyEmulator:  Entering OnSuspend");

            this.m_DetectPollingWorker.Suspend();

            lock (this)
            {
                if (this.IsReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect))
                    this.SetReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect, DocumentReaderState.Idle);
            }

            Log.Debug("IdentifyEmulator:  Exiting OnSuspend");
        }

        /// <summary>
        /// Resuming goes to RemoveDetect rather than InsertDetect. The first poll after resume
        /// therefore reports a removal and then returns to InsertDetect.
        /// </summary>
        protected override void OnResume()
        {
            Log.Debug("IdentifyEmulator:  Entering OnResume");
            lock (this)
            {
                if (this.AutoDocumentDetect && this.IsReaderState(DocumentReaderState.Idle))
                    this.SetReaderState(DocumentReaderState.Idle, DocumentReaderState.RemoveDetect);
            }
            this.m_DetectPollingWorker.Resume();

            Log.Debug("IdentifyEmulator:  Exiting OnResume");
        }

        /// <summary>
        /// Derives the readable data types from the current sample, reloading it from the last
        /// selection if it was disposed. With no sample the result is None. For example, a sample
        /// with images plus "MRZ" and "Magstripe" binaries yields Image, MRZ and Magstripe.
        /// </summary>
        protected override ReaderDataType GetSupportedDataTypes()
        {
            Log.Debug("IdentifyEmulator:  Entering GetSupportedDataTypes");

            m_SupportedDataTypes = ReaderDataType.None;

            if (m_CurrentSample == null && !string.IsNullOrEmpty(m_PreviousSample))
            {
                // Lazy reload after OnEndDocument; the chip encoding cache is reset because it
                // belonged to the disposed instance.
                m_CurrentSample = DocumentSampleManager.Load(m_PreviousSample, m_Credentials);
                m_chipEncodingStandard = default(ChipEncodingStandard);
            }

            if (m_CurrentSample != null)
            {
                // Any image description at all marks Image as supported.
                if (m_CurrentSample.ImageDescriptions.Count > 0)
                    m_SupportedDataTypes |= ReaderDataType.Image;

                foreach (BinaryDescription desc in m_CurrentSample.BinaryDescriptions)
                {
                    // DataSource is matched by exact, case-sensitive string; two spellings each
                    // map to Barcode and to Magstripe.
                    switch (desc.DataSource)
                    {
                        case "Barcode":
                        case "2DBarcode":
                            m_SupportedDataTypes |= ReaderDataType.Barcode;
                            break;

                        case "MagneticStripe":
                        case "Magstripe":
                            m_SupportedDataTypes |= ReaderDataType.Magstripe;
                            break;

                        case "MRZ":
                            m_SupportedDataTypes |= ReaderDataType.MRZ;
                            break;

                        default:
                            // Sources not matched exactly fall through to this prefix test, so any
                            // SmartCard or Contactless prefixed name counts as a contactless chip
                            // and all other names are ignored.
                            if (desc.DataSource.StartsWith("SmartCard") || desc.DataSource.StartsWith("Contactless"))
                                m_SupportedDataTypes |= ReaderDataType.ContactlessCard;
                            break;
                    }
                }

            }

            Log.Debug("IdentifyEmulator:  Exiting GetSupportedDataTypes = {0}", m_SupportedDataTypes);

            return m_SupportedDataTypes;
        }

        protected override bool GetCalibrationRequired()
        {
            return false;
        }

        /// <summary>
        /// Reports the sample identity as a JSON object holding its id, source and device name,
        /// with null source or device name written as empty strings. With no sample it defers to
        /// the base class.
        /// </summary>
        public override string GetDocumentSource()
        {
            if (m_CurrentSample == null && !string.IsNullOrEmpty(m_PreviousSample))
            {
                m_CurrentSample = DocumentSampleManager.Load(m_PreviousSample, m_Credentials);
                m_chipEncodingStandard = default(ChipEncodingStandard);
            }

            if (m_CurrentSample == null)
                return base.GetDocumentSource();

            // _DocumentSource is the data contract that shapes the JSON written below.
            var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(_DocumentSource));

            using (var ms = new MemoryStream())
            {
                serializer.WriteObject(ms, new _DocumentSource { Id = m_CurrentSample.Id, Source = m_CurrentSample.Source ?? string.Empty, DeviceName = m_CurrentSample.DeviceName ?? string.Empty });

                // The serialized bytes are turned back into text with the system default encoding.
                return Encoding.Default.GetString(ms.ToArray());
            }
        }

        protected override bool GetAutoDocumentDetect()
        {
            return m_AutoDocumentDetect;
        }

        /// <summary>
        /// Turns automatic insert and remove detection on or off, moving the reader between Idle
        /// and the detect states without touching any other state.
        /// </summary>
        protected override void SetAutoDocumentDetect(bool autoDocumentDetect)
        {
            Log.Debug($"IdentifyEmulator:  Entering SetAutoDocumentDetect({autoDocumentDetect})");

            // Setting the current value again is a no-op, so no state transition happens.
            if (m_AutoDocumentDetect == autoDocumentDetect)
                return;

            lock (this)
            {
                // Detection only starts from Idle, so an Active document session is not
                // interrupted.
                if (autoDocumentDetect)
                {
                    if (this.IsReaderState(DocumentReaderState.Idle))
                        this.SetReaderState(DocumentReaderState.Idle, DocumentReaderState.InsertDetect);
                }
                else if (this.IsReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect))
                    this.SetReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect, DocumentReaderState.Idle);

                // The flag is stored inside the lock, so OnPoll and OnResume, which read it under
                // the same lock, see it together with the matching state.
                m_AutoDocumentDetect = autoDocumentDetect;
            }

            Log.Debug("IdentifyEmulator:  Exiting SetAutoDocumentDetect");
        }

        protected override bool GetAlertIndicator()
        {
            return false;
        }

        protected override void SetAlertIndicator(bool value)
        {
        }

        /// <summary>
        /// Becomes true once any command has loaded a sample, and stays true until close clears the
        /// selection.
        /// </summary>
        public override bool CanBeTriggered => this.m_PreviousSample != null;

        /// <summary>
        /// Duplex is always reported as enabled and supported, and the setter ignores its argument.
        /// </summary>
        protected override bool GetDuplexEnabled() => true;

        protected override bool GetDuplexSupported() => true;

        protected override void SetDuplexEnabled(bool duplexEnabled)
        {
        }

        /// <summary>
        /// Cancelling only clears the capture worker; reader state and the current sample are left
        /// as they are.
        /// </summary>
        protected override void OnCancelDocument()
        {
            Log.Debug("IdentifyEmulator: OnCancelDocument called");

            m_Worker.Clear();

            Log.Debug("IdentifyEmulator: OnCancelDocument completed");
        }

        /// <summary>
        /// Starts a document session. If the sample was disposed, it is reloaded from the last
        /// selection; it then throws when no sample can be had.
        /// </summary>
        protected override void OnBeginDocument()
        {
            Log.Debug("IdentifyEmulator: OnBeginDocument called");

            if (m_CurrentSample == null)
            {
                if (!string.IsNullOrEmpty(m_PreviousSample))
                {
                    m_CurrentSample = DocumentSampleManager.Load(m_PreviousSample, m_Credentials);
                    m_chipEncodingStandard = default(ChipEncodingStandard);
                }

                if (m_CurrentSample == null)
                    throw new CaldaVelException("IdentifyEmulator: no sample available");
            }

            // Any of Idle, InsertDetect or RemoveDetect moves to Active, which also stops a
            // pending RemoveDetect poll from reporting a removal during the session.
            this.SetReaderState(DocumentReaderState.Idle | DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect, DocumentReaderState.Active);

            Log.Info("EMULATOR SAMPLE: Path={0}", m_CurrentSample.Source);
            Log.Debug("SampleOptions [ ExcludeFront={0}, ExcludeBack={1}, Exclude2D={2}, ExcludeMRZ={3}, ExcludeMS={4}, ExcludeSC={5}, InvertFront={6}, InvertBack={7}, Reverse={8}, WhiteOnly={9}, ResolutionIndependent={10} ]", this.m_ExcludeFront, this.m_ExcludeBack, this.m_Exclude2D, this.m_ExcludeMRZ, this.m_ExcludeMS, this.m_ExcludeSC, this.m_InvertFront, this.m_InvertBack, this.m_Reverse, this.m_WhiteOnly, this.m_ResolutionIndependent);

            Log.Debug("IdentifyEmulator: OnBeginDocument completed");
        }

        protected override void OnEndDocument()
        {
            Log.Debug("IdentifyEmulator: OnEndDocument called");

            // The sample is released at the end of every document; the next begin, capture or info
            // query reloads it from m_PreviousSample.
            if (m_CurrentSample != null)
            {
                m_CurrentSample.Dispose();
                m_CurrentSample = null;
                m_chipEncodingStandard = default(ChipEncodingStandard);
            }

            Log.Debug("IdentifyEmulator: OnEndDocument completed");
        }

        protected override void OnBeginCapture()
        {
            Log.Debug("IdentifyEmulator: OnBeginCapture called");
            Log.Debug("IdentifyEmulator: OnBeginCapture completed");
        }

        protected override void OnEndCapture()
        {
            Log.Debug("IdentifyEmulator: OnEndCapture called");

            // Completion is queued on the same worker as the asynchronous captures rather than
            // raised directly.
            m_Worker.QueueTask(new Action(FireCaptureCompletedEvent));

            Log.Debug("IdentifyEmulator: OnEndCapture completed");
        }

        protected override bool OnCompareLighting(DocumentLighting lighting1, DocumentLighting lighting2)
        {
            return lighting1.Equals(lighting2);
        }

        /// <summary>
        /// Synchronous image capture. The lambda runs on the worker, and QueueTaskAndWait blocks
        /// this caller until it returns the image or null.
        /// </summary>
        protected override FastBitmap OnCaptureImage(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings)
        {
            Log.Debug("IdentifyEmulator: OnCaptureImage - side={0}, lighting={1}, settings={2}", side, lighting, settings);

            return m_Worker.QueueTaskAndWait(new Func<DocumentSide, DocumentLighting, DocumentCaptureProfile, FastBitmap>((_side, _lighting, _settings) =>
            {
                // Builds the sample's lighting key from the axis name followed by the spectrum
                // name, leaving out the axis when it is None; for example, no axis with White
                // spectrum gives "White".
                var lightingDescription = $"{(_lighting.Axis == DocumentLighting.LightAxis.None ? string.Empty : _lighting.Axis.ToString())}{_lighting.Spectrum.ToString()}";
                // Reverse swaps Front and Back only when the sample has images on more than one
                // distinct side; with a single-sided sample the requested side is kept.
                DocumentSide actualSide = m_Reverse && this.m_CurrentSample != null && this.m_CurrentSample.ImageDescriptions.Select(i => i.Side).Distinct().Count() > 1 ? (_side == DocumentSide.Front ? DocumentSide.Back : DocumentSide.Front) : _side;

                // Null is returned when there is no sample, when the side actually read is
                // excluded, or when white-only is set and the requested lighting is not plain
                // white.
                FastBitmap image = m_CurrentSample == null || (actualSide == DocumentSide.Front && m_ExcludeFront || actualSide == DocumentSide.Back && m_ExcludeBack) || (m_WhiteOnly && !_lighting.Equals(new DocumentLighting(DocumentLighting.LightSpectrum.White))) ? null : m_CurrentSample.GetImage(actualSide.ToString(), lightingDescription);

                if (image != null)
                {
                    // Inversion is keyed to the requested side, not the side actually read. The
                    // image is rotated 180 degrees by converting it to a Bitmap, disposing the
                    // original, and wrapping the rotated copy in a new FastBitmap.
                    if (_side == DocumentSide.Front && m_InvertFront)
                    {
                        using (var bitmap = image.ToBitmap())
                        {
                            image.Dispose();
                            bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
                            image = new FastBitmap(bitmap);
                        }
                    }
                    if (_side == DocumentSide.Back && m_InvertBack)
                    {
                        using (var bitmap = image.ToBitmap())
                        {
                            image.Dispose();
                            bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
                            image = new FastBitmap(bitmap);
                        }
                    }
                }

                return image;
            }), side, lighting, settings).Result as FastBitmap;
        }

        /// <summary>
        /// Asynchronous image capture. It always raises ImageCaptured once per request, with a null
        /// image when nothing applies.
        /// </summary>
        protected override void OnCaptureImageAsync(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings)
        {
            Log.Debug("IdentifyEmulator: OnCaptureImageAsync - side={0}, lighting={1}, settings={2}", side, lighting, settings);

            m_Worker.QueueTask(new Action<DocumentSide, DocumentLighting, DocumentCaptureSettings>((_side, _lighting, _settings) =>
            {
                Log.Debug("IdentifyEmulator: OnCaptureImageAsync (Impl) - side={0}, lighting={1}, settings={2}", _side, _lighting, _settings);

                var lightingDescription = $"{(_lighting.Axis == DocumentLighting.LightAxis.None ? string.Empty : _lighting.Axis.ToString())}{_lighting.Spectrum.ToString()}";
                // Counts the distinct sides among non-"Location" images that survive the exclusion
                // flags. With reverse set, the flags are cross-applied, so back images are kept
                // unless excludeFront is set and front images unless excludeBack is set.
                var hasReverse = this.m_CurrentSample.ImageDescriptions.Where(desc => !desc.Lighting.Equals("Location", StringComparison.InvariantCultureIgnoreCase)).Where(desc => m_Reverse ? desc.Side.Parse<DocumentSide>() == DocumentSide.Back && !m_ExcludeFront || desc.Side.Parse<DocumentSide>() == DocumentSide.Front && !m_ExcludeBack : desc.Side.Parse<DocumentSide>() == DocumentSide.Front && !m_ExcludeFront || desc.Side.Parse<DocumentSide>() == DocumentSide.Back && !m_ExcludeBack).Select(desc => desc.Side).Distinct().Count() > 1;
                // First surviving side in description order, since GroupBy keeps first-seen order;
                // if none survive, this is DocumentSide's default value.
                var reversed = this.m_CurrentSample.ImageDescriptions.Where(desc => !desc.Lighting.Equals("Location", StringComparison.InvariantCultureIgnoreCase)).Where(desc => m_Reverse ? desc.Side.Parse<DocumentSide>() == DocumentSide.Back && !m_ExcludeFront || desc.Side.Parse<DocumentSide>() == DocumentSide.Front && !m_ExcludeBack : desc.Side.Parse<DocumentSide>() == DocumentSide.Front && !m_ExcludeFront || desc.Side.Parse<DocumentSide>() == DocumentSide.Back && !m_ExcludeBack).Select(desc => desc.Side.Parse<DocumentSide>()).GroupBy(value => value).Select(group => group.Key).FirstOrDefault();
                // When two sides survive, the requested side is used, flipped with Reverse() if
                // reverse is set. With one side, a Front request maps to that side and a Back
                // request to its Reverse(). For example, a sample with only back images and no
                // reverse turns a Front request into Back.
                var realSide = hasReverse ? m_Reverse ? _side.Reverse() : _side : (_side == DocumentSide.Front ? reversed : reversed.Reverse());

                // The exclusion test mirrors the filtering above, swapping excludeFront and
                // excludeBack when reverse is set.
                FastBitmap image = m_CurrentSample == null || (realSide == DocumentSide.Front && (m_Reverse ? m_ExcludeBack : m_ExcludeFront) || realSide == DocumentSide.Back && (m_Reverse ? m_ExcludeFront : m_ExcludeBack)) || (m_WhiteOnly && !_lighting.Equals(new DocumentLighting(DocumentLighting.LightSpectrum.White))) ? null : m_CurrentSample.GetImage(realSide.ToString(), lightingDescription);
                if (image != null)
                {
                    try
                    {
                        // Here inversion is tied to the first surviving side rather than to Front
                        // and Back literally; rotation errors are logged and the event is still
                        // raised.
                        if (_side == reversed && this.m_InvertFront)
                        {
                            using (var bitmap = image.ToBitmap())
                            {
                                image.Dispose();
                                bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
                                image = new FastBitmap(bitmap);
                            }
                        }
                        if (_side == reversed.Reverse() && this.m_InvertBack)
                        {
                            using (var bitmap = image.ToBitmap())
                            {
                                image.Dispose();
                                bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
                                image = new FastBitmap(bitmap);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                    }
                }

                var hasReducedResolution = false;
                // Reduced resolution is only estimated for white lighting without "Coaxial" in the
                // key, using the stored encoded bytes.
                if (image != null && lightingDescription.Contains("White") && !lightingDescription.Contains("Coaxial"))
                {
                    try
                    {
                        string mimeType;
                        var data = this.m_CurrentSample.GetImageBytes(side.ToString(), lightingDescription, out mimeType);
                        // Compares the raw 24-bit size with the encoded size. A 1000x600 image is
                        // 1,800,000 raw bytes, so a 100,000-byte JPEG gives 18 and is flagged,
                        // while a 200,000-byte file gives 9 and is not.
                        var compressionRatio = ((float)image.Width * (float)image.Height * 3) / (long)data.Length;
                        switch (mimeType)
                        {
                            // Only the JPEG 2000, JPEG and JPEG XR MIME types are tested; other
                            // formats never set the flag.
                            case "image/jp2":
                            case "image/jpeg":
                            case "image/vnd.ms-photo":
                                if (compressionRatio > 12)
                                    hasReducedResolution = true;
                                break;
                        }
                    }
                    catch
                    {
                    }
                }

                FireImageCapturedEvent(new ImageCapturedEventArgs(this, _side, _lighting, _settings, image, m_CurrentSample.Source, hasReducedResolution));
            }), side, lighting, settings);
        }

        /// <summary>
        /// Synchronous data capture. It returns null for any data type other than the four handled
        /// here, for excluded types, and when the sample holds no matching binary.
        /// </summary>
        protected override object OnCaptureData(ReaderDataType dataType, string dataIdentifier)
        {
            Log.Debug("IdentifyEmulator: OnCaptureData - dataType={0}, dataIdentifier={1}", dataType, dataIdentifier);

            return m_Worker.QueueTaskAndWait(new Func<ReaderDataType, string, object>((_dataType, _dataIdentifier) =>
            {
                object data = null;
                if ((_dataType == ReaderDataType.Barcode && !this.m_Exclude2D) || (_dataType == ReaderDataType.MRZ && !this.m_ExcludeMRZ) || (_dataType == ReaderDataType.Magstripe && !this.m_ExcludeMS) || (_dataType == ReaderDataType.ContactlessCard && !this.m_ExcludeSC))
                {
                    var bytes = this.m_CurrentSample == null ? null : this.m_CurrentSample.GetBinary(_dataIdentifier);
                    if (_dataType == ReaderDataType.ContactlessCard)
                    {
                        // A chip group is always returned, marked Missing when the sample has no
                        // bytes for it.
                        var result = bytes == null ? ChipResult.Missing : ChipResult.Enabled;
                        // The chip group is the text after the first underscore in the identifier,
                        // parsed case-insensitively as ChipDataGroup; an identifier without an
                        // underscore makes the indexing throw.
                        var group = _dataIdentifier.Split('_')[1];
                        // Unlike the asynchronous path, this always passes the default encoding
                        // standard and does not update the cache.
                        data = new ChipData((ChipDataGroup)Enum.Parse(typeof(ChipDataGroup), group, true), result, bytes, default(ChipEncodingStandard));
                    }
                    else if (_dataType == ReaderDataType.Barcode)
                    {
                        if (bytes != null)
                            data = new BarcodeData[] { new BarcodeData(DocumentSide.Back, DocumentBarcodeType.PDF417, SizeF.Empty, bytes) };
                    }
                    else if (_dataType == ReaderDataType.MRZ)
                        data = bytes;
                    else if (_dataType == ReaderDataType.Magstripe)
                        data = bytes;
                }

                return data;
            }), dataType, dataIdentifier).Result;
        }

        /// <summary>
        /// Asynchronous data capture. It builds the same results as OnCaptureData, but it always
        /// raises DataCaptured; data is null on exclusion or error.
        /// </summary>
        protected override void OnCaptureDataAsync(ReaderDataType dataType, string dataIdentifier)
        {
            Log.Debug("IdentifyEmulator: OnCaptureDataAsync - dataType={0}, dataIdentifier={1}", dataType, dataIdentifier);

            m_Worker.QueueTask(new Action<ReaderDataType, string>((_dataType, _dataIdentifier) =>
            {
                Log.Debug("IdentifyEmulator: OnCaptureDataAsync (Impl) - dataType={0}, dataIdentifier={1}", _dataType, _dataIdentifier);

                object data = null;
                if ((_dataType == ReaderDataType.Barcode && !this.m_Exclude2D) || (_dataType == ReaderDataType.MRZ && !this.m_ExcludeMRZ) || (_dataType == ReaderDataType.Magstripe && !this.m_ExcludeMS) || (_dataType == ReaderDataType.ContactlessCard && !this.m_ExcludeSC))
                {
                    try
                    {
                        var bytes = this.m_CurrentSample == null ? null : this.m_CurrentSample.GetBinary(_dataIdentifier);

                        if (_dataType == ReaderDataType.ContactlessCard)
                        {
                            var result = bytes == null ? ChipResult.Missing : ChipResult.Enabled;
                            var group = _dataIdentifier.Split('_')[1];
                            // The cached standard is passed in, so every chip group after the
                            // first in a sample is decoded with the same standard.
                            var chipData = new ChipData((ChipDataGroup)Enum.Parse(typeof(ChipDataGroup), group, true), result, bytes, m_chipEncodingStandard);
                            // Only the first chip read after a sample loads fills the cache; it is
                            // cleared again when the sample is replaced or disposed.
                            if (m_chipEncodingStandard == default(ChipEncodingStandard))
                            {
                                m_chipEncodingStandard = chipData.chipEncodingStandard;
                            }

                            data = chipData;
                        }
                        else if (_dataType == ReaderDataType.Barcode)
                        {
                            if (bytes != null)
                                data = new BarcodeData[] { new BarcodeData(DocumentSide.Back, DocumentBarcodeType.PDF417, SizeF.Empty, bytes ) };
                        }
                        else if (_dataType == ReaderDataType.MRZ)
                            data = bytes;
                        else if (_dataType == ReaderDataType.Magstripe)
                            data = bytes;
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                    }
                }

                // The source is null when no sample is loaded.
                FireDataCapturedEvent(new DataCapturedEventArgs(this, _dataType, _dataIdentifier, data, m_CurrentSample?.Source));
            }), dataType, dataIdentifier);
        }

        protected override void OnSetDataAccessKey(string key)
        {
        }

        /// <summary>
        /// Runs on every poll. It closes the reader once the emulator goes offline, and otherwise
        /// moves between InsertDetect and RemoveDetect, raising the matching events.
        /// </summary>
        private void OnPoll(object sender, EventArgs e)
        {
            if (!EmulatorOnline)
            {
                // Suppressed log categories are resumed so the offline transition is logged.
                if (Log.IsSupressed)
                    Log.ResumeAllCategories();

                if (this.IsOpen)
                    this.Close();

                Log.Info("IdentifyEmulator: Emulator is now offline");
                return;
            }

            switch (this.ReaderState)
            {
                case DocumentReaderState.InsertDetect:
                    // Insertion needs a fresh command file that actually loaded a sample; a stale
                    // or failed command leaves the reader in InsertDetect.
                    if (CheckForCommand() && IsSampleSelected())
                    {
                        Log.Debug("IdentifyEmulator:  Document inserted");
                        // The state goes to Idle before the inserted event fires, and moves on to
                        // RemoveDetect only if auto-detect is still on and no handler has changed
                        // the state.
                        this.SetReaderState(DocumentReaderState.InsertDetect, DocumentReaderState.Idle);
                        this.FireDocumentInsertedEvent();

                        lock (this)
                        {
                            if (this.AutoDocumentDetect && this.IsReaderState(DocumentReaderState.Idle))
                                this.SetReaderState(DocumentReaderState.Idle, DocumentReaderState.RemoveDetect);
                        }
                    }
                    break;

                case DocumentReaderState.RemoveDetect:
                    // No physical check is made: the poll after an insertion reports a removal
                    // unless OnBeginDocument has already moved the state to Active.
                    Log.Debug("IdentifyEmulator:  Document removed");
                    this.SetReaderState(DocumentReaderState.RemoveDetect, DocumentReaderState.Idle);
                    this.FireDocumentRemovedEvent();

                    lock (this)
                    {
                        if (this.AutoDocumentDetect && this.IsReaderState(DocumentReaderState.Idle))
                            this.SetReaderState(DocumentReaderState.Idle, DocumentReaderState.InsertDetect);
                    }
                    break;
            }
        }

        private bool IsSampleSelected()
        {
            return m_CurrentSample != null;
        }

        /// <summary>
        /// Reads, applies and deletes the command file. It returns true only when the file is
        /// recent and its selection loaded into a sample.
        /// </summary>
        private bool CheckForCommand()
        {
            bool commandFound = false;
            if (File.Exists(m_CommandFilename))
            {
                try
                {
                    // Up to 20 attempts, 100 ms apart, are made to open and parse the file with no
                    // sharing, so a writer still holding it only delays the read.
                    for (int attempt = 0, maxAttempts = 20; attempt < maxAttempts; attempt++)
                    {
                        try
                        {
                            using (var fs = new FileStream(m_CommandFilename, FileMode.Open, FileAccess.Read, FileShare.None))
                            {
                                // The file content passes through EnDeCoder before it is parsed as
                                // XML.
                                var doc = XDocument.Load(XmlReader.Create(new EnDeCoder().DecodeStream(fs)));

                                // The command and timestamp elements must be present; a missing
                                // one throws, and the catch below counts it as a failed attempt.
                                var command = doc.Root.Element("command").Value;
                                var selection = doc.Root.Element("selection")?.Value;
                                var timestampValue = doc.Root.Element("timestamp").Value;
                                // The timestamp is parsed with the invariant culture, so the
                                // writer must use culture-neutral formatting.
                                var timestamp = DateTime.Parse(timestampValue, CultureInfo.InvariantCulture);
                                var username = doc.Root.Element("username")?.Value ?? string.Empty;
                                var password = doc.Root.Element("password")?.Value ?? string.Empty;

                                // Credentials and option flags are applied even when the timestamp
                                // turns out to be stale.
                                m_Credentials = new NetworkCredential(username, password);
                                // Each flag is true only when its attribute exists and
                                // Convert.ToBoolean accepts its text; "true" in any case works,
                                // and other text throws FormatException and causes a retry.
                                m_ExcludeFront = doc.Root.Element("selection").Attribute("excludeFront") is var excludeFront && excludeFront != null && Convert.ToBoolean(excludeFront.Value);
                                m_ExcludeBack = doc.Root.Element("selection").Attribute("excludeBack") is var excludeBack && excludeBack != null && Convert.ToBoolean(excludeBack.Value);
                                m_Exclude2D = doc.Root.Element("selection").Attribute("exclude2D") is var exclude2D && exclude2D != null && Convert.ToBoolean(exclude2D.Value);
                                m_ExcludeMRZ = doc.Root.Element("selection").Attribute("excludeMRZ") is var excludeMRZ && excludeMRZ != null && Convert.ToBoolean(excludeMRZ.Value);
                                m_ExcludeMS = doc.Root.Element("selection").Attribute("excludeMS") is var excludeMS && excludeMS != null && Convert.ToBoolean(excludeMS.Value);
                                m_ExcludeSC = doc.Root.Element("selection").Attribute("excludeSC") is var excludeSC && excludeSC != null && Convert.ToBoolean(excludeSC.Value);
                                m_InvertFront = doc.Root.Element("selection").Attribute("invertFront") is var invertFront && invertFront != null && Convert.ToBoolean(invertFront.Value);
                                m_InvertBack = doc.Root.Element("selection").Attribute("invertBack") is var invertBack && invertBack != null && Convert.ToBoolean(invertBack.Value);
                                m_Reverse = doc.Root.Element("selection").Attribute("reverse") is var reverse && reverse != null && Convert.ToBoolean(reverse.Value);
                                m_WhiteOnly = doc.Root.Element("selection").Attribute("whiteOnly") is var whiteOnly && whiteOnly != null && Convert.ToBoolean(whiteOnly.Value);
                                m_ResolutionIndependent = doc.Root.Element("selection").Attribute("resolutionIndependent") is var resolutionIndependent && resolutionIndependent != null && Convert.ToBoolean(resolutionIndependent.Value);

                                // Commands more than five minutes old are ignored, so a leftover
                                // file from an earlier run cannot insert a document; a timestamp
                                // in the future gives a negative age and passes.
                                if (((DateTime.Now - timestamp).TotalMinutes > 5))
                                {
                                    Log.Debug("IdentifyEmulator:  Invalid dated command file, file was created on [{0}]", timestampValue);
                                    commandFound = false;
                                }
                                else
                                {
                                    try
                                    {
                                        // The old sample is released before loading. If the load
                                        // fails, m_CurrentSample stays null, the error is
                                        // recorded, and the command reports false.
                                        if (m_CurrentSample != null)
                                        {
                                            m_CurrentSample.Dispose();
                                            m_CurrentSample = null;
                                            m_chipEncodingStandard = default(ChipEncodingStandard);
                                        }

                                        var stopwatch = Stopwatch.StartNew();
                                        m_CurrentSample = DocumentSampleManager.Load(selection, m_Credentials);
                                        m_chipEncodingStandard = default(ChipEncodingStandard);
                                        stopwatch.Stop();
                                        Log.Debug("IdentifyEmulator: loaded sample {0} in {1}ms", selection, stopwatch.ElapsedMilliseconds);
                                        // The selection is remembered only after a successful
                                        // load, so reloads never use a path that failed.
                                        m_PreviousSample = selection;
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.Warning(ex, "Could not load sample for path '{0}', message={1}", selection, ex.Message);
                                        SetLastDeviceError(ex);
                                    }

                                    commandFound = IsSampleSelected();
                                }
                            }
                            // One successful read ends the loop, whatever the command's outcome.
                            break;
                        }
                        catch
                        {
                            if (attempt == maxAttempts)
                                throw;
                            else
                                Thread.Sleep(100);
                        }
                    }
                }
                finally
                {
                    // The file is deleted whether or not it could be read, so each command is
                    // consumed at most once.
                    File.Delete(m_CommandFilename);
                }
            }
            
            return commandFound;
        }

        /// <summary>
        /// Reports whether another process holds the emulator's global mutex.
        /// </summary>
        private static bool EmulatorOnline
        {
            get
            {
                bool active = false;
                try
                {
                    bool created = false;
                    // The mutex is requested with initial ownership. If it already existed,
                    // created is false and the emulator counts as running.
                    using (var mutex = new Mutex(true, EmulatorEventName, out created))
                    {
                        active = !created;
                        // A mutex this call created itself is released and disposed at once, so
                        // the probe does not make the emulator look present to later checks.
                        if (created)
                            mutex.ReleaseMutex();
                    }
                }
                catch
                {
                }

                return active;
            }
        }

        /// <summary>
        /// Polls at the normal rate while auto-detect is on and a detect state is active, and
        /// switches to the passive modifier in every other state.
        /// </summary>
        protected override void OnReaderStateChanged(DocumentReaderState oldState, DocumentReaderState newState)
        {
            if (this.AutoDocumentDetect && this.IsReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect))
                m_DetectPollingWorker.PollingModifier = CaldaVel.Common.Threading.DynamicPollingWorker.PollingModifierEnum.None;
            else
                m_DetectPollingWorker.PollingModifier = CaldaVel.Common.Threading.DynamicPollingWorker.PollingModifierEnum.Passive;
        }
    }
}
