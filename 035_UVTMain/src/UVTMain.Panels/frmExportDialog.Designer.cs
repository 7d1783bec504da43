using System;

namespace UVTMain.Panels
{
    partial class frmExportDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Telerik.WinControls.UI.GridViewTextBoxColumn gridViewTextBoxColumn1 = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            Telerik.WinControls.UI.GridViewTextBoxColumn gridViewTextBoxColumn2 = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            Telerik.WinControls.UI.GridViewTextBoxColumn gridViewTextBoxColumn3 = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            Telerik.WinControls.UI.GridViewTextBoxColumn gridViewTextBoxColumn4 = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            Telerik.WinControls.UI.GridViewTextBoxColumn gridViewTextBoxColumn5 = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            Telerik.WinControls.UI.GridViewTextBoxColumn gridViewTextBoxColumn6 = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            Telerik.WinControls.UI.TableViewDefinition tableViewDefinition1 = new Telerik.WinControls.UI.TableViewDefinition();
            this.ddlTemplate = new Telerik.WinControls.UI.RadDropDownList();
            this.radLabel1 = new Telerik.WinControls.UI.RadLabel();
            this.lblFormat = new Telerik.WinControls.UI.RadLabel();
            this.lblFilters = new Telerik.WinControls.UI.RadLabel();
            this.radSaveToLocation = new Telerik.WinControls.UI.RadBrowseEditor();
            this.radWaitingBar1 = new Telerik.WinControls.UI.RadWaitingBar();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblPreviewTotal = new System.Windows.Forms.Label();
            this.radGroupBox1 = new Telerik.WinControls.UI.RadGroupBox();
            this.btnShow = new Telerik.WinControls.UI.RadButton();
            this.txtFilters = new Telerik.WinControls.UI.RadLabel();
            this.txtLastExport = new Telerik.WinControls.UI.RadLabel();
            this.txtFormat = new Telerik.WinControls.UI.RadLabel();
            this.lblLastExport = new Telerik.WinControls.UI.RadLabel();
            this.radLabel3 = new Telerik.WinControls.UI.RadLabel();
            this.radGroupBox3 = new Telerik.WinControls.UI.RadGroupBox();
            this.radLabel2 = new Telerik.WinControls.UI.RadLabel();
            this.radThroughDates = new Telerik.WinControls.UI.RadRadioButton();
            this.radSinceLast = new Telerik.WinControls.UI.RadRadioButton();
            this.dtThrough = new Telerik.WinControls.UI.RadDateTimePicker();
            this.dtFrom = new Telerik.WinControls.UI.RadDateTimePicker();
            this.btnPreview = new Telerik.WinControls.UI.RadButton();
            this.btnDoExport = new Telerik.WinControls.UI.RadButton();
            this.gridExportPreview = new Telerik.WinControls.UI.RadGridView();
            this.btnCancelExport = new Telerik.WinControls.UI.RadButton();
            this.rotatingRingsWaitingBarIndicatorElement1 = new Telerik.WinControls.UI.RotatingRingsWaitingBarIndicatorElement();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.ddlTemplate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblFormat)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblFilters)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radSaveToLocation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radWaitingBar1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radGroupBox1)).BeginInit();
            this.radGroupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnShow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtFilters)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLastExport)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtFormat)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblLastExport)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radGroupBox3)).BeginInit();
            this.radGroupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radThroughDates)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radSinceLast)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtThrough)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtFrom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPreview)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnDoExport)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridExportPreview)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridExportPreview.MasterTemplate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnCancelExport)).BeginInit();
            this.SuspendLayout();
            // 
            // ddlTemplate
            // 
            this.ddlTemplate.DropDownAnimationEnabled = false;
            this.ddlTemplate.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ddlTemplate.Location = new System.Drawing.Point(322, 6);
            this.ddlTemplate.Name = "ddlTemplate";
            this.ddlTemplate.NullText = "select an export template";
            this.ddlTemplate.Size = new System.Drawing.Size(302, 25);
            this.ddlTemplate.TabIndex = 1;
            this.ddlTemplate.SelectedIndexChanged += new Telerik.WinControls.UI.Data.PositionChangedEventHandler(this.ddlTemplate_SelectedIndexChanged);
            // 
            // radLabel1
            // 
            this.radLabel1.Location = new System.Drawing.Point(15, 11);
            this.radLabel1.Name = "radLabel1";
            this.radLabel1.Size = new System.Drawing.Size(143, 18);
            this.radLabel1.TabIndex = 2;
            this.radLabel1.Text = "Export data using template:";
            // 
            // lblFormat
            // 
            this.lblFormat.AutoSize = false;
            this.lblFormat.Location = new System.Drawing.Point(11, 29);
            this.lblFormat.Name = "lblFormat";
            this.lblFormat.Size = new System.Drawing.Size(150, 18);
            this.lblFormat.TabIndex = 4;
            this.lblFormat.Text = "File Format:";
            this.lblFormat.TextAlignment = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblFilters
            // 
            this.lblFilters.AutoSize = false;
            this.lblFilters.Location = new System.Drawing.Point(11, 89);
            this.lblFilters.Name = "lblFilters";
            this.lblFilters.Size = new System.Drawing.Size(150, 18);
            this.lblFilters.TabIndex = 5;
            this.lblFilters.Text = "Data Filters:";
            this.lblFilters.TextAlignment = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // radSaveToLocation
            // 
            this.radSaveToLocation.Location = new System.Drawing.Point(171, 120);
            this.radSaveToLocation.Name = "radSaveToLocation";
            this.radSaveToLocation.Size = new System.Drawing.Size(302, 20);
            this.radSaveToLocation.TabIndex = 29;
            // 
            // radWaitingBar1
            // 
            this.radWaitingBar1.AssociatedControl = this.panel1;
            this.radWaitingBar1.Location = new System.Drawing.Point(0, 0);
            this.radWaitingBar1.Name = "radWaitingBar1";
            this.radWaitingBar1.Size = new System.Drawing.Size(70, 70);
            this.radWaitingBar1.TabIndex = 51;
            this.radWaitingBar1.Text = "radWaitingBar1";
            this.radWaitingBar1.Visible = false;
            this.radWaitingBar1.WaitingIndicators.Add(this.rotatingRingsWaitingBarIndicatorElement1);
            this.radWaitingBar1.WaitingStep = 14;
            this.radWaitingBar1.WaitingStyle = Telerik.WinControls.Enumerations.WaitingBarStyles.RotatingRings;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.radLabel1);
            this.panel1.Controls.Add(this.lblPreviewTotal);
            this.panel1.Controls.Add(this.ddlTemplate);
            this.panel1.Controls.Add(this.radGroupBox1);
            this.panel1.Controls.Add(this.radGroupBox3);
            this.panel1.Controls.Add(this.btnPreview);
            this.panel1.Controls.Add(this.btnDoExport);
            this.panel1.Controls.Add(this.gridExportPreview);
            this.panel1.Controls.Add(this.btnCancelExport);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(644, 591);
            this.panel1.TabIndex = 51;
            // 
            // lblPreviewTotal
            // 
            this.lblPreviewTotal.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPreviewTotal.Location = new System.Drawing.Point(482, 299);
            this.lblPreviewTotal.Name = "lblPreviewTotal";
            this.lblPreviewTotal.Size = new System.Drawing.Size(142, 23);
            this.lblPreviewTotal.TabIndex = 50;
            this.lblPreviewTotal.Text = "0 records";
            this.lblPreviewTotal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // radGroupBox1
            // 
            this.radGroupBox1.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this.radGroupBox1.Controls.Add(this.btnShow);
            this.radGroupBox1.Controls.Add(this.txtFilters);
            this.radGroupBox1.Controls.Add(this.txtLastExport);
            this.radGroupBox1.Controls.Add(this.txtFormat);
            this.radGroupBox1.Controls.Add(this.lblFormat);
            this.radGroupBox1.Controls.Add(this.lblLastExport);
            this.radGroupBox1.Controls.Add(this.lblFilters);
            this.radGroupBox1.Controls.Add(this.radLabel3);
            this.radGroupBox1.Controls.Add(this.radSaveToLocation);
            this.radGroupBox1.HeaderText = "Template Details";
            this.radGroupBox1.Location = new System.Drawing.Point(6, 47);
            this.radGroupBox1.Name = "radGroupBox1";
            this.radGroupBox1.Size = new System.Drawing.Size(618, 163);
            this.radGroupBox1.TabIndex = 49;
            this.radGroupBox1.Text = "Template Details";
            // 
            // btnShow
            // 
            this.btnShow.AutoSize = true;
            this.btnShow.Location = new System.Drawing.Point(479, 120);
            this.btnShow.Name = "btnShow";
            this.btnShow.Size = new System.Drawing.Size(41, 18);
            this.btnShow.TabIndex = 42;
            this.btnShow.Text = "Show...";
            this.btnShow.Click += new System.EventHandler(this.btnShow_Click);
            // 
            // txtFilters
            // 
            this.txtFilters.Location = new System.Drawing.Point(171, 89);
            this.txtFilters.Name = "txtFilters";
            this.txtFilters.Size = new System.Drawing.Size(2, 2);
            this.txtFilters.TabIndex = 41;
            // 
            // txtLastExport
            // 
            this.txtLastExport.Location = new System.Drawing.Point(171, 59);
            this.txtLastExport.Name = "txtLastExport";
            this.txtLastExport.Size = new System.Drawing.Size(2, 2);
            this.txtLastExport.TabIndex = 40;
            // 
            // txtFormat
            // 
            this.txtFormat.Location = new System.Drawing.Point(171, 29);
            this.txtFormat.Name = "txtFormat";
            this.txtFormat.Size = new System.Drawing.Size(2, 2);
            this.txtFormat.TabIndex = 39;
            // 
            // lblLastExport
            // 
            this.lblLastExport.AutoSize = false;
            this.lblLastExport.Location = new System.Drawing.Point(11, 59);
            this.lblLastExport.Name = "lblLastExport";
            this.lblLastExport.Size = new System.Drawing.Size(150, 18);
            this.lblLastExport.TabIndex = 38;
            this.lblLastExport.Text = "Last Exported On:";
            this.lblLastExport.TextAlignment = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // radLabel3
            // 
            this.radLabel3.AutoSize = false;
            this.radLabel3.Location = new System.Drawing.Point(11, 120);
            this.radLabel3.Name = "radLabel3";
            this.radLabel3.Size = new System.Drawing.Size(150, 18);
            this.radLabel3.TabIndex = 37;
            this.radLabel3.Text = "Save To : ";
            this.radLabel3.TextAlignment = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // radGroupBox3
            // 
            this.radGroupBox3.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this.radGroupBox3.Controls.Add(this.radLabel2);
            this.radGroupBox3.Controls.Add(this.radThroughDates);
            this.radGroupBox3.Controls.Add(this.radSinceLast);
            this.radGroupBox3.Controls.Add(this.dtThrough);
            this.radGroupBox3.Controls.Add(this.dtFrom);
            this.radGroupBox3.HeaderText = "Export Date Range";
            this.radGroupBox3.Location = new System.Drawing.Point(6, 222);
            this.radGroupBox3.Name = "radGroupBox3";
            this.radGroupBox3.Size = new System.Drawing.Size(618, 66);
            this.radGroupBox3.TabIndex = 43;
            this.radGroupBox3.Text = "Export Date Range";
            // 
            // radLabel2
            // 
            this.radLabel2.Location = new System.Drawing.Point(437, 30);
            this.radLabel2.Name = "radLabel2";
            this.radLabel2.Size = new System.Drawing.Size(27, 18);
            this.radLabel2.TabIndex = 39;
            this.radLabel2.Text = "To : ";
            // 
            // radThroughDates
            // 
            this.radThroughDates.Location = new System.Drawing.Point(183, 31);
            this.radThroughDates.Name = "radThroughDates";
            this.radThroughDates.Size = new System.Drawing.Size(81, 18);
            this.radThroughDates.TabIndex = 38;
            this.radThroughDates.Text = "Date Range:";
            // 
            // radSinceLast
            // 
            this.radSinceLast.Location = new System.Drawing.Point(19, 31);
            this.radSinceLast.Name = "radSinceLast";
            this.radSinceLast.Size = new System.Drawing.Size(104, 18);
            this.radSinceLast.TabIndex = 37;
            this.radSinceLast.Text = "Since Last Export";
            // 
            // dtThrough
            // 
            this.dtThrough.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtThrough.Location = new System.Drawing.Point(484, 29);
            this.dtThrough.Name = "dtThrough";
            this.dtThrough.Size = new System.Drawing.Size(120, 20);
            this.dtThrough.TabIndex = 23;
            this.dtThrough.TabStop = false;
            this.dtThrough.Text = "1/30/2018";
            this.dtThrough.Value = new System.DateTime(2018, 1, 30, 21, 54, 54, 618);
            // 
            // dtFrom
            // 
            this.dtFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtFrom.Location = new System.Drawing.Point(301, 29);
            this.dtFrom.Name = "dtFrom";
            this.dtFrom.Size = new System.Drawing.Size(120, 20);
            this.dtFrom.TabIndex = 22;
            this.dtFrom.TabStop = false;
            this.dtFrom.Text = "1/30/2018";
            this.dtFrom.Value = new System.DateTime(2018, 1, 30, 21, 54, 54, 618);
            // 
            // btnPreview
            // 
            this.btnPreview.Location = new System.Drawing.Point(6, 295);
            this.btnPreview.Name = "btnPreview";
            this.btnPreview.Size = new System.Drawing.Size(150, 24);
            this.btnPreview.TabIndex = 48;
            this.btnPreview.Text = "Update Preview";
            this.btnPreview.Click += new System.EventHandler(this.btnPreview_Click);
            // 
            // btnDoExport
            // 
            this.btnDoExport.Location = new System.Drawing.Point(306, 550);
            this.btnDoExport.Name = "btnDoExport";
            this.btnDoExport.Size = new System.Drawing.Size(150, 24);
            this.btnDoExport.TabIndex = 45;
            this.btnDoExport.Text = "Export Data";
            this.btnDoExport.Click += new System.EventHandler(this.btnDoExport_Click);
            // 
            // gridExportPreview
            // 
            this.gridExportPreview.BackColor = System.Drawing.SystemColors.Control;
            this.gridExportPreview.Cursor = System.Windows.Forms.Cursors.Default;
            this.gridExportPreview.EnableHotTracking = false;
            this.gridExportPreview.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.gridExportPreview.ForeColor = System.Drawing.SystemColors.ControlText;
            this.gridExportPreview.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.gridExportPreview.Location = new System.Drawing.Point(6, 325);
            // 
            // gridExportPreview
            // 
            this.gridExportPreview.MasterTemplate.AllowAddNewRow = false;
            this.gridExportPreview.MasterTemplate.AllowColumnReorder = false;
            this.gridExportPreview.MasterTemplate.AllowDeleteRow = false;
            this.gridExportPreview.MasterTemplate.AllowDragToGroup = false;
            this.gridExportPreview.MasterTemplate.AllowEditRow = false;
            this.gridExportPreview.MasterTemplate.AllowRowResize = false;
            gridViewTextBoxColumn1.AllowGroup = false;
            gridViewTextBoxColumn1.AllowResize = false;
            gridViewTextBoxColumn1.EnableExpressionEditor = false;
            gridViewTextBoxColumn1.HeaderText = "Date";
            gridViewTextBoxColumn1.Name = "TransactionDate";
            gridViewTextBoxColumn1.Width = 70;
            gridViewTextBoxColumn2.AllowGroup = false;
            gridViewTextBoxColumn2.AllowResize = false;
            gridViewTextBoxColumn2.EnableExpressionEditor = false;
            gridViewTextBoxColumn2.HeaderText = "Result";
            gridViewTextBoxColumn2.Name = "Result";
            gridViewTextBoxColumn2.Width = 70;
            gridViewTextBoxColumn3.AllowGroup = false;
            gridViewTextBoxColumn3.AllowResize = false;
            gridViewTextBoxColumn3.EnableExpressionEditor = false;
            gridViewTextBoxColumn3.HeaderText = "Document";
            gridViewTextBoxColumn3.Name = "DocumentClassName";
            gridViewTextBoxColumn3.Width = 100;
            gridViewTextBoxColumn4.AllowGroup = false;
            gridViewTextBoxColumn4.EnableExpressionEditor = false;
            gridViewTextBoxColumn4.HeaderText = "Issued By";
            gridViewTextBoxColumn4.Name = "IssuingStateName";
            gridViewTextBoxColumn4.Width = 100;
            gridViewTextBoxColumn5.AllowGroup = false;
            gridViewTextBoxColumn5.EnableExpressionEditor = false;
            gridViewTextBoxColumn5.HeaderText = "Doc Number";
            gridViewTextBoxColumn5.Name = "DocumentNumber";
            gridViewTextBoxColumn5.Width = 100;
            gridViewTextBoxColumn6.AllowGroup = false;
            gridViewTextBoxColumn6.EnableExpressionEditor = false;
            gridViewTextBoxColumn6.HeaderText = "Name";
            gridViewTextBoxColumn6.Name = "FullName";
            gridViewTextBoxColumn6.Width = 180;
            this.gridExportPreview.MasterTemplate.Columns.AddRange(new Telerik.WinControls.UI.GridViewDataColumn[] {
            gridViewTextBoxColumn1,
            gridViewTextBoxColumn2,
            gridViewTextBoxColumn3,
            gridViewTextBoxColumn4,
            gridViewTextBoxColumn5,
            gridViewTextBoxColumn6});
            this.gridExportPreview.MasterTemplate.EnableAlternatingRowColor = true;
            this.gridExportPreview.MasterTemplate.EnableGrouping = false;
            this.gridExportPreview.MasterTemplate.ShowRowHeaderColumn = false;
            this.gridExportPreview.MasterTemplate.ViewDefinition = tableViewDefinition1;
            this.gridExportPreview.Name = "gridExportPreview";
            this.gridExportPreview.ReadOnly = true;
            this.gridExportPreview.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.gridExportPreview.ShowGroupPanel = false;
            this.gridExportPreview.Size = new System.Drawing.Size(618, 219);
            this.gridExportPreview.TabIndex = 47;
            // 
            // btnCancelExport
            // 
            this.btnCancelExport.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancelExport.Location = new System.Drawing.Point(474, 550);
            this.btnCancelExport.Name = "btnCancelExport";
            this.btnCancelExport.Size = new System.Drawing.Size(150, 24);
            this.btnCancelExport.TabIndex = 46;
            this.btnCancelExport.Text = "Cancel";
            // 
            // rotatingRingsWaitingBarIndicatorElement1
            // 
            this.rotatingRingsWaitingBarIndicatorElement1.ElementColor = System.Drawing.Color.FromArgb(((int)(((byte)(170)))), ((int)(((byte)(40)))), ((int)(((byte)(228)))));
            this.rotatingRingsWaitingBarIndicatorElement1.ElementColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(140)))), ((int)(((byte)(7)))), ((int)(((byte)(199)))));
            this.rotatingRingsWaitingBarIndicatorElement1.ElementColor3 = System.Drawing.Color.FromArgb(((int)(((byte)(142)))), ((int)(((byte)(4)))), ((int)(((byte)(188)))));
            this.rotatingRingsWaitingBarIndicatorElement1.InnerRingBackgroundColor = System.Drawing.Color.White;
            this.rotatingRingsWaitingBarIndicatorElement1.InnerRingWidth = 6;
            this.rotatingRingsWaitingBarIndicatorElement1.Name = "rotatingRingsWaitingBarIndicatorElement1";
            this.rotatingRingsWaitingBarIndicatorElement1.Opacity = 99D;
            this.rotatingRingsWaitingBarIndicatorElement1.OuterRingBackgroundColor = System.Drawing.Color.White;
            this.rotatingRingsWaitingBarIndicatorElement1.OuterRingWidth = 6;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            // 
            // frmExportDialog
            // 
            this.AllowResize = false;
            this.BorderAlignment = System.Drawing.Drawing2D.PenAlignment.Outset;
            this.BorderWidth = 0;
            this.CancelButton = this.btnCancelExport;
            this.ClientSize = new System.Drawing.Size(644, 591);
            this.Controls.Add(this.radWaitingBar1);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(660, 630);
            this.Name = "frmExportDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Transaction History Export";
            this.Load += new System.EventHandler(this.frmExportDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ddlTemplate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblFormat)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblFilters)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radSaveToLocation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radWaitingBar1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radGroupBox1)).EndInit();
            this.radGroupBox1.ResumeLayout(false);
            this.radGroupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnShow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtFilters)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLastExport)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtFormat)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblLastExport)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radGroupBox3)).EndInit();
            this.radGroupBox3.ResumeLayout(false);
            this.radGroupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radThroughDates)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radSinceLast)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtThrough)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtFrom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPreview)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnDoExport)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridExportPreview.MasterTemplate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridExportPreview)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnCancelExport)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private Telerik.WinControls.UI.RadDropDownList ddlTemplate;
        private Telerik.WinControls.UI.RadLabel radLabel1;
        private Telerik.WinControls.UI.RadLabel lblFormat;
        private Telerik.WinControls.UI.RadLabel lblFilters;
        private Telerik.WinControls.UI.RadBrowseEditor radSaveToLocation;
        private Telerik.WinControls.UI.RadLabel radLabel3;
        private Telerik.WinControls.UI.RadLabel lblLastExport;
        private Telerik.WinControls.UI.RadLabel radLabel2;
        private Telerik.WinControls.UI.RadGroupBox radGroupBox3;
        private Telerik.WinControls.UI.RadRadioButton radThroughDates;
        private Telerik.WinControls.UI.RadRadioButton radSinceLast;
        private Telerik.WinControls.UI.RadDateTimePicker dtThrough;
        private Telerik.WinControls.UI.RadDateTimePicker dtFrom;
        private Telerik.WinControls.UI.RadButton btnDoExport;
        private Telerik.WinControls.UI.RadButton btnCancelExport;
        private Telerik.WinControls.UI.RadGridView gridExportPreview;
        private Telerik.WinControls.UI.RadButton btnPreview;
        private Telerik.WinControls.UI.RadGroupBox radGroupBox1;
        private System.Windows.Forms.Label lblPreviewTotal;
        private Telerik.WinControls.UI.RadLabel txtFilters;
        private Telerik.WinControls.UI.RadLabel txtLastExport;
        private Telerik.WinControls.UI.RadLabel txtFormat;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private Telerik.WinControls.UI.RadWaitingBar radWaitingBar1;
        private Telerik.WinControls.UI.RotatingRingsWaitingBarIndicatorElement rotatingRingsWaitingBarIndicatorElement1;
        private System.Windows.Forms.Panel panel1;
        private Telerik.WinControls.UI.RadButton btnShow;
    }
}
