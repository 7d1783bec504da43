/*
 * Writes an alert collection as the member "Alerts":{"Count":n,"Alert-Array":[...]}. Each alert
 * goes to DocumentAlertWriter, and its bare member fragment is wrapped in braces so that every
 * array entry is an object.
 */
using CaldaVel.MiteTia.SDK.TransactionDocument;
using System;
using System.Text.Json;

namespace SentinelWebService
{
    internal class DocumentAlertsWriter
    {
        public static string Write(DocumentAlertCollection docAlerts)
        {
            string result = "";
            int idx = 0;
            try
            {
                result += "\"Alerts\":";
                result += "{"; // Alerts
                {
                    result += "\"Count\":";
                    result += JsonSerializer.Serialize(docAlerts.Count);

                    result += ",\"Alert-Array\":";
                    result += "[";
                    idx = 0;
                    foreach (CaldaVel.MiteTia.SDK.TransactionDocument.DocumentAlert docAlert in docAlerts)
                    {
                        result += "{"; // Alert
                        result += DocumentAlertWriter.Write(docAlert);
                        // Every closing brace gets a trailing comma except the last one. With
                        // Count 3, indexes 0 and 1 end in "}," and index 2 ends in "}". An empty
                        // collection yields [].
                        if (idx == docAlerts.Count - 1)
                        {
                            result += "}";  // End Alert
                        }
                        else
                        {
                            result += "},";  // End Alert
                        }
                        idx++;
                    }
                    result += "]}";
                }
            }
            catch (Exception ex)
            {
                // On failure the error is logged and the partial string is returned.
                Log.Error(ex, "Exception - DocumentAlertsWriter");
            }
            return result;
        }
    }
}
