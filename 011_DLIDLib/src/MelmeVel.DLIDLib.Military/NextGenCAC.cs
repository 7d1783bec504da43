/*
 * Holds the values of one next-generation CAC barcode and exposes them read-only through
 * IMilitaryID and IIdentification. Values the card does not carry, such as address, gender,
 * height, weight, hair and eye colour, come back as fixed empty or unspecified values. Static
 * helpers decode base-32 text into a 64-bit number and, through that number, into a count of days
 * after a fixed base date. They throw OverflowException when a value does not fit.
 */
using System;
using Microsoft.VisualBasic;
using App.DriverLicensing;

namespace MelmeVel.DLIDLib.Military
{
    public sealed partial class NextGenCAC : IIdentification, IMilitaryID
    {
        /// <summary>
        /// Card values as read; each public property below returns its field unchanged, with no
        /// conversion on read.
        /// </summary>
        private Char m_cVersion;
        private String m_szPDI;
        private Char m_cPDTC;
        private String m_szEDIPI;
        private UnitNormalization.Name m_Name;
        private DateTime m_dtBirthdate;
        private String m_szPCC;
        private String m_szBranch;
        private String m_szPECT;
        private String m_szRank;
        private String m_szPPC;
        private String m_szPPGC;
        private DateTime m_dtIssueDate;
        private DateTime m_dtExpirationDate;
        private Char m_cInstance;

        #region IMilitaryID Properties

        public Char Version
        {
            get { return (this.m_cVersion); }
        }
        public String PDI
        {
            get { return (this.m_szPDI); }
        }
        public DateTime Birthdate
        {
            get { return (this.m_dtBirthdate); }
        }
        public DateTime IssueDate
        {
            get { return (this.m_dtIssueDate); }
        }
        public DateTime ExpirationDate
        {
            get { return (this.m_dtExpirationDate); }
        }
        public Char PDTC
        {
            get { return (this.m_cPDTC); }
        }
        public String EDIPI
        {
            get { return (this.m_szEDIPI); }
        }
        public String PCC
        {
            get { return (this.m_szPCC); }
        }
        public String Branch
        {
            get { return (this.m_szBranch); }
        }
        public String PECT
        {
            get { return (this.m_szPECT); }
        }
        public String Rank
        {
            get { return (this.m_szRank); }
        }
        public String PPC
        {
            get { return (this.m_szPPC); }
        }
        public String PPGC
        {
            get { return (this.m_szPPGC); }
        }
        public Char Instance
        {
            get { return (this.m_cInstance); }
        }

        #endregion

        #region IIdentification Properties

        public IdType IdType
        {
            get { return (IdType.Military); }
        }
        public Issuer Issuer
        {
            get { return (Issuer.USStateDepartment); }
        }
        public UnitNormalization.Name Name
        {
            get { return (this.m_Name); }
        }
        public int Age
        {
            // Recomputed from the stored birthdate through AgeCalculator on each read, so the
            // result can change between calls.
            get { return (AgeCalculator.GetAge( m_dtBirthdate)); }
        }
        /// <summary>
        /// Explicit interface members are reachable only through an IIdentification reference, not
        /// through a NextGenCAC variable.
        /// </summary>
        global::MelmeVel.DLIDLib.UnitNormalization.Address IIdentification.Address
        {
            //  CACs don't have address, so return empty UnitNormalization.Address object.
            get { return (UnitNormalization.Address.Empty); }
        }
        global::MelmeVel.DLIDLib.UnitNormalization.Gender IIdentification.Gender
        {
            get { return (UnitNormalization.Gender.Unspecified); }
        }
        global::MelmeVel.DLIDLib.UnitNormalization.Height IIdentification.Height
        {
            //  CACs don't have height, so return empty UnitNormalization.Height object.
            get { return (UnitNormalization.Height.Empty); }
        }
        global::MelmeVel.DLIDLib.UnitNormalization.Weight IIdentification.Weight
        {
            //  CACs don't have weight, so return empty UnitNormalization.Weight object.
            get { return (UnitNormalization.Weight.Empty); }
        }
        global::MelmeVel.DLIDLib.UnitNormalization.HairColor IIdentification.HairColor
        {
            get { return (UnitNormalization.HairColor.Unspecified); }
        }
        global::MelmeVel.DLIDLib.UnitNormalization.EyeColor IIdentification.EyeColor
        {
            get { return (UnitNormalization.EyeColor.Unspecified); }
        }

        #endregion    //  IIdentification

        /// <summary>
        /// No access modifier, so this property is private to the class.
        /// </summary>
        UnitNormalization.OptionalYesNo OptionalFlag {
            get { return( UnitNormalization.OptionalYesNo.Unspecified ); } }

        /// <summary>
        /// Decodes big-endian base 32: '0'..'9' give 0..9 and 'A' upward gives 10 upward, so 'V' is
        /// 31, and the running total is multiplied by 32 before each digit is added. Example "2B":
        /// total 2, then 2 * 32 + 11 = 75. An empty string returns 0.
        /// </summary>
        internal static Int64 DecodeBase32Checked( String szValue )
        {
            Int64 lngValue = 0;

            // 65 is the code of 'A' and 48 the code of '0'.
            int cMin = 65;
            int cMax = 48;

            for (int i = 0; i <= (szValue.Length - 1); i++)
            {
                int cTemp = Strings.Asc( szValue[i] );

                if (cTemp >= cMin)
                    cTemp = cTemp - cMin + 10;
                else
                    cTemp = cTemp - cMax;

                // checked makes a total past Int64.MaxValue throw OverflowException instead of
                // wrapping.
                lngValue = checked( (lngValue * 32) + cTemp );
            }

            return( lngValue );
        }

        /// <summary>
        /// Counts the decoded value as days after 1 January of year 1000, so "2B" yields the base
        /// date plus 75 days.
        /// </summary>
        internal static DateTime DecodeBase32CheckedDate( String szID )
        {
            DateTime dtResult = new DateTime( 1000, 01, 01 );

            // The checked cast throws OverflowException when the decoded value does not fit in an
            // int, before any days are added.
            int iID = checked( (int) NextGenCAC.DecodeBase32Checked( szID ) );

            dtResult = dtResult.AddDays( (double) iID );

            return (dtResult);
        }
    }
}
