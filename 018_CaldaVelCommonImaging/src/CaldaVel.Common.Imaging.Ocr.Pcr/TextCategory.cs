/*
 * Sequential text category codes, not flags: FormFields equals NaturalText | TableCells
 * numerically.
 */
namespace CaldaVel.Common.Imaging.Ocr.Pcr
{
	public enum TextCategory
	{
		Unknown		= 0x00000000,
		NaturalText = 0x00000001,
		TableCells	= 0x00000002,
		FormFields	= 0x00000003,
		Listing		= 0x00000004
	}
}
