using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using UVTMain;
using Xunit;

namespace MiteTia.Tests.Palidin
{
	/// <summary>
	/// PALIDIN's jobs, run as the program runs them: its main window on a UI thread, connected to a test platform.
	/// </summary>
	public class PalidinTests
	{
		[Fact]
		public void StartLoadsTheSettingsAppliesTheThemeShowsThePagesAndConnectsToTheReader()
		{
			// The settings are written before the app is created, so the window starts from them.
			// The asserts below would fail if it fell back to defaults.
			PalidinApp.Settings(s => { s.enableDuplexCapture = false; s.transactionHistoryRangeType = UVTMain.Enums.enumRangeType.Weeks; s.autoClearTransactionResult = 7; });
			using (PalidinPlatform platform = new PalidinPlatform())
			using (PalidinApp app = new PalidinApp(platform.Port))
			{
				Assert.False(Program.SETTINGS.enableDuplexCapture);
				Assert.Equal(UVTMain.Enums.enumRangeType.Weeks, Program.SETTINGS.transactionHistoryRangeType);
				Assert.Equal(7, Program.SETTINGS.autoClearTransactionResult);

				// The status label reads Online only after the app's session has reached the test
				// platform, so wait for that first (up to 10 s).
				Assert.True(platform.SessionOpened.WaitOne(10000));
				// The second argument is the failure message: the label's text as it was when the
				// wait gave up.
				Assert.True(app.WaitUntil(() => app.Field<RadLabel>("lblScannerStatus").Text == "Scanner Status : " + CaldaVel.MiteTia.SDK.ReaderStatus.Online), app.Ui(() => app.Field<RadLabel>("lblScannerStatus").Text));
				Assert.Equal("Insert a document to begin scanning.", app.Ui(() => app.Field<RadLabel>("lblEventMessages").Text));
				// Duplex capture turned off in the settings must reach the platform as AutoDetect.
				Assert.Equal(CaldaVel.MiteTia.SDK.DuplexModeType.AutoDetect, platform.DuplexMode);

				Assert.Equal(new[] { "Home", "Results", "Settings", "Exports" }, app.Ui(() => app.Field<RadPageView>("rpvTop").TabPages.Cast<TabPage>().Select(p => p.Text).ToArray()));
				Assert.Equal("FFMetroPurple", app.Ui(() => app.Form.ThemeName));
				// Checks the back colour against the theme's "Button" colour, so the theme was
				// applied to the controls and not only named on the form.
				Assert.Equal(ThemeResolutionService.GetTheme("FFMetroPurple").Colors["Button"].Key, app.Ui(() => app.Form.Controls.Find("btnSave", true).First().BackColor));
				// The results page stays disabled until a document has been read.
				Assert.False(app.Ui(() => app.Field<RadPageViewPage>("pvpResultsParent").Enabled));
			}
		}

		[Fact]
		public void DocumentReadFillsTheResultPagesWithTheRulesAppliedAndClearsThemAutomatically()
		{
			// Expiry within 30 days and a bearer under 21 are each reported as Attention. Results
			// clear automatically with a value of 3.
			PalidinApp.Settings(s =>
			{
				s.reportExpiringId = true; s.expiringIdReportRange = 30; s.expiringIdReportRangeType = UVTMain.Enums.enumRangeType.Days;
				s.expiringIdReportStatusValue = UVTMain.Enums.enumSettingsFilters.AttentionResult;
				s.reportOnAgeLimit = true; s.reportAgeLimitValue = 21; s.reportAgeAsStatus = UVTMain.Enums.enumSettingsFilters.AttentionResult;
				s.enableAutoClearTransactionResult = true; s.autoClearTransactionResult = 3;
			});
			using (PalidinPlatform platform = new PalidinPlatform())
			using (PalidinApp app = new PalidinApp(platform.Port))
			{
				Assert.True(platform.SessionOpened.WaitOne(10000));
				// Expires in 10 days (inside the 30-day range) and the bearer is 18 (under 21), so
				// both rules fire. The platform's own "Document Expired" alert is passed and must
				// not reach the list.
				platform.Complete(PalidinPlatform.NewDocument("D1", AuthenticationResult.Passed, DateTime.Today.AddDays(10), DateTime.Today.AddYears(-18),
					PalidinPlatform.Alert("Document Expired", AuthenticationResult.Passed)));

				Assert.True(app.WaitUntil(() => app.Field<RadPageView>("rpvTop").SelectedPage == app.Field<RadPageViewPage>("pvpResultsParent")));
				Control general = app.Ui(() => app.Field<RadPageViewPage>("pvpResultsMain").Controls[0]);
				Assert.Equal("Attention", app.Ui(() => general.Controls.Find("lblResult", true)[0].Text));
				// The alert list shows the expiry rule before the age rule.
				Assert.Equal(new[] { "Id Expires Soon", "Bearer Under-Age" }, app.Ui(() =>
					((DataGridView)general.Controls.Find("gridAlerts", true)[0]).Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["Alert"].Value).ToArray()));
				Assert.Contains("X1234567", app.Ui(() => ((DataGridView)general.Controls.Find("gridFields", true)[0]).Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["Value"].Value).ToArray()));
				// A non-null Parent means the chip page was added to the page view.
				Assert.True(app.Ui(() => app.Field<RadPageViewPage>("pvpResultsChip").Parent != null), "The chip page shows for a document with a chip");

				app.Ui(() => app.Field<RadPageView>("rpvResults").SelectedPage = app.Field<RadPageViewPage>("pvpResultsAuthentication"));
				// Controls.Find matches control names, so each alert and field gets a control
				// named after it.
				Assert.True(app.Ui(() => app.Field<RadPageViewPage>("pvpResultsAuthentication").Controls.Find("Bearer Under-Age", true).Length == 1));
				app.Ui(() => app.Field<RadPageView>("rpvResults").SelectedPage = app.Field<RadPageViewPage>("pvpResultsBiographic"));
				Assert.True(app.Ui(() => app.Field<RadPageViewPage>("pvpResultsBiographic").Controls.Find("Document Number", true).Length == 1));

				// The automatic clear must take the window back to Home within the 10 s wait and
				// disable the results page again.
				Assert.True(app.WaitUntil(() => app.Field<RadPageView>("rpvTop").SelectedPage == app.Field<RadPageViewPage>("pvpHomeParent"), 10000), "Results are cleared");
				Assert.False(app.Ui(() => app.Field<RadPageViewPage>("pvpResultsParent").Enabled));
				// Nothing during the read may have raised a message box.
				Assert.Empty(app.MessagesSeen());
			}
		}

		[Fact]
		public void FlipDialogContinuesTheDocumentAndAFailedScanPromptsForARetry()
		{
			PalidinApp.Settings(s => s.promptRetryOnScanFail = true);
			using (PalidinPlatform platform = new PalidinPlatform())
			using (PalidinApp app = new PalidinApp(platform.Port))
			{
				// OnDialog clicks Continue on the flip dialog. Answer picks Retry for the error
				// prompt and OK for any other message.
				app.OnDialog = f => { if (f is UVTMain.Forms.frmFlipDoc) ((Button)f.Controls.Find("btnContinue", true)[0]).PerformClick(); };
				app.Answer = text => text.StartsWith("There was an error") ? DialogResult.Retry : DialogResult.OK;
				Assert.True(platform.SessionOpened.WaitOne(10000));

				platform.Raise(new CaldaVel.MiteTia.SDK.Events.MiteTiaSessionEventArgs(CaldaVel.MiteTia.SDK.Events.MiteTiaSessionEventType.DocumentFlip));
				// ContinueCalls counts continue requests at the platform; the flip gives the
				// first.
				Assert.True(app.WaitUntil(() => platform.ContinueCalls == 1), "Continue after the flip");

				Document failed = PalidinPlatform.NewDocument("D2", AuthenticationResult.Unknown, DateTime.Today, DateTime.Today);
				// An Error completion status with the message that the prompt quotes: "There was
				// an error: Document not found."
				failed.DocumentInfo = new DocumentInfo("D2", DateTime.Now, 0, DocumentCompletionStatus.Error, "Document not found", 0, false, null, "SampleReader",
					System.Drawing.SizeF.Empty, null, AuthenticationResult.Unknown, null, 0, 0, 0, 0, false, false);
				platform.Raise(new CaldaVel.MiteTia.SDK.Events.DocumentEventArgs(CaldaVel.MiteTia.SDK.Events.MiteTiaSessionEventType.DocumentError, failed, null));
				// Answering Retry sends the second continue request.
				Assert.True(app.WaitUntil(() => platform.ContinueCalls == 2), "Retry after the error");
				Assert.Contains("There was an error: Document not found.", app.MessagesSeen());
			}
		}

		[Fact]
		public void DocumentsReadOneRightAfterAnotherAreAllShownAndKeptInTheHistory()
		{
			string samples = PalidinApp.NewFolder();
			PalidinApp.Settings(s =>
			{
				s.transactionHistorySaveLevel = UVTMain.Enums.HistoryLevel.Basic;
				s.sampleAutoCollect = true; s.sampleFilters = UVTMain.Enums.enumSettingsFilters.PassResult; s.sampleSaveToPath = samples;
			});
			// Fresh ids, so entries that earlier runs left in the shared history file are never
			// counted.
			string[] ids = { Guid.NewGuid().ToString("N"), Guid.NewGuid().ToString("N"), Guid.NewGuid().ToString("N") };
			using (TestSampleBuilder builder = new TestSampleBuilder(Encoding.ASCII.GetBytes("document sample bytes")))
			using (PalidinPlatform platform = new PalidinPlatform())
			using (PalidinApp app = new PalidinApp(platform.Port))
			{
				Assert.True(platform.SessionOpened.WaitOne(10000));
				// All three events are raised together, none waiting for the previous document to
				// be shown.
				platform.Raise(ids.Select(id =>
				{
					Document document = PalidinPlatform.NewDocument(id, AuthenticationResult.Passed, DateTime.Today.AddYears(5), DateTime.Today.AddYears(-40));
					// Set through the private field so each document has a sample to collect
					// automatically.
					typeof(Document).GetField("m_SampleAddress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(document, builder.Address);
					return new CaldaVel.MiteTia.SDK.Events.DocumentEventArgs(CaldaVel.MiteTia.SDK.Events.MiteTiaSessionEventType.DocumentComplete, document,
						new TransactionInfo("T-" + id, DateTime.Now, 0, true));
				}).ToArray());

				string history = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\PALIDIN\\Data", "UVHistory.db");
				Func<int> kept = () =>
				{
					try
					{
						// Opened read-only while the app writes. Any failure (file missing or
						// busy) counts as -1, and the wait tries again.
						using (LiteDB.LiteDatabase db = new LiteDB.LiteDatabase("Filename=" + history + ";ReadOnly=true"))
							return db.GetCollection<HistoryDocument>("history_documents").FindAll().Count(d => ids.Contains(d.TransactionInfoId.Substring(2)));
					}
					catch (Exception) { return -1; }
				};
				Assert.True(app.WaitUntil(() => kept() == ids.Length), "Transactions kept: " + kept());
				// The last id must be the one on show, with the results page selected, so no later
				// document was lost behind an earlier one.
				Assert.True(app.WaitUntil(() => app.Ui(() => app.Field<Document>("D").DocumentInfo.Id) == ids[2] && app.Field<RadPageView>("rpvTop").SelectedPage == app.Field<RadPageViewPage>("pvpResultsParent")));
				Assert.Empty(app.MessagesSeen());
			}
		}

		[Fact]
		public void SampleAndEncryptedReportAreSavedWhenTheFiltersMatch()
		{
			string samples = PalidinApp.NewFolder(), reports = PalidinApp.NewFolder();
			PalidinApp.Settings(s =>
			{
				s.sampleAutoCollect = true; s.sampleFilters = UVTMain.Enums.enumSettingsFilters.PassResult; s.sampleSaveToPath = samples;
				s.enableReportCollection = true; s.reportAutoCollect = true; s.reportFilters = UVTMain.Enums.enumSettingsFilters.PassResult; s.reportSaveToPath = reports;
				s.useEncryptedPDF = true; s.pdfPassword = "secret";
			});
			byte[] sample = Encoding.ASCII.GetBytes("document sample bytes");
			using (TestSampleBuilder builder = new TestSampleBuilder(sample))
			using (PalidinPlatform platform = new PalidinPlatform())
			using (PalidinApp app = new PalidinApp(platform.Port))
			{
				Assert.True(platform.SessionOpened.WaitOne(10000));
				Document document = PalidinPlatform.NewDocument("D3", AuthenticationResult.Passed, DateTime.Today.AddYears(5), DateTime.Today.AddYears(-40));
				typeof(Document).GetField("m_SampleAddress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(document, builder.Address);
				platform.Complete(document);

				// Both the report and sample messages land in this one status label.
				Func<string> status = () => app.Ui(() => app.Field<RadLabelElement>("lblExceptionMessage").Text);
				Assert.True(app.WaitUntil(() => status().Contains("Transaction Report saved to") && status().Contains("Sample saved")), status());
				// Exactly one report, named from the document's result and its fields.
				Assert.Equal(AuthenticationResult.Passed + "_JEFFERSON_Utopia.pdf", Path.GetFileName(Directory.GetFiles(reports).Single()));
				// The sample is saved byte for byte as the builder supplied it.
				Assert.Equal(sample, File.ReadAllBytes(Directory.GetFiles(samples).Single()));
				// Read as ASCII only to find the PDF header and the /Encrypt entry that the
				// password adds.
				string pdf = Encoding.ASCII.GetString(File.ReadAllBytes(Directory.GetFiles(reports)[0]));
				Assert.StartsWith("%PDF", pdf);
				Assert.Contains("/Encrypt", pdf);
			}
		}

		[Fact]
		public void ReportReleasesTheImageCopiesItMakes()
		{
			Program.SETTINGS = PalidinApp.Settings();
			Document document = PalidinPlatform.NewDocument("M1", AuthenticationResult.Passed, DateTime.Today.AddYears(3), DateTime.Today.AddYears(-30));
			// The default 32-bit format makes this 1000 × 1000 × 4 bytes = 4 MB portrait.
			document.Fields.Add(new DocumentField("F1", "Photo", "Photo", "Photo", new System.Drawing.Bitmap(1000, 1000), typeof(System.Drawing.Bitmap),
				System.Drawing.Rectangle.Empty, 1, DocumentDataSource.VisualInspectionZone, new System.Collections.ArrayList(), null));
			Func<long> memory = () =>
			{
				// Collect, run finalizers, then collect again, so objects freed by finalizers are
				// gone before the working set is read.
				GC.Collect(); GC.WaitForPendingFinalizers(); GC.Collect();
				using (var process = System.Diagnostics.Process.GetCurrentProcess()) return process.WorkingSet64;
			};
			// Ten warm-up reports, so whatever the first reports allocate once is already in the
			// baseline.
			for (int i = 0; i < 10; i++) new TransactionReport(document).GeneratePDF();
			long before = memory();
			for (int i = 0; i < 30; i++) new TransactionReport(document).GeneratePDF();
			// Each report draws the 4 MB portrait once: 120 MB if the copies made for it stay.
			long grown = memory() - before;
			// 64 << 20 is 64 MB, about half of the 120 MB that 30 retained copies would add.
			Assert.True(grown < 64 << 20, (grown >> 20) + " MB more after 30 reports");
		}
	}
}
