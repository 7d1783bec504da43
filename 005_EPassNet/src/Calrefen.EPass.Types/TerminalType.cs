namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Represents terminal types
    /// </summary>
    public enum TerminalType
    {
        /// <summary>
        /// Inspection System
        /// </summary>
        InspectionSystem,
        /// <summary>
        /// Authentication Terminal
        /// </summary>
        AuthenticationTerminal,
        /// <summary>
        /// Signature Terminal
        /// </summary>
        SignatureTerminal,
        /// <summary>
        /// Unknown Terminal
        /// </summary>
        Unknown
    }
}
