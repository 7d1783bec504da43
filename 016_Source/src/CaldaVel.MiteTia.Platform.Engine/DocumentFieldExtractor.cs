/*
 * Fills in a document's field values from the fields defined in its library document: each field's
 * extractor runs first, then its formatters, and every step is recorded in the document's audit.
 * ExtractFields takes the eligible fields of each side that has an infrared image and extracts
 * them in three passes: ordinary extractors first, then concatenation, biased and sub-field
 * extractors, and last the FieldExtractor fields of all sides together. ExtractField caches its
 * results. After classification they go into the document's Fields and the engine announces the
 * change; during classification they go into a separate map keyed by field and infrared image.
 * Once the passes finish, chip data, if present, is authenticated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;
using DocumentSide = CaldaVel.MiteTia.Common.DocumentSide;
using Document = CaldaVel.MiteTia.DocumentLibrary.Document;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Configured through LoadConfigData; SaveConfigData writes nothing.
    /// </summary>
    internal sealed class DocumentFieldExtractor : IConfigurable
    {
        #region Member Data

        /// <summary>
        /// Used only to raise the field-changed notification for fields stored after
        /// classification.
        /// </summary>
        private MiteTiaEngine m_Engine;
        /// <summary>
        /// Holds the values of the field entries under the priorityList configuration node, in
        /// order; each LoadConfigData call appends to it.
        /// </summary>
        private ArrayList m_FieldPriorityList;
        /// <summary>
        /// When true, hidden library fields also raise the field-changed notification.
        /// </summary>
        private bool m_ShowHiddenFields;

        #endregion

        #region Construction

        public DocumentFieldExtractor(MiteTiaEngine engine)
        {
            m_Engine = engine;
            m_FieldPriorityList = new ArrayList();
        }

        #endregion

        #region IConfigurable

        public void LoadConfigData(ConfigurationNode node)
        {
            // The current value is the default, so a missing setting leaves it unchanged. A
            // missing priorityList node leaves the list as it is.
            m_ShowHiddenFields = node.GetBoolean("showHiddenFields", m_ShowHiddenFields);
            ConfigurationNode priorityListNode = node["priorityList", false];
            if (priorityListNode != null)
            {
                foreach (ConfigurationNode fieldNode in priorityListNode.GetNodes("field"))
                {
                    m_FieldPriorityList.Add(fieldNode.Value);
                }
            }
        }

        public void SaveConfigData(ConfigurationNode node)
        {
        }

        #endregion

        #region Methods (public)

        /// <summary>
        /// Asks the extractor of every library field to queue its captures; nothing happens without
        /// a library document.
        /// </summary>
        public void QueueCaptures(DocumentContext document)
        {
            Log.Debug("DocumentFieldExtractor QueueCaptures enter.");
            Document libraryDocument = document.LibraryDocument;
            if (libraryDocument == null)
            {
                return;
            }

            foreach (Field libraryField in libraryDocument.Fields)
            {
                // Each field is handled on its own: one whose processor is not an IFieldExtractor
                // is skipped with a warning, and an exception is logged so the remaining fields
                // still queue.
                try
                {
                    IFieldExtractor processor = libraryField.Processor.Instance as IFieldExtractor;
                    if (processor == null)
                    {
                        Log.Warning("No valid field extractor for field {0}", libraryField.Name);
                        continue;
                    }
                    processor.QueueCaptures(document, libraryField);
                }
                catch (Exception exception)
                {
                    Log.Error(exception, "An error occurred queueing captures for field {0}", libraryField.Name);
                }
            }

            Log.Debug("DocumentFieldExtractor QueueCaptures exit.");
        }

        /// <summary>
        /// Returns null when the field is missing, disabled, inactive, inhibited or overridden on
        /// the current side's library document, or has no valid extractor. A field that is already
        /// cached is returned as is. Otherwise the extractor runs, then the formatters if a value
        /// was produced, and the result is stored before being returned.
        /// </summary>
        public DocumentField ExtractField(DocumentContext document, Field libraryField)
        {
            DocumentField result = null;

            if (libraryField == null)
            {
                Log.Warning("DocumentFieldExtractor: No field for extraction.");
                return result;
            }

            Log.Debug("DocumentFieldExtractor ExtractField({0}) called.", libraryField.Name);
            if (!libraryField.Enabled)
            {
                Log.Debug("Skipping disabled field {0}", libraryField.Name);
                return null;
            }

            if (!libraryField.Active)
            {
                Log.Debug("Skipping inactive field {0}", libraryField.Name);
                return null;
            }

            // Inhibition and overrides are judged against the current side's library document, so
            // CurrentSide must be set before calling.
            Document libraryDocument = document.GetLibraryDocument(document.CurrentSide);
            if (libraryDocument.GetIsInhibited(libraryField))
            {
                Log.Debug("Skipping inhibited field {0}", libraryField.Name);
                return null;
            }

            if (libraryDocument.GetFieldOverride(libraryField) != null)
            {
                Log.Debug("Skipping overridden field {0}", libraryField.Name);
                return null;
            }

            // MUST BE LAST in chain of exclusion blocks so we don't use this name for something inhibited/overridden.
            Log.Debug("Extracting field {0}", libraryField.Name);

            result = document.Document.Fields[libraryField];
            string fieldsDuringClassificationKey = null;
            if (result == null && !document.IsClassified)
            {
                // Either "MRZ" or "VI MRZ" document fields are overriden at ExtractFields(...)
                // (from Document "BMUU15/2 IDPA CLC (P)" to Document "BMUU15/2 IDPA CLC (P)(None)")
                // In such case different MRZ may be in fields captured during classification.
                // Here we are trying to use the field from there:
                var irImage = document.GetImage(document.CurrentSide, new DocumentLighting(DocumentLighting.LightSpectrum.Infrared, DocumentLighting.LightAxis.Default));
                // The key joins the field's hash code, the infrared bitmap's width, height and
                // horizontal resolution, and the inversion flag. For example, hash 42 with a
                // 1000x700 bitmap at 300 dpi, not inverted, gives "42-1000-700-300-False". With no
                // infrared image the size parts are empty: "42----False".
                fieldsDuringClassificationKey 
                    = string.Format(
                    "{0}-{1}-{2}-{3}-{4}", 
                    libraryField.GetHashCode(), 
                    irImage?.Bitmap?.Width,
                    irImage?.Bitmap?.Height,
                    irImage?.Bitmap?.HorizontalResolution,
                    document.IsImageInverted(document.CurrentSide));
                if(document.Document.FieldsDuringClassification.ContainsKey(fieldsDuringClassificationKey))
                {
                    result = document.Document.FieldsDuringClassification[fieldsDuringClassificationKey];
                }
            }

            if (result != null)
            {
                Log.Debug("Field {0} already in document", libraryField.Name);
                return result;
            }

            // The new field is created before the extractor is checked; with no valid extractor it
            // is dropped and null is returned without any audit entry.
            result = new DocumentField(libraryField);
            IFieldExtractor extractor = libraryField.Processor.Instance as IFieldExtractor;
            if (extractor == null)
            {
                Log.Warning("No valid field extractor for field {0}", libraryField.Name);
                return null;
            }

            // The audit entry and its identity properties exist before extraction, so they are
            // recorded even if the extractor throws.
            IAuditEntry auditEntry = document.Audit.Add(Audit.FieldExtractor, 1);
            auditEntry.SetPropertyValue(Audit.Name, libraryField.Name);
            auditEntry.SetPropertyValue(Audit.DocumentId, libraryField.Document.DocumentId);
            auditEntry.SetPropertyValue(Audit.Document, libraryField.Document.Name);
            auditEntry.SetPropertyValue(Audit.Processor, libraryField.Processor.Name);

            // the captures execute parallel which means the total duration is always 0 unless we explicitly time the capture
            var timer = Stopwatch.StartNew();
            // An extractor exception is only logged. The finally block still records the data
            // source, value type and elapsed time, with negative tick counts clamped to zero, and
            // processing continues with whatever the field now holds.
            try
            {
                if (extractor != null)
                {
                    extractor.ExtractField(document, result, auditEntry);
                }
            }
            catch (Exception exception)
            {
                Log.Warning(exception, string.Format("Exception thrown while extracting field (libraryField={0})", libraryField.Name));
            }
            finally
            {
                timer.Stop();
                auditEntry.SetPropertyValue(Audit.Source, result.DataSource);
                auditEntry.SetPropertyValue(Audit.ValueType, result.Value == null ? string.Empty : result.Value.GetType().FullName);
                auditEntry.SetPropertyValue(Audit.Duration, timer.Elapsed.Ticks < 0 ? TimeSpan.Zero : timer.Elapsed);
                auditEntry.SetPropertyValue(Audit.Ticks, timer.Elapsed.Ticks < 0 ? 0 : timer.Elapsed.Ticks);
            };

            if (result.Value != null) // only when we have a value should we pass it to the formatters
            {
                var stopwatch = new Stopwatch();
                
                foreach (Formatter formatter in libraryField.Formatters)
                {
                    IFieldFormatter fieldFormatter = null;
                    // If resolving a formatter instance throws, the value is cleared and that
                    // formatter is skipped with a warning. Later formatters are still resolved and
                    // run.
                    try
                    {
                        fieldFormatter = formatter.Processor.Instance as IFieldFormatter;
                    }
                    catch (Exception)
                    {
                        result.Value = null;
                    }

                    if (fieldFormatter != null)
                    {
                        IAuditEntry formatterEntry = document.Audit.Add(Audit.FieldFormatter, 1);
                        formatterEntry.SetPropertyValue(Audit.Processor, formatter.Processor.Name);
                        formatterEntry.SetPropertyValue(Audit.DocumentId, result.LibraryField.Document.DocumentId);
                        formatterEntry.SetPropertyValue(Audit.Document, result.LibraryField.Document.Name);
                        formatterEntry.SetPropertyValue(Audit.Field, result.LibraryField.Name);

                        stopwatch.Reset();
                        stopwatch.Start();

                        // Formatter exceptions are not caught here. The finally block records the
                        // timing, then the exception leaves ExtractField before the field is
                        // stored.
                        try
                        {
                            // The formatter receives the extractor's audit entry, while its timing
                            // and value type go to its own entry.
                            fieldFormatter.FormatField(document, result, formatter.Processor.Settings, auditEntry);
                        }
                        finally
                        {
                            stopwatch.Stop();
                            formatterEntry.SetPropertyValue(Audit.ValueType, result.Value == null ? string.Empty : result.Value.GetType().FullName);
                            formatterEntry.SetPropertyValue(Audit.Duration, stopwatch.Elapsed.Ticks < 0 ? TimeSpan.Zero : stopwatch.Elapsed);
                            formatterEntry.SetPropertyValue(Audit.Ticks, stopwatch.Elapsed.Ticks < 0 ? 0 : stopwatch.Elapsed.Ticks);
                        }
                    }
                    else
                    {
                        Log.Warning("Invalid field formatter for field {0}", libraryField.Name);
                    }
                }
            }

            // After classification, the field joins Fields, where later calls find it. The
            // notification fires only for a non-null value whose library field is visible, or
            // hidden with m_ShowHiddenFields set, and whose type is not object. Before
            // classification, the map key is always set at this point, because the unclassified
            // lookup above built it; storing replaces any entry with the same key.
            if (document.IsClassified)
            {
                document.Document.Fields.Add(result);
                // guards against index out of range exceptions all over the place here due to nulls empty
                if (result.Value != null && (!result.LibraryField.Hidden || m_ShowHiddenFields) && result.LibraryField.Type != typeof(object))
                {
                    m_Engine.FireFieldChanged(result);
                }
            }
            else
            {
                // Keep it somewhere while classification is in progress:
                document.Document.FieldsDuringClassification[fieldsDuringClassificationKey] = result;
            }

            // Builds the log text: byte arrays over 2048 bytes show their type name and length,
            // shorter ones are decoded as UTF-8, and null shows as "<null>".
            string tmpValue = string.Empty;
            if (result.Value is byte[])
            {
                var bytes = result.Value as byte[];
                if (bytes.Length > (1024 * 2))
                {
                    tmpValue = String.Format("{0} ({1} bytes)", result.Value.ToString(), bytes.Length);
                }
                else
                {
                    tmpValue = Encoding.UTF8.GetString(result.Value as byte[]);
                }
            }
            else if (result.Value != null)
            {
                tmpValue = result.Value.ToString();
            }
            else
            {
                tmpValue = "<null>";
            }

            // The value itself is logged only at internal level; otherwise only the reliability is
            // logged.
            if (!Log.IsInternalEnabled)
            {
                Log.Debug("DocumentFieldExtractor: ExtractField({0}) complete, reliability={1:F3}", libraryField.Name, result.Reliability);
            }
            else
            {
                Log.Internal("DocumentFieldExtractor: ExtractField({0}) complete - value='{1}', reliability={2:F3}", libraryField.Name, tmpValue, result.Reliability);
            }
            
            return result;
        }

        public void ExtractFields(DocumentContext document)
        {
            Log.Debug("DocumentFieldExtractor ExtractFields called.");
            if (document.LibraryDocument == null)
            {
                return;
            }

            var frontLibraryDocument = document.GetLibraryDocument(DocumentSide.Front);
            var backLibraryDocument = document.GetLibraryDocument(DocumentSide.Back);

            var sideToFields = new Dictionary<DocumentSide, IEnumerable<Field>>();
            // Only sides with an infrared image take part. Each side's entry is a lazy query, so
            // activity, inhibition on either side and overrides are evaluated whenever a pass
            // enumerates it.
            foreach (DocumentSide value in Enum.GetValues(typeof(DocumentSide)))
            {
                if (document.GetImage(value, new DocumentLighting(DocumentLighting.LightSpectrum.Infrared)) != null)
                {
                    document.CurrentSide = value;
                    var libraryDocument = document.GetLibraryDocument(value);
                    sideToFields[value] = libraryDocument.Fields.Where(f => f.Active && f.Enabled && !frontLibraryDocument.GetIsInhibited(f) && !backLibraryDocument.GetIsInhibited(f) && libraryDocument.GetFieldOverride(f) == null);
                }
            }

            foreach (var side in sideToFields.Keys)
            {
                // Pass one covers fields whose processor resolves, excluding the concatenation,
                // biased, sub-field and FieldExtractor types, with CurrentSide set to each side in
                // turn.
                var fields = sideToFields[side].Where(f => FieldExists(f)).Where(f => !(f.Processor.Instance is ConcatenationFieldExtractor) && !(f.Processor.Instance is BiasedFieldExtractor) && !(f.Processor.Instance is SubFieldExtractor) && !(f.Processor.Instance is FieldExtractor));
                document.CurrentSide = side;
                ExtractFields(document, fields);
            }

            foreach (var side in sideToFields.Keys)
            {
                // Pass two runs concatenation, biased and sub-field extractors only after pass one
                // has finished on every side.
                var fields = sideToFields[side].Where(f => FieldExists(f)).Where(f => f.Processor.Instance is ConcatenationFieldExtractor || f.Processor.Instance is BiasedFieldExtractor || f.Processor.Instance is SubFieldExtractor);
                document.CurrentSide = side;
                ExtractFields(document, fields);
            }

            // Pass three gathers the FieldExtractor fields of all sides into one list and extracts
            // them with CurrentSide left at the last side of pass two.
            var completionBasedFields = new List<Field>();
            foreach (var side in sideToFields.Keys)
            {
                completionBasedFields.AddRange(sideToFields[side].Where(f => FieldExists(f)).Where(f => f.Processor.Instance is FieldExtractor));
            }

            ExtractFields(document, completionBasedFields);

            // A missing or wrongly typed Expiration Date or VI MRZ is passed as DateTime.MinValue
            // or null. Authentication runs only when the EF_SOD data group exists, with null raw
            // data if it holds no ChipData.
            if (document.HasChipData)
            {
                DocumentField exprDocField = document.GetField("Expiration Date");
                DateTime exprDate = exprDocField != null && exprDocField.Value is DateTime ? (DateTime)exprDocField.Value : DateTime.MinValue;

                DocumentField viMrzDocField = document.GetField("VI MRZ");
                string viMrz = viMrzDocField != null && viMrzDocField.Value is string ? viMrzDocField.Value as string : null;

                DocumentEData sodData = document.GetEData(string.Format("ContactlessChip_{0}", ChipDataGroup.EF_SOD));

                if (sodData != null)
                {
                    byte[] sodRaw = ((ChipData)sodData.Data)?.RawData;
                    document.OzoneClient.Authenticate(exprDate, viMrz, sodRaw);
                }
                else
                {
                    Log.Warning($"DocumentFieldExtractor ExtractFields failed to get SOD DG, and Ozone authentication is skipped for SOD data.");
                }
            }

            Log.Debug("DocumentFieldExtractor ExtractFields complete.");
        }

        /// <summary>
        /// Extracts the given fields in order and skips any already in Fields. A cancelled document
        /// stops the loop before the next field, and an exception from one field is logged without
        /// stopping the rest.
        /// </summary>
        private void ExtractFields(DocumentContext document, IEnumerable<Field> fields)
        {
            // we are logging every completion percent and the fields and bypassing the explicit fields wait later on.
            foreach (Field field in fields)
            {
                // a document cancel must also cancel this request, or the document transaction does not cancel while we are ExtractingFields
                if (document.DocumentInfo.CompletionStatus == DocumentCompletionStatus.CANCELLED)
                {
                    Log.Info($"DocumentFieldExtractor:  ExtractFields cancelled");
                    return;
                }
                if (document.Document.Fields[field] == null)
                {
                    try
                    {
                        ExtractField(document, field);
                    }
                    catch (Exception exception)
                    {
                        Log.Error(exception, "An error occurred extracting field [{0}]", field.Name);
                    }
                }
            }
        }

        /// <summary>
        /// True when the field's processor instance resolves to a non-null object; any exception
        /// while resolving, including one from a null Processor, counts as false.
        /// </summary>
        private bool FieldExists(Field f)
        {
            bool result = false;
            try
            {
                result = f.Processor.Instance != null;
            }
            catch (Exception)
            {
            }

            return result;
        }
        #endregion
    }
}
