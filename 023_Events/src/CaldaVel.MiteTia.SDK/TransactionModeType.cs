using System;

namespace CaldaVel.MiteTia.SDK {
	/// <summary>
	/// Flags uses as warnings, not errors, so callers still compile; SingleDocumentTransactions is
	/// the zero default.
	/// </summary>
	[Obsolete("This member is obsolete as only SingleDocumentTransactions mode type is supported.")]
	public enum TransactionModeType {

		/// <summary>
		/// Indicates that a transaction will think that only one document is captured in a transaction.
		/// </summary>
		SingleDocumentTransactions,

		[Obsolete("This member is obsolete and unsupported. Use SingleDocumentTransactions instead.")]
		MultiDocumentTransactions,
	}
}
