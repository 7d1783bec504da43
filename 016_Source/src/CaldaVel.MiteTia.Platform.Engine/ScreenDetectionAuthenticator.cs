using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;

namespace CaldaVel.MiteTia.Platform.Engine
{
	/// <summary>
	/// Screen detection process; it is skipped and reports an unknown result.
	/// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class ScreenDetectionAuthenticator : Authenticator
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenDetectionAuthenticator"/> class.
        /// </summary>
        /// <param name="settings">The <see cref="ISettingCollection"/> containing
        /// any process-specific settings, or <see langword="null"/> if there are none.</param>
        public ScreenDetectionAuthenticator(ISettingCollection settings)
            : base(settings)
		{
		}

        /// <summary>
        /// Performs authentication.
        /// </summary>
        /// <param name="document">The <see cref="IDocument"/> to authenticate.</param>
        /// <param name="docAuth">The <see cref="DocumentAuthentication"/> containing the result.</param>
        /// <param name="audit">Container for the audit log entry associated with this processor.</param>
        /// <remarks>This method may update the result of the processing and store it in the
        /// <paramref name="docAuth"/>.   It may also create images and record them in the <paramref name="document"/>.
        /// Data exchange with the client application is accomplished only through the <paramref name="document"/> object.
        /// <para>The <paramref name="document"/> and <paramref name="docAuth"/> arguments must not be null. They may be
        /// of the client's own implementation. In particular, this allows the <paramref name="document"/>
        /// to be persistent throughout the lifetime of an operation.</para></remarks>
        public override void Authenticate(IDocument document, DocumentAuthentication docAuth, CaldaVel.MiteTia.DocumentAudit.IAuditEntry audit)
        {
            // This test no longer applies to V5.0.2 products.
            docAuth.Result = AuthenticationResult.Unknown;
            // Only Result is set here. Reliability, RawResult and References on docAuth keep
            // whatever they already held. The document and audit arguments are never read, so a
            // null value for either of them does not fail in this method.
            Log.Debug("ScreenDetectionAuthenticator: Skipped. Does not apply to this product at this time.");
        }
	}
}
