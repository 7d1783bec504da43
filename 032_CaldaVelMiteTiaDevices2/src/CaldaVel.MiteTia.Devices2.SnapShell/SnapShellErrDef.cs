/*
 * Integer result codes for camera and manager calls, where negative values are errors.
 */
namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    internal static class SnapShellErrDef
    {
        //Camera error definitions
        internal const int CAM_SUCCESS = 0;
        /// <summary>
        /// Shares the value 0 with CAM_SUCCESS, so zero reads as success or false depending on the
        /// call.
        /// </summary>
        internal const int CAM_FALSE = 0;
        internal const int CAM_TRUE = 1;
        //Manager Error Definitions
        internal const int SERVICE_ALREADY_RUNNING = 1 ;
        internal const int SERVIEC_STARTED_SUCCESSFULLY = 2;
        internal const int CAM_ERR_UNKNOWN_COMMAND = -1;
        internal const int ERROR_SERVICE_FAILED_TO_START = -5 ;
        internal const int ERROR_SERVICE_NOT_INSTALLED = -6 ;
        internal const int ERROR_SERVICE_INIT_TIMEOUT = -7 ;
        internal const int ERROR_SERVICE_FAILED_TO_STOP = -8 ;
        internal const int ERROR_CAM_NOT_EXISTS = -9;
        //Camera Specific Error definitions
        internal const int CAM_ERR_COMMUNICATION_TIMEOUT = -1000; 
        internal const int CAM_ERR_NOT_INIT = -1004;
        internal const int CAM_ERR_NO_IMAGE = -1006;
    }
}
