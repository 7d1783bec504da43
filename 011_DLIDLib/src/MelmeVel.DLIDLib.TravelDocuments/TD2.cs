/*
 * Parses a record of two fixed-width lines, split on carriage returns, into the TravelDocument
 * fields, and requires each line to be exactly 38 characters. The first line gives a document
 * code, class, issuer and name. The second gives the ID number, nationality, birth date, gender,
 * expiration date and an 8-character optional field, with single check digits between them and an
 * overall digit at the end. DocumentType classifies the record from DocumentCode and RawClass.
 * ChecksumInvalid adds checks of the optional and overall digits to the base checks. Layout errors
 * surface as InvalidFormatException, and other read failures become ParseException.
 */
namespace MelmeVel.DLIDLib.TravelDocuments
{
    using App.DriverLicensing;
    using MelmeVel.DLIDLib;
    using Microsoft.VisualBasic.CompilerServices;
    using System;

    public sealed class TravelDocument_TD2 : TravelDocument
    {
        /// <summary>
        /// Optional field as read from the second line; check-digit validation uses this stored
        /// value, while the Optional property strips trailing '&lt;' for callers.
        /// </summary>
        private string m_Optional;
        /// <summary>
        /// Check digit that follows the optional field; ChecksumInvalid tests it against that field
        /// alone.
        /// </summary>
        private byte m_OptionalChecksum;
        /// <summary>
        /// Last digit of the second line, tested against the ID number, birth date, expiration date
        /// and optional field concatenated with their own check digits.
        /// </summary>
        private byte m_OverallChecksum;

        internal TravelDocument_TD2(string strInputStr)
        {
            Exception exception;
            string input = strInputStr;
            // Only '\r' separates lines. A trailing terminator gives three parts and is rejected.
            // A "\r\n" pair leaves '\n' at the start of the second part and pushes it to 39
            // characters.
            string[] strArray = input.Split(new char[] { '\r' });
            // This count check sits outside the try, so its exception reaches the caller without
            // passing through the handlers below.
            if (strArray.Length != 2)
            {
                throw new InvalidFormatException(string.Format(StringTable.GetString(8367), strArray.Length));
            }
            try
            {
                // 0x26 is 38; the fixed widths consumed below depend on this exact length.
                if (strArray[0].Length != 0x26)
                {
                    throw new InvalidFormatException(string.Format(StringTable.GetString(8458), strArray[0].Length));
                }
                TrackDataParser parser = new TrackDataParser(strArray[0]);
                this.DocumentCode = parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth);
                // The one-character code must occur somewhere in the allowed-code string from the
                // table; otherwise the whole record is rejected.
                if (StringTable.GetString(8058).IndexOf(this.DocumentCode) == -1)
                {
                    throw new InvalidFormatException(StringTable.GetString(8549));
                }
                this.RawClass = parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth);
                this.RawIssuer = parser.EatNextValue(3, TrackDataParser.TrimStyles.TrimBoth);
                // After the 1 + 1 + 3 characters consumed above, the rest held by the parser
                // becomes the name. Only trailing '<' filler is removed, so any '<' inside the
                // name stays.
                this.RawName = parser.ParseData.TrimEnd(new char[] { '<' });
                if (strArray[1].Length != 0x26)
                {
                    throw new InvalidFormatException(string.Format(StringTable.GetString(8644), strArray[1].Length));
                }
                // The widths on this line are 9+1+3+6+1+1+6+1+8+1+1, which add up to exactly 38,
                // so every character belongs to one field.
                parser = new TrackDataParser(strArray[1]);
                this.RawIdNumber = parser.EatNextValue(9, TrackDataParser.TrimStyles.TrimBoth);
                // byte.Parse throws FormatException if a check-digit position holds a filler
                // character such as '<'. The general handler below turns that into ParseException.
                this.IdNumberCheckDigit = byte.Parse(parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
                this.RawNationality = parser.EatNextValue(3, TrackDataParser.TrimStyles.TrimBoth);
                this.RawBirthdate = parser.EatNextValue(6, TrackDataParser.TrimStyles.TrimBoth);
                this.BirthdateCheckDigit = byte.Parse(parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
                // Gender is a single character, taken without the trimming applied to the other
                // fields.
                this.RawGender = parser.EatChar();
                this.RawExpirationDate = parser.EatNextValue(6, TrackDataParser.TrimStyles.TrimBoth);
                this.ExpirationCheckDigit = byte.Parse(parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
                this.m_Optional = parser.EatNextValue(8, TrackDataParser.TrimStyles.TrimBoth);
                this.m_OptionalChecksum = byte.Parse(parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
                this.m_OverallChecksum = byte.Parse(parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
            }
            catch (InvalidFormatException exception1)
            {
                // SetProjectError records the exception in the Visual Basic runtime error state.
                // The bare throw keeps the original type and stack, so callers still receive
                // InvalidFormatException.
                ProjectData.SetProjectError(exception1);
                throw;
            }
            catch (Exception exception3)
            {
                ProjectData.SetProjectError(exception3);
                exception = exception3;
                // Any other exception becomes a ParseException. Its message is a table prefix plus
                // the original message, and the original is kept as the inner exception.
                throw new ParseException(StringTable.GetString(8735) + exception.Message, exception);
            }
        }

        /// <summary>
        /// Every path below returns either Invalid or Unknown, so this override never reports any
        /// other document type.
        /// </summary>
        public override TravelDocumentType DocumentType
        {
            get
            {
                TravelDocumentType type;
                // CompareString with false compares case-sensitively and treats null like an empty
                // string. A class matching either of these two entries is Invalid whatever the
                // document code.
                if ((Operators.CompareString(this.RawClass, StringTable.GetString(5764), false) == 0) || (Operators.CompareString(this.RawClass, StringTable.GetString(5767), false) == 0))
                {
                    type = TravelDocumentType.Invalid;
                }
                else
                {
                    string documentCode = this.DocumentCode;
                    // For this document code, a class equal to table entry 2577 gives Invalid, and
                    // any other class gives Unknown.
                    if (Operators.CompareString(documentCode, StringTable.GetString(7873), false) == 0)
                    {
                        type = (Operators.CompareString(this.RawClass, StringTable.GetString(2577), false) == 0) ? TravelDocumentType.Invalid : TravelDocumentType.Unknown;
                    }
                    else if ((Operators.CompareString(documentCode, StringTable.GetString(2577), false) != 0) && (Operators.CompareString(documentCode, StringTable.GetString(2543), false) == 0) && ((Operators.CompareString(this.RawClass, StringTable.GetString(5764), false) == 0) || (Operators.CompareString(this.RawClass, StringTable.GetString(5767), false) == 0) || (Operators.CompareString(this.RawClass, StringTable.GetString(2577), false) == 0)))
                    {
                        type = TravelDocumentType.Invalid;
                    }
                    else
                    {
                        type = TravelDocumentType.Unknown;
                    }
                }
                return type;
            }
        }

        public override bool ChecksumInvalid
        {
            get
            {
                // If the base checks already fail, result keeps its initial true and the extra
                // digits are not examined.
                bool invalid = base.ChecksumInvalid;
                bool result = true;
                if (!invalid)
                {
                    // The optional field is checked first; the overall digit is computed only if
                    // that check passes.
                    invalid = !TravelDocument.ValidateCheckDigit(this.m_Optional, this.m_OptionalChecksum);
                    if (!invalid)
                    {
                        // Each check digit was parsed from one character, so Conversions.ToString
                        // gives back that single digit. Nationality and gender do not take part in
                        // the overall check.
                        invalid = !TravelDocument.ValidateCheckDigit(this.RawIdNumber + Conversions.ToString(this.IdNumberCheckDigit) + this.RawBirthdate + Conversions.ToString(this.BirthdateCheckDigit) + this.RawExpirationDate + Conversions.ToString(this.ExpirationCheckDigit) + this.m_Optional + Conversions.ToString(this.m_OptionalChecksum), this.m_OverallChecksum);
                    }
                    result = invalid;
                }
                return result;
            }
        }

        public string Optional
        {
            get
            {
                // Trailing '<' padding is removed only here; the stored value used for check
                // digits is left as read.
                return this.m_Optional.TrimEnd(new char[] { '<' });
            }
        }
    }
}
