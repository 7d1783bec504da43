using System;
using App.DriverLicensing;

namespace MelmeVel.DLIDLib.Military
{
    public sealed partial class MilitaryID_CAC
    {
        /// <summary>
        /// Parses the PDF417 barcode of a Common Access Card (88 characters, 89 with a middle initial):
        /// version (1), person designator (6, base 32), person designator type (1), EDIPI (7, base 32), first name (20),
        /// [middle initial (1)], last name (26), birth date (4), personnel category (1), branch (1),
        /// entitlement condition (2), rank (6), pay plan (2), pay grade (2), issue date (4), expiration date (4),
        /// card instance (1). Dates are base-32 day counts from 1 January 1000.
        /// </summary>
        internal MilitaryID_CAC( String data )
        {
            // Every later field sits at a fixed offset, so only these two lengths are accepted. 89
            // means the one-character middle initial is present; any other length would shift
            // every field after the first name.
            if (data == null || (data.Length != 88 && data.Length != 89))
                throw new InvalidFormatException( "A Common Access Card barcode has 88 or 89 characters." );

            // The reader only moves forward, so the order of the reads below is the field layout.
            // Reordering or resizing one read misplaces every later field.
            TrackDataParser reader = new TrackDataParser( data );
            try
            {
                this.m_cVersion = reader.EatChar();
                // The decoded number is left-padded to nine digits, e.g. 12345 becomes
                // "000012345"; the EDIPI below is not padded.
                this.m_szPDI = NextGenCAC.DecodeBase32Checked( reader.EatChars( 6 ) ).ToString( Defaults.Culture ).PadLeft( 9, '0' );
                this.m_cPDTC = reader.EatChar();
                this.m_szEDIPI = NextGenCAC.DecodeBase32Checked( reader.EatChars( 7 ) ).ToString( Defaults.Culture );
                String firstName = reader.EatChars( 20 ).Trim();
                // Null rather than empty when the 88-character layout has no middle-initial slot.
                String middleName = data.Length == 89 ? reader.EatChars( 1 ).Trim() : null;
                String lastName = reader.EatChars( 26 ).Trim();
                this.m_Name = new UnitNormalization.Name( firstName, middleName, lastName );
                this.m_dtBirthdate = NextGenCAC.DecodeBase32CheckedDate( reader.EatChars( 4 ) );
                this.m_szPCC = reader.EatChars( 1 );
                this.m_szBranch = reader.EatChars( 1 );
                this.m_szPECT = reader.EatChars( 2 );
                this.m_szRank = reader.EatChars( 6 ).Trim();
                this.m_szPPC = reader.EatChars( 2 );
                this.m_szPPGC = reader.EatChars( 2 );
                this.m_dtIssueDate = NextGenCAC.DecodeBase32CheckedDate( reader.EatChars( 4 ) );
                this.m_dtExpirationDate = NextGenCAC.DecodeBase32CheckedDate( reader.EatChars( 4 ) );
                this.m_cInstance = reader.EatChar();
            }
            catch (OverflowException ex)
            {
                // Only OverflowException is converted here; any other exception from the decoders
                // or the reader propagates unchanged.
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
