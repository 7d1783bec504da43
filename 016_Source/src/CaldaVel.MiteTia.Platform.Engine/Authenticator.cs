using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.Common;
using System.Linq;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Base for authenticators. Derived classes must run this constructor before calling
    /// ConvertResult or reading the thresholds, since those depend on the result map.
    /// </summary>
    abstract class Authenticator : IAuthenticator
    {
        // Representing the confidence in the result of the Authenticator.
        protected float m_Reliability = 1.0f; // Default assumption 100% reliable

        protected ResultMap m_ResultMap;

        protected float m_Result;
        
        protected Authenticator(ISettingCollection settings)
        {
            // With null settings, m_ResultMap stays null and reliability stays 1.0. ConvertResult
            // and both threshold properties need non-null settings.
            if(settings != null)
            {
                // The current field value is passed as the fallback, so a missing "reliability"
                // entry keeps 1.0.
                m_Reliability = settings.Get("reliability", m_Reliability);

                // Load the results map from settings.
                m_ResultMap = new ResultMap(settings.Get<ISettingCollection>("resultMap"));
            }
        }

        protected float ConvertResult(float x)
        {
            // Pass through the results map converting the value of the
            // actual result using the "map" as a "lookup table".
            return m_ResultMap.CalculateValue(x);
        }

        /// <summary>
        /// Confidence in the [result] of the authenticator engine result.
        /// </summary>
        public float Reliability
        {
            get { return m_Reliability; }
        }

        /// <summary>
        /// Value returned from [LowMinimum]th key in the <see cref="ResultMap"/>.
        /// </summary>
        public float LowThreshold
        {
            get { return m_ResultMap.LowThreshold; }
        }

        /// <summary>
        /// Value returned from [HighMinimum]th key in the <see cref="ResultMap"/>.
        /// </summary>
        public float HighThreshold
        {
            get { return m_ResultMap.HighThreshold; }
        }

        public abstract void Authenticate(IDocument document, DocumentAuthentication docAuth, IAuditEntry audit);
    }
}
