namespace Calrefen.EPass.Types
{
    /// <summary>
    /// The smart card sharing behavior of the handle
    /// </summary>
    public enum ShareMode
    {
        /// <summary>
        /// This application has exclusive use of the specified reader
        /// </summary>
        Exclusive,
        /// <summary>
        /// This application is willing to share the reader with other applications
        /// </summary>
        Shared,
        /// <summary>
        /// Direct control of the reader, even without a card. dwPreferredProtocols 
        /// must be zero
        /// </summary>
        Direct
    }
}
