/*
 * Describes one captured image as a COM object. Its dimensions in pixels and millimetres, stride,
 * colour type and capture time are read-only properties. Raw or BMP bytes come out through
 * size-and-pointer calls, and cut returns a new image for a sub-rectangle.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace FenlaRen;

[ComImport]
[Guid("77056D0F-9C28-4EEF-BD84-467B18B047E9")]
[ComConversionLoss]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FNonExtensible)]
public interface IDocumentImage
{
	void getImageData(out int pSize, [Out]nint ppImageBuffer);

	/// <summary>
	/// DispIds are dispatch IDs only; calls go through the vtable, where each getter takes the next
	/// slot.
	/// </summary>
	[DispId(2)]
	tColorType ColorType
	{
		get;
	}

	[DispId(3)]
	ushort WidthPixel
	{
		get;
	}

	[DispId(4)]
	ushort HeightPixel
	{
		get;
	}

	[DispId(5)]
	double WidthMM
	{
		get;
	}

	[DispId(6)]
	double HeightMM
	{
		get;
	}

	[DispId(7)]
	ushort Stride
	{
		get;
	}

	void getImageAsBMP(out int pSize, [Out]nint ppImage);

	void releaseImageBuffer([In][Out]nint ppImageBuffer);

	[DispId(10)]
	int CaptureTime
	{
		get;
	}

	[return: MarshalAs(UnmanagedType.Interface)]
	IDocumentImage cut([In]double left, [In]double top, [In]double width, [In]double height);
}
