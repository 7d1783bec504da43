/*
 * Levels sit in bits 28 and 29, above the type and action bits.
 */
namespace MelmeVel.DLIDLib.Validation
{
	public enum SuspicionLevel
	{
		Low = 0,
		Medium = 1 << 0 << 28,
		High = 1 << 1 << 28,
	}
}
