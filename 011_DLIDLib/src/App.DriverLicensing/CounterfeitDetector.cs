using System;
using MelmeVel.DLIDLib.AAMVA;
using MelmeVel.DLIDLib.Validation;

namespace App.DriverLicensing
{
	internal sealed partial class CounterfeitDetector
	{
		/// <summary>
		/// The counterfeit rules for PDF417 barcodes: trial encoder output (an element starting with TRIAL, or the
		/// zero-width, byte-order or replacement characters such encoders leave), and the specific anomaly of a
		/// barcode of AAMVA version 2 or later without its mandatory document discriminator (DCF).
		/// </summary>
		private static CounterfeitReasons GetCounterfeitReasons(DLID_PDF dlid)
		{
			CounterfeitReasons reasons = CounterfeitReasons.None;
			// Skipped when RawData is null. A single such character is enough.
			if (dlid.RawData != null && dlid.RawData.IndexOfAny(new char[] { '\u200B', '\u200C', '\u200D', '\uFEFF', '\uFFFD' }) >= 0)
			{
				reasons |= CounterfeitReasons.TrialEncoderSignature;
			}
			foreach (string elementId in dlid.DataSubfile.ElementIds)
			{
				string value = dlid.DataSubfile.GetElement(elementId);
				// The flags are OR'd, so several TRIAL elements set the same single flag.
				if (value != null && value.StartsWith("TRIAL", StringComparison.OrdinalIgnoreCase))
				{
					reasons |= CounterfeitReasons.TrialEncoderSignature;
				}
			}
			// A DCF element that is absent or empty both count as missing.
			if (dlid.AAMVAVersion >= 2 && string.IsNullOrEmpty(dlid.FindElement("DCF")))
			{
				reasons |= CounterfeitReasons.SpecificAnomaly;
			}
			return reasons;
		}
	}
}
