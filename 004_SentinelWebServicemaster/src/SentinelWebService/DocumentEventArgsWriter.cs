/*
 * Serializes a document event into {"DocumentEventArgs": {...}}. It embeds DocumentWriter's output
 * for the event's document, called with false as its second argument, followed by TransactionInfo
 * and EventType, which go through JsonSerializer.
 */
using CaldaVel.MiteTia.SDK.Events;
using System;
using System.Text.Json;
using static SentinelWebService.DocumentWriter;

namespace SentinelWebService
{
    internal class DocumentEventArgsWriter
    {
        public static string Write(DocumentEventArgs docEvent)
        {
            string result = "";
            try
            {
                result = "{\"DocumentEventArgs\": {";
                result += DocumentWriter.Write(docEvent.Document, false);

                result += ",\"TransactionInfo\":";
                result += JsonSerializer.Serialize(docEvent.TransactionInfo);

                result += ",\"EventType\":";
                result += JsonSerializer.Serialize(docEvent.EventType);

                result += "}}";
            }
            catch (Exception ex)
            {
                // On an exception the error is logged and the partly built string is returned.
                Log.Error(ex, "Exception - DocumentEventArgsWriter");
            }
            return result;
        }
    }
}
