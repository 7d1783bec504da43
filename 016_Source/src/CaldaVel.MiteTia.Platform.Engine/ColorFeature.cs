/*
 * Describes one band of the 0–255 hue range, with low and high threshold percents, all read from
 * settings. ContainsHue and GetPixelCount both treat a LowHue above HighHue as a band that wraps
 * past 255 back to 0, and both include both ends. ColorCheck.Analyze sums a feature's band from
 * the hue histogram with GetPixelCount and turns that count into a percentage of the total pixels.
 */
using System;

using CaldaVel.Common;
using CaldaVel.MiteTia.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.MiteTia.Platform.Engine
{
	/// <summary>
	/// A hue band with low and high threshold percentages, loaded from settings.
	/// </summary>
	internal sealed class ColorFeature
	{
        /// <summary>
        /// Both threshold percents default to 0, and ColorCheck.Analyze skips a feature whose two
        /// percents are both 0.
        /// </summary>
        private int    m_LowThresholdPercent = 0;
        private int    m_HighThresholdPercent = 0;
        private int    m_LowHue = 0;
        private int    m_HighHue = 0;
        private string m_Description = String.Empty;

        public ColorFeature(ISettingCollection settings)
        {
            // With null settings every value stays 0, so the band covers hue 0 alone.
            if (settings != null)
            {
                m_Description = settings.Get<string>("description", m_Description);
                m_LowHue = settings.Get<int>("lowHue", m_LowHue);
                m_HighHue = settings.Get<int>("highHue", m_HighHue);
                m_LowThresholdPercent = settings.Get<int>("lowThresholdPercent", m_LowThresholdPercent);
                m_HighThresholdPercent = settings.Get<int>("highThresholdPercent", m_HighThresholdPercent);
            }
        }

        public bool ContainsHue(int hue)
        {
            // Example with LowHue 235 and HighHue 21: hue 240 and hue 10 are inside, hue 100 is
            // not.
            if (m_LowHue <= m_HighHue)
            {
                return ((hue >= m_LowHue) && (hue <= m_HighHue));
            }
            else
            {
                // The hue band is wrapped at the 0-256 boundry.
                return ((hue >= m_LowHue) || (hue <= m_HighHue));
            }
        }

        /// <summary>
        /// A wrapped band needs a histogram of at least 256 bins; otherwise it needs at least
        /// HighHue + 1. Example: LowHue 250 and HighHue 5 sum bins 250–255 and 0–5, twelve bins in
        /// all.
        /// </summary>
        public int GetPixelCount(int[] histogram)
        {
            int pixelSum = 0;

            if (m_LowHue <= m_HighHue)
            {
                for (int i = m_LowHue; i <= m_HighHue; i++)
                {
                    pixelSum += histogram[i];
                }
            }
            else
            {
                for (int i = m_LowHue; i < 256; i++)
                {
                    pixelSum += histogram[i];
                }

                // Bin 0 is added as it stands, because the ColorCheck.Execute overload that builds
                // this histogram has already removed the rejected pixels from bin 0.
                for (int i = 0; i <= m_HighHue; i++)
                {
                    pixelSum += histogram[i];
                }
            }

            return pixelSum;
        }

		public string Description
		{
			get{return(this.m_Description);}
		}

		public int LowThresholdPercent
		{
			get{return(this.m_LowThresholdPercent);}
		}

		public int HighThresholdPercent
		{
			get{return(this.m_HighThresholdPercent);}
		}

		public int LowHue
		{
			get{return(this.m_LowHue);}
		}

		public int HighHue
		{
			get{return(this.m_HighHue);}
		}
	}
}
