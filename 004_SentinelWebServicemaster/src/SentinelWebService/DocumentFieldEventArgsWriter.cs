/*
 * Serializes a field event into {"DocumentFieldEventArgs":{...}}. It joins the DocumentInfoWriter
 * and DocumentFieldWriter member fragments with a comma and adds TransactionInfo and EventType
 * through JsonSerializer.
 */
using CaldaVel.MiteTia.SDK.Events;
using System;
using System.Text.Json;

namespace SentinelWebService
{
    internal class DocumentFieldEventArgsWriter
    {
        public static string Write(DocumentFieldEventArgs docField)
        {
            string result = "";
            try
            {
                result = "{\"DocumentFieldEventArgs\":{";
                result += DocumentInfoWriter.Write(docField.DocumentInfo);
                result += ", ";
                result += DocumentFieldWriter.Write(docField.Field);

                result += ",\"TransactionInfo\":";
                result += JsonSerializer.Serialize(docField.TransactionInfo);

                result += ",\"EventType\":";
                result += JsonSerializer.Serialize(docField.EventType);

                result += "}}";
            }
            catch (Exception ex)
            {
                // Exceptions are logged rather than rethrown, so the caller receives whatever was
                // appended before the failure.
                Log.Error(ex, "Exception - DocumentFieldEventArgsWriter");
            }
            return result;
        }
    }
}
