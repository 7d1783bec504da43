using MelmeVel.DLIDLib.AAMVA;
using System;

namespace MelmeVel.DLIDLib
{
    /// <summary>
    /// Which tracks of the magnetic stripe were used as the data source?
    /// </summary>
    [Flags]
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum Tracks
    {
        Track1 = 0x1,
        Track2 = 0x2,
        Track3 = 0x4,
        /// <summary>
        /// Encompasses the physical description data.
        /// </summary>
        FirstTwoTracks = 0x3,
        /// <summary>
        /// Combined masks: FirstTwoTracks is Track1 | Track2 (0x1 | 0x2 = 0x3); AllThreeTracks adds
        /// Track3 (0x3 | 0x4 = 0x7).
        /// </summary>
        AllThreeTracks = 0x7
    }

    /// <summary>
    /// Which format was used as the data source?
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum SourceFormat
    {
        /// <summary>
        /// Unknown is 0, the default value of an unset SourceFormat.
        /// </summary>
        Unknown = 0,
        MagStripe = 1,
        PDF417 = 2,
        MRZ = 3
    }
}
