/*
 * Starts, detects and stops the external snap-server process, using named mutexes and a named
 * event as the signals between processes. The constructor takes a global SDK mutex and holds it
 * until Dispose. The server is considered running while its own named mutex cannot be acquired.
 * LaunchSnapServer resolves the server folder, skips the launch if the server already runs,
 * otherwise starts it and waits for its start event and mutex. StopSnapServer asks the server to
 * quit through a management command and kills the launched process only if the server mutex stays
 * held.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using CaldaVel.Common;
namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    internal class SnapShellLink : IDisposable, ISnapShellLink
    {
        public const string SnpSrvrMutexName = "SnapServerAppInstance";
        public const string SdkMutexName = "LinkSdkToSnapServer";       // should be unique for running but we can not exploite GUID
        public const string EventName = "SnapShellServiceStarted";
        /// <summary>
        /// Milliseconds: 5 s for the start event, 2 s for mutex checks and 40 s for the server to
        /// release its mutex after a kill request.
        /// </summary>
        public const int EventTimeout = 5000;
        public const int MutexLockTimeout = 2000;
        public const int MutexLockTimeoutOnKill = 40000;

        #region ISnapShellLink members
        public ISnapShellSysHelpers SysHelper
        {
            get
            {
            	// A null helper, including one passed to the constructor, is replaced by a default
            	// SnapShellSysHelpers on first access.
            	if(m_SysHelper == null)
            	{
            		m_SysHelper = new SnapShellSysHelpers();
            	}
            	return m_SysHelper;
            }
            set
            {
            	m_SysHelper = value;
            }
        }

        public SnapShellLink(ISnapShellSysHelpers sysHelper)
        {
            SysHelper = sysHelper;

            // sdk mutex, global while SDK alive
            m_SdkMutex = SysHelper.CreateMutex(SdkMutexName);
            // The SDK mutex stays held for the life of this object; if it cannot be taken within 2
            // s, construction throws.
            if (!m_SdkMutex.Acquire(MutexLockTimeout))
            {
                throw new CaldaVelException("SnapShell: Can't acquire SDK mutex.");
            }
        }

        public bool IsSnapServerRun(int timeout = 2*1000)
        {
            using (IMutexWrapper m = SysHelper.CreateMutex(SnpSrvrMutexName))
            {
                // Failing to acquire the server's mutex within the timeout means another process
                // holds it, which is read as the server running.
                if (!m.Acquire(timeout))
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsSnapServerActive()
        {
            // A zero timeout makes this a non-blocking check.
            return IsSnapServerRun(0);
        }

        public int LaunchSnapServer(string snapServerDir)
        {
            // A relative folder is resolved against the executable's folder; for example, "."
            // resolves to that folder itself.
            snapServerDir = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), snapServerDir);
            snapServerDir = Path.GetFullPath(snapServerDir);

            string name = BuildAppName(snapServerDir);
            if (!SysHelper.IsDirExist(snapServerDir))
            {
                Log.Warning("SnapShell: LaunchSnapServer can't find a SnapServer dir");
                return (int)Results.NoDirErr;
            }

            // Waits up to 2 s for the server mutex; if it is held, nothing is launched and
            // SkipLaunch is returned.
            if (IsSnapServerRun(MutexLockTimeout))
            {
                // do nothing, already running
                return (int)Results.SkipLaunch;
            }

            // The process handle is kept so that StopSnapServer and Dispose can kill this instance
            // later.
            m_SnapSrvr = SysHelper.CreateProcess(name);
            return WaitForSnapSereverInit();
        }

        public int StopSnapServer(ISnapShellMngCmd mngCmd)
        {
            if (!IsSnapServerActive())
            {
                return (int)Results.Ok;
            }
            Log.Debug("SnapShell: StopSnapServer");
            mngCmd.KillCam();

            int rv = (int)Results.Ok;
            // Waits up to 40 s for the server to free its mutex after the kill request; if it is
            // still held, the process is killed and an error is still returned.
            if (IsSnapServerRun(MutexLockTimeoutOnKill))
            {
                Log.Warning("SnapShell: StopSnapServer failed, try to kill");
                // Only a server launched by this link can be force-killed; a server started
                // elsewhere leaves m_SnapSrvr null.
                if (m_SnapSrvr != null)
                {
                    m_SnapSrvr.KillAndWait();
                }
                rv = (int)Results.SnapServerStopErr;
            }
            return rv;
        }
        #endregion

        #region implements Isystem.IDisposable members

        /// <summary>
        /// Kills and disposes a server this link launched, then disposes the SDK mutex wrapper.
        /// </summary>
        public void Dispose()
        {
            if (m_SnapSrvr != null)
            {
                m_SnapSrvr.KillAndWait();
                m_SnapSrvr.Dispose();
            }
            if (m_SdkMutex != null)
            {
                // release the mutex
                m_SdkMutex.Dispose();
            }
        }

        #endregion

        #region protected

        protected string BuildAppName(string dir)
        {
            string name = "SnapServer";
            // A 64-bit OS gives "SnapServer64.exe", otherwise "SnapServer.exe", inside the
            // resolved folder.
            if (SysHelper.Is64BitOs())
            {
                name += "64.exe";
            }
            else
            {
                name += ".exe";
            }
            return Path.Combine(dir, name);
        }

        protected int WaitForSnapSereverInit()
        {
            // The server signals this named manual-reset event once it has started; no signal
            // within 5 s gives EventFail.
            var evnt = SysHelper.CreateManualEvent(EventName);

            if(!evnt.WaitOne(EventTimeout))
            {
                return (int)Results.EventFail;
            }

            int res = (int)Results.TimeoutWaitSrvr;
            // After the event, polls up to 50 times at 100 ms, about 5 s, for the server mutex to
            // be held before reporting TimeoutWaitSrvr.
            int loopcount = 50;
            for (int j = 0; j < loopcount; j++)
            {
                if (!IsSnapServerActive())
                {
                    SysHelper.Sleep(100);
                }
                else
                {
                    res = (int)Results.Ok;
                    break;
                }
            }
            return res;
        }
        #endregion

        #region protected members
        protected IProcessWrap m_SnapSrvr = null;
        protected ISnapShellSysHelpers m_SysHelper = null;
        protected IMutexWrapper m_SdkMutex = null;
        #endregion
    }
}
