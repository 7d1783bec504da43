using System;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Implements a <see cref="IClassifier"/> that performs a match
    /// for the presence of the MRZ.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class MRZMatchClassifier : IDisposable, IClassifier
    {
        private RSOcrExtractor m_RSOcrExtractor;
        private RSOcrExtractorInfo m_RSSettings;

        private PcrExtractor m_PcrExtractor;
        private PCRExtractorInfo m_PCRSettings;

        private Processor m_Processor;
        private MRZLocationMethod m_MRZLocationMethod;

        // Methods

        /// <summary>
        /// Initializes the classifer object and generates the MRZ module if needed.
        /// </summary>
        /// <param name="settings">The <see cref="ISettingCollection"/> containing
        /// the parameters to this classifier.</param>
        /// <exception cref="ArgumentException">If a required setting is missing.</exception>
        public MRZMatchClassifier(ISettingCollection settings)
        {
            // Load and store parameters
            if (settings != null)
            {
                // The current field value, the enum default, is the fallback, so a missing
                // "MRZLocationMethod" keeps that default.
                m_MRZLocationMethod = settings.Get<MRZLocationMethod>("MRZLocationMethod", m_MRZLocationMethod);
                m_RSOcrExtractor = new RSOcrExtractor(settings.Get<ISettingCollection>("rsExtractorConfiguration"));
                // Only the two pcr entries pass an explicit null fallback. The rs entries and
                // "imageProcess" are fetched without one.
                m_PcrExtractor = new PcrExtractor(settings.Get<ISettingCollection>("pcrExtractorConfiguration", null));
                m_PCRSettings = new PCRExtractorInfo(settings.Get<ISettingCollection>("pcrSettings", null));
                m_RSSettings = new RSOcrExtractorInfo(settings.Get<ISettingCollection>("rsSettings"));

                ISettingCollection imageProcess = settings.Get<ISettingCollection>("imageProcess");
                // "processor" is read from the nested "imageProcess" collection, not from the
                // top-level settings.
                m_Processor = imageProcess.Get<Processor>("processor");

            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="MRZMatchClassifier"/> class.
        /// </summary>
        ~MRZMatchClassifier()
        {
            Dispose(false);
        }

        #region IClassifier Members

        /// <summary>
        /// Releases the unmanaged resources used by this object.
        /// </summary>
        /// <remarks>After this method has been called, the object must not be used again.</remarks>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Executes this process on a document.
        /// </summary>
        /// <param name="document">The document context to process.</param>
        /// <param name="libraryDocument">Library Document to use.</param>
        /// <param name="audit">Container for the audit log entry associated with this processor.</param>
        /// <returns>The classifier's assesment of the image that was processed.</returns>
        public ClassifierResult Classify(IDocument document, Document libraryDocument, CaldaVel.MiteTia.DocumentAudit.IAuditEntry audit)
        {
            // Both the visible and the infrared profile of the current side are offered. The
            // profile that comes back decides which lighting's image is classified.
            DocumentCaptureProfile[] profiles = new DocumentCaptureProfile[2];
            profiles[0] = new DocumentCaptureProfile(document.CurrentSide, new DocumentLighting(DocumentLighting.LightSpectrum.Visible));
            profiles[1] = new DocumentCaptureProfile(document.CurrentSide, new DocumentLighting(DocumentLighting.LightSpectrum.Infrared));
            DocumentCaptureProfile p = document.WaitForFirstAvailableImage(profiles);
            DocumentImage image = document.GetImage(document.CurrentSide, p.Lighting);
            return Classify(document, libraryDocument, image, audit);
        }

        /// <summary>
        /// Executes this processor using a document image.
        /// </summary>
        /// <param name="document">The document context to process.</param>
        /// <param name="documentImage">The image to process.</param>
        /// <param name="libraryDocument">Library Document to use</param>
        /// <param name="audit">Container for the audit log entry associated with this processor.</param>
        /// <returns>The classifier's assesment of the image that was processed.</returns>
        public ClassifierResult Classify(IDocument document, Document libraryDocument, DocumentImage documentImage, CaldaVel.MiteTia.DocumentAudit.IAuditEntry audit)
        {
            DocumentRegionText dr = MRZ.ExtractTypeAndCountry(document, libraryDocument, documentImage, m_PcrExtractor, m_PCRSettings, m_RSOcrExtractor, m_RSSettings, m_Processor, m_MRZLocationMethod);

            // An absent or empty read returns ClassifierResult.Empty rather than a zero score.
            // This keeps "no MRZ read" distinct from "MRZ read but not matching".
            if (dr != null && dr.Text != null && dr.Text.Length > 0)
            {
                MRZParser mrzParser = new MRZParser();
                // Only Row1 is filled from the extracted type-and-country text. StateCode and
                // DocClassCode are read from the parse of that row.
                mrzParser.Row1 = dr.Text;
                mrzParser.Parse();

                double score = 0;
                // Score is 0.5 when the library document defines no MRZ at all. It is 1 when both
                // country and type match, and otherwise stays 0.
                if (libraryDocument.MrzType == MrzStandard.NoMrz)
                {
                    score = 0.5;
                }
                else if (MatchMRZCountry(mrzParser.StateCode, libraryDocument) && MatchMRZType(mrzParser.DocClassCode, libraryDocument.ClassCode))
                {
                    score = 1;
                }

                return new ClassifierResult(score);
            }

            return ClassifierResult.Empty;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Releases the unmanaged resources used by this object.
        /// </summary>
        /// <param name="disposing">If set to <c>true</c> the object is being disposed; otherwise <c>false</c>.</param>
        private void Dispose(bool disposing)
        {
            // Nulling each extractor after disposing it makes a second Dispose, or the finalizer
            // after Dispose, do nothing further.
            if (m_RSOcrExtractor != null) { m_RSOcrExtractor.Dispose(); m_RSOcrExtractor = null; }
            if (m_PcrExtractor != null) { m_PcrExtractor.Dispose(); m_PcrExtractor = null; }
        }

        /// <summary>
        /// Match rules: an empty reference matches any type. "#I" accepts a first letter of A, C or
        /// I, and "#P" accepts A, C, I, P, T or V. Any other '#' code never matches. A one-letter
        /// reference compares only the first letter; a longer one needs exact, case-sensitive
        /// equality. Example: "#I" matches "CR", "P" matches "PO", "PO" does not match "P&lt;".
        /// </summary>
        private static bool MatchMRZType(string matchType, string reference)
        {
            if (String.IsNullOrEmpty(reference))
            {
                return true;
            }

            bool match = false;
            const string iType = @"ACI";
            const string pType = @"ACIPTV";

            if (reference[0] == '#')
            {
                switch (reference[1])
                {
                    case ('I'):
                        match = iType.IndexOf(matchType[0]) >= 0;
                        break;
                    case ('P'):
                        match = pType.IndexOf(matchType[0]) >= 0;
                        break;
                }
            }
            else if (reference.Length == 1)
            {
                match = reference[0] == matchType[0];
            }
            else
            {
                match = reference == matchType;
            }

            return match;
        }

        /// <summary>
        /// No issuer, or an empty issuer code, accepts any country. Otherwise the read code must
        /// equal the issuer code or one of its alternate codes, compared case-sensitively.
        /// </summary>
        private static bool MatchMRZCountry(string countryCode, Document libraryDocument)
        {
            if (libraryDocument.Issuer == null || string.IsNullOrEmpty(libraryDocument.Issuer.Code))
            {
                return true;
            }

            if (countryCode == libraryDocument.Issuer.Code) { return true; }

            if (libraryDocument.Issuer != null)
            {
                foreach (string code in libraryDocument.Issuer.AlternateCodes)
                {

                    if (code == countryCode) { return true; }
                }
            }

            return false;
        }

        #endregion
    }
}
