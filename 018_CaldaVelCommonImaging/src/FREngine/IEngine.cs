/*
 * Declares the COM object the other interfaces start from. It reports a path string and two
 * language lists, and acts as a factory for parameter objects, regions, image modifications,
 * character parameters, language databases and recognition documents. Every member is InternalCall
 * with no managed body, so each call goes through COM under its dispatch ID, and interface results
 * come back as COM interface pointers. Objects made here, such as a region from CreateRegion, are
 * what IFRPage, IImage and IImageModification methods take as arguments.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine;

[ComImport]
[Guid("12001031-0000-1056-976E-008048D53AE3")]
[TypeIdentifier]
public interface IEngine
{
	[DispId(4)]
	string Path
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(4)]
		[return: MarshalAs(UnmanagedType.BStr)]
		get;
	}

	[DispId(6)]
	IPredefinedLanguages PredefinedLanguages
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(6)]
		[return: MarshalAs(UnmanagedType.Interface)]
		get;
	}

	[DispId(10)]
	IPredefinedLanguages AvailablePredefinedLanguages
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(10)]
		[return: MarshalAs(UnmanagedType.Interface)]
		get;
	}

	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(22)]
	[return: MarshalAs(UnmanagedType.Interface)]
	PageAnalysisParams CreatePageAnalysisParams();

	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(27)]
	[return: MarshalAs(UnmanagedType.Interface)]
	SynthesisParamsForPage CreateSynthesisParamsForPage();

	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(29)]
	[return: MarshalAs(UnmanagedType.Interface)]
	ObjectsExtractionParams CreateObjectsExtractionParams();

	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(31)]
	[return: MarshalAs(UnmanagedType.Interface)]
	PrepareImageMode CreatePrepareImageMode();

	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(44)]
	[return: MarshalAs(UnmanagedType.Interface)]
	IRegion CreateRegion();

	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(45)]
	[return: MarshalAs(UnmanagedType.Interface)]
	IImageModification CreateImageModification();

	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(48)]
	[return: MarshalAs(UnmanagedType.Interface)]
	ICharParams CreateCharParams();

	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(54)]
	[return: MarshalAs(UnmanagedType.Interface)]
	ILanguageDatabase CreateLanguageDatabase();

	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(56)]
	[return: MarshalAs(UnmanagedType.Interface)]
	FRDocument CreateFRDocument();

	/// <summary>
	/// RawDataPtr is a plain 64-bit integer rather than an IntPtr, so the caller converts the
	/// buffer address itself; PrepareMode is optional and may be left out.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(75)]
	[return: MarshalAs(UnmanagedType.Interface)]
	ImageDocument OpenBitmapBits([In] BitmapBitsFormatEnum Format, [In] int Width, [In] int Height, [In] int ByteWidth, [In] int XResolution, [In] int YResolution, [In] long RawDataPtr, [Optional][In][MarshalAs(UnmanagedType.Interface)] PrepareImageMode PrepareMode);

	/// <summary>
	/// WriteMethodCalls is true when the second argument is left out.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(81)]
	void StartLogging([In][MarshalAs(UnmanagedType.BStr)] string LogFileName, [In] bool WriteMethodCalls = true);
}
