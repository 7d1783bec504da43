// Stand-in for wyDay's AutomaticUpdater (AutomaticUpdater.dll), which no registry serves and whose update server is
// outside. Instead of asking a server, it reads the update description "update.xml" from a folder on this machine:
//   <Update Version="1.2.0" Changes="..."/>
// and reports an update when that version is newer than the program's.
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace wyDay.Controls
{
	/// <summary>Where the updater stands.</summary>
	public enum UpdateStepOn
	{
		Nothing = 0,
		Checking = 1,
		UpdateAvailable = 2,
		DownloadingUpdate = 3,
		ExtractingUpdate = 4,
		UpdateDownloaded = 5,
		UpdateReadyToInstall = 6
	}

	/// <summary>Checks for updates of the program and tells when one is ready.</summary>
	public class AutomaticUpdater : Control, ISupportInitialize
	{
		/// <summary>The folder holding the update description.</summary>
		public string UpdateFolder { get; set; }

		/// <summary>The version of the running program.</summary>
		public string CurrentVersion { get; set; }

		/// <summary>The form the updater belongs to.</summary>
		public Form ContainerForm { get; set; }

		public bool ShowsUI { get; set; } = true;

		public bool ManualOperation { get; set; }

		public UpdateStepOn UpdateStepOn { get; private set; }

		/// <summary>The newer version found by the last check, or null.</summary>
		public string Version { get; private set; }

		/// <summary>The changes of that version.</summary>
		public string Changes { get; private set; }

		/// <summary>Raised when an update is ready to be installed (the program should close).</summary>
		public event EventHandler ReadyToBeInstalled;

		/// <summary>Raised when the check found the program up to date.</summary>
		public event EventHandler UpToDate;

		/// <summary>Checks for an update now; returns whether the check ran.</summary>
		public bool ForceCheckForUpdate()
		{
			// This stub raises UpToDate or ReadyToBeInstalled inside this call and always returns
			// true; wyDay's updater checks in the background and raises its events later.
			UpdateStepOn = UpdateStepOn.Checking;
			Version = null;
			Changes = null;
			string description = string.IsNullOrEmpty(UpdateFolder) ? null : Path.Combine(UpdateFolder, "update.xml");
			if (description == null || !File.Exists(description))
			{
				UpdateStepOn = UpdateStepOn.Nothing;
				UpToDate?.Invoke(this, EventArgs.Empty);
				return true;
			}
			XmlDocument xml = new XmlDocument();
			xml.Load(description);
			Version offered = new Version(xml.DocumentElement.GetAttribute("Version"));
			Version current = new Version(string.IsNullOrEmpty(CurrentVersion) ? "0.0" : CurrentVersion);
			if (offered <= current)
			{
				UpdateStepOn = UpdateStepOn.Nothing;
				UpToDate?.Invoke(this, EventArgs.Empty);
				return true;
			}
			Version = offered.ToString();
			Changes = xml.DocumentElement.GetAttribute("Changes");
			if (ManualOperation)
			{
				UpdateStepOn = UpdateStepOn.UpdateAvailable;
			}
			else
			{
				UpdateStepOn = UpdateStepOn.UpdateReadyToInstall;
				ReadyToBeInstalled?.Invoke(this, EventArgs.Empty);
			}
			return true;
		}

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}
}
