namespace CaldaVel.Common
{
  /// <summary>
  /// License status enumeration.
  /// </summary>
  public enum LicenseStatus
  {
    /// <summary>
    /// Unknown status.
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// License is active.
    /// </summary>
    Active = 1,

    /// <summary>
    /// License is activated (same as <see cref="Active"/>).
    /// </summary>
    Activated = Active,

    /// <summary>
    /// License has expired.
    /// </summary>
    Expired = 2,

    /// <summary>
    /// License is disabled.
    /// </summary>
    Disabled = 3
  }
}
