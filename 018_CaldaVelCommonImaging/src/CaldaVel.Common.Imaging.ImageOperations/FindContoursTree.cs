/*
 * Finds bounding boxes in an 8-bit image by passing its pixels, stride and region size to
 * OpenCv.GetBoundingBoxes together with aspect-ratio and height limits, and keeps the returned
 * list in BoundingBoxes. No pixel data is written. The instance holds the limits and the last
 * list; the static overload does the work and can be called directly with its own limits.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOperations
{
	public class FindContoursTree : ImageOperationBase
	{
		/// <summary>
		/// Null until the first execution. Each run replaces the list rather than appending to it.
		/// </summary>
		private List<Rectangle> m_boundingBoxes;
		//
		// Threshold values for bounding boxes
		//
		//Minimum ratio between width and height
		private float _minAR = .1f;
		//Maximum ratio between width and height
		private float _maxAR = 10f;
		//Minimum bounding box height
		private int _minHeight = 15;
		//Maximum bounding box height
		private int _maxHeight = int.MaxValue;

		public FindContoursTree()
		{
		}

		public FindContoursTree(float minAR, float maxAR, int minHeight, int maxHeight)
		{
			_minAR = minAR;
			_maxAR = maxAR;
			_minHeight = minHeight;
			_maxHeight = maxHeight;
		}

		public List<Rectangle> BoundingBoxes
		{
			get
			{
				return m_boundingBoxes;
			}

			set
			{
				m_boundingBoxes = value;
			}
		}


		public override ImageOpOperandsType OperandsType
		{
			get
			{
				return ImageOpOperandsType.Unary;
			}
		}

		public override ImageOpResultType ResultType
		{
			get
			{
				return ImageOpResultType.Other;
			}
		}

		public override ImageOpOperationType OperationType
		{
			get
			{
				return ImageOpOperationType.None;
			}
		}

        public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, 
			Point source2Offset, BitmapData result, Point resultOffset)
		{
			// The field is passed by ref so the static overload stores the new list straight into
			// it.
			ExecuteImpl(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, 
				ref m_boundingBoxes, _minAR, _maxAR, _minHeight, _maxHeight);
		}

		public static void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, 
			Point source2Offset, BitmapData result, Point resultOffset, ref List<Rectangle> boundingBoxes, float minAR, 
			float maxAR, int minHeight, int maxHeight)
		{
			// The pointer starts at source1Offset, so the search covers only the sourceSize area
			// from there.
			System.IntPtr source1Ptr = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);

			PixelFormat pt = source1.PixelFormat;
			switch (pt)
			{
				case PixelFormat.Format8bppIndexed:
					{
						// source2, result and their offsets are not used; the limits are passed
						// through unchanged.
						boundingBoxes = OpenCv.GetBoundingBoxes(source1Ptr, source1.Stride, sourceSize, minAR, maxAR, 
							minHeight, maxHeight);
						break;
					}
				default:
					{
						// Any format other than 8-bit indexed, including 24-bit colour, is
						// rejected, so callers must reduce the image to one channel first.
						throw new CaldaVelException("Unsupported pixel type {0} in FindContours image operation", source1.PixelFormat);
					}
			}
		}
	}
}
