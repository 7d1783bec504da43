/*
 * Pairs a document-lighting setting with the colour metrics measured under it, loading and saving
 * both from one configuration node. Validity and logging are passed straight to the
 * ColorMetricCollection. Both fields stay null until LoadConfigData has run, so IsValid,
 * LogResults and SaveConfigData need that call first.
 */
using CaldaVel.MiteTia.Common;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Devices
{
    public class UniformityMetric : IConfigurable
    {
        public UniformityMetric()
        {
            return;
        }

        // ==========properties==========
        public DocumentLighting DocumentLighting
        {
            get { return m_DocumentLighting; }
        }

        public ColorMetricCollection ColorMetrics
        {
            get { return m_ColorMetrics; }
        }

        public bool IsValid
        {
            get { return m_ColorMetrics.IsValid; }
        }

        public void LogResults()
        {
            m_ColorMetrics.LogResults();
        }

        #region IConfigurable Implementation

        const string DocumentLightingTag = "documentLighting";
        const string ColorMetricsTag = "colorMetrics";

        /// <summary>
        /// Lighting is read first because its object becomes this metric's key in
        /// UniformityMetricCollection; each call replaces both fields with new objects.
        /// </summary>
        public void LoadConfigData(CaldaVel.Common.ConfigurationNode uniformityMetricNode)
        {
            ConfigurationNode documentLightingNode = uniformityMetricNode[DocumentLightingTag];
            m_DocumentLighting = new DocumentLighting();
            m_DocumentLighting.LoadConfigData(documentLightingNode);
            Log.Info("        Document Lighting {0}:", m_DocumentLighting);

            ConfigurationNode colorMetricsNode = uniformityMetricNode[ColorMetricsTag];
            m_ColorMetrics = new ColorMetricCollection();
            Log.Info("        Color Metrics:");
            m_ColorMetrics.LoadConfigData(colorMetricsNode);
        }

        /// <summary>
        /// Writes the same two child nodes that LoadConfigData reads, so a saved node can be loaded
        /// back.
        /// </summary>
        public void SaveConfigData(CaldaVel.Common.ConfigurationNode uniformityMetricNode)
        {
            ConfigurationNode documentLightingNode =
                uniformityMetricNode.AddNode(DocumentLightingTag);
            m_DocumentLighting.SaveConfigData(documentLightingNode);
            ConfigurationNode colorMetricsNode =
                uniformityMetricNode.AddNode(ColorMetricsTag);
            m_ColorMetrics.SaveConfigData(colorMetricsNode);
        }
        #endregion

        // ==========members==========
        private DocumentLighting m_DocumentLighting;
        ColorMetricCollection m_ColorMetrics;
    }
}
