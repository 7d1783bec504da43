/*
 * Base COM interface for a read data object. It has flags for active and valid data, a name, a
 * data size, bytes read and a read time. getData and findDataByTag return a size together with a
 * buffer pointer. Derived interfaces repeat these slots in this exact order.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace FenlaRen;

[ComImport]
[ComConversionLoss]
[TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FNonExtensible)]
[Guid("751F32BE-FFDF-4B49-97E0-80599DACA310")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface ILDSObject
{
	void getData(out int pSize, [Out]nint ppDataBuffer);

	[DispId(2)]
	bool isActive
	{
		get;
	}

	[DispId(3)]
	bool isDataValid
	{
		get;
	}

	[DispId(4)]
	string ObjectName
	{
		[return: MarshalAs(UnmanagedType.BStr)]
		get;
	}

	[DispId(5)]
	int DataSize
	{
		get;
	}

	[DispId(6)]
	int BytesRead
	{
		get;
	}

	[DispId(7)]
	int ReadTime
	{
		get;
	}

	void findDataByTag([In]short tagID, out int pSize, [Out]nint ppDataBuffer);

	void releaseDataBuffer([In]nint ppDataBuffer);
}
