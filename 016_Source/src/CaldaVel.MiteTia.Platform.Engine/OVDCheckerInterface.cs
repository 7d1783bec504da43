// Stand-in for the native OVD/Kinegram checker engine (the vendor library that verifies optically variable
// devices from white, IR and UV images), which is not available: it validates the reader data it is given and
// answers that no OVD model is installed, so the OVD authenticator runs and is skipped.
using System;
using System.Runtime.InteropServices;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Entry points of the OVD/Kinegram checker engine.
    /// </summary>
    internal static class OVDCheckerInterface
    {
        /// <summary>
        /// Allocated once and never freed. Callers must not free the pointer that getVersion or
        /// getBuildVersion returns.
        /// </summary>
        private static readonly IntPtr Version = Marshal.StringToHGlobalAnsi("0.0 (no OVD engine)");

        /// <summary>
        /// Checks the Kinegram of the given module in the reader's images.
        /// </summary>
        public static OVDK_RESULT OVDK_CheckKinegram(IntPtr module, ref OVDK_READER_DATA readerData, out OVDK_CHECKER_RESULTS results)
        {
            // The default results have FailedChecksCount 0, so callers read no failure strings.
            results = new OVDK_CHECKER_RESULTS();
            // The checks run in this order: white, IR, UV, then PPI. Only the first missing input
            // is reported.
            if (readerData.WhiteImage.pData == IntPtr.Zero)
            {
                return OVDK_RESULT.OVDK_ERR_INPUT_NOWHITE;
            }
            if (readerData.IRImage.pData == IntPtr.Zero)
            {
                return OVDK_RESULT.OVDK_ERR_INPUT_NOIR;
            }
            if (readerData.UVImage.pData == IntPtr.Zero)
            {
                return OVDK_RESULT.OVDK_ERR_INPUT_NOUV;
            }
            if (readerData.PPIOverride <= 0)
            {
                return OVDK_RESULT.OVDK_ERR_INPUT_PPI_NOVAL;
            }
            // Every input that passes the checks above gets OVDK_ERR_MODEL_NOAVAIL. The
            // authenticator therefore marks the check as skipped.
            results.Result = (int)OVDK_RESULT.OVDK_ERR_MODEL_NOAVAIL;
            return OVDK_RESULT.OVDK_ERR_MODEL_NOAVAIL;
        }

        /// <summary>
        /// Releases what <see cref="OVDK_CheckKinegram"/> allocated in the results.
        /// </summary>
        public static void releaseCheckerResultsData(ref OVDK_CHECKER_RESULTS results)
        {
            // This resets the results to defaults, because this class allocates nothing inside
            // them.
            results = new OVDK_CHECKER_RESULTS();
        }

        /// <summary>
        /// Version of the engine (ANSI string owned by the engine).
        /// </summary>
        public static IntPtr getVersion()
        {
            return Version;
        }

        /// <summary>
        /// Build version of the engine (ANSI string owned by the engine).
        /// </summary>
        public static IntPtr getBuildVersion()
        {
            // Returns the same pointer as getVersion.
            return Version;
        }
    }
}
