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
			ErrorCode rEc = LowLevelAPI.FaceMatchInitialise();						
			return rEc;
		}

		/// <summary>
		/// Shuts down the face match module.
		/// </summary>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode Shutdown()
		{
			ErrorCode rEc = LowLevelAPI.FaceMatchShutdown();
            return rEc;
		}

		/// <summary>
		/// Check if face match module has been initialised.
		/// </summary>
		/// <returns>True if face match initialised</returns>
		public static bool IsInitialised()
		{
			bool rEc = LowLevelAPI.IsFaceMatchInitialised();			
			return rEc;
		}
	}
}
