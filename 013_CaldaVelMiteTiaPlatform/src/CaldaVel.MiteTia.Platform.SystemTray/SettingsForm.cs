/*
 * Hosts eight settings tab controls, each also registered in an observer list that is walked as
 * ITabPageListener to initialize, refresh, validate and save them in one fixed order. The
 * constructor loads the localized tab titles, builds the pages and hands the form to every
 * listener; Load then subscribes to license changes and to SystemSettings changes, and FormClosed
 * detaches both. Any setting whose text value changes raises a sticky restart flag that
 * ApplySettings consumes after saving, when it offers a service restart. A load-completed flag
 * keeps Apply disabled while listeners are being initialized or refreshed.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Windows.Forms;

namespace CaldaVel.MiteTia.Platform.SystemTray
{
    internal partial class SettingsForm : Form
    {
        #region Members
        /// <summary>
        /// Used only for the optional service restart; when null, ApplySettings saves but never
        /// offers a restart.
        /// </summary>
        private SDK.MiteTiaSession m_Session = null;
        private SystemTraySettings m_Settings = null;
        /// <summary>
        /// Holds the tab controls in tab order, which is also the order they are validated and
        /// saved; every element must implement ITabPageListener or the foreach casts throw
        /// InvalidCastException.
        /// </summary>
        private ArrayList m_ObserverList = new ArrayList();

        // Tab pages
        private TabPage m_TabPageLogSettings;
        private TabPage m_TabPageServiceSettings;
        private TabPage m_TabPageDuplexSettings;
        private TabPage m_TabPageAuthenticationSettings;
        private TabPage m_TabPageSoundSettings;
        private TabPage m_TabPageCustomerExperienceSettings;
        private TabPage m_TabPageLicenseSettings;
        private TabPage m_TabPageAboutSettings;

        // Controls
        private LoggingSettingsControl m_DAPLogSettings;
        private ServiceSettingsControl m_DAPServiceSettings;
        private DuplexSettingsControl m_DAPDuplexSettings;
        private AuthenticationSettingsControl m_DAPAuthenticationSettings;
        private SoundSettingsControl m_DAPSoundSettings;
        private CustomerExperienceSettingsControl m_DAPCustomerExperienceSettings;
        private LicenseSettingsControl m_DAPLicenseSettings;
        private AboutSettingsControl m_DAPAboutSettings;

        //string variables for language storage
        private string
            m_TabPageNameLogging = string.Empty,
            m_TabPageNameService = string.Empty,
            m_TabPageNameDuplex = string.Empty,
            m_TabPageNameAuthentication = string.Empty,
            m_TabPageNameSounds = string.Empty,
            m_TabPageNameCustomerExperience = string.Empty,
            m_TabPageNameLicense = string.Empty,
            m_TabPageNameAbout = string.Empty;

        // Other
        private bool m_RestartRequired = false;
        /// <summary>
        /// False while listeners are initialized or refreshed, so EnableApplyButton calls made
        /// during those passes are ignored; true once a pass ends.
        /// </summary>
        private bool m_bLoadCompleted = false;
        #endregion

        #region Constructor
        public SettingsForm(SDK.MiteTiaSession session, SystemTraySettings settings)
        {
            // Initialize session
            m_Session = session;
            // Both are set before InitializeTabPages, which ends by passing this form to every
            // listener, so Settings and MiteTiaSDK already hold values by then.
            m_Settings = settings;

            // Initialize GUI...
            InitializeComponent();

            //get all the language string
            m_TabPageNameLogging = Properties.Resources.Tab_Logging;
            // The titles must be read before InitializeTabPages, because it builds each TabPage
            // from these fields; otherwise the tabs would get the empty initial strings.
            m_TabPageNameService = Properties.Resources.Tab_Service;
            m_TabPageNameDuplex = Properties.Resources.Tab_Duplex;
            m_TabPageNameAuthentication = Properties.Resources.Tab_Authentication;
            m_TabPageNameSounds = Properties.Resources.Tab_Sounds;
            m_TabPageNameCustomerExperience = Properties.Resources.Tab_CustomerExperience;
            m_TabPageNameLicense = Properties.Resources.Tab_License;
            m_TabPageNameAbout = Properties.Resources.Tab_About;

            // Initialize tab pages
            InitializeTabPages();
        }
        #endregion

        #region Private Methods

        private void SoftwareLicense_Changed(object sender, CaldaVel.Common.LicenseChangedEventArgs e)
        {
            // Check if we need to invoke...
            if (this.InvokeRequired)
            {
                // The license event can arrive on another thread; Invoke re-enters this method
                // synchronously on the UI thread, and the return keeps the update from also
                // running off-thread.
                this.Invoke(new EventHandler<CaldaVel.Common.LicenseChangedEventArgs>(SoftwareLicense_Changed), new object[] { sender, e });
                return;
            }

            // Update...
            m_DAPLicenseSettings.UpdateListener();
        }

        /// <summary>
        /// Compares text forms, with null counted as empty, so a change from null to "" or from the
        /// string "5" to the number 5 does not require a restart. Every setting name is checked,
        /// not a chosen few.
        /// </summary>
        private void SystemSettings_SettingChanging(object sender, SettingChangingEventArgs e)
        {
            // Get current value
            object oValue = SystemSettings.Default[e.SettingName];
            string strValue = oValue == null ? string.Empty : oValue.ToString();

            // Get new value
            oValue = e.NewValue;
            string strNewValue = oValue == null ? string.Empty : oValue.ToString();

            // Check if we need to restart...
            if (!strNewValue.Equals(strValue))
            {
                // Only ever set here; ApplySettings clears it when it offers the restart.
                m_RestartRequired = true;
            }
        }


        #endregion

        #region Public Methods
        /// <summary>
        /// The flag is not restored in a finally, so if a listener throws, it stays false and Apply
        /// cannot be enabled afterwards.
        /// </summary>
        public void InitializeAllListener()
        {
            m_bLoadCompleted = false;

            foreach (ITabPageListener _Listener in m_ObserverList)
            {
                _Listener.Initialize(this);
            }

            m_bLoadCompleted = true;
        }

        /// <summary>
        /// Used after a reset so every tab re-reads the settings, with Apply held disabled during
        /// the pass.
        /// </summary>
        public void NotifyAllListeners()
        {
            m_bLoadCompleted = false;

            foreach (ITabPageListener _Listener in m_ObserverList)
            {
                _Listener.UpdateListener();
            }

            m_bLoadCompleted = true;
        }
        #endregion

        #region Public Members
        public SDK.MiteTiaSession MiteTiaSDK => m_Session;

        public SystemTraySettings Settings => m_Settings;

        /// <summary>
        /// Only enables; disabling happens in btnApply_Click.
        /// </summary>
        public void EnableApplyButton()
        {
            if (m_bLoadCompleted)
            {
                btnApply.Enabled = true;
            }
        }

        /// <summary>
        /// Validates every tab and takes its values; when all pass, stores them, and restarts the service when a
        /// changed setting needs it and the user agrees.
        /// </summary>
        /// <returns>True when the settings were stored.</returns>
        public bool ApplySettings()
        {
            // All tabs are validated before any is saved, so the first failure returns false with
            // nothing stored.
            foreach (ITabPageListener _Listener in m_ObserverList)
            {
                if (!_Listener.DataPassedValidation())
                {
                    return false;
                }
            }

            foreach (ITabPageListener _Listener in m_ObserverList)
            {
                _Listener.SaveData();
            }

            // Persisted only after every listener's SaveData has run.
            SystemSettings.Default.Save();

            if (m_RestartRequired && m_Session != null)
            {
                // Cleared before asking, so answering No does not ask again on the next apply
                // unless another setting changes.
                m_RestartRequired = false;
                if (MessageBox.Show(this, Properties.Resources.RestartService, this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    try
                    {
                        m_Session.RestartService();
                    }
                    catch (Exception)
                    {
                        // A failed restart is only reported; the method still returns true because
                        // the settings are already saved.
                        MessageBox.Show(this, Properties.Resources.RestartServiceFailed, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }

            return true;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Pages and controls are built first, the controls are docked to fill their page, and all
        /// pages are added under SuspendLayout so layout runs once on ResumeLayout.
        /// </summary>
        private void InitializeTabPages()
        {
            //Get the tab page names
            m_TabPageLogSettings = new TabPage(m_TabPageNameLogging);
            m_TabPageServiceSettings = new TabPage(m_TabPageNameService);
            m_TabPageDuplexSettings = new TabPage(m_TabPageNameDuplex);
            m_TabPageAuthenticationSettings = new TabPage(m_TabPageNameAuthentication);
            m_TabPageSoundSettings = new TabPage(m_TabPageNameSounds);
            m_TabPageCustomerExperienceSettings = new TabPage(m_TabPageNameCustomerExperience);
            m_TabPageLicenseSettings = new TabPage(m_TabPageNameLicense);
            m_TabPageAboutSettings = new TabPage(m_TabPageNameAbout);

            // Initialize tab pages
            m_DAPLogSettings = new LoggingSettingsControl();
            m_DAPLogSettings.Dock = DockStyle.Fill;

            m_DAPServiceSettings = new ServiceSettingsControl();
            m_DAPServiceSettings.Dock = DockStyle.Fill;

            m_DAPDuplexSettings = new DuplexSettingsControl();
            m_DAPDuplexSettings.Dock = DockStyle.Fill;

            m_DAPAuthenticationSettings = new AuthenticationSettingsControl();
            m_DAPAuthenticationSettings.Dock = DockStyle.Fill;

            m_DAPSoundSettings = new SoundSettingsControl();
            m_DAPSoundSettings.Dock = DockStyle.Fill;

            m_DAPCustomerExperienceSettings = new CustomerExperienceSettingsControl();
            m_DAPCustomerExperienceSettings.Dock = DockStyle.Fill;

            m_DAPLicenseSettings = new LicenseSettingsControl();
            m_DAPLicenseSettings.Dock = DockStyle.Fill;

            m_DAPAboutSettings = new AboutSettingsControl();
            m_DAPAboutSettings.Dock = DockStyle.Fill;

            // Add controls to tab pages...
            this.tabControlMiteTia.SuspendLayout();

            m_TabPageLogSettings.Controls.Add(m_DAPLogSettings);
            m_TabPageServiceSettings.Controls.Add(m_DAPServiceSettings);
            m_TabPageDuplexSettings.Controls.Add(m_DAPDuplexSettings);
            m_TabPageAuthenticationSettings.Controls.Add(m_DAPAuthenticationSettings);
            m_TabPageSoundSettings.Controls.Add(m_DAPSoundSettings);
            m_TabPageCustomerExperienceSettings.Controls.Add(m_DAPCustomerExperienceSettings);
            m_TabPageLicenseSettings.Controls.Add(m_DAPLicenseSettings);
            m_TabPageAboutSettings.Controls.Add(m_DAPAboutSettings);

            // Add tab pages to main control...
            this.tabControlMiteTia.Controls.Add(m_TabPageLogSettings);
            this.tabControlMiteTia.Controls.Add(m_TabPageServiceSettings);
            this.tabControlMiteTia.Controls.Add(m_TabPageDuplexSettings);
            this.tabControlMiteTia.Controls.Add(m_TabPageAuthenticationSettings);
            this.tabControlMiteTia.Controls.Add(m_TabPageSoundSettings);
            this.tabControlMiteTia.Controls.Add(m_TabPageCustomerExperienceSettings);
            this.tabControlMiteTia.Controls.Add(m_TabPageLicenseSettings);
            this.tabControlMiteTia.Controls.Add(m_TabPageAboutSettings);

            this.tabControlMiteTia.SelectedIndexChanged += new EventHandler(TabControl_SelectedIndexChanged);
            this.tabControlMiteTia.ResumeLayout(false);

            // Add listeners...
            m_ObserverList.Add(m_DAPLogSettings);
            // Listeners are added in the same order as the tabs, which fixes the validation and
            // save order.
            m_ObserverList.Add(m_DAPServiceSettings);
            m_ObserverList.Add(m_DAPDuplexSettings);
            m_ObserverList.Add(m_DAPAuthenticationSettings);
            m_ObserverList.Add(m_DAPSoundSettings);
            m_ObserverList.Add(m_DAPCustomerExperienceSettings);
            m_ObserverList.Add(m_DAPLicenseSettings);
            m_ObserverList.Add(m_DAPAboutSettings);

            // Runs from the constructor, before Load subscribes SettingChanging, so setting
            // changes made during this pass never raise the restart flag.
            InitializeAllListener();
        }

        /// <summary>
        /// Detaches the handlers attached in Load so the closed form no longer receives license or
        /// setting callbacks.
        /// </summary>
        private void SettingsForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Remove event handlers
            CaldaVel.Common.SoftwareLicense.Changed -= SoftwareLicense_Changed;
            SystemSettings.Default.SettingChanging -= SystemSettings_SettingChanging;
        }

        private void SettingsForm_Load(object sender, EventArgs e)
        {
            // Add event handlers...
            CaldaVel.Common.SoftwareLicense.Changed += SoftwareLicense_Changed;
            SystemSettings.Default.SettingChanging += SystemSettings_SettingChanging;

        }

        private void TabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Set focus to first control...
            if (this.tabControlMiteTia.SelectedTab.Controls.Count > 0)
            {
                // Each page holds a single docked settings control, so index 0 is that control.
                this.tabControlMiteTia.SelectedTab.Controls[0].Focus();
            }
        }

        /// <summary>
        /// The result of ApplySettings is not checked, so Apply is disabled after both a successful
        /// and a failed validation; the finally restores the cursor if applying throws.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            try
            {
                // Go...
                this.Cursor = Cursors.WaitCursor;

                // Apply settings...
                ApplySettings();

                // Disable button
                btnApply.Enabled = false;
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// The form closes only when ApplySettings returns true; on a validation failure it stays
        /// open with the entered values.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Go...
                this.Cursor = Cursors.WaitCursor;

                // Apply settings...
                if (ApplySettings())
                {
                    // Close...
                    this.Close();
                }
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// The button is the form's CancelButton, so Esc also runs this; Reload replaces the
        /// in-memory values of SystemSettings.Default with the last saved ones, discarding unsaved
        /// edits.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Reset to original...
            SystemSettings.Default.Reload();
        }

        /// <summary>
        /// The confirmation defaults to No (Button2), so pressing Enter does not reset. After Reset
        /// the listeners refresh to show the defaults, the restart flag is forced on because any
        /// setting may have changed, and ApplySettings validates and saves the reset values.
        /// </summary>
        private void btnDefaults_Click(object sender, EventArgs e)
        {
            // Confirm...
            if (MessageBox.Show(this, Properties.Resources.ResetDefaultSettings, this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // Reset...
                SystemSettings.Default.Reset();

                // Update...
                NotifyAllListeners();

                // Requires restart...
                m_RestartRequired = true;

                // Apply...
                ApplySettings();
            }
        }
        #endregion

    }
}
