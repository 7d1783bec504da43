/*
 * Describes one line of a paragraph by its four bounding edges and the run of characters it
 * covers, and links back to the owning IEngine through Application.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine;

[ComImport]
[Guid("12001068-0000-1056-976E-008048D53AE3")]
[TypeIdentifier]
public interface IParagraphLine
{
	[DispId(1)]
	IEngine Application
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1)]
		[return: MarshalAs(UnmanagedType.Interface)]
		get;
	}

	[DispId(2)]
	int Left
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		get;
	}

	[DispId(3)]
	int Top
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		get;
	}

	[DispId(4)]
	int Right
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(4)]
		get;
	}

	[DispId(5)]
	int Bottom
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(5)]
		get;
	}

	/// <summary>
	/// FirstCharIndex and CharactersCount together give a range: with FirstCharIndex 10 and
	/// CharactersCount 5, the line covers positions 10 through 14.
	/// </summary>
	[DispId(8)]
	int FirstCharIndex
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(8)]
		get;
	}

	[DispId(9)]
	int CharactersCount
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(9)]
		get;
	}
}
