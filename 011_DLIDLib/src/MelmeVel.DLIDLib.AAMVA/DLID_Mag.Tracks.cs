using System;
using System.Collections.Generic;
using System.Globalization;
using App.DriverLicensing;
using MelmeVel.DLIDLib.UnitNormalization;

namespace MelmeVel.DLIDLib.AAMVA
{
    public sealed partial class DLID_Mag
    {
        #region "Construction"

        /// <summary>
        /// Parses the tracks of an AAMVA magnetic stripe, as a reader delivers them one after the other:
        /// track 1 (%...?), track 2 (;...?) and track 3 (%, #, + or &amp; ...?), each optionally followed by its LRC.
        /// Track 2 (issuer, ID number, expiration and birth dates) is required.
        /// </summary>
        /// <param name="data">The raw track data.</param>
        internal DLID_Mag(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                throw new InvalidFormatException("No magnetic stripe data.");
            }
            string track1 = null, track2 = null, track3 = null;
            foreach (string track in SplitTracks(data))
            {
                // A track starting with ';' or '@' always becomes track 2, and a later one
                // replaces an earlier one. A '%' track counts as track 1 only if it comes before
                // any track 2 and no track 1 has been seen. Anything else goes to track 3,
                // including a second '%' track.
                if (track[0] == ';' || track[0] == '@')
                {
                    track2 = track;
                }
                else if (track2 == null && track1 == null && track[0] == '%')
                {
                    track1 = track;
                }
                else
                {
                    track3 = track;
                }
            }
            if (track2 == null)
            {
                throw new InvalidFormatException("The magnetic stripe data has no track 2.");
            }
            try
            {
                // Track 2 is parsed first because tracks 1 and 3 are built from the parsed track
                // 2.
                Track2 = new AamvaSubfileParser(track2);
                tracksRead = Tracks.Track2;
                if (track1 != null)
                {
                    Track1 = new SubfileParser(track1, Track2);
                    tracksRead |= Tracks.Track1;
                }
                if (track3 != null)
                {
                    Track3 = new DataRecord(track3, Track2);
                    tracksRead |= Tracks.Track3;
                }
            }
            catch (ArgumentException ex)
            {
                // Only ArgumentException and IndexOutOfRangeException from the parsers become
                // InvalidFormatException; other exceptions pass through unchanged.
                throw new InvalidFormatException("The magnetic stripe data is not AAMVA data: " + ex.Message);
            }
            catch (IndexOutOfRangeException ex)
            {
                throw new InvalidFormatException("The magnetic stripe data is not AAMVA data: " + ex.Message);
            }
            // The issuer is track 2's Version cast to Issuer. A value with no matching member
            // still casts without error.
            issuer = (Issuer)Track2.Version;
            // Order matters here. ReadExpirationDate needs birthdate for the 88 and 99 forms.
            // AdjustExpirationDate needs issuer, birthdate and the parsed expiration.
            birthdate = ReadBirthdate();
            expirationDate = ReadExpirationDate();
            AdjustExpirationDate();
        }

        private static IEnumerable<string> SplitTracks(string data)
        {
            // CR and LF are removed first so that line breaks a reader puts between tracks do not
            // end up inside a track.
            string text = data.Replace("\r", string.Empty).Replace("\n", string.Empty);
            int start = 0;
            while (start < text.Length)
            {
                // A track runs up to the next '?' after its start. For example, "%AB?Z;12?" splits
                // into "%AB?Z" and ";12?", while "%AB?;12?" splits into "%AB?" and ";12?".
                int end = text.IndexOf('?', start);
                if (end < 0)
                {
                    throw new InvalidFormatException("A magnetic stripe track lacks its end sentinel.");
                }
                // An LRC character may follow the end sentinel unless the next track starts there.
                if (end + 1 < text.Length && Array.IndexOf(new[] { '%', ';', '#', '+', '&', '@' }, text[end + 1]) < 0)
                {
                    end++;
                }
                yield return text.Substring(start, end - start + 1);
                start = end + 1;
            }
        }

        private DateTime ReadBirthdate()
        {
            DateTime date;
            // The three fields together must read as eight digits in yyyyMMdd form. Anything else
            // yields MinValue, which later code treats as unread.
            string text = Track2.SubfileOffset + Track2.SubfileLength + Track2.FieldLength;
            if (DateTime.TryParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return date;
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// The YYMM expiration field: MM 77 means no expiration, 88 the end of the birth month after YY,
        /// 99 the birthday in YY; AdjustExpirationDate then sets the issuer's day.
        /// </summary>
        private DateTime ReadExpirationDate()
        {
            int year, month;
            if (!int.TryParse(Track2.DataElementCount, NumberStyles.None, CultureInfo.InvariantCulture, out year) || !int.TryParse(Track2.DataElementLength, NumberStyles.None, CultureInfo.InvariantCulture, out month))
            {
                return DateTime.MinValue;
            }
            // Two-digit years use the invariant calendar's window. With its default maximum of
            // 2029, 29 maps to 2029 and 30 maps to 1930.
            year = CultureInfo.InvariantCulture.Calendar.ToFourDigitYear(year);
            switch (month)
            {
                case 77:
                    return DateTime.MaxValue;
                case 88:
                    // For example, YY 24 with a February birthday gives 28 February 2025. With no
                    // birthdate the result is MinValue.
                    return birthdate == DateTime.MinValue ? DateTime.MinValue : new DateTime(year + 1, birthdate.Month, DateTime.DaysInMonth(year + 1, birthdate.Month));
                case 99:
                    // The birthday is clamped to the month's length, so a 29 February birthday
                    // gives 28 February in a non-leap year.
                    return birthdate == DateTime.MinValue ? DateTime.MinValue : new DateTime(year, birthdate.Month, Math.Min(birthdate.Day, DateTime.DaysInMonth(year, birthdate.Month)));
            }
            if (month < 1 || month > 12)
            {
                return DateTime.MinValue;
            }
            // An ordinary month gives the 1st; AdjustExpirationDate moves the day afterwards.
            return new DateTime(year, month, 1);
        }

        #endregion

        #region "Track data"

        /// <summary>The holder's name (track 1, "FAMILY$GIVEN$MIDDLE").</summary>
        public override Name Name
        {
            get
            {
                // Built from track 1 on first read and then cached; Name.Empty means it has not
                // been built yet.
                if (name == Name.Empty && (tracksRead & Tracks.Track1) != 0 && !string.IsNullOrEmpty(Track1.FirstName))
                {
                    name = Name.CreateFromSource(Track1.FirstName, issuer, SourceFormat.MagStripe);
                }
                return name;
            }
        }

        /// <summary>The address: street lines and city from track 1, postal code from track 3.</summary>
        public override Address Address
        {
            get
            {
                if (address == Address.Empty && (tracksRead & Tracks.Track1) != 0)
                {
                    // Remainder holds street lines separated by '$'. Split always returns at least
                    // one element, so lines[0] exists. Lines beyond the second are dropped.
                    string[] lines = (Track1.Remainder ?? string.Empty).Split('$');
                    string zipCode = (tracksRead & Tracks.Track3) != 0 ? Track3.Identifier : null;
                    // Every issuer not mapped to Canada gets "USA".
                    string country = AgeCalculator.GetCountry(issuer) == MelmeVel.DLIDLib.Country.Canada ? "CAN" : "USA";
                    address = new Address(lines[0].Trim(), lines.Length > 1 ? lines[1].Trim() : null, Track1.LastName, Track1.Header, zipCode, country);
                }
                return address;
            }
        }

        /// <summary>The height (track 3, feet and inches as FII).</summary>
        public override Height Height
        {
            get
            {
                if (height == Height.Empty && (tracksRead & Tracks.Track3) != 0 && !string.IsNullOrEmpty(Track3.Category))
                {
                    // A parse failure caches Height.Invalid, so the field is not reparsed on later
                    // reads.
                    try
                    {
                        height = new Height(Track3.Category);
                    }
                    catch (ArgumentException)
                    {
                        height = Height.Invalid;
                    }
                    catch (FormatException)
                    {
                        height = Height.Invalid;
                    }
                }
                return height;
            }
        }

        /// <summary>The weight (track 3, pounds).</summary>
        public override Weight Weight
        {
            get
            {
                if (weight == Weight.Empty && (tracksRead & Tracks.Track3) != 0 && !string.IsNullOrEmpty(Track3.Series))
                {
                    try
                    {
                        // Track 3 weight is always read as pounds.
                        weight = new Weight(Track3.Series, Mode.lb);
                    }
                    catch (ArgumentException)
                    {
                        weight = Weight.Invalid;
                    }
                    catch (FormatException)
                    {
                        weight = Weight.Invalid;
                    }
                }
                return weight;
            }
        }

        /// <summary>The licence class (track 3).</summary>
        public override JurisdictionCodes JurisdictionVehicleClass
        {
            get
            {
                // Each code set is built once from its own track 3 field. Without track 3 it stays
                // Empty and is tested again on every read.
                if (jurisdictionCodes1 == JurisdictionCodes.Empty && (tracksRead & Tracks.Track3) != 0)
                {
                    jurisdictionCodes1 = new JurisdictionCodes(Track3.Sequence);
                }
                return jurisdictionCodes1;
            }
        }

        /// <summary>The restriction codes (track 3).</summary>
        public override JurisdictionCodes JurisdictionRestrictions
        {
            get
            {
                if (jurisdictionCodes2 == JurisdictionCodes.Empty && (tracksRead & Tracks.Track3) != 0)
                {
                    jurisdictionCodes2 = new JurisdictionCodes(Track3.Region);
                }
                return jurisdictionCodes2;
            }
        }

        /// <summary>The endorsement codes (track 3).</summary>
        public override JurisdictionCodes JurisdictionEndorsements
        {
            get
            {
                if (jurisdictionCodes3 == JurisdictionCodes.Empty && (tracksRead & Tracks.Track3) != 0)
                {
                    jurisdictionCodes3 = new JurisdictionCodes(Track3.Batch);
                }
                return jurisdictionCodes3;
            }
        }

        #endregion
    }
}
