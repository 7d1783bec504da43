namespace FREngine
{
	using System;
	using System.Collections;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;


	[Guid("1200100D-0000-1056-976E-008048D53AE3")]
	[DefaultMember("Element")][TypeIdentifier()]
	[ComImport()]
	public interface IBarcodeText : IEnumerable {
	
		/// <summary>
		/// Returns the number of the elements in 
		/// a text line collection.
		/// </summary>
		[DispId(3)]
		int Count { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(3)] get; }
		/// <summary>
		/// Symbols are fetched one at a time across COM. Count bounds the indexes to pass.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(4)]
		[return:MarshalAs(UnmanagedType.Interface)]
		IBarcodeSymbol Item([In] int Index);
	}
}
