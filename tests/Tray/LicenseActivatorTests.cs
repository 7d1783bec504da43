using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using CaldaVel.Common;
using CaldaVel.EnterpriseServices.StandIn;
using Xunit;

namespace MiteTia.Tests.Tray
{
	/// <summary>
	/// The licence activator on a machine without a licence, with the licence service and server played by the
	/// stand-in that refuses every grant.
	/// </summary>
	[Collection("Platform")]
	public class LicenseActivatorTests : IDisposable
	{
		private readonly string m_Folder;
		private readonly LicenseServerHost m_Server;
		private readonly Form m_Form;

		public LicenseActivatorTests()
		{
			TrayEnvironment.Ensure();
			// A folder of its own per test, so the checks of files written in it see only this
			// test's files.
			m_Folder = Path.Combine(TrayEnvironment.Folder, "activator-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(m_Folder);
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			m_Server = new LicenseServerHost(port);
			Environment.SetEnvironmentVariable("LicenseServiceAddress", m_Server.LicenseServiceAddress);
			SoftwareLicense.Initialize(m_Folder, LicenseProduct.MiteTiaPlatform, false);
			SystemSettingsFor.Set("LicenseServer", string.Empty);

			m_Form = (Form)R.New(R.Activator("LicenseActivator"));
		}

		public void Dispose()
		{
			m_Form.Dispose();
			Environment.SetEnvironmentVariable("LicenseServiceAddress", null);
			// Cleared here too, as one test sets it.
			Environment.SetEnvironmentVariable("LicenseServerPort", null);
			m_Server.Dispose();
		}

		private T Control<T>(string name)
		{
			return R.Get<T>(m_Form, name);
		}

		private string StatusBar
		{
			// The second panel of the status bar shows the key and activation messages.
			get { return Control<StatusBar>("FormStatusBar").Panels[1].Text; }
		}

		private static string Key(string withoutCheck)
		{
			// The check character is computed over the key without dashes and appended as the last
			// character.
			char check = (char)R.Call(typeof(SoftwareLicense), "GetCheckCharacter", withoutCheck.Replace("-", string.Empty));
			return withoutCheck + check;
		}

		private List<string> Activate(Func<Form, string, DialogResult?> answer)
		{
			return Dialogs.Answer(() => R.Click(m_Form, "ActivateButton_Click"), answer);
		}

		[Fact]
		public void ShowsTheLicenseIsNotActivated()
		{
			Assert.Equal("Not Activated.", Control<Label>("ActivationStatusLabel").Text);
			Assert.Equal(string.Empty, Control<Label>("EditionLabel").Text);
			Assert.Contains("is not activated", Control<Label>("MessageLabel").Text);
			Assert.False(Control<Button>("ActivateButton").Enabled);
			Assert.False(Control<Button>("DeactivateButton").Visible);
		}

		[Fact]
		public void KeyIsFormattedAndValidated()
		{
			TextBox key = Control<TextBox>("LicenseKeyTextBox");
			// Five groups of five characters once the check character is appended.
			string valid = Key("ABCDE-FGHIJ-KLMNO-PQRST-UVWX");

			// Typed without dashes, the box puts them back.
			key.Text = valid.Replace("-", string.Empty);
			Assert.Equal(valid, key.Text);
			Assert.Equal("Valid License Key Format. Click Activate to Continue...", StatusBar);
			Assert.True(Control<Button>("ActivateButton").Enabled);
			Assert.True(Control<RadioButton>("InternetRadioButton").Enabled);

			// Any character other than the right check character makes the key invalid.
			char wrong = valid[valid.Length - 1] == 'A' ? 'B' : 'A';
			key.Text = valid.Substring(0, valid.Length - 1) + wrong;
			Assert.Equal("The license key is invalid.", StatusBar);
			Assert.False(Control<Button>("ActivateButton").Enabled);

			// A key still being typed shows no message.
			key.Text = "ABCDE-FGH";
			Assert.Equal(string.Empty, StatusBar);
		}

		[Fact]
		public void OnlineActivationIsRefused()
		{
			Control<TextBox>("LicenseKeyTextBox").Text = Key("ABCDE-FGHIJ-KLMNO-PQRST-UVWX");
			Assert.True(Control<RadioButton>("InternetRadioButton").Checked);

			List<string> seen = Activate((form, text) => DialogResult.OK);

			Assert.Single(seen);
			Assert.StartsWith("Activation Failed: ", seen[0]);
			Console.WriteLine("Online activation: " + seen[0]);
			Assert.Equal("License Activation Request Failed.", StatusBar);
			Assert.Equal("Not Activated.", Control<Label>("ActivationStatusLabel").Text);
			// A refused activation writes no file to the licence folder.
			Assert.Empty(Directory.GetFiles(m_Folder));
		}

		[Fact]
		public void LicenseServerIsVerifiedAndRefusesActivation()
		{
			// Mono's WCF client waits for its answer through the thread's synchronization context; the test
			// framework's own context would hold it back.
			System.Threading.SynchronizationContext.SetSynchronizationContext(null);
			Control<TextBox>("LicenseKeyTextBox").Text = Key("ABCDE-FGHIJ-KLMNO-PQRST-UVWX");
			Control<RadioButton>("LicenseServerRadioButton").Checked = true;
			// A server named on the local network (the box upper-cases what is typed)
			Environment.SetEnvironmentVariable("LicenseServerPort", m_Server.Port.ToString());
			Control<TextBox>("LicenseServerTextBox").Text = "localhost";

			// Only checks that the server answers; activation follows as its own step.
			List<string> seen = Dialogs.Answer(() => R.Click(m_Form, "VerifyLicenseServerButton_Click"), (form, text) => DialogResult.OK);
			Assert.Equal(new[] { "CaldaVel License Server Is Available." }, seen);

			seen = Activate((form, text) => DialogResult.OK);
			Assert.Single(seen);
			Assert.StartsWith("Activation Failed: ", seen[0]);
			Console.WriteLine("License server activation: " + seen[0]);
			Assert.Equal("Not Activated.", Control<Label>("ActivationStatusLabel").Text);
		}

		[Fact]
		public void ManualActivationWritesARequestFile()
		{
			string key = Key("ABCDE-FGHIJ-KLMNO-PQRST-UVWX");
			Control<TextBox>("LicenseKeyTextBox").Text = key;
			Control<RadioButton>("ManualRadioButton").Checked = true;
			Control<RadioButton>("CreateRequestRadioButton").Checked = true;
			string file = Path.Combine(m_Folder, "Request.dlsc");

			List<string> seen = Activate((form, text) =>
			{
				// The save dialog: the file name goes into the box offering a Request_ name, and
				// Save closes it, so no answer is returned.
				if (text.StartsWith("Select Directory"))
				{
					ComboBox name = Dialogs.FindAll<ComboBox>(form).First(it => it.Text.StartsWith("Request_"));
					name.Text = file;
					Dialogs.FindAll<Button>(form).First(it => it.Text.Replace("&", string.Empty) == "Save").PerformClick();
					return null;
				}
				return DialogResult.OK;
			});

			Assert.Equal("Activation Request Created.", seen.Last());
			Assert.True(File.Exists(file));
			Assert.Contains("LicenseKey", File.ReadAllText(file));
		}

		[Fact]
		public void VolumeLicenseDialogRefusesAFileThatIsNoLicense()
		{
			// This key leads to the Volume License dialog.
			Control<TextBox>("LicenseKeyTextBox").Text = Key("VBCDE-FGHIJ-KLMNO-PQRST-UVWX");
			string junk = Path.Combine(m_Folder, "volume.lic");
			File.WriteAllText(junk, "<license/>");
			int volumeDialogs = 0;

			List<string> seen = Activate((form, text) =>
			{
				// The first Volume License dialog gets a file that is no licence; the refusal is
				// answered OK and the dialog that appears again is cancelled.
				if (text == "Volume License" && volumeDialogs++ == 0)
				{
					R.Get<TextBox>(form, "licenseFileTextBox").Text = junk;
					R.Get<TextBox>(form, "activationCodeTextBox").Text = "12345";
					return DialogResult.OK;
				}
				return text == "Volume License" ? DialogResult.Cancel : DialogResult.OK;
			});

			Assert.Equal(2, seen.Count);
			Assert.Equal("Volume License", seen[0]);
			Console.WriteLine("Volume licence: " + seen[1]);
			// The dialog appeared again after the refused file.
			Assert.Equal(2, volumeDialogs);
			Assert.Equal("Not Activated.", Control<Label>("ActivationStatusLabel").Text);
		}

		[Fact]
		public void DeactivateWithoutLicenseCompletes()
		{
			List<string> seen = Dialogs.Answer(() => R.Click(m_Form, "DeactivateButton_Click"), (form, text) => DialogResult.Yes);

			Assert.Equal(new[] { "Do you want to Deactivate the current license?" }, seen);
			Assert.Equal("License Deactivation Request Completed Successfully.", StatusBar);
			Assert.Equal("Not Activated.", Control<Label>("ActivationStatusLabel").Text);
		}

		[Fact]
		public void CommandLineOffersAKeyAndRejectsUnknownOptions()
		{
			string key;
			Assert.Null(ParseCommandLine(out key, "/key", "abcde-fghij"));
			// The key is given back upper-cased.
			Assert.Equal("ABCDE-FGHIJ", key);

			Assert.StartsWith("Unknown command or option: /x", ParseCommandLine(out key, "/x"));
			Assert.StartsWith("The value for the option is not specified.", ParseCommandLine(out key, "/key"));
			Assert.Equal("Only one user interface option can be specified.", ParseCommandLine(out key, "/key", "A", "/key", "B"));
			Assert.Equal("usage: CaldaVel.MiteTia.LicenseActivator [/? | /key <license key>]", ParseCommandLine(out key, "/?"));
		}

		private static string ParseCommandLine(out string key, params string[] arguments)
		{
			// The second slot takes the out argument; Invoke writes its value back into the array.
			object[] args = { arguments, null };
			string message = (string)R.Activator("Program").GetMethod("ParseCommandLine", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);
			key = (string)args[1];
			return message;
		}
	}
}
