using System;
using System.Linq;
using System.Threading;

namespace CaldaVel.Common.Threading
{
    /// <summary>
    /// Represents an assignable worker thread
    /// </summary>
    public interface IAssignableWorkerThread : IDisposable
    {
        /// <summary>
        /// Gets a boolean value indicating whether or not this thread is alive.
        /// </summary>
        bool IsAlive { get; }

        /// <summary>
        /// Gets a boolean value indicating whether or not invoke calls will be handled synchronously.
        /// </summary>
        bool IsCurrentlyRunningOnWorkerThread { get; }

        /// <summary>
        /// Gets or sets the name of this thread
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the priority of this thread
        /// </summary>
        ThreadPriority Priority { get; set; }

        /// <summary>
        /// Adds a workerto thread.
        /// </summary>
        /// <param name="worker">Worker to add</param>
        void Add(Worker worker);

        /// <summary>
        /// Removes a worker from a thread.
        /// </summary>
        /// <param name="worker">Worker to remove</param>
        void Remove(Worker worker);
        
        /// <summary>
        /// Starts the thread.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Thow if the thread has been disposed</exception>
        /// <exception cref="SynchronizationLockException">Thrown if the worker thread is already started</exception>
        void Start();

        /// <summary>
        /// Stops the thread.
        /// </summary>
        /// <param name="timeout">Timeout to stop the thread.</param>
        /// <param name="abort">Specifies to abort the thread if it has not aborted in the allotted time.</param>
        /// <exception cref="ObjectDisposedException">Thow if the thread has been disposed</exception>
        /// <exception cref="SynchronizationLockException">Thrown if the worker thread is not started</exception>
        void Stop(TimeSpan timeout, bool abort);

        /// <summary>
        /// Stops the thread.
        /// </summary>
        /// <param name="timeout">Timeout in milliseconds to stop the thread.</param>
        /// <param name="abort">Specifies to abort the thread if it has not aborted in the allotted time.</param>
        /// <exception cref="ObjectDisposedException">Thow if the thread has been disposed</exception>
        /// <exception cref="SynchronizationLockException">Thrown if the worker thread is not started</exception>
        void Stop(int timeout, bool abort);
    }
}
