/*
 * Checks every document side for a barcode that the document type expects, that was read and that
 * follows the AAMVA standard; the first such side decides the result and ends the loop. A parsed
 * and valid barcode gives Authentic with a raw result of 1, and a parsed but invalid one gives
 * Suspect with 0. An unparsed barcode halves the reliability and gives Suspect, with a scoring
 * percentage of 0.5. When no side qualifies, Skipped stays set and the Result is left unchanged. Z
 * scores are computed in every case, with a resolution of 0.
 */
namespace CaldaVel.MiteTia.Platform.Engine
{
    using System;
    using System.Reflection;
    using CaldaVel.Common;
    using CaldaVel.MiteTia.Common;
    using CaldaVel.MiteTia.DocumentAudit;
    using CaldaVel.MiteTia.DocumentLibrary;

    /// <summary>
    /// Validates the specific numbers and/or letters encoded into a barcode.
    /// </summary>
    [Obfuscation(Exclude = true)]
    sealed class BarcodeContentAuthenticator : Authenticator
    {
        public BarcodeContentAuthenticator(ISettingCollection settings)
            : base(settings)
        { }

        /// <summary>
        /// Validates the specific numbers and/or letters encoded into a barcode.
        /// </summary>
        /// <param name="document">The document to authenticate.</param>
        /// <param name="documentAuthentication">Instance to contain the results of the authentication.</param>
        /// <param name="audit">Audit into which to record the results of the test.</param>
        public override void Authenticate(IDocument document, DocumentAuthentication documentAuthentication, IAuditEntry audit)
        {
            documentAuthentication.Reliability = this.Reliability;
            // Skipped is set before the loop, and this method never sets it back to false.
            documentAuthentication.Skipped = true;

            double percentage = 0;

            // Sides are tried in the declaration order of the DocumentSide enum.
            foreach (DocumentSide side in Enum.GetValues(typeof(DocumentSide)))
            {
                Document libraryDocument = document.GetLibraryDocument(side);
                BarcodeInfo barcodeInfo = BarcodeInfo.GetBarcodeInfo(document, libraryDocument);
                Log.Debug("BarcodeContentAuthenticator: present={0}, aamva={1}, parsed={2}, valid={3}", barcodeInfo.DocumentTypeBarcodePresent, barcodeInfo.DocumentTypeBarcodeAamvaStandard, barcodeInfo.BarcodeParsed, barcodeInfo.BarcodeValid);

                if (barcodeInfo.DocumentTypeBarcodePresent == true && barcodeInfo.BarcodeRead == true && barcodeInfo.DocumentTypeBarcodeAamvaStandard == true)
                {
                    if (barcodeInfo.BarcodeParsed == true)
                    {
                        documentAuthentication.RawResult = barcodeInfo.BarcodeValid ? 1.0f : 0.0f;
                        percentage = barcodeInfo.BarcodeValid ? 1.0 : 0.0;
                        documentAuthentication.Result = barcodeInfo.BarcodeValid ? CaldaVel.MiteTia.SDK.TransactionDocument.AuthenticationResult.Authentic : CaldaVel.MiteTia.SDK.TransactionDocument.AuthenticationResult.Suspect;
                        break;
                    }
                    else
                    {
                        // For example, a reliability of 0.8 becomes 0.4 when the barcode was read
                        // but could not be parsed.
                        documentAuthentication.Reliability *= 0.5f;
                        documentAuthentication.RawResult = 0.0f;
                        documentAuthentication.Result = CaldaVel.MiteTia.SDK.TransactionDocument.AuthenticationResult.Suspect;
                        percentage = 0.5;
                        break;
                    }
                }
            }

            // When no side qualified, percentage is still 0 at this point, so the Z scores are
            // computed for 0.
            ChiSquaredScoringModelCalculator scorer = new ChiSquaredScoringModelCalculator(documentAuthentication.LibraryAuthentication.Processor.Settings);
            // no resolution available
            documentAuthentication.ZScore = scorer.CalculateZScore(percentage, 0, document.DeviceInfo);
            documentAuthentication.NormalizedZScore = scorer.CalculateZScore(percentage, 0, document.DeviceInfo, true);

            Log.Debug("BarcodeContentAuthenticator: result={0}", documentAuthentication.Result.ToString());
        }
    }
}
