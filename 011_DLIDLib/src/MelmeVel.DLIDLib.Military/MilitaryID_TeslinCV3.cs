/*
 * Concrete CV version 3 card whose constructor, after all base constructors, reads sponsor-only
 * trailing fields from the shared field reader.
 */
using System;
using App.DriverLicensing;

namespace MelmeVel.DLIDLib.Military
{
    public sealed class MilitaryID_TeslinCV3 : MilitaryID_TeslinCV
    {
        internal MilitaryID_TeslinCV3( JurisdictionSubfile header, String data ) : base( header, data )
        {
            this.ReadTrailingFields();
        }

        #region Members

        /// <summary>
        /// Sponsor cards consume 4 + 3 + 3 + 35 = 45 characters in this order; non-sponsor cards
        /// read nothing here and leave these fields unchanged.
        /// </summary>
        internal void ReadTrailingFields()
        {
            if (this.isSponsor)
            {
                this.payGrade = this.fieldReader.EatChars( 4 );
                this.gcc = this.fieldReader.EatChars( 3 );
                this.bloodType = this.fieldReader.EatChars( 3 );
                this.trailer = this.fieldReader.EatChars(35);
            }
        }

        #endregion
    }
}
