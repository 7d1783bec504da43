/*
 * Runs a LocationComparer over two regions of the document and returns its result. It audits both
 * region names and the measured X and Y distances.
 */
using CaldaVel.Common;
using CaldaVel.MiteTia.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.DocumentAudit;

namespace CaldaVel.MiteTia.Platform.Engine
{
	[System.Reflection.Obfuscation(Exclude=true)]
	internal sealed class LocationCompareValidator : IValidator
	{
		public LocationCompareValidator(ISettingCollection settings)
		{
		}

		public bool Validate(Validation libraryValidation, IDocument document, Document libraryDocument, IAuditEntry audit)
		{
			LocationComparerInfo info = new LocationComparerInfo(libraryValidation.Processor.Settings);
			LocationComparer check = new LocationComparer();
			// When Execute fails, nothing is audited and the check fails.
			if (!check.Execute(info, document, libraryValidation.Document))
			{
				return false;
			}
			// The regions are looked up again here only to record their names in the audit entry.
			DocumentRegion r1 = document.GetRegion(info.Region1);
			DocumentRegion r2 = document.GetRegion(info.Region2);
			audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.RegionName1, r1.Name);
			audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.RegionName2, r2.Name);
			audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.X, check.DistanceX);
			audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.Y, check.DistanceY);
			return check.Result;
		}
	}
}
