using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Media;
using System.Threading;
using System.Windows.Forms;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using Xunit;

namespace MiteTia.Tests.Tray
{
	/// <summary>The tests that start a platform: one at a time, since they share MITETIA_PLATFORM_SERVICE and the service's lock file.
	/// Frees the platform's port for the tests that run after the tray's.</summary>
	[CollectionDefinition("Platform")]
	public class PlatformCollection : ICollectionFixture<PlatformCollection>, IDisposable
	{
		/// <summary>
		/// xUnit makes one PlatformCollection for the collection and disposes it after the
		/// collection's last test. Aborting the shared host there frees the port.
		/// </summary>
		public void Dispose()
		{
			SystemTrayTests.s_Platform?.Dispose();
		}
	}

	/// <summary>
	/// The tray program's jobs, with the platform service played by <see cref="TrayPlatform"/>.
	/// </summary>
	[Collection("Platform")]
	public class SystemTrayTests : IDisposable
	{
		/// <summary>
		/// Kept across tests, since only one host can hold the port at a time. It is null until a
		/// test asks for it, or after a test has disposed it.
		/// </summary>
		internal static TrayPlatform s_Platform;
		private object m_App;
		private List<string> m_StartDialogs;

		public SystemTrayTests()
		{
			TrayEnvironment.Ensure();
		}

		public void Dispose()
		{
			// Null when the tray was never started or its constructor threw.
			if (m_App != null)
			{
				((IDisposable)m_App).Dispose();
			}
		}

		/// <summary>
		/// Opens the host once, then resets what earlier tests changed: a ready platform, an
		/// activated licence and no readers.
		/// </summary>
		private static TrayPlatform Platform()
		{
			if (s_Platform == null)
			{
				s_Platform = new TrayPlatform();
			}
			s_Platform.State = PlatformState.Ready;
			s_Platform.License = new LicenseInfo { Activated = true, ActivationDate = DateTime.Today, MaintenanceExpirationDate = DateTime.Today.AddYears(1), AnnualExpirationDate = DateTime.Today, EvalExpirationDate = DateTime.Today };
			s_Platform.Readers = new ReaderInfoCollection();
			return s_Platform;
		}

		private object StartTray()
		{
			// m_App is set inside the action, so Dispose reaches the tray even if a later step
			// fails. Every dialog shown while starting is answered OK, and its text is kept.
			m_StartDialogs = Dialogs.Answer(() => m_App = R.New(R.Tray("SystemTrayApp")), (form, text) => DialogResult.OK);
			// The tray handles the platform's state, which its session receives as it opens, on its own thread: before the test goes on.
			ManualResetEvent handled = R.Get<ManualResetEvent>(R.Get<object>(R.Get<object>(m_App, "m_Session"), "m_Base"), "EventEmptySignal");
			// WaitOne(0) only polls; WaitFor runs this thread's messages between polls.
			Assert.True(Dialogs.WaitFor(() => handled.WaitOne(0)));
			return m_App;
		}

		private NotifyIcon Icon { get { return R.Get<NotifyIcon>(m_App, "m_NotifyIcon"); } }

		private MenuItem Menu(string text)
		{
			// First throws when no item has this text.
			return R.Get<ContextMenu>(m_App, "m_ContextMenu").MenuItems.Cast<MenuItem>().First(it => it.Text == text);
		}

		private void Tick()
		{
			// Runs the timer's handler at once instead of waiting for the timer.
			R.Call(m_App, "OnTimerTick", null, EventArgs.Empty);
		}

		/// <summary>Polls the platform as the timer does, showing the balloons due one after another; returns their titles.</summary>
		private List<string> TickBalloons()
		{
			List<string> titles = new List<string>();
			do
			{
				// Marks the shown balloon as closed, so the next tick may show the next queued
				// one. A title counts only when the title or text changed. At least one tick
				// always runs.
				R.Set(m_App, "m_BalloonActive", false);
				string before = Balloon();
				Tick();
				if (Balloon() != before)
				{
					titles.Add(R.Get<string>(R.Get<object>(m_App, "m_BalloonInfo"), "Title"));
				}
			}
			while (R.Get<System.Collections.Queue>(m_App, "m_BalloonTips").Count > 0);
			return titles;
		}

		private string Balloon()
		{
			object info = R.Get<object>(m_App, "m_BalloonInfo");
			return R.Get<string>(info, "Title") + "|" + R.Get<string>(info, "Text");
		}

		[Fact]
		public void UnreachablePlatformIsReportedAndLeavesTheServiceStopped()
		{
			// With no host on the port the tray cannot connect. The next Platform() call opens a
			// new one.
			if (s_Platform != null)
			{
				s_Platform.Dispose();
				s_Platform = null;
			}
			// No service program named: the platform's state is unknown (a stopped service program would be offered to start).
			Environment.SetEnvironmentVariable("MITETIA_PLATFORM_SERVICE", null);

			StartTray();
			// The tray ends after this error. Its Application.Exit is spent here rather than on a
			// later dialog loop.
			Dialogs.DrainExit();

			Assert.Contains(m_StartDialogs, it => it.Contains("Cannot connect to the platform service"));
			Assert.Equal("MiteTia Platform", Icon.Text);
			Assert.False(Menu("Start Service").Enabled);
			Assert.False(Menu("Shutdown Service").Enabled);
		}

		[Fact]
		public void IconAndTooltipFollowThePlatformState()
		{
			TrayPlatform platform = Platform();
			StartTray();
			Assert.Empty(m_StartDialogs);

			// The tooltip and menu follow the state only after a poll.
			Tick();
			Assert.Equal("MiteTia Platform: Ready", Icon.Text);
			Assert.Equal("Running", R.Get<object>(m_App, "m_IconState").ToString());
			Assert.False(Menu("Start Service").Enabled);
			Assert.True(Menu("Shutdown Service").Enabled);
			Assert.True(Menu("Check for Update...").Enabled);

			platform.State = PlatformState.Stopped;
			Tick();
			Assert.Equal("MiteTia Platform: Stopped", Icon.Text);
			Assert.Equal("Stopped", R.Get<object>(m_App, "m_IconState").ToString());
			Assert.True(Menu("Start Service").Enabled);
			Assert.False(Menu("Shutdown Service").Enabled);
		}

		[Fact]
		public void LicenseAndReaderEventsShowBalloons()
		{
			TrayPlatform platform = Platform();
			platform.State = PlatformState.ActivationRequired;
			platform.License = new LicenseInfo { Activated = false, ActivationDate = DateTime.Today, MaintenanceExpirationDate = DateTime.Today, AnnualExpirationDate = DateTime.Today, EvalExpirationDate = DateTime.Today };
			platform.Readers.Add(new ReaderInfo { DeviceName = "Reader A", SerialNumber = "0001", Calibrated = false, ReaderStatus = ReaderStatus.Online });
			StartTray();

			Assert.Equal(new[] { "License activation" }, TickBalloons());

			// An evaluation licence close to its end, and the readers, are checked once the platform is ready.
			R.Set(m_App, "m_LicenseChecked", false);
			// An evaluation ending three days from today gives "expires in 3 days".
			platform.License = new LicenseInfo { Activated = true, EvalLicense = true, EvalExpirationDate = DateTime.Today.AddDays(3), ActivationDate = DateTime.Today, MaintenanceExpirationDate = DateTime.Today, AnnualExpirationDate = DateTime.Today };
			platform.State = PlatformState.Ready;
			// With both off, only the licence and reader balloons are expected.
			SystemSettingsFor.Set("ProductNotificationsEnabled", false);
			SystemSettingsFor.Set("LibraryNotificationsEnabled", false);
			Assert.Equal(new[] { "Evaluation license expires in 3 days", "Calibrate Reader A" }, TickBalloons());

			// Calibrated, but two years ago, which still calls for calibration. The balloon names
			// the device, so the empty serial number does not show.
			ReaderInfo reader = new ReaderInfo { DeviceName = "Reader B", SerialNumber = string.Empty, Calibrated = true, CalibrationDate = DateTime.Now.AddYears(-2), ReaderStatus = ReaderStatus.Online };
			platform.Raise(new ReaderStatusEventArgs(MiteTiaSessionEventType.ReaderStatusChanged, ReaderStatus.Online, reader));
			// Raise delivers on another thread, so the balloon is queued later. Waiting first
			// keeps TickBalloons from ending on an empty queue.
			Assert.True(Dialogs.WaitFor(() => R.Get<System.Collections.Queue>(m_App, "m_BalloonTips").Count > 0));
			Assert.Equal(new[] { "Calibrate Reader B" }, TickBalloons());
		}

		[Fact]
		public void DocumentResultsPlayTheSoundsOfTheActiveProfile()
		{
			TrayPlatform platform = Platform();
			StartTray();
			object sounds = R.Get<object>(m_App, "m_SoundSettings");
			// The players are swapped before any document arrives, so every read is counted.
			Dictionary<string, ReadCountingStream> played = ListenToFiles(sounds);

			platform.Raise(Completed(AuthenticationResult.Failed));
			Assert.True(Dialogs.WaitFor(() => played["Failed.wav"].Reads > 0));
			// Only the failed sound has been read.
			Assert.Equal(0, played["Passed.wav"].Reads);

			// Another profile, where a failed document plays the Passed sound
			object active = R.Get<object>(sounds, "ActiveProfile");
			// The copy is the one edited, so the default profile keeps its sounds.
			object profile = R.Call(sounds, "SaveProfileAs", active, "Cheerful");
			object failed = ((Array)R.Get<object>(profile, "Events")).Cast<object>().First(it => R.Get<string>(it, "Name") == "Failed");
			object passedFile = ((Array)R.Get<object>(sounds, "Files")).Cast<object>().First(it => R.Get<string>(it, "Name") == "Passed.wav");
			R.Call(failed, "SetFile", passedFile);
			R.Call(sounds, "SetActiveProfile", profile);

			platform.Raise(Completed(AuthenticationResult.Failed));
			// Passed.wav had no reads before, so a read now comes from the new profile.
			Assert.True(Dialogs.WaitFor(() => played["Passed.wav"].Reads > 0));
		}

		private static DocumentEventArgs Completed(AuthenticationResult result)
		{
			Document document = new Document();
			document.DocumentInfo = new DocumentInfo("D1", DateTime.Now, 0, DocumentCompletionStatus.None, null, 0, true, null, "Reader A", System.Drawing.SizeF.Empty, null, result, null, 0, 0, 0, 0, false, false);
			return new DocumentEventArgs(MiteTiaSessionEventType.DocumentComplete, document, new TransactionInfo("T1", DateTime.Now, 0, true));
		}

		/// <summary>Gives every sound file a player that has not read its sound yet, to see which one plays.</summary>
		private static Dictionary<string, ReadCountingStream> ListenToFiles(object sounds)
		{
			Dictionary<string, ReadCountingStream> streams = new Dictionary<string, ReadCountingStream>();
			foreach (object file in (Array)R.Get<object>(sounds, "Files"))
			{
				string name = R.Get<string>(file, "Name");
				MemoryStream data = new MemoryStream();
				// Each sound is read from the tray's embedded resources. A file with no resource
				// of that name leaves resource null and fails here.
				using (Stream resource = R.Tray("SoundSettings").Assembly.GetManifestResourceStream("CaldaVel.MiteTia.Platform.SystemTray.Sounds." + name))
				{
					resource.CopyTo(data);
				}
				// Each stream holds its own copy of the bytes and starts unread.
				streams[name] = new ReadCountingStream(data.ToArray());
				// Replaces the file's private player, so playing the file reads the counting
				// stream.
				R.Set(file, "_soundPlayer", new SoundPlayer(streams[name]));
			}
			return streams;
		}

		[Fact]
		public void SettingsMenuOpensTheSettingsDialogWithItsTabs()
		{
			Platform();
			StartTray();
			string[] tabs = null;

			List<string> seen = Dialogs.Answer(() => R.Call(m_App, "OnSettings_Click", null, EventArgs.Empty), (form, text) =>
			{
				tabs = Dialogs.Find<TabControl>(form).TabPages.Cast<TabPage>().Select(it => it.Text).ToArray();
				return DialogResult.Cancel;
			});

			Assert.Equal(new[] { "MiteTia Settings" }, seen);
			Assert.Equal(new[] { "Logging", "Service", "Duplex", "Authentication", "Sounds", "Customer Experience", "License", "About" }, tabs);
			// Cancelling leaves the tray holding no settings form.
			Assert.Null(R.Get<object>(m_App, "m_InstanceMiteTiaSettingsForm"));
		}

		[Fact]
		public void ActivateLicenseStartsTheActivator()
		{
			Platform();
			StartTray();
			// Activators already running are neither counted nor killed.
			int[] before = ActivatorProcesses();

			R.Call(m_App, "OnActivateLicense_Click", null, EventArgs.Empty);

			int[] started = null;
			Assert.True(Dialogs.WaitFor(() => (started = ActivatorProcesses().Except(before).ToArray()).Length > 0));
			foreach (int id in started)
			{
				// Killed so the started activator does not outlive the test.
				Process.GetProcessById(id).Kill();
			}
		}

		/// <summary>
		/// Scans /proc for processes whose command line names the activator. A process that ends
		/// while being read, or whose file cannot be read, is skipped.
		/// </summary>
		private static int[] ActivatorProcesses()
		{
			List<int> ids = new List<int>();
			foreach (string folder in Directory.GetDirectories("/proc"))
			{
				int id;
				if (int.TryParse(Path.GetFileName(folder), out id))
				{
					try
					{
						if (File.ReadAllText(Path.Combine(folder, "cmdline")).Contains("CaldaVel.MiteTia.LicenseActivator.exe"))
						{
							ids.Add(id);
						}
					}
					catch (IOException)
					{
					}
					catch (UnauthorizedAccessException)
					{
					}
				}
			}
			return ids.ToArray();
		}

		[Fact]
		public void ShutdownStopsTheServiceAndAFailedStartIsReported()
		{
			Platform();
			StartTray();
			string program = Path.Combine(TrayEnvironment.Folder, "PlatformService.exe");
			string lockFile = Path.Combine(Path.GetTempPath(), "PlatformService.exe.lock");
			Environment.SetEnvironmentVariable("MITETIA_PLATFORM_SERVICE", program);
			// sleep plays the running service. The lock file holds its process id, and the
			// shutdown must end that process.
			using (Process service = Process.Start(new ProcessStartInfo("sleep", "60") { UseShellExecute = false }))
			{
				File.WriteAllText(lockFile, service.Id.ToString());
				try
				{
					// Enabled first, so the assert below shows that the click disabled it.
					Menu("Shutdown Service").Enabled = true;
					R.Call(m_App, "OnShutdown_Click", null, EventArgs.Empty);
					Assert.False(Menu("Shutdown Service").Enabled);
					// Allows ten seconds for the service process to exit.
					Assert.True(service.WaitForExit(10000));
					Assert.True(Dialogs.WaitFor(() => R.Get<Thread>(m_App, "m_ShutdownServiceThread") == null));
					// A shutdown that worked shows no balloon.
					Assert.Empty(TickBalloons());
				}
				finally
				{
					// Removed even when an assert fails, so no later test finds a lock for a
					// process that has gone.
					File.Delete(lockFile);
				}
			}

			// No service program named: the start fails, and the tray says so.
			Environment.SetEnvironmentVariable("MITETIA_PLATFORM_SERVICE", null);
			R.Call(m_App, "OnStart_Click", null, EventArgs.Empty);
			Assert.True(Dialogs.WaitFor(() => R.Get<Thread>(m_App, "m_StartupServiceThread") == null));
			Assert.Equal(new[] { "The MiteTia service did not start" }, TickBalloons());
		}

		[Fact]
		public void CheckForUpdateFindsNoUpdateWithoutTheLicenseService()
		{
			Platform();
			StartTray();
			// With no license service behind this address, the check finds no update.
			Environment.SetEnvironmentVariable("LicenseServiceAddress", "http://localhost:1/LicenseService/");
			// Set to yesterday, so the assert below sees the check store today's date.
			TraySettingsFor.Set("CheckForUpdateDate", DateTime.Today.AddDays(-1));
			try
			{
				List<string> seen = Dialogs.Answer(() => R.Call(m_App, "OnCheckForUpdate_Click", null, EventArgs.Empty), (form, text) => DialogResult.OK);

				Assert.Equal(new[] { "No software or document library update is available." }, seen);
				Assert.Equal(DateTime.Today, TraySettingsFor.Get<DateTime>("CheckForUpdateDate"));
			}
			finally
			{
				// Cleared even on failure, so later tests do not see it.
				Environment.SetEnvironmentVariable("LicenseServiceAddress", null);
			}
		}

		[Fact]
		public void ExitAsksFirstAndCanStopAsking()
		{
			Platform();
			StartTray();
			// The tray ends by closing its hidden form.
			Form hidden = R.Get<Form>(m_App, "m_HiddenForm");
			bool closed = false;
			hidden.FormClosed += (sender, e) => closed = true;
			TraySettingsFor.Set("DisplayExitPrompt", true);

			// Cancel keeps the tray open.
			List<string> seen = Dialogs.Answer(() => R.Call(m_App, "OnExit_Click", null, EventArgs.Empty), (form, text) => DialogResult.Cancel);
			Assert.Equal(new[] { "MiteTia System Tray" }, seen);
			Assert.False(closed);

			seen = Dialogs.Answer(() => R.Call(m_App, "OnExit_Click", null, EventArgs.Empty), (form, text) =>
			{
				// Ticking the dialog's check box stops further prompts, as the last assert shows.
				Dialogs.Find<CheckBox>(form).Checked = true;
				return DialogResult.OK;
			});
			Assert.Single(seen);
			Assert.True(closed);
			// Spends the tray's Application.Exit, as in the unreachable-platform test.
			Dialogs.DrainExit();
			Assert.False(TraySettingsFor.Get<bool>("DisplayExitPrompt"));
		}
	}

	/// <summary>A sound that counts how often it is read.</summary>
	internal sealed class ReadCountingStream : MemoryStream
	{
		/// <summary>
		/// A public field, so Interlocked can take it by ref. The player may read on its own
		/// thread.
		/// </summary>
		public int Reads;

		public ReadCountingStream(byte[] data) : base(data)
		{
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			Interlocked.Increment(ref Reads);
			return base.Read(buffer, offset, count);
		}
	}

	/// <summary>The platform settings (017) the tray edits.</summary>
	internal static class SystemSettingsFor
	{
		private static System.Configuration.ApplicationSettingsBase Default
		{
			// Looked up on every use. The true argument makes a missing type throw instead of
			// returning null.
			get { return R.Get<System.Configuration.ApplicationSettingsBase>(Type.GetType("CaldaVel.MiteTia.Platform.SystemSettings, CaldaVel", true), "Default"); }
		}

		public static void Set(string name, object value) { Default[name] = value; }

		/// <summary>
		/// The indexer throws for an unknown name, and the cast throws when the stored type is not
		/// T.
		/// </summary>
		public static T Get<T>(string name) { return (T)Default[name]; }

		public static void Save() { Default.Save(); }

		public static void Reload() { Default.Reload(); }
	}

	/// <summary>The tray's own settings.</summary>
	internal static class TraySettingsFor
	{
		private static System.Configuration.ApplicationSettingsBase Default
		{
			get { return R.Get<System.Configuration.ApplicationSettingsBase>(R.Tray("Properties.Settings"), "Default"); }
		}

		public static void Set(string name, object value) { Default[name] = value; }

		public static T Get<T>(string name) { return (T)Default[name]; }
	}
}
