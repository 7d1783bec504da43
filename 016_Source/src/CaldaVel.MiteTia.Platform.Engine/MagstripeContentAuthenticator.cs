/*
 * Scores whether the magnetic stripe could be parsed, building a MagstripeInfo for each document
 * side in turn. The loop stops at the first side whose library document type has a magstripe. Only
 * a stripe that the device supports, that was found and read, and whose document type follows the
 * AAMVA standard gets a Result of Unknown. In that case RawResult is 1 or 0 depending on
 * MagstripeParsed.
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
    internal sealed class MagstripeContentAuthenticator : Authenticator
    {
        public MagstripeContentAuthenticator(Common.ISettingCollection settings) : base(settings) { }

        public override void Authenticate(IDocument document, DocumentAuthentication documentAuthentication, IAuditEntry audit)
        {
            documentAuthentication.Reliability = Reliability;
            // Unusable is the starting outcome. It remains when no side's document type has a
            // magstripe, when the device has no magstripe support, or when the first matching side
            // fails any of the checks below.
            documentAuthentication.Result = AuthenticationResult.Unusable;

            // Sides are visited in the enum's declared order, and each side is judged only through
            // its library document.
            foreach (DocumentSide side in Enum.GetValues(typeof(DocumentSide)))
            {
                Document libraryDocument = document.GetLibraryDocument(side);
                MagstripeInfo magstripeInfo = MagstripeInfo.GetMagstripeInfo(document, libraryDocument);

                Common.Log.Debug("MagstripeContentAuthenticator: DeviceSupportsMagstripe={0}, DocumentTypeMagstripePresent={1}, MagstripeFound={2}, MagstripeRead={3}, DocumentTypeMagstripeAamvaStandard={4}, MagstripeParsed={5}",
                    magstripeInfo.DeviceSupportsMagstripe, magstripeInfo.DocumentTypeMagstripePresent, magstripeInfo.MagstripeFound, magstripeInfo.MagstripeRead, magstripeInfo.DocumentTypeMagstripeAamvaStandard, magstripeInfo.MagstripeParsed);

                // The break below sits inside this test, so the first side whose document type has
                // a magstripe ends the loop whatever its result.
                if (magstripeInfo.DocumentTypeMagstripePresent)
                {
                    if (magstripeInfo.DeviceSupportsMagstripe)
                    {
                        // Present and device supports it
                        if (magstripeInfo.MagstripeFound && magstripeInfo.MagstripeRead)
                        {
                            if (magstripeInfo.DocumentTypeMagstripeAamvaStandard)
                            {
                                // parsed
                                documentAuthentication.RawResult = magstripeInfo.MagstripeParsed ? 1.0f : 0.0f;
                                // Unknown is the only state in which the final log prints
                                // RawResult instead of Result.
                                documentAuthentication.Result = AuthenticationResult.Unknown;
                            }
                            else
                            {
                                // not aamva
                                documentAuthentication.Result = AuthenticationResult.Unusable;
                            }
                        }
                        else
                        { 
                            // not found or not read
                            documentAuthentication.Result = AuthenticationResult.Unusable;
                        }
                    }

                    // otherwise, not present or device not support

                    break;
                }
            }

            // RawResult is written only on the parsed path, so it is logged only when the result
            // is not Unusable.
            if (documentAuthentication.Result == AuthenticationResult.Unusable)
            {
                Common.Log.Debug("MagstripeContentAuthenticator: result={0}", documentAuthentication.Result);
            }
            else
            {
                Common.Log.Debug("MagstripeContentAuthenticator: result={0}", documentAuthentication.RawResult);
            }
        }
    }
}
