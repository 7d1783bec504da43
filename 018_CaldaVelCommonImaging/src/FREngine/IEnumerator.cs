/*
 * Enumerates a COM collection by hand: MoveNext returns a bool, and Current yields the present
 * element, marshaled from a VARIANT into object.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine;

[ComImport]
[Guid("12001035-0000-1056-976E-008048D53AE3")]
[TypeIdentifier]
public interface IEnumerator
{
	[DispId(1)]
	object Current
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1)]
		[return: MarshalAs(UnmanagedType.Struct)]
		get;
	}

	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(2)]
	bool MoveNext();
}
