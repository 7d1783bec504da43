namespace CaldaVel.MiteTia.SDK {
	/// <summary>
	/// Specifies the current state of a supported hardware document reader.
	/// </summary>
	public enum ReaderStatus {

		/// <summary>
		/// The document reader is currently offline.
		/// </summary>
		Offline,

		/// <summary>
		/// The document reader is currently online.
		/// </summary>
		Online,

		/// <summary>
		/// The document reader cannot be accessed due to a jam condition.
		/// </summary>
		Jammed,

		/// <summary>
		/// The document reader is capturing a document.
		/// </summary>
		Capturing = 3,

		/// <summary>
		/// Same as <see cref="Online"/>.
		/// </summary>
		Ready = Online,

		/// <summary>
		/// Same as <see cref="Online"/>.
		/// </summary>
		READY = Online,

		/// <summary>
		/// Same as <see cref="Online"/>.
		/// </summary>
		Idle = Online,

		/// <summary>
		/// Same as <see cref="Online"/>.
		/// </summary>
		Available = Online,

		/// <summary>
		/// Same as <see cref="Capturing"/>.
		/// </summary>
		Active = Capturing,

		/// <summary>
		/// Same as <see cref="Offline"/>.
		/// </summary>
		Closed = Offline,

		/// <summary>
		/// Same as <see cref="Jammed"/>.
		/// </summary>
		Incapacitated = Jammed,
	}
}
