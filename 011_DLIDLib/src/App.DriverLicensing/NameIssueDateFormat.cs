/*
 * Computes a Maryland, Michigan or Minnesota license number from a last-name code, two numeric
 * name codes and a birth-date code, and tests scanned numbers against it. FromDLID chooses the
 * issue date and returns null where no number can be derived. IsConsistentWith accepts an exact
 * match, or one whose final three-digit date code falls between the codes of the neighboring birth
 * dates.
 */
using System;
using App.DriverLicensing;
using MelmeVel.DLIDLib;
using MelmeVel.DLIDLib.AAMVA;
using MelmeVel.DLIDLib.UnitNormalization;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace App.DriverLicensing
{
	internal partial class NameIssueDateFormat : IssuerDataParser
	{
		public readonly Issuer Issuer;

		public readonly DateTime IssueDate;

		public readonly CodedValue NameCode;

		public readonly int NameCodeFirst;

		public readonly int NameCodeSecond;

		public readonly int DayOfYear;

		private DateTime dateOfBirth;

		internal NameIssueDateFormat(Name name, DateTime birthdate, Issuer issuer, DateTime issueDate)
		{
			Issuer = issuer;
			IssueDate = issueDate;
			dateOfBirth = birthdate;
			NameCode = new CodedValue(name.LastName, 4);
			ParserResources.GetNameCodes(name, ref NameCodeFirst, ref NameCodeSecond);
			// An unset birth date leaves DayOfYear at 0.
			if (DateTime.Compare(birthdate, DateTime.MinValue) > 0)
			{
				DayOfYear = CalculateBirthDateCode(birthdate);
			}
			// All three issuers share one layout: the NameCode text, then three, two and three
			// digits.
			switch (issuer)
			{
			case Issuer.Maryland:
			case Issuer.Michigan:
				base._Calc = string.Format(Defaults.Culture, "{0}{1:D3}{2:D2}{3:D3}", NameCode.ToString(), NameCodeFirst, NameCodeSecond, DayOfYear);
				break;
			case Issuer.Minnesota:
				// For Minnesota, issue dates at or after this fixed cutoff throw, and FromDLID
				// turns that into null.
				if (DateTime.Compare(issueDate, new DateTime(632384928000000000L)) >= 0)
				{
					throw new DlidMessageException("The license does not contain an embedded Minnesota DLN.");
				}
				base._Calc = string.Format(Defaults.Culture, "{0}{1:D3}{2:D2}{3:D3}", NameCode.ToString(), NameCodeFirst, NameCodeSecond, DayOfYear);
				break;
			default:
				throw new ArgumentException(StringTable.GetString(18019), StringTable.GetString(17673));
			}
		}

		public static NameIssueDateFormat FromDLID(DLID DLID)
		{
			// Stays at default(DateTime), which is before the Minnesota cutoff, unless a
			// PDF-format Minnesota license carries an issue date.
			DateTime issueDate = default(DateTime);
			if (DLID.Issuer == Issuer.Minnesota)
			{
				DLID_PDF pdfLicense = DLID as DLID_PDF;
				if (pdfLicense != null && pdfLicense.IssueDate.HasValue)
				{
					issueDate = pdfLicense.IssueDate.Value;
				}
			}
			else if (DLID.Issuer == Issuer.Michigan && DLID is DLID_Mag)
			{
				// Michigan magnetic-stripe licenses yield no result.
				return null;
			}
			try
			{
				return new NameIssueDateFormat(DLID.Name, DLID.Birthdate, DLID.Issuer, issueDate);
			}
			catch (DlidMessageException)
			{
				return null;
			}
		}

		public override bool IsConsistentWith(string IdNumber)
		{
			if (string.IsNullOrEmpty(IdNumber))
			{
				throw new ArgumentException("IdNumber is a required parameter.", StringTable.GetString(17767));
			}
			if (IdNumber.Length >= 13)
			{
				string normalized = IdNumber.Replace("-", "").Replace(" ", "").ToUpper(Defaults.Culture);
				if (Operators.CompareString(normalized, base._Calc, TextCompare: false) == 0)
				{
					return true;
				}
				// Compares everything except the last three characters. It then checks that those
				// three, parsed as a number, lie above the previous day's code and below the next
				// day's. January 1 and December 31 open the range to 0 or 999. Example: neighbor
				// codes 100 and 140 accept 101 through 139.
				if (base._Calc.StartsWith(Strings.Left(normalized, checked(normalized.Length - 3))))
				{
					int dayCode = int.Parse(normalized.Substring(checked(normalized.Length - 3)), Defaults.Culture);
					int lowest = 0;
					lowest = ((dateOfBirth.Month != 1 || dateOfBirth.Day != 1) ? checked(CalculateBirthDateCode(dateOfBirth.AddDays(-1.0)) + 1) : 0);
					int highest = 0;
					highest = ((dateOfBirth.Month != 12 || dateOfBirth.Day != 31) ? checked(CalculateBirthDateCode(dateOfBirth.AddDays(1.0)) - 1) : 999);
					if (dayCode >= lowest && dayCode <= highest)
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
