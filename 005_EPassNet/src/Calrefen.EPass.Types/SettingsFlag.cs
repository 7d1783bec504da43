using System;

namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Possible flags to set in ApiSettings
    /// </summary>
    public enum SettingsFlag
    {
        /// <summary>
        /// deprecated
        /// </summary>
        [Obsolete("Moved to configuration file. See documentation.")]
        AutoAntennaConfig = 0x01,
        /// <summary>
        /// deprecated
        /// </summary>
        [Obsolete("Moved to configuration file. See documentation.")]
        UsePentaAutoAntennaConfig = 0x02
    }
}
