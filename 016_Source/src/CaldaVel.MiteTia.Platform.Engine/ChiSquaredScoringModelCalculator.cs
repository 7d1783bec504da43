using System;
using System.Collections.Generic;
using System.Linq;

using CaldaVel.Common;
using CaldaVel.Common.Devices2;
using CaldaVel.MiteTia.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// This class calculates Z-scores from raw scores,
    /// given a set of Chi-Square Model Score Configurations 
    /// ("scoringSettings" XML element).
    /// </summary>
    internal sealed class ChiSquaredScoringModelCalculator
    {
        /// <summary>
        /// List of settings for different scoring models, for different
        /// scenarios (based on sensor and resolution).
        /// </summary>
        private readonly IList<ChiSquaredScoringModelSettings> loadedSettings = new List<ChiSquaredScoringModelSettings>();

        /// <summary>
        /// Constructor. Loads all Chi-Square Model Score Configurations from XML,
        /// and stores them in a in-memory class.
        /// </summary>
        /// <param name="settings">Settings collection with Chi-Square Model Score Configurations</param>
        public ChiSquaredScoringModelCalculator(ISettingCollection settings)
        {
            // Get the scoring settings collection
            ISettingCollection scoringSettings = settings.Get("scoringSettings", (ISettingCollection)null);
            // A missing "scoringSettings" collection leaves the list empty, and every
            // CalculateZScore call then returns null.
            if (scoringSettings == null)
            {
                // If there are no settings, then exit.
                // The score cannot be calculated, and subsequent calls to CalculateZScore will always return void values.
                return;
            }

            // Store information on all the possible model settings.
            foreach (ISetting scoreSettings in scoringSettings)
            {
                // The scoring setting is an xml element (a collection of settings)
                ISettingCollection scoreSettingCollection = (ISettingCollection)scoreSettings.Value;

                string scoreModelType = scoreSettingCollection.Get<string>("scoreModel");

                // An unrecognised or missing scoreModel is skipped silently, so that configuration
                // can never be selected.
                switch (scoreModelType)
                {
                    case "Standard":
                        {
                            loadedSettings.Add(new StandardModelSettings(scoreSettingCollection));
                            break;
                        }
                    case "Granular":
                        {
                            loadedSettings.Add(new GranularModelSettings(scoreSettingCollection));
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            } // End of foreach (ISetting scoreSetting in eachScoringSetting)
        }

        /// <summary>
        /// Calculates the Z score for the given raw score,
        /// using the setting that best matches the specified resolution and device.
        /// </summary>
        /// <param name="rawScore">The raw score to apply to Z score function</param>
        /// <param name="resolution">The resolution of device with which the Z score is based</param>
        /// <param name="device">The device with which the Z score is based</param>
        /// <param name="isNormalized">if true, z-score is clipped to a pre-configured maximum</param>
        /// <returns>
        /// The Z score for the properties, or <code>null</code> if insufficient information
        /// is supplied to calculate the Z score (no rules match the specified arguments)
        /// </returns>
        public double? CalculateZScore(double rawScore, double resolution, DocumentReaderInfo device, bool isNormalized = false)
        {
            if (loadedSettings.Count == 0)
            {
                // No settings were loaded, so no results can be calculated.
                return null;
            }

            // Calculate how well each setting matches the resolution and device
            double bestMatchScore = double.MinValue;
            ChiSquaredScoringModelSettings bestModelSettings = null;
            foreach (ChiSquaredScoringModelSettings loadedModelSetting in loadedSettings)
            {
                double settingMatchValue = loadedModelSetting.matchParameters(resolution, device);
                // The comparison is strict, so on a tie the setting loaded first wins.
                if (settingMatchValue > bestMatchScore)
                {
                    bestModelSettings = loadedModelSetting;
                    bestMatchScore = settingMatchValue;
                }
            }

            // A non-empty list leaves this null only when every match value is NaN. That happens,
            // for example, with a resolution of 0 against a configured resolution of 0.
            if (bestModelSettings == null)
            {
                // No settings list a device class that matches the sensor type.
                return null;
            }

            // The best configuration must at least be a catch-all device match.
            if (bestMatchScore < 2)
            {
                // A setting for the wrong device class scores at most 1 (0 plus a ratio of at most
                // 1). A catch-all scores 2.x and an exact class scores 4.x, so this rejects only
                // wrong-class settings. For example, a 300 PPI camera image against a 600 PPI
                // Scanner setting scores 0.5.
                return null;
            }

            // Calculate the Z-score on the best config.
            return bestModelSettings.CalculateZScore(rawScore, isNormalized);
        }

        /// <summary>
        /// This class stores a Chi-Square Model Score Configuration.
        /// </summary>
        private abstract class ChiSquaredScoringModelSettings
        {
            /// <summary>
            /// Contains the settings that are specific to Chi-square model scoring algorithm.
            /// </summary>
            protected ISettingCollection specificModelSettings;

            /// <summary>
            /// The Maximum Z score for this configuration.
            /// All computed Z scores will be limited by this value.
            /// </summary>
            protected double maximumZScore;

            /// <summary>
            /// The resolution that this setting applies to. If this setting
            /// is <code>null</code>, then it is assumed to be a catch-all
            /// setting that snatches all un-attached resolutions.
            /// </summary>
            protected double? resolution;

            /// <summary>
            /// The device class that this setting applies to (Scanner or Camera). If this 
            /// is <code>null</code>, then it is assumed to be a catch-all setting that
            /// applies to both scanners and cameras.
            /// </summary>
            protected string deviceClass;

            /// <summary>
            /// The name of the algorithm that this setting uses to calculate the Z-score.
            /// </summary>
            protected string scoreModel;

            /// <summary>
            /// Given a score, from a scoring feature, calculate the Z score.
            /// </summary>
            /// <param name="rawScore">The score obtained from the a scoring feature</param>
            /// <param name="isNormalized">if true, z-score is clipped to a pre-configured maximum</param>
            /// <returns>
            /// The Z score of the score value
            /// </returns>
            public abstract double? CalculateZScore(double rawScore, bool normalize);

            /// <summary>
            /// Protected constructor because this is an abstract class.
            /// </summary>
            protected ChiSquaredScoringModelSettings()
            {
            }

            /// <summary>
            /// Initializes this configuration with the values from the specified settings.
            /// XML has the following format:
            /// <code>
            /// <collection name="scoreSetting">
            ///     <element name="maxZScore" value="5.0" />
            ///     <collection name="resolution" value="600" />
            ///     <element name="deviceClass" value="Scanner" />
            ///     <element name="scoreModel" value="Standard" />
            ///     
            ///     <collection name="scoreModelSettings">
            ///     </collection>
            /// </collection>
            /// </code>
            /// </summary>
            /// <param name="settings">Settings collection with values</param>
            protected void initialize(ISettingCollection settings)
            {
                // maxZScore is applied only when CalculateZScore is asked to normalize.
                maximumZScore = settings.Get<double>("maxZScore");

                string resolutionString = "";
                resolutionString = settings.Get<string>("resolution");
                // A missing or empty resolution makes this setting match any resolution.
                // Double.Parse uses the current culture and throws on non-numeric text.
                if ((resolutionString == null) || (resolutionString.Length == 0))
                {
                    resolution = null;
                }
                else
                {
                    resolution = Double.Parse(resolutionString);
                }

                deviceClass = settings.Get<string>("deviceClass");
                scoreModel = settings.Get<string>("scoreModel");

                // Both subclasses read from this collection right after initialize, so it must be
                // present.
                specificModelSettings = settings.Get<ISettingCollection>("scoreModelSettings");
            }

            /// <summary>
            /// Compares the given device and resolution information with the device and resolution
            /// information in the configuration, returning how well the supplied settings match
            /// this configuration. The higher the return value, the better the match.
            /// </summary>
            /// <param name="resolution">resolution in PPI</param>
            /// <param name="device">device type that the image was captured on</param>
            /// <returns>
            /// 2 is added if the configuration applies to any device, 4 if the device
            /// class matches exactly.
            /// <p>
            /// The ratio of the lower to the higher resolution is added when this
            /// configuration has a resolution, otherwise 0.9 is added.
            /// </p>
            /// </returns>
            public double matchParameters(double resolution, DocumentReaderInfo device)
            {
                // Worked values: a Scanner setting at 600 with a scan at 300 gives 4 + 0.5 = 4.5.
                // The same class with no resolution gives 4.9. A catch-all with no resolution
                // gives 2.9.
                double matchval = 0;

                if (string.IsNullOrEmpty(deviceClass))
                {
                    matchval += 2;
                }
                else
                {
                    string scannerOrCamera = "";
                    // Only readings strictly between 590 and 610 PPI count as a scanner. This
                    // guess is used only when the sensor type is Unknown or unrecognised.
                    if (Math.Abs(resolution - 600) < 10)
                    {
                        scannerOrCamera = "Scanner";
                    }
                    else
                    {
                        scannerOrCamera = "Camera";
                    }

                    switch (device.SensorType)
                    {
                        case SensorType.Scan:
                        {
                            matchval += "Scanner".Equals(deviceClass, StringComparison.InvariantCultureIgnoreCase) ? 4 : 0;
                            break;
                        }
                        case SensorType.Webcam:
                        case SensorType.DigitalCamera:
                        {
                            matchval += "Camera".Equals(deviceClass, StringComparison.InvariantCultureIgnoreCase) ? 4 : 0;
                            break;
                        }
                        case SensorType.Unknown:
                        {
                            matchval += scannerOrCamera.Equals(deviceClass, StringComparison.InvariantCultureIgnoreCase) ? 4 : 0;
                            break;
                        }
                        default:
                        {
                            Log.Warning("ChiSquaredScoringModelCalculator: " +
                                        "Unrecognized sensor type specified, SensorType={0}",
                                        device.SensorType);
                            matchval += scannerOrCamera.Equals(deviceClass, StringComparison.InvariantCultureIgnoreCase) ? 4 : 0;
                            break;
                        }
                    }
                }

                // The ratio lies in (0, 1] and reaches 1 only on an exact resolution. A
                // resolution-less setting's 0.9 therefore beats any configured resolution whose
                // ratio is below 0.9.
                if (this.resolution == null)
                {
                    // Add a marginal value.
                    matchval += .9;
                }
                else
                {
                    // Add a value that determines how well the resolution matches.
                    matchval += Math.Min(resolution, this.resolution.Value) / Math.Max(resolution, this.resolution.Value);
                }

                return matchval;
            }
        }

        /// <summary>
        /// Stores settings for the "Standard" Chisquare model score type.
        /// </summary>
        private class StandardModelSettings : ChiSquaredScoringModelSettings
        {
            /// <summary>
            /// The mean of the standard form Chi Square distribution.
            /// </summary>
            private double mean;

            /// <summary>
            /// The standard deviation of the standard form Chi Square distribution.
            /// </summary>
            private double stdev;

            /// <summary>
            /// Constructor. Reads configuration settings for a standard model score type, loading
            /// it into this class.
            /// </summary>
            /// <param name="settings">Setting collection with model score type info</param>
            public StandardModelSettings(ISettingCollection settings)
                : base()
            {
                // initialize must run first, because it sets specificModelSettings.
                this.initialize(settings);
                mean = specificModelSettings.Get<double>("mean");
                stdev = specificModelSettings.Get<double>("standardDeviation");
            }

            /// <summary>
            /// Returns the Z-score from the given score, using the Standard 
            /// algorithm.
            /// </summary>
            /// <param name="rawScore">The raw score from a scoring feature</param>
            /// <param name="isNormalized">if true, z-score is clipped to a pre-configured maximum</param>
            /// <returns>The Z-score value calculated from the raw score.</returns>
            public override double? CalculateZScore(double rawScore, bool normalize)
            {
                // This is the absolute distance from the mean in standard deviations. For example,
                // mean 10, stdev 2 and raw 15 give 2.5.
                double zScore = Math.Abs((mean - rawScore) / stdev);
                if (!normalize)
                {
                    return zScore;
                }

                return Math.Min(this.maximumZScore, zScore);
            }
        }

        /// <summary>
        /// Stores settings for the "Granular" Chisquare model score type.
        /// </summary>
        private class GranularModelSettings : ChiSquaredScoringModelSettings
        {
            /// <summary>
            /// This struct stores informationn about a Z-score bucket.
            /// </summary>
            private struct Bucket
            {
                /// <summary>
                /// The minimum score that this Z-score applies to.
                /// </summary>
                public double min;

                /// <summary>
                /// The maximum score that this Z-score applies to.
                /// </summary>
                public double max;

                /// <summary>
                /// The Z-score that corresponds to the [min, max] range.
                /// </summary>
                public double zScore;

                /// <summary>
                /// If true, then this bucket excludes the score from being evaluated.
                /// </summary>
                public bool excludeFromCalculation;
            }

            /// <summary>
            /// A list of buckets, each bucket corresponding to a range.
            /// If a raw score lands in a bucket, the Z-score of corresponding bucket
            /// is returned.
            /// </summary>
            private readonly IList<Bucket> buckets = new List<Bucket>();

            /// <summary>
            /// Constructor. Reads configuration settings for a granular model score type, loading
            /// it into this class.
            /// </summary>
            /// <param name="settings">Setting collection with model score type info</param>
            public GranularModelSettings(ISettingCollection settings)
                : base()
            {
                // initialize must run first, because it sets specificModelSettings. Each child
                // must be a collection holding "min", "max" and "zScore".
                this.initialize(settings);

                // Load buckets for "Granular" type chi-square model scoring model.
                foreach (ISetting bucketSetting in specificModelSettings)
                {
                    ISettingCollection bucketSettingCollection = (ISettingCollection)bucketSetting.Value;
                    
                    // Read out the bucket settings...
                    Bucket newBucket;
                    newBucket.min = bucketSettingCollection.Get<double>("min");
                    newBucket.max = bucketSettingCollection.Get<double>("max");
                    newBucket.zScore = bucketSettingCollection.Get<double>("zScore");
                    newBucket.excludeFromCalculation = bucketSettingCollection.Get<bool>("excludeFromCalculation", false);

                    // Add the newly constructed bucket to the list.
                    this.buckets.Add(newBucket);
                }
            }

            /// <summary>
            /// Returns the [lowest] Z-score that was specified for buckets that match
            /// the specified raw score.
            /// </summary>
            /// <param name="rawScore">The raw score from a scoring feature</param>
            /// <param name="isNormalized">if true, z-score is clipped to a pre-configured maximum</param>
            /// <returns>The Z-score value calculated from the raw score.</returns>
            public override double? CalculateZScore(double rawScore, bool normalize)
            {
                // If no bucket matches, zScore stays double.MaxValue. That value is returned as-is
                // unless normalize clips it to maximumZScore.
                bool excludeFromCalculation = false;
                double zScore = double.MaxValue;

                foreach (Bucket eachBucket in this.buckets)
                {
                    // Ranges are inclusive at both ends, and buckets may overlap; the lowest
                    // matching zScore wins.
                    if (eachBucket.min <= rawScore && rawScore <= eachBucket.max)
                    {
                        // This bucket matches the score, because the score
                        // is within this bucket's range.
                        if (eachBucket.zScore == zScore)
                        {
                            // If the new Z-score is the same, then mark as excluded if the new Z-score
                            // is also excluded.
                            excludeFromCalculation = excludeFromCalculation || eachBucket.excludeFromCalculation;
                        }
                        else if (eachBucket.zScore < zScore)
                        {
                            // If the new Z-score is better (lower)
                            // then store the new Z-score and excludeFromCalcultion
                            // variable.
                            zScore = eachBucket.zScore;
                            excludeFromCalculation = eachBucket.excludeFromCalculation;
                        }
                    }
                }

                // Exclusion takes effect only when normalizing. Otherwise the lowest zScore is
                // returned even if it comes from an excluded bucket.
                if (normalize)
                {
                    if (excludeFromCalculation)
                    {
                        return null;
                    }

                    // Clip the Z-score to the configured maximum.
                    zScore = Math.Min(zScore, this.maximumZScore);
                }
                return zScore;
            }
        } // End of private class GranularModelSettings
    }
}
