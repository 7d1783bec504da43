// Stand-in for the VintaSoft Imaging SDK (Vintasoft.Imaging.dll), which no registry serves. PALIDIN only registers its
// licence with it at start and uses none of its imaging; the stand-in records the registration and grants nothing.
namespace Vintasoft.Imaging
{
	/// <summary>Settings of the imaging library as a whole.</summary>
	public static class ImagingGlobalSettings
	{
		/// <summary>The registered user, e-mail and registration code, as given.</summary>
		public static string RegisteredUser { get; private set; }
		public static string RegisteredEmail { get; private set; }
		public static string RegistrationCode { get; private set; }

		/// <summary>Records the licence registration of the program that uses the library.</summary>
		public static void RegisterImaging(string user, string email, string registrationCode)
		{
			RegisteredUser = user;
			RegisteredEmail = email;
			RegistrationCode = registrationCode;
		}
	}
}
