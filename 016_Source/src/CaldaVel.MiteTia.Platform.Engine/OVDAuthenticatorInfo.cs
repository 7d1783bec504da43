using System;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK;
using CaldaVel.Common;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace CaldaVel.MiteTia.Platform.Engine
{
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class OVDAuthenticatorInfo
    {
        private ChiSquaredScoringModelCalculator m_Scorer;

        public OVDAuthenticatorInfo(ISettingCollection settings)
        {
            // A missing "OVDModule" setting yields an empty string, which selects the default
            // native processing.
            OVDModuleType = settings.Get<string>("OVDModule", String.Empty);
            // The scorer reads its own parameters from the same settings collection.
            m_Scorer = new ChiSquaredScoringModelCalculator(settings);
        }

        /// <summary>
        /// Gets the scorer object.
        /// </summary>
        /// <value>The <see cref="ChiSquaredScoringModelCalculator"/> used to score the results.</value>
        public ChiSquaredScoringModelCalculator Scorer
        {
            get { return m_Scorer; }
        }

        /// <summary>
        /// Gets a value indicating which OVD Module will be used in authentication.
        /// </summary>
        /// <value>The OVD Module value determines whether to use Ozone (OZONE)
        /// as an authentication. If not included, we use the default native processing.</value>
        public string OVDModuleType { get; private set; }
    }
}
