/*
 * Windows service that sets up logging when constructed and, once started, refreshes a
 * FileUploadManager on a timer, creating the manager on first use. The timer fires at once and
 * then every four hours. A network or timeout failure moves the next tick to five minutes later.
 * Any other failure stops the service. The timer callback and Dispose take the same monitor on the
 * service instance, so ticks never overlap and disposal waits for a running tick.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using CaldaVel.Common;
using CustomerExperience;
using CaldaVel.EnterpriseServices.Properties;
namespace CaldaVel.EnterpriseServices
{
    internal sealed class CustomerExperienceService : ServiceBase
    {
        private FileUploadManager _manager;
        private Timer _timer;
        private IContainer components;

        public CustomerExperienceService()
        {
            InitializeComponent();
            CaldaVel.Common.Log.Filter = Settings.Default.LogFilter;
            CaldaVel.Common.Log.RetentionDays = Settings.Default.LogRetentionDays;
            CaldaVel.Common.Log.MaxLength = Settings.Default.LogMaxFileSize;
            CaldaVel.Common.Log.WriteErrorsToSystemEventLog = Settings.Default.WriteErrorsToSystemEventLog;
            // The name passed to Log.Open keeps {0} and {1} placeholders, {0} with a timestamp
            // format, so it is a pattern rather than a finished file name.
            CaldaVel.Common.Log.Open(Path.Combine(AbsolutePath.GetAbsolutePath(Resources.LogPath), ServiceName) + " {1} {0:yyyy-MM-ddTHH-mm-ss}.log", true);
        }
        protected override void OnStart(string[] args)
        {
            Log.Info("{0} starting ({1})", Resources.ServiceDisplayName, Assembly.GetExecutingAssembly().FullName);
            // A due time of zero makes the first refresh run straight away on a thread-pool thread
            // instead of four hours after start.
            _timer = new Timer(OnTimer, null, TimeSpan.Zero, TimeSpan.FromHours(4));
        }
        protected override void OnStop()
        {
            Log.Info("{0} stopped", Resources.ServiceDisplayName);
        }
        private void OnTimer(object state)
        {
            // TryEnter returns false at once if another tick or Dispose holds the monitor, and
            // that tick is then skipped, not queued.
            if (Monitor.TryEnter(this))
            {
                try
                {
                    // If the constructor throws, _manager stays null and the next tick tries to
                    // create it again.
                    if (_manager == null)
                    {
                        Log.Info("Creating file upload manager");
                        _manager = new FileUploadManager();
                    }
                    Log.Info("Refreshing file upload manager");
                    _manager.Refresh();
                }
                catch (Exception error)
                {
                    Log.Warning("Failed to create or refresh file upload manager, reason={0}", error.Message);
                    if (error is WebException || error is System.TimeoutException)
                    {
                        // Only the next due time changes: for example, a failure at a given tick
                        // brings a retry five minutes later, after which the four-hour period
                        // resumes.
                        _timer.Change(TimeSpan.FromMinutes(5), TimeSpan.FromHours(4));
                    }
                    else
                    {
                        Log.Info("File upload manager is not active, stopping service");
                        Stop();
                    }
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // This is the same monitor the timer callback takes, so disposal blocks until a
                // tick in progress has finished with _manager and _timer.
                lock (this)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                    if (_manager != null)
                    {
                        _manager.Dispose();
                        _manager = null;
                    }
                    if (_timer != null)
                    {
                        _timer.Dispose();
                        _timer = null;
                    }
                }
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            ServiceName = "CustomerExperienceService";
        }
    }
}
