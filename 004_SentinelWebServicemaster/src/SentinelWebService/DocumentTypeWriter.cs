/*
 * Serializes a document type into a "DocumentType": {...} fragment. The fragment holds a fixed
 * list of classification, issuer and identity properties, each passed through JsonSerializer.
 * These are followed by the type's object references when it has any, rendered by
 * DocumentObjectsWriter. As in the other writers, an exception is logged and the text built up to
 * that point is returned, which may then be incomplete.
 */
using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using System;
using System.Text.Json;

namespace SentinelWebService
{
    /// <summary>
    /// class that Write the document type
    /// </summary>
    class DocumentTypeWriter
    {
        /// <summary>
        /// Method to prepare Document Type String Message
        /// </summary>
        /// <param name="docType">Document Type reference that holds document type information</param>
        /// <returns></returns>
        public static string Write(DocumentType docType)
        {
            string stringMessageDocumentType = "";

            try
            {
                // The fragment has no enclosing braces, so the caller must place it inside an
                // object and supply any comma before it.
                stringMessageDocumentType += "\"DocumentType\":";
                stringMessageDocumentType += "{";

                stringMessageDocumentType += "\"Class\":";
                // Every value goes through JsonSerializer, so strings come out quoted and escaped
                // and null values come out as JSON null.
                stringMessageDocumentType += JsonSerializer.Serialize(docType.Class);

                stringMessageDocumentType += ",\"ClassCode\":";
                stringMessageDocumentType += JsonSerializer.Serialize(docType.ClassCode);

                stringMessageDocumentType += ",\"ClassName\":";
                stringMessageDocumentType += JsonSerializer.Serialize(docType.ClassName);

                stringMessageDocumentType += ",\"CountryCode\":";
                stringMessageDocumentType += JsonSerializer.Serialize(docType.CountryCode);

                stringMessageDocumentType += ",\"Guid\":";
                stringMessageDocumentType += JsonSerializer.Serialize(docType.Guid);

                //DocumentObject properties
                stringMessageDocumentType += ",\"Id\":";
                stringMessageDocumentType += JsonSerializer.Serialize(docType.Id);

                stringMessageDocumentType += ",\"IsGenericType\":";
                stringMessageDocumentType += JsonSerializer.Serialize(docType.IsGenericType);

                stringMessageDocumentType += ",\"Issue\":";
                stringMessageDocumentType += JsonSerializer.Serialize(docType.Issue);

                stringMessageDocumentType += ",\"IssuerCode\":";
                stringMessageDocumentType += JsonSerializer.Serialize(docType.IssuerCode);

                stringMessageDocumentType += ",\"IssuerName\":";
                stringMessageDocumentType += JsonSerializer.Serialize(docType.IssuerName);

                stringMessageDocumentType += ",\"IssuerType\":";
                stringMessageDocumentType += JsonSerializer.Serialize(docType.IssuerType);

                stringMessageDocumentType += ",\"KeesingCode\":";
                stringMessageDocumentType += JsonSerializer.Serialize(docType.KeesingCode);

                stringMessageDocumentType += ",\"Name\":";
                stringMessageDocumentType += JsonSerializer.Serialize(docType.Name);

                stringMessageDocumentType += ",\"TypeOfIssue\":";
                stringMessageDocumentType += JsonSerializer.Serialize(docType.TypeOfIssue);

                //Object references
                if (docType.GetReferences().Count > 0)
                {
                    // The comma is written only together with the references, so an empty
                    // reference list leaves no trailing comma. GetReferences is called once for
                    // the count test and again to obtain the collection that is written.
                    stringMessageDocumentType += ",";
                    stringMessageDocumentType += DocumentObjectsWriter.Write(docType.GetReferences());
                }

                // Closes the brace opened after the DocumentType key.
                stringMessageDocumentType += "}";
            }
            catch (Exception e)
            {
                // Nothing is reset on failure, so the returned text can stop partway through a
                // property.
                Log.Error(e, "Exception - DocumentTypeWriter");
            }

            return stringMessageDocumentType;
        }
    }
}
