namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    internal enum OpcodesForCamMngr : short
    {
        ENUM_CAM,
        ASSIGN_CAM,
        IS_ASSIGN_CAM,
        UNASSIGN_CAM,
        KILL_CAM,
        PING_SNAPSERVER,
        SET_MMF_SUPPORT
    }
}
