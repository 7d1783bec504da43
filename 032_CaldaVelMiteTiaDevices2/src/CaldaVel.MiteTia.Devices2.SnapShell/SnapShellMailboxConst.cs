/*
 * Mailbox constants: the default reply timeout and a maximum size.
 */
namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    class SnapShellMailboxConst
    {
        internal const int timeout = 0x493e0; //300000;
        internal const int maxSize = 1024;
    }
}
