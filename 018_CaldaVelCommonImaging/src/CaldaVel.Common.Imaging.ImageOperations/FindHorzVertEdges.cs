/*
 * Finds the four outer edges of bright content in an 8-bit grayscale image by scanning
 * single-pixel columns and rows inward from each side. ExecuteImpl turns the resolution into a
 * minimum pixel count, calls FindEdge8bpp once per Direction, and assembles the four positions
 * into endRect. The instance override stores that rectangle in EndRect.
 */
using System.Drawing;
using System.Drawing.Imaging;
using CaldaVel.Common;

namespace CaldaVel.Common.Imaging.ImageOperations
{
	public class FindHorzVertEdges : ImageOperationBase
	{
		float m_Resolution;
		Rectangle m_EndRect;
 
		public FindHorzVertEdges()
		{
		}
		
		public FindHorzVertEdges(float resolution)
		{
			m_Resolution = resolution;
		}
 
		public float Resolution
		{
			get {return m_Resolution;}
			set {m_Resolution = value;}
		}
 
		public Rectangle EndRect
		{
			get {return m_EndRect;}
			set {m_EndRect = value;}
		}

		#region IImageOperation Members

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

		public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, System.Drawing.Point source1Offset, System.Drawing.Point source2Offset, BitmapData result, System.Drawing.Point resultOffset)
		{
			ExecuteImpl(
				source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset,
				m_Resolution,
				out m_EndRect);
		}

		public static void ExecuteImpl(
			BitmapData source1	, BitmapData	source2	, Size sourceSize,
			System.Drawing.Point source1Offset , System.Drawing.Point	source2Offset,
			BitmapData result,
			System.Drawing.Point resultOffset,
			float			resolution,
			out Rectangle	endRect)
		{
			// Minimum bright-pixel count for a line to count as content: a resolution of 300 gives
			// 12.
			int edgeWidth = (int)(resolution / 25);
			PixelFormat pixelFormat = source1.PixelFormat;
			if (pixelFormat == PixelFormat.Format8bppIndexed)
			{
				endRect = Rectangle.Empty;
				endRect.X = FindEdge8bpp(
					source1, sourceSize, source1Offset,
					Direction.Left, edgeWidth);
				endRect.Y = FindEdge8bpp(
					source1, sourceSize, source1Offset,
					Direction.Top, edgeWidth);
				// Width and height come out one less than the distance between opposite edges:
				// left 20 and right 520 give width 499.
				endRect.Width = FindEdge8bpp(
					source1, sourceSize, source1Offset,
					Direction.Right, edgeWidth) - endRect.X - 1;
				endRect.Height = FindEdge8bpp(
					source1, sourceSize, source1Offset,
					Direction.Bottom, edgeWidth) - endRect.Y - 1;
			}
			else
			{
				throw new CaldaVelException(
					"Unsupported pixel type {0} in FindHorzVertEdges image operation", 
					source1.PixelFormat);
			}
		}
 
		/// <summary>
		/// Counts pixels between 128 and 255 on each line from beg toward end and climbs to the
		/// first strong peak. Once a line beats edgeWidth, the edge follows rising counts and lets
		/// falling counts pass. It stops at the first line whose count neither exceeds the peak nor
		/// falls below the previous count. With edgeWidth 12, counts 3, 15, 40, 30, 31 put the edge
		/// on the 40 line. If no line beats edgeWidth, beg is returned.
		/// </summary>
		private static int FindEdge8bpp(
			BitmapData bmpData,
			Size sourceSize,
			System.Drawing.Point sourceOffset,
			Direction direction,
			int edgeWidth)
		{
			int beg, end, step;
			Axis axis;
			Size size;
 
			switch (direction)
			{
				case Direction.Left:
				{
					beg = sourceOffset.X;
					end = beg + sourceSize.Width;
					step = 1;
					axis = Axis.Vertical;
					size = new Size(1, sourceSize.Height);
					break;
				}
				case Direction.Top:
				{
					beg = sourceOffset.Y;
					end = beg + sourceSize.Height;
					step = 1;
					axis = Axis.Horizontal;
					size = new Size(sourceSize.Width, 1);
					break;
				}
				case Direction.Right:
				{
					// Right and Bottom start at the last column or row and step backward; end sits
					// one before the first, so every line is visited.
					beg = sourceOffset.X + sourceSize.Width - 1;
					end = sourceOffset.X - 1;
					step = -1;
					axis = Axis.Vertical;
					size = new Size(1, sourceSize.Height);
					break;
				}
				case Direction.Bottom:
				{
					beg = sourceOffset.Y + sourceSize.Height - 1;
					end = sourceOffset.Y - 1;
					step = -1;
					axis = Axis.Horizontal;
					size = new Size(sourceSize.Width, 1);
					break;
				}
				default:
				{
					throw new CaldaVelException("Invalid Edge Direction");
				}
			}
 
			int[] results = new int[1];
			int edge = beg;
			int maxCount = int.MaxValue;
			int maxMaxCount = int.MinValue;
 
			for (int i = beg; i != end; i += step)
			{
				if (axis == Axis.Horizontal)
				{
					// Probes start at 0 on the cross axis, not at the offset, and span the full
					// source width or height.
					ImageOp.CountInRange.Execute(
						bmpData,
						Rectangle.Empty,
						new Rectangle(new System.Drawing.Point(0, i), size),
						128,
						255,
						ref results);					
				}
				else if (axis == Axis.Vertical)
				{
					ImageOp.CountInRange.Execute(
						bmpData,
						Rectangle.Empty,
						new Rectangle(new System.Drawing.Point(i, 0), size),
						128,
						255,
						ref results);					
				}
				if (maxMaxCount > edgeWidth)
				{
					// A nearly empty line clears the peak but keeps edge, so a later strong line
					// can still move it.
					if (results[0] < 2)
					{
						maxCount = int.MaxValue;
						maxMaxCount = int.MinValue;
						continue;
					}
					else if (results[0] > maxMaxCount)
					{
						edge = i;
						maxCount = results[0];
						maxMaxCount = results[0];
						continue;
					}
					else if (results[0] < maxCount)
					{
						maxCount = results[0];
						continue;
					}
					else
					{
						break;
					}
				}
				else if (results[0] > edgeWidth)
				{
					edge = i;
					maxCount = results[0];
					maxMaxCount = results[0];
					continue;
				}
			}
			return edge;
		}
		#endregion
	}
}
