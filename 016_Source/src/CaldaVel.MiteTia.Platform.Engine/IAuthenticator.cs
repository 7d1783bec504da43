using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.DocumentAudit;

namespace CaldaVel.MiteTia.Platform.Engine
{
	/// <summary>
	/// IAuthenticator interface.
	/// </summary>
	internal interface IAuthenticator
	{
		/// <summary>
		/// Authenticate the specified document and docAuth.
		/// </summary>
		/// <param name="document">Document.</param>
		/// <param name="docAuth">Document authentication.</param>
		/// <param name="audit">Audit.</param>
		void Authenticate(IDocument document, DocumentAuthentication docAuth, IAuditEntry audit);
	}
}
