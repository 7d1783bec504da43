using System;

namespace MelmeVel.DLIDLib.Validation
{
	/// <summary>
	/// None is zero, so HasFlag(None) is always true and cannot test whether any reason is set;
	/// compare with None instead.
	/// </summary>
	[Flags]
	public enum CounterfeitReasons
	{
		/// <summary>
		/// A counterfeit will not have this flag. This enum will always have a value of zero.
		/// </summary>
		None = 0,

		/// <summary>
		/// If a barcode's printable data starts with 'TRIAL' or if it contains some unicode characters normally 
		/// injected in by the encoding software that was used to create the files used to print the barcode.
		/// </summary>
		TrialEncoderSignature = 1 << 0,

		/// <summary>
		/// A specific anomaly has been found that indicates a card that may be considered a counterfeit.
		/// </summary>
		SpecificAnomaly = 1 << 1,
	}
}
