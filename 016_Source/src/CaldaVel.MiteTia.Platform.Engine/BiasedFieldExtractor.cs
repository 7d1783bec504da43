using System.Linq;
using CaldaVel.Common;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.DocumentLibrary;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Field extractor that takes its value from one of several fields read earlier (setting "fields"), biased
    /// toward the most trusted source: the first of the fields with a value in the order of the source prefixes
    /// (<see cref="PrefixComparer"/>: chip, barcode, magnetic stripe, MRZ, then the printed text).
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class BiasedFieldExtractor : IFieldExtractor
    {
        public BiasedFieldExtractor(ISettingCollection settings)
        {
        }

        /// <summary>
        /// This reuses ConcatenationFieldExtractorInfo to read the "fields" list. Null values and
        /// empty strings count as missing. OrderBy is a stable sort, so fields with equal prefix
        /// rank keep their listed order.
        /// </summary>
        public void ExtractField(IDocument document, DocumentField documentField, IAuditEntry audit)
        {
            ConcatenationFieldExtractorInfo info = new ConcatenationFieldExtractorInfo(documentField.LibraryField.Processor.Settings);
            DocumentField source = info.Fields.OfType<Field>()
                .Select(f => document.GetField(f))
                .Where(f => f != null && f.Value != null && !(f.Value is string && ((string)f.Value).Length == 0))
                .OrderBy(f => f.LibraryField.Name, new PrefixComparer())
                .FirstOrDefault();

            // IsNull is recorded before the return so that the audit shows the missing case too.
            // In that case the target field is left untouched.
            audit.SetPropertyValue(Audit.IsNull, source == null);
            if (source == null)
            {
                Log.Debug("BiasedFieldExtractor: no source field of {0} has a value", documentField.LibraryField.Name);
                return;
            }
            audit.SetPropertyValue(Audit.Source, source.LibraryField.Name);
            documentField.DataSource = source.DataSource;
            documentField.Reliability = source.Reliability;
            documentField.References.Add(source);
            documentField.Value = source.Value;
        }

        public void QueueCaptures(IDocument document, Field libraryField)
        {
        }
    }
}
