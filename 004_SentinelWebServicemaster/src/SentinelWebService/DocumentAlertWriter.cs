/*
 * Builds the JSON member "DocumentAlert": {...} for one alert. Each alert property is serialized
 * with JsonSerializer under a fixed key, and the alert's references are appended through
 * DocumentObjectsWriter. The result is a name-value fragment, not a standalone object, so
 * DocumentAlertEventArgsWriter and DocumentAlertsWriter place it inside their own braces. On an
 * exception the error is logged and the string built so far is returned.
 */
using CaldaVel.MiteTia.SDK.TransactionDocument;
using System;
using System.Text.Json;

namespace SentinelWebService
{
    internal class DocumentAlertWriter
    {
        public static string Write(DocumentAlert docAlert)
        {
            string result = "";
            try
            {
                result += "\"DocumentAlert\": {"; // DocumentAlert
                {
                    result += "\"Actions\":";
                    result += JsonSerializer.Serialize(docAlert.Actions);

                    result += ",\"Description\":";
                    result += JsonSerializer.Serialize(docAlert.Description);

                    result += ",\"DisplayName\":";
                    result += JsonSerializer.Serialize(docAlert.DisplayName);

                    result += ",\"Disposition\":";
                    result += JsonSerializer.Serialize(docAlert.Disposition);

                    result += ",\"DocumentElement\":";
                    result += JsonSerializer.Serialize(docAlert.DocumentElement);

                    result += ",\"Id\":";
                    result += JsonSerializer.Serialize(docAlert.Id);

                    result += ",\"Information\":";
                    result += JsonSerializer.Serialize(docAlert.Information);

                    result += ",\"Name\":";
                    result += JsonSerializer.Serialize(docAlert.Name);

                    result += ",\"Result\":";
                    result += JsonSerializer.Serialize(docAlert.Result);

                    // DocumentObjectsWriter emits "Reference-Array":[...] with no leading comma,
                    // so the comma that separates it from Result is written here.
                    result += ",";
                    result += DocumentObjectsWriter.Write(docAlert.GetReferences());
                }
                result += "}";
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Exception - DocumentAlertWriter");
            }
            return result;
        }
    }
}
