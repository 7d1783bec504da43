/*
 * Scores a document by testing one of its dates for plausibility, with the kind of test taken from
 * the "dateCheckType" setting through DateCheckInfo. Authenticate writes the check type to the
 * audit, copies Reliability, runs the selected check, and then turns RawResult into a plain
 * z-score and a normalized z-score with the chi-squared scorer. Each check finds its fields by
 * name on the current side through FindField. Each check then sets RawResult to 1 for a pass or 0
 * for a fail, or marks the authentication Skipped when a date it needs is missing or is not a
 * DateTime.
 */
using System;
using System.Linq;

using CaldaVel.Common;

using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.DocumentAudit;

namespace CaldaVel.MiteTia.Platform.Engine
{
  [System.Reflection.Obfuscation(Exclude = true)]
  internal sealed class DateCheck : Authenticator
  {
    public DateCheck(ISettingCollection settings) : base(settings)
    {
    }

    public override void Authenticate(IDocument document, DocumentAuthentication docAuth, IAuditEntry audit)
    {
      // The settings come from the processor of the library authentication. When they are null,
      // DateCheckInfo keeps the default value of the check-type enum.
      DateCheckInfo info = new DateCheckInfo(docAuth.LibraryAuthentication.Processor.Settings);

      audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.CheckType, info.CheckType);

      docAuth.Reliability = Reliability;

      // An unrecognised check type only logs a warning. RawResult is left as it was and is still
      // scored below.
      switch (info.CheckType)
      {
        case DateCheckType.BirthDateCheck:
          BirthDateCheck(document, docAuth);
          break;
        case DateCheckType.ExpirationDateCheck:
          ExpirationDateCheck(document, docAuth);
          break;
        case DateCheckType.ExpiredDocumentCheck:
          ExpiredDocumentCheck(document, docAuth);
          break;
        case DateCheckType.IssueDateCheck:
          IssueDateCheck(document, docAuth);
          break;
        default:
          Log.Warning("Date check authenticator: unknown check type");
          break;
      }

      // Scoring runs even when a check marked the authentication Skipped. The two calls differ
      // only in the last flag, and true produces the value stored as NormalizedZScore.
      docAuth.ZScore = info.Scorer.CalculateZScore(
        docAuth.RawResult, 0, document.DeviceInfo, false);

      docAuth.NormalizedZScore = info.Scorer.CalculateZScore(
        docAuth.RawResult, 0, document.DeviceInfo, true);
    }

    /// <summary>
    /// Looks only at fields that are enabled and active, that are not inhibited, and that have no
    /// override. It compares names ignoring case and stops at the first match. It returns null when
    /// no field qualifies.
    /// </summary>
    private DocumentField FindField(IDocument document, string name)
    {
      var libDoc = document.GetLibraryDocument(document.CurrentSide);
      DocumentField result = null;
      foreach (Field field in libDoc.Fields.Where(it => it.Enabled && it.Active))
      {
        if (!libDoc.GetIsInhibited(field) && (libDoc.GetFieldOverride(field) == null))
        {
          if (string.Compare(field.Name, name, true) == 0)
          {
            result = document.GetField(field);
            break;
          }
        }
      }

      return result;
    }

    private void BirthDateCheck(IDocument document, DocumentAuthentication docAuth)
    {
      DocumentField birthDateField = FindField(document, "Birth Date");
      if (birthDateField != null)
      {
        // The field is referenced before its value is checked, so a field with an empty value is
        // still listed even though the check is skipped.
        docAuth.References.Add(birthDateField);
      }

      if (birthDateField == null || birthDateField.Value == null)
      {
        docAuth.Skipped = true;
        Log.Debug("Date Check Authenticator: Birth date is missing or cannot be read. Authentication skipped.");
        return;
      }

      try
      {
        DateTime birthDate = DateTime.MinValue;

        // A value that is present but is not a DateTime skips the check instead of failing it.
        if (birthDateField.Value is DateTime)
        {
          birthDate = (DateTime)birthDateField.Value;
        }
        else
        {
          docAuth.Skipped = true;
          return;
        }

        // Accepted birth dates run from 1875-01-01 to today, both ends included. For example,
        // 1874-12-31 scores 0, today scores 1 and tomorrow scores 0.
        DateTime earliestBday = new DateTime(1875, 1, 1);

        if (birthDate < earliestBday)
        {
          docAuth.RawResult = 0.0f;
        }
        else if (birthDate > DateTime.Today)
        {
          docAuth.RawResult = 0.0f;
        }
        else
        {
          docAuth.RawResult = 1.0f;
        }
      }
      catch
      {
        docAuth.Skipped = true;
      }
    }

    private void ExpiredDocumentCheck(IDocument document, DocumentAuthentication docAuth)
    {
      DocumentField expiringDateField = FindField(document, "Expiration Date");
      if (expiringDateField != null)
      {
        docAuth.References.Add(expiringDateField);
      }

      if (expiringDateField != null && expiringDateField.Value != null)
      {
        // The exact, case-sensitive text "NEVER" is tested before the DateTime type check, so a
        // document that never expires passes rather than being skipped.
        if (expiringDateField.Value.ToString() == "NEVER")
        {
          Log.Debug("Date Check Authenticator: Document never expires. Authentication passed.");
          docAuth.RawResult = 1.0f;
          return;
        }

        try
        {
          DateTime expirationDate = DateTime.MinValue;

          if (expiringDateField.Value is DateTime)
          {
            expirationDate = (DateTime)expiringDateField.Value;
          }
          else
          {
            docAuth.Skipped = true;
            return;
          }

          // A document counts as expired only when its expiration date is strictly before today,
          // so one that expires today is not expired. Both branches score 1, and the expiry is
          // reported only through Result.
          if (expirationDate < DateTime.Today)
          {
            docAuth.Result = CaldaVel.MiteTia.SDK.TransactionDocument.AuthenticationResult.ExpiredDocument;
            docAuth.RawResult = 1.0f;
          }
          else
          {
            docAuth.RawResult = 1.0f;
          }

        }
        catch
        {
          docAuth.Skipped = true;
        }
      }
      else
      {
        docAuth.Skipped = true;
        Log.Debug("Date Check Authenticator: Expiration date is missing or cannot be read. Authentication skipped.");
      }
    }

    private void ExpirationDateCheck(IDocument document, DocumentAuthentication docAuth)
    {
      DocumentField expiringDateField = FindField(document, "Expiration Date");
      // The birth date is looked up so it can be compared with the expiration date, but only the
      // expiration field is added to References.
      DocumentField birthDateField = FindField(document, "Birth Date");
      if (expiringDateField != null)
      {
        docAuth.References.Add(expiringDateField);
      }

      // Both fields must hold a value, even though a birth date that is not a DateTime is ignored
      // further down.
      if (expiringDateField == null || expiringDateField.Value == null || birthDateField == null || birthDateField.Value == null)
      {
        docAuth.Skipped = true;
        Log.Debug("Date Check Authenticator: Expiration date or birth date is missing or cannot be read. Authentication skipped.");
        return;
      }

      if (expiringDateField.Value.ToString() == "NEVER")
      {
        docAuth.RawResult = 1.0f;
        Log.Debug("Date Check Authenticator: Document never expires. Authentication passed.");
        return;
      }

      try
      {
        DateTime expirationDate = DateTime.MinValue;
        DateTime birthDate = DateTime.MinValue;

        // A birth value that is not a DateTime leaves birthDate at MinValue. The test below then
        // treats it as absent and the check passes.
        if (birthDateField.Value is DateTime)
        {
          birthDate = (DateTime)birthDateField.Value;
        }

        if (expiringDateField.Value is DateTime)
        {
          expirationDate = (DateTime)expiringDateField.Value;
        }
        else
        {
          docAuth.Skipped = true;
          return;
        }

        if (birthDate != DateTime.MinValue)
        {
          // For example, a birth date of 1990-05-01 with an expiration date of 1989-12-31 scores
          // 0. Equal dates score 1.
          if (expirationDate < birthDate)
          {
            docAuth.RawResult = 0.0f;
          }
          else
          {
            docAuth.RawResult = 1.0f;
          }
        }
        else
        {
          docAuth.RawResult = 1.0f;
        }
      }
      catch
      {
        docAuth.Skipped = true;
      }
    }

    /// <summary>
    /// Only the issue date is required. The birth and expiration dates are used only when they hold
    /// DateTime values, so an expiration of "NEVER" is ignored here.
    /// </summary>
    private void IssueDateCheck(IDocument document, DocumentAuthentication docAuth)
    {
      float result = 0.0f;
      bool validIssueDate = false;
      bool validBirthdate = false;
      bool validExpirationDate = false;

      DocumentField issueDateField = FindField(document, "Issue Date");
      DocumentField expiringDateField = FindField(document, "Expiration Date");
      DocumentField birthDateField = FindField(document, "Birth Date");

      DateTime issueDate = DateTime.MinValue;
      DateTime birthDate = DateTime.MinValue;
      DateTime expirationDate = DateTime.MinValue;

      if (issueDateField != null)
      {
        docAuth.References.Add(issueDateField);
      }

      if (issueDateField == null || issueDateField.Value == null)
      {
        docAuth.Skipped = true;
        Log.Debug("Date Check Authenticator: Issue date is missing or cannot be read. Authentication skipped.");
        return;
      }

      if (issueDateField != null && issueDateField.Value is DateTime)
      {
        issueDate = (DateTime)issueDateField.Value;
        validIssueDate = true;
      }

      if (!validIssueDate)
      {
        docAuth.Skipped = true;
        return;
      }

      if (birthDateField != null && birthDateField.Value is DateTime)
      {
        birthDate = (DateTime)birthDateField.Value;
        validBirthdate = true;
      }

      if (expiringDateField != null && expiringDateField.Value is DateTime)
      {
        expirationDate = (DateTime)expiringDateField.Value;
        validExpirationDate = true;
      }

      // The tests run in order: issue date in the future, then after expiration, then before
      // birth. The first one that fails decides the result. An issue date equal to the expiration
      // date or to the birth date passes.
      if (issueDate > DateTime.Today)
      {
        result = 0.0f;
        Log.Internal("Issue date is after today");
      }
      else if (validExpirationDate && (issueDate > expirationDate))
      {
        result = 0.0f;
        Log.Internal("Issue date is after expiration date");
      }
      else if (validBirthdate && (issueDate < birthDate))
      {
        result = 0.0f;
        Log.Internal("Issue date is before birth date");
      }
      else
      {
        result = 1.0f;
        Log.Internal("Issue date is valid");
      }

      docAuth.RawResult = result;
    }

  }

  /// <summary>
  /// Is built anew on each Authenticate call and reads its values from the settings. With null
  /// settings, Scorer stays null and CheckType stays at the enum default.
  /// </summary>
  internal sealed class DateCheckInfo
  {
    private DateCheckType m_CheckType;
    private ChiSquaredScoringModelCalculator m_Scorer;

    public DateCheckInfo(ISettingCollection settings)
    {
      if (settings != null)
      {
        // The current field value, which is the enum default, is passed as the fallback for when
        // the setting gives no value.
        m_CheckType = settings.Get("dateCheckType", m_CheckType);
        m_Scorer = new ChiSquaredScoringModelCalculator(settings);
      }
    }

    public DateCheckType CheckType
    {
      get { return m_CheckType; }
    }

    public ChiSquaredScoringModelCalculator Scorer
    {
      get { return m_Scorer; }
    }
  }

}
