using System.Threading;

namespace CaldaVel.Common.Threading
{
    // Wrapper class around .NET Thread class.
    internal class ThreadWrapper
    {
		/// <summary>
		/// Managed thread ID, not the operating system thread ID. Debug log entries record it as
		/// tid.
		/// </summary>
		public static int ThreadID
		{
			get { return Thread.CurrentThread.ManagedThreadId; }
		}
	}
}
