/*
 * Parses one raw driver-licence or ID string per instance and turns it into normalized text
 * fields. The constructor hands the string to the parsing library once and keeps the resulting
 * identification object, or null when parsing fails. GetField then maps a field name to a value by
 * reading that object, formatting dates, names, addresses, document numbers and codes. When that
 * gives nothing, it falls back to GetFieldRetry, which scans the raw text for tagged lines through
 * GetValueForTag. A static constructor initializes the library licence before any instance parses,
 * and the static ReformatMS rebuilds magstripe tracks without needing an instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic;
using CaldaVel.Common;
using MelmeVel.DLIDLib;
using MelmeVel.DLIDLib.AAMVA;
using MelmeVel.DLIDLib.Military;
using MelmeVel.DLIDLib.TravelDocuments;
using MelmeVel.DLIDLib.UnitNormalization;
using ResidenceAddressItem = MelmeVel.DLIDLib.UnitNormalization.Address;
using MailingAddressItem = MelmeVel.DLIDLib.UnitNormalization.Address;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// This class serves as a wrapper for and abstraction of the Blue Ninja DL parser.
    /// </summary>
    internal sealed class BlueNinjaParser
    {
        #region Enums

        /// <summary>
        /// GetField(string) switches on these exact member names, so renaming a member changes
        /// which case a caller reaches. GetField also accepts names outside this enum, such as
        /// DocumentDiscriminator, RealIdCompliant, Rank and PayGrade.
        /// </summary>
        public enum FieldMnemonic
        {
            /// <summary>
            /// Barcode and Magstripe both return the unparsed input string exactly as it was given
            /// to the constructor, only upper-cased.
            /// </summary>
            Barcode,
            Magstripe,
            DocumentNumber,
            IssuingStateCode,
            IssuingStateName,
            ExpirationDate,
            BirthDate,
            IssueDate,
            GivenName,
            NameSuffix,
            Surname,
            FirstName,
            MiddleName,
            FullName,
            AddressLine1,
            AddressLine2,
            AddressCity,
            AddressState,
            AddressPostalCode,
            Address,               // matches IC field labels:  AddressStreet, AddressApartment --> MRZ
            Sex,
            HairColor,
            EyeColor,
            WeightInLbs,
            WeightInKgs,
            HeightInFeetAndInches,
            HeightInInCm,
            DriverClassCodes,      // matches IC field label:  ClassificationCodes
            Restrictions,
            Endorsements,
            SocialSecurityNumber,
            OrganDonor,
            /// <summary>
            /// GetField always ends up returning null for this name: its case assigns null, the
            /// retry gives an empty string, and empty becomes null.
            /// </summary>
            IntelliCheckUniqueID,
        }

        #endregion Enums

        #region Fields

        /// <summary>
        /// A mapping from Blue Ninja Issuer to jurisdiction code.
        /// </summary>
        private static readonly IDictionary<Issuer, string> IssuerCodes =
            new Dictionary<Issuer, string>
            {
                { Issuer.AAMVA_Alberta,                 "AB" },   // 990876
                { Issuer.AAMVA_BritishColumbia,         "BC" },   // 636028
                { Issuer.AAMVA_Manitoba,                "MB" },   // 636048
                { Issuer.AAMVA_NewBrunswick,            "NB" },   // 636017
                { Issuer.AAMVA_Newfoundland,            "NF" },   // 636016
                { Issuer.AAMVA_NovaScotia,              "NS" },   // 636013
                { Issuer.AAMVA_Ontario,                 "ON" },   // 636012
                { Issuer.AAMVA_PrinceEdwardIsland,      "PE" },   // 604426
                { Issuer.AAMVA_Quebec,                  "QC" },   // 604428
                { Issuer.AAMVA_Saskatchewan,            "SK" },   // 636044
                { Issuer.AAMVA_Yukon,                   "YT" },   // 604429

                { Issuer.AAMVA_Alabama,                 "AL" },   // 636033
                { Issuer.AAMVA_Alaska,                  "AK" },   // 636059
                { Issuer.AAMVA_AmericanSamoa,           "AS" },   // 604427
                { Issuer.AAMVA_Arizona,                 "AZ" },   // 636026
                { Issuer.AAMVA_Arkansas,                "AR" },   // 636021
                { Issuer.AAMVA_California,              "CA" },   // 636014
                { Issuer.AAMVA_Colorado,                "CO" },   // 636020
                { Issuer.AAMVA_Connecticut,             "CT" },   // 636006
                { Issuer.AAMVA_Delaware,                "DE" },   // 636011
                { Issuer.AAMVA_DistrictOfColumbia,      "DC" },   // 636043
                { Issuer.AAMVA_Florida,                 "FL" },   // 636010
                { Issuer.AAMVA_Georgia,                 "GA" },   // 636055
                { Issuer.AAMVA_Guam,                    "GU" },   // 636019
                { Issuer.AAMVA_Hawaii,                  "HI" },   // 636047
                { Issuer.AAMVA_Idaho,                   "ID" },   // 636050
                { Issuer.AAMVA_Illinois,                "IL" },   // 636035
                { Issuer.AAMVA_Indiana,                 "IN" },   // 636037
                { Issuer.AAMVA_Iowa,                    "IA" },   // 636018
                { Issuer.AAMVA_Kansas,                  "KS" },   // 636022
                { Issuer.AAMVA_Kentucky,                "KY" },   // 636046
                { Issuer.AAMVA_Louisiana,               "LA" },   // 636007
                { Issuer.AAMVA_Maine,                   "ME" },   // 636041
                { Issuer.AAMVA_Maryland,                "MD" },   // 636003
                { Issuer.AAMVA_Massachusetts,           "MA" },   // 636002
                { Issuer.AAMVA_Michigan,                "MI" },   // 636032
                { Issuer.AAMVA_Minnesota,               "MN" },   // 636038
                { Issuer.AAMVA_Mississippi,             "MS" },   // 636051
                { Issuer.AAMVA_Missouri,                "MO" },   // 636030
                { Issuer.AAMVA_Montana,                 "MT" },   // 636008
                { Issuer.AAMVA_Nebraska,                "NE" },   // 636054
                { Issuer.AAMVA_Nevada,                  "NV" },   // 636049
                { Issuer.AAMVA_NewHampshire,            "NH" },   // 636039
                { Issuer.AAMVA_NewJersey,               "NJ" },   // 636036
                { Issuer.AAMVA_NewMexico,               "NM" },   // 636009
                { Issuer.AAMVA_NewYork,                 "NY" },   // 636001
                { Issuer.AAMVA_NorthCarolina,           "NC" },   // 636004
                { Issuer.AAMVA_NorthDakota,             "ND" },   // 636034
                { Issuer.AAMVA_Ohio,                    "OH" },   // 636023
                { Issuer.AAMVA_Oklahoma,                "OK" },   // 636058
                { Issuer.AAMVA_Oregon,                  "OR" },   // 636029
                { Issuer.AAMVA_Pennsylvania,            "PA" },   // 636025
                { Issuer.AAMVA_RhodeIsland,             "RI" },   // 636052
                { Issuer.AAMVA_SouthCarolina,           "SC" },   // 636005
                { Issuer.AAMVA_SouthDakota,             "SD" },   // 636042
                { Issuer.AAMVA_Tennessee,               "TN" },   // 636053
                { Issuer.AAMVA_Texas,                   "TX" },   // 636015
                { Issuer.AAMVA_UsVirginIslands,         "VI" },   // 636062
                { Issuer.AAMVA_Utah,                    "UT" },   // 636040
                { Issuer.AAMVA_Vermont,                 "VT" },   // 636024
                { Issuer.AAMVA_Virginia,                "VA" },   // 636000
                { Issuer.AAMVA_Washington,              "WA" },   // 636045
                { Issuer.AAMVA_WestVirginia,            "WV" },   // 636061
                { Issuer.AAMVA_Wisconsin,               "WI" },   // 636031
                { Issuer.AAMVA_Wyoming,                 "WY" },   // 636060
                { Issuer.AAMVA_DepartmentOfDefense,     "US" },   // 636027
            };

        /// <summary>
        /// A mapping from Blue Ninja Issuer to jurisdiction name.
        /// </summary>
        private static readonly IDictionary<Issuer, string> IssuerNames =
            new Dictionary<Issuer, string>
            {
                { Issuer.AAMVA_Alberta,                 "Alberta" },                   // 990876
                { Issuer.AAMVA_BritishColumbia,         "British Columbia" },          // 636028
                { Issuer.AAMVA_Manitoba,                "Manitoba" },                  // 636048
                { Issuer.AAMVA_NewBrunswick,            "New Brunswick" },             // 636017
                { Issuer.AAMVA_Newfoundland,            "Newfoundland" },              // 636016
                { Issuer.AAMVA_NovaScotia,              "Nova Scotia" },               // 636013
                { Issuer.AAMVA_Ontario,                 "Ontario" },                   // 636012
                { Issuer.AAMVA_PrinceEdwardIsland,      "Prince Edward Island" },      // 604426
                { Issuer.AAMVA_Quebec,                  "Quebec" },                    // 604428
                { Issuer.AAMVA_Saskatchewan,            "Saskatchewan" },              // 636044
                { Issuer.AAMVA_Yukon,                   "Yukon" },                     // 604429

                { Issuer.AAMVA_Alabama,                 "Alabama" },                   // 636033
                { Issuer.AAMVA_Alaska,                  "Alaska" },                    // 636059
                { Issuer.AAMVA_AmericanSamoa,           "American Samoa" },            // 604427
                { Issuer.AAMVA_Arizona,                 "Arizona" },                   // 636026
                { Issuer.AAMVA_Arkansas,                "Arkansas" },                  // 636021
                { Issuer.AAMVA_California,              "California" },                // 636014
                { Issuer.AAMVA_Colorado,                "Colorado" },                  // 636020
                { Issuer.AAMVA_Connecticut,             "Connecticut" },               // 636006
                { Issuer.AAMVA_Delaware,                "Delaware" },                  // 636011
                { Issuer.AAMVA_DistrictOfColumbia,      "District Of Columbia" },      // 636043
                { Issuer.AAMVA_Florida,                 "Florida" },                   // 636010
                { Issuer.AAMVA_Georgia,                 "Georgia" },                   // 636055
                { Issuer.AAMVA_Guam,                    "Guam" },                      // 636019
                { Issuer.AAMVA_Hawaii,                  "Hawaii" },                    // 636047
                { Issuer.AAMVA_Idaho,                   "Idaho" },                     // 636050
                { Issuer.AAMVA_Illinois,                "Illinois" },                  // 636035
                { Issuer.AAMVA_Indiana,                 "Indiana" },                   // 636037
                { Issuer.AAMVA_Iowa,                    "Iowa" },                      // 636018
                { Issuer.AAMVA_Kansas,                  "Kansas" },                    // 636022
                { Issuer.AAMVA_Kentucky,                "Kentucky" },                  // 636046
                { Issuer.AAMVA_Louisiana,               "Louisiana" },                 // 636007
                { Issuer.AAMVA_Maine,                   "Maine" },                     // 636041
                { Issuer.AAMVA_Maryland,                "Maryland" },                  // 636003
                { Issuer.AAMVA_Massachusetts,           "Massachusetts" },             // 636002
                { Issuer.AAMVA_Michigan,                "Michigan" },                  // 636032
                { Issuer.AAMVA_Minnesota,               "Minnesota" },                 // 636038
                { Issuer.AAMVA_Mississippi,             "Mississippi" },               // 636051
                { Issuer.AAMVA_Missouri,                "Missouri" },                  // 636030
                { Issuer.AAMVA_Montana,                 "Montana" },                   // 636008
                { Issuer.AAMVA_Nebraska,                "Nebraska" },                  // 636054
                { Issuer.AAMVA_Nevada,                  "Nevada" },                    // 636049
                { Issuer.AAMVA_NewHampshire,            "New Hampshire" },             // 636039
                { Issuer.AAMVA_NewJersey,               "New Jersey" },                // 636036
                { Issuer.AAMVA_NewMexico,               "New Mexico" },                // 636009
                { Issuer.AAMVA_NewYork,                 "New York" },                  // 636001
                { Issuer.AAMVA_NorthCarolina,           "North Carolina" },            // 636004
                { Issuer.AAMVA_NorthDakota,             "North Dakota" },              // 636034
                { Issuer.AAMVA_Ohio,                    "Ohio" },                      // 636023
                { Issuer.AAMVA_Oklahoma,                "Oklahoma" },                  // 636058
                { Issuer.AAMVA_Oregon,                  "Oregon" },                    // 636029
                { Issuer.AAMVA_Pennsylvania,            "Pennsylvania" },              // 636025
                { Issuer.AAMVA_RhodeIsland,             "Rhode Island" },              // 636052
                { Issuer.AAMVA_SouthCarolina,           "South Carolina" },            // 636005
                { Issuer.AAMVA_SouthDakota,             "South Dakota" },              // 636042
                { Issuer.AAMVA_Tennessee,               "Tennessee" },                 // 636053
                { Issuer.AAMVA_Texas,                   "Texas" },                     // 636015
                { Issuer.AAMVA_UsVirginIslands,         "US Virgin Islands" },         // 636062
                { Issuer.AAMVA_Utah,                    "Utah" },                      // 636040
                { Issuer.AAMVA_Vermont,                 "Vermont" },                   // 636024
                { Issuer.AAMVA_Virginia,                "Virginia" },                  // 636000
                { Issuer.AAMVA_Washington,              "Washington" },                // 636045
                { Issuer.AAMVA_WestVirginia,            "West Virginia" },             // 636061
                { Issuer.AAMVA_Wisconsin,               "Wisconsin" },                 // 636031
                { Issuer.AAMVA_Wyoming,                 "Wyoming" },                   // 636060
                { Issuer.AAMVA_DepartmentOfDefense,     "DOD" },                       // 636027
            };

        #endregion Fields

        /// <summary>
        /// Matches any run of whitespace, so replacing with a single space collapses "ANN   MARIE"
        /// to "ANN MARIE"; shared by all instances.
        /// </summary>
        private static readonly Regex regex = new Regex(@"\s+");

        /// <summary>
        /// Kept for the Barcode and Magstripe fields and for the tag scan in GetValueForTag, which
        /// reads the raw text rather than the parsed object.
        /// </summary>
        private string rawData;
        /// <summary>
        /// Null means the input was not parsed; IsParsed reports this and GetField returns null for
        /// every field while it is null.
        /// </summary>
        private IIdentification dlid;

        #region Constructor(s)

        /// <summary>
        /// Runs once before the first instance is created, so the library licence is set up before
        /// any parse call.
        /// </summary>
        static BlueNinjaParser()
        {
            try
            {
                // Looks for the licence file beside the executing assembly, not in the working
                // directory.
                var licenseFile = new FileInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "DLIDLib.license"));
                Parser.License.Init(licenseFile.FullName);
            }
            catch (Exception e)
            {
                // A licence failure is only logged, so instances can still be built; the warning
                // text expects their fields to come back empty.
                Log.Warning(e, "Failed to initialize Blue Ninja Parser. No fields will be available.");
            }
        }

        /// <summary>
        /// Initialize the Blue Ninja DL parser by providing the raw barcode data to be
        /// parsed.
        /// </summary>
        /// <param name="rawData">The raw barcode data to be parsed.</param>
        public BlueNinjaParser(string rawData)
        {
            // Stored before parsing so the raw-text fields still have the input if parsing fails.
            this.rawData = rawData;

            bool parsed;
            try
            {
                // The library fills dlid through the ref parameter and reports success as a bool;
                // any exception is treated the same as a false result.
                parsed = Parser.TryParse(rawData, ref dlid);
            }
            catch
            {
                // DLIDLib shouldn't throw any exceptions out here; this is a conversion
                // of exception to boolean convenience method ...
                parsed = false;
            }

            if (!parsed)
            {
                Log.Debug("BlueNinjaParser: Data could not be parsed. No fields will be available.");
                // Forces dlid back to null because TryParse may have assigned it before returning
                // false, and IsParsed depends on null meaning failure.
                dlid = null;
            }
        }


        // Optional constructor, for easier debugging.
        public BlueNinjaParser(string rawData, out Exception x)
        {
            // Reports the parse failure to the caller through x instead of hiding it behind a
            // bool.
            this.rawData = rawData;

            try
            {
                // If Parse throws, this assignment never happens, so dlid keeps its default null
                // in both catch branches.
                dlid = Parser.Parse(rawData);
                x = null;
            }
            catch (InvalidFormatException e)             // expected
            {
                // An input the library does not recognize is logged as a warning, and the
                // exception is still handed back through x.
                Log.Warning(e, "Data specified not in recognized format.");
                x = e;
            }
            catch (Exception e)                         // unexpected
            {
                // Any other exception is logged and returned in x as well, with dlid set to null.
                Log.Warning(e, "Failed to parse data. No fields will be available.");
                dlid = null;
                x = e;
            }
        }

        #endregion Constructor(s)

        #region Functionality

        /// <summary>
        /// Did we successfully parse the raw barcode data?
        /// </summary>
        public bool IsParsed
        {
            // True only when the constructor got an identification object back from the library.
            get { return dlid != null; }
        }

        /// <summary>
        /// Retrieve the value of the specified field from the barcode, if present.
        /// </summary>
        /// <param name="fieldMnemonic">The field whose value we want.</param>
        /// <returns>The value, or null.</returns>
        public string GetField(IntelliCheckParser.FieldMnemonic fieldMnemonic)
        {
            // avoid any issues with resolution of enum to string
            return GetField(fieldMnemonic.ToString());
        }

        /// <summary>
        /// Returns the rest of the line that starts with the given tag, or an empty string when no
        /// such line exists. The pattern needs a newline before the tag, so a tag at the very start
        /// of the raw text is not found; only the first match is used.
        /// </summary>
        public string GetValueForTag(string fieldTag)
        {
            var fieldValue = string.Empty;

            // The tag is placed into the pattern as given. The value ends at the next newline or
            // NUL. For example, "\nDCSDOE\n" with tag DCS yields "DOE".
            var fieldPattern = @"\n"+fieldTag + @"([^\n]+)?[\n\0]";
            Match match = Regex.Match(rawData, fieldPattern);

            if (match.Success)
            {
                // When the tag line has nothing after the tag, the optional group does not take
                // part, and Value is an empty string rather than null.
                fieldValue = match.Groups[1].Value;
            }

            return fieldValue;
        }


        /// <summary>
        /// Fallback for the name fields only: it rebuilds them from tagged lines in the raw text.
        /// Any other name falls through the switch and returns an empty string, never null.
        /// </summary>
        public string GetFieldRetry(string fieldMnemonic)
        {
            var fieldValue = string.Empty;
            switch (fieldMnemonic)
            {
                case "Surname":
                    fieldValue = GetValueForTag("DCS");
                    break;
                case "FirstName":
                    fieldValue = GetValueForTag("DAC");
                    break;
                case "MiddleName":
                    fieldValue = GetValueForTag("DAD");
                    break;
                case "GivenName":
                    // Missing parts leave spaces that only the final Trim removes at the ends. A
                    // first name "ANN" with no middle name gives "ANN " and then "ANN".
                    fieldValue = string.Format("{0} {1}", GetValueForTag("DAC"), GetValueForTag("DAD"));
                    break;
                case "NameSuffix":
                    fieldValue = GetValueForTag("DCU");
                    break;
                case "FullName":
                    // Empty inner parts leave doubled spaces inside the result. For example, first
                    // "ANN", no middle name, last "DOE" and no suffix give "ANN  DOE" after
                    // trimming.
                    fieldValue = string.Format("{0} {1} {2} {3}", GetValueForTag("DAC"), GetValueForTag("DAD"), GetValueForTag("DCS"), GetValueForTag("DCU"));
                    break;
            }

            // Trims only the ends; the caller turns an empty result into null.
            return fieldValue.Trim();
        }

        /// <summary>
        /// Retrieve a field from the barcode by field mnemonic.
        /// </summary>
        /// <param name="fieldMnemonic">The field one wishes to retrieve.</param>
        /// <returns>The field data, it will be null if not present or has no data.</returns>
        public string GetField(string fieldMnemonic)
        {
            // Stays null if any step throws, unless a case has already assigned a value; the catch
            // at the end returns whatever data holds at that point.
            string data = null;
            // With no parsed object, no case runs and the raw-text retry is skipped too, so every
            // field is null.
            if (dlid != null)
            {
                try
                {
                    switch (fieldMnemonic)
                        {
                            case "Barcode":
                                data = rawData;
                                break;


                            case "Magstripe":
                                data = rawData;
                                break;


                            // Document numbers get issuer-specific grouping; see
                            // FormatDocumentNumber.
                            case "DocumentNumber":
                                data = FormatDocumentNumber(dlid);
                                break;

                            // Issuers missing from the map yield null, which then falls through to
                            // the retry and ends as null.
                            case "IssuingStateCode":
                                data = IssuerCodes.ContainsKey(dlid.Issuer)
                                           ? IssuerCodes[dlid.Issuer]
                                           : null;
                                break;

                            case "IssuingStateName":
                                data = IssuerNames.ContainsKey(dlid.Issuer)
                                           ? IssuerNames[dlid.Issuer]
                                           : null;
                                break;

                            // Ontario and Minnesota treat a missing expiry as absent. Every other
                            // issuer reports "NEVER" for both the minimum and the maximum date.
                            case "ExpirationDate":
                                switch (dlid.Issuer)
                                {
                                    case Issuer.AAMVA_Ontario:
                                    case Issuer.AAMVA_Minnesota:
                                        // For these two issuers only DateTime.MinValue is treated
                                        // as missing, so a DateTime.MaxValue expiry is formatted
                                        // as 12/31/9999.
                                        data = dlid.ExpirationDate.Equals(DateTime.MinValue)
                                            ? null
                                            : dlid.ExpirationDate.ToString("MM/dd/yyyy");
                                        break;

                                    default:
                                        data = (dlid.ExpirationDate.Equals(DateTime.MinValue) ||
                                                dlid.ExpirationDate.Equals(DateTime.MaxValue))
                                            ? "NEVER"
                                            : dlid.ExpirationDate.ToString("MM/dd/yyyy");
                                        break;
                                }
                                break;

                            case "BirthDate":
                                // Formatted with no check for a missing value, unlike the
                                // expiration date.
                                data = dlid.Birthdate.ToString("MM/dd/yyyy");
                                break;

                            case "IssueDate":
                                // Only the PDF and military types carry an issue date. For other
                                // types, and for a PDF object without one, data stays null.
                                if (dlid is DLID_PDF)
                                {
                                    data = (dlid as DLID_PDF).IssueDate.HasValue
                                        ? (dlid as DLID_PDF).IssueDate.Value.ToString("MM/dd/yyyy")
                                        : null;
                                }
                                else if (dlid is IMilitaryID)
                                {
                                    data = (dlid as IMilitaryID).IssueDate.ToString("MM/dd/yyyy");
                                }
                                break;


                            // Joins first and middle names. The Trim removes the trailing space
                            // when the middle name is empty, but spaces inside either part are
                            // kept as they are.
                            case "GivenName":
                                {
                                    string first = dlid.Name.FirstName ?? string.Empty;
                                    string middle = dlid.Name.MiddleNames ?? string.Empty;
                                    data = string.Format("{0} {1}", first, middle).Trim();
                                } break;

                            case "NameSuffix":
                                {
                                    string suffix = dlid.Name.Suffix ?? string.Empty;
                                    // Collapses internal whitespace so the suffix compares cleanly
                                    // with the marker below.
                                    data = regex.Replace(suffix.Trim(), " ").Trim();
                                    // A suffix equal to DCLW is blanked. The empty value then
                                    // triggers the retry, which reads the DCU tag from the raw
                                    // text instead.
                                    if (data != null && data.CompareTo("DCLW") == 0)
                                        data = string.Empty;
                                } break;

                            case "Surname":
                                {
                                    string last = dlid.Name.LastName ?? string.Empty;
                                    data = regex.Replace(last.Trim(), " ").Trim();
                                    // Removes one trailing comma, so "DOE," becomes "DOE" but
                                    // "DOE,," keeps one comma.
                                    if (data != null && data.EndsWith(","))
                                        data = data.Substring(0, data.Length - 1);
                                } break;

                            case "FirstName":
                                {
                                    string first = dlid.Name.FirstName ?? string.Empty;
                                    data = regex.Replace(first.Trim(), " ").Trim();
                                } break;

                            case "MiddleName":
                                {
                                    string middle = dlid.Name.MiddleNames ?? string.Empty;
                                    data = regex.Replace(middle.Trim(), " ").Trim();
                                } break;


                            case "FullName":
                                // A valid name uses the library's own string form. Otherwise the
                                // code rebuilds the name from its parts when no raw name exists,
                                // or returns the raw name unchanged.
                                if (dlid.Name.IsValid)
                                    data = regex.Replace(dlid.Name.ToString(), " ").Trim();
                                else if (dlid.Name.RawName == null)
                                {
                                    // Every part is null-safe, so missing parts only add spaces,
                                    // and the whitespace regex collapses those.
                                    string first = dlid.Name.FirstName ?? string.Empty;
                                    string middle = dlid.Name.MiddleNames ?? string.Empty;
                                    string last = dlid.Name.LastName ?? string.Empty;
                                    string suffix = dlid.Name.Suffix ?? string.Empty;
                                    data = regex.Replace(string.Format("{0} {1} {2} {3}", first,
                                                                       middle, last, suffix
                                                              ), " ").Trim();
                                }
                                else
                                    data = dlid.Name.RawName ?? string.Empty;

                                // One trailing comma is removed from whichever form was chosen
                                // above.
                                if (data != null && data.EndsWith(","))
                                    data = data.Substring(0, data.Length - 1);

                                // Cuts the five characters of " DCLW" when the name ends with that
                                // marker.
                                if (data != null && data.EndsWith(" DCLW"))
                                    data = data.Substring(0, data.Length - 5);
                                break;


                            case "AddressLine1":
                                if (dlid is DLID_PDF1 && (dlid as DLID_PDF1).ResidenceAddress is ResidenceAddressItem && ! string.IsNullOrEmpty((dlid as DLID_PDF1).ResidenceAddress.Address1))
                                    data = (dlid as DLID_PDF1).ResidenceAddress.Address1;
                                else if (dlid is DLID_PDF1 && (dlid as DLID_PDF1).MailingAddress is MailingAddressItem && !string.IsNullOrEmpty((dlid as DLID_PDF1).MailingAddress.Address1))
                                    data = (dlid as DLID_PDF1).MailingAddress.Address1;
                                else
                                    data = dlid.Address.Address1;

                                // Removes one trailing comma, as the other address parts do.
                                if (data != null && data.EndsWith(","))
                                    data = data.Substring(0, data.Length - 1);
                                break;

                            // Same residence, mailing, generic fallback as AddressLine1, applied
                            // to the second line.
                            case "AddressLine2":
                                if (dlid is DLID_PDF1 && (dlid as DLID_PDF1).ResidenceAddress is ResidenceAddressItem && !string.IsNullOrEmpty((dlid as DLID_PDF1).ResidenceAddress.Address2))
                                    data = (dlid as DLID_PDF1).ResidenceAddress.Address2;
                                else if (dlid is DLID_PDF1 && (dlid as DLID_PDF1).MailingAddress is MailingAddressItem && !string.IsNullOrEmpty((dlid as DLID_PDF1).MailingAddress.Address2))
                                    data = (dlid as DLID_PDF1).MailingAddress.Address2;
                                else
                                    data = dlid.Address.Address2;

                                if (data != null && data.EndsWith(","))
                                    data = data.Substring(0, data.Length - 1);
                                break;

                            // Same fallback order, applied to the city.
                            case "AddressCity":
                                if (dlid is DLID_PDF1 && (dlid as DLID_PDF1).ResidenceAddress is ResidenceAddressItem && !string.IsNullOrEmpty((dlid as DLID_PDF1).ResidenceAddress.City))
                                    data = (dlid as DLID_PDF1).ResidenceAddress.City;
                                else if (dlid is DLID_PDF1 && (dlid as DLID_PDF1).MailingAddress is MailingAddressItem && !string.IsNullOrEmpty((dlid as DLID_PDF1).MailingAddress.City))
                                    data = (dlid as DLID_PDF1).MailingAddress.City;
                                else
                                    data = dlid.Address.City;

                                if (data != null && data.EndsWith(","))
                                    data = data.Substring(0, data.Length - 1);
                                break;

                            // Same fallback order, applied to the state.
                            case "AddressState":
                                if (dlid is DLID_PDF1 && (dlid as DLID_PDF1).ResidenceAddress is ResidenceAddressItem && !string.IsNullOrEmpty((dlid as DLID_PDF1).ResidenceAddress.State))
                                    data = (dlid as DLID_PDF1).ResidenceAddress.State;
                                else if (dlid is DLID_PDF1 && (dlid as DLID_PDF1).MailingAddress is MailingAddressItem && !string.IsNullOrEmpty((dlid as DLID_PDF1).MailingAddress.State))
                                    data = (dlid as DLID_PDF1).MailingAddress.State;
                                else
                                    data = dlid.Address.State;

                                if (data != null && data.EndsWith(","))
                                    data = data.Substring(0, data.Length - 1);
                                break;

                            // Same fallback order as the other address parts, followed by trimming
                            // of zero-filled extensions.
                            case "AddressPostalCode":
                                if (dlid is DLID_PDF1 && (dlid as DLID_PDF1).ResidenceAddress is ResidenceAddressItem && !string.IsNullOrEmpty((dlid as DLID_PDF1).ResidenceAddress.ZipCode))
                                    data = (dlid as DLID_PDF1).ResidenceAddress.ZipCode;
                                else if (dlid is DLID_PDF1 && (dlid as DLID_PDF1).MailingAddress is MailingAddressItem && !string.IsNullOrEmpty((dlid as DLID_PDF1).MailingAddress.ZipCode))
                                    data = (dlid as DLID_PDF1).MailingAddress.ZipCode;
                                else
                                    data = dlid.Address.ZipCode;

                                if (!string.IsNullOrEmpty(data))
                                {
                                    // "12345-0000" becomes "12345". The length check keeps a bare
                                    // five-character code from being cut.
                                    if (data.Length > 5 && data.EndsWith("-0000"))
                                        data = data.Substring(0, data.Length - 5);
                                    // Covers nine-digit codes with no hyphen: "123450000" becomes
                                    // "12345".
                                    if (data.Length > 5 && data.EndsWith("0000"))
                                        data = data.Substring(0, data.Length - 4);
                                    // Has no length guard, so "12345-00" becomes "12345" and a
                                    // value of just "-00" becomes empty.
                                    if (data.EndsWith("-00"))
                                        data = data.Substring(0, data.Length - 3);
                                }
                                break;

                            // Builds a multi-line address by calling GetField for each part, so
                            // each part has already been through the fallback and upper-casing.
                            // Lines are separated by the Unicode line separator U+2028.
                            case "Address":
                                {
                                    var line1 = GetField("AddressLine1");
                                    var line2 = GetField("AddressLine2");
                                    var city = GetField("AddressCity");
                                    var state = GetField("AddressState");
                                    var postalCode = GetField("AddressPostalCode");

                                    var sb = new StringBuilder();
                                    sb.Append(line1);
                                    if (!string.IsNullOrEmpty(line2) && sb.Length > 0 && line2.Length > 0)
                                    {
                                        sb.Append("\u2028");
                                        sb.Append(line2);
                                    }
                                    // The city line also needs existing text and either a city or
                                    // a state. For example, "1 MAIN ST", "TOWN", "ST" and "12345"
                                    // give "1 MAIN ST", U+2028, then "TOWN, ST  12345".
                                    if (sb.Length > 0)
                                    {
                                        if( (!string.IsNullOrEmpty(city) && city.Length > 0)
                                            || (!string.IsNullOrEmpty(state) && state.Length > 0))
                                        {
                                            sb.Append("\u2028");
                                            sb.Append(city);
                                            sb.Append(", ");
                                            sb.Append(state);
                                            if(!string.IsNullOrEmpty(postalCode))
                                            {
                                                sb.Append("  ");
                                                // Repeats the zero-extension trimming on the postal
                                                // code; the AddressPostalCode case has normally
                                                // trimmed it already.
                                                var newPostalCode = postalCode;
                                                if (newPostalCode.Length > 5 && newPostalCode.EndsWith("-0000"))
                                                    newPostalCode = newPostalCode.Substring(0, newPostalCode.Length - 5);
                                                if (newPostalCode.Length > 5 && newPostalCode.EndsWith("0000"))
                                                    newPostalCode = newPostalCode.Substring(0, newPostalCode.Length - 4);
                                                if (newPostalCode.EndsWith("-00"))
                                                    newPostalCode = newPostalCode.Substring(0, newPostalCode.Length - 3);
                                                sb.Append(newPostalCode);
                                            }
                                        }
                                    }
                                    // An empty builder gives an empty string, which the retry and
                                    // empty checks below turn into null.
                                    data = sb.ToString();
                                } break;

                            case "Sex":
                                // Any gender other than male or female becomes null.
                                switch (dlid.Gender)
                                {
                                    case Gender.Male:
                                        data = "M";
                                        break;

                                    case Gender.Female:
                                        data = "F";
                                        break;

                                    default:
                                        data = null;
                                        break;
                                }
                                break;

                            case "HairColor":
                                // None and Other become null. Every other value becomes its enum
                                // name, and the final upper-casing changes "Gray" to "GRAY".
                                switch (dlid.HairColor)
                                {
                                    case HairColor.None:
                                    case HairColor.Other:
                                        data = null;
                                        break;

                                    case HairColor.Gray:
                                        data = "Gray";
                                        break;

                                    case HairColor.Red:
                                        data = "Red";
                                        break;

                                    default:
                                        data = dlid.HairColor.ToString();
                                        break;
                                }
                                break;

                            case "EyeColor":
                                // None, NotSpecified and Other become null; the rest use the enum
                                // name, upper-cased later.
                                switch (dlid.EyeColor)
                                {
                                    case EyeColor.None:
                                    case EyeColor.NotSpecified:
                                    case EyeColor.Other:
                                        data = null;
                                        break;

                                    default:
                                        data = dlid.EyeColor.ToString();
                                        break;
                                }
                                break;


                            case "WeightInLbs":
                                // Zero is treated as missing.
                                data = dlid.Weight.Lbs == 0 ? null : dlid.Weight.Lbs.ToString();
                                break;

                            case "WeightInKgs":
                                // Uses the library's rounded kilogram value; zero is treated as
                                // missing.
                                data = dlid.Weight.KilogramsRounded == 0 ? null : dlid.Weight.KilogramsRounded.ToString();
                                break;

                            case "HeightInFeetAndInches":
                                // Zero total inches leaves data null, so a missing height ends as
                                // null after the retry.
                                if (dlid.Height.Inches != 0)
                                {
                                    int i = dlid.Height.Inches;

                                    // Splits total inches into feet and inches: 70 gives 5 and 10,
                                    // written as 5' 10".
                                    int feet = i / 12;
                                    int inches = i % 12;

                                    data = string.Format("{0}' {1}\"", feet, inches);
                                }
                                break;

                            case "HeightInInCm":
                                // Zero centimetres is treated as missing.
                                data = dlid.Height.Cm == 0 ? null : dlid.Height.Cm.ToString();
                                break;

                            case "DriverClassCodes":
                                // Only the DLID type carries jurisdiction codes; other types leave
                                // data null.
                                if (dlid is DLID)
                                {
                                    data = (dlid as DLID).JurisdictionVehicleClass.Codes;
                                    // The literal "None", in any case, is treated as having no
                                    // codes.
                                    if (data != null && data.Equals("None", StringComparison.OrdinalIgnoreCase))
                                        data = null;
                                }
                                break;

                            case "Restrictions":
                                if (dlid is DLID)
                                {
                                    data = (dlid as DLID).JurisdictionRestrictions.Codes;
                                    if (data != null && data.Equals("None", StringComparison.OrdinalIgnoreCase))
                                        data = null;
                                }
                                break;

                            case "Endorsements":
                                if (dlid is DLID)
                                {
                                    data = (dlid as DLID).JurisdictionEndorsements.Codes;
                                    if (data != null && data.Equals("None", StringComparison.OrdinalIgnoreCase))
                                        data = null;
                                }
                                break;

                            case "SocialSecurityNumber":
                                {
                                    string ssn = null;
                                    // PDF licences supply their own SSN field, and military IDs
                                    // use their ID number. Other types leave ssn null.
                                    if (dlid is DLID_PDF)
                                        ssn = (dlid as DLID_PDF).SSN;
                                    else if (dlid is IMilitaryID)
                                        ssn = dlid.IdNumber;
                                    if (!string.IsNullOrEmpty(ssn))
                                    {
                                        // Hyphens are removed first, so both "123-45-6789" and
                                        // "123456789" reach the length check as nine characters.
                                        ssn = ssn.Replace("-", string.Empty);
                                        // Nine characters are grouped 3-2-4, giving "123-45-6789".
                                        // Any other length is returned without hyphens.
                                        if (ssn.Length == 9)
                                            ssn = string.Format("{0}-{1}-{2}", ssn.Substring(0, 3), ssn.Substring(3, 2), ssn.Substring(5, 4));
                                        data = ssn;
                                    }

                                    // For Tennessee, a missing value or the placeholder texts "On
                                    // File" and "None Provided" (any case) become null. For other
                                    // issuers such text is returned as it is.
                                    if (dlid.Issuer == Issuer.AAMVA_Tennessee &&
                                        (ssn == null || ssn.Equals("On File", StringComparison.InvariantCultureIgnoreCase) || ssn.Equals("None Provided", StringComparison.InvariantCultureIgnoreCase)))
                                        data = null;
                                } break;

                            case "OrganDonor":
                                // Only PDF licences carry the flag; None and NotSpecified become
                                // null, and other values use the enum name.
                                data = dlid is DLID_PDF
                                           ? (((dlid as DLID_PDF).OrganDonor == OptionalYesNo.None || (dlid as DLID_PDF).OrganDonor == OptionalYesNo.NotSpecified)
                                                  ? null
                                                  : ((dlid as DLID_PDF).OrganDonor.ToString()))
                                           : null;
                                break;

                            case "IntelliCheckUniqueID":
                                data = null;
                                break;

                            // Only the DLID_PDF2 type supplies a discriminator. Values shorter
                            // than seven characters are dropped.
                            case "DocumentDiscriminator":
                                data = dlid is DLID_PDF2 ? (dlid as DLID_PDF2).DocumentDiscriminator : null;
                                if (data != null && data.Length < 7)
                                    data = null;
                                break;

                            case "RealIdCompliant":
                                // Maps the compliance type to "True", "False" or null, and logs
                                // which case applied.
                                if (dlid is DLID_PDF4)
                                {
                                    switch ((dlid as DLID_PDF4).ComplianceType)
                                    {
                                        // NotSpecified is logged as a warning and skipped.
                                        case ComplianceType.NotSpecified:
                                            Log.Warning("Barcode indicates REAL ID Compliant status 'Invalid' - skipping field");
                                            data = null;
                                            break;

                                        case ComplianceType.Unspecified:
                                            Log.Debug("Barcode indicates REAL ID Compliant status 'Unspecified' - skipping field");
                                            data = null;
                                            break;

                                        // Both materially and fully compliant count as compliant.
                                        case ComplianceType.MateriallyCompliant:
                                            Log.Debug("Barcode indicates REAL ID Compliant status 'MateriallyCompliant' - treating as True");
                                            data = "True";
                                            break;

                                        case ComplianceType.FullyCompliant:
                                            Log.Debug("Barcode indicates REAL ID Compliant status 'FullyCompliant' - treating as True");
                                            data = "True";
                                            break;

                                        case ComplianceType.NonCompliant:
                                            Log.Debug("Barcode indicates REAL ID Compliant status 'NonCompliant' - treating as False");
                                            data = "False";
                                            break;

                                        default:
                                            Log.Warning("Unexpected REAL ID Compliant status in barcode - skipping field");
                                            data = null;
                                            break;
                                    }
                                }
                                else
                                    data = null;
                                break;

                            // Returns the rank text for any military ID, and null otherwise.
                            case "Rank":
                                data = dlid is IMilitaryID ? (dlid as IMilitaryID).Rank : null;
                                break;

                            // For common access cards the pay grade is built from two code fields;
                            // the Teslin types supply it directly.
                            case "PayGrade":
                                data = null;
                                if (dlid is MilitaryID_CAC)
                                {
                                    var id = dlid as MilitaryID_CAC;
                                    var cat = id.PPC;
                                    var level = id.PPGC;
                                    // Both codes need at least two characters, and the category
                                    // "MC" is excluded. A null code throws here, and the outer
                                    // catch then returns null.
                                    if (cat.Length > 1 && level.Length > 1 && cat != "MC")
                                    {
                                        // A leading M is dropped from the category, and
                                        // int.TryParse drops leading zeros: category "ME" with
                                        // level "05" gives "E5".
                                        var cat2 = cat[0] == 'M' ? cat.Substring(1) : cat;   // remove 'M' prefix if needed
                                        int level2;
                                        if (int.TryParse(level, out level2))
                                            data = cat2 + level2.ToString();
                                    }
                                }
                                else if (dlid is MilitaryID_TeslinUS2)
                                    data = (dlid as MilitaryID_TeslinUS2).PayGrade;
                                else if (dlid is MilitaryID_TeslinCV)
                                    data = (dlid as MilitaryID_TeslinCV).PayGrade;
                                break;

                            default:
                                // Unknown names yield null here, then an empty string from the
                                // retry, and end as null.
                                data = null;
                                break;


                        }


                    // Runs for every field, not just names. Only the name fields can recover a
                    // value; the rest get an empty string back.
                    if (string.IsNullOrEmpty(data))
                    {
                        data = GetFieldRetry(fieldMnemonic);
                    }

                    // An empty string is reported as null, so callers only ever see null or
                    // non-empty text.
                    if (data != null && data.Length == 0)
                        data = null;

                    // convert to upper case for consistency
                    if (data != null && fieldMnemonic != "RealIdCompliant")
                        data = data.ToUpper();
                }
                catch (Exception e)
                {
                    // The warning carries no field name; the exception itself goes to the internal
                    // log.
                    Log.Warning("Blue Ninja Exception: Error while extracting field. No data returned.");
                    Log.Internal(e);
                }
            }

            return data;
        }

        #endregion Functionality

        #region Utility

        /// <summary>
        /// Inserts separators into the ID number for certain issuers, but only when the number has
        /// that issuer's expected length. Otherwise, and for unlisted issuers, the number is
        /// returned unchanged. A null number is returned as null.
        /// </summary>
        private static string FormatDocumentNumber(IIdentification dlid)
        {
            string number = dlid.IdNumber;
            if (number != null)
                switch (dlid.Issuer)
                {
                    case Issuer.AAMVA_Colorado:
                        // Nine characters are grouped 2-3-4: "ABCDEFGHI" becomes "AB-CDE-FGHI".
                        if (number.Length == 9)
                            number = string.Format("{0}-{1}-{2}", number.Substring(0, 2), number.Substring(2, 3), number.Substring(5));
                        break;

                    case Issuer.AAMVA_Florida:
                        // Thirteen characters are grouped 4-3-2-3-1: "ABCDEFGHIJKLM" becomes
                        // "ABCD-EFG-HI-JKL-M".
                        if (number.Length == 13)
                            number = string.Format("{0}-{1}-{2}-{3}-{4}", number.Substring(0, 4), number.Substring(4, 3), number.Substring(7, 2), number.Substring(9, 3), number.Substring(12));
                        break;

                    case Issuer.AAMVA_Illinois:
                        if (number.Length == 12)
                            number = string.Format("{0}-{1}-{2}", number.Substring(0, 4), number.Substring(4, 4), number.Substring(8));
                        break;

                    case Issuer.AAMVA_Indiana:
                        if (number.Length == 10)
                            number = string.Format("{0}-{1}-{2}", number.Substring(0, 4), number.Substring(4, 2), number.Substring(6));
                        break;

                    case Issuer.AAMVA_Kansas:
                        if (number.Length == 9)
                            number = string.Format("{0}-{1}-{2}", number.Substring(0, 3), number.Substring(3, 2), number.Substring(5));
                        break;

                    case Issuer.AAMVA_Kentucky:
                        if (number.Length == 9)
                            number = string.Format("{0}-{1}-{2}", number.Substring(0, 3), number.Substring(3, 3), number.Substring(6));
                        break;

                    case Issuer.AAMVA_Manitoba:
                        if (number.Length == 12)
                            number = string.Format("{0}-{1}-{2}-{3}", number.Substring(0, 2), number.Substring(2, 2), number.Substring(4, 2), number.Substring(6));
                        break;

                    case Issuer.AAMVA_NewYork:
                        // New York groups with spaces instead of hyphens, 3-3-3.
                        if (number.Length == 9)
                            number = string.Format("{0} {1} {2}", number.Substring(0, 3), number.Substring(3, 3), number.Substring(6));
                        break;

                    case Issuer.AAMVA_NorthDakota:
                        if (number.Length == 9)
                            number = string.Format("{0}-{1}-{2}", number.Substring(0, 3), number.Substring(3, 2), number.Substring(5));
                        break;

                    case Issuer.AAMVA_Ontario:
                        // Fifteen characters are grouped 5-5-5.
                        if (number.Length == 15)
                            number = string.Format("{0}-{1}-{2}", number.Substring(0, 5), number.Substring(5, 5), number.Substring(10));
                        break;

                    case Issuer.AAMVA_Pennsylvania:
                        // Pennsylvania also uses spaces, grouping eight characters 2-3-3.
                        if (number.Length == 8)
                            number = string.Format("{0} {1} {2}", number.Substring(0, 2), number.Substring(2, 3), number.Substring(5));
                        break;

                    case Issuer.AAMVA_Virginia:
                        if (number.Length == 9)
                            number = string.Format("{0}-{1}-{2}", number.Substring(0, 3), number.Substring(3, 2), number.Substring(5));
                        break;

                    case Issuer.AAMVA_Wisconsin:
                        // Fourteen characters are grouped 4-4-4-2.
                        if (number.Length == 14)
                            number = string.Format("{0}-{1}-{2}-{3}", number.Substring(0, 4), number.Substring(4, 4), number.Substring(8, 4), number.Substring(12));
                        break;

                    case Issuer.AAMVA_DepartmentOfDefense:
                        if (number.Length == 9)
                            number = string.Format("{0}-{1}-{2}", number.Substring(0, 3), number.Substring(3, 2), number.Substring(5));
                        break;
                }

            return number;
        }

        #endregion Utility


        /// <summary>
        /// Turns newline-separated magstripe lines into tracks joined by carriage returns, each
        /// wrapped in its start sentinel and "?". Returns null when there are more lines than known
        /// tracks, and wraps any failure, a null input included, in an ApplicationException.
        /// </summary>
        public static string ReformatMS(string rawData)
        {
            // Magstripe data is sent from the top down, but requires reformatting before being processed.
            //
            // The legacy implementation used VB6 functions for manipulation/re-assembly -- they're easier to read and maintain!
            //
            try
            {
                // CRLF and LF are both accepted as separators, and blank lines are dropped, so
                // later tracks shift into earlier positions.
                var rawTracks = rawData.Replace("\r\n", "\n").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                // At most three lines are accepted, which keeps the index i within MaxTrackLength
                // and StartSentinels below.
                if (rawTracks.Count() > MaxTrackLength.Count())
                    return null;

                for (var i = 0; i < rawTracks.Length; i++)
                {
                    // Strips carriage returns left at the end of a line, such as one from a lone
                    // CR before an LF.
                    rawTracks[i] = rawTracks[i].TrimEnd('\r');
                    // Lines of five characters or fewer become empty tracks with no sentinels.
                    if (rawTracks[i].Length > 5)
                    {
                        // Trim off the unique id prefix, and trailing space padding.
                        rawTracks[i] = rawTracks[i].Substring(5);
                        // Compares the track's length minus two with the track's maximum. When the
                        // result is positive and that many trailing characters are all spaces, the
                        // track is cut to the maximum minus two characters.
                        var numOfPadding = MaxTrackLength[i] - (rawTracks[i].Length - 2);
                        if (numOfPadding > 0 && Strings.Right(rawTracks[i], numOfPadding) == Strings.StrDup(numOfPadding, " "))
                            rawTracks[i] = Strings.Left(rawTracks[i], MaxTrackLength[i] - 2);

                        // Re-surround each track with their start and end sentinel values.
                        rawTracks[i] = StartSentinels[i] + rawTracks[i] + "?";
                    }
                    else
                        rawTracks[i] = "";
                }

                // Re-assemble the tracks into a single string.
                return Strings.Join(rawTracks, "\r");
            }
            catch (Exception exc)
            {
                // Any failure, including a null input, reaches the caller as an
                // ApplicationException that wraps the original exception.
                throw new ApplicationException("Exception while reformatting MS data.", exc);
            }
        }


        /// <summary>
        /// Maximum track lengths, indexed in step with the track order of the input.
        /// </summary>
        private static readonly int[] MaxTrackLength = new[] { 82, 40, 82 };
        /// <summary>
        /// Start sentinels per track: '%' for the first and third tracks and ';' for the second.
        /// </summary>
        private static readonly char[] StartSentinels = new[] { '%', ';', '%' };
    }
}
