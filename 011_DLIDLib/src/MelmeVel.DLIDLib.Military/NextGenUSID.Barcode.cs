using System;
using System.Globalization;
using App.DriverLicensing;
using MelmeVel.DLIDLib.UnitNormalization;

namespace MelmeVel.DLIDLib.Military
{
    public sealed partial class NextGenUSID
    {
        /// <summary>
        /// Parses a next-generation uniformed services ID barcode (160 characters, marker "AH01"): the marker (4),
        /// sponsor flag (1, S for the sponsor's own card), person designator (9), name (27, family name first),
        /// DEERS dependent suffix (2), height (3), weight (3), hair colour (3), eye colour (3), birth date (8, yyyyMMdd),
        /// form number (6), issue date (8), expiration date (8), security code (1), sponsor category code (1),
        /// status (6), branch (5), rank (6), pay grade (4), Geneva conventions category (3), blood type (3),
        /// direct care, CHAMPUS, commissary, MWR and exchange flags (1 each), CHAMPUS effective and expiration dates
        /// (8 each, blank when absent), reserved (18).
        /// </summary>
        internal NextGenUSID(string data)
        {
            // The exact length check guarantees that every fixed-width read below has its
            // characters.
            if (data == null || data.Length != 160 || !data.StartsWith("AH01", StringComparison.Ordinal))
            {
                throw new InvalidFormatException("A next-generation uniformed services ID barcode has 160 characters and begins with AH01.");
            }
            // The four-character marker is cut off here, so the first read is the sponsor flag.
            DataReader = new TrackDataParser(data.Substring(4));
            try
            {
                // Only an exact "S" marks a sponsor. A blank or any other character reads as
                // false.
                SponsorFlag = DataReader.EatChars(1) == "S";
                Pdi = DataReader.EatChars(9).Trim();
                FullName = DataReader.EatChars(27).Trim();
                PersonName = Name.CreateFromSource(FullName, Issuer.USStateDepartment, SourceFormat.PDF417, 1, 0);
                DdsCode = DataReader.EatChars(2);
                HeightValue = new Height(DataReader.EatChars(3).Trim());
                WeightValue = new Weight(DataReader.EatChars(3).Trim(), Mode.lb);
                HairColorValue = AgeCalculator.ToHairColor(DataReader.EatChars(3));
                EyeColorValue = AgeCalculator.ToEyeColor(DataReader.EatChars(3));
                // A blank birth or issue date becomes default(DateTime), which is
                // DateTime.MinValue. A blank expiration date becomes DateTime.MaxValue instead, so
                // that card never reads as expired.
                BirthdateValue = ReadDate(DataReader.EatChars(8)).GetValueOrDefault();
                FormNumberValue = DataReader.EatChars(6).TrimEnd();
                IssueDateValue = ReadDate(DataReader.EatChars(8)).GetValueOrDefault();
                ExpirationDateValue = ReadDate(DataReader.EatChars(8)) ?? DateTime.MaxValue;
                SecurityCodeValue = DataReader.EatChars(1);
                SccValue = DataReader.EatChars(1);
                StatusValue = DataReader.EatChars(6).TrimEnd();
                BranchValue = DataReader.EatChars(5).TrimEnd();
                RankValue = DataReader.EatChars(6).TrimEnd();
                PayGradeValue = DataReader.EatChars(4).TrimEnd();
                GccValue = DataReader.EatChars(3).TrimEnd();
                BloodTypeValue = DataReader.EatChars(3).TrimEnd();
                DirectCareFlagValue = DataReader.EatChars(1);
                ChampusFlagValue = DataReader.EatChars(1);
                CommissaryFlagValue = DataReader.EatChars(1);
                MwrFlagValue = DataReader.EatChars(1);
                ExchangeFlagValue = DataReader.EatChars(1);
                // The CHAMPUS dates are kept nullable and stay null when blank.
                ChampusEffectiveDateValue = ReadDate(DataReader.EatChars(8));
                ChampusExpirationDateValue = ReadDate(DataReader.EatChars(8));
                ReservedField = DataReader.ParseData;
            }
            catch (ArgumentException ex)
            {
                // Only ArgumentException is translated here. A FormatException from a non-blank,
                // malformed date is not an ArgumentException and passes through.
                throw new InvalidFormatException("The uniformed services ID barcode is not valid: " + ex.Message);
            }
        }

        /// <summary>The person designator identifier.</summary>
        public string IdNumber
        {
            get
            {
                return Pdi;
            }
        }

        /// <summary>
        /// Returns null for an empty or all-space field. Otherwise the untrimmed text must match
        /// yyyyMMdd exactly, or ParseExact throws FormatException.
        /// </summary>
        private static DateTime? ReadDate(string text)
        {
            if (string.IsNullOrEmpty(text.Trim()))
            {
                return null;
            }
            return DateTime.ParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture);
        }
    }
}
