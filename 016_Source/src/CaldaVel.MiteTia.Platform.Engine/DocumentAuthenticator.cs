/*
 * Runs the authentication tests attached to a classified document's front and back library
 * documents and records each run in the document's audit. The public Authenticate checks the
 * license and classification, then filters each side's tests through GetAuthentications and runs
 * them one at a time: front first, then any back tests not already run. The private overload calls
 * the processor's IAuthenticator and writes timing and scores to an audit entry. If the
 * authenticator gave no result, it derives pass, caution or fail from the engine's thresholds,
 * then adds the result to the document unless it was skipped.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;
using DocumentSide = CaldaVel.MiteTia.Common.DocumentSide;
#endregion

namespace CaldaVel.MiteTia.Platform.Engine
{
    internal sealed class DocumentAuthenticator : IConfigurable
    {
        private const string licenseFeatureName = "Feature_Authentication";

        private MiteTiaEngine m_Engine;
        /// <summary>
        /// When true, skipped results are still added to the document with reliability forced to
        /// zero; only LoadConfigData changes it.
        /// </summary>
        private bool m_InsertSkipped = false;
        /// <summary>
        /// Only a positive license check is cached, so a failed check is repeated on every call.
        /// </summary>
        private bool m_Licensed = false;

        public DocumentAuthenticator(MiteTiaEngine engine)
        {
            this.m_Engine = engine;
        }

        /// <summary>
        /// Keeps tests that are active and enabled, have a processor whose instance implements
        /// IAuthenticator, are inhibited by neither side, and have positive importance. If checking
        /// one entry throws, that entry is logged and dropped and the rest are still checked. The
        /// result is a list so it can be enumerated again for the Contains checks in Authenticate.
        /// </summary>
        private IEnumerable<Authentication> GetAuthentications(CaldaVel.MiteTia.DocumentLibrary.Document d, CaldaVel.MiteTia.DocumentLibrary.Document otherSide)
        {
            List<Authentication> authentications = new List<Authentication>();

            foreach (var auth in d.Authentications)
            {
                try
                {
                    if (auth.Active &&
                        auth.Enabled &&
                        auth.Processor != null &&
                        auth.Processor.Instance is IAuthenticator &&
                        !d.GetIsInhibited(auth) && 
                        !otherSide.GetIsInhibited(auth) &&
                        auth.Importance > 0)
                    {
                        authentications.Add(auth);
                    }
                }
                catch (Exception ex)
                {
                    Log.Warning(ex, "An error occurred loading authenticator {0}", auth.Name);
                }
            }

            return authentications;
        }

        public void Authenticate(DocumentContext document)
        {
            Log.Debug("DocumentAuthenticator:  Authenticate called");

            if (this.m_Licensed == false)
            {
                this.m_Licensed = SoftwareLicense.GetIsFeatureOptionEnabled(licenseFeatureName);

                if (!this.m_Licensed)
                {
                    Log.Debug("DocumentAuthenticator:  Not licensed for authentication.  All authentications skipped.");
                    return;
                }
            }

            // Document must be classified first
            if (!(document.IsClassified))
            {
                Log.Warning("DocumentAuthenticator: document not classified");
                return;
            }

            var frontDocument = document.GetLibraryDocument(DocumentSide.Front);
            var backDocument = document.GetLibraryDocument(DocumentSide.Back);

            // CurrentSide is set before each side's loop so authenticators can tell which side
            // they are running against.
            document.CurrentSide = DocumentSide.Front;

            // The front list is kept so the back loop can leave out tests equal to a front test,
            // which makes a test shared by both sides run only once, on the front.
            var frontAuthentications = GetAuthentications(frontDocument, backDocument);
            foreach (var authentication in frontAuthentications)
            {
                // Cancellation is checked before each test, and the method returns without the
                // completion log. Results from tests already run are kept.
                if (document.DocumentInfo.CompletionStatus == DocumentCompletionStatus.Cancelled)
                {
                    Log.Info("DocumentAuthenticator:  Authenticate cancelled");
                    return;
                }
                // One failing authenticator is logged and the remaining tests still run.
                try
                {
                    Authenticate(document, authentication);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "An error occurred calling authenticator {0}", authentication.Name);
                }
            }

            document.CurrentSide = DocumentSide.Back;

            foreach (var authentication in GetAuthentications(backDocument, frontDocument).Where(a => !frontAuthentications.Contains(a)))
            {
                if (document.DocumentInfo.CompletionStatus == DocumentCompletionStatus.Cancelled)
                {
                    Log.Info("DocumentAuthenticator:  Authenticate cancelled");
                    return;
                }
                try
                {
                    Authenticate(document, authentication);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "An error occurred calling authenticator {0}", authentication.Name);
                }
            }
            Log.Debug("DocumentAuthenticator:  Authenticate complete");
        }

        /// <summary>
        /// Runs a single test and turns its outcome into a DocumentAuthentication added to the
        /// document. Exceptions from the authenticator propagate to the public Authenticate, and in
        /// that case no result is added.
        /// </summary>
        private void Authenticate(DocumentContext document, Authentication libraryAuthentication)
        {
            Log.Debug("Calling authenticator {0}", libraryAuthentication.Name);

            DocumentAuthentication authentication = 
                new DocumentAuthentication(libraryAuthentication);

            var processor = libraryAuthentication.Processor;
            var internalAuthenticator = (IAuthenticator)processor.Instance;

            // The entry is created before the call so the finally block can fill it even when the
            // authenticator throws.
            var entry = document.Audit.Add(Audit.Authenticator, 1);

            entry.SetPropertyValue(Audit.Name, libraryAuthentication.Name);
            entry.SetPropertyValue(Audit.DocumentId, libraryAuthentication.Document.DocumentId);
            entry.SetPropertyValue(Audit.Document, libraryAuthentication.Document.Name);
            entry.SetPropertyValue(Audit.Processor, processor.Name);
            
            var timer = Stopwatch.StartNew();

            try
            {
                internalAuthenticator.Authenticate(document, authentication, entry);
            }
            finally
            {
                timer.Stop();

                // A negative elapsed time is clamped to zero for both the duration and the tick
                // count.
                entry.SetPropertyValue(Audit.Duration, timer.Elapsed.Ticks < 0 ? TimeSpan.Zero : timer.Elapsed);
                entry.SetPropertyValue(Audit.Ticks, timer.Elapsed.Ticks < 0 ? 0 : timer.Elapsed.Ticks);
                entry.SetPropertyValue(Audit.Skipped, authentication.Skipped);
                entry.SetPropertyValue(Audit.RiskFactor, authentication.RiskFactor);
                entry.SetPropertyValue(Audit.RawResult, authentication.RawResult);
                entry.SetPropertyValue(Audit.Confidence, authentication.LibraryAuthentication.Confidence);
                entry.SetPropertyValue(Audit.Importance, authentication.LibraryAuthentication.Importance);
                entry.SetPropertyValue(Audit.Reliability, authentication.Reliability);

                // Z-scores are written only when the authenticator supplied them.
                if (authentication.ZScore.HasValue)
                {
                    entry.SetPropertyValue(Audit.ZScore, authentication.ZScore.Value);
                }

                if (authentication.NormalizedZScore.HasValue)
                {
                    entry.SetPropertyValue(Audit.NormalizedZScore, authentication.NormalizedZScore.Value);
                }
            }

            // A result is derived only when the authenticator left it Undetermined, so an explicit
            // result, including Skipped, is kept as is.
            if (authentication.Result == AuthenticationResult.Undetermined)
            {
                if (authentication.ZScore.HasValue)
                {
                    // The absolute z-score is compared with strict greater-than. For example, with
                    // fail and caution thresholds of 3 and 2, a z-score of -2.5 gives Caution, and
                    // exactly 3 also gives Caution.
                    var score = Math.Abs(authentication.ZScore.Value);

                    if (score > m_Engine.ZScoreThresholdFail)
                    {
                        authentication.Result = AuthenticationResult.Fail;
                    }
                    else if (score > m_Engine.ZScoreThresholdCaution)
                    {
                        authentication.Result = AuthenticationResult.Caution;
                    }
                    else
                    {
                        authentication.Result = AuthenticationResult.Pass;
                    }
                }
                else
                {
                    // Without a z-score, a risk factor above 0.01 is mapped to a normalized
                    // z-score. For example, 0.5 gives (0.5 + 0.633) * 3 = 3.399, which overwrites
                    // the value written in the finally block.
                    if (authentication.RiskFactor > 0.01)
                    {
                        authentication.NormalizedZScore = (authentication.RiskFactor + 0.633) * 3;
                        entry.SetPropertyValue(Audit.NormalizedZScore, authentication.NormalizedZScore.Value);
                    }
                    else
                    {
                        authentication.NormalizedZScore = null;
                    }

                    // A lower raw result gives a higher alert value, and the comparisons include
                    // equality. For example, a raw result of 0.25 gives 0.75, which is Fail when
                    // AlertThresholdFail is 0.75 or less.
                    var alertThreshold = 1.0f - authentication.RawResult;

                    if (alertThreshold >= m_Engine.AlertThresholdFail)
                    {
                        authentication.Result = AuthenticationResult.Fail;
                    }
                    else if (alertThreshold >= m_Engine.AlertThresholdCaution)
                    {
                        authentication.Result = AuthenticationResult.Caution;
                    }
                    else
                    {
                        authentication.Result = AuthenticationResult.Pass;
                    }
                }
            }

            // A skipped result is added only when insertSkipped is configured, and its reliability
            // is then zeroed. Otherwise it is only logged.
            if (authentication.Result != AuthenticationResult.Skipped  ||  m_InsertSkipped)
            {
                if (authentication.Result == AuthenticationResult.Skipped)
                {
                    authentication.Reliability = 0.0f;
                }

                document.AddAuthentication(authentication);
            }
            else
            {
                if (authentication.Result == AuthenticationResult.Skipped)
                {
                    Log.Info("AUTHENTICATION: test='{0}' skipped", libraryAuthentication.Name);
                }
            }
            // The result is written after derivation so the audit shows the final value. An
            // authenticator that throws never reaches this line, so its entry has no result.
            entry.SetPropertyValue(Audit.Result, authentication.Result);
        }

        /// <summary>
        /// Loads the configuration data for this instance from a ConfigurationNode
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "sourceNode")]
        public void LoadConfigData(ConfigurationNode sourceNode)
        {
            // A null node leaves the current setting unchanged.
            if (sourceNode == null)
                return;

            // The current value is passed as the default, so a missing key keeps it.
            this.m_InsertSkipped = sourceNode.GetBoolean("insertSkipped", this.m_InsertSkipped);
        }

        /// <summary>
        /// Saves the instances configuration data to a ConfigurationNode
        /// </summary>
        public void SaveConfigData(ConfigurationNode node)
        {
        }
    }
}
