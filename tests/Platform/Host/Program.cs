using System;
using System.Reflection;

namespace MiteTia.Tests.Platform
{
	/// <summary>
	/// The platform service as mono-service runs it, behind the checks a test may pass: the strong-name check of the
	/// entry program, the licence, and the document library's own access check.
	/// </summary>
	internal static class Program
	{
		private static void Main()
		{
			// All checks are passed before the service assembly is loaded. The library is loaded
			// only after the licence.
			PlatformTestSupport.PassAccessCheck();
			PlatformTestSupport.ActivateLicence();
			PlatformTestSupport.LoadLibraryBehindAccessCheck();
			// DAPService.Main: ServiceBase.Run, which mono-service takes over.
			Assembly service = Assembly.Load("CaldaVel.MiteTia.Platform.Service");
			// The entry point takes no parameters, hence the empty argument array.
			service.EntryPoint.Invoke(null, new object[0]);
		}
	}
}
