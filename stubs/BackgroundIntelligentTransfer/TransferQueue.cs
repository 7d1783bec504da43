// Stand-in for the Windows Background Intelligent Transfer Service (BITS), which 007's wrapper
// (CaldaVel.EnterpriseServices.Data) reaches through the COM interfaces IBackgroundCopyManager, IBackgroundCopyJob,
// IBackgroundCopyFile and IBackgroundCopyError. BITS is a Windows service; this is a small background transfer queue
// kept in the calling process: jobs are created suspended, queued on Resume, and a worker thread uploads each job's
// file with an HTTP PUT to its remote name, recording progress, times and errors. Transient errors (no answer,
// time-outs, 5xx) are retried after the job's minimum retry delay until its no-progress time-out runs out; other
// errors put the job in the Error state until it is resumed or cancelled. Jobs live as long as the process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

namespace BackgroundIntelligentTransfer
{
	/// <summary>The states of a job (BG_JOB_STATE).</summary>
	public enum BG_JOB_STATE { QUEUED, CONNECTING, TRANSFERRING, SUSPENDED, ERROR, TRANSIENT_ERROR, TRANSFERRED, ACKNOWLEDGED, CANCELLED }

	/// <summary>The kinds of job (BG_JOB_TYPE).</summary>
	public enum BG_JOB_TYPE { DOWNLOAD, UPLOAD, UPLOAD_REPLY }

	/// <summary>The priorities of a job (BG_JOB_PRIORITY).</summary>
	public enum BG_JOB_PRIORITY { FOREGROUND, HIGH, NORMAL, LOW }

	/// <summary>How a job reaches the network (BG_JOB_PROXY_USAGE).</summary>
	public enum BG_JOB_PROXY_USAGE { PRECONFIG, NO_PROXY, OVERRIDE, AUTODETECT }

	/// <summary>Who asks for the credentials (BG_AUTH_TARGET).</summary>
	public enum BG_AUTH_TARGET { SERVER = 1, PROXY = 2 }

	/// <summary>The authentication schemes (BG_AUTH_SCHEME).</summary>
	public enum BG_AUTH_SCHEME { BASIC = 1, DIGEST, NTLM, NEGOTIATE, PASSPORT }

	/// <summary>The transfer queue: the service's manager object (IBackgroundCopyManager).</summary>
	public sealed class TransferQueue
	{
		private static readonly TransferQueue s_Instance = new TransferQueue();
		private readonly List<TransferJob> m_Jobs = new List<TransferJob>();
		private readonly Thread m_Worker;

		private TransferQueue()
		{
			m_Worker = new Thread(Run) { IsBackground = true, Name = "Background transfer queue" };
			m_Worker.Start();
		}

		/// <summary>The queue of this machine.</summary>
		public static TransferQueue Instance
		{
			get { return s_Instance; }
		}

		/// <summary>Creates a suspended job.</summary>
		public TransferJob CreateJob(string displayName, BG_JOB_TYPE type)
		{
			if (string.IsNullOrEmpty(displayName))
			{
				throw new ArgumentException("A job needs a display name", "displayName");
			}
			if (type != BG_JOB_TYPE.UPLOAD)
			{
				throw new NotSupportedException("This transfer queue uploads only");
			}
			var job = new TransferJob(this, displayName, type);
			lock (m_Jobs)
			{
				m_Jobs.Add(job);
			}
			return job;
		}

		/// <summary>The jobs not yet completed or cancelled.</summary>
		public TransferJob[] EnumJobs()
		{
			lock (m_Jobs)
			{
				return m_Jobs.ToArray();
			}
		}

		internal void Remove(TransferJob job)
		{
			lock (m_Jobs)
			{
				m_Jobs.Remove(job);
			}
		}

		internal void Signal()
		{
			lock (m_Jobs)
			{
				Monitor.PulseAll(m_Jobs);
			}
		}

		private void Run()
		{
			while (true)
			{
				TransferJob next;
				lock (m_Jobs)
				{
					next = m_Jobs.FirstOrDefault(it => it.TakeIfDue());
					if (next == null)
					{
						Monitor.Wait(m_Jobs, 200);
						continue;
					}
				}
				next.Transfer();
			}
		}
	}

	/// <summary>A file of a job (IBackgroundCopyFile).</summary>
	public sealed class TransferFile
	{
		internal TransferFile(string remoteName, string localName)
		{
			RemoteName = remoteName;
			LocalName = localName;
		}

		public string RemoteName { get; private set; }

		public string LocalName { get; private set; }

		public long BytesTotal { get; internal set; } = -1;

		public long BytesTransferred { get; internal set; }

		public bool Completed { get; internal set; }
	}

	/// <summary>The last error of a job (IBackgroundCopyError).</summary>
	public sealed class TransferError
	{
		internal TransferError(int code, string description)
		{
			Code = code;
			Description = description;
		}

		/// <summary>The HRESULT of the error.</summary>
		public int Code { get; private set; }

		public string Description { get; private set; }
	}

	/// <summary>A job of the queue (IBackgroundCopyJob and IBackgroundCopyJob2).</summary>
	public sealed class TransferJob
	{
		private const int HttpErrorBase = unchecked((int)0x80190000);
		private readonly TransferQueue m_Queue;
		private readonly List<TransferFile> m_Files = new List<TransferFile>();
		private DateTime m_RetryTime;
		private DateTime m_LastProgress;
		private NetworkCredential m_ProxyCredentials;

		internal TransferJob(TransferQueue queue, string displayName, BG_JOB_TYPE type)
		{
			m_Queue = queue;
			Id = Guid.NewGuid();
			DisplayName = displayName;
			Type = type;
			State = BG_JOB_STATE.SUSPENDED;
			Priority = BG_JOB_PRIORITY.NORMAL;
			MinimumRetryDelay = TimeSpan.FromMinutes(10);
			NoProgressTimeout = TimeSpan.FromDays(14);
			ProxyUsage = BG_JOB_PROXY_USAGE.PRECONFIG;
			CreationTime = ModificationTime = DateTime.Now;
		}

		public Guid Id { get; private set; }

		public string DisplayName { get; private set; }

		public BG_JOB_TYPE Type { get; private set; }

		public BG_JOB_STATE State { get; private set; }

		public BG_JOB_PRIORITY Priority { get; set; }

		public TimeSpan MinimumRetryDelay { get; set; }

		public TimeSpan NoProgressTimeout { get; set; }

		public BG_JOB_PROXY_USAGE ProxyUsage { get; private set; }

		public string[] ProxyList { get; private set; }

		public string[] ProxyBypassList { get; private set; }

		public int ErrorCount { get; private set; }

		/// <summary>The last error, or null.</summary>
		public TransferError Error { get; private set; }

		public DateTime CreationTime { get; private set; }

		public DateTime ModificationTime { get; private set; }

		public DateTime TransferCompletionTime { get; private set; }

		public TransferFile[] EnumFiles()
		{
			lock (this)
			{
				return m_Files.ToArray();
			}
		}

		public void AddFile(string remoteName, string localName)
		{
			lock (this)
			{
				if (Type != BG_JOB_TYPE.DOWNLOAD && m_Files.Count > 0)
				{
					throw new InvalidOperationException("An upload job holds one file");
				}
				if (!Uri.TryCreate(remoteName, UriKind.Absolute, out var uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
				{
					throw new ArgumentException("The remote name is not an HTTP address: " + remoteName, "remoteName");
				}
				CheckOpen();
				m_Files.Add(new TransferFile(remoteName, Path.GetFullPath(localName)));
				Touch();
			}
		}

		public void SetProxySettings(BG_JOB_PROXY_USAGE usage, string[] proxyList, string[] proxyBypassList)
		{
			lock (this)
			{
				if (usage == BG_JOB_PROXY_USAGE.OVERRIDE && (proxyList == null || proxyList.Length == 0))
				{
					throw new ArgumentException("Override needs a proxy", "proxyList");
				}
				ProxyUsage = usage;
				ProxyList = proxyList;
				ProxyBypassList = proxyBypassList;
				Touch();
			}
		}

		public void SetCredentials(BG_AUTH_TARGET target, BG_AUTH_SCHEME scheme, string userName, string password)
		{
			lock (this)
			{
				if (target != BG_AUTH_TARGET.PROXY || scheme != BG_AUTH_SCHEME.BASIC)
				{
					throw new NotSupportedException("This transfer queue takes basic proxy credentials only");
				}
				m_ProxyCredentials = new NetworkCredential(userName, password);
			}
		}

		/// <summary>Queues a suspended job, or retries one in error.</summary>
		public void Resume()
		{
			lock (this)
			{
				CheckOpen();
				if (m_Files.Count == 0)
				{
					throw new InvalidOperationException("The job has no files");
				}
				if (State == BG_JOB_STATE.SUSPENDED || State == BG_JOB_STATE.ERROR || State == BG_JOB_STATE.TRANSIENT_ERROR)
				{
					State = BG_JOB_STATE.QUEUED;
					m_LastProgress = DateTime.Now;
					m_RetryTime = DateTime.MinValue;
					Touch();
				}
			}
			m_Queue.Signal();
		}

		public void Suspend()
		{
			lock (this)
			{
				CheckOpen();
				State = BG_JOB_STATE.SUSPENDED;
				Touch();
			}
		}

		/// <summary>Ends a transferred job; it leaves the queue.</summary>
		public void Complete()
		{
			lock (this)
			{
				if (State != BG_JOB_STATE.TRANSFERRED)
				{
					throw new InvalidOperationException("The job is not transferred");
				}
				State = BG_JOB_STATE.ACKNOWLEDGED;
			}
			m_Queue.Remove(this);
		}

		/// <summary>Ends a job without completing it; it leaves the queue.</summary>
		public void Cancel()
		{
			lock (this)
			{
				if (State == BG_JOB_STATE.ACKNOWLEDGED)
				{
					throw new InvalidOperationException("The job is acknowledged");
				}
				State = BG_JOB_STATE.CANCELLED;
			}
			m_Queue.Remove(this);
		}

		/// <summary>Totals of the job's files.</summary>
		public void GetProgress(out long bytesTotal, out long bytesTransferred, out int filesTotal, out int filesTransferred)
		{
			lock (this)
			{
				bytesTotal = m_Files.Any(it => it.BytesTotal < 0) ? -1 : m_Files.Sum(it => it.BytesTotal);
				bytesTransferred = m_Files.Sum(it => it.BytesTransferred);
				filesTotal = m_Files.Count;
				filesTransferred = m_Files.Count(it => it.Completed);
			}
		}

		/// <summary>Called by the worker under the queue's lock: takes the job if it is due for a transfer.</summary>
		internal bool TakeIfDue()
		{
			lock (this)
			{
				if (State == BG_JOB_STATE.TRANSIENT_ERROR && DateTime.Now >= m_RetryTime)
				{
					State = BG_JOB_STATE.QUEUED;
				}
				if (State != BG_JOB_STATE.QUEUED)
				{
					return false;
				}
				State = BG_JOB_STATE.CONNECTING;
				Touch();
				return true;
			}
		}

		/// <summary>Uploads the job's file (an upload job holds one).</summary>
		internal void Transfer()
		{
			TransferFile file = EnumFiles()[0];
			try
			{
				using (var source = new FileStream(file.LocalName, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					var request = (HttpWebRequest)WebRequest.Create(file.RemoteName);
					request.Method = "PUT";
					request.ContentLength = source.Length;
					request.AllowWriteStreamBuffering = false;
					request.Proxy = CreateProxy();
					// BITS is a process of its own: it shares no connection with the caller's requests and keeps none
					// open between transfers, which the server may close while the next one begins
					request.ConnectionGroupName = typeof(TransferQueue).FullName;
					request.KeepAlive = false;
					file.BytesTotal = source.Length;
					file.BytesTransferred = 0;
					var buffer = new byte[65536];
					using (var target = request.GetRequestStream())
					{
						SetState(BG_JOB_STATE.TRANSFERRING);
						int count;
						while ((count = source.Read(buffer, 0, buffer.Length)) > 0)
						{
							target.Write(buffer, 0, count);
							file.BytesTransferred += count;
							m_LastProgress = DateTime.Now;
						}
					}
					using (request.GetResponse())
					{
					}
				}
				lock (this)
				{
					file.Completed = true;
					if (State == BG_JOB_STATE.TRANSFERRING)
					{
						State = BG_JOB_STATE.TRANSFERRED;
						TransferCompletionTime = DateTime.Now;
						Touch();
					}
				}
			}
			catch (WebException error)
			{
				var response = error.Response as HttpWebResponse;
				if (response != null)
				{
					int status = (int)response.StatusCode;
					response.Close();
					Fail(HttpErrorBase | status, string.Format("The server returned HTTP status {0} ({1})", status, response.StatusDescription), status >= 500);
				}
				else
				{
					Fail(error.HResult, error.Message, true);
				}
			}
			catch (Exception error)
			{
				Fail(error.HResult, error.Message, false);	// a missing or unreadable file, a refused address
			}
		}

		private IWebProxy CreateProxy()
		{
			switch (ProxyUsage)
			{
				case BG_JOB_PROXY_USAGE.NO_PROXY:
					return null;
				case BG_JOB_PROXY_USAGE.OVERRIDE:
					return new WebProxy(ProxyList[0], true, ProxyBypassList) { Credentials = m_ProxyCredentials };
				default:
					return WebRequest.DefaultWebProxy;
			}
		}

		private void Fail(int code, string description, bool transient)
		{
			lock (this)
			{
				if (State != BG_JOB_STATE.CONNECTING && State != BG_JOB_STATE.TRANSFERRING)
				{
					return;	// suspended or cancelled meanwhile
				}
				ErrorCount++;
				Error = new TransferError(code, description);
				if (transient && DateTime.Now - m_LastProgress < NoProgressTimeout)
				{
					State = BG_JOB_STATE.TRANSIENT_ERROR;
					m_RetryTime = DateTime.Now + MinimumRetryDelay;
				}
				else
				{
					State = BG_JOB_STATE.ERROR;
				}
				Touch();
			}
		}

		private void SetState(BG_JOB_STATE state)
		{
			lock (this)
			{
				if (State == BG_JOB_STATE.CONNECTING)
				{
					State = state;
					Touch();
				}
			}
		}

		private void CheckOpen()
		{
			if (State == BG_JOB_STATE.ACKNOWLEDGED || State == BG_JOB_STATE.CANCELLED)
			{
				throw new InvalidOperationException("The job has ended");
			}
		}

		private void Touch()
		{
			ModificationTime = DateTime.Now;
		}
	}
}
