namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Defines the results of a document chip operation.
    /// </summary>
    public enum ChipResult
    {
        /// <summary>
        /// The result is not available.
        /// </summary>
        NotAvailable,

        /// <summary>
        /// The operation succeeded.
        /// </summary>
        Success,

        /// <summary>
        /// The operation failed.
        /// </summary>
        Failure
    }
}
