/*
 * Abstract delegate worker that owns a window. The window is created after the base start and
 * destroyed before the base stop, so the base worker's setup surrounds the window's whole life.
 */
using CaldaVel.Common;

namespace CaldaVel.Common.Threading
{
	#region WindowedDelegateWorker

    public abstract class WindowedDelegateWorker : DelegateWorker
	{
		#region Public Interface

        protected abstract void CreateWindow();
        protected abstract void DestroyWindow();

		#endregion

		#region Private/protected Implementation

		public override bool UsesMessageQueue
		{
			// Reports message-queue use only while not suspended. Suspend and resume leave the
			// window in place.
			get { return !IsSuspended; }
		}

		protected override void OnStart()
		{
			base.OnStart();
			CreateWindow();
		}

		protected override void OnStop()
		{
			DestroyWindow();
			base.OnStop();
		}

		protected override void OnSuspend()
		{
			// No-op
		}

		protected override void OnResume()
		{
			// No-op
		}
		#endregion
	}
	#endregion
}
