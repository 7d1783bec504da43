using System;

namespace Calrefen.EPass.Types
{
    /// <summary>
    /// This class allows configuiation of API behavior.
    /// </summary>
    public class ApiSettings
    {
        /// <summary>
        /// This is a bit mask of SettingsFlag values, and 0 means no flag is set.
        /// </summary>
        private UInt32 value;

        /// <summary>
        /// Creates a new instance of Apisettings with all flags cleared
        /// </summary>
        public ApiSettings()
        {
            this.value = 0;
        }

        /// <summary>
        /// Creates a new instance of Apisettings with the given flags set
        /// </summary>
        /// <param name="flags">values to set</param>
        public ApiSettings(SettingsFlag[] flags)
        {
            // Bits are OR-ed, so duplicates are harmless, e.g. 0x01 and 0x02 give 3. A null array
            // throws NullReferenceException.
            foreach (SettingsFlag flag in flags)
            {
                this.value |= (UInt32)flag;
            }
        }

        /// <summary>
        /// Sets a flag in the value
        /// </summary>
        /// <param name="flag">flag to set</param>
        public void AddFlag(SettingsFlag flag)
        {
            // Flags can only be added here. Clearing one means writing Value directly.
            this.value |= (UInt32)flag;
        }

        /// <summary>
        /// Gets or sets the value of all flags
        /// </summary>
        public UInt32 Value
        {
            get { return this.value; }
            // Replaces the whole mask, including bits that no SettingsFlag defines.
            set { this.value = value;  }
        }
    }
}
