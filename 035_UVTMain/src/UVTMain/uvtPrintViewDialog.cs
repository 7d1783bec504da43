/*
 * Print preview dialog for transaction reports, themed on construction. On load it finds the base
 * dialog's child controls by name and hides the paper, scale, paging, settings and orientation
 * controls. It then stretches the preview to fill the window and places the Print and Cancel
 * buttons at fixed positions on top of it.
 */
using System;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Telerik.WinControls;
using System.Drawing;
namespace UVTMain
{
    public class uvtPrintViewDialog : PdfPrintPreviewDialog
    {
        private System.ComponentModel.IContainer components;

        public uvtPrintViewDialog()
        {
            InitializeComponent();
            // The theme is applied after InitializeComponent in both constructors, so the whole
            // control tree uses Program.themeName.
            Telerik.WinControls.ThemeResolutionService.ApplyThemeToControlTree(this, Program.themeName);
        }
        public uvtPrintViewDialog(RadPrintDocument printDocument) : base(printDocument)
        {
            InitializeComponent();
            Telerik.WinControls.ThemeResolutionService.ApplyThemeToControlTree(this, Program.themeName);
        }

        /// <summary>
        /// Find searches recursively and [0] takes the first match, so each of these names must
        /// exist in the base dialog or this handler throws IndexOutOfRangeException.
        /// </summary>
        private void uvtPrintViewDialog_Load(object sender, EventArgs e)
        {
            Control.ControlCollection c = this.Controls;
            Control groupPreview = c.Find("radGroupBoxPreview", true)[0];
            Control groupSettings = c.Find("radGroupBoxSettings", true)[0];
            Control groupOrientation = c.Find("radGroupBoxOrientation", true)[0];
            Control printPreviewControl = c.Find("printPreviewControl", true)[0];
            Control buttonPrint = c.Find("radButtonPrint", true)[0];
            Control buttonCancel = c.Find("radButtonCancel", true)[0];
            
            Control labelPaperSIze = c.Find("radLabelPaperSIze", true)[0];
            Control labelScale = c.Find("radLabelScale", true)[0];
            Control labelCurrentPage = c.Find("radLabelCurrentPage", true)[0];
            Control buttonPrev = c.Find("radButtonPrevious", true)[0];
            Control buttonNext = c.Find("radButtonNext", true)[0];
            Control buttonPagination = c.Find("radTrackBarPages", true)[0];

            labelPaperSIze.Hide();
            labelScale.Hide();
            labelCurrentPage.Hide();
            buttonPrev.Hide();
            buttonNext.Hide();
            buttonPagination.Hide();
            groupSettings.Hide();
            groupOrientation.Hide();

            // The buttons are brought to front after the preview group, so they stay above the
            // filled preview once it docks.
            groupPreview.BringToFront();
            buttonPrint.BringToFront();
            buttonCancel.BringToFront();
            groupPreview.Dock = DockStyle.Fill;
            printPreviewControl.Dock = DockStyle.Fill;
            buttonPrint.Location = new Point(12, 40);
            buttonCancel.Location = new Point(12, 70);

            ((RadGroupBox)groupPreview).HeaderText = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: size, title and centring on the parent, plus the Load handler that
        /// rearranges the preview.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // uvtPrintViewDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(806, 686);
            this.Name = "uvtPrintViewDialog";
            this.RootElement.ApplyShapeToControl = true;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Transaction Report Print Preview";
            this.Load += new System.EventHandler(this.uvtPrintViewDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
