/*
 * Wraps the native handle that IImage.GetBitmap returns, exposing it as a read-only IntPtr.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine;

[ComImport]
[Guid("12001048-0000-1056-976E-008048D53AE3")]
[TypeIdentifier]
public interface IHandle
{
	[DispId(2)]
	IntPtr Handle
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		get;
	}
}
