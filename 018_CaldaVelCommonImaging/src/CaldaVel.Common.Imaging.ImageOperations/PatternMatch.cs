/*
 * Finds where a pattern image (the second source) occurs inside a searched image (the first
 * source) and writes the per-pixel match map into the result. ExecuteImplStatic brings both images
 * to a common working resolution and rotates the pattern by the requested angle. It adds Gaussian
 * noise from a fixed seed to both, then runs MatchColor to get a score map and its strongest
 * position. It then visits peaks one after another, scoring each window and blanking it so the
 * next maximum is a new location, until MaxCount peaks are examined. Results land in MatchList,
 * BestMatch and MedianMatch through ref parameters, so the instance ExecuteImpl updates its own
 * properties.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;
using System.Collections;
using System.Runtime.InteropServices;

using CaldaVel.Common.Imaging.Intel;
using static CaldaVel.Common.Imaging.Intel.Ipp;

namespace CaldaVel.Common.Imaging.ImageOperations
{
    /// <summary>
    /// Perform pattern matching
    /// </summary>
    public class PatternMatch : ImageOperationBase
    {
        /// <summary>
        /// -1 is the value checked in ExecuteImplStatic: left at -1, no common target resolution is
        /// used and the lower-resolution image sets the working scale; any other value rescales
        /// both images to this resolution.
        /// </summary>
        private float m_Dpi0				= -1F;
		/// <summary>
		/// By how the code uses it, this is the resolution of the first source (the searched
		/// image): dpi0 divided by it gives source1's scale, and it is compared with dpi2 when dpi0
		/// is -1.
		/// </summary>
		private float m_Dpi1				=  250F;
		/// <summary>
		/// By how the code uses it, this is the resolution of the second source (the pattern): dpi0
		/// or dpi1 divided by it gives the scale applied to the pattern.
		/// </summary>
		private float m_Dpi2				=  250F;
        /// <summary>
        /// Truncated to an integer and reduced modulo 360; only ±90 and ±270 swap the pattern's
        /// dimensions, and other nonzero values rotate into an image of unchanged size.
        /// </summary>
        private double m_Angle;
        /// <summary>
        /// Number of peaks examined, not number of matches accepted; zero or a negative value still
        /// examines one peak, because the check runs after the first candidate.
        /// </summary>
        private int m_MaxCount				= 1;
        /// <summary>
        /// A candidate joins MatchList only when its score is strictly greater than this value.
        /// </summary>
        private double m_Thresh				= 0.9F;
        private bool m_ColorMatch;
        private ColorSpaceType m_ColorSpace	= ColorSpaceType.RGB;

        /// <summary>
        /// Handed to MatchSimilarity as BlackThreshold, which runs only on the gray-scale path.
        /// </summary>
        private float m_BlackPct = 0.05F;
        private float m_WhitePct = 0.05F;
        
        /// <summary>
        /// Array of PatternMatchResult
        /// </summary>
        private ArrayList m_MatchList;

        /// <summary>
        /// The best match result
        /// </summary>
        private PatternMatchResult m_BestMatch = new PatternMatchResult();

		/// <summary>
		/// Median of the match map scaled to 0..1, rewritten by each run.
		/// </summary>
		private double m_MedianMatch;
        /// <summary>
        /// When true, a candidate's score is the mean of its raw and diff scores; otherwise it is
        /// the raw score alone.
        /// </summary>
        private  bool m_combineScores = true;

        public PatternMatch()
        {
            
        }
        /// <summary>
        /// combine the "match" and the "diff" scores
        /// </summary>
        public bool CombineScores
        {
            get { return m_combineScores; }
            set { m_combineScores = value; }
        }

        public double MedianMatch
		{
			get { return m_MedianMatch; }
			set { m_MedianMatch = value; }
		}

        /// <summary>
        /// DPI value of the pattern image
        /// </summary>
        public float Dpi0
        {
            get { return m_Dpi0; }
            set { m_Dpi0 = value; }
        }

        /// <summary>
        /// DPI value of the source image
        /// </summary>
        public float Dpi1
        {
            get { return m_Dpi1; }
            set { m_Dpi1 = value; }
        }

        /// <summary>
        /// DPI value of the matching size image
        /// </summary>
        public float Dpi2
        {
            get { return m_Dpi2; }
            set { m_Dpi2 = value; }
        }

        /// <summary>
        /// Angle to try to match at
        /// </summary>
        public double Angle
        {
            get { return m_Angle; }
            set { m_Angle = value; }
        }

        /// <summary>
        /// Maximum count of images to find
        /// </summary>
        public int MaxCount
        {
            get { return m_MaxCount; }
            set { m_MaxCount = value; }
        }
        
        
        /// <summary>
        /// Minimum threshold for a result to be matched
        /// </summary>
        public double Thresh
        {
            get { return m_Thresh; }
            set { m_Thresh = value; }
        }

        /// <summary>
        /// Do the match using color type data and not gray scale data
        /// </summary>
        public bool ColorMatch
        {
            get { return m_ColorMatch; }
            set { m_ColorMatch = value; }
        }

        /// <summary>
        /// The colorspace to perform the match in
        /// </summary>
        public ColorSpaceType ColorSpace
        {
            get { return m_ColorSpace; }
            set { m_ColorSpace = value; }
        }

        /// <summary>
        /// Black threshold used in the MatchSimilarity scoring
        /// </summary>
        public float BlackPct
        {
            get { return m_BlackPct; }
            set { m_BlackPct = value; }
        }

        /// <summary>
        /// White threshold used in the MatchSimilarity scoring
        /// </summary>
        public float WhitePct
        {
            get { return m_WhitePct; }
            set { m_WhitePct = value; }
        }

        /// <summary>
        /// Array of PatternMatchResults
        /// </summary>
        public ArrayList MatchList
        {
            get { return m_MatchList; }
            set { m_MatchList = value; }
        }

        /// <summary>
        /// The best match result
        /// </summary>
        public PatternMatchResult BestMatch
        {
            get { return m_BestMatch; }
            set { m_BestMatch = value; }
        }

        /// <summary>
        /// Type of operands this operation acts on
        /// </summary>
        public override ImageOpOperandsType OperandsType
        {
            // Binary: source1 is the searched image and source2 the pattern.
            get { return ImageOpOperandsType.Binary; }
        }

        /// <summary>
        /// Type of result this operation creates
        /// </summary>
        public override ImageOpResultType ResultType
        {
            get { return ImageOpResultType.Image; }
        }

        /// <summary>
        /// Type of operation this is
        /// </summary>
        public override ImageOpOperationType OperationType
        {
            get { return ImageOpOperationType.PixelData; }
        }

        /// <summary>
        /// Get the pixel format of the result image
        /// </summary>
        /// <param name="source1">Source 1 image data</param>
        /// <param name="source2">Source 2 image data</param>
        /// <param name="sourceSize">Size of the source images</param>
        /// <param name="resultOffset">Location within the result image to draw the operation results</param>
        /// <returns>The resulting PixelFormat</returns>
        protected override PixelFormat GetResultPixelFormat(BitmapData source1, BitmapData source2,
            Size sourceSize, Point resultOffset)
        {
            // Color output only when both inputs are 24bpp; any other mix yields an 8bpp map, the
            // same rule ExecuteImplStatic uses for colororg.
            if (source1.PixelFormat == PixelFormat.Format24bppRgb && source2.PixelFormat == PixelFormat.Format24bppRgb)
                return PixelFormat.Format24bppRgb;
            else
                return PixelFormat.Format8bppIndexed;
        }

        public override void ExecuteImpl(BitmapData source1, BitmapData source2, 
            Size sourceSize, Point source1Offset, Point source2Offset,
            BitmapData result, Point resultOffset)
        {
            // m_MatchList, m_BestMatch and m_MedianMatch are passed by reference, so the run's
            // results show up in this instance's properties.
            ExecuteImplStatic(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset,
                m_Dpi0, m_Dpi1, m_Dpi2, m_Angle, m_MaxCount, m_Thresh, m_ColorSpace, m_BlackPct, m_WhitePct, ref m_MatchList, ref m_BestMatch, ref m_MedianMatch, m_combineScores);
        }

        /// <summary>
        /// Static core, so the search can run without an instance; every output comes back through
        /// the ref parameters.
        /// </summary>
        public static void ExecuteImplStatic(
            BitmapData source1, BitmapData source2,
            Size sourceSize, Point source1Offset, Point source2Offset,
            BitmapData result, Point resultOffset,
            float dpi0, float dpi1, float dpi2,
            double angle, int maxcount, double thresh,
            ColorSpaceType colorspace, float blackPct, float whitePct,
            ref ArrayList matchlist, ref PatternMatchResult bestmatch, ref double medianMatch,
            bool combineScores
            )
        {
            // colororg chooses the color path for the match map, the scoring and the peak search,
            // under the same both-24bpp rule as GetResultPixelFormat.
            bool colororg = false;
            if (source1.PixelFormat ==  PixelFormat.Format24bppRgb && source2.PixelFormat == PixelFormat.Format24bppRgb)
                colororg = true;

            // The list is reused and cleared and bestmatch reset, so a run that returns early
            // leaves empty results rather than those of an earlier run.
            if (matchlist == null)
                matchlist = new ArrayList();
            matchlist.Clear();
            bestmatch.DiffScore = 0;
            bestmatch.RawScore = 0;
            bestmatch.Score = 0;
            bestmatch.Rect = Rectangle.Empty;
            // Each pointer addresses its image at the given offset, so the IPP calls below treat
            // the offset position as the image origin.
            IntPtr ptr0 = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
            Size size0 = new Size(source1.Width, source1.Height);
            Rectangle rect0 = new Rectangle(source1Offset.X, source1Offset.Y, size0.Width, size0.Height);
            IntPtr ptr1 = FastBitmap.GetPointer(source2, source2Offset.X, source2Offset.Y);
            Size size1 = new Size(source2.Width, source2.Height);
            Rectangle rect1 = new Rectangle(source2Offset.X, source2Offset.Y, size1.Width, size1.Height);
            IntPtr ptrOut = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);
            // get the image to be matched

            FastBitmap fb3 = null;
            BitmapData tmp = null;
            Point loc2 = Point.Empty;
            IntPtr ptr2 = IntPtr.Zero;
            Size size2;
            Rectangle rect2;

            // Example: 450 becomes 90 and -90 stays -90, both swapping width and height; 45.7
            // truncates to 45 and takes the default branch.
            int angle2 = (int)angle % 360;
            if (angle2 == 0)
            {
                tmp = source2;
                loc2 = source2Offset;
                ptr2 = ptr1;
                size2 = size1;
                rect2 = rect1;
            }
            else
            {
                switch (angle2)
                {
                    case 90: case -270: case 270: case -90:
                    {
                        size2 = new Size(source2.Height, source2.Width);
                        break;
                    }
                    case 180: case -180: case 0:
                    default:
                    {
                        size2 = new Size(source2.Width, source2.Height);
                        break;
                    }
                }
                // The rotated pattern lives in its own temporary bitmap, fb3, at origin 0,0, so
                // later steps read it through tmp and ptr2 just as in the unrotated case.
                fb3 = CreateTemporaryBitmap(size2.Width, size2.Height, source2.PixelFormat);
                tmp = fb3.Bits;

                loc2 = new Point(0, 0);
                ptr2 = FastBitmap.GetPointer(tmp, loc2.X, loc2.Y);
                rect2 = new Rectangle(loc2, size2);

                // get the angle from the image we are finding
                Rotate90 rotate = new Rotate90();
                rotate.Angle = angle2;
                rotate.ExecuteImpl(source2, null, size1, source2Offset, Point.Empty, tmp, loc2);
            }
            
            // create the image at the size at which we are going to find the pattern
            double dpiScale0 = 1.0F;
            double dpiScale1 = 1.0F;
            InterpolationType interpType = InterpolationType.Linear;
            // dpiScale0 scales source1 and dpiScale1 scales the pattern. Example with dpi0 = -1,
            // dpi1 = 300, dpi2 = 200: the third branch applies (100 > 4), so source1 shrinks by
            // 200/300 ≈ 0.667 and the pattern keeps 1.0.
            if (dpi0 != -1)
            {
                dpiScale0 = ((double)dpi0 / dpi1);
                dpiScale1 = ((double)dpi0 / dpi2);                
            }
            else if (dpi1 < dpi2 && (dpi2 - dpi1) > (dpi1 * 0.02))
            {
                dpiScale0 = 1.0F;
                dpiScale1 = ((double)dpi1 / dpi2);
            }
            else if (dpi2 < dpi1 && (dpi1 - dpi2) > (dpi2 * 0.02))
            {
                dpiScale0 = ((double)dpi2 / dpi1);
                dpiScale1 = 1.0F;
            }
            else
            {
                dpiScale0 = 1.0F;
                dpiScale1 = 1.0F;
            }

            // A fixed seed makes the added noise, and so the scores, repeat from run to run; it is
            // set back to this value before the second image gets its noise.
            int seed = 123456;
                        
            //
            // create the source matching image
            //
            FastBitmap fb2 = null;
            BitmapData matchData = null;
            Point matchLoc = Point.Empty;
            IntPtr matchPtr = IntPtr.Zero;
            Size matchSize;
            // Even at unit scale the pattern is copied into fb2, because the noise added below
            // works in place on matchData.
            if (dpiScale1 == 1.0F)
            {
                fb2 = CreateTemporaryBitmap(tmp.Width, tmp.Height, tmp.PixelFormat);
                matchData = fb2.Bits;
                matchLoc = Point.Empty;
                matchPtr = FastBitmap.GetPointer(matchData, matchLoc.X, matchLoc.Y);
                matchSize = new Size(matchData.Width, matchData.Height);
                switch (tmp.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        Ipp.ippiCopy_8u_C3R(
                            ptr2, tmp.Stride,
                            matchPtr, matchData.Stride,
                            matchSize);
                        break;
                    case PixelFormat.Format8bppIndexed:
                        Ipp.ippiCopy_8u_C1R(
                            ptr2, tmp.Stride,
                            matchPtr, matchData.Stride,
                            matchSize);
                        break;
                }
            }
            else
            {
                // ippiGetResizeRect gives the bounds of the scaled pattern, which set the size of
                // fb2.
                Rectangle scaleRect1 = Ipp.ippiGetResizeRect(
                    new Rectangle(Point.Empty, size2),
                    dpiScale1, dpiScale1, 0, 0, interpType);

                fb2 = CreateTemporaryBitmap(scaleRect1.Width, scaleRect1.Height, tmp.PixelFormat);
                matchData = fb2.Bits;
                matchPtr = FastBitmap.GetPointer(matchData, matchLoc.X, matchLoc.Y);
                matchSize = new Size(matchData.Width, matchData.Height);
                switch (tmp.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        Ipp.ippiResizeSqrPixel_8u_C3R(
                            ptr2,
                            size2,
                            tmp.Stride,
                            rect2,
                            matchPtr,
                            matchData.Stride,
                            scaleRect1,
                            dpiScale1,
                            dpiScale1,
                            0, 0,
                            interpType);
                        break;
                    case PixelFormat.Format8bppIndexed:
                        Ipp.ippiResizeSqrPixel_8u_C1R(
                            ptr2,
                            size2,
                            tmp.Stride,
                            rect2,
                            matchPtr,
                            matchData.Stride,
                            scaleRect1,
                            dpiScale1,
                            dpiScale1,
                            0, 0,
                            interpType);
                        break;

                }
            }
            // now add 1,2 bit of noise to it.
            switch (matchData.PixelFormat)
            {
                case PixelFormat.Format24bppRgb:
                    Ipp.ippiAddRandGauss_Direct_8u_C3IR(matchPtr, matchData.Stride, matchSize, 0, 2, ref seed);
                    break;
                case PixelFormat.Format8bppIndexed:
                    Ipp.ippiAddRandGauss_Direct_8u_C1IR(matchPtr, matchData.Stride, matchSize, 0, 2, ref seed);
                    break;
            }

            // make sure the match image is a gray scale one
            FastBitmap fb4 = CreateTemporaryBitmap(matchData.Width, matchData.Height, PixelFormat.Format8bppIndexed);
            BitmapData matchData2 = fb4.Bits;         
            Point matchLoc2 = matchLoc;
            IntPtr matchPtr2 = FastBitmap.GetPointer(matchData2, matchLoc2.X, matchLoc2.Y);
            Size matchSize2 = new Size(matchData2.Width, matchData2.Height);
            if (matchData.PixelFormat == PixelFormat.Format8bppIndexed)
            {
                Ipp.ippiCopy_8u_C1R(
                    matchPtr, matchData.Stride,
                    matchPtr2, matchData2.Stride,
                    matchSize);
            }
            else
            {
                ColorToGray convert = new ColorToGray();
                convert.ExecuteImpl(matchData, null, matchSize, matchLoc, Point.Empty, matchData2, matchLoc);
            }

            //
            // create the source image to be matched against
            //
            FastBitmap fb0 = null;
            BitmapData srcData1 = null;
            Point srcLoc1 = Point.Empty;
            IntPtr srcPtr1 = IntPtr.Zero;
            Size srcSize1;
            // As with the pattern, source1 is copied into fb0 so the noise below lands on the copy
            // and not on source1.
            if (dpiScale0 == 1.0F)
            {
                fb0 = CreateTemporaryBitmap(source1.Width, source1.Height, source1.PixelFormat);
                srcData1 = fb0.Bits;
                srcPtr1 = FastBitmap.GetPointer(srcData1, srcLoc1.X, srcLoc1.Y);
                srcSize1 = new Size(srcData1.Width, srcData1.Height);
                switch (source1.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        Ipp.ippiCopy_8u_C3R(
                            ptr0, source1.Stride,
                            srcPtr1, srcData1.Stride,
                            srcSize1);
                        break;
                    case PixelFormat.Format8bppIndexed:
                        Ipp.ippiCopy_8u_C1R(
                            ptr0, source1.Stride,
                            srcPtr1, srcData1.Stride,
                            srcSize1);
                        break;
                }
            }
            else
            {
                Rectangle scaleRect2 = Ipp.ippiGetResizeRect(
                    new Rectangle(Point.Empty, size0), dpiScale0, dpiScale0, 0, 0, interpType);

                fb0 = CreateTemporaryBitmap(scaleRect2.Width, scaleRect2.Height, source1.PixelFormat);
                srcData1 = fb0.Bits;
                srcPtr1 = FastBitmap.GetPointer(srcData1, srcLoc1.X, srcLoc1.Y);
                srcSize1 = new Size(srcData1.Width, srcData1.Height);
                switch (source1.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        Ipp.ippiResizeSqrPixel_8u_C3R(
                            ptr0,
                            size0,
                            source1.Stride,
                            rect0,
                            srcPtr1,
                            srcData1.Stride,
                            scaleRect2,
                            dpiScale0,
                            dpiScale0,
                            0, 0,
                            interpType);
                        break;
                    case PixelFormat.Format8bppIndexed:
                        Ipp.ippiResizeSqrPixel_8u_C1R(
                            ptr0, size0, source1.Stride, rect0,
                            srcPtr1, srcData1.Stride,
                            scaleRect2,
                            dpiScale0,
                            dpiScale0,
                            0, 0,
                            interpType);
                        break;
                }
            }

            // now add 1,2 bit of noise to it.
            seed = 123456;
            switch (srcData1.PixelFormat)
            {
                case PixelFormat.Format24bppRgb:
                    Ipp.ippiAddRandGauss_Direct_8u_C3IR(srcPtr1, srcData1.Stride, srcSize1, 0, 2, ref seed);
                    break;
                case PixelFormat.Format8bppIndexed:
                    Ipp.ippiAddRandGauss_Direct_8u_C1IR(srcPtr1, srcData1.Stride, srcSize1, 0, 2, ref seed);
                    break;
            }

            // Should always be the case but not always due to rounding errors, pattern image must be smaller in size
            // as the source image.
            if (matchData.Width > srcData1.Width || matchData.Height > srcData1.Height)
                return;

            // Now actually do the image finding / matching.
			//
            PixelFormat pixfmt = colororg ? PixelFormat.Format24bppRgb : PixelFormat.Format8bppIndexed;
            // Match map at source1's working size; MatchColor writes its per-position scores here
            // and records its strongest position in XMax and YMax.
            var fbtmp = CreateTemporaryBitmap(srcData1.Width, srcData1.Height, pixfmt);
            BitmapData outputData = fbtmp.Bits;
            Point outputLoc = new Point(srcLoc1.X, srcLoc1.Y);
            Size outputSize = new Size(outputData.Width, outputData.Height);
            Rectangle outputRect = new Rectangle(outputLoc, outputSize);
            IntPtr outputPtr = FastBitmap.GetPointer(outputData, outputLoc.X, outputLoc.Y);
            
            // MatchColor compares source1's working image with matchData, the resized and noised
            // pattern in its own pixel format, not the gray copy.
            MatchColor matcher = new MatchColor();
            matcher.ColorMatch = colororg;
            matcher.ColorSpace = colorspace;
            matcher.ExecuteImpl(srcData1, matchData, srcSize1, srcLoc1, matchLoc, outputData, outputLoc);

			// Get the median of the "match" result image
			Median medianop = new Median();
			medianop.Execute(fbtmp);
            // Example for color: channel medians 255, 0, 0 give sqrt(255²/3)/255 ≈ 0.577; a gray
            // median of 204 gives 0.8.
            switch (outputData.PixelFormat)
            {
                case PixelFormat.Format24bppRgb:
                    medianMatch = Math.Sqrt(((medianop.Result[0] * medianop.Result[0]) + (medianop.Result[1] * medianop.Result[1]) + (medianop.Result[2] * medianop.Result[2]))/(double)3) /(double)255;
                    break;
                case PixelFormat.Format8bppIndexed:
                    medianMatch = ((double)medianop.Result[0]/(double)255);
                    break;
            }

            // Return the output image if necessary
			if (dpiScale0 == 1.0F)
			{
                switch (outputData.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        Ipp.ippiCopy_8u_C3R(outputPtr, outputData.Stride, ptrOut, result.Stride, outputSize);
                        break;
                    case PixelFormat.Format8bppIndexed:
                        Ipp.ippiCopy_8u_C1R(outputPtr, outputData.Stride, ptrOut, result.Stride, outputSize);
                        break;
                }
            }
            else 
            {
                switch (outputData.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        Ipp.ippiResizeSqrPixel_8u_C3R(
                            outputPtr, outputSize, outputData.Stride, outputRect,
                            ptrOut, result.Stride, rect0, 1/dpiScale0, 1/dpiScale0, 0, 0,
                            InterpolationType.Linear);
                        break;
                    case PixelFormat.Format8bppIndexed:
                        Ipp.ippiResizeSqrPixel_8u_C1R(
                            outputPtr, outputSize, outputData.Stride, outputRect,
                            ptrOut, result.Stride, rect0, 1/dpiScale0, 1/dpiScale0, 0, 0,
                            InterpolationType.Linear);
                        break;
                }
            }

            // Copy valid and invalid areas
            FastBitmap fb5 = CreateTemporaryBitmap(outputData.Width, outputData.Height, pixfmt);
            matchData2 = fb5.Bits; 
            IntPtr matchPtr3 = FastBitmap.GetPointer(matchData2, 0, 0);
            Size matchSize3 = new Size(matchData2.Width, matchData2.Height);
            if (colororg)
                Ipp.ippiCopy_8u_C3R(outputPtr, outputData.Stride, matchPtr3, matchData2.Stride, matchSize3);
            else
                Ipp.ippiCopy_8u_C1R(outputPtr, outputData.Stride, matchPtr3, matchData2.Stride, matchSize3);

			// No longer needed
			fbtmp.Dispose();

            // Find maximum count results and do match similarity on the non-binary the source image and gray matched image
            // using the matchData and matchData2 images.
            int count = 0;

            // Every candidate window has the pattern's working size.
            int maxwidth = matchData.Width;
            int maxheight = matchData.Height;
            bool loop = true;
            int xmax = 0;
            int ymax = 0;
            // The first candidate is the peak found by MatchColor; later ones come from the
            // maximum search at the end of the loop.
            xmax = matcher.XMax;
            ymax = matcher.YMax;

            int matchCount = 0;
            while (loop)
            {
                // The window is clamped to lie inside source1's working image. Example: width 100,
                // pattern width 30 and peak x 85 give xloc 70.
                int xloc = xmax;
                if (xloc < 0)
                    xloc = 0;
                int yloc = ymax;
                if (yloc < 0)
                    yloc = 0;

                int width = maxwidth;
                if (xloc + width > srcData1.Width)
                    xloc = srcData1.Width - width;
                int height = maxheight;
                if (yloc + height > srcData1.Height)
                    yloc = srcData1.Height - height;
                Rectangle rect11 = new Rectangle(xloc, yloc, width, height);
                
                IntPtr ptrA = FastBitmap.GetPointer(srcData1, xloc, yloc);

                // Now get the number of valid pixels in the matching image between the input and the output.
                double valid;
                double validraw;
                double validdiff;

                if (colororg)
                {
                    // Scored as MatchColor scores its best match: the root mean square of the three channels
                    IntPtr peak = FastBitmap.GetPointer(matchData2, xmax, ymax);
                    // The peak pixel is read before the window is zeroed below; 24bpp bytes are
                    // stored in blue, green, red order.
                    double b = Marshal.ReadByte(peak), g = Marshal.ReadByte(peak, 1), r = Marshal.ReadByte(peak, 2);
                    Ipp.ippiSet_8u_C3R(new byte[3], FastBitmap.GetPointer(matchData2, xloc, yloc), matchData2.Stride, new Size(width, height));
                    validdiff = Math.Sqrt((r * r + g * g + b * b) / 3) / 255;
                    validraw = validdiff;
                }
                else
                {
                    // Gray path: the candidate window is cut from source1 into fb7 and compared
                    // with the prepared pattern by MatchSimilarity, which supplies the combined,
                    // raw and diff scores.
                    FastBitmap fb7 = CreateTemporaryBitmap(matchData.Width, matchData.Height, srcData1.PixelFormat);
                    BitmapData srcData3 = fb7.Bits;
                    IntPtr srcPtr3 = FastBitmap.GetPointer(srcData3, 0, 0);
                    Size srcSize3 = new Size(srcData3.Width, srcData3.Height);
                    switch (fb7.PixelFormat)
                    {
                        case PixelFormat.Format24bppRgb:
                            Ipp.ippiCopy_8u_C3R(ptrA, srcData1.Stride, srcPtr3, srcData3.Stride, srcSize3);
                            break;
                        case PixelFormat.Format8bppIndexed:
                            Ipp.ippiCopy_8u_C1R(ptrA, srcData1.Stride, srcPtr3, srcData3.Stride, srcSize3);
                            break;
                    }
                    IntPtr resPtr3 = FastBitmap.GetPointer(matchData2, xloc, yloc);
                    // The window is zeroed in fb5 so this location cannot be picked again.
                    Ipp.ippiSet_8u_C1R(0, resPtr3, matchData2.Stride, srcSize3);

                    MatchSimilarity match = new MatchSimilarity();
                    match.ColorMatch = colororg;
                    match.ColorSpace = colorspace;
                    match.BlackThreshold = blackPct;
                    match.WhiteThreshold = whitePct;
                    match.ExecuteImpl(srcData3, matchData, srcSize3, Point.Empty, Point.Empty, null, Point.Empty);
                    fb7.Dispose();
                    valid = match.Score;
                    validraw = match.ScoreMatch;
                    validdiff = match.ScoreDiff;
                }
                // Example: raw 0.9 and diff 0.7 give 0.8 when combined. On the color path raw and
                // diff are equal, so both settings give the same score.
                if (combineScores)
                    valid = (validraw + validdiff) / (double)2;
                else
                    valid = validraw;

                // Now scale the points back to the source image space verse the gray scale resized space.
                int xloc1 = (int)((double)rect11.X / dpiScale0);
                int yloc1 = (int)((double)rect11.Y / dpiScale0);
                int width1 = (int)((double)matchSize2.Width / dpiScale0);
                int height1 = (int)((double)matchSize2.Height / dpiScale0);
                Rectangle foundrect1 = new Rectangle(xloc1, yloc1, width1, height1);

                // Save the best result
                if (matchCount == 0 && count == 0)
                {
                    bestmatch.Rect = foundrect1;
                    bestmatch.Score = valid;
                    bestmatch.RawScore = validraw;
                    bestmatch.DiffScore = validdiff;
                }
                if (valid > thresh)
                {
                    PatternMatchResult res = new PatternMatchResult();
                    res.Rect = foundrect1;
                    res.Score = valid;
                    res.RawScore = validraw;
                    res.DiffScore = validdiff;
                    matchlist.Add(res);
                    matchCount++;
                }
                count++;
                // The loop stops after maxcount candidates, whether or not they passed thresh.
                if (count >= maxcount)
                {
                    loop = false;
                    break;
                }
                
                // Remove highest mark based on rect area and look for next highest

                switch (fb5.PixelFormat)
                {
                    case PixelFormat.Format8bppIndexed:
                        byte max;
                        Ipp.ippiMaxIndx_8u_C1R(matchPtr3, matchData2.Stride, matchSize3, out max, out xmax, out ymax);
                        break;
                    case PixelFormat.Format24bppRgb:
                        byte[] maxs = new byte[3];
                        int[] xmaxs = new int[3];
                        int[] ymaxs = new int[3];
                        Ipp.ippiMaxIndx_8u_C3R(matchPtr3, matchData2.Stride, matchSize3, maxs, xmaxs, ymaxs);
                        int channel = maxs[0] >= maxs[1] ? (maxs[0] >= maxs[2] ? 0 : 2) : (maxs[1] >= maxs[2] ? 1 : 2);
                        xmax = xmaxs[channel];
                        ymax = ymaxs[channel];
                        break;
                }
            }
            // Clean up
            fb5.Dispose();
            if (fb2 != null) fb2.Dispose();
            if (fb3 != null) fb3.Dispose();
            if (fb0 != null) fb0.Dispose();
            if (fb4 != null) fb4.Dispose();
        }
    }

    /// <summary>
    /// A single pattern match result
    /// </summary>
    public class PatternMatchResult
    {
        /// <summary>
        /// Location in source1's original pixel units, after the working scale is undone.
        /// </summary>
        private Rectangle m_Rect;
        /// <summary>
        /// Combined or raw score depending on CombineScores; this is the value compared with
        /// Thresh.
        /// </summary>
        private double m_Score;
        private double m_RawScore;
        private double m_DiffScore;

        public Rectangle Rect
        {
            get { return m_Rect; }
            set { m_Rect = value; }
        }
        public double Score
        {
            get { return m_Score; }
            set { m_Score = value; }
        }
        public double RawScore
        {
            get { return m_RawScore; }
            set { m_RawScore = value; }
        }
        public double DiffScore
        {
            get { return m_DiffScore; }
            set { m_DiffScore = value; }
        }
        

        /// <summary>
        /// Zeroed defaults, the same state ExecuteImplStatic gives BestMatch before each run.
        /// </summary>
        public PatternMatchResult()
        {
            m_Rect = Rectangle.Empty;
            m_Score = 0;
            m_RawScore = 0;
            m_DiffScore = 0;
        }
    }
}
