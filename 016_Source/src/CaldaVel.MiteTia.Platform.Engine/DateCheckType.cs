using System.Diagnostics.CodeAnalysis;

namespace CaldaVel.MiteTia.Platform.Engine
{
	/// <summary>
	/// Values are set explicitly, 0 to 3; give new members new values rather than renumbering
	/// existing ones.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude=true)]
	internal enum DateCheckType
	{
		/// <summary>
		/// Birth date.
		/// </summary>
		[SuppressMessageAttribute("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", Justification = "local naming")]
		BirthDateCheck = 0,
		/// <summary>
		/// Issue date.
		/// </summary>
		IssueDateCheck = 1,
		/// <summary>
		/// Expiration date.
		/// </summary>
		ExpirationDateCheck = 2,
		/// <summary>
		/// Check for an expired document.
		/// </summary>
		ExpiredDocumentCheck = 3
	}

}
