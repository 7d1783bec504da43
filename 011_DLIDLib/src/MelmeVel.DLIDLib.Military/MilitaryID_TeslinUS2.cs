/*
 * Version 2 US card that adds a pay grade ahead of the version 1 sponsor fields.
 */
using System;
using App.DriverLicensing;

namespace MelmeVel.DLIDLib.Military
{
    public class MilitaryID_TeslinUS2 : MilitaryID_TeslinUS1
    {
        internal String payGrade;

        internal MilitaryID_TeslinUS2( JurisdictionSubfile header, String data ) : base( header, data )
        {
            if (this.GetType() == typeof( MilitaryID_TeslinUS2 ))
                this.ReadSponsorFields();
        }

        public String PayGrade
        {
            get { return (this.payGrade); }
        }

        /// <summary>
        /// Sponsors consume 4 + 3 + 3 = 10 characters: the pay grade here, then Geneva code and
        /// blood type through the version 1 method. Non-sponsors on version 2 or later get a
        /// Sponsor record instead.
        /// </summary>
        internal override void ReadSponsorFields()
        {
            if (this.isSponsor)
            {
                this.payGrade = this.fieldReader.EatChars( 4 ).TrimEnd();
                base.ReadSponsorFields();
            }
            else if (this.cardHeader.Version >= 2)
            {
                this.sponsor = new Sponsor( this.cardHeader, this.fieldReader );
            }
        }
    }
}
