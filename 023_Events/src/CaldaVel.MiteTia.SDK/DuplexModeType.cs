namespace CaldaVel.MiteTia.SDK {
	/// <summary>
	/// Specifies how a reader scans the sides of a document.
	/// </summary>
	public enum DuplexModeType {

		/// <summary>
		/// Only the presented side of the document is scanned.
		/// </summary>
		Simplex = 0,

		/// <summary>
		/// Both sides of the document are scanned.
		/// </summary>
		Duplex = 1,

		/// <summary>
		/// The reader asks the operator to flip the document for its other side.
		/// </summary>
		Manual = 2,

		/// <summary>
		/// The platform decides from the classified document whether its other side is needed.
		/// </summary>
		AutoDetect = 3,

		/// <summary>
		/// Same as <see cref="Simplex"/>.
		/// </summary>
		Off = Simplex,

		/// <summary>
		/// Same as <see cref="Duplex"/>.
		/// </summary>
		On = Duplex,

		/// <summary>
		/// Same as <see cref="Duplex"/>.
		/// </summary>
		Required = Duplex,
	}
}
