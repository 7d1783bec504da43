namespace CaldaVel.Common
{
  /// <summary>
  /// License product edition enumeration
  /// </summary>
  public enum LicenseProductEdition
  {
    /// <summary>
    /// Unknown edition.
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// Standard
    /// </summary>
    Standard = 1,

    /// <summary>
    /// Professional
    /// </summary>
    Professional = 2,

    /// <summary>
    /// Premier
    /// </summary>
    Premier = 3,

    /// <summary>
    /// Data capture
    /// </summary>
    DataCapture = 4,

    /// <summary>
    /// Select
    /// </summary>
    Select = 5
  }
}
