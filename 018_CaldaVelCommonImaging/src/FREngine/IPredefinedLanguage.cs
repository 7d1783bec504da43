/*
 * Describes one language entry from IPredefinedLanguages: an internal name, which is the key that
 * IPredefinedLanguages.Find takes, an external name, and its ITextLanguage.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine;

[ComImport]
[Guid("1200107B-0000-1056-976E-008048D53AE3")]
[TypeIdentifier]
public interface IPredefinedLanguage
{
	[DispId(2)]
	ITextLanguage TextLanguage
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		[return: MarshalAs(UnmanagedType.Interface)]
		get;
	}

	[DispId(3)]
	string InternalName
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		[return: MarshalAs(UnmanagedType.BStr)]
		get;
	}

	[DispId(4)]
	string ExternalName
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(4)]
		[return: MarshalAs(UnmanagedType.BStr)]
		get;
	}
}
