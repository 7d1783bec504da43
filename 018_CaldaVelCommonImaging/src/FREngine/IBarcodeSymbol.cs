/*
 * COM interface for one symbol of a barcode's text: its character as a BSTR-marshaled string, its
 * bounding box edges and an integer confidence, all read-only.
 */
namespace FREngine
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;


	[Guid("1200100C-0000-1056-976E-008048D53AE3")]
	[TypeIdentifier()]
	[ComImport()]
	public interface IBarcodeSymbol {
	
		[DispId(2)]
		string Character { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(2)] [return: MarshalAs(UnmanagedType.BStr)] get; }
		/// <summary>
		/// Member order defines the COM vtable slots of this imported interface, so members must
		/// not be reordered.
		/// </summary>
		[DispId(3)]
		int Left { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(3)] get; }
		[DispId(4)]
		int Top { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(4)] get; }
		[DispId(5)]
		int Right { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(5)] get; }
		[DispId(6)]
		int Bottom { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(6)] get; }
		[DispId(7)]
		int CharConfidence { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(7)] get; }
	}
}
