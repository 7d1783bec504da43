/*
 * Five implicitly numbered states, Valid at 0 through KnownCounterfeit at 4.
 */
namespace MelmeVel.DLIDLib.Validation {
	public enum Validity
	{
		Valid,

		Unknown,

		Suspect,

		Invalid,

		KnownCounterfeit
	}
}
