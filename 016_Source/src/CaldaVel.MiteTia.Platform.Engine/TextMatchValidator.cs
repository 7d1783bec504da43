/*
 * Compares a document field's text with a configured match value using TextMatcher. The check
 * passes when the score, taken as a percentage, reaches the configured threshold. If the library
 * uses this validation as an anchor, the text comes from the anchor's stored results, which Anchor
 * fills with the field value, rather than from the field. A '*' in the match value limits the
 * comparison to the characters before it.
 */
using System;
using System.Linq;

using CaldaVel.Common;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.DocumentAudit;

namespace CaldaVel.MiteTia.Platform.Engine
{
	[System.Reflection.Obfuscation(Exclude=true)]
	internal sealed class TextMatchValidator : IValidator,IAnchorable
	{
		public TextMatchValidator(ISettingCollection settings)
		{
		}

		public bool Validate(Validation libraryValidation, IDocument document, Document libraryDocument, IAuditEntry audit)
		{
			bool result = false;
			double percent = 0;
			string fieldValue = "";
		
			Log.Debug("TextMatchValidator called");
			TextMatchValidatorInfo info = new TextMatchValidatorInfo(libraryValidation.Processor.Settings);
			{
				// An anchor whose Object equals this validation means the text was captured during
				// anchoring and is read from the anchor's results.
				Anchor anchor = libraryDocument.Anchors.FirstOrDefault(it => it.Object.Equals(libraryValidation));
				if (anchor == null)
				{
					DocumentField field = document.GetField(info.Field);
					if (field != null && field.Value != null)
					{
						fieldValue = field.Value.ToString();
					}
				}
				else
				{
					DocumentAnchor docAnchor = document.GetAnchor(anchor);
					// Only a string result is used; any other value leaves fieldValue empty.
					if (docAnchor != null && docAnchor.Results is string)
					{
						fieldValue = ((string)docAnchor.Results);
					}
				}
			}
			string matchText = "";
            if (info.MatchValue != null)
			{
				matchText = info.MatchValue.ToString();
				// With the match value "AB*" and the field "ABXYZ", both sides are cut to 2
				// characters, so "AB" is compared with "AB". No cut is made when '*' is the first
				// character or the field is not longer than the star's position. In that case the
				// full match value, star included, is compared.
				int matchIndex = matchText.IndexOf('*');
				if (matchIndex > 0 && matchIndex < fieldValue.Length)
				{
					matchText = matchText.Substring(0, matchIndex);
					fieldValue = fieldValue.Substring(0, matchIndex);
				}

				TextMatchResult tmResult = new TextMatcher().MatchText(fieldValue, matchText);
				audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.Score, tmResult.Score);
				// The score is taken as a fraction: 0.85 becomes 85 and passes the default
				// threshold of 50.
				percent = tmResult.Score * 100;
				Log.Debug("Compared field on document and /{0}/ result={1}%", matchText, percent);
				Log.Internal("Compared /{0}/ and /{1}/ result={2}%", fieldValue, matchText, percent);

				if (percent >= info.MatchThresholdPercent)
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else
			{
				Log.Warning("Text match Validator: No match value specified.");
			}

			return result;
		}

		public DocumentAnchor Anchor(IDocument document, Anchor libraryAnchor)
		{
			Validation val = libraryAnchor.Object as Validation;
			if (val == null)
			{
				Log.Error("TextMatchValidator: Invalid anchor object");
				return null;
			}
			TextMatchValidatorInfo info = new TextMatchValidatorInfo(val.Processor.Settings);
			DocumentField docField = document.GetField(info.Field);
			if (docField == null)
			{
				Log.Warning("TextMatchValidator: Field not present on document");
				return null;
			}
			DocumentAnchor docAnchor = new DocumentAnchor(libraryAnchor);
			// The position is the origin of the field's region of interest. The second argument is
			// the constant 250, where PatternMatchValidator passes the bitmap's horizontal
			// resolution.
			docAnchor.SetPosition(docField.RegionOfInterest.Location, 250);

			// Validate uses this value only if it is a string; any other type leads to an empty
			// comparison text.
			docAnchor.Results = docField.Value;
			return docAnchor;
		}
	}

	/// <summary>
	/// Holds the text-match settings: the field, the threshold percent (default 50) and the match
	/// value (default empty). The defaults remain when settings are null.
	/// </summary>
	internal sealed class TextMatchValidatorInfo
	{
		private Field m_Field;
		private int m_ThresholdPercent = 50;
		private string m_MatchValue = string.Empty;

		public TextMatchValidatorInfo(ISettingCollection settings)
		{
			if (settings != null)
			{
				m_Field = settings.Get<Field>("fieldID");
				m_ThresholdPercent = settings.Get<int>("matchThreshold", m_ThresholdPercent);
				m_MatchValue = settings.Get<string>("matchValue", m_MatchValue);
			}
		}

		public Field Field
		{
			get
			{
				return m_Field;
			}
		}

		public int MatchThresholdPercent
		{
			get
			{
				return m_ThresholdPercent;
			}
		}

		public string MatchValue
		{
			get
			{
				return m_MatchValue;
			}
		}
	}
}
