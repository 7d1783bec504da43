namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Represents the protocol used to access the chip
    /// </summary>
    public enum AccessProtocol
    {
        /// <summary>
        /// No access protocol
        /// </summary>
        Plain,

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
        BAP
    }
}
