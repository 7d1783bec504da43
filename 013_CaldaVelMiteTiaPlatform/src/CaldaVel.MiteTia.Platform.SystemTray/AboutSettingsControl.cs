using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using CaldaVel.MiteTia.Platform.SystemTray.Properties;

namespace CaldaVel.MiteTia.Platform.SystemTray
{
	/// <summary>
	/// About tab: the product, the versions of the program, the platform and its document library, and the links to
	/// the company and to technical support.
	/// </summary>
	/// <seealso cref="SettingsForm"/>
	/// <seealso cref="ITabPageListener"/>
	internal class AboutSettingsControl : UserControl, ITabPageListener
	{
		private SettingsForm _tabControlHostForm;

		/// <summary>
		/// Creates the control.
		/// </summary>
		public AboutSettingsControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Initializes the control with the settings form hosting it.
		/// </summary>
		public void Initialize(SettingsForm tabControlHostForm)
		{
			_tabControlHostForm = tabControlHostForm;
			UpdateListener();
		}

		/// <summary>
		/// Shows the versions; those of the platform only while it is reachable.
		/// </summary>
		public void UpdateListener()
		{
			_productLabel.Text = Resources.ProductName;
			string unknown = Resources.PlatformState_Disconnected;
			string software = unknown;
			string library = unknown;
			try
			{
				if (_tabControlHostForm != null && _tabControlHostForm.MiteTiaSDK != null)
				{
					software = _tabControlHostForm.MiteTiaSDK.SoftwareVersion.ToString();
					library = _tabControlHostForm.MiteTiaSDK.LibraryVersion.ToString();
				}
			}
			catch (Exception)
			{
				// The platform is not reachable
			}
			_versionLabel.Text = string.Format("System tray version: {0}{3}Platform version: {1}{3}Document library version: {2}",
				Assembly.GetExecutingAssembly().GetName().Version, software, library, Environment.NewLine);
			string supportName = SystemSettings.Default.TechnicalSupportName;
			_supportLinkLabel.Text = string.IsNullOrWhiteSpace(supportName) ? "Valridex Technical Support" : supportName;
		}

		/// <summary>
		/// Nothing to validate.
		/// </summary>
		public bool DataPassedValidation()
		{
			return true;
		}

		/// <summary>
		/// Nothing to store.
		/// </summary>
		public void SaveData()
		{
		}

		private void CompanyWebsiteLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				Process.Start(Resources.CompanyWebsiteLinkUrl);
			}
			catch (Exception)
			{
				MessageBox.Show(_tabControlHostForm, Resources.CompanyWebsiteLinkFailed, _tabControlHostForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void SupportLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			string link = SystemSettings.Default.TechnicalSupportLink;
			try
			{
				Process.Start(string.IsNullOrWhiteSpace(link) ? "http://support.vendor.example" : link);
			}
			catch (Exception ex)
			{
				MessageBox.Show(_tabControlHostForm, ex.Message, _tabControlHostForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		#region Designer Generated Code

		private void InitializeComponent()
		{
			this._productLabel = new Label();
			this._versionLabel = new Label();
			this._companyWebsiteLinkLabel = new LinkLabel();
			this._supportLinkLabel = new LinkLabel();
			this.SuspendLayout();
			// 
			// _productLabel
			// 
			this._productLabel.Font = new Font(this.Font, FontStyle.Bold);
			this._productLabel.Location = new Point(12, 12);
			this._productLabel.Name = "_productLabel";
			this._productLabel.Size = new Size(420, 20);
			// 
			// _versionLabel
			// 
			this._versionLabel.Location = new Point(12, 40);
			this._versionLabel.Name = "_versionLabel";
			this._versionLabel.Size = new Size(420, 54);
			// 
			// _companyWebsiteLinkLabel
			// 
			this._companyWebsiteLinkLabel.Location = new Point(12, 104);
			this._companyWebsiteLinkLabel.Name = "_companyWebsiteLinkLabel";
			this._companyWebsiteLinkLabel.Size = new Size(420, 18);
			this._companyWebsiteLinkLabel.Text = "Company website";
			this._companyWebsiteLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.CompanyWebsiteLinkLabel_LinkClicked);
			// 
			// _supportLinkLabel
			// 
			this._supportLinkLabel.Location = new Point(12, 128);
			this._supportLinkLabel.Name = "_supportLinkLabel";
			this._supportLinkLabel.Size = new Size(420, 18);
			this._supportLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.SupportLinkLabel_LinkClicked);
			// 
			// AboutSettingsControl
			// 
			this.Controls.Add(this._productLabel);
			this.Controls.Add(this._versionLabel);
			this.Controls.Add(this._companyWebsiteLinkLabel);
			this.Controls.Add(this._supportLinkLabel);
			this.Name = "AboutSettingsControl";
			this.Size = new Size(450, 300);
			this.ResumeLayout(false);
		}

		#endregion

		private Label _productLabel;
		private Label _versionLabel;
		private LinkLabel _companyWebsiteLinkLabel;
		private LinkLabel _supportLinkLabel;
	}
}
