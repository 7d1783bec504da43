namespace CaldaVel.MiteTia.SDK.TransactionDocument {
	/// <summary>
	/// Specifies the document side represented by a document image.
	/// </summary>
	/// <remarks>
	/// Mono names a value by a binary search among the members in the order of their values: the aliases stand around
	/// <see cref="Front"/> and <see cref="Back"/> so that a side is named by them.
	/// </remarks>
	public enum DocumentSide {

		/// <summary>
		/// Same as <see cref="Front"/>.
		/// </summary>
		FRONT = Front,

		/// <summary>
		/// Same as <see cref="Front"/>.
		/// </summary>
		None = Front,

		/// <summary>
		/// The front document side.
		/// </summary>
		Front = 0,

		/// <summary>
		/// Same as <see cref="Back"/>.
		/// </summary>
		BACK = Back,

		/// <summary>
		/// The back document side.
		/// </summary>
		Back = 1,

		/// <summary>
		/// Same as <see cref="Back"/>.
		/// </summary>
		Rear = Back,
	}
}
