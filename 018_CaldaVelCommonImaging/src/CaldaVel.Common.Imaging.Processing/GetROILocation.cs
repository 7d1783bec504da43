/*
 * Locates a rectangular document in a bitmap, measures its skew and crops an upright copy of it.
 * FindROI locks the bitmap, has IppWrapper copy its pixels into an 8-bit [x, y] byte array and
 * runs FindEdgesEx. FindEdgesEx shrinks the image, estimates a coarse angle and finds four edge
 * lines by transition searches and least-squares fits. It then intersects the lines into corners,
 * refines them at full resolution, scores them and checks them against the valid sizes, retrying
 * up to MaxCycles times. The results stay in instance fields (XYr, XY, OutAngle, ROIWidth,
 * ROIHeight, srcROI, bVerticalFlag), so CropROI must run after FindROI on the same instance; it
 * rotates srcROI of the bitmap by OutAngle and clones the region. Most helpers exchange data
 * through fields such as NumPixels0, NumLines0, Limit and LR0 to LR4 rather than parameters, so
 * the order of calls decides which image and size each helper works on.
 */
using System;
using System.Xml.Linq;

using CaldaVel.Common;

using System.Drawing;
using System.Drawing.Imaging;

namespace CaldaVel.Common.Imaging.Processing
{
    /// <summary>
    /// Holds one detection at a time: FindROI fills the corner, angle and size fields, CropROI and
    /// Orientation read them, and the next FindROI overwrites them. Lines are kept as a pair (A, B)
    /// meaning A·x + B·y = 1. Corner arrays are [2, 4], with row 0 for x, row 1 for y, and columns
    /// 0 to 3 for top-left, top-right, bottom-right and bottom-left once CorrectCornerCoordinates
    /// has run.
    /// </summary>
    public class GetROILocation : IDisposable
    {
        #region "Constants"

        private Rectangle finalROI = new Rectangle(0, 0, 0, 0);        
        /// <summary>
        /// Axis-aligned bounding box of the source-frame corners XY, widened by 5 pixels on each
        /// side and clipped to the bitmap; SetSrcROI computes it at the end of FindROI, and CropROI
        /// passes it to the IppWrapper rotation call together with the source pointer.
        /// </summary>
        public Rectangle srcROI;

        /// <summary>
        /// Pairs a physical document size with N, a tolerance in percent: FindEdges copies N into
        /// row 2 of the size table and FindClosestSize divides it by 100, so N = 5 accepts a
        /// measured side within ±5% of the nominal pixel length.
        /// </summary>
        public struct ValidSize               //for Driver's License / Passport
        {
            private CaldaVel.Common.SizeM m_SizeM;
            private int m_N;

            public ValidSize(CaldaVel.Common.SizeM sizeM, int N)
            {
                m_SizeM = sizeM;
                m_N = N;
            }

            /// <summary>
            /// Settable because FindROI replaces each entry with a SizeM built for the current
            /// bitmap's resolution; the array is the one the caller passed in, so the change is
            /// visible outside this class too.
            /// </summary>
            public CaldaVel.Common.SizeM Size
            {
                get
                {
                    return m_SizeM;
                }
                set
                {
                    m_SizeM = value;
                }
            }

            public int N
            {
                get
                {
                    return m_N;
                }
            }
        }

        #endregion

        #region "Variables"

        public String szGuid;
        public String szLogPrependTxt;

        /// <summary>
        /// Starts as a 2×4 placeholder in FindEdges; RotateImage replaces it with the
        /// full-resolution image rotated by the current OutAngle, indexed [x, y], and
        /// CheckAndCorrectDimensions may turn it a further quarter turn.
        /// </summary>
        private byte[,] HRr;      //rotated high resolution image
        /// <summary>
        /// Row 0 holds x and row 1 holds y, in the frame of the deskewed image HRr; FindROI takes
        /// the ROI width from corners 0 and 1 and the height from corners 0 and 3.
        /// </summary>
        public float[,] XYr;      //XY-coordinate of the four corners
        /// <summary>
        /// Full-resolution 8-bit copy of the bitmap, [width, height], filled by
        /// IppWrapper.ConvertToIndexedByteArray and passed to FindEdgesEx as HR; RotateImage only
        /// reads it and, for a nonzero angle, writes the rotated result to a new array.
        /// </summary>
        private byte[,] InbuffIndexed8bit;

        /// <summary>
        /// Skew in degrees. On leaving FindEdgesEx it equals the angle HR was last rotated by to
        /// produce HRr, which is what CropROI hands to the rotation; FindROI subtracts a further 90
        /// when the detected box is taller than wide.
        /// </summary>
        private double OutAngle;

        /// <summary>
        /// Corners in the frame of the unrotated full-resolution image; FindEdgesEx finishes by
        /// mapping the chosen XYr back into it, and SetSrcROI builds srcROI from it.
        /// </summary>
        private float[,] XY;
        /// <summary>
        /// Five edge scores: one per side (left, right, top, bottom) and their Euclidean norm in
        /// element 4, which FindEdgesEx uses to rank the cycles.
        /// </summary>
        private float[] stdev;

        /// <summary>
        /// Size of the crop made by CropROI, set by FindROI from the corner differences in XYr; the
        /// vertical branch of FindROI assigns the two the other way round.
        /// </summary>
        public int ROIWidth;
        public int ROIHeight;

        int AftRotateImageWidth;

        /// <summary>
        /// Set when the box being tested is taller than wide; Orientation reports it as 1, and
        /// SetSrcROI picks a different set of corners for the box. FindROI derives it from XYx, and
        /// CropROI recomputes it from XYr.
        /// </summary>
        bool bVerticalFlag;

        public byte[, ,] BA0;
        public byte[, ,] BA1x;
        public byte[, ,] BA1;
        /// <summary>
        /// Reduced-resolution working images, all [x, y]: LR0 is the block-averaged image from
        /// ReduceResolution, LR4 its rotation by Angle0 (or the preprocessed image during the angle
        /// sweep), and LR1 to LR3 are the outputs of PreprocessImage; which content each holds
        /// depends on the last call that wrote it.
        /// </summary>
        private byte[,] LR0;
        private byte[,] LR1;
        private byte[,] LR2;
        private byte[,] LR3;
        private byte[,] LR4;

        private int NumPixels;   //the width of the image
        private int NumLines;    // the height of the image 
        private int NumBits;

        /// <summary>
        /// Size of whichever array the current helper scans. FindHighestTransitionInX/Y,
        /// FindFinalScores, PreprocessImage, CreateGaurdBands, ExpoImage and the clipping in
        /// SearchForLine all read these two fields, so every caller sets them to the dimensions of
        /// the array it is about to pass.
        /// </summary>
        private int NumPixels0;
        private int NumLines0;

        /// <summary>
        /// Size of the reduced image LR0, set by ReduceResolution as NumPixels / factor and
        /// NumLines / factor with integer division.
        /// </summary>
        private int NumPixelsL;
        private int NumLinesL;

        /// <summary>
        /// Reset to the reduced size before each use and overwritten through ref with the output
        /// size that RotateImage returns.
        /// </summary>
        private int NumPixelsR;       //these dimensions could change after rotation
        private int NumLinesR;
        
        /// <summary>
        /// Full-resolution image size saved at the start of FindEdgesEx; each retry cycle and each
        /// re-rotation restores NumPixels and NumLines from these, because RotateImage overwrites
        /// them with the rotated size.
        /// </summary>
        private int StartNumP;
        private int StartNumL;

        /// <summary>
        /// Set by PassportStatus during the first FindEdgesStep1a run when the box found covers
        /// more than 88% of the reduced image in both directions; GetLineParameters0 then repairs a
        /// weak top edge instead of a weak bottom edge.
        /// </summary>
        private bool PassportFlag;

        /// <summary>
        /// Search bounds [left, right, top, bottom] in the reduced image around the coarse box, set
        /// by FindEdgesStep1 and read by FindEdgeAlongLineX/Y and RecoverEdge; FindEdgesStep1
        /// allocates a new array on each call, so references saved by FindEdges0 keep the values of
        /// earlier runs.
        /// </summary>
        private int[] Limit;
        /// <summary>
        /// Smallest and largest width-to-height ratio of the valid sizes, widened by a factor of
        /// 0.8 on each side; GetLineParameters0 divides a measured width by MinRatioV to get a
        /// minimum height.
        /// </summary>
        private float MinRatioV;
        private float MaxRatioV;

        /// <summary>
        /// Set at the start of FindEdgesEx and 0 before that; every angle helper reads them.
        /// </summary>
        private double PiV;        //Pi
        private double PiV2;       //Pi/2
        /// <summary>
        /// Copies of DV.GenD.ReductionR and ReductionRA: the shrink factor used for edge finding
        /// and the one used for angle finding.
        /// </summary>
        private int ReductionR0;
        private int ReductionRA0;
        /// <summary>
        /// Minimum document size in full-resolution pixels: DV.GenD.MinSize given for a
        /// 1280-pixel-wide image, divided by MainScale.
        /// </summary>
        private int MinSize0;
        private int Step1SearchSz;

        /// <summary>
        /// 1280 divided by the image width; parameters given for a 1280-pixel-wide image are
        /// divided by it to fit the actual width.
        /// </summary>
        private float MainScale;
        /// <summary>
        /// Coarse skew in degrees from FindBestAngle0; each cycle rotates LR0 by it before
        /// FindEdges0 measures the remaining angle.
        /// </summary>
        private double Angle0;
        /// <summary>
        /// Corners of XY relabelled by one position, [4, 4] with only rows 0 and 1 used.
        /// FindEdgesEx fills it only when corner 0 to corner 1 spans less x than corner 0 to corner
        /// 3; otherwise it stays zero, and FindROI's comparison of zeros leaves bVerticalFlag
        /// false.
        /// </summary>
        private float[,] XYx;

        private ValidSize[] m_ValidSizes;

        /// <summary>
        /// Global parameters. The sign of AngleRange picks the skew method in FindEdgesEx: 0 skips
        /// skew detection, a negative value uses image moments and a positive value sweeps angles.
        /// ReductionRA is the shrink factor for that angle search and ReductionR the one for edge
        /// finding. MomentThresh is the value a pixel must exceed to count in the moments, and
        /// MinRatio divides a found width to give the least height searched for.
        /// </summary>
        public struct GeneralDefaultData
        {
            public int ReductionRA;       //ReductionRA Rotation area reduction rate
            public int ReductionR;        //ReductionR initial image size reduction
            public int MinSize;
            public float AngleRange;       //skew must be in the range between -AngleRange and AngleRange degrees
            public int RotationReduction;  //Rotation Reduction
            public float StepForAngle;     //step in finding the skew angle
            public float MinRatio;         //minimum ratio of the width to the height
            public int MomentThresh;
        }

        /// <summary>
        /// Preprocessing gates, all half-widths in reduced pixels. GateMedianF above 0 runs a
        /// square median through IppWrapper and below 0 a median along x then y; GateHighRankF runs
        /// a maximum filter, GateLowPassF a box average and GaurdBand zeroes a border.
        /// LowPassOffsV0/V1 are added inside the squared box average, and Threshold divides the
        /// three candidate scores in FindEdges0.
        /// </summary>
        public struct PreprocDefaultData
        {
            public int GaurdBand;
            public int GateMedianF;
            public int GateHighRankF;
            public int GateLowPassF;
            public int LowPassOffsV1;
            public int LowPassOffsV0;
            public float Threshold;
        }

        /// <summary>
        /// Coarse edge search. GateHighTrans (divided by MainScale) is the difference distance for
        /// profile transitions and GateRank the rank-filter gate on the profiles. ReductionCoeff is
        /// the fraction trimmed from each end of a side before fitting it, SearchSz the half-height
        /// of the band searched around a coarse side and GateSz2 the half-width of the median
        /// window in SearchForLine. GateLowPassF is the smoothing gate for traced edge points, and
        /// Threshold the least normalized step (0 to 255) that counts as an edge.
        /// </summary>
        public struct FindEdgesStep1DefaultData
        {
            public int GateSumLowPass;
            public int GateRank;
            public int GateHighTrans;
            public float ReductionCoeff;
            public int SearchSz;
            public int GateSz1;
            public int GateSz2;
            public int GateLowPassF;
            public int GateResults;
            public float Threshold;
        }

        /// <summary>
        /// Refinement. Threshold is the step threshold for tracing edges, SearchSz the half-width
        /// around each predicted edge, and CorrectionFlag makes left and right share a slope.
        /// RelativeCoeffX/Y bound how much worse one side may be before RecoverEdge rebuilds it.
        /// BestFitSearchGate[0] (divided by MainScale) and [1] are the search half-widths of
        /// BestRectangleFit and BestRectangleFit0. MinScore is the score every side must reach,
        /// ExpValCoeff times the cycle number the exponent for the next cycle, and MaxCycles the
        /// number of attempts.
        /// </summary>
        public struct FindEdgesStep2DefaultData
        {
            public int GateLowPassF;
            public int GateResults;
            public bool CorrectionFlag;
            public float Threshold;
            public float RelativeCoeffX;
            public float RelativeCoeffY;
            public int[] BestFitSearchGate;
            public float MinScore;
            public float ExpValCoeff;            
            public int MaxCycles;
            public int SearchSz;
        }

        /// <summary>
        /// Passed by value into most helpers, so each gets its own copy of the numbers;
        /// BestFitSearchGate is an array and stays shared between copies.
        /// </summary>
        public struct DefaultData
        {
            public GeneralDefaultData GenD;
            public PreprocDefaultData PrpD;
            public FindEdgesStep1DefaultData FE1D;
            public FindEdgesStep2DefaultData FE2D;
        }

        private DefaultData DV;

        /// <summary>
        /// Only suppresses finalization; the fields hold managed data only.
        /// </summary>
        public void Dispose()
        {
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Keeps a reference to the caller's validSizes array; FindROI later rewrites the Size of
        /// its elements in place.
        /// </summary>
        public GetROILocation(DefaultData refDV, ValidSize[] validSizes)
        { DV = refDV; m_ValidSizes = validSizes; }
        #endregion

        /// <summary>
        /// Builds srcROI from the corners in XY. In the normal case the right edge is the larger x
        /// of corners 1 and 2, the left edge the smaller x of corners 0 and 3, the top the smaller
        /// y of corners 0 and 1 and the bottom the larger y of corners 2 and 3; with bVerticalFlag
        /// these roles shift by one corner. The box is then padded by 5 and clipped to NumPixels ×
        /// NumLines. Corners spanning x 100 to 500 and y 50 to 300 give X 95, Y 45, width 410,
        /// height 260.
        /// </summary>
        private void SetSrcROI()
        {
            srcROI = new Rectangle(0, 0, 0, 0);
            int temp = 0;

            if(bVerticalFlag)
            {                       
                if (XY[0, 0] > XY[0, 1])
                    temp = (int)XY[0, 0];
                else
                    temp = (int)XY[0, 1];
                if (XY[0, 3] > XY[0, 2])
                {
                    srcROI.X = (int)XY[0, 2];
                    srcROI.Width = temp - (int)XY[0, 2];
                }
                else
                {
                    srcROI.X = (int)XY[0, 3];
                    srcROI.Width = temp - (int)XY[0, 3];
                }
                
                temp = 0;                
                if (XY[1, 1] > XY[1, 2])
                    temp = (int)XY[1, 1];
                else
                    temp = (int)XY[1, 2];
                if (XY[1, 3] < XY[1, 0])
                {
                    srcROI.Y = (int)XY[1, 3];
                    srcROI.Height = temp - (int)XY[1, 3];
                }
                else
                {
                    srcROI.Y = (int)XY[1, 0];
                    srcROI.Height = temp - (int)XY[1, 0];
                }               
            }
            else
            {
                if (XY[0, 1] > XY[0, 2])
                    temp = (int)XY[0, 1];
                else
                    temp = (int)XY[0, 2];
                if (XY[0, 0] > XY[0, 3])
                {
                    srcROI.X = (int)XY[0, 3];
                    srcROI.Width = temp - (int)XY[0, 3];
                }
                else
                {
                    srcROI.X = (int)XY[0, 0];
                    srcROI.Width = temp - (int)XY[0, 0];
                }
                
                temp = 0;                
                if (XY[1, 2] > XY[1, 3])
                    temp = (int)XY[1, 2];
                else
                    temp = (int)XY[1, 3];
                if (XY[1, 0] < XY[1, 1])
                {
                    srcROI.Y = (int)XY[1, 0];
                    srcROI.Height = temp - (int)XY[1, 0];
                }
                else
                {
                    srcROI.Y = (int)XY[1, 1];
                    srcROI.Height = temp - (int)XY[1, 1];
                }          
            }

            srcROI.X = srcROI.X - 5;
            srcROI.Y = srcROI.Y - 5;
            srcROI.Width = srcROI.Width + 10;
            srcROI.Height = srcROI.Height + 10;

            // Padding can push the origin below zero near the border; these checks keep the origin
            // inside the image and the width and height non-negative.
            if (srcROI.X < 0)
                srcROI.X = 0;
            if (srcROI.Y < 0)
                srcROI.Y = 0;
            if (srcROI.Width < 0)
                srcROI.Width = 0;
            if (srcROI.Height < 0)
                srcROI.Height = 0;

            // Trims the far edges to the bitmap size FindROI stored: X 1000 with width 120 on a
            // 1080-pixel-wide image becomes width 80.
            if (srcROI.X + srcROI.Width > NumPixels)
                srcROI.Width = NumPixels - srcROI.X;
            if (srcROI.Y + srcROI.Height > NumLines)
                srcROI.Height = NumLines - srcROI.Y;
        }
        /// <summary>
        /// Rotates the region srcROI of the source bitmap by OutAngle with IppWrapper and clones an
        /// ROIWidth × ROIHeight rectangle from the result into bmpROI. It needs the fields left by
        /// FindROI on the same bitmap. bErrorFlag is set when the crop does not fit strictly inside
        /// the rotated image or when Clone throws. Bitmap sides pass through Convert.ToInt16, so
        /// sides above 32767 throw OverflowException.
        /// </summary>
        public void CropROI(ref System.Drawing.Bitmap bitmap, ref System.Drawing.Bitmap bmpROI, ref double skewAngle, ref bool bErrorFlag)
        {
            int nBPP = 0;
            bErrorFlag = false;

            bVerticalFlag = false;
            System.Drawing.Bitmap bmpRotated = null;
            short NumPixels = Convert.ToInt16(bitmap.Width);
            short NumLines = Convert.ToInt16(bitmap.Height);
            short NumPixels0 = Convert.ToInt16(bitmap.Width);
            short NumLines0 = Convert.ToInt16(bitmap.Height);

            // Recomputed from XYr here instead of reusing FindROI's value: the box counts as
            // vertical when it is taller than wide.
            if ((int)(XYr[0, 1] - XYr[0, 0]) < (int)(XYr[1, 3] - XYr[1, 0]))
                bVerticalFlag = true;          

            Rectangle rectLockBits = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData dataBitmapOld = null, dataBitmap = bitmap.LockBits(rectLockBits, ImageLockMode.ReadOnly, bitmap.PixelFormat);
            
            try
            {
                int nStride = 0;          
                int nBitain = 1;
                
                // Only 24-bit RGB is treated as three bytes per pixel; every other format goes
                // through the one-byte path and gets the source palette copied.
                if (bitmap.PixelFormat == PixelFormat.Format24bppRgb)
                {
                    nBitain = 3;
                    nBPP = 1;

                    // GetResultantImageSize rewrites NumPixels and NumLines through ref with the
                    // size used for the destination, and GetStride gives its row length; the new
                    // bitmap's width is that stride divided by the bytes per pixel.
                    IppWrapper.GetResultantImageSize(ref NumPixels, ref NumLines, Convert.ToDouble(OutAngle));
                    nStride = IppWrapper.GetStride(NumPixels, NumLines, nBitain);
                }
                else
                {
                    nBPP = 0;

                    IppWrapper.GetResultantImageSize(ref NumPixels, ref NumLines, Convert.ToDouble(OutAngle));
                    nStride = IppWrapper.GetStride(NumPixels, NumLines, nBitain);
                }

                bmpRotated = new System.Drawing.Bitmap(nStride / nBitain, NumLines, bitmap.PixelFormat);
          
                Rectangle dstRect = new Rectangle(0, 0, nStride / nBitain, NumLines);
                // Locked only to obtain Scan0 as the destination pointer for the rotation call.
                dataBitmapOld = bmpRotated.LockBits(dstRect, ImageLockMode.ReadOnly, bmpRotated.PixelFormat);

                if (bitmap.PixelFormat == PixelFormat.Format24bppRgb)
                {
                    // Source size (NumPixels0, NumLines0) and destination size (NumPixels,
                    // NumLines) both go by ref, together with srcROI and the angle.
                    IppWrapper.IRotate24BitByPtr(
                        dataBitmap.Scan0, ref NumPixels0, ref NumLines0, srcROI, 
                        Convert.ToDouble(OutAngle), dataBitmapOld.Scan0, ref NumPixels, ref NumLines);
                }
                else
                {                    
                    IppWrapper.IRotateByPtr(
                        dataBitmap.Scan0, ref NumPixels0, ref NumLines0, srcROI, 
                        Convert.ToDouble(OutAngle), dataBitmapOld.Scan0, ref NumPixels, ref NumLines);
                    // Indexed pixel values only mean something with the source palette, so it
                    // replaces the new bitmap's own palette.
                    bmpRotated.Palette = bitmap.Palette;
                }

                bmpRotated.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
            }
            finally
            {
                // Runs even when the rotation throws, so both bitmaps are unlocked; the null check
                // covers a failure before the destination was locked.
                if (bmpRotated != null && dataBitmapOld != null)
                    bmpRotated.UnlockBits(dataBitmapOld);

                bitmap.UnlockBits(dataBitmap);
            }

            Rectangle  CROIOrgin;
            // Same rectangle that FindROI returned in its normal branch: origin at corner 0 of
            // XYr, size ROIWidth × ROIHeight.
            if (!bVerticalFlag)
            {
                CROIOrgin = new System.Drawing.Rectangle((int)XYr[0, 0], (int)XYr[1, 0], ROIWidth, ROIHeight);
            }
            else
            {
                CROIOrgin = new System.Drawing.Rectangle((int)XYr[1, 1], this.AftRotateImageWidth - (int)XYr[0, 1], ROIWidth, ROIHeight);
            }

            // Reports the angle actually applied, including the −90 that FindROI adds for a tall
            // box.
            skewAngle = OutAngle;
            try
            {
                // The crop must end strictly inside the rotated bitmap: a 100-pixel-wide crop at X
                // 0 in a 100-pixel-wide image is rejected because 100 is not greater than 100.
                if (bmpRotated.Width > ((CROIOrgin.X) + CROIOrgin.Width) && bmpRotated.Height > ((CROIOrgin.Y) + CROIOrgin.Height))
                    bmpROI = bmpRotated.Clone(CROIOrgin, bmpRotated.PixelFormat);
                else
                    bErrorFlag = true;
            }
            catch (Exception)
            {
                // Any exception from Clone becomes the error flag instead of propagating.
                bErrorFlag = true;
            }
            finally
            {
                // bmpRotated is disposed on every path through this block; bmpROI is the separate
                // Bitmap that Clone created.
                if (bmpRotated != null)
                {
                    bmpRotated.Dispose();
                    bmpRotated = null;
                }
            }
        }
        /// <summary>
        /// Finds the document in bitmap and returns its rectangle in the deskewed frame. It stores
        /// the image size for FindEdges, rebinds the valid sizes to the bitmap's resolution and
        /// runs FindEdges on the locked pixels. It then computes ROIWidth/ROIHeight and finally
        /// sets bVerticalFlag and srcROI for CropROI. skewAngle receives OutAngle before any
        /// 90-degree adjustment, and bErrorFalg receives the error from FindEdgesEx.
        /// </summary>
        public Rectangle FindROI(ref Bitmap bitmap, ref double skewAngle, ref bool bErrorFalg)
        {
            // Cleared first because SetSrcROI and Orientation read it and it is only set again at
            // the end of this method.
            bVerticalFlag = false;
        
            Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            // FindEdges and SetSrcROI read the image size from these fields.
            NumPixels = rect.Width;
            NumLines = rect.Height;

            // Rebuilds each valid size from its millimetre values with this bitmap's horizontal
            // resolution, so the Pixels values FindEdges reads fit this scan; the vertical
            // resolution is not consulted.
            for(int i = 0; i < m_ValidSizes.Length; i++)
            {
                SizeF sizeF = new SizeF((float)m_ValidSizes[i].Size.Width.Millimeters, (float)m_ValidSizes[i].Size.Height.Millimeters);
                SizeM sizeM = new SizeM(sizeF, Common.Measure.MeasureUnit.Millimeter, bitmap.HorizontalResolution, Common.Measure.ResolutionUnit.PixelPerInch);
                m_ValidSizes[i].Size = sizeM;
            }

            // Read-only lock; FindEdges copies the pixels out through Scan0 before the lock is
            // released.
            BitmapData dataBitmap = bitmap.LockBits(rect, ImageLockMode.ReadOnly, bitmap.PixelFormat);
            try
            {
                FindEdges(dataBitmap.Scan0, ref bErrorFalg);
                // skewAngle keeps the measured angle, while OutAngle loses another 90 degrees when
                // the box is taller than wide, so that CropROI turns it upright. A 3-degree skew
                // on a tall box reports 3 but rotates by −87.
                skewAngle = OutAngle;

                if ((int)(XYr[0, 1] - XYr[0, 0]) < (int)(XYr[1, 3] - XYr[1, 0]))
                    OutAngle = OutAngle - 90;
            }
            finally
	        {
                // Unlocks even if FindEdges throws.
                bitmap.UnlockBits(dataBitmap);
            }

            Rectangle roi;
            if (!bVerticalFlag)
            {
                // Width from corners 0 and 1, height from corners 0 and 3 of XYr; both are
                // truncated to int.
                this.ROIWidth = (int)(XYr[0, 1] - XYr[0, 0]);
                this.ROIHeight = (int)(XYr[1, 3] - XYr[1, 0]);
                roi = new Rectangle((int)XYr[0, 0], (int)XYr[1, 0], ROIWidth, ROIHeight);
            }
            else
            {
                this.ROIHeight = (int)(XYr[0, 1] - XYr[0, 0]);
                this.ROIWidth = (int)(XYr[1, 3] - XYr[1, 0]);
                roi = new Rectangle((int)XYr[1, 1], this.AftRotateImageWidth - (int)XYr[0, 1], ROIWidth, ROIHeight);
            }

            // Sets the flag from XYx, the relabelled corners FindEdgesEx filled; if XYx stayed
            // zero, 0 < 0 is false and the flag stays cleared.
            if ((int)(XYx[0, 1] - XYx[0, 0]) < (int)(XYx[1, 3] - XYx[1, 0]))
                bVerticalFlag = true;          

            // Must follow the flag update, since SetSrcROI chooses the corners by it.
            SetSrcROI();       
            return roi;
        }

        /// <summary>
        /// 1 for a tall document, 2 otherwise, as decided by the last FindROI or CropROI call.
        /// </summary>
        public int Orientation
        {
            get
            {
                if (bVerticalFlag)
                    return 1;
                else
                    return 2;
            }
        }

        public Rectangle FinalROI
        {
            get
            {
                return finalROI;
            }
        }

        /// <summary>
        /// Prepares and runs FindEdgesEx. It allocates the corner arrays, derives the
        /// size-dependent parameters from the image width, builds the valid-size table and copies
        /// the pixels at pIn into an [x, y] byte array. NumPixels and NumLines must already hold
        /// the image size.
        /// </summary>
        private void FindEdges(System.IntPtr pIn, ref bool bErrorFlag)
        {
            HRr = new byte[2, 4];      //rotated high resolution image
            XYr = new float[2, 4];      //XY-coordinate of the four corners

            InbuffIndexed8bit = new byte[NumPixels, NumLines];
            OutAngle = 0;

            // For a 1600-pixel-wide image MainScale is 0.8, so a MinSize of 200 becomes 250 and an
            // FE1D.SearchSz of 20 becomes 25.
            MainScale = Convert.ToSingle(Convert.ToSingle(1280) / Convert.ToSingle(NumPixels));
            MinSize0 = Convert.ToInt32(DV.GenD.MinSize / MainScale);
            Step1SearchSz = Convert.ToInt32(DV.FE1D.SearchSz / MainScale);

            ReductionR0 = DV.GenD.ReductionR; ReductionRA0 = DV.GenD.ReductionRA;

            // [0, 0] holds only the count; columns 1 to N hold width in pixels (row 0), height in
            // pixels (row 1) and percent tolerance (row 2). Two valid sizes give a 3 × 3 table
            // with [0, 0] = 2.
            float[,] validSize = new float[3, m_ValidSizes.Length + 1];        //(2,N + 1) with number of valid sizes N            
            validSize[0, 0] = m_ValidSizes.Length;

            for (int i = 0; i < m_ValidSizes.Length; i++)
            {
                validSize[0, i + 1] = Convert.ToSingle(m_ValidSizes[i].Size.Width.Pixels);
                validSize[1, i + 1] = Convert.ToSingle(m_ValidSizes[i].Size.Height.Pixels);
                validSize[2, i + 1] = Convert.ToSingle(m_ValidSizes[i].N);
            }

            XY = new float[2, 4];
            stdev = new float[5];
            bool ErrorFlag = false;

            // The error comes back through a local and is copied out last.
            IppWrapper.ConvertToIndexedByteArray(pIn, ref InbuffIndexed8bit, NumPixels, NumLines);
            FindEdgesEx(DV, ref InbuffIndexed8bit, ref validSize, ref XY, ref XYr, ref HRr, ref OutAngle, ref stdev, ref ErrorFlag);
            bErrorFlag = ErrorFlag;
        }

        // Finds the document edges, repeating the search until the scores are good enough or the cycles run out. //
        private void FindEdgesEx(DefaultData DV0, ref byte[,] HR, ref float[,] validSize, ref float[,] XY, ref float[,] XYr, ref byte[,] HRr, ref double OutAngle, ref float[] StDev, ref bool ErrorFlag)
        {
            double Angle = 0;
            int Cycle = 0;
            // PiV = 4·atan(1) = π; all angle helpers read PiV and PiV2, so they must be set before
            // any of them runs.
            PiV = Math.Atan(1) * 4;
            PiV2 = PiV / 2;
            float AveV = 0;
            // Full-resolution size saved here; every cycle restarts from it.
            StartNumP = NumPixels;
            StartNumL = NumLines;
            // Ratio bounds from the size table; GetLineParameters0 needs MinRatioV.
            FindMinMaxRatio(ref validSize, ref MinRatioV, ref MaxRatioV);
            // Exponent for ExpoImage. 1 leaves the image unchanged in the first cycle, and later
            // cycles use ExpValCoeff × cycle number, so with ExpValCoeff 0.5 the cycles use 1,
            // 0.5, 1.0 and 1.5.
            float ExpVal = 1;
            PassportFlag = false;

            // AngleRange 0 shrinks once by ReductionR and assumes no skew. A negative range
            // shrinks by ReductionRA, takes the angle from image moments, then shrinks again by
            // ReductionR, which rebuilds LR0 to LR3 for the edge search. A positive range shrinks
            // by ReductionRA and sweeps angles, shrinking again only when the two factors differ,
            // because otherwise LR0 is already at the right scale.
            if (DV0.GenD.AngleRange == 0)
            {
                ReduceResolution(ref HR, ReductionR0, ref AveV);
                Angle0 = 0;
            }
            else if (DV0.GenD.AngleRange < 0)
            {
                ReduceResolution(ref HR, ReductionRA0, ref AveV);
                Angle0 = FindBestAngle0(DV0, MinSize0, ref ExpVal, true, DV0.GenD.MomentThresh);
                ReduceResolution(ref HR, ReductionR0, ref AveV);
            }
            else
            {
                ReduceResolution(ref HR, ReductionRA0, ref AveV);
                // MinSize0 is in full-resolution pixels, so it is divided by ReductionRA0 here:
                // 250 with factor 4 gives 62, because Math.Round rounds 62.5 to even.
                Angle0 = FindBestAngle0(DV0, Convert.ToInt32(Math.Round(Convert.ToDouble(MinSize0) / Convert.ToDouble(ReductionRA0))), ref ExpVal, false, 0);
                if (ReductionR0 != ReductionRA0)
                    ReduceResolution(ref HR, ReductionR0, ref AveV);
            }

            float Xoff = 0;
            float Yoff = 0;
            float X0 = 0;
            float Y0 = 0;
            // Best error-free result seen so far, used when no cycle reaches MinScore on every
            // side.
            float[,] BestXYr = new float[XYr.GetLength(0), XYr.GetLength(1)];
            float[] BestStDev = new float[StDev.GetLength(0)];
            double BestAngle = 0;
            bool ScoreReached = false;

            do
            {
                ErrorFlag = false;
                // Restored because the rotations below overwrite NumPixels/NumLines and
                // NumPixelsR/NumLinesR with rotated sizes.
                NumPixels = StartNumP;
                NumLines = StartNumL;
                NumPixelsR = NumPixelsL;
                NumLinesR = NumLinesL;
                // LR4 becomes LR0 rotated by the coarse angle; with Angle0 = 0, RotateImage makes
                // LR4 the same array as LR0.
                RotateImage(ref LR0, ref LR4, ref NumPixelsR, ref NumLinesR, ref Angle0);
                // The edge helpers clip against NumPixels0/NumLines0, so these must describe LR4.
                NumPixels0 = NumPixelsR;
                NumLines0 = NumLinesR;
                // Returns corners already scaled to full resolution but still in the frame of the
                // rotated reduced image, and Angle, the residual skew in degrees measured there.
                FindEdges0(DV0, ref LR4, ref XY, ref StDev, ref ExpVal, ref Angle, ErrorFlag);
                // Total skew relative to the original image: the residual minus the rotation
                // already applied.
                OutAngle = Angle - Angle0;
                // Maps the corners from the rotated reduced image (centre X0, Y0, scaled by
                // ReductionR0) into the original full-resolution frame (centre Xoff, Yoff) by
                // turning them back by Angle0. Input and output are the same array, which works
                // because each corner is read before it is written.
                Xoff = Convert.ToSingle(NumPixels) / 2f;
                Yoff = Convert.ToSingle(NumLines) / 2f;
                X0 = Convert.ToSingle(NumPixelsR) / 2f * ReductionR0;
                Y0 = Convert.ToSingle(NumLinesR) / 2f * ReductionR0;
                ConvertCoordinates0(ref X0, ref Y0, ref Xoff, ref Yoff, ref XY, ref XY, ref Angle0);
                // Subtracts 90 degrees when the found quadrilateral is taller than wide, so the
                // rotation below lays it on its long side.
                OutAngle = AdjustAngle(ref XY, OutAngle);
                NumPixels0 = NumPixels;
                NumLines0 = NumLines;
                // RotateImage turns by the opposite sign of OutAngle, so the sign is flipped
                // around the call and restored after it; NumPixels/NumLines now hold HRr's size.
                OutAngle = -OutAngle;
                RotateImage(ref HR, ref HRr, ref NumPixels, ref NumLines, ref OutAngle);
                OutAngle = -OutAngle;
                // Corners go from the original frame (centre of the unrotated image) into HRr's
                // frame (centre of the rotated image).
                X0 = Convert.ToSingle(NumPixels0) / 2f;
                Y0 = Convert.ToSingle(NumLines0) / 2f;
                Xoff = Convert.ToSingle(NumPixels) / 2f;
                Yoff = Convert.ToSingle(NumLines) / 2f;
                ConvertCoordinates0(ref X0, ref Y0, ref Xoff, ref Yoff, ref XY, ref XYr, ref OutAngle);
                // Replaces the four corners with an axis-aligned box in HRr.
                CorrectCornerCoordinates(ref XYr, true);
                // Refines box and angle at full resolution; it may change OutAngle and rotate HR
                // into HRr again.
                BestRectangleFit0(DV0, ref HR, ref HRr, ref XY, ref XYr, DV0.FE2D.BestFitSearchGate[1], ref OutAngle, ref ErrorFlag);
                // FindFinalScores clips against the current size of HRr.
                NumPixels0 = NumPixels;
                NumLines0 = NumLines;
                FindFinalScores(ref HRr, ref XYr, ref StDev);
                // Compares the box with the valid sizes; it may turn everything by a quarter turn
                // or move one side.
                CheckAndCorrectDimensions(DV0, ref HRr, ref validSize, ref XY, ref XYr, ref DV0.FE1D.Threshold, ref OutAngle, ref ErrorFlag);

                // Success needs no error and every side score at least MinScore; breaking here
                // keeps this cycle's HRr, XYr and OutAngle.
                if (!ErrorFlag && !(StDev[0] < DV0.FE2D.MinScore) && !(StDev[1] < DV0.FE2D.MinScore) && !(StDev[2] < DV0.FE2D.MinScore) && !(StDev[3] < DV0.FE2D.MinScore))
                {
                    ScoreReached = true;
                    break;
                }

                // The first cycle's result is stored if it had no error; later error-free cycles
                // replace the stored one only with a larger total score StDev[4].
                if (!ErrorFlag)
                {
                    if (Cycle == 0)
                    {
                        for (int s = 0; s < 5; s++)
                            BestStDev[s] = StDev[s];
                        for (int s = 0; s < XYr.GetLength(0); s++)
                        {
                            for (int v = 0; v < XYr.GetLength(1); v++)
                                BestXYr[s, v] = XYr[s, v];
                        }
                        BestAngle = OutAngle;
                    }
                    else if (BestStDev[4] < StDev[4])
                    {
                        BestAngle = OutAngle;
                        for (int s = 0; s < 5; s++)
                            BestStDev[s] = StDev[s];
                        for (int s = 0; s < XYr.GetLength(0); s++)
                        {
                            for (int v = 0; v < XYr.GetLength(1); v++)
                                BestXYr[s, v] = XYr[s, v];
                        }
                    }
                }
                Cycle++;
                ExpVal = DV0.FE2D.ExpValCoeff * Cycle;
            } while (Cycle < DV0.FE2D.MaxCycles);

            // No cycle passed. If an error-free best exists, HR is rotated again by its angle so
            // that HRr matches the restored corners and scores. With no best and a zero total
            // score, the search reports an error.
            if (!ScoreReached)
            {
                if (BestStDev[4] > 0)
                {
                    OutAngle = BestAngle;
                    ErrorFlag = false;
                    NumPixels = StartNumP;
                    NumLines = StartNumL;
                    OutAngle = -OutAngle;
                    RotateImage(ref HR, ref HRr, ref NumPixels, ref NumLines, ref OutAngle);
                    OutAngle = -OutAngle;
                    for (int s = 0; s < 5; s++)
                        StDev[s] = BestStDev[s];
                    for (int s = 0; s < XYr.GetLength(0); s++)
                    {
                        for (int v = 0; v < XYr.GetLength(1); v++)
                            XYr[s, v] = BestXYr[s, v];
                    }
                }
                if (StDev[4] == 0)
                    ErrorFlag = true;
            }

            CorrectCornerCoordinates(ref XYr, true);
            // NumPixels and NumLines are ints, so these halves are truncated: 1001 gives 500.
            X0 = NumPixels / 2;
            Y0 = NumLines / 2;
            Xoff = StartNumP / 2;
            Yoff = StartNumL / 2;
            // Negated for the inverse mapping from HRr back to the original image and left
            // negated: the value now equals the angle HR was rotated by, which FindROI reports and
            // CropROI applies.
            OutAngle = -OutAngle;
            // XYr in HRr's frame becomes XY in the original frame; the rotation centres are
            // swapped relative to the forward mapping.
            ConvertCoordinates0(ref X0, ref Y0, ref Xoff, ref Yoff, ref XYr, ref XY, ref OutAngle);
            XYx = new float[4, 4];
            // Compares the horizontal reach from corner 0 to corner 1 with that from corner 0 to
            // corner 3. When the first is smaller, the corners are relabelled one step (new 0 is
            // old 3, new 1 is old 0, and so on) into XYx for FindROI's vertical test.
            float[,] Corners = (float[,])XY.Clone();
            if (Math.Abs(Corners[0, 0] - Corners[0, 1]) < Math.Abs(Corners[0, 0] - Corners[0, 3]))
            {
                XYx[0, 0] = Corners[0, 3];
                XYx[1, 0] = Corners[1, 3];
                XYx[0, 1] = Corners[0, 0];
                XYx[1, 1] = Corners[1, 0];
                XYx[0, 2] = Corners[0, 1];
                XYx[1, 2] = Corners[1, 1];
                XYx[0, 3] = Corners[0, 2];
                XYx[1, 3] = Corners[1, 2];
            }
        }

        // Turns the angle by 90 degrees when the vertical sides are longer than the horizontal ones. //
        private float AdjustAngle(ref float[,] XY, double Angle)
        {
            // Compares squared side lengths: top (corners 0 to 1) plus bottom (3 to 2) against
            // left (0 to 3) plus right (1 to 2). Corners (0,0), (100,0), (100,300), (0,300) give
            // 20000 against 180000, so 90 is subtracted.
            float dX01 = XY[0, 0] - XY[0, 1];
            float dY01 = XY[1, 0] - XY[1, 1];
            float Top = dX01 * dX01 + dY01 * dY01;
            float dX23 = XY[0, 2] - XY[0, 3];
            float dY23 = XY[1, 2] - XY[1, 3];
            float Bottom = dX23 * dX23 + dY23 * dY23;
            float dX03 = XY[0, 0] - XY[0, 3];
            float dY03 = XY[1, 0] - XY[1, 3];
            float Left = dX03 * dX03 + dY03 * dY03;
            float dX12 = XY[0, 1] - XY[0, 2];
            float dY12 = XY[1, 1] - XY[1, 2];
            float Right = dX12 * dX12 + dY12 * dY12;
            float Horizontal = Top + Bottom;
            float Vertical = Left + Right;
            if (Horizontal < Vertical)
                return Convert.ToSingle(Angle) - 90f;
            return Convert.ToSingle(Angle);
        }

        /// <summary>
        /// Turns the four fitted lines into one skew angle in degrees. GetAllCornerAngles gives
        /// each corner's deviation from a right angle. The pair of neighbouring corners with the
        /// smallest summed deviation picks the side they share, and that side plus its two
        /// neighbouring sides are averaged through CalculateAngle.
        /// </summary>
        private float FindOutputAngle(ref float[] Acoeff, ref float[] Bcoeff)
        {
            float[] Angle = new float[4];
            float SumA = 0;
            bool ErrorFlag = false;

            float SumDif;
            float MinSumDif;

            int k, m;

            int Lidx = 0;
            int Ridx = 0;
            GetAllCornerAngles(ref Acoeff, ref Bcoeff, ref Angle, ref ErrorFlag);
            // 720 exceeds any sum of two deviations, each at most π/2, so the first pair always
            // replaces it.
            MinSumDif = 720;
            // Pairs (0,1), (1,2), (2,3) and (3,0), with m wrapping from 4 to 0. Pair (0,1) shares
            // the top line, so the top, left and right lines are used.
            for (k = 0; k < 4; k++)
            {
                m = k + 1;
                if (m > 3) m = 0;

                SumDif = Angle[k] + Angle[m];

                if (MinSumDif > SumDif)
                {
                    MinSumDif = SumDif;
                    Lidx = k;
                    Ridx = m;
                }
            }

            if (Lidx == 0 && Ridx == 1)
            {
                k = 2;
                CalculateAngle(ref Acoeff, ref Bcoeff, ref k, ref SumA);
                k = 0;
                CalculateAngle(ref Acoeff, ref Bcoeff, ref k, ref SumA);
                k = 1;
                CalculateAngle(ref Acoeff, ref Bcoeff, ref k, ref SumA);
            }
            else if (Lidx == 1 && Ridx == 2)
            {
                k = 1;
                CalculateAngle(ref Acoeff, ref Bcoeff, ref k, ref SumA);
                k = 2;
                CalculateAngle(ref Acoeff, ref Bcoeff, ref k, ref SumA);
                k = 3;
                CalculateAngle(ref Acoeff, ref Bcoeff, ref k, ref SumA);
            }
            else if (Lidx == 2 && Ridx == 3)
            {
                k = 3;
                CalculateAngle(ref Acoeff, ref Bcoeff, ref k, ref SumA);
                k = 0;
                CalculateAngle(ref Acoeff, ref Bcoeff, ref k, ref SumA);
                k = 1;
                CalculateAngle(ref Acoeff, ref Bcoeff, ref k, ref SumA);
            }
            else
            {
                k = 0;
                CalculateAngle(ref Acoeff, ref Bcoeff, ref k, ref SumA);
                k = 2;
                CalculateAngle(ref Acoeff, ref Bcoeff, ref k, ref SumA);
                k = 3;
                CalculateAngle(ref Acoeff, ref Bcoeff, ref k, ref SumA);
            }

            // SumA is the sum of three angles in radians; times 60/π it becomes their mean in
            // degrees. Three angles of 0.01 rad give 0.03 / π × 60 ≈ 0.573°.
            return (Convert.ToSingle((SumA / PiV) * 60));
        }
        private void CalculateAngle(ref float[] Acoeff, ref float[] Bcoeff, ref int k, ref float SumA)
        {
            float Angle;
            Angle = GetAngle1(ref Acoeff[k], ref Bcoeff[k]);
            if (k == 0 || k == 1)
            {
                Angle = Convert.ToSingle(Angle - PiV2);
            }
            if (Angle > PiV2)
            {
                Angle = Convert.ToSingle(Angle - PiV);
            }
            SumA = SumA + Angle;
        }
        private void FindOutAngle(ref float[] Acoeff, ref float[] Bcoeff, ref float[] Angle, int i)
        {
            if (Acoeff[i] > Bcoeff[i])
                Angle[i] = Convert.ToSingle(PiV2 - (Math.Atan(Bcoeff[i] / Acoeff[i])));
            else
                Angle[i] = Convert.ToSingle(Math.Atan(Acoeff[i] / Bcoeff[i]));
        }

        // Find and return the resulting scores for each line of a detected rectangle. // 
        private void FindFinalScores(ref byte[,] DA, ref float[,] XY, ref float[] ScoreV)
        {
            float A = 0;
            float B = 0;
            int i0 = 0;
            int j0 = 0;

            int I0 = 1;
            int It1 = 0;
            int It2 = 0;
            int j1 = 0;
            int j2 = 0;

            int NP1 = NumPixels0 - 1;
            int NL1 = NumLines0 - 1;

            if (XY[1, 0] < 0)
                XY[1, 0] = 0;
            if (XY[1, 3] < XY[1, 0])
                XY[1, 3] = XY[1, 0];
            if (XY[1, 3] > NL1)
                XY[1, 3] = NL1;
            if (XY[1, 0] > XY[1, 3])
                XY[1, 0] = XY[1, 3];

            ScoreV[0] = 0;
            float dT = XY[1, 3] - XY[1, 0];
            if (dT != 0)
            {
                A = XY[0, 3] - XY[0, 0];
                B = A / dT;
                i0 = Convert.ToInt32(XY[0, 0] - XY[1, 0] * B + 0.5);

                for (int k = Convert.ToInt32(Math.Round(XY[1, 0])); k < Convert.ToInt32(Math.Round(XY[1, 3])) + 1; k++)
			    {
			        int f = (int)(k * B + i0);    
			        It1 = f - I0; if (It1 < 0) It1 = 0; if (It1 > NP1) It1 = NP1; 
			        It2 = f + I0; if (It2 < 0) It2 = 0; if (It2 > NP1) It2 = NP1;
			        int iScoreV = Convert.ToInt32(ScoreV[0] + DA[It2, k] - DA[It1, k]);
			        ScoreV[0] = Convert.ToSingle(iScoreV);
			    }      
                if (ScoreV[0] < 0)
                    ScoreV[0] = 0;
                else
                    ScoreV[0] = ScoreV[0] / dT;
            }

            if (XY[1, 1] < 0) 
                XY[1, 1] = 0; 
            if (XY[1, 2] < XY[1, 1]) 
                XY[1, 2] = XY[1, 1]; 
            if (XY[1,2] > NL1)
                XY[1, 2] = NL1; 
            if (XY[1, 1] > XY[1, 2]) 
                XY[1, 1] = XY[1,2]; 

            ScoreV[1] = 0;
            dT = XY[1,2] - XY[1,1]; 
            if (dT != 0)
            {
                A = XY[0, 2] - XY[0, 1];
                B = A / dT;
                i0 = Convert.ToInt32(XY[0, 1] - XY[1, 1] * B + 0.5);

                for (int k = Convert.ToInt32(Math.Round(XY[1, 1])); k < Convert.ToInt32(Math.Round(XY[1, 2])) + 1; k++)
                {
                    int f = (int)(k * B + i0);
			        It1 = f - I0; if (It1 < 0) It1 = 0; if (It1 > NP1) It1 = NP1;
			        It2 = f + I0; if (It2 < 0) It2 = 0; if (It2 > NP1) It2 = NP1;
			        ScoreV[1] = ScoreV[1] + DA[It1, k] - DA[It2, k];
			    }      
                if (ScoreV[1] < 0)
                    ScoreV[1] = 0;
                else
                    ScoreV[1] = ScoreV[1] / dT;
            }

            if (XY[0, 0] < 0) 
                XY[0, 0] = 0; 
            if (XY[0, 1] < XY[0, 0]) 
                XY[0, 1] = XY[0, 0]; 
            if (XY[0, 1] > NP1)
                XY[0, 1] = NP1; 
            if (XY[0, 0] > XY[0, 1]) 
                XY[0, 0] = XY[0, 1]; 

            ScoreV[2] = 0;
            A = XY[0, 1] - XY[0, 0]; 
            if (A != 0)
            {
                dT = XY[1, 1] - XY[1, 0];
                B = dT / A;
                j0 = Convert.ToInt32(XY[1, 0] - XY[0, 0] * B + 0.5);

                for (int i = Convert.ToInt32(Math.Round(XY[0, 0])); i < Convert.ToInt32(Math.Round(XY[0, 1])) + 1; i++)
                {
                    int f = (int)(i * B + j0);
			        j1 = f - I0; if (j1 < 0) j1 = 0; if (j1 > NL1) j1 = NL1; 
			        j2 = f + I0; if (j2 < 0) j2 = 0; if (j2 > NL1) j2 = NL1;
			        ScoreV[2] = ScoreV[2] + DA[i, j2] - DA[i ,j1];
			    }      
                if (ScoreV[2] < 0)
                    ScoreV[2] = 0;
                else
                    ScoreV[2] = ScoreV[2] / A;
            }

            if (XY[0, 3] < 0) 
                XY[0, 3] = 0; 
            if (XY[0, 2] < XY[0, 3])
                XY[0, 2] = XY[0, 3]; 
            if (XY[0, 2] > NP1)
                XY[0, 2] = NP1; 
            if (XY[0, 3] > XY[0, 1])
                XY[0, 3] = XY[0, 2]; 

            ScoreV[3] = 0;
            A = XY[0, 2] - XY[0, 3]; 
            if (A != 0)
            {
                dT = XY[1, 2] - XY[1, 3]; 
                B = dT/A;
                j0 = Convert.ToInt32(XY[1, 3] - XY[0, 3] * B + 0.5);

                for (int i = Convert.ToInt32(Math.Round(XY[0, 3])); i < Convert.ToInt32(Math.Round(XY[0, 2])) + 1; i++)
                {
                    int f = (int)(i * B + j0);
			        j1 = f - I0; if (j1 < 0) j1 = 0; if (j1 > NL1) j1 = NL1; 
			        j2 = f + I0; if (j2 < 0) j2 = 0; if (j2 > NL1) j2 = NL1;
			        ScoreV[3] = ScoreV[3] + DA[i, j1] - DA[i, j2];
			    }
                if (ScoreV[3] < 0)
                    ScoreV[3] = 0;
                else
                    ScoreV[3] = ScoreV[3] / A;
            }
            ScoreV[4] = Convert.ToSingle(Math.Sqrt(ScoreV[0] * ScoreV[0] + ScoreV[1] * ScoreV[1] + ScoreV[2] * ScoreV[2] + ScoreV[3] * ScoreV[3]));
        }

        // Converts Cartesian coordinates to another coordinate system of type XYr where the coordinates are rotated by an angle Angle relative to X0 and Y0. //
        private void ConvertCoordinates0(ref float X0, ref float Y0, ref float Xoff, ref float Yoff, ref float[,] XY, ref float[,] XYr, ref double Angle)
        {
            double SA = 0;
            double CA = 0;

            if (Angle == 0)
            {
                XYr = XY;
                return;
            }

            double Angle0 = (-Angle / 180) * PiV;
            SA = Math.Sin(Angle0);
            CA = Math.Cos(Angle0);
            for (int k = 0; k < 4; k++)
            {
                ConvertCoordinates(ref X0, ref Y0, ref CA, ref SA, ref Xoff, ref Yoff, XY[0, k], XY[1, k], ref XYr[0, k], ref XYr[1, k]);
            }
        }

        // Converts Cartesian coordinates to another coordinate system where the coordinates are rotated by an angle Angle relative to X0 and Y0. //
        private void ConvertCoordinates(ref float X0, ref float Y0, ref double CosA, ref double SinA, ref float Xoff, ref float Yoff, float Xin, float Yin, ref float Xout, ref float Yout)
        {
            Xin = Xin - X0;
            Yin = Yin - Y0;

            Xout = (int)Convert.ToSingle((CosA * Xin + SinA * Yin + Xoff));
            int iVal = (int)((-SinA * Xin + CosA * Yin));
            Yout = Convert.ToSingle(iVal + Yoff);
        }

        // Sets the angle for best fit between existing and expected values. //
        private double FindBestAngle0(DefaultData DV0, int MinSizeV, ref float ExpVal, bool MomentFlag, int Thresh)
        {
            float M00 = 0;
            float Xc = 0;
            float Yc = 0;
            double M10 = 0;
            double M01 = 0;
            double M11 = 0;
            double M20 = 0;
            double M02 = 0;
            double dM = 0;

            if (MomentFlag)
            {
                int ExpX = 1;
                int ExpY = 0;
                int PosX1 = 0;
                int PosX2 = NumPixelsL - 1;
                int PosY1 = 0;
                int PosY2 = NumLinesL - 1;
                GetMoments(ref LR0, ExpX, ExpY, PosX1, PosX2, PosY1, PosY2, ref M00, ref M10, ref Thresh, ref Xc, ref Yc);
                M00 = -M00;
                ExpX = 0; ExpY = 1;
                GetMoments(ref LR0, ExpX, ExpY, PosX1, PosX2, PosY1, PosY2, ref M00, ref M01, ref Thresh, ref Xc, ref Yc);

                if (M00 == 0)
                    Angle0 = 0;
                else
                {
                    Xc = Convert.ToSingle(M10 / -M00);
                    Yc = Convert.ToSingle(M01 / -M00);
                    M00 = -M00;   // to pass the condition in routine M00 >= 0
                    ExpX = 1; ExpY = 1;
                    GetMoments(ref LR0, ExpX, ExpY, PosX1, PosX2, PosY1, PosY2, ref M00, ref M11, ref Thresh, ref Xc, ref Yc);
                    ExpX = 2; ExpY = 0;
                    GetMoments(ref LR0, ExpX, ExpY, PosX1, PosX2, PosY1, PosY2, ref M00, ref M20, ref Thresh, ref Xc, ref Yc);
                    ExpX = 0; ExpY = 2;
                    GetMoments(ref LR0, ExpX, ExpY, PosX1, PosX2, PosY1, PosY2, ref M00, ref M02, ref Thresh, ref Xc, ref Yc);
                    dM = M20 - M02;
                    if (dM == 0)
                        Angle0 = 45;
                    else
                        Angle0 = Convert.ToSingle((Math.Atan(M11 / dM * 2) / PiV) * 90);
                }
            }
            //Added to disable angle detection if there is no range to detect angle
            else if (DV0.GenD.AngleRange == 0)
            {
                Angle0 = 0;
            }
            else
            {
                Angle0 = FindBestAngle(DV0, ref MinSizeV, ref ExpVal);
            }
            return Angle0;
        }

        // Calculates the sum of shade-gradients in the rectangle (Pos1, Pos2). //
        private void GetMoments(ref byte[,] DA, int ExpX, int ExpY, int PosX1, int PosX2, int PosY1, int PosY2, ref float M00, ref double MomV, ref int Thresh, ref float Xc, ref float Yc)
        {
            MomV = 0;
            if (M00 < 0)
            {
                for (int CurL = PosY1; CurL < PosY2 + 1; CurL++)
                {
                    for (int CurP = PosX1; CurP < PosX2 + 1; CurP++)
                    {
                        if (DA[CurP, CurL] > Thresh)
                            CalcOneCycleGM(ref DA, ExpX, ExpY, CurP, CurL, Xc, Yc, ref MomV);
                    }
                }
            }
            else
            {
                M00 = 0;
                for (int CurL = PosY1; CurL < PosY2 + 1; CurL++)
                {
                    for (int CurP = PosX1; CurP < PosX2 + 1; CurP++)
                    {
                        if (DA[CurP, CurL] > Thresh)
                        {
                            CalcOneCycleGM(ref DA, ExpX, ExpY, CurP, CurL, Xc, Yc, ref MomV);
                            M00 = M00 + DA[CurP, CurL];
                        }
                    }
                }
            }
        }

        // Calculate the shade-filter in the selected cycle. //
        private void CalcOneCycleGM(ref byte[,] DA, int ExpX, int ExpY, int CurP, int CurL, float Xc, float Yc, ref double MomV)
        {
            double Cx = 0.0;
            double Cy = 0.0;

            if (ExpX == 0)
                Cx = 1;
            else if (ExpX == 1)
                Cx = Convert.ToDouble(CurP - Xc);
            else
            {
                Cx = Math.Pow(CurP - Xc, ExpX);
            }

            if (ExpY == 0)
                Cy = 1;
            else if (ExpY == 1)
                Cy = Convert.ToDouble(CurL - Yc);
            else
            {
                Cy = Math.Pow(CurL - Yc, ExpY);
            }
            MomV = MomV + Cx * Cy * DA[CurP, CurL];
        }

        // Returns the angle of skew within a predetermined threshold. //
        private double FindBestAngle(DefaultData DV0, ref int MinSizeV, ref float ExpVal)
        {
            int BestPosH = 0;
            int BestNegH = 0;
            int BestPosV = 0;
            int BestNegV = 0;
            float[] dScore = new float[5];
            float MaxScore = 0;

            NumPixels0 = NumPixelsL;
            NumLines0 = NumLinesL;
            PreprocessImage(DV0, ref LR0, ref LR1, ref LR2, ref LR4, NumPixels0, NumLines0, 0, DV0.PrpD.GateMedianF, DV0.PrpD.GateHighRankF, DV0.PrpD.GateLowPassF, DV0.PrpD.LowPassOffsV0, false, ref ExpVal);
            for (double Angle = -1.0*DV0.GenD.AngleRange; Angle < DV0.GenD.AngleRange + 1; Angle+=DV0.GenD.StepForAngle)
            {
                NumPixelsR = NumPixelsL;
                NumLinesR = NumLinesL;
                RotateImage(ref LR4, ref LR3, ref NumPixelsR, ref NumLinesR, ref Angle);
                bool tempErorFlag = false;
                FindGlobalROI(ref LR3, 0, 0, DV0.FE1D.GateHighTrans, MinSizeV, 0, ref BestPosH, ref BestNegH, ref BestPosV, ref BestNegV, ref tempErorFlag, ref dScore[0], ref dScore[1], ref dScore[2], ref dScore[3]);
                dScore[4] = dScore[0] - dScore[1] + dScore[2] - dScore[3];
                if (MaxScore < dScore[4])
                {
                    MaxScore = dScore[4];
                    Angle0 = Angle;
                }
            }

            return Angle0;
        }

        private void FindEdges0(DefaultData DV0, ref byte[,] DA, ref float[,] XY, ref float[] StDev, ref float ExpVal, ref double Angle0, bool ErrorFlag)
        {
            float[] Acoeff = new float[4];
            float[] Bcoeff = new float[4];
            float[,] EdgeArr0 = new float[2, 4];
            float[,] EdgeArr = new float[2, 4];
            float[,] EdgeArrLV = new float[2, 4];

            float[] StDev0 = new float[5];
            float[] StDevLV = new float[5];
            float[] StDevLV1 = new float[5];

            float MaxV0 = 0;
            float MaxVLV = 0;

            int[] Limit0 = new int[4];
            int[] LimitLV = new int[4];

            float LP = FindEdgesStep1a(ref DA, ref DV0, ref EdgeArr0, ref StDev0, DV0.PrpD.LowPassOffsV0, 0, ExpVal, true, ErrorFlag) / DV0.PrpD.Threshold;
            Limit0 = Limit;
            MaxV0 = FindEdgesStep1a(ref DA, ref DV0, ref EdgeArr, ref StDevLV, DV0.PrpD.LowPassOffsV1, 1, ExpVal, false, ErrorFlag) / DV0.PrpD.Threshold;
            LimitLV = Limit;
            MaxVLV = FindEdgesStep1a(ref DA, ref DV0, ref EdgeArrLV, ref StDevLV1, Convert.ToInt32(1.75 * DV0.PrpD.LowPassOffsV1), 1, ExpVal, false, ErrorFlag) / DV0.PrpD.Threshold;
            if (MaxV0 > MaxVLV)
            {
                MaxV0 = MaxVLV;
                LimitLV = Limit;
                EdgeArr = EdgeArrLV;
                StDevLV = StDevLV1;
            }
            if (LP > MaxV0)
            {
                XY = EdgeArr;
                Limit = LimitLV;
            }
            else
            {
                XY = EdgeArr0;
                Limit = Limit0;
            }
            FindEdgesStep2(DV0, ref LR1, ref XY, ref Acoeff, ref Bcoeff, ref StDev, DV0.FE2D.Threshold, DV0.FE2D.SearchSz, DV0.FE1D.GateLowPassF, DV0.FE2D.GateResults, DV0.FE2D.CorrectionFlag, ErrorFlag);
            Angle0 = FindOutputAngle(ref Acoeff, ref Bcoeff);
        }

        private void FindEdgesStep2(DefaultData DV0, ref byte[,] LR, ref float[,] XY, ref float[] Acoeff, ref float[] Bcoeff, ref float[] StDev, float Threshold, int dS0, int GateLowPass, int GateSzRes, bool CorrFlag, bool ErrorFlag)
        {
            int GateSz = GateLowPass;
            int dSl = dS0;
            int dSr = dS0;
            int dSt = dS0;
            int dSb = dS0;
            int GateSzS = GateSzRes;
            bool CorrectionFlag = CorrFlag;

            GetEdgeLineParameters(DV0, ref LR, ref XY, ref Acoeff, ref Bcoeff, ref StDev, Threshold, dSl, dSr, dSt, dSb, GateSz, GateSzS, CorrectionFlag, ErrorFlag);

            FindAllFourCorners(ref Acoeff, ref Bcoeff, ref XY, ErrorFlag);
            if (ErrorFlag)
                return;
            ScaleBackToOriginalImageResolution(DV0, ref XY);
            CheckResults(DV0, ref XY, ErrorFlag);
        }

        private void SearchForLine(DefaultData DV0, ref byte[,] DA, int PosX1, int PosX2, int PosY1, int PosY2, float Threshold, int Direction, ref float Acoeff, ref float Bcoeff, bool ErrorFlag, ref float ThrK)
        {
            float[,] c = new float[1, 1];
            float BestV0 = 0;
            float BestV = 0;
            int NumEqs0 = 0;
            int NumEqs = 0;
            int NumUnkns = 2;
            int GateSz2 = DV0.FE1D.GateSz2 * 2 + 1;

            if (PosX1 < 0) PosX1 = 0; if (PosX2 > NumPixels0 - 1) PosX2 = NumPixels0 - 1;
            if (PosY1 < 0) PosY1 = 0; if (PosY2 > NumLines0 - 1) PosY2 = NumLines0 - 1;

            float[] Tmp = new float[GateSz2 + 1];
            int BestVP = 0;
            int CL = 0;
            int CP = 0;
            string CurErr = "";
            if (Direction == 0 || Direction == 2)
            {
                if (PosY2 <= PosY1)
                {
                    Acoeff = 0;
                    if (PosY2 == PosY1)
                    {
                        if (BestVP == 0)
                            Bcoeff = 0;
                        else
                            Bcoeff = 1/PosY1;
                    }
                    else
                        Bcoeff = 2/(PosY1 + PosY2);
                    return;
                }
                NumEqs = 0;
                NumEqs0 = 0;
                int MinEqs = PosY2 - PosY1 + 1;
                bool LeftRightFlag = false;
                if (Direction == 0)
                    LeftRightFlag = true;                         //left to right transitions -> dark to light
                else
                    LeftRightFlag = false;                        //right to left transitions-> light to dark
                for (int LastRow = PosY1; LastRow < PosY2 + 1; LastRow++)
                {
                    FindHighestTransitionInX(ref DA, PosX1, PosX2, LastRow, Threshold, LeftRightFlag, ref BestV, ref BestVP);
                    if (BestV > 0)
                        BestV0 = BestV0 + BestV * BestV;
                }
                if (BestV0 > 0)
                {
                    BestV0 = Convert.ToSingle(Math.Sqrt(BestV0 / MinEqs));
                    ThrK = 0.9f;
                    CreateArrayForHoriz(ref DA, ref c, ref BestV0, ref ThrK, ref MinEqs, ref PosY1, ref PosY2, ref PosX1, ref PosX2, ref NumEqs, ref NumUnkns, ref Threshold, ref Direction, ref BestV, BestVP, ref CL);
                    if (NumEqs <= 1)
                    {
                        ThrK = 0.5f;
                        CreateArrayForHoriz(ref DA, ref c, ref BestV0, ref ThrK, ref MinEqs, ref PosY1, ref PosY2, ref PosX1, ref PosX2, ref NumEqs, ref NumUnkns, ref Threshold, ref Direction, ref BestV, BestVP, ref CL);
                    }
                    if (NumEqs <= 1)
                    {
                        ThrK = 0.5f;
                        CreateArrayForHoriz(ref DA, ref c, ref BestV0, ref ThrK, ref MinEqs, ref PosY1, ref PosY2, ref PosX1, ref PosX2, ref NumEqs, ref NumUnkns, ref Threshold, ref Direction, ref BestV, BestVP, ref CL);
                    }
                }
                if (NumEqs <= 1)
                {
                    ThrK = 0.0f;
                    CreateArrayForHoriz(ref DA, ref c, ref BestV0, ref ThrK, ref MinEqs, ref PosY1, ref PosY2, ref PosX1, ref PosX2, ref NumEqs, ref NumUnkns, ref Threshold, ref Direction, ref BestV, BestVP, ref CL);
                }
                int NP = NumEqs;
                for (int i = DV0.FE1D.GateSz2; i < NP - DV0.FE1D.GateSz2 + 1; i++)
                {
                    for (int k = -DV0.FE1D.GateSz2; k < DV0.FE1D.GateSz2 + 1; k++)
                        Tmp[k + DV0.FE1D.GateSz2] = c[i + k, 1];
                    SortElementsInTempArray(ref Tmp, ref GateSz2);
                    c[i, 1] = Tmp[DV0.FE1D.GateSz2];

                }
            }
            else if (Direction == 1 || Direction == 3)
            {
                if (PosX2 <= PosX1)
                {
                    if (PosX2 == PosX1)
                    {
                        if (BestVP == 0)
                            Acoeff = 0;
                        else
                            Acoeff = Convert.ToSingle(Math.Round(1f/PosX1));
                    }
                    else
                        Acoeff = Convert.ToSingle(Math.Round(2f/(PosX1 + PosX2)));
                    Bcoeff = 0;
                    return;
                }
                NumEqs = 0;
                NumEqs0 = 0;
                int MinEqs = PosX2 - PosX1 + 1;
                bool TopDownFlg = false;

                if (Direction == 1)
                    TopDownFlg = true;                        //top-down transitions -> dark to light
                else
                    TopDownFlg = false;                       //bottom-up transitions-> light to dark
                for (int LastColumn = PosX1; LastColumn < PosX2 + 1; LastColumn++)
                {
                    FindHighestTransitionInY(ref DA, ref PosY1, ref PosY2, ref LastColumn, ref Threshold, TopDownFlg, ref BestV, ref BestVP);
                    if (BestV > 0)
                        BestV0 = BestV0 + BestV * BestV;
                }
                if (BestV0 > 0)
                {
                    BestV0 = Convert.ToSingle(Math.Sqrt(BestV0 / MinEqs));
                    ThrK = 0.9f;
                    CreateArrayForVert(ref DA, ref c, ref BestV0, ref ThrK, ref MinEqs, ref PosY1, ref PosY2, ref PosX1, ref PosX2, ref NumEqs, ref NumUnkns, ref Threshold, ref Direction, ref BestV, BestVP, ref CP);
                    if (NumEqs <= 1)
                    {
                        ThrK = 0.5f;
                        CreateArrayForVert(ref DA, ref c, ref BestV0, ref ThrK, ref MinEqs, ref PosY1, ref PosY2, ref PosX1, ref PosX2, ref NumEqs, ref NumUnkns, ref Threshold, ref Direction, ref BestV, BestVP, ref CP);
                    }
                    if (NumEqs <= 1)
                    {
                        ThrK = 0.5f;
                        CreateArrayForVert(ref DA, ref c, ref BestV0, ref ThrK, ref MinEqs, ref PosY1, ref PosY2, ref PosX1, ref PosX2, ref NumEqs, ref NumUnkns, ref Threshold, ref Direction, ref BestV, BestVP, ref CP);
                    }
                }
                if (NumEqs <= 1)
                {
                    ThrK = 0.0f;
                    CreateArrayForVert(ref DA, ref c, ref BestV0, ref ThrK, ref MinEqs, ref PosY1, ref PosY2, ref PosX1, ref PosX2, ref NumEqs, ref NumUnkns, ref Threshold, ref Direction, ref BestV, BestVP, ref CP);
                }
                int NP = NumEqs;
                for (int i = DV.FE1D.GateSz2; i < NP - DV.FE1D.GateSz2 + 1; i++)
                {
                    for (int k = -DV.FE1D.GateSz2; k < DV.FE1D.GateSz2 + 1; k++)
                        Tmp[k + DV.FE1D.GateSz2] = c[i + k, 2];
                    SortElementsInTempArray(ref Tmp, ref GateSz2);
                    c[i, 2] = Tmp[DV.FE1D.GateSz2];
                }
            }
            CurErr = "";
            BestFitMxN(ref NumEqs, ref NumUnkns, ref c, ref CurErr);
            if (CurErr == "" && c[0, 2] != 0)
            {
                if (Direction == 0 || Direction == 2)
                {
                    Acoeff = Convert.ToSingle(1/c[0, 2]);
                    Bcoeff = Convert.ToSingle(-c[0, 1]/c[0, 2]);
                }
                else
                {
                    Acoeff = Convert.ToSingle(-c[0, 1]/c[0, 2]);
                    Bcoeff = Convert.ToSingle(1/c[0, 2]);
                }
                ErrorFlag = false;
            }
            else
            {
                switch (Direction)
                {
                    case 0:
                    case 2:
                        float iPos1 = Convert.ToSingle(PosX1 + PosX2);
                        Acoeff = 2f / iPos1;
                        Bcoeff = 0;
                        break;

                    case 1:
                    case 3:
                        float iPos2 = Convert.ToSingle(PosY1 + PosY2);
                        Acoeff = 0;
                        Bcoeff = 2f / iPos2;
                        break;
                    default:
                        Acoeff = 0;
                        Bcoeff = 0;
                        break;
                }
                if(!String.IsNullOrEmpty (CurErr))
                    ErrorFlag = true;
            }
        }

        private void CreateArrayForHoriz(ref byte[,] DA, ref float[,] c, ref float BestV0, ref float ThrK, ref int NumEqs0,
            ref int PosY1, ref int PosY2, ref int PosX1, ref int PosX2, ref int NumEqs, ref int NumUnkns,
            ref float Threshold, ref int Direction, ref float BestV, int BestVP, ref int CL)
        {
            c = new float[NumEqs0 + 1, NumUnkns + 2];
            BestV0 = BestV0 * ThrK;
            NumEqs = NumEqs0;
            bool LeftRightFlag = false;
            if (Direction == 0)
                LeftRightFlag = true;    //left to right transitions
            else
                LeftRightFlag = false;   //right to left transitions
            for (int LastRow = PosY1; LastRow < PosY2 + 1; LastRow++)
            {
                FindHighestTransitionInX(ref DA, PosX1, PosX2, LastRow, Threshold, LeftRightFlag, ref BestV, ref BestVP);
                BestVP = Math.Abs(BestVP);
                if (BestV >= BestV0)
                {
                    CL = LastRow - PosY1 + 1 + NumEqs - NumEqs0;
                    c[CL, 1] = LastRow;
                    c[CL, 2] = 1;
                    c[CL, 3] = BestVP;
                }
                else
                { 
                    NumEqs = NumEqs - 1;
                }
            }
            
        }

        private void CreateArrayForVert(ref byte[,] DA, ref float[,] c, ref float BestV0, ref float ThrK, ref int NumEqs0,
            ref int PosY1, ref int PosY2, ref int PosX1, ref int PosX2, ref int NumEqs, ref int NumUnkns,
            ref float Threshold, ref int Direction, ref float BestV, int BestVP, ref int CP)
        {
            c = new float[NumEqs0 + 1, NumUnkns + 2];
            BestV0 = BestV0 * ThrK;
            NumEqs = NumEqs0;
            bool TopDownFlg = false;
            if (Direction == 1)
                TopDownFlg = true;      //top-down transitions
            else
                TopDownFlg = false;     //bottom-up transitions
            for (int LastColumn = PosX1; LastColumn < PosX2 + 1; LastColumn++)
            {
                FindHighestTransitionInY(ref DA, ref PosY1, ref PosY2, ref LastColumn, ref Threshold, TopDownFlg, ref BestV, ref BestVP);
                BestVP = Math.Abs(BestVP);
                
                if (BestV >= BestV0)
                {
                    CP = LastColumn - PosX1 + 1 + NumEqs - NumEqs0;
                    c[CP, 1] = LastColumn;
                    c[CP, 2] = 1;
                    c[CP, 3] = BestVP;                    
                }
                else
                    NumEqs = NumEqs - 1;
            }
            
        }

        // Sort Tmp using .Net sorting. //
        private void SortElementsInTempArray(ref float[] Tmp, ref int NumEls)
        {
            System.Collections.ArrayList arrayListTemp = new System.Collections.ArrayList(Tmp);
            arrayListTemp.Sort();
            arrayListTemp.Reverse();
            arrayListTemp.CopyTo(Tmp);
        }

        // Reduce resolution by ReduceRoi. //
        private void ReduceResolution(ref byte[,] HR, int ReduceCoeff, ref float AveV)
        {
            NumPixelsL = NumPixels / ReduceCoeff;
            NumLinesL = NumLines / ReduceCoeff;
            NumBits = 32;
            LR0 = new byte[NumPixelsL, NumLinesL];
            LR1 = new byte[NumPixelsL, NumLinesL];
            LR2 = new byte[NumPixelsL, NumLinesL];
            LR3 = new byte[NumPixelsL, NumLinesL];
            BA1x = new byte[(NumBits / 8), NumPixelsL, NumLinesL];
            int CurPL = 0;
            int CurLL = 0;
            if (ReduceCoeff > 1)
            {
                int ReductionRm1 = ReduceCoeff - 1;
                int NP1 = NumPixels - 1;
                int NL1 = NumLines - 1;
                for (int CurL = 0; CurL < NL1 + 1; CurL = CurL + ReduceCoeff)
                {
                    for (int CurP = 0; CurP < NP1 + 1; CurP = CurP + ReduceCoeff)
                    {
                        int N = 0;
                        float V = 0;
                        int FinalL = CurL + ReductionRm1;
                        if (FinalL > NL1)
                            FinalL = NL1;
                        for (int CurL1 = CurL; CurL1 < FinalL + 1; CurL1++)
                        {
                            int FinalP = CurP + ReductionRm1;
                            if (FinalP > NP1)
                                FinalP = NP1;
                            for (int CurP1 = CurP; CurP1 < FinalP + 1; CurP1++)
                            {
                                V = V + HR[CurP1, CurL1];
                                N++;
                            }
                        }
                        CurLL = CurL / ReduceCoeff;
                        CurPL = CurP / ReduceCoeff;
                        if (CurPL > NumPixelsL - 1)
                            CurPL = NumPixelsL - 1;
                        if (CurLL > NumLinesL - 1)
                            CurLL = NumLinesL - 1;
                        LR0[CurPL, CurLL] = (byte)(Math.Round(V / N, 0));
                        AveV = AveV + LR0[CurPL, CurLL] * LR0[CurPL, CurLL];
                    }
                }
                AveV = Convert.ToSingle(Math.Sqrt(AveV / (Convert.ToSingle(NumPixelsL) * NumLinesL)));
            }
            else
                LR0 = (byte[,])HR.Clone();
        }

        private void FindBestPosAndNeg(ref byte[,] DA, int GateSzLP, int GateSzR, int GaurdBandV, int Pos1, int Pos2, int GateSzHT, int MinSizeV, bool HorizontalFlag, ref int BestPos, ref int BestNeg, ref float PosVal, ref float NegVal, bool AdaptationFlag)
        {
            float[] SumArr;
            int NP = NumPixels0 - 1;
            int NL = NumLines0 - 1;
            int LastEnd;
            int Delta;

            if (HorizontalFlag)
            {
                SumArr = new float[NumPixels0 + 1];
                SumArr[0] = NumPixels0;
                for (int i = 0; i < NP + 1; i++)
                {
                    int j = i + 1;
                    if (AdaptationFlag)
                    {
                        for (int k = 0; k < Pos1; k++)
                            SumArr[j] = SumArr[j] - DA[i, k];
                    }
                    for (int k = Pos1; k < Pos2 + 1; k++)
                    {
                        SumArr[j] = SumArr[j] + DA[i, k];
                    }
                    if (AdaptationFlag)
                    {
                        for (int k = Pos2 + 1; k < NL + 1; k++)
                            SumArr[j] = SumArr[j] - DA[i, k];
                    }
                    if (SumArr[j] < 0)
                        SumArr[j] = 0;
                }
            }
            else
            {
                SumArr = new float[NumLines0 + 1];
                SumArr[0] = NumLines0;
                for (int i = 0; i < NL + 1; i++)
                {
                    int j = i + 1;
                    if (AdaptationFlag)
                    {
                        for (int k = 0; k < Pos1; k++)
                            SumArr[j] = SumArr[j] - DA[k, i];
                    }
                    for (int k = Pos1; k < Pos2 + 1; k++)
                        SumArr[j] = SumArr[j] + DA[k, i];
                    if (AdaptationFlag)
                    {
                        for (int k = Pos2 + 1; k < NP + 1; k++)
                            SumArr[j] = SumArr[j] - DA[k, i];
                    }
                    if (SumArr[j] < 0)
                        SumArr[j] = 0;
                }
            }

            LowPassFilter1(ref SumArr, GateSzLP);
            RankFilter1(ref SumArr, GateSzR, GateSzR);
            LastEnd = 0;
            Delta = 0;

            while (true)
            {
                FindHighestTransition(ref SumArr, GateSzHT, ref LastEnd, (int)(SumArr[0] - 1), true, ref BestPos, ref PosVal);
                FindHighestTransition(ref SumArr, GateSzHT, ref LastEnd, (int)(SumArr[0] - 1), false, ref BestNeg, ref NegVal);
                if (LastEnd == BestNeg)
                {
                    break;
                }else if (BestNeg - BestPos >= MinSizeV)
                {
                    break;
                }
                LastEnd = BestNeg;
            }
            if (BestNeg - BestPos < MinSizeV)
            {
                Delta = BestNeg - MinSizeV;
                int BestNeg0 = 0;
                while (true)
                {
                    if (Delta < 0)
                        Delta = 0;
                    int LastEnd0 = 0;
                    FindHighestTransition(ref SumArr, GateSzHT, ref LastEnd0, Delta, true, ref BestPos, ref PosVal);
                    FindHighestTransition(ref SumArr, GateSzHT, ref LastEnd0, Delta, false, ref BestNeg0, ref NegVal);
                    if (Delta <= BestPos || BestNeg - BestPos >= MinSizeV)
                        break;
                    Delta = BestNeg0 - MinSizeV;
                    if (Delta == 0)
                        break;
                }
            }
        }

        // Finds the highest transition within range. //
        private void FindHighestTransition(ref float[] SumArr, int GateSz, ref int StartPoint, int EndPoint, bool PositiveTransFlag, ref int BestP, ref float BestVP)
        {
            BestVP = 0;
            float DV = 0;
            if (PositiveTransFlag)
            {
                for (int i = StartPoint + GateSz; i < EndPoint - GateSz + 1; i++)
                {
                    DV = 0;
                    DV = SumArr[i + GateSz] - SumArr[i - GateSz];
                    if (BestVP < DV)
                    {
                        BestVP = DV;
                        BestP = i;
                    }
                }
            }
            else
            {
                for (int i = StartPoint + GateSz; i < EndPoint - GateSz + 1; i++)
                {
                    DV = 0;
                    DV = SumArr[i + GateSz] - SumArr[i - GateSz];
                    if (BestVP > DV)
                    {
                        BestVP = DV;
                        BestP = i;
                    }
                }
            }
        }

        private void FindHighestTransitionInX(ref byte[,] DA, int PosX1, int PosX2, int CurL, float Threshold, bool PositiveTransFlag, ref float BestV, ref int BestP)
        {
            int NP1 = NumPixels0 - 1;
            byte[] Tmp = new byte[NP1 + 1];

            if (PosX1 < 0)
                PosX1 = 0;
            if (PosX2 < 0)
                PosX2 = 0;
            if (PosX2 > NP1)
                PosX2 = NP1;
            if (PosX1 > NP1)
                PosX1 = NP1;
            if (PosX1 > PosX2)
                PosX1 = PosX2;
            if (PosX2 < PosX1)
                PosX2 = PosX1;

            BestV = 0;
            float BestPF = -(PosX1 + PosX2);
            BestP = Convert.ToInt32(Math.Round((double)(BestPF / 2)));       
            if (PosX1 == PosX2)
                return;

            float Spread = 0;
            NormalizeSegment(ref DA, 0, PositiveTransFlag, CurL, PosX1, PosX2, ref Spread, ref Tmp);
            if (Spread == 0)
                return;
            int BestP0 = 0;
            if (PositiveTransFlag)
            {
                for (int i = PosX2 - 1; i > PosX1 - 1; i--)
                {
                    BestP0 = i + 1;
                    if (Tmp[BestP0] - Tmp[i] > Threshold)
                    {
                        BestV = 0;
                        BestV = DA[BestP0, CurL] - DA[i, CurL];
                        BestP = i;
                        break;
                    }
                }
            }
            else
            {
                for (int i = PosX1; i < PosX2; i++)
                {
                    BestP0 = i + 1;
                    if (Tmp[i] - Tmp[BestP0] > Threshold)
                    {
                        BestV = DA[i, CurL] - DA[BestP0, CurL];
                        BestP = i;
                        break;
                    }
                }
            }
            if (BestV == 0)
            {
                BestPF = -(PosX1 + PosX2);
                BestP = Convert.ToInt32(Math.Round((double)BestPF / 2));
            }
        }

        private void FindHighestTransitionInY(ref byte[,] DA, ref int PosY1, ref int PosY2, ref int CurP, ref float Threshold, bool PositiveTransFlag, ref float BestV, ref int BestP)
        {
            int NL1 = NumLines0 - 1;
            byte[] Tmp = new byte[NL1 + 1];

            if (PosY1 < 0)
                PosY1 = 0;
            if (PosY2 < 0)
                PosY2 = 0;
            if (PosY2 > NL1)
                PosY2 = NL1;
            if (PosY1 > NL1)
                PosY1 = NL1;
            if (PosY1 > PosY2)
                PosY1 = PosY2;
            if (PosY2 < PosY1)
                PosY2 = PosY1;

            BestV = 0;
            float BestPF = -(PosY1 + PosY2);
            BestP = Convert.ToInt32(Math.Round((double)(BestPF / 2))); 
            if (PosY1 == PosY2)
                return;

            float Spread = 0;
            NormalizeSegment(ref DA, 1, PositiveTransFlag, CurP, PosY1, PosY2, ref Spread, ref Tmp);
            if (Spread == 0)
                return;

            int BestP0 = 0;
            if (PositiveTransFlag)
            {
                for (int i = PosY2 - 1; i > PosY1 - 1; i--)
                {
                    BestP0 = i + 1;
                    if (Tmp[BestP0] - Tmp[i] > Threshold)
                    {
                        BestV = DA[CurP, BestP0] - DA[CurP, i];
                        BestP = i;
                        break;
                    }
                }
            }
            else
            {
                for (int i = PosY1; i < PosY2; i++)
                {
                    float Tmparr = 0;
                    BestP0 = i + 1;
                    if (Tmparr + Tmp[i] - Tmp[BestP0] > Threshold)
                    {
                        BestV = DA[CurP, i] - DA[CurP, BestP0];
                        BestP = i;
                        break;
                    }
                }
            }
            if (BestV == 0)
            {
                BestPF = -(PosY1 + PosY2);
                BestP = Convert.ToInt32(Math.Round((double)BestPF / 2));
            } 
        }

        // Finds the intersection of two lines. //
        private void FindLinesIntersection(ref float Acoeff1, ref float Bcoeff1, ref float Acoeff2, ref float Bcoeff2, ref float Xpos, ref float Ypos, bool ErrorFlag)
        {
            float Aue = 0;
            if (Acoeff1 == 0.0 && Bcoeff1 == 0.0 || Acoeff2 == 0.0 && Bcoeff2 == 0.0)
                return;
            if (Acoeff1 == 0.0 && Acoeff2 == 0.0 || Bcoeff1 == 0.0 && Bcoeff2 == 0.0)
                return;
            if (Acoeff1 == 0.0)
            {
                Ypos = 1f / Bcoeff1;
                Xpos = (1f - Bcoeff2 * Ypos) / Acoeff2;
            }
            else if (Bcoeff1 == 0.0)
            {
                Xpos = 1f / Acoeff1;
                Ypos = (1f - Acoeff2 * Xpos) / Bcoeff2;
            }
            else if (Acoeff2 == 0.0)
            {
                Ypos = 1f / Bcoeff2;
                Xpos = (1f - Bcoeff1 * Ypos) / Acoeff1;
            }
            else if (Bcoeff2 == 0.0)
            {
                Xpos = 1f / Acoeff2;
                Ypos = (1f - Acoeff1 * Xpos) / Bcoeff1;
            }
            else if (Math.Abs(Acoeff1) >= Math.Abs(Acoeff2) && Math.Abs(Acoeff1) >= Math.Abs(Bcoeff1) && Math.Abs(Acoeff1) >= Math.Abs(Bcoeff2))
            {
                Aue = Acoeff2 / Acoeff1;
                Ypos = (1f - Aue) / (Bcoeff2 - Bcoeff1 * Aue);
                Xpos = (1f - Bcoeff1 * Ypos) / Acoeff1;
            }
            else if (Math.Abs(Acoeff2) >= Math.Abs(Acoeff1) && Math.Abs(Acoeff2) >= Math.Abs(Bcoeff1) && Math.Abs(Acoeff2) >= Math.Abs(Bcoeff2))
            {
                Aue = Acoeff1 / Acoeff2;
                Ypos = (1f - Aue) / (Bcoeff1 - Bcoeff2 * Aue);
                Xpos = (1f - Bcoeff2 * Ypos) / Acoeff2;
            }
            else if (Math.Abs(Bcoeff1) >= Math.Abs(Acoeff1) && Math.Abs(Bcoeff1) >= Math.Abs(Acoeff2) && Math.Abs(Bcoeff1) >= Math.Abs(Bcoeff2))
            {
                Aue = Bcoeff2 / Bcoeff1;
                Xpos = (1f - Aue) / (Acoeff2 - Acoeff1 * Aue);
                Ypos = (1f - Acoeff1 * Xpos) / Bcoeff1;
            }
            else
            {
                Aue = Bcoeff1 / Bcoeff2;
                Xpos = (1f - Aue) / (Acoeff1 - Acoeff2 * Aue);
                Ypos = (1f - Acoeff2 * Xpos) / Bcoeff2;
            }
            ErrorFlag = false;
        }

        // Best fit for overly determined equation (Ax = b). // 
        private void BestFitMxN(ref int NumEquations, ref int NumUnknowns, ref float[,] c, ref string CurErr)
        {
            if (NumEquations < NumUnknowns)
            {
                CurErr = "Not Enough Equations";
                return;
            }
            if (NumUnknowns < 1)
            {
                CurErr = "Nothing to do";
                return;
            }
            int j1 = 0;
            int NumCols = NumUnknowns + 1;
            CurErr = "";
            int i = 0;
            
            double[,] Ab = new double[NumEquations + 1,NumCols + 1];
            double[] Bb = new double[NumEquations + 1];
            double temp = 0; double temp2 = 0; double sum = 0;
            if (NumEquations == NumUnknowns)
            {
                for (i = 1; i < NumEquations + 1; i++)
                {
                    for (int j = 1; j < NumUnknowns + 2; j++)
                    {
                        Ab[i, j] = c[i, j];
                    }                    
                }
            }
            else
            {

                for (i = 1; i < NumEquations + 1; i++)
                {
                    for (int j = 1; j < NumUnknowns + 1; j++)
                    {
                        Bb[i] = Bb[i] + Convert.ToDouble(c[i, j]) * c[i, j];
                    }
                    if (Bb[i] == 0)
                    {
                        CurErr = "Illegal Values of Coefficients";
                        break;
                    }
                }
                if (CurErr != "")
                {
                    return;
                }
                for (int col = 1; col < NumCols + 1; col++)
                {
                    for (int i1 = 1; i1 < NumUnknowns + 1; i1++)
                    {
                        for (int j = 1; j < NumEquations + 1; j++)
                        {
                            Ab[i1, col] = Ab[i1, col] + Convert.ToDouble(c[j, i1]) * c[j, col];
                        }
                    }
                }
            }
            for (int K = 1; K < NumUnknowns + 1; K++)
            {
                temp = Ab[K, K];
                //determination of the row with the largest absolute value in column K, below and including main diagonal K, K.
                for (int K1 = K; K1 < NumUnknowns + 1; K1++)
                {
                    if (Math.Abs(Ab[K1, K]) > Math.Abs(temp))
                    {
                        temp = Ab[K1, j1];
                        for (int col = 1; col < NumCols + 1; col++)
                        {
                            temp2 = Ab[K1, col];
                            Ab[K1, col] = Ab[K, col];
                            Ab[K, col] = temp2;                            
                        }
                    }
                }
                //triangulization, from above using standard elementary operations.
                for (int col = NumCols - K; col > -1; col--)
                {
                    if (Ab[K, K] == 0)
                    {
                        CurErr = "No Solution";
                        break;
                    }
                    Ab[K, K + col] = Ab[K, K + col] / Ab[K, K];
                    for (int j = 1; j < NumUnknowns - K + 1; j++)
                    {
                        Ab[K + j, K + col] = Ab[K + j, K + col] - Ab[K, K + col] * Ab[K + j, K];
                    }
                }
                if (CurErr != "")
                {
                    break;
                }
            }
            if (CurErr != "")
            {
                return;
            }

            //Back Substitution
            c[0, NumUnknowns] = Convert.ToSingle(Ab[NumUnknowns, NumCols]);
            for (int K = NumUnknowns - 1; K > 0; K--)
            {
                sum = 0;
                for (int j = K; j < NumUnknowns + 1; j++)
                    sum += c[0, j] * Ab[K, j];
                c[0, K] = Convert.ToSingle(Ab[K, NumCols] - sum);
            }
        }

        // Low pass filter in 1D. //
        private void LowPassFilter1(ref float[] Arr, int GateSz)
        {
            if (GateSz < 1)
                return;
            float[] Arr0 = new float[(int)Arr[0]];
            Arr0[0] = Arr[0];
            int NP = GateSz * 2 + 1;

            for (int CurP = GateSz + 1; CurP < Arr[0] - GateSz; CurP++)
            {
                for (int Gx = -GateSz; Gx < GateSz + 1; Gx++)
                    Arr0[CurP] = Arr0[CurP] + Arr[CurP + Gx];
                Arr0[CurP] = Arr0[CurP] / NP;
            }
            for (int CurP = GateSz + 1; CurP < Arr[0] - GateSz; CurP++)
            {
                Arr[CurP] = Arr0[CurP];
            }
        }

        // Find the edge, starting in X. //
        private void FindEdgeAlongLineX(ref byte[,] LR, ref float Xpos1, ref float Ypos1, ref float Xpos2, ref float Ypos2, int dS, int GateSz, float Threshold, bool PositiveTransFlag, ref float[,] EdgeInfo, ref float Acoeff, ref float Bcoeff, ref float BestV0)
        {
            int NLm1;
            float dY;
            int N;

            int iVal = 0;

            float dX;
            int J0;
            int Jl;
            int Jr;
            int BestP;
            int BestN;
            float Precise;

            dY = Ypos1 - Ypos2;
            if (dY <= 0)
                return;
            dX = Xpos1 - Xpos2;
            EdgeInfo = new float[2, System.Convert.ToInt32(dY) + 1];
            NLm1 = NumLines0 - 1;
            BestV0 = 0;
            N = 0;
            if ((dX == 0 && Xpos1 + dS < Limit[0]) || Xpos1 - dS > Limit[1])
            {
		        iVal = Convert.ToInt32(Ypos2 + 1);
                for (int I0 = iVal; I0 < Convert.ToInt32(Ypos1); I0++)
                {
                    if (I0 > 0 && I0 < NLm1)
                    {
                        N++;
                        EdgeInfo[0, N] = Xpos1;
                        EdgeInfo[1, N] = I0;
                    }
                }
                EdgeInfo[0, 0] = N;
            }
            else
            {
                float A = dX / dY;
                BestP = 0;
                BestN = 0;
                Jl = 0;
                Jr = 0;
                Precise = 0;
                iVal = Convert.ToInt32(Ypos2 + 1);
		        for (int I0 = iVal; I0 < Convert.ToInt32(Ypos1); I0++)
                {
                    if (I0 > 0 && I0 < NLm1)
                    {                        
                        J0 = Convert.ToInt32(Math.Round((double)(A * (I0 - Ypos1) + Xpos1)));                        
                        Jl = J0 - dS;
                        Jr = J0 + dS;
                        if (Jr >= Limit[0] && Jl <= Limit[1])
                        {
                            if (Jl < Jr)
                            {
					            FindHighestTransitionInX(ref LR, J0 - dS, J0 + dS, Convert.ToInt32(I0), Threshold, PositiveTransFlag, ref Precise, ref BestP);
                                if (BestP >= 0)
                                    BestV0 = BestV0 + Precise;
                                BestP = Math.Abs(BestP);
                                N++;                                
                                EdgeInfo[0, N] = Convert.ToInt32(BestP + 1);
                                EdgeInfo[1, N] = Convert.ToInt32(I0);
                            }
                        }
                    }
                }
                EdgeInfo[0, 0] = N;
                if (N == 0)
                    BestV0 = 0;
                else
                    BestV0 = (BestV0) / N ;
                float Res = 0;
                bool ConvertFlag = false;
                GetLineParameters(ref EdgeInfo, 1, ref Acoeff, ref Bcoeff, ref Res, ConvertFlag, false);
                if (GateSz > 0)
                    FilterResults(ref EdgeInfo, 0, GateSz);
            }
        }

        // Find the edge starting in Y. //
        private void FindEdgeAlongLineY(ref byte[,] LR, ref float Xpos1, ref float Ypos1, ref float Xpos2, ref float Ypos2, int dS, int GateSz, float Threshold, bool PositiveTransFlag, ref float[,] EdgeInfo, ref float Acoeff, ref float Bcoeff, ref float BestV0)
        {
            int NPm1;
            float dX;
            int NP;

            float dY;
            float A;
            int J0;
            int Jl;
            int Jr;
            int BestP;
            int BestN;
            float Precise;

            dX = Xpos1 - Xpos2;
            if (dX <= 0)
                return;
            dY = Ypos1 - Ypos2;
            NP = Convert.ToInt32(Math.Round((double)dX, 0));
            EdgeInfo = new float[2, NP + 1];
            NPm1 = NumPixels0 - 1;
            BestV0 = 0;
            int N = 0;
            if ((dY == 0 && Ypos1 + dS < Limit[2]) || Ypos1 - dS > Limit[3])
            {
                for (int i = Convert.ToInt32(Xpos2) + 1; i < Convert.ToInt32(Xpos1); i++)
                {
                    if (i > 0 && i < NPm1)
                    {
                        N++;
                        EdgeInfo[0, N] = i;
                        EdgeInfo[1, N] = Ypos1;
                    }
                }
                EdgeInfo[0, 0] = N;
            }
            else
            {
                A = dY / dX;
                BestP = 0;
                BestN = 0;
                Jl = 0;
                Jr = 0;
                Precise = 0;
                for (int i = Convert.ToInt32(Xpos2 + 1); i < Convert.ToInt32(Xpos1); i++)
                {
                    if (i > 0 && i < NPm1)
                    {
                        J0 = Convert.ToInt32(Math.Round((double)(A * (i - Xpos1) + Ypos1)));  
                        Jl = J0 - dS; Jr = J0 + dS;
                        if (Jr >= Limit[2] && Jl <= Limit[3])
                        {
                             if (Jl < Jr)
                             {
                                FindHighestTransitionInY(ref LR, ref Jl, ref Jr, ref i, ref Threshold, PositiveTransFlag, ref Precise, ref BestP);
                                if (BestP >= 0)
                                    BestV0 = BestV0 + Precise;
                                BestP = Math.Abs(BestP);
                                N++;
                                EdgeInfo[0, N] = Convert.ToInt32(i);
                                EdgeInfo[1, N] = BestP + 1;
                             }
                        }
                    }
                }
                EdgeInfo[0,0] = N;
                if (N == 0)
                    BestV0 = 0;
                else
                    BestV0 = BestV0 / N;
                float Res = 0;
                bool ConvertFlag = false;
                GetLineParameters(ref EdgeInfo, 2, ref Acoeff, ref Bcoeff, ref Res, ConvertFlag, false);
                if (GateSz > 0)
                {
                    FilterResults(ref EdgeInfo, 1, GateSz);
                }
            }
        }

        // Helper function for FindEdgeAlongLineX/Y. //
        private void FilterResults(ref float[,] EdgeInfo, int ChID, int GateSz)
        {
            long[] Wx = new long[Convert.ToInt32(EdgeInfo[0,0]) + 1];
            int NP = GateSz * 2 + 1;
            for (int i = GateSz + 1; i < EdgeInfo[0,0] - GateSz + 1; i++)
            {
                float SU = 0;
                for (int i1 = -GateSz; i1 < GateSz + 1; i1++)
                {
                    SU = SU + EdgeInfo[ChID, i + i1];
                }
                Wx[i] = (long)Math.Round((double)(SU/NP), 0);
            }
            for (int i = GateSz + 1; i < EdgeInfo[0,0] - GateSz + 1; i++)
            {
                EdgeInfo[ChID,i] = Wx[i];
            }
        }

        // Sort using .Net sorting. //
        private void SortArray0(float[,] ArrI, float[] ArrO, int GateSz)
        {
            int NumEls;
            NumEls = GateSz * GateSz;
            int Ki = 0;
            for (int Ky = 0; Ky < GateSz; Ky++)
            {
                for (int Kx = 0; Kx < GateSz; Kx++)
                {
                    ArrO[Ki] = ArrI[Kx, Ky];
                    Ki++;
                }
            }
            SortArray(ArrO, NumEls);
        }
        private void SortArray(float[] ArrO, int NumEls)
        {
            System.Collections.ArrayList arrayListTemp = new System.Collections.ArrayList(ArrO);
            arrayListTemp.Sort();
            arrayListTemp.Reverse();

            for (int i = 0; i < NumEls; i++)
            {
                for (int j = i + 1; j < NumEls; j++)
                {
                    if (ArrO[i] > ArrO[j])
                    {
                        float Temp = ArrO[i];
                        ArrO[i] = ArrO[j];
                        ArrO[j] = Temp;
                    }
                }
            }
        }

        // Helper function to ArraySort0. //
        private int CurRank(float[] ArrO, float RankCoeff, long NumEls)
        {
            int CurRank = 0;
            float ArGarg = Convert.ToSingle(NumEls);
            if (RankCoeff == 0)
                CurRank = 0;
            else if (RankCoeff == 1)
                CurRank = Convert.ToInt32(NumEls - 1);
            else if (RankCoeff == 0.5)
                CurRank = (int)(0.5 + ArGarg / 2f);
            else
                CurRank = (int)(RankCoeff * (NumEls - 1) + 0.5 - 1);
            return CurRank;
        }

        // Finds the four edges. // 
        private void GetLineParameters0(DefaultData DV0, ref byte[,] LR, ref float[,] LeftEdge, ref float[,] RightEdge, ref float[,] TopEdge, ref float[,] BottomEdge, int GateSzS, bool CorrectionFlag, ref float[] Acoeff, ref float[] Bcoeff, ref float[] StDev, bool ErrorFlag)
        {
            float[] CornerAngleV = new float[4];

            float A = 0;
            float B = 0;
            float I0 = 0;
            float J0 = 0;
            float I1 = 0;
            float J1 = 0;
            float Xm = 0;
            float Xp = 0;
            float Yb = 0;
            float Yt = 0;

            GetLineParameters(ref LeftEdge, 2, ref Acoeff[0], ref Bcoeff[0], ref StDev[0], ErrorFlag, true);
            if (ErrorFlag == true)
            {
                StDev[4] = -1;
                return;
            }
            GetLineParameters(ref RightEdge, 2, ref Acoeff[1], ref Bcoeff[1], ref StDev[1], ErrorFlag, true);
            if (ErrorFlag == true)
            {
                return;
            }
            if (CorrectionFlag)
            {
                CorrectEdges(ref Acoeff, ref Bcoeff, ref StDev, true);
            }
            GetLineParameters(ref BottomEdge, 1, ref Acoeff[3], ref Bcoeff[3], ref StDev[3], ErrorFlag, true);
            if (ErrorFlag == true)
            {
                StDev[4] = -1;
                return;
            }
            if (!PassportFlag)
            {
                if (StDev[3] > StDev[0] && (StDev[3] > StDev[1] && (Acoeff[0] != 0 || Bcoeff[0] != 0) && (Acoeff[1] != 0 || Bcoeff[1] != 0)))
                {
                    float dA1 = GetAngle(ref Acoeff[0], ref Acoeff[3], ref Bcoeff[0], ref Bcoeff[3], ErrorFlag);
                    if (!ErrorFlag)
                    {
                        float dA2 = GetAngle(ref Acoeff[1], ref Acoeff[3], ref Bcoeff[1], ref Bcoeff[3], ErrorFlag);
                        if (!ErrorFlag)
                        {
                            float dA = (Convert.ToSingle(Math.Abs((double)dA1) + PiV - Math.Abs((double)dA2))) / 2f;
                            FindLinesIntersection(ref Acoeff[0], ref Bcoeff[0], ref Acoeff[3], ref Bcoeff[3], ref I0, ref J0, ErrorFlag);
                            if (!ErrorFlag)
                            {
                                FindLinesIntersection(ref Acoeff[1], ref Bcoeff[1], ref Acoeff[3], ref Bcoeff[3], ref I1, ref J1, ErrorFlag);
                                if (!ErrorFlag)
                                {
                                    float Xt = (I0 + I1) / 2f;
                                    float Yt0 = (J0 + J1) / 2f;
                                    A = Convert.ToSingle(Math.Tan(Convert.ToSingle(Math.Abs(Math.Atan(-Bcoeff[0] / (double)Acoeff[0]) - PiV2) + (double)dA)));
                                    B = A * Xt - Yt0;
                                    if (B != 0)
                                    {
                                        Acoeff[3] = A / B;
                                        Bcoeff[3] = -1f / B;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            GetLineParameters(ref TopEdge, 1, ref Acoeff[2], ref Bcoeff[2], ref StDev[2], ErrorFlag, true);
            if (PassportFlag)
            {
                if (StDev[2] > StDev[0] && StDev[2] > StDev[1] && (Acoeff[0] != 0 || Bcoeff[0] != 0) && (Acoeff[1] != 0 || Bcoeff[1] != 0))
                {
                    double dA1 = GetAngle(ref Acoeff[0], ref Acoeff[2], ref Bcoeff[0], ref Bcoeff[2], ErrorFlag);
                    if (!ErrorFlag)
                    {
                        double dA2 = GetAngle(ref Acoeff[1], ref Acoeff[2], ref Bcoeff[1], ref Bcoeff[2], ErrorFlag);
                        if (!ErrorFlag)
                        {
                            double dA = (Math.Abs(dA1) + PiV - Math.Abs(dA2)) / 2;
                            I0 = 0;
                            J0 = 0;
                            I1 = 0;
                            J1 = 0;
                            FindLinesIntersection(ref Acoeff[0], ref Bcoeff[0], ref Acoeff[2], ref Bcoeff[2], ref I0, ref J0, ErrorFlag);
                            if (!ErrorFlag)
                            {
                                FindLinesIntersection(ref Acoeff[1], ref Bcoeff[1], ref Acoeff[2], ref Bcoeff[2], ref I1, ref J1, ErrorFlag);
                                if (!ErrorFlag)
                                {
                                    float Xt = (I0 + I1) / 2;
                                    float Yt0 = (J0 + J1) / 2;
                                    A = Convert.ToSingle(Math.Tan(Convert.ToSingle(Math.Abs(Math.Atan(-Bcoeff[0] / (double)Acoeff[0]) - PiV2) + dA)));
                                    B = A * Xt - Yt0;
                                    if (B != 0)
                                    {
                                        Acoeff[2] = A / B;
                                        Bcoeff[2] = -1f / B;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (ErrorFlag || StDev[3] < 0.1f || StDev[2] > 0.5f && StDev[2] > StDev[3] * DV.FE2D.RelativeCoeffY)
            {
                FindLinesIntersection(ref Acoeff[0], ref Bcoeff[0], ref Acoeff[3], ref Bcoeff[3], ref Xm, ref Yb, ErrorFlag);
                FindLinesIntersection(ref Acoeff[1], ref Bcoeff[1], ref Acoeff[3], ref Bcoeff[3], ref Xp, ref Yt, ErrorFlag);

                int dY0 = Convert.ToInt32((Xp - Xm) / MinRatioV);
                int MinSize0V = System.Convert.ToInt32(MinSize0 / ReductionR0);
                if (MinSize0V < dY0)
                    MinSize0V = dY0;

                RecoverEdge(ref LR, ref TopEdge, ref Acoeff, ref Bcoeff, ref StDev, 2, DV.FE1D.GateLowPassF, GateSzS, DV.FE2D.Threshold, MinSize0V, 2);
            }
            GetAllCornerAngles(ref Acoeff, ref Bcoeff, ref CornerAngleV, ref ErrorFlag);
            if (ErrorFlag)
                return;
            if ((CornerAngleV[0] + CornerAngleV[3]) * DV0.FE2D.RelativeCoeffX < CornerAngleV[1] + CornerAngleV[2])
            {
                RecoverEdge(ref LR, ref RightEdge, ref Acoeff, ref Bcoeff, ref StDev, 1, DV0.FE1D.GateLowPassF, GateSzS, DV0.FE2D.Threshold, Convert.ToInt32(MinSize0 / ReductionR0), 2);
            }
            else if (CornerAngleV[0] + CornerAngleV[3] > (CornerAngleV[1] + CornerAngleV[2]) * DV0.FE2D.RelativeCoeffX)
            {
                RecoverEdge(ref LR, ref LeftEdge, ref Acoeff, ref Bcoeff, ref StDev, 0, DV0.FE1D.GateLowPassF, GateSzS, DV0.FE2D.Threshold, Convert.ToInt32(MinSize0 / ReductionR0), 2);
            }
            StDev[0] = Convert.ToSingle((StDev[0] + 0.1) * (CornerAngleV[0] + CornerAngleV[3] + 0.1) - 0.1);
            StDev[1] = Convert.ToSingle((StDev[1] + 0.1) * (CornerAngleV[1] + CornerAngleV[2] + 0.1) - 0.1);
            StDev[2] = Convert.ToSingle((StDev[2] + 0.1) * (CornerAngleV[0] + CornerAngleV[1] + 0.1) - 0.1);
            StDev[3] = Convert.ToSingle((StDev[3] + 0.1) * (CornerAngleV[3] + CornerAngleV[2] + 0.1) - 0.1);
            StDev[4] = Convert.ToSingle(Math.Sqrt((double)(StDev[0] * StDev[0] + StDev[1] * StDev[1] + StDev[2] * StDev[2] + StDev[3] * StDev[3])));
            
        }

        // Linear regression, where the best fit is found in the sum of the squares of vertical deviations from each data point to the line. //
        private void GetLineParameters(ref float[,] EdgeInfo, int CalcMode, ref float Acoeff, ref float Bcoeff, ref float StDev, bool ErrorFlag, bool CorrectionFlag)
        {
            int NumEqs = Convert.ToInt32(Math.Round((double)EdgeInfo[0,0], 0));
            float[,] C;
            C = new float[NumEqs + 1, 4];
            string CurErr1;
            int NumUnkns;
            float p;
            float[] ErrArr;
            long[,] LineInfo;
            int Ix;

            for (int i = 1; i < NumEqs + 1; i++)
            {
                C[i, 1] = EdgeInfo[0,i];
                C[i, 2] = EdgeInfo[1,i];
                C[i, 3] = 1;
            }

            CurErr1 = "";
            NumUnkns = 2;
            BestFitMxN(ref NumEqs, ref NumUnkns, ref C, ref CurErr1);

            if (CurErr1 == "")
            {
                Acoeff = C[0,1];
                Bcoeff = C[0,2];
                ErrorFlag = false;
            }
            else
            {
                if (CalcMode == 1)      //vertical
                {
                    Acoeff = 0;
                    ErrorFlag = false;
                    p = 0;
                    for (int i = 1; i < NumEqs + 1; i++)
                        p = p + EdgeInfo[1,i];
                    if (p == 0)
                    {
                        Bcoeff = 0;
                        return;
                    }
                    else
                    {
                        Bcoeff = 2 / p;
                        return;
                    }
                }
                else if (CalcMode == 2)         //horizontal  
                {
                    Bcoeff = 0;
                    ErrorFlag = false;
                    p = 0;
                    for (int i = 1; i < NumEqs + 1; i++)
                        p = p + EdgeInfo[0,i];
                    if (p == 0)
                    {
                        Acoeff = 0;
                        return;
                    }
                    else
                    {
                        Acoeff = 2 / p;
                        return;
                    }
                }
                else 
                {
                    Acoeff = 0;
                    Bcoeff = 0;
                    ErrorFlag = true;
                    return;
                }
            }
            if (!CorrectionFlag)
                return;

            ErrArr = new float[NumEqs + 1];
            StDev = GetStDev(ref EdgeInfo, ref Acoeff, ref Bcoeff, ref ErrArr);

            if(StDev == 0)
            {
                return;
            }
            else
            {
            LineInfo = new long[2, NumEqs + 1];
          
            C = new float[NumEqs + 1, 4];
            for (int i = 1; i < EdgeInfo[0,0] + 1; i++)
            {
                if (Math.Abs(ErrArr[i]) <= StDev)
                {
                    Ix = Convert.ToInt32(Math.Round((double)(i + NumEqs - EdgeInfo[0,0])));
                    LineInfo[0, Ix] = Convert.ToInt32(Math.Round((double)EdgeInfo[0,i]));
                    LineInfo[1, Ix] = Convert.ToInt32(Math.Round((double)EdgeInfo[1,i]));
              
                    if (CalcMode == 1)
                    {
                        C[Ix, 1] = 1;
                        C[Ix, 2] = EdgeInfo[0,i];
                        C[Ix, 3] = EdgeInfo[1,i];
                    }
                    else if (CalcMode == 2)
                    {
                        C[Ix, 1] = 1;
                        C[Ix, 2] = EdgeInfo[1,i];
                        C[Ix, 3] = EdgeInfo[0,i];
                    }
                    else
                    {
                        C[Ix, 1] = EdgeInfo[0,i];
                        C[Ix, 2] = EdgeInfo[1,i];
                        C[Ix, 3] = 1;
                    }
                }
                else
                    NumEqs = NumEqs - 1;
            }
            StDev = Convert.ToSingle(StDev * 1000 / (StDev + 0.1));
       
            for (int i = 1; i < NumEqs + 1; i++)
            {
                EdgeInfo[0, i] = LineInfo[0, i];
                EdgeInfo[1, i] = LineInfo[1, i];
            }
            EdgeInfo[0, 0] = NumEqs;
            NumUnkns = 2;
            BestFitMxN(ref NumEqs, ref NumUnkns, ref C, ref CurErr1);
            if (CurErr1 == "")
            {
                if (CalcMode == 1)
                {
                    Acoeff = -C[0, 2] / C[0, 1];
                    Bcoeff = 1f / C[0, 1];
                }
                else if (CalcMode == 2)
                {
                    Acoeff = 1f / C[0, 1];
                    Bcoeff = -C[0, 2] / C[0, 1];
                }
                else
                {
                    Acoeff = C[0, 1];
                    Bcoeff = C[0, 2];
                }
            }
            }
        }

        // Check for errors in the data returned from the scan. //
        private void CheckResults(DefaultData DV0, ref float[,] XY, bool ErrorFlag)
        {
            int NP1;
            int NL1;

            if (ErrorFlag)
                return;
            if (XY[0, 0] < 0)
                XY[0, 0] = 0;
            if (XY[0, 3] < 0)
                XY[0, 3] = 0;
            NP1 = NumPixelsR * ReductionR0 - 1;
            if (XY[0, 1] > NP1)
                XY[0, 1] = NP1;
            if (XY[0, 2] > NP1)
                XY[0, 2] = NP1;
            if (XY[1, 0] < 0)
                XY[1, 0] = 0;
            if (XY[1, 1] < 0)
                XY[1, 1] = 0;
            NL1 = NumLinesR * ReductionR0 - 1;
            if (XY[1, 3] > NL1)
                XY[1, 3] = NL1;
            if (XY[1, 2] > NL1)
                XY[1, 2] = NL1;
            if (XY[0, 1] <= XY[0, 0] || XY[0, 2] <= XY[0, 3])
            {
                ErrorFlag = true;
                return;
            }
            if (XY[1, 3] <= XY[1, 0] || XY[1, 2] <= XY[1, 1])
            {
                ErrorFlag = true;
                return;
            }
        }

        // Used in finding skew angle or rotation. //
        private void FindGlobalROI(ref byte[,] DA, int GateSzLP, int GateSzR, int GateSzHT, int MinSizeV, int GaurdBandV, ref int BestPosH, ref int BestNegH, ref int BestPosV, ref int BestNegV, ref bool CorrectedFlag, ref float PosValH, ref float NegValH, ref float PosValV, ref float NegValV)
        {
            int BestP;
            int BestN;
            float ValP;
            float ValN;
            FindBestPosAndNeg(ref DA, GateSzLP, GateSzR, GaurdBandV, 0, NumLines0 - 1, GateSzHT, MinSizeV, true, ref BestPosH, ref BestNegH, ref PosValH, ref NegValH, true);
            int MinSizeH = System.Convert.ToInt32(Math.Round((double)((BestNegH - BestPosH) / DV.GenD.MinRatio)));
            if (MinSizeV < MinSizeH)
                MinSizeV = MinSizeH;
            BestP = 0;
            BestN = 0;
            ValP = 0;
            ValN = 0;
            FindBestPosAndNeg(ref DA, GateSzLP, GateSzR, GaurdBandV, 0, NumPixels0 - 1, GateSzHT, MinSizeV, false, ref BestP, ref BestN, ref ValP, ref ValN, true);
            FindBestPosAndNeg(ref DA, GateSzLP, GateSzR, GaurdBandV, BestPosH, BestNegH, GateSzHT, MinSizeV, false, ref BestPosV, ref BestNegV, ref PosValV, ref NegValV, true);
            CorrectedFlag = BestPosV - BestP > 1;
        }

        // Returns deviations of each point from the line. //
        private float GetStDev(ref float[,] EdgeInfo, ref float Acoeff, ref float Bcoeff, ref float[] ErrArr)
        {
            ErrArr = new float[Convert.ToInt32(EdgeInfo[0,0]) + 1];
            float B = 0;
            float A = 0;
            float D = 0;

            for (int i = 1; i < EdgeInfo[0,0] + 1; i++)
            {
                ErrArr[i] = Acoeff * EdgeInfo[0, i] + Bcoeff * EdgeInfo[1, i] - 1;
                B = B + ErrArr[i];
                D = D + ErrArr[i] * ErrArr[i];
            }
            A = D - B / EdgeInfo[0, 0] * B;
            A = A / (EdgeInfo[0, 0] - 1);
            if (A <= 0)
                return 0;
            return Convert.ToSingle(Math.Sqrt((double)A));
        }

        // Attempt to find a better edge. //
        private void CorrectEdges(ref float[] Acoeff, ref float[] Bcoeff, ref float[] StDev, bool LeftRightFlag)
        {
            float Slope = 0;
            int CID = 0;
            float MinV;
            int TempP = 0;
            if (LeftRightFlag)
            {
                MinV = Math.Abs(Acoeff[0]);
                if (MinV > Math.Abs(Acoeff[1]))
                {
                    MinV = Math.Abs(Acoeff[1]);
                    TempP = 1;
                }
                if (MinV > Math.Abs(Bcoeff[0]))
                {
                    MinV = Math.Abs(Bcoeff[0]);
                    TempP = 2;
                }
                if (MinV > Math.Abs(Bcoeff[1]))
                {
                    MinV = Math.Abs(Bcoeff[1]);
                    TempP = 3;
                }
                if (MinV != 0)
                {
                    if (TempP == 0 || TempP == 1)
                    {
                        Slope = (Acoeff[0] / Bcoeff[0] + Acoeff[1] / Bcoeff[1]) / 2;
                        CID = 0;
                        UpdateAandB(ref Acoeff, ref Bcoeff, ref Slope, ref CID);
                        CID = 1;
                        UpdateAandB(ref Acoeff, ref Bcoeff, ref Slope, ref CID);
                        return;
                    }
                    else
                    {
                        Slope = (Bcoeff[0] / Acoeff[0] + Bcoeff[1] / Acoeff[1]) / 2;
                        CID = 0;
                        UpdateBandA(ref Acoeff, ref Bcoeff, ref Slope, ref CID);
                        CID = 1;
                        UpdateBandA(ref Acoeff, ref Bcoeff, ref Slope, ref CID);
                        return;
                    }
                }
            }
            else
            {
                MinV = Math.Abs(Acoeff[2]);
                TempP = 0;
                if (MinV > Math.Abs(Acoeff[3]))
                {
                    MinV = Math.Abs(Acoeff[3]);
                    TempP = 1;
                }
                if (MinV > Math.Abs(Bcoeff[2]))
                {
                    MinV = Math.Abs(Bcoeff[2]);
                    TempP = 2;
                }
                if (MinV > Math.Abs(Bcoeff[3]))
                {
                    MinV = Math.Abs(Bcoeff[3]);
                    TempP = 3;
                }
                if (MinV != 0)
                {
                    if (TempP == 0 || TempP == 1)
                    {
                        Slope = (Acoeff[2] / Bcoeff[2] + Acoeff[3] / Bcoeff[3]) / 2;
                        CID = 2;
                        UpdateAandB(ref Acoeff, ref Bcoeff, ref Slope, ref CID);
                        CID = 3;
                        UpdateAandB(ref Acoeff, ref Bcoeff, ref Slope, ref CID);
                        return;
                    }
                    else
                    {
                        Slope = (Bcoeff[2] / Acoeff[2] + Bcoeff[3] / Acoeff[3]) / 2;
                        CID = 2;
                        UpdateBandA(ref Acoeff, ref Bcoeff, ref Slope, ref CID);
                        CID = 3;
                        UpdateBandA(ref Acoeff, ref Bcoeff, ref Slope, ref CID);
                        return;
                    }
                }
            }
        }

        // Helper function for CorrectEdges. //
        private void UpdateBandA(ref float[] Acoeff, ref float[] Bcoeff, ref float Slope, ref int CID)
        {
            if (Acoeff[CID] > Bcoeff[CID])
                Bcoeff[CID] = Acoeff[CID] * Slope;
            else
                Acoeff[CID] = Bcoeff[CID] / Slope;
        }

        // Helper function for CorrectEdges. //
        private void UpdateAandB(ref float[] Acoeff, ref float[] Bcoeff, ref float Slope, ref int CID)
        {
            if (Bcoeff[CID] > Acoeff[CID])
                Acoeff[CID] = Bcoeff[CID] * Slope;
            else
                Bcoeff[CID] = Acoeff[CID] / Slope;
        }

        // Find all four corners given all four sides. //
        private void FindAllFourCorners(ref float[] Acoeff, ref float[] Bcoeff, ref float[,] XY, bool ErrorFlag)
        {
            FindLinesIntersection(ref Acoeff[0], ref Bcoeff[0], ref Acoeff[2], ref Bcoeff[2], ref XY[0, 0], ref XY[1, 0], ErrorFlag);
            if (ErrorFlag)
                return;
            FindLinesIntersection(ref Acoeff[1], ref Bcoeff[1], ref Acoeff[2], ref Bcoeff[2], ref XY[0, 1], ref XY[1, 1], ErrorFlag);
            if (ErrorFlag)
                return;
            FindLinesIntersection(ref Acoeff[1], ref Bcoeff[1], ref Acoeff[3], ref Bcoeff[3], ref XY[0, 2], ref XY[1, 2], ErrorFlag);
            if (ErrorFlag)
                return;
            FindLinesIntersection(ref Acoeff[0], ref Bcoeff[0], ref Acoeff[3], ref Bcoeff[3], ref XY[0, 3], ref XY[1, 3], ErrorFlag);
        }

        // Scale back by ReductionR. //
        private void ScaleBackToOriginalImageResolution(DefaultData DV0, ref float[,] XY)
        {
            XY[0, 0] = XY[0, 0] * ReductionR0;
            XY[1, 0] = XY[1, 0] * ReductionR0;
            XY[0, 1] = XY[0, 1] * ReductionR0;
            XY[1, 1] = XY[1, 1] * ReductionR0;
            XY[0, 2] = XY[0, 2] * ReductionR0;
            XY[1, 2] = XY[1, 2] * ReductionR0;
            XY[0, 3] = XY[0, 3] * ReductionR0;
            XY[1, 3] = XY[1, 3] * ReductionR0;
        }

        // Finds the four sides. // 
        private void GetEdgeLineParameters(DefaultData DV0, ref byte[,] DA, ref float[,] XY, ref float[] Acoeff, ref float[] Bcoeff, ref float[] StDev, float Threshold, int dSl, int dSr, int dSt, int dSb, int GateSz, int GateSzS, bool CorrectionFlag, bool ErrorFlag)
        {             
            float[,] LeftEdge = new float[1, 1]; float[,] RightEdge = new float[1, 1]; float[,] TopEdge = new float[1, 1]; float[,] BottomEdge = new float[1, 1];            
            byte[,] Db;
            double[] StDevC = new double[5];
            double[] DS = new double[5];
                        
            FindEdgeAlongLineX(ref DA, ref XY[0, 3], ref XY[1, 3], ref XY[0, 0], ref XY[1, 0], dSl, GateSz, Threshold, true, ref LeftEdge, ref Acoeff[0], ref Bcoeff[0], ref StDev[0]);
            FindEdgeAlongLineX(ref DA, ref XY[0, 2], ref XY[1, 2], ref XY[0, 1], ref XY[1, 1], dSr, GateSz, Threshold, false, ref RightEdge, ref Acoeff[1], ref Bcoeff[1], ref StDev[1]);
            FindEdgeAlongLineY(ref DA, ref XY[0, 1], ref XY[1, 1], ref XY[0, 0], ref XY[1, 0], dSt, GateSz, Threshold, true, ref TopEdge, ref Acoeff[2], ref Bcoeff[2], ref StDev[2]);            
            FindEdgeAlongLineY(ref DA, ref XY[0, 2], ref XY[1, 2], ref XY[0, 3], ref XY[1, 3], dSb, GateSz, Threshold, false, ref BottomEdge, ref Acoeff[3], ref Bcoeff[3], ref StDev[3]);                        
            GetLineParameters0(DV0, ref DA, ref LeftEdge, ref RightEdge, ref TopEdge, ref BottomEdge, GateSzS, CorrectionFlag, ref Acoeff, ref Bcoeff, ref StDev, ErrorFlag);
        }

        // Returns the positive angle between two lines. //
        private float GetAngle(ref float Acoeff1, ref float Acoeff2, ref float Bcoeff1, ref float Bcoeff2, bool ErrorFlag)
        {
            float A = 0;
            float B = Acoeff1 * Acoeff2 + Bcoeff1 * Bcoeff2;
            if (B == 0)
            {
                if (Acoeff1 == 0 && Acoeff2 == 0 || Bcoeff1 == 0 && Bcoeff2 == 0)
                    ErrorFlag = true;
                else
                {
                    A = Convert.ToSingle(PiV2);
                    ErrorFlag = false;
                }
            }
            else
            {
                A = Convert.ToSingle(Math.Abs(Math.Atan((Acoeff1 * Bcoeff2 - Acoeff2 * Bcoeff1) / B)));
                if ((double)A > PiV)
                {
                    A = (Convert.ToSingle(PiV)) * 2 - A;
                    ErrorFlag = false;
                }
            }
            return A;
        }

        // Normalize segment. //
        private void NormalizeSegment(ref byte[,] DA, int ModeXY, bool Direction, int Pos0, int Pos1, int Pos2, ref float Spread, ref byte[] Tmp)
        {
            int IntenMax;
            int IntenMin;
            int i;
	        int i1;
	        float X;
	        float Y;
	        if (ModeXY == 0)
	        {  
		        IntenMax = DA[Pos1, Pos0];
		        IntenMin = IntenMax;
		        i = Pos1 + 1;
		        i1 = Pos2 + 1;  
		        for (; i < i1; i++)
		        {
			        if (IntenMax > DA[i, Pos0])
				        IntenMax = DA[i, Pos0];
			        if (IntenMin < DA[i, Pos0])
                        IntenMin = DA[i, Pos0];
		        } 
                Spread = IntenMin - IntenMax;
		        if (Spread == 0)
			        return;
		        Spread = 255f / Spread;
		        if (Direction)
		        {   			        
			        i = Pos1 + 1;
        	        i1 = Pos2 + 1;	   
			        for (; i < i1; i++)
			        {
				        X = DA[i, Pos0] - IntenMax;
                        Y = X * Spread;
                        Tmp[i] = (byte)Math.Round(Y);
			        }
            	}
		        else
		        {			
			        i = Pos2 - 1;
        	        i1 = Pos1 - 1;	   
			        for (; i > i1; i--)
			        {
				        Y = DA[i, Pos0] - IntenMax;
                        float Z = Y * Spread;
                        Tmp[i] = (byte)Math.Round(Z);
			        }		  	  	 
                }
            }
	        else
	        {	

		        IntenMax = DA[Pos0, Pos1];
		        IntenMin = IntenMax;
		        for (i = Pos1 + 1; i < Pos2 + 1; i++)
		        {
			        if (IntenMax > DA[Pos0, i])
				        IntenMax = DA[Pos0, i];
			        if (IntenMin < DA[Pos0, i])
				        IntenMin = DA[Pos0, i];
		        }
		        Spread = IntenMin - IntenMax;
		        if (Spread == 0)
			        return;
		        Spread = 255f / Spread;
		        if (Direction)
		        {
			
                    for (i = Pos1 + 1; i < Pos2 + 1; i++)
                    {
				        float Z = DA[Pos0, i] - IntenMax;
                        float W = Z * Spread;
                        Tmp[i] = (byte)Math.Round(W);
			        }
		        }
		        else
		        {

			        for (i = Pos2 - 1; i > Pos1 - 1; i--)
                    {
				        float Z = DA[Pos0, i] - IntenMax;
                        float W = Z * Spread;
                        Tmp[i] = (byte)Math.Round(W);
			        }
		        }
	        }
        }

        // Rank filter in 1D. //
        private void RankFilter1(ref float[] Arr, int GateSz, int Rank)
        {
            if (GateSz < 1)
                return;
            int NP = GateSz * 2;
            float[] Arr0 = new float[(int)Arr[0]];
            float[] Tmp = new float[NP + 1];
            Arr0[0] = Arr[0];
            for (int CurP = GateSz + 1; CurP < Arr[0] - GateSz; CurP++)
            {
                int k = 0;
                for (int g = -GateSz; g < GateSz + 1; g++)
                {
                    Tmp[k] = Arr[CurP + g];
                    k++;
                }
                for (int i = 0; i < NP; i++)
                {
                    for (int j = i; j < NP + 1; j++)
                    {
                        if (Tmp[i] > Tmp[j])
                        {
                            float t = Tmp[i];
                            Tmp[i] = Tmp[j];
                            Tmp[j] = t;
                        }
                    }
                }
                Arr0[CurP] = Tmp[Rank];
            }
            Arr = Arr0;
        }

        // Helper function for GetLineParameters0. Recovery of absent edges. //
        private void RecoverEdge(ref byte[,] LR, ref float[,] EdgeArr, ref float[] Acoeff, ref float[] Bcoeff, ref float[] StDev, int EdgeV, int GateLowPassF, int GateSzS, float Threshold, int MinSize, int dS)
        {
            byte[,] DA0 = new byte[1,1];
            float[] StDev0 = new float[1];

            bool DirectionFlag = false;
            bool EndFlag = false;
            float At = 0;
            float Bt = 0;
            float A = 0;
            float B = 0;
            float Aue = 0;
            float Bue = 0;
            float dSA = 0;
            float dSB = 0;
            int Ix = 1;
            int Iy = 2;
            int Iz = 3;            
            int dSx = -dS * 2;
            float BestV = 0;
            float BestB = 0;
            float BestBt = 0;
            float ParameterX = 0;
            float ParameterY = 0;

            if (EdgeV == 0)
            {
                Ix = 1;
                Iy = 2;
                Iz = 3;
                dSx = -dS * 2;
                if (Acoeff[Ix] == 0)
                    return;
                At = -Bcoeff[Ix] / Acoeff[Ix];
                Bt = (1 / Acoeff[Ix]) - MinSize;
                EndFlag = true;
            }
            else if (EdgeV == 1)
            {
                Ix = 0;
                Iy = 2;
                Iz = 3;
                dSx = dS * 2;
                if (Acoeff[Ix] == 0)
                    return;
                At = -Bcoeff[Ix] / Acoeff[Ix];
                Bt = (1 / Acoeff[Ix]) + MinSize;
                EndFlag = false;
            }
            else if (EdgeV == 2)
            {
                Ix = 3;
                Iy = 0;
                Iz = 1;
                dSx = -dS * 2;
                if (Bcoeff[Ix] == 0)
                    return;
                At = -Acoeff[Ix] / Bcoeff[Ix];
                Bt = (1 / Bcoeff[Ix]) - MinSize;
                EndFlag = true;
            }
            else
            {
                Ix = 2;
                Iy = 0;
                Iz = 1;
                dSx = dS * 2;
                if (Bcoeff[Ix] == 0)
                    return;
                At = -Acoeff[Ix] / Bcoeff[Ix];
                Bt = (1 / Bcoeff[Ix]) + MinSize;
                EndFlag = false;
            }
            bool CorrectionFlagV = false;
            BestV = -1;
            bool FoundFlag;
            do
            {
                Bt = Bt + dSx;
                if (Bt != 0)
                {
                    if (EdgeV == 0 || EdgeV == 1)
                    {
                        A = 1 / Bt;
                        B = -At / Bt;
                    }
                    else
                    {
                        A = -At / Bt;
                        B = 1 / Bt;
                    }
                    FindLinesIntersection(ref A, ref B, ref Acoeff[Iy], ref Bcoeff[Iy], ref Aue, ref Bue, CorrectionFlagV);
                    FindLinesIntersection(ref A, ref B, ref Acoeff[Iz], ref Bcoeff[Iz], ref dSA, ref dSB, CorrectionFlagV);
                    if (EdgeV == 0 || EdgeV == 1)
                        FindEdgeAlongLineX(ref LR, ref dSA, ref dSB, ref Aue, ref Bue, dS, GateLowPassF, Threshold, EndFlag, ref EdgeArr, ref ParameterX, ref ParameterY, ref BestB);
                    else
                        FindEdgeAlongLineY(ref LR, ref dSA, ref dSB, ref Aue, ref Bue, dS, GateLowPassF, Threshold, EndFlag, ref EdgeArr, ref ParameterX, ref ParameterY, ref BestB);
                    if (BestV < BestB && EdgeArr[0,0] > 1 && BestB > 0)
                    {
                        BestV = BestB;
                        BestBt = Bt;
                    }
                    if (EdgeV == 0)
                    {
                        if (((Aue + dSA) / 2) < Limit[0])
                            DirectionFlag = true;
                    }
                    else if (EdgeV == 1)
                    {
                        if (((Aue + dSA) / 2) > Limit[1])
                            DirectionFlag = true;
                    }
                    else if (EdgeV == 2)
                    {
                        if ((Bue + dSB) / 2 < Limit[2])
                            DirectionFlag = true;
                    }                  
                    else if ((Bue + dSB) / 2 > Limit[3])
                        DirectionFlag = true;
                }
                FoundFlag = BestV == 0 && EdgeArr[0, 0] > 1;
            } while (!(FoundFlag | DirectionFlag));
            if (BestBt == 0) return;
            if (EdgeV == 0 || EdgeV == 1)
            {
                A = 1 / BestBt;
                B = -At / BestBt;
            }
            else
            {
                A = -At / BestBt;
                B = 1 / BestBt;
            }
            FindLinesIntersection(ref A, ref B, ref Acoeff[Iy], ref Bcoeff[Iy], ref Aue, ref Bue, CorrectionFlagV);
            FindLinesIntersection(ref A, ref B, ref Acoeff[Iz], ref Bcoeff[Iz], ref dSA, ref dSB, CorrectionFlagV);
            if (EdgeV == 0 || EdgeV == 1)
                FindEdgeAlongLineX(ref LR, ref dSA, ref dSB, ref Aue, ref Bue, dS, GateLowPassF, Threshold, EndFlag, ref EdgeArr, ref Acoeff[EdgeV], ref Bcoeff[EdgeV], ref BestB);
            else
                FindEdgeAlongLineY(ref LR, ref dSA, ref dSB, ref Aue, ref Bue, dS, GateLowPassF, Threshold, EndFlag, ref EdgeArr, ref Acoeff[EdgeV], ref Bcoeff[EdgeV], ref BestB);
            StDev[EdgeV] = GetStDev(ref EdgeArr, ref Acoeff[EdgeV], ref Bcoeff[EdgeV], ref StDev0);
            StDev[EdgeV] = StDev[EdgeV] * 1000 / (StDev[EdgeV] + 0.1f);      
        }

        // Rotate image. //
        private void RotateImage(ref byte[,] DA00, ref byte[,] DA11, ref int NumPix, ref int NumLin, ref double AngleV)
        {
            if (AngleV == 0)
            {
                DA11 = DA00;
                return;
            }
            
            short NumPN = Convert.ToInt16(NumPix);
            short NumLN = Convert.ToInt16(NumLin);
            short NumPx0 = Convert.ToInt16(NumPix);
            short NumLx0 = Convert.ToInt16(NumLin);

            IppWrapper.GetResultantImageSize_ext(ref NumPN, ref NumLN, Convert.ToDouble(AngleV));
            int NumPx = NumPN;
            byte[] ARr0 = new byte[NumPx0 * NumLx0];
            for (int i = 0; i < NumPx0; i++)
            {
                for (int j = 0; j < NumLx0; j++)
                    ARr0[j * NumPx0 + i] = DA00[i, j];
            }
            byte[] Dir1 = new byte[NumPx * NumLN];
            DA11 = new byte[NumPN, NumLN];
            Rectangle Rect = new Rectangle(0, 0, 0, 0);

            IppWrapper.IRotate(ARr0, ref NumPx0, ref NumLx0, Rect, Convert.ToDouble(AngleV), Dir1, ref NumPN, ref NumLN);
            for (int i = 0; i < NumPN; i++)
            {
                for (int j = 0; j < NumLN; j++)
                    DA11[i, j] = Dir1[j * NumPN + i];
            }
            NumPix = NumPN;
            NumLin = NumLN;
        }

        // Finds the coordinates of four sides of the rectangle portion of the image. //
        private void FindEdgesStep1(ref byte[,] DA, ref DefaultData DV0, ref float[,] XY, ref float[] Acoeff, ref float[] Bcoeff, int LowPassOffset, int Method, ref float ExpVal, bool CheckForPassport, bool ErrorFlag)
        {
            int NP1 = NumPixels0 - 1;
            int NL1 = NumLines0 - 1;
            bool MomentFlag = false;

            Limit = new int[4];
            Limit[0] = 0;
            Limit[1] = NumPixels0;
            Limit[2] = 0;
            Limit[3] = NumLines0;
            int BestLeftV = 0;
            int BestRightV = 0;
            int BestTopV = 0;
            int BestBottomV = 0;
            float PosValH = 0;
            float NegValH = 0;
            float PosValV = 0;
            float NegValV = 0;

            float Psb = 0;
            float Nsb = 0;
            if (Method == 1)
                MomentFlag = true;
            else
                MomentFlag = false;
    
            PreprocessImage(DV0, ref DA, ref LR1, ref LR2, ref LR3, NumPixels0, NumLines0, DV0.PrpD.GaurdBand, DV.PrpD.GateMedianF, DV.PrpD.GateHighRankF, DV.PrpD.GateLowPassF, LowPassOffset, MomentFlag, ref ExpVal);

            float GateSzLP = MinSize0;
            
            FindGlobalROI(ref LR3, DV0.PrpD.GateLowPassF, DV0.FE1D.GateRank, Convert.ToInt32(DV0.FE1D.GateHighTrans / MainScale), (byte)Math.Round((double)(GateSzLP / ReductionR0)),
            DV0.PrpD.GaurdBand, ref BestLeftV, ref BestRightV, ref BestTopV, ref BestBottomV, ref MomentFlag, 
            ref PosValH, ref NegValH, ref PosValV, ref NegValV);

            int dY = System.Convert.ToInt32(Math.Round((double)((BestRightV - BestLeftV) * DV0.FE1D.ReductionCoeff)));
            int dX = System.Convert.ToInt32(Math.Round((double)((BestBottomV - BestTopV) * DV0.FE1D.ReductionCoeff)));

            int SearchSz = Convert.ToInt32(Convert.ToSingle(Step1SearchSz) / ReductionR0 + 0.5);
            int SearchSz2 = SearchSz * 2;

            Limit[0] = BestLeftV - SearchSz2;
            if (Limit[0] < 0)
                Limit[0] = 0;            

            Limit[1] = BestRightV + SearchSz2;
            if (Limit[1] > NP1)
                Limit[1] = NP1;

            Limit[2] = BestTopV - SearchSz2;
            if (Limit[2] < 0)
                Limit[2] = 0;            

            Limit[3] = BestBottomV + SearchSz2;
            if (Limit[3] > NL1)
                Limit[3] = NL1;

            float Threshold0 = 0;

            SearchForLine(DV0, ref LR3, BestLeftV + dY, BestRightV - dY, BestBottomV - SearchSz, BestBottomV + SearchSz, DV0.FE1D.Threshold, 3, ref Acoeff[3], ref Bcoeff[3], ErrorFlag, ref Threshold0);
            SearchForLine(DV0, ref LR3, BestLeftV - SearchSz, BestLeftV + SearchSz, BestTopV + dX, BestBottomV - dX, DV0.FE1D.Threshold, 0, ref Acoeff[0], ref Bcoeff[0], ErrorFlag, ref Threshold0);
            SearchForLine(DV0, ref LR3, BestRightV - SearchSz, BestRightV + SearchSz, BestTopV + dX, BestBottomV - dX, DV0.FE1D.Threshold, 2, ref Acoeff[1], ref Bcoeff[1], ErrorFlag, ref Threshold0);
            if (MomentFlag)
            {
                float Threshold2 = 0;
                float Bb = 0;
                float Bp = 0;

                int Cl = 0;
                int Cr = BestLeftV / 2 - SearchSz;

                if (Cr < 0) Cr = 0;
                int Cr2 = Cr + SearchSz * 2;
                if (Cr2 > BestLeftV - 1)
                    Cr2 = BestLeftV - 1;
                SearchForLine(DV0, ref LR3, Cr, Cr2, BestTopV - SearchSz, BestTopV + SearchSz, DV0.FE1D.Threshold, 3, ref Psb, ref Nsb, ErrorFlag, ref Threshold0);
                if (!ErrorFlag && Threshold0 > 0)
                    Cl = Convert.ToInt32(Math.Round((1f - Psb * Cr2) / Nsb));                    
                else
                    Cl = Limit[2];
                Cr = (NumPixels0 + BestRightV - 1)/2 - SearchSz;
                if (Cr < BestRightV + 1) 
                    Cr = BestRightV + 1;
                Cr2 = Cr + SearchSz * 2;
                if (Cr2 > NP1 + 1)
                    Cr2 = NP1 + 1;
                SearchForLine(DV0, ref LR3, Cr, Cr2, BestTopV - SearchSz, BestTopV + SearchSz, DV0.FE1D.Threshold, 3, ref Bp, ref Bb, ErrorFlag, ref Threshold2);
                int Flag = 0;
                ErrorFlag = Flag != 0;
                if (Flag != 0 && Threshold2 > 0)
                {
                    int Cr22 = System.Convert.ToInt32(Math.Round((double)((1f - Bp * Cr2) / Bb)));
                    if (Cl < Cr22) Limit[2] = Cr22;
                    else
                        Limit[2] = Cl;
                }
                else
                    Limit[2] = Cl;
                if (Limit[2] > BestTopV - 2) Limit[2] = BestTopV - 2;
                if (Limit[2] < 0) Limit[2] = 0;
            }
            SearchForLine(DV0, ref LR3, BestLeftV + dY, BestRightV - dY, Limit[2], BestTopV + SearchSz, DV0.FE1D.Threshold, 1, ref Acoeff[2], ref Bcoeff[2], ErrorFlag, ref Threshold0);

            if (BestLeftV + 0.5 >= BestRightV || BestTopV + 0.5 >= BestBottomV)
            {
                ErrorFlag = true;
                return;
            }
            FindAllFourCorners(ref Acoeff, ref Bcoeff, ref XY, ErrorFlag);
            if (CheckForPassport)
            {
                float Threshold = 0.88f;
                PassportFlag = PassportStatus(ref XY, NumPixelsL, NumLinesL, ref Threshold);                       
            }
        }

        // Finds all corner angles. //
        private void GetAllCornerAngles(ref float[] Acoeff, ref float[] Bcoeff, ref float[] dAngle, ref bool ErrorFlag)
        {
            bool[] ErrFlagV = new bool[4];
            dAngle[0] = Convert.ToSingle(Math.Abs(GetAngle(ref Acoeff[0], ref Acoeff[2], ref Bcoeff[0], ref Bcoeff[2], ErrFlagV[0]) - PiV2)); //top left
            dAngle[1] = Convert.ToSingle(Math.Abs(GetAngle(ref Acoeff[1], ref Acoeff[2], ref Bcoeff[1], ref Bcoeff[2], ErrFlagV[1]) - PiV2)); //top right
            dAngle[2] = Convert.ToSingle(Math.Abs(GetAngle(ref Acoeff[1], ref Acoeff[3], ref Bcoeff[1], ref Bcoeff[3], ErrFlagV[2]) - PiV2)); //bottom right
            dAngle[3] = Convert.ToSingle(Math.Abs(GetAngle(ref Acoeff[0], ref Acoeff[3], ref Bcoeff[0], ref Bcoeff[3], ErrFlagV[3]) - PiV2)); //bottom left
            ErrorFlag = ErrFlagV[0] || ErrFlagV[1] || ErrFlagV[2] || ErrFlagV[3];
        }

        // Used in FindOutputAngle. //
        private float GetAngle1(ref float Acoeff, ref float Bcoeff)
        {
            if (Acoeff == Bcoeff)
                return Convert.ToSingle(PiV2 / 2);
            if (Acoeff > Bcoeff)
                return Convert.ToSingle(PiV2 - Math.Atan(Bcoeff / Acoeff));
            return Convert.ToSingle(Math.Atan(Acoeff / Bcoeff));
        }

        // Sorts the corner coordinates and sets them to an axis-aligned rectangle. //
        private void CorrectCornerCoordinates(ref float[,] XY0, bool bFlag)
        {
            float[,] XY = new float[2, 4];
            float Temp = 0;

            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 4; j++)
                    XY[i, j] = XY0[i, j];
            }
            for (int i = 0; i < 4; i++)
            {
                for (int j = i + 1; j < 4; j++)
                {
                    if (XY[0, i] > XY[0, j])
                    {
                        Temp = XY[0, j];
                        XY[0, j] = XY[0, i];
                        XY[0, i] = Temp;
                    }
                }
            }
            for (int i = 0; i < 4; i++)
            {
                for (int j = i + 1; j < 4; j++)
                {
                    if (XY[1, i] > XY[1, j])
                    {
                        Temp = XY[1, j];
                        XY[1, j] = XY[1, i];
                        XY[1, i] = Temp;
                    }
                }
            }
            if (bFlag)
            {
                XY0[0, 0] = (XY[0, 0] + XY[0, 1]) / 2;
                XY0[0, 3] = XY0[0, 0];
                XY0[0, 1] = (XY[0, 2] + XY[0, 3]) / 2;
                XY0[0, 2] = XY0[0, 1];
                XY0[1, 0] = (XY[1, 0] + XY[1, 1]) / 2;
                XY0[1, 1] = XY0[1, 0];
                XY0[1, 2] = (XY[1, 2] + XY[1, 3]) / 2;
                XY0[1, 3] = XY0[1, 2];
            }
        }

        // Produces best fit to highest transitions in each direction (X and Y.) // 
        private void BestRectangleFit(DefaultData DV0, ref byte[,] DA, ref float[,] XY, ref float Threshold, ref float Xsz, ref float Ysz, ref double dAngle, ref bool ErrorFlag0)
        {
            int NumUnkns = 5;
            string CurErr;

            int ArrIdx;

            bool[] ErrFlagV = new bool[4];

            int GateSzSearch = Convert.ToInt32(DV0.FE2D.BestFitSearchGate[0] / MainScale);
            ArrIdx = (int)XY[1,3] - (int)XY[1,0] + 1;
            ArrIdx = ArrIdx + ((int)XY[1,2] - (int)XY[1,1] + 1);
            ArrIdx = ArrIdx + ((int)XY[0,1] - (int)XY[0,0] + 1);
            ArrIdx = ArrIdx + ((int)XY[0,2] - (int)XY[0,3] + 1);
            ArrIdx = ArrIdx + 1;
            float[,] c = new float[ArrIdx, 7];
            int NP1 = NumPixels - 1;
            int NL1 = NumLines - 1;
            float MPV = 0.1f;
            float Y110 = ((int)XY[1, 3] - (int)XY[1, 0] + 1) * MPV;
            float Y230 = ((int)XY[1, 2] - (int)XY[1, 1] + 1) * MPV;
            float X010 = ((int)XY[0, 1] - (int)XY[0, 0] + 1) * MPV;
            float X320 = ((int)XY[0, 2] - (int)XY[0, 3] + 1) * MPV;
            ArrIdx = 0;

            int FY0 = (int)Math.Round((double)(XY[1, 0] + Y110));
            int FY1 = (int)Math.Round((double)(XY[1, 3] - Y110));
            CheckY(ref FY0, ref FY1, ref NL1);
            int FX0 = (int)Math.Round((double)(XY[0, 0] - GateSzSearch));
            int LX0 = (int)Math.Round((double)(XY[0, 0] + GateSzSearch));
            CheckX(ref FX0, ref LX0, ref NP1);
            float BestPF = 0;
            int BestVP = 0;
            for (int LastRow = FY0; LastRow < FY1 + 1; LastRow++)
            {
                FindHighestTransitionInX(ref DA, FX0, LX0, LastRow, Threshold, true, ref BestPF, ref BestVP);
                if (BestVP > 0)
                {
                    ArrIdx++;
                    c[ArrIdx, 1] = LastRow;
                    c[ArrIdx, 2] = 0;
                    c[ArrIdx, 3] = 1;
                    c[ArrIdx, 4] = 0;
                    c[ArrIdx, 5] = 0;
                    c[ArrIdx, 6] = BestVP + 1;                    
                }
            }
            FY0 = (int)Math.Round((double)(XY[1, 1] + Y230));
            FY1 = (int)Math.Round((double)(XY[1, 2] - Y230));
            CheckY(ref FY0, ref FY1, ref NL1);
            FX0 = (int)Math.Round((double)(XY[0, 1] - GateSzSearch));
            LX0 = (int)Math.Round((double)(XY[0, 1] + GateSzSearch));
            CheckX(ref FX0, ref LX0, ref NP1);
            for (int LastRow = FY0; LastRow < FY1 + 1; LastRow++)
            {
                FindHighestTransitionInX(ref DA, FX0, LX0, LastRow, Threshold, false, ref BestPF, ref BestVP);
                if (BestVP > 0)
                {
                    ArrIdx++;
                    c[ArrIdx, 1] = LastRow;
                    c[ArrIdx, 2] = 0;
                    c[ArrIdx, 3] = 1;
                    c[ArrIdx, 4] = 1;
                    c[ArrIdx, 5] = 0;
                    c[ArrIdx, 6] = BestVP + 1;                    
                }
            }
            FX0 = (int)Math.Round((double)(XY[0, 0] + X010));
            LX0 = (int)Math.Round((double)(XY[0, 1] - X010));
            CheckX(ref FX0, ref LX0, ref NP1);
            FY0 = (int)Math.Round((double)(XY[1, 0] - GateSzSearch));
            FY1 = (int)Math.Round((double)(XY[1, 0] + GateSzSearch));
            CheckY(ref FY0, ref FY1, ref NL1);
            for (int LastColumn = FX0; LastColumn < LX0 + 1; LastColumn++)
            {
                FindHighestTransitionInY(ref DA, ref FY0, ref FY1, ref LastColumn, ref Threshold, true, ref BestPF, ref BestVP);
                if (BestVP > 0)
                {
                    ArrIdx++;
                    c[ArrIdx, 1] = LastColumn;
                    c[ArrIdx, 2] = 1;
                    c[ArrIdx, 3] = 0;
                    c[ArrIdx, 4] = 0;
                    c[ArrIdx, 5] = 0;
                    c[ArrIdx, 6] = BestVP + 1;                    
                }
            }
            FX0 = (int)Math.Round((double)(XY[0, 3] + X320));
            LX0 = (int)Math.Round((double)(XY[0, 2] - X320));
            CheckX(ref FX0, ref LX0, ref NP1);
            FY0 = (int)Math.Round((double)(XY[1, 2] - GateSzSearch));
            FY1 = (int)Math.Round((double)(XY[1, 2] + GateSzSearch));
            CheckY(ref FY0, ref FY1, ref NL1);
            for (int LastColumn = FX0; LastColumn < LX0 + 1; LastColumn++)
            {
                FindHighestTransitionInY(ref DA, ref FY0, ref FY1, ref LastColumn, ref Threshold, false, ref BestPF, ref BestVP);
                if (BestVP > 0)
                {
                    ArrIdx++;
                    c[ArrIdx, 1] = LastColumn;
                    c[ArrIdx, 2] = 1;
                    c[ArrIdx, 3] = 0;
                    c[ArrIdx, 4] = 0;
                    c[ArrIdx, 5] = 1;
                    c[ArrIdx, 6] = BestVP + 1;                    
                }
            }
            NumUnkns = 5;
            CurErr = "";
            BestFitMxN(ref ArrIdx, ref NumUnkns, ref c, ref CurErr);
            if (CurErr != "")
            {
                ErrorFlag0 = true;
                return;
            }
            Xsz = c[0, 4];
            Ysz = c[0, 5];
            dAngle = Math.Atan(c[0, 1]) / PiV * 180;

            float _A = 1 / c[0, 3];
            float _B = c[0, 1] / c[0, 3];
            float denominator = (c[0, 3] + c[0, 4]);
            float A10 = 1/ denominator;
            float B10 = c[0,1] / denominator;
            float A20 = -c[0,1] / c[0,2];
            float B20 = 1/c[0,2];
            denominator = (c[0, 2] + c[0, 5]);
            float A30 = -c[0,1] / denominator;
            float B30 = 1/denominator;

            FindLinesIntersection(ref _A, ref _B, ref A20, ref B20, ref XY[0, 0], ref XY[1, 0], ErrFlagV[0]);
            FindLinesIntersection(ref A10, ref B10, ref A20, ref B20, ref XY[0, 1], ref XY[1, 1], ErrFlagV[1]);           
            FindLinesIntersection(ref _A, ref _B, ref A30, ref B30, ref XY[0, 3], ref XY[1, 3], ErrFlagV[2]);
            FindLinesIntersection(ref A10, ref B10, ref A30, ref B30, ref XY[0, 2], ref XY[1, 2], ErrFlagV[3]);
            ErrorFlag0 = ErrFlagV[0] || ErrFlagV[1] || ErrFlagV[2] || ErrFlagV[3];
        }

        private void CheckX(ref int X1, ref int X2, ref int NP)
        {
            if (X1 < 0)
                X1 = 0;
            if (X1 > NP)
                X1 = NP;
            if (X2 < 0)
                X2 = 0;
            if (X2 > NP)
                X2 = NP;
        }
        private void CheckY(ref int Y1, ref int Y2, ref int NL)
        {
            if (Y1 < 0)
                Y1 = 0;
            if (Y1 > NL)
                Y1 = NL;
            if (Y2 < 0)
                Y2 = 0;
            if (Y2 > NL)
                Y2 = NL;
        }

        // Modifies portions of the image and returns the closest size to the dimensions. //
        private void FindClosestSize(ref float[,] ValidSize, ref float Xsz, ref float Ysz, ref float Xsz0, ref float Ysz0, ref float Delta, ref bool FlagX, ref bool FlagY)
        {           
            float A;
            float B;
            int I0 = 0;
            float Parameter;
            FlagX = true;
            FlagY = true;
            if (ValidSize[0, 0] < 1)
            {
                Xsz0 = Xsz;
                Ysz0 = Ysz;
                return;
            }
            A = ValidSize[0, 1] - Xsz;
            B = ValidSize[1, 1] - Ysz;
            Parameter = Convert.ToSingle(Math.Sqrt((double)(A * A + B * B)));
            I0 = 1;
            for (int i = 2; i < ValidSize[0, 0] + 1; i++)
            {
                A = ValidSize[0, i] - Xsz;
                B = ValidSize[1, i] - Ysz;
                float C = Convert.ToSingle(Math.Sqrt((double)(A * A + B * B)));
                if (C < Parameter)
                {
                    Parameter = C;
                    I0 = i;
                }
            }
            Xsz0 = ValidSize[0, I0];
            Ysz0 = ValidSize[1, I0];            
            Delta = ValidSize[2, I0] / 100;
            if (Xsz < Xsz0 * (1 - Delta))
                FlagX = false;
            if (Xsz > Xsz0 * (1 + Delta))
                FlagX = false;
            if (Ysz < Ysz0 * (1 - Delta))
                FlagY = false;
            if (Ysz > Ysz0 * (1 + Delta))
                FlagY = false; 	  				
        }

        // Used for calculating minimum size in connection with the skew. // 
        private void FindMinMaxRatio(ref float[,] validSize, ref float MinRatio, ref float MaxRatio)
        {
            if (validSize[0, 0] < 1)
            {
                MinRatio = 1.3f;
                MaxRatio = 1.75f;
                return;
            }
            MinRatio = validSize[0, 1] / validSize[1, 1];
            MaxRatio = MinRatio;
            for (int i = 2; i < validSize[0, 0] + 1; i++)
            {
                float Ratio = validSize[0, i] / validSize[1, i];
                if (MinRatio > Ratio)
                    MinRatio = Ratio;
                if (MaxRatio < Ratio)
                    MaxRatio = Ratio;
            }
            MinRatio = Convert.ToSingle(MinRatio*0.8);
            MaxRatio = Convert.ToSingle(MaxRatio / 0.8);
        }

        // Helper method to CheckAndCorrectDimensions. Finds the best fit to the sides of the rectangle. //
        private void FindBHorizLine(ref byte[,] DA, ref float Xp1, ref float Xp2, ref float Yp, ref int dS, ref float Threshold, bool PosTransitionFlag, ref float YpOut, ref float BestV0, bool ErrorFlag)
        {
            int IntN1 = (int)(Yp - dS);
            if (IntN1 < 0)
               IntN1 = 0;
            int IntN2 = (int)(Yp + dS);
            if (IntN2 > NumLines)
                IntN2 = NumLines;                        
            float BestP = 0;
            BestV0 = 0;
            int BestPos = 0; 
            int NV = 0;
            float AV = 0;
            for (int i = (int)Xp1; i < (int)Xp2 + 1; i++)
            {
                FindHighestTransitionInY(ref DA, ref IntN1, ref IntN2, ref i, ref Threshold, PosTransitionFlag, ref BestP, ref BestPos);
                if (BestPos > 0)
                {
                    NV++;
                    AV = AV + BestPos + 1;
                    BestV0 = BestV0 + BestP;                    
                }
                
            }
            if (NV > 0)
            {
                YpOut = AV / NV;
                ErrorFlag = false;
            }                
            else
            {
                YpOut = Yp;
                ErrorFlag = true;
            }              
        }

        // Helper method to CheckAndCorrectDimensions. Finds the best fit to the vertical sides of the rectangle. //
        private void FindBVertLine(ref byte[,] DA, ref float Yp1, ref float Yp2, ref float Xp, ref int dS, ref float Threshold, bool PosTransitionFlag, ref float XpOut, ref float BestV0, bool ErrorFlag)
        {
            int IntN1 = (int)(Xp - dS);
            if (IntN1 < 0)
                IntN1 = 0;
            int IntN2 = (int)(Xp + dS);
            if (IntN2 > NumPixels)
                IntN2 = NumPixels;
                    
            float BestP = 0;
            float AV = 0;
            int BestPos = 0;
            BestV0 = 0; 
            int NV = 0;
            for (int i = (int)Yp1; i < (int)Yp2 + 1; i++)
            {
                FindHighestTransitionInX(ref DA, IntN1, IntN2, i, Threshold, PosTransitionFlag, ref BestP, ref BestPos);
                if (BestPos > 0)
                {
                    NV++;                    
                    AV = AV + BestPos + 1;
                    BestV0 = BestV0 + BestP;
                }                    
            }
            if (NV > 0)
            {
                XpOut = AV / NV;
                ErrorFlag = false;
            }                
            else
            {
                XpOut = Xp;                
                ErrorFlag = true;
            }                
        }

        // Changes dimensions. // 
        private void CheckAndCorrectDimensions(DefaultData DV0, ref byte[,] HRr, ref float[,] ValidSize, ref float[,] XY, ref float[,] XYr, ref float Threshold0, ref double OutAngle, ref bool ErrorFlag0)
        {
            bool[] ErrorFlag = new bool[4];
            double Delta = 0;
            bool FlagX = false;
            bool FlagY = false;
            float Xsz0 = 0;
            float Ysz0 = 0;
            float Delta1 = 0;
            float Xl = 0;
            float Xr = 0;
            float Xsz = XYr[0,1] - XYr[0,0];
            float Ysz = XYr[1,3] - XYr[1,0];

            FindClosestSize(ref ValidSize, ref Xsz, ref Ysz, ref Xsz0, ref Ysz0, ref Delta1, ref FlagX, ref FlagY);
                     
            if (!FlagX && !FlagY)
            {
                FindClosestSize(ref ValidSize, ref Ysz, ref Xsz, ref Xsz0, ref Ysz0, ref Delta1, ref FlagX, ref FlagY);     //searching for a possible flipping
                if (!FlagX && !FlagY)
                {
                    ErrorFlag0 = true;
                    return;
                }
                if (OutAngle > 90)
                    Delta = - 90;
                else
                    Delta = 90;
                OutAngle = OutAngle + Delta;
                NumPixels0 = StartNumP;
                NumLines0 = StartNumL;
                Delta = -Delta;
                RotateImage(ref HRr, ref HRr, ref NumPixels, ref NumLines, ref Delta);
                Delta = -Delta;
                float X0 = NumPixels0 / 2;
                float Y0 = NumLines0 / 2;
                float Xoff = NumPixels / 2;
                float Yoff = NumLines / 2;
                ConvertCoordinates0(ref X0, ref Y0, ref Xoff, ref Yoff, ref XY, ref XYr, ref OutAngle);
                Xsz = XYr[0, 1] - XYr[0, 0];
                Ysz = XYr[1, 3] - XYr[1, 0];
                if (FlagX && !FlagY)
                {
                    FixY(DV0, ref XY, ref XYr, ref Ysz0, ref Ysz, ref Delta1, ref Threshold0, ref ErrorFlag, ref ErrorFlag0, ref Xl, ref Xr);
                    return;
                }
                if (!FlagX)
                {
		            if (FlagY)
		            {
                        FixX(DV0, ref XY, ref XYr, ref Xsz0, ref Xsz, ref Delta1, ref Threshold0, ref ErrorFlag, ref ErrorFlag0, ref Xl, ref Xr);
            		 	return;
		            }
                 }
            }
            else
            {
                if (FlagX && !FlagY)
                {
                    FixY(DV0, ref XY, ref XYr, ref Ysz0, ref Ysz, ref Delta1, ref Threshold0, ref ErrorFlag, ref ErrorFlag0, ref Xl, ref Xr);
                    return;
                }
                else if (!FlagX && FlagY)
                {
                    FixX(DV0, ref XY, ref XYr, ref Xsz0, ref Xsz, ref Delta1, ref Threshold0, ref ErrorFlag, ref ErrorFlag0, ref Xl, ref Xr);
                    return;
                }
            }
        }

        // Helper method to CheckAndCorrectDimensions. Finds the X-Max and X-Min. //
        private void FixX(DefaultData DV0, ref float[,] XY, ref float[,] XYr, ref float Xsz0, ref float Xsz, ref float Delta, ref float Threshold0, ref bool[] ErrorFlag, ref bool ErrorFlag0, ref float Xl, ref float Xr)
        {
            float Threshold;
            float Xm = XYr[0,0] - Xsz0 + Xsz;
            float Xp = XYr[0,1] + Xsz0 - Xsz;
            int GateSrVert = (int)(Xsz0 * Convert.ToSingle(Delta) + 0.5);
            float BestV0 = 0;
            float BestVP = 0;            
            for (int i5 = 1; i5 < 5; i5++)
            {
                Threshold = Threshold0 / i5;
                FindBVertLine(ref HRr, ref XYr[1, 1], ref XYr[1, 3], ref Xm, ref GateSrVert, ref Threshold, true, ref Xl, ref BestV0, ErrorFlag[0]);
                FindBVertLine(ref HRr, ref XYr[1, 1], ref XYr[1, 3], ref Xp, ref GateSrVert, ref Threshold, false, ref Xr, ref BestVP, ErrorFlag[1]);
                if (ErrorFlag[0] == false)
                    break;
                if (ErrorFlag[1] == false)
                    break;
            }
            if (ErrorFlag[0] && !ErrorFlag[1])
            {
                XYr[0, 1] = Xr;
                XYr[0, 2] = Xr;
                ErrorFlag0 = false;
                return;
            }
            else if (!ErrorFlag[0] && ErrorFlag[1])
            {
                XYr[0, 0] = Xl;
                XYr[0, 3] = Xl;
                ErrorFlag0 = false;
                return;
            }
            else if (!ErrorFlag[0] && !ErrorFlag[1])
            {
                if(BestV0 == 0 && BestVP == 0)
                {
                    ErrorFlag0 = true;
                    return;
                }
                if (BestV0 < BestVP)
                {
                    XYr[0, 1] = Xr;
                    XYr[0, 2] = Xr;
                    ErrorFlag0 = false;
                    return;
                }
                else
                {
                    XYr[0, 0] = Xl;
                    XYr[0, 3] = Xl;
                    ErrorFlag0 = false;
                    return;
                }
            }
            else
                ErrorFlag0 = true;
        }

        // Helper method to CheckAndCorrectDimensions. Finds the Y-Max and Y-Min. //
        private void FixY(DefaultData DV0, ref float[,] XY, ref float[,] XYr, ref float Ysz0, ref float Ysz, ref float Delta, ref float Threshold0, ref bool[] ErrorFlag, ref bool ErrorFlag0, ref float Xl, ref float Xr)
        {
            float Threshold;            
            float Yb = XYr[1, 1] - Ysz0 + Ysz;
            float Yt = XYr[1, 2] + Ysz0 - Ysz;
            int GateSrHor = (int)(Ysz0 * Convert.ToSingle(Delta) + 0.5);
            float XV = 0;
            float XV0 = 0;
            float BestV0 = 0;
            float BestVP = 0;
    
            for (int i5 = 1; i5 < 5; i5++)
            {
                Threshold = Threshold0 / i5;
                FindBHorizLine(ref HRr, ref XYr[0, 3], ref XYr[0, 2], ref Yb, ref GateSrHor, ref Threshold, true, ref XV0, ref BestV0, ErrorFlag[2]);
                FindBHorizLine(ref HRr, ref XYr[0, 3], ref XYr[0, 2], ref Yt, ref GateSrHor, ref Threshold, false, ref XV, ref BestVP, ErrorFlag[3]);
                if (ErrorFlag[2] == false || ErrorFlag[3] == false)
                    break;
            }
            if (ErrorFlag[2] && !ErrorFlag[3])
            {
                XYr[1, 2] = XV;
                XYr[1, 3] = XV;
                ErrorFlag0 = false;
                return;
            }
            else if (!ErrorFlag[2] && ErrorFlag[3])
            {
                XYr[1, 0] = XV0;
                XYr[1, 1] = XV0;
                ErrorFlag0 = false;
                return;
            }
            else if (!ErrorFlag[2] && !ErrorFlag[3])
            {
                if(BestV0 == 0 && BestVP == 0)
                {
                    ErrorFlag0 = true;
                    return;
                }
                if (BestV0 < BestVP)
                {
                    XYr[1, 2] = XV;
                    XYr[1, 3] = XV;
                    ErrorFlag0 = false;
                    return;
                }
                else
                {
                    XYr[1, 0] = XV0;
                    XYr[1, 1] = XV0;
                    ErrorFlag0 = false;
                    return;
                }
            }
            else
                ErrorFlag0 = true;
        }

        // Modified version of BestRectangleFit. //
        private void BestRectangleFit0(DefaultData DV0, ref byte[,] HR, ref byte[,] HRr, ref float[,] XY, ref float[,] XYr, int dS, ref double OutAngle, ref bool ErrorFlag0)
        {
            byte[,] DA0 = new byte[NumPixels + 1, NumLines + 1];
            NumPixels0 = NumPixels;
            NumLines0 = NumLines;
            ErrorFlag0 = false;
            float Xsz = 0;
            float Ysz = 0;
            double Angle = 0;
            for (int i = 1; i < 5; i++)
            {
                float Threshold = DV0.FE1D.Threshold / i;

                BestRectangleFit(DV0, ref HRr, ref XYr, ref Threshold, ref Xsz, ref Ysz, ref Angle, ref ErrorFlag0);
                if (!ErrorFlag0)
                {
                    break;
                }
            }
            OutAngle = OutAngle - Angle;
            NumPixels = StartNumP;
            NumLines = StartNumL;
            OutAngle = -OutAngle;
            RotateImage(ref HR, ref HRr, ref NumPixels, ref NumLines, ref OutAngle);
            OutAngle = -OutAngle;
            int NP1 = NumPixels - 1;
            int NL1 = NumLines - 1;
            float X0 = Convert.ToSingle(StartNumP) / 2f;
            float Y0 = Convert.ToSingle(StartNumL) / 2f;
            float Xoff = Convert.ToSingle(NumPixels) / 2f;
            float Yoff = Convert.ToSingle(NumLines) / 2f;
            ConvertCoordinates0(ref X0, ref Y0, ref Xoff, ref Yoff, ref XY, ref XYr, ref OutAngle);
            CorrectCornerCoordinates(ref XYr, true);

            int J1 = (int)XYr[1, 1];
            if (J1 < 0) 
                J1 = 0; 
            if (J1 > NL1) 
                J1 = NL1;               
            int J2 = (int)XYr[1, 2];
            if (J2 < 0) 
                J2 = 0; 
            if (J2 > NL1) 
                J2 = NL1;            
            int X10 = (int)(XYr[0, 0] - dS); 
            if (X10 < 0) 
                X10 = 0; 
            if (X10 > NP1) 
                X10 = NP1;
            int X20 = (int)(XYr[0, 0] + dS); 
            if (X20 < 0) 
                X20 = 0; 
            if (X20 > NP1) 
                X20 = NP1;
            int NumPix = X20 - X10 + 1;
            float[] XV = new float[NumPix + 1];
            
            XV[0] = NumPix;
            int X10V = 0;

            for (int i = X10; i < X20 + 1; i++)
            {
                X10V++;
                for (int j = J1; j < J2 + 1; j++)
                {                    
                    XV[X10V] = XV[X10V] + HRr[i, j];
                }
            }
            int BestPosL = 1;
            int BestPosLV = 0;
            float BestValL = 0;
            FindHighestTransition(ref XV, 1, ref BestPosL, (int)(XV[0] - 1), true, ref BestPosLV, ref BestValL);
            BestPosLV = X10 + BestPosLV;
            X10 = (int)(XYr[0, 1] - dS);
            if (X10 < 0)
                X10 = 0;
            if (X10 > NP1)
                X10 = NP1;
            X20 = (int)(XYr[0, 1] + dS);
            if (X20 < 0)
                X20 = 0;
            if (X20 > NP1)
                X20 = NP1;
            NumPix = X20 - X10 + 1;
            XV = new float[NumPix + 1];
            XV[0] = NumPix;
            
            X10V = 0;

            for (int i = X10; i < X20 + 1; i++)
            {
                X10V++;
                for (int j = J1; j < J2 + 1; j++)
                {                    
                    XV[X10V] = XV[X10V] + HRr[i, j];
                }
            }
            int BestPosRV = 0;
            int BestPosR = 1;
            float BestValR = 0;
            FindHighestTransition(ref XV, 1, ref BestPosR, (int)(XV[0] - 1), false, ref BestPosRV, ref BestValR);
            BestPosRV = X10 + BestPosRV;
            X10 = (int)XYr[0, 0];
            if (X10 < 0)
                X10 = 0;
            if (X10 > NP1)
                X10 = NP1;
            X20 = (int)XYr[0, 1];
            if (X20 < 0)
                X20 = 0;
            if (X20 > NP1)
                X20 = NP1;
            int Y10 = (int)(XYr[1, 0] - dS);
            if (Y10 < 0)
                Y10 = 0;
            if (Y10 > NL1)
                Y10 = NL1;
            int Y20 = (int)(XYr[1, 0] + dS);
            if (Y20 < 0)
                Y20 = 0;
            if (Y20 > NL1)
                Y20 = NL1;
            int NumPixU = Y20 - Y10 + 1;
            XV = new float[NumPixU + 1];
            XV[0] = NumPixU;
            int X10VU = 0;


            for (int i = Y10; i < Y20 + 1; i++)
            {
                X10VU++;
                for (int j = X10; j < X20 + 1; j++)
                {                    
                    XV[X10VU] = XV[X10VU] + HRr[j, i];
                }
            }
            int BestPosU = 1;
            int BestPUV = 0;
            float BestPuLV = 0;
            FindHighestTransition(ref XV, 1, ref BestPosU, (int)(XV[0] - 1), true, ref BestPUV, ref BestPuLV);
            BestPUV = Y10 + BestPUV;
            Y10 = (int)(XYr[1, 3] - dS);
            if (Y10 < 0)
                Y10 = 0;
            if (Y10 > NL1)
                Y10 = NL1;
            Y20 = (int)(XYr[1, 3] + dS); 
            if (Y20 < 0)
                Y20 = 0;
            if (Y20 > NL1)
                Y20 = NL1;
            NumPixU = Y20 - Y10 + 1;
            XV = new float[NumPixU + 1];
            XV[0] = NumPixU;
            X10VU = 0;
            for (int i = Y10; i < Y20 + 1; i++)
            {
                X10VU++;
                for (int j = X10; j < X20 + 1; j++)
                {                    
                    XV[X10VU] = XV[X10VU] + HRr[j, i];    
                }
            }

            int BestPosD = 1;
            int BestPDV = 0;
            float BestPDLV = 0;
            FindHighestTransition(ref XV, 1, ref BestPosD, (int)(XV[0] - 1), false, ref BestPDV, ref BestPDLV);
            BestPDV = Y10 + BestPDV;
            XYr[0, 0] = BestPosLV;
            XYr[0, 3] = XYr[0, 0];
            XYr[1, 0] = BestPUV;
            XYr[1, 1] = XYr[1, 0];
            XYr[0, 1] = BestPosRV;
            XYr[0, 2] = XYr[0, 1];
            XYr[1, 2] = BestPDV;
            XYr[1, 3] = XYr[1, 2];
        }

        // Returns FinalScores as well as rotates the images. // 
        private float FindEdgesStep1a(ref byte[,] DA, ref DefaultData DV0, ref float[,] XY, ref float[] StDev, int LowPassOffset, int Method, float ExpVal, bool CheckForpassport, bool ErrorFlag)
        {
            float[] Acoeff0 = new float[4];
            float[] Bcoeff0 = new float[4];
            float[] dAngle = new float[4];

            FindEdgesStep1(ref DA, ref DV0, ref XY, ref Acoeff0, ref Bcoeff0, LowPassOffset, Method, ref ExpVal, CheckForpassport, ErrorFlag);
            FindFinalScores(ref DA, ref XY, ref StDev);
            GetAllCornerAngles(ref Acoeff0, ref Bcoeff0, ref dAngle, ref ErrorFlag);
            return Convert.ToSingle((dAngle[0] + dAngle[1] + dAngle[2] + dAngle[3]) / (StDev[4] + 0.1));
        }

        // Emphasizes the edge of the image. //
        private void EmphasizeEdge(ref byte[,] DA00, ref byte[,] DA11, int Mode, ref int GateSz, ref int Xp1, ref int Yp1, ref int Xp2, ref int Yp2)
        {
            int GateSz0 = GateSz / 2;
            int XpV;
            int YpV;
            float Y;
            if (Mode == 0)
            {
                for (int i = Xp1; i < Xp2 - GateSz + 1; i++)
                {                    
                    XpV = i + GateSz0;
                    for (int j = Yp1; j < Yp2 + 1; j++)
                    {                        
                        double X = 2 * DA00[i + GateSz, j] - DA00[i, j];                       
                        if(X<=0)
                             DA11[XpV, j] = 0;                                                    
                        else if (X > 255)
                             DA11[XpV, j] = 255;                        
                        else
                            DA11[XpV, j] = Convert.ToByte(X);                        
                    }
                }
            }
            else if(Mode == 1)
            {
                for (int i = Xp1 + GateSz; i < Xp2 + 1; i++)
                {                    
                    XpV = i - GateSz0;
                    for (int j = Yp1; j < Yp2; j++)
                    {
                        Y = 2 * DA00[i - GateSz, j] - DA00[i, j];                        
                        if(Y<=0)
                             DA11[XpV, j] = 0;                                                    
                        else if (Y > 255)
                             DA11[XpV, j] = 255;                        
                        else
                            DA11[XpV, j] = Convert.ToByte(Y);                        
                    }
                }
            }
            else if(Mode == 2)
            {
                for (int i = Yp1; i < Yp2 - GateSz + 1; i++)
                {                    
                    YpV = i + GateSz0;
                    for (int j = Xp1; j < Xp2 + 1; j++)
                    {
                        Y = 2 * DA00[j, i + GateSz] - DA00[j, i];                        
                        if(Y<=0)
                             DA11[j, YpV] = 0;                                                    
                        else if (Y > 255)
                             DA11[j, YpV] = 255;                        
                        else
                            DA11[j, YpV] = Convert.ToByte(Y); 
                    }
                }
            }
            else
            {
                for (int i= Yp1 + GateSz; i < Yp2 + 1; i++)
                {                    
                    YpV = i - GateSz0;
                    for (int j = Xp1; j < Xp2 + 1; j++)
                    {
                        Y = 2 * DA00[j, i - GateSz] - DA00[j, i];                        
                        if(Y<=0)
                             DA11[j, YpV] = 0;                                                    
                        else if (Y > 255)
                             DA11[j, YpV] = 255;                        
                        else
                            DA11[j, YpV] = Convert.ToByte(Y);  
                    }
                }
            }
        }

        // Checks if the document is in Passport form. //
        private bool PassportStatus(ref float[,] XY, int NumP, int NumL, ref float Threshold)
        {
            float W = ((XY[0, 1] - XY[0, 0] + XY[0, 2] - XY[0, 3]) / 2);            
            float H = ((XY[1, 3] - XY[1, 0] + XY[1, 2] - XY[1, 1]) / 2);          
            return W> Threshold*  NumP && H > Threshold* NumL;
        }

        // Used to emphasize the edges of the document. //
        private void PreprocessImage(DefaultData DV0, ref byte[,] DA00, ref byte[,] DA11, ref byte[,] DA22, ref byte[,] DA33, int NumPixels1, int NumLines1, int GaurdBandV, int GateMF, int GateHighRankFV, int GateLowPassFV, int LowPassOffs, bool SquareFlagV, ref float ExpVal)
        {
            int NP1 = NumPixels0 - 1;
            int NL1 = NumLines0 - 1;
            DA11 = new byte[NP1 + 1, NL1 + 1];
            DA22 = new byte[NP1 + 1, NL1 + 1];
            DA33 = new byte[NP1 + 1, NL1 + 1];
            if (GateMF > 0)
                RankFilter(ref DA00, ref DA33, 0.5f, GateMF, 0, NP1, 0, NL1);
            else if (GateMF < 0)
            {
                GateMF = -GateMF;
                RankFilterInX(ref DA00, ref DA11, GateMF, GateMF);
                RankFilterInY(ref DA11, ref DA33, GateMF, GateMF);
            }
            else
                DA33 = DA00;
            if (GaurdBandV > 0)
                CreateGaurdBands(ref DA33, ref DA11, GaurdBandV);
            else
                DA11 = DA33;
            if (GateHighRankFV > 0)
                RankFilter(ref DA11, ref DA33, 1, GateHighRankFV, 0, NP1, 0, NL1);
            else
                DA33 = DA11;
            if (GateLowPassFV > 0)
                LowPassFilter(ref DA33, ref DA22, GateLowPassFV, GateLowPassFV, NumPixels0, NumLines0, LowPassOffs, SquareFlagV, false);
            else
                DA22 = DA33;
            
            ExpoImage(ref DA22, ref ExpVal);
            
            if (GaurdBandV > 0)
                CreateGaurdBands(ref DA22, ref DA33, GaurdBandV);
            else
                DA33 = DA22;
        }

        // Rank filter. //
        private void RankFilter(ref byte[,] DA00, ref byte[,] DA11, float RankCoeff, int GateSz, int PosX1, int PosX2, int PosY1, int PosY2)
        {
            short Wx = Convert.ToInt16(PosX2 + 1);
            short Wy = Convert.ToInt16(PosY2 + 1);
            byte[,] DAx = new byte[Wx, Wy];
            byte[] DArr0 = new byte[Wx * Wy];
            int GateSzS = GateSz * 2 + 1;
            int FilterType = 0;
            if (RankCoeff == 0.5)
                FilterType = 1;
            else if (RankCoeff == 0)
                FilterType = 2;
            else if (RankCoeff == 1)
                FilterType = 3;
            short Wx0 = Convert.ToInt16(PosX2 - PosX1 + 1);
            short Wy0 = Convert.ToInt16((PosY2 - PosY1 + 1));
            short KerX = Convert.ToInt16(GateSzS);
            byte[] DirR0 = new byte[Wx * Wy];

            for (int i = 0; i < Wx; i++)
            {
                for (int j = 0; j < Wy; j++)
                    DirR0[j * Wx + i] = DA00[i, j];
            }

            switch (FilterType)
            {
                case 1:
                    IppWrapper.IFilterMedian(DirR0, ref Wx0, ref Wy0, ref KerX, ref KerX, DArr0);
                    break;
                case 2:
                    IppWrapper.IFilterMin(DirR0, ref Wx0, ref Wy0, ref KerX, ref KerX, DArr0);
                    break;
                case 3:
                    IppWrapper.IFilterMax(DirR0, ref Wx0, ref Wy0, ref KerX, ref KerX, DArr0);
                    break;
                default:
                    int NumBits = GateSzS * GateSzS;
                    float[,] Arr = new float[GateSzS + 1, GateSzS + 1];
                    float[] SortArr = new float[NumBits + 1];
                    PosX1 = PosX1 + GateSz;
                    PosX2 = PosX2 - GateSz;
                    for (int curP = PosY1 + GateSz; curP < PosY2 - GateSz + 1; curP++)
                    {
                        for (int curL = PosX1; curL < PosX2 + 1; curL++)
                        {
                            int k = 0;
                            int Gx = 0;
                            for (int i = curP - GateSz; i < curP + GateSz + 1; i++)
                            {
                                Gx = 0;
                                for (int j = curL - GateSz; j < curL + GateSz + 1; j++)
                                {
                                    Arr[Gx, k] = DA00[j, i];
                                    Gx++;
                                }
                                k++;
                            }
                            SortArray0(Arr, SortArr, GateSzS);
                            DA11[curL, curP] = (byte)Math.Round((double)SortArr[CurRank(SortArr, RankCoeff, NumBits)]);

                        }
                    }
                    break;
            }
            byte[,] Dx = new byte[Wx, Wy];
            for (int i = 0; i < Wx; i++)
            {
                for (int j = 0; j < Wy; j++)
                    Dx[i, j] = DArr0[j * Wx + i];
            }
            DA11 = Dx;
        }

        // Rank filter in X. //
        private void RankFilterInX(ref byte[,] DA00, ref byte[,] DA11, int Gate, int Rank)
        {
            int NP = Gate * 2 + 1;
            float[] Tmp = new float[NP];
            DA11 = new byte[NumPixelsL, NumLinesL];
            for (int curIL = 0; curIL < NumLinesL; curIL++)
            {
                for (int curIP = Gate; curIP < NumPixelsL - Gate; curIP++)
                {
                    for (int gIx = 0; gIx < NP; gIx++)
                    {
                        Tmp[gIx] = DA00[curIP + gIx - Gate, curIL];
                    }
                    SortArray(Tmp, NP);
                    DA11[curIP, curIL] = (byte)Math.Round((double)Tmp[Rank]);
                }
            }
        }

        // Rank filter in Y. //
        private void RankFilterInY(ref byte[,] DA00, ref byte[,] DA11, int Gate, int Rank)
        {
            int NP = Gate * 2 + 1;
            int NP0 = NumPixels0 - 1;
            int NL0 = NumLines0 - 1;
            float[] Tmp = new float[NP];
            DA11 = new byte[NP0 + 1, NL0 + 1];
            for (int curIP = 0; curIP < NP0 + 1; curIP++)
            {
                for (int curIL = Gate; curIL < NL0 + 1 - Gate; curIL++)
                {
                    for (int gIx = 0; gIx < NP; gIx++)
                    {
                        Tmp[gIx] = DA00[curIP, curIL + gIx - Gate];
                    }
                    SortArray(Tmp, NP);
                    DA11[curIP, curIL] = (byte)Math.Round((double)Tmp[Rank]);
                }
            }
        }

        // Low pass filter. //
        private void LowPassFilter(ref byte[,] DA00, ref byte[,] DA11, int GateX, int GateY, int NumP, int NumL, int OffsetV, bool SquareFlag, bool IncreaseHighFlag)
        {
            int NP = GateX * 2 + 1;
            int NL = GateY * 2 + 1;
            float[,] KerArrT = new float[NL, NP];

            float V0 = System.Convert.ToSingle(1f / System.Convert.ToSingle(NP) / System.Convert.ToSingle(NL));
            for (int i = 0; i < NL; i++)
            {
                for (int j = 0; j < NP; j++)
                    KerArrT[i, j] = V0;
            }
            Convolve(ref DA00, ref DA11, ref KerArrT, NP, NL, NumP, NumL, OffsetV, SquareFlag, IncreaseHighFlag);
        }

        // Convolve. //
        private void Convolve(ref byte[,] DA00, ref byte[,] DA11, ref float[,] KerArrT, int KerP, int KerL, int NumP, int NumL, int OffsetV, bool SquareFlag, bool IncreaseHighFlag)
        {
            int KerP2;
            int KerL2;
            int KerPm;
            int KerLm;
            int BegL;
            int EndL;
            int BegP;
            int EndP;
            float X;
            int CurKX;
            int CurKY;
            int CurDX;
            int CurDY;
            int CurP;
            int CurL;
            if(SquareFlag)
            {
                KerP2 = KerP / 2;
                KerL2 = KerL / 2;
                KerPm = KerP2 + 1;
                KerLm = KerL2 + 1;
                BegL = KerL2;
                EndL = NumL - KerL2;
                BegP = KerP2;
                EndP = NumP - KerP2 - 1;
                X = 0;
                for (CurDY = BegL; CurDY < EndL; CurDY++)
                {
                    for (CurDX = BegP; CurDX < EndP + 1; CurDX++)
                    {
                        X = OffsetV;
                        for (CurKY = 0; CurKY < KerL; CurKY++)
                        {
                            CurL = CurDY + CurKY - KerLm + 1;
                            for (CurKX = 0; CurKX < KerP; CurKX++)
                            {
                                CurP = CurDX + CurKX - KerPm + 1;
                                X = X + KerArrT[CurKY, CurKX] * DA00[CurP, CurL];
                            }
                        }
                        if (SquareFlag)  
                            if (X > 0)
                                X = X * X;
                        if (X < DA00[CurDX, CurDY] & IncreaseHighFlag)
                            DA11[CurDX, CurDY] = DA00[CurDX, CurDY];
                        else if (X < 0)
                            DA11[CurDX, CurDY] = 0;
                        else if (X > 255)
                            DA11[CurDX, CurDY] = 255;
                        else
                            DA11[CurDX, CurDY] = (byte)System.Math.Round((double)X);
                    }
                }
            }
            else
            {

                short Wx = Convert.ToInt16(NumP);
                short Wy = Convert.ToInt16(NumL);
                byte[,] DA1 = new byte[Wx, Wy];
                byte[] DArr0 = new byte[Wx * Wy];
                byte[] DirR0 = new byte[Wx * Wy];

                for (int curIP = 0; curIP < Wx; curIP++)
                {
                    for (int curIL = 0; curIL < Wy; curIL++)
                    {                     
                        DirR0[curIL * Wx + curIP] = DA00[curIP, curIL];
                    }
                }

                IppWrapper.IFilterConv(DirR0, ref Wx, ref Wy, ref KerArrT[0, 0], ref KerP, ref KerL, DArr0);
                
                for (int i = 0; i < Wx; i++)
                {
                    for (int j = 0; j < Wy; j++)
                        DA1[i, j] = DArr0[j * Wx + i];
                }
                DA11 = DA1;
            }
        }

        // Create gaurd bands. //
        private void CreateGaurdBands(ref byte[,] DA00, ref byte[,] DA11, int GaurdBand)
        {
            int NP1 = NumPixels0 - 1;
            int NL1 = NumLines0 - 1;
            DA11 = new byte[NP1 + 1, NL1 + 1];
            for (int j = GaurdBand; j < NL1 + 1 - GaurdBand; j++)
            {
                for (int i = GaurdBand; i < NP1 + 1 - GaurdBand; i++)
                {                    
                    DA11[i, j] = DA00[i, j];
                }
            }
        }

        // Exponentiates the image. //
        private void ExpoImage(ref byte[,] DA, ref float ExpVal)
        {
            if (ExpVal == 1)
                return;
            for (int i = 0; i < NumLines0; i++)
            {                                                
                for (int j = 0; j < NumPixels0; j++)
                {
                    float O = DA[j, i];
                    O = (float) Math.Pow(O, ExpVal); 

                    if (O > 255)
                        DA[j, i] = 255;
                    else
                        DA[j, i] = (byte)O;                                                               
                }
            }
        }
    }
}
