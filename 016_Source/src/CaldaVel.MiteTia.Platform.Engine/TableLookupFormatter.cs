using System;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Formatter that replaces an issuer code with the issuer name.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class TableLookupFormatter : IFieldFormatter
    {
        /// <summary>
        /// Instantiate a table lookup formatter
        /// </summary>
        /// <param name="settings">Setting collection</param>
        public TableLookupFormatter(ISettingCollection settings)
        {
        }

        /// <summary>
        /// Perform a table lookup.  Keep the cleaned value when no match is found
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="field">Document field</param>
        /// <param name="settings">Setting collection</param>
        /// <param name="audit">Audit</param>

        public void FormatField(IDocument document, DocumentField field, ISettingCollection settings, CaldaVel.MiteTia.DocumentAudit.IAuditEntry audit)
        {
            Log.Debug("Formatting (table lookup) field {0}", field.LibraryField.Name);
            // Only string fields can be looked up; any other field type throws instead of being
            // converted.
            if (field.LibraryField.Type != typeof(string))
            {
                throw new CaldaVelException("TableLookupFormatter: Field {0} value is not a string.", field.LibraryField.Name);
            }
            // The issuer code is cleaned of extra white space before the lookup, and this cleaned
            // text is what the field keeps when no issuer matches.
            string value = StringFormatter.RemoveExtraWhiteSpace((string)field.Value);

            Issuer issuer = CaldaVel.MiteTia.DocumentLibrary.DocumentLibraryManager.GetIssuerByCode(value);
            // The lookup result is set on the audit even when it is null.
            audit.SetPropertyValue(Audit.Issuer, issuer);

            if (issuer != null)
                field.Value = issuer.Name;
            else
                field.Value = value;
        }
    }
}
