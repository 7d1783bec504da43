/*
 * Holds per-light-spectrum image adjustments (brightness, contrast, gamma, saturation) that are
 * read from configuration. The collection's LoadConfigData walks each "imageAdjustment" child node
 * and parses its "@light" attribute as a LightSpectrum. For each parsed light it builds an
 * ARHImageAdjustment, loads the node's values into it, and stores it under that spectrum for
 * lookup through the indexer. Saving is not supported by either type.
 */
using CaldaVel.MiteTia.Common;
using CaldaVel.Common;
using System.Collections;
using System.Collections.Specialized;

namespace CaldaVel.MiteTia.Devices2
{
	#region ARHImageAdjustment
	internal sealed class ARHImageAdjustment : IConfigurable
	{
		private const double DefaultBrightness = 0d;
		private const double DefaultContrast = 0d;
		private const double DefaultGamma = 1d;
		private const double DefaultSaturation = 0d;

		public double Brightness { get; private set; }
		public double Contrast { get; private set; }
		public double Gamma { get; private set; }
		/// <summary>
		/// True only when all four values equal their defaults. For example, gamma 1.0 with the
		/// other three at 0 gives true, while gamma 1.2 gives false.
		/// </summary>
		public bool IsDefault { get { return (Brightness == 0d && Contrast == 0d && Gamma == 1d && Saturation == 0d); } }
		public double Saturation { get; private set; }

		#region Construct/Destruct

		public ARHImageAdjustment()
		{
			Brightness = DefaultBrightness;
			Contrast = DefaultContrast;
			Gamma = DefaultGamma;
			Saturation = DefaultSaturation;
		}

		#endregion
		
		#region IConfigurable Members

		public void LoadConfigData(ConfigurationNode node)
		{
			// Each missing key falls back to its default, and only non-default values are logged.
			Brightness = node.GetDouble("brightness", DefaultBrightness);
			if (Brightness != DefaultBrightness) { Log.Info("      Brightness = {0:F2}", Brightness); }

			Contrast = node.GetDouble("contrast", DefaultContrast);
			if (Contrast != DefaultContrast) { Log.Info("      Contrast = {0:F2}", Contrast); }

			Gamma = node.GetDouble("gamma", DefaultGamma);
			if (Gamma != DefaultGamma) { Log.Info("      Gamma = {0:F2}", Gamma); }

			Saturation = node.GetDouble("saturation", DefaultSaturation);
			if (Saturation != DefaultSaturation) { Log.Info("      Saturation = {0:F2}", Saturation); }

			// A node that sets none of the four keys leaves every default in place and logs only
			// "[Default]".
			if (IsDefault) { Log.Info("      [Default]"); }
		}

		public void SaveConfigData(ConfigurationNode node)
		{
			throw new System.NotSupportedException();
		}

		#endregion
	}
	#endregion

	#region ARHImageAdjustmentCollection
	internal sealed class ARHImageAdjustmentCollection : ICollection, IConfigurable
	{
		/// <summary>
		/// Keys are LightSpectrum values and values are ARHImageAdjustment. Enumeration and CopyTo
		/// therefore yield DictionaryEntry items, not adjustments.
		/// </summary>
		private ListDictionary m_ImageAdjustments;

		/// <summary>
		/// ListDictionary returns null for a key it lacks, so a spectrum with no configured node
		/// gives null here.
		/// </summary>
		public ARHImageAdjustment this[DocumentLighting.LightSpectrum lighting]
		{
			get { return (ARHImageAdjustment)m_ImageAdjustments[lighting]; }
		}

		#region Construct/Destruct

		public ARHImageAdjustmentCollection()
		{
			m_ImageAdjustments = new ListDictionary();
		}

		#endregion
		
		#region ICollection Members

		public void CopyTo(System.Array array, int index)
		{
			m_ImageAdjustments.CopyTo(array, index);
		}

		public int Count
		{
			get { return m_ImageAdjustments.Count; }
		}

		public bool IsSynchronized
		{
			get { return m_ImageAdjustments.IsSynchronized; }
		}

		public object SyncRoot
		{
			get { return m_ImageAdjustments.SyncRoot; }
		}

		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return m_ImageAdjustments.GetEnumerator();
		}

		#endregion
		
		#region IConfigurable Members

		public void LoadConfigData(ConfigurationNode node)
		{
			// Nodes with a missing or empty "@light" are skipped without a log entry. Names that
			// fail to parse are logged as warnings and skipped.
			foreach (ConfigurationNode imageAdjustmentNode in node.GetNodes("imageAdjustment"))
			{
				var strLight = imageAdjustmentNode.GetString("@light", string.Empty);
				if (!string.IsNullOrEmpty(strLight))
				{
					DocumentLighting.LightSpectrum light;
					if (System.Enum.TryParse( strLight, out light))
					{
						Log.Info("    Image adjustments ({0}):", strLight);
						var ia = new ARHImageAdjustment();
						ia.LoadConfigData(imageAdjustmentNode);
						// ListDictionary.Add throws on a duplicate key, so two nodes naming the
						// same light make loading fail at the second one.
						m_ImageAdjustments.Add(light, ia);
					}
					else
					{
						Log.Warning("ARHReader:  Image adjustment light ({0}) not valid", strLight);
					}
				}
			}
		}

		public void SaveConfigData(ConfigurationNode node)
		{
			throw new System.NotSupportedException();
		}

		#endregion
	}
	#endregion
}
