/*
 * Ten ordered weight bands valued 0 to 9, each named with its kilogram and pound bounds, while
 * Invalid sits outside that range.
 */
namespace MelmeVel.DLIDLib.UnitNormalization
{
	public enum WeightRange
	{
		Invalid = int.MinValue,

		From0to31kg_0to70lbs = 0,
		From32to45kg_71to100lbs = 1,
		From46to59kg_101to130lbs = 2,
		From60to70kg_131to160lbs = 3,
		From71to86kg_161to190lbs = 4,
		From87to100kg_191to220lbs = 5,
		From101to113kg_221to250lbs = 6,
		From114to127kg_251to280lbs = 7,
		From128to145kg_281to320lbs = 8,
		From146kgandup_321lbsandup = 9,
		/// <summary>
		/// _0 and _9 are aliases for the lowest and highest bands.
		/// </summary>
		_0 = From0to31kg_0to70lbs,
		_9 = From146kgandup_321lbsandup
	}
}
