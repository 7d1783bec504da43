using System;
using System.Collections.Specialized;
using System.Linq;

using CaldaVel.Common;

namespace CaldaVel.MiteTia.Common
{
	/// <summary>
	/// Position of a single field within the MRZ rows.
	/// </summary>
	public class MRZParseField
	{
		/// <summary>
		/// Create an MRZParseField.
		/// </summary>
		/// <param name="row">The zero-based row of the field.</param>
		/// <param name="start">The zero-based start position within the row.</param>
		/// <param name="length">The number of characters in the field.</param>
		public MRZParseField(int row, int start, int length)
		{
			RowNumber = row;
			StartPosition = start;
			Length = length;
		}

		/// <summary>
		/// The zero-based row of the field.
		/// </summary>
		public int RowNumber;

		/// <summary>
		/// The zero-based start position within the row.
		/// </summary>
		public int StartPosition;

		/// <summary>
		/// The number of characters in the field.
		/// </summary>
		public int Length;
	}

	/// <summary>
	/// MRZ Parser object.
	/// </summary>
	/// <remarks>
	/// This object implements the MRZ parser functions and results.
	/// </remarks>
	public class MRZParser
	{
		/// <summary>
		/// Create an MRZParser.
		/// </summary>
		public MRZParser()
		{
			// The layout tables are static and shared. The lock together with the Count checks
			// fills each table once even when several parsers are constructed at the same time;
			// adding a key twice would make ListDictionary throw.
			lock (typeof(MRZParser))
			{
				if (m_TD3Fields.Count == 0)
				{
					// TD3
					// Row 1
					m_TD3Fields.Add("DocumentClass", new MRZParseField(RowOne, 0, 2));
					m_TD3Fields.Add("State", new MRZParseField(RowOne, 2, 3));
					m_TD3Fields.Add("PrimaryIdentifier", new MRZParseField(RowOne, 5, 39));
					// Row 2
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
					// TD2
					// Row 1
					m_TD2Fields.Add("DocumentClass", new MRZParseField(RowOne, 0, 2));
					m_TD2Fields.Add("State", new MRZParseField(RowOne, 2, 3));
					m_TD2Fields.Add("PrimaryIdentifier", new MRZParseField(RowOne, 5, 31));
					// Row 2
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
					// TD1
					// Row 1
					m_TD1Fields.Add("DocumentClass", new MRZParseField(RowOne, 0, 2));
					m_TD1Fields.Add("State", new MRZParseField(RowOne, 2, 3));
					m_TD1Fields.Add("DocumentNumber", new MRZParseField(RowOne, 5, 9));
					m_TD1Fields.Add("DocumentNumberCheck", new MRZParseField(RowOne, 14, 1));
					m_TD1Fields.Add("OptionalData", new MRZParseField(RowOne, 15, 15));
					// Row 2
					m_TD1Fields.Add("BirthDate", new MRZParseField(RowTwo, 0, 6));
					m_TD1Fields.Add("BirthDateCheck", new MRZParseField(RowTwo, 6, 1));
					m_TD1Fields.Add("Sex", new MRZParseField(RowTwo, 7, 1));
					m_TD1Fields.Add("ExpirationDate", new MRZParseField(RowTwo, 8, 6));
					m_TD1Fields.Add("ExpirationDateCheck", new MRZParseField(RowTwo, 14, 1));
					m_TD1Fields.Add("Nationality", new MRZParseField(RowTwo, 15, 3));
					m_TD1Fields.Add("OptionalData2", new MRZParseField(RowTwo, 18, 11));
					m_TD1Fields.Add("CompositeCheck", new MRZParseField(RowTwo, 29, 1));
					// Row 3
					m_TD1Fields.Add("PrimaryIdentifier", new MRZParseField(RowThree, 0, 40));
				}
			}
		}

		/// <summary>
		/// Create an MRZParser.
		/// </summary>
		/// <param name="rows">The OCR line results of the zone. Should be three lines.</param>
		public MRZParser(string[] rows) : this()
		{
			// Only the first three entries are used. A null array leaves every row empty. The size
			// stays ID3 unless DocumentSize is set before Parse.
			if (rows != null)
			{
				for (int i = 0; i < rows.Length; i++)
				{
					switch (i)
					{
						case RowOne:
							m_Rows[RowOne] = rows[i];
							break;
						case RowTwo:
							m_Rows[RowTwo] = rows[i];
							break;
						case RowThree:
							m_Rows[RowThree] = rows[i];
							break;
						default:
							break;
					}
				}
			}
		}

		/// <summary>
		/// Create an MRZParser.
		/// </summary>
		/// <param name="codeline">The codeline to parse.</param>
		public MRZParser(string codeline) : this()
		{
			if (!string.IsNullOrEmpty(codeline))
			{
				// The length selects the layout: 88 = 2×44 (ID3, the default), 90 = 3×30 (ID1), 72
				// = 2×36 (ID2). Any other length leaves the rows empty, so Parse returns false.
				switch (codeline.Length)
				{
					case 88:
						m_Rows[0] = codeline.Substring(0, 44);
						m_Rows[1] = codeline.Substring(44);
						break;
					case 90:
						m_Rows[0] = codeline.Substring(0, 30);
						m_Rows[1] = codeline.Substring(30, 30);
						m_Rows[2] = codeline.Substring(60);
						m_Size = StandardSize.ID1;
						break;
					case 72:
						m_Rows[0] = codeline.Substring(0, 36);
						m_Rows[1] = codeline.Substring(36);
						m_Size = StandardSize.ID2;
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// A name the current layout lacks, such as OptionalDataCheck under ID2, returns null from
		/// the ListDictionary indexer. Sizes other than ID1, ID2 and ID3 throw.
		/// </summary>
		private MRZParseField GetParseField(string name)
		{
			MRZParseField ret = null;
			switch (m_Size)
			{
				case StandardSize.ID1:
					ret = (MRZParseField)m_TD1Fields[name];
					break;
				case StandardSize.ID2:
					ret = (MRZParseField)m_TD2Fields[name];
					break;
				case StandardSize.ID3:
					ret = (MRZParseField)m_TD3Fields[name];
					break;
				default:
					throw new Exception("Invalid MRZ type in MRZ Parser");
			}
			return ret;
		}

		private string GetField(string name)
		{
			MRZParseField field = GetParseField(name);
			if (field == null)
				return "";

			int row = field.RowNumber;
			int start = field.StartPosition;
			int length = field.Length;
			// A row shorter than the end of the field gives "" rather than a partial value, so
			// truncated OCR fails its check instead of throwing. For example, the TD3
			// CompositeCheck (43+1) needs a full 44-character row.
			if (start + length <= m_Rows[row].Length)
				return m_Rows[row].Substring(start, length);

			return "";
		}

		private void GetDocClass()
		{
			m_DocClassCode = GetField("DocumentClass");
			// Trailing fill is trimmed, so "P<" becomes "P". A and C are valid leaders but leave
			// DocClassName as it was.
			m_DocClassCode = m_DocClassCode.TrimEnd('<');
			if (m_DocClassCode.Length > 0)
			{
				if (m_DocClassCode[0] == PassportIndicator)
				{
					m_DocClassName = PassportString;
				}
				else if (m_DocClassCode[0] == VisaIndicator)
				{
					m_DocClassName = VisaString;
				}
				else if (m_DocClassCode[0] == IDIndicator)
				{
					m_DocClassName = IDString;
				}
				m_DocClassValid = ValidDocClassLeaders.IndexOf(m_DocClassCode[0]) >= 0;
			}
			else
			{
				m_DocClassValid = false;
			}
		}

		private void GetState()
		{
			string state = GetField("State");
			m_StateCode = state.TrimEnd('<');
		}

		/// <summary>
		/// The primary identifier runs from the field start to the first "&lt;&lt;". The secondary
		/// runs from there to the next "&lt;&lt;", or to the row end minus one trailing fill. For
		/// example, "ABC&lt;&lt;DE&lt;F&lt;" gives "ABC" and "DE F". Without any "&lt;&lt;", both
		/// identifiers keep their previous values.
		/// </summary>
		private void GetIdentifiers()
		{
			MRZParseField field = GetParseField("PrimaryIdentifier");
			int row = field.RowNumber;
			int start = field.StartPosition;
			int length = field.Length;
			string ocrResult = m_Rows[row];
			if (start > ocrResult.Length)
			{
				m_PrimaryIdentifier = "";
				m_SecondaryIdentifier = "";
			}
			else
			{
				// The search starts at the field start, so a "<<" in the class or state part is
				// not seen.
				int sepIndex = ocrResult.IndexOf(IdentifierSeparator, start);
				if (sepIndex >= 0)
				{
					int nameLength = sepIndex - start;
					m_PrimaryIdentifier = ocrResult.Substring(start, nameLength);
					m_PrimaryIdentifier = m_PrimaryIdentifier.Replace(FillCharacter, ' ');
					int start2 = sepIndex + IdentifierSeparator.Length;
					if (start2 >= ocrResult.Length)
					{
						m_SecondaryIdentifier = "";
					}
					else
					{
						int sepIndex2 = ocrResult.IndexOf(IdentifierSeparator, start2);
						if (sepIndex2 < 0)
						{
							sepIndex2 = ocrResult.Length;
							if (ocrResult[sepIndex2 - 1] == FillCharacter)
							{
								// This was just a fill character, don't include it.
								--sepIndex2;
							}
						}
						int length2 = sepIndex2 - start2;
						m_SecondaryIdentifier = ocrResult.Substring(start2, length2);
						m_SecondaryIdentifier = m_SecondaryIdentifier.Replace(FillCharacter, ' ');
					}
				}
			}
		}

		/// <summary>
		/// Parse for the document number fields.
		/// </summary>
		public void GetDocNumber()
		{
			m_DocNumber = GetField("DocumentNumber");
			m_DocNumberCheckDigit = GetField("DocumentNumberCheck");
			if ((m_DocNumber.Length == 0) || (m_DocNumberCheckDigit.Length == 0))
				m_DocNumberValid = false;
			else
			{
				string checkString = m_DocNumber;
				bool extensionFound = true;
				// A '<' check digit means the number continues into OptionalData up to its first
				// fill, and the last character before that fill is the check digit. For example,
				// "AB1234567" with OptionalData "893<<" gives "AB123456789", checked against '3'
				// over "AB1234567<89". An index of at least 2 guarantees one extension character
				// plus the check digit.
				if (m_DocNumberCheckDigit == "<")
				{
					string optionalData = GetField("OptionalData");
					int index = optionalData.IndexOf(FillCharacter);
					if (index >= 2)
					{
						checkString = checkString + FillCharacter + optionalData.Substring(0, index - 1);
						m_DocNumber = m_DocNumber + optionalData.Substring(0, index - 1);
						m_DocNumberCheckDigit = optionalData.Substring(index - 1, 1);
					}
					else
						extensionFound = false;
				}
				m_DocNumberValid = extensionFound && LookupDigitValue(m_DocNumberCheckDigit[0]) == CheckDigit(checkString);
			}
			// Fill becomes a space only after checking, because the check treats '<' as 0.
			m_DocNumber = m_DocNumber.Replace(FillCharacter, ' ');
		}

		private void GetNationality()
		{
			m_NationalityCode = GetField("Nationality");
			m_NationalityCode = m_NationalityCode.TrimEnd('<');
		}

		private void GetDateOfBirth()
		{
			m_DateOfBirth = GetField("BirthDate");
			m_DateOfBirthCheckDigit = GetField("BirthDateCheck");
			if ((m_DateOfBirth.Length == 0) || (m_DateOfBirthCheckDigit.Length == 0))
				m_DateOfBirthValid = false;
			else
				m_DateOfBirthValid = LookupDigitValue(m_DateOfBirthCheckDigit[0]) == CheckDigit(m_DateOfBirth);

			m_DateOfBirth = m_DateOfBirth.Replace(FillCharacter, ' ');
		}

		private void GetSex()
		{
			m_Sex = GetField("Sex");
		}

		private void GetExpirationDate()
		{
			m_ExpirationDate = GetField("ExpirationDate");
			m_ExpirationDateCheckDigit = GetField("ExpirationDateCheck");
			if ((m_ExpirationDate.Length == 0) || (m_ExpirationDateCheckDigit.Length == 0))
				m_ExpirationDateValid = false;
			else
				m_ExpirationDateValid = LookupDigitValue(m_ExpirationDateCheckDigit[0]) == CheckDigit(m_ExpirationDate);

			m_ExpirationDate = m_ExpirationDate.Replace(FillCharacter, ' ');
		}

		/// <summary>
		/// Only ID3 assigns a validity from a check digit, and visas are always accepted. Under ID1
		/// and ID2, an empty field sets the flag false; otherwise it keeps its prior value.
		/// </summary>
		private void GetOptionalData()
		{
			m_OptionalData = GetField("OptionalData");
			if (m_Size == StandardSize.ID3 && m_DocClassCode.Length > 0)
			{
				if (m_DocClassCode[0] != VisaIndicator)
				{
					m_OptionalDataCheckDigit = GetField("OptionalDataCheck");
				}
				else
				{
					m_OptionalDataCheckDigit = "0";
				}
			}

			if ((m_OptionalData.Length == 0) || (m_Size == StandardSize.ID3 && m_OptionalDataCheckDigit.Length == 0))
				m_OptionalDataValid = false;
			else
			{
				if (GetField("DocumentNumberCheck") == "<")
				{
					// In this case the Document Number is too long for its parse field and there is no DocumentNumberCheck.
					// The end of the Document Number is in the first part of the OptionalData parse field.
					// Move these characters over to the DocumentNumber parse field.
					int index = m_OptionalData.IndexOf(FillCharacter);
					if (index >= 2)
						m_OptionalData = m_OptionalData.Substring(index + 1);
				}
				if (m_Size == StandardSize.ID3 && m_DocClassCode.Length > 0)
				{
					if (m_DocClassCode[0] != VisaIndicator)
					{
						// Fourteen fills is the whole TD3 field, and it accepts '<' as well as
						// '0'.
						if (0 == m_OptionalData.CompareTo("<<<<<<<<<<<<<<"))
						{
							m_OptionalDataValid = m_OptionalDataCheckDigit[0] == '<' || m_OptionalDataCheckDigit[0] == '0';
						}
						else
						{
							m_OptionalDataValid = LookupDigitValue(m_OptionalDataCheckDigit[0]) == CheckDigit(m_OptionalData);
						}
					}
					else
					{
						m_OptionalDataValid = true;
					}
				}

			}

			m_OptionalData = m_OptionalData.Replace(FillCharacter, ' ');
		}


		/// <summary>
		/// Any character outside '&lt;', 0 to 9 and A to Z, including lowercase, counts as 0
		/// instead of throwing.
		/// </summary>
		private int LookupDigitValue(char c)
		{
			// <:0:0
			// 0:9:0:9
			// A:Z:10:35
			if (c == FillCharacter)
				return 0;
			else if (c >= '0' && c <= '9')
				return c - '0';
			else if (c >= 'A' && c <= 'Z')
				return c - 'A' + 10;
			else
				return 0;
		}

		/// <summary>
		/// Weights 7, 3, 1 repeat, and the sum is taken modulo 10. For example, "520727" gives
		/// 35+6+0+49+6+7 = 103, so the digit is 3. An empty string gives 0.
		/// </summary>
		private int CheckDigit(string str)
		{
			char objC;
			int objI, objJ;
			int objV = 0;
			int length = str.Length;
			int[] objWeights = new int[3];
			objWeights[0] = 7;
			objWeights[1] = 3;
			objWeights[2] = 1;

			for (int i = 0; i < length; i++)
			{
				objC = str[i];
				objI = LookupDigitValue(objC);
				objJ = objWeights[i % 3];
				objV = objV + (objI * objJ);
			}

			objV = objV % 10;
			return objV;
		}

		private string GetCheckString()
		{
			// Raw fields with fill kept, in row order, leaving out class, state, nationality and
			// sex. For example, TD2 covers 9+1+6+1+6+1+7 = 31 characters.
			string checkString = "";
			switch (m_Size)
			{
				case StandardSize.ID1:
					checkString += GetField("DocumentNumber");
					checkString += GetField("DocumentNumberCheck");
					checkString += GetField("OptionalData");
					checkString += GetField("BirthDate");
					checkString += GetField("BirthDateCheck");
					checkString += GetField("ExpirationDate");
					checkString += GetField("ExpirationDateCheck");
					checkString += GetField("OptionalData2");
					break;
				case StandardSize.ID2:
					checkString += GetField("DocumentNumber");
					checkString += GetField("DocumentNumberCheck");
					checkString += GetField("BirthDate");
					checkString += GetField("BirthDateCheck");
					checkString += GetField("ExpirationDate");
					checkString += GetField("ExpirationDateCheck");
					checkString += GetField("OptionalData");
					break;
				case StandardSize.ID3:
					checkString += GetField("DocumentNumber");
					checkString += GetField("DocumentNumberCheck");
					checkString += GetField("BirthDate");
					checkString += GetField("BirthDateCheck");
					checkString += GetField("ExpirationDate");
					checkString += GetField("ExpirationDateCheck");
					checkString += GetField("OptionalData");
					checkString += GetField("OptionalDataCheck");
					break;
				default:
					throw new Exception("Invalid MRZ type in MRZ Parser check");
			}
			return checkString;
		}

		private bool IsValidChars()
		{
			// All three rows are checked. An unused row is "" and passes.
			for (int i = 0; i <= RowThree; i++)
			{
				if (m_Rows[i].Any(c => char.IsControl(c)))
				{
					Log.Debug("MRZParser: non-printable characters found in MRZ line {0}", i);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Execute the MRZ Parser on a codeline.
		/// </summary>
		/// <returns>True if the codeline was a valid MRZ.</returns>
		public bool Parse()
		{
			// GetDocClass must run first, because GetOptionalData and the visa tests below read
			// m_DocClassCode. Each step reads the raw rows, so the space-substituted results never
			// feed later checks.
			GetDocClass();
			GetState();
			GetIdentifiers();
			GetDocNumber();
			GetNationality();
			GetDateOfBirth();
			GetSex();
			GetExpirationDate();
			GetOptionalData();
			m_IsValid = m_DocNumberValid && m_DateOfBirthValid && m_ExpirationDateValid && IsValidChars();
			// The optional data check digit counts only for ID3 non-visas.
			if (m_Size == StandardSize.ID3 && m_DocClassCode.Length > 0 && m_DocClassCode[0] != VisaIndicator)
			{
				// If a visa we don't know for sure
				m_IsValid &= m_OptionalDataValid;
			}
			m_CompositeCheckDigit = GetField("CompositeCheck");
			// Visas skip the composite check. A layout without CompositeCheck gives "" and also
			// skips it.
			if (m_CompositeCheckDigit.Length > 0 && (m_DocClassCode.Length == 0 || m_DocClassCode[0] != VisaIndicator))
			{
				string checkString = GetCheckString();
				int lookupCheckDigit = CheckDigit(checkString);
				m_CompositeDataValid = lookupCheckDigit == LookupDigitValue(m_CompositeCheckDigit[0]);
				m_IsValid &= m_CompositeDataValid;
			}
			return m_IsValid;
		}

		/// <summary>
		/// The document size as read from the MRZ.
		/// </summary>
		/// <remarks>
		/// Setting this value will make subsequent calls to properties get values
		/// as they would have if this value had been read from the MRZ.
		/// </remarks>
		public StandardSize DocumentSize
		{
			get { return m_Size; }
			// Results change only on the next Parse.
			set { m_Size = value; }
		}

		/// <summary>
		/// Set/get row 1 of the MRZ.
		/// </summary>
		public string Row1
		{
			get { return m_Rows[0]; }
			set { m_Rows[0] = value; }
		}

		/// <summary>
		/// Set/get row 2 of the MRZ.
		/// </summary>
		public string Row2
		{
			get { return m_Rows[1]; }
			set { m_Rows[1] = value; }
		}

		/// <summary>
		/// Set/get row 3 of the MRZ.
		/// </summary>
		public string Row3
		{
			get { return m_Rows[2]; }
			set { m_Rows[2] = value; }
		}

		/// <summary>
		/// True if the composite data checksum is valid.
		/// </summary>
		public bool CompositeRowValid
		{
			get { return m_CompositeDataValid; }
		}

		/// <summary>
		/// True if the document number checksum is valid.
		/// </summary>
		public bool DocumentNumberValid
		{
			get { return m_DocNumberValid; }
		}

		/// <summary>
		/// True if the date of birth checksum is valid.
		/// </summary>
		public bool BirthDateValid
		{
			get { return m_DateOfBirthValid; }
		}

		/// <summary>
		/// True if the expiration date checksum is valid.
		/// </summary>
		public bool ExpirationDateValid
		{
			get { return m_ExpirationDateValid; }
		}

		/// <summary>
		/// True if the personal data checksum is valid.
		/// </summary>
		public bool PersonalDataValid
		{
			get { return m_OptionalDataValid; }
		}

		/// <summary>
		/// The document class name and identifier characters.
		/// </summary>
		public string DocClassCode
		{
			get { return m_DocClassCode; }
		}

		/// <summary>
		/// The document class name.
		/// </summary>
		public string DocClassName
		{
			get { return m_DocClassName; }
		}

		/// <summary>
		/// The state code.
		/// </summary>
		public string StateCode
		{
			get { return m_StateCode; }
		}

		/// <summary>
		/// The primary identifier.
		/// </summary>
		public string PrimaryIdentifier
		{
			get { return m_PrimaryIdentifier; }
		}

		/// <summary>
		/// The secondary identifier.
		/// </summary>
		public string SecondaryIdentifier
		{
			get { return m_SecondaryIdentifier; }
		}

		/// <summary>
		/// The document number.
		/// </summary>
		public string DocNumber
		{
			get { return m_DocNumber; }
		}

		/// <summary>
		///  The document number check digit.
		/// </summary>
		public string DocNumberCheckDigit
		{
			get { return m_DocNumberCheckDigit; }
		}

		/// <summary>
		/// The nationality code.
		/// </summary>
		public string NationalityCode
		{
			get { return m_NationalityCode; }
		}

		/// <summary>
		/// The date of birth.
		/// </summary>
		public string DateOfBirth
		{
			get { return m_DateOfBirth; }
		}

		/// <summary>
		/// The date of birth check digit.
		/// </summary>
		public string DateOfBirthCheckDigit
		{
			get { return m_DateOfBirthCheckDigit; }
		}

		/// <summary>
		/// The sex.
		/// </summary>
		public string Sex
		{
			get { return m_Sex; }
		}

		/// <summary>
		/// The expiration date.
		/// </summary>
		public string ExpirationDate
		{
			get { return m_ExpirationDate; }
		}

		/// <summary>
		/// The expiration date check digit.
		/// </summary>
		public string ExpirationDateCheckDigit
		{
			get { return m_ExpirationDateCheckDigit; }
		}

		/// <summary>
		/// The optional data field.
		/// </summary>
		public string OptionalData
		{
			get { return m_OptionalData; }
		}

		/// <summary>
		/// True if the document class is valid.
		/// </summary>
		public bool DocClassValid
		{
			get { return m_DocClassValid; }
		}

		private static ListDictionary m_TD1Fields = new ListDictionary();
		private static ListDictionary m_TD2Fields = new ListDictionary();
		private static ListDictionary m_TD3Fields = new ListDictionary();

		private const int RowOne = 0;
		private const int RowTwo = 1;
		private const int RowThree = 2;
		private const string ValidDocClassLeaders = "ACIPTV";
		private const char PassportIndicator = 'P';
		private const string PassportString = "Passport";
		private const char VisaIndicator = 'V';
		private const string VisaString = "Visa";
		private const char IDIndicator = 'I';
		private const string IDString = "Identification Card";
		private const string UnknownString = "Unknown";

		private const char FillCharacter = '<';
		private const string IdentifierSeparator = "<<";

		/// <summary>
		/// ID3 is the default because the 88-character constructor branch does not set the size.
		/// </summary>
		private StandardSize m_Size = StandardSize.ID3;
		/// <summary>
		/// Rows start empty rather than null, so fields read from an unset row come back as "".
		/// </summary>
		private string[] m_Rows = { "", "", "" };
		private bool m_DocNumberValid;
		private bool m_DateOfBirthValid;
		private bool m_ExpirationDateValid;
		private bool m_OptionalDataValid;
		private bool m_CompositeDataValid;
		private bool m_DocClassValid;
		private bool m_IsValid;
		private string m_DocClassCode = "";
		private string m_DocClassName = "";
		private string m_StateCode = "";
		private string m_PrimaryIdentifier = "";
		private string m_SecondaryIdentifier = "";
		private string m_DocNumber = "";
		private string m_NationalityCode = "";
		private string m_DateOfBirth = "";
		private string m_Sex = "";
		private string m_ExpirationDate = "";
		private string m_OptionalData = "";
		private string m_DocNumberCheckDigit = "";
		private string m_DateOfBirthCheckDigit = "";
		private string m_ExpirationDateCheckDigit = "";
		private string m_OptionalDataCheckDigit = "";
		private string m_CompositeCheckDigit = "";
	}
}
