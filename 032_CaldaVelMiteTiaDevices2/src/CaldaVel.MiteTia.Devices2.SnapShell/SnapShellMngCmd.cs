/*
 * Turns management requests for the snap server into commands run over the "SnapMng" mailbox. Each
 * method builds a command record or opcode and hands it to the executor, which sends it and
 * returns either a response record or an integer result. Results from record responses are taken
 * from the opcode field of the returned record.
 */
using CaldaVel.Common.Imaging;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    internal class SnapShellMngCmd : ISnapShellMngCmd
    {
        /// <summary>
        /// Builds the same channel as SnapShellFactory.MakeSnapShellMngCmd: a client mailbox named
        /// "SnapMng" at the shared maximum size.
        /// </summary>
        internal SnapShellMngCmd()
            : this(new SnapShellCmdExecutor(new SnapShellMailBox("SnapMng", SnapShellMailBox.eMailBoxType.eClient, SnapShellMailboxConst.maxSize)))
        {
        }

        internal SnapShellMngCmd(ISnapShellCmdExecutor exec)
        {
            m_CmdRunner = exec;
        }
        #region ISnapShellMngCmd members
        public CmdRspEnumCam EnumCam()
        {
            return m_CmdRunner.Run(new CmdRspEnumCam());
        }

        public int SetupMmfSupport()
        {
            // The result is the opcode field of the response record, not the opcode that was sent.
            return m_CmdRunner.Run(new CmdSetupMmfSupport()).opcode;
        }

        public int PingSnapServer()
        {
            return m_CmdRunner.Execute(OpcodesForCamMngr.OPCODE_PING);
        }

        public int AssignCam(int camIdx, bool bAssign)
        {
            int rv;
            // The assign and unassign records share an 8-byte layout; only their opcode differs.
            if (bAssign)
            {
                Log.Debug("SnapShell: AssignCam {0}", camIdx);
                CmdAssignCam cmd = new CmdAssignCam() { camIdx = camIdx };
                cmd = m_CmdRunner.Run(cmd);
                rv = cmd.opcode;
            }
            else
            {
                Log.Debug("SnapShell: UnAssignCam {0}", camIdx);
                CmdUnAssignCam cmd = new CmdUnAssignCam() { camIdx = camIdx };
                cmd = m_CmdRunner.Run(cmd);
                rv = cmd.opcode;
            }
            return rv;
        }

        public int KillCam()
        {
            int rv = m_CmdRunner.Execute(OpcodesForCamMngr.OPCODE_KILL_SNAPSERVER);     // request to kill snap server
            Log.Debug("SnapShell: KillCam res={0}", rv);
            return rv;
        }

        public int IsCamAssigned(int idx)
        {
            // Reuses the assign-command layout with the opcode replaced, so the server receives
            // the camera index in the same slot.
            CmdAssignCam cmdAssign = new CmdAssignCam() { opcode = (int)OpcodesForCamMngr.OPCODE_IS_ASSIGNED, camIdx = idx };
            return m_CmdRunner.Execute(cmdAssign);
        }

        #endregion

        #region protected
        protected ISnapShellCmdExecutor m_CmdRunner;
        #endregion
    }
}
