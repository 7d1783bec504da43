/*
 * Selects which character set of a base language the IBaseLanguage LetterSet indexer reads or
 * writes.
 */
namespace FREngine
{
	using System.Runtime.InteropServices;


	[TypeIdentifier("12000000-0000-1056-976E-008048D53AE3", "FREngine.BaseLanguageLetterSetEnum")]
	public enum BaseLanguageLetterSetEnum
	{
		BLLS_Alphabet = 0,
		BLLS_Prefixes = 1,
		BLLS_Suffixes = 2,
		BLLS_IgnorableLetters = 3,
		BLLS_SubscriptAlphabet = 4,
		BLLS_SuperscriptAlphabet = 5,
	}
}
