using System;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Drawing;
using System.IO;
using System.Linq;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Security;
using CaldaVel.MiteTia.DocumentLibrary;
using Xunit;

using static CaldaVel.Tests.DocumentLibrary.LibraryTestSupport;

namespace CaldaVel.Tests.DocumentLibrary
{
	/// <summary>
	/// The document library built from its SQL source, loaded behind the access check under a licence that each
	/// test sets (the collection keeps the licence tests from running beside these).
	/// </summary>
	[Collection("CaldaVel.Common.SoftwareLicense")]
	public class DocumentLibraryManagerTests : IDisposable
	{
		private static readonly DateTime Future = new DateTime(2099, 1, 1);

		private readonly string m_Folder;
		private readonly string m_Library;
		private readonly object m_License;

		public DocumentLibraryManagerTests()
		{
			m_Folder = Path.Combine(Path.GetTempPath(), "library-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(m_Folder);
			m_Library = Path.Combine(m_Folder, "DocumentLibrary.ats");
			BuildLibrary(m_Library);
			m_License = SetLicense(LicenseType.Permanent, Future, Future, "Library_Full");
		}

		public void Dispose()
		{
			DocumentLibraryManager.Unload();
			RestoreLicense(m_License);
			Directory.Delete(m_Folder, true);
		}

		private string InstallFolder
		{
			get { return Path.Combine(m_Folder, "install"); }
		}

		[Fact]
		public void LoadListFindAndUnload()
		{
			LoadBehindAccessCheck(m_Library, InstallFolder);

			Assert.Equal(new Version(6, 0, 8, 1), DocumentLibraryManager.GetProductInfo().Version);
			Assert.Equal(8, DocumentLibraryManager.GetDocuments().Count());
			Assert.True(DocumentLibraryManager.GetRootDocument().IsAbstract);
			Assert.Equal(64, DocumentLibraryManager.GetFields().Count());
			Assert.Contains(DocumentLibraryManager.GetFields(), it => it.Name == "Expiration Date" && it.Document.DocumentId == DriverLicenseId);
			Assert.Equal(16, DocumentLibraryManager.GetAuthentications().Count());
			Assert.Equal(new[] { 0, 1 }, DocumentLibraryManager.GetCaptureProfileTypes().Select(it => (int)it.DocumentSide).Distinct().OrderBy(it => it));

			Document passport = DocumentLibraryManager.GetDocumentById(PassportId);
			Assert.Equal(DocumentClass.Passport, passport.Class);
			Assert.Equal(MrzStandard.Standard, passport.MrzType);
			Assert.Equal("UTO", passport.Issuer.Code);
			Assert.Equal(2, passport.Level);
			Assert.Equal("California", DocumentLibraryManager.GetIssuerByCode("CAL").Name);
			Assert.Same(DocumentLibraryManager.GetIssuerByCode("CA"), DocumentLibraryManager.GetIssuerByCode("ca"));
			Assert.Throws<CaldaVelException>(() => DocumentLibraryManager.GetDocumentById(Guid.NewGuid()));

			DocumentLibraryManager.Unload();
			Assert.Throws<InvalidOperationException>(() => DocumentLibraryManager.GetDocuments());
		}

		[Fact]
		public void TuningIsSavedAndSeenAfterReload()
		{
			LoadBehindAccessCheck(m_Library, InstallFolder);
			Document passport = DocumentLibraryManager.GetDocumentById(PassportId);
			Authentication barcodeRead = DocumentLibraryManager.GetAuthentications().Single(it => it.Name == "Barcode Read");
			Assert.False(DocumentLibraryManager.GetHasChanges());

			passport.Active = false;
			barcodeRead.Active = false;
			barcodeRead.Importance = 2.5;
			Assert.True(DocumentLibraryManager.GetHasChanges());
			DocumentLibraryManager.SaveTuning();
			DocumentLibraryManager.Unload();

			LoadBehindAccessCheck(m_Library, InstallFolder);
			Assert.False(DocumentLibraryManager.GetDocuments().Single(it => it.DocumentId == PassportId).Active);
			Assert.Throws<CaldaVelException>(() => DocumentLibraryManager.GetDocumentById(PassportId));
			Authentication reloaded = DocumentLibraryManager.GetAuthentications().Single(it => it.Name == "Barcode Read");
			Assert.False(reloaded.Active);
			Assert.Equal(2.5, reloaded.Importance);
			Assert.True(DocumentLibraryManager.GetAuthentications().Single(it => it.Name == "Barcode Content").Active);
		}

		[Fact]
		public void TuningIsReappliedWhenTheLibraryIsUpdated()
		{
			LoadBehindAccessCheck(m_Library, InstallFolder);
			DocumentLibraryManager.GetDocumentById(DriverLicenseId).Active = false;
			DocumentLibraryManager.SaveTuning();
			DocumentLibraryManager.Unload();

			// a new distribution file (another encoding of the same library) replaces the installed database
			using (SqlCeConnection installed = new SqlCeConnection(new SqlCeConnectionStringBuilder { DataSource = Path.Combine(InstallFolder, "DocumentLibrary.sdf") }.ToString()))
			using (DbCommand command = installed.CreateCommand())
			{
				installed.Open();
				command.CommandText = "update [Document] set [name] = N'Replaced' where [id] = 7";
				command.ExecuteNonQuery();
			}
			BuildLibrary(m_Library);
			LoadBehindAccessCheck(m_Library, InstallFolder);

			Document driverLicense = DocumentLibraryManager.GetDocuments().Single(it => it.DocumentId == DriverLicenseId);
			Assert.Equal("Driver License", driverLicense.Name);
			Assert.False(driverLicense.Active);
			Assert.True(DocumentLibraryManager.GetDocuments().Single(it => it.DocumentId == PassportId).Active);
		}

		[Fact]
		public void ExportedTuningImportsIntoAFreshInstall()
		{
			LoadBehindAccessCheck(m_Library, InstallFolder);
			DocumentLibraryManager.GetDocumentById(IdentityCardId).Active = false;
			DocumentLibraryManager.GetAuthentications().First(it => it.Name == "MRZ Check Digits" && it.Document.DocumentId == PassportId).Importance = 3;
			DocumentLibraryManager.GetFields().Single(it => it.Name == "Nationality").Active = false;
			MemoryStream tuning = new MemoryStream();
			DocumentLibraryManager.ExportTuning(tuning);
			DocumentLibraryManager.Unload();

			LoadBehindAccessCheck(m_Library, Path.Combine(m_Folder, "other"));
			Assert.True(DocumentLibraryManager.GetDocuments().Single(it => it.DocumentId == IdentityCardId).Active);
			DocumentLibraryManager.ImportTuning(new MemoryStream(tuning.ToArray()));

			Assert.False(DocumentLibraryManager.GetDocuments().Single(it => it.DocumentId == IdentityCardId).Active);
			Assert.Equal(3, DocumentLibraryManager.GetAuthentications().First(it => it.Name == "MRZ Check Digits" && it.Document.DocumentId == PassportId).Importance);
			Assert.False(DocumentLibraryManager.GetFields().Single(it => it.Name == "Nationality").Active);
			Assert.True(DocumentLibraryManager.GetFields().Single(it => it.Name == "Surname" && it.Document.DocumentId == PassportId).Active);
		}

		[Fact]
		public void TuningThatFailsToImportLeavesTheSavedTuning()
		{
			LoadBehindAccessCheck(m_Library, InstallFolder);
			DocumentLibraryManager.GetDocumentById(DriverLicenseId).Active = false;
			DocumentLibraryManager.SaveTuning();
			string tuningFile = Path.Combine(InstallFolder, "DocumentLibrary.sdf.tuning");
			byte[] saved = File.ReadAllBytes(tuningFile);

			Assert.Throws<CaldaVelException>(() => DocumentLibraryManager.ImportTuning(new MemoryStream(new byte[] { 1, 2, 3 })));

			Assert.Equal(saved, File.ReadAllBytes(tuningFile));
		}

		[Fact]
		public void StoredPatternMatchesAnImageOfItsDocumentOnly()
		{
			LoadBehindAccessCheck(m_Library, InstallFolder);
			Document passport = DocumentLibraryManager.GetDocumentById(PassportId);

			DocumentPatternResult same = passport.CompareDocumentPatterns(Pattern(DocumentImages.Passport()), false);
			DocumentPatternResult other = passport.CompareDocumentPatterns(Pattern(DocumentImages.DriverLicense()), false);

			Assert.True(same.Result > 0.9, same.ToString());
			Assert.True(other.Result < 0.5 * same.Result, other.ToString());
		}

		[Fact]
		public void LicenseFeatureOptionsFilterTheLibrary()
		{
			SetLicense(LicenseType.Permanent, Future, Future, "Library_DocumentIssuer_CA");
			LoadBehindAccessCheck(m_Library, InstallFolder);

			Assert.Equal(new[] { "Document", "Driver License", "Driver License", "Driver License Back" }, DocumentLibraryManager.GetDocuments().OrderBy(it => it.Level).Select(it => it.Name));
			Assert.All(DocumentLibraryManager.GetFields(), it => Assert.Equal("CA", it.Document.Issuer.Code));
			Assert.All(DocumentLibraryManager.GetAuthentications(), it => Assert.Equal(DriverLicenseId, it.Document.DocumentId));
		}

		[Fact]
		public void LoadRefusesALibraryNewerThanTheMaintenanceDate()
		{
			SetLicense(LicenseType.Permanent, Future, new DateTime(2025, 12, 31), "Library_Full");

			CaldaVelException refused = Assert.Throws<CaldaVelException>(() => LoadBehindAccessCheck(m_Library, InstallFolder));

			Assert.Contains("maintenance expiration date", refused.Message);
			Assert.Throws<InvalidOperationException>(() => DocumentLibraryManager.GetDocuments());
		}

		[Fact]
		public void LoadRefusesAnEngineOlderThanTheLibraryNeeds()
		{
			Assert.Throws<CaldaVelException>(() => LoadBehindAccessCheck(m_Library, InstallFolder, new Version(5, 9)));
			LoadBehindAccessCheck(m_Library, InstallFolder, new Version(6, 0));
		}

		[Fact]
		public void AccessCheckRefusesAnUnsignedProgram()
		{
			Assert.Throws<CaldaVelException>(() => Access.Validate());

			CaldaVelException denied = Assert.Throws<CaldaVelException>(() => DocumentLibraryManager.Load(m_Library));
			Assert.Equal("Access to the MiteTia document library denied", denied.Message);
			Assert.Throws<InvalidOperationException>(() => DocumentLibraryManager.GetDocuments());
		}

		[Fact]
		public void ShippedLibraryIsBuiltFromItsSql()
		{
			// DOCUMENT_LIBRARY_REBUILD=1 ships the library just built from the SQL source
			string shipped = Path.Combine(DataFolder, "DocumentLibrary.ats");
			if (Environment.GetEnvironmentVariable("DOCUMENT_LIBRARY_REBUILD") == "1")
			{
				File.Copy(m_Library, shipped, true);
			}

			Assert.Equal(DumpLibrary(m_Library), DumpLibrary(shipped));
		}

		private static DocumentPattern Pattern(Bitmap image)
		{
			using (image)
			{
				DocumentPattern pattern = new DocumentPattern();
				pattern.Load(image);
				return pattern;
			}
		}
	}
}
