/*
 * Four implicitly numbered outcomes, 0 to 3, of an ID number consistency check.
 */
namespace MelmeVel.DLIDLib.Validation
{
	public enum IdNumberConsistency
	{
		IdNumberNotCoded,
		Consistent,
		NotConsistent,
		CodingSchemeUnknown,
	}
}
