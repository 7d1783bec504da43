/*
 * Finds a card-sized document in an 8-bit grayscale scan, works out its size class and skew, and
 * then deskews and crops it. GetRoi runs vertical and horizontal Sobel filters and slides small
 * windows in from each side to collect edge points. It drops outlier points with two-sigma bands
 * and returns the bounding rectangle; when asked, it also fits a straight line to each side.
 * checkOrientationAndSkewAngle turns the measured angle into a rotation, checked against the
 * configured limits. reorientImage intersects the fitted lines to correct the region size and runs
 * Deskew. The orientation data and oriented region are static, so every instance shares them, and
 * the calls must follow that order.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Imaging.Intel;
using CaldaVel.Common.Imaging.ImageOp;
using CaldaVel.Common.Imaging.ImageOperations;

namespace CaldaVel.Common.Imaging.Processing {
	using FilterSize = CaldaVel.Common.Imaging.Intel.Ipp.FilterSize;
	using BorderType = CaldaVel.Common.Imaging.Intel.Ipp.BorderType;
	using DitherType = CaldaVel.Common.Imaging.Intel.Ipp.DitherType;
	using InterpolationType = CaldaVel.Common.Imaging.Intel.Ipp.InterpolationType;

	/// <summary>
	/// Each instance holds its skew limits and the result of its last check, while the line fits
	/// and located region come from the shared static fields.
	/// </summary>
	public class DocumentLocation {

		/// <summary>
		/// With this constructor every limit and ratio is zero, so any nonzero angle passed to
		/// checkDocumentSkewAngle exceeds its maximum of zero and is flagged.
		/// </summary>
		public DocumentLocation()
		{
		}

		/// <summary>
		/// The three ratios scale maxSkewAngle per size class in checkDocumentSkewAngle, and
		/// minSkewAngle is the smallest angle that still triggers a rotation.
		/// </summary>
		public DocumentLocation(double maxSkewAngle, double minSkewAngle,
		                        double id1SkewRatio, double id2SkewRatio, double id3SkewRatio)
		{
			MaximumSkewAngle = maxSkewAngle;
			MinimumSkewAngle = minSkewAngle;
			Id1SkewRatio = id1SkewRatio;
			Id2SkewRatio = id2SkewRatio;
			Id3SkewRatio = id3SkewRatio;
		}

		/// <summary>
		/// Nominal document sizes in millimetres, width by height; only the Height (short side) is
		/// compared in the size classification.
		/// </summary>
		private static readonly SizeF ID1Size = new SizeF(85.6F, 54.0F);
		private static readonly SizeF ID2Size = new SizeF(105.0F, 74.0F);
		private static readonly SizeF ID3Size = new SizeF(125.0F, 88.0F);

        /// <summary>
        /// Pixel rectangle written by GetRoi and resized by reorientImage; being static, the last
        /// GetRoi call on any instance decides what reorientImage deskews.
        /// </summary>
        private static Rectangle m_OrientedRoi;
		/// <summary>
		/// These three are reset at the start of every checkOrientationAndSkewAngle call.
		/// </summary>
		private bool m_SkewCorrectionChecked = false;
		private bool m_SkewCorrectionSettingsExceeded = false;
		private double m_TotalSkewAngle = 0.0;

		/// <summary>
		/// Crop rectangle reported by the last Deskew; reorientImage sets it to empty before each
		/// deskew attempt and leaves it untouched when no correction is run.
		/// </summary>
		private Rectangle m_clipRectangle;

		private double MaximumSkewAngle;
		private double MinimumSkewAngle;
		private double Id1SkewRatio;
		private double Id2SkewRatio;
		private double Id3SkewRatio;
		/// <summary>
		/// For example, MaximumSkewAngle 6 with Id1SkewRatio 1 allows 6 degrees horizontally but
		/// only 2 degrees when the card stands upright.
		/// </summary>
		private double Id1VertAngleReductFactor = 3.0; // scales down the Skew limit for ID1 vertically oriented images

        /// <summary>
        /// Replaced as a whole by GetRoi; checkOrientationAndSkewAngle then overwrites its DocId
        /// and DocumentOrientation, which checkDocumentSkewAngle reads.
        /// </summary>
        private static OrientationData m_orientingData = new OrientationData();

		/// <summary>
		/// Must run after GetRoi, because the angle check reads the shared orientation data and
		/// reorientImage later reads the flags set here.
		/// </summary>
		public void checkOrientationAndSkewAngle(double skewAngle, Rectangle roi, Bitmap bitmap, DocumentOrient orientation)
		{
			m_SkewCorrectionChecked = false;
			m_SkewCorrectionSettingsExceeded = false;
			m_TotalSkewAngle = 0.0;

			// The region is converted to millimetres using the bitmap's horizontal resolution; it
			// is built even for an empty region but only used when the region is not empty.
			CaldaVel.Common.RectangleM roiM = new CaldaVel.Common.RectangleM(roi, bitmap.HorizontalResolution, CaldaVel.Common.Measure.ResolutionUnit.Metric);
			if (!roi.IsEmpty)
			{
				// The shorter side is tested against the nominal heights plus 10 percent: a 57 mm
				// side is at most 59.4 and becomes ID1, a 70 mm side is at most 81.4 and becomes
				// ID2, and anything larger becomes ID3.
				if (Math.Min(roiM.Height.Millimeters, roiM.Width.Millimeters) <= (ID1Size.Height * 1.1))
					m_orientingData.DocId = DocumentId.ID1;
				else if (Math.Min(roiM.Height.Millimeters, roiM.Width.Millimeters) <= (ID2Size.Height * 1.1))
					m_orientingData.DocId = DocumentId.ID2;
				else
					m_orientingData.DocId = DocumentId.ID3;
			}

			// A horizontal document with an angle of exactly zero leaves SkewCorrectionChecked
			// false, so reorientImage skips it.
			if (orientation == DocumentOrient.Horizontal)
			{
				m_orientingData.DocumentOrientation = DocumentOrient.Horizontal;
				if (skewAngle != 0.0)
					m_SkewCorrectionChecked = checkDocumentSkewAngle(skewAngle);
			}
			else
			{
				m_orientingData.DocumentOrientation = DocumentOrient.Vertical;
				// Only ID1 may be vertical; with zero skew it is simply turned 90 degrees and
				// marked ready for correction.
				if (m_orientingData.DocId == DocumentId.ID1)
				{
					Log.Warning("DocumentLocation:checkOrientationAndSkewAngle. ID1VertAngle =  {0}", Convert.ToDecimal(skewAngle));

					if (skewAngle == 0.0)
					{
						m_TotalSkewAngle = System.Convert.ToDouble(90.0);
						m_SkewCorrectionChecked = true;
					}
					else
						m_SkewCorrectionChecked = checkDocumentSkewAngle(skewAngle);
				}
				else
				{
					// A vertical ID2 or ID3 is flagged as exceeding the settings and
					// SkewCorrectionChecked stays false, so no deskew follows.
					m_TotalSkewAngle = 0.0;

					Log.Warning("DocumentLocation: Only ID1 size images can be oriented vertically:");
					m_SkewCorrectionSettingsExceeded = true;
				}
			}
		}

		/// <summary>
		/// Cuts clipRectangle out of image into croppedImage via Crop; any failure is logged and
		/// rethrown as a CaldaVelException asking for the document to be re-inserted.
		/// </summary>
		public void cropImage(Bitmap image, ref Bitmap croppedImage, Rectangle clipRectangle)
		{
			Crop crop = new Crop();

			Rectangle rectangle = clipRectangle;
			try
			{
				crop.Execute(image, rectangle, ref croppedImage, Point.Empty);
			}
			catch (Exception ex)
			{
				Log.Error(ex, "DocumentLocation: An exception occurred in Crop method");
				throw new CaldaVelException(" Please re-insert the document");
			}
		}

		/// <summary>
		/// Locates the region of interest (ROI) within the bitmap, using characteristics of several
		/// common ID1 documents (passport and driver licenses, etc.)
		/// </summary>
		/// <param name="bitmap">Bitmap to search</param>
		/// <param name="locationSettings">Empirical settings used for locating ROI</param>
		/// <returns>Bounding rectangle containing ROI (may be empty if not found)</returns>
		public static CaldaVel.Common.RectangleM GetRoi(Bitmap bitmap, CaldaVel.Common.Imaging.Processing.BaseLocationSetting locationSettings,
		                                                bool ATSAngleCalc)
		{
			// Only non-null 8bpp indexed bitmaps are accepted; other formats throw before any
			// buffer is allocated.
			if (bitmap == null)
				throw new CaldaVelException("A null bitmap was passed to DocumentLocation.GetRoi");
			if (bitmap.PixelFormat != PixelFormat.Format8bppIndexed)
				throw new CaldaVelException("DocumentLocation.GetRoi only supports 8-bit-per-pixel bitmaps (was passed {0})",
				                             bitmap.PixelFormat);
			// The Sobel output is signed 16-bit, so it goes into a 16bpp buffer and is then
			// reduced into the 8bpp result image that the window counts read.
			Bitmap bmpSobelImg = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format16bppGrayScale);
			Bitmap bmpResult = new Bitmap(bitmap.Width, bitmap.Height, bitmap.PixelFormat);

			// Set the grayscale palette for the output image
			ColorPalette pal = bmpResult.Palette;
			// A straight ramp palette makes each index show as the gray of the same value.
			for (int i = 0; i < pal.Entries.Length; i++)
				pal.Entries[i] = Color.FromArgb(i, i, i);
			bmpResult.Palette = pal;

			// Each list collects centres of windows where an edge was detected on that side; they
			// set the region bounds and later feed the line fits.
			ArrayList edgeRight = new ArrayList();
			ArrayList edgeLeft = new ArrayList();
			ArrayList edgeBottom = new ArrayList();
			ArrayList edgeTop = new ArrayList();

			// If anything in the try throws, the finally unlocks the bitmaps and the exception
			// propagates to the caller.
			Rectangle rectResult = Rectangle.Empty;
			BitmapData inputData = null;
			BitmapData sobelData = null;
			BitmapData outputData = null;
			try
			{
				// Lock the bitmaps
				inputData = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.ReadOnly, bitmap.PixelFormat);
				sobelData = bmpSobelImg.LockBits(new Rectangle(Point.Empty, bmpSobelImg.Size), ImageLockMode.ReadWrite, bmpSobelImg.PixelFormat);
				outputData = bmpResult.LockBits(new Rectangle(Point.Empty, bmpResult.Size), ImageLockMode.ReadWrite, bmpResult.PixelFormat);

				// Apply vertical Sobel filter to input image
				int bufferSize;
				// The vertical Sobel pass responds to vertical edges and drives the left and right
				// scans; the IPP scratch buffer is sized, allocated and freed around the filter
				// call.
				Ipp.ippiFilterSobelVertGetBufferSize_8u16s_C1R(bitmap.Size, FilterSize.Size5x5, out bufferSize);
				IntPtr sharedBuffer = Ipp.ippMalloc(bufferSize);
				Ipp.ippiFilterSobelVertBorder_8u16s_C1R(inputData.Scan0, inputData.Stride,
				                                        sobelData.Scan0, sobelData.Stride,
				                                        bitmap.Size, FilterSize.Size5x5, BorderType.BorderRepl,
				                                        0, // border value not used for BorderType.Repl
				                                        sharedBuffer);
				Ipp.ippFree(sharedBuffer);

				// Dither the result to 8-bits-per-pixel grayscale
				Ipp.ippiReduceBits_16s8u_C1R(sobelData.Scan0, sobelData.Stride,
				                             outputData.Scan0, outputData.Stride,
				                             bmpResult.Size, 0, DitherType.None, 256);
				// The same window, rectResult, is moved across the edge image; it starts 8 wide by
				// 16 tall for the left and right scans.
				int[] count = null;
				int result = 0;
				int i = 0, j;
				double mean, sigma;

				int left = 0, right = 0, top = 0, bottom = 0;
				Rectangle overallRect = new Rectangle(0, 0, bmpResult.Width, bmpResult.Height);
				int blockWidth = 8;
				int blockHeight = 16;
				int threshold;
				int leftX;
				rectResult = new Rectangle(0, 0, blockWidth, blockHeight);

				// compute right edge
				bottom = bmpResult.Height;
				// Sentinels: bottom and top will hold the lower and upper Y limits of the
				// right-edge points, and stay at Height and -1 if that scan is skipped.
				top = -1;

				// right and left are also Y limits (of the left-edge points), which is why right
				// starts at the height and not the width.
				right = bmpResult.Height;
				left = -1;

				// Ends up as the rightmost X of the document; it stays 0 if no right-edge point
				// survives.
				int variationNumber = 0;
				// Counts input pixels from 128 to 255 in the rightmost 8-column strip; if over a
				// quarter of that strip is bright, for example above 2400 of 9600 pixels at height
				// 1200, the document is taken to touch the right border.
				ImageOp.CountInRange.Execute(inputData, overallRect,
				                             new Rectangle(bitmap.Width - blockWidth, 0, blockWidth, bitmap.Height),
				                             (byte)0x80, byte.MaxValue, ref count);
				if (count[0] > blockWidth * bmpResult.Height / 4) // lots of purple
					variationNumber = bmpResult.Width - 1;
				else
				{
					// A window must reach this count before a drop counts as an edge; a ratio of
					// 0.5 gives 64 of the 128 pixels.
					threshold = (int)(blockWidth * blockHeight * locationSettings.RightEdgeRatio);
					{
						// Rows advance by 4 pixels, so successive 16-pixel windows overlap; each
						// row is scanned independently.
						for (rectResult.Y = 0; rectResult.Y < bmpResult.Height - blockHeight; rectResult.Y += blockHeight / 4)
						{
							result = 0;
							// Moves right to left in 4-pixel steps, counting pixels from 0 up to
							// RightEdgeThreshold, and stops at the first drop after a peak above
							// threshold; the stored point is the centre of the window just past
							// the peak. Column 0 is never tested.
							for (rectResult.X = bmpResult.Width - blockWidth; rectResult.X > 0; rectResult.X -= blockWidth / 2)
							{
								ImageOp.CountInRange.Execute(outputData, overallRect, rectResult,
								                             (byte)0, locationSettings.RightEdgeThreshold, ref count);
								if (count[0] > result)
								{
									result = count[0];
								}
								else if (count[0] < result && result > threshold)
								{
									edgeRight.Add(new Point(rectResult.X + blockWidth / 2, rectResult.Y + blockHeight / 2));
									break;
								}
							}
						}
						// Population mean and standard deviation of the Y values; for Y values 10,
						// 20 and 30 the sums are 60 and 1400, the mean 20 and sigma about 8.16.
						// With no points the divisions give NaN.
						i = j = 0;
						foreach (Point p in edgeRight)
						{
							i += p.Y;
							j += (p.Y * p.Y);
						}
						mean = (double)i / edgeRight.Count;
						sigma = Math.Sqrt((j - i * mean) / edgeRight.Count);
						// Continuing the example, the band is 20 plus or minus 16.3, rounded to 4
						// through 36; points outside it are dropped.
						bottom = (int)(mean - (sigma * 2) + 0.5);
						top = (int)(mean + (sigma * 2) + 0.5);

						// Outliers are gathered first and removed afterwards, because changing an
						// ArrayList while a foreach walks it throws.
						ArrayList errorCam = new ArrayList();
						foreach (Point p in edgeRight)
						{
							if ((p.Y < bottom) || (p.Y > top))
								errorCam.Add(p);
						}
						foreach (Point p in errorCam)
							edgeRight.Remove(p);
						errorCam.Clear();

						// Two X passes follow; the second recomputes the spread on the survivors,
						// so it can drop points the first pass kept.
						i = j = 0;
						foreach (Point p in edgeRight)
						{
							i += p.X;
							j += (p.X * p.X);
						}
						mean = (double)i / edgeRight.Count;
						sigma = Math.Sqrt((j - i * mean) / edgeRight.Count);
						{
							int lowLimit = (int)(mean - sigma * 2 + 0.5);
							int highLimit = (int)(mean + (sigma * 2) + 0.5);
							foreach (Point p in edgeRight)
							{
								if ((p.X < lowLimit) || (p.X > highLimit))
									errorCam.Add(p);
							}
							foreach (Point p in errorCam)
								edgeRight.Remove(p);
							errorCam.Clear();
						}
						i = j = 0;
						foreach (Point p in edgeRight)
						{
							i += p.X;
							j += (p.X * p.X);
						}
						mean = (double)i / edgeRight.Count;
						sigma = Math.Sqrt((j - i * mean) / edgeRight.Count);
						{
							int lowLimit = (int)(mean - sigma * 2 + 0.5);
							int highLimit = (int)(mean + (sigma * 2) + 0.5);
							foreach (Point p in edgeRight)
							{
								if ((p.X < lowLimit) || (p.X > highLimit))
									errorCam.Add(p);
							}
							foreach (Point p in errorCam)
								edgeRight.Remove(p);
							errorCam.Clear();
						}

						// The largest surviving X becomes the right bound.
						foreach (Point p in edgeRight)
						{
							if (p.X > variationNumber)
								variationNumber = p.X;
						}
					}
				}

				// Compute Left edge
				ImageOp.CountInRange.Execute(inputData, overallRect,
				                             new Rectangle(0, 0, blockWidth, bitmap.Height),
				                             (byte)0x80, byte.MaxValue, ref count);
				// int.MaxValue means no left edge was found; the top and bottom column loops then
				// do not run at all.
				leftX = int.MaxValue;
				// The same bright-strip test as on the right, applied to the 8 leftmost columns.
				if (count[0] > blockWidth * bmpResult.Height / 4) // lots of purple
					leftX = 0;
				else
				{
					threshold = (int)(blockWidth * blockHeight * locationSettings.LeftEdgeRatio);
					{
						for (rectResult.Y = 0; rectResult.Y < bmpResult.Height - blockHeight; rectResult.Y += blockHeight / 4)
						{
							result = 0;
							// Scans left to right and counts the bright range, LeftEdgeThreshold
							// to 255, the opposite range to the right scan; the peak-then-drop
							// rule is the same.
							for (rectResult.X = 0; rectResult.X < bmpResult.Width - blockWidth; rectResult.X += blockWidth / 2)
							{
								ImageOp.CountInRange.Execute(outputData, overallRect, rectResult,
								                             locationSettings.LeftEdgeThreshold, byte.MaxValue, ref count);
								if (count[0] > result)
								{
									result = count[0];
								}
								else if (count[0] < result && result > threshold)
								{
									edgeLeft.Add(new Point(rectResult.X + blockWidth / 2, rectResult.Y + blockHeight / 2));
									break;
								}
							}
						}
						i = j = 0;
						foreach (Point p in edgeLeft)
						{
							i += p.Y;
							j += (p.Y * p.Y);
						}
						mean = (double)i / edgeLeft.Count;
						sigma = Math.Sqrt((j - i * mean) / edgeLeft.Count);
						// right and left now take the lower and upper Y limits of the left-edge
						// points.
						right = (int)(mean - sigma * 2 + 0.5);
						left = (int)(mean + (sigma * 2) + 0.5);
						ArrayList errorCan = new ArrayList();
						foreach (Point p in edgeLeft)
						{
							if ((p.Y < right) || (p.Y > left))
								errorCan.Add(p);
						}
						foreach (Point p in errorCan)
							edgeLeft.Remove(p);
						errorCan.Clear();

						i = j = 0;
						foreach (Point p in edgeLeft)
						{
							i += p.X;
							j += (p.X * p.X);
						}
						mean = (double)i / edgeLeft.Count;
						sigma = Math.Sqrt((j - i * mean) / edgeLeft.Count);
						int lowLimit = (int)(mean - sigma * 2 + 0.5);
						int highLimit = (int)(mean + (sigma * 2) + 0.5);
						foreach (Point p in edgeLeft)
						{
							if ((p.X < lowLimit) || (p.X > highLimit))
								errorCan.Add(p);
						}
						foreach (Point p in errorCan)
							edgeLeft.Remove(p);
						errorCan.Clear();
						i = j = 0;
						foreach (Point p in edgeLeft)
						{
							i += p.X;
							j += (p.X * p.X);
						}
						mean = (double)i / edgeLeft.Count;
						sigma = Math.Sqrt((j - i * mean) / edgeLeft.Count);
						lowLimit = (int)(mean - sigma * 2 + 0.5);
						highLimit = (int)(mean + (sigma * 2) + 0.5);
						foreach (Point p in edgeLeft)
						{
							if ((p.X < lowLimit) || (p.X > highLimit))
								errorCan.Add(p);
						}
						foreach (Point p in errorCan)
							edgeLeft.Remove(p);
						errorCan.Clear();
						// The smallest surviving X becomes the left bound.
						foreach (Point p in edgeLeft)
						{
							if (p.X < leftX)
								leftX = p.X;
						}
					}
				}
				// Apply horizontal Sobel filter to input image
				Ipp.ippiFilterSobelHorizGetBufferSize_8u16s_C1R(bitmap.Size, FilterSize.Size5x5, out bufferSize);
				// The horizontal Sobel pass responds to horizontal edges and overwrites both the
				// 16-bit and the 8-bit buffers for the top and bottom scans.
				sharedBuffer = Ipp.ippMalloc(bufferSize);
				Ipp.ippiFilterSobelHorizBorder_8u16s_C1R(inputData.Scan0, inputData.Stride,
				                                         sobelData.Scan0, sobelData.Stride,
				                                         bitmap.Size, FilterSize.Size5x5, BorderType.BorderRepl,
				                                         0, // border value not used for BorderType.Repl
				                                         sharedBuffer);
				Ipp.ippFree(sharedBuffer);

				// Dither the result to 8-bits-per-pixel grayscale
				Ipp.ippiReduceBits_16s8u_C1R(sobelData.Scan0, sobelData.Stride,
				                             outputData.Scan0, outputData.Stride,
				                             bmpResult.Size, 0, DitherType.None, 256);

				// Compute bottom edge
				int temp = Math.Min(bottom, right);
				// temp is the higher of the two side bands' upper ends (smallest Y); anything
				// outside the image falls back to row 0. If both side scans were skipped, temp is
				// the image height and is reset to 0.
				if ((temp < 0) || (temp >= bmpResult.Height))
					temp = 0;
				int t;
				int variationNum;
				int h;
				// t is the lower end of the side bands (largest Y), held to Height minus 16 while
				// blockHeight is still 16; with both sentinels at -1 it also falls back to that
				// row.
				t = Math.Max(top, left);
				if ((t < 0) || (t >= (bmpResult.Height) - blockHeight))
					t = bmpResult.Height - blockHeight;
				// The bottom scan covers the lower half of this span, moving up from t, and the
				// top scan covers the upper half, moving down from temp.
				variationNum = t - temp;
				// Windows become 16 wide by 8 tall for the horizontal edges.
				blockWidth = 16;
				blockHeight = 8;

				rectResult.Width = blockWidth;
				rectResult.Height = blockHeight;
				threshold = (int)(blockWidth * blockHeight * locationSettings.BottomEdgeRatio);
				// Columns run from the left bound up to the right bound in 4-pixel steps.
				for (rectResult.X = leftX; rectResult.X < variationNumber; rectResult.X += blockWidth / 4)
				{
					result = 0;
					// Moves upward from t in 4-pixel steps, counting pixels from 0 to
					// BottomEdgeThreshold, using the same peak-then-drop rule.
					for (rectResult.Y = t; rectResult.Y > t - variationNum / 2; rectResult.Y -= blockHeight / 2)
					{
						ImageOp.CountInRange.Execute(outputData, overallRect, rectResult,
						                             (byte)0, locationSettings.BottomEdgeThreshold, ref count);
						if (count[0] > result)
						{
							result = count[0];
						}
						else if (count[0] < result && result > threshold)
						{
							edgeBottom.Add(new Point(rectResult.X + blockWidth / 2, rectResult.Y + blockHeight / 2));
							break;
						}
					}
				}
				// The bottom points get only a single Y band filter, with no X filter.
				i = j = 0;
				foreach (Point p in edgeBottom)
				{
					i += p.Y;
					j += (p.Y * p.Y);
				}
				mean = (double)i / edgeBottom.Count;
				sigma = Math.Sqrt((j - i * mean) / edgeBottom.Count);
				// top and bottom are reused as the Y band limits of the bottom-edge points.
				top = (int)(mean - sigma * 2 + 0.5);
				bottom = (int)(mean + (sigma * 2) + 0.5);
				ArrayList errorA = new ArrayList();
				foreach (Point p in edgeBottom)
				{
					if ((p.Y < top) || (p.Y > bottom))
						errorA.Add(p);
				}
				foreach (Point p in errorA)
					edgeBottom.Remove(p);
				errorA.Clear();

				// The lowest surviving point (largest Y) gives the bottom bound; it stays 0 if
				// none survive.
				int botNum = 0;
				foreach (Point p in edgeBottom)
				{
					if (p.Y > botNum)
						botNum = p.Y;
				}

				// top
				threshold = (int)(blockWidth * blockHeight * locationSettings.TopEdgeRatio);
				// The top scan moves downward from temp and counts the bright range,
				// TopEdgeThreshold to 255.
				for (rectResult.X = leftX; rectResult.X < variationNumber; rectResult.X += blockWidth / 4)
				{
					result = 0;
					for (rectResult.Y = temp; rectResult.Y < (temp + variationNum / 2); rectResult.Y += blockHeight / 2)
					{
						ImageOp.CountInRange.Execute(outputData, overallRect, rectResult,
						                             locationSettings.TopEdgeThreshold, byte.MaxValue, ref count);
						if (count[0] > result)
						{
							result = count[0];
						}
						else if (count[0] < result && result > threshold)
						{
							edgeTop.Add(new Point(rectResult.X + blockWidth / 2, rectResult.Y + blockHeight / 2));
							break;
						}
					}
				}
				// t and h are reused as the Y band of the top-edge points.
				i = j = 0;
				foreach (Point p in edgeTop)
				{
					i += p.Y;
					j += (p.Y * p.Y);
				}
				mean = ((double)i) / edgeTop.Count;
				sigma = Math.Sqrt((j - i * mean) / edgeTop.Count);
				t = (int)(mean - sigma * 2 + 0.5);
				h = (int)(mean + (sigma * 2) + 0.5);
				foreach (Point p in edgeTop)
				{
					if ((p.Y < t) || (p.Y > h))
						errorA.Add(p);
				}
				foreach (Point p in errorA)
					edgeTop.Remove(p);
				errorA.Clear();
				// The smallest surviving Y gives the top bound; int.MaxValue remains if no point
				// survives.
				int topNumber = int.MaxValue;
				foreach (Point p in edgeTop)
				{
					if (p.Y < topNumber)
						topNumber = p.Y;
				}

				// For example, leftX 100, right bound 1329, top 50 and bottom 900 give a 1230 by
				// 851 rectangle.
				rectResult.X = leftX;
				rectResult.Y = topNumber;
				rectResult.Width = variationNumber - leftX + 1;
				rectResult.Height = botNum - topNumber + 1;
				if (rectResult.IsEmpty)
					rectResult.Size = bitmap.Size;
				else if ((Math.Abs(rectResult.Width - 1230.0) < 123.0))
				{
					// A width within 123 pixels of 1230 keeps the bottom and forces the height to
					// 840 pixels upward; with Bottom 900, Y becomes 60. If that would go above row
					// 0, the rectangle starts at 0 and is capped at the bitmap height.
					rectResult.Y = rectResult.Bottom - 840;
					if (rectResult.Y < 0)
					{
						rectResult.Y = 0;
						rectResult.Height = (840 < bitmap.Height) ? 840 : bitmap.Height;
					}
					else
						rectResult.Height = 840;
				}
				// The clamps below pull the rectangle inside the bitmap: an X or Y past the far
				// side is shifted back by the rectangle's size, negatives become 0, and overhangs
				// are trimmed. A rectangle left with no area becomes empty.
				if ((rectResult.Width <= 0) || (rectResult.Height <= 0))
					rectResult = Rectangle.Empty;
				// Shifting back can make X negative when the width exceeds the image; the next
				// clamp then sets it to 0.
				if (rectResult.X >= inputData.Width)
					rectResult.X = inputData.Width - rectResult.Width;
				if (rectResult.Y >= inputData.Height)
					rectResult.Y = inputData.Height - rectResult.Height;
				if (rectResult.X < 0)
					rectResult.X = 0;
				if (rectResult.Y < 0)
					rectResult.Y = 0;
				if (rectResult.X + rectResult.Width > inputData.Width)
					rectResult.Width = inputData.Width - rectResult.X;
				if (rectResult.Y + rectResult.Height > inputData.Height)
					rectResult.Height = inputData.Height - rectResult.Y;
				if ((rectResult.Width <= 0) || (rectResult.Height <= 0))
					rectResult = Rectangle.Empty;
			}
			finally
			{
				// Unlock bitmaps
				if (inputData != null)
					bitmap.UnlockBits(inputData);
				if (sobelData != null)
					bmpSobelImg.UnlockBits(sobelData);
				if (outputData != null)
					bmpResult.UnlockBits(outputData);
			}
			// The scratch bitmaps are disposed only after the finally has unlocked them.
			bmpSobelImg.Dispose();
			bmpResult.Dispose();

			// Converted to millimetres for the size classes below; the pixel form is kept for
			// reorientImage.
			CaldaVel.Common.RectangleM rectResultM = new CaldaVel.Common.RectangleM(rectResult, bitmap.HorizontalResolution, CaldaVel.Common.Measure.ResolutionUnit.Metric);

			// calculations for intercepts and orientation
			if (ATSAngleCalc)
			{
				OrientationData orientingData = new OrientationData();
				double skewAngleDescriminate;
				// A taller-than-wide rectangle counts as vertical; the sides are stored as lines
				// a, b, c and d in order around the rectangle, so reorientImage's pairs a-b, b-c,
				// c-d and d-a each meet at a corner.
				if (rectResult.Height > rectResult.Width)
				{
					orientingData.DocumentOrientation = DocumentOrient.Vertical;
					Log.Info("DocumentOrientation = Vertical");

					// In a near-vertical fit the slope angle is near plus or minus 90, so the skew
					// is measured from vertical: 88 gives 2 and -87 gives -3. A zero angle means
					// the fit failed and the skew stays 0.
					skewAngleDescriminate = calcAngleAndConstants(edgeLeft, out orientingData.a0Const, out orientingData.a1Const, DocumentOrient.Vertical);
					calcAngleAndConstants(edgeBottom, out orientingData.b0Const, out orientingData.b1Const, DocumentOrient.None);
					if (skewAngleDescriminate == 0)
						orientingData.DocumentSkewAngle = 0;
					else
					{
						orientingData.DocumentSkewAngle = skewAngleDescriminate;
						if (skewAngleDescriminate > 0)
							orientingData.DocumentSkewAngle = (90.0 - skewAngleDescriminate);
						else
							orientingData.DocumentSkewAngle = (-90.0 - skewAngleDescriminate);
					}

					// Upright classification uses the width against 62.1 mm (ID1) and 81.4 mm
					// (ID2).
					if (rectResultM.Width.Millimeters <= (ID1Size.Height * 1.15))
						orientingData.DocId = DocumentId.ID1;
					else if (rectResultM.Width.Millimeters <= (ID2Size.Height * 1.1))
						orientingData.DocId = DocumentId.ID2;
					else
						orientingData.DocId = DocumentId.ID3;

					calcAngleAndConstants(edgeRight, out orientingData.c0Const, out orientingData.c1Const, DocumentOrient.None);
					calcAngleAndConstants(edgeTop, out orientingData.d0Const, out orientingData.d1Const, DocumentOrient.None);
				}
				else
				{
					orientingData.DocumentOrientation = DocumentOrient.Horizontal;
					Log.Info("DocumentOrientation = Horizontal");
					// Landscape classification uses the height against 67.5 mm (ID1) and 85.1 mm
					// (ID2).
					if (rectResultM.Height.Millimeters <= (ID1Size.Height * 1.25))
						orientingData.DocId = DocumentId.ID1;
					else if (rectResultM.Height.Millimeters <= (ID2Size.Height * 1.15))
						orientingData.DocId = DocumentId.ID2;
					else
						orientingData.DocId = DocumentId.ID3;

					// The skew is the angle of the bottom-edge fit, with points clustered within 5
					// pixels in Y.
					orientingData.DocumentSkewAngle = calcAngleAndConstants(edgeBottom, out orientingData.a0Const, out orientingData.a1Const, DocumentOrient.Horizontal);
					calcAngleAndConstants(edgeLeft, out orientingData.b0Const, out orientingData.b1Const, DocumentOrient.None);
					// Despite its name, this is the fitted angle of the top edge, used as a second
					// opinion.
					double rightEdgeSkewAngleDescriminate = calcAngleAndConstants(edgeTop, out orientingData.c0Const, out orientingData.c1Const, DocumentOrient.None);
					// For ID1 and ID2 the top-edge angle wins when it leans the same way by more
					// than 1.5 times as much: with a bottom angle of -2 a top angle below -3
					// replaces it, and with 2 a top angle above 3. With a bottom angle of 0, any
					// negative top angle wins.
					if (orientingData.DocumentSkewAngle <= 0)
					{
						if (((orientingData.DocumentSkewAngle * 1.5) > rightEdgeSkewAngleDescriminate) &
							    ((orientingData.DocId == DocumentId.ID2) | (orientingData.DocId == DocumentId.ID1)))
							orientingData.DocumentSkewAngle = rightEdgeSkewAngleDescriminate;
					}
					else
					{
						if ((orientingData.DocumentSkewAngle * 1.5 < rightEdgeSkewAngleDescriminate) &
							    ((orientingData.DocId == DocumentId.ID2) | (orientingData.DocId == DocumentId.ID1)))
							orientingData.DocumentSkewAngle = rightEdgeSkewAngleDescriminate;
					}
					calcAngleAndConstants(edgeRight, out orientingData.d0Const, out orientingData.d1Const, DocumentOrient.None);
				}
				// Replaces the shared data seen by every instance and by
				// checkOrientationAndSkewAngle.
				m_orientingData = orientingData;
			}
			else
			{
				// Without line fits every constant is zero, so each intercept in reorientImage is
				// 0/0, that is NaN. Every comparison then fails, yMax stays 0 and the size
				// correction is skipped.
				OrientationData orientingData = new OrientationData();
				orientingData.a0Const = 0.0;
				orientingData.a1Const = 0.0;

				orientingData.b0Const = 0.0;
				orientingData.b1Const = 0.0;

				orientingData.c0Const = 0.0;
				orientingData.c1Const = 0.0;

				orientingData.d0Const = 0.0;
				orientingData.d1Const = 0.0;

				orientingData.DocId = DocumentId.Unknown;
				orientingData.DocumentSkewAngle = 0.0;
				orientingData.DocumentOrientation = DocumentOrient.None;
				m_orientingData = orientingData;

			}
			// The pixel rectangle reorientImage starts from, shared across instances.
			m_OrientedRoi = rectResultM.Pixels;
			return rectResultM;
		}

	     /// <summary>
	     /// Does nothing unless the last checkOrientationAndSkewAngle set SkewCorrectionChecked;
	     /// otherwise the input is returned and the logged time is zero.
	     /// </summary>
	     public Bitmap reorientImage(Bitmap image)
		{
			Bitmap outputImage = image;

			long startTimer = DateTime.Now.Ticks;
			long endTimer = 0;
			double duration = 0.0;
			double ms = 0.0;

			if (m_SkewCorrectionChecked)
			{
				double xIntercept, yIntercept;
				// 9999 serves as the starting minimum, so any real corner below it replaces it.
				double xMin = 9999.0;
				double xMax = 0.0;
				double yMin = 9999.0;
				double yMax = 0.0;

				// Intersecting adjacent sides gives the four fitted corners, and their bounding
				// box is tracked in xMin, xMax, yMin and yMax.
				calculateIntercept(m_orientingData.a0Const, m_orientingData.a1Const, m_orientingData.b0Const, m_orientingData.b1Const, out xIntercept, out yIntercept);
				if (xIntercept < xMin)
					xMin = xIntercept;
				if (xIntercept > xMax)
					xMax = xIntercept;
				if (yIntercept < yMin)
					yMin = yIntercept;
				if (yIntercept > yMax)
					yMax = yIntercept;

				calculateIntercept(m_orientingData.b0Const, m_orientingData.b1Const, m_orientingData.c0Const, m_orientingData.c1Const, out xIntercept, out yIntercept);
				if (xIntercept < xMin)
					xMin = xIntercept;
				if (xIntercept > xMax)
					xMax = xIntercept;
				if (yIntercept < yMin)
					yMin = yIntercept;
				if (yIntercept > yMax)
					yMax = yIntercept;

				calculateIntercept(m_orientingData.c0Const, m_orientingData.c1Const, m_orientingData.d0Const, m_orientingData.d1Const, out xIntercept, out yIntercept);
				if (xIntercept < xMin)
					xMin = xIntercept;
				if (xIntercept > xMax)
					xMax = xIntercept;
				if (yIntercept < yMin)
					yMin = yIntercept;
				if (yIntercept > yMax)
					yMax = yIntercept;

				calculateIntercept(m_orientingData.d0Const, m_orientingData.d1Const, m_orientingData.a0Const, m_orientingData.a1Const, out xIntercept, out yIntercept);
				if (xIntercept < xMin)
					xMin = xIntercept;
				if (xIntercept > xMax)
					xMax = xIntercept;
				if (yIntercept < yMin)
					yMin = yIntercept;
				if (yIntercept > yMax)
					yMax = yIntercept;

				// The box is trusted only if it lies inside the image and its bottom falls in the
				// lowest 10 percent of the image height; then only the ROI size changes, not its
				// location.
				if ((xMin > 0) && (yMin > 0) &&
				    (xMax <= image.Width) &&
				    ((yMax >= image.Height * 0.9) && (yMax <= image.Height)))
				{
                    m_OrientedRoi.Width = (int)(xMax - xMin);
                    // The height is taken 5 pixels shorter than the corner span.
                    m_OrientedRoi.Height = (int)(yMax - yMin - 5.0);
					Log.Debug("DocumentLocation:reorientImage: Rectangle size correction:  {0}",
					                                m_OrientedRoi);
				}
				else
					Log.Warning("DocumentLocation:reorientImage: No Rectangle size correction (xMin={0}, yMin={1}, xMax={2}, yMax={3}) out of range ({4})",
					                                xMin, yMin, xMax, yMax, image.Size);

				// Deskew rotates by the angle chosen in checkOrientationAndSkewAngle with linear
				// resampling and clips to the oriented ROI.
				InterpolationType resampleType = InterpolationType.Linear;

				m_clipRectangle = System.Drawing.Rectangle.Empty;

				// Process image
                Deskew deskew = new Deskew(m_TotalSkewAngle,resampleType);
				Point result = new Point(0, 0);

                Point point = new Point(m_OrientedRoi.X, m_OrientedRoi.Y);
				try
				{
					Bitmap clippedImage = null;

                    // The result comes back through clippedImage, and the crop Deskew used is kept
                    // for ClipRectangle.
                    deskew.Execute(image, null, m_OrientedRoi.Size, m_OrientedRoi.Location, point, ref clippedImage, result);
					if (!ReferenceEquals(image, outputImage))
						image.Dispose();
					image = clippedImage;
					// Get cropRectangle from currentOp.
                    m_clipRectangle = deskew.CropRoi;
				}
				catch (Exception ex)
				{
					// Any deskew failure is logged and surfaces as the same re-insert message used
					// by cropImage.
					Log.Error(ex, "DocumentLocation:reorientImage An exception occurred in de-Skew method");

					throw new CaldaVelException(" Please re-insert the document");
				}
				endTimer = DateTime.Now.Ticks - startTimer;
			}
			// Ticks are 100 ns, so dividing by 10000 gives milliseconds: 10,450,000 ticks give
			// 1045 ms, logged as 1.045 seconds, with the 0 inserted for ms values under 100.
			duration = endTimer / 10000 / 1000;
			ms = endTimer / 10000 % 1000;
			if (ms >= 100)
				Log.Internal("PerfTag Return from CaldaVel reorientImage, Elapsed Time = {0}.{1} seconds",
				             duration, ms);
			else
				Log.Internal("PerfTag Return from CaldaVel reorientImage, Elapsed Time = {0}.0{1} seconds",
				             duration, ms);

			// Returns the deskewed bitmap when one was produced, otherwise the input.
			return ReferenceEquals(image, outputImage) ? outputImage : image;
		}

		/// <summary>
		/// Intersects y = a0 + a1·x with y = b0 + b1·x: for a0 0, a1 1, b0 10, b1 -1 it gives X 5
		/// and Y 5. Equal slopes divide by zero and give infinity or NaN.
		/// </summary>
		public static void calculateIntercept(double a0, double a1, double b0, double b1, out double X, out double Y)
		{
			X = (b0 - a0) / (a1 - b1);
			Y = (b1 * a0 - a1 * b0) / (b1 - a1);
		}

		/// <summary>
		/// Rotation in degrees chosen by the last checkOrientationAndSkewAngle call and used by
		/// reorientImage.
		/// </summary>
		public double TotalSkewAngle
		{
			get {
				return m_TotalSkewAngle;
			}
		}

		/// <summary>
		/// Callers may also set this to clear or raise the flag themselves.
		/// </summary>
		public bool SkewAngleExceededCondition
		{
			get {
				return m_SkewCorrectionSettingsExceeded;
			}
			set {
				m_SkewCorrectionSettingsExceeded = value;
			}
		}

		/// <summary>
		/// True when reorientImage will deskew: the angle was within limits, or a plain rotation or
		/// zero-angle crop was chosen.
		/// </summary>
		public bool SkewCorrectionChecked
		{
			get {
				return m_SkewCorrectionChecked;
			}
		}

        /// <summary>
        /// Exposes the shared orientation data that GetRoi and checkOrientationAndSkewAngle last
        /// wrote.
        /// </summary>
        public OrientationData OrientingData
        {
            get
            {
                return m_orientingData;
            }
        }

		public Rectangle ClipRectangle
		{
			get {
				return m_clipRectangle;
			}
		}

		/// <summary>
		/// Returns false only when the angle is beyond the limit for the current size class and
		/// orientation; in that case the rotation is set to 0 and the exceeded flag is raised. For
		/// example, MaximumSkewAngle 6 and Id2SkewRatio 0.5 give a 3 degree limit for ID2.
		/// </summary>
		private bool checkDocumentSkewAngle(double skewAngle)
		{
			// Scale the document skew angle maximum by the selected document maximum skew ratio:
			double maxSkew;
			switch (m_orientingData.DocId)
			{
				case DocumentId.ID1:
					maxSkew = this.MaximumSkewAngle * this.Id1SkewRatio;
					break;
				case DocumentId.ID2:
					maxSkew = this.MaximumSkewAngle * this.Id2SkewRatio;
					break;
				case DocumentId.ID3:
					maxSkew = this.MaximumSkewAngle * this.Id3SkewRatio;
					break;
				default:
					// Should never get here, but set to worst case, if we do
					maxSkew = this.MaximumSkewAngle * this.Id3SkewRatio;
					break;
			}

			// Check if skew angle is negative and larger than minimum skew angle
			if (skewAngle < 0.0 && skewAngle < -(this.MinimumSkewAngle))
			{
				// This section of code sets the type of deskew to be applied depending upon
				// orientation and how much the document is skewed.

				if (m_orientingData.DocumentOrientation == DocumentOrient.Horizontal)
				{
					// Document is oriented horizontally
					if (skewAngle >= -maxSkew)
					{
						// Document skew within limits of settings, set rotation to be negative skew angle.
						m_TotalSkewAngle = skewAngle;
						Log.Debug("DocumentLocation:reorientImage Document Skew detected: Document Orientation = Horizontal, Skew Angle corrected = {0:F3} degrees", m_TotalSkewAngle);
					}
					else
					{
						// Document skew outside limits of settings, don't set rotation.
						Log.Warning("DocumentLocation Document maximum skew setting exceeded: Skew Angle = {0:F3} degrees", skewAngle);
						m_TotalSkewAngle = 0;
						m_SkewCorrectionSettingsExceeded = true;
					}
				}
				else
				{
					// Document oriented vertically
					if (skewAngle >= -(maxSkew / Id1VertAngleReductFactor))
					{
						// Document skew within limits of settings, set rotation to be 90 - negative skew angle.
						m_TotalSkewAngle = 90.0 - skewAngle;
						Log.Debug("DocumentLocation: Document Skew detected: Document Orientation = Vertical, Skew Angle corrected = {0:F3} degrees", skewAngle);
					}
					else
					{
						// Document skew outside limits of settings, don't set rotation.
						Log.Warning("DocumentLocation: Document maximum skew setting exceeded: Skew Angle = {0:F3} degrees", skewAngle);
						m_TotalSkewAngle = 0;
						m_SkewCorrectionSettingsExceeded = true;
					}
				}
			}
			else if ((skewAngle > 0.0) && (skewAngle >= this.MinimumSkewAngle))
			{
				// Check if skew angle is positive and larger than minimum skew angle
				// This section of code sets the type of deskew to be applied depending upon
				// orientation and how much the document is skewed.

				if (m_orientingData.DocumentOrientation == DocumentOrient.Horizontal)
				{
					// Document is oriented horizontally
					if (skewAngle <= maxSkew)
					{
						// Document skew within limits of settings, set rotation to be skew angle.
						m_TotalSkewAngle = skewAngle;
						Log.Debug("DocumentLocation: Document Skew detected: Document Orientation = Horizontal, Skew Angle corrected = {0:F3} degrees", m_TotalSkewAngle);
					}
					else
					{
						Log.Warning("DocumentLocation: Document maximum skew setting exceeded: Skew Angle = {0:F3} degrees", skewAngle);
						m_TotalSkewAngle = 0;
						m_SkewCorrectionSettingsExceeded = true;
					}
				}
				else
				{
					// Document oriented vertically
					double skewAdjustment = 0.0;

					// Upright cards are turned a quarter turn minus their skew, so a skew of 1.5
					// gives a rotation of 88.5, accepted only up to a third of maxSkew.
					if (skewAngle > 0)
						skewAdjustment = 90 - skewAngle;
					else
						skewAdjustment = 90 + skewAngle;

					if (skewAngle <= (maxSkew / Id1VertAngleReductFactor))
					{
						// Document skew within limits of settings, set rotation to be 90 degrees - skew angle.
						m_TotalSkewAngle = skewAdjustment;
						Log.Debug("DocumentLocation: Document Skew detected: Document Orientation = Vertical, Skew Angle corrected = {0:F3} degrees", skewAngle);
					}
					else
					{
						// Document skew outside limits of settings, don't set rotation.
						Log.Warning("DocumentLocation: Document maximum skew setting exceeded: Skew Angle = {0:F3} degrees", skewAngle);
						m_TotalSkewAngle = 0;
						m_SkewCorrectionSettingsExceeded = true;
					}
				}
			}
			else if (m_TotalSkewAngle == 0.0 && m_orientingData.DocumentOrientation != DocumentOrient.Horizontal)
			{
				// We couldn't determine the skew of this vertically oriented document, so simply
				// rotate it to make it horizontally oriented
				Log.Debug("DocumentLocation: Document Rotation Performed: Document Orientation = Vertical");
				// Reached for a vertical card whose angle is below the minimum; called from
				// checkOrientationAndSkewAngle the total is always 0 here, so the card is just
				// turned a quarter turn.
				m_TotalSkewAngle = -90;
			}
			else
			{
				// A small horizontal skew still returns true, so reorientImage crops through
				// Deskew with a zero angle.
				m_TotalSkewAngle = 0.0;
				return true;
			}

			// For the vertical negative case the rotation is 90 minus the angle, so -1.5 gives
			// 91.5.
			if (m_SkewCorrectionSettingsExceeded)
				return false;
			else
				return true;
		}

		/// <summary>
		/// Least-squares fit of y = a0 + a1·x to the edge points, returning atan(a1) in degrees.
		/// Horizontal mode keeps only points within 5 pixels in Y of a running average that starts
		/// at the first point, Vertical mode does the same in X, and None keeps every point. Points
		/// (0,0), (10,1) and (20,2) give a1 0.1, a0 0 and about 5.71 degrees.
		/// </summary>
		private static double calcAngleAndConstants(ArrayList edge, out double a0Constant, out double a1Constant, DocumentOrient orientation)
		{
			double xySum, xSum, ySum, x2Sum, dataPoints;
			double a, a0, a1, a1Numer, a1Denom, a0Numer, a0Denom;
			xySum = xSum = ySum = x2Sum = dataPoints = 0.0;
			if (orientation == DocumentOrient.Horizontal)
			{
				double fixedY = 0;
				foreach (Point p in edge)
				{
					if (dataPoints == 0.0)
					{
						fixedY = p.Y;
						xSum += p.X;
						ySum += p.Y;
						x2Sum += (p.X * p.X);
						xySum += (p.X * p.Y);
					}
					else if ((p.Y >= (fixedY - 5)) && (p.Y <= (fixedY + 5)))
					{
						fixedY = (fixedY + p.Y) / 2;
						xSum += p.X;
						ySum += p.Y;
						x2Sum += (p.X * p.X);
						xySum += (p.X * p.Y);
					}
					else
						continue;
					dataPoints++;
				}
			}
			else if (orientation == DocumentOrient.Vertical)
			{
				double fixedX = 0;
				foreach (Point p in edge)
				{
					if (dataPoints == 0.0)
					{
						fixedX = p.X;
						xSum += p.X;
						ySum += p.Y;
						x2Sum += (p.X * p.X);
						xySum += (p.X * p.Y);
					}
					else if ((p.X >= (fixedX - 5)) && (p.X <= (fixedX + 5)))
					{
						fixedX = (fixedX + p.X) / 2;
						xSum += p.X;
						ySum += p.Y;
						x2Sum += (p.X * p.X);
						xySum += (p.X * p.Y);
					}
					else
						continue;
					dataPoints++;
				}
			}
			else
			{
				foreach (Point p in edge)
				{
					xSum += p.X;
					ySum += p.Y;
					x2Sum += (p.X * p.X);
					xySum += (p.X * p.Y);
					dataPoints++;
				}
			}

			a1Numer = dataPoints * xySum - xSum * ySum;
			// An empty list, or points all on one level row, makes this zero, so it reports angle
			// 0 with both constants 0.
			if (a1Numer == 0)
			{
				a0Constant = 0.0;
				a1Constant = 0.0;
				return 0.0;
			}
			a1Denom = dataPoints * x2Sum - xSum * xSum;
			// Points sharing one X make the denominator zero, and the same zero result is
			// returned.
			if (a1Denom == 0)
			{
				a0Constant = 0.0;
				a1Constant = 0.0;
				return 0.0;
			}
			a1 = a1Numer / a1Denom;
			a1Constant = a1;
			a0Numer = ySum * x2Sum - xSum * xySum;
			if (a1Numer == 0)
			{
				a0Constant = 0.0;
				a1Constant = 0.0;
				return 0.0;
			}
			a0Denom = dataPoints * x2Sum - xSum * xSum;
			if (a0Denom == 0)
			{
				a0Constant = 0.0;
				a1Constant = 0.0;
				return 0.0;
			}
			a0 = a0Numer / a0Denom;
			a0Constant = a0;
			a = Math.Atan(a1) * 180 / Math.PI;
			return a;
		}

		/// <summary>
		/// Returns only the least-squares intercept over every point, using the same sums as
		/// calcAngleAndConstants, and gives 0 when the numerator or denominator is zero.
		/// </summary>
		private static double a0Constant(ArrayList edge)
		{
			double xySum, xSum, ySum, x2Sum, dataPoints;
			double a0, a0Numer, a0Denom;
			xySum = xSum = ySum = x2Sum = dataPoints = 0.0;
			foreach (Point p in edge)
			{
				xSum += p.X;
				ySum += p.Y;
				x2Sum += (p.X * p.X);
				xySum += (p.X * p.Y);
				dataPoints++;
			}

			a0Numer = ySum * x2Sum - xSum * xySum;
			if (a0Numer == 0)
				return 0.0;
			a0Denom = dataPoints * x2Sum - xSum * xSum;
			if (a0Denom == 0)
				return 0.0;
			a0 = a0Numer / a0Denom;
			return a0;
		}
	}
}
