using System;
using App.DriverLicensing;

namespace MelmeVel.DLIDLib.Military
{
    public sealed partial class NextGenCAC
    {
        /// <summary>
        /// Parses a next-generation Common Access Card barcode (99 characters, marker "AH02"): the marker (4), then
        /// person designator (7, base 32), person designator type (1), EDIPI (7, base 32), first name (20), last name (26),
        /// birth date (4), personnel category (1), branch (1), entitlement condition (2), rank (6), pay plan (2),
        /// pay grade (2), issue date (4), expiration date (4), card instance (1), reserved (7).
        /// </summary>
        internal NextGenCAC( String data )
        {
            // The length and marker check comes first so every fixed-width read below has its
            // characters; the widths in the summary add up to 99.
            if (data == null || data.Length != 99 || !data.StartsWith( "AH02", StringComparison.Ordinal ))
                throw new InvalidFormatException( "A next-generation Common Access Card barcode has 99 characters and begins with AH02." );

            TrackDataParser reader = new TrackDataParser( data );
            try
            {
                // Only "AH0" is skipped here. The fourth marker character is kept as the version,
                // so it is '2' on every card that gets this far.
                reader.EatChars( 3 );
                this.m_cVersion = reader.EatChar();
                // The designator is zero-padded to nine digits, e.g. a decoded 1234567 becomes
                // "001234567". The EDIPI below gets no padding.
                this.m_szPDI = DecodeBase32Checked( reader.EatChars( 7 ) ).ToString( Defaults.Culture ).PadLeft( 9, '0' );
                this.m_cPDTC = reader.EatChar();
                this.m_szEDIPI = DecodeBase32Checked( reader.EatChars( 7 ) ).ToString( Defaults.Culture );
                String firstName = reader.EatChars( 20 ).Trim();
                String lastName = reader.EatChars( 26 ).Trim();
                this.m_Name = new UnitNormalization.Name( firstName, lastName );
                this.m_dtBirthdate = DecodeBase32CheckedDate( reader.EatChars( 4 ) );
                this.m_szPCC = reader.EatChars( 1 );
                this.m_szBranch = reader.EatChars( 1 );
                this.m_szPECT = reader.EatChars( 2 );
                this.m_szRank = reader.EatChars( 6 ).Trim();
                this.m_szPPC = reader.EatChars( 2 );
                this.m_szPPGC = reader.EatChars( 2 );
                this.m_dtIssueDate = DecodeBase32CheckedDate( reader.EatChars( 4 ) );
                this.m_dtExpirationDate = DecodeBase32CheckedDate( reader.EatChars( 4 ) );
                this.m_cInstance = reader.EatChar();
            }
            catch (OverflowException ex)
            {
                // Only overflow from the checked base-32 decoding is turned into an invalid-format
                // error; other exceptions pass through unchanged.
                throw new InvalidFormatException( "The Common Access Card barcode holds an invalid base-32 value: " + ex.Message );
            }
        }

        /// <summary>The person designator identifier.</summary>
        public String IdNumber
        {
            get { return (this.m_szPDI); }
        }
    }
}
