/*
 * Opens and configures one document reader through the native reader library, and handles its
 * state changes, suspend and resume, LED signals and duplex setting. OnOpen runs a fixed sequence:
 * it loads settings, initialises the camera, image processing and signals, and reads the hardware.
 * It then loads configuration, rescales if needed, sets up RF and the chip reader, applies stored
 * calibration, and loads barcode plugins and software cropping. Last, it starts the worker threads
 * and marks the device Available; any failure calls OnClose and rethrows. The state overrides
 * share m_ReaderSettings, m_HardwareConfig and the lock on this with the rest of the class, and
 * queue work on the device and LED workers.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using CaldaVel.Common.Devices2;
using CaldaVel.Common;
using CaldaVel.MiteTia.Common;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using CaldaVel.Common.Imaging;
using static CaldaVel.Common.Imaging.GDIPlusImport;
using CaldaVel.Common.Threading;
using CaldaVel.MiteTia.Devices;
using CaldaVel.MiteTia.Devices2.TORRADORReaderLowLevel;
using Font = System.Drawing.Font;
using Timer = System.Threading.Timer;

namespace CaldaVel.MiteTia.Devices2
{
	#region TORRADOR Reader

	internal sealed partial class TORRADORReader : DocumentReaderImpl
	{
		/// <summary>
		/// deviceName must split on '/' into exactly three parts. The second becomes the model and
		/// the third the serial number, which also names the log file and the calibration settings
		/// file. For example "x/M/123" gives model "M" and serial "123", while "x/M" or "x/M/1/2"
		/// throws before any native call.
		/// </summary>
		protected override void OnOpen(string deviceName, XmlElement deviceSettings)
		{
			Log.Debug("TORRADORReader:  Entering OnOpen({0})", deviceName);

			var				 sw								= Stopwatch.StartNew();
			try
			{
				var	 parts	= deviceName.Split('/');

				if (parts.Length != 3)
					throw new CaldaVelException("TORRADORReader:  Device name [{0}] not in expected format", deviceName);
							
				// readerDir is passed to the camera, image processing and signal initialisers
				// below, and the root of its drive later locates the calibration folder.
				var	 readerDir	 = TORRADORReaderLowLevel.TORRADORReaderImport.GetReaderDir();
				var	 configDir	 = TORRADORReaderLowLevel.TORRADORReaderImport.GetConfigDir();
				var	 lsRetCode	 = TORRADORReaderLowLevel.TORRADORReaderImport.LoadSettings(ref m_ReaderSettings);
				// The LED document-status timeout is forced after LoadSettings fills
				// m_ReaderSettings, so it overrides the stored value; it is assigned even before
				// the return code is checked.
				m_ReaderSettings.puLedSettings.puDocumentStatusLedTimeout = 10;
				if (lsRetCode != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
					throw new CaldaVelException("TORRADORReader:  LoadSettings, error = {0}", lsRetCode);

				// This test reads the raw device name because the reader type is not known until
				// the hardware configuration is read further down. Setting it here puts the IR
				// sequential-imaging flag into the camera settings handed to CameraInitialise.
				if (deviceName.Contains("CR5400") )
				{
					m_ReaderSettings.puCameraSettings.ir.puUseSequentialImaging = true;
					Log.Debug("TORRADORReader: set UseSequentialImaging for IR image");
				}

				// The three initialisers run in this order on the settings loaded above, and any
				// non-success code aborts the open through the outer catch.
				var	 isRetCode	 = TORRADORReaderLowLevel.TORRADORReaderImport.CameraInitialise(ref m_ReaderSettings.puCameraSettings, readerDir, false);
				if (isRetCode != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
					throw new CaldaVelException("TORRADORReader:  CameraInitialise, error = {0}", isRetCode);

				var	 ipRetCode	 = TORRADORReaderLowLevel.TORRADORReaderImport.ImageProcessingInitialise(ref m_ReaderSettings.puCameraSettings, readerDir, ref m_ReaderSettings.puDirtDetectSettings, ref m_ReaderSettings.puImageSettings);
				if (ipRetCode != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
					throw new CaldaVelException("TORRADORReader:  ImageProcessingInitialise, error = {0}", ipRetCode);

				var	 siRetCode	 = TORRADORReaderLowLevel.TORRADORReaderImport.SignalInitialise(readerDir, readerDir);
				if (siRetCode != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
					throw new CaldaVelException("TORRADORReader:  SignalInitialise, error = {0}", siRetCode);

				// The hardware configuration is read only after the camera is initialised.
				// Together with the serial it decides readerType, which is passed to the settings
				// object and drives several branches below.
				m_HardwareConfig										= TORRADORReaderLowLevel.TORRADORReaderImport.GetHardwareConfig(false);
				// Determine reader type from the properties returned
				var readerType = GetReaderType(m_HardwareConfig, parts[2]);

				m_Settings												= new TORRADORReaderSettings(readerType);
				var	 settings											= new ConfigurationNode(deviceSettings);
				
				// An @href attribute on the device settings element sends configuration to a
				// separate file; without it the settings are read from the element itself. A
				// failure loading the file is wrapped with its cause, so the outer catch still
				// closes the device.
				var	 href												= settings.GetString("@href", string.Empty);
				if (string.IsNullOrEmpty(href))
				{
					m_Settings.LoadConfigData(settings);
				}
				else
				{
					try
					{
						Log.Debug("TORRADORReader:  Loading reader configuration, filename = {0}, readerType = {1}", AbsolutePath.GetAbsolutePath(href), readerType);
						var	 config										= Configuration.LoadFile(href);
						m_Settings.LoadConfigData(config.RootNode);
					}
					catch (Exception exc)
					{
						throw new CaldaVelException(exc, "TORRADORReader:  Error loading reader configuration file");
					}	// try...catch
				}	// if...else

				MeasuredResolution										= m_Settings.MeasuredResolution;

				ReaderAuthSensitivity									= m_Settings.ReaderAuthSensitivity;

				// Device-side high-resolution cropping follows the camera's locate setting, except
				// for the reader type tested below, where it is forced off.
				m_UseHiResDeviceCropping								= m_ReaderSettings.puDocDetectSettings.useFirstImageCapturedForLocate;
				// since AT10K doesn't support UseHiResDeviceCropping, i'm setting it to FALSE for it
				if (readerType == TORRADORReaderType.AT10K)
				{
					Log.Debug("TORRADORReader : Altough the AT10K device reports supporting UseHiResDeviceCropping, "
						+ "it fails to crop with the HR methods and it is not HR device, setting the flag to false!");
					m_UseHiResDeviceCropping = false;
				}

				// The effective resolution is xDPI divided by scaleFactor as a percentage, and a
				// scale toward the configured 500, 400 or 300 DPI is applied only if it shrinks
				// the image. Example: xDPI 600 with scaleFactor 100 gives 600; HighResolution
				// gives 500/600 = 0.833, so scaleFactor becomes 83 and the camera is updated. With
				// 300 DPI and LowResolution the scale is 1 and nothing changes; an unlisted level
				// also leaves scale at 1.
				if (m_HardwareConfig.puSupportsImageScaling)
				{
					var	 resolution	 = (int)Math.Round((double)m_ReaderSettings.puCameraSettings.xDPI / ((double)m_ReaderSettings.puCameraSettings.scaleFactor / 100), 0);
					var	 scale		 = 1.0;
					switch (m_Settings.ImageScaleLevel)
					{
						case TORRADORImageScaleLevel.HighResolution:
						{
							scale									= 500.0 / resolution;
							break;
						}	// case ...

						case TORRADORImageScaleLevel.LowResolution:
						{
							scale									= 300.0 / resolution;
							break;
						}	// case ...

						case TORRADORImageScaleLevel.MediumResolution:
						{
							scale									= 400.0 / resolution;
							break;
						}	// case ...
					}	// switch
					
					if (scale < 1)
					{
						m_ReaderSettings.puCameraSettings.scaleFactor	= (int)Math.Round(scale * 100, 0);
						var	 csRetCode								= TORRADORReaderLowLevel.TORRADORReaderImport.CameraUpdateSettings(ref m_ReaderSettings);
						if (csRetCode != TORRADORReaderErrorCode.NO_ERROR_OCCURRED) 
							throw new CaldaVelException("TORRADORReader:  CameraUpdateSettings, error = {0}", csRetCode);

						// The hardware configuration is read again after the update, so the
						// logging and checks below see the values after rescaling.
						m_HardwareConfig								= TORRADORReaderLowLevel.TORRADORReaderImport.GetHardwareConfig(false);
					}	// if 
				}	// if 

				// Debarrel is pushed to the camera only when the configuration named it; otherwise
				// the value from LoadSettings stands.
				if (m_Settings.needsDebarrelExist)
				{
					m_ReaderSettings.puCameraSettings.puNeedsDebarrel	= m_Settings.needsDebarrel;
					var	 csRetCode									= TORRADORReaderLowLevel.TORRADORReaderImport.CameraUpdateSettings(ref m_ReaderSettings);
					if (csRetCode != TORRADORReaderErrorCode.NO_ERROR_OCCURRED) 
						throw new CaldaVelException("TORRADORReader:  CameraUpdateSettings, error = {0}", csRetCode);
				}	//if

				// Logged after every camera update, so the values shown are the ones the camera
				// will use.
				Log.Debug("  Hardware configuration:");
				Log.Debug("    puCalibratedByAutoCal = {0}",			m_HardwareConfig.puCalibratedByAutoCal);
				Log.Debug("    puCamHeight = {0}",						m_HardwareConfig.puCamHeight);
				Log.Debug("    puCamWidth = {0}",						m_HardwareConfig.puCamWidth);
				Log.Debug("    puCamXDPI = {0}",						m_HardwareConfig.puCamXDPI);
				Log.Debug("    puCamYDPI = {0}",						m_HardwareConfig.puCamYDPI);
				Log.Debug("    puColourMatrix = {0}",					m_HardwareConfig.puColourMatrix);
				Log.Debug("    puDebarrelAlgorithm = {0}",				m_HardwareConfig.puDebarrelAlgorithm);
				Log.Debug("    puDebarrelConstant = {0:F6}",			m_HardwareConfig.puDebarrelConstant);
				Log.Debug("    puDebarrelZoomHorizontal = {0}",		m_HardwareConfig.puDebarrelZoomHorizontal);
				Log.Debug("    puDebarrelZoomVertical = {0}",			m_HardwareConfig.puDebarrelZoomVertical);
				Log.Debug("    puHasCoax = {0}",						m_HardwareConfig.puHasCoax);
				Log.Debug("    puHasRF = {0}",							m_HardwareConfig.puHasRF);
				Log.Debug("    puHasUV = {0}",							m_HardwareConfig.puHasUV);
				Log.Debug("    puIsDoubleSidedImage = {0}",			m_HardwareConfig.puIsDoubleSidedImage);
				Log.Debug("    puIsUSBPowered = {0}",					m_HardwareConfig.puIsUSBPowered);
				Log.Debug("    puLCBPartNum = {0}",						m_HardwareConfig.puLCBPartNum);
				Log.Debug("    puSupportsAntiGlare = {0}",				m_HardwareConfig.puSupportsAntiGlare);
				Log.Debug("    puSupportsImageScaling = {0}",			m_HardwareConfig.puSupportsImageScaling);
				Log.Debug("    puTrueColourMatrix = {0}",				m_HardwareConfig.puTrueColourMatrix);
				Log.Debug("  Camera settings:");
				Log.Debug("    puNeedsDebarrel = {0}",					m_ReaderSettings.puCameraSettings.puNeedsDebarrel);
				Log.Debug("    puUseTrueColour = {0}",					m_ReaderSettings.puCameraSettings.puUseTrueColour);
				Log.Debug("    scaleFactor = {0}",						m_ReaderSettings.puCameraSettings.scaleFactor);
				Log.Debug("    xDPI = {0}",								m_ReaderSettings.puCameraSettings.xDPI);
				Log.Debug("    yDPI = {0}",								m_ReaderSettings.puCameraSettings.yDPI);
				Log.Debug("    zeroBlack = {0}",						m_ReaderSettings.puCameraSettings.zeroBlack);
				Log.Debug("    UseHiResDeviceCropping = {0}",			m_UseHiResDeviceCropping);
				Log.Debug("    MeasuredResolution = {0}",				MeasuredResolution);

				// RTE8450HS reader device doesn't have CCD sensors in good enough shape to do calibration.
				// Default factors will be used.
				if (readerType == TORRADORReaderType.RTE8450HS)
				{
					// The flag is cleared after logging, so the log still shows what the hardware
					// reported. Clearing it routes this reader through the stored-calibration
					// branch below and makes GetCalibrationRequired depend on the settings file.
					m_HardwareConfig.puCalibratedByAutoCal = false;
				}

				// The native document count is added to the detection message only for the two
				// reader types tested.
				var additional = string.Empty;
				if (readerType == TORRADORReaderType.CR5400 ||
					readerType == TORRADORReaderType.CR5400FX3)
				{
					additional = string.Format(", document count = {0}", TORRADORReaderLowLevel.TORRADORReaderImport.GetDocumentCount());
				}

				// A configured Resolution of 0 reports the camera's own xDPI and yDPI instead.
				Log.Info("TORRADORReader:  Detected [{0}] reader, resolution = [horizontal:{1}, vertical:{2}]{3}", readerType,
					m_Settings.Resolution == 0 ? m_ReaderSettings.puCameraSettings.xDPI : m_Settings.Resolution,
					m_Settings.Resolution == 0 ? m_ReaderSettings.puCameraSettings.yDPI : m_Settings.Resolution,
					additional);

				// Native logging writes under the common application data folder, which is created
				// first. The file name joins the serial with the local open time as
				// yyyy-MM-ddTHH-mm-ss, so the time uses hyphens and the name holds no colons.
				if (m_Settings.EnableLogging)
				{
					var	 logsDir										= AbsolutePath.GetAbsolutePath("[CommonApplicationData]\\3M\\Logs");
					if (!Directory.Exists(logsDir))
						Directory.CreateDirectory(logsDir);

					var	 logFileName									= string.Format("{0}_{1:yyyy-MM-ddTHH-mm-ss}.log", parts[2], DateTime.Now);
					var	 ilRetCode										= TORRADORReaderLowLevel.TORRADORReaderImport.InitialiseLogging(true, 5, -1, Path.Combine(logsDir, logFileName));
					if (ilRetCode != TORRADORReaderErrorCode.NO_ERROR_OCCURRED) 
						throw new CaldaVelException("TORRADORReader:  InitialiseLogging, error = {0}", ilRetCode);
				}
				// UV is enabled only when the hardware reports it, and a failure aborts the open.
				if (m_HardwareConfig.puHasUV)
				{
					var	 euRetCode										= TORRADORReaderLowLevel.TORRADORReaderImport.EnableUV(false, true, null);
					if (euRetCode != TORRADORReaderErrorCode.NO_ERROR_OCCURRED) 
						throw new CaldaVelException("TORRADORReader:  EnableUV, error = {0}", euRetCode);
				}

				// RF setup runs when the hardware reports RF or when the reader type is one of the
				// four listed, even if the hardware flag is false.
				if (m_HardwareConfig.puHasRF ||
					readerType == TORRADORReaderType.ID450Rev1 ||
					readerType == TORRADORReaderType.ID450Rev2 ||
					readerType == TORRADORReaderType.RTE8450 ||
					readerType == TORRADORReaderType.RTE8450HS)
				{
					var	 lrRetCode										= TORRADORReaderLowLevel.TORRADORReaderImport.LoadRFSettings(ref m_ReaderSettings.puRFIDSettings);
					if (lrRetCode != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
						throw new CaldaVelException("TORRADORReader:  LoadRFSettings failed , error = {0}", lrRetCode);

					// On USB-powered hardware, or when ToggleRFBetweenReads is set, RF power is
					// switched off before initialisation.
					if (m_HardwareConfig.puIsUSBPowered || m_Settings.ToggleRFBetweenReads)
					{
						TORRADORReaderErrorCode rfpoRetCode = TORRADORReaderLowLevel.TORRADORReaderImport.RFPowerOff(true, null, IntPtr.Zero, null);
						Log.Debug("TORRADORReader: OnOpen, RF is powered off, USB powered {0}, ToggleRFBetweenReads flag {1}",
							m_HardwareConfig.puIsUSBPowered, m_Settings.ToggleRFBetweenReads);
					}
					// A missing or unsupported RF device is tolerated so the reader still opens
					// for imaging; every other RFInitialise error aborts the open.
					var	 rfiRetCode										= TORRADORReaderLowLevel.TORRADORReaderImport.RFInitialise(ref m_ReaderSettings.puRFIDSettings, null, null, false, false, IntPtr.Zero);
					switch (rfiRetCode)
					{
						case TORRADORReaderErrorCode.ERROR_FEATURE_NOT_SUPPORTED:
						case TORRADORReaderErrorCode.ERROR_RF_DEVICE_NOT_FOUND:
						case TORRADORReaderErrorCode.NO_ERROR_OCCURRED:
						{
							break;
						}	// case ...

						default:
						{
							throw new CaldaVelException("TORRADORReader:  RFInitialise, error = {0}", rfiRetCode);
						}	// default
					}	// switch

					// The password callback is registered only after a full RF initialisation;
					// after a tolerated failure no callback is installed.
					if (rfiRetCode == TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
					{
						var	 rspRetCode										= TORRADORReaderLowLevel.TORRADORReaderImport.RFSetPasswordCallback(m_RFPasswordDelegate);
						if (rspRetCode != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
							throw new CaldaVelException("TORRADORReader:  RFSetPasswordCallback, error = {0}", rspRetCode);
					}	// if

					// Enumeration runs whatever RFInitialise returned. Each entry is split on '/'
					// and its second part is parsed as the index, so "Name/2" selects index 2. The
					// Kiosk reader type prefers the first entry with the prefix tested below, and
					// otherwise the first entry is used. m_CanReadContactlessChip is set only
					// here, and it gates the chip thread start, the chip data type and chip
					// reading in OnBeginCapture.
					var	 readerList										= EnumerateContactlessChipReaders();
					if (readerList.Length != 0)
					{
						string	 prefer										= null;
						if (readerType == TORRADORReaderType.Kiosk)
						{
							prefer											= readerList.FirstOrDefault(it => it.StartsWith("SCM", StringComparison.InvariantCultureIgnoreCase));	// SCM kiosk reader SCL011
						}	// if

						if (prefer == null)
						{
							prefer											= readerList.First();
						}	// if

						var	 detail											= prefer.Split('/');
						m_ContactlessChipReaderIndex							= Convert.ToInt32(detail[1]);
						m_CanReadContactlessChip								= true;
						Log.Debug("TORRADORReader:  Detected [{0}] contactless chip reader, index = {1}", detail[0], m_ContactlessChipReaderIndex);
					}
					else
					{
						Log.Debug("TORRADORReader:  No contactless chip readers detected");
					}	// if...else
				}	// if

				// If auto-calibration is not supported on this hardware, obtain the latest 
				// calibration values from storage, if they are stored on the machine.
				if (!m_HardwareConfig.puCalibratedByAutoCal)
				{
					// Calibration files live in an ATS folder at the root of the reader
					// directory's drive; for example, a readerDir on C: gives C:\ATS. The
					// Calibration object is created even when no settings file exists yet.
					m_CalibrationSettingsPath							= Path.Combine(Path.GetPathRoot(readerDir), "ATS");
					m_Calibration										= new Calibration(m_CalibrationSettingsPath, parts[2]);
					m_CalibrationSettings								= new TORRADORCalibrationSettings();
					var	 path											= Path.Combine(m_CalibrationSettingsPath, string.Format(CalibrationSettingsFileMask, parts[2]));
					// When this serial's settings file exists, each stored entry overwrites the
					// exposure of its light in the camera settings. An entry for any other light
					// throws and aborts the open.
					if (File.Exists(path))
					{
						var	 config											= Configuration.LoadFile(path);
						m_CalibrationSettings.LoadConfigData(config.RootNode);

						foreach (DictionaryEntry	 entry in m_CalibrationSettings)
						{
							TORRADORCalibration	 calibration							= (TORRADORCalibration)entry.Value;
							switch (calibration.Light)
							{
								case TORRADORLight.LIGHT_IR:
								{
									m_ReaderSettings.puCameraSettings.ir.exp	=(float)calibration.Exposure;
									break;
								}	// case ...

								case TORRADORLight.LIGHT_UV:
								{
									m_ReaderSettings.puCameraSettings.uv.exp	=(float)calibration.Exposure;
									break;
								}	// case ...

								case TORRADORLight.LIGHT_WHITE:
								{
									m_ReaderSettings.puCameraSettings.vis.exp	=(float)calibration.Exposure;
									break;
								}	// case ...

								default:
								{
									throw new CaldaVelException("TORRADORReader:  Unexpected calibration light [{0}]", calibration.Light);
								}	// default
							}	// switch
						}	// foreach
					}	// if 
				}	// if

				// Each enabled symbology loads its own decoder plugin, so up to five decoders are
				// added to m_BarcodeDecoders, in this order.
				if (m_Settings.Barcode.IsEnabled)
				{
					if (m_Settings.Barcode.Read1D)
						m_BarcodeDecoders.Add(LoadBarcodePlugin("RTDECODE_1DBarcodes.dll"));

					if (m_Settings.Barcode.ReadAztec)
						m_BarcodeDecoders.Add(LoadBarcodePlugin("RTDECODE_AztecCode.dll"));

					if (m_Settings.Barcode.ReadDataMatrix)
						m_BarcodeDecoders.Add(LoadBarcodePlugin("RTDECODE_DataMatrix.dll"));

					if (m_Settings.Barcode.ReadPDF417)
						m_BarcodeDecoders.Add(LoadBarcodePlugin("RTDECODE_PDF417.dll"));

					if (m_Settings.Barcode.ReadQRCode)
						m_BarcodeDecoders.Add(LoadBarcodePlugin("RTDECODE_QRCode.dll"));
				}	// if

				// Without device cropping, images are cropped in software. A second cropper is
				// made for the rear side on double-sided hardware, and a background image is
				// captured only if GetDocumentPresent reports no document at open.
				if (!m_Settings.Cropping.UseDevice)
				{
					m_CropRotateDeskew									= new CropRotateDeskew(m_Settings.Cropping.OtsuFactor, m_Settings.Cropping.Margin, m_Settings.Cropping.BackgroundThreshold);
					if (m_HardwareConfig.puIsDoubleSidedImage)
					{
						m_RearCropRotateDeskew							= new CropRotateDeskew(m_Settings.Cropping.OtsuFactor, m_Settings.Cropping.Margin, m_Settings.Cropping.BackgroundThreshold);
					}	// if

					if (!GetDocumentPresent())
					{
						CaptureBackgroundImage();
					}	// if
				}	// if

				// Set the device name
				SetDeviceName(deviceName);

				// Set the device model
				SetDeviceModel(parts[1]);

				// Set the device serial number
				SetDeviceSerialNumber(parts[2]);

				// Start the threads
				m_DeviceThread.Start();
				m_ImageProcessingThread.Start();
				m_BarcodeDecoderThread.Start();
				// The chip thread is started only when a chip reader was found in the RF block
				// above.
				if (m_CanReadContactlessChip)
				{
                    m_ContactlessChipThread.Start();
				}	// if
				m_CaptureCompleteThread.Start();
				m_HandleLEDsThread.Start();

				// Set the LED state
				var	 slRetCode										= TORRADORReaderLowLevel.TORRADORReaderImport.SignalLedEvent(ref m_ReaderSettings.puLedSettings, TORRADORReaderSignal.SIGNAL_POWER);
				// A failed power LED signal only logs a warning and does not stop the open.
				if (slRetCode != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
				{
					Log.Warning("TORRADORReader:  SignalLedEvent, error = {0}", slRetCode);
				}	// if

				// Set the status
				DeviceStatus											= DeviceStatus.Available;
				// The static count of open devices rises only once the open has fully succeeded,
				// and m_DeviceCounted records that this instance was counted.
				m_openDevices = m_openDevices + 1;
				m_DeviceCounted = true;
			}
			catch
			{
				// Any failure, including those from the native calls above, runs OnClose to
				// release what was already set up; the bare throw then rethrows the exception with
				// its stack trace intact.
				OnClose();
				throw;
			}
			finally
			{
				// Elapsed time is logged on success and failure alike.
				sw.Stop();
				Log.Debug("TORRADORReader:  Exiting OnOpen, elapsed = {0} ms", sw.ElapsedMilliseconds);
			}	// try...catch...finally
		}	// OnOpen

		/// <summary>
		/// Entering capture or chip read drops pending device-worker tasks and cancels the camera
		/// queue, plus the RFID queue and any RF operation when RF is initialised; cancel failures
		/// only log. Entering insert or remove detection queues DetectDocument on the device
		/// worker. Both branches then wait 100 ms, and any other new state does nothing.
		/// </summary>
		protected override void OnReaderStateChanged(DocumentReaderState oldState, DocumentReaderState newState)
		{
			Log.Debug("TORRADORReader:  Entering OnReaderStateChanged, oldState = {0}, newState = {1}", oldState, newState);
			switch (newState)
			{
				case DocumentReaderState.Capture:
				case DocumentReaderState.ContactlessChipRead:
				{
					m_DeviceWorker.Clear();
					var	 ccqRetCode										= TORRADORReaderLowLevel.TORRADORReaderImport.CameraCancelQueue();
					if (ccqRetCode != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
					{
						Log.Warning("TORRADORReader:  CameraCancelQueue, error = {0}", ccqRetCode);
					}	// if
					
					Log.Debug("TORRADORReader:  OnReaderStateChanged, Is RF initialized");
					if (TORRADORReaderLowLevel.TORRADORReaderImport.IsRFInitialised())
					{
						var	 rfcqRetCode									= TORRADORReaderLowLevel.TORRADORReaderImport.RFIDCancelQueue();
						if (rfcqRetCode != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
						{
							Log.Warning("TORRADORReader:  RFIDCancelQueue, error = {0}", rfcqRetCode);
						}	// if

						var	 rfaRetCode										= TORRADORReaderLowLevel.TORRADORReaderImport.LL_RFAbort();
						if (rfaRetCode != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
						{
							Log.Warning("TORRADORReader: LL_RFAbort, error = {0}", rfaRetCode);
						}	// if
					}	// if
					Thread.Sleep(100);	// Required for the reader to stabilize
					break;
				}	// case...

				case DocumentReaderState.InsertDetect:
				case DocumentReaderState.RemoveDetect:
				{
					m_DeviceWorker.QueueTask(new Action(DetectDocument));
					Thread.Sleep(100);	// Required for the reader to stabilize
					break;
				}	// case ...
			}	// switch	
			Log.Debug("TORRADORReader:  Exiting OnReaderStateChanged");
		}	// OnReaderStateChanged

		/// <summary>
		/// Under the lock shared with SetAutoDocumentDetect, an idle reader with auto-detect on
		/// moves to RemoveDetect if a document is present or to InsertDetect otherwise, and
		/// EjectDocument is called. Polling resumes after the lock is released, the reverse of
		/// OnSuspend.
		/// </summary>
		protected override void OnResume()
		{
			Log.Debug("TORRADORReader:  Entering OnResume");
			lock (this)
			{
				if (AutoDocumentDetect && IsReaderState(DocumentReaderState.Idle))
				{
					SetReaderState(DocumentReaderState.Idle, GetDocumentPresent() ? DocumentReaderState.RemoveDetect : DocumentReaderState.InsertDetect);
					TORRADORReaderLowLevel.TORRADORReaderImport.EjectDocument();
				}	// if
			}	// lock
			m_PollingWorker.Resume();
			Log.Debug("TORRADORReader:  Exiting OnResume");
		}	// OnResume

		/// <summary>
		/// The key is stored before the manual-reset event is set, so any thread released by the
		/// event sees it. A null or empty key still sets the event, and the log records only
		/// whether a key was given, never its value. OnBeginCapture resets the event before each
		/// chip open.
		/// </summary>
		protected override void OnSetDataAccessKey(string key)
		{
			Log.Debug("TORRADORReader:  Entering OnSetDataAccessKey, available = {0}", !string.IsNullOrEmpty(key));

			m_DataAccessKey = key;
			m_DataAccessKeyEvent.Set();

			Log.Debug("TORRADORReader:  Exiting OnSetDataAccessKey");
		}	// OnSetDataAccessKey

		/// <summary>
		/// Polling is suspended first; then, under the lock, a reader in either detect state
		/// returns to Idle while other states are left alone.
		/// </summary>
		protected override void OnSuspend()
		{
			Log.Debug("TORRADORReader:  Entering OnSuspend");
			m_PollingWorker.Suspend();
			lock (this)
			{
				if (IsReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect))
				{
					SetReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect, DocumentReaderState.Idle);
				}	// if
			}	// lock
			Log.Debug("TORRADORReader:  Exiting OnSuspend");
		}	// OnSuspend

		/// <summary>
		/// true sends the wait signal and false the ready signal, and a signal failure only warns.
		/// The flag is stored for GetAlertIndicator. For the device model matched below, HandleLEDs
		/// is also queued on the LED worker and its task is kept in m_HandleLEDsTask.
		/// </summary>
		protected override void SetAlertIndicator(bool value)
		{
			Log.Debug("TORRADORReader:  Entering SetAlertIndicator({0})", value);
			var	 slRetCode										= TORRADORReaderLowLevel.TORRADORReaderImport.SignalLedEvent(ref m_ReaderSettings.puLedSettings, value ? TORRADORReaderSignal.SIGNAL_WAIT : TORRADORReaderSignal.SIGNAL_READY);
			if (slRetCode != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
			{
				Log.Warning("TORRADORReader:  SignalLedEvent, error = {0}", slRetCode);
			}	// if
		
			m_AlertIndicator										= value;

			if (DeviceModel.Contains("AT10K"))
			{
				m_HandleLEDsTask									= m_HandleLEDsWorker.QueueTask(new Action(HandleLEDs));
			}	// if

			Log.Debug("TORRADORReader:  Exiting SetAlertIndicator");
		}	// SetAlertIndicator

		/// <summary>
		/// Turning detection on moves an idle reader into RemoveDetect or InsertDetect, depending
		/// on whether a document is present; turning it off returns a detecting reader to Idle. The
		/// state change and the flag both happen under the lock GetAutoDocumentDetect takes.
		/// </summary>
		protected override void SetAutoDocumentDetect(bool autoDocumentDetect)
		{
			Log.Debug("TORRADORReader:  Entering SetAutoDocumentDetect({0})", autoDocumentDetect);

			lock (this)
			{
				if (autoDocumentDetect)
				{
					if (IsReaderState(DocumentReaderState.Idle))
					{
						SetReaderState(DocumentReaderState.Idle, GetDocumentPresent() ? DocumentReaderState.RemoveDetect : DocumentReaderState.InsertDetect);
					}	// if
				}
				else
				{
					if (IsReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect))
					{
						SetReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect, DocumentReaderState.Idle);
					}	// if
				}	// if...else

				m_AutoDocumentDetect									= autoDocumentDetect;
			}	// lock

			Log.Debug("TORRADORReader:  Exiting SetAutoDocumentDetect");
		}	// SetAutoDocumentDetect

		/// <summary>
		/// The request is stored only on single-sided hardware; double-sided hardware ignores it
		/// because GetDuplexEnabled always reports true there.
		/// </summary>
		protected override void SetDuplexEnabled(bool duplexEnabled)
		{
			Log.Debug("TORRADORReader:  Entering SetDuplexEnabled({0})", duplexEnabled);
			if (!m_HardwareConfig.puIsDoubleSidedImage)
			{
				m_DuplexEnabled											= duplexEnabled;
			}
			Log.Debug("TORRADORReader:  Exiting SetDuplexEnabled");
		}	// SetDuplexEnabled

		/// <summary>
		/// image points to a native structure whose nativeImage field is a GDI+ image handle.
		/// Width, height and pixel format are queried, the whole image is locked read-only in its
		/// own format, and a FastBitmap is built from the locked width, height, format, stride and
		/// Scan0. A resolution of 0 takes the DPI stored in the image, and any other value sets
		/// both axes to it. Each failing GDI+ status throws with the call's name.
		/// </summary>
		private static FastBitmap	 GetBitmapFromGdipImage(IntPtr image, int resolution)
		{
			var	 cppBitmap										= (CppBitmap)Marshal.PtrToStructure(image, typeof(CppBitmap));
			
			int	 width;
			var	 retWidth										= GDIPlusImport.GdipGetImageWidth(cppBitmap.nativeImage, out width );
			if (retWidth != Status.Status_Ok)
			{
				throw new CaldaVelException("TORRADORReader:  GdipGetImageWidth, error = {0}", retWidth);
			}	// if
			
			int	 height;
			var	 retHeight										= GDIPlusImport.GdipGetImageHeight(cppBitmap.nativeImage, out height);
			if (retHeight != Status.Status_Ok)
			{
				throw new CaldaVelException("TORRADORReader:  GdipGetImageHeight, error = {0}", retHeight);
			}	// if

			PixelFormat pixelFormat;		
			var	 retPixelFormat									= GDIPlusImport.GdipGetImagePixelFormat(cppBitmap.nativeImage, out pixelFormat);
			if (retPixelFormat != Status.Status_Ok)
			{
				throw new CaldaVelException("TORRADORReader:  GdipGetImagePixelFormat, error = {0}", retPixelFormat);
			}	// if

			var	 bitmapData										= new BitmapData();
			try
			{
				var	 cloneRect										= new Rectangle(0, 0, width, height);
				var	 retLock										= GDIPlusImport.GdipBitmapLockBits(cppBitmap.nativeImage, ref cloneRect, ImageLockMode.ReadOnly, pixelFormat, bitmapData);
				if (retLock != Status.Status_Ok)
				{
					throw new CaldaVelException("TORRADORReader:  GdipBitmapLockBits, error = {0}", retLock);
				}	// if

				var	 fastBitmap										= new FastBitmap(bitmapData.Width, bitmapData.Height, bitmapData.PixelFormat, bitmapData.Stride, bitmapData.Scan0);

				if (resolution == 0)
				{
					float	 dpiX;
					var	 retHorizontal								= GDIPlusImport.GdipGetImageHorizontalResolution(cppBitmap.nativeImage, out dpiX);
					if (retHorizontal != Status.Status_Ok)
					{
						throw new CaldaVelException("TORRADORReader:  GdipGetImageHorizontalResolution, error = {0}", retHorizontal);
					}	// if
					
					float	 dpiY;
					var	 retVertical									= GDIPlusImport.GdipGetImageVerticalResolution(cppBitmap.nativeImage, out dpiY);
					if (retVertical != Status.Status_Ok)
					{
						throw new CaldaVelException("TORRADORReader:  GdipGetImageVerticalResolution, error = {0}", retVertical);
					}	// if
				
					fastBitmap.SetResolution(dpiX, dpiY);
				}
				else
				{
					fastBitmap.SetResolution(resolution, resolution);
				}	// if...else

				return	 fastBitmap;
			}
			finally
			{
				var	 retUnlock										= GDIPlusImport.GdipBitmapUnlockBits(cppBitmap.nativeImage, bitmapData);
				if (retUnlock != Status.Status_Ok)
				{
					throw new CaldaVelException("TORRADORReader:  GdipBitmapUnlockBits, error = {0}", retUnlock);
				}	// if
			}	// try...finally
		}	// GetBitmapFromGdipImage

		/// <summary>
		/// TS_SUCCESS maps to SensitivePass and TS_UNKNOWN to Undefined; every other value maps to
		/// SensitiveFail.
		/// </summary>
		private static ChipResult GetChipResultFromTriState(TRISTATE state)
		{
			switch (state)
			{
				case TRISTATE.TS_SUCCESS:		return ChipResult.SensitivePass;
				case TRISTATE.TS_UNKNOWN:		return ChipResult.Undefined;
				default:						return ChipResult.SensitiveFail;
			}	// switch
		}	// GetChipResultFromTriState
	}	// class TORRADORReader

	#endregion
}
