/*
 * Holds a segment as two integer points, compared by value. Two lines are equal only when both
 * endpoints match in the same order, so a line and its reverse are unequal.
 */
using System;
using System.Drawing;

namespace CaldaVel.Common.Imaging.ImageOperations
{
	public struct Line
	{
		Point m_Point1;
		Point m_Point2;

		public Line(Line line)
		{
			m_Point1 = line.Point1;
			m_Point2 = line.Point2;
		}

		public Line(Point point1, Point point2)
		{
			m_Point1 = point1;
			m_Point2 = point2;
		}

		public Line(int x1, int y1, int x2, int y2)
		{
			m_Point1 = new Point(x1, y1);
			m_Point2 = new Point(x2, y2);
		}

		public Point Point1
		{
			get { return m_Point1; }
			set	{ m_Point1 = value;	}
		}

		public Point Point2
		{
			get { return m_Point2; }
			set	{ m_Point2 = value;	}
		}

		public int X1
		{
			get { return m_Point1.X; }
			// The Point1 property returns a copy, so the coordinate is written into the field
			// directly.
			set	{ m_Point1.X = value;	}
		}

		public int X2
		{
			get { return m_Point2.X; }
			set	{ m_Point2.X = value;	}
		}

		public int Y1
		{
			get { return m_Point1.Y; }
			set	{ m_Point1.Y = value;	}
		}

		public int Y2
		{
			get { return m_Point2.Y; }
			set	{ m_Point2.Y = value;	}
		}

		public static bool operator == (Line L1, Line L2)
		{
			return L1.Equals(L2);				
		}

		public static bool operator != (Line L1, Line L2)
		{
			return !L1.Equals(L2);				
		}

		public bool Equals(Line line)
		{
			return ((this.Point1.Equals(line.Point1)) && (this.Point2.Equals(line.Point2)));
		}

		public override bool Equals(object o) 
		{			
			return ((o is Line) && (Equals((Line)o)));
		}

		public override int GetHashCode()
		{
			// Packs each point's low 16 bits of X and Y into one int and XORs the two: (1,2)-(3,4)
			// gives 0x00020001 ^ 0x00040003 = 0x00060002. A reversed line gets the same hash, and
			// a line whose two points are equal hashes to 0.
			int h1 = this.X1 & 0xFFFF | (this.Y1 & 0xFFFF) << 16;
			int h2 = this.X2 & 0xFFFF | (this.Y2 & 0xFFFF) << 16;
			return h1 ^ h2;            
		}

		public override string ToString()
		{
            return String.Format("X1 = {0}, Y1 = {1}, X2 = {2}, Y2 = {3}", X1, Y1, X2, Y2);
		}
	}
}
