/*
 * Runs a notification-area icon that mirrors the state of a document-reading platform service and
 * lets the user start or stop the service, open settings, activate a license, check for updates
 * and exit. The constructor builds the context menu, the icon, a session with event handlers, a
 * hidden form whose closing ends the application, and a five-second timer. Each timer tick and
 * each PlatformStatusChanged event goes through UpdatePlatformState. That method sets the tooltip,
 * the icon and which menu items are enabled, and it retries one-time license and reader checks
 * that queue balloon messages. Other session events play named sounds from the active sound
 * profile. Queued balloons are shown one at a time: a tick shows the next one only after the
 * previous balloon was clicked or closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Timer = System.Windows.Forms.Timer;

using CaldaVel.MiteTia.Platform.SystemTray.Properties;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.Events;
using TransactionDocument = CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;
using CaldaVel.EnterpriseServices;

namespace CaldaVel.MiteTia.Platform.SystemTray
{
    /// <summary>
    /// Owns the tray UI objects and the session, and releases them in Dispose. Two flags,
    /// m_LicenseChecked and m_ReadersChecked, make the license and reader balloons appear once per
    /// service run. They are cleared when the platform reports Stopped and when a start or stop
    /// request is made, so the checks run again after the next start.
    /// </summary>
    class SystemTrayApp : IDisposable
    {
        /// <summary>
        /// Loaded in the constructor. It supplies the license directory, balloon timeout,
        /// calibration and license warning thresholds, and the activation action used by the menu
        /// and by license balloons.
        /// </summary>
        private SystemTraySettings m_Settings = new SystemTraySettings();
        /// <summary>
        /// The last state applied by UpdatePlatformState. Tooltip, icon and menu are redone only
        /// when a new state differs from this one. It starts as Disconnected, so the first real
        /// state the platform reports triggers a full refresh.
        /// </summary>
        PlatformState m_PlatformState = PlatformState.Disconnected;
        SoundSettings m_SoundSettings;
        ContextMenu m_ContextMenu;
        NotifyIcon m_NotifyIcon;
        private MiteTiaSession m_Session;
        Timer m_Timer;
        /// <summary>
        /// A non-generic queue of boxed BalloonInfo values. ShowBalloon fills it and OnTimerTick
        /// drains it one item at a time, which is why Dequeue is followed by a cast.
        /// </summary>
        Queue m_BalloonTips = new Queue();
        readonly string m_TechnicalSupportName = String.IsNullOrWhiteSpace(SystemSettings.Default.TechnicalSupportName) ? "Valridex Technical Support" : SystemSettings.Default.TechnicalSupportName;
        readonly string m_TechnicalSupportLink = String.IsNullOrWhiteSpace(SystemSettings.Default.TechnicalSupportLink) ? "http://support.vendor.example" : SystemSettings.Default.TechnicalSupportLink;
        readonly string m_TechnicalSupportClickToContactMessage = String.IsNullOrWhiteSpace(SystemSettings.Default.TechnicalSupportClickToContactMessage) ? (String.IsNullOrWhiteSpace(SystemSettings.Default.TechnicalSupportName) ? "Click Yes to contact Valridex Technical Support." : String.Format("Click to contact {0}", SystemSettings.Default.TechnicalSupportName)) : SystemSettings.Default.TechnicalSupportClickToContactMessage;
        readonly string m_TechnicalSupportPleaseContactMessage = String.IsNullOrWhiteSpace(SystemSettings.Default.TechnicalSupportPleaseContactMessage) ? (String.IsNullOrWhiteSpace(SystemSettings.Default.TechnicalSupportName) ? "Please contact Valridex Technical Support" : String.Format("Please contact {0}", SystemSettings.Default.TechnicalSupportName)) : SystemSettings.Default.TechnicalSupportPleaseContactMessage;
        /// <summary>
        /// Records which icon is currently shown, so UpdatePlatformState reassigns NotifyIcon.Icon
        /// only when the running/stopped category changes. It starts as None, so the first
        /// classified state sets the icon whatever it is.
        /// </summary>
        IconState m_IconState = IconState.None;
        /// <summary>
        /// Set once the online readers have been checked for calibration during the current service
        /// run. Cleared on Stopped, on start and stop requests, and by the start and stop threads.
        /// </summary>
        bool m_ReadersChecked;
        /// <summary>
        /// Set once UpdateLicenseStatus has read the license for the current run. While it is
        /// false, every call to UpdatePlatformState tries the license check again.
        /// </summary>
        bool m_LicenseChecked;
        /// <summary>
        /// True from the moment a balloon is shown until the balloon is clicked or closed. While it
        /// is true, OnTimerTick leaves the queue untouched so balloons do not replace each other.
        /// </summary>
        bool m_BalloonActive;
        /// <summary>
        /// Copy of the balloon currently on screen. The click handler reads its action fields to
        /// decide what to launch.
        /// </summary>
        BalloonInfo m_BalloonInfo;
        /// <summary>
        /// Worker threads for the blocking stop and start calls. Each entry method clears its own
        /// field when it finishes, and InterruptRunningServiceThreads checks them at exit.
        /// </summary>
        Thread m_ShutdownServiceThread;
        Thread m_StartupServiceThread;
        /// <summary>
        /// Non-null only while the settings dialog is open. A second request then brings that
        /// dialog to the front instead of opening another one.
        /// </summary>
        SettingsForm m_InstanceMiteTiaSettingsForm;
        ExitForm m_InstanceExitForm;
        /// <summary>
        /// Positions returned by MenuItems.Add, kept so items can be enabled or disabled later.
        /// They stay -1 only if the constructor fails before adding the items. Because the menu is
        /// built once, these positions do not move afterwards.
        /// </summary>
        int m_StartServiceMenuIndex = -1;
        int m_ShutdownServiceMenuIndex = -1;
        /// <summary>
        /// Created by reflection from an optional assembly. It is null when that assembly or form
        /// is unavailable, and in that case the related menu entry is not added.
        /// </summary>
        Form m_DocumentSampleCollectorSettingsForm;
        int m_CheckForUpdateMenuIndex = -1;
        /// <summary>
        /// Invisible form whose FormClosed event is the single place where shutdown work
        /// (interrupting threads, saving settings, leaving the message loop) happens.
        /// </summary>
        HiddenForm m_HiddenForm;

        /// <summary>
        /// Tracks the category of the tray icon: None before any state has been applied, then
        /// Stopped or Running.
        /// </summary>
        public enum IconState
        {
            None = 0,
            Stopped,
            Running,
        }

        public enum MenuState
        {
            None = 0,
            Stopped,
            Running,
        }

        /// <summary>
        /// The order matters. The configuration file is validated first, because loading settings
        /// from a corrupted user config would throw. Settings and license data come next, then the
        /// menu and icon, and only then the session, so its handlers find the UI objects ready. Any
        /// exception shows its message and asks the application to exit; Dispose copes with the
        /// partly built object because it null-checks every field.
        /// </summary>
        public SystemTrayApp()
        {
            try
            {
                // Validate configuration file
                ValidateConfigurationFile();

                // ApplicationSettingsBase.Upgrade copies user-scoped values from the settings
                // store of a previous application version, so stored preferences such as
                // DisplayExitPrompt and the update-check dates carry over.
                SystemSettings.Default.Upgrade();
                Properties.Settings.Default.Upgrade();
                
                // Load settings
                this.m_Settings.Load();
                m_SoundSettings = SoundSettings.Load();
                
                // The license subsystem is initialised with the configured license directory
                // before the session opens and before any later code reads LicenseInfo.
                SoftwareLicense.Initialize(this.m_Settings.LicenseDirectory, LicenseProduct.MiteTiaPlatform, SystemSettings.Default.ConnectToSecurePortInLicenseServer);

                // Construct context menu
                m_ContextMenu = new ContextMenu();
                
                // MenuItems.Add returns the position of the new item. Settings is made the default
                // item, which is the same action a left double-click on the icon performs.
                var index = m_ContextMenu.MenuItems.Add(new MenuItem(Resources.Menu_Settings, OnSettings_Click));
                m_ContextMenu.MenuItems[index].DefaultItem = true;
                m_ContextMenu.MenuItems.Add(new MenuItem("-"));
                m_ContextMenu.MenuItems.Add(new MenuItem(Resources.Menu_ActivateLicense, OnActivateLicense_Click));
                m_ContextMenu.MenuItems.Add(new MenuItem("-"));
                // The positions of the Start and Shutdown items are stored because
                // UpdatePlatformState enables and disables them as the platform state changes.
                m_StartServiceMenuIndex = m_ContextMenu.MenuItems.Add(new MenuItem(Resources.Menu_StartService, OnStart_Click));
                m_ShutdownServiceMenuIndex = m_ContextMenu.MenuItems.Add(new MenuItem(Resources.Menu_ShutdownService, OnShutdown_Click));
                m_ContextMenu.MenuItems.Add(new MenuItem("-"));

                // The sample-collection tool is optional. Every failure while locating, loading or
                // instantiating it is swallowed, so the tray works without it.
                try
                {
                    // Try to add the Sample Collection Tool
                    using (RegistryKey automaticSampleCollectionKey = Registry.LocalMachine.OpenSubKey(Resources.AutomaticSampleCollection_RegistryKey))
                    {
                        // OpenSubKey returns null when the key does not exist, and the tool is
                        // then skipped.
                        if (automaticSampleCollectionKey != null)
                        {
                            string sampleCollectionDir = automaticSampleCollectionKey.GetValue(Resources.AutomaticSampleCollection_AssemblyInstallDir) as string;
                            if (!string.IsNullOrEmpty(sampleCollectionDir))
                            {
                                // Release builds look for the assembly in a "bin" subfolder of the
                                // registered install directory. For example, the directory
                                // D:\Tools becomes D:\Tools\bin.
                                if (Program.IsReleaseBuild)
                                {
                                    sampleCollectionDir = Path.Combine(sampleCollectionDir, "bin");
                                }
                                Assembly AutoSampleCollectionAssembly = Assembly.LoadFrom(Path.Combine(sampleCollectionDir, Resources.AutomaticSampleCollection_Assembly));
                                // Passing false means GetType returns null instead of throwing
                                // when the named type is absent, and the next check handles that
                                // case.
                                Type DocumentSampleCollectorSettingsForm = AutoSampleCollectionAssembly.GetType(Resources.AutomaticSampleCollection_SettingsForm, false);
                                if (DocumentSampleCollectorSettingsForm != null)
                                {
                                    // This needs a public parameterless constructor. If the
                                    // created object is not a Form, the cast throws and the
                                    // surrounding catch leaves the field null.
                                    m_DocumentSampleCollectorSettingsForm = (Form)Activator.CreateInstance(DocumentSampleCollectorSettingsForm);
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // continue on failure
                }

                // The tool's entry and its separator are added only when the form was created.
                // This shifts the positions of the later items, which is why the Check for Update
                // position is taken from Add rather than assumed.
                if (m_DocumentSampleCollectorSettingsForm != null)
                {
                    m_ContextMenu.MenuItems.Add(new MenuItem(Resources.Menu_AutomaticSampleCollection, OnSampleCollection_Click));
                    m_ContextMenu.MenuItems.Add(new MenuItem("-"));
                }

                m_CheckForUpdateMenuIndex = m_ContextMenu.MenuItems.Add(new MenuItem(Resources.Menu_CheckForUpdate, OnCheckForUpdate_Click));
                m_ContextMenu.MenuItems.Add(new MenuItem("-"));
                m_ContextMenu.MenuItems.Add(new MenuItem(Resources.Menu_Exit, OnExit_Click));

                // Default to start service disabled
                m_ContextMenu.MenuItems[m_StartServiceMenuIndex].Enabled = false;
                m_ContextMenu.MenuItems[m_ShutdownServiceMenuIndex].Enabled = false;
                // All three state-dependent items start disabled. The first UpdatePlatformState
                // call that sees a real state enables the ones that apply.
                m_ContextMenu.MenuItems[m_CheckForUpdateMenuIndex].Enabled = false;

                // Construct notification icon
                m_NotifyIcon = new NotifyIcon();
                m_NotifyIcon.Text = Resources.ProductName;
                m_NotifyIcon.Visible = true;
                // The stopped icon is shown until a running-class state is seen. m_IconState is
                // still None here, so the first update assigns the icon explicitly.
                m_NotifyIcon.Icon = Resources.ServiceStopped;
                m_NotifyIcon.ContextMenu = m_ContextMenu;
                // A double-click opens settings. Clicking a balloon may launch that balloon's
                // action, and closing a balloon frees the queue for the next one.
                m_NotifyIcon.MouseDoubleClick += NotifyIcon_MouseDoubleClick;
                m_NotifyIcon.BalloonTipClicked += NotifyIcon_BalloonTipClicked;
                m_NotifyIcon.BalloonTipClosed += NotifyIcon_BalloonTipClosed;

                // Initialize session
                m_Session = new MiteTiaSession();
                // Its handlers set the notification icon, which Mono's WinForms paints on this thread only.
                m_Session.ThreadingModel = ThreadModel.SingleThreaded;
                m_Session.AutoDispose = true;
                // Each session handler below either plays a named sound or passes status into
                // UpdatePlatformState or UpdateReaderStatus. All of them swallow their own
                // exceptions.
                m_Session.DocumentComplete += new DocumentEventHandler(OnDocumentComplete);
                m_Session.DocumentFlip += new MiteTiaSessionEventHandler(OnDocumentFlip);
                m_Session.ReaderDocumentInserted += new MiteTiaSessionEventHandler(OnReaderDocumentInserted);
                m_Session.ReaderDocumentMayBeRemoved += new MiteTiaSessionEventHandler(OnReaderDocumentMayBeRemoved);
                m_Session.PlatformError += new PlatformErrorEventHandler(OnPlatformError);
                m_Session.PlatformStatusChanged += new PlatformStatusEventHandler(OnPlatformStatusChanged);
                m_Session.ReaderStatusChanged += new ReaderStatusEventHandler(OnReaderStatusChanged);
                // Opening the session makes PlatformStatus, LicenseInfo and the reader queries
                // available to the timer and to the handlers.
                m_Session.Open();

                // Construct hidden form
                m_HiddenForm = new HiddenForm();
                m_HiddenForm.FormClosed += new FormClosedEventHandler(HiddenForm_FormClosed);
                // The form must exist for OnExit_Click to close it. Closing it runs
                // HiddenForm_FormClosed, which ends the application.
                m_HiddenForm.Show();

                // Construct timer and connect handler
                m_Timer = new Timer();
                // A Windows Forms timer raises Tick on the UI thread. Every 5000 ms it polls the
                // platform status and shows at most one queued balloon.
                m_Timer.Interval = 5000;
                m_Timer.Tick += new EventHandler(OnTimerTick);
                m_Timer.Start();
            }
            catch (Exception e)
            {
                // Application.Exit only asks the message loops to end. The partly built object
                // still reaches Dispose later.
                MessageBox.Show(e.Message, Resources.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }
        }

        /// <summary>
        /// Opening the per-user roaming and local configuration forces the file to be parsed. A
        /// ConfigurationErrorsException carries the name of the offending file, which is deleted
        /// after a warning so later settings reads fall back to defaults. Other exception types
        /// reach the constructor's catch.
        /// </summary>
        private void ValidateConfigurationFile()
        {
            try
            {
                System.Configuration.Configuration open_config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            }
            catch (ConfigurationErrorsException e)
            {
                var configurationFilename = e.Filename;

                // File.Exists returns false for a null or missing name. When the exception names
                // no file, nothing is deleted and startup continues.
                if (System.IO.File.Exists(configurationFilename))
                {
                    MessageBox.Show("Configuration file is corrupted and will be deleted.\n\n" + configurationFilename, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    System.IO.File.Delete(configurationFilename);
                }
            }
        }

        /// <summary>
        /// The timer is released first so no further tick touches objects that are being disposed.
        /// The hidden form, the session, the icon (which disposal removes from the notification
        /// area) and the optional form follow. Every field is nulled, so a second call does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (m_Timer != null)
            {
                m_Timer.Dispose();
                m_Timer = null;
            }

            if (m_HiddenForm != null)
            {
                m_HiddenForm.Dispose();
                m_HiddenForm = null;
            }

            if (m_Session != null)
            {
                m_Session.Dispose();
                m_Session = null;
            }

            if (m_NotifyIcon != null)
            {
                m_NotifyIcon.Dispose();
                m_NotifyIcon = null;
            }

            if (m_DocumentSampleCollectorSettingsForm != null)
            {
                m_DocumentSampleCollectorSettingsForm.Dispose();
                m_DocumentSampleCollectorSettingsForm = null;
            }
        }



        // Menu Handlers

        public void OnActivateLicense_Click(object sender, EventArgs e)
        {
            // Launches the configured activation action. TryStartProcess accepts either an
            // absolute URI or a file path, and does nothing when the path does not exist.
            TryStartProcess(this.m_Settings.ActivationActionFileName, this.m_Settings.ActivationActionVerb, this.m_Settings.ActivationActionArgs);
        }

        /// <summary>
        /// Manual update check. Today's date is written into both stored check dates first, so the
        /// automatic daily check in CheckForUpdateBalloon treats today as already done.
        /// </summary>
        public void OnCheckForUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                Settings.Default.CheckForUpdateDate = DateTime.Today;
                Settings.Default.CheckForUpdateLibraryDate = DateTime.Today;

                bool valid;
                var update = SoftwareLicense.CheckForProductUpdate(SystemSettings.Default.LicenseServer, out valid);
                var currentVersion = (m_Session != null) ? m_Session.LibraryVersion.ToString(4) : "0.0.0.0";
                var libraryUpdate = SoftwareLicense.CheckForLibraryUpdate(SystemSettings.Default.LicenseServer, ref valid, currentVersion);

                // The four branches cover every combination of "product update available" and
                // "library update available". A beta build counts as no update. For example, a
                // released product update together with a beta library update takes the first
                // branch and mentions only the product.
                if (update != null && !update.IsBeta && (libraryUpdate == null || libraryUpdate.IsBeta))
                {
                    if (MessageBox.Show(String.Format(Resources.SoftwareUpdateAvailable, update.Version, update.ReleaseDate, Environment.NewLine, m_TechnicalSupportClickToContactMessage), Resources.ApplicationName, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                    {
                        try
                        {
                            // Process.Start with a link string opens it through the shell's
                            // default handler. A failure is reported without leaving the menu
                            // handler.
                            System.Diagnostics.Process.Start(m_TechnicalSupportLink);
                        }
                        catch (Exception exception)
                        {
                            MessageBox.Show(exception.Message, Resources.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
                else if ((update == null || update.IsBeta) && libraryUpdate != null && !libraryUpdate.IsBeta)
                {
                    if (MessageBox.Show(String.Format(Resources.LibraryUpdateAvailable, libraryUpdate.Version, libraryUpdate.ReleaseDate, Environment.NewLine, m_TechnicalSupportClickToContactMessage), Resources.ApplicationName, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                    {
                        try
                        {
                            System.Diagnostics.Process.Start(m_TechnicalSupportLink);
                        }
                        catch (Exception exception)
                        {
                            MessageBox.Show(exception.Message, Resources.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
                else if (update != null && !update.IsBeta && libraryUpdate != null && !libraryUpdate.IsBeta)
                {
                    if (MessageBox.Show(String.Format(Resources.SoftwareUpdateAndLibraryUpdateAvailable, update.Version, update.ReleaseDate, Environment.NewLine, libraryUpdate.Version, libraryUpdate.ReleaseDate, Environment.NewLine, m_TechnicalSupportClickToContactMessage), Resources.ApplicationName, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                    {
                        try
                        {
                            System.Diagnostics.Process.Start(m_TechnicalSupportLink);
                        }
                        catch (Exception exception)
                        {
                            MessageBox.Show(exception.Message, Resources.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
                else if ((update == null || update.IsBeta) && (libraryUpdate == null || libraryUpdate.IsBeta))
                {
                    MessageBox.Show(Resources.SoftwareUpdateAndLibraryNotAvailable, Resources.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch
            {
                // Any failure while querying, such as an unreachable license server, produces this
                // generic warning instead of an exception.
                MessageBox.Show(Resources.CheckForUpdateFailed, Resources.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// The Start item is disabled at once so repeated clicks cannot start more threads.
        /// StartService runs on a worker thread to keep the UI responsive. UpdatePlatformState
        /// enables the item again when a later state calls for it. The catch only sees failures to
        /// create or start the thread.
        /// </summary>
        public void OnStart_Click(object sender, EventArgs e)
        {
            try
            {
                // Disable the menu to avoid cascade
                m_ContextMenu.MenuItems[m_StartServiceMenuIndex].Enabled = false;
                m_StartupServiceThread = new Thread(StartServiceThreadEntry);
                m_StartupServiceThread.Start();
            }
            catch
            {
                m_ReadersChecked = false;
                m_LicenseChecked = false;
                m_PlatformState = PlatformState.Disconnected;
                ShowBalloon(new BalloonInfo(Resources.Balloon_StartServiceErrorTitle, Resources.Balloon_ErrorText, ToolTipIcon.Error, m_Settings.BalloonTipTimeoutInMs));
            }
        }

        /// <summary>
        /// Mirrors OnStart_Click. Check for Update is disabled as well, because it requires a
        /// running, licensed platform.
        /// </summary>
        public void OnShutdown_Click(object sender, EventArgs e)
        {
            try
            {
                // Disable the menu to avoid cascade
                m_ContextMenu.MenuItems[m_ShutdownServiceMenuIndex].Enabled = false;
                m_ContextMenu.MenuItems[m_CheckForUpdateMenuIndex].Enabled = false;
                m_ShutdownServiceThread = new Thread(ShutdownServiceThreadEntry);
                m_ShutdownServiceThread.Start();
            }
            catch
            {
                m_ReadersChecked = false;
                m_LicenseChecked = false;
                m_PlatformState = PlatformState.Disconnected;
                ShowBalloon(new BalloonInfo(Resources.Balloon_StopServiceErrorTitle, Resources.Balloon_ErrorText, ToolTipIcon.Error, m_Settings.BalloonTipTimeoutInMs));
            }
        }

        /// <summary>
        /// The dialog is modal, so this handler blocks until it closes. A second request that
        /// arrives while it is open, such as another double-click, brings the open dialog forward.
        /// The field is nulled inside the using block before the form is disposed.
        /// </summary>
        public void OnSettings_Click(object sender, EventArgs e)
        {
            try
            {
                lock (typeof(SettingsForm))
                {
                    if (m_InstanceMiteTiaSettingsForm == null)
                    {
                        using (m_InstanceMiteTiaSettingsForm = new SettingsForm(m_Session, m_Settings))
                        {
                            m_InstanceMiteTiaSettingsForm.ShowDialog();
                            m_InstanceMiteTiaSettingsForm = null;
                            // Reloaded after the dialog closes, so sound changes made there take
                            // effect on the next PlaySoundEvent.
                            m_SoundSettings = SoundSettings.Load();
                        }
                    }
                    else
                    {
                        m_InstanceMiteTiaSettingsForm.BringToFront();
                    }
                }
            }
            catch
            {
                // Continue on failure
            }
        }

        /// <summary>
        /// The same form instance is reused for every click. A form shown with ShowDialog is hidden
        /// rather than disposed when it closes, so it can be shown again until Dispose releases it.
        /// </summary>
        public void OnSampleCollection_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_DocumentSampleCollectorSettingsForm != null)
                {
                    m_DocumentSampleCollectorSettingsForm.ShowDialog();
                }
            }
            catch
            {
                // Continue on failure
            }
        }

        /// <summary>
        /// When DisplayExitPrompt is set, the prompt decides: OK stores the prompt's "display
        /// again" choice and exits, and any other result keeps the application running. Without the
        /// prompt, the application exits directly.
        /// </summary>
        public void OnExit_Click(object sender, EventArgs e)
        {
            try
            {
                bool exit = true;

                if (Properties.Settings.Default.DisplayExitPrompt)
                {
                    lock (typeof(ExitForm))
                    {
                        if (m_InstanceExitForm == null)
                        {
                            using (m_InstanceExitForm = new ExitForm())
                            {
                                if (m_InstanceExitForm.ShowDialog() == DialogResult.OK)
                                {
                                    Properties.Settings.Default.DisplayExitPrompt = m_InstanceExitForm.DisplayExitPrompt;
                                    exit = true;
                                }
                                else
                                {
                                    exit = false;
                                }

                                m_InstanceExitForm = null;
                            }
                        }
                        else
                        {
                            m_InstanceExitForm.BringToFront();
                        }
                    }
                }

                if (exit)
                {
                    // Closing the hidden form is how the application shuts down. The actual work
                    // happens in HiddenForm_FormClosed.
                    m_HiddenForm.Close();
                }
            }
            catch
            {
                // Continue on failure
            }
        }

        /// <summary>
        /// Only the left button opens settings, which matches the default menu item.
        /// </summary>
        public void NotifyIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Left)
                {
                    OnSettings_Click(sender, e);
                }
            }
            catch
            {
                // Continue on failure
            }
        }

        /// <summary>
        /// Control.MouseButtons reports the buttons held at this moment. The balloon's action is
        /// launched only when the left button is down and the balloon carries an action file name.
        /// Clearing m_BalloonActive lets the next tick show the next queued balloon.
        /// </summary>
        public void NotifyIcon_BalloonTipClicked(object sender, EventArgs e)
        {
            try
            {
                if ((Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left && m_BalloonInfo.ActionFileName != null)
                {
                    this.TryStartProcess(m_BalloonInfo.ActionFileName, m_BalloonInfo.ActionVerb, m_BalloonInfo.ActionArgs);
                }
                m_BalloonActive = false;
            }
            catch
            {
                // Continue on failure
            }
        }

        /// <summary>
        /// Raised when a balloon times out or is dismissed. It frees the queue in the same way a
        /// click does.
        /// </summary>
        public void NotifyIcon_BalloonTipClosed(object sender, EventArgs e)
        {
            try
            {
                m_BalloonActive = false;
            }
            catch
            {
                // Continue on failure
            }
        }

        /// <summary>
        /// Polling the status backs up the PlatformStatusChanged event by using the same
        /// UpdatePlatformState path. Any exception is caught here, so the timer keeps running.
        /// </summary>
        public void OnTimerTick(object sender, EventArgs e)
        {
            try
            {
                // Update platform status
                PlatformState state = m_Session.PlatformStatus;
                UpdatePlatformState(state);

                // Process balloon tips
                if (m_BalloonTips.Count > 0 && m_BalloonActive == false)
                {
                    BalloonInfo info = (BalloonInfo)m_BalloonTips.Dequeue();
                    m_BalloonInfo = info;
                    m_BalloonActive = true;
                    m_NotifyIcon.ShowBalloonTip(info.Timeout, info.Title, info.Text, info.Icon);
                }
            }
            catch (Exception exception)
            {
                var errorMessage = exception.Message;
            }
        }

        /// <summary>
        /// Maps the authentication result to a sound event name. Skipped and any result not listed
        /// play nothing.
        /// </summary>
        private void OnDocumentComplete(DocumentEventArgs e)
        {
            try
            {
                switch (e.Document.DocumentInfo.Result)
                {
                    case TransactionDocument.AuthenticationResult.Unknown:
                        PlaySoundEvent("Unknown");
                        break;

                    case TransactionDocument.AuthenticationResult.Passed:
                        PlaySoundEvent("Passed");
                        break;

                    case TransactionDocument.AuthenticationResult.Failed:
                        PlaySoundEvent("Failed");
                        break;

                    case TransactionDocument.AuthenticationResult.Skipped:
                        break;

                    case TransactionDocument.AuthenticationResult.Caution:
                        PlaySoundEvent("Caution");
                        break;

                    case TransactionDocument.AuthenticationResult.Attention:
                        PlaySoundEvent("Attention");
                        break;
                }
            }
            catch
            {
                // Continue on failure
            }
        }

        private void OnDocumentFlip(MiteTiaSessionEventArgs e)
        {
            try
            {
                // Sound names must match event names in the active sound profile, ignoring case.
                // Unmatched names are silent.
                PlaySoundEvent("FlipDocument");
            }
            catch
            {
                // Continue on failure
            }
        }

        public void OnPlatformStatusChanged(PlatformStatusEventArgs e)
        {
            try
            {
                // The event-driven path into the same state update the timer uses, so both routes
                // keep the tooltip, icon and menu consistent.
                UpdatePlatformState(e.NewPlatformStatus);
            }
            catch
            {
                // Continue on failure
            }
        }

        public void OnPlatformError(PlatformErrorEventArgs e)
        {
            try
            {
                // Queues an error balloon and plays the "SystemError" sound. The balloon appears
                // on a later tick.
                ShowBalloon(new BalloonInfo(Resources.Balloon_PlatformErrorTitle, Resources.Balloon_ErrorText, ToolTipIcon.Error, m_Settings.BalloonTipTimeoutInMs));
                PlaySoundEvent("SystemError");
            }
            catch
            {
                // Continue on failure
            }
        }

        private void OnReaderDocumentInserted(MiteTiaSessionEventArgs e)
        {
            try
            {
                PlaySoundEvent("DocumentInserted");
            }
            catch
            {
                // Continue on failure
            }
        }

        private void OnReaderDocumentMayBeRemoved(MiteTiaSessionEventArgs e)
        {
            try
            {
                PlaySoundEvent("RemoveDocument");
            }
            catch
            {
                // Continue on failure
            }
        }

        public void OnReaderStatusChanged(ReaderStatusEventArgs e)
        {
            try
            {
                // Status changes go to the calibration check first. That check acts only on Online
                // readers; the switch below then plays a sound only for Online and Offline.
                UpdateReaderStatus(e.ReaderStatus, e.ReaderInfo);
                // Play notification sounds
                switch (e.ReaderStatus)
                {
                    case ReaderStatus.Offline:
                        PlaySoundEvent("ReaderOffline");
                        break;
                    case ReaderStatus.Online:
                        PlaySoundEvent("ReaderOnline");
                        break;
                }
            }
            catch
            {
                // Continue on failure
            }
        }

        /// <summary>
        /// Runs the automatic update check when either stored check date is before today. Each
        /// enabled check stamps its own date, and a disabled check leaves its date unchanged. For
        /// example, with product checks on and library checks off, the product date becomes today,
        /// the library date stays in the past, and later calls enter the block again but query only
        /// the product.
        /// </summary>
        private void CheckForUpdateBalloon()
        {
            bool valid = false;

            var today = DateTime.Today;
            var checkForUpdateDate = Properties.Settings.Default.CheckForUpdateDate;
            var checkForUpdateLibraryDate = Properties.Settings.Default.CheckForUpdateLibraryDate;
            if (Properties.Settings.Default.CheckForUpdateDate < today || Properties.Settings.Default.CheckForUpdateLibraryDate < today)
            {
                try
                {

                    ProductUpdate update = null;
                    ProductUpdate libraryUpdate = null;

                    if (SystemSettings.Default.ProductNotificationsEnabled)
                    {
                        update = SoftwareLicense.CheckForProductUpdate(SystemSettings.Default.LicenseServer, out valid);
                        Properties.Settings.Default.CheckForUpdateDate = today;
                    }

                    if (SystemSettings.Default.LibraryNotificationsEnabled)
                    {
                        var currentVersion = (m_Session != null) ? m_Session.LibraryVersion.ToString(4) : "0.0.0.0";
                        libraryUpdate = SoftwareLicense.CheckForLibraryUpdate(SystemSettings.Default.LicenseServer, ref valid, currentVersion);
                        Properties.Settings.Default.CheckForUpdateLibraryDate = today;
                    }

                    // Same decision table as OnCheckForUpdate_Click, except that when neither
                    // update is available no balloon is queued. Each balloon's action is the
                    // support link with no verb or arguments, so clicking it opens that link.
                    if (update != null && !update.IsBeta && (libraryUpdate == null || libraryUpdate.IsBeta))
                    {
                        // The product version is shown with three components and the library
                        // version with four.
                        ShowBalloon(new BalloonInfo(Resources.Balloon_SoftwareUpdateAvailableTitle, String.Format(Resources.Balloon_SoftwareUpdateAvailableText, update.Version.ToString(3), update.ReleaseDate, Environment.NewLine, m_TechnicalSupportClickToContactMessage), ToolTipIcon.Info, m_Settings.BalloonTipTimeoutInMs, m_TechnicalSupportLink, null, null));
                    }
                    else if ((update == null || update.IsBeta) && (libraryUpdate != null && !libraryUpdate.IsBeta))
                    {
                        ShowBalloon(new BalloonInfo(Resources.Balloon_LibraryUpdateAvailableTitle, String.Format(Resources.Balloon_LibraryUpdateAvailableText, libraryUpdate.Version.ToString(4), libraryUpdate.ReleaseDate, Environment.NewLine, m_TechnicalSupportClickToContactMessage), ToolTipIcon.Info, m_Settings.BalloonTipTimeoutInMs, m_TechnicalSupportLink, null, null));
                    }
                    else if (update != null && !update.IsBeta && libraryUpdate != null && !libraryUpdate.IsBeta)
                    {
                        ShowBalloon(new BalloonInfo(Resources.Balloon_SoftwareAndLibraryUpdateAvailableTitle, String.Format(Resources.Balloon_SoftwareAndLibraryUpdateAvailableText, update.Version.ToString(3), update.ReleaseDate, Environment.NewLine, libraryUpdate.Version.ToString(4), libraryUpdate.ReleaseDate, m_TechnicalSupportClickToContactMessage), ToolTipIcon.Info, m_Settings.BalloonTipTimeoutInMs, m_TechnicalSupportLink, null, null));
                    }
                }
                catch(Exception e)
                {
                    // do not throw
                    MessageBox.Show("Exception : " + e.Message);
                }
            }
        }

        /// <summary>
        /// Running service threads are interrupted first. User settings (stored update dates and
        /// the exit-prompt choice) are then saved before the message loop ends, so they persist.
        /// </summary>
        private void HiddenForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                InterruptRunningServiceThreads();
                Properties.Settings.Default.Save();
                Application.Exit();
            }
            catch
            {
                // Continue on failure
            }
        }

        

        /// <summary>
        /// Tooltip, icon and menu are recomputed only when the state changes. The license and
        /// reader checks below run on every call until their flags are set, so a check that could
        /// not run yet is retried on each tick.
        /// </summary>
        private void UpdatePlatformState(PlatformState state)
        {
            if (state != m_PlatformState)
            {
                // Update status bar and icon
                string status = null;
                switch (state)
                {
                    case PlatformState.ActivationRequired:
                        status = Resources.PlatformState_ActivationRequired;
                        break;
                    case PlatformState.Busy:
                        status = Resources.PlatformState_Busy;
                        break;
                    case PlatformState.Error:
                        status = Resources.PlatformState_Error;
                        break;
                    case PlatformState.Ready:
                        status = Resources.PlatformState_Ready;
                        break;
                    case PlatformState.Starting:
                        status = Resources.PlatformState_Starting;
                        break;
                    case PlatformState.Stopped:
                        status = Resources.PlatformState_Stopped;
                        break;
                    case PlatformState.Stopping:
                        status = Resources.PlatformState_Stopping;
                        break;
                    default:
                        status = Resources.PlatformState_Disconnected;
                        break;
                }

                // The tooltip reads as the product name, a colon and the status text for the
                // state. An unrecognised state shows the Disconnected text.
                m_NotifyIcon.Text = String.Format("{0}: {1}", Resources.ProductName, status);
                // Busy, Ready and Error show the running icon. Every other state, including
                // ActivationRequired, shows the stopped icon.
                switch (state)
                {
                    case PlatformState.Busy:
                    case PlatformState.Ready:
                    case PlatformState.Error:
                        if (m_IconState != IconState.Running)
                        {
                            m_NotifyIcon.Icon = Resources.ServiceRunning;
                            m_IconState = IconState.Running;
                        }
                        break;
                    default:
                        if (m_IconState != IconState.Stopped)
                        {
                            m_NotifyIcon.Icon = Resources.ServiceStopped;
                            m_IconState = IconState.Stopped;
                        }
                        break;
                }

                // Reset bits for restarting the service
                if (state == PlatformState.Stopped)
                {
                    // A Stopped state clears both flags, so the license and reader balloons appear
                    // again after the next start.
                    m_ReadersChecked = false;
                    m_LicenseChecked = false;
                }

                // Update menu
                if (state == PlatformState.ActivationRequired || state == PlatformState.Busy || state == PlatformState.Ready || state == PlatformState.Error)
                {
                    // Menu item Start ID Service is not available since service is already started
                    m_ContextMenu.MenuItems[m_StartServiceMenuIndex].Enabled = false;
                    // Menu item Shutdown ID Service is available since service is already started
                    m_ContextMenu.MenuItems[m_ShutdownServiceMenuIndex].Enabled = true;
                    // If license is activated, then enable check for update menu item
                    if(state != PlatformState.ActivationRequired)
                    {
                        // Check for Update is enabled when an evaluation or annual license has not
                        // expired or maintenance is still current. For example, a perpetual
                        // license whose maintenance ended yesterday leaves the item disabled. If
                        // reading LicenseInfo throws, the item keeps its previous setting.
                        var today = DateTime.Today;
                        try
                        {
                            LicenseInfo license = m_Session.LicenseInfo;
                            m_ContextMenu.MenuItems[m_CheckForUpdateMenuIndex].Enabled = ((license.EvalLicense && license.EvalExpirationDate >= today) ||
                                                                                           (license.AnnualLicense && license.AnnualExpirationDate >= today) ||
                                                                                            license.MaintenanceExpirationDate >= today);
                        }
                        catch (Exception exception)
                        {
                            var errorMessage = exception.Message;
                        }
                    }
                }
                else
                {
                    // Transitional and disconnected states disable all three items. The remaining
                    // states, which include Stopped, make only Start available.
                    if (state == PlatformState.Disconnected || state == PlatformState.Starting || state == PlatformState.Stopping)
                    {
                        // Menu item Start ID Service is not available since service is not started
                        m_ContextMenu.MenuItems[m_StartServiceMenuIndex].Enabled = false;
                        // Menu item Shutdown ID Service is not available since service is not started
                        m_ContextMenu.MenuItems[m_ShutdownServiceMenuIndex].Enabled = false;
                        // Menu item Check for Update is not available since service is not started
                        m_ContextMenu.MenuItems[m_CheckForUpdateMenuIndex].Enabled = false;
                    }
                    else
                    {
                        // Menu item Start ID Service is available since service is stopped
                        m_ContextMenu.MenuItems[m_StartServiceMenuIndex].Enabled = true;
                        // Menu item Shutdown ID Service is not available since service is stopped
                        m_ContextMenu.MenuItems[m_ShutdownServiceMenuIndex].Enabled = false;
                        // Menu item Check for Update is not available since service is not started
                        m_ContextMenu.MenuItems[m_CheckForUpdateMenuIndex].Enabled = false;
                    }

                }

                // Recorded last, so the comparison at the top of the next call sees the state that
                // the menu and icon now reflect.
                m_PlatformState = state;
            }

            if (!m_LicenseChecked)
            {
                // The current state is passed in. Inside UpdateLicenseStatus, m_PlatformState
                // equals this state, because it was either just assigned or already equal.
                UpdateLicenseStatus(state);
            }

            if (!m_ReadersChecked)
            {
                CheckReaderStatus(state);
            }
        }

        /// <summary>
        /// Readers are queried only while the platform is Ready or Busy. In other states the flag
        /// stays false and the check is retried on a later update.
        /// </summary>
        private void CheckReaderStatus(PlatformState state)
        {
            if (state != PlatformState.Ready && state != PlatformState.Busy)
            {
                return;
            }

            try
            {
                UpdateReaderStatus();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, Resources.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// When GetActiveReaders returns null, the method returns without setting the flag, so the
        /// query repeats on later updates. The flag is set only after every reader was passed to
        /// the calibration check.
        /// </summary>
        private void UpdateReaderStatus()
        {
            try
            {
                if (m_ReadersChecked)
                    return;

                // Broadcast online event for each installed reader
                if (m_Session.GetActiveReaders() == null)
                {
                    return; // No active readers
                }

                foreach (ReaderInfo info in m_Session.GetActiveReaders())
                {
                    UpdateReaderStatus(ReaderStatus.Online, info);
                }

                m_ReadersChecked = true;
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, Resources.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Only Online readers are checked. An uncalibrated reader queues a warning. A calibrated
        /// reader whose calibration is older than CalibrationAgeInDaysWarning days queues an info
        /// balloon. A threshold of zero or less turns the age warning off. For example, with a
        /// threshold of 365 and a calibration 400 days ago, 400 &gt; 365 and the balloon is queued.
        /// The serial suffix is " (SN# value)", or empty when the serial number is empty.
        /// </summary>
        private void UpdateReaderStatus(ReaderStatus status, ReaderInfo info)
        {
            try
            {
                if (status == ReaderStatus.Online)
                {
                    if (!info.Calibrated)
                    {
                        string serialNumber = info.SerialNumber.Length > 0 ? String.Format(" (SN# {0})", info.SerialNumber) : String.Empty;
                        ShowBalloon(new BalloonInfo(String.Format(Resources.Balloon_ReaderCalibrationRequiredTitle, info.DeviceName), String.Format(Resources.Balloon_ReaderCalibrationRequiredText, info.DeviceName, serialNumber, Environment.NewLine), ToolTipIcon.Warning, m_Settings.BalloonTipTimeoutInMs));
                    }
                    else
                    {
                        TimeSpan delta = DateTime.Now - info.CalibrationDate;
                        if (m_Settings.CalibrationAgeInDaysWarning > 0 && delta.TotalDays > m_Settings.CalibrationAgeInDaysWarning)
                        {
                            string serialNumber = info.SerialNumber.Length > 0 ? String.Format(" (SN# {0})", info.SerialNumber) : String.Empty;
                            ShowBalloon(new BalloonInfo(String.Format(Resources.Balloon_ReaderCalibrationRequiredTitle, info.DeviceName), String.Format(Resources.Balloon_ReaderCalibrationExpiredText, info.DeviceName, serialNumber, Environment.NewLine), ToolTipIcon.Info, m_Settings.BalloonTipTimeoutInMs));
                        }
                    }
                }
            }
            catch
            {
                // Continue on failure
            }
        }

        /// <summary>
        /// Looks up the first event in the active profile whose name matches, ignoring case.
        /// Missing sound settings, an unknown event name or an event without a file all result in
        /// silence.
        /// </summary>
        private void PlaySoundEvent(String eventName)
        {
            if (m_SoundSettings != null)
            {
                SoundEvent ev = m_SoundSettings.ActiveProfile.Events.Where(it => String.Compare(it.Name, eventName, true) == 0).FirstOrDefault();
                if (ev != null)
                {
                    if(ev.File != null)
                    {
                        ev.File.Play();
                    }
                }
            }
        }

        /// <summary>
        /// The first branch takes absolute URIs; a rooted Windows path also parses as an absolute
        /// file URI and takes that branch. Other names are resolved to an absolute path and used
        /// only if the file exists. When neither branch yields a target, nothing is launched and no
        /// message is shown.
        /// </summary>
        private void TryStartProcess(string actionFileName, string actionVerb, string actionArgs)
        {
            try
            {
                string result = null;
                Uri uri;

                if (Uri.TryCreate(actionFileName, UriKind.Absolute, out uri))
                {
                    // Action file name is a valid Uri
                    result = uri.ToString();
                }
                else
                {
                    // Action file name may be a file name, try native open
                    FileInfo fileInfo = new FileInfo(AbsolutePath.GetAbsolutePath(actionFileName));
                    if (fileInfo.Exists)
                    {
                        result = fileInfo.FullName;
                    }
                }

                if (result != null)
                {
                    ProcessStartInfo info = new ProcessStartInfo();
                    info.FileName = result;
                    info.Verb = actionVerb;
                    info.Arguments = actionArgs;
                    // With ErrorDialog set, the system reports a start failure itself. A
                    // Win32Exception is therefore dropped silently, while other exceptions are
                    // shown in a message box.
                    info.ErrorDialog = true;

                    Process.Start(info);
                }
            }
            catch (Win32Exception)
            {
                // ignore cancellations by end user
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, Resources.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Runs only in Ready, Busy or ActivationRequired. The flag is set right after LicenseInfo
        /// is read: a failure during that read leaves it false so the check is retried, but a later
        /// failure does not. The branches are tested in order: evaluation license, then annual
        /// license, then not activated, then an activated license with notifications enabled, which
        /// is checked for maintenance. The update check runs only in the unexpired evaluation,
        /// annual and maintenance paths.
        /// </summary>
        private void UpdateLicenseStatus(PlatformState state)
        {
            try
            {
                if (state != PlatformState.Ready && state != PlatformState.Busy && state != PlatformState.ActivationRequired)
                {
                    return;
                }

                LicenseInfo license = m_Session.LicenseInfo;

                m_LicenseChecked = true;

                DateTime today = System.DateTime.Today;

                if (license.EvalLicense)
                {
                    if (license.EvalExpirationDate < today)
                    {
                        ShowBalloon(new BalloonInfo(Resources.Balloon_LicenseEvaluationExpiredTitle, String.Format(Resources.Balloon_LicenseEvaluationExpiredText, Environment.NewLine), ToolTipIcon.Warning, m_Settings.BalloonTipTimeoutInMs, m_Settings.ActivationActionFileName, m_Settings.ActivationActionVerb, m_Settings.ActivationActionArgs));
                    }
                    else
                    {
                        TimeSpan delta = (license.EvalExpirationDate - today);
                        // The remaining days are compared with the warning window, and the balloon
                        // shows that count. For example, 10 days left with a 14-day window gives
                        // 10 ≤ 14, so the balloon is queued with 10. The annual branch below works
                        // the same way with its own window.
                        if (delta.TotalDays <= m_Settings.EvalLicenseWarningInDays)
                        {
                            ShowBalloon(new BalloonInfo(String.Format(Resources.Balloon_LicenseEvaluationExpiringTitle, delta.TotalDays), String.Format(Resources.Balloon_LicenseEvaluationExpiringText, delta.TotalDays, Environment.NewLine), ToolTipIcon.Warning, m_Settings.BalloonTipTimeoutInMs, m_Settings.ActivationActionFileName, m_Settings.ActivationActionVerb, m_Settings.ActivationActionArgs));
                        }

                        if (SystemSettings.Default.ProductNotificationsEnabled || SystemSettings.Default.LibraryNotificationsEnabled)
                        {
                            CheckForUpdateBalloon();
                        }
                    }
                }
                else if (license.AnnualLicense)
                {
                    if (license.AnnualExpirationDate < today)
                    {
                        ShowBalloon(new BalloonInfo(Resources.Balloon_LicenseAnnualExpiredTitle, String.Format(Resources.Balloon_LicenseAnnualExpiredText, Environment.NewLine), ToolTipIcon.Warning, m_Settings.BalloonTipTimeoutInMs, m_Settings.ActivationActionFileName, m_Settings.ActivationActionVerb, m_Settings.ActivationActionArgs));
                    }
                    else
                    {
                        TimeSpan delta = (license.AnnualExpirationDate - today);
                        if (delta.TotalDays <= m_Settings.AnnualLicenseWarningInDays)
                        {
                            ShowBalloon(new BalloonInfo(String.Format(Resources.Balloon_LicenseAnnualExpiringTitle, delta.TotalDays), String.Format(Resources.Balloon_LicenseAnnualExpiringText, delta.TotalDays, Environment.NewLine), ToolTipIcon.Warning, m_Settings.BalloonTipTimeoutInMs, m_Settings.ActivationActionFileName, m_Settings.ActivationActionVerb, m_Settings.ActivationActionArgs));
                        }

                        if (SystemSettings.Default.ProductNotificationsEnabled || SystemSettings.Default.LibraryNotificationsEnabled)
                        {
                            CheckForUpdateBalloon();
                        }
                    }
                }
                else if (!license.Activated)
                {
                    // m_PlatformState equals the state passed in here. ActivationRequired produces
                    // a warning with the "required" text; other states produce an info balloon
                    // with the "optional" text.
                    if (m_PlatformState == PlatformState.ActivationRequired)
                    {
                        ShowBalloon(new BalloonInfo(Resources.Balloon_ActivationRequiredTitle, String.Format(Resources.Balloon_ActivationRequiredText, Environment.NewLine), ToolTipIcon.Warning, m_Settings.BalloonTipTimeoutInMs, m_Settings.ActivationActionFileName, m_Settings.ActivationActionVerb, m_Settings.ActivationActionArgs));
                    }
                    else
                    {
                        ShowBalloon(new BalloonInfo(Resources.Balloon_ActivationRequiredTitle, String.Format(Resources.Balloon_ActivationOptionalText, Environment.NewLine), ToolTipIcon.Info, m_Settings.BalloonTipTimeoutInMs, m_Settings.ActivationActionFileName, m_Settings.ActivationActionVerb, m_Settings.ActivationActionArgs));
                    }
                }
                else if (SystemSettings.Default.ProductNotificationsEnabled || SystemSettings.Default.LibraryNotificationsEnabled)
                {
                    if (license.MaintenanceExpirationDate < today)
                    {
                        ShowBalloon(new BalloonInfo(Resources.Balloon_LicenseMaintenanceExpiredTitle, String.Format(Resources.Balloon_LicenseMaintenanceExpiredText, Environment.NewLine), ToolTipIcon.Warning, m_Settings.BalloonTipTimeoutInMs, m_Settings.ActivationActionFileName, m_Settings.ActivationActionVerb, m_Settings.ActivationActionArgs));
                    }
                    else
                    {
                        TimeSpan delta = (license.MaintenanceExpirationDate - today);
                        // Maintenance warnings appear only on the exact day counts listed in the
                        // settings, after the fractional part is dropped by the cast. For example,
                        // with intervals 30, 7 and 1, seven days left queues a balloon and eight
                        // days left does not.
                        if (m_Settings.MaintenanceWarningIntervalsInDays.Contains((int)delta.TotalDays))
                        {
                            ShowBalloon(new BalloonInfo(String.Format(Resources.Balloon_LicenseMaintenanceExpiringTitle, delta.TotalDays), String.Format(Resources.Balloon_LicenseMaintenanceExpiringText, delta.TotalDays, Environment.NewLine), ToolTipIcon.Warning, m_Settings.BalloonTipTimeoutInMs, m_Settings.ActivationActionFileName, m_Settings.ActivationActionVerb, m_Settings.ActivationActionArgs));
                        }

                        CheckForUpdateBalloon();
                    }
                }
            }
            catch (Exception exception)
            {
                var errorMessage = exception.Message;
            }
        }

        /// <summary>
        /// Only queues the balloon. OnTimerTick displays it later, one balloon at a time.
        /// </summary>
        private void ShowBalloon(BalloonInfo info)
        {
            m_BalloonTips.Enqueue(info);
        }

        /// <summary>
        /// A value type, so m_BalloonInfo holds its own copy of whichever balloon was dequeued. The
        /// four-argument constructor leaves the action fields null, and clicking such a balloon
        /// launches nothing.
        /// </summary>
        private struct BalloonInfo
        {
            public String Title;
            public String Text;
            public ToolTipIcon Icon;
            public int Timeout;
            public String ActionFileName;
            public String ActionVerb;
            public String ActionArgs;

            public BalloonInfo(String title, String text, ToolTipIcon icon, int timeout)
            {
                this.Title = title;
                this.Text = text;
                this.Icon = icon;
                this.Timeout = timeout;
                this.ActionFileName = null;
                this.ActionVerb = null;
                this.ActionArgs = null;
            }

            public BalloonInfo(String title, String text, ToolTipIcon icon, int timeout, String actionFileName, String actionVerb, String actionArgs)
            {
                this.Title = title;
                this.Text = text;
                this.Icon = icon;
                this.Timeout = timeout;
                this.ActionFileName = actionFileName;
                this.ActionVerb = actionVerb;
                this.ActionArgs = actionArgs;
            }
        }

        /// <summary>
        /// Runs on the start worker thread. The flags are cleared before StartService, so the
        /// license and reader checks run again once the platform comes up. On failure, the state is
        /// set to Disconnected so the next reported state that differs from it refreshes the menu,
        /// and an error balloon is queued. The thread field is cleared however the method ends.
        /// </summary>
        private void StartServiceThreadEntry()
        {
            try
            {
                m_ReadersChecked = false;
                m_LicenseChecked = false;

                m_Session.StartService();
            }
            catch
            {
                ShowBalloon(new BalloonInfo(Resources.Balloon_StartServiceErrorTitle, Resources.Balloon_ErrorText, ToolTipIcon.Error, m_Settings.BalloonTipTimeoutInMs));
                m_PlatformState = PlatformState.Disconnected;
            }
            finally
            {
                m_StartupServiceThread = null;
            }
        }

        /// <summary>
        /// Runs on the stop worker thread. The flags are cleared only after StopService returns
        /// without throwing. On failure, the method queues an error balloon and marks the state
        /// Disconnected, as the start path does.
        /// </summary>
        private void ShutdownServiceThreadEntry()
        {
            try
            {
                m_Session.StopService();

                m_ReadersChecked = false;
                m_LicenseChecked = false;
            }
            catch
            {
                ShowBalloon(new BalloonInfo(Resources.Balloon_StopServiceErrorTitle, Resources.Balloon_ErrorText, ToolTipIcon.Error, m_Settings.BalloonTipTimeoutInMs));
                m_PlatformState = PlatformState.Disconnected;
            }
            finally
            {
                m_ShutdownServiceThread = null;
            }
        }

        /// <summary>
        /// Thread.Interrupt takes effect only when the thread is blocked in a wait, sleep or join.
        /// The resulting ThreadInterruptedException is caught by the entry method's catch, which
        /// queues an error balloon. Each Join waits at most 5000 ms, so shutdown can wait up to
        /// about ten seconds when both threads are alive.
        /// </summary>
        private void InterruptRunningServiceThreads()
        {
            if (m_ShutdownServiceThread != null && m_ShutdownServiceThread.IsAlive)
            {
                m_ShutdownServiceThread.Interrupt();
                m_ShutdownServiceThread.Join(5000); // Wait up to 5000 ms
            }

            if (m_StartupServiceThread != null && m_StartupServiceThread.IsAlive)
            {
                m_StartupServiceThread.Interrupt();
                m_StartupServiceThread.Join(5000); // Wait up to 5000 ms
            }
        }
    }
}
