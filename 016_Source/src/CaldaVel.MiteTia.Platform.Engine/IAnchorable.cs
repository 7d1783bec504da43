using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;

namespace CaldaVel.MiteTia.Platform.Engine
{
	/// <summary>
	/// IAnchorable interface.
	/// </summary>
	internal interface IAnchorable
	{
		/// <summary>
		/// Anchor the specified document and libraryAnchor.
		/// </summary>
		/// <param name="document">Document.</param>
		/// <param name="libraryAnchor">Library anchor.</param>
		DocumentAnchor Anchor(IDocument document, Anchor libraryAnchor);
	}
}
