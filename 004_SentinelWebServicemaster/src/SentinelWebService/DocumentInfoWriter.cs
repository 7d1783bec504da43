/*
 * Builds the member "DocumentInfo":{...} that describes the recognised document. Classification,
 * issuer, orientation, reader, size and timing properties are each serialized with JsonSerializer
 * under a fixed key, and the document type part comes from DocumentTypeWriter. It is a name-value
 * fragment, not a standalone object, so the event writers place it between commas inside their own
 * objects. Failures are caught and logged at Debug level rather than Error, so they show only when
 * the NLog configuration enables debug output.
 */
using CaldaVel.MiteTia.SDK.TransactionDocument;
using System;
using System.Text.Json;

namespace SentinelWebService
{
    internal class DocumentInfoWriter
    {
        public static string Write(DocumentInfo docInfo)
        {
            string result = "";
            try
            {
                // No leading comma is written, because the caller supplies the separator before
                // this fragment.
                result += "\"DocumentInfo\":";
                result += "{";
                {
                    result += "\"Class\":";
                    result += JsonSerializer.Serialize(docInfo.Class);

                    result += ",\"ClassName\":";
                    result += JsonSerializer.Serialize(docInfo.ClassName);

                    result += ",\"CompletionStatus\":";
                    result += JsonSerializer.Serialize(docInfo.CompletionStatus);

                    result += ",\"DocumentError\":";
                    result += JsonSerializer.Serialize(docInfo.DocumentError);

                    // Only a comma is written before DocumentTypeWriter's output, so that output
                    // has to supply its own key as well as its value.
                    result += ",";
                    result += DocumentTypeWriter.Write(docInfo.DocumentType);

                    result += ",\"ElapsedTime\":";
                    result += JsonSerializer.Serialize(docInfo.ElapsedTime);

                    result += ",\"Id\":";
                    result += JsonSerializer.Serialize(docInfo.Id);

                    result += ",\"IsGenericType\":";
                    result += JsonSerializer.Serialize(docInfo.IsGenericType);

                    result += ",\"Issue\":";
                    result += JsonSerializer.Serialize(docInfo.Issue);

                    result += ",\"IssuerCode\":";
                    result += JsonSerializer.Serialize(docInfo.IssuerCode);

                    result += ",\"IssuerName\":";
                    result += JsonSerializer.Serialize(docInfo.IssuerName);

                    result += ",\"KeesingCode\":";
                    result += JsonSerializer.Serialize(docInfo.KeesingCode);

                    result += ",\"Name\":";
                    result += JsonSerializer.Serialize(docInfo.Name);
                   
                    result += ",\"OrientationChanged\":";
                    result += JsonSerializer.Serialize(docInfo.OrientationChanged);

                    result += ",\"OrientationCorrection\":";
                    result += JsonSerializer.Serialize(docInfo.OrientationCorrection);

                    result += ",\"OrientationCorrectionBack\":";
                    result += JsonSerializer.Serialize(docInfo.OrientationCorrectionBack);


                    result += ",\"PresentationChanged\":";
                    result += JsonSerializer.Serialize(docInfo.PresentationChanged);

                    result += ",\"ReaderInfo\":";
                    result += JsonSerializer.Serialize(docInfo.ReaderInfo);

                    result += ",\"Result\":";
                    result += JsonSerializer.Serialize(docInfo.Result);

                    result += ",\"Size\":";
                    result += JsonSerializer.Serialize(docInfo.Size);

                    result += ",\"Source\":";
                    result += JsonSerializer.Serialize(docInfo.Source); 

                    result += ",\"StandardSize\":";
                    result += JsonSerializer.Serialize(docInfo.StandardSize);

                    result += ",\"Timestamp\":";
                    result += JsonSerializer.Serialize(docInfo.Timestamp);

                    result += ",\"TypeOfIssue\":";
                    result += JsonSerializer.Serialize(docInfo.TypeOfIssue);

                }
                // This brace closes the object opened after the "DocumentInfo" key. If an
                // exception occurs earlier, the returned string lacks it.
                result += "}"; // End DocumentInfo
            }
            catch (Exception ex)
            {
                // Log.Debug records this method as the caller, because Log reads the stack frame
                // two levels above its message builder.
                Log.Debug(ex, "DocumentInfoWriter - Exception ");
            }
            return result;
        }
    }
}
