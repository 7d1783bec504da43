/*
 * Scores whether a document was identified as a specific, non-generic library type. When the
 * document's images with bitmaps cover more than one side, the front and back library documents
 * are judged separately; otherwise the single document type is used. The raw result is 1 or 0,
 * sometimes with an AlertsFound result, and a chi-squared scorer turns it into the z-scores.
 */
using System;
using System.Linq;
using System.Reflection;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;
using DocumentSide = CaldaVel.MiteTia.Common.DocumentSide;


namespace CaldaVel.MiteTia.Platform.Engine
{
    [System.Reflection.Obfuscation( Exclude = true )]
    internal sealed class ClassificationAuthenticator : Authenticator
    {
        public ClassificationAuthenticator( ISettingCollection settings )
            : base( settings )
        { }

        public override void Authenticate( IDocument document, DocumentAuthentication docAuth, IAuditEntry audit )
        {
            ChiSquaredScoringModelCalculator chiSquaredScoringModelCalculator = new ChiSquaredScoringModelCalculator( docAuth.LibraryAuthentication.Processor.Settings );

            // Counts distinct sides among the images that have a bitmap; images without one are
            // ignored.
            if( document.Document.Images.OfType<DocumentImage>().Where( i => i.Bitmap != null ).Select( i => i.Side ).Distinct().Count() > 1 )
            {
                // Some documents have images of both sides contained within a single document.
                // Unlike a normal dual-sided card that is a conglomerate of two capture documents.
                DocumentLibrary.Document frontDocument = document.GetLibraryDocument( DocumentSide.Front );
                DocumentLibrary.Document backDocument = document.GetLibraryDocument( DocumentSide.Back );

                bool frontSideIdentified = !frontDocument.IsUnknown && !frontDocument.IsGeneric;
                bool backSideIdentified = !backDocument.IsUnknown && !backDocument.IsGeneric;
                // True when an identified library document on either side reports itself as a
                // front side.
                bool sideIdentified =
                      ( frontSideIdentified && frontDocument.Side == DocumentSide.Front )
                    || ( backSideIdentified && backDocument.Side == DocumentSide.Front );

                // Example: a front identified as a front side with an unknown back gives a raw 1
                // with AlertsFound, while both sides unknown give 0.
                if( frontSideIdentified && backSideIdentified )
                {
                    docAuth.RawResult = 1f; // we expect both parts to be uniquely identified
                }
                else if( !sideIdentified )
                {
                    docAuth.RawResult = 0;
                }
                else
                {
                    docAuth.RawResult = 1;
                    docAuth.Result = AuthenticationResult.AlertsFound;
                }
            }
            else
            {
                DocumentLibrary.Document type = document.DocumentInfo.Type;

                bool isTypeIdentified = !type.IsUnknown && !type.IsGeneric;

                docAuth.RawResult = isTypeIdentified ? 1f : 0;
            }

            // Reliability is fixed at 1 here rather than taken from the base class.
            docAuth.Reliability = 1;
            // The raw 0 or 1 is scored with a resolution of 0, and the second call asks for the
            // normalized form.
            docAuth.ZScore = chiSquaredScoringModelCalculator.CalculateZScore(
                  docAuth.RawResult
                , 0
                , document.DeviceInfo
                , isNormalized: false );

            docAuth.NormalizedZScore = chiSquaredScoringModelCalculator.CalculateZScore(
                  docAuth.RawResult
                , 0
                , document.DeviceInfo
                , isNormalized: true );
        }
    }
}
