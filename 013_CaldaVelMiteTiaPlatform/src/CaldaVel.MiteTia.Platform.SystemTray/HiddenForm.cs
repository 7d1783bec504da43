using System;
using System.Drawing;
using System.Windows.Forms;

namespace CaldaVel.MiteTia.Platform.SystemTray
{
    /// <summary>
    /// An invisible top-level window that owns the tray program's message loop: closing it (Exit menu, or the session
    /// ending) ends the program.
    /// </summary>
    internal class HiddenForm : Form
    {
        public HiddenForm()
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            // Off screen, one pixel and fully transparent, so nothing can be seen even if the
            // window is shown.
            this.Location = new Point(-32000, -32000);
            this.Size = new Size(1, 1);
            this.Opacity = 0;
            this.Text = Properties.Resources.ApplicationName;
        }

        /// <summary>
        /// The window handle is still created so the form can take window messages, but the window
        /// never becomes visible.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            // Create the window handle, but never show it.
            if (!this.IsHandleCreated)
            {
                this.CreateHandle();
            }
            base.SetVisibleCore(false);
        }
    }
}
