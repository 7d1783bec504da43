using System.Drawing;
using System.Globalization;

namespace CaldaVel.Common
{
	/// <summary>
	/// Value object providing a generic size object based on <see cref="Measure"/> values.
	/// </summary>
	/// <remarks>
	/// The sibling of <see cref="PointM"/>: the <see cref="Width"/> and <see cref="Height"/> Measure properties
	/// and the Inches, Millimeters and Pixels properties convert between measurement units.
	/// </remarks>
	/// <seealso cref="Measure"/>
	/// <seealso cref="RectangleM"/>
	public struct SizeM
	{
		/// <summary>
		/// Both dimensions are Measure.Empty, so IsEmpty is true for this value.
		/// </summary>
		public static readonly SizeM Empty = new SizeM(Measure.Empty, Measure.Empty);

		#region Data Members

		/// <summary>
		/// Each dimension is a separate Measure with its own unit and resolution.
		/// </summary>
		private Measure m_Width;
		private Measure m_Height;

		#endregion Data Members


		#region Constructors

		/// <summary>
		/// Creates a SizeM from the supplied width and height values.
		/// </summary>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		public SizeM(Measure width, Measure height)
		{
			m_Width = width;
			m_Height = height;
		}

		/// <summary>
		/// Creates a SizeM from the supplied <see cref="SizeF">Size float</see> value.
		/// </summary>
		/// <param name="size">The Size value to use when creating the SizeM.</param>
		/// <param name="measureUnit">The Measure Unit the size values are in.</param>
		/// <param name="resolution">The resolution value to use.</param>
		/// <param name="resolutionUnit">The unit type of the resolution value.</param>
		public SizeM(SizeF size, Measure.MeasureUnit measureUnit, float resolution, Measure.ResolutionUnit resolutionUnit)
		{
			// Both dimensions get the same unit and resolution.
			m_Width = new Measure(size.Width, measureUnit, resolution, resolutionUnit);
			m_Height = new Measure(size.Height, measureUnit, resolution, resolutionUnit);
		}

		/// <summary>
		/// Creates a SizeM from the supplied <see cref="Size">Size</see> value in pixels.
		/// </summary>
		/// <param name="size">The Size value to use when creating the SizeM.</param>
		/// <param name="resolution">The resolution value to use.</param>
		/// <param name="resolutionUnit">The unit type of the resolution value.</param>
		public SizeM(Size size, float resolution, Measure.ResolutionUnit resolutionUnit)
		{
			// Integer sizes are always taken as pixels. The resolution lets Inches and Millimeters
			// be derived.
			m_Width = new Measure(size.Width, Measure.MeasureUnit.Pixels, resolution, resolutionUnit);
			m_Height = new Measure(size.Height, Measure.MeasureUnit.Pixels, resolution, resolutionUnit);
		}

		#endregion Constructors


		#region Public Properties

		/// <summary>
		/// Indicates whether this size represents an empty value (0).
		/// </summary>
		public bool IsEmpty
		{
			// Empty only when both dimensions are empty. A 0 x 5 mm size is not empty.
			get { return (m_Width.IsEmpty && m_Height.IsEmpty); }
		}

		/// <summary>
		/// The width.
		/// </summary>
		public Measure Width
		{
			get { return m_Width; }
			set { m_Width = value; }
		}

		/// <summary>
		/// The height.
		/// </summary>
		public Measure Height
		{
			get { return m_Height; }
			set { m_Height = value; }
		}

		/// <summary>
		/// The SizeF representation of the size in inches.
		/// </summary>
		public SizeF Inches
		{
			get { return new SizeF(m_Width.Inches, m_Height.Inches); }
			set
			{
				m_Width.Inches = value.Width;
				m_Height.Inches = value.Height;
			}
		}

		/// <summary>
		/// The SizeF representation of the size in millimeters.
		/// </summary>
		public SizeF Millimeters
		{
			get { return new SizeF(m_Width.Millimeters, m_Height.Millimeters); }
			set
			{
				m_Width.Millimeters = value.Width;
				m_Height.Millimeters = value.Height;
			}
		}

		/// <summary>
		/// The Size representation of the size in pixels.
		/// </summary>
		public Size Pixels
		{
			// Measure.Pixels is an integer, so fractions of a pixel are lost on a round trip.
			get { return new Size(m_Width.Pixels, m_Height.Pixels); }
			set
			{
				m_Width.Pixels = value.Width;
				m_Height.Pixels = value.Height;
			}
		}

		#endregion Public Properties


		#region Overloaded Operators

		public static bool operator ==(SizeM sz1, SizeM sz2)
		{
			return sz1.Equals(sz2);
		}

		public static bool operator !=(SizeM sz1, SizeM sz2)
		{
			return !(sz1.Equals(sz2));
		}

		public static SizeM operator +(SizeM sz1, SizeM sz2)
		{
			// Adds dimension by dimension with Measure's + operator. The operands are copies, so
			// the callers' values do not change.
			SizeM sz = sz1;
			sz.Width += sz2.Width;
			sz.Height += sz2.Height;
			return sz;
		}

		public static SizeM operator -(SizeM sz1, SizeM sz2)
		{
			// Subtracts dimension by dimension. No check keeps the result from going negative.
			SizeM sz = sz1;
			sz.Width -= sz2.Width;
			sz.Height -= sz2.Height;
			return sz;
		}

		#endregion Overloaded Operators


		#region Overrides

		public override bool Equals(object o)
		{
			return ((o != null) && (o is SizeM) && Equals((SizeM)o));
		}

		public bool Equals(SizeM s)
		{
			// Width and height must both match under Measure's ==.
			return Width == s.Width && Height == s.Height;
		}

		public override int GetHashCode()
		{
			// XOR of the two hashes. A 2 x 3 size and a 3 x 2 size hash the same, but they do not
			// compare equal.
			return Width.GetHashCode() ^ Height.GetHashCode();
		}

		public override string ToString()
		{
			// Invariant culture gives the same text on every machine.
			return string.Format(CultureInfo.InvariantCulture,
				"[(Width={0},Height={1}) mm, (Width={2},Height={3}) pixels]",
				new object[] {Width.Millimeters, Height.Millimeters, Width.Pixels, Height.Pixels});
		}

		#endregion Overrides
	}
}
