using System;
using System.IO;
using System.Runtime.InteropServices;
using CaldaVel.Common;
using CaldaVel.Common.Security;
using Xunit;

namespace MiteTia.Tests.Common
{
	public class AccessTests
	{
		// The same import as Access.Validate makes
		[DllImport("mscoree.dll", CharSet = CharSet.Unicode)]
		private static extern bool StrongNameSignatureVerificationEx(
			[MarshalAs(UnmanagedType.LPWStr)] string wszFilePath,
			[MarshalAs(UnmanagedType.U1)] bool fForceVerification,
			[MarshalAs(UnmanagedType.U1)] ref bool pfWasVerified);

		[Fact]
		public void ValidateRefusesAnUnsignedProgram()
		{
			// The test build is unsigned, so Validate must throw with exactly this message.
			CaldaVelException ex = Assert.Throws<CaldaVelException>(() => Access.Validate());
			Assert.Equal("Non-secure access attempted", ex.Message);
		}

		[Fact]
		public void NativeCheckTellsSignedFromUnsigned()
		{
			// xunit is strong-name signed (Mono's own class libraries carry a signature but not the signed flag)
			bool verified = false;
			Assert.True(StrongNameSignatureVerificationEx(typeof(Assert).Assembly.Location, true, ref verified));
			Assert.True(verified);

			// verified starts true so that the assertion shows the call cleared it.
			verified = true;
			Assert.False(StrongNameSignatureVerificationEx(typeof(Access).Assembly.Location, true, ref verified));
			Assert.False(verified);
		}

		[Fact]
		public void NativeCheckRefusesWhatIsNotAnAssembly()
		{
			// The non-ASCII character checks that the Unicode path reaches the native call intact.
			string file = Path.Combine(Path.GetTempPath(), "not an assembly ü " + Guid.NewGuid().ToString("N") + ".dll");
			// Only the first bytes look like an executable; the check must still return false.
			File.WriteAllText(file, "MZ but nothing else");
			bool verified = true;

			try
			{
				Assert.False(StrongNameSignatureVerificationEx(file, true, ref verified));
				Assert.False(verified);
				// A file that does not exist also returns false rather than throwing.
				Assert.False(StrongNameSignatureVerificationEx(file + ".missing", true, ref verified));
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
