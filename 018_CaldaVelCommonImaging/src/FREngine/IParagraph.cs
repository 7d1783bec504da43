/*
 * Describes a paragraph: its line collection, a bounding box given as Left, Top, Right and Bottom
 * integers, and per-character parameters.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine;

[ComImport]
[Guid("12001067-0000-1056-976E-008048D53AE3")]
[TypeIdentifier]
public interface IParagraph
{
	[DispId(3)]
	IParagraphLines Lines
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		[return: MarshalAs(UnmanagedType.Interface)]
		get;
	}

	[DispId(5)]
	int Left
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(5)]
		get;
	}

	[DispId(6)]
	int Top
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(6)]
		get;
	}

	[DispId(7)]
	int Right
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(7)]
		get;
	}

	[DispId(8)]
	int Bottom
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(8)]
		get;
	}

	/// <summary>
	/// Instead of returning a value, this fills a Result object the caller supplies, such as one
	/// from IEngine.CreateCharParams; Position selects the character.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(11)]
	void GetCharParams([In] int Position, [In][MarshalAs(UnmanagedType.Interface)] ICharParams Result);
}
