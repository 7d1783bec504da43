/*
 * Handles the capture lifecycle of a document reader that drives a native reader library:
 * cancelling, asynchronous data and image requests, ending a capture and a document, closing,
 * device enumeration and license checks. Capture requests never capture on the caller's thread.
 * They either set flags (barcode, MRZ) or queue work on worker queues, and keep the task handles
 * in shared lists. Results reach callers through DataCaptured and ImageCaptured events.
 * OnEndCapture queues the completion task that OnEndDocument then waits on. OnClose shuts the
 * native subsystems down one by one.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Xml;

using CaldaVel.Common;
using CaldaVel.Common.Devices2;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Threading;
using CaldaVel.Common.Windows;
using CaldaVel.Common.Xml;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.Devices;

using TORRADORReaderImport = CaldaVel.MiteTia.Devices2.TORRADORReaderLowLevel.TORRADORReaderImport;
using TORRADORReaderErrorCode = CaldaVel.MiteTia.Devices2.TORRADORReaderLowLevel.TORRADORReaderErrorCode;
using TORRADORReaderHardwareConfig = CaldaVel.MiteTia.Devices2.TORRADORReaderLowLevel.TORRADORReaderHardwareConfig;

namespace CaldaVel.MiteTia.Devices2
{
	internal sealed partial class TORRADORReader : DocumentReaderImpl
	{
		protected override void OnCancelDocument()
		{
			Log.Debug("TORRADORReader:  Entering OnCancelDocument");

			var stopwatch = Stopwatch.StartNew();
			// Signals the data access key event before the capture tasks are closed and the native
			// RF queue is cancelled.
			m_DataAccessKeyEvent.Set();

			CloseCaptureTasks(false);

			// Native failures here are only logged, so cancelling always runs through to the end.
			var errorCode = TORRADORReaderImport.RFIDCancelQueue();

			if (errorCode != TORRADORReaderErrorCode.SUCCESS)
			{
				Log.Warning("TORRADORReader:OnCancelDocument RFIDCancelQueue, error = {0}", errorCode);
			}

			errorCode = TORRADORReaderImport.LL_RFAbort();

			if (errorCode != TORRADORReaderErrorCode.SUCCESS)
			{
				Log.Warning("TORRADORReader:OnCancelDocument LL_RFAbort, error = {0}", errorCode);
			}

			// A fixed one-second pause follows the RF abort. A cancel therefore takes at least 1
			// s, or about 1.6 s in the RemoveDetect state.
			Thread.Sleep(1000);

			// While the reader waits for document removal, the camera queue is cancelled and
			// DetectDocument is queued again on the device worker, so detection restarts after the
			// cancel.
			if (ReaderState == DocumentReaderState.RemoveDetect)
			{ 
				errorCode = TORRADORReaderImport.CameraCancelQueue();

				if (errorCode != TORRADORReaderErrorCode.SUCCESS)
				{
					Log.Warning("TORRADORReader:OnCancelDocument  CameraCancelQueue, error = {0}", errorCode);
				}

				Thread.Sleep(500);
				m_DeviceWorker.QueueTask((Action)DetectDocument);
				Thread.Sleep(100);
			}
			stopwatch.Stop();

			Log.Debug("TORRADORReader:  Exiting OnCancelDocument, elapsed = {0} ms", stopwatch.ElapsedMilliseconds);
		}

		/// <summary>
		/// Synchronous data capture is not offered; callers must use OnCaptureDataAsync and wait
		/// for DataCaptured.
		/// </summary>
		protected override object OnCaptureData(ReaderDataType dataType, string dataIdentifier)
		{
			throw new NotSupportedException();
		}

		protected override void OnCaptureDataAsync(ReaderDataType dataType, string dataIdentifier)
		{
			Log.Debug("TORRADORReader:  Entering OnCaptureDataAsync({0}, {1})", dataType, dataIdentifier);

			var stopwatch = Stopwatch.StartNew();
			var fireEvents = false;

			// The identifier is matched by prefix, ignoring case, and the first match wins. For
			// example, "mrz_td3" takes the MRZ branch. Barcode and MRZ requests only set flags. A
			// contactless chip request queues ReadContactlessChip with the full identifier.
			if (dataIdentifier.StartsWith("BARCODE", StringComparison.InvariantCultureIgnoreCase))
			{
				if (m_Settings.Barcode.IsEnabled)
				{
					m_ReadBarcodes = true;
					fireEvents = true;
				}
			}
			else if (dataIdentifier.StartsWith("ContactlessChip", StringComparison.InvariantCultureIgnoreCase))
			{
				if (ContactlessChipReadEnabled && m_CanReadContactlessChip)
				{
					m_ContactlessChipTasks.Add(m_ContactlessChipWorker.QueueTask(new Action<string>(ReadContactlessChip), dataIdentifier));

					fireEvents = true;
				}
			}
			else if (dataIdentifier.StartsWith("MRZ", StringComparison.InvariantCultureIgnoreCase))
			{
				if (m_Settings.ReadMrz)
				{
					m_ReadMrz = true;
					fireEvents = true;
				}
			}

			// If the prefix is unknown or the feature is off, a DataCaptured event with null data
			// fires at once, so every request still gets a reply.
			if (!fireEvents)
			{
				FireDataCapturedEvent(new DataCapturedEventArgs(this, dataType, dataIdentifier, null, DeviceName));
			}

			stopwatch.Stop();

			Log.Debug("TORRADORReader:  Exiting OnCaptureDataAsync, elapsed = {0} ms", stopwatch.ElapsedMilliseconds);
		}

		/// <summary>
		/// Synchronous image capture is not offered; results come only through ImageCaptured after
		/// OnCaptureImageAsync.
		/// </summary>
		protected override FastBitmap OnCaptureImage(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings)
		{
			throw new NotSupportedException();
		}

		protected override void OnCaptureImageAsync(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings)
		{
			Log.Debug("TORRADORReader:  Entering OnCaptureImageAsync({0}, {1})", side, lighting);

			var stopwatch = Stopwatch.StartNew();

			// Because && binds tighter than ||, this reads as "not double-sided, or double-sided
			// and front". Single-sided hardware captures either side here, while rear requests on
			// double-sided hardware go to the branch below.
			if (!m_HardwareConfig.puIsDoubleSidedImage || m_HardwareConfig.puIsDoubleSidedImage && side == DocumentSide.Front)
			{
				// The mapped light selects which block of camera brightness settings is used as
				// the starting point for this capture.
				var light = GetDeviceLight(lighting);
				TORRADORReaderLowLevel.BrightnessSettings cameraSettings;

				if (light == TORRADORReaderLowLevel.TORRADORLight.LIGHT_WHITE)
				{
					cameraSettings = m_ReaderSettings.puCameraSettings.vis;
				}
				else if (light == TORRADORReaderLowLevel.TORRADORLight.LIGHT_IR)
				{
					cameraSettings = m_ReaderSettings.puCameraSettings.ir;
				}
				else if (light == TORRADORReaderLowLevel.TORRADORLight.LIGHT_UV)
				{
					cameraSettings = m_ReaderSettings.puCameraSettings.uv;

					// A UV colour matrix of 0 falls back to the visible-light matrix.
					if (cameraSettings.cmatrix == 0)
					{
						cameraSettings.cmatrix = m_ReaderSettings.puCameraSettings.vis.cmatrix;
					}

					// UV ambient removal is set per reader type: post-gain for the older AT9000
					// revisions and Kiosk, hardware removal for the listed newer types. Any other
					// type keeps the value from the UV settings.
					switch (m_Settings.ReaderType)
					{
						case TORRADORReaderType.AT9000Rev1:
						case TORRADORReaderType.AT9000Rev2:
						case TORRADORReaderType.Kiosk:
							cameraSettings.puAmbientRemoval = TORRADORReaderLowLevel.TORRADORReaderAmbientRemovalMethod.MRAS_POSTGAIN_AMBIENT_REMOVAL;
							break;

						case TORRADORReaderType.AT9000MK2:
						case TORRADORReaderType.AT9000MK2HR:
						case TORRADORReaderType.CR5400:
						case TORRADORReaderType.KR9000:
						case TORRADORReaderType.AT10K:
						case TORRADORReaderType.AT10KHR:
						case TORRADORReaderType.AT10KHR550:
						case TORRADORReaderType.CR5400FX3:
						case TORRADORReaderType.AT9000MK2FX3:
						case TORRADORReaderType.KR9000FX3:
							cameraSettings.puAmbientRemoval = TORRADORReaderLowLevel.TORRADORReaderAmbientRemovalMethod.MRAS_HARDWARE_AMBIENT_REMOVAL;
							break;
					}
				}
				else if (light == TORRADORReaderLowLevel.TORRADORLight.LIGHT_COAX_VIS)
				{
					cameraSettings = m_ReaderSettings.puCameraSettings.reserved1;
				}
				else if (light == TORRADORReaderLowLevel.TORRADORLight.LIGHT_COAX_IR)
				{
					cameraSettings = m_ReaderSettings.puCameraSettings.reserved2;
				}
				else
				{
					// Lights outside the five handled kinds get an ImageCaptured event with a null
					// image, and nothing is queued.
					FireImageCapturedEvent(new ImageCapturedEventArgs(this, side, lighting, settings, null, DeviceName));
					return;
				}

				var imageAdjustment = m_Settings.ImageAdjustments[light];

				if (imageAdjustment != null)
				{
					// Gamma is applied only when it is positive. It is also used in the snapshot
					// only when post-processing exists and is not true colour.
					if (imageAdjustment.Gamma > 0.0d)
					{
						cameraSettings.gamma = (float)imageAdjustment.Gamma;

						if (imageAdjustment.PostProcess != null && !imageAdjustment.PostProcess.TrueColor)
						{
							cameraSettings.puUseGammaInSnapshot = true;
						}
					}

					// The brightness factor always applies. The exposure factor applies only on
					// auto-calibrated hardware. For example, exp 10 with factor 0.5 becomes 5 only
					// when puCalibratedByAutoCal is set.
					cameraSettings.scaleBrightness *= (float)imageAdjustment.BrightnessFactor;

					if (m_HardwareConfig.puCalibratedByAutoCal)
					{
						cameraSettings.exp *= (float)imageAdjustment.ExposureFactor;
					}
				}

				// The task list is shared with other threads, so it is locked. CaptureImage runs
				// later on the device worker with the adjusted settings.
				lock (m_DeviceTasks)
				{
					m_DeviceTasks.Add(m_DeviceWorker.QueueTask(new Action<DocumentSide, DocumentLighting, DocumentCaptureSettings, TORRADORReaderLowLevel.TORRADORLight, TORRADORReaderLowLevel.BrightnessSettings>(CaptureImage), side, lighting, settings, light, cameraSettings));
				}
			}
			else if (m_HardwareConfig.puIsDoubleSidedImage && side == DocumentSide.Rear)
			{
				lock (m_RearImageCaptures)
				{
					// No capture is queued for the rear side. A pending entry is matched on
					// spectrum and axis only, created if absent, and marked Requested. Repeat
					// requests reuse one entry, and the settings of the first request are kept.
					var rearImageCapture = m_RearImageCaptures.FirstOrDefault(it => (it.Lighting.Spectrum == lighting.Spectrum) && (it.Lighting.Axis == lighting.Axis));

					if (rearImageCapture == null)
					{
						rearImageCapture = new TORRADORRearImageCapture(lighting, settings);
						m_RearImageCaptures.Add(rearImageCapture);
					}

					rearImageCapture.Requested = true;
				}
			}
			stopwatch.Stop();

			Log.Debug("TORRADORReader:  Exiting OnCaptureImageAsync, elapsed = {0} ms", stopwatch.ElapsedMilliseconds);
		}

		protected override void OnClose()
		{
			// m_DeviceClosing blocks re-entry. It is cleared at the end even when an exception was
			// caught.
			if (m_DeviceClosing)
			{
				Log.Debug("TORRADORReader: Avoiding duplicate OnClose access");
				return;
			}

			m_DeviceClosing = true;
			Log.Debug("TORRADORReader:  Entering OnClose");

			var stopwatch = Stopwatch.StartNew();
			try
			{
				// Only an open device is moved from any state to Idle.
				if (DeviceStatus == DeviceStatus.Open)
				{
					SetReaderState(DocumentReaderState.Any, DocumentReaderState.Idle);
				}

				// The camera queue is cancelled before the worker threads are stopped. Each thread
				// gets 10 s, except the LED thread, which gets 1 s. The contactless chip thread is
				// stopped only when chip reading was available.
				var errorCode = TORRADORReaderImport.CameraCancelQueue();

				if (errorCode != TORRADORReaderErrorCode.SUCCESS) 
				{
					Log.Warning("TORRADORReader:  CameraCancelQueue, error = {0}", errorCode);
				}

				// Shut down threads
				m_DeviceThread.Stop(10000, true);
				m_ImageProcessingThread.Stop(10000, true);
				m_BarcodeDecoderThread.Stop(10000, true);

				if (m_CanReadContactlessChip)
				{
					m_ContactlessChipThread.Stop(10000, true);
				}

				m_CaptureCompleteThread.Stop(10000, true);
				m_HandleLEDsThread.Stop(1000, true);

				// Each native subsystem is shut down only if its initialised check is true. Errors
				// are logged rather than thrown, so later steps still run.
				if (TORRADORReaderImport.IsSignalInitialised())
				{
					errorCode = TORRADORReaderImport.SignalLedEvent(ref m_ReaderSettings.puLedSettings, TORRADORReaderLowLevel.TORRADORReaderSignal.SIGNAL_SHUTDOWN);

					if (errorCode != TORRADORReaderErrorCode.SUCCESS)
					{
						Log.Warning("TORRADORReader:  SignalLedEvent, error = {0}", errorCode);
					}

					errorCode = TORRADORReaderImport.SignalShutdown();

					if (errorCode != TORRADORReaderErrorCode.SUCCESS)
					{
						Log.Warning("TORRADORReader:  SignalShutdown, error = {0}", errorCode);
					}
				}

				Log.Debug("TORRADORReader:  OnClose, Is RF initialized");
				if (TORRADORReaderImport.IsRFInitialised())
				{
					errorCode = TORRADORReaderImport.RFIDCancelQueue();

					if (errorCode != TORRADORReaderErrorCode.SUCCESS)
					{
						Log.Warning("TORRADORReader:  RFIDCancelQueue, error = {0}", errorCode);
					}

					errorCode = TORRADORReaderImport.LL_RFAbort();

					if (errorCode != TORRADORReaderErrorCode.SUCCESS)
					{
						Log.Warning("TORRADORReader: LL_RFAbort, error = {0}", errorCode);
					}

					errorCode = TORRADORReaderImport.RFShutdown();

					if (errorCode != TORRADORReaderErrorCode.SUCCESS)
					{
						Log.Warning("TORRADORReader:  RFShutdown, error = {0}", errorCode);
					}
				}

				// Every loaded barcode plugin is unloaded by its handle before the list is
				// cleared.
				foreach (var decoder in m_BarcodeDecoders)
				{
					errorCode = TORRADORReaderImport.ImagePluginUnLoad(decoder.Handle);

					if (errorCode != TORRADORReaderErrorCode.SUCCESS)
					{
						Log.Warning("TORRADORReader:  ImagePluginUnLoad, error = {0}", errorCode);
					}
				}

				m_BarcodeDecoders.Clear();

				Log.Debug("TORRADORReader:  OnClose, Is image processing initialized");
				if (TORRADORReaderImport.IsImageProcessingInitialised())
				{
					errorCode = TORRADORReaderImport.ImageProcessingShutdown();

					if (errorCode != TORRADORReaderErrorCode.SUCCESS)
					{
						Log.Warning("TORRADORReader:  ImageProcessingShutdown, error = {0}", errorCode);
					}
				}

				Log.Debug("TORRADORReader:  OnClose, Is camera initialized");
				if (TORRADORReaderImport.IsCameraInitialised())
				{
					errorCode = TORRADORReaderImport.CameraShutdown();

					if (errorCode != TORRADORReaderErrorCode.SUCCESS)
					{
						Log.Warning("TORRADORReader:  CameraShutdown, error = {0}", errorCode);
					}
				}

				m_DeviceWorker.Clear();

				if (m_Settings.EnableLogging)
				{
					TORRADORReaderImport.ShutdownLogging();
				}

				if (m_CropRotateDeskew != null)
				{
					m_CropRotateDeskew.Dispose();
					m_CropRotateDeskew = null;
				}

				if (m_RearCropRotateDeskew != null)
				{
					m_RearCropRotateDeskew.Dispose();
					m_RearCropRotateDeskew = null;
				}

				// Per-open configuration is dropped. With m_Settings null, the device must be
				// opened again before use.
				m_Calibration = null;
				m_CalibrationSettings = null;
				m_CalibrationSettingsPath = null;
				m_CanReadContactlessChip = false;
				m_Settings = null;
				m_UseHiResDeviceCropping = false;

				DeviceStatus = DeviceStatus.Closed;

				// m_DeviceCounted makes sure one open is subtracted from the shared count at most
				// once. OnEnumerateDevices returns null while that count is above zero.
				if (m_DeviceCounted)
				{
					m_openDevices--;
					m_DeviceCounted = false;
				}
			}
			catch(Exception ex)
			{
				// Exceptions are logged at debug level and swallowed. If one occurs before the
				// status update, DeviceStatus keeps its old value.
				Log.Debug(ex, "TORRADORReader: Error in OnClose");
			}
			stopwatch.Stop();

			Log.Debug("TORRADORReader:  Exiting OnClose, elapsed = {0} ms", stopwatch.ElapsedMilliseconds);
			m_DeviceClosing = false;

		}

		protected override bool OnCompareLighting(DocumentLighting lighting1, DocumentLighting lighting2)
		{
			// Full equality is used here, whereas rear captures are matched only on spectrum and
			// axis.
			return (lighting1.Equals(lighting2));
		}

		protected override void OnEndCapture()
		{
			Log.Debug("TORRADORReader:  Entering OnEndCapture");

			var stopwatch = Stopwatch.StartNew();

			// CloseContactlessChip is queued on the same worker as the chip reads and added to the
			// same task list under its lock.
			if (ContactlessChipReadEnabled && m_CanReadContactlessChip)
			{
				lock (m_ContactlessChipTasks)
				{
					m_ContactlessChipTasks.Add(m_ContactlessChipWorker.QueueTask(new Action(CloseContactlessChip)));
				}
			}

			// OnEndDocument waits on this stored task.
			m_CaptureCompleteTask = m_CaptureCompleteWorker.QueueTask(new Action(CaptureComplete));
			stopwatch.Stop();

			Log.Debug("TORRADORReader:  Exiting OnEndCapture, elapsed = {0} ms", stopwatch.ElapsedMilliseconds);
		}

		protected override void OnEndDocument()
		{
			Log.Debug("TORRADORReader:  Entering OnEndDocument");

			var stopwatch = Stopwatch.StartNew();

			if (m_CaptureCompleteTask != null)
			{
				// The wait is capped at 30 s. A timeout is recorded as the last device error
				// instead of thrown, and the task reference is cleared either way.
				var signaled = m_CaptureCompleteTask.Signal.WaitOne(TimeSpan.FromSeconds(30));

				if (!signaled)
				{
					SetLastDeviceError(new CaldaVelException("TORRADORReader:  Timeout exceeded waiting for queued capture complete task"));
				}

				m_CaptureCompleteTask = null;
			}

			// Native cached data is destroyed and the document-removed LED signal is sent.
			// Failures of either are only logged.
			var errorCode = TORRADORReaderImport.DestroyCachedData();

			if (errorCode != TORRADORReaderErrorCode.SUCCESS)
			{
				Log.Warning("TORRADORReader:  DestroyCachedData, error = {0}", errorCode);
			}

			errorCode = TORRADORReaderImport.SignalLedEvent(ref m_ReaderSettings.puLedSettings, TORRADORReaderLowLevel.TORRADORReaderSignal.SIGNAL_DOCREMOVE);

			if (errorCode != TORRADORReaderErrorCode.SUCCESS)
			{
				Log.Warning("TORRADORReader:  SignalLedEvent, error = {0}", errorCode);
			}

			// These per-document flags and the data access key are reset, so the next document
			// starts with no pending barcode or MRZ request.
			m_ReadBarcodes = false;
			m_ReadMrz = false;
			m_DataAccessKey = null;
			m_MrzDataCaptured = false;

			stopwatch.Stop();

			Log.Debug("TORRADORReader:  Exiting OnEndDocument, elapsed = {0} ms", stopwatch.ElapsedMilliseconds);
		}

		protected override string[] OnEnumerateDevices(XmlElement deviceSettings)
		{
			// Enumeration returns null while any instance is open or the camera is already
			// initialised, so it does not probe a reader in use.
			if (m_openDevices > 0)
			{
				return null;
			}

			if (TORRADORReaderImport.IsCameraInitialised())
			{
				return null;
			}

			string serialNumber;
			// The reader type is probed from the hardware together with its serial number. Each
			// type maps to a license option and a type name. A type not listed leaves isLicensed
			// false, so null is returned.
			var readerType = GetReaderType(out serialNumber);
			var isLicensed = false;
			string deviceType = null;

			switch (readerType)
			{
				case TORRADORReaderType.ID450Rev1:
				case TORRADORReaderType.ID450Rev2:
					isLicensed = SoftwareLicense.GetIsFeatureOptionEnabled("Device_ID450");
					deviceType = "i-Dentify ID-450";
					break;

				case TORRADORReaderType.RTE8450:
				case TORRADORReaderType.RTE8450HS:
					isLicensed = SoftwareLicense.GetIsFeatureOptionEnabled("Device_ID450");
					deviceType = "RTE8450";
					break;

				case TORRADORReaderType.AT9000Rev1:
				case TORRADORReaderType.AT9000Rev2:
					isLicensed = SoftwareLicense.GetIsFeatureOptionEnabled("Device_3M_AT9000");
					deviceType = "AT9000";
					break;

				case TORRADORReaderType.AT9000MK2:
				case TORRADORReaderType.AT9000MK2HR:
				case TORRADORReaderType.KR9000:
					// For these types, an 'X' as the third serial character selects its own
					// license option; otherwise either the AT9000 or the KR9000 option is enough.
					// A serial starting with "65" is reported as KR9000 whatever the detected
					// type, so "65X…" needs the serial-range option and is named KR9000.
					if (serialNumber[2] == 'X')
					{
						isLicensed = SoftwareLicense.GetIsFeatureOptionEnabled("Device_Gemalto_SNRange_Panda");
					}
					else
					{
						isLicensed = ((SoftwareLicense.GetIsFeatureOptionEnabled("Device_3M_AT9000") || SoftwareLicense.GetIsFeatureOptionEnabled("Device_3M_KR9000")));
					}
					deviceType = (serialNumber.StartsWith("65") ? "KR9000" : "AT9000MK2");
                    break;

                case TORRADORReaderType.CR5400: 
					isLicensed = SoftwareLicense.GetIsFeatureOptionEnabled("Device_3M_CR5400");
					deviceType = "CR5400";
					break;

				case TORRADORReaderType.CR5400FX3:
					isLicensed = SoftwareLicense.GetIsFeatureOptionEnabled("Device_3M_CR5400");
					deviceType = "CR5400FX3";
					break;

				case TORRADORReaderType.Kiosk:
					isLicensed = SoftwareLicense.GetIsFeatureOptionEnabled("Device_3M_Kiosk");
					deviceType = "Kiosk";
					break;

				case TORRADORReaderType.QS1000Rev1:
				case TORRADORReaderType.QS1000Rev2:
					isLicensed = ((SoftwareLicense.GetIsFeatureOptionEnabled("Device_3M_AT9000") || SoftwareLicense.GetIsFeatureOptionEnabled("Device_3M_QS1000")));
					deviceType = "QS1000";
					break;

				case TORRADORReaderType.AT10K:
					isLicensed = SoftwareLicense.GetIsFeatureOptionEnabled("Device_Gemalto_AT10K");
					deviceType = "AT10K";
					break;

				case TORRADORReaderType.AT10KHR:
					isLicensed = SoftwareLicense.GetIsFeatureOptionEnabled("Device_Gemalto_AT10K");
					deviceType = "AT10KHR";
					break;

				case TORRADORReaderType.AT10KHR550:
					isLicensed = SoftwareLicense.GetIsFeatureOptionEnabled("Device_Gemalto_AT10K");
					deviceType = "AT10KHR_550";
					break;

				case TORRADORReaderType.AT9000MK2FX3:
					isLicensed = SoftwareLicense.GetIsFeatureOptionEnabled("Device_3M_AT9000");
					deviceType = "AT9000MK2FX3";
					break;

				case TORRADORReaderType.KR9000FX3:
					isLicensed = SoftwareLicense.GetIsFeatureOptionEnabled("Device_3M_KR9000");
					deviceType = "KR9000FX3";
					break;

				case TORRADORReaderType.QS2000:
					isLicensed = SoftwareLicense.GetIsFeatureOptionEnabled("Device_3M_QS2000");
					deviceType = "QS2000";
					break;
			}

			if (!isLicensed)
			{
				return null;
			}

			// The single device identifier joins a fixed prefix, the type name and the serial with
			// slashes.
			return new[] { string.Format("3M/{0}/{1}", deviceType, serialNumber) };
		}

		protected override bool OnIsLicensed()
		{
			var licensed = false;

			try
			{
				// Any one of these options licenses the reader class. If a license lookup throws,
				// a warning is logged and false is returned.
				licensed =	(SoftwareLicense.GetIsFeatureOptionEnabled("Device_3M_AT9000") || 
							SoftwareLicense.GetIsFeatureOptionEnabled("Device_3M_CR5400") ||
							SoftwareLicense.GetIsFeatureOptionEnabled("Device_3M_Kiosk") ||
							SoftwareLicense.GetIsFeatureOptionEnabled("Device_3M_KR9000") ||
							SoftwareLicense.GetIsFeatureOptionEnabled("Device_3M_QS1000") ||
							SoftwareLicense.GetIsFeatureOptionEnabled("Device_3M_QS2000") ||
							SoftwareLicense.GetIsFeatureOptionEnabled("Device_ID450") ||
							SoftwareLicense.GetIsFeatureOptionEnabled("Device_Gemalto_SNRange_Panda") ||
							SoftwareLicense.GetIsFeatureOptionEnabled("Device_Gemalto_AT10K"));
			}
			catch (Exception ex)
			{
				Log.Warning(ex, "TORRADORReader:  Failed to validate device license");
			}

			return licensed;
		}
	}
}
