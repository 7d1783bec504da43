namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Represents the passive authentication mode
    /// </summary>
    public enum PassiveAuthenticationMode
    {
        /// <summary>
        /// PA mode disabled
        /// </summary>
        Disabled,

        /// <summary>
        /// check certificates against locally stored CSCA
        /// </summary>
        LocalStorage
    }
}
