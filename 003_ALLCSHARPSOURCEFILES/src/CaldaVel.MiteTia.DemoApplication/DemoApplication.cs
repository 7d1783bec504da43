/*
 * Main window of the demo app. The constructor checks and loads configuration, builds the
 * controls, shows a splash form and loads the alert icons into the alert list's image list. It
 * then starts a half-second UI timer and measures the alert column headers. OnLoad runs after the
 * form is shown: it adds the timer panel, reads settings, loads the resource bundle and languages,
 * and finally opens the Session. On shutdown, OnClosing saves settings, the FormClosing handler
 * closes any test-scanner window, and Dispose calls Session_TransactionComplete(null) before
 * releasing the components and the timer.
 */
using System;
using System.ComponentModel;
using System.Data.OleDb;

using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using CaldaVel.MiteTia.SDK;
using CaldaVel.Common;
using System.Drawing;
using System.Configuration;

namespace CaldaVel.MiteTia.DemoApplication
{
	public partial class DemoApplication : System.Windows.Forms.Form
	{
		#region Variables
		
		// Icons for the Alert List
		private Bitmap	    m_PassIcon;
		private Bitmap	    m_FailIcon;
		private Bitmap	    m_CautionIcon;
		private Bitmap	    m_SkippedIcon;
		private Bitmap	    m_AttentionIcon;
		/// <summary>
		/// Positions of the icons in DocumentAlertList.SmallImageList. Each is the index returned
		/// when the constructor adds that icon, so they are only valid for that image list.
		/// </summary>
		private int			m_PassIndex;
		private int			m_FailIndex;
		private int			m_CautionIndex;
		private int			m_SkippedIndex;
		private int			m_AttentionIndex;
		
		// Field List sort column
		private int			m_FieldSortColumn;
		/// <summary>
		/// The field list starts out sorted ascending. Because m_FieldSortColumn defaults to 0, the
		/// first column is the initial sort column.
		/// </summary>
		private SortOrder	m_FieldSortOrder	= SortOrder.Ascending;

		// Localization resources
		private ResourceBundle	m_Bundle			= new ResourceBundle();
		/// <summary>
		/// These start empty. OnLoad passes the file and culture to Resources.Load, so the bundle
		/// is loaded with empty arguments unless they are set before then.
		/// </summary>
		private string			m_ResourceFile		= "";
		private string			m_ResourceCulture	= "";
		private string			m_HelpFile			= "";

		/// <summary>
		/// Connection string prefix. A database file path has to be appended after "Data Source="
		/// to make a complete connection string.
		/// </summary>
		private const string	m_ConnStrBase		= "Provider=Microsoft.Jet.OLEDB.4.0;Jet OLEDB:Engine Type=5;Data Source=";
		private OleDbConnection	m_Conn				= null;	// never opened; Mono has no OleDb provider to construct
		/// <summary>
		/// The platform is treated as Idle until the state is changed.
		/// </summary>
		private PlatformState m_CurrentState = PlatformState.Idle;
		private string m_DocumentError = "";
		/// <summary>
		/// Pairs each list item with a string, kept in insertion order.
		/// </summary>
		private IList<KeyValuePair<ListViewItem,string>> m_RiskDefinitionList = new List<KeyValuePair<ListViewItem,string>>();
		
		private FormRiskDialog frmRisk = new FormRiskDialog();

		// Private authentication settings
		private bool m_bPrivilegeUser = false ;
		private double m_RiskCaution	= 0.0;
		private double m_RiskFail		= 0.0;
		/// <summary>
		/// Created in the constructor from the alert list's window handle. It is kept in a field
		/// rather than being created and released for a single measurement.
		/// </summary>
		private System.Drawing.Graphics m_gRisk;
		private DocumentFlipForm m_DocumentFlipForm;
		private CorrectMRZForm m_CorrectMRZForm;

		// track document in reader status
		private bool m_DocumentInReader = false;

		// Configuration
		private AppSettings m_AppSettings = new AppSettings();

		// ListView sorter for alerts
		private bool m_ClickPass = true;

		// Real Time Clock display
		private TimerPanel timerPanel = new TimerPanel();

		// Windows.Form UI Update timer
		private System.Windows.Forms.Timer m_UITimer;
		private TestScannersForm m_TestScannersForm;
		/// <summary>
		/// DefaultExt adds ".sample" when the user types a name without an extension, and the
		/// filter shows only *.sample files.
		/// </summary>
		private readonly SaveFileDialog saveFileDialog = new SaveFileDialog
		{
			DefaultExt = ".sample",
			Filter = "Sample (*.sample)|*.sample",
			Title = "Save sample as..."
		};
		/// <summary>
		/// Created hidden together with the form, so the same instance is reused rather than
		/// rebuilt each time.
		/// </summary>
		private readonly ActiveReadersForm _activeReaders = new ActiveReadersForm
		{
			Visible = false
		};
		#region Controls

		private System.Windows.Forms.Panel TestPanel;
		private System.Windows.Forms.TextBox DocumentType;
		private System.Windows.Forms.ListView DocumentFieldList;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage FieldTab;
		private System.Windows.Forms.TabPage RegionTab;
		private System.Windows.Forms.TabPage AlertTab;
		private System.Windows.Forms.TreeView DocumentRegionTree;
		/// <summary>
		/// Handed to the splash form during construction and opened in OnLoad. Dispose calls
		/// Session_TransactionComplete(null) while tearing the form down.
		/// </summary>
		private MiteTiaSession Session;
		private System.Windows.Forms.TabControl TestImageDisplayTab;
		private System.Windows.Forms.ListView DocumentAlertList;
		private System.Windows.Forms.TextBox RegionText;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ColumnHeader AuthIconColumn;
		private System.Windows.Forms.MenuItem MenuFile;
		private System.Windows.Forms.MenuItem MenuFileExit;
		private System.Windows.Forms.MenuItem MenuServiceStop;
		private System.Windows.Forms.MenuItem MenuServiceAutoTrigger;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.StatusBarPanel StatusPanel;
		private System.Windows.Forms.StatusBarPanel ReadersPanel;
		private System.Windows.Forms.StatusBarPanel ConnectedPanel;
		private System.Windows.Forms.StatusBarPanel TriggerModePanel;
		public System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem MenuService;
		private System.Windows.Forms.MenuItem MenuServiceRestart;
		private System.Windows.Forms.GroupBox ImageClipGroupBox;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem MenuServiceTriggerNow;
		private System.Windows.Forms.PictureBox AlertIcon;
		private System.Windows.Forms.Label AlertText;
		private System.Windows.Forms.TextBox DocumentSeries;
		private System.Windows.Forms.Label AuthenticationLevel;
		private System.Windows.Forms.TabPage BiographicTab;
		private System.Windows.Forms.TextBox BioAge;
		private System.Windows.Forms.TextBox BioName;
		private System.Windows.Forms.TextBox BioBirthDate;
		private System.Windows.Forms.TextBox BioSex;
		private System.Windows.Forms.TextBox BioDocumentNumber;
		private System.Windows.Forms.TextBox BioExpirationDate;
		private System.Windows.Forms.TextBox BioIssueDate;
		private System.Windows.Forms.MenuItem MenuView;
		private System.Windows.Forms.MenuItem MenuViewLanguage;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.Label AuthLevelLabel;
		private System.Windows.Forms.Label SeriesLabel;
		private System.Windows.Forms.Label ResultLabel;
		private System.Windows.Forms.Label TypeLabel;
		private System.Windows.Forms.Label IssueDateLabel;
		private System.Windows.Forms.Label ExpirationDateLabel;
		private System.Windows.Forms.Label DocumentNumberLabel;
		private System.Windows.Forms.Label SexLabel;
		private System.Windows.Forms.Label BirthDateLabel;
		private System.Windows.Forms.Label AgeLabel;
		private System.Windows.Forms.Label NameLabel;
		private System.Windows.Forms.ColumnHeader FieldFieldColumn;
		private System.Windows.Forms.ColumnHeader FieldValueColumn;
		private System.Windows.Forms.ColumnHeader AuthAuthenticationColumn;
		private System.Windows.Forms.ColumnHeader AuthDescriptionColumn;
		private System.Windows.Forms.ColumnHeader AuthRegionFieldColumn;
		private System.Windows.Forms.MenuItem ViewTypes;
		private System.Windows.Forms.MenuItem SelectType;
		private System.Windows.Forms.TreeView DocumentFieldTree;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem ViewFieldsListMenuItem;
		private System.Windows.Forms.MenuItem ViewFieldsTreeMenuItem;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem MenuServiceDocumentDetect;
		private System.Windows.Forms.MenuItem ViewFieldsFontMenuItem;
		private System.Windows.Forms.MenuItem ViewFieldsView;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem ViewAlertsFontMenuItem;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem ViewRegionsFontMenuItem;
		private System.Windows.Forms.MenuItem menuViewAlertsLevels;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MenuItem MenuHelp;
		private System.Windows.Forms.MenuItem MenuHelpAbout;
		private System.Windows.Forms.MenuItem MenuHelpHelp;
		private System.Windows.Forms.Label SkippedStatus;
		private System.Windows.Forms.Label SkippedNum;
		private System.Windows.Forms.MenuItem MenuViewPanelEnable;
		private System.Windows.Forms.MenuItem MenuViewPanelInterval1;
		private System.Windows.Forms.MenuItem MenuViewPanelInterval2;
		private System.Windows.Forms.MenuItem MenuViewPanelInterval3;
		private System.Windows.Forms.MenuItem MenuViewPanelInterval4;
		private System.Windows.Forms.MenuItem MenuViewPanelInterval5;
		private System.Windows.Forms.MenuItem MenuViewPanelInterval6;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem MenuViewPanel;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem MenuServiceCancelDocument;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.MenuItem menuItemAuthenticationSensitivity;
		private System.Windows.Forms.MenuItem menuItemAuthenticationSensitivityHigh;
		private System.Windows.Forms.MenuItem menuItemAuthenticationSensitivityNormal;
		private System.Windows.Forms.MenuItem menuItemAuthenticationSensitivityLow;
		private System.Windows.Forms.MenuItem menuItemAuthenticationSensitivityVeryLow;
		private System.Windows.Forms.MenuItem MenuServiceDuplex;
		private System.Windows.Forms.ColumnHeader AuthDispositionColumn;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.MenuItem MenuServiceContactless;
		private System.Windows.Forms.MenuItem MenuFileSaveSample;
		private System.Windows.Forms.MenuItem MenuServiceResetDevice;
		private System.Windows.Forms.MenuItem MenuServiceSessionOpen;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.TabPage EventsTab;
		private System.Windows.Forms.TextBox EventsTextBox;
		private System.Windows.Forms.Button ClearEventsButton;
		private System.Windows.Forms.CheckBox IncludeDocumentRegionAdded;
		private System.Windows.Forms.CheckBox IncludeDocumentFieldChanged;
		private System.Windows.Forms.CheckBox IncludeDocumentAlertAdded;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.MenuItem MenuServiceGetActiveReaders;
		private System.Windows.Forms.PictureBox ImageClip;
		private System.Windows.Forms.MenuItem ViewFieldKeepTogetherMenuItem;
		private System.Windows.Forms.MenuItem MenuFileTriggerSample;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem MenuServiceOrientation;
		private System.Windows.Forms.MenuItem MenuServicePresentation;
		private System.Windows.Forms.MenuItem MenuServiceScanUnknown;
		private System.Windows.Forms.MenuItem MenuFileLoadSample;
		private System.Windows.Forms.ColumnHeader FieldSourceColumn;
		private System.Windows.Forms.MenuItem MenuViewResetUI;
		private System.Windows.Forms.PictureBox PhotoPictureBox;
		private System.Windows.Forms.TabPage DocumentInfoTab;
		private System.Windows.Forms.TreeView DocumentInfoTree;
		private System.Windows.Forms.TabControl ImageClipTabControl;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.PictureBox ImageClipRaw;
		private System.Windows.Forms.ContextMenuStrip _contextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem copyValueToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exportToolStripMenuItem;
		private System.Windows.Forms.TabPage DocumentImagesTab;
		private System.Windows.Forms.ListView DocumentImagesList;
		private System.Windows.Forms.ColumnHeader ImageType;
		private System.Windows.Forms.ColumnHeader HResolution;
		private System.Windows.Forms.ColumnHeader VResolution;
		private System.Windows.Forms.ColumnHeader Height;
		private System.Windows.Forms.ColumnHeader Width;
		private System.Windows.Forms.ColumnHeader PixelFormat;
		private System.Windows.Forms.ToolStrip _toolStrip;
		private System.Windows.Forms.ToolStripButton ToolStripServiceRestart;
		private System.Windows.Forms.ToolStripButton ToolStripServiceStop;
		private System.Windows.Forms.ToolStripButton ToolStripLoadSample;
		private System.Windows.Forms.ToolStripButton ToolStripTriggerSample;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton ToolStripResetUI;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripButton ToolStripDuplex;
		private System.Windows.Forms.ToolStripButton ToolStripAutoTrigger;
		private System.Windows.Forms.ToolStripButton ToolStripDocumentDetect;
		private System.Windows.Forms.ToolStripButton ToolStripGetActiveReaders;
		private System.Windows.Forms.ToolStripButton ToolStripContactless;
		private System.Windows.Forms.ToolStripButton ToolStripOrientation;
		private System.Windows.Forms.ToolStripButton ToolStripPresentation;
		private System.Windows.Forms.ToolStripButton ToolStripCancelDocument;
		private System.Windows.Forms.MenuItem MenuQA;
		private System.Windows.Forms.MenuItem MenueQATestScanners;

		#endregion

		#endregion

		#region Constructor and Destructor

		/// <summary>
		/// Construct a demo application object windows form
		/// </summary>
		public DemoApplication()
		{
			// Ensure the configuration file is present
			ValidateConfigurationFile();
			// When no per-user settings file exists yet, Upgrade copies user setting values from
			// the previous application version's settings, so they carry over instead of falling
			// back to defaults.
			if (!ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).HasFile)
				Properties.Settings.Default.Upgrade();

			// Load the application configuration information
			LoadConfig();

			// Initialize the form contents
			InitializeComponent();
			// Set after InitializeComponent, so it overrides whatever scaling mode the designer
			// code chose and the form is not automatically rescaled.
			this.AutoScaleMode = AutoScaleMode.None;

			// Display the splash form
			SplashForm splashForm = new SplashForm(Session);
			// Session is passed to the splash form as it stands after InitializeComponent. Icon
			// loading sits inside the try because a missing embedded resource throws from the
			// Bitmap constructor.
			try
			{
				// Display and initialize
				splashForm.Show(this);

				// Get risk icons
				m_PassIcon = new Bitmap(typeof(DemoApplication), "PassMark.ico");
				// Each icon is read from a resource embedded in the assembly, looked up by name
				// relative to the DemoApplication type's namespace.
				m_FailIcon = new Bitmap(typeof(DemoApplication), "FailMark.ico");
				m_CautionIcon = new Bitmap(typeof(DemoApplication), "CautionMark.ico");
				m_SkippedIcon = new Bitmap(typeof(DemoApplication), "BlueLight.gif");
				m_AttentionIcon = new Bitmap(typeof(DemoApplication), "AttentionMark.ico");
				DocumentAlertList.SmallImageList = new ImageList();
				// ImageList.Images.Add returns the new image's index. Starting from a fresh, empty
				// ImageList, fail gets 0, caution 1, attention 2, pass 3 and skipped 4. Reordering
				// these lines changes the indices but keeps them consistent, because every index
				// is stored in its field. Color.Transparent is passed as the transparency mask
				// color.
				m_FailIndex = DocumentAlertList.SmallImageList.Images.Add(m_FailIcon, Color.Transparent);
				m_CautionIndex = DocumentAlertList.SmallImageList.Images.Add(m_CautionIcon, Color.Transparent);
				m_AttentionIndex = DocumentAlertList.SmallImageList.Images.Add(m_AttentionIcon, Color.Transparent);
				m_PassIndex = DocumentAlertList.SmallImageList.Images.Add(m_PassIcon, Color.Transparent);
				m_SkippedIndex = DocumentAlertList.SmallImageList.Images.Add(m_SkippedIcon, Color.Transparent);
			}
			catch (Exception ex)
			{
				// The full exception text, including its stack trace, is shown with the splash
				// form as owner.
				MessageBox.Show(splashForm, "An error occurred starting the MiteTia Authenticator: " + ex, Text);
				// Application.Exit asks the message loops to end. It does not stop this
				// constructor, so the steps after the catch block still run.
				Application.Exit();
			}

			// Update the status bar
			UpdateStatusBar(null);

			// Finish in two seconds
			splashForm.StartTimer(2000);

			// Allocate the UI update timer
			m_UITimer					= new System.Windows.Forms.Timer();
			// The Windows Forms timer raises Tick on the UI thread every 500 ms. OnUITimerTick can
			// therefore touch controls directly, without Invoke.
			m_UITimer.Interval			= 500;
			m_UITimer.Tick				+= new EventHandler(OnUITimerTick);
			m_UITimer.Start();

			// Calculate field headers
			m_gRisk							= Graphics.FromHwnd(DocumentAlertList.Handle);
			// Reading DocumentAlertList.Handle forces the list's window to be created if it does
			// not exist yet. Each header's text size, measured in the list's font, is stored as a
			// SizeF in the column's Tag. For example, AuthIconColumn.Tag holds the size of that
			// column's header text.
			AuthAuthenticationColumn.Tag	= m_gRisk.MeasureString(AuthAuthenticationColumn.Text, DocumentAlertList.Font);
			AuthDescriptionColumn.Tag		= m_gRisk.MeasureString(AuthDescriptionColumn.Text, DocumentAlertList.Font);
			AuthDispositionColumn.Tag		= m_gRisk.MeasureString(AuthDispositionColumn.Text, DocumentAlertList.Font);
			AuthIconColumn.Tag				= m_gRisk.MeasureString(AuthIconColumn.Text, DocumentAlertList.Font);
			AuthRegionFieldColumn.Tag		= m_gRisk.MeasureString(AuthRegionFieldColumn.Text, DocumentAlertList.Font);

			// Add an ASAP on closing event
			FormClosing				+= new FormClosingEventHandler(DemoApplicationForm_Closing);
		}

		/// <summary>
		/// WinForms needs a single-threaded apartment on the UI thread for COM-based features such
		/// as the clipboard, drag-and-drop and common dialogs.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Both calls must come before the first window is created.
			// SetCompatibleTextRenderingDefault throws if any control already exists, which is why
			// it runs before the form is constructed.
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			
			// Runs the message loop until the form closes. The whole constructor, splash display
			// included, runs inside the new DemoApplication() call before the loop starts.
			Application.Run(new DemoApplication());
		}

		/// <summary>
		/// Attached to FormClosing in the constructor. It closes the test-scanner window only if
		/// one was ever created.
		/// </summary>
		private void DemoApplicationForm_Closing(object sender, EventArgs e)
		{
			if(m_TestScannersForm != null)
			{
				m_TestScannersForm.Close();
			}
		}

		/// <summary>
		/// Deallocate
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			// Close the session gracefully
			if (disposing)
			{
				// Called with a null argument before anything is disposed, so it runs while the
				// session and the controls still exist.
				Session_TransactionComplete(null);

				// Normal disposing
				if (components != null)
				{
					// components holds the designer-created components, and disposing it releases
					// them together.
					components.Dispose();
				}

				if(m_UITimer != null)
				{
					// Setting the field to null after disposing means a second Dispose call skips
					// the timer.
					m_UITimer.Dispose();
					m_UITimer = null;
				}
			}

			// Always runs, for both disposing and finalizer calls, so the base Form releases its
			// own resources.
			base.Dispose( disposing );
		}
		#endregion

		#region Overrides

		/// <summary>
		/// Do app load stuff once form is presented
		/// </summary>
		/// <param name="e"></param>
		protected override void OnLoad(EventArgs e)
		{
			// Calling the base first raises the Load event before any of the setup below. The
			// order that follows matters. Settings are read before the bundle is loaded. The
			// Loaded handler is subscribed before Load is called, so a Loaded event raised during
			// that call reaches BundleLoaded. The session is opened only after the languages and
			// the status bar are in place.
			base.OnLoad(e);

			// Initialize the panel
			timerPanel.DefaultImage		= new Bitmap(typeof(DemoApplication), "Valridex.png");
			// DefaultImage is assigned before the panel joins the form's controls. TimerEnabled is
			// set last, at the end of OnLoad, from the EnableSecurityPanel setting.
			Controls.Add(timerPanel);

            // Read our global application settings
            LoadSettings();

			// Handle a resource bundle loaded event
			Resources.Loaded += new ResourceBundle.ResourceBundleHandler(BundleLoaded);

			// Load our resource bundle
			Resources.Load(m_ResourceFile, m_ResourceCulture);

			// Load the sample languages
			LoadLanguages();

			// Update the status bar
			UpdateStatusBar(null);

			// Open the session
			Session.Open();

			//Handle if Security Panel is shown or not
			timerPanel.TimerEnabled = Properties.Settings.Default.EnableSecurityPanel;
		}

		/// <summary>
		/// The base runs first, so Closing handlers have already run, and SaveSettings then runs
		/// whether or not one of them set e.Cancel.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing(e);
			SaveSettings();
		}

		#endregion

		/// <summary>
		/// Get the bundle
		/// </summary>
		public ResourceBundle Resources
		{
			// Returns the single bundle created with the form. The shown code never replaces it,
			// so subscribers to its Loaded event stay attached.
			get { return this.m_Bundle; }
		}
	}
}
