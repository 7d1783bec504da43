using System;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Threading;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    /// <summary>
    /// Result codes of the SnapServer link.
    /// </summary>
    internal enum Results
    {
        Ok = 0,
        NoDirErr = -1,
        SkipLaunch = -2,
        SnapServerStopErr = -3,
        EventFail = -4,
        TimeoutWaitSrvr = -5
    }

    /// <summary>
    /// The operating system services the SnapShell link uses: named mutexes and events, the SnapServer process.
    /// </summary>
    internal class SnapShellSysHelpers : ISnapShellSysHelpers
    {
        public IMutexWrapper CreateMutex(string mutexName)
        {
            return new MutexWrapperImpl(mutexName);
        }

        public IProcessWrap CreateProcess(string pathToExe)
        {
            return new ProcessWrap(pathToExe);
        }

        public bool Is64BitOs()
        {
            return Environment.Is64BitOperatingSystem;
        }

        public bool IsDirExist(string dir)
        {
            return Directory.Exists(dir);
        }

        public EventWaitHandle CreateAutoEvent(string eventName = null)
        {
            return new EventWaitHandle(false, EventResetMode.AutoReset, eventName);
        }

        public EventWaitHandle CreateManualEvent(string eventName = null)
        {
            return new EventWaitHandle(false, EventResetMode.ManualReset, eventName);
        }

        public void Sleep(int mlsec)
        {
            Thread.Sleep(mlsec);
        }

        public string GetAbsolutePath(string path)
        {
            return AbsolutePath.GetAbsolutePath(path);
        }
    }

    /// <summary>
    /// A named mutex shared with the SnapServer.
    /// </summary>
    internal class MutexWrapperImpl : IMutexWrapper
    {
        private readonly Mutex m_Mutex;
        private bool m_Owned;

        public MutexWrapperImpl(string name)
        {
            m_Mutex = new Mutex(false, name);
        }

        public bool Acquire(int timeout = -1)
        {
            try
            {
                m_Owned = m_Mutex.WaitOne(timeout);
            }
            catch (AbandonedMutexException)
            {
                m_Owned = true;
            }
            return m_Owned;
        }

        public void Release()
        {
            if (m_Owned)
            {
                m_Owned = false;
                m_Mutex.ReleaseMutex();
            }
        }

        public void Dispose()
        {
            Release();
            m_Mutex.Dispose();
        }
    }

    /// <summary>
    /// The SnapServer process started by the link.
    /// </summary>
    internal class ProcessWrap : IProcessWrap
    {
        private readonly Process m_Process;

        public ProcessWrap(string pathToExe)
        {
            m_Process = Process.Start(new ProcessStartInfo(pathToExe) { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(pathToExe) });
        }

        public void KillAndWait()
        {
            if (m_Process != null && !m_Process.HasExited)
            {
                m_Process.Kill();
                m_Process.WaitForExit();
            }
        }

        public void Dispose()
        {
            if (m_Process != null)
                m_Process.Dispose();
        }
    }

    /// <summary>
    /// A named memory-mapped file (mailbox or image buffer) shared with the SnapServer.
    /// </summary>
    internal class MemoryMappedFileWrapper : IMemoryMappedFileWrapper
    {
        private MemoryMappedFile m_File;
        private MemoryMappedViewAccessor m_View;

        public void OpenOrCreate(string Name, int Size)
        {
            m_File = MemoryMappedFile.CreateOrOpen(Name, Size);
            m_View = m_File.CreateViewAccessor(0, Size);
        }

        public byte[] Read(int size, int offset = 0)
        {
            byte[] buffer = new byte[size];
            m_View.ReadArray(offset, buffer, 0, size);
            return buffer;
        }

        public int Write(byte[] buf, int pos = 0)
        {
            m_View.WriteArray(pos, buf, 0, buf.Length);
            return buf.Length;
        }

        public void Dispose()
        {
            if (m_View != null)
                m_View.Dispose();
            if (m_File != null)
                m_File.Dispose();
        }
    }

    /// <summary>
    /// Finds the attached SnapShell camera among the USB devices the system lists; its location
    /// (the USB port path) identifies the camera to the SnapServer.
    /// </summary>
    internal class SnapShellSetupDiWrap : ISnapShellSetupDiWrap
    {
        private const string UsbDevices = "/sys/bus/usb/devices";

        public string GetSnapShellDeviceLocation()
        {
            try
            {
                if (!Directory.Exists(UsbDevices))
                    return null;

                foreach (string device in Directory.GetDirectories(UsbDevices))
                {
                    string productFile = Path.Combine(device, "product");
                    if (File.Exists(productFile) && File.ReadAllText(productFile).IndexOf("SnapShell", StringComparison.InvariantCultureIgnoreCase) >= 0)
                        return Path.GetFileName(device);
                }
            }
            catch (Exception e)
            {
                Log.Warning(e, "SnapShell:  Cannot list the attached devices");
            }
            return null;
        }
    }
}
