using System;
using System.Drawing;
using CaldaVel.Common;
using CaldaVel.MiteTia.Common;
using CaldaVel.Common.Imaging;
using System.Drawing.Imaging;
using ImageOp = CaldaVel.Common.Imaging.ImageOp;
using Intel = CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.MiteTia.Platform.Engine
{
	/// <summary>
	/// MRZLocator locates the MRZ lines on the document. 
	/// 
	/// Note that currently only type 1 and type 3 ICAO MRZ lines are supported.
	/// </summary>
	internal sealed class MRZLocator
	{
		private const int id1MRZRowCount = 3;
		private const int otherMRZRowCount = 2;
		private const float characterWidthInches = 0.1f;
		private const float characterHeightInches = 1.0f/6.0f;

		/// <summary>
		/// At 300 dpi the rough search strip is 255 pixels tall for three-line documents and 375
		/// for others. The strip covers the left third of the page width.
		/// </summary>
		private const float id1RoughSearchHeightInches = 0.85f;
		private const float otherRoughSearchHeightInches = 1.25f;
		private const float roughSearchWidthPercentage = 0.33f;

		/// <summary>
		/// At 300 dpi rough cells are 60 x 25 pixels and refined cells are 150 x 40 pixels.
		/// </summary>
		private const float roughCellWidthInches = 0.2f;
		private const float roughCellHeightInches = 1.0f/12.0f;
		private const float refinedCellWidthInches = 0.5f;
		private const float refinedCellHeightInches = 2.0f/15.0f;

		/// <summary>
		/// PadRectangle adds this padding on each side. At 300 dpi that is 15 pixels horizontally
		/// and 12.5 vertically.
		/// </summary>
		public const float horizontalPadding = 0.05f;
		public const float verticalPadding = 1.0f/24.0f;

		private const float typeAndCountryWidth = 0.6f;

		/// <summary>
		/// The gray range from the 5th to the 95th percentile of the type and country area must
		/// span at least a quarter of 255, about 64 levels.
		/// </summary>
		private const double minMRZContrast = 0.25;
      
		/// <summary>
		/// Called to locate the MRZ.
		/// </summary>
		public static MRZLocation Execute(CaldaVel.MiteTia.Common.StandardSize documentSize, System.Drawing.Bitmap bitmap)
		{
			MRZLocation mrzLocation = MRZLocation.Empty;

			// The deviation calls use the 8-bit single-channel IPP routine, so 24-bit images are
			// first converted into an 8-bit FastBitmap. Other formats are rejected.
			if (bitmap.PixelFormat == PixelFormat.Format24bppRgb)
			{
				FastBitmap fastBitmap = new FastBitmap(bitmap.Width, bitmap.Height, PixelFormat.Format8bppIndexed);
				fastBitmap.CropFrom(bitmap, Rectangle.Empty);
				mrzLocation = MRZLocator.Execute(documentSize, fastBitmap.Bits, bitmap.HorizontalResolution, bitmap.VerticalResolution);
				fastBitmap.Dispose();
			}
			else if (bitmap.PixelFormat == PixelFormat.Format8bppIndexed)
			{
				BitmapData bitmapData = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.ReadWrite, bitmap.PixelFormat);

				try
				{
					mrzLocation = MRZLocator.Execute(documentSize, bitmapData, bitmap.HorizontalResolution, bitmap.VerticalResolution);
				}
				finally
				{
					bitmap.UnlockBits(bitmapData);
				}
			}
			else
			{
				throw new CaldaVelException("The MRZLocator only supports 8-bit and 24-bit pixel formats.");
			}

			return mrzLocation;
		}

		/// <summary>
		/// Called to locate the MRZ.
		/// </summary>
		public static MRZLocation Execute(CaldaVel.MiteTia.Common.StandardSize documentSize, FastBitmap bitmap)
		{
			return Execute(documentSize, bitmap.Bits, bitmap.HorizontalResolution, bitmap.VerticalResolution);
		}

		/// <summary>
		/// Called to locate the MRZ.
		/// </summary>
		public static MRZLocation Execute(CaldaVel.MiteTia.Common.StandardSize documentSize, BitmapData bitmapData, float horizontalResolution, float verticalResolution)
		{
            MRZLocation mrzLocation = LegacyLocation(documentSize, bitmapData, horizontalResolution, verticalResolution);

			// Set the skew on all of the ROIs
			mrzLocation.EntireMRZ.Skew = (float)mrzLocation.Skew;
			mrzLocation.MRZTypeAndCountry.Skew = (float)mrzLocation.Skew;
			for (int index=0; index < mrzLocation.MRZLine.Length; index++)
			{
				mrzLocation.MRZLine[index].Skew = (float)mrzLocation.Skew;
			}

			if (mrzLocation.EntireMRZ.IsEmpty)
			{
				Log.Debug("MRZLocator: no MRZ found");
			}
			else
			{
				Log.Debug("MRZLocator: MRZ found, lines={0}", mrzLocation.MRZLine.Length);
				Log.Debug("MRZLocator: Entire MRZ roi={0}", mrzLocation.EntireMRZ);
				Log.Debug("MRZLocator: MRZ type and country roi={0}", mrzLocation.MRZTypeAndCountry);
				for (int index = 0; index < mrzLocation.MRZLine.Length; index++)
				{
					Log.Debug("MRZLocator: MRZ line {0} roi={1}", index + 1, mrzLocation.MRZLine[index]);
				}
			}

			return mrzLocation;
		}

		#region Legacy location code

		/// <summary>
		/// The legacy location code.
		/// </summary>
        private static MRZLocation LegacyLocation(CaldaVel.MiteTia.Common.StandardSize documentSize, BitmapData bitmapData, float horizontalResolution, float verticalResolution)
		{
			// Size101 documents are searched for three lines, all others for two.
			int rowCount = documentSize == CaldaVel.MiteTia.Common.StandardSize.Size101 ? id1MRZRowCount : otherMRZRowCount;

			MRZLocation mrzLocation = new MRZLocation(rowCount, horizontalResolution);

			// First we do a very rough search for the edge of the rows.  The x,y,height,width values of
			// of the MRZLocations will be iffy at this point so they aren't used other than for a rough
			// location.
			RoughLeftEdgeRowSearch(bitmapData, horizontalResolution, verticalResolution, ref mrzLocation);

			// Now look for the left edge of the MRZ.
			LeftEdgeSearch(bitmapData, horizontalResolution, ref mrzLocation);

			// Now we do a higher-resolution search for the top and bottom line edges.  The top edge 
			// search can move right for a better chance to identify the top edge of the numbers since
			// sometimes parts of the header can intrude in the search area if the search is too far left.
			RefineLeftEdgeRows(bitmapData, horizontalResolution, verticalResolution, ref mrzLocation);

			// Rows must be valid before walking, because WalkRow starts from each line's X and Y.
			if (!IsValidMRZ(bitmapData, ref mrzLocation, true, false, true, false))
			{
				return mrzLocation;
			}

			// Walk the bottom line of the MRZ to determine the skew.  The original estimate of the
			// skew was likely fairly accurate due to the design of the algorithm, but there is no
			// harm in walking all of the lines, so we do.
			// We also record the line with the most skew so we can use the left edge of the line to
			// help estimate the right edge of the MRZ, as we know the angle of skew.
			int maxSkew = 0;
			// WalkRow follows each line's top edge and returns the pixel drift of that edge across
			// the line. The largest drift by magnitude is kept with its sign and shifts the
			// right-edge search vertically.
			for (int index = 0; index < mrzLocation.MRZLine.Length; index++)
			{
				int skew = WalkRow(bitmapData, horizontalResolution, verticalResolution, 
					mrzLocation.MRZLine[index].X.Pixels, true, mrzLocation.MRZLine[index].Y.Pixels, ref mrzLocation);

				if (mrzLocation.MRZLine[index].IsEmpty)
				{
					return mrzLocation;
				}

				if (Math.Abs(skew) > Math.Abs(maxSkew))
				{
					maxSkew = skew;
				}
			}

			// The bottom line's top and height are captured before RefineRightEdgeRows runs. That
			// step can only move a top up or a bottom down, so the skew below compares the line
			// before and after that refinement.
			int bottomTop = mrzLocation.MRZLine[rowCount - 1].Y.Pixels;
			int bottomHeight = mrzLocation.MRZLine[rowCount - 1].Height.Pixels;

			// The type and country code can be estimated from the size of the first line of the MRZ.
			// The country code starts at typeAndCountryWidthInches of the width; so we use that and 
			// the width of the first line.
			mrzLocation.MRZTypeAndCountry.X = mrzLocation.MRZLine[0].X;
			// 0.6 inches equals six characters of characterWidthInches.
			Measure width = mrzLocation.MRZTypeAndCountry.Width;
			width.Inches = typeAndCountryWidth;
			mrzLocation.MRZTypeAndCountry.Width = width;
			mrzLocation.MRZTypeAndCountry.Y = mrzLocation.MRZLine[0].Y;
			mrzLocation.MRZTypeAndCountry.Height = mrzLocation.MRZLine[0].Height;

			// Do a refined search for the right edge of the MRZ.  The search needs to start
			// from a Y starting location in order to accommodate skewed page images.
			RightEdgeSearch(bitmapData, horizontalResolution, maxSkew, ref mrzLocation);

			// Now we do a higher-resolution search for the top and bottom line edges on the right edge
			// of the document.
			RefineRightEdgeRows(bitmapData, horizontalResolution, verticalResolution, ref mrzLocation, maxSkew);

			if (!IsValidMRZ(bitmapData, ref mrzLocation, true, true, true, false))
			{
				return mrzLocation;
			}

			// Now that we've located the corners of the MRZ we can approximate the entire MRZ roi
			mrzLocation.EntireMRZ.X = mrzLocation.MRZLine[0].X;
			mrzLocation.EntireMRZ.Width = mrzLocation.MRZLine[0].Width;
			mrzLocation.EntireMRZ.Y = mrzLocation.MRZLine[0].Y;
            // The height spans from the top of the first line to the bottom of the last. The width
            // is taken from the first line only.
            mrzLocation.EntireMRZ.Height = mrzLocation.MRZLine[rowCount - 1].Y + mrzLocation.MRZLine[rowCount - 1].Height - mrzLocation.EntireMRZ.Y;

			// Calculate the skew using the top-right and bottom-right edges.
			int bottomRightTop = mrzLocation.MRZLine[rowCount - 1].Y.Pixels;
			int bottomRightHeight = mrzLocation.MRZLine[rowCount - 1].Height.Pixels;
			int bottomRightWidth = mrzLocation.MRZLine[rowCount - 1].Width.Pixels;
			int diff = 0;
			// If the right end raised the top, diff is that negative rise; otherwise it is how far
			// the bottom grew. For example, a diff of -6 over a width of 1200 pixels gives a slope
			// of -0.005, about -0.29 degrees.
			if (bottomRightTop < bottomTop)
			{
				diff = bottomRightTop - bottomTop;
			}
			else
			{
				diff = bottomRightHeight - bottomHeight;
			}
			double slope = (double)diff/(double)bottomRightWidth;
			mrzLocation.Skew = Math.Atan(slope)*180/Math.PI;

			// Pad all of the MRZ rectangles.  We do this last to make sure we don't pad 
			// the width/height values used in the skew calculation.
			PadRectangle(bitmapData, ref mrzLocation.EntireMRZ);
			PadRectangle(bitmapData, ref mrzLocation.MRZTypeAndCountry);
			for (int index = 0; index < mrzLocation.MRZLine.Length; index++)
			{
				PadRectangle(bitmapData, ref mrzLocation.MRZLine[index]);
			}

			// Do final validation on entire rectangle
			IsValidMRZ(bitmapData, ref mrzLocation, true, true, false, true);

			return mrzLocation;
		}

		/// <summary>
		/// Perform the inital horizontal search for the MRZ lines.
		/// 
		/// This is a very lenient search.  As long as we find something that 
		/// could possibly be the MRZ we're happy.
		/// </summary>
		private static void RoughLeftEdgeRowSearch(BitmapData bitmapData, float horizontalResolution, float verticalResolution, ref MRZLocation mrzLocation)
		{
			int rowCount = mrzLocation.MRZLine.Length;
			int searchHeight;

			// Determine the search height based on the document type
			if (rowCount == id1MRZRowCount)
			{
				searchHeight = (int)(id1RoughSearchHeightInches*verticalResolution+0.5);
			}
			else
			{
				searchHeight = (int)(otherRoughSearchHeightInches*verticalResolution+0.5);
			}

			// Determine the search area.  We search up from the bottom of the page because
			// the MRZ is at the bottom of the document.
			Rectangle roi = new Rectangle(0, bitmapData.Height-searchHeight, (int)(bitmapData.Width*roughSearchWidthPercentage+0.5), searchHeight);
			ConstrainRectangle(bitmapData, ref roi);

			// Determine cell size
			int cellWidth = (int)(roughCellWidthInches*horizontalResolution+0.5);
			int cellHeight = (int)(roughCellHeightInches*verticalResolution+0.5);

			// Look for the top edge of the MRZ - we really are looking for the top of the
			// lowest-most line.
			int[] stdDevs = CalculateRowStdDeviations(bitmapData, roi, cellWidth);
			// null means the strip is narrower than one cell. The lines then keep the values the
			// MRZLocation constructor gave them.
			if (stdDevs == null)
			{
				return;
			}
			int[] smoothedStdDevs = SmoothStdDeviations(bitmapData, stdDevs, cellHeight);
			float[] stdDevSlopes = CalculateStdDeviationSlopes(bitmapData, smoothedStdDevs, cellHeight/2);
			// Rising slopes mark line tops. The falling slope found below each top marks its
			// bottom. FindMaxEdges sorts ascending, so index 0 is the topmost line.
			int[] maxEdge = FindMaxEdges(bitmapData, stdDevSlopes, cellHeight, rowCount);
			int[] minEdge = FindMinEdges(bitmapData, stdDevSlopes, cellHeight, maxEdge);

			// Fill out the MRZLocation stucture with our best estimates
			for (int index = 0; index < rowCount; index++)
			{
				// Calculate the height of the MRZ line
				Measure y = mrzLocation.MRZLine[index].Y;
				y.Pixels = maxEdge[index]+roi.Y;
				mrzLocation.MRZLine[index].Y = y;
				Measure height = mrzLocation.MRZLine[index].Height;
				// Clamped so that a bottom found above its top gives a height of 0.
				height.Pixels = minEdge[index]-maxEdge[index]>0 ? minEdge[index]-maxEdge[index] : 0;
				mrzLocation.MRZLine[index].Height = height;
			}
		}

		/// <summary>
		/// Perform the inital horizontal search for the left edge of the MRZ lines.
		/// 
		/// This is a very rough estimate, but the test is narrow enough so that the 
		/// row size doesn't become a factor.  The row edge searching will take the 
		/// place of this rough estimate.
		/// </summary>
		private static void LeftEdgeSearch(BitmapData bitmapData, float horizontalResolution, ref MRZLocation mrzLocation)
		{
			int rowCount = mrzLocation.MRZLine.Length;

			// Determine the search area.  We search right from zero because we've already 
			// identified where the MRZ rows are.  We're searching until we hit the edge of the MRZ.
			Rectangle roi = new Rectangle(0, 
				mrzLocation.MRZLine[0].Y.Pixels, 
				(int)(bitmapData.Width*roughSearchWidthPercentage+0.5), 
				mrzLocation.MRZLine[rowCount-1].Y.Pixels -
					mrzLocation.MRZLine[0].Y.Pixels +
					mrzLocation.MRZLine[rowCount-1].Height.Pixels);
			ConstrainRectangle(bitmapData, ref roi);

			if (roi.Width <= 0 || roi.Height <= 0)
			{
				return;
			}

			// Determine cell size
			int cellWidth = (int)(roughCellWidthInches*horizontalResolution+0.5);

			// Look for the left edge of the MRZ.
			int[] stdDevs = CalculateColumnStdDeviations(bitmapData, roi);
			int[] smoothedStdDevs = SmoothStdDeviations(bitmapData, stdDevs, cellWidth/2);
			float[] stdDevSlopes = CalculateStdDeviationSlopes(bitmapData, smoothedStdDevs, cellWidth/4);

			// Exclude noise on the edge
			int stdDevLength = stdDevSlopes.Length;
			// Zeros cellWidth/10 slope samples at each end (6 at 300 dpi), so strong contrast at
			// the strip borders is not taken as an edge.
			for (int index = 0; index < cellWidth/10; index++)
			{
				stdDevSlopes[index] = 0;
				stdDevSlopes[stdDevLength-1-index] = 0;
			}

			// With cellSize 0 and one edge, this is simply the strongest rising column. It is used
			// as the left edge of every line.
			int[] maxEdge = FindMaxEdges(bitmapData, stdDevSlopes, 0, 1);

			// Fill out the MRZLocation stucture with our best estimates
			for (int index = 0; index < rowCount; index++)
			{
				Measure x = mrzLocation.MRZLine[index].X;
				x.Pixels = maxEdge[0];
				mrzLocation.MRZLine[index].X = x;
			}
		}

		/// <summary>
		/// Perform the inital horizontal search for the right edge of the MRZ lines.
		/// 
		/// This is a very rough estimate, but the test is narrow enough so that the 
		/// row size doesn't become a factor.  The row edge searching will take the 
		/// place of this rough estimate.
		/// </summary>
		private static void RightEdgeSearch(BitmapData bitmapData, float horizontalResolution, int verticalAdjustment, ref MRZLocation mrzLocation)
		{
			int rowCount = mrzLocation.MRZLine.Length;

			int cellWidth = (int)(roughCellWidthInches*horizontalResolution+0.5f);

			// Determine the search area.  We search just at the right edge of the page because
			// we've already identified where the MRZ rows are.
			int cellsToCheck = (int)(1.5f*horizontalResolution+0.5f);

			Rectangle roi = new Rectangle(
				bitmapData.Width-cellsToCheck, 
				mrzLocation.MRZLine[0].Y.Pixels + verticalAdjustment, 
				cellsToCheck, 
				mrzLocation.MRZLine[rowCount-1].Y.Pixels -
					mrzLocation.MRZLine[0].Y.Pixels + 
					mrzLocation.MRZLine[rowCount-1].Height.Pixels);
			ConstrainRectangle(bitmapData, ref roi);

			if (roi.Width <= 0 || roi.Height <= 0)
			{
				return;
			}

			// Look for the right edge of the MRZ.
			int[] stdDevs = CalculateColumnStdDeviations(bitmapData, roi);
			int[] smoothedStdDevs = SmoothStdDeviations(bitmapData, stdDevs, cellWidth/2);
			float[] stdDevSlopes = CalculateStdDeviationSlopes(bitmapData, smoothedStdDevs, cellWidth/4);

			// Exclude noise on the edge
			int stdDevLength = stdDevSlopes.Length;
			for (int index = 0; index < cellWidth/10; index++)
			{
				stdDevSlopes[index] = 0;
				stdDevSlopes[stdDevLength-1-index] = 0;
			}

			// The strongest falling column is where the text ends. Each line's width runs from its
			// own X to that column.
			int[] minEdge = FindMinEdges(bitmapData, stdDevSlopes, 0, null);

			// Fill out the MRZLocation stucture with our best estimate of the width
			for (int index = 0; index < rowCount; index++)
			{
				Measure width = mrzLocation.MRZLine[index].Width;
				width.Pixels = roi.X + minEdge[0] - mrzLocation.MRZLine[index].X.Pixels;
				mrzLocation.MRZLine[index].Width = width;
			}
		}

		/// <summary>
		/// After the MRZ lines have been roughly located, this routine refines their
		/// top and bottom edges.  This routine refines the left edge by starting from
		/// the left edge and walking right one cell width at a time.  Since the rows
		/// are typically skewed we constantly update the edges to stay in the row.
		/// </summary>
		private static void RefineLeftEdgeRows(BitmapData bitmapData, float horizontalResolution, float verticalResolution, ref MRZLocation mrzLocation)
		{
			int rowCount = mrzLocation.MRZLine.Length;
			int cellWidth = (int)(refinedCellWidthInches*horizontalResolution+0.5);
			int cellHeight = (int)(refinedCellHeightInches*verticalResolution+0.5);
			for (int index = 0; index < rowCount; index++)
			{
				int top = mrzLocation.MRZLine[index].Y.Pixels;
				int bottom = top + mrzLocation.MRZLine[index].Height.Pixels;

				top = RefineRowEdge(bitmapData, mrzLocation.MRZLine[index].X.Pixels, true, top, cellWidth, cellHeight);
				bottom = RefineRowEdge(bitmapData, mrzLocation.MRZLine[index].X.Pixels, false, bottom, cellWidth, cellHeight);

				Measure y = mrzLocation.MRZLine[index].Y;
				y.Pixels = top;
				mrzLocation.MRZLine[index].Y = y;
				Measure height = mrzLocation.MRZLine[index].Height; 
				height.Pixels = bottom - top;
				mrzLocation.MRZLine[index].Height = height;
			}
		}

		/// <summary>
		/// After the MRZ lines have been roughly located, this routine refines their
		/// top and bottom edges.  This routine refines the right edge by starting from
		/// the right edge and walking left one cell width at a time.  Since the rows
		/// are typically skewed we constantly update the edges to stay in the row.
		/// </summary>
		private static void RefineRightEdgeRows(BitmapData bitmapData, float horizontalResolution, float verticalResolution, ref MRZLocation mrzLocation, int rightTopEdgeAdjustment)
		{
			int rowCount = mrzLocation.MRZLine.Length;
			int cellWidth = (int)(refinedCellWidthInches*horizontalResolution+0.5);
			int cellHeight = (int)(refinedCellHeightInches*verticalResolution+0.5);
			for (int index = 0; index < rowCount; index++)
			{
				int top = mrzLocation.MRZLine[index].Y.Pixels + rightTopEdgeAdjustment;
				int bottom = top + mrzLocation.MRZLine[index].Height.Pixels;

				// The probe cell ends at the line's right edge, and the top starts shifted by the
				// skew.
				int x = mrzLocation.MRZLine[index].X.Pixels + mrzLocation.MRZLine[index].Width.Pixels - cellWidth;

				top = RefineRowEdge(bitmapData, x, true, top, cellWidth, cellHeight);
				bottom = RefineRowEdge(bitmapData, x, false, bottom, cellWidth, cellHeight);

				// The line is only ever grown, so it covers both the left and right edge
				// estimates.
				int newTop = Math.Min(mrzLocation.MRZLine[index].Y.Pixels, top);
				int newBottom = Math.Max(mrzLocation.MRZLine[index].Y.Pixels + mrzLocation.MRZLine[index].Height.Pixels, bottom);

				Measure y = mrzLocation.MRZLine[index].Y;
				y.Pixels = newTop;
				mrzLocation.MRZLine[index].Y = y;
				Measure height = mrzLocation.MRZLine[index].Height; 
				height.Pixels = newBottom - newTop;
				mrzLocation.MRZLine[index].Height = height;
			}
		}

		/// <summary>
		/// Used to walk a MRZ lines right or left from it's rough bounding box to 
		/// refine it and determine skew.
		/// </summary>
		private static int WalkRow(BitmapData bitmapData, float horizontalResolution, float verticalResolution, 
			int x, bool topEdge, int startingRowEdge, ref MRZLocation mrzLocation)
		{
			int cellWidth = (int)(refinedCellWidthInches*horizontalResolution+0.5);
			int cellHeight = (int)(refinedCellHeightInches*verticalResolution+0.5);

			// The walk stops one cell before the page edge. For example, a width of 2400, x of 300
			// and cell width of 150 give 13 steps.
			int fieldWidthCells = (bitmapData.Width-x)/cellWidth - 1;

			int rowEdge = startingRowEdge;
			for (int index = 0; index < fieldWidthCells; index++)
			{
				// Adjust the edge to it's optimal position, and correct for skew.
				int newRowEdge = RefineRowEdge(bitmapData, x, topEdge, rowEdge, cellWidth, cellHeight);
				// A jump of more than half a cell height (20 pixels at 300 dpi) means the walk
				// left the line. The whole location is then invalidated and 0 is returned.
				if (Math.Abs(newRowEdge-rowEdge) > cellHeight/2)
				{
					Log.Debug("MRZLocator: Invalid, walk failed");
					InvalidateMRZLocation(ref mrzLocation);
					return 0;
				}
				rowEdge = newRowEdge;
				x += cellWidth;
			}
			return rowEdge - startingRowEdge;
		}

		/// <summary>
		/// After the MRZ line edges have been roughly located, this routine refines the 
		/// top and bottom edges.  
		/// </summary>
		/// <returns>the refined rowEdge</returns>
		private static int RefineRowEdge(BitmapData bitmapData, int x, bool topEdge, int rowEdge, int cellWidth, int cellHeight)
		{
			// First determine where the small ROI shall be.  The cellHeight is 2 rows high.
			Rectangle roi = new Rectangle(x, 
				rowEdge - cellHeight, 
				cellWidth, 
				cellHeight*2);
			ConstrainRectangle(bitmapData, ref roi);

			// Look for the edge of the MRZ.
			int[] stdDevs = CalculateRowStdDeviations(bitmapData, roi, cellWidth/2);
			int[] smoothedStdDevs = SmoothStdDeviations(bitmapData, stdDevs, cellHeight/4);
			float[] stdDevSlopes = CalculateStdDeviationSlopes(bitmapData, smoothedStdDevs, cellHeight/8);
			if (topEdge)
			{
				int[] maxEdge = FindMaxEdges(bitmapData, stdDevSlopes, cellHeight, 1);
				return roi.Y + maxEdge[0];
			}
            
			int[] minEdge = null;
			// A single start of 0 limits the bottom search to the first 1.5 cell heights of the
			// probe, which is 60 of 80 pixels at 300 dpi.
			minEdge = FindMinEdges(bitmapData, stdDevSlopes, cellHeight, new int[1]);
			return roi.Y + minEdge[0];
		}

		/// <summary>
		/// Given a region of interest, calculate the standard deviation of the roi along each
		/// row of pixels.  Saves the result for future steps.
		/// </summary>
		private static unsafe int[] CalculateRowStdDeviations(BitmapData bitmapData, Rectangle roi, int cellWidth)
		{
            // Returns null when the area is narrower than one cell.
            if (roi.Width < cellWidth)
			{
				return null;
			}
			// Pixels past the last whole cell are ignored. Each cell is one pixel tall, and the
			// row value is the integer mean of the rounded cell deviations.
			int checkCount = roi.Width/cellWidth;
			Size size = new Size(cellWidth, 1);

			int[] stdDev = new int[roi.Height];
			int offset = 0;
			int yTemp = roi.Y;
			double mean = 0;
			double stdDeviation = 0;
			while (offset < roi.Height)
			{
				int total = 0;
				int xTemp = roi.X;
				for (int index = 0; index < checkCount; index++)
				{
					Intel.Ipp.ippiMean_StdDev_8u_C1R(FastBitmap.GetPointer(bitmapData, xTemp, yTemp), bitmapData.Stride, size, out mean, out stdDeviation);             
					total += (int)(stdDeviation+0.5);
					xTemp += cellWidth;
				}
				stdDev[offset] = total/checkCount;
				offset++;
				yTemp++;
			}
			return stdDev;
		}

		/// <summary>
		/// Given a region of interest, calculate the standard deviation of the roi along each
		/// column of pixels.  Saves the result for future steps.
		/// </summary>
		private static unsafe int[] CalculateColumnStdDeviations(BitmapData bitmapData, Rectangle roi)
		{
			Size size = new Size(1, roi.Height);

			int[] stdDev = new int[roi.Width];
			int offset = 0;
			int xTemp = roi.X;
			double mean = 0;
			double stdDeviation = 0;
            while (offset < roi.Width)
			{
				// One deviation per column, taken over the full area height.
				Intel.Ipp.ippiMean_StdDev_8u_C1R(FastBitmap.GetPointer(bitmapData, xTemp, roi.Y), bitmapData.Stride, size, out mean, out stdDeviation);             
				stdDev[offset] = (int)(stdDeviation+0.5);
				offset++;
				xTemp++;
			}
			return stdDev;
		}

		/// <summary>
		/// Given an array of row standard deviation values, this smooths the values by averaging the values 
		/// on each side of the cell.
		/// </summary>
		private static int[] SmoothStdDeviations(BitmapData bitmapData, int[] stdDev, int cellSize)
		{
			int length = stdDev.Length;
			int size = cellSize/2;
			int[] smoothedStdDev = new int[length];
			for (int index = 0; index < length; index++)
			{
				int total = 0;
				int count = 0;
				// The window runs from index-size up to, but not including, index+size. A cellSize
				// below 2 leaves it empty, and the sample is kept unchanged.
				for (int j = index-size; j < index+size; j++)
				{
					if (j >= 0 && j < length) 
					{
						total += stdDev[j];
						count++;
					}
				}
				smoothedStdDev[index] = count!=0 ? total/count : stdDev[index];
			}
			return smoothedStdDev;
		}

		/// <summary>
		/// Given an array of row standard deviation values, this calculates the standard
		/// deviation slopes for each row.  Basically any row with high standard
		/// deviation is a row with black text,  while low standard deviation is a 
		/// blank row.  We're attempting to locate the junction between a black text 
		/// row and a blank row.  Slope is calculated by subtracting the value above
		/// and below the current row, and dividing by cell size.
		/// </summary>
		private static float[] CalculateStdDeviationSlopes(BitmapData bitmapData, int[] smoothedStdDev, int cellSize)
		{
			int length = smoothedStdDev.Length;
			int size = cellSize/2;
			float[] stdDevSlope = new float[length];
			for (int index = 0; index < length; index++)
			{ 
				int top = smoothedStdDev[index];
				int bottom = smoothedStdDev[index];
				if ((index - size) >= 0)
				{
					top = smoothedStdDev[index-size];
				}
				if ((index + size) < length)
				{
					bottom = smoothedStdDev[index+size];
				}
				// Positive when deviation rises going down, from blank into text; negative from
				// text into blank. At the ends, the centre value stands in for the missing
				// neighbour.
				stdDevSlope[index] = ((float)((bottom - top))/(float)(cellSize));
			}
			return stdDevSlope;
		}

		/// <summary>
		/// Calculates the top and/or bottom MRZ row edge.  
		/// 
		/// Scans the slope of the standard deviation from top to bottom, and marks
		/// the top rows to make sure that we don't over-pick one row. This guarantees
		/// that when we pick our second line, we aren't picking the same line again.
		/// </summary>
		private static int[] FindMaxEdges(BitmapData bitmapData, float[] slope, int cellSize, int numEdges)
		{
			int size = slope.Length;
			int[] maxEdges = new int[numEdges];
			for (int index = 0; index < numEdges; index++)
			{
				// Only strictly positive slopes qualify; if none does, the edge stays 0. Later
				// picks skip anything within cellSize of earlier picks.
				float maximum = 0;
				for (int j = 0; j < size; j++)
				{
					if (slope[j] > maximum)
					{
						bool match = false;
						for (int k = 0; k < index; k++)
						{
							if (Math.Abs(maxEdges[k]-j) <= cellSize) 
							{
								match = true;
								break;	
							}
						}
						if (!match)
						{
							maximum = slope[j];
							maxEdges[index] = j;
						}
					}
				}
			}
			Array.Sort(maxEdges);
			return maxEdges;
		}

		/// <summary>
		/// Calculates the top and/or bottom MRZ row edge.  
		/// </summary>
		private static int[] FindMinEdges(BitmapData bitmapData, float[] slope, int cellSize, int[] maxEdges)
		{
			int size = slope.Length;

			// Scan for bottom edge, keeping in mind that lines may be at most 1.5 cells apart in order to
			// protect against skew
			int searchDistance = cellSize*3/2;

			int count = maxEdges == null ? 1 : maxEdges.Length;
			int[] minEdges = new int[count];
			for (int index = 0; index < count; index++)
			{
				// Starts at 0 and uses <=, so a zero slope can be chosen and the last of equal
				// minima wins. With no slope at or below zero, the edge stays 0.
				float minimum = 0;
				if (maxEdges != null)
				{
					for (int j = maxEdges[index]; j < maxEdges[index]+searchDistance && j < size; j++)
					{
						if (slope[j] <= minimum)
						{
							minimum = slope[j];
							minEdges[index] = j;
						}
					}
				}
				else
				{
					for (int j = 0; j < size; j++)
					{
						if (slope[j] <= minimum)
						{
							minimum = slope[j];
							minEdges[index] = j;
						}
					}
				}
			}
			return minEdges;
		}

		/// <summary>
		/// Pad the rectangle by half the character size, and constrain the rectangle to
		/// the bounds of the ROI.  Done to ensure the MRZs are captured in their entirety.
		/// </summary>
		private static void PadRectangle(BitmapData bitmapData, ref RectangleM rect)
		{
			// Move away from the left by half the width
			Measure x = rect.X;
			float padLeft = horizontalPadding;
			x.Inches -= horizontalPadding;
			if (x.Inches < 0)
			{
				padLeft = (horizontalPadding - x.Inches);
				x.Inches = 0;
			}
			rect.X = x;

			// Move away from the top by half the width
			Measure y = rect.Y;
			float padTop = verticalPadding;
			y.Inches -= verticalPadding;
			if (y.Inches < 0)
			{
				padTop = (verticalPadding - y.Inches);
				y.Inches = 0;
			}
			rect.Y = y;

			// Move both away from the bottom and right edges by the same amount equal to the sum
			// of the padding amounts added to the edges.  Note that this matches what we did
			// to them above, thereby creating a rectangle padded by the padding amounts.
			Measure width = rect.Width;
			// In the usual case the width grows by twice horizontalPadding (0.1 in) and the height
			// by twice verticalPadding (1/12 in). Right and bottom are then trimmed to the bitmap.
			width.Inches += padLeft + horizontalPadding;
			if (rect.X.Pixels + width.Pixels > bitmapData.Width)
			{
				width.Pixels = bitmapData.Width - rect.X.Pixels;
			}
			rect.Width = width;

			Measure height = rect.Height;
			height.Inches += padTop + verticalPadding;
			if (rect.Y.Pixels + height.Pixels > bitmapData.Height)
			{
				height.Pixels = bitmapData.Height - rect.Y.Pixels;
			}
			rect.Height = height;
		}

		/// <summary>
		/// Make sure the MRZ lines are of a reasonable height, and also don't exceed
		/// the given pixel dimensions.
		/// </summary>
		private static bool IsValidMRZ(BitmapData bitmapData, ref MRZLocation mrzLocation, bool validateRowEdges, bool validateColumnEdges, bool validateCharacterHeight, bool validateContrast)
		{
			if (validateRowEdges)
			{
				float minHeight = -1;
				float maxHeight = 0;
				for (int index = 0; index < mrzLocation.MRZLine.Length; index++)
				{
					int top = mrzLocation.MRZLine[index].Y.Pixels;
					int height = mrzLocation.MRZLine[index].Height.Pixels;

					if (top < 0 || height < 0 || top + height > bitmapData.Height)
					{
						Log.Debug("MRZLocator:  MRZ line {0} - Invalid, vertical offset or size out of bounds.", index+1);
						InvalidateMRZLocation(ref mrzLocation);
						return false;
					}

					float lineHeight = mrzLocation.MRZLine[index].Height.Inches;
					if (minHeight < 0 || lineHeight < minHeight)
					{
						minHeight = lineHeight;
					}
					if (lineHeight > maxHeight)
					{
						maxHeight = lineHeight;
					}
				}
				// Lines may differ in height by at most a factor of 1.5. With a shortest line of
				// 0.16 in, the tallest may be 0.24 in.
				if (minHeight*1.5f < maxHeight)
				{
					Log.Debug("MRZLocator:  Entire MRZ - Invalid, MRZ lines vary in height by more than 33%.");
					InvalidateMRZLocation(ref mrzLocation);
					return false;
				}
			}

			if (validateColumnEdges)
			{
				for (int index = 0; index < mrzLocation.MRZLine.Length; index++)
				{
					int left = mrzLocation.MRZLine[index].X.Pixels;
					int width = mrzLocation.MRZLine[index].Width.Pixels;

					if (left < 0 || width < 0 || left + width > bitmapData.Width)
					{
						Log.Debug("MRZLocator:  MRZ line {0} - Invalid, horizontal offset or size out of bounds.", index+1);
						InvalidateMRZLocation(ref mrzLocation);
						return false;
					}
				}
			}

			if (validateContrast)
			{
				int[][] histogramData = null;
				Rectangle typeAndCountryRect = mrzLocation.MRZTypeAndCountry.Pixels;
				ImageOp.Histogram.Execute(bitmapData, Rectangle.Empty, typeAndCountryRect, ref histogramData);

				// Look at the middle five percentile of the data for min/max
				int totalPixels = typeAndCountryRect.Width * typeAndCountryRect.Height;
				// Takes 5 percent of the pixels, rounded. For a 180 x 50 area that is 450 pixels,
				// counted up from level 0 for MINIMUM and down from level 255 for MAXIMUM.
				int middleAmount = ((totalPixels * 5) + 50) / 100;
				int accumulator = 0;
				int MINIMUM = -1;
				while (accumulator < middleAmount && MINIMUM < 255)
				{
					MINIMUM++;
					accumulator += histogramData[0][MINIMUM];
				}

				accumulator = 0;
				int MAXIMUM = 256;
				while (accumulator < middleAmount && MAXIMUM > 0)
				{
					MAXIMUM--;
					accumulator += histogramData[0][MAXIMUM];
				}

				double diff = ((double)(System.Math.Abs(MAXIMUM - MINIMUM))) / 255.0;
				if (diff < minMRZContrast)
				{
					Log.Debug("MRZLocator: Not enough contrast (MRZ type/country has {0}%, but requires {1}%)", diff * 100.0, minMRZContrast * 100.0);
					InvalidateMRZLocation(ref mrzLocation);
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Invalidates the MRZLocation structure, indicating that the MRZ was not found.
		/// No user-visible errors are considered.  Down the line we may want to set
		/// a flag on the image indicating that the MRZ was not found.
		/// </summary>
		private static void InvalidateMRZLocation(ref MRZLocation mrzLocation)
		{
			// Emptying every rectangle is what callers detect as "not found". Skew is left as it
			// was.
			mrzLocation.EntireMRZ.Pixels = Rectangle.Empty;
			mrzLocation.MRZTypeAndCountry.Pixels = Rectangle.Empty;
			for (int index=0; index < mrzLocation.MRZLine.Length; index++)
			{
				mrzLocation.MRZLine[index].Pixels = Rectangle.Empty;
			}
		}

		/// <summary>
		/// Moves the origin inside the image and trims width and height to fit. A negative origin
		/// is moved to 0 without shrinking the size, and a negative size is not corrected.
		/// LeftEdgeSearch and RightEdgeSearch check for non-positive sizes afterward.
		/// </summary>
		private static void ConstrainRectangle(BitmapData bitmapData, ref Rectangle roi)
		{
			if (roi.Y < 0)
			{
				roi.Y = 0;
			}
			if (roi.Y >= bitmapData.Height)
			{
				roi.Y = bitmapData.Height-1;
			}
			if (roi.Y + roi.Height > bitmapData.Height)
			{
				roi.Height = bitmapData.Height-roi.Y;
			}
			if (roi.X < 0)
			{
				roi.X = 0;
			}
			if (roi.X >= bitmapData.Width)
			{
				roi.X = bitmapData.Width-1;
			}
			if (roi.X + roi.Width > bitmapData.Width)
			{
				roi.Width = bitmapData.Width-roi.X;
			}
		}

		#endregion
	}
}
