/*
 * Wraps an enumerable COM collection of dictionary descriptions, whose only declared operation,
 * AddNew, creates an entry of the given DictionaryTypeEnum type and returns its interface.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine;

[ComImport]
[Guid("12001028-0000-1056-976E-008048D53AE3")]
[DefaultMember("Element")]
[TypeIdentifier]
public interface IDictionaryDescriptions : IEnumerable
{
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(7)]
	[return: MarshalAs(UnmanagedType.Interface)]
	IDictionaryDescription AddNew([In] DictionaryTypeEnum Type);
}
