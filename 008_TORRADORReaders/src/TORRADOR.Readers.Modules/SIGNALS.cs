using System.Runtime.InteropServices;

using TORRADOR.Readers.FullPage.LowLevel;
using TORRADOR.Readers.FullPage;
using TORRADOR.Readers.Documents;
using TORRADOR.Readers.Imaging;
using TORRADOR.Readers.Interop;

namespace TORRADOR.Readers.Modules
{
	/// <summary>
	/// Signals module
	/// </summary>
	public class Signals
	{
		/// <summary>
		/// Loads LED, OLED and wave data used with the Readers SDK.
		/// </summary>
		/// <param name="aFileLocations">string containing one or more file locations</param>
		/// <param name="aWavFileLocation">wave file location string</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode Initialise(
			string aFileLocations,     // UTF8/Ansi to be converted
			string aWavFileLocation)    // UTF8/Ansi to be converted			
		{
			// Stays NO_ERROR_OCCURRED only if the native call returns without throwing; an
			// exception propagates after the handles are freed.
			ErrorCode rEc = ErrorCode.NO_ERROR_OCCURRED;

			// Both strings are pinned so the native layer receives fixed addresses; those
			// addresses are valid only until the handles are freed below.
			GCHandle pinnedFileLocations = Marshaller.CreatePinnedAnsiString(aFileLocations);
			GCHandle pinnedWavTags = Marshaller.CreatePinnedAnsiString(aWavFileLocation);

			try {
				rEc = LowLevelAPI.SignalInitialise(pinnedFileLocations.AddrOfPinnedObject(), pinnedWavTags.AddrOfPinnedObject());
			}
			finally {
				// Runs in finally so the pinned handles are released even when the native call
				// throws.
				Marshaller.FreeGCHandles(pinnedFileLocations, pinnedWavTags);
			}

			return rEc;
		}

		/// <summary>
		/// Shut down the signals module.
		/// </summary>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode Shutdown()
		{
			return LowLevelAPI.SignalShutdown();
		}

		/// <summary>
		/// Check if signal module has been initialised.
		/// </summary>
		/// <returns>True if signals initialised</returns>
		public static bool IsInitialised()
		{
			return LowLevelAPI.IsSignalInitialised();
		}

		/// <summary>
		/// Triggers a signal event.
		/// </summary>
		/// <param name="aSoundSettings">sound settings</param>
		/// <param name="aLedSettings">LED settings</param>
		/// <param name="aEvent">event to trigger</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode SignalEvent(
			SoundSettings aSoundSettings,
			LedSettings aLedSettings,
			Signal aEvent)
		{
			// The settings are passed by ref to the native call; a write to these parameters does
			// not reach the caller's own variables.
			ErrorCode rEc = LowLevelAPI.SignalEvent(
				ref aSoundSettings,
				ref aLedSettings,
				aEvent);
			return rEc;
		}

		/// <summary>
		/// Triggers an LED event.
		/// </summary>
		/// <param name="aLedSettings">LED settings</param>
		/// <param name="aEvent">event to trigger</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode LedEvent(
			LedSettings aLedSettings,
			Signal aEvent)
		{
			// Same by-ref rule as SignalEvent: the caller's LED settings variable is not updated.
			ErrorCode rEc = LowLevelAPI.LedEvent(
				ref aLedSettings,
				aEvent);
			return rEc;
		}

		/// <summary>
		/// Triggers a sound event.
		/// </summary>
		/// <param name="aSoundSettings">sound settings</param>
		/// <param name="aEvent">event to trigger</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode SoundEvent(
			SoundSettings aSoundSettings,
			Signal aEvent)
		{
			// Same by-ref rule as SignalEvent: the caller's sound settings variable is not
			// updated.
			ErrorCode rEc = LowLevelAPI.SoundEvent(
				ref aSoundSettings,
				aEvent);
			return rEc;
		}

		/// <summary>
		/// Switches the buzzer on or off.
		/// </summary>
		/// <param name="aTurnOn">true to switch the buzzer on</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode BGRSoundBuzzer(bool aTurnOn)
		{
			return LowLevelAPI.BGRSoundBuzzer(aTurnOn);
		}
	};
}
