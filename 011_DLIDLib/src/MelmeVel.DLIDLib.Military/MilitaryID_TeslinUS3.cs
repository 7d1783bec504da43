/*
 * Version 3 US card; only its own constructor reads the sponsor fields, through the version 2
 * method.
 */
using System;
using App.DriverLicensing;

namespace MelmeVel.DLIDLib.Military
{
    public sealed class MilitaryID_TeslinUS3 : MilitaryID_TeslinUS2
    {
        internal MilitaryID_TeslinUS3( JurisdictionSubfile header, String data ) : base( header, data )
        {
            base.ReadSponsorFields();
        }
    }
}
