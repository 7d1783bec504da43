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

		/// <summary>
		/// The document has expired.
		/// </summary>
		Expired = 5,

		/// <summary>
		/// Same as <see cref="Expired"/>.
		/// </summary>
		ExpiredDocument = Expired,

		/// <summary>
		/// Same as <see cref="Passed"/>.
		/// </summary>
		Pass = Passed,

		/// <summary>
		/// Same as <see cref="Passed"/>.
		/// </summary>
		Authentic = Passed,

		/// <summary>
		/// Same as <see cref="Passed"/>.
		/// </summary>
		Genuine = Passed,

		/// <summary>
		/// Same as <see cref="Passed"/>.
		/// </summary>
		Valid = Passed,

		/// <summary>
		/// Same as <see cref="Passed"/>.
		/// </summary>
		Authenticated = Passed,

		/// <summary>
		/// Same as <see cref="Passed"/>.
		/// </summary>
		Informational = Passed,

		/// <summary>
		/// Same as <see cref="Failed"/>.
		/// </summary>
		Fail = Failed,

		/// <summary>
		/// Same as <see cref="Failed"/>.
		/// </summary>
		Suspect = Failed,

		/// <summary>
		/// Same as <see cref="Failed"/>.
		/// </summary>
		Escalate = Failed,

		/// <summary>
		/// Same as <see cref="Failed"/>.
		/// </summary>
		Invalid = Failed,

		/// <summary>
		/// Same as <see cref="Failed"/>.
		/// </summary>
		NotAuthenticated = Failed,

		/// <summary>
		/// Same as <see cref="Failed"/>.
		/// </summary>
		Critical = Failed,

		/// <summary>
		/// The document lacks the signatures its type requires (ranked apart from <see cref="Failed"/> by the engine).
		/// </summary>
		MissingSignatures = 6,

		/// <summary>
		/// Same as <see cref="Skipped"/>.
		/// </summary>
		NotChecked = Skipped,

		/// <summary>
		/// Same as <see cref="Skipped"/>.
		/// </summary>
		NOT_PERFORMED = Skipped,

		/// <summary>
		/// Same as <see cref="Skipped"/>.
		/// </summary>
		AuthenticatedManually = Skipped,

		/// <summary>
		/// Same as <see cref="Skipped"/>.
		/// </summary>
		Unusable = Skipped,

		/// <summary>
		/// Same as <see cref="Caution"/>.
		/// </summary>
		PartialMatch = Caution,

		/// <summary>
		/// Same as <see cref="Caution"/>.
		/// </summary>
		PartialReview = Caution,

		/// <summary>
		/// Same as <see cref="Caution"/>.
		/// </summary>
		Inconclusive = Caution,

		/// <summary>
		/// Same as <see cref="Attention"/>.
		/// </summary>
		Warning = Attention,

		/// <summary>
		/// Same as <see cref="Attention"/>.
		/// </summary>
		AttentionRequired = Attention,

		/// <summary>
		/// Same as <see cref="Attention"/>.
		/// </summary>
		Alert = Attention,

		/// <summary>
		/// Same as <see cref="Attention"/>.
		/// </summary>
		AlertsFound = Attention,

		/// <summary>
		/// Same as <see cref="Attention"/>.
		/// </summary>
		FullMatchFail = Attention,

		/// <summary>
		/// Same as <see cref="Unknown"/>.
		/// </summary>
		None = Unknown,

		/// <summary>
		/// Same as <see cref="Unknown"/>.
		/// </summary>
		NotSet = Unknown,

		/// <summary>
		/// Same as <see cref="Unknown"/>.
		/// </summary>
		Error = Unknown,

		/// <summary>
		/// Same as <see cref="Unknown"/>.
		/// </summary>
		Undetermined = Unknown,

		// The names the Calrefen reader's alert (LED) mapping uses.
		AuthResultNotApplicable = Unknown,
		/// <summary>
		/// Most names in this enum share a value with another. A switch cannot list two names of
		/// one value, and ToString may return any name for a shared value; for example, 1 may print
		/// as Failed or Suspect. Compare values, not names.
		/// </summary>
		AuthResultFailed = Failed,
		AuthResultNotChecked = Skipped,
		AuthResultPartiallyValidated = Caution,
		/// <summary>
		/// The default of this enum is 0, which is Passed, not Unknown. An unset field therefore
		/// reads as passed.
		/// </summary>
		AuthResultValidated = Passed,
		/// <summary>
		/// 7 is the only value here that no other name shares. Code that handles only -1 to 6 will
		/// not cover it.
		/// </summary>
		AuthResultAboveThreshold = 7,

		// The names the Calrefen Icon reader's alert (LED) mapping uses.
		NotSupported = Unknown,
		/// <summary>
		/// Maps to MissingSignatures (6), so this reader's state stays apart from Failed (1).
		/// </summary>
		NotVerified = MissingSignatures,
	}
}
