/*
 * Lists a layout's blocks as an enumerable COM collection, read through Count and Item(Index), and
 * adds blocks through AddNew.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine;

[ComImport]
[Guid("12001057-0000-1056-976E-008048D53AE3")]
[DefaultMember("Element")]
[TypeIdentifier]
public interface ILayoutBlocks : IEnumerable
{
	[DispId(3)]
	int Count
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		get;
	}

	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(4)]
	[return: MarshalAs(UnmanagedType.Interface)]
	IBlock Item([In] int Index);

	/// <summary>
	/// BlockRegion is optional, and Position is -1 when left out; that value goes to the COM object
	/// unchanged.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(7)]
	[return: MarshalAs(UnmanagedType.Interface)]
	IBlock AddNew([In] BlockTypeEnum BlockType, [In][Optional][MarshalAs(UnmanagedType.Interface)] IRegion BlockRegion, [In] int Position = -1);
}
