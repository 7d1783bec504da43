using System;
using System.Collections;
using System.Threading;
using System.Runtime.InteropServices;

using CaldaVel.Common;

namespace CaldaVel.Common.Threading
{
	/// <summary>
	/// Provides an asynchronous execution context for a group of user supplied <see cref="Worker"/> delegates.
	/// </summary>
	public class AssignableWorkerThread : IAssignableWorkerThread, System.IDisposable
	{
		private const int defaultThreadTerminateTimeout = 30000;

		private System.Threading.Thread m_Thread;
		private System.Threading.ApartmentState m_ApartmentState = System.Threading.ApartmentState.Unknown;
		private System.Collections.ArrayList m_Workers = new System.Collections.ArrayList();
		private System.Threading.AutoResetEvent m_StateChangeSignal = new System.Threading.AutoResetEvent(false);
		private System.Threading.ManualResetEvent m_ThreadStartedSignal = new System.Threading.ManualResetEvent(false);
		private Worker m_MessageQueueWorker;
		private bool m_StopRequest;
		private int m_ThreadID;

		// message queue wait 'mask' constant specifies to await any message queue event
		private const int QS_KEY            = 0x0001;
		private const int QS_MOUSEMOVE      = 0x0002;
		private const int QS_MOUSEBUTTON    = 0x0004;
		private const int QS_POSTMESSAGE    = 0x0008;
		private const int QS_TIMER          = 0x0010;
		private const int QS_PAINT          = 0x0020;
		private const int QS_SENDMESSAGE    = 0x0040;
		private const int QS_HOTKEY         = 0x0080;
		private const int QS_ALLPOSTMESSAGE = 0x0100;
		private const int QS_RAWINPUT       = 0x0400;
		private const int QS_MOUSE          = (QS_MOUSEMOVE | QS_MOUSEBUTTON);
		private const int QS_INPUT          = (QS_MOUSE | QS_KEY | QS_RAWINPUT);
		private const int QS_ALLEVENTS      = (QS_INPUT | QS_POSTMESSAGE | QS_TIMER | QS_PAINT | QS_HOTKEY);
		/// <summary>
		/// Passed as the wake mask, so posted messages, sent messages and any input all end the
		/// wait.
		/// </summary>
		private const int QS_ALLINPUT       = (QS_INPUT | QS_POSTMESSAGE | QS_TIMER | QS_PAINT | QS_HOTKEY | QS_SENDMESSAGE);

		// return values from MsgWaitForMultipleObjects
		private const int STATUS_WAIT_0 = 0;
		private const int STATUS_ABANDONED_WAIT_0 = 0x00000080;

		// return values from WaitForMultipleObjects
		private const int WAIT_OBJECT_0  = (STATUS_WAIT_0 + 0);
		private const int WAIT_ABANDONED_0 = (STATUS_ABANDONED_WAIT_0 + 0);

		/// <summary>
		/// Initializes a new instance of AssignableWorkerThread using the default thread apartment
		/// state.
		/// </summary>
		public AssignableWorkerThread()
		{
			// Run is the thread body. Start creates a fresh Thread after the first run, because a
			// finished Thread cannot be started again.
			m_Thread = new System.Threading.Thread(new ThreadStart(Run));
		}

		
		/// <summary>
		/// Initializes a new instance of AssignableWorkerThread given a thread apartment state.
		/// </summary>
		/// <param name="state">The apartment state to apply to this thread</param>
		public AssignableWorkerThread(System.Threading.ApartmentState state) : this()
		{
			m_Thread.SetApartmentState(state);
			m_ApartmentState = state;
		}

		/// <summary>
		/// Invokes Stop(TimeSpan, bool) with a zero timeout and then closes this instance's event signal.
		/// </summary>
		public void Dispose()
		{
			// With a zero timeout and abort set, a worker thread that has not already ended is
			// interrupted and aborted at once.
			Stop(TimeSpan.Zero, true);
			m_StateChangeSignal.Close();
			GC.SuppressFinalize(this);
		}


		/// <summary>
		/// Starts execution of this thread.
		/// </summary>
		/// <exception cref="CaldaVelException">Thrown if the thread is already executing</exception>
		public void Start()
		{
			if (IsAlive)
			{
				throw new CaldaVelException("Worker thread {0} has already been started", m_Thread.Name);
			}

			// Carries the name and apartment state over to the new Thread, because they belong to
			// each Thread object.
			if ((m_Thread.ThreadState & ThreadState.Unstarted) == 0)
			{
				System.Threading.Thread thread = new System.Threading.Thread(new ThreadStart(Run));
				if (m_Thread.Name != null)
					thread.Name = m_Thread.Name;
				thread.SetApartmentState(m_ApartmentState);
				m_Thread = thread;
			}

			Log.Debug("Worker thread [{0}] starting", m_Thread.Name);
			m_StopRequest = false;
			m_ThreadID = 0;
			m_ThreadStartedSignal.Reset();
			m_Thread.Start();
			// Blocks until Run has recorded its thread id and built its handle arrays. Run's
			// finally also sets this signal, so Start returns even if Run fails early.
			m_ThreadStartedSignal.WaitOne();
		}


		/// <summary>
		/// Stops execution of the thread.
		/// </summary>
		/// <param name="timeout">Time to wait for thread to terminate in milliseconds</param>
		/// <param name="abort">If true, forcibly terminate the worker thread if it fails to respond to
		///		requests to terminate in a timely manner</param>
		public void Stop(int timeout, bool abort)
		{
			Stop(TimeSpan.FromMilliseconds(timeout), abort);
		}


		/// <summary>
		/// Stops execution of the thread.
		/// </summary>
		/// <param name="timeout">Time to wait for thread to terminate</param>
		/// <param name="abort">If true, forcibly terminate the worker thread if it fails to respond to
		///		requests to terminate in a timely manner</param>
		public void Stop(TimeSpan timeout, bool abort)
		{
			// Return silently if thread not running
			//
			if (!IsAlive)
				return;

			Log.Debug("Worker thread [{0}] terminating", m_Thread.Name);

			lock (this)
			{
				// The flag is read at the top of the loop. UpdateState wakes a blocked wait so the
				// flag is seen without waiting for a poll.
				m_StopRequest = true;
				UpdateState();
			}

			// Prevent deadlock if this method is called from within the thread itself
			//
			if (IsCurrentlyRunningOnWorkerThread)
				return;
			
			if (!m_Thread.Join(timeout))
			{
				Log.Error("Worker thread [{0}] failed to terminate in a timely manner",
					m_Thread.Name);
				
				if (abort)
				{
					// Interrupt is tried first so that a blocking call can end through
					// ThreadInterruptedException. Abort follows it.
					m_Thread.Interrupt();
					m_Thread.Abort();
					Log.Debug("Worker thread [{0}] has been aborted", m_Thread.Name);
				}
			}
		}


		/// <summary>
		/// Attaches a Worker delegate to this thread.  The worker must implement the
		/// start, stop, suspend, resume, run, and serviceMessageQueue operations.
		/// </summary>
		/// <param name="worker">The <see cref="Worker"/> to add</param>
		public void Add(Worker worker)
		{
			if (worker.IsAttached)
				throw new CaldaVelException("Cannot attach a Worker to multiple AssignableWorkerThread instances");

			lock (this)
			{
				if (worker.UsesMessageQueue)
				{
					if (m_MessageQueueWorker != null)
						throw new CaldaVelException("Only one message queue worker may exist in a worker thread at a time");

					// Only one worker may service the message queue, because every queue event is
					// passed to this single worker.
					m_MessageQueueWorker = worker;
				}

				m_Workers.Add(worker);
				// The worker is started on the worker thread by GetWaitHandles after UpdateState
				// wakes it, not here.
				worker.IsAttached = true;
				UpdateState();
			}
		}


		/// <summary>
		/// Detaches a Worker delegate from this thread.
		/// </summary>
		/// <param name="worker">The <see cref="Worker"/> to remove</param>
		public void Remove(Worker worker)
		{
			lock (this)
			{
				if (!m_Workers.Contains(worker))
					throw new CaldaVelException("Worker is not attached to the AssignableWorkerThread, cannot be removed");

				worker.IsAttached = false;
				
				// While the thread runs, the worker stays in the list marked detached.
				// GetWaitHandles then stops and removes it on the worker thread.
				if (!IsAlive)
				{
					m_Workers.Remove(worker);

					if (worker == m_MessageQueueWorker)
						m_MessageQueueWorker = null;
				}

				UpdateState();
			}
		}


		/// <summary>
		/// Gets or sets the name of this thread.
		/// </summary>
		public string Name
		{
			get
			{
				return m_Thread.Name;
			}
			set
			{
				m_Thread.Name = value;
			}
		}


		/// <summary>
		/// Gets a value indicating thether this thread is currently executing.
		/// </summary>
		public bool IsAlive
		{
			get { return m_Thread.IsAlive; }
		}

		/// <summary>
		/// Gets a value indicating whether the calling thread is the same as the thread that is
		/// executing this object.  
		/// </summary>
		public bool IsCurrentlyRunningOnWorkerThread
		{
			// m_ThreadID is set by Run on the worker thread. Before that, Start resets it to zero.
			get { return ThreadWrapper.ThreadID == m_ThreadID; }
		}


		/// <summary>
		/// Gets or sets a value indicating the scheduling priority of this thread.
		/// </summary>
		public ThreadPriority Priority
		{
			get
			{
				return m_Thread.Priority;
			}
			set
			{
				m_Thread.Priority = value;
			}
		}


		/// <summary>
		/// Waits for any specified handles to a thread message queue to be signalled.  A message
		/// queue handle is signaled when a new message of the specified type is inserted into the thread 
		/// message queue.
		/// </summary>
		/// <param name="nCount">The number of handles in the array pointed to by pHandles</param>
		/// <param name="pHandles">
		///		An array of object handles.  The array can contain handles to any synchornization objects
		///		such as event, mutex, semaphore.
		///	</param>
		///	<param name="bWaitAll">
		///		If TRUE, the function returns when the states of all objects in the pHandles array
		///		are signaled.  If FALSE, the function returns when the state of any one of the
		///		objects is set to signaled.  In the latter case, the return value indicates the
		///		object whose state caused the function to return.
		///	</param>
		///	<param name="dwMilliseconds">
		///		The time-out interval, in milliseconds.  The function returns if the neccessary
		///		conditions specified by bWaitAll are not satisfied during the time-out interval.  Passing a
		///		a value of 0 test the state of the specified objects and returns immediately.  Passing.
		///		the value INFINITE (int -1) specifies the time-out interval of the function never elapses.
		///	</param>
		///	<param name="dwWakeMask">
		///		Specifies input types for which and event object handle will be signaled when
		///		input of that type for the current thread
		///	</param>
		[DllImport("user32.dll", EntryPoint="MsgWaitForMultipleObjects")]
		private static extern uint MsgWaitForMultipleObjects(int nCount, IntPtr[] pHandles, bool bWaitAll, int dwMilliseconds, int dwWakeMask);


		#region GetNativeWaitHandle

		/// <summary>
		/// Gets the windows handle backing the specified .NET <see cref="WaitHandle"/> object.
		/// Usually these are mutex, semaphore, or event object handles.
		/// </summary>
		/// <param name="waitHandle">The .NET wait handle object to get</param>
		/// <returns>The native handle backing the specified .NET wait handle object</returns>
		public static IntPtr GetNativeWaitHandle(System.Threading.WaitHandle waitHandle)
		{
			// DangerousGetHandle adds no reference, so the WaitHandle must stay open for as long
			// as the native value is used.
			SafeHandle safeHandle = waitHandle.SafeWaitHandle;

			if (safeHandle.IsClosed || safeHandle.IsInvalid)
			{
				throw new CaldaVelException("Invalid or closed wait handle passed to AssignableWorkerThread.GetNativeWaitHandle");
			}

			return waitHandle.SafeWaitHandle.DangerousGetHandle();
		}
		#endregion GetNativeWaitHandle


		/// <summary>
		/// Manages worker and event execution
		/// </summary>
		private void Run()
		{
			WaitHandle[] waitHandles;
			IntPtr[] nativeWaitHandles;
			Worker nextPollWorker;
			int timeout, result;

			try
			{
				Log.Debug("Worker thread [{0}] started", m_Thread.Name);

				m_ThreadID = ThreadWrapper.ThreadID;
				waitHandles = GetWaitHandles();
				nativeWaitHandles = ConvertWaitHandlesToNativeHandles(waitHandles);
				m_ThreadStartedSignal.Set();

				for (;;)
				{
					try
					{
						if (m_StopRequest)
							break;

						// Determine the timeout that will result in the next polling event
						//
						nextPollWorker = null;
						// A timeout of -1 means no worker is polling, and the wait is then
						// infinite. In that case nextPollWorker is null, but WaitTimeout is never
						// returned.
						timeout = GetWaitTimeout(out nextPollWorker);

						// Await the next event
						//
						if (m_MessageQueueWorker != null)
						{
							// A result equal to the handle count means a message arrived in the
							// queue. WaitAny cannot return that value.
							result = (int) MsgWaitForMultipleObjects(nativeWaitHandles.Length, 
								nativeWaitHandles, false, timeout, QS_ALLINPUT);
						}
						else
						{
							result = WaitHandle.WaitAny(waitHandles, timeout, false);
						}

						// Check for a due polling event
						//
						if (result == WaitHandle.WaitTimeout)
						{
							nextPollWorker.Run();
						}

						// Check for neccessity to suspend or resume workers
						//
						else if (result == 0)
						{
							waitHandles = GetWaitHandles();
							nativeWaitHandles = ConvertWaitHandlesToNativeHandles(waitHandles);
						}

						// Check for message queue event
						//
						else if (result == waitHandles.Length)
						{
							if (m_MessageQueueWorker == null)
							{
								throw new CaldaVelException("Message queue event pending and no workers support window message queueing");
							}

							m_MessageQueueWorker.ServiceMessageQueue();
						}

						// Check for an event action
						//
						else
						{
							// Find the runnable worker wait handle in the collection and execute it
							//
							Worker worker = null;

							lock(this)
							{
								foreach(Worker w in m_Workers)
								{
									// Indexes into waitHandles work because the native array is
									// built in the same order.
									if (w.WaitHandle == waitHandles[result])
									{
										worker = w;
										break;
									}
								}
							}

							if (worker != null)
							{
								worker.Run();
							}
							else
							{
								Log.Debug("Worker not found on worker thread [{0}]", m_Thread.Name);
							}
						}
					}
					catch (ThreadInterruptedException)
					{
						// Raised by Interrupt from Stop. This ends the loop, whereas other
						// exceptions are logged and the loop continues.
						break;
					}
					catch(System.Exception ex)
					{
						Log.Error(ex,
							"An unexpected error occurred in worker thread [{0}].  Resuming.",
							m_Thread.Name);
					}
				}
			}
			catch(System.Exception ex)
			{
				Log.Error(ex,
					"An unexpected error occurred in worker thread [{0}].  Thread terminating.",
						m_Thread.Name);
			}
			finally
			{
				m_ThreadStartedSignal.Set();

				if (Log.IsSupressed)
				{
					Log.ResumeAllCategories();
				}

				// Every worker still listed is stopped when the thread exits, however it exits.
				lock (this)
				{
					foreach (Worker worker in m_Workers)
						worker.Stop();
				}

				Log.Debug("Worker thread [{0}] terminated", m_Thread.Name);
			}
		}


		/// <summary>
		/// Updates the thread state informing the thread that an event handle has been added or 
		/// removed from the list of watched events.
		/// </summary>
		internal void UpdateState()
		{
			m_StateChangeSignal.Set();
		}


		/// <summary>
		/// Builds the array of wait handles to monitor, starting newly attached workers and
		/// stopping and removing detached ones
		/// </summary>
		private WaitHandle[] GetWaitHandles()
		{
			// Accumulate waitable event handles from the workers that can use them
			//
			ArrayList waitHandles = new ArrayList();
			// Must stay first. Run treats a result of 0 as a change of state.
			waitHandles.Add(m_StateChangeSignal);

			WaitHandle[] waitHandleArray;

			lock(this)
			{
				ArrayList deadWorkers = null;
				foreach(Worker worker in m_Workers)
				{
					if (worker.IsAttached)
					{
						// Workers are started here, on the worker thread, the first time they are
						// seen attached.
						if (!worker.IsRunning)
						{
							worker.Start(this);
						}

						// Suspended workers take no handle, so their events are not awaited until
						// a rebuild.
						if (!worker.IsSuspended)
						{
							WaitHandle handle = worker.WaitHandle;
							if (handle != null)
							{
								waitHandles.Add(handle);
							}
						}
					}
					else
					{
						if (worker.IsRunning)
						{
							worker.Stop();
						}

						if (deadWorkers == null)
						{
							deadWorkers = new ArrayList();
						}

						deadWorkers.Add(worker);
					}
				}

				// Remove non-running, detached workers
				//
				if (deadWorkers != null)
				{
					// Removal is done after the loop, because an ArrayList cannot change while it
					// is being enumerated.
					foreach(Worker worker in deadWorkers)
					{
						m_Workers.Remove(worker);

						// Also unhook the worker from message queue servicing capability
						//
						if (worker == m_MessageQueueWorker)
						{
							m_MessageQueueWorker = null;
						}
					}
				}
			}

			waitHandleArray = new WaitHandle[waitHandles.Count];
			waitHandles.CopyTo(waitHandleArray);
			return waitHandleArray;
		}


		/// <summary>
		/// Returns the next worker polling time
		/// </summary>
		private int GetWaitTimeout(out Worker nextPollWorker)
		{
			nextPollWorker = null;
			DateTime nextPollTime = DateTime.MaxValue;

			lock (this)
			{
				foreach(Worker worker in m_Workers)
				{
					if (!worker.IsSuspended)
					{
						DateTime pollTime = worker.NextPollTime;
						if (pollTime < nextPollTime)
						{
							nextPollTime = pollTime;
							nextPollWorker = worker;
						}
					}
				}
			}

			// Example: a poll due 1.5 seconds from now gives 1500, a poll time already past gives
			// 0, and no polling worker gives -1.
			int timeout = -1;
			if (nextPollTime < DateTime.MaxValue)
			{
				DateTime now = DateTime.Now;

				if (nextPollTime < now)
				{
					timeout = 0;
				}
				else
				{
					TimeSpan span = nextPollTime - now;
					timeout = span.TotalMilliseconds >= 0 ? (int) span.TotalMilliseconds: 0;
				}
			}

			return timeout;
		}


		/// <summary>
		/// Converts a collection of .NET <see cref="WaitHandle"/> objects to their native
		/// Win32 representation
		/// </summary>
		/// <param name="waitHandles">The collection of .NET wait handles to convert</param>
		/// <returns>
		///		A collection of native Win32 handles, one for each .NET wait handle in
		///		the collection, passed in the order specified
		/// </returns>
		private static IntPtr[] ConvertWaitHandlesToNativeHandles(WaitHandle[] waitHandles)
		{
			IntPtr[] nativeWaitHandles = new IntPtr[waitHandles.Length];

			for (int i = 0 ; i < waitHandles.Length ; i++)
			{
				nativeWaitHandles[i] = GetNativeWaitHandle(waitHandles[i]);
			}

			return nativeWaitHandles;
		}

	}
}
