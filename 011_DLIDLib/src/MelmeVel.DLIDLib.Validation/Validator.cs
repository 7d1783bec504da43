/*
 * Checks an identification record against a series of plausibility rules, recording each failed
 * rule as a SuspectData entry and folding a severity into one overall Validity. The public
 * Validate first runs checks shared by all IIdentification records. It then dispatches on runtime
 * type to private overloads for magnetic-stripe and PDF417 records, and the PDF417 overloads chain
 * through DLID_PDF1 or DLID_PDF2 and onward to DLID_PDF5. Every overload appends to the one
 * suspicions list created by the public entry point and returns a Validity merged through
 * UpdateValidity. Each public method reaches EnsureLicensed before doing work, and that method
 * reads a flag fixed once by the static constructor.
 */
using App.DriverLicensing;
using MelmeVel.DLIDLib.AAMVA;
using MelmeVel.DLIDLib.Licensing;
using MelmeVel.DLIDLib.UnitNormalization;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;

namespace MelmeVel.DLIDLib.Validation
{
    /// <summary>
    /// Provides methods for assessing the validity of identification documents.
    /// </summary>
    public sealed class Validator
    {
        /// <summary>
        /// Set only by the static constructor and readonly, so it is computed once and any later
        /// change to the license is not seen by this class.
        /// </summary>
        private static readonly bool LicenseValidated;

        /// <summary>
        /// Runs once before Validator is first used; validation counts as licensed when either
        /// feature code 'V' or 'E' is enabled, otherwise the flag keeps its default of false.
        /// </summary>
        static Validator()
        {
            if (Defaults.License.IsFeatureEnabled('V') || Defaults.License.IsFeatureEnabled('E'))
                LicenseValidated = true;
        }

        /// <summary>
        /// Read-only view of the cached flag, for internal callers that need to test licensing
        /// without the exception thrown by EnsureLicensed.
        /// </summary>
        internal static bool LicenseGranted
        {
            get
            {
                var q = LicenseValidated;
                return q;
            }
        }

        /// <summary>
        /// Examines the specified DLID to determine whether it appears to be a copy or an altered document.
        /// To detect whether the magnetic stripe of a card may have been altered or otherwise tampered with,
        /// set the expected RestrictionCode for the magnetic stripe reader to ReaderRestrictionCode.Track1Alpha.
        /// </summary>
        /// <param name="DLID"></param>
        /// <returns></returns>
        public static ValidationResult Validate(IIdentification DLID)
        {
            // Starts at the enum's zero value; checks can only raise it through UpdateValidity, so
            // the result is the highest-ranked value reached by any check.
            Validity overallValidity = default;
            var suspicions = new List<SuspectData>();

            // Make sure validation is licensed
            EnsureLicensed();

            // Not empty required elements
            if (!global::System.Enum.IsDefined(typeof(Issuer), DLID.Issuer))
            {
                // Enum.IsDefined accepts only values that match a declared Issuer member exactly,
                // so any undeclared value also lands here.
                suspicions.Add(new SuspectData(StringTable.GetString(0x4DEB)));
                UpdateValidity(ref overallValidity, Validity.Invalid);
            }

            // Null and empty are treated alike; a number made only of whitespace passes this test.
            if (string.IsNullOrEmpty(DLID.IdNumber))
            {
                suspicions.Add(new SuspectData(StringTable.GetString(0x4E18)));
                UpdateValidity(ref overallValidity, Validity.Invalid);
            }

            if (DLID.Name == Name.Empty)
            {
                suspicions.Add(new SuspectData(StringTable.GetString(0x4E4F)));
                UpdateValidity(ref overallValidity, Validity.Invalid);
            }

            // Not empty recommended elements
            if (DLID.Address == Address.Empty & DLID.Issuer != Issuer.Illinois)
            {
                // Illinois records are exempt here, but the magnetic-stripe overload below repeats
                // the empty-address test without that exemption, so stripe cards from Illinois are
                // still flagged.
                suspicions.Add(new SuspectData(StringTable.GetString(0x4E6E)));
                UpdateValidity(ref overallValidity, Validity.Suspect);
            }

            // Check birth and expiration dates for sanity
            if (global::System.DateTime.Compare(DLID.Birthdate, Microsoft.VisualBasic.DateAndTime.Now) > 0)
            {
                // Compared with the current date and time, so a birthdate later today already
                // counts as being in the future.
                suspicions.Add(new SuspectData(StringTable.GetString(0x4E93)));
                UpdateValidity(ref overallValidity, Validity.Invalid);
            }

            // Only checks that birth precedes expiration; an issue date after expiration is
            // checked later, and only for PDF417 records.
            if (global::System.DateTime.Compare(DLID.Birthdate, DLID.ExpirationDate) > 0)
            {
                suspicions.Add(new SuspectData(StringTable.GetString(0x4EC8)));
                UpdateValidity(ref overallValidity, Validity.Invalid);
            }

            // A birthdate after the moment sixteen years ago means the holder is under 16; someone
            // born fifteen years ago lands here, which lowers validity only to Suspect.
            if (global::System.DateTime.Compare(DLID.Birthdate, Microsoft.VisualBasic.DateAndTime.Now.AddYears(-16)) > 0)
            {
                suspicions.Add(new SuspectData(StringTable.GetString(0x4EFF)));
                UpdateValidity(ref overallValidity, Validity.Suspect);
            }

            // This test and the next two each add a suspicion but leave the overall validity
            // unchanged.
            if (global::System.DateTime.Compare(DLID.Birthdate, Microsoft.VisualBasic.DateAndTime.Now.AddYears(-100).Date) < 0)
                suspicions.Add(new SuspectData(StringTable.GetString(0x4F2E)));
            if (global::System.DateTime.Compare(DLID.ExpirationDate, new DateTime(2000, 1, 1)) < 0)
                suspicions.Add(new SuspectData(StringTable.GetString(0x4F67)));
            // An expiration more than 35 years ahead is flagged, except DateTime.MaxValue, which
            // the inner test lets through.
            if (global::System.DateTime.Compare(DLID.ExpirationDate, Microsoft.VisualBasic.DateAndTime.Now.AddYears(35).Date) > 0)
            {
                if (global::System.DateTime.Compare(DLID.ExpirationDate, DateTime.MaxValue) != 0)
                    suspicions.Add(new SuspectData(StringTable.GetString(0x4F94)));
            }

            // Physical-trait and vehicle-class checks run only for magnetic-stripe records whose
            // TracksRead includes track 3; PDF417 records skip this block.
            if (DLID is DLID_Mag)
            {
                if ((((DLID_Mag)DLID).TracksRead & Tracks.Track3) != 0)
                {
                    // If only two tracks were read, we can't check because the unit hasn't populated DLID properties
                    // with data that would normally be on track 3
                    if (((DLID_Mag)DLID).DLIDType == DLIDType.License)
                    {
                        // Vehicle class is read through the AAMVA DLID type; a license whose class
                        // codes are null or empty is flagged but validity is not changed.
                        var vehicleClass = ((global::MelmeVel.DLIDLib.AAMVA.DLID)DLID).JurisdictionVehicleClass;
                        if (string.IsNullOrEmpty(vehicleClass.Codes))
                            suspicions.Add(new SuspectData(StringTable.GetString(0x4FD7)));
                    }

                    // Check physical traits for sanity
                    if (DLID.Gender == Gender.Invalid)
                        suspicions.Add(new SuspectData(StringTable.GetString(0x4FF6)));
                    // Empty height is skipped, Invalid is reported, and any other value must lie
                    // between 140 and 214 cm inclusive: 139 cm and 215 cm are flagged, 214 cm is
                    // not.
                    if (DLID.Height != Height.Empty)
                    {
                        if (DLID.Height == Height.Invalid)
                            suspicions.Add(new SuspectData(StringTable.GetString(0x501B)));
                        else
                        {
                            if (DLID.Height.Cm < 140)
                                suspicions.Add(new SuspectData(StringTable.GetString(0x5040) + DLID.Height.ToString()));
                            if (DLID.Height.Cm > 214)
                                suspicions.Add(new SuspectData(StringTable.GetString(0x506F) + DLID.Height.ToString()));
                        }
                    }

                    // The same three-way split applies to weight: empty is skipped, Invalid is
                    // reported, and otherwise the range must fall between WeightRange._0 and
                    // WeightRange._9.
                    if (DLID.Weight != Weight.Empty)
                    {
                        if (DLID.Weight == Weight.Invalid)
                            suspicions.Add(new SuspectData(StringTable.GetString(0x509E)));
                        else
                        {
                            if (DLID.Weight.Range < WeightRange._0)
                                suspicions.Add(new SuspectData(StringTable.GetString(0x50C3)));
                            if (DLID.Weight.Range > WeightRange._9)
                                suspicions.Add(new SuspectData(StringTable.GetString(0x50E8)));
                        }
                    }
                }
            }

            // Receives the number derived from the issuer's coding scheme, so it can be stored in
            // the suspicion next to the number on the card.
            string calculatedIdNumber = null;
            // Only NotConsistent lowers validity; IdNumberNotCoded and CodingSchemeUnknown are
            // accepted without a suspicion.
            var consistency = CheckIdNumConsistency(DLID, ref calculatedIdNumber);
            if (consistency == IdNumberConsistency.NotConsistent)
            {
                suspicions.Add(new SuspectData(SuspicionCode.IdNumberInconsistent, calculatedIdNumber, DLID.IdNumber));
                UpdateValidity(ref overallValidity, Validity.Suspect);
            }

            // Format-specific checks append to the same list; a record that is neither DLID_Mag
            // nor DLID_PDF gets no further checks.
            if (DLID is DLID_Mag)
                UpdateValidity(ref overallValidity, Validate((DLID_Mag)DLID, suspicions));
            else if (DLID is DLID_PDF)
                UpdateValidity(ref overallValidity, Validate((DLID_PDF)DLID, suspicions));

            // ValidationResult copies the entries into its own list, so later changes to
            // suspicions here would not reach the result.
            return new ValidationResult(DLID, overallValidity, suspicions);
        }

        /// <summary>
        /// Determines whether and why a DLID is a known fake.
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public static CounterfeitReasons IsCounterfeit(IIdentification ID)
        {
            // Make sure validation is licensed
            EnsureLicensed();
            // CounterfeitDetector makes the decision; this method only puts the license check in
            // front of it.
            var r = CounterfeitDetector.IsCounterfeit(ID);
            return r;
        }

        /// <summary>
        /// Determines whether the ID number is consistent with the coding scheme provided for
        /// the respective state. Not guaranteed to work with US Government-issued DLIDs.
        /// </summary>
        /// <param name="DLID"></param>
        /// <returns></returns>
        public static IdNumberConsistency CheckIdNumConsistency(IIdentification DLID)
        {
            // The derived ID number is discarded; callers that need it use the overload with the
            // ref parameter.
            string dne = null;
            var y = DLID;
            var r = CheckIdNumConsistency(y, ref dne);
            return r;
        }

        /// <summary>
        /// Determines whether the ID number is consistent with the coding scheme provided for
        /// the respective state. Not guaranteed to work with US Government-issued DLIDs.
        /// </summary>
        /// <param name="DLID"></param>
        /// <param name="CalculatedIdNum"></param>
        /// <returns></returns>
        public static IdNumberConsistency CheckIdNumConsistency(IIdentification DLID, ref string CalculatedIdNum)
        {
            // Make sure validation is licensed
            EnsureLicensed();
            // Outcomes: a record that is not an AAMVA DLID gives CodingSchemeUnknown, no parser
            // result gives IdNumberNotCoded, a matching number gives Consistent, and a mismatch
            // falls through to NotConsistent after the try. EnsureLicensed sits outside the try,
            // so its exception reaches the caller.
            try
            {
                if (DLID is global::MelmeVel.DLIDLib.AAMVA.DLID)
                {
                    var x = IssuerDataParser.FromDLID((global::MelmeVel.DLIDLib.AAMVA.DLID)DLID);
                    if (x is object)
                    {
                        // Assigned before the comparison, so the caller sees the derived number
                        // even when the check fails.
                        CalculatedIdNum = x.Calculation;
                        if (x.IsConsistentWith(DLID.IdNumber))
                            return IdNumberConsistency.Consistent;
                    }
                    else
                        return IdNumberConsistency.IdNumberNotCoded;
                }
                else
                    return IdNumberConsistency.CodingSchemeUnknown;
            }
            catch (EmptyDlidException)
            {
                // An empty record is reported as an unknown scheme rather than as inconsistent;
                // this catch must come before the general one, which would otherwise take it.
                return IdNumberConsistency.CodingSchemeUnknown;
            }
            catch (global::System.Exception)
            {
                // Any other failure while parsing or comparing counts as inconsistency, which
                // makes the public Validate add a suspicion.
                return IdNumberConsistency.NotConsistent;
            }

            return IdNumberConsistency.NotConsistent;
        }

        /// <summary>
        /// Magnetic-stripe checks: the empty-address test here applies to every issuer.
        /// </summary>
        private static Validity Validate(DLID_Mag DLID, List<SuspectData> suspicions)
        {
            Validity overallValidity = default;
            if (DLID.Address == Address.Empty)
            {
                suspicions.Add(new SuspectData(StringTable.GetString(0x4E6E)));
                UpdateValidity(ref overallValidity, Validity.Suspect);
            }

            return overallValidity;
        }

        private static Validity Validate(DLID_PDF DLID, List<SuspectData> suspicions)
        {
            Validity overallValidity = default;
            // Goes through the public IsCounterfeit, so the license is checked again; any reason
            // other than None sets KnownCounterfeit.
            CounterfeitReasons counterfeitReasons = IsCounterfeit(DLID);
            if (counterfeitReasons != CounterfeitReasons.None)
            {
                suspicions.Add(new SuspectData(StringTable.GetString(0x3364), SuspicionLevel.High, SuspicionType.KnownCounterfeit, RecommendedActions.Confiscate));
                UpdateValidity(ref overallValidity, Validity.KnownCounterfeit);
            }

            // Compared with today's date without time, so an issue date of today passes.
            if (DLID.IssueDate.HasValue && global::System.DateTime.Compare(DLID.IssueDate.Value, Microsoft.VisualBasic.DateAndTime.Now.Date) > 0)
            {
                suspicions.Add(new SuspectData(StringTable.GetString(0x510F), SuspicionLevel.High, SuspicionType.NonsenseData, RecommendedActions.VisuallyInspectAndCompare));
                UpdateValidity(ref overallValidity, Validity.Invalid);
            }

            // Issue dates before the fixed cutoff are flagged Suspect, and the date is stored with
            // the suspicion.
            if (DLID.IssueDate.HasValue && global::System.DateTime.Compare(DLID.IssueDate.Value, new DateTime(1996, 1, 1)) < 0)
            {
                suspicions.Add(new SuspectData(StringTable.GetString(0x5138), SuspicionLevel.Medium, SuspicionType.UnreasonableData, RecommendedActions.VisuallyInspectAndCompare, DLID.IssueDate.Value.ToShortDateString()));
                UpdateValidity(ref overallValidity, Validity.Suspect);
            }

            // All three issue-date tests need a value, so a record without an issue date skips
            // them.
            if (DLID.IssueDate.HasValue && global::System.DateTime.Compare(DLID.IssueDate.Value, DLID.ExpirationDate) > 0)
            {
                suspicions.Add(new SuspectData(StringTable.GetString(0x5169), SuspicionLevel.High, SuspicionType.NonsenseData, RecommendedActions.VisuallyInspectAndCompare));
                UpdateValidity(ref overallValidity, Validity.Invalid);
            }

            // Only one branch runs: a record that is a DLID_PDF1 is never passed to the DLID_PDF2
            // overload, so the order of these tests decides which chain is followed.
            if (DLID is DLID_PDF1)
                UpdateValidity(ref overallValidity, Validate((DLID_PDF1)DLID, suspicions));
            else if (DLID is DLID_PDF2)
                UpdateValidity(ref overallValidity, Validate((DLID_PDF2)DLID, suspicions));

            return overallValidity;
        }

        /// <summary>
        /// Adds no checks and returns the default Validity, which UpdateValidity adopts only if it
        /// ranks above the caller's value.
        /// </summary>
        private static Validity Validate(DLID_PDF1 DLID, List<SuspectData> suspicions)
        {
            Validity overallValidity = default;
            return overallValidity;
        }

        private static Validity Validate(DLID_PDF2 DLID, List<SuspectData> suspicions)
        {
            Validity overallValidity = default;
            // Each test masks the Invalid member; for Endorsements and Restrictions Invalid is
            // int.MinValue, the sign bit, so it is caught even when valid flags are set beside it.
            if ((DLID.StandardVehicleClass & VehicleClasses.Invalid) != 0)
            {
                suspicions.Add(new SuspectData(StringTable.GetString(0x51A4), SuspicionLevel.Low, SuspicionType.UnreasonableData, RecommendedActions.VisuallyInspectAndCompare, DLID.StandardVehicleClass.ToString()));
                UpdateValidity(ref overallValidity, Validity.Suspect);
            }

            if ((DLID.StandardEndorsements & Endorsements.Invalid) != 0)
            {
                suspicions.Add(new SuspectData(StringTable.GetString(0x51F3), SuspicionLevel.Low, SuspicionType.UnreasonableData, RecommendedActions.VisuallyInspectAndCompare, DLID.StandardEndorsements.ToString()));
                UpdateValidity(ref overallValidity, Validity.Suspect);
            }

            if ((DLID.StandardRestrictions & Restrictions.Invalid) != 0)
            {
                suspicions.Add(new SuspectData(StringTable.GetString(0x523E), SuspicionLevel.Low, SuspicionType.UnreasonableData, RecommendedActions.VisuallyInspectAndCompare, DLID.StandardRestrictions.ToString()));
                UpdateValidity(ref overallValidity, Validity.Suspect);
            }

            // DLID_PDF3 and later record types are reached only through this call, so their checks
            // run after all DLID_PDF2 checks.
            if (DLID is DLID_PDF3)
                UpdateValidity(ref overallValidity, Validate((DLID_PDF3)DLID, suspicions));

            return overallValidity;
        }

        /// <summary>
        /// Adds no checks of its own and only forwards DLID_PDF4 records deeper.
        /// </summary>
        private static Validity Validate(DLID_PDF3 DLID, List<SuspectData> suspicions)
        {
            Validity overallValidity = default;
            if (DLID is DLID_PDF4)
                UpdateValidity(ref overallValidity, Validate((DLID_PDF4)DLID, suspicions));

            return overallValidity;
        }

        /// <summary>
        /// Likewise forwards only DLID_PDF5 records.
        /// </summary>
        private static Validity Validate(DLID_PDF4 DLID, List<SuspectData> suspicions)
        {
            Validity overallValidity = default;
            if (DLID is DLID_PDF5)
                UpdateValidity(ref overallValidity, Validate((DLID_PDF5)DLID, suspicions));
            return overallValidity;
        }

        private static Validity Validate(DLID_PDF5 DLID, List<SuspectData> suspicions)
        {
            Validity overallValidity = default;
            // Ages whose dates the record may carry; DLID[i] returns a nullable date, and a
            // missing one is skipped.
            int[] @is = new[]
            {
                18,
                19,
                21
            };
            foreach (int i in @is)
            {
                var qu = DLID[i];
                if (qu.HasValue)
                {
                    // The stored date must equal the birthdate plus i years exactly, time of day
                    // included; for i = 21, a stored date one day off adds a suspicion with the
                    // age and that date and raises validity to Suspect.
                    if (global::System.DateTime.Compare(DLID.Birthdate.AddYears(i), qu.Value) != 0)
                    {
                        suspicions.Add(new SuspectData(StringTable.GetString(0x5289), SuspicionLevel.Medium, SuspicionType.KnownCounterfeit, RecommendedActions.VisuallyInspectAndCompare, i, qu.Value.ToShortDateString()));
                        UpdateValidity(ref overallValidity, Validity.Suspect);
                    }
                }
            }

            var w = overallValidity;
            return w;
        }

        /// <summary>
        /// Keeps the larger of the current and proposed values by underlying enum value, so the
        /// outcome does not depend on the order of checks and a lower rank never overwrites a
        /// higher one.
        /// </summary>
        private static void UpdateValidity(ref Validity Validity, Validity IncreasingValidity)
        {
            if (IncreasingValidity > Validity)
                Validity = IncreasingValidity;
        }

        internal static void EnsureLicensed()
        {
            // Thrown on every guarded call when neither feature was enabled at type
            // initialization; the message is formatted with the newline from Defaults.NewLine.
            if (!LicenseValidated)
                throw new global::MelmeVel.DLIDLib.Licensing.LicensingException(string.Format(StringTable.GetString(0x52F2), Defaults.NewLine()));
        }
    }
}
