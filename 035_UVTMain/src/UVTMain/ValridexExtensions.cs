/*
 * Extension methods that read named fields, dates, the overridden result and images out of a
 * scanned Document. The string lookup dispatches by name: names containing "date" are parsed
 * through GetFieldValueDate, "Result" is computed through the status override rules, and any other
 * name is matched by field name and then through a synonym table. ApplyNamingConvention builds
 * file names from those lookups, and the image helpers wrap fields and page images in BasicImage
 * copies.
 */
using CaldaVel.MiteTia.SDK.TransactionDocument;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UVTMain.Properties;

namespace UVTMain
{
    public static class ValridexExtensions
    {
        public static byte[] GetFieldValueBytes(this Document D, string name)
        {
            // Returns the first field with this name; a missing field yields an empty array rather
            // than null.
            DocumentField field = D.Fields.OfType<DocumentField>().ToArray().FirstOrDefault(f => f.Name == name);
            if (field != null)
            {
                return (byte[])field.Value;
            }
            return new byte[0];
        }

        public static string GetFieldValue(this Document D, string name, DocumentDataSource section)
        {
            //Grabs the first field with the specific Name and DataSource
            DocumentField field = D.Fields.OfType<DocumentField>().ToArray().FirstOrDefault(f => f.Name == name && f.DataSource == section);
            if (field != null)
            {
                return field.Value.ToString();
            }
            return string.Empty;
        }

        public static string GetFieldValue(this Document D, string name, string dateFomat = "d")
        {
            // The order of tests matters: any name containing "date" in any case takes the date
            // path, which returns null, not an empty string, when the field is missing or
            // unparseable.
            if (name.ToLower().Contains("date"))
            {
                return D.GetFieldValueDateString(name, dateFomat);
            }
            else if (name == "Result")
            {
                return D.OverriddenResult().OverrideResult.ToString();
            }
            else
            {
                DocumentField field = D.Fields.OfType<DocumentField>().ToArray().FirstOrDefault(f => f.Name == name);
                if (field != null)
                {
                    return field.Value.ToString();
                }
                else
                {
                    //search synonym fieldnames (field may be present with a differing field name - BUT THE SAME VALRIDEX FIELD ID)
                    if (UVFields.fieldSynonyms.Any(s => s.Key == name))
                    {
                        // The synonym table is searched by key, and the first matching entry's
                        // value is used as the alternate field name.
                        DocumentField synonymField = D.Fields.OfType<DocumentField>().ToArray().FirstOrDefault(f => f.Name == UVFields.fieldSynonyms.First(s => s.Key == name).Value);
                        if (synonymField != null)
                        {
                            return synonymField.Value.ToString();
                        }
                        return string.Empty;
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
            }
        }

        public static string GetFieldValueDateString(this Document D, string name, string dateFomat = "d")
        {
            DateTime? date = D.GetFieldValueDate(name);
            return date?.ToString(dateFomat);
        }

        public static DateTime? GetFieldValueDate(this Document D, string name)
        {
            string val = string.Empty;
            // The transaction date comes from the document timestamp rather than from a field; it
            // is turned into text and parsed back with TryParse under the current culture.
            if (name == "Transaction Date")
            {
                val = D.DocumentInfo.Timestamp.ToString();
            }
            else
            {
                DocumentField field = D.Fields.OfType<DocumentField>().ToArray().FirstOrDefault(f => f.Name == name);
                if (field == null)
                {
                    return null;
                }
                else
                {
                    val = field.Value.ToString();
                }
            }

            DateTime dt;

            if (DateTime.TryParse(val, out dt))
            {
                return dt;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns an RuleOverrideResult object that includes a new OverrideResult enum as well as individual results for each rule.
        /// </summary>
        public static RuleOverrideResult OverriddenResult(this Document D)
        {
            return DocumentSettingBehaviors.ApplyDocumentStatusRules_OverrideResultCode(D);
        }

        public static BasicImage PortraitImage(this Document D, bool includeChip = false)
        {
            var imageList = D.AllPortraitImages();
            if (!includeChip)
            {
                // Without includeChip only photos from the visual inspection zone are kept, so a
                // portrait read only from the chip falls through to the placeholder.
                imageList = imageList.Where(i => i.DataSource == DocumentDataSource.VisualInspectionZone).ToList();
            }
            if (imageList.Any())
            {
                return new BasicImage(imageList.First());
            }

            // When no photo qualifies, a placeholder resource image is returned, so callers get a
            // BasicImage and never null.
            return new BasicImage(Resources.NoPhoto, "White", "Photo");
        }

        public static List<DocumentField> AllPortraitImages(this Document D)
        {
            return D.Fields.OfType<DocumentField>().Where(f => f.Name == "Photo").ToList();
        }

        public static ICollection<BasicImage> AllImages(this Document D, bool includePortraits = false)
        {
            var imageList = new List<BasicImage>();
            if (D.Images.Count > 0)
            {
                // Page images come first, in collection order; portraits are appended only when
                // requested and are tagged as white front images by their constructor.
                imageList.AddRange(from i in D.Images.OfType<DocumentImage>().ToArray()
                                   select new BasicImage(i)
                                  );
            }

            if (includePortraits)
            {
                imageList.AddRange(from i in D.AllPortraitImages()
                                   select new BasicImage(i)
                                  );
            }

            return imageList;
        }

        /// <summary>
        /// Applies a naming convention to the document.
        /// </summary>
        /// <param name="DOC">The document to use.</param>
        /// <param name="namingConvention">List of fields which define the format</param>
        /// <param name="extension">File Extension</param>
        /// <returns></returns>
        public static string ApplyNamingConvention(this Document DOC, List<string> namingConvention, string extension)
        {
            StringBuilder bldr = new StringBuilder();
            foreach (string part in namingConvention)
            {
                // Parts recognised as fields are looked up with date format yyyyMMddhhmm; other
                // parts are copied literally. Empty or null values are dropped, so no doubled
                // underscore appears: ["ID", a field holding "X123", a missing field] with ".jpg"
                // gives "ID_X123.jpg".
                string val = UVFields.isField(part) ? DOC.GetFieldValue(part, "yyyyMMddhhmm") : part;
                if (!string.IsNullOrEmpty(val))
                {
                    if (bldr.Length > 0)
                    {
                        bldr.Append("_");
                    }
                    bldr.Append(val);
                }
            }
            // The extension is appended without a separator, so it must carry its own dot.
            bldr.Append(extension);
            return bldr.ToString();
        }
    }
}
