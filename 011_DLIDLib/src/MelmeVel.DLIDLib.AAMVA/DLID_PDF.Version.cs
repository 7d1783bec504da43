namespace MelmeVel.DLIDLib.AAMVA {
    using System;
    using App.DriverLicensing;
    using MelmeVel.DLIDLib.UnitNormalization;
    
    public abstract partial class DLID_PDF {
        
        /// <summary>
        /// Parses <paramref name="rawData"/> as a barcode of the given AAMVA version.
        /// </summary>
        internal DLID_PDF(string rawData, byte version) : this(new DlidHeader(rawData), rawData) {
            // The chained constructor parses the header and all subfiles first, so subfile errors
            // surface before a version mismatch is reported.
            if ((this.Header.VersionNumber != version)) {
                throw new InvalidFormatException(string.Format(Defaults.Culture, "The barcode is AAMVA version {0}, not version {1}.", this.Header.VersionNumber, version));
            }
        }
        
        /// <summary>
        /// The country of the address: the DCG element where present, else the issuer's country.
        /// </summary>
        internal string AddressCountry {
            get {
                // A non-empty DCG always wins; an empty or absent one falls back to the issuer's
                // country.
                string country = Defaults.Normalize(this.FindElement("DCG"));
                if (!string.IsNullOrEmpty(country)) {
                    return country;
                }
                switch (AgeCalculator.GetCountry(this.Issuer)) {
                    case MelmeVel.DLIDLib.Country.USA:
                        return "USA";
                    case MelmeVel.DLIDLib.Country.Canada:
                        return "CAN";
                    case MelmeVel.DLIDLib.Country.Mexico:
                        return "MEX";
                    default:
                        // Issuers outside the three countries give null, not an empty string.
                        return null;
                }
            }
        }
        
        /// <summary>
        /// Reads a jurisdiction code element (class, restrictions or endorsements).
        /// </summary>
        internal JurisdictionCodes ReadCodes(string elementId) {
            string value = this.FindElement(elementId);
            // Only an absent element maps to Empty; a present but empty element still builds a
            // JurisdictionCodes from "".
            if ((value == null)) {
                return JurisdictionCodes.Empty;
            }
            return new JurisdictionCodes(value);
        }
        
        /// <summary>
        /// Reads a height element; values the units rules reject give <see cref="Height.Invalid"/>.
        /// </summary>
        internal Height ReadHeight(params string[] elementIds) {
            foreach (string elementId in elementIds) {
                string value = this.FindElement(elementId);
                // The first non-empty id decides: a malformed value returns Invalid without trying
                // the remaining ids.
                if (!string.IsNullOrEmpty(value)) {
                    try {
                        return new Height(value);
                    }
                    catch (ArgumentException) {
                        return Height.Invalid;
                    }
                    catch (FormatException) {
                        return Height.Invalid;
                    }
                }
            }
            return Height.Empty;
        }
        
        /// <summary>
        /// Reads the weight from DAW (pounds), DAX (kilograms) or the DCE weight range.
        /// </summary>
        internal Weight ReadWeight() {
            try {
                string pounds = this.FindElement("DAW");
                // Order is DAW, then DAX, then DCE, and only the first non-empty one is used. A
                // malformed DAW gives Invalid even if DAX is usable.
                if (!string.IsNullOrEmpty(pounds)) {
                    return new Weight(pounds, Mode.lb);
                }
                string kilograms = this.FindElement("DAX");
                if (!string.IsNullOrEmpty(kilograms)) {
                    return new Weight(kilograms, Mode.kg);
                }
                string range = this.FindElement("DCE");
                byte rangeCode;
                // DCE must parse as a byte in 0..9. Anything else falls through to Empty, not
                // Invalid.
                if (!string.IsNullOrEmpty(range) && byte.TryParse(range, out rangeCode) && rangeCode <= 9) {
                    return new Weight((WeightRange)rangeCode);
                }
            }
            catch (ArgumentException) {
                return Weight.Invalid;
            }
            catch (FormatException) {
                return Weight.Invalid;
            }
            return Weight.Empty;
        }
    }
}
