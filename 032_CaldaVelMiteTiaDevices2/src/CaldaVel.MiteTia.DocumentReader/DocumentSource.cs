namespace CaldaVel.MiteTia.DocumentReader
{
	/// <summary>
	/// A source of document data that a caller asks a reader to capture (see DocumentReaderImpl.RequestCaptures).
	/// </summary>
	public abstract class DocumentSource
	{
	}

	/// <summary>
	/// A binary data source: barcode, MRZ, magnetic stripe, chip.
	/// </summary>
	public class BinarySource : DocumentSource
	{
		public BinarySource(BinaryDataSource source) { Source = source; }

		public BinaryDataSource Source { get; set; }
	}

	/// <summary>
	/// An image source: a document side under one light.
	/// </summary>
	public class ImageSource : DocumentSource
	{
		public ImageSource(DocumentSide side, LightSource light) { Side = side; Light = light; }

		public DocumentSide Side { get; set; }

		public LightSource Light { get; set; }
	}

	/// <summary>
	/// Says which binary data a BinarySource refers to. None and AllBinary belong to the same enum
	/// as the single sources.
	/// </summary>
	public enum BinaryDataSource
	{
		None,
		Barcode,
		ContactCard,
		MagneticStripe,
		MRZ,
		AllBinary,
		Registry,
		Backbone,
		REST,
		Database,
		ContactlessChip
	}

	/// <summary>
	/// The lighting of an ImageSource. Each side and light pair is its own source.
	/// </summary>
	public enum LightSource
	{
		DualWhite,
		Contoured,
		MonoWhite,
		TrueSingle,
		Infrared850,
		Ultraviolet390
	}

	public enum DocumentSide
	{
		Front,
		Back
	}
}
