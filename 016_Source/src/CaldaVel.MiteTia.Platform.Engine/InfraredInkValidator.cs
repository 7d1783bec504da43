/*
 * Measures ink that shows only under infrared in the settings' second region, using
 * B900InkCheck.InfraredOnlyInkCheck. The returned percentage is written to the audit entry. The
 * check passes when that percentage lies within the configured low and high thresholds.
 */
using System.Drawing;

using CaldaVel.Common;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.DocumentAudit;

namespace CaldaVel.MiteTia.Platform.Engine
{
	[System.Reflection.Obfuscation(Exclude=true)]
	internal sealed class InfraredInkValidator : IValidator
	{
		private ResultMap m_ResultMap;

		public InfraredInkValidator(ISettingCollection settings)
		{
			if (settings != null)
			{
				// m_ResultMap stays null when the constructor receives no settings.
				m_ResultMap = new ResultMap(settings.Get<ISettingCollection>("resultMap"));
			}
		}

		public bool Validate(Validation libraryValidation, IDocument document, Document libraryDocument, IAuditEntry audit)
		{
			bool result = false;
			Log.Debug("InfraredInkValidator called");
			B900InkCheckInfo info = new B900InkCheckInfo(libraryValidation.Processor.Settings);
			DocumentRegion docRegion = document.GetRegion(info.Region2);
			if (docRegion == null)
			{
				return false;
			}

			double coveragePercent = 0;

			int resultPercent = B900InkCheck.InfraredOnlyInkCheck(docRegion.Bitmap, info, out coveragePercent); 
			audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.Percent, resultPercent);
			// Both bounds are inclusive: with thresholds 20 and 80, results of 20 and 80 pass and
			// 81 fails.
			if (resultPercent >= info.ThresholdPercent && resultPercent <= info.HighThresholdPercent)
			{
				result = true;
			}
			Log.Debug("InfraredInkValidator: black={0}, thresh=({1},{2})result={3}", info.Level, info.ThresholdPercent,info.HighThresholdPercent, result);
			
			return result;
		}
	}
}
