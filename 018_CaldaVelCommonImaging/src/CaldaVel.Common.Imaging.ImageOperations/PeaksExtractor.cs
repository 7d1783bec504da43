/*
 * Finds strong peaks in the frequency spectrum of an 8-bit gray or 24-bit color image. The FFT
 * amplitude is log-transformed, stretched to 8 bits and resized so its longer side equals
 * SmallestTargetDim. Peak candidates are pixels that pass both a comparison with a morphological
 * dilation and a mean-plus-K-times-standard-deviation threshold. The candidate mask is then
 * refined with HitOrMiss and a subtraction, traced into contours, and filtered by CleanUp, which
 * folds everything into the upper half of the spectrum. The rectangles are returned, kept in
 * m_peaks for Peaks and AdjustResolution, and painted as 255 into an optional result sized by
 * GetPeakResultImageSize.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

using CaldaVel.Common.Imaging.ImageOp;
using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOperations
{
    /// <summary>
    /// FFTExtractPeaks operation computes FFT of source image and extracts strong peaks.
    /// </summary>
    public class FFTExtractPeaks : ImageOperationBase
    {
        #region InterestPointExtraction2 Ops
        /// <summary>
        /// Returns the stored list itself rather than a copy, so AdjustResolution and any caller
        /// edits act on the same instance; an empty list is returned only while m_peaks is null.
        /// </summary>
        public List<Rectangle> Peaks
        {
            get
            {
                if (m_peaks != null)
                {
                    return m_peaks;
                }
                else
                {
                    return new List<Rectangle>();
                }
            }
        }
        private List<Rectangle> m_peaks;

        /// <summary>
        /// When true, the FFT runs on one gray channel; when false, a color source is processed per
        /// channel and reduced by a per-pixel maximum.
        /// </summary>
        public bool ConvertColorToGray { get { return m_convertColorToGray; } set { m_convertColorToGray = value; } }

        /// <summary>
        /// K-Value for Thresholdng (default is 0.5). 
        /// </summary>
        public float ThresholdingK { get { return m_thresholdingK; } set { m_thresholdingK = value; } }

        /// <summary>
        /// Set of the local maxima mask. Default is 15.
        /// </summary>
        public int LocalMaximaMaskSet { get { return m_localMaximaMaskSet; } set 
            {
                // Only odd values of at least 1 are stored; 1 itself passes this check. Anything
                // else throws and leaves the previous value unchanged.
                if (value<1 || value % 2 == 0)
                {
                    throw new CaldaVelException("Local maxima mask set has to be >1 and an odd number!");
                }
                m_localMaximaMaskSet = value; 
            } 
        }

        /// <summary>
        /// Size of the local maxima mask. Default is 31.
        /// </summary>
        public int LocalMaximaMaskSize 
        { 
            get { return m_localMaximaMaskSize; } 
            set 
            {
                // Odd sizes keep the mask symmetric around a central anchor; for example, 31 is
                // accepted and 30 throws.
                if (value < 1 || value % 2 == 0)
                {
                    throw new CaldaVelException("Local maxima mask size has to be >0 and an odd number!");
                }
                m_localMaximaMaskSize = value; 
            } 
        }

        /// <summary>
        /// In order to save processing time the image is being rescaled down. If this parameter is not set one the default value of 512 is being
        /// used.
        /// </summary>
        public int SmallestTargetDim 
        { 
            get { return m_smallestTargetDim; } 
            set 
            { 
                // Zero or negative values would give an empty or negative target size for the
                // resize and the result image, so they are rejected here.
                if (value <= 0)
                {
                    throw new CaldaVelException("Please use a meaningful image size!");
                }
                m_smallestTargetDim = value; 
            } 
        }
       
        /// <summary>
        /// Minimum size of the peak (width-height)
        /// </summary>
        public Size MinimumPeakSize { get { return m_minimumPeakSize; } set { m_minimumPeakSize = value; } }

        /// <summary>
        /// The defaults below are the values the parameterless constructor leaves in place.
        /// </summary>
        private bool m_convertColorToGray = true;
        private float m_thresholdingK = 0.5f;
        private int m_localMaximaMaskSize = 31;
        private int m_localMaximaMaskSet = 15;
        private int m_smallestTargetDim = 512; // based on the results of the measured performance
        private Size m_minimumPeakSize = new Size(1, 3);
        #endregion //end of InterestPointExtraction2 Ops

        // default constructor sets default values
        public FFTExtractPeaks()
        {
            m_peaks = new List<Rectangle>();
        }

        /// <summary>
        /// Assigns through the properties, so the mask size, mask set and target dimension are
        /// validated and can throw from the constructor.
        /// </summary>
        public FFTExtractPeaks(bool convertColorToGray,
                               float thresholdingK, int localMaximaMaskSize, int localMaximaMaskSet,
                               int smallestTargetDim, Size minimumPeakSize)
        {
            m_peaks = new List<Rectangle>();
            ConvertColorToGray = convertColorToGray;
            ThresholdingK = thresholdingK;
            LocalMaximaMaskSize = localMaximaMaskSize;
            LocalMaximaMaskSet = localMaximaMaskSet;
            SmallestTargetDim = smallestTargetDim;
            MinimumPeakSize = minimumPeakSize;
        }

        public override ImageOpOperandsType OperandsType { get { return ImageOpOperandsType.Unary; } }

        public override ImageOpResultType ResultType { get { return ImageOpResultType.Image; } }

        public override ImageOpOperationType OperationType { get { return ImageOpOperationType.PixelData; } }

        public override void ExecuteImpl( BitmapData source1, BitmapData source2, Size sourceSize,
                                          Point source1Offset, Point source2Offset,
                                          BitmapData result, Point resultOffset )
        {
            // Replaces the stored peaks on every run, which resets any earlier AdjustResolution
            // shift.
            m_peaks = ExecuteImplStatic( source1, source2, sourceSize, source1Offset, source2Offset,
                                         result, resultOffset, m_convertColorToGray, m_thresholdingK,
                                         m_localMaximaMaskSize, m_localMaximaMaskSet, m_smallestTargetDim,
                                         m_minimumPeakSize);
        }

        public static List<Rectangle> ExecuteImplStatic( BitmapData source1, BitmapData source2, Size sourceSize,
                                                         Point source1Offset, Point source2Offset,
                                                         BitmapData result, Point resultOffset,
                                                         bool convertColorToGray, 
                                                         float thresholdingK, int localMaximaMaskSize, int localMaximaMaskSet,
                                                         int smallestTargetDim, Size minimumPeakSize)
        {
            // Only one source is used; source2 is accepted for the base signature but only its
            // offset is forwarded to the FFT.
            if (source1.PixelFormat != PixelFormat.Format24bppRgb && source1.PixelFormat != PixelFormat.Format8bppIndexed)
            {
                throw new CaldaVelException("Source image must be a color (24-bit) or gray (8-bit) image.");
            }
            // The result image is optional; with null, the peaks are only returned.
            if (result!=null && result.PixelFormat != PixelFormat.Format8bppIndexed)
            {
                throw new CaldaVelException("Result image must be a gray (8-bit) image.");
            }

            #region Prepare FFT and get [(1 + lg(r * f(u, v))] part
            // Rounds each dimension up to a power of two for the FFT buffers, for example 640x480
            // becomes 1024x512.
            int widthExpPower = (int)Math.Ceiling(Math.Log(sourceSize.Width, 2));
            int heightExpPower = (int)Math.Ceiling(Math.Log(sourceSize.Height, 2));

            int newWidth = (int)Math.Pow(2, widthExpPower);
            int newHeight = (int)Math.Pow(2, heightExpPower);

            // The result must match the halved, downscaled spectrum, for example 512x128 for a
            // 640x480 source with the default of 512.
            Size peakImageSize = GetPeakResultImageSize(sourceSize, smallestTargetDim);
            if (result != null && (result.Width != peakImageSize.Width || result.Height != peakImageSize.Height))
            {
                throw new CaldaVelException("Result image not sized correctly! Needs to be set to scaled down size divided in half.");
            }

            Size expandedImageSize = new Size(newWidth, newHeight);

            // Three channels are kept only when a color source is not converted to gray; a gray
            // source always uses one.
            int numberOfChannels = 1;
            if (!convertColorToGray && source1.PixelFormat != PixelFormat.Format8bppIndexed)
            {
                numberOfChannels = 3; // RGB is 3 channels
            }

            // run FFT        
            FastBitmap amplitudeB = new FastBitmap(numberOfChannels * newWidth, newHeight, PixelFormat.Format32bppRgb);
            // The amplitude buffer is numberOfChannels times wider than the padded image, so the
            // channels can sit side by side in one row.
            FFT fftOp = new FFT(convertColorToGray);
            fftOp.Execute(source1, null, sourceSize, source1Offset, source2Offset, amplitudeB.Bits, Point.Empty);

            // This repeats the channel test above, so the reduction runs exactly when a
            // three-channel buffer was allocated.
            if (!convertColorToGray && source1.PixelFormat != PixelFormat.Format8bppIndexed)
            {
                // Get Maximum value from three channels -> Reduce
                amplitudeB = ReduceMultiToSingleChannel(amplitudeB, expandedImageSize);
            }

            // Computes the natural logarithm of each element
            FastBitmap logResult = new FastBitmap(newWidth, newHeight, PixelFormat.Format32bppRgb);
            // Takes the natural logarithm of the 32-bit amplitude values, which compresses the
            // very large low-frequency terms relative to the rest.
            Arith1 arith1 = new Arith1(Intel.Ipp.Arith1Oper.Ln);
            arith1.Execute(amplitudeB, ref logResult);
            amplitudeB.Dispose();

            // The minimum and maximum of the log image set the range that Scale32f maps into the
            // 8-bit scaledResult.
            MinMax minMax = new MinMax();
            minMax.Execute(logResult);
            float minVal = minMax.MinValFloat;
            float maxVal = minMax.MaxValFloat;

            FastBitmap scaledResult = new FastBitmap(logResult.Width, logResult.Height, PixelFormat.Format8bppIndexed);
            Scale32f scale = new Scale32f(minVal, maxVal);
            scale.Execute(logResult, ref scaledResult);
            logResult.Dispose();
            #endregion //===== Prepare FFT and get [(1 + lg(r * f(u, v))] part

            #region Get border sizes
            int borderWidth;
            int borderHeight;

            // estimate adaptively the size of the image for peak calculation based on the smallest (shortest) image dimension
            double imageRatio = (double)(scaledResult.Width) / (double)(scaledResult.Height);
            double resizeRatio;
            // The longer side becomes smallestTargetDim and the shorter side keeps the aspect
            // ratio; 1024x512 with 512 gives 512x256 and a resizeRatio of 0.5.
            if (imageRatio > 1)
            {
                // width is the larger dimension
                borderWidth = smallestTargetDim;
                borderHeight = (int)Math.Ceiling(smallestTargetDim / imageRatio);
                resizeRatio = (double)(borderWidth) / (double)scaledResult.Width;
            }
            else if (imageRatio < 1)
            {
                // height is the larger dimension
                borderHeight = smallestTargetDim;
                // For a tall spectrum such as 512x1024, the width becomes ceil(512 * 0.5) = 256.
                borderWidth = (int)Math.Ceiling(smallestTargetDim * imageRatio);
                resizeRatio = (double)(borderHeight) / (double)scaledResult.Height;
            }
            else
            {
                // both dimensions are the square
                borderWidth = smallestTargetDim;
                borderHeight = smallestTargetDim;
                resizeRatio = (double)(borderWidth) / (double)scaledResult.Width;
            }
            #endregion // ==== Get border sizes

            #region Downscale result (h(u, v)) to improve performance
            // Downscaling with cubic interpolation turns the padded spectrum into the smaller h(u,
            // v) image, and all later steps work on this size.
            FastBitmap resizedResult = new FastBitmap(borderWidth, borderHeight, PixelFormat.Format8bppIndexed);
            Rectangle scaledResultRO = new Rectangle(Point.Empty, scaledResult.Size);
            Rectangle amplitudeMatrixRO = new Rectangle(Point.Empty, resizedResult.Size);

            ImageOp.Resize.Execute(scaledResult.Bits, scaledResultRO, scaledResultRO, resizedResult.Bits, amplitudeMatrixRO, amplitudeMatrixRO, resizeRatio, Intel.Ipp.InterpolationType.Cubic);
            scaledResult.Dispose();
            #endregion //==== Downscale result (h(u, v)) to improve performance

            #region Compute local maxima on h(u, v)
            // prepere morph mask
            byte[,] morphMask;
            Point morphMaskAnchor;
            Size morphMaskSize;
            // Builds the structuring element, its anchor and its size from the configured mask
            // size and mask set.
            SpatialMasks.CreateMask(localMaximaMaskSize, localMaximaMaskSet,
                                    out morphMask, out morphMaskAnchor, out morphMaskSize);

            // Do morph dilation
            FastBitmap dilatedResult = new FastBitmap(resizedResult.Width, resizedResult.Height, PixelFormat.Format8bppIndexed);
            // The dilation spreads each neighbourhood maximum over the mask area, giving the
            // reference image for the comparison below.
            Rectangle resultMatrixRO = new Rectangle(Point.Empty, resizedResult.Size);
            ImageOp.Dilate.Execute(resizedResult.Bits, resultMatrixRO, resultMatrixRO, dilatedResult.Bits, resultMatrixRO, resultMatrixRO, ref morphMask, morphMaskSize, morphMaskAnchor);

            // detect maximum in local neighborhood
            FastBitmap compareImage = new FastBitmap(resizedResult.Width, resizedResult.Height, PixelFormat.Format8bppIndexed);
            // Marks the pixels where the comparison of the spectrum with its dilation holds, and
            // writes that marker image into compareImage.
            Compare2 compare2 = new Compare2(Intel.Ipp.CompareType.GT);
            compare2.Execute(resizedResult, dilatedResult, ref compareImage);
            dilatedResult.Dispose();
            #endregion //============ Compute local maxima on h(u, v)

            #region Compute mean and std. dev.
            // The statistics come from channel 0 of the downscaled 8-bit spectrum.
            MeanStdDev meanStdDev = new MeanStdDev();
            meanStdDev.Execute(resizedResult);
            double meanVal = meanStdDev.Mean[0];
            double stdDev = meanStdDev.StdDev[0];

            // Truncates to a byte; with mean 80, standard deviation 40 and K = 0.5, the threshold
            // is 100.
            byte threshold = (byte)(meanVal + thresholdingK * stdDev);
            #endregion //============ Compute mean and std. dev.

            #region Compute peak candidates
            FastBitmap thresholdedAmplitude = new FastBitmap(resizedResult.Width, resizedResult.Height, PixelFormat.Format8bppIndexed);
            Rectangle amplitudeRO = new Rectangle(Point.Empty, resizedResult.Size);
            // Thresholds the downscaled spectrum with the computed level, giving the second mask
            // that takes part in the AND.
            ImageOp.Threshold.Execute(resizedResult.Bits, amplitudeRO, amplitudeRO, thresholdedAmplitude.Bits, amplitudeRO, amplitudeRO, threshold);

            FastBitmap result2 = new FastBitmap(resizedResult.Width, resizedResult.Height, PixelFormat.Format8bppIndexed);
            // A pixel stays a candidate only if it is set in both the comparison mask and the
            // threshold mask.
            Logic2 logic2 = new Logic2(Intel.Ipp.Logic2Oper.And);
            logic2.Execute(compareImage, thresholdedAmplitude, ref result2);
            compareImage.Dispose();
            thresholdedAmplitude.Dispose();
            resizedResult.Dispose();
            #endregion //====== Compute peak candidates

            // With a 1x1 mask, HitOrMiss builds a 3x3 inverted kernel that has ones on its border
            // and a zero at the centre, so its response depends on the eight neighbours of each
            // candidate.
            FastBitmap result3 = new FastBitmap(result2.Width, result2.Height, result2.PixelFormat);
            HitOrMiss hitOrMiss = new HitOrMiss(new byte[1, 1] { { 1 } });
            hitOrMiss.Execute(result2, ref result3);

            // Subtracts the two masks and writes the difference back into result2, which is the
            // image that is traced next.
            Arith2 arith2 = new Arith2();
            arith2.Oper = Intel.Ipp.Arith2Oper.Sub;
            arith2.Execute(result3, result2, ref result2);
            result3.Dispose();

            // Contours are traced in the coordinates of the downscaled spectrum, so the rectangles
            // below share that coordinate system.
            ContourInfo[] contours = OpenCv.FindContours(result2.Bits.Scan0, result2.Bits.Stride, result2.Size);
            // Drops small, central and overlapping peaks and folds every kept peak into the upper
            // half of the spectrum.
            List<Rectangle> finalPeaks = CleanUp(contours, result2.Size, minimumPeakSize);

            foreach (Rectangle peak in finalPeaks)
            {
                if (result != null)
                {
                    // Peaks are in the coordinates of the halved spectrum, and CropPeak keeps them
                    // above its centre row, so they land inside the result size that was checked
                    // above.
                    IntPtr resultPtr = FastBitmap.GetPointer(result, peak.X, peak.Y);
                    Intel.Ipp.ippiSet_8u_C1R(255, resultPtr, result.Stride, peak.Size);
                }
            }

            result2.Dispose();

            // The same list is stored by ExecuteImpl as m_peaks.
            return finalPeaks;
        }

        /// <summary>
        ///  Get the peak result image size based on the original source size.
        /// </summary>
        public Size GetPeakResultImageSize(Size originalImageSize)
        {
            // Uses the current SmallestTargetDim, so the size must be queried after that property
            // has been set.
            return GetPeakResultImageSize(originalImageSize, m_smallestTargetDim);
        }

        public void AdjustResolution(float sourceResolution, float targetResolution, Size peakResultSize)
        {
            // The reference point is the bottom row at mid-width of the peak image, which matches
            // the centre row of the full spectrum after the upper-half fold.
            Point imageCenter = new Point((int)Math.Floor(peakResultSize.Width / 2f), peakResultSize.Height - 1);

            // for all candidates
            for (int i = 0; i < m_peaks.Count; i++)
            {
                Rectangle boundingRectangle = m_peaks[i];
                int deltaX = imageCenter.X - boundingRectangle.X;
                int deltaY = imageCenter.Y - boundingRectangle.Y;

                // Scales each peak's offset from the reference point by the resolution ratio; only
                // the position changes, not the size. For a 512x128 image, the reference point is
                // (256, 127); a peak at (200, 50) with ratio 2 moves to (144, -27).
                float ratio = (float)(sourceResolution) / (float)(targetResolution);
                deltaX = (int)(Math.Round((ratio * deltaX)));
                deltaY = (int)(Math.Round((ratio * deltaY)));

                boundingRectangle.X = imageCenter.X - deltaX;
                boundingRectangle.Y = imageCenter.Y - deltaY;
                m_peaks[i] = boundingRectangle;
            }
        }

        #region Helper methods
        /// <summary>
        /// Repeats the power-of-two and aspect-ratio steps of ExecuteImplStatic without building
        /// any images, then halves the height because only the upper half of the spectrum is kept.
        /// </summary>
        private static Size GetPeakResultImageSize(Size originalImageSize, int smallestTargetDim)
        {
            int widthExpPower = (int)Math.Ceiling(Math.Log(originalImageSize.Width, 2));
            int heightExpPower = (int)Math.Ceiling(Math.Log(originalImageSize.Height, 2));

            int newWidth = (int)Math.Pow(2, widthExpPower);
            int newHeight = (int)Math.Pow(2, heightExpPower);

            // estimate adaptively the size of the image for peak calculation based on the smallest (shortest) image dimension
            double imageRatio = (double)(newWidth) / (double)(newHeight);
            int borderWidth;
            int borderHeight;
            if (imageRatio > 1)
            {
                // width is the larger dimension
                borderWidth = smallestTargetDim;
                borderHeight = (int)Math.Ceiling(smallestTargetDim / imageRatio);
            }
            else if (imageRatio < 1)
            {
                // height is the larger dimension
                borderHeight = smallestTargetDim;
                borderWidth = (int)Math.Ceiling(smallestTargetDim * imageRatio);
            }
            else
            {
                // both dimensions are the square
                borderWidth = smallestTargetDim;
                borderHeight = smallestTargetDim;
            }

            // Rounds up, so an odd height such as 255 gives 128.
            borderHeight = (int)Math.Ceiling(borderHeight / 2f);
            return new Size(borderWidth, borderHeight);
        }

        /// <summary>
        /// Finds maximum per pixel into one channel image
        /// </summary>
        private static FastBitmap ReduceMultiToSingleChannel(FastBitmap multiChannelImage, Size size)
        {
            // pick max value per pixel and channels
            FastBitmap result = new FastBitmap(size.Width, size.Height, multiChannelImage.PixelFormat);
            // Each pass copies one channel into this buffer, and the per-pixel maximum is folded
            // into result.
            FastBitmap singleChannelBuffer = new FastBitmap(size.Width, size.Height, multiChannelImage.PixelFormat);

            if (multiChannelImage.PixelFormat == PixelFormat.Format32bppRgb)
            {
                for (int i = 0; i < 3; i++)
                {
                    // Starting the copy at column i of the interleaved buffer selects channel i on
                    // each of the three passes.
                    Intel.Ipp.ippiCopy_32f_C3C1R(
                        FastBitmap.GetPointer(multiChannelImage.Bits, i, 0),
                        multiChannelImage.Bits.Stride,
                        singleChannelBuffer.Bits.Scan0,
                        singleChannelBuffer.Bits.Stride,
                        size);
                    Intel.Ipp.ippiMaxEvery_32f_C1IR(singleChannelBuffer.Bits.Scan0, singleChannelBuffer.Bits.Stride, result.Bits.Scan0, result.Bits.Stride, size);
                }
            }

            singleChannelBuffer.Dispose();
            return result;
        }

        /// <summary>
        /// Remove peaks that are too small and that intersect the largest peak once mirrored
        /// </summary>
        private static List<Rectangle> CleanUp(ContourInfo[] peaks, Size FFTSize, Size minimumPeakSize)
        {
            // Peaks marked for removal stay in cleanup until the loop ends, so later candidates
            // are still compared against them.
            List<Rectangle> cleanup = new List<Rectangle>();
            List<Rectangle> removeFromList = new List<Rectangle>();
            // Floor of half the size; for a 512x256 spectrum, this is (256, 128).
            Point center = new Point((int)Math.Floor(FFTSize.Width / 2f), (int)Math.Floor(FFTSize.Height / 2f));

            // remove too small
            foreach (ContourInfo contour in peaks)
            {
                Rectangle boundingRect = contour.BoundingRect;
                Size peakSize = contour.BoundingRect.Size;

                // Accepts a box that meets the minimum size in either orientation; with the
                // default of 1x3, both 1x3 and 3x1 pass, but 2x2 fails.
                if ((peakSize.Width >= minimumPeakSize.Width && peakSize.Height >= minimumPeakSize.Height) ||
                    (peakSize.Width >= minimumPeakSize.Height && peakSize.Height >= minimumPeakSize.Width))
                {
                    // if the peak is right in the center of the spectrum, ignore it
                    if (!boundingRect.Contains(center))
                    {
                        // if the peak is under the center, mirror it
                        if (boundingRect.Y > center.Y)
                        {
                            // Boxes below the centre are reflected through it into the upper half,
                            // so a symmetric pair of peaks maps onto the same area.
                            MirrorPeak(ref boundingRect, center);
                        }

                        // check peak canditate's bounds
                        CropPeak(ref boundingRect, FFTSize);

                        // CropPeak can shrink the height to zero or below when the box starts at
                        // or just above the centre row, and such boxes are dropped here.
                        if (boundingRect.Height > 0)
                        {
                            bool add = false;
                            foreach (Rectangle existingPeak in cleanup)
                            {
                                // Only the first intersecting peak is checked; the larger of the
                                // two is kept, and on equal area the existing peak wins.
                                if (existingPeak.IntersectsWith(boundingRect))
                                {
                                    int existingPeakSurface = existingPeak.Size.Width * existingPeak.Size.Height;
                                    int newPeakSurface = boundingRect.Size.Width * boundingRect.Size.Height;

                                    if (existingPeakSurface < newPeakSurface)
                                    {
                                        cleanup.Add(boundingRect);
                                        removeFromList.Add(existingPeak);
                                    }
                                    add = true;
                                    break;
                                }
                            }

                            if (!add)
                            {
                                cleanup.Add(boundingRect);
                            }
                        }
                    }
                }
            }

            // remove too close
            foreach (Rectangle removePeak in removeFromList)
            {
                // Remove deletes the first rectangle that is equal by value.
                cleanup.Remove(removePeak);
            }

            return cleanup;
        }

        /// <summary>
        /// Crops the bounds of the rectangle to the FFT image size
        /// </summary>
        private static void CropPeak(ref Rectangle peak, Size fullImageSize)
        {
            // Ceiling of half the height; for even heights this equals the floor used for the
            // centre in CleanUp.
            int center = (int)Math.Ceiling(fullImageSize.Height / 2f);

            // awkward, but still have to make sure 
            if (peak.Y == center)
            {
                // A box starting exactly on the centre row is moved up one row, so the height
                // clamp below can still leave it one row high.
                peak.Y--;
            }

            if (peak.Y + peak.Height > center)
            {
                // Clamps the bottom edge above the centre row; with the centre at 128, a box at Y
                // 120 with height 12 becomes height 7.
                peak.Height = center - peak.Y - 1;
            }
        }

        /// <summary>
        /// Mirrors a peak along a point, expanding the peak if it exceeds the point
        /// </summary>
        private static void MirrorPeak(ref Rectangle peak, Point center)
        {
            // mirror
            int deltaX = center.X - peak.X;
            int deltaY = center.Y - peak.Y;

            // Point reflection of the whole box: with centre (256, 128), a box at (300, 150) of
            // size 10x5 moves to (202, 101), so its far corner maps onto the old near corner.
            peak.X = peak.X + 2 * deltaX - peak.Width;
            peak.Y = peak.Y + 2 * deltaY - peak.Height;
        }
        #endregion //end of Helper methods
    }
}
