using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using CaldaVel.Common;
using CaldaVel.MiteTia.DocumentLibrary;

namespace CaldaVel.Tests.Engine
{
	/// <summary>
	/// Sets the licence an engine test runs under and loads the shipped document library behind the access check,
	/// which refuses every unsigned program (the test host included).
	/// </summary>
	internal static class EngineTestSupport
	{
		/// <summary>
		/// Id of the passport in the shipped library; the passport tests expect the engine to
		/// classify their page as this document.
		/// </summary>
		public static readonly Guid PassportId = new Guid("{6D1C0000-29A0-4B0E-9C10-000000000004}");

		/// <summary>
		/// Two tests could otherwise both find the library not yet loaded and each install it.
		/// </summary>
		private static readonly object s_LibraryLock = new object();

		/// <summary>The engine settings a test starts the engine with: the shipped library, default thresholds.</summary>
		public static XmlElement Settings(string extraXml = "")
		{
			XmlDocument document = new XmlDocument();
			// extraXml goes inside platformEngine, after the Ozone settings. Ozone is disabled, so
			// no test reaches the online service.
			document.LoadXml("<engine><documentLibrary><libraryFileName>" + ShippedLibrary + "</libraryFileName></documentLibrary>"
				+ "<documentClassifier/><documentRegionExtractor/><documentFieldExtractor/><documentAuthenticator/>"
				+ "<platformEngine><loadMRZData>true</loadMRZData>" + CaptureProfiles + "<ozone><enabled>false</enabled><apiEndpoint></apiEndpoint></ozone>" + extraXml + "</platformEngine></engine>");
			return document.DocumentElement;
		}

		/// <summary>The captures the engine asks the reader for first: white, IR and UV of the front, the MRZ and the barcode.</summary>
		private const string CaptureProfiles = "<initialCaptureProfiles><documentProfiles>"
			+ "<captureProfile><side>Front</side><lighting><spectrum>White</spectrum><axis>Default</axis></lighting></captureProfile>"
			+ "<captureProfile><side>Front</side><lighting><spectrum>NearInfrared</spectrum><axis>Default</axis></lighting></captureProfile>"
			+ "<captureProfile><side>Front</side><lighting><spectrum>UltravioletA</spectrum><axis>Default</axis></lighting></captureProfile>"
			+ "</documentProfiles><dataProfiles><captureProfile><name>MRZ</name></captureProfile><captureProfile><name>BARCODE</name></captureProfile>"
			+ "</dataProfiles></initialCaptureProfiles>";

		/// <summary>The shipped document library.</summary>
		public static string ShippedLibrary
		{
			// Built from the location of this source file, not from the working directory, so it
			// holds however the test runner is started.
			get { return Path.Combine(RepositoryRoot(), "029_Source", "Data", "DocumentLibrary.ats"); }
		}

		/// <summary>
		/// Makes the licence an activated one with the given feature options; returns the licence it replaces.
		/// </summary>
		public static object SetLicense(params string[] featureOptions)
		{
			// Every field is set by name, so renaming one in SoftwareLicense breaks these tests
			// when they run, not when they compile.
			Type stateType = typeof(SoftwareLicense).GetNestedType("LicenseState", BindingFlags.NonPublic);
			object state = Activator.CreateInstance(stateType);
			stateType.GetField("License").SetValue(state, new XmlDocument());
			stateType.GetField("Type").SetValue(state, LicenseType.Annual);
			// The dates are a year from the day the tests run, so the licence is never expired.
			stateType.GetField("ExpirationDate").SetValue(state, DateTime.Today.AddYears(1));
			stateType.GetField("MaintenanceExpirationDate").SetValue(state, DateTime.Today.AddYears(1));
			stateType.GetField("FeatureOptions").SetValue(state, featureOptions);
			return RestoreLicense(state);
		}

		/// <summary>
		/// Makes the licence the empty (not activated) one; returns the licence it replaces.
		/// </summary>
		public static object SetNoLicense()
		{
			Type stateType = typeof(SoftwareLicense).GetNestedType("LicenseState", BindingFlags.NonPublic);
			return RestoreLicense(stateType.GetField("Empty", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
		}

		/// <summary>
		/// Puts a licence state back (null: none loaded yet); returns the one it replaces.
		/// </summary>
		public static object RestoreLicense(object state)
		{
			// s_State is process-wide. Every test that changes it belongs to the
			// "CaldaVel.Common.SoftwareLicense" collection, so xUnit never runs two of them at
			// once.
			FieldInfo stateField = typeof(SoftwareLicense).GetField("s_State", BindingFlags.NonPublic | BindingFlags.Static);
			object previous = stateField.GetValue(null);
			stateField.SetValue(null, state);
			return previous;
		}

		/// <summary>
		/// Loads the shipped library (unless it is loaded) as DocumentLibraryManager.Load does once Access.Validate has passed, installing
		/// its database into a folder of the test run.
		/// </summary>
		public static void LoadLibraryBehindAccessCheck()
		{
			lock (s_LibraryLock)
			{
				Type manager = typeof(DocumentLibraryManager);
				// The library is loaded once per process and stays loaded for all later tests;
				// later calls return here.
				if (manager.GetField("_loadResult", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) != null)
				{
					return;
				}
				// A new folder each run, so a database installed by an earlier run is never
				// reused. Nothing deletes it.
				string installFolder = Path.Combine(Path.GetTempPath(), "engine-tests-" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(installFolder);
				manager.GetField("_databaseFile", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "DocumentLibrary.sdf");
				manager.GetField("_distributionPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, ShippedLibrary);
				manager.GetField("_installPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Path.Combine(installFolder, "DocumentLibrary.sdf"));
				try
				{
					manager.GetMethod("LoadValidated", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { "Windows", null });
				}
				catch (TargetInvocationException ex)
				{
					// Reports the exception LoadValidated threw instead of the reflection wrapper
					// around it.
					throw ex.InnerException;
				}
			}
		}

		/// <summary>The entries an audit holds (the audit keeps them for its save).</summary>
		public static System.Collections.Generic.IEnumerable<CaldaVel.MiteTia.DocumentAudit.IAuditEntry> AuditEntries(CaldaVel.MiteTia.DocumentAudit.Audit audit)
		{
			// Entries is a non-public instance field read by name.
			return (System.Collections.Generic.IEnumerable<CaldaVel.MiteTia.DocumentAudit.IAuditEntry>)typeof(CaldaVel.MiteTia.DocumentAudit.Audit)
				.GetField("Entries", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(audit);
		}

		private static string RepositoryRoot([CallerFilePath] string sourceFile = "")
		{
			// The compiler fills sourceFile with this file's path (tests/Engine), so two levels up
			// is the repository root. The sources must be present at that path when the tests run.
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(sourceFile), "..", ".."));
		}
	}
}
