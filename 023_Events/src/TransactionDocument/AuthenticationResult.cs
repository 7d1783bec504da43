namespace CaldaVel.MiteTia.SDK.TransactionDocument {
	/// <summary>
	/// Holds a value indicating the authentication result.
	/// </summary>
	public enum AuthenticationResult {
			
		/// <summary>
		/// Unknown authentication result.
		/// </summary>
		Unknown = -1,

		/// <summary>
		/// Authentication passed all verification tests.
		/// </summary>
		Passed = 0,

		/// <summary>
		/// Authentication failed one or more verification tests.
		/// </summary>
		Failed = 1,
		
		/// <summary>
		/// Authentication did not execute any verification tests.
		/// </summary>
		Skipped = 2,

		/// <summary>
		/// Authentication passed all verification tests, but issues were encountered that should be given the proper attention.
		/// </summary>
		Caution = 3,

		/// <summary>
		/// Authentication passed all verification tests, but issues were encountered that should be given the highest priority.
		/// </summary>
		Attention = 4,
	}
}
