/*
 * Decides whether a library document can match a scanned one, using the device class, the measured
 * physical size compared with standard reference sizes, pattern comparison, and machine-readable
 * zone (MRZ) detection and matching. Every method is static and uses only the fixed tuning values
 * below. Size scoring adds up the relative deviation on each axis, optionally squares it, applies
 * a per-format padding, and then compares the result with a minimum score. The MRZ checks retry in
 * the other light spectrum when nothing is found, and they walk up the library document's parent
 * chain to find an MRZ match classifier.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.Common.Imaging;

namespace CaldaVel.MiteTia.Platform.Engine
{
    class Classifier
    {
        /// <summary>
        /// Reference sizes as width and height in millimetres, used by IsDocumentSizeSupported.
        /// </summary>
        private static readonly SizeF ID1Size = new SizeF(85.6f, 54f);
        private static readonly SizeF ID2Size = new SizeF(99f, 70f);
        private static readonly SizeF ID3Size = new SizeF(125f, 88f);
        private static readonly SizeF LetterSize = new SizeF(215.9f, 279.4f);
        private static readonly SizeF CheckCurrencySize = new SizeF(127f, 63.5f);

        /// <summary>
        /// A size passes only when its score is strictly above m_MinimumScore. The paddings are
        /// added only for ID1, ID2 and ID3, so ID1 must fit more tightly and ID3 gets extra slack.
        /// </summary>
        private static double m_MinimumScore = 0.65;
        private static double m_PaddingScoreID1 = -0.11;
        private static double m_PaddingScoreID2 = 0.00;
        private static double m_PaddingScoreID3 = 0.12;
        /// <summary>
        /// When true, each relative deviation p becomes 1-(1-p)^2 = 2p-p^2, which nearly doubles
        /// small deviations.
        /// </summary>
        private static bool m_SquaredPenalties = true;

        public static bool IsDocumentSupportedOnDevice(DocumentReaderInfo device, Document document)
        {
            // TWAIN readers accept only documents whose library size is ID1; every other device
            // class accepts all documents.
            if (device.DeviceClass == "TwainReader")
            {
                if (document.Size != StandardSize.ID1)
                {
                    return false;
                }
            }

            return true;
        }

        public static bool IsDocumentSizeSupported(SizeF docSize, Document document)
        {
            SizeF size = SizeF.Empty;
            switch (document.Size)
            {
                case StandardSize.PlasticCard:
                case StandardSize.ID1:
                    // An ID1 or plastic card no larger than the ID1 size plus 2 in each dimension
                    // is accepted at once, however small. A larger one is scored against ID1, and
                    // a plastic card gets no padding there because only ID1 is adjusted.
                    if (docSize.Width <= ID1Size.Width + 2 && docSize.Height <= ID1Size.Height + 2)
                    {
                        return true;
                    }

                    size = ID1Size;
                    break;
                case StandardSize.ID2:
                    size = ID2Size;
                    break;
                case StandardSize.ID3:
                    size = ID3Size;
                    break;
                case StandardSize.Letter:
                    size = LetterSize;
                    break;
                case StandardSize.Check:
                    size = CheckCurrencySize;
                    break;
                case StandardSize.Custom:
                    // Custom is always accepted and Undefined never is. A size not listed here
                    // leaves the reference empty, so the score stays 1.0 and passes.
                    return true;
                case StandardSize.Undefined:
                    return false;
            }

            double result = 1.0;
            // Apply penalties
            if (!size.IsEmpty)
            {
                float ratio = size.Width / size.Height;
                float diffWidth = Math.Abs(docSize.Width - size.Width);
                float diffHeight = Math.Abs(docSize.Height - size.Height);
                float diffRatio = Math.Abs((docSize.Width / docSize.Height) - ratio);

                // Example: an ID2 reference of 99x70 measured as 105x70 gives a width penalty of
                // 6/99 = 0.061, squared to 0.117. The height penalty is 0, so the score is 0.883
                // plus 0 padding, which is above 0.65 and accepted.
                float penaltyWidth = diffWidth / size.Width;
                float penaltyHeight = diffHeight / size.Height;

                if (m_SquaredPenalties)
                {
                    penaltyWidth = 1 - ((1 - penaltyWidth) * (1 - penaltyWidth));
                    penaltyHeight = 1 - ((1 - penaltyHeight) * (1 - penaltyHeight));
                }

                result = 1.0 - penaltyWidth - penaltyHeight;

                switch (document.Size)
                {
                    case StandardSize.ID1:
                        result += m_PaddingScoreID1;
                        break;
                    case StandardSize.ID2:
                        result += m_PaddingScoreID2;
                        break;
                    case StandardSize.ID3:
                        result += m_PaddingScoreID3;
                        break;
                }
            }

            return result > m_MinimumScore;
        }

        public static IEnumerable<Candidate> ByDocumentPattern(DocumentPattern livePattern, Document document)
        {
            // Without a library pattern, no comparison runs and no candidate is produced.
            DocumentPatternResult patternResult = DocumentPatternResult.Empty;
            if (document.Pattern != null)
            {
                patternResult = livePattern.CompareUD(document.Pattern);
            }

            var result = patternResult.Result;
            // Up to two candidates can result: one for the upright score and one for the inverted
            // score when the comparison has one. Each is kept only if it reaches the pattern's
            // MatchThreshold, and an empty list means no match.
            var invertedResult = patternResult.HasInvertedResult ? patternResult.InvertedResult : 0d;

            var candidates = new List<Candidate>();
            if (document.Pattern != null && result >= document.Pattern.MatchThreshold)
            {
                candidates.Add(new Candidate(document) { Value = result, Inverted = false });
            }

            if (document.Pattern != null && invertedResult >= document.Pattern.MatchThreshold)
            {
                candidates.Add(new Candidate(document) { Value = invertedResult, Inverted = true });

            }

            return candidates;
        }

        /// <summary>
        /// Running the MRZ detection post classification.  If MRZ location is defined, document matches mrz location match.
        /// </summary>
        public static bool MrzPresent(IDocument document, Document libraryDocument, DocumentImage documentImage, CaldaVel.MiteTia.DocumentAudit.IAuditEntry audit)
        {
            var mrzLocation = MRZ.Locate(document, libraryDocument, documentImage, MRZLocationMethod.Default);
            if (mrzLocation.EntireMRZ.IsEmpty)
            {
                //look in IR
                var lighting = documentImage.Profile.Lighting.Spectrum == DocumentLighting.LightSpectrum.Visible
                                        ? DocumentLighting.LightSpectrum.Infrared
                                        : DocumentLighting.LightSpectrum.Visible;
                var irImage = document.GetImage(document.CurrentSide, new DocumentLighting(lighting));
                if (irImage != null)
                {
                    mrzLocation = MRZ.Locate(document, libraryDocument, irImage, MRZLocationMethod.Default);
                }
            }

            bool result = (!mrzLocation.EntireMRZ.IsEmpty);
            if (result)
            {
                // Only a found MRZ is written to the audit entry's Location property.
                audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.Location, mrzLocation.EntireMRZ);
            }

            return result;
        }

        /// <summary>
        /// Run the MRZ string comparison to a loaded reference if defined
        /// </summary>
        public static bool MrzMatch(IDocument document, Document libraryDocument, DocumentImage documentImage)
        {
            bool result = true; //if not specified then there is implied positive match (no negative match in the MRZ)

            // The classifier is looked up on this library document and then on its ancestors. If
            // none is found, true is returned and no audit entry is added.
            var mrzMatchClassifier = MrzMatchClassifier(libraryDocument);
            if (mrzMatchClassifier != null)
            {
                // A new classification audit entry is added for this run, and a candidate Result
                // above zero counts as a match.
                var candidate = mrzMatchClassifier.Classify(document, libraryDocument, documentImage, document.Audit.Add(CaldaVel.MiteTia.DocumentAudit.Audit.Classification, 1));
                result = candidate.Result > 0;
            }

            return result;
        }

        private static MRZMatchClassifier MrzMatchClassifier(Document libraryDocument)
        {
            MRZMatchClassifier result = null;

            // Only processors whose runtime type is exactly MRZMatchClassifier count, not
            // subclasses. When none is found, the search recurses to the parent and returns null
            // at a document without one.
            var classification = libraryDocument.Classifications.Where(c => c.Processor != null && c.Processor.Instance.GetType() == typeof(MRZMatchClassifier)).FirstOrDefault();
            if (classification == null && libraryDocument.Parent != null)
            {
                result = MrzMatchClassifier(libraryDocument.Parent);
            }
            else
            {
                result = classification == null ? null : classification.Processor.Instance as MRZMatchClassifier;
            }

            return result;
        }
    }
}
