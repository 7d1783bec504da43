using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

using CaldaVel.Common;

namespace CaldaVel.EnterpriseServices
{
  /// <summary>
  /// Asks for the user name and password of the proxy server and keeps them, encoded, in the ProxyCredentials
  /// setting, where the service and the connection test read them.
  /// </summary>
  internal class CredentialsForm: Form
  {
    private TextBox _userNameTextBox;
    private TextBox _passwordTextBox;

    public CredentialsForm()
    {
      Text = "Proxy Server Credentials";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      ClientSize = new Size(300, 112);

      _userNameTextBox = new TextBox { Name = "_userNameTextBox", Location = new Point(96, 12), Size = new Size(192, 20) };
      _passwordTextBox = new TextBox { Name = "_passwordTextBox", Location = new Point(96, 42), Size = new Size(192, 20), UseSystemPasswordChar = true };
      // DialogResult.OK closes the dialog after OkButton_Click runs. Cancel leaves the setting
      // unchanged.
      Button okButton = new Button { Name = "_okButton", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(132, 78), Size = new Size(75, 24) };
      Button cancelButton = new Button { Name = "_cancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(213, 78), Size = new Size(75, 24) };
      okButton.Click += OkButton_Click;
      Controls.Add(new Label { Text = "&User name:", Location = new Point(12, 15), Size = new Size(80, 16) });
      Controls.Add(_userNameTextBox);
      Controls.Add(new Label { Text = "&Password:", Location = new Point(12, 45), Size = new Size(80, 16) });
      Controls.Add(_passwordTextBox);
      Controls.Add(okButton);
      Controls.Add(cancelButton);
      AcceptButton = okButton;
      CancelButton = cancelButton;

      // The stored value is Base64 text of an encoded XML document whose root element carries
      // username and password attributes. This is the reverse of what OkButton_Click writes.
      string proxyCredentials = CustomerExperience.Settings.Default.ProxyCredentials;
      if (!string.IsNullOrEmpty(proxyCredentials))
      {
        try
        {
          using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(proxyCredentials)))
          using (Stream decodedStream = new EnDeCoder().DecodeStream(stream))
          using (XmlReader reader = XmlReader.Create(decodedStream))
          {
            XDocument document = XDocument.Load(reader);
            _userNameTextBox.Text = document.Root.Attribute("username").Value;
            _passwordTextBox.Text = document.Root.Attribute("password").Value;
          }
        }
        catch (Exception ex)
        {
          Log.Warning("Saved proxy credentials could not be read, reason={0}", ex.Message);
        }
      }
    }

    /// <summary>
    /// Builds the XML, encodes it, then Base64-encodes it, in the order the constructor undoes.
    /// </summary>
    private void OkButton_Click(object sender, EventArgs e)
    {
      XDocument document = new XDocument(new XElement("credentials",
        new XAttribute("username", _userNameTextBox.Text),
        new XAttribute("password", _passwordTextBox.Text)));
      using (MemoryStream stream = new MemoryStream())
      {
        document.Save(stream);
        using (MemoryStream encodedStream = new EnDeCoder().EncodeStream(stream, false))
        {
          // Only the in-memory setting changes here, because this form never calls Save on it.
          CustomerExperience.Settings.Default.ProxyCredentials = Convert.ToBase64String(encodedStream.ToArray());
        }
      }
    }
  }
}
