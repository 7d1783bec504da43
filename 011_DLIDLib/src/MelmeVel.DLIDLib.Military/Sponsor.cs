/*
 * Reads a sponsor block as fixed-width fields from the barcode reader and exposes them as
 * read-only properties. The record version decides whether a pay grade field is present.
 */
using System;
using App.DriverLicensing;
using MelmeVel.DLIDLib.UnitNormalization;

namespace MelmeVel.DLIDLib.Military
{
    public sealed class Sponsor
    {
        internal string StatusValue;
        internal string BranchValue;
        internal string RankValue;
        internal string PayGradeValue;
        internal Name NameValue;
        internal string PdiValue;
        internal string RelationshipValue;

        /// <summary>
        /// Fields are taken in a fixed order because each EatChars consumes characters from the
        /// shared reader: 59 characters in all, or 63 when Version is 2 or higher. Branch and Rank
        /// are stripped of trailing spaces, while the other fields keep their full width.
        /// </summary>
        internal Sponsor(JurisdictionSubfile header, TrackDataParser reader)
        {
            StatusValue = reader.EatChars(6);
            BranchValue = reader.EatChars(5).TrimEnd();
            RankValue = reader.EatChars(6).TrimEnd();
            // Before version 2 the pay grade is not in the data, so nothing is consumed for it and
            // PayGradeValue stays null.
            if (header.Version >= 2)
            {
                PayGradeValue = reader.EatChars(4);
            }
            
            NameValue = Name.CreateFromSource(reader.EatChars(27), Issuer.USStateDepartment, SourceFormat.PDF417, header.Version, 0);
            PdiValue = reader.EatChars(9);
            RelationshipValue = reader.EatChars(6);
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

        public string PayGrade
        {
            get
            {
                return PayGradeValue;
            }
        }

        public Name Name
        {
            get
            {
                return NameValue;
            }
        }

        public string PDI
        {
            get
            {
                return PdiValue;
            }
        }

        public string Relationship
        {
            get
            {
                return RelationshipValue;
            }
        }
    }
}
