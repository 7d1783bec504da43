/*
 * Tightens a starting rectangle onto page borders in an 8-bit grayscale image, where the side
 * already scanned is dark and the side ahead is bright. ExecuteImpl moves the left side, then the
 * right, then the top, then the bottom through FindLine8bpp. Each later search receives the partly
 * refined rectangle. Axis and Direction, declared here, also drive FindHorzVertEdges.
 */
using System.Drawing;
using System.Drawing.Imaging;
using CaldaVel.Common;

namespace CaldaVel.Common.Imaging.ImageOperations
{
	public enum Axis
	{
		Horizontal,
		Vertical,
	}

	public enum Direction
	{
		Left,
		Top,
		Right,
		Bottom,
	}

	public class FindHorzVertLines : ImageOperationBase
	{
		/// <summary>
		/// m_BegRect is the box to search from; m_EndRect is the refined box written by the
		/// instance ExecuteImpl.
		/// </summary>
		Rectangle m_BegRect;
		Rectangle m_EndRect;
		Line m_Left;
		Line m_Top;
		Line m_Right;
		Line m_Bottom;
		/// <summary>
		/// Gray levels in 0..m_LoThreshold are counted as dark and those in m_HiThreshold..255 as
		/// bright.
		/// </summary>
		int m_LoThreshold;
		int m_HiThreshold;

		public FindHorzVertLines()
		{
		}

		public FindHorzVertLines(
			Rectangle begRect, Line left,
			Line top, Line right,
			Line bottom, int loThreshold,
			int hiThreshold)
		{
			m_BegRect = begRect;
			m_Left = left;
			m_Top = top;
			m_Right = right;
			m_Bottom = bottom;
			m_LoThreshold = loThreshold;
			m_HiThreshold = hiThreshold;
		}

		public Rectangle BegRect
		{
			get { return m_BegRect; }
			set { m_BegRect = value; }
		}
		
		public Rectangle EndRect
		{
			get { return m_EndRect; }
			set { m_EndRect = value; }
		}

		public Line Left
		{
			get {return m_Left;}
			set {m_Left = value;}
		}

		public Line Top
		{
			get {return m_Top;}
			set {m_Top = value;}
		}

		public Line Right
		{
			get {return m_Right;}
			set {m_Right = value;}
		}
		
		public Line Bottom
		{
			get {return m_Bottom;}
			set {m_Bottom = value;}
		}
		
		public int LoThreshold
		{
			get {return m_LoThreshold;}
			set {m_LoThreshold = value;}
		}
		
		public int HiThreshold
		{
			get {return m_HiThreshold;}
			set {m_HiThreshold = value;}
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

		public override void ExecuteImpl(
			BitmapData source1	, BitmapData source2, Size sourceSize			,
			System.Drawing.Point	source1Offset  , System.Drawing.Point source2Offset  ,
			BitmapData result, System.Drawing.Point resultOffset)
		{
			ExecuteImpl(
				source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset,
				m_BegRect, m_LoThreshold, m_HiThreshold,
				out m_EndRect);
		}
 
		public static void ExecuteImpl(						
			BitmapData source1					,
			BitmapData source2					,
			Size sourceSize						,
			System.Drawing.Point source1Offset			,
			System.Drawing.Point source2Offset			,
			BitmapData result					,
			System.Drawing.Point resultOffset			,
			Rectangle	begRect					,
			int			loThreshold				,
			int			hiThreshold				,
			out Rectangle	endRect					)
		{
			PixelFormat pixelFormat = source1.PixelFormat;
			if (pixelFormat == PixelFormat.Format8bppIndexed)
			{
				endRect = new Rectangle(begRect.Location, begRect.Size);
				endRect.X = FindLine8bpp(
					source1, sourceSize, source1Offset, 
					endRect, Direction.Left, loThreshold, hiThreshold);
				// Shrinking the width by the left side's move keeps the right side fixed. With
				// begRect (100,50,400,300) and a left line at 120, the width becomes 380, so the
				// right search still starts at 500. The right result is inclusive, hence the +1.
				endRect.Width -= endRect.X - begRect.X;
				endRect.Width = FindLine8bpp(
					source1, sourceSize, source1Offset, 
					endRect, Direction.Right, loThreshold, hiThreshold) - endRect.X + 1;
				// Top and bottom run after left and right, so their row probes span only the
				// narrowed columns, while the column probes above used the full begRect height.
				endRect.Y = FindLine8bpp(
					source1, sourceSize, source1Offset, 
					endRect, Direction.Top, loThreshold, hiThreshold);
				endRect.Height -= endRect.Y - begRect.Y;
				endRect.Height = FindLine8bpp(
					source1, sourceSize, source1Offset, 
					endRect, Direction.Bottom, loThreshold, hiThreshold) - endRect.Y + 1;
				return;
			}
			else
			{
				throw new CaldaVelException(
					"Unsupported pixel type {0} in MeanStdDev image operation", 
					source1.PixelFormat);
			}
		}
 
		private static int FindLine8bpp(
			BitmapData bmpData,
			Size sourceSize,
			System.Drawing.Point sourceOffset,
			Rectangle begRect,
			Direction direction,
			int loThreshold,
			int hiThreshold)
		{
			int beg, end, step;
			Axis axis;
			Size size;
 
			switch (direction)
			{
				case Direction.Left:
				{
					beg = begRect.X;
					beg = beg > 5 ? beg : 5;
					end = sourceOffset.X + sourceSize.Width;
					end = end < bmpData.Width - 5 ? end : bmpData.Width - 5;
					step = 1;
					axis = Axis.Vertical;
					size = new Size(1, begRect.Height);
					break;
				}
				case Direction.Top:
				{
					beg = begRect.Y;
					beg = beg > 5 ? beg : 5;
					end = sourceOffset.Y + sourceSize.Height;
					end = end < bmpData.Height - 5 ? end : bmpData.Height - 5;
					step = 1;
					axis = Axis.Horizontal;
					size = new Size(begRect.Width, 1);
					break;
				}
				case Direction.Right:
				{
					beg = begRect.Right;
					beg = beg < bmpData.Width - 5 ? beg : bmpData.Width - 5;
					end = sourceOffset.X - 1;
					end = end > 5 ? end : 5;
					step = -1;
					axis = Axis.Vertical;
					size = new Size(1, begRect.Height);
					break;
				}
				case Direction.Bottom:
				{
					beg = begRect.Bottom;
					beg = beg < bmpData.Height - 5 ? beg : bmpData.Height - 5;
					end = sourceOffset.Y - 1;
					end = end > 5 ? end : 5;
					step = -1;
					axis = Axis.Horizontal;
					size = new Size(begRect.Width, 1);
					break;
				}
				default:
				{
					throw new CaldaVelException("Invalid Edge Direction");
				}
			}
 
			int[] results = new int[1];
			int[] results2 = new int[1];
			int count = 0;
			int count2 = 0;
			int i = beg;
 
			for (; i != end; i += step)
			{
				if (axis == Axis.Horizontal)
				{
					// Thresholds are cast to byte, so values outside 0..255 wrap rather than
					// clamp: 300 becomes 44.
					ImageOp.CountInRange.Execute(
						bmpData,
						Rectangle.Empty,
						new Rectangle(new System.Drawing.Point(begRect.X, i - 5 * step), size),
						0,
						(byte)loThreshold,
						ref results);					
					count = results[0];
					ImageOp.CountInRange.Execute(
						bmpData,
						Rectangle.Empty,
						new Rectangle(new System.Drawing.Point(begRect.X, i - 4 * step), size),
						0,
						(byte)loThreshold,
						ref results);					
					count += results[0];
					ImageOp.CountInRange.Execute(
						bmpData,
						Rectangle.Empty,
						new Rectangle(new System.Drawing.Point(begRect.X, i + 4 * step), size),
						(byte)hiThreshold,
						255,
						ref results2);					
					count2 = results2[0];
					ImageOp.CountInRange.Execute(
						bmpData,
						Rectangle.Empty,
						new Rectangle(new System.Drawing.Point(begRect.X, i + 5 * step), size),
						(byte)hiThreshold,
						255,
						ref results2);					
					count2 += results2[0];
 
				}
				else if (axis == Axis.Vertical)
				{
					ImageOp.CountInRange.Execute(
						bmpData,
						Rectangle.Empty,
						new Rectangle(new System.Drawing.Point(i - 5 * step, begRect.Y), size),
						0,
						(byte)loThreshold,
						ref results);					
					count = results[0];
					ImageOp.CountInRange.Execute(
						bmpData,
						Rectangle.Empty,
						new Rectangle(new System.Drawing.Point(i - 4 * step, begRect.Y), size),
						0,
						(byte)loThreshold,
						ref results);					
					count += results[0];
					ImageOp.CountInRange.Execute(
						bmpData,
						Rectangle.Empty,
						new Rectangle(new System.Drawing.Point(i + 4 * step, begRect.Y), size),
						(byte)hiThreshold,
						255,
						ref results2);					
					count2 = results2[0];
					ImageOp.CountInRange.Execute(
						bmpData,
						Rectangle.Empty,
						new Rectangle(new System.Drawing.Point(i + 5 * step, begRect.Y), size),
						(byte)hiThreshold,
						255,
						ref results2);					
					count2 += results2[0];
				}
				// An empty dark count becomes 1 so the ratio stays defined; the test then means
				// more bright than dark pixels.
				count = count == 0 ? 1 : count;
				if ((double)count2 / count > 1.0)
				{
					if (axis == Axis.Horizontal)
					{
						// Two bright lines are summed, so a row probe 400 wide needs over 200
						// bright pixels across two rows, and a column probe 800 high needs over
						// 100 across two columns.
						if (count2 > size.Width / 2)
						{
							break;
						}
						else
						{
							continue;
						}
					}
					else if (axis == Axis.Vertical)
					{
						if (count2 > size.Height / 8)
						{
							break;
						}
						else
						{
							continue;
						}
					}
				}
			}
			return i;
		}
 
		#endregion
	}
}
