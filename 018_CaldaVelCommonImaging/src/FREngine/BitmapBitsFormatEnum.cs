namespace FREngine
{
	using System.Runtime.InteropServices;


	/// <summary>
	/// Defines the possible formats of 
	/// pixels of bitmap.
	/// </summary>
	[TypeIdentifier("12000000-0000-1056-976E-008048D53AE3", "FREngine.BitmapBitsFormatEnum")]
	public enum BitmapBitsFormatEnum
	{
		/// <summary>
		/// Black-and-white bitmap with 1 bit per pixel.
		/// </summary>
		BBF_BlackAndWhite = 0,
		/// <summary>
		/// Grayscale bitmap with 8 bits per pixel.
		/// </summary>
		BBF_Gray = 1,
		/// <summary>
		/// Color bitmap with 4 bits per primary color per pixel.
		/// 12 bits per pixel of memory are allocated.
		/// </summary>
		BBF_Color = 2,
	}
}
