/*
 * Exposes one document's captured results through COM: images chosen by a numeric type, MRZ data,
 * a detected RFID tag, and barcodes read by count and index.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace FenlaRen;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FNonExtensible)]
[ComConversionLoss]
[Guid("B65D85A9-6A31-486C-B071-12D5A6415FD8")]
public interface IDocumentData
{
	[return: MarshalAs(UnmanagedType.Interface)]
	IDocumentImage getImage([In]uint imageType);

	[return: MarshalAs(UnmanagedType.Interface)]
	IMRZData getMRZData();

	[return: MarshalAs(UnmanagedType.Interface)]
	IRFIDTag2 getDetectedRFIDTag();

	int getBarcodeCount();

	[return: MarshalAs(UnmanagedType.Interface)]
	IBarcode getBarcodeAt([In]int index);

	/// <summary>
	/// The size comes back through pSize, while the buffer address is passed as a native-sized
	/// integer.
	/// </summary>
	void getFeatureImageAsBMP([In]tDatagroup index, [In]short featureIndex, out int pSize, [Out]nint ppImage);
}
