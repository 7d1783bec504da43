using System;
using System.Linq;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;
using CaldaVel.MiteTia.Common;
using TransactionDocument = CaldaVel.MiteTia.SDK.TransactionDocument;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Ozone Authenticator to verify SOD (Security Object Document) and return valid or invalid
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class OzoneAuthenticator : Authenticator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OzoneAuthenticator"/> class.
        /// </summary>
        /// <param name="settings">The <see cref="ISettingCollection"/> containing
        /// any process-specific settings, or <see langword="null"/> if there are none.</param>
        /// <exception cref="ArgumentException">If a required property is missing from the settings.</exception>
        public OzoneAuthenticator(ISettingCollection settings)
            : base(settings)
        {
        }

        /// <summary>
        /// Performs authentication.
        /// </summary>
        /// <param name="document">The <see cref="IDocument"/> to authenticate.</param>
        /// <param name="authentication">The <see cref="DocumentAuthentication"/> containing the result.</param>
        /// <param name="audit">Container for the audit log entry associated with this processor.</param>
        /// <remarks>This method may update the result of the processing and store it in the
        /// <see cref="DocumentAuthentication"/>. It may also create images and record them in the <see cref="IDocument"/>.
        /// Data exchange with the client application is accomplished only through the <see cref="IDocument"/> object.</remarks>
        public override void Authenticate(IDocument document, DocumentAuthentication authentication, CaldaVel.MiteTia.DocumentAudit.IAuditEntry audit)
        {
            // The verdict is read from the document's OzoneClient, which must already have run for
            // this document; this method sends no request of its own, and Result stays null until
            // that client has been called once.
            var clientResult = (document as DocumentContext).OzoneClient.Result;
            
            // A missing verdict gives Unknown rather than Invalid, and no score or reference is
            // recorded.
            if (clientResult == null)
            {
                //Something went terribly wrong. Likely cached data was laoded without fields. Cannot do auth.
                authentication.Result = TransactionDocument.AuthenticationResult.Unknown;
                Log.Debug("OzoneAuthenticator.Authenticate: Field is missing or cannot be read. Authentication skipped.");
                return;
            }

            if (clientResult.Valid)
            {
                authentication.ZScore = 0;
                authentication.Result = TransactionDocument.AuthenticationResult.Valid;

                // The SOD field is only attached as a reference; a valid verdict stands even when
                // the field is absent.
                DocumentField sodField = document.GetFields().FirstOrDefault(f => f.LibraryField.Name == "Data_SmartCard_EF.SOD");
                if (null != sodField)
                {
                    authentication.References.Add(sodField);
                }
            }
            else
            {
                // Only DSCNotAuthentic counts as a failed check with a score of 20. Every other
                // reason gives Unknown, including Skipped and the Unknown that OzoneClient reports
                // for a disabled client or a failed request.
                if (clientResult.Reason == OzoneResult.DSCNotAuthentic)
                {
                    authentication.ZScore = 20;
                    authentication.NormalizedZScore = 20;
                    authentication.Result = TransactionDocument.AuthenticationResult.Invalid;
                }
                else
                {
                    authentication.Result = TransactionDocument.AuthenticationResult.Unknown;
                }
            }
        }
    }
}
