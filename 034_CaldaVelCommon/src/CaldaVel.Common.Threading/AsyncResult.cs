using System;
using System.Threading;

namespace CaldaVel.Common.Threading
{
	/// <summary>
	/// The completed state goes from pending to completed-sync or completed-async exactly once. A
	/// second completion throws.
	/// </summary>
	public class AsyncNoResult : IAsyncResult
	{
		private const int _statePending = 0;
		private const int _stateCompletedSync = 1;
		private const int _stateCompletedAsync = 2;

		private readonly AsyncCallback _callback;
		private readonly object _state;
		private int _completedState;
		private ManualResetEvent _asyncWaitEvent;
		private Exception _exception;

		public AsyncNoResult(AsyncCallback callback, object state)
		{
			_callback = callback;
			_state = state;
			_completedState = _statePending;
		}

		public object AsyncState
		{
			get { return _state; }
		}

		public WaitHandle AsyncWaitHandle
		{
			get
			{
				if (_asyncWaitEvent == null)
				{
					// If the operation has already completed, the event is created signalled.
					bool manualResetEvent = IsCompleted;
					var tempEvent = new ManualResetEvent(manualResetEvent);
					// Only the first thread to publish its event keeps it. A losing thread closes
					// its own copy so that every caller shares one handle.
					if (Interlocked.CompareExchange(ref _asyncWaitEvent, tempEvent, null) != null)
					{
						tempEvent.Close();
					}
					else if (!manualResetEvent && IsCompleted)
					{
						// Completion may land between the IsCompleted read and the publish.
						// SetAsCompleted could then have seen a null event and skipped Set, and
						// without this a waiter would block forever.
						_asyncWaitEvent.Set();
					}
				}
				return _asyncWaitEvent;
			}
		}

		public bool CompletedSynchronously
		{
			get { return _completedState == _stateCompletedSync; }
		}

		public bool IsCompleted
		{
			get
			{
				int state = _completedState;
				return state != _statePending;
			}
		}

		public void EndInvoke()
		{
			// This method assumes that only 1 thread calls EndInvoke
			if (!IsCompleted)
			{
				// If the operation isn't done, wait for it
				AsyncWaitHandle.WaitOne();
				AsyncWaitHandle.Close();
				_asyncWaitEvent = null; // Allow early GC
			}

			// If an exception was passed to us, throw it
			if (_exception != null) throw _exception;
		}

		public void SetAsCompleted(Exception exception, bool completedSync)
		{
			// Passing null for exception means no error occurred. 
			// This is the common case
			_exception = exception;

			// The _completedState field MUST be set prior calling the callback
			int prevState = Interlocked.Exchange(ref _completedState,
				completedSync ? _stateCompletedSync : _stateCompletedAsync);
			if (prevState != _statePending)
				throw new InvalidOperationException(); // Error if calling SetAsCompleted twice

			// If the event exists, set it
			if (_asyncWaitEvent != null) _asyncWaitEvent.Set();

			// If a callback method was set, call it
			if (_callback != null) _callback(this);
		}
	}

	public class AsyncResult<TResult> : AsyncNoResult
	{
		// Field set when operation completes
		private TResult _result;

		public AsyncResult(AsyncCallback callback, Object state)
			: base(callback, state)
		{
		}

		public new TResult EndInvoke()
		{
			base.EndInvoke(); // Wait until operation has completed 
			return _result;  // Return the result (if above didn't throw)
		}

		/// <summary>
		/// The result is stored before the base completion, so the callback and EndInvoke both see
		/// it.
		/// </summary>
		public void SetAsCompleted(TResult result, bool completedSync)
		{
			// Save the asynchronous operation's result
			_result = result;

			// Tell the base class that the operation completed successfully (no exception)
			base.SetAsCompleted(null, completedSync);
		}
	}
}
