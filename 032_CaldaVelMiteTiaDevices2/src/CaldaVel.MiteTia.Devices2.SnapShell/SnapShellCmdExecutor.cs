/*
 * Runs one request-reply exchange with the server over a shared mailbox: the command is
 * serialized, written and signalled, and the reply is read back within a timeout. Execute returns
 * the reply's leading int as a status, while Run deserializes a whole reply into the command
 * object itself.
 */
namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    using System.IO;

    class SnapShellCmdExecutor : ISnapShellCmdExecutor
    {
        protected ISnapShellMailBox m_MailBox;

        public SnapShellCmdExecutor(ISnapShellMailBox mbx)
        {
            this.m_MailBox = mbx;
        }

        public int SendCmd(byte[] cmdBytes)
        {
            this.m_MailBox.Write(cmdBytes);
            // Clearing the client event before signalling the server keeps a signal left over from
            // an earlier exchange from being taken as this reply.
            this.m_MailBox.ClearClientEvent();
            if (!this.m_MailBox.TxMsgToServer())
            {
                return SnapShellErrDef.CAM_ERR_COMMUNICATION_TIMEOUT;
            }
            return 0;
        }

        public byte[] GetResponse(int size, int timeout)
        {
            if (!this.m_MailBox.RxMsgForClient(timeout))
            {
                CaldaVel.Common.Log.Warning("SnapShell: GetResponse reached the timeout {0} mlsec", new object[] { timeout });
                return null;
            }
            return this.m_MailBox.Read(size);
        }

        protected BinaryReader ExecuteAndGetResponse(CamCmd cmd, int rspLen, int timeout)
        {
            // The lock keeps each send paired with its receive, so two threads sharing the mailbox
            // cannot read each other's replies.
            lock (this.m_MailBox)
            {
                BinaryReader br = null;
                if (this.SendCmd(cmd.ToBytes()) == 0)
                {
                    byte[] data = this.GetResponse(rspLen, timeout);
                    if (data != null)
                    {
                        br = new BinaryReader(new MemoryStream(data));
                    }
                }
                // Null means either the send failed or no reply came within the timeout.
                return br;
            }
        }

        protected int Execute(int opcode, int timeout)
        {
            CmdGet requestorMsg = new CmdGet(opcode);
            return this.Execute(requestorMsg, timeout);
        }

        public int Execute(CamCmd cmd)
        {
            return this.Execute(cmd, SnapShellMailboxConst.timeout);
        }

        public int Execute(CamCmd cmd, int timeout)
        {
            // Only 4 bytes are read: the server's int answer.
            BinaryReader reader = this.ExecuteAndGetResponse(cmd, 4, timeout);
            if (reader == null)
            {
                return SnapShellErrDef.CAM_ERR_COMMUNICATION_TIMEOUT;
            }
            return reader.ReadInt32();
        }

        public int Execute(OpcodesForCamera opcode)
        {
            return this.Execute((int)opcode, SnapShellMailboxConst.timeout);
        }

        public int Execute(OpcodesForCamera opcode, int timeout)
        {
            return this.Execute((int)opcode, timeout);
        }

        public int Execute(OpcodesForCamMngr opcode)
        {
            return this.Execute((int)opcode, SnapShellMailboxConst.timeout);
        }

        public T Run<T>(T cmd) where T : CamCmd {
            return this.Run<T>(cmd, SnapShellMailboxConst.timeout);
        }

        public T Run<T>(T cmd, int timeout) where T : CamCmd
        {
            // Reads cmd.Length bytes and fills the fields of the same object. On failure, cmd
            // comes back untouched, so callers get no error code.
            BinaryReader reader = this.ExecuteAndGetResponse(cmd, cmd.Length, timeout);
            if (reader != null)
            {
                cmd.ReadFields(reader);
            }
            return cmd;
        }
    }
}
