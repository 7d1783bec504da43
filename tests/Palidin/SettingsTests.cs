using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using Telerik.WinControls.UI;
using UVTMain;
using Xunit;

namespace MiteTia.Tests.Palidin
{
	/// <summary>
	/// The settings pages, the file naming pattern editor and the report's print preview.
	/// </summary>
	public class SettingsTests
	{
		/// <summary>
		/// Finds by control Name through all nested children. First throws if nothing matches.
		/// </summary>
		private static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true).First();
		}

		[Fact]
		public void SettingsPagesAreEditedAndSavedOnlyByAnAdministratorUnlessAnyUserIsAllowed()
		{
			PalidinApp.Settings();
			// Not an administrator, so opening Settings is refused.
			PalidinApp.SetAdministrator(false);
			using (PalidinPlatform platform = new PalidinPlatform())
			using (PalidinApp app = new PalidinApp(platform.Port))
			{
				RadPageView top = app.Field<RadPageView>("rpvTop");
				app.Ui(() => top.SelectedPage = app.Field<RadPageViewPage>("pvpSettingsParent"));
				// The refused selection goes back to Home.
				Assert.Equal("pvpHomeParent", app.Ui(() => top.SelectedPage.Name));
				Assert.True(app.WaitUntil(() => app.MessagesSeen().Any(m => m.StartsWith("You are not authorized to modify settings"))));

				Program.SETTINGS.allowAnyUserToModify = true;
				app.Ui(() => top.SelectedPage = app.Field<RadPageViewPage>("pvpSettingsParent"));
				Assert.Equal("pvpSettingsParent", app.Ui(() => top.SelectedPage.Name));
				app.Ui(() => top.SelectedPage = app.Field<RadPageViewPage>("pvpHomeParent"));
				// Turned off again before becoming administrator, so the last open proves the
				// administrator rule alone.
				Program.SETTINGS.allowAnyUserToModify = false;
				PalidinApp.SetAdministrator(true);
				app.Ui(() => top.SelectedPage = app.Field<RadPageViewPage>("pvpSettingsParent"));
				Assert.Equal("pvpSettingsParent", app.Ui(() => top.SelectedPage.Name));

				Control general = app.Field<Control>("_settingsGeneral1");
				Control data = app.Field<Control>("_settingsDataManagement1");
				app.Ui(() =>
				{
					Find<RadCheckBox>(general, "promptRetryOnScanFail").Checked = true;
					Find<RadButton>(general, "btnSave").PerformClick();
					app.Field<RadPageView>("rpvSettings").SelectedPage = app.Field<RadPageViewPage>("pvpDataManagement");
					RadDropDownList range = Find<RadDropDownList>(data, "transactionHistoryRangeType");
					range.SelectedIndex = range.FindStringExact("Months");
					Find<RadSpinEditor>(data, "transactionHistoryRange").Value = 6;
					Find<RadButton>(data, "btnSave").PerformClick();
				});
				// Loaded from the file, so the saves reached the disk and not only memory.
				UVSettings saved = UVSettingMgr.Load();
				Assert.True(saved.promptRetryOnScanFail);
				Assert.Equal(UVTMain.Enums.enumRangeType.Months, saved.transactionHistoryRangeType);
				Assert.Equal(6, saved.transactionHistoryRange);
				Assert.True(Program.SETTINGS.promptRetryOnScanFail);
			}
		}

		[Fact]
		public void SettingsAreReadOnceAnotherReaderLetsGoOfTheFile()
		{
			PalidinApp.Settings(s => s.acceptExpiredId = true);
			string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\PALIDIN\\Settings", "UVSettings.json");
			Task<UVSettings> load;
			// The default share mode of this stream lets no other writer in. Load must wait for it
			// instead of failing.
			using (new FileStream(file, FileMode.Open))
			{
				load = Task.Run(() => UVSettingMgr.Load());
				// Gives Load time to start and meet the held file before it is released.
				Thread.Sleep(500);
			}
			// Result blocks until Load completes after the release.
			Assert.True(load.Result.acceptExpiredId);
		}

		[Fact]
		public void FileNamePatternEditorShowsASampleAndSavesTheSegments()
		{
			PalidinApp.Settings();
			using (PalidinPlatform platform = new PalidinPlatform())
			using (PalidinApp app = new PalidinApp(platform.Port))
			{
				string sample = app.Ui(() =>
				{
					using (var editor = new UVTMain.Forms.frmNamePattern())
					{
						editor.Show();
						Select(Find<RadDropDownList>(editor, "ddlName1"), "Surname");
						// Custom Text takes its words from txtLiteral2.
						Select(Find<RadDropDownList>(editor, "ddlName2"), "Custom Text");
						Find<RadMaskedEditBox>(editor, "txtLiteral2").Text = "Lobby";
						Select(Find<RadDropDownList>(editor, "ddlName3"), "Result");
						Find<RadButton>(editor, "btnSaveNaming").PerformClick();
						string shown = Find<RadLabel>(editor, "lblSample").Text;

						// The '/' is refused: the second save leaves the first one's segments and
						// shows the invalid-characters message.
						Find<RadMaskedEditBox>(editor, "txtLiteral2").Text = "Lobby/2";
						Find<RadButton>(editor, "btnSaveNaming").PerformClick();
						return shown;
					}
				});
				// The literal appears upper-cased in the sample but is saved as typed.
				Assert.Equal("JEFFERSON_LOBBY_Attention.pdf", sample);
				Assert.Equal(new List<string> { "Surname", "Lobby", "Result" }, UVSettingMgr.Load().reportNamingElements);
				Assert.True(app.WaitUntil(() => app.MessagesSeen().Any(m => m.StartsWith("Invalid characters in file name"))));
			}
		}

		private static void Select(RadDropDownList list, string text)
		{
			list.SelectedIndex = list.FindStringExact(text);
		}

		[Fact]
		public void PrintPreviewShowsTheReportPages()
		{
			PalidinApp.Settings();
			using (PalidinPlatform platform = new PalidinPlatform())
			using (PalidinApp app = new PalidinApp(platform.Port))
			{
				Document document = PalidinPlatform.NewDocument("P1", AuthenticationResult.Passed, DateTime.Today.AddYears(3), DateTime.Today.AddYears(-30));
				int pages = app.Ui(() =>
				{
					var panel = new UVTMain.Panels._resultsTransactionReport();
					panel.SetResults(document, document.OverriddenResult());
					using (var preview = panel.CreatePrintPreview())
					{
						preview.Show();
						Assert.False(Find<Control>(preview, "radGroupBoxSettings").Visible);
						Assert.Equal(DockStyle.Fill, Find<Control>(preview, "printPreviewControl").Dock);
						// No printer is installed where the tests run: the document's pages are drawn into a bitmap.
						IPrintable printable = preview.Document.AssociatedObject;
						// Print units are hundredths of an inch: 850 × 1100 is an 8.5 × 11 in
						// page, and the margins below are half an inch.
						using (System.Drawing.Bitmap page = new System.Drawing.Bitmap(850, 1100))
						using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(page))
						{
							g.Clear(System.Drawing.Color.White);
							int count = printable.BeginPrint(preview.Document, new PrintEventArgs());
							// False from PrintPage means page 1 was also the last.
							bool more = printable.PrintPage(1, preview.Document, new PrintPageEventArgs(g, new System.Drawing.Rectangle(50, 50, 750, 1000), new System.Drawing.Rectangle(0, 0, 850, 1100), null));
							Assert.False(more);
							// A pixel inside the margin bounds must have been drawn on.
							Assert.NotEqual(System.Drawing.Color.White.ToArgb(), page.GetPixel(425, 70).ToArgb());
							return count;
						}
					}
				});
				Assert.Equal(1, pages);
			}
		}
	}
}
