using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using MelmeVel.DLIDLib;
using MelmeVel.DLIDLib.AAMVA;
using MelmeVel.DLIDLib.Immigration;
using MelmeVel.DLIDLib.Military;
using MelmeVel.DLIDLib.TravelDocuments;
using MelmeVel.DLIDLib.Validation;

namespace MiteTia.Tests.Dlid
{
	/// <summary>
	/// Builds ID data by the public specifications (AAMVA DL/ID card design standard, ICAO 9303) and reaches
	/// the library's parsers the way Parser.Parse does, behind its licence check.
	/// </summary>
	internal static class DlidTestSupport
	{
		/// <summary>
		/// The fixed start of every AAMVA barcode: '@', LF, RS, CR, in that order. Its four
		/// characters count toward the subfile offsets.
		/// </summary>
		internal const string Header = "@\n\u001e\r";

		/// <summary>An AAMVA barcode: the header, one designator a subfile, then the subfiles (elements divided by LF, ended by CR).</summary>
		internal static string Barcode(string fileType, string issuerNumber, int version, int? jurisdictionVersion, params (string Type, string[] Elements)[] subfiles)
		{
			// Each body is its two-letter type, then its elements joined by LF, ended by CR. The
			// type counts toward the body's length.
			string[] bodies = subfiles.Select(s => s.Type + string.Join("\n", s.Elements) + "\r").ToArray();
			// Version 1 headers carry no jurisdiction version, so null leaves those two digits
			// out.
			string header = Header + fileType + issuerNumber + version.ToString("00") + (jurisdictionVersion.HasValue ? jurisdictionVersion.Value.ToString("00") : "") + subfiles.Length.ToString("00");
			// Data begins after the header and one ten-character designator per subfile (type 2 +
			// offset 4 + length 4). For Version8Licence that is 21 + 2 × 10 = 41.
			int offset = header.Length + 10 * subfiles.Length;
			var designators = new StringBuilder();
			for (int i = 0; i < subfiles.Length; i++)
			{
				designators.Append(subfiles[i].Type).Append(offset.ToString("0000")).Append(bodies[i].Length.ToString("0000"));
				// Each subfile starts where the previous one ends.
				offset += bodies[i].Length;
			}
			return header + designators + string.Concat(bodies);
		}

		/// <summary>A California AAMVA 2016 (version 8) licence; <paramref name="change"/> edits the DL elements.</summary>
		internal static string Version8Licence(Action<Dictionary<string, string>> change = null, string issuerNumber = "636014")
		{
			var elements = new Dictionary<string, string>
			{
				["DAQ"] = "D1234567", ["DCA"] = "C", ["DCB"] = "NONE", ["DCD"] = "NONE", ["DBA"] = "06202028",
				["DCS"] = "SMITH", ["DAC"] = "JOHN", ["DAD"] = "QUINCY", ["DBD"] = "01152020", ["DBB"] = "06201990",
				["DBC"] = "1", ["DAY"] = "BLU", ["DAU"] = "070 IN", ["DAG"] = "123 MAIN STREET", ["DAI"] = "BAKERSFIELD",
				["DAJ"] = "CA", ["DAK"] = "933010000  ", ["DCF"] = "83D9BN217QO983B1", ["DCG"] = "USA", ["DDE"] = "N",
				["DDF"] = "N", ["DDG"] = "N", ["DAZ"] = "BRO", ["DAW"] = "180", ["DCK"] = "12345678900000000001",
				["DDA"] = "F", ["DDB"] = "10302015", ["DDK"] = "1",
			};
			// Edits run before the elements are written, so a removed key leaves no element at
			// all.
			change?.Invoke(elements);
			return Barcode("ANSI ", issuerNumber, 8, 1,
				("DL", elements.Select(e => e.Key + e.Value).ToArray()),
				("ZC", new[] { "ZCAGRN", "ZCBBLUE" }));
		}

		internal static DLID_PDF ParseBarcode(string data)
		{
			return (DLID_PDF)CallStatic(typeof(DLID_PDF), "Parse", data);
		}

		internal static DLID_Mag ParseMagStripe(string data)
		{
			return (DLID_Mag)Create(typeof(DLID_Mag), data);
		}

		internal static TravelDocument ParseMrz(params string[] lines)
		{
			// The lines of a zone are joined by CR.
			return (TravelDocument)CallStatic(typeof(TravelDocument), "FromMrz", string.Join("\r", lines));
		}

		internal static EAD_MRZ ParseEad(params string[] lines)
		{
			return (EAD_MRZ)Create(typeof(EAD_MRZ), string.Join("\r", lines));
		}

		internal static MilitaryID_Teslin ParseTeslin(string data)
		{
			return (MilitaryID_Teslin)CallStatic(typeof(MilitaryID_Teslin), "Parse", data);
		}

		/// <summary>Lets validation run, as a licence with the validation feature would.</summary>
		internal static void LicenseValidation()
		{
			// The field is static: once set, validation stays licensed for every later test in the
			// process.
			typeof(Validator).GetField("LicenseValidated", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		}

		/// <summary>
		/// The method is matched by the runtime types of args, so no argument may be null.
		/// </summary>
		private static object CallStatic(Type type, string method, params object[] args)
		{
			try
			{
				return type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(null, args);
			}
			catch (TargetInvocationException ex)
			{
				// Passes on the parser's own exception, so Assert.Throws sees its type rather than
				// the reflection wrapper.
				throw ex.InnerException;
			}
		}

		private static object Create(Type type, params object[] args)
		{
			try
			{
				return Activator.CreateInstance(type, BindingFlags.NonPublic | BindingFlags.Instance, null, args, null);
			}
			catch (TargetInvocationException ex)
			{
				throw ex.InnerException;
			}
		}
	}
}
