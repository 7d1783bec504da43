namespace CaldaVel.MiteTia.Platform.Engine
{
    using System;
    using System.Reflection;
    using CaldaVel.Common;
    using CaldaVel.MiteTia.Common;
    using CaldaVel.MiteTia.DocumentAudit;
    using CaldaVel.MiteTia.DocumentLibrary;

    /// <summary>
    /// This class determines whether the barcode has been read and produces either
    /// an Attention or an Authentic result, depending on the success of this operation.
    /// </summary>
    [Obfuscation(Exclude = true)]
    sealed class BarcodeReadAuthenticator : Authenticator
    {
        public BarcodeReadAuthenticator(ISettingCollection settings)
            : base(settings)
        { }

        /// <summary>
        /// This class determines whether the barcode has been read and produces either
        /// an Attention or an Authentic result, depending on the success of this operation.
        /// </summary>
        /// <param name="document">The document to authenticate.</param>
        /// <param name="documentAuthentication">Instance to contain the results of the authentication.</param>
        /// <param name="audit">Audit into which to record the results of the test.</param>
        public override void Authenticate(IDocument document, DocumentAuthentication documentAuthentication, IAuditEntry audit)
        {
            documentAuthentication.Reliability = this.Reliability;
            documentAuthentication.Skipped = true;

            // Only the first side whose document type expects a barcode sets the result, and later
            // sides are ignored. If no side expects one, Result keeps the value it had on entry.
            foreach (DocumentSide side in Enum.GetValues(typeof(DocumentSide)))
            {
                Document libraryDocument = document.GetLibraryDocument(side);
                BarcodeInfo barcodeInfo = BarcodeInfo.GetBarcodeInfo(document, libraryDocument);
                Log.Debug("BarcodeReadAuthenticator: present={0}, read={1}", barcodeInfo.DocumentTypeBarcodePresent, barcodeInfo.BarcodeRead);
                if (barcodeInfo.DocumentTypeBarcodePresent == true)
                {
                    // RawResult is 1.0 whether or not the barcode was read. Only Result tells an
                    // unread barcode (Attention) apart from a read one (Authentic).
                    documentAuthentication.RawResult = 1.0f;
                    documentAuthentication.Result = barcodeInfo.BarcodeRead == true ? CaldaVel.MiteTia.SDK.TransactionDocument.AuthenticationResult.Authentic : CaldaVel.MiteTia.SDK.TransactionDocument.AuthenticationResult.Attention;
                    break;
                }
            }

            Log.Debug("BarcodeReadAuthenticator: result={0}", documentAuthentication.Result.ToString());
        }
    }
}
