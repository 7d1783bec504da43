/*
 * Checks the positions of two configured regions against each other with LocationComparer and
 * records the outcome as a raw result of 1 or 0. When the comparer cannot run, the authentication
 * is skipped. Otherwise the regions are added as references, and their names and the X and Y
 * distances go to the audit.
 */
using CaldaVel.MiteTia.DocumentAudit;
using System.Reflection;

namespace CaldaVel.MiteTia.Platform.Engine
{
    using Common = global::CaldaVel.Common;
    [Obfuscation(Exclude = true)]
    internal sealed class LocationCompareAuthenticator: Authenticator
    {
        public LocationCompareAuthenticator(Common.ISettingCollection settings)
            : base(settings)
        {
        }

        public override void Authenticate(IDocument document, DocumentAuthentication docAuth, IAuditEntry audit)
        {
            LocationComparerInfo info = new LocationComparerInfo(docAuth.LibraryAuthentication.Processor.Settings);
            LocationComparer locationComparer = new LocationComparer();

            // Execute receives the settings, the captured document and the library document. A
            // false return means no comparison could be made, which is handled apart from a
            // comparison that fails.
            if (!locationComparer.Execute(info, document, docAuth.LibraryAuthentication.Document))
            {
                docAuth.Skipped = true;
                return;
            }

            docAuth.Reliability = Reliability;
            // A true comparer result maps to 1 and a false one to 0; no partial score is produced.
            docAuth.RawResult = locationComparer.Result ? 1 : 0;
            
            DocumentRegion r1 = document.GetRegion(info.Region1);
            DocumentRegion r2 = document.GetRegion(info.Region2);
            
            if (r1 != null)
            {
                docAuth.References.Add(r1);
            }

            if (r2 != null)
            {
                docAuth.References.Add(r2);
            }

            audit.SetPropertyValue(Audit.RegionName1, r1.Name);
            audit.SetPropertyValue(Audit.RegionName2, r2.Name);
            audit.SetPropertyValue(Audit.X, locationComparer.DistanceX);
            audit.SetPropertyValue(Audit.Y, locationComparer.DistanceY);
        }
    }
}
