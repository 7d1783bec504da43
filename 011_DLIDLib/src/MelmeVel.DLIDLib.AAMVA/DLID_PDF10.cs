/*
 * A sealed version-10 record type that only fixes the version at 10 on top of DLID_PDF9.
 */
namespace MelmeVel.DLIDLib.AAMVA
{
    using App.DriverLicensing;
    using MelmeVel.DLIDLib;

    public sealed class DLID_PDF10 : DLID_PDF9
    {
        internal DLID_PDF10(string data) : base(data, 10)
        {
        }

        internal DLID_PDF10(DlidHeader header, string data) : base(header, data)
        {
        }
    }
}
