namespace FREngine
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;


	/// <summary>
	/// The <b>IBaseLanguage</b> interface describes the base
	/// language (i.e. the language of the dictionary).<br>
	/// See also the <a href="interfaces_relations.htm">Interfaces relations</a> 
	/// section in Appendix G for information about relationships between the 
	/// FREngine interfaces.<br> </br>
	/// <p>
	/// See also the <a href="object_relations.htm">Objects relations</a> 
	/// section in Appendix I for information about relationships between the 
	/// FREngine objects.<br> </br>
	/// </p>
	/// </summary>
	[Guid("1200100E-0000-1056-976E-008048D53AE3")]
	[TypeIdentifier()]
	[ComImport()]
	public interface IBaseLanguage {
	
		/// <summary>
		/// Specifies whether to accept only those words that are contained
		/// in the dictionary or all the words.
		/// </summary>
		[DispId(3)]
		bool AllowWordsFromDictionaryOnly {
			// Without MarshalAs, this bool crosses COM as a VARIANT_BOOL by default.
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(3)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(3)]
			[param: In]
			set;
		}
		/// <summary>
		/// Returns or sets the dictionary character sets according the
		/// type.
		/// </summary>
		[DispId(5)]
		[IndexerName("LetterSet")]
		string this[[In] BaseLanguageLetterSetEnum Type] {
			// IndexerName only renames the property in metadata. C# callers still write
			// language[type] with a BaseLanguageLetterSetEnum key.
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(5)]
			[return:MarshalAs(UnmanagedType.BStr)]
			get;
			// Assignment passes one whole string per letter-set type, marshaled as a BSTR.
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(5)]
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}
		/// <summary>
		/// Specifies the language ID used for dictionary processing.
		/// </summary>
		[DispId(6)]
		LanguageIdEnum LanguageId {
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(6)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(6)]
			[param: In]
			set;
		}
		/// <summary>
		/// Specifies the available dictionaries for the base language.
		/// </summary>
		[DispId(13)]
		IDictionaryDescriptions DictionaryDescriptions {
			// This property is get-only, so callers work through the returned object rather than
			// assigning a new one.
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(13)]
			[return:MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}
}
