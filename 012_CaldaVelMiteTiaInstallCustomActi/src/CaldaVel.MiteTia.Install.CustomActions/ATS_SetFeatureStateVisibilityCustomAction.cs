/*
 * Enables or disables, and shows or hides, a list of features in the running installation's
 * Feature table. The input comes from ATS_SETFEATURESTATEVISIBILITY_INPUT or else
 * CustomActionData, as "features;enable;visible" with features separated by commas. For each
 * feature, UpdateFeature loads its row and GetFeatures builds a tree of all descendant rows, with
 * one open view per feature that has children. DeleteFeatures then removes the whole subtree, and
 * InsertFeatures writes it back as temporary rows with only the named feature's Level and Display
 * changed. An error on any feature stops the loop and fails the action, leaving earlier features
 * already updated.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;

namespace CaldaVel.MiteTia.Install.CustomActions
{
    public class ATS_SetFeatureStateVisibilityCustomAction
    {
        private const string property_Input = "ATS_SETFEATURESTATEVISIBILITY_INPUT";
        private const string property_CustomActionData = "CustomActionData";

        private const char parameterDelimeter = ';';
        private const char featureNameDelimeter = ',';

        [CustomAction]
        public static ActionResult ATS_SetFeatureStateVisibility(Session session)
        {
            string data = null;
            try
            {
                data = session[property_Input];
                if (string.IsNullOrEmpty(data))
                {
                    data = session[property_CustomActionData];
                }
            }
            catch { }

            try
            {
                if (string.IsNullOrEmpty(data))
                {
                    Log.Error(session, "ATS_SetFeatureStateVisibility: Could not get input property {0} or custom action data.", property_Input);
                    return ActionResult.Failure;
                }

                // "Main,Extras;1;0" splits into three fields: two features, enable "1" and visible
                // "0". Any other field count fails.
                string[] dataParsed = data.Split(parameterDelimeter);
                if (dataParsed.Length != 3)
                {
                    Log.Error(session, "ATS_SetFeatureStateVisibility: Unexpected input: {0}.", data);
                    return ActionResult.Failure;
                }

                string featureNames = dataParsed[0];
                if (string.IsNullOrEmpty(featureNames))
                {
                    Log.Error(session, "ATS_SetFeatureStateVisibility: Feature names are missing from input: {0}.", data);
                    return ActionResult.Failure;
                }
                // Only the whole list is checked for emptiness. "A,,B" yields an empty name, whose
                // lookup finds no row and throws after A has been updated.
                string[] features = featureNames.Split(featureNameDelimeter);

                string enableString = dataParsed[1];
                if ((enableString != "0") && (enableString != "1") && (enableString != string.Empty))
                {
                    Log.Error(session, "ATS_SetFeatureStateVisibility: Enable feature flag must be \"0\", an empty string, or \"1\": {0}.", data);
                    return ActionResult.Failure;
                }
                // An empty flag behaves like "0": only "1" enables the feature, and likewise only
                // "1" makes it visible below.
                bool enableFeature = (enableString == "1");

                string visibilityString = dataParsed[2];
                if ((visibilityString != "0") && (visibilityString != "1") && (visibilityString != string.Empty))
                {
                    Log.Error(session, "ATS_SetFeatureStateVisibility: Set visibility flag must be \"0\", an empty string, or \"1\": {0}.", data);
                    return ActionResult.Failure;
                }
                bool setVisibility = (visibilityString == "1");

                foreach (string feature in features)
                {
                    UpdateFeature(session, feature, enableFeature, setVisibility);
                }
            }
            catch (Exception ex)
            {
                Log.Error(session, "ATS_SetFeatureStateVisibility: Exception occurred: {0}", ex.ToString());
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }

        private static void UpdateFeature(Session session, string featureName, bool enableFeature, bool setVisibility)
        {
            // Get the feature
            using (Database database = session.Database)
            {
                string query = "SELECT * FROM Feature WHERE Feature.Feature=?";
                using (View featureView = database.OpenView(query))
                {
                    // Execute the query
                    featureView.Execute(new Record(featureName));

                    // Feature is the table's primary key, so at most one row is fetched.
                    // featureView stays open because the same view later deletes and reinserts the
                    // rows.
                    Record featureRecord = featureView.Fetch();
                    if (featureRecord == null)
                    {
                        throw new ApplicationException(string.Format("Feature {0} not found in ATS_SetFeatureStateVisibility.UpdateFeature", featureName));
                    }

                    Log.Message(session, "Fetched feature {0}", featureName);

                    using (FeatureContainer feature = new FeatureContainer(featureRecord, featureName))
                    {
                        // Find sub-features (recursively)
                        GetFeatures(session, database, feature);

                        // Delete all sub-features (recursively)
                        DeleteFeatures(session, database, featureView, feature);

                        // Modify feature install level
                        int currentInstallLevel = featureRecord.GetInteger("Level");
                        // Level 0 marks a feature as disabled in Windows Installer, so it is not
                        // installed.
                        int newInstallLevel = enableFeature ? 1 : 0; // NOTE: 1 is the default level (available)
                        // The record was already deleted from the table, so these changes take
                        // effect only when InsertFeatures writes it back.
                        featureRecord.SetInteger("Level", newInstallLevel);
                        Log.Message(session, "Set InstallLevel to {0} for feature {1} (was {2})", newInstallLevel, featureName, currentInstallLevel);

                        // Modify feature visibility
                        int currentVisibility = featureRecord.GetInteger("Display");
                        // Display 0 keeps the feature out of the selection tree.
                        int newVisibility = setVisibility ? 2 : 0; // NOTE: 2 is the default level (visible)
                        featureRecord.SetInteger("Display", newVisibility);
                        Log.Message(session, "Set Display to {0} for feature {1} (was {2})", newVisibility, featureName, currentVisibility);

                        // Re-insert all the features
                        InsertFeatures(session, database, featureView, feature);
                    }
                }
            }
        }

        /// <summary>
        /// Recursively fills parentFeature.SubFeatures, depth first, from rows whose Feature_Parent
        /// equals its name. Each feature with children keeps its own view open after this returns,
        /// because DeleteFeatures deletes a row through the view that fetched it. A childless
        /// feature's view is closed at once.
        /// </summary>
        private static void GetFeatures(Session session, Database database, FeatureContainer parentFeature)
        {
            Log.Message(session, "GetFeatures:  Entered, parentFeature={0}", parentFeature.FeatureName);

            string query = "SELECT * FROM Feature WHERE Feature.Feature_Parent=?";
            parentFeature.SubFeaturesView = database.OpenView(query);

            // Execute the query
            parentFeature.SubFeaturesView.Execute(new Record(parentFeature.FeatureName));
            Log.Message(session, "GetFeatures:  Executed query: {0}", query);

            // Walk the results
            while (true)
            {
                Record record = parentFeature.SubFeaturesView.Fetch();
                if (record == null)
                {
                    break;
                }

                string featureName = record.GetString("Feature");
                Log.Message(session, "GetFeatures:  Fetched feature={0}", featureName);

                FeatureContainer feature = new FeatureContainer(record, featureName);
                parentFeature.SubFeatures.Add(feature);

                // Recursively get all subfeatures
                GetFeatures(session, database, feature);
            }

            // If there were no sub-features, close and null out the view
            if (parentFeature.SubFeatures.Count == 0)
            {
                parentFeature.SubFeaturesView.Close();
                parentFeature.SubFeaturesView = null;
            }

            Log.Message(session, "GetFeatures:  Exiting, parentFeature={0}", parentFeature.FeatureName);
        }

        /// <summary>
        /// Post-order: children are removed through the view that fetched them, then the parent's
        /// own view is closed and the parent is removed through the view passed in. For a tree
        /// A→B→C, C is deleted via B's view, then B via A's view, then A via featureView.
        /// </summary>
        private static void DeleteFeatures(Session session, Database database, View featureView, FeatureContainer feature)
        {
            // Delete all sub-features
            foreach (FeatureContainer subFeature in feature.SubFeatures)
            {
                DeleteFeatures(session, database, feature.SubFeaturesView, subFeature);
            }

            // Close and null out the view, as if we were going to re-insert this feature
            if (feature.SubFeaturesView != null)
            {
                feature.SubFeaturesView.Close();
                feature.SubFeaturesView = null;
            }

            // Delete this feature
            Log.Message(session, "DeleteFeatures:  Deleting feature {0}", feature.FeatureName);
            // Seek locates the table row matching the record's primary key before Delete removes
            // it.
            featureView.Seek(feature.FeatureRecord);
            featureView.Delete(feature.FeatureRecord);
        }

        /// <summary>
        /// Pre-order: each parent row is inserted before its children, all through the top-level
        /// view. InsertTemporary keeps the rows for this session only, without writing them to the
        /// package file.
        /// </summary>
        private static void InsertFeatures(Session session, Database database, View featureView, FeatureContainer feature)
        {
            Log.Message(session, "InsertFeatures:  Inserting feature {0}", feature.FeatureName);
            featureView.InsertTemporary(feature.FeatureRecord);

            foreach (FeatureContainer subFeature in feature.SubFeatures)
            {
                InsertFeatures(session, database, featureView, subFeature);
            }
        }
    }
}
