/*
 * Numbers the camera manager commands as 16-bit values, with a second set of names aliasing the
 * same values.
 */
namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    internal enum OpcodesForCamMngr : short
    {
        /// <summary>
        /// Implicit numbering runs from ENUM_CAM = 0 to COPY_FILE = 8, so inserting a member here
        /// shifts every later code.
        /// </summary>
        ENUM_CAM,
        ASSIGN_CAM,
        IS_ASSIGN_CAM,
        UNASSIGN_CAM,
        KILL_CAM,
        PING_SNAPSERVER,
        SET_MMF_SUPPORT,
        GET_CAMERA_CONFIG,
        COPY_FILE,

        // The names of the manager commands in the other command dialect.
        OPCODE_ENUM_CAM = ENUM_CAM,
        OPCODE_ASSIGN_CAM = ASSIGN_CAM,
        OPCODE_IS_ASSIGNED = IS_ASSIGN_CAM,
        OPCODE_UNASSIGN_CAM = UNASSIGN_CAM,
        OPCODE_KILL_SNAPSERVER = KILL_CAM,
        OPCODE_PING = PING_SNAPSERVER,
        OPCODE_SET_MMF = SET_MMF_SUPPORT,
        OPCODE_GET_CAMERA_CONFIG = GET_CAMERA_CONFIG,
        OPCODE_COPY_FILE = COPY_FILE
    }
}
