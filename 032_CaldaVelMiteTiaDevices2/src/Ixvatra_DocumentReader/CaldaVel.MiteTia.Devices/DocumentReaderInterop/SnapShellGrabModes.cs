namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    internal enum SnapShellGrabModes : int
    {
        GRAB_MODE_AUTO = 0,
        GRAB_MODE_BTN = 1,
        GRAB_MODE_SW = 2,
        GRAB_MODE_ATM = 3,
        GRAB_MODE_AUTO_WAIT4STOP = 4,
        GRAB_MODE_ATM_WAIT4STOP = 5
    }
}
