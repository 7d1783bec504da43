/*
 * Decides whether ink has vanished from a region by measuring how much of its image falls below a
 * darkness level. Authenticate builds a B900InkCheckInfo from the processor settings and finds the
 * region named by Region2. It needs an active capture profile and an image under that lighting,
 * and works on a copy of the region bitmap. It then runs one of two measures: InfraredOnlyInkCheck
 * counts dark pixels in that copy alone, while InkCheck compares it with a second region's
 * thresholded clip. The integer percent goes through ConvertResult, and the fractional percentage
 * feeds the chi-squared scorer for both Z scores. A missing region or image marks the
 * authentication Skipped and returns early.
 */
namespace CaldaVel.MiteTia.Platform.Engine
{
    using System;
    using System.Drawing;
    using System.Reflection;
    using CaldaVel.Common;
    using CaldaVel.Common.Imaging;
    using CaldaVel.Common.Imaging.ImageOp;
    using CaldaVel.MiteTia.Common;
    using CaldaVel.MiteTia.DocumentAudit;
    using CaldaVel.MiteTia.DocumentLibrary;

    /// <summary>
    /// This class analyzes an IR and UV image to confirm an absence of
    /// disappearing ink.
    /// </summary>
    [Obfuscation(Exclude = true)]
    sealed class B900InkCheck : Authenticator
    {
        public B900InkCheck(ISettingCollection settings)
            : base(settings)
        { }

        public override void Authenticate(IDocument document, DocumentAuthentication docAuth, IAuditEntry audit)
        {
            DocumentImage img = null;
            Single result = 0f;

            // Settings come from the library authentication's processor, not from the constructor,
            // so each call reads the current configuration and falls back to the info class
            // defaults for missing keys.
            B900InkCheckInfo info = new B900InkCheckInfo(docAuth.LibraryAuthentication.Processor.Settings);

            // Record threshold values to audit
            audit.SetPropertyValue(Audit.Threshold, info.ThresholdPercent);
            audit.SetPropertyValue(Audit.HighThreshold, info.HighThresholdPercent);

            // The region named by info.Region2 supplies the tested bitmap in both modes and the
            // horizontal resolution used for scoring.
            DocumentRegion region1 = document.GetRegion(info.Region2);

            // Return if either of the input regions are missing.
            if (region1 == null)
            {
                docAuth.Skipped = true;
                return;
            }

            CaptureProfile profile1 = region1.LibraryRegion.CaptureProfile;
            // An inactive profile leaves img null, which skips the test. img is only a presence
            // check here, because the pixels come from region1.Bitmap.
            if (profile1.Active)
            {
                img = document.GetImage(document.CurrentSide, new DocumentLighting(profile1.LightSpectrum, profile1.LightAxis));
            }

            if (img == null)
            {
                docAuth.Skipped = true;
                return;
            }

            Log.Debug("B900 Ink Check: Performing test on region '{0}'", region1 == null ? "" : region1.Name);

            // A clone is processed and disposed, so region1.Bitmap stays intact for the resolution
            // read when the Z scores are computed.
            Bitmap bmp2 = (Bitmap)region1.Bitmap.Clone();

            if (info.ApplyImageProcesses)
            {
                bmp2 = ImageExtractor.ProcessImageClip(document, bmp2, region1.LibraryRegion.ImageProcesses);
            }

            // The using block disposes the working bitmap on every exit, including the early
            // returns taken when the second region or its image is missing.
            using (bmp2)
            {
                DocumentRegion region2 = null;
                DocumentImage img2 = null;
                double rawPercentage = 0;

                if (info.TestInfraredOnly)
                {
                    audit.SetPropertyValue(Audit.RegionName, region1 == null ? null : region1.Name);
                    // Infrared-only mode reads just this one bitmap and records the fractional
                    // percentage under Audit.Percent.
                    int intResult = InfraredOnlyInkCheck(bmp2, info, out rawPercentage);
                    audit.SetPropertyValue(Audit.Percent, rawPercentage);

                    // Only this branch writes the low and high thresholds into m_ResultMap, and it
                    // does so before calling ConvertResult.
                    m_ResultMap.LowThreshold = info.ThresholdPercent;
                    m_ResultMap.HighThreshold = info.HighThresholdPercent;
                    result = ConvertResult(intResult);
                    Log.Debug("B900 Ink Check: thresh=({0},{1}) result={2}", info.ThresholdPercent, info.HighThresholdPercent, result);
                }
                else
                {
                    // The comparison mode takes a second region from info.Region1; its clip
                    // becomes the tested image (bitmap1) and the working bitmap becomes the
                    // reference (bitmap2).
                    region2 = document.GetRegion(info.Region1);

                    // Return if either of the input regions are missing.
                    if (region2 == null)
                    {
                        docAuth.Skipped = true;
                        return;
                    }

                    CaptureProfile profile2 = region2.LibraryRegion.CaptureProfile;
                    if (profile2.Active)
                    {
                        img2 = document.GetImage(document.CurrentSide, new DocumentLighting(profile2.LightSpectrum, profile2.LightAxis));
                    }

                    if (img2 == null)
                    {
                        docAuth.Skipped = true;
                        return;
                    }

                    audit.SetPropertyValue(Audit.RegionName, region2 == null ? null : region2.Name);
                    // The clip is cut raw from the second region's lighting image at its clip
                    // rectangle, without the region's image processes, and it is disposed as soon
                    // as InkCheck returns.
                    using (Bitmap bmp1 = ImageExtractor.ExtractClipRaw(img2, region2.ClipRectangle))
                    {
                        int intResult = InkCheck(bmp1, bmp2, info, out rawPercentage);
                        // This branch records its percentage under Audit.RawResult rather than
                        // Audit.Percent.
                        audit.SetPropertyValue(Audit.RawResult, rawPercentage);
                        result = ConvertResult(intResult);
                    }
                }

                docAuth.RawResult = result;
                docAuth.Reliability = this.Reliability;
                // Both Z scores use the fractional rawPercentage, not the truncated integer. The
                // second call passes true to get the normalized score.
                docAuth.ZScore = info.Scorer.CalculateZScore(rawPercentage, region1.Bitmap.HorizontalResolution, document.DeviceInfo);
                docAuth.NormalizedZScore = info.Scorer.CalculateZScore(rawPercentage, region1.Bitmap.HorizontalResolution, document.DeviceInfo, true);

                // Regions are added as references only after a result has been produced, so
                // skipped runs reference nothing.
                if (region1 != null)
                {
                    docAuth.References.Add(region1);
                }

                if (region2 != null)
                {
                    docAuth.References.Add(region2);
                }
            }
        }

        /// <summary>
        /// Counts the pixels whose value falls in the histogram bins 0 to Level-1 and returns them
        /// as a share of all pixels. If Normalize is set, the histogram is taken from a
        /// contrast-stretched copy that clips 0.0001 of each tail. A single-channel histogram reads
        /// channel 0, and a multi-channel one reads channel 1.
        /// </summary>
        public static int InfraredOnlyInkCheck(Bitmap bitmap, B900InkCheckInfo info, out double rawPercentage)
        {
            int[][] histogram = null;

            if (info.Normalize)
            {
                Bitmap bitmapOut = null;
                ContrastStretch.Execute(bitmap, System.Drawing.Rectangle.Empty, ref bitmapOut, System.Drawing.Rectangle.Empty, 0.0001F, 0.0001F);
                using (bitmapOut)
                {
                    Histogram.Execute(bitmapOut, System.Drawing.Rectangle.Empty, ref histogram);
                }
            }
            else
            {
                Histogram.Execute(bitmap, System.Drawing.Rectangle.Empty, ref histogram);
            }

            // Count the number of black pixels
            int blackPixels = 0;
            // An empty histogram array matches neither branch and leaves blackPixels at 0.
            if (histogram.Length == 1)
            {
                for (int i = 0; i < info.Level; i++)
                {
                    blackPixels += histogram[0][i];
                }
            }
            else if (histogram.Length > 1)
            {
                Log.Debug("RGB image...using green");
                for (int i = 0; i < info.Level; i++)
                {
                    blackPixels += histogram[1][i]; //only use green
                }
            }

            // Count the total number of pixels
            int pixels = 0;
            pixels = bitmap.Height * bitmap.Width;
            // Calculate the percentage of missing ink
            int percent = 0;
            // Integer division truncates the result. For example, 230 dark pixels in a 100 by 50
            // bitmap give 23000 / 5000 = 4 here, while rawPercentage keeps 4.6.
            percent = blackPixels * 100 / pixels;

            Log.Debug("black pixels = {0}", blackPixels);
            Log.Debug("total pixels = {0}", pixels);
            Log.Debug("percent = {0}", percent);

            rawPercentage = (double)blackPixels / (double)pixels * 100;
            return percent;
        }

        /// <summary>
        /// Compares two images and calculates the percentage of disappeared ink
        /// </summary>
        /// <param name="bitmap1"> The image that is tested; e.g. the temperature sensitive area</param>
        /// <param name="bitmap2"> A reference image; e.g. the same area using a wavelength unaffected by temperature</param>
        /// <param name="info">Information pertaining to the image processing to perform.</param>
        /// <param name="rawPercentage">The return raw percentage value</param>
        public int InkCheck(System.Drawing.Bitmap bitmap1, System.Drawing.Bitmap bitmap2, B900InkCheckInfo info, out double rawPercentage)
        {
            // Convert the bitmap to grayscale using black only; store in bitmap1K
            System.Drawing.Bitmap bitmap1K = null;
            // Converts the tested bitmap to a single K channel and thresholds both images at Level
            // (cast to a byte). It then compares the pixel counts in histogram bins 0 and 255
            // between the two. The summed absolute differences, taken as a share of the pixel
            // count, give the percentage of ink that differs.
            BgrToK.Execute(bitmap1, System.Drawing.Rectangle.Empty, ref bitmap1K, System.Drawing.Rectangle.Empty, true, false);

            // Calculate the histogram of each image based on a threshold
            int[][] histogram1 = null;
            int[][] histogram2 = null;

            System.Drawing.Bitmap threshImage1 = null;
            System.Drawing.Bitmap threshImage2 = null;
            Threshold.Execute(bitmap1K, System.Drawing.Rectangle.Empty, ref threshImage1, System.Drawing.Rectangle.Empty, (Byte)info.Level);
            Threshold.Execute(bitmap2, System.Drawing.Rectangle.Empty, ref threshImage2, System.Drawing.Rectangle.Empty, (Byte)info.Level);
            Histogram.Execute(threshImage1, System.Drawing.Rectangle.Empty, ref histogram1);
            Histogram.Execute(threshImage2, System.Drawing.Rectangle.Empty, ref histogram2);

            // Check the difference in pixels between the two images
            if (threshImage1 != null)
            {
                // Once their histograms exist, the thresholded images are no longer needed, so
                // both are disposed.
                threshImage1.Dispose();
                threshImage1 = null;
            }
            if (threshImage2 != null)
            {
                threshImage2.Dispose();
                threshImage2 = null;
            }
            int difference = 0;

            int verification = 0;
            // A reference histogram with more than one channel is read at channel 1, while the
            // tested histogram is always read at channel 0.
            if (histogram2.Length > 1)
            {   // RGB image
                verification = 1;
            }
            // Example: if the reference has 800 pixels in bin 0 and 4200 in bin 255, and the
            // tested image has 600 and 4400, the difference is 200 + 200 = 400.
            difference += Math.Abs((histogram2[verification][0]) - (histogram1[0][0]));
            difference += Math.Abs((histogram2[verification][255]) - (histogram1[0][255]));
            Log.Debug("difference = {0}", difference);

            // Count the total number of pixels
            int pixels = 0;
            pixels = bitmap1.Height * bitmap2.Width;
            Log.Debug("total pixels = {0}", pixels);
            // Calculate the percentage of missing ink
            int percent = 0;
            // Continuing the example with 5000 pixels, 400 * 100 / 5000 gives 8, and rawPercentage
            // is 8.0. Fractions are truncated only in the returned integer.
            percent = (difference * 100) / pixels;
            Log.Debug("percent = {0}", percent);

            rawPercentage = (double)difference / (double)pixels * 100;
            return percent;
        }
    }

    /// <summary>
    /// Holds the settings for the ink check. Every value except the two regions has a default, and
    /// a null settings collection leaves the regions and the Scorer null.
    /// </summary>
    sealed class B900InkCheckInfo
    {
        private DocumentLibrary.Region m_Region1;
        private DocumentLibrary.Region m_Region2;
        private bool m_TestInfraredOnly = true;
        private int m_ThresholdPercent = 5;
        /// <summary>
        /// Level serves as the count of dark histogram bins in the infrared-only check and as the
        /// byte threshold in InkCheck; the default of 64 treats values 0 to 63 as dark.
        /// </summary>
        private int m_Level = 64;
        private bool m_ApplyImageProcesses = false;
        private int m_HighThresholdPercent = 95;
        private bool m_Normalize = false;

        private ChiSquaredScoringModelCalculator m_Scorer;

        public B900InkCheckInfo(ISettingCollection settings)
        {
            if (settings != null)
            {
                m_Region1 = settings.Get<DocumentLibrary.Region>("region1");
                m_Region2 = settings.Get<DocumentLibrary.Region>("region2");
                m_TestInfraredOnly = settings.Get<bool>("testInfraredOnly", m_TestInfraredOnly);
                m_ThresholdPercent = settings.Get<int>("thresholdPercent", m_ThresholdPercent);
                m_Level = settings.Get<int>("level", m_Level);
                m_ApplyImageProcesses = settings.Get<bool>("applyImageProcesses", m_ApplyImageProcesses);
                m_HighThresholdPercent = settings.Get<int>("highThresholdPercent", m_HighThresholdPercent);
                m_Normalize = settings.Get<bool>("normalize", m_Normalize);
                // The scorer is built from the same settings collection as the check and exists
                // only when settings were given.
                m_Scorer = new ChiSquaredScoringModelCalculator(settings);
            }
        }

        public DocumentLibrary.Region Region1
        {
            get { return m_Region1; }
        }

        public DocumentLibrary.Region Region2
        {
            get { return m_Region2; }
        }

        public bool TestInfraredOnly
        {
            get { return m_TestInfraredOnly; }
        }

        public int ThresholdPercent
        {
            get { return m_ThresholdPercent; }
        }

        public int Level
        {
            get { return m_Level; }
        }

        public bool ApplyImageProcesses
        {
            get { return m_ApplyImageProcesses; }
        }

        public int HighThresholdPercent
        {
            get { return m_HighThresholdPercent; }
        }

        public bool Normalize
        {
            get { return m_Normalize; }
        }

        public ChiSquaredScoringModelCalculator Scorer
        {
            get { return m_Scorer; }
        }
    }
}
