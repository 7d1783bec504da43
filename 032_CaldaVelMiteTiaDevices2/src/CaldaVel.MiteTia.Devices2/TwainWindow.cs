using System;
using System.Windows.Forms;

namespace CaldaVel.MiteTia.Devices2
{
    /// <summary>
    /// Hidden window that owns the TWAIN session: the data source manager is opened with its handle
    /// and the sources post their messages to it.
    /// </summary>
    internal class TwainWindow : Form
    {
        private TwainWindow()
        {
            ShowInTaskbar = false;
            FormBorderStyle = FormBorderStyle.None;
            Text = "Twain";
        }

        /// <summary>
        /// Creates the window (and its handle) on the calling thread, without showing it.
        /// </summary>
        public static TwainWindow Create()
        {
            var window = new TwainWindow();
            window.CreateHandle();
            return window;
        }
    }
}
