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
    Select = 5,

    /// <summary>
    /// Platform assist: leaves out barcode, MRZ, magnetic stripe, smart card and visible inspection fields
    /// </summary>
    PlatformAssist = 6,

    /// <summary>
    /// Basic (same as <see cref="PlatformAssist"/>).
    /// </summary>
    BasicV2 = PlatformAssist,

    /// <summary>
    /// Manual: restricted capture profiles, no authentication
    /// </summary>
    MiteTia_Manual = 7,

    /// <summary>
    /// Same as <see cref="MiteTia_Manual"/>.
    /// </summary>
    X = MiteTia_Manual,

    /// <summary>
    /// IFV: document version and Keesing code are not reported
    /// </summary>
    IFV = 8
  }
}
