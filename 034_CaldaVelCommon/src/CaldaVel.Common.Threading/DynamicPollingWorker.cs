/*
 * Scales a base polling interval by a multiplier chosen by the current mode, and steps the mode
 * from accelerated to normal to passive as each mode's deadline passes. Setting PollingModifier
 * stamps a deadline of now plus that mode's timeout; passive never expires. Each poll-time request
 * first demotes the mode one step if the deadline has passed, then multiplies PollingInterval.
 */
using System;

namespace CaldaVel.Common.Threading
{
    /// <summary>
    /// A <see cref="PollingWorker"/> specialization that scales its polling interval by a
    /// multiplier depending on the current polling mode (accelerated, normal or passive).
    /// </summary>
    public class DynamicPollingWorker : PollingWorker
    {
        #region internal types

        public enum PollingModifierEnum
        {
            Accelerated,
            Normal,
            Passive,
            /// <summary>
            /// None shares Normal's value, so it compares equal to Normal and takes every Normal
            /// branch.
            /// </summary>
            None = Normal
        }

        #endregion

        #region variables

        /// <summary>
        /// Starts at the enum's zero value, Accelerated. Because the deadline starts at MinValue,
        /// the first interval calculation demotes it to Normal at once.
        /// </summary>
        private PollingModifierEnum m_PollingModifier;
        /// <summary>
        /// Both mode timeouts are in milliseconds: 30000 is 30 seconds and 600000 is 10 minutes.
        /// </summary>
        private int m_AcceleratedModeTimeout = 30000;
        private int m_NormalModeTimeout = 600000;
        private float m_AcceleratedModeMultiplier = .50f;
        private float m_PassiveModeMultiplier = 2.00f;
        private DateTime m_PollingModeTimeout = DateTime.MinValue;

        #endregion

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public DynamicPollingWorker()
        {
        }

        public float AcceleratedModeMultiplier
        {
            get { return m_AcceleratedModeMultiplier; }
            set { m_AcceleratedModeMultiplier = value; }
        }
        public float PassiveModeMultiplier
        {
            get { return m_PassiveModeMultiplier; }
            set { m_PassiveModeMultiplier = value; }
        }
        public int AcceleratedModeTimeout
        {
            get { return m_AcceleratedModeTimeout; }
            set { m_AcceleratedModeTimeout = value; }
        }
        public int NormalModeTimeout
        {
            get { return m_NormalModeTimeout; }
            set { m_NormalModeTimeout = value; }
        }
        public PollingModifierEnum PollingModifier
        {
            get
            {
                return m_PollingModifier;
            }
            set
            {
                var changed = false;
                if (m_PollingModifier != value)
                {
                    m_PollingModifier = value;
                    changed = true;
                }
                
                // This runs even when the value is unchanged, so assigning the current mode again
                // restarts its deadline without raising the event.
                switch (m_PollingModifier)
                {
                    case PollingModifierEnum.Accelerated:
                        m_PollingModeTimeout = DateTime.Now.Add(new TimeSpan(0, 0, 0, 0, AcceleratedModeTimeout));
                        break;
                    case PollingModifierEnum.Normal:
                        m_PollingModeTimeout = DateTime.Now.Add(new TimeSpan(0, 0, 0, 0, NormalModeTimeout));
                        break;
                    case PollingModifierEnum.Passive:
                        m_PollingModeTimeout = DateTime.MaxValue;
                        break;
                }
                if (changed)
                {
                    CaldaVel.Common.Log.Debug("DynamicPollingWorker.PollingModifier = {0} on thread '{1}'", m_PollingModifier, System.Threading.Thread.CurrentThread.Name);

                    if (PollingModifierChanged != null)
                    {
                        // Raised on whichever thread assigns the property, including during
                        // CalculatePollingInterval when a deadline expires.
                        PollingModifierChanged(this, new EventArgs());
                    }
                }
            }

        }
        protected override int GetNextPollTime()
        {
            return CalculatePollingInterval();
        }

        /// <summary>
        /// Returns the next polling interval, stepping the polling mode down once its timeout
        /// has expired and applying the multiplier of the current mode.
        /// </summary>
        private int CalculatePollingInterval()
        {
            var now = DateTime.Now;
            // At most one step down per call; Passive has no case because its deadline is
            // MaxValue.
            if (m_PollingModeTimeout < now)
            {
                switch (PollingModifier)
                {
                    case PollingModifierEnum.Accelerated:
                        // Assigning through the property rather than the field stamps the new
                        // mode's deadline and raises PollingModifierChanged.
                        PollingModifier = PollingModifierEnum.Normal;
                        break;
                    case PollingModifierEnum.Normal:
                        PollingModifier = PollingModifierEnum.Passive;
                        break;
                }
            }
            var multiplier = 1F;
            switch (PollingModifier)
            {
                case PollingModifierEnum.Accelerated:
                    multiplier = AcceleratedModeMultiplier;
                    break;
                case PollingModifierEnum.Passive:
                    multiplier = PassiveModeMultiplier;
                    break;
            }
            // For example, with a PollingInterval of 10000, Accelerated gives 5000, Normal gives
            // 10000 and Passive gives 20000. The cast drops any fraction.
            return (int)(PollingInterval * multiplier);
        }


        public event EventHandler PollingModifierChanged;


    }
}
