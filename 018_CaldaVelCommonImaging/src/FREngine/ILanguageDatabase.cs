/*
 * Builds text languages: LoadFrom reads from a folder path, CreateTextLanguage makes a language,
 * and CreateCompoundTextLanguage makes one from a language name, each returned as an
 * ITextLanguage.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine;

[ComImport]
[Guid("12001055-0000-1056-976E-008048D53AE3")]
[TypeIdentifier]
public interface ILanguageDatabase
{
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(2)]
	void LoadFrom([In][MarshalAs(UnmanagedType.BStr)] string FolderPath);

	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(3)]
	[return: MarshalAs(UnmanagedType.Interface)]
	ITextLanguage CreateTextLanguage();

	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(4)]
	[return: MarshalAs(UnmanagedType.Interface)]
	ITextLanguage CreateCompoundTextLanguage([In][MarshalAs(UnmanagedType.BStr)] string LanguageName);
}
