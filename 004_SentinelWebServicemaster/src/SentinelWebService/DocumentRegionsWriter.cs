/*
 * Serializes a region collection into a "Regions" JSON fragment with Count, IsSynchronized and a
 * Region-Array. Each element of the array is an object wrapping the output of
 * DocumentRegionWriter. An exception is logged and the partial text is returned.
 */
using CaldaVel.MiteTia.SDK.TransactionDocument;
using System;
using System.Text.Json;

namespace SentinelWebService
{
    /// <summary>
    /// class that Writes the Document region collection
    /// </summary>
    class DocumentRegionsWriter
    {

        /// <summary>
        /// Method that prepare Document Region collection String message
        /// </summary>
        /// <param name="docRegions">Document Region collection reference that holds Document Regions information</param>
        /// <returns></returns>
        public static string Write(DocumentRegionCollection docRegions)
        {
            string stringMessageDocRegions = "";
            int idx = 0;

            try
            {
                stringMessageDocRegions += "\"Regions\": {";

                //Document Regions
                stringMessageDocRegions += "\"Count\":";
                stringMessageDocRegions += JsonSerializer.Serialize(docRegions.Count);
                stringMessageDocRegions += ",\"IsSynchronized\":";
                stringMessageDocRegions += JsonSerializer.Serialize(docRegions.IsSynchronized);
                stringMessageDocRegions += ",\"Region-Array\":";
                stringMessageDocRegions += "[";

                idx = 0;
                foreach (DocumentRegion region in docRegions)
                {
                    // DocumentRegionWriter returns a bare "DocumentRegion": {...} pair, so the
                    // braces added here make each array element an object.
                    stringMessageDocRegions += "{";
                    stringMessageDocRegions += DocumentRegionWriter.Write(region);

                    // The last element is found by comparing the index with Count. With 2 regions,
                    // idx 0 gets "}," and idx 1 gets "}". With no regions, the array is "[]".
                    if (idx == (docRegions.Count - 1))
                    {
                        stringMessageDocRegions += "}";
                    }
                    else
                    {
                        stringMessageDocRegions += "},";
                    }

                    idx++;
                }
                stringMessageDocRegions += "]}";
            }
            catch (Exception e)
            {
                Log.Error(e, "Exception - DocumentRegionsWriter");
            }

            return stringMessageDocRegions;
        }
    }
}
