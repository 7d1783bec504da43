namespace UVTMain.Forms
{
    partial class frmNamePattern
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.radTitleBar1 = new Telerik.WinControls.UI.RadTitleBar();
            this.roundRectShapeTitle = new Telerik.WinControls.RoundRectShape(this.components);
            this.roundRectShapeForm = new Telerik.WinControls.RoundRectShape(this.components);
            this.pnlNamingPattern = new Telerik.WinControls.UI.RadGroupBox();
            this.btnSaveNaming = new Telerik.WinControls.UI.RadButton();
            this.txtLiteral3 = new Telerik.WinControls.UI.RadMaskedEditBox();
            this.txtLiteral2 = new Telerik.WinControls.UI.RadMaskedEditBox();
            this.txtLiteral1 = new Telerik.WinControls.UI.RadMaskedEditBox();
            this.lblSample = new Telerik.WinControls.UI.RadLabel();
            this.ddlName3 = new Telerik.WinControls.UI.RadDropDownList();
            this.ddlName2 = new Telerik.WinControls.UI.RadDropDownList();
            this.ddlName1 = new Telerik.WinControls.UI.RadDropDownList();
            this.radLabel1 = new Telerik.WinControls.UI.RadLabel();
            this.radLabel2 = new Telerik.WinControls.UI.RadLabel();
            this.radLabel4 = new Telerik.WinControls.UI.RadLabel();
            ((System.ComponentModel.ISupportInitialize)(this.radTitleBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlNamingPattern)).BeginInit();
            this.pnlNamingPattern.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnSaveNaming)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLiteral3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLiteral2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLiteral1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblSample)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ddlName3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ddlName2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ddlName1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel4)).BeginInit();
            this.SuspendLayout();
            // 
            // radTitleBar1
            // 
            this.radTitleBar1.AutoSize = true;
            this.radTitleBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.radTitleBar1.Location = new System.Drawing.Point(0, 0);
            this.radTitleBar1.MinimumSize = new System.Drawing.Size(840, 0);
            this.radTitleBar1.Name = "radTitleBar1";
            this.radTitleBar1.RootElement.ApplyShapeToControl = true;
            this.radTitleBar1.RootElement.MinSize = new System.Drawing.Size(840, 0);
            this.radTitleBar1.RootElement.Shape = this.roundRectShapeTitle;
            this.radTitleBar1.Size = new System.Drawing.Size(840, 25);
            this.radTitleBar1.TabIndex = 0;
            this.radTitleBar1.TabStop = false;
            this.radTitleBar1.Text = "File Naming Pattern";
            // 
            // roundRectShapeTitle
            // 
            this.roundRectShapeTitle.BottomLeftRounded = false;
            this.roundRectShapeTitle.BottomRightRounded = false;
            // 
            // pnlNamingPattern
            // 
            this.pnlNamingPattern.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this.pnlNamingPattern.Controls.Add(this.btnSaveNaming);
            this.pnlNamingPattern.Controls.Add(this.txtLiteral3);
            this.pnlNamingPattern.Controls.Add(this.txtLiteral2);
            this.pnlNamingPattern.Controls.Add(this.txtLiteral1);
            this.pnlNamingPattern.Controls.Add(this.lblSample);
            this.pnlNamingPattern.Controls.Add(this.ddlName3);
            this.pnlNamingPattern.Controls.Add(this.ddlName2);
            this.pnlNamingPattern.Controls.Add(this.ddlName1);
            this.pnlNamingPattern.Controls.Add(this.radLabel1);
            this.pnlNamingPattern.Controls.Add(this.radLabel2);
            this.pnlNamingPattern.HeaderText = "";
            this.pnlNamingPattern.Location = new System.Drawing.Point(12, 126);
            this.pnlNamingPattern.Name = "pnlNamingPattern";
            this.pnlNamingPattern.Size = new System.Drawing.Size(812, 174);
            this.pnlNamingPattern.TabIndex = 12;
            // 
            // btnSaveNaming
            // 
            this.btnSaveNaming.AutoSize = true;
            this.btnSaveNaming.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnSaveNaming.Location = new System.Drawing.Point(636, 133);
            this.btnSaveNaming.Name = "btnSaveNaming";
            this.btnSaveNaming.Padding = new System.Windows.Forms.Padding(4);
            this.btnSaveNaming.Size = new System.Drawing.Size(109, 26);
            this.btnSaveNaming.TabIndex = 11;
            this.btnSaveNaming.Text = "Save Name Pattern";
            this.btnSaveNaming.Click += new System.EventHandler(this.btnSaveNaming_Click);
            // 
            // txtLiteral3
            // 
            this.txtLiteral3.Location = new System.Drawing.Point(545, 96);
            this.txtLiteral3.Name = "txtLiteral3";
            this.txtLiteral3.NullText = "enter a value";
            this.txtLiteral3.Size = new System.Drawing.Size(200, 20);
            this.txtLiteral3.TabIndex = 10;
            this.txtLiteral3.TabStop = false;
            this.txtLiteral3.Visible = false;
            this.txtLiteral3.ValueChanged += new System.EventHandler(this.txtLiteral_ValueChanged);
            this.txtLiteral3.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtLiteral_keyup);
            // 
            // txtLiteral2
            // 
            this.txtLiteral2.Location = new System.Drawing.Point(305, 96);
            this.txtLiteral2.Name = "txtLiteral2";
            this.txtLiteral2.NullText = "enter a value";
            this.txtLiteral2.Size = new System.Drawing.Size(200, 20);
            this.txtLiteral2.TabIndex = 9;
            this.txtLiteral2.TabStop = false;
            this.txtLiteral2.Visible = false;
            this.txtLiteral2.ValueChanged += new System.EventHandler(this.txtLiteral_ValueChanged);
            this.txtLiteral2.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtLiteral_keyup);
            // 
            // txtLiteral1
            // 
            this.txtLiteral1.Location = new System.Drawing.Point(65, 96);
            this.txtLiteral1.Name = "txtLiteral1";
            this.txtLiteral1.NullText = "enter a value";
            this.txtLiteral1.Size = new System.Drawing.Size(200, 20);
            this.txtLiteral1.TabIndex = 8;
            this.txtLiteral1.TabStop = false;
            this.txtLiteral1.Visible = false;
            this.txtLiteral1.ValueChanged += new System.EventHandler(this.txtLiteral_ValueChanged);
            this.txtLiteral1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtLiteral_keyup);
            // 
            // lblSample
            // 
            this.lblSample.AutoSize = false;
            this.lblSample.BorderVisible = true;
            this.lblSample.Font = new System.Drawing.Font("Segoe UI", 16F);
            this.lblSample.Location = new System.Drawing.Point(65, 12);
            this.lblSample.Name = "lblSample";
            this.lblSample.Size = new System.Drawing.Size(680, 41);
            this.lblSample.TabIndex = 7;
            this.lblSample.Text = "201712312319_DL_NEVADA.pdf";
            this.lblSample.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ddlName3
            // 
            this.ddlName3.DropDownAnimationEnabled = false;
            this.ddlName3.DropDownStyle = Telerik.WinControls.RadDropDownStyle.DropDownList;
            this.ddlName3.Location = new System.Drawing.Point(545, 63);
            this.ddlName3.Name = "ddlName3";
            this.ddlName3.NullText = "choose a field...";
            this.ddlName3.Size = new System.Drawing.Size(200, 20);
            this.ddlName3.TabIndex = 2;
            this.ddlName3.SelectedIndexChanged += new Telerik.WinControls.UI.Data.PositionChangedEventHandler(this.ddlName3_SelectedIndexChanged);
            // 
            // ddlName2
            // 
            this.ddlName2.DropDownAnimationEnabled = false;
            this.ddlName2.DropDownStyle = Telerik.WinControls.RadDropDownStyle.DropDownList;
            this.ddlName2.Location = new System.Drawing.Point(305, 63);
            this.ddlName2.Name = "ddlName2";
            this.ddlName2.NullText = "choose a field...";
            this.ddlName2.Size = new System.Drawing.Size(200, 20);
            this.ddlName2.TabIndex = 1;
            this.ddlName2.SelectedIndexChanged += new Telerik.WinControls.UI.Data.PositionChangedEventHandler(this.ddlName2_SelectedIndexChanged);
            // 
            // ddlName1
            // 
            this.ddlName1.AutoSizeItems = true;
            this.ddlName1.DropDownAnimationEnabled = false;
            this.ddlName1.DropDownStyle = Telerik.WinControls.RadDropDownStyle.DropDownList;
            this.ddlName1.Location = new System.Drawing.Point(65, 63);
            this.ddlName1.Name = "ddlName1";
            this.ddlName1.NullText = "choose a field...";
            this.ddlName1.Size = new System.Drawing.Size(200, 20);
            this.ddlName1.TabIndex = 0;
            this.ddlName1.SelectedIndexChanged += new Telerik.WinControls.UI.Data.PositionChangedEventHandler(this.ddlName1_SelectedIndexChanged);
            // 
            // radLabel1
            // 
            this.radLabel1.AutoSize = false;
            this.radLabel1.Font = new System.Drawing.Font("Segoe UI", 20F);
            this.radLabel1.Location = new System.Drawing.Point(273, 37);
            this.radLabel1.Name = "radLabel1";
            this.radLabel1.Size = new System.Drawing.Size(23, 49);
            this.radLabel1.TabIndex = 3;
            this.radLabel1.Text = "_";
            this.radLabel1.TextAlignment = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // radLabel2
            // 
            this.radLabel2.AutoSize = false;
            this.radLabel2.Font = new System.Drawing.Font("Segoe UI", 20F);
            this.radLabel2.Location = new System.Drawing.Point(515, 37);
            this.radLabel2.Name = "radLabel2";
            this.radLabel2.Size = new System.Drawing.Size(23, 49);
            this.radLabel2.TabIndex = 12;
            this.radLabel2.Text = "_";
            this.radLabel2.TextAlignment = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // radLabel4
            // 
            this.radLabel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.radLabel4.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold);
            this.radLabel4.Location = new System.Drawing.Point(0, 25);
            this.radLabel4.Margin = new System.Windows.Forms.Padding(12, 3, 3, 3);
            this.radLabel4.MaximumSize = new System.Drawing.Size(800, 0);
            this.radLabel4.Name = "radLabel4";
            this.radLabel4.Padding = new System.Windows.Forms.Padding(12);
            this.radLabel4.RootElement.MaxSize = new System.Drawing.Size(800, 0);
            this.radLabel4.Size = new System.Drawing.Size(763, 49);
            this.radLabel4.TabIndex = 13;
            this.radLabel4.Text = "This pattern will be used for naming both Transaction Report files and Document Sample files.";
            // 
            // frmNamePattern
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(840, 339);
            this.Controls.Add(this.radLabel4);
            this.Controls.Add(this.pnlNamingPattern);
            this.Controls.Add(this.radTitleBar1);
            this.Name = "frmNamePattern";
            this.Shape = this.roundRectShapeForm;
            this.Text = "File Naming Pattern";
            this.Load += new System.EventHandler(this.frmNamePattern_Load);
            ((System.ComponentModel.ISupportInitialize)(this.radTitleBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlNamingPattern)).EndInit();
            this.pnlNamingPattern.ResumeLayout(false);
            this.pnlNamingPattern.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnSaveNaming)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLiteral3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLiteral2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLiteral1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblSample)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ddlName3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ddlName2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ddlName1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel4)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Telerik.WinControls.UI.RadTitleBar radTitleBar1;
        private Telerik.WinControls.RoundRectShape roundRectShapeForm;
        private Telerik.WinControls.RoundRectShape roundRectShapeTitle;
        private Telerik.WinControls.UI.RadGroupBox pnlNamingPattern;
        private Telerik.WinControls.UI.RadButton btnSaveNaming;
        private Telerik.WinControls.UI.RadMaskedEditBox txtLiteral3;
        private Telerik.WinControls.UI.RadMaskedEditBox txtLiteral2;
        private Telerik.WinControls.UI.RadMaskedEditBox txtLiteral1;
        private Telerik.WinControls.UI.RadLabel lblSample;
        private Telerik.WinControls.UI.RadDropDownList ddlName3;
        private Telerik.WinControls.UI.RadDropDownList ddlName2;
        private Telerik.WinControls.UI.RadDropDownList ddlName1;
        private Telerik.WinControls.UI.RadLabel radLabel1;
        private Telerik.WinControls.UI.RadLabel radLabel2;
        private Telerik.WinControls.UI.RadLabel radLabel4;
    }
}
