/*
 * Holds one MSI feature's record and name, a view for querying its subfeatures, and a list of
 * child containers, forming a tree of features. Dispose walks that tree children-first, then
 * closes and nulls this node's record and view.
 */
using System;
using System.Collections.Generic;
using Microsoft.Deployment.WindowsInstaller;


namespace CaldaVel.MiteTia.Install.CustomActions
{
    /// <summary>
    /// Utility helper container class for processing MSI features (children containers for MSI subfeatures)
    /// </summary>
    class FeatureContainer : IDisposable
    {
        private string _FeatureName;
        private Record _FeatureRecord;
        private View _SubFeaturesView;
        /// <summary>
        /// Created once and never reassigned, so Dispose can loop over it without a null check;
        /// children are added through SubFeatures.
        /// </summary>
        private List<FeatureContainer> _SubFeatures = new List<FeatureContainer>();

        public FeatureContainer(Record featureRecord, string featureName)
        {
            _FeatureRecord = featureRecord;
            _FeatureName = featureName;
        }

        public void Dispose()
        {
            foreach (FeatureContainer featureContainer in this.SubFeatures)
            {
                featureContainer.Dispose();
            }

            // Nulling after Close means a second Dispose call skips handles it already closed.
            if (_FeatureRecord != null)
            {
                _FeatureRecord.Close();
                _FeatureRecord = null;
            }

            if (_SubFeaturesView != null)
            {
                _SubFeaturesView.Close();
                _SubFeaturesView = null;
            }
        }

        public string FeatureName
        {
            get { return _FeatureName; }
            set { _FeatureName = value; }
        }

        public Record FeatureRecord
        {
            // Assigning replaces the handle that Dispose will close; the earlier record is not
            // closed here.
            get { return _FeatureRecord; }
            set { _FeatureRecord = value; }
        }

        public View SubFeaturesView
        {
            get { return _SubFeaturesView; }
            set { _SubFeaturesView = value; }
        }

        public List<FeatureContainer> SubFeatures
        {
            get { return _SubFeatures; }
        }
    }
}
