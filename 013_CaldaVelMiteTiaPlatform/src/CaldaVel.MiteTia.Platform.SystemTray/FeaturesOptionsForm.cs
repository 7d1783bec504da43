using System;
using System.Drawing;
using System.Windows.Forms;
using CaldaVel.MiteTia.Platform.SystemTray.Properties;

namespace CaldaVel.MiteTia.Platform.SystemTray
{
	/// <summary>
	/// Lists the feature options of the license.
	/// </summary>
	internal class FeaturesOptionsForm : Form
	{
		private ListBox _featuresListBox;
		private Button _okButton;

		/// <summary>
		/// Creates the dialog for the given feature options.
		/// </summary>
		/// <param name="featureOptions">The feature options of the license.</param>
		public FeaturesOptionsForm(string[] featureOptions)
		{
			InitializeComponent();
			if (featureOptions != null)
			{
				_featuresListBox.Items.AddRange(featureOptions);
			}
		}

		private void InitializeComponent()
		{
			this._featuresListBox = new ListBox();
			this._okButton = new Button();
			this.SuspendLayout();
			// 
			// _featuresListBox
			// 
			this._featuresListBox.Location = new Point(12, 12);
			this._featuresListBox.Size = new Size(300, 160);
			this._featuresListBox.Name = "_featuresListBox";
			// 
			// _okButton
			// 
			this._okButton.DialogResult = DialogResult.OK;
			this._okButton.Location = new Point(237, 180);
			this._okButton.Size = new Size(75, 23);
			this._okButton.Name = "_okButton";
			this._okButton.Text = "OK";
			// 
			// FeaturesOptionsForm
			// 
			this.AcceptButton = this._okButton;
			this.CancelButton = this._okButton;
			this.ClientSize = new Size(324, 215);
			this.Controls.Add(this._featuresListBox);
			this.Controls.Add(this._okButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FeaturesOptionsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = Resources.Tab_License;
			this.ResumeLayout(false);
		}
	}
}
