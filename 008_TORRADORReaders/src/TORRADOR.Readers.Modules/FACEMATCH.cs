using TORRADOR.Readers.Interop;

namespace TORRADOR.Readers.Modules
{
	/// <summary>
	/// FaceMatch Module.
	/// </summary>
	public class FaceMatch
	{
		/// <summary>
		/// Initialises the face match module.
		/// </summary>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode Initialise()
		{
			// The native error code is returned unchanged; this class keeps no state, so whether
			// the module is initialised is known only on the native side.
			return LowLevelAPI.FaceMatchInitialise();
		}

		/// <summary>
		/// Shuts down the face match module.
		/// </summary>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode Shutdown()
		{
            return LowLevelAPI.FaceMatchShutdown();
		}

		/// <summary>
		/// Check if face match module has been initialised.
		/// </summary>
		/// <returns>True if face match initialised</returns>
		public static bool IsInitialised()
		{
			return LowLevelAPI.IsFaceMatchInitialised();
		}
	}
}
