namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Represents the authentication type of an authenticated session
    /// </summary>
    public enum AuthenticationType
    {
        /// <summary>
        /// No authentication performed
        /// </summary>
        Plain,
        /// <summary>
        /// An alias with the same value as Plain, so a switch cannot list both and ToString may
        /// print either name.
        /// </summary>
        None = Plain,

        /// <summary>
        /// Basic Access Control
        /// </summary>
        BAC,

        /// <summary>
        /// Password Authenticated Connection Establishment
        /// </summary>
        PACE,

        /// <summary>
        /// Basic Access Protocol
        /// </summary>
        BAP,

        /// <summary>
        /// EID-SAM authentication
        /// </summary>
        EIDSAM
    }
}
