namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Defines the results of a document chip operation.
    /// </summary>
    public enum ChipResult
    {
        // Alias members are placed so that ToString() keeps printing the original member names.
        /// <summary>
        /// Same as <see cref="NotAvailable"/>.
        /// </summary>
        NotApplicable = NotAvailable,

        /// <summary>
        /// Same as <see cref="NotAvailable"/>.
        /// </summary>
        NoValue = NotAvailable,

        /// <summary>
        /// Same as <see cref="NotAvailable"/>.
        /// </summary>
        Undefined = NotAvailable,

        /// <summary>
        /// The result is not available.
        /// </summary>
        NotAvailable = 0,

        /// <summary>
        /// Same as <see cref="NotAvailable"/>.
        /// </summary>
        Unknown = NotAvailable,

        /// <summary>
        /// Same as <see cref="NotAvailable"/>.
        /// </summary>
        Missing = NotAvailable,

        /// <summary>
        /// Same as <see cref="NotAvailable"/>.
        /// </summary>
        NotDone = NotAvailable,

        /// <summary>
        /// Same as <see cref="NotAvailable"/>.
        /// </summary>
        Unsupported = NotAvailable,

        /// <summary>
        /// The operation succeeded.
        /// </summary>
        Success,

        /// <summary>
        /// Same as <see cref="Success"/>.
        /// </summary>
        Succeeded = Success,

        /// <summary>
        /// Same as <see cref="Success"/>.
        /// </summary>
        Successful = Success,

        /// <summary>
        /// Same as <see cref="Success"/>.
        /// </summary>
        Enabled = Success,

        /// <summary>
        /// Same as <see cref="Success"/>.
        /// </summary>
        Valid = Success,

        /// <summary>
        /// Same as <see cref="Success"/>.
        /// </summary>
        SensitivePass = Success,

        /// <summary>
        /// The operation failed.
        /// </summary>
        Failure,

        /// <summary>
        /// Same as <see cref="Failure"/>.
        /// </summary>
        Failed = Failure,

        /// <summary>
        /// Same as <see cref="Failure"/>.
        /// </summary>
        SensitiveFail = Failure
    }
}
