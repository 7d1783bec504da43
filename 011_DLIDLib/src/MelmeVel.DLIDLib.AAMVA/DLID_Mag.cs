/*
 * Presents identity-document data held in up to three decoded tracks as the members of the DLID
 * base type, with the tracksRead flags deciding which track's fields can be used. Most getters
 * read straight from the Track3 record and fall back to a sentinel (255, Unspecified, null or
 * Undetermined) when that track is absent. IdNumber is built lazily from Track2, and some issuers'
 * digit pairs are rewritten into letters, then cached in a field. AdjustExpirationDate rewrites
 * the stored expiration day from per-issuer rules, and some of those rules depend on DLIDType,
 * which in turn reads IdNumber and the vehicle class codes.
 */
using System;
using App.DriverLicensing;
using MelmeVel.DLIDLib.UnitNormalization;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace MelmeVel.DLIDLib.AAMVA
{
    public sealed partial class DLID_Mag : DLID
    {
        /// <summary>
        /// Parser for the first track; only read when tracksRead has that track's flag set.
        /// </summary>
        internal SubfileParser Track1;
        /// <summary>
        /// Source of the raw ID number: IdNumber joins its SubfileType and Remainder values.
        /// </summary>
        internal AamvaSubfileParser Track2;
        /// <summary>
        /// Record for the third track, which supplies the versions, physical descriptors, issue
        /// date and, for Manitoba, the ID number; every member that reads it first checks bit 4 of
        /// tracksRead.
        /// </summary>
        internal DataRecord Track3;
        private Issuer issuer;
        /// <summary>
        /// Cache for IdNumber; while it is null the getter rebuilds it on each call.
        /// </summary>
        private string idNumber;
        /// <summary>
        /// expirationDate is rewritten in place by AdjustExpirationDate, and birthdate supplies the
        /// day that most issuer rules move it to.
        /// </summary>
        private DateTime expirationDate, birthdate;
        /// <summary>
        /// Bit flags for the tracks that were read; the members test bits 2 and 4, or the Track1
        /// and Track3 values, before touching a track field.
        /// </summary>
        private Tracks tracksRead;
        private JurisdictionCodes jurisdictionCodes1;
        private Height height;
        private JurisdictionCodes jurisdictionCodes2;
        private Weight weight;
        private Name name;
        private JurisdictionCodes jurisdictionCodes3;
        private Address address;

        #region "Public Definitions"

        public Tracks TracksRead => tracksRead;

        /// <summary>
        /// Tests the tracks in order 1, 2, 3 and returns true as soon as a track that was read
        /// reports IsValid; a track whose flag is clear is never consulted.
        /// </summary>
        public bool ChecksumInvalid
        {
            get
            {
                if ((tracksRead & Tracks.Track1) != 0 && Track1.IsValid)
                    return true;
                if (((int)tracksRead & 2) != 0 && Track2.IsValid)
                    return true;
                if (((int)tracksRead & 4) != 0 && Track3.IsValid)
                    return true;
                return false;
            }
        }

        public override Issuer Issuer => issuer;

        /// <summary>
        /// Builds the ID in two passes: the first chooses the raw text from Track2, and the second
        /// rewrites encoded digit pairs per issuer. A two-digit value n from 1 to 26 becomes the
        /// letter with character code n + 64, so 01 gives A and 26 gives Z; any other value leaves
        /// the text unchanged.
        /// </summary>
        public override string IdNumber
        {
            get
            {
                if (idNumber is null)
                {
                    switch (issuer)
                    {
                        case Issuer.Iowa:
                        {
                            // Iowa takes SubfileType alone; the Iowa case in the second switch
                            // then trims or recodes it.
                            idNumber = Track2.SubfileType;
                            break;
                        }

                        // Alabama prefixes a letter taken from Remainder, so a Remainder of "3"
                        // turns SubfileType "1234567" into "C1234567"; Remainder values outside 1
                        // to 26, or ones that are not numbers, are dropped.
                        case Issuer.Alabama:
                        {
                            idNumber = Track2.SubfileType;
                            if (!string.IsNullOrEmpty(Track2.Remainder))
                            {
                                if (byte.TryParse(Track2.Remainder, out var letterNumber))
                                {
                                    if (letterNumber > 0)
                                    {
                                        if (letterNumber <= 26)
                                        {
                                            idNumber = Conversions.ToString(Strings.Chr(letterNumber + 64)) + idNumber;
                                        }
                                    }
                                }
                            }

                            break;
                        }

                        default:
                        {
                            // Every other issuer takes SubfileType followed by Remainder.
                            idNumber = Track2.SubfileType + Track2.Remainder;
                            break;
                        }
                    }
                    switch (issuer)
                    {
                        // These issuers encode the leading letter as the first two digits, so
                        // "0312345" becomes "C12345".
                        case Issuer.Arizona:
                        case Issuer.California:
                        case Issuer.Florida:
                        case Issuer.Idaho:
                        case Issuer.Illinois:
                        case Issuer.Kansas:
                        case Issuer.Massachusetts:
                        case Issuer.NewJersey:
                        case Issuer.WestVirginia:
                        case Issuer.Wisconsin:
                        case Issuer.Newfoundland:
                        case Issuer.Ontario:
                        case Issuer.Quebec:
                        {
                            if (byte.TryParse(Strings.Left(idNumber, 2), out var x) && x > 0 && x <= 26)
                                idNumber = Conversions.ToString(Strings.Chr(x + 64)) + idNumber.Substring(2);
                            break;
                        }

                        // These issuers store the letter code as the last two digits and it is
                        // moved to the front, so "123405" becomes "E1234".
                        case Issuer.Maryland:
                        case Issuer.Michigan:
                        case Issuer.Minnesota:
                        {
                            if (byte.TryParse(Strings.Right(idNumber, 2), out var x) && x > 0 && x <= 26)
                                idNumber = Conversions.ToString(Strings.Chr(x + 64)) + Strings.Left(idNumber, idNumber.Length - 2);
                            break;
                        }

                        // These issuers keep the raw value from the first pass unchanged.
                        case Issuer.Indiana:
                        case Issuer.Maine: // same logic as Indiana
                        case Issuer.Montana:
                        case Issuer.NewMexico:
                        case Issuer.Oregon:
                        case Issuer.Tennessee:
                        case Issuer.Vermont:
                        {
                            break;
                        }

                        // Ohio encodes two leading letters as two digit pairs, so "0102123456"
                        // becomes "AB123456"; both pairs must be in range or nothing changes.
                        case Issuer.Ohio:
                        {
                            if (byte.TryParse(Strings.Left(idNumber, 2), out var x) && byte.TryParse(idNumber.Substring(2, 2), out var y) && x > 0 && x <= 26 && y > 0 && y <= 26)
                                idNumber = Conversions.ToString(Strings.Chr(x + 64)) + Conversions.ToString(Strings.Chr(y + 64)) + idNumber.Substring(4);
                            break;
                        }

                        case Issuer.NewHampshire:
                        {
                            // The positions are applied one after another to a string that shrinks
                            // by one character per replacement, so 2, 3, 4 address three adjacent
                            // pairs in the original, and "12030405" becomes "12CDE".
                            idNumber = ReplaceDigitPairsWithLetters(idNumber, 2, 3, 4);
                            break;
                        }

                        case Issuer.Iowa:
                        {
                            // Values longer than nine characters get two adjacent pairs at the
                            // fourth character recoded into letters.
                            if (idNumber.Length > 9)
                                idNumber = ReplaceDigitPairsWithLetters(idNumber, 3, 4);
                            // A value that is still 11 characters and has non-digits at positions
                            // 3 to 4 is cut to its first nine characters.
                            if (idNumber.Length == 11 && !Versioned.IsNumeric(idNumber.Substring(3, 2)))
                                idNumber = Strings.Left(idNumber, 9);
                            break;
                        }

                        case Issuer.Manitoba:
                        {
                            // Manitoba replaces the Track2-based value with Track3.Reference, but
                            // only when the third track was read.
                            if ((TracksRead & Tracks.Track3) > 0)
                                idNumber = Track3.Reference;
                            break;
                        }
                    }
                }

                return idNumber;
            }
        }

        public override DateTime ExpirationDate
        {
            get
            {
                return expirationDate;
            }
        }

        public override DateTime Birthdate
        {
            get
            {
                return birthdate;
            }
        }

        /// <summary>
        /// A digit start code gives its numeric value. Any other character maps by its code: 32 to
        /// 95 is shifted up by 96, so 'A' (65) gives 161, and any other code gets bit 128 set. The
        /// checked cast throws OverflowException for codes above 255, and 255 means the third track
        /// is absent.
        /// </summary>
        public override byte AAMVAVersion
        {
            get
            {
                if ((tracksRead & Tracks.Track3) != 0)
                {
                    if (char.IsDigit(Track3.StartCode))
                    {
                        return byte.Parse(Conversions.ToString(Track3.StartCode));
                    }
                    else
                    {
                        byte x = checked((byte)Strings.Asc(Track3.StartCode));
                        if (x >= 32 && x <= 95)
                        {
                            return (byte)(x + 96);
                        }
                        else
                        {
                            return (byte)(x | 128);
                        }
                    }
                }
                else
                {
                    return 255;
                }
            }
        }

        /// <summary>
        /// Decodes Track3.EndCode by the same rules as AAMVAVersion, with 255 when the third track
        /// is absent.
        /// </summary>
        public override byte JurisdictionVersion
        {
            get
            {
                if (((uint)tracksRead & 4U) > 0U)
                {
                    if (char.IsDigit(Track3.EndCode))
                    {
                        return byte.Parse(Conversions.ToString(Track3.EndCode));
                    }
                    else
                    {
                        byte x = checked((byte)Strings.Asc(Track3.EndCode));
                        if (x >= 32 && x <= 95)
                        {
                            return (byte)(x + 96);
                        }
                        else
                        {
                            return (byte)(x | 128);
                        }
                    }
                }

                return 255;
            }
        }

        /// <summary>
        /// Gender, hair and eye colour are mapped from the Track3 Flag, Suffix and Code fields
        /// through AgeCalculator, and are Unspecified without the third track.
        /// </summary>
        public override Gender Gender
        {
            get
            {
                if (((uint)tracksRead & 4U) > 0U)
                {
                    return AgeCalculator.GetGender(Track3.Flag);
                }

                return MelmeVel.DLIDLib.UnitNormalization.Gender.Unspecified;
            }
        }

        public override HairColor HairColor
        {
            get
            {
                if (((uint)tracksRead & 4U) > 0U)
                {
                    return AgeCalculator.GetHairColor(Track3.Suffix);
                }

                return HairColor.Unspecified;
            }
        }

        public override EyeColor EyeColor
        {
            get
            {
                if (((uint)tracksRead & 4U) > 0U)
                {
                    return AgeCalculator.GetEyeColor(Track3.Code);
                }

                return EyeColor.Unspecified;
            }
        }

        /// <summary>
        /// These four string members expose Track3 fields directly and return null when the third
        /// track was not read.
        /// </summary>
        public string JurisdictionID
        {
            get
            {
                if (((uint)tracksRead & 4U) > 0U)
                {
                    return Track3.Description;
                }

                return null;
            }
        }

        public string Reserved
        {
            get
            {
                if (((uint)tracksRead & 4U) > 0U)
                {
                    return Track3.Reference;
                }

                return null;
            }
        }

        public string ErrorCorrection
        {
            get
            {
                if ((tracksRead & Tracks.Track3) != 0)
                {
                    return Track3.Extension;
                }

                return null;
            }
        }

        public string Security
        {
            get
            {
                if ((tracksRead & Tracks.Track3) != 0)
                {
                    return Track3.Remark;
                }

                return null;
            }
        }

        /// <summary>
        /// Parses Track3.Note with the exact format held in string table entry 2526 and the current
        /// culture. An empty note, an absent third track or a parse failure all give null; the
        /// ProjectData calls only set and clear the Visual Basic error state around the caught
        /// exception.
        /// </summary>
        public DateTime? IssueDate
        {
            get
            {
                if (((uint)tracksRead & 4U) > 0U && !string.IsNullOrEmpty(Track3.Note))
                {
                    try
                    {
                        return DateTime.ParseExact(Track3.Note, StringTable.GetString(2526), null);
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        DateTime? result = default;
                        ProjectData.ClearProjectError();
                        return result;
                    }
                }

                return default;
            }
        }

        /// <summary>
        /// Reading IdNumber here can trigger its lazy construction. Alabama IDs starting with "I"
        /// count as state IDs, and any other card with track 3 is a licence only when it carries
        /// vehicle class codes. Without the third track the type is Undetermined.
        /// </summary>
        public override DLIDType DLIDType
        {
            get
            {
                if ((tracksRead & Tracks.Track3) != 0)
                {
                    if (issuer == Issuer.Alabama && IdNumber.StartsWith("I"))
                    {
                        return DLIDType.StateID;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(JurisdictionVehicleClass.Codes))
                        {
                            return DLIDType.StateID;
                        }
                        else
                        {
                            return DLIDType.License;
                        }
                    }
                }
                else
                {
                    return DLIDType.Undetermined;
                }
            }
        }

        /// <summary>
        /// All-or-nothing rewrite: if any listed pair is not a number from 1 to 26, the untouched
        /// input is returned, even when earlier pairs were already replaced. Each position indexes
        /// the partly rewritten string, not the original.
        /// </summary>
        private string ReplaceDigitPairsWithLetters(string value, params int[] positions)
        {
            string result = value;
            foreach (var i in positions)
                if (byte.TryParse(result.Substring(i, 2), out var y) && y > 0 & y <= 26)
                {
                    result = result.Remove(i, 2);
                    result = result.Insert(i, Conversions.ToString(Strings.Chr(y + 64)));
                }
                else
                {
                    return value;
                }

            return result;
        }

        /// <summary>
        /// Recomputes the stored expiration date from issuer rules. A rule either sets adjusted to
        /// a full date or only changes day; adjusted stays at its default (MinValue) in the second
        /// case, and the date is then rebuilt from the original year and month. The original time
        /// of day is carried over in both cases.
        /// </summary>
        private void AdjustExpirationDate()
        {
            int year = expirationDate.Year, month = expirationDate.Month, day = expirationDate.Day;

            // A MinValue expiration date is treated as unset and left alone.
            if (DateTime.Compare(expirationDate, DateTime.MinValue) == 0) return;

            DateTime adjusted = default;

            switch (issuer)
            {
                case Issuer.Alabama:
                {
                    switch (DLIDType)
                    {
                        case DLIDType.License:
                        {
                            // Alabama licences run to the end of the expiration month.
                            day = DateTime.DaysInMonth(year, month);
                            break;
                        }

                        case DLIDType.Permit:
                        {
                            // Alabama permits move to the day after the birthday; day 31 becomes
                            // 32 here and is clamped to the month length below.
                            day = birthdate.Day + 1;
                            break;
                        }
                    }

                    break;
                }

                case Issuer.Hawaii:
                {
                    // Expires the day before the birthday in the expiration month: a birthdate on
                    // the 15th and an expiration in June 2030 give 14 June 2030.
                    adjusted = BirthdayInExpirationMonth().AddDays(-1d);
                    break;
                }

                case Issuer.Pennsylvania:
                {
                    if (DLIDType == DLIDType.Permit)
                    {
                        adjusted = LastDayOfExpirationMonth();
                    }
                    else
                    {
                        adjusted = BirthdayInExpirationMonth().AddDays(-1d);
                    }

                    break;
                }

                case Issuer.Kansas:
                case Issuer.Kentucky:
                {
                    // Only commercial classes move to the day after the birthday; otherwise
                    // adjusted stays unset and the date is rebuilt with its own day.
                    if (JurisdictionVehicleClass.Codes.Contains("CMV"))
                    {
                        adjusted = BirthdayInExpirationMonth().AddDays(1d);
                    }

                    break;
                }

                case Issuer.Massachusetts:
                {
                    if (DLIDType == DLIDType.Permit)
                    {
                        // Massachusetts permits are given the largest representable date.
                        adjusted = DateTime.MaxValue;
                    }

                    break;
                }

                case Issuer.Oklahoma:
                {
                    adjusted = LastDayOfExpirationMonth();
                    break;
                }

                case Issuer.NewMexico:
                case Issuer.NewJersey:
                {
                    adjusted = LastDayOfExpirationMonth();
                    break;
                }

                case Issuer.Manitoba:
                {
                    adjusted = BirthdayInExpirationMonth().AddDays(-1d);
                    break;
                }

                case Issuer.Maryland:
                case Issuer.NorthCarolina:
                case Issuer.SouthCarolina:
                case Issuer.Connecticut:
                case Issuer.Louisiana:
                case Issuer.Montana:
                case Issuer.Florida:
                case Issuer.Delaware:
                case Issuer.Ontario:
                case Issuer.NovaScotia:
                case Issuer.California:
                case Issuer.Texas:
                case Issuer.Newfoundland:
                case Issuer.NewBrunswick:
                case Issuer.Iowa:
                case Issuer.Guam:
                case Issuer.Colorado:
                case Issuer.Arkansas:
                case Issuer.Ohio:
                case Issuer.Vermont:
                case Issuer.Arizona:
                case Issuer.USStateDepartment:
                case Issuer.BritishColumbia:
                case Issuer.Oregon:
                case Issuer.Missouri:
                case Issuer.Wisconsin:
                case Issuer.Michigan:
                case Issuer.NorthDakota:
                case Issuer.Illinois:
                case Issuer.Indiana:
                case Issuer.Minnesota:
                case Issuer.NewHampshire:
                case Issuer.Utah:
                case Issuer.Maine:
                case Issuer.SouthDakota:
                case Issuer.DistrictOfColumbia:
                case Issuer.Saskatchewan:
                case Issuer.Washington:
                case Issuer.Nevada:
                case Issuer.Idaho:
                case Issuer.Mississippi:
                case Issuer.RhodeIsland:
                case Issuer.Tennessee:
                case Issuer.Nebraska:
                case Issuer.Georgia:
                case Issuer.Coahuila:
                case Issuer.Hidalgo:
                default:
                {
                    // The listed issuers and any other issuer not matched above take the
                    // birthday's day of month.
                    day = birthdate.Day;
                    break;
                }
            }

            if (DateTime.Compare(adjusted, DateTime.MinValue) == 0)
            {
                // Clamps the chosen day to the month, so a birthday on the 31st with a February
                // 2024 expiration gives 29 February 2024.
                day = Math.Min(day, DateTime.DaysInMonth(year, month));
                adjusted = new DateTime(year, month, day);
            }
            adjusted = adjusted.Add(expirationDate.TimeOfDay);
            // The field is written only when the computed date differs from the stored one.
            if (DateTime.Compare(adjusted, expirationDate) != 0)
            {
                expirationDate = adjusted;
            }
        }

        /// <summary>
        /// The birthday's day in the expiration month and year, clamped to that month's length.
        /// </summary>
        private DateTime BirthdayInExpirationMonth()
        {
            return new DateTime(expirationDate.Year, expirationDate.Month, Math.Min(birthdate.Day, DateTime.DaysInMonth(expirationDate.Year, expirationDate.Month)));
        }

        /// <summary>
        /// The last calendar day of the expiration month.
        /// </summary>
        private DateTime LastDayOfExpirationMonth()
        {
            return new DateTime(expirationDate.Year, expirationDate.Month, DateTime.DaysInMonth(expirationDate.Year, expirationDate.Month));
        }

        /// <summary>
        /// Formats the type name, issuer, expiration and birth dates with Defaults.Culture. The
        /// last part is IdType when the third track was read, and string table entry 2675
        /// otherwise.
        /// </summary>
        public override string ToString()
        {
            string returnValue = Versioned.TypeName(this) + " (";

            if (((uint)tracksRead & 4U) > 0U)
                returnValue = string.Format(Defaults.Culture, returnValue + "{0}; {1}; {2}; {3})", new[] { Issuer.ToString(), ExpirationDate.ToShortDateString(), Birthdate.ToShortDateString(), IdType.ToString() });
            else
                returnValue = string.Format(Defaults.Culture, returnValue + "{0}; {1}; {2}; {3})", new[] { Issuer.ToString(), ExpirationDate.ToShortDateString(), Birthdate.ToShortDateString(), StringTable.GetString(2675) });

            return returnValue;
        }
        #endregion
    }
}
