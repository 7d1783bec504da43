/*
 * A version-9 record type that adds nothing to DLID_PDF8 except passing 9 as the version; its
 * version overload serves subclasses.
 */
namespace MelmeVel.DLIDLib.AAMVA
{
    using App.DriverLicensing;
    using MelmeVel.DLIDLib;

    public class DLID_PDF9 : DLID_PDF8
    {
        internal DLID_PDF9(string data) : base(data, 9)
        {
        }

        internal DLID_PDF9(string data, byte version) : base(data, version)
        {
        }

        internal DLID_PDF9(DlidHeader header, string data) : base(header, data)
        {
        }
    }
}
