using System;
using System.Diagnostics.CodeAnalysis;

namespace Calrefen.EPass
{
    /// <summary>
    /// Defines which log outputs should be sent to the configured GPC implementation (file/console)
    /// </summary>
    [Obsolete("Logging is handled by API internally")]
    public enum LogFlag
    {
        /// <summary>
        /// Disable logging
        /// </summary>
        Nothing = 0x00000000,
        /// <summary>
        /// Config Log
        /// </summary>
        Config = 0x00000001,
        /// <summary>
        /// Operation Log
        /// </summary>
        Operations = 0x00000002,
        /// <summary>
        /// Authentication Log
        /// </summary>
        Authentication = 0x00000004,
        /// <summary>
        /// Performance Log
        /// </summary>
        Performance = 0x00000008,
        /// <summary>
        /// Normal Logging
        /// </summary>
        Normal = 0x0000FFFF,
        /// <summary>
        /// Key Logging
        /// </summary>
        Keys = 0x00010000,
        /// <summary>
        /// APDU Logging
        /// </summary>
        APDUs = 0x00020000,
        /// <summary>
        /// Internal Logging
        /// </summary>
        Internal = 0x01000000,
        /// <summary>
        /// All logging enabled
        /// </summary>
        Everything = Int32.MaxValue | unchecked((int)0x80000000),
    }
}
