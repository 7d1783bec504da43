/*
 * Represents one page: it exposes its image document and a layout that can be read or set, and
 * runs barcode extraction, region analysis and recognition inside the COM object. The parameter
 * objects these methods take come from the IEngine factory methods.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine;

[ComImport]
[Guid("12001041-0000-1056-976E-008048D53AE3")]
[TypeIdentifier]
public interface IFRPage
{
	[DispId(2)]
	ImageDocument ImageDocument
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		[return: MarshalAs(UnmanagedType.Interface)]
		get;
	}

	[DispId(3)]
	ILayout Layout
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		[return: MarshalAs(UnmanagedType.Interface)]
		get;
		// The setter passes a layout interface pointer into the page.
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		[param: In]
		[param: MarshalAs(UnmanagedType.Interface)]
		set;
	}

	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(15)]
	void ExtractBarcodes([In][Optional][MarshalAs(UnmanagedType.Interface)] BarcodeParams BarcodeParams, [In][Optional][MarshalAs(UnmanagedType.Interface)] ObjectsExtractionParams ExtractionParams);

	/// <summary>
	/// Region is the only required argument; the three parameter objects are optional and may be
	/// left out.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(16)]
	void AnalyzeRegion([In][MarshalAs(UnmanagedType.Interface)] IRegion Region, [In][Optional][MarshalAs(UnmanagedType.Interface)] PageAnalysisParams AnalysisParams, [In][Optional][MarshalAs(UnmanagedType.Interface)] ObjectsExtractionParams ExtractionParams, [In][Optional][MarshalAs(UnmanagedType.Interface)] RecognizerParams RecognizerParams);

	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(18)]
	void Recognize([In][Optional][MarshalAs(UnmanagedType.Interface)] SynthesisParamsForPage SynthesisParamsForPage, [In][Optional][MarshalAs(UnmanagedType.Interface)] ObjectsExtractionParams ExtractionParams);
}
