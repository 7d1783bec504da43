using System.Linq;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
    internal sealed class StaticAuthenticatorInfo
    {
        #region Constructors

        public StaticAuthenticatorInfo(ISettingCollection settings)
        {
            if (settings != null)
            {
                // "staticResult" is read without a fallback. The 1.0 initializer survives only
                // when settings is null, in which case Scorer also stays null.
                m_StaticResult = settings.Get<float>("staticResult");
                m_Scorer = new ChiSquaredScoringModelCalculator(settings);
            }
        }
        #endregion

        #region Instance Properties

        private ChiSquaredScoringModelCalculator m_Scorer;
        private float m_StaticResult = 1.0f;

        /// <summary>
        /// Gets the static result of the verification.
        /// </summary>
        /// <value>This value determines the result that will be returned for the processor.</value>
        public float StaticResult
        {
            get { return m_StaticResult; }
        }

        /// <summary>
        /// Gets the scorer object for the static result.
        /// </summary>
        /// <value>The <see cref="ChiSquaredScoringModelCalculator"/>Calculator class used to score the results
        /// from the static authenticator.</value>
        public ChiSquaredScoringModelCalculator Scorer
        {
            get { return m_Scorer; }
        }

        #endregion
    }
}
