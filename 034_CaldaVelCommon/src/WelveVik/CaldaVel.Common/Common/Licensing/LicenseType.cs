namespace CaldaVel.Common
{
  /// <summary>
  /// License type enumeration.
  /// </summary>
  public enum LicenseType
  {
    /// <summary>
    /// Unknown license type.
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// Permanent
    /// </summary>
    Permanent = 1,

    /// <summary>
    /// Annual
    /// </summary>
    Annual = 2,

    /// <summary>
    /// Evaluation
    /// </summary>
    Evaluation = 3,

    /// <summary>
    /// Temporary
    /// </summary>
    Temporary = 4
  }
}
