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
	}
}
