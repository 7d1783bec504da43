/*
 * Scores how well a document's date-valued fields of one configured kind agree, and records the
 * outcome on the authentication result. Authenticate reads settings through
 * DocumentFieldDateCrosscheckInfo and collects DateTime fields via
 * DocumentFieldCrosscheck.FindFields. It passes them to findScore, which takes the first field in
 * PrefixComparer order as the reference and returns one minus the largest risk of any field whose
 * month lies over a calendar month away. A null score marks the check skipped; otherwise the
 * fields become references and the score is turned into z-scores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
  [System.Reflection.Obfuscation(Exclude = true)]
  internal sealed class DocumentFieldDateCrosscheck : Authenticator
  {
    public DocumentFieldDateCrosscheck(ISettingCollection settings)
      : base(settings)
    {
    }

    public override void Authenticate(IDocument document, DocumentAuthentication docAuth, IAuditEntry audit)
    {
      var info = new DocumentFieldDateCrosscheckInfo(docAuth.LibraryAuthentication.Processor.Settings);
      audit.SetPropertyValue(Audit.Field, info.Field);

      Log.Debug("DocumentFieldDateCrosscheck: Comparing '{0}' fields", info.Field);

      docAuth.Reliability = Reliability;

      // Only fields holding an actual DateTime survive, so the casts in findScore cannot fail on
      // other value types.
      var fields = from field in DocumentFieldCrosscheck.FindFields(document, info.Field, info.Excludes)
                   where field.Value != null && field.Value.GetType() == typeof(DateTime)
                   select field;

      float? result = findScore(fields);
      // Null means fewer than two usable fields, so no date comparison was possible.
      if (result == null)
      {
        docAuth.Skipped = true;
        Log.Debug("DocumentFieldDateCrosscheck: Not enough {0} fields found to compare. Authentication skipped.", info.Field);
        return;
      }
      
      foreach (var field in fields)
        docAuth.References.Add(field);

      audit.SetPropertyValue(Audit.Score, result.Value);
      docAuth.RawResult = result.Value;
      docAuth.ZScore = info.Scorer.CalculateZScore(result.Value, 0, document.DeviceInfo, false);
      docAuth.NormalizedZScore = info.Scorer.CalculateZScore(result.Value, 0, document.DeviceInfo, true);

      Log.Debug("DocumentFieldDateCrosscheck: Compared '{0}' fields, score = {1:f3}", info.Field, result.Value);
    }

    public static float? findScore(IEnumerable<DocumentField> fields)
    {
      // A single field has nothing to compare against.
      if (fields.Count() < 2)
        return null;

      var reliable = fields.OrderBy(f => f.LibraryField.Name, new PrefixComparer()).FirstOrDefault();
      if (reliable == null)
        return null;

      var reliableValue = (DateTime)(reliable.Value ?? DateTime.MinValue);
      float weight = DocumentFieldCrosscheck.GetFieldRisk(reliable);

      if (Log.IsInternalEnabled)
        Log.Internal("DocumentFieldDateCrosscheck: reliable = '{0}', value = '{1:d}'", reliable.LibraryField.Name, reliableValue);
      else
        Log.Debug("DocumentFieldDateCrosscheck: reliable = '{0}', value = '{1:d}'", reliable.LibraryField.Name, DateTime.MinValue);

      var result = 0.0f;

      var others = fields.Where(f => f.Id != reliable.Id);
      foreach (var other in others)
      {
        var risk = 0.0f;
        var otherValue = (DateTime)(other.Value ?? DateTime.MinValue);
        // Both dates are moved to the first of their month, so day differences are ignored.
        // Adjacent months are at most 31 days apart, while two months apart is at least 59 days,
        // so only a gap of two or more months counts. For example, January and February pass, but
        // January and March add risk.
        if (Math.Abs(new DateTime(otherValue.Year, otherValue.Month, 1).Subtract(new DateTime(reliableValue.Year, reliableValue.Month, 1)).TotalDays) > 32)
        {
          var otherWeight = DocumentFieldCrosscheck.GetFieldRisk(other);

          // if the reliable field is a birthdate field and the compared field is an OCR field, factor in the age
          // this reduces false positives when the OCR data is generally more accurate than the barcode data
          if (reliable.LibraryField.Name.EndsWith("Birth Date") && DocumentFieldCrosscheck.IsOcr(other))
          {
            var age = CalculateAge(reliableValue);
            // For example, an age of 30 or 75 halves the other field's weight, while 20 or 60
            // leaves it unchanged.
            if (25 < age && age < 55 || 70 < age)
              otherWeight *= 0.5f;
          }

          risk = weight * otherWeight;
          // The worst mismatching pair sets the result, so the returned score is 1 minus the
          // maximum risk.
          result = Math.Max(result, risk);
        }

        if (Log.IsInternalEnabled)
          Log.Internal("DocumentFieldDateCrosscheck: field = '{0}', value = '{1:d}', month = {2}, year = {3}, risk = {4:f3}", other.LibraryField.Name, otherValue, reliableValue.Month == otherValue.Month, reliableValue.Year == otherValue.Year, risk);
        else
          Log.Debug("DocumentFieldDateCrosscheck: field = '{0}', value = '{1:d}', month = {2}, year = {3}, risk = {4:f3}", other.LibraryField.Name, DateTime.MinValue, reliableValue.Month == otherValue.Month, reliableValue.Year == otherValue.Year, risk);
      }

      return 1.0f - result;
    }

    private static int CalculateAge(DateTime datetime)
    {
      var now = DateTime.Now;
      var age = now.Year - datetime.Year;
      // Subtracts one when this year's birthday has not yet come. For example, a June birthday
      // checked in March gives the year difference minus one.
      if ((now.Month < datetime.Month) || (now.Month == datetime.Month && now.Day < datetime.Day))
        age -= 1;
      // Future dates would give a negative age, so it is clamped to zero.
      return (age < 0) ? 0 : age;
    }
  } // DocumentFieldDateCrosscheck
} // CaldaVel.MiteTia.Platform.Engine
