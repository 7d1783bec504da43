namespace CaldaVel.Common
{
  /// <summary>
  /// License class enumeration.
  /// </summary>
  public enum LicenseClass
  {
    /// <summary>
    /// Unknown license class
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// No license (same as <see cref="Unknown"/>).
    /// </summary>
    None = Unknown,

    /// <summary>
    /// No activated license (same as <see cref="Unknown"/>).
    /// </summary>
    Inactive = Unknown,

    /// <summary>
    /// Per-seat
    /// </summary>
    PerSeat = 1,

    /// <summary>
    /// Per-document (per-seat) license, activated for one machine (same as <see cref="PerSeat"/>).
    /// </summary>
    Document = PerSeat,

    /// <summary>
    /// Volume
    /// </summary>
    Volume = 2
  }
}
