using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using Cam = CaldaVel.MiteTia.Devices2.SnapShell.ISnapShellFxCam;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using System.Management;
using CaldaVel.Common.Threading;

namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    /// <summary>
    /// Raised by the camera when a keep-alive validity check does not return 1.
    /// </summary>
    internal delegate void CameraDisonnectedHandler();

    internal interface IMemoryMappedFileWrapper : IDisposable
    {
        void OpenOrCreate(string Name, int Size);
        byte[] Read(int size, int offset = 0);
        int Write(byte[] buf, int pos = 0);
    }

    internal interface IMutexWrapper : IDisposable
    {
        bool Acquire(int timeout = -1);
        void Release();
    }

    internal interface IProcessWrap : IDisposable
    {
        void KillAndWait();
    }

    ///<summary>
    /// Maintains a list of SnapShell camera objects registered with the SnapServer system
    ///</summary>
    internal interface ISnapShellCatalog
    {
        ISnapShellFxCam AddCam(string location, int snapSrvIdx);
        ISnapShellFxCam GetCamByIdx(int idx);
        ISnapShellFxCam GetCamByLocation(string location);
        bool RemoveCameraByIdx(int idx);
        int Count();
    }

    ///<summary>
    /// Facade interface for SnapServer commands to be processed by a client.
    ///</summary>
    internal interface ISnapShellClntCmd
    {
        // Normal Commands
        int BackupTmpImages();
        int ButtonCancel(bool bVal);
        int Calibrate();
        int GetAppType();
        int GetCamCfg(out int mode, out int res, out int color, out int height, out int width);
        /// <summary>
        /// The back camera info is passed by ref, and callers may pass null for it.
        /// </summary>
        int GetCamInfo(out CamInfo frontCamInfo, ref CamInfo backCamInfo);
        CamInfoStruct GetCamSetting(int camIdx);
        int GetCamType();
        int GetHardwareSerial();
        int GetHwType();
        int GetMagData(out string trackData);
        int GetPaperOnQueue(short nElementsToGet, out byte[] Elements);
        byte[] GetSnapSerial();
        int GetTempFileName(out string fName);
        int InitCam();
        int IsButtonPressed();
        int IsNeedCalibration();
        int IsPaperOn();
        int IsPaperOnDirect();
        /// <summary>
        /// Timeout in milliseconds: 300 for keep-alive checks, 300000 at Init.
        /// </summary>
        int IsScannerValid(int timeout);
        int IsSnapAutoDetectionActive();
        int LoadSettings();
        int ScanBmpFile();
        /// <summary>
        /// Takes SnapShellGrabModes flags, possibly ORed together, cast to int.
        /// </summary>
        int SetCamMode(int mode);
        int SetColor(int color);
        int SetExternalOperation();
        int SetExternalTrigger();
        int SetExternalTriggerMode(bool bVal);
        int SetExtractIrUv(bool bIr, bool bUv);
        int SetResolution(int resolution);
        int SetRfIdState(bool state);
        int SetScanSize(int width, int height);
        int SetSubDevice(int subDevice);
        int SetWaitForStopPosition(short waitForStopPos);
        int SnapImage();
    }

    /// <summary>
    /// Facade interface for commands to be processed by the snapshell driver or one of its reader/cameras
    /// </summary>
    internal interface ISnapShellCmdExecutor
    {
        int Execute(CamCmd cmd);
        int Execute(CamCmd cmd, int timeout);
        int Execute(OpcodesForCamera opcode);
        int Execute(OpcodesForCamera opcode, int timeout);
        /// <summary>
        /// Manager opcodes have only one overload, with no timeout.
        /// </summary>
        int Execute(OpcodesForCamMngr opcode);

        /// <summary>
        /// Returns T, so the caller gets the concrete command type back without a cast.
        /// </summary>
        T Run<T>(T cmd, int timeout) where T : CamCmd;
        T Run<T>(T cmd) where T : CamCmd;
    }

    /// <summary>
    /// Higher level representation of the interface between this application and the SnapShell
    /// device driver.  This includes powering up the device, loading and initializing settings
    /// and providing access to reader devices anticipated by application.
    /// </summary>
    interface ISnapShellCtl
    {
        ISnapShellMngCmd CamMngCmd { get; set; }
        ISnapShellLink CamLink { get; set; }

        int NumRegCams { get; }
        ISnapShellFxCam GetCamByLocation(string location);

        ISnapShellFxCam Open(string deviceName, ISnapShellReaderSettings settings);
        int Close(ISnapShellFxCam cam);
    }

    ///<summary>
    /// Detects the presence and movement of document in the SnapShell Reader's viewing window
    /// in the time after the a snap is started but prior to the light suppression time for
    /// non-white images.
    ///</summary>
    internal interface ISnapShellDocDetect : IDisposable
    {
        void Start();
        void Stop();
        void Suspend();
        void Resume();
    }

    /// <summary>
    /// Factory for all interface and wrapper types.
    /// </summary>
    ///
    internal interface ISnapShellFactory
    {
        ISnapShellClntCmd MakeSnapShellClntCmd(int camIdx);

        ISnapShellCtl MakeSnapShellCtl();

        ISnapShellFxCam MakeSnapShellFxCam(string location, int camIdx);

        ISnapShellMngCmd MakeSnapShellMngCmd();

        ISnapShellCmdExecutor MakeSnapShellCmdExecutor(ISnapShellMailBox mbx);

        ISnapShellMailBox MakeSnapShellMailBox(string name);

        ISnapShellLink MakeSnapShellLink();

		/// <summary>
		/// Creates a ISnapShellCatalog, maintains a list of SnapShell camera objects registered
		/// with the SnapServer system
		/// </summary>
		/// <returns>an instance of ISnapShellCatalog
		///</returns>
		ISnapShellCatalog MakeSnapShellCatalog();

        ISnapShellSetupDiWrap MakeSnapShellSetupDiWrap();

        ISnapShellReaderSettings MakeSnapShellReaderSettings();
        ConfigurationNode MakeConfigurationNode(XmlElement elem);
        ISnapShellSysHelpers MakeSnapShellSysHelpers();

        /// <summary>
        /// Interval in milliseconds: 2500 for keep-alive, 25 for image-ready polling.
        /// </summary>
        PollingWorker MakePollingWorker(string name, int pollInterval);
        DelegateWorker MakeDelegateWorker(string name);
        IAssignableWorkerThread MakeAssignableWorkerThread(string name);

        /// <summary>
        /// The detector is given the camera's own worker thread and reports state through the
        /// handler.
        /// </summary>
        ISnapShellDocDetect MakeSnapShellDocDetect(ISnapShellClntCmd cmd,
                                                   UpdateDocumentStateHandler hdlr,
                                                   IAssignableWorkerThread thrd);

        /// <summary>
        /// evntName is null for the visible collector, and the IR/UV event names for filtered
        /// collectors.
        /// </summary>
        ISnapShellImgCollector MakeSnapShellImgCollector(string imgName, string evntName);

        System.Threading.EventWaitHandle MakeAutoResetEvent(bool bSet);
        System.Threading.EventWaitHandle MakeNamedAutoResetEvent(bool bSet, string name);

        IMemoryMappedFileWrapper MakeMemoryMappedFileWrapper();

        /// <summary>
        /// The camera asks for a new planner for every scan.
        /// </summary>
        ISnapShellScanPlanner MakeSnapShellScanPlanner(ISnapShellFxCam cam, DelegateWorker wrkr);
    }

    /// <summary>
    /// Higher level proxy to access snap shell system's reader functions, camera instructions
    /// and camera configurations.  This interface acts a middle-man between commands coming
    /// from users and the underlying SnapShell driver.  Driver commands are abstracted away
    /// and presented as virtualized references to a cameras pipeline and configurations.
    /// </summary>
    internal interface ISnapShellFxCam : IDisposable
    {
        event UpdateDocumentStateHandler DocumentStateChanged;
        event CameraDisonnectedHandler CameraDisconnected;

        int CamIdx { get; set; }
        string Location { get; set; }

        string Name { get; }

        string SnapSerial { get; }

        string HwType { get; }

        /// <summary>
        /// Init overwrites these from the front CamInfo. The planner reads them to decide which
        /// collectors to create and how many jobs to expect.
        /// </summary>
        bool UvSupported { get; set; }
        bool IrSupported { get; set; }

        bool AutoDetectEnabled { get; set; }

        /// <summary>
        /// The planner replaces these collectors on every scan.
        /// </summary>
        ISnapShellImgCollector WhiteImgCollector { get; set; }
        ISnapShellImgCollector IrImgCollector { get; set; }
        ISnapShellImgCollector UvImgCollector { get; set; }

        int Init();

        int Close();
        /// <summary>
        /// The returned list is live; collector and pre-processing jobs are added to it while the
        /// scan job runs.
        /// </summary>
        IList<IDelegateTask> SetupScanJobs(Action<IDelegateTask> taskCompleteCallback);

        void SetupImgPreprocJobs(ImagePreProcHandler preProcHdlr,
                                 object[] PreProcArgs,
                                 Action<IDelegateTask> taskCompleteCallback);

        int Trigger();
        /// <summary>
        /// False if no scan was set up or the jobs were not all queued within the planner's wait
        /// limit.
        /// </summary>
        bool WaitJobsReady();
        void ClearJobs();
        int Cancel();

        void Suspend();
        void Resume();
        void ResumeDocDetectPolling();
        void SuspendDocDetectPolling();

    }

    /// <summary>
    /// Passive interface to the driver that receives notification of its scan completion asynchronously
    /// </summary>
    internal interface ISnapShellImgCollector
    {
        System.Threading.EventWaitHandle Ready { get; }

        FastBitmap Image { get; }

        int Cancel();
        bool SetupCrossProcessEvent(string name);
        void TryToCollect();
    }

    ///<summary>
    /// Manages the connections between the client and the snapshell device driver
    /// as well as tracking the SnapServer processes health.
    ///</summary>
    ///
    internal interface ISnapShellLink
    {
        ISnapShellSysHelpers SysHelper
        {
            get; set;
        }
        void Dispose();
        bool IsSnapServerActive();
        bool IsSnapServerRun(int timeout = 1000);
        int LaunchSnapServer(string snapServerDir);
        int StopSnapServer(ISnapShellMngCmd mngCmd);
    }
    /// <summary>
    /// Conduit between the client end of the snap shell driver and the SnapServer.
    /// </summary>
    internal interface ISnapShellMailBox
    {
        string MutexName { get; }
        string Name { get; }

        byte[] Read(int size);
        int Write(byte[] buf);

        /// <summary>
        /// Both wait methods default to the shared mailbox timeout constant.
        /// </summary>
        bool RxMsgForClient(int timeout = SnapShellMailboxConst.timeout);
        bool RxMsgForServer(int timeout = SnapShellMailboxConst.timeout);

        bool TxMsgToClient();
        bool TxMsgToServer();

        bool ClearClientEvent();
    }

    /// <summary>
    /// Facade interface for practically all other commands affecting the SnapServer and
    /// cameras.  ISnapShellCtl uses this interface
    /// </summary>
    interface ISnapShellMngCmd
    {
        int AssignCam(int camIdx, bool bAssign);
        CmdRspEnumCam EnumCam();
        int SetupMmfSupport();
        int IsCamAssigned(int idx);
        int KillCam();
        int PingSnapServer();
    }

    /// <summary>
    /// Configuration values used when opening and processing scans from a SnapShell reader.
    /// </summary>
    internal interface ISnapShellReaderSettings : IConfigurable
    {
        string SnapServerDir { get; }
        bool BackgroundSubtract { get; }
        double BackgroundThreshold { get; }
        int CropMargin { get; }
        double OtsuFactor { get; }
    }

    /// <summary>
    /// Determines how to handle the client's scan image capture window, in terms of when the
    /// scan operation is terminated.  Where the scan terminates with an image capture is determined
    /// to be successful and moves onto the next item in the scan plan.  
    /// White scans and Filtered scans (such as UV and IR scans) are run sequentially one after the
    /// other.  The planner organizes and prioritizes the frames to be scanned.
    /// </summary>
    internal interface ISnapShellScanPlanner
    {
        IList<IDelegateTask> JobList { get; }
        /// <summary>
        /// A plan within a plan is created where the Scan Job report back the results of
        /// of an image collection job.  In this manner subsequent image preprocessing jobs
        /// can take as input the image produced by the collection job.
        /// </summary>
        /// <param name="taskCompleteCallback">Outcome of the snap operation</param>
        void SetScanJob(Action<IDelegateTask> taskCompleteCallback);

        void SetImgCollectJobs(int sequenceIdx, Action<IDelegateTask> taskCompleteCallback);

        void SetImgPreProcJobs(ImagePreProcHandler preProcHdlr, object[] preProcArgs,
                               Action<IDelegateTask> taskCompleteCallback);

        /// <summary>
        /// True once the job list holds at least the expected number of jobs. This consumes the
        /// expectation.
        /// </summary>
        bool WaitEnqueueAllJobs();
    }

    internal interface ISnapShellSetupDiWrap
    {
        string GetSnapShellDeviceLocation();
    }
}
