using System;
using System.Security.Cryptography;

namespace CaldaVel.Common
{
  /// <summary>
  /// Represents an identity generated from bios description data.
  /// </summary>
  [Flags]
  internal enum BiosIdentifierVersion
  {
    /// <summary>
    /// No description.
    /// </summary>
    None = 0x00,

    /// <summary>
    /// Version 1.
    /// </summary>
    Version1 = 0x01,

    /// <summary>
    /// Version 2.
    /// </summary>
    Version2 = 0x02,

    /// <summary>
    /// All versions.
    /// </summary>
    All = 0x03
  }
}
