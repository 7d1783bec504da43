/*
 * Collects changes for an image; AddInvertRegion takes an IRegion, which IEngine.CreateRegion
 * creates and AddRect fills.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine;

[ComImport]
[Guid("1200104F-0000-1056-976E-008048D53AE3")]
[TypeIdentifier]
public interface IImageModification
{
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(6)]
	void AddInvertRegion([In][MarshalAs(UnmanagedType.Interface)] IRegion Region);
}
