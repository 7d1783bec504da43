/*
 * A version-3 record type that adds no behavior to DLID_PDF2 beyond fixing the version at 3. Its
 * version overload lets later versions reuse this constructor chain.
 */
namespace MelmeVel.DLIDLib.AAMVA
{
    using App.DriverLicensing;
    using MelmeVel.DLIDLib;
    using MelmeVel.DLIDLib.UnitNormalization;
    using System.Runtime.CompilerServices;

    public class DLID_PDF3 : DLID_PDF2
    {
        [SpecialName]
        private Name cachedName;

        internal DLID_PDF3(string data) : base(data, 3)
        {
        }

        internal DLID_PDF3(string data, byte version) : base(data, version)
        {
        }

        internal DLID_PDF3(DlidHeader header, string data) : base(header, data)
        {
        }
    }
}
