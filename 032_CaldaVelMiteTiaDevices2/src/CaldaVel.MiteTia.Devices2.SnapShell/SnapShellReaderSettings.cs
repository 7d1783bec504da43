/*
 * Holds the reader settings (server folder, background subtraction, threshold, crop margin and
 * Otsu factor) with built-in defaults. LoadConfigData replaces them from a configuration node and
 * logs each value, and SaveConfigData is not supported, so these settings can be loaded but not
 * saved. The properties have private setters, so only the constructor and LoadConfigData change
 * them.
 */
using System;
using System.Configuration;

using CaldaVel.Common;
using CaldaVel.Common.Imaging;

namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    internal sealed class SnapShellReaderSettings : ISnapShellReaderSettings, IConfigurable
    {
        #region defaults
        internal const string SettingsElemName = "settings";
        internal const string SnapServerDirElemName = "SnapServerDir";
        internal const string BackgroundSubtractElemName = "backgroundSubtract";
        internal const string BackgroundThresholdElemName = "backgroundThreshold";
        internal const string CropMarginElemName = "cropMargin";
        internal const string OtsuFactorElemName = "otsuFactor";

        /// <summary>
        /// "." means the server folder resolves to the executable's own folder in
        /// SnapShellLink.LaunchSnapServer.
        /// </summary>
        internal const string DefaultSnapServerDir = ".";
        internal const bool DefaultBackgroundSubtract = true;
        internal const double DefaultBackgroundThreshold = 35.0;
        internal const int DefaultCropMargin = 2;
        internal const double DefaultOtsuFactor = 0.7;
    	#endregion

        #region Construction
        public SnapShellReaderSettings()
        {
            SnapServerDir = DefaultSnapServerDir;
            BackgroundSubtract = DefaultBackgroundSubtract;
            BackgroundThreshold = DefaultBackgroundThreshold;
            CropMargin = DefaultCropMargin;
            OtsuFactor = DefaultOtsuFactor;
        }
        #endregion

        #region Public Members

        public string SnapServerDir { get; private set; }
        public bool BackgroundSubtract { get; private set; }
        public double BackgroundThreshold { get; private set; }
        public int CropMargin { get; private set; }
        public double OtsuFactor { get; private set; }

        #endregion

        #region IConfigurable Members

        public void LoadConfigData(ConfigurationNode node)
        {
			// The server folder comes from an application-settings key, not from the node; if the
			// key is missing, Get returns null and the default "." is replaced.
			SnapServerDir = ConfigurationManager.AppSettings.Get("AccuFillSDKPath");
            // Each remaining value falls back to its default when the node lacks that element.
            BackgroundSubtract = node.GetBoolean(BackgroundSubtractElemName, DefaultBackgroundSubtract);
            Log.Info("    BackgroundSubtract = {0}", BackgroundSubtract);
            BackgroundThreshold = node.GetDouble(BackgroundThresholdElemName, DefaultBackgroundThreshold);
            Log.Info("    BackgroundThreshold = {0:F2}", BackgroundThreshold);
            CropMargin = node.GetInt32(CropMarginElemName, DefaultCropMargin);
            Log.Info("    CropMargin = {0}", CropMargin);
            OtsuFactor = node.GetDouble(OtsuFactorElemName, DefaultOtsuFactor);
            Log.Info("    OtsuFactor = {0}", OtsuFactor);
        }

        public void SaveConfigData(ConfigurationNode node)
        {
            // Saving is refused with NotSupportedException, so callers must not rely on saving
            // these settings.
            throw new NotSupportedException();
        }

        #endregion
    }
}
