/*
 * Lays out, localizes and drives the main form's controls, and persists the user's settings across
 * runs. LoadConfig sets up logging and the resource and help paths. LoadSettings restores window
 * placement, language, panel options and the privilege flag from Settings.Default, and
 * SaveSettings writes the window bounds and culture back. The m_bPrivilegeUser flag, set once in
 * LoadSettings, decides whether the QA tab, tool strip and QA menu stay, whether field sorting is
 * applied and whether right-click context menus open. Copy and export handlers pick the control on
 * the visible tab and pass it to shared ListView and TreeView helpers that fill the clipboard or
 * write a UTF-8 CSV file.
 */
using System;
using System.IO;
using System.Linq;
using System.Data;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography;

using Microsoft.Win32;

using Valridex.ShaWithSalt;

using CaldaVel.Common;
using CaldaVel.Common.Windows;
using CaldaVel.Common.Imaging;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.MiteTia.DemoApplication.Properties;


namespace CaldaVel.MiteTia.DemoApplication {
	public partial class DemoApplication : System.Windows.Forms.Form {
		#region Private Methods

		/// <summary>
		/// Splits TestPanel into two halves and stretches the description and value columns to fill
		/// their lists. SuspendLayout and ResumeLayout batch all these size changes into a single
		/// layout pass.
		/// </summary>
		private void TestPanel_SizeChanged(object sender, EventArgs e) {
			SuspendLayout();

			if(TestPanel != null) {
				// Resize left panel:
				if(TestPanel.Width > 0) {
					TestImageDisplayTab.Location = new Point(0, 0);
					// Each half loses 5 pixels to leave a gap. For example, a TestPanel width of
					// 800 gives the tab 395 pixels at x 0, and panel1 395 pixels starting at x
					// 400.
					TestImageDisplayTab.Width = TestPanel.Width / 2 - 5;

					panel1.Location = new Point(TestPanel.Width / 2, 0);
					panel1.Width = TestPanel.Width / 2 - 5;
				}

				// Resize Document Alert List:
				if(DocumentAlertList.Columns
					.OfType<System.Windows.Forms.ColumnHeader>().Any(col => col.Name == nameof(AuthRiskColumn))) {
					// The risk column is optional, so its width is subtracted only when a column
					// with that name exists. The description column takes what remains less 10
					// pixels. For example, a list width of 600 with icon 30, authentication 100,
					// region 120 and risk 80 gives a description width of 260.
					DocumentAlertList.Columns[nameof(AuthDescriptionColumn)].Width = DocumentAlertList.Width
						- DocumentAlertList.Columns[nameof(AuthIconColumn)].Width
					    - DocumentAlertList.Columns[nameof(AuthAuthenticationColumn)].Width
						- DocumentAlertList.Columns[nameof(AuthRegionFieldColumn)].Width
						- DocumentAlertList.Columns[nameof(AuthRiskColumn)].Width
						- 10;
				} else {
					DocumentAlertList.Columns[nameof(AuthDescriptionColumn)].Width = DocumentAlertList.Width
						- DocumentAlertList.Columns[nameof(AuthIconColumn)].Width
						- DocumentAlertList.Columns[nameof(AuthAuthenticationColumn)].Width
						- DocumentAlertList.Columns[nameof(AuthRegionFieldColumn)].Width
						- 10;
				}

				// Resize Document Field List:
				DocumentFieldList.Columns[nameof(FieldValueColumn)].Width = DocumentFieldList.Width
					- DocumentFieldList.Columns[nameof(FieldFieldColumn)].Width
					- DocumentFieldList.Columns[nameof(FieldSourceColumn)].Width
					- 10;
			}

			ResumeLayout();
		}

		/// <summary>
		/// The sender must be an ImagePanel, and its OriginalBitmap is shown in a modal viewer.
		/// Bitmap is set back to null before Dispose, detaching the panel's bitmap from the form
		/// before the form is disposed.
		/// </summary>
		private void Image_Click(object sender, EventArgs e) {
			ImagePanel panel = (ImagePanel)sender;

			ImageForm form = new ImageForm(Resources) {
				Bitmap = panel.OriginalBitmap
			};

			form.ShowDialog();
			form.Bitmap = null;
			form.Dispose();
		}

		/// <summary>
		/// Clicking the sorted column again flips between ascending and descending. Clicking a
		/// different column remembers it and starts ascending. The state is updated for every user,
		/// but only privileged users get a sorter. For other users the click changes only the
		/// stored column and order.
		/// </summary>
		private void DocumentFieldList_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e) {
			if(m_FieldSortColumn == e.Column) {
				// Reverse the current sort direction for this column.
				m_FieldSortOrder = (m_FieldSortOrder == System.Windows.Forms.SortOrder.Ascending)
					? System.Windows.Forms.SortOrder.Descending : System.Windows.Forms.SortOrder.Ascending;
			} else {
				// Set the column number that is to be sorted; default to ascending.
				m_FieldSortColumn = e.Column;
				m_FieldSortOrder = System.Windows.Forms.SortOrder.Ascending;
			}

			// Perform the sort with these new sort options.
			if(m_bPrivilegeUser) {
				// Assigning a new sorter object makes the ListView sort again with the stored
				// column and order. The other constructor arguments are the same on every click.
				DocumentFieldList.ListViewItemSorter = new ListViewSorter(false, System.Windows.Forms.SortOrder.Ascending, m_FieldSortColumn, m_FieldSortOrder, false);
			}
		}

		/// <summary>
		/// Refreshes what the newly shown tab displays. It reselects the current item or node so
		/// that the selection handlers run again and redraw the highlighted region for that tab.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e) {
			var current = this.tabControl1.SelectedTab;

			if(current == BiographicTab) {
				// Update the highlighted region.
				if(this.PhotoPictureBox.Image != null) {
					var doc = Session.CurrentDocument;
					if(doc != null) {
						// The first DocumentRegion referenced by the Photo field is passed to
						// SetRegionDisplay. If the field references no region, FirstOrDefault
						// passes null.
						var face = doc.Fields["Photo"];

						if(face != null) {
							var regions = face.GetReferences(typeof(DocumentRegion)).OfType<DocumentRegion>();

							var region = regions.FirstOrDefault();

							this.SetRegionDisplay(region);
						}
					}
				}
			} else if(current == FieldTab) {
				this.DocumentFieldList.Focus();

				var selected = this.DocumentFieldList.SelectedItems;

				if(selected.Count > 0) {
					var item = selected[0];

					// Force an update by deselecting and then selecting.
					item.Selected = false;
					// Turning Selected off and then on raises the selection events even though the
					// same item stays selected. This replays the display of its region.
					item.Selected = true;
				}
			} else if(current == RegionTab) {
				this.DocumentRegionTree.Focus();

				var selected = this.DocumentRegionTree.SelectedNode;

				// When nothing is selected, the first root node is used. This lets the region tab
				// show something whenever the tree has nodes.
				if(selected == null && DocumentRegionTree.Nodes.Count > 0) {
					selected = DocumentRegionTree.Nodes[0];
				}

				// Force an update by deselecting and then selecting.
				this.DocumentRegionTree.SelectedNode = null;
				// Clearing SelectedNode first makes the next assignment count as a change, so
				// AfterSelect fires even for the same node. With an empty tree, both assignments
				// are null.
				this.DocumentRegionTree.SelectedNode = selected;
			} else if(current == AlertTab) {
				this.DocumentAlertList.Focus();

				var selected = this.DocumentAlertList.SelectedItems;

				if(selected.Count > 0) {
					var item = selected[0];

					// Force an update by deselecting and then selecting.
					item.Selected = false;
					item.Selected = true;
				}
			}
		}

		/// <summary>
		/// Applies the current resource bundle to all visible text: right-to-left layout, the
		/// title, labels, menus, tab captions and column headers. It then rebuilds the status bar
		/// and the strings that depend on current values.
		/// </summary>
		public void BundleLoaded(object sender, EventArgs e) {
			// Right to left text and controls:
			RightToLeft = Resources.RightToLeftCulture;

			// Form title:
			Text = Resources["DemoApplication"];

			// Main controls:
			TypeLabel.Text = Resources["DemoApplication.TypeLabel"];
			SeriesLabel.Text = Resources["DemoApplication.SeriesLabel"];
			ResultLabel.Text = Resources["DemoApplication.ResultLabel"];
			AuthLevelLabel.Text = Resources["DemoApplication.AuthLevelLabel"];
			ImageClipGroupBox.Text = Resources["DemoApplication.ImageClipGroup"];
			NameLabel.Text = Resources["DemoApplication.NameLabel"];
			SexLabel.Text = Resources["DemoApplication.SexLabel"];
			AgeLabel.Text = Resources["DemoApplication.AgeLabel"];
			BirthDateLabel.Text = Resources["DemoApplication.BirthDateLabel"];
			ExpirationDateLabel.Text = Resources["DemoApplication.ExpirationDateLabel"];
			IssueDateLabel.Text = Resources["DemoApplication.IssueDateLabel"];
			DocumentNumberLabel.Text = Resources["DemoApplication.DocumentNumberLabel"];

			// Menu:
			MenuFile.Text = Resources["DemoApplication.Menu.File"];
			MenuFileExit.Text = Resources["DemoApplication.Menu.FileExit"];
			MenuViewPanel.Text = Resources["DemoApplication.Menu.View.Panel"];
			MenuViewPanelEnable.Text = Resources["DemoApplication.Menu.View.Panel.Enable"];
			// Interval menu items use keys with suffixes 0 to 5, so MenuViewPanelInterval1 reads
			// suffix 0 and MenuViewPanelInterval6 reads suffix 5.
			MenuViewPanelInterval1.Text = Resources["DemoApplication.Menu.View.Panel.Interval.0"];
			MenuViewPanelInterval2.Text = Resources["DemoApplication.Menu.View.Panel.Interval.1"];
			MenuViewPanelInterval3.Text = Resources["DemoApplication.Menu.View.Panel.Interval.2"];
			MenuViewPanelInterval4.Text = Resources["DemoApplication.Menu.View.Panel.Interval.3"];
			MenuViewPanelInterval5.Text = Resources["DemoApplication.Menu.View.Panel.Interval.4"];
			MenuViewPanelInterval6.Text = Resources["DemoApplication.Menu.View.Panel.Interval.5"];
			MenuView.Text = Resources["DemoApplication.Menu.View"];
			MenuViewLanguage.Text = Resources["DemoApplication.Menu.View.Language"];
			MenuService.Text = Resources["DemoApplication.Menu.Service"];
			MenuServiceRestart.Text = Resources["DemoApplication.Menu.ServiceRestart"];
			MenuServiceStop.Text = Resources["DemoApplication.Menu.ServiceStop"];
			MenuServiceAutoTrigger.Text = Resources["DemoApplication.Menu.ServiceAutoTrigger"];
			MenuServiceTriggerNow.Text = Resources["DemoApplication.Menu.ServiceTriggerNow"];
			MenuHelp.Text = Resources["DemoApplication.Menu.Help"];
			MenuHelpAbout.Text = Resources["DemoApplication.Menu.HelpAbout"];
			MenuHelpHelp.Text = Resources["DemoApplication.Menu.HelpHelp"];

			// Document image tab:
			BiographicTab.Text = Resources["DemoApplication.BiographicTab"];
			FieldTab.Text = Resources["DemoApplication.FieldTab"];
			RegionTab.Text = Resources["DemoApplication.RegionTab"];
			AlertTab.Text = Resources["DemoApplication.AlertTab"];

			// Document field list:
			DocumentFieldList.Columns[0].Text = Resources["DemoApplication.FieldTab.FieldColumn"];
			// The field list headers are set by position: index 0 is the field name and index 1 is
			// the value. Reordering those columns would swap their captions.
			DocumentFieldList.Columns[1].Text = Resources["DemoApplication.FieldTab.ValueColumn"];

			// Document alert list:
			DocumentAlertList.Columns[nameof(AuthAuthenticationColumn)].Text = Resources["DemoApplication.AlertTab.AuthenticationColumn"];
			DocumentAlertList.Columns[nameof(AuthDescriptionColumn)].Text = Resources["DemoApplication.AlertTab.DescriptionColumn"];
			DocumentAlertList.Columns[nameof(AuthRegionFieldColumn)].Text = Resources["DemoApplication.AlertTab.RegionFieldColumn"];

			// The risk column exists only in some layouts, so its caption is looked up by name
			// only when the column is present.
			if(DocumentAlertList.Columns.OfType<System.Windows.Forms.ColumnHeader>().Any(col => col.Name == nameof(AuthRiskColumn))) {
				DocumentAlertList.Columns[nameof(AuthRiskColumn)].Text = Resources["DemoApplication.AlertTab.RiskColumn"];
			}


			// Panel:
			timerPanel.DefaultText = Resources["DemoApplication.TimerPanel.DefaultText"];

			// Update the labels:
			UpdateStatusBar("");
			// The status bar is reset to an empty message before the variable strings are rebuilt
			// in the new language.
			UpdateVariableStrings();
		}

		/// <summary>
		/// Shows the clipped image in a modal viewer. If the picture box holds an Image that is not
		/// a Bitmap, the viewer receives null.
		/// </summary>
		private void ImageClip_Click(object sender, EventArgs e) {
			ImageForm form = new ImageForm(Resources) {
				Bitmap = ImageClip.Image as Bitmap
			};

			form.ShowDialog();
			form.Bitmap = null;
			form.Dispose();
		}

		/// <summary>
		/// Highlights the first region the selected field refers to. Tag is cast directly, so every
		/// node in this tree must carry a DocumentField or null. A null tag does nothing.
		/// </summary>
		private void DocumentFieldTree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e) {
			if(e.Node != null) {
				DocumentField field = (DocumentField)e.Node.Tag;

				if(field != null) {
					var regions = field.GetReferences(typeof(DocumentRegion)).OfType<DocumentRegion>();

					var region = regions.FirstOrDefault();

					this.SetRegionDisplay(region);

					// Focus on the control so that the [Ctrl]+[C] keyboard shortcut will work.
					(sender as System.Windows.Forms.Control).Focus();
				}
			}
		}

		/// <summary>
		/// Handles the width changing and preventing the Authenticaiton Icon column
		/// from being resized under the minimum size of the icon and column spacing.
		/// It also persists the changed value in the user settings.
		/// </summary>
		/// <param name="sender">Sender (should be a ListView).</param>
		/// <param name="e">Event arguments.</param>
		private void ListView_ColumnWidthChanged(object sender, System.Windows.Forms.ColumnWidthChangedEventArgs e) {
			// Every failure inside is swallowed by the empty catch, and the width is then simply
			// not stored. Examples are a column Tag that is not a SizeF, or a column name with no
			// matching setting.
			var listView = sender as System.Windows.Forms.ListView;

			if(listView != null) {
				try {
					var column = listView.Columns[e.ColumnIndex];
					if(listView == DocumentAlertList) {
						// Each alert column stores its measured minimum size in Tag. The unboxing
						// runs before the icon-column check, so every alert column needs a SizeF
						// Tag to get past this line.
						var size = (SizeF)column.Tag;
						if(AuthIconColumn == column) return; // Do not allow changing the custom size of the icon column.
						var nWidth = Convert.ToInt32(size.Width) + 10;
						// Widths below the measured width plus 10 pixels are snapped back. For
						// example, a Tag width of 42.6 rounds to 43, so dragging the column to 40
						// resets it to 53. Setting Width raises this event again, and that second
						// call passes the check and stores 53.
						if(nWidth > DocumentAlertList.Columns[e.ColumnIndex].Width) {
							column.Width = nWidth;
							return;
						}
					}

					if(column.Name != string.Empty) {
						// The column's Name is used as the settings key. A column with an empty
						// Name is never persisted, and any other name needs a user setting of
						// exactly that name.
						Settings.Default.PropertyValues[column.Name].PropertyValue = column.Width;
					}
				} catch { }
			}
		}

		/// <summary>
		/// Load the configuration and set up the application.
		/// </summary>
		private void LoadConfig() {
			// Reads the log target and category filter and opens the log with three-day retention.
			// It then routes Trace output into the log and records the resource and help file
			// paths for later use.
			Configuration config = Configuration.Load("CaldaVel.MiteTia.DemoApplication");

			// Logging options:
			string dir = config.RootNode.GetString("log/logFilename");
			// The default passed here is the bitwise complement of zero, which has every bit set.
			// If that default is used, every log category passes the filter.
			Log.Filter = (Log.Category)config.RootNode.GetEnum("log/logCategory", typeof(Log.Category), (Enum)(~(Log.Category)0));
			Log.RetentionDays = 3;

			// Open the log file and redirect the debug trace to it:
			Log.Open(dir, true);
			// From this point on, System.Diagnostics.Trace messages also go to SDKTraceListener.
			System.Diagnostics.Trace.Listeners.Add(new SDKTraceListener());

			// Look for required resources:
			m_ResourceFile = config.RootNode.GetString("resourceFile");
			m_HelpFile = config.RootNode.GetString("helpFile");
		}

		/// <summary>
		/// Load options and setting state the application.
		/// </summary>
		private void LoadSettings() {
			// Subscribing here means a change of monitors or resolution makes SetWindowState check
			// the saved position again.
			Microsoft.Win32.SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;

			// Restore window state
			SetWindowState();

			// Clear the first run flag
			if(Settings.Default.IsFirstRun) {
				// SetWindowState runs before IsFirstRun is cleared, so the first run still takes
				// its default-location branch. The cleared flag reaches disk only when
				// SaveSettings calls Save.
				Settings.Default.IsFirstRun = false;
			}

			// Window Size:
			Size = Settings.Default.WindowSize;

			// Language:
			m_ResourceCulture = Settings.Default.ResourceCulture;

			// Field view options:
			SetFieldView(Settings.Default.ShowFieldList);

			// Custom progress image
			string filename = string.Empty;
			try {
				filename = Settings.Default.PanelImagePath;
				// An empty path skips loading, and a missing file leaves the default panel image.
				// A load error also keeps the default and logs the path with the exception.
				if(filename.Length > 0 && File.Exists(filename)) {
					timerPanel.Image = Image.FromFile(filename);
				}
			} catch(Exception exp) {
				Log.Error("Unable to load property value for custom image panel [{0}].  \nException{1}", filename, exp);
			}

			// Progress text:
			timerPanel.Text = Settings.Default.PanelMessage;

			// Progress timer interval:
			if(Settings.Default.PanelInterval + 2 < this.MenuViewPanel.MenuItems.Count) {
				// Menu items 0 and 1 come before the interval items, so a saved interval n maps to
				// item n plus 2. A saved value that is too large falls back to item 2.
				// PerformClick runs that item's own click handler, so the interval is applied
				// exactly as if the user had chosen it.
				this.MenuViewPanel.MenuItems[Settings.Default.PanelInterval + 2].PerformClick();
			} else {
				this.MenuViewPanel.MenuItems[2].PerformClick();
			}

			// Document detect
			Session.DocumentDetectEnabled = Settings.Default.DocumentDetectEnabled;

			// Read the privilege user!
			try {
				// If this call throws, m_bPrivilegeUser keeps its previous value. IsPrivilegeUser
				// already catches and logs its own exceptions and returns false.
				m_bPrivilegeUser = IsPrivilegeUser();
			} catch(Exception exp) {
				Log.Error("Exception thrown while attempting load user settings.  \nException{0}", exp);
			}

			// Toggle Special Features for privilege user!
			if(!m_bPrivilegeUser) {
				// Remove QA controls.
				tabControl1.Controls.Remove(DocumentImagesTab);
				// For users without privilege, the QA tab, the tool strip and the QA menu are
				// removed for the life of the form.
				_toolStrip.Visible = false;
				mainMenu.MenuItems.Remove(this.MenuQA);
			}
		}

		/// <summary>
		/// Save options on exit.
		/// </summary>
		private void SaveSettings() {
			// Window state
			switch(WindowState) {
				case FormWindowState.Minimized:
					// A minimized form is saved as Normal, so the next start opens in the normal
					// state. RestoreBounds supplies the position and size from before the form was
					// minimized.
					Settings.Default.WindowState = FormWindowState.Normal;
					Settings.Default.WindowLocation = RestoreBounds.Location;
					Settings.Default.WindowSize = RestoreBounds.Size;
					break;

				case FormWindowState.Maximized:
					// The maximized state is kept, but the normal bounds from RestoreBounds are
					// saved. Leaving the maximized state on the next run then returns to the
					// earlier size and place.
					Settings.Default.WindowState = WindowState;
					Settings.Default.WindowLocation = RestoreBounds.Location;
					Settings.Default.WindowSize = RestoreBounds.Size;
					break;

				default:
					Settings.Default.WindowState = WindowState;
					Settings.Default.WindowLocation = DesktopLocation;
					Settings.Default.WindowSize = Size;
					break;
			}

			// Resource culture:
			Settings.Default.ResourceCulture = Resources.CurrentCulture.Name;


			// Write settings to XML file
			try {
				// A failed save is only logged, so closing continues and the changed values are
				// lost.
				Settings.Default.Save();
			} catch(Exception e) {
				Log.Error(e);
			}
		}

		/// <summary>
		/// Check if the Privilege user has privilege to run.
		/// </summary>
		/// <returns>true if the local user has been granted privilege.</returns>
		private bool IsPrivilegeUser() {
			// Privilege needs two passwords. The first is the PrivilegeUserPassword setting,
			// checked against _privilegeUserHash1. The second is the string value PrivilegeUser
			// under the _registryKey subkey of HKEY_LOCAL_MACHINE, checked against
			// _privilegeUserHash2. Both must be non-empty and both must validate. Any other case
			// returns false: an empty setting, a missing subkey, a value that is not a string, or
			// any exception.
			try {
				// Use a SHA 256 secret provider without a salt.
				var privilegePasswordEncryption = new ShaWithSaltPasswordProvider("SHA256", (byte[])null);
				// Check the password from the settings against the stored hash.
				if(string.IsNullOrEmpty(Settings.Default.PrivilegeUserPassword) == false &&
					privilegePasswordEncryption.Validate(Encoding.UTF8.GetBytes(Settings.Default.PrivilegeUserPassword), _privilegeUserHash1)) {
					// Check the password stored in the registry.
					bool registryPasswordVerified = false;
					// OpenSubKey returns null when the subkey does not exist, which leaves
					// registryPasswordVerified false.
					using(var registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(_registryKey)) {
						if(registryKey != null) {
							if(registryKey.GetValue("PrivilegeUser") is string registryUserPassword) {
								registryPasswordVerified = string.IsNullOrEmpty(registryUserPassword) == false &&
														   privilegePasswordEncryption.Validate(Encoding.UTF8.GetBytes(registryUserPassword), _privilegeUserHash2);
							}
						}
					}
					if(registryPasswordVerified == false) {
						return false;
					}

					return true;
				}
			} catch(Exception exp) {
				Log.Error("Exception thrown while attempting load user settings.  \nException{0}", exp);
			}

			return false;
		}

		/// <summary>
		/// Validates the configuration file and corrects the issue.
		/// </summary>
		private void ValidateConfigurationFile() {
			// To avoid having to delete the file manually, missing entry crash.
			try {
				// Opening the per-user configuration forces the user config file to be parsed. A
				// ConfigurationErrorsException names the unreadable file; if it exists, the user
				// is warned and the file is deleted. Exceptions of other types are not caught
				// here.
				System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.PerUserRoamingAndLocal);
			} catch(System.Configuration.ConfigurationErrorsException ex) {
				var filename = ex.Filename;
				if(File.Exists(filename)) {
					MessageBox.Show("Configuration file is corrupted and will be deleted.\n\n" + filename, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					File.Delete(filename);
				}
			}
		}

		/// <summary>
		/// Opens a viewer that suits the value's type: byte arrays go to the binary viewer and
		/// bitmaps to the image viewer. Values of any other type do nothing. Item tags are cast to
		/// DocumentField.
		/// </summary>
		private void DocumentFieldList_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e) {
			if(e.Button == System.Windows.Forms.MouseButtons.Left) {
				var Item = DocumentFieldList.GetItemAt(e.X, e.Y);

				if(Item != null) {
					var field = (DocumentField)Item.Tag;
					if(field.Value is byte[]) {
						BinaryFieldViewerForm form = new BinaryFieldViewerForm(field.Name, (byte[])field.Value);
						form.ShowDialog(this);
					} else if(field.Value is Bitmap) {
						ImageForm form = new ImageForm(Resources) {
							Bitmap = field.Value as Bitmap
						};

						form.ShowDialog();
						form.Bitmap = null;
						form.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// For privileged users, a right-click on an item opens the shared context menu at the
		/// mouse position. Right-clicks on empty space are ignored.
		/// </summary>
		private void DocumentFieldList_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e) {
			if(m_bPrivilegeUser) {
				switch(e.Button) {
					case System.Windows.Forms.MouseButtons.Right:
						var item = DocumentFieldList.GetItemAt(e.X, e.Y);
						if(item != null) {
							_contextMenuStrip.Show(DocumentFieldList.PointToScreen(e.Location));
						}
						break;

					default:
						break;
				}
			}
		}

		private void MenuService_Popup(object sender, EventArgs e) {
			// The check marks are read from the session each time the menu opens, so they show the
			// current trigger mode and detection state.
			MenuServiceAutoTrigger.Checked = (Session.DocumentTriggerMode == DocumentTriggerType.Automatic);
			MenuServiceDocumentDetect.Checked = Session.DocumentDetectEnabled;
		}

		private void DocumentAlertList_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e) {
			if(e.Button == System.Windows.Forms.MouseButtons.Left) {
				var Item = DocumentAlertList.GetItemAt(e.X, e.Y);

				if(Item != null) {
					var alert = (DocumentAlert)Item.Tag;

					AlertDetailsForm form = new AlertDetailsForm(alert);
					form.ShowDialog(this);
				}
			}
		}

		private void DocumentAlertList_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e) {
			if(m_bPrivilegeUser) {
				switch(e.Button) {
					case System.Windows.Forms.MouseButtons.Right:
						var item = DocumentAlertList.GetItemAt(e.X, e.Y);
						if(item != null) {
							// The copy-value item only copies from the field tab, so it is
							// disabled before the menu opens over alerts. This method does not
							// enable it again.
							copyValueToolStripMenuItem.Enabled = false;
							_contextMenuStrip.Show(DocumentAlertList.PointToScreen(e.Location));
						}
						break;

					default:
						break;
				}
			}
		}

		/// <summary>
		/// Sets the authentication sensitivity level and updates the menu.
		/// </summary>
		/// <param name="sender">The sender (one of the menu items).</param>
		/// <param name="e">Event arguments.</param>
		private void menuItemAuthenticationSensitivity_Click(object sender, EventArgs e) {
			// Only the clicked item ends up checked, and the session sensitivity is set to match
			// it. A MenuItem sender that is none of the four items clears all four checks and
			// leaves the session unchanged.
			if(sender is System.Windows.Forms.MenuItem) {
				menuItemAuthenticationSensitivityHigh.Checked = (sender as System.Windows.Forms.MenuItem) == menuItemAuthenticationSensitivityHigh;
				menuItemAuthenticationSensitivityNormal.Checked = (sender as System.Windows.Forms.MenuItem) == menuItemAuthenticationSensitivityNormal;
				menuItemAuthenticationSensitivityLow.Checked = (sender as System.Windows.Forms.MenuItem) == menuItemAuthenticationSensitivityLow;
				menuItemAuthenticationSensitivityVeryLow.Checked = (sender as System.Windows.Forms.MenuItem) == menuItemAuthenticationSensitivityVeryLow;

				if((sender as System.Windows.Forms.MenuItem) == menuItemAuthenticationSensitivityHigh) Session.AuthenticationSensitivity = AuthenticationSensitivityType.High;
				else if((sender as System.Windows.Forms.MenuItem) == menuItemAuthenticationSensitivityNormal) Session.AuthenticationSensitivity = AuthenticationSensitivityType.Normal;
				else if((sender as System.Windows.Forms.MenuItem) == menuItemAuthenticationSensitivityLow) Session.AuthenticationSensitivity = AuthenticationSensitivityType.Low;
				else if((sender as System.Windows.Forms.MenuItem) == menuItemAuthenticationSensitivityVeryLow) Session.AuthenticationSensitivity = AuthenticationSensitivityType.VeryLow;
			}
		}

		/// <summary>
		/// Gives Ctrl+T to the trigger item whose Name matches and removes the shortcut from all
		/// the others. At most one item holds it, and an unmatched name leaves none.
		/// </summary>
		private void SetTriggerReader(string name) {
			foreach(MenuItem item in MenuServiceTriggerNow.MenuItems) {
				item.Shortcut = (item.Name == name ? Shortcut.CtrlT : Shortcut.None);
			}
		}

		private void ClearEventsButton_Click(object sender, EventArgs e) {
			EventsTextBox.Text = string.Empty;
		}

		private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e) {
			// restore window if coordinates no longer valid
			SetWindowState();
		}

		/// <summary>
		/// After the first run, the saved location is used only when some screen's working area
		/// contains it. Only the top-left point is tested; otherwise the form is centred. The saved
		/// window state is then applied. On the first run, Windows picks the location and no saved
		/// state is applied.
		/// </summary>
		private void SetWindowState() {
			if(Settings.Default.IsFirstRun) {
				StartPosition = FormStartPosition.WindowsDefaultLocation;
			} else {
				bool inRange = false;
				Point position = Settings.Default.WindowLocation;

				// Need to make sure we can see the title bar otherwise it will look as though the program is not running
				// so find out if the window lies within a drawable area if so restore to user settings, if not revert back
				// to default start up position
				// NB/ Windows supports up to 4 attached monitors (5 if the laptop screen is being used)
				foreach(Screen screen in Screen.AllScreens) {
					if(screen.WorkingArea.Contains(position)) {
						inRange = true;
						break;
					}
				}

				if(inRange) // restore saved settings
				{
					this.DesktopLocation = position;
				} else // revert back to centre screen
				{
					this.DesktopLocation = Point.Empty;
					this.StartPosition = FormStartPosition.CenterScreen;
				}

				WindowState = Settings.Default.WindowState;
			}
		}

		private void ViewFieldKeepTogetherMenuItem_Click(object sender, EventArgs e) {
			// Toggles the check mark, then redisplays the current document's fields so the new
			// keep-together choice takes effect.
			this.ViewFieldKeepTogetherMenuItem.Checked = !this.ViewFieldKeepTogetherMenuItem.Checked;
			DisplayFields(Session.CurrentDocument);
		}

		/// <summary>
		/// Copies from the control on the visible tab. On any other tab, nothing is copied.
		/// </summary>
		private void CopyToolStripMenuItem_Click(object sender, EventArgs e) {
			var current = this.tabControl1.SelectedTab;

			if(current == FieldTab) {
				ClipListViewSelectedItem(DocumentFieldList);
			} else if(current == AlertTab) {
				ClipListViewSelectedItem(DocumentAlertList);
			} else if (current == DocumentInfoTab) {
				ClipTreeViewSelectedNode(DocumentInfoTree);
			} else if(current == RegionTab) {
				ClipTreeViewSelectedNode(DocumentRegionTree);
			}
		}

		/// <summary>
		/// Copies only the first selected item. Its text and subitem texts are joined with tabs and
		/// the trailing tab is removed, so the texts Sex and M become Sex, a tab, then M.
		/// </summary>
		private void ClipListViewSelectedItem(System.Windows.Forms.ListView list) {
			if(list.SelectedItems.Count > 0) {
				var item = list.SelectedItems[0];

				if(item != null) {
					string s = "";
					foreach(System.Windows.Forms.ListViewItem.ListViewSubItem subitem in item.SubItems) {
						s += subitem.Text + "\t";
					}

					s = s.TrimEnd('\t');

					System.Windows.Forms.Clipboard.Clear();
					System.Windows.Forms.Clipboard.SetText(s);
				}
			}
		}

		private void ClipTreeViewSelectedNode(System.Windows.Forms.TreeView tree) {
			var node = tree.SelectedNode;

			if(node != null) {
				string s = node.Text;
				System.Windows.Forms.Clipboard.Clear();
				System.Windows.Forms.Clipboard.SetText(s);
			}
		}

		/// <summary>
		/// Copies only the second column, which holds the value, and only when the field tab is
		/// shown.
		/// </summary>
		private void CopyValueToolStripMenuItem_Click(object sender, EventArgs e) {
			var current = this.tabControl1.SelectedTab;

			if(current == FieldTab) {
				if(DocumentFieldList.SelectedItems.Count > 0) {
					var item = DocumentFieldList.SelectedItems[0];

					if(item != null && item.SubItems.Count > 1) {
						var value = item.SubItems[1].Text;

						System.Windows.Forms.Clipboard.Clear();
						System.Windows.Forms.Clipboard.SetText(value);
					}
				}
			}
		}

		private void ExportToolStripMenuItem_Click(object sender, EventArgs e) {
			ExportTabData(string.Empty);
		}

		/// <summary>
		/// An empty filename opens a save dialog, and cancelling it returns false. A filename
		/// passed in skips the dialog. The export then goes to the control on the visible tab, and
		/// other tabs report an error and return false.
		/// </summary>
		public bool ExportTabData(string filename) {
			if(string.IsNullOrEmpty(filename)) {
				System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();

				sfd.Title = "Export Document Data";
				sfd.FileName = "Document.csv";
				sfd.Filter = "CSV Files (*.csv)|*.csv";

				if(sfd.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
					filename = sfd.FileName;
				}

				if(string.IsNullOrEmpty(filename)) return false;
			}

			var current = this.tabControl1.SelectedTab;

			if(current == FieldTab) {
				return ExportListViewItems(DocumentFieldList, filename);
			} else if(current == AlertTab) {
				return ExportListViewItems(DocumentAlertList, filename);
			} else if(current == DocumentInfoTab) {
				return ExportTreeViewNodes(DocumentInfoTree, filename);
			} else if(current == RegionTab) {
				return ExportTreeViewNodes(DocumentRegionTree, filename);
			} else {
				System.Windows.Forms.MessageBox.Show("Export failed, not implemented for this tab.", this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				return false;
			}
		}

		/// <summary>
		/// Writes one CSV line per item, in list order, replacing any existing file. If the list
		/// has a small image list, the first field is a status word taken from the item's image
		/// index and subitem 0 is skipped. Otherwise every subitem is written. An empty list shows
		/// an error and returns false.
		/// </summary>
		private bool ExportListViewItems(System.Windows.Forms.ListView list, string filename) {
			bool bSuccess = true;

			if(list.Items.Count == 0) {
				System.Windows.Forms.MessageBox.Show("Export failed, no data.", this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				bSuccess = false;
			} else {
				try {
					this.Cursor = Cursors.WaitCursor;

					using(var fs = System.IO.File.Open(filename, FileMode.Create)) {
						StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);

						foreach(System.Windows.Forms.ListViewItem item in list.Items) {
							string s = "";
							int index = 0;

							if(list.SmallImageList != null) {
								// Image indices map to status words; for example, an item showing
								// the fail icon starts its line with Fail and a comma. An unknown
								// index leaves the first field empty.
								if(item.ImageIndex == this.m_SkippedIndex) {
									s += "Skipped,";
								} else if(item.ImageIndex == this.m_PassIndex) {
									s += "Pass,";
								} else if(item.ImageIndex == this.m_CautionIndex) {
									s += "Caution,";
								} else if(item.ImageIndex == this.m_AttentionIndex) {
									s += "Attention,";
								} else if(item.ImageIndex == this.m_FailIndex) {
									s += "Fail,";
								} else {
									s += ",";
								}

								// Skips subitem 0, the item's own text, because the status word
								// takes its place in the line.
								index = 1;
							}

							foreach(System.Windows.Forms.ListViewItem.ListViewSubItem subitem in item.SubItems) {
								var st = subitem.Text;

								if(item.SubItems.IndexOf(subitem) >= index) {
									// Quote the field if it contains a comma.
									var col = new StringBuilder();
									// Only text containing a comma is wrapped in double quotes.
									// All other text is written as it is.
									if(st.Contains(',')) {
										col.Append(string.Format("\"{0}\",", st));
									}
									else {
										col.Append(string.Format("{0},", st));
									}

									s += col;
								}
							}

							// Trailing commas are trimmed, so empty fields at the end of a row
							// disappear as well; for example, Pass,abc,, is written as Pass,abc.
							s = s.TrimEnd(',');

							sw.WriteLine(s);
						}

						// Closing the writer flushes the buffered text into the file before the
						// using block disposes the stream.
						sw.Close();
					}

					System.Windows.Forms.MessageBox.Show("Export successfully completed.", this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
				} catch(Exception e) {
					// Any error is shown with its message and the method returns false. The
					// finally block restores the cursor whether the export succeeded or failed.
					System.Windows.Forms.MessageBox.Show(this, e.Message, this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					bSuccess = false;
				} finally {
					this.Cursor = Cursors.Default;
				}
			}

			return bSuccess;
		}
		#endregion
	}
}
