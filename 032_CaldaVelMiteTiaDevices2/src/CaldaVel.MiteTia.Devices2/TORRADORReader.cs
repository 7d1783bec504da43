/*
 * Builds the reader's worker threads and native callbacks, and holds its calibration tools and
 * several DocumentReaderImpl overrides. The static constructor disables other TWAIN scanners once,
 * on first use of the type. Each instance then creates six worker threads, stores its native
 * callback delegates and registers the warning and error handlers, but the threads start only in
 * OnOpen. CaptureCalibrationImage feeds CalculateExposureMean or CalculateExposureTime, which
 * adjust exposure in m_ReaderSettings and m_CalibrationSettings until SaveCalibrationSettings
 * writes the file that OnOpen reads back. The overrides read m_HardwareConfig and m_Settings,
 * which OnOpen fills.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.Devices;
using CaldaVel.MiteTia.Devices2.TORRADORReaderLowLevel;
using CaldaVel.Common;
using CaldaVel.Common.Devices2;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Imaging.ImageOp;
using CaldaVel.Common.Imaging.ImageOperations;
using static CaldaVel.Common.Imaging.Intel.Ipp;
using CaldaVel.Common.Threading;
using Pr22;

namespace CaldaVel.MiteTia.Devices2
{
	[Obfuscation(Exclude = true)]
	sealed partial class TORRADORReader : DocumentReaderImpl
	{
		#region constant declaration

		/// <summary>
		/// The {0} slot takes the device serial; OnOpen, SaveCalibrationSettings and
		/// GetCalibrationRequired all build the file name from this mask.
		/// </summary>
		private const string CalibrationSettingsFileMask = "{0}-V7-CalibrationSettings.xml";

		#endregion constant declaration

		#region field declaration

		bool m_AlertIndicator;
		bool m_AutoDocumentDetect;
		bool m_BarcodeDataCaptured;
		bool m_DeviceClosing;
		bool m_DeviceCounted;
		bool m_UseHiResDeviceCropping;

		List<BarcodeDecoder> m_BarcodeDecoders;
		List<IDelegateTask> m_BarcodeDecoderTasks;
		AssignableWorkerThread m_BarcodeDecoderThread;
		DelegateWorker m_BarcodeDecoderWorker;

		Calibration m_Calibration;
		TORRADORCalibrationSettings m_CalibrationSettings;
		string m_CalibrationSettingsPath;
		/// <summary>
		/// Each native callback delegate is held in a field for the instance's lifetime, so the
		/// delegate object stays reachable while the native library may still call through a
		/// pointer made from it.
		/// </summary>
		TORRADORReaderLowLevel.EventDelegate m_CameraDetectDocumentDelegate;
		TORRADORReaderLowLevel.DataDelegate m_CameraTakeSnapshotDelegate;
		bool m_CanReadContactlessChip;
		IDelegateTask m_CaptureCompleteTask;
		AssignableWorkerThread m_CaptureCompleteThread;
		DelegateWorker m_CaptureCompleteWorker;
		IDelegateTask m_HandleLEDsTask;
		AssignableWorkerThread m_HandleLEDsThread;
		DelegateWorker m_HandleLEDsWorker;

		bool m_ContactlessChipOpen;
		int m_ContactlessChipReaderIndex;
		List<IDelegateTask> m_ContactlessChipTasks;
		AssignableWorkerThread m_ContactlessChipThread;
		DelegateWorker m_ContactlessChipWorker;

		CropRotateDeskew m_CropRotateDeskew;
		string m_DataAccessKey;
		/// <summary>
		/// Reset by OnBeginCapture before each chip open, and set by OnSetDataAccessKey once
		/// m_DataAccessKey holds the key.
		/// </summary>
		ManualResetEvent m_DataAccessKeyEvent;
		bool m_DataAccessKeyRequested;

		List<IDelegateTask> m_DeviceTasks;
		AssignableWorkerThread m_DeviceThread;
		DelegateWorker m_DeviceWorker;
		TORRADORReaderLowLevel.Box m_DocumentPosition;
		TORRADORReaderLowLevel.Box m_DocumentPositionSide2;
		bool m_DuplexEnabled;
		TORRADORReaderLowLevel.ErrorDelegate m_ErrorDelegate;
		/// <summary>
		/// Filled by OnOpen and read again there after camera scaling; the duplex, calibration and
		/// UV answers below all come from it.
		/// </summary>
		TORRADORReaderHardwareConfig m_HardwareConfig;
		TORRADORReaderLowLevel.DataDelegate m_ImagePluginDecodeBarcodeDelegate;
		TORRADORReaderLowLevel.DataDelegate m_ImagePostProcessImageDelegate;
		List<IDelegateTask> m_ImageProcessingTasks;
		AssignableWorkerThread m_ImageProcessingThread;
		DelegateWorker m_ImageProcessingWorker;
		TORRADORReaderLowLevel.DataDelegate m_ImageReadCodelineDelegate;
		bool m_MrzDataCaptured;
		PollingWorker m_PollingWorker;
		bool m_ReadBarcodes;
		TORRADORReaderLowLevel.TORRADORReaderSettings m_ReaderSettings;
		bool m_ReadMrz;
		CropRotateDeskew m_RearCropRotateDeskew;
		List<TORRADORRearImageCapture> m_RearImageCaptures;
		TORRADORReaderLowLevel.DataDelegate m_RFGetAirBaudRateDelegate;
		TORRADORReaderLowLevel.DataDelegate m_RFGetChipIdDelegate;
		TORRADORReaderLowLevel.DataDelegate m_RFGetFileDelegate;
		TORRADORReaderLowLevel.DataDelegate m_RFGetReaderInfoDelegate;
		TORRADORReaderLowLevel.DataDelegate m_RFGetStatusDelegate;
		TORRADORReaderLowLevel.DataDelegate m_RFGetValidationCodeDelegate;
		TORRADORReaderLowLevel.EventDelegate m_RFOpenDelegate;
		TORRADORReaderLowLevel.PasswordDelegate m_RFPasswordDelegate;
		TORRADORReaderSettings m_Settings;
		TORRADORReaderLowLevel.WarningDelegate m_WarningDelegate;
		ChipEncodingStandard _ContactlessChipEncStandard;

		/// <summary>
		/// Shared by all instances; OnOpen adds one after each successful open.
		/// </summary>
		private static int m_openDevices = 0;

		#endregion field declaration

		#region constructor declaration

		/// <summary>
		/// Runs once, before the first use of the type. A failure throws from the type initializer,
		/// so every later use of the class fails with a TypeInitializationException.
		/// </summary>
		static TORRADORReader()
		{
			// this is necessary to disable other TWAIN scanners, and prevent unnecessary device opens.
			TORRADORReaderErrorCode error = TORRADORReaderImport.EnableTwainScanners(false);
			if (error != TORRADORReaderErrorCode.NONE)
			{
				throw new CaldaVelException("TORRADORReader:  EnableTwainScanners, error = {0}", error);
			}
		} // TORRADORReader


		/// <summary>
		/// Each AssignableWorkerThread hosts a DelegateWorker, and the device thread also hosts the
		/// polling worker, which raises PollingWorker_Poll every 5000 ms. The threads are only
		/// created here; OnOpen starts them. The warning and error handlers are registered with the
		/// native library for every new instance, with no context pointer.
		/// </summary>
		public TORRADORReader()
		{
			// multithreading initialization
			m_DeviceThread = new AssignableWorkerThread();
			m_DeviceThread.Name = "3M Device Thread";
			m_DeviceWorker = new DelegateWorker();
			m_DeviceWorker.Name = "3M Device Worker";
			m_DeviceThread.Add(m_DeviceWorker);
			m_DeviceTasks = new List<IDelegateTask>();
			m_PollingWorker = new PollingWorker();
			m_PollingWorker.Name = "3M Device Polling Worker";
			m_PollingWorker.Poll += new EventHandler(PollingWorker_Poll);
			m_PollingWorker.PollingInterval = (int)TimeSpan.FromSeconds(5).TotalMilliseconds;
			m_DeviceThread.Add(m_PollingWorker);

			m_ImageProcessingThread = new AssignableWorkerThread();
			m_ImageProcessingThread.Name = "3M Image Processing Thread";
			m_ImageProcessingWorker = new DelegateWorker();
			m_ImageProcessingWorker.Name = "3M Image Processing Worker";
			m_ImageProcessingThread.Add(m_ImageProcessingWorker);
			m_ImageProcessingTasks = new List<IDelegateTask>();

			m_BarcodeDecoderThread = new AssignableWorkerThread();
			m_BarcodeDecoderThread.Name = "3M Barcode Decoder Thread";
			m_BarcodeDecoderWorker = new DelegateWorker();
			m_BarcodeDecoderWorker.Name = "3M Barcode Decoder Worker";
			m_BarcodeDecoderThread.Add(m_BarcodeDecoderWorker);
			m_BarcodeDecoderTasks = new List<IDelegateTask>();

			m_ContactlessChipThread = new AssignableWorkerThread();
			m_ContactlessChipThread.Name = "3M Contactless Chip Thread";
			m_ContactlessChipWorker = new DelegateWorker();
			m_ContactlessChipWorker.Name = "3M Contactless Chip Worker";
			m_ContactlessChipThread.Add(m_ContactlessChipWorker);
			m_ContactlessChipTasks = new List<IDelegateTask>();

			m_CaptureCompleteThread = new AssignableWorkerThread();
			m_CaptureCompleteThread.Name = "3M Capture Complete Thread";
			m_CaptureCompleteWorker = new DelegateWorker();
			m_CaptureCompleteWorker.Name = "3M Capture Complete Worker";
			m_CaptureCompleteThread.Add(m_CaptureCompleteWorker);

			m_HandleLEDsThread = new AssignableWorkerThread();
			m_HandleLEDsWorker = new DelegateWorker();
			m_HandleLEDsWorker.Name = "3M Handle LEDS Worker";
			m_HandleLEDsThread.Add(m_HandleLEDsWorker);

			// delegate storage
			m_CameraDetectDocumentDelegate = new TORRADORReaderLowLevel.EventDelegate(OnCameraDetectDocument);
			m_CameraTakeSnapshotDelegate = new TORRADORReaderLowLevel.DataDelegate(OnCameraTakeSnapshot);
			m_ErrorDelegate = new TORRADORReaderLowLevel.ErrorDelegate(OnDeviceError);
			m_ImagePluginDecodeBarcodeDelegate = new TORRADORReaderLowLevel.DataDelegate(OnImagePluginBarcodeDecode);
			m_ImagePostProcessImageDelegate = new TORRADORReaderLowLevel.DataDelegate(OnImagePostProcessImage);
			m_ImageReadCodelineDelegate = new TORRADORReaderLowLevel.DataDelegate(OnImageReadCodeline);
			m_RFGetAirBaudRateDelegate = new TORRADORReaderLowLevel.DataDelegate(OnRFGetAirBaudRate);
			m_RFGetChipIdDelegate = new TORRADORReaderLowLevel.DataDelegate(OnRFGetChipId);
			m_RFGetFileDelegate = new TORRADORReaderLowLevel.DataDelegate(OnRFGetFile);
			m_RFGetReaderInfoDelegate = new TORRADORReaderLowLevel.DataDelegate(OnRFGetReaderInfo);
			m_RFGetStatusDelegate = new TORRADORReaderLowLevel.DataDelegate(OnRFGetStatus);
			m_RFGetValidationCodeDelegate = new TORRADORReaderLowLevel.DataDelegate(OnRFGetValidationCode);
			m_RFOpenDelegate = new TORRADORReaderLowLevel.EventDelegate(OnRFOpen);
			m_RFPasswordDelegate = new TORRADORReaderLowLevel.PasswordDelegate(OnRFPassword);
			m_WarningDelegate = new TORRADORReaderLowLevel.WarningDelegate(OnDeviceWarning);
			m_DataAccessKeyEvent = new ManualResetEvent(false);
			m_RearImageCaptures = new List<TORRADORRearImageCapture>();
			m_BarcodeDecoders = new List<BarcodeDecoder>();

			// error and warning handler
			TORRADORReaderImport.SetWarningHandler(m_WarningDelegate, IntPtr.Zero);
			TORRADORReaderImport.SetErrorHandler(m_ErrorDelegate, IntPtr.Zero);


			// initialize device capabilities
			SensorType = SensorType.AreaScan;
			// Starts true; OnOpen replaces it with the configured value.
			MeasuredResolution = true;
		} // TORRADORReader

		#endregion constructor declaration

		#region public method declaration

		/// <summary>
		/// The base class is disposed first, then the event and the worker threads, with the device
		/// thread last. Each field is nulled so a second Dispose skips it.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			if (m_DataAccessKeyEvent != null)
			{
				m_DataAccessKeyEvent.Dispose();
				m_DataAccessKeyEvent = null;
			}
			if (m_CaptureCompleteThread != null)
			{
				m_CaptureCompleteThread.Dispose();
				m_CaptureCompleteThread = null;
			}
			if (m_HandleLEDsThread != null)
			{
				m_HandleLEDsThread.Dispose();
				m_HandleLEDsThread = null;
			}
			if (m_ContactlessChipThread != null)
			{
				m_ContactlessChipThread.Dispose();
				m_ContactlessChipThread = null;
			}
			if (m_BarcodeDecoderThread != null)
			{
				m_BarcodeDecoderThread.Dispose();
				m_BarcodeDecoderThread = null;
			}
			if (m_ImageProcessingThread != null)
			{
				m_ImageProcessingThread.Dispose();
				m_ImageProcessingThread = null;
			}
			if (m_DeviceThread != null)
			{
				m_DeviceThread.Dispose();
				m_DeviceThread = null;
			}
		} // Dispose


		/// <summary>
		/// Searches for the exposure whose calibration image has a first-channel mean near 150. The
		/// step starts at half the current exposure and halves only when the direction reverses.
		/// The search stops once the step is 1 or less, or after 32 captures. Example: exposure 200
		/// gives step 100; a mean of 180 moves it to 100, then a mean of 90 halves the step to 50
		/// and moves it to 150. Results stay in memory until SaveCalibrationSettings.
		/// </summary>
		public void CalculateExposureMean(DocumentLighting lighting)
		{
			Log.Debug("TORRADORReader:  Entering CalculateExposureMean({0})", lighting.Spectrum);
			Stopwatch stopwatch = Stopwatch.StartNew();
			try
			{
				TORRADORLight light = GetDeviceLight(lighting);
				float exposure;
				switch (light)
				{
					case TORRADORLight.LIGHT_IR: exposure = m_ReaderSettings.puCameraSettings.ir.exp; break;
					case TORRADORLight.LIGHT_WHITE: exposure = m_ReaderSettings.puCameraSettings.vis.exp; break;
					case TORRADORLight.LIGHT_UV: exposure = m_ReaderSettings.puCameraSettings.uv.exp; break;
					default: throw new CaldaVelException("TORRADORReader:  Unexpected calibration light [{0}]", light);
				}

				double target = 150.0;
				double[] dmean = null;
				double[] dstddev = null;
				int last = 0;

				int retries = 32;
				float step = exposure / 2f;
				while ((retries-- > 0) && (step > 1f))
				{
					FastBitmap calibImage = null;
					try
					{
						calibImage = CaptureCalibrationImage(lighting);
						if (!m_HardwareConfig.puCalibratedByAutoCal && (m_Settings.ReaderType != TORRADORReaderType.RTE8450HS))
						{
							// Images from readers that are not auto-calibrated are mirrored
							// vertically before measuring, except for the reader type excluded
							// here.
							new Mirror(CaldaVel.Common.Imaging.ImageOperations.Axis.Vertical).Execute(calibImage, ref calibImage);
						}

						Rectangle imageBounds = new Rectangle(0, 0, calibImage.Width, calibImage.Height);
						// For UV the image is split into four half-size planes and only the last
						// one is measured, so a 1000×800 capture is measured on a 500×400 plane.
						if (lighting.Spectrum == DocumentLighting.LightSpectrum.UV)
						{
							using (FastBitmap RedImage = new FastBitmap(calibImage.Width / 2, calibImage.Height / 2, calibImage.PixelFormat))
							using (FastBitmap GreenImage = new FastBitmap(calibImage.Width / 2, calibImage.Height / 2, calibImage.PixelFormat))
							using (FastBitmap BlueImage = new FastBitmap(calibImage.Width / 2, calibImage.Height / 2, calibImage.PixelFormat))
							using (FastBitmap single = new FastBitmap(calibImage.Width / 2, calibImage.Height / 2, calibImage.PixelFormat))
							{
								CaldaVel.Common.Imaging.ImageOperations.BayerSplit.ExecuteImpl(calibImage.Bits, Point.Empty, calibImage.Size, RedImage.Bits, Point.Empty, GreenImage.Bits, Point.Empty, BlueImage.Bits, Point.Empty, single.Bits, Point.Empty);

								Rectangle singleimageBounds = new Rectangle(0, 0, single.Width, single.Height);
								CaldaVel.Common.Imaging.ImageOp.MeanStdDev.Execute(single.Bits, singleimageBounds, singleimageBounds, ref dmean, ref dstddev);
							}
						}
						else
						{
							CaldaVel.Common.Imaging.ImageOp.MeanStdDev.Execute(calibImage.Bits, imageBounds, imageBounds, ref dmean, ref dstddev);
						}
						// last starts at 0, so the first move never halves the step.
						if (dmean[0] > target)
						{
							if (last == 1) step /= 2;
							last = -1;
						}
						else
						{
							if (last == -1) step /= 2;
							last = 1;
						}
						exposure += (step * last);
						if (lighting.Spectrum == DocumentLighting.LightSpectrum.IR)
						{
							m_ReaderSettings.puCameraSettings.ir.exp = exposure;
						}
						else if (lighting.Spectrum == DocumentLighting.LightSpectrum.Visible)
						{
							m_ReaderSettings.puCameraSettings.vis.exp = exposure;
						}
						else
						{
							m_ReaderSettings.puCameraSettings.uv.exp = exposure;
						}
					}
					finally
					{
						if (calibImage != null)
						{
							calibImage.Dispose();
						}
					}
				}

				// An existing entry for the light gets the new exposure; otherwise a new entry is
				// added.
				if (m_CalibrationSettings.Contains(light))
				{
					TORRADORCalibration calibration = m_CalibrationSettings[light];
					calibration.Exposure = exposure;
					m_CalibrationSettings[light] = calibration;
				}
				else
				{
					TORRADORCalibration calibration = new TORRADORCalibration();
					calibration.Light = light;
					calibration.Exposure = exposure;
					m_CalibrationSettings.Add(light, calibration);
				}
			}
			finally
			{
				stopwatch.Stop();
				Log.Debug("TORRADORReader:  Exiting CalculateExposureMean, elapsed = {0} ms", stopwatch.ElapsedMilliseconds);
			}
		} // CalculateExposureMean


		/// <summary>
		/// Uses the same step search, but steers the number of near-saturated pixels (values 0xf8
		/// to 0xff) toward a fraction of 0.00001 of the image. Only IR and white light are
		/// accepted; any other light throws before a capture.
		/// </summary>
		public void CalculateExposureTime(DocumentLighting lighting)
		{
			Log.Debug("TORRADORReader:  Entering CalculateExposureTime({0})", lighting.Spectrum);
			Stopwatch stopwatch = Stopwatch.StartNew();
			try
			{
				TORRADORLight light = GetDeviceLight(lighting);
				float exposure;
				switch (light)
				{
					case TORRADORLight.LIGHT_IR: exposure = m_ReaderSettings.puCameraSettings.ir.exp; break;
					case TORRADORLight.LIGHT_WHITE: exposure = m_ReaderSettings.puCameraSettings.vis.exp; break;
					default: throw new CaldaVelException("TORRADORReader:  Unexpected calibration light [{0}]", light);
				}

				double target = 0.00001;
				int[] region = null;
				int last = 0;

				int retries = 32;
				float step = exposure / 2f;
				while ((retries-- > 0) && (step > 1f))
				{
					FastBitmap calibImage = null;
					try
					{
						calibImage = CaptureCalibrationImage(lighting);
						if (!m_HardwareConfig.puCalibratedByAutoCal && (m_Settings.ReaderType != TORRADORReaderType.RTE8450HS))
						{
							new Mirror(CaldaVel.Common.Imaging.ImageOperations.Axis.Vertical).Execute(calibImage, ref calibImage);
						}

						Rectangle imageBounds = new Rectangle(0, 0, calibImage.Width, calibImage.Height);
						CountInRange.Execute(calibImage.Bits, imageBounds, imageBounds, 0xf8, 0xff, ref region);

						// For a 2000×1500 image the threshold is 30 pixels: more than 30 pixels in
						// range lowers the exposure, and 30 or fewer raises it.
						int threshold = (int)(calibImage.Width * calibImage.Height * target);
						if (region[0] > threshold)
						{
							if (last == 1) step /= 2;
							last = -1;
						}
						else
						{
							if (last == -1) step /= 2;
							last = 1;
						}
						exposure += (step * last);
						// Any spectrum other than IR writes the visible exposure, matching the two
						// lights accepted above.
						if (lighting.Spectrum == DocumentLighting.LightSpectrum.IR)
						{
							m_ReaderSettings.puCameraSettings.ir.exp = exposure;
						}
						else
						{
							m_ReaderSettings.puCameraSettings.vis.exp = exposure;
						}
					}
					finally
					{
						if (calibImage != null)
						{
							calibImage.Dispose();
						}
					}
				}

				if (m_CalibrationSettings.Contains(light))
				{
					TORRADORCalibration calibration = m_CalibrationSettings[light];
					calibration.Exposure = exposure;
					m_CalibrationSettings[light] = calibration;
				}
				else
				{
					TORRADORCalibration calibration = new TORRADORCalibration();
					calibration.Light = light;
					calibration.Exposure = exposure;
					m_CalibrationSettings.Add(light, calibration);
				}
			}
			finally
			{
				stopwatch.Stop();
				Log.Debug("TORRADORReader:  Exiting CalculateExposureTime, elapsed = {0} ms", stopwatch.ElapsedMilliseconds);
			}
		} // CalculateExposureTime

		/// <summary>
		/// Picks the brightness block for the requested spectrum and applies the configured gamma
		/// and brightness factor for the light. It takes one snapshot and returns it at
		/// m_Settings.Resolution, or at the image's own DPI when that is 0. The handle to camParams
		/// is passed as the callback context with m_CameraTakeSnapshotDelegate. The finally block
		/// destroys the native image if one was set and frees the handle, even when the snapshot
		/// fails.
		/// </summary>
		public FastBitmap CaptureCalibrationImage(DocumentLighting lighting)
		{
			Log.Debug("TORRADORReader:  Entering CaptureCalibrationImage({0})", lighting.Spectrum);
			Stopwatch stopwatch = Stopwatch.StartNew();
			TORRADORReaderLowLevel.BrightnessSettings brightness;
			switch (lighting.Spectrum)
			{
				case DocumentLighting.LightSpectrum.IR:
					brightness = m_ReaderSettings.puCameraSettings.ir;
					break;
				case DocumentLighting.LightSpectrum.Visible:
					brightness = m_ReaderSettings.puCameraSettings.vis;
					break;
				case DocumentLighting.LightSpectrum.UV:
					brightness = m_ReaderSettings.puCameraSettings.uv;
					break;
				default:
					throw new CaldaVelException("Unexpected light spectrum [{0}]", lighting.Spectrum);
			}

			CameraTakeSnapshotParam camParams = new CameraTakeSnapshotParam();
			GCHandle camParamsPinned = GCHandle.Alloc(camParams);
			try
			{
				TORRADORLight deviceLight = GetDeviceLight(lighting);
				// A UV colour matrix of 0 falls back to the visible matrix.
				if ((deviceLight == TORRADORLight.LIGHT_UV) && (brightness.cmatrix == 0))
				{
					brightness.cmatrix = m_ReaderSettings.puCameraSettings.vis.cmatrix;
				}
				// With no adjustment for the light, brightness is used as stored; a gamma of 0 or
				// less leaves snapshot gamma off.
				TORRADORImageAdjustment ia = m_Settings.ImageAdjustments[deviceLight];
				if (ia != null)
				{
					if (ia.Gamma > 0)
					{
						brightness.gamma = (float)ia.Gamma;
						brightness.puUseGammaInSnapshot = true;
					}
					// The factor multiplies the existing scale; for example, a scale of 1.0 with
					// factor 1.2 gives 1.2.
					brightness.scaleBrightness *= (float)ia.BrightnessFactor;
				}

				TORRADORReaderErrorCode error = TORRADORReaderImport.CameraTakeSnapshot(true, deviceLight, brightness.puIlluminationBanks, ref brightness, ref m_ReaderSettings.puCameraSettings, m_CameraTakeSnapshotDelegate, GCHandle.ToIntPtr(camParamsPinned), 0, null);
				if (error != TORRADORReaderErrorCode.NONE)
				{
					throw new CaldaVelException("TORRADORReader:  CameraTakeSnapshot, error = {0}", error);
				}

				return GetBitmapFromGdipImage(camParams.Image, m_Settings.Resolution);
			}
			finally
			{
				if (camParams.Image != IntPtr.Zero)
				{
					TORRADORReaderImport.DestroyCachedObject(camParams.Image);
				}
				camParamsPinned.Free();
				stopwatch.Stop();
				Log.Debug("TORRADORReader:  Exiting CaptureCalibrationImage, elapsed = {0} ms", stopwatch.ElapsedMilliseconds);
			}
		} // CaptureCalibrationImage


		/// <summary>
		/// Returns null when OnOpen created no Calibration, as on auto-calibrated hardware.
		/// </summary>
		public string GetCalibrationFileName(DocumentLighting lighting)
		{
			if (m_Calibration == null) return null;
			return m_Calibration.GetCalibrationFileName(lighting, false);
		} // GetCalibrationFileName


		/// <summary>
		/// Writes m_CalibrationSettings, stamped with the assembly version as major.minor.build.
		/// Every .xml file already in the calibration folder is deleted first, so only this
		/// serial's file remains; the folder is created if missing.
		/// </summary>
		public void SaveCalibrationSettings()
		{
			Configuration config = new Configuration(string.Empty, "settings");
			config.RootNode.AddValue("@version", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(3));
			m_CalibrationSettings.SaveConfigData(config.RootNode);
			if (System.IO.Directory.Exists(m_CalibrationSettingsPath))
			{
				foreach (string filename in System.IO.Directory.GetFiles(m_CalibrationSettingsPath, "*.xml"))
				{
					System.IO.File.Delete(filename);
				}
			}
			else
			{
				System.IO.Directory.CreateDirectory(m_CalibrationSettingsPath);
			}
			string calibrationSettingsPathname = System.IO.Path.Combine(m_CalibrationSettingsPath, string.Format(CalibrationSettingsFileMask, DeviceSerialNumber));
			config.RootNode.Xml.OwnerDocument.Save(calibrationSettingsPathname);
		} // SaveCalibrationSettings


		/// <summary>
		/// Reflects the hardware flag as OnOpen left it, including where OnOpen cleared it for one
		/// reader type.
		/// </summary>
		public bool IsFactoryCalibrated
		{
			get { return m_HardwareConfig.puCalibratedByAutoCal; }
		} // IsFactoryCalibrated


		public bool HasUV
		{
			get { return m_HardwareConfig.puHasUV; }
		} // HasUV

		#endregion public method declaration

		#region DocumentReaderImpl overrides

		protected override bool GetAlertIndicator()
		{
			return m_AlertIndicator;
		} // GetAlertIndicator


		protected override bool GetAutoDocumentDetect()
		{
			// Takes the same lock as SetAutoDocumentDetect, so a read does not interleave with a
			// change of flag and state.
			lock (this)
			{
				return m_AutoDocumentDetect;
			}
		} // GetAutoDocumentDetect


		/// <summary>
		/// Auto-calibrated hardware never needs calibration; other hardware needs it until the
		/// settings file for this serial exists in the calibration folder.
		/// </summary>
		protected override bool GetCalibrationRequired()
		{
			if (m_HardwareConfig.puCalibratedByAutoCal) return false;
			string calibrationSettingsPathname = System.IO.Path.Combine(m_CalibrationSettingsPath, string.Format(CalibrationSettingsFileMask, DeviceSerialNumber));
			return !System.IO.File.Exists(calibrationSettingsPathname);
		} // GetCalibrationRequired


		/// <summary>
		/// Double-sided hardware always reports duplex on; single-sided hardware reports the value
		/// stored by SetDuplexEnabled.
		/// </summary>
		protected override bool GetDuplexEnabled()
		{
			return (m_HardwareConfig.puIsDoubleSidedImage || m_DuplexEnabled);
		} // GetDuplexEnabled


		protected override bool GetDuplexSupported()
		{
			return m_HardwareConfig.puIsDoubleSidedImage;
		} // GetDuplexSupported


		/// <summary>
		/// Image is always supported. Barcode and MRZ are added as configured, and chip reading
		/// also needs a chip reader found in OnOpen.
		/// </summary>
		protected override ReaderDataType GetSupportedDataTypes()
		{
			ReaderDataType result = ReaderDataType.Image;
			if (m_Settings.Barcode.IsEnabled) result |= ReaderDataType.Barcode;
			if (m_Settings.ReadMrz) result |= ReaderDataType.MRZ;
			if (ContactlessChipReadEnabled && m_CanReadContactlessChip) result |= ReaderDataType.ContactlessCard;
			return result;
		} // GetSupportedDataTypes


		/// <summary>
		/// When chip reading is enabled and possible, the chip worker is suspended on USB-powered
		/// hardware and the data access key event is reset. OpenContactlessChip is then queued, and
		/// its task is recorded under a lock on the task list. Device cropping, or either of the
		/// two reader types listed, also queues GetDocumentPresent on the device worker; its result
		/// is not used here.
		/// </summary>
		protected override void OnBeginCapture()
		{
			Log.Debug("TORRADORReader:  Entering OnBeginCapture");
			Stopwatch stopwatch = Stopwatch.StartNew();

			if (ContactlessChipReadEnabled && m_CanReadContactlessChip)
			{
				// RTA-1334:  The reader has to be powered on to read the contactless chip.
				// The CR5400 is always powered on.
				if (m_HardwareConfig.puIsUSBPowered)
				{
					m_ContactlessChipWorker.Suspend();
				}
				m_DataAccessKeyEvent.Reset();
				lock (m_ContactlessChipTasks)
				{
					m_ContactlessChipTasks.Add(m_ContactlessChipWorker.QueueTask(new Action(OpenContactlessChip)));
				}
			}
			if (m_Settings.Cropping.UseDevice || (m_Settings.ReaderType == TORRADORReaderType.CR5400) || (m_Settings.ReaderType == TORRADORReaderType.CR5400FX3))
			{
				m_DeviceWorker.QueueTask(new Func <bool>(GetDocumentPresent));
			}

			stopwatch.Stop();
			Log.Debug("TORRADORReader:  Exiting OnBeginCapture, elapsed = {0} ms", stopwatch.ElapsedMilliseconds);
		} // OnBeginCapture


		/// <summary>
		/// Moves the reader from Idle or either detect state to Active and signals that a document
		/// was found; an LED failure only logs a warning.
		/// </summary>
		protected override void OnBeginDocument()
		{
			Log.Debug("TORRADORReader:  Entering OnBeginDocument");
			Stopwatch stopwatch = Stopwatch.StartNew();

			SetReaderState(DocumentReaderState.Idle | DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect, DocumentReaderState.Active);

			TORRADORReaderErrorCode error;
			error = TORRADORReaderImport.SignalLedEvent(ref m_ReaderSettings.puLedSettings, TORRADORReaderSignal.SIGNAL_DOCFOUND);
			if (error != TORRADORReaderErrorCode.NONE)
			{
				Log.Warning("TORRADORReader:  SignalLedEvent, error = {0}", error);
			}

			stopwatch.Stop();
			Log.Debug("TORRADORReader:  Exiting OnBeginDocument, elapsed = {0} ms", stopwatch.ElapsedMilliseconds);
		} // OnBeginDocument

		#endregion DocumentReaderImpl overrides

	} // TORRADORReader
} // CaldaVel.MiteTia.Devices2
