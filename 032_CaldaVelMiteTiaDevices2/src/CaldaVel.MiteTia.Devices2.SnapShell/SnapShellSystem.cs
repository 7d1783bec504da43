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
            return SharedEvent.Create(false, EventResetMode.AutoReset, eventName);
        }

        public EventWaitHandle CreateManualEvent(string eventName = null)
        {
            return SharedEvent.Create(false, EventResetMode.ManualReset, eventName);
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
    /// A named mutex shared with the SnapServer. Outside Windows it is a shared word holding the id of the
    /// owning process (0 when free); a dead owner leaves it abandoned, as a Windows mutex would be.
    /// </summary>
    internal class MutexWrapperImpl : IMutexWrapper
    {
        /// <summary>
        /// The shared word stores this id as owner. A holder in the same process is never treated
        /// as dead, so a second instance here waits like any other.
        /// </summary>
        private static readonly int s_ProcessId = Process.GetCurrentProcess().Id;
        private readonly Mutex m_Mutex;
        private readonly SharedWord m_Owner;
        private bool m_Owned;

        public MutexWrapperImpl(string name)
        {
            if (SharedWord.IsWindows)
                m_Mutex = new Mutex(false, name);
            else
                m_Owner = new SharedWord(name);
        }

        public bool Acquire(int timeout = -1)
        {
            if (m_Owner != null)
            {
                m_Owned = AcquireShared(timeout);
                return m_Owned;
            }
            try
            {
                // A timeout of -1 waits forever.
                m_Owned = m_Mutex.WaitOne(timeout);
            }
            catch (AbandonedMutexException)
            {
                // An abandoned mutex still passes ownership to this thread, so it counts as
                // acquired.
                m_Owned = true;
            }
            return m_Owned;
        }

        private bool AcquireShared(int timeout)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                // Takes the word only when it is free (0).
                int owner = m_Owner.CompareExchange(s_ProcessId, 0);
                if (owner == 0)
                    return true;
                // An owner id with no /proc entry is a dead process. The second compare-exchange
                // succeeds only if the word still holds that id, so two takers cannot both win.
                if (owner != s_ProcessId && !Directory.Exists("/proc/" + owner) && m_Owner.CompareExchange(s_ProcessId, owner) == owner)
                    return true;
                // Polls every 1 ms; Timeout.Infinite never gives up.
                if (timeout != Timeout.Infinite && watch.ElapsedMilliseconds >= timeout)
                    return false;
                Thread.Sleep(1);
            }
        }

        public void Release()
        {
            // Releases only what this instance acquired, so a failed acquire or a repeated release
            // does nothing.
            if (m_Owned)
            {
                m_Owned = false;
                if (m_Owner != null)
                    m_Owner.CompareExchange(0, s_ProcessId);
                else
                    m_Mutex.ReleaseMutex();
            }
        }

        public void Dispose()
        {
            // Releasing first means disposing the holder frees the name for others.
            Release();
            if (m_Owner != null)
                m_Owner.Dispose();
            else
                m_Mutex.Dispose();
        }
    }

    /// <summary>
    /// A named event shared with the SnapServer. Outside Windows its state is a shared word (1 when signalled)
    /// that waits poll, and it is set and reset through <see cref="Set"/> and <see cref="Reset"/>.
    /// </summary>
    internal sealed class SharedEvent : EventWaitHandle
    {
        private readonly SharedWord m_State;
        private readonly EventResetMode m_Mode;

        /// <summary>
        /// The base event stays unsignalled and unnamed; the real state is the shared word.
        /// </summary>
        private SharedEvent(bool initialState, EventResetMode mode, string name)
            : base(false, mode)
        {
            m_Mode = mode;
            m_State = new SharedWord(name);
            if (initialState)
                m_State.Exchange(1);
        }

        public static EventWaitHandle Create(bool initialState, EventResetMode mode, string name)
        {
            // Null names, and every name on Windows, get a plain event. Only named events
            // elsewhere use a shared word. EventWaitHandle.Set and Reset are not virtual, so
            // callers must go through the static Set and Reset below.
            if (name == null || SharedWord.IsWindows)
                return new EventWaitHandle(initialState, mode, name);
            return new SharedEvent(initialState, mode, name);
        }

        public static bool Set(EventWaitHandle handle)
        {
            var shared = handle as SharedEvent;
            if (shared == null)
                return handle.Set();
            shared.m_State.Exchange(1);
            return true;
        }

        public static bool Reset(EventWaitHandle handle)
        {
            var shared = handle as SharedEvent;
            if (shared == null)
                return handle.Reset();
            shared.m_State.Exchange(0);
            return true;
        }

        public override bool WaitOne(int millisecondsTimeout, bool exitContext)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                // Auto reset swaps 1 for 0, so only one waiter takes each signal. Manual reset
                // compares 1 with 1, which only reads the state.
                int signalled = m_Mode == EventResetMode.AutoReset ? m_State.CompareExchange(0, 1) : m_State.CompareExchange(1, 1);
                if (signalled == 1)
                    return true;
                if (millisecondsTimeout != Timeout.Infinite && watch.ElapsedMilliseconds >= millisecondsTimeout)
                    return false;
                Thread.Sleep(1);
            }
        }

        protected override void Dispose(bool explicitDisposing)
        {
            if (explicitDisposing)
                m_State.Dispose();
            base.Dispose(explicitDisposing);
        }
    }

    /// <summary>
    /// A 32-bit word under a global name, for the named mutexes and events shared with the SnapServer: a file in
    /// /dev/shm where Windows' global names are not available (Mono keeps named objects inside the process).
    /// </summary>
    internal sealed unsafe class SharedWord : IDisposable
    {
        internal const string SharedMemoryFolder = "/dev/shm";
        internal static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        private readonly MemoryMappedFile m_File;
        private readonly MemoryMappedViewAccessor m_View;
        private readonly int* m_Word;

        public SharedWord(string name)
        {
            // A 4-byte mapping whose pointer stays acquired until Dispose. Interlocked then works
            // on the mapped memory that other processes share.
            m_File = MemoryMappedFileWrapper.OpenFile(name, sizeof(int));
            m_View = m_File.CreateViewAccessor(0, sizeof(int));
            byte* pointer = null;
            m_View.SafeMemoryMappedViewHandle.AcquirePointer(ref pointer);
            m_Word = (int*)pointer;
        }

        public int CompareExchange(int value, int comparand)
        {
            return Interlocked.CompareExchange(ref *m_Word, value, comparand);
        }

        public int Exchange(int value)
        {
            return Interlocked.Exchange(ref *m_Word, value);
        }

        public void Dispose()
        {
            // The pointer is released before the view that owns it is disposed.
            m_View.SafeMemoryMappedViewHandle.ReleasePointer();
            m_View.Dispose();
            m_File.Dispose();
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
            // Runs in the exe's own folder.
            m_Process = Process.Start(new ProcessStartInfo(pathToExe) { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(pathToExe) });
        }

        public void KillAndWait()
        {
            // Kill can race with the process exiting on its own; both exceptions mean it is gone
            // or going, and the wait below covers either case.
            if (m_Process != null && !m_Process.HasExited)
            {
                try
                {
                    m_Process.Kill();
                }
                catch (InvalidOperationException)
                {
                    // it exited meanwhile
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // it is exiting (Mono: it exited meanwhile)
                }
                // Waits without a timeout.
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
    /// A named memory-mapped file (mailbox or image buffer) shared with the SnapServer: outside Windows a file of
    /// that name in /dev/shm.
    /// </summary>
    internal class MemoryMappedFileWrapper : IMemoryMappedFileWrapper
    {
        private MemoryMappedFile m_File;
        private MemoryMappedViewAccessor m_View;

        public void OpenOrCreate(string Name, int Size)
        {
            // On Windows a named mapping; elsewhere a file of that name in /dev/shm.
            m_File = SharedWord.IsWindows ? MemoryMappedFile.CreateOrOpen(Name, Size) : OpenFile(Name, Size);
            m_View = m_File.CreateViewAccessor(0, Size);
        }

        internal static MemoryMappedFile OpenFile(string name, int size)
        {
            var stream = new FileStream(Path.Combine(SharedWord.SharedMemoryFolder, name), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete);
            // The file only grows to size; a larger existing file keeps its length.
            if (stream.Length < size)
                stream.SetLength(size);
            // leaveOpen is false, so disposing the mapping also closes the stream.
            return MemoryMappedFile.CreateFromFile(stream, null, 0, MemoryMappedFileAccess.ReadWrite, null, HandleInheritability.None, false);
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
    /// (the USB port path) identifies the camera to the SnapServer. The environment variable SNAPSHELL_USB_DEVICES
    /// names another device list in the same layout.
    /// </summary>
    internal class SnapShellSetupDiWrap : ISnapShellSetupDiWrap
    {
        public string GetSnapShellDeviceLocation()
        {
            // The environment variable, if set, replaces the system device list.
            string UsbDevices = Environment.GetEnvironmentVariable("SNAPSHELL_USB_DEVICES") ?? "/sys/bus/usb/devices";
            try
            {
                if (!Directory.Exists(UsbDevices))
                    return null;

                foreach (string device in Directory.GetDirectories(UsbDevices))
                {
                    // The first directory whose product text contains "SnapShell" in any case
                    // wins; its name (the USB port path) is the location.
                    string productFile = Path.Combine(device, "product");
                    if (File.Exists(productFile) && File.ReadAllText(productFile).IndexOf("SnapShell", StringComparison.InvariantCultureIgnoreCase) >= 0)
                        return Path.GetFileName(device);
                }
            }
            catch (Exception e)
            {
                // Listing errors are logged and end like no camera found, with null.
                Log.Warning(e, "SnapShell:  Cannot list the attached devices");
            }
            return null;
        }
    }
}
