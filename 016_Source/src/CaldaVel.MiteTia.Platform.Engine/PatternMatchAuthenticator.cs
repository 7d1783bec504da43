using System;
using System.Drawing;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Processor that executes pattern match tests on a document region.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class PatternMatchAuthenticator : Authenticator 
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PatternMatchAuthenticator"/> class.
        /// </summary>
        /// <param name="settings">The <see cref="ISettingCollection"/> containing
        /// any process-specific settings, or <see langword="null"/> if there are none.</param>
        /// <exception cref="ArgumentException">If a required property is missing from the settings.</exception>
        public PatternMatchAuthenticator(ISettingCollection settings)
            : base(settings)
        { 
        }

        /// <summary>
        /// Performs authentication.
        /// </summary>
        /// <param name="document">The <see cref="IDocument"/> to authenticate.</param>
        /// <param name="docAuth">The <see cref="DocumentAuthentication"/> containing the current result, which will be updated
        /// by this method.</param>
        /// <param name="audit">Container for the audit log entry associated with this processor.</param>
        /// <remarks>This method may update the result of the processing and store it in the
        /// <paramref name="docAuth"/>. It may also create images and record them in the <paramref name="document"/>.
        /// Data exchange with the client application is accomplished only through the <paramref name="document"/> object.
        /// <para>The <paramref name="document"/> and <paramref name="docAuth"/> arguments must not be null. They may be
        /// of the client's own implementation. In particular, this allows the <paramref name="document"/>
        /// to be persistent throughout the lifetime of an operation.</para></remarks>
        public override void Authenticate(IDocument document, DocumentAuthentication docAuth, CaldaVel.MiteTia.DocumentAudit.IAuditEntry audit)
        {
            var patternInfo = new PatternMatcherInfo(docAuth.LibraryAuthentication.Processor.Settings);
            // The resolution gate applies only to a processor named exactly "Conditional Pattern
            // Match Authenticator". The comparison is case-sensitive, so a renamed processor
            // always goes straight to matching.
            if (docAuth.LibraryAuthentication.Processor.Name == "Conditional Pattern Match Authenticator")
            {
                //For CPM this will skip this authenticator based on document resolution
                if (patternInfo.MinResolution > 0 || patternInfo.MaxResolution > 0)
                {
                    // If the region is absent, the gate is passed and matching goes ahead.
                    DocumentRegion dr = document.GetRegion(patternInfo.Region);
                    if (dr != null)
                    {
                        // Horizontal resolution is rounded to the nearest dpi, so 299.6 gives 300.
                        // A zero limit disables that bound: with min 300 and max 0, only images
                        // under 300 dpi are skipped.
                        int dpi = (int)(dr.Bitmap.HorizontalResolution + 0.5);
                        if ((patternInfo.MinResolution > 0 && dpi < patternInfo.MinResolution)
                            || (patternInfo.MaxResolution > 0 && dpi > patternInfo.MaxResolution))
                        {
                            // A skip leaves Reliability, RawResult and both Z-scores untouched.
                            docAuth.Skipped = true;
                            return;
                        }
                    }
                }
            }

            PatternMatcher matcher = new PatternMatcher();
            bool success = matcher.Execute(patternInfo, document, docAuth.LibraryAuthentication.Document);

            if (!success)
            {
                // A failed match execution counts as skipped, not as a low score.
                docAuth.Skipped = true;
                return;
            }

            var score = matcher.Score;

            // Record the values in the authentication.
            docAuth.Reliability = Reliability;
            docAuth.RawResult = score;
            docAuth.ZScore =matcher.ZScore;
            docAuth.NormalizedZScore = matcher.NormalizedZScore;
            // The region is looked up again after matching. It is attached as a reference only
            // when present, and the audit then records a null region name.
            DocumentRegion docRegion = document.GetRegion(patternInfo.Region);
            if (docRegion != null)
            {
                docAuth.References.Add(docRegion);
            }

            // Audit trail values
            audit.SetPropertyValue(DocumentAudit.Audit.RegionName, docRegion == null ? null : docRegion.Name);
            // These audit values are the matcher's state after Execute, so they must be read after
            // it has run.
            audit.SetPropertyValue(DocumentAudit.Audit.Orientation, matcher.AuditOrientation);
            audit.SetPropertyValue(DocumentAudit.Audit.MatchThreshold, matcher.AuditMatchThreshold);
            audit.SetPropertyValue(DocumentAudit.Audit.MatchCount, matcher.AuditMatchCount);
            audit.SetPropertyValue(DocumentAudit.Audit.Median, matcher.AuditMedian);
            audit.SetPropertyValue(DocumentAudit.Audit.Score, matcher.AuditScore);
            audit.SetPropertyValue(DocumentAudit.Audit.RawScore, matcher.AuditRawScore);
            audit.SetPropertyValue(DocumentAudit.Audit.DiffScore, matcher.AuditDiffScore);
            audit.SetPropertyValue(DocumentAudit.Audit.NormalResult, matcher.AuditNormalResult);
            audit.SetPropertyValue(DocumentAudit.Audit.GradientResult, matcher.AuditGradientResult);
        }
    }
}
