using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CaldaVel.MiteTia.Platform.SystemTray.Properties;

namespace CaldaVel.MiteTia.Platform.SystemTray
{
    /// <summary>
    /// Asks for the name under which a sound profile is saved; the name must be new and not empty.
    /// </summary>
    internal class SaveProfileForm : Form
    {
        private readonly IEnumerable<SoundProfile> _profiles;
        private Label _nameLabel;
        private TextBox _nameTextBox;
        private Button _okButton;
        private Button _cancelButton;

        public SaveProfileForm(IEnumerable<SoundProfile> profiles, string name)
        {
            _profiles = profiles;
            InitializeComponent();
            // Drops the " (modified)" suffix, since IsValidName rejects any name containing
            // "(modified)". The name must not be null.
            _nameTextBox.Text = name.Replace(" (modified)", string.Empty);
        }

        /// <summary>
        /// Gets the name the user gave.
        /// </summary>
        public string ProfileName
        {
            get { return _nameTextBox.Text.Trim(); }
        }

        /// <summary>
        /// Gets whether a name can be given to a new profile.
        /// </summary>
        public bool IsValidName(string name)
        {
            name = (name ?? string.Empty).Trim();
            // Case and surrounding spaces are ignored: " default " clashes with an existing
            // "Default".
            return name.Length > 0 && !name.Contains("(modified)") && !_profiles.Any(it => string.Compare(it.Name, name, true) == 0);
        }

        private void SaveProfileForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK && !IsValidName(ProfileName))
            {
                MessageBox.Show(this, Resources.InvalidProfileName, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Keeps the dialog open so the name can be corrected. Cancel closes without this
                // check.
                e.Cancel = true;
            }
        }

        private void InitializeComponent()
        {
            this._nameLabel = new Label();
            this._nameTextBox = new TextBox();
            this._okButton = new Button();
            this._cancelButton = new Button();
            this.SuspendLayout();
            // 
            // _nameLabel
            // 
            this._nameLabel.Location = new Point(12, 15);
            this._nameLabel.Size = new Size(90, 20);
            this._nameLabel.Name = "_nameLabel";
            this._nameLabel.Text = "Profile name:";
            // 
            // _nameTextBox
            // 
            this._nameTextBox.Location = new Point(108, 12);
            this._nameTextBox.Size = new Size(234, 20);
            this._nameTextBox.MaxLength = 64;
            this._nameTextBox.Name = "_nameTextBox";
            // 
            // _okButton
            // 
            this._okButton.DialogResult = DialogResult.OK;
            this._okButton.Location = new Point(186, 44);
            this._okButton.Size = new Size(75, 23);
            this._okButton.Name = "_okButton";
            this._okButton.Text = "OK";
            // 
            // _cancelButton
            // 
            this._cancelButton.DialogResult = DialogResult.Cancel;
            this._cancelButton.Location = new Point(267, 44);
            this._cancelButton.Size = new Size(75, 23);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Text = "Cancel";
            // 
            // SaveProfileForm
            // 
            this.AcceptButton = this._okButton;
            this.CancelButton = this._cancelButton;
            this.ClientSize = new Size(354, 79);
            this.Controls.Add(this._nameLabel);
            this.Controls.Add(this._nameTextBox);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SaveProfileForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Save Profile As";
            this.FormClosing += new FormClosingEventHandler(this.SaveProfileForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
