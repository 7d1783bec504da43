/*
 * Parses a three-row machine-readable zone from an employment authorization card into fixed-width
 * raw fields and exposes them through the identification interface. EAD_MRZ splits the text on
 * carriage returns, requires each row to be 30 characters, and reads each row left to right with a
 * TrackDataParser, keeping raw field text and four check digits. EAD's properties convert that raw
 * text on each read. Dates parse as yyMMdd, trailing '<' filler is trimmed, and address, height,
 * weight, hair and eye colour return empty or unknown values. ChecksumInvalid recomputes the 7-3-1
 * weighted digits.
 */
using System;
using System.ComponentModel;
using App.DriverLicensing;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace MelmeVel.DLIDLib.Immigration
{
	
	#region EmploymentAuthorization
	
	// EmploymentAuthorization
	
	public abstract class EAD : IIdentification
	{
		
		/// <summary>
		/// Raw text as cut from the MRZ rows; conversion happens only in the property getters, so a
		/// malformed date surfaces when Birthdate or ExpirationDate is read, not during parsing.
		/// </summary>
		protected string _Issuer;
		protected string _IdNumber;
		protected string _CardNumber;
		protected string _DOB;
		protected char _Gender;
		protected string _Expiration;
		protected string _Nationality;
		protected string _Name;
		
		protected EAD() {}
		
		#region Properties - EmploymentAuthorization Specific

		/// <summary>
		/// Callers going through IIdentification get default(Issuer); the issuer code string is
		/// only available from the public Issuer property below.
		/// </summary>
		Issuer IIdentification.Issuer { get { return default(Issuer); } }

		public IdType IdType { get { return IdType.EmploymentAuthorization; } }

		public string Issuer { get { return _Issuer; } }

		public UnitNormalization.Name Name
		{
			get
			{
				// A new name object is built on every read from the raw name field and the issuer
				// code.
				return new UnitNormalization.Name(PersonName.ParseMrzName(_Name, _Issuer), (string)null);
			}
		}

		/// <summary>
		/// The stored value stays as parsed because ChecksumInvalid hashes it; trimming happens
		/// only here.
		/// </summary>
		public string IdNumber { get { return _IdNumber.TrimEnd('<'); } }

		public string CardNumber { get { return _CardNumber.TrimEnd('<'); } }

		public string Nationality { get { return _Nationality; } }

		public DateTime Birthdate
		{
			get
			{
				var bd = DateTime.ParseExact(_DOB, "yyMMdd", null);
				// Any parsed date later than 16 years before now, including a future one, is moved
				// back a century, so a holder under 16 reads as 100 years older.
				if (DateTime.Compare(bd, DateTime.Now.AddYears(-16)) > 0)
					bd = bd.AddYears(-100);
				return bd;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		UnitNormalization.Address IIdentification.Address { get { return UnitNormalization.Address.Empty; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		UnitNormalization.Height IIdentification.Height { get { return UnitNormalization.Height.Empty; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		UnitNormalization.Weight IIdentification.Weight { get { return UnitNormalization.Weight.Empty; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		UnitNormalization.HairColor IIdentification.HairColor { get { return UnitNormalization.HairColor.Unknown; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		UnitNormalization.EyeColor IIdentification.EyeColor { get { return UnitNormalization.EyeColor.Unknown; } }

		public UnitNormalization.Gender Gender { get { return AgeCalculator.NormalizeGender(Conversions.ToString(_Gender)); } }

		/// <summary>
		/// Unlike Birthdate, no century adjustment is applied.
		/// </summary>
		public DateTime ExpirationDate { get { return DateTime.ParseExact(_Expiration, "yyMMdd", null); } }

		public int Age { get { return AgeCalculator.GetAge(Birthdate); } }
		#endregion
		
	}
	
	// EmploymentAuthorization : MRZ
	public sealed class EAD_MRZ : EAD
	{

		internal EAD_MRZ(string data)
		{
			// Only '\r' separates rows, so "\r\n" input leaves '\n' at the start of rows 2 and 3,
			// which then fail the 30-character check.
			var rows = data.Split('\r');

			if (rows.Length != 3)
				throw new InvalidFormatException($"MRZ must have 3 rows; Found {rows.Length}");

			try
			{
                // Row #1 Parsing
				if (rows[0].Length != 30)
					throw new InvalidFormatException($"MRZ row #1 must be 30 chars; Found {rows[0].Length}");
				// Row 1 layout: 2-character document code, 3 issuer, 9 id number, 1 check digit,
				// 15 card number.
				var fs = new TrackDataParser(rows[0]);
                if (fs.EatChars(2).ToString() != "I<")
					throw new InvalidFormatException("MRZ row #1 does not start with 'I<'");
                _Issuer = fs.EatNextValue(3, TrackDataParser.TrimStyles.TrimBoth);
				_IdNumber = fs.EatNextValue(9, TrackDataParser.TrimStyles.TrimBoth);
                // A non-digit here makes byte.Parse throw, which the catch below wraps in
                // ParseException.
                chkSum1 = byte.Parse(fs.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
				_CardNumber = fs.EatNextValue(15, TrackDataParser.TrimStyles.TrimBoth).TrimEnd('<');
                // Row #2 Parsing
                if (rows[1].Length != 30)
					throw new InvalidFormatException($"MRZ row #1 must be 30 chars; Found {rows[1].Length}");
				fs = new TrackDataParser(rows[1]);
                // Row 2 layout: 6 birth date, 1 check digit, 1 gender, 6 expiration, 1 check
                // digit, 14 nationality field, 1 composite check digit.
                _DOB = fs.EatNextValue(6, TrackDataParser.TrimStyles.TrimBoth); 
				chkSum2 = byte.Parse(fs.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
                _Gender = fs.EatChar();
                _Expiration = fs.EatNextValue(6, TrackDataParser.TrimStyles.TrimBoth); 
				chkSum3 = byte.Parse(fs.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
				_Nationality = fs.EatNextValue(14, TrackDataParser.TrimStyles.TrimBoth).TrimEnd('<');
                chkSum4 = byte.Parse(fs.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
                // Row #3 Parsing
                if (rows[2].Length != 30)
					throw new InvalidFormatException($"MRZ row #1 must be 30 chars; Found {rows[2].Length}");
				fs = new TrackDataParser(rows[2]);
				// The whole of row 3 is taken as the name.
				_Name = fs.EatNextValue(30, TrackDataParser.TrimStyles.TrimBoth).TrimEnd('<');
			}
			catch (InvalidFormatException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new ParseException("Error parsing MRZ data: " + ex.Message, ex);
			}
		}

        private byte chkSum1;
        private byte chkSum2;
        private byte chkSum3;
        private byte chkSum4;
        
		public bool ChecksumInvalid
		{
			get
			{
				if (!ValidateCheckDigit(_IdNumber, chkSum1))
					return true;
                if (!ValidateCheckDigit(_DOB, chkSum2))
		            return true;
				if (!ValidateCheckDigit(_Expiration, chkSum3))
					return true;
				// Composite check covering the id number, its digit, the card number, the birth
				// date and expiration with their digits, and the nationality field minus its first
				// three characters. Trimmed fields are re-padded with '<' so later characters keep
				// their weight positions. Gender is left out.
				if (!ValidateCheckDigit(_IdNumber + chkSum1 + _CardNumber.PadRight(15, '<') + _DOB + chkSum2 + _Expiration + chkSum3 + _Nationality.PadRight(14, '<').Substring(3), chkSum4))
					return true;
				return false;
			}			
		}


		// Function to validate check digit at the end of certain fields
		protected static bool ValidateCheckDigit(string Data, byte Expected)
		{
			try
			{
				var result = CalculateCheckDigit(Data);
				if (result == Expected)
					return true;
				else
					return false;
			}
			catch (ArgumentException ex)
			{
				// Invalid characters surface as ParseException from the ChecksumInvalid getter.
				throw new ParseException("Value was not valid for statically weighted checksum calculation: " + ex.Message); 
			}
		}

		// Private function to calculate "statically weighted" check digit. The weights of individual elements rotate
		// between 7,3,1.
		private static byte CalculateCheckDigit(string data)
		{
			// Worked example: "520" gives 5*7 + 2*3 + 0*1 = 41, so the digit is 1; an empty string
			// gives 0.
			int runningSum = 0;
            // Set up the in order array for checksum calculation
            int[] weightArray = { 7, 3, 1 };
            // Calc the running sum
	        for (int i = 0; i <= (data.Length - 1); i++)
	            runningSum = checked(runningSum + (CalculateCheckDigit(data[i]) * weightArray[i % 3]));
            // with statically weighted check sum, a running sum is kept and then mod 10 is taken to maintain the static weighting
            return (byte) (runningSum % 10);
		}

		// Statically weighted check digit valid characters are only alpha and numeric values.  The separator characters, & '<' are
		// given a value of zero
		private static byte CalculateCheckDigit(char data)
		{
			switch (data)
			{
				case '<':
					return (byte) 0;
				case object _ when Char.IsDigit(data):
					return byte.Parse(Conversions.ToString(data));
				// Uppercase A-Z map to 10-35 (for example 'A' is 65 - 55 = 10); lowercase letters
				// and other characters fall to the throw.
				case object _ when Strings.Asc(data) >= 65 && Strings.Asc(data) <= 90:
					return (byte) (Strings.Asc(data) - 55);
				default:
					throw new ArgumentException("Character '" + Conversions.ToString(data) + "' is not valid for check digit calculation!", "data");
			}			
		}
		
	}
	
	#endregion
	
	#region EAD_PDF
	
	// EAD : PDF
	public class EAD_PDF : EAD
	{
		/// <summary>
		/// The data is accepted but nothing is stored, so every raw field keeps its default.
		/// </summary>
		internal EAD_PDF(string data)
		{
			
		}
	}
	
	#endregion
	
}
