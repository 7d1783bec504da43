using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.Common;
using CaldaVel.Common.Devices2;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Imaging.ImageOperations;
using static CaldaVel.Common.Imaging.Intel.Ipp;

using Audit = CaldaVel.MiteTia.DocumentAudit.Audit;
using ImageOp = CaldaVel.Common.Imaging.ImageOp;

namespace CaldaVel.MiteTia.Platform.Engine
{
    [Obfuscation(Exclude = true)]
    internal sealed class FFTPeakAuthenticator : Authenticator
    {
        public FFTPeakAuthenticator(ISettingCollection settings)
            : base(settings)
        {
        }

        public override void Authenticate(IDocument document, DocumentAuthentication docAuth, IAuditEntry audit)
        {
            var info = new FFTPeakAuthenticatorInfo(docAuth.LibraryAuthentication.Processor.Settings);
            var region = document.GetRegion(info.Region);
            // A missing region, or an image flagged LacksFrequencyFeatures, marks the test skipped
            // with no result.
            if (region == null)
            {
                docAuth.Skipped = true;
                return;
            }

            var profile = region.LibraryRegion.CaptureProfile;

            // lack of frequency features maintained for legacy support purposes.
            if (document.GetImage(document.CurrentSide, new DocumentLighting(profile.LightSpectrum, profile.LightAxis)).LacksFrequencyFeatures)
            {
                docAuth.Skipped = true;
                return;
            }
            // We now account for frequency shift due to magnification due to scanner vs camera. This uncovered a need to adjust the Effective Factor.
            var effectiveFactor = 0f;
            // effectiveFactor sizes the model area for the second scoring pass in CalcScore. At 0
            // that area is empty, so every expected peak is skipped and the pass cannot raise the
            // best score.
            switch (document.DeviceInfo.SensorType)
            {
                case SensorType.Flatbed:
                    // Peaks outside the noise are still an indicator of a scan, even the high FPI scans.  The peaks do generally appear at lossless resolutions.
                    effectiveFactor = 1.0f;
                    break;
                case SensorType.HandHeld:
                    effectiveFactor = 0f;
                    break;
                case SensorType.Feeder:
                    // Biggest effect because peaks can have high frequency misorientation.  Therefore, effective factor should be greatest.
                    effectiveFactor = 0.75f;
                    break;
                default:
                    effectiveFactor = 0.0f;
                    break;
            }
            // Normalize the source bitmap resolution by resampling to the resolutions known by the region library.
            var sourceBitmap = region.Bitmap;

            Single result;
            Boolean skipped;
            // Resampling happens only when either axis is more than 1% off DefinedResolution.
            // Example: a defined 600 with a 590 dpi source is 1.7% off, so the source is scaled by
            // about 1.017. A 597 dpi source is 0.5% off and is used as is.
            if ((Math.Abs(info.DefinedResolution - sourceBitmap.HorizontalResolution) / info.DefinedResolution > 0.01)
                || (Math.Abs(info.DefinedResolution - sourceBitmap.VerticalResolution) / info.DefinedResolution > 0.01))
            {
                var factorH = info.DefinedResolution / sourceBitmap.HorizontalResolution;
                var factorV = info.DefinedResolution / sourceBitmap.VerticalResolution;

                Bitmap resizedBitmap = null;
                ImageOp.Resize.Execute(sourceBitmap, Rectangle.Empty, ref resizedBitmap, Rectangle.Empty, factorH, factorV, InterpolationType.Cubic);
                using (resizedBitmap)
                {
                    resizedBitmap.SetResolution(info.DefinedResolution, info.DefinedResolution);
                    // Upsampling shrinks the second-pass model area. Example: a 300 dpi source at
                    // 600 gives factor 2, so 0.75 becomes 0.375.
                    effectiveFactor /= Math.Max(factorH, factorV);
                    result = CalcScore(info, resizedBitmap, audit, effectiveFactor, out skipped);
                }
            }
            else
            {
                result = CalcScore(info, region.Bitmap, audit, effectiveFactor, out skipped);
            }

            if (skipped)
            {
                docAuth.Skipped = true;
                return;
            }

            docAuth.RawResult = result;
            docAuth.Reliability = this.Reliability;
            // The Z-scores use the original bitmap's horizontal resolution, not the resampled one.
            docAuth.ZScore = info.Scorer.CalculateZScore(result, region.Bitmap.HorizontalResolution, document.DeviceInfo);
            docAuth.NormalizedZScore = info.Scorer.CalculateZScore(result, region.Bitmap.HorizontalResolution, document.DeviceInfo, true);

            if (region != null)
            {
                docAuth.References.Add(region);
            }
        }

        /// <summary>
        /// Calculate the scores for the region with the given parameters.
        /// </summary>
        private float CalcScore(FFTPeakAuthenticatorInfo info, Bitmap bitmap, IAuditEntry audit, float effectiveFactor, out bool skipped)
        {
            // Only the peak rectangles collected by the operation are used. The output image
            // exists only to satisfy Execute and is disposed straight away.
            var fftOp = new FFTExtractPeaks(info.ConvertColorToGray,
                                            info.ThresholdingK,
                                            info.LocalMaximaMaskSize,
                                            info.LocalMaximaMaskSet,
                                            info.SmallestTargetDim,
                                            info.MinimumPeakSize);
            Size fftSize = fftOp.GetPeakResultImageSize(bitmap.Size);

            Bitmap dummy = new FastBitmap(fftSize.Width, fftSize.Height, PixelFormat.Format8bppIndexed).ToBitmap();
            fftOp.Execute(bitmap, ref dummy);
            dummy?.Dispose();
            dummy = null;

            var Peaks = fftOp.Peaks;

            var X = Peaks.Select(r => r.X).ToArray();
            var Y = Peaks.Select(r => r.Y).ToArray();
            var W = Peaks.Select(r => r.Width).ToArray();
            var H = Peaks.Select(r => r.Height).ToArray();

            ICollection<int> expectedPeakCounts = new List<int>();
            ICollection<int> foundPeakCounts = new List<int>();

            Log.Debug("FFTPeakAuthenticator:  Performing FFT test on region '{0}'", info.Region.Name);

            float bestScore = 0;

            bool missingOnly = false;

            // Each set is first scored against the full model (factor 1.0). A score of exactly 1
            // with nothing found means every expected peak fell outside the model, or the set was
            // empty. Only then is the set rescored with effectiveFactor.
            foreach (var expectedPeaks in info.ExpectedPeaks)
            {
                var foundCount = 0;

                var tempScore = CalcTempScore(Peaks, expectedPeaks, bitmap.HorizontalResolution, info.DefinedResolution, fftSize, ref foundCount, 1.0f);

                // Though not necessary, but it is good to not worry about skipping if we have good matches.
                if ((foundCount <= 0) && (tempScore == 1))
                {
                    // missingOnly is never reset, so one set with all its peaks outside the model
                    // affects the outcome for all sets.
                    missingOnly = true;
                    // We have started with the Ideal Expected Peaks.  if we don't find ANY peaks, then the scan resolution may be too high.
                    tempScore = CalcTempScore(Peaks, expectedPeaks, bitmap.HorizontalResolution, info.DefinedResolution, fftSize, ref foundCount, effectiveFactor);
                    // remeasure in case it is not missing.
                    if ((foundCount <= 0) && (tempScore == 1))
                    {
                        missingOnly = true;
                    }
                    else if (tempScore > bestScore)
                    {
                        bestScore = tempScore;
                    }
                }
                else if (tempScore > bestScore)
                {
                    bestScore = tempScore;
                }
                expectedPeakCounts.Add(expectedPeaks.Count);
                foundPeakCounts.Add(foundCount);
            }

            float result = 1.0f;
            // No expected sets means skipped. If some set missed entirely and the best score is
            // below 0.5, the test is also skipped. Otherwise the best score, starting from 0, is
            // the result.
            if (info.ExpectedPeaks.Count == 0)
            {
                result = 1.0f;
                skipped = true;
            }
            else
            {
                if (!missingOnly)
                {
                    result = bestScore;
                    skipped = false;
                }
                else
                {
                    if (bestScore < 0.5f)
                    {
                        result = 1.0f;
                        skipped = true;
                    }
                    else
                    {
                        result = bestScore;
                        skipped = false;
                    }
                }
            }

            Log.Debug("FFTPeakAuthenticator:  Test complete - result={0:F3}", result);

            // The audit is written on every call, including calls that end skipped.
            audit.SetPropertyValue(Audit.X, X);
            audit.SetPropertyValue(Audit.Y, Y);
            audit.SetPropertyValue(Audit.Width, W);
            audit.SetPropertyValue(Audit.Height, H);
            audit.SetPropertyValue(Audit.ExpectedPeakCounts, expectedPeakCounts.ToArray());
            audit.SetPropertyValue(Audit.ActualPeakCounts, foundPeakCounts.ToArray());
            return result;
        }

        /// <summary>
        /// Calculates a temporary score for current the live peaks and expected peaks.
        /// Returns one minus the square of the fraction of missing peaks.
        /// </summary>
        private float CalcTempScore(List<Rectangle> livePeaks, List<Rectangle> expectedPeaks, float liveImageResolution, float expectedImageResolution, Size FFTSize, ref int foundCount, float effectiveFactor)
        {
            // Specify an area within the model to ignore peaks.
            var Radius = (int)Math.Round(FFTSize.Width / 2 * effectiveFactor);
            var TopCut = (int)Math.Round(FFTSize.Height * effectiveFactor);
            var peakModelRect = new Rectangle(FFTSize.Width / 2 - Radius, 0, Radius * 2, TopCut);

            // calculate the result
            foundCount = 0;
            int skipCount = 0;

            foreach (var peak in expectedPeaks)
            {
                // Everything must be contained inside the model.
                if (peakModelRect.Contains(peak) == false)
                {
                    // skip over rather than fail.
                    skipCount = skipCount + 1;
                    continue;
                }

                // Check that the constrained peak has the same center in the new model.
                var cx = (float)peak.X + peak.Width / 2f;
                var cy = (float)peak.Y + peak.Height / 2f;

                // Use Pythagoreos to place inside the model circle.
                // Additionally, the top area has already been removed by the rectangle above.
                var bx = FFTSize.Width / 2 - cx;
                var by = cy;
                var hx = bx * bx + by * by;

                // The squared distance from the top centre is tested against Radius * TopCut. That
                // equals Radius squared only when TopCut equals Radius.
                if (hx > Radius * TopCut)
                {
                    skipCount = skipCount + 1;
                    continue;
                }


                // A peak counts as found when any live peak rectangle overlaps it.
                var match = livePeaks.Where(p => peak.IntersectsWith(p)).Any();
                if (match)
                {
                    // found a matching peak
                    foundCount++;
                }
            }
            float rawResult = 1.00f;
            float tempResult = 1.00f;
            // Example: 5 expected, 1 skipped, 3 found gives raw 0.75, a missing fraction of 0.25,
            // and a result of 0.9375. With every peak skipped the result stays 1.0.
            if ((expectedPeaks.Count - skipCount) > 0)
            {
                rawResult = (float)foundCount / (float)(expectedPeaks.Count - skipCount);

                // Soften the effect of missing peaks by squaring the missing fraction.
                float resultDiff = 1f - rawResult;
                tempResult = 1f - (resultDiff * resultDiff);

            }

            Log.Debug("FFTPeakAuthenticator: expected={0}, found={1}, skipped={2}, rawResult={3:F3}, squaredResult={4:F3}", expectedPeaks.Count, foundCount, skipCount, rawResult, tempResult);

            return tempResult;
        }

        private void MirrorPeak(Rectangle peak, Point center)
        {
            int dx = center.X - peak.X;
            int dy = center.Y - peak.Y;
            if (peak.X < center.X)
            {
                if (peak.Y < center.Y)
                {
                    peak.X = peak.X + -2 * dx - peak.Width;
                    peak.Y = peak.Y + -2 * dy - peak.Height;
                }
                else
                {
                    peak.X = peak.X + -2 * dx - peak.Width;
                    peak.Y = peak.Y + 2 * dy - peak.Height;
                }
            }
            else
            {
                if (peak.Y < center.Y)
                {
                    peak.X = peak.X + 2 * dx - peak.Width;
                    peak.Y = peak.Y + -2 * dy - peak.Height;
                }
                else
                {
                    peak.X = peak.X + 2 * dx - peak.Width;
                    peak.Y = peak.Y + 2 * dy - peak.Height;
                }
            }
        }
    }
}
