/*
 * Sequential dictionary kinds; DT_SystemDictionary is zero, the value of an unassigned
 * DictionaryTypeEnum field.
 */
namespace FREngine
{
	using System.Runtime.InteropServices;


	[TypeIdentifier("12000000-0000-1056-976E-008048D53AE3", "FREngine.DictionaryTypeEnum")]
	public enum DictionaryTypeEnum
	{
		DT_SystemDictionary = 0,
		DT_UserDictionary = 1,
		DT_RegularExpression = 2,
		DT_ExternalDictionary = 3,
	}
}
