/*
 * Builds a JSON fragment describing one document object: a "DocumentObject" key whose object holds
 * its Name and Id, followed by a nested section for each kind of reference the object has (alerts,
 * fields, images, regions), each produced by the matching collection writer. Each kind is fetched
 * with GetReferences by type and copied into a typed collection. A section is appended only when
 * at least one reference of that kind exists, so missing kinds leave no key at all. Any exception
 * is logged and the text built up to that point is returned, so a caller may receive unbalanced
 * text.
 */
using CaldaVel.MiteTia.SDK.TransactionDocument;
using System;
using System.Text.Json;

namespace SentinelWebService
{
    /// <summary>
    /// Class that make object information
    /// </summary>
    class DocumentObjectWriter
    {
        /// <summary>
        /// A method to create the DocumentObject message to send
        /// </summary>
        /// <param name="docObj">Document object reference that holds Document object information</param>
        /// <returns></returns>
        public static string Write(DocumentObject docObj)
        {
            // Starts empty so that, if the first step throws, the caller gets "" rather than null.
            string stringMessageObject = "";
            int idx = 0;

            try
            {
                // There is no leading brace: the result is a "key": {...} pair that the caller
                // embeds inside an enclosing object.
                stringMessageObject = "\"DocumentObject\": {";

                //Object
                stringMessageObject += "\"Name\":";
                // JsonSerializer adds the quotes and escaping for string values, so a name
                // containing quotes or backslashes does not break the surrounding text.
                stringMessageObject += JsonSerializer.Serialize(docObj.Name);
                stringMessageObject += ", \"Id\":";
                stringMessageObject += JsonSerializer.Serialize(docObj.Id);

                // Each item below is cast to DocumentAlert; an item of any other type would throw
                // InvalidCastException and end the build in the catch block.
                DocumentObjectCollection alerts = docObj.GetReferences(typeof(DocumentAlert));
                DocumentAlertCollection docAlerts = new DocumentAlertCollection();

                for (idx = 0; idx < alerts.Count; idx++)
                {
                    DocumentAlert temp = (DocumentAlert)alerts[idx];
                    docAlerts.Add(temp);
                }

                if (alerts.Count > 0)
                {
                    // The comma separates this section from the preceding pair. It is written only
                    // together with the section, so there is no dangling comma when no alerts
                    // exist.
                    stringMessageObject += ",";
                    stringMessageObject += DocumentAlertsWriter.Write(docAlerts);
                }

                DocumentObjectCollection fields = docObj.GetReferences(typeof(DocumentField));
                DocumentFieldCollection docFields = new DocumentFieldCollection();

                for (idx = 0; idx < fields.Count; idx++)
                {
                    DocumentField tempF = (DocumentField)fields[idx];
                    docFields.Add(tempF);
                }

                if (fields.Count > 0)
                {
                    stringMessageObject += ",";
                    stringMessageObject += DocumentFieldsWriter.Write(docFields);
                }

                DocumentObjectCollection images = docObj.GetReferences(typeof(DocumentImage));
                DocumentImageCollection docImages = new DocumentImageCollection();

                if (images.Count > 0)
                {
                    Log.Debug("There are  {0} images to the document", images.Count);
                }

                for (idx = 0; idx < images.Count; idx++)
                {
                    DocumentImage tempI = (DocumentImage)images[idx];
                    Log.Debug("Image name is:  {0} ", images[idx].Name);
                    docImages.Add(tempI);
                }

                if (images.Count > 0)
                {
                    stringMessageObject += ",";
                    stringMessageObject += DocumentImagesWriter.Write(docImages);
                }

                // Regions follow the same copy-then-write pattern as the kinds above. The order
                // alerts, fields, images, regions fixes the key order in the output.
                DocumentObjectCollection regions = docObj.GetReferences(typeof(DocumentRegion));
                DocumentRegionCollection docRegions = new DocumentRegionCollection();

                if (regions.Count > 0)
                {
                    Log.Debug("There are  {0} regions to the document", regions.Count);
                }

                for (idx = 0; idx < regions.Count; idx++)
                {
                    DocumentRegion temp = (DocumentRegion)regions[idx];
                    Log.Debug("Region name is:  {0} ", regions[idx].Name);
                    docRegions.Add(temp);
                }

                if (regions.Count > 0)
                {
                    stringMessageObject += ",";
                    stringMessageObject += DocumentRegionsWriter.Write(docRegions);
                }

                // Closes the object opened after the DocumentObject key.
                stringMessageObject +=  "}";
            }
            catch (Exception e)
            {
                // The message is not reset here, so callers get whatever was appended before the
                // exception.
                Log.Error(e, "Exception - DocumentObjectWriter");
            }

            return stringMessageObject;
        }
    }
}
