/*
 * A version-8 record type that adds nothing to DLID_PDF7 except passing 8 as the version; its
 * version overload serves subclasses.
 */
namespace MelmeVel.DLIDLib.AAMVA
{
    using App.DriverLicensing;
    using MelmeVel.DLIDLib;

    public class DLID_PDF8 : DLID_PDF7
    {
        internal DLID_PDF8(string data) : base(data, 8)
        {
        }

        internal DLID_PDF8(string data, byte version) : base(data, version)
        {
        }

        internal DLID_PDF8(DlidHeader header, string data) : base(header, data)
        {
        }
    }
}
