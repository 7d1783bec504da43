/*
 * Builds the member fragment "DocumentField":{...} for one field. Each property is serialized
 * separately with JsonSerializer, and the field's references are appended through
 * DocumentObjectsWriter. Callers either wrap the fragment in braces or join it to sibling members
 * with a comma.
 */
using CaldaVel.MiteTia.SDK.TransactionDocument;
using System;
using System.Text.Json;

namespace SentinelWebService
{
    internal class DocumentFieldWriter
    {
        public static string Write(DocumentField docField)
        {
            string result = "";
            try
            {
                result = "\"DocumentField\":{";
                {
                    result += "\"DataSource\":";
                    result += JsonSerializer.Serialize(docField.DataSource);

                    result += ",\"Description\":";
                    result += JsonSerializer.Serialize(docField.Description);

                    result += ",\"DisplayName\":";
                    result += JsonSerializer.Serialize(docField.DisplayName);

                    result += ",\"Id\":";
                    result += JsonSerializer.Serialize(docField.Id);

                    result += ",\"Name\":";
                    result += JsonSerializer.Serialize(docField.Name);

                    result += ",\"RegionOfInterest\":";
                    result += JsonSerializer.Serialize(docField.RegionOfInterest);

                    result += ",\"Reliability\":";
                    result += JsonSerializer.Serialize(docField.Reliability);

                    result += ",\"Value\":";
                    // Serialize<object> makes JsonSerializer use the runtime type of Value, so
                    // whatever concrete type it holds is written. A null value becomes null.
                    result += JsonSerializer.Serialize<object>(docField.Value);

                    result += ",";
                    result += DocumentObjectsWriter.Write(docField.GetReferences());
                }
                result += "}";
            }
            catch (Exception ex)
            {
                // Errors are logged and the partial string is returned.
                Log.Error(ex, "Exception - DocumentFieldWriter");
            }
            return result;
        }
    }
}
