using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace UVTMain
{
    /// <summary>
    /// Shown while the program checks for updates at start.
    /// </summary>
    public class UpdateProgressPopup : ShapedForm
    {
        private RadLabel lblChecking;
        private RadWaitingBar waitingBar;

        /// <summary>
        /// The label is docked to the top and the bar to the bottom, which together fill the
        /// 70-pixel client area.
        /// </summary>
        public UpdateProgressPopup()
        {
            this.lblChecking = new RadLabel();
            this.waitingBar = new RadWaitingBar();
            this.SuspendLayout();
            this.lblChecking.AutoSize = false;
            this.lblChecking.Dock = DockStyle.Top;
            this.lblChecking.Font = new Font("Segoe UI", 12F);
            this.lblChecking.Name = "lblChecking";
            this.lblChecking.Size = new Size(320, 40);
            this.lblChecking.Text = "Checking for updates...";
            this.lblChecking.TextAlignment = ContentAlignment.MiddleCenter;
            this.waitingBar.Dock = DockStyle.Bottom;
            this.waitingBar.Name = "waitingBar";
            this.waitingBar.Size = new Size(320, 20);
            this.ClientSize = new Size(320, 70);
            this.Controls.Add(this.lblChecking);
            this.Controls.Add(this.waitingBar);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "UpdateProgressPopup";
            this.ShowInTaskbar = false;
            this.Text = "PALIDIN";
            // The animation starts on Load, so a popup that is built but never shown does not run
            // it.
            this.Load += delegate { this.waitingBar.StartWaiting(); };
            this.ResumeLayout(false);
        }
    }
}
