/*
 * Scores a document image or region against configured CIE76 color-difference features and writes
 * the outcome into a DocumentAuthentication. Authenticate reads settings into a
 * CIE76ClrDifAuthenticatorInfo, then takes either the full current-side image under the configured
 * lighting or a named region, and skips when that source is missing. CalcCombinedScore runs
 * CalcIndividualScore2 for each feature and keeps the lowest score. Each of those calls goes
 * through CalcBasePercent, which runs the color difference, counts nonzero output pixels as a
 * percentage of the bitmap and hands back the difference histogram. The combined score becomes the
 * raw result, while the percentage of the last feature scored feeds both z-scores.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Imaging.Intel;
using CaptureProfile = CaldaVel.MiteTia.DocumentLibrary.CaptureProfile;

namespace CaldaVel.MiteTia.Platform.Engine
{
    using Common = global::CaldaVel.Common;
    [System.Reflection.Obfuscation( Exclude = true )]
    internal sealed class CIE76ClrDifAuthenticator : Authenticator
    {
        public CIE76ClrDifAuthenticator( ISettingCollection settings ) : base( settings )
        { }

        public override void Authenticate( IDocument document, DocumentAuthentication docAuth, IAuditEntry/*!*/ audit )
        {
            // Settings come from the processor attached to this authentication's library entry,
            // and a new info object is built on every call.
            CIE76ClrDifAuthenticatorInfo info = new CIE76ClrDifAuthenticatorInfo( docAuth.LibraryAuthentication.Processor.Settings );

            DocumentImage image = null;
            DocumentRegion region = null;
            Bitmap bitmap = null;
            string regionName = null;
            // With EntireImage the whole image of the current side is scored, which needs a
            // capture profile to choose its lighting; otherwise a region is looked up and its
            // bitmap is scored.
            if( info.EntireImage )
            {
                CaptureProfile captureProfile = info.CaptureProfile;
                if( captureProfile == null )
                {
                    // Skipping returns before RawResult, Reliability, the z-scores or any
                    // reference are set, so those fields are left untouched.
                    docAuth.Skipped = true;
                    return;
                }

                image = document.GetImage(
                      document.CurrentSide
                    , new DocumentLighting( captureProfile.LightSpectrum, captureProfile.LightAxis ) );

                if( image == null )
                {
                    docAuth.Skipped = true;
                    return;
                }

                // The bitmap is read under a lock on the image object, so this read is serialized
                // with any other code that locks the same image.
                lock( image )
                {
                    bitmap = image.Bitmap;
                }
            }
            else
            {
                region = document.GetRegion( info.Region );
                if( region == null )
                {
                    docAuth.Skipped = true;
                    return;
                }

                bitmap = region.Bitmap;
                regionName = region.Name;
            }

            // Records the region name, or null when the whole image is scored.
            audit.SetPropertyValue( Audit.RegionName, region == null ? null : region.Name );

            // rawPercentage ends up holding the base percentage of the last non-null feature
            // scored, not an average across features.
            float rawPercentage = 0f;
            float combinedScore = CalcCombinedScore( info, bitmap, audit, out rawPercentage );

            docAuth.RawResult = combinedScore;
            // Reliability is the base Authenticator value and does not depend on the score.
            docAuth.Reliability = Reliability;

            // The per-test log line is written only with exactly one feature, when rawPercentage
            // belongs to that feature alone.
            if( info.ColorDifferenceFeatures.Count == 1 )
            {
                foreach( CIE76ColorDifferenceFeature feature in info.ColorDifferenceFeatures )
                {
                    Common.Log.Debug( "CIE76 Color Difference Authenticator: Performed test on {0}, color='{1}', percentage={2}",
                        regionName == null ? "full image" : "region '" + regionName + "'", feature.Description, rawPercentage );
                }
            }

            // Both z-scores use the raw percentage rather than the combined score, together with
            // the bitmap's horizontal resolution and the device info; the second call differs only
            // in asking for the normalized form.
            docAuth.ZScore = info.Scorer.CalculateZScore(
                  rawPercentage
                , bitmap.HorizontalResolution
                , document.DeviceInfo
                , isNormalized: false );

            docAuth.NormalizedZScore = info.Scorer.CalculateZScore(
                  rawPercentage
                , bitmap.HorizontalResolution
                , document.DeviceInfo
                , isNormalized: true );

            // The scored source is attached as a reference: the image in whole-image mode,
            // otherwise the region.
            if( image != null )
            {
                docAuth.References.Add( image );
            }
            else if( region != null )
            {
                docAuth.References.Add( region );
            }
        }

        /// <summary>
        /// Combines feature scores by taking the minimum, starting from 1. For example, scores 0.8
        /// and 0.5 give 0.5, a single 0 gives 0, and a list with no non-null features gives 1.
        /// </summary>
        internal static float CalcCombinedScore( CIE76ClrDifAuthenticatorInfo info,
                                                 Bitmap bitmap, IAuditEntry/*!*/ audit,
                                                                        out float rawPercentage )
        {
            float result = 1f;
            rawPercentage = 0f;

            // Adds one placeholder per feature, so three features produce "features = {0}, {1},
            // {2}" for the log call below.
            string pattern = "CIE76 Color Difference Authenticator: features = {0}";
            for( int i = 1; i < info.ColorDifferenceFeatures.Count; i++ )
            {
                pattern += String.Format(", {{{0}}}", i);
            }

            Common.Log.Internal(pattern, info.ColorDifferenceFeatures.ToArray());

            foreach( CIE76ColorDifferenceFeature feature in info.ColorDifferenceFeatures )
            {
                // Null entries are skipped, so they neither lower the result nor update
                // rawPercentage.
                if( feature is null ) continue;

                // rawPercentage is overwritten on every pass.
                result = Math.Min(result, CalcIndividualScore2(out rawPercentage, feature, bitmap, audit));
            }

            Common.Log.Internal( "CIE76 Color Difference Authenticator: result = {0:F}", result );

            return result;
        }

        /// <summary>
        /// Scores one feature by how far its base percentage falls outside [LowPercent,
        /// HighPercent]. A percentage in range scores 1, and one outside scores 1 / (gap + 1). The
        /// threshold is then rescaled and the percentage recomputed, and any gap that remains
        /// multiplies the score by a second 1 / (gap + 1) factor.
        /// </summary>
        internal static float CalcIndividualScore( out float actualPercent, CIE76ColorDifferenceFeature feature, Bitmap bitmap )
        {
            float result = 1f;
            float multiplier = 0f;

            int[] histogram = null;

            Common.Log.Debug( "CIE76: Feature {0}, low percent = {1}, high percent = {2}", feature.Description, feature.LowPercent, feature.HighPercent );

            actualPercent = CalcBasePercent(feature.ClrDifInfo, bitmap, ref histogram);

            Common.Log.Debug( "CIE76: base percent = {0:F}", actualPercent );

            // Adjust the threshold so that the adjusted percentage comes closer to the expected range.
            if( actualPercent < feature.LowPercent )
            {
                // Example: LowPercent 20 and an actual 15 give a base score of 1 / 6 and a
                // multiplier of 0.95.
                result = 1f / ( feature.LowPercent - actualPercent + 1f );
                multiplier = 1f - ( ( feature.LowPercent - actualPercent ) / 100f );
                Common.Log.Debug( "CIE76: base score = {0:F}", result );

                CIE76ColorDifferenceInfo adjustedClrDifInfo = (CIE76ColorDifferenceInfo)( feature.ClrDifInfo.Clone() );
                if( adjustedClrDifInfo.Invert )  //Invert the math to get a lower threshold
                {
                    // Inverted features scale the threshold down with floor, so 100 becomes 95.
                    adjustedClrDifInfo.Threshold = (byte)Math.Floor( adjustedClrDifInfo.Threshold * multiplier );
                }
                else
                {
                    // Non-inverted features divide by the multiplier and round up, capped at 255
                    // to fit a byte: 100 / 0.95 gives 106.
                    adjustedClrDifInfo.Threshold = (byte)( Math.Ceiling( adjustedClrDifInfo.Threshold / multiplier ) > 255
                        ? 255
                        : Math.Ceiling( adjustedClrDifInfo.Threshold / multiplier ) );
                }

                // histogram is passed by ref and is replaced with the histogram from this second
                // run.
                float adjustedPercent = CalcBasePercent( adjustedClrDifInfo, bitmap, ref histogram );

                // If the adjusted percentage is still outside the range, the extra factor
                // compounds: an adjusted 18 against LowPercent 20 multiplies 1 / 6 by 1 / 3.
                if( adjustedPercent < feature.LowPercent )
                {
                    float adjustedScore = 1f / ( feature.LowPercent - adjustedPercent + 1f );
                    Common.Log.Debug( "CIE76: adjusted percent = {0:F}, adjusted score = {1:F}", adjustedPercent, adjustedScore );
                    result *= adjustedScore;
                }
                else if( adjustedPercent > feature.HighPercent )
                {
                    float adjustedScore = 1f / ( adjustedPercent - feature.HighPercent + 1f );
                    Common.Log.Debug( "CIE76: adjusted percent = {0:F}, adjusted score = {1:F}", adjustedPercent, adjustedScore );
                    result *= adjustedScore;
                }
                else
                {
                    Common.Log.Debug( "CIE76: adjusted percent = {0:F}, adjusted score = {1:F}", adjustedPercent, 1f );
                }
            }
            else if( actualPercent > feature.HighPercent )
            {
                // This mirrors the low case: an actual 30 against HighPercent 25 gives 1 / 6 and a
                // multiplier of 0.95.
                result = 1f / ( actualPercent - feature.HighPercent + 1f );
                multiplier = 1f - ( actualPercent - feature.HighPercent ) / 100f;
                Common.Log.Debug( "CIE76: base score = {0:F}", result );

                CIE76ColorDifferenceInfo adjustedClrDifInfo = (CIE76ColorDifferenceInfo)( feature.ClrDifInfo.Clone() );
                if( adjustedClrDifInfo.Invert )    //Invert the math to get a higher threshold
                {
                    adjustedClrDifInfo.Threshold = (byte)( Math.Ceiling( adjustedClrDifInfo.Threshold / multiplier ) > 255 ? 255 : Math.Ceiling( adjustedClrDifInfo.Threshold / multiplier ) );
                }
                else
                {
                    // Non-inverted features scale down here, so 100 becomes 95, which is the
                    // reverse of the low-side branch.
                    adjustedClrDifInfo.Threshold = (byte)Math.Floor( adjustedClrDifInfo.Threshold * multiplier );
                }

                float adjustedPercent = CalcBasePercent( adjustedClrDifInfo, bitmap, ref histogram );

                if( adjustedPercent < feature.LowPercent )
                {
                    float adjustedScore = 1f / ( feature.LowPercent - adjustedPercent + 1f );
                    Common.Log.Debug( "CIE76: adjusted percent = {0:F}, adjusted score = {1:F}", adjustedPercent, adjustedScore );
                    result *= adjustedScore;
                }
                else if( adjustedPercent > feature.HighPercent )
                {
                    float adjustedScore = 1f / ( adjustedPercent - feature.HighPercent + 1f );
                    Common.Log.Debug( "CIE76: adjusted percent = {0:F}, adjusted score = {1:F}", adjustedPercent, adjustedScore );
                    result *= adjustedScore;
                }
                else
                {
                    Common.Log.Debug( "CIE76: adjusted percent = {0:F}, adjusted score = {1:F}", adjustedPercent, 1f );
                }
            }
            else
            {
                Common.Log.Debug( "CIE76: base score = {0:F}", result );
            }

            Common.Log.Internal( "CIE76: Feature {0}, result = {1:F}", feature.Description, result );

            return result;
        }

        /// <summary>
        /// Scores one feature by where its threshold sits within the difference histogram. It
        /// records the threshold, the percent bounds, the base percentage and four histogram
        /// positions in the audit entry. When the percentage is within range, or when there is no
        /// histogram, the score stays 1.
        /// </summary>
        internal static float CalcIndividualScore2( out float actualPercent, CIE76ColorDifferenceFeature feature, Bitmap bitmap, IAuditEntry/*!*/ audit )
        {
            Common.Log.Debug( "CIE76: Feature {0}, low percent = {1}, high percent = {2}", feature.Description, feature.LowPercent, feature.HighPercent );

            int[] histogram = null;
            actualPercent = CalcBasePercent( feature.ClrDifInfo, bitmap, ref histogram );

            Common.Log.Debug( "CIE76: base percent = {0:F}", actualPercent );

            audit.SetPropertyValue( Audit.Threshold, feature.ClrDifInfo.Threshold );
            audit.SetPropertyValue( Audit.LowThreshold, feature.LowPercent );
            audit.SetPropertyValue( Audit.HighThreshold, feature.HighPercent );
            audit.SetPropertyValue( Audit.Percent, actualPercent );

            float result = 1f;
            if( histogram != null )
            {
                // Find the 'actual min' distance on the histogram, to be compared with the 'percent-based min' distance to determine acceptance or rejection.
                int lowDist = bitmap.Width * bitmap.Height * feature.LowPercent / 100;              // number of pixels to reject
                // Example: for a 100 x 100 bitmap with LowPercent 20, lowDist is 10000 * 20 / 100
                // = 2000 and minPixels is (2000 + 50) / 100 = 20, rounded to the nearest pixel.
                int minPixels = ( lowDist + 50 ) / 100;                                             // find 1% of lowDist
                int pixelsCounted = 0;
                int actualMin;
                // Walks the bins upward until the running count reaches minPixels; if it never
                // does, actualMin ends at 256.
                for( actualMin = 0; actualMin <= 255; actualMin++ )
                {
                    pixelsCounted += histogram[actualMin];
                    if( pixelsCounted >= minPixels )
                        break;
                }
                audit.SetPropertyValue( Audit.MinDistance, actualMin );

                // Find 'actual low percent' distance.
                pixelsCounted = 0;
                int actualLowPercent;
                // Repeats the upward walk with lowDist as the target, giving the bin at which
                // LowPercent of all pixels has been counted, or 256 if that count is never
                // reached.
                for( actualLowPercent = 0; actualLowPercent <= 255; actualLowPercent++ )
                {
                    pixelsCounted += histogram[actualLowPercent];
                    if( pixelsCounted >= lowDist )
                        break;
                }
                audit.SetPropertyValue( Audit.LowPercentDistance, actualLowPercent );

                // Find the 'actual max' distance.
                int highDist = bitmap.Width * bitmap.Height * feature.HighPercent / 100;            // number of pixels to reject
                // With HighPercent 80 on the same bitmap, highDist is 8000 and maxPixels is 80.
                int maxPixels = ( highDist + 50 ) / 100;                                            // find 1% of highDist
                pixelsCounted = 0;
                int actualMax;
                // This walk runs downward from bin 255, so actualMax is the bin where the top
                // maxPixels pixels are reached, or -1 if they never are.
                for( actualMax = 255; actualMax >= 0; actualMax-- )
                {
                    pixelsCounted += histogram[actualMax];
                    if( pixelsCounted >= maxPixels )
                        break;
                }
                audit.SetPropertyValue( Audit.MaxDistance, actualMax );

                // Find the 'actual high percent' distance.
                pixelsCounted = 0;
                int actualHighPercent;
                // Counts upward from bin 0, like the low-percent search, to the bin where highDist
                // pixels have accumulated.
                for( actualHighPercent = 0; actualHighPercent <= 255; actualHighPercent++ )
                {
                    pixelsCounted += histogram[actualHighPercent];
                    if( pixelsCounted >= highDist )
                        break;
                }
                audit.SetPropertyValue( Audit.HighPercentDistance, actualHighPercent );

                Common.Log.Debug( "CIE76: min value = {0}, low percent value = {1}, high percent value = {2}, CIE76: max value = {3}",
                    actualMin, actualLowPercent, actualHighPercent, actualMax );

                // Below the range, the score is the threshold's position between actualMin and
                // actualLowPercent. It is 0 when the threshold is at or below actualMin, or when
                // that span is empty or reversed.
                if( actualPercent < feature.LowPercent )
                {
                    if( actualMin >= feature.ClrDifInfo.Threshold || actualMin >= actualLowPercent )
                    {
                        result = 0f;
                    }
                    else
                    {
                        // Example: Threshold 40, actualMin 10 and actualLowPercent 70 give 30 / 60
                        // = 0.5.
                        result = (float)( feature.ClrDifInfo.Threshold - actualMin ) / (float)( actualLowPercent - actualMin );
                    }
                }
                else if( actualPercent > feature.HighPercent )
                {
                    // Above the range, the score is the threshold's distance below actualMax
                    // relative to the span from actualHighPercent to actualMax. It is 0 when the
                    // threshold is at or above actualMax, or when that span is not positive.
                    if( feature.ClrDifInfo.Threshold >= actualMax || actualHighPercent >= actualMax )
                    {
                        result = 0f;
                    }
                    else
                    {
                        // Example: actualMax 200, Threshold 150 and actualHighPercent 100 give 50
                        // / 100 = 0.5.
                        result = (float)( actualMax - feature.ClrDifInfo.Threshold ) / (float)( actualMax - actualHighPercent );
                    }
                }
            }

            Common.Log.Internal( "CIE76: Feature {0}, result = {1:F}", feature.Description, result );

            return result;
        }

        // count the amount of matching pixels for the given region
        private static float CalcBasePercent( CIE76ColorDifferenceInfo clrDifInfo, Bitmap bitmap, ref int[] histogram )
        {
            // Returns the percentage of the input bitmap's pixels whose color-difference output is
            // nonzero, and sets histogram to the histogram produced by that run.
            Bitmap tempBitmap = null;
            FastBitmap tempFastBitmap = null;
            int matchingPixels = 0;
            try
            {
                // When a mask is applied, the mask is dropped and the inversion is reversed, since the mask does not invert.
                CIE76ColorDifferenceInfo tempClrDifInfo = (CIE76ColorDifferenceInfo)clrDifInfo.Clone();
                // Working on the clone leaves the caller's settings unchanged.
                if ( tempClrDifInfo.ApplyMask )
                {
                    tempClrDifInfo.ApplyMask   = false;
                    tempClrDifInfo.Invert = !clrDifInfo.Invert;
                }

                CIE76ColorDifference clrDif = new CIE76ColorDifference();

                // Execute returns a new bitmap that this method disposes in the finally block,
                // along with its FastBitmap wrapper.
                tempBitmap = clrDif.Execute( tempClrDifInfo, bitmap );

                tempFastBitmap = new FastBitmap( tempBitmap );
                int[] counts = new int[ 1 ];
                // Counts the 8-bit single-channel pixels with values from 1 to 255, which is every
                // nonzero output pixel.
                Ipp.ippiCountInRange_8u_C1R(
                      tempFastBitmap.Bits.Scan0
                    , tempFastBitmap.Bits.Stride
                    , tempFastBitmap.Size
                    , counts
                    , (byte)1
                    , (byte)255 );
                matchingPixels = counts[ 0 ];
                histogram = clrDif.Histogram;
            }
            finally
            {
                if( tempBitmap != null )
                    tempBitmap.Dispose();

                if( tempFastBitmap != null )
                    tempFastBitmap.Dispose();
            }

            // The denominator is the input bitmap's area, so 2500 matching pixels out of 10000
            // give 25; a zero-area bitmap gives NaN.
            int totalPixels = bitmap.Width * bitmap.Height;

            return ( 100f * matchingPixels ) / totalPixels;
        }
    }
}
