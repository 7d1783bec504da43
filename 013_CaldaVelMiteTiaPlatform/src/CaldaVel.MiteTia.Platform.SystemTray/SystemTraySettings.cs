/*
 * Holds the tray application's settings, read from the configuration named
 * "CaldaVel.MiteTia.Platform.SystemTray". Load opens that configuration and passes its root node
 * to LoadConfigData, which fills the private fields behind the read-only properties. Until Load or
 * LoadConfigData runs, every property returns its default value: null for strings and arrays, 0
 * for numbers. Directories become absolute paths, warning intervals are parsed into a sorted
 * array, and empty action attributes become null.
 */
using System;
using System.Linq;
using System.Text;

using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.SystemTray
{
	internal class SystemTraySettings : IConfigurable
	{
		private string m_LicenseDirectory;
		private string m_LogDirectory;
		private int m_BalloonTipTimeoutInMs;
		private int m_ReaderStatusCheckIntervalInMinutes;
		private int m_LicenseStatusCheckIntervalInMinutes;
		private int m_CalibrationAgeInDaysWarning;
		private int m_AnnualLicenseWarningInDays;
		private int m_EvalLicenseWarningInDays;
		/// <summary>
		/// Kept in descending order by LoadConfigData, largest interval first.
		/// </summary>
		private int[] m_MaintenanceWarningIntervalsInDays;
		private string m_CalibrationActionFileName;
		private string m_CalibrationActionVerb;
		private string m_CalibrationActionArgs;
		private string m_ActivationActionFileName;
		private string m_ActivationActionVerb;
		private string m_ActivationActionArgs;

		public SystemTraySettings()
		{
			return ;
		}

		/// <summary>
		/// Must run before the properties are read; otherwise they return only default values.
		/// </summary>
		public void Load()
		{
			Configuration configuration;
			configuration = Configuration.Load("CaldaVel.MiteTia.Platform.SystemTray");
			LoadConfigData(configuration.RootNode);
			return ;
		}

		public string LicenseDirectory
		{
			get
			{
				return m_LicenseDirectory;
			}
		}

		public string LogDirectory
		{
			get
			{
				return m_LogDirectory;
			}
		}

		public int BalloonTipTimeoutInMs
		{
			get
			{
				return m_BalloonTipTimeoutInMs;
			}
		}

		public int ReaderStatusCheckIntervalInMinutes
		{
			get
			{
				return m_ReaderStatusCheckIntervalInMinutes;
			}
		}

		public int LicenseStatusCheckIntervalInMinutes
		{
			get
			{
				return m_LicenseStatusCheckIntervalInMinutes;
			}
		}

		public int CalibrationAgeInDaysWarning
		{
			get
			{
				return m_CalibrationAgeInDaysWarning;
			}
		}

		public int AnnualLicenseWarningInDays
		{
			get
			{
				return m_AnnualLicenseWarningInDays;
			}
		}

		public int EvalLicenseWarningInDays
		{
			get
			{
				return m_EvalLicenseWarningInDays;
			}
		}

		public int[] MaintenanceWarningIntervalsInDays
		{
			get
			{
				return m_MaintenanceWarningIntervalsInDays;
			}
		}

		public string CalibrationActionFileName
		{
			get
			{
				return m_CalibrationActionFileName;
			}
		}

		public string CalibrationActionVerb
		{
			get
			{
				return m_CalibrationActionVerb;
			}
		}

		public string CalibrationActionArgs
		{
			get
			{
				return m_CalibrationActionArgs;
			}
		}

		public string ActivationActionFileName
		{
			get
			{
				return m_ActivationActionFileName;
			}
		}

		public string ActivationActionVerb
		{
			get
			{
				return m_ActivationActionVerb;
			}
		}

		public string ActivationActionArgs
		{
			get
			{
				return m_ActivationActionArgs;
			}
		}

		/// <summary>
		/// Can be called directly with any node that has the same layout as the configuration root.
		/// </summary>
		public void LoadConfigData(ConfigurationNode node)
		{
			ConfigurationNode actionNode;
			// Relative directory settings are turned into absolute paths here, so callers get a
			// full path.
			m_LicenseDirectory = AbsolutePath.GetAbsolutePath(node.GetString("licenseDirectory"));
			m_LogDirectory = AbsolutePath.GetAbsolutePath(node.GetString("logDirectory"));
			m_BalloonTipTimeoutInMs = node.GetInt32("balloonTipTimeoutInMs");
			m_ReaderStatusCheckIntervalInMinutes = node.GetInt32("readerStatusCheckIntervalInMinutes");
			m_LicenseStatusCheckIntervalInMinutes = node.GetInt32("licenseStatusCheckIntervalInMinutes");
			m_CalibrationAgeInDaysWarning = node.GetInt32("calibrationAgeInDaysWarning");
			m_AnnualLicenseWarningInDays = node.GetInt32("annualLicenseWarningInDays");
			m_EvalLicenseWarningInDays = node.GetInt32("evalLicenseWarningInDays");
			// Splits on commas and spaces and drops empty pieces. For example, "7, 30,,14" gives
			// 7, 30, 14, which are then sorted descending to [30, 14, 7]. An empty value gives an
			// empty array. A piece that is not an integer makes Convert.ToInt32 throw.
			m_MaintenanceWarningIntervalsInDays = node.GetString("maintenanceWarningIntervalsInDays").Split(new Char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select<String, Int32>((String it) => { return Convert.ToInt32(it); }).OrderByDescending((Int32 it) => { return it; }).ToArray<Int32>();
			// Unlike the calibration lookup below, this result is used without a null check, so
			// the activation action entry has to be present.
			actionNode = node["actions/action[@action='activation']"];
			m_ActivationActionFileName = actionNode.GetString("fileName");
			m_ActivationActionVerb = actionNode.GetString("verb");
			m_ActivationActionArgs = actionNode.GetString("args");
			// An empty attribute is stored as null, so callers only need a null check to tell an
			// action part is not set.
			if (m_ActivationActionFileName.Length == 0)
			{
				m_ActivationActionFileName = null;
			}
			if (m_ActivationActionVerb.Length == 0)
			{
				m_ActivationActionVerb = null;
			}
			if (m_ActivationActionArgs.Length == 0)
			{
				m_ActivationActionArgs = null;
			}
			// With false passed and a null check after it, the calibration action is optional. If
			// it is missing, the three calibration fields keep their earlier values, which are
			// null on a first load.
			actionNode = node["actions/action[@action='calibration']", false];
			if (actionNode != null)
			{
				m_CalibrationActionFileName = actionNode.GetString("fileName");
				m_CalibrationActionVerb = actionNode.GetString("verb");
				m_CalibrationActionArgs = actionNode.GetString("args");
				if (m_CalibrationActionFileName.Length == 0)
				{
					m_CalibrationActionFileName = null;
				}
				if (m_CalibrationActionVerb.Length == 0)
				{
					m_CalibrationActionVerb = null;
				}
				if (m_CalibrationActionArgs.Length == 0)
				{
					m_CalibrationActionArgs = null;
				}
			}
			return ;
		}

		public void SaveConfigData(ConfigurationNode node)
		{
			return ;
		}
	}
}
