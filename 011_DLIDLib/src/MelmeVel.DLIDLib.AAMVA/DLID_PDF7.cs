/*
 * A version-7 record type that adds nothing to DLID_PDF6 except passing 7 as the version; its
 * version overload serves subclasses.
 */
namespace MelmeVel.DLIDLib.AAMVA
{
    using App.DriverLicensing;
    using MelmeVel.DLIDLib;

    public class DLID_PDF7 : DLID_PDF6
    {
        internal DLID_PDF7(string data) : base(data, 7)
        {
        }

        internal DLID_PDF7(string data, byte version) : base(data, version)
        {
        }

        internal DLID_PDF7(DlidHeader header, string data) : base(header, data)
        {
        }
    }
}
