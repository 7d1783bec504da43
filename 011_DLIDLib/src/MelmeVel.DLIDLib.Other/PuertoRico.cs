/*
 * Represents a Puerto Rico licence record as an IIdentification, with its values held in private
 * fields. Several properties return fixed values instead of stored data: the issuer, hair colour,
 * address, licence type, and an age of 0. TakeField removes entries from the fields list one at a
 * time, so each call changes what later calls see. ToString builds a summary from the type name,
 * the ID type, the issuer and the two dates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.VisualBasic.CompilerServices;
using App.DriverLicensing;
using MelmeVel.DLIDLib.AAMVA;
using MelmeVel.DLIDLib.UnitNormalization;

namespace MelmeVel.DLIDLib.Other
{
    public sealed partial class PuertoRico : IIdentification
    {
        /// <summary>
        /// Working list of raw fields; TakeField removes from it, so entries are consumed and not
        /// reread.
        /// </summary>
        private List<string> fields;
        private string ssid;
        private string idNumber;
        private DateTime birthdate;
        private DateTime expirationDate;
        private Name name;
        private string residencyCode;
        private JurisdictionCodes restrictions;
        private JurisdictionCodes endorsements;
        private Gender gender;
        private Height height;
        private Weight weight;
        private EyeColor eyeColor;

        public IdType IdType
        {
            get
            {
                return IdType.DLID;
            }
        }

        public Issuer Issuer
        {
            get
            {
                return Issuer.Unspecified;
            }
        }

        public Name Name
        {
            get
            {
                return name;
            }
        }

        public Address Address
        {
            get
            {
                return Address.Empty;
            }
        }

        public string IdNumber
        {
            get
            {
                return idNumber;
            }
        }

        public DateTime ExpirationDate
        {
            get
            {
                return expirationDate;
            }
        }

        public DateTime Birthdate
        {
            get
            {
                return birthdate;
            }
        }

        /// <summary>
        /// Always 0 here; it is not derived from the stored birthdate.
        /// </summary>
        public int Age
        {
            get
            {
                return 0;
            }
        }

        public Gender Gender
        {
            get
            {
                return gender;
            }
        }

        public Height Height
        {
            get
            {
                return height;
            }
        }

        public Weight Weight
        {
            get
            {
                return weight;
            }
        }

        public HairColor HairColor
        {
            get
            {
                return HairColor.Unspecified;
            }
        }

        public EyeColor EyeColor
        {
            get
            {
                return eyeColor;
            }
        }

        public DLIDType DLIDType
        {
            get
            {
                return DLIDType.License;
            }
        }

        public string SSID
        {
            get
            {
                return ssid;
            }
        }

        /// <summary>
        /// Converted from the stored code on each read, not cached.
        /// </summary>
        public Residency Residency
        {
            get
            {
                return AgeCalculator.ToResidency(residencyCode);
            }
        }

        public JurisdictionCodes JurisdictionEndorsements
        {
            get
            {
                return endorsements;
            }
        }

        public JurisdictionCodes JurisdictionRestrictions
        {
            get
            {
                return restrictions;
            }
        }

        /// <summary>
        /// Removes and returns the field at index; the default 0 takes the first field and -1 takes
        /// the last. For example, with ["A","B","C"], TakeField(-1) returns "C" and leaves
        /// ["A","B"]. An index outside the list, including any call on an empty list, makes the
        /// List indexer throw ArgumentOutOfRangeException.
        /// </summary>
        private string TakeField(int index = 0)
        {
            switch (index)
            {
            case -1:
                index = checked(fields.Count - 1);
                break;
            }
            string result = fields[index];
            fields.RemoveAt(index);
            return result;
        }

        public override string ToString()
        {
            CultureInfo culture = Defaults.Culture;
            // The format is the runtime type name followed by a string-table entry, which supplies
            // the placeholders for the five arguments below.
            string format = string.Concat(Versioned.TypeName(this), StringTable.GetString(12615));
            object[] args = new object[5];
            args[0] = this.IdType.ToString();
            // Issuer is passed both as the boxed enum and as its name, so the format can use
            // either form.
            args[1] = this.Issuer;
            args[2] = this.Issuer.ToString();
            // The dates are turned into short date strings with the current culture before
            // formatting, so Defaults.Culture does not control how they appear.
            args[3] = this.ExpirationDate.ToShortDateString();
            args[4] = this.Birthdate.ToShortDateString();
            return string.Format(culture, format, args);
        }
    }
}
