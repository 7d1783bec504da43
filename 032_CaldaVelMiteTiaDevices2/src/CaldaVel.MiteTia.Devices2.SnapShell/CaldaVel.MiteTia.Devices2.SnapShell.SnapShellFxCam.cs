/*
 * Wraps one scanner camera behind a command interface, a shared device worker thread and a
 * document-detection helper. The constructor puts a keep-alive polling worker and a delegate
 * worker on the thread and builds the detector. Init then checks the scanner, loads settings,
 * reads the camera type, serial and IR/UV capabilities, creates image polling workers for the
 * supported channels and starts the thread. Scan jobs run through a planner that SetupScanJobs
 * builds over the delegate worker, and WaitJobsReady and SetupImgPreprocJobs need that planner to
 * exist. Callers learn of document state changes and failed keep-alive checks through two events.
 */
using System;
using System.Text;
using CaldaVel.Common;
using CaldaVel.Common.Threading;

namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    class SnapShellFxCam : ISnapShellFxCam, IDisposable
    {
        public const string ThreadName = "SnapShell Device Thread";
        public const string KeepAlivePollingWorkerName = "Keep Alive Polling Worker";
        public const string DelegateWorkerName = "SnapShell Delegare Worker";
        public const string IrImgPollingWorkerName = "IR Image Polling Worker";
        public const string UvImgPollingWorkerName = "UV Image Polling Worker";

        /// <summary>
        /// KeepAliveTimeout goes to the factory as the keep-alive worker's polling value, the same
        /// parameter that takes ImgReadyEventPollingInterval for the image workers.
        /// </summary>
        public const int KeepAliveTimeout = 2500;
        public const int IsCameraValidRequestTimeout = 300;
        public const int DeviceThreadStopTimeout = 10 * 1000;
        public const int ImgReadyEventPollingInterval = 25;

        internal enum ImageMode
        {
            NormalT = 0,
            BarcodeT = 1,
            IrdT = 2,
            UvlT = 3,
            NormalT90 = 4,
            NormalBkT = 5,
            IrdBkT = 6,
            TransT = 7,
            WithHologramT = 8,
            WithHologramBkT = 9,
            UvlBkT = 10,
            TransBkT = 11
        };

        /// <summary>
        /// Values come from an integer cast of GetCamType, so member order sets the numeric codes:
        /// NON_OBBETRO_APP is 0 and OBBETRO_IDR_APP is 2. Reordering members changes the mapping.
        /// </summary>
        internal enum CamTypes
        {
            NON_OBBETRO_APP,
            OBBETRO_FDA_APP,
            OBBETRO_IDR_APP,
            OBBETRO_WMD_APP,
            OBBETRO_TWN_APP,				
            OBBETRO_PASS_APP,	
            OBBETRO_CLBS_APP,	
            OBBETRO_ROW_APP,
            OBBETRO_LIGHT,					
            OBBETRO_IDR_72_APP,
            OBBETRO_IDR_72_DUAL,		
            OBBETRO_PASS_72_DUAL,		
            OBBETRO_IDR_72_DPLX,
            OBBETRO_IDR_ECON_E1,
            OBBETRO_IDR_ECON_DPLX_E2,
            OBBETRO_PASS_ECON_E3,
            OBBETRO_PASS_ECON_RFID_E4
        };

        protected ISnapShellClntCmd m_Cmd;

        private string location;
        private string m_Name;
        private int m_CamIdx;
        private byte[] m_SnapSerial;
        private int m_HwType;
        private CamTypes m_CamType;
        private CamInfo m_CamInfoFront;
        private bool m_bIr = true;
        private bool m_bUv = true;
        private bool m_bAutoDetect;

        private ISnapShellDocDetect m_DocDetect;

        private IAssignableWorkerThread m_DevThread = null;
        private PollingWorker m_KeepAlivePollWorker = null;
        private PollingWorker m_IrImgPollWorker = null;
        private PollingWorker m_UvImgPollWorker = null;

        private ISnapShellImgCollector m_VisImgClctr = null;
        private ISnapShellImgCollector m_IrImgClctr = null;
        private ISnapShellImgCollector m_UvImgClctr = null;
        private readonly DelegateWorker m_DeviceWorker;
        private ISnapShellScanPlanner m_Planner = null;

        /// <summary>
        /// Both events start with an empty delegate, so they can be raised without a null check
        /// when nobody has subscribed.
        /// </summary>
        public event UpdateDocumentStateHandler DocumentStateChanged = delegate { };
        public event CameraDisonnectedHandler CameraDisconnected = delegate { };

        /// <summary>
        /// Reached only through the AutoDetectEnabled setter when the value changes, so the
        /// detector is not started or stopped twice for the same state.
        /// </summary>
        void ToggleAutoDetect(bool bEnable)
        {
            SnapShellGrabModes mode = bEnable ? SnapShellGrabModes.LIBACU_ACU_DOCUMET_DETECT | SnapShellGrabModes.LIBACU_ACU_NORMAL : SnapShellGrabModes.LIBACU_ACU_NORMAL;
            m_Cmd.SetCamMode((int) mode);
            m_bAutoDetect = bEnable;
            if(bEnable) m_DocDetect.Start();
            else m_DocDetect.Stop();
        }

        void UpdateDocumentState(DocumentReaderState state)
        {   DocumentStateChanged(state);
        }

        /// <summary>
        /// Only five camera types get a name. Any other type throws out of Init after LoadSettings
        /// has run, and m_CamType is then left unchanged.
        /// </summary>
        void BuildFriendlyName()
        {
            m_HwType = m_Cmd.GetHwType();
            CamTypes camType = (CamTypes) m_Cmd.GetCamType();
            
            switch (camType)
            {
                case CamTypes.OBBETRO_IDR_APP:
                    m_Name = "SnapShell IDR"; // IDR
                    break;
                case CamTypes.OBBETRO_IDR_72_APP:
                    m_Name = "SnapShell R2"; // R2
                    break;
                case CamTypes.OBBETRO_IDR_72_DUAL:
                    m_Name = "SnapShell R3"; // R3
                    break;
                case CamTypes.OBBETRO_PASS_APP:
                    m_Name = "SnapShell Passport"; // Passport
                    break;
                case CamTypes.OBBETRO_PASS_72_DUAL:
                    m_Name = "SnapShell Dual Passport"; // Dual
                    break;
                default: 
                    throw new CaldaVelException("SnapShellReader: Unhandled camera type: {0}", camType);
            }
            m_CamType = camType;
        }

        /// <summary>
        /// Must run after IrSupported and UvSupported are loaded from CamInfo. Example: an
        /// OBBETRO_IDR_72_APP reporting both channels gets UV forced off, gets an IR worker only,
        /// and sends SetExtractIrUv(true, false).
        /// </summary>
        void InitIrUv()
        {
            if(m_CamType == CamTypes.OBBETRO_IDR_72_APP || m_CamType == CamTypes.OBBETRO_IDR_APP)
            {
                this.UvSupported = false;
            }
            
            if(this.IrSupported) m_IrImgPollWorker = SnapShellFactory.Instance.MakePollingWorker(IrImgPollingWorkerName, ImgReadyEventPollingInterval);
            if(this.UvSupported) m_UvImgPollWorker = SnapShellFactory.Instance.MakePollingWorker(UvImgPollingWorkerName, ImgReadyEventPollingInterval);

            m_Cmd.SetExtractIrUv(this.IrSupported, this.UvSupported);
        }

        /// <summary>
        /// Runs on every keep-alive poll. Any result other than 1 raises CameraDisconnected, and it
        /// does so again on each later failing poll until the worker is suspended or removed.
        /// </summary>
        void KeepAlive(object sender, EventArgs e)
        {   
            var res = m_Cmd.IsScannerValid(SnapShellFxCam.IsCameraValidRequestTimeout);
            if (res != 1) 
            {
                Log.Debug("SnapShell: KeepAlive res={0}, fire CameraDisconnected for camera {1}", res, this.CamIdx);
                this.CameraDisconnected();
            }
        }

        /// <summary>
        /// The thread is not started here. Init starts it, so the registered workers run only after
        /// a successful Init.
        /// </summary>
        public SnapShellFxCam(string location, int camIdx, ISnapShellClntCmd cmd, IAssignableWorkerThread thrd)
        {
            ISnapShellFactory factory = SnapShellFactory.Instance;
            this.Location = location;
            this.CamIdx = camIdx;
            this.m_Cmd = cmd;
            this.m_DevThread = thrd;
            
            this.m_KeepAlivePollWorker = factory.MakePollingWorker(KeepAlivePollingWorkerName, KeepAliveTimeout);
            this.m_KeepAlivePollWorker.Poll += this.KeepAlive;
            this.m_DevThread.Add(this.m_KeepAlivePollWorker);

            this.m_DeviceWorker = factory.MakeDelegateWorker(DelegateWorkerName);
            this.m_DevThread.Add(this.m_DeviceWorker);

            this.m_DocDetect = factory.MakeSnapShellDocDetect(cmd, UpdateDocumentState, thrd);
        }

        public int CamIdx
        {
            get { return this.m_CamIdx; }
            set { this.m_CamIdx = value; }
        }

        public string Location
        {
            get { return this.location;}
            set { this.location = value; }
        }

        public string Name { get { return this.m_Name; } }
        public bool UvSupported { get { return this.m_bUv; } set { this.m_bUv = value; } }
        public bool IrSupported { get { return this.m_bIr; } set { this.m_bIr = value; } }
        /// <summary>
        /// The setter ignores a value equal to the current one. Otherwise it switches the camera
        /// mode and the detector together.
        /// </summary>
        public bool AutoDetectEnabled { get { return this.m_bAutoDetect; } set { if(this.m_bAutoDetect != value) ToggleAutoDetect(value); } }
        /// <summary>
        /// Returns an empty string until Init has read the serial. The bytes are decoded as UTF-8.
        /// </summary>
        public string SnapSerial { get { return this.m_SnapSerial == null ? "" : Encoding.UTF8.GetString(this.m_SnapSerial); } }
        public string HwType { get { return this.m_HwType.ToString(); } }
        public ISnapShellImgCollector WhiteImgCollector { get { return this.m_VisImgClctr; }  set { this.m_VisImgClctr = value; }  }  
        public ISnapShellImgCollector IrImgCollector { get { return this.m_IrImgClctr; } set { this.m_IrImgClctr = value; }  }
        public ISnapShellImgCollector UvImgCollector { get { return this.m_UvImgClctr; } set { this.m_UvImgClctr = value; }  }

        public int Init()
        {
            // Waits with 300000 (5 * 60 * 1000), far longer than the 300 used per keep-alive
            // check. A result below 1 is a failure: CAM_FALSE becomes CAM_ERR_NOT_INIT, other
            // codes are returned unchanged, and the thread is not started.
            var err = this.m_Cmd.IsScannerValid(5 * 60 * 1000);
            if(err < 1)
	            return err == SnapShellErrDef.CAM_FALSE ? SnapShellErrDef.CAM_ERR_NOT_INIT : err;

            err = 0;
            this.m_Cmd.LoadSettings();

            this.BuildFriendlyName();
            this.m_SnapSerial = this.m_Cmd.GetSnapSerial();
            CamInfo foo = null;
            // Only the front CamInfo is kept. The second one is discarded.
            this.m_Cmd.GetCamInfo(out this.m_CamInfoFront, ref foo);
            this.IrSupported = this.m_CamInfoFront.m_bIrSupported;
            this.UvSupported = this.m_CamInfoFront.m_bUvGenerated;
            this.InitIrUv();

            // Started only after every worker is registered and IR/UV setup is finished.
            this.m_DevThread.Start();

            UpdateDocumentState(DocumentReaderState.Idle);

            return err;
        }

        public int Close()
        {
            var err = 0;

            // Removing the keep-alive worker first stops it from polling, and perhaps raising
            // CameraDisconnected, while the device shuts down.
            m_DevThread.Remove(m_KeepAlivePollWorker);

            m_DocDetect.Stop();

            m_DevThread.Stop(DeviceThreadStopTimeout, true);

            return err;
        }

        /// <summary>
        /// Drops the tasks queued on the delegate worker, just as ClearJobs does, and always
        /// reports 0.
        /// </summary>
        public int Cancel()
        {
            this.m_DeviceWorker.Clear();
            return 0;
        }

        public int Trigger()
        {
            // A negative index from the command layer becomes an exception. Any other value is
            // returned as the scan index.
            int idx = m_Cmd.ScanBmpFile();
            if (idx < 0) 
            {
                throw new CaldaVelException("SnapShell: Trigger failed to run ScanBmpFile cmd");
            }
            return idx;
        }

        /// <summary>
        /// Each call builds a new planner that replaces the previous one, and the returned list is
        /// that planner's job list.
        /// </summary>
        public System.Collections.Generic.IList<IDelegateTask> SetupScanJobs(System.Action<IDelegateTask> taskCompleteCallback)
        {
            m_Planner = SnapShellFactory.Instance.MakeSnapShellScanPlanner(this, m_DeviceWorker);
            m_Planner.SetScanJob(taskCompleteCallback);
            return m_Planner.JobList;
        }

        /// <summary>
        /// Returns false if SetupScanJobs has never been called.
        /// </summary>
        public bool WaitJobsReady()
        {
           return (m_Planner == null ? false : m_Planner.WaitEnqueueAllJobs()) ;
        }

        public void ClearJobs()
        {
            this.m_DeviceWorker.Clear();
        }

        /// <summary>
        /// Without a planner the request is logged and dropped, so SetupScanJobs has to run first.
        /// </summary>
        public void SetupImgPreprocJobs(ImagePreProcHandler preProcHdlr, object[] PreProcArgs, System.Action<IDelegateTask> taskCompleteCallback)
        {
            if(m_Planner == null)
            {
                Log.Warning("SnapShell no planner to set image pre-processing job"); 
                return;
            }

            m_Planner.SetImgPreProcJobs(preProcHdlr, PreProcArgs, taskCompleteCallback);         
        }

        /// <summary>
        /// Pauses only the keep-alive polling. Document detection is paused separately by
        /// SuspendDocDetectPolling.
        /// </summary>
        public void Suspend()
        {
            m_KeepAlivePollWorker.Suspend();
        }

        public void SuspendDocDetectPolling()
        {   m_DocDetect.Suspend();
        }

        public void Resume()
        {
            m_KeepAlivePollWorker.Resume();
        }

        public void ResumeDocDetectPolling()
        {   m_DocDetect.Resume();
        }

        /// <summary>
        /// The thread reference is set to null after disposal, so a later call skips it.
        /// </summary>
        public void Dispose()
        {
            m_DocDetect.Dispose();
            if (m_DevThread != null)
            {
                m_DevThread.Dispose();
                m_DevThread = null;
            }
        }
  }
}
