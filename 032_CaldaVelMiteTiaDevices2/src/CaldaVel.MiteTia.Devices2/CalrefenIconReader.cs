/*
 * Drives a document scanner through the Calrefen.Scan library and adapts it to the asynchronous
 * reader model of DocumentReaderImpl. Device work is queued on a single device worker thread, and
 * capture-complete notification runs on a separate completion worker. The capture flow has four
 * steps. OnCaptureImageAsync records the requested side and lighting and registers a wait handle.
 * OnBeginCapture queues BeginCaptureImpl, which configures infrared and visible snapshots and
 * triggers them. Each snapshot event is turned into an ImageCaptured event and sets its handle.
 * OnEndCapture then queues FireCaptureCompleted, which waits on all registered handles before
 * reporting completion. Document presence events move the reader between InsertDetect,
 * RemoveDetect, Idle and Active, and the static deviceSync lock guards most access to the lazily
 * created Device object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using CaldaVel.Common;
using CaldaVel.Common.Devices2;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Threading;
using CaldaVel.MiteTia.Common;
using Calrefen.Scan;
using Color = Calrefen.Scan.Color;

namespace CaldaVel.MiteTia.Devices2
{
    /// <summary>
    /// Provides the implementation of the <see cref="IDocumentReader"/> interface for the Calrefen Icon device.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class CalrefenIconReader : DocumentReaderImpl
    {
        #region Constructors

        /// <summary>
        /// Creates a new instance of the <see cref="CalrefenIconReader"/> class.
        /// </summary>
        public CalrefenIconReader()
        {
            // Automatic detection starts on, and OnOpen sets it back to true on every open, so a
            // value changed before opening does not survive.
            m_AutoDocumentDetect = true;

            // The completion worker is only attached to its thread in OnOpen, and both are started
            // there, so nothing queued on it runs before the reader is opened.
            m_CompleteThread = new AssignableWorkerThread { Name = "Calrefen Capture Complete Thread" };
            m_CompleteWorker = new DelegateWorker { Name = "Calrefen Capture Complete Worker" };

            // The device worker and the polling worker are both attached to this thread below; the
            // thread itself is started in OnOpen.
            m_DeviceThread = new AssignableWorkerThread { Name = "Calrefen Icon Device Thread" };
            m_DeviceWorker = new DelegateWorker { Name = "Calrefen Icon Device Worker" };
            // Holds every task returned when an LED or buzzer change is queued; callers lock the
            // list itself because those changes can come from different threads.
            m_DeviceTasks = new List<IDelegateTask>();
            // One entry per requested side and lighting in the current capture;
            // FireCaptureCompleted waits until every entry is signalled.
            m_DeviceCaptureWaitHandles = new List<WaitHandle>();

            // Each poll pumps the device library's event queue, which is how document, snapshot,
            // MRZ and state events reach the handlers below.
            m_PollingWorker = new DynamicPollingWorker { Name = "Calrefen Icon Polling Worker" };
            
            m_Settings = new CalrefenIconReaderSettings();
            SensorType = SensorType.Infrared;
            MeasuredResolution = true;

            m_DeviceThread.Add(m_DeviceWorker);

            m_PollingWorker.Poll += PollingWorker_Poll;
            // A poll every 200 ms, and each poll passes 100 to Runtime.HandleNextEvent.
            m_PollingWorker.PollingInterval = 200;

            m_DeviceThread.Add(m_PollingWorker);
            // Only near-infrared and white light get a slot; ultraviolet snapshots are discarded
            // by snapshotEventHandlerProxy, and BeginCaptureImpl leaves that light disabled.
            m_IrImageCaptureInfo = new DocumentCaptureInfo(DocumentLighting.LightSpectrum.NearInfrared);
            m_WhiteImageCaptureInfo = new DocumentCaptureInfo(DocumentLighting.LightSpectrum.White);

            Bitmap t = new Bitmap(1, 1);
            t.SetPixel(0, 0, System.Drawing.Color.Black);
            // A 2000 x 1300 all-black 24 bpp image. It is cloned whenever the device supplies no
            // picture for the chosen crop mode, so ImageCaptured still fires and the side's wait
            // handle is still set.
            blackBitmap = new Bitmap(2000, 1300, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(blackBitmap))
            {
                g.Clear(System.Drawing.Color.Black);
            }

            // The first OpenImpl waits up to 100 polls of 100 ms (about 10 s) for the device to
            // reach the Good state; OpenImpl lowers this to 30 polls (about 3 s) for later opens.
            iWaitCyclesForGoodDeviceStatus = 100; 
        }

        #endregion

        #region ImageCaptureDevice Members

        #region Overrides

        /// <summary>
        /// Gets the state of the alert indicator
        /// </summary>
        /// <returns>A boolean indicating if the alert indicator is on</returns>
        protected override Boolean GetAlertIndicator()
        {
            // Returns the last value given to SetAlertIndicator; the device itself is not queried.
            return (m_AlertIndicator);
        }

        /// <summary>
        /// Gets whether AutoDocumentDetect is enabled for this image capture device
        /// </summary>
        /// <returns>A boolean indicating if AutoDocumentDetect is enabled</returns>
        protected override Boolean GetAutoDocumentDetect()
        {
            return (m_AutoDocumentDetect);
        }

        /// <summary>
        /// Gets whether device calibration is required for this image capture device
        /// </summary>
        /// <returns>A boolean indicating if device calibration is required</returns>
        protected override Boolean GetCalibrationRequired()
        {
            // The device never asks for calibration.
            return (false);
        }

        /// <summary>
        /// Returns the flag stored by SetDuplexEnabled.
        /// </summary>
        protected override bool GetDuplexEnabled()
        {
            return(m_DuplexEnabled);
        }
        /// <summary>
        /// GetDuplexSupported always returns false, so the LED signal is given whenever duplex is
        /// enabled. The white LED runs with on 200 ms, off 200 ms and repeat 0, which makes
        /// SetHWDeviceLed compute Duration (200+200)*0 = 0. Because flash is true, no revert to
        /// green follows.
        /// </summary>
        public override void FlipDocumentRequested()
        {
           if (DuplexEnabled && !DuplexSupported)
           {
               SetDeviceLED(Color.White, (uint)200, (uint)200, (uint)0, true);
           }
        }
        /// <summary>
        /// The hardware scans one side per snapshot; a back side needs the document to be flipped
        /// and captured again.
        /// </summary>
        protected override bool GetDuplexSupported()
        {
            return (false);
        }


        /// <summary>
        /// Gets the data types supported by the reader
        /// </summary>
        /// <returns>Image, plus MRZ when MRZ reading is enabled</returns>
        protected override ReaderDataType GetSupportedDataTypes()
        {
            // Image data is always offered; MRZ is offered only when the settings enable MRZ
            // reading, which also switches on the device's MRZ events in OpenImpl.
            var dataTypes = ReaderDataType.Image;
            if(m_Settings.ReadMrz)
            {
                dataTypes |= ReaderDataType.MRZ;
            }
            return dataTypes;
        }

        /// <summary>
        /// Handles the library's document presence event. It locks on this, the same lock OnResume
        /// and OnSuspend take, so a presence change and a suspend or resume do not interleave their
        /// state transitions.
        /// </summary>
        private void documentEventHandlerProxy(object o, DocumentEventArgs args)
        {
            lock (this)
            {
                if (args.Present == true)
                {
                    Log.Debug("CalrefenIconReader: Document inserted");

                    // DocumentInReader is updated before the state check, so OnResume and
                    // SetAutoDocumentDetect pick RemoveDetect or InsertDetect correctly even when
                    // this event is otherwise ignored.
                    DocumentInReader = true;
                    try
                    {
                        // An insertion is reported only in InsertDetect; in any other state it is
                        // only logged, and the message depends on whether detection is enabled.
                        if (IsReaderState(DocumentReaderState.InsertDetect))
                        {
                            try
                            {
                                Monitor.Enter(this);
                                FireDocumentInsertedEvent();
                            }
                            finally
                            {
                                Monitor.Exit(this);
                            }
                            // If the event handlers did not move the reader to Active, detection
                            // switches to watching for removal, so the next event reported for
                            // this document is its removal.
                            if (AutoDocumentDetect && !IsReaderState(DocumentReaderState.Active))
                            {
                                SetReaderState(DocumentReaderState.InsertDetect, DocumentReaderState.RemoveDetect);
                            }
                        }
                        else if (m_DetectEnabled == true)
                        {
                            Log.Debug("CalrefenIconReader: DocumentInserted called while reader state = {0}", ReaderState);
                        }
                        else
                        {
                            Log.Debug("CalrefenIconReader: DocumentInserted called but detection is disabled");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are recorded as the last device error instead of being thrown
                        // back into the library's event dispatch.
                        SetLastDeviceError(new CaldaVelException("CalrefenIconReader:documentEventHandlerProxy", ex));
                    }
                }
                else
                {
                    Log.Debug("CalrefenIconReader: Document removed");
                    DocumentInReader = false;
                    try
                    {
                        if (IsReaderState(DocumentReaderState.RemoveDetect))
                        {
                            // The reader goes to Idle before the removed event fires, so handlers
                            // see Idle. Detection returns to InsertDetect only if auto detection
                            // is on and the handlers left the reader in Idle.
                            SetReaderState(DocumentReaderState.RemoveDetect, DocumentReaderState.Idle);
                            try
                            {
                                Monitor.Enter(this);
                                FireDocumentRemovedEvent();
                            }
                            finally
                            {
                                Monitor.Exit(this);
                            }

                            if (AutoDocumentDetect && IsReaderState(DocumentReaderState.Idle))
                            {
                                SetReaderState(DocumentReaderState.Idle, DocumentReaderState.InsertDetect);
                            }
                        }
                        else if (m_DetectEnabled == true)
                        {
                            Log.Debug("CalrefenIconReader: DocumentRemoved called while reader state = {0}", ReaderState);
                        }
                        else
                        {
                            Log.Debug("CalrefenIconReader: DocumentRemoved called but detection disabled");
                        }
                    }
                    catch (Exception ex)
                    {
                        SetLastDeviceError(new CaldaVelException("CalrefenIconReader: DocumentDetection_DocumentRemoved", ex));
                    }
                }
            }
        }

        /// <summary>
        /// Handles one lit image from a snapshot. It picks the capture slot for the light, copies
        /// the image, optionally crops it in software, fires ImageCaptured and then signals the
        /// slot's front or back wait handle.
        /// </summary>
        private void snapshotEventHandlerProxy(object o, SnapshotEventArgs args)
        {
            try
            {
                DocumentCaptureInfo docCaptureInfo = null;
                switch (args.Light)
                {
                    case Light.Infrared:
                        // Motion of 0.3 or more only adds a log line; the image is still
                        // delivered.
                        if(args.Motion >= 0.3)
                            Log.Debug("CalrefenIconDevice IR image might be blurred");
                        // An unrequested image only produces a warning; it is still fired with
                        // whatever Side, Lighting and Settings the slot currently holds.
                        if (m_IrImageCaptureInfo.infoIsSet == false)
                            Log.Warning("CalrefenIconDevice IR image capture info is not set");
                        docCaptureInfo = m_IrImageCaptureInfo;
                        break;
                    case Light.Visible:
                        if (args.Motion >= 0.3)
                            Log.Debug("CalrefenIconDevice White image might be blurred");
                        if (m_WhiteImageCaptureInfo.infoIsSet == false)
                            Log.Warning("CalrefenIconDevice White image capture info is not set");
                        docCaptureInfo = m_WhiteImageCaptureInfo;
                        break;
                    // Ultraviolet images are dropped here and never fired.
                    case Light.Ultraviolet:
                        return;
                    // For any other light docCaptureInfo stays null, so reading its Side below
                    // throws and the catch block logs the error.
                    default:
                        break;
                }


                Bitmap desktCroppedImage;
                // With device cropping the library's clipped document is used. Otherwise the full
                // pane is used, and CropRotateDeskew processes it further down.
                if (m_Settings.UseDeviceCropping)
                {
                    // Cloning with an explicit rectangle and pixel format draws into a new 24 bpp
                    // bitmap, which is why the library's own images can be disposed at the end of
                    // this handler.
                    if (args.ClippedDocument != null)
                        desktCroppedImage = args.ClippedDocument.Clone(new Rectangle(0, 0, args.ClippedDocument.Width, args.ClippedDocument.Height), PixelFormat.Format24bppRgb);
                    else
                        desktCroppedImage = blackBitmap.Clone(new Rectangle(0, 0, blackBitmap.Width, blackBitmap.Height), PixelFormat.Format24bppRgb);

                    Log.Debug("CalrefenIconReader: using device crop :  Side {0} Lighting {1}", docCaptureInfo.Side, docCaptureInfo.Lighting);
                }
                else
                {
                    if (args.FullPane != null)
                        desktCroppedImage = args.FullPane.Clone(new Rectangle(0, 0, args.FullPane.Width, args.FullPane.Height), PixelFormat.Format24bppRgb);
                    else
                        desktCroppedImage = blackBitmap.Clone(new Rectangle(0, 0, blackBitmap.Width, blackBitmap.Height), PixelFormat.Format24bppRgb);
                    Log.Debug("CalrefenIconReader: using software crop :  Side {0} Lighting {1}", docCaptureInfo.Side, docCaptureInfo.Lighting);
                }

                // The FastBitmap wraps the copied image, and that object is what listeners
                // receive.
                var fastBitmap = new FastBitmap(desktCroppedImage);

                // CropRotateDeskew exists only when OnOpen saw device cropping switched off, so
                // the null check matters only if the settings change after opening.
                if (m_Settings.UseDeviceCropping == false)
                {
                    if (m_CropRotateDeskew != null)
                        m_CropRotateDeskew.Execute(fastBitmap);
                }
                Log.Debug("CalrefenIconReader: FireImageCaptured Side {0} Lighting {1}, image H {2} image W {3}", docCaptureInfo.Side, docCaptureInfo.Lighting, fastBitmap.Height, fastBitmap.Width);
                // The event fires before the handle is set, so FireCaptureCompleted cannot report
                // completion before listeners have received this image.
                FireImageCaptured(docCaptureInfo.Side, docCaptureInfo.Lighting, docCaptureInfo.Settings, fastBitmap);
                // Front images signal waitHandle; every other side signals backWaitHandle,
                // matching the handle that CaptureImageAsyncImpl registered for that request.
                if (docCaptureInfo.Side == DocumentSide.Front)
                    docCaptureInfo.waitHandle.Set();
                else
                    docCaptureInfo.backWaitHandle.Set();
                // Clearing the flag means a later image of the same light arriving without a new
                // request logs the not-set warning.
                docCaptureInfo.infoIsSet = false;
            }
            catch (Exception ex)
            {
                // On failure the handle is not set, so FireCaptureCompleted waits for its full 15
                // s timeout before clearing the device queue.
                Log.Error(ex, "CalrefenIconReader snapshotEventHandlerProxy failed");
            }
            // The library's images are disposed after every event that is not ultraviolet, whether
            // or not the image was delivered.
            if (args.ClippedDocument != null)
                args.ClippedDocument.Dispose();

            if (args.FullPane != null)
                args.FullPane.Dispose();

            if (args.ClippedFace != null)
                args.ClippedFace.Dispose();
        }

        /// <summary>
        /// The library's completion event is only logged; capture completion is reported through
        /// OnEndCapture and FireCaptureCompleted instead.
        /// </summary>
        private void snapshotCompletedEventHandlerProxy(object o, SnapshotCompletedEventArgs args)
        {
            Log.Debug("CalrefenIconReader: snapshotCompletedEvent is called ");
        }

        /// <summary>
        /// The MRZ text from the device is reported unchanged under the identifier "MRZ".
        /// </summary>
        private void mrzEventHandlerProxy(object o, MrzEventArgs args)
        {
            Log.Debug("CalrefenIconReader: mrzEventHandlerProxy MRZ = {0}", args.Mrz);
            FireDataCapturedEvent(new DataCapturedEventArgs(this, ReaderDataType.MRZ, "MRZ", args.Mrz, DeviceName));
            // Setting the flag stops FireCaptureCompleted from also sending an empty MRZ result
            // for this capture.
            m_MrzDataCaptured = true;
        }

        /// <summary>
        /// Parses a "key=value;key=value" string into the device's property dictionary. Empty
        /// segments are skipped, segments without '=' are ignored, and only the first '=' splits.
        /// For example "A=1;;B=x=y;C" sets A to "1" and B to "x=y" and ignores C. A null string
        /// sets nothing.
        /// </summary>
        private void initProperties(Calrefen.Scan.Dictionary dict, string properties)
        {
            if (properties == null)
                return;

            foreach (var property in properties.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var keyValue = property.Split(new[] { '=' }, 2);
                if (keyValue.Length == 2)
                {
                    var key = keyValue[0];
                    var value = keyValue[1];
                    dict[key] = value;
                }
            }
        }

        /// <summary>
        /// Breaks a run-together MRZ into lines by its total length. Lengths 88, 90 and 72 become
        /// two lines of 44, three lines of 30 and two lines of 36. The lines are joined with CR and
        /// trimmed at both ends, then CR and NUL are appended, so an 88-character input becomes
        /// first44 CR second44 CR NUL. Any other length is returned unchanged.
        /// </summary>
        private static String FormatMrz(String codeline)
        {
            var retCodeline = codeline;
            if (codeline.Length == 88)
            {
                retCodeline = $"{codeline.Substring(0, 44)}\r{codeline.Substring(44)}".Trim() + "\r\0";
            }
            else if (codeline.Length == 90)
            {
                retCodeline = $"{codeline.Substring(0, 30)}\r{codeline.Substring(30, 30)}\r{codeline.Substring(60)}".Trim() + "\r\0";
            }
            else if (codeline.Length == 72)
            {
                retCodeline = $"{codeline.Substring(0, 36)}\r{codeline.Substring(36)}".Trim() + "\r\0";
            }

            return retCodeline;
        }

        /// <summary>
        /// Queues the LED-off change and the snapshot on the device worker without waiting, so the
        /// caller returns at once. Errors from BeginCaptureImpl reach CheckTaskError instead of the
        /// caller.
        /// </summary>
        protected override void OnBeginCapture()
        {
            Log.Debug("CalrefenIconReader: Entering OnBeginCapture");

            Stopwatch sw = Stopwatch.StartNew();
            SetDeviceLED(offColor,0, 0, 1, false);
            // Cleared before the snapshot is queued, so an MRZ event from this capture is not
            // confused with one from the previous capture.
            m_MrzDataCaptured = false;
            // Queue up a new task...
            m_DeviceWorker.QueueTaskWithCallback(new Action(delegate () { BeginCaptureImpl(); }), null, CheckTaskError, "CalrefenIconReader.BeginCaptureImpl");
            sw.Stop();
            Log.Debug("CalrefenIconReader: Exiting OnBeginCapture, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }
        /// <summary>
        /// Moving to Active from any idle or detect state turns detection off through
        /// OnReaderStateChanged while the document is processed.
        /// </summary>
        protected override void OnBeginDocument()
        {
            Log.Debug("CalrefenIconReader: Entering OnBeginDocument");

            Stopwatch sw = Stopwatch.StartNew();
            SetReaderState(DocumentReaderState.Idle | DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect, DocumentReaderState.Active);
            SetDeviceLED(offColor, 0, 0, 1, false);
            sw.Stop();
            Log.Debug("CalrefenIconReader: Exiting OnBeginDocument, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Resets the device's snapshot and drops queued device tasks, logging any failure so the
        /// cancel carries on. The handle list is locked with the same lock that
        /// FireCaptureCompleted holds during its wait, so a cancel during that wait blocks until
        /// the wait ends.
        /// </summary>
        protected override void OnCancelDocument()
        {
            Log.Debug("CalrefenIconReader: Entering OnCancelDocument");
            Stopwatch sw = Stopwatch.StartNew();
            try
            {
                getIconDeviceObject().Snapshot.Reset();
                m_DeviceWorker.Clear();
            }
            catch(Exception e)
            {
                Log.Error(e, "CalrefenIconReader.OnCancelDocument, Failed to reset the device");
            }
            lock (m_DeviceCaptureWaitHandles)
            {
                foreach (var handle in m_DeviceCaptureWaitHandles)
                {
                    // Every entry is a ManualResetEvent from a DocumentCaptureInfo, so the cast
                    // holds for all entries.
                    var eventWait = handle as ManualResetEvent;
                    eventWait.Reset();
                }
                m_DeviceCaptureWaitHandles.Clear();
            }
            // Both slots are marked unrequested, so late images from the cancelled capture log a
            // warning.
            m_IrImageCaptureInfo.infoIsSet = false;
            m_WhiteImageCaptureInfo.infoIsSet = false;
            SetDataAccessKey(null);
            sw.Stop();
            Log.Debug("CalrefenIconReader: Exiting OnCancelDocument, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Data is only delivered through OnCaptureDataAsync and its DataCaptured event.
        /// </summary>
        protected override object OnCaptureData(ReaderDataType dataType, String dataIdentifier)
        {
            throw new NotSupportedException("CalrefenIconReader captures data asynchronously only");
        }

        /// <summary>
        /// Images are only delivered through OnCaptureImageAsync and the snapshot event.
        /// </summary>
        protected override FastBitmap OnCaptureImage(CaldaVel.MiteTia.Common.DocumentSide side, CaldaVel.MiteTia.Common.DocumentLighting lighting, CaldaVel.MiteTia.Common.DocumentCaptureSettings settings)
        {
            throw new NotSupportedException("CalrefenIconReader captures images asynchronously only");
        }

        /// <summary>
        /// Answers requests that can be answered at once with a null result. MRZ requests with MRZ
        /// reading enabled get no immediate answer. Their result comes later from
        /// mrzEventHandlerProxy, or as null from FireCaptureCompleted if the device never reads an
        /// MRZ.
        /// </summary>
        protected override void OnCaptureDataAsync(ReaderDataType dataType, String dataIdentifier)
        {
            Log.Debug("CalrefenIconReader: Entering OnCaptureDataAsync, dataType = {0}, dataIdentifier = {1}", dataType, dataIdentifier);
            Stopwatch sw = Stopwatch.StartNew();
            if (dataType == ReaderDataType.ContactlessCard)
            {
                FireDataCapturedEvent(new DataCapturedEventArgs(this, dataType, dataIdentifier, null, DeviceName));
            }
            else if (dataType == ReaderDataType.MRZ)
            {
                if (m_Settings.ReadMrz == false)
                {
                    FireDataCapturedEvent(new DataCapturedEventArgs(this, dataType, dataIdentifier, null, DeviceName));
                }
            }
            else
            {
                Log.Debug("CalrefenIconReader: unsupported data capture requested, dataType = {0}, dataIdentifier = {1}", dataType, dataIdentifier);
                FireDataCapturedEvent(new DataCapturedEventArgs(this, dataType, dataIdentifier, null, DeviceName));
            }
            sw.Stop();
            Log.Debug("CalrefenIconReader: Exiting OnCaptureDataAsync, dataType = {0}, dataIdentifier = {1}, elapsed = {2} ms", dataType, dataIdentifier, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Blocks until CaptureImageAsyncImpl has run on the device thread, so the request's wait
        /// handle is registered before this method returns. The image itself arrives later through
        /// snapshotEventHandlerProxy.
        /// </summary>
        protected override void OnCaptureImageAsync(CaldaVel.MiteTia.Common.DocumentSide side, CaldaVel.MiteTia.Common.DocumentLighting lighting, CaldaVel.MiteTia.Common.DocumentCaptureSettings settings)
        {
            Log.Debug("CalrefenIconReader: Entering OnCaptureImageAsync, side = {0}, lighting = {1}", side, lighting);
            Stopwatch sw = Stopwatch.StartNew();
            m_DeviceWorker.QueueTaskAndWait(new Action<DocumentSide, DocumentLighting, DocumentCaptureSettings>((_side, _lighting, _settings) => { CaptureImageAsyncImpl(_side, _lighting, _settings); }), side, lighting, settings);
            sw.Stop();
            Log.Debug("CalrefenIconReader: Exiting OnCaptureImageAsync, side = {0}, lighting = {1}, elapsed = {2} ms", side, lighting, sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Guards against re-entry, since OnClose can be reached from OnOpen's failure paths, from
        /// BeginCaptureImpl errors and from the Incompatible state event.
        /// </summary>
        protected override void OnClose()
        {
            if (m_DeviceClosing)
            {
                Log.Debug("CalrefenIconReader: Avoiding duplicate OnClose access");
                return;
            }
            m_DeviceClosing = true;
            Log.Debug("CalrefenIconReader: Entering OnClose");
            Stopwatch sw = Stopwatch.StartNew();
            // The reader state is reset only for a device that finished opening.
            if (DeviceStatus == DeviceStatus.Ready)
            {
                SetReaderState(DocumentReaderState.Any, DocumentReaderState.Idle);
            }
            // The order that we dispose of things is significant, we need to close and stop processing
            // the device first, then we clear the worker queue and stop its thread, then we can dispose of
            // the crop-rotate to avoid shutdown problems before closing the device object.  Note that without
            // being able to cancel the current task the Worker.Clear() may block for a while anyway...
            m_DeviceWorker.QueueTaskAndWait(new Action(CloseImpl));

            if (m_CropRotateDeskew != null)
            {
                m_CropRotateDeskew.Dispose();
                m_CropRotateDeskew = null;
            }
            // Both threads are stopped with a 10000 ms timeout after their queues are cleared.
            m_CompleteWorker.Clear();
            m_CompleteThread.Stop(10000, true);

            m_DeviceWorker.Clear();
            m_DeviceThread.Stop(10000, true);
            // The status is set to NotOpened only after the threads stop, so a status check during
            // shutdown still sees the old status.
            DeviceStatus = DeviceStatus.NotOpened;
            // The static open count is lowered only if this instance raised it in OnOpen, so a
            // failed open does not change the count.
            if (m_DeviceCounted)
            {
                m_openDevices--;
                m_DeviceCounted = false;
            }
            m_DeviceClosing = false;
            sw.Stop();
            Log.Debug("CalrefenIconReader: Exiting OnClose, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        protected override Boolean OnCompareLighting(CaldaVel.MiteTia.Common.DocumentLighting lighting1, CaldaVel.MiteTia.Common.DocumentLighting lighting2)
        {
            // Two lightings match exactly when DocumentLighting.Equals says so.
            return (lighting1.Equals(lighting2));
        }

        /// <summary>
        /// Hands completion reporting to the completion worker and keeps the returned task, so
        /// OnEndDocument can wait on its Signal. Exceptions from FireCaptureCompleted are logged as
        /// warnings and never reach the caller.
        /// </summary>
        protected override void OnEndCapture()
        {
            Log.Debug("CalrefenIconReader: Entering OnEndCapture");
            Stopwatch sw = Stopwatch.StartNew();
            m_CompleteTask = m_CompleteWorker.QueueTaskAndWait(new Action(delegate
            {
                try
                {
                    // Queue the call to FireCaptureCompleted to a thread to avoid blocking the device thread...
                    FireCaptureCompleted();
                }
                catch (Exception e)
                {
                    Log.Warning(e, "CalrefenIconReader: Error firing capture completed");
                }
            }));
            sw.Stop();
            Log.Debug("CalrefenIconReader: Exiting OnEndCapture, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        protected override void OnEndDocument()
        {
            Log.Debug("CalrefenIconReader: Entering OnEndDocument");
            Stopwatch sw = Stopwatch.StartNew();
            // Waits up to 20 s for the queued completion, which itself may spend up to 15 s
            // waiting for images, so a document does not end while its completion is still
            // running.
            if (m_CompleteTask != null)
            {
                if (m_CompleteTask.Signal.WaitOne(TimeSpan.FromSeconds(20)) == false)
                {
                    Log.Warning("CalrefenIconReader: Timeout exceeded waiting for queued capture complete task");
                }
                m_CompleteTask = null;
            }
            // Any handles still registered are reset and dropped, so the next document starts with
            // an empty list.
            lock (m_DeviceCaptureWaitHandles)
            {
                foreach (var handle in m_DeviceCaptureWaitHandles)
                {
                    var eventWait = handle as ManualResetEvent;
                    eventWait.Reset();
                }
                m_DeviceCaptureWaitHandles.Clear();
            }
            sw.Stop();
            Log.Debug("CalrefenIconReader: Exiting OnEndDocument, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Gets the shared Calrefen device object, creating it on first use.
        /// </summary>
        /// <returns>The device object.</returns>
        private Device getIconDeviceObject()
        {
            // Creates the device object the first time it is needed, including again after
            // OnEnumerateDevices has disposed it and cleared the field.
            if (gDevice == null)
                gDevice = new Device("");
            return gDevice;
        }

        /// <summary>
        /// Attempts to find attached image capture devices.
        /// </summary>
        /// <param name="deviceSettings">Image capture device settings XML element.</param>
        /// <returns>An array of the unique identifiers of image capture devices that are attached to the system.</returns>
        protected override string[] OnEnumerateDevices(XmlElement deviceSettings)
        {
            // While any reader instance is open (the count is static), enumeration returns null
            // without touching the device.
            if (m_openDevices > 0)
                return null;

            string[] retAr = null;
            lock (deviceSync)
            {
                Device tempDevice = getIconDeviceObject();
                try
                {
                    // Reports one fixed identifier when the device is plugged in and an empty
                    // array when it is not; if Plugged throws, the result stays null.
                    retAr = tempDevice.Plugged ? new string[] { "CALREFEN ICON Scanner 2.1" } : (new string[] { });
                }
                catch (Exception e)
                {
                    Log.Error(e, "CalrefenIconReader.OnEnumerateDevices, Error {0}", e.Message);
                }
                finally
                {
                    // The probe object is disposed and the field cleared, so the next
                    // getIconDeviceObject call creates a new device.
                    tempDevice.Dispose();
                    tempDevice = null;
                    gDevice = null;
                }
            }
            return retAr;
        }

        
        protected override Boolean OnIsLicensed()
        {
            // The reader counts as licensed only when the license enables the
            // Device_Calrefen_IconScanner feature.
            return (SoftwareLicense.GetIsFeatureOptionEnabled("Device_Calrefen_IconScanner"));
        }

        /// <summary>
        /// Opens the image capture device for reading.
        /// </summary>
        /// <param name="deviceName">Image capture device name.</param>
        /// <param name="deviceSettings">Device settings XML element.</param>
        protected override void OnOpen(String deviceName, XmlElement deviceSettings)
        {
            Log.Debug("CalrefenIconReader: Entering OnOpen, deviceName = {0}", deviceName);
            Stopwatch sw = Stopwatch.StartNew();
            // Device creation and configuration loading run under the static device lock shared
            // with enumeration, polling and close.
            lock(deviceSync)
            {
                try
                {
                    Device docImager = getIconDeviceObject();
                    if (docImager == null)
                    {
                        Log.Error("CalrefenIconReader: Failed to open Calrefen Icon device");
                        return;
                    }
                    // A device that reports itself unplugged is only logged; opening still goes
                    // on, and OpenImpl decides success.
                    if (!docImager.Plugged)
                    {
                        Log.Error("CalrefenIconReader: Calrefen Icon device reports unplugged");
                    }
                    m_CompleteThread.Add(m_CompleteWorker);
                    var rootNode = new ConfigurationNode(deviceSettings);
                    // Settings from the inline XML are loaded first. A file named by the href
                    // attribute is then loaded and applied second.
                    m_Settings.LoadConfigData(rootNode);

                    var href = rootNode.GetString("@href", string.Empty);
                    if (!string.IsNullOrEmpty(href))
                    {
                        Log.Debug("CalrefenIconReader: Loading reader configuration, filename = {0}", AbsolutePath.GetAbsolutePath(href));
                        var config = Configuration.LoadFile(href);
                        m_Settings.LoadConfigData(config.RootNode);
                    }
                }
                catch (Exception e)
                {
                    // Any configuration error is wrapped and thrown before the worker threads are
                    // started.
                    throw new CaldaVelException(e, "CalrefenIconReader:  Error loading reader configuration file");
                }
            }
            if (!m_Settings.UseDeviceCropping)
            {
                // Software cropping is created only when device cropping is off, using the Otsu
                // factor, margin and background threshold from the settings.
                m_CropRotateDeskew = new CropRotateDeskew(m_Settings.OtsuFactor, m_Settings.CropMargin, m_Settings.BackgroundThreshold);
            }
            
            try
            {
                m_CompleteThread.Start();
                m_DeviceThread.Start();
                // The threads get 100 ms to start before work is queued on them.
                Thread.Sleep(100);

                // The status stays NotOpened until OpenImpl succeeds, so the Ready check in
                // OnClose does not reset the state on an early failure.
                DeviceStatus = DeviceStatus.NotOpened;
                SetReaderState(DocumentReaderState.Any, DocumentReaderState.Idle);
                SetLastDeviceError(null);
                m_AlertIndicator = false;
                m_AutoDocumentDetect = true;
                // OpenImpl runs on the device thread, and the call waits for its boolean result.
                var opened = (bool)m_DeviceWorker.QueueTaskAndWait(new Func<bool>(OpenImpl)).Result;
                if (opened == false)
                {
                    Log.Warning("CalrefenIconReader: Failed to open the Calrefen Icon device");
                    // On failure OnClose stops the threads and the method returns without
                    // throwing; the status stays NotOpened and the open count is not raised.
                    OnClose();
                    return;
                }
                string model = "Calrefen Icon";
                string serialNum = "1";
                SetDeviceName(deviceName);
                SetDeviceModel(model);
                // The serial number read from the device replaces the initial "1"; if the read
                // fails, the value may be null.
                serialNum = GetDeviceSerialNuber();
                SetDeviceSerialNumber(serialNum);

                DeviceStatus = DeviceStatus.Ready;
                // The instance counts itself so OnEnumerateDevices stops probing while it is open
                // and OnClose lowers the count only once.
                m_openDevices++;
                m_DeviceCounted = true;
                if (AutoDocumentDetect)
                {
                    SetReaderState(DocumentReaderState.Idle, DocumentReaderState.InsertDetect);
                }
            }
            catch (Exception e)
            {
                // Any exception after the threads start closes the device and is then rethrown to
                // the caller.
                Log.Error(e, "CalrefenIconReader.OnOpen failed.");
                OnClose();
                throw;
            }
            finally
            {
                sw.Stop();
                Log.Debug("CalrefenIconReader: Exiting OnOpen, deviceName = {0}, elapsed = {1} ms", deviceName, sw.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// m_DetectEnabled is true in either detect state and false in Idle or Active. It is used
        /// only to choose the log message when a presence event arrives in the wrong state.
        /// </summary>
        protected override void OnReaderStateChanged(DocumentReaderState oldState, DocumentReaderState newState)
        {
            Log.Debug("CalrefenIconReader: Entering OnReaderStateChanged, oldState = {0}, newState = {1}", oldState, newState);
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
            Log.Debug("CalrefenIconReader: Exiting OnReaderStateChanged, oldState = {0}, newState = {1}, elapsed = {2}", oldState, newState, sw.ElapsedMilliseconds);
        }

        protected override void OnResume()
        {
            Log.Debug("CalrefenIconReader: Entering OnResume");
            Stopwatch sw = Stopwatch.StartNew();
            lock (this)
            {
                // On resume detection restarts from Idle and watches for removal if a document is
                // already in the reader, otherwise for insertion.
                if (AutoDocumentDetect && IsReaderState(DocumentReaderState.Idle))
                {
                    SetReaderState(DocumentReaderState.Idle, DocumentInReader ? DocumentReaderState.RemoveDetect : DocumentReaderState.InsertDetect);
                }
            }
            sw.Stop();
            Log.Debug("CalrefenIconReader: Exiting OnResume, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        protected override void OnSetDataAccessKey(String key)
        {
            // The key's value is kept out of the log.
            Log.Debug("CalrefenIconReader: OnSetDataAccessKey, key = {0}", "<key>");
            m_DataAccessKey = key;
        }

        /// <summary>
        /// Suspend stops detection by moving from either detect state to Idle; other states are
        /// left unchanged.
        /// </summary>
        protected override void OnSuspend()
        {
            Log.Debug("CalrefenIconReader: Entering OnSuspend");
            Stopwatch sw = Stopwatch.StartNew();
            lock (this)
            {
                if (IsReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect))
                {
                    SetReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect, DocumentReaderState.Idle);
                }
            }
            sw.Stop();
            Log.Debug("CalrefenIconReader: Exiting OnSuspend, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Stores the flag and queues red for on or off for off, with zero on and off periods. LED
        /// errors are logged rather than thrown.
        /// </summary>
        protected override void SetAlertIndicator(Boolean value)
        {
            Log.Debug("CalrefenIconReader: Entering SetAlertIndicator, value = {0}", value);
            Stopwatch sw = Stopwatch.StartNew();
            m_AlertIndicator = value;
            try
            {
                SetDeviceLED(m_AlertIndicator?Color.Red:offColor, (uint)0, (uint)0, 1, false);
            }
            catch (Exception e)
            {
                Log.Error(e, "CalrefenIconReader.SetAlertIndicator, SetDeviceLED");
            }
            sw.Stop();
            Log.Debug("CalrefenIconReader: Exiting SetAlertIndicator, value = {0}, elapsed = {1} ms", value, sw.ElapsedMilliseconds);
        }
        /// <summary>
        /// Signals an authentication result with the LED and buzzer. Inconclusive and NotSupported
        /// give red and three 200 ms beeps, for (200+200)*3 = 1200 ms of buzzer. Failed gives red
        /// and one 300 ms beep, for 600 ms. NotVerified and Skipped give yellow, Pass gives green,
        /// and any other value turns the LED off.
        /// </summary>
        public override SDK.TransactionDocument.AuthenticationResult AuthResult
                {
                    set 
            {
                m_AuthResult = value;
                Color led = offColor;
                int buzzInterval = 0;
                int buzzCount = 0;
                switch (m_AuthResult)
                {
                    case SDK.TransactionDocument.AuthenticationResult.Inconclusive:
                    case SDK.TransactionDocument.AuthenticationResult.NotSupported:
                        led = Color.Red;
                        buzzInterval = 200;
                        buzzCount = 3;
                        break;
                    case SDK.TransactionDocument.AuthenticationResult.NotVerified:
                    case SDK.TransactionDocument.AuthenticationResult.Skipped:
                        led = Color.Yellow;
                        break;
                    case SDK.TransactionDocument.AuthenticationResult.Pass:
                        led = Color.Green;
                        break;
                    case SDK.TransactionDocument.AuthenticationResult.Failed:
                        led = Color.Red;
                        buzzInterval = 300;
                        buzzCount = 1;
                        break;
                    default:
                        break;
                }

                try
                {
                    if (buzzInterval > 0)
                    {
                        // The buzzer is queued only when a beep interval was chosen, and it is
                        // queued ahead of the LED change.
                        SetDeviceBuzzer(buzzInterval, buzzInterval, buzzCount);
                    }
                    // A 3000 ms on period with repeat 1 gives an LED duration of 3000 ms in
                    // SetHWDeviceLed. Red and yellow then revert to green after that time if the
                    // device is Ready.
                    SetDeviceLED(led, (uint)3000, (uint)0, 1,false);
                }

                catch (Exception e)
                {
                    Log.Error(e, "CalrefenIconReader.AuthenticationResult, SetBuzzer");
                }
                    }
                }

        /// <summary>
        /// Acts only when the value changes. Turning detection on from Idle starts the right detect
        /// state for the document currently present, and turning it off drops either detect state
        /// back to Idle.
        /// </summary>
        protected override void SetAutoDocumentDetect(Boolean value)
        {
            Log.Debug("CalrefenIconReader: Entering SetAutoDocumentDetect, value = {0}", value);
            Stopwatch sw = Stopwatch.StartNew();
            if (m_AutoDocumentDetect != value)
            {
                m_AutoDocumentDetect = value;
                if (value)
                {
                    if (IsReaderState(DocumentReaderState.Idle))
                    {
                        SetReaderState(DocumentReaderState.Idle, DocumentInReader ? DocumentReaderState.RemoveDetect : DocumentReaderState.InsertDetect);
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
            Log.Debug("CalrefenIconReader: Exiting SetAutoDocumentDetect, value = {0}, elapsed = {1} ms", value, sw.ElapsedMilliseconds);
        }
        protected override void SetDuplexEnabled(bool value)
        {
            // The flag is stored only; FlipDocumentRequested and GetDuplexEnabled read it.
            Log.Debug("CalrefenIconReader: SetDuplexEnabled, value = {0}", value);
            m_DuplexEnabled = value; 
        }

        #endregion

        #endregion

        /// <summary>
        /// The last value passed to SetAlertIndicator.
        /// </summary>
        private bool m_AlertIndicator;

        /// <summary>
        /// Read by the document event handler and written by the open and auto-detect paths.
        /// </summary>
        private volatile bool m_AutoDocumentDetect;

        // The thread on which are completion events are queued.  This is split onto a separate thread to avoid
        // blocking the main device thread while processing such events
        private AssignableWorkerThread m_CompleteThread;

        /// <summary>
        /// Runs FireCaptureCompleted on the completion thread.
        /// </summary>
        private readonly DelegateWorker m_CompleteWorker;

        /// <summary>
        /// Set by OnEndCapture and waited on and cleared by OnEndDocument.
        /// </summary>
        private IDelegateTask m_CompleteTask;

        /// <summary>
        /// Null when the device crops images itself; reset after each capture and disposed on
        /// close.
        /// </summary>
        private CropRotateDeskew m_CropRotateDeskew;

        /// <summary>
        /// Stored by OnSetDataAccessKey and cleared on cancel; nothing in this class reads it.
        /// </summary>
        private string m_DataAccessKey;

        /// <summary>
        /// Kept by OnReaderStateChanged and used only to choose log messages in
        /// documentEventHandlerProxy.
        /// </summary>
        private volatile bool m_DetectEnabled;

        // The thread on which all interaction with the device is queued.  This should help to maintain
        // responsiveness for applications by restricting the interaction to a single thread
        private AssignableWorkerThread m_DeviceThread;

        /// <summary>
        /// Every device call that changes device state is queued on this worker, so those calls run
        /// one at a time on the device thread.
        /// </summary>
        private readonly DelegateWorker m_DeviceWorker;
        /// <summary>
        /// LED and buzzer tasks queued through SetDeviceLED and SetDeviceBuzzer.
        /// </summary>
        private readonly IList<IDelegateTask> m_DeviceTasks;
        /// <summary>
        /// At most four distinct entries, the front and back handles of the two capture slots,
        /// because CaptureImageAsyncImpl adds a handle only if it is not already present.
        /// </summary>
        private readonly IList<WaitHandle> m_DeviceCaptureWaitHandles;
        /// <summary>
        /// Calls PollingWorker_Poll every 200 ms on the device thread.
        /// </summary>
        private PollingWorker m_PollingWorker;

        /// <summary>
        /// Request slot for near-infrared images.
        /// </summary>
        private CalrefenIconReader.DocumentCaptureInfo m_IrImageCaptureInfo;
        /// <summary>
        /// Request slot for white-light images.
        /// </summary>
        private CalrefenIconReader.DocumentCaptureInfo m_WhiteImageCaptureInfo;
        private bool m_DuplexEnabled;
        /// <summary>
        /// Loaded in OnOpen from the device XML and an optional referenced file.
        /// </summary>
        private CalrefenIconReaderSettings m_Settings;

        /// <summary>
        /// True once an MRZ has been reported in the current capture; cleared at capture start and
        /// after completion.
        /// </summary>
        private bool m_MrzDataCaptured;

        /// <summary>
        /// Cached serial number; once it is non-empty the device is not asked again.
        /// </summary>
        private string m_serialNumber;

        /// <summary>
        /// Off is the LED colour for idle and capture, and green is the colour the LED returns to
        /// after a temporary signal.
        /// </summary>
        private static Color offColor = Color.NoLight;
        private static Color defualtColor = Color.Green;
        /// <summary>
        /// Static count of opened reader instances, shared by all instances.
        /// </summary>
        private static int m_openDevices = 0;
        /// <summary>
        /// Created once in the constructor and never changed; used as a fallback image.
        /// </summary>
        private Bitmap blackBitmap;
        /// <summary>
        /// How many 100 ms waits OpenImpl allows for the Good state.
        /// </summary>
        private int iWaitCyclesForGoodDeviceStatus;

        #region Nested Types

        /// <summary>
        /// Holds one light's pending request: the side, lighting and settings to report with its
        /// image, plus a front and a back ManualResetEvent. Both events start unsignalled.
        /// </summary>
        private class DocumentCaptureInfo
        {
            /// <summary>
            /// Set when a request arrives and cleared once an image for this light has been
            /// delivered or the capture is cancelled.
            /// </summary>
            public bool infoIsSet;
            public DocumentSide Side;
            public DocumentLighting Lighting;
            public DocumentCaptureSettings Settings;
            public ManualResetEvent backWaitHandle;
            public ManualResetEvent waitHandle;
            public DocumentLighting.LightSpectrum LightSpectrum;
            public DocumentCaptureInfo(DocumentLighting.LightSpectrum lightSpectrum)
            {
                LightSpectrum = lightSpectrum;
                infoIsSet = false;
                waitHandle = new ManualResetEvent(false);
                backWaitHandle = new ManualResetEvent(false);
            }

            /// <summary>
            /// Stores a new request and marks the slot as set; the wait handles are reset
            /// separately by CaptureImageAsyncImpl.
            /// </summary>
            public void SetDocCaptureInfo(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings)
            {
                Side = side;
                Settings = settings;
                Lighting = lighting;
                infoIsSet = true;
            }
        }

        #endregion
    #region Private Methods

    /// <summary>
    /// Pumps the library's event queue under the static device lock, passing 100 to
    /// Runtime.HandleNextEvent. Errors are logged, so a failing poll does not stop later polls.
    /// </summary>
    private void PollingWorker_Poll(object sender, EventArgs e)
    {
        var iconDevice = getIconDeviceObject();
        lock (deviceSync)
        {
            if (iconDevice != null)
            {
                try
                {
                    Runtime.HandleNextEvent(100);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "CalrefenIconReader error in PollingWorker_Poll ");
                }
            }        }
    }

        /// <summary>
        /// Handles the device link state. An incompatible device closes a Ready reader. When the
        /// link becomes Good, firmware details and the serial number are read on the device worker,
        /// and the serial number is recorded. Errors are logged and not thrown.
        /// </summary>
        private void stateEventHandlerProxy(object sender, StateEventArgs args)
        {
            try
            {
                if (args.State == CommState.Incompatible)
                {
                    if (DeviceStatus == DeviceStatus.Ready)
                    {
                        Close();
                    }
                }
                else if (args.State == CommState.Good)
                {
                   // The property reads are queued on the device worker and waited for, so the
                   // serial number is set only after the read has finished.
                   var strSerial = (string)m_DeviceWorker.QueueTaskAndWait(new Func<string>(delegate
                        {
                            Device Imager = getIconDeviceObject();
                            initProperties(Imager.Properties, "DeviceProperties");
                            var FirmwareVersion = Imager.Properties["Firmware.FirmwareVersion"];
                            var CompileDate = Imager.Properties["Firmware.CompileDate"];
                            var CompileTime = Imager.Properties["Firmware.CompileTime"];
                            Log.Info("Calrefen Icon FirmwareVersion {0}",
                                FirmwareVersion);
                            return Imager.Properties["Eeprom.SerialNumber"];
                        })).Result;
                    SetDeviceSerialNumber(strSerial);
                    Log.Info("Calrefen Icon Serial number {0}",
                        strSerial);


                }
            }
            catch (Exception e)
            {
                Log.Error(e, "CalrefenIconReader error in stateEventHandlerProxy ");
            }
        }

        #endregion

        // This is called in a thread from the thread pool.
        private void FireCaptureCompleted()
        {
            // Waits for every registered image to be delivered, then reports the capture as
            // complete. If MRZ reading is on and no MRZ arrived, it first sends an empty MRZ
            // result, so every MRZ request gets an answer.
            Log.Debug("CalrefenIconReader: Entering FireCaptureCompleted");
            Stopwatch sw = Stopwatch.StartNew();
            // In case SnapshotCompleted is called before snapshotEvent.....
            var maxWait = TimeSpan.FromSeconds(15);
            lock (m_DeviceCaptureWaitHandles)
            {
                try
                {
                    // With no registered handles the wait is skipped. Otherwise WaitAll waits up
                    // to 15 s for all of them, and there are at most four.
                    if (m_DeviceCaptureWaitHandles.Count() > 0 && (WaitHandle.WaitAll(m_DeviceCaptureWaitHandles.ToArray(), maxWait) == false))
                    {
                        // On timeout the queued device tasks are cleared as well, and completion
                        // is still reported below.
                        Log.Warning("CalrefenIconReader: Timeout exceeded waiting for queued capture tasks to complete");
                        // Probably the device has failed.  Just give up so that the AsyncCapture, which must be used with this device, can call
                        // CaptureCompleted and release its matching (synchronous) OnCaptureImage. 
                        // Cancel any scheduled task, and remove it from queue, this is correct behavior only while 
                        // the CaptureImages is called synchronously. 
                        m_DeviceWorker.Clear();
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, "CalrefenIconReader: Error in FireCaptureCompleted");
                }
                finally
                {
                    // Whether the wait succeeded, timed out or threw, all handles are reset and
                    // the list is emptied, so the next capture starts clean.
                    foreach (var handle in m_DeviceCaptureWaitHandles)
                    {
                        var eventWait = handle as ManualResetEvent;
                        eventWait.Reset();
                    }
                    m_DeviceCaptureWaitHandles.Clear();
                }
            }

            // Sends a null MRZ result when MRZ reading is on but the device reported none, so the
            // caller's MRZ request does not go unanswered.
            if (m_Settings.ReadMrz && !m_MrzDataCaptured)
            {
                FireDataCapturedEvent(new DataCapturedEventArgs(this, ReaderDataType.MRZ, "MRZ", null, DeviceName));
            }
            Log.Debug("CalrefenIconReader: fire FireCaptureCompletedEvent");
            FireCaptureCompletedEvent();
            
            // The software cropper is reset and the MRZ flag cleared only after listeners have
            // been told the capture is complete.
            if (m_CropRotateDeskew != null) m_CropRotateDeskew.Reset();
            m_MrzDataCaptured = false;
            sw.Stop();
            Log.Debug("CalrefenIconReader: Exiting FireCaptureCompleted, elapsed={0} ms", sw.ElapsedMilliseconds);
        }

        // This is called from the device thread
        private void BeginCaptureImpl()
        {
            // Runs on the device thread. It sets resolution and JPEG output, resets the snapshot,
            // enables infrared and visible light and disables ultraviolet, then triggers the
            // snapshot. Images come back later as snapshot events.
            Log.Debug("CalrefenIconReader: Entering BeginCapture");
            Stopwatch sw = Stopwatch.StartNew();
            bool IrFlag = true;
            // The infrared pass also turns on the CrimeLight flag; the visible pass uses only the
            // main camera and light.
            var IrFlags = ScanFlags.MainCamera | ScanFlags.MainLight | ScanFlags.CrimeLight;
            double IrWidth = 1.0;

            bool VisibleFlag = true;
            var VisibleFlags = ScanFlags.MainCamera | ScanFlags.MainLight;
            double VisibleWidth = 1.0;

            bool UVFlag = false;

            try
            {
                Device docImager = getIconDeviceObject();

                if (docImager != null)
                {
                    // the enum is Default = 0, Dpi_200, Dpi_300, Dpi_600, Dpi_1200 -- I am assuming the settings are correct!...
                    docImager.Snapshot.Resolution = (Resolution)(int)m_Settings.Resolution;
                    docImager.Snapshot.ImageFormat = ImageFormat.Jpeg;

                    // The snapshot is reset before the per-light settings are applied, so settings
                    // from an earlier capture are cleared first.
                    docImager.Snapshot.Reset();

                    docImager.Snapshot.Infrared.Enabled = IrFlag;
                    docImager.Snapshot.Infrared.Flags = IrFlags;
                    docImager.Snapshot.Infrared.ShutterWidthFactor = IrWidth;

                    docImager.Snapshot.Visible.Enabled = VisibleFlag;
                    docImager.Snapshot.Visible.Flags = VisibleFlags;
                    docImager.Snapshot.Visible.ShutterWidthFactor = VisibleWidth;

                    docImager.Snapshot.Ultraviolet.Enabled = UVFlag;
                    docImager.Snapshot.Ultraviolet.Flags = ScanFlags.None;
                    docImager.Snapshot.Ultraviolet.ShutterWidthFactor = 1.0;
                    
                    // Perform only triggers the snapshot; the images are delivered through
                    // snapshotEventHandlerProxy as the polling worker pumps events.
                    docImager.Snapshot.Perform();
                }
                else
                {
                    Log.Error("CalrefenIconReader: Error capturing image, device object is null");
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "CalrefenIconReader: Error capturing image");
                // A failed capture closes the reader unless it is already closing or not open.
                if (!m_DeviceClosing && IsOpen)
                {
                    Close();
                }
            }
            sw.Stop();
            Log.Debug("CalrefenIconReader: Exiting BeginCapture, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        // This is called from the device thread
        private void CaptureDataAsyncImpl(ReaderDataType dataType, String dataIdentifier)
        {
        }

        /// <summary>
        /// Contactless chip reading is never offered by this reader.
        /// </summary>
        private Boolean IsContactlessChipSupported()
        {
            return (false);
        }

        /// <summary>
        /// Runs on the device thread. It stores the request in the slot for its spectrum and
        /// registers that slot's front or back handle. A handle is reset and added only if it is
        /// not already in the list, so repeated requests for the same side and light are waited on
        /// once. Other spectra register nothing.
        /// </summary>
        private void CaptureImageAsyncImpl(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings)
        {
            Log.Debug("CalrefenIconReader: Entering CaptureImageAsync, side = {0}, lighting = {1}", side, lighting);
            Stopwatch sw = Stopwatch.StartNew();
            lock (m_DeviceCaptureWaitHandles)
            {
                if (lighting.Spectrum == DocumentLighting.LightSpectrum.NearInfrared)
                {
                    m_IrImageCaptureInfo.SetDocCaptureInfo(side, lighting, settings);
                    if (side == DocumentSide.Front)
                    {
                        if (m_DeviceCaptureWaitHandles.Contains(m_IrImageCaptureInfo.waitHandle) == false)
                        {
                            m_IrImageCaptureInfo.waitHandle.Reset();
                            m_DeviceCaptureWaitHandles.Add(m_IrImageCaptureInfo.waitHandle);
                        }
                    }
                    else
                    {
                        if (m_DeviceCaptureWaitHandles.Contains(m_IrImageCaptureInfo.backWaitHandle) == false)
                        {
                            m_IrImageCaptureInfo.backWaitHandle.Reset();
                            m_DeviceCaptureWaitHandles.Add(m_IrImageCaptureInfo.backWaitHandle);
                        }
                    }
                }
                else if (lighting.Spectrum == DocumentLighting.LightSpectrum.White)
                {
                    m_WhiteImageCaptureInfo.SetDocCaptureInfo(side, lighting, settings);
                    if (side == DocumentSide.Front)
                    {
                        if (m_DeviceCaptureWaitHandles.Contains(m_WhiteImageCaptureInfo.waitHandle) == false)
                        {
                            m_WhiteImageCaptureInfo.waitHandle.Reset();
                            m_DeviceCaptureWaitHandles.Add(m_WhiteImageCaptureInfo.waitHandle);
                        }
                    }
                    else
                    {
                        if (m_DeviceCaptureWaitHandles.Contains(m_WhiteImageCaptureInfo.backWaitHandle) == false)
                        {
                            m_WhiteImageCaptureInfo.backWaitHandle.Reset();
                            m_DeviceCaptureWaitHandles.Add(m_WhiteImageCaptureInfo.backWaitHandle);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Completion callback for the BeginCaptureImpl task. A task error is logged, with the
        /// task's State text as the message, and stored as the last device error.
        /// </summary>
        private void CheckTaskError(IDelegateTask task)
        {
            if (task.Error != null)
            {
                Log.Error(task.Error, task.State == null ? string.Empty : task.State.ToString());
                SetLastDeviceError(task.Error);
            }
        }

        /// <summary>
        /// Runs on the device thread under the static device lock. It unsubscribes every handler
        /// before closing, so no further events reach this instance. Errors are logged as warnings;
        /// the device object is disposed later, in Dispose.
        /// </summary>
        private void CloseImpl()
        {
            Log.Debug("CalrefenIconReader: Entering Close");
            Stopwatch sw = Stopwatch.StartNew();
            lock (deviceSync)
            {
                try
                {
                    var Imager = getIconDeviceObject();
                    Imager.RaiseDocumentEvent -= documentEventHandlerProxy;
                    Imager.RaiseStateEvent -= stateEventHandlerProxy;
                    Imager.RaiseSnapshotEvent -= snapshotEventHandlerProxy;
                    Imager.RaiseSnapshotCompletedEvent -= snapshotCompletedEventHandlerProxy;
                    Imager.RaiseMrzEvent -= mrzEventHandlerProxy;

                    Imager.Close();
                }
                catch (Exception e)
                {
                    Log.Warning(e, "CalrefenIconReader: CloseImpl");
                }
            }
            sw.Stop();
            Log.Debug("CalrefenIconReader: Exiting Close, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Wraps the image and its request details in ImageCapturedEventArgs with this reader's
        /// device name.
        /// </summary>
        private void FireImageCaptured(DocumentSide side, DocumentLighting lighting, CaldaVel.MiteTia.Common.DocumentCaptureSettings settings, FastBitmap image)
        {
            FireImageCapturedEvent(new ImageCapturedEventArgs(this, side, lighting, settings, image, DeviceName));
        }

        /// <summary>
        /// Expects exactly two '_'-separated parts and parses the second as a ChipDataGroup member
        /// name. An identifier with one or three parts throws CaldaVelException, and Enum.Parse
        /// throws if the name is not a member.
        /// </summary>
        private static ChipDataGroup GetDataGroupFromDataIdentifier(String dataIdentifier)
        {
            String[] split = dataIdentifier.Split('_');
            if (split.Length != 2)
            {
                throw new CaldaVelException("CalrefenIconReader: Contactless chip data identifier [{0}] invalid", dataIdentifier);
            }
            return ((ChipDataGroup)Enum.Parse(typeof(ChipDataGroup), split[1]));
        }

        /// <summary>
        /// Reads the Plugged flag under the static device lock.
        /// </summary>
        private bool IsDevicePresent()
        {
            bool result = false;
            lock (deviceSync)
            {

                result = getIconDeviceObject().Plugged;
            }
            return result;
        }
        /// <summary>
        /// Runs on the device thread. It opens the device, sets the MRZ auto-trigger and events
        /// from the settings, subscribes all handlers and waits for the Good link state. It returns
        /// false only if an exception is thrown; not reaching Good is only logged.
        /// </summary>
        private bool OpenImpl()
        {
            var bRet = true;
            Log.Debug("CalrefenIconReader: Entering Open");
            Stopwatch sw = Stopwatch.StartNew();
            try
            {
                Device intiDevice = getIconDeviceObject();
                if (intiDevice == null)
                {
                    Log.Error("CalrefenIconReader: OpenImpl, failed to create device object");
                }
                intiDevice.Open();
                if (m_Settings.ReadMrz)
                {
                    intiDevice.MrzOnRequestEventsEnabled = true;
                    intiDevice.MrzAutoTriggerEnabled = true;
                }
                else
                {
                    intiDevice.MrzOnRequestEventsEnabled = false;
                    intiDevice.MrzAutoTriggerEnabled = false;
                }

                intiDevice.RaiseStateEvent += stateEventHandlerProxy;
                intiDevice.RaiseDocumentEvent += documentEventHandlerProxy;
                intiDevice.RaiseSnapshotEvent += snapshotEventHandlerProxy;
                intiDevice.RaiseSnapshotCompletedEvent += snapshotCompletedEventHandlerProxy;
                intiDevice.RaiseMrzEvent += mrzEventHandlerProxy;
                var cycles = iWaitCyclesForGoodDeviceStatus;
                var stopWatch = Stopwatch.StartNew();
                // The post-decrement allows exactly as many sleeps as the cycle count: 100 cycles
                // give at most 100 x 100 ms = 10 s, and 30 cycles give 3 s.
                while (intiDevice.State != CommState.Good && cycles-- > 0)
                    Thread.Sleep(100);
                if(intiDevice.State == CommState.Good)
                    Log.Debug("CalrefenIconReader: OpenImpl, Moving to Good state took {0} ms", stopWatch.ElapsedMilliseconds);
                else
                    Log.Warning("CalrefenIconReader: OpenImpl, The device didn't report Good state whithin the allocated timeout: {0} ms, Current state is {1}", stopWatch.ElapsedMilliseconds, intiDevice.State);
                // Later opens by this instance wait at most about 3 s for the Good state.
                iWaitCyclesForGoodDeviceStatus = 30;
                // A green LED is queued once the device is open.
                SetDeviceLED(defualtColor, 0,0,1,false);
            }
            catch(Exception ex)
            {
                // Any exception makes the open fail; OnOpen then calls OnClose and returns without
                // throwing.
                Log.Error("CalrefenIconReader: OpenImpl, Failed to connect to the device, exception={0}", ex.Message);
                bRet = false;
            }


            sw.Stop();
            Log.Debug("CalrefenIconReader: Exiting Open, elapsed = {0} ms", sw.ElapsedMilliseconds);
            return bRet;
        }

        /// <summary>
        /// Queues an LED change on the device thread.
        /// </summary>
        /// <param name="color">LED color</param>
        /// <param name="onPeriod">Time the LED is on, in ms</param>
        /// <param name="offPeroid">Time the LED is off, in ms</param>
        /// <param name="repeat">Number of on/off cycles</param>
        /// <param name="flash">Whether the LED flashes</param>
        private void SetDeviceLED(Color color,uint onPeriod=0, uint offPeroid=0, uint repeat=1, bool flash=false)
        {
            // Queues the LED change on the device worker and returns without waiting. The task is
            // kept in m_DeviceTasks, whose lock covers the list because callers run on different
            // threads.
            Log.Debug("CalrefenIconReader: SetExtDeviceLed color {0}",color);
            lock (m_DeviceTasks)
            {
                m_DeviceTasks.Add(m_DeviceWorker.QueueTask(new Action(() => { SetHWDeviceLed(color, onPeriod, offPeroid,repeat,flash); })));
            }
        }
        /// <summary>
        /// Applies the LED pattern directly, with Duration (on + off) x repeat; for example on
        /// 3000, off 0 and repeat 1 give 3000. Flashing uses Custom usage and anything else
        /// Signaling. Setting the LED is skipped while the reader is closing.
        /// </summary>
        private void SetHWDeviceLed(Color color, uint onPeriod, uint offPeroid, uint repeat, bool flash)
        {
            Device intiDevice = getIconDeviceObject();
            if (intiDevice != null && !m_DeviceClosing)
            {
                intiDevice.Feedback.Led.Usage = flash?LedUsage.Custom:LedUsage.Signaling;
                intiDevice.Feedback.Led.Duration = (int)((offPeroid + onPeriod) * repeat);
                intiDevice.Feedback.Led.HighTime = (int)onPeriod;
                intiDevice.Feedback.Led.LowTime = (int)offPeroid;
                intiDevice.Feedback.Led.Color = color;
                intiDevice.Feedback.Led.Perform();
            }
            // Do a green led set off in delay of onPeriod.....
            if (!flash && (color != defualtColor && color != offColor))
            {
                Thread.Sleep((int)onPeriod);
                if (this.DeviceStatus == CaldaVel.Common.Devices2.DeviceStatus.Ready)
                {
                    intiDevice.Feedback.Led.Usage = LedUsage.Signaling;
                    intiDevice.Feedback.Led.Duration = 0;
                    intiDevice.Feedback.Led.HighTime = 0;
                    intiDevice.Feedback.Led.LowTime = 0;
                    intiDevice.Feedback.Led.Color = defualtColor;
                    intiDevice.Feedback.Led.Perform();
                }
            }
        }

        /// <summary>
        /// Queues the buzzer pattern on the device worker without waiting, and records the task
        /// under the same list lock as LED changes.
        /// </summary>
        private void SetDeviceBuzzer(int onInterval, int offInterval, int repeat)
        {
            Log.Debug("CalrefenIconReader: SetDeviceBuzzer ");
            lock (m_DeviceTasks)
            {
                m_DeviceTasks.Add(m_DeviceWorker.QueueTask(new Action(() => { SetHWBuzzer(onInterval, offInterval, repeat); })));

            }

        }

        /// <summary>
        /// When the settings disable the buzzer, the volume is set to 0 and nothing sounds.
        /// Otherwise the pattern runs for (on + off) x repeat, for example (300+300) x 1 = 600 for
        /// a failed authentication.
        /// </summary>
        private void SetHWBuzzer(int onInterval, int offInterval, int repeat)
        {
            Device intiDevice = getIconDeviceObject();
            if (intiDevice != null)
            {
                if (!m_Settings.UseBuzzer)
                {
                    intiDevice.Feedback.Buzzer.Volume = 0;
                    return;
                }

                intiDevice.Feedback.Buzzer.Frequency = 880;
                intiDevice.Feedback.Buzzer.Volume = 238;
                intiDevice.Feedback.Buzzer.HighTime = onInterval;
                intiDevice.Feedback.Buzzer.LowTime = offInterval;
                intiDevice.Feedback.Buzzer.Duration = (offInterval + onInterval) * repeat;
                intiDevice.Feedback.Buzzer.Perform();
            }
        }
        /// <summary>
        /// Reads the serial number from the device's EEPROM property only while no non-empty value
        /// is cached. A read error is logged and the cached value, possibly null, is returned.
        /// </summary>
        private string GetDeviceSerialNuber()
        {
            if (string.IsNullOrEmpty(m_serialNumber))
            {
                try
                {
                    var iconDevice = getIconDeviceObject();
                    if (iconDevice != null)
                    {
                        m_serialNumber = iconDevice.Properties["Eeprom.SerialNumber"];
                        SetDeviceSerialNumber(m_serialNumber);
                    }
                    else
                    {
                        SetDeviceSerialNumber("");
                    }
                }
                catch (Exception e)
                {
                    Log.Warning(e, "CalrefenIconReader: Error retrieving device serial number");
                }
            }
            return m_serialNumber;
        }
        #region IDisposable Members

        /// <summary>
        /// Disposes the base first, then the completion thread, the software cropper, the device
        /// thread and the device object, and clears each field so a second call skips the threads
        /// and cropper.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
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
            if (m_DeviceThread != null)
            {
                m_DeviceThread.Dispose();
                m_DeviceThread = null;
            }

            var docImager = getIconDeviceObject();
            if(docImager!=null)
            {
                docImager.Dispose();
                docImager = null;
            }

        }

        #endregion
        /// <summary>
        /// True while OnClose runs; it blocks re-entry, stops LED changes and keeps
        /// BeginCaptureImpl errors from closing again.
        /// </summary>
        private bool m_DeviceClosing;
        /// <summary>
        /// True after this instance has added itself to the static open count.
        /// </summary>
        private bool m_DeviceCounted;
        /// <summary>
        /// A static lock shared by every instance, serialising configuration, enumeration, polling,
        /// presence checks and close.
        /// </summary>
        private static object deviceSync = new object();
        /// <summary>
        /// This instance's device object, created on demand by getIconDeviceObject and cleared
        /// after enumeration.
        /// </summary>
        private Device gDevice;
    }
}
