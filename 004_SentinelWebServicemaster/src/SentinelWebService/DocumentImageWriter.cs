/*
 * Builds the member "DocumentImage": {...} for one document image. It starts with the Bitmap
 * fragment from DocumentImageBitmapWriter, then adds the image's capture, lighting, naming and
 * side properties and its references.
 */
using CaldaVel.MiteTia.SDK.TransactionDocument;
using System;
using System.Text.Json;

namespace SentinelWebService
{
    internal class DocumentImageWriter
    {
        public static string Write(DocumentImage image)
        {
            string result = "";
            try
            {
                result = "\"DocumentImage\": {";
                {

                    // No comma comes before this because it is the first member.
                    // DocumentImageBitmapWriter does not catch serialization errors, so they land
                    // in this method's catch.
                    result += DocumentImageBitmapWriter.Write(image.Bitmap);

                    result += ",\"CaptureSettings\":";
                    result += JsonSerializer.Serialize(image.CaptureSettings);

                    result += ",\"Id\":";
                    result += JsonSerializer.Serialize(image.Id);

                    result += ",\"Lighting\":";
                    result += JsonSerializer.Serialize(image.Lighting);

                    result += ",\"Name\":";
                    result += JsonSerializer.Serialize(image.Name);

                    result += ",\"Side\":";
                    result += JsonSerializer.Serialize(image.Side);

                    // The comma separates Side from the "Reference-Array" member, which
                    // DocumentObjectsWriter writes without one.
                    result += ",";
                    result += DocumentObjectsWriter.Write(image.GetReferences());

                }
                result += "}";
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Exception - DocumentImageWriter");
            }
            return result;
        }
    }
}
