/*
 * Holds QualityMetric objects keyed by sample name in a ListDictionary, which keeps entries in the
 * order they were added. LoadConfigData builds one entry per "qualityMetric" child node, using its
 * sample attribute as the key. SaveConfigData writes them back the same way, so a load followed by
 * a save reproduces the names and their order. IsValid, LogResults and the ICollection members all
 * work over the same dictionary.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using CaldaVel.Common;
using CaldaVel.MiteTia.Devices;

namespace CaldaVel.MiteTia.Devices
{
    public class QualityMetricCollection : ICollection, IConfigurable
    {
        /// <summary>
        /// Reading an absent sample returns null rather than throwing; setting a key replaces the
        /// existing entry or adds a new one.
        /// </summary>
        public QualityMetric this[string sample]
        {
            get
            {
                return (QualityMetric)m_QualityMetrics[sample];
            }
            set
            {
                m_QualityMetrics[sample] = value;
            }
        }

        public ListDictionary QualityMetrics
        {
            get { return m_QualityMetrics; }
        }

        /// <summary>
        /// True only when every entry is valid, and true for an empty collection. All entries are
        /// checked, and failing keys are appended to the text in order; for example, failures on
        /// red then hue give "The following quality metrics failed: red, hue".
        /// </summary>
        public bool IsValid
        {
            get
            {
                bool isValid = true;
                string messageText = null;
                foreach (DictionaryEntry entry in m_QualityMetrics)
                {
                    if (!((QualityMetric)entry.Value).IsValid)
                    {
                        if (isValid)
                        {
                            messageText = string.Format("The following quality metrics failed: {0}",
                                entry.Key);
                            isValid = false;
                        }
                        else
                            messageText += string.Format(", {0}", entry.Key);
                    }
                }
                return isValid;
            }
        }

        public bool Contains(string sample)
        {
            return m_QualityMetrics.Contains(sample);
        }

        public void LogResults()
        {
            foreach (DictionaryEntry entry in m_QualityMetrics)
            {
                Log.Info("Quality Metric {0}", entry.Key);
                ((QualityMetric)entry.Value).LogResults();
            }
        }

        #region ICollection Implementation

        public int Count
        {
            get { return m_QualityMetrics.Count; }
        }

        /// <summary>
        /// Reports false because the collection does no locking of its own; SyncRoot hands out the
        /// inner dictionary's lock object.
        /// </summary>
        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return m_QualityMetrics.SyncRoot; }
        }

        public void CopyTo(Array array, int index)
        {
            m_QualityMetrics.CopyTo(array, index);
        }

        #endregion

        #region IEnumerable Implementation

        public IEnumerator GetEnumerator()
        {
            return m_QualityMetrics.GetEnumerator();
        }

        #endregion

        #region IConfigurable Implementation

        const string QualityMetricTag = "qualityMetric";
        const string SampleAttribute = "@sample";

        /// <summary>
        /// Adds to any entries already present without clearing them. A sample name that repeats,
        /// within the node or from earlier loads, makes ListDictionary.Add throw an
        /// ArgumentException, and the entries loaded before it stay in place.
        /// </summary>
        public void LoadConfigData(ConfigurationNode colorMetricNode)
        {
            ConfigurationNodeList qualityMetricNodes = colorMetricNode.GetNodes(QualityMetricTag);
            foreach (ConfigurationNode qualityMetricNode in qualityMetricNodes)
            {
                // The sample atrribute is an index into the ColorMetric object
                string sample = qualityMetricNode.GetString(SampleAttribute);
                Log.Info("                Quality Metric settings: " + sample);
                // Creage the QualityMetric object and add it to the QualityMetricCollection
                QualityMetric qualityMetric = new QualityMetric();
                qualityMetric.LoadConfigData(qualityMetricNode);
                m_QualityMetrics.Add(sample, qualityMetric);
            }
        }

        /// <summary>
        /// Every key must be a string, as the loader and the indexer supply, because each key is
        /// cast to string when it is written.
        /// </summary>
        public void SaveConfigData(ConfigurationNode colorMetricNode)
        {
            foreach (DictionaryEntry entry in m_QualityMetrics)
            {
                // Create the QualityMetric node and add the sample tag
                ConfigurationNode qualityMetricNode = colorMetricNode.AddNode(QualityMetricTag);
                qualityMetricNode.AddValue(SampleAttribute, (string)entry.Key);
                ((QualityMetric)entry.Value).SaveConfigData(qualityMetricNode);
            }
        }
        #endregion

        // =========members==========
        ListDictionary m_QualityMetrics = new ListDictionary();
    }
}
