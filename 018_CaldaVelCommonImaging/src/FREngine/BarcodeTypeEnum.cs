/*
 * COM-embedded barcode type flags, each numerically equal to the same-named flag in
 * CaldaVel.Common.Imaging.Ocr.Pcr.BarcodeTypeEnum, so an integer cast between the two keeps every
 * bit.
 */
namespace FREngine
{
	using System.Runtime.InteropServices;


	[TypeIdentifier("12000000-0000-1056-976E-008048D53AE3", "FREngine.BarcodeTypeEnum")]
	public enum BarcodeTypeEnum
	{
		BT_Unknown = 0,
		BT_Code39 = 1,
		BT_Interleaved25 = 2,
		BT_EAN13 = 4,
		BT_Code128 = 8,
		BT_EAN8 = 16,
		BT_PDF417 = 32,
		BT_Codabar = 64,
		BT_UPCE = 128,
		BT_Industrial25 = 256,
		BT_IATA25 = 512,
		BT_Matrix25 = 1024,
		BT_Code93 = 2048,
		BT_PostNet = 4096,
		BT_UCC128 = 8192,
		BT_Patch = 16384,
		BT_Aztec = 32768,
		BT_DataMatrix = 65536,
		BT_QRCode = 131072,
		BT_UPCA = 262144,
		BT_MaxiCode = 524288,
		BT_Code32 = 1048576,
		BT_FullAscii = 2097152,
		BT_IntelligentMail = 4194304,
		/// <summary>
		/// Equals every flag above combined, BT_Code39 through BT_IntelligentMail.
		/// </summary>
		BT_Autodetect = 8388607,
	}
}
