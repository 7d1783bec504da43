namespace MelmeVel.DLIDLib.AAMVA
{
    using App.DriverLicensing;
    using MelmeVel.DLIDLib;
    using MelmeVel.DLIDLib.UnitNormalization;

    public sealed partial class DLID_PDF1
    {
        [System.Runtime.CompilerServices.SpecialName]
        private Name name;

        /// <summary>The licence class (DAR).</summary>
        public JurisdictionCodes LicenseJurisdictionVehicleClass
        {
            get
            {
                // A read that yields JurisdictionCodes.Empty is not stored, so a missing DAR
                // element is looked up again on every get. The other code properties in this file
                // follow the same rule.
                if (this.licenseVehicleClass == JurisdictionCodes.Empty)
                {
                    this.licenseVehicleClass = this.ReadCodes("DAR");
                }
                return this.licenseVehicleClass;
            }
        }

        /// <summary>The licence restriction codes (DAS).</summary>
        public JurisdictionCodes LicenseJurisdictionRestrictions
        {
            get
            {
                if (this.licenseRestrictions == JurisdictionCodes.Empty)
                {
                    this.licenseRestrictions = this.ReadCodes("DAS");
                }
                return this.licenseRestrictions;
            }
        }

        /// <summary>The licence endorsement codes (DAT).</summary>
        public JurisdictionCodes LicenseJurisdictionEndorsements
        {
            get
            {
                if (this.licenseEndorsements == JurisdictionCodes.Empty)
                {
                    this.licenseEndorsements = this.ReadCodes("DAT");
                }
                return this.licenseEndorsements;
            }
        }

        /// <summary>The permit class (PAA).</summary>
        public JurisdictionCodes PermitJurisdictionVehicleClass
        {
            get
            {
                if (this.permitVehicleClass == JurisdictionCodes.Empty)
                {
                    this.permitVehicleClass = this.ReadCodes("PAA");
                }
                return this.permitVehicleClass;
            }
        }

        /// <summary>The permit restriction codes (PAE).</summary>
        public JurisdictionCodes PermitJurisdictionRestrictions
        {
            get
            {
                if (this.permitRestrictions == JurisdictionCodes.Empty)
                {
                    this.permitRestrictions = this.ReadCodes("PAE");
                }
                return this.permitRestrictions;
            }
        }

        /// <summary>The permit endorsement codes (PAF).</summary>
        public JurisdictionCodes PermitJurisdictionEndorsements
        {
            get
            {
                if (this.permitEndorsements == JurisdictionCodes.Empty)
                {
                    this.permitEndorsements = this.ReadCodes("PAF");
                }
                return this.permitEndorsements;
            }
        }

        /// <summary>The mailing address (DAG, DAH, DAI, DAJ, DAK).</summary>
        public Address MailingAddress
        {
            get
            {
                // DAH, the second address line, is left out of the presence check. A record
                // carrying only DAH gets no mailing address, and the getter keeps returning
                // Address.Empty.
                if (this.mailingAddress == Address.Empty && this.HasAnyElement("DAG", "DAI", "DAJ", "DAK"))
                {
                    this.mailingAddress = new Address(this.FindElement("DAG"), this.FindElement("DAH"), this.FindElement("DAI"), this.FindElement("DAJ"), this.FindElement("DAK"), this.AddressCountry);
                }
                return this.mailingAddress;
            }
        }

        /// <summary>The residence address (DAL, DAM, DAN, DAO, DAP).</summary>
        public Address ResidenceAddress
        {
            get
            {
                // Same rule as the mailing address: DAM alone does not produce a residence
                // address.
                if (this.residenceAddress == Address.Empty && this.HasAnyElement("DAL", "DAN", "DAO", "DAP"))
                {
                    this.residenceAddress = new Address(this.FindElement("DAL"), this.FindElement("DAM"), this.FindElement("DAN"), this.FindElement("DAO"), this.FindElement("DAP"), this.AddressCountry);
                }
                return this.residenceAddress;
            }
        }

        /// <summary>The holder's name: DAA ("FAMILY,GIVEN,MIDDLE"), or DAB, DAC and DAD.</summary>
        public override Name Name
        {
            get
            {
                // Only a non-empty result is cached. With neither DAB nor DAA present, the lookup
                // runs again on each get.
                if (this.name == Name.Empty)
                {
                    // The separate DAB element takes precedence over DAA. DAA is parsed only when
                    // DAB is missing or empty.
                    string family = this.FindElement("DAB");
                    if (!string.IsNullOrEmpty(family))
                    {
                        // A missing given name becomes an empty string. The middle name (DAD) and
                        // suffix (DAE) are passed through as read and may be null.
                        this.name = new Name(string.Empty, this.FindElement("DAC") ?? string.Empty, this.FindElement("DAD"), family, this.FindElement("DAE"));
                    }
                    else
                    {
                        string fullName = this.FindElement("DAA");
                        if (!string.IsNullOrEmpty(fullName))
                        {
                            this.name = Name.CreateFromSource(fullName, this.Issuer, SourceFormat.PDF417, 1);
                        }
                    }
                }
                return this.name;
            }
        }

        /// <summary>The height: DAU (feet and inches) or DAV (centimetres).</summary>
        public override Height Height
        {
            get
            {
                // Not cached: each get parses the height again, and Weight below does the same.
                return this.ReadHeight("DAU", "DAV");
            }
        }

        /// <summary>The weight: DAW (pounds) or DAX (kilograms).</summary>
        public override Weight Weight
        {
            get
            {
                return this.ReadWeight();
            }
        }
    }
}
