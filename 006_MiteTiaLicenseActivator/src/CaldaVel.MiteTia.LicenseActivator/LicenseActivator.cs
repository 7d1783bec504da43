using CaldaVel.MiteTia.Platform;
using CaldaVel.MiteTia.SDK;
using CaldaVel.Common;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace CaldaVel.MiteTia.LicenseActivator
{
    partial class LicenseActivator : Form
    {
        /// <summary>
        /// Icon choices for the status bar; SetStatusBarMessage maps each value to an icon
        /// resource, and None, like any value it does not list, clears the icon.
        /// </summary>
        private enum StatusBarIcons
        {
            None,
            Information,
            Question,
            Warning,
            Error
        }

        /// <summary>
        /// Default file name offered by the open dialog in ActivateManualInstallLicense; {0} is the
        /// localized file-name resource and {1} the computer name, so the name depends on the
        /// machine it runs on.
        /// </summary>
        private static readonly string _activatedLicenseFileName = "License_{0}_{1}.dlsc";
        /// <summary>
        /// Default file name offered by the save dialog in ActivateManualCreateRequest, with the
        /// same two placeholders as the activated-license name.
        /// </summary>
        private static readonly string _requestedLicenseFileName = "Request_{0}_{1}.dlsc";
        /// <summary>
        /// Inserted as the {0} argument into the MessageLabel format resources in RefreshMessage.
        /// </summary>
        private static readonly string _productName = "MiteTia";

        /// <summary>
        /// Support name from settings, falling back to a built-in name when the setting is null,
        /// empty or whitespace only.
        /// </summary>
        private readonly string m_TechnicalSupportName = String.IsNullOrWhiteSpace(SystemSettings.Default.TechnicalSupportName) ? @"Valridex Technical Support" : SystemSettings.Default.TechnicalSupportName;
        /// <summary>
        /// Chosen in three steps: the configured contact message if it is not blank; otherwise
        /// "Please contact" followed by the configured support name if that is set; otherwise a
        /// fixed default. For example, a blank message with the name set to "Help Desk" gives
        /// "Please contact Help Desk". It is used in the activation and deactivation failure
        /// dialogs and in the Disabled status text.
        /// </summary>
        private readonly string m_TechnicalSupportPleaseContactMessage = String.IsNullOrWhiteSpace(SystemSettings.Default.TechnicalSupportPleaseContactMessage) ? (String.IsNullOrWhiteSpace(SystemSettings.Default.TechnicalSupportName) ? @"Please contact Valridex Technical Support" : String.Format(@"Please contact {0}", SystemSettings.Default.TechnicalSupportName)) : SystemSettings.Default.TechnicalSupportPleaseContactMessage;

        /// <summary>
        /// Icon most recently chosen by SetStatusBarMessage; IconDisplayTimer_Tick switches the
        /// status bar between this icon and no icon to make it blink.
        /// </summary>
        private Icon _currentStatusBarIcon;
        /// <summary>
        /// Class of the key currently in the text box, which need not be the installed license.
        /// None means there is no valid key, and EnableControls then disables every activation
        /// option. It starts as the installed class and is replaced each time the key reaches full
        /// length.
        /// </summary>
        private LicenseClass _licenseClass;

        /// <summary>
        /// Number of blink ticks since the timer was last started from zero; it is reset to 0 when
        /// the blink sequence ends.
        /// </summary>
        private int _timerDisplayTicks;

        /// <summary>
        /// Reads the installed license class before building the controls, because Initialize and
        /// EnableControls rely on _licenseClass being set.
        /// </summary>
        public LicenseActivator()
        {
            _licenseClass = SoftwareLicense.Class;
            try
            {
                InitializeComponent();
                Initialize();
            }
            catch (Exception ex)
            {
                // Any failure during setup is fatal: it is shown, logged, and the process ends.
                // Application.Exit is used when a message loop is running; otherwise
                // Environment.Exit(1) ends the process with a non-zero exit code.
                MessageBox.Show(this, ex.Message, Properties.Resources.Application_Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Log.Error(ex);
                if (Application.MessageLoop)
                {
                    Application.Exit();
                }
                else
                {
                    Environment.Exit(1);
                }
            }
        }

        /// <summary>
        /// Sends the click to the activation path that matches the radio buttons. Automatic takes
        /// precedence over the manual sub-options, and nothing runs if Manual is selected with
        /// neither sub-option checked. Any exception from a path is reported here, so the paths
        /// themselves do not catch activation errors.
        /// </summary>
        private void ActivateButton_Click(object sender, EventArgs e)
        {
            // The wait cursor stays for the whole activation, including the dialogs it shows, and
            // the finally block restores it even when activation fails.
            Cursor = Cursors.WaitCursor;
            try
            {
                if (AutomaticRadioButton.Checked)
                {
                    Log.Debug("ActivateButton_Click - Call ActivateAutomatic , User request.");
                    ActivateAutomatic();
                }
                else if (CreateRequestRadioButton.Checked)
                {
                    Log.Debug("ActivateButton_Click - ActivateManualCreateRequest , User request.");
                    ActivateManualCreateRequest();
                }
                else if (InstallLicenseRadioButton.Checked)
                {
                    Log.Debug("ActivateButton_Click - ActivateManualInstallLicense , User request.");
                    ActivateManualInstallLicense();
                }

            }
            catch (Exception ex)
            {
                // After a failure the status depends on whether a license is still installed: with
                // no license it shows an error, and if an earlier license remains it shows a
                // warning instead.
                if (SoftwareLicense.Class == LicenseClass.None)
                {
                    SetStatusBarMessage(Properties.Resources.LicenseActivator_StatusBar_LicenseActivationFailed, StatusBarIcons.Error);
                }
                else
                {
                    SetStatusBarMessage(Properties.Resources.LicenseActivator_StatusBar_LicenseActivationFailedExisting, StatusBarIcons.Warning);
                }

                // Reports the inner exception when there is one. An entry keyed "result" in its
                // Data dictionary is preferred over the exception message. The format receives the
                // message as {0}, a newline as {1} and the support contact text as {2}.
                Exception innerException = ex.InnerException != null ? ex.InnerException : ex;
                string message = innerException.Data.Contains(@"result") ? innerException.Data[@"result"].ToString() : innerException.Message;

                string text = String.Format(Properties.Resources.MessageBox_ActivationFailedFormat, message, Environment.NewLine, m_TechnicalSupportPleaseContactMessage);

                Log.Error(ex);
                MessageBox.Show(this, text, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor = Cursors.Default;
            }

        }

        /// <summary>
        /// Changing the activation channel changes which inputs are valid, so the controls are
        /// recalculated and any earlier status message is cleared.
        /// </summary>
        private void AutomaticRadioButton_Click(object sender, EventArgs e)
        {
            EnableControls();
            SetStatusBarMessage(string.Empty, StatusBarIcons.None);
        }

        /// <summary>
        /// Hides the read-only label that shows the key and opens the text box for editing. The
        /// button stays disabled until RefreshLicenseInfo re-enables it after a successful
        /// activation.
        /// </summary>
        private void ChangeLicenseKeyButton_Click(object sender, EventArgs e)
        {
            LicenseKeyLabel.Visible = false;
            LicenseKeyTextBox.Enabled = true;
            LicenseKeyTextBox.Select();

            ChangeLicenseKeyButton.Enabled = false;

            SetStatusBarMessage(string.Empty, StatusBarIcons.None);
        }

        /// <summary>
        /// Asks for confirmation and then deactivates the installed license. In internet mode, if
        /// no connection is detected, the user is asked a second time whether to go ahead anyway,
        /// and answering No stops the process. Errors are shown with the same pattern of inner
        /// exception and "result" entry that ActivateButton_Click uses.
        /// </summary>
        private void DeactivateButton_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                DialogResult result = MessageBox.Show(this, Properties.Resources.MessageBox_DeactivateLicense, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    bool proceed = true;
                    // The connection check runs only in internet mode; license-server mode goes
                    // ahead without it.
                    if (InternetRadioButton.Checked && !SoftwareLicense.GetIsInternetAvailable())
                    {
                        Log.Warning(@"Internet connection is unavailable");
                        result = MessageBox.Show(this, Properties.Resources.MessageBox_NoInternetConnection, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (result == DialogResult.No)
                        {
                            proceed = false;
                        }
                    }

                    if (proceed)
                    {
                        SetStatusBarMessage(Properties.Resources.LicenseActivator_StatusBar_DeactivatingLicense, StatusBarIcons.Information);

                        bool deactivatedOnWeb;
                        // The server address is passed only in license-server mode and null
                        // otherwise. deactivatedOnWeb is shown to the user only in license-server
                        // mode.
                        SoftwareLicense.Deactivate(LicenseServerRadioButton.Checked ? LicenseServerTextBox.Text : null, out deactivatedOnWeb);

                        Log.Debug("DeactivateButton_Click - Deactivating the key by user request : {0}", LicenseServerTextBox.Text);

                        if (LicenseServerRadioButton.Checked && deactivatedOnWeb)
                        {
                            MessageBox.Show(this, Properties.Resources.MessageBox_DeactivationLicenseServerInternetDeactivated, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }

                        // Refreshes the labels, status and controls here instead of calling
                        // RefreshLicenseInfo, so the key label and the key stored in the registry
                        // are left unchanged.
                        RefreshMessage();
                        SetStatusBarMessage(Properties.Resources.LicenseActivator_StatusBar_LicenseDeactivationComplete, StatusBarIcons.Information);
                        EnableControls();
                    }
                }
            }
            catch (Exception ex)
            {
                // Same choice between error and warning as in activation: a warning means some
                // license is still installed after the failed attempt.
                if (SoftwareLicense.Class == LicenseClass.None)
                {
                    SetStatusBarMessage(Properties.Resources.LicenseActivator_StatusBar_LicenseDeactivationFailed, StatusBarIcons.Error);
                }
                else
                {
                    SetStatusBarMessage(Properties.Resources.LicenseActivator_StatusBar_LicenseDeactivationFailedExisting, StatusBarIcons.Warning);
                }

                // Uses the same message extraction as ActivateButton_Click; the format arguments
                // are the message, a newline and the contact text.
                Exception innerException = ex.InnerException != null ? ex.InnerException : ex;
                string message = innerException.Data.Contains(@"result") ? innerException.Data[@"result"].ToString() : innerException.Message;
                string text = String.Format(Properties.Resources.MessageBox_DeactivationFailedFormat, message, Environment.NewLine, m_TechnicalSupportPleaseContactMessage);

                MessageBox.Show(this, text, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Runs every 500 ms once SetStatusBarMessage starts the timer. Starting from 0, ticks 1
        /// through 6 raise the count to 1..6, so the icon is hidden on odd counts and shown on even
        /// ones. On the seventh tick the count is already 6, so the timer stops and resets the
        /// count to 0, which is even and leaves the icon shown. The result is three blinks over
        /// about 3.5 seconds. A new message that arrives mid-blink continues from the current
        /// count.
        /// </summary>
        private void IconDisplayTimer_Tick(object sender, EventArgs e)
        {
            if (_timerDisplayTicks >= 6)
            {
                IconDisplayTimer.Stop();
                _timerDisplayTicks = 0;
            }
            else
            {
                _timerDisplayTicks++;
            }

            // An even count shows the current icon and an odd count shows none; when the current
            // icon is null, nothing appears in either case.
            FormStatusBar.Panels[0].Icon = (_timerDisplayTicks % 2 == 0) ? _currentStatusBarIcon : null;
        }

        /// <summary>
        /// Shows the license information dialog modally over this form and disposes it when it
        /// closes.
        /// </summary>
        private void InformationButton_Click(object sender, EventArgs e)
        {
            using (LicenseInformation licenseInformationDialog = new LicenseInformation())
            {
                licenseInformationDialog.ShowDialog(this);
            }
        }

        private void InternetRadioButton_Click(object sender, EventArgs e)
        {
            EnableControls();
            SetStatusBarMessage(string.Empty, StatusBarIcons.None);
        }

        /// <summary>
        /// Closes the log when the form closes, so any logging after this point would go to a
        /// closed log.
        /// </summary>
        private void LicenseActivator_FormClosing(object sender, FormClosingEventArgs e)
        {
            Log.Close();
        }

        /// <summary>
        /// Rejects every character that is neither a control character nor a letter or digit, so
        /// typed dashes are dropped while Backspace and similar keys still work. Dashes are
        /// inserted only by LicenseKeyTextBox_TextChanged.
        /// </summary>
        private void LicenseKeyTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsControl(e.KeyChar) && !Char.IsLetterOrDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The designer sets ShortcutsEnabled to false on this box, so the built-in clipboard
        /// shortcuts do not work; this handler provides Ctrl+A, C, V, X and Z itself on key
        /// release. Pasted text skips the KeyPress filter, but TextChanged removes any character
        /// that is not a letter or digit.
        /// </summary>
        private void LicenseKeyTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Control)
            {
                switch (e.KeyCode)
                {
                    case Keys.A:
                        {
                            LicenseKeyTextBox.SelectAll();
                            break;
                        }
                    case Keys.C:
                        {
                            LicenseKeyTextBox.Copy();
                            break;
                        }
                    case Keys.V:
                        {
                            LicenseKeyTextBox.Paste();
                            break;
                        }
                    case Keys.X:
                        {
                            LicenseKeyTextBox.Cut();
                            break;
                        }
                    case Keys.Z:
                        {
                            // TextBox.Undo switches back and forth between two states, so clearing
                            // the undo buffer makes a second Ctrl+Z do nothing instead of redoing
                            // the change.
                            LicenseKeyTextBox.Undo();
                            LicenseKeyTextBox.ClearUndo();
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Rebuilds the key from the current text: dashes are removed, only letters and digits are
        /// kept, a dash is added after every fifth character, and the loop stops once the built
        /// text reaches MaxLength. The casing is already upper because the designer sets
        /// CharacterCasing. For example, typing "abcde12345" gives "ABCDE-12345-", which is trimmed
        /// to "ABCDE-12345".
        /// </summary>
        private void LicenseKeyTextBox_TextChanged(object sender, EventArgs e)
        {
            StringBuilder licenseKey = new StringBuilder();
            string currentLicenseKey = LicenseKeyTextBox.Text.Replace(@"-", String.Empty);
            int keyCount = 0;
            foreach (char c in currentLicenseKey.ToCharArray())
            {
                if (Char.IsLetterOrDigit(c))
                {
                    licenseKey.Append(c);
                    keyCount++;
                    if (keyCount % 5 == 0)
                    {
                        licenseKey.Append('-');
                    }
                    if (licenseKey.Length >= LicenseKeyTextBox.MaxLength)
                    {
                        break;
                    }
                }
            }

            // The caret position is read before the text is replaced, and whether it was at the
            // end is judged against the old text.
            int currentCursortIndex = LicenseKeyTextBox.SelectionStart;
            bool isAtEndOfText = (currentCursortIndex == LicenseKeyTextBox.Text.Length);

            // The handler is detached so that assigning the reformatted text does not raise
            // TextChanged again and start the handler over.
            LicenseKeyTextBox.TextChanged -= LicenseKeyTextBox_TextChanged;
            LicenseKeyTextBox.Text = licenseKey.ToString().TrimEnd('-');
            LicenseKeyTextBox.TextChanged += LicenseKeyTextBox_TextChanged;

            // Replacing the text can move the caret to the start. When that happens it is put back
            // at the end if it was at the end before, and otherwise at its old index, which does
            // not account for dashes that were added or removed.
            if (LicenseKeyTextBox.SelectionStart == 0)
            {
                LicenseKeyTextBox.SelectionStart = (isAtEndOfText) ? LicenseKeyTextBox.Text.Length : currentCursortIndex;
            }

            // The key is validated only once it reaches MaxLength. The class it returns drives
            // EnableControls and chooses the branch in ActivateAutomatic, and the status bar
            // reports whether the key is valid or invalid.
            if (LicenseKeyTextBox.Text.Length == LicenseKeyTextBox.MaxLength)
            {
                _licenseClass = SoftwareLicense.ValidateLicenseKey(LicenseKeyTextBox.Text);
                if (_licenseClass != LicenseClass.None)
                {
                    SetStatusBarMessage(Properties.Resources.LicenseActivator_StatusBar_ValidLicenseKey, StatusBarIcons.Information);
                }
                else
                {
                    SetStatusBarMessage(Properties.Resources.LicenseActivator_StatusBar_InvalidLicenseKey, StatusBarIcons.Warning);
                }
                EnableControls();
            }
            else
            {
                // Any key shorter than the full length counts as no key, so the activation options
                // are disabled until the key is complete.
                _licenseClass = LicenseClass.None;
                EnableControls();
                SetStatusBarMessage(string.Empty, StatusBarIcons.None);
            }
        }

        /// <summary>
        /// Switching to license-server mode opens the server text box for editing and makes
        /// activation depend on it not being empty.
        /// </summary>
        private void LicenseServerRadioButton_Click(object sender, EventArgs e)
        {
            EnableControls();
            SetStatusBarMessage(string.Empty, StatusBarIcons.None);
        }

        /// <summary>
        /// Provides the same clipboard and undo shortcuts as LicenseKeyTextBox_KeyUp, because this
        /// box also has ShortcutsEnabled set to false.
        /// </summary>
        private void LicenseServerTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Control)
            {
                switch (e.KeyCode)
                {
                    case Keys.A:
                        {
                            LicenseServerTextBox.SelectAll();
                            break;
                        }
                    case Keys.C:
                        {
                            LicenseServerTextBox.Copy();
                            break;
                        }
                    case Keys.V:
                        {
                            LicenseServerTextBox.Paste();
                            break;
                        }
                    case Keys.X:
                        {
                            LicenseServerTextBox.Cut();
                            break;
                        }
                    case Keys.Z:
                        {
                            LicenseServerTextBox.Undo();
                            LicenseServerTextBox.ClearUndo();
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Copies the server text to the label that EnableControls shows when the text box is not
        /// editable. The controls are then recalculated, because Activate, Deactivate and Verify
        /// depend on the server text not being empty.
        /// </summary>
        private void LicenseServerTextBox_TextChanged(object sender, EventArgs e)
        {
            LicenseServerLabel.Text = LicenseServerTextBox.Text;
            EnableControls();
        }

        /// <summary>
        /// Choosing between creating a request and installing a license changes no enabled state,
        /// so this handler only clears the status.
        /// </summary>
        private void ManualOptionRadioButton_Click(object sender, EventArgs e)
        {
            SetStatusBarMessage(string.Empty, StatusBarIcons.None);
        }

        private void ManualRadioButton_Click(object sender, EventArgs e)
        {
            EnableControls();
            SetStatusBarMessage(string.Empty, StatusBarIcons.None);
        }

        /// <summary>
        /// Reports in a message box whether the server named in the text box answers the
        /// verification check.
        /// </summary>
        private void VerifyLicenseServerButton_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            if (SoftwareLicense.VerifyLicenseServer(LicenseServerTextBox.Text))
            {
                MessageBox.Show(this, Properties.Resources.MessageBox_LicenseServerAvailable, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(this, Properties.Resources.MessageBox_LicenseServerNotAvailable, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Activates according to the class of the entered key. Document keys activate over the
        /// internet or through the license server, Volume keys are handed to the VolumeLicense
        /// dialog, and keys of any other class do nothing. Exceptions from SoftwareLicense.Activate
        /// propagate to ActivateButton_Click.
        /// </summary>
        private void ActivateAutomatic()
        {
            switch (_licenseClass)
            {
                case LicenseClass.Document:
                    {
                        bool proceedActivation = true;
                        // Internet mode: if no connection is detected, the user may cancel, and
                        // cancelling skips both deactivation and activation.
                        if (InternetRadioButton.Checked)
                        {
                            if (!SoftwareLicense.GetIsInternetAvailable())
                            {
                                Log.Warning(@"Internet connection is unavailable");
                                DialogResult result = MessageBox.Show(this, Properties.Resources.MessageBox_NoInternetConnection, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                if (result == DialogResult.No)
                                {
                                    proceedActivation = false;
                                }
                            }

                            if (proceedActivation)
                            {
                                Log.Debug("ActivateAutomatic - InternetRadioButton is Checked ,  DeactivatePreviousLicense only on key Change.");
                                // Any different key installed earlier is deactivated before the
                                // new one is activated; see DeactivatePreviousLicense.
                                DeactivatePreviousLicense();

                                SetStatusBarMessage(Properties.Resources.LicenseActivator_StatusBar_ActivatingLicense, StatusBarIcons.Information);

                                SoftwareLicense.Activate(LicenseKeyTextBox.Text);
                                try
                                {
                                    // After activation a session is opened to check the platform,
                                    // and the service is restarted unless it is Running or
                                    // GoingRunning. Every error from this step is swallowed, so
                                    // the activation result stands either way.
                                    var session = new MiteTiaSession();
                                    session.Open();
                                    if (session.PlatformStatus != PlatformState.Running && session.PlatformStatus != PlatformState.GoingRunning)
                                        session.RestartService();
                                    session.Close();
                                    session.Dispose();
                                }
                                catch { }
                                RefreshLicenseInfo();
                            }
                        }
                        else
                        {
                            Log.Debug("ActivateAutomatic - InternetRadioButton is not Checked,  DeactivatePreviousLicense only on key Change.");
                            DeactivatePreviousLicense();

                            bool activatedOnWeb;
                            // License-server mode does not check for an internet connection;
                            // activatedOnWeb tells whether the activation also took place on the
                            // web, and the user is informed if it did.
                            SoftwareLicense.Activate(LicenseKeyTextBox.Text, LicenseServerTextBox.Text, out activatedOnWeb);
                            try
                            {
                                var session = new MiteTiaSession();
                                session.Open();
                                if (session.PlatformStatus != PlatformState.Running && session.PlatformStatus != PlatformState.GoingRunning)
                                    session.RestartService();
                                session.Close();
                                session.Dispose();
                            }
                            catch { }
                            if (activatedOnWeb)
                            {
                                MessageBox.Show(this, Properties.Resources.MessageBox_ActivationLicenseServerInternetActivated, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            RefreshLicenseInfo();
                        }
                        break;
                    }
                case LicenseClass.Volume:
                    {
                        SetStatusBarMessage(Properties.Resources.LicenseActivator_StatusBar_ActivatingVolumeLicense, StatusBarIcons.Information);
                        // The VolumeLicense dialog receives the key and carries out the
                        // activation. OK refreshes the license display; any other result only
                        // clears the status.
                        VolumeLicense volumeLicenseDialog = new VolumeLicense(LicenseKeyTextBox.Text);
                        if (volumeLicenseDialog.ShowDialog(this) == DialogResult.OK)
                        {
                            RefreshLicenseInfo();
                        }
                        else
                        {
                            SetStatusBarMessage(string.Empty, StatusBarIcons.None);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Creates an activation request for the entered key and offers to save it as XML. A null
        /// request means no request is needed because the license is already activated, so the user
        /// is told and the display is refreshed. Cancelling the save dialog still runs the check on
        /// the license type below.
        /// </summary>
        private void ActivateManualCreateRequest()
        {
            SetStatusBarMessage(Properties.Resources.LicenseActivator_StatusBar_CreatingActivationRequest, StatusBarIcons.Information);

            Log.Debug("ActivateManualCreateRequest - Call CreateActivationRequest , User request.");

            XmlDocument request = SoftwareLicense.CreateActivationRequest(LicenseKeyTextBox.Text);
            if (request != null)
            {
                using (SaveFileDialog saveFileDialog = new SaveFileDialog())
                {
                    saveFileDialog.Title = Properties.Resources.FileDialog_SaveTemporaryLicense;
                    saveFileDialog.Filter = Properties.Resources.FileDialog_LicenseFileFilter;
                    // The default name uses the request format, with the file-name resource and
                    // this computer's name.
                    saveFileDialog.FileName = string.Format(_requestedLicenseFileName, Properties.Resources.FileDialog_LicenseFileName, SystemInformation.ComputerName);
                    saveFileDialog.FilterIndex = 1;
                    saveFileDialog.CheckPathExists = true;

                    if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        using (Stream stream = saveFileDialog.OpenFile())
                        {
                            request.Save(stream);
                            MessageBox.Show(this, string.Format(Properties.Resources.MessageBox_ActivationRequestCreated, saveFileDialog.FileName), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }

                // When SoftwareLicense reports a Temporary type at this point, the labels are
                // refreshed to show it; otherwise the status is only cleared.
                if (SoftwareLicense.Type == LicenseType.Temporary)
                {
                    RefreshLicenseInfo();
                }
                else
                {
                    SetStatusBarMessage(string.Empty, StatusBarIcons.None);
                }
            }
            else
            {
                MessageBox.Show(this, Properties.Resources.MessageBox_ActivationRequestLicenseActivated, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                RefreshLicenseInfo();
            }
        }

        /// <summary>
        /// Lets the user pick a license file and activates the entered key from the stream that
        /// OpenFile returns. The key installed earlier is deactivated first when it differs, and
        /// the platform service is then checked and restarted in the same way as in
        /// ActivateAutomatic. Cancelling the dialog does nothing.
        /// </summary>
        private void ActivateManualInstallLicense()
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Title = Properties.Resources.FileDialog_OpenLicense;
                openFileDialog.Filter = Properties.Resources.FileDialog_LicenseFileFilter;
                openFileDialog.FileName = string.Format(_activatedLicenseFileName, Properties.Resources.FileDialog_LicenseFileName, SystemInformation.ComputerName);
                openFileDialog.FilterIndex = 1;
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // Processes pending window messages so the form can repaint after the file
                    // dialog closes and before the activation, which can block.
                    Application.DoEvents();

                    Log.Debug("ActivateManualInstallLicense - DeactivatePreviousLicense only on key Change.");
                    DeactivatePreviousLicense();

                    SoftwareLicense.Activate(LicenseKeyTextBox.Text, openFileDialog.OpenFile());
                    try
                    {
                        var session = new MiteTiaSession();
                        session.Open();
                        if (session.PlatformStatus != PlatformState.Running && session.PlatformStatus != PlatformState.GoingRunning)
                            session.RestartService();
                        session.Close();
                        session.Dispose();
                    }
                    catch { }
                    RefreshLicenseInfo();
                }
            }
        }

        /// <summary>
        /// Deactivates the installed key only when one exists and the entered key differs from it,
        /// so activating the same key again does not deactivate it. Every error is swallowed so
        /// that the new activation still goes ahead.
        /// </summary>
        private void DeactivatePreviousLicense()
        {
            try
            {
                //we only deactivate on change
                if (!string.IsNullOrEmpty(SoftwareLicense.Key) && (LicenseKeyTextBox.Text != SoftwareLicense.Key))
                {
                    Log.Debug("DeactivatePreviousLicense - Deactivating License key Change.");
                    bool deactivatedOnWeb;
                    SoftwareLicense.Deactivate(SoftwareLicense.Key, out deactivatedOnWeb);
                }
            }
            catch { }
        }

        /// <summary>
        /// Sets enabled and visible states from _licenseClass and the radio buttons. With no valid
        /// key, everything is disabled. A Document key allows automatic or manual activation, each
        /// with its own sub-options. Any other valid class allows only automatic activation.
        /// Deactivate is offered only in automatic mode and only when the entered key equals the
        /// installed key.
        /// </summary>
        private void EnableControls()
        {
            if (_licenseClass != LicenseClass.None)
            {
                AutomaticRadioButton.Enabled = true;
                ManualRadioButton.Enabled = true;

                if (_licenseClass == LicenseClass.Document)
                {
                    if (AutomaticRadioButton.Checked)
                    {
                        InternetRadioButton.Enabled = true;
                        LicenseServerRadioButton.Enabled = true;
                        if (InternetRadioButton.Checked)
                        {
                            // In internet mode the server address is shown read-only through the
                            // label, and it cannot be edited or verified.
                            LicenseServerLabel.Visible = true;
                            LicenseServerTextBox.Enabled = false;
                            VerifyLicenseServerButton.Enabled = false;
                        }
                        else
                        {
                            LicenseServerLabel.Visible = false;
                            LicenseServerTextBox.Enabled = true;
                            // Verify needs some server text; whether the address is reachable is
                            // checked only when the button is clicked.
                            VerifyLicenseServerButton.Enabled = (LicenseServerTextBox.Text.Length > 0);
                        }

                        CreateRequestRadioButton.Enabled = false;
                        InstallLicenseRadioButton.Enabled = false;
                    }
                    else
                    {
                        InternetRadioButton.Enabled = false;
                        LicenseServerRadioButton.Enabled = false;
                        LicenseServerLabel.Visible = true;
                        LicenseServerTextBox.Enabled = false;
                        VerifyLicenseServerButton.Enabled = false;

                        CreateRequestRadioButton.Enabled = true;
                        InstallLicenseRadioButton.Enabled = true;
                    }
                }
                else
                {
                    InternetRadioButton.Enabled = false;
                    LicenseServerRadioButton.Enabled = false;
                    LicenseServerLabel.Visible = true;
                    LicenseServerTextBox.Enabled = false;
                    VerifyLicenseServerButton.Enabled = false;

                    ManualRadioButton.Enabled = false;
                    CreateRequestRadioButton.Enabled = false;
                    InstallLicenseRadioButton.Enabled = false;
                }

                // The information button appears only for the installed key, and only when that
                // license has at least one feature option.
                InformationButton.Visible = (LicenseKeyTextBox.Text == SoftwareLicense.Key && SoftwareLicense.FeatureOptions.Length > 0);

                if (AutomaticRadioButton.Checked)
                {
                    if (InternetRadioButton.Checked)
                    {
                        ActivateButton.Enabled = true;
                        DeactivateButton.Enabled = true;
                    }
                    else
                    {
                        // In license-server mode both Activate and Deactivate need a non-empty
                        // server address.
                        ActivateButton.Enabled = (LicenseServerTextBox.Text.Length > 0);
                        DeactivateButton.Enabled = (LicenseServerTextBox.Text.Length > 0);
                    }

                    DeactivateButton.Visible = (LicenseKeyTextBox.Text == SoftwareLicense.Key);
                }
                else
                {
                    ActivateButton.Enabled = true;
                    DeactivateButton.Visible = false;
                }
            }
            else
            {
                AutomaticRadioButton.Enabled = false;
                InternetRadioButton.Enabled = false;
                LicenseServerRadioButton.Enabled = false;
                LicenseServerLabel.Visible = true;
                LicenseServerTextBox.Enabled = false;
                VerifyLicenseServerButton.Enabled = false;

                ManualRadioButton.Enabled = false;
                CreateRequestRadioButton.Enabled = false;
                InstallLicenseRadioButton.Enabled = false;

                ActivateButton.Enabled = false;
                DeactivateButton.Visible = false;
                InformationButton.Visible = false;
            }
        }

        /// <summary>
        /// Fills the form before its handlers are live. The TextChanged handlers are detached so
        /// that the assignments below neither reformat nor validate the key and server text, and
        /// they are reattached at the end. The defaults are automatic activation, the
        /// create-request sub-option, and internet or license-server mode depending on whether a
        /// server address is configured.
        /// </summary>
        private void Initialize()
        {
            RefreshMessage();
            LicenseKeyTextBox.TextChanged -= LicenseKeyTextBox_TextChanged;
            LicenseServerTextBox.TextChanged -= LicenseServerTextBox_TextChanged;

            AutomaticRadioButton.Checked = true;

            LicenseServerTextBox.Text = SystemSettings.Default.LicenseServer;
            LicenseServerLabel.Text = LicenseServerTextBox.Text;
            if (LicenseServerTextBox.Text.Length == 0)
            {
                InternetRadioButton.Checked = true;
            }
            else
            {
                LicenseServerRadioButton.Checked = true;
            }

            CreateRequestRadioButton.Checked = true;
            // With an installed license, its key is shown in both the label and the text box, and
            // _licenseClass keeps the installed class.
            if (_licenseClass != LicenseClass.None)
            {
                LicenseKeyLabel.Text = SoftwareLicense.Key;
                LicenseKeyTextBox.Text = SoftwareLicense.Key;
            }
            else
            {
                try
                {
                    // With no installed license, the key saved in the registry by
                    // RefreshLicenseInfo is validated instead. A failure to read it is logged and
                    // treated as no key.
                    string licenseKey = Program.RegistryLicenseKey;
                    if (!string.IsNullOrEmpty(licenseKey))
                    {
                        _licenseClass = SoftwareLicense.ValidateLicenseKey(licenseKey);
                        if (_licenseClass != LicenseClass.None)
                        {
                            LicenseKeyLabel.Text = licenseKey;
                            LicenseKeyTextBox.Text = licenseKey;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
                // When no valid key is found, the text box is opened for typing and the Change
                // button disabled, since there is no locked key to change.
                if (_licenseClass == LicenseClass.None)
                {
                    LicenseKeyLabel.Visible = false;
                    LicenseKeyTextBox.Enabled = true;
                    ChangeLicenseKeyButton.Enabled = false;
                }
            }
            // Must run before the handlers are reattached and before the Activate button's state
            // is read below.
            EnableControls();

            LicenseKeyTextBox.TextChanged += LicenseKeyTextBox_TextChanged;
            LicenseServerTextBox.TextChanged += LicenseServerTextBox_TextChanged;
            // Focuses Activate when a usable key was found, so pressing Enter starts activation.
            if (ActivateButton.Enabled)
            {
                ActivateButton.Select();
            }
        }

        /// <summary>
        /// Updates the form after an activation attempt from the installed license,
        /// SoftwareLicense.Class, and not from the class of the entered key. On success it locks
        /// the entered key into the label, enables Change, shows the edition, and saves the key to
        /// the registry so Initialize can read it back. A failure to write the registry is only
        /// logged.
        /// </summary>
        private void RefreshLicenseInfo()
        {
            RefreshMessage();
            RefreshStatusBar();
            EnableControls();

            if (SoftwareLicense.Class != LicenseClass.None)
            {
                LicenseKeyLabel.Text = LicenseKeyTextBox.Text;
                LicenseKeyLabel.Visible = true;
                LicenseKeyTextBox.Enabled = false;
                ChangeLicenseKeyButton.Enabled = true;

                EditionLabel.Text = SoftwareLicense.ProductEditionName;

                try
                {
                    Program.RegistryLicenseKey = SoftwareLicense.Key;
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }

        }

        /// <summary>
        /// Sets the status, message and edition labels from the installed license's status and
        /// type. Perpetual licenses show the maintenance expiration date and switch to the expired
        /// text once maintenance has ended. Annual and Evaluation licenses show their expiration
        /// date, and Temporary licenses show no date. A status or type with no case here leaves the
        /// labels as they were.
        /// </summary>
        private void RefreshMessage()
        {
            if (SoftwareLicense.Class != LicenseClass.None)
            {
                switch (SoftwareLicense.Status)
                {
                    case LicenseStatus.Activated:
                        {
                            switch (SoftwareLicense.Type)
                            {
                                case LicenseType.Perpetual:
                                    ActivationStatusLabel.Text = String.Format(SoftwareLicense.IsMaintenanceExpired ? Properties.Resources.LicenseActivator_ActivationStatus_ActivatedExpired : Properties.Resources.LicenseActivator_ActivationStatus_Activated, SoftwareLicense.MaintenanceExpirationDate.ToShortDateString());
                                    MessageLabel.Text = String.Format(Properties.Resources.LicenseActivator_Message_Activated, _productName);
                                    break;
                                case LicenseType.Annual:
                                    ActivationStatusLabel.Text = String.Format(Properties.Resources.LicenseActivator_ActivationStatus_Annual, SoftwareLicense.ExpirationDate.ToShortDateString());
                                    MessageLabel.Text = String.Format(Properties.Resources.LicenseActivator_Message_Activated, _productName);
                                    break;
                                case LicenseType.Evaluation:
                                    ActivationStatusLabel.Text = String.Format(Properties.Resources.LicenseActivator_ActivationStatus_Evaluation, SoftwareLicense.ExpirationDate.ToShortDateString());
                                    MessageLabel.Text = String.Format(Properties.Resources.LicenseActivator_Message_Activated, _productName);
                                    break;
                                case LicenseType.Temporary:
                                    ActivationStatusLabel.Text = Properties.Resources.LicenseActivator_ActivationStatus_Temporary;
                                    MessageLabel.Text = String.Format(Properties.Resources.LicenseActivator_Message_Temporary, _productName);
                                    break;
                            }

                            EditionLabel.Text = SoftwareLicense.ProductEditionName;
                            break;
                        }
                    case LicenseStatus.Expired:
                        {
                            switch (SoftwareLicense.Type)
                            {
                                case LicenseType.Annual:
                                    ActivationStatusLabel.Text = Properties.Resources.LicenseActivator_ActivationStatus_AnnualExpired;
                                    MessageLabel.Text = String.Format(Properties.Resources.LicenseActivator_Message_Expired, _productName);
                                    break;
                                case LicenseType.Evaluation:
                                    ActivationStatusLabel.Text = Properties.Resources.LicenseActivator_ActivationStatus_EvaluationExpired;
                                    MessageLabel.Text = String.Format(Properties.Resources.LicenseActivator_Message_Expired, _productName);
                                    break;
                                case LicenseType.Temporary:
                                    ActivationStatusLabel.Text = Properties.Resources.LicenseActivator_ActivationStatus_TemporaryExpired;
                                    MessageLabel.Text = String.Format(Properties.Resources.LicenseActivator_Message_TemporaryExpired, _productName);
                                    break;
                            }

                            EditionLabel.Text = SoftwareLicense.ProductEditionName;
                            break;
                        }
                    case LicenseStatus.Disabled:
                        // A disabled license shows the support contact text in its status, while
                        // the main message stays the same as for an active license.
                        ActivationStatusLabel.Text = String.Format(Properties.Resources.LicenseActivator_ActivationStatus_Disabled, m_TechnicalSupportPleaseContactMessage);
                        MessageLabel.Text = String.Format(Properties.Resources.LicenseActivator_Message_Activated, _productName);
                        EditionLabel.Text = SoftwareLicense.ProductEditionName;
                        break;
                }
            }
            else
            {
                ActivationStatusLabel.Text = Properties.Resources.LicenseActivator_ActivationStatus_NotActivated;
                MessageLabel.Text = String.Format(Properties.Resources.LicenseActivator_Message_NotActivated, _productName);
                EditionLabel.Text = string.Empty;
            }
        }

        /// <summary>
        /// Sets the status bar from the same status and type cases as RefreshMessage. Temporary and
        /// expired licenses get a warning icon, while active and disabled licenses report
        /// completion with an information icon.
        /// </summary>
        private void RefreshStatusBar()
        {
            if (SoftwareLicense.Class != LicenseClass.None)
            {
                switch (SoftwareLicense.Status)
                {
                    case LicenseStatus.Activated:
                        {
                            switch (SoftwareLicense.Type)
                            {
                                case LicenseType.Temporary:
                                    SetStatusBarMessage(Properties.Resources.LicenseActivator_StatusBar_TemporaryActivated, StatusBarIcons.Warning);
                                    break;
                                default:
                                    SetStatusBarMessage(Properties.Resources.LicenseActivator_StatusBar_LicenseActivationComplete, StatusBarIcons.Information);
                                    break;
                            }
                            break;
                        }
                    case LicenseStatus.Expired:
                        {
                            switch (SoftwareLicense.Type)
                            {
                                case LicenseType.Annual:
                                    SetStatusBarMessage(Properties.Resources.LicenseActivator_StatusBar_AnnualExpired, StatusBarIcons.Warning);
                                    break;
                                case LicenseType.Evaluation:
                                    SetStatusBarMessage(Properties.Resources.LicenseActivator_StatusBar_EvaluationExpired, StatusBarIcons.Warning);
                                    break;
                                case LicenseType.Temporary:
                                    SetStatusBarMessage(Properties.Resources.LicenseActivator_StatusBar_TemporaryExpired, StatusBarIcons.Warning);
                                    break;
                            }
                            break;
                        }
                    case LicenseStatus.Disabled:
                        {
                            SetStatusBarMessage(Properties.Resources.LicenseActivator_StatusBar_LicenseActivationComplete, StatusBarIcons.Information);
                            break;
                        }
                }
            }
            else
            {
                SetStatusBarMessage(Properties.Resources.LicenseActivator_StatusBar_NotActivated, StatusBarIcons.Warning);
            }
        }

        /// <summary>
        /// Maps the icon choice to an icon resource, shows it in the first status bar panel and the
        /// message in the second, in the order the designer adds them, and starts the blink timer.
        /// Starting a timer that is already running leaves _timerDisplayTicks unchanged.
        /// </summary>
        private void SetStatusBarMessage(string message, StatusBarIcons icon)
        {
            switch (icon)
            {
                case StatusBarIcons.Error:
                    _currentStatusBarIcon = Properties.Resources.ErrorIcon;
                    break;
                case StatusBarIcons.Information:
                    _currentStatusBarIcon = Properties.Resources.InformationIcon;
                    break;
                case StatusBarIcons.Question:
                    _currentStatusBarIcon = Properties.Resources.QuestionIcon;
                    break;
                case StatusBarIcons.Warning:
                    _currentStatusBarIcon = Properties.Resources.WarningIcon;
                    break;
                case StatusBarIcons.None:
                default:
                    _currentStatusBarIcon = null;
                    break;
            }

            FormStatusBar.Panels[0].Icon = _currentStatusBarIcon;
            FormStatusBar.Panels[1].Text = message;
            IconDisplayTimer.Start();
        }
    }
}
