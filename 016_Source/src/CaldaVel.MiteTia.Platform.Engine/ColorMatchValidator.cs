/*
 * Checks that the configured colors are present in the whole captured image or in one region. The
 * bitmap is chosen from the capture profile or region named in the settings. ColorCheck.Execute
 * fills a hue array from it, and ColorCheck.Analyze turns that array into per-color results using
 * a ResultMap prepared once in the constructor. The check passes only when no returned result is
 * zero, so an empty result list passes.
 */
using System.Drawing;
using System.Collections;
using CaldaVel.Common;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.DocumentAudit;


namespace CaldaVel.MiteTia.Platform.Engine
{
	[System.Reflection.Obfuscation(Exclude=true)]
	internal sealed class ColorMatchValidator : IValidator
	{
		private ResultMap m_ResultMap;

		public ColorMatchValidator(ISettingCollection settings)
		{
			// The four values set below are assigned after the map is built from the settings, so
			// these values replace whatever the settings gave for those properties.
			m_ResultMap = new ResultMap(settings);
			m_ResultMap.LowResultValueAtThreshold = 1;
			m_ResultMap.LowZeroCrossDelta = 0;
			m_ResultMap.HighResultValueAtThreshold = 1;
			m_ResultMap.HighZeroCrossDelta = 0;
		}

		public bool Validate(Validation libraryValidation, IDocument document, Document libraryDocument, IAuditEntry audit)
		{
			Log.Debug("ColorMatchValidator called");
			bool returnResult = false;
			ColorPresenceCheckInfo colorCheckInfo = new ColorPresenceCheckInfo(libraryValidation.Processor.Settings);
			Bitmap bitmap = null;
			if (colorCheckInfo.EntireImage == true)
			{
				CaptureProfile capProfile = colorCheckInfo.CaptureProfile;
				// A profile that exists but is not active fails the check, just as a missing one
				// does.
				if (capProfile == null || !capProfile.Active)
				{
					return false;
				}
				DocumentImage docImage = document.GetImage(document.CurrentSide, new DocumentLighting(capProfile.LightSpectrum, capProfile.LightAxis));
				if (docImage == null)
				{
					return false;
				}
				lock (docImage)
				{
					bitmap = docImage.Bitmap;
				}
			}
			else
			{
				DocumentRegion docRegion = document.GetRegion(colorCheckInfo.Region);
				if (docRegion == null)
				{
					return false;
				}
				bitmap = docRegion.Bitmap;
			}
			
			if (bitmap == null)
			{
				Log.Error("Color Validator: bitmap could not be extracted");
				return false;
			}
			int[] counts = new int[6];
			int[] hues = null;
			Bitmap hueMask = null;
			// Pixel count of the whole bitmap, for example 200 x 100 gives 20000; it is passed to
			// Analyze along with the hues.
			int totalPixels = bitmap.Width * bitmap.Height;

			ColorCheck.Execute(bitmap,ref hueMask,ref hues,colorCheckInfo);
			// Only the hue array is used afterwards, so the mask bitmap produced by Execute is
			// disposed at once.
			hueMask?.Dispose();
			hueMask = null;

			if (hues == null)
			{
				return false;
			}
			double colorResult = 0;
			ArrayList results = CaldaVel.MiteTia.Platform.Engine.ColorCheck.Analyze(colorCheckInfo, hues, totalPixels, m_ResultMap, out colorResult);
			bool validResult = true;
			// Each list entry is unboxed as float. A single 0 makes the whole check fail, and
			// later entries cannot undo it.
			foreach (float val in results)
			{
				if (val == 0)
				{
					validResult = false;
				}
			}
			returnResult = validResult;

			return returnResult;
		}
	}
}
