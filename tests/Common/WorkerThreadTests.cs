using System;
using System.Threading;
using System.Threading.Tasks;
using CaldaVel.Common.Threading;
using Xunit;

namespace MiteTia.Tests.Common
{
	public class WorkerThreadTests
	{
		// A worker that pumps a message queue, as the TWAIN reader's hidden window worker does
		private class CountingWindowedWorker : WindowedDelegateWorker
		{
			public int Created, Destroyed, Serviced;
			protected override void CreateWindow() { Created++; }
			protected override void DestroyWindow() { Destroyed++; }
			protected override void OnServiceMessageQueue() { Interlocked.Increment(ref Serviced); }
		}

		// A worker whose start fails, as a reader that is not there does
		private class FailingStartWorker : DelegateWorker
		{
			protected override void OnStart() { throw new InvalidOperationException("reader not found"); }
		}

		// Invocation target that holds the worker thread until it is let go
		public class Gate
		{
			public readonly ManualResetEvent Entered = new ManualResetEvent(false);
			public readonly ManualResetEvent Open = new ManualResetEvent(false);
			public int Calls;
			/// <summary>
			/// The wait is capped at 5 s so that a failing test cannot hold the worker thread
			/// forever.
			/// </summary>
			public void Hold() { Entered.Set(); Open.WaitOne(5000); }
			public void Count() { Interlocked.Increment(ref Calls); }
		}

		[Fact]
		public void DelegateRunsOnTheWorkerThread()
		{
			using (AssignableWorkerThread thread = new AssignableWorkerThread { Name = "delegate test" })
			{
				DelegateWorker worker = new DelegateWorker();
				thread.Add(worker);
				thread.Start();

				Func<int, int> square = n => n * n;
				// The argument 7 is passed to the delegate, and the task's Result is 7 * 7 = 49.
				IDelegateTask task = worker.QueueTaskAndWait(square, 7);
				Func<int> threadId = () => Thread.CurrentThread.ManagedThreadId;
				IDelegateTask where = worker.QueueTaskAndWait(threadId);

				Assert.Null(task.Error);
				Assert.Equal(49, task.Result);
				// The id differs from the test thread's, so the delegate ran on the worker thread.
				Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, where.Result);
				thread.Stop(5000, false);
				Assert.False(thread.IsAlive);
			}
		}

		[Fact]
		public void PollingWorkerIsPolledAtItsInterval()
		{
			using (AssignableWorkerThread thread = new AssignableWorkerThread { Name = "polling test" })
			using (CountdownEvent polls = new CountdownEvent(3))
			{
				PollingWorker worker = new PollingWorker { PollingInterval = 20 };
				// Polls go on after the count reaches zero until Suspend. Signalling a
				// CountdownEvent that is already set throws InvalidOperationException.
				worker.Poll += (s, e) => { if (!polls.IsSet) polls.Signal(); };
				thread.Add(worker);
				thread.Start();

				Assert.True(polls.Wait(5000));
				worker.Suspend();
				thread.Stop(5000, false);
			}
		}

		[Fact]
		public void TaskErrorIsReportedAndTheThreadGoesOn()
		{
			using (AssignableWorkerThread thread = new AssignableWorkerThread { Name = "error test" })
			{
				DelegateWorker worker = new DelegateWorker();
				thread.Add(worker);
				thread.Start();

				Action fail = () => { throw new InvalidOperationException("reader gone"); };
				IDelegateTask failed = worker.QueueTaskAndWait(fail);
				Func<string> after = () => "still running";

				// Error wraps the exception the delegate threw. The original is its
				// InnerException.
				Assert.IsType<InvalidOperationException>(failed.Error.InnerException);
				Assert.Equal("still running", worker.QueueTaskAndWait(after).Result);
				thread.Stop(5000, false);
			}
		}

		[Fact]
		public void MessageQueueWorkerRunsTasksAndServicesItsQueue()
		{
			using (AssignableWorkerThread thread = new AssignableWorkerThread { Name = "windowed test" })
			{
				CountingWindowedWorker worker = new CountingWindowedWorker();
				thread.Add(worker);
				thread.Start();

				Func<string> task = () => "done";
				Assert.Equal("done", worker.QueueTaskAndWait(task).Result);
				// This gives the worker time to service its message queue at least once before it
				// stops.
				Thread.Sleep(300);
				thread.Stop(5000, false);

				// One start and one stop create and destroy the window exactly once.
				Assert.Equal(1, worker.Created);
				Assert.Equal(1, worker.Destroyed);
				Assert.True(worker.Serviced > 0);
			}
		}

		[Fact]
		public void ThreadRunsAgainAfterItWasStopped()
		{
			using (AssignableWorkerThread thread = new AssignableWorkerThread { Name = "restart test" })
			{
				DelegateWorker worker = new DelegateWorker();
				thread.Add(worker);
				thread.Start();
				thread.Stop(5000, false);
				thread.Start();

				Func<string> task = () => "again";
				Assert.Equal("again", worker.QueueTaskAndWait(task).Result);
				thread.Stop(5000, false);
			}
		}

		[Fact]
		public void StartReturnsWhenAWorkerFailsToStart()
		{
			using (AssignableWorkerThread thread = new AssignableWorkerThread { Name = "failing start test" })
			{
				thread.Add(new FailingStartWorker());

				// Start runs on a task with a 5 s wait, so a Start that blocks fails the test
				// instead of hanging it.
				Assert.True(Task.Run(() => thread.Start()).Wait(5000));
			}
		}

		[Fact]
		public void SuspendedWorkerResumesAfterItsThreadStopped()
		{
			using (AssignableWorkerThread thread = new AssignableWorkerThread { Name = "resume test" })
			{
				DelegateWorker worker = new DelegateWorker();
				thread.Add(worker);
				thread.Start();
				worker.Suspend();
				thread.Stop(5000, false);

				// Resume must clear the suspension even when the worker's thread is no longer
				// running.
				worker.Resume();
				Assert.False(worker.IsSuspended);
			}
		}

		[Fact]
		public void InvocationQueuedAfterCancelStillRuns()
		{
			using (AssignableWorkerThread thread = new AssignableWorkerThread { Name = "cancel test" })
			{
				InvocationWorker worker = new InvocationWorker();
				Gate gate = new Gate();
				thread.Add(worker);
				thread.Start();

				worker.InvokeMethodAsync(gate, "Hold");
				Assert.True(gate.Entered.WaitOne(5000));
				// Hold keeps the worker busy. This Count is queued before Cancel and is dropped;
				// the one queued after Cancel runs, so Calls is 1.
				worker.InvokeMethodAsync(gate, "Count");
				worker.Cancel();
				worker.InvokeMethodAsync(gate, "Count");
				gate.Open.Set();

				Assert.True(worker.Wait(5000));
				Assert.Equal(1, gate.Calls);
				thread.Stop(5000, false);
			}
		}
	}
}
