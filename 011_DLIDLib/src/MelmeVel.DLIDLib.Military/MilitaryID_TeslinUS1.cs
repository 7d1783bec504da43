/*
 * Version 1 US card. It reads the sponsor fields itself only when it is the exact runtime type, so
 * derived versions read them once, from their own constructors.
 */
using System;
using App.DriverLicensing;

namespace MelmeVel.DLIDLib.Military
{
    public class MilitaryID_TeslinUS1 : MilitaryID_TeslinUS
    {
        internal MilitaryID_TeslinUS1( JurisdictionSubfile header, String data ) : base( header, data )
        {
            if (this.GetType() == typeof( MilitaryID_TeslinUS1 ))
                this.ReadSponsorFields();
        }

        /// <summary>
        /// Sponsors get Geneva code and blood type, 3 characters each and trimmed. Non-sponsors on
        /// version 1 cards get a Sponsor read from the remaining fields.
        /// </summary>
        internal virtual void ReadSponsorFields()
        {
            if (this.isSponsor)
            {
                this.genevaConventionsCode = this.fieldReader.EatChars( 3 ).TrimEnd();
                this.bloodType = this.fieldReader.EatChars( 3 ).TrimEnd();
            }
            else if (this.cardHeader.Version == 1)
            {
                this.sponsor = new Sponsor( this.cardHeader, this.fieldReader );
            }
        }
    }
}
