/*
 * Finds a document page inside an 8-bit grayscale scan, then straightens and crops it. The static
 * ExecuteImpl stretches contrast from the histogram and runs Canny edge detection. It then gets a
 * starting box from FindHorzVertPeaks on the edge map, tightens it with FindHorzVertLines on the
 * stretched image, and fits four border lines with FindAngularEdges. From these it returns a
 * bounding rectangle, a quadrangle and a skew angle. The instance ExecuteImpl stores those results
 * in fields, so the instance DeskewDocument overloads must run after it; they pass the stored
 * values to the static crop-and-rotate overloads.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace CaldaVel.Common.Imaging.ImageOperations
{
	public class FindDocument : ImageOperationBase
	{
		/// <summary>
		/// Passed to FindHorzVertPeaks and FindAngularEdges; it stays 0 under the parameterless
		/// constructor until Resolution is set.
		/// </summary>
		float m_Resolution;
		float m_LoCannyThreshold = 64;
		float m_HiCannyThreshold = 192;
		/// <summary>
		/// Written by the instance ExecuteImpl; before that they hold Empty and 0, and the instance
		/// DeskewDocument overloads would pass those on unchanged.
		/// </summary>
		Rectangle m_DocumentRectangle = Rectangle.Empty;
		Quadrangle m_DocumentQuadrangle = Quadrangle.Empty;
		double m_DocumentAngle;
 
		public FindDocument()
		{
		}
 
		public FindDocument(
			float resolution,
			float loCannyThreshold,
			float hiCannyThreshold)
		{
			m_Resolution = resolution;
			m_LoCannyThreshold = loCannyThreshold;
			m_HiCannyThreshold = hiCannyThreshold;
		}
 
		public float Resolution
		{
			get {return m_Resolution;}
			set {m_Resolution = value;}
		}
 
		public float LoCannyThreshold
		{
			get {return m_LoCannyThreshold;}
			set {m_LoCannyThreshold = value;}
		}
 
		public float HiCannyThreshold
		{
			get {return m_HiCannyThreshold;}
			set {m_HiCannyThreshold = value;}
		}
 
		public Rectangle DocumentRectangle
		{
			get {return m_DocumentRectangle;}
			set {m_DocumentRectangle = value;}
		}
 
		public Quadrangle DocumentQuadrangle
		{
			get {return m_DocumentQuadrangle;}
			set {m_DocumentQuadrangle = value;}
		}
 
		public double DocumentAngle
		{
			get {return m_DocumentAngle;}
			set {m_DocumentAngle = value;}
		}
 
		public void DeskewDocument(
			Bitmap sourceBmp,
			out Bitmap resultBmp)
		{
			DeskewDocument(
				m_DocumentRectangle,
				m_DocumentQuadrangle,
				m_DocumentAngle,
				sourceBmp,
				out resultBmp);				
		}
 
		public void DeskewDocument(
			FastBitmap sourceBmp,
			out FastBitmap resultBmp)
		{
			DeskewDocument(
				m_DocumentRectangle,
				m_DocumentQuadrangle,
				m_DocumentAngle,
				sourceBmp,
				out resultBmp);				
		}
 
		#region IImageOperation Members
		/// <summary>
		/// Only source1 is read; the findings come back through out parameters and fields rather
		/// than a result bitmap.
		/// </summary>
		public override ImageOpOperandsType OperandsType
		{
			get {return ImageOpOperandsType.Unary;}
		}
 
		public override ImageOpResultType ResultType
		{
			get {return ImageOpResultType.Other;}
		}
 
		public override ImageOpOperationType OperationType
		{
			get {return ImageOpOperationType.None;}
		}
 
		public override void ExecuteImpl(
			BitmapData		source1				,
			BitmapData		source2				,
			Size			sourceSize			,
			System.Drawing.Point source1Offset  ,
			System.Drawing.Point	source2Offset  ,
			BitmapData		result				,
			System.Drawing.Point	resultOffset   )
		{
			ExecuteImpl(
				source1,
				source2,
				sourceSize,
				source1Offset,
				source2Offset,
				result,
				resultOffset,
				m_Resolution,
				m_LoCannyThreshold,
				m_HiCannyThreshold,
				out m_DocumentRectangle,
				out m_DocumentQuadrangle,
				out m_DocumentAngle);
		}
 
		public static void ExecuteImpl(
			BitmapData		source1					,
			BitmapData		source2					,
			Size			sourceSize				,
			System.Drawing.Point	source1Offset			,
			System.Drawing.Point	source2Offset			,
			BitmapData		result					,
			System.Drawing.Point	resultOffset			,
			float			resolution				,
			float			loCannyThreshold		,
			float			hiCannyThreshold		,
			out Rectangle	rect					,
			out Quadrangle	quad					,
			out double		angle					)
		{
			PixelFormat pixelFormat = source1.PixelFormat;
			if (pixelFormat == PixelFormat.Format8bppIndexed)
			{
				FastBitmap contrastBitmap = new FastBitmap(
					sourceSize.Width, sourceSize.Height, source1.PixelFormat);				
				FastBitmap cannyBitmap = null;
				// The try opens after contrastBitmap exists, so finally can always dispose it,
				// while cannyBitmap may still be null if its own construction throws.
				try
				{
				cannyBitmap = new FastBitmap(
					sourceSize.Width, sourceSize.Height, source1.PixelFormat);				
				Histogram histogram = new Histogram();
 
				histogram.Execute(
					source1, null, sourceSize, 
					source1Offset, System.Drawing.Point.Empty,
					null, System.Drawing.Point.Empty);				
				double peakMean, peakMeanStdDev, peakMax, peakMaxStdDev;
				ImageOp.Util.HistPeaksMeanStdDev(
					histogram.Data[0], 
					out peakMean, 
					out peakMeanStdDev, 
					out peakMax, 
					out peakMaxStdDev);
 
				// The multiplier falls as peakMax rises: 16383 / 200 gives 81, while 16383 / 50
				// gives 327, which the next line caps at 255.
				int scaleValue = (int)((double)((128 << 7) - 1) / peakMax);
				scaleValue = scaleValue < 255 ? scaleValue : 255;
				Arith1 mulC = new Arith1(Intel.Ipp.Arith1Oper.MulC, scaleValue, 6);
				mulC.Execute(
					source1, null, sourceSize, source1Offset, System.Drawing.Point.Empty,
					contrastBitmap.Bits, System.Drawing.Point.Empty);				
				FilterCanny.ExecuteImpl(
					contrastBitmap.Bits, null, contrastBitmap.Size, 
					System.Drawing.Point.Empty, System.Drawing.Point.Empty,
					cannyBitmap.Bits, System.Drawing.Point.Empty,
					loCannyThreshold, hiCannyThreshold);				
				// The returned peakRect, taken from the edge map, becomes the starting box for the
				// line search below.
				FindHorzVertPeaks.ExecuteImpl(
					cannyBitmap.Bits, null, cannyBitmap.Size, 
					System.Drawing.Point.Empty, System.Drawing.Point.Empty,
					null, System.Drawing.Point.Empty,
					resolution,
					out Rectangle peakRect);				
 
				// Statistics are recomputed on contrastBitmap because the thresholds below are
				// applied to that image; this overwrites the first set of peak values.
				histogram.Execute(
					contrastBitmap.Bits, null, sourceSize, 
					System.Drawing.Point.Empty, System.Drawing.Point.Empty,
					null, System.Drawing.Point.Empty);				
				ImageOp.Util.HistPeaksMeanStdDev(
					histogram.Data[0], out peakMean, out peakMeanStdDev, out peakMax, out peakMaxStdDev);
				// Adding 0.5 before truncation rounds to nearest: peakMean 40 with deviation 10
				// gives 60, and peakMax 220 with deviation 8 gives 204.
				FindHorzVertLines.ExecuteImpl(
					contrastBitmap.Bits, null, sourceSize, 
					System.Drawing.Point.Empty, System.Drawing.Point.Empty,
					null, System.Drawing.Point.Empty,
					peakRect, 
					(int)(peakMean + 2 * peakMeanStdDev + 0.5), (int)(peakMax - 2 * peakMaxStdDev + 0.5), 
					out Rectangle lineRect);				
				FindAngularEdges.ExecuteImpl(
					contrastBitmap.Bits, cannyBitmap.Bits, cannyBitmap.Size, 
					System.Drawing.Point.Empty, System.Drawing.Point.Empty,
					null, System.Drawing.Point.Empty,
					resolution, 
					lineRect,
					out Line left, out Line top, out Line right, out Line bottom);				
				// Each side takes its outermost endpoint, and the width is inclusive: left X of 10
				// and 14 with right X of 500 and 496 gives x = 10 and width 491.
				int x = Math.Min(left.X1, left.X2);
				int y = Math.Min(top.Y1, top.Y2);
				int xm = Math.Max(right.X1, right.X2);
				int ym = Math.Max(bottom.Y1, bottom.Y2);
				rect = new Rectangle(x, y, xm - x + 1, ym - y + 1);
				quad = new Quadrangle(left.Point1, top.Point2, bottom.Point1, right.Point2);                
 
				// angleH is the left line's tilt from vertical and angleV2 the bottom line's tilt
				// from horizontal, in degrees. For a left line (10,0)-(14,400) and a bottom line
				// (14,400)-(414,396), both are atan(-0.01), about -0.57, so angle is about -0.57.
				double angleH = Math.Atan((double)(left.X1 - left.X2) / (left.Y2 - left.Y1)) * 180 / Math.PI;
				double angleV2 = Math.Atan((double)(bottom.Y2 - bottom.Y1) / (bottom.X2 - bottom.X1)) * 180 / Math.PI;
				angle = (angleH + angleV2) / 2;
				return;
				}
				finally
				{
					contrastBitmap.Dispose();
					// Casting to object makes this a plain reference test, bypassing any equality
					// operator FastBitmap may define.
					if ((object)cannyBitmap != null)
					{
						cannyBitmap.Dispose();
					}
				}
			}
			else
			{
				throw new Common.CaldaVelException(
					"Unsupported pixel type {0} in MeanStdDev image operation", 
					source1.PixelFormat);
			}
		}
 
		/// <summary>
		/// Cuts rect out of imageBmp, handing a taller-than-wide region to Rotate90 instead of
		/// cloning it. It then rotates the piece by angle and trims it to the box calcCropRoi gives
		/// for that angle. Each intermediate bitmap is disposed in its own finally, and the caller
		/// owns finalBmp.
		/// </summary>
		public static void DeskewDocument(
			Rectangle rect,
			Quadrangle quad,
			double angle,
			Bitmap imageBmp,
			out Bitmap finalBmp)
		{
			Bitmap bmp1 = null;
			Bitmap bmp2 = null;
 
			try
			{
				if (rect.Height > rect.Width)
				{
					Rotate90 rotate90 = new Rotate90(90);
					rotate90.Execute(
						imageBmp, null, rect.Size, rect.Location, System.Drawing.Point.Empty,
						ref bmp1, System.Drawing.Point.Empty);					
				}
				else
				{
					bmp1 = imageBmp.Clone(rect, imageBmp.PixelFormat);					
				}
				Rotate cropRotate = new Rotate(angle);
				cropRotate.Execute(
					bmp1, ref bmp2);				
			}
			finally
			{
				if (bmp1 != null)
				{
					bmp1.Dispose();
				}
			}
 
			try
			{
				Deskew.calcCropRoi(angle, bmp2.Size, out Rectangle cropRect, false);
				// Moving the origin by 2 while shrinking the size by 2 trims only the top and
				// left: (10,10) sized 100 by 50 becomes (12,12) sized 98 by 48, with right and
				// bottom still at 110 and 60.
				cropRect.X += 2;
				cropRect.Y += 2;
				cropRect.Width -= 2;
				cropRect.Height -= 2;
				finalBmp = bmp2.Clone(cropRect, bmp2.PixelFormat);				
			}
			finally
			{
				if (bmp2 != null)
				{
					bmp2.Dispose();
				}
			}
		}
 
		/// <summary>
		/// Same steps as the Bitmap overload, using FastBitmap cloning and reference-only null
		/// checks.
		/// </summary>
		public static void DeskewDocument(
			Rectangle rect,
			Quadrangle quad,
			double angle,
			FastBitmap imageBmp,
			out FastBitmap finalBmp)
		{
			FastBitmap bmp1 = null;
			FastBitmap bmp2 = null;
 
			try
			{
				if (rect.Height > rect.Width)
				{
					Rotate90 rotate90 = new Rotate90(90);
					rotate90.Execute(
						imageBmp, null, rect.Size, rect.Location, System.Drawing.Point.Empty,
						ref bmp1, System.Drawing.Point.Empty);					
				}
				else
				{
					bmp1 = imageBmp.Clone(rect);					
				}
				Rotate cropRotate = new Rotate(angle);
				cropRotate.Execute(
					bmp1, ref bmp2);				
			}
			finally
			{
				if ((object)bmp1 != null)
				{
					bmp1.Dispose();
				}
			}
 
			try
			{
				Deskew.calcCropRoi(angle, bmp2.Size, out Rectangle cropRect, false);
				cropRect.X += 2;
				cropRect.Y += 2;
				cropRect.Width -= 2;
				cropRect.Height -= 2;
				finalBmp = bmp2.Clone(cropRect);				
			}
			finally
			{
				if ((object)bmp2 != null)
				{
					bmp2.Dispose();
				}
			}
		}
		#endregion
	}
}
