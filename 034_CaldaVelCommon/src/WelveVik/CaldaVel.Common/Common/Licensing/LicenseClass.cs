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
    /// Per-seat
    /// </summary>
    PerSeat = 1,

    /// <summary>
    /// Volume
    /// </summary>
    Volume = 2
  }
}
