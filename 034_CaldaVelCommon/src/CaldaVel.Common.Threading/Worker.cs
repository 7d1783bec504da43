using CaldaVel.Common;
using System;
using System.Threading;


namespace CaldaVel.Common.Threading
{
	#region Worker

	/// <summary>
	/// A <see cref="Worker"/> is a unit of work performed on a dedicated <see cref="AssignableWorkerThread "/>.
	/// <para>
	/// Each <see cref="Worker"/> corresponds to asynchronous notifications from
	/// an external data source such as a database, a file, or a network socket.
	/// </para><para>	
	/// The <see cref="Worker"/> base class is abstract and provides the common framework for asynchronous data access. 
	/// Subclasses must override several methods to acquire and release data.
	/// <see cref="PollingWorker"/> extends this base class to implement periodic polling behavior.
	/// <see cref="DelegateWorker"/> extends this base class to invoke data acquisition via delegate functions.
	/// </para><para>
	/// <see cref="Worker"/> implements the basic lifecycle state machine via the IsSuspended, IsAttached and IsRunning properties. 
	/// A <see cref="Worker"/> is always in one of three possible states at any given time.
	/// (1) An <b>Unattached</b> <see cref="Worker"/> is not associated with an AssignableWorkerThread. 
	/// (2) An <b>Active</b> <see cref="Worker"/> is associated with an AssignableWorkerThread but is not suspended.
	/// (3) A <b>Suspended</b> <see cref="Worker"/> has been temporarily suspended and so will not run. 
	/// </para>
	/// </summary>
    public abstract class Worker
	{
		#region PublicInterface

		/// <summary>
		/// Signal calling thread to end wait
		/// </summary>
        public abstract WaitHandle WaitHandle
		{
			get;
		}

        public abstract bool UsesMessageQueue
		{
			get;
		}
        protected abstract void OnStart();
        protected abstract void OnStop();
        protected abstract void OnSuspend();
        protected abstract void OnResume();
        protected abstract void OnRun();

        /// <summary>
        /// Called after WaitHandle is signaled
        /// </summary>
        protected abstract void OnServiceMessageQueue();

		/// <summary>
		/// Returns the time at which this worker is next eligible to be run.
		/// <para>Setting this to DateTime.MaxValue indicates the worker may be run at 
		/// any time. Setting this to DateTime.MinValue indicates the worker has
		/// no more work to be done until it is explicitly resumed.
		/// </para>
		/// </summary>
        public DateTime NextPollTime
		{
			// While suspended, the stored time is hidden behind DateTime.MaxValue. Resume does not
			// change it, so the same time shows again afterwards.
			get { return IsSuspended ? DateTime.MaxValue : m_NextPollTime; }
		}

		// Default time to next poll. This is the time 
		// that the worker is next eligible to run. Subclasses
		// can change this value as needed.
        private DateTime m_NextPollTime = DateTime.MaxValue;

		#region Properties

        internal bool IsAttached
		{
			get { return m_IsAttached; }
			set { m_IsAttached = value; }
		}

        internal bool IsRunning
		{
			get { return m_IsRunning; }
			set { m_IsRunning = value; }
		}

        public bool IsSuspended
		{
			get { return m_IsSuspended; }
		}

		/// <summary>
		/// Gets or sets the name of the worker.
		/// </summary>
        public string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}
		#endregion

		/// <summary>
		/// Suspend work
		/// </summary>
        public void Suspend()
		{
            if (!string.IsNullOrEmpty(this.Name))
            {				
				Log.Debug("Worker: Suspending worker {0}", Name);
			}
			// Suspend and Resume share this lock, so the flag and the subclass hook change
			// together.
			lock(this)
			{
				// Only a running, unsuspended worker is suspended. Repeated calls and calls before
				// Start change nothing. Start assigns Thread before a worker can be marked
				// running.
				if (!IsSuspended && IsRunning)
				{
					// Indicate we need to suspend
                    m_IsSuspended = true;

					// Call custom handler for subclass-specific logic
					OnSuspend();

					// Update thread state
					Thread.UpdateState();
				}
			}
		}


		/// <summary>
		/// Resume work
		/// </summary>
        public void Resume()
		{
            if (!string.IsNullOrEmpty(this.Name))
            {				
				Log.Debug("Worker: Resuming worker {0}", Name);
			}
            lock (this)
            {
				// The suspended flag is not cleared by Stop. A stopped worker can therefore reach
				// this point with Thread null, hence the check below.
				if (IsSuspended)
				{
					// Clear suspended
                    m_IsSuspended = false;

					// Call custom handler for subclass-specific logic
					OnResume();

					// Update worker thread state
					if (Thread != null)
						Thread.UpdateState();
				}
			}
		}
		#endregion

		#region Private/Protected Implementation

		protected Worker()
		{
			// Currently no additional logic needed
		}
				
		protected AssignableWorkerThread Thread
		{
			get { return m_Thread; }
		}

        internal void Start(AssignableWorkerThread thread)
		{
			try
			{
				m_Thread = thread;
				OnStart();
			}
			finally
			{
				// A worker is marked running even when OnStart throws, with Thread already
				// assigned.
				m_IsRunning = true;
			}
		}

        internal void Stop()
		{
			try
			{
				OnStop();
			}
			finally
			{
				// A worker always leaves the running state and drops its thread, even when OnStop
				// throws. IsSuspended is left as it is.
				m_IsRunning = false;
				m_Thread = null;
			}
		}

        internal void Run()
		{
			OnRun();
		}

        internal void ServiceMessageQueue()
		{
			OnServiceMessageQueue();
		}

		protected void SetNextPollTime(DateTime pollTime)
		{
			m_NextPollTime = pollTime;
		}

		protected void SetNextPollTime(int milliseconds)
		{
			// The time is relative to DateTime.Now at the moment of the call.
			m_NextPollTime = DateTime.Now.Add(new TimeSpan(0, 0, 0, 0, milliseconds));
		}

		bool m_IsAttached = false;
		bool m_IsRunning = false;
		bool m_IsSuspended = false;
		string m_Name;
        private AssignableWorkerThread m_Thread;
		#endregion
	}
	#endregion
}
