/*
 * Estimates a document's bounding rectangle in an 8-bit indexed image from row and column
 * histograms, and can crop, straighten and trim a found document. For each axis, HistHV yields a
 * slope array that GSmooth amplifies and blurs. PeakFinder then takes the strongest positive peak
 * and, after the array is negated, the strongest negative peak; these become the two edges on that
 * axis. The edges are put in order, checked against minimum sizes in inches through the
 * resolution, and stored with a score in the instance fields. DeskewDocument is a separate static
 * helper that turns a rectangle and an angle into a new bitmap and disposes its intermediates.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using CaldaVel.Common;
using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOperations {
  /// <summary>
  /// Attempts to locate a document boundary by finding peaks in the horizontal and
  /// vertical histograms of source image.
  /// Histograms are smoothed to avoid false edges.
  /// </summary>
  public class FindDocByHist : ImageOperationBase {

    /// <summary>
    /// Stays Rectangle.Empty until an execution finds an area at least as large as both minimums; a
    /// rejected result also writes Empty here.
    /// </summary>
    private Rectangle m_DocumentRectangle = Rectangle.Empty;
    /// <summary>
    /// Sum of the four edge positions from the last execution. It is set before the size checks, so
    /// it is filled even when the rectangle is rejected.
    /// </summary>
    private float     m_Score;
    /// <summary>
    /// Pixels per inch, used to convert the found width and height to inches; for example, 300
    /// pixels at 100 dpi is 3 inches.
    /// </summary>
    private float     m_Resolution   = 100f;
    private int       m_SmoothRadius = 2;
    private int       m_SmoothIter  = 6;
    private int       m_SlopeFactor  = 2;
    /// <summary>
    /// Compared with the found height divided by Resolution; at the default 100 dpi a document must
    /// be at least 140 pixels tall.
    /// </summary>
    private float     m_MinHeight    = (float)1.4;       // in inches
    /// <summary>
    /// At the default 100 dpi a document must be at least 200 pixels wide.
    /// </summary>
    private float     m_MinWidth     = 2f;               // in inches

    public FindDocByHist() {
    }

    /// <summary>
    /// Constructor that takes only the source image resolution
    /// </summary>
    public FindDocByHist(float resolution) {
      this.m_Resolution = resolution;
    }

    /// <summary>
    /// The document image resolution in Dpi
    /// </summary>
    public float Resolution {
      get { return m_Resolution; }
      set { m_Resolution = value; }
    }

    /// <summary>
    /// Histogram smoothing radius default=2
    /// </summary>
    public int SmoothRadius {
      get { return m_SmoothRadius; }
      set { m_SmoothRadius = value; }
    }

    /// <summary>
    /// Histogram smoothing iteration default=6
    /// </summary>
    public int SmoothIter {
      get { return m_SmoothIter; }
      set { m_SmoothIter = value; }
    }

    /// <summary>
    /// Histogram smoothing factor default=2
    /// </summary>
    public int SlopeFactor {
      get { return m_SlopeFactor; }
      set { m_SlopeFactor = value; }
    }

    /// <summary>
    /// Minimum allowable height of the input document in inches.
    /// </summary>
    public float MinHeight {
      get { return m_MinHeight; }
      set { m_MinHeight = value; }
    }
    /// <summary>
    /// Minimum allowable width of the input document in inches.  
    /// </summary>
    public float MinWidthInches {
      get { return m_MinWidth; }
      set { m_MinWidth = value; }
    }

    /// <summary>
    /// The located document rectangle
    /// </summary>
    public Rectangle DocumentRectangle {
      get { return m_DocumentRectangle; }
      set { m_DocumentRectangle = value; }
    }

    public float Score {
      get { return m_Score; }
      set { m_Score = value; }
    }

    public override ImageOpOperandsType OperandsType {
      get { return ImageOpOperandsType.Unary; }
    }

    public override ImageOpResultType ResultType {
      get { return ImageOpResultType.Other; }
    }

    public override ImageOpOperationType OperationType {
      get { return ImageOpOperationType.None; }
    }

    public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset) {
      // Passes the current tuning fields and writes the results straight into m_DocumentRectangle
      // and m_Score.
      ExecuteImpl(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, 
                  m_Resolution, m_SmoothRadius, m_SmoothIter, m_SlopeFactor, 
                  m_MinHeight, m_MinWidth, out m_DocumentRectangle, out m_Score);
    }

    public static void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset, 
                                   float resolution, int smoothradius, int smoothiter, int slopefactor, 
                                   float minheight, float minwidth, out Rectangle rect, out float score) {

      switch (source1.PixelFormat) {
				case PixelFormat.Format8bppIndexed:
					HistHV hhv = new HistHV();                     
					
					// Histogram by Rows
					hhv.HistMode = Ipp.HistMode.ByRows;
					hhv.SmoothRadius = smoothradius;
					hhv.Wrap = false;
					hhv.Execute(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset);
					
					int[] h = hhv.Data;
					int[] grad = hhv.Slope;
					// GSmooth works in place: the slope is multiplied by slopefactor and then
					// blurred smoothiter times, so peak values grow with slopefactor.
					GSmooth(ref grad, grad.Length, smoothiter, slopefactor);
					
					int start = 0;
					int end = sourceSize.Width - 1;
					// Peak-finder limits are minimum width 10, prominence 1, separation 2 and
					// height 1. The column pass sets them again with the same values, and the last
					// search changes prominence to -1.
					int minwidthpks = 10;
					int minprom = 1;
					int minsep = 2;
					int minheightpks = 1;
					
					// end is reset to the last row index, so the row searches and the negation
					// loop cover the full image height.
					end = sourceSize.Height - 1;
					
					int peakcount;
					int PeakTMax = 0, PeakBMax = 0;
					int PeakTPos = 0, PeakBPos = 0;
					
					// Find Peaks
					Peak[] peakTop = PeakFinder.FindPeaks(grad,
						start,
						end,
						minwidthpks,
						minprom,
						minsep,
						minheightpks);
					// Keeps the peak with the largest Value, the first one on a tie. A peak with
					// Value 0 or less is never chosen, so if no peak is above zero the position
					// stays 0.
					foreach (Peak p in peakTop) {
						peakcount = p.Value;
						if (peakcount > PeakTMax) {
							PeakTMax = peakcount; 
							PeakTPos = p.Index;             // Top Pos
						}else continue;
					}
					
					// Invert array
					for (int i=0;i<=end;i++) grad[i] = 0 - grad[i];
					
					// Find Other Peaks
					Peak[] peakBottom = PeakFinder.FindPeaks(grad,
						start,
						end,
						minwidthpks,
						minprom,
						minsep,
						minheightpks);
					// The row slope has been negated in place, so the peaks here are the strongest
					// falling edges, which give the second row boundary.
					foreach (Peak p in peakBottom) {
						peakcount = p.Value;
						if (peakcount > PeakBMax) {
							PeakBMax = peakcount;           // Max height to distinguish between high peaks
							PeakBPos = p.Index;             // Bottom Pos
						}else continue;
					}
					
					// Histogram by Cols
					hhv = new HistHV();
					hhv.HistMode = Ipp.HistMode.ByCols;
					hhv.SmoothRadius = smoothradius;
					hhv.Wrap = false;
					hhv.Execute(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset);
					
					h = hhv.Data;
					grad = hhv.Slope;
					GSmooth(ref grad, grad.Length, smoothiter, slopefactor);
					
					start = 0;
					end = sourceSize.Width - 1;
					minwidthpks = 10;
					minprom = 1;
					minsep = 2;
					minheightpks = 1;
					
					// Find Peaks
					int PeakLMax = 0, PeakRMax = 0;
					int PeakLPos = 0, PeakRPos = 0;
					Peak[] peakRight = PeakFinder.FindPeaks(grad,
						start,
						end,
						minwidthpks,
						minprom,
						minsep,
						minheightpks);
					foreach (Peak p in peakRight) {
						peakcount = p.Value;
						if (peakcount > PeakLMax) {
							PeakLMax = peakcount;
							PeakLPos = p.Index;             // Right Pos
						}else continue;
					}
					
					// Invert array
					minprom = -1;
					for (int i=0;i<=end;i++) grad[i] = 0 - grad[i];
					
					// Find Other Peaks
					Peak[] peakLeft = PeakFinder.FindPeaks(grad,
						start,
						end,
						minwidthpks,
						minprom,
						minsep,
						minheightpks);
					foreach (Peak p in peakLeft) {
						peakcount = p.Value;
						if (peakcount > PeakRMax) {
							PeakRMax = peakcount;
							PeakRPos = p.Index;             // Left Pos
						}else continue;
					}
					
					// The searches do not fix which edge comes first, so each pair is swapped to
					// make left at most right and top at most bottom. This keeps width and height
					// below from being negative.
					if (PeakLPos > PeakRPos) { 
						int i = PeakLPos;
						PeakLPos = PeakRPos;
						PeakRPos = i;
					}
					if (PeakTPos > PeakBPos) {
						int i = PeakTPos;
						PeakTPos = PeakBPos;
						PeakBPos = i;
					}

          // Score is the plain sum of the four edge indices; for example, edges 10, 410, 20 and
          // 220 give 660.
          score = PeakLPos + PeakRPos + PeakTPos + PeakBPos;

          // set output values
          int left, right, top, bottom, width, height;
          left   = PeakLPos;
          right  = PeakRPos;
          top    = PeakTPos;
          bottom = PeakBPos;

          // Width and height are distances between edge indices; for example, left 10 and right
          // 410 give width 400, so the right and bottom edge pixels lie outside the rectangle.
          width  = right - left;
          height = bottom - top;

          float inWidth  = width / resolution;
          float inHeight = height / resolution;

          // A size below either minimum leaves rect Empty while score keeps its value.
          if (inHeight < minheight) {
            rect = Rectangle.Empty;
            return;
          }
          if (inWidth < minwidth) {
            rect = Rectangle.Empty;
            return;
          }

          rect = new Rectangle(left, top, width, height);
          return;

        default:
          throw new CaldaVelException("Unsupported pixel type {0} in FindDocByHist image operation",
            source1.PixelFormat);
      }

    }

    /// <summary>
    /// Multiplies each of the first size elements of pa by factor, then applies n passes of a 1-2-1
    /// weighted average with integer division by 4. The two end elements use 3-to-1 weighting with
    /// their only neighbour. Each pass reads pa, writes buf and then copies back, so the result
    /// does not depend on visit order. For example, 0, 4, 0 with factor 2 becomes 0, 8, 0, and one
    /// pass gives 2, 4, 2. size must be at least 2 and no larger than pa's length.
    /// </summary>
    public static void GSmooth (ref int[] pa,int size, int n, int factor) {
			int i,j;
			int[] buf = new int[size];
			
			for (i=0;i<size;i++) {
				pa[i] = pa[i] * factor;
				buf[i] = pa[i] ;
			}
			
			for (j=0;j<n;j++) {
				buf[0] = ((3 * pa[0]) + pa[1])/4;
				buf[size-1] = ((3 * pa[size-1]) + pa[size-2])/4;
				for (i=1;i<size-1;i++) {
					buf[i] = ((pa[i-1]) + (2 * pa[i]) + pa[i+1])/4;
				}
				for (i=0;i<size;i++) pa[i] = buf[i];
			}
		}  	

    /// <summary>
    /// Builds finalBmp from the rect region of imageBmp. A region taller than it is wide goes
    /// through Rotate90 with the region's size and location; any other region is cloned directly.
    /// The result is then rotated by angle and trimmed to the area from Deskew.calcCropRoi. The
    /// caller owns finalBmp; both intermediates are disposed here, and imageBmp is left to the
    /// caller.
    /// </summary>
    public static void DeskewDocument(Rectangle rect, Quadrangle quad, double angle, Bitmap imageBmp, out Bitmap finalBmp) {
      Bitmap croppedBmp = null;
      Bitmap rotatedBmp = null;
      try {
        if (rect.Height > rect.Width) {
          // need to rotate it 90 degress to get document into landscape mode
          // before straightening it if it is determined to be a sideways
          // document.
          Rotate90 rot90 = new Rotate90(90.0);
          rot90.Execute(imageBmp, (Bitmap) null, rect.Size, rect.Location,
            System.Drawing.Point.Empty,
            ref croppedBmp, System.Drawing.Point.Empty);
        }
        else
          croppedBmp = imageBmp.Clone(rect, imageBmp.PixelFormat);

        // straighten the image
        Rotate rotate2 = new Rotate(angle);
        rotate2.Execute(croppedBmp, ref rotatedBmp);
      }
      finally {
        if (croppedBmp != null)
          croppedBmp.Dispose();
      }

      // crop it down to remove black corners
      try {
        Rectangle croppingRect;

        Deskew.calcCropRoi(angle, rotatedBmp.Size, out croppingRect, false);
        // Moves the crop 2 pixels in from the top-left and shrinks width and height by 2, so the
        // right and bottom edges stay where calcCropRoi put them; for example, 10,10,500x300
        // becomes 12,12,498x298.
        croppingRect.X      = croppingRect.X + 2;
        croppingRect.Y      = croppingRect.Y + 2;
        croppingRect.Width  = croppingRect.Width - 2;
        croppingRect.Height = croppingRect.Height - 2;
        finalBmp = rotatedBmp.Clone(croppingRect, rotatedBmp.PixelFormat);
      }
      finally {
        if (rotatedBmp != null)
          rotatedBmp.Dispose();
      }
    }

    /// <summary>
    /// Same steps as the Bitmap overload, but for FastBitmap. The null checks cast to object so
    /// they compare references instead of going through an overloaded == operator.
    /// </summary>
    public static void DeskewDocument(Rectangle rect, Quadrangle quad, double angle, FastBitmap imageBmp, out FastBitmap finalBmp) {
      FastBitmap croppedBmp = null;
      FastBitmap rotatedBmp = null;
      try {
        if (rect.Height > rect.Width) {
          // need to rotate it 90 degress to get document into landscape mode
          // before straightening it if it is determined to be a sideways
          // document.
          Rotate90 rot90 = new Rotate90(90.0);
          rot90.Execute(imageBmp, (FastBitmap) null, rect.Size, rect.Location,
            System.Drawing.Point.Empty,
                        ref croppedBmp, System.Drawing.Point.Empty);
        }
        else
          croppedBmp = imageBmp.Clone(rect);

        // straighten the image
        Rotate rotate2 = new Rotate(angle);
          rotate2.Execute(croppedBmp, ref rotatedBmp);
      }
      finally {
        if ((object) croppedBmp != null)
          croppedBmp.Dispose();
      }

      // crop it down to remove black corners
      try {
        Rectangle croppingRect;

        Deskew.calcCropRoi(angle, rotatedBmp.Size, out croppingRect, false);
        croppingRect.X      = croppingRect.X + 2;
        croppingRect.Y      = croppingRect.Y + 2;
        croppingRect.Width  = croppingRect.Width - 2;
        croppingRect.Height = croppingRect.Height - 2;
        finalBmp = rotatedBmp.Clone(croppingRect);
      }
      finally {
        if ((object) rotatedBmp != null)
          rotatedBmp.Dispose();
      }
    }
  }
}
