using System.Drawing;
using System.Globalization;

namespace CaldaVel.Common
{
	/// <summary>
	/// Value object providing a generic rectangle object based on <see cref="Measure"/> values: a
	/// <see cref="PointM"/> location and a <see cref="SizeM"/> size.
	/// </summary>
	/// <seealso cref="Measure"/>
	public struct RectangleM
	{
		/// <summary>
		/// Empty location and empty size. Skew stays 0.
		/// </summary>
		public static readonly RectangleM Empty = new RectangleM(PointM.Empty, SizeM.Empty);

		#region Data Members

		/// <summary>
		/// Location and size are stored rather than the far edges, so moving the rectangle never
		/// changes its size.
		/// </summary>
		private PointM m_Location;
		private SizeM m_Size;

		#endregion Data Members

		/// <summary>
		/// Gets or sets the skew (degrees) of the content of the rectangle, as a locator measured it.
		/// </summary>
		public float Skew { get; set; }


		#region Constructors

		/// <summary>
		/// Creates a RectangleM from a location and a size.
		/// </summary>
		/// <param name="location">The upper-left corner.</param>
		/// <param name="size">The size.</param>
		public RectangleM(PointM location, SizeM size) : this()
		{
			// The this() call zeroes every field first, including Skew's hidden backing field,
			// which a struct constructor must assign. Skew therefore starts at 0.
			m_Location = location;
			m_Size = size;
		}

		/// <summary>
		/// Creates a RectangleM from the supplied <see cref="RectangleF">Rectangle float</see> value.
		/// </summary>
		/// <param name="rect">The Rectangle value to use when creating the RectangleM.</param>
		/// <param name="measureUnit">The Measure Unit the rectangle values are in.</param>
		/// <param name="resolution">The resolution value to use.</param>
		/// <param name="resolutionUnit">The unit type of the resolution value.</param>
		public RectangleM(RectangleF rect, Measure.MeasureUnit measureUnit, float resolution, Measure.ResolutionUnit resolutionUnit) : this()
		{
			// Location and size use the same unit and resolution.
			m_Location = new PointM(rect.Location, measureUnit, resolution, resolutionUnit);
			m_Size = new SizeM(rect.Size, measureUnit, resolution, resolutionUnit);
		}

		/// <summary>
		/// Creates a RectangleM from the supplied <see cref="Rectangle">Rectangle</see> value in pixels.
		/// </summary>
		/// <param name="rect">The Rectangle value to use when creating the RectangleM.</param>
		/// <param name="resolution">The resolution value to use.</param>
		/// <param name="resolutionUnit">The unit type of the resolution value.</param>
		public RectangleM(Rectangle rect, float resolution, Measure.ResolutionUnit resolutionUnit) : this()
		{
			// Rectangle values are always taken as pixels, as in the Point and Size constructors.
			m_Location = new PointM(rect.Location, resolution, resolutionUnit);
			m_Size = new SizeM(rect.Size, resolution, resolutionUnit);
		}

		#endregion Constructors


		#region Public Properties

		/// <summary>
		/// Indicates whether this rectangle represents an empty value (0).
		/// </summary>
		public bool IsEmpty
		{
			// Empty only when both location and size are empty. A zero size at a nonzero location
			// is not empty.
			get { return m_Location.IsEmpty && m_Size.IsEmpty; }
		}

		/// <summary>
		/// The upper-left corner.
		/// </summary>
		public PointM Location
		{
			get { return m_Location; }
			set { m_Location = value; }
		}

		/// <summary>
		/// The size.
		/// </summary>
		public SizeM Size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		/// <summary>
		/// The x-value of the upper-left corner.
		/// </summary>
		public Measure X
		{
			get { return m_Location.X; }
			// m_Location is a field, so this changes the rectangle in place. Setting X through the
			// Location property would change only a returned copy.
			set { m_Location.X = value; }
		}

		/// <summary>
		/// The y-value of the upper-left corner.
		/// </summary>
		public Measure Y
		{
			get { return m_Location.Y; }
			set { m_Location.Y = value; }
		}

		/// <summary>
		/// The width.
		/// </summary>
		public Measure Width
		{
			get { return m_Size.Width; }
			// Writes through the field for the same reason as X.
			set { m_Size.Width = value; }
		}

		/// <summary>
		/// The height.
		/// </summary>
		public Measure Height
		{
			get { return m_Size.Height; }
			set { m_Size.Height = value; }
		}

		/// <summary>
		/// The RectangleF representation of the rectangle in inches.
		/// </summary>
		public RectangleF Inches
		{
			get { return new RectangleF(m_Location.Inches, m_Size.Inches); }
			set
			{
				m_Location.Inches = value.Location;
				m_Size.Inches = value.Size;
			}
		}

		/// <summary>
		/// The RectangleF representation of the rectangle in millimeters.
		/// </summary>
		public RectangleF Millimeters
		{
			get { return new RectangleF(m_Location.Millimeters, m_Size.Millimeters); }
			set
			{
				m_Location.Millimeters = value.Location;
				m_Size.Millimeters = value.Size;
			}
		}

		/// <summary>
		/// The Rectangle representation of the rectangle in pixels.
		/// </summary>
		public Rectangle Pixels
		{
			// Pixel values are integers, so fractions of a pixel are lost here.
			get { return new Rectangle(m_Location.Pixels, m_Size.Pixels); }
			set
			{
				m_Location.Pixels = value.Location;
				m_Size.Pixels = value.Size;
			}
		}

		#endregion Public Properties


		#region Overloaded Operators

		public static bool operator ==(RectangleM r1, RectangleM r2)
		{
			return r1.Equals(r2);
		}

		public static bool operator !=(RectangleM r1, RectangleM r2)
		{
			return !(r1.Equals(r2));
		}

		#endregion Overloaded Operators


		#region Overrides

		public override bool Equals(object o)
		{
			return ((o != null) && (o is RectangleM) && Equals((RectangleM)o));
		}

		public bool Equals(RectangleM r)
		{
			// Skew is not compared, so rectangles that differ only in skew are equal.
			return Location == r.Location && Size == r.Size;
		}

		public override int GetHashCode()
		{
			// Skew takes no part in the hash, which keeps it consistent with Equals.
			return Location.GetHashCode() ^ Size.GetHashCode();
		}

		public override string ToString()
		{
			// Location and Size format themselves with invariant culture, so the whole text is
			// culture-independent.
			return string.Format(CultureInfo.InvariantCulture, "[Location={0}, Size={1}]", Location, Size);
		}

		#endregion Overrides
	}
}
