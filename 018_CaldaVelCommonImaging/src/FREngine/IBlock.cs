namespace FREngine
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;


	/// <summary>
	/// The <b>IBlock</b> interface represents 
	/// a block in the interpreted document.
	/// For reference about relationships between interfaces 
	/// see <a href="interfaces_relations.htm">Interfaces relations</a> 
	/// section in Appendix G.<br>See also
	/// <a href="object_relations.htm">Objects relations</a> 
	/// section in Appendix I.
	/// </br></summary>
	[Guid("12001011-0000-1056-976E-008048D53AE3")]
	[TypeIdentifier()]
	[ComImport()]
	public interface IBlock {
	
		/// <summary>
		/// Specifies the type of the block.
		/// </summary>
		[DispId(2)]
		BlockTypeEnum Type { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(2)] get; }
		/// <summary>
		/// Returns the text block.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(10)]
		[return:MarshalAs(UnmanagedType.Interface)]
		ITextBlock GetAsTextBlock();
		/// <summary>
		/// Returns the barcode block.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(11)]
		[return:MarshalAs(UnmanagedType.Interface)]
		IBarcodeBlock GetAsBarcodeBlock();
	}
}
