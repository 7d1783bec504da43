namespace CaldaVel.MiteTia.DemoApplication
{
    partial class TestScannersForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestScannersForm));
            this.listViewScanners = new System.Windows.Forms.ListView();
            this.ScannerIndex = new System.Windows.Forms.ColumnHeader();
            this.ScannerName = new System.Windows.Forms.ColumnHeader();
            this.ScannerRemark = new System.Windows.Forms.ColumnHeader();
            this.ScannerSteps = new System.Windows.Forms.ColumnHeader();
            this.ImportButton = new System.Windows.Forms.Button();
            this.ExportButton = new System.Windows.Forms.Button();
            this.RestartAllButton = new System.Windows.Forms.Button();
            this._contextMenuStripScanner = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.RestartScannerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SetStatusScannerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.NotStartedScannerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PassScannerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FailScannerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ProblemScannerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.EditScannerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.UpScannerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DownScannerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.AddStepScannerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PasteStepScannerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.CopyStepsScannerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PasteStepsScannerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.RemoveScannerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AddScannerButton = new System.Windows.Forms.Button();
            this.listViewSteps = new System.Windows.Forms.ListView();
            this.StepIndex = new System.Windows.Forms.ColumnHeader();
            this.StepName = new System.Windows.Forms.ColumnHeader();
            this.StepRemark = new System.Windows.Forms.ColumnHeader();
            this.StepLoops = new System.Windows.Forms.ColumnHeader();
            this._contextMenuStripStep = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.StartStepMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
            this.NotStartedStepMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PassStepMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FailStepMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ProblemStepMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.EditStepMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.UpStepMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DownStepMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CopyStepMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.RemoveStepMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.StopButton = new System.Windows.Forms.Button();
            this.textStatus = new System.Windows.Forms.Label();
            this.PasteStepAtScannerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._contextMenuStripScanner.SuspendLayout();
            this._contextMenuStripStep.SuspendLayout();
            this.SuspendLayout();
            // 
            // listViewScanners
            // 
            this.listViewScanners.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ScannerIndex,
            this.ScannerName,
            this.ScannerRemark,
            this.ScannerSteps});
            this.listViewScanners.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.listViewScanners.FullRowSelect = true;
            this.listViewScanners.GridLines = true;
            this.listViewScanners.HideSelection = false;
            this.listViewScanners.Location = new System.Drawing.Point(12, 2);
            this.listViewScanners.MultiSelect = false;
            this.listViewScanners.Name = "listViewScanners";
            this.listViewScanners.ShowItemToolTips = true;
            this.listViewScanners.Size = new System.Drawing.Size(680, 199);
            this.listViewScanners.TabIndex = 0;
            this.listViewScanners.UseCompatibleStateImageBehavior = false;
            this.listViewScanners.View = System.Windows.Forms.View.Details;
            this.listViewScanners.SelectedIndexChanged += new System.EventHandler(this.ListScanners_SelectedIndexChanged);
            this.listViewScanners.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ListScanners_MouseClick);
            this.listViewScanners.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ListScanners_MouseDoubleClick);
            // 
            // ScannerIndex
            // 
            this.ScannerIndex.Text = "Index";
            // 
            // ScannerName
            // 
            this.ScannerName.Text = "Scanner Name";
            this.ScannerName.Width = 143;
            // 
            // ScannerRemark
            // 
            this.ScannerRemark.Text = "Remark";
            this.ScannerRemark.Width = 408;
            // 
            // ScannerSteps
            // 
            this.ScannerSteps.Text = "Steps";
            // 
            // ImportButton
            // 
            this.ImportButton.Location = new System.Drawing.Point(13, 215);
            this.ImportButton.Name = "ImportButton";
            this.ImportButton.Size = new System.Drawing.Size(75, 23);
            this.ImportButton.TabIndex = 1;
            this.ImportButton.Text = "Import...";
            this.ImportButton.UseVisualStyleBackColor = true;
            this.ImportButton.Click += new System.EventHandler(this.ImportButton_Click);
            // 
            // ExportButton
            // 
            this.ExportButton.Location = new System.Drawing.Point(100, 214);
            this.ExportButton.Name = "ExportButton";
            this.ExportButton.Size = new System.Drawing.Size(75, 23);
            this.ExportButton.TabIndex = 2;
            this.ExportButton.Text = "Export...";
            this.ExportButton.UseVisualStyleBackColor = true;
            this.ExportButton.Click += new System.EventHandler(this.ExportButton_Click);
            // 
            // RestartAllButton
            // 
            this.RestartAllButton.Location = new System.Drawing.Point(185, 214);
            this.RestartAllButton.Name = "RestartAllButton";
            this.RestartAllButton.Size = new System.Drawing.Size(75, 23);
            this.RestartAllButton.TabIndex = 3;
            this.RestartAllButton.Text = "Restart All..";
            this.RestartAllButton.UseVisualStyleBackColor = true;
            this.RestartAllButton.Click += new System.EventHandler(this.RestartAllButton_Click);
            // 
            // _contextMenuStripScanner
            // 
            this._contextMenuStripScanner.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.RestartScannerMenuItem,
            this.SetStatusScannerMenuItem,
            this.toolStripSeparator1,
            this.EditScannerMenuItem,
            this.UpScannerMenuItem,
            this.DownScannerMenuItem,
            this.toolStripSeparator2,
            this.AddStepScannerMenuItem,
            this.PasteStepScannerMenuItem,
            this.PasteStepAtScannerMenuItem,
            this.toolStripSeparator4,
            this.CopyStepsScannerMenuItem,
            this.PasteStepsScannerMenuItem,
            this.RemoveScannerMenuItem});
            this._contextMenuStripScanner.Name = "_contextMenuStrip";
            this._contextMenuStripScanner.Size = new System.Drawing.Size(153, 286);
            // 
            // RestartScannerMenuItem
            // 
            this.RestartScannerMenuItem.Name = "RestartScannerMenuItem";
            this.RestartScannerMenuItem.Size = new System.Drawing.Size(152, 22);
            this.RestartScannerMenuItem.Text = "Restart";
            this.RestartScannerMenuItem.Click += new System.EventHandler(this.RestartScannerMenuItem_Click);
            // 
            // SetStatusScannerMenuItem
            // 
            this.SetStatusScannerMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.NotStartedScannerMenuItem,
            this.PassScannerMenuItem,
            this.FailScannerMenuItem,
            this.ProblemScannerMenuItem});
            this.SetStatusScannerMenuItem.Name = "SetStatusScannerMenuItem";
            this.SetStatusScannerMenuItem.Size = new System.Drawing.Size(152, 22);
            this.SetStatusScannerMenuItem.Text = "Set Status";
            // 
            // NotStartedScannerMenuItem
            // 
            this.NotStartedScannerMenuItem.Name = "NotStartedScannerMenuItem";
            this.NotStartedScannerMenuItem.Size = new System.Drawing.Size(134, 22);
            this.NotStartedScannerMenuItem.Text = "Not Started";
            this.NotStartedScannerMenuItem.Click += new System.EventHandler(this.NotStartedScannerMenuItem_Click);
            // 
            // PassScannerMenuItem
            // 
            this.PassScannerMenuItem.Name = "PassScannerMenuItem";
            this.PassScannerMenuItem.Size = new System.Drawing.Size(134, 22);
            this.PassScannerMenuItem.Text = "Pass";
            this.PassScannerMenuItem.Click += new System.EventHandler(this.PassScannerMenuItem_Click);
            // 
            // FailScannerMenuItem
            // 
            this.FailScannerMenuItem.Name = "FailScannerMenuItem";
            this.FailScannerMenuItem.Size = new System.Drawing.Size(134, 22);
            this.FailScannerMenuItem.Text = "Fail";
            this.FailScannerMenuItem.Click += new System.EventHandler(this.FailScannerMenuItem_Click);
            // 
            // ProblemScannerMenuItem
            // 
            this.ProblemScannerMenuItem.Name = "ProblemScannerMenuItem";
            this.ProblemScannerMenuItem.Size = new System.Drawing.Size(134, 22);
            this.ProblemScannerMenuItem.Text = "Problem";
            this.ProblemScannerMenuItem.Click += new System.EventHandler(this.ProblemScannerMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(149, 6);
            // 
            // EditScannerMenuItem
            // 
            this.EditScannerMenuItem.Name = "EditScannerMenuItem";
            this.EditScannerMenuItem.Size = new System.Drawing.Size(152, 22);
            this.EditScannerMenuItem.Text = "Edit...";
            this.EditScannerMenuItem.Click += new System.EventHandler(this.EditScannerMenuItem_Click);
            // 
            // UpScannerMenuItem
            // 
            this.UpScannerMenuItem.Name = "UpScannerMenuItem";
            this.UpScannerMenuItem.Size = new System.Drawing.Size(152, 22);
            this.UpScannerMenuItem.Text = "Up";
            this.UpScannerMenuItem.Click += new System.EventHandler(this.UpScannerMenuItem_Click);
            // 
            // DownScannerMenuItem
            // 
            this.DownScannerMenuItem.Name = "DownScannerMenuItem";
            this.DownScannerMenuItem.Size = new System.Drawing.Size(152, 22);
            this.DownScannerMenuItem.Text = "Down";
            this.DownScannerMenuItem.Click += new System.EventHandler(this.DownScannerMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(149, 6);
            // 
            // AddStepScannerMenuItem
            // 
            this.AddStepScannerMenuItem.Name = "AddStepScannerMenuItem";
            this.AddStepScannerMenuItem.Size = new System.Drawing.Size(152, 22);
            this.AddStepScannerMenuItem.Text = "Add Step...";
            this.AddStepScannerMenuItem.Click += new System.EventHandler(this.AddStepScannerMenuItem_Click);
            // 
            // PasteStepScannerMenuItem
            // 
            this.PasteStepScannerMenuItem.Name = "PasteStepScannerMenuItem";
            this.PasteStepScannerMenuItem.Size = new System.Drawing.Size(152, 22);
            this.PasteStepScannerMenuItem.Text = "Paste Step";
            this.PasteStepScannerMenuItem.Click += new System.EventHandler(this.PasteStepScannerMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(149, 6);
            // 
            // CopyStepsScannerMenuItem
            // 
            this.CopyStepsScannerMenuItem.Name = "CopyStepsScannerMenuItem";
            this.CopyStepsScannerMenuItem.Size = new System.Drawing.Size(152, 22);
            this.CopyStepsScannerMenuItem.Text = "Copy Steps";
            this.CopyStepsScannerMenuItem.Click += new System.EventHandler(this.CopyStepsScannerMenuItem_Click);
            // 
            // PasteStepsScannerMenuItem
            // 
            this.PasteStepsScannerMenuItem.Name = "PasteStepsScannerMenuItem";
            this.PasteStepsScannerMenuItem.Size = new System.Drawing.Size(152, 22);
            this.PasteStepsScannerMenuItem.Text = "Paste Steps";
            this.PasteStepsScannerMenuItem.Click += new System.EventHandler(this.PasteStepsScannerMenuItem_Click);
            // 
            // RemoveScannerMenuItem
            // 
            this.RemoveScannerMenuItem.Name = "RemoveScannerMenuItem";
            this.RemoveScannerMenuItem.Size = new System.Drawing.Size(152, 22);
            this.RemoveScannerMenuItem.Text = "Remove";
            this.RemoveScannerMenuItem.Click += new System.EventHandler(this.RemoveScannerMenuItem_Click);
            // 
            // AddScannerButton
            // 
            this.AddScannerButton.Location = new System.Drawing.Point(272, 214);
            this.AddScannerButton.Name = "AddScannerButton";
            this.AddScannerButton.Size = new System.Drawing.Size(84, 23);
            this.AddScannerButton.TabIndex = 4;
            this.AddScannerButton.Text = "Add Scanner..";
            this.AddScannerButton.UseVisualStyleBackColor = true;
            this.AddScannerButton.Click += new System.EventHandler(this.AddScannerButton_Click);
            // 
            // listViewSteps
            // 
            this.listViewSteps.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.StepIndex,
            this.StepName,
            this.StepRemark,
            this.StepLoops});
            this.listViewSteps.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.listViewSteps.FullRowSelect = true;
            this.listViewSteps.GridLines = true;
            this.listViewSteps.HideSelection = false;
            this.listViewSteps.Location = new System.Drawing.Point(13, 250);
            this.listViewSteps.MultiSelect = false;
            this.listViewSteps.Name = "listViewSteps";
            this.listViewSteps.ShowItemToolTips = true;
            this.listViewSteps.Size = new System.Drawing.Size(679, 201);
            this.listViewSteps.TabIndex = 6;
            this.listViewSteps.UseCompatibleStateImageBehavior = false;
            this.listViewSteps.View = System.Windows.Forms.View.Details;
            this.listViewSteps.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ListSteps_MouseClick);
            this.listViewSteps.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ListSteps_MouseDoubleClick);
            // 
            // StepIndex
            // 
            this.StepIndex.Text = "Index";
            // 
            // StepName
            // 
            this.StepName.Text = "Step Name";
            this.StepName.Width = 141;
            // 
            // StepRemark
            // 
            this.StepRemark.Text = "Remark";
            this.StepRemark.Width = 412;
            // 
            // StepLoops
            // 
            this.StepLoops.Text = "Loops";
            // 
            // _contextMenuStripStep
            // 
            this._contextMenuStripStep.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.StartStepMenuItem,
            this.toolStripMenuItem4,
            this.toolStripSeparator3,
            this.EditStepMenuItem,
            this.UpStepMenuItem,
            this.DownStepMenuItem,
            this.CopyStepMenuItem,
            this.RemoveStepMenuItem});
            this._contextMenuStripStep.Name = "_contextMenuStrip";
            this._contextMenuStripStep.Size = new System.Drawing.Size(129, 164);
            // 
            // StartStepMenuItem
            // 
            this.StartStepMenuItem.Name = "StartStepMenuItem";
            this.StartStepMenuItem.Size = new System.Drawing.Size(128, 22);
            this.StartStepMenuItem.Text = "Start";
            this.StartStepMenuItem.Click += new System.EventHandler(this.StartStepMenuItem_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.NotStartedStepMenuItem,
            this.PassStepMenuItem,
            this.FailStepMenuItem,
            this.ProblemStepMenuItem});
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(128, 22);
            this.toolStripMenuItem4.Text = "Set Status";
            // 
            // NotStartedStepMenuItem
            // 
            this.NotStartedStepMenuItem.Name = "NotStartedStepMenuItem";
            this.NotStartedStepMenuItem.Size = new System.Drawing.Size(134, 22);
            this.NotStartedStepMenuItem.Text = "Not Started";
            this.NotStartedStepMenuItem.Click += new System.EventHandler(this.NotStartedStepMenuItem_Click);
            // 
            // PassStepMenuItem
            // 
            this.PassStepMenuItem.Name = "PassStepMenuItem";
            this.PassStepMenuItem.Size = new System.Drawing.Size(134, 22);
            this.PassStepMenuItem.Text = "Pass";
            this.PassStepMenuItem.Click += new System.EventHandler(this.PassStepMenuItem_Click);
            // 
            // FailStepMenuItem
            // 
            this.FailStepMenuItem.Name = "FailStepMenuItem";
            this.FailStepMenuItem.Size = new System.Drawing.Size(134, 22);
            this.FailStepMenuItem.Text = "Fail";
            this.FailStepMenuItem.Click += new System.EventHandler(this.FailStepMenuItem_Click);
            // 
            // ProblemStepMenuItem
            // 
            this.ProblemStepMenuItem.Name = "ProblemStepMenuItem";
            this.ProblemStepMenuItem.Size = new System.Drawing.Size(134, 22);
            this.ProblemStepMenuItem.Text = "Problem";
            this.ProblemStepMenuItem.Click += new System.EventHandler(this.ProblemStepMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(125, 6);
            // 
            // EditStepMenuItem
            // 
            this.EditStepMenuItem.Name = "EditStepMenuItem";
            this.EditStepMenuItem.Size = new System.Drawing.Size(128, 22);
            this.EditStepMenuItem.Text = "Edit...";
            this.EditStepMenuItem.Click += new System.EventHandler(this.EditStepMenuItem_Click);
            // 
            // UpStepMenuItem
            // 
            this.UpStepMenuItem.Name = "UpStepMenuItem";
            this.UpStepMenuItem.Size = new System.Drawing.Size(128, 22);
            this.UpStepMenuItem.Text = "Up";
            this.UpStepMenuItem.Click += new System.EventHandler(this.UpStepMenuItem_Click);
            // 
            // DownStepMenuItem
            // 
            this.DownStepMenuItem.Name = "DownStepMenuItem";
            this.DownStepMenuItem.Size = new System.Drawing.Size(128, 22);
            this.DownStepMenuItem.Text = "Down";
            this.DownStepMenuItem.Click += new System.EventHandler(this.DownStepMenuItem_Click);
            // 
            // CopyStepMenuItem
            // 
            this.CopyStepMenuItem.Name = "CopyStepMenuItem";
            this.CopyStepMenuItem.Size = new System.Drawing.Size(128, 22);
            this.CopyStepMenuItem.Text = "Copy Step";
            this.CopyStepMenuItem.Click += new System.EventHandler(this.CopyStepMenuItem_Click);
            // 
            // RemoveStepMenuItem
            // 
            this.RemoveStepMenuItem.Name = "RemoveStepMenuItem";
            this.RemoveStepMenuItem.Size = new System.Drawing.Size(128, 22);
            this.RemoveStepMenuItem.Text = "Remove";
            this.RemoveStepMenuItem.Click += new System.EventHandler(this.RemoveStepMenuItem_Click);
            // 
            // StopButton
            // 
            this.StopButton.Location = new System.Drawing.Point(362, 215);
            this.StopButton.Name = "StopButton";
            this.StopButton.Size = new System.Drawing.Size(75, 23);
            this.StopButton.TabIndex = 7;
            this.StopButton.Text = "Stop";
            this.StopButton.UseVisualStyleBackColor = true;
            this.StopButton.Click += new System.EventHandler(this.StopButton_Click);
            // 
            // textStatus
            // 
            this.textStatus.AutoSize = true;
            this.textStatus.Location = new System.Drawing.Point(13, 458);
            this.textStatus.Name = "textStatus";
            this.textStatus.Size = new System.Drawing.Size(37, 13);
            this.textStatus.TabIndex = 8;
            this.textStatus.Text = "Status";
            // 
            // PasteStepAtScannerMenuItem
            // 
            this.PasteStepAtScannerMenuItem.Name = "PasteStepAtScannerMenuItem";
            this.PasteStepAtScannerMenuItem.Size = new System.Drawing.Size(152, 22);
            this.PasteStepAtScannerMenuItem.Text = "Paste Step At";
            this.PasteStepAtScannerMenuItem.Click += new System.EventHandler(this.PasteStepAtScannerMenuItem_Click);
            // 
            // TestScannersForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(704, 481);
            this.Controls.Add(this.textStatus);
            this.Controls.Add(this.StopButton);
            this.Controls.Add(this.listViewSteps);
            this.Controls.Add(this.AddScannerButton);
            this.Controls.Add(this.RestartAllButton);
            this.Controls.Add(this.ExportButton);
            this.Controls.Add(this.ImportButton);
            this.Controls.Add(this.listViewScanners);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "TestScannersForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Test Scanners";
            this.Load += new System.EventHandler(this.TestScannersForm_Load);
            this._contextMenuStripScanner.ResumeLayout(false);
            this._contextMenuStripStep.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ListView listViewScanners;
        private System.Windows.Forms.ColumnHeader ScannerIndex;
        private System.Windows.Forms.ColumnHeader ScannerName;
        private System.Windows.Forms.ColumnHeader ScannerRemark;
        private System.Windows.Forms.ColumnHeader ScannerSteps;
        private System.Windows.Forms.Button ImportButton;
        private System.Windows.Forms.Button ExportButton;
        private System.Windows.Forms.Button RestartAllButton;
        private System.Windows.Forms.ContextMenuStrip _contextMenuStripScanner;
        private System.Windows.Forms.ToolStripMenuItem RestartScannerMenuItem;
        private System.Windows.Forms.ToolStripMenuItem CopyStepsScannerMenuItem;
        private System.Windows.Forms.ToolStripMenuItem PasteStepsScannerMenuItem;
        private System.Windows.Forms.ToolStripMenuItem SetStatusScannerMenuItem;
        private System.Windows.Forms.ToolStripMenuItem NotStartedScannerMenuItem;
        private System.Windows.Forms.ToolStripMenuItem PassScannerMenuItem;
        private System.Windows.Forms.ToolStripMenuItem FailScannerMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ProblemScannerMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem EditScannerMenuItem;
        private System.Windows.Forms.ToolStripMenuItem RemoveScannerMenuItem;
        private System.Windows.Forms.ToolStripMenuItem UpScannerMenuItem;
        private System.Windows.Forms.ToolStripMenuItem DownScannerMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.Button AddScannerButton;
        private System.Windows.Forms.ListView listViewSteps;
        private System.Windows.Forms.ColumnHeader StepIndex;
        private System.Windows.Forms.ColumnHeader StepName;
        private System.Windows.Forms.ColumnHeader StepRemark;
        private System.Windows.Forms.ContextMenuStrip _contextMenuStripStep;
        private System.Windows.Forms.ToolStripMenuItem StartStepMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem NotStartedStepMenuItem;
        private System.Windows.Forms.ToolStripMenuItem PassStepMenuItem;
        private System.Windows.Forms.ToolStripMenuItem FailStepMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ProblemStepMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem EditStepMenuItem;
        private System.Windows.Forms.ToolStripMenuItem RemoveStepMenuItem;
        private System.Windows.Forms.ToolStripMenuItem UpStepMenuItem;
        private System.Windows.Forms.ToolStripMenuItem DownStepMenuItem;
        private System.Windows.Forms.ToolStripMenuItem AddStepScannerMenuItem;
        private System.Windows.Forms.Button StopButton;
        private System.Windows.Forms.Label textStatus;
        private System.Windows.Forms.ToolStripMenuItem CopyStepMenuItem;
        private System.Windows.Forms.ToolStripMenuItem PasteStepScannerMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ColumnHeader StepLoops;
        private System.Windows.Forms.ToolStripMenuItem PasteStepAtScannerMenuItem;
    }
}
