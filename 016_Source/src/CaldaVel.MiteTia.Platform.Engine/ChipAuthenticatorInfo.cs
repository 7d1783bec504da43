namespace CaldaVel.MiteTia.Platform.Engine
{
    using CaldaVel.Common;
    using CaldaVel.MiteTia.Common;

    /// <summary>
    /// Stores information related to a document chip authentication procedure - what type is being performed.
    /// </summary>
    sealed class ChipAuthenticatorInfo
    {
        /// <summary>
        /// Holds the enum's default value when settings are null or do not contain
        /// "authenticationType".
        /// </summary>
        private ChipAuthentication m_AuthenticationType;

        // Sole constructor.
        public ChipAuthenticatorInfo(ISettingCollection settings)
        {
            if (settings != null)
            {
                // Passing the current field as the fallback keeps the default when the key is
                // missing.
                m_AuthenticationType = settings.Get<ChipAuthentication>("authenticationType", m_AuthenticationType);
            }
        }

        public ChipAuthentication AuthenticationType
        {
            get { return m_AuthenticationType; }
        }
    }
}
