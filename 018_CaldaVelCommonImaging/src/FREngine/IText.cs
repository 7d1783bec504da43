/*
 * Exposes the text's paragraph collection as a read-only IParagraphs under dispatch ID 2.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine;

[ComImport]
[Guid("1200109D-0000-1056-976E-008048D53AE3")]
[TypeIdentifier]
public interface IText
{
	[DispId(2)]
	IParagraphs Paragraphs
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		[return: MarshalAs(UnmanagedType.Interface)]
		get;
	}
}
