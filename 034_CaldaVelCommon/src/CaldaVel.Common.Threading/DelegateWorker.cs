using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CaldaVel.Common.Threading
{
    /// <summary>
    /// A specialization of the <see cref="Worker"/> class that supports
    /// queueing and synchronizing (or asynchronously executing) the invocation 
    /// of arbitrary delegates of method.
    /// </summary>
    public class DelegateWorker : Worker
    {
        /// <summary>
        /// Holds one queued call. Signal is set once the call has run or the task is dropped by
        /// Clear. Result and Error are filled in before that.
        /// </summary>
        private class DelegateTask : IDelegateTask
        {
            public DelegateTask() :
                this(null, null, null, null)
            {
            }

            public DelegateTask(Delegate task, object[] argv) :
                    this(task, argv, null, null)
            {
            }

            public DelegateTask(Delegate task, object[] argv, Action<IDelegateTask> callback, object state)
            {
                Task = task;
                Argv = argv;
                Callback = callback;
                State = state;
                // This is a manual-reset event, so once set it stays set and releases every
                // waiter, including threads that start waiting after completion.
                Signal = new ManualResetEvent(false);
            }

            #region IDelegateTask Members

            public Delegate Task { get; private set; }

            public object[] Argv { get; private set; }

            public Action<IDelegateTask> Callback { get; private set; }

            public object State { get; private set; }

            public object Result { get; set; }

            public Exception Error { get; set; }

            public EventWaitHandle Signal { get; private set; }

            /// <summary>
            /// Through the interface, callers get a plain WaitHandle and read-only Result, Error
            /// and State, so only the worker can complete a task.
            /// </summary>
            WaitHandle IDelegateTask.Signal { get { return Signal; } }
            object IDelegateTask.Result { get { return Result; } }
            Exception IDelegateTask.Error { get { return Error; } }
            object IDelegateTask.State { get { return State; } }

            #endregion

        }
       
        /// <summary>
        /// Locking taskQueue guards both the queue and every Set/Reset of taskSignal. taskSignal
        /// must stay set while any task is queued.
        /// </summary>
        readonly Queue<DelegateTask> taskQueue = new Queue<DelegateTask>();
        readonly EventWaitHandle taskSignal = new ManualResetEvent(false);
        /// <summary>
        /// This covers the span after a task is dequeued and until its invocation returns, when the
        /// queue alone would read empty.
        /// </summary>
        volatile bool m_IsBusy = false;

        /// <summary>
        /// Allocates and initializes a new <see cref="DelegateWorker"/>
        /// </summary>
        public DelegateWorker()
        {
        }

        public IDelegateTask QueueTask(Delegate task, params object[] argv)
        {
            return QueueTaskImpl(task, argv, null, null);
        }

        public IDelegateTask QueueTaskAndWait(Delegate task, params object[] argv)
        {
            // On the worker thread the call runs inline, because queuing and waiting would block
            // the only thread that can run the task.
            if (Thread.IsCurrentlyRunningOnWorkerThread)
            {
                var dt = new DelegateTask(task, argv, null, null);
                try
                {
                    // Exceptions thrown by the target reach here wrapped by reflection. Error
                    // keeps that wrapper as caught.
                    dt.Result = dt.Task.Method.Invoke(dt.Task.Target, dt.Argv);
                }
                catch (Exception ex)
                {
                    dt.Error = ex;
                    Log.Warning(ex, "DelegateWorker:  Error occurred invoking task");
                }

                return dt;
            }
            else
            {
                var queuedTask = QueueTaskImpl(task, argv, null, null);
                // Returns once OnRun completes the task or Clear drops it. A dropped task comes
                // back with Result and Error both null.
                queuedTask.Signal.WaitOne();
                return queuedTask;
            }
        }

        public IDelegateTask QueueTaskWithCallback(Delegate task, object[] argv, 
            Action<IDelegateTask> callback, object state)
        {
            return QueueTaskImpl(task, argv, callback, state);
        }

        private IDelegateTask QueueTaskImpl(Delegate task, object[] argv, 
            Action<IDelegateTask> callback, object state)
        {
            // argv may be null, but task may not, since OnRun dereferences it.
            if (task == null)
                throw new ArgumentNullException("task");

            DelegateTask dt = new DelegateTask(task, argv, callback, state);

            lock (taskQueue)
            {
                // The signal is set in the same lock as the enqueue. A concurrent OnRun therefore
                // cannot reset it after this item was added.
                taskQueue.Enqueue(dt);
                taskSignal.Set();
            }

            return dt;
        }

        /// <summary>
        /// Drops queued tasks without running them. Their waiters are released with null Result and
        /// Error, and their callbacks never run. A task already dequeued by OnRun is unaffected.
        /// </summary>
        public void Clear()
        {
            lock (taskQueue)
            {
                foreach (DelegateTask task in taskQueue)
                {
                    task.Signal.Set();
                }

                taskQueue.Clear();
                taskSignal.Reset();
            }
        }

        /// <summary>
        /// Gets the number of queued tasks in this delegate worker
        /// </summary>
        public int Count
        {
            get
            {
                lock (taskQueue)
                {
                    return taskQueue.Count;
                }
            }
        }

        /// <summary>
        /// True while tasks are queued or one is executing.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                lock (taskQueue)
                {
                    return taskQueue.Count > 0 || m_IsBusy;
                }
            }
        }

        #region Worker Operation Polling Methods

        /// <summary>
        /// Gets a <see cref="WaitHandle"/> that indicates to the host <see cref="AssignableWorkerThread"/>
        /// that there is an operation (such as a queued task) to execute..
        /// </summary>
        public override WaitHandle WaitHandle
        {
            get
            {
                // While suspended, no handle is offered, so queued tasks stay pending until the
                // worker resumes.
                return IsSuspended ? null : taskSignal;
            }
        }

        /// <summary>
        /// Gets a value that returns <b>false</b>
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
            // Dequeue throws on an empty queue. The empty catch turns that into a null task, so a
            // run with nothing queued does nothing.
            DelegateTask task = null;

            lock (taskQueue)
            {
                try
                {
                    task = taskQueue.Dequeue();
                }
                catch { }
            }

            if (task != null)
            {
                // Exceute the delegate as requested
                //
                try
                {
                    m_IsBusy = true;
                    task.Result = task.Task.Method.Invoke(task.Task.Target, task.Argv);
                }
                catch (Exception ex)
                {
                    task.Error = ex;
                    Log.Warning(ex, "DelegateWorker:  Error occurred invoking task");
                }
                finally
                {
                    // The signal is reset only if the queue is empty, checked under the lock. If
                    // tasks remain, it stays set so OnRun is triggered again for the next one.
                    m_IsBusy = false; 

                    lock (taskQueue)
                    {
                        if (taskQueue.Count == 0)
                        {
                            taskSignal.Reset();
                        }
                    }
                }

                // Execute the callback if a callback hander was provided
                // with the specific request
                //

                if (task.Callback != null)
                {
                    // The callback runs on a pool thread, not the worker thread. It may run before
                    // or after waiters on Signal are released.
                    System.Threading.ThreadPool.QueueUserWorkItem(
                        (obj) => {
                            var queuedTask = obj as DelegateTask;
                            queuedTask.Callback(queuedTask);
                        }, task);
                }

                // Reset and signal any callers waiting for the
                // task to complete since the current task completed
                //
                task.Signal.Set();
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
    }
}
