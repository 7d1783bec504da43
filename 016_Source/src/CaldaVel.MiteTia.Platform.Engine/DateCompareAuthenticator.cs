/*
 * Scores a document by comparing one of its date fields with a configured date, with the
 * comparison done by DateComparer using DateComparerInfo built from the processor settings. When
 * Execute returns false, the authentication is only marked Skipped. Otherwise RawResult is 1 or 0
 * from the comparison, the field is referenced, and the field name, the configured date and the
 * outcome are written to the audit.
 */
using CaldaVel.Common;

using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.DocumentAudit;

namespace CaldaVel.MiteTia.Platform.Engine
{
  [System.Reflection.Obfuscation(Exclude = true)]
  internal sealed class DateCompareAuthenticator : Authenticator
  {
    public DateCompareAuthenticator(ISettingCollection settings) : base(settings)
    {
    }

    public override void Authenticate(IDocument document, DocumentAuthentication docAuth, IAuditEntry audit)
    {
      DateComparerInfo info = new DateComparerInfo(docAuth.LibraryAuthentication.Processor.Settings);

      DateComparer dateCompare = new DateComparer();

      if (!dateCompare.Execute(info, document, docAuth.LibraryAuthentication.Document))
      {
        docAuth.Skipped = true;
        return;
      }

      // Reliability is set only after Execute succeeds, so a skipped authentication does not get
      // it from here.
      docAuth.Reliability = Reliability;

      docAuth.RawResult = dateCompare.Result ? 1.0f : 0.0f;
      DocumentField field = document.GetField(info.Field);
      if (field != null)
      {
        docAuth.References.Add(field);
      }

      audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.Field, info.Field.Name);

      //need to force the date in ISO format.
      audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.DateValue, info.DateValue.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
      audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.Result, dateCompare.Result);
    }
  }
}
