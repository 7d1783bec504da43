/*
 * Reports an image's width, height, and X and Y resolution, and produces a bitmap handle through
 * GetBitmap.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine;

[ComImport]
[Guid("1200104C-0000-1056-976E-008048D53AE3")]
[TypeIdentifier]
public interface IImage
{
	[DispId(2)]
	int Width
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		get;
	}

	[DispId(3)]
	int Height
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		get;
	}

	[DispId(4)]
	int XResolution
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(4)]
		get;
	}

	[DispId(5)]
	int YResolution
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(5)]
		get;
	}

	/// <summary>
	/// Modification is an IImageModification, which IEngine.CreateImageModification creates and
	/// AddInvertRegion fills with regions.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(8)]
	[return: MarshalAs(UnmanagedType.Interface)]
	IHandle GetBitmap([In][MarshalAs(UnmanagedType.Interface)] IImageModification Modification);
}
