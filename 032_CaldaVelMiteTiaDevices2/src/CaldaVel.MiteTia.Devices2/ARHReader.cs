/*
 * Runs one document scanner through the Pr22 library as a DocumentReaderImpl, covering device
 * enumeration and licensing, open and close, image capture with optional software cropping, MRZ
 * reading, and contactless chip authentication and file reads. The base class drives a document
 * through OnBeginDocument, OnBeginCapture, OnCaptureImageAsync and OnCaptureDataAsync,
 * OnEndCapture and OnEndDocument. Scans, image processing, chip work and the final completion step
 * each run on their own worker thread, and their task handles are kept in lists that
 * CaptureComplete waits on before firing CaptureCompleted. Presence-state events from the device
 * drive insert and remove detection, and a polling worker closes the reader once the device stops
 * reporting as connected. OnOpen must run first because it creates the settings and starts the
 * threads; OnClose undoes both so the object can be opened again.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Xsl;
using System.Reflection;
using CaldaVel.MiteTia.Common;
using CaldaVel.Common;
using CaldaVel.Common.Devices2;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Threading;
using Pr22;
using Pr22.Control;
using Pr22.ECardHandling;
using Pr22.Extension.RawImgExt;
using Pr22.Imaging;
using Pr22.Processing;
using Pr22.Task;
using Pr22.Util;

using Pr22_Exceptions = Pr22.Exceptions;

namespace CaldaVel.MiteTia.Devices2
{
	[System.Reflection.Obfuscation(Exclude=true)]
	sealed internal class ARHReader : DocumentReaderImpl
	{
		#region Constants

		private const float CropResolution = 100f;
		#endregion
		
		#region Fields

		/// <summary>
		/// Stays -1 until onConnection reports a device number. isDeviceConnected counts only
		/// values above zero as connected, so both -1 and 0 mean not connected.
		/// </summary>
		private int m_DeviceNumber = -1;
		/// <summary>
		/// Holds the last value given to SetAlertIndicator; the getter returns it without asking
		/// the device.
		/// </summary>
		private bool m_AlertIndicator;
		/// <summary>
		/// Read and written only under lock(this), the same lock that SetAutoDocumentDetect and
		/// OnResume hold while they change the reader state, so the flag and the state change
		/// together.
		/// </summary>
		private bool m_AutoDocumentDetect;
		/// <summary>
		/// Set in OnOpen only for reader types with chip support whose device reports at least one
		/// chip reader, and cleared in OnClose. Every chip task, the chip thread start and stop,
		/// and the ContactlessCard data type depend on it.
		/// </summary>
		private bool m_CanReadContactlessChip;
		/// <summary>
		/// Handle of the CaptureComplete task queued by OnEndCapture. OnEndDocument waits on its
		/// signal and then clears it.
		/// </summary>
		private IDelegateTask m_CaptureCompleteTask;
		private AssignableWorkerThread m_CaptureCompleteThread;
		private DelegateWorker m_CaptureCompleteWorker;
		private ECard m_ContactlessChip;
		/// <summary>
		/// Data-group list cached from the SOD read. ReadChip reads an ordinary data group only
		/// when it appears here, so a group requested while this is still null gets a null-data
		/// event. OnEndDocument resets it to null.
		/// </summary>
		private ChipDataGroup[] m_ContactlessChipManifest;
		/// <summary>
		/// Encoding standard taken from the SOD read and passed to every later ChipData of the same
		/// document; set back to Unknown in OnEndDocument.
		/// </summary>
		private ChipEncodingStandard m_ContactlessChipEncStandard;
		/// <summary>
		/// The six authentication results are written by OpenChip, attached by ReadChip to the data
		/// group that matches each one, and all reset to NotDone in OnEndDocument.
		/// </summary>
		private ChipResult m_ActiveAuthenticationResult;
		private ChipResult m_BasicAccessControlResult;
		private ChipResult m_SupplementalAccessControlResult;
		private ChipResult m_TerminalAuthenticationResult;
		private ChipResult m_ChipAuthenticationResult;
		private ChipResult m_PassiveAuthenticationResult;
		/// <summary>
		/// Handles of queued OpenChip, ReadChip and CloseChip tasks; CaptureComplete waits on all
		/// of them and then clears the list.
		/// </summary>
		private List<IDelegateTask> m_ContactlessChipTasks;
		private AssignableWorkerThread m_ContactlessChipThread;
		private DelegateWorker m_ContactlessChipWorker;
		/// <summary>
		/// Created in OnOpen only when the device does not crop images itself. While it is null,
		/// images pass through uncropped and no location image is fired.
		/// </summary>
		private CropRotateDeskew m_CropRotateDeskew;
		/// <summary>
		/// The key and its event form a hand-off: OnSetDataAccessKey stores the key and sets the
		/// event, OpenChip waits on the event, OnBeginCapture resets it for each capture, and
		/// OnCancelDocument sets it to release a waiting OpenChip.
		/// </summary>
		private string m_DataAccessKey;
		private ManualResetEvent m_DataAccessKeyEvent;
		private DocumentReaderDevice m_Device;
		private List<IDelegateTask> m_DeviceTasks;
		private AssignableWorkerThread m_DeviceThread;
		private DelegateWorker m_DeviceWorker;
		/// <summary>
		/// Set by OnReaderStateChanged. onPresenceStateChanged acts only while it is true, and
		/// clears it before firing, so one insert or removal produces a single event.
		/// </summary>
		private bool m_DocDetectionEnabled;
		private bool m_DuplexEnabled;
		private List<IDelegateTask> m_ImageProcessingTasks;
		private AssignableWorkerThread m_ImageProcessingThread;
		private DelegateWorker m_ImageProcessingWorker;
		/// <summary>
		/// Set by the first successful ReadMrz of a capture so that later images skip MRZ reading.
		/// CaptureComplete checks it to decide on an empty MRZ event and then resets it.
		/// </summary>
		private bool m_MrzDataCaptured;
		private PollingWorker m_PollingWorker;
		private ARHReaderSettings m_Settings;
		/// <summary>
		/// Re-entry guard for OnClose, which can be reached from CaptureImage, from the polling
		/// worker through Close, and from the catch block of OnOpen.
		/// </summary>
		private bool m_DeviceClosing;
		/// <summary>
		/// Makes sure the static open-device counter is decremented only once for each increment
		/// done by OnOpen.
		/// </summary>
		private bool m_DeviceCounted;
		/// <summary>
		/// Last presence state reported by the device; GetDocumentPresent and
		/// onPresenceStateChanged both read it.
		/// </summary>
		private PresenceState m_PresenceState;
		private TaskControl m_DocDetectionTask;
		/// <summary>
		/// Written by Scan on the device worker and read by CaptureImage after QueueTaskAndWait
		/// returns, so it always holds the page of the most recent scan.
		/// </summary>
		private Page m_Page;
		/// <summary>
		/// Becomes true at the first Card, SmartCard or Nodocument presence state. OnOpen waits on
		/// it briefly, and OnClose clears it so the next open waits again.
		/// </summary>
		private bool m_detectionInitialized=false;
		// Number of opened devices.
		private static int m_openDevices = 0;
		#endregion
		
		#region Constructors

		/// <summary>
		/// Builds the four worker threads without starting them; OnOpen starts them. The device
		/// worker and the polling worker are added to the same thread, and each of the other
		/// threads gets a single DelegateWorker.
		/// </summary>
		public ARHReader()
		{
			// Initialize threads
			m_DeviceThread = new AssignableWorkerThread();
			m_DeviceThread.Name = "ARH Device Thread";
			m_DeviceWorker = new DelegateWorker();
			m_DeviceWorker.Name = "ARH Device Worker";
			m_DeviceThread.Add(m_DeviceWorker);
			m_DeviceTasks = new List<IDelegateTask>();
			m_PollingWorker = new PollingWorker();
			m_PollingWorker.Name = "ARH Device Polling Worker";
			m_PollingWorker.Poll += PollingWorker_Poll;
			// Three seconds converted to 3000 milliseconds between connection checks.
			m_PollingWorker.PollingInterval = (int) TimeSpan.FromSeconds(3d).TotalMilliseconds;
			m_DeviceThread.Add(m_PollingWorker);

			m_ImageProcessingThread = new AssignableWorkerThread();
			m_ImageProcessingThread.Name = "ARH Image Processing Thread";
			m_ImageProcessingWorker = new DelegateWorker();
			m_ImageProcessingWorker.Name = "ARH Image Processing Worker";
			m_ImageProcessingThread.Add(m_ImageProcessingWorker);
			m_ImageProcessingTasks = new List<IDelegateTask>();

			m_ContactlessChipThread = new AssignableWorkerThread();
			m_ContactlessChipThread.Name = "ARH Contactless Chip Thread";
			m_ContactlessChipWorker = new DelegateWorker();
			m_ContactlessChipWorker.Name = "ARH Contactless Chip Worker";
			m_ContactlessChipThread.Add(m_ContactlessChipWorker);
			m_ContactlessChipTasks = new List<IDelegateTask>();
			
			m_CaptureCompleteThread = new AssignableWorkerThread();
			m_CaptureCompleteThread.Name = "ARH Capture Complete Thread";
			m_CaptureCompleteWorker = new DelegateWorker();
			m_CaptureCompleteWorker.Name = "ARH Capture Complete Worker";
			m_CaptureCompleteThread.Add(m_CaptureCompleteWorker);

			// The device and its event handlers are set up once here, so connection and presence
			// events are received for every later OnOpen on this instance.
			m_Device = new DocumentReaderDevice();
			m_DataAccessKeyEvent = new ManualResetEvent(false);
			
			// The sensor type is fixed. MeasuredResolution starts as true and is replaced by the
			// configured value in OnOpen.
			SensorType = SensorType.BiOptic;
			MeasuredResolution = true;
			
			m_Device.Connection += onConnection;
			m_Device.PresenceStateChanged += onPresenceStateChanged;        
		}

		#endregion

		#region Methods

		/// <summary>
		/// Disposes each member only if it is still set and then nulls it, so a second Dispose call
		/// skips it. The device is disposed last, after the threads.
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
			if (m_ContactlessChipThread != null)
			{
				m_ContactlessChipThread.Dispose();
				m_ContactlessChipThread = null;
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
			if (m_Device != null)
			{
				m_Device.Dispose();
				m_Device = null;
			}
		}
		
		protected override bool GetAlertIndicator()
		{
			return m_AlertIndicator;
		}

		protected override bool GetAutoDocumentDetect()
		{
		    lock (this)
		    {
		        return m_AutoDocumentDetect;
		    }
		}
		
		/// <summary>
		/// This reader has no calibration step, so it never asks for one.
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
		/// Duplex is never reported as supported; SetDuplexEnabled only stores a flag that
		/// GetDuplexEnabled returns.
		/// </summary>
		protected override bool GetDuplexSupported()
		{
			return false;
		}
		
		/// <summary>
		/// Builds a flag set from the settings. For example, with ReadMrz on and chip reading
		/// enabled and possible, the result is Image | MRZ | ContactlessCard. It reads m_Settings,
		/// which is only set between OnOpen and OnClose.
		/// </summary>
		protected override ReaderDataType GetSupportedDataTypes()
		{
			// Get bitwise combination of supported data types
			ReaderDataType dataTypes = ReaderDataType.Image;
			if (m_Settings.ReadMrz)
			{
				dataTypes |= ReaderDataType.MRZ;
			}
			if (ContactlessChipReadEnabled && m_CanReadContactlessChip)
			{
				dataTypes |= ReaderDataType.ContactlessCard;
			}
			return dataTypes;
		}
		
		/// <summary>
		/// Queues OpenChip on the chip worker at the start of each capture, ahead of the ReadChip
		/// tasks that OnCaptureDataAsync adds later for the same capture.
		/// </summary>
		protected override void OnBeginCapture()
		{
			Log.Debug("ARHReader:  Entering OnBeginCapture");
			
			Stopwatch timeInProc = Stopwatch.StartNew();
			
			// Read contactless chip
			if (ContactlessChipReadEnabled && m_CanReadContactlessChip)
			{
				// Resetting the event here stops a key set during an earlier document from
				// satisfying OpenChip's wait for this one.
				m_DataAccessKeyEvent.Reset();
				lock (m_ContactlessChipTasks)
				{
					m_ContactlessChipTasks.Add(m_ContactlessChipWorker.QueueTask(new Action(OpenChip)));
				}
			}
			
			timeInProc.Stop();
			Log.Debug("ARHReader:  Exiting OnBeginCapture, elapsed = {0} ms", timeInProc.ElapsedMilliseconds);
		}
		
		protected override void OnBeginDocument()
		{
			Log.Debug("ARHReader:  Entering OnBeginDocument");
			
			Stopwatch timeInProc = Stopwatch.StartNew();
			
			// Update reader state and status LED
			
			SetReaderState(DocumentReaderState.Idle | DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect, DocumentReaderState.Active);
			// The status LED stays off while a document is being handled; OnClose and the removal
			// branch of onPresenceStateChanged also turn it off.
			SetStatusLed(StatusLed.Color.Off);
			            
			timeInProc.Stop();
			Log.Debug("ARHReader:  Exiting OnBeginDocument, elapsed = {0} ms", timeInProc.ElapsedMilliseconds);
		}

		/// <summary>
		/// Setting the event wakes an OpenChip that is waiting for a key, so the chip thread does
		/// not sit out the full 10 second wait after a cancel.
		/// </summary>
		protected override void OnCancelDocument()
		{
			Log.Debug("ARHReader:  Entering OnCancelDocument");
			
			Stopwatch timeInProc = Stopwatch.StartNew();
			
			// Ensure DataAccessKey wait handle is signaled
			m_DataAccessKeyEvent.Set();
			
			timeInProc.Stop();
			Log.Debug("ARHReader:  Exiting OnCancelDocument, elapsed = {0} ms", timeInProc.ElapsedMilliseconds);
		}

		/// <summary>
		/// Only the asynchronous path is implemented; any synchronous data request throws.
		/// </summary>
		protected override object OnCaptureData(ReaderDataType dataType, string dataIdentifier)
		{
			// Not supported
			throw new NotSupportedException();
		}
		
		/// <summary>
		/// Routes each request by identifier. An identifier such as "ContactlessChip_DG1" is queued
		/// for ReadChip. "MRZ" is ignored when MRZ reading is configured, because ReadMrz fires
		/// that event while images are captured. Anything else is answered at once with a null-data
		/// event.
		/// </summary>
		protected override void OnCaptureDataAsync(ReaderDataType dataType, string dataIdentifier)
		{
			Log.Debug("ARHReader:  Entering OnCaptureDataAsync({0}, {1})", dataType, dataIdentifier);
			
			Stopwatch timeInProc = Stopwatch.StartNew();
			
			// Read contactless chip data
			if (dataIdentifier.StartsWith("ContactlessChip") && ContactlessChipReadEnabled && m_CanReadContactlessChip)
			{
				m_ContactlessChipTasks.Add(m_ContactlessChipWorker.QueueTask(new Action<string>(ReadChip), dataIdentifier));
			}
			else if (dataIdentifier == "MRZ" && m_Settings.ReadMrz)
			{	// Skip MRZ data block for devices supporting automatic MRZ reading
			}
			else
			{	// Unhandled data type
				FireDataCapturedEvent(new DataCapturedEventArgs(this, dataType, dataIdentifier, null, DeviceSerialNumber));
			}
			
			timeInProc.Stop();
			Log.Debug("ARHReader:  Exiting OnCaptureDataAsync, elapsed = {0} ms", timeInProc.ElapsedMilliseconds);
		}

		protected override FastBitmap OnCaptureImage(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings)
		{
			// Not supported
			throw new NotSupportedException();
		}

		/// <summary>
		/// Despite the name, the scan runs on the caller's thread and waits for the device worker;
		/// only image processing is handed to another worker, by OnCaptureImage(TaskInfo).
		/// </summary>
		protected override void OnCaptureImageAsync(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings)
		{
			Log.Debug("ARHReader:  Entering OnCaptureImageAsync({0}, {1})", side, lighting);
			
			Stopwatch timeInProc = Stopwatch.StartNew();
			
			TaskInfo taskInfo = new TaskInfo();
			taskInfo.Side = side;
			taskInfo.Lighting = lighting;
			taskInfo.Settings = settings;
			OnCaptureImage(taskInfo);
			timeInProc.Stop();
			Log.Debug("ARHReader:  Exiting OnCaptureImageAsync, elapsed = {0} ms", timeInProc.ElapsedMilliseconds);
		}

		/// <summary>
		/// Moves the reader to Idle, stops each started worker thread with a 10 second limit, turns
		/// the LED off and closes the device, then marks the status Closed and releases the crop
		/// object and settings. A later OnOpen can then start over.
		/// </summary>
		protected override void OnClose()
		{
			if(m_DeviceClosing)
			{
				Log.Debug("SnapShellReader: Avoiding duplicate OnClose access");
				return;
			}
			m_DeviceClosing = true;

			Log.Debug("ARHReader:  Entering OnClose");
			Stopwatch timeInProc = Stopwatch.StartNew();
			
			// Only an opened reader changes reader state here, so a close run from a failed OnOpen
			// leaves the state alone.
			if (DeviceStatus == DeviceStatus.Open)
			{
				SetReaderState(DocumentReaderState.Any, DocumentReaderState.Idle);
			}
			
			// The threads are stopped before the device is closed, so no queued scan or chip task
			// is still running when Close is called.
			m_DeviceThread.Stop(10000, true);
			m_ImageProcessingThread.Stop(10000, true);
			if (m_CanReadContactlessChip)
			{
				m_ContactlessChipThread.Stop(10000, true);
			}
			m_CaptureCompleteThread.Stop(10000, true);
			
			// Errors from the LED or from closing are swallowed; the finally block still marks the
			// device Closed and fixes the counter.
			try
			{
				SetStatusLed(StatusLed.Color.Off);
				m_Device.Close();
			}
			catch
			{
			}
			finally
			{
				DeviceStatus = DeviceStatus.Closed;
				// Only an open that incremented the counter decrements it. A failed OnOpen that
				// calls OnClose therefore leaves the count unchanged.
				if (m_DeviceCounted)
				{
					m_openDevices--;
					m_DeviceCounted = false;
				}
			}
			
			if (m_CropRotateDeskew != null)
			{
				m_CropRotateDeskew.Dispose();
				m_CropRotateDeskew = null;
			}
			// Clearing these lets the next OnOpen decide chip support again, reload settings and
			// wait again for the first presence state.
			m_CanReadContactlessChip = false;
			m_Settings = null;
			m_DeviceClosing = false;
			m_detectionInitialized = false;
			
			timeInProc.Stop();
			Log.Debug("ARHReader:  Exiting OnClose, elapsed = {0} ms", timeInProc.ElapsedMilliseconds);
		}
		
		protected override bool OnCompareLighting(DocumentLighting lighting1, DocumentLighting lighting2)
		{
			// Compare the provided lighting configurations
			return lighting1.Equals(lighting2);
		}

		/// <summary>
		/// CloseChip is queued after the capture's ReadChip tasks. CaptureComplete runs on its own
		/// worker, so it can block waiting for the device, image and chip tasks while this method
		/// returns at once.
		/// </summary>
		protected override void OnEndCapture()
		{
			Log.Debug("ARHReader:  Entering OnEndCapture");
			
			Stopwatch timeInProc = Stopwatch.StartNew();
			
			// Read contactless chip
			if (ContactlessChipReadEnabled && m_CanReadContactlessChip)
			{
				lock (m_ContactlessChipTasks)
				{
					m_ContactlessChipTasks.Add(m_ContactlessChipWorker.QueueTask(new Action(CloseChip)));
				}
			}
			
			m_CaptureCompleteTask = m_CaptureCompleteWorker.QueueTask(new Action(CaptureComplete));
			
			timeInProc.Stop();
			Log.Debug("ARHReader:  Exiting OnEndCapture, elapsed = {0} ms", timeInProc.ElapsedMilliseconds);
		}
		
		/// <summary>
		/// Waits up to 30 seconds for CaptureComplete. If the wait runs out it records a device
		/// error but still resets the chip state, so the next document starts with fresh results.
		/// </summary>
		protected override void OnEndDocument()
		{
			Log.Debug("ARHReader:  Entering OnEndDocument");
			
			Stopwatch timeInProc = Stopwatch.StartNew();
			
			if (m_CaptureCompleteTask != null)
			{
                    if (!m_CaptureCompleteTask.Signal.WaitOne(TimeSpan.FromSeconds(30)))
                    {
                        SetLastDeviceError(new CaldaVelException("ARHReader:  Timeout exceeded waiting for queued capture complete task"));   
                    
                    }           
				m_CaptureCompleteTask = null;
			}
			
			// Reset chip object
			m_ContactlessChipManifest = null;
			m_ContactlessChipEncStandard = ChipEncodingStandard.Unknown;
			m_BasicAccessControlResult = ChipResult.NotDone;
			m_ChipAuthenticationResult = ChipResult.NotDone;
			m_SupplementalAccessControlResult = ChipResult.NotDone;
			m_TerminalAuthenticationResult = ChipResult.NotDone;
			m_ActiveAuthenticationResult = ChipResult.NotDone;
			m_PassiveAuthenticationResult = ChipResult.NotDone;
			
			timeInProc.Stop();
			Log.Debug("ARHReader:  Exiting OnEndDocument, elapsed = {0} ms", timeInProc.ElapsedMilliseconds);
		}
		
		/// <summary>
		/// Lists at most one device, as "ARH/&lt;type&gt;/&lt;serial&gt;". It returns null while
		/// any reader of this class is open in the process, when no device or several devices are
		/// found, and when the one found is not licensed.
		/// </summary>
		protected override string[] OnEnumerateDevices(XmlElement deviceSettings)
		{
			// Enumerate devices
			string[] devices = new string[0];

            if(m_openDevices > 0)
            {
                return null;
            }

			devices = DocumentReaderDevice.GetDeviceList().ToArray();
			switch (devices.Length)
			{
				case 0:
					Log.Debug("ARHReader:  No devices found");
					break;
				case 1:
					// Validate type and license
					ARHReaderType readerType = GetReaderType(devices[0]);
					// An Unknown reader type matches no case, so it stays unlicensed and is not
					// listed.
					bool isLicensed = false;
					switch (readerType)
					{
						case ARHReaderType.ComboScan:
							isLicensed = SoftwareLicense.GetIsFeatureOptionEnabled("Device_ARH_ComboScan");
							break;
						case ARHReaderType.ComboScanKiosk:
							isLicensed = SoftwareLicense.GetIsFeatureOptionEnabled("Device_ARH_ComboScan_Kiosk");
							break;
						case ARHReaderType.ComboSmart:
							isLicensed = SoftwareLicense.GetIsFeatureOptionEnabled("Device_ARH_ComboSmart");
							break;
						case ARHReaderType.ComboSmartKiosk:
							isLicensed = SoftwareLicense.GetIsFeatureOptionEnabled("Device_ARH_ComboSmart_Kiosk");
							break;
						case ARHReaderType.CRK:
							isLicensed = SoftwareLicense.GetIsFeatureOptionEnabled("Device_ARH_CRK");
							break;
						case ARHReaderType.PRMc:
							isLicensed = SoftwareLicense.GetIsFeatureOptionEnabled("Device_ARH_PRMc");
							break;
						// Osmond readers are checked against the same feature option as PRMc
						// readers.
						case ARHReaderType.Osmond:
							isLicensed = SoftwareLicense.GetIsFeatureOptionEnabled("Device_ARH_PRMc");
							break;
					}
					if (!isLicensed)
					{
						break;
					}
					// Parse device information
					string readerTypeEnum = devices[0].Substring(0, devices[0].Length - 6);
					string serialNumber = devices[0].Replace(readerTypeEnum, string.Empty);
					return new []
					       {
					       	string.Format("ARH/{0}/{1}", readerTypeEnum, serialNumber)
					       };
				default:
					// Multiple devices not currently supported
					Log.Warning("ARHReader:  Multiple devices connected to the same machine is not supported");
					break;
			}
			return null;
		}
		
		/// <summary>
		/// Returns true if any one of the listed feature options is enabled. A license lookup that
		/// throws is logged and gives false.
		/// </summary>
		protected override bool OnIsLicensed()
		{
			try
			{
				// Check licenses for all supported ARH reader types
				return SoftwareLicense.GetIsFeatureOptionEnabled("Device_ARH_ComboScan") ||
					SoftwareLicense.GetIsFeatureOptionEnabled("Device_ARH_ComboScan_Kiosk") ||
					SoftwareLicense.GetIsFeatureOptionEnabled("Device_ARH_ComboSmart") ||
					SoftwareLicense.GetIsFeatureOptionEnabled("Device_ARH_CRK") ||
					SoftwareLicense.GetIsFeatureOptionEnabled("Device_ARH_PRMc");
			}
			catch (Exception x)
			{
				Log.Warning(x, "ARHReader:  Failed to validate device license");
			}
			return false;
		}
		
		/// <summary>
		/// Expects a name from OnEnumerateDevices, such as "ARH/PRMC/123456". It rejoins the last
		/// two parts into the raw device string "PRMC123456" for UseDevice, then loads settings and
		/// configures logging, lighting, UV and chip properties. It then starts the threads,
		/// captures a background image if needed, starts detection and counts the device. Any
		/// exception runs OnClose and is rethrown.
		/// </summary>
		protected override void OnOpen(string deviceName, XmlElement deviceSettings)
		{
			Log.Debug("ARHReader:  Entering OnOpen({0})", deviceName);
			
			Stopwatch timeInProc = Stopwatch.StartNew();
			try
			{
				// Parse device information
				string[] split = deviceName.Split('/');
				// A name such as "ARH/PRMC" splits into two parts and is rejected before any
				// device access.
				if (split.Length != 3)
				{
					throw new CaldaVelException("ARHReader:  Device name [{0}] not in expected format", deviceName);
				}

				// The reader type comes from the type part; an unrecognized prefix gives Unknown,
				// which skips every type-specific setting below.
				ARHReaderType readerType = GetReaderType(split[1]);
				
				// Read settings
				m_Settings = new ARHReaderSettings(readerType);
				CaldaVel.Common.ConfigurationNode deviceNode = new CaldaVel.Common.ConfigurationNode(deviceSettings);
				// The configuration file path comes from the href attribute of the device settings
				// element, with an empty default. A load failure is wrapped and rethrown, which
				// then triggers OnClose.
				string readerConfigFile = deviceNode.GetString("@href", string.Empty);
				try
				{
					Log.Debug("ARHReader:  Loading reader configuration, filename = {0}, readerType = {1}", AbsolutePath.GetAbsolutePath(readerConfigFile), readerType);
					Configuration config = Configuration.LoadFile(readerConfigFile);
					m_Settings.LoadConfigData(config.RootNode);
				}
				catch (Exception x)
				{
					throw new CaldaVelException(x, "ARHReader:  Error loading reader configuration file");
				}
				
				// Connect to the device
				m_Device.UseDevice(string.Join(string.Empty, split, 1, 2));

				// Configure logging
				if (m_Settings.EnableLogging)
				{	
					// Get or create the device log directory
					string directory = Path.Combine(AbsolutePath.GetAbsolutePath(@"[CommonApplicationData]\AssureTec\MiteTia\devices"), split[0]);
					// Each device-name prefix gets its own log subdirectory, created on first use.
					if (!Directory.Exists(directory))
					{
						Directory.CreateDirectory(directory);
					}
					// The log file name joins type and serial with the local open time in
					// yyyy-MM-ddTHH-mm-ss form, so each open writes a new file.
					string file = Path.Combine(directory, string.Format("{0}{1}_{2:yyyy-MM-ddTHH-mm-ss}.log", split[1], split[2], DateTime.Now));
					string format = "$h:$m:$s.$z ($l:$L) [$i] > $M"+Environment.NewLine;
					
					// Enable core log
					m_Device.SetProperty("log/logprocess", "timing,initialization,apierror");
					m_Device.SetProperty("log/file", file);
					// A different filter value is passed when internal logging is enabled.
					m_Device.SetProperty("log/filter", Log.IsInternalEnabled ? "6" : "5");
					m_Device.SetProperty("log/format", format);
					
					// Enable RFID log
					if (readerType == ARHReaderType.ComboSmart || readerType == ARHReaderType.ComboSmartKiosk || readerType == ARHReaderType.PRMc || readerType == ARHReaderType.Osmond)
					{
						// Reader types with a chip reader also send their RFID log to the same
						// file, using the same format.
						m_Device.SetProperty("rfid/log/logprocess", "timing,initialization,formatting,cryptodata,cardinfo,rfidstream");
						m_Device.SetProperty("rfid/log/file", file);
						m_Device.SetProperty("rfid/log/filter", Log.IsInternalEnabled ? "7" : "5");
						m_Device.SetProperty("rfid/log/format", format);
					}
				}
				
				// Configure dark document detection
				if (readerType == ARHReaderType.ComboScan ||
				    readerType == ARHReaderType.ComboScanKiosk ||
				    readerType == ARHReaderType.ComboSmart ||
				    readerType == ARHReaderType.ComboSmartKiosk ||
				    readerType == ARHReaderType.PRMc || 
				    readerType == ARHReaderType.Osmond)
				{
					// Every listed type except CRK gets the dark-document detection flag from the
					// settings.
					m_Device.SetProperty("ctrl/detdark", m_Settings.DetectDarkDocuments ? "1" : "0");
				}
				
				//configure uv mode				
				if(readerType == ARHReaderType.PRMc && m_Settings.EnableUVWarming)
				{
					m_Device.SetProperty("freerun_mode", "6"); // enable UV warming instead of UV free
					m_Device.SetProperty("uvwarm_quality", "1000");
				}
				else
				{	// If UV warming is disabled use the standard free-run mode
					m_Device.SetProperty("freerun_mode", "4");
				}

				// Configure enhanced UV
				if (readerType == ARHReaderType.ComboSmart || readerType == ARHReaderType.ComboSmartKiosk)
				{
					// Custom UV capture properties are written only for these types, only when
					// enhanced UV is off, only when the device offers the full UV light, and only
					// when the UV capture setting is not the default.
					if (!m_Settings.EnableEnhancedUV && m_Device.Scanner.Info.GetLights().Contains(Light.UvFull))
					{
						ARHCaptureSetting captureSetting = m_Settings.CaptureSettings[DocumentLighting.LightSpectrum.UVFull];
						if (captureSetting != null && !captureSetting.IsDefault)
						{
							m_Device.SetProperty("ctrl/uv/capture_style", (0x00000400 | 0x00000200 | 0x00000002  | 0x00000001).ToString());
							m_Device.SetProperty("ctrl/uv/brightness", captureSetting.Brightness.ToString());
							m_Device.SetProperty("ctrl/uv/contrast", captureSetting.Contrast.ToString());
							// Gamma channels are written only when the gamma setting is not the
							// default, so the device keeps its own gamma otherwise.
							if (!captureSetting.Gamma.IsDefault)
							{
								m_Device.SetProperty("ctrl/uv/gamma/blue", captureSetting.Gamma.Blue.ToString());
								m_Device.SetProperty("ctrl/uv/gamma/green", captureSetting.Gamma.Green.ToString());
								m_Device.SetProperty("ctrl/uv/gamma/red", captureSetting.Gamma.Red.ToString());
							}
							m_Device.SetProperty("ctrl/uv/saturation", captureSetting.Saturation.ToString());
						}
					}
				}
				
				// Configure contactless chip
				if (readerType == ARHReaderType.ComboSmart ||
				    readerType == ARHReaderType.ComboSmartKiosk ||
				    readerType == ARHReaderType.PRMc || 
				    readerType == ARHReaderType.Osmond)
				{
					// Chip reading stays disabled when a chip-capable type reports no chip reader;
					// this is logged and the open continues.
					if (m_Device.Readers.Count == 0)
					{
						Log.Debug("ARHReader:  Contactless chip reader not detected");
					}
					else
					{
						// Configure device
						m_Device.SetProperty("rfid/air_speed", "848"); // Set maximum communication speed

						// Load certificates
						LoadCertificateFiles();

						m_CanReadContactlessChip = true;
					}
				}

				// Complete device connection
				SetDeviceName(deviceName);
				// The device model and serial number are taken from the second and third parts of
				// the name.
				SetDeviceModel(split[1]);
				SetDeviceSerialNumber(split[2]);

				// Software cropping is set up only when the device is not configured to crop; its
				// thresholds come from the cropping settings.
				if (!m_Settings.Cropping.UseDevice)
				{
					m_CropRotateDeskew = new CropRotateDeskew(m_Settings.Cropping.OtsuFactor, m_Settings.Cropping.Margin, m_Settings.Cropping.BackgroundThreshold);
				}
				MeasuredResolution = m_Settings.MeasuredResolution;

				// Start worker threads
				m_DeviceThread.Start();
				m_ImageProcessingThread.Start();
			    // The device thread must already be running here, because CaptureBackgroundImage
			    // scans through the device worker and waits for it. The background is only
			    // captured when no document is reported present.
			    if (!GetDocumentPresent() && !m_Settings.Cropping.UseDevice)
				{
					CaptureBackgroundImage();
				}  
                if (m_CanReadContactlessChip)
				{
					m_ContactlessChipThread.Start();
				}
				m_CaptureCompleteThread.Start();
				
				// After processing the background image to setup the crop and deskew
				// start the document detection task
				if(isDeviceConnected())
				{
					// Detection is started after the background capture, and only once
					// onConnection has reported a device number above zero.
					m_DocDetectionTask = m_Device.Scanner.StartTask(FreerunTask.Detection());
				}

				DeviceStatus = DeviceStatus.Open;
				m_openDevices++;
				m_DeviceCounted = true;

				// set a brief timeout, 1s to allow detection state to first initialize.
                Stopwatch timeout = Stopwatch.StartNew();
				// Polls every 50 ms until the first presence state arrives or the whole-seconds
				// part of the elapsed time reaches 1, which is about twenty sleeps at most.
				while(!m_detectionInitialized && timeout.Elapsed.Seconds < 1)
				{
                    Thread.Sleep(50);
				}			
                timeout.Stop();

                // The open still succeeds when no presence state arrived in time; this is only
                // logged.
                if (!m_detectionInitialized)
                {
                    Log.Debug("ARHReader:  Document detection initialization failed. Wait for initialization timed out");
                }
			}
			catch
			{
				OnClose();
				throw;
			}
			finally
			{
				timeInProc.Stop();
				Log.Debug("ARHReader:  Exiting OnOpen, elapsed = {0} ms", timeInProc.ElapsedMilliseconds);
			}
		}
		
		/// <summary>
		/// Initialize and Idle turn presence handling off, and the two detect states turn it on.
		/// Any other state, such as Active, leaves the flag as it was.
		/// </summary>
		protected override void OnReaderStateChanged(DocumentReaderState oldState, DocumentReaderState newState)
		{
			Log.Debug("ARHReader:  Entering OnReaderStateChanged, oldState = {0}, newState = {1}", oldState, newState);
			
			switch (newState)
			{
				case DocumentReaderState.Initialize:
				case DocumentReaderState.Idle:
					m_DocDetectionEnabled = false;
					break;
			    case DocumentReaderState.InsertDetect:
			    case DocumentReaderState.RemoveDetect:
			        m_DocDetectionEnabled = true;
			        break;
			}
			
			Log.Debug("ARHReader:  Exiting OnReaderStateChanged");
		}

		/// <summary>
		/// When auto detect is on and the reader is Idle, chooses RemoveDetect if a document is
		/// present and InsertDetect otherwise, then resumes connection polling.
		/// </summary>
		protected override void OnResume()
		{
			Log.Debug("ARHReader:  Entering OnResume");
			
			lock (this)
			{
				if (AutoDocumentDetect)
				{
					if (IsReaderState(DocumentReaderState.Idle))
					{
						DocumentReaderState state = (GetDocumentPresent() ? DocumentReaderState.RemoveDetect : DocumentReaderState.InsertDetect);
						SetReaderState(DocumentReaderState.Idle, state);
					}
				}
			}
			
			m_PollingWorker.Resume();
			
			Log.Debug("ARHReader:  Exiting OnResume");
		}

		protected override void OnSetDataAccessKey(string key)
		{
			Log.Debug("ARHReader:  Entering OnSetDataAccessKey");
			
			// The key is stored before the event is set, so OpenChip sees the new key as soon as
			// its wait returns.
			m_DataAccessKey = key;
			m_DataAccessKeyEvent.Set();
			
			Log.Debug("ARHReader:  Exiting OnSetDataAccessKey");
		}

		/// <summary>
		/// Stops polling first, then drops any detect state to Idle under the same lock that the
		/// detection handlers use.
		/// </summary>
		protected override void OnSuspend()
		{
			Log.Debug("ARHReader:  Entering OnSuspend");
			
			m_PollingWorker.Suspend();
			
			lock(this)
			{
				if (IsReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect))
				{
					SetReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect, DocumentReaderState.Idle);
				}
			}
			
			Log.Debug("ARHReader:  Exiting OnSuspend");
		}

		protected override void SetAlertIndicator(bool value)
		{
			Log.Debug("ARHReader:  Entering SetAlertIndicator({0})", value);
			
			// An alert gives a flashing amber LED; clearing it gives a flashing green LED.
			SetStatusLed(value ? StatusLed.Color.AmberFlash : StatusLed.Color.GreenFlash);
			m_AlertIndicator = value;
			
			Log.Debug("ARHReader:  Exiting SetAlertIndicator");
		}

		/// <summary>
		/// Turning auto detect on from Idle enters the detect state that matches document presence,
		/// while turning it off drops either detect state back to Idle. The flag and the state
		/// change under one lock.
		/// </summary>
		protected override void SetAutoDocumentDetect(bool autoDocumentDetect)
		{
			Log.Debug($"{GetType().Name}:  Entering SetAutoDocumentDetect({autoDocumentDetect})");
			
			// Update auto document detect and state
			lock (this)
			{
			    if (autoDocumentDetect)
			    {
			        if (IsReaderState(DocumentReaderState.Idle))
                    {
                        DocumentReaderState state = (GetDocumentPresent() ? DocumentReaderState.RemoveDetect : DocumentReaderState.InsertDetect);
	                    SetReaderState(DocumentReaderState.Idle, state);
	                }
	            }
				else if (IsReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect))
				{
					SetReaderState(DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect, DocumentReaderState.Idle);
				}
				m_AutoDocumentDetect = autoDocumentDetect;
			}
			
			Log.Debug("ARHReader:  Exiting SetAutoDocumentDetect");
		}

		protected override void SetDuplexEnabled(bool duplexEnabled)
		{
			Log.Debug("ARHReader:  Entering SetDuplexEnabled({0})", duplexEnabled);
			
			m_DuplexEnabled = duplexEnabled;
			
			Log.Debug("ARHReader:  Exiting SetDuplexEnabled");
		}

		/// <summary>
		/// Maps rgb24 and bgr24 raw images to 24-bit bitmaps and all other formats to 8-bit
		/// indexed. It passes the raw line stride (SLine) and pixel data straight to FastBitmap.
		/// </summary>
		static private FastBitmap GetBitmapFromImage(RawImage image)
		{
			// Get pixel format
			System.Drawing.Imaging.PixelFormat pixelFormat = (image.Format == RawImage.PixelFormat.rgb24 || image.Format == RawImage.PixelFormat.bgr24 ? System.Drawing.Imaging.PixelFormat.Format24bppRgb : System.Drawing.Imaging.PixelFormat.Format8bppIndexed);

			// Create instance
			FastBitmap bitmap = new FastBitmap(image.Size.Width, image.Size.Height, pixelFormat, image.SLine, image.RawData);
			// The raw resolution is in pixels per meter; dividing by 39.37008 inches per meter
			// gives dpi, so 11811 becomes about 300.
			float hres = image.HRes / 39.37008f; // convert to dpi
			float vres = image.VRes / 39.37008f; // convert to dpi
			bitmap.SetResolution(hres, vres);
			return bitmap;
		}
		
		/// <summary>
		/// Maps a data group to the file id that FindFile searches for. SOD maps to 0, DG1 to DG16
		/// map to their own enum value, and the three security groups map to fixed ids. Any other
		/// group throws, and ReadChip's outer catch logs that error.
		/// </summary>
		private static int GetDataGroupFileId(ChipDataGroup dataGroup)
		{
			switch (dataGroup)
			{
				case ChipDataGroup.SOD:
					return 0;
				case ChipDataGroup.DG1:
				case ChipDataGroup.DG2:
				case ChipDataGroup.DG3:
				case ChipDataGroup.DG4:
				case ChipDataGroup.DG5:
				case ChipDataGroup.DG6:
				case ChipDataGroup.DG7:
				case ChipDataGroup.DG8:
				case ChipDataGroup.DG9:
				case ChipDataGroup.DG10:
				case ChipDataGroup.DG11:
				case ChipDataGroup.DG12:
				case ChipDataGroup.DG13:
				case ChipDataGroup.DG14:
				case ChipDataGroup.DG15:
				case ChipDataGroup.DG16:
					return (int) dataGroup;
				case ChipDataGroup.CardAccess:
					return 28;
				case ChipDataGroup.CardSecurity:
					return 30;
				case ChipDataGroup.ChipSecurity:
					return 31;
				default:
					throw new CaldaVelException("ARHReader:  Invalid data group [{0}]", dataGroup);
			}
		}
		
		/// <summary>
		/// Only reflected visible, reflected UV, and reflected or transmitted infrared map to a
		/// device light. Every other combination gives Light.Null, so OnCaptureImage skips the scan
		/// and fires an image event with a null image.
		/// </summary>
		private static Light GetDeviceLight(DocumentLighting lighting)
		{
			Light light = Light.Null;
			switch (lighting.Spectrum)
			{
				case DocumentLighting.LightSpectrum.Visible:
					if (lighting.Axis == DocumentLighting.LightAxis.Reflected)
					{
						light = Light.VisFull;
					}
					break;
				case DocumentLighting.LightSpectrum.UVFull:
					if (lighting.Axis == DocumentLighting.LightAxis.Reflected)
					{
						light = Light.UvFull;
					}
					break;
				case DocumentLighting.LightSpectrum.Infrared:
					switch (lighting.Axis)
					{
						case DocumentLighting.LightAxis.Reflected:
							light = Light.Ir;
							break;
						case DocumentLighting.LightAxis.Transmitted:
							light = Light.IrTx;
							break;
					}
					break;
			}
			return light;
		}

		/// <summary>
		/// Matches name prefixes case-insensitively, in this order. For example, "smartkiosk01"
		/// gives ComboSmartKiosk, and a name with no listed prefix gives Unknown.
		/// </summary>
		static private ARHReaderType GetReaderType(string name)
		{
			if (name.StartsWith("COMBOSCAN", StringComparison.InvariantCultureIgnoreCase))
			{
				return ARHReaderType.ComboScan;
			}
			if (name.StartsWith("COMBOSMART", StringComparison.InvariantCultureIgnoreCase))
			{
				return ARHReaderType.ComboSmart;
			}
			if (name.StartsWith("CRK", StringComparison.InvariantCultureIgnoreCase))
			{
				return ARHReaderType.CRK;
			}
			if (name.StartsWith("PRMC", StringComparison.InvariantCultureIgnoreCase))
			{
				return ARHReaderType.PRMc;
			}
			if (name.StartsWith("SCANKIOSK", StringComparison.InvariantCultureIgnoreCase))
			{
				return ARHReaderType.ComboScanKiosk;
			}
			if (name.StartsWith("SMARTKIOSK", StringComparison.InvariantCultureIgnoreCase))
			{
				return ARHReaderType.ComboSmartKiosk;
			}
			if (name.StartsWith("OSMOND", StringComparison.InvariantCultureIgnoreCase))
			{
				return ARHReaderType.Osmond;
			}
			return ARHReaderType.Unknown;
		}
		
		/// <summary>
		/// A null key gives an empty array, and keys of unlisted lengths are returned whole. For
		/// example, a 90-character key becomes three 30-character parts, and a 72-character key
		/// becomes two 36-character halves.
		/// </summary>
		private static string[] ParseDataAccessKey(string key)
		{
			List<string> parts = new List<string>();
			if (key != null)
			{
				switch (key.Length)
				{
					// Supported combinations
					// (1) 1 x 72 Character DataAccessKey (ASCII):  1 x Secure DataAccessKey. (64 ASCII characters + 8 BTR built-in)
					// (2) 1 x 88 Character DataAccessKey (ASCII):  1 x Const. DataAccessKey (80 ASCII characters + 8 BTR built-in)
					// (3) 3 x 30 Character DataAccessKey (ASCII):  3 x Const. DataAccessKey (each 24 ASCII characters + 6 BTR built-in)
					case 72:	// 1 x 72 byte key
						parts.Add(key.Substring(0, 36));
						parts.Add(key.Substring(36));
						break;
					case 88:	// 1 x 88 byte key
						parts.Add(key.Substring(0, 44));
						parts.Add(key.Substring(44));
						break;
					case 90:	// 3 x 30 byte key
						parts.Add(key.Substring(0, 30));
						parts.Add(key.Substring(30, 30));
						parts.Add(key.Substring(60));
						break;
					default:
						parts.Add(key);
						break;
				}
			}
			return parts.ToArray();
		}
		#endregion
		#region Capture Methods

		/// <summary>
		/// Scans with full visible light through CaptureImage and gives the result to the crop
		/// object as its background reference. It assumes m_CropRotateDeskew exists, which both
		/// callers check through the Cropping.UseDevice setting. Failures are logged and the old
		/// background is kept.
		/// </summary>
		private void CaptureBackgroundImage()
		{
			Log.Debug("ARHReader:  Entering CaptureBackgroundImage");
			
			Stopwatch timeInProc = Stopwatch.StartNew();
			
			try
			{
				RawImage rawImage = CaptureImage(Light.VisFull);
				if (rawImage == null)
				{
					Log.Debug("ARHReader:  No background image captured");
					return;
				}
				using (rawImage)
				{
					using (FastBitmap image = GetBitmapFromImage(rawImage))
					{
						m_CropRotateDeskew.ProcessBackgroundImage(image);
					}
				}
			}
			catch (Exception x)
			{
				Log.Warning(x, "ARHReader:  Error capturing background image");
			}
			
			timeInProc.Stop();
			Log.Debug("ARHReader:  Exiting CaptureBackgroundImage, elapsed = {0} ms", timeInProc.ElapsedMilliseconds);
		}

		/// <summary>
		/// All three waits share one 200 second budget measured from tickCount. For example, if
		/// device tasks take 50 seconds, image tasks may wait at most 150, and a negative remainder
		/// is clamped to zero. After the waits it fires any missing MRZ event, then the location
		/// image and CaptureCompleted unless the document was canceled. It always resets the crop
		/// object and the MRZ flag.
		/// </summary>
		private void CaptureComplete()
		{
			Log.Debug("ARHReader:  Entering CaptureComplete");
			
			Stopwatch timeInProc = Stopwatch.StartNew();

			// Implementation Notes
			// CaptureComplete waits for device and processing threads to complete and then
			// fires the various events that are dependent on image processing
			
			try
			{
				// Wait for pending device tasks to be processed
				TimeSpan timeout = TimeSpan.FromSeconds(200); // the maximum is the capture complete event timeout
				int tickCount = Environment.TickCount;
				lock (m_DeviceTasks)
				{
					if (m_DeviceTasks.Count > 0)
					{
						// The list lock is held during the wait, so a CaptureImage that tries to
						// record a new device task blocks until this wait ends.
						if (!WaitHandle.WaitAll(m_DeviceTasks.Select(it=>it.Signal).ToArray(), timeout))
						{
							Log.Warning("ARHReader:  Timeout exceeded waiting for queued device tasks");
						}
						timeout = TimeSpan.FromSeconds(200) - TimeSpan.FromMilliseconds(Environment.TickCount - tickCount);
						// Each list is cleared once waited on, so handles from this capture are
						// never waited on again by the next capture.
						m_DeviceTasks.Clear();
					}
				}

				// Wait for pending image-processing tasks to be processed
				lock (m_ImageProcessingTasks)
				{
					if (m_ImageProcessingTasks.Count > 0)
					{
						if (!WaitHandle.WaitAll(m_ImageProcessingTasks.Select(it=>it.Signal).ToArray(), timeout > TimeSpan.Zero ? timeout : TimeSpan.Zero))
						{
							Log.Warning("ARHReader:  Timeout exceeded waiting for queued image processing tasks");
						}						
						timeout = TimeSpan.FromSeconds(200) - TimeSpan.FromMilliseconds(Environment.TickCount - tickCount);
						m_ImageProcessingTasks.Clear();
					}
				}
				
				// Fire any remaining data captured events
				if (m_Settings.ReadMrz && !m_MrzDataCaptured)
				{
					// When the device reads MRZ but no read succeeded, an MRZ event with null data
					// is still fired, because OnCaptureDataAsync skipped the MRZ request.
					FireDataCapturedEvent(new DataCapturedEventArgs(this, ReaderDataType.MRZ, "MRZ", null, DeviceName));
				}
				lock (m_ContactlessChipTasks)
				{
					if (m_ContactlessChipTasks.Count > 0)
					{
						// The remaining budget is recomputed just before the chip wait, since
						// firing the MRZ event above also takes time.
						timeout = TimeSpan.FromSeconds(200) - TimeSpan.FromMilliseconds(Environment.TickCount - tickCount);
						if (!WaitHandle.WaitAll(m_ContactlessChipTasks.Select(it=>it.Signal).ToArray(), timeout > TimeSpan.Zero ? timeout : TimeSpan.Zero))
						{
							Log.Warning("ARHReader:  Timeout exceeded waiting for queued contactless chip tasks");
						}
						timeout = TimeSpan.FromSeconds(200) - TimeSpan.FromMilliseconds(Environment.TickCount - tickCount);
						m_ContactlessChipTasks.Clear();
					}
				}
				
				Log.Debug("ARHReader:  Queued capture complete task timeout remaining = {0} ms", (timeout > TimeSpan.Zero ? timeout : TimeSpan.Zero).TotalMilliseconds);
				
				// Fire events
				if (!IsDocumentCanceled)
				{
					// A location image is fired only with software cropping, and only when the
					// crop object has one to give.
					if (m_CropRotateDeskew != null)
					{
						// Get location image
						FastBitmap image = m_CropRotateDeskew.GetLocationImage();
						if (image != null)
						{
							FireLocationImageCapturedEvent(new LocationImageCapturedEventArgs(this, CurrentSide, image));
						}
					}
					FireCaptureCompletedEvent();
				}
			}
			catch (Exception x)
			{
				Log.Warning(x, "ARHReader:  Error firing capture completed event");
			}
			
			// Reset members
			if (m_CropRotateDeskew != null)
			{
				// Runs even after an exception, so the crop object and the MRZ flag never carry
				// over into the next capture.
				m_CropRotateDeskew.Reset();
			}
			m_MrzDataCaptured = false;
			
			timeInProc.Stop();
			Log.Debug("ARHReader:  Exiting CaptureComplete, elapsed = {0} ms", timeInProc.ElapsedMilliseconds);
		}
		
		/// <summary>
		/// Scans with the given light on the device worker and returns the page image, cropped by
		/// the device when so configured. It returns null when the device lacks the light or the
		/// library throws. A library error whose message contains "Device is disconnected" also
		/// closes the reader.
		/// </summary>
		private RawImage CaptureImage(Light light)
		{
			Log.Debug("ARHReader:  Entering CaptureImage({0})", light);

			Stopwatch watch = Stopwatch.StartNew();

			RawImage image = null;
			try
			{
				// A light the scanner does not list is skipped quietly, which leaves the result
				// null.
				if (m_Device.Scanner.Info.GetLights().Contains(light))
				{
					// Use separate light for enhanced UV if configured
					Light lightToUse = (m_Settings.EnableEnhancedUV && light == Light.UvFull ? Light.EUvA : light);
					
					// Scan with the selected light
					DocScannerTask task = new DocScannerTask();
					task.Add(lightToUse);
										
					// Execute the scan on the device thread and wait for it
					lock (m_DeviceTasks)
					{
						// QueueTaskAndWait blocks until Scan has set m_Page, and the returned
						// handle is kept so CaptureComplete can also wait on it.
						m_DeviceTasks.Add(m_DeviceWorker.QueueTaskAndWait(new Action<DocScannerTask>(Scan), task));
					}

					// Retrieve image
					if (m_Settings.Cropping.UseDevice)
					{
						// The image is selected with the light actually scanned, so an enhanced UV
						// request reads the EUvA image rather than the full UV one.
						image = m_Page.Select(lightToUse).DocView().GetImage();
					}
					else
					{
						image = m_Page.Select(lightToUse).GetImage();
					}
				}
			}
			catch (Pr22_Exceptions.General x)
			{
				Log.Warning(x, "ARHReader:  Error capturing image");

                // If device not connected, close the device to update status
                if(x.Message.Contains("Device is disconnected"))
                {
					OnClose();
                }
            }
			
			watch.Stop();

			Log.Debug("ARHReader:  Exiting CaptureImage, elapsed = {0} ms", watch.ElapsedMilliseconds);
			
			return image;
		}			

		/// <summary>
		/// Always scans the front page position and replaces m_Page with the result.
		/// </summary>
		private void Scan(DocScannerTask task)
		{
			// Scan
			m_Page = m_Device.Scanner.Scan(task, PagePosition.Front);
		}
		
		/// <summary>
		/// A disconnect error is only logged; the chip reference is cleared either way, so ReadChip
		/// then sends null data until OpenChip connects again.
		/// </summary>
		private void CloseChip()
		{
			Log.Debug("ARHReader:  Entering CloseChip");

			Stopwatch timeInProc = Stopwatch.StartNew();

			try
            {
                if (m_ContactlessChip != null)
                {
                    m_ContactlessChip.Disconnect();
                }
            }
			catch (Pr22_Exceptions.General x)
			{
				Log.Warning(x, "ARHReader:  Error closing chip");
			}
			m_ContactlessChip = null;
			
			timeInProc.Stop();
			Log.Debug("ARHReader:  Exiting CloseChip, elapsed = {0} ms", timeInProc.ElapsedMilliseconds);
		}
		
		/// <summary>
		/// Card and SmartCard count as present and also set DocumentInReader. Every other state
		/// returns false without changing DocumentInReader.
		/// </summary>
		private bool GetDocumentPresent()
		{
			bool found = false;
			
			if(m_PresenceState == PresenceState.Card ||
				m_PresenceState == PresenceState.SmartCard)
			{
				DocumentInReader = true;
				found = true;
			}

			return found;
		}

		/// <summary>
		/// Loads every file whose extension appears in the semicolon list, for example "cer;cvcert"
		/// gives the patterns "*.cer" and "*.cvcert". A .cvcert file is loaded together with a
		/// .pkcs8 file of the same name when one exists. A failing file is logged and skipped, and
		/// a missing directory loads nothing.
		/// </summary>
		private void LoadCertificateFiles()
		{
			Log.Debug("ARHReader:  Entering LoadCertificateFiles");
			
			Stopwatch timeInProc = Stopwatch.StartNew();

			try
			{
				DirectoryInfo directory = new DirectoryInfo(m_Settings.CertificateDirectory);
				if (directory.Exists)
				{
					// Parse certificate types
					string[] types = m_Settings.CertificateTypes.Split(';');
					
					// Enumerate certificate types
					foreach (string type in types)
					{
						// Read the specified certificate data
						FileInfo[] files = directory.GetFiles(string.Format("*.{0}", type));
						foreach (FileInfo file in files)
						{
							string privateKeyFile = null;
							if (string.Compare (file.Extension, ".cvcert", true) == 0)
							{
								// Use private key to support terminal authentication
								privateKeyFile = Path.ChangeExtension(file.FullName, "pkcs8");
								if (!System.IO.File.Exists(privateKeyFile))
								{
									privateKeyFile = null;
								}
							}
							try
							{
								Log.Debug("ARHReader:  Loading certificate file '{0}'", file.FullName);
								BinData file_BinData = new BinData().Load(file.FullName);
								if (privateKeyFile == null)
								{
									m_Device.CertificateManager.Load(file_BinData);
								}
								else
								{
									m_Device.CertificateManager.Load(file_BinData, new BinData().Load(privateKeyFile));
								}
							}
							catch (Pr22_Exceptions.General x)
							{
								Log.Warning(x, "ARHReader:  Error loading certificate file '{0}'", file.FullName);
							}
						}
					}
				}
			}
			catch (Exception x)
			{
				Log.Warning(x, "ARHReader:  Error loading certificates");
			}
			
			timeInProc.Stop();
			Log.Debug("ARHReader:  Exiting LoadCertificateFiles, elapsed = {0} ms", timeInProc.ElapsedMilliseconds);
		}
		
		/// <summary>
		/// Captures one image on the caller's thread, tries MRZ reading where it applies, and
		/// queues processing. TaskInfo is a struct, so the queued task gets its own copy, including
		/// the captured image reference.
		/// </summary>
		private void OnCaptureImage(TaskInfo info)
		{
			if (IsDocumentCanceled)
			{
				return;
			}
			
			// Capture image
			Light light = GetDeviceLight(info.Lighting);
			if (light != Light.Null)
			{
				info.Image = CaptureImage(light);

				// Read MRZ data
				if (info.Image != null && m_Settings.ReadMrz && !m_MrzDataCaptured)
				{
					// MRZ is read from full visible images on either side, but from infrared
					// images only on the front.
					if (light == Light.VisFull || (info.Side == DocumentSide.Front && light == Light.Ir))
					{
						ReadMrz(light);
					}
				}
			}
			
			// Cancel is checked again because a scan or MRZ read may take long enough for the
			// document to be canceled meanwhile.
			if (!IsDocumentCanceled)
			{
				// Process image
				lock (m_ImageProcessingTasks)
				{
					m_ImageProcessingTasks.Add(m_ImageProcessingWorker.QueueTask(new Action<TaskInfo>(OnProcessImage), info));
				}
			}
		}

		/// <summary>
		/// Applies the adjustment for the image's light spectrum, crops or converts it, and fires
		/// the image event even when no image was captured or processing failed. In both cases the
		/// event carries a null bitmap.
		/// </summary>
		private void OnProcessImage(TaskInfo info)
		{
			// Check cancel
			if (IsDocumentCanceled)
			{
				return;
			}
			
			// Process image
			FastBitmap image = null;
			if (info.Image != null)
			{
				using (info.Image)
				{
					image = ProcessImage(info.Image, m_Settings.ImageAdjustments[info.Lighting.Spectrum]);
				}
			}
			
			// Fire event
			FireImageCapturedEvent(new ImageCapturedEventArgs(this, info.Side, info.Lighting, info.Settings, image, DeviceName));
			
			// Dispose
			if (info.Image != null)
			{
				info.Image.Dispose();
			}
			
		}
		
		/// <summary>
		/// Connects to the first card of the first chip reader and runs the authentication sequence
		/// that the library reports, step by step. Application selection and active authentication
		/// need no key. BAC and SAC need the data access key, and the remaining steps use the
		/// connected chip. A failed BAC or SAC ends the sequence. Any unexpected exception is
		/// logged and leaves the chip as it stands.
		/// </summary>
		private void OpenChip()
		{
			// Check cancel
			if (IsDocumentCanceled)
			{
				return;
			}
			
			Log.Debug("ARHReader:  Entering OpenChip");
			
			Stopwatch timeInProc = Stopwatch.StartNew();
			
			try
			{
				// At the moment, can only have a single chip reader device connected at any time so can simply choose the first
				ECard chip = null;
				if (m_Device.Readers.Count > 0)
				{
					ECardReader reader = m_Device.Readers[0];
					if (reader.GetCards().Count > 0)
					{
						chip = reader.ConnectCard(0);
					}
				}
				
				if (chip != null)
				{
					// Authenticate
					
					AuthProcess next = chip.GetNextAuthentication(false);
					while (next != AuthProcess.None)
					{
						Log.Debug("ARHReader:  Begin Authenticate({0})", next);
						
						ChipResult result = ChipResult.NotDone;
						// Application selection
						if (next == AuthProcess.ApplicationSelection)
						{
							try
							{
								// The first application the chip lists is selected; with none
								// listed, id 0 is used.
								int appId = 0;
								if (chip.Applications.Count > 0)
								{
									appId = (int) chip.Applications[0];
								}
								chip.Authenticate(next, null, appId);
								result = ChipResult.Success;
							}
							catch (Pr22_Exceptions.General x)
							{
								Log.Warning(x, "ARHReader:  Authenticate({0}) error ({1}).", next, (Pr22_Exceptions.ErrorCodes) x);
								result = ChipResult.Failure;
							}
							
						}
						// Active authentication on the connected chip
						else if (next == AuthProcess.ActiveAuthentication)
						{
							try
							{
								chip.Authenticate(next, null, 0);
								// m_ContactlessChip is only set after an authentication succeeds,
								// and later steps and every ReadChip depend on it.
								m_ContactlessChip = chip;
								result = ChipResult.Success;
							}
							catch (Pr22_Exceptions.General x)
							{
								Log.Warning(x, "ARHReader:  Authenticate({0}) error ({1}).", next, (Pr22_Exceptions.ErrorCodes) x);
								result = ChipResult.Failure;
							}
						}
						// Use 3-c extended access control
						else if (next == AuthProcess.BasicAccessControl || next == AuthProcess.SupplementalAccessControl)
						{
							int id = 1; // ID = 1 DataAccessKey(MRZ) & ID = 2 DataAccessKey(CAN)
							try
							{
								// Try without prompt in case application already handled UI
								if (m_DataAccessKeyEvent.WaitOne(TimeSpan.FromSeconds(10), false) && !string.IsNullOrEmpty(m_DataAccessKey))
								{
									// This first attempt only uses a key that arrives within 10
									// seconds without prompting. Any error here is swallowed and
									// leaves the result NotDone, which leads to the prompted
									// attempt below.
									BinData password = new BinData().SetString(m_DataAccessKey);
									chip.Authenticate(next, password, id);
									m_ContactlessChip = chip;
									result = ChipResult.Success;
								}
							}
							catch
							{
							}
							
							// The prompted attempt fires ExternalInputRequired and waits another
							// 10 seconds, so a key can take up to 20 seconds in total. Success
							// clears the stored key. Failure prompts again and disconnects the
							// chip.
							if (result == ChipResult.NotDone)
							{
								// Event document manager to get the password from the user
								FireExternalInputRequiredEvent(new ExternalInputRequiredEventArgs(this, ExternalInputType.DataAccessKeyRequired));
								if (m_DataAccessKeyEvent.WaitOne(TimeSpan.FromSeconds(10), false) && !string.IsNullOrEmpty(m_DataAccessKey))
								{
									try
									{
										BinData password = new BinData().SetString(m_DataAccessKey);
										chip.Authenticate(next, password, id);
										m_ContactlessChip = chip;
										m_DataAccessKey = null;
										result = ChipResult.Success;
									}
									catch (Pr22_Exceptions.General x)
									{
										Log.Warning(x, "ARHReader:  Authenticate({0}) error ({1}).", next, (Pr22_Exceptions.ErrorCodes) x);
										result = ChipResult.Failure;
										// Disconnect so not to be part of the file list.
										FireExternalInputRequiredEvent(new ExternalInputRequiredEventArgs(this, ExternalInputType.DataAccessKeyRequired));
										chip.Disconnect();
									}
								}
								else
								{
									Log.Debug("ARHReader:  Timeout exceeded waiting for data access key");
								}
							}

							switch (next)
							{
								case AuthProcess.BasicAccessControl:
									m_BasicAccessControlResult = result;
									break;
								case AuthProcess.SupplementalAccessControl:
									m_SupplementalAccessControlResult = result;
									break;
							}
							
							// This break leaves the authentication loop, so no later step runs.
							// ReadChip then sends null data if m_ContactlessChip was never set.
							if (result == ChipResult.Failure)
							{	// If failure, abort chip reading
								break;
							}
						}
						else	// No user input required
						{
							try
							{
								// When no earlier step connected a chip, the same not-found
								// exception the library would raise is thrown, so the catch below
								// records this step as failed.
								if (m_ContactlessChip == null)
								{
									Pr22.Exceptions.General.ThrowException(Pr22_Exceptions.ErrorCodes.ENTRY_NOT_FOUND, "Entry not found[prrfid] No such card!");
								}
								else
								{
									m_ContactlessChip.Authenticate(next, null, 0);
									result = ChipResult.Success;
								}
							}
							catch (Pr22_Exceptions.General x)
							{
								// Passive authentication reports problems as an exception with a
								// warning list. Ignored warnings leave the result as is, revoked
								// or expired certificates give Success unless Failure is already
								// set, and integrity or format warnings give Failure. For example,
								// [DS_EXPIRED, HASH_CHECK] ends as Failure, and [DS_NOTFOUND]
								// alone stays NotDone.
								if (next == AuthProcess.PassiveAuthentication)
								{
									// Process warnings
									Variant root = chip.Info.ToVariant();
									Variant authWarnings = root.GetChild((int)PR_VAR_ID_PA_WARNINGS.PRV_PA_WARNLIST, 0);
									// The warning list is read from the chip's info tree as a
									// child with the warning-list id; each item's ID selects a
									// case below.
									for (int j = 0; j < (int) authWarnings.NItems; j++)
									{
										Variant item = authWarnings[j];
										PR_VAR_ID_PA_WARNINGS id = (PR_VAR_ID_PA_WARNINGS) item.ID;
										string warn = item.ToString();
										Log.Warning("ARHReader:  Passive authentication warning ({0}): {1}", id, warn);
										switch (id)
										{
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_DS_NOTFOUND:
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_DS_DATE_INVALID:
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_DS_DATE_RANGE:
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_CS_NOTFOUND:
												// Ignore these warnings
												break;

											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_DS_REVOKED:
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_DS_EXPIRED:
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_CS_EXPIRED:
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_CS_REVOKED:
												// Accept unless already failed
												if (result == ChipResult.Failure)
												{
													break;
												}
												result = ChipResult.Success;
												break;
												
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_UNKNOWN_DG:
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_DG_MISSING:
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_DG_HASH_MISSING:
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_COM_FORMAT:
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_HASH_CHECK:
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_COM_MISSING:
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_DS_WRONG_SIGNATURE:
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_AUTHKEYID_FORMAT:
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_AUTHKEYID_MISSING:
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_CS_WRONG_SIGNATURE:
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_SOD_MISSING:
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_SOD_FORMAT:
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_SOD_SIGNATURE_MISSING:
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_SOD_HASH_CHECK:
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_SOD_HASH_NOTFOUND:
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_SOD_WRONG_SIGNATURE:
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_SOD_SIGNEDDATA_MISSING:
											case PR_VAR_ID_PA_WARNINGS.PRV_PA_WARN_CHAIN_DIFFERENT_ISSUER:
												// Treat as error
												result = ChipResult.Failure;
												break;
											default:
												Log.Warning("ARHReader:  Unsupported passive authentication warning code");
												break;
										}
									}
								}
								else
								{
									Log.Warning(x, "ARHReader:  Authenticate({0}) error ({1}).", next, (Pr22_Exceptions.ErrorCodes) x);
									result = ChipResult.Failure;
								}
							}
							
							// Results of the steps handled in this branch are stored by type. A
							// step type with no field is only logged, so its result is not kept.
							switch (next)
							{
								case AuthProcess.ActiveAuthentication:
									m_ActiveAuthenticationResult = result;
									break;
								case AuthProcess.ChipAuthentication:
									m_ChipAuthenticationResult = result;
									break;
								case AuthProcess.PassiveAuthentication:
									m_PassiveAuthenticationResult = result;
									break;
								case AuthProcess.TerminalAuthentication:
									m_TerminalAuthenticationResult = result;
									break;
								default:
									Log.Warning("ARHReader:  Authentication ({0}) not supported", next);
									break;
							}
						}
						
						Log.Debug("ARHReader:  End Authenticate({0}), result={1}", next, result);
						
						// Goto next authentication
						next = chip.GetNextAuthentication(true);
					}
				}
			}
			catch (Exception x)
			{
				Log.Warning(x, "ARHReader:  Error opening chip");
			}
			
			timeInProc.Stop();
			Log.Debug("ARHReader:  Exiting OpenChip, elapsed = {0} ms", timeInProc.ElapsedMilliseconds);
		}

		/// <summary>
		/// Runs every three seconds on the device thread. TryEnter skips the check while another
		/// thread holds the lock. Nothing is done while the reader is not open or is Active;
		/// otherwise a device without a positive device number is closed.
		/// </summary>
		private void PollingWorker_Poll(object sender, EventArgs e)
		{
			Log.Internal("ARHReader:  Entering PollingWorker_Poll");
			
			if (Monitor.TryEnter(this))
			{
				try
				{
					if (DeviceStatus != DeviceStatus.Open || IsReaderState(DocumentReaderState.Active))
					{
						return;
					}
					if (!isDeviceConnected())
					{
						Close();
					}
				}
				finally
				{
					Monitor.Exit(this);
				}
			}
			
			Log.Internal("ARHReader:  Exiting PollingWorker_Poll");
		}


		/// <summary>
		/// Applies color adjustments unless the adjustment is null or default, then crops or
		/// plainly converts the image. Any exception is logged and gives a null bitmap, which
		/// OnProcessImage still reports.
		/// </summary>
		private FastBitmap ProcessImage(RawImage image, ARHImageAdjustment adjustment)
		{
			Log.Debug("ARHReader:  Entering ProcessImage");
			
			Stopwatch timeInProc = Stopwatch.StartNew();
			
			FastBitmap bitmap = null;
			try
			{
				// Apply adjustments
				if (adjustment != null && !adjustment.IsDefault)
				{
					image = image.AdjustColor((float) adjustment.Contrast, (float) adjustment.Brightness, (float) adjustment.Saturation, (float) adjustment.Gamma, ColorAdjustFlags.BrightnessBasic | ColorAdjustFlags.ContrastBasic);
				}
				
				if (m_CropRotateDeskew != null)
				{
					using (FastBitmap image2 = GetBitmapFromImage(image))
					{
						bitmap = m_CropRotateDeskew.Execute(image2);
					}
				}
				else
				{
					bitmap = GetBitmapFromImage(image);
				}
			}
			catch (Exception x)
			{
				Log.Warning(x, "ARHReader:  Error processing image");
			}
			
			timeInProc.Stop();
			Log.Debug("ARHReader:  Exiting ProcessImage, elapsed = {0} ms", timeInProc.ElapsedMilliseconds);
			
			return bitmap;
		}

		/// <summary>
		/// Parses an identifier such as "ContactlessChip_DG2" into a data group, reads its file
		/// from the authenticated chip and fires one ContactlessCard event. That event fires in
		/// every case, with null data when no chip is connected, the identifier is malformed, or an
		/// optional group is not in the manifest.
		/// </summary>
		private void ReadChip(string dataIdentifier)
		{
			// Check cancel
			if (IsDocumentCanceled)
			{
				return;
			}

			Log.Debug("ARHReader:  Entering ReadChip({0})", dataIdentifier);

			Stopwatch timeInProc = Stopwatch.StartNew();
			
			ChipData chipData = null;

			try
			{
				if (m_ContactlessChip != null)
				{
					// Get data group
					string[] split = dataIdentifier.Split('_');
					// An identifier such as "ContactlessChip_DG_1" splits into three parts and
					// throws; the outer catch logs it and a null-data event still fires.
					if (split.Length != 2)
					{
						throw new CaldaVelException("Data identifier [{0}] is not in expected format", dataIdentifier);
					}
					ChipDataGroup dataGroup = (ChipDataGroup) Enum.Parse(typeof (ChipDataGroup), split[1]);
					
					try
					{
						// EF.SOD (mandatory)
						if (dataGroup == ChipDataGroup.SOD
						    // DGs (optional)
						    || dataGroup == ChipDataGroup.CardAccess
						    || dataGroup == ChipDataGroup.CardSecurity
						    || dataGroup == ChipDataGroup.ChipSecurity
						    || (m_ContactlessChipManifest != null && m_ContactlessChipManifest.Contains(dataGroup)))
						{
							// Read file
							int fileId = GetDataGroupFileId(dataGroup);
							Pr22.ECardHandling.File file = FindFile(fileId);
							BinData binData = m_ContactlessChip.GetFile(file);
							chipData = new ChipData(dataGroup, ChipResult.Success, binData.ToByteArray(), m_ContactlessChipEncStandard);
							
							// Cache manifest data group
							if (dataGroup == ChipDataGroup.SOD)
							{
								ChipFieldInfo manifestField = chipData.Fields.SingleOrDefault(it=>it.Type == ChipField.Manifest && it.Value != null);
								if (manifestField != null)
								{
									m_ContactlessChipManifest = (ChipDataGroup[]) manifestField.Value;
								}
								// At the time the SOD is read, the chip-encoding
								// standard is determined and can therefore be cached
								m_ContactlessChipEncStandard= chipData.chipEncodingStandard;
							}
						}
					}
					catch (Pr22_Exceptions.General x)
					{
						// File may not exist
						Log.Debug(x, "ARHReader:  Error reading RFID file ({0}).", (Pr22_Exceptions.ErrorCodes) x);
						// A file the chip lacks or refuses gives a Failure result rather than null
						// data.
						chipData = new ChipData(dataGroup, ChipResult.Failure);
					}
					
					// Cache authentication result
					if (chipData != null)
					{
						switch (dataGroup)
						{
							case ChipDataGroup.SOD:                            
								// Single throws when the ChipData has no entry of that
								// authentication type; the outer catch logs it and the event still
								// carries the chip data.
								chipData.Authentications.Single(it => it.Type == ChipAuthentication.BasicAccessControl).Result = m_BasicAccessControlResult;
								chipData.Authentications.Single(it => it.Type == ChipAuthentication.SupplementalAccessControl).Result = m_SupplementalAccessControlResult;
								break;
							case ChipDataGroup.CardSecurity:
								chipData.Authentications.Single(it => it.Type == ChipAuthentication.TerminalAuthentication).Result = m_TerminalAuthenticationResult;
								break;
							case ChipDataGroup.DG14:
								chipData.Authentications.Single(it => it.Type == ChipAuthentication.ChipAuthentication).Result = m_ChipAuthenticationResult;
								break;
							case ChipDataGroup.DG15:
								chipData.Authentications.Single(it => it.Type == ChipAuthentication.ActiveAuthentication).Result = m_ActiveAuthenticationResult;
								break;
							case ChipDataGroup.ChipSecurity:
								chipData.Authentications.Single(it => it.Type == ChipAuthentication.PassiveAuthentication).Result = m_PassiveAuthenticationResult;
								break;
						}
					}
				}
			}
			catch (Exception x)
			{
				Log.Warning(x, "ARHReader:  Error reading chip({0})", dataIdentifier);
			}
			finally
			{
				FireDataCapturedEvent(new DataCapturedEventArgs(this, ReaderDataType.ContactlessCard, dataIdentifier, chipData, DeviceName));
			}
			timeInProc.Stop();
			Log.Debug("ARHReader:  Exiting ReadChip, elapsed = {0} ms", timeInProc.ElapsedMilliseconds);
		}			

		/// <summary>
		/// Holds lock(this) for the whole read, so concurrent calls run one after another and the
		/// flag check skips any later duplicate. It does its own front scan with the given light on
		/// the calling thread, analyzes the MRZ field and fires the MRZ event. The data is null
		/// when the read fails or is empty. A failed read leaves the flag false, so the next
		/// matching image tries again.
		/// </summary>
		private void ReadMrz(Light light)
		{
			lock (this)
			{
				if (m_MrzDataCaptured)
				{
					return;
				}
				
				// Check cancel
				if (IsDocumentCanceled)
				{
					return;
				}
				
				Log.Debug("ARHReader:  Entering ReadMrz({0})", light);

				Stopwatch timeInProc = Stopwatch.StartNew();
				
				byte[] mrzData = null;

				try
				{
					// Scan the page with the given light
					DocScannerTask task = new DocScannerTask();
					task.Add(light);
					Page page = m_Device.Scanner.Scan(task, PagePosition.Front);
					
					EngineTask engineTask = new EngineTask();
					engineTask.Add(FieldSource.MrzCams, FieldId.Mrz);
					Document document = m_Device.Engine.Analyze(page, engineTask);
					
					// The raw MRZ string is sent as ASCII bytes; characters outside ASCII become
					// question marks under that encoding.
					mrzData = System.Text.Encoding.ASCII.GetBytes(document.GetField(FieldSource.MrzCams, FieldId.Mrz).GetRawStringValue());
					
					m_MrzDataCaptured = true;
				}
				catch (Pr22_Exceptions.General x)
				{
					Log.Warning(x, "ARHReader:  Error reading MRZ");
				}
				finally
				{
					FireDataCapturedEvent(new DataCapturedEventArgs(this, ReaderDataType.MRZ, "MRZ", mrzData != null && mrzData.Length > 0 ? mrzData : null, DeviceName));
				}
				timeInProc.Stop();
				Log.Debug("ARHReader:  Exiting ReadMrz, elapsed = {0} ms", timeInProc.ElapsedMilliseconds);
			}
		}

		/// <summary>
		/// Carries one capture request from OnCaptureImageAsync to the image worker; Image is
		/// filled by OnCaptureImage and disposed after processing.
		/// </summary>
		private struct TaskInfo
		{
			public DocumentSide Side;
			public DocumentLighting Lighting;
			public DocumentCaptureSettings Settings;
			public RawImage Image;
		}
		
		/// <summary>
		/// The LED is looked up again on each call, and the call does nothing when no LED is
		/// returned.
		/// </summary>
		private void SetStatusLed(StatusLed.Color color)
		{
			StatusLed statusLed = GetGlobalStatusLed(m_Device.Peripherals);
			if (statusLed != null)
			{
				statusLed.Turn(color);
			}
		}
		
		private bool isDeviceConnected()
		{
			return m_DeviceNumber > 0;
		}		
		
		/// <summary>
		/// The device number from the connection event is the only input to isDeviceConnected.
		/// </summary>
		private void onConnection(object o, Pr22.Events.ConnectionEventArgs e)
		{
			m_DeviceNumber = e.DeviceNumber;
		}
		
		/// <summary>
		/// Records every presence state, but acts only while detection is enabled and the lock is
		/// free. An insert in InsertDetect waits the capture delay and fires DocumentInserted. A
		/// removal in RemoveDetect refreshes the background and fires DocumentRemoved. Each event
		/// fires with the lock released, so handlers on other threads can call methods that take
		/// this lock. Errors are swallowed, and the final Exit balances the TryEnter.
		/// </summary>
		private void onPresenceStateChanged(object o, Pr22.Events.DetectionEventArgs e)
		{
			m_PresenceState = e.State;

            if (m_detectionInitialized == false)
            {
                if (m_PresenceState == PresenceState.Card ||
                    m_PresenceState == PresenceState.SmartCard ||
                    m_PresenceState == PresenceState.Nodocument)
                {
                    m_detectionInitialized = true;
                }         
			}

			// if Detection is enabled handle the presence state change
			if (m_DocDetectionEnabled && Monitor.TryEnter(this))
			{
				try
				{
					switch (m_PresenceState)
					{
						case PresenceState.Card:
						case PresenceState.SmartCard:
							if (IsReaderState(DocumentReaderState.InsertDetect))
							{
								m_DocDetectionEnabled = false;
								// Implement capture delay
								if (m_Settings.CaptureDelay > 0)
								{
									// The capture delay is slept while the lock is still held, so
									// polling and state changes wait during it.
									Thread.Sleep(m_Settings.CaptureDelay);
								}
								// Fire event
							    Monitor.Exit(this);
								try
								{
									FireDocumentInsertedEvent();
							    }
							    finally
							    {
								    Monitor.Enter(this);
							    }
                                // The state is checked again after the event, because a handler
                                // may already have changed it while the lock was released.
                                if (AutoDocumentDetect && IsReaderState(DocumentReaderState.InsertDetect))
                                {
                                    SetReaderState(DocumentReaderState.InsertDetect, DocumentReaderState.RemoveDetect);
                                }
							}
							break;
						case PresenceState.Nodocument:						
							if (IsReaderState(DocumentReaderState.RemoveDetect))
							{
								m_DocDetectionEnabled = false;
								// A new background is captured only with software cropping and
								// only when the document was not a transmitted-light document.
								if (!m_Settings.Cropping.UseDevice && !IsDocumentTx)
								{
									CaptureBackgroundImage();
								}
							    Monitor.Exit(this);
							    try
							    {
									FireDocumentRemovedEvent();
							    }
							    finally
							    {
								    Monitor.Enter(this);
							    }
                                if (AutoDocumentDetect && IsReaderState(DocumentReaderState.RemoveDetect))
                                {
                                    SetReaderState(DocumentReaderState.RemoveDetect, DocumentReaderState.InsertDetect);
                                }
							    SetStatusLed(StatusLed.Color.Off);
							}
							break;
					}
				}
				catch
				{                    
				}
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Compares each chip file's id with the requested one, converting ids of 1000 and above
		/// first. A missing id throws ENTRY_NOT_FOUND, which ReadChip turns into a Failure result.
		/// </summary>
		private Pr22.ECardHandling.File FindFile(int fileId)
		{
			int index = m_ContactlessChip.Files.FindIndex(f => 
			{
				if (f.Id >= 1000)
				{	// CVCard fileId compatibility
					f = m_ContactlessChip.ConvertFileId(f);
				}
				return f.Id == fileId;
			});
			if (index == -1)
			{
				Pr22.Exceptions.General.ThrowException(Pr22_Exceptions.ErrorCodes.ENTRY_NOT_FOUND, string.Format("File of ID {0} is not found.", fileId));
			}
			
			return m_ContactlessChip.Files[index];
		}

		// Retrieves the status LED through the non-public accessor of the peripherals object
		private StatusLed GetGlobalStatusLed(Peripherals per)
		{
			// GetMethod returns null when the peripherals type has no such non-public instance
			// method, and the Invoke call then throws.
			MethodInfo method = per.GetType().GetMethod("GetGlobalStatusLed", BindingFlags.NonPublic | BindingFlags.Instance);
			return (StatusLed)method.Invoke(per, null);
		}

		// Free-run modes
		public enum PR_FREERUNMODE
		{
			PR_FRMODE_NULL			= 0,
			PR_FRMODE_PREVIEWLIGHT	= 1,		
			PR_FRMODE_UVLEDWARMING	= 2,
			PR_FRMODE_TESTDOCUMENT	= 4,
		};

		public enum PR_VAR_ID_PA_WARNINGS
		{	// Warning codes of PassiveAuthentication
			/// <summary>
			/// The warning-list id selects the list in the chip info tree; each later member is one
			/// above the previous and is compared with the IDs of the list items.
			/// </summary>
			PRV_PA_WARNLIST                    = -799473664,
			PRV_PA_WARN_UNKNOWN_DG             = -799473663,
			PRV_PA_WARN_DG_MISSING             = -799473662,
			PRV_PA_WARN_DG_HASH_MISSING        = -799473661,
			PRV_PA_WARN_COM_FORMAT             = -799473660,
			PRV_PA_WARN_HASH_CHECK             = -799473659,
			PRV_PA_WARN_COM_MISSING            = -799473658,
			PRV_PA_WARN_DS_NOTFOUND            = -799473657,
			PRV_PA_WARN_DS_DATE_INVALID        = -799473656,
			PRV_PA_WARN_DS_DATE_RANGE          = -799473655,
			PRV_PA_WARN_DS_REVOKED             = -799473654,
			PRV_PA_WARN_DS_EXPIRED             = -799473653,
			PRV_PA_WARN_DS_WRONG_SIGNATURE     = -799473652,
			PRV_PA_WARN_AUTHKEYID_FORMAT       = -799473651,
			PRV_PA_WARN_AUTHKEYID_MISSING      = -799473650,
			PRV_PA_WARN_CS_NOTFOUND            = -799473649,
			PRV_PA_WARN_CS_EXPIRED             = -799473648,
			PRV_PA_WARN_CS_REVOKED             = -799473647,
			PRV_PA_WARN_CS_WRONG_SIGNATURE     = -799473646,
			PRV_PA_WARN_SOD_MISSING            = -799473645,
			PRV_PA_WARN_SOD_FORMAT             = -799473644,
			PRV_PA_WARN_SOD_SIGNATURE_MISSING  = -799473643,
			PRV_PA_WARN_SOD_HASH_CHECK         = -799473642,
			PRV_PA_WARN_SOD_HASH_NOTFOUND      = -799473641,
			PRV_PA_WARN_SOD_WRONG_SIGNATURE    = -799473640,
			PRV_PA_WARN_SOD_SIGNEDDATA_MISSING = -799473639,
			PRV_PA_WARN_CHAIN_DIFFERENT_ISSUER = -799473638,
		}

	}
	#endregion
}
#pragma warning restore 1591
