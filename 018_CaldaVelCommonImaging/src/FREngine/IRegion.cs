/*
 * Builds an area out of rectangles, each passed to AddRect by its left, top, right and bottom
 * edges.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine;

[ComImport]
[Guid("12001083-0000-1056-976E-008048D53AE3")]
[TypeIdentifier]
public interface IRegion
{
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(2)]
	void AddRect([In] int Left, [In] int Top, [In] int Right, [In] int Bottom);
}
