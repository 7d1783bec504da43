using System;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Provides a collection of settings for document capture.
    /// </summary>
    /// <remarks>The DocumentCaptureSettings type is serializable.</remarks>
    [Serializable]
    public class DocumentCaptureSettings : IConfigurable, ICloneable
    {
        /// <summary>
        /// Defines the requirement of the documents resolution.
        /// </summary>
        public enum ResolutionRequirement
        {
            /// <summary>
            /// Use the maximum resolution supported by the document reader device.
            /// </summary>
            Device,

            /// <summary>
            /// Use the specified minimal resolution.
            /// </summary>
            Minimum
        }

        /// <summary>
        /// These tags are the configuration keys; renaming one stops saved values from loading, and
        /// those fields fall back to defaults.
        /// </summary>
        private const string resolutionRequiredTag = "resolutionRequired";
        private const string minimumResolutionTag = "minimumResolution";
        private const string gammaAdjustmentTag = "gammaAdjustment";
        private const string brightnessAdjustmentTag = "brightnessAdjustment";

        /// <summary>
        /// SaveConfigData omits values equal to these defaults, so changing a default also changes
        /// what earlier saved configurations mean.
        /// </summary>
        private const ResolutionRequirement defaultResolutionRequired = ResolutionRequirement.Device;
        private const int defaultMinimumResolution = 0;
        private const double defaultGammaAdjustment = 1;
        private const double defaultBrightnessAdjustment = 1;

        /// <summary>
        /// These two rely on field defaults, Device as the first enum member and 0, which match
        /// their defaults; gamma and brightness need explicit initializers because a field default
        /// of 0 would differ from 1.
        /// </summary>
        private ResolutionRequirement m_ResolutionRequired;
        private int m_MinimumResolution;
        private double m_GammaAdjustment = defaultGammaAdjustment;
        private double m_BrightnessAdjustment = defaultBrightnessAdjustment;

        /// <summary>
        /// Initializes a new instance of the <c>DocumentCaptureSettings</c> class.
        /// </summary>
        public DocumentCaptureSettings()
        {
        }

        /// <summary>
        /// Gets or sets the requirement for the resolution the documents in images must have.
        /// </summary>
        public ResolutionRequirement ResolutionRequired
        {
            get { return this.m_ResolutionRequired; }
            set { this.m_ResolutionRequired = value; }
        }

        /// <summary>
        /// Gets or sets the minimum resolution the documents in images must have.
        /// </summary>
        public int MinimumResolution
        {
            get { return this.m_MinimumResolution; }
            set { this.m_MinimumResolution = value; }
        }

        /// <summary>
        /// Gets or sets the gamma adjustment value to apply to images.
        /// </summary>
        public double GammaAdjustment
        {
            get { return this.m_GammaAdjustment; }
            set { this.m_GammaAdjustment = value; }
        }

        /// <summary>
        /// Gets or sets the brightness adjustment value to apply to images.
        /// </summary>
        public double BrightnessAdjustment
        {
            get { return this.m_BrightnessAdjustment; }
            set { this.m_BrightnessAdjustment = value; }
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Equal settings format to the same text, so the hash stays consistent with Equals
            // over the same four fields.
            return this.ToString().GetHashCode();
        }

        /// <inheritdoc />
        public override bool Equals(object o)
        {
            return o != null && o is DocumentCaptureSettings && this.Equals((DocumentCaptureSettings)o);
        }

        /// <summary>
        /// Compares the object to another document capture settings object.
        /// </summary>
        /// <param name="settings">The document capture settings object to compare equality to.</param>
        /// <returns>True if the objects are equal, false otherwise.</returns>
        public bool Equals(DocumentCaptureSettings settings)
        {
            // Doubles are compared exactly, so values that differ only by rounding are unequal.
            if (settings != null &&
                this.ResolutionRequired == settings.ResolutionRequired &&
                this.MinimumResolution == settings.MinimumResolution &&
                this.GammaAdjustment == settings.GammaAdjustment &&
                this.BrightnessAdjustment == settings.BrightnessAdjustment)
            {
                return true;
            }

            return false;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Default settings give "Device-0-G1-B1"; doubles use the current culture, so 1.5 may
            // print as 1,5.
            return string.Format("{0}-{1}-G{2}-B{3}", this.ResolutionRequired, this.MinimumResolution, this.GammaAdjustment, this.BrightnessAdjustment);
        }

        /// <inheritdoc />
        public object Clone()
        {
            // All four fields are value types, so this copy shares nothing with the source.
            return new DocumentCaptureSettings()
            {
                ResolutionRequired = this.ResolutionRequired,
                MinimumResolution = this.MinimumResolution,
                GammaAdjustment = this.GammaAdjustment,
                BrightnessAdjustment = this.BrightnessAdjustment
            };
        }

        /// <inheritdoc />
        public void LoadConfigData(ConfigurationNode node)
        {
            // Every field is overwritten, and a missing key resets that field to its default
            // rather than keeping the current value.
            this.m_ResolutionRequired = (ResolutionRequirement)node.GetEnum(resolutionRequiredTag, typeof(ResolutionRequirement), defaultResolutionRequired);
            this.m_MinimumResolution = node.GetInt32(minimumResolutionTag, defaultMinimumResolution);
            this.m_GammaAdjustment = node.GetDouble(gammaAdjustmentTag, defaultGammaAdjustment);
            this.m_BrightnessAdjustment = node.GetDouble(brightnessAdjustmentTag, defaultBrightnessAdjustment);
        }

        /// <inheritdoc />
        public void SaveConfigData(ConfigurationNode node)
        {
            // The resolution requirement is always written; the others only when they differ from
            // their defaults, which loading restores.
            node.AddValue(resolutionRequiredTag, this.m_ResolutionRequired);
            if (this.m_MinimumResolution != defaultMinimumResolution)
            {
                node.AddValue(minimumResolutionTag, this.m_MinimumResolution);
            }

            if (this.m_GammaAdjustment != defaultGammaAdjustment)
            {
                node.AddValue(gammaAdjustmentTag, this.m_GammaAdjustment);
            }

            if (this.m_BrightnessAdjustment != defaultBrightnessAdjustment)
            {
                node.AddValue(brightnessAdjustmentTag, this.m_BrightnessAdjustment);
            }
        }
    }
}
