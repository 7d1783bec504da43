/*
 * Decides whether a magnetic stripe that the document type should carry was detected. Sides are
 * checked in enum order until one whose library document type has a magstripe. If the device
 * supports magstripes, a found stripe passes. A missing stripe fails, unless the presentation
 * changed or the insertion orientation disagrees with the document type's stripe orientation; in
 * those cases the result is Unusable.
 */
using System;
using System.Reflection;

using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using Document = CaldaVel.MiteTia.DocumentLibrary.Document;
using DocumentSide = CaldaVel.MiteTia.Common.DocumentSide;


namespace CaldaVel.MiteTia.Platform.Engine
{
    using Common = global::CaldaVel.Common;
    [Obfuscation(Exclude = true)]
    internal sealed class MagstripePresenceAuthenticator : Authenticator
    {
        public MagstripePresenceAuthenticator(Common.ISettingCollection settings) : base(settings) { }

        public override void Authenticate(IDocument document, DocumentAuthentication documentAuthentication, IAuditEntry audit)
        {
            // Reliability is set and Result starts as Unusable, which stays when no side has a
            // magstripe or the device lacks support.
            documentAuthentication.Reliability = Reliability;
            documentAuthentication.Result = AuthenticationResult.Unusable;

            foreach (DocumentSide side in Enum.GetValues(typeof(DocumentSide)))
            {
                Document libraryDocument = document.GetLibraryDocument(side);
                MagstripeInfo magstripeInfo = MagstripeInfo.GetMagstripeInfo(document, libraryDocument);

                Common.Log.Debug("MagstripePresenceAuthenticator: DeviceSupportsMagstripe={0}, DocumentTypeMagstripePresent={1}, MagstripeFound={2}, DocumentTypeMagstripeInverted={3}, DocumentInsertedUpsideDown={4}",
                    magstripeInfo.DeviceSupportsMagstripe, magstripeInfo.DocumentTypeMagstripePresent, magstripeInfo.MagstripeFound, magstripeInfo.DocumentTypeMagstripeInverted, magstripeInfo.DocumentInsertedUpsideDown);

                if (magstripeInfo.DocumentTypeMagstripePresent)
                {
                    if (magstripeInfo.DeviceSupportsMagstripe)
                    {
                        // RawResult is 1 on every supported path, so Result alone carries the
                        // outcome.
                        documentAuthentication.RawResult = 1.0f;
                        // && binds tighter than ||, so the orientation disagrees when exactly one
                        // of DocumentInsertedUpsideDown and DocumentTypeMagstripeInverted is true.
                        // For example, not found, upside down and not inverted gives Unusable. Not
                        // found, upside down and inverted, with no presentation change, gives
                        // Fail.
                        documentAuthentication.Result = magstripeInfo.MagstripeFound
                            ? AuthenticationResult.Pass
                            : document.DocumentInfo.PresentationChanged ||
                              magstripeInfo.DocumentInsertedUpsideDown && !magstripeInfo.DocumentTypeMagstripeInverted ||
                              !magstripeInfo.DocumentInsertedUpsideDown && magstripeInfo.DocumentTypeMagstripeInverted
                                ? AuthenticationResult.Unusable
                                : AuthenticationResult.Fail;
                    }

                    // otherwise, not present or device not support

                    break;  // Authentication is done (don't bother checking other sides of the document)
                }
            }

            Common.Log.Debug("MagstripePresenceAuthenticator: result={0}", documentAuthentication.Result);
        }
    }
}
