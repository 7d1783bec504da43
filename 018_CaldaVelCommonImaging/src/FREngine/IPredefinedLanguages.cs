/*
 * Holds a set of language entries of the kind that IEngine.PredefinedLanguages and
 * AvailablePredefinedLanguages return.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine;

[ComImport]
[Guid("1200107C-0000-1056-976E-008048D53AE3")]
[DefaultMember("Element")]
[TypeIdentifier]
public interface IPredefinedLanguages : IEnumerable
{
	/// <summary>
	/// This hides IEnumerable's GetEnumerator and returns this namespace's IEnumerator, which is
	/// walked with MoveNext and Current.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(1)]
	[return: MarshalAs(UnmanagedType.Interface)]
	new IEnumerator GetEnumerator();

	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(5)]
	[return: MarshalAs(UnmanagedType.Interface)]
	IPredefinedLanguage Find([In][MarshalAs(UnmanagedType.BStr)] string InternalName);
}
