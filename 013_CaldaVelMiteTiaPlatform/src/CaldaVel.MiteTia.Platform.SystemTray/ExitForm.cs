using System;
using System.Drawing;
using System.Windows.Forms;

using CaldaVel.MiteTia.Platform.SystemTray.Properties;

namespace CaldaVel.MiteTia.Platform.SystemTray
{
    /// <summary>
    /// Asks the user to confirm closing the tray program, with the choice of not asking again.
    /// </summary>
    internal class ExitForm : Form
    {
        private Label _messageLabel;
        private CheckBox _promptCheckBox;
        private Button _okButton;
        private Button _cancelButton;

        public ExitForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets whether the prompt is to be shown the next time.
        /// </summary>
        public bool DisplayExitPrompt
        {
            // Inverted: a checked "Do not ask me again" box means the prompt is not shown next
            // time.
            get { return !_promptCheckBox.Checked; }
        }

        private void InitializeComponent()
        {
            this._messageLabel = new Label();
            this._promptCheckBox = new CheckBox();
            this._okButton = new Button();
            this._cancelButton = new Button();
            this.SuspendLayout();
            // 
            // _messageLabel
            // 
            this._messageLabel.Location = new Point(12, 12);
            this._messageLabel.Size = new Size(330, 48);
            this._messageLabel.Name = "_messageLabel";
            this._messageLabel.Text = "Closing the MiteTia system tray program ends its notifications and sounds. The platform service keeps running.";
            // 
            // _promptCheckBox
            // 
            this._promptCheckBox.Location = new Point(12, 64);
            this._promptCheckBox.Size = new Size(330, 20);
            this._promptCheckBox.Name = "_promptCheckBox";
            this._promptCheckBox.Text = "Do not ask me again";
            // 
            // _okButton
            // 
            this._okButton.DialogResult = DialogResult.OK;
            this._okButton.Location = new Point(186, 96);
            this._okButton.Size = new Size(75, 23);
            this._okButton.Name = "_okButton";
            this._okButton.Text = "OK";
            // 
            // _cancelButton
            // 
            this._cancelButton.DialogResult = DialogResult.Cancel;
            this._cancelButton.Location = new Point(267, 96);
            this._cancelButton.Size = new Size(75, 23);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Text = "Cancel";
            // 
            // ExitForm
            // 
            this.AcceptButton = this._okButton;
            this.CancelButton = this._cancelButton;
            this.ClientSize = new Size(354, 131);
            this.Controls.Add(this._messageLabel);
            this.Controls.Add(this._promptCheckBox);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExitForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = Resources.ApplicationName;
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
