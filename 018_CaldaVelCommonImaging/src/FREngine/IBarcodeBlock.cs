/*
 * COM interface for a barcode block, extending IBlock with its barcode type and its recognized
 * content as an IBarcodeText collection of symbols.
 */
namespace FREngine
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;


	[Guid("1200100A-0000-1056-976E-008048D53AE3")]
	[TypeIdentifier()]
	[ComImport()]
	public interface IBarcodeBlock : IBlock {
	
		/// <summary>
		/// Read-only, unlike BarcodeText below, which also has a setter.
		/// </summary>
		[DispId(52)]
		BarcodeTypeEnum BarcodeType { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(52)] get; }
		/// <summary>
		/// Specifies the contents of the recognized barcode block as
		/// text.
		/// </summary>
		[DispId(53)]
		IBarcodeText BarcodeText {
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(53)]
			[return:MarshalAs(UnmanagedType.Interface)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(53)]
			[param: In, MarshalAs(UnmanagedType.Interface)]
			set;
		}
	}
}
