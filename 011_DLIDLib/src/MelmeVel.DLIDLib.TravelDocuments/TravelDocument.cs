/*
 * Turns a machine-readable zone string into a typed travel document and exposes its fields through
 * IIdentification. FromMrz picks a subclass by total length and, for some lengths, by a
 * string-table prefix; that subclass's constructor splits the text on '\r' and fills the internal
 * raw fields. The public properties trim or convert those raw fields on every read, nothing is
 * cached. ChecksumInvalid recomputes check digits from the raw fields with the weighted sum in the
 * private ValidateCheckDigit overloads, and subclasses add their own composite digit on top.
 */
using App.DriverLicensing;
using MelmeVel.DLIDLib.UnitNormalization;
using Microsoft.VisualBasic;
using System;
using System.ComponentModel;

namespace MelmeVel.DLIDLib.TravelDocuments
{
	public abstract class TravelDocument:IIdentification
	{
		/// <summary>
		/// Raw fields hold values exactly as a subclass constructor cut them; ChecksumInvalid sums
		/// these same strings, so trimming them at parse time would change the check results.
		/// </summary>
		internal string DocumentCode;

		internal string RawClass;

		internal string RawIssuer;

		internal string RawName;

		internal string RawIdNumber;

		internal byte IdNumberCheckDigit;

		internal string RawNationality;

		internal string RawBirthdate;

		internal byte BirthdateCheckDigit;

		internal char RawGender;

		internal string RawExpirationDate;

		internal byte ExpirationCheckDigit;

		/// <summary>
		/// Internal, so only subclasses in this assembly can be created, normally through FromMrz.
		/// </summary>
		internal TravelDocument()
		{
		}

		public abstract TravelDocumentType DocumentType
		{
			get;
		}

		public string Class
		{
			get
			{
				// Strips '<' filler only from the end; inner filler characters are kept.
				return this.RawClass.TrimEnd(new char[] { '<' });
			}
		}

		public string Issuer
		{
			get
			{
				return this.RawIssuer;
			}
		}

		public Name Name
		{
			get
			{
				// A new Name is built on each read, and the issuer is passed so name parsing can
				// depend on it.
				return new Name(PersonName.ParseMrzName(this.RawName, this.RawIssuer), (string)null);
			}
		}

		public string IdNumber
		{
			get
			{
				return this.RawIdNumber.TrimEnd(new char[] { '<' });
			}
		}

		public string Nationality
		{
			get
			{
				return this.RawNationality;
			}
		}

		public DateTime Birthdate
		{
			get
			{
				// Parsed on every read, including through Age; a null provider means the current
				// culture, and text that does not match the table format throws FormatException.
				return DateTime.ParseExact(this.RawBirthdate, StringTable.GetString(5751), null);
			}
		}

		public Gender Gender
		{
			get
			{
				return AgeCalculator.ToGender(this.RawGender.ToString());
			}
		}

		public DateTime ExpirationDate
		{
			get
			{
				return DateTime.ParseExact(this.RawExpirationDate, StringTable.GetString(5751), null);
			}
		}

		/// <summary>
		/// Checks stop at the first mismatch; a character outside '&lt;', digits and A–Z throws
		/// ParseException instead of returning true.
		/// </summary>
		public virtual bool ChecksumInvalid
		{
			get
			{
				if (!TravelDocument.ValidateCheckDigit(this.RawIdNumber, this.IdNumberCheckDigit))
				{
					return true;
				}
				if (!TravelDocument.ValidateCheckDigit(this.RawBirthdate, this.BirthdateCheckDigit))
				{
					return true;
				}
				if (!TravelDocument.ValidateCheckDigit(this.RawExpirationDate, this.ExpirationCheckDigit))
				{
					return true;
				}
				return false;
			}
		}

		public IdType IdType
		{
			get
			{
				return IdType.TravelDocument;
			}
		}

		public int Age
		{
			get
			{
				return AgeCalculator.GetAge(this.Birthdate);
			}
		}

		/// <summary>
		/// This and the members below have no parsed field behind them, so they return default,
		/// empty or unknown values; EditorBrowsable Never hides them from editor completion.
		/// </summary>
		Issuer IIdentification.Issuer
		{
			get
			{
				return default(Issuer);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		Height IIdentification.Height
		{
			get
			{
				return Height.Empty;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		Weight IIdentification.Weight
		{
			get
			{
				return Weight.Empty;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		HairColor IIdentification.HairColor
		{
			get
			{
				return HairColor.Unknown;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		EyeColor IIdentification.EyeColor
		{
			get
			{
				return EyeColor.Unknown;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		Address IIdentification.Address
		{
			get
			{
				return Address.Empty;
			}
		}

		/// <summary>
		/// Length selects the layout: 89 is two 44-character lines joined by one '\r', 73 two
		/// 36-character lines, 92 three 30-character lines with two separators.
		/// </summary>
		internal static TravelDocument FromMrz(string ID)
		{
			int length = ID.Length;
			TravelDocument result;
			if (length == 89)
			{
				// An 89-character input starting with neither prefix falls through to the
				// exception at the end.
				if (ID.StartsWith(StringTable.GetString(5764)))
				{
					result = new TravelDocument_MRP(ID);
					return result;
				}
				if (ID.StartsWith(StringTable.GetString(5767)))
				{
					result = new TravelDocument_MRVA(ID);
					return result;
				}
			}
			else
			{
				if (ID.Length == 73)
				{
					result = new TravelDocument_MRVB(ID);
					return result;
				}
				if (ID.Length == 92)
				{
					// The prefix test runs first, so every other 92-character input goes to TD1.
					if (ID.StartsWith(StringTable.GetString(4319)))
					{
						result = new TravelDocument_EDL(ID);
						return result;
					}
					result = new TravelDocument_TD1(ID);
					return result;
				}
				else
				{
					if (ID.Length == 77)
					{
						result = new TravelDocument_TD2(ID);
						return result;
					}
				}
			}
			throw new InvalidFormatException(StringTable.GetString(5770));
		}

		/// <summary>
		/// Turns the ArgumentException from an invalid character into ParseException, keeping its
		/// message.
		/// </summary>
		protected static bool ValidateCheckDigit(string Data, byte Expected)
		{
			bool result;
			try
			{
				byte b = ValidateCheckDigit(Data);
				if (b == Expected)
				{
					result = true;
					return result;
				}
				result = false;
				return result;
			}
			catch (ArgumentException ex)
			{
				throw new ParseException(StringTable.GetString(5946) + ex.Message);
			}
		}

		/// <summary>
		/// Weights 7, 3, 1 repeat by position; for "520727" the sum is 35+6+0+49+6+7 = 103, giving
		/// 3. Empty input gives 0.
		/// </summary>
		private static byte ValidateCheckDigit(string Data)
		{
			int sum = 0;
			int[] weights = new int[]
			{
				7,
				3,
				1
			};
			int first = 0;
			int last = Data.Length - 1;
			for (int i = first; i <= last; i++)
			{
				sum += ValidateCheckDigit(Data[i]) * weights[i % 3];
			}
			return (byte)(sum % 10);
		}

		/// <summary>
		/// '&lt;' counts 0, digits their value, and A–Z map to 10–35 (ASCII code minus 55), so
		/// "AB&lt;" sums 70+33+0 = 103, giving 3.
		/// </summary>
		private static byte ValidateCheckDigit(char A)
		{
			byte result;
			if (A == '<')
			{
				result = 0;
			}
			else
			{
				if (char.IsDigit(A))
				{
					result = byte.Parse(A .ToString());
				}
				else
				{
					if (Strings.Asc(A) >= 65 && Strings.Asc(A) <= 90)
					{
						result = (byte)(Strings.Asc(A) - 55);
					}
					else
					{
						throw new ArgumentException(StringTable.GetString(6086) + A .ToString() + StringTable.GetString(6161), StringTable.GetString(2577));
					}
				}
			}
			return result;
		}
	}
}
