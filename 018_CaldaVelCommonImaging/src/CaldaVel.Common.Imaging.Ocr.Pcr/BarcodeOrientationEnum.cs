using System;

namespace CaldaVel.Common.Imaging.Ocr.Pcr
{
	/// <summary>
	/// Barcode orientation enumeration.
	/// </summary>	
	[Flags]
	public enum BarcodeOrientationEnum
	{
		/// <summary>
		/// Unknown orientation.
		/// </summary>
		Unknown = 0,
		
		/// <summary>
		/// Orientation left to right: horizontal, 0 degrees, normal.
		/// </summary>
		Left_To_Right = 1,

		/// <summary>
		/// Orientation down to top: vertical, 90 degrees rotated counterclockwise, normal.
		/// </summary>
		Down_To_Top = 2,

		/// <summary>
		/// Orientation right to left: horizontal but upside down (180 degrees rotated).
		/// </summary>
		Right_To_Left = 4,

		/// <summary>
		/// Orientation top to down: vertical, but upside down (90 degrees rotated clockwise).
		/// </summary>
		Top_To_Down = 8,

		/// <summary>
		/// Autodetect barcode orientation. This enables recognition of barcodes in any possible orientation. Although
		/// the feature should work in case when barcodes are oriented both normal and upside down, some minor issues were
		/// previously seen when processing rotated barcodes (e.g. barcode can be shifted by 1 character in the wrong orientation).
		/// Although this can be fixed by configuration correctly, the recommendation is to use barcode orientation autodetection only when required with "|" operator.
		/// </summary>		
		Autodetect = Left_To_Right | Down_To_Top | Right_To_Left | Top_To_Down,

		/// <summary>
		/// The orientations searched by default (all of them).
		/// </summary>
		Default = Autodetect
	};
}
