namespace CaldaVel.MiteTia.DemoApplication
{
    public partial class DemoApplication : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DemoApplication));
            this.TestPanel = new System.Windows.Forms.Panel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.TestImageDisplayTab = new System.Windows.Forms.TabControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.SkippedNum = new System.Windows.Forms.Label();
            this.SkippedStatus = new System.Windows.Forms.Label();
            this.AuthLevelLabel = new System.Windows.Forms.Label();
            this.AuthenticationLevel = new System.Windows.Forms.Label();
            this.DocumentSeries = new System.Windows.Forms.TextBox();
            this.SeriesLabel = new System.Windows.Forms.Label();
            this.ResultLabel = new System.Windows.Forms.Label();
            this.AlertText = new System.Windows.Forms.Label();
            this.AlertIcon = new System.Windows.Forms.PictureBox();
            this.ImageClipGroupBox = new System.Windows.Forms.GroupBox();
            this.ImageClipTabControl = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.ImageClip = new System.Windows.Forms.PictureBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.ImageClipRaw = new System.Windows.Forms.PictureBox();
            this.DocumentType = new System.Windows.Forms.TextBox();
            this.TypeLabel = new System.Windows.Forms.Label();
            this.RegionText = new System.Windows.Forms.TextBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.BiographicTab = new System.Windows.Forms.TabPage();
            this.PhotoPictureBox = new System.Windows.Forms.PictureBox();
            this.BioIssueDate = new System.Windows.Forms.TextBox();
            this.IssueDateLabel = new System.Windows.Forms.Label();
            this.BioExpirationDate = new System.Windows.Forms.TextBox();
            this.ExpirationDateLabel = new System.Windows.Forms.Label();
            this.BioDocumentNumber = new System.Windows.Forms.TextBox();
            this.DocumentNumberLabel = new System.Windows.Forms.Label();
            this.BioSex = new System.Windows.Forms.TextBox();
            this.SexLabel = new System.Windows.Forms.Label();
            this.BioBirthDate = new System.Windows.Forms.TextBox();
            this.BirthDateLabel = new System.Windows.Forms.Label();
            this.BioAge = new System.Windows.Forms.TextBox();
            this.AgeLabel = new System.Windows.Forms.Label();
            this.BioName = new System.Windows.Forms.TextBox();
            this.NameLabel = new System.Windows.Forms.Label();
            this.FieldTab = new System.Windows.Forms.TabPage();
            this.DocumentFieldTree = new System.Windows.Forms.TreeView();
            this.DocumentFieldList = new System.Windows.Forms.ListView();
            this.FieldFieldColumn = new System.Windows.Forms.ColumnHeader();
            this.FieldValueColumn = new System.Windows.Forms.ColumnHeader();
            this.FieldSourceColumn = new System.Windows.Forms.ColumnHeader();
            this.RegionTab = new System.Windows.Forms.TabPage();
            this.DocumentRegionTree = new System.Windows.Forms.TreeView();
            this.AlertTab = new System.Windows.Forms.TabPage();
            this.DocumentAlertList = new System.Windows.Forms.ListView();
            this.AuthIconColumn = new System.Windows.Forms.ColumnHeader();
            this.AuthAuthenticationColumn = new System.Windows.Forms.ColumnHeader();
            this.AuthDescriptionColumn = new System.Windows.Forms.ColumnHeader();
            this.AuthRegionFieldColumn = new System.Windows.Forms.ColumnHeader();
            this.AuthDispositionColumn = new System.Windows.Forms.ColumnHeader();
            this.DocumentInfoTab = new System.Windows.Forms.TabPage();
            this.DocumentInfoTree = new System.Windows.Forms.TreeView();
            this.EventsTab = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.EventsTextBox = new System.Windows.Forms.TextBox();
            this.ClearEventsButton = new System.Windows.Forms.Button();
            this.IncludeDocumentRegionAdded = new System.Windows.Forms.CheckBox();
            this.IncludeDocumentFieldChanged = new System.Windows.Forms.CheckBox();
            this.IncludeDocumentAlertAdded = new System.Windows.Forms.CheckBox();
            this.DocumentImagesTab = new System.Windows.Forms.TabPage();
            this.DocumentImagesList = new System.Windows.Forms.ListView();
            this.ImageType = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.HResolution = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.VResolution = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.Height = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.Width = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.PixelFormat = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this._contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyValueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.StatusPanel = new System.Windows.Forms.StatusBarPanel();
            this.ReadersPanel = new System.Windows.Forms.StatusBarPanel();
            this.ConnectedPanel = new System.Windows.Forms.StatusBarPanel();
            this.TriggerModePanel = new System.Windows.Forms.StatusBarPanel();
            this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
            this.MenuFile = new System.Windows.Forms.MenuItem();
            this.MenuFileSaveSample = new System.Windows.Forms.MenuItem();
            this.MenuFileLoadSample = new System.Windows.Forms.MenuItem();
            this.MenuFileTriggerSample = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.MenuFileExit = new System.Windows.Forms.MenuItem();
            this.MenuView = new System.Windows.Forms.MenuItem();
            this.MenuViewLanguage = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.ViewRegionsFontMenuItem = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.ViewFieldsView = new System.Windows.Forms.MenuItem();
            this.ViewFieldsListMenuItem = new System.Windows.Forms.MenuItem();
            this.ViewFieldsTreeMenuItem = new System.Windows.Forms.MenuItem();
            this.ViewFieldsFontMenuItem = new System.Windows.Forms.MenuItem();
            this.ViewFieldKeepTogetherMenuItem = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.ViewAlertsFontMenuItem = new System.Windows.Forms.MenuItem();
            this.menuViewAlertsLevels = new System.Windows.Forms.MenuItem();
            this.ViewTypes = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.MenuViewResetUI = new System.Windows.Forms.MenuItem();
            this.MenuViewPanel = new System.Windows.Forms.MenuItem();
            this.MenuViewPanelEnable = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.MenuViewPanelInterval1 = new System.Windows.Forms.MenuItem();
            this.MenuViewPanelInterval2 = new System.Windows.Forms.MenuItem();
            this.MenuViewPanelInterval3 = new System.Windows.Forms.MenuItem();
            this.MenuViewPanelInterval4 = new System.Windows.Forms.MenuItem();
            this.MenuViewPanelInterval5 = new System.Windows.Forms.MenuItem();
            this.MenuViewPanelInterval6 = new System.Windows.Forms.MenuItem();
            this.MenuService = new System.Windows.Forms.MenuItem();
            this.MenuServiceSessionOpen = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.MenuServiceRestart = new System.Windows.Forms.MenuItem();
            this.MenuServiceStop = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.MenuServiceAutoTrigger = new System.Windows.Forms.MenuItem();
            this.MenuServiceDocumentDetect = new System.Windows.Forms.MenuItem();
            this.MenuServiceGetActiveReaders = new System.Windows.Forms.MenuItem();
            this.MenuServiceResetDevice = new System.Windows.Forms.MenuItem();
            this.MenuServiceScanUnknown = new System.Windows.Forms.MenuItem();
            this.MenuServiceTriggerNow = new System.Windows.Forms.MenuItem();
            this.menuItem14 = new System.Windows.Forms.MenuItem();
            this.menuItemAuthenticationSensitivity = new System.Windows.Forms.MenuItem();
            this.menuItemAuthenticationSensitivityHigh = new System.Windows.Forms.MenuItem();
            this.menuItemAuthenticationSensitivityNormal = new System.Windows.Forms.MenuItem();
            this.menuItemAuthenticationSensitivityLow = new System.Windows.Forms.MenuItem();
            this.menuItemAuthenticationSensitivityVeryLow = new System.Windows.Forms.MenuItem();
            this.MenuServiceContactless = new System.Windows.Forms.MenuItem();
            this.MenuServiceDuplex = new System.Windows.Forms.MenuItem();
            this.MenuServiceOrientation = new System.Windows.Forms.MenuItem();
            this.MenuServicePresentation = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.MenuServiceCancelDocument = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.SelectType = new System.Windows.Forms.MenuItem();
            this.MenuQA = new System.Windows.Forms.MenuItem();
            this.MenueQATestScanners = new System.Windows.Forms.MenuItem();
            this.MenuHelp = new System.Windows.Forms.MenuItem();
            this.MenuHelpHelp = new System.Windows.Forms.MenuItem();
            this.MenuHelpAbout = new System.Windows.Forms.MenuItem();
            this.Session = new CaldaVel.MiteTia.SDK.MiteTiaSession(this.components);
            this._toolStrip = new System.Windows.Forms.ToolStrip();
            this.ToolStripLoadSample = new System.Windows.Forms.ToolStripButton();
            this.ToolStripTriggerSample = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.ToolStripResetUI = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.ToolStripServiceRestart = new System.Windows.Forms.ToolStripButton();
            this.ToolStripServiceStop = new System.Windows.Forms.ToolStripButton();
            this.ToolStripAutoTrigger = new System.Windows.Forms.ToolStripButton();
            this.ToolStripDocumentDetect = new System.Windows.Forms.ToolStripButton();
            this.ToolStripGetActiveReaders = new System.Windows.Forms.ToolStripButton();
            this.ToolStripContactless = new System.Windows.Forms.ToolStripButton();
            this.ToolStripDuplex = new System.Windows.Forms.ToolStripButton();
            this.ToolStripOrientation = new System.Windows.Forms.ToolStripButton();
            this.ToolStripPresentation = new System.Windows.Forms.ToolStripButton();
            this.ToolStripCancelDocument = new System.Windows.Forms.ToolStripButton();
            this.TestPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.AlertIcon)).BeginInit();
            this.ImageClipGroupBox.SuspendLayout();
            this.ImageClipTabControl.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ImageClip)).BeginInit();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ImageClipRaw)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.BiographicTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PhotoPictureBox)).BeginInit();
            this.FieldTab.SuspendLayout();
            this.RegionTab.SuspendLayout();
            this.AlertTab.SuspendLayout();
            this.DocumentInfoTab.SuspendLayout();
            this.EventsTab.SuspendLayout();
            this.DocumentImagesTab.SuspendLayout();
            this._contextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.StatusPanel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ReadersPanel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ConnectedPanel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TriggerModePanel)).BeginInit();
            this._toolStrip.SuspendLayout();
            this.SuspendLayout();
            this.TestPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.TestPanel.BackColor = System.Drawing.SystemColors.Control;
            this.TestPanel.Controls.Add(this.splitContainer1);
            this.TestPanel.Location = new System.Drawing.Point(12, 24);
            this.TestPanel.Name = "TestPanel";
            this.TestPanel.Size = new System.Drawing.Size(864, 467);
            this.TestPanel.TabIndex = 2;
            this.TestPanel.SizeChanged += new System.EventHandler(this.TestPanel_SizeChanged);
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.TestImageDisplayTab);
            this.splitContainer1.Panel1.Controls.Add(this.panel1);
            this.splitContainer1.Panel1MinSize = 220;
            this.splitContainer1.Panel2.Controls.Add(this.tabControl1);
            this.splitContainer1.Size = new System.Drawing.Size(864, 467);
            this.splitContainer1.SplitterDistance = 253;
            this.splitContainer1.TabIndex = 20;
            this.TestImageDisplayTab.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.TestImageDisplayTab.Location = new System.Drawing.Point(0, 0);
            this.TestImageDisplayTab.Name = "TestImageDisplayTab";
            this.TestImageDisplayTab.SelectedIndex = 0;
            this.TestImageDisplayTab.Size = new System.Drawing.Size(476, 249);
            this.TestImageDisplayTab.TabIndex = 6;
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.SkippedNum);
            this.panel1.Controls.Add(this.SkippedStatus);
            this.panel1.Controls.Add(this.AuthLevelLabel);
            this.panel1.Controls.Add(this.AuthenticationLevel);
            this.panel1.Controls.Add(this.DocumentSeries);
            this.panel1.Controls.Add(this.SeriesLabel);
            this.panel1.Controls.Add(this.ResultLabel);
            this.panel1.Controls.Add(this.AlertText);
            this.panel1.Controls.Add(this.AlertIcon);
            this.panel1.Controls.Add(this.ImageClipGroupBox);
            this.panel1.Controls.Add(this.DocumentType);
            this.panel1.Controls.Add(this.TypeLabel);
            this.panel1.Controls.Add(this.RegionText);
            this.panel1.Location = new System.Drawing.Point(506, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(350, 253);
            this.panel1.TabIndex = 19;
            this.SkippedNum.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SkippedNum.ForeColor = System.Drawing.Color.Red;
            this.SkippedNum.Location = new System.Drawing.Point(8, 110);
            this.SkippedNum.Name = "SkippedNum";
            this.SkippedNum.Size = new System.Drawing.Size(26, 17);
            this.SkippedNum.TabIndex = 34;
            this.SkippedNum.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.SkippedStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.SkippedStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SkippedStatus.ForeColor = System.Drawing.Color.Red;
            this.SkippedStatus.Location = new System.Drawing.Point(40, 110);
            this.SkippedStatus.Name = "SkippedStatus";
            this.SkippedStatus.Size = new System.Drawing.Size(304, 17);
            this.SkippedStatus.TabIndex = 33;
            this.SkippedStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.AuthLevelLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.AuthLevelLabel.Location = new System.Drawing.Point(183, 78);
            this.AuthLevelLabel.Name = "AuthLevelLabel";
            this.AuthLevelLabel.Size = new System.Drawing.Size(80, 24);
            this.AuthLevelLabel.TabIndex = 30;
            this.AuthLevelLabel.Text = "Auth Level:";
            this.AuthLevelLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.AuthenticationLevel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.AuthenticationLevel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AuthenticationLevel.Location = new System.Drawing.Point(269, 75);
            this.AuthenticationLevel.Name = "AuthenticationLevel";
            this.AuthenticationLevel.Size = new System.Drawing.Size(72, 24);
            this.AuthenticationLevel.TabIndex = 29;
            this.DocumentSeries.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.DocumentSeries.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.DocumentSeries.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DocumentSeries.Location = new System.Drawing.Point(64, 41);
            this.DocumentSeries.Name = "DocumentSeries";
            this.DocumentSeries.ReadOnly = true;
            this.DocumentSeries.Size = new System.Drawing.Size(280, 19);
            this.DocumentSeries.TabIndex = 28;
            this.DocumentSeries.TabStop = false;
            this.SeriesLabel.Location = new System.Drawing.Point(8, 40);
            this.SeriesLabel.Name = "SeriesLabel";
            this.SeriesLabel.Size = new System.Drawing.Size(48, 24);
            this.SeriesLabel.TabIndex = 27;
            this.SeriesLabel.Text = "Series:";
            this.SeriesLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ResultLabel.Location = new System.Drawing.Point(8, 72);
            this.ResultLabel.Name = "ResultLabel";
            this.ResultLabel.Size = new System.Drawing.Size(48, 32);
            this.ResultLabel.TabIndex = 24;
            this.ResultLabel.Text = "Result:";
            this.ResultLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.AlertText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.AlertText.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AlertText.Location = new System.Drawing.Point(96, 72);
            this.AlertText.Name = "AlertText";
            this.AlertText.Size = new System.Drawing.Size(104, 32);
            this.AlertText.TabIndex = 23;
            this.AlertText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.AlertIcon.Location = new System.Drawing.Point(64, 72);
            this.AlertIcon.Name = "AlertIcon";
            this.AlertIcon.Size = new System.Drawing.Size(32, 32);
            this.AlertIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.AlertIcon.TabIndex = 22;
            this.AlertIcon.TabStop = false;
            this.ImageClipGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ImageClipGroupBox.Controls.Add(this.ImageClipTabControl);
            this.ImageClipGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.ImageClipGroupBox.Location = new System.Drawing.Point(8, 131);
            this.ImageClipGroupBox.Name = "ImageClipGroupBox";
            this.ImageClipGroupBox.Size = new System.Drawing.Size(336, 89);
            this.ImageClipGroupBox.TabIndex = 19;
            this.ImageClipGroupBox.TabStop = false;
            this.ImageClipGroupBox.Text = "Region of Interest";
            this.ImageClipTabControl.Controls.Add(this.tabPage1);
            this.ImageClipTabControl.Controls.Add(this.tabPage2);
            this.ImageClipTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ImageClipTabControl.Location = new System.Drawing.Point(3, 16);
            this.ImageClipTabControl.Name = "ImageClipTabControl";
            this.ImageClipTabControl.SelectedIndex = 0;
            this.ImageClipTabControl.Size = new System.Drawing.Size(330, 70);
            this.ImageClipTabControl.TabIndex = 1;
            this.tabPage1.Controls.Add(this.ImageClip);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(322, 44);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "ROI";
            this.tabPage1.ToolTipText = "Region of Interest";
            this.tabPage1.UseVisualStyleBackColor = true;
            this.ImageClip.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ImageClip.Location = new System.Drawing.Point(3, 3);
            this.ImageClip.Name = "ImageClip";
            this.ImageClip.Size = new System.Drawing.Size(316, 38);
            this.ImageClip.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.ImageClip.TabIndex = 0;
            this.ImageClip.TabStop = false;
            this.tabPage2.Controls.Add(this.ImageClipRaw);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(322, 44);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Raw";
            this.tabPage2.UseVisualStyleBackColor = true;
            this.ImageClipRaw.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ImageClipRaw.Location = new System.Drawing.Point(3, 3);
            this.ImageClipRaw.Name = "ImageClipRaw";
            this.ImageClipRaw.Size = new System.Drawing.Size(316, 38);
            this.ImageClipRaw.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.ImageClipRaw.TabIndex = 1;
            this.ImageClipRaw.TabStop = false;
            this.DocumentType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.DocumentType.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.DocumentType.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DocumentType.Location = new System.Drawing.Point(64, 11);
            this.DocumentType.Name = "DocumentType";
            this.DocumentType.ReadOnly = true;
            this.DocumentType.Size = new System.Drawing.Size(280, 16);
            this.DocumentType.TabIndex = 6;
            this.DocumentType.TabStop = false;
            this.TypeLabel.Location = new System.Drawing.Point(8, 8);
            this.TypeLabel.Name = "TypeLabel";
            this.TypeLabel.Size = new System.Drawing.Size(48, 24);
            this.TypeLabel.TabIndex = 13;
            this.TypeLabel.Text = "Type:";
            this.TypeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RegionText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.RegionText.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RegionText.Location = new System.Drawing.Point(8, 225);
            this.RegionText.Name = "RegionText";
            this.RegionText.ReadOnly = true;
            this.RegionText.Size = new System.Drawing.Size(336, 26);
            this.RegionText.TabIndex = 18;
            this.RegionText.TabStop = false;
            this.tabControl1.Controls.Add(this.BiographicTab);
            this.tabControl1.Controls.Add(this.FieldTab);
            this.tabControl1.Controls.Add(this.RegionTab);
            this.tabControl1.Controls.Add(this.AlertTab);
            this.tabControl1.Controls.Add(this.DocumentInfoTab);
            this.tabControl1.Controls.Add(this.EventsTab);
            this.tabControl1.Controls.Add(this.DocumentImagesTab);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(864, 210);
            this.tabControl1.TabIndex = 7;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            this.BiographicTab.Controls.Add(this.PhotoPictureBox);
            this.BiographicTab.Controls.Add(this.BioIssueDate);
            this.BiographicTab.Controls.Add(this.IssueDateLabel);
            this.BiographicTab.Controls.Add(this.BioExpirationDate);
            this.BiographicTab.Controls.Add(this.ExpirationDateLabel);
            this.BiographicTab.Controls.Add(this.BioDocumentNumber);
            this.BiographicTab.Controls.Add(this.DocumentNumberLabel);
            this.BiographicTab.Controls.Add(this.BioSex);
            this.BiographicTab.Controls.Add(this.SexLabel);
            this.BiographicTab.Controls.Add(this.BioBirthDate);
            this.BiographicTab.Controls.Add(this.BirthDateLabel);
            this.BiographicTab.Controls.Add(this.BioAge);
            this.BiographicTab.Controls.Add(this.AgeLabel);
            this.BiographicTab.Controls.Add(this.BioName);
            this.BiographicTab.Controls.Add(this.NameLabel);
            this.BiographicTab.Location = new System.Drawing.Point(4, 22);
            this.BiographicTab.Name = "BiographicTab";
            this.BiographicTab.Size = new System.Drawing.Size(856, 184);
            this.BiographicTab.TabIndex = 3;
            this.BiographicTab.Text = "Biographic";
            this.PhotoPictureBox.Location = new System.Drawing.Point(13, 16);
            this.PhotoPictureBox.Name = "PhotoPictureBox";
            this.PhotoPictureBox.Size = new System.Drawing.Size(109, 136);
            this.PhotoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.PhotoPictureBox.TabIndex = 21;
            this.PhotoPictureBox.TabStop = false;
            this.BioIssueDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.BioIssueDate.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.BioIssueDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BioIssueDate.Location = new System.Drawing.Point(499, 96);
            this.BioIssueDate.Name = "BioIssueDate";
            this.BioIssueDate.ReadOnly = true;
            this.BioIssueDate.Size = new System.Drawing.Size(342, 19);
            this.BioIssueDate.TabIndex = 17;
            this.BioIssueDate.TabStop = false;
            this.IssueDateLabel.Location = new System.Drawing.Point(365, 95);
            this.IssueDateLabel.Name = "IssueDateLabel";
            this.IssueDateLabel.Size = new System.Drawing.Size(128, 24);
            this.IssueDateLabel.TabIndex = 16;
            this.IssueDateLabel.Text = "Issue Date:\n";
            this.IssueDateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.BioExpirationDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.BioExpirationDate.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.BioExpirationDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BioExpirationDate.Location = new System.Drawing.Point(499, 55);
            this.BioExpirationDate.Name = "BioExpirationDate";
            this.BioExpirationDate.ReadOnly = true;
            this.BioExpirationDate.Size = new System.Drawing.Size(342, 19);
            this.BioExpirationDate.TabIndex = 15;
            this.BioExpirationDate.TabStop = false;
            this.ExpirationDateLabel.Location = new System.Drawing.Point(365, 54);
            this.ExpirationDateLabel.Name = "ExpirationDateLabel";
            this.ExpirationDateLabel.Size = new System.Drawing.Size(128, 25);
            this.ExpirationDateLabel.TabIndex = 14;
            this.ExpirationDateLabel.Text = "Expiration Date:\n";
            this.ExpirationDateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.BioDocumentNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.BioDocumentNumber.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.BioDocumentNumber.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BioDocumentNumber.Location = new System.Drawing.Point(499, 136);
            this.BioDocumentNumber.Name = "BioDocumentNumber";
            this.BioDocumentNumber.ReadOnly = true;
            this.BioDocumentNumber.Size = new System.Drawing.Size(342, 19);
            this.BioDocumentNumber.TabIndex = 13;
            this.BioDocumentNumber.TabStop = false;
            this.DocumentNumberLabel.Location = new System.Drawing.Point(365, 136);
            this.DocumentNumberLabel.Name = "DocumentNumberLabel";
            this.DocumentNumberLabel.Size = new System.Drawing.Size(128, 23);
            this.DocumentNumberLabel.TabIndex = 10;
            this.DocumentNumberLabel.Text = "Document Number:\n";
            this.DocumentNumberLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.BioSex.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.BioSex.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BioSex.Location = new System.Drawing.Point(210, 56);
            this.BioSex.Name = "BioSex";
            this.BioSex.ReadOnly = true;
            this.BioSex.Size = new System.Drawing.Size(170, 19);
            this.BioSex.TabIndex = 7;
            this.BioSex.TabStop = false;
            this.SexLabel.Location = new System.Drawing.Point(108, 55);
            this.SexLabel.Name = "SexLabel";
            this.SexLabel.Size = new System.Drawing.Size(96, 25);
            this.SexLabel.TabIndex = 6;
            this.SexLabel.Text = "Sex:\n";
            this.SexLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.BioBirthDate.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.BioBirthDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BioBirthDate.Location = new System.Drawing.Point(210, 136);
            this.BioBirthDate.Name = "BioBirthDate";
            this.BioBirthDate.ReadOnly = true;
            this.BioBirthDate.Size = new System.Drawing.Size(170, 19);
            this.BioBirthDate.TabIndex = 5;
            this.BioBirthDate.TabStop = false;
            this.BirthDateLabel.Location = new System.Drawing.Point(108, 136);
            this.BirthDateLabel.Name = "BirthDateLabel";
            this.BirthDateLabel.Size = new System.Drawing.Size(96, 23);
            this.BirthDateLabel.TabIndex = 4;
            this.BirthDateLabel.Text = "Birth Date:\n";
            this.BirthDateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.BioAge.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.BioAge.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BioAge.Location = new System.Drawing.Point(210, 96);
            this.BioAge.Name = "BioAge";
            this.BioAge.ReadOnly = true;
            this.BioAge.Size = new System.Drawing.Size(170, 19);
            this.BioAge.TabIndex = 3;
            this.BioAge.TabStop = false;
            this.AgeLabel.Location = new System.Drawing.Point(108, 95);
            this.AgeLabel.Name = "AgeLabel";
            this.AgeLabel.Size = new System.Drawing.Size(96, 24);
            this.AgeLabel.TabIndex = 2;
            this.AgeLabel.Text = "Current Age:\n";
            this.AgeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.BioName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.BioName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.BioName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BioName.Location = new System.Drawing.Point(210, 16);
            this.BioName.Name = "BioName";
            this.BioName.ReadOnly = true;
            this.BioName.Size = new System.Drawing.Size(642, 19);
            this.BioName.TabIndex = 1;
            this.BioName.TabStop = false;
            this.NameLabel.Location = new System.Drawing.Point(108, 16);
            this.NameLabel.Name = "NameLabel";
            this.NameLabel.Size = new System.Drawing.Size(96, 23);
            this.NameLabel.TabIndex = 0;
            this.NameLabel.Text = "Name:\n";
            this.NameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.FieldTab.Controls.Add(this.DocumentFieldTree);
            this.FieldTab.Controls.Add(this.DocumentFieldList);
            this.FieldTab.Location = new System.Drawing.Point(4, 22);
            this.FieldTab.Name = "FieldTab";
            this.FieldTab.Size = new System.Drawing.Size(856, 184);
            this.FieldTab.TabIndex = 0;
            this.FieldTab.Text = "Fields";
            this.DocumentFieldTree.DataBindings.Add(new System.Windows.Forms.Binding("Font", global::CaldaVel.MiteTia.DemoApplication.Properties.Settings.Default, "DocumentFieldTreeFont", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.DocumentFieldTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DocumentFieldTree.Font = global::CaldaVel.MiteTia.DemoApplication.Properties.Settings.Default.DocumentFieldTreeFont;
            this.DocumentFieldTree.FullRowSelect = true;
            this.DocumentFieldTree.Location = new System.Drawing.Point(0, 0);
            this.DocumentFieldTree.Name = "DocumentFieldTree";
            this.DocumentFieldTree.Size = new System.Drawing.Size(856, 184);
            this.DocumentFieldTree.TabIndex = 6;
            this.DocumentFieldTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.DocumentFieldTree_AfterSelect);
            this.DocumentFieldList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.FieldFieldColumn,
            this.FieldValueColumn,
            this.FieldSourceColumn});
            this.DocumentFieldList.DataBindings.Add(new System.Windows.Forms.Binding("Font", global::CaldaVel.MiteTia.DemoApplication.Properties.Settings.Default, "DocumentFieldListFont", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.DocumentFieldList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DocumentFieldList.Font = global::CaldaVel.MiteTia.DemoApplication.Properties.Settings.Default.DocumentFieldListFont;
            this.DocumentFieldList.FullRowSelect = true;
            this.DocumentFieldList.Location = new System.Drawing.Point(0, 0);
            this.DocumentFieldList.MultiSelect = false;
            this.DocumentFieldList.Name = "DocumentFieldList";
            this.DocumentFieldList.Size = new System.Drawing.Size(856, 184);
            this.DocumentFieldList.TabIndex = 5;
            this.DocumentFieldList.UseCompatibleStateImageBehavior = false;
            this.DocumentFieldList.View = System.Windows.Forms.View.Details;
            this.DocumentFieldList.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.DocumentFieldList_ColumnClick);
            this.DocumentFieldList.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.ListView_ColumnWidthChanged);
            this.DocumentFieldList.SelectedIndexChanged += new System.EventHandler(this.DocumentFieldList_SelectedIndexChanged);
            this.DocumentFieldList.MouseClick += new System.Windows.Forms.MouseEventHandler(this.DocumentFieldList_MouseClick);
            this.DocumentFieldList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.DocumentFieldList_MouseDoubleClick);
            this.FieldFieldColumn.Name = "FieldFieldColumn";
            this.FieldFieldColumn.Text = "Field";
            this.FieldFieldColumn.Width = 300;
            this.FieldValueColumn.Name = "FieldValueColumn";
            this.FieldValueColumn.Text = "Value";
            this.FieldValueColumn.Width = 350;
            this.FieldSourceColumn.Name = "FieldSourceColumn";
            this.FieldSourceColumn.Text = "Source";
            this.FieldSourceColumn.Width = 120;
            this.RegionTab.Controls.Add(this.DocumentRegionTree);
            this.RegionTab.Location = new System.Drawing.Point(4, 22);
            this.RegionTab.Name = "RegionTab";
            this.RegionTab.Size = new System.Drawing.Size(856, 184);
            this.RegionTab.TabIndex = 1;
            this.RegionTab.Text = "Regions";
            this.DocumentRegionTree.DataBindings.Add(new System.Windows.Forms.Binding("Font", global::CaldaVel.MiteTia.DemoApplication.Properties.Settings.Default, "DocumentRegionTreeFont", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.DocumentRegionTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DocumentRegionTree.Font = global::CaldaVel.MiteTia.DemoApplication.Properties.Settings.Default.DocumentRegionTreeFont;
            this.DocumentRegionTree.FullRowSelect = true;
            this.DocumentRegionTree.Location = new System.Drawing.Point(0, 0);
            this.DocumentRegionTree.Name = "DocumentRegionTree";
            this.DocumentRegionTree.Size = new System.Drawing.Size(856, 184);
            this.DocumentRegionTree.TabIndex = 0;
            this.DocumentRegionTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.DocumentRegionTree_AfterSelect);
            this.DocumentRegionTree.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.DocumentRegionTree_NodeMouseClick);
            this.DocumentRegionTree.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.DocumentRegionTree_NodeMouseDoubleClick);
            this.AlertTab.Controls.Add(this.DocumentAlertList);
            this.AlertTab.ForeColor = System.Drawing.SystemColors.ControlText;
            this.AlertTab.Location = new System.Drawing.Point(4, 22);
            this.AlertTab.Name = "AlertTab";
            this.AlertTab.Size = new System.Drawing.Size(856, 184);
            this.AlertTab.TabIndex = 2;
            this.AlertTab.Text = "Authentications";
            this.DocumentAlertList.AllowColumnReorder = true;
            this.DocumentAlertList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.AuthIconColumn,
            this.AuthAuthenticationColumn,
            this.AuthDescriptionColumn,
            this.AuthRegionFieldColumn,
            this.AuthDispositionColumn});
            this.DocumentAlertList.DataBindings.Add(new System.Windows.Forms.Binding("Font", global::CaldaVel.MiteTia.DemoApplication.Properties.Settings.Default, "DocumentAlertListFont", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.DocumentAlertList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DocumentAlertList.Font = global::CaldaVel.MiteTia.DemoApplication.Properties.Settings.Default.DocumentAlertListFont;
            this.DocumentAlertList.FullRowSelect = true;
            this.DocumentAlertList.Location = new System.Drawing.Point(0, 0);
            this.DocumentAlertList.MultiSelect = false;
            this.DocumentAlertList.Name = "DocumentAlertList";
            this.DocumentAlertList.Size = new System.Drawing.Size(856, 184);
            this.DocumentAlertList.TabIndex = 0;
            this.DocumentAlertList.UseCompatibleStateImageBehavior = false;
            this.DocumentAlertList.View = System.Windows.Forms.View.Details;
            this.DocumentAlertList.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.ListView_ColumnWidthChanged);
            this.DocumentAlertList.SelectedIndexChanged += new System.EventHandler(this.DocumentAlertList_SelectedIndexChanged);
            this.DocumentAlertList.MouseClick += new System.Windows.Forms.MouseEventHandler(this.DocumentAlertList_MouseClick);
            this.DocumentAlertList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.DocumentAlertList_MouseDoubleClick);
            this.AuthIconColumn.Name = "AuthIconColumn";
            this.AuthIconColumn.Text = "";
            this.AuthIconColumn.Width = 25;
            this.AuthAuthenticationColumn.Name = "AuthAuthenticationColumn";
            this.AuthAuthenticationColumn.Text = "Authentication";
            this.AuthAuthenticationColumn.Width = 200;
            this.AuthDescriptionColumn.Name = "AuthDescriptionColumn";
            this.AuthDescriptionColumn.Text = "Description";
            this.AuthDescriptionColumn.Width = 300;
            this.AuthRegionFieldColumn.Name = "AuthRegionFieldColumn";
            this.AuthRegionFieldColumn.Text = "Region/Field";
            this.AuthRegionFieldColumn.Width = 160;
            this.AuthDispositionColumn.Text = "Disposition";
            this.AuthDispositionColumn.Width = 300;
            this.DocumentInfoTab.AutoScroll = true;
            this.DocumentInfoTab.Controls.Add(this.DocumentInfoTree);
            this.DocumentInfoTab.Location = new System.Drawing.Point(4, 22);
            this.DocumentInfoTab.Name = "DocumentInfoTab";
            this.DocumentInfoTab.Padding = new System.Windows.Forms.Padding(3);
            this.DocumentInfoTab.Size = new System.Drawing.Size(856, 184);
            this.DocumentInfoTab.TabIndex = 5;
            this.DocumentInfoTab.Text = "DocumentInfo";
            this.DocumentInfoTab.UseVisualStyleBackColor = true;
            this.DocumentInfoTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DocumentInfoTree.Location = new System.Drawing.Point(3, 3);
            this.DocumentInfoTree.Name = "DocumentInfoTree";
            this.DocumentInfoTree.Size = new System.Drawing.Size(850, 178);
            this.DocumentInfoTree.TabIndex = 0;
            this.DocumentInfoTree.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.DocumentInfoTree_NodeMouseClick);
            this.EventsTab.Controls.Add(this.label1);
            this.EventsTab.Controls.Add(this.EventsTextBox);
            this.EventsTab.Controls.Add(this.ClearEventsButton);
            this.EventsTab.Controls.Add(this.IncludeDocumentRegionAdded);
            this.EventsTab.Controls.Add(this.IncludeDocumentFieldChanged);
            this.EventsTab.Controls.Add(this.IncludeDocumentAlertAdded);
            this.EventsTab.Location = new System.Drawing.Point(4, 22);
            this.EventsTab.Name = "EventsTab";
            this.EventsTab.Size = new System.Drawing.Size(856, 184);
            this.EventsTab.TabIndex = 4;
            this.EventsTab.Text = "Events";
            this.EventsTab.UseVisualStyleBackColor = true;
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(84, 161);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(45, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Include:";
            this.EventsTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.EventsTextBox.Location = new System.Drawing.Point(3, 3);
            this.EventsTextBox.Multiline = true;
            this.EventsTextBox.Name = "EventsTextBox";
            this.EventsTextBox.ReadOnly = true;
            this.EventsTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.EventsTextBox.Size = new System.Drawing.Size(849, 147);
            this.EventsTextBox.TabIndex = 4;
            this.ClearEventsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ClearEventsButton.Location = new System.Drawing.Point(3, 156);
            this.ClearEventsButton.Name = "ClearEventsButton";
            this.ClearEventsButton.Size = new System.Drawing.Size(75, 23);
            this.ClearEventsButton.TabIndex = 3;
            this.ClearEventsButton.Text = "Clear";
            this.ClearEventsButton.UseVisualStyleBackColor = true;
            this.ClearEventsButton.Click += new System.EventHandler(this.ClearEventsButton_Click);
            this.IncludeDocumentRegionAdded.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.IncludeDocumentRegionAdded.AutoSize = true;
            this.IncludeDocumentRegionAdded.Location = new System.Drawing.Point(414, 160);
            this.IncludeDocumentRegionAdded.Name = "IncludeDocumentRegionAdded";
            this.IncludeDocumentRegionAdded.Size = new System.Drawing.Size(140, 17);
            this.IncludeDocumentRegionAdded.TabIndex = 2;
            this.IncludeDocumentRegionAdded.Text = "DocumentRegionAdded";
            this.IncludeDocumentRegionAdded.UseVisualStyleBackColor = true;
            this.IncludeDocumentFieldChanged.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.IncludeDocumentFieldChanged.AutoSize = true;
            this.IncludeDocumentFieldChanged.Location = new System.Drawing.Point(268, 160);
            this.IncludeDocumentFieldChanged.Name = "IncludeDocumentFieldChanged";
            this.IncludeDocumentFieldChanged.Size = new System.Drawing.Size(140, 17);
            this.IncludeDocumentFieldChanged.TabIndex = 1;
            this.IncludeDocumentFieldChanged.Text = "DocumentFieldChanged";
            this.IncludeDocumentFieldChanged.UseVisualStyleBackColor = true;
            this.IncludeDocumentAlertAdded.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.IncludeDocumentAlertAdded.AutoSize = true;
            this.IncludeDocumentAlertAdded.Location = new System.Drawing.Point(135, 160);
            this.IncludeDocumentAlertAdded.Name = "IncludeDocumentAlertAdded";
            this.IncludeDocumentAlertAdded.Size = new System.Drawing.Size(127, 17);
            this.IncludeDocumentAlertAdded.TabIndex = 0;
            this.IncludeDocumentAlertAdded.Text = "DocumentAlertAdded";
            this.IncludeDocumentAlertAdded.UseVisualStyleBackColor = true;
            this.DocumentImagesTab.Controls.Add(this.DocumentImagesList);
            this.DocumentImagesTab.Location = new System.Drawing.Point(4, 22);
            this.DocumentImagesTab.Name = "DocumentImagesTab";
            this.DocumentImagesTab.Size = new System.Drawing.Size(856, 184);
            this.DocumentImagesTab.TabIndex = 6;
            this.DocumentImagesTab.Text = "Images";
            this.DocumentImagesTab.UseVisualStyleBackColor = true;
            this.DocumentImagesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ImageType,
            this.HResolution,
            this.VResolution,
            this.Height,
            this.Width,
            this.PixelFormat});
            this.DocumentImagesList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DocumentImagesList.Font = new System.Drawing.Font("Times New Roman", 9.75F);
            this.DocumentImagesList.FullRowSelect = true;
            this.DocumentImagesList.Location = new System.Drawing.Point(0, 0);
            this.DocumentImagesList.MultiSelect = false;
            this.DocumentImagesList.Name = "DocumentImagesList";
            this.DocumentImagesList.Size = new System.Drawing.Size(856, 184);
            this.DocumentImagesList.TabIndex = 0;
            this.DocumentImagesList.UseCompatibleStateImageBehavior = false;
            this.DocumentImagesList.View = System.Windows.Forms.View.Details;
            this.DocumentImagesList.SelectedIndexChanged += new System.EventHandler(this.DocumentImagesList_SelectedIndexChanged);
            this.ImageType.Text = "Image";
            this.ImageType.Width = 121;
            this.HResolution.Text = "HResolution";
            this.HResolution.Width = 86;
            this.VResolution.Text = "VResolution";
            this.VResolution.Width = 85;
            this.Height.Text = "Height ";
            this.Width.Text = "Width";
            this.PixelFormat.Text = "PixelFormat ";
            this.PixelFormat.Width = 126;
            this._contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem,
            this.copyValueToolStripMenuItem,
            this.exportToolStripMenuItem});
            this._contextMenuStrip.Name = "_contextMenuStrip";
            this._contextMenuStrip.Size = new System.Drawing.Size(134, 70);
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(133, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.CopyToolStripMenuItem_Click);
            this.copyValueToolStripMenuItem.Name = "copyValueToolStripMenuItem";
            this.copyValueToolStripMenuItem.Size = new System.Drawing.Size(133, 22);
            this.copyValueToolStripMenuItem.Text = "Copy Value";
            this.copyValueToolStripMenuItem.Click += new System.EventHandler(this.CopyValueToolStripMenuItem_Click);
            this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
            this.exportToolStripMenuItem.Size = new System.Drawing.Size(133, 22);
            this.exportToolStripMenuItem.Text = "Export...";
            this.exportToolStripMenuItem.Click += new System.EventHandler(this.ExportToolStripMenuItem_Click);
            this.statusBar.Location = new System.Drawing.Point(0, 513);
            this.statusBar.Name = "statusBar";
            this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.StatusPanel,
            this.ReadersPanel,
            this.ConnectedPanel,
            this.TriggerModePanel});
            this.statusBar.ShowPanels = true;
            this.statusBar.Size = new System.Drawing.Size(884, 23);
            this.statusBar.SizingGrip = false;
            this.statusBar.TabIndex = 20;
            this.StatusPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.StatusPanel.Name = "StatusPanel";
            this.StatusPanel.Width = 444;
            this.ReadersPanel.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.ReadersPanel.Name = "ReadersPanel";
            this.ReadersPanel.Width = 190;
            this.ConnectedPanel.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.ConnectedPanel.Name = "ConnectedPanel";
            this.ConnectedPanel.Width = 125;
            this.TriggerModePanel.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.TriggerModePanel.Name = "TriggerModePanel";
            this.TriggerModePanel.Width = 125;
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.MenuFile,
            this.MenuView,
            this.MenuService,
            this.MenuQA,
            this.MenuHelp});
            this.MenuFile.Index = 0;
            this.MenuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.MenuFileSaveSample,
            this.MenuFileLoadSample,
            this.MenuFileTriggerSample,
            this.menuItem9,
            this.MenuFileExit});
            this.MenuFile.Text = "&File";
            this.MenuFileSaveSample.Enabled = false;
            this.MenuFileSaveSample.Index = 0;
            this.MenuFileSaveSample.Text = "Save &Sample...";
            this.MenuFileSaveSample.Click += new System.EventHandler(this.MenuFileSaveSample_Click);
            this.MenuFileLoadSample.Index = 1;
            this.MenuFileLoadSample.Text = "Load Sample...";
            this.MenuFileLoadSample.Click += new System.EventHandler(this.MenuFileLoadSample_Click);
            this.MenuFileTriggerSample.Index = 2;
            this.MenuFileTriggerSample.Text = "Trigger Sample...";
            this.MenuFileTriggerSample.Click += new System.EventHandler(this.MenuFileTriggerSample_Click);
            this.menuItem9.Index = 3;
            this.menuItem9.Text = "-";
            this.MenuFileExit.Index = 4;
            this.MenuFileExit.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
            this.MenuFileExit.Text = "E&xit";
            this.MenuFileExit.Click += new System.EventHandler(this.MenuFileExit_Click);
            this.MenuView.Index = 1;
            this.MenuView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.MenuViewLanguage,
            this.menuItem7,
            this.menuItem2,
            this.menuItem3,
            this.ViewTypes,
            this.menuItem8,
            this.MenuViewResetUI,
            this.MenuViewPanel});
            this.MenuView.Text = "&View";
            this.MenuViewLanguage.Index = 0;
            this.MenuViewLanguage.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem5});
            this.MenuViewLanguage.Text = "&Language";
            this.menuItem5.Index = 0;
            this.menuItem5.Text = "Languages";
            this.menuItem7.Index = 1;
            this.menuItem7.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.ViewRegionsFontMenuItem});
            this.menuItem7.Text = "Regions";
            this.ViewRegionsFontMenuItem.Index = 0;
            this.ViewRegionsFontMenuItem.Text = "Font...";
            this.ViewRegionsFontMenuItem.Click += new System.EventHandler(this.MenuViewRegionsFont_Click);
            this.menuItem2.Index = 2;
            this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.ViewFieldsView,
            this.ViewFieldsFontMenuItem,
            this.ViewFieldKeepTogetherMenuItem});
            this.menuItem2.Text = "Fields";
            this.ViewFieldsView.Index = 0;
            this.ViewFieldsView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.ViewFieldsListMenuItem,
            this.ViewFieldsTreeMenuItem});
            this.ViewFieldsView.Text = "View";
            this.ViewFieldsListMenuItem.Checked = true;
            this.ViewFieldsListMenuItem.Index = 0;
            this.ViewFieldsListMenuItem.RadioCheck = true;
            this.ViewFieldsListMenuItem.Text = "List";
            this.ViewFieldsListMenuItem.Click += new System.EventHandler(this.MenuViewFieldsList_Click);
            this.ViewFieldsTreeMenuItem.Index = 1;
            this.ViewFieldsTreeMenuItem.RadioCheck = true;
            this.ViewFieldsTreeMenuItem.Text = "Tree";
            this.ViewFieldsTreeMenuItem.Click += new System.EventHandler(this.MenuViewFieldsTree_Click);
            this.ViewFieldsFontMenuItem.Index = 1;
            this.ViewFieldsFontMenuItem.Text = "Font...";
            this.ViewFieldsFontMenuItem.Click += new System.EventHandler(this.MenuViewFieldsFont_Click);
            this.ViewFieldKeepTogetherMenuItem.Index = 2;
            this.ViewFieldKeepTogetherMenuItem.Text = "Keep together";
            this.ViewFieldKeepTogetherMenuItem.Click += new System.EventHandler(this.ViewFieldKeepTogetherMenuItem_Click);
            this.menuItem3.Index = 3;
            this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.ViewAlertsFontMenuItem,
            this.menuViewAlertsLevels});
            this.menuItem3.Text = "Alerts";
            this.ViewAlertsFontMenuItem.Index = 0;
            this.ViewAlertsFontMenuItem.Text = "Font...";
            this.ViewAlertsFontMenuItem.Click += new System.EventHandler(this.MenuViewAlertsFont_Click);
            this.menuViewAlertsLevels.Index = 1;
            this.menuViewAlertsLevels.Text = "Levels...";
            this.menuViewAlertsLevels.Visible = false;
            this.menuViewAlertsLevels.Click += new System.EventHandler(this.MenuViewAlertsLevels_Click);
            this.ViewTypes.Index = 4;
            this.ViewTypes.Text = "Types";
            this.ViewTypes.Visible = false;
            this.ViewTypes.Click += new System.EventHandler(this.MenuViewTypes_Click);
            this.menuItem8.Index = 5;
            this.menuItem8.Text = "-";
            this.MenuViewResetUI.Index = 6;
            this.MenuViewResetUI.Text = "Reset UI";
            this.MenuViewResetUI.Click += new System.EventHandler(this.MenuViewResetUI_Click);
            this.MenuViewPanel.Index = 7;
            this.MenuViewPanel.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.MenuViewPanelEnable,
            this.menuItem10,
            this.MenuViewPanelInterval1,
            this.MenuViewPanelInterval2,
            this.MenuViewPanelInterval3,
            this.MenuViewPanelInterval4,
            this.MenuViewPanelInterval5,
            this.MenuViewPanelInterval6});
            this.MenuViewPanel.Text = "Security Panel";
            this.MenuViewPanelEnable.Checked = global::CaldaVel.MiteTia.DemoApplication.Properties.Settings.Default.EnableSecurityPanel;
            this.MenuViewPanelEnable.Index = 0;
            this.MenuViewPanelEnable.Shortcut = System.Windows.Forms.Shortcut.CtrlP;
            this.MenuViewPanelEnable.Text = "Enable Security Panel";
            this.MenuViewPanelEnable.Click += new System.EventHandler(this.MenuViewPanelEnable_Click);
            this.menuItem10.Index = 1;
            this.menuItem10.Text = "-";
            this.MenuViewPanelInterval1.Checked = true;
            this.MenuViewPanelInterval1.Index = 2;
            this.MenuViewPanelInterval1.RadioCheck = true;
            this.MenuViewPanelInterval1.Text = "15 Seconds";
            this.MenuViewPanelInterval1.Click += new System.EventHandler(this.MenuViewPanelEnableInterval_Click);
            this.MenuViewPanelInterval2.Index = 3;
            this.MenuViewPanelInterval2.RadioCheck = true;
            this.MenuViewPanelInterval2.Text = "30 Seconds";
            this.MenuViewPanelInterval2.Click += new System.EventHandler(this.MenuViewPanelEnableInterval_Click);
            this.MenuViewPanelInterval3.Index = 4;
            this.MenuViewPanelInterval3.RadioCheck = true;
            this.MenuViewPanelInterval3.Text = "1 Minute";
            this.MenuViewPanelInterval3.Click += new System.EventHandler(this.MenuViewPanelEnableInterval_Click);
            this.MenuViewPanelInterval4.Index = 5;
            this.MenuViewPanelInterval4.RadioCheck = true;
            this.MenuViewPanelInterval4.Text = "2 Minutes";
            this.MenuViewPanelInterval4.Click += new System.EventHandler(this.MenuViewPanelEnableInterval_Click);
            this.MenuViewPanelInterval5.Index = 6;
            this.MenuViewPanelInterval5.RadioCheck = true;
            this.MenuViewPanelInterval5.Text = "5 Minutes";
            this.MenuViewPanelInterval5.Click += new System.EventHandler(this.MenuViewPanelEnableInterval_Click);
            this.MenuViewPanelInterval6.Index = 7;
            this.MenuViewPanelInterval6.RadioCheck = true;
            this.MenuViewPanelInterval6.Text = "10 Minutes";
            this.MenuViewPanelInterval6.Click += new System.EventHandler(this.MenuViewPanelEnableInterval_Click);
            this.MenuService.Index = 2;
            this.MenuService.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.MenuServiceSessionOpen,
            this.menuItem6,
            this.MenuServiceRestart,
            this.MenuServiceStop,
            this.menuItem1,
            this.MenuServiceAutoTrigger,
            this.MenuServiceDocumentDetect,
            this.MenuServiceGetActiveReaders,
            this.MenuServiceResetDevice,
            this.MenuServiceScanUnknown,
            this.MenuServiceTriggerNow,
            this.menuItem14,
            this.menuItemAuthenticationSensitivity,
            this.MenuServiceContactless,
            this.MenuServiceDuplex,
            this.MenuServiceOrientation,
            this.MenuServicePresentation,
            this.menuItem11,
            this.MenuServiceCancelDocument,
            this.menuItem4,
            this.SelectType});
            this.MenuService.Text = "&Service";
            this.MenuService.Popup += new System.EventHandler(this.MenuService_Popup);
            this.MenuServiceSessionOpen.Checked = true;
            this.MenuServiceSessionOpen.Index = 0;
            this.MenuServiceSessionOpen.Text = "Session Open";
            this.MenuServiceSessionOpen.Click += new System.EventHandler(this.MenuServiceSessionOpen_Click);
            this.menuItem6.Index = 1;
            this.menuItem6.Text = "-";
            this.MenuServiceRestart.Index = 2;
            this.MenuServiceRestart.Shortcut = System.Windows.Forms.Shortcut.CtrlR;
            this.MenuServiceRestart.Text = "&Restart Service";
            this.MenuServiceRestart.Click += new System.EventHandler(this.MenuServiceRestart_Click);
            this.MenuServiceStop.Index = 3;
            this.MenuServiceStop.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
            this.MenuServiceStop.Text = "S&top Service";
            this.MenuServiceStop.Click += new System.EventHandler(this.MenuServiceStop_Click);
            this.menuItem1.Index = 4;
            this.menuItem1.Text = "-";
            this.MenuServiceAutoTrigger.Checked = true;
            this.MenuServiceAutoTrigger.Index = 5;
            this.MenuServiceAutoTrigger.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
            this.MenuServiceAutoTrigger.Text = "&Auto Trigger";
            this.MenuServiceAutoTrigger.Click += new System.EventHandler(this.MenuServiceAutoTrigger_Click);
            this.MenuServiceDocumentDetect.Checked = global::CaldaVel.MiteTia.DemoApplication.Properties.Settings.Default.DocumentDetectEnabled;
            this.MenuServiceDocumentDetect.Index = 6;
            this.MenuServiceDocumentDetect.Text = "Document Detect Enabled";
            this.MenuServiceDocumentDetect.Click += new System.EventHandler(this.MenuServiceDocumentDetect_Click);
            this.MenuServiceGetActiveReaders.Index = 7;
            this.MenuServiceGetActiveReaders.Text = "Get Active Readers...";
            this.MenuServiceGetActiveReaders.Click += new System.EventHandler(this.MenuServiceGetActiveReaders_Click);
            this.MenuServiceResetDevice.Index = 8;
            this.MenuServiceResetDevice.Text = "Reset Device";
            this.MenuServiceScanUnknown.Index = 9;
            this.MenuServiceScanUnknown.Text = "Scan Unknown";
            this.MenuServiceTriggerNow.Index = 10;
            this.MenuServiceTriggerNow.Text = "&Trigger Now";
            this.menuItem14.Index = 11;
            this.menuItem14.Text = "-";
            this.menuItemAuthenticationSensitivity.Index = 12;
            this.menuItemAuthenticationSensitivity.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemAuthenticationSensitivityHigh,
            this.menuItemAuthenticationSensitivityNormal,
            this.menuItemAuthenticationSensitivityLow,
            this.menuItemAuthenticationSensitivityVeryLow});
            this.menuItemAuthenticationSensitivity.Text = "Authentication Sensitivity";
            this.menuItemAuthenticationSensitivityHigh.Index = 0;
            this.menuItemAuthenticationSensitivityHigh.Text = "High";
            this.menuItemAuthenticationSensitivityHigh.Click += new System.EventHandler(this.menuItemAuthenticationSensitivity_Click);
            this.menuItemAuthenticationSensitivityNormal.Checked = true;
            this.menuItemAuthenticationSensitivityNormal.Index = 1;
            this.menuItemAuthenticationSensitivityNormal.Text = "Normal";
            this.menuItemAuthenticationSensitivityNormal.Click += new System.EventHandler(this.menuItemAuthenticationSensitivity_Click);
            this.menuItemAuthenticationSensitivityLow.Index = 2;
            this.menuItemAuthenticationSensitivityLow.Text = "Low";
            this.menuItemAuthenticationSensitivityLow.Click += new System.EventHandler(this.menuItemAuthenticationSensitivity_Click);
            this.menuItemAuthenticationSensitivityVeryLow.Index = 3;
            this.menuItemAuthenticationSensitivityVeryLow.Text = "Very Low";
            this.menuItemAuthenticationSensitivityVeryLow.Click += new System.EventHandler(this.menuItemAuthenticationSensitivity_Click);
            this.MenuServiceContactless.Enabled = false;
            this.MenuServiceContactless.Index = 13;
            this.MenuServiceContactless.Text = "Contactless Chip Read Enabled";
            this.MenuServiceContactless.Click += new System.EventHandler(this.MenuServiceContactless_Click);
            this.MenuServiceDuplex.Enabled = false;
            this.MenuServiceDuplex.Index = 14;
            this.MenuServiceDuplex.Text = "Duplex Enabled";
            this.MenuServiceDuplex.Click += new System.EventHandler(this.MenuServiceDuplex_Click);
            this.MenuServiceOrientation.Enabled = false;
            this.MenuServiceOrientation.Index = 15;
            this.MenuServiceOrientation.Text = "Orientation Correction";
            this.MenuServiceOrientation.Click += new System.EventHandler(this.MenuServiceOrientation_Click);
            this.MenuServicePresentation.Enabled = false;
            this.MenuServicePresentation.Index = 16;
            this.MenuServicePresentation.Text = "Presentation Correction";
            this.MenuServicePresentation.Click += new System.EventHandler(this.MenuServicePresentation_Click);
            this.menuItem11.Index = 17;
            this.menuItem11.Text = "-";
            this.MenuServiceCancelDocument.Index = 18;
            this.MenuServiceCancelDocument.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
            this.MenuServiceCancelDocument.Text = "&Cancel Document";
            this.MenuServiceCancelDocument.Click += new System.EventHandler(this.MenuServiceCancelDocument_Click);
            this.menuItem4.Index = 19;
            this.menuItem4.Text = "-";
            this.menuItem4.Visible = false;
            this.SelectType.Index = 20;
            this.SelectType.Text = "Select Type...";
            this.SelectType.Click += new System.EventHandler(this.MenuServiceSelectType_Click);
            this.MenuQA.Index = 3;
            this.MenuQA.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.MenueQATestScanners});
            this.MenuQA.Text = "QA";
            this.MenueQATestScanners.Index = 0;
            this.MenueQATestScanners.Text = "Test Scanners...";
            this.MenueQATestScanners.Click += new System.EventHandler(this.MenueQATestScanners_Click);
            this.MenuHelp.Index = 4;
            this.MenuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.MenuHelpHelp,
            this.MenuHelpAbout});
            this.MenuHelp.Text = "&Help";
            this.MenuHelpHelp.Index = 0;
            this.MenuHelpHelp.Text = "&Help";
            this.MenuHelpHelp.Visible = false;
            this.MenuHelpHelp.Click += new System.EventHandler(this.MenuHelpHelp_Click);
            this.MenuHelpAbout.Index = 1;
            this.MenuHelpAbout.Text = "&About";
            this.MenuHelpAbout.Click += new System.EventHandler(this.MenuHelpAbout_Click);
            this.Session.AutoDispose = true;
            this.Session.OrientationCorrection = true;
            this.Session.ThreadingModel = CaldaVel.MiteTia.SDK.ThreadModel.SingleThreaded;
            this.Session.PlatformStatusChanged += new CaldaVel.MiteTia.SDK.Events.PlatformStatusEventHandler(this.Session_PlatformStatusChanged);
            this.Session.PlatformError += new CaldaVel.MiteTia.SDK.Events.PlatformErrorEventHandler(this.Session_PlatformError);
            this.Session.DocumentNew += new CaldaVel.MiteTia.SDK.Events.DocumentEventHandler(this.Session_DocumentNew);
            this.Session.DocumentClassified += new CaldaVel.MiteTia.SDK.Events.DocumentEventHandler(this.Session_DocumentClassified);
            this.Session.DocumentFirstSideClassified += new CaldaVel.MiteTia.SDK.Events.DocumentEventHandler(this.Session_DocumentFirstSideClassified);
            this.Session.DocumentImageAdded += new CaldaVel.MiteTia.SDK.Events.DocumentImageEventHandler(this.Session_DocumentImageAdded);
            this.Session.DocumentRegionAdded += new CaldaVel.MiteTia.SDK.Events.DocumentRegionEventHandler(this.Session_DocumentRegionAdded);
            this.Session.DocumentFieldChanged += new CaldaVel.MiteTia.SDK.Events.DocumentFieldEventHandler(this.Session_DocumentFieldChanged);
            this.Session.DocumentAlertAdded += new CaldaVel.MiteTia.SDK.Events.DocumentAlertEventHandler(this.Session_DocumentAlertAdded);
            this.Session.DocumentFinalize += new CaldaVel.MiteTia.SDK.Events.DocumentEventHandler(this.Session_DocumentFinalize);
            this.Session.DocumentComplete += new CaldaVel.MiteTia.SDK.Events.DocumentEventHandler(this.Session_DocumentComplete);
            this.Session.DocumentError += new CaldaVel.MiteTia.SDK.Events.DocumentEventHandler(this.Session_DocumentError);
            this.Session.DocumentFlip += new CaldaVel.MiteTia.SDK.Events.MiteTiaSessionEventHandler(this.Session_DocumentFlip);
            this.Session.TransactionNew += new CaldaVel.MiteTia.SDK.Events.TransactionEventHandler(this.Session_TransactionNew);
            this.Session.TransactionComplete += new CaldaVel.MiteTia.SDK.Events.TransactionEventHandler(this.Session_TransactionComplete);
            this.Session.ReaderDocumentInserted += new CaldaVel.MiteTia.SDK.Events.MiteTiaSessionEventHandler(this.Session_ReaderDocumentInserted);
            this.Session.ReaderDocumentRemoved += new CaldaVel.MiteTia.SDK.Events.MiteTiaSessionEventHandler(this.Session_ReaderDocumentRemoved);
            this.Session.ReaderDocumentMayBeRemoved += new CaldaVel.MiteTia.SDK.Events.MiteTiaSessionEventHandler(this.Session_ReaderDocumentMayBeRemoved);
            this.Session.ReaderKeyRequest += new CaldaVel.MiteTia.SDK.Events.ReaderKeyRequestEventHandler(this.Session_ReaderKeyRequest);
            this.Session.ReaderStatusChanged += new CaldaVel.MiteTia.SDK.Events.ReaderStatusEventHandler(this.Session_ReaderStatusChanged);
            this._toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripLoadSample,
            this.ToolStripTriggerSample,
            this.toolStripSeparator1,
            this.ToolStripResetUI,
            this.toolStripSeparator2,
            this.ToolStripServiceRestart,
            this.ToolStripServiceStop,
            this.ToolStripAutoTrigger,
            this.ToolStripDocumentDetect,
            this.ToolStripGetActiveReaders,
            this.ToolStripContactless,
            this.ToolStripDuplex,
            this.ToolStripOrientation,
            this.ToolStripPresentation,
            this.ToolStripCancelDocument});
            this._toolStrip.Location = new System.Drawing.Point(0, 0);
            this._toolStrip.Name = "_toolStrip";
            this._toolStrip.Size = new System.Drawing.Size(884, 25);
            this._toolStrip.TabIndex = 21;
            this._toolStrip.Text = "toolStrip1";
            this.ToolStripLoadSample.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripLoadSample.Image = ((System.Drawing.Image)(resources.GetObject("ToolStripLoadSample.Image")));
            this.ToolStripLoadSample.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripLoadSample.Name = "ToolStripLoadSample";
            this.ToolStripLoadSample.Size = new System.Drawing.Size(23, 22);
            this.ToolStripLoadSample.Text = "Load Sample...";
            this.ToolStripLoadSample.Click += new System.EventHandler(this.ToolStripLoadSample_Click);
            this.ToolStripTriggerSample.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripTriggerSample.Image = ((System.Drawing.Image)(resources.GetObject("ToolStripTriggerSample.Image")));
            this.ToolStripTriggerSample.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripTriggerSample.Name = "ToolStripTriggerSample";
            this.ToolStripTriggerSample.Size = new System.Drawing.Size(23, 22);
            this.ToolStripTriggerSample.Text = "Trigger Sample...";
            this.ToolStripTriggerSample.Click += new System.EventHandler(this.ToolStripTriggerSample_Click);
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            this.ToolStripResetUI.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripResetUI.Image = ((System.Drawing.Image)(resources.GetObject("ToolStripResetUI.Image")));
            this.ToolStripResetUI.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripResetUI.Name = "ToolStripResetUI";
            this.ToolStripResetUI.Size = new System.Drawing.Size(23, 22);
            this.ToolStripResetUI.Text = "ResetUI";
            this.ToolStripResetUI.Click += new System.EventHandler(this.ToolStripResetUI_Click);
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            this.ToolStripServiceRestart.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripServiceRestart.Image = ((System.Drawing.Image)(resources.GetObject("ToolStripServiceRestart.Image")));
            this.ToolStripServiceRestart.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripServiceRestart.Name = "ToolStripServiceRestart";
            this.ToolStripServiceRestart.Size = new System.Drawing.Size(23, 22);
            this.ToolStripServiceRestart.Text = "Restart Service";
            this.ToolStripServiceRestart.Click += new System.EventHandler(this.ToolStripServiceRestart_Click);
            this.ToolStripServiceStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripServiceStop.Image = ((System.Drawing.Image)(resources.GetObject("ToolStripServiceStop.Image")));
            this.ToolStripServiceStop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripServiceStop.Name = "ToolStripServiceStop";
            this.ToolStripServiceStop.Size = new System.Drawing.Size(23, 22);
            this.ToolStripServiceStop.Text = "Stop Service";
            this.ToolStripServiceStop.Click += new System.EventHandler(this.ToolStripServiceStop_Click);
            this.ToolStripAutoTrigger.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripAutoTrigger.Image = ((System.Drawing.Image)(resources.GetObject("ToolStripAutoTrigger.Image")));
            this.ToolStripAutoTrigger.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripAutoTrigger.Name = "ToolStripAutoTrigger";
            this.ToolStripAutoTrigger.Size = new System.Drawing.Size(23, 22);
            this.ToolStripAutoTrigger.Text = "Auto Trigger";
            this.ToolStripAutoTrigger.Click += new System.EventHandler(this.ToolStripAutoTrigger_Click);
            this.ToolStripDocumentDetect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripDocumentDetect.Image = ((System.Drawing.Image)(resources.GetObject("ToolStripDocumentDetect.Image")));
            this.ToolStripDocumentDetect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripDocumentDetect.Name = "ToolStripDocumentDetect";
            this.ToolStripDocumentDetect.Size = new System.Drawing.Size(23, 22);
            this.ToolStripDocumentDetect.Text = "Document Detect Enabled";
            this.ToolStripDocumentDetect.Click += new System.EventHandler(this.ToolStripDocumentDetect_Click);
            this.ToolStripGetActiveReaders.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripGetActiveReaders.Image = ((System.Drawing.Image)(resources.GetObject("ToolStripGetActiveReaders.Image")));
            this.ToolStripGetActiveReaders.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripGetActiveReaders.Name = "ToolStripGetActiveReaders";
            this.ToolStripGetActiveReaders.Size = new System.Drawing.Size(23, 22);
            this.ToolStripGetActiveReaders.Text = "Get Active Readers";
            this.ToolStripGetActiveReaders.Click += new System.EventHandler(this.ToolStripGetActiveReaders_Click);
            this.ToolStripContactless.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripContactless.Enabled = false;
            this.ToolStripContactless.Image = ((System.Drawing.Image)(resources.GetObject("ToolStripContactless.Image")));
            this.ToolStripContactless.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripContactless.Name = "ToolStripContactless";
            this.ToolStripContactless.Size = new System.Drawing.Size(23, 22);
            this.ToolStripContactless.Text = "Contactless Chip Read Enabled";
            this.ToolStripContactless.Click += new System.EventHandler(this.ToolStripContactless_Click);
            this.ToolStripDuplex.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripDuplex.Enabled = false;
            this.ToolStripDuplex.Image = ((System.Drawing.Image)(resources.GetObject("ToolStripDuplex.Image")));
            this.ToolStripDuplex.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripDuplex.Name = "ToolStripDuplex";
            this.ToolStripDuplex.Size = new System.Drawing.Size(23, 22);
            this.ToolStripDuplex.Text = "Duplex Enabled";
            this.ToolStripDuplex.Click += new System.EventHandler(this.ToolStripDuplex_Click);
            this.ToolStripOrientation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripOrientation.Enabled = false;
            this.ToolStripOrientation.Image = ((System.Drawing.Image)(resources.GetObject("ToolStripOrientation.Image")));
            this.ToolStripOrientation.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripOrientation.Name = "ToolStripOrientation";
            this.ToolStripOrientation.Size = new System.Drawing.Size(23, 22);
            this.ToolStripOrientation.Text = "Orientation Correction";
            this.ToolStripOrientation.Click += new System.EventHandler(this.ToolStripOrientation_Click);
            this.ToolStripPresentation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripPresentation.Enabled = false;
            this.ToolStripPresentation.Image = ((System.Drawing.Image)(resources.GetObject("ToolStripPresentation.Image")));
            this.ToolStripPresentation.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripPresentation.Name = "ToolStripPresentation";
            this.ToolStripPresentation.Size = new System.Drawing.Size(23, 22);
            this.ToolStripPresentation.Text = "Presentation Correction";
            this.ToolStripPresentation.Click += new System.EventHandler(this.ToolStripPresentation_Click);
            this.ToolStripCancelDocument.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripCancelDocument.Image = ((System.Drawing.Image)(resources.GetObject("ToolStripCancelDocument.Image")));
            this.ToolStripCancelDocument.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripCancelDocument.Name = "ToolStripCancelDocument";
            this.ToolStripCancelDocument.Size = new System.Drawing.Size(23, 22);
            this.ToolStripCancelDocument.Text = "Cancel Document";
            this.ToolStripCancelDocument.Click += new System.EventHandler(this.ToolStripCancelDocument_Click);
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(884, 536);
            this.Controls.Add(this._toolStrip);
            this.Controls.Add(this.TestPanel);
            this.Controls.Add(this.statusBar);
            this.DataBindings.Add(new System.Windows.Forms.Binding("Location", global::CaldaVel.MiteTia.DemoApplication.Properties.Settings.Default, "WindowLocation", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = global::CaldaVel.MiteTia.DemoApplication.Properties.Settings.Default.WindowLocation;
            this.Menu = this.mainMenu;
            this.MinimumSize = new System.Drawing.Size(640, 480);
            this.Name = "DemoApplication";
            this.Text = "MiteTia Demonstration Tutorial";
            this.TestPanel.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.AlertIcon)).EndInit();
            this.ImageClipGroupBox.ResumeLayout(false);
            this.ImageClipTabControl.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ImageClip)).EndInit();
            this.tabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ImageClipRaw)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.BiographicTab.ResumeLayout(false);
            this.BiographicTab.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PhotoPictureBox)).EndInit();
            this.FieldTab.ResumeLayout(false);
            this.RegionTab.ResumeLayout(false);
            this.AlertTab.ResumeLayout(false);
            this.DocumentInfoTab.ResumeLayout(false);
            this.EventsTab.ResumeLayout(false);
            this.EventsTab.PerformLayout();
            this.DocumentImagesTab.ResumeLayout(false);
            this._contextMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.StatusPanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ReadersPanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ConnectedPanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TriggerModePanel)).EndInit();
            this._toolStrip.ResumeLayout(false);
            this._toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
