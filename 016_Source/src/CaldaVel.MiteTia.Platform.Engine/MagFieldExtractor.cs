/*
 * Fills a document field with one value parsed from the current side's magstripe data, selected by
 * a field mnemonic taken from the processor settings. MagstripeInfo supplies the parser and the
 * magstripe source field. The extractor sets a configurable reliability and the Magstripe data
 * source, adds the source field as a reference, and logs the extraction. MagFieldExtractorInfo
 * holds the per-field settings.
 */
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK;
using CaldaVel.Common;
using System.Reflection;
using TransactionDocument = CaldaVel.MiteTia.SDK.TransactionDocument;

namespace CaldaVel.MiteTia.Platform.Engine
{
	[Obfuscation(Exclude=true)]
	sealed class MagFieldExtractor : IFieldExtractor
	{
		/// <summary>
		/// Starts at 0.95 and is replaced by the 'reliability' setting, also defaulting to 0.95,
		/// when settings are given.
		/// </summary>
		double m_Reliability = 0.95;

		public MagFieldExtractor(CaldaVel.Common.ISettingCollection settings)
		{
			if (settings != null)
			{
				m_Reliability = settings.Get<double>("reliability", 0.95);
			}
		}

		public void ExtractField(IDocument document, DocumentField documentField, IAuditEntry audit)
		{
			var extractor_info = new MagFieldExtractorInfo(documentField.LibraryField.Processor.Settings);
			var libraryDocument = document.GetLibraryDocument(document.CurrentSide);
			var magstripeInfo = MagstripeInfo.GetMagstripeInfo(document, libraryDocument);

			// If there is no info, no parser, or no successful parse, the field is left unchanged.
			if (magstripeInfo == null || magstripeInfo.Parser == null || !magstripeInfo.MagstripeParsed)
			{
				Log.Debug("MagFieldExtractor: Magstripe source field missing or cannot be parsed");
				return;
			}

			var parser = magstripeInfo.Parser;

			documentField.Reliability = m_Reliability;
			documentField.DataSource = TransactionDocument.DocumentDataSource.Magstripe;
			// The parser returns the value for the configured mnemonic; with no settings, the
			// mnemonic defaults to Magstripe.
			documentField.Value = parser.GetField(extractor_info.FieldMnemonic);

			if (magstripeInfo.MagstripeField != null)
			{
				documentField.References.Add(magstripeInfo.MagstripeField);
			}

			// The extracted value is written to the log only at Internal level; otherwise a debug
			// line names the fields and the mnemonic without the value.
			if (!Log.IsInternalEnabled)
			{
				Log.Debug("MagFieldExtractor:  Extracted field {0} from field name {1} (mnemonic={2})",
					documentField.LibraryField.Name, (magstripeInfo.MagstripeField != null ? magstripeInfo.MagstripeField.LibraryField.Name : null), extractor_info.FieldMnemonic);
			}
			else
			{
				Log.Internal("MagFieldExtractor:  Extracted field {0} from field name {1} (mnemonic={2}) - value=[{3}]",
					documentField.LibraryField.Name, (magstripeInfo.MagstripeField != null ? magstripeInfo.MagstripeField.LibraryField.Name : null), extractor_info.FieldMnemonic, documentField.Value);
			}
		}

		public void QueueCaptures(IDocument document, Field libraryField)
		{

		}
	}

	internal sealed class MagFieldExtractorInfo
	{
		#region Settings

		private Field m_MagstripeField;
		/// <summary>
		/// Keeps the Magstripe default only when settings are null. With settings, both values are
		/// read from the collection.
		/// </summary>
		private IntelliCheckParser.FieldMnemonic m_FieldMnemonic = IntelliCheckParser.FieldMnemonic.Magstripe;

		public Field MagstripeField
		{
			get
			{
				return m_MagstripeField;
			}
		}

		public IntelliCheckParser.FieldMnemonic FieldMnemonic
		{
			get
			{
				return m_FieldMnemonic;
			}
		}

		#endregion

		public MagFieldExtractorInfo(CaldaVel.Common.ISettingCollection settings)
		{
			if (settings != null)
			{
				m_MagstripeField = settings.Get<Field>("magstripeFieldID");
				m_FieldMnemonic = settings.Get<IntelliCheckParser.FieldMnemonic>("fieldMnemonic");
			}
		}
	}
}
