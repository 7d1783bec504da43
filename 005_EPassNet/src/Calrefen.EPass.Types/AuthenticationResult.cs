namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Represents the authentication result of an authenticated session of the EID-SAM
    /// </summary>
    public enum AuthenticationResult
    {
        /// <summary>
        /// Authentication succeeded
        /// </summary>
        Valid,

        /// <summary>
        /// Authentication failed
        /// </summary>
        Invalid,

        /// <summary>
        /// Authentication check failed
        /// </summary>
        NotChecked
    }
}
