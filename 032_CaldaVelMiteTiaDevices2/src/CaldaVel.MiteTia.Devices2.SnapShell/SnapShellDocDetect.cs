/*
 * Detects whether a document is in a SnapShell reader by polling the device's IsPaperOn command on
 * a shared worker thread. Start adds the polling worker to that thread and Stop removes it. Each
 * poll compares the reply with the last one accepted and reports only changes through the
 * document-state callback. One lock on the instance keeps polls, starts and stops from running at
 * the same time.
 */
namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    using System;
    using CaldaVel.Common.Threading;

    class SnapShellDocDetect : ISnapShellDocDetect, IDisposable
    {
        /// <summary>
        /// Created with a 400 interval; its Poll event is wired to Tick in the constructor.
        /// </summary>
        private PollingWorker m_PollingWorker = SnapShellFactory.Instance.MakePollingWorker("SnapShell Document Detect Worker", 400);
        private IAssignableWorkerThread m_PollThread;
        /// <summary>
        /// Starts at -1, which IsPaperOn never returns as a valid state, so the first valid reply
        /// after construction always raises an event.
        /// </summary>
        private int m_LastRsp = -1;
        public const string WorkerName = "SnapShell Document Detect Worker";
        public const int PollInterval = 400;
        public const int ThreadCancelInterval = 0xfa1;
        private bool m_bStopped = true;
        private UpdateDocumentStateHandler m_DocStateChanged;
        private ISnapShellClntCmd m_Cmd;

        public SnapShellDocDetect(ISnapShellClntCmd cmd, UpdateDocumentStateHandler docStateChanged, IAssignableWorkerThread pollThread)
        {
            this.m_LastRsp = -1;
            this.m_Cmd = cmd;
            this.m_DocStateChanged = docStateChanged;
            this.m_PollThread = pollThread;
            this.m_PollingWorker.Poll += new EventHandler(this.Tick);
        }

        public void Dispose()
        {
        }

        protected void Tick(object sender, EventArgs e)
        {
            lock (this)
            {
                // A poll already queued when Stop ran sees the flag here and does nothing.
                if (!this.m_bStopped)
                {
                    int res = this.m_Cmd.IsPaperOn();
                    // Start does not reset this value, so after a Stop and Start an unchanged
                    // paper state is not reported again.
                    if (this.m_LastRsp != res)
                    {
                        UpdateDocumentStateHandler docStateChanged = this.m_DocStateChanged;
                        // With no callback the reply is not stored, so changes are neither
                        // reported nor remembered.
                        if (docStateChanged != null)
                        {
                            if (res == 1)
                            {
                                this.m_LastRsp = res;
                                docStateChanged(DocumentReaderState.RemoveDetect);
                            }
                            else if (res == 0)
                            {
                                this.m_LastRsp = res;
                                docStateChanged(DocumentReaderState.InsertDetect);
                            }
                            else
                            {
                                // The bad reply is not stored, so the warning repeats on every
                                // poll while the device keeps returning it.
                                CaldaVel.Common.Log.Warning("SnapShell: IsPaperOn bad response: {0}", new object[] { res });
                            }
                        }
                    }
                }
            }
        }

        public void Start()
        {
            lock (this)
            {
                // Repeated Start calls do nothing, so the worker is never added to the thread
                // twice.
                if (this.m_bStopped)
                {
                    this.m_bStopped = false;
                    this.m_PollThread.Add(this.m_PollingWorker);
                    if (this.m_DocStateChanged != null)
                    {
                        this.m_DocStateChanged(DocumentReaderState.Active);
                    }
                    CaldaVel.Common.Log.Debug("**** SnapShellDocDetect: Start done ");
                }
            }
        }

        public void Stop()
        {
            lock (this)
            {
                // The Idle callback below still fires when the detector was already stopped.
                if (!this.m_bStopped)
                    this.m_PollThread.Remove(this.m_PollingWorker);
                this.m_bStopped = true;
                if (this.m_DocStateChanged != null)
                {
                    this.m_DocStateChanged(DocumentReaderState.Idle);
                }
            }
        }

        /// <summary>
        /// Goes straight to the worker without the lock and leaves m_bStopped unchanged, so Stop
        /// and Start still work while it is suspended.
        /// </summary>
        public void Suspend()
        {
            this.m_PollingWorker.Suspend();
        }

        public void Resume()
        {
            this.m_PollingWorker.Resume();
        }
    }
}
