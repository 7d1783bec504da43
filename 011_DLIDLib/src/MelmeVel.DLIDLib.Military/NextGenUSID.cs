/*
 * Holds the decoded fields of a military ID barcode record and exposes them through the
 * IIdentification and IMilitaryID properties. The fields are internal, so other code in the
 * assembly fills them in and this class mostly passes them through unchanged. Type and Version are
 * read live from RawRecord, and Age is recomputed from the birthdate on each call. The photo is
 * built lazily from PhotoData on first access and then cached. Two static helpers turn base-32
 * text into a number and into a date counted in days from 1 January 1000.
 */
using System;
using Microsoft.VisualBasic;
using App.DriverLicensing;
using MelmeVel.DLIDLib.UnitNormalization;

namespace MelmeVel.DLIDLib.Military
{
    public sealed partial class NextGenUSID : IIdentification, IMilitaryID
    {
        /// <summary>
        /// Source record for Type and Version; both getters dereference it, so it must be set
        /// before either is read.
        /// </summary>
        internal JurisdictionSubfile RawRecord;
        internal bool SponsorFlag;
        internal Name PersonName;
        internal string Pdi;
        internal string FullName;
        internal string ReservedField;
        internal string DdsCode;
        internal Height HeightValue;
        internal Weight WeightValue;
        internal HairColor HairColorValue;
        internal EyeColor EyeColorValue;
        internal DateTime BirthdateValue;
        internal string FormNumberValue;
        internal DateTime IssueDateValue;
        internal DateTime ExpirationDateValue;
        internal string SecurityCodeValue;
        internal string SccValue;
        internal string StatusValue;
        internal string BranchValue;
        internal string RankValue;
        internal string PhotoData;
        internal TrackDataParser DataReader;
        internal string SpareFieldA;
        internal string PayGradeValue;
        internal string GccValue;
        internal string BloodTypeValue;
        internal string SpareFieldB;
        internal string DirectCareFlagValue;
        internal string ChampusFlagValue;
        internal string CommissaryFlagValue;
        internal string MwrFlagValue;
        internal string ExchangeFlagValue;
        /// <summary>
        /// Nullable, unlike the other dates, so a record without these dates can leave them unset.
        /// </summary>
        internal DateTime? ChampusEffectiveDateValue;
        internal DateTime? ChampusExpirationDateValue;
        internal string GenevaConventionsCodeValue;
        internal Sponsor SponsorValue;
        /// <summary>
        /// Result of the lazy photo build; stays null when there is no photo data.
        /// </summary>
        private Photo photoCache;
        /// <summary>
        /// Set once the photo build has been tried, so an absent photo (null cache) is not retried
        /// on every access.
        /// </summary>
        private bool photoLoaded;

        public string Type
        {
            get
            {
                return RawRecord.Marker;
            }
        }

        public byte Version
        {
            get
            {
                return RawRecord.Version;
            }
        }

        public bool IsSponsor
        {
            get
            {
                return SponsorFlag;
            }
        }

        public string PDI
        {
            get
            {
                return Pdi;
            }
        }

        public string FSN
        {
            get
            {
                return FullName;
            }
        }

        public string DDS
        {
            get
            {
                return DdsCode;
            }
        }

        public DateTime Birthdate
        {
            get
            {
                return BirthdateValue;
            }
        }

        public string FormNumber
        {
            get
            {
                return FormNumberValue;
            }
        }

        public DateTime IssueDate
        {
            get
            {
                return IssueDateValue;
            }
        }

        public DateTime ExpirationDate
        {
            get
            {
                return ExpirationDateValue;
            }
        }

        public string SecurityCode
        {
            get
            {
                return SecurityCodeValue;
            }
        }

        public string SCC
        {
            get
            {
                return SccValue;
            }
        }

        public string Status
        {
            get
            {
                return StatusValue;
            }
        }

        public string Branch
        {
            get
            {
                return BranchValue;
            }
        }

        public string Rank
        {
            get
            {
                return RankValue;
            }
        }

        /// <summary>
        /// The Photo is decoded as JPEG from PhotoData the first time this is read; later reads
        /// return the same instance, or null if PhotoData was null or empty.
        /// </summary>
        public Photo Photo
        {
            get
            {
                if (!photoLoaded)
                {
                    if (!string.IsNullOrEmpty(PhotoData))
                    {
                        photoCache = new Photo(PhotoData, EmbeddedImageFormat.JPEG, this);
                    }
                    
                    photoLoaded = true;
                }
                
                return photoCache;
            }
        }

        public IdType IdType
        {
            get
            {
                return IdType.Military;
            }
        }

        /// <summary>
        /// Fixed for this card type, whatever the record contains.
        /// </summary>
        public Issuer Issuer
        {
            get
            {
                return Issuer.USStateDepartment;
            }
        }

        public Name Name
        {
            get
            {
                return PersonName;
            }
        }

        /// <summary>
        /// Worked out from BirthdateValue on each read, so it can change over time for the same
        /// object.
        /// </summary>
        public int Age
        {
            get
            {
                return AgeCalculator.GetAge(BirthdateValue);
            }
        }

        public Height Height
        {
            get
            {
                return HeightValue;
            }
        }

        public Weight Weight
        {
            get
            {
                return WeightValue;
            }
        }

        public HairColor HairColor
        {
            get
            {
                return HairColorValue;
            }
        }

        public EyeColor EyeColor
        {
            get
            {
                return EyeColorValue;
            }
        }

        /// <summary>
        /// Explicit implementation, visible only through IIdentification; this card type always
        /// reports no gender.
        /// </summary>
        Gender IIdentification.Gender
        {
            get
            {
                return Gender.Unspecified;
            }
        }

        /// <summary>
        /// Explicit implementation; always the empty address, since this card type carries none.
        /// </summary>
        Address IIdentification.Address
        {
            get
            {
                return Address.Empty;
            }
        }

        public string PayGrade
        {
            get
            {
                return PayGradeValue;
            }
        }

        public string GCC
        {
            get
            {
                return GccValue;
            }
        }

        public string DirectCareFlag
        {
            get
            {
                return DirectCareFlagValue;
            }
        }

        public string CHAMPUSFlag
        {
            get
            {
                return ChampusFlagValue;
            }
        }

        public string CommissaryFlag
        {
            get
            {
                return CommissaryFlagValue;
            }
        }

        public string MWRFlag
        {
            get
            {
                return MwrFlagValue;
            }
        }

        public string ExchangeFlag
        {
            get
            {
                return ExchangeFlagValue;
            }
        }

        public DateTime? CHAMPUSEffectiveDate
        {
            get
            {
                return ChampusEffectiveDateValue;
            }
        }

        public DateTime? CHAMPUSExpirationDate
        {
            get
            {
                return ChampusExpirationDateValue;
            }
        }

        public string GenevaConventionsCode
        {
            get
            {
                return GenevaConventionsCodeValue;
            }
        }

        public string BloodType
        {
            get
            {
                return BloodTypeValue;
            }
        }

        public Sponsor Sponsor
        {
            get
            {
                return SponsorValue;
            }
        }

        /// <summary>
        /// Each character is one base-32 digit, most significant first: characters below 'A' are
        /// read as '0'-'9' giving 0-9, and the rest as 'A' upward giving 10 upward, so "1A" gives
        /// 1, then 1*32+10 = 42. An empty string returns 0. Checked arithmetic throws
        /// OverflowException when the value passes long.MaxValue.
        /// </summary>
        internal static long DecodeBase32(string text)
        {
            long value = 0L;
            int codeA = 65;
            int code0 = 48;
            int last = checked(text.Length - 1);
            for (int i = 0; i <= last; i = checked(i + 1))
            {
                int digit = Strings.Asc(text[i]);
                if (digit < codeA)
                {
                    digit = checked(digit - code0);
                }
                else
                {
                    digit = checked(digit - codeA + 10);
                }
                
                value = checked(value * 32L + digit);
            }
            
            return value;
        }

        /// <summary>
        /// Adds the decoded base-32 count as days to 1 January 1000, so "A" (10) gives 11 January
        /// 1000 and an empty string gives the base date itself.
        /// </summary>
        internal static DateTime DecodeDate(string text)
        {
            DateTime baseDate = new DateTime(1000, 1, 1);
            // The checked cast throws OverflowException if the decoded count does not fit in an
            // int.
            int days = checked((int)DecodeBase32(text));
            return baseDate.AddDays(days);
        }
    }
}
