/*
 * Keeps the demo form's panels, menus, toolbar and status bar in step with the authentication
 * session, and handles the menu, list and tree events. UpdateUI runs once a document result
 * arrives: it settles the error text, has the Display methods fill each tab, then selects the
 * first entry on the visible tab. UpdateStatusBar is the central refresh: it turns
 * Session.PlatformStatus into menu enablement and status texts, and mirrors menu check marks onto
 * the toolbar. m_DocumentError is shared state: UpdateUI sets it, and UpdateStatusBar shows it
 * ahead of any other message and clears it on most state changes. m_CurrentState holds the state
 * seen by the previous UpdateStatusBar call, so the next call can report a restart.
 * SetRegionDisplay is the common path from a selected field, alert, region node or photo to the
 * clipped image panes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Linq;
using System.Globalization;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;
using System.Windows.Forms.VisualStyles;


namespace CaldaVel.MiteTia.DemoApplication
{
	public partial class DemoApplication : Form
	{

		/// <summary>
		/// Clears all per-document output: labels, lists, the region tree, image tabs and
		/// biographic fields. The events log and the field and info trees are cleared only when
		/// MenuReset is true, which only the Reset UI menu passes.
		/// </summary>
		private void ResetUI(bool MenuReset = false)
		{
			AlertIcon.Image					= null;
			AlertText.Text					= string.Empty;
			AuthenticationLevel.Text		= string.Empty;
			DocumentSeries.Text				= string.Empty;
			DocumentType.Text				= string.Empty;
			RegionText.Text					= string.Empty;
			SkippedNum.Text					= string.Empty;
			SkippedStatus.Text				= string.Empty;

			// Passing null empties RegionText and disposes the bitmaps held by ImageClip and
			// ImageClipRaw, so no clip from the previous document stays on screen.
			SetRegionDisplay(null);

			DocumentFieldList.Items.Clear();
			DocumentRegionTree.Nodes.Clear();
			DocumentAlertList.Items.Clear();
			DocumentImagesList.Items.Clear();
			TestImageDisplayTab.TabPages.Clear();


			PhotoPictureBox.Image = null;
			BioAge.Text = string.Empty;
			BioBirthDate.Text = string.Empty;
			BioDocumentNumber.Text = string.Empty;
			BioExpirationDate.Text = string.Empty;
			BioIssueDate.Text = string.Empty;
			BioName.Text = string.Empty;
			BioSex.Text = string.Empty;

			if (MenuReset)
			{
				EventsTextBox.Text = string.Empty;
				DocumentFieldTree.Nodes.Clear();
				DocumentInfoTree.Nodes.Clear();
			}
		}

		/// <summary>
		/// Shows a finished document: first the status bar, then every tab, then a selection on the
		/// visible tab. The flip form, if one exists, is hidden first.
		/// </summary>
		private void UpdateUI(DocumentEventArgs e)
		{
			if (m_DocumentFlipForm != null)
			{
				m_DocumentFlipForm.Hide();
			}

			switch (e.Document.DocumentInfo.CompletionStatus)
			{
				// An error is recorded only when its text is not empty; with an empty error,
				// m_DocumentError keeps its earlier value and this switch does not refresh the
				// status bar.
				case DocumentCompletionStatus.Completed_WithError:
				if (e.Document.DocumentInfo.DocumentError.Length > 0)
				{
					m_DocumentError = e.Document.DocumentInfo.DocumentError;
					UpdateStatusBar(null);
				}
				break;
				case DocumentCompletionStatus.Cancelled:
					// A cancelled document is stored as an error, so UpdateStatusBar shows the
					// cancel message together with the service-error session text.
					m_DocumentError = Resources["DemoApplication.StatusBar.Message.DocumentCancelled"];
					UpdateStatusBar(null);
					break;
				default:
					UpdateStatusBar(null);
					break;
			}

			// The tabs are filled before the selection below, because selecting the first item
			// needs populated lists.
			DisplayDocumentType(e.Document);
			DisplayFields(e.Document);
			DisplayRegions(e.Document);
			DisplayAlerts(e.Document);
			DisplayBiographics(e.Document);
			DisplayImages(e.Document);

			// Only the visible tab gets focus and a first selection. Selecting a list item raises
			// SelectedIndexChanged and selecting a tree node raises AfterSelect, and those
			// handlers show the matching region clip.
			var selectedTab = tabControl1.SelectedTab;
			if(selectedTab == AlertTab)
			{
				DocumentAlertList.Focus();
				if (DocumentAlertList.Items.Count > 0)
				{
					DocumentAlertList.Items[0].Selected = true;
				}
			}
			else if (selectedTab == RegionTab)
			{
				DocumentRegionTree.Focus();
				if (DocumentRegionTree.Nodes.Count > 0)
				{
					DocumentRegionTree.SelectedNode = DocumentRegionTree.Nodes[0];
				}
			}
			else if (selectedTab == FieldTab)
			{
				DocumentFieldList.Focus();
				if (DocumentFieldList.Items.Count > 0)
				{
					DocumentFieldList.Items[0].Selected = true;
				}
			}
			else if (selectedTab == BiographicTab)
            {
				// On the biographic tab, the first region that the "Photo" field references is
				// shown. If there is no such field nothing changes; a field with no region
				// reference gives null, which clears the clip.
				var field = e.Document.Fields["Photo"];
				if(field!= null)
				{
					var firstRegionWithPhoto = field.GetReferences(typeof(DocumentRegion)).OfType<DocumentRegion>().FirstOrDefault();
					SetRegionDisplay(firstRegionWithPhoto);
				}
            }

			// When the setting is on, an alert with exactly this name is shown in a modal message
			// box, which blocks until it is dismissed.
			if (m_AppSettings.ConfirmWarningEnabled)
			{
				var check3MAlert = e.Document.Alerts["Check 3M Confirm Material"];
				if (check3MAlert != null)
				{
					MessageBox.Show(this, check3MAlert.Description, check3MAlert.DisplayName);
				}
			}

		}

		
		private void UpdateVariableStrings()
		{
			//	Notice:  no current string resources here...
		}


		/// <summary>
		/// specialStatusMessage is shown only when no document error is pending; null means the
		/// action text comes from the platform state alone. If no action text results, StatusPanel
		/// keeps its previous text.
		/// </summary>
		private void UpdateStatusBar(string specialStatusMessage)
		{
			string		actionStatus	= null;
			// This text stays in place for Disconnected and for any state the switch does not
			// list.
			string		sessionStatus	= Resources["DemoApplication.StatusBar.SessionStatus.ServiceDisconnected"];
			PlatformState	platformStatus	= Session.PlatformStatus;


			//	Update the session permanent status based on the platform state...
			switch (platformStatus)
			{

				// Only Online and Error enable the trigger and scan-unknown menus. Disconnected,
				// Starting, Stopped, Stopping and ActivationRequired also drop any pending
				// document error, so an old error does not outlive a change of service state.
				case PlatformState.Disconnected:
					MenuServiceTriggerNow.Enabled					= false;
					MenuServiceScanUnknown.Enabled					= false;
					m_DocumentError									= null;
					break;

				case PlatformState.Error:
					MenuServiceTriggerNow.Enabled					= true;
					MenuServiceScanUnknown.Enabled					= true;
					sessionStatus									= Resources["DemoApplication.StatusBar.SessionStatus.ServiceError"];
					break;

				// m_CurrentState still holds the previous call's state here. Example: the previous
				// call saw Starting and this one sees Online, so ServiceRestarted is shown; Online
				// after Processing leaves actionStatus null and the panel keeps its text.
				case PlatformState.Online:
					MenuServiceTriggerNow.Enabled					= true;
					MenuServiceScanUnknown.Enabled					= true;
					//	Check if the document completed status needs to be displayed...
					if ((m_CurrentState == PlatformState.Starting) || (m_CurrentState == PlatformState.Stopped) || (m_CurrentState == PlatformState.Stopping))
					{
						actionStatus								= Resources["DemoApplication.StatusBar.Message.ServiceRestarted"];
					}
					sessionStatus									= Resources["DemoApplication.StatusBar.SessionStatus.ServiceReady"];
					break;

				// Processing leaves m_DocumentError as it is, so the last document's error stays
				// visible during the next scan.
				case PlatformState.Processing:
					MenuServiceTriggerNow.Enabled					= false;
					MenuServiceScanUnknown.Enabled					= false;
					sessionStatus									= Resources["DemoApplication.StatusBar.SessionStatus.ServiceBusy"];
					break;

				case PlatformState.Starting:
					MenuServiceTriggerNow.Enabled					= false;
					MenuServiceScanUnknown.Enabled					= false;
					actionStatus									= Resources["DemoApplication.StatusBar.Message.ServiceRestarting"];
					sessionStatus									= Resources["DemoApplication.StatusBar.SessionStatus.ServiceStarting"];
					m_DocumentError									= null;
					break;

				case PlatformState.Stopped:
					MenuServiceTriggerNow.Enabled					= false;
					MenuServiceScanUnknown.Enabled					= false;
					actionStatus									= Resources["DemoApplication.StatusBar.Message.ServiceNotRunning"];
					sessionStatus									= Resources["DemoApplication.StatusBar.SessionStatus.ServiceStopped"];
					m_DocumentError									= null;
					break;

				case PlatformState.Stopping:
					MenuServiceTriggerNow.Enabled					= false;
					MenuServiceScanUnknown.Enabled					= false;
					actionStatus									= Resources["DemoApplication.StatusBar.Message.ServiceStopping"];
					sessionStatus									= Resources["DemoApplication.StatusBar.SessionStatus.ServiceStopping"];
					m_DocumentError									= null;
					break;

				case PlatformState.ActivationRequired:
					MenuServiceTriggerNow.Enabled					= false;
					MenuServiceScanUnknown.Enabled					= false;
					actionStatus									= Resources["DemoApplication.StatusBar.Message.ActivationRequired"];
					sessionStatus									= Resources["DemoApplication.StatusBar.SessionStatus.ActivationRequired"];
					m_DocumentError									= null;
					break;
			}


			//	Record the current state...
			m_CurrentState											= platformStatus;


			//	In the event of a platform error, override the action status code with the
			//	document error from the platform...
			if ((m_DocumentError != null) && (m_DocumentError.Length > 0))
			{
				// A pending error overrides both texts, so the session panel shows the service
				// error even while the platform is Online.
				actionStatus										= m_DocumentError;
				sessionStatus										= Resources["DemoApplication.StatusBar.SessionStatus.ServiceError"];
			}
			//	Check if a special status message has been provided to track a filewatcher
			//	processing message...
			else if (specialStatusMessage != null)
			{
				actionStatus										= specialStatusMessage;
			}


			//	Update panel state...
			MenuFileSaveSample.Enabled								= ((Session.CurrentDocument != null) && Session.CurrentDocument.IsSampleAvailable);
			// Every check mark and enabled flag below is read back from Session on each call, so
			// the menus and toolbar resynchronize even when a setting was changed elsewhere.
			MenuServiceAutoTrigger.Checked							= (Session.DocumentTriggerMode == DocumentTriggerType.Automatic);
			TriggerModePanel.Text = Session.DocumentTriggerMode == DocumentTriggerType.Automatic ?
				Resources["DemoApplication.StatusBar.TriggerType.ServiceAutoTrigger"] : 
				Resources["DemoApplication.StatusBar.TriggerType.ServiceManualTrigger"];
			menuItemAuthenticationSensitivityHigh.Checked			= (Session.AuthenticationSensitivity == AuthenticationSensitivityType.High);
			menuItemAuthenticationSensitivityNormal.Checked			= (Session.AuthenticationSensitivity == AuthenticationSensitivityType.Normal);
			menuItemAuthenticationSensitivityLow.Checked			= (Session.AuthenticationSensitivity == AuthenticationSensitivityType.Low);
			menuItemAuthenticationSensitivityVeryLow.Checked		= (Session.AuthenticationSensitivity == AuthenticationSensitivityType.VeryLow);
			
			MenuServiceContactless.Checked							= (Session.ContactlessChipReadEnabled);
			// These capture options, and sample loading and triggering, can be used only while the
			// platform is Online.
			MenuServiceContactless.Enabled							= (Session.PlatformStatus == PlatformState.Online);
			MenuServiceDuplex.Checked								= (Session.DuplexMode == DuplexModeType.Duplex);
			MenuServiceDuplex.Enabled								= (Session.PlatformStatus == PlatformState.Online);
			MenuServiceOrientation.Checked							= (Session.OrientationCorrection);
			MenuServiceOrientation.Enabled							= (Session.PlatformStatus == PlatformState.Online);
			MenuServicePresentation.Checked							= (Session.PresentationCorrection);
			MenuServicePresentation.Enabled							= (Session.PlatformStatus == PlatformState.Online);

			MenuFileLoadSample.Enabled								= (Session.PlatformStatus == PlatformState.Online);
			MenuFileTriggerSample.Enabled							= (Session.PlatformStatus == PlatformState.Online);
			// The toolbar buttons copy the menu items just set, so the two always agree after this
			// call.
			ToolStripLoadSample.Enabled								= MenuFileLoadSample.Enabled;
			ToolStripTriggerSample.Enabled							= MenuFileTriggerSample.Enabled;
			ToolStripAutoTrigger.Checked							= MenuServiceAutoTrigger.Checked;
			ToolStripContactless.Checked							= MenuServiceContactless.Checked;
			ToolStripContactless.Enabled							= MenuServiceContactless.Enabled;
			ToolStripDuplex.Checked									= MenuServiceDuplex.Checked;
			ToolStripDuplex.Enabled									= MenuServiceDuplex.Enabled;
			ToolStripOrientation.Checked							= MenuServiceOrientation.Checked;
			ToolStripOrientation.Enabled							= MenuServiceOrientation.Enabled;
			ToolStripPresentation.Checked							= MenuServicePresentation.Checked;
			ToolStripPresentation.Enabled							= MenuServicePresentation.Enabled;

			// A null actionStatus leaves whatever message the panel already shows.
			if (actionStatus != null)
			{
				StatusPanel.Text									= actionStatus;
			}

			// Updated before the session panel; this only changes the readers panel for privileged
			// users.
			UpdateReadersPanel();

			ConnectedPanel.Text										= sessionStatus;

			this.SelectType.Enabled									= Session.PlatformStatus == PlatformState.Online;

			// Forces an immediate repaint instead of waiting for the message loop, which matters
			// when callers go on to block the UI thread.
			statusBar.Refresh();
		}


		/// <summary>
		/// For users without privilege the panel is never touched. Readers are queried only while
		/// Online or Processing, and the panel is blank otherwise. Example: one reader gives
		/// "DeviceName/ReaderStatus", three give "3 Readers". An exception from the query is logged
		/// and blanks the panel instead of reaching UpdateStatusBar.
		/// </summary>
		private void UpdateReadersPanel()
		{
			if (m_bPrivilegeUser)
			{
				try
				{
					PlatformState platformStatus							= Session.PlatformStatus;
					if ((platformStatus == PlatformState.Online) || (platformStatus == PlatformState.Processing))
					{
						ReaderInfoCollection readers							= Session.GetActiveReaders();
						if (readers != null)
						{
							switch (readers.Count)
							{
								case 0:
									ReadersPanel.Text									= "No Readers";
									break;

								case 1:
									ReadersPanel.Text									= string.Format("{0}/{1}", readers[0].DeviceName, readers[0].ReaderStatus);
									break;

								default:
									ReadersPanel.Text									= string.Format("{0} Readers", readers.Count);
									break;
							}
						}
						else
						{
							ReadersPanel.Text										= "";
						}
					}
					else
					{
						ReadersPanel.Text										= "";
					}
				}
				catch (Exception exception)
				{
					Log.Warning(exception, "Exception thrown while attempting to get active readers");
					ReadersPanel.Text										= "";
				}
			}
		}


		/// <summary>
		/// Rebuilds the language submenu with one radio-style item per culture in
		/// Resources.Cultures, checking the current one. The item text is the culture's
		/// DisplayName, which MenuViewLanguage_Click passes to Resources.Load.
		/// </summary>
		private void LoadLanguages()
		{
			// Cleared first so repeated calls neither duplicate items nor attach the click handler
			// twice.
			MenuViewLanguage.MenuItems.Clear();
			foreach (CultureInfo culture in Resources.Cultures)
			{
				MenuItem menuItem = MenuViewLanguage.MenuItems.Add(culture.DisplayName);
				menuItem.Click += MenuViewLanguage_Click;
				menuItem.RadioCheck = true;
				if (Resources.CurrentCulture.Equals(culture))
				{
					menuItem.Checked = true;
				}
			}
		}

		
		/// <summary>
		/// Counts whole years from the given date to the local current date. Example: a date 30
		/// years back whose month and day have not yet come this year gives 30 - 1 = 29. A future
		/// date would give a negative number and returns 0.
		/// </summary>
		private static int CalculateAge(DateTime datetime)
		{
			DateTime	now	= DateTime.Now;
			int			age	= now.Year - datetime.Year;
			//	Check if the date has yet to occur...
			if ((now.Month < datetime.Month) || ((now.Month == datetime.Month) && (now.Day < datetime.Day)))
			{
				//	The current year has a smaller date value...
				age--;
			}

			return (age >= 0) ? age : 0;
		}


		/// <summary>
		/// Exactly one of the field list and the field tree is visible, and the two menu check
		/// marks follow the choice.
		/// </summary>
		private void SetFieldView(bool showList)
		{
			DocumentFieldList.Visible						= showList;
			DocumentFieldTree.Visible						= !showList;
			ViewFieldsListMenuItem.Checked					= showList;
			ViewFieldsTreeMenuItem.Checked					= !showList;
		}


		/// <summary>
		/// Shows a region's text and two images: ImageClip holds the region cut from its source
		/// document image, and ImageClipRaw holds the region's own bitmap. A null region, or one
		/// without text, clears both.
		/// </summary>
		private void SetRegionDisplay(DocumentRegion region)
		{
			RegionText.Text = (region == null || region.Text == null) ? string.Empty : region.Text.Text;
			
			// The boxes own the clones created below, so the old ones are disposed before being
			// replaced; otherwise each selection would leave a bitmap undisposed.
			if (ImageClip.Image != null)
			{
				ImageClip.Image.Dispose();
				ImageClip.Image = null;
			}
			if (ImageClipRaw.Image != null)
			{
				ImageClipRaw.Image.Dispose();
				ImageClipRaw.Image = null;
			}
			if (region != null)
			{
				// If the region references a document image, the clip is cut from that image's
				// bitmap at region.Rectangle in the same pixel format; otherwise the region's own
				// bitmap is cloned. A missing bitmap leaves the pane empty.
				var documentImage = region.GetReferences(typeof(DocumentImage)).OfType<DocumentImage>().FirstOrDefault();

				System.Drawing.Bitmap regionBitmap = documentImage == null ? (region.Bitmap == null ? null : region.Bitmap.Clone() as System.Drawing.Bitmap) : 
                    (documentImage.Bitmap == null ? null : documentImage.Bitmap.Clone(region.Rectangle, documentImage.Bitmap.PixelFormat));
				ImageClip.Image = regionBitmap;
				System.Drawing.Bitmap rawRegionBitmap = region == null ? null : (region.Bitmap == null ? null : region.Bitmap.Clone() as System.Drawing.Bitmap);
				ImageClipRaw.Image = rawRegionBitmap;
				if(documentImage != null)
                {
					// The image tab whose Tag equals the image's Id is brought forward, so the
					// full image the clip came from is visible. It is switched only when it is not
					// already selected.
					var correspondingTestImageTabPage = TestImageDisplayTab.TabPages.OfType<TabPage>().FirstOrDefault(t => t.Tag as string == documentImage.Id);
					if(correspondingTestImageTabPage!= null && TestImageDisplayTab.SelectedTab != correspondingTestImageTabPage)
                    {
						TestImageDisplayTab.SelectedTab = correspondingTestImageTabPage;
                    }
                }
			}
		}


		/// <summary>
		/// Exposes TestPanel to code outside the form.
		/// </summary>
		public Panel ThePanel
		{
			get
			{
				return TestPanel;
			}
		}

		/// <summary>
		/// Enabled by UpdateStatusBar only while Session.CurrentDocument exists and has a sample
		/// available. The suggested name joins the parts of the document name split at the
		/// characters in reserved with "_", adds the issue in parentheses and the id in literal
		/// braces. Example: name "A/B" (if "/" is reserved), issue "2", id 7 gives "A_B (2)
		/// {7}.sample"; an empty name becomes "Unknown".
		/// </summary>
		private void MenuFileSaveSample_Click(object sender, EventArgs e)
		{
			Document document														= Session.CurrentDocument;
			//	Generate original filename standard...
			string documentName														= (string.IsNullOrEmpty(document.DocumentInfo.Name)) ? "Unknown" : string.Join("_", document.DocumentInfo.Name.Split(reserved));
			string docName															= string.IsNullOrEmpty(document.DocumentInfo.Issue) ? documentName : string.Format(CultureInfo.CurrentCulture, "{0} ({1})", documentName, document.DocumentInfo.Issue);
			string filename															= string.Format(CultureInfo.CurrentCulture, "{0} {{{1}}}.sample", docName, document.DocumentInfo.Id);

			//	Prompt for filename...
			saveFileDialog.FileName										= filename;
			if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				string selectedFile										= saveFileDialog.FileName;

				//	Save the document sample...
				SaveSampleFile(selectedFile);
			}
		}

		private void MenuFileExit_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Picks a sample file and hands it to LoadSampleFile; the trigger handler below uses the
		/// same dialog but calls TriggerSampleFile.
		/// </summary>
		private void MenuFileLoadSample_Click(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog
			{
				Filter = "Sample|*.sample|All|*.*",
				Title = "Select document sample..."
			};

			if (openFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				string selectedFile			= openFileDialog.FileName;
				LoadSampleFile(selectedFile);
			}
		}

		private void MenuFileTriggerSample_Click(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog
			{
				Filter = "Sample|*.sample|All|*.*",
				Title = "Select document sample..."
			};

			if (openFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				string selectedFile			= openFileDialog.FileName;
				TriggerSampleFile(selectedFile);
			}
		}

		/// <summary>
		/// The toggled state is stored in the settings and switches the panel timer on or off.
		/// </summary>
		private void MenuViewPanelEnable_Click(object sender, EventArgs e)
		{
			MenuViewPanelEnable.Checked = !MenuViewPanelEnable.Checked;
			Properties.Settings.Default.EnableSecurityPanel = MenuViewPanelEnable.Checked;
			timerPanel.TimerEnabled = MenuViewPanelEnable.Checked;

		}

		/// <summary>
		/// Interval choices start at index 2 of the parent menu, and their position minus 2 is
		/// saved. Example: the item at index 4 stores 2. All other interval items are unchecked.
		/// </summary>
		private void MenuViewPanelEnableInterval_Click(object sender, EventArgs e)
		{
			MenuItem menuParent = (MenuItem)((MenuItem)sender).Parent;
			for (int count = 2; count < menuParent.MenuItems.Count; count++)
			{
				MenuItem menuItem = menuParent.MenuItems[count];
				if (sender == menuItem)
				{
					menuItem.Checked = true;
					Properties.Settings.Default.PanelInterval = (count - 2);
				}
				else
				{
					menuItem.Checked = false;
				}
			}

			int interval;
			// Timer intervals are in milliseconds; any sender not matched below, including the
			// first interval item, gets 15000.
			if (sender == MenuViewPanelInterval2)
			{
				interval = 30000;
			}
			else if (sender == MenuViewPanelInterval3)
			{
				interval = 60000;
			}
			else if (sender == MenuViewPanelInterval4)
			{
				interval = 120000;
			}
			else if (sender == MenuViewPanelInterval5)
			{
				interval = 300000;
			}
			else if (sender == MenuViewPanelInterval6)
			{
				interval = 1000000;
			}
			else
			{
				interval = 15000;
			}
			timerPanel.Interval = interval;
		}

		/// <summary>
		/// Radio behaviour is done by hand: every language item is unchecked, then the clicked one
		/// is checked. Its text is passed to Resources.Load, and the culture that results is stored
		/// in m_ResourceCulture.
		/// </summary>
		private void MenuViewLanguage_Click(object sender, EventArgs e)
		{

			foreach (MenuItem menuItem in MenuViewLanguage.MenuItems)
			{
				menuItem.Checked = false;
			}

			MenuItem item = (MenuItem)sender;
			item.Checked = true;
			Resources.Load(m_ResourceFile, item.Text);


			m_ResourceCulture = Resources.CurrentCulture.Name;
		}

		/// <summary>
		/// The dialog result is not checked; the font is read back from the dialog either way.
		/// </summary>
		private void MenuViewRegionsFont_Click(object sender, EventArgs e)
		{
			FontDialog dlg = new FontDialog();
			dlg.Font					= DocumentRegionTree.Font;
			dlg.ShowEffects				= false;
			dlg.AllowScriptChange		= false;
			dlg.ShowDialog();

			DocumentRegionTree.Font	= dlg.Font;
		}

		/// <summary>
		/// Applied to both the list and the tree, so switching the field view keeps the chosen
		/// font.
		/// </summary>
		private void MenuViewFieldsFont_Click(object sender, EventArgs e)
		{
			FontDialog dlg = new FontDialog();
			dlg.Font					= DocumentFieldList.Font;
			dlg.ShowEffects				= false;
			dlg.AllowScriptChange		= false;
			dlg.ShowDialog();

			DocumentFieldList.Font		= dlg.Font;
			DocumentFieldTree.Font		= dlg.Font;
		}

		/// <summary>
		/// Stored in the settings as well as applied, unlike the font choices.
		/// </summary>
		private void MenuViewFieldsList_Click(object sender, EventArgs e)
		{
			Properties.Settings.Default.ShowFieldList		= true;
			SetFieldView(true);
		}

		private void MenuViewFieldsTree_Click(object sender, EventArgs e)
		{
			Properties.Settings.Default.ShowFieldList		= false;
			SetFieldView(false);
		}

		private void MenuViewAlertsFont_Click(object sender, EventArgs e)
		{
			FontDialog dlg = new FontDialog();
			dlg.Font					= DocumentAlertList.Font;
			dlg.ShowEffects				= false;
			dlg.AllowScriptChange		= false;
			dlg.ShowDialog();

			DocumentAlertList.Font		= dlg.Font;
		}

		/// <summary>
		/// Current thresholds are copied into the risk dialog, and whatever it holds after closing
		/// is copied back, whatever way it was closed.
		/// </summary>
		private void MenuViewAlertsLevels_Click(object sender, EventArgs e)
		{
			frmRisk.CautionValue		= m_RiskCaution;
			frmRisk.FailValue			= m_RiskFail;
			frmRisk.ShowDialog(this);
			m_RiskCaution				= frmRisk.CautionValue;
			m_RiskFail					= frmRisk.FailValue;
		}

		/// <summary>
		/// Passes true, so the events log and the field and info trees are cleared too.
		/// </summary>
		private void MenuViewResetUI_Click(object sender, EventArgs e)
		{
			ResetUI(MenuReset: true);
		}

		private void MenuViewTypes_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// m_ClickPass is set before anything else and set back to false only if the restart
		/// throws. The wait cursor and DoEvents let the restarting message paint before the
		/// blocking RestartService call. The cursor is restored after both success and failure,
		/// because the catch does not rethrow.
		/// </summary>
		private void MenuServiceRestart_Click(object sender, EventArgs e)
		{
			//	Restart the platform service...
			m_ClickPass												= true;
			Session_TransactionComplete(null);
			MenuServiceTriggerNow.Enabled							= false;
			MenuServiceScanUnknown.Enabled							= false;
			Cursor previousCursor									= Cursor;
			Cursor													= Cursors.WaitCursor;
			UpdateStatusBar(Resources["DemoApplication.StatusBar.Message.ServiceRestarting"]);
			Application.DoEvents();
			try
			{
				Session.RestartService();
				Application.DoEvents();
			}
			catch (Exception exception)
			{
				MessageBox.Show(string.Format("An error occurred restarting the MiteTia Document Authentication Platform Service:  {0}", exception.Message), Text);
				m_ClickPass											= false;
			}
			Cursor													= previousCursor;
		}


		/// <summary>
		/// Same sequence as restart, without a wait cursor; on success the stopped message replaces
		/// the stopping message.
		/// </summary>
		private void MenuServiceStop_Click(object sender, EventArgs e)
		{
			//	Stop the platform service...
			m_ClickPass												= true;
			Session_TransactionComplete(null);
			MenuServiceTriggerNow.Enabled							= false;
			MenuServiceScanUnknown.Enabled							= false;
			UpdateStatusBar(Resources["DemoApplication.StatusBar.Message.ServiceStopping"]);
			Application.DoEvents();
			try
			{
				Session.StopService();
				UpdateStatusBar(Resources["DemoApplication.StatusBar.Message.ServiceStopped"]);
			}
			catch (Exception exception)
			{
				MessageBox.Show(string.Format("An error occurred stopping the MiteTia Document Authentication Platform Service:  {0}", exception.Message), Text);
				m_ClickPass											= false;
			}
		}
		
		/// <summary>
		/// Toggles the menu, then copies the result to the toolbar, the session and the
		/// trigger-mode panel, so no full status refresh is needed.
		/// </summary>
		private void MenuServiceAutoTrigger_Click(object sender, EventArgs e)
		{
			MenuServiceAutoTrigger.Checked							= !MenuServiceAutoTrigger.Checked;
			ToolStripAutoTrigger.Checked							= MenuServiceAutoTrigger.Checked;

			Session.DocumentTriggerMode								= MenuServiceAutoTrigger.Checked ? DocumentTriggerType.Automatic : DocumentTriggerType.Manual;

			TriggerModePanel.Text									= MenuServiceAutoTrigger.Checked ?
																		Resources["DemoApplication.StatusBar.TriggerType.ServiceAutoTrigger"] : Resources["DemoApplication.StatusBar.TriggerType.ServiceManualTrigger"];
		}

		/// <summary>
		/// Unlike the other capture toggles, this one is also saved in the settings.
		/// </summary>
		private void MenuServiceDocumentDetect_Click(object sender, EventArgs e)
		{
			MenuServiceDocumentDetect.Checked = !MenuServiceDocumentDetect.Checked;
			ToolStripDocumentDetect.Checked = MenuServiceDocumentDetect.Checked;
			Session.DocumentDetectEnabled = MenuServiceDocumentDetect.Checked;
			Properties.Settings.Default.DocumentDetectEnabled = MenuServiceDocumentDetect.Checked;
		}

		/// <summary>
		/// Each of these toggles flips the menu check mark, copies it to the toolbar and pushes it
		/// to the session; UpdateStatusBar later reads the value back from Session.
		/// </summary>
		private void MenuServiceContactless_Click(object sender, EventArgs e)
		{
			MenuServiceContactless.Checked = !MenuServiceContactless.Checked;
			ToolStripContactless.Checked = MenuServiceContactless.Checked;
			Session.ContactlessChipReadEnabled = MenuServiceContactless.Checked;
		}

		private void MenuServiceDuplex_Click(object sender, EventArgs e)
		{
			MenuServiceDuplex.Checked = !MenuServiceDuplex.Checked;
			ToolStripDuplex.Checked = MenuServiceDuplex.Checked;
			Session.DuplexMode = MenuServiceDuplex.Checked ? DuplexModeType.Duplex : DuplexModeType.Simplex;
		}

		private void MenuServiceOrientation_Click(object sender, EventArgs e)
		{
			MenuServiceOrientation.Checked = !MenuServiceOrientation.Checked;
			ToolStripOrientation.Checked = MenuServiceOrientation.Checked;
			Session.OrientationCorrection = MenuServiceOrientation.Checked;
		}

		private void MenuServicePresentation_Click(object sender, EventArgs e)
		{
			MenuServicePresentation.Checked = !MenuServicePresentation.Checked;
			ToolStripPresentation.Checked = MenuServicePresentation.Checked;
			Session.PresentationCorrection = MenuServicePresentation.Checked;
		}

		private void MenuServiceCancelDocument_Click(object sender, EventArgs e)
		{
			Session.CancelDocument();
		}

		/// <summary>
		/// The session is handed to a modal type-selection dialog.
		/// </summary>
		private void MenuServiceSelectType_Click(object sender, EventArgs e)
		{
			SelectType selectType = new SelectType(Session);
			selectType.ShowDialog();
		}

		/// <summary>
		/// Readers are queried at the moment of the click and shown in the reused readers dialog.
		/// </summary>
		private void MenuServiceGetActiveReaders_Click(object sender, EventArgs e)
		{
			ReaderInfoCollection activeReaders	= Session.GetActiveReaders();
			_activeReaders.ReaderInfoCollection = activeReaders;
			_activeReaders.ShowDialog();
		}

		/// <summary>
		/// The check mark is flipped first, and its new value decides whether the session is opened
		/// or closed.
		/// </summary>
		private void MenuServiceSessionOpen_Click(object sender, EventArgs e)
		{
			MenuServiceSessionOpen.Checked = !MenuServiceSessionOpen.Checked;
			if (MenuServiceSessionOpen.Checked)
			{
				Session.Open();
			}
			else
			{
				Session.Close();
			}
		}

		private void MenuHelpAbout_Click(object sender, EventArgs e)
		{
			SplashForm splashForm = new SplashForm(Session);
			splashForm.ShowDialog(this);
		}

		/// <summary>
		/// Starts the external reader program with the help file path, relative to the current
		/// working directory.
		/// </summary>
		private void MenuHelpHelp_Click(object sender, EventArgs e)
		{
			string path = "..\\doc\\" + m_HelpFile;
			System.Diagnostics.Process.Start("AcroRd32.exe", path);
		}

		private void DocumentRegionTree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Nodes whose Tag is not a DocumentRegion give null, which clears the clip panes.
			DocumentRegion region		= (e.Node == null) ? null : e.Node.Tag as DocumentRegion;
			SetRegionDisplay(region);
			((Control)sender).Focus();
		}

		private void DocumentRegionTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			// Only nodes tagged with a Bitmap open the image viewer. Its Bitmap property is
			// cleared before the dialog is disposed, and the bitmap itself stays in the node's
			// Tag.
			Bitmap image			= e.Node.Tag as Bitmap;
			if (image != null)
			{
				ImageForm dlg		= new ImageForm(Resources);
				dlg.Bitmap			= image;
				dlg.ShowDialog();
				dlg.Bitmap			= null;
				dlg.Dispose();
			}
		}

		private void DocumentRegionTree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			// For privileged users a right-click first selects the clicked node, so the context
			// menu acts on it; copying a value is disabled for tree nodes.
			if (m_bPrivilegeUser && e.Button == MouseButtons.Right)
			{
				if(e.Node != null)
                {
					DocumentRegionTree.SelectedNode = e.Node;
					copyValueToolStripMenuItem.Enabled		= false;
					_contextMenuStrip.Show(DocumentRegionTree.PointToScreen(e.Location));
				}
			}
		}

		private void DocumentInfoTree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			// Same right-click handling as the region tree, for the document info tree.
			if (m_bPrivilegeUser && e.Button == MouseButtons.Right)
			{
				if (e.Node != null)
				{
					DocumentInfoTree.SelectedNode = e.Node;
					copyValueToolStripMenuItem.Enabled = false;
					_contextMenuStrip.Show(DocumentInfoTree.PointToScreen(e.Location));
				}
			}	
		}

		private void DocumentFieldList_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Shows the first region referenced by the first selected field, then returns focus to
			// the list. With no selection, the current clip stays.
			if (DocumentFieldList.SelectedItems.Count > 0)
			{
				DocumentRegion region	= ((DocumentField)DocumentFieldList.SelectedItems[0].Tag).GetReferences(typeof(DocumentRegion)).OfType<DocumentRegion>().FirstOrDefault();
				SetRegionDisplay(region);
				((Control)sender).Focus();
			}
		}

		private void DocumentAlertList_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Same as the field list, using the selected alert's first referenced region.
			if (DocumentAlertList.SelectedItems.Count > 0)
			{
				DocumentRegion region	= ((DocumentAlert)DocumentAlertList.SelectedItems[0].Tag).GetReferences(typeof(DocumentRegion)).OfType<DocumentRegion>().FirstOrDefault();
				SetRegionDisplay(region);
				((Control)sender).Focus();
			}
		}
	}
}
