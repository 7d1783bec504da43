using System;
using System.Collections.Generic;
using System.Linq;
using MelmeVel.DLIDLib;
using MelmeVel.DLIDLib.Validation;
using Xunit;
using static MiteTia.Tests.Dlid.DlidTestSupport;

namespace MiteTia.Tests.Dlid
{
	/// <summary>
	/// 011: validating a licence, with validation licensed the way its licence feature grants it.
	/// </summary>
	public class ValidationTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so this runs before every test.
		/// </summary>
		public ValidationTests()
		{
			LicenseValidation();
		}

		private static ValidationResult Validate(Action<Dictionary<string, string>> change, string issuerNumber = "636014")
		{
			return Validator.Validate(ParseBarcode(Version8Licence(change, issuerNumber)));
		}

		private static string Date(DateTime date)
		{
			// Version 8 element dates are MMDDCCYY.
			return date.ToString("MMddyyyy");
		}

		[Fact]
		public void Licence_IsValid()
		{
			ValidationResult result = Validate(null);

			Assert.Equal(Validity.Valid, result.Validity);
			Assert.Empty(result.Suspicions);
		}

		public static IEnumerable<object[]> BarcodeSuspicions()
		{
			DateTime today = DateTime.Today;
			// Each row holds an issuer number, element changes, an expected description and the
			// overall validity. A change "-XXX" removes an element and "XXXvalue" sets one.
			// Changes are split on spaces, so a value cannot hold one.
			yield return new object[] { "636099", "", "The issuer is not known.", Validity.Invalid };
			yield return new object[] { "636014", "-DAQ", "The ID number is missing.", Validity.Invalid };
			yield return new object[] { "636014", "-DCS -DAC -DAD", "The name is missing.", Validity.Invalid };
			yield return new object[] { "636014", "-DAG -DAI -DAJ -DAK", "The address is missing.", Validity.Suspect };
			// The expiration moves too, so it still lies after the birth date.
			yield return new object[] { "636014", "DBB" + Date(today.AddYears(2)) + " DBA" + Date(today.AddYears(8)), "The birth date lies in the future.", Validity.Invalid };
			// The issue date moves to 1988 so it stays before the 1989 expiration.
			yield return new object[] { "636014", "DBA06201989 DBD01011988", "The birth date lies after the expiration date.", Validity.Invalid };
			yield return new object[] { "636014", "DBB" + Date(today.AddYears(-10)), "The holder is younger than 16.", Validity.Suspect };
			// Some suspicions leave the result Valid.
			yield return new object[] { "636014", "DBB01011900", "The holder is older than 100.", Validity.Valid };
			yield return new object[] { "636014", "DBA06201999 DBD01011998", "The ID expired before 2000.", Validity.Valid };
			yield return new object[] { "636014", "DBA" + Date(today.AddYears(40)), "The expiration date lies more than 35 years ahead.", Validity.Valid };
			yield return new object[] { "636014", "DACTRIALJOHN", "The ID matches a known counterfeit.", Validity.KnownCounterfeit };
			yield return new object[] { "636014", "-DCF", "The ID matches a known counterfeit.", Validity.KnownCounterfeit };
			yield return new object[] { "636014", "DBD" + Date(today.AddDays(10)), "The issue date lies in the future.", Validity.Invalid };
			// The expected text uses the current culture's short date, so the row does not depend
			// on one date format.
			yield return new object[] { "636014", "DBD01151995", "The issue date " + new DateTime(1995, 1, 15).ToShortDateString() + " lies before 1996.", Validity.Suspect };
			yield return new object[] { "636014", "DBA01012020 DBD01152020", "The issue date lies after the expiration date.", Validity.Invalid };
			yield return new object[] { "636014", "DCMZ", "The standard vehicle class Invalid is not valid.", Validity.Suspect };
			yield return new object[] { "636014", "DCNQ", "The standard endorsements Invalid are not valid.", Validity.Suspect };
			yield return new object[] { "636014", "DCOZ", "The standard restrictions Invalid are not valid.", Validity.Suspect };
			// A birth date of 20 June 1990 gives an under-18 date of 20 June 2008.
			yield return new object[] { "636014", "DDH01012000", "The under 18 date " + new DateTime(2000, 1, 1).ToShortDateString() + " does not match the birth date.", Validity.Suspect };
			// Ontario numbers code the surname, birth date and sex; this one does not match SMITH born 20 June 1990.
			yield return new object[] { "636012", "DAQS1234-56789-01234", "The ID number S1234-56789-01234 is not consistent with the name and birth date (expected S53000000900620)", Validity.Suspect };
		}

		[Theory]
		[MemberData(nameof(BarcodeSuspicions))]
		public void Barcode_Suspicion_IsReported(string issuerNumber, string changes, string suspicion, Validity validity)
		{
			ValidationResult result = Validate(elements =>
			{
				foreach (string change in changes.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
				{
					if (change[0] == '-')
						elements.Remove(change.Substring(1));
					else
						elements[change.Substring(0, 3)] = change.Substring(3);
				}
			}, issuerNumber);

			// One change can raise several suspicions, so only this one is looked for; Validity is
			// the overall result.
			Assert.Contains(suspicion, result.Suspicions.Select(s => s.Description));
			Assert.Equal(validity, result.Validity);
		}

		/// <summary>
		/// Height 400 is 4 ft 0 in = 48 in = 1.22 m, and 800 is 96 in = 2.44 m.
		/// </summary>
		[Theory]
		[InlineData("C ", "7", "510", "180", "The sex is not valid.")]
		[InlineData("C ", "1", "5XX", "180", "The height is not valid.")]
		[InlineData("C ", "1", "400", "180", "The height is too small: 1.22 m (4'0\")")]
		[InlineData("C ", "1", "800", "180", "The height is too large: 2.44 m (8'0\")")]
		[InlineData("C ", "1", "510", "ABC", "The weight is not valid.")]
		public void MagneticStripe_Suspicion_IsReported(string vehicleClass, string sex, string height, string weight, string suspicion)
		{
			string track2 = ";636014041234567=280619900620?";
			// There is no track 1 here. The class takes 2 characters and 14 blanks follow, then
			// sex, height in feet and inches, and weight.
			string track3 = "%10" + "93301      " + vehicleClass + new string(' ', 14) + sex + height + weight + "BROBLU" + new string(' ', 37) + "?";

			ValidationResult result = Validator.Validate(ParseMagStripe(track2 + track3));

			Assert.Contains(suspicion, result.Suspicions.Select(s => s.Description));
		}
	}
}
