/*
 * A version-6 record type that adds nothing to DLID_PDF5 except passing 6 as the version; its
 * version overload serves subclasses.
 */
namespace MelmeVel.DLIDLib.AAMVA
{
    using App.DriverLicensing;
    using MelmeVel.DLIDLib;

    public class DLID_PDF6 : DLID_PDF5
    {
        internal DLID_PDF6(string data) : base(data, 6)
        {
        }

        internal DLID_PDF6(string data, byte version) : base(data, version)
        {
        }

        internal DLID_PDF6(DlidHeader header, string data) : base(header, data)
        {
        }
    }
}
