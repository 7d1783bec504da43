using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using System;
using System.Text.Json;

namespace SentinelWebService
{
    /// <summary>
    /// Document writer class
    /// </summary>
    class DocumentWriter
    {

        /// <summary>
        /// A method to create the Document message to send
        /// </summary>
        /// <param name="doc">Document reference that holds Document information</param>
        /// <param name="addStartParenthes">If addStartParenthes is false the csv message will be without the {Document {}} in the message</param>
        /// <returns></returns>
        public static string Write(Document doc, bool addStartParenthes = true)
        {
            // A null document returns "" before any brace is written, so the caller receives no
            // partial object.
            string stringMessage = "";

            try
            {
                if (doc==null)
                {
                    Log.Debug("DocumentWriter - The document to write has no information");
                    return stringMessage;
                }

                // With addStartParenthes the result is a full object {"Document": {...}}. Without
                // it, the result is a bare member meant for embedding in an enclosing object. The
                // closing braces below must match this choice.
                if (addStartParenthes)
                {
                    stringMessage = "{\"Document\": {";
                }
                else
                {
                    stringMessage = "\"Document\": {";
                }

                stringMessage += DocumentInfoWriter.Write(doc.DocumentInfo);

                stringMessage += ",\"ClassificationDetails\":";
                stringMessage += JsonSerializer.Serialize(doc.ClassificationDetails);
                // The sub-writers return members without separators, so every comma between them
                // is added here.
                stringMessage += ",";

                stringMessage += DocumentPropertiesWriter.Write(doc.Properties);

                //Document Images

                stringMessage += ",";
                stringMessage += DocumentImagesWriter.Write(doc.Images);

                //Document Regions
                stringMessage += ",";
                stringMessage += DocumentRegionsWriter.Write(doc.Regions);

                //Document Fields
                stringMessage += ",";
                stringMessage += DocumentFieldsWriter.Write(doc.Fields);

                //Document Alerts
                stringMessage += ",";
                stringMessage += DocumentAlertsWriter.Write(doc.Alerts);

                stringMessage += ",\"IsSampleAvailable\":";
                stringMessage += JsonSerializer.Serialize(doc.IsSampleAvailable);

                // Mirrors the opening choice: two braces close both the wrapper and Document, one
                // brace closes Document only.
                if (addStartParenthes)
                {
                    stringMessage += "}}"; //End
                }
                else
                {
                    stringMessage += "}"; //End
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Exception - DocumentWriter");
            }

            return stringMessage;
        }     
    }
}
