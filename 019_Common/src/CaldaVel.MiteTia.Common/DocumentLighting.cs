using System;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Represents a collection of settings detailing document lighting.
    /// </summary>
    /// <remarks>The DocumentLighting type is serializable.</remarks>
    [Serializable]
    public class DocumentLighting : IConfigurable, ICloneable
    {
        /// <summary>
        /// Defines the lighting spectrums that can be used.
        /// </summary>
        [Flags]
        public enum LightSpectrum
        {
            // Alias members are placed so that ToString() keeps printing the original member names.
            /// <summary>
            /// No lighting.
            /// </summary>
            None = 0x00,

            /// <summary>
            /// Same as <see cref="NearInfrared"/>.
            /// </summary>
            IR = NearInfrared,

            /// <summary>
            /// Same as <see cref="NearInfrared"/>.
            /// </summary>
            Infrared = NearInfrared,

            /// <summary>
            /// Same as <see cref="NearInfrared"/>.
            /// </summary>
            InfraRed = NearInfrared,

            /// <summary>
            /// Same as <see cref="NearInfrared"/>.
            /// </summary>
            InfraredLow = NearInfrared,

            /// <summary>
            /// Near Infra-red.
            /// </summary>
            NearInfrared = 0x01,

            /// <summary>
            /// Same as <see cref="White"/>.
            /// </summary>
            Visible = White,

            /// <summary>
            /// Same as <see cref="White"/>.
            /// </summary>
            WhiteDual = White,

            /// <summary>
            /// Same as <see cref="White"/>.
            /// </summary>
            WhiteMono = White,

            /// <summary>
            /// White light.
            /// </summary>
            White = 0x02,

            /// <summary>
            /// Same as <see cref="UltravioletA"/>.
            /// </summary>
            UV = UltravioletA,

            /// <summary>
            /// Same as <see cref="UltravioletA"/>.
            /// </summary>
            Ultraviolet = UltravioletA,

            /// <summary>
            /// Same as <see cref="UltravioletA"/>.
            /// </summary>
            UVA = UltravioletA,

            /// <summary>
            /// Ultra-Violet A.
            /// </summary>
            UltravioletA = 0x04,

            /// <summary>
            /// Ultra-Violet B.
            /// </summary>
            UltravioletB = 0x08,

            /// <summary>
            /// Ultra-Violet C.
            /// </summary>
            UltravioletC = 0x10,

            /// <summary>
            /// The full ultra-violet range.
            /// </summary>
            UVFull = UltravioletA | UltravioletB | UltravioletC
        }

        /// <summary>
        /// Defines the options for axis's the lighting can be aligned with.
        /// </summary>
        public enum LightAxis
        {
            // Alias members are placed so that ToString() keeps printing the original member names.
            // Not [Flags]: Mono prints every zero-valued alias when it formats a flags value.
            /// <summary>
            /// Same as <see cref="Default"/>.
            /// </summary>
            None = Default,

            /// <summary>
            /// Same as <see cref="Default"/>.
            /// </summary>
            Normal = Default,

            /// <summary>
            /// Same as <see cref="Default"/>.
            /// </summary>
            FrontLighting = Default,

            /// <summary>
            /// Use the default axis for the device.
            /// </summary>
            Default = 0x00,

            /// <summary>
            /// Same as <see cref="Default"/>.
            /// </summary>
            Reflected = Default,

            /// <summary>
            /// Same as <see cref="Default"/>.
            /// </summary>
            Reflective = Default,

            /// <summary>
            /// Diffuse lighting (not the default axis: the TWAIN reader refuses it).
            /// </summary>
            Diffuse = 0x40,

            /// <summary>
            /// X axis.
            /// </summary>
            X = 0x01,

            /// <summary>
            /// Y axis.
            /// </summary>
            Y = 0x02,

            /// <summary>
            /// Both X and Y axis.
            /// </summary>
            Both = X | Y,

            /// <summary>
            /// Same as <see cref="Default"/>: the one axis of the readers that light the document from above (full page scanners, cameras).
            /// </summary>
            Vertical = Default,

            /// <summary>
            /// Coaxial.
            /// </summary>
            Coaxial = 0x04,

            /// <summary>
            /// Custom Angle.
            /// </summary>
            CustomAngle = 0x08,

            /// <summary>
            /// Light transmitted through the document.
            /// </summary>
            Transmitted = 0x10,

            /// <summary>
            /// Contoured (form) lighting.
            /// </summary>
            Form = 0x20
        }

        /// <summary>
        /// These are the keys in the configuration node; renaming one stops previously saved
        /// settings from loading.
        /// </summary>
        private const string spectrumTag = "spectrum";
        private const string axisTag = "axis";
        private const string primaryAngleTag = "primaryAngle";
        private const string secondaryAngleTag = "secondaryAngle";
        private const string primaryAngleIntensityTag = "primaryAngleIntensity";
        private const string secondaryAngleIntensityTag = "secondaryAngleIntensity";
        private const string elevationAngleTag = "elevationAngle";

        /// <summary>
        /// SaveConfigData omits intensities and elevation equal to these values, and LoadConfigData
        /// falls back to them when a key is absent.
        /// </summary>
        private const LightSpectrum defaultSpectrum = LightSpectrum.None;
        private const LightAxis defaultAxis = LightAxis.Default;
        private const int defaultPrimaryAngle = 0;
        private const int defaultSecondaryAngle = 0;
        private const double defaultPrimaryAngleIntensity = 1;
        private const double defaultSecondaryAngleIntensity = 1;
        private const int defaultElevationAngle = 0;

        private LightSpectrum m_Spectrum;
        private LightAxis m_Axis;
        private int m_PrimaryAngle;
        private int m_SecondaryAngle;
        /// <summary>
        /// Intensities start at 1, matching the defaults, so a new instance prints no intensity
        /// part in ToString and saves no intensity keys.
        /// </summary>
        private double m_PrimaryAngleIntensity = 1;
        private double m_SecondaryAngleIntensity = 1;
        private int m_ElevationAngle;

        /// <summary>
        /// Initializes a new instance of the <c>DocumentLighting</c> class.
        /// </summary>
        public DocumentLighting()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <c>DocumentLighting</c> class.
        /// </summary>
        /// <param name="spectrum">The lighting spectrum to use.</param>
        public DocumentLighting(LightSpectrum spectrum)
        {
            // Assigned directly, so the axis stays Default and both angles stay 0.
            this.m_Spectrum = spectrum;
        }

        /// <summary>
        /// Initializes a new instance of the <c>DocumentLighting</c> class.
        /// </summary>
        /// <param name="spectrum">The lighting spectrum to use.</param>
        /// <param name="axis">The axis to use.</param>
        public DocumentLighting(LightSpectrum spectrum, LightAxis axis)
        {
            this.m_Spectrum = spectrum;
            // Goes through the Axis setter so the preset angles for X, Y, Default and Coaxial are
            // applied.
            this.Axis = axis;
        }

        /// <summary>
        /// Initializes a new instance of the <c>DocumentLighting</c> class.
        /// </summary>
        /// <param name="spectrum">The lighting spectrum to use.</param>
        /// <param name="axis">The axis to use.</param>
        /// <param name="elevationAngle">The elevation angle to use.</param>
        public DocumentLighting(LightSpectrum spectrum, LightAxis axis, int elevationAngle)
        {
            this.m_Spectrum = spectrum;
            this.m_ElevationAngle = elevationAngle;
            this.Axis = axis;
        }

        /// <summary>
        /// Gets or sets the spectrum of lighting to use.
        /// </summary>
        public LightSpectrum Spectrum
        {
            get { return this.m_Spectrum; }
            set { this.m_Spectrum = value; }
        }

        /// <summary>
        /// Gets or sets the axis of lighting to use. 
        /// </summary>
        public LightAxis Axis
        {
            get { return this.m_Axis; }
            set
            {
                this.m_Axis = value;
                // Default (and its aliases such as Vertical, Normal and Reflected) and Coaxial
                // reset both angles to 0. X sets 90/270 and Y sets 0/180. Any other value,
                // including CustomAngle, Both, Diffuse and combined flags, keeps the previous
                // angles.
                switch (this.m_Axis)
                {
                    case LightAxis.Default:
                    case LightAxis.Coaxial:
                        this.m_PrimaryAngle = 0;
                        this.m_SecondaryAngle = 0;
                        break;

                    case LightAxis.X:
                        this.m_PrimaryAngle = 90;
                        this.m_SecondaryAngle = 270;
                        break;

                    case LightAxis.Y:
                        this.m_PrimaryAngle = 0;
                        this.m_SecondaryAngle = 180;
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets the primary angle to use to for lighting.
        /// </summary>
        /// <exception cref="CaldaVelException">Thrown when setting the primary angle and the axis setting is not set to CustomAngle.</exception>
        public int PrimaryAngle
        {
            get { return this.m_PrimaryAngle; }
            set
            {
                // Set Axis to CustomAngle before setting the angles. Setting Axis to X, Y, Default
                // or Coaxial afterwards overwrites them.
                if (this.m_Axis != LightAxis.CustomAngle)
                {
                    throw new CaldaVelException("Cannot set primary angle for DocumentLighting object when axis is \"{0}\"",
                        this.m_Axis);
                }

                this.m_PrimaryAngle = value;
            }
        }

        /// <summary>
        /// Gets or sets the secondary angle to use to for lighting.
        /// </summary>
        /// <exception cref="CaldaVelException">Thrown when setting the secondary angle and the axis setting is not set to CustomAngle.</exception>
        public int SecondaryAngle
        {
            get { return this.m_SecondaryAngle; }
            set
            {
                if (this.m_Axis != LightAxis.CustomAngle)
                {
                    throw new CaldaVelException("Cannot set secondary angle for DocumentLighting object when axis is \"{0}\"",
                        this.m_Axis);
                }

                this.m_SecondaryAngle = value;
            }
        }

        /// <summary>
        /// Gets or sets the intensity of the primary angle of lighting.
        /// </summary>
        public double PrimaryAngleIntensity
        {
            get { return this.m_PrimaryAngleIntensity; }
            set { this.m_PrimaryAngleIntensity = value; }
        }

        /// <summary>
        /// Gets or sets the intensity of the secondary angle of lighting.
        /// </summary>
        public double SecondaryAngleIntensity
        {
            get { return this.m_SecondaryAngleIntensity; }
            set { this.m_SecondaryAngleIntensity = value; }
        }

        /// <summary>
        /// Gets or sets the elevation angle to use for lighting.
        /// </summary>
        public int ElevationAngle
        {
            get { return this.m_ElevationAngle; }
            set { this.m_ElevationAngle = value; }
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Hashes the ToString text, so it agrees with Equals. Values that ToString leaves out,
            // such as angles for non-custom axes or everything but the spectrum on the default
            // axis, affect neither.
            return this.ToString().GetHashCode();
        }

        /// <inheritdoc />
        public override bool Equals(object o)
        {
            // Only a DocumentLighting instance can be equal; any other type or null gives false.
            return o != null && o is DocumentLighting && this.Equals((DocumentLighting)o);
        }

        /// <summary>
        /// Compares the lighting collection to another lighting collection.
        /// </summary>
        /// <param name="lighting">The lighting collection to compare.</param>
        /// <returns>True if the light is equal, false otherwise.</returns>
        public bool Equals(DocumentLighting lighting)
        {
            // Equality is textual. Two default-axis instances with the same spectrum are equal
            // even if their intensities or elevation differ.
            return this.ToString().Equals(lighting.ToString());
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // On the default axis only the spectrum is printed, e.g. "White".
            if (this.Axis == LightAxis.Default)
            {
                return this.Spectrum.ToString();
            }

            // Otherwise the form is Spectrum-Axis(angles)(intensities)[elevation]. For example,
            // White on CustomAngle 45/135 with intensities 0.5 and 1 and elevation 30 gives
            // "White-CustomAngle(45,135)(0.5,1)[30]". White on X with default intensities and no
            // elevation gives "White-X".
            string primaryAndSecondaryAngleString;
            if (this.Axis == LightAxis.CustomAngle)
            {
                primaryAndSecondaryAngleString = string.Format("({0},{1})", this.PrimaryAngle, this.SecondaryAngle);
            }
            else
            {
                primaryAndSecondaryAngleString = string.Empty;
            }

            string primaryAndSecondaryIntensityString;
            // Exact comparison with the default of 1. The pair is printed as soon as either
            // intensity differs.
            if (this.PrimaryAngleIntensity == 1 && this.SecondaryAngleIntensity == 1)
            {
                primaryAndSecondaryIntensityString = string.Empty;
            }
            else
            {
                primaryAndSecondaryIntensityString = string.Format("({0},{1})", this.PrimaryAngleIntensity,
                    this.SecondaryAngleIntensity);
            }

            string elevationString = this.ElevationAngle == 0 ? string.Empty : string.Format("[{0}]", this.ElevationAngle);

            return string.Format("{0}-{1}{2}{3}{4}", this.Spectrum.ToString(), this.Axis.ToString(),
                primaryAndSecondaryAngleString, primaryAndSecondaryIntensityString, elevationString);
        }

        /// <inheritdoc />
        public object Clone()
        {
            // Copies the fields directly instead of using the properties. This keeps custom angles
            // that the Axis setter would reset, and skips the CustomAngle check in the angle
            // setters.
            return new DocumentLighting()
            {
                m_Spectrum = this.m_Spectrum,
                m_Axis = this.m_Axis,
                m_PrimaryAngle = this.m_PrimaryAngle,
                m_SecondaryAngle = this.m_SecondaryAngle,
                m_PrimaryAngleIntensity = this.m_PrimaryAngleIntensity,
                m_SecondaryAngleIntensity = this.m_SecondaryAngleIntensity,
                m_ElevationAngle = this.m_ElevationAngle
            };
        }

        /// <inheritdoc />
        public void LoadConfigData(ConfigurationNode node)
        {
            // The axis must be set before the angles are read. For X and Y the setter assigns
            // preset angles, while for CustomAngle it leaves them for the reads below, which fall
            // back to 0.
            this.m_Spectrum = (LightSpectrum)node.GetEnum(spectrumTag, typeof(LightSpectrum));
            this.Axis = (LightAxis)node.GetEnum(axisTag, typeof(LightAxis));
            if (this.Axis == LightAxis.CustomAngle)
            {
                this.m_PrimaryAngle = node.GetInt32(primaryAngleTag, defaultPrimaryAngle);
                this.m_SecondaryAngle = node.GetInt32(secondaryAngleTag, defaultSecondaryAngle);
            }

            // Missing keys give the defaults, which pairs with SaveConfigData writing these keys
            // only when they differ from the defaults.
            this.m_PrimaryAngleIntensity = node.GetDouble(primaryAngleIntensityTag, defaultPrimaryAngleIntensity);
            this.m_SecondaryAngleIntensity = node.GetDouble(secondaryAngleIntensityTag, defaultSecondaryAngleIntensity);
            this.m_ElevationAngle = node.GetInt32(elevationAngleTag, defaultElevationAngle);
        }

        /// <inheritdoc />
        public void SaveConfigData(ConfigurationNode node)
        {
            node.AddValue(spectrumTag, this.m_Spectrum);
            node.AddValue(axisTag, this.m_Axis);
            // Angles are stored only for CustomAngle; for every other axis, loading derives them
            // again through the Axis setter.
            if (this.Axis == LightAxis.CustomAngle)
            {
                node.AddValue(primaryAngleTag, this.m_PrimaryAngle);
                node.AddValue(secondaryAngleTag, this.m_SecondaryAngle);
            }

            // Exact comparison, so a value of exactly 1 is not written and reads back as the
            // default 1.
            if (this.m_PrimaryAngleIntensity != defaultPrimaryAngleIntensity)
            {
                node.AddValue(primaryAngleIntensityTag, this.m_PrimaryAngleIntensity);
            }

            if (this.m_SecondaryAngleIntensity != defaultSecondaryAngleIntensity)
            {
                node.AddValue(secondaryAngleIntensityTag, this.m_SecondaryAngleIntensity);
            }

            if (this.m_ElevationAngle != defaultElevationAngle)
            {
                node.AddValue(elevationAngleTag, this.m_ElevationAngle);
            }
        }
    }
}
