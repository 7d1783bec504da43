/*
 * Presents a SnapShell camera as an image-only, single-sided document reader. OnOpen loads
 * settings, opens and initializes the camera, wires its disconnect and document-state events, and
 * starts a capture-complete worker thread; OnClose reverses this. A static open-reader count makes
 * device enumeration report nothing while any reader is open. A capture runs OnBeginCapture, then
 * one OnCaptureImageAsync per requested image, then OnEndCapture, which queues
 * FireCaptureCompleted on the worker. That method waits for the camera's jobs and tasks before
 * raising completion and resuming document-detect polling. The task list and expected-task count
 * are shared by these steps and by CheckTaskError, and both reset them to empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.Devices2.SnapShell;
using CaldaVel.Common;
using CaldaVel.Common.Devices2;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Threading;

namespace CaldaVel.MiteTia.Devices2
{
	[global::System.Reflection.Obfuscation(Exclude = true )]
	public class SnapShellReader : DocumentReaderImpl
	{
		#region Constants

		public const string ImgProcThreadName = "SnapShell Image Processing Thread";
		public const string ImgProcWorkerName = "SnapShell Image Processing Worker";
		public const string CaptureCompleteThreadName = "SnapShell Capture Complete Thread";
		public const string CaptureCompleteWorkerName = "SnapShell Capture Complete Worker";
		/// <summary>
		/// Upper bound FireCaptureCompleted waits for every device task signal before it clears the
		/// camera's jobs.
		/// </summary>
		public static readonly TimeSpan CaptureCompleteTimeout = TimeSpan.FromSeconds(15);

		#endregion

		#region Private Fields

		/// <summary>
		/// Shared by all instances. It is incremented only on a successful open and decremented
		/// only by the instance that incremented it (see m_DeviceCounted), so a failed open never
		/// lowers it.
		/// </summary>
		private static int m_openDevices = 0;

		private ISnapShellReaderSettings m_Settings = SnapShellFactory.Instance.MakeSnapShellReaderSettings();

		private bool m_AlertIndicator;
		private ISnapShellFxCam m_Cam;

		/// <summary>
		/// Tasks returned by SetupScanJobs. FireCaptureCompleted waits on their Signal handles, and
		/// the list is emptied on completion or on any task error.
		/// </summary>
		private IList<IDelegateTask> m_DeviceTasks = new List<IDelegateTask>();

		/// <summary>
		/// Scan tasks + 1, plus one each for IR and UV support, plus one per image request.
		/// Example: 3 tasks, IR supported, UV not, two image requests gives 3+1+1+2 = 7. Reset to 0
		/// by CheckTaskError and FireCaptureCompleted.
		/// </summary>
		private int m_NumExpectedTasks;

		private IAssignableWorkerThread m_CompleteThread;
		private readonly DelegateWorker m_CompleteWorker;
		private IDelegateTask m_CompleteTask;
		/// <summary>
		/// Re-entry guard for OnClose, which can be reached again through Close while a close is
		/// already running.
		/// </summary>
		private bool m_DeviceClosing;
		private bool m_DeviceCounted;

		#endregion

		#region Construct/Destruct

		/// <summary>
		/// The worker is attached here, but the thread starts only in OnOpen after the camera
		/// opens.
		/// </summary>
		public SnapShellReader()
		{
			Log.Debug("SnapShellReader construct");
			SensorType = SensorType.Document;
			MeasuredResolution = true;

			m_CompleteThread = SnapShellFactory.Instance.MakeAssignableWorkerThread(CaptureCompleteThreadName);
			m_CompleteWorker = SnapShellFactory.Instance.MakeDelegateWorker(CaptureCompleteWorkerName);
			m_CompleteThread.Add(m_CompleteWorker);
		}

		#endregion

		#region DocumentReaderImpl Members

		protected override ReaderDataType GetSupportedDataTypes()
		{
			Log.Debug("SnapShellReader: ReaderDataType is always Image only");
			return ReaderDataType.Image;
		}

		protected override bool GetCalibrationRequired()
		{
			Log.Debug("SnapShellReader: GetCalibrationRequired is always false");
			return false;
		}

		/// <summary>
		/// Without a camera this reports false and logs a warning instead of throwing.
		/// </summary>
		protected override bool GetAutoDocumentDetect()
		{
			var res = false;
			if (m_Cam != null)
			{
				res = m_Cam.AutoDetectEnabled;
			}
			else
			{
				Log.Warning("SnapShellReader: GetAutoDocumentDetect is called for non-existing camera");
			}

			return res;
		}

		protected override void SetAutoDocumentDetect(bool autoDocumentDetect)
		{
			Log.Debug("SnapShellReader: Entering SetAutoDocumentDetect, value = {0}", autoDocumentDetect);
			var sw = Stopwatch.StartNew();

			if (m_Cam != null)
			{
				m_Cam.AutoDetectEnabled = autoDocumentDetect;
			}
			else
			{
				Log.Warning("SnapShellReader: SetAutoDocumentDetect is called for a non-existing camera");
			}

			sw.Stop();
			Log.Debug("SnapShellReader: Exiting SetAutoDocumentDetect, value = {0}, elapsed = {1} ms", autoDocumentDetect, sw.ElapsedMilliseconds);
		}

		protected override bool GetAlertIndicator()
		{
			return m_AlertIndicator;
		}

		/// <summary>
		/// Only stored and returned by GetAlertIndicator; nothing here sends it to the camera.
		/// </summary>
		protected override void SetAlertIndicator(bool value)
		{
			Log.Debug("SnapShellReader: SetAlertIndicator {0}", value);
			m_AlertIndicator = value;
		}

		protected override bool GetDuplexEnabled()
		{
			Log.Debug("SnapShellReader: GetDuplexEnabled is always false");
			return false;
		}

		protected override bool GetDuplexSupported()
		{
			Log.Debug("SnapShellReader: GetDuplexSupported is always false");
			return false;
		}

		protected override void SetDuplexEnabled(bool duplexEnabled)
		{
			Log.Debug("SnapShellReader: SetDuplexEnabled {0} not supported", duplexEnabled);
		}

		protected override void OnCancelDocument()
		{
			Log.Debug("SnapShellReader: Entering OnCancelDocument");
			var sw = Stopwatch.StartNew();

			Log.Debug("SnapShellReader: OnCancelDocument is not implemented");

			sw.Stop();
			Log.Debug("SnapShellReader: Exiting OnCancelDocument, elapsed = {0} ms", sw.ElapsedMilliseconds);
		}

		protected override void OnBeginDocument()
		{
			Log.Debug("SnapShellReader: OnBeginDocument, set DocumentReaderState.Active ");
			UpdateDocumentState(DocumentReaderState.Active);
		}

		protected override void OnEndDocument()
		{
			Log.Debug("SnapShellReader: OnEndDocument");
			UpdateDocumentState(DocumentReaderState.Idle);

			// Assumes an open camera; polling suspended in OnBeginCapture is also resumed here
			// when the document ends.
			m_Cam.ResumeDocDetectPolling();
		}

		protected override void OnBeginCapture()
		{
			Log.Debug("SnapShellReader: Entering OnBeginCapture");
			var sw = Stopwatch.StartNew();

			lock (m_DeviceTasks)
			{
				// Replaces the list with this capture's scan jobs. When it comes back empty,
				// m_NumExpectedTasks keeps its previous value.
				m_DeviceTasks = m_Cam.SetupScanJobs(CheckTaskError);
				if (m_DeviceTasks.Count > 0)
				{
					m_NumExpectedTasks = m_DeviceTasks.Count + 1;
					if (m_Cam.IrSupported) { m_NumExpectedTasks++; }
					if (m_Cam.UvSupported) { m_NumExpectedTasks++; }
				}
			}

			// Document-detect polling stays off from here until the completion task or
			// OnEndDocument resumes it.
			m_Cam.SuspendDocDetectPolling();

			sw.Stop();
			Log.Debug("SnapShellReader: Exiting OnBeginCapture, elapsed = {0} ms", sw.ElapsedMilliseconds);
		}

		protected override void OnEndCapture()
		{
			Log.Debug("SnapShellReader: Enterning OnEndCapture");
			var sw = Stopwatch.StartNew();

			// Completion runs on the worker thread so this returns at once. Exceptions are logged,
			// not propagated, and polling resumes only after the completion event fires without
			// throwing.
			m_CompleteTask = m_CompleteWorker.QueueTask((Action)(() =>
				{
					try
					{
						this.FireCaptureCompleted();
						m_Cam.ResumeDocDetectPolling();
					}
					catch (Exception ex)
					{
						Log.Warning(ex, "SnapShellReader: Error firing capture completed");
					}
				}));
			sw.Stop();
			Log.Debug("SnapShellReader: Exiting OnEndCapture, elapsed = {0} ms", sw.ElapsedMilliseconds);

		}

		/// <summary>
		/// Any two lightings count as equal.
		/// </summary>
		protected override bool OnCompareLighting(DocumentLighting lighting1, DocumentLighting lighting2)
		{
			Log.Warning("SnapShellReader: OnCompareLighting, always return true");
			return true;
		}

		protected override FastBitmap OnCaptureImage(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings)
		{
			// Only the asynchronous capture path is supported.
			throw new NotSupportedException();
		}

		protected override void OnCaptureImageAsync(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings)
		{
			Log.Debug("SnapShellReader: Entering OnCaptureImageAsync, side = {0}, lighting = {1}", side, lighting);
			var sw = Stopwatch.StartNew();

			// The argument array follows CaptureImageAsyncImpl's parameter order (side, lighting,
			// settings), and CheckTaskError handles the job's errors.
			m_Cam.SetupImgPreprocJobs(CaptureImageAsyncImpl, new object[] { side, lighting, settings }, CheckTaskError);

			m_NumExpectedTasks++;

			sw.Stop();
			Log.Debug("SnapShellReader: Exiting OnCaptureImageAsync, side = {0}, lighting = {1}, elapsed = {2} ms", side, lighting, sw.ElapsedMilliseconds);

		}

		protected override object OnCaptureData(ReaderDataType dataType, string dataIdentifier)
		{
			throw new NotSupportedException();
		}

		protected override void OnCaptureDataAsync(ReaderDataType dataType, string dataIdentifier)
		{
			Log.Debug("SnapShellReader: Entering OnCaptureDataAsync, dataType = {0}, dataIdentifier = {1}", dataType, dataIdentifier);
			var sw = Stopwatch.StartNew();

			Log.Debug("SnapShellReader: unsupported data capture requested, dataType = {0}, dataIdentifier = {1}", dataType, dataIdentifier);
			// Every data request is answered at once with a DataCaptured event carrying null data.
			FireDataCapturedEvent(new DataCapturedEventArgs(this, dataType, dataIdentifier, null, DeviceName));

			sw.Stop();
			Log.Debug("SnapShellReader: Exiting OnCaptureDataAsync, elapsed = {0} ms", sw.ElapsedMilliseconds);

		}

		protected override void OnSetDataAccessKey(string key)
		{
			Log.Debug("SnapShellReader: OnSetDataAccessKey, key '{0}' is ignored now", key);
		}

		protected override void OnReaderStateChanged(DocumentReaderState oldState, DocumentReaderState newState)
		{
			Log.Debug("SnapShellReader: OnReaderStateChanged from {0}, to {1}", oldState, newState);
		}

		protected override bool OnIsLicensed()
		{
			return true;
		}

		/// <summary>
		/// Returns null while any reader is open. Returns an empty array when no device location is
		/// found or that location already has a camera open. Otherwise returns the single location.
		/// </summary>
		protected override string[] OnEnumerateDevices(XmlElement deviceSettings)
		{
			if (m_openDevices > 0) return null;
			ISnapShellSetupDiWrap shellSetupWrap = SnapShellFactory.Instance.MakeSnapShellSetupDiWrap();

			var ret = new string[1];
			ret[0] = shellSetupWrap.GetSnapShellDeviceLocation();
			if (ret[0] == null) 
			{
				ret = new string[0];
			}
			else if (SnapShellCtl.Instance.GetCamByLocation(ret[0]) != null)
			{
				ret = new string[0];
			}

			return ret;
		}

		protected override void OnOpen(string deviceName, XmlElement deviceSettings)
		{
			Log.Debug("SnapShellReader: OnOpen({0}) ...", deviceName);
			var sw = Stopwatch.StartNew();

			// Stays Closed unless the camera opens; a failed open goes through OnClose, which sets
			// Closed again.
			DeviceStatus = DeviceStatus.Closed;
			LoadDeviceSettings(deviceSettings);

			SetLastDeviceError(null);
			// A second attempt is made only when the first returns null.
			m_Cam = SnapShellCtl.Instance.Open(deviceName, m_Settings);
			if (m_Cam == null)
			{
				m_Cam = SnapShellCtl.Instance.Open(deviceName, m_Settings);
			}

			if (m_Cam != null)
			{
				this.InitCam();

				m_CompleteThread.Start();

				DeviceStatus = DeviceStatus.Open;
				m_openDevices++;
				m_DeviceCounted = true;
			}
			else
			{
				OnClose();
			}

			sw.Stop();
			Log.Debug("SnapShellReader: OnOpen [{0} ms]", sw.ElapsedMilliseconds);
		}

		protected override void OnClose()
		{
			if (m_DeviceClosing)
			{
				Log.Debug("SnapShellReader: Avoiding duplicate OnClose access");
				return;
			}

			m_DeviceClosing = true;

			Log.Debug("SnapShellReader: OnClose() ...");
			var sw = Stopwatch.StartNew();

			// Queued completion work is discarded before the thread is stopped, so a pending
			// FireCaptureCompleted does not run after close.
			m_CompleteWorker.Clear();
			m_CompleteThread.Stop(10000, true);

			try
			{
				if (m_Cam != null)
				{
					m_Cam.DocumentStateChanged -= UpdateDocumentState;
					m_Cam.CameraDisconnected -= CameraDisconnected;
				}
				// Only an open reader is returned to Idle, so a failed open raises no state
				// change.
				if (this.DeviceStatus == DeviceStatus.Open)
				{
					UpdateDocumentState(DocumentReaderState.Idle);
				}
				SnapShellCtl.Instance.Close(m_Cam);
			}
			catch (Exception ex)
			{
				// Close errors are rethrown wrapped, while the finally block still resets the
				// guard, status and open count.
				throw new CaldaVelException(ex, "SnapShell: Error closing the device");
			}
			finally
			{
				m_DeviceClosing = false;
				DeviceStatus = DeviceStatus.Closed;
				if (m_DeviceCounted)
				{
					m_openDevices--;
					m_DeviceCounted = false;
				}
				sw.Stop();
				Log.Debug("SnapShellReader: OnClose [{0} ms]", sw.ElapsedMilliseconds);
			}

		}

		protected override void OnSuspend()
		{
			Log.Debug("SnapShellReader: Entering OnSuspend");
			var sw = Stopwatch.StartNew();

			if (m_Cam != null)
			{
				m_Cam.Suspend();
			}
			else
			{
				Log.Debug("SnapShellReader: Suspend for a non-existing camera");
			}

			sw.Stop();
			Log.Debug("SnapShellReader: Exiting OnSuspend, elapsed = {0} ms", sw.ElapsedMilliseconds);
		}

		protected override void OnResume()
		{
			Log.Debug("SnapShellReader: Entering OnResume");
			var sw = Stopwatch.StartNew();

			if (m_Cam != null)
			{
				m_Cam.Resume();
			}
			else
			{
				Log.Debug("SnapShellReader: Resume for a non-existing camera");
			}

			sw.Stop();
			Log.Debug("SnapShellReader: Exiting OnResume, elapsed = {0} ms", sw.ElapsedMilliseconds);
		}

		#endregion

		#region Private Methods

		private void LoadDeviceSettings(XmlElement deviceSettings)
		{
			try
			{
				var rootNode = SnapShellFactory.Instance.MakeConfigurationNode(deviceSettings);
				var href = rootNode.GetString("@href", string.Empty);
				if (!(string.IsNullOrEmpty(href)))
				{
					Log.Debug("SnapShellReader: Loading reader configuration, filename = {0}", AbsolutePath.GetAbsolutePath(href));
					var cfg = Configuration.LoadFile(href);
					m_Settings.LoadConfigData(cfg.RootNode);
				}
			}
			catch (Exception ex)
			{
				throw new CaldaVelException(ex, "SnapShellReader:  Error loading reader configuration file");
			}
		}


		/// <summary>
		/// On a task error it logs the task's state, records the device error, and empties the task
		/// list and count so FireCaptureCompleted has nothing left to wait on.
		/// </summary>
		private void CheckTaskError(IDelegateTask task)
		{
			if (task.Error != null)
			{
				Log.Error(task.Error, task.State == null ? string.Empty : task.State.ToString());
				SetLastDeviceError(task.Error);
				lock (m_DeviceTasks)
				{
					m_DeviceTasks.Clear();
					m_NumExpectedTasks = 0;
				}
			}
		}

		private void InitCam()
		{
			// Handlers are attached before Init. Name, model and serial are set only when Init
			// returns 0.
			m_Cam.CameraDisconnected += CameraDisconnected;
			m_Cam.DocumentStateChanged += UpdateDocumentState;

			if (m_Cam.Init() == 0)
			{
				SetDeviceName(m_Cam.Name);
				SetDeviceModel(m_Cam.HwType);
				SetDeviceSerialNumber(m_Cam.SnapSerial);
			}
		}

		/// <summary>
		/// A repeat of the current state is ignored under the lock; events are raised after the
		/// lock is released. InsertDetect means the reader now waits for an insert, so it reports a
		/// removal, and RemoveDetect reports an insertion. Other states only update the reader
		/// state.
		/// </summary>
		private void UpdateDocumentState(DocumentReaderState eState)
		{
			lock (this)
			{
				if (IsReaderState(eState))
				{
					Log.Debug("SnapShellReader: UpdateDocumentState ignore the same state: {0}", eState);
					return;
				}
				SetReaderState(DocumentReaderState.Any, eState);
			}

			switch (eState)
			{
				case DocumentReaderState.InsertDetect:
					FireDocumentRemovedEvent();
					break;

				case DocumentReaderState.RemoveDetect:
					FireDocumentInsertedEvent();
					break;
			}
		}

		/// <summary>
		/// Takes the same lock as UpdateDocumentState and closes only an open reader, so a
		/// disconnect after close does nothing.
		/// </summary>
		private void CameraDisconnected()
		{
			lock (this)
			{
				if (this.DeviceStatus == DeviceStatus.Open)
				{
					this.Close();
				}
			}
		}


		/// <summary>
		/// Raises exactly one ImageCaptured event per call on every path. The image is null when
		/// the light is unsupported or the collector is not ready within 30000 ms.
		/// </summary>
		private void CaptureImageAsyncImpl(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings)
		{
			Log.Debug("SnapShellReader: Entering CaptureImageAsyncImpl, side = {0}, lighting = {1}", side, lighting);
			var sw = Stopwatch.StartNew();
			
			ISnapShellImgCollector imgCollector = null;
			// the camera sees the front only: a back has no image (each front collector gives its image once)
			if (side == DocumentSide.Front && lighting.Axis == DocumentLighting.LightAxis.Vertical)
			{
				switch (lighting.Spectrum)
				{
					case DocumentLighting.LightSpectrum.Infrared:
						imgCollector = m_Cam.IrImgCollector;
						break;
					case DocumentLighting.LightSpectrum.Ultraviolet:
						imgCollector = m_Cam.UvImgCollector;
						break;
					case DocumentLighting.LightSpectrum.White:
						imgCollector = m_Cam.WhiteImgCollector;
						break;
					default:
						imgCollector = null;
						break;
				}
			}
			if (imgCollector != null)
			{
				if (imgCollector.Ready.WaitOne( 30000 ))
				{

					FastBitmap fbm = imgCollector.Image;
					// Portrait images are turned to landscape, e.g. 1200x1600 becomes 1600x1200.
					// The source is disposed only when rotation returned a new bitmap.
					if ( fbm.Height > fbm.Width )
					{
						CaldaVel.Common.Imaging.ImageOperations.Rotate90 op = new CaldaVel.Common.Imaging.ImageOperations.Rotate90( 90 );
						FastBitmap dstFbm = null;
						op.Execute( fbm, ref dstFbm );
						if ( dstFbm != null )
						{
							fbm.Dispose();
							fbm = dstFbm;
						}


					}
					FireImageCapturedEvent(new ImageCapturedEventArgs(this, side, lighting, settings, fbm, m_Cam.Name));
				}
				else
				{
					Log.Debug("SnapShellReader: wait for {0} timed out", lighting);
					FireImageCapturedEvent(new ImageCapturedEventArgs(this, side, lighting, settings, null, m_Cam.Name));
				}
			}
			else
			{
				Log.Debug("SnapShellReader: CaptureImageAsyncImpl unsupported light {0}", lighting);
				FireImageCapturedEvent(new ImageCapturedEventArgs(this, side, lighting, settings, null, m_Cam.Name));
			}

			sw.Stop();
			Log.Debug("SnapShellReader: Exiting CaptureImageAsyncImpl, side = {0}, lighting = {1}, elapsed = {2} ms", side, lighting, sw.ElapsedMilliseconds);
		}

		/// <summary>
		/// Under the task lock it waits for the camera's jobs, then for all task signals up to
		/// CaptureCompleteTimeout, clearing the camera's jobs on timeout. It then empties the task
		/// list and count and raises the completion event outside the lock.
		/// </summary>
		private void FireCaptureCompleted()
		{
			
			Log.Debug("SnapShellReader: Entering FireCaptureCompleted, DeviceTasks={0}", m_DeviceTasks.Count);
			var sw = Stopwatch.StartNew();

			var timeout = CaptureCompleteTimeout;
			lock (m_DeviceTasks)
			{
				if (!m_Cam.WaitJobsReady())
				{
					Log.Warning("SnapShellReader: FireCaptureCompleted, failed on WaitJobsReady");
				}

				Log.Debug("SnapShellReader: FireCaptureCompleted, DeviceTasks={0}", m_DeviceTasks.Count);
				if (m_DeviceTasks.Count > 0 && !System.Threading.WaitHandle.WaitAll(m_DeviceTasks.Select( it => it.Signal ).ToArray(), timeout))
				{
					Log.Warning("SnapShellReader: Timeout exceeded waiting for queued device tasks to complete");
					m_Cam.ClearJobs();
				}
				m_DeviceTasks.Clear();
				m_NumExpectedTasks = 0;
			}

			Log.Debug("SnapShellReader: call FireCaptureCompletedEvent");
			FireCaptureCompletedEvent();

			sw.Stop();
			Log.Debug("SnapShellReader: Exiting FireCaptureCompleted, elapsed={0} ms", sw.ElapsedMilliseconds);
		}

		#endregion

		#region Dispose

		/// <summary>
		/// Fields are nulled after disposal, so a second Dispose skips the thread and the camera.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			if (m_CompleteThread != null)
			{
				m_CompleteThread.Dispose();
				m_CompleteThread = null;
			}

			if (m_Cam != null)
			{
				m_Cam.Dispose();
				m_Cam = null;
			}
		}

		#endregion
	}
}
