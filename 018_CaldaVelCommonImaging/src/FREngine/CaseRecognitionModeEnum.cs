/*
 * Sequential case recognition modes, with CRM_AutoCase as zero and therefore the default value.
 */
namespace FREngine
{
	using System.Runtime.InteropServices;


	[TypeIdentifier("12000000-0000-1056-976E-008048D53AE3", "FREngine.CaseRecognitionModeEnum")]
	public enum CaseRecognitionModeEnum
	{
		CRM_AutoCase = 0,
		CRM_SmallCase = 1,
		CRM_CapitalCase = 2,
	}
}
