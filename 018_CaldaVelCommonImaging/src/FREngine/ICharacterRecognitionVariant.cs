/*
 * Exposes one recognition alternative for a character as a read-only COM view: the character as a
 * BSTR string plus two integer confidence values, read through dispatch IDs 2, 3 and 7.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine;

[ComImport]
[Guid("12001016-0000-1056-976E-008048D53AE3")]
[TypeIdentifier]
public interface ICharacterRecognitionVariant
{
	[DispId(2)]
	string Character
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		[return: MarshalAs(UnmanagedType.BStr)]
		get;
	}

	[DispId(3)]
	int CharConfidence
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		get;
	}

	[DispId(7)]
	int OldCharConfidence
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(7)]
		get;
	}
}
