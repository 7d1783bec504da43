/*
 * Exposes the license and permit fields of a version-1 record. The base-class properties take the
 * license value first and use the permit value only when the license value is missing. Every
 * getter shown here reads through FindElement or FindDate on each access and stores nothing. The
 * Address getter first tests whether the mailing and residence addresses fill each other's gaps.
 * If they do, it merges them field by field with residence values winning; otherwise it returns
 * one whole address.
 */
namespace MelmeVel.DLIDLib.AAMVA
{
    using System;
    using System.Runtime.CompilerServices;
    using App.DriverLicensing;
    using MelmeVel.DLIDLib;
    using MelmeVel.DLIDLib.UnitNormalization;

    public sealed partial class DLID_PDF1 : DLID_PDF
    {
        [SpecialName]
        private JurisdictionCodes licenseVehicleClass;

        [SpecialName]
        private JurisdictionCodes licenseRestrictions;

        [SpecialName]
        private JurisdictionCodes licenseEndorsements;

        [SpecialName]
        private JurisdictionCodes permitVehicleClass;

        [SpecialName]
        private Address mailingAddress;

        [SpecialName]
        private Address residenceAddress;

        [SpecialName]
        private JurisdictionCodes permitRestrictions;

        [SpecialName]
        private JurisdictionCodes permitEndorsements;

        /// <summary>
        /// Fixes the version passed to the base class at 1.
        /// </summary>
        internal DLID_PDF1(string data) : base(data, 1)
        {
        }

        internal DLID_PDF1(DlidHeader header, string data) : base(header, data)
        {
        }

        public string MedicalCodes
        {
            get
            {
                return this.FindElement(new string[] { 
                    StringTable.GetString(0x14c4), ""
                 });
            }
        }

        public string LicenseIdNumber
        {
            get
            {
                return this.FindElement(new string[] { StringTable.GetString(0xf9c) });
            }
        }

        public DateTime? LicenseIssueDate
        {
            get
            {
                return this.FindDate(StringTable.GetString(0xfcd));
            }
        }

        public DateTime LicenseExpirationDate
        {
            get
            {
                DateTime? nullable = this.FindDate(StringTable.GetString(0xfd4));
                // A missing date comes back as DateTime.MinValue because this property is not
                // nullable, and ExpirationDate below relies on that sentinel to detect absence.
                if (!nullable.HasValue)
                {
                    return DateTime.MinValue;
                }
                return nullable.Value;
            }
        }

        public string PermitIdNumber
        {
            get
            {
                return this.FindElement(new string[] { StringTable.GetString(0x14f8) });
            }
        }

        public DateTime? PermitIssueDate
        {
            get
            {
                return this.FindDate(StringTable.GetString(0x14ff));
            }
        }

        public DateTime? PermitExpirationDate
        {
            get
            {
                return this.FindDate(StringTable.GetString(0x1506));
            }
        }

        public override string IdNumber
        {
            get
            {
                string licenseIdNumber = this.LicenseIdNumber;
                // IsNullOrEmpty treats an empty license number the same as an absent one, so a
                // record with an empty license element still yields the permit number.
                if (string.IsNullOrEmpty(licenseIdNumber))
                {
                    licenseIdNumber = this.PermitIdNumber;
                }
                return licenseIdNumber;
            }
        }

        public override DateTime? IssueDate
        {
            get
            {
                DateTime? licenseIssueDate = this.LicenseIssueDate;
                // The permit issue date is used only when the license issue date is null; if both
                // are null the result is null.
                if (!licenseIssueDate.HasValue)
                {
                    licenseIssueDate = this.PermitIssueDate;
                }
                return licenseIssueDate;
            }
        }

        public override DateTime ExpirationDate
        {
            get
            {
                DateTime licenseExpirationDate = this.LicenseExpirationDate;
                // MinValue here means there is no license date. With no license date and a permit
                // date present, the permit date is returned; with neither present, the result
                // stays DateTime.MinValue rather than null.
                if ((DateTime.Compare(licenseExpirationDate, DateTime.MinValue) == 0) && this.PermitExpirationDate.HasValue)
                {
                    licenseExpirationDate = this.PermitExpirationDate.Value;
                }
                return licenseExpirationDate;
            }
        }

        public override JurisdictionCodes JurisdictionVehicleClass
        {
            get
            {
                // JurisdictionCodes.Empty marks a missing license value, and only then is the
                // permit value returned, whatever it holds; restrictions and endorsements below
                // follow the same rule.
                if (this.LicenseJurisdictionVehicleClass != JurisdictionCodes.Empty)
                {
                    return this.LicenseJurisdictionVehicleClass;
                }
                return this.PermitJurisdictionVehicleClass;
            }
        }

        public override JurisdictionCodes JurisdictionRestrictions
        {
            get
            {
                if (this.LicenseJurisdictionRestrictions != JurisdictionCodes.Empty)
                {
                    return this.LicenseJurisdictionRestrictions;
                }
                return this.PermitJurisdictionRestrictions;
            }
        }

        public override JurisdictionCodes JurisdictionEndorsements
        {
            get
            {
                if (this.LicenseJurisdictionEndorsements != JurisdictionCodes.Empty)
                {
                    return this.LicenseJurisdictionEndorsements;
                }
                return this.PermitJurisdictionEndorsements;
            }
        }

        public override Address Address
        {
            get
            {
                // Complementary addresses are merged with residence fields preferred, which is why
                // the mailing address is passed first as the fallback.
                if (this.AreComplementary(this.MailingAddress, this.ResidenceAddress))
                {
                    return this.MergeAddresses(this.MailingAddress, this.ResidenceAddress);
                }
                Address mailingAddress = this.MailingAddress;
                // Otherwise the mailing address is kept unless it equals Address.Empty, or it
                // lacks Address1 while the residence has one. For example, a mailing address with
                // only a city and a residence with only a street line are not complementary,
                // because neither has a State, so the residence address is returned.
                if ((mailingAddress == Address.Empty) || ((string.IsNullOrEmpty(mailingAddress.Address1) & !string.IsNullOrEmpty(this.ResidenceAddress.Address1))))
                {
                    mailingAddress = this.ResidenceAddress;
                }
                return mailingAddress;
            }
        }

        /// <summary>
        /// Returns true only when exactly one of the two addresses has a value for each of
        /// Address1, City, State and ZipCode, and at least one has no Address2; Country is not
        /// compared. For example, mailing {Address1, State} and residence {City, ZipCode} are
        /// complementary, but they stop being so if both have a City.
        /// </summary>
        private bool AreComplementary(Address first, Address second)
        {
            if (!(string.IsNullOrEmpty(first.Address1) ^ string.IsNullOrEmpty(second.Address1)))
            {
                return false;
            }
            // Address2 is the one exception: both empty is accepted and only both present fails,
            // so the merge never has to choose between two Address2 values.
            if (!(string.IsNullOrEmpty(first.Address2) || string.IsNullOrEmpty(second.Address2)))
            {
                return false;
            }
            if (!(string.IsNullOrEmpty(first.City) ^ string.IsNullOrEmpty(second.City)))
            {
                return false;
            }
            if (!(string.IsNullOrEmpty(first.State) ^ string.IsNullOrEmpty(second.State)))
            {
                return false;
            }
            return (string.IsNullOrEmpty(first.ZipCode) ^ string.IsNullOrEmpty(second.ZipCode));
        }

        /// <summary>
        /// Each field, Country included, takes the preferred value when it is non-empty and the
        /// fallback value otherwise.
        /// </summary>
        private Address MergeAddresses(Address fallback, Address preferred)
        {
            string address1 = string.IsNullOrEmpty(preferred.Address1) ? fallback.Address1 : preferred.Address1;
            string address2 = string.IsNullOrEmpty(preferred.Address2) ? fallback.Address2 : preferred.Address2;
            string city = string.IsNullOrEmpty(preferred.City) ? fallback.City : preferred.City;
            string state = string.IsNullOrEmpty(preferred.State) ? fallback.State : preferred.State;
            string zipCode = string.IsNullOrEmpty(preferred.ZipCode) ? fallback.ZipCode : preferred.ZipCode;
            string country = string.IsNullOrEmpty(preferred.Country) ? fallback.Country : preferred.Country;
            Address merged = new Address();
            merged.Address1 = address1;
            merged.Address2 = address2;
            merged.City = city;
            merged.State = state;
            merged.ZipCode = zipCode;
            merged.Country = country;
            return merged;
        }
    }
}
