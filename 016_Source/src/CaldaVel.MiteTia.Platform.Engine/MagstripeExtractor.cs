/*
 * Copies raw electronic data stored on the document into a field. MagstripeDataExtractor takes the
 * 'MAGSTRIPE' entry, and only when the device reports a magstripe reader; MRZDataExtractor takes
 * the 'MRZ' entry. Each uses reliability 0.99 unless the 'reliability' setting overrides it, and
 * leaves the field unchanged when its entry is missing.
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
	sealed class MagstripeDataExtractor : IFieldExtractor
	{
		double m_Reliability = 0.99;

		public MagstripeDataExtractor(CaldaVel.Common.ISettingCollection settings)
		{
			if (settings != null)
			{
				m_Reliability = settings.Get<double>("reliability", m_Reliability);
			}
		}

		public void QueueCaptures(IDocument document, Field libraryField)
		{

		}

		public void ExtractField(IDocument document, DocumentField documentField, IAuditEntry audit)
		{
			// A device without a magstripe reader returns before the data is looked up.
			if (!document.DeviceInfo.HasMagstripeReader)
			{
				return;
			}

			var eData = document.GetEData("MAGSTRIPE");

			if (eData == null)
			{
				return;
			}

			documentField.Reliability = m_Reliability;
			documentField.DataSource = TransactionDocument.DocumentDataSource.Magstripe;
			documentField.Value = eData.Data;
		}
	}

	#region MRZ Extractor

	[Obfuscation(Exclude=true)]
	sealed class MRZDataExtractor : IFieldExtractor
	{
		double m_Reliability = 0.99;

		public MRZDataExtractor(CaldaVel.Common.ISettingCollection settings)
		{
			if (settings != null)
			{
				m_Reliability = settings.Get<double>("reliability", m_Reliability);
			}
		}

		public void QueueCaptures(IDocument document, Field libraryField)
		{

		}

		public void ExtractField(IDocument document, DocumentField documentField, IAuditEntry audit)
		{
			// No device check is made here; only the presence of the MRZ entry matters.
			var eData = document.GetEData("MRZ");

			if (eData == null)
			{
				return;
			}

			documentField.Reliability = m_Reliability;
			documentField.DataSource = TransactionDocument.DocumentDataSource.Mrz;
			documentField.Value = eData.Data;
		}
	}

	#endregion
}
