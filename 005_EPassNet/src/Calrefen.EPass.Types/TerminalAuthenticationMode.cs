namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Represents the terminal authentication mode
    /// </summary>
    public enum TerminalAuthenticationMode
    {
        /// <summary>
        /// TA mode disabled
        /// </summary>
        Disabled,
        /// <summary>
        /// check terminal certificates against locally stored CVCA
        /// </summary>
        LocalStorage
    }
}
