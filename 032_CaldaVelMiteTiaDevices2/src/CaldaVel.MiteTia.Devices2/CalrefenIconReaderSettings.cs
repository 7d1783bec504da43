/*
 * Holds image-capture settings for a reader. The constructor fills them from built-in defaults,
 * and LoadConfigData overwrites them from a configuration node, logging most values as it reads
 * them.
 */
using System;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Devices2
{
	internal sealed class CalrefenIconReaderSettings : IConfigurable
	{
		private const bool DefaultReadMrz = true;
		/// <summary>
		/// Not a const and never assigned, so it stays 0, and the constructor therefore sets
		/// Resolution to 0.
		/// </summary>
		private uint DefaultResolution;
		private const bool DefaultUseAmbientLightElimination = true;
		private const bool DefaultUseDeviceCropping = true;
		private const double DefaultBackgroundThreshold = 35.0;
		private const int DefaultCropMargin = 2;
		private const double DefaultOtsuFactor = 0.7;
		private const bool DefaultUseBuzzer = true;

		public CalrefenIconReaderSettings()
		{
			ReadMrz = DefaultReadMrz;
			Resolution = DefaultResolution;
			UseDeviceCropping = DefaultUseDeviceCropping;
			BackgroundThreshold = DefaultBackgroundThreshold;
			CropMargin = DefaultCropMargin;
			OtsuFactor = DefaultOtsuFactor;
			UseBuzzer = DefaultUseBuzzer;
		}

		/// <summary>
		/// Each key is read with the same Default constant the constructor uses, passed as the
		/// second argument. OtsuFactor is the only value read here without being logged.
		/// </summary>
		public void LoadConfigData(ConfigurationNode node)
		{
			BackgroundThreshold = node.GetDouble("backgroundThreshold", DefaultBackgroundThreshold);
			Log.Info("    BackgroundThreshold = {0:F2}", BackgroundThreshold);

			CropMargin = node.GetInt32("cropMargin", DefaultCropMargin);
			Log.Info("    CropMargin = {0}", CropMargin);
			
			OtsuFactor = node.GetDouble("otsuFactor", DefaultOtsuFactor);
			
			ReadMrz = node.GetBoolean("readMrz", DefaultReadMrz);
			Log.Info("    ReadMrz = {0}", ReadMrz);

			// Resolution
			var resolutionSetting = node.GetString("resolution", "Default");
			// The comparison is case-sensitive: "Full" gives 0, "Half" gives 1, and "Default" or
			// any other text, such as "half", gives 0.
			switch (resolutionSetting)
			{
				case "Full":
				{
					Resolution = 0;
					break;
				}
				case "Half":
				{
					Resolution = 1;
					break;
				}
				case "Default":
				default:
				{
					Resolution = 0;
					break;
				}
			}
			Log.Info("    Resolution = {0}", Resolution);
			
			UseDeviceCropping = node.GetBoolean("useDeviceCropping", DefaultUseDeviceCropping);
			Log.Info("    UseDeviceCropping = {0}", UseDeviceCropping);

			UseBuzzer = node.GetBoolean("useBuzzer", DefaultUseBuzzer);
			Log.Info("    UseBuzzer = {0}", UseBuzzer);
		}

		public void SaveConfigData(ConfigurationNode node)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// The setters are private, so only the constructor and LoadConfigData change these values.
		/// </summary>
		public double BackgroundThreshold { get; private set; }

		public double OtsuFactor { get; private set; }

		public int CropMargin { get; private set; }

		public bool ReadMrz { get; private set; }

		public uint Resolution { get; private set; }

		public bool UseDeviceCropping { get; private set; }

		public bool UseBuzzer { get; private set; }
	}
}
