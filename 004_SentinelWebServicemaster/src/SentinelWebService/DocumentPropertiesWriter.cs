/*
 * Serializes a property collection into a "Properties" JSON fragment. It holds the collection's
 * Count and IsSynchronized values and an array of Name/Value objects, one per property, in
 * enumeration order. An exception is logged and the partially built text is returned.
 */
using CaldaVel.MiteTia.SDK.TransactionDocument;
using System;
using System.Text.Json;

namespace SentinelWebService
{
    /// <summary>
    /// Class that make document properties information
    /// </summary>
    class DocumentPropertiesWriter
    {
        /// <summary>
        /// Method that prepare document properties String message
        /// </summary>
        /// <param name="docProps">Document properties reference that holds Document properties information</param>
        /// <returns></returns>
        public static string Write(DocumentPropertyCollection docProps)
        {
            string stringMessageProperties = "";
            int idx = 0;

            try
            {
                stringMessageProperties += "\"Properties\": {";

                //Document Properties
                stringMessageProperties += "\"Count\":";
                stringMessageProperties += JsonSerializer.Serialize(docProps.Count);
                stringMessageProperties += ",\"IsSynchronized\":";
                stringMessageProperties += JsonSerializer.Serialize(docProps.IsSynchronized);
                // Consumers must read the array under this exact key string, character for
                // character, including everything between the quotes.
                stringMessageProperties += ",\"Properties-Array:\":";
                stringMessageProperties += "[";

                idx = 0;
                foreach (DocumentProperty p in docProps)
                {
                    stringMessageProperties += "{";
                    //Property name
                    stringMessageProperties += "\"Name\":";
                    stringMessageProperties += JsonSerializer.Serialize(p.Name);

                    stringMessageProperties += ",\"Value\":";
                    stringMessageProperties += JsonSerializer.Serialize(p.Value);

                    // Commas go between elements by comparing the running index with Count - 1.
                    // With 3 properties, idx 0 and 1 end with "}," and idx 2 ends with "}". An
                    // empty collection skips the loop and yields "[]".
                    if (idx < docProps.Count - 1)
                    {
                        stringMessageProperties += "},";
                    }
                    else
                    {
                        stringMessageProperties += "}";
                    }
                    idx++;
                }

                stringMessageProperties += "]}";
            }
            catch (Exception e)
            {
                Log.Error(e, "Exception - DocumentPropertiesWriter");
            }

            return stringMessageProperties;
        }
    }
}
