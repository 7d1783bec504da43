namespace FREngine
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;


	/// <summary>
	/// The <b>ICharParams</b> interface represents a character interpreted in the 
	/// processed document.
	/// </summary>
	[Guid("12001018-0000-1056-976E-008048D53AE3")]
	[TypeIdentifier()]
	[ComImport()]
	public interface ICharParams {
	
		/// <summary>
		/// The horizontal coordinate of the left boundary of
		/// the character.
		/// </summary>
		[DispId(22)]
		int Left { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(22)] get; }
		/// <summary>
		/// The vertical coordinate of the top boundary of the
		/// character.
		/// </summary>
		[DispId(23)]
		int Top { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(23)] get; }
		/// <summary>
		/// The horizontal coordinate
		/// of the right boundary of the character.
		/// </summary>
		[DispId(24)]
		int Right { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(24)] get; }
		/// <summary>
		/// The vertical coordinate of the bottom boundary
		/// of the character.
		/// </summary>
		[DispId(25)]
		int Bottom { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(25)] get; }
		/// <summary>
		/// Specifies the character recognition variant used to recognize 
		/// the character.
		/// </summary>
		[DispId(30)]
		ICharacterRecognitionVariant SelectedCharacterRecognitionVariant {
			// The result is an interface pointer held in a runtime callable wrapper. Each property
			// here, including the box edges, is a separate COM call, so read each value once per
			// character instead of repeatedly.
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(30)]
			[return:MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}
}
