using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.LicenseActivator
{
	/// <summary>
	/// A dialog that shows the activated license: its edition, key, type with its expiry, and its feature options.
	/// </summary>
	internal class LicenseInformation : Form
	{
		#region Constructor

		public LicenseInformation()
		{
			// The labels and the list exist only after this call, so it must come before they are
			// filled.
			InitializeComponent();

			EditionLabel.Text = SoftwareLicense.ProductEditionName;
			KeyLabel.Text = SoftwareLicense.Key;
			// Time-limited types show when the license itself ends, and any other type shows when
			// maintenance ends. Both read as "type, label, short date" in the current culture.
			switch (SoftwareLicense.Type)
			{
				case LicenseType.Annual:
				case LicenseType.Evaluation:
				case LicenseType.Temporary:
				case LicenseType.Producer:
					TypeLabel.Text = string.Format(CultureInfo.CurrentUICulture, "{0}, {1} {2}", SoftwareLicense.Type, Properties.Resources.LicenseInformation_LicenseType_Expires, SoftwareLicense.ExpirationDate.ToShortDateString());
					break;
				default:
					TypeLabel.Text = string.Format(CultureInfo.CurrentUICulture, "{0}, {1} {2}", SoftwareLicense.Type, Properties.Resources.LicenseInformation_LicenseType_MaintenanceExpires, SoftwareLicense.MaintenanceExpirationDate.ToShortDateString());
					break;
			}
			FeatureListBox.Items.AddRange(SoftwareLicense.FeatureOptions);
		}

		#endregion

		#region Designer Generated Code

		private void InitializeComponent()
		{
			this.InformationLabel = new Label();
			this.EditionLabel = new Label();
			this.KeyLabel = new Label();
			this.TypeLabel = new Label();
			this.FeatureListBox = new ListBox();
			this.OkButton = new Button();
			this.SuspendLayout();
			// 
			// InformationLabel
			// 
			this.InformationLabel.Location = new Point(12, 9);
			this.InformationLabel.Size = new Size(360, 20);
			this.InformationLabel.Text = Properties.Resources.InformationText;
			// 
			// EditionLabel
			// 
			this.EditionLabel.Location = new Point(12, 32);
			this.EditionLabel.Size = new Size(360, 20);
			this.EditionLabel.Name = "EditionLabel";
			// 
			// KeyLabel
			// 
			this.KeyLabel.Location = new Point(12, 55);
			this.KeyLabel.Size = new Size(360, 20);
			this.KeyLabel.Name = "KeyLabel";
			// 
			// TypeLabel
			// 
			this.TypeLabel.Location = new Point(12, 78);
			this.TypeLabel.Size = new Size(360, 20);
			this.TypeLabel.Name = "TypeLabel";
			// 
			// FeatureListBox
			// 
			this.FeatureListBox.Location = new Point(12, 104);
			this.FeatureListBox.Size = new Size(360, 134);
			this.FeatureListBox.Name = "FeatureListBox";
			// 
			// OkButton
			// 
			this.OkButton.DialogResult = DialogResult.OK;
			this.OkButton.Location = new Point(297, 246);
			this.OkButton.Size = new Size(75, 23);
			this.OkButton.Name = "OkButton";
			this.OkButton.Text = "OK";
			// 
			// LicenseInformation
			// 
			this.AcceptButton = this.OkButton;
			this.CancelButton = this.OkButton;
			this.ClientSize = new Size(384, 281);
			this.Controls.Add(this.InformationLabel);
			this.Controls.Add(this.EditionLabel);
			this.Controls.Add(this.KeyLabel);
			this.Controls.Add(this.TypeLabel);
			this.Controls.Add(this.FeatureListBox);
			this.Controls.Add(this.OkButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "LicenseInformation";
			this.Text = Properties.Resources.Application_Name;
			this.ResumeLayout(false);
		}

		#endregion

		#region Controls

		private Label InformationLabel;
		private Label EditionLabel;
		private Label KeyLabel;
		private Label TypeLabel;
		private ListBox FeatureListBox;
		private Button OkButton;

		#endregion
	}
}
