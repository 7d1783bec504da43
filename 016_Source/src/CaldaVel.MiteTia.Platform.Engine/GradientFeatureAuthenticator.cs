/*
 * Scores an image region against a stored gradient-feature pattern.
 * GradientFeatureAuthenticatorInfo builds the expected DocumentPattern from the feature strings in
 * the processor settings, together with a threshold, the region to use and a chi-squared scorer.
 * Authenticate loads a pattern from the region's raw bitmap and compares it with the expected one.
 * It stores the comparison score as plain and normalized z-scores and as a pass/fail raw result. A
 * region that is absent or has no raw bitmap makes the result Unusable.
 */
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace CaldaVel.MiteTia.Platform.Engine
{
    using Common = global::CaldaVel.Common;
    [Obfuscation(Exclude = true)]
    internal sealed class GradientFeatureAuthenticator: Authenticator
    {
        public GradientFeatureAuthenticator(ISettingCollection settings)
            : base(settings)
        {
        }

        public override void Authenticate(IDocument document, DocumentAuthentication docAuth, IAuditEntry audit)
        {
            GradientFeatureAuthenticatorInfo info = new GradientFeatureAuthenticatorInfo(docAuth.LibraryAuthentication.Processor.Settings);

            DocumentRegion region = document.GetRegion(info.Region);
            if (region == null || region.RawBitmap == null)
            {
                docAuth.Result = AuthenticationResult.Unusable;
                return;
            }

            // The pattern is built from RawBitmap, while the z-scores below take their resolution
            // from region.Bitmap.
            DocumentPattern pattern = new DocumentPattern();
            pattern.Load(region.RawBitmap, 0);

            // Outside production builds, every descriptor value of every gradient region is
            // written into one string, with values separated by commas. Each region after the
            // first is preceded by a closing-and-opening patternFeature fragment whose index
            // counts regions from 1 across all features, not per feature. The test on the last
            // character keeps a comma from following a '>', so each region's list starts without
            // one.
            if (!Common.Log.IsProductionBuild)
            {
                string result = String.Empty;
                int patternIndex = 1;
                foreach (GradientFeature feature in pattern.Features)
                {
                    GradientRegion[,] gradientRegions = feature.Descriptor;
                    int dimension1Length = gradientRegions.GetUpperBound(0);
                    int dimension2Length = gradientRegions.GetUpperBound(1);
                    for (int i = gradientRegions.GetLowerBound(0); i <= dimension1Length; i++)
                    {
                        for (int j = gradientRegions.GetLowerBound(1); j <= dimension2Length; j++)
                        {
                            GradientRegion gradientRegion = gradientRegions[i, j];
                            if (result.Length > 0)
                            {
                                result += String.Format("</feature></patternFeature><patternFeature><index>{0}</index><feature>", patternIndex++);
                            }

                            foreach (float descriptor in gradientRegion.RegionDescriptor)
                            {
                                if (result.Length > 0 && result[result.Length - 1] != '>')
                                {
                                    result += ",";
                                }
                                result += descriptor;
                            }
                        }
                    }
                }
            }

            // This single score feeds both the threshold test and both z-score calculations.
            var rawScore = info.ExpectedPattern.Compare(pattern);

            Common.Log.Debug("GradientFeatureAuthenticator: Region='{0}', RawScore={1:F3}", info.Region.Name, rawScore);
            docAuth.References.Add(region);

            // The same raw score and resolution are passed twice: once unnormalized (false) and
            // once normalized (true).
            docAuth.ZScore = info.Scorer.CalculateZScore(rawScore, region.Bitmap.HorizontalResolution, document.DeviceInfo, false);
            docAuth.NormalizedZScore = info.Scorer.CalculateZScore(rawScore, region.Bitmap.HorizontalResolution, document.DeviceInfo, true);
            docAuth.Reliability = Reliability;
            // Threshold defaults to 0, so without a setting any score of 0 or more passes. With a
            // threshold of 0.6, for example, a score of 0.55 gives 0.
            docAuth.RawResult = rawScore >= info.Threshold ? 1.0f : 0.0f;

            audit.SetPropertyValue(Audit.RegionName, region == null ? null : region.Name);
            audit.SetPropertyValue(Audit.RawScore, rawScore);
        }
    }

    internal sealed class GradientFeatureAuthenticatorInfo
    {
        /// <summary>
        /// With null settings, Threshold stays 0 and Region, Scorer and ExpectedPattern stay null.
        /// </summary>
        public GradientFeatureAuthenticatorInfo(ISettingCollection settings)
        {
            if (settings != null)
            {
                Threshold = settings.Get<double>("threshold", 0d);
                Region = settings.Get<Region>("region");
                Scorer = new ChiSquaredScoringModelCalculator(settings);

                // patternFeatures is a collection of setting groups, and each group's value is
                // itself a collection. Only entries named "feature" contribute their string value,
                // in the order they are met, to the list handed to the pattern.
                ISettingCollection features = settings.Get<ISettingCollection>("patternFeatures");
                var features2 = new List<string>();
                foreach (object obj in features)
                {
                    foreach(ISetting feature in ((ISetting)obj).Value as ISettingCollection)
                    {
                        if (feature.Name == "feature")
                        {
                            features2.Add(feature.Value as string);
                        }
                    }                     
                }

                DocumentPattern saved = new DocumentPattern(8, 8, 0, features2);

                ExpectedPattern = saved;
            }
        }

        public double Threshold { get; private set; }
        public Region Region { get; private set; }
        public ChiSquaredScoringModelCalculator Scorer { get; private set; }

        public DocumentPattern ExpectedPattern { get; private set; }
    };
}
