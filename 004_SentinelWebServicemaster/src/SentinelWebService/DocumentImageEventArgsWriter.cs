/*
 * Serializes an image event into {"DocumentImageEventArgs":{...}}. It joins DocumentImageWriter's
 * fragment, which carries the Base64 bitmap, and DocumentInfoWriter's fragment with a comma, then
 * adds TransactionInfo and EventType through JsonSerializer.
 */
using CaldaVel.MiteTia.SDK.Events;
using System;
using System.Text.Json;

namespace SentinelWebService
{
    internal class DocumentImageEventArgsWriter
    {
        public static string Write(DocumentImageEventArgs docEvent)
        {
            string result = "";
            try
            {
                result = "{\"DocumentImageEventArgs\":{";
                result += DocumentImageWriter.Write(docEvent.Image);
                result += ", ";
                result += DocumentInfoWriter.Write(docEvent.DocumentInfo);

                result += ",\"TransactionInfo\":";
                result += JsonSerializer.Serialize(docEvent.TransactionInfo);

                result += ",\"EventType\":";
                result += JsonSerializer.Serialize(docEvent.EventType);

                result += "}}";
            }
            catch (Exception ex)
            {
                // Exceptions are logged, and the partial string built so far is returned.
                Log.Error(ex, "Exception - DocumentImageEventArgsWriter");
            }
            return result;
        }
    }
}
