/*
 * Block kinds returned by IBlock.Type; values are sequential rather than bit flags, so they are
 * compared, not combined.
 */
namespace FREngine
{
	using System.Runtime.InteropServices;


	[TypeIdentifier("12000000-0000-1056-976E-008048D53AE3", "FREngine.BlockTypeEnum")]
	public enum BlockTypeEnum
	{
		BT_Text = 0,
		BT_RasterPicture = 1,
		BT_Table = 2,
		BT_Barcode = 3,
		BT_Checkmark = 4,
		BT_CheckmarkGroup = 5,
		BT_VectorPicture = 6,
		BT_Separator = 7,
		BT_SeparatorGroup = 8,
		BT_AutoAnalysis = 9,
	}
}
