/*
 * Runs a function while holding a mutex wrapper: it acquires the mutex, carries on if acquiring
 * reports an abandoned mutex, and releases the mutex in a finally block, so an exception from the
 * function still frees the lock.
 */
using System.Threading;
using CaldaVel.Common;
namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    internal static class SnapShellHelper
    {
        public delegate TRes Functor<TRes, TIn>(TIn arg);
        public static TRes GuardedCall<TRes, TIn>(IMutexWrapper mtx, Functor<TRes, TIn> func, TIn arg)
        {
            TRes rv = default(TRes);
            try
            {
                mtx.Acquire();
            }
            catch (AbandonedMutexException)
            {
                // those are consistent guards, so can be set free
            }
            // Any exception from Acquire other than AbandonedMutexException propagates before this
            // try, so Release is not called for a lock that was never taken.
            try
            {
                rv = func(arg);
            }
            finally
            {
                mtx.Release();
            }
            return rv;
        }
    }
}
