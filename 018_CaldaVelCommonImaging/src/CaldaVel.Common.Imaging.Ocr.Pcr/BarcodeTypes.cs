using System;

namespace CaldaVel.Common.Imaging.Ocr.Pcr
{
	/// <summary>
	/// Barcode type enumeration.
	/// </summary>	
	[Flags]
	public enum BarcodeTypeEnum
	{
		/// <summary>
		/// Unknown barcode type.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// The code 39.
		/// </summary>
		Code39 = 1,

		/// <summary>
		/// The 2 of 5 interleaved.
		/// </summary>
		Interleaved25 = 2,

		/// <summary>
		/// The EAN 13.
		/// </summary>
		EAN13 = 4,

		/// <summary>
		/// The code 128.
		/// </summary>
		Code128 = 8,

		/// <summary>
		/// The EAN 8.
		/// </summary>
		EAN8 = 16,

		/// <summary>
		/// The PDF417.
		/// </summary>
		PDF417 = 32,

		/// <summary>
		/// The CODABAR.
		/// </summary>
		Codabar = 64,

		/// <summary>
		/// The UPC_E.
		/// </summary>
		UPCE = 128,

		/// <summary>
		/// The 2 of 5 industrial.
		/// </summary>
		Industrial25 = 256,

		/// <summary>
		/// The 2 of 5 IATA.
		/// </summary>
		IATA25 = 512,

		/// <summary>
		/// The 2 of 5 matrix.
		/// </summary>
		Matrix25 = 1024,

		/// <summary>
		/// The code 93.
		/// </summary>
		Code93 = 2048,

		/// <summary>
		/// The POST NET.
		/// </summary>
		PostNet = 4096,
		         
		/// <summary>
  		/// The UCC/EAN.
        /// </summary>		
		UCC128 = 8192,
		
		/// <summary>
		/// Patch barcode
		/// </summary>
		Patch = 16384,

		/// <summary>
		/// The Aztec 2D-barcode.
		/// </summary>		
		Aztec = 32768,

		/// <summary>
		/// The Data Matrix barcode.
		/// </summary>		
		DataMatrix = 65536,

		/// <summary>
		/// The QRCode bar code.
		/// </summary>
		QRCode = 131072,

		/// <summary>
		/// The UPC_A.
		/// </summary>
		UPCA = 262144,

		/// <summary>
		/// The MaxiCode.
		/// </summary>		
		MaxiCode = 524288,

        /// <summary>
        /// Code32 (italian barcode)
        /// </summary>
        Code32 = 1048576,

        /// <summary>
        /// 7-bits full ASCII (Code93 full ASCII, Code39 full ASCII)
        /// </summary>
        FullAscii = 2097152,

        /// <summary>
        /// Intelligent mail (represented with PostNet type for now)
        /// </summary>
        IntelligentMail = 4194304,
		
		/// <summary>
		/// The autodetect mode (the recognition may slower when autdetect enabled).
		/// </summary>
		Autodetect = Code39 | Interleaved25 | EAN13 | Code128 | EAN8 | PDF417 | Codabar | UPCE | Industrial25 | IATA25 | Matrix25 | Code93 | PostNet | UCC128 | Patch | Aztec | DataMatrix | QRCode | UPCA | MaxiCode | Code32 | FullAscii | IntelligentMail,

		/// <summary>
		/// Barcode types of newer engines, which this one does not report.
		/// </summary>
		MicroPdf417 = 0x0800000,
		/// <summary>
		/// These bits lie above every flag in Autodetect, so Autodetect and DefaultSearch never
		/// include them.
		/// </summary>
		MicroQr = 0x1000000,
		HanXin = 0x2000000,
		DotCode = 0x4000000,
		Code128Strict = 0x8000000,
		/// <summary>
		/// The enum is an int, so bit 31 is the last flag that can still be added.
		/// </summary>
		IsbtCode128 = 0x10000000,

		/// <summary>
		/// Names used by the extractors.
		/// </summary>
		None = Unknown,
		/// <summary>
		/// These aliases share values with other members, so ToString may return either name, and
		/// comparisons treat Pdf417 and PDF417 as the same type.
		/// </summary>
		Pdf417 = PDF417,
		Qr = QRCode,
		DefaultSearch = Autodetect
	}	
}
