/*
 * Base for CV-marked Teslin cards. It adds pay grade, GCC and blood type values, checks the header
 * marker after the base constructor has already parsed the data, and reads a 23-character prefix
 * block in ReadFields.
 */
using System;
using App.DriverLicensing;

namespace MelmeVel.DLIDLib.Military
{
    public abstract class MilitaryID_TeslinCV : MilitaryID_Teslin
    {
        internal String prefixText;
        internal String payGrade;
        internal String gcc;
        internal String bloodType;
        internal String trailer;

        /// <summary>
        /// The base constructor, including ReadCommonFields, runs before this check, so a wrong
        /// marker is rejected only after the common fields were read.
        /// </summary>
        internal MilitaryID_TeslinCV( JurisdictionSubfile header, String data ) : base( header, data )
        {
            if (!header.Marker.StartsWith( StringTable.GetString( 11237 ) ))
                throw new InvalidFormatException( String.Format( Defaults.Culture, StringTable.GetString( 11727 ), header.Marker ) );
        }

        public String PayGrade
        {
            get { return (this.payGrade); }
        }

        public String GCC
        {
            get { return (this.gcc); }
        }

        public String BloodType
        {
            get { return (this.bloodType); }
        }

        /// <summary>
        /// Unlike Parse, this builds the header from the whole text, and it accepts only version 3.
        /// </summary>
        internal static MilitaryID_TeslinCV ParseCV( String data )
        {
            if (data.Length <= 9 || !data.StartsWith( StringTable.GetString( 11237 ) ))
                throw new InvalidFormatException( StringTable.GetString( 11408 ) );

            JurisdictionSubfile header = new JurisdictionSubfile( data );
            MilitaryID_TeslinCV result;

            switch( header.Version )
            {
                case 3:
                    result = new MilitaryID_TeslinCV3( header, data );
                    break;
                default:
                    throw new InvalidFormatException( StringTable.GetString( 11628 ) + header.Version.ToString() );
            }
            return( result );
        }

        #region Overrides

        internal override void ReadFields( TrackDataParser parser )
        {
            // The whole 23-character block is kept as one string without trimming.
            this.prefixText = parser.EatChars( 23 );
        }

        #endregion
    }
}
