using System;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Represents a mapping of ocr result status to confidence values.
    /// </summary>
    public class ResultMap
    {
        private float m_LowThreshold;
        private float m_LowZeroCrossDelta;
        private float m_LowResultValueAtThreshold;
        private float m_HighThreshold;
        private float m_HighZeroCrossDelta;
        private float m_HighResultValueAtThreshold;

        /// <summary>
        /// Initializes an instance of a <c>ResultMap</c> object.
        /// </summary>
        /// <param name="settings">The settings to use.</param>
        public ResultMap(ISettingCollection settings)
        {
            if (settings == null)
            {
                // With null settings all six values stay 0, and CalculateValue then returns 0 for
                // x below 0 and 1 otherwise.
                return;
            }

            // Keys for the result values end in ResultAtThreshold, unlike the property names.
            this.m_LowThreshold = settings.Get<float>("lowThreshold");
            this.m_LowZeroCrossDelta = settings.Get<float>("lowZeroCrossDelta");
            this.m_LowResultValueAtThreshold = settings.Get<float>("lowResultAtThreshold");
            this.m_HighThreshold = settings.Get<float>("highThreshold");
            this.m_HighZeroCrossDelta = settings.Get<float>("highZeroCrossDelta");
            this.m_HighResultValueAtThreshold = settings.Get<float>("highResultAtThreshold");
        }

        /// <summary>
        /// Gets or sets the low threshold for results.
        /// </summary>
        public float LowThreshold
        {
            set { this.m_LowThreshold = value; }
            get { return this.m_LowThreshold; }
        }

        /// <summary>
        /// Gets or sets the low zero cross for results.
        /// </summary>
        public float LowZeroCrossDelta
        {
            set { this.m_LowZeroCrossDelta = value; }
            get { return this.m_LowZeroCrossDelta; }
        }

        /// <summary>
        /// Gets or sets the low result value at threshold for results.
        /// </summary>
        public float LowResultValueAtThreshold
        {
            set { this.m_LowResultValueAtThreshold = value; }
            get { return this.m_LowResultValueAtThreshold; }
        }

        /// <summary>
        /// Gets or sets the high threshold for results.
        /// </summary>
        public float HighThreshold
        {
            set { this.m_HighThreshold = value; }
            get { return this.m_HighThreshold; }
        }

        /// <summary>
        /// Gets or sets the high zero cross for results.
        /// </summary>
        public float HighZeroCrossDelta
        {
            set { this.m_HighZeroCrossDelta = value; }
            get { return this.m_HighZeroCrossDelta; }
        }

        /// <summary>
        /// Gets or sets the high result value at threshold for results.
        /// </summary>
        public float HighResultValueAtThreshold
        {
            set { this.m_HighResultValueAtThreshold = value; }
            get { return this.m_HighResultValueAtThreshold; }
        }

        /// <summary>
        /// Calculates the confidence of results.
        /// </summary>
        /// <param name="x">The results to calculate.</param>
        /// <returns>The calculated confidence.</returns>
        public float CalculateValue(float x)
        {
            float l, h;

            // zx is where the low ramp reaches 0; the line passes through (zx, 0) and
            // (LowThreshold, LowResultValueAtThreshold). With threshold 50, delta -20 and result
            // 1, zx is 30 and x = 40 gives 0.5.
            float zx = this.m_LowThreshold + this.m_LowZeroCrossDelta;
            // A zero delta makes the ramp vertical, so it becomes a step instead of dividing by
            // zero.
            if (this.m_LowThreshold - zx == 0)
            {
                if (x < this.m_LowThreshold)
                {
                    // Below a step threshold the result is 0 whatever the high side gives.
                    return 0f;
                }
                else
                {
                    l = 1;
                }
            }
            else
            {
                l = (x - zx) * this.m_LowResultValueAtThreshold / (this.m_LowThreshold - zx);
            }

            // A high threshold of exactly 0 turns off the upper limit, so 0 cannot serve as a real
            // high threshold.
            if (this.m_HighThreshold != 0)
            {
                // With threshold 90, delta 20 and result 1, zx is 110 and x = 100 gives 0.5.
                zx = this.m_HighThreshold + this.m_HighZeroCrossDelta;
                if (this.m_HighThreshold - zx == 0)
                {
                    if (x > this.m_HighThreshold)
                    {
                        h = 0f;
                    }
                    else
                    {
                        h = 1f;
                    }
                }
                else
                {
                    h = (x - zx) * this.m_HighResultValueAtThreshold / (this.m_HighThreshold - zx);
                }
            }
            else
            {
                h = 1;
            }

            // The lower of the two ramps wins; ramps are unbounded, so x = 60 in the low example
            // gives 1.5 before the clamp to 1.
            float y = Math.Min(l, h);
            if (y > 1)
            {
                y = 1;
            }

            if (y < 0)
            {
                y = 0;
            }

            return y;
        }
    }
}
