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
    /// Perpetual (same as <see cref="Permanent"/>).
    /// </summary>
    Perpetual = Permanent,

    /// <summary>
    /// Purchased license with maintenance (same as <see cref="Permanent"/>).
    /// </summary>
    License = Permanent,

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
    Temporary = 4,

    /// <summary>
    /// Producer (expires like an evaluation license)
    /// </summary>
    Producer = 5
  }
}
