/*
 * Shows the state of one Windows service, whose name comes from resources, on a settings tab, and
 * lets the user start or stop it and pick the service language. Initialize stores the host form,
 * creates the ServiceController, fills the controls and starts a timer. From then on, every tick
 * re-reads the service status and its startup type. The startup type is read through advapi32
 * calls on the controller's native handle. A new language choice enables the host's Apply button,
 * and DataPassedValidation writes it into SystemSettings.Default, since SaveData does nothing.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.Platform.SystemTray.Properties;
using CaldaVel.Common;
using System.ServiceProcess;

namespace CaldaVel.MiteTia.Platform.SystemTray
{
    #region Service Settings Control

    /// <summary>
    /// Control to modify service settings
    /// </summary>
    internal class ServiceSettingsControl : UserControl, ITabPageListener
    {
        #region Constants

        /// <summary>
        /// Win32 service control manager values: the start types found in dwStartType, the info
        /// level for querying delayed auto-start, and the marker that tells ChangeServiceConfig to
        /// leave a field unchanged.
        /// </summary>
        private const uint SERVICE_NO_CHANGE = 0xFFFFFFFF;
        private const uint SERVICE_AUTO_START = 0x00000002;
        private const uint SERVICE_CONFIG_DELAYED_AUTO_START_INFO = 3;
        private const uint SERVICE_DEMAND_START = 0x00000003;
        private const uint SERVICE_DISABLED = 0x00000004;

        #endregion

        #region Class Level Member Variables

        /// <summary>
        /// Host form that supplies the wait cursor, message box owner and caption, and the Apply
        /// button; it is set only by Initialize.
        /// </summary>
        private SettingsForm _tabControlHostForm;

        /// <summary>
        /// Created in Initialize and disposed in Dispose; every status and handle query goes
        /// through this one instance.
        /// </summary>
        private ServiceController _controller;

        #endregion

        #region Enumerations

        /// <summary>
        /// Startup types as this control reports them; AutomaticDelay separates delayed auto-start
        /// from plain auto-start, which share one native start type.
        /// </summary>
        private enum StartupType
        {
            Unknown = 0,
            Automatic = 1,
            AutomaticDelay = 2,
            Manual = 3,
            Disabled = 4
        }

        #endregion

        #region Call Windows API

        /// <summary>
        /// Managed mirror of the native service configuration record; the field order must match
        /// the native layout because PtrToStructure copies the fields in declaration order.
        /// </summary>
        private struct QUERY_SERVICE_CONFIG
        {
            public uint dwServiceType;
            public uint dwStartType;
            public uint dwErrorControl;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpBinaryPathName;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpLoadOrderGroup;

            public uint dwTagId;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpDependencies;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpServiceStartName;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpDisplayName;
        }

        private struct SERVICE_DELAYED_AUTO_START_INFO
        {
            /// <summary>
            /// A bool field in a marshalled struct maps to a 4-byte Win32 BOOL by default, which
            /// matches the native field.
            /// </summary>
            public bool fDelayedAutostart;
        }

        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfig", SetLastError = true,
            CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool ChangeServiceConfig(IntPtr hService, uint dwServiceType, uint dwStartType,
            uint dwErrorControl, [MarshalAs(UnmanagedType.LPWStr)]string lpBinaryPathName,
            [MarshalAs(UnmanagedType.LPWStr)]string lpLoadOrderGroup, IntPtr lpdwTagId,
            [MarshalAs(UnmanagedType.LPWStr)]string lpDependencies, [MarshalAs(UnmanagedType.LPWStr)]string lpServiceStartName,
            [MarshalAs(UnmanagedType.LPWStr)]string lpPassword, [MarshalAs(UnmanagedType.LPWStr)]string lpDisplayName);

        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfig2", SetLastError = true,
            CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool ChangeServiceConfig2(IntPtr hService, uint dwInfoLevel, IntPtr lpInfo);

        /// <summary>
        /// Called twice by GetStartupType: first with a zero-size buffer to learn the size needed,
        /// then with a buffer of that size.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "QueryServiceConfig", SetLastError = true,
            CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool QueryServiceConfig(IntPtr hService,
            IntPtr lpServiceConfig, uint cbBufSize, [Out] out uint pcbBytesNeeded);


        [DllImport("advapi32.dll", EntryPoint = "QueryServiceConfig2", SetLastError = true,
            CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool QueryServiceConfig2(IntPtr hService, uint dwInfoLevel,
            [Out] IntPtr lpBuffer, uint cbBufSize, out uint pcbBytesNeeded);

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs an instance
        /// </summary>
        public ServiceSettingsControl()
        {
            // Builds the child controls only; nothing is bound to the service until Initialize
            // runs.
            InitializeComponent();
        }

        #endregion

        #region Operations

        /// <summary>
        /// Initializes the tab page
        /// </summary>
        /// <param name="tabControlHostForm">The form hosting the tabbed control</param>
        public void Initialize(SettingsForm tabControlHostForm)
        {
            // Save tab control host form
            _tabControlHostForm = tabControlHostForm;

            // The status and startup type are read through this controller, so it must exist
            // before UpdateControls and before the timer starts.
            _controller = new ServiceController(Resources.ServiceName_MiteTia);

            // Shows the current status before the first timer tick, which would otherwise leave
            // the labels blank for the first interval.
            UpdateControls();
            _languageComboBox.Enabled = true;
            foreach (var lang in SupportedLanguages.Instance.LangList)
            {
                _languageComboBox.Items.Add(lang);
            }
            // Selects the entry that matches the saved culture name. Setting it here raises
            // SelectedIndexChanged, which enables the host's Apply button.
            _languageComboBox.SelectedItem = (SupportedLanguages.Instance.ToStringLangListItem(SystemSettings.Default.ServiceLanguage));

            // Turns on periodic polling (every 2000 ms as set in InitializeComponent), so the
            // status follows changes made outside this control.
            _timer.Enabled = true;
        }

        /// <summary>
        /// Listen for tab being modified to put everything if needed.
        /// </summary>
        public void UpdateListener()
        {
            // Overwrites the startup type label with a build-dependent text; the next timer tick
            // replaces it with the value read from the service.
            _startupTypeLabel.Text = Log.IsProductionBuild ? Resources.StartupType_Automatic : Resources.StartupType_Manual;
            _languageComboBox.SelectedItem = (SupportedLanguages.Instance.ToStringLangListItem(SystemSettings.Default.ServiceLanguage));
        }

        /// <summary>
        /// Check if data is valid
        /// </summary>
        public bool DataPassedValidation()
        {
            // Writes the chosen language into the settings as a side effect and always reports
            // success. It expects an item to be selected.
            SystemSettings.Default.ServiceLanguage = SupportedLanguages.Instance.ToCultureInfoName(_languageComboBox.SelectedItem.ToString());
            return true;
        }

        /// <summary>
        /// Save data after validation
        /// </summary>
        public void SaveData()
        {
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Returns Unknown whenever the service cannot be queried, since every exception is
        /// swallowed below, and also for any start type not handled by the switch.
        /// </summary>
        private StartupType GetStartupType()
        {
            StartupType type = StartupType.Unknown;

            try
            {
                // Refresh drops cached data so that the handle and status reflect the service now.
                _controller.Refresh();

                // Disposing the SafeHandle closes the native handle, so the raw pointer taken from
                // it is used only inside this block.
                using (SafeHandle handle = _controller.ServiceHandle)
                {
                    IntPtr serviceConfig = IntPtr.Zero;
                    IntPtr delayInfo = IntPtr.Zero;

                    try
                    {
                        IntPtr hService = handle.DangerousGetHandle();

                        uint dwBytesNeeded;
                        // Size probe: the call is expected to fail and report the buffer size
                        // through dwBytesNeeded, so its return value is ignored.
                        QueryServiceConfig(hService, IntPtr.Zero, 0, out dwBytesNeeded);

                        // The buffer also holds the strings that the struct's pointers refer to,
                        // which is why the reported size is used rather than the struct size.
                        serviceConfig = Marshal.AllocHGlobal((int) dwBytesNeeded);

                        if (QueryServiceConfig(hService, serviceConfig, dwBytesNeeded, out dwBytesNeeded))
                        {
                            QUERY_SERVICE_CONFIG serviceConfigStruct = (QUERY_SERVICE_CONFIG) Marshal.PtrToStructure(
                                serviceConfig, typeof(QUERY_SERVICE_CONFIG));

                            switch (serviceConfigStruct.dwStartType)
                            {
                                case SERVICE_AUTO_START:
                                    // The delayed auto-start query is made only on OS major
                                    // versions above 5. On older versions auto-start is always
                                    // reported as plain Automatic.
                                    if (Environment.OSVersion.Version.Major > 5)
                                    {
                                        dwBytesNeeded = (uint) Marshal.SizeOf(typeof(SERVICE_DELAYED_AUTO_START_INFO));

                                        delayInfo = Marshal.AllocHGlobal((int) dwBytesNeeded);

                                        // If this query fails, type stays Unknown even though the
                                        // service is set to auto-start.
                                        if (QueryServiceConfig2(hService,
                                            SERVICE_CONFIG_DELAYED_AUTO_START_INFO,
                                            delayInfo, dwBytesNeeded, out dwBytesNeeded))
                                        {
                                            SERVICE_DELAYED_AUTO_START_INFO delayInfoStruct = (SERVICE_DELAYED_AUTO_START_INFO)
                                                Marshal.PtrToStructure(delayInfo, typeof(SERVICE_DELAYED_AUTO_START_INFO));

                                            type = (delayInfoStruct.fDelayedAutostart ?
                                                StartupType.AutomaticDelay : StartupType.Automatic);
                                        }
                                    }
                                    else
                                    {
                                        type = StartupType.Automatic;
                                    }

                                    break;
                                case SERVICE_DEMAND_START:
                                    type = StartupType.Manual;
                                    break;
                                case SERVICE_DISABLED:
                                    type = StartupType.Disabled;
                                    break;
                            }
                        }
                    }
                    finally
                    {
                        // Both buffers are freed in finally, so an exception from a query or from
                        // PtrToStructure does not leak them.
                        if (serviceConfig != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(serviceConfig);
                        }

                        if (delayInfo != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(delayInfo);
                        }
                    }
                }
            }
            catch
            {
            }

            return type;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Wraps a StartupType so that list controls display its localized text through ToString;
        /// unlisted values show the Unknown text.
        /// </summary>
        private class StartupTypeItem
        {
            private StartupType _type;

            public StartupTypeItem(StartupType type)
            {
                _type = type;
            }

            public override string ToString()
            {
                switch (_type)
                {
                    case StartupType.Automatic:
                        return Resources.StartupType_Automatic;
                    case StartupType.AutomaticDelay:
                        return Resources.StartupType_AutomaticDelayedStart;
                    case StartupType.Disabled:
                        return Resources.StartupType_Disabled;
                    case StartupType.Manual:
                        return Resources.StartupType_Manual;
                    default:
                        return Resources.StartupType_Unknown;
                }
            }

            public StartupType Type
            {
                get { return _type; }
            }
        }

        private void StartButton_Click(object sender, EventArgs e)
        {
            try
            {
                _tabControlHostForm.Cursor = Cursors.WaitCursor;

                // Start asks the service manager to start the service and returns without waiting
                // for it to run.
                _controller.Start();

                _statusLabel.Text = Resources.ServiceStatus_Starting;

                // Both buttons stay disabled until a timer tick reads the new status and
                // re-enables the right one.
                _startButton.Enabled = false;
                _stopButton.Enabled = false;
            }
            catch
            {
                // A failed start request (for example a disabled service or missing rights) is
                // reported in a modal box owned by the host form.
                MessageBox.Show(_tabControlHostForm, Resources.StartServiceFailed,
                    _tabControlHostForm.Text, MessageBoxButtons.OK,
                    MessageBoxIcon.Stop);
            }
            finally
            {
                _tabControlHostForm.Cursor = Cursors.Default;
            }
        }

        private void StopButton_Click(object sender, EventArgs e)
        {
            try
            {
                _tabControlHostForm.Cursor = Cursors.WaitCursor;

                // Like Start, Stop returns at once, so the status label shows the pending state
                // until the next poll.
                _controller.Stop();

                _statusLabel.Text = Resources.ServiceStatus_Stopping;

                _startButton.Enabled = false;
                _stopButton.Enabled = false;
            }
            catch
            {
                MessageBox.Show(_tabControlHostForm, Resources.StopServiceFailed,
                    _tabControlHostForm.Text, MessageBoxButtons.OK,
                    MessageBoxIcon.Stop);
            }
            finally
            {
                _tabControlHostForm.Cursor = Cursors.Default;
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            UpdateControls();
        }

        #endregion

        #region Operations

        /// <summary>
        /// Updates the control
        /// </summary>
        private void UpdateControls()
        {
            // Read before the status switch because the Stopped case uses it: a disabled service
            // cannot be started, so Start stays greyed out.
            StartupType startupType = GetStartupType();

            try
            {
                // Statuses not listed here, such as Paused, leave the label and buttons as they
                // were.
                switch (_controller.Status)
                {
                    case ServiceControllerStatus.Running:
                        _statusLabel.Text = Resources.ServiceStatus_Running;

                        _startButton.Enabled = false;
                        _stopButton.Enabled = true;
                        break;
                    case ServiceControllerStatus.StartPending:
                        _statusLabel.Text = Resources.ServiceStatus_Starting;

                        _startButton.Enabled = false;
                        _stopButton.Enabled = false;
                        break;
                    case ServiceControllerStatus.Stopped:
                        _statusLabel.Text = Resources.ServiceStatus_Stopped;

                        _startButton.Enabled = (startupType != StartupType.Disabled);
                        _stopButton.Enabled = false;
                        break;
                    case ServiceControllerStatus.StopPending:
                        _statusLabel.Text = Resources.ServiceStatus_Stopping;

                        _startButton.Enabled = false;
                        _stopButton.Enabled = false;
                        break;
                }
            }
            catch
            {
                // Reading Status throws when the service cannot be reached (for example when it is
                // not installed), so both actions are disabled.
                _statusLabel.Text = Resources.ServiceStatus_Unknown;

                _startButton.Enabled = false;
                _stopButton.Enabled = false;
            }

            // Shows the enum member name, e.g. AutomaticDelay, not the localized text that
            // StartupTypeItem would give.
            _startupTypeLabel.Text = startupType.ToString();
        }

        #endregion

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any change of language marks the settings as modified on the host form.
            _tabControlHostForm.EnableApplyButton();
        }

        #region IDisposable Members

        /// <summary>
        /// Clean up any resources being used
        /// </summary>
        /// <param name="disposing">Whether or not to dispose managed objects</param>
        protected override void Dispose(bool disposing)
        {
            // Managed members are released only on explicit disposal, not when called from a
            // finalizer.
            if (disposing)
            {
                if (_controller != null)
                {
                    _controller.Dispose();
                }

                if (components != null)
                {
                    // The timer was created with this container, so disposing it also stops and
                    // releases the timer.
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Designer Generated Code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ServiceSettingsControl));
            Label label = new Label();
            GroupBox _serviceGroupBox = new GroupBox();
            this._statusLabel = new Label();
            this._startButton = new Button();
            this._stopButton = new Button();
            Label label2 = new Label();
            GroupBox _startupGroupBox = new GroupBox();
            this._startupTypeLabel = new Label();
            this._timer = new Timer(this.components);
            this.groupBox3 = new GroupBox();
            this._languageComboBox = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            Label label1 = new Label();
            _serviceGroupBox.SuspendLayout();
            _startupGroupBox.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // label4
            // 
            resources.ApplyResources(label, "label4");
            label.Name = "label4";
            // 
            // _serviceGroupBox
            // 
            resources.ApplyResources(_serviceGroupBox, "groupBox1");
            _serviceGroupBox.Controls.Add(this._statusLabel);
            _serviceGroupBox.Controls.Add(this._startButton);
            _serviceGroupBox.Controls.Add(this._stopButton);
            _serviceGroupBox.Controls.Add(label2);
            _serviceGroupBox.Name = "groupBox1";
            _serviceGroupBox.TabStop = false;
            // 
            // _statusLabel
            // 
            this._statusLabel.BorderStyle = BorderStyle.Fixed3D;
            resources.ApplyResources(this._statusLabel, "_statusLabel");
            this._statusLabel.Name = "_statusLabel";
            this._statusLabel.UseMnemonic = false;
            // 
            // _startButton
            // 
            resources.ApplyResources(this._startButton, "_startButton");
            this._startButton.Name = "_startButton";
            this._startButton.UseVisualStyleBackColor = true;
            this._startButton.Click += new EventHandler(this.StartButton_Click);
            // 
            // _stopButton
            // 
            resources.ApplyResources(this._stopButton, "_stopButton");
            this._stopButton.Name = "_stopButton";
            this._stopButton.UseVisualStyleBackColor = true;
            this._stopButton.Click += new EventHandler(this.StopButton_Click);
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // _startupGroupBox
            // 
            resources.ApplyResources(_startupGroupBox, "groupBox2");
            _startupGroupBox.Controls.Add(this._startupTypeLabel);
            _startupGroupBox.Controls.Add(label);
            _startupGroupBox.Name = "groupBox2";
            _startupGroupBox.TabStop = false;
            // 
            // _startupTypeLabel
            // 
            this._startupTypeLabel.BorderStyle = BorderStyle.Fixed3D;
            resources.ApplyResources(this._startupTypeLabel, "_startupTypeLabel");
            this._startupTypeLabel.Name = "_startupTypeLabel";
            this._startupTypeLabel.UseMnemonic = false;
            // 
            // _timer
            // 
            this._timer.Interval = 2000;
            this._timer.Tick += new EventHandler(this.Timer_Tick);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Controls.Add(this._languageComboBox);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // _languageComboBox
            // 
            this._languageComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._languageComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._languageComboBox, "_languageComboBox");
            this._languageComboBox.Name = "_languageComboBox";
            this._languageComboBox.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            label1.UseMnemonic = false;
            // 
            // ServiceSettingsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(_startupGroupBox);
            this.Controls.Add(_serviceGroupBox);
            this.Controls.Add(label1);
            this.Name = "ServiceSettingsControl";
            _serviceGroupBox.ResumeLayout(false);
            _serviceGroupBox.PerformLayout();
            _startupGroupBox.ResumeLayout(false);
            _startupGroupBox.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        #region Class Level Member Variables

        private IContainer components;
        private Button _stopButton;
        private Button _startButton;
        private Label _statusLabel;
        /// <summary>
        /// Created inside the components container; its Tick drives UpdateControls.
        /// </summary>
        private Timer _timer;
        private Label _startupTypeLabel;
        private GroupBox groupBox3;
        private ComboBox _languageComboBox;
        private Label label3;
        #endregion
    }

    #endregion
}
