namespace FREngine
{
	using System;

	// FineReader Engine interop types that the code calls and that the embedded interop set above lacks
	// (the document, page, parameter and language objects); members are those the code uses.

	/// <summary>Document made of image pages, to analyse and recognise.</summary>
	public interface FRDocument
	{
		FRPages Pages { get; }
		void AddImageDocument(ImageDocument ImageDocument);
	}

	/// <summary>Pages of a document.</summary>
	public interface FRPages
	{
		int Count { get; }
		FRPage Item(int Index);
	}

	/// <summary>A page of a document.</summary>
	public interface FRPage : IFRPage
	{
	}

	/// <summary>An opened image, with its black-and-white form used for recognition.</summary>
	public interface ImageDocument
	{
		IImage BlackWhiteImage { get; }
	}

	/// <summary>How an image is prepared when it is opened.</summary>
	public interface PrepareImageMode
	{
		bool InvertImage { get; set; }
		RotationTypeEnum Rotation { get; set; }
	}

	/// <summary>Rotation applied when an image is opened.</summary>
	public enum RotationTypeEnum
	{
		/// <summary>
		/// These numbers are passed to the engine as they stand, so the members must keep these
		/// values.
		/// </summary>
		RT_NoRotation = 0,
		RT_Clockwise = 1,
		RT_Upsidedown = 2,
		RT_Counterclockwise = 3
	}

	/// <summary>Clean-up done when objects are extracted from a page.</summary>
	public interface ObjectsExtractionParams
	{
		bool RemoveGarbage { get; set; }
		bool RemoveTexture { get; set; }
	}

	/// <summary>Three-valued switch of the synthesis parameters.</summary>
	public enum ThreeStatePropertyValueEnum
	{
		/// <summary>
		/// These numbers are passed to the engine as they stand and must not be renumbered.
		/// </summary>
		TSPV_No = 0,
		TSPV_Yes = 1,
		TSPV_Auto = 2
	}

	/// <summary>What the document synthesis of a recognised page detects.</summary>
	public interface SynthesisParamsForPage
	{
		ThreeStatePropertyValueEnum DetectBackgroundColor { get; set; }
		bool DetectDocumentLinks { get; set; }
		bool DetectHyperlinks { get; set; }
		ThreeStatePropertyValueEnum DetectTextColor { get; set; }
	}

	/// <summary>What the layout analysis of a page looks for.</summary>
	public interface PageAnalysisParams
	{
		bool DetectBarcodes { get; set; }
		bool DetectPictures { get; set; }
		bool DetectSeparators { get; set; }
		bool DetectTables { get; set; }
		bool DetectText { get; set; }
		bool DetectVectorGraphics { get; set; }
		BarcodeParams BarcodeParams { get; }
	}

	/// <summary>Barcode types (BarcodeTypeEnum mask) and orientations searched for.</summary>
	public interface BarcodeParams
	{
		/// <summary>
		/// Type is an int mask, not a single enum value, so several barcode types can be searched
		/// for at once.
		/// </summary>
		int Type { get; set; }
		int Orientation { get; set; }
	}

	/// <summary>Kinds of print (a mask of them goes in <see cref="RecognizerParams.TextTypes"/>).</summary>
	[Flags]
	public enum TextTypeEnum
	{
		/// <summary>
		/// Each member is a single bit, so members combine. For example, TT_Normal | TT_OCR_B is
		/// 0x0011.
		/// </summary>
		TT_Normal = 0x0001,
		TT_Typewriter = 0x0002,
		TT_Matrix = 0x0004,
		TT_OCR_A = 0x0008,
		TT_OCR_B = 0x0010,
		TT_MICR_E13B = 0x0020
	}

	/// <summary>How the text of a block is recognised.</summary>
	public interface RecognizerParams
	{
		bool BalancedMode { get; set; }
		bool ExactConfidenceCalculation { get; set; }
		bool FastMode { get; set; }
		bool OneLinePerBlock { get; set; }
		bool OneWordPerLine { get; set; }
		bool ProhibitHyphenation { get; set; }
		bool ProhibitInterblockHyphenation { get; set; }
		bool ProhibitItalic { get; set; }
		bool ProhibitSubscript { get; set; }
		bool ProhibitSuperscript { get; set; }
		bool UseBuiltInPatterns { get; set; }
		string UserPatternsFile { get; set; }
		ITextLanguage TextLanguage { get; set; }
		/// <summary>
		/// This is an int rather than TextTypeEnum, so combined TextTypeEnum flags are cast to int
		/// when set.
		/// </summary>
		int TextTypes { get; set; }
		CaseRecognitionModeEnum CaseRecognitionMode { get; set; }
		void SetPredefinedTextLanguage(string LanguageName);
	}

	/// <summary>A block of text.</summary>
	public interface ITextBlock : IBlock
	{
		IText Text { get; }
		RecognizerParams RecognizerParams { get; }
	}

	/// <summary>A recognition language made of base languages.</summary>
	public interface ITextLanguage
	{
		IBaseLanguages BaseLanguages { get; }
	}

	/// <summary>A dictionary of a base language.</summary>
	public interface IDictionaryDescription
	{
		DictionaryTypeEnum Type { get; }
		IRegExpDictionaryDescription GetAsRegExpDictionaryDescription();
	}

	/// <summary>A dictionary given as a regular expression.</summary>
	public interface IRegExpDictionaryDescription
	{
		void SetText(string RegularExpression);
	}

	/// <summary>Language of a base language, as a Windows language identifier.</summary>
	public enum LanguageIdEnum
	{
	}
}
