/*
 * Checks that a document number read from a machine-readable zone belongs to a configured series.
 * Validate puts the configured field's text into an MRZParser, as row 1 for ID1-size documents or
 * row 2 for ID3. It parses the text and passes the parsed document number, together with the
 * series string from DocumentSeriesValidatorInfo, to MatchSeries. ID2 and any other size fail at
 * once with a warning.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;


using CaldaVel.Common;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.DocumentAudit;

namespace CaldaVel.MiteTia.Platform.Engine
{
	[System.Reflection.Obfuscation(Exclude=true)]
	[SuppressMessageAttribute("Microsoft.Design", "CA1063:Implementing IDisposable correctly", Justification = "DocumentSeriesValidator does not support inheritence")]
	internal sealed class DocumentSeriesValidator : IValidator
	{
		/// <summary>
		/// Each line's extractor settings are built only when the matching "td1" or "td3" group
		/// exists in the settings; otherwise the field stays null.
		/// </summary>
		private MRZFieldExtractorInfo m_TD1Line1Info;
		private MRZFieldExtractorInfo m_TD3Line2Info; 

		public DocumentSeriesValidator(ISettingCollection settings)
		{
			if (settings != null)
			{
				ISettingCollection td1Info = settings.Get<ISettingCollection>("td1", null);
				if (td1Info != null)
				{
					m_TD1Line1Info = new MRZFieldExtractorInfo(td1Info.Get<ISettingCollection>("line1", null));
				}
				ISettingCollection td3Info = settings.Get<ISettingCollection>("td3", null);
				if (td3Info != null)
				{
					m_TD3Line2Info = new MRZFieldExtractorInfo(td3Info.Get<ISettingCollection>("line2", null));
				}
			}
		}

		public bool Validate(Validation libraryValidation, IDocument document, Document libraryDocument, IAuditEntry audit)
		{
			bool result = false;
			DocumentField field = null;
			

			MRZParser parser = new MRZParser(); 

			DocumentSeriesValidatorInfo info = new DocumentSeriesValidatorInfo(libraryValidation.Processor.Settings);
			field = document.GetField(info.Field);
			// The library document's size decides which MRZ row receives the field text. If the
			// field or its text is missing, the parser still runs with that row unset.
			switch (libraryDocument.Size)
			{
				case StandardSize.ID1:
					if (field != null && field.Text != null && field.Text.Text != null)
					{
						parser.Row1 = field.Text.Text;
					}
					break;
				case StandardSize.ID2:
					Log.Warning("Document series Validator: ID2 not supported.");
					return false;
				case StandardSize.ID3:
					if (field != null && field.Text != null && field.Text.Text != null)
					{
						parser.Row2 = field.Text.Text;
					}
					break;
				default:
					Log.Warning("Document series Validator: Non-standard size specified.");
					return false; // Unsupported type
			}

			parser.Parse();
			
			if (MatchSeries(info.DocumentSeries,parser.DocNumber))
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Compares at most the first two characters of the parsed document number with the series
		/// string.
		/// </summary>
		private bool MatchSeries(string matchSeries, string documentSeries)
		{
			bool result = false;
			// A one-character series is matched on the first character alone; for example "A"
			// matches "AB123" and also a one-character number "A".
			if (matchSeries.Length == 1)
			{
				if (documentSeries.Length >= 1)
				{
					result = documentSeries[0] == matchSeries[0];
				}
			}
			else
			{
				// Trailing '<' filler is trimmed first. "P<" therefore compares only 'P', while
				// "PA" needs both the 'P' and the 'A' to match.
				matchSeries = matchSeries.TrimEnd(new char[] { '<' });
				if (documentSeries.Length >= 2)
				{
					// The document number must have at least two characters here, even when the
					// trimmed series has only one.
					result = documentSeries[0] == matchSeries[0] && (matchSeries.Length < 2 || documentSeries[1] == matchSeries[1]);
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Reads the field to check and the expected series string. The series stays empty when
	/// settings are null.
	/// </summary>
	internal sealed class DocumentSeriesValidatorInfo
	{
		private Field m_Field;
		private string m_DocumentSeries = string.Empty;

		public DocumentSeriesValidatorInfo(ISettingCollection settings)
		{
			if (settings != null)
			{
				m_Field = settings.Get<Field>("fieldID");
				m_DocumentSeries = settings.Get<string>("documentSeries", m_DocumentSeries); 
			}
		}

		public string DocumentSeries
		{
			get
			{
				return m_DocumentSeries; 
			}
		}

		public Field Field
		{
			get
			{
				return m_Field; 
			}
		}
	}
}
