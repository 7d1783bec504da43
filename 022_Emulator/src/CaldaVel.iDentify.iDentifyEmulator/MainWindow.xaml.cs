/*
 * Runs an emulator window that loads a list of document sample headers in the background, lets the
 * user step through them, and for each chosen sample writes a small XML command file into a fixed
 * device folder. Position is kept as an index, Current, into Samples together with CurrentSample;
 * SetNavigationDisplay derives button state from these and the session's PlatformState. A
 * successful goto disables the button panel until the session next reports Ready, and in auto mode
 * that Ready event sends the following sample. Window position, icon size, status display and
 * samples directory persist in user settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Xml.Linq;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.Common;
using CaldaVel.MiteTia.Common;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CaldaVel.iDentify.iDentifyEmulator.Properties;

namespace CaldaVel.iDentify.iDentifyEmulator
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        #region *** Private Members ***

        /// <summary>
        /// Opened in Window_Loaded and closed in Window_Closing; its PlatformStatus gates every
        /// navigation button and whether a selected sample is sent at once.
        /// </summary>
        private readonly MiteTiaSession Session = new MiteTiaSession();

        /// <summary>
        /// Replaced as a whole by the background load and by the samples dialog, never edited in
        /// place.
        /// </summary>
        private IList<IDocumentSampleHeader> Samples = new List<IDocumentSampleHeader>();
        private IDocumentSampleHeader CurrentSample = null;
        /// <summary>
        /// Index of the last sample sent from Samples, -1 before any; NextSample from -1 goes to
        /// index 0. CurrentSample can differ from Samples[Current] when a dialog selection is not
        /// found in the list.
        /// </summary>
        private int Current = -1;
        /// <summary>
        /// Kept only in memory, so it starts false each run; it is handed to and back from
        /// OptionsWindow and written on every selection element.
        /// </summary>
        private bool resolutionIndependentProp;

        private readonly System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();

        #endregion /// Private Members ***

        #region *** Constructor ***

        public MainWindow()
        {
            this.InitializeComponent();
        }

        #endregion /// Constructor ***

        #region *** Button Event Handlers ***

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no per-user config file yet, Upgrade copies settings from an earlier
                // version's user config so the stored position and options carry over.
                if (!System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.PerUserRoamingAndLocal).HasFile)
                    Properties.Settings.Default.Upgrade();
                this.LogSettings();

                // get the saved window position
                double top = Properties.Settings.Default.MainWindow_Top;
                double left = Properties.Settings.Default.MainWindow_Left;
                // Only the saved top-left corner is tested, so a window whose corner falls on a
                // monitor that is no longer attached is centred instead of opening off-screen.
                bool found = false;

                foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
                {
                    if (screen.Bounds.Contains((int)left, (int)top))
                    {
                        // if the saved top/left is in a screen
                        found = true;
                        break;
                    }
                }

                if (found)
                {
                    // restore the saved position
                    this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                    this.Top = top;
                    this.Left = left;
                }
                else
                {
                    this.WindowStartupLocation = this.Owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;
                }

                this.SetAlwaysOnTopDisplay();
                this.SetIconDisplay();
                this.SetStatusDisplay();
                // Starts the asynchronous sample load; if no samples directory can be found it
                // throws, and the catch below ends the application.
                this.LoadSelectedSamples();
                // All three stay disabled until the load completes and the session is Ready.
                this.Previous.IsEnabled = false;
                this.Refresh.IsEnabled = false;
                this.Next.IsEnabled = false;
                // Set before Open; Session_PlatformStatusChanged updates controls without
                // dispatching, so it relies on events arriving on this UI thread, and subscribing
                // before Open lets it see every status change from opening onward.
                this.Session.ThreadingModel = ThreadModel.Sta;
                this.Session.PlatformStatusChanged += new PlatformStatusEventHandler(this.Session_PlatformStatusChanged);
                this.Session.Open();
            }
            catch (Exception exception)
            {
                Log.Error(exception);
                MessageBox.Show(string.Format("An error occurred starting the application: {0}", exception.Message), this.Title);
                App.Current.Shutdown();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                this.Session.Close();
                Properties.Settings.Default.MainWindow_Top = this.Top;
                Properties.Settings.Default.MainWindow_Left = this.Left;
                Properties.Settings.Default.AlwaysOnTop = this.Topmost;
                Properties.Settings.Default.Save();
            }
            catch (Exception exception)
            {
                Log.Error(exception);
            }
        }

        private void Previous_Click(object sender, RoutedEventArgs e)
        {
            this.PreviousSample();
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            this.RefreshSample();
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            this.NextSample();
        }

        private void Select_Click(object sender, RoutedEventArgs e)
        {
            this.SelectSamples();
        }

        /// <summary>
        /// Topmost is cleared while the modal samples dialog is shown and restored from the check
        /// box in finally, even when the dialog throws.
        /// </summary>
        private void SelectSamples()
        {
            try
            {
                this.Topmost = false;
                SamplesWindow win = new SamplesWindow();
                bool? result = win.ShowDialog();
                if (result == true)
                {
                    this.Samples = win.SelectedSamples;
                    IDocumentSampleHeader sample = win.SelectedSample;
                    // With no single sample chosen, Current and CurrentSample keep their earlier
                    // values against the new list and only the buttons are refreshed.
                    if (sample == null)
                    {
                        this.SetNavigationDisplay();
                    }
                    else
                    {
                        this.CurrentSample = sample;
                        int index = this.Samples.IndexOf(this.CurrentSample);
                        // IndexOf returns -1 for a sample not in the list, and Current then keeps
                        // its old value.
                        if (index >= 0 && index < this.Samples.Count)
                        {
                            this.Current = index;
                        }

                        // When the session is not Ready the sample is only remembered; Refresh can
                        // send it later.
                        if (this.Session.PlatformStatus == PlatformState.Ready)
                        {
                            this.GotoSample(this.CurrentSample);
                        }

                    }
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception);
            }
            finally
            {
                this.Topmost = this.AlwaysOnTop.IsChecked.Value;
            }
        }


        private void AlwaysOnTop_Checked(object sender, RoutedEventArgs e)
        {
            this.Topmost = this.AlwaysOnTop.IsChecked.Value;
        }

        /// <summary>
        /// Turning auto mode on while Ready with samples sends the next sample at once; later ones
        /// are sent from Session_PlatformStatusChanged on each Ready. When the session is not
        /// Ready, there are no samples, or the list is at its end, the box is unchecked again so
        /// auto mode cannot stay on with nothing to send.
        /// </summary>
        private void Auto_Checked(object sender, RoutedEventArgs e)
        {
            if (this.Session.PlatformStatus == PlatformState.Ready)
            {
                if (this.Samples.Count > 0)
                {
                    if (this.AutoMode.IsChecked.Value)
                    {
                        try
                        {
                            if (!this.NextSample())
                            {
                                this.AutoMode.IsChecked = false;
                            }
                        }
                        catch (Exception autoEx)
                        {
                            Log.Error(autoEx);
                            MessageBox.Show(string.Format("Error changing auto mode: {0}", autoEx.Message), this.Title);
                        }
                    }
                }
                else
                {
                    this.AutoMode.IsChecked = false;
                    e.Handled = true;
                }
            }
            else
            {
                this.AutoMode.IsChecked = false;
                e.Handled = true;
            }
        }

        private void Options_Click(object sender, RoutedEventArgs e)
        {
            // Captured before the dialog because OptionsWindow writes Settings itself on OK;
            // comparing afterwards is how a changed directory is detected.
            string samplesDirectory = Properties.Settings.Default.EmulatorSamplesDirectory;

            OptionsWindow win = new OptionsWindow();
            win.resolutionIndependentProp = this.resolutionIndependentProp;
            bool? result = win.ShowDialog();
            if (result == true)
            {
                this.resolutionIndependentProp = win.resolutionIndependentProp;

                // if the samples directory was changed, load the selected samples
                if (samplesDirectory != Properties.Settings.Default.EmulatorSamplesDirectory)
                {
                    this.SelectSamples();
                }

                this.SetStatusDisplay();
                this.SetIconDisplay();
                this.LogSettings();
            }
        }

        #endregion /// Button Event Handlers ***

        #region *** Session Event Handlers ***

        /// <summary>
        /// Each status change retitles the window. On Ready the panel disabled by GotoSample is
        /// re-enabled, and in auto mode the next sample is sent; with 3 samples and Current at -1,
        /// successive Ready events send indexes 0, 1 and 2, and the fourth finds no next sample and
        /// turns auto mode off.
        /// </summary>
        private void Session_PlatformStatusChanged(PlatformStatusEventArgs e)
        {
            // set the window title
            this.Title = string.Format("i-Dentify Emulator - {0}", e.NewPlatformStatus.ToString());
            if (e.NewPlatformStatus == PlatformState.Ready)
            {
                this.ButtonPanel.IsEnabled = true;
                if (this.AutoMode.IsChecked == true)
                {
                    // if autochecked
                    if (!this.NextSample())
                    {
                        this.AutoMode.IsChecked = false;
                    }
                }
            }
            // Runs for every status, so any state other than Ready disables Previous, Refresh and
            // Next.
            this.SetNavigationDisplay();
        }

        #endregion /// Session Event Handlers ***

        #region *** Private Methods ***

        /// <summary>
        /// An empty setting is replaced by the default path under the registry-named data folder. A
        /// missing directory prompts for another; if the user cancels or picks a folder that does
        /// not exist, the error is logged and thrown to the caller. The list itself is loaded on a
        /// BackgroundWorker, with the AppStarting cursor shown until it completes.
        /// </summary>
        private void LoadSelectedSamples()
        {
            if (string.IsNullOrEmpty(Properties.Settings.Default.EmulatorSamplesDirectory.Trim()))
            {
                Properties.Settings.Default.EmulatorSamplesDirectory = AbsolutePath.GetAbsolutePath("[HKEY_LOCAL_MACHINE\\SOFTWARE\\CaldaVel\\MiteTia Professional\\CaldaVelData]\\EmulatorSamples");
            }

            string spath = Properties.Settings.Default.EmulatorSamplesDirectory;
            DirectoryInfo samplesDirectory = new DirectoryInfo(spath);
            if (!samplesDirectory.Exists)
            {
                // prompt the user to enter the emulator samples directory
                this.folderBrowserDialog.Description = Properties.Resources.SelectSamplesDirectoryPath;
                this.folderBrowserDialog.SelectedPath = spath;
                if (this.folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    spath = this.folderBrowserDialog.SelectedPath;
                    samplesDirectory = new DirectoryInfo(spath);
                }

                if (samplesDirectory.Exists)
                {
                    // save the directory
                    Properties.Settings.Default.EmulatorSamplesDirectory = spath;
                    Properties.Settings.Default.Save();
                }
                else
                {
                    CaldaVelException ex = new CaldaVelException("Could not find Emulator Samples directory: {0}", spath);
                    Log.Error(ex);
                    throw ex;
                }
            }

            this.Cursor = System.Windows.Input.Cursors.AppStarting;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(this.LoadWorker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.LoadWorker_RunWorkerCompleted);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a worker thread; resetting the position here means navigation after a load
        /// starts again at the first sample.
        /// </summary>
        private void LoadWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.Current = -1;
            this.CurrentSample = null;
            this.Samples = Utility.LoadSelectedSamples();
        }

        private void LoadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Only Next is set here, since with Current at -1 Previous and Refresh have nothing to
            // act on.
            this.Next.IsEnabled = this.Samples.Count > 0 && this.Session.PlatformStatus == PlatformState.Ready;
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Moves forward one place and sends that sample. Example: with Count 3, Current 2 gives 3
        /// &lt; 3 false, so nothing is sent and false is returned, which ends auto mode. True means
        /// the index moved and GotoSample returned, whether or not the command file was written;
        /// errors are logged and shown.
        /// </summary>
        private bool NextSample()
        {
            bool next = false;
            try
            {
                if (this.Current + 1 >= 0 && this.Current + 1 < this.Samples.Count)
                {
                    this.GotoSample(this.Samples[++this.Current]);
                    next = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                MessageBox.Show(string.Format("selecting the next sample - {0}", ex), this.Title);
            }

            return next;
        }

        private bool PreviousSample()
        {
            bool previous = false;
            try
            {
                if (this.Current - 1 >= 0 && this.Current - 1 < this.Samples.Count)
                {
                    this.GotoSample(this.Samples[--this.Current]);
                    previous = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                MessageBox.Show(string.Format("selecting the previous sample - {0}", ex), this.Title);
            }

            return previous;
        }

        /// <summary>
        /// Resends CurrentSample unchanged, for example one chosen in the dialog while the session
        /// was not Ready.
        /// </summary>
        private void RefreshSample()
        {
            try
            {
                if (this.CurrentSample != null)
                {
                    this.GotoSample(this.CurrentSample);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                MessageBox.Show(string.Format("refreshing the sample - {0}", ex), this.Title);
            }
        }

        /// <summary>
        /// CurrentSample is updated before the write, so even a failed write changes what Refresh
        /// resends. Only a written command disables the button panel, which stays disabled until
        /// the session next reports Ready.
        /// </summary>
        private void GotoSample(IDocumentSampleHeader sample)
        {
            Log.Info("GotoSample: {0} ({1})", sample.SampleName, sample.Source);
            this.CurrentSample = sample;
            if (this.SendCommand("goto", sample))
            {
                this.ButtonPanel.IsEnabled = false;
                this.CurrentSampleLabel.Content = sample.Source;
                this.CurrentSampleLabel.ToolTip = sample.Source;
                this.SetNavigationDisplay();
            }
        }

        /// <summary>
        /// Builds an identifyDeviceEmulator document holding the command, a timestamp and, when a
        /// selection is given, a selection element whose text is the sample Source and whose
        /// resolutionIndependent attribute is true or false. The timestamp uses the invariant
        /// culture's general format so it does not vary with the machine locale.
        /// </summary>
        private bool SendCommand(string command, IDocumentSampleHeader selection)
        {
            bool success = false;
            XDocument xdoc = new XDocument(
                new XDeclaration("1.0", "UTF-8", "yes"),
                new XElement("identifyDeviceEmulator",
                    new XElement("command", command),
                    new XElement("timestamp", DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture)))
                );
            if (selection != null)
            {
                xdoc.Root.Add(new XElement("selection", selection.Source, new XAttribute("resolutionIndependent", this.resolutionIndependentProp)));
            }

            try
            {
                // The folder is created on demand, and every command is written to the same
                // command.ats file in it; LogSettings logs this same folder.
                string path = AbsolutePath.GetAbsolutePath("[CommonApplicationData]\\CaldaVel\\MiteTia\\devices\\i-DentifyEmulator");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                string file = Path.Combine(path, "command.ats");
                Utility.WriteXml(xdoc, file);
                success = true;
            }
            catch (Exception ex)
            {
                // A failed write is only logged; the false result keeps GotoSample from changing
                // the buttons or label.
                Log.Error(ex, "Could not write emulator command file.");
            }

            return success;
        }

        private void SetAlwaysOnTopDisplay()
        {
            this.AlwaysOnTop.IsChecked = Properties.Settings.Default.AlwaysOnTop;
            this.Topmost = this.AlwaysOnTop.IsChecked.Value;
        }

        /// <summary>
        /// IconSm chooses between the Sm and Lg image for each of the five buttons, each given the
        /// DisabledImageStyle resource; FindResource throws if that style is missing. The relative
        /// URIs resolve against the application's own resources.
        /// </summary>
        private void SetIconDisplay()
        {
            System.Windows.Controls.Image image = null;
            string path = null;

            // previous
            image = new System.Windows.Controls.Image();
            image.Stretch = Stretch.None;
            path = Properties.Settings.Default.IconSm ? "images/PreviousSm.png" : "images/PreviousLg.png";
            image.Source = new BitmapImage(new Uri(path, UriKind.Relative));
            image.Style = this.FindResource("DisabledImageStyle") as Style;
            this.Previous.Content = image;

            // refresh
            image = new System.Windows.Controls.Image();
            image.Stretch = Stretch.None;
            path = Properties.Settings.Default.IconSm ? "images/RefreshSm.png" : "images/RefreshLg.png";
            image.Source = new BitmapImage(new Uri(path, UriKind.Relative));
            image.Style = this.FindResource("DisabledImageStyle") as Style;
            this.Refresh.Content = image;

            // next
            image = new System.Windows.Controls.Image();
            image.Stretch = Stretch.None;
            path = Properties.Settings.Default.IconSm ? "images/NextSm.png" : "images/NextLg.png";
            image.Source = new BitmapImage(new Uri(path, UriKind.Relative));
            image.Style = this.FindResource("DisabledImageStyle") as Style;
            this.Next.Content = image;

            // select
            image = new System.Windows.Controls.Image();
            image.Stretch = Stretch.None;
            path = Properties.Settings.Default.IconSm ? "images/SelectSm.png" : "images/SelectLg.png";
            image.Source = new BitmapImage(new Uri(path, UriKind.Relative));
            image.Style = this.FindResource("DisabledImageStyle") as Style;
            this.Select.Content = image;

            // options
            image = new System.Windows.Controls.Image();
            image.Stretch = Stretch.None;
            path = Properties.Settings.Default.IconSm ? "images/OptionsSm.png" : "images/OptionsLg.png";
            image.Source = new BitmapImage(new Uri(path, UriKind.Relative));
            image.Style = this.FindResource("DisabledImageStyle") as Style;
            this.Options.Content = image;

            // clear the status
            this.CurrentSampleLabel.Content = string.Empty;
            this.CurrentSampleLabel.ToolTip = string.Empty;

            // we are updating the layout after changes to the visual buttons to ensure that the display is up to date
            this.TopPanel.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() => this.UpdateLayout()));
        }

        /// <summary>
        /// Example: with 3 samples, Current 0, a CurrentSample and the session Ready, Previous is
        /// off and Refresh and Next are on; any other status turns all three off. Select is enabled
        /// only when AutoMode is explicitly unchecked, so a null check state also disables it.
        /// </summary>
        private void SetNavigationDisplay()
        {
            this.Previous.IsEnabled = this.Current - 1 >= 0 && this.Session.PlatformStatus == PlatformState.Ready;
            this.Refresh.IsEnabled = this.CurrentSample != null && this.Session.PlatformStatus == PlatformState.Ready;
            this.Next.IsEnabled = this.Current + 1 < this.Samples.Count && this.Session.PlatformStatus == PlatformState.Ready;
            this.Select.IsEnabled = this.AutoMode.IsChecked == false;
        }

        private void SetStatusDisplay()
        {
            this.CurrentSampleLabel.Visibility = Properties.Settings.Default.ShowStatus ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// ResolutionIndependent is logged from the field because, unlike the others, it is not a
        /// stored setting.
        /// </summary>
        private void LogSettings()
        {
            Log.Info("AlwaysOnTop = {0}", Properties.Settings.Default.AlwaysOnTop);
            Log.Info("EmulatorSamplesDirectory = {0}", Properties.Settings.Default.EmulatorSamplesDirectory);
            Log.Info("IconSm = {0}", Properties.Settings.Default.IconSm);
            Log.Info("MainWindow_Left = {0}", Properties.Settings.Default.MainWindow_Left);
            Log.Info("MainWindow_Top = {0}", Properties.Settings.Default.MainWindow_Top);
            Log.Info("ShowStatus = {0}", Properties.Settings.Default.ShowStatus);
            Log.Info("ResolutionIndependent = {0}", this.resolutionIndependentProp);

            string emulatorCommandFilePath = AbsolutePath.GetAbsolutePath("[CommonApplicationData]\\CaldaVel\\MiteTia\\devices\\i-DentifyEmulator");
            Log.Info("EmulatorCommandPath = {0}", emulatorCommandFilePath);
        }

        #endregion /// Private Methods ***

    }
}
