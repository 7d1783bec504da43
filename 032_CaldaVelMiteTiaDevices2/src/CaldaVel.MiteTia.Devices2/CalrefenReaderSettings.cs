/*
 * Holds the scan-processing options for a document reader. The constructor fills every option with
 * a built-in default, except ImageAdjustments. LoadConfigData then reads each option from a
 * configuration node, falls back to that default when a key is missing, and logs the value it
 * settled on. SaveConfigData always throws, so these settings can be read from configuration but
 * never written back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CaldaVel.Common;
using Calrefen.FullPage;

namespace CaldaVel.MiteTia.Devices2 {
	internal sealed class CalrefenReaderSettings : IConfigurable {
		private const bool DefaultBackgroundSubtract = true;
		private const double DefaultBackgroundThreshold = 35.0;
		private const int DefaultCropMargin = 2;
		private const double DefaultOtsuFactor = 0.7;
		private const bool DefaultReadMrz = true;
		private const bool DefaultReadBarcode = false;
		private const bool DefaultUseAmbientLightElimination = true;
		private const bool DefaultUseDeviceCropping = true;

		/// <summary>
		/// An instance field rather than a const. It supplies both the constructor's resolution and
		/// the fallback for any unrecognised "resolution" value.
		/// </summary>
		private ScanResolution DefaultResolution = ScanResolution.LowPrint;

		public CalrefenReaderSettings() {
			this.BackgroundSubtract = CalrefenReaderSettings.DefaultBackgroundSubtract;
			this.BackgroundThreshold = CalrefenReaderSettings.DefaultBackgroundThreshold;
			this.CropMargin = CalrefenReaderSettings.DefaultCropMargin;
			this.OtsuFactor = CalrefenReaderSettings.DefaultOtsuFactor;
			this.ReadMrz = CalrefenReaderSettings.DefaultReadMrz;
			this.ReadBarcode = CalrefenReaderSettings.DefaultReadBarcode;
			this.Resolution = this.DefaultResolution;
			this.UseAmbientLightElimination = DefaultUseAmbientLightElimination;
			this.UseDeviceCropping = DefaultUseDeviceCropping;
			// ImageAdjustments is not set here, so it stays null until LoadConfigData runs.
			this.OmniaDeviceWhiteList = new ArrayList();
		}

		public void LoadConfigData(ConfigurationNode node) {
			this.BackgroundSubtract = node.GetBoolean("backgroundSubtract", CalrefenReaderSettings.DefaultBackgroundSubtract);
			Log.Info("    BackgroundSubtract = " + this.BackgroundSubtract.ToString());
			this.BackgroundThreshold = node.GetDouble("backgroundThreshold", CalrefenReaderSettings.DefaultBackgroundThreshold);
			Log.Info("    BackgroundThreshold = " + this.BackgroundThreshold.ToString("F2"));
			this.CropMargin = node.GetInt32("cropMargin", CalrefenReaderSettings.DefaultCropMargin);
			Log.Info("    CropMargin = " + this.CropMargin.ToString());

			this.OtsuFactor = node.GetDouble("otsuFactor", CalrefenReaderSettings.DefaultOtsuFactor);
			// A fresh collection is built on every load. Without an "imageAdjustments" section it
			// stays as constructed, which is what the "Default" log line reports.
			this.ImageAdjustments = new CalrefenImageAdjustmentCollection();
			if (node["imageAdjustments", false] != null) {
				this.ImageAdjustments.LoadConfigData(node["imageAdjustments"]);
			} else {
				Log.Info("    ImageAdjustments = Default");
			}
			Log.Info("    OtsuFactor = " + this.OtsuFactor.ToString("F2"));

			this.ReadMrz = node.GetBoolean("readMrz", CalrefenReaderSettings.DefaultReadMrz);
			Log.Info("    ReadMrz = " + this.ReadMrz.ToString());
			this.ReadBarcode = node.GetBoolean("readBarcode", CalrefenReaderSettings.DefaultReadBarcode);
			Log.Info("    ReadBarcode = " + this.ReadBarcode.ToString());
			string resolution = node.GetString("resolution", "Default");
			// C# string switches are case-sensitive, so only the exact strings "Low", "Med" and
			// "High" pick a resolution. For example, "low", "High " or "Ultra" all fall through to
			// DefaultResolution (LowPrint).
			switch (resolution) {
				case "Low":
					this.Resolution = ScanResolution.LowImprecise;
					break;
				case "Med":
					this.Resolution = ScanResolution.MediumImprecise;
					break;
				case "High":
					this.Resolution = ScanResolution.HighPrint;
					break;
				case "Default":
				default:
					this.Resolution = this.DefaultResolution;
					break;
			}
			Log.Info("    Resolution = " + this.Resolution.ToString());
			this.UseAmbientLightElimination = node.GetBoolean("useAmbientLightElimination", CalrefenReaderSettings.DefaultUseAmbientLightElimination);
			Log.Info("    UseAmbientLightElimination = " + this.UseAmbientLightElimination.ToString());
			this.UseDeviceCropping = node.GetBoolean("useDeviceCropping", CalrefenReaderSettings.DefaultUseDeviceCropping);
			Log.Info("    UseDeviceCropping = " + this.UseDeviceCropping.ToString());

			var omniaWhiteListNode = node["OmniaDeviceWhiteList", false];
			// When the "OmniaDeviceWhiteList" section is present, its entries replace the current
			// contents. A section with no "ProductionId" children leaves the whitelist empty.
			if (omniaWhiteListNode != null) {
				this.OmniaDeviceWhiteList.Clear();
				foreach (ConfigurationNode productCode in omniaWhiteListNode.GetNodes("ProductionId")) {
					this.OmniaDeviceWhiteList.Add(productCode.Value);
				}
			} else {
				// Without the section, the two built-in production IDs are added to whatever the
				// list already holds.
				foreach (var productCode in defaultOmniaDeviceProductionId) {
					this.OmniaDeviceWhiteList.Add(productCode);
				}
			}
		}

		/// <summary>
		/// Static and shared by all instances. It is only read, when LoadConfigData copies its
		/// entries into an instance's whitelist.
		/// </summary>
		private static readonly List<string> defaultOmniaDeviceProductionId = new List<string> {
			"P430C",
			"P431C"
		};


		public void SaveConfigData(ConfigurationNode node) {
			throw new NotSupportedException();
		}

		public bool BackgroundSubtract { get; private set; }

		public double BackgroundThreshold { get; private set; }

		public int CropMargin { get; private set; }

		public CalrefenImageAdjustmentCollection ImageAdjustments { get; private set; }

		public double OtsuFactor { get; private set; }

		public bool ReadMrz { get; private set; }

		public ScanResolution Resolution { get; private set; }

		public bool UseAmbientLightElimination { get; private set; }

		public bool UseDeviceCropping { get; private set; }

		public bool ReadBarcode { get; private set; }

		/// <summary>
		/// An untyped list, filled by LoadConfigData with strings: either ProductionId node values
		/// or the default IDs.
		/// </summary>
		public ArrayList OmniaDeviceWhiteList { get; private set; }
	}
}
