/*
 * Runs a DateComparer, configured from the validation's settings, against the document. It records
 * the compared field's name, the configured date and the outcome in the audit entry, whether or
 * not the comparison passed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using CaldaVel.Common;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.DocumentAudit;

namespace CaldaVel.MiteTia.Platform.Engine
{
    [System.Reflection.Obfuscation(Exclude = true)]
    [SuppressMessageAttribute("Microsoft.Design", "CA1063:Implementing IDisposable correctly", Justification="DateCompareValidator does not support inheritence")]
    internal sealed class DateCompareValidator : IValidator
	{
		public DateCompareValidator(ISettingCollection settings)
		{
		}

		public bool Validate(Validation libraryValidation, IDocument document, Document libraryDocument, IAuditEntry audit)
		{
			DateComparerInfo info = new DateComparerInfo(libraryValidation.Processor.Settings);
			DateComparer check = new DateComparer();
			// Short-circuit evaluation means Result is read only after Execute succeeds; a failed
			// Execute alone fails the check.
			bool result = check.Execute(info, document, libraryValidation.Document) && check.Result;
			audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.Field, info.Field.Name);
			// The invariant culture keeps the audited date text in yyyy-MM-dd form whatever the
			// current culture is.
			audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.DateValue, info.DateValue.ToString("yyyy-MM-dd",CultureInfo.InvariantCulture));
			audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.Result, result);
			return result;
		}
	}
}
