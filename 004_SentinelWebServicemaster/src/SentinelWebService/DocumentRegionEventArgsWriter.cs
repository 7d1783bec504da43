/*
 * Turns a region event into a standalone JSON object, {"DocumentRegionEventArgs":{...}}. It
 * contains the document info section, the region section, and the serialized TransactionInfo and
 * EventType. On an exception it logs and returns whatever was built so far.
 */
using CaldaVel.MiteTia.SDK.Events;
using System;
using System.Text.Json;

namespace SentinelWebService
{
    /// <summary>
    /// class that make DocumentRegionEventArgsWriter information
    /// </summary>
    class DocumentRegionEventArgsWriter
    {
        /// <summary>
        /// Method that prepare DocumentRegionEventArgsWriter String message
        /// </summary>
        /// <param name="docRegion">DocumentRegion refrence that holds DocumentRegionEventArgsWriter information</param>
        /// <returns></returns>
        public static string Write(DocumentRegionEventArgs docRegion)
        {
            string stringMessageDocRegion = "";

            try
            {
                // Unlike the fragment writers, this opens an extra outer brace so the result is a
                // complete object; the closing "}}" at the end matches both braces.
                stringMessageDocRegion = "{\"DocumentRegionEventArgs\":{";

                stringMessageDocRegion += DocumentInfoWriter.Write(docRegion.DocumentInfo);

                // The info and region writers each return a bare "key": {...} pair, so the
                // separating comma has to be written here.
                stringMessageDocRegion += ",";

                stringMessageDocRegion += DocumentRegionWriter.Write(docRegion.Region);

                //Transaction Information
                stringMessageDocRegion += ",\"TransactionInfo\":";
                stringMessageDocRegion += JsonSerializer.Serialize(docRegion.TransactionInfo);

                //Event Type
                stringMessageDocRegion += ",\"EventType\":";
                stringMessageDocRegion += JsonSerializer.Serialize(docRegion.EventType);

                stringMessageDocRegion += "}}";
            }
            catch (Exception e)
            {
                Log.Error(e, "Exception - DocumentRegionEventArgsWriter");
            }

            return stringMessageDocRegion;
        }
    }
}
