using System;
using System.Drawing;
using System.Drawing.Imaging;

using CaldaVel.Common.Imaging;
using CaldaVel.Common.Imaging.ImageOp;
using static CaldaVel.Common.Imaging.Intel.Ipp;
using Ippi = CaldaVel.Common.Imaging.Intel.Ipp;

namespace CaldaVel.Common.Imaging.ImageOperations
{
/// <summary>
/// Finds the document outline in an 8-bit gray image: optional Otsu binarization, watershed
/// segmentation, then a contour search keeping the largest contour. The result can be rescaled to
/// another resolution and used to rotate and crop the source.
/// </summary>
public class FindDocumentContour : ImageOperationBase
{
	/// <summary>
	/// Constructor
	/// </summary>
	public FindDocumentContour()
	{
	}

	/// <summary>
	/// Constructor
	/// </summary>
	public FindDocumentContour(int resolution, double otsuFactor, int cropMargin)
	{
		m_Resolution = resolution;
		m_OtsuFactor = otsuFactor;
		m_CropMargin = cropMargin;
	}

	/// <summary>
	/// Defines resolution (in pixels per inch) for the operation.
	/// Default = 100.
	/// </summary>
	public int Resolution
	{
		get
		{
			return m_Resolution;
		}
		set
		{
			m_Resolution = value;
		}
	}
	int m_Resolution = 100;

	/// <summary>
	/// Correction factor for Otsu global binarization algorithm
	/// </summary>
	public double OtsuFactor
	{
		get
		{
			return m_OtsuFactor;
		}
		set
		{
			m_OtsuFactor = value;
		}
	}
	double m_OtsuFactor = 1.0;

	int m_CropMargin;
	/// <summary>
	/// Margin for cropping image, around document contour
	/// </summary>
	public int CropMargin
	{
		get
		{
			return m_CropMargin;
		}
		set
		{
			m_CropMargin = value;
		}
	}

	float m_SumOfAllContourAreas;
	/// <summary>
	/// Sum of all contours' areas
	/// </summary>
	public float SumOfAllContourAreas
	{
		get
		{
			return m_SumOfAllContourAreas;
		}
		set
		{
			m_SumOfAllContourAreas = value;
		}
	}

	ContourInfo m_ContourInfo;
	/// <summary>
	/// Information about the largest contour (which is the operation result)
	/// </summary>
	public ContourInfo ContourInfo
	{
		get
		{
			return m_ContourInfo;
		}
		set
		{
			m_ContourInfo = value;
		}
	}


	ContourInfo[] m_Contours;
	/// <summary>
	/// Contours (for debugging)
	/// </summary>
	public ContourInfo[] Contours
	{
		get
		{
			return m_Contours;
		}
		set
		{
			m_Contours = value;
		}
	}

	/// <summary>
	/// Adjust contour info for resolution
	/// </summary>
	public void AdjustContourInfo(float subRes, float bmpRes)
    {
		// Converts coordinates measured at subRes to bmpRes. For example, a contour found at 100
		// dpi on a 300 dpi bitmap gives factor 3, and a 200-wide bounding box becomes 600. The
		// angle is kept, since uniform scaling does not change it.
		float factor = bmpRes / subRes;

		Rectangle boundingRect = m_ContourInfo.BoundingRect;
		boundingRect.X = (int)Math.Round((boundingRect.X * factor));
		boundingRect.Y = (int)Math.Round((boundingRect.Y * factor));
		boundingRect.Width = (int)Math.Round((boundingRect.Width * factor));
		boundingRect.Height = (int)Math.Round((boundingRect.Height * factor));

		PointF center = m_ContourInfo.Center;
		center.X = center.X * factor;
		center.Y = center.Y * factor;

		SizeF size = m_ContourInfo.Size;
		size.Width = size.Width * factor;
		size.Height = size.Height * factor;

		m_ContourInfo = new ContourInfo(m_ContourInfo.Angle, boundingRect, center, size);

		// Areas scale by the square of the factor, e.g. 9 for factor 3.
		m_SumOfAllContourAreas = m_SumOfAllContourAreas * factor * factor;
	}

	/// <summary>
	/// Given contour info with respect to source image, orient the source image perpendicular to its larger dimension,
	/// deskew it, and crop by a margin around the document contour
	/// </summary>
	public void OrientDeskewCropDocument(Bitmap sourceBmp, out Bitmap resultBmp)
	{
		OrientDeskewCropDocument(m_ContourInfo, m_OtsuFactor, m_CropMargin, m_SumOfAllContourAreas, sourceBmp, out resultBmp);
	}

	/// <summary>
	/// Given contour info with respect to source image, orient the source image perpendicular to its larger dimension,
	/// deskew it, and crop by a margin around the document contour
	/// </summary>
	public void OrientDeskewCropDocument(FastBitmap sourceBmp, out FastBitmap resultBmp)
	{
		OrientDeskewCropDocument(m_ContourInfo, m_OtsuFactor, m_CropMargin, m_SumOfAllContourAreas, sourceBmp, out resultBmp);
	}

	public override ImageOpOperandsType OperandsType
	{
		get { return ImageOpOperandsType.Unary; }
	}

	public override ImageOpResultType ResultType
	{
		get { return ImageOpResultType.Other; }
	}


	public override ImageOpOperationType OperationType
	{
		get { return ImageOpOperationType.None; }
	}


	public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
	{
		ExecuteImpl(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset,
			m_Resolution, m_OtsuFactor, out m_Contours, out m_ContourInfo, out m_SumOfAllContourAreas);
	}

	public static void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset,
		double resolution, double otsuFactor, out ContourInfo[] contours, out ContourInfo contourInfo, out float sumOfAllContourAreas)
	{
		if (source1.PixelFormat == PixelFormat.Format8bppIndexed)
		{
			FastBitmap binaryBmp = null;
			FastBitmap contourBmp = null;

			try
			{
				BitmapData outBmp;

				// A factor of 0 or below skips binarization and segments the source as given.
				if (otsuFactor > 0)
				{
					byte thresh;
					Ippi.ippiComputeThreshold_Otsu_8u_C1R(source1.Scan0, source1.Stride, sourceSize, out thresh);

					// Otsu's level is scaled and capped at 255, e.g. 120 x 1.2 = 144. Pixels below
					// it become 0; the rest keep their value.
					thresh = (byte)Math.Min(255.0, Math.Round(thresh * otsuFactor));
					binaryBmp = new FastBitmap(source1.Width, source1.Height, source1.PixelFormat);

					Ippi.ippiThreshold_Val_8u_C1R(source1.Scan0, source1.Stride, binaryBmp.Bits.Scan0, binaryBmp.Bits.Stride, sourceSize, thresh, 0, IppCmpOp.ippCmpLess);
					outBmp = binaryBmp.Bits;
				}
				else
					outBmp = source1;

				Segment.SegmentMethod segmentMethod = Segment.SegmentMethod.WaterShed;
				IppiNorm normType = IppiNorm.ippiNormInf;
				// Distance is added only for the watershed method.
				Ippi.Segment segmentParams = Ippi.Segment.Border8 | (segmentMethod == Segment.SegmentMethod.WaterShed ? Ippi.Segment.Distance : 0);

				contourBmp = new FastBitmap(source1.Width, source1.Height, source1.PixelFormat);

				Segment.ExecuteImpl(outBmp, null, sourceSize, source1Offset, Point.Empty, contourBmp.Bits, Point.Empty,
					segmentMethod, normType, segmentParams);

				// Find contours
				FindContours fc = new FindContours();
				fc.Execute(contourBmp);
				contours = fc.Contours;

				ContourInfo lc = fc.LargestContour;
				contourInfo = lc;
				sumOfAllContourAreas = fc.SumOfAllContourAreas;

				// There seems to be a bug! I initially (occasionally) found that FindContours doesn't find all the little edges of
				// a contour, even when they are visible in the output of Segment, hence the following code.
				// I suspect Ippi.ippiFindContours_8u_C1R sometimes stops processing contours early.
				// An easy solution, when that happens, is to rotate the edge image so the that big contour is deskewed by the angle
				// of detected largest contour, and then find contours again. If it is deskewed, Ippi.ippiFindContours_8u_C1R seems
				// to pierce though and finds all the edges appropriately!
				float lca = lc.Size.Width * lc.Size.Height;
				// Contours are searched again when the others add more than 5% to the largest
				// one's area. For example, largest 1000 and total 1100 gives 0.1.
				if ((sumOfAllContourAreas - lca) / lca > 0.05) // 0.05 is an arbitrary threshold
				{
					using (FastBitmap outBmp2 = new FastBitmap(contourBmp.Width, contourBmp.Height, contourBmp.PixelFormat))
					{
						// The edge image is rotated by the largest contour's angle about its
						// center before the second search.
						Ippi.ippiRotateCenter_8u_C1R(contourBmp.Bits.Scan0, contourBmp.Size, contourBmp.Bits.Stride, new Rectangle(Point.Empty, contourBmp.Size),
						outBmp2.Bits.Scan0, outBmp2.Bits.Stride, new Rectangle(Point.Empty, outBmp2.Size), lc.Angle, lc.Center.X, lc.Center.Y, InterpolationType.Linear);

						fc.Execute(outBmp2);
					}
					
					// The first bounding rect is taken whatever its size. Later ones join the
					// union only if their area exceeds 100 pixels. br is measured in the image
					// rotated by lc.Angle about lc.Center.
					Rectangle br = Rectangle.Empty;
					foreach (ContourInfo cinfo in fc.Contours)
					{
						if (br.IsEmpty)
							br = cinfo.BoundingRect;
						else if (cinfo.BoundingRect.Width * cinfo.BoundingRect.Height > 100)
							br = Rectangle.Union(br, cinfo.BoundingRect);
					}

					if (!br.IsEmpty)
                    {
						// Integer division, so a width of 301 puts the center 150 from the left.
						PointF center = new PointF(br.X + br.Width / 2, br.Y + br.Height / 2);
						contourInfo = new ContourInfo(lc.Angle, br, center, br.Size);
					}
				}
			}
			finally
			{
				if (binaryBmp != null)
					binaryBmp.Dispose();
				if (contourBmp != null)
					contourBmp.Dispose();
			}
		}
		else 
			throw new CaldaVelException("Unsupported pixel type {0} in FindDocumentContour image operation", source1.PixelFormat);
	}

	/// <summary>
	/// Orient (portrait or landscape), deskew and crop a source image given document contour information for it
	/// </summary>
	public static void OrientDeskewCropDocument(ContourInfo contourInfo, double otsuFactor, int cropMargin, float sumOfAllContourAreas, Bitmap imageBmp, out Bitmap finalBmp)
	{
		// finalBmp must be assigned before it can be passed by ref to Rotate90 below.
		finalBmp = null;
		Bitmap resultBmp = null;

		BitmapData imageBmpData = null, resultBmpData = null;
		try
		{
			imageBmpData = imageBmp.LockBits(new Rectangle(Point.Empty, imageBmp.Size), ImageLockMode.ReadOnly, imageBmp.PixelFormat);

			resultBmp = new Bitmap(imageBmp.Width, imageBmp.Height, imageBmp.PixelFormat);
			resultBmp.SetResolution(imageBmp.HorizontalResolution, imageBmp.VerticalResolution);
			// A new indexed bitmap does not share the source palette, so it is copied for 8-bit
			// images.
			if (imageBmp.PixelFormat == PixelFormat.Format8bppIndexed)
				resultBmp.Palette = imageBmp.Palette;

			resultBmpData = resultBmp.LockBits(new Rectangle(Point.Empty, resultBmp.Size), ImageLockMode.WriteOnly, resultBmp.PixelFormat);
			// Both bitmaps are unlocked here, before resultBmp is cloned or rotated below.
			try
			{
				// Rotation is about the contour center by the contour angle. The output has the
				// same size as the source.
				if (imageBmp.PixelFormat == PixelFormat.Format8bppIndexed)
					Ippi.ippiRotateCenter_8u_C1R(imageBmpData.Scan0, imageBmp.Size, imageBmpData.Stride, new Rectangle(Point.Empty, imageBmp.Size),
						resultBmpData.Scan0, resultBmpData.Stride, new Rectangle(Point.Empty, resultBmp.Size), contourInfo.Angle, contourInfo.Center.X, contourInfo.Center.Y, InterpolationType.Linear);
				else if (imageBmp.PixelFormat == PixelFormat.Format24bppRgb)
					Ippi.ippiRotateCenter_8u_C3R(imageBmpData.Scan0, imageBmp.Size, imageBmpData.Stride, new Rectangle(Point.Empty, imageBmp.Size),
						resultBmpData.Scan0, resultBmpData.Stride, new Rectangle(Point.Empty, resultBmp.Size), contourInfo.Angle, contourInfo.Center.X, contourInfo.Center.Y, InterpolationType.Linear);
			}
			finally
			{
				if (imageBmpData != null) imageBmp.UnlockBits(imageBmpData);
				if (resultBmpData != null) resultBmp.UnlockBits(resultBmpData);
			}

			// Crop as per deskewed document content
			Rectangle cropRect = new Rectangle((int)Math.Round(contourInfo.Center.X - contourInfo.Size.Width / 2), (int)Math.Round(contourInfo.Center.Y - contourInfo.Size.Height / 2), (int)Math.Round(contourInfo.Size.Width), (int)Math.Round(contourInfo.Size.Height));
			// The crop is centered on the contour and widened by cropMargin on every side. For
			// example, center (500,400), size 600x300 and margin 10 give (190, 240, 620, 320).
			cropRect.X -= cropMargin;
			cropRect.Y -= cropMargin;
			cropRect.Width += (cropMargin * 2);
			cropRect.Height += (cropMargin * 2);

			// Clamp to the image. A negative X shortens the width by the overshoot, so X -15 with
			// width 620 becomes X 0 with width 605. The far edges are then cut at the bitmap size.
			if (cropRect.X < 0)
			{
				cropRect.Width += cropRect.X;
				cropRect.X = 0;
			}
			if (cropRect.Y < 0)
			{
				cropRect.Height += cropRect.Y;
				cropRect.Y = 0;
			}
			if (cropRect.Width > resultBmp.Width - cropRect.X)
				cropRect.Width = resultBmp.Width - cropRect.X;
			if (cropRect.Height > resultBmp.Height - cropRect.Y)
				cropRect.Height = resultBmp.Height - cropRect.Y;

			// Perform orientation (longer axis should be vertical before cropping)
			if (cropRect.Height > cropRect.Width)
				new Rotate90(90).Execute(resultBmp, null, cropRect.Size, cropRect.Location, Point.Empty, ref finalBmp, Point.Empty);
			else
				finalBmp = resultBmp.Clone(cropRect, resultBmp.PixelFormat);
		}
		finally
		{
			if (resultBmp != null)
				resultBmp.Dispose();
		}
	}
	
	/// <summary>
	/// Orient (portrait or landscape), deskew and crop a source image given document contour information for it
	/// </summary>
	public static void OrientDeskewCropDocument(ContourInfo contourInfo, double otsuFactor, int cropMargin, float sumOfAllContourAreas, FastBitmap imageBmp, out FastBitmap finalBmp)
	{
		finalBmp = null;
		FastBitmap resultBmp = null;

		try
		{
			// Same rotation and crop steps as the Bitmap overload. No LockBits is needed since
			// Bits is used directly.
			resultBmp = new FastBitmap(imageBmp.Width, imageBmp.Height, imageBmp.PixelFormat);
			resultBmp.SetResolution(imageBmp.HorizontalResolution, imageBmp.VerticalResolution);

			if (imageBmp.PixelFormat == PixelFormat.Format8bppIndexed)
				Ippi.ippiRotateCenter_8u_C1R(imageBmp.Bits.Scan0, imageBmp.Size, imageBmp.Bits.Stride, new Rectangle(Point.Empty, imageBmp.Size),
					resultBmp.Bits.Scan0, resultBmp.Bits.Stride, new Rectangle(Point.Empty, resultBmp.Size), contourInfo.Angle, contourInfo.Center.X, contourInfo.Center.Y, InterpolationType.Linear);
			else if (imageBmp.PixelFormat == PixelFormat.Format24bppRgb)
				Ippi.ippiRotateCenter_8u_C3R(imageBmp.Bits.Scan0, imageBmp.Size, imageBmp.Bits.Stride, new Rectangle(Point.Empty, imageBmp.Size),
					resultBmp.Bits.Scan0, resultBmp.Bits.Stride, new Rectangle(Point.Empty, resultBmp.Size), contourInfo.Angle, contourInfo.Center.X, contourInfo.Center.Y, InterpolationType.Linear);

			// Crop as per deskewed document content
			Rectangle cropRect = new Rectangle((int)Math.Round(contourInfo.Center.X - contourInfo.Size.Width / 2), (int)Math.Round(contourInfo.Center.Y - contourInfo.Size.Height / 2), (int)Math.Round(contourInfo.Size.Width), (int)Math.Round(contourInfo.Size.Height));
			cropRect.X -= cropMargin;
			cropRect.Y -= cropMargin;
			cropRect.Width += (cropMargin * 2);
			cropRect.Height += (cropMargin * 2);

			if (cropRect.X < 0)
			{
				cropRect.Width += cropRect.X;
				cropRect.X = 0;
			}
			if (cropRect.Y < 0)
			{
				cropRect.Height += cropRect.Y;
				cropRect.Y = 0;
			}
			if (cropRect.Width > resultBmp.Width - cropRect.X)
				cropRect.Width = resultBmp.Width - cropRect.X;
			if (cropRect.Height > resultBmp.Height - cropRect.Y)
				cropRect.Height = resultBmp.Height - cropRect.Y;

			// Perform orientation (longer axis should be vertical before cropping)
			if (cropRect.Height > cropRect.Width)
				new Rotate90(90).Execute(resultBmp, null, cropRect.Size, cropRect.Location, Point.Empty, ref finalBmp, Point.Empty);
			else
				finalBmp = resultBmp.Clone(cropRect);
		}
		finally
		{
			if (resultBmp != null)
				resultBmp.Dispose();
		}
	}



	
}
}
