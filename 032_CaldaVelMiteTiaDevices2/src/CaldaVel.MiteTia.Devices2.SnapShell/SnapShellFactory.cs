/*
 * Builds the snap-shell objects and wires them together, so callers get ready-made commands,
 * mailboxes, links, workers and events from one shared instance. Command objects are built in
 * layers: a named client mailbox goes into a command executor, which goes into a management or
 * per-camera command wrapper. Composite objects such as the control and camera objects are
 * assembled from the factory's own simpler Make methods. Each Make call returns a new object; only
 * the factory itself is shared.
 */
using System.Threading;
using System.Xml;

using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Threading;

namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    internal class SnapShellFactory : ISnapShellFactory
    {
        #region "singleton"
        protected static ISnapShellFactory m_Factory;
        /// <summary>
        /// Created on first access and reused afterwards; assigning m_Factory directly replaces the
        /// instance every caller gets.
        /// </summary>
        public static ISnapShellFactory Instance
        {
            get {
                if (m_Factory == null)
                {
                    m_Factory = new SnapShellFactory();
                }
                return m_Factory;
            }
        }
        public SnapShellFactory()
        {
        }
        #endregion

        #region ISnapShellFactory members
        public ISnapShellMngCmd MakeSnapShellMngCmd()
        {
            // The management channel always uses the mailbox name "SnapMng", so all management
            // commands share one named memory file, mutex and event pair.
            var mbx = MakeSnapShellMailBox("SnapMng");
            return new SnapShellMngCmd(MakeSnapShellCmdExecutor(mbx));
        }

        public ISnapShellClntCmd MakeSnapShellClntCmd(int camIdx)
        {
            // Each camera gets its own channel named by index; for example, camIdx 2 gives the
            // mailbox "MsgCtrl2".
            string name = string.Format("MsgCtrl{0}", camIdx);
            var mbx = MakeSnapShellMailBox(name);
            return new SnapShellClntCmd(MakeSnapShellCmdExecutor(mbx));
        }

        public ISnapShellCtl MakeSnapShellCtl()
        {
            // Building the link acquires the global SDK mutex in the SnapShellLink constructor, so
            // this call throws if that mutex cannot be taken within its timeout.
            return new SnapShellCtl()
            {
                CamLink = MakeSnapShellLink(),
                CamMngCmd = MakeSnapShellMngCmd()
            };
        }

        public ISnapShellFxCam MakeSnapShellFxCam(string location, int camIdx)
        {
            string name = "SnapShell Device Thread cam " + camIdx;

            // The worker thread is named after the camera index, and the client command uses that
            // camera's own mailbox.
            IAssignableWorkerThread wtd = MakeAssignableWorkerThread(name);
            ISnapShellClntCmd client = MakeSnapShellClntCmd(camIdx);
            return new SnapShellFxCam(location, camIdx, client, wtd);
        }

        public ISnapShellCmdExecutor MakeSnapShellCmdExecutor(ISnapShellMailBox mbx)
        {
            return new SnapShellCmdExecutor(mbx);
        }

        public ISnapShellMailBox MakeSnapShellMailBox(string name)
        {
            // Every mailbox made here is the client side, sized to the shared maximum.
            return new SnapShellMailBox(name, SnapShellMailBox.eMailBoxType.eClient, SnapShellMailboxConst.maxSize);
        }

        public ISnapShellLink MakeSnapShellLink()
        {
            return new SnapShellLink(MakeSnapShellSysHelpers());
        }

        public ISnapShellCatalog MakeSnapShellCatalog()
        {
            return new SnapShellCatalog();
        }

        public ISnapShellSetupDiWrap MakeSnapShellSetupDiWrap()
        {
            return new SnapShellSetupDiWrap();
        }

        public ISnapShellReaderSettings MakeSnapShellReaderSettings()
        {
            return new SnapShellReaderSettings();
        }

        public ConfigurationNode MakeConfigurationNode(XmlElement elem)
        {
            return new ConfigurationNode(elem);
        }

        public ISnapShellSysHelpers MakeSnapShellSysHelpers()
        {
            return new SnapShellSysHelpers();
        }

        public PollingWorker MakePollingWorker(string name, int pollInterval)
        {
            return new PollingWorker() { Name = name, PollingInterval = pollInterval };
        }

        public DelegateWorker MakeDelegateWorker(string name)
        {
            return new DelegateWorker() { Name = name };
        }

        public IAssignableWorkerThread MakeAssignableWorkerThread(string name)
        {
            return new AssignableWorkerThread() { Name = name };
        }

        public ISnapShellDocDetect MakeSnapShellDocDetect(ISnapShellClntCmd cmd, UpdateDocumentStateHandler hdlr, IAssignableWorkerThread thrd)
        {
            return new SnapShellDocDetect(cmd, hdlr, thrd);
        }

        public ISnapShellImgCollector MakeSnapShellImgCollector(string imgName, string evntName)
        {
            return new SnapShellImgCollector(imgName, evntName);
        }

        public EventWaitHandle MakeAutoResetEvent(bool bSet)
        {
            return new EventWaitHandle(bSet, EventResetMode.AutoReset);
        }

        /// <summary>
        /// Unlike MakeAutoResetEvent, the event is named, so another process that opens the same
        /// name shares it.
        /// </summary>
        public EventWaitHandle MakeNamedAutoResetEvent(bool bSet, string name)
        {
            return SharedEvent.Create(bSet, EventResetMode.AutoReset, name);
        }

        public IMemoryMappedFileWrapper MakeMemoryMappedFileWrapper()
        {
            return new MemoryMappedFileWrapper();
        }
        public ISnapShellScanPlanner MakeSnapShellScanPlanner(ISnapShellFxCam cam, DelegateWorker wrkr)
        {
            // Each planner gets its own new system-helper instance.
            ISnapShellSysHelpers helper = MakeSnapShellSysHelpers();
            return new SnapShellScanPlanner(cam, wrkr, helper);
        }
        #endregion
    }
}
