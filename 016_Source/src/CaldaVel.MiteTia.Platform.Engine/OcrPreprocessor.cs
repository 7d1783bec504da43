/*
 * Prepares a bitmap for OCR by running a fixed chain of optional filters chosen by settings that
 * are read fresh on each call. The stages run in order: isolate the text colour into a grayscale
 * image, stretch contrast, apply gamma, double the size, apply unsharp-mask passes, then a median
 * filter. Each stage reads the current bitmap and writes a new one. It then disposes the previous
 * one unless that is the caller's input, and makes the new one current. The result is always a
 * bitmap distinct from the input, so the caller owns and disposes it.
 */
using System;
using System.Drawing;
using System.Reflection;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.MiteTia.DocumentAudit;
using Imaging = CaldaVel.Common.Imaging;
using Intel = CaldaVel.Common.Imaging.Intel;
using ImageOp = CaldaVel.Common.Imaging.ImageOp;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// OCR image preprocessor
    /// </summary>
    /// <remarks>
    /// <para>This class is not inherently thread-safe.  A new instance should be created
    /// if thread-safety is required.</para>
    /// </remarks>
    [Obfuscation(Exclude = true)]
    sealed class OcrPreprocessor : IImageProcessor
    {
        #region Constructor/Destructor

        /// <summary>
        /// The settings passed here are ignored, and the class keeps no fields; all configuration
        /// comes through the settings argument of Execute.
        /// </summary>
        public OcrPreprocessor(ISettingCollection settings)
        {
        }

        #endregion

        #region IImageProcessor Members

        /// <summary>
        /// Threads the image through each enabled stage, holding the latest result in bitmapClone
        /// and comparing it against bitmap so the caller's input is not disposed by a stage.
        /// </summary>
        public Bitmap Execute(ISettingCollection settings, Bitmap bitmap)
        {
            // Parsed on every call, so changed settings take effect without a new instance.
            OcrPreprocessorInfo info = new OcrPreprocessorInfo(settings);

            Log.Debug("OCR Preprocess: ContrastStretch={0} ({1}%,{2}%), Gamma={3}, TextColor={4}, DoubleRes={5}, Unsharp={6}, Median={7}",
                info.ContrastStretchEnabled, info.ContrastStretchBlack,
                info.ContrastStretchWhite, info.Gamma, info.TextColor, info.DoubleResolution,
                info.UnsharpMaskIterations, info.MedianFilterEnabled);

            // Save an unmodified reference
            Bitmap bitmapClone = bitmap;

            // Convert color to monochrome if needed
            if (info.TextColor != OcrPreprocessorInfo.TextColorEnum.Unspecified &&
                bitmapClone.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
            {
                // Reached only when a text colour is set and the input is not already 8bpp
                // indexed. An indexed input skips colour isolation entirely.
                FastBitmap fast = new FastBitmap(bitmapClone);
                FastBitmap monoBitmap = null;
                bool invert = false;

                // If TextColor holds a value matched by no case, monoBitmap stays null and the
                // code below would fail on it.
                switch (info.TextColor)
                {
                // Black is the only case that sets invert, so its grayscale result is negated
                // below.
                case OcrPreprocessorInfo.TextColorEnum.Black:
                    new Imaging.ImageOperations.ColorConvert(Intel.Ipp.ConvertOper.CToGray).Execute(fast, out monoBitmap);
                    invert = true;
                    break;
                case OcrPreprocessorInfo.TextColorEnum.Red:
                    FastBitmap green, blue;
                    new Imaging.ImageOperations.ColorConvert(Intel.Ipp.ConvertOper.CToGreen).Execute(fast, out green);
                    new Imaging.ImageOperations.ColorConvert(Intel.Ipp.ConvertOper.CToBlue).Execute(fast, out blue);
                    // Red text has little green or blue. A pure red pixel (255,0,0) sums to 0 and
                    // stays dark, while white (255,255,255) sums to 510, with ValueRange8.Max
                    // passed as the range for the result.
                    new Imaging.ImageOperations.Arith2(Intel.Ipp.Arith2Oper.Add, ValueRange8.Max).Execute(green, blue, out monoBitmap);
                    // The single-channel inputs are no longer needed once summed.
                    green.Dispose();
                    blue.Dispose();
                    break;
                case OcrPreprocessorInfo.TextColorEnum.Green:
                    FastBitmap red, blue2;
                    new Imaging.ImageOperations.ColorConvert(Intel.Ipp.ConvertOper.CToRed).Execute(fast, out red);
                    new Imaging.ImageOperations.ColorConvert(Intel.Ipp.ConvertOper.CToBlue).Execute(fast, out blue2);
                    new Imaging.ImageOperations.Arith2(Intel.Ipp.Arith2Oper.Add, ValueRange8.Max).Execute(red, blue2, out monoBitmap);
                    red.Dispose();
                    blue2.Dispose();
                    break;
                case OcrPreprocessorInfo.TextColorEnum.Blue:
                    FastBitmap red2, green2;
                    new Imaging.ImageOperations.ColorConvert(Intel.Ipp.ConvertOper.CToRed).Execute(fast, out red2);
                    new Imaging.ImageOperations.ColorConvert(Intel.Ipp.ConvertOper.CToGreen).Execute(fast, out green2);
                    new Imaging.ImageOperations.Arith2(Intel.Ipp.Arith2Oper.Add, ValueRange8.Max).Execute(red2, green2, out monoBitmap);
                    red2.Dispose();
                    green2.Dispose();
                    break;
                // Cyan lacks red, so the red channel alone renders cyan text dark: (0,255,255)
                // gives 0, while white gives 255.
                case OcrPreprocessorInfo.TextColorEnum.Cyan:
                    new Imaging.ImageOperations.ColorConvert(Intel.Ipp.ConvertOper.CToRed).Execute(fast, out monoBitmap);
                    break;
                case OcrPreprocessorInfo.TextColorEnum.Magenta:
                    new Imaging.ImageOperations.ColorConvert(Intel.Ipp.ConvertOper.CToGreen).Execute(fast, out monoBitmap);
                    break;
                case OcrPreprocessorInfo.TextColorEnum.Yellow:
                    new Imaging.ImageOperations.ColorConvert(Intel.Ipp.ConvertOper.CToBlue).Execute(fast, out monoBitmap);
                    break;
                }

                // Invert image if needed
                if (invert)
                {
                    // Not writes a new image, so the pre-inversion image is disposed and replaced.
                    FastBitmap invertedMonoBitmap = null;
                    new Imaging.ImageOperations.Not().Execute(monoBitmap, out invertedMonoBitmap);
                    monoBitmap.Dispose();
                    monoBitmap = invertedMonoBitmap;
                }

                // Dispose intermediate images and fast bitmap
                if (bitmapClone != bitmap)
                {
                    bitmapClone.Dispose();
                }
                // Released only after every channel operation that reads it has finished.
                fast.Dispose();

                // Convert back to Bitmap
                bitmapClone = monoBitmap.ToBitmap();
                // ToBitmap has produced a separate Bitmap, so the FastBitmap can go.
                monoBitmap.Dispose();
            }

            // Contrast Stretch
            if (info.ContrastStretchEnabled)
            {
                Bitmap bitmap2 = null;
                new Imaging.ImageOperations.ContrastStretch()
                {
                    // Settings hold percentages while the operation takes fractions; for example,
                    // 2 becomes 0.02 and 98 becomes 0.98.
                    BlackThreshold = (info.ContrastStretchBlack / 100f),
                    WhiteThreshold = (info.ContrastStretchWhite / 100f),
                }.Execute(bitmapClone, out bitmap2);

                // This is the ownership rule every stage repeats: dispose the previous image only
                // if it is an intermediate created here.
                if (bitmapClone != bitmap)
                {
                    bitmapClone.Dispose();
                }
                bitmapClone = bitmap2;
            }

            // Gamma
            if (info.Gamma != 1.0f)
            {
                // A gamma of exactly 1.0 leaves pixels unchanged, so the stage is skipped.
                Bitmap bitmapGamma = null;

                ImageOp.Gamma.Execute(bitmapClone, Rectangle.Empty, ref bitmapGamma, Rectangle.Empty, info.Gamma);

                if (bitmapClone != bitmap)
                {
                    bitmapClone.Dispose();
                }
                bitmapClone = bitmapGamma;
            }

            // Double Resolution
            if (info.DoubleResolution)
            {
                Bitmap bitmapDoubleResolution = null;
                // Despite the name, this is a scale factor of 2, not a percentage.
                double doubleResZoomPercent = 2;

                ImageOp.Resize.Execute(bitmapClone, Rectangle.Empty, ref bitmapDoubleResolution, Rectangle.Empty,
                    doubleResZoomPercent, Intel.Ipp.InterpolationType.Linear);

                // Scaling the DPI by the same factor keeps the physical size unchanged, so 300 dpi
                // becomes 600. This reads bitmapClone, so its disposal must come afterwards.
                bitmapDoubleResolution.SetResolution(
                    bitmapClone.HorizontalResolution * (float)doubleResZoomPercent,
                    bitmapClone.VerticalResolution * (float)doubleResZoomPercent);

                if (bitmapClone != bitmap)
                {
                    bitmapClone.Dispose();
                }
                bitmapClone = bitmapDoubleResolution;
            }

            // Apply unsharp mask convolutions if needed
            // (must avoid on images smaller that 5 pixels in either dimension)
            if (info.UnsharpMaskIterations > 0 && bitmapClone.Width >= 5 && bitmapClone.Height >= 5)
            {
                // Each pass sharpens the previous pass's output. With 3 iterations, three new
                // bitmaps are made and the first two are disposed.
                for (int i = 0; i < info.UnsharpMaskIterations; i++)
                {
                    Bitmap usmBitmap = null;

                    // Only runs when both dimensions are at least 5 pixels. Smaller images skip
                    // every pass without an error.
                    ImageOp.UnsharpMask.Execute(
                        bitmapClone, Rectangle.Empty, ref usmBitmap, Rectangle.Empty);

                    if (bitmapClone != bitmap)
                    {
                        bitmapClone.Dispose();
                    }
                    bitmapClone = usmBitmap;
                }
            }

            // Apply median filter if needed
            // (must avoid on images smaller that 5 pixels in either dimension)
            if (info.MedianFilterEnabled && bitmapClone.Width >= 5 && bitmapClone.Height >= 5)
            {
                Bitmap medianFilterBitmap = null;

                // Runs after sharpening, on the possibly doubled image, so a 3-pixel input doubled
                // to 6 passes the size check.
                ImageOp.FilterMedian.Execute(
                    bitmapClone, Rectangle.Empty, ref medianFilterBitmap, Rectangle.Empty);

                if (bitmapClone != bitmap)
                {
                    bitmapClone.Dispose();
                }
                bitmapClone = medianFilterBitmap;
            }

            // Make sure we return a new Bitmap if we haven't performed any operations
            // The caller always needs a new Bitmap to dispose after regardless of InPlace
            if (bitmapClone == bitmap)
            {
                // Reached when no stage ran. The clone keeps the result separate from the input.
                bitmapClone = (Bitmap)bitmap.Clone();
            }

            return bitmapClone;
        }

        /// <summary>
        /// Always false: Execute returns a new bitmap rather than modifying the input.
        /// </summary>
        public bool InPlace
        {
            get { return false; }
        }

        #endregion
    }
}
