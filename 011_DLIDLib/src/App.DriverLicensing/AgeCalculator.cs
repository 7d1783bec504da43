using System;
using MelmeVel.DLIDLib;
using MelmeVel.DLIDLib.UnitNormalization;
using Microsoft.VisualBasic.CompilerServices;

namespace App.DriverLicensing
{
	/// <summary>
	/// Computes ages and turns the coded values of AAMVA, magnetic-stripe and MRZ data (ANSI D-20 colour codes,
	/// sex codes, standard classes, endorsements and restrictions) into the library's normalised enums.
	/// </summary>
	[StandardModule]
	internal static class AgeCalculator
	{
		#region Ages

		/// <summary>The age in whole years on <paramref name="asOf"/> of someone born on <paramref name="birthdate"/>.</summary>
		internal static int CalculateAge(DateTime birthdate, DateTime asOf)
		{
			// An unset (MinValue) or future birthdate gives 0 rather than a negative age.
			if (birthdate == DateTime.MinValue || birthdate > asOf)
			{
				return 0;
			}
			int age = asOf.Year - birthdate.Year;
			// Subtract one while this year's birthday is still ahead. A year difference of 24 with
			// asOf one day before the birthday month and day gives 23. A 29 February birthday
			// counts only from 1 March in non-leap years.
			if (asOf.Month < birthdate.Month || (asOf.Month == birthdate.Month && asOf.Day < birthdate.Day))
			{
				age--;
			}
			return age;
		}

		/// <summary>The age today.</summary>
		internal static int GetAge(DateTime birthdate)
		{
			// Uses the local date with the time of day dropped, so the age changes at local
			// midnight.
			return CalculateAge(birthdate, DateTime.Now.Date);
		}

		#endregion

		#region Sex, eyes, hair

		/// <summary>AAMVA sex code (1 male, 2 female, 9 not specified) or letter (M, F, X).</summary>
		internal static Gender ToGender(string input)
		{
			if (string.IsNullOrEmpty(input))
			{
				return Gender.Unspecified;
			}
			switch (input.Trim().ToUpper(Defaults.Culture))
			{
				case "1":
				case "M":
				case "MALE":
					return Gender.Male;
				case "2":
				case "F":
				case "FEMALE":
					return Gender.Female;
				case "9":
				case "X":
				case "U":
				case "<":
					return Gender.Unknown;
				// Reached when the input is whitespace only: it passes IsNullOrEmpty but trims to
				// "".
				case "":
					return Gender.Unspecified;
				default:
					return Gender.Invalid;
			}
		}

		/// <summary>Sex from track 3 of a magnetic stripe.</summary>
		internal static Gender GetGender(string input)
		{
			return ToGender(input);
		}

		/// <summary>Sex of an employment authorisation document.</summary>
		internal static Gender NormalizeGender(string input)
		{
			return ToGender(input);
		}

		/// <summary>ANSI D-20 eye colour code (BLK, BLU, BRO, GRY, GRN, HAZ, MAR, PNK, DIC, UNK) or the colour's name.</summary>
		internal static EyeColor ToEyeColor(string input)
		{
			if (input == null || input.Trim().Length == 0)
			{
				return EyeColor.Empty;
			}
			string code = input.Trim().ToUpper(Defaults.Culture);
			// Only the first three letters are compared, so full names such as "BLUE" or "BROWN"
			// match by prefix. Two-letter codes like "BL" are matched whole.
			switch (code.Length > 3 ? code.Substring(0, 3) : code)
			{
				case "BLK": case "BLA": return EyeColor.Black;
				case "BLU": case "BL": return EyeColor.Blue;
				case "BRO": case "BRN": case "BR": return EyeColor.Brown;
				// "GRE" is ambiguous. GREY goes to Gray through this guard and any other GRE
				// prefix, such as GREEN, falls to Green below. The guarded case must stay before
				// the plain "GRE" case.
				case "GRY": case "GRA": case "GRE" when code.StartsWith("GREY", StringComparison.Ordinal): return EyeColor.Gray;
				case "GRN": case "GRE": return EyeColor.Green;
				case "HAZ": case "HZL": return EyeColor.Hazel;
				case "MAR": return EyeColor.Maroon;
				case "PNK": case "PIN": return EyeColor.Pink;
				case "DIC": return EyeColor.Dichromatic;
				case "UNK": return EyeColor.Unknown;
				default: return EyeColor.Invalid;
			}
		}

		/// <summary>Eye colour from track 3 of a magnetic stripe.</summary>
		internal static EyeColor GetEyeColor(string input)
		{
			return ToEyeColor(input);
		}

		/// <summary>ANSI D-20 hair colour code (BAL, BLK, BLN, BRO, GRY, RED, SDY, WHI, UNK) or the colour's name.</summary>
		internal static HairColor ToHairColor(string input)
		{
			if (input == null || input.Trim().Length == 0)
			{
				return HairColor.Unspecified;
			}
			string code = input.Trim().ToUpper(Defaults.Culture);
			switch (code.Length > 3 ? code.Substring(0, 3) : code)
			{
				case "BAL": return HairColor.Bald;
				case "BLK": case "BLA": return HairColor.Black;
				case "BLN": case "BLO": return HairColor.Blond;
				case "BRO": case "BRN": return HairColor.Brown;
				// Unlike eye colour, any GRE prefix here, GREEN included, maps to Grey.
				case "GRY": case "GRA": case "GRE": return HairColor.Grey;
				case "RED": case "AUB": return HairColor.Red_Auburn;
				case "SDY": case "SAN": return HairColor.Sandy;
				case "WHI": return HairColor.White;
				case "UNK": return HairColor.Unknown;
				default: return HairColor.Invalid;
			}
		}

		/// <summary>Hair colour from track 3 of a magnetic stripe.</summary>
		internal static HairColor GetHairColor(string input)
		{
			return ToHairColor(input);
		}

		#endregion

		#region Yes/no and coded AAMVA elements

		/// <summary>
		/// A yes/no element: the <paramref name="yesValues"/> (or 1, Y, YES, T) mean yes; 0, N, NO, F mean no.
		/// </summary>
		internal static OptionalYesNo ToOptionalYesNo(string input, string[] yesValues)
		{
			if (input == null || input.Trim().Length == 0)
			{
				return OptionalYesNo.Empty;
			}
			string value = input.Trim().ToUpper(Defaults.Culture);
			// Caller values are checked first, against the trimmed upper-case input, so they must
			// be upper case to match. A caller value such as "N" wins over the built-in no.
			// Array.IndexOf throws ArgumentNullException if yesValues is null.
			if (Array.IndexOf(yesValues, value) >= 0)
			{
				return OptionalYesNo.Yes;
			}
			switch (value)
			{
				case "1": case "Y": case "YES": case "T":
					return OptionalYesNo.Yes;
				case "0": case "N": case "NO": case "F":
					return OptionalYesNo.No;
				default:
					return OptionalYesNo.Invalid;
			}
		}

		/// <summary>DDA compliance type: F fully compliant, M materially compliant, N non-compliant.</summary>
		internal static ComplianceType ToComplianceType(string input)
		{
			switch (Defaults.Normalize(input))
			{
				case null: case "": return ComplianceType.Unspecified;
				case "F": return ComplianceType.FullyCompliant;
				case "M": return ComplianceType.MateriallyCompliant;
				case "N": return ComplianceType.NonCompliant;
				default: return ComplianceType.Invalid;
			}
		}

		/// <summary>DDE/DDF/DDG name truncation: T truncated, N not truncated, U unknown.</summary>
		internal static NameTruncation ToNameTruncation(string input)
		{
			switch (Defaults.Normalize(input))
			{
				case null: case "": return NameTruncation.None;
				case "T": return NameTruncation.Truncated;
				case "N": return NameTruncation.NotTruncated;
				case "U": return NameTruncation.Unknown;
				default: return NameTruncation.Invalid;
			}
		}

		/// <summary>DCM standard vehicle classification (A, B, C, M and their combinations).</summary>
		internal static VehicleClasses ToVehicleClasses(string input)
		{
			VehicleClasses classes = VehicleClasses.None;
			// Every character is one code. An unknown character adds the Invalid flag alongside
			// the recognised ones, so "AZ" gives A | Invalid.
			foreach (char code in Codes(input))
			{
				switch (code)
				{
					case 'A': classes |= VehicleClasses.A; break;
					case 'B': classes |= VehicleClasses.B; break;
					case 'C': classes |= VehicleClasses.C; break;
					case 'M': classes |= VehicleClasses.Motorcycle; break;
					default: classes |= VehicleClasses.Invalid; break;
				}
			}
			return classes;
		}

		/// <summary>DCN standard endorsement codes (H, M, N, P, S, T, X).</summary>
		internal static Endorsements ToEndorsements(string input)
		{
			Endorsements endorsements = Endorsements.None;
			foreach (char code in Codes(input))
			{
				switch (code)
				{
					case 'H': endorsements |= Endorsements.HazardousMaterial; break;
					case 'M': endorsements |= Endorsements.Motorcycles; break;
					case 'N': endorsements |= Endorsements.Tank; break;
					// P and S both yield Passenger, so "PS" equals "P".
					case 'P': case 'S': endorsements |= Endorsements.Passenger; break;
					case 'T': endorsements |= Endorsements.Doubles_Tripples; break;
					// X sets both tank and hazardous flags, so "X" and "HN" give the same value.
					case 'X': endorsements |= Endorsements.Tank | Endorsements.HazardousMaterial; break;
					default: endorsements |= Endorsements.Invalid; break;
				}
			}
			return endorsements;
		}

		/// <summary>DCO standard restriction codes (B to O, W).</summary>
		internal static Restrictions ToRestrictions(string input)
		{
			Restrictions restrictions = Restrictions.None;
			foreach (char code in Codes(input))
			{
				switch (code)
				{
					case 'B': restrictions |= Restrictions.CorrectiveLenses; break;
					case 'C': restrictions |= Restrictions.AdaptiveMechanicalDevices; break;
					case 'D': restrictions |= Restrictions.ProstheticAid; break;
					case 'E': restrictions |= Restrictions.AutomaticTransmission; break;
					case 'F': restrictions |= Restrictions.OutsideMirror; break;
					case 'G': restrictions |= Restrictions.Limited_DaylightOnly; break;
					case 'H': restrictions |= Restrictions.Limited_EmploymentOnly; break;
					case 'I': restrictions |= Restrictions.Limited_Other; break;
					case 'J': restrictions |= Restrictions.Other; break;
					case 'K': restrictions |= Restrictions.CDL_IntrastateOnly; break;
					case 'L': restrictions |= Restrictions.VehiclesWithoutAirbrakes; break;
					case 'M': restrictions |= Restrictions.Except_ClassABus; break;
					case 'N': restrictions |= Restrictions.Except_ClassAOrBBus; break;
					case 'O': restrictions |= Restrictions.Except_TractorTrailer; break;
					case 'W': restrictions |= Restrictions.FarmWaiver; break;
					default: restrictions |= Restrictions.Invalid; break;
				}
			}
			return restrictions;
		}

		/// <summary>DCH federal commercial vehicle codes: none known beyond "NONE".</summary>
		internal static CommercialVehicleCodes ToCommercialVehicleCodes(string input)
		{
			// Any code left after removing "NONE", spaces and commas counts as Invalid.
			return Codes(input).Length == 0 ? CommercialVehicleCodes.None : CommercialVehicleCodes.Invalid;
		}

		/// <summary>Puerto Rico residency code: C citizen, R permanent resident.</summary>
		internal static Residency ToResidency(string input)
		{
			switch (Defaults.Normalize(input))
			{
				case null: case "": return Residency.Unspecified;
				case "C": case "1": return Residency.Citizen;
				case "R": case "P": case "2": return Residency.PermanentResident;
				default: return Residency.Invalid;
			}
		}

		private static string Codes(string input)
		{
			string value = Defaults.Normalize(input);
			// Empty and "NONE" both mean no codes. Spaces and commas are separators, so "A, B" is
			// read as "AB".
			if (string.IsNullOrEmpty(value) || value == "NONE")
			{
				return string.Empty;
			}
			return value.Replace(" ", string.Empty).Replace(",", string.Empty);
		}

		#endregion

		#region Issuers

		/// <summary>The country of an issuing jurisdiction.</summary>
		internal static Country GetCountry(Issuer issuer)
		{
			switch (issuer)
			{
				case Issuer.Unspecified:
				case Issuer.Consular:
					return Country.Unspecified;
				case Issuer.Alberta:
				case Issuer.BritishColumbia:
				case Issuer.Manitoba:
				case Issuer.NewBrunswick:
				case Issuer.Newfoundland:
				case Issuer.NorthwestTerritories:
				case Issuer.NovaScotia:
				case Issuer.Ontario:
				case Issuer.Quebec:
				case Issuer.PrinceEdwardIsland:
				case Issuer.Saskatchewan:
				case Issuer.Yukon:
					return Country.Canada;
				case Issuer.Coahuila:
				case Issuer.Hidalgo:
					return Country.Mexico;
				default:
					// Any defined issuer not listed above, including territories and the State
					// Department, counts as USA. Values cast from integers that the enum does not
					// define give Invalid.
					return Enum.IsDefined(typeof(Issuer), issuer) ? Country.USA : Country.Invalid;
			}
		}

		/// <summary>The postal abbreviation of an issuing jurisdiction.</summary>
		internal static string GetIssuerInitials(Issuer issuer)
		{
			switch (issuer)
			{
				case Issuer.Alabama: return "AL";
				case Issuer.Alaska: return "AK";
				case Issuer.Arizona: return "AZ";
				case Issuer.Arkansas: return "AR";
				case Issuer.California: return "CA";
				case Issuer.Colorado: return "CO";
				case Issuer.Connecticut: return "CT";
				case Issuer.DistrictOfColumbia: return "DC";
				case Issuer.Delaware: return "DE";
				case Issuer.Florida: return "FL";
				case Issuer.Georgia: return "GA";
				case Issuer.Hawaii: return "HI";
				case Issuer.Idaho: return "ID";
				case Issuer.Illinois: return "IL";
				case Issuer.Indiana: return "IN";
				case Issuer.Iowa: return "IA";
				case Issuer.Kansas: return "KS";
				case Issuer.Kentucky: return "KY";
				case Issuer.Louisiana: return "LA";
				case Issuer.Maine: return "ME";
				case Issuer.Maryland: return "MD";
				case Issuer.Massachusetts: return "MA";
				case Issuer.Michigan: return "MI";
				case Issuer.Minnesota: return "MN";
				case Issuer.Mississippi: return "MS";
				case Issuer.Missouri: return "MO";
				case Issuer.Montana: return "MT";
				case Issuer.Nebraska: return "NE";
				case Issuer.Nevada: return "NV";
				case Issuer.NewHampshire: return "NH";
				case Issuer.NewJersey: return "NJ";
				case Issuer.NewMexico: return "NM";
				case Issuer.NewYork: return "NY";
				case Issuer.NorthCarolina: return "NC";
				case Issuer.NorthDakota: return "ND";
				case Issuer.Ohio: return "OH";
				case Issuer.Oklahoma: return "OK";
				case Issuer.Oregon: return "OR";
				case Issuer.Pennsylvania: return "PA";
				case Issuer.RhodeIsland: return "RI";
				case Issuer.SouthCarolina: return "SC";
				case Issuer.SouthDakota: return "SD";
				case Issuer.Tennessee: return "TN";
				case Issuer.Texas: return "TX";
				case Issuer.Utah: return "UT";
				case Issuer.Vermont: return "VT";
				case Issuer.Virginia: return "VA";
				case Issuer.Washington: return "WA";
				case Issuer.WestVirginia: return "WV";
				case Issuer.Wisconsin: return "WI";
				case Issuer.Wyoming: return "WY";
				case Issuer.AmericanSamoa: return "AS";
				case Issuer.Guam: return "GU";
				case Issuer.USVirginIslands: return "VI";
				case Issuer.USStateDepartment: return "DS";
				case Issuer.Alberta: return "AB";
				case Issuer.BritishColumbia: return "BC";
				case Issuer.Manitoba: return "MB";
				case Issuer.NewBrunswick: return "NB";
				case Issuer.Newfoundland: return "NL";
				case Issuer.NorthwestTerritories: return "NT";
				case Issuer.NovaScotia: return "NS";
				case Issuer.Ontario: return "ON";
				case Issuer.Quebec: return "QC";
				case Issuer.PrinceEdwardIsland: return "PE";
				case Issuer.Saskatchewan: return "SK";
				case Issuer.Yukon: return "YT";
				case Issuer.Coahuila: return "CU";
				case Issuer.Hidalgo: return "HL";
				// Unspecified, Consular and undefined values all give an empty string.
				default: return string.Empty;
			}
		}

		#endregion
	}
}
