namespace CaldaVel.MiteTia.SDK.TransactionDocument {
	/// <summary>
	/// Specifies the completion status of a transaction document.
	/// </summary>
	public enum DocumentCompletionStatus {

		/// <summary>
		/// Document has not completed yet.
		/// </summary>
		None = 0,

		/// <summary>
		/// Document has completed successfully.
		/// </summary>
		Success = 1,

		/// <summary>
		/// Document processing has completed in error.
		/// </summary>
		Error = 2,

		/// <summary>
		/// Document processing has been cancelled.
		/// </summary>
		Cancelled = 3,

		/// <summary>
		/// Document cannot be completed due to a missing access key.
		/// </summary>
		AccessKeyRequired = 4,

		/// <summary>
		/// Same as <see cref="None"/>.
		/// </summary>
		Unspecified = None,

		/// <summary>
		/// Same as <see cref="None"/>.
		/// </summary>
		Incomplete = None,

		/// <summary>
		/// Same as <see cref="Success"/>.
		/// </summary>
		Complete = Success,

		/// <summary>
		/// Same as <see cref="Success"/>.
		/// </summary>
		Completed = Success,

		/// <summary>
		/// Same as <see cref="Success"/>.
		/// </summary>
		DataComplete = Success,

		/// <summary>
		/// Same as <see cref="Success"/>.
		/// </summary>
		DocumentScanCompleted = Success,

		/// <summary>
		/// Same as <see cref="Error"/>.
		/// </summary>
		Completed_WithError = Error,

		/// <summary>
		/// Same as <see cref="Error"/>.
		/// </summary>
		DocumentScanFailed = Error,

		/// <summary>
		/// Same as <see cref="Cancelled"/>.
		/// </summary>
		Canceled = Cancelled,

		/// <summary>
		/// Same as <see cref="Cancelled"/>.
		/// </summary>
		CANCELLED = Cancelled,

		/// <summary>
		/// Same as <see cref="Cancelled"/>.
		/// </summary>
		DocumentCanceled = Cancelled,

		/// <summary>
		/// Same as <see cref="Cancelled"/>.
		/// </summary>
		DocumentScanCancelled = Cancelled,
	}
}
