using System;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace UVTMain.Forms
{
    /// <summary>
    /// Asks the operator to turn the document over: Continue scans the other side, Cancel ends the document.
    /// </summary>
    public class frmFlipDoc : ShapedForm
    {
        private RadLabel lblFlip;
        private RadButton btnContinue;
        private RadButton btnCancel;

        /// <summary>The operator turned the document over.</summary>
        public event EventHandler ContinueDocumentFlip;

        /// <summary>The operator cancelled the document.</summary>
        public event EventHandler CancelDocumentFlip;

        public frmFlipDoc()
        {
            InitializeComponent();
            // The theme is applied after InitializeComponent because it walks the control tree,
            // and the controls exist only after that call.
            ThemeResolutionService.ApplyThemeToControlTree(this, Program.themeName);
        }

        private void InitializeComponent()
        {
            this.lblFlip = new RadLabel();
            this.btnContinue = new RadButton();
            this.btnCancel = new RadButton();
            this.SuspendLayout();
            this.lblFlip.AutoSize = false;
            this.lblFlip.Font = new Font("Segoe UI", 14F);
            this.lblFlip.Location = new Point(12, 12);
            this.lblFlip.Name = "lblFlip";
            this.lblFlip.Size = new Size(376, 60);
            this.lblFlip.Text = "Turn the document over and place it on the scanner again.";
            this.lblFlip.TextAlignment = ContentAlignment.MiddleCenter;
            this.btnContinue.Location = new Point(60, 90);
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.Size = new Size(130, 28);
            this.btnContinue.Text = "Continue";
            this.btnContinue.Click += new EventHandler(this.btnContinue_Click);
            this.btnCancel.Location = new Point(210, 90);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(130, 28);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            this.ClientSize = new Size(400, 134);
            this.Controls.Add(this.lblFlip);
            this.Controls.Add(this.btnContinue);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmFlipDoc";
            this.ShowInTaskbar = false;
            this.Text = "Flip Document";
            this.ResumeLayout(false);
        }

        private void btnContinue_Click(object sender, EventArgs e)
        {
            // The dialog hides before the event is raised, so a handler that opens another window
            // or starts the next scan never has this dialog in front of it.
            Hide();
            ContinueDocumentFlip?.Invoke(this, EventArgs.Empty);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Hide();
            CancelDocumentFlip?.Invoke(this, EventArgs.Empty);
        }
    }
}
