/*
 * Writes a field collection as the member "Fields":{"Count":n,"Field-Array":[...]}. Each entry is
 * built by DocumentFieldWriter and wrapped in braces, which turns its member fragment into an
 * object.
 */
using CaldaVel.MiteTia.SDK.TransactionDocument;
using System;
using System.Text.Json;

namespace SentinelWebService
{
    internal class DocumentFieldsWriter
    {
        public static string Write(DocumentFieldCollection docFields)
        {
            string result = "";
            int idx = 0;
            try
            {
                result += "\"Fields\":";
                result += "{"; // Fields
                {
                    result += "\"Count\":";
                    result += JsonSerializer.Serialize(docFields.Count);

                    result += ",\"Field-Array\":";
                    result += "[";
                    idx = 0;
                    foreach (CaldaVel.MiteTia.SDK.TransactionDocument.DocumentField docField in docFields)
                    {
                        result += "{"; // Field
                        result += DocumentFieldWriter.Write(docField);
                        // Only the last entry omits the trailing comma. For Count 2, index 0 ends
                        // in "}," and index 1 ends in "}", and with no fields the array is []. The
                        // check relies on Count matching the number of items the loop visits.
                        if (idx == docFields.Count - 1)
                        {
                            result += "}";  // End Field
                        }
                        else
                        {
                            result += "},";  // End Field
                        }
                        idx++;
                    }
                    result += "]}";
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Exception - DocumentFieldsWriter");
            }
            return result;
        }
    }
}
