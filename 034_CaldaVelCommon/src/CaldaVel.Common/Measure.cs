using System;
using System.Globalization;

namespace CaldaVel.Common
{
	/// <summary>
	/// Value object providing a generic way to describe a measurement
	/// within one unit system to another.
	/// </summary>
	/// <remarks>
	/// This value class is intended to support facilities such as printing and image manipulation
	/// which are present both in .NET and third party imaging software.
	/// 
	/// Methods for conversion between units are provided, but be careful of the
	/// inevitable conversion error.  Once a value has been converted from one unit of
	/// measure to another, some precision is lost.
	/// 
	/// The best way to use this class is to set a value using one of the
	/// set methods, and then obtain that value using the appropriate get
	/// method.
	/// </remarks>
	/// <seealso cref="PointM"/>
	/// <example>
	/// Representing an 8.5" x 11" document in millimeters using a default resolution
	/// of 75dpi with pixels as a common medium:
	/// <code>
	/// Measure width = new Measure(8.5f, Measure.MeasureUnit.Inches, 75, Measure.ResolutionUnit.DotsPerInch);
	/// Measure height = new Measure(11, Measure.MeasureUnit.Inches, 75, Measure.ResolutionUnit.DotsPerInch);
	/// 
	/// // Size
	/// Size pageSize = new Size();
	/// pageSize.Width = width.Pixels;
	/// pageSize.Height = height.Pixels;
	/// 
	/// RectangleF printableArea = new RectangleF();
	/// printableArea.X = width.Millimeters;
	/// printableArea.Y = height.Millimeters;
	/// </code>
	/// </example>
	/// <example>
	/// Creating a measure with pixel units:
	/// <code>
	/// Measure width = new Measure(800, Measure.MeasureUnit.Pixels, 96, Measure.ResolutionUnit.DotsPerInch);
	///
	/// // 8.3 inches Wide (800 pixels at 96dpi)
	/// float sizeInInches = width.Inches;
	/// </code>
	/// </example>
	public struct Measure
	{
		/// <summary>
		/// The 75 dpi resolution is non-zero, so setting pixels on a copy of Empty does not throw.
		/// </summary>
		public static readonly Measure Empty = new Measure(0, MeasureUnit.Millimeters, 75, ResolutionUnit.DotsPerInch);


		#region Data Members

		private float m_Inches;
		private float m_Millimeters;
		private int m_Pixels;

		/// <summary>
		/// For example, 96 dpi is stored as 96 / 25.4 ≈ 3.78 dots per millimeter.
		/// </summary>
		private float m_Resolution;		// in dots per millimeter internally

		private const float InchesToMillimetersFactor = 25.4f;

		#endregion Data Members


		#region Constructor

		/// <summary>
		/// Constructs a new measure value.
		/// </summary>
		/// <param name="measure">The measured value.</param>
		/// <param name="measureUnit">The units in which the measured value is defined.</param>
		/// <param name="resolution">The resolution value.</param>
		/// <param name="resolutionUnit">The units in which the resolution value is defined.</param>
		public Measure(float measure, MeasureUnit measureUnit, float resolution, ResolutionUnit resolutionUnit)
		{
			// A struct constructor must assign every field before it can call an instance method
			// such as Set, so all fields are copied from Empty first. While Empty itself is being
			// built, it still holds all-zero fields.
			this = Empty;
			// Set stores the resolution before the measure, so the pixel count is computed with
			// the new resolution.
			Set(measure, measureUnit, resolution, resolutionUnit);
		}

		#endregion Constructor


		#region Public Properties

		/// <summary>
		/// Indicates whether this measurement represents an empty value (0).
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				// Inches are not checked because they are always derived from millimeters here.
				return (m_Pixels == 0 && m_Millimeters == 0);
			}
		}

		/// <summary>
		/// Returns the value in units of inches.
		/// </summary>
		public float Inches
		{
			get { return m_Inches; }
			set
			{
				SetMeasure(value, MeasureUnit.Inches);
			}
		}


		/// <summary>
		/// Returns the value in units of millimeters.
		/// </summary>
		public float Millimeters
		{
			get { return m_Millimeters; }
			set
			{
				SetMeasure(value, MeasureUnit.Millimeters);
			}
		}

		/// <summary>
		/// Returns the value in units of pixels.
		/// </summary>
		public int Pixels
		{
			get { return m_Pixels; }
			set
			{
				SetMeasure(value, MeasureUnit.Pixels);
			}
		}


		#endregion Public Properties


		#region Methods
		/// <summary>
		/// Returns the resolution value in the specified unit type.
		/// </summary>
		/// <param name="resolutionUnit">Units in which to express the resolution value.</param>
		/// <returns>The resolution value, expressed in the requested unit.</returns>
		public float GetResolution(ResolutionUnit resolutionUnit)
		{
			float resolution = 0;
			switch(resolutionUnit)
			{
				case ResolutionUnit.DotsPerInch:
					// Converting back multiplies by 25.4, so a dpi value may not round-trip
					// exactly in float.
					resolution = m_Resolution * InchesToMillimetersFactor;
					break;
				case ResolutionUnit.DotsPerMillimeter:
					resolution = m_Resolution;
					break;
				case ResolutionUnit.Pixels:
					// An enum value not listed in this switch falls through and returns 0.
					throw new CaldaVelException("Getting resolution value in Pixels units is not supported");
			}

			return resolution;
		}

		/// <summary>
		/// Sets the resolution value using the specified unit type.
		/// </summary>
		/// <param name="resolution">The resolution value.</param>
		/// <param name="resolutionUnit">The units in which the resolution value is defined.</param>
		public void SetResolution(float resolution, ResolutionUnit resolutionUnit)
		{
			// Only the resolution changes here. The stored pixel count keeps its old value until a
			// measure is set again. With the Pixels unit, the current millimeters serve as the
			// span.
			SetResolution(resolution, resolutionUnit, m_Millimeters);
		}

		/// <summary>
		/// Sets the measured value, performing and necessary conversion assuming the current resolution.
		/// </summary>
		/// <param name="measure">The measured value.</param>
		/// <param name="measureUnit">The units in which the measured value is defined.</param>
		public void SetMeasure(float measure, MeasureUnit measureUnit)
		{
			switch(measureUnit)
			{
				case MeasureUnit.Inches:
					m_Inches = measure;
					m_Millimeters = m_Inches * InchesToMillimetersFactor;
					// Adding 0.5 before truncating rounds non-negative values to the nearest
					// pixel. For example, 11 in at 75 dpi is 279.4 mm × 2.953 ≈ 825 pixels.
					m_Pixels = (int)(m_Millimeters * m_Resolution + 0.5f);
					break;
				case MeasureUnit.Millimeters:
					m_Millimeters = measure;
					m_Inches = m_Millimeters / InchesToMillimetersFactor;
					m_Pixels = (int)(m_Millimeters * m_Resolution + 0.5f);
					break;
				case MeasureUnit.Pixels:
					// Float division by zero yields infinity rather than throwing, so this check
					// turns a missing resolution into an error.
					if (m_Resolution == 0)
					{
						throw new CaldaVelException("Cannot set measure in pixels when resolution has not been set (divide by zero)");
					}
					// The cast truncates toward zero, so 12.9 becomes 12 pixels. Millimeters and
					// inches are then derived from the truncated count.
					m_Pixels = (int)measure;
					// For example, 800 pixels at 96 dpi gives 800 / 3.7795 ≈ 211.67 mm, or about
					// 8.33 inches.
					m_Millimeters = m_Pixels / m_Resolution;
					m_Inches = m_Millimeters / InchesToMillimetersFactor;
					break;
			}
		}

		/// <summary>
		/// Sets the measured value and resolution values, performing any necessary conversion.
		/// </summary>
		/// <param name="measure">The measured value.</param>
		/// <param name="measureUnit">The units in which the measured value is defined.</param>
		/// <param name="resolution">The resolution value.</param>
		/// <param name="resolutionUnit">The units in which the resolution value is defined.</param>
		/// <remarks>
		/// This method should be used whenever possible to set both values.  This will ensure highest precission,
		/// because all measured units are derived when both values are set simultaneously.
		/// 
		/// In contrast, using the <see cref="SetMeasure(float, Measure.MeasureUnit)"/> and <see cref="SetResolution(float, ResolutionUnit)"/>
		/// will produce conversion results based on the previous values.
		/// </remarks>
		public void Set(float measure, MeasureUnit measureUnit, float resolution, ResolutionUnit resolutionUnit)
		{
			// Default millimeters
			float millimeters = 0;

			// Measure in Pixels, convert to millimeters
			if (resolutionUnit == ResolutionUnit.Pixels)
			{
				// When the measure itself is in Pixels, millimeters stays 0, so the Pixels
				// resolution unit throws in SetResolution.
				switch(measureUnit)
				{
					case MeasureUnit.Inches:
						millimeters = measure * InchesToMillimetersFactor;
						break;
					case MeasureUnit.Millimeters:
						millimeters = measure;
						break;
				}
			}

			// Set Resolution
			SetResolution(resolution, resolutionUnit, millimeters);

			// Set Measure
			SetMeasure(measure, measureUnit);
		}

		#endregion Methods


		#region Overloaded Operators

		/// <summary>
		/// Identity operator.
		/// </summary>
		/// <param name="m1">The left hand measuremnet.</param>
		/// <param name="m2">The right hand measurement.</param>
		/// <returns></returns>
		public static bool operator ==(Measure m1, Measure m2)
		{
			return m1.Equals(m2);
		}

		/// <summary>
		/// Non-identity operator.
		/// </summary>
		/// <param name="m1">The left hand measuremnet.</param>
		/// <param name="m2">The right hand measurement.</param>
		/// <returns></returns>
		public static bool operator !=(Measure m1, Measure m2)
		{
			return !(m1.Equals(m2));
		}

		/// <summary>
		/// Addition operator.
		/// </summary>
		/// <param name="m1">The left hand measuremnet.</param>
		/// <param name="m2">The right hand measurement.</param>
		/// <returns></returns>
		public static Measure operator +(Measure m1, Measure m2)
		{
			Measure m = m1;
			// The sum keeps m1's resolution and adds m2's millimeters whatever m2's resolution is.
			// Pixels are recomputed at m1's resolution.
			m.Millimeters = m1.Millimeters + m2.Millimeters;
			return m;
		}

		/// <summary>
		/// Subtraction operator.
		/// </summary>
		/// <param name="m1">The left hand measuremnet.</param>
		/// <param name="m2">The right hand measurement.</param>
		/// <returns></returns>
		public static Measure operator -(Measure m1, Measure m2)
		{
			Measure m = m1;
			m.Millimeters = m1.Millimeters - m2.Millimeters;
			return m;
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
			return ((o != null) && (o is Measure) && Equals((Measure)o));
		}

		/// <summary>
		/// Identity comparison against another Measure.
		/// </summary>
		/// <param name="m">The measure to compare against.</param>
		/// <returns></returns>
		public bool Equals(Measure m)
		{
			// Both values are compared with exact float equality. Inches and pixels are not
			// compared.
			if (Millimeters == m.Millimeters && GetResolution(ResolutionUnit.DotsPerMillimeter) == m.GetResolution(ResolutionUnit.DotsPerMillimeter))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Provides the hash code for an Measure.
		/// </summary>
		/// <returns>The hash code.</returns>
		public override int GetHashCode()
		{
			// The hash uses the same two fields that Equals compares.
			return m_Millimeters.GetHashCode() ^ m_Resolution.GetHashCode();
		}

		/// <summary>
		/// Overrides the ToString method to give a more meaningful value.
		/// </summary>
		/// <returns>The meaningful string representation.</returns>
		public override string ToString()
		{
			// The invariant culture keeps the decimal separator as '.' on every locale.
			return string.Format(CultureInfo.InvariantCulture,
				"[{0} mm, {1} pixels, {2} dpmm]",
				this.m_Millimeters, this.m_Pixels, this.m_Resolution);
		}

		#endregion Overrides


		#region Helpers

		/// <summary>
		/// Sets the resolution value.
		/// </summary>
		/// <param name="resolution">The resolution value.</param>
		/// <param name="resolutionUnit">The unit of the resolution value.</param>
		/// <param name="millimeters">The millimeter value used to calculate the resolution when that resolution is in terms of pixels.
		///   This value need not be supplied when resolutionUnit is not ResolutionUnits.Pixels
		/// </param>
		private void SetResolution(float resolution, ResolutionUnit resolutionUnit, float millimeters)
		{
			switch(resolutionUnit)
			{
				case ResolutionUnit.DotsPerInch:
					m_Resolution = resolution / InchesToMillimetersFactor;
					break;
				case ResolutionUnit.DotsPerMillimeter:
					m_Resolution = resolution;
					break;
				case ResolutionUnit.Pixels:
					// With this unit, the resolution is the pixel count across the whole measure.
					// For example, 850 pixels over 215.9 mm ≈ 3.94 dpmm, which is 100 dpi.
					if (millimeters == 0)
					{
						throw new CaldaVelException("Cannot set resolution in pixels when measure value is zero (divide by zero)");
					}
					m_Resolution = resolution / millimeters;
					break;
			}
		}

		#endregion Helpers


		#region Enums

		/// <summary>
		/// Available unit types for measurement values.
		/// </summary>
		public enum MeasureUnit
		{
			Inches = 0,
			Millimeters = 1,
			Pixels = 2,

			// Names used by other parts for the same units
			Inch = Inches,
			Millimeter = Millimeters,
			millimeter = Millimeters,
		}

		/// <summary>
		/// Available unit types for resolution values.
		/// </summary>
		public enum ResolutionUnit
		{
			DotsPerInch = 0,
			DotsPerMillimeter = 1,
			Pixels = 2,

			// Names used by other parts for dots per inch (each caller passes a bitmap's dpi with them)
			dpi = DotsPerInch,
			DotPerInch = DotsPerInch,
			Inch = DotsPerInch,
			PixelPerInch = DotsPerInch,
			PixelsPerInch = DotsPerInch,
			Pixel = DotsPerInch,
			Metric = DotsPerInch,
		}

		#endregion Enums

	}
}
