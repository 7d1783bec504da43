namespace CaldaVel.MiteTia.SDK.TransactionDocument {
	/// <summary>
	/// Specifies a document element.
	/// </summary>
	public enum DocumentElement {

		/// <summary>
		/// Unknown document element.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// No document element.
		/// </summary>
		None = 1,

		/// <summary>
		/// Photo document element.
		/// </summary>
		Photo = 2,

		/// <summary>
		/// Data document element.
		/// </summary>
		Data = 3,

		/// <summary>
		/// Substrate document element.
		/// </summary>
		Substrate = 4,

		/// <summary>
		/// Overlay document element.
		/// </summary>
		Overlay = 5,

		/// <summary>
		/// The front side of the document.
		/// </summary>
		Front = 6,

		/// <summary>
		/// The back side of the document.
		/// </summary>
		Back = 7,

		/// <summary>
		/// Signature document element.
		/// </summary>
		Signature = 8,

		/// <summary>
		/// Same as <see cref="Photo"/>.
		/// </summary>
		Portrait = Photo,

		/// <summary>
		/// Same as <see cref="Overlay"/>.
		/// </summary>
		Watermark = Overlay,
	}
}
