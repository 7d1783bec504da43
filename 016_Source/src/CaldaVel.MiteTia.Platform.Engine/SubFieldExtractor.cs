using System;
using System.Collections;
using System.Drawing;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Specialized field extractor that extract subfields a from fields using datasource mappings.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class SubFieldExtractor : IFieldExtractor
    {
        /// <summary>
        /// The settings argument is ignored. Per-field settings are read in ExtractField from the
        /// library field's processor.
        /// </summary>
        public SubFieldExtractor(ISettingCollection settings)
        {
        }

        /// <summary>
        /// Extract the sub field from the parent field 
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="documentField">The document field.</param>
        /// <param name="audit">Audit</param>
        public void ExtractField(IDocument document, DocumentField documentField, CaldaVel.MiteTia.DocumentAudit.IAuditEntry audit)
        {
            DocumentField parentField = null;
            SubFieldExtractorInfo info = new SubFieldExtractorInfo(documentField.LibraryField.Processor.Settings);

            if (info.Field != null)
            {
                parentField = document.GetField(info.Field);
            }
            // IsNull is true when no parent field is configured or it is not found. IsEmpty is
            // true only when the parent exists but has a null value.
            audit.SetPropertyValue(Audit.IsNull, parentField == null);
            audit.SetPropertyValue(Audit.IsEmpty, ((parentField != null) && parentField.Value == null));
            if ((parentField != null) && (parentField.Value != null))
            {
                //  Find subfield in libray field.
                SubField subField = System.Linq.Enumerable.FirstOrDefault(parentField.LibraryField.SubFields, delegate (SubField it) { return String.Compare(it.Name, info.SubFieldName, true) == 0; });
                // Each byte becomes one character, so subfield positions count bytes.
                string sv = (parentField.Value is byte[]) ? ByteArrayToString((byte[])parentField.Value) : parentField.Value.ToString();

                if (subField != null)
                {
                    int subFieldLength = subField.Length;
                    int subFieldPosition = subField.Position;

                    // Check to see if there is an "endDelimiter"
                    if (!string.IsNullOrEmpty(subField.EndDelimiter))
                    {
                        // Find the end of the field
                        int endPoint = (subFieldPosition <= sv.Length) ? sv.IndexOf(subField.EndDelimiter, subFieldPosition) : -1;

                        // Check to see if the end point is valid
                        if (endPoint >= 0)
                        {
                            // Set the length to the endPoint
                            subFieldLength = endPoint - subFieldPosition;
                        }
                    }

                    // Check to see if there is a "beginDelimiter"
                    if (!string.IsNullOrEmpty(subField.BeginDelimiter))
                    {
                        // Find the end of the delimiter
                        int beginPoint = (subFieldPosition <= sv.Length) ? sv.IndexOf(subField.BeginDelimiter, subFieldPosition) : -1;

                        // Make sure there is a valid starting point and 
                        // that the area we are going to extract is within the array bounds
                        if ((beginPoint >= 0) && (beginPoint + subField.BeginDelimiter.Length <= sv.Length))
                        {
                            // reset the subFieldPosition to the beginning of the field
                            subFieldPosition = beginPoint + subField.BeginDelimiter.Length;

                            // adjust the length to be after the beginning delimiter
                            subFieldLength -= (subFieldPosition - subField.Position);
                        }
                        else
                        {
                            // Begin point was not found
                            subFieldPosition = 0;
                            // A missing begin delimiter forces the empty-subfield return below,
                            // which leaves documentField.Value untouched.
                            subFieldLength = 0;
                        }
                    }

                    // This return also skips copying DataSource and the parent reference at the
                    // end of the method.
                    if (subFieldLength <= 0)
                    {
                        Log.Debug("Cannot extract empty subfield [{0}] from field [{1}]", subField.Name, parentField.LibraryField.Name);
                        return;
                    }

                    // Make sure we are going to extract only the available subfield in the subfield
                    // and that the ending of the subfield exist
                    if ((subFieldPosition < sv.Length) && (subFieldPosition + subFieldLength > sv.Length))
                    {
                        subFieldLength = sv.Length - subFieldPosition;
                    }

                    // Make sure the position & length are valid.
                    // If we are on the exit it means the subfield doesn't exist
                    if ((subFieldPosition >= sv.Length) || (subFieldLength == 0))
                    {
                        documentField.Value = null;
                        Log.Warning("SubFieldExtractor:  Cannot extract subfield [{0}] ({1},{2}) from field [{3}] with length {4}", subField.Name, subFieldPosition, subFieldLength, parentField.LibraryField.Name, sv.Length);
                    }
                    else
                    {
                        // Get the value of the subfield from the string.
                        // The "<" filler characters used in MRZ are replaced with spaces.
                        documentField.Value = sv.Substring(subFieldPosition, subFieldLength).Replace("<", " ").Trim();

                        // Set the reality of the sub field to the minimum reliablity in the subfield
                        double reliability = parentField.Reliability;
                        // The confidences are flattened across all paragraphs and lines and
                        // indexed by the same positions as the string value.
                        ArrayList confidences = new ArrayList();

                        foreach (TextParagraph paragraph in parentField.Text.Paragraphs)
                        {
                            foreach (TextLine line in paragraph.Lines)
                            {
                                foreach (TextCharacter character in line.Characters)
                                {
                                    confidences.Add(character.Confidence);
                                }
                            }
                        }
                        // If there are too few characters, the parent's reliability is kept.
                        // Otherwise the minimum is used; for example, 0.9, 0.7 and 0.95 give 0.7.
                        if (subFieldPosition + subFieldLength <= confidences.Count)
                        {
                            reliability = 1.0;
                            for (int i = 0; i < subFieldLength; i++)
                            {
                                // Unboxing requires each Confidence to be a double. A boxed float
                                // or int throws InvalidCastException.
                                double cd = (double)confidences[subFieldPosition + i];
                                if (cd < reliability)
                                {
                                    reliability = cd;
                                }
                            }
                        }
                        documentField.Reliability = reliability;

                        // Set the position of the subfield to be the union of the rectangles of all the subfield characters
                        Rectangle textRect = Rectangle.Empty;
                        if (parentField.Text.Paragraphs.Count > 0)
                        {
                            TextParagraph paragraph = parentField.Text.Paragraphs[0];

                            if (paragraph.Lines.Count > 0)
                            {
                                TextCharacterCollection characters = paragraph.Lines[0].Characters;

                                // Unlike reliability, the rectangle only uses the first line of
                                // the first paragraph, and it stops at that line's character
                                // count. With no characters it stays Rectangle.Empty.
                                for (int i = subFieldPosition; i < subFieldPosition + subFieldLength && i < characters.Count; i++)
                                {
                                    // Seeding from the first character keeps the empty rectangle's
                                    // origin out of the union.
                                    if (textRect == Rectangle.Empty)
                                        textRect = characters[i].Rectangle;
                                    else
                                        textRect = Rectangle.Union(textRect, characters[i].Rectangle);
                                }
                            }
                        }
                        documentField.RegionOfInterest = textRect;
                    }
                }
                else
                {
                    documentField.Value = null;
                }
            }

            if (parentField != null)
            {
                // This is reached even when the parent value is null or the subfield name is not
                // found.
                documentField.DataSource = parentField.DataSource;
                documentField.References.Add(parentField);
            }
        }

        /// <summary>
        /// Queue any field captures.
        /// </summary>
        /// <param name="document">Document.</param>
        /// <param name="libraryField">Library Field.</param>
        public void QueueCaptures(IDocument document, Field libraryField)
        {
        }

        /// <summary>
        /// Helper convert byte array to string (hack)
        /// </summary>
        /// <param name="ba">Byte array</param>
        /// <returns></returns>
        public string ByteArrayToString(byte[] ba)
        {
            // Each byte maps to the char with the same code (0–255). No text decoding is applied.
            return string.Concat(Array.ConvertAll(ba, delegate(byte b) { return (char)b; }));
        }
    }

    /// <summary>
    /// SubField Extractor info.
    /// </summary>
    internal sealed class SubFieldExtractorInfo
    {
        private Field m_Field;
        private string m_SubFieldName = string.Empty;

        /// <summary>
        /// Instantiate a SubField Extractor info from a settings collection.
        /// </summary>
        /// <param name="settings">Setting collection</param>
        public SubFieldExtractorInfo(ISettingCollection settings)
        {
            // Null settings leave Field null and SubFieldName empty, so no parent field is looked
            // up.
            if (settings != null)
            {
                m_Field = settings.Get<Field>("field");
                // The name defaults to an empty string when the setting is absent.
                m_SubFieldName = settings.Get<string>("SubFieldName", m_SubFieldName);
            }
        }

        /// <summary>
        /// Gets the Field.
        /// </summary>
        public Field Field
        {
            get
            {
                return m_Field;
            }
        }

        /// <summary>
        /// Gets the SubField Name.
        /// </summary>
        public string SubFieldName
        {
            get
            {
                return m_SubFieldName;
            }
        }
    }
}
