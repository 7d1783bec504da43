/*
 * Sequential codes: Unspecified is 0, then KnownCounterfeit 1 through IdNumberInconsistent 3.
 */
namespace MelmeVel.DLIDLib.Validation
{
	public enum SuspicionCode
	{
		Unspecified = 0,

		KnownCounterfeit,

		CodingSchemeMismatch,

		IdNumberInconsistent,
	}
}
