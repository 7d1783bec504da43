using System;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Runtime.ConstrainedExecution;
using System.Collections;
using System.Threading;
using System.Security;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace CaldaVel.EnterpriseServices.Data
{
    #region Exported Structures

    /// <summary>
    /// Provides status information about an individual file being transferred as part of a background copy job.
    /// </summary>
    public partial struct FileProgress
    {
        /// <summary>
        /// Fields are hidden from the debugger so that it shows only the read-only properties.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private long _bytesTotal;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private long _bytesTransferred;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _completed;

        /// <summary>
        /// Gets the number of payload (content) bytes to transfer for the file.
        /// </summary>
        /// <value>A value of type Int64 that specifies the number of payload bytes in bytes.</value>
        public long BytesTotal
        {
            get
            {
                return this._bytesTotal;
            }
        }

        /// <summary>
        /// Gets the number of payload bytes that have been transferred (at the time the progress object was retrieved).
        /// </summary>
        /// <value>A value of type Int64 that specifies the number of payload bytes that transferred in bytes.</value>
        public long BytesTransferred
        {
            get
            {
                return this._bytesTransferred;
            }
        }

        /// <summary>
        /// Gets a value that specifies whether the file transfer has completed.
        /// </summary>
        /// <value>A value of type Boolean that specifies whether the file has been transferred.</value>
        /// <returns>true if the file completed transferring; otherwise, false if the file has not finished transferring.</returns>
        public bool Completed
        {
            // The bool is marshalled as one byte: 1 for true, 0 for false.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this._completed;
            }
        }
    }
    #endregion

    #region BackgroundCopyFile Class

    public sealed partial class BackgroundCopyFile
        : IDisposable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private unsafe IBackgroundCopyFile* m_pBackgroundCopyFile;

        private void Destroy()
        {
            this.ReleaseInterface();
        }

        /// <summary>
        /// Both paths end in ReleaseInterface, which only clears the reference, so a second Dispose
        /// has no further effect. The same holds for the error, job and manager wrappers.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.Destroy();
                return;
            }
            this.ReleaseInterface();
        }

        /// <summary>
        /// Releases resources held by the Background Intelligent Transfer Service (BITS).
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    #endregion

    #region BackgroundCopyError Class

    public sealed partial class BackgroundCopyError
        : IDisposable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private unsafe IBackgroundCopyError* m_pBackgroundCopyError;

        private void Destroy()
        {
            this.ReleaseInterface();
        }

        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.ReleaseInterface();
                return;
            }
            this.ReleaseInterface();
        }

        /// <summary>
        /// Releases resources held by the Background Intelligent Transfer Service (BITS).
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    #endregion

    #region Utility Class

    internal sealed class Utility
    {
        /// <summary>
        /// Private, and the class declares nothing else, so no instance is made outside it and it
        /// holds no state.
        /// </summary>
        private Utility()
        {
        }
    }

    #endregion

    #region Exported Structures

    /// <summary>
    /// Provides the names of files being transferred as part of a background copy job.
    /// </summary>
    public struct BackgroundFileInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _remoteName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _localName;

        /// <summary>
        /// Creates an instance of BackgroundFileInfo given a remote and local file name.
        /// </summary>
        /// <param name="remoteName">Remote file name.</param>
        /// <param name="localName">Local file name.</param>
        /// <exception cref="System.ArgumentException">Thrown if <paramref name="remoteName"/> or <paramref name="localName"/> is null or empty.</exception>
        public BackgroundFileInfo(string remoteName, string localName)
        {
            // Both names must be non-null and non-empty, or an ArgumentException with no message
            // is thrown. default(BackgroundFileInfo) skips this check and has both names null.
            if (!string.IsNullOrEmpty(remoteName) && !string.IsNullOrEmpty(localName))
            {
                this._remoteName = remoteName;
                this._localName = localName;
                return;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Gets the URL of a file that is being transferred by a job.
        /// </summary>
        public string RemoteName
        {
            get
            {
                return this._remoteName;
            }
        }

        /// <summary>
        /// Gets the path of a file that is being transferred by a job.
        /// </summary>
        public string LocalName
        {
            get
            {
                return this._localName;
            }
        }
    }

    #endregion

    #region JobFailedEventArgs Class

    public sealed class JobFailedEventArgs
        : EventArgs
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BackgroundCopyError _error;

        internal JobFailedEventArgs(BackgroundCopyError error)
        {
            // A null error throws here, and OnFailed catches that exception, so OnFailed(null)
            // raises nothing.
            if (error == null)
            {
                throw new ArgumentException();
            }
            this._error = error;
        }

        /// <summary>
        /// Gets the error that the background job encountered.
        /// </summary>
        public BackgroundCopyError Error
        {
            get
            {
                return this._error;
            }
        }
    }
    #endregion

    #region Exported Structures

    /// <summary>
    /// Provides information about the progress of a background copy job.
    /// </summary>
    public partial struct JobProgress
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private long _bytesTotal;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private long _bytesTransferred;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _filesTotal;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _filesTransferred;

        /// <summary>
        /// Gets the number of payload bytes that must be transfered for the files in the job.
        /// </summary>
        /// <value>A value of type Int64 that specifies the number of payload bytes to transfer.</value>
        public long BytesTotal
        {
            get
            {
                return this._bytesTotal;
            }
        }

        /// <summary>
        /// Gets the number of payload bytes that have been transferred to the client at the time that the progress object was retrieved.
        /// </summary>
        /// <value>A value of type Int64 that specifies the number of payload bytes that transferred in bytes.</value>
        public long BytesTransferred
        {
            get
            {
                return this._bytesTransferred;
            }
        }

        /// <summary>
        /// Gets the number of files in the job.
        /// </summary>
        /// <value>A value of type Int32 that specifies the number of files in the job.</value>
        public int FilesTotal
        {
            get
            {
                return this._filesTotal;
            }
        }

        /// <summary>
        /// Gets the number of files that have been transferred to the client at the time the progress object was retrieved.
        /// </summary>
        /// <value>A value of type Int32 that specifies the number of files that have been transferred.</value>
        public int FilesTransferred
        {
            get
            {
                return this._filesTransferred;
            }
        }
    }
    #endregion

    #region Exported Structures

    /// <summary>
    /// Provides information about a job's proxy settings.
    /// </summary>
    public struct JobProxySettings
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private JobProxyUsage _proxyUsage;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string[] _proxyList;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string[] _proxyBypassList;

        /// <summary>
        /// Creates an instance of JobProxySettings initialized using the specified parameters.
        /// </summary>
        /// <param name="proxyUsage">Type of proxy that the job's transfer routines use to transfer a job.</param>
        /// <param name="proxyList">The list of proxy URLs.</param>
        /// <param name="proxyBypassList">A list of host names or IP addresses, or both, that should not be routed through the proxy.</param>
        public JobProxySettings(JobProxyUsage proxyUsage, string[] proxyList, string[] proxyBypassList)
        {
            // The arrays are kept by reference, not copied, so later changes by the caller show
            // through ProxyList and ProxyBypassList. default(JobProxySettings) has both lists
            // null.
            this._proxyUsage = proxyUsage;
            this._proxyList = proxyList;
            this._proxyBypassList = proxyBypassList;
        }

        /// <summary>
        /// Gets the proxy setting that the job uses to transfer files.
        /// </summary>
        public JobProxyUsage ProxyUsage
        {
            get
            {
                return this._proxyUsage;
            }
        }

        /// <summary>
        /// Gets the list of proxy servers that the job tries to use.
        /// </summary>
        public string[] ProxyList
        {
            get
            {
                return this._proxyList;
            }
        }

        /// <summary>
        /// Gets the list of host names or IP addresses that aren't routed through the proxy servers in ProxyList.
        /// </summary>
        public string[] ProxyBypassList
        {
            get
            {
                return this._proxyBypassList;
            }
        }
    }
    #endregion

    #region Exported Structures

    /// <summary>
    /// Provides information about the times of the events that have taken place with the job.
    /// </summary>
    public partial struct JobTimes
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime _creationTime;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime _modificationTime;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime _transferCompletionTime;

        /// <summary>
        /// Gets the time at which the job was created.
        /// </summary>
        public DateTime CreationTime
        {
            get
            {
                return this._creationTime;
            }
        }

        /// <summary>
        /// Gets the time at which the job was last modified.
        /// </summary>
        public DateTime ModificationTime
        {
            get
            {
                return this._modificationTime;
            }
        }

        /// <summary>
        /// Gets the time at which the job completed transferring files.
        /// </summary>
        public DateTime TransferCompletionTime
        {
            get
            {
                return this._transferCompletionTime;
            }
        }
    }
    #endregion

    #region BackgroundCopyJob Class

    public sealed partial class BackgroundCopyJob
        : IDisposable
    {
        private EventHandler<JobFailedEventArgs> failedHandler;

        private EventHandler modifiedHandler;

        private EventHandler transferredHandler;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private unsafe IBackgroundCopyJob* m_pBackgroundCopyJob;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool m_bCanRaiseEvents;

        /// <summary>
        /// Gets a value indicating whether the job can raise transfer or error events.
        /// </summary>
        /// <returns>true if the job can raise events; otherwise false.</returns>
        public bool CanRaiseEvents
        {
            // The bool is marshalled as one byte.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_bCanRaiseEvents;
            }
        }

        // Events
        /// <summary>
        /// Occurs when the job encounters an error.
        /// </summary>
        public event EventHandler<JobFailedEventArgs> Failed
        {
            // Synchronized locks on this instance, so adds and removes from several threads do not
            // lose subscribers. The same holds for the other two events.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.failedHandler = (EventHandler<JobFailedEventArgs>)Delegate.Combine(this.failedHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.failedHandler = (EventHandler<JobFailedEventArgs>)Delegate.Remove(this.failedHandler, value);
            }
        }

        /// <summary>
        /// Called to raise the Failed event.
        /// </summary>
        /// <param name="sender">Parameter of a type inheriting from object.</param>
        /// <param name="e">Parameter of type JobFailedEventArgs.</param>
        [SpecialName]
        protected void raise_Failed(object sender, JobFailedEventArgs e)
        {
            // Copied to a local so that a remove between the null check and the call cannot leave
            // it null.
            EventHandler<JobFailedEventArgs> h = this.failedHandler;
            if (h != null)
            {
                h(sender, e);
            }
        }

        /// <summary>
        /// Occurs when a client has modified a job.
        /// </summary>
        public event EventHandler Modified
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.modifiedHandler = (EventHandler)Delegate.Combine(this.modifiedHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.modifiedHandler = (EventHandler)Delegate.Remove(this.modifiedHandler, value);
            }
        }

        /// <summary>
        /// Called to raise the Modified event.
        /// </summary>
        /// <param name="sender">Parameter of a type inheriting from object.</param>
        /// <param name="e">Parameter of type EventArgs.</param>
        [SpecialName]
        protected void raise_Modified(object sender, EventArgs e)
        {
            EventHandler h = this.modifiedHandler;
            if (h != null)
            {
                h(sender, e);
            }
        }

        /// <summary>
        /// Occurs when the job has completed transfering all files.
        /// </summary>
        public event EventHandler Transferred
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.transferredHandler = (EventHandler)Delegate.Combine(this.transferredHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.transferredHandler = (EventHandler)Delegate.Remove(this.transferredHandler, value);
            }
        }

        /// <summary>
        /// Called to raise the Transferred event.
        /// </summary>
        /// <param name="sender">Parameter of a type inheriting from object.</param>
        /// <param name="e">Parameter of type EventArgs.</param>
        [SpecialName]
        protected void raise_Transferred(object sender, EventArgs e)
        {
            EventHandler h = this.transferredHandler;
            if (h != null)
            {
                h(sender, e);
            }
        }

        // Methods
        /// <summary>
        /// Called when the job has encountered an error.
        /// </summary>
        /// <param name="error">The error that the background job encountered.</param>
        internal void OnFailed(BackgroundCopyError error)
        {
            // Subscriber exceptions are swallowed. A handler that throws also stops the handlers
            // after it in the same list.
            try
            {
                this.raise_Failed(this, new JobFailedEventArgs(error));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Called when a client has modified a job.
        /// </summary>
        internal void OnModified()
        {
            try
            {
                // Exceptions are handled the same way as in OnFailed.
                this.raise_Modified(this, EventArgs.Empty);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Indicates that the job has completed transfering all files.
        /// </summary>
        internal void OnTransferred()
        {
            try
            {
                // Exceptions are handled the same way as in OnFailed.
                this.raise_Transferred(this, EventArgs.Empty);
            }
            catch (Exception)
            {
            }
        }

        private void Destroy()
        {
            this.ReleaseInterface();
        }

        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.ReleaseInterface();
                return;
            }
            this.ReleaseInterface();
        }

        /// <summary>
        /// Releases resources held by the Background Intelligent Transfer Service (BITS).
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    #endregion

    #region BackgroundCopyManager Class

    /// <summary>
    /// Provides methods for enumerating background copy jobs.
    /// </summary>
    public sealed partial class BackgroundCopyManager
        : IDisposable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private unsafe IBackgroundCopyManager* m_pBackgroundCopyManager;

        private void Destroy()
        {
            this.ReleaseInterface();
        }

        /// <summary>
        /// Returns an array of background copy jobs for the user that created the instance of BackgroundCopyManager.
        /// </summary>
        /// <returns>An array of background copy jobs.</returns>
        public BackgroundCopyJob[] GetJobs()
        {
            return this.GetJobs(false);
        }

        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.ReleaseInterface();
                return;
            }
            this.ReleaseInterface();
        }

        /// <summary>
        /// Releases resources held by the Background Intelligent Transfer Service (BITS).
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    #endregion
}

namespace RuntimeSupport
{
    /// <summary>
    /// Module Uninitializer
    /// </summary>
    /// <seealso cref="System.Collections.Stack" />
    internal class ModuleUninitializer : Stack
    {
        /// <summary>
        /// Singleton lock
        /// </summary>
        private static object @lock;

        /// <summary>
        /// Initialize instance
        /// </summary>
        internal static ModuleUninitializer _ModuleUninitializer;

        /// <summary>
        /// Adds the event handler.
        /// </summary>
        /// <param name="handler">The handler.</param>
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            // Monitor.Enter sets this only once the lock is held, so the finally releases only a
            // lock actually taken.
            bool firstEntry = false;

            // Prepares the finally ahead of time so Monitor.Exit can still run under out-of-memory
            // or thread abort.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref firstEntry);
                // Prepares the handler now so it can run at unload without further JIT work.
                RuntimeHelpers.PrepareDelegate(handler);

                // Handlers are kept on a Stack and run last in, first out: if A and then B are
                // added, B runs first.
                Push(handler);
            }
            finally
            {
                if (firstEntry == true)
                {
                    Monitor.Exit(@lock);
                }
            }
        }

        /// <summary>
        /// Initializes the <see cref="ModuleUninitializer" /> class.
        /// </summary>
        [SecurityCritical]
        static ModuleUninitializer()
        {
            // The lock is made before the instance, so AddHandler never meets a null lock.
            @lock = new object();
            _ModuleUninitializer = new ModuleUninitializer();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleUninitializer" /> class.
        /// Hidden utility class constructor
        /// </summary>
        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            // One handler serves both the unload of this domain and process exit.
            EventHandler handler = new EventHandler(SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }

        /// <summary>
        /// Invokes the registered handlers when the domain unloads or the process exits.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="arguments">The arguments.</param>
        [PrePrepareMethod]
        [SecurityCritical]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool firstEntry = false;

            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref firstEntry);

                // An exception from a handler ends the loop, and later handlers do not run. The
                // lock is still released.
                IEnumerator enumerator = GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        ((EventHandler)enumerator.Current).Invoke(source, arguments);
                    }
                }
                finally
                {
                    // A non-generic enumerator need not be IDisposable, so it is disposed only
                    // when it is.
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            finally
            {
                if (firstEntry == true)
                {
                    Monitor.Exit(@lock);
                }
            }
        }
    }
}

// Constants and Structures from CRT Header Files
[StructLayout(LayoutKind.Sequential, Size = 64)]
[NativeCppClass]
internal struct EHExceptionRecord
{
    /// <summary>
    /// Size = 64 fixes the struct at 64 bytes. The single long gives 8-byte alignment, and the
    /// remaining bytes are unnamed.
    /// </summary>
    private long value;

    /// <summary>
    /// A nested 32-byte block with the same one-field shape.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    [CLSCompliant(false)]
    [NativeCppClass]
    public struct EHParameters
    {
        private long value;
    }
}

/// <summary>
/// Only the 4-byte size is fixed, and nothing reads the field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HDC__
{
    private int value;
}

/// <summary>
/// Same 4-byte shape as HDC__.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HINSTANCE__
{
    private int value;
}

/// <summary>
/// Same 4-byte shape as HDC__.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HKEY__
{
    private int value;
}

/// <summary>
/// Same 4-byte shape as HDC__.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HRSRC__
{
    private int value;
}

/// <summary>
/// Same 4-byte shape as HDC__.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HWND__
{
    private int value;
}

/// <summary>
/// Eight bytes holding one long. The BITS wrappers hold pointers to this kind of struct and never
/// look inside.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IBackgroundCopyCallback
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IBackgroundCopyError
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IBackgroundCopyFile
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IBackgroundCopyJob
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IBackgroundCopyJob2
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IBackgroundCopyManager
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ICLRRuntimeHost
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ICatRegister
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IConnectionPoint
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IConnectionPointContainer
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ICorRuntimeHost
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ICreateErrorInfo
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IDispatch
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IEnumBackgroundCopyFiles
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IEnumBackgroundCopyJobs
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IErrorInfo
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IErrorLog
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IGlobalInterfaceTable
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IObjectWithSite
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IPersist
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IPersistStream
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IPropertyBag
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IProvideClassInfo2
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IRegistrarBase
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ISequentialStream
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IStream
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ITypeInfo
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ITypeInfo2
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ITypeLib
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IUnknown
{
    private long value;
}

/// <summary>
/// UnsafeValueType marks the struct as holding an unmanaged buffer, so a stack copy of it gets the
/// runtime's overrun protection. It is 12 bytes with int alignment.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
[UnsafeValueType]
internal struct _ACCESS_ALLOWED_ACE
{
    private int value;
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
[UnsafeValueType]
internal struct _ACCESS_DENIED_ACE
{
    private int value;
}

/// <summary>
/// Four bytes with only 2-byte alignment.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct _ACE_HEADER
{
    private short value;
}

/// <summary>
/// Eight bytes with only 2-byte alignment.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct _ACL
{
    private short value;
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
[UnsafeValueType]
internal struct _ACL_SIZE_INFORMATION
{
    private int value;
}

/// <summary>
/// Sixteen bytes with 8-byte alignment.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct _BG_FILE_INFO
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
[UnsafeValueType]
internal struct _BG_FILE_PROGRESS
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
[UnsafeValueType]
internal struct _BG_JOB_PROGRESS
{
    private long value;
}

/// <summary>
/// Twenty-four bytes, but only int-aligned, unlike _BG_JOB_PROGRESS of the same size.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
[UnsafeValueType]
internal struct _BG_JOB_TIMES
{
    private int value;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
[UnsafeValueType]
internal struct _EVENT_DATA_DESCRIPTOR
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
[UnsafeValueType]
internal struct _EVENT_DESCRIPTOR
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct _EXCEPTION_POINTERS
{
    private long value;
}

/// <summary>
/// Eight bytes with only 4-byte alignment, unlike _LARGE_INTEGER.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct _FILETIME
{
    private int value;
}

/// <summary>
/// Sixteen bytes at 4-byte alignment.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
[UnsafeValueType]
internal struct _GUID
{
    private int value;
}

/// <summary>
/// Sixty-four bytes at 2-byte alignment.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 64)]
[NativeCppClass]
[UnsafeValueType]
internal struct _IMAGE_DOS_HEADER
{
    private short value;
}

/// <summary>
/// Explicit layout puts the long at offset 0, so all 8 bytes read as one 64-bit value.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 8)]
[NativeCppClass]
internal struct _LARGE_INTEGER
{
    [FieldOffset(0)]
    private long value;

    /// <summary>
    /// A separate 8-byte type, int-aligned. It does not overlay the field above.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct Parts
    {
        private int value;
    }
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct _LUID
{
    private int value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct _Mbstatet
{
    private int value;
}

/// <summary>
/// Thirty-two bytes at 8-byte alignment, with a nested union type of 8 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 32)]
[NativeCppClass]
internal struct _OVERLAPPED
{
    private long value;

    /// <summary>
    /// Explicit 8-byte layout with the long at offset 0, the same shape as _LARGE_INTEGER.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 8)]
    [NativeCppClass]
    internal struct OffsetUnion
    {
        [FieldOffset(0)]
        private long value;

        [StructLayout(LayoutKind.Sequential, Size = 8)]
        [NativeCppClass]
        internal struct OffsetParts
        {
            private int value;
        }
    }
}

/// <summary>
/// Forty bytes at 8-byte alignment.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
internal struct _RTL_CRITICAL_SECTION
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal struct _SECURITY_ATTRIBUTES
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
internal struct _SECURITY_DESCRIPTOR
{
    private long value;
}

/// <summary>
/// Sixteen bytes at 2-byte alignment.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
[UnsafeValueType]
internal struct _SYSTEMTIME
{
    private short value;
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
[UnsafeValueType]
internal struct _SYSTEM_AUDIT_ACE
{
    private int value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct _TOKEN_PRIMARY_GROUP
{
    private long value;
}

/// <summary>
/// Sixteen bytes at 4-byte alignment.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
[UnsafeValueType]
internal struct _TOKEN_PRIVILEGES
{
    private int value;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct _TOKEN_USER
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 64)]
[NativeCppClass]
internal struct _TP_CALLBACK_ENVIRON_V1
{
    private long value;
}

/// <summary>
/// Seventy-two bytes, 8 more than the V1 layout above.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 72)]
[NativeCppClass]
internal struct _TP_CALLBACK_ENVIRON_V3
{
    private long value;
}
