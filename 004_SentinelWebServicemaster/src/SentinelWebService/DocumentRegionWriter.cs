using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using System;
using System.Text.Json;

namespace SentinelWebService
{
    /// <summary>
    /// class that Writes the Document region
    /// </summary>
    class DocumentRegionWriter
    {
        /// <summary>
        /// Method that prepare Document Regioni String message
        /// </summary>
        /// <param name="docRegion">Document Region  reference that holds Document Region information</param>
        /// <returns></returns>
        public static string Write(DocumentRegion docRegion)
        {
            // Returns a bare "DocumentRegion": {...} member. Callers that put it in an array must
            // wrap it in braces themselves, as DocumentRegionsWriter does.
            string stringMessageRegion = "";

            try
            {
                //Document Object
                stringMessageRegion += "\"DocumentRegion\": {";

                //Document Image Bitmap
                stringMessageRegion += "\"Image-Bitmap\":";
                // The braces wrap the bitmap writer's output, which is therefore expected to be
                // object members without braces of their own.
                stringMessageRegion += "{";
                stringMessageRegion += DocumentImageBitmapWriter.Write(docRegion.Bitmap);
                stringMessageRegion += "}";

                //Document Element
                stringMessageRegion += ",\"Document Element\":";
                stringMessageRegion += JsonSerializer.Serialize(docRegion.DocumentElement);

                //DocumentObject properties
                stringMessageRegion += ",\"Id\":";
                stringMessageRegion += JsonSerializer.Serialize(docRegion.Id);
                stringMessageRegion += ",\"Name\":";
                stringMessageRegion += JsonSerializer.Serialize(docRegion.Name);

                //Document Rectangle
                stringMessageRegion += ",\"Rectangle\":";
                stringMessageRegion += JsonSerializer.Serialize(docRegion.Rectangle);


                //Object references
                stringMessageRegion += "," + DocumentObjectsWriter.Write(docRegion.GetReferences());

                stringMessageRegion += "}"; //End
            }
            catch (Exception e)
            {
                Log.Error(e, "Exception - DocumentRegionWriter");
            }

            return stringMessageRegion;
        }
    }
}
