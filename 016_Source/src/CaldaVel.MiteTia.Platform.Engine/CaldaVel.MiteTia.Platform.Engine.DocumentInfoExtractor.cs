using System;
using CaldaVel.Common;
using System.Reflection;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.DocumentAudit;

namespace CaldaVel.MiteTia.Platform.Engine
{
	/// <summary>
	/// The DocumentInfo extractor provides the information about the recognized 
	/// document as document field values
	/// </summary>
	[System.Reflection.ObfuscationAttribute(Exclude = true)]
	internal sealed class DocumentInfoExtractor : IFieldExtractor
	{
		#region Construction

		/// <summary>
		/// Create an instance and populate from the settings
		/// </summary>
		public DocumentInfoExtractor(ISettingCollection settings)
		{ }

		#endregion

		#region IFieldExtractor Members


		/// <summary>
		/// If the document is recognized, then format the field with the class code
		/// </summary>
		public void ExtractField(IDocument document, DocumentField documentField, IAuditEntry audit)
		{
			// The library document is looked up for the current side, so a field reflects only the
			// side being processed.
			DocumentLibrary.Document documentInfo = document.GetLibraryDocument(document.CurrentSide);

			// handle unknown document
			if (documentInfo.IsUnknown)
			{
				// Checked first so an unknown document never has its class or issuer read; every
				// field of it is cleared.
				documentField.Value = null;
			}
			// Class code
			else if (documentField.LibraryField.Name.EndsWith("Document Class Code", StringComparison.InvariantCultureIgnoreCase))
			{
				// Fields are matched by name suffix, ignoring case, so any prefix selects the same
				// value. An empty class code is stored as null rather than as an empty string.
				documentField.Value = (String.IsNullOrEmpty(documentInfo.ClassCode)) ? null : documentInfo.ClassCode;
			}
			// Class name 
			else if (documentField.LibraryField.Name.EndsWith("Document Class Name", StringComparison.InvariantCultureIgnoreCase))
			{
				documentField.Value = (String.IsNullOrEmpty(documentInfo.ClassName)) ? null : documentInfo.ClassName;
			}
			// Issuing State Code
			else if (documentField.LibraryField.Name.EndsWith("Issuing State Code", StringComparison.InvariantCultureIgnoreCase))
			{
				// Issuer may be null; a missing issuer and an empty code both give null.
				documentField.Value = (documentInfo.Issuer != null && !String.IsNullOrEmpty(documentInfo.Issuer.Code)) ? documentInfo.Issuer.Code : null;
			}
			// Issuing State Name 
			else if (documentField.LibraryField.Name.EndsWith("Issuing State Name", StringComparison.InvariantCultureIgnoreCase))
			{
				documentField.Value = (documentInfo.Issuer != null && !String.IsNullOrEmpty(documentInfo.Issuer.Name)) ? documentInfo.Issuer.Name : null;
			}
			// not a field we know about 
			else
			{
				// A field name with none of the suffixes above gets null rather than keeping any
				// earlier value.
				documentField.Value = null;
			}

			// Reliability and source are set on every path, including the null cases above,
			// because the value is derived from the library document, not read from the image.
			documentField.Reliability = 1.0;
			documentField.DataSource = DocumentDataSource.Calculated;
		}

		/// <summary>
		/// This isn't a supported function - don't have to do anything here
		/// </summary>
		public void QueueCaptures(IDocument document, Field libraryField)
		{ }

		#endregion
	}
}
