/*
 * Redeclares every ILDSObject member unchanged, so the same data calls are reached under this
 * interface's own GUID.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace FenlaRen;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("9DBFEEE6-2A39-4720-A654-685808C48D7F")]
[TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FNonExtensible)]
public interface IEF_CVCA : ILDSObject
{
	/// <summary>
	/// These new redeclarations rebuild the base vtable layout, which interop does not inherit for
	/// IUnknown interfaces. Keep them in the same order and with the same signatures as ILDSObject.
	/// </summary>
	new void getData(out int pSize, [Out]nint ppDataBuffer);

	[DispId(2)]
	new bool isActive
	{
		get;
	}

	[DispId(3)]
	new bool isDataValid
	{
		get;
	}

	[DispId(4)]
	new string ObjectName
	{
		[return: MarshalAs(UnmanagedType.BStr)]
		get;
	}

	[DispId(5)]
	new int DataSize
	{
		get;
	}

	[DispId(6)]
	new int BytesRead
	{
		get;
	}

	[DispId(7)]
	new int ReadTime
	{
		get;
	}

	new void findDataByTag([In]short tagID, out int pSize, [Out]nint ppDataBuffer);

	new void releaseDataBuffer([In]nint ppDataBuffer);
}
