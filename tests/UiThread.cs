using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

namespace MiteTia.Tests
{
	/// <summary>
	/// The one UI thread of the test process: the thread that runs the tests. Mono's WinForms posts every
	/// SynchronizationContext callback (BackgroundWorker completions, async continuations) to the first thread that
	/// made a control, so the WinForms tests show their windows on this thread and run its messages while they wait.
	/// </summary>
	internal static class UiThread
	{
		/// <summary>Makes the calling thread the process's UI thread, unless one already is (call before starting another UI thread).</summary>
		public static void Claim()
		{
			RuntimeHelpers.RunClassConstructor(typeof(WindowsFormsSynchronizationContext).TypeHandle);
		}

		/// <summary>Waits until the condition holds while the thread's messages run.</summary>
		public static bool WaitFor(Func<bool> condition, int milliseconds = 20000)
		{
			DateTime end = DateTime.UtcNow.AddMilliseconds(milliseconds);
			while (!condition())
			{
				if (DateTime.UtcNow > end)
				{
					return false;
				}
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return true;
		}
	}
}
