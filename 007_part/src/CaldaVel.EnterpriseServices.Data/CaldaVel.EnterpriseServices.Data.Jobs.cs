using System;
using System.Linq;
using System.Runtime.InteropServices;
using Bits = BackgroundIntelligentTransfer;

namespace CaldaVel.EnterpriseServices.Data
{
    // The half of the wrapper that talks to the Background Intelligent Transfer Service: the calls that went through the
    // BITS COM interfaces go to the service's manager, job, file and error objects (BackgroundIntelligentTransfer).

    #region Enumerations

    /// <summary>
    /// Specifies the state of a background copy job.
    /// </summary>
    public enum JobState
    {
        /// <summary>
        /// These members are cast to and from the Bits enumerations by number (Queued 0 through
        /// Cancelled 8), so they must keep this order.
        /// </summary>
        Queued,
        Connecting,
        Transferring,
        Suspended,
        Error,
        TransientError,
        Transferred,
        Acknowledged,
        Cancelled
    }

    /// <summary>
    /// Specifies the kind of a background copy job.
    /// </summary>
    public enum JobType
    {
        /// <summary>
        /// Download is 0, Upload 1 and UploadReply 2, cast by number to and from Bits.BG_JOB_TYPE.
        /// </summary>
        Download,
        Upload,
        UploadReply
    }

    /// <summary>
    /// Specifies the priority of a background copy job.
    /// </summary>
    public enum JobPriority
    {
        /// <summary>
        /// Foreground is 0 and Low is 3. The Priority setter casts by number.
        /// </summary>
        Foreground,
        High,
        Normal,
        Low
    }

    /// <summary>
    /// Specifies which proxy a background copy job uses.
    /// </summary>
    public enum JobProxyUsage
    {
        /// <summary>
        /// Preconfig is 0, so default(JobProxySettings) asks for the preconfigured proxy.
        /// </summary>
        Preconfig,
        NoProxy,
        Override,
        AutoDetect
    }

    /// <summary>
    /// Specifies whether the credentials are for a server or a proxy.
    /// </summary>
    public enum AuthenticationTarget
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 is no named member.
        /// </summary>
        Server = 1,
        Proxy = 2
    }

    /// <summary>
    /// Specifies the authentication scheme of the credentials.
    /// </summary>
    public enum AuthenticationScheme
    {
        /// <summary>
        /// Numbered 1 to 5: Basic 1, Digest 2, Ntlm 3, Negotiate 4, Passport 5.
        /// </summary>
        Basic = 1,
        Digest,
        Ntlm,
        Negotiate,
        Passport
    }

    #endregion

    #region Exported Structures

    public partial struct FileProgress
    {
        internal FileProgress(long bytesTotal, long bytesTransferred, bool completed)
        {
            this._bytesTotal = bytesTotal;
            this._bytesTransferred = bytesTransferred;
            this._completed = completed;
        }
    }

    public partial struct JobProgress
    {
        internal JobProgress(long bytesTotal, long bytesTransferred, int filesTotal, int filesTransferred)
        {
            this._bytesTotal = bytesTotal;
            this._bytesTransferred = bytesTransferred;
            this._filesTotal = filesTotal;
            this._filesTransferred = filesTransferred;
        }
    }

    public partial struct JobTimes
    {
        internal JobTimes(DateTime creationTime, DateTime modificationTime, DateTime transferCompletionTime)
        {
            this._creationTime = creationTime;
            this._modificationTime = modificationTime;
            this._transferCompletionTime = transferCompletionTime;
        }
    }

    #endregion

    #region BackgroundCopyFile Class

    public sealed partial class BackgroundCopyFile
    {
        private Bits.TransferFile m_File;

        internal BackgroundCopyFile(Bits.TransferFile file)
        {
            this.m_File = file;
        }

        /// <summary>
        /// Gets the name of the file on the client.
        /// </summary>
        public string LocalName
        {
            get { return this.File.LocalName; }
        }

        /// <summary>
        /// Gets the address of the file on the server.
        /// </summary>
        public string RemoteName
        {
            get { return this.File.RemoteName; }
        }

        /// <summary>
        /// Gets the transfer progress of the file.
        /// </summary>
        public FileProgress Progress
        {
            // Each get reads the three values separately and builds a new FileProgress.
            get { return new FileProgress(this.File.BytesTotal, this.File.BytesTransferred, this.File.Completed); }
        }

        /// <summary>
        /// Every member goes through this check, so any use after ReleaseInterface throws
        /// ObjectDisposedException.
        /// </summary>
        private Bits.TransferFile File
        {
            get
            {
                if (this.m_File == null)
                {
                    throw new ObjectDisposedException("BackgroundCopyFile");
                }
                return this.m_File;
            }
        }

        /// <summary>
        /// This only drops the reference; later calls fail in the File check.
        /// </summary>
        private void ReleaseInterface()
        {
            this.m_File = null;
        }
    }

    #endregion

    #region BackgroundCopyError Class

    public sealed partial class BackgroundCopyError
    {
        private Bits.TransferError m_Error;

        internal BackgroundCopyError(Bits.TransferError error)
        {
            this.m_Error = error;
        }

        /// <summary>
        /// Gets the error as an exception that carries its description and HRESULT.
        /// </summary>
        public Exception Exception
        {
            get
            {
                if (this.m_Error == null)
                {
                    throw new ObjectDisposedException("BackgroundCopyError");
                }
                // A new COMException is built on each get, with the description as its message and
                // the code as its HResult.
                return new COMException(this.m_Error.Description, this.m_Error.Code);
            }
        }

        private void ReleaseInterface()
        {
            this.m_Error = null;
        }
    }

    #endregion

    #region BackgroundCopyJob Class

    public sealed partial class BackgroundCopyJob
    {
        private Bits.TransferJob m_Job;

        internal BackgroundCopyJob(Bits.TransferJob job)
        {
            this.m_Job = job;
        }

        public Guid Id
        {
            get { return this.Job.Id; }
        }

        public string DisplayName
        {
            get { return this.Job.DisplayName; }
        }

        public JobType Type
        {
            get { return (JobType)this.Job.Type; }
        }

        public JobState State
        {
            get { return (JobState)this.Job.State; }
        }

        public JobPriority Priority
        {
            get { return (JobPriority)this.Job.Priority; }
            set { this.Job.Priority = (Bits.BG_JOB_PRIORITY)value; }
        }

        /// <summary>
        /// Gets the number of errors that occurred while the job was transferred.
        /// </summary>
        public int ErrorCount
        {
            get { return this.Job.ErrorCount; }
        }

        /// <summary>
        /// Gets the last error of the job; the job must be in an error state.
        /// </summary>
        public BackgroundCopyError Error
        {
            get
            {
                Bits.TransferError error = this.Job.Error;
                // Throws unless the service reports an error and the job is in Error or
                // TransientError.
                if (error == null || (this.State != JobState.Error && this.State != JobState.TransientError))
                {
                    throw new InvalidOperationException("The job is not in an error state");
                }
                return new BackgroundCopyError(error);
            }
        }

        public JobProgress Progress
        {
            get
            {
                // One call fills all four counts, so they describe the same moment.
                this.Job.GetProgress(out long bytesTotal, out long bytesTransferred, out int filesTotal, out int filesTransferred);
                return new JobProgress(bytesTotal, bytesTransferred, filesTotal, filesTransferred);
            }
        }

        public JobTimes Times
        {
            get { return new JobTimes(this.Job.CreationTime, this.Job.ModificationTime, this.Job.TransferCompletionTime); }
        }

        public JobProxySettings ProxySettings
        {
            get { return new JobProxySettings((JobProxyUsage)this.Job.ProxyUsage, this.Job.ProxyList, this.Job.ProxyBypassList); }
            // The arrays in value are passed on as they are, without copying.
            set { this.Job.SetProxySettings((Bits.BG_JOB_PROXY_USAGE)value.ProxyUsage, value.ProxyList, value.ProxyBypassList); }
        }

        /// <summary>
        /// Gets or sets the time the service waits before it retries a job after a transient error.
        /// </summary>
        public TimeSpan MinimumRetryDelay
        {
            get { return this.Job.MinimumRetryDelay; }
            set { this.Job.MinimumRetryDelay = value; }
        }

        /// <summary>
        /// Gets or sets the time without progress after which a job in transient error is put in error.
        /// </summary>
        public TimeSpan NoProgressTimeout
        {
            get { return this.Job.NoProgressTimeout; }
            set { this.Job.NoProgressTimeout = value; }
        }

        public BackgroundCopyFile[] GetFiles()
        {
            // Each call wraps the files anew, so the returned objects are distinct from those of
            // earlier calls.
            return this.Job.EnumFiles().Select(it => new BackgroundCopyFile(it)).ToArray();
        }

        public void AddFile(string remoteName, string localName)
        {
            this.Job.AddFile(remoteName, localName);
        }

        public void SetCredentials(AuthenticationTarget target, AuthenticationScheme scheme, string userName, string password)
        {
            this.Job.SetCredentials((Bits.BG_AUTH_TARGET)target, (Bits.BG_AUTH_SCHEME)scheme, userName, password);
        }

        public void Resume()
        {
            this.Job.Resume();
        }

        public void Suspend()
        {
            this.Job.Suspend();
        }

        public void Complete()
        {
            this.Job.Complete();
        }

        public void Cancel()
        {
            this.Job.Cancel();
        }

        /// <summary>
        /// Same disposed check as in the file and error wrappers.
        /// </summary>
        private Bits.TransferJob Job
        {
            get
            {
                if (this.m_Job == null)
                {
                    throw new ObjectDisposedException("BackgroundCopyJob");
                }
                return this.m_Job;
            }
        }

        private void ReleaseInterface()
        {
            this.m_Job = null;
        }
    }

    #endregion

    #region BackgroundCopyManager Class

    public sealed partial class BackgroundCopyManager
    {
        private Bits.TransferQueue m_Manager;

        /// <summary>
        /// Connects to the Background Intelligent Transfer Service.
        /// </summary>
        public BackgroundCopyManager()
        {
            this.m_Manager = Bits.TransferQueue.Instance;
        }

        /// <summary>
        /// Gets the jobs in the transfer queue.
        /// </summary>
        /// <param name="allUsers">true for the jobs of every user, false for the jobs of the current user.</param>
        public BackgroundCopyJob[] GetJobs(bool allUsers)
        {
            // Each call builds new job wrappers, so the results of two calls share no objects.
            return this.Manager.EnumJobs().Select(it => new BackgroundCopyJob(it)).ToArray();
        }

        /// <summary>
        /// Creates a suspended job.
        /// </summary>
        public BackgroundCopyJob CreateJob(string displayName, JobType type)
        {
            // The new job starts suspended: add its files, then call Resume.
            return new BackgroundCopyJob(this.Manager.CreateJob(displayName, (Bits.BG_JOB_TYPE)type));
        }

        private Bits.TransferQueue Manager
        {
            get
            {
                if (this.m_Manager == null)
                {
                    throw new ObjectDisposedException("BackgroundCopyManager");
                }
                return this.m_Manager;
            }
        }

        private void ReleaseInterface()
        {
            this.m_Manager = null;
        }
    }

    #endregion
}
