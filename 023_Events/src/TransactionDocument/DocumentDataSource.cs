namespace CaldaVel.MiteTia.SDK.TransactionDocument {
	/// <summary>
	/// Specifies the data sources that held the record for a document field.
	/// </summary>
	public enum DocumentDataSource {

		/// <summary>
		/// Data source is unknown.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// 1D barcode data source.
		/// </summary>
		Barcode1D = 1,

		/// <summary>
		/// 2D barcode data source.
		/// </summary>
		Barcode2D = 2,

		/// <summary>
		/// Contactless chip data source.
		/// </summary>
		ContactlessChip = 3,

		/// <summary>
		/// Machine readable zone data source.
		/// </summary>
		MachineReadableZone = 4,

		/// <summary>
		/// Magnetic stripe data source.
		/// </summary>
		MagneticStripe = 5,

		/// <summary>
		/// Visual inspection zone data source.
		/// </summary>
		VisualInspectionZone = 6,

		/// <summary>
		/// Other data source.
		/// </summary>
		Other = 7,
	}
}
