/*
 * Writes an image collection as "Images": {"Count":n,"IsSynchronized":b,"Image-Array":[...]}. Each
 * image goes to DocumentImageWriter, so every entry includes its Base64 bitmap.
 */
using CaldaVel.MiteTia.SDK.TransactionDocument;
using System;
using System.Text.Json;

namespace SentinelWebService
{
    internal class DocumentImagesWriter
    {
        public static string Write(DocumentImageCollection docImages)
        {
            string result = "";
            int idx = 0;
            try
            {
                result += "\"Images\": {";
                {

                    result += "\"Count\":";
                    result += JsonSerializer.Serialize(docImages.Count);

                    result += ",\"IsSynchronized\":";
                    result += JsonSerializer.Serialize(docImages.IsSynchronized);

                    result += ",\"Image-Array\":";
                    result += "[";
                    idx = 0;
                    foreach (CaldaVel.MiteTia.SDK.TransactionDocument.DocumentImage docImage in docImages)
                    {
                        result += "{"; // Image
                        result += DocumentImageWriter.Write(docImage);
                        // The entry at index Count - 1 closes with "}" and every earlier one
                        // closes with "},". With Count 2 that gives [{...},{...}], and an empty
                        // collection gives [].
                        if (idx == docImages.Count - 1)
                        {
                            result += "}";  // End Image
                        }
                        else
                        {
                            result += "},";  // End Image
                        }
                        idx++;
                    }
                    result += "]}";
                }
            }
            catch (Exception ex)
            {
                // On failure the error is logged and the unfinished string, without its closing
                // brackets, is returned.
                Log.Error(ex, "Exception - DocumentImagesWriter");
            }
            return result;
        }
    }
}
