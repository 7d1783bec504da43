namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Represents the supported version of the EAC protocol
    /// </summary>
    public enum EacVersion
    {
        /// <summary>
        /// EAC not supported
        /// </summary>
        NotSupported,

        /// <summary>
        /// EAC version 1
        /// </summary>
        Version1,

        /// <summary>
        /// EAC version 2
        /// </summary>
        Version2
    }
}
