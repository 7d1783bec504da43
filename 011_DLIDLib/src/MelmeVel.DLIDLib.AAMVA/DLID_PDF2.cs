/*
 * Reads version-2 record elements and turns some raw strings into typed values through
 * AgeCalculator helpers. Country prefers the record's own country element and falls back to the
 * issuer when that element is absent or blank. The vehicle class, endorsement and restriction
 * conversions run at most once per instance. Each is guarded by its own flag object, which every
 * constructor must create before any getter can lock on it.
 */
namespace MelmeVel.DLIDLib.AAMVA
{
    using App.DriverLicensing;
    using MelmeVel.DLIDLib;
    using MelmeVel.DLIDLib.UnitNormalization;
    using Microsoft.VisualBasic.CompilerServices;
    using System;
    using System.Runtime.CompilerServices;

    public partial class DLID_PDF2 : DLID_PDF
    {
        [SpecialName]
        private Height cachedHeight;
        [SpecialName]
        private Restrictions standardRestrictions;
        [SpecialName]
        private Weight cachedWeight;
        [SpecialName]
        private JurisdictionCodes cachedJurisdictionVehicleClass;
        [SpecialName]
        private Name cachedName;
        [SpecialName]
        private Address cachedAddress;
        [SpecialName]
        private RaceEthnicity cachedRaceEthnicity;
        [SpecialName]
        private JurisdictionCodes cachedJurisdictionRestrictions;
        [SpecialName]
        private VehicleClasses standardVehicleClass;
        [SpecialName]
        private StaticLocalInitFlag vehicleClassInitFlag;
        [SpecialName]
        private JurisdictionCodes cachedJurisdictionEndorsements;
        [SpecialName]
        private Endorsements standardEndorsements;
        [SpecialName]
        private StaticLocalInitFlag endorsementsInitFlag;
        [SpecialName]
        private Name cachedAlias;
        [SpecialName]
        private StaticLocalInitFlag restrictionsInitFlag;

        /// <summary>
        /// Passes 2 as the version.
        /// </summary>
        internal DLID_PDF2(string data) : base(data, 2)
        {
            // The flags are created in every constructor because the Standard getters lock on
            // them, and locking on a null reference throws.
            this.vehicleClassInitFlag = new StaticLocalInitFlag();
            this.endorsementsInitFlag = new StaticLocalInitFlag();
            this.restrictionsInitFlag = new StaticLocalInitFlag();
        }

        /// <summary>
        /// Lets subclasses pass their own version while still creating the three flags.
        /// </summary>
        internal DLID_PDF2(string data, byte version) : base(data, version)
        {
            this.vehicleClassInitFlag = new StaticLocalInitFlag();
            this.endorsementsInitFlag = new StaticLocalInitFlag();
            this.restrictionsInitFlag = new StaticLocalInitFlag();
        }

        internal DLID_PDF2(DlidHeader header, string data) : base(header, data)
        {
            this.vehicleClassInitFlag = new StaticLocalInitFlag();
            this.endorsementsInitFlag = new StaticLocalInitFlag();
            this.restrictionsInitFlag = new StaticLocalInitFlag();
        }

        public Country Country
        {
            get
            {
                // An absent element and a blank one both fall back to the issuer's country. A
                // non-blank value matching none of the three codes gives Country.Invalid instead.
                if (this.DataSubfile.ContainsElement(StringTable.GetString(0x1522)))
                {
                    // The value is trimmed and upper-cased with Defaults.Culture before the
                    // comparisons below, which use binary, case-sensitive matching.
                    string str = Defaults.TrimOrEmpty(this.DataSubfile.GetElement(StringTable.GetString(0x1522))).ToUpper(Defaults.Culture);
                    if (Operators.CompareString(str, "", false) == 0)
                    {
                        return AgeCalculator.GetCountry(this.Issuer);
                    }
                    if (Operators.CompareString(str, StringTable.GetString(0x1576), false) == 0)
                    {
                        return Country.USA;
                    }
                    if (Operators.CompareString(str, StringTable.GetString(0x157d), false) == 0)
                    {
                        return Country.Canada;
                    }
                    if (Operators.CompareString(str, StringTable.GetString(0x1584), false) == 0)
                    {
                        return Country.Mexico;
                    }
                    return Country.Invalid;
                }
                return AgeCalculator.GetCountry(this.Issuer);
            }
        }

        public string DocumentDiscriminator
        {
            get
            {
                return this.FindElement(new string[] { StringTable.GetString(0x158b) });
            }
        }

        public CommercialVehicleCodes CommercialVehicleCodes
        {
            get
            {
                return AgeCalculator.ToCommercialVehicleCodes(Defaults.TrimOrEmpty(this.FindElement(new string[] { StringTable.GetString(0x1592) })));
            }
        }

        public string PlaceOfBirth
        {
            get
            {
                return this.FindElement(new string[] { StringTable.GetString(0x1599) });
            }
        }

        public string AuditInfo
        {
            get
            {
                return this.FindElement(new string[] { StringTable.GetString(0x15a0) });
            }
        }

        public string InventoryControlNumber
        {
            get
            {
                return this.FindElement(new string[] { StringTable.GetString(0x15a7) });
            }
        }

        public VehicleClasses StandardVehicleClass
        {
            get
            {
                // The flag's State works as follows: 0 means not yet computed, 2 means the
                // computation is running, and 1 means done. Because the lock is re-entrant for its
                // owning thread, a nested read on the same thread during the conversion finds 2
                // and throws IncompleteInitialization, while other threads wait on the lock.
                lock (this.vehicleClassInitFlag)
                {
                    try
                    {
                        if (this.vehicleClassInitFlag.State == 0)
                        {
                            this.vehicleClassInitFlag.State = 2;
                            this.standardVehicleClass = AgeCalculator.ToVehicleClasses(this.FindElement(new string[] { StringTable.GetString(0x15b5) }));
                        }
                        else if (this.vehicleClassInitFlag.State == 2)
                        {
                            throw new IncompleteInitialization();
                        }
                    }
                    finally
                    {
                        // State is set to 1 even when the conversion throws, so a failed
                        // conversion is not retried and later reads return the field's default
                        // value.
                        this.vehicleClassInitFlag.State = 1;
                    }
                }
                // Read outside the lock; the field is written only inside the lock, during the
                // first call.
                return this.standardVehicleClass;
            }
        }

        public Endorsements StandardEndorsements
        {
            get
            {
                // Same once-only pattern as StandardVehicleClass, with a separate flag so the
                // three conversions never wait on each other's lock.
                lock (this.endorsementsInitFlag)
                {
                    try
                    {
                        if (this.endorsementsInitFlag.State == 0)
                        {
                            this.endorsementsInitFlag.State = 2;
                            this.standardEndorsements = AgeCalculator.ToEndorsements(this.FindElement(new string[] { StringTable.GetString(0x15bc) }));
                        }
                        else if (this.endorsementsInitFlag.State == 2)
                        {
                            throw new IncompleteInitialization();
                        }
                    }
                    finally
                    {
                        this.endorsementsInitFlag.State = 1;
                    }
                }
                return this.standardEndorsements;
            }
        }

        public Restrictions StandardRestrictions
        {
            get
            {
                // Same once-only pattern, guarded by restrictionsInitFlag.
                lock (this.restrictionsInitFlag)
                {
                    try
                    {
                        if (this.restrictionsInitFlag.State == 0)
                        {
                            this.restrictionsInitFlag.State = 2;
                            this.standardRestrictions = AgeCalculator.ToRestrictions(this.FindElement(new string[] { StringTable.GetString(0x15c3) }));
                        }
                        else if (this.restrictionsInitFlag.State == 2)
                        {
                            throw new IncompleteInitialization();
                        }
                    }
                    finally
                    {
                        this.restrictionsInitFlag.State = 1;
                    }
                }
                return this.standardRestrictions;
            }
        }
    }
}
