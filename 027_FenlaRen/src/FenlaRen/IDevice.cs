/*
 * Declares the reader device as a COM interface called through its IUnknown vtable. Each method
 * takes the next slot in declaration order, so reordering members would call the wrong native
 * function. It also hands out the image manager and the RFID manager.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace FenlaRen;

[ComImport]
[Guid("5DC59E6D-C67C-4002-A9C2-136CC3D4D0EA")]
[TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FNonExtensible)]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IDevice
{
	void Connect();

	void Disconnect();

	bool IsConnected();

	/// <summary>
	/// The three security-module names cross as BSTRs and are passed in this order.
	/// </summary>
	void SetSecurityModules([In][MarshalAs(UnmanagedType.BStr)] string PACertificateProvider, [In][MarshalAs(UnmanagedType.BStr)] string KeyManager, [In][MarshalAs(UnmanagedType.BStr)] string TACertificateProvider);

	[return: MarshalAs(UnmanagedType.Interface)]
	IImageManager GetImageManager();

	[return: MarshalAs(UnmanagedType.Interface)]
	IRFIDManager2 GetRFIDManager();

	void SetLED([In] tStatusLED led, [In] bool set);

	void SetBuzzer([In] int frequency, [In] int volume, [In] int Time);

	tDocumentOnDeviceState IsDocumentOnDevice();

	void startDocumentDetection();

	void CancelDocumentDetection();
}
