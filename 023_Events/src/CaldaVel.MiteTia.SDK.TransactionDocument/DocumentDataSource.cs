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

		/// <summary>
		/// Same as <see cref="Unknown"/>.
		/// </summary>
		Unspecified = Unknown,

		/// <summary>
		/// Same as <see cref="Unknown"/>.
		/// </summary>
		First = Unknown,

		/// <summary>
		/// Same as <see cref="MachineReadableZone"/>.
		/// </summary>
		MRZ = MachineReadableZone,

		/// <summary>
		/// Same as <see cref="MachineReadableZone"/>.
		/// </summary>
		Mrz = MachineReadableZone,

		/// <summary>
		/// Same as <see cref="Barcode2D"/>.
		/// </summary>
		PDF = Barcode2D,

		/// <summary>
		/// Same as <see cref="Barcode2D"/>.
		/// </summary>
		PDF417 = Barcode2D,

		/// <summary>
		/// Same as <see cref="Barcode2D"/>.
		/// </summary>
		BarcodeData = Barcode2D,

		/// <summary>
		/// Same as <see cref="MagneticStripe"/>.
		/// </summary>
		Magstripe = MagneticStripe,

		/// <summary>
		/// Same as <see cref="VisualInspectionZone"/>.
		/// </summary>
		OCR = VisualInspectionZone,

		/// <summary>
		/// Same as <see cref="VisualInspectionZone"/>.
		/// </summary>
		Ocr = VisualInspectionZone,

		/// <summary>
		/// Same as <see cref="VisualInspectionZone"/>.
		/// </summary>
		Image = VisualInspectionZone,

		/// <summary>
		/// Same as <see cref="VisualInspectionZone"/>.
		/// </summary>
		CroppedImage = VisualInspectionZone,

		/// <summary>
		/// Same as <see cref="Other"/>.
		/// </summary>
		Computed = Other,

		/// <summary>
		/// Same as <see cref="Other"/>.
		/// </summary>
		Calculated = Other,

		/// <summary>
		/// Same as <see cref="Other"/>.
		/// </summary>
		Calculation = Other,

		/// <summary>
		/// Same as <see cref="Other"/>.
		/// </summary>
		Predefined = Other,

		/// <summary>
		/// Same as <see cref="Other"/>.
		/// </summary>
		Report = Other,
	}
}
