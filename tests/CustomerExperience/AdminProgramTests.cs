using System;
using System.Configuration;
using System.Linq;
using System.Windows.Forms;
using CaldaVel.Common;
using Xunit;
using static MiteTia.Tests.CustomerExperience.CustomerExperienceTestBed;

namespace MiteTia.Tests.CustomerExperience
{
	/// <summary>
	/// 014: the admin program edits the settings of the customer-experience service and tests its server.
	/// </summary>
	[Collection(CustomerExperienceTestBed.Collection)]
	public class AdminProgramTests : IDisposable
	{
		private readonly CustomerExperienceTestBed m_Bed = new CustomerExperienceTestBed();
		private readonly ApplicationSettingsBase m_AdminSettings;
		private readonly Form m_Form;

		public AdminProgramTests()
		{
			// Admin and service settings share the bed's store, so what Save writes is what
			// m_Bed.Settings reloads.
			m_AdminSettings = Isolate(Admin, "CustomerExperience.Settings", m_Bed.Store);	// the store the service reads
			// Passing true allows a non-public parameterless constructor.
			m_Form = (Form)Activator.CreateInstance(Admin.GetType("CaldaVel.EnterpriseServices.MainForm"), true);
			m_Form.Show();
			// Pending messages are processed so the shown form is set up before the tests reach
			// into its controls.
			Application.DoEvents();
		}

		public void Dispose()
		{
			m_Form.Close();
			m_Form.Dispose();
			m_Bed.Dispose();
		}

		private T Control<T>(string control, string name) where T : Control
		{
			return Get<T>(Get<Control>(m_Form, control), name);
		}

		private static void Click(Control control)
		{
			// OnClick raises Click as a user's click does. For a CheckBox it also toggles Checked.
			Invoke(control, "OnClick", EventArgs.Empty);
		}

		private static void Type(TextBox textBox, string text)
		{
			textBox.Text = text;
			// Setting Text from code leaves Modified false, so it is set here as typing would set
			// it.
			textBox.Modified = true;
		}

		private bool SaveEnabled
		{
			get { return Get<Button>(m_Form, "_saveButton").Enabled; }
		}

		[Fact]
		public void GeneralSettings_AreEditedAndSaved_ForTheService()
		{
			Assert.False(SaveEnabled);
			Click(Control<CheckBox>("_generalSettingsControl", "_useIntermediaryServerCheckBox"));
			Type(Control<TextBox>("_generalSettingsControl", "_intermediaryAddressTextBox"), m_Bed.Server.Address);
			Click(Control<CheckBox>("_generalSettingsControl", "_useProxyServerCheckBox"));
			Type(Control<TextBox>("_generalSettingsControl", "_proxyAddressTextBox"), "http://localhost:3128/");
			Control<NumericUpDown>("_generalSettingsControl", "_retentionUpDown").Value = 7;
			using (var credentials = (Form)Activator.CreateInstance(Admin.GetType("CaldaVel.EnterpriseServices.CredentialsForm"), true))
			{
				Get<TextBox>(credentials, "_userNameTextBox").Text = "proxy user";
				Get<TextBox>(credentials, "_passwordTextBox").Text = "proxy password";
				// OK is run directly and the dialog is never shown.
				Invoke(credentials, "OkButton_Click", credentials, EventArgs.Empty);
			}
			Assert.True(SaveEnabled);

			Assert.True((bool)Invoke(m_Form, "Save"));

			Assert.False(SaveEnabled);
			// Reload reads the store again, so the asserts below check values that were persisted
			// and not just held in memory.
			m_Bed.Settings.Reload();
			Assert.True((bool)m_Bed.Settings["UseIntermediaryServer"]);
			Assert.Equal(m_Bed.Server.Address, m_Bed.Settings["IntermediaryAddress"]);
			Assert.True((bool)m_Bed.Settings["UseProxyServer"]);
			Assert.Equal("http://localhost:3128/", m_Bed.Settings["ProxyAddress"]);
			Assert.Equal(7, m_Bed.Settings["DataRetentionDays"]);
			// A new dialog reads the saved credentials back.
			using (var credentials = (Form)Activator.CreateInstance(Admin.GetType("CaldaVel.EnterpriseServices.CredentialsForm"), true))
			{
				Assert.Equal("proxy user", Get<TextBox>(credentials, "_userNameTextBox").Text);
				Assert.Equal("proxy password", Get<TextBox>(credentials, "_passwordTextBox").Text);
			}
			// The stored credentials do not hold the password as plain text.
			Assert.DoesNotContain("proxy password", (string)m_Bed.Settings["ProxyCredentials"]);
		}

		[Fact]
		public void Test_PingsTheServer()
		{
			var general = Get<Control>(m_Form, "_generalSettingsControl");
			m_AdminSettings["UseIntermediaryServer"] = true;
			m_AdminSettings["IntermediaryAddress"] = m_Bed.Server.Address;
			Assert.True((bool)Invoke(general, "TestServerConnection"));

			// With the server gone the same test must report failure.
			m_Bed.Server.Dispose();
			Assert.False((bool)Invoke(general, "TestServerConnection"));
		}

		[Fact]
		public void LoggingSettings_AreEditedAndSaved_ForTheService()
		{
			// The logging page is selected and messages are pumped so its controls are shown
			// before use.
			Get<TabControl>(m_Form, "_tabControl").SelectedIndex = 1;
			Application.DoEvents();
			var filter = Control<CheckedListBox>("_loggingSettingsControl", "_filterListBox");
			var categories = filter.Items.Cast<object>().Select(item => Get<Log.Category>(item, "Category")).ToList();
			// Each category appears only once in the list.
			Assert.Equal(categories.Distinct().Count(), categories.Count);
			Assert.Contains(Log.Category.Device, categories);
			Assert.True(filter.Items.Cast<object>().All(item => item.ToString().Length > 0));

			int debug = categories.IndexOf(Log.Category.Debug);
			filter.SetItemChecked(debug, true);
			filter.SelectedIndex = debug;
			Click(Control<CheckBox>("_loggingSettingsControl", "_limitSizeCheckBox"));
			Control<NumericUpDown>("_loggingSettingsControl", "_maxSizeUpDown").Value = 50;
			Control<NumericUpDown>("_loggingSettingsControl", "_retentionUpDown").Value = 10;
			Click(Control<CheckBox>("_loggingSettingsControl", "_eventLogCheckBox"));
			Assert.True((bool)Invoke(m_Form, "Save"));

			m_Bed.Settings.Reload();
			// The store starts with Error, Warning and Info, and checking Debug adds it to them.
			Assert.Equal(Log.Category.Error | Log.Category.Warning | Log.Category.Info | Log.Category.Debug, m_Bed.Settings["LogFilter"]);
			Assert.Equal(50, m_Bed.Settings["LogMaxFileSize"]);
			Assert.Equal(10, m_Bed.Settings["LogRetentionDays"]);
			Assert.True((bool)m_Bed.Settings["WriteErrorsToSystemEventLog"]);
		}
	}
}
