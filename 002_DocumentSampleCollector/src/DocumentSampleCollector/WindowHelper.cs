/*
 * Persists each window's position and size in application settings under keys built from the
 * window's Name, and restores them when the window starts. RestoreSettings first deletes an
 * unreadable user configuration file, then reads Top, Left, Height and Width. SaveSettings writes
 * the same four keys and saves them at once. Matching settings of type double must exist for every
 * window name used.
 */
using CaldaVel.MiteTia.Common;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Threading;

namespace DocumentSampleCollector
{
    # region WindowHelper

    /// <summary>
    /// Provides Window helper methods
    /// </summary>
    sealed class WindowHelper
    {
        /// <summary>
        /// Reads and Restores window settings
        /// </summary>
        /// <param name="window"></param>
        public static void RestoreSettings(Window window)
        {
            // Runs before any settings access, so a corrupted file is removed instead of making
            // the reads below fail.
            ValidateConfigurationFile();

            // Upgrade settings to avoid having to delete the configuration file when the settings are changed
            if (!ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).HasFile)
                Properties.Settings.Default.Upgrade();

            string name = window.Name;
            string topSet = string.Format("{0}_Top", name);
            string leftSet = string.Format("{0}_Left", name);
            string heightSet = string.Format("{0}_Height", name);
            string widthSet = string.Format("{0}_Width", name);

            // The settings indexer needs an existing property and the cast needs a boxed double;
            // for a window named Main the key would be Main_Top.
            double t = (double)Properties.Settings.Default[topSet];
            double l = (double)Properties.Settings.Default[leftSet];
            double h = (double)Properties.Settings.Default[heightSet];
            double w = (double)Properties.Settings.Default[widthSet];

            // Only the top-left corner, truncated to whole pixels, is tested against each screen,
            // and a zero or negative size also counts as offscreen. A saved left of -3000 with no
            // monitor there centers the window instead.
            bool offscreen = true;
            if ((h > 0) && (w > 0))
            {
                foreach (var screen in System.Windows.Forms.Screen.AllScreens)
                {
                    if (screen.Bounds.Contains(new System.Drawing.Point((int)l, (int)t)))
                    {
                        offscreen = false;
                        break;
                    }
                }
            }

            if (offscreen == true)
                window.WindowStartupLocation = window.Owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Top = t;
                window.Left = l;
                window.Height = h;
                window.Width = w;
            }
        }

        /// <summary>
        /// store window settings
        /// </summary>
        /// <param name="window"></param>
        public static void SaveSettings(Window window)
        {
            string name = window.Name;
            string topSet = string.Format("{0}_Top", name);
            string leftSet = string.Format("{0}_Left", name);
            string heightSet = string.Format("{0}_Height", name);
            string widthSet = string.Format("{0}_Width", name);

            // When the window is maximized or minimized, its current bounds are not the normal
            // ones, so RestoreBounds supplies the size to come back to.
            double t = window.WindowState == WindowState.Normal ? window.Top : window.RestoreBounds.Top;
            double l = window.WindowState == WindowState.Normal ? window.Left : window.RestoreBounds.Left;
            double h = window.WindowState == WindowState.Normal ? window.Height : window.RestoreBounds.Height;
            double w = window.WindowState == WindowState.Normal ? window.Width : window.RestoreBounds.Width;

            Properties.Settings.Default[topSet] = t;
            Properties.Settings.Default[leftSet] = l;
            Properties.Settings.Default[heightSet] = h;
            Properties.Settings.Default[widthSet] = w;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// recover from corrupted configuration files
        /// </summary>
        static void ValidateConfigurationFile()
        {
            try
            {
                ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            }
            catch (ConfigurationErrorsException exception)
            {
                // Deletes the file named by the exception after a warning. If that file does not
                // exist, nothing is shown, and other exception types are not caught.
                string filename = exception.Filename;
                if (File.Exists(filename))
                {
                    MessageBox.Show("Configuration file is corrupted and will be deleted.\n\n" + filename, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    File.Delete(filename);
                }
            }
        }
    }

    #endregion
}
