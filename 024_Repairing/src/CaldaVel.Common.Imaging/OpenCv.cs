using System;
using System.Collections.Generic;
using System.Drawing;

namespace CaldaVel.Common.Imaging
{
	/// <summary>
	/// Which contours are retrieved
	/// </summary>
	public enum ContourRetrievalMode
	{
		/// <summary>Only the outermost contours (objects that no other object encloses)</summary>
		External = 0,
		/// <summary>The outer contours of all objects</summary>
		List = 1,
		/// <summary>As <see cref="List"/></summary>
		CComp = 2,
		/// <summary>As <see cref="List"/></summary>
		Tree = 3
	}

	/// <summary>
	/// How the points of a contour are kept (the contour information computed from them is the same)
	/// </summary>
	public enum ContourApproximationMethod
	{
		None = 1,
		Simple = 2,
		TC89L1 = 3,
		TC89KCOS = 4
	}

	/// <summary>
	/// Contours of the objects (non-zero pixels, 8-connected) of an 8-bit image
	/// </summary>
	public partial class OpenCv
	{
		/// <summary>
		/// Eight directions clockwise on screen from east: E, SE, S, SW, W, NW, N, NE. The even
		/// indices are the 4-neighbours, which OutsideOf uses by stepping k by 2.
		/// </summary>
		private static readonly int[] NeighbourX = { 1, 1, 0, -1, -1, -1, 0, 1 };
		private static readonly int[] NeighbourY = { 0, 1, 1, 1, 0, -1, -1, -1 };

		/// <summary>
		/// Finds the contours of the objects of an 8-bit image and returns, for each, its minimum-area rotated rectangle
		/// (angle in degrees in [-45,45), with y down) and its upright bounding rectangle
		/// </summary>
		public static ContourInfo[] FindContours(IntPtr source, int sourceStride, Size sourceSize, ContourRetrievalMode mode, ContourApproximationMethod method)
		{
			List<ContourInfo> result = new List<ContourInfo>();
			// One entry per object, in label order.
			foreach (List<Point> contour in TraceContours(source, sourceStride, sourceSize, mode))
			{
				result.Add(MinAreaRect(contour));
			}

			return result.ToArray();
		}

		/// <summary>
		/// Draws the contours of the objects of an 8-bit image into it, with the grey level of the colour;
		/// a negative thickness fills the objects
		/// </summary>
		public static unsafe void DrawContours(IntPtr source, int sourceStride, Size sourceSize, ContourRetrievalMode mode, ContourApproximationMethod method, Color color, int thickness)
		{
			// Luma weights give the grey level; pure red (255, 0, 0) gives 76.
			byte value = (byte)Math.Round(0.299 * color.R + 0.587 * color.G + 0.114 * color.B);
			byte* p = (byte*)source.ToPointer();
			int[] labels;
			// Objects are labelled before any pixel is drawn, so drawing never changes which
			// objects are found.
			List<List<Point>> contours = TraceContours(source, sourceStride, sourceSize, mode, out labels);

			if (thickness < 0)
			{
				// Fill each object with its holes: everything its contour encloses
				for (int i = 0; i < contours.Count; i++)
				{
					Rectangle box = BoundingRect(contours[i]);
					// Box pixels not reached from the box border without crossing this object are
					// the object and its holes. Every contour has at least its topmost pixel, so
					// [0] always exists.
					bool[] outside = OutsideOf(labels, sourceSize, box, labels[contours[i][0].Y * sourceSize.Width + contours[i][0].X]);
					for (int y = box.Top; y < box.Bottom; y++)
					{
						for (int x = box.Left; x < box.Right; x++)
						{
							if (!outside[(y - box.Top) * box.Width + (x - box.Left)])
							{
								p[(long)y * sourceStride + x] = value;
							}
						}
					}
				}
				return;
			}

			// Thickness 1 draws only the contour pixel (r 0); 2 and 3 both draw 3 x 3 squares (r
			// 1), clipped to the image.
			int r = Math.Max(thickness, 1) / 2;
			foreach (List<Point> contour in contours)
			{
				foreach (Point pt in contour)
				{
					for (int y = Math.Max(pt.Y - r, 0); y <= Math.Min(pt.Y + r, sourceSize.Height - 1); y++)
					{
						for (int x = Math.Max(pt.X - r, 0); x <= Math.Min(pt.X + r, sourceSize.Width - 1); x++)
						{
							p[(long)y * sourceStride + x] = value;
						}
					}
				}
			}
		}

		/// <summary>
		/// Bounding rectangles of all objects of an 8-bit image whose aspect ratio (width / height) and height lie in the given ranges
		/// </summary>
		public static List<Rectangle> GetBoundingBoxes(IntPtr source, int sourceStride, Size sourceSize, float minAR, float maxAR, int minHeight, int maxHeight)
		{
			List<Rectangle> boxes = new List<Rectangle>();
			// Tree mode returns every object. Box height is at least 1, so the ratio never divides
			// by zero.
			foreach (List<Point> contour in TraceContours(source, sourceStride, sourceSize, ContourRetrievalMode.Tree))
			{
				Rectangle box = BoundingRect(contour);
				float ar = (float)box.Width / box.Height;
				if (ar >= minAR && ar <= maxAR && box.Height >= minHeight && box.Height <= maxHeight)
				{
					boxes.Add(box);
				}
			}

			return boxes;
		}

		#region Labelling

		private static List<List<Point>> TraceContours(IntPtr source, int stride, Size size, ContourRetrievalMode mode)
		{
			int[] labels;
			return TraceContours(source, stride, size, mode, out labels);
		}

		/// <summary>
		/// Labels the objects (8-connected non-zero pixels; label = index + 1) and lists the boundary pixels of each, in raster order of first pixel
		/// </summary>
		private static unsafe List<List<Point>> TraceContours(IntPtr source, int stride, Size size, ContourRetrievalMode mode, out int[] labels)
		{
			int w = size.Width, h = size.Height;
			byte* p = (byte*)source.ToPointer();
			labels = new int[w * h];
			List<List<Point>> contours = new List<List<Point>>();
			// An explicit stack instead of recursion, so a large object cannot overflow the call
			// stack.
			Stack<int> stack = new Stack<int>();

			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					if (p[(long)y * stride + x] == 0 || labels[y * w + x] != 0)
					{
						continue;
					}

					// Labels follow the raster order of each object's first pixel, so label - 1 is
					// its index in contours.
					int label = contours.Count + 1;
					labels[y * w + x] = label;
					stack.Push(y * w + x);
					while (stack.Count > 0)
					{
						int i = stack.Pop();
						int cx = i % w, cy = i / w;
						for (int k = 0; k < 8; k++)
						{
							int nx = cx + NeighbourX[k], ny = cy + NeighbourY[k];
							if (nx >= 0 && ny >= 0 && nx < w && ny < h && labels[ny * w + nx] == 0 && p[(long)ny * stride + nx] != 0)
							{
								labels[ny * w + nx] = label;
								stack.Push(ny * w + nx);
							}
						}
					}

					contours.Add(new List<Point>());
				}
			}

			// Boundary pixels: object pixels with a 4-neighbour outside the object (or on the image border)
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					int label = labels[y * w + x];
					// The border checks come first, so the 4-neighbour reads stay in range.
					if (label != 0 && (x == 0 || y == 0 || x == w - 1 || y == h - 1
						|| labels[y * w + x - 1] != label || labels[y * w + x + 1] != label || labels[(y - 1) * w + x] != label || labels[(y + 1) * w + x] != label))
					{
						contours[label - 1].Add(new Point(x, y));
					}
				}
			}

			if (mode != ContourRetrievalMode.External || contours.Count == 0)
			{
				return contours;
			}

			// Outermost objects: those that touch the background reached from the image border (4-connected)
			bool[] outside = OutsideOf(labels, size, new Rectangle(Point.Empty, size), 0);
			bool[] external = new bool[contours.Count + 1];
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					int label = labels[y * w + x];
					if (label == 0 || external[label])
					{
						continue;
					}
					// An object is outermost when it touches the image border or has a 4-neighbour
					// in the reached background.
					if (x == 0 || y == 0 || x == w - 1 || y == h - 1
						|| outside[y * w + x - 1] || outside[y * w + x + 1] || outside[(y - 1) * w + x] || outside[(y + 1) * w + x])
					{
						external[label] = true;
					}
				}
			}

			List<List<Point>> result = new List<List<Point>>();
			for (int i = 0; i < contours.Count; i++)
			{
				if (external[i + 1])
				{
					result.Add(contours[i]);
				}
			}

			return result;
		}

		/// <summary>
		/// Marks, inside a box, the pixels reached from the box border through pixels not of the given label (label 0: through background only)
		/// </summary>
		private static bool[] OutsideOf(int[] labels, Size size, Rectangle box, int label)
		{
			int w = box.Width, h = box.Height;
			bool[] outside = new bool[w * h];
			Stack<int> stack = new Stack<int>();
			// With label 0 only background passes. With any other label, background and other
			// objects both pass, so holes holding other objects still count as enclosed.
			Func<int, int, bool> passable = (x, y) => label == 0 ? labels[(y + box.Top) * size.Width + x + box.Left] == 0 : labels[(y + box.Top) * size.Width + x + box.Left] != label;

			// Every border pixel of the box is a seed (box coordinates; the box must lie in the
			// image). The outside check keeps a one-row or one-column box from pushing a pixel
			// twice.
			for (int x = 0; x < w; x++)
			{
				foreach (int y in new[] { 0, h - 1 })
				{
					if (!outside[y * w + x] && passable(x, y)) { outside[y * w + x] = true; stack.Push(y * w + x); }
				}
			}
			for (int y = 0; y < h; y++)
			{
				foreach (int x in new[] { 0, w - 1 })
				{
					if (!outside[y * w + x] && passable(x, y)) { outside[y * w + x] = true; stack.Push(y * w + x); }
				}
			}
			while (stack.Count > 0)
			{
				int i = stack.Pop();
				int cx = i % w, cy = i / w;
				for (int k = 0; k < 8; k += 2)
				{
					int nx = cx + NeighbourX[k], ny = cy + NeighbourY[k];
					if (nx >= 0 && ny >= 0 && nx < w && ny < h && !outside[ny * w + nx] && passable(nx, ny))
					{
						outside[ny * w + nx] = true;
						stack.Push(ny * w + nx);
					}
				}
			}

			return outside;
		}

		#endregion

		#region Geometry

		private static Rectangle BoundingRect(List<Point> points)
		{
			int minX = int.MaxValue, minY = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;
			foreach (Point pt in points)
			{
				minX = Math.Min(minX, pt.X);
				minY = Math.Min(minY, pt.Y);
				maxX = Math.Max(maxX, pt.X);
				maxY = Math.Max(maxY, pt.Y);
			}

			// Right and bottom are exclusive, so one pixel gives a 1 x 1 rectangle. The points
			// must not be empty.
			return Rectangle.FromLTRB(minX, minY, maxX + 1, maxY + 1);
		}

		/// <summary>
		/// Minimum-area rotated rectangle of the points (pixel centres), by rotating calipers over their convex hull
		/// </summary>
		private static ContourInfo MinAreaRect(List<Point> points)
		{
			Rectangle bounds = BoundingRect(points);
			List<Point> hull = ConvexHull(points);
			// One or two hull points mean a single pixel (size 0 x 0, angle 0) or a straight run.
			// A run is measured between end pixel centres, so pixels x = 0..4 give length 4.
			if (hull.Count < 3)
			{
				PointF a = hull[0], b = hull[hull.Count - 1];
				float len = (float)Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));
				float ang = len == 0 ? 0f : (float)(Math.Atan2(b.Y - a.Y, b.X - a.X) * 180.0 / Math.PI);
				return Normalize(ang, new PointF((a.X + b.X) / 2f, (a.Y + b.Y) / 2f), new SizeF(len, 0f), bounds);
			}

			double bestArea = double.MaxValue;
			double bestAngle = 0, bestW = 0, bestH = 0, bestCx = 0, bestCy = 0;
			for (int i = 0; i < hull.Count; i++)
			{
				Point p0 = hull[i], p1 = hull[(i + 1) % hull.Count];
				double ex = p1.X - p0.X, ey = p1.Y - p0.Y, len = Math.Sqrt(ex * ex + ey * ey);
				ex /= len;
				ey /= len;

				double minU = double.MaxValue, maxU = double.MinValue, minV = double.MaxValue, maxV = double.MinValue;
				foreach (Point q in hull)
				{
					double u = q.X * ex + q.Y * ey, v = -q.X * ey + q.Y * ex;
					minU = Math.Min(minU, u);
					maxU = Math.Max(maxU, u);
					minV = Math.Min(minV, v);
					maxV = Math.Max(maxV, v);
				}

				double area = (maxU - minU) * (maxV - minV);
				// The tolerance keeps the first of equal areas, so ties go to the earliest hull
				// edge. A solid 10 x 4 block gives width 9, height 3, angle 0 and centre (4.5,
				// 1.5).
				if (area < bestArea - 1e-9)
				{
					bestArea = area;
					bestAngle = Math.Atan2(ey, ex) * 180.0 / Math.PI;
					bestW = maxU - minU;
					bestH = maxV - minV;
					double cu = (minU + maxU) / 2, cv = (minV + maxV) / 2;
					// Rotates the centre back from (u, v) to image coordinates.
					bestCx = cu * ex - cv * ey;
					bestCy = cu * ey + cv * ex;
				}
			}

			return Normalize((float)bestAngle, new PointF((float)bestCx, (float)bestCy), new SizeF((float)bestW, (float)bestH), bounds);
		}

		/// <summary>
		/// Brings the angle of the width side into [-45,45), swapping width and height for each quarter turn
		/// </summary>
		private static ContourInfo Normalize(float angle, PointF center, SizeF size, Rectangle bounds)
		{
			// 90 becomes 0 and -100 becomes -10, each with width and height swapped; 45 becomes
			// -45.
			while (angle < -45f)
			{
				angle += 90f;
				size = new SizeF(size.Height, size.Width);
			}
			while (angle >= 45f)
			{
				angle -= 90f;
				size = new SizeF(size.Height, size.Width);
			}

			return new ContourInfo(angle, bounds, center, size);
		}

		/// <summary>
		/// Convex hull (Andrew's monotone chain), counter-clockwise in a y-up frame, without collinear points
		/// </summary>
		private static List<Point> ConvexHull(List<Point> points)
		{
			// Duplicates are removed first so the count check sees distinct points; fewer than
			// three are returned as they are.
			List<Point> sorted = new List<Point>(new HashSet<Point>(points));
			sorted.Sort((a, b) => a.X != b.X ? a.X.CompareTo(b.X) : a.Y.CompareTo(b.Y));
			if (sorted.Count < 3)
			{
				return sorted;
			}

			Point[] hull = new Point[2 * sorted.Count];
			int k = 0;
			for (int i = 0; i < sorted.Count; i++)
			{
				while (k >= 2 && Cross(hull[k - 2], hull[k - 1], sorted[i]) <= 0) k--;
				hull[k++] = sorted[i];
			}
			for (int i = sorted.Count - 2, t = k + 1; i >= 0; i--)
			{
				while (k >= t && Cross(hull[k - 2], hull[k - 1], sorted[i]) <= 0) k--;
				hull[k++] = sorted[i];
			}

			List<Point> result = new List<Point>(hull);
			// The last point repeats the first and is removed along with the unused tail.
			result.RemoveRange(k - 1, result.Count - (k - 1));
			return result;
		}

		private static long Cross(Point o, Point a, Point b)
		{
			// long products avoid int overflow for large coordinates. The result is positive for a
			// counter-clockwise turn in a y-up frame.
			return (long)(a.X - o.X) * (b.Y - o.Y) - (long)(a.Y - o.Y) * (b.X - o.X);
		}

		#endregion
	}
}
