/*
 * Lists paragraphs as an enumerable COM collection, reached from IText.Paragraphs; Count and
 * Item(Index) give indexed access to each IParagraph.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine;

[ComImport]
[Guid("1200106B-0000-1056-976E-008048D53AE3")]
[DefaultMember("Element")]
[TypeIdentifier]
public interface IParagraphs : IEnumerable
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
	IParagraph Item([In] int Index);
}
