/*
 * Extends ILDSObject for one data object and adds containsDataGroup, which reports whether a given
 * datagroup is present.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace FenlaRen;

[ComImport]
[TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FNonExtensible)]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("D9FCA5B0-00CA-44DF-AF1C-922F3A4F2097")]
public interface IEF_COM : ILDSObject
{
	/// <summary>
	/// Base members are redeclared with new because an IUnknown-based interop interface does not
	/// carry its base's slots. They must come first and in the base order, so that
	/// containsDataGroup lands in the slot after them.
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

	bool containsDataGroup([In] tDatagroup index);
}
