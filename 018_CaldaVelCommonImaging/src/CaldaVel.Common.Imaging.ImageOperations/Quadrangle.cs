/*
 * Stores four corner points by value, with no check that they form an ordered or convex shape.
 * Equality compares the corners slot by slot, so the same four points placed in other slots are
 * unequal. Empty puts every corner at the origin, equals a default instance, and is the only value
 * for which IsEmpty holds.
 */
using System;
using System.Drawing;

namespace CaldaVel.Common.Imaging.ImageOperations
{
	/// <summary>
	/// Lets the debugger show all four corners in one line without calling ToString.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("TopLeft={TopLeft}, TopRight={TopRight}, BottomLeft={BottomLeft}, BottomRight={BottomRight}")]
	public struct Quadrangle
	{
		Point m_TopLeft;
		Point m_TopRight;
		Point m_BottomLeft;
		Point m_BottomRight;

		public Quadrangle(Quadrangle quad)
		{
			m_TopLeft = quad.TopLeft;
			m_TopRight = quad.TopRight;
			m_BottomLeft = quad.BottomLeft;
			m_BottomRight = quad.BottomRight;;
		}

		public Quadrangle(Point topLeft, Point topRight, Point bottomLeft, Point bottomRight)
		{
			m_TopLeft = topLeft;
			m_TopRight = topRight;
			m_BottomLeft = bottomLeft;
			m_BottomRight = bottomRight;
		}

		/// <summary>
		/// Has the same value as default(Quadrangle).
		/// </summary>
		public static readonly Quadrangle Empty = new Quadrangle(Point.Empty, Point.Empty, Point.Empty, Point.Empty);

		public Point TopLeft
		{
			get { return m_TopLeft; }
			set	{ m_TopLeft = value;	}
		}

		public Point TopRight
		{
			get { return m_TopRight; }
			set	{ m_TopRight = value;	}
		}

		public Point BottomLeft
		{
			get { return m_BottomLeft; }
			set	{ m_BottomLeft = value;	}
		}

		public Point BottomRight
		{
			get { return m_BottomRight; }
			set	{ m_BottomRight = value;	}
		}

		public bool IsEmpty
		{
			get { return m_TopLeft.IsEmpty && m_TopRight.IsEmpty && m_BottomLeft.IsEmpty && m_BottomRight.IsEmpty; }
		}

		public static bool operator == (Quadrangle quad1, Quadrangle quad2)
		{
			return quad1.Equals(quad2);				
		}

		public static bool operator != (Quadrangle quad1, Quadrangle quad2)
		{
			return !quad1.Equals(quad2);				
		}

		public bool Equals(Quadrangle quad)
		{
			return ((this.TopLeft.Equals(quad.TopLeft)) && ((this.TopRight.Equals(quad.TopRight))) && ((this.BottomLeft.Equals(quad.BottomLeft))) && ((this.BottomRight.Equals(quad.BottomRight))));
		}

		public override bool Equals(object o) 
		{			
			return (o is Quadrangle) && (Equals((Quadrangle)o));
		}

		public override int GetHashCode()
		{
			// Each corner packs X into the low 16 bits and Y into the high 16 bits. XOR of the
			// four ignores which slot a point is in, and equal corners cancel: TopLeft=(1,1),
			// TopRight=(2,2), BottomLeft=(2,2), BottomRight=(1,1) hashes to 0, as does Empty.
			int h1 = this.TopLeft.X & 0xFFFF | (this.TopLeft.Y & 0xFFFF) << 16;
			int h2 = this.TopRight.X & 0xFFFF | (this.TopRight.Y & 0xFFFF) << 16;
			int h3 = this.BottomLeft.X & 0xFFFF | (this.BottomLeft.Y & 0xFFFF) << 16;
			int h4 = this.BottomRight.X & 0xFFFF | (this.BottomRight.Y & 0xFFFF) << 16;
			return h1 ^ h2 ^ h3 ^ h4;            
		}

		public override string ToString()
		{
			// Point.ToString renders each corner as {X=..,Y=..}.
			return String.Format("TopLeft = {0}  TopRight = {1}  BottomLeft = {2}  BottomRight = {3}", TopLeft.ToString(), TopRight.ToString(), BottomLeft.ToString(), BottomRight.ToString());
		}
	}
}
