/*
 * Fills one document field either by copying the best matching source field found on the document,
 * or by splitting a full name or full address field with the NetGender or NetAddress parser.
 * ExtractField first collects the usable fields from every document side. It then picks a source
 * by PrefixComparer order and reliability. If no source is found, or a report-sourced Given Name
 * or Surname is requested on a US or Canadian document, it falls back to PopulateParsedNameField
 * or PopulateParsedAddressField; these call parseName or parseAddress and copy one piece into the
 * field. The two parser objects are instance fields, created on first use and reused by later
 * calls, so each use starts with Clear. FieldExtractorInfo supplies the source field name from the
 * processor settings.
 */
using System;
using System.Linq;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK;
using TransactionDocument = CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;
using System.Text.RegularExpressions;
using System.Text;
using System.Collections.Generic;
using System.Reflection;

namespace CaldaVel.MiteTia.Platform.Engine
{
	[Obfuscation(Exclude=true)]
	sealed class FieldExtractor : IFieldExtractor
	{
		/// <summary>
		/// Created by parseName on first use and then kept; its outputs reflect only the most
		/// recent Parse call on this instance.
		/// </summary>
		NetGender.NetGender netGender;
		/// <summary>
		/// Created by parseAddress on first use and then kept; its outputs reflect only the most
		/// recent Parse call on this instance.
		/// </summary>
		NetAddress.NetAddress netAddress;
		/// <summary>
		/// Key name and key are assigned to the NetAddress parser once, when parseAddress creates
		/// it.
		/// </summary>
		static readonly string NetAddress_StaticKeyName = "YOUR_NETADDRESS_KEY_NAME";
		static readonly string NetAddress_StaticKey = "YOUR_NETADDRESS_KEY";
		/// <summary>
		/// Key name and key are assigned to the NetGender parser once, when parseName creates it.
		/// </summary>
		static readonly string NetGender_StaticKeyName = "YOUR_NETGENDER_KEY_NAME";
		static readonly string NetGender_StaticKey = "YOUR_NETGENDER_KEY";
		
		/// <summary>
		/// Target field names that the parsed-name fallback in ExtractField can fill; any other
		/// field name is never routed to name parsing.
		/// </summary>
		internal static readonly string[] nameParts = new string[]{"First Name", "Middle Name", "Surname", "Given Name", "Name Suffix"};
		/// <summary>
		/// Target field names that the parsed-address fallback in ExtractField can fill; any other
		/// field name is never routed to address parsing.
		/// </summary>
		internal static readonly string[] addressParts = new string[]{"Address Line 1", "Address Line 2", "Address City", "Address State", "Address Postal Code"};

		/// <summary>
		/// Result of parseAddress. Every string stays null unless the parser returned an empty
		/// Return_Code, and fieldSources then holds exactly the one address field the pieces came
		/// from.
		/// </summary>
		private struct AddressPieces
		{
			public string leadingData;
			public string addressLine1;
			public string addressLine2;
			public string city;
			public string state;
			public string postalCode;
			public List<DocumentField> fieldSources;
			public TransactionDocument.DocumentDataSource fieldSource;
		}

		/// <summary>
		/// Result of parseName. The strings stay null when the document is not US or Canadian, no
		/// full name field has a value, or the parser reports a return code.
		/// </summary>
		private struct NamePieces
		{
			public string firstName;
			public string middleName;
			public string givenName;
			public string surname;
			public string nameSuffix;
			public List<DocumentField> fieldSources;
			public TransactionDocument.DocumentDataSource fieldSource;
		}

		/// <summary>
		/// The settings are not read here; each ExtractField call reads its own settings through
		/// FieldExtractorInfo.
		/// </summary>
		public FieldExtractor(CaldaVel.Common.ISettingCollection settings)
		{

		}

		/// <summary>
		/// True when either side qualifies. A side qualifies if it is a consular ID (checked only
		/// when includeConsularIds is set), or if its issuer is a state or province or has code USA
		/// or CAN. Example: a front whose issuer is a province and a back with no issuer gives
		/// true.
		/// </summary>
		bool usOrCanada(IDocument document, bool includeConsularIds)
		{
			var leftDocument = document.GetLibraryDocument(CaldaVel.MiteTia.Common.DocumentSide.Front);
			var rightDocument = document.GetLibraryDocument(CaldaVel.MiteTia.Common.DocumentSide.Back);

			if (includeConsularIds)
			{
				if (leftDocument.Class == DocumentClass.ConsularID
					|| rightDocument.Class == DocumentClass.ConsularID)
				{
					return true;
				}
			}

			// A null document or issuer makes that side count as false.
			var leftIssuer = leftDocument == null ? null : leftDocument.Issuer;
			var rightIssuer = rightDocument == null ? null : rightDocument.Issuer;

			var left = leftIssuer != null && (leftIssuer.IssuerType == IssuerType.State
					|| leftIssuer.IssuerType == IssuerType.Province
					|| leftIssuer.Code == "USA" || leftIssuer.Code == "CAN");
			var right = rightIssuer != null && (rightIssuer.IssuerType == IssuerType.State
					 || rightIssuer.IssuerType == IssuerType.Province
					 || rightIssuer.Code == "USA" || rightIssuer.Code == "CAN");

			return left || right;
		}

		/// <summary>
		/// Parses the highest-ranked '&lt;prefix&gt; Address' field that has a value into street
		/// lines, city, state, postal code and leading data. It only runs for US or Canadian
		/// documents, with consular IDs counted; otherwise it returns an empty result.
		/// </summary>
		AddressPieces parseAddress(IEnumerable<Field> fields, IDocument document)
		{
			var result = new AddressPieces();
			result.fieldSources = new List<DocumentField>();

            if (usOrCanada(document, true))
			{
				// One candidate source name per prefix, each formed as '<prefix> Address'.
				var addressSources = PrefixComparer.Prefixes.Select(prefix => string.Format("{0} {1}", prefix, "Address")).ToList();
				// Only recognized fields with a non-null value are kept, and the first one in
				// PrefixComparer order of library field name wins.
				var addressField = fields
					.Where(f => addressSources.Contains(f.Name))
					.Select(f => document.GetField(f))
					.Where(f => f.Value != null) // Why even check if the field is null?  It means it wasn't recognized.
					.OrderBy(f => f.LibraryField.Name, new PrefixComparer())
					.FirstOrDefault();

				if (addressField != null)
				{
					if (netAddress == null)
					{
						netAddress = new NetAddress.NetAddress();
						netAddress.Static_Key_Name = NetAddress_StaticKeyName;
						netAddress.Static_Key = NetAddress_StaticKey;
					}

					// Clear runs before setting input because the same parser instance serves
					// every call.
					netAddress.Clear();

					// Line separator characters (U+2028) are turned into newlines, so both kinds
					// of break split the value.
					var addressLines = addressField.Value.ToString().Replace("\u2028", "\n").Split('\n');

					// One line goes entirely to the street input. Two lines are split as street,
					// then city-state-zip.
					if (addressLines.Count() == 1)
					{
						netAddress.Address_In = addressLines[0];
					}
					else if (addressLines.Count() == 2)
					{
						netAddress.Address_In = addressLines[0];
						netAddress.CSZ_In = addressLines[1];
					}
					else if (addressLines.Count() == 3)
					{
						// We can't immediately parse the file, we must determine if there are 3 lines where casecade applies :( 
						if (Regex.IsMatch(addressLines[2], "^[0-9\\-\\s]+$"))
						{
							// With three lines, a third line made only of digits, hyphens and
							// whitespace is read as a postal code that belongs with line two. For
							// example, 'Anytown ST' and '12345-6789' both go to CSZ_In. Otherwise
							// lines one and two are street lines and line three is city-state-zip.
							netAddress.Address_In = addressLines[0];
							netAddress.CSZ_In = addressLines[1] + "\n" + addressLines[2];
						}
						else
						{
							netAddress.Address_In = addressLines[0] + "\n" + addressLines[1];
							netAddress.CSZ_In = addressLines[2];
						}
					}
					else
					{
                        // For four or more lines, the first two are street lines and the rest are
                        // joined as city-state-zip; five lines give a CSZ built from lines three
                        // to five.
                        netAddress.Address_In = addressLines[0] + "\n" + addressLines[1];
						var cszLine = addressLines[2];

						for (int i = 3; i < addressLines.Count(); i++)
						{
							cszLine = cszLine + "\n" + addressLines[i];
						}

						netAddress.CSZ_In = cszLine;
					}
						
					// Capitalization is set to 'None' here and again on the retry below.
					netAddress.Capitalization = "None";
					netAddress.Parse();

					// If the first parse succeeded but left trailing data after the street, that
					// trailing text is placed before the original city-state-zip text. The address
					// is then parsed again, using the first parse's street output as the new
					// street input.
					if (string.IsNullOrEmpty(netAddress.Return_Code) && !string.IsNullOrEmpty(netAddress.Address_Trailing_Data))
					{
						var addressLine1 = netAddress.Address_Out;
						var addressLine2 = netAddress.Address_Trailing_Data + "\n" + netAddress.CSZ_In;

						netAddress.Clear();
						netAddress.Address_In = addressLine1;
						netAddress.CSZ_In = addressLine2;
						netAddress.Capitalization = "None";
						netAddress.Parse();
					}

					// An empty Return_Code counts as success; any code leaves every piece of the
					// result null.
					if (string.IsNullOrEmpty(netAddress.Return_Code))
					{
						var addressLines2 = netAddress.Address_Out.Trim().Split('\n');
						if(addressLines2.Count() > 0)
							result.addressLine1 = addressLines2.ElementAt(0);

						if (addressLines2.Count() > 1)
							result.addressLine2 = addressLines2.ElementAt(1);

						result.city = netAddress.City.Trim();
						result.state = netAddress.State.Trim();
                        // Zip4 is appended with a hyphen when present, so Zip '12345' and Zip4
                        // '6789' give '12345-6789'; otherwise Zip is used alone.
                        result.postalCode = (string.IsNullOrEmpty(netAddress.Zip4) ? netAddress.Zip : netAddress.Zip + "-" + netAddress.Zip4).Trim();
						result.leadingData = netAddress.Address_Leading_Data.Trim();
						// The address field is recorded so the populate methods can add it to
						// References and copy its data source.
						result.fieldSources.Add(addressField);
						result.fieldSource = addressField.DataSource;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Parses the highest-ranked '&lt;prefix&gt; Full Name' field with a value into first,
		/// middle, surname, suffix and given name. It runs for US or Canadian documents, with
		/// consular IDs not counted. A first-middle-last style is tried first; if that gives no
		/// name output, a variable style is tried.
		/// </summary>
		NamePieces parseName(IEnumerable<Field> fields, IDocument document)
		{
			var result = new NamePieces();
			result.fieldSources = new List<DocumentField>();

			if (!usOrCanada(document, false))
			{
				return result;
			}

			var fullNameSources = PrefixComparer.Prefixes.Select(prefix => string.Format("{0} {1}", prefix, "Full Name")).ToList();
			var fullNameField = fields
				.Where(f => fullNameSources.Contains(f.Name))
				.Select(f => document.GetField(f))
				.Where(f => f.Value != null) // Why even check if the field is null?  It means it wasn't recognized.
				.OrderBy(f => f.LibraryField.Name, new PrefixComparer())
				.FirstOrDefault();

			if (fullNameField != null)
			{
				if (netGender == null)
				{
					netGender = new NetGender.NetGender();
					netGender.Static_Key_Name = NetGender_StaticKeyName;
					netGender.Static_Key = NetGender_StaticKey;
				}

				netGender.Clear();
				// Line separator characters become newlines before the name is parsed.
				netGender.Name_In = fullNameField.Value.ToString().Replace("\u2028", "\n");
				netGender.Name_Style = "FML"; // Verify no comma
				netGender.Capitalization = "None";
				netGender.Company_Check = false;
				netGender.Name_Variant_Check = false;
				netGender.Parse();

				// An empty Name_Out after the FML attempt triggers exactly one retry in Variable
				// style on the same input.
				if (string.IsNullOrEmpty(netGender.Name_Out))
				{
					netGender.Name_Style = "Variable"; // could have a comma
					netGender.Parse();
				}

				if (string.IsNullOrEmpty(netGender.Return_Code))
				{
                    if (usOrCanada(document, false))
                    {
                        result.firstName = netGender.First.Trim();

                        // If a '<prefix> Given Name' field exists, each whitespace-separated word
                        // of the parsed middle name is kept only if it occurs as a case-sensitive
                        // substring of that field's text. Example: parsed middle 'ANN MARIE' with
                        // given name 'MARY ANN' keeps only 'ANN'.
                        var givenNameSources = PrefixComparer.Prefixes.Select(prefix => string.Format("{0} {1}", prefix, "Given Name")).ToList();
                        var givenNameField = fields
                            .Where(f => givenNameSources.Contains(f.Name))
                            .Select(f => document.GetField(f))
                            .Where(f => f.Value != null) // Why even check if the field is null?  It means it wasn't recognized.
                            .OrderBy(f => f.LibraryField.Name, new PrefixComparer())
                            .FirstOrDefault();

                        if (givenNameField != null)
                        {
                            var middleName = new StringBuilder();
                            var middleNames = netGender.Middle.Split();

                            foreach (var name in middleNames)
                            {
                                if (givenNameField.Value.ToString().Contains(name))
                                {
                                    middleName.AppendFormat(" {0}", name);
                                }
                            }

                            // If no middle word matched, middleName stays null rather than being
                            // set to an empty string.
                            if (!string.IsNullOrWhiteSpace(middleName.ToString()))
                            {
                                result.middleName = middleName.ToString().Trim();
                            }
                        }
                        else
                        {
                            // Without a given name field, the whole parsed middle name is used.
                            result.middleName = netGender.Middle.Trim();
                        }
                    }

					result.surname = netGender.Last.Trim();
					result.nameSuffix = netGender.Suffix.Trim();
					// givenName joins the parser's first and middle names without filtering, so it
					// keeps every middle word. In the example above it is 'MARY ANN MARIE' while
					// middleName is only 'ANN'.
					result.givenName = string.Format("{0} {1}", netGender.First, netGender.Middle).Trim();
					result.fieldSources.Add(fullNameField);
					result.fieldSource = fullNameField.DataSource;

					// When the parser gives a suffix but no surname, the suffix becomes the
					// surname and the suffix is cleared; surname '' with suffix 'X' becomes
					// surname 'X' with suffix ''.
					if (!string.IsNullOrEmpty(result.nameSuffix) && string.IsNullOrEmpty(result.surname))
					{
						result.surname = result.nameSuffix;
						result.nameSuffix = "";
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Copies the matching piece from a new parseName call into documentField, only when that
		/// piece is non-empty; otherwise the field is left as it was. Each call parses again, so
		/// filling all five name parts parses the full name five times.
		/// </summary>
		void PopulateParsedNameField(IDocument document, IEnumerable<Field> fields, DocumentField documentField)
		{
			if (!nameParts.Contains(documentField.LibraryField.Name))
			{
				return;
			}

			var nameFields = parseName(fields, document);

			if (documentField.LibraryField.Name == "First Name")
			{
				if (!string.IsNullOrEmpty(nameFields.firstName))
				{
					// A parsed piece always gets reliability 0.0, whatever the reliability of the
					// full-name source, and it takes that source's data source.
					documentField.Reliability = 0.0;
					documentField.DataSource = nameFields.fieldSource;
					documentField.References.AddRange(nameFields.fieldSources);
					documentField.Value = nameFields.firstName;
					return;
				}
			}
			else if (documentField.LibraryField.Name == "Middle Name")
			{
				if (!string.IsNullOrEmpty(nameFields.middleName))
				{
					documentField.Reliability = 0.0;
					documentField.DataSource = nameFields.fieldSource;
					documentField.References.AddRange(nameFields.fieldSources);
					documentField.Value = nameFields.middleName;
					return;
				}
			}
			else if (documentField.LibraryField.Name == "Given Name")
			{
				if (!string.IsNullOrEmpty(nameFields.givenName))
				{
					documentField.Reliability = 0.0;
					documentField.DataSource = nameFields.fieldSource;
					documentField.References.AddRange(nameFields.fieldSources);
					documentField.Value = nameFields.givenName;
					return;
				}
			}
			else if (documentField.LibraryField.Name == "Name Suffix")
			{
				if (!string.IsNullOrEmpty(nameFields.nameSuffix))
				{
					documentField.Reliability = 0.0;
					documentField.DataSource = nameFields.fieldSource;
					documentField.References.AddRange(nameFields.fieldSources);
					documentField.Value = nameFields.nameSuffix;
					return;
				}
			}
			else if (documentField.LibraryField.Name == "Surname")
			{
				if (!string.IsNullOrEmpty(nameFields.surname))
				{
					documentField.Reliability = 0.0;
					documentField.DataSource = nameFields.fieldSource;
					documentField.References.AddRange(nameFields.fieldSources);
					documentField.Value = nameFields.surname;
					return;
				}
			}
		}

		/// <summary>
		/// Works like PopulateParsedNameField for the five address parts: it calls parseAddress
		/// anew and copies one non-empty piece with reliability 0.0.
		/// </summary>
		void PopulateParsedAddressField(IDocument document, IEnumerable<Field> fields, DocumentField documentField)
		{
			if (!addressParts.Contains(documentField.LibraryField.Name))
			{
				return;
			}

			var addressFields = parseAddress(fields, document);

			if (documentField.LibraryField.Name == "Address Line 1")
			{
				if (!string.IsNullOrEmpty(addressFields.addressLine1))
				{
					documentField.Reliability = 0.0;
					documentField.DataSource = addressFields.fieldSource;
					documentField.References.AddRange(addressFields.fieldSources);
					documentField.Value = addressFields.addressLine1;
					return;
				}
			}
			else if (documentField.LibraryField.Name == "Address Line 2")
			{
				if (!string.IsNullOrEmpty(addressFields.addressLine2))
				{
					documentField.Reliability = 0.0;
					documentField.DataSource = addressFields.fieldSource;
					documentField.References.AddRange(addressFields.fieldSources);
					documentField.Value = addressFields.addressLine2;
					return;
				}
			}
			else if (documentField.LibraryField.Name == "Address City")
			{
				if (!string.IsNullOrEmpty(addressFields.city))
				{
					documentField.Reliability = 0.0;
					documentField.DataSource = addressFields.fieldSource;
					documentField.References.AddRange(addressFields.fieldSources);
					documentField.Value = addressFields.city;
					return;
				}
			}
			else if (documentField.LibraryField.Name == "Address State")
			{
				if (!string.IsNullOrEmpty(addressFields.state))
				{
					documentField.Reliability = 0.0;
					documentField.DataSource = addressFields.fieldSource;
					documentField.References.AddRange(addressFields.fieldSources);
					documentField.Value = addressFields.state;
					return;
				}
			}
			else if (documentField.LibraryField.Name == "Address Postal Code")
			{
				if (!string.IsNullOrEmpty(addressFields.postalCode))
				{
					documentField.Reliability = 0.0;
					documentField.DataSource = addressFields.fieldSource;
					documentField.References.AddRange(addressFields.fieldSources);
					documentField.Value = addressFields.postalCode;
					return;
				}
			}
		}

		/// <summary>
		/// Builds the candidate names '&lt;prefix&gt; &lt;field setting&gt;', then picks the first
		/// recognized candidate with a value in PrefixComparer order. If a source is used, its
		/// value, reliability and data source are copied; otherwise the parsing fallback runs for
		/// name and address parts.
		/// </summary>
		public void ExtractField(IDocument document, DocumentField documentField, IAuditEntry audit)
		{
			var extractor_info = new FieldExtractorInfo(documentField.LibraryField.Processor.Settings);
			var sources = PrefixComparer.Prefixes.Select(prefix => string.Format("{0} {1}", prefix, extractor_info.Field)).ToList();
			var allFields = new List<Field>();

			// Every DocumentSide value is visited. Active, enabled fields that are not inhibited
			// and have no override compete as sources from each side, and the same list feeds the
			// parsers.
			foreach (CaldaVel.MiteTia.Common.DocumentSide side in Enum.GetValues(typeof(CaldaVel.MiteTia.Common.DocumentSide)))
			{
				var doc = document.GetLibraryDocument(side);
				allFields.AddRange(doc.Fields.Where(f => f.Active && f.Enabled && !doc.GetIsInhibited(f) && doc.GetFieldOverride(f) == null));
			}
			
			// Among fields whose names rank equally, a DateTime value gets 1.0 added to its
			// reliability. A date at 0.4 therefore scores 1.4 and beats a non-date at 0.9.
			var sourceField = allFields
				.Where(f => sources.Contains(f.Name))
				.Select(f => document.GetField(f))
				.Where(f => f.Value != null) // Why even check if the field is null?  It means it wasn't recognized.
				.OrderBy(f => f.LibraryField.Name, new PrefixComparer())
				.ThenByDescending(f => f.Value.GetType() == typeof(DateTime) ? 1.0 + f.Reliability : f.Reliability)
				.FirstOrDefault();

			// On US or Canadian documents (consular IDs not counted), a Given Name or Surname
			// whose source has the Report data source is rebuilt from the parsed full name instead
			// of being copied.
			var extractOverride = sourceField != null && usOrCanada(document, false)
										&& sourceField.DataSource == TransactionDocument.DocumentDataSource.Report
										&& (documentField.LibraryField.Name == "Given Name" || documentField.LibraryField.Name == "Surname");

			if (sourceField != null && !extractOverride)
			{
				// The audit records which library field supplied the copied value.
				audit.SetPropertyValue(Audit.Field, sourceField.LibraryField.Name);
				documentField.Reliability = sourceField.Reliability;
				documentField.DataSource = sourceField.DataSource;
				documentField.Value = sourceField.Value;
			}
			else
			{
				// The fallback only acts on listed name or address parts; any other field without
				// a source keeps its value.
				if (nameParts.Contains(documentField.LibraryField.Name))
				{
					PopulateParsedNameField(document, allFields, documentField);
				}

				if (addressParts.Contains(documentField.LibraryField.Name))
				{
					PopulateParsedAddressField(document, allFields, documentField);
				}
			}
			
			// This runs on every path, so References always gets every recognized, non-null
			// candidate source field. On the parsed paths, the full-name or address field has
			// already been added.
			documentField.References.AddRange(allFields
				.Where(f => sources.Contains(f.Name) /* This line seems redundant, but it ends up filtering on the fields that were actually used */)
				.Select(f => document.GetField(f))
				.Where(f => f.Value != null) // Why even check if the field is null?  It means it wasn't recognized.
				.ToList());
		}

		/// <summary>
		/// No captures are queued; values come only from fields already on the document.
		/// </summary>
		public void QueueCaptures(IDocument document, Field libraryField)
		{

		}
	}

	/// <summary>
	/// Reads the 'field' setting, which defaults to an empty string. ExtractField joins it to each
	/// prefix to name the candidate source fields.
	/// </summary>
	internal sealed class FieldExtractorInfo
	{
		#region Settings

		public string Field
		{
			get;
			private set;
		}

		#endregion

		public FieldExtractorInfo(CaldaVel.Common.ISettingCollection settings)
		{
			Field = settings.Get<string>("field", string.Empty);
		}
	}
}
