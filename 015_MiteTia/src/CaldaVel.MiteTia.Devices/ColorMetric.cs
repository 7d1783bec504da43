using System;
using System.Collections;
using System.Collections.Specialized;

using CaldaVel.Common;

namespace CaldaVel.MiteTia.Devices
{
	/// <summary>
	/// Stores QualityMetricCollections for specifed image(s).
	/// </summary>
	public class ColorMetric : IConfigurable
	{
		/// <summary>
		/// Null until LoadConfigData runs; the indexer, IsValid, LogResults and SaveConfigData all
		/// dereference it.
		/// </summary>
		private QualityMetricCollection m_ColorMetric;

		/// <summary>
		/// Initializes a new instance of the ColorMetric class.
		/// </summary>
		public ColorMetric()
		{
		}

		/// <summary>
		/// Indexer that gives access to a specific QualityMetric.
		/// </summary>
		public QualityMetric this[string sample]
		{
			get
			{
				return m_ColorMetric[sample];
			}

			set
			{
				m_ColorMetric[sample] = value;
			}
		}

		/// <summary>
		/// Returns all of the Quality Metrics.
		/// </summary>
		public QualityMetricCollection QualityMetrics
		{ 
			get
			{
				return m_ColorMetric;
			}
		}
			
		/// <summary>
		/// Used to determine the validity of a QualityMetricCollection.
		/// </summary>
		public bool IsValid
		{
			get
			{
				return m_ColorMetric.IsValid;
			}
		}

		/// <summary>
		/// Logs the result of all of the quality metric test results.
		/// </summary>
		public void LogResults()
		{
			m_ColorMetric.LogResults();
		}

        #region IConfigurable members
        /// <summary>
		/// Load a ColorMetric object configuration settings from the xml node.
		/// </summary>
		/// <param name="colorMetricNode">The xml node that has the configuration</param>
		public void LoadConfigData(ConfigurationNode colorMetricNode)
		{
			// Each load replaces the whole collection, so metrics from an earlier load are
			// dropped.
			m_ColorMetric = new QualityMetricCollection();
			m_ColorMetric.LoadConfigData(colorMetricNode);
		}
		
		/// <summary>
		/// Save ColorMetric object configuration settings to the xml node.
		/// </summary>
		/// <param name="colorMetricNode">The xml node that has the configuration</param>
		public void SaveConfigData(ConfigurationNode colorMetricNode)
		{
			m_ColorMetric.SaveConfigData(colorMetricNode);
		}
		#endregion
	}

	/// <summary>
	/// Stores Color Metrics for an image or many images.
	/// </summary>
	public class ColorMetricCollection : ICollection, IConfigurable
	{
		private const string ColorMetricTag = "colorMetric";
		private const string SampleAttribute = "@image";      
		
		/// <summary>
		/// Indexer to get the Color Metrics for a spefied Image sample.
		/// </summary>
		public ColorMetric this[string image]
		{ 
			get
			{
				// A missing image returns null rather than throwing, since ListDictionary yields
				// null for an absent key.
				return (ColorMetric)m_ColorMetrics[image];
			} 
			set
			{
				// Adds the image or replaces its existing entry.
				m_ColorMetrics[image] = value;
			}
		}

		/// <summary>
		/// Color Metrics collection.
		/// </summary>
		public ListDictionary ColorMetrics
		{ 
			get
			{
				return m_ColorMetrics;
			}
		}

		/// <summary>
		/// Image names are matched with string equality, so they are case-sensitive, and each
		/// lookup scans the list in order.
		/// </summary>
		private ListDictionary m_ColorMetrics = new ListDictionary();

		/// <summary>
		/// Initializes a new instance of the ColorMetricCollection class.
		/// </summary>
		public ColorMetricCollection()
		{
		}

		/// <summary>
		/// Used to determine whether the image data is valid.
		/// </summary>
		public bool IsValid
		{
			get
			{
				// An empty collection counts as valid; the loop stops at the first invalid metric.
				bool isValid = true;
				foreach (DictionaryEntry entry in m_ColorMetrics)
				{
					// Every value must be a non-null ColorMetric, including ones added through the
					// ColorMetrics property, or this cast and call throw.
					ColorMetric colorMetric = (ColorMetric)entry.Value;
					if (!colorMetric.IsValid)
					{
						isValid = false;
						break;
					}
				}
				return isValid;
			}
		}

		/// <summary>
		/// Used to determine whether an Color Metric exists for a specific image.
		/// </summary>
		/// <param name="image">Name of the image</param>
		/// <returns>True if a Color Metric exists for the image</returns>
		public bool Contains(String image)
		{
			return m_ColorMetrics.Contains(image);
		}

		/// <summary>
		/// Loogs a computed Color Metric.
		/// </summary>
		public void LogResults()
		{
			foreach (DictionaryEntry entry in m_ColorMetrics)
			{
				Log.Info("Color Metric {0}", entry.Key);
				ColorMetric colorMetric = (ColorMetric)entry.Value;
				colorMetric.LogResults();
			}
		}
		#region ICollection Members

		/// <summary>
		/// Gets the count of ColorMetric settings.
		/// </summary>
		public int Count
		{
			get
			{
				return m_ColorMetrics.Count;
			}
		}
		
		/// <summary>
		/// Synchronization support for ICollection; always false.
		/// </summary>
		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}
		
		/// <summary>
		/// Synchronization root of the underlying collection.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return  m_ColorMetrics.SyncRoot;
			}
		}
		
		/// <summary>
		/// Copies the contents of the settings object into the specifed array.
		/// </summary>
		/// <param name="array">Array to copy contents into</param>
		/// <param name="index">Index in the array at which copying begins</param>
		public void CopyTo(Array array, int index)
		{
			m_ColorMetrics.CopyTo(array, index);
		}

		#endregion

		#region IEnumerable Members

		/// <summary>
		/// Returns the ColorMetrics enumerator.
		/// </summary>
		/// <returns>ColorMetrics enumerator</returns>
		public IEnumerator GetEnumerator()
		{
			return m_ColorMetrics.GetEnumerator();
		}
		#endregion

		#region IConfigurable members
		/// <summary>
		/// Reads in all of the settings for specific sample settings.
		/// </summary>
		/// <param name="colorMetricsNode">Xml node with the Color Metic settings on it</param>
		public void LoadConfigData(ConfigurationNode colorMetricsNode)
		{
			foreach (ConfigurationNode node in colorMetricsNode.GetNodes(ColorMetricTag))
			{
				string sampleName = node.GetString(SampleAttribute);
				Log.Info("            Color Metric settings: " + sampleName);
				ColorMetric colorMetric = new ColorMetric();
				colorMetric.LoadConfigData(node);
				// ListDictionary.Add throws ArgumentException on a repeated key, so duplicate
				// image names fail the load. Entries from an earlier load are kept, so loading
				// twice into the same instance fails the same way.
				m_ColorMetrics.Add(sampleName, colorMetric);
			}
		}

		/// <summary>
		/// Writes out all of the settings for specific sample settings.
		/// </summary>
		/// <param name="colorMetricsNode">Xml node to write the Color Metric settings on</param>
		public void SaveConfigData(ConfigurationNode colorMetricsNode)
		{
			foreach (DictionaryEntry entry in m_ColorMetrics)
			{
				ConfigurationNode colorMetricNode = colorMetricsNode.AddNode(ColorMetricTag);
				// The key is cast to string and written under the same @image tag that
				// LoadConfigData reads back, so keys must be strings.
				colorMetricNode.AddValue(SampleAttribute, (string)entry.Key);
				((ColorMetric)entry.Value).SaveConfigData(colorMetricNode);
			}
		}
		#endregion

	}
}
