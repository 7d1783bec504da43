/*
 * Types use bits 24 to 26, and KnownCounterfeit equals NonsenseData combined with
 * BreaksJurisdictionalRules.
 */
namespace MelmeVel.DLIDLib.Validation
{
	public enum SuspicionType
	{
		Unspecified = 0,

		NonsenseData = 1 << 0 << 24,

		BreaksJurisdictionalRules = 1 << 1 << 24,

		KnownCounterfeit = (1 << 0 << 24) | (1 << 1 << 24),

		UnreasonableData = 1 << 2 << 24,
	}
}
