/*
 * Plans one snapshot scan as a series of tasks on a DelegateWorker. A scan task triggers the
 * camera and then, from the worker, queues one image-collector task per supported channel, after
 * which pre-processing tasks may run. Pre-processing tasks submitted before the collectors exist
 * are held in a delayed list and flushed once the collectors are queued. A shared lock guards the
 * job lists and the collectors-created flag. An expected-job count set by SetScanJob lets
 * WaitEnqueueAllJobs poll until enough tasks have been queued.
 */
using System;
using System.Collections.Generic;
using CaldaVel.Common;
using CaldaVel.Common.Threading;

namespace CaldaVel.MiteTia.Devices2.SnapShell
{       
    class SnapShellScanPlanner : ISnapShellScanPlanner
    {
        public const string ImageBaseName = "ValridexMemMapFl_snapTmp";
        public const string SnapSrvrIrEventName = "SnapSignal:IrCaptured";
        public const string SnapSrvrUvEventName = "SnapSignal:UvCaptured";
       
        protected ISnapShellFxCam m_Cam = null;
        protected DelegateWorker  m_Worker = null;
       
        /// <summary>
        /// Static, so every planner shares it, and each construction overwrites the value all
        /// instances use.
        /// </summary>
        protected static ISnapShellSysHelpers m_SysHlpr = null;
        
        
        protected IList<IDelegateTask> m_JobList = null;
        /// <summary>
        /// Pre-processing jobs waiting for the collector jobs to be queued.
        /// </summary>
        protected IList<_Job> m_DelayedJobsList = null;
        /// <summary>
        /// Set true once SetImgCollectJobs has queued its collectors, and reset at the start of the
        /// next such call.
        /// </summary>
        private bool m_bCollectorsJobsCreated = false;

        protected class _Job
        {
            public Delegate m_Hdlr = null;
            public object[] m_Args = null;
            public Action<IDelegateTask> m_OnCompleteCallback = null;
            public string m_Name = "SnapShell job ";
        }

        public SnapShellScanPlanner(ISnapShellFxCam cam, DelegateWorker wrkr, ISnapShellSysHelpers sysHlpr)
        {
          
            m_nNumExpextedJobs = 0;
            m_SyncObject = new object();

            m_bCollectorsJobsCreated = false;
        
            m_JobList = new System.Collections.Generic.List<IDelegateTask>();
            m_DelayedJobsList = new System.Collections.Generic.List<_Job>();

            m_Cam = cam; m_Worker = wrkr;
            m_SysHlpr = sysHlpr;
        }

        public IList<IDelegateTask> JobList { get { return m_JobList; } }
        
        public void SetImgCollectJobs(int sequenceIdx, Action<IDelegateTask> taskCompleteCallback)
        {
            // For example, CamIdx 1 and sequence 7 give ValridexMemMapFl_snapTmp1_7, with _ir and
            // _uv suffixes for the other channels.
            string seqFileName = string.Format("{0}{1}_{2}", ImageBaseName, m_Cam.CamIdx, sequenceIdx);
            ISnapShellFactory factory = SnapShellFactory.Instance;
            lock(m_SyncObject)
            {
                // Reset first so that pre-processing jobs arriving while the collectors are being
                // built go to the delayed list.
                m_bCollectorsJobsCreated = false;
                if (m_Cam.IrSupported)
                {
                    ISnapShellImgCollector irClctr = factory.MakeSnapShellImgCollector(seqFileName + "_ir", SnapSrvrIrEventName);
                    CreateCollectorJob(irClctr, "IR collector", taskCompleteCallback);
                    m_Cam.IrImgCollector = irClctr;
                }

                // The visible collector is always created and gets no event name, unlike the IR
                // and UV collectors.
                ISnapShellImgCollector visClctr = factory.MakeSnapShellImgCollector(seqFileName, null);
                CreateCollectorJob(visClctr, "Vis collector", taskCompleteCallback);
                m_Cam.WhiteImgCollector = visClctr;

                if (m_Cam.UvSupported)
                {
                    ISnapShellImgCollector uvClctr = factory.MakeSnapShellImgCollector(seqFileName + "_uv", SnapSrvrUvEventName);
                    CreateCollectorJob(uvClctr, "UV collector", taskCompleteCallback);
                    m_Cam.UvImgCollector = uvClctr;
                }

                m_bCollectorsJobsCreated = true;
                
                // Runs under the same lock. Monitor locks are re-entrant, so the nested locks in
                // ProcessDelayedJobs and AddJob do not block this thread.
                ProcessDelayedJobs();
            }
        }

        public void SetImgPreProcJobs(ImagePreProcHandler preProcHdlr, object[] preProcArgs, Action<IDelegateTask> taskCompleteCallback)
        {
            _Job job = new _Job {m_Hdlr = preProcHdlr, m_Args = preProcArgs, m_OnCompleteCallback = taskCompleteCallback, m_Name = "SnapShell ImgPreProc job"};
            lock(m_SyncObject)
            {   
                if(m_bCollectorsJobsCreated) 
                {   
                    AddJob(job);
                    // Only jobs queued immediately raise the expected count; delayed ones are
                    // queued later without incrementing it.
                    m_nNumExpextedJobs++;
                }
                else m_DelayedJobsList.Add(job); 
            }
        }

        private int m_nNumExpextedJobs = 0;
        object m_SyncObject = null;
        
        public void SetScanJob(Action<IDelegateTask> taskCompleteCallback)
        {
            // The scan runs on the worker. The sequence index returned by Trigger is built into
            // the collectors' names, so the collectors can only be created after the trigger.
            AddJob(new _Job { m_Hdlr= new Action(() =>
            {
                Log.Debug("SnapShell: Scan job begin");
                var res = m_Cam.Trigger();
                Log.Debug("SnapShell: Scan, idx={0}", res);
                SetImgCollectJobs(res, taskCompleteCallback);
            }), m_Args = null, m_OnCompleteCallback = taskCompleteCallback, m_Name = "SnapShell Scan "});
            
            // Counts the scan job and the visible collector, plus one each for IR and UV; with
            // both supported, the count is 4.
            m_nNumExpextedJobs = 2; // SnapShell Scan + SnapShell ImgCollect
            if(m_Cam.IrSupported) ++m_nNumExpextedJobs;
            if(m_Cam.UvSupported) ++m_nNumExpextedJobs;
        }
        
        public const int MAX_JOB_WAIT_TIME = 2500, SLEEP_PERIOD = 25;
        
        /// <summary>
        /// Returns false at once when nothing is expected. Otherwise it polls every 25 ms until the
        /// job list holds at least the expected count and gives up after 100 sleeps (2500 ms). On
        /// success it clears the expected count.
        /// </summary>
        public bool WaitEnqueueAllJobs()
        {
            if(m_nNumExpextedJobs == 0)  return false;

            int cnt = 0;
            // Compares against the list's total count, so any job already in the list counts
            // toward the target.
            while(m_nNumExpextedJobs > m_JobList.Count) 
            {   
                if(cnt >= MAX_JOB_WAIT_TIME) return false;
                m_SysHlpr.Sleep(SLEEP_PERIOD); cnt += SLEEP_PERIOD;
            }
            m_nNumExpextedJobs = 0; return true;
        }
        
        protected void CreateCollectorJob(ISnapShellImgCollector clctr, string name, Action<IDelegateTask> taskCompleteCallback)
        {
            AddJob(new _Job { m_Hdlr= new Action(() => 
            {
                Log.Debug("SnapShell collect " + name + " job begin");
                clctr.TryToCollect();
            }), m_Args = null, m_OnCompleteCallback = taskCompleteCallback, m_Name = "SnapShell ImgCollect " + name});
        }
        
        protected void AddJob(_Job j)
        {
            lock(m_SyncObject)
            {
                // The current list count becomes the name's suffix, for example "SnapShell Scan 0"
                // for the first job.
                string name = j.m_Name + m_JobList.Count;
                Log.Debug("SnapShell add: " + name);
                m_JobList.Add(m_Worker.QueueTaskWithCallback(j.m_Hdlr, j.m_Args, j.m_OnCompleteCallback, name)); 
            }
        }

        protected void ProcessDelayedJobs()
        {
            lock(m_SyncObject)
            {
                foreach(_Job j in m_DelayedJobsList) AddJob(j);
                // Clearing after the loop, still under the lock, keeps the same jobs from being
                // queued twice.
                m_DelayedJobsList.Clear();
            }
        }
    }
}
