using System;
using System.IO;
using System.Reflection;
using Calrefen.EPass;
using Calrefen.EPass.Types;
using CaldaVel.MiteTia.Common;
using Xunit;

namespace MiteTia.Tests.MiteTiaCommon
{
	public class EPassTests
	{
		/// <summary>
		/// The internal type is found by name; if it is renamed, Functions becomes null and every
		/// Call fails.
		/// </summary>
		private static readonly Type Functions = typeof(Result).Assembly.GetType("Calrefen.EPass.EPassFunctions");

		/// <summary>Calls a member of the internal ePass wrapper, unwrapping its exceptions.</summary>
		private static object Call(string method, params object[] args)
		{
			object instance = Functions.GetProperty("Instance").GetValue(null);
			try
			{
				return Functions.GetMethod(method).Invoke(instance, args);
			}
			catch (TargetInvocationException ex)
			{
				// Rethrows the wrapper's own exception so Assert.Throws<EPassException> can match
				// it.
				throw ex.InnerException;
			}
		}

		[Fact]
		public void ReadsAChipThroughTheWrapper()
		{
			string chip = Path.Combine(Path.GetTempPath(), "mitetia-chip-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(chip);
			byte[] dg1 = ChipFiles.IcaoDG1(ChipFiles.Td3Mrz);
			File.WriteAllBytes(Path.Combine(chip, "COM.bin"), ChipFiles.IcaoCom());
			File.WriteAllBytes(Path.Combine(chip, "DG1.bin"), dg1);
			// The wrapper reads its chip files from this folder; the variable is cleared in
			// finally so other tests do not see it.
			Environment.SetEnvironmentVariable("EPASS_CHIP_FOLDER", chip);

			// Wrapped in object[] so null is passed as one argument rather than as the whole
			// argument array.
			Call("InitializeFramework", new object[] { null });
			try
			{
				string[] readers = (string[])Call("GetPassportReaders");
				Assert.Single(readers);
				string[] passports = (string[])Call("GetPassports", readers[0], ShareMode.Shared);
				Assert.Single(passports);

				IntPtr passport = (IntPtr)Call("InitPassport", passports[0], ShareMode.Shared);
				// Before BAC, reading DG1 is denied.
				Assert.Equal(Result.CardErrorAccessDenied, Assert.Throws<EPassException>(() => Call("GetDatagroup", passport, 1)).Result);
				// A key holding a filler, nationality and sex is refused. The accepted key is
				// document number plus check digit, birth date plus check digit, then expiry plus
				// check digit.
				Assert.Equal(Result.CardErrorAccessDenied, Assert.Throws<EPassException>(() => Call("PerformBac", passport, "L898902C<36UTO7408122F1204159")).Result);
				Call("PerformBac", passport, "L898902C36" + "7408122" + "1204159");

				// Bit n stands for DGn; with only DG1 present the mask is 1 << 1 = 2.
				Assert.Equal(1 << 1, (int)Call("GetDatagroups", passport));
				byte[] read = (byte[])Call("GetDatagroup", passport, 1);
				Assert.Equal(dg1, read);
				// DG2.bin is absent, so reading DG2 fails with FileNotFound.
				Assert.Equal(Result.FileNotFound, Assert.Throws<EPassException>(() => Call("GetDatagroup", passport, 2)).Result);
				var data = new ChipData(ChipDataGroup.DG1, ChipResult.Success, read, ChipEncodingStandard.ICAO);
				Assert.Equal("L898902C3", ChipFiles.Find(data.Fields, ChipField.DocumentNumber));

				Call("FreePassport", passport, DisconnectMode.LeaveCard);
			}
			finally
			{
				// Runs even when an assert fails, so the framework is never left initialized for
				// the next test.
				Call("FinalizeFramework");
				Environment.SetEnvironmentVariable("EPASS_CHIP_FOLDER", null);
			}
		}
	}
}
