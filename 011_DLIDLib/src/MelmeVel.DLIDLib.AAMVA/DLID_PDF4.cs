/*
 * Adds version-4 elements to the DLID_PDF3 chain: compliance type, hazmat and card revision dates,
 * a limited-duration flag and per-part name truncation. Every value is read and converted again on
 * each access.
 */
namespace MelmeVel.DLIDLib.AAMVA
{
    using App.DriverLicensing;
    using MelmeVel.DLIDLib;
    using MelmeVel.DLIDLib.UnitNormalization;
    using System;
    using System.Runtime.CompilerServices;

    public class DLID_PDF4 : DLID_PDF3
    {
        [SpecialName]
        private Name cachedName;

        internal DLID_PDF4(string data) : base(data, 4)
        {
        }

        internal DLID_PDF4(string data, byte version) : base(data, version)
        {
        }

        internal DLID_PDF4(DlidHeader header, string data) : base(header, data)
        {
        }

        public ComplianceType ComplianceType
        {
            get
            {
                return AgeCalculator.ToComplianceType(this.FindElement(new string[] { StringTable.GetString(0x15cd) }));
            }
        }

        public DateTime? HazmatExpirationDate
        {
            get
            {
                return this.FindDate(StringTable.GetString(0x15d4));
            }
        }

        public DateTime? CardRevisionDate
        {
            get
            {
                string str = StringTable.GetString(0x15db);
                DateTime? nullable = this.FindDate(str);
                if (nullable.HasValue)
                {
                    return nullable;
                }
                Issuer issuer = this.Issuer;
                // Only for Michigan, and only when the standard element yields no date, is a value
                // taken from an element in another subfile. For other issuers the null is returned
                // as is.
                if ((issuer == Issuer.Michigan) && !string.IsNullOrEmpty(str = this.FindSubfileElement(StringTable.GetString(0x15e2), new string[] { StringTable.GetString(0x15e7) })))
                {
                    DateTime time;
                    // A leading marker is removed by dropping the first four characters before
                    // parsing.
                    if (str.StartsWith(StringTable.GetString(0x15ee)))
                    {
                        str = str.Substring(4);
                    }
                    // DateTime.TryParse uses the current culture, and a value that fails to parse
                    // leaves the result null.
                    if (DateTime.TryParse(str, out time))
                    {
                        return new DateTime?(time);
                    }
                }
                return nullable;
            }
        }

        public OptionalYesNo LimitedDurationDocument
        {
            get
            {
                return AgeCalculator.ToOptionalYesNo(this.FindElement(new string[] { StringTable.GetString(0x15f7) }), new string[0]);
            }
        }

        [IndexerName("IsNameTruncated")]
        public NameTruncation this[NameParts NamePart]
        {
            get
            {
                NameTruncation none = NameTruncation.None;
                // NamePart is a flag set, and each requested part ORs its truncation value into
                // the result. So LastName | FirstName combines both elements, and passing no parts
                // gives NameTruncation.None.
                if ((NamePart & NameParts.LastName) != 0)
                {
                    none |= AgeCalculator.ToNameTruncation(this.FindElement(new string[] { StringTable.GetString(0x15fe) }));
                }
                if ((NamePart & NameParts.FirstName) != 0)
                {
                    none |= AgeCalculator.ToNameTruncation(this.FindElement(new string[] { StringTable.GetString(0x1605) }));
                }
                if ((NamePart & NameParts.MiddleName) != 0)
                {
                    none |= AgeCalculator.ToNameTruncation(this.FindElement(new string[] { StringTable.GetString(0x160c) }));
                }
                return none;
            }
        }
    }
}
