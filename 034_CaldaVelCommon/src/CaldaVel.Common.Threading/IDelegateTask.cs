using System;
using System.Threading;

namespace CaldaVel.Common.Threading
{
    /// <summary>
    /// Represents a delegate task
    /// </summary>
    public interface IDelegateTask
    {
        /// <summary>
        /// Gets the signal of the delegate task
        /// </summary>
        WaitHandle Signal { get; }

        /// <summary>
        /// Gets the result of the delegate task
        /// </summary>
        object Result { get; }

        /// <summary>
        /// Gets the error that occurred while invoking the delegate (or null if none occurred)
        /// </summary>
        Exception Error { get; }

        /// <summary>
        /// Gets the state parameter provided by caller.
        /// </summary>
        object State { get; }
    }
}
