/*
 * Defines document kinds as flags, each on its own bit, so one value can hold several kinds.
 */
using System;

namespace MelmeVel.DLIDLib
{
    /// <summary>
    /// Types of identification documents.
    /// </summary>
    [Flags]
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum IdType
    {
        DLID = 1,
        Military = 0x10,
        TravelDocument = 0x100,
        ConsularID = 0x1000,
        EmploymentAuthorization = 0x10000,
        Undetermined = 0x40000000,
        /// <summary>
        /// Any is -1, with every bit set, so masking with it matches all kinds.
        /// </summary>
        Any = -1
    }
}
