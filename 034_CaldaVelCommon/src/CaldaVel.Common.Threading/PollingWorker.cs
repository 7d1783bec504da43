using CaldaVel.Common;
using System;
using System.Threading;
using System.Timers;


namespace CaldaVel.Common.Threading
{
	#region PollingWorker

	/**
	 * Defines a worker that is invoked once for each polling interval. The polling interval is a fixed 
	 * time interval between invocations starting after the previous invocation. If the time to invoke 
	 * the worker exceeds the polling interval, the next worker invocation will start immediately.
	 * This class periodically logs the various worker elapsed time statistics.
	**/
	public class PollingWorker : Worker
	{
		#region Fields

		private readonly object statsLock = new object();	// Guards the elapsed time statistics

		private long totalCount = 0;	// Total number of calls since last log message
		private long totalElapsed = 0;	// Total elapsed time since last log message
		private long totalVariance = 0;	// Total variance since last log message
		private long minElapsed = 0;	// Min elapsed time since last log message
		private long maxElapsed = 0;	// Max elapsed time since last log message
		private int m_PollingInterval = 1000;			// Polling interval
		/// <summary>
		/// The timer fires every five minutes (300,000 ms). Each tick reads and zeroes the
		/// statistics, so each log line covers only the runs since the previous tick.
		/// </summary>
		private System.Timers.Timer logTimer = new System.Timers.Timer(TimeSpan.FromMinutes(5).TotalMilliseconds);		// Logging timer
		
		#endregion

		#region Public Interface

		/**
		 * Initializes a new instance of the PollingWorker class
		**/
		public PollingWorker() : base()
		{
			// The handler is attached here, before OnStart can start the timer, so no tick is
			// missed.
			logTimer.Elapsed += new ElapsedEventHandler(LogTimer_Elapsed);
		}

		/**
		 * Polling does not use a wait handle
		**/
		public override WaitHandle WaitHandle
		{
			get { return null; }
		}

		public override bool UsesMessageQueue
		{
			get { return false; }
		}

		/**
		 * Gets or sets the polling interval in milliseconds
		**/
		public int PollingInterval
		{
			get { return m_PollingInterval; }
			set
			{
				// Zero is accepted. It sets the next poll time to the current time, so the worker
				// is eligible to run again at once.
				if (value < 0)
				{
					throw new CaldaVelException("Polling interval cannot be less than zero");
				}

				m_PollingInterval = value;
			}
		}

		#endregion

		#region Private/Protected Implementation

		/**
		 * Raised each time the worker is invoked
		**/
		public event EventHandler Poll;

		protected override void OnStart()
		{
			// The first invocation waits one full interval after start. It does not run
			// immediately.
			SetNextPollTime(GetNextPollTime());
			logTimer.Start();
		}

		protected override void OnStop()
		{
			logTimer.Stop();
		}

		protected override void OnSuspend()
		{
			logTimer.Stop();
		}

		protected override void OnResume()
		{
			logTimer.Start();
		}

		protected override void OnRun()
		{
			DateTime startTime = DateTime.Now;

			try
			{
				FirePollEvent();
			}
			finally
			{
				// This runs in the finally block. A Poll handler that throws is still timed and
				// counted, and the next poll time is still set, before the exception propagates.
				long elapsed = Convert.ToInt64(DateTime.Now.Subtract(startTime).TotalMilliseconds);

				lock (statsLock)
				{
					// Min and max are reset to 0 by the log timer. The first run after a reset
					// therefore seeds min, or min would stay 0.
					Interlocked.Exchange(ref minElapsed, (totalCount == 0) ? elapsed : Math.Min(minElapsed, elapsed));
					Interlocked.Exchange(ref maxElapsed, Math.Max(maxElapsed, elapsed));
					Interlocked.Add(ref totalElapsed, elapsed);
					Interlocked.Increment(ref totalCount);

					// The deviation is taken from the mean so far, including this run. It is not
					// taken from the final mean, and integer division truncates it. Example: runs
					// of 30 and 10 ms give 0, then (10 - 20)^2 = 100.
					long currMean = totalElapsed / totalCount;
					long variance = Convert.ToInt64(Math.Pow(elapsed - currMean, 2));

					Interlocked.Add(ref totalVariance, variance);
				}

				// The delay counts from the end of this run, so the interval is the gap between
				// runs. Example: interval 1000 ms and a 300 ms run give about 1300 ms from one
				// start to the next.
				SetNextPollTime(GetNextPollTime());
			}
		}

		protected override void OnServiceMessageQueue()
		{
			// No-op
		}

		/**
		 * Fires the Poll event
		**/
		protected void FirePollEvent()
		{
			if (Poll != null)
			{
				Poll(this, new EventArgs());
			}
		}

		/**
		 * Gets the time in milliseconds until the worker is next invoked. Defaults to the
		 * polling interval. Subclasses can override this method to return another delay.
		**/
		protected virtual int GetNextPollTime()
		{
			return PollingInterval;
		}

		// Report elapsed time statistics
		private void LogTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			long count, elapsed, min, max, variance;
			lock (statsLock)
			{
				// All five values are swapped to zero under the same lock as OnRun. An update can
				// therefore never land between the reads.
				count = Interlocked.Exchange(ref totalCount, 0);
				elapsed = Interlocked.Exchange(ref totalElapsed, 0);
				min = Interlocked.Exchange(ref minElapsed, 0);
				max = Interlocked.Exchange(ref maxElapsed, 0);
				variance = Interlocked.Exchange(ref totalVariance, 0);
			}
			long mean = (count > 0) ? elapsed / count : 0;
			// This is the square root of the summed squared deviations over the count, with
			// integer division before Sqrt. Example: 100 over 2 runs gives sqrt(50) = 7.07,
			// rounded to 7.
			long stddev = (count > 0) ? Convert.ToInt64(Math.Round(Math.Sqrt(variance / count))) : 0;

			// A suppressed timer thread is resumed so this line is not dropped. Debug must still
			// be in Log.Filter for it to appear.
			if (Log.IsSupressed)
			{
				Log.ResumeAllCategories();
			}

			Log.Debug("PollingWorker: name={0}, count={1}, min={2}ms, max={3}ms, mean={4}ms, stddev={5}ms", Name, count, min, max, mean, stddev);
		}
		#endregion
	}
	#endregion
}
