using System;
using System.Linq;
using CaldaVel.Common;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.SDK;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Extends <see cref="Authenticator"/> to provide the static result capability.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class StaticAuthenticator : Authenticator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StaticAuthenticator"/> class.
        /// </summary>
        /// <param name="settings">The <see cref="ISettingCollection"/> containing
        /// any process-specific settings, or <see langword="null"/> if there are none.</param>
        /// <exception cref="ArgumentException">If a required property is missing from the settings.</exception>
        public StaticAuthenticator(ISettingCollection settings)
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
            // Settings are parsed afresh from the library processor on every call. If they are
            // null, info.Scorer is null and the Z-score lines throw.
            StaticAuthenticatorInfo info = new StaticAuthenticatorInfo(docAuth.LibraryAuthentication.Processor.Settings);
            docAuth.Reliability = Reliability;
            // The raw result is the configured constant. Nothing is measured from the document;
            // only its device info enters the scoring.
            docAuth.RawResult = info.StaticResult;
            // Both Z-scores come from the same static result with 0 as second argument. They
            // differ only by the final flag, which is true for the normalized value.
            docAuth.ZScore = info.Scorer.CalculateZScore(info.StaticResult, 0, document.DeviceInfo, false);
            docAuth.NormalizedZScore = info.Scorer.CalculateZScore(info.StaticResult, 0, document.DeviceInfo, true);
        }
    }
}
