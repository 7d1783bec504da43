/*
 * Validates a document by color difference, using settings read from the validation's processor.
 * It takes either the whole captured image, lit as the capture profile specifies, or the bitmap of
 * one named region. That bitmap goes to CIE76ClrDifAuthenticator.CalcCombinedScore, and the score
 * is written to the audit entry. A missing capture profile, image or region ends the check with
 * false before any scoring.
 */
using System.Drawing;
using System.Drawing.Imaging;

using CaldaVel.Common;
using CaldaVel.MiteTia.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.DocumentLibrary;

namespace CaldaVel.MiteTia.Platform.Engine
{
	[System.Reflection.Obfuscation(Exclude=true)]
	internal sealed class CIE76ClrDifValidator : IValidator
	{
		public CIE76ClrDifValidator(ISettingCollection settings)
		{
		}

		public bool Validate(Validation libraryValidation, IDocument document, Document libraryDocument, IAuditEntry audit)
		{
			Log.Debug("CIE76 Color Difference Validator called");
			bool result = false;

			CIE76ClrDifAuthenticatorInfo cie76Info = new CIE76ClrDifAuthenticatorInfo((ISettingCollection)libraryValidation.Processor.Settings);
			Bitmap bitmap = null;
			if (cie76Info.EntireImage == true)
			{
				CaptureProfile capProfile = cie76Info.CaptureProfile;
				if (capProfile == null)
				{
					return false;
				}
				DocumentImage docImage = document.GetImage(document.CurrentSide, new DocumentLighting(capProfile.LightSpectrum, capProfile.LightAxis));
				if (docImage == null)
				{
					return false;
				}
				// The lock is held only while the Bitmap reference is read; scoring runs outside
				// it.
				lock (docImage)
				{
					bitmap = docImage.Bitmap;
				}

			}
			else
			{
				DocumentRegion docRegion = document.GetRegion(cie76Info.Region);
				if (docRegion == null)
				{
					return false;
				}
				bitmap = docRegion.Bitmap;
			}

			float score = CIE76ClrDifAuthenticator.CalcCombinedScore(cie76Info, bitmap, audit, out float _);
			audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.AuthenticatorResult, score);
			// The comparison is exact float equality, so a score of 0.999 fails and only 1.0
			// passes.
			if (score == 1.0f)
			{
				result = true; 
			}
			Log.Internal("CIE76 Color Difference Validator: result = {0:F}", result);

			return result;
		}
	}
}
