/*
 * Serializes an alert event into a JSON string of the form {"DocumentAlertEventArgs":{...}} by
 * joining strings. The alert and document-info parts come from DocumentAlertWriter and
 * DocumentInfoWriter, and TransactionInfo and EventType go through JsonSerializer.
 */
using CaldaVel.MiteTia.SDK.Events;
using System;
using System.Text.Json;

namespace SentinelWebService
{
    internal class DocumentAlertEventArgsWriter
    {
        public static string Write(DocumentAlertEventArgs docAlert)
        {
            string result = "";
            try
            {
                result = "{\"DocumentAlertEventArgs\":{";
                result += DocumentAlertWriter.Write(docAlert.Alert);
                // Both writers return bare "Name":{...} members rather than whole objects, so a
                // comma joins them inside this object's braces.
                result += ", ";
                result += DocumentInfoWriter.Write(docAlert.DocumentInfo);

                result += ",\"TransactionInfo\":";
                result += JsonSerializer.Serialize(docAlert.TransactionInfo);

                result += ",\"EventType\":";
                result += JsonSerializer.Serialize(docAlert.EventType);

                result += "}}";
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, and result is not reset, so the caller
                // gets whatever was appended before the failure.
                Log.Error(ex, "Exception - DocumentAlertEventArgsWriter");
            }
            return result;
        }
    }
}
