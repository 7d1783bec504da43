namespace FREngine
{
	using System;
	using System.Collections;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;


	/// <summary>
	/// ComImport with this Guid makes casts query the native object for the interface, so the Guid
	/// must not change. AddNew returns the entry it added, and that entry is configured through the
	/// returned object.
	/// </summary>
	[Guid("1200100F-0000-1056-976E-008048D53AE3")]
	[DefaultMember("Element")][TypeIdentifier()]
	[ComImport()]
	public interface IBaseLanguages : IEnumerable {
	
		/// <summary>
		/// Returns the number of languages used by
		/// FREngine for recognition for the current thread.<br>
		/// See also <a href="CurrentDocumentProcessingParams.htm">
		/// CurrentDocumentProcessingParams </a>object
		/// and <a href="BaseLanguage.htm">BaseLanguage</a> object.
		/// </br></summary>
		[DispId(3)]
		int Count { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(3)] get; }
		/// <summary>
		/// Returns the language object at the specified position 
		/// in the collection.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(4)]
		[return:MarshalAs(UnmanagedType.Interface)]
		IBaseLanguage Item([In] int Index);
		/// <summary>
		/// Adds a new language to the growth set of the
		/// languages used by FREngine for the current thread.<br>
		/// See also <a href="CurrentDocumentProcessingParams.htm">
		/// CurrentDocumentProcessingParams </a>object
		/// and <a href="BaseLanguage.htm">BaseLanguage</a> object.
		/// </br></summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(7)]
		[return:MarshalAs(UnmanagedType.Interface)]
		IBaseLanguage AddNew();
	}
}
