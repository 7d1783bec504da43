using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;

namespace CaldaVel.Common.Security
{
	/// <summary>
	/// Provides static methods for security checks.
	/// </summary>
	public static class  Access
	{
		#region Export Imports

		[DllImport("mscoree.dll", CharSet = CharSet.Unicode)]
		private static extern bool StrongNameSignatureVerificationEx(
			[MarshalAs(UnmanagedType.LPWStr)] string wszFilePath,
			[MarshalAs(UnmanagedType.U1)] bool fForceVerification,
			[MarshalAs(UnmanagedType.U1)] ref bool pfWasVerified);

		#endregion

		#region Public Static Methods

		/**
		 * Verifies the strong name signature of the entry assembly (or the calling assembly
		 * when there is no entry assembly).
		 * Checks if the strong name token matches the expected value.
		 * If any of the above checks fails, appends an entry to the event log and throws an exception.
		**/
		public static void Validate()
		{
			byte[] ExpToken = { 0xab, 0x6f, 0x34, 0x1d, 0x5a, 0xee, 0xa0, 0x28 };	// Expected assembly token
			// The check applies to the entry assembly. Only when that is null, as under an
			// unmanaged host, does it fall back to the assembly calling Validate.
			Assembly callingassembly = Assembly.GetEntryAssembly();

			if (callingassembly == null)
			{
				callingassembly = Assembly.GetCallingAssembly();
			}

			// CodeBase is a file URI. LocalPath turns it into the file system path that the native
			// check expects.
			Uri AssemblyURI = new Uri(callingassembly.CodeBase);
			// The native call can return success without verifying, so this flag must also come
			// back true. fForceVerification is passed as true.
			bool pfwasverified = false;

			// Verify entry assembly signature
			if (!StrongNameSignatureVerificationEx(AssemblyURI.LocalPath, true, ref pfwasverified) ||
				!CheckAssemblyToken(callingassembly, ExpToken) ||
				!pfwasverified)
			{
				// Don't use the logging class since it might not end up writing to the event log
				using (EventLog EventLog = new EventLog("Application"))
				{
					EventLog.Source = "DAP_Service";
					EventLog.WriteEntry("Access.Validate: Non-secure access attempted", EventLogEntryType.Information, 101, 1);
				}
				// Thrown after the event log entry, whichever of the three checks failed.
				throw new CaldaVelException("Non-secure access attempted");
			}
		}

		#endregion

		#region Private Static Methods

		// Compare the assembly public token with expected value
		private static bool CheckAssemblyToken(Assembly assembly, byte[] expectedToken)
		{
			byte[] publicKeyToken = assembly.GetName().GetPublicKeyToken();
			// A token of any other length fails before the byte comparison.
			if (publicKeyToken.Length != expectedToken.Length)
			{
				return false;
			}

			// Returns false at the first differing byte and true only if all bytes match.
			for (int i = 0; i < publicKeyToken.Length; i++)
			{
				if (publicKeyToken[i] != expectedToken[i])
				{
					return false;
				}
			}
			return true;
		}

		#endregion
	}
}
