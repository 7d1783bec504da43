using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;

using CaldaVel.Common;
using CaldaVel.MiteTia.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Imaging.ImageOperations;
using CaldaVel.Common.Imaging.Intel;
using ImageOp = CaldaVel.Common.Imaging.ImageOp;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// A Color Check algorithm.
    /// <p>
    /// Creates a binary image that has 1 for any color pixel, or 0 for black
    /// pixel.
    /// </p>
    /// This class is made internal for now.
    /// </summary>
    internal sealed class ColorCheck
    {
        /// <summary>
        /// Floor for a lightness threshold computed from the histogram.
        /// </summary>
        private const int MinimumLightnessThreshold = 5;
        /// <summary>
        /// Hue bands on a 0-255 scale, used as [min, max). Red wraps, covering 235-255 and 0-20.
        /// Bins 21, 64, 106, 149, 192 and 234 fall in no band.
        /// </summary>
        private const int RedMinimum = 235;
        private const int RedMaximum = 21;
        private const int YellowMinimum = 22;
        private const int YellowMaximum = 64;
        private const int GreenMinimum = 65;
        private const int GreenMaximum = 106;
        private const int CyanMinimum = 107;
        private const int CyanMaximum = 149;
        private const int BlueMinimum = 150;
        private const int BlueMaximum = 192;
        private const int MagentaMinimum = 193;
        private const int MagentaMaximum = 234;

        /// <summary>
        /// Constructor
        /// </summary>
        public ColorCheck()
        {
        }

        /// <summary>
        /// Gets the minimum Hue value. Obsoleted.
        /// </summary>
        /// <param name="index">index to get</param>
        /// <returns>minimum hue</returns>
        public static int GetMinimumHue(int index)
        {
            // Index order is red, green, blue, cyan, magenta, yellow, matching the
            // hueStrengthPercent slots. Any other index returns 0.
            int value = 0;

            switch(index)
            {
                case 0:
                    value = ColorCheck.RedMinimum;
                    break;
                case 1:
                    value = ColorCheck.GreenMinimum;
                    break;
                case 2:
                    value = ColorCheck.BlueMinimum;
                    break;
                case 3:
                    value = ColorCheck.CyanMinimum;
                    break;
                case 4:
                    value = ColorCheck.MagentaMinimum;
                    break;
                case 5:
                    value = ColorCheck.YellowMinimum;
                    break;
                default:
                    break;
            }

            return(value);
        }

        /// <summary>
        /// Gets the maximum Hue value. Obsoleted.
        /// </summary>
        /// <param name="index">index to get</param>
        /// <returns>maximum hue</returns>
        public static int GetMaximumHue(int index)
        {
            int value = 0;

            switch(index)
            {
                case 0:
                    value = ColorCheck.RedMaximum;
                    break;
                case 1:
                    value = ColorCheck.GreenMaximum;
                    break;
                case 2:
                    value = ColorCheck.BlueMaximum;
                    break;
                case 3:
                    value = ColorCheck.CyanMaximum;
                    break;
                case 4:
                    value = ColorCheck.MagentaMaximum;
                    break;
                case 5:
                    value = ColorCheck.YellowMaximum;
                    break;
                default:
                    break;
            }

            return(value);
        }

        /// <summary>
        /// Gets the name for the Hue index.
        /// </summary>
        /// <param name="index">index into name array</param>
        /// <returns>color name or Unknown if index bad</returns>
        public static string GetHueName(int index)
        {
            // Uses the same index order as GetMinimumHue and GetMaximumHue.
            string name = "Unknown";

            switch(index)
            {
                case 0:
                    name = "Red";
                    break;
                case 1:
                    name = "Green";
                    break;
                case 2:
                    name = "Blue";
                    break;
                case 3:
                    name = "Cyan";
                    break;
                case 4:
                    name = "Magenta";
                    break;
                case 5:
                    name = "Yellow";
                    break;
                default:
                    break;
            }

            return(name);
        }

        /// <summary>
        ///  Pick Out hues
        /// </summary>
        /// <param name="center">center of range in hue angle units (0-239)</param>
        /// <param name="rangeInPercent">range +-percent</param>
        /// <returns>minimum hue</returns>
        private static int GetMinimumHue(Hue center, int rangeInPercent)
        {
            // Integer arithmetic, so 6 percent gives 256 * 6 / 100 = 15. Center 10 gives -5, which
            // returns 256 - 15 = 241, not 251.
            int hueRange = 256 * rangeInPercent / 100;
            int hueMin   = (int)center - hueRange;

            return(hueMin >= 0 ? hueMin : (256 - hueRange));
        }

        /// <summary>
        /// Pick Out hues
        /// </summary>
        /// <param name="center">center of range in hue angle units (0-239)</param>
        /// <param name="rangeInPercent">range +-percent</param>
        /// <returns>maximum hue</returns>
        private static int GetMaximumHue(Hue center, int rangeInPercent)
        {
            int hueRange = 256 * rangeInPercent / 100;
            int hueMax   = (int)center + hueRange;

            // An overflow returns the bare range. For example, center 250 at 6 percent gives 265,
            // which returns 15.
            return(hueMax <= 255 ? hueMax : hueRange);
        }

        /// <summary>
        /// Gets the pixel count. This method accounts for the quirk that exists for the
        /// color Red. Red wraps around the 0/256 mark. That is, a +-6 percent offset around Red
        /// has a low hue of 235 and a high hue of 21.
        /// </summary>
        /// <param name="hlsHistogram">hue histogram</param>
        /// <param name="center">center of range in hue angle units (0-239)</param>
        /// <param name="rangeInPercent">range +- percent</param>
        /// <param name="undefinedHueCount">number of pixels where no hue could be found and no saturation</param>
        /// <returns>pixel count in hue range</returns>
        private static int GetPixelCount(int[][] hlsHistogram, Hue center, int rangeInPercent, int undefinedHueCount)
        {
            int hueMin    = ColorCheck.GetMinimumHue(center, rangeInPercent); 
            int hueMax    = ColorCheck.GetMaximumHue(center, rangeInPercent);
            int pixelSum = 0;

            // Min below max sums [min, max). Otherwise the range wraps past 255. Equal values sum
            // all 256 bins.
            if (hueMin < hueMax)
            {
                for (int i = hueMin; i < hueMax; i++)
                {
                    pixelSum += hlsHistogram[0][i];
                }
            }
            else
            {
                for(int i = hueMin; i < 256; i++)
                {
                    pixelSum += hlsHistogram[0][i];
                }

                for(int i = 0; i < hueMax; i++)
                {
                    pixelSum += hlsHistogram[0][i];
                }

                // Subtract the undefined hue pixel sum.
                pixelSum -= undefinedHueCount;
            }

            return pixelSum;
        }

        
        /// <summary>
        /// Gets the pixel count. This method accounts for color overlap. Such as Red
        /// begin to surround the zero/256 mark. That is if the specification exceeds
        /// either bound the low (or high) value exceds the high (or low) value.
        /// One such quirk exists with the color Red. The other curiosity is with the
        /// spectrum colors Red -> Orange -> Yellow -> Green -> Blue -> Indigo -> Violet.
        /// Violet actually has two peaks if Red + Saturation
        /// </summary>
        /// <param name="hlsHistogram">hue histogram</param>
        /// <param name="minimumHue">minimum hue exclusive 0 - 255</param>
        /// <param name="maximumHue">maximumHue hue exclusive 0 - 255</param>
        /// <param name="undefinedHueCount">number of pixels where no hue could be found and no saturation</param>
        /// <returns>pixel count in hue range</returns>
        private static int GetPixelCount(int[][] hlsHistogram, int minimumHue, int maximumHue, int undefinedHueCount)
        {
            // Bin 0 is summed only in the wrapping branch, so the undefined-hue pixels, which sit
            // in bin 0, are subtracted only there.
            int pixelSum = 0;

            if (minimumHue < maximumHue)
            {
                for (int i = minimumHue; i < maximumHue; i++)
                {
                    pixelSum += hlsHistogram[0][i];
                }
            }
            else
            {
                for(int i = minimumHue; i < 256; i++)
                {
                    pixelSum += hlsHistogram[0][i];
                }

                for(int i = 0; i < maximumHue; i++)
                {
                    pixelSum += hlsHistogram[0][i];
                }

                // Subtract the undefined hue pixel sum.
                pixelSum -= undefinedHueCount;
            }

            return pixelSum;
        }

        /// <summary>
        /// Executes a 100% RGBCMY % report based off of a basic Hue Algorithm.
        /// </summary>
        /// <param name="rgbBitmap">rgb bitmap to process</param>
        /// <param name="hueStrengthPercent">percent of color per bin Red, Green, Blue, Cyan, Magenta, Yellow</param>
        /// <param name="lightnessThreshold">calculated threshold or ignore passed value</param>
        /// <param name="fullBins">indicate overlapping bins are used</param>
        public static void Execute(Bitmap rgbBitmap, ref double[] hueStrengthPercent, int lightnessThreshold, bool fullBins)
        {
            if (rgbBitmap == null)
            {
                return;
            }

            Bitmap     hlsBitmap           = null;
            int[][]    hlsHistogram        = null;
            // The percentage denominator includes every pixel, dark and undefined ones too.
            int        totalPixels         = (rgbBitmap.Width * rgbBitmap.Height);
            Bitmap     lumBitmap           = null;
            Bitmap     hueBitmap           = null;
            Bitmap     satBitmap           = null;
            int        lhs                 = 0;
            int        rhs                 = 0;
            int        undefinedHueCount   = 0;

            // Convert RGB to HLS
            ImageOp.BgrToHls.Execute(rgbBitmap, Rectangle.Empty, ref hlsBitmap, Rectangle.Empty);
            // Throws here, unlike the null bitmap above, which returns with no result.
            if (hlsBitmap == null)
            {
                throw new CaldaVelException("Could not convert RGB to HLS.");
            }

            // Convert HLS bitmap to three planes
            ConvertPixelsToPlanes convertToPlanes = new ConvertPixelsToPlanes();
            // Only the HLS bitmap is disposed here. The three planes belong to this method and are
            // disposed at the end.
            using (hlsBitmap)
            {
                convertToPlanes.Execute(hlsBitmap);
            }
            // Plane order follows HLS: lightness, then hue, then saturation.
            lumBitmap = convertToPlanes.Plane1Bmp;
            hueBitmap = convertToPlanes.Plane2Bmp;
            satBitmap = convertToPlanes.Plane3Bmp;

            // Threshold on Lumination > ColorCheck.LightnessThreshold.
            ImageOp.Histogram.Execute(hueBitmap, Rectangle.Empty, ref hlsHistogram);
            // A negative threshold asks for one computed from the histogram, raised to at least
            // MinimumLightnessThreshold.
            if(lightnessThreshold < 0)
            {
                lightnessThreshold = ImageOp.Util.HistIterThreshold(hlsHistogram[0]);
                if (lightnessThreshold < MinimumLightnessThreshold)
                {
                    lightnessThreshold = MinimumLightnessThreshold;
                }
            }
            Log.Debug("lightness threshold = [{0}]", lightnessThreshold);

            // Pixels below the threshold become 0 and pixels above become 255. A pixel equal to it
            // keeps its value. The int is cast to byte, so it should lie in 0-255.
            IppNET.ThresholdLTValGTVal(hueBitmap, Rectangle.Empty, (byte)lightnessThreshold, (byte)0, (byte)(lightnessThreshold), (byte)255);

            // Mark any pixel where no hue could be found, but saturation or light is there.

            // 1. Count number of 0 hue pixels.
            ImageOp.Histogram.Execute(lumBitmap, Rectangle.Empty, ref hlsHistogram);
            // Zero-valued pixels counted before masking.
            lhs = hlsHistogram[0][0];

            // 2. And hue and luminence planes.
            ImageOp.And.Execute(hueBitmap, Rectangle.Empty, ref lumBitmap, Rectangle.Empty);

            // 3. Subtract number of hue zero from number of undefined pixels.
            ImageOp.Histogram.Execute(lumBitmap, Rectangle.Empty, ref hlsHistogram);
            rhs = hlsHistogram[0][0];
            // Pixels zeroed only by the mask. For example, 1,000 zeros before and 1,400 after give
            // 400. The histogram now describes the masked plane that the band sums read.
            undefinedHueCount = rhs - lhs;

            if (fullBins)
            {
                // Calculate % of color occurance: RGBCMY
                hueStrengthPercent[0] = (ColorCheck.GetPixelCount(hlsHistogram, RedMinimum,     RedMaximum,     undefinedHueCount) * 100.0 / totalPixels); 
                // Percent of all pixels, so 300 of 10,000 gives 3.0. The array must already hold
                // at least six slots; it is written, not allocated.
                hueStrengthPercent[1] = (ColorCheck.GetPixelCount(hlsHistogram, GreenMinimum,   GreenMaximum,   undefinedHueCount) * 100.0 / totalPixels);
                hueStrengthPercent[2] = (ColorCheck.GetPixelCount(hlsHistogram, BlueMinimum,    BlueMaximum,    undefinedHueCount) * 100.0 / totalPixels);
                hueStrengthPercent[3] = (ColorCheck.GetPixelCount(hlsHistogram, CyanMinimum,    CyanMaximum,    undefinedHueCount) * 100.0 / totalPixels);
                hueStrengthPercent[4] = (ColorCheck.GetPixelCount(hlsHistogram, MagentaMinimum, MagentaMaximum, undefinedHueCount) * 100.0 / totalPixels);
                hueStrengthPercent[5] = (ColorCheck.GetPixelCount(hlsHistogram, YellowMinimum,  YellowMaximum,  undefinedHueCount) * 100.0 / totalPixels);
            }
            else
            {
                // Calculate % of color occurance: RGBCMY
                hueStrengthPercent[0] = (ColorCheck.GetPixelCount(hlsHistogram, Hue.Red,     6, undefinedHueCount) * 100.0 / totalPixels);
                // Each band is a fixed 6 percent around its Hue center.
                hueStrengthPercent[1] = (ColorCheck.GetPixelCount(hlsHistogram, Hue.Green,   6, undefinedHueCount) * 100.0 / totalPixels);
                hueStrengthPercent[2] = (ColorCheck.GetPixelCount(hlsHistogram, Hue.Blue,    6, undefinedHueCount) * 100.0 / totalPixels);
                hueStrengthPercent[3] = (ColorCheck.GetPixelCount(hlsHistogram, Hue.Cyan,    6, undefinedHueCount) * 100.0 / totalPixels);
                hueStrengthPercent[4] = (ColorCheck.GetPixelCount(hlsHistogram, Hue.Magenta, 6, undefinedHueCount) * 100.0 / totalPixels);
                hueStrengthPercent[5] = (ColorCheck.GetPixelCount(hlsHistogram, Hue.Yellow,  6, undefinedHueCount) * 100.0 / totalPixels);
            }

            // Cleanup
            lumBitmap.Dispose();
            // Reached only on a normal exit.
            hueBitmap.Dispose();
            satBitmap.Dispose();
        }


        /// <summary>
        /// Executes the 100% RGBCMY % report based off of customer supplied hue ranges.
        /// </summary>
        /// <param name="rgbBitmap">rgb source bitmap</param>
        /// <param name="processedBitmap">processed 8 bit image 0=replace & 255=with</param>
        /// <param name="histogram">image histogram</param>
        /// <param name="info">color check info</param>
        public static void Execute(Bitmap rgbBitmap, ref Bitmap processedBitmap, ref int[] histogram, ColorPresenceCheckInfo info)
        {
            // Accepts only 24bpp RGB. Any other format logs and returns, leaving processedBitmap
            // and histogram as they were.
            Bitmap     hlsBitmap           = null;
            int[][]    hlsHistogram        = null;
            Bitmap     lumBitmap           = null;
            Bitmap     hueBitmap           = null;
            Bitmap     satBitmap           = null;

            if (rgbBitmap == null)
            {
                return;
            }

            if (rgbBitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb) // 3xByte
            {
                Log.Error("ColorCheck.Execute: Invalid format - {0}", rgbBitmap.PixelFormat);
                return;
            }

            // Convert RGB to HLS
            ImageOp.BgrToHls.Execute(rgbBitmap, Rectangle.Empty, ref hlsBitmap, Rectangle.Empty);
            if (hlsBitmap == null)
            {
                throw new CaldaVelException("Could not convert RGB to HLS.");
            }

            // Convert HLS bitmap to three planes
            ConvertPixelsToPlanes convertToPlanes = new ConvertPixelsToPlanes();
            using (hlsBitmap)
            {
                convertToPlanes.Execute(hlsBitmap);
            }
            lumBitmap = convertToPlanes.Plane1Bmp;
            hueBitmap = convertToPlanes.Plane2Bmp;
            satBitmap = convertToPlanes.Plane3Bmp;

            // Get the base threshold values. Lightness and saturation may be specified.
            // If not, the lightness histograms is used to calculate them.
            // Threshold on Lumination > ColorCheck.LightnessThreshold.
            int lightnessThreshold = info.LightnessThreshold;
            int saturationThreshold = info.SaturationThreshold;

            ImageOp.Histogram.Execute(hueBitmap, Rectangle.Empty, ref hlsHistogram);

            if (lightnessThreshold < 0)
            {
                lightnessThreshold = ImageOp.Util.HistIterThreshold(hlsHistogram[0]);
                if (lightnessThreshold < MinimumLightnessThreshold)
                {
                    lightnessThreshold = MinimumLightnessThreshold;
                }
            }

            Log.Internal("LightnessThreshold=[{0}] SaturationThreshold=[{1}]", lightnessThreshold, saturationThreshold);

            IppNET.ThresholdLTValGTVal(hueBitmap, Rectangle.Empty, (byte)lightnessThreshold, (byte)0, (byte)(lightnessThreshold), (byte)255);
            // The saturation threshold is used as given, with no automatic value. Values outside
            // 0-255 wrap when cast to byte.
            IppNET.ThresholdLTValGTVal(satBitmap, Rectangle.Empty, (byte)saturationThreshold, (byte)0, (byte)(saturationThreshold), (byte)255);

            // Mark any pixel where no hue could be found, but saturation or light is there.

            // 1. Take the histogram of the luminance plane.
            ImageOp.Histogram.Execute(lumBitmap, Rectangle.Empty, ref hlsHistogram);

            // 2. And Hue/Saturation planes.
            ImageOp.And.Execute(hueBitmap, Rectangle.Empty, ref satBitmap, Rectangle.Empty);

            // 3. And Hue/Luminence planes.
            ImageOp.And.Execute(satBitmap, Rectangle.Empty, ref lumBitmap, Rectangle.Empty);

            // 4. Histogram of the combined planes.
            ImageOp.Histogram.Execute(lumBitmap, Rectangle.Empty, ref hlsHistogram);

            // Remove the rejected pixels from the histogram.
            int[][] undefHisto = null;
            ImageOp.Histogram.Execute(satBitmap, Rectangle.Empty, ref undefHisto);
            // Pixels rejected by the combined mask all land in bin 0, so removing them keeps bin 0
            // to real zero values.
            int undefData = undefHisto[0][0]; // count of rejected counts (where lum = 0!!!!)
            hlsHistogram[0][0] -= undefData;

            // NOW bump the histogram using a numerical smoothing technique to simulate a convolution.
            for (int i = 0; i < info.SmoothingIterations; i++)
            {
                // Runs SmoothingIterations times; zero or negative skips smoothing.
                hlsHistogram[0] = PeakFinder.SmoothHistogram(hlsHistogram[0], 5, true);
            }

            // Now "and" out the saturated lumination value with the hue to produce the 
            // number of "color pixels". Put this in the processedBitmap
            ImageOp.And.Execute(satBitmap, Rectangle.Empty, ref hueBitmap, Rectangle.Empty);
            // The gray mask is copied to three channels and ANDed with the source, so any pixel
            // zeroed in the mask comes out black.
            new GrayToRGB().Execute(hueBitmap, ref processedBitmap);
            ImageOp.And.Execute(rgbBitmap, Rectangle.Empty, ref processedBitmap, Rectangle.Empty);

            // Cleanup
            hueBitmap.Dispose();
            satBitmap.Dispose();
            lumBitmap.Dispose();

            // Assigned last, so every early return leaves the caller's histogram untouched.
            histogram = hlsHistogram[0];
        }

        /// <summary>
        /// Analyzes the color check results using an essentially 100%/100% RGBCMY alogirthm.
        /// </summary>
        /// <param name="info">ColorPresenceCheckInfo</param>
        /// <param name="hueStrengthPercent">number of pixels fro corresponding color variable</param>
        /// <param name="resultMap">result mapping</param>
        /// <returns>Results as a list</returns>
        public static ArrayList Analyze(ColorPresenceCheckInfo info, int[] hueStrengthPercent, ResultMap resultMap)
        {
            // Only indices with a nonzero threshold add a result, so list positions shift when one
            // is skipped. The threshold arrays must be at least as long as hueStrengthPercent.
            ArrayList list = new ArrayList();

            for (int i = 0; i < hueStrengthPercent.Length; i++)
            {
                // Ignore color results where there isn't a corresponding threshold setting.
                // Obsoleted: We need to still use this because by default certain colors are checked.
                if (info.LowThresholdPercent[i] == 0 && info.HighThresholdPercent[i] == 0)
                {
                    Log.Internal("ColorCheck v2: RGBCMY[{0}]={1} threshold ({2},{3}) ignored", i, hueStrengthPercent[i], info.LowThresholdPercent[i], info.HighThresholdPercent[i]);
                    continue;
                }

                // Set the thresholds.
                resultMap.LowThreshold  = (float)info.LowThresholdPercent[i];
                // Overwrites the shared ResultMap, which keeps the last thresholds used after the
                // call.
                resultMap.HighThreshold = (float)info.HighThresholdPercent[i];

                // Calculate the score.
                float result = resultMap.CalculateValue((float)hueStrengthPercent[i]);
                Log.Internal("ColorCheck v2: RGBCMY[{0}]={1} threshold ({2},{3})={4}", i, hueStrengthPercent[i], info.LowThresholdPercent[i], info.HighThresholdPercent[i], result);
                list.Add(result);
            }

            return(list);
        }

        /// <summary>
        /// Analyzes the color check results using customer supplied hue bands.
        /// </summary>
        /// <param name="info">ColorPresenceCheckInfo</param>
        /// <param name="histogram">hue histogram</param>
        /// <param name="totalPixels">total number of pixels in color check</param>
        /// <param name="resultMap">result mapping</param>
        /// <param name="percentage">percentage of the last evaluated hue band</param>
        /// <returns>Results as a list</returns>
        public static ArrayList Analyze(ColorPresenceCheckInfo info, int[] histogram, int totalPixels, ResultMap resultMap, out double percentage)
        {
            ArrayList list = new ArrayList();
            // Stays 0 when every feature is skipped; otherwise it holds the last evaluated
            // feature's percentage.
            percentage = 0.0;

            foreach (ColorFeature feature in info.ColorFeatures)
            {
                // Ignore color results where there isn't a corresponding threshold setting.
                // Obsoleted: We need to still use this because by default certain colors are checked.
                if (feature.LowThresholdPercent == 0 && feature.HighThresholdPercent == 0)
                {
                    Log.Internal("ColorCheck v3 hue=({0},{1}) threshold=({2},{3}) ignored", feature.LowHue, feature.HighHue, feature.LowThresholdPercent, feature.HighThresholdPercent);
                    continue;
                }

                // Sum the histogram based on the range.
                int pixelCount = feature.GetPixelCount(histogram);

                // Set the thresholds.
                resultMap.LowThreshold  = (float)feature.LowThresholdPercent;
                resultMap.HighThreshold = (float)feature.HighThresholdPercent;

                // Calculate the score.
                float thisMatch = (((float)pixelCount * 100)/(float)totalPixels);
                // Float division, so 250 of 10,000 pixels gives 2.5. A zero totalPixels gives
                // infinity, or NaN when pixelCount is also zero.
                percentage = thisMatch;

                float result = resultMap.CalculateValue(thisMatch);
                Log.Internal("ColorCheck v3 hue=({0},{1}) threshold=({2},{3}) {4}% result={5}", feature.LowHue, feature.HighHue, feature.LowThresholdPercent, feature.HighThresholdPercent, thisMatch, result);
                list.Add(result);
            }

            return(list);
        }


    } // End of class ColorCheck
} // End of namespace CaldaVel.MiteTia.Platform.Engine
