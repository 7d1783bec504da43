using System;
using System.Linq;
using System.Windows.Forms;

using CaldaVel.Common;
using CaldaVel.MiteTia.SDK;

namespace CaldaVel.MiteTia.DemoApplication
{
	/// <summary>
	/// The operations that the scanner tests (<see cref="ScannerTest"/>) run on the form: each does what its menu
	/// command does and tells whether it succeeded.
	/// </summary>
	public partial class DemoApplication : System.Windows.Forms.Form
	{
		#region QA

		public bool AutoTriggerEnabled(bool enabled) { return Toggle(MenuServiceAutoTrigger, enabled, MenuServiceAutoTrigger_Click); }

		public bool DocumentDetectEnabled(bool enabled) { return Toggle(MenuServiceDocumentDetect, enabled, MenuServiceDocumentDetect_Click); }

		public bool ContactlessChipReadEnabled(bool enabled) { return Toggle(MenuServiceContactless, enabled, MenuServiceContactless_Click); }

		public bool DuplexEnabled(bool enabled) { return Toggle(MenuServiceDuplex, enabled, MenuServiceDuplex_Click); }

		public bool OrientationCorrectionEnabled(bool enabled) { return Toggle(MenuServiceOrientation, enabled, MenuServiceOrientation_Click); }

		public bool PresentationCorrectionEnabled(bool enabled) { return Toggle(MenuServicePresentation, enabled, MenuServicePresentation_Click); }

		public bool IsScannerConnected(string scannerName)
		{
			// Connected means a reader with exactly this device name whose status is anything but
			// Offline.
			return Try(() => Session.GetActiveReaders().OfType<ReaderInfo>().Any(reader => reader.DeviceName == scannerName && reader.ReaderStatus != ReaderStatus.Offline));
		}

		/// <summary>
		/// The result is whatever m_ClickPass holds after the handler returns.
		/// </summary>
		public bool RestartService() { MenuServiceRestart_Click(this, EventArgs.Empty); return m_ClickPass; }

		public bool StopService() { MenuServiceStop_Click(this, EventArgs.Empty); return m_ClickPass; }

		public PlatformState GetPlatformState() { return Session.PlatformStatus; }

		public bool IsPlatformStateReady() { return Session.PlatformStatus == PlatformState.Ready; }

		/// <summary>
		/// False when there is no current document or it has no sample. Otherwise true as soon as
		/// the save is started, because it runs in the background.
		/// </summary>
		public bool SaveSample(string filename) { return Session.CurrentDocument != null && Session.CurrentDocument.IsSampleAvailable && SaveSampleFile(filename); }

		public bool LoadSample(string filename) { return LoadSampleFile(filename); }

		public bool TriggerSample(string filename) { return TriggerSampleFile(filename); }

		/// <summary>
		/// True only when the menu check and the session's connection state both match the request.
		/// </summary>
		public bool SessionOpen(bool open) { return Toggle(MenuServiceSessionOpen, open, MenuServiceSessionOpen_Click) && Session.IsConnected == open; }

		public bool CancelDocument() { return Try(() => { MenuServiceCancelDocument_Click(this, EventArgs.Empty); return true; }); }

		/// <summary>
		/// The reset handler reads the device name from the sender's Name, so a MenuItem is built
		/// only to carry it.
		/// </summary>
		public bool ResetDevice(string scannerName) { return Try(() => { MenuServiceResetDevice_Click(new MenuItem { Name = scannerName }, EventArgs.Empty); return true; }); }

		public bool ScanUnknown(string scannerName) { return ScanUnknownDocumentOnDevice(scannerName); }

		public bool TriggerNow(string scannerName) { return TriggerNewDocumentOnDevice(scannerName); }

		public bool ResetUI() { ResetUI(false); return true; }

		public bool ViewLanguage(int index)
		{
			if (index < 0 || index >= MenuViewLanguage.MenuItems.Count)
			{
				return false;
			}
			MenuViewLanguage_Click(MenuViewLanguage.MenuItems[index], EventArgs.Empty);
			return true;
		}

		public bool SelectTab(int index)
		{
			// The index follows this array's order. A page that is not currently in tabControl1
			// gives false.
			TabPage[] pages = { BiographicTab, FieldTab, RegionTab, AlertTab, DocumentInfoTab, EventsTab, DocumentImagesTab };
			if (index < 0 || index >= pages.Length || !tabControl1.TabPages.Contains(pages[index]))
			{
				return false;
			}
			tabControl1.SelectedTab = pages[index];
			return true;
		}

		/// <summary>
		/// Sets a checked menu command to a state through its handler.
		/// </summary>
		private bool Toggle(MenuItem menuItem, bool check, EventHandler handler)
		{
			return Try(() =>
			{
				// The handler is called only when the state differs, so an item already in the
				// requested state is left alone. Success is judged from Checked afterwards, so a
				// handler that leaves it unchanged reports false.
				if (menuItem.Checked != check)
				{
					handler(menuItem, EventArgs.Empty);
				}
				return menuItem.Checked == check;
			});
		}

		/// <summary>
		/// Any exception from the operation is logged as a warning and reported as false, so a
		/// scanner test sees a failure instead of an exception.
		/// </summary>
		private static bool Try(Func<bool> operation)
		{
			try
			{
				return operation();
			}
			catch (Exception exception)
			{
				Log.Warning(exception, "Scanner test operation failed");
				return false;
			}
		}

		#endregion
	}
}
