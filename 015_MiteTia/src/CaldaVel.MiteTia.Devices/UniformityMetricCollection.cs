/*
 * Holds UniformityMetric objects in a ListDictionary keyed by their DocumentLighting, so each
 * lighting can have one metric. LoadConfigData creates a metric for each "uniformityMetric" child
 * node and files it under the lighting that the metric read itself. SaveConfigData writes one such
 * node per entry and lets each metric write its own lighting, which is how the key survives a
 * round trip. IsValid and LogResults walk the same entries.
 */
using System.Collections;
using System.Collections.Specialized;
using CaldaVel.MiteTia.Common;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Devices
{
    public class UniformityMetricCollection : ICollection, IConfigurable
    {
        public UniformityMetricCollection()
        {
            return;
        }

        /// <summary>
        /// The key is matched by the lighting object's Equals; a missing key returns null, and
        /// setting one adds or replaces an entry.
        /// </summary>
        public UniformityMetric this[DocumentLighting lighting]
        {
            get
            {
                return (UniformityMetric)m_UniformityMetrics[lighting];
            }
            set
            {
                m_UniformityMetrics[lighting] = value;
            }
        }

        public ListDictionary UniformityMetrics
        {
            get
            {
                return m_UniformityMetrics;
            }
        }

        /// <summary>
        /// Stops at the first invalid metric, and an empty collection counts as valid. Unlike
        /// QualityMetricCollection, it gathers no list of failures.
        /// </summary>
        public bool IsValid
        {
            get
            {
                bool isValid = true;
                foreach (DictionaryEntry entry in m_UniformityMetrics)
                {
                    if (!((UniformityMetric)entry.Value).IsValid)
                    {
                        isValid = false;
                        break;
                    }
                }
                return isValid;
            }
        }

        public bool Contains(DocumentLighting lighting)
        {
            return m_UniformityMetrics.Contains(lighting);
        }

        public void LogResults()
        {
            foreach (DictionaryEntry entry in m_UniformityMetrics)
            {
                Log.Info("Uniformity Metric {0}", entry.Key);
                ((UniformityMetric)entry.Value).LogResults();
            }
        }

        #region ICollection Implementation

        public int Count
        {
            get { return m_UniformityMetrics.Count; }
        }

        /// <summary>
        /// False because the collection does no locking of its own; SyncRoot gives the inner
        /// dictionary's lock object.
        /// </summary>
        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return m_UniformityMetrics.SyncRoot; }
        }

        public void CopyTo(System.Array array, int index)
        {
            m_UniformityMetrics.CopyTo(array, index);
        }

        #endregion

        #region IEnumerable Implementation

        public IEnumerator GetEnumerator()
        {
            return m_UniformityMetrics.GetEnumerator();
        }

        #endregion

        #region IConfigurable Implementation

        const string UniformityMetricTag = "uniformityMetric";

        /// <summary>
        /// Keeps entries already present. Two nodes with the same lighting, or one that matches an
        /// existing key, make Add throw an ArgumentException after the earlier nodes have been
        /// added.
        /// </summary>
        public void LoadConfigData(ConfigurationNode uniformityMetricsNode)
        {
            ConfigurationNodeList uniformityMetricNodes =
                uniformityMetricsNode.GetNodes(UniformityMetricTag);
            Log.Info("    Uniformity Metric settings:");
            foreach (ConfigurationNode uniformityMetricNode in uniformityMetricNodes)
            {
                // Create a type this uniformity metric and load its settings
                UniformityMetric uniformityMetric = new UniformityMetric();
                uniformityMetric.LoadConfigData(uniformityMetricNode);
                // Add uniformity metric to list so that we can keep track of those
                // that passed and failed.
                m_UniformityMetrics.Add(uniformityMetric.DocumentLighting, uniformityMetric);
            }
        }

        /// <summary>
        /// No key is written here: the key is the metric's own DocumentLighting, which its
        /// SaveConfigData stores and the loader reads back.
        /// </summary>
        public void SaveConfigData(ConfigurationNode uniformityMetricsNode)
        {
            // For each uniformity metric create a node
            foreach (DictionaryEntry entry in m_UniformityMetrics)
            {
                ConfigurationNode uniformityMetricNode =
                    uniformityMetricsNode.AddNode(UniformityMetricTag);
                // Save this uniformity metric
                ((UniformityMetric)entry.Value).SaveConfigData(uniformityMetricNode);
            }
        }
        #endregion

        // ==========members==========
        private ListDictionary m_UniformityMetrics = new ListDictionary();
    }
}
