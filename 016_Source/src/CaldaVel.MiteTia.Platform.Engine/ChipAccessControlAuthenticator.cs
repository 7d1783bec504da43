/*
 * Checks the outcome of one configured chip procedure: basic access control, chip authentication,
 * supplemental access control or terminal authentication. The type comes from the processor
 * settings through ChipAuthenticatorInfo, and the chip status comes from ContactlessChipInfo. The
 * test is skipped when the device has no contactless support, when the document type expects no
 * chip, when the chip was not read, or when the selected procedure is unavailable. Success sets
 * only the raw result to 1, while failure also sets the Result to Attention, and an unknown type
 * throws.
 */
namespace CaldaVel.MiteTia.Platform.Engine
{
    using System.Reflection;
    using CaldaVel.Common;
    using CaldaVel.MiteTia.Common;
    using CaldaVel.MiteTia.DocumentAudit;
    using CaldaVel.MiteTia.SDK.TransactionDocument;
    #region ChipAccessControlAuthenticator

    /// <summary>
    /// This class determines whether the configured chip access control procedure succeeded
    /// and sets the Result accordingly.
    /// </summary>
    [Obfuscation(Exclude = true)]
    sealed class ChipAccessControlAuthenticator : Authenticator
    {
        /// <summary>
        /// Initializes a new instance with the specified settings store.
        /// </summary>
        /// <param name="settings">Transaction configuration for this processor.</param>
        public ChipAccessControlAuthenticator(ISettingCollection settings)
            : base(settings)
        { }

        /// <summary>
        /// This class determines whether the configured chip access control procedure succeeded
        /// and sets the Result accordingly.
        /// </summary>
        /// <param name="document">The document to authenticate.</param>
        /// <param name="documentAuthentication">Instance to contain the results of the authentication.</param>
        /// <param name="audit">Audit into which to record the results of the test.</param>
        public override void Authenticate(IDocument document, DocumentAuthentication documentAuthentication, IAuditEntry audit)
        {
            // Both objects are fetched before any check, so the settings are read even on runs
            // that are later skipped.
            ChipAuthenticatorInfo Info = new ChipAuthenticatorInfo(documentAuthentication.LibraryAuthentication.Processor.Settings);
            ContactlessChipInfo ChipInfo = ContactlessChipInfo.GetContactlessChipInfo(document);

            // Set our reliability
            documentAuthentication.Reliability = this.Reliability;

            // Skip if no device support chip
            if (ChipInfo.DeviceSupportsContactlessChip == false)
            {
                documentAuthentication.Skipped = true;
                Log.Debug("ChipAccessControlAuthenticator: Skipped - No contactless chip device support.");
                return;
            }

            // Skip if no encoded chip for document type
            if (ChipInfo.DocumentTypeContactlessChipPresent == false)
            {
                documentAuthentication.Skipped = true;
                Log.Debug("ChipAccessControlAuthenticator: Skipped - Document type does not expect a contactless chip.");
                return;
            }

            // Only if the chip was read
            if (ChipInfo.ContactlessChipRead == true)
            {
                // The four cases share one pattern: an availability flag decides between skipping
                // and testing, and a success flag decides between pass and Attention.
                switch (Info.AuthenticationType)
                {
                    case ChipAuthentication.BasicAccessControl:
                        if (ChipInfo.BasicAccessControlAvailable == true)
                        {
                            if (ChipInfo.BasicAccessControlSucceeded == true)
                            {
                                // The success path sets only RawResult and leaves Result as it
                                // was; only the failure path sets a Result explicitly.
                                documentAuthentication.RawResult = 1.0f;
                                Log.Debug("ChipAccessControlAuthenticator: Passed - Basic access control succeeded.");
                            }
                            else
                            {
                                // Failure sets both Attention and a raw result of 0, so consumers
                                // of either value see the failure.
                                documentAuthentication.Result = AuthenticationResult.Attention;
                                documentAuthentication.RawResult = 0.0f;
                                Log.Debug("ChipAccessControlAuthenticator: Failed - Basic access control failed.");
                            }
                        }
                        else
                        {
                            documentAuthentication.Skipped = true;
                            Log.Debug("ChipAccessControlAuthenticator: Skipped - Basic access control not available.");
                        }

                        break;
                    // The ChipAccessControl setting checks the chip authentication flags, not an
                    // access-control flag of the same name.
                    case ChipAuthentication.ChipAccessControl:
                        if (ChipInfo.ChipAuthenticationAvailable == true)
                        {
                            if (ChipInfo.ChipAuthenticationSucceeded == true)
                            {
                                documentAuthentication.RawResult = 1.0f;
                                Log.Debug("ChipAccessControlAuthenticator: Passed - Chip authentication succeeded.");
                            }
                            else
                            {
                                documentAuthentication.Result = AuthenticationResult.Attention;
                                documentAuthentication.RawResult = 0.0f;
                                Log.Debug("ChipAccessControlAuthenticator: Failed - Chip authentication failed.");
                            }
                        }
                        else
                        {
                            documentAuthentication.Skipped = true;
                            Log.Debug("ChipAccessControlAuthenticator: Skipped - Chip authentication not available.");
                        }

                        break;
                    case ChipAuthentication.SupplementalAccessControl:
                        if (ChipInfo.SupplementalAccessControlAvailable == true)
                        {
                            if (ChipInfo.SupplementalAccessControlSucceeded == true)
                            {
                                documentAuthentication.RawResult = 1.0f;
                                Log.Debug("ChipAccessControlAuthenticator: Passed - Supplemental access control succeeded.");
                            }
                            else
                            {
                                documentAuthentication.Result = AuthenticationResult.Attention;
                                documentAuthentication.RawResult = 0.0f;
                                Log.Debug("ChipAccessControlAuthenticator: Failed - Supplemental access control failed.");
                            }
                        }
                        else
                        {
                            documentAuthentication.Skipped = true;
                            Log.Debug("ChipAccessControlAuthenticator: Skipped - Supplemental access control not available.");
                        }

                        break;
                    case ChipAuthentication.TerminalAuthentication:
                        if (ChipInfo.TerminalAuthenticationAvailable == true)
                        {
                            if (ChipInfo.TerminalAuthenticationSucceeded == true)
                            {
                                documentAuthentication.RawResult = 1.0f;
                                Log.Debug("ChipAccessControlAuthenticator: Passed - Terminal authentication succeeded.");
                            }
                            else
                            {
                                documentAuthentication.Result = AuthenticationResult.Attention;
                                documentAuthentication.RawResult = 0.0f;
                                Log.Debug("ChipAccessControlAuthenticator: Failed - Terminal authentication failed.");
                            }
                        }
                        else
                        {
                            documentAuthentication.Skipped = true;
                            Log.Debug("ChipAccessControlAuthenticator: Skipped - Terminal authentication not available.");
                        }

                        break;
                    // Any value outside the four handled types throws CaldaVelException with that
                    // value in the message, rather than producing a result.
                    default:
                        // this should not happen
                        throw new CaldaVelException("Invalid authentication type [{0}]", Info.AuthenticationType);
                }
            }
            else
            {
                documentAuthentication.Skipped = true;
                Log.Debug("ChipAccessControlAuthenticator: Skipped - Contactless chip expected but not read.");
            }
        }
    }

    #endregion
}
