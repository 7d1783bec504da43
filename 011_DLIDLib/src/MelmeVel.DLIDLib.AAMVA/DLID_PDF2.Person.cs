namespace MelmeVel.DLIDLib.AAMVA
{
    using App.DriverLicensing;
    using MelmeVel.DLIDLib;
    using MelmeVel.DLIDLib.UnitNormalization;

    public partial class DLID_PDF2
    {
        /// <summary>
        /// The holder's name: family name DCS, given names DAC and DAD (AAMVA 2009 and later) or DCT (2003-2005), suffix DCU.
        /// </summary>
        public override Name Name
        {
            get
            {
                // An empty result from ReadName is not cached, so a record with no name is re-read
                // on every get.
                if (this.cachedName == Name.Empty)
                {
                    this.cachedName = this.ReadName("DCS", "DAC", "DAD", "DCT", "DCU");
                }
                return this.cachedName;
            }
        }

        /// <summary>
        /// The holder's alias: family name DBN, given name DBG, suffix DBS.
        /// </summary>
        public Name Alias
        {
            get
            {
                // Only DBN, the family name, starts an alias. A record with just DBG or DBS yields
                // Name.Empty.
                if (this.cachedAlias == Name.Empty && this.HasAnyElement("DBN"))
                {
                    // The middle and given-names ids are null, so the DCT fallback in ReadName
                    // never applies to aliases.
                    this.cachedAlias = this.ReadName("DBN", "DBG", null, null, "DBS");
                }
                return this.cachedAlias;
            }
        }

        /// <summary>
        /// The address: DAG, DAH, DAI (city), DAJ (jurisdiction), DAK (postal code), country DCG.
        /// </summary>
        public override Address Address
        {
            get
            {
                // DAH alone does not count as an address.
                if (this.cachedAddress == Address.Empty && this.HasAnyElement("DAG", "DAI", "DAJ", "DAK"))
                {
                    this.cachedAddress = new Address(this.FindElement("DAG"), this.FindElement("DAH"), this.FindElement("DAI"), this.FindElement("DAJ"), this.FindElement("DAK"), this.AddressCountry);
                }
                return this.cachedAddress;
            }
        }

        /// <summary>The height (DAU: "070 in" or "178 cm").</summary>
        public override Height Height
        {
            get
            {
                if (this.cachedHeight == Height.Empty)
                {
                    this.cachedHeight = this.ReadHeight("DAU");
                }
                return this.cachedHeight;
            }
        }

        /// <summary>The weight: DAW (pounds), DAX (kilograms) or the DCE weight range.</summary>
        public override Weight Weight
        {
            get
            {
                if (this.cachedWeight == Weight.Empty)
                {
                    this.cachedWeight = this.ReadWeight();
                }
                return this.cachedWeight;
            }
        }

        /// <summary>The jurisdiction-specific vehicle class (DCA).</summary>
        public override JurisdictionCodes JurisdictionVehicleClass
        {
            get
            {
                if (this.cachedJurisdictionVehicleClass == JurisdictionCodes.Empty)
                {
                    this.cachedJurisdictionVehicleClass = this.ReadCodes("DCA");
                }
                return this.cachedJurisdictionVehicleClass;
            }
        }

        /// <summary>The jurisdiction-specific restriction codes (DCB).</summary>
        public override JurisdictionCodes JurisdictionRestrictions
        {
            get
            {
                if (this.cachedJurisdictionRestrictions == JurisdictionCodes.Empty)
                {
                    this.cachedJurisdictionRestrictions = this.ReadCodes("DCB");
                }
                return this.cachedJurisdictionRestrictions;
            }
        }

        /// <summary>The jurisdiction-specific endorsement codes (DCD).</summary>
        public override JurisdictionCodes JurisdictionEndorsements
        {
            get
            {
                if (this.cachedJurisdictionEndorsements == JurisdictionCodes.Empty)
                {
                    this.cachedJurisdictionEndorsements = this.ReadCodes("DCD");
                }
                return this.cachedJurisdictionEndorsements;
            }
        }

        /// <summary>The race and ethnicity (DCL).</summary>
        public RaceEthnicity RaceEthnicity
        {
            get
            {
                if (this.cachedRaceEthnicity == RaceEthnicity.Empty && this.HasAnyElement("DCL"))
                {
                    this.cachedRaceEthnicity = new RaceEthnicity(this.FindElement("DCL"));
                }
                return this.cachedRaceEthnicity;
            }
        }

        private Name ReadName(string familyId, string firstId, string middleId, string givenNamesId, string suffixId)
        {
            string family = this.FindElement(familyId);
            string first = this.FindElement(firstId);
            string middle = middleId == null ? null : this.FindElement(middleId);
            // DCT is consulted only when the first-name element is empty and the caller supplied a
            // given-names id.
            if (string.IsNullOrEmpty(first) && givenNamesId != null)
            {
                string given = this.FindElement(givenNamesId);
                if (!string.IsNullOrEmpty(given))
                {
                    // Splits at the first comma or space into at most two parts. Example:
                    // "JOHN,PAUL,GEORGE" gives first "JOHN" and remainder "PAUL,GEORGE", which
                    // becomes middle "PAUL GEORGE".
                    string[] names = given.Split(new char[] { ',', ' ' }, 2, System.StringSplitOptions.RemoveEmptyEntries);
                    first = names[0];
                    // When DCT holds a single given name, any middle name already read from the
                    // middle element is kept.
                    middle = names.Length > 1 ? names[1].Replace(",", " ").Trim() : middle;
                }
            }
            // A name that has only a middle name or a suffix is treated as no name.
            if (string.IsNullOrEmpty(family) && string.IsNullOrEmpty(first))
            {
                return Name.Empty;
            }
            // Missing first and family names become empty strings, while middle and suffix may
            // stay null.
            return new Name(string.Empty, first ?? string.Empty, middle, family ?? string.Empty, suffixId == null ? null : this.FindElement(suffixId));
        }
    }
}
