/*
 * Backs a settings page that edits the intermediary server, proxy server and data-retention
 * options held in CustomerExperience.Settings.Default. Initialize copies the settings into the
 * controls, and the click and text-change handlers only re-enable dependent controls and mark the
 * parent MainForm as having unsaved changes. ValidateChildren is the step that writes the control
 * values back into the settings, so it must succeed before TestServerConnection, which reads only
 * the settings and not the controls. _parentForm is assigned in the Load handler, and most
 * handlers dereference it without checking.
 */
using System;
using System.Net;
using System.ServiceModel;
using System.Windows.Forms;
using System.Xml.Linq;

using CaldaVel.Common;

namespace CaldaVel.EnterpriseServices
{
  internal partial class GeneralSettingsControl: UserControl
  {
    /// <summary>
    /// Set in the Load handler; it is the owner for message boxes and the target of
    /// EnableSaveButton calls.
    /// </summary>
    private MainForm _parentForm;

    public GeneralSettingsControl()
    {
      InitializeComponent();
    }

    public void Initialize()
    {
      _useIntermediaryServerCheckBox.Checked = CustomerExperience.Settings.Default.UseIntermediaryServer;
      _intermediaryAddressTextBox.Text = CustomerExperience.Settings.Default.IntermediaryAddress;

      _useProxyServerCheckBox.Checked = CustomerExperience.Settings.Default.UseProxyServer;
      _proxyAddressTextBox.Text = CustomerExperience.Settings.Default.ProxyAddress;

      // NumericUpDown throws ArgumentOutOfRangeException if the stored value lies outside the
      // designer range of 1 to 30.
      _retentionUpDown.Value = CustomerExperience.Settings.Default.DataRetentionDays;

      // Runs after the values are loaded, because the button states depend on the checkbox states
      // and on whether the address texts are empty.
      EnableControls();
    }

    public void Save()
    {
      if (!CustomerExperience.Settings.Default.UseProxyServer)
      {
        // Clear any saved credentials
        CustomerExperience.Settings.Default.ProxyCredentials = string.Empty;
      }

      // Resetting Modified lets the next edit flip it back to true and raise ModifiedChanged
      // again, so the Save button can be re-enabled.
      _intermediaryAddressTextBox.Modified = false;
      _proxyAddressTextBox.Modified = false;
    }

    /// <summary>
    /// Tests the saved settings, not the text boxes. Any exception, such as bad Base64, a missing
    /// username or password attribute, a malformed address or a failed Ping, is swallowed and
    /// reported as false.
    /// </summary>
    public bool TestServerConnection()
    {
      try
      {
        // Build the binding
        WebHttpBinding binding = new WebHttpBinding();
        // Set to true only when a proxy is configured; the proxy itself is installed below as
        // WebRequest.DefaultWebProxy, which applies to the whole process.
        binding.UseDefaultWebProxy = CustomerExperience.Settings.Default.UseProxyServer;

        Uri endpoint;

        if (CustomerExperience.Settings.Default.UseProxyServer)
        {
          string proxyAddress = CustomerExperience.Settings.Default.ProxyAddress;
          if (!string.IsNullOrEmpty(proxyAddress))
          {
            // Create and configure the proxy
            WebProxy proxy = new WebProxy(proxyAddress);
            string proxyCredentials = CustomerExperience.Settings.Default.ProxyCredentials;
            if (!string.IsNullOrEmpty(proxyCredentials))
            {
              // The saved credentials are Base64 text. The decoded stream holds XML whose root
              // element carries username and password attributes.
              byte[] bytes = Convert.FromBase64String(proxyCredentials);
              using (System.IO.MemoryStream stream = new System.IO.MemoryStream(bytes))
              {
                using (System.IO.Stream decodedStream = new EnDeCoder().DecodeStream(stream))
                {
                  using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(decodedStream))
                  {
                    XDocument document = XDocument.Load(reader);
                    proxy.Credentials = new NetworkCredential(
                      document.Root.Attribute(XName.Get("username")).Value,
                      document.Root.Attribute(XName.Get("password")).Value);
                  }
                }
              }
            }

            // Set the default proxy and use it for requests
            WebRequest.DefaultWebProxy = proxy;
          }
        }

        Uri serverAddress = new Uri(CustomerExperience.Settings.Default.UseIntermediaryServer ? 
          CustomerExperience.Settings.Default.IntermediaryAddress : Properties.Resources.ServerAddress);
        endpoint = new Uri(serverAddress, Properties.Resources.ServiceName);
        if (serverAddress.Scheme == Uri.UriSchemeHttps)
        {
          // Enable transport security for HTTPS
          binding.Security.Mode = WebHttpSecurityMode.Transport;
        }

        // Create the proxy and check if the server is running
        using (CustomerExperienceServiceClient client = new CustomerExperienceServiceClient(binding, endpoint.ToString()))
        {
          return client.Ping();
        }
      }
      catch
      {
        // Ignore the exception as this just means the connection test failed
      }

      // Default to failed
      return false;
    }

    /// <summary>
    /// Validates only the sections whose checkbox is ticked. On the first failure it warns, focuses
    /// the offending box and returns false without writing anything; on success it copies every
    /// value into the settings.
    /// </summary>
    public override bool ValidateChildren()
    {
      string intermediaryAddress = string.Empty;

      if (_useIntermediaryServerCheckBox.Checked)
      {
        intermediaryAddress = _intermediaryAddressTextBox.Text.Trim();
        if (intermediaryAddress.Length > 0)
        {
          if (!Uri.IsWellFormedUriString(intermediaryAddress, UriKind.Absolute))
          {
            MessageBox.Show(_parentForm, Properties.Resources.InvalidIntermediaryAddress,
              _parentForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);

            _intermediaryAddressTextBox.Focus();
            return false;
          }
        }
        else
        {
          MessageBox.Show(_parentForm, Properties.Resources.IntermediaryAddressRequired,
            _parentForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);

          _intermediaryAddressTextBox.Focus();
          return false;
        }
      }

      string proxyAddress = string.Empty;

      if (_useProxyServerCheckBox.Checked)
      {
        proxyAddress = _proxyAddressTextBox.Text.Trim();
        if (proxyAddress.Length > 0)
        {
          if (!Uri.IsWellFormedUriString(proxyAddress, UriKind.Absolute))
          {
            MessageBox.Show(_parentForm, Properties.Resources.InvalidProxyAddress,
              _parentForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);

            _proxyAddressTextBox.Focus();
            return false;
          }
        }
        else
        {
          MessageBox.Show(_parentForm, Properties.Resources.ProxyAddressRequired,
            _parentForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);

          _proxyAddressTextBox.Focus();
          return false;
        }
      }

      CustomerExperience.Settings.Default.UseIntermediaryServer = _useIntermediaryServerCheckBox.Checked;
      // Stores the trimmed text, or an empty string when the server is not used.
      CustomerExperience.Settings.Default.IntermediaryAddress = intermediaryAddress;
      CustomerExperience.Settings.Default.UseProxyServer = _useProxyServerCheckBox.Checked;
      CustomerExperience.Settings.Default.ProxyAddress = proxyAddress;
      CustomerExperience.Settings.Default.DataRetentionDays = (int) _retentionUpDown.Value;

      return true;
    }

    private void EnableControls()
    {
      _intermediaryAddressLabel.Enabled = _useIntermediaryServerCheckBox.Checked;
      _intermediaryAddressTextBox.Enabled = _useIntermediaryServerCheckBox.Checked;
      // Testing needs an address, so the button stays disabled while the box is empty even when
      // the checkbox is ticked.
      _intermediaryTestButton.Enabled = _useIntermediaryServerCheckBox.Checked && (_intermediaryAddressTextBox.Text.Length > 0);

      _proxyAddressLabel.Enabled = _useProxyServerCheckBox.Checked;
      _proxyAddressTextBox.Enabled = _useProxyServerCheckBox.Checked;
      _proxyCredentialsButton.Enabled = _useProxyServerCheckBox.Checked && (_proxyAddressTextBox.Text.Length > 0);
    }

    private void GeneralSettingsControl_Load(object sender, EventArgs e)
    {
      // The cast throws if the control is hosted by any form other than MainForm.
      _parentForm = (MainForm) ParentForm;
    }

    private void IntermediaryAddressTextBox_ModifiedChanged(object sender, EventArgs e)
    {
      EnableControls();
      _parentForm.EnableSaveButton(true);
    }

    private void IntermediaryTestButton_Click(object sender, EventArgs e)
    {
      _parentForm.Cursor = Cursors.WaitCursor;
      // Validation runs first because it copies the current entries into the settings that
      // TestServerConnection reads.
      if(ValidateChildren())
      {
        if (TestServerConnection())
        {
          MessageBox.Show(_parentForm, Properties.Resources.ServerConnectionPassed,
            _parentForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        else
        {
          MessageBox.Show(_parentForm, Properties.Resources.ServerConnectionFailed,
            _parentForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
      }
      _parentForm.Cursor = Cursors.Default;
    }

    private void ProxyAddressTextBox_ModifiedChanged(object sender, EventArgs e)
    {
      EnableControls();
      _parentForm.EnableSaveButton(true);
    }

    private void ProxyCredentialsButton_Click(object sender, EventArgs e)
    {
      using (CredentialsForm form = new CredentialsForm())
      {
        // Only an OK result marks the page as changed.
        if (form.ShowDialog(this) == DialogResult.OK)
        {
          // Enable save as credentials were changed
          _parentForm.EnableSaveButton(true);
        }
      }
    }

    private void RetentionUpDown_ValueChanged(object sender, EventArgs e)
    {
      // ValueChanged can fire before Load has assigned _parentForm, for example when
      // InitializeComponent sets the designer default of 3.
      if (_parentForm != null)
      {
        _parentForm.EnableSaveButton(true);
      }
    }

    private void UseIntermediaryServerCheckBox_Click(object sender, EventArgs e)
    {
      EnableControls();
      _parentForm.EnableSaveButton(true);
    }

    private void UseProxyServerCheckBox_Click(object sender, EventArgs e)
    {
      EnableControls();
      _parentForm.EnableSaveButton(true);
    }
  }
}
