/*
 * Runs one document capture cycle on the reader through native SDK calls and tracks the background
 * work that each cycle queues. CaptureImage takes a snapshot and queues barcode decoding, image
 * processing and freeing of the cached image onto m_ImageProcessingWorker, recording each task in
 * m_ImageProcessingTasks. CloseCaptureTasks later waits on that list and on the device, barcode
 * and chip task lists, all under one shared time budget. It then flushes rear captures, tells the
 * SDK processing is complete and resets per-document state such as the document positions that
 * DetectDocument fills. The chip query methods hand a result object to the SDK through a GCHandle
 * and read it once the call returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.Devices2.TORRADORReaderLowLevel;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Threading;
using CaldaVel.Common.Windows;

namespace CaldaVel.MiteTia.Devices2
{
    /// <summary>
    /// This class is used internally by <see cref="DocumentReaderFactory"/>.
    /// </summary>
    internal sealed partial class TORRADORReader : DocumentReaderImpl
    {
        /// <summary>
        /// Closes the capture tasks.
        /// </summary>
        /// <param name="bWaitFull">if set to <c>true</c> waits up to the full device timeout.</param>
        private void CloseCaptureTasks(bool bWaitFull)
        {
            // wait on tasks and workers
            try
            {
                // waitTime is a single budget shared by every task group below; after each group
                // it is recomputed from the elapsed time, so later groups only get what earlier
                // ones left over.
                TimeSpan waitTime;

                // A full wait is 30 seconds for the reader types named below and 20 seconds for
                // all others; a short wait is 5 seconds.
                if (bWaitFull)
                {
                    if (m_Settings.ReaderType == TORRADORReaderType.AT10KHR || m_Settings.ReaderType == TORRADORReaderType.AT10KHR550)
                    {
                        // 4.6.0 TORRADOR recommended timeout for ICAO is 30 seconds
                        waitTime = TimeSpan.FromSeconds(30.0);
                    }
                    else if (m_Settings.ReaderType == TORRADORReaderType.QS2000)
                    {
                        // 4.7.0.3 TORRADOR 5x timeout is 30 seconds
                        waitTime = TimeSpan.FromSeconds(30.0);
                    }
                    else
                    {
                        waitTime = TimeSpan.FromSeconds(20.0);
                    }
                }
                else
                {
                    waitTime = TimeSpan.FromSeconds(5.0);
                }

                // Environment.TickCount is in milliseconds; the int subtraction below still gives
                // the right elapsed time when the counter wraps, as long as less than about 24.8
                // days have passed.
                int start = Environment.TickCount;
                TimeSpan totalWaitTime = waitTime;

                // 4.5.5 DelegateWorker is no longer used for capture and read barcode which previously were single thread only
                //       and this could cause a deadlock between the delegate worker and the worker controlling this device
                lock (m_DeviceTasks)
                {
                    // Empty lists are skipped because WaitHandle.WaitAll throws on an empty array,
                    // and that would end all the remaining waits through the catch below.
                    if (m_DeviceTasks.Count > 0)
                    {
                        // A timeout is only logged; the list is still cleared next, so tasks that
                        // have not finished stop being tracked and are not waited on again.
                        if (!WaitHandle.WaitAll(m_DeviceTasks.Select(it => it.Signal).ToArray(), waitTime))
                            Log.Warning("TORRADORReader:  Timeout exceeded waiting for queued device tasks");

                        // Example: with a 30 second budget and device tasks that took 12 seconds,
                        // 18 seconds remain for the image processing wait.
                        waitTime = totalWaitTime - TimeSpan.FromMilliseconds(Environment.TickCount - start);
                        m_DeviceTasks.Clear();
                    }
                }

                // The chip worker is resumed only after the device task wait, and only when chip
                // reading is enabled, possible on this reader and the hardware is USB powered.
                if (ContactlessChipReadEnabled && m_CanReadContactlessChip && m_HardwareConfig.puIsUSBPowered)
                    m_ContactlessChipWorker.Resume();

                lock (m_ImageProcessingTasks)
                {
                    if (m_ImageProcessingTasks.Count > 0)
                    {
                        // The remaining budget can go negative once earlier waits use it up, and
                        // WaitAll rejects a negative TimeSpan. Example: 5 s budget, 7 s used gives
                        // -2 s, which is clamped to zero so WaitAll only checks the current state.
                        if (!WaitHandle.WaitAll(m_ImageProcessingTasks.Select(it => it.Signal).ToArray(), waitTime > TimeSpan.Zero ? waitTime : TimeSpan.Zero))
                            Log.Warning("TORRADORReader:  Timeout exceeded waiting for queued image processing tasks");

                        waitTime = totalWaitTime - TimeSpan.FromMilliseconds(Environment.TickCount - start);
                        m_ImageProcessingTasks.Clear();
                    }
                }

                // Rear captures are flushed only after the image processing wait has finished or
                // timed out. Requested ones are raised as back-side events that carry their
                // bitmap, and bitmaps nobody asked for are disposed here.
                lock (m_RearImageCaptures)
                {
                    foreach (TORRADORRearImageCapture it in m_RearImageCaptures)
                    {
                        if (it.Requested)
                            FireImageCapturedEvent(new ImageCapturedEventArgs(this, DocumentSide.Back, it.Lighting, it.Settings, it.Bitmap, DeviceName));
                        else if (it.Bitmap != null)
                            it.Bitmap.Dispose();
                    }
                    m_RearImageCaptures.Clear();
                }

                // Barcode decoder tasks get whatever budget the device and image processing waits
                // left over.
                lock (m_BarcodeDecoderTasks)
                {
                    if (m_BarcodeDecoderTasks.Count > 0)
                    {
                        if (!WaitHandle.WaitAll(m_BarcodeDecoderTasks.Select(it => it.Signal).ToArray(), waitTime > TimeSpan.Zero ? waitTime : TimeSpan.Zero))
                            Log.Warning("TORRADORReader:  Timeout exceeded waiting for queued barcode decoder tasks");

                        waitTime = totalWaitTime - TimeSpan.FromMilliseconds(Environment.TickCount - start);
                        m_BarcodeDecoderTasks.Clear();
                    }
                }

                // note:  raise no data captured for any reads that returned no results
                if (m_ReadMrz && !m_MrzDataCaptured)
                    FireDataCapturedEvent(new DataCapturedEventArgs(this, ReaderDataType.MRZ, "MRZ", null, DeviceName));

                // Contactless chip tasks are waited on last, so they get the smallest share of the
                // shared budget.
                lock (m_ContactlessChipTasks)
                {
                    if (m_ContactlessChipTasks.Count > 0)
                    {
                        if (!WaitHandle.WaitAll(m_ContactlessChipTasks.Select(it => it.Signal).ToArray(), waitTime > TimeSpan.Zero ? waitTime : TimeSpan.Zero))
                            Log.Warning("TORRADORReader:  Timeout exceeded waiting for queued contactless chip tasks");

                        waitTime = totalWaitTime - TimeSpan.FromMilliseconds(Environment.TickCount - start);
                        m_ContactlessChipTasks.Clear();
                    }
                }

                // The clamped remainder is logged; zero means at least one group used up or
                // overran the budget.
                Log.Debug("TORRADORReader:  Queued capture complete task timeout remaining = {0} ms", (waitTime > TimeSpan.Zero ? waitTime : TimeSpan.Zero).TotalMilliseconds);
            }
            catch (Exception ex)
            {
                // Any failure in the waits is logged and swallowed, so the SDK completion call and
                // the state reset below still run.
                Log.Warning(ex, "TORRADORReader:  Error closing device tasks");
            }

            // signal to SDK that all images have been processed
            TORRADORReaderImport.DocumentProcessingComplete();

            // reset recent capture state
            if (!m_Settings.Cropping.UseDevice)
            {
                m_CropRotateDeskew.Reset();

                if (m_HardwareConfig.puIsDoubleSidedImage)
                    m_RearCropRotateDeskew.Reset();
            }

            // The positions go back to Box.Empty, ready for the next DetectDocument, which passes
            // them to the SDK by ref.
            m_DocumentPosition = m_DocumentPositionSide2 = Box.Empty;
            // These flags are cleared for the next document; for example, m_MrzDataCaptured must
            // be false again so the next cycle's MRZ no-data check works.
            m_ContactlessChipOpen = m_DataAccessKeyRequested = m_BarcodeDataCaptured = m_MrzDataCaptured = false;
        }

        /// <summary>
        /// Handles the LEDs.
        /// </summary>
        private void HandleLEDs()
        {
            Log.Debug("TORRADORReader:  Entering HandleLEDs");

            try
            {
                // The setting is in seconds and is multiplied to milliseconds, so 3 blocks the
                // calling thread for 3000 ms. A negative value makes Thread.Sleep throw; the catch
                // below logs that, and the LED is then not signalled.
                Thread.Sleep(m_ReaderSettings.puLedSettings.puDocumentStatusLedTimeout * 1000);

                // signal success since no error condition has occurred
                TORRADORReaderErrorCode ret = TORRADORReaderImport.SignalLedEvent(ref m_ReaderSettings.puLedSettings, TORRADORReaderSignal.SIGNAL_SUCCESS);

                if (ret != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
                    Log.Warning("TORRADORReader:  SignalLedEvent, error = {0}", ret);
            }
            catch (Exception ex)
            {
                // Errors are logged only at debug level and never propagate, so callers can run
                // this without guarding it.
                Log.Debug(ex, "TORRADORReader:  HandleLEDs error");
            }

            Log.Debug("TORRADORReader:  Exiting HandleLEDs");
        }

        /// <summary>
        /// Captures an image from the device.
        /// </summary>
        /// <param name="side">The reader side to capture with.</param>
        /// <param name="lighting">The lighting condition to capture with.</param>
        /// <param name="settings">The capture settings to capture with.</param>
        /// <param name="light">The device light to capture with.</param>
        /// <param name="brightnessSettings">The device brightness settings to capture with.</param>
        private void CaptureImage(
            DocumentSide side,
            DocumentLighting lighting,
            DocumentCaptureSettings settings,
            TORRADORLight light,
            BrightnessSettings brightnessSettings)
        {
            // A canceled document returns before the try block, so no snapshot is taken and no
            // null-image event is raised either.
            if (IsDocumentCanceled)
                return;

            if (m_HardwareConfig.puIsDoubleSidedImage)
                Log.Debug("TORRADORReader:  Entering CaptureImage({0})", lighting);
            else
                Log.Debug("TORRADORReader:  Entering CaptureImage({0}, {1})", side, lighting);

            // TORRADOR SDK functions are compatible with the .NET Stopwatch class!
            Stopwatch sw = Stopwatch.StartNew();
            // The result object is held through a GCHandle whose IntPtr form is passed as the
            // snapshot callback's context; the image pointer is read from the object after the
            // call, and the handle is freed in finally.
            var sspCamForImg = new CameraTakeSnapshotParam();
            var hspCamForImg = GCHandle.Alloc(sspCamForImg);
            // success stays false unless a non-zero image was queued for processing; that decides
            // whether finally raises the empty-image event.
            var success = false;

            try
            {
                Log.Debug("TORRADORReader:  Calling CameraTakeSnapshot");
                Log.Debug("  aBrightnessSettings.cmatrix = {0}", brightnessSettings.cmatrix);
                Log.Debug("  aBrightnessSettings.exp = {0:F1}", brightnessSettings.exp);
                Log.Debug("  aBrightnessSettings.gamma = {0:F4}", brightnessSettings.gamma);
                Log.Debug("  aBrightnessSettings.puAmbientRemoval = {0}", brightnessSettings.puAmbientRemoval);
                Log.Debug("  aBrightnessSettings.puHardwareWBG = {0}", brightnessSettings.puHardwareWBG);
                Log.Debug("  aBrightnessSettings.puLightingProfile = {0}", brightnessSettings.puLightingProfile);
                Log.Debug("  aBrightnessSettings.puUseAntiGlare = {0}", brightnessSettings.puUseAntiGlare);
                Log.Debug("  aBrightnessSettings.puUseGammaInSnapshot = {0}", brightnessSettings.puUseGammaInSnapshot);
                Log.Debug("  aBrightnessSettings.scaleBrightness = {0:F1}", brightnessSettings.scaleBrightness);
                Log.Debug("  aLight = {0}", light);
                TORRADORReaderErrorCode ret1 = TORRADORReaderErrorCode.NO_ERROR_OCCURRED;

                // Success, cancel and every error code are all handled below; only a success with
                // a non-zero image counts as a capture.
                ret1 = TORRADORReaderImport.CameraTakeSnapshot(true,
                                                          light,
                                                          brightnessSettings.puIlluminationBanks,
                                                          ref brightnessSettings,
                                                          ref m_ReaderSettings.puCameraSettings,
                                                          m_CameraTakeSnapshotDelegate,
                                                          (IntPtr)hspCamForImg,
                                                          0,
                                                          null);

                // A cancelled snapshot is not logged as a warning, but success stays false, so
                // listeners still get the null-image event.
                if (ret1 != TORRADORReaderErrorCode.ERROR_OPERATION_CANCELLED)
                {
                    if (ret1 != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
                    {
                        Log.Warning("TORRADORReader:  CameraTakeSnapshot, error = {0}", ret1);
                    }
                    else if (sspCamForImg.Image != IntPtr.Zero)
                    {
                        // force all worker methods to be queued internally to prevent delegate deadlocks
                        lock (m_ImageProcessingTasks)
                        {
                            // Barcode decoding is queued only for white light while barcodes are
                            // requested and none have been captured yet. Example: white light with
                            // a barcode still pending queues three tasks, while infrared queues
                            // two.
                            if (light == TORRADORLight.LIGHT_WHITE && m_ReadBarcodes && !m_BarcodeDataCaptured)
                                m_ImageProcessingTasks.Add(m_ImageProcessingWorker.QueueTask(new Action<DocumentSide, TORRADORLight, IntPtr>(ProcessBarcodeImage), side, light, sspCamForImg.Image));

                            m_ImageProcessingTasks.Add(m_ImageProcessingWorker.QueueTask(new Action<DocumentSide, DocumentLighting, DocumentCaptureSettings, TORRADORLight, BrightnessSettings, IntPtr>(ProcessImage), side, lighting, settings, light, brightnessSettings, sspCamForImg.Image));

                            // destroy cached image to free memory
                            m_ImageProcessingTasks.Add(m_ImageProcessingWorker.QueueTask(new Func<IntPtr, TORRADORReaderErrorCode>(TORRADORReaderImport.DestroyCachedObject), sspCamForImg.Image));
                        }

                        success = true;
                    }
                }
            }
            finally
            {
                // Every call that gets past the cancel check raises one image event: a failure,
                // cancel, zero image or exception all report a null bitmap, and an exception still
                // propagates afterwards.
                if (!success)
                    FireImageCapturedEvent(new ImageCapturedEventArgs(this, side, lighting, settings, null, DeviceName));

                // The handle is freed even on failure; after this the context pointer given to the
                // SDK no longer refers to the object.
                hspCamForImg.Free();

                sw.Stop();
                Log.Debug("TORRADORReader:  Exiting CaptureImage, elapsed = {0} ms", sw.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Checks the active authentication.
        /// </summary>
        /// <returns>The active authentication status.</returns>
        private TRISTATE CheckActiveAuthentication()
        {
            Log.Debug("TORRADORReader:  Entering CheckActiveAuthentication");

            // TORRADOR SDK functions are compatible with the .NET Stopwatch class!
            Stopwatch sw = Stopwatch.StartNew();
            // The status object is reached by the SDK callback through the handle context, and its
            // Value is returned whatever the result code, including after a cancel or an error.
            var sspRFStatus = new RFStatus();
            var hspRFStatus = GCHandle.Alloc(sspRFStatus);

            try
            {
                TORRADORReaderErrorCode ret = TORRADORReaderImport.RFCheckActiveAuthentication(true,
                                                                                    m_RFGetStatusDelegate,
                                                                                    (IntPtr)hspRFStatus,
                                                                                    0,
                                                                                    null);
                // Cancels are not logged; any other non-success code is logged as a warning, but
                // the caller only sees the status value.
                if (ret != TORRADORReaderErrorCode.ERROR_OPERATION_CANCELLED && ret != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
                    Log.Warning("TORRADORReader:  RFCheckActiveAuthentication, error = {0}", ret);

                return sspRFStatus.Value;
            }
            finally
            {
                hspRFStatus.Free();

                sw.Stop();
                Log.Debug("TORRADORReader:  Exiting CheckActiveAuthentication, elapsed = {0} ms", sw.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Checks the passive authentication.
        /// </summary>
        /// <returns>The passive authentication validation code.</returns>
        private TORRADORReaderValidationCode CheckPassiveAuthentication()
        {
            Log.Debug("TORRADORReader:  Entering CheckPassiveAuthentication");

            // TORRADOR SDK functions are compatible with the .NET Stopwatch class!
            Stopwatch sw = Stopwatch.StartNew();
            // The validation code object follows the same handle pattern, and its value is
            // returned even when the call failed or was cancelled.
            var sspRFValidationCode = new RFValidationCode();
            var hspRFValidationCode = GCHandle.Alloc(sspRFValidationCode);

            try
            {
                TORRADORReaderErrorCode ret = TORRADORReaderImport.RFCheckPassiveAuthentication(true,
                                                                                     m_RFGetValidationCodeDelegate,
                                                                                     (IntPtr)hspRFValidationCode,
                                                                                     0,
                                                                                     null);
                // On success the result is logged at debug level; errors are warnings; a cancel is
                // silent.
                if (ret != TORRADORReaderErrorCode.ERROR_OPERATION_CANCELLED)
                {
                    if (ret != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
                        Log.Warning("TORRADORReader:  RFCheckPassiveAuthentication, error = {0}", ret);
                    else
                        Log.Debug("TORRADORReader:  RFCheckPassiveAuthentication complete, result = {0}", sspRFValidationCode.Value);
                }

                return sspRFValidationCode.Value;
            }
            finally
            {
                hspRFValidationCode.Free();

                sw.Stop();
                Log.Debug("TORRADORReader:  Exiting CheckPassiveAuthentication, elapsed = {0} ms", sw.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Closes the contactless chip.
        /// </summary>
        private void CloseContactlessChip()
        {
            Log.Debug("TORRADORReader:  Entering CloseContactlessChip");

            // TORRADOR SDK functions are compatible with the .NET Stopwatch class!
            Stopwatch sw = Stopwatch.StartNew();
            // The passport reset is always attempted, and a failure is only logged, so the RF
            // power-off below can still run.
            TORRADORReaderErrorCode ret = TORRADORReaderImport.RFResetPassport();

            if (ret != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
                Log.Warning("TORRADORReader:  RFResetPassport, error = {0}", ret);

            // turn off RF if USB powered or if we are toggling the RF between reads
            if (m_HardwareConfig.puIsUSBPowered || m_Settings.ToggleRFBetweenReads)
            {
                // ret is reused here, so the warning below reports only the power-off result.
                ret = TORRADORReaderImport.RFPowerOff(true, null, IntPtr.Zero, null);

                Log.Debug("TORRADORReader: CloseContactlessChip, RF is powered off, USB powered {0}, ToggleRFBetweenReads flag {1}", m_HardwareConfig.puIsUSBPowered, m_Settings.ToggleRFBetweenReads);

                if (ret != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
                    Log.Warning("TORRADORReader:  RFPowerOff, error = {0}", ret);
            }

            sw.Stop();
            Log.Debug("TORRADORReader:  Exiting CloseContactlessChip, elapsed = {0} ms", sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Detects the document.
        /// </summary>
        private void DetectDocument()
        {
            Log.Debug("TORRADORReader:  Entering DetectDocument");

            // The dark-object flag is filled by the SDK through ref but is only logged; it does
            // not change what this method does.
            var aDarkObjectFound = false;
            TORRADORReaderErrorCode ret = TORRADORReaderErrorCode.NO_ERROR_OCCURRED;

            // This is always true and is passed only to the two-sided call.
            bool useAT10KFrontBackProfiles = true;
            bool locateDocPos = true;
            
            // With UseHRCrop set and device hi-res cropping on, the positions are cleared and not
            // located; UseHRCrop with hi-res cropping off locates them; without UseHRCrop they are
            // always located.
            if (m_Settings.UseHRCrop)
            {
                if (m_UseHiResDeviceCropping)
                {
                    m_DocumentPosition = Box.Empty;
                    m_DocumentPositionSide2 = Box.Empty;
                }

                // don't locate the document position when high resolution device cropping is used
                locateDocPos = !m_UseHiResDeviceCropping;
            }

            Log.Debug("TORRADORReader : DetectDocument locateDocPos = {0}", locateDocPos);

            // use two sided version if the print box indicates a two sided reader
            if (m_HardwareConfig.puIsDoubleSidedImage)
            {
                // On double-sided hardware both the front and side-2 positions are filled by ref;
                // the single-sided call below fills only m_DocumentPosition and leaves
                // m_DocumentPositionSide2 as it was.
                ret = TORRADORReaderImport.CameraDetectDocumentTwoSidedEx(true,
                                                            m_HardwareConfig.puHasUV,
                                                            false,
                                                            ref m_DocumentPosition,
                                                            ref m_DocumentPositionSide2,
                                                            ref m_ReaderSettings.puCameraSettings,
                                                            ref m_ReaderSettings.puOcrUserSettings,
                                                            ref m_ReaderSettings.puDocDetectSettings,
                                                            m_CameraDetectDocumentDelegate,
                                                            m_CameraDetectDocumentDelegate, // frontProfileDelegate,
                                                            null,
                                                            null,
                                                            false,
                                                            IntPtr.Zero,
                                                            null,
                                                            ref m_ReaderSettings.puDocumentPositionSettings,
                                                            ref m_ReaderSettings.puDocumentPositionSettingsSide2,
                                                            ref m_ReaderSettings.puImageSettings,
                                                            0,
                                                            IntPtr.Zero,
                                                            locateDocPos,
                                                            useAT10KFrontBackProfiles,
                                                            ref aDarkObjectFound);
            }
            else
            {
                ret = TORRADORReaderImport.CameraDetectDocumentEx(true,
                                                            m_HardwareConfig.puHasUV,
                                                            false,
                                                            ref m_DocumentPosition,
                                                            ref m_ReaderSettings.puCameraSettings,
                                                            ref m_ReaderSettings.puOcrUserSettings,
                                                            ref m_ReaderSettings.puDocDetectSettings,
                                                            m_CameraDetectDocumentDelegate,
                                                            m_CameraDetectDocumentDelegate,
                                                            null,
                                                            null,
                                                            false,
                                                            IntPtr.Zero,
                                                            null,
                                                            ref m_ReaderSettings.puDocumentPositionSettings,
                                                            ref m_ReaderSettings.puImageSettings,
                                                            0,
                                                            IntPtr.Zero,
                                                            locateDocPos,
                                                            ref aDarkObjectFound);
            }

            // The outcome is only logged, never returned, so callers cannot tell from this method
            // whether detection succeeded; a cancel is silent.
            if (ret != TORRADORReaderErrorCode.ERROR_OPERATION_CANCELLED)
            {
                if (ret == TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
                {
                    if (m_HardwareConfig.puIsDoubleSidedImage)
                        Log.Debug("TORRADORReader:  CameraDetectDocumentTwoSidedEx complete, aDocPosition = [ave:{0:F6}, hgt:{1}, left:{2}, top:{3}, wdt:{4}], aDocPositionSide2 = [ave:{5:F6}, hgt:{6}, left:{7}, top:{8}, wdt:{9}], darkObjectFound = {10}",
                                  m_DocumentPosition.ave, m_DocumentPosition.hgt, m_DocumentPosition.left, m_DocumentPosition.top, m_DocumentPosition.wdt,
                                  m_DocumentPositionSide2.ave, m_DocumentPositionSide2.hgt, m_DocumentPositionSide2.left, m_DocumentPositionSide2.top, m_DocumentPositionSide2.wdt,
                                  aDarkObjectFound);
                    else
                        Log.Debug("TORRADORReader:  CameraDetectDocumentEx complete, aDocPosition = [ave:{0:F6}, hgt:{1}, left:{2}, top:{3}, wdt:{4}], darkObjectFound = {5}",
                                  m_DocumentPosition.ave, m_DocumentPosition.hgt, m_DocumentPosition.left, m_DocumentPosition.top, m_DocumentPosition.wdt,
                                  aDarkObjectFound);
                }
                else if (m_HardwareConfig.puIsDoubleSidedImage)
                {
                    Log.Warning("TORRADORReader:  CameraDetectDocumentTwoSidedEx, error = {0}", ret);
                }
                else
                {
                    Log.Warning("TORRADORReader:  CameraDetectDocumentEx, error = {0}", ret);
                }
            }

            Log.Debug("TORRADORReader:  Exiting DetectDocument");
        }

        /// <summary>
        /// Enumerates the contactless chip readers.
        /// </summary>
        /// <returns>An array of reader names.</returns>
        private string[] EnumerateContactlessChipReaders()
        {
            Log.Debug("TORRADORReader:  Entering EnumerateContactlessChipReaders");

            // TORRADOR SDK functions are compatible with the .NET Stopwatch class!
            Stopwatch sw = Stopwatch.StartNew();
            // The list of names is built one reader at a time and turned into an array at the end.
            List<string> readers = new List<string>();

            // RFGetReaderCount is called again for each loop check, so the loop follows the count
            // reported at that moment.
            for (int i = 0; i < TORRADORReaderImport.RFGetReaderCount(); ++i)
            {
                var sspRFGetReaderInfoParam = new RFGetReaderInfoParam();
                var hspRFGetReaderInfoParam = GCHandle.Alloc(sspRFGetReaderInfoParam);

                try
                {
                    TORRADORReaderErrorCode ret = TORRADORReaderImport.RFGetReaderInfo(true,
                                                                            i,
                                                                            m_RFGetReaderInfoDelegate,
                                                                            (IntPtr)hspRFGetReaderInfoParam,
                                                                            0,
                                                                            null);
                    // Any failure clears the list and stops the loop, so the caller gets an empty
                    // array rather than a partial list.
                    if (ret != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
                    {
                        Log.Warning("TORRADORReader:  RFGetReaderInfo, error = {0}", ret);
                        readers.Clear();
                        break;
                    }

                    readers.Add(sspRFGetReaderInfoParam.Name);
                }
                finally
                {
                    // The per-reader handle is freed on every pass, including the one that breaks
                    // out of the loop, because finally runs on break.
                    hspRFGetReaderInfoParam.Free();
                }
            }

            sw.Stop();
            Log.Debug("TORRADORReader:  Exiting EnumerateContactlessChipReaders, count = {0}, elapsed = {1} ms", readers.Count, sw.ElapsedMilliseconds);

            return readers.ToArray();
        }

        /// <summary>
        /// Gets the BAC status.
        /// </summary>
        /// <returns>The BAC status.</returns>
        private TRISTATE GetBACStatus()
        {
            Log.Debug("TORRADORReader:  Entering GetBACStatus");

            // TORRADOR SDK functions are compatible with the .NET Stopwatch class!
            Stopwatch sw = Stopwatch.StartNew();
            var sspRFStatus = new RFStatus();
            var hspRFStatus = GCHandle.Alloc(sspRFStatus);

            try
            {
                TORRADORReaderErrorCode ret = TORRADORReaderImport.RFGetBACStatus(true,
                                                                       m_RFGetStatusDelegate,
                                                                       (IntPtr)hspRFStatus,
                                                                       0,
                                                                       null);
                // Cancel and success are not logged; other errors are logged below, and the status
                // value is returned either way.
                if (ret != TORRADORReaderErrorCode.ERROR_OPERATION_CANCELLED && ret != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
                {
                    // A BAC failure is logged at info level instead of warning, since it reports a
                    // failed access attempt rather than a device error.
                    if (ret == TORRADORReaderErrorCode.ERROR_RF_BAC_FAILURE)
                        Log.Info("TORRADORReader:  RFGetBACStatus, error = {0}", ret);
                    else
                        Log.Warning("TORRADORReader:  RFGetBACStatus, error = {0}", ret);
                }

                return sspRFStatus.Value;
            }
            finally
            {
                hspRFStatus.Free();

                sw.Stop();
                Log.Debug("TORRADORReader:  Exiting GetBACStatus, elapsed = {0} ms", sw.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Gets the chip authentication status.
        /// </summary>
        /// <returns>The chip authentication status.</returns>
        private TRISTATE GetChipAuthenticationStatus()
        {
            Log.Debug("TORRADORReader:  Entering GetChipAuthenticationStatus");

            // TORRADOR SDK functions are compatible with the .NET Stopwatch class!
            Stopwatch sw = Stopwatch.StartNew();
            var sspRFStatus = new RFStatus();
            var hspRFStatus = GCHandle.Alloc(sspRFStatus);

            try
            {
                // This uses the same status delegate and handle pattern as the other chip queries;
                // the value is returned even after an error.
                TORRADORReaderErrorCode ret = TORRADORReaderImport.RFGetChipAuthenticationStatus(true,
                                                                                      m_RFGetStatusDelegate,
                                                                                      (IntPtr)hspRFStatus,
                                                                                      0,
                                                                                      null);
                if (ret != TORRADORReaderErrorCode.ERROR_OPERATION_CANCELLED && ret != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
                    Log.Warning("TORRADORReader:  RFGetChipAuthenticationStatus, error = {0}", ret);

                return sspRFStatus.Value;
            }
            finally
            {
                hspRFStatus.Free();

                sw.Stop();
                Log.Debug("TORRADORReader:  Exiting GetChipAuthenticationStatus, elapsed = {0} ms", sw.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Maps the requested spectrum and axis to a device light. Coaxial infrared or white needs
        /// puHasCoax and UV needs puHasUV, or default(TORRADORLight) is used; any spectrum not
        /// listed stays LIGHT_NONE. Example: white, non-coaxial gives LIGHT_WHITE, the only light
        /// for which CaptureImage queues barcode decoding.
        /// </summary>
        private TORRADORLight GetDeviceLight(DocumentLighting lighting)
        {
            TORRADORLight light = TORRADORLight.LIGHT_NONE;

            switch (lighting.Spectrum)
            {
                case DocumentLighting.LightSpectrum.Infrared:
                    switch (lighting.Axis)
                    {
                        case DocumentLighting.LightAxis.Coaxial:
                            // note:  COAX_IR_LIGHT is not the same thing on an MD4000 as an AT10K/MD6000
                            light = m_HardwareConfig.puHasCoax ? TORRADORLight.COAX_IR_LIGHT : default(TORRADORLight);
                            break;

                        default:
                            light = TORRADORLight.LIGHT_IR;
                            break;
                    }

                    break;

                case DocumentLighting.LightSpectrum.Ultraviolet:
                    // note:  UV_LIGHT is not the same thing on an MD4000 as an AT10K/MD6000
                    light = m_HardwareConfig.puHasUV ? TORRADORLight.UV_LIGHT : default(TORRADORLight);
                    break;

                case DocumentLighting.LightSpectrum.White:
                    switch (lighting.Axis)
                    {
                        case DocumentLighting.LightAxis.Coaxial:
                            // note:  COAX_LIGHT is not the same thing on an MD4000 as an AT10K/MD6000
                            light = m_HardwareConfig.puHasCoax ? TORRADORLight.COAX_LIGHT : default(TORRADORLight);
                            break;

                        default:
                            light = TORRADORLight.LIGHT_WHITE;
                            break;
                    }

                    break;
            }

            return light;
        }
    }
}
