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
	}
}
