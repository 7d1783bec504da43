using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace MiteTia.Tests
{
	/// <summary>
	/// The one UI thread of the test process: the thread that runs the tests. Mono's WinForms posts every
	/// SynchronizationContext callback (BackgroundWorker completions, async continuations) to one control, made by
	/// the first thread that made a control, so the WinForms tests show their windows on this thread, make it the
	/// thread of that control and run its messages while they wait.
	/// </summary>
	internal static class UiThread
	{
		/// <summary>
		/// Makes the calling thread the one Mono's WinForms posts to, in case another thread (a reader's worker, a
		/// test's own UI thread) made the first control.
		/// </summary>
		public static void Claim()
		{
			// invoke_control is a private static field of Mono's WinForms, so it is read and
			// replaced through reflection.
			FieldInfo posts = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static);
			// InvokeRequired is true only when another thread made the stored control; if this
			// thread made it, it is kept.
			if (((Control)posts.GetValue(null)).InvokeRequired)
			{
				// CreateControl makes the handle now, on the calling thread, so the control
				// belongs to this thread before posts go to it.
				Control control = new Control();
				control.CreateControl();
				posts.SetValue(null, control);
			}
		}

		/// <summary>Waits until the condition holds while the thread's messages run.</summary>
		public static bool WaitFor(Func<bool> condition, int milliseconds = 20000)
		{
			DateTime end = DateTime.UtcNow.AddMilliseconds(milliseconds);
			while (!condition())
			{
				// The clock is checked only after the condition fails, so a condition that holds
				// returns true even when the time is up.
				if (DateTime.UtcNow > end)
				{
					return false;
				}
				Application.DoEvents();
				// The sleep keeps the loop from spinning between rounds of DoEvents, which runs
				// the callbacks posted to this thread.
				Thread.Sleep(20);
			}
			return true;
		}
	}
}
