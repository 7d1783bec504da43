namespace CaldaVel.MiteTia.SDK {
	/// <summary>
	/// Specifies how the platform classifies a document.
	/// </summary>
	public enum ClassificationMode {

		/// <summary>
		/// The platform classifies the document from what it finds on it.
		/// </summary>
		Auto = 0,

		/// <summary>
		/// The platform validates the document against <see cref="MiteTiaSession.ManualDocumentType"/>.
		/// </summary>
		Manual = 1,

		/// <summary>
		/// Manual classification for one document; the platform returns to <see cref="Auto"/> after it.
		/// </summary>
		EncodeManual = 2,

		/// <summary>
		/// Same as <see cref="Auto"/>.
		/// </summary>
		Automatic = Auto,

		/// <summary>
		/// Same as <see cref="Auto"/>: classification from the document images.
		/// </summary>
		Image = Auto,
	}
}
