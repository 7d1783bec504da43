using System;

namespace CaldaVel.Common
{
  /// <summary>
  /// License change enumeration
  /// </summary>
  [Flags]
  public enum LicenseChangeType
  {
    /// <summary>
    /// No changes.
    /// </summary>
    None = 0x00,

    /// <summary>
    /// Product class has changed.
    /// </summary>
    Class = 0x01,

    /// <summary>
    /// License expiration date has changed.
    /// </summary>
    ExpirationDate = 0x02,

    /// <summary>
    /// License features have changed.
    /// </summary>
    FeatureOptions = 0x04,

    /// <summary>
    /// License key has changed.
    /// </summary>
    Key = 0x08,

    /// <summary>
    /// License maintenance expiration date has changed.
    /// </summary>
    MaintenanceExpirationDate = 0x10,

    /// <summary>
    /// License status has changed.
    /// </summary>
    Status = 0x20,

    /// <summary>
    /// License type has changed.
    /// </summary>
    Type = 0x40
  }
}
