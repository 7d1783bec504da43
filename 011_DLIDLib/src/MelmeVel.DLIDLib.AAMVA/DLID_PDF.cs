/*
 * Turns the text of a PDF417 driver-licence or ID barcode into subfiles and exposes card fields
 * read from them. Parse checks the length and the leading '@', builds a DlidHeader and picks a
 * subclass by header version, 1 to 10. The constructor then runs ParseSubfiles. That method reads
 * the designator table at Header.Cursor, repairs segment offsets and lengths so the segments are
 * contiguous and end on Header.Subtype, and keys each Subfile by its prefix. It also chooses the
 * DL or ID subfile as DataSubfile. The properties read element codes from DataSubfile through
 * FindElement and FindDate, with issuer-specific fallbacks into jurisdiction subfiles.
 */
namespace MelmeVel.DLIDLib.AAMVA {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    using App.DriverLicensing;
    using MelmeVel.DLIDLib;
    using MelmeVel.DLIDLib.MediaFormats.PDF417;
    using MelmeVel.DLIDLib.UnitNormalization;
    
    public abstract partial class DLID_PDF : DLID {
        /// <summary>
        /// Text that follows the last designated segment, kept only when at least two characters
        /// remain. It is set to null again if it is absorbed as an extra subfile.
        /// </summary>
        internal string TrailingText;
        /// <summary>
        /// Supplies the issuer, the version, the designator table start (Cursor), the entry count
        /// (CheckDigit) and the delimiter characters that ParseSubfiles relies on.
        /// </summary>
        internal DlidHeader Header;
        /// <summary>
        /// All parsed subfiles keyed by type, including a trailing subfile when one is found.
        /// </summary>
        internal Subfiles SubfileSet;
        /// <summary>
        /// The DL or ID subfile that FindElement, FindDate, HasAnyElementWithValue and GetElement
        /// read. It is assigned whenever construction succeeds, because ParseSubfiles throws
        /// otherwise.
        /// </summary>
        internal Subfile DataSubfile;
        /// <summary>
        /// Full barcode text; every designator offset and length indexes into it.
        /// </summary>
        internal string RawData;
        private Name cachedName;
        private Height cachedHeight;
        private Weight cachedWeight;
        private Name cachedAlias;
        private Photo cachedPhoto;
        /// <summary>
        /// Set after the first Photo access, whether or not a photo was built, so the lookup runs
        /// only once and later calls return the cached result, possibly null.
        /// </summary>
        private bool photoLoaded;
        
        /// <summary>
        /// Header and RawData must be assigned before ParseSubfiles, which reads both. Any
        /// ParseException from it propagates, so no partly parsed instance is returned.
        /// </summary>
        internal DLID_PDF(DlidHeader header, string rawData) {
            this.Header = header;
            this.RawData = rawData;
            this.ParseSubfiles();
        }
        
        public override Issuer Issuer {
            get {
                return this.Header.IssuerCode;
            }
        }
        
        public override byte AAMVAVersion {
            get {
                return this.Header.VersionNumber;
            }
        }
        
        public override byte JurisdictionVersion {
            get {
                // The jurisdiction version comes from the header's ExtraCount value.
                return this.Header.ExtraCount;
            }
        }
        
        public Subfiles Subfiles {
            get {
                return this.SubfileSet;
            }
        }
        
        public override string IdNumber {
            get {
                // For Iowa, an 11-character number whose characters at index 3 and 4 are not
                // numeric is cut to its first 9 characters; for example "123AB678901" becomes
                // "123AB6789". Other lengths, or a numeric pair, leave the value unchanged.
                string idNumber = this.FindElement("DAQ");
                if ((this.Issuer == Issuer.Iowa)) {
                    if (!(string.IsNullOrEmpty(idNumber) || (11 != idNumber.Length) || Information.IsNumeric(idNumber.Substring(3, 2)))) {
                        idNumber = Strings.Left(idNumber, 9);
                    }
                }
                return idNumber;
            }
        }
        
        public virtual Nullable<System.DateTime> IssueDate {
            get {
                return this.FindDate("DBD");
            }
        }
        
        public override System.DateTime ExpirationDate {
            get {
                System.DateTime expiration;
                // A missing or unparseable DBA yields DateTime.MinValue instead of null, unlike
                // IssueDate, so callers must test for MinValue.
                Nullable<System.DateTime> date = this.FindDate("DBA");
                if (date.HasValue) {
                    expiration = date.Value;
                }
                else {
                    expiration = System.DateTime.MinValue;
                }
                return expiration;
            }
        }
        
        public override System.DateTime Birthdate {
            get {
                System.DateTime birthdate;
                // As with ExpirationDate, a missing or unparseable DBB becomes DateTime.MinValue.
                Nullable<System.DateTime> date = this.FindDate("DBB");
                if ((! date.HasValue)) {
                    birthdate = System.DateTime.MinValue;
                }
                else {
                    birthdate = date.Value;
                }
                return birthdate;
            }
        }
        
        public override Gender Gender {
            get {
                Gender gender = AgeCalculator.ToGender(Defaults.Normalize(this.FindElement("DBC")));
                // When DBC does not map, Ontario takes the two digits at index 11 and 12 of the ID
                // number with hyphens removed: above 50 gives Female, otherwise Male. For example
                // "55" gives Female and "50" gives Male. A number that is too short throws inside
                // the try, and the exception is cleared so the gender stays Invalid.
                if ((gender == Gender.Invalid)) {
                    if ((this.Issuer == Issuer.Ontario)) {
                        byte buffer;
                        try {
                            if (byte.TryParse(this.IdNumber.Replace("-", "").Substring(11, 2), out buffer)) {
                                if ((buffer > 50)) {
                                    gender = Gender.Female;
                                }
                                else {
                                    gender = Gender.Male;
                                }
                            }
                        }
                        catch (System.Exception exception) {
                            ProjectData.SetProjectError(exception);
                            ProjectData.ClearProjectError();
                        }
                    }
                }
                return gender;
            }
        }
        
        public override EyeColor EyeColor {
            get {
                EyeColor eyeColor = AgeCalculator.ToEyeColor(Defaults.Normalize(this.FindElement("DAY")));
                // The fallback runs only for Empty or Unknown. Nevada reads DCU from the NEV
                // subfile and New Brunswick from the CAN subfile. The value is split on '/', and
                // the first code that maps to something other than Invalid wins; for "XX/BRO", if
                // "XX" is Invalid, the result is the mapping of "BRO". If every code is Invalid,
                // the last mapping is returned.
                if (((eyeColor == EyeColor.Empty) || (eyeColor == EyeColor.Unknown))) {
                    Issuer issuer = this.Issuer;
                    if ((issuer == Issuer.Nevada)) {
                        string input = Defaults.Normalize(this.FindSubfileElement("NEV", "DCU"));
                        if (!string.IsNullOrEmpty(input)) {
                            string[] strArray = input.Split('/');
                            int index = 0;
                            while ((index < strArray.Length)) {
                                string code = strArray[index];
                                eyeColor = AgeCalculator.ToEyeColor(code);
                                if ((eyeColor != EyeColor.Invalid)) {
                                    break;
                                }
                                index = (index + 1);
                            }
                        }
                    }
                    else {
                        if ((issuer == Issuer.NewBrunswick)) {
                            string input = Defaults.Normalize(this.FindSubfileElement("CAN", "DCU"));
                            if (!string.IsNullOrEmpty(input)) {
                                string[] strArray = input.Split('/');
                                int index = 0;
                                while ((index < strArray.Length)) {
                                    string code = strArray[index];
                                    eyeColor = AgeCalculator.ToEyeColor(code);
                                    if ((eyeColor != EyeColor.Invalid)) {
                                        break;
                                    }
                                    index = (index + 1);
                                }
                            }
                        }
                    }
                }
                return eyeColor;
            }
        }
        
        public override HairColor HairColor {
            get {
                HairColor hairColor = AgeCalculator.ToHairColor(Defaults.Normalize(this.FindElement("DAZ")));
                // Only for Indiana, an unmapped DAZ falls back to DAZ in the PLIN subfile; Indiana
                // keeps Invalid if that also fails to map.
                if ((hairColor == MelmeVel.DLIDLib.UnitNormalization.HairColor.Invalid)) {
                    if ((this.Issuer == MelmeVel.DLIDLib.Issuer.Indiana)) {
                        hairColor = AgeCalculator.ToHairColor(Defaults.Normalize(this.FindSubfileElement("PLIN", "DAZ")));
                    }
                }
                return hairColor;
            }
        }
        
        public virtual string SSN {
            get {
                string ssn = this.FindElement("DBR");
                // For Maine, a value of at least 9 characters goes through
                // DecryptorRegistry.Decrypt with its element id and this card. Empty or shorter
                // values are returned as read.
                if ((((this.Header.IssuerCode == MelmeVel.DLIDLib.Issuer.Maine) && !string.IsNullOrEmpty(ssn)) && (9 <= ssn.Length))) {
                    ssn = DecryptorRegistry.Decrypt("DBR", ssn, this);
                }
                return ssn;
            }
        }
        
        public virtual OptionalYesNo OrganDonor {
            get {
                OptionalYesNo organDonor;
                string input = this.FindElement("DDK");
                // DDK maps to Yes for "1" or "Y" through the supplied list. The jurisdiction
                // fallback below runs only when that result is Empty.
                organDonor = AgeCalculator.ToOptionalYesNo(input, new string[] {
                        "1",
                        "Y"});
                if ((organDonor == MelmeVel.DLIDLib.UnitNormalization.OptionalYesNo.Empty)) {
                    string donorFlag = null;
                    switch (this.Issuer) {
                        case MelmeVel.DLIDLib.Issuer.Indiana:
                            donorFlag = this.FindSubfileElement("PLIN", "DUH");
                            break;
                        case MelmeVel.DLIDLib.Issuer.Iowa:
                            donorFlag = this.FindSubfileElement("PLIN", "DUI");
                            break;
                        case MelmeVel.DLIDLib.Issuer.Idaho:
                            donorFlag = this.FindSubfileElement("PLIN", "DUI");
                            break;
                        case MelmeVel.DLIDLib.Issuer.NewMexico:
                            donorFlag = this.FindSubfileElement("CAN", "DUG");
                            break;
                    }
                    // Only a fallback value that matches "1" exactly (binary comparison) gives
                    // Yes; any other value, or none, leaves the result Empty.
                    if (!(string.IsNullOrEmpty(donorFlag) || (0 != Operators.CompareString(donorFlag, "1", false)))) {
                        organDonor = MelmeVel.DLIDLib.UnitNormalization.OptionalYesNo.Yes;
                    }
                }
                return organDonor;
            }
        }
        
        public virtual OptionalYesNo NonResident {
            get {
                // An empty yes-list is passed, so which DBH values count as Yes is left to
                // ToOptionalYesNo.
                return AgeCalculator.ToOptionalYesNo(this.FindElement("DBH"), new string[0]);
            }
        }
        
        public virtual Nullable<int> DuplicateCount {
            get {
                Nullable<int> duplicateCount = new Nullable<int>();
                // The result is null when DDE is absent or its text is not an integer; for example
                // "2" gives 2 and "X" gives null.
                if (this.DataSubfile.ContainsElement("DDE")) {
                    int count;
                    Subfile subfile = this.DataSubfile;
                    string element = "DDE";
                    string raw = subfile.GetElement(element);
                    if (int.TryParse(raw, out count)) {
                        duplicateCount = count;
                    }
                }
                return duplicateCount;
            }
        }
        
        public virtual string UniqueCustomerID {
            get {
                return this.FindElement("DDJ");
            }
        }
        
        public virtual string IssueTimestamp {
            get {
                return this.FindElement("DDL");
            }
        }
        
        public Photo Photo {
            get {
                // Only Indiana builds a photo, from PLIP/DAV as JPEG2000. An ArgumentNullException
                // from construction is cleared and leaves the photo null; other exceptions
                // propagate and leave photoLoaded false.
                if (!this.photoLoaded) {
                    try {
                        Issuer issuer = this.Issuer;
                        if ((issuer == Issuer.Indiana)) {
                            this.cachedPhoto = new Photo(this.FindSubfileElement("PLIP", "DAV"), EmbeddedImageFormat.JPEG2000, this);
                        }
                    }
                    catch (ArgumentNullException exception) {
                        ProjectData.SetProjectError(exception);
                        ProjectData.ClearProjectError();
                    }
                    this.photoLoaded = true;
                }
                return this.cachedPhoto;
            }
        }
        
        public override DLIDType DLIDType {
            get {
                string input;
                // Issuer-specific rules run first. Each returns only on a match; otherwise control
                // falls through to the general rules below.
                Issuer issuer = this.Header.IssuerCode;
                if ((issuer == MelmeVel.DLIDLib.Issuer.Alaska)) {
                    // For Alaska, vehicle class codes of exactly "IC" mark a state ID.
                    if ((0 == Operators.CompareString(this.JurisdictionVehicleClass.Codes, "IC", false))) {
                        return DLIDType.StateID;
                    }
                }
                else if ((issuer == MelmeVel.DLIDLib.Issuer.Illinois)) {
                    input = this.IdNumber;
                    // For Illinois, a leading letter with a trailing digit means License, for
                    // example "A1234", and a leading digit with a trailing letter means StateID.
                    // Any other pattern falls through.
                    if ((char.IsLetter(input[0]) && char.IsNumber(input[(input.Length - 1)]))) {
                        return DLIDType.License;
                    }
                    if ((char.IsNumber(input[0]) && char.IsLetter(input[(input.Length - 1)]))) {
                        return DLIDType.StateID;
                    }
                }
                else if ((issuer == MelmeVel.DLIDLib.Issuer.Louisiana)) {
                    // For Louisiana, a card with no vehicle class is reported as Undetermined
                    // rather than falling back to StateID.
                    if ((this.JurisdictionVehicleClass == MelmeVel.DLIDLib.UnitNormalization.JurisdictionCodes.Empty)) {
                        return DLIDType.Undetermined;
                    }
                }
                else if ((issuer == MelmeVel.DLIDLib.Issuer.NorthDakota)) {
                    if (this.IdNumber.StartsWith("ND")) {
                        return DLIDType.StateID;
                    }
                }
                // General rules, in order: an ID data subfile gives StateID, any vehicle class
                // gives License, endorsements or restrictions give Permit, and anything else gives
                // StateID.
                input = this.DataSubfile.SubfileType;
                if ((0 == Operators.CompareString(input, "ID", false))) {
                    return DLIDType.StateID;
                }
                if ((this.Issuer == MelmeVel.DLIDLib.Issuer.Maine)) {
                    input = this.DataSubfile.SubfileType;
                    if ((0 == Operators.CompareString(input, "ID", false))) {
                        return DLIDType.StateID;
                    }
                }
                input = this.JurisdictionVehicleClass.Codes;
                if (!string.IsNullOrEmpty(input)) {
                    return DLIDType.License;
                }
                input = this.JurisdictionEndorsements.Codes;
                if (!string.IsNullOrEmpty(input)) {
                    return DLIDType.Permit;
                }
                input = this.JurisdictionRestrictions.Codes;
                if (!string.IsNullOrEmpty(input)) {
                    return DLIDType.Permit;
                }
                return DLIDType.StateID;
            }
        }
        
        internal string TrailingData {
            get {
                return this.TrailingText;
            }
        }
        
        public string GetElement(string ElementId) {
            // Reads the data subfile directly, without the fallback and empty-string handling of
            // FindElement.
            return this.DataSubfile.GetElement(ElementId);
        }
        
        /// <summary>
        /// Returns the value of the first id, in argument order, that the data subfile contains. If
        /// none is present, the result is string.Empty when string.Empty itself is among the ids,
        /// and null otherwise; so FindElement("DAQ", "") with DAQ absent gives "" rather than null.
        /// </summary>
        internal string FindElement(params string[] elementIds) {
            string[] strArray = elementIds;
            int index = 0;
            while ((index < strArray.Length)) {
                string input = strArray[index];
                if (this.DataSubfile.ContainsElement(input)) {
                    return this.DataSubfile.GetElement(input);
                }
                index++;
            }
            int emptyIndex = Array.IndexOf(elementIds, string.Empty);
            if ((-1 >= emptyIndex)) {
                return null;
            }
            return string.Empty;
        }
        
        internal string FindSubfileElement(string subfileType, params string[] elementIds) {
            // Same search order and not-found rule as FindElement, applied to the named subfile.
            // An absent subfile goes straight to the not-found rule.
            if (this.SubfileSet.ContainsSubfile(subfileType)) {
                Subfile subfile = this.SubfileSet[subfileType];
                string[] strArray = elementIds;
                int index = 0;
                while ((index < strArray.Length)) {
                    string input = strArray[index];
                    if (subfile.ContainsElement(input)) {
                        return subfile[input];
                    }
                    index++;
                }
            }
            int emptyIndex = Array.IndexOf(elementIds, string.Empty);
            if ((-1 >= emptyIndex)) {
                return null;
            }
            return string.Empty;
        }
        
        internal Nullable<System.DateTime> FindSubfileDate(string subfileType, string elementId) {
            Nullable<System.DateTime> result;
            // Null when the subfile or the element is absent, or when the text fails all three
            // parse attempts.
            if ((this.SubfileSet.ContainsSubfile(subfileType) && this.SubfileSet[subfileType].ContainsElement(elementId))) {
                string input = this.SubfileSet[subfileType].GetElement(elementId);
                System.DateTime date;
                // yyyyMMdd is tried before MMddyyyy, so text valid in both layouts is read
                // year-first. The null provider means the current culture, which also governs the
                // final free-form TryParse.
                if ((!System.DateTime.TryParseExact(input, "yyyyMMdd", null, DateTimeStyles.None, out date) && !System.DateTime.TryParseExact(input, "MMddyyyy", null, DateTimeStyles.None, out date))) {
                    if (!System.DateTime.TryParse(input, out date)) {
                        result = new Nullable<System.DateTime>();
                        return result;
                    }
                }
                Nullable<System.DateTime> nullableDate = date;
                result = nullableDate;
                return result;
            }
            result = new Nullable<System.DateTime>();
            return result;
        }
        
        internal Nullable<System.DateTime> FindDate(string elementId) {
            Nullable<System.DateTime> result;
            // Same three-step parse as FindSubfileDate, against the data subfile. A missing
            // element and an unparseable value both give null.
            if (this.DataSubfile.ContainsElement(elementId)) {
                string input = this.DataSubfile.GetElement(elementId);
                System.DateTime date;
                if ((!System.DateTime.TryParseExact(input, "yyyyMMdd", null, DateTimeStyles.None, out date) && !System.DateTime.TryParseExact(input, "MMddyyyy", null, DateTimeStyles.None, out date))) {
                    if (!System.DateTime.TryParse(input, out date)) {
                        result = new Nullable<System.DateTime>();
                        return result;
                    }
                }
                Nullable<System.DateTime> nullableDate = date;
                result = nullableDate;
                return result;
            }
            result = new Nullable<System.DateTime>();
            return result;
        }
        
        internal bool HasAnyElement(params string[] elementIds) {
            // Counts only elements that are present with a non-empty value.
            return this.HasAnyElementWithValue(false, elementIds);
        }
        
        /// <summary>
        /// When allowEmpty is true, an element that is present but empty is enough to return true.
        /// </summary>
        internal bool HasAnyElementWithValue(bool allowEmpty, params string[] elementIds) {
            string[] strArray = elementIds;
            int index = 0;
            while ((index < strArray.Length)) {
                string input = strArray[index];
                if (this.DataSubfile.ContainsElement(input)) {
                    if ((allowEmpty || !string.IsNullOrEmpty(this.DataSubfile.GetElement(input)))) {
                        return true;
                    }
                }
                index = (index + 1);
            }
            return false;
        }
        
        /// <summary>
        /// Builds the subfile dictionary in two passes: designator entries are read first, then
        /// segment positions are corrected and each segment is cut out of RawData. Every failure
        /// along the way becomes a ParseException.
        /// </summary>
        private void ParseSubfiles() {
            int index = 0;
            int offsetAdjust = 0;
            // One slot is enough to read the first designator before the entry count is known.
            SubfileDesignator[] entryArray = new SubfileDesignator[1];
            // Header.CheckDigit is used as the number of designator entries. Zero means the count
            // is derived from the first entry's offset below.
            int count = this.Header.CheckDigit;
            Dictionary<string, Subfile> dictionary = new Dictionary<string, Subfile>();
            if ((0 < count)) {
                Array.Resize<SubfileDesignator>(ref entryArray, count);
            }
            while (true) {
                try {
                    Issuer issuer = this.Header.IssuerCode;
                    if ((issuer == Issuer.Virginia)) {
                        // Entry i starts at Cursor + 10*i. Virginia entries are built with the
                        // true flag; Yukon entries are 12 characters wide with the header Marker
                        // characters stripped.
                        entryArray[index] = new SubfileDesignator(this.RawData.Substring(checked((this.Header.Cursor + (10 * index))), 10), true);
                    }
                    else if ((issuer == Issuer.Yukon)) {
                        entryArray[index] = new SubfileDesignator(this.RawData.Substring(checked((this.Header.Cursor + (12 * index))), 12).Replace(Conversions.ToString(this.Header.Marker), string.Empty), false);
                    }
                    else {
                        entryArray[index] = new SubfileDesignator(this.RawData.Substring(checked((this.Header.Cursor + (10 * index))), 10), false);
                    }
                }
                catch (FormatException exception) {
                    ProjectData.SetProjectError(exception);
                    // The message quotes the 10 characters at this entry's slot, even for Yukon's
                    // 12-character entries.
                    throw new ParseException((("Invalid DLID HeaderTableEntry encountered: \"" + this.RawData.Substring(checked((this.Header.Cursor + (10 * index))), 10)) + "\". ") + exception.Message, exception);
                }
                if ((0 == count)) {
                    try {
                        int remainder;
                        // The count is the distance from the table start to the first segment, in
                        // 10-character entries, with a remainder of 9 rounded up. For Cursor 21:
                        // offset 41 gives 20/10 = 2, offset 40 gives 19, which is 1 rem 9 and so
                        // 2. A negative distance overflows the checked ushort cast and becomes a
                        // ParseException.
                        int quotient = Math.DivRem(checked(entryArray[index].Offset - this.Header.Cursor), 10, out remainder);
                        if ((9 == remainder)) {
                            quotient = checked(quotient + 1);
                        }
                        count = checked((ushort)quotient);
                        if ((1 < count)) {
                            Array.Resize<SubfileDesignator>(ref entryArray, count);
                        }
                    }
                    catch (System.Exception exception) {
                        ProjectData.SetProjectError(exception);
                        throw new ParseException("Unable to parse the start of the Subfired data segments. " + exception.Message, exception);
                    }
                }
                index = checked(index + 1);
                // With a count of 1, the loop ends after the first entry.
                if ((index >= count)) {
                    break;
                }
            }
            int lastIndex = checked(index - 1);
            for (int position = 0; (position <= lastIndex); position = checked(position + 1)) {
                SubfileDesignator entry = entryArray[position];
                try {
                    if ((0 == position)) {
                        // The first segment is forced to start just past the designator table; for
                        // Cursor 21 and count 2 that is 41.
                        if ((entry.Offset != checked(this.Header.Cursor + (count * 10)))) {
                            entry.Offset = checked((ushort)(this.Header.Cursor + (count * 10)));
                        }
                    }
                    else {
                        SubfileDesignator previous = entryArray[checked(position - 1)];
                        // A length correction from the previous segment shifts this offset. The
                        // next check then pins it to the previous segment's end anyway, so
                        // segments are always contiguous.
                        if ((0 != offsetAdjust)) {
                            entry.Offset = checked((ushort)(entry.Offset + offsetAdjust));
                        }
                        if ((entry.Offset != checked((ushort)(previous.Offset + previous.Length)))) {
                            entry.Offset = checked((ushort)(previous.Offset + previous.Length));
                        }
                    }
                    // A length that runs past RawData is clamped to end at the last character.
                    if ((this.RawData.Length < checked((ushort)(entry.Offset + entry.Length)))) {
                        entry.Length = checked((ushort)(this.RawData.Length - entry.Offset));
                    }
                    int end = checked((ushort)(entry.Offset + entry.Length));
                    char lastChar = this.RawData[checked(end - 1)];
                    // A segment should end with Header.Subtype. It is also accepted when it ends
                    // with Marker and the next character is a form feed.
                    if ((lastChar != this.Header.Subtype)) {
                        if (!((lastChar == this.Header.Marker) && (this.RawData.Length > end) && (0 == Operators.CompareString(Conversions.ToString(this.RawData[end]), "\f", false)))) {
                            // Otherwise the next Subtype after Offset+1 is located, and the length
                            // is changed so the segment ends there. For offset 41 and length 100
                            // the last index is 140; a Subtype at 150 gives an adjustment of 10
                            // and a length of 110, while a Subtype at 120 gives -20 and a length
                            // of 80. An IndexOf result of -1 or 0 changes nothing.
                            offsetAdjust = this.RawData.IndexOf(this.Header.Subtype, checked(entry.Offset + 1));
                            if ((0 < offsetAdjust)) {
                                if ((offsetAdjust < checked(this.RawData.Length - 1))) {
                                    offsetAdjust = checked(offsetAdjust - (end - 1));
                                    entry.Length = checked((ushort)(entry.Length + offsetAdjust));
                                }
                                else {
                                    // A Subtype at the final character of RawData stretches only
                                    // the last segment to it; for earlier segments the adjustment
                                    // is reset to 0.
                                    if ((position == lastIndex)) {
                                        entry.Length = checked((ushort)((offsetAdjust - entry.Offset) + 1));
                                    }
                                    else {
                                        offsetAdjust = 0;
                                    }
                                }
                            }
                        }
                    }
                    if ((position == lastIndex)) {
                        // Trailing text is captured only when its start is before the final
                        // character, so a single leftover character is dropped.
                        int trailingStart = checked((ushort)(entry.Offset + entry.Length));
                        if ((trailingStart < checked(this.RawData.Length - 1))) {
                            this.TrailingText = this.RawData.Substring(trailingStart);
                        }
                    }
                }
                catch (System.Exception exception) {
                    ProjectData.SetProjectError(exception);
                    throw new ParseException("Unable to determine the start and length of Subfireds and other data segments. " + exception.Message);
                }
                try {
                    bool isDataSubfile;
                    string sType = entry.Prefix;
                    // A segment counts as a data subfile when its prefix is DL or ID, or a form
                    // feed followed by the first letter of the issuer's enum name.
                    if ((0 == Operators.CompareString(sType, "DL", false))) {
                        isDataSubfile = true;
                    }
                    else {
                        if ((0 == Operators.CompareString(sType, "ID", false))) {
                            isDataSubfile = true;
                        }
                        else {
                            if ((0 == Operators.CompareString(sType, "ID", false))) {
                                isDataSubfile = true;
                            }
                            else {
                                isDataSubfile = (0 == Operators.CompareString(sType, ("\f" + Conversions.ToString(this.Header.IssuerCode.ToString()[0])), false));
                            }
                        }
                    }
                    // A repeated prefix makes Add throw, which surfaces as a ParseException.
                    dictionary.Add(entry.Prefix, new Subfile(this.RawData.Substring(((int)entry.Offset), ((int)entry.Length)), this.Header, entry.Prefix, isDataSubfile));
                }
                catch (System.Exception exception) {
                    ProjectData.SetProjectError(exception);
                    throw new ParseException("Unable to parse data segment \"" + exception.Message);
                }
                entry = null;
            }
            if (!string.IsNullOrEmpty(this.TrailingText)) {
                // Trailing text that begins with a form feed becomes one more subfile keyed by its
                // own type. If that fails, the error is cleared and TrailingText is kept.
                if ((0 == Operators.CompareString(Conversions.ToString(this.TrailingText[0]), "\f", false))) {
                    try {
                        Subfile trailingSubfile = new Subfile(this.TrailingText, this.Header, Strings.Left(this.TrailingText, 2), (0 == Operators.CompareString(Strings.Left(this.TrailingText, 2), ("\f" + Conversions.ToString(this.Header.IssuerCode.ToString()[0])), false)));
                        dictionary.Add(trailingSubfile.SubfileType, trailingSubfile);
                        this.TrailingText = null;
                    }
                    catch (System.Exception exception) {
                        ProjectData.SetProjectError(exception);
                        ProjectData.ClearProjectError();
                    }
                }
            }
            // DL is preferred over ID. A barcode with neither prefix cannot be used and throws.
            if (dictionary.ContainsKey("DL")) {
                this.SubfileSet = new Subfiles(dictionary);
                this.DataSubfile = dictionary["DL"];
            }
            else {
                if (dictionary.ContainsKey("ID")) {
                    this.SubfileSet = new Subfiles(dictionary);
                    this.DataSubfile = dictionary["ID"];
                }
                else {
                    if (((this.Header.IssuerCode == Issuer.Maine) && dictionary.ContainsKey("ID"))) {
                        this.SubfileSet = new Subfiles(dictionary);
                        this.DataSubfile = dictionary["ID"];
                    }
                    else {
                        throw new ParseException("Unable to determine DL/ID Data Subfired to use for data source.");
                    }
                }
            }
        }
        
        /// <summary>
        /// Only length and the leading '@' are checked here. Header parsing and subfile parsing in
        /// the subclass constructor can still throw.
        /// </summary>
        internal static DLID_PDF Parse(string data) {
            if ((33 > data.Length)) {
                throw new InvalidFormatException("Invalid DLID Length");
            }
            if ((0 != Operators.CompareString(Conversions.ToString(data[0]), "@", false))) {
                throw new InvalidFormatException("Invalid DLID: missing leading @");
            }
            DLID_PDF dlid_pdf;
            DlidHeader header = new DlidHeader(data);
            // Each header version from 1 to 10 maps to its own subclass; any other version throws
            // InvalidFormatException.
            switch (header.VersionNumber) {
                case 1:
                    dlid_pdf = new DLID_PDF1(header, data);
                    break;
                case 2:
                    dlid_pdf = new DLID_PDF2(header, data);
                    break;
                case 3:
                    dlid_pdf = new DLID_PDF3(header, data);
                    break;
                case 4:
                    dlid_pdf = new DLID_PDF4(header, data);
                    break;
                case 5:
                    dlid_pdf = new DLID_PDF5(header, data);
                    break;
                case 6:
                    dlid_pdf = new DLID_PDF6(header, data);
                    break;
                case 7:
                    dlid_pdf = new DLID_PDF7(header, data);
                    break;
                case 8:
                    dlid_pdf = new DLID_PDF8(header, data);
                    break;
                case 9:
                    dlid_pdf = new DLID_PDF9(header, data);
                    break;
                case 10:
                    dlid_pdf = new DLID_PDF10(header, data);
                    break;
                default:
                    throw new InvalidFormatException("Invalid DLID: unexpected Header Version \'" + header.VersionNumber.ToString());
            }
            return dlid_pdf;
        }
        
        public override string ToString() {
            string issued;
            // A missing issue date prints as "N/A". A missing expiration or birth date prints
            // DateTime.MinValue, because those properties never return null.
            if (this.IssueDate.HasValue) {
                issued = this.IssueDate.Value.ToShortDateString();
            }
            else {
                issued = "N/A";
            }
            // Defaults.Culture governs only the composite format; the ToShortDateString values use
            // the current culture. Placeholders {1} and {2} both take the issuer, once as the
            // object and once as its name.
            string text = string.Format(Defaults.Culture, Versioned.TypeName(this) + ": Type={0}, Issuper=({1}) {2}, Version={3}, Issued={4}, Expires={5}, Birthdate={6}", new object[] {
                    this.IdType.ToString(), this.Issuer, this.Issuer.ToString(), this.JurisdictionVersion, issued, this.ExpirationDate.ToShortDateString(), this.Birthdate.ToShortDateString()});
            return text;
        }
    }
}
