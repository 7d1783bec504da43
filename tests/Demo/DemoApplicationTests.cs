using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CaldaVel.Common.Imaging;
using CaldaVel.MiteTia.DemoApplication;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using Xunit;

namespace MiteTia.Tests.Demo
{
	/// <summary>
	/// The MiteTia Authenticator's jobs, through its main window connected to a platform over TCP.
	/// </summary>
	[Collection("Platform")]
	public class DemoApplicationTests
	{
		/// <summary>
		/// The Platform collection keeps these tests from running in parallel with the other
		/// classes of that collection.
		/// </summary>
		[Fact]
		public void StartShowsMenusToolbarTabsAndStatusAndConnectsASession()
		{
			using (DemoHost host = new DemoHost())
			{
				Assert.Equal(new[] { "&File", "&View", "&Service", "&Help" }, host.Form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
				Assert.Equal(15, host.Get<ToolStrip>("_toolStrip").Items.Count);
				Assert.Equal(new[] { "Biographic", "Fields", "Regions", "Authentications", "DocumentInfo", "Events" },
					host.Get<TabControl>("tabControl1").TabPages.Cast<TabPage>().Select(t => t.Text));
				Assert.Equal("MiteTia Authenticator", host.Form.Text);
				Assert.True(host.Platform.Called("OpenSession"));
				// The status bar shows the platform's state once the session opens, with no event of the platform.
				Assert.True(Dialogs.WaitFor(() => host.Get<StatusBarPanel>("ConnectedPanel").Text == "Ready"));
				Assert.True(host.Get<MenuItem>("MenuFileTriggerSample").Enabled);
				Assert.Equal("Manual Trigger", host.Get<StatusBarPanel>("TriggerModePanel").Text);
			}
		}

		[Fact]
		public void AccessCheckRefusesOurBuildAndNoPrivilegeUserPasswordUnlocksTheQAFeatures()
		{
			DemoEnvironment.Ensure();
			// m_SecurityChecked is static and shared by the whole process. It is turned off so
			// this constructor runs the access check, then restored in finally so other tests'
			// hosts are not refused.
			FieldInfo accessChecked = typeof(CaldaVel.Common.Configuration).GetField("m_SecurityChecked", BindingFlags.NonPublic | BindingFlags.Static);
			accessChecked.SetValue(null, false);
			try
			{
				Assert.Equal("Non-secure access attempted", Assert.Throws<CaldaVel.Common.CaldaVelException>(() => new DemoApplication()).Message);
			}
			finally
			{
				accessChecked.SetValue(null, true);
			}

			// The setting is shared too. It is reset in finally so a failing assertion does not
			// leave the password set for later hosts.
			DemoHost.Settings["PrivilegeUserPassword"] = "any password";
			try
			{
				using (DemoHost host = new DemoHost())
				{
					// A password setting alone grants no privilege: the QA menu stays out of the
					// menu bar and the toolbar stays hidden.
					Assert.False((bool)R.Call(host.Form, "IsPrivilegeUser"));
					Assert.False(host.Get<bool>("m_bPrivilegeUser"));
					Assert.DoesNotContain(host.Get<MenuItem>("MenuQA"), host.Form.Menu.MenuItems.Cast<MenuItem>());
					Assert.False(host.Get<ToolStrip>("_toolStrip").Visible);
				}
			}
			finally
			{
				DemoHost.Settings["PrivilegeUserPassword"] = "";
			}
		}

		[Fact]
		public void DocumentReadShowsTypeResultBiographicsFieldsRegionsAlertsInfoEventsAndImages()
		{
			using (DemoHost host = new DemoHost())
			{
				host.ReadPassport();
				DemoHost.AssertNoErrors();

				Assert.Equal("Utopia Passport", host.Get<TextBox>("DocumentType").Text);
				Assert.Equal("Series 2019", host.Get<TextBox>("DocumentSeries").Text);
				Assert.Equal("Issuer", host.Get<Label>("AuthenticationLevel").Text);
				Assert.Equal("Caution", host.Get<Label>("AlertText").Text);
				// The alert shows the form's own caution icon object, checked by reference.
				Assert.Same(host.Get<object>("m_CautionIcon"), host.Get<PictureBox>("AlertIcon").Image);

				Assert.Equal("DOE, JANE", host.Get<TextBox>("BioName").Text);
				Assert.Equal("Female", host.Get<TextBox>("BioSex").Text);
				Assert.Equal(new DateTime(1980, 5, 17).ToShortDateString(), host.Get<TextBox>("BioBirthDate").Text);
				Assert.Equal("X1234567", host.Get<TextBox>("BioDocumentNumber").Text);

				ListView fields = host.Get<ListView>("DocumentFieldList");
				Assert.Equal(6, fields.Items.Count);
				Assert.Equal(new[] { "Document Number", "X1234567", "MRZ" }, fields.Items[1].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(i => i.Text));
				Assert.Equal("Full Name = DOE, JANE", host.Get<TreeView>("DocumentFieldTree").Nodes[3].Text);

				TreeView regions = host.Get<TreeView>("DocumentRegionTree");
				Assert.Equal(new[] { "MRZ", "Photo" }, regions.Nodes.Cast<TreeNode>().Select(n => n.Text));
				// Selecting a region node loads that region's image into ImageClip.
				regions.SelectedNode = regions.Nodes[1];
				Assert.True(Shows(host.Get<PictureBox>("ImageClip"), Color.DarkRed), "the photo region's image is blank");

				ListView alerts = host.Get<ListView>("DocumentAlertList");
				Assert.Equal(new[] { "Check Digits", "UV Dull Paper", "Chip Authentication" }, alerts.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
				// The skipped alert takes the skipped icon and is counted in SkippedNum.
				Assert.Equal(host.Get<int>("m_SkippedIndex"), alerts.Items[2].ImageIndex);
				Assert.Equal("1", host.Get<Label>("SkippedNum").Text);

				TreeView info = host.Get<TreeView>("DocumentInfoTree");
				Assert.Contains("Id = D1", info.Nodes.Cast<TreeNode>().Select(n => n.Text));
				Assert.Contains("DocumentError = ", info.Nodes.Cast<TreeNode>().Select(n => n.Text));

				string events = host.Get<TextBox>("EventsTextBox").Text;
				Assert.Contains("DocumentNew", events);
				Assert.Contains("lighting = White", events);
				Assert.Contains("DocumentClassified, type = Utopia Passport", events);

				TabPage page = host.Get<TabControl>("TestImageDisplayTab").TabPages.Cast<TabPage>().Single();
				Assert.Equal("White", page.Text);
				Assert.True(Shows(((ImagePanel)page.Controls[0]).PictureBox, Color.DarkRed), "the page's image is blank");
				Assert.Equal(new[] { "White", "300", "300", "125", "88", "Format24bppRgb" },
					host.Get<ListView>("DocumentImagesList").Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(i => i.Text));

				// A field clicked after the read shows its region: in the list the MRZ (on the light blue page), in the tree the photo.
				host.Get<TabControl>("tabControl1").SelectedTab = host.Get<TabPage>("FieldTab");
				fields.Items[1].Selected = true;
				Assert.Equal("P<UTODOE<<JANE", host.Get<TextBox>("RegionText").Text);
				Assert.True(Shows(host.Get<PictureBox>("ImageClip"), Color.LightBlue), "the MRZ region's image is blank");
				// The photo is selected in the tree view, then the list view is restored;
				// ImageClip keeps showing the photo.
				R.Click(host.Form, "MenuViewFieldsTree_Click");
				host.Get<TreeView>("DocumentFieldTree").SelectedNode = host.Get<TreeView>("DocumentFieldTree").Nodes[4];
				R.Click(host.Form, "MenuViewFieldsList_Click");
				Assert.True(Shows(host.Get<PictureBox>("ImageClip"), Color.DarkRed), "the photo field's image is blank");
				DemoHost.AssertNoErrors();
			}
		}

		/// <summary>Whether the control shows the colour on the screen (within a second or two).</summary>
		private static bool Shows(Control control, Color color)
		{
			// The bitmap needs a control of nonzero width and height; a zero size throws.
			using (Bitmap shot = new Bitmap(control.Width, control.Height))
			using (Graphics g = Graphics.FromImage(shot))
			{
				return Dialogs.WaitFor(() =>
				{
					// This copies from the screen, so the control must be on top and unobscured.
					// The copy is retaken on each poll because painting can lag.
					g.CopyFromScreen(control.PointToScreen(Point.Empty), Point.Empty, shot.Size);
					// One pixel of exactly the colour's ARGB is enough.
					return Enumerable.Range(0, shot.Width * shot.Height).Any(i => shot.GetPixel(i % shot.Width, i / shot.Width).ToArgb() == color.ToArgb());
				}, 2000);
			}
		}

		[Fact]
		public void FileMenuSavesLoadsAndTriggersSamples()
		{
			using (DemoHost host = new DemoHost())
			using (DemoSampleBuilder builder = new DemoSampleBuilder())
			{
				host.Platform.SampleAddress = builder.Address;
				host.ReadPassport();
				Assert.True(host.Get<MenuItem>("MenuFileSaveSample").Enabled);
				DocumentImage first = (DocumentImage)host.Get<ListView>("DocumentImagesList").Items[0].Tag;

				string sample = Path.Combine(DemoEnvironment.Folder, "passport.sample");
				Assert.True(host.Form.SaveSample(sample));
				// The file can be complete only after SaveSample returns, so the test waits for
				// the full length of DemoSampleBuilder.Sample.
				Assert.True(Dialogs.WaitFor(() => File.Exists(sample) && new FileInfo(sample).Length == DemoSampleBuilder.Sample.Length));

				// Clears the form so the loaded values cannot be left over from the read.
				R.Call(host.Form, "ResetUI", true);
				Assert.Equal("", host.Get<TextBox>("DocumentType").Text);
				Assert.True(host.Form.LoadSample(sample));
				Assert.True(host.Platform.Called("LoadDocumentFromSample 6"));
				Assert.Equal("Utopia Passport", host.Get<TextBox>("DocumentType").Text);
				Assert.Single(host.Get<TabControl>("TestImageDisplayTab").TabPages);

				// Cleared so the DocumentComplete looked for comes from this trigger and not from
				// the earlier read.
				host.Get<TextBox>("EventsTextBox").Text = "";
				Assert.True(host.Form.TriggerSampleFile(sample));
				Assert.True(host.Platform.Called("TriggerNewDocumentFromSample 6"));
				Assert.True(Dialogs.WaitFor(() => host.Get<TextBox>("EventsTextBox").Text.Contains("DocumentComplete")));
				// The first read's objects were disposed when this read's transaction began.
				Assert.Null(R.Get<Bitmap>(first, "m_Bitmap"));
				DemoHost.AssertNoErrors();
			}
		}

		[Fact]
		public void ServiceMenuDrivesTheSessionTheReaderOptionsAndTheService()
		{
			using (DemoHost host = new DemoHost())
			{
				// Open toggles: with a session open it closes it, and a second click reopens it.
				R.Click(host.Form, "MenuServiceSessionOpen_Click");
				Assert.False(host.Session.IsConnected);
				Assert.True(host.Platform.Called("CloseSession"), "closed");
				R.Click(host.Form, "MenuServiceSessionOpen_Click");
				Assert.True(host.Session.IsConnected, "reopened");
				// The menus show the reader options once the platform reports its state.
				host.Platform.Raise(new PlatformStatusEventArgs(MiteTiaSessionEventType.PlatformStatusChanged, PlatformState.Busy, PlatformState.Ready));
				Assert.True(Dialogs.WaitFor(() => host.Get<StatusBarPanel>("ConnectedPanel").Text == "Ready"));

				R.Click(host.Form, "MenuServiceAutoTrigger_Click");
				Assert.Equal(DocumentTriggerType.Automatic, host.Platform.TriggerMode);
				Assert.Equal("Auto Trigger", host.Get<StatusBarPanel>("TriggerModePanel").Text);
				R.Click(host.Form, "ToolStripDuplex_Click");
				Assert.Equal(DuplexModeType.Duplex, host.Platform.Duplex);
				R.Click(host.Form, "MenuServiceContactless_Click");
				R.Click(host.Form, "MenuServicePresentation_Click");
				R.Click(host.Form, "MenuServiceDocumentDetect_Click");
				Assert.True(host.Platform.Contactless, "contactless");
				Assert.True(host.Platform.Presentation, "presentation");
				Assert.True(host.Platform.DocumentDetect, "detect");
				// The handler takes the level from its sender, so the High item is passed as the
				// sender.
				R.Call(host.Form, "menuItemAuthenticationSensitivity_Click", host.Get<MenuItem>("menuItemAuthenticationSensitivityHigh"), EventArgs.Empty);
				Assert.Equal(AuthenticationSensitivityType.High, host.Platform.Sensitivity);

				R.Click(host.Form, "ToolStripCancelDocument_Click");
				Assert.True(host.Platform.Called("CancelDocument"));

				// The reader menus were built when the platform reported it is ready for documents.
				MenuItem triggerNow = host.Get<MenuItem>("MenuServiceTriggerNow");
				Assert.True(Dialogs.WaitFor(() => triggerNow.MenuItems.Count == 1));
				triggerNow.MenuItems[0].PerformClick();
				Assert.True(Dialogs.WaitFor(() => host.Platform.Called("TriggerNewDocument SampleReader")));

				ActiveReadersForm readers = null;
				// A modal dialog is answered from a callback while its loop runs. The form is kept
				// so its list can be read after it closes.
				Dialogs.Answer(() => R.Click(host.Form, "MenuServiceGetActiveReaders_Click"), (form, text) => { readers = form as ActiveReadersForm; return DialogResult.OK; });
				Assert.Equal("SampleReader", readers.ReaderList.Items[0].Text);

				Dialogs.Answer(() => R.Click(host.Form, "MenuServiceSelectType_Click"), (form, text) =>
				{
					SelectType select = (SelectType)form;
					select.TypeList.SelectedIndex = 1;
					select.AcceptButton.PerformClick();
					return null;
				});
				Assert.Equal(ClassificationMode.Manual, host.Platform.Classification);
				Assert.Equal("Utopia Passport", host.Platform.ManualType.Name);
				DemoHost.AssertNoErrors();
			}
		}

		[Fact]
		public void ServiceIsStoppedThroughItsLockFileAndARestartWithoutServiceProgramIsReported()
		{
			string program = Path.Combine(DemoEnvironment.Folder, "FakePlatformService.exe");
			string lockFile = Path.Combine(Path.GetTempPath(), "FakePlatformService.exe.lock");
			// A sleep process gives a live process ID to stop; "sleep" must be on the PATH.
			using (Process service = Process.Start(new ProcessStartInfo("sleep", "60") { UseShellExecute = false }))
			using (DemoHost host = new DemoHost())
			{
				try
				{
					Environment.SetEnvironmentVariable("MITETIA_PLATFORM_SERVICE", program);
					// The lock file lies in the temp folder, named after the program's file name
					// plus ".lock", and holds the ID that StopService ends.
					File.WriteAllText(lockFile, service.Id.ToString());
					Assert.True(host.Form.StopService());
					// Waits up to 5 seconds for the process to end.
					Assert.True(service.WaitForExit(5000));
					Assert.Equal("The platform service has been stopped", host.Get<StatusBarPanel>("StatusPanel").Text);

					// With no program named, the restart fails and reports through a message box.
					Environment.SetEnvironmentVariable("MITETIA_PLATFORM_SERVICE", null);
					var seen = Dialogs.Answer(() => Assert.False(host.Form.RestartService()), (form, text) => DialogResult.OK);
					Assert.Contains("An error occurred restarting the MiteTia Document Authentication Platform Service", seen.Single());
				}
				finally
				{
					File.Delete(lockFile);
				}
			}
		}

		[Fact]
		public void ViewMenuSetsLanguageFieldViewAlertLevelsAndSecurityPanel()
		{
			using (DemoHost host = new DemoHost())
			{
				MenuItem languages = host.Get<MenuItem>("MenuViewLanguage");
				Assert.Equal("English", languages.MenuItems.Cast<MenuItem>().Single().Text);
				Assert.True(host.Form.ViewLanguage(0));
				Assert.Equal("en", host.Form.Resources.CurrentCulture.Name);
				// Only one language is offered, so index 1 is out of range and refused.
				Assert.False(host.Form.ViewLanguage(1));

				host.Get<TabControl>("tabControl1").SelectedTab = host.Get<TabPage>("FieldTab");
				R.Click(host.Form, "MenuViewFieldsTree_Click");
				Assert.True(host.Get<TreeView>("DocumentFieldTree").Visible);
				Assert.False(host.Get<ListView>("DocumentFieldList").Visible);
				Assert.False((bool)DemoHost.Settings["ShowFieldList"]);
				R.Click(host.Form, "MenuViewFieldsList_Click");

				System.Drawing.Font font = host.Get<ListView>("DocumentAlertList").Font;
				// Cancelling the font dialog keeps the list's font.
				var fontDialogs = Dialogs.Answer(() => R.Click(host.Form, "MenuViewAlertsFont_Click"), (form, text) => DialogResult.Cancel);
				Assert.Single(fontDialogs);
				Assert.Equal(font, host.Get<ListView>("DocumentAlertList").Font);

				Dialogs.Answer(() => R.Click(host.Form, "MenuViewAlertsLevels_Click"), (form, text) =>
				{
					NumericUpDown[] levels = Dialogs.FindAll<NumericUpDown>(form).ToArray();
					levels[0].Value = 0.3m;
					levels[1].Value = 0.7m;
					((FormRiskDialog)form).AcceptButton.PerformClick();
					return null;
				});
				// NumericUpDown values are decimal, so they are compared as doubles to three
				// places.
				Assert.Equal(0.3, host.Get<double>("m_RiskCaution"), 3);
				Assert.Equal(0.7, host.Get<double>("m_RiskFail"), 3);

				object panel = host.Get<object>("timerPanel");
				R.Click(host.Form, "MenuViewPanelEnable_Click");
				Assert.True(R.Get<bool>(panel, "TimerEnabled"));
				// The third interval item sets 60 000 ms and is saved as index 2.
				R.Call(host.Form, "MenuViewPanelEnableInterval_Click", host.Get<MenuItem>("MenuViewPanelInterval3"), EventArgs.Empty);
				Assert.Equal(60000, R.Get<int>(panel, "Interval"));
				Assert.Equal(2, (int)DemoHost.Settings["PanelInterval"]);
				// Clicked a second time to leave the panel timer off.
				R.Click(host.Form, "MenuViewPanelEnable_Click");
				DemoHost.AssertNoErrors();
			}
		}

		[Fact]
		public void AboutShowsTheSplashWithThePlatformVersions()
		{
			using (DemoHost host = new DemoHost())
			{
				SplashForm splash = null;
				Dialogs.Answer(() => R.Click(host.Form, "MenuHelpAbout_Click"), (form, text) => { splash = form as SplashForm; return DialogResult.OK; });
				Assert.Contains("Platform version 6.0.8.48", splash.VersionText);
				Assert.Contains("Document library version 2024.1", splash.VersionText);
			}
		}

		[Fact]
		public void PlatformRequestsShowTheFlipPromptAndTheMrzCorrection()
		{
			using (DemoHost host = new DemoHost())
			{
				// The prompt is modal: it is answered from within its loop.
				var seen = Dialogs.Answer(() =>
				{
					// Raised inside Answer because the prompt blocks until answered.
					// ContinueDocument is sent only after the accept.
					host.Platform.Raise(new MiteTiaSessionEventArgs(MiteTiaSessionEventType.DocumentFlip));
					Assert.True(Dialogs.WaitFor(() => host.Platform.Called("ContinueDocument")), "the document was not continued");
				}, (form, text) =>
				{
					form.AcceptButton.PerformClick();
					return null;
				});
				Assert.Equal("Document Flip", seen.Single());
				Assert.Equal("Turn the document over and place it on the reader again.", host.Get<StatusBarPanel>("StatusPanel").Text);

				// The key in the request is shown for correction; accepted unchanged, it is sent
				// back as the reader access key.
				host.Platform.Raise(new ReaderKeyRequestEventArgs(MiteTiaSessionEventType.ReaderKeyRequest, "L898902C<3UTO6908061F9406236ZE184226B<<<<<14"));
				Assert.True(Dialogs.WaitFor(() => Application.OpenForms.OfType<CorrectMRZForm>().Any(f => f.Visible)), "no MRZ correction");
				CorrectMRZForm mrz = Application.OpenForms.OfType<CorrectMRZForm>().Single();
				Assert.Equal("L898902C<3UTO6908061F9406236ZE184226B<<<<<14", mrz.Key);
				mrz.AcceptButton.PerformClick();
				Assert.True(Dialogs.WaitFor(() => host.Platform.Called("SetReaderAccessKey L898902C<3UTO6908061F9406236ZE184226B<<<<<14")));
				DemoHost.AssertNoErrors();
			}
		}

		[Fact]
		public void TabsAreCopiedAndExportedAsCsv()
		{
			using (DemoHost host = new DemoHost(privileged: true))
			{
				host.ReadPassport();
				TabControl tabs = host.Get<TabControl>("tabControl1");

				tabs.SelectedTab = host.Get<TabPage>("AlertTab");
				string alerts = Path.Combine(DemoEnvironment.Folder, "alerts.csv");
				// The export ends with one confirmation box.
				var seen = Dialogs.Answer(() => Assert.True(host.Form.ExportTabData(alerts)), (form, text) => DialogResult.OK);
				Assert.Equal("Export successfully completed.", seen.Single());
				// A field holding a comma is quoted, and the skipped alert row has only three
				// fields.
				Assert.Equal(new[] {
					"Pass,Check Digits,The MRZ check digits are correct,MRZ,Passed",
					"Caution,UV Dull Paper,\"The paper glows under UV, a test, too\",White,Review",
					"Skipped,Chip Authentication,No chip was read" }, File.ReadAllLines(alerts));

				tabs.SelectedTab = host.Get<TabPage>("DocumentInfoTab");
				string info = Path.Combine(DemoEnvironment.Folder, "info.csv");
				Dialogs.Answer(() => Assert.True(host.Form.ExportTabData(info)), (form, text) => DialogResult.OK);
				string[] lines = File.ReadAllLines(info);
				// A child node is written one column in, after a leading comma.
				Assert.Equal("DocumentType", lines[2]);
				Assert.Equal(",Class = Passport", lines[3]);

				TreeView infoTree = host.Get<TreeView>("DocumentInfoTree");
				infoTree.SelectedNode = infoTree.Nodes.Cast<TreeNode>().First(n => n.Text.StartsWith("Id = "));
				R.Click(host.Form, "CopyToolStripMenuItem_Click");
				// Copy takes the text of the selected node.
				Assert.Equal("Id = D1", Clipboard.GetText());
				DemoHost.AssertNoErrors();
			}
		}

		[Fact]
		public void ScannerTestStepsRunTheirFunctionsOnTheWindow()
		{
			using (DemoHost host = new DemoHost(privileged: true))
			{
				R.Click(host.Form, "MenueQATestScanners_Click");
				TestScannersForm testForm = host.Get<TestScannersForm>("m_TestScannersForm");
				Assert.True(testForm.Visible);

				ScannerTest test = new ScannerTest { ScannerName = "SampleReader" };
				test.AddStep(new ScannerTestStep { Name = "Connect", Function = enTestFunctions.Connect_Scanner });
				test.AddStep(new ScannerTestStep { Name = "Read", Function = enTestFunctions.Trigger_Now_Document, AutoTrigger = CheckState.Unchecked, Duplex = CheckState.Checked });
				test.AddStep(new ScannerTestStep { Name = "Fields", Function = enTestFunctions.Select_Fields_Tab });
				test.AddStep(new ScannerTestStep { Name = "Images", Function = enTestFunctions.Select_Images_Tab, ShouldFail = CheckState.Checked });
				for (int step = 0; step < test.Steps.Count; step++)
				{
					test.RunStep(host.Form, testForm, step);
				}

				Assert.Equal(new[] { enTestStatus.ScannerTestPass, enTestStatus.ScannerTestPass, enTestStatus.ScannerTestPass, enTestStatus.ScannerTestPass },
					test.Steps.Select(s => s.Status).ToArray());
				Assert.True(Dialogs.WaitFor(() => host.Platform.Called("TriggerNewDocument SampleReader")));
				Assert.Equal(DuplexModeType.Duplex, host.Platform.Duplex);
				Assert.Same(host.Get<TabPage>("FieldTab"), host.Get<TabControl>("tabControl1").SelectedTab);
				DemoHost.AssertNoErrors();
			}
		}

		[Fact]
		public void StepMovedPastTheLastPositionBecomesTheLastStep()
		{
			ScannerTest test = new ScannerTest();
			ScannerTestStep connect = new ScannerTestStep { Name = "Connect" };
			test.AddStep(connect);
			test.AddStep(new ScannerTestStep { Name = "Read" });
			test.AddStep(new ScannerTestStep { Name = "Fields" });

			// Position 3 equals the step count, so Connect moves to the end, giving Read, Fields,
			// Connect.
			test.UpdateStep(0, connect, 3);

			Assert.Equal(new[] { "Read", "Fields", "Connect" }, test.Steps.Select(s => s.Name).ToArray());
		}
	}
}
