/*
 * Exports history records for a saved export template. ExportTransactionData loads the template
 * and its records in the date range, picks a file name that does not clash, writes the records as
 * CSV, XML or JSON according to ExportFormat, then stamps and saves the template. Every writer
 * takes its columns from the template's pipe-separated field list and reads each value by
 * reflection through GetPropValue, which turns any failure into an empty string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Runtime.Serialization;
using System.Reflection;
using Newtonsoft.Json;

namespace UVTMain
{
    public static class TransactionExport
    {
        public static TransactionExportResult ExportTransactionData(string exportTemplateId, DateTime start, DateTime end)
        {
            var exportData = new TransactionExportResult();
            var template = UVDBMgr.GetExportTemplateById(exportTemplateId);
            var records = UVDBMgr.GetHistoryDocuments(template, start, end);
            // The count is taken before writing, so it gives the number of records fetched even
            // when nothing is written.
            exportData.ExportedRecordCount = records.Count;
            // The name is template name, a dot and the format, e.g. "Daily.CSV", so it is never
            // empty and a FileInfo is always returned; an existing file gets a "(n)" suffix.
            var file = FileName.PrepareDirectoryAndFilename(template.SaveToLocation, template.Name + "." + template.ExportFormat);
            exportData.ExportedFile = file;

            switch (template.ExportFormat)
            {
                case "CSV":
                    exportToCSV(records, template.Fields, file);
                    break;

                case "XML":
                    exportToXML(records, template.Fields, file);
                    break;

                case "JSON":
                    exportToJSON(records, template.Fields, file);
                    break;

                // An unknown format writes no file, but the template is still stamped and saved
                // below.
                default:
                    break;
            }
            template.LastExportedOn = DateTime.Now;
            UVDBMgr.UpsertExportTemplate(template);
            return exportData;

        }

        [System.Diagnostics.DebuggerStepThrough]
        static string RemoveWhitespace(string input)
        {
            return new string(input.ToCharArray()
                .Where(c => !Char.IsWhiteSpace(c))
                .ToArray());
        }
        /// <summary>
        /// Names containing "date" (any case) are cast to DateTime and formatted with the short
        /// date pattern "d". Otherwise, names containing "time" give "HH:mm:ss", and all other
        /// names use ToString. "date" is checked first, so a name with both words gets the date
        /// format. A missing property, a null value or a non-DateTime under such a name throws and
        /// yields an empty string.
        /// </summary>
        static string GetPropValue(object src, string propName)
        {
            try
            {
                if (propName.ToLower().Contains("date")) {
                    var dt = (DateTime)src.GetType().GetProperty(propName).GetValue(src, null);
                    return dt.ToString("d");
                }
                else if (propName.ToLower().Contains("time"))
                {
                    var dt = (DateTime)src.GetType().GetProperty(propName).GetValue(src, null);
                    return dt.ToString("HH:mm:ss");
                } else
                {
                    return src.GetType().GetProperty(propName).GetValue(src, null).ToString();
                }
            }
            catch(Exception E)
            {
                return string.Empty;
            }
            
        }

        /// <summary>
        /// The header row is the field list split on '|' exactly as written, spaces included and
        /// not escaped, while the values are looked up by names with whitespace removed.
        /// </summary>
        private static void exportToCSV(List<HistoryDocument> docs, string fields, FileInfo file, bool includeColHeaders = true)
        {
            using (var writer = new StreamWriter(file.FullName))
            {
                if (includeColHeaders) {
                    var cols = fields.Split('|');
      

                    writer.WriteLine(string.Join(",", cols));
                }
                
                
                
                foreach (HistoryDocument d in docs)
                {
                    writer.WriteLine(string.Join(",", valuesString(d, fields).Select(CsvEscape)));
                }
            }

        }

        /// <summary>
        /// Quotes a value only when it holds a comma, quote or line break, doubling any inner
        /// quotes; e.g. a"b,c becomes "a""b,c".
        /// </summary>
        private static string CsvEscape(string value)
        {
            if (value == null || value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0) return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Each record becomes a dictionary from field name to value, written as one JSON array on
        /// a single line. A field listed twice makes Dictionary.Add throw.
        /// </summary>
        private static void exportToJSON(List<HistoryDocument> docs, string fields, FileInfo file)
        {
            using (var writer = new StreamWriter(file.FullName))
            {
                var d = getExpandoData(docs, fields);

                List<Dictionary<string, string>> dictObjects = new List<Dictionary<string, string>>();

                string jsonString;
                foreach (var doc in d)
                {
                    var dict = new Dictionary<string, string>();
                    foreach (var kvp in doc)
                    {
                         
                        dict.Add(kvp.Key, kvp.Value);
                    }
                    dictObjects.Add(dict);
                }
                jsonString = JsonConvert.SerializeObject(dictObjects);
                writer.WriteLine(jsonString);
            }


        }

        /// <summary>
        /// Wraps each record's key/value list in an Xml.Transaction, serializes them all into
        /// memory with DataContractSerializer, then writes the bytes out as UTF-8 text.
        /// </summary>
        private static void exportToXML(List<HistoryDocument> docs, string fields, FileInfo file)
        {

            using (var writer = new StreamWriter(file.FullName))
            {

                using (var memoryStream = new MemoryStream())
                {
                    var d = getExpandoData(docs, fields);

                    //hardcoded serialization because Expando obj serialization was too much trouble, DataContractSerializer couldn't deal with it

                    UVTMain.Xml.Transactions transactions = new UVTMain.Xml.Transactions();
                    DataContractSerializer serializer = new DataContractSerializer(typeof(Xml.Transactions));

                    foreach (var doc in d)
                    {
                        // foreach gives each pass its own doc variable, so each delegate returns
                        // its own record rather than the last one.
                        transactions.Add( new Xml.Transaction( delegate { return doc; } ) );
                    }

                    serializer.WriteObject(memoryStream, transactions);
                    var xmlString = Encoding.UTF8.GetString(memoryStream.ToArray());
                    writer.WriteLine(xmlString);
                }


            }
        }

        private static List<List<System.Collections.Generic.KeyValuePair<string, string>>> getExpandoData(List<HistoryDocument> docs, string fields)
        {
            var d = new List<List<System.Collections.Generic.KeyValuePair<string, string>>>();

            foreach (HistoryDocument doc in docs)
            {
                d.Add(valuesDict(doc, fields));
            }

            return d;
        }

        /// <summary>
        /// Given a string containing a pipe separated list of columns
        /// the values are pulled using reflection
        /// 
        /// returns the values in column order
        /// </summary>
        private static List<string> valuesString(HistoryDocument d, string fields)
        {
            List<string> values = new List<string>();


            var cols = fields.Split('|');

            foreach (var col in cols)
            {
                var val = GetPropValue(d, RemoveWhitespace(col));
                values.Add( val );
            }

            return values;
        }

        /// <summary>
        /// Keeps the same column order as valuesString but pairs each value with its
        /// whitespace-stripped column name, which becomes the JSON key.
        /// </summary>
        private static List<System.Collections.Generic.KeyValuePair<string,string>> valuesDict(HistoryDocument d, string fields)
        {
            List<System.Collections.Generic.KeyValuePair<string, string>> values = new List<System.Collections.Generic.KeyValuePair<string, string>>();

            var cols = fields.Split('|');

            foreach (var col in cols)
            {
                var val = GetPropValue(d, RemoveWhitespace(col));
                values.Add(new System.Collections.Generic.KeyValuePair<string, string>(RemoveWhitespace(col), val));
            }

            return values;
        }
    }
}
