using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CaldaVel.Common;
using CaldaVel.MiteTia.SDK;
using Xunit;
using AuthenticationResult = CaldaVel.MiteTia.SDK.TransactionDocument.AuthenticationResult;

namespace MiteTia.Tests.Tray
{
	/// <summary>
	/// The tray's settings dialog: its tabs show and store the platform settings, and its sound profiles.
	/// </summary>
	[Collection("Platform")]
	public class SettingsDialogTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so each test gets its own form over freshly
		/// reset settings.
		/// </summary>
		private readonly Form m_Form;

		public SettingsDialogTests()
		{
			TrayEnvironment.Ensure();
			// Without the sound settings file, the Sounds tab starts from the default profile
			// alone, which the sound profile test expects. Deleting a missing file does nothing.
			File.Delete((string)R.Get<string>(R.Tray("SoundSettings"), "SettingsFile"));
			SystemSettingsFor.Set("LogFilter", Log.Category.Error | Log.Category.Warning);
			SystemSettingsFor.Set("LogRetentionDays", 2);
			SystemSettingsFor.Set("DuplexMode", DuplexModeType.Simplex);
			SystemSettingsFor.Set("AuthenticationSensitivity", AuthenticationSensitivityType.Normal);
			SystemSettingsFor.Set("ReportAttentionAsEnabled", false);
			SystemSettingsFor.Set("CustomerExperienceEnabled", false);
			SystemSettingsFor.Set("LicenseServer", string.Empty);
			// These are saved before the form is built, because the first test expects to see them
			// on the tabs.
			SystemSettingsFor.Save();

			object settings = R.New(R.Tray("SystemTraySettings"));
			m_Form = (Form)R.New(R.Tray("SettingsForm"), null, settings);
		}

		public void Dispose()
		{
			m_Form.Dispose();
		}

		/// <summary>
		/// Reads the form's private field of that name. A renamed field throws
		/// MissingMemberException.
		/// </summary>
		private T Tab<T>(string field)
		{
			return R.Get<T>(m_Form, field);
		}

		[Fact]
		public void EveryTabShowsAndStoresItsSettings()
		{
			Control logging = Tab<Control>("m_DAPLogSettings");
			CheckedListBox categories = Dialogs.Find<CheckedListBox>(logging);
			Assert.Equal(new[] { "Error", "Warning" }, categories.CheckedItems.Cast<object>().Select(it => it.ToString()).ToArray());
			Assert.Equal(2, Dialogs.FindAll<NumericUpDown>(logging).First().Value);

			Control duplex = Tab<Control>("m_DAPDuplexSettings");
			// Single fails unless exactly one duplex choice is checked.
			Assert.True(Dialogs.FindAll<RadioButton>(duplex).Single(it => it.Checked).Text.StartsWith("Simplex"));

			Control authentication = Tab<Control>("m_DAPAuthenticationSettings");
			ComboBox sensitivity = Dialogs.FindAll<ComboBox>(authentication).First();
			Assert.Equal(AuthenticationSensitivityType.Normal, sensitivity.SelectedItem);

			Control experience = Tab<Control>("m_DAPCustomerExperienceSettings");
			Assert.False(Dialogs.FindAll<RadioButton>(experience).First().Checked);

			Control about = Tab<Control>("m_DAPAboutSettings");
			// The version text is on the tab's second label, counted in FindAll's depth-first
			// order.
			Assert.Contains("Platform version:", Dialogs.FindAll<Label>(about).ElementAt(1).Text);

			// The user changes a value on each tab, and applies.
			categories.SetItemChecked(2, true);
			Dialogs.FindAll<NumericUpDown>(logging).First().Value = 30;
			Dialogs.FindAll<RadioButton>(duplex).First(it => it.Text.StartsWith("Duplex")).Checked = true;
			sensitivity.SelectedItem = AuthenticationSensitivityType.High;
			Dialogs.FindAll<CheckBox>(authentication).First().Checked = true;
			// The last combo box on the authentication tab holds the result that attention is
			// reported as.
			Dialogs.FindAll<ComboBox>(authentication).Last().SelectedItem = AuthenticationResult.Caution;
			Dialogs.FindAll<RadioButton>(experience).First().Checked = true;

			Assert.Equal(true, R.Call(m_Form, "ApplySettings"));

			// Reloading reads the stored settings back, so the asserts below see what
			// ApplySettings saved, not the values held in memory.
			SystemSettingsFor.Reload();
			// Checking the third category added Info to Error | Warning.
			Assert.Equal(Log.Category.Error | Log.Category.Warning | Log.Category.Info, SystemSettingsFor.Get<Log.Category>("LogFilter"));
			Assert.Equal(30, SystemSettingsFor.Get<int>("LogRetentionDays"));
			Assert.Equal(DuplexModeType.Duplex, SystemSettingsFor.Get<DuplexModeType>("DuplexMode"));
			Assert.Equal(AuthenticationSensitivityType.High, SystemSettingsFor.Get<AuthenticationSensitivityType>("AuthenticationSensitivity"));
			Assert.True(SystemSettingsFor.Get<bool>("ReportAttentionAsEnabled"));
			Assert.Equal(AuthenticationResult.Caution, SystemSettingsFor.Get<AuthenticationResult>("ReportAttentionAs"));
			Assert.True(SystemSettingsFor.Get<bool>("CustomerExperienceEnabled"));
		}

		[Fact]
		public void SavedSettingsAreReadByTheServiceUnderMonoService()
		{
			Dialogs.FindAll<NumericUpDown>(Tab<Control>("m_DAPLogSettings")).First().Value = 5;
			Assert.Equal(true, R.Call(m_Form, "ApplySettings"));

			// mono-service's domain: another program reads the platform settings.
			AppDomain service = AppDomain.CreateDomain("mono-service", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				// The new domain shares this one's setup, so it reads the same configuration. Its
				// settings class loads anew there, so it sees only what reached the file.
				service.DoCallBack(ReadSettingsAsTheService);
				Assert.Equal(5, service.GetData("LogRetentionDays"));
			}
			finally
			{
				// Unloaded even when the callback throws.
				AppDomain.Unload(service);
			}
		}

		/// <summary>
		/// Static, so the delegate carries no test instance into the other domain. The value comes
		/// back through the domain's data.
		/// </summary>
		private static void ReadSettingsAsTheService()
		{
			AppDomain.CurrentDomain.SetData("LogRetentionDays", SystemSettingsFor.Get<int>("LogRetentionDays"));
		}

		[Fact]
		public void LicenseServerWithoutANameIsNotStored()
		{
			Control license = Tab<Control>("m_DAPLicenseSettings");
			R.Get<CheckBox>(license, "UseLicenseServerCheckBox").Checked = true;

			// Every message box gets OK. ApplySettings answers false, and the license server stays
			// as it was saved.
			List<string> seen = Dialogs.Answer(() => Assert.Equal(false, R.Call(m_Form, "ApplySettings")), (form, text) => DialogResult.OK);

			Assert.Equal(new[] { "Enter the name or IP address of the license server." }, seen);
			SystemSettingsFor.Reload();
			Assert.Equal(string.Empty, SystemSettingsFor.Get<string>("LicenseServer"));
		}

		[Fact]
		public void SoundProfilesAreAddedSavedAsAndDeleted()
		{
			Control control = Tab<Control>("m_DAPSoundSettings");
			ComboBox profiles = R.Get<ComboBox>(control, "_profileComboBox");
			ComboBox files = R.Get<ComboBox>(control, "_fileComboBox");
			TreeView events = R.Get<TreeView>(control, "_eventTreeView");
			Assert.Equal("MiteTia Default", profiles.SelectedItem.ToString());

			// Choosing another sound for an event makes a modified copy of the profile.
			events.SelectedNode = events.Nodes.Find("Passed", true).Single();
			files.SelectedItem = files.Items.Cast<object>().First(it => it.ToString() == "Caution.wav");
			// Setting SelectedItem in code raises no SelectionChangeCommitted, so the handler is
			// called as the combo box would call it.
			R.Call(control, "FileComboBox_SelectionChangeCommitted", files, EventArgs.Empty);
			Assert.Equal("MiteTia Default (modified)", R.Get<object>(R.Get<object>(control, "_soundSettings"), "ActiveProfile").ToString());
			Assert.Contains(profiles.Items.Cast<object>(), it => it.ToString() == "MiteTia Default");

			// Save As: a taken name is refused, a new one is added and selected.
			Form saveAs = null;
			List<string> seen = Dialogs.Answer(() => R.Call(control, "SaveAsButton_Click", null, EventArgs.Empty), (form, text) =>
			{
				if (text == "Save Profile As")
				{
					saveAs = form;
					// A taken name first, then a new one.
					TextBox name = Dialogs.Find<TextBox>(form);
					// A refused close keeps the same form, so the Tag left by the first answer
					// tells the second answer apart from it.
					name.Text = name.Tag == null ? "MiteTia Default" : "Quiet Desk";
					name.Tag = name.Text;
				}
				return DialogResult.OK;
			});
			Assert.Equal(new[] { "Save Profile As", "Enter a profile name that no other profile has." }, seen);
			// Disposed, with the message box that Mono's MessageBox leaves among its owned forms: Mono's finalizer of a form
			// lays out its owner, and libgdiplus's text on the finalizer thread corrupts the memory of the window's thread.
			Assert.True(saveAs.IsDisposed);
			Assert.Equal("Quiet Desk", profiles.SelectedItem.ToString());
			// Saving under a new name leaves no modified copy behind.
			Assert.DoesNotContain(profiles.Items.Cast<object>(), it => it.ToString().EndsWith("(modified)"));

			R.Call(control, "SaveData");
			// Load reads the saved file back.
			object stored = R.Call(R.Tray("SoundSettings"), "Load");
			Assert.Equal("Quiet Desk", R.Get<object>(stored, "ActiveProfile").ToString());
			object passed = ((Array)R.Get<object>(R.Get<object>(stored, "ActiveProfile"), "Events")).Cast<object>().Single(it => R.Get<string>(it, "Name") == "Passed");
			Assert.Equal("Caution.wav", R.Get<object>(passed, "File").ToString());

			// Delete: the default profile comes back.
			seen = Dialogs.Answer(() => R.Call(control, "ProfileDeleteButton_Click", null, EventArgs.Empty), (form, text) => DialogResult.Yes);
			Assert.Equal(new[] { "Delete the selected sound profile?" }, seen);
			Assert.Equal("MiteTia Default", profiles.SelectedItem.ToString());
			R.Call(control, "SaveData");
			stored = R.Call(R.Tray("SoundSettings"), "Load");
			// Only the default is stored: neither the deleted profile nor the modified copy
			// remains.
			Assert.Equal(new[] { "MiteTia Default" }, ((Array)R.Get<object>(stored, "Profiles")).Cast<object>().Select(it => it.ToString()).ToArray());
		}
	}
}
