namespace CaldaVel.Common
{
  /// <summary>
  /// License product enumeration.
  /// </summary>
  public enum LicenseProduct
  {
    /// <summary>
    /// Unknown license product.
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// MiteTia
    /// </summary>
    MiteTia = 1,

    /// <summary>
    /// MiteTia platform (same as <see cref="MiteTia"/>).
    /// </summary>
    MiteTiaPlatform = MiteTia,

    /// <summary>
    /// RevealID
    /// </summary>
    RevealID = 2
  }
}
