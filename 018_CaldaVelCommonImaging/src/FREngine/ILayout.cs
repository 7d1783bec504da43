/*
 * Gives read-only access to a layout's block collection and its integer width and height;
 * IFRPage.Layout is where a layout is read or set.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine;

[ComImport]
[Guid("12001056-0000-1056-976E-008048D53AE3")]
[TypeIdentifier]
public interface ILayout
{
	[DispId(2)]
	ILayoutBlocks Blocks
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		[return: MarshalAs(UnmanagedType.Interface)]
		get;
	}

	[DispId(15)]
	int Width
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(15)]
		get;
	}

	[DispId(16)]
	int Height
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(16)]
		get;
	}
}
