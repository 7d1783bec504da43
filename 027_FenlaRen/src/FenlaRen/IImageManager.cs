/*
 * Drives image capture over COM. init takes an IP address and a device ID and is paired with
 * unInit, and document detection is started and stopped. captureSingle, getImage, the reset calls
 * and getCaptureSettings all work on uint image types. Those types come from registerImageType or
 * getImageTypeByName.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace FenlaRen;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FNonExtensible)]
[Guid("8E7E8EC6-05D3-48FA-87C7-E771A2CBD665")]
public interface IImageManager
{
	void init([In][MarshalAs(UnmanagedType.BStr)] string ipAddress, [In][MarshalAs(UnmanagedType.BStr)] string deviceID);

	void unInit();

	tDocumentOnReaderState isDocumentOnReader();

	void startDocumentDetection();

	void stopDocumentDetection();

	void captureSingle([In]uint imageType);

	[return: MarshalAs(UnmanagedType.Interface)]
	IDocumentImage getImage([In]uint imageType);

	void resetCaptureState([In]uint imageType);

	void resetAllCaptureStates();

	/// <summary>
	/// Takes a name and a base type and returns a uint of the same kind as the imageType parameters
	/// the other calls accept.
	/// </summary>
	uint registerImageType([In][MarshalAs(UnmanagedType.BStr)] string typeName, [In]tImageBaseType baseType);

	void unregisterImageType([In]uint imageType);

	[return: MarshalAs(UnmanagedType.Interface)]
	ICaptureSettings getCaptureSettings([In]uint imageType);

	uint getImageTypeByName([In][MarshalAs(UnmanagedType.BStr)] string typeName);

	bool supportsFeature([In]tImageManagerFeature feature);
}
