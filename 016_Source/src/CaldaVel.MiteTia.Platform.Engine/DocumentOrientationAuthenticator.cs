/*
 * Checks the document's orientation using the magnetic stripe reported for its sides. Sides are
 * visited in DocumentSide enum order, and the first side whose document type has a magstripe
 * decides the result. Sides without one are passed over, and if none has one the result stays
 * Caution.
 */
using System;
using CaldaVel.Common;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentAudit;
using System.Reflection;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using DocumentSide = CaldaVel.MiteTia.Common.DocumentSide;

namespace CaldaVel.MiteTia.Platform.Engine
{
    [Obfuscation(Exclude = true)]
    internal sealed class DocumentOrientationAuthenticator : Authenticator
    {
        public DocumentOrientationAuthenticator(ISettingCollection settings)
            : base(settings)
        {
        }

        public override void Authenticate(IDocument document, DocumentAuthentication documentAuthentication, IAuditEntry audit)
        {
            documentAuthentication.Reliability = this.Reliability;
            // Caution remains when no side's type has a magstripe or the device cannot read one,
            // and RawResult is then left unset.
            documentAuthentication.Result = AuthenticationResult.Caution;

            foreach (DocumentSide side in Enum.GetValues(typeof(DocumentSide)))
            {
                var documentSide = document.GetLibraryDocument(side);
                var magstripeInfo = MagstripeInfo.GetMagstripeInfo(document, documentSide);

                Log.Debug("DocumentOrientationAuthenticator: DeviceSupportsMagstripe={0}, DocumentTypeMagstripePresent={1}, MagstripeFound={2}, DocumentTypeMagstripeInverted={3}, DocumentInsertedUpsideDown={4}",
                          magstripeInfo.DeviceSupportsMagstripe,
                          magstripeInfo.DocumentTypeMagstripePresent,
                          magstripeInfo.MagstripeFound,
                          magstripeInfo.DocumentTypeMagstripeInverted,
                          magstripeInfo.DocumentInsertedUpsideDown);

                if (magstripeInfo.DocumentTypeMagstripePresent)
                {
                    if (!magstripeInfo.DeviceSupportsMagstripe)
                    {
                        // An unsupported device stops the search at Caution instead of trying
                        // later sides.
                        break;
                    }

                    documentAuthentication.RawResult = 1.0f;

                    // Critical only when the stripe was not found and either the presentation
                    // changed or the upside-down flag differs from the type's inverted flag; &&
                    // binds before ||, so the inner test is an exclusive or. Example: a missing
                    // stripe that is not upside down, on an inverted type, gives Critical, while a
                    // found stripe always gives Pass.
                    documentAuthentication.Result =
                        magstripeInfo.MagstripeFound == false
                        && (document.DocumentInfo.PresentationChanged
                            || (magstripeInfo.DocumentInsertedUpsideDown == false
                                && magstripeInfo.DocumentTypeMagstripeInverted
                                || magstripeInfo.DocumentInsertedUpsideDown
                                   && magstripeInfo.DocumentTypeMagstripeInverted == false))
                        ? AuthenticationResult.Critical
                        : AuthenticationResult.Pass;

                    break;
                }
            }

            Log.Debug("DocumentOrientationAuthenticator: result={0}", documentAuthentication.Result);
        }
    }
}
