/*
 * Holds one color-difference check: a description, a low and a high percent limit, and a nested
 * CIE76ColorDifferenceInfo, all filled from a settings collection and changeable through the
 * properties. Clone builds the copy through the private constructor and clones the nested info
 * instead of copying its reference.
 */
using System;

using CaldaVel.Common;
using CaldaVel.MiteTia.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// A CIE76 color difference feature with low and high percentage limits.
    /// </summary>
    internal sealed class CIE76ColorDifferenceFeature : ICloneable
    {
        private int m_LowPercent;
        private int m_HighPercent;
        private string m_Description = "";
        private CIE76ColorDifferenceInfo m_ClrDifInfo = new CIE76ColorDifferenceInfo();

        /// <summary>
        /// Used only by Clone, which sets every field through the properties; the field
        /// initializers still run first.
        /// </summary>
        private CIE76ColorDifferenceFeature()
        {
        }

        public CIE76ColorDifferenceFeature(ISettingCollection settings)
        {
            // With null settings the object keeps its initial values: an empty description, both
            // limits 0 and a default-constructed info.
            if (settings != null)
            {
                // Each Get passes the field's initial value as its second argument, used as the
                // default for that key.
                m_Description = settings.Get<string>("description", m_Description);
                m_LowPercent = settings.Get<int>("lowPercent", m_LowPercent);
                m_HighPercent = settings.Get<int>("highPercent", m_HighPercent);
                // The colorDifference lookup has no default argument; whatever Get returns goes
                // straight to the info constructor.
                m_ClrDifInfo = new CIE76ColorDifferenceInfo(settings.Get<ISettingCollection>("colorDifference"));
            }
        }

        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }

        public int LowPercent
        {
            get { return m_LowPercent; }
            set { m_LowPercent = value; }
        }

        public int HighPercent
        {
            get { return m_HighPercent; }
            set { m_HighPercent = value; }
        }

        public CIE76ColorDifferenceInfo ClrDifInfo
        {
            get { return m_ClrDifInfo; }
            set { m_ClrDifInfo = value; }
        }

        public object Clone()
        {
            return new CIE76ColorDifferenceFeature()
            {
                Description = (string)this.Description.Clone(),
                LowPercent = this.LowPercent,
                HighPercent = this.HighPercent,
                ClrDifInfo = (CIE76ColorDifferenceInfo)this.ClrDifInfo.Clone()
            };
        }

        public override string ToString()
        {
            return m_Description;
        }
    } // End of class CIE76ColorDifferenceFeature
} // End of namespace CaldaVel.MiteTia.Platform.Engine
