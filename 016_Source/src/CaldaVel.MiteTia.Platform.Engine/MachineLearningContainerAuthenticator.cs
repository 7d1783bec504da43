/*
 * Marks each machine learning container authentication as skipped without examining the document
 * or setting any score.
 */
using CaldaVel.MiteTia.DocumentAudit;
using System.Reflection;

namespace CaldaVel.MiteTia.Platform.Engine
{
    using Common = global::CaldaVel.Common;
    [Obfuscation(Exclude = true)]
    internal sealed class MachineLearningContainerAuthenticator: Authenticator
    {
        public MachineLearningContainerAuthenticator(Common.ISettingCollection settings)
            : base(settings)
        {
        }

        public override void Authenticate(IDocument document, DocumentAuthentication docAuth, IAuditEntry audit)
        {
            docAuth.Skipped = true;
        }
    }
}
