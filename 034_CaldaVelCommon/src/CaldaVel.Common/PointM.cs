using System.Drawing;
using System.Globalization;

namespace CaldaVel.Common
{
	/// <summary>
	/// Value object providing a generic point object based on <see cref="Measure"/> values.
	/// </summary>
	/// <remarks>
	/// This value class is intended to support facilities such as printing and image manipulation
	/// which are present both in .NET and third party imaging software.
	/// 
	/// Methods for conversion between mesurement units are provided through the <see cref="X"/> and <see cref="Y"/> Measure
	/// properties as well as the Inches, Millimeters and Pixels properties.  Be aware that some precision is lost when converting between
	/// measurement units, due to the inevitable rounding errors associated with floating point (and integer) operations.
	/// 
	/// For highest sustainable precision, when converting values in a custom resolution, set both measure values and measure unit
	/// and resolution values at the same time:
	/// <code>
	/// PointM ptm = new PointM();
	/// ptm.X.Set(100.123, Measure.MeasureUnit.Inches, 220.66, Measure.ResolutionUnit.Pixels);
	/// ptm.Y.Set(1200.324, Measure.MeasureUnit.Inches, 220.66, Measure.ResolutionUnit.Pixels);
	/// </code>
	/// Setting the values in this way will enable precise conversions to different resolutions.  An
	/// alternative is:
	/// <code>
	/// PointM ptm = new PointM();
	/// ptm.X.Pixels    = 100;
	/// ptm.Y.Pixels    = 1200;
	/// </code>
	/// The effect of the conversion can be clearly seen, below.
	/// </remarks>
	/// <seealso cref="Measure"/>
	/// <example>
	/// Converting an 11" x 14.5" region to millimeters at a resolution of 204 dots per inch:
	/// <code>
	/// PointM markPosition = new PointM();
	/// markPosition.X = new Measure(11.0f, Measure.MeasureUnit.Inches, markResolution, Measure.ResolutionUnit.DotsPerInch);
	/// markPosition.Y = new Measure(14.5f, Measure.MeasureUnit.Inches, markResolution, Measure.ResolutionUnit.DotsPerInch);
	/// 
	/// RectangleF markBounds;
	/// markBounds.X = markPosition.X.Millimeters;
	/// markBounds.Y = markPosition.Y.Millimeters;
	/// </code>
	/// </example>
	public struct PointM
	{
		/// <summary>
		/// Both coordinates are Measure.Empty, so IsEmpty is true for this value.
		/// </summary>
		public static readonly PointM Empty = new PointM(Measure.Empty, Measure.Empty);

        #region Data Members

        /// <summary>
        /// Each coordinate is a separate Measure with its own unit and resolution. X and Y can
        /// differ when they are set one at a time.
        /// </summary>
        private Measure m_X;
		private Measure m_Y;

		#endregion Data Members


		#region Constructors

		/// <summary>
		/// Creates a PointM from the supplied x and y values.
		/// </summary>
		/// <param name="x">The x-value.</param>
		/// <param name="y">The y-value.</param>
		public PointM(Measure x, Measure y)
		{
			m_X = x;
			m_Y = y;
		}

		/// <summary>
		/// Creates a PointM from the supplied <see cref="PointF">Point float</see> value.
		/// </summary>
		/// <param name="point">The Point value to use when creating the PointM.</param>
		/// <param name="measureUnit">The Measure Unit the point values are in.</param>
		/// <param name="resolution">The resolution value to use.</param>
		/// <param name="resolutionUnit">The unit type of the resolution value.</param>
		public PointM(PointF point, Measure.MeasureUnit measureUnit, float resolution, Measure.ResolutionUnit resolutionUnit)
		{
			// Both coordinates get the same unit and resolution, so X and Y convert the same way.
			m_X = new Measure(point.X, measureUnit, resolution, resolutionUnit);
			m_Y = new Measure(point.Y, measureUnit, resolution, resolutionUnit);
		}

		/// <summary>
		/// Creates a PointM from the supplied <see cref="Point">Point</see> value.
		/// </summary>
		/// <param name="point">The Point value to use when creating the PointM.</param>
		/// <param name="resolution">The resolution value to use.</param>
		/// <param name="resolutionUnit">The unit type of the resolution value.</param>
		/// <remarks>
		/// This method cannot create a PointM in pixel units other than the units of <paramref name="point"/>.  If you need
		/// to create a PointM using pixels as the base unit of measure, do not use this method.
		/// </remarks>
		public PointM(System.Drawing.Point point, float resolution, Measure.ResolutionUnit resolutionUnit)
		{
			// Integer coordinates are always taken as pixels. The resolution is what lets Inches
			// and Millimeters be derived from them.
			m_X = new Measure(point.X, Measure.MeasureUnit.Pixels, resolution, resolutionUnit);
			m_Y = new Measure(point.Y, Measure.MeasureUnit.Pixels, resolution, resolutionUnit);
		}

		#endregion Constructors


		#region Public Properties
		
		/// <summary>
		/// Indicates whether this measurement represents an empty value (0).
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				// Empty only when both coordinates are empty. A point on an axis, such as (0, 5
				// mm), is not empty.
				return (m_X.IsEmpty && m_Y.IsEmpty);
			}
		}
		
		/// <summary>
		/// The x-value of the point.
		/// </summary>
		public Measure X
		{
			get { return m_X; }
			set { m_X = value; }
		}

		/// <summary>
		/// The y-value of the point.
		/// </summary>
		public Measure Y
		{
			get { return m_Y; }
			set { m_Y = value; }
		}

		/// <summary>
		/// The PointF representation of the point in inches.
		/// </summary>
		public PointF Inches
		{
			get { return new PointF(m_X.Inches, m_Y.Inches); }
			set 
			{
				// Writes go to the fields, so each Measure converts the new value with its own
				// resolution. On a copy of the point, the caller's value does not change.
				m_X.Inches = value.X;
				m_Y.Inches = value.Y;
			}
		}

		/// <summary>
		/// The PointF representation of the point in millimeters.
		/// </summary>
		public PointF Millimeters
		{
			get { return new PointF(m_X.Millimeters, m_Y.Millimeters); }
			set 
			{
				m_X.Millimeters = value.X;
				m_Y.Millimeters = value.Y;
			}
		}

		/// <summary>
		/// The Point representation of the point in pixels.
		/// </summary>
		public Point Pixels
		{
			// Measure.Pixels is an integer, so a round trip through this property can lose
			// fractions of a pixel.
			get { return new Point(m_X.Pixels, m_Y.Pixels); }
			set 
			{
				m_X.Pixels = value.X;
				m_Y.Pixels = value.Y;
			}
		}
		
		#endregion Public Properties
		

		#region Overloaded Operators

		/// <summary>
		/// Identity operator.
		/// </summary>
		/// <param name="pt1">The left hand point.</param>
		/// <param name="pt2">The right hand point.</param>
		/// <returns></returns>
		public static bool operator ==(PointM pt1, PointM pt2)
		{
			// Equality defers to Measure's == on each coordinate, so comparing points in different
			// units follows that operator.
			return pt1.Equals(pt2);
		}

		/// <summary>
		/// Non-identity operator.
		/// </summary>
		/// <param name="pt1">The left hand point.</param>
		/// <param name="pt2">The right hand point.</param>
		/// <returns></returns>
		public static bool operator !=(PointM pt1, PointM pt2)
		{
			return !(pt1.Equals(pt2));
		}

		/// <summary>
		/// Addition operator.
		/// </summary>
		/// <param name="pt1">The left hand point.</param>
		/// <param name="pt2">The right hand point.</param>
		/// <returns></returns>
		public static PointM operator +(PointM pt1, PointM pt2)
		{
			// Adds coordinate by coordinate with Measure's + operator. Both points are passed by
			// value, so neither caller value changes.
			PointM pt = pt1;
			pt.X += pt2.X;
			pt.Y += pt2.Y;
			return pt;
		}

		/// <summary>
		/// Subtraction operator.
		/// </summary>
		/// <param name="pt1">The left hand point.</param>
		/// <param name="pt2">The right hand point.</param>
		/// <returns></returns>
		public static PointM operator -(PointM pt1, PointM pt2)
		{
			// Subtracts coordinate by coordinate with Measure's - operator. The result is a new
			// value.
			PointM pt = pt1;
			pt.X -= pt2.X;
			pt.Y -= pt2.Y;
			return pt;
		}
		
		#endregion Overloaded Operators
		

		#region Overrides

		/// <summary>
		/// Identity comparison against another object.
		/// </summary>
		/// <param name="o">The object to compare against.</param>
		/// <returns></returns>
		public override bool Equals(object o)
		{
			// An object of any other type is never equal to a point.
			return ((o != null) && (o is PointM) && Equals((PointM)o));
		}

		/// <summary>
		/// Identity comparison against another PointM.
		/// </summary>
		/// <param name="p">The PointM to compare against.</param>
		/// <returns></returns>
		public bool Equals(PointM p)
		{
			// Both coordinates must match; matching one is not enough.
			if (X == p.X && Y == p.Y)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Provides the hash code for a PointM.
		/// </summary>
		/// <returns>The hash code.</returns>
		public override int GetHashCode()
		{
			// XOR of the coordinate hashes. Swapped coordinates, (a, b) and (b, a), hash the same,
			// which is allowed because the hash only narrows the comparison.
			return X.GetHashCode() ^ Y.GetHashCode();
		}

		/// <summary>
		/// Overrides the ToString method to give a more meaningful value.
		/// </summary>
		/// <returns>The meaningful string representation.</returns>
		public override string ToString()
		{
			// Invariant culture keeps '.' as the decimal separator, so the text is the same on
			// every machine. Pixel values print as whole numbers.
			return string.Format(CultureInfo.InvariantCulture,
				"[(X={0},Y={1}) mm, (X={2},Y={3}) pixels]",
				new object[] {X.Millimeters, Y.Millimeters, X.Pixels, Y.Pixels});
		}

		#endregion Overrides
		
	}
}
