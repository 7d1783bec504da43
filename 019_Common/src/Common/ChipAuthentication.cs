namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Defines the authentication mechanisms of a document chip.
    /// </summary>
    public enum ChipAuthentication
    {
        /// <summary>
        /// Active authentication.
        /// </summary>
        ActiveAuthentication,

        /// <summary>
        /// Basic access control.
        /// </summary>
        BasicAccessControl,

        /// <summary>
        /// Chip authentication.
        /// </summary>
        ChipAuthentication,

        /// <summary>
        /// Passive authentication.
        /// </summary>
        PassiveAuthentication,

        /// <summary>
        /// Supplemental access control.
        /// </summary>
        SupplementalAccessControl,

        /// <summary>
        /// Terminal authentication.
        /// </summary>
        TerminalAuthentication
    }
}
