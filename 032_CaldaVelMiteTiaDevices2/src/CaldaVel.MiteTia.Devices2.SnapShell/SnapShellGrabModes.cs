namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    /// <summary>
    /// The LIBACU names are aliases: they equal GRAB_MODE_SW (2) and GRAB_MODE_ATM (3).
    /// </summary>
    internal enum SnapShellGrabModes : int
    {
        GRAB_MODE_AUTO = 0,
        GRAB_MODE_BTN = 1,
        GRAB_MODE_SW = 2,
        GRAB_MODE_ATM = 3,
        GRAB_MODE_AUTO_WAIT4STOP = 4,
        GRAB_MODE_ATM_WAIT4STOP = 5,

        // The camera modes of the LIBACU dialect: software triggered, or triggered by document detection.
        LIBACU_ACU_NORMAL = GRAB_MODE_SW,
        LIBACU_ACU_DOCUMET_DETECT = GRAB_MODE_ATM
    }
}
