using System.Diagnostics.CodeAnalysis;

using CaldaVel.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.DocumentAudit;

namespace CaldaVel.MiteTia.Platform.Engine
{
	/// <summary>
	/// IClassifier interface.
	/// </summary>
	[SuppressMessageAttribute("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "OK as is")]
	internal interface IClassifier
	{
		/// <summary>
		/// Classify the specified document, libraryDocument and audit.
		/// </summary>
		/// <param name="document">Document.</param>
		/// <param name="libraryDocument">Library document.</param>
		/// <param name="audit">Audit.</param>
		ClassifierResult Classify(IDocument document, CaldaVel.MiteTia.DocumentLibrary.Document libraryDocument, IAuditEntry audit);
	}
}
