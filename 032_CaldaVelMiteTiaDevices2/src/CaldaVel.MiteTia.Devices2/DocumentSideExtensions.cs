using CaldaVel.MiteTia.Common;

namespace CaldaVel.MiteTia.Devices2
{
	/// <summary>
	/// Helpers for document sides.
	/// </summary>
	internal static class DocumentSideExtensions
	{
		/// <summary>
		/// The other side of the document (front for back and back for front).
		/// </summary>
		public static DocumentSide Reverse(this DocumentSide side)
		{
			return side == DocumentSide.Front ? DocumentSide.Back : DocumentSide.Front;
		}
	}
}
