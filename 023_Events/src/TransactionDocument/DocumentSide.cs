namespace CaldaVel.MiteTia.SDK.TransactionDocument {
	/// <summary>
	/// Specifies the document side represented by a document image.
	/// </summary>
	public enum DocumentSide {

		/// <summary>
		/// The front document side.
		/// </summary>
		Front = 0,

		/// <summary>
		/// The back document side.
		/// </summary>
		Back = 1,

		/// <summary>
		/// Same as <see cref="Front"/>.
		/// </summary>
		FRONT = Front,

		/// <summary>
		/// Same as <see cref="Front"/>.
		/// </summary>
		None = Front,

		/// <summary>
		/// Same as <see cref="Back"/>.
		/// </summary>
		BACK = Back,

		/// <summary>
		/// Same as <see cref="Back"/>.
		/// </summary>
		Rear = Back,
	}
}
