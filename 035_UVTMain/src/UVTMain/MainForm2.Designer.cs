using System.Windows.Forms;

namespace UVTMain
{
    partial class MainForm2
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Lays out the window: title bar, the Home / Results / Settings / Exports pages, the status bar.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            // The theme package ships embedded in the program.
            Telerik.WinControls.ThemeResolutionService.LoadPackageStream(new System.IO.MemoryStream(Properties.Resources.FFMetroPurple));
            Telerik.WinControls.ThemeResolutionService.ApplicationThemeName = Program.themeName;
            this.radTitleBar1 = new Telerik.WinControls.UI.RadTitleBar();
            this.roundRectShape1 = new Telerik.WinControls.RoundRectShape(this.components);
            this.telerikMetroBlueTheme1 = new Telerik.WinControls.Themes.TelerikMetroBlueTheme();
            this.radThemeManager1 = new Telerik.WinControls.RadThemeManager(this.components);
            this.rpvTop = new Telerik.WinControls.UI.RadPageView();
            this.rpvResults = new Telerik.WinControls.UI.RadPageView();
            this.rpvSettings = new Telerik.WinControls.UI.RadPageView();
            this.radStatusStrip1 = new Telerik.WinControls.UI.RadStatusStrip();
            this.lblExceptionMessage = new Telerik.WinControls.UI.RadLabelElement();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblEventMessages = new Telerik.WinControls.UI.RadLabel();
            this.lblScannerStatus = new Telerik.WinControls.UI.RadLabel();
            this.lblVersion = new Telerik.WinControls.UI.RadLabel();
            this.lblAssureVersion = new Telerik.WinControls.UI.RadLabel();
            this.lblAssLibVersion = new Telerik.WinControls.UI.RadLabel();
            this.automaticUpdater1 = new wyDay.Controls.AutomaticUpdater();
            this.backgroundWorkerSample = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerReport = new System.ComponentModel.BackgroundWorker();
            this.pvpHomeParent = new Telerik.WinControls.UI.RadPageViewPage();
            this.pvpResultsParent = new Telerik.WinControls.UI.RadPageViewPage();
            this.pvpSettingsParent = new Telerik.WinControls.UI.RadPageViewPage();
            this.pvpExportsParent = new Telerik.WinControls.UI.RadPageViewPage();
            this.pvpResultsMain = new Telerik.WinControls.UI.RadPageViewPage();
            this.pvpResultsImages = new Telerik.WinControls.UI.RadPageViewPage();
            this.pvpResultsBiographic = new Telerik.WinControls.UI.RadPageViewPage();
            this.pvpResultsAuthentication = new Telerik.WinControls.UI.RadPageViewPage();
            this.pvpResultsChip = new Telerik.WinControls.UI.RadPageViewPage();
            this.pvpResultsReport = new Telerik.WinControls.UI.RadPageViewPage();
            this.pvpSettingsGeneral = new Telerik.WinControls.UI.RadPageViewPage();
            this._settingsGeneral1 = new UVTMain.Panels._settingsGeneral();
            this.pvpSettingsAuth = new Telerik.WinControls.UI.RadPageViewPage();
            this._settingsAuth1 = new UVTMain.Panels._settingsAuth();
            this.pvpSettingsExpired = new Telerik.WinControls.UI.RadPageViewPage();
            this._settingsExpired1 = new UVTMain.Panels._settingsExpired();
            this.pvpAgeVerification = new Telerik.WinControls.UI.RadPageViewPage();
            this._settingsAgeVerification1 = new UVTMain.Panels._settingsAgeVerification();
            this.pvpSettingsPopup = new Telerik.WinControls.UI.RadPageViewPage();
            this._settingsPopup1 = new UVTMain.Panels._settingsPopup();
            this.pvpSettingsDisplay = new Telerik.WinControls.UI.RadPageViewPage();
            this._settingsDisplay1 = new UVTMain.Panels._settingsDisplay();
            this.pvpSettingsSampling = new Telerik.WinControls.UI.RadPageViewPage();
            this._settingsSampleCollection1 = new UVTMain.Panels._settingsSampleCollection();
            this.pvpSettingsReport = new Telerik.WinControls.UI.RadPageViewPage();
            this._settingsTransactionReport1 = new UVTMain.Panels._settingsTransactionReport();
            this.pvpDataManagement = new Telerik.WinControls.UI.RadPageViewPage();
            this._settingsDataManagement1 = new UVTMain.Panels._settingsDataManagement();
            this._settingsExports1 = new UVTMain.Panels._settingsExports();
            ((System.ComponentModel.ISupportInitialize)(this.radTitleBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpvTop)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.rpvTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // radTitleBar1
            // 
            this.radTitleBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.radTitleBar1.Name = "radTitleBar1";
            this.radTitleBar1.Size = new System.Drawing.Size(1024, 28);
            this.radTitleBar1.Text = "PALIDIN";
            this.radTitleBar1.RootElement.ApplyShapeToControl = true;
            // 
            // tableLayoutPanel1 (Home)
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.lblEventMessages, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblScannerStatus, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblVersion, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblAssureVersion, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.lblAssLibVersion, 0, 4);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 60F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            this.lblEventMessages.AutoSize = false;
            this.lblEventMessages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblEventMessages.Font = new System.Drawing.Font("Segoe UI", 24F);
            this.lblEventMessages.Name = "lblEventMessages";
            this.lblEventMessages.Text = "Connect a scanner to begin checking documents.";
            this.lblEventMessages.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblScannerStatus.AutoSize = false;
            this.lblScannerStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblScannerStatus.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.lblScannerStatus.Name = "lblScannerStatus";
            this.lblScannerStatus.Text = "No scanner detected.";
            this.lblScannerStatus.TextAlignment = System.Drawing.ContentAlignment.TopCenter;
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Text = "App Version: [ " + Program.RELEASE_VERSION + " ]";
            this.lblAssureVersion.Name = "lblAssureVersion";
            this.lblAssureVersion.Text = "";
            this.lblAssureVersion.Click += new System.EventHandler(this.lblAssureVersion_Click);
            this.lblAssLibVersion.Name = "lblAssLibVersion";
            this.lblAssLibVersion.Text = "";
            // 
            // rpvTop
            // 
            this.pvpHomeParent.Name = "pvpHomeParent";
            this.pvpHomeParent.Text = "Home";
            this.rpvTop.Pages.Add(this.pvpHomeParent);
            this.pvpResultsParent.Name = "pvpResultsParent";
            this.pvpResultsParent.Text = "Results";
            this.rpvTop.Pages.Add(this.pvpResultsParent);
            this.pvpSettingsParent.Name = "pvpSettingsParent";
            this.pvpSettingsParent.Text = "Settings";
            this.rpvTop.Pages.Add(this.pvpSettingsParent);
            this.pvpExportsParent.Name = "pvpExportsParent";
            this.pvpExportsParent.Text = "Exports";
            this.rpvTop.Pages.Add(this.pvpExportsParent);
            this.pvpHomeParent.Controls.Add(this.tableLayoutPanel1);
            this.pvpResultsParent.Controls.Add(this.rpvResults);
            this.pvpResultsParent.Enabled = false;
            this.pvpSettingsParent.Controls.Add(this.rpvSettings);
            this.pvpExportsParent.Controls.Add(this._settingsExports1);
            this.rpvTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rpvTop.Name = "rpvTop";
            this.rpvTop.SelectedPage = this.pvpHomeParent;
            this.rpvTop.SelectedPageChanging += new System.EventHandler<Telerik.WinControls.UI.RadPageViewCancelEventArgs>(this.rpvTop_SelectedPageChanging);
            this.rpvTop.SelectedPageChanged += new System.EventHandler(this.rpvTop_SelectedPageChanged);
            // 
            // rpvResults
            // 
            this.pvpResultsMain.Name = "pvpResultsMain";
            this.pvpResultsMain.Text = "General";
            this.rpvResults.Pages.Add(this.pvpResultsMain);
            this.pvpResultsImages.Name = "pvpResultsImages";
            this.pvpResultsImages.Text = "Images";
            this.rpvResults.Pages.Add(this.pvpResultsImages);
            this.pvpResultsBiographic.Name = "pvpResultsBiographic";
            this.pvpResultsBiographic.Text = "Biographics";
            this.rpvResults.Pages.Add(this.pvpResultsBiographic);
            this.pvpResultsAuthentication.Name = "pvpResultsAuthentication";
            this.pvpResultsAuthentication.Text = "Authentication";
            this.rpvResults.Pages.Add(this.pvpResultsAuthentication);
            this.pvpResultsChip.Name = "pvpResultsChip";
            this.pvpResultsChip.Text = "Chip Data";
            this.rpvResults.Pages.Add(this.pvpResultsChip);
            this.pvpResultsReport.Name = "pvpResultsReport";
            this.pvpResultsReport.Text = "Transaction Report";
            this.rpvResults.Pages.Add(this.pvpResultsReport);
            this.rpvResults.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rpvResults.Name = "rpvResults";
            this.rpvResults.SelectedPageChanged += new System.EventHandler(this.rpvResults_SelectedPageChanged);
            // 
            // rpvSettings
            // 
            this.pvpSettingsGeneral.Name = "pvpSettingsGeneral";
            this.pvpSettingsGeneral.Text = "General";
            this._settingsGeneral1.Dock = System.Windows.Forms.DockStyle.Fill;
            this._settingsGeneral1.Name = "_settingsGeneral1";
            this.pvpSettingsGeneral.Controls.Add(this._settingsGeneral1);
            this.rpvSettings.Pages.Add(this.pvpSettingsGeneral);
            this.pvpSettingsAuth.Name = "pvpSettingsAuth";
            this.pvpSettingsAuth.Text = "Authentication";
            this._settingsAuth1.Dock = System.Windows.Forms.DockStyle.Fill;
            this._settingsAuth1.Name = "_settingsAuth1";
            this.pvpSettingsAuth.Controls.Add(this._settingsAuth1);
            this.rpvSettings.Pages.Add(this.pvpSettingsAuth);
            this.pvpSettingsExpired.Name = "pvpSettingsExpired";
            this.pvpSettingsExpired.Text = "Expired IDs";
            this._settingsExpired1.Dock = System.Windows.Forms.DockStyle.Fill;
            this._settingsExpired1.Name = "_settingsExpired1";
            this.pvpSettingsExpired.Controls.Add(this._settingsExpired1);
            this.rpvSettings.Pages.Add(this.pvpSettingsExpired);
            this.pvpAgeVerification.Name = "pvpAgeVerification";
            this.pvpAgeVerification.Text = "Age Verification";
            this._settingsAgeVerification1.Dock = System.Windows.Forms.DockStyle.Fill;
            this._settingsAgeVerification1.Name = "_settingsAgeVerification1";
            this.pvpAgeVerification.Controls.Add(this._settingsAgeVerification1);
            this.rpvSettings.Pages.Add(this.pvpAgeVerification);
            this.pvpSettingsPopup.Name = "pvpSettingsPopup";
            this.pvpSettingsPopup.Text = "Popup";
            this._settingsPopup1.Dock = System.Windows.Forms.DockStyle.Fill;
            this._settingsPopup1.Name = "_settingsPopup1";
            this.pvpSettingsPopup.Controls.Add(this._settingsPopup1);
            this.rpvSettings.Pages.Add(this.pvpSettingsPopup);
            this.pvpSettingsDisplay.Name = "pvpSettingsDisplay";
            this.pvpSettingsDisplay.Text = "Display";
            this._settingsDisplay1.Dock = System.Windows.Forms.DockStyle.Fill;
            this._settingsDisplay1.Name = "_settingsDisplay1";
            this.pvpSettingsDisplay.Controls.Add(this._settingsDisplay1);
            this.rpvSettings.Pages.Add(this.pvpSettingsDisplay);
            this.pvpSettingsSampling.Name = "pvpSettingsSampling";
            this.pvpSettingsSampling.Text = "Sample Collection";
            this._settingsSampleCollection1.Dock = System.Windows.Forms.DockStyle.Fill;
            this._settingsSampleCollection1.Name = "_settingsSampleCollection1";
            this.pvpSettingsSampling.Controls.Add(this._settingsSampleCollection1);
            this.rpvSettings.Pages.Add(this.pvpSettingsSampling);
            this.pvpSettingsReport.Name = "pvpSettingsReport";
            this.pvpSettingsReport.Text = "Transaction Report";
            this._settingsTransactionReport1.Dock = System.Windows.Forms.DockStyle.Fill;
            this._settingsTransactionReport1.Name = "_settingsTransactionReport1";
            this.pvpSettingsReport.Controls.Add(this._settingsTransactionReport1);
            this.rpvSettings.Pages.Add(this.pvpSettingsReport);
            this.pvpDataManagement.Name = "pvpDataManagement";
            this.pvpDataManagement.Text = "Data Management";
            this._settingsDataManagement1.Dock = System.Windows.Forms.DockStyle.Fill;
            this._settingsDataManagement1.Name = "_settingsDataManagement1";
            this.pvpDataManagement.Controls.Add(this._settingsDataManagement1);
            this.rpvSettings.Pages.Add(this.pvpDataManagement);
            this.rpvSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rpvSettings.Name = "rpvSettings";
            this._settingsExports1.Dock = System.Windows.Forms.DockStyle.Fill;
            this._settingsExports1.Name = "_settingsExports1";
            // 
            // radStatusStrip1
            // 
            this.radStatusStrip1.Items.AddRange(new Telerik.WinControls.RadItem[] { this.lblExceptionMessage });
            this.radStatusStrip1.Name = "radStatusStrip1";
            this.lblExceptionMessage.Name = "lblExceptionMessage";
            this.lblExceptionMessage.Text = "";
            // 
            // automaticUpdater1
            // 
            this.automaticUpdater1.ContainerForm = this;
            this.automaticUpdater1.CurrentVersion = Program.RELEASE_VERSION;
            this.automaticUpdater1.Name = "automaticUpdater1";
            this.automaticUpdater1.Size = new System.Drawing.Size(16, 16);
            this.automaticUpdater1.UpdateFolder = Program.SETTINGS != null ? Program.SETTINGS.UpdateLocation : null;
            this.automaticUpdater1.Visible = false;
            // 
            // backgroundWorkerSample, backgroundWorkerReport
            // 
            this.backgroundWorkerSample.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerSample_DoWork);
            this.backgroundWorkerSample.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerSample_RunWorkerCompleted);
            this.backgroundWorkerReport.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerReport_DoWork);
            this.backgroundWorkerReport.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerReport_RunWorkerCompleted);
            // 
            // MainForm2
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(1024, 768);
            this.Controls.Add(this.rpvTop);
            this.Controls.Add(this.radStatusStrip1);
            this.Controls.Add(this.radTitleBar1);
            this.Controls.Add(this.automaticUpdater1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = Properties.Resources.ff_64_m5a_icon;
            this.MinimumSize = new System.Drawing.Size(1024, 700);
            this.Name = "MainForm2";
            this.Shape = this.roundRectShape1;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "PALIDIN";
            this.Load += new System.EventHandler(this.MainForm2_Load);
            this.ResizeBegin += new System.EventHandler(this.MainForm2_ResizeBegin);
            this.ResizeEnd += new System.EventHandler(this.MainForm2_ResizeEnd);
            ((System.ComponentModel.ISupportInitialize)(this.radTitleBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpvTop)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.rpvTop.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
            Telerik.WinControls.ThemeResolutionService.ApplyThemeToControlTree(this, Program.themeName);
        }

        #endregion

        /// <summary>
        /// Keeps an embedded browser from offering the machine's location: turns the browser's geolocation
        /// feature off for this program.
        /// </summary>
        private void DisableNGeolocationAPI()
        {
            try
            {
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(
                    @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_GEOLOCATION"))
                {
                    key.SetValue(System.IO.Path.GetFileName(Application.ExecutablePath), 0, Microsoft.Win32.RegistryValueKind.DWord);
                }
            }
            catch (System.Exception ex)
            {
                logger.Warn("Could not disable the browser geolocation feature: " + ex.Message);
            }
        }
    }
}
