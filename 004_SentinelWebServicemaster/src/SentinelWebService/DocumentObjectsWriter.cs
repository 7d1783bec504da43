/*
 * Writes a reference collection as the bare member "Reference-Array":[{"Id":...},...], recording
 * only the Id of each referenced object. The element writers append it after their own comma.
 */
using CaldaVel.MiteTia.SDK.TransactionDocument;
using System;
using System.Text.Json;

namespace SentinelWebService
{
    internal class DocumentObjectsWriter
    {
        public static string Write(DocumentObjectCollection docObjects)
        {
            string result = "";
            int idx = 0;
            try
            {
                result += "\"Reference-Array\":";
                result += "[";
                idx = 0;
                foreach (DocumentObject docObject in docObjects)
                {
                    result += "{";
                    result += "\"Id\":";
                    result += JsonSerializer.Serialize(docObject.Id);

                    // Every entry except the last gets a trailing comma. For Count 3 the endings
                    // are "},", "}," and "}", and an empty collection yields "Reference-Array":[].
                    if (idx == docObjects.Count - 1)
                    {
                        result += "}";  // End Reference
                    }
                    else
                    {
                        result += "},";  // End Reference
                    }
                    idx++;
                }
                result += "]";
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Exception - DocumentObjectsWriter");
            }
            return result;
        }
    }
}
