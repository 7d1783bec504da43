/*
 * Splits machine-readable-zone text into named fields for three layouts and checks them with
 * weighted check digits. Static tables map each field name to a row, start and length for the TD1,
 * TD2 or TD3 layout, and m_Size picks which table is used. The rows come from a constructor or the
 * Row properties. The layout comes from the length of the single-string constructor's input or
 * from DocumentSize. Parse runs the field extractors in a fixed order; each stores a cleaned value
 * and a validity flag in instance fields, and the read-only properties expose the results
 * afterwards.
 */
using System;
using System.Collections.Specialized;
using CaldaVel.MiteTia.Common;

namespace RevealID.Utility
{
    #region Internal class MRZParseField
    /// <summary>
    /// Locates one field: a zero-based index into the row array, a zero-based character offset
    /// within that row and a character count; GetField and GetIdentifiers cut substrings from
    /// these.
    /// </summary>
    internal class MRZParseField
    {
        public int RowNumber;
        /// <summary>
        /// GetField only reads the field when StartPosition plus Length fits inside the row.
        /// </summary>
        public int StartPosition;
        public int Length;

        public MRZParseField(int row, int start, int length)
        {
            RowNumber = row;
            StartPosition = start;
            Length = length;
        }
    }
    #endregion

    /// <summary>
    /// Provides manual mrz input and parsing.
    /// </summary>
    public class MRZParser
    {
        #region Class data definitions

        /// <summary>
        /// Layout tables shared by every instance and keyed by field name; they stay empty until
        /// the first parser is constructed. GetParseField pairs TD1 with StandardSize.ID1, TD2 with
        /// ID2 and TD3 with ID3.
        /// </summary>
        static ListDictionary m_TD1Fields = new ListDictionary();
        static ListDictionary m_TD2Fields = new ListDictionary();
        static ListDictionary m_TD3Fields = new ListDictionary();

        /// <summary>
        /// Defaults to ID3, so rows given through the array constructor or the Row properties are
        /// read with the TD3 table unless DocumentSize is set first.
        /// </summary>
        StandardSize m_Size = StandardSize.ID3;
        /// <summary>
        /// Always three slots, starting as empty strings so GetField finds a row even when fewer
        /// rows were supplied; a slot can still become null through the array constructor or a Row
        /// setter, which GetField and GetIdentifiers check for.
        /// </summary>
        string[] m_Rows = new string[] { "", "", "" };
        /// <summary>
        /// Parse results: flags start false and strings start empty, and each field keeps whatever
        /// its extractor last stored in it.
        /// </summary>
        bool m_DocNumberValid = false;
        string m_DocClassCode = "";
        string m_DocClassName = "";
        string m_StateCode = "";
        string m_PrimaryIdentifier = "";
        string m_SecondaryIdentifier = "";
        string m_DocNumber = "";
        string m_NationalityCode = "";
        string m_DateOfBirth = "";
        bool m_DateOfBirthValid = false;
        string m_Sex = "";
        string m_ExpirationDate = "";
        bool m_ExpirationDateValid = false;
        string m_OptionalData = "";
        string m_DocNumberCheckDigit = "";
        string m_DateOfBirthCheckDigit = "";
        string m_ExpirationDateCheckDigit = "";
        string m_OptionalDataCheckDigit = "";
        string m_CompositeCheckDigit = "";
        bool m_OptionalDataValid = false;
        bool m_CompositeDataValid = false;
        bool m_DocClassValid = false;
        bool m_IsValid = false;
        const int RowOne = 0;
        const int RowTwo = 1;
        const int RowThree = 2;
        /// <summary>
        /// Allowed first characters of a document class code for m_DocClassValid.
        /// </summary>
        const string ValidDocClassLeaders = "ACIPTV";
        const char PassportIndicator = 'P';
        const string PassportString = "Passport";
        const char VisaIndicator = 'V';
        const string VisaString = "Visa";
        const char IDIndicator = 'I';
        const string IDString = "Identification Card";
        const string UnknownString = "Unknown";
        /// <summary>
        /// Padding character of MRZ text; extractors trim it or turn it into spaces, and
        /// LookupDigitValue counts it as 0.
        /// </summary>
        const char FillCharacter = '<';
        /// <summary>
        /// Two fill characters in a row end the primary identifier, and also end the secondary one.
        /// </summary>
        const string IdentifierSeparator = "<<";
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public MRZParser()
        {
            // Locking on the type makes the one-time filling of the shared tables happen in one
            // thread at a time; ListDictionary.Add throws on a duplicate key, so the lock and the
            // Count checks stop two constructors from adding the same names twice.
            lock (typeof(MRZParser))
            {
                if (m_TD3Fields.Count == 0)
                {
                    // TD3 uses two 44-character rows: class, state and name on row one; number,
                    // dates, optional data, its check digit at 42 and the composite digit at 43 on
                    // row two.
                    m_TD3Fields.Add("DocumentClass", new MRZParseField(RowOne, 0, 2));
                    m_TD3Fields.Add("State", new MRZParseField(RowOne, 2, 3));
                    m_TD3Fields.Add("PrimaryIdentifier", new MRZParseField(RowOne, 5, 39));
                    m_TD3Fields.Add("DocumentNumber", new MRZParseField(RowTwo, 0, 9));
                    m_TD3Fields.Add("DocumentNumberCheck", new MRZParseField(RowTwo, 9, 1));
                    m_TD3Fields.Add("Nationality", new MRZParseField(RowTwo, 10, 3));
                    m_TD3Fields.Add("BirthDate", new MRZParseField(RowTwo, 13, 6));
                    m_TD3Fields.Add("BirthDateCheck", new MRZParseField(RowTwo, 19, 1));
                    m_TD3Fields.Add("Sex", new MRZParseField(RowTwo, 20, 1));
                    m_TD3Fields.Add("ExpirationDate", new MRZParseField(RowTwo, 21, 6));
                    m_TD3Fields.Add("ExpirationDateCheck", new MRZParseField(RowTwo, 27, 1));
                    m_TD3Fields.Add("OptionalData", new MRZParseField(RowTwo, 28, 14));
                    m_TD3Fields.Add("OptionalDataCheck", new MRZParseField(RowTwo, 42, 1));
                    m_TD3Fields.Add("CompositeCheck", new MRZParseField(RowTwo, 43, 1));
                }
                if (m_TD2Fields.Count == 0)
                {
                    // TD2 uses two 36-character rows and has no OptionalDataCheck entry, so
                    // GetField returns an empty string for that name; the composite digit sits at
                    // 35.
                    m_TD2Fields.Add("DocumentClass", new MRZParseField(RowOne, 0, 2));
                    m_TD2Fields.Add("State", new MRZParseField(RowOne, 2, 3));
                    m_TD2Fields.Add("PrimaryIdentifier", new MRZParseField(RowOne, 5, 31));
                    m_TD2Fields.Add("DocumentNumber", new MRZParseField(RowTwo, 0, 9));
                    m_TD2Fields.Add("DocumentNumberCheck", new MRZParseField(RowTwo, 9, 1));
                    m_TD2Fields.Add("Nationality", new MRZParseField(RowTwo, 10, 3));
                    m_TD2Fields.Add("BirthDate", new MRZParseField(RowTwo, 13, 6));
                    m_TD2Fields.Add("BirthDateCheck", new MRZParseField(RowTwo, 19, 1));
                    m_TD2Fields.Add("Sex", new MRZParseField(RowTwo, 20, 1));
                    m_TD2Fields.Add("ExpirationDate", new MRZParseField(RowTwo, 21, 6));
                    m_TD2Fields.Add("ExpirationDateCheck", new MRZParseField(RowTwo, 27, 1));
                    m_TD2Fields.Add("OptionalData", new MRZParseField(RowTwo, 28, 7));
                    m_TD2Fields.Add("CompositeCheck", new MRZParseField(RowTwo, 35, 1));
                }
                if (m_TD1Fields.Count == 0)
                {
                    // TD1 uses three 30-character rows: number and first optional data on row one,
                    // dates, nationality and second optional data on row two, and the name on row
                    // three. GetIdentifiers uses only the row and start of the name field, not its
                    // length.
                    m_TD1Fields.Add("DocumentClass", new MRZParseField(RowOne, 0, 2));
                    m_TD1Fields.Add("State", new MRZParseField(RowOne, 2, 3));
                    m_TD1Fields.Add("DocumentNumber", new MRZParseField(RowOne, 5, 9));
                    m_TD1Fields.Add("DocumentNumberCheck", new MRZParseField(RowOne, 14, 1));
                    m_TD1Fields.Add("OptionalData", new MRZParseField(RowOne, 15, 15));
                    m_TD1Fields.Add("BirthDate", new MRZParseField(RowTwo, 0, 6));
                    m_TD1Fields.Add("BirthDateCheck", new MRZParseField(RowTwo, 6, 1));
                    m_TD1Fields.Add("Sex", new MRZParseField(RowTwo, 7, 1));
                    m_TD1Fields.Add("ExpirationDate", new MRZParseField(RowTwo, 8, 6));
                    m_TD1Fields.Add("ExpirationDateCheck", new MRZParseField(RowTwo, 14, 1));
                    m_TD1Fields.Add("Nationality", new MRZParseField(RowTwo, 15, 3));
                    m_TD1Fields.Add("OptionalData2", new MRZParseField(RowTwo, 18, 11));
                    m_TD1Fields.Add("CompositeCheck", new MRZParseField(RowTwo, 29, 1));
                    m_TD1Fields.Add("PrimaryIdentifier", new MRZParseField(RowThree, 0, 40));
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="rows">String array representing the rows of MRZ data.</param>
        public MRZParser(string[] rows) : this()
        {
            // A null array leaves all rows empty. Only the first three entries are copied; extra
            // entries are ignored and missing ones keep their empty string. The layout stays ID3
            // unless DocumentSize is set.
            if (rows != null)
            {
                for (int n = 0; n < rows.Length; n++)
                {
                    switch (n)
                    {
                        case 0: m_Rows[0] = rows[n]; break;
                        case 1: m_Rows[1] = rows[n]; break;
                        case 2: m_Rows[2] = rows[n]; break;
                    }
                }
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="codeline">Passport line, or Data line.</param>
        public MRZParser(string codeline) : this()
        {
            // A null or empty line leaves the parser with empty rows and the ID3 layout.
            if (string.IsNullOrEmpty(codeline))
            {
                return;
            }

            // The total length picks the layout and how the rows are cut. 88 gives two
            // 44-character rows under the default ID3, 90 gives three 30-character rows under ID1,
            // and 72 gives two 36-character rows under ID2. Any other length matches no case, so
            // every row stays empty.
            switch (codeline.Length)
            {
                case 88: // 2 Passport line
                    m_Rows[0] = codeline.Substring(0, 44);
                    m_Rows[1] = codeline.Substring(44);
                    break;

                case 90: // ID
                    m_Rows[0] = codeline.Substring(0, 30);
                    m_Rows[1] = codeline.Substring(30, 30);
                    m_Rows[2] = codeline.Substring(60);
                    m_Size = StandardSize.ID1;
                    break;

                case 72: // Visa
                    m_Rows[0] = codeline.Substring(0, 36);
                    m_Rows[1] = codeline.Substring(36);
                    m_Size = StandardSize.ID2;
                    break;
            }
        }

        /// <summary>
        /// Get parse field based on name.
        /// </summary>
        /// <param name="name">Parse field name.</param>
        /// <returns>MRZParseField instance.</returns>
        private MRZParseField GetParseField(string name)
        {
            // ListDictionary's indexer returns null for an unknown key, so a name the current
            // layout lacks yields null rather than an exception.
            switch (m_Size)
            {
                case StandardSize.ID1:
                    return m_TD1Fields[name] as MRZParseField;
                case StandardSize.ID2:
                    return m_TD2Fields[name] as MRZParseField;
                case StandardSize.ID3:
                    return m_TD3Fields[name] as MRZParseField;
            }
            // Reached only when m_Size holds a value other than the three layouts, for example
            // after DocumentSize was set to one.
            throw new Exception("Invalid MRZ type in MRZ Parser");
        }

        /// <summary>
        /// Get field based on name.
        /// </summary>
        /// <param name="name">Parse field name.</param>
        /// <returns>String value.</returns>
        private string GetField(string name)
        {
            MRZParseField parseField = GetParseField(name);

            // A field this layout does not have, such as OptionalDataCheck under TD2, comes back
            // empty, and callers treat it as absent.
            if (parseField == null)
            {
                return "";
            }

            int rowNumber = parseField.RowNumber;
            int startPosition = parseField.StartPosition;
            int length = parseField.Length;

            // A null row, or one too short for the whole field, also gives an empty string instead
            // of an out-of-range exception. For example, a 40-character second row under TD3 makes
            // OptionalData (28+14=42) empty, while BirthDate (13+6=19) still reads.
            if (m_Rows[rowNumber] == null || (startPosition + length) > m_Rows[rowNumber].Length)
            {
                return string.Empty;
            }

            return m_Rows[rowNumber].Substring(startPosition, length);
        }

        /// <summary>
        /// Parses document class.
        /// </summary>
        private void GetDocClass()
        {
            m_DocClassCode = GetField("DocumentClass");
            // Trailing fill is removed, so a class field of 'P<' becomes 'P'.
            m_DocClassCode = m_DocClassCode.TrimEnd(FillCharacter);
            if (m_DocClassCode.Length > 0)
            {
                switch (m_DocClassCode[0])
                {
                    case 'P':
                        m_DocClassName = PassportString;
                        break;
                    case 'V':
                        m_DocClassName = VisaString;
                        break;
                    case 'I':
                        m_DocClassName = IDString;
                        break;
                }
                // Validity depends only on the leading letter; the second character is not
                // checked, and Parse does not include this flag in its result.
                m_DocClassValid = ValidDocClassLeaders.IndexOf(m_DocClassCode[0]) >= 0;
            }
            else
            {
                // A class field that is all fill or missing is invalid and leaves the name
                // unchanged.
                m_DocClassValid = false;
            }
        }

        /// <summary>
        /// Parses state code.
        /// </summary>
        private void GetState()
        {
            string s = GetField("State");
            // The three-character state field loses only its trailing fill, so 'D<<' becomes 'D'.
            m_StateCode = s.TrimEnd(FillCharacter);
        }

        /// <summary>
        /// Parses primary and secondary identifiers.
        /// </summary>
        private void GetIdentifiers()
        {
            // Unlike GetField, this method does not use the table length: it takes only the row
            // and start position, then searches the row for separators.
            MRZParseField parseField = GetParseField("PrimaryIdentifier");
            int rowNumber = parseField.RowNumber;
            int startPosition = parseField.StartPosition;
            int length = parseField.Length;
            string row = m_Rows[rowNumber] == null ? string.Empty : m_Rows[rowNumber];

            // A start position beyond the end of the row means there is no name, so both
            // identifiers are cleared.
            if (startPosition > row.Length)
            {
                m_PrimaryIdentifier = "";
                m_SecondaryIdentifier = "";
                return;
            }

            // When no separator follows the start, neither identifier is assigned and both keep
            // their earlier values.
            int sepIndex = row.IndexOf(IdentifierSeparator, startPosition);
            // Example: in the row 'P<XXXSMITH<<JOHN<PAUL<<<' with start 5, the first '<<' is at
            // 10, so the primary is 'SMITH'. The secondary starts at 12 and ends at the next '<<'
            // at 21, so 'JOHN<PAUL' becomes 'JOHN PAUL'.
            if (sepIndex >= 0)
            {
                // Primary
                int priLen = sepIndex - startPosition;
                m_PrimaryIdentifier = row.Substring(startPosition, priLen);
                // Single fill characters inside a name become spaces.
                m_PrimaryIdentifier = m_PrimaryIdentifier.Replace(FillCharacter, ' ');

                // Secondary
                int secStart = sepIndex + IdentifierSeparator.Length;
                // A separator at the very end of the row leaves no room for a secondary
                // identifier.
                if (secStart >= row.Length)
                {
                    m_SecondaryIdentifier = "";
                    return;
                }

                int secIndex = row.IndexOf(IdentifierSeparator, secStart);
                // Without a closing separator, the secondary runs to the end of the row, dropping
                // one trailing fill character if there is one. The earlier test secStart <
                // row.Length guarantees the row is not empty here.
                if (secIndex < 0)
                {
                    secIndex = row.Length;
                    if (row[secIndex - 1] == FillCharacter)
                    {
                        secIndex--;
                    }
                }
                int secLen = secIndex - secStart;
                m_SecondaryIdentifier = row.Substring(secStart, secLen);
                m_SecondaryIdentifier = m_SecondaryIdentifier.Replace(FillCharacter, ' ');
            }
        }

        /// <summary>
        /// Parses document number.
        /// </summary>
        public void GetDocNumber()
        {
            // Parse also calls this; it reads the number and its check digit and sets
            // m_DocNumberValid.
            m_DocNumber = GetField("DocumentNumber");
            m_DocNumberCheckDigit = GetField("DocumentNumberCheck");

            // If either field is empty, because the row is too short or the field is missing, the
            // number is invalid and no check is computed.
            if ((m_DocNumber.Length == 0) || (m_DocNumberCheckDigit.Length == 0))
            {
                m_DocNumberValid = false;
            }
            else
            {
                string checkData = m_DocNumber;
                // A fill character in the check position means the number continues in the
                // optional data: the characters before the first fill there, except the last one,
                // extend the number, and that last one is used as the check digit.
                if (m_DocNumberCheckDigit == FillCharacter.ToString())
                {
                    // special handling
                    string optData = GetField("OptionalData");
                    int index = optData.IndexOf(FillCharacter);
                    // At least one extra character plus a check digit must come before the first
                    // fill. Example: optional data '1234<<<' has its first fill at 4, so '123' is
                    // appended to the number, '4' becomes the check digit, and the check covers
                    // the original nine characters, '<' and '123'.
                    if (index >= 2)
                    {
                        checkData = checkData + FillCharacter + optData.Substring(0, index - 1);
                        m_DocNumber += optData.Substring(0, index - 1);
                        m_DocNumberCheckDigit = optData.Substring(index - 1, 1);
                    }
                    else
                    {
                        m_DocNumberValid = false;
                    }
                }
                // Compares the value of the check character with the weighted sum of checkData;
                // when the extension did not apply, a '<' check character counts as 0.
                m_DocNumberValid = (LookupDigitValue(m_DocNumberCheckDigit[0]) == CheckDigit(checkData));
            }
            // Fill characters become spaces only after the check, because the check needs the raw
            // text.
            m_DocNumber = m_DocNumber.Replace(FillCharacter, ' ');
        }

        /// <summary>
        /// Parses nationality.
        /// </summary>
        private void GetNationality()
        {
            m_NationalityCode = GetField("Nationality");
            // Only trailing fill is removed from the three-character code.
            m_NationalityCode = m_NationalityCode.TrimEnd(FillCharacter);
        }

        /// <summary>
        /// Parses date of birth.
        /// </summary>
        private void GetDateOfBirth()
        {
            // The date stays as the raw six-character field; its check digit is computed before
            // fill characters turn into spaces.
            m_DateOfBirth = GetField("BirthDate");
            m_DateOfBirthCheckDigit = GetField("BirthDateCheck");
            // An empty date or check field marks the date invalid.
            if ((m_DateOfBirth.Length == 0) || (m_DateOfBirthCheckDigit.Length == 0))
            {
                m_DateOfBirthValid = false;
            }
            else
            {
                m_DateOfBirthValid = LookupDigitValue(m_DateOfBirthCheckDigit[0]) == CheckDigit(m_DateOfBirth);
            }
            m_DateOfBirth = m_DateOfBirth.Replace(FillCharacter, ' ');
        }

        /// <summary>
        /// Parses sex.
        /// </summary>
        private void GetSex()
        {
            // The raw single character is kept with no trimming or replacement, so a fill
            // character stays '<'.
            m_Sex = GetField("Sex");
        }

        /// <summary>
        /// Parses expiration date.
        /// </summary>
        private void GetExpirationDate()
        {
            // Same steps as GetDateOfBirth, applied to the expiry field and its check digit.
            m_ExpirationDate = GetField("ExpirationDate");
            m_ExpirationDateCheckDigit = GetField("ExpirationDateCheck");
            if ((m_ExpirationDate.Length == 0) || (m_ExpirationDateCheckDigit.Length == 0))
            {
                m_ExpirationDateValid = false;
            }
            else
            {
                m_ExpirationDateValid = LookupDigitValue(m_ExpirationDateCheckDigit[0]) == CheckDigit(m_ExpirationDate);
            }
            m_ExpirationDate = m_ExpirationDate.Replace(FillCharacter, ' ');
        }

        /// <summary>
        /// Parses optional data.
        /// </summary>
        private void GetOptionalData()
        {
            // Reads m_DocClassCode, so GetDocClass must run first, as it does in Parse.
            m_OptionalData = GetField("OptionalData");
            // Only TD3 has a check digit for optional data; for a visa class it is set to '0'
            // instead of being read.
            if (m_Size == StandardSize.ID3 && m_DocClassCode.Length > 0)
            {
                if (m_DocClassCode[0] == VisaIndicator)
                {
                    m_OptionalDataCheckDigit = "0";
                }
                else
                {
                    m_OptionalDataCheckDigit = GetField("OptionalDataCheck");
                }
            }
            // Under TD1 and TD2, m_OptionalDataCheckDigit stays empty. The flag is set false here
            // only when the optional data is empty; otherwise the ID3-only branch below leaves it
            // unchanged.
            if ((m_OptionalData.Length == 0) || ((m_Size == StandardSize.ID3) && (m_OptionalDataCheckDigit.Length == 0)))
            {
                m_OptionalDataValid = false;
            }
            else
            {
                // When GetDocNumber moved part of the optional data into the number, the same
                // prefix is dropped here, up to and including the first fill; e.g. '1234<ABC<<'
                // becomes 'ABC<<'.
                if (GetField("DocumentNumberCheck") == FillCharacter.ToString())
                {
                    // special handling
                    int index = m_OptionalData.IndexOf(FillCharacter);
                    if (index >= 2)
                    {
                        m_OptionalData = m_OptionalData.Substring(index + 1);
                    }
                }
                if (m_Size == StandardSize.ID3 && m_DocClassCode.Length > 0)
                {
                    if (m_DocClassCode[0] == VisaIndicator)
                    {
                        // Optional data on a visa is accepted without any check.
                        m_OptionalDataValid = true;
                    }
                    else
                    {
                        // Fourteen fill characters mean no optional data, and then a check
                        // character of '<' or '0' is accepted. The comparison uses the value after
                        // any prefix was dropped, so in that case the normal digit check runs.
                        if (string.Compare(m_OptionalData, "<<<<<<<<<<<<<<") == 0)
                        {
                            m_OptionalDataValid = (m_OptionalDataCheckDigit[0] == FillCharacter || m_OptionalDataCheckDigit[0] == '0');
                        }
                        else
                        {
                            m_OptionalDataValid = LookupDigitValue(m_OptionalDataCheckDigit[0]) == CheckDigit(m_OptionalData);
                        }
                    }
                }
            }
            // Fill characters become spaces only after all checks have used the raw text.
            m_OptionalData = m_OptionalData.Replace(FillCharacter, ' ');
        }

        /// <summary>
        /// Lookup value for a mrz data field.
        /// </summary>
        /// <param name="c">The character to look up.</param>
        /// <returns>The lookup value.</returns>
        private int LookupDigitValue(char c)
        {
            // Maps MRZ characters to check values. Fill is 0, digits keep their value, and A to Z
            // map to 10 to 35, so 'C' gives 12. Any other character, lowercase included, also
            // gives 0.
            if (c == FillCharacter)
            {
                return 0;
            }
            if ((c >= '0') && (c <= '9'))
            {
                return c - '0';
            }
            if ((c >= 'A') && (c <= 'Z'))
            {
                return (c - 'A' + 10);
            }
            return 0;
        }

        /// <summary>
        /// Calculates ISO 7501-1 check digit.
        /// </summary>
        /// <param name="str">The string value for which to determine check character..</param>
        /// <returns></returns>
        private int CheckDigit(string str)
        {
            // refer to ICAO DOC 9303
            char c;
            int lv;
            int ci;
            int cd = 0;
            int count = str.Length;

            // Each character's value is multiplied by the repeating weights 7, 3, 1, and the sum
            // is taken modulo 10. Example: 'AB1' gives 10*7 + 11*3 + 1*1 = 104, so the result is
            // 4. An empty string gives 0.
            int[] values = { 7, 3, 1 };
            for (int n = 0; n < count; n++)
            {
                c = str[n];
                lv = LookupDigitValue(c);
                ci = values[(n % 3)];
                cd += (lv * ci);
            }
            cd = cd % 10;
            return cd;
        }

        /// <summary>
        /// Fetches check data for composite check.
        /// </summary>
        /// <returns>String of check data.</returns>
        private string GetCheckString()
        {
            // Builds the composite input from raw fields, fill included, in the order set for each
            // layout. It reads fields through GetField, so the rewriting done by GetDocNumber and
            // GetOptionalData does not affect it. TD1 leaves out nationality, and TD3 adds the
            // optional-data check digit.
            string s = "";
            switch (m_Size)
            {
                case StandardSize.ID1:
                    s += GetField("DocumentNumber");
                    s += GetField("DocumentNumberCheck");
                    s += GetField("OptionalData");
                    s += GetField("BirthDate");
                    s += GetField("BirthDateCheck");
                    s += GetField("ExpirationDate");
                    s += GetField("ExpirationDateCheck");
                    s += GetField("OptionalData2");
                    break;
                case StandardSize.ID2:
                    s += GetField("DocumentNumber");
                    s += GetField("DocumentNumberCheck");
                    s += GetField("BirthDate");
                    s += GetField("BirthDateCheck");
                    s += GetField("ExpirationDate");
                    s += GetField("ExpirationDateCheck");
                    s += GetField("OptionalData");
                    break;
                case StandardSize.ID3:
                    s += GetField("DocumentNumber");
                    s += GetField("DocumentNumberCheck");
                    s += GetField("BirthDate");
                    s += GetField("BirthDateCheck");
                    s += GetField("ExpirationDate");
                    s += GetField("ExpirationDateCheck");
                    s += GetField("OptionalData");
                    s += GetField("OptionalDataCheck");
                    break;
                default:
                    throw new Exception("Invalid MRZ type in MRZ Parser check");
            }
            return s;
        }

        /// <summary>
        /// Parses the mrz data fields.
        /// </summary>
        /// <returns>If the parsing concludes with the data deemed as valid, returns true; false otherwise..</returns>
        public bool Parse()
        {
            // Order matters: GetDocClass must run before GetOptionalData and the checks below,
            // which all read m_DocClassCode.
            GetDocClass();
            GetState();
            GetIdentifiers();
            GetDocNumber();
            GetNationality();
            GetDateOfBirth();
            GetSex();
            GetExpirationDate();
            GetOptionalData();

            // Overall validity starts from the three check-digit results; class, state, name,
            // nationality and sex do not affect it.
            m_IsValid = (m_DocNumberValid && m_DateOfBirthValid && m_ExpirationDateValid);
            // TD3 documents other than visas also need valid optional data.
            if ((m_Size == StandardSize.ID3) && (m_DocClassCode.Length > 0) && (m_DocClassCode[0] != VisaIndicator))
            {
                m_IsValid &= (m_OptionalDataValid);
            }

            m_CompositeCheckDigit = GetField("CompositeCheck");
            // The composite check runs when this layout has a composite digit and the class is not
            // a visa; an empty class code is still checked. A '<' composite digit counts as 0.
            if ((m_CompositeCheckDigit.Length > 0) && ((m_DocClassCode.Length == 0) || (m_DocClassCode[0] != VisaIndicator)))
            {
                string d = GetCheckString();
                int cd = CheckDigit(d);
                m_CompositeDataValid = (cd == LookupDigitValue(m_CompositeCheckDigit[0]));
                m_IsValid &= m_CompositeDataValid;
            }
            return (m_IsValid);
        }

        /// <summary>
        /// Gets/sets the document standard size.
        /// </summary>
        public StandardSize DocumentSize
        {
            // Setting this changes which table later Parse calls use; it does not re-split the
            // rows.
            get
            {
                return m_Size;
            }
            set
            {
                m_Size = value;
            }
        }

        /// <summary>
        /// Gets/sets the first row of MRZ data.
        /// </summary>
        public string Row1
        {
            // Returns the row exactly as stored; setting a row does not update parsed values until
            // Parse is called again.
            get
            {
                return m_Rows[0];
            }
            set
            {
                m_Rows[0] = value;
            }
        }

        /// <summary>
        /// Gets/sets the second row of MRZ data.
        /// </summary>
        public string Row2
        {
            get
            {
                return m_Rows[1];
            }
            set
            {
                m_Rows[1] = value;
            }
        }

        /// <summary>
        /// Gets/sets the thrid row of MRZ data.
        /// </summary>
        public string Row3
        {
            get
            {
                return m_Rows[2];
            }
            set
            {
                m_Rows[2] = value;
            }
        }

        /// <summary>
        /// Gets true if the data was parsed and found deemed as valid, false otherwise.
        /// </summary>
        public bool CompositeRowValid
        {
            get
            {
                // Set only when Parse runs the composite check; otherwise it keeps its previous
                // value, which is false on a new parser.
                return (m_CompositeDataValid);
            }
        }

        /// <summary>
        /// Gets true if the document number was parsed and deemed to be valid, false otherwise.
        /// </summary>
        public bool DocumentNumberValid
        {
            get
            {
                return (m_DocNumberValid);
            }
        }

        /// <summary>
        /// Gets true if the date of birth was parsed and deemed to be valid, false otherwise.
        /// </summary>
        public bool BirthDateValid
        {
            get
            {
                return (m_DateOfBirthValid);
            }
        }

        /// <summary>
        /// Gets true if the expiration date was parsed and deemed to be valid, false otherwise.
        /// </summary>
        public bool ExpirationDateValid
        {
            get
            {
                return (m_ExpirationDateValid);
            }
        }

        /// <summary>
        /// Gets true if the personal optional data contained valid check character, false otherwise.
        /// </summary>
        public bool PersonalDataValid
        {
            get
            {
                return (m_OptionalDataValid);
            }
        }

        /// <summary>
        /// Gets the document's code.
        /// </summary>
        public string DocClassCode
        {
            get
            {
                return (m_DocClassCode);
            }
        }

        /// <summary>
        /// Gets the document's name.
        /// </summary>
        public string DocClassName
        {
            get
            {
                // Empty unless the class begins with P, V or I.
                return (m_DocClassName);
            }
        }

        /// <summary>
        /// Gets the state code.
        /// </summary>
        public string StateCode
        {
            get
            {
                return (m_StateCode);
            }
        }

        /// <summary>
        /// Gets the primary identifiers.
        /// </summary>
        public string PrimaryIdentifier
        {
            get
            {
                // Single fill characters inside the name are returned as spaces.
                return (m_PrimaryIdentifier);
            }
        }

        /// <summary>
        /// Gets the secondary identifiers.
        /// </summary>
        public string SecondaryIdentifier
        {
            get
            {
                return (m_SecondaryIdentifier);
            }
        }

        /// <summary>
        /// Gets the document number.
        /// </summary>
        public string DocNumber
        {
            get
            {
                // Includes any characters taken from the optional data, with fill characters as
                // spaces.
                return (m_DocNumber);
            }
        }

        /// <summary>
        /// Gets the docuemnt's check digit.
        /// </summary>
        public string DocNumberCheckDigit
        {
            get
            {
                // After the optional-data extension this is the digit taken from the optional
                // data, not the original '<'.
                return (m_DocNumberCheckDigit);
            }
        }

        /// <summary>
        /// Gets the nationality code.
        /// </summary>
        public string NationalityCode
        {
            get
            {
                return (m_NationalityCode);
            }
        }

        /// <summary>
        /// Gets the date of birth.
        /// </summary>
        public string DateOfBirth
        {
            get
            {
                // The raw six characters with fill shown as spaces; no date conversion is done.
                return (m_DateOfBirth);
            }
        }

        /// <summary>
        /// Gets the date of birth check digit.
        /// </summary>
        public string DateOfBirthCheckDigit
        {
            get
            {
                return (m_DateOfBirthCheckDigit);
            }
        }

        /// <summary>
        /// Gets the sex.
        /// </summary>
        public string Sex
        {
            get
            {
                return (m_Sex);
            }
        }

        /// <summary>
        /// Gets the expiration date.
        /// </summary>
        public string ExpirationDate
        {
            get
            {
                return (m_ExpirationDate);
            }
        }

        /// <summary>
        /// Gets the expiration date's check digit.
        /// </summary>
        public string ExpirationDateCheckDigit
        {
            get
            {
                return (m_ExpirationDateCheckDigit);
            }
        }

        /// <summary>
        /// Gets the document's optional data.
        /// </summary>
        public string OptionalData
        {
            get
            {
                // After the optional-data extension, only the part after the first fill remains;
                // fill characters appear as spaces.
                return (m_OptionalData);
            }
        }

        /// <summary>
        /// Gets true if the document class was parsed and deemed valid, false otherwise.
        /// </summary>
        public bool DocClassValid
        {
            get
            {
                return (m_DocClassValid);
            }
        }
    }
}
