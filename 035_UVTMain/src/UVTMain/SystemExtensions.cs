/*
 * Extension helpers for WinForms and dates: a disposable that pauses a control's painting through
 * the Win32 WM_SETREDRAW message, restoring a minimized form through ShowWindow, a recursive
 * search for child controls by exact type, an age calculation, and passing results on to a UVPanel
 * page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using Telerik.Windows.Documents.Fixed.Model.ColorSpaces;
using System.Runtime.InteropServices;
using Document = CaldaVel.MiteTia.SDK.TransactionDocument.Document;
using Telerik.WinControls.UI;

namespace UVTMain
{
    public static class SystemExtensions
    {
        private const int WM_SETREDRAW = 0x000B;
        private const UInt32 SW_RESTORE = 9;
        /// <summary>
        /// The constructor turns painting off, and Dispose turns it back on and refreshes the
        /// control, so the object belongs in a using block around a batch of control changes.
        /// </summary>
        private class suspender : IDisposable
        {
            Control _ctrl;
            public suspender(Control ctrl)
            {
                _ctrl = ctrl;
                SendMessage(_ctrl.Handle, WM_SETREDRAW, false, 0);
            }
            public void Dispose()
            {
                SendMessage(_ctrl.Handle, WM_SETREDRAW, true, 0);
                _ctrl.Refresh();
            }
        }
        [DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int wMsg, bool wParam, int lParam);
        [DllImport("user32.dll")]
        private static extern int ShowWindow(IntPtr hWnd, UInt32 Msg);

        public static IDisposable BeginSuspendlock(this Control ctrl)
        {
            return new suspender(ctrl);
        }

        /// <summary>
        /// Counts whole years from birthdate to now, minus one if this year's birthday has not yet
        /// come; e.g. born on 15 June, checked on 10 June, gives one year less. Future birthdates
        /// give 0.
        /// </summary>
        public static int Age(this DateTime birthdate)
        {
            DateTime d = DateTime.Now;
            int age = d.Year - birthdate.Year;
            if (d.Month < birthdate.Month ||
            (d.Month == birthdate.Month && d.Day < birthdate.Day))
                age--;
            return age < 0 ? 0 : age;
        }
        

        /// <summary>
        /// Returns the descendants found under each child before the direct children themselves.
        /// Only exact type matches are kept, so subclasses are excluded, and the starting control
        /// is never included.
        /// </summary>
        public static IEnumerable<Control> GetAllChildControls(this Control control, IEnumerable<Type> filteringTypes)
        {
            IEnumerable<Control> controls = control.Controls.Cast<Control>();

            return controls
                        .SelectMany(ctrl => GetAllChildControls(ctrl, filteringTypes))
                        .Concat(controls)
                        .Where(ctl => filteringTypes.Any(t => ctl.GetType() == t));
        }

        public static void Restore(this Form form)
        {
            if (form.WindowState == FormWindowState.Minimized)
            {
                ShowWindow(form.Handle, SW_RESTORE);
            }

        }

        /// <summary>
        /// Does nothing when the page is not a UVPanel.
        /// </summary>
        public static void UVPanelSetResults(this UserControl page, Document D, RuleOverrideResult OV_RESULTS)
        {
            (page as UVPanel)?.SetResults(D, OV_RESULTS);
        }

        
    }
}
