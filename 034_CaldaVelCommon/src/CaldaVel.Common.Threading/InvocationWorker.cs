using System;
using System.Reflection;
using System.Collections;
using System.Threading;

using CaldaVel.Common;

namespace CaldaVel.Common.Threading
{
	/// <summary>
	/// One pending invocation. The completion signal is created only for synchronous callers. OnRun
	/// uses a null signal to decide to raise InvokeMethodComplete instead.
	/// </summary>
	internal class InvocationQueueEntry : IDisposable
	{
		#region Variables
		private InvokeMethodEventArgs 	m_Args;
		private bool 					m_IsSynchronous;
		private ManualResetEvent		m_MethodCompleteSignal;
		#endregion


		internal InvocationQueueEntry(InvokeMethodEventArgs args, bool synchronous,
				bool requiresSignal)
		{
			m_Args = args;
			m_IsSynchronous = synchronous;
			if (requiresSignal)
				m_MethodCompleteSignal = new ManualResetEvent(false);
		}


		/// <summary>
		/// The signal is nulled after Close, so calling Dispose again does nothing.
		/// </summary>
		public void Dispose()
		{
			if (m_MethodCompleteSignal != null)
			{
				m_MethodCompleteSignal.Close();
				m_MethodCompleteSignal = null;
			}
			GC.SuppressFinalize(this);
		}
		

		public InvokeMethodEventArgs Args 
		{
			get { return m_Args; }
		}


		public bool IsSynchronous 
		{
			get { return m_IsSynchronous; }
		}


		public ManualResetEvent MethodCompleteSignal
		{
			get { return m_MethodCompleteSignal; }
		}
	}


	/// <summary>
	/// Provides a convenience interface for synchronous or asynchronous invocation of methods
	/// of arbitrary objects at regular polling intervals or on demand.
	/// </summary>
	public class InvocationWorker : Worker
	{
		#region variables

		/// <summary>
		/// m_ItemsInQueueSignal is set while the queue is non-empty, and m_QueueEmptySignal while
		/// it is empty, which is why it starts set. Both flip only under the queue lock.
		/// </summary>
		private Queue m_InvocationQueue = new Queue();
		private ManualResetEvent m_ItemsInQueueSignal	= new ManualResetEvent(false);
		private ManualResetEvent m_QueueEmptySignal		= new ManualResetEvent(true);
		private ManualResetEvent m_WorkerSuspendedSignal = new ManualResetEvent(false);
		/// <summary>
		/// This counts how many entries at the head of the queue are dequeued without being
		/// invoked.
		/// </summary>
		private int m_CancelCount = 0;

		#endregion variables


		public InvocationWorker()
		{
		}


		#region Method Invocation Methods

		/// <summary>
		/// Invokes a method on the specified worker thread, blocking on the result until complete.
		/// If this method is called from the target worker thread, it will invoke directly without
		/// blocking.
		/// </summary>
		/// <param name="obj">The method invocation target object</param>
		/// <param name="method">The string name of the method to invoke</param>
		/// <param name="parameters">Optional list of method parameters</param>
		/// <returns>The return value of the invoked method</returns>
		public object InvokeMethod(object obj, string method,
					params object[] parameters)
		{
			// Without a running worker, nothing would drain the queue, and a synchronous caller
			// would block forever.
			if (!IsRunning)
			{
				throw new CaldaVelException("Cannot invoke method when worker is not running.");
			}

			object returnValue = null;

			// Don't neccessarily need to block; check for current worker thread and
			// just mutate the object if so
			//
			if (Thread.IsCurrentlyRunningOnWorkerThread)
			{
				// Inline calls let exceptions surface as thrown by reflection, without the
				// CaldaVelException wrapper used for queued calls.
				returnValue = InvokeMember(obj, method, parameters);
			}
			else
			{
				// Build invocation parameter object and queue invocation request
				//
				InvocationQueueEntry entry = new InvocationQueueEntry(
							new InvokeMethodEventArgs(obj, method, parameters), true, true);

				lock (m_InvocationQueue)
				{
					m_InvocationQueue.Enqueue(entry);

					// The signals flip only on the empty-to-non-empty transition. This pairs with
					// OnRun flipping them back when the queue drains.
					if (m_InvocationQueue.Count == 1)
					{
						m_QueueEmptySignal.Reset();
						m_ItemsInQueueSignal.Set();
					}
				}

				// Block the calling thread, waiting for the method to invoke and hand control back
				//
				entry.MethodCompleteSignal.WaitOne();

				// Args survives Dispose, because only the completion signal is closed. Reading it
				// afterwards is still valid.
				returnValue = entry.Args.ReturnValue;
				entry.Dispose();

				if (entry.Args.Exception != null)
					throw new CaldaVelException("InvocationWorker.InvokeMethod failed with an exception",
						entry.Args.Exception);
			}

			return returnValue;
		}

		/// <summary>
		/// Invokes a method on the specified worker thread without blocking.
		/// </summary>
		/// <param name="obj">The method invocation target object</param>
		/// <param name="method">The string name of the method to invoke</param>
		/// <param name="parameters">Optional list of method parameters</param>
		public void InvokeMethodAsync(object obj, string method,
			params object[] parameters)
		{
			if (!IsRunning)
			{
				throw new CaldaVelException("Cannot invoke method when worker is not running.");
			}

			// Build invocation parameter object and queue invocation request
			//
			InvocationQueueEntry entry = new InvocationQueueEntry(
						new InvokeMethodEventArgs(obj, method, parameters), false, false);

			lock (m_InvocationQueue)
			{
				m_InvocationQueue.Enqueue(entry);

				if (m_InvocationQueue.Count == 1)
				{
					m_QueueEmptySignal.Reset();
					m_ItemsInQueueSignal.Set();
				}
			}
		}
		#endregion


		#region Wait/Cancel Methods

		/// <summary>
		/// Blocks indefinitely until all messages for all workers in the queue are dispatched.
		/// </summary>
		public void Wait()
		{
			// -1 means wait without a timeout.
			Wait(-1);
		}


		/// <summary>
		/// Blocks until all workers in the queue are dispatched or until specified timeout is
		/// reached.
		/// </summary>
		/// <param name="timeout">Timeout interval in milliseconds</param>
		/// <returns>True if the message queue was empty at the end of the wait interval</returns>
		public bool Wait(int timeout)
		{
			// Don't block while we're calling InvokeMethod from inside the worker thread
			// of our target object
			//
			if (Thread.IsCurrentlyRunningOnWorkerThread)
			{
				// Waiting here would block the thread that empties the queue, so true is returned
				// immediately.
				return true;
			}
			else
			{
				return m_QueueEmptySignal.WaitOne(timeout, false);
			}
		}


		/// <summary>
		/// Removes all pending messages from the queue.
		/// </summary>
		public void Cancel()
		{
			lock (m_InvocationQueue)
			{
				// Only entries queued before this call are skipped. With 3 queued, Cancel, then 2
				// more queued, the first 3 are skipped and the last 2 run. Skipped entries are
				// still completed with a null ReturnValue.
				m_CancelCount = m_InvocationQueue.Count;
			}
		}
		#endregion



		#region Event Declarations

		/// <summary>
		/// This event is raised on the worker thread when an asynchronous method invocation completes.
		/// </summary>
		public event InvokeMethodCompleteHandler InvokeMethodComplete;

		#endregion



		#region Worker Method Polling
		/// <summary>
		/// Gets a <see cref="WaitHandle"/> that indicates to the host <see cref="WorkerThread"/>
		/// that there is an operation to execute (one or more pending method invocations exist
		/// within the invocation queue).
		/// </summary>
		public override WaitHandle WaitHandle
		{
			get
			{
				if (IsSuspended)
					return m_WorkerSuspendedSignal;
				else
					return m_ItemsInQueueSignal;
			}
		}


		/// <summary>
		/// Gets a value that always returns <b>false</b>
		/// </summary>
		public override bool UsesMessageQueue
		{
			get { return false; }
		}

		#endregion

		#region Worker Members

		/// <summary>
		/// The worker is starting
		/// </summary>
		protected override void OnStart()
		{
		}


		/// <summary>
		/// The worker is stopping
		/// </summary>
		protected override void OnStop()
		{
		}


		/// <summary>
		/// The worker is being suspended
		/// </summary>
		protected override void OnSuspend()
		{
		}


		/// <summary>
		/// The worker is being resumed from a suspended state
		/// </summary>
		protected override void OnResume()
		{
		}


		/// <summary>
		/// The worker method must check the appropriate conditions to determine if a
		/// method invocation is necessary and then perform the invocation if so.
		/// </summary>
		protected override void OnRun()
		{
			InvocationQueueEntry entry = null;
			bool skip = false;

			lock (m_InvocationQueue)
			{
				// OnRun is expected only while m_ItemsInQueueSignal is set, so an empty queue
				// breaks the signal invariant.
				if (m_InvocationQueue.Count == 0)
				{
					throw new CaldaVelException("Invocation queue is unexpectedly empty");
				}

				// The queue is untyped. The "as" cast yields null for a foreign item, which is
				// rejected below.
				entry = m_InvocationQueue.Dequeue() as InvocationQueueEntry;
				skip = m_CancelCount > 0;
				if (skip)
					m_CancelCount--;
			}

			if (entry == null)
			{
				throw new CaldaVelException(
					"Invocation queue entry is null or incorrect type");
			}

			try
			{
				entry.Args.ReturnValue = skip ? null :
					InvokeMember(entry.Args.Object, entry.Args.Method, entry.Args.Parameters);
			}
			catch(Exception ex)
			{
				// This unwraps the reflection wrapper so the caller receives the target method's
				// own exception.
				entry.Args.Exception = ex.InnerException != null ? ex.InnerException: ex;
				
				Log.Error(ex,
					"InvocationWorker:  Error occurred invoking method [{0}] on object of type [{1}]",
					entry.Args.Method, entry.Args.Object.GetType().ToString());
			}
			finally
			{
				// Resetting under the lock, only when empty, keeps an entry enqueued concurrently
				// from being left with its signal cleared.
				lock (m_InvocationQueue)
				{
					if (m_InvocationQueue.Count == 0)
					{
						m_ItemsInQueueSignal.Reset();
						m_QueueEmptySignal.Set();
					}
				}

				// Synchronous entries release their waiting caller and never raise the event.
				// Asynchronous ones notify on the worker thread, including skipped entries.
				if (entry.MethodCompleteSignal != null)
				{
					entry.MethodCompleteSignal.Set(); // Unblock schedule thread
				}
				else if (InvokeMethodComplete != null)
				{
					InvokeMethodComplete(this, entry.Args); // Notify scheduling thread
				}
			}
		}

		/// <summary>
		/// The worker method should check to determine if messages are present in the worker thread
		/// message queue and invoke the message handling callback method if so
		/// </summary>
		protected override void OnServiceMessageQueue()
		{
		}

		#endregion

		#region Exception Supression

		/// <summary>
		/// The method is resolved by name on obj's runtime type, so obj must be non-null.
		/// Exceptions thrown by the target arrive wrapped in TargetInvocationException.
		/// </summary>
		private object InvokeMember(object obj, string method, object[] parameters)
		{
			Type targetType = obj.GetType();
			object callResult = null;

			try
			{
				callResult = targetType.InvokeMember(method, BindingFlags.InvokeMethod, null,
					obj, parameters);
			}
			catch(Exception)
			{
				throw;
			}

			return callResult;
		}
		#endregion
	}


	/// <summary>
	/// The InvokeMethodEventArgs class contains all neccessary information to dispatch
	/// an asynchronous method invocation at a <see cref="WorkerThread"/>.
	/// <seealso cref="InvocationWorker"/>
	/// </summary>
	public class InvokeMethodEventArgs : EventArgs
	{
		/// <summary>
		/// ReturnValue and Exception are filled in by the worker after the call.
		/// </summary>
		private object		m_Object;
		private string		m_Method;
		private object[]	m_Parameters;
		private object		m_ReturnValue;
		private Exception	m_Exception;


		/// <summary>
		/// Constructs and initializes a new InvokeMethodEventArgs object.
		/// </summary>
		/// <param name="obj">The target instance</param>
		/// <param name="method">The string name of the method to invoke on the object</param>
		/// <param name="parameters">The method to invoke optional parameter list</param>
		public InvokeMethodEventArgs(object obj, string method, object[] parameters)
		{
			m_Object = obj;
			m_Method = method;
			m_Parameters = parameters;
		}


		/// <summary>
		/// Gets the method target instance.
		/// </summary>
		public object Object
		{
			get { return m_Object; }
		}


		/// <summary>
		/// Gets the string name of the method to invoke
		/// </summary>
		public string Method
		{
			get { return m_Method; }
		}


		/// <summary>
		/// Gets the method parameter list array
		/// </summary>
		public object[] Parameters
		{
			get { return m_Parameters; }
		}


		/// <summary>
		/// Gets or sets the object containing the return value on return from a method invocation
		/// </summary>
		public object ReturnValue
		{
			get { return m_ReturnValue; }
			set { m_ReturnValue = value; }
		}


		/// <summary>
		/// Gets or sets the exception that occurred during the method invocation, if one occurred
		/// </summary>
		public Exception Exception
		{
			get { return m_Exception; }
			set { m_Exception = value; }
		}
	}
}
