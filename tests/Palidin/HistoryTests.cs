using System;
using System.IO;
using System.Linq;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using Newtonsoft.Json.Linq;
using UVTMain;
using Xunit;

namespace MiteTia.Tests.Palidin
{
	/// <summary>
	/// The transaction history kept in LiteDB: stored per document, purged by age, exported through templates.
	/// </summary>
	public class HistoryTests
	{
		private static void NewHistory()
		{
			// Both tests use the same history file. xUnit runs tests of one class one at a time,
			// so deleting the file gives each test an empty history.
			string db = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\PALIDIN\\Data", "UVHistory.db");
			if (File.Exists(db)) File.Delete(db);
		}

		[Fact]
		public void HistoryIsStoredPurgedByAgeAndExportedToCsvXmlAndJsonWithTemplates()
		{
			// Saved before any insert, so transactions are stored at the Detailed level.
			Program.SETTINGS = PalidinApp.Settings(s => s.transactionHistorySaveLevel = UVTMain.Enums.HistoryLevel.Detailed);
			NewHistory();
			Document passed = PalidinPlatform.NewDocument("H1", AuthenticationResult.Passed, DateTime.Today.AddYears(3), DateTime.Today.AddYears(-30));
			Document failed = PalidinPlatform.NewDocument("H2", AuthenticationResult.Failed, DateTime.Today.AddYears(3), DateTime.Today.AddYears(-30),
				PalidinPlatform.Alert("Photo Substitution", AuthenticationResult.Failed));
			UVDBMgr.InsertTransaction(passed, new TransactionInfo("T1", DateTime.Now.AddDays(-100), 0, true), UVTMain.Enums.HistoryLevel.Detailed);
			UVDBMgr.InsertTransaction(passed, new TransactionInfo("T2", DateTime.Now.AddDays(-2), 0, true), UVTMain.Enums.HistoryLevel.Detailed);
			UVDBMgr.InsertTransaction(failed, new TransactionInfo("T3", DateTime.Now.AddDays(-1), 0, false), UVTMain.Enums.HistoryLevel.Detailed);

			// T1 is 100 days old and T2, T3 are 2 and 1 days old; purging beyond 90 days removes
			// only T1.
			Assert.Equal(1, UVDBMgr.PurgeTransactionData(90, UVTMain.Enums.enumRangeType.Days));

			string folder = PalidinApp.NewFolder();
			// One template per format, all with the failed-result filter.
			foreach (string format in new[] { "CSV", "XML", "JSON" })
			{
				UVDBMgr.UpsertExportTemplate(new ExportTemplate
				{
					_id = LiteDB.ObjectId.NewObjectId(), Name = "Failures" + format, ExportFormat = format, SaveToLocation = folder,
					Fields = "Transaction Date|Result|Surname|Document Number", Filters = UVTMain.Enums.enumSettingsFilters.FailedResult
				});
			}
			var templates = UVDBMgr.GetExportTemplates();
			Assert.Equal(3, templates.Count);

			// The last 30 days hold T2 (passed) and T3 (failed); the failed filter leaves only T3.
			var csv = TransactionExport.ExportTransactionData(templates.Single(t => t.ExportFormat == "CSV")._id.ToString(), DateTime.Today.AddDays(-30), DateTime.Now);
			Assert.Equal(1, csv.ExportedRecordCount);
			// The date uses the current culture's short date, and Result prints the enum name.
			Assert.Equal(new[] { "Transaction Date,Result,Surname,Document Number", DateTime.Now.AddDays(-1).ToString("d") + "," + AuthenticationResult.Failed + ",JEFFERSON,X1234567" },
				File.ReadAllLines(csv.ExportedFile.FullName));

			var json = TransactionExport.ExportTransactionData(templates.Single(t => t.ExportFormat == "JSON")._id.ToString(), DateTime.Today.AddDays(-30), DateTime.Now);
			JArray rows = JArray.Parse(File.ReadAllText(json.ExportedFile.FullName));
			Assert.Equal("JEFFERSON", (string)rows.Single()["Surname"]);

			var xml = TransactionExport.ExportTransactionData(templates.Single(t => t.ExportFormat == "XML")._id.ToString(), DateTime.Today.AddDays(-30), DateTime.Now);
			Assert.Contains("X1234567", File.ReadAllText(xml.ExportedFile.FullName));
			// All three templates were exported just above, so whichever comes first was exported
			// within the last minute.
			Assert.True(UVDBMgr.GetExportTemplateById(templates[0]._id.ToString()).LastExportedOn > DateTime.Now.AddMinutes(-1));

			// The export dialog: choose a template never exported yet, preview the records of a date range, export, read the file back.
			var t1 = new ExportTemplate { _id = LiteDB.ObjectId.NewObjectId(), Name = "t1", ExportFormat = "CSV", SaveToLocation = PalidinApp.NewFolder(),
				Fields = "Transaction Date|Result|Surname|Document Number", Filters = UVTMain.Enums.enumSettingsFilters.FailedResult };
			UVDBMgr.UpsertExportTemplate(t1);
			using (PalidinPlatform platform = new PalidinPlatform())
			using (PalidinApp app = new PalidinApp(platform.Port))
			{
				// The dialog is built and driven on the UI thread through Invoke.
				var dialog = app.Ui(() =>
				{
					var d = new UVTMain.Panels.frmExportDialog(t1._id.ToString());
					d.Show();
					((Telerik.WinControls.UI.RadRadioButton)d.Controls.Find("radThroughDates", true)[0]).IsChecked = true;
					((Telerik.WinControls.UI.RadDateTimePicker)d.Controls.Find("dtFrom", true)[0]).Value = DateTime.Today.AddDays(-30);
					((System.Windows.Forms.Button)d.Controls.Find("btnPreview", true)[0]).PerformClick();
					return d;
				});
				// Same range and filter as the CSV export above, so only T3 is found.
				Assert.Equal("1 records found", app.Ui(() => dialog.Controls.Find("lblPreviewTotal", true)[0].Text));
				app.Ui(() => ((System.Windows.Forms.Button)dialog.Controls.Find("btnDoExport", true)[0]).PerformClick());
				// The completion message box is captured by PalidinApp's dialog timer. The
				// messages seen form the failure text.
				Assert.True(app.WaitUntil(() => app.MessagesSeen().Any(m => m.StartsWith("Export Completed : 1 rows to " + t1.SaveToLocation))), string.Join(" | ", app.MessagesSeen()));
				// Same fields, filter and rows as the earlier CSV export, so the lines must match.
				// The new folder holds only this file.
				Assert.Equal(File.ReadAllLines(csv.ExportedFile.FullName), File.ReadAllLines(Directory.GetFiles(t1.SaveToLocation).Single()));
				app.Ui(() => dialog.Close());
			}
		}

		[Fact]
		public void CsvExportQuotesValuesThatHoldACommaOrQuote()
		{
			Program.SETTINGS = PalidinApp.Settings(s => s.transactionHistorySaveLevel = UVTMain.Enums.HistoryLevel.Detailed);
			NewHistory();
			Document document = PalidinPlatform.NewDocument("H4", AuthenticationResult.Passed, DateTime.Today.AddYears(3), DateTime.Today.AddYears(-30));
			PalidinPlatform.Field(document, "Address Line 1", "12 Main Street, Apt 4", DocumentDataSource.VisualInspectionZone);
			PalidinPlatform.Field(document, "Address City", "St. John's \"Old Town\"", DocumentDataSource.VisualInspectionZone);
			UVDBMgr.InsertTransaction(document, new TransactionInfo("T4", DateTime.Now, 0, true), UVTMain.Enums.HistoryLevel.Detailed);
			var template = new ExportTemplate { _id = LiteDB.ObjectId.NewObjectId(), Name = "Addresses", ExportFormat = "CSV", SaveToLocation = PalidinApp.NewFolder(),
				Fields = "Surname|Address Line 1|Address City", Filters = UVTMain.Enums.enumSettingsFilters.PassResult };
			UVDBMgr.UpsertExportTemplate(template);

			// The range starts yesterday, so T4, stored now, is included.
			var csv = TransactionExport.ExportTransactionData(template._id.ToString(), DateTime.Today.AddDays(-1), DateTime.Now);
			// A value holding a comma or quote is wrapped in quotes with inner quotes doubled:
			// "Old Town" becomes ""Old Town"".
			Assert.Equal(new[] { "Surname,Address Line 1,Address City", "JEFFERSON,\"12 Main Street, Apt 4\",\"St. John's \"\"Old Town\"\"\"" },
				File.ReadAllLines(csv.ExportedFile.FullName));
		}
	}
}
