using System;
using System.Linq;
using App.DriverLicensing;
using MelmeVel.DLIDLib.AAMVA;
using MelmeVel.DLIDLib.Decryption;
using MelmeVel.DLIDLib.Immigration;
using MelmeVel.DLIDLib.Licensing;
using MelmeVel.DLIDLib.Military;
using MelmeVel.DLIDLib.Other;
using MelmeVel.DLIDLib.TravelDocuments;
using MelmeVel.DLIDLib.UnitNormalization;
using MelmeVel.DLIDLib.Validation;

namespace MelmeVel.DLIDLib
{
    /// <summary>
    /// The parser used to decrypt, validate, and populate any of the identification types supported by DLIDLib.
    /// </summary>
    public sealed class Parser
    {

        #region constructor

        /// <summary>
        /// Sets up instance.
        /// </summary>
        public Parser() { }

        #endregion

        #region static fields and properties



        /// <summary>
        /// Get the version of DLIDLib.
        /// </summary>
        /// <value>The DLIDLib version assembly attribute.</value>
        public static Version Version
        {
            get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version; }
        }

        /// <summary>
        /// Off by default, so counterfeit findings do not stop a parse unless a caller opts in.
        /// </summary>
        private static bool exceptionOnCounterfeit = false;

        /// <summary>
        /// Gets or sets a value indicating whether ExceptionOnCounterfeit is enabled.
        /// If true, an exeception is thrown if a Parsed ID is found to be Counterfeit.  If false, it passes through.
        /// </summary>
        /// <value>True if exception is enabled, false otherwise.</value>
        public static bool ExceptionOnCounterfeit
        {
            get { return exceptionOnCounterfeit; }
            set
            {
                // Only enabling requires a license. EnsureLicensed runs before the field is
                // written, so if it throws the old setting stays.
                if (value) Validator.EnsureLicensed();
                exceptionOnCounterfeit = value;
            }
        }




        /// <summary>
        /// Get the license information used for decrypting protected raw data.
        /// </summary>
        /// <value>The license information for DLIDLib.</value>
        public static LicenseInfo License
        {
            // Returns the shared Defaults.License, so every Parser sees the same license state.
            get { LicenseInfo o = Defaults.License; return o; }
        }




        /// <summary>
        /// Gets or sets the decrypt license handler, required for activating the DLIDLib.dll.
        /// </summary>
        /// <value>The decrypt license handler.</value>
        public static DecryptLicenseDelegate DecryptLicenseHandler { get { DecryptLicenseDelegate o = DecryptorRegistry.DecryptDelegate; return o; } set { DecryptorRegistry.DecryptDelegate = value; } }

        internal static ElementTransform LicenseCache
        {
            get { ElementTransform o = DecryptorRegistry.Decryptor; return o; }
            set { DecryptorRegistry.Decryptor = value; }
        }




        /// <summary>
        /// Gets or sets the decode photo handler, required for parsing IIdentifications with raw image data.
        /// </summary>
        /// <value>The decode photo handler.</value>
        public static DecodePhotoDelegate DecodePhotoHandler { get { return Photo.PhotoDecoder; } set { Photo.PhotoDecoder = value; } }



        /// <summary>
        /// Compared with a bitwise AND after parsing. A value with no flags set makes every parse
        /// throw UnacceptableIDTypeException.
        /// </summary>
        private static IdType acceptableIdTypes = IdType.Any;

        /// <summary>
        /// Gets or sets the accepted types of new IIdentifications.
        /// If an IIdentification is identified as one of these types, it is returned as such.  Otherwise, an UnacceptableIdType exception is thrown.
        /// </summary>
        /// <value>The acceptable id types.</value>
        /// <remarks>Use flags to set multiple acceptable types, for example: Identification =  IdType.Driver | IdType.State</remarks>
        public static IdType AcceptableIDTypes
        {
            get { return acceptableIdTypes; }
            set { acceptableIdTypes = value; }
        }

        #endregion

        #region static methods

        /// <summary>
        /// Parse the specified raw data from an unknown source.
        /// </summary>
        /// <returns>The new IIdentification.</returns>
        /// <param name="RawData">The raw data to parse.</param>
        /// <returns>The Parsed IIdentification.</returns>
        public static IIdentification Parse(string RawData)
        {
            return Parse(RawData, SourceFormat.Unknown);
        }


        /// <summary>
        /// Parses the specified RawData according to the specified source format.
        /// </summary>
        /// <returns>The Parsed IIdentification.</returns>
        /// <param name="RawData">The raw data to parse.</param>
        /// <param name="SourceFormat">The source format.</param>
        /// <returns>The Parsed IIdentification.</returns>
        public static IIdentification Parse(string RawData, SourceFormat SourceFormat)
        {
            // The license is verified before any argument check, so even a null or too-short input
            // first goes through license verification.
            CheckLicense();

            if (RawData == null)
                throw new ArgumentNullException("RawData", "Please specify valid raw data.");

            int length = RawData.Length;

            // Inputs shorter than 21 characters are rejected. This also keeps the RawData[0] and
            // RawData[1] reads below and in IsMagStripe in range.
            int minLength = 21;
            if (length < minLength)
                throw new InvalidFormatException("Length is too short.");

            bool issuedInFuture = false;
            IIdentification parsed = null;


            try
            {
                switch (SourceFormat)
                {
                    case SourceFormat.MagStripe:
                        {
                            parsed = new DLID_Mag(RawData);
                            break;
                        }

                    case SourceFormat.PDF417:
                        {
                            // An "@" prefix goes to the PDF417 driver-license parser before any
                            // length-based rule is tried.
                            if (RawData[0].ToString() == "@")
                            {
                                parsed = DLID_PDF.Parse(RawData);
                            }
                            else if (RawData.StartsWith(StringTable.GetString(4319)))
                            {
                                parsed = MilitaryID_Teslin.Parse(RawData);
                            }
                            else if ((RawData.Length == 88 | RawData.Length == 89) && LacksAcronym(RawData, "DOD"))
                            {
                                parsed = new MilitaryID_CAC(RawData);
                            }
                            else if (RawData.StartsWith("AH02") & RawData.Length == 99)
                            {
                                parsed = new NextGenCAC(RawData);
                            }
                            else if (RawData.StartsWith("AH01") & RawData.Length == 160)
                            {
                                parsed = new NextGenUSID(RawData);
                            }
                            else if (RawData.Length <= 204 & IsPrintableAscii(RawData))
                            {
                                parsed = new DLID_Mag(RawData);
                            }
                            else if (RawData.Length == 220)
                            {
                                parsed = new PuertoRico(RawData);
                            }
                            else
                            {
                                // Everything unmatched is tried as encrypted data. When no issuer
                                // is detected, parsed stays null and the "not recognized"
                                // exception below is thrown.
                                Issuer Issuer = DecryptorRegistry.DetectIssuer(RawData);

                                if (Issuer != Issuer.None)
                                {
                                    RawData = DecryptorRegistry.Decrypt(RawData, Issuer);
                                    parsed = DLID_PDF.Parse(RawData);
                                }
                            }

                            break;
                        }

                    case SourceFormat.MRZ:
                        {
                            if (RawData.Length == 92)
                            {
                                if (RawData.StartsWith("I<USA0"))
                                {
                                    parsed = new EAD_MRZ(RawData);
                                }
                                else if (RawData.StartsWith("C<USA0"))
                                {
                                }
                                else if (RawData.StartsWith("ACP"))
                                {
                                }
                                else
                                {
                                    parsed = new TravelDocument_TD1(RawData);
                                }
                            }
                            else
                            {
                                // MRZ text of any length other than 92 is left to
                                // TravelDocument.FromMrz to classify.
                                parsed = TravelDocument.FromMrz(RawData);
                            }

                            break;
                        }

                    case SourceFormat.Unknown:
                        {
                            if (RawData[0].ToString() == "@")
                            {
                                parsed = DLID_PDF.Parse(RawData);
                            }
                            else if (RawData.StartsWith(StringTable.GetString(4319)))
                            {
                                // Unlike the PDF417 path, a 92-character input with this prefix is
                                // read as an EDL. Other lengths are still read as Teslin.
                                if (RawData.Length == 92)
                                {
                                    parsed = new TravelDocument_EDL(RawData);
                                }
                                else
                                {
                                    parsed = MilitaryID_Teslin.Parse(RawData);
                                }
                            }
                            else if (RawData.Length == 92)
                            {
                                if (RawData.StartsWith("I<USA0"))
                                {
                                    parsed = new EAD_MRZ(RawData);
                                }
                                else if (RawData.StartsWith("C<USA0"))
                                {
                                }
                                else if (RawData.StartsWith("ACP"))
                                {
                                }
                                else
                                {
                                    parsed = new TravelDocument_TD1(RawData);
                                }
                            }
                            else if (IsMagStripe(RawData))
                            {
                                parsed = new DLID_Mag(RawData);
                            }
                            else if (RawData.Length == 88 | RawData.Length == 89)
                            {
                                // Among 88/89-character inputs, "61" and "C3" select MRP and MRVA
                                // before the CAC rule. If nothing matches, parsed stays null.
                                if (RawData.StartsWith("61"))
                                {
                                    parsed = new TravelDocument_MRP(RawData);
                                }
                                else if (RawData.StartsWith("C3"))
                                {
                                    parsed = new TravelDocument_MRVA(RawData);
                                }
                                else if (LacksAcronym(RawData, "DOD"))
                                {
                                    parsed = new MilitaryID_CAC(RawData);
                                }
                            }
                            else if (RawData.Length == 73)
                            {
                                parsed = new TravelDocument_MRVB(RawData);
                            }
                            else if (RawData.Length == 77)
                            {
                                parsed = new TravelDocument_TD2(RawData);
                            }
                            else if (RawData.Length <= 204 & IsPrintableAscii(RawData))
                            {
                                parsed = new DLID_Mag(RawData);
                            }
                            else if (RawData.Length == 220)
                            {
                                parsed = new PuertoRico(RawData);
                            }
                            else
                            {
                                Issuer Issuer = DecryptorRegistry.DetectIssuer(RawData);

                                if (Issuer != Issuer.None)
                                {
                                    RawData = DecryptorRegistry.Decrypt(RawData, Issuer);
                                    parsed = DLID_PDF.Parse(RawData);
                                }
                            }

                            break;
                        }

                    default:
                        {
                            throw new ArgumentException("Unrecognized source format.");
                        }
                }

                if (parsed == null)
                {
                    throw new InvalidFormatException(string.Format("The source is either not a {0} or it is not recognized by DLIDLib.", SourceFormat.ToString()));
                }
            }
            catch (FormatException Ex)
            {
                // FormatExceptions raised by the type-specific parsers are rethrown as
                // ParseException, with the original kept as the inner exception.
                throw new ParseException(Ex.Message, Ex);
            }


            // Runs only when the license carries an expiration date. A DLID_PDF, DLID_Mag or
            // IMilitaryID whose issue date is later than the local clock throws
            // LicensingException. Other types and missing issue dates are not checked.
            if (Defaults.License.ExpirationDate > DateTime.MinValue)
            {
                if (parsed is DLID_PDF)
                {
                    DateTime? issueDate = ((DLID_PDF)parsed).IssueDate;
                    if (issueDate.HasValue && DateTime.Compare(issueDate.Value, DateTime.Now) > 0)
                    {
                        issuedInFuture = true;
                    }
                }
                else if (parsed is DLID_Mag)
                {
                    DateTime? issueDate = ((DLID_Mag)parsed).IssueDate;
                    if (issueDate.HasValue && DateTime.Compare(issueDate.Value, DateTime.Now) > 0)
                    {
                        issuedInFuture = true;
                    }
                }
                else if (parsed is IMilitaryID)
                {
                    IMilitaryID militaryId = (IMilitaryID)parsed;
                    if (DateTime.Compare(militaryId.IssueDate, DateTime.Now) > 0)
                    {
                        issuedInFuture = true;
                    }
                }


                if (issuedInFuture)
                    throw new LicensingException("License is invalid");
            }

            // Example: AcceptableIDTypes = Driver | State and a parsed Driver gives a nonzero AND,
            // so it is accepted.
            if ((parsed.IdType & acceptableIdTypes) == 0)
                throw new UnacceptableIDTypeException(parsed);


            // Counterfeit validation runs last. An unacceptable type is reported as such, even if
            // it would also fail validation.
            if (exceptionOnCounterfeit)
            {
                CounterfeitReasons reasons = Validator.IsCounterfeit(parsed);

                if (reasons != CounterfeitReasons.None)
                    throw new CounterfeitIDException("The identification failed counterfeit validation.", parsed, reasons);
            }

            return parsed;
        }


        /// <summary>
        /// Tries to parse the specified raw data from an unknown source.
        /// </summary>
        /// <returns>False if there was any exception during the parsing, true otherwise.</returns>
        /// <param name="RawData">The raw data to parse.</param>
        /// <param name="Parsed">The parsed identification, if successful</param>
        public static bool TryParse(string RawData, ref IIdentification Parsed)
        {
            return TryParse(RawData, ref Parsed, SourceFormat.Unknown);
        }

        /// <summary>
        /// Tries to parse the specified raw data and the specified source format.
        /// </summary>
        /// <returns>False if there was any exception during the parsing, true otherwise.</returns>
        /// <param name="RawData">The raw data to parse.</param>
        /// <param name="Parsed">The parsed identification, if successful</param>
        /// <param name="SourceFormat">The source format.</param>
        public static bool TryParse(string RawData, ref IIdentification Parsed, SourceFormat SourceFormat)
        {
            // Only these four exception types are turned into false. ArgumentNullException,
            // ArgumentException, LicensingException and UnacceptableIDTypeException still
            // propagate, and Parsed then keeps whatever value it held before the call.
            try
            {
                Parsed = Parse(RawData, SourceFormat);
                return true;
            }
            catch (InvalidFormatException)
            {
                Parsed = null;
                return false;
            }
            catch (ParseException)
            {
                Parsed = null;
                return false;
            }
            catch (CounterfeitIDException)
            {
                Parsed = null;
                return false;
            }
            catch (DecryptionException)
            {
                Parsed = null;
                return false;
            }
        }



        /// <summary>
        /// Gets the initials of the state that issued an identification by its issuer ID.
        /// </summary>
        /// <param name="IssuerId">The issuer ID of the identification or its raw data.</param>
        /// <returns>The initials of the original state issuer.</returns>
        public static string GetIssuerInitials(Issuer IssuerId)
        {
            string initials = AgeCalculator.GetIssuerInitials(IssuerId); return initials;
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Verification is repeated when the license is not yet valid, or when the clock has passed
        /// its expiration date. Otherwise nothing is done.
        /// </summary>
        private static void CheckLicense()
        {
            if (!Defaults.License.IsLicensed)
            {
                Defaults.License.VerifyLicense(new string[0]);
            }
            else if (System.DateTime.Now.CompareTo(Defaults.License.ExpirationDate) > 0)
            {
                Defaults.License.VerifyLicense(new string[0]);
            }
        }

        /// <summary>
        /// Printable means codes 32 (space) through 126 ("~") inclusive. Any control character or
        /// code above 126 fails the whole string.
        /// </summary>
        private static bool IsPrintableAscii(string text)
        {
            int start = 0;
            int last = text.Length - 1;

            for (int index = start; index <= last; index++)
            {
                int code = Microsoft.VisualBasic.Strings.Asc(text[index]);

                if (code < 32 || code > 126)
                {
                    return false;
                }
            }

            return true;
        }


        private static bool IsMagStripe(string text)
        {
            // The first separator set is tested against the first character only. The second set
            // is tested against the first or second character, which needs at least two
            // characters.
            if (Array.IndexOf(ChecksumRecord.ValidSeparators[0], text[0]) > -1)
            {
                return true;
            }
            else if (Array.IndexOf(ChecksumRecord.ValidSeparators[1], text[0]) > -1 || Array.IndexOf(ChecksumRecord.ValidSeparators[1], text[1]) > -1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// IndexOf never returns more than Length minus the acronym's length. So for "DOD" the
        /// second test always holds, and any occurrence makes this return false.
        /// </summary>
        private static bool LacksAcronym(string text, string Acronym)
        {
            int index = text.IndexOf(Acronym);
            if (index != -1 && index <= text.Length - 2)
            {
                return false;
            }

            return true;
        }




        #endregion
    }
}
