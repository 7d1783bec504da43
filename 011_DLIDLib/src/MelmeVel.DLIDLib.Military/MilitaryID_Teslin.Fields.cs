using System;
using System.Globalization;
using App.DriverLicensing;

namespace MelmeVel.DLIDLib.Military
{
    public abstract partial class MilitaryID_Teslin
    {
        /// <summary>
        /// Reads the fields every Teslin card holds, in this order and width: name (27, family name first),
        /// person designator (9), family sequence number (2), DEERS dependent suffix (2), height (3, feet and inches),
        /// weight (3, pounds), hair colour (3), eye colour (3), birth date (9, ddMMMyyyy), form number (6),
        /// issue date (9), expiration date (9, NONE when indefinite), security code (1), sponsor category code (1),
        /// status (6), branch (5), rank (6); then the fields of the card type (<see cref="ReadFields"/>).
        /// Bit 0 of the header flags marks the sponsor's own card.
        /// </summary>
        internal void ReadCommonFields()
        {
            // The common fields take 104 characters from this reader; ReadFields then continues
            // from that position.
            TrackDataParser reader = this.fieldReader;
            // Flags 0x01 or 0x03 mark a sponsor card; 0x02 does not.
            this.isSponsor = (this.cardHeader.Flags & 1) != 0;
            // The 27 characters are passed untrimmed, together with the header version.
            this.name = UnitNormalization.Name.CreateFromSource( reader.EatChars( 27 ), Issuer.USStateDepartment, SourceFormat.PDF417, this.cardHeader.Version, 0 );
            this.pdi = reader.EatChars( 9 ).Trim();
            this.fsn = reader.EatChars( 2 );
            this.dds = reader.EatChars( 2 );
            this.height = ReadHeight( reader.EatChars( 3 ) );
            this.weight = ReadWeight( reader.EatChars( 3 ) );
            this.hairColor = AgeCalculator.ToHairColor( reader.EatChars( 3 ) );
            this.eyeColor = AgeCalculator.ToEyeColor( reader.EatChars( 3 ) );
            // A text that matches neither the sentinel nor the date pattern makes ParseExact throw
            // FormatException, which is not caught here.
            this.birthdate = ReadDate( reader.EatChars( 9 ) );
            this.formNumber = reader.EatChars( 6 ).TrimEnd();
            this.issueDate = ReadDate( reader.EatChars( 9 ) );
            this.expirationDate = ReadDate( reader.EatChars( 9 ) );
            this.securityCode = reader.EatChars( 1 );
            this.scc = reader.EatChars( 1 );
            this.status = reader.EatChars( 6 ).TrimEnd();
            this.branch = reader.EatChars( 5 ).TrimEnd();
            this.rank = reader.EatChars( 6 ).TrimEnd();
            this.ReadFields( reader );
        }

        /// <summary>The person designator identifier.</summary>
        public String IdNumber
        {
            get { return (this.pdi); }
        }

        /// <summary>
        /// The sentinel is compared after TrimEnd, while the pattern is matched against the
        /// untrimmed text. The sentinel maps to DateTime.MaxValue, so it compares later than every
        /// real date.
        /// </summary>
        private static DateTime ReadDate( String text )
        {
            if (String.CompareOrdinal( text.TrimEnd(), StringTable.GetString( 12050 ) ) == 0)
                return (DateTime.MaxValue);
            return (DateTime.ParseExact( text, StringTable.GetString( 11476 ), CultureInfo.InvariantCulture ));
        }

        /// <summary>
        /// Only ArgumentException maps to Invalid, so a bad height does not abort the card; any
        /// other exception propagates. ReadWeight follows the same rule.
        /// </summary>
        private static UnitNormalization.Height ReadHeight( String text )
        {
            try
            {
                return (new UnitNormalization.Height( text.Trim() ));
            }
            catch (ArgumentException)
            {
                return (UnitNormalization.Height.Invalid);
            }
        }

        private static UnitNormalization.Weight ReadWeight( String text )
        {
            try
            {
                return (new UnitNormalization.Weight( text.Trim(), Mode.lb ));
            }
            catch (ArgumentException)
            {
                return (UnitNormalization.Weight.Invalid);
            }
        }
    }
}
