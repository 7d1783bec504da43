/*
 * Base for US-marked Teslin cards. It adds benefit flags, CHAMPUS dates, a Geneva Conventions
 * code, blood type and a sponsor record. ParseUS builds the version 1, 2 or 3 subclass, and those
 * constructors read the sponsor-dependent fields after this class's marker check. ReadFields
 * consumes a fixed block of five one-character flags followed by two 9-character dates.
 */
using System;
using App.DriverLicensing;

namespace MelmeVel.DLIDLib.Military
{
    public abstract class MilitaryID_TeslinUS : MilitaryID_Teslin
    {
        internal String directCareFlag;
        internal String champusFlag;
        internal String commissaryFlag;
        internal String mwrFlag;
        internal String exchangeFlag;
        /// <summary>
        /// Null when the card's date text matches the placeholder checked in ReadFields.
        /// </summary>
        internal DateTime? champusEffectiveDate;
        internal DateTime? champusExpirationDate;
        internal String genevaConventionsCode;
        internal String bloodType;
        /// <summary>
        /// Filled only for non-sponsor cards, by the version subclasses.
        /// </summary>
        internal Sponsor sponsor;

        /// <summary>
        /// Throws InvalidFormatException, with the marker formatted into the message, when the
        /// marker does not start with the US marker. The base has already read the common fields by
        /// then.
        /// </summary>
        internal MilitaryID_TeslinUS( JurisdictionSubfile header, String data ) : base( header, data )
        {
            if (!this.cardHeader.Marker.StartsWith( StringTable.GetString( 11228 ) ))
                throw new InvalidFormatException( String.Format( Defaults.Culture, StringTable.GetString( 12059 ), this.cardHeader.Marker ) );
        }

        public String DirectCareFlag
        {
            get { return (this.directCareFlag); }
        }

        public String CHAMPUSFlag
        {
            get { return (this.champusFlag); }
        }

        public String CommissaryFlag
        {
            get { return (this.commissaryFlag); }
        }

        public String MWRFlag
        {
            get { return (this.mwrFlag); }
        }

        public String ExchangeFlag
        {
            get { return (this.exchangeFlag); }
        }

        public DateTime? CHAMPUSEffectiveDate
        {
            get { return (this.champusEffectiveDate); }
        }

        public DateTime? CHAMPUSExpirationDate
        {
            get { return (this.champusExpirationDate); }
        }

        public String GenevaConventionsCode
        {
            get { return (this.genevaConventionsCode); }
        }

        public String BloodType
        {
            get { return (this.bloodType); }
        }

        public Sponsor Sponsor
        {
            get { return (this.sponsor); }
        }

        /// <summary>
        /// Same version dispatch as Parse for US cards, but the header is built from the whole text
        /// rather than its first 9 characters.
        /// </summary>
        internal static MilitaryID_TeslinUS ParseUS( String data )
        {
            if (data.Length <= 9 || !data.StartsWith( StringTable.GetString( 11228 ) ))
                throw new InvalidFormatException( StringTable.GetString( 11408 ) );

            JurisdictionSubfile header = new JurisdictionSubfile( data );
            MilitaryID_TeslinUS result;

            switch( header.Version )
            {
                case 1:
                    result = new MilitaryID_TeslinUS1( header, data );
                    break;
                case 2:
                    result = new MilitaryID_TeslinUS2( header, data );
                    break;
                case 3:
                    result = new MilitaryID_TeslinUS3( header, data );
                    break;
                default:
                    throw new InvalidFormatException( StringTable.GetString( 11951 ) + header.Version.ToString() );
            }
            return( result );
        }

        /// <summary>
        /// Reads 5 + 9 + 9 = 23 characters; each flag is kept as a raw one-character string.
        /// </summary>
        internal override void ReadFields( TrackDataParser parser )
        {
            this.directCareFlag = parser.EatChars( 1 );
            this.champusFlag = parser.EatChars( 1 );
            this.commissaryFlag = parser.EatChars( 1 );
            this.mwrFlag = parser.EatChars( 1 );
            this.exchangeFlag = parser.EatChars( 1 );

            String dateText = parser.EatChars(9);

            // Trailing spaces are trimmed only for the placeholder comparison. ParseExact gets the
            // untrimmed text and throws FormatException when it does not match the format; the
            // null provider makes it use the current culture.
            if (String.CompareOrdinal( dateText.TrimEnd(), StringTable.GetString( 12050 ) ) != 0)
                this.champusEffectiveDate = DateTime.ParseExact( dateText, StringTable.GetString( 11476 ), null );

            dateText = parser.EatChars( 9 );

            if (String.CompareOrdinal( dateText.TrimEnd(), StringTable.GetString( 12050 ) ) != 0)
                this.champusExpirationDate = DateTime.ParseExact( dateText, StringTable.GetString( 11476 ), null );
        }
    }
}
