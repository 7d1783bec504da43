/*
 * Declares, as one interface, the operating-system services the SnapShell code uses: named
 * mutexes, process launch, OS bitness, directory checks, wait events, sleeping and path
 * resolution.
 */
using System.Threading;

namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    internal interface ISnapShellSysHelpers
    {
        IMutexWrapper CreateMutex(string mutexName);
        IProcessWrap CreateProcess(string pathToExe);
        bool Is64BitOs();
        bool IsDirExist(string dir);
        EventWaitHandle CreateAutoEvent(string eventName = null);
        EventWaitHandle CreateManualEvent(string eventName = null);
        void Sleep(int mlsec);
        string GetAbsolutePath(string path);
    }
}
