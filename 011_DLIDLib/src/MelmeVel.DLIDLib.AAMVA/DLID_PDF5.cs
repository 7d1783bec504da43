/*
 * Adds the version-5 "under age until" dates, looked up by an age of 18, 19 or 21.
 */
namespace MelmeVel.DLIDLib.AAMVA
{
    using App.DriverLicensing;
    using MelmeVel.DLIDLib;
    using MelmeVel.DLIDLib.UnitNormalization;
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    using System;
    using System.Runtime.CompilerServices;

    public class DLID_PDF5 : DLID_PDF4
    {
        internal DLID_PDF5(string data) : base(data, 5)
        {
        }

        internal DLID_PDF5(string data, byte version) : base(data, version)
        {
        }

        internal DLID_PDF5(DlidHeader header, string data) : base(header, data)
        {
        }

        [IndexerName("UnderAgeUntil")]
        public DateTime? this[int Age]
        {
            get
            {
                int age = Age;
                // Only 18, 19 and 21 (0x12, 0x13, 0x15) are accepted; any other age throws
                // ArgumentException before any lookup.
                if ((age != 0x12) && (age != 0x13))
                {
                    int num2 = Age;
                    if (num2 != 0x15)
                    {
                        throw new ArgumentException(StringTable.GetString(0x1628));
                    }
                }
                // Interaction.Switch returns the value paired with the first true condition, so
                // Age 19 selects the second element name. The check above guarantees that one
                // condition is true.
                return this.FindDate(Conversions.ToString(Interaction.Switch(new object[] { 
                    (Age == 0x12), StringTable.GetString(0x1613), (Age == 0x13), StringTable.GetString(0x161a), (Age == 0x15), StringTable.GetString(0x1621)
                 })));
            }
        }
    }
}
